/*
 * Acts as a persistent singleton that starts and links the game's outside services: analytics,
 * MoreGamers in-house banners, AdMob interstitials, OneSignal push, SponsorPay video offers and
 * Google Play Games saved games. It also plays music, counts frames and offers static GUI and
 * scene helpers. Start checks for an existing instance, configures each service and assigns
 * myInstance last, so static members that use myInstance need Start to have finished. SDK
 * callbacks set the shared static flags hasInterstitial, hasInHouseAd and hasVideoAd, and the Show
 * and draw methods read them. Saved games go from OpenSavedGame to OnSavedGameOpened and
 * OnGameOpen, then through SaveGame or LoadGameData to OnGameSave or OnGameLoad.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using MG;
using Enums = MG.Enums;
using MG.Events;
using MG.Utils;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using SponsorPay;

/// <summary>
/// The required AudioSource is what Start fetches into myAudio, and it is set to loop so a music
/// track repeats until changed.
/// </summary>
[RequireComponent (typeof (AudioSource))]
public class Global : MonoBehaviour
{
	public	string	Game			=	string.Empty;

	/// <summary>
	/// Reference resolution that Start divides the real screen size by to get aspect.
	/// </summary>
	public	int		originalWidth	=	1024;
	public	int		originalHeight	=	640;
	/// <summary>
	/// Larger of the width and height ratios to the reference size; for example a 2048x1536 screen
	/// gives max(2.0, 2.4) = 2.4. borderLabel and OnGUI scale fonts and rectangles by it.
	/// </summary>
	public	static	float	aspect	=	1;

	/// <summary>
	/// Set at the end of Start; a later Global that finds it non-null destroys itself, and most
	/// static methods dereference it without a null check.
	/// </summary>
	public	static	Global	myInstance;

	/// <summary>
	/// When left empty, setMoreGamers leaves the MoreGamers component disabled and subscribes no
	/// banner handler.
	/// </summary>
	public	string	MoreGamersID	=	string.Empty;
	
	public	string	BundleID		=	string.Empty;
	public	string	GameVersionOverride		=	string.Empty;
	public	string	BundleVersionCode		=	string.Empty;
	[Header("Amazon IDs")]
	public	bool	isAmazon		=	false;
	
	[Header("Apple IDs")]
	public	string	AppleAdmob				=	string.Empty;
	public	string	AppleAnalyticsID		=	string.Empty;
	public	string	AppleAnalyticsApp		=	string.Empty;
	public 	string 	AppleFyberApp			=	string.Empty;
	public 	string 	AppleFyberSecurityToken	=	string.Empty;
	public	string	AppleVersion			=	"1.0";
	
	[Header("Google Play IDs")]
	public	string	GooglePlayAdmob			=	string.Empty;
	public	string	GooglePlayAnalyticsID	=	string.Empty;
	public	string	GooglePlayAnalyticsApp	=	string.Empty;
	public 	string 	AndroidFyberApp			=	string.Empty;
	public 	string 	AndroidFyberSecurityToken=	string.Empty;
	public	string	AndroidVersion			=	"1.0";
	
	public	string	AmazonAdmob				=	string.Empty;
	public	string	AmazonAnalyticsID		=	string.Empty;
	public	string	AmazonAnalyticsApp		=	string.Empty;
	public	string	AmazonVersion			=	"1.0";
	
	[Header("Windows Phone IDs")]
	public	string	WindowsAdmob			=	string.Empty;
	public	string	WindowsAnalyticsID		=	string.Empty;
	public	string	WindowsAnalyticsApp		=	string.Empty;
	public	string	WindowsVersion			=	"1.0";
	
	[Header("Windows Desktop IDs")]
	public	string	AppID			=	string.Empty;
	public	string	UnitID			=	string.Empty;
	public	int 	bannerWidth		=	728;
	public	int 	bannerHeight	=	90;
	
	public	const int MAX_SLOTS = 8;
	
	public	Texture2D	defaultBanner;
	public	Texture2D	bannerBorder;
	
	public	RectOffset	bannerMargins;
	
	[Header("")]
	public	Texture2D	defaultAd;
	/// <summary>
	/// Update advances webAd through this array every changeWebAdEvery seconds and wraps it to 0;
	/// with an empty array webAd stays 0.
	/// </summary>
	public	Texture2D[]	webAds;
	public	int			webAd=0;
	
	protected		float	webAdTimer;
	public			float	changeWebAdEvery = 30;
	
	public	Texture2D	adBorder;
	public	int		adBorderThickness	=	15;

	[Header("WebPlayer")]
	public	BrandingBar	FogAPI	=	new BrandingBar();
	
	[Header("")]
	public bool takesScreenshots=false;
	private float screenshotTimer;
	/// <summary>
	/// Seconds between automatic screenshots, only while takesScreenshots is true.
	/// </summary>
	public	float	screenshotsEvery	=	10;
	
	private	float	fpsTimer;
	/// <summary>
	/// LateUpdate counts frames here and copies the count to framesLastSecond each time a full
	/// second of fpsTimer has passed; fps is the average over the whole run.
	/// </summary>
	public	int		framesThisSecond;
	protected	int	framesLastSecond;
	public	int		overallframes;
	public	float	fps;
	public	bool	showFPS	=	false;
	public	GUISkin	FPSskin;
	
	/// <summary>
	/// Returns the last in-house banner delivered to OnInHouseReceived, or null before any arrives.
	/// </summary>
	public static	MG.Events.EventBannerArgs	getAdInfo() { return adInfo; }
	
	// MUSIC
	[Header("Music")]
	public	AudioClip		Menu;
	public	AudioClip		Levels;
	protected	AudioSource	myAudio;
	
	/// <summary>
	/// Leaves the track alone when the menu clip is already playing, so calling this on each scene
	/// load does not restart it.
	/// </summary>
	public void MenuMusic()
	{
		if (!myAudio)	return;
		
		if (myAudio.clip == Menu && myAudio.isPlaying)
			return;
		
		myAudio.clip = Menu;
		myAudio.Play();
	}
	
	public void LevelMusic()
	{
		if (!myAudio)	return;
		
		if (myAudio.clip == Levels && myAudio.isPlaying)
			return;
		
		myAudio.clip = Levels;
		myAudio.Play();
	}
	
	public void StopMusic()
	{
		myAudio.Stop();
	}
	
	//	START
	protected	Analytics	myAnalytics;
	protected	MoreGamers myMoreGames;
	protected 	SponsorPayPlugin myFyber;
	
	[Header("Push Notifications")]
	public		string		OneSignalAppID	=	string.Empty;
	public		string		GoogleProjectID	=	string.Empty;
	
	//	START
	IEnumerator Start()
	{
		Debug.Log("Start");
		if (myInstance)
		{
			DestroyImmediate(gameObject);
			yield break;
		}

		myAudio	=	GetComponent<AudioSource>();
		if (myAudio)
			myAudio.loop	=	true;
		
		// Uses the larger ratio, so scaled GUI fills the screen along the axis that grew more.
		aspect	=	Mathf.Max((float)Screen.width/originalWidth, (float)Screen.height/originalHeight);

		FogAPI.enabled	=	false;
		
		// An analytics failure is only printed, so the remaining services still start.
		try
		{
			setAnalytics();
		} catch(Exception e)
		{
			print("Analytix error!!!: " + e);
		}
		
		setMoreGamers();
		
		// These handlers are static and use myInstance, which is assigned at the end of this
		// method.
		AdmobAdAgent.OnDismissScreenInterstitial		+= OnDismissScreenInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial		+= OnPresentInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial		+= OnLeaveApplicationInterstitial;
		AdmobAdAgent.OnReceiveAdInterstitial			+= OnInterstitialReceived;
		
		screenshotTimer	=	Time.time;
		
		Debug.Log("OneSignal");
		// On Amazon the project ID is null and the platform tag is "Amazon"; otherwise "Google".
		OneSignal.Init(OneSignalAppID, isAmazon ? (string)null : GoogleProjectID, HandleNotification);
		OneSignal.SendTag("Platform", isAmazon ? "Amazon" : "Google");
		
		Debug.Log("Fyber");
		setFyber();
		
		if (!isAmazon)
			setGooglePlay();
		
		// Assigned only after all setup, and the object survives scene loads so the singleton and
		// its subscriptions persist.
		myInstance	=	this;
		DontDestroyOnLoad(gameObject);
		
		Debug.Log("End of Start");
	}
	
	public delegate void AdExit();
	/// <summary>
	/// Called when an interstitial is dismissed and also when ShowInterstitial has nothing to show,
	/// so callers can resume their flow in both cases.
	/// </summary>
	public 	AdExit	OnAdExit;
	
	public delegate void CoinsReceived(SuccessfulCurrencyResponse response);
	/// <summary>
	/// Receives each successful SponsorPay currency response.
	/// </summary>
	public	CoinsReceived OnCoinsReceived;
	
	/// <summary>
	/// Shows the message through the first FOGPopup in the scene; with none present the exception
	/// is caught and nothing is shown.
	/// </summary>
	public static void Popup(string message, AudioClip sound = null)
	{
		try
		{
			FindObjectOfType<FOGPopup>().Popup(message, sound);
		}
		catch { }
	}
	
	/// <summary>
	/// OneSignal callback: shows the text as a popup and logs it; the extra data and active flag
	/// are not used.
	/// </summary>
	protected	static void	HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
	{
		Popup(message, null);
		Debug.Log(message);
	}
	
	/// <summary>
	/// Amazon builds use the Amazon AdMob ID, all others the Google Play one.
	/// </summary>
	public string	AdmobID()
	{
		if (isAmazon)
			return	AmazonAdmob;
		
		return	GooglePlayAdmob;
	}
	
	/// <summary>
	/// Reuses an Analytics component on this object or adds one, fills tracking ID and name by
	/// store, then replaces the version with getGameVersion, so GameVersionOverride wins when set.
	/// </summary>
	public void	setAnalytics()
	{
		myAnalytics	=	gameObject.GetComponent<Analytics>();
		if (!myAnalytics)
			myAnalytics	=	gameObject.AddComponent<Analytics>();
		
		if (isAmazon)
		{
			myAnalytics.trackingID		=	AmazonAnalyticsID;
			myAnalytics.appName			=	AmazonAnalyticsApp;
			myAnalytics.appVersion		=	AmazonVersion;
		}
		else
		{
			myAnalytics.trackingID		=	GooglePlayAnalyticsID;
			myAnalytics.appName			=	GooglePlayAnalyticsApp;
			myAnalytics.appVersion		=	AndroidVersion;
		}
		
		myAnalytics.appVersion		=	getGameVersion();
		
		if (myAnalytics.trackingID == string.Empty || myAnalytics.appName == string.Empty)
			return;
	}
	
	/// <summary>
	/// The component is disabled at once and only re-enabled after its ID and store are written, so
	/// with an empty MoreGamersID it stays off.
	/// </summary>
	public void setMoreGamers()
	{
		myMoreGames	=	FindObjectOfType<MoreGamers>();
		if (!myMoreGames)
			myMoreGames	=	gameObject.AddComponent<MoreGamers>();
		if (myMoreGames)
			myMoreGames.enabled=false;
		
		if (MoreGamersID == string.Empty || !myMoreGames)	return;
		
		// Writes the private fields on the Singleton instance by reflection; MoreGamers must have
		// instance fields with these exact names or GetField returns null.
		FieldInfo	gameIdField = typeof(MoreGamers).GetField("m_moreGamersGameID", BindingFlags.NonPublic | BindingFlags.Instance);
		gameIdField.SetValue(Singleton<MoreGamers>.Instance, MoreGamersID);
		
		FieldInfo	storeField = typeof(MoreGamers).GetField("m_store", BindingFlags.NonPublic | BindingFlags.Instance);
		// A device model containing "Amazon" overrides the runtime platform; platforms not listed
		// fall back to WindowsDesktop.
		if (SystemInfo.deviceModel.Contains("Amazon"))
			storeField.SetValue(Singleton<MoreGamers>.Instance, Enums.Platform.Amazon);
		else
		{
			switch(Application.platform)
			{
			case RuntimePlatform.Android:
				storeField.SetValue(Singleton<MoreGamers>.Instance, Enums.Platform.GooglePlay);
				break;
			case RuntimePlatform.IPhonePlayer:
				storeField.SetValue(Singleton<MoreGamers>.Instance, Enums.Platform.AppleAppStore);
				break;
			case RuntimePlatform.WP8Player:
				storeField.SetValue(Singleton<MoreGamers>.Instance, Enums.Platform.WP8);
				break;
			default:
				storeField.SetValue(Singleton<MoreGamers>.Instance, Enums.Platform.WindowsDesktop);
				break;
			}
		}
		
		// Banner deliveries set hasInHouseAd and adInfo through OnInHouseReceived.
		MG.MoreGamers.OnBannerReceived += OnInHouseReceived;
		
		myMoreGames.enabled=true;
	}
	
	//	UPDATE
	void	Update()
	{
		// Retries a deferred in-house load each frame until the MoreGamers singleton exists.
		if (mustLoadInHouseASAP)	LoadInHouse(mustLoadInHouseSlot);
		if (Time.time - webAdTimer > changeWebAdEvery)
		{
			webAdTimer	=	Time.time;
			webAd++;
			if (webAd >= webAds.Length)	webAd	=	0;
		}
		
		if (takesScreenshots)
		{
			if(Time.time - screenshotTimer > screenshotsEvery)
			{
				screenshotTimer=Time.time;
				StartCoroutine(ScreenshotManager.Save("Screenshot", "MyScreenshots", false));
			}
		}
	}
	
	//	LATEUPDATE
	void	LateUpdate()
	{
		// Average since start: for example 600 frames at Time.time 10 gives 60.
		fps	=	overallframes/Time.time;
		
		fpsTimer	+=	Time.deltaTime;
		if (fpsTimer>1.0f)
		{
			// Subtracting 1 instead of resetting keeps the remainder, so 1.02 seconds leaves 0.02
			// for the next window.
			fpsTimer		-=	1.0f;
			framesLastSecond	=	framesThisSecond;
			framesThisSecond	=	0;
		}
		
		framesThisSecond++;
		overallframes++;
	}
	
	/// <summary>
	/// Draws the text four times in the border colour, shifted by the scaled thickness left, right,
	/// up and down, then once in its own colour on top. The style is shared (GUI.skin.label by
	/// default), so colour and font size are put back afterwards. For example thickness 2 at aspect
	/// 1.5 shifts by 3 pixels.
	/// </summary>
	public static	void			borderLabel(Rect labelRect, string label, Color borderColour, uint borderThickness = 2, GUIStyle style = null)
	{
		if (style == null) style = GUI.skin.label;
		
		Color	ncol	=	style.normal.textColor;
		style.normal.textColor	=	borderColour;
		int	oldFontSize	=	style.fontSize;
		style.fontSize	=	Mathf.CeilToInt(style.fontSize*aspect);
		int	scaledThickness	=	Mathf.CeilToInt(borderThickness*aspect);
		
		Rect	rect1	=	new Rect(labelRect);
		// Moving xMin or yMin also shrinks or widens the rect by the same amount, so each copy
		// shifts its starting edge.
		rect1.xMin	+=	scaledThickness;
		GUI.Label(rect1, label, style);
		
		Rect	rect2	=	new Rect(labelRect);
		rect2.xMin	-=	scaledThickness;
		GUI.Label(rect2, label, style);
		
		Rect	rect3	=	new Rect(labelRect);
		rect3.yMin	+=	scaledThickness;
		GUI.Label(rect3, label, style);
		
		Rect	rect4	=	new Rect(labelRect);
		rect4.yMin	-=	scaledThickness;
		GUI.Label(rect4, label, style);
		
		style.normal.textColor	=	ncol;
		
		GUI.Label(labelRect, label, style);
		
		style.fontSize = oldFontSize;
	}	
	
	//	APP STORE LINKS
	public	static	string	APPSTORE_GOOGLE	=	"https://play.google.com/store/apps/developer?id=Example+Studio";
	public	static	string	APPSTORE_ITUNES	=	"http://appstore.com/examplestudio";
	public	static	string	APPSTORE_AMAZON	=	"amzn://apps/android?s=Example%20Studio";
	public	static	string	APPSTORE_WINDOWS=	"ms-windows-store:Publisher?name=Example Studio";
	public	static	string	APPSTORE_WP8	=	"ms-windows-store:search?publisher=Example Studio";
	
	//	AD SHOWN
	protected static	MG.Events.EventBannerArgs	adInfo;
	
	/// <summary>
	/// For Amazon, swaps the app-scheme prefix for a web download prefix and keeps the query, so
	/// the link also opens in a browser.
	/// </summary>
	public static string	appStoreLink()
	{
		if (myInstance.isAmazon == true)
			return APPSTORE_AMAZON.Replace("amzn://apps/android?", "http://www.amazon.com/gp/mas/dl/android?");

		return	APPSTORE_GOOGLE;
	}
	
	/// <summary>
	/// When negative, analytics events send Application.loadedLevel as their value instead.
	/// </summary>
	public static int level = -1;
	
	/// <summary>
	/// The category gets the game name in brackets when Game is set, for example Game "Run" gives
	/// "(Run) MoreGames".
	/// </summary>
	public static void moreGames()
	{
		string	where	=	string.Empty;
		
		//	WEBPLAYER - JUMP TO THE GAMES WEBSITE
		where	=	"http://games.example";
		
		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "MoreGames", "Clicked", where, level < 0 ? Application.loadedLevel : level);
		Application.OpenURL(where);
	}
	
	/// <summary>
	/// Logs a MoreApps click and opens the store link chosen by isAmazon.
	/// </summary>
	public static	void	moreApps()
	{
		string	where	=	string.Empty;
		if (myInstance.isAmazon == true)
			where	=	APPSTORE_AMAZON;
		else
			where	=	APPSTORE_GOOGLE;
		
		if (where == null || where == string.Empty)		return;
		
		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "MoreApps", "Clicked", where, level < 0 ? Application.loadedLevel : level);
		Application.OpenURL(where);
	}
	
	/// <summary>
	/// The button has no content and GUIStyle.none, so the whole rect is an invisible click area
	/// over the texture that opens moreApps.
	/// </summary>
	static	void	drawDefaultAd(Rect r)
	{
		GUI.DrawTexture(r, myInstance.defaultAd);
		
		if (GUI.Button(r, string.Empty, GUIStyle.none))	moreApps();
		
		//	INLAY
		if (myInstance.adBorder)
		{
			// Border thickness is scaled by the drawn width against the texture width: a 512-wide
			// rect for a 1024-wide ad and thickness 15 gives 7 pixels on each side.
			float	scale	=	r.width / myInstance.defaultAd.width;
			int	border	=	(int)(myInstance.adBorderThickness * scale);
			Rect	borderRect	=	new Rect(r.xMin - border, r.yMin - border, r.width + 2*border, r.height + 2*border);
			GUI.DrawTexture(borderRect, myInstance.adBorder);
		}
	}
	
	/// <summary>
	/// Returns the updated shown flag; callers keep it and pass it back each frame so AdShown is
	/// logged once. Without a banner or with an empty click URL it draws the default ad and returns
	/// the flag unchanged.
	/// </summary>
	public static	bool	drawInHouseAd(Rect r, bool hasBeenShownBefore)
	{
		if (!hasInHouseAd || adInfo == null || adInfo.ClickURL == string.Empty)
		{
			drawDefaultAd(r);
			return	hasBeenShownBefore;
		}
		
		GUI.DrawTexture(r, adInfo.Image);
		
		if (myInstance.adBorder)
		{
			// Scale is taken from defaultAd's width even when drawing the in-house image, so
			// defaultAd must be assigned.
			float	scale	=	r.width / myInstance.defaultAd.width;
			int	border	=	(int)(myInstance.adBorderThickness * scale);
			Rect	borderRect	=	new Rect(r.xMin - border, r.yMin - border, r.width + 2*border, r.height + 2*border);
			GUI.DrawTexture(borderRect, myInstance.adBorder);
		}
		
		if (!hasBeenShownBefore)
		{
			Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "InternalAds", "AdShown", adInfo.ClickURL, level < 0 ? Application.loadedLevel : level);
			hasBeenShownBefore	=	true;
		}
		
		if (GUI.Button(r, string.Empty, GUIStyle.none))
		{
			Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "InternalAds", "AdClicked", adInfo.ClickURL, level < 0 ? Application.loadedLevel : level);
			Application.OpenURL(adInfo.ClickURL);
		}
		
		return	hasBeenShownBefore;
	}
	
	/// <summary>
	/// Deferred in-house request that Update replays through LoadInHouse while mustLoadInHouseASAP
	/// is true.
	/// </summary>
	protected	static int		mustLoadInHouseSlot	=	0;
	protected	static bool		mustLoadInHouseASAP	=	false;
	
	/// <summary>
	/// Reads the private static instanceCreated flag by reflection, so the banner is requested only
	/// when the MoreGamers singleton already exists; otherwise the request is queued for Update.
	/// The slot is stored but not passed to banner.
	/// </summary>
	public static void	LoadInHouse(int slot = 1)
	{
		FieldInfo f = typeof(MoreGamers).GetField("instanceCreated", BindingFlags.NonPublic | BindingFlags.Static);
		var _instanceCreated = (bool) f.GetValue(null);
		if (_instanceCreated)
		{
			Singleton<MoreGamers>.Instance.banner(MG.Enums.BannerSize.STANDARD);
			mustLoadInHouseASAP=false;
		}
		else
		{
			mustLoadInHouseASAP=true;
			mustLoadInHouseSlot=slot;
		}
	}
	
	//	INTERSTITIAL
	public static IEnumerator LoadInterstitial(int slot = 1)
	{
		while (!myInstance)
			yield return null;
		
		MonoBehaviour.print("Trying to load ads...");
		
		//	Fyber
		try
		{
			MonoBehaviour.print("Requesting video ad");
			myInstance.myFyber.RequestBrandEngageOffers(null, true);
		} catch {}
		
		try
		{
			LoadInHouse(slot);
		} catch {}
		
		//	ADMOB
		if (PlayerPrefs.GetInt("com.fog.removeads", 0) == 0)
		{
			Debug.Log("Hasn't bought no ads, loading...");
			try
			{
				if (myInstance.AdmobID() == string.Empty)	yield break;
				
				AdmobAd.Instance().Init(myInstance.AdmobID());
				AdmobAd.Instance().LoadInterstitialAd(true);
			}
			catch {}
		}
	}
	
	/// <summary>
	/// Set by OnInterstitialReceived and the SponsorPay interstitial handlers; ShowInterstitial
	/// clears it.
	/// </summary>
	public static bool		hasInterstitial	=	false;
	/// <summary>
	/// Set once the first banner arrives and not cleared in this class.
	/// </summary>
	public static bool		hasInHouseAd	=	false;
	/// <summary>
	/// Set or cleared by the SponsorPay offer responses; VideoAd only starts a video while it is
	/// true.
	/// </summary>
	public static bool		hasVideoAd		=	false;
	
	/// <summary>
	/// Does nothing once ads are removed; otherwise shows a loaded interstitial or, if none, calls
	/// OnAdExit right away.
	/// </summary>
	public static  void		ShowInterstitial()
	{
		if (PlayerPrefs.GetInt("com.fog.removeads", 0) != 0)
		{
			Debug.Log("Has bought no ads, not showing...");
			return;
		}

		if (hasInterstitial)
		{
			AdmobAd.Instance().ShowInterstitialAd();
			// Cleared so the same ad is not shown twice; a new one needs another load.
			hasInterstitial =false;
		}
		else
		if (myInstance.OnAdExit != null)
			myInstance.OnAdExit();
	}
	
	//	ADS
	public static void OnPresentInterstitial()
	{
		if (Analytics.gua != null)		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "ExternalAds", "AdShown", Time.time.ToString("F2"), level < 0 ? Application.loadedLevel : level);

		
		myInstance.adTime			=	Time.time;
		Time.timeScale	= 0;
	}

	private	float	adTime	=	0;
	/// <summary>
	/// Logs Time.time minus adTime, formatted to two decimals, restores timeScale and hands control
	/// back through OnAdExit.
	/// </summary>
	public static void OnDismissScreenInterstitial()
	{
		if (Analytics.gua != null)		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "ExternalAds", "AdDismissed", (Time.time-myInstance.adTime).ToString("F2"), level < 0 ? Application.loadedLevel : level);
		
		Time.timeScale	= 1;
		if (myInstance.OnAdExit != null)	myInstance.OnAdExit();
	}
	
	public static void OnLeaveApplicationInterstitial()
	{
		if (Analytics.gua != null)		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "ExternalAds", "AdClicked", null, level < 0 ? Application.loadedLevel : level);
	}
	
	public static void	OnPlayerFailed(Vector3 where)
	{
		// Sends the failure position as the event label.
		if (Analytics.gua != null)		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "Player", "Failed", where.ToString(), level < 0 ? Application.loadedLevel : level);
	}
	
	public void OnApplicationQuit()
	{
		// Quit and pause events send -1 as the value rather than a level number.
		if (Analytics.gua != null)		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "Player", "QuitsApp", Application.loadedLevelName, -1);
	}
	
	public void OnApplicationPause(bool paused)
	{
		// Logs only when the app goes into the background, not on resume.
		if (paused)
		if (Analytics.gua != null)		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "Player", "PausesApp", Application.loadedLevelName, -1);
	}	
	
	/// <summary>
	/// MoreGamers banner handler: keeps the banner arguments for drawInHouseAd and getAdInfo.
	/// </summary>
	public static void OnInHouseReceived(object sender, MG.Events.EventBannerArgs args)
	{
		print ("Global says In House Received");
		hasInHouseAd	=	true;
		adInfo	=	args;
	}
	
	public static void OnInterstitialReceived()
	{
		hasInterstitial	=	true;
	}
	
	/// <summary>
	/// Returns null for a missing texture and otherwise the same Texture2D reference.
	/// </summary>
	public static Texture2D	clone(Texture2D tex)
	{
		if (!tex)	return	null;
		
		return	tex;
	}
	
	public enum			Where	{	Left, Right	}
	
	/// <summary>
	/// Moves what horizontally so basedOn's renderer bounds touch the left or right screen edge in
	/// the main camera's world space. For example a screen left edge at x = -5 and bounds min x =
	/// -3 moves the object by -2. basedOn defaults to what, and nothing moves without a Renderer.
	/// </summary>
	public static	void	moveToEdge(GameObject what, Where edge, GameObject basedOn)
	{
		if (basedOn == null)	basedOn	=	what;
		if (!basedOn.GetComponent<Renderer>())	return;
		
		Bounds	b	=	basedOn.GetComponent<Renderer>().bounds;
		
		switch(edge)
		{
		case Where.Left:
			what.transform.position	=	new Vector3(what.transform.position.x + (Camera.main.ScreenToWorldPoint(Vector3.zero).x - b.min.x), what.transform.position.y, what.transform.position.z);
			break;
		case Where.Right:
			what.transform.position	=	new Vector3(what.transform.position.x + (Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x - b.max.x), what.transform.position.y, what.transform.position.z);
			break;
		}
	}
	
	public	void	OnGUI()
	{
		if (!showFPS)	return;
		
		// Draws last second's frame count in a strip 50 * aspect high along the bottom of the
		// screen.
		borderLabel(new Rect(0, Screen.height - 50*aspect, Screen.width, 50*aspect), framesLastSecond.ToString(), Color.black, 1, FPSskin != null ? FPSskin.label : GUI.skin.label);
	}
	
	/// <summary>
	/// Reads from the first Global found, so a null result gives an empty string; a set override
	/// wins over the store versions.
	/// </summary>
	public string getGameVersion()
	{
		Global _global = FindObjectOfType<Global>();
		if (!_global)
			return string.Empty;
		
		if (_global.GameVersionOverride != string.Empty)
			return _global.GameVersionOverride;
		return isAmazon ? _global.AmazonVersion : _global.AndroidVersion;
	}
	
	//	FYBER
	public	void	setFyber()
	{
		gameObject.AddComponent<SponsorPayPluginMonoBehaviour>();
		SponsorPayPluginMonoBehaviour.PluginInstance = new SponsorPayPlugin(gameObject);
		myFyber	=	SponsorPayPluginMonoBehaviour.PluginInstance;
		myFyber.OnNativeExceptionReceived				+= fyberOnNativeExceptionReceivedFromSDK;
		myFyber.OnBrandEngageRequestResponseReceived	+= fyberOnSPBrandEngageResponseReceived;
		myFyber.OnBrandEngageRequestErrorReceived		+= fyberOnSPBrandEngageErrorReceived;
		myFyber.OnBrandEngageResultReceived			 	+= fyberOnMBEResultReceived;
		myFyber.OnSuccessfulCurrencyRequestReceived		+= fyberOnSuccessfulCurrencyRequestReceived;
		myFyber.OnDeltaOfCoinsRequestFailed				+= fyberOnSPDeltaOfCoinsRequestFailed;
		
		myFyber.Start(AndroidFyberApp, string.Empty, AndroidFyberSecurityToken);
		myFyber.ShowBrandEngageRewardNotification(false);
		myFyber.ShowVCSNotifications(false);
	}
	
	// RAISED WHEN THERE'S AN EXCEPTION IN NATIVE CODE
	protected	static void	fyberOnNativeExceptionReceivedFromSDK(string message)
	{
		MonoBehaviour.print("fyberOnNativeExceptionReceivedFromSDK says: " + message);
	}
	
	// RAISED WHEN THE PLUGIN RECEIVES A RESPONSE ABOUT OFFER AVAILABILITY; CAN INDICATE THAT NO OFFER IS AVAILABLE
	protected static void fyberOnSPBrandEngageResponseReceived(bool offersAvailable)
	{
		if (offersAvailable)
		{
			MonoBehaviour.print ("fyberOnSPBrandEngageResponseReceived says: Offers Available");
			hasVideoAd	=	true;
		}
		else
		{
			MonoBehaviour.print ("fyberOnSPBrandEngageResponseReceived says: No Offers Available");
			hasVideoAd	=	false;
		}
	}
	
	// RAISED WHEN PLUGIN CAN'T COMMUNICATE WITH THE FYBER SERVERS. CAN OCCUR WHEN USER INVOKES THE OFFERWALL AFTER OFFER REQUEST OR INACTIVITY LOWER THAN THE ELAPSED TIME BETWEEN TWO REQUESTS
	protected static void fyberOnSPBrandEngageErrorReceived(string message)
	{
		MonoBehaviour.print ("fyberOnSPBrandEngageErrorReceived says: " + message);
		hasVideoAd	=	false;
	}
	
	/// <summary>
	/// Reached after a video ends; it clears the flag, logs the result message as the event action
	/// and starts loading the next round of ads.
	/// </summary>
	protected	static void	fyberOnMBEResultReceived(string message)
	{
		MonoBehaviour.print("fyberOnMBEResultReceived says: " + message);
		hasVideoAd	=	false;
		
		//	GUA
		if (Analytics.gua != null)		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "VideoAds", message, null, level < 0 ? Application.loadedLevel : level);
		
		// Start downloading a video
		myInstance.StartCoroutine(LoadInterstitial());
	}	
	
	// RAISED WHEN VIDEO COINS HAVE BEEN RECEIVED
	protected static void fyberOnSuccessfulCurrencyRequestReceived(SuccessfulCurrencyResponse response)
	{
		MonoBehaviour.print("fyberOnSuccessfulCurrencyRequestReceived says  you get " + response.DeltaOfCoins + " " + response.CurrencyName);
		if (myInstance.OnCoinsReceived != null)	myInstance.OnCoinsReceived(response);
		
		// Start downloading a video
		myInstance.StartCoroutine(LoadInterstitial());
	}
	
	// RAISED WHEN VIDEO COINS NOT RECEIVED
	protected static void fyberOnSPDeltaOfCoinsRequestFailed(RequestError error)
	{
		MonoBehaviour.print("fyberOnSPDeltaOfCoinsRequestFailed says: " + error.Message + "(" + error.Type + " " + error.Code + ")");
		
		// Start downloading a video
		myInstance.StartCoroutine(LoadInterstitial());
	}	
	
	//	INTERSTITIALS
	protected static void fyberOnSPInterstitialResponseReceived(bool adsAvailable)
	{
		if (adsAvailable)
		{
			MonoBehaviour.print ("fyberOnSPInterstitialResponseReceived says: Offers Available");
			hasInterstitial	=	true;
		}
		else
		{
			MonoBehaviour.print ("fyberOnSPInterstitialResponseReceived says: Offers Available");
			hasInterstitial	=	false;
		}
	}
	
	// RAISED WHEN PLUGIN CAN'T COMMUNICATE WITH THE FYBER SERVICE
	protected static void fyberOnSPInterstitialErrorReceived(string errorMessage)
	{
		hasInterstitial	=	false;
		MonoBehaviour.print("fyberOnSPInterstitialErrorReceived says: " + errorMessage);
	}
	
	// RAISED WHEN INTERSTITIAL CLOSED
	protected static void fyberOnSPInterstitialStatusCloseReceived(string closeReason)
	{
		hasInterstitial	=	false;
		MonoBehaviour.print("fyberOnSPInterstitialStatusErrorReceived says: " + closeReason);
		
		// Start downloading a video
		myInstance.StartCoroutine(LoadInterstitial());
	}
	
	// RAISED WHEN INTERSTITIAL COULDN'T BE SHOWN DUE TO AN ERROR
	protected static void fyberOnSPInterstitialStatusErrorReceived(string errorMessage)
	{
		hasInterstitial	=	false;
		MonoBehaviour.print("fyberOnSPInterstitialStatusErrorReceived says: " + errorMessage);
		
		// Start downloading a video
		myInstance.StartCoroutine(LoadInterstitial());
	}
	
	//	WORD STYLE VID
	public	static void	ShowVideoAd()
	{
		myInstance.VideoAd();
	}
	
	/// <summary>
	/// Returns unless an offer response marked a video available, then logs VIDEO_START and starts
	/// playback.
	/// </summary>
	public	void	VideoAd()
	{
		if (!hasVideoAd)	return;
		
		//	GUA
		if (Analytics.gua != null)		Analytics.gua.sendEventHit((myInstance.Game != string.Empty ? "(" + myInstance.Game + ") ": string.Empty) + "VideoAds", "VIDEO_START", null, level < 0 ? Application.loadedLevel : level);
		
		myFyber.StartBrandEngage();
	}
	
	//	GOOGLE PLAY
	public 	void setGooglePlay()
	{
		Debug.Log("GooglePlay");
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
			
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
	}
	
	public void Authenticate()
	{
		Debug.Log("Authenticate");
		// The callback only logs the result and avatar URL; nothing else waits on it.
		PlayGamesPlatform.Instance.localUser.Authenticate((bool success) =>
		{
			Debug.Log("Authenticate " + (success ? "succeeded" : "failed"));
			Debug.Log("Avatar URL: " + PlayGamesPlatform.Instance.GetUserImageUrl());
		});
	}
	
    /// <summary>
    /// Serializes the whole object graph with BinaryFormatter; every type in it must be marked
    /// Serializable.
    /// </summary>
    public static byte[] SaveDataToByteArray(object o)
    {
        BinaryFormatter bf = new BinaryFormatter();
 
        using(MemoryStream ms = new MemoryStream())
        {
            bf.Serialize(ms, o);
            return ms.ToArray();
        }
    }
 
	/// <summary>
	/// Null or empty input returns default(T) with a warning. Deserialization errors and a wrong
	/// cast are both caught, logged and turned into default(T), and the stream is disposed in
	/// finally in every case.
	/// </summary>
	public static T FromByteArray<T>(byte[] byteArray)
	{
		if (byteArray == null || byteArray.Length == 0)
		{
			Debug.LogWarning("Serialization of zero sized array!");
			return default(T);
		}
		
		MemoryStream ms = new MemoryStream(byteArray);
		
		try
		{
			BinaryFormatter bf = new BinaryFormatter();
			return (T) bf.Deserialize(ms);
		}
		catch (Exception e)
		{
			Debug.LogError("Error when reading stream: " + e.Message);
		} finally
		{
			if (ms != null)
			{
				ms.Dispose();
			}
		}
		return default(T);
	}
	
	/// <summary>
	/// Subscribers receive the raw bytes read by LoadGameData, ready for FromByteArray.
	/// </summary>
	public 	Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, byte[]>	OnGameLoad;
	
	public	Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, ISavedGameMetadata>	OnGameSave;
	public 	Action<GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus, ISavedGameMetadata>	OnGameOpen;
	
	/// <summary>
	/// Opens or creates the named save; if copies conflict, the one with the longest playtime is
	/// kept. The result goes to OnSavedGameOpened.
	/// </summary>
	public	static	void	OpenSavedGame(string filename)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, 
		                                                    ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
	}
	
	/// <summary>
	/// Only a successful open reaches OnGameOpen, whose metadata SaveGame and LoadGameData need;
	/// failure shows a popup.
	/// </summary>
	public static void OnSavedGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			if (myInstance.OnGameOpen != null)	myInstance.OnGameOpen(status, game);
		}
		else
		{
			Popup("Failed to open saved game");
		}
	}
	
	/// <summary>
	/// game must be metadata from an open call. The save's description records the current local
	/// time, and the cover image is added as PNG only when given.
	/// </summary>
	public static void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime, Texture2D savedImage = null)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		
		var updateForMetadata = new SavedGameMetadataUpdate.Builder()
			.WithUpdatedPlayedTime(totalPlaytime)
				.WithUpdatedDescription("Saved game at " + DateTime.Now);
        if (savedImage != null)
        {
				byte[] pngData = savedImage.EncodeToPNG();
    			updateForMetadata = updateForMetadata.WithUpdatedPngCoverImage(pngData);
        }
		
		SavedGameMetadataUpdate updatedMetadata = updateForMetadata.Build();
		
		savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
	}

	/// <summary>
	/// On success OnGameSave runs before the popup; failure only shows a popup.
	/// </summary>
	public static void OnSavedGameWritten(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			if (myInstance.OnGameSave != null)	myInstance.OnGameSave(status, game);
			
			Popup("Game saved!");
		}
		else
		{
			Popup("Game not saved!");
		}
	}
	
	/// <summary>
	/// Height is capped at width * 700 / 1024: a 1280x800 screen gives min(800, 875) = 800, a
	/// 2048x1536 one gives 1400. ReadPixels copies from the current render target, so call it after
	/// the frame has been drawn.
	/// </summary>
	public static Texture2D getScreenshot()
	{
		int height = Mathf.Min(UnityEngine.Screen.height, UnityEngine.Screen.width * 700 / 1024);
		Texture2D tex = new Texture2D(UnityEngine.Screen.width, height);
		tex.ReadPixels(new Rect(0, 0, UnityEngine.Screen.width, height), 0, 0);
		return tex;
	}
	
	/// <summary>
	/// Reads the bytes of an opened save; the result goes to OnSavedGameDataRead.
	/// </summary>
	public static void LoadGameData(ISavedGameMetadata game)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
	}
	
	
	/// <summary>
	/// A failed read calls neither OnGameLoad nor Popup.
	/// </summary>
	public static void OnSavedGameDataRead(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			if (myInstance.OnGameLoad != null)	myInstance.OnGameLoad(status, data);
			
			Popup("Game loaded!");
		}
	}
}
