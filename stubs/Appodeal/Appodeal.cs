// Stand-in for the Appodeal ads SDK.
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
	public interface IInterstitialAdListener {
		void onInterstitialLoaded(bool isPrecache);
		void onInterstitialFailedToLoad();
		void onInterstitialShown();
		void onInterstitialClosed();
		void onInterstitialClicked();
		void onInterstitialExpired();
	}
}

namespace AppodealAds.Unity.Api
{
	public static class Appodeal {
		public const int INTERSTITIAL = 3;
		static bool loaded;
		static IInterstitialAdListener listener;

		public static void cache(int adTypes) { loaded |= adTypes == INTERSTITIAL; }
		public static bool isLoaded(int adTypes) { return loaded && adTypes == INTERSTITIAL; }
		public static void setInterstitialCallbacks(IInterstitialAdListener l) { listener = l; }

		/// <summary>
		/// Caching loads at once with no onInterstitialLoaded call. Showing fires only
		/// onInterstitialShown, never onInterstitialClosed as the SDK does.
		/// </summary>
		public static bool show(int adTypes) {
			if (!isLoaded(adTypes)) return false;
			loaded = false;
			if (listener != null) listener.onInterstitialShown();
			return true;
		}
	}
}
