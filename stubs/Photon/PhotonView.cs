// Stand-in for PUN classic's network views, RPCs and serialized streams.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute {
}

public struct PhotonMessageInfo {
	public PhotonPlayer sender;
	public double timestamp;
	public PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView photonView) {
		this.sender = sender;
		this.timestamp = timestamp;
		this.photonView = photonView;
	}
}

public class PhotonStream {
	public readonly bool isWriting;
	public bool isReading { get { return !isWriting; } }
	readonly List<object> values;
	int next;

	public PhotonStream(bool write, object[] incoming) {
		isWriting = write;
		values = new List<object>(incoming ?? new object[0]);
	}

	public void Serialize<T>(ref T value) {
		if (isWriting) {
			values.Add(value);
		} else {
			value = (T)values[next++];
		}
	}

	public object[] ToArray() {
		return values.ToArray();
	}
}

public class PhotonView : UnityEngine.MonoBehaviour {
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	public int viewID;
	internal PhotonPlayer creator;

	public PhotonPlayer owner { get { return creator ?? PhotonNetwork.masterClient; } }
	public bool isSceneView { get { return creator == null; } }
	public bool isMine { get { return owner == PhotonNetwork.player; } }

	/// <summary>
	/// Nothing goes over a network: the call is logged and run here for every target but Others,
	/// and for MasterClient only when this client is master, where PUN also runs it on the other
	/// players.
	/// </summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		PhotonNetwork.rpcLog.Add(new PhotonRpcCall { view = this, method = methodName, targets = target, args = parameters });
		if (target != PhotonTargets.Others && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient)) {
			DeliverRPC(PhotonNetwork.player, methodName, parameters);
		}
	}

	/// <summary>
	/// Runs only when the target is the local player, where PUN would send it to that player.
	/// </summary>
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) {
		PhotonNetwork.rpcLog.Add(new PhotonRpcCall { view = this, method = methodName, target = targetPlayer, args = parameters });
		if (targetPlayer == PhotonNetwork.player) {
			DeliverRPC(PhotonNetwork.player, methodName, parameters);
		}
	}

	public void DeliverRPC(PhotonPlayer sender, string methodName, params object[] args) {
		foreach (UnityEngine.MonoBehaviour b in GetComponents<UnityEngine.MonoBehaviour>()) {
			foreach (MethodInfo m in b.GetType().GetMethods(Members)) {
				if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) {
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				object[] call = args;
				if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo)) {
					call = new object[ps.Length];
					args.CopyTo(call, 0);
					call[args.Length] = new PhotonMessageInfo(sender, PhotonNetwork.time, this);
				}
				if (ps.Length == call.Length) {
					m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, call, null);
				}
			}
		}
	}

	public void DeliverStream(PhotonPlayer sender, double timestamp, params object[] values) {
		Serialize(new PhotonStream(false, values), new PhotonMessageInfo(sender, timestamp, this));
	}

	public object[] WriteStream() {
		PhotonStream stream = new PhotonStream(true, null);
		Serialize(stream, new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this));
		return stream.ToArray();
	}

	void Serialize(PhotonStream stream, PhotonMessageInfo info) {
		foreach (UnityEngine.MonoBehaviour b in GetComponents<UnityEngine.MonoBehaviour>()) {
			MethodInfo m = b.GetType().GetMethod("OnPhotonSerializeView", Members);
			if (m != null) {
				m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, new object[] { stream, info }, null);
			}
		}
	}
}
