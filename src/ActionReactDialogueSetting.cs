/// <summary>
/// Extends the item action dialogue data with an item name. The first four constructor arguments
/// pass unchanged to the base constructor.
/// </summary>
public class ActionReactDialogueSetting : ItemActionDialogueSetting {
    public FixedName itemName;
    public ActionReactDialogueSetting(UnitedItem itemUnit, ItemActionSetting itemActionSetting, TargetCharaSetting targetCharaSetting, DialogueTextData notifyDialogTextdata, FixedName itemName) : base(itemUnit, itemActionSetting, targetCharaSetting, notifyDialogTextdata) {
        this.itemName = itemName;
    }
}
