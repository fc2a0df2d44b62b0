/// <summary>
/// Groups an item, an action setting, a target character setting and a dialogue text. The
/// constructor copies each argument into its public field without checks, so null arguments stay
/// null. It does not derive from BaseDialoguSetting and declares its own dialogue text field.
/// </summary>
public class ItemActionDialogueSetting {
    public UnitedItem itemUnit;
    public ItemActionSetting itemActionSetting;
    public TargetCharaSetting targetCharaSetting;
    public DialogueTextData notifyDialogTextdata;
    public ItemActionDialogueSetting(UnitedItem itemUnit, ItemActionSetting itemActionSetting, TargetCharaSetting targetCharaSetting, DialogueTextData notifyDialogTextdata) {
        this.itemUnit = itemUnit;
        this.itemActionSetting = itemActionSetting;
        this.targetCharaSetting = targetCharaSetting;
        this.notifyDialogTextdata = notifyDialogTextdata;
    }
}
