// Stand-in for the VK SDK (com.playGenesis.VkUnityPlugin) and VK's servers.
using System;
using System.Collections.Generic;

namespace com.playGenesis.VkUnityPlugin
{
	public class VkError { public string error_msg; }

	public class VkResponseRaw {
		public string text;
		public VkError ei;
	}

	public class VKToken { public string user_id; }

	public class VkPost { public string owner, attachments, message; }

	public class VkApi {
		public static string loginUserId;
		public static VkApi VkApiInstance = new VkApi();
		public static VKToken currentToken;
		public static readonly List<byte[]> photos = new List<byte[]>();
		public static readonly List<VkPost> posts = new List<VkPost>();
		const string uploadUrl = "upload://wall-photos";

		public bool isUserLoggedIn { get { return currentToken != null; } }

		/// <summary>
		/// Login here succeeds at once, with no dialog, and only when loginUserId is set, while the
		/// SDK goes through VK's authorization page.
		/// </summary>
		public void Login() {
			if (loginUserId != null) currentToken = new VKToken { user_id = loginUserId };
		}

		static void Answer(Action<VkResponseRaw, object[]> callback, string json) {
			callback(json == null ? new VkResponseRaw { text = "{\"error\":{\"error_msg\":\"Invalid request\"}}", ei = new VkError { error_msg = "Invalid request" } } : new VkResponseRaw { text = json }, new object[0]);
		}

		public void Call(string urlWithQuery, Action<VkResponseRaw, object[]> callback) {
			int q = urlWithQuery.IndexOf('?');
			string method = q < 0 ? urlWithQuery : urlWithQuery.Substring(0, q);
			var p = new Dictionary<string, string>();
			if (q >= 0) foreach (string pair in urlWithQuery.Substring(q + 1).Split('&')) {
				int e = pair.IndexOf('=');
				if (e > 0) p[pair.Substring(0, e)] = pair.Substring(e + 1);
			}
			string user = isUserLoggedIn ? currentToken.user_id : null, v;
			int photo = -1;
			if (user == null || !p.TryGetValue(method == "wall.post" ? "owner_id" : "user_id", out v) || v != user) {
				Answer(callback, null);
			} else if (method == "photos.getWallUploadServer") {
				Answer(callback, "{\"response\":{\"upload_url\":\"" + uploadUrl + "\"}}");
			} else if (method == "photos.saveWallPhoto" && p.TryGetValue("photo", out v) && int.TryParse(v, out photo) && photo >= 0 && photo < photos.Count
				&& p.TryGetValue("server", out v) && v == "1" && p.TryGetValue("hash", out v) && v == "h" + photo) {
				Answer(callback, "{\"response\":[{\"id\":" + (photo + 1) + "}]}");
			} else if (method == "wall.post" && p.TryGetValue("attachments", out v) && v.StartsWith("photo" + user + "_") && int.TryParse(v.Substring(user.Length + 6), out photo) && photo >= 1 && photo <= photos.Count) {
				posts.Add(new VkPost { owner = user, attachments = v, message = p.TryGetValue("message", out v) ? v : null });
				Answer(callback, "{\"response\":{\"post_id\":" + posts.Count + "}}");
			} else {
				Answer(callback, null);
			}
		}

		public void UploadToserverCall(string url, Action<VkResponseRaw, object[]> callback, byte[] data, string fileName, string mimeType) {
			if (!isUserLoggedIn || url != uploadUrl || data == null) {
				Answer(callback, null);
				return;
			}
			photos.Add(data);
			int i = photos.Count - 1;
			Answer(callback, "{\"server\":\"1\",\"photo\":\"" + i + "\",\"hash\":\"h" + i + "\"}");
		}
	}
}
