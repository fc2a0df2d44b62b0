/// <summary>
/// Pairs a dialogue text, which the base class stores, with a target character setting, and holds
/// no item data.
/// </summary>
public class TalkActionDialogueSetting : BaseDialoguSetting {
    public TargetCharaSetting targetCharaSetting;
    public TalkActionDialogueSetting(DialogueTextData notifyDialogTextdata, TargetCharaSetting targetCharaSetting) : base(notifyDialogTextdata) {
        this.targetCharaSetting = targetCharaSetting;
    }
}
