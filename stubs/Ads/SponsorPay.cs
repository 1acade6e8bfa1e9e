// Stands in for the SponsorPay (Fyber) video-offer SDK: no video offer is ever available.
using System;
using UnityEngine;

namespace SponsorPay
{
	public class SuccessfulCurrencyResponse
	{
		public double DeltaOfCoins;
		public string CurrencyName;
	}

	public class RequestError
	{
		public string Message;
		public string Type;
		public string Code;
	}

	public class SponsorPayPluginMonoBehaviour : MonoBehaviour
	{
		public static SponsorPayPlugin PluginInstance;
	}

	public class SponsorPayPlugin
	{
		public event Action<string> OnNativeExceptionReceived;
		public event Action<bool> OnBrandEngageRequestResponseReceived;
		public event Action<string> OnBrandEngageRequestErrorReceived;
		public event Action<string> OnBrandEngageResultReceived;
		public event Action<SuccessfulCurrencyResponse> OnSuccessfulCurrencyRequestReceived;
		public event Action<RequestError> OnDeltaOfCoinsRequestFailed;

		public SponsorPayPlugin(GameObject gameObject)
		{
		}

		/// <summary>
		/// This does nothing here, whereas the SDK's Start opens a session for the given app and
		/// user.
		/// </summary>
		public void Start(string appId, string userId, string securityToken)
		{
		}

		public void ShowBrandEngageRewardNotification(bool showNotification)
		{
		}

		public void ShowVCSNotifications(bool showNotification)
		{
		}

		public void RequestBrandEngageOffers(string currencyName, bool queryVCS)
		{
			OnBrandEngageRequestResponseReceived?.Invoke(false);
		}

		public void StartBrandEngage()
		{
			OnBrandEngageRequestErrorReceived?.Invoke("No video offer is available");
		}
	}
}
