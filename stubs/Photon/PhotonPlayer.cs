// Stand-in for PUN classic's player, with its team and score extensions.
using System.Collections;

public class PhotonPlayer {
	public int ID = -1;
	public string name = "";
	public string userId;
	public bool isLocal;
	public Hashtable customProperties = new Hashtable();
	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

	/// <summary>
	/// Only merges into this local table, where PUN also sends the change through the server and
	/// removes keys set to null.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet) {
		foreach (DictionaryEntry e in propertiesToSet) {
			customProperties[e.Key] = e.Value;
		}
	}
}

public static class PunTeams {
	public enum Team : byte { none, red, blue }
}

public static class PhotonPlayerExtensions {
	public static PunTeams.Team GetTeam(this PhotonPlayer player) {
		object team = player.customProperties["team"];
		return team == null ? PunTeams.Team.none : (PunTeams.Team)(byte)team;
	}

	public static void SetTeam(this PhotonPlayer player, PunTeams.Team team) {
		player.SetCustomProperties(new Hashtable { { "team", (byte)team } });
	}

	public static int GetScore(this PhotonPlayer player) {
		object score = player.customProperties["score"];
		return score == null ? 0 : (int)score;
	}

	public static void SetScore(this PhotonPlayer player, int score) {
		player.SetCustomProperties(new Hashtable { { "score", score } });
	}

	public static void AddScore(this PhotonPlayer player, int score) {
		player.SetScore(player.GetScore() + score);
	}
}
