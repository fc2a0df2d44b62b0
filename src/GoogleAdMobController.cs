/// <summary>
/// Declares no members, so whatever it does comes from MySingletonPersistent.
/// </summary>
public class GoogleAdMobController : MySingletonPersistent<GoogleAdMobController>
{
}
