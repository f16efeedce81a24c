// Stand-in for the Photon Chat client and its chat server.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat {
	public class ChatClient {
		public static readonly Dictionary<string, List<object>> messages = new Dictionary<string, List<object>>();
		public bool connected = true;

		/// <summary>
		/// Appends to a static table shared by every client instead of sending to a server.
		/// </summary>
		public bool PublishMessage(string channelName, object message) {
			if (!connected) {
				return false;
			}
			if (!messages.ContainsKey(channelName)) {
				messages[channelName] = new List<object>();
			}
			messages[channelName].Add(message);
			return true;
		}

		public void Disconnect() {
			connected = false;
		}
	}
}
