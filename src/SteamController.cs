/*
 * Shows the signed-in Steam user's persona name, leaderboard rank and avatar in UI elements
 * whenever the object is enabled and Steam is initialized. The avatar comes from a coroutine that
 * polls Steam until the image handle is ready, copies its RGBA pixels into a texture, wraps that
 * in a sprite and passes it to a callback that assigns it to the target Image. Update starts the
 * fetch again on every frame while the avatar sprite is still empty, and a key chord resets the
 * user's stats.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SteamController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so whichever instance ran Awake last is the one stored here.
    /// </summary>
    public static SteamController instance;
    public Text displayName;
    public Text displayRank;
    public Image displayAvatar;

    bool finished;
    Texture2D downloadedAvatar;

    [HideInInspector]
    public Image change;

    void Awake()
    {
        instance = this;
    }
    void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            string name = Steamworks.SteamFriends.GetPersonaName();
            displayName.text = name;
            displayRank.text = "Rank " + InfoController.instance.leaderboard.rank;
            ChangeAvatar(Steamworks.SteamUser.GetSteamID(), ref displayAvatar);
        }
    }
    void Update()
    {
        if (SteamManager.Initialized)
        {
            if (displayAvatar.sprite == null)
            {
                ChangeAvatar(Steamworks.SteamUser.GetSteamID(), ref displayAvatar);
            }
            // Holding R while pressing Y resets all of the user's stats, and passing true resets
            // achievements as well.
            if (Input.GetKey(KeyCode.R) && Input.GetKeyDown(KeyCode.Y))
            {
                Steamworks.SteamUserStats.ResetAllStats(true);
            }
        }
    }
    public void ChangeAvatar(Steamworks.CSteamID id, ref Image image)
    {
        StartCoroutine(_FetchAvatar(id, image, UpdateSprite));
    }

    IEnumerator _FetchAvatar(Steamworks.CSteamID id, Image image, System.Action<Image, Sprite> spriteCallback)
    {
        int avatarInt = Steamworks.SteamFriends.GetLargeFriendAvatar(id);
        // A handle of -1 means Steam is still loading the image, so the coroutine waits one frame
        // and asks again.
        while (avatarInt == -1) { yield return null; avatarInt = Steamworks.SteamFriends.GetLargeFriendAvatar(id); }

        if (avatarInt > 0)
        {
            uint width;
            uint height;
            Steamworks.SteamUtils.GetImageSize(avatarInt, out width, out height);
            if (width > 0 && height > 0)
            {
                // Each RGBA pixel takes four bytes, so a 184 by 184 image needs 184 * 184 * 4 =
                // 135,424 bytes.
                int _l = 4 * (int)width * (int)height;
                byte[] _b =  new byte[_l];
                Steamworks.SteamUtils.GetImageRGBA(avatarInt, _b, _l);
                downloadedAvatar = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false);
                downloadedAvatar.LoadRawTextureData(_b);
                downloadedAvatar.Apply();
                spriteCallback(image, Sprite.Create(downloadedAvatar, new Rect(0, 0, 184, 184), new Vector2(0.5f, 0.5f)));
                finished = true;
            }
            else { Debug.Log("Lmao you're dumb - width and height are both 0"); }
        }
        else { Debug.Log("avatarInt < 0, couldn't fetch avatar.."); }
        yield return null;
    }

    void UpdateSprite(Image image, Sprite changeTo)
    {
        // The target Image is kept in the public change field before its sprite is replaced.
        change = image;
        change.sprite = changeTo;
    }
}
