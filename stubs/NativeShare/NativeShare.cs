// Stand-in for the device's native share sheet (the Gamemaster share plug-in): it keeps what was
// handed to it, as the sheet would show it to the player.
using System.Collections.Generic;

namespace Gamemaster.Share
{
    public class SharedItem
    {
        public string app, text, url, imagePath;
    }

    public static class NativeShare
    {
        public static readonly List<SharedItem> Shared = new List<SharedItem>();

        /// <summary>Opens the share sheet, or the named app's share screen, with a text, a link and an image file.</summary>
        public static void Share(string app, string text, string url, string imagePath)
        {
            Shared.Add(new SharedItem { app = app, text = text, url = url, imagePath = imagePath });
        }
    }
}
