// Stands in for the AdMob plugin: no interstitial is ever received, so none is shown.
using System;
using UnityEngine;

public class AdmobAd
{
	static readonly AdmobAd instance = new AdmobAd();
	string adUnitId;

	public static AdmobAd Instance()
	{
		return instance;
	}

	public void Init(string adUnitId)
	{
		this.adUnitId = adUnitId;
	}

	public void LoadInterstitialAd(bool isTesting)
	{
		Debug.Log("AdMob: no interstitial for " + adUnitId);
	}

	public void ShowInterstitialAd()
	{
	}
}

public static class AdmobAdAgent
{
	public static event Action OnReceiveAdInterstitial;
	public static event Action OnPresentScreenInterstitial;
	public static event Action OnDismissScreenInterstitial;
	public static event Action OnLeaveApplicationInterstitial;
}
