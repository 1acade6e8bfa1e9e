// Stands in for the OneSignal push SDK: it keeps the game's handler and delivers nothing by itself; only a test's own call delivers a notification.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	static NotificationReceived handler;

	public static void Init(string appId, string googleProjectNumber, NotificationReceived notificationDelegate)
	{
		handler = notificationDelegate;
		Debug.Log("OneSignal: app " + appId + " registered");
	}

	// A test's own call: a notification arrives through the handler the game registered.
	public static void TestDeliver(string message, Dictionary<string, object> additionalData, bool isActive)
	{
		handler?.Invoke(message, additionalData, isActive);
	}

	public static void SendTag(string key, string value)
	{
		Debug.Log("OneSignal: tag " + key + "=" + value);
	}
}
