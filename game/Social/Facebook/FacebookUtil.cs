using System.IO;
using UnityEngine;

namespace Social.Facebook
{
    /// <summary>
    /// Pictures: their Graph API query, and the player's picture kept in a file for the times
    /// Facebook cannot be reached.
    /// </summary>
    public static class FacebookUtil
    {
        public static string GetPictureURL(string facebookId, int width, int height)
        {
            return "/" + facebookId + "/picture?width=" + width + "&height=" + height;
        }

        public static void SavePictureToFile(string facebookId, Texture2D picture)
        {
            File.WriteAllBytes(PicturePath(facebookId), picture.EncodeToPNG());
        }

        /// <summary>
        /// null when no picture was saved for this id.
        /// </summary>
        public static Texture2D GetPictureFromFile(string facebookId)
        {
            string path = PicturePath(facebookId);
            if (!File.Exists(path))
            {
                return null;
            }
            Texture2D picture = new Texture2D(2, 2);
            picture.LoadImage(File.ReadAllBytes(path));
            return picture;
        }

        static string PicturePath(string facebookId)
        {
            return Path.Combine(Application.persistentDataPath, "fb_picture_" + facebookId + ".png");
        }
    }
}
