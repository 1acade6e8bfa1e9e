using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseYourAvatar : MonoBehaviour
{
    public Sprite[] avatars;
    public Sprite defaultAvatar;
    public Image Avatar;
    public Text Prompt;

    public static Sprite AVATAR = null;
    /// <summary>
    /// Alias for the 'Avatar bytes' property in a PhotonPlayer's CustomProperties.
    /// </summary>
    public const string AVATAR_BYTES = "Avatar bytes";
    /// <summary>
    /// Alias for the 'Avatar texture dimensions' property in a PhotonPlayer's CustomProperties.
    /// </summary>
    public const string AVATAR_DIMENSIONS = "Avatar dimensions";

    private Avatar googleAvatar;
    // Use this for initialization
    void Start()
    {
        LoadAvatar();
    }

    // Update is called once per frame
    void Update()
    {
        // hasGoogle picks the avatar source: 1 loads an Avatar component, 0 uses the default, and
        // any other value indexes the built-in avatars.
        switch (PlayerStats.hasGoogle)
        {
            case 1:
                if (!googleAvatar)
                {
                    // The component is added once and fills the Image; later frames copy whatever
                    // sprite it has set.
                    googleAvatar = gameObject.AddComponent<Avatar>();
                    googleAvatar.avatar = Avatar;
                }
                else
                {
                    AVATAR = Avatar.sprite;
                }
                break;
            case 0:
                AVATAR = defaultAvatar;
                break;
            default:
                // Negative choices map back to an index, so -2 picks avatars[1].
                AVATAR = avatars[(Mathf.Abs(PlayerStats.hasGoogle) - 1) % (avatars.Length + 1)];
                break;
        }

        // Runs every frame, so the Image always shows AVATAR, overriding any sprite set elsewhere.
        if (Avatar)
        {
            Avatar.sprite = AVATAR;
        }
    }

    /// <summary>
    /// Loops the chosen avatar picture, pulling from the loaded array.
    /// </summary>
    public void ChangeAvatar()
    {
        Prompt.gameObject.SetActive(false);
        int i = PlayerStats.hasGoogle;
        // Steps to the next choice and stores it as negative, wrapping to 0 (default) after the
        // last avatar. With 3 avatars, -3 becomes 0 and 0 becomes -1.
        i = -((Mathf.Abs(i) + 1) % (avatars.Length + 1));
        Debug.Log("In stats: " + PlayerStats.hasGoogle + ". i = " + i);
        PlayerStats.hasGoogle = i;
        if (i == 0)
        {
            Avatar.sprite = defaultAvatar;
        }
        else
        {
            Avatar.sprite = avatars[Mathf.Abs(i) - 1];
        }
        AVATAR = Avatar.sprite;
        // Caches after AVATAR is set, since CacheAvatar reads it.
        CacheAvatar();
    }

    /// <summary>
    /// Converts the chosen avatar's sprite into a Base64 string and stores it in the player's
    /// data
    /// </summary>
    public static void CacheAvatar()
    {
        // The pixels are copied into a new texture before encoding; GetPixels needs the source
        // texture to be readable.
        Texture2D t = new Texture2D(AVATAR.texture.width, AVATAR.texture.height);
        t.SetPixels(AVATAR.texture.GetPixels());
        t.Apply();
        PlayerStats.avatarPic = Convert.ToBase64String(t.EncodeToPNG());
        PlayerStats.avatarPicWidth = t.width;
        PlayerStats.avatarPicHeight = t.height;
        Debug.Log("Avatar cached");
    }

    /// <summary>
    /// Takes the cached string from the player data and constructs the avatar out of it.
    /// </summary>
    public static void LoadAvatar()
    {
        string data = PlayerStats.avatarPic;
        // Nothing is cached yet, so AVATAR keeps its current value.
        if(data == string.Empty)
        {
            return;
        }
        byte[] bytes = Convert.FromBase64String(data);
        // LoadImage resizes the texture to the PNG's own size, so the stored width and height only
        // set the starting size.
        Texture2D tex = new Texture2D(PlayerStats.avatarPicWidth, PlayerStats.avatarPicHeight);
        tex.LoadImage(bytes);
        AVATAR = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        Debug.Log("Avatar loaded");
    }

    /// <summary>
    /// Converts the given sprite into an array of floats (used for transmitting avatars).
    /// </summary>
    /// <param name="s">The sprite to convert</param>
    /// <returns>A float array containing the sprite's pixels</returns>
    public static float[] ColoursToBytes(Sprite s = null)
    {
        if (s == null)
        {
            s = AVATAR; // if we haven't been given a sprite to use, try using our own
        }
        Color[] pixels = s.texture.GetPixels();
        // Three floats per pixel; alpha is dropped. A 64x64 sprite gives 12288 floats.
        float[] avatarBytes = new float[pixels.Length * 3];
        for (int i = 0; i < pixels.Length; i++)
        {
            avatarBytes[3 * i] = pixels[i].r;
            avatarBytes[3 * i + 1] = pixels[i].g;
            avatarBytes[3 * i + 2] = pixels[i].b;
        }

        return avatarBytes;
    }

    /// <summary>
    /// Splits the array of floats into smaller arrays such that each new array contains 32767 or fewer items.
    /// </summary>
    /// <param name="bytes">The array to split up</param>
    /// <returns>A list of arrays of floats that can be joined together using ChooseYourAvatar.joinArray().</returns>
    public static List<float[]> splitArray(float[] bytes)
    {
        if (bytes == null) // can't split a nonexistent array
        {
            return null;
        }

        List<float[]> arrayList = new List<float[]>();

        if (bytes.Length <= 32767) // good to go?
        {
            arrayList.Add(bytes);
            return arrayList;
        }

        // Ceiling division: 70000 floats give 3 chunks of 32767, 32767 and 4466.
        int numOfArrays = (bytes.Length % 32767) == 0 ? bytes.Length / 32767 : (bytes.Length / 32767) + 1;
        // the cast to int rounds down, so we need to add one for any remainder
        for (int i = 0; i < numOfArrays; i++)
        {
            int arraySize = Mathf.Min(32767, bytes.Length - i * 32767);
            if (arraySize <= 0) // safeguard
            {
                break;
            }
            float[] subArray = new float[arraySize];
            for (int j = 0; j < arraySize; j++)
            {
                subArray[j] = bytes[i * 32767 + j];
            }
            arrayList.Add(subArray);
        }

        return arrayList;
    }

    /// <summary>
    /// Converts the array of floats back into an avatar.
    /// </summary>
    /// <param name="bytes">The array to convert</param>
    /// <returns>The avatar's pixels</returns>
    public static Color[] FloatsToColours(float[] bytes)
    {
        // Needs whole RGB triples; otherwise null.
        if ((bytes == null) || (bytes.Length % 3 != 0))
        {
            return null;
        }
        Color[] pixels = new Color[bytes.Length / 3];
        for (int i = 0; i < pixels.Length; i++)
        {
            // Alpha is not sent, so every pixel comes back opaque.
            pixels[i].a = 1;
            pixels[i].r = bytes[3 * i];
            pixels[i].g = bytes[3 * i + 1];
            pixels[i].b = bytes[3 * i + 2];
        }
        return pixels;
    }

    /// <summary>
    /// Joins together the list of smaller arrays.
    /// </summary>
    /// <param name="list">The list to be joined</param>
    /// <returns>The new array</returns>
    public static float[] joinArray(List<float[]> list)
    {
        if ((list == null) || (list.Count == 0))
        {
            return null;
        }

        if (list.Count == 1)
        {
            return list[0];
        }

        // Assumes every chunk but the last has list[0].Length items, as splitArray produces;
        // chunks of other sizes give a wrong total length.
        float[] bytes = new float[(list.Count - 1) * list[0].Length + list[list.Count - 1].Length];
        for (int i = 0; i < list.Count; i++)
        {
            for (int j = 0; j < list[i].Length; j++)
            {
                bytes[i * list[0].Length + j] = list[i][j];
            }
        }

        return bytes;
    }
}
