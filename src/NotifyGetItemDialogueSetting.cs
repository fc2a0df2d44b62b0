/// <summary>
/// Extends the item action dialogue data with an optional count, which is null when absent, plus
/// yes and no dialogue texts and a FixedName. The first four constructor arguments go unchanged to
/// the base constructor, and the other four are stored directly. All fields stay public and can
/// change after construction.
/// </summary>
public class NotifyGetItemDialogueSetting : ItemActionDialogueSetting {
    public int? suppliedItemsNum;
    public DialogueTextData yesActionDialogTextdata;
    public DialogueTextData noActionDialogTextdata;
    public FixedName fixedNameSupplied;
    public NotifyGetItemDialogueSetting(UnitedItem itemUnit, ItemActionSetting itemActionSetting, TargetCharaSetting targetCharaSetting, DialogueTextData notifyDialogTextdata, int? suppliedItemsNum, DialogueTextData yesActionDialogTextdata, DialogueTextData noActionDialogTextdata, FixedName fixedNameSupplied) : base(itemUnit, itemActionSetting, targetCharaSetting, notifyDialogTextdata) {
        this.suppliedItemsNum = suppliedItemsNum;
        this.yesActionDialogTextdata = yesActionDialogTextdata;
        this.noActionDialogTextdata = noActionDialogTextdata;
        this.fixedNameSupplied = fixedNameSupplied;
    }
}
