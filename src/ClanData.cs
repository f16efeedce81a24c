/// <summary>
/// Holds a single level number and nothing else.
/// </summary>
public class ClanData {
	public int level;
}
