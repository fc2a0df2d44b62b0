/// <summary>
/// Adds a second FixedName to the parent's data. The constructor takes fixedNameToCharaFrom before
/// fixedNameSupplied and forwards only fixedNameSupplied to the base constructor. Both parameters
/// share the same type, so swapped arguments still compile.
/// </summary>
public class NotifyImportantGetItemDialogueSetting : NotifyGetItemDialogueSetting {
    public FixedName fixedNameToCharaFrom;
    public NotifyImportantGetItemDialogueSetting(UnitedItem itemUnit, ItemActionSetting itemActionSetting, TargetCharaSetting targetCharaSetting, DialogueTextData notifyDialogTextdata, int? suppliedItemsNum, DialogueTextData yesActionDialogTextdata, DialogueTextData noActionDialogTextdata, FixedName fixedNameToCharaFrom, FixedName fixedNameSupplied) : base(itemUnit, itemActionSetting, targetCharaSetting, notifyDialogTextdata, suppliedItemsNum, yesActionDialogTextdata, noActionDialogTextdata, fixedNameSupplied) {
        this.fixedNameToCharaFrom = fixedNameToCharaFrom;
    }
}
