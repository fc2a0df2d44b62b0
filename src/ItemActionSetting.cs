/// <summary>
/// Placeholder type for the dialogue settings; nothing reads its members.
/// </summary>
public class ItemActionSetting
{
}
