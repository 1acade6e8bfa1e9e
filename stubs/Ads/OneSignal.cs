// Stands in for the OneSignal push SDK: no notification is ever delivered.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	public static void Init(string appId, string googleProjectNumber, NotificationReceived notificationDelegate)
	{
		Debug.Log("OneSignal: app " + appId + " registered");
	}

	public static void SendTag(string key, string value)
	{
		Debug.Log("OneSignal: tag " + key + "=" + value);
	}
}
