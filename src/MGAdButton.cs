/*
 * Shows the current cross-promotion advert on a UI Image and opens its link when tapped. On
 * enable, a coroutine waits for the Global instance and the MoreGamers singleton, subscribes to
 * banner events and requests a banner. It then shows the cached ad, or a default texture, straight
 * away. Later banners replace it through OnBannerReceivedHandler until OnDisable unsubscribes.
 */
using MG.Enums;
using MG.Events;
using MG.Utils;
using MG;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class MGAdButton : MonoBehaviour
{
	[SerializeField]
	protected Image AdvertTexture;
	
	private string adURL = string.Empty;

	/// <summary>
	/// Every enable runs Enable again and subscribes the handler anew, and OnDisable removes it
	/// each time.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine ("Enable");
	}

    IEnumerator Enable()
    {
        while (!Global.myInstance)
            yield return null;
        while (!Singleton<MoreGamers>.Instance)
            yield return null;

        Debug.Log("Enabling MG ad");
        
        MoreGamers.OnBannerReceived += OnBannerReceivedHandler;
        Singleton<MoreGamers>.Instance.banner(BannerSize.L);
        if(!AdvertTexture)
            AdvertTexture = GetComponent<Image>();
        StartCoroutine(Global.LoadInterstitial(1));

        if(Global.myInstance)
        {

            // With no cached ad the default texture is used; the rect takes the shown texture's size.
            Texture2D image = Global.getAdInfo() != null ? Global.getAdInfo().Image : (Global.myInstance.defaultAd);
            // A pivot of (0,0) is the sprite's bottom-left corner, and 0.25 is its pixels-per-unit
            // value.
            AdvertTexture.sprite = Sprite.Create(image, new Rect(0,0,image.width,image.height), new Vector2(0, 0), 0.25f);
            adURL = Global.getAdInfo() != null ? Global.getAdInfo().ClickURL : string.Empty;
        }
    }

	void OnDisable()
	{
		MoreGamers.OnBannerReceived -= OnBannerReceivedHandler;
	}
	
	private void OnBannerReceivedHandler(object sender, EventBannerArgs args)
	{
		// Only the object named MG Ad reacts, so any other MGAdButton keeps its current ad.
		if (this != null && gameObject.name == "MG Ad")
        {
			adURL = args.ClickURL;
			AdvertTexture.sprite = Sprite.Create(args.Image, new Rect(0,0, args.Image.width, args.Image.height), new Vector2(0, 0), 0.25f);
            
            Texture2D t1 = args.Image;
            Texture2D t2 = args.Image;
            // t1 and t2 are the same texture, so Shown is true only when the banner is the
            // default ad, and a real banner sends AdShown.
            bool Shown = (t2 == t1) && t2 == Global.myInstance.defaultAd;


            AdvertTexture.sprite = Sprite.Create(t1, new Rect(0, 0, t1.width, t1.height), new Vector2(0, 0), 0.25f);
            if (!Shown)
            {
                print("Has not been shown before");
                // The event value is Global.level, or loadedLevel + level when level is below 1;
                // for example, level 0 in scene 2 sends 2.
                Analytics.gua.sendEventHit((Global.myInstance.Game != string.Empty ? "(" + Global.myInstance.Game + ") " : string.Empty) + "InternalAds", "AdShown", adURL, Global.level < 1 ? Application.loadedLevel + Global.level : Global.level);
                Shown = true;
            }
        }
	}

    /// <summary>
    /// Opens the cached ad's link and reports the click, labelled with the adURL from the last
    /// banner. With no cached ad it falls back to the more-games page. An interstitial load starts
    /// either way.
    /// </summary>
    public void AdClicked()
    {
        StartCoroutine(Global.LoadInterstitial(1));
        if (Global.getAdInfo() != null)
        {
            Application.OpenURL(Global.getAdInfo().ClickURL);
            Analytics.gua.sendEventHit((Global.myInstance.Game != string.Empty ? "(" + Global.myInstance.Game + ") " : string.Empty) + "InternalAds", "AdClicked", adURL, Global.level < 1 ? Application.loadedLevel + Global.level : Global.level);
        }
        else
        {
            Global.moreGames();
        }
    }
}
