using UnityEngine;
using UnityEngine.UI;

public class DotSlider : MonoBehaviour
{
    public Slider slider;
    public RectTransform background;
    public RectTransform handle;
    public GameObject dotPrefab;
    public Vector2 dotPivot = Vector2.zero;
    private int dots;

    public void Populate(int items)
    {
        RectTransform sliderRect = slider.gameObject.GetComponent<RectTransform>();
        // With no items the slider is left unchanged and no dots are made.
        if (items == 0)
        {
            return;
        }
        slider.minValue = 0;
        // One whole-number slider step per item, so the value is the page index.
        slider.maxValue = items - 1;
        slider.wholeNumbers = true;
        dots = (int)(slider.maxValue - slider.minValue + 1);

        int width = (int)handle.rect.width;
        int height = (int)handle.rect.height;
        // Dots are handle-sized with gaps of 0.75 of a handle: 3 dots of width 20 give 60 + 30 =
        // 90.
        float totalWidth = width * dots + 0.75f * width * (dots - 1);

        // ensure that the slider is wide enough to contain all of the dots
        sliderRect.sizeDelta = new Vector2(totalWidth, sliderRect.sizeDelta.y);
        for (int i = 0; i < dots; i++)
        {
            GameObject spawned = Instantiate(dotPrefab);
            RectTransform spawnedRect = spawned.GetComponent<RectTransform>();
            spawned.transform.SetParent(background.gameObject.transform);

            spawnedRect.pivot = dotPivot;
            spawnedRect.anchorMax = Vector2.zero; // make sure that it uses the bottom left corner of the slider
            // as its origin, and not the center of the slider
            spawnedRect.anchorMin = Vector2.zero;
            // Spreads dots evenly so the last one ends at the right edge; a single dot sits at 0
            // to avoid dividing by zero.
            float x = dots > 1 ? i * (totalWidth - width) / (dots - 1) : 0f;
            spawnedRect.anchoredPosition = new Vector2(x, height);
            spawnedRect.sizeDelta = new Vector2(width, height);
            // Reset after SetParent, which can leave the scale changed by the parent.
            spawnedRect.localScale = Vector3.one;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
