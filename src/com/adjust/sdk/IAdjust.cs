/*
 * Declares the Adjust SDK operations an implementation must provide: start, pause and resume,
 * enabling, offline mode, event tracking, referrer and ad identifiers.
 */
using UnityEngine;
using System;

namespace com.adjust.sdk
{
	public interface IAdjust
	{
		bool isEnabled();
		void onPause();
		void onResume();
		void sendFirstPackages();
		void setEnabled(bool enabled);
		void setOfflineMode(bool enabled);
		void setDeviceToken(string deviceToken);
		void start(AdjustConfig adjustConfig);
		void trackEvent(AdjustEvent adjustEvent);
		String getIdfa();
		void setReferrer(string referrer);
		void getGoogleAdId(Action<String> onDeviceIdsRead);
	}
}
