using System.IO;
using UnityEngine;
using Gamemaster.Share;
using UnityHelpers;

/// <summary>
/// Shares the game through the device's share sheet: an image with a message, or a post to
/// Facebook or Twitter, each with the config's share URL.
/// </summary>
public class ShareManager : MonoBehaviour
{
    /// <summary>
    /// Shares the last level screenshot.
    /// </summary>
    public void ShareImage()
    {
        ShareImage2(MonoSingleton<ApplicationManager>.instance.GetScreenshotsManager.shareTexture);
    }

    /// <summary>
    /// There is no Facebook sign-in in the game: this opens its Facebook page.
    /// </summary>
    public void FBLogin()
    {
        Application.OpenURL(GameConst.facebookURL);
    }

    public void ShareImage2(Texture2D image, string message = null)
    {
        NativeShare.Share(null, message, GameConst.shareURL, SaveImage(image));
    }

    public void ShareFacebook(Texture2D image)
    {
        NativeShare.Share("facebook", null, GameConst.facebookURL, SaveImage(image));
    }

    public void ShareTwitter(Texture2D image)
    {
        NativeShare.Share("twitter", null, GameConst.twitterURL, SaveImage(image));
    }

    private string SaveImage(Texture2D image)
    {
        if (image == null)
        {
            return null;
        }
        string path = Path.Combine(Application.persistentDataPath, "share.png");
        File.WriteAllBytes(path, image.EncodeToPNG());
        return path;
    }
}
