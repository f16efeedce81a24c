// Stand-in for the NGUI widgets, event delegates and localization.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only the widget fields read or set elsewhere are here, with no drawing. Each language has a
/// column in NGUI's localization, and the player can switch between them; this stub reads one text
/// per key from Localization.csv beside the program, once, and gives the key back when it has no
/// entry.
/// </summary>
public class UISprite : MonoBehaviour {
	public float fillAmount = 1f;
	public Color color = Color.white;
	public string spriteName;
}

public class UILabel : MonoBehaviour {
	public string text;
}

public class UIButton : MonoBehaviour {
	public bool isEnabled = true;
	public GameObject tweenTarget;
	public string normalSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();
}

public class UITexture : MonoBehaviour {
	public int width, height;
	public Texture mainTexture;
}

public class EventDelegate {
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters;
	readonly MethodInfo method;

	public class Parameter {
		public UnityEngine.Object obj;
		public string field;

		public Parameter(UnityEngine.Object obj, string field) {
			this.obj = obj;
			this.field = field;
		}

		public object value {
			get {
				FieldInfo f = obj.GetType().GetField(this.field, Members);
				PropertyInfo p = obj.GetType().GetProperty(this.field, Members);
				return f != null ? f.GetValue(obj) : p != null ? p.GetValue(obj) : obj;
			}
		}
	}

	public EventDelegate(MonoBehaviour target, string methodName) {
		this.target = target;
		this.methodName = methodName;
		method = target.GetType().GetMethod(methodName, Members);
		parameters = new Parameter[method == null ? 0 : method.GetParameters().Length];
	}

	public void Execute() {
		if (method != null) method.Invoke(target, Array.ConvertAll(parameters, p => p == null ? null : p.value));
	}

	public static void Execute(List<EventDelegate> list) {
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

public static class Localization {
	static Dictionary<string, string> texts;

	public static string Get(string key) {
		if (texts == null) {
			texts = new Dictionary<string, string>();
			string path = Path.Combine(AppContext.BaseDirectory, "Localization.csv");
			if (File.Exists(path)) foreach (string line in File.ReadAllLines(path)) {
				int c = line.IndexOf(',');
				if (c > 0) texts[line.Substring(0, c)] = line.Substring(c + 1);
			}
		}
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}
}
