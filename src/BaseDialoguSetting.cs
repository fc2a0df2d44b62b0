/// <summary>
/// Holds a single dialogue text, stored exactly as passed in.
/// </summary>
public class BaseDialoguSetting {
    public DialogueTextData notifyDialogTextdata;
    public BaseDialoguSetting(DialogueTextData notifyDialogTextdata) {
        this.notifyDialogTextdata = notifyDialogTextdata;
    }
}
