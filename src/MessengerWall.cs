/*
 * Builds a pop-up panel of quick chat messages. Start first appends lines from bought chat packs
 * to messages, then creates one prefab per message in a two-column grid. The grid goes under the
 * ScrollRect content only when its rows exceed what fits. Update scales the panel vertically
 * between 0 and the sign of the trigger button's y scale over animationTime, and Trigger and Close
 * restart that animation. Blah takes a chosen message, hands it to ProfileMessenger and closes.
 * While open the panel keeps MultiplayerManager.instance.canRotateCue false.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MessengerWall : MonoBehaviour
{
    public uint fontSize = 20;

    public const string SEPARATOR = "><";
    public string[] messages;
    public GameObject messagePrefab;
    protected float containerW;
    protected float containerH;
    protected RectTransform containerRT;
    public Font font;
    [SerializeField]
    protected bool isClosed = false;
    protected float animationStart;
    protected RectTransform scroller;
    public float animationTime = 0.5f;
    public GameObject triggerButton;

    public void Trigger()
    {
        isClosed = !isClosed;
        animationStart = Time.time;
    }

    private void ToggleTriggerButton()
    {
        Button btn = triggerButton.GetComponent<Button>();
        Image img = triggerButton.GetComponent<Image>();
        btn.interactable = !btn.interactable;
        // Alpha flips between 0 and 1; any value other than exactly 0 becomes 0.
        img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a == 0?1:0);
    }

    private void OnEnable()
    {
        // On enable the button is forced to interactable and opaque, so the toggle starts from a
        // known state.
        Button btn = triggerButton.GetComponent<Button>();
        Image img = triggerButton.GetComponent<Image>();
        btn.interactable = true;
        img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
    }

    // Use this for initialization
    void Start()
    {
        LoadChatPacks();
        // Puts the animation start two durations in the past, so the first lerp factor is at least
        // 2. Vector3.Lerp clamps that to 1, and the panel starts in its end state without
        // animating.
        animationStart = Time.time - 2 * animationTime;
        containerRT = gameObject.GetComponent<RectTransform>();
        containerW = containerRT.rect.width;
        // The container's starting height is used as the height of one message row.
        containerH = containerRT.rect.height;

        scroller = gameObject.GetComponent<ScrollRect>().content;
        // Truncated count of rows that fit in the content: 500 units of content with 60-unit rows
        // gives 8.
        int rowsMax = (int)(scroller.rect.height / containerH);
        print(rowsMax + " rows max");
        // Rounded up: with 17 messages this compares 9 rows against rowsMax.
        bool scrollWanted = (Mathf.CeilToInt(messages.Length / 2.0f) > rowsMax);
        for (int i = 0; i < messages.Length; i++)
        {
            // Messages are placed from the last backwards, filling from the bottom-right. With 3
            // messages: i=0 puts index 2 bottom-right, i=1 puts index 1 bottom-left, and i=2 puts
            // index 0 top-right.
            int messageIndex = messages.Length - i - 1;
            GameObject messageObject = Instantiate(messagePrefab);
            RectTransform rt = messageObject.GetComponent<RectTransform>();
            messageObject.transform.SetParent(scrollWanted ? scroller : gameObject.transform);
            // An empty entry is labelled with its 1-based position instead.
            string label = (messages[messageIndex] != String.Empty ? messages[messageIndex] : (messageIndex + 1).ToString());
            messageObject.GetComponentInChildren<Text>().text = label;
            messageObject.name = label;
            rt.pivot = new Vector2(0, 0);
            rt.anchorMax = new Vector2(0,0);
            rt.anchorMin = new Vector2(0, 0);
            // Even i goes to the right half and odd i to the left; i/2 is integer division, so
            // each pair shares one row.
            rt.anchoredPosition = new Vector2((i % 2 != 0) ? 0 : containerW / 2, containerH * (i / 2));
            rt.sizeDelta = new Vector2(containerW / 2, containerH);
            rt.localScale = Vector3.one;
        }

        scroller.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.CeilToInt(messages.Length / 2.0f) * containerH);
        // With 17 messages and rowsMax 8, the content gets 9 rows and the container 8, leaving one
        // row to scroll. Without scrolling the container fits all rows.
        containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, scrollWanted ? rowsMax * containerH : Mathf.CeilToInt(messages.Length / 2.0f) * containerH);
        // Starts collapsed. Because animationStart is already past, the first Update sets the
        // final scale for the current isClosed.
        containerRT.localScale = new Vector3(1, 0, 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (isClosed)
        {
            // Mathf.Sign gives +1 or -1, so the panel mirrors the trigger button's vertical flip;
            // a zero scale counts as +1.
            containerRT.localScale = Vector3.Lerp(new Vector3(1, Mathf.Sign(triggerButton.transform.localScale.y) * (1), 1), new Vector3(1, 0, 1), (Time.time - animationStart)/animationTime);
        }
        else
        {
            // Set every frame while open, so cue rotation stays blocked until Close clears it.
            MultiplayerManager.instance.canRotateCue = false;
            containerRT.localScale = Vector3.Lerp(new Vector3(1, 0, 1), new Vector3(1, Mathf.Sign(triggerButton.transform.localScale.y) * (1), 1), (Time.time - animationStart) / animationTime);
        }
    }

    public void Blah(string msg)
    {
        print(msg);

        try
        {
            // Any exception here, including a missing ProfileMessenger, is swallowed so the panel
            // still closes.
            gameObject.GetComponent<ProfileMessenger>().ShowAndSendMessage(msg);
        }
        catch
        {
        }

        Close();
    }

    public void Close()
    {
        isClosed = true;
        animationStart = Time.time;
        // Cue rotation is restored only with no server controller or when isMyQueue is true.
        if (!ServerController.serverController || ServerController.serverController.isMyQueue)
            MultiplayerManager.instance.canRotateCue = true;
    }

    void OnFOGAnimationClose()
    {
        ToggleTriggerButton();
    }

    private void LoadChatPacks()
    {
        string[] boughtChatPacks = FOGBiller.GetBoughtItemsOfType(ShopTab.ItemType.ChatPack);
        // With no bought packs, messages keeps its serialized contents.
        if (boughtChatPacks == null || boughtChatPacks.Length == 0) return;
        List<string> boughtChatMessages = new List<string>(messages);
        foreach(var resName in boughtChatPacks)
        {
            TextAsset pack = Resources.Load<TextAsset>(resName);
            // Splits on CRLF or LF and drops blank lines, so empty lines in a pack add no buttons.
            string[] lines = pack.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            boughtChatMessages.AddRange(lines);
        }
        messages = boughtChatMessages.ToArray();
    }
}
