// Stand-in for the Google Analytics v4 plugin: keeps the hits.
using System.Collections.Generic;

public class EventHitBuilder {
	public string category, action, label;

	public EventHitBuilder SetEventCategory(string c) { category = c; return this; }
	public EventHitBuilder SetEventAction(string a) { action = a; return this; }
	public EventHitBuilder SetEventLabel(string l) { label = l; return this; }
}

public class GoogleAnalyticsV4 {
	public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();
	public readonly List<EventHitBuilder> hits = new List<EventHitBuilder>();

	/// <summary>
	/// Stores the builder itself and sends nothing, unlike the plugin, which dispatches the hit.
	/// </summary>
	public void LogEvent(EventHitBuilder builder) { hits.Add(builder); }
}
