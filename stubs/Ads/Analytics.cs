// Stands in for the Google Universal Analytics plugin: each event hit is written to the log.
using UnityEngine;

public class Analytics : MonoBehaviour
{
	public string trackingID;
	public string appName;
	public string appVersion;

	public static Tracker gua = new Tracker();

	public class Tracker
	{
		public void sendEventHit(string category, string action, string label, int value)
		{
			Debug.Log("Analytics event: " + category + " / " + action + " / " + label + " / " + value);
		}
	}
}
