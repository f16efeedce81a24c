// Stand-in for the PlayFab client SDK and the game's back end.
using System;
using System.Collections.Generic;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
	public enum PlayFabErrorCode { NotAuthenticated, CloudScriptNotFound, AccountBanned, ServiceUnavailable, InternalServerError, UsersAlreadyFriends }

	public class PlayFabError {
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}

	public static class PlayFabClientAPI {
		public static string playFabId;
		public static readonly List<WriteClientPlayerEventRequest> events = new List<WriteClientPlayerEventRequest>();
		public static readonly Dictionary<string, HashSet<string>> friends = new Dictionary<string, HashSet<string>>();
		static readonly Dictionary<string, Func<object, object>> scripts = new Dictionary<string, Func<object, object>>();

		public static void Login(string id) { playFabId = id; }
		public static void RegisterCloudScript(string functionName, Func<object, object> handler) { scripts[functionName] = handler; }
		public static void Reset() { playFabId = null; events.Clear(); friends.Clear(); scripts.Clear(); }
		public static bool IsClientLoggedIn() { return playFabId != null; }

		static bool Fails(Action<PlayFabError> error, PlayFabErrorCode code, bool failed) {
			if (failed) error(new PlayFabError { Error = code, ErrorMessage = code.ToString() });
			return failed;
		}

		/// <summary>
		/// Runs a handler registered in this process, and the callbacks fire before the call
		/// returns, where the SDK calls the server and answers later.
		/// </summary>
		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> result, Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null) {
			Func<object, object> handler = null;
			if (Fails(error, PlayFabErrorCode.NotAuthenticated, !IsClientLoggedIn()) || Fails(error, PlayFabErrorCode.CloudScriptNotFound, !scripts.TryGetValue(request.FunctionName, out handler))) return;
			object answer = handler(request.FunctionParameter);
			if (answer is PlayFabError e) error(e);
			else result(new ExecuteCloudScriptResult { FunctionResult = answer == null ? null : JsonSerializer.SerializeToElement(answer) });
		}

		public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> result, Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null) {
			if (Fails(error, PlayFabErrorCode.NotAuthenticated, !IsClientLoggedIn())) return;
			events.Add(request);
			result(new WriteEventResponse());
		}

		public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> result, Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null) {
			if (Fails(error, PlayFabErrorCode.NotAuthenticated, !IsClientLoggedIn())) return;
			if (!friends.ContainsKey(playFabId)) friends[playFabId] = new HashSet<string>();
			if (Fails(error, PlayFabErrorCode.UsersAlreadyFriends, !friends[playFabId].Add(request.FriendPlayFabId))) return;
			result(new AddFriendResult { Created = true });
		}
	}

	public enum PluginContract { PlayFab_Serializer }

	public interface ISerializerPlugin {
		T DeserializeObject<T>(string serialized);
	}

	public static class PluginManager {
		class Serializer : ISerializerPlugin {
			static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
			public T DeserializeObject<T>(string serialized) { return JsonSerializer.Deserialize<T>(serialized, options); }
		}

		/// <summary>
		/// The contract is ignored, so every caller gets the System.Text.Json reader, and a T it
		/// does not implement gives null.
		/// </summary>
		public static T GetPlugin<T>(PluginContract contract) where T : class { return new Serializer() as T; }
	}
}

namespace PlayFab.ClientModels
{
	public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
	public class ExecuteCloudScriptResult { public object FunctionResult; }
	public class WriteClientPlayerEventRequest { public string EventName; public Dictionary<string, object> Body; }
	public class WriteEventResponse { }
	public class AddFriendRequest { public string FriendPlayFabId; }
	public class AddFriendResult { public bool Created; }
}
