/// <summary>
/// Truce with one nation id, ending ten in-game time units after creation.
/// </summary>
public class Truce
{
	public int nationId;
	public float endDate;

	public Truce(int nationId)
	{
		this.nationId = nationId;
		endDate = Events.Instance.inGameTime + 10;
	}
}
