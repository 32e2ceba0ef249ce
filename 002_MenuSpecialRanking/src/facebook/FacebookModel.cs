/*
 * Declares LitJson mapping classes for Graph API responses: a friend list holds user entries whose
 * nested picture data carries the image URL. A static invite helper checks its text before calling
 * FB.AppRequest.
 */
using System.Collections.Generic;
using LitJson;
using Facebook;

namespace facebook
{
    public class FBFriendApiResult
    {
        public List<FBUserData> data { get; set; }
        /// <summary>
        /// LitJson fills members by matching JSON key names, so these member names decide which
        /// response fields are read.
        /// </summary>
        public FBPasing pasing { get; set; }
        public FBSummary summary { get; set; }
    }

    public class FBPasing
    {
        public string next { get; set; }
        public string previous { get; set; }
    }

    public class FBSummary
    {
        public int total_count { get; set; }
    }

    public class FBPicture
    {
        public FBPictureData data { get; set; }
    }

    public class FBPictureData
    {
        public bool is_silhouette { get; set; }
        public string url { get; set; }
    }

    public class FBUserData
    {
        public string id;
        public string name;
        public FBPicture picture;
    }

    class FacebookManager
    {
        public static void CallAppRequestAsFriendSelector(string title, string message, FacebookDelegate callback, string[] ids = null)
        {
            // Returns without calling FB.AppRequest or the callback when the message is empty or
            // over 60 characters, or the title is empty or over 16.
            if (string.IsNullOrEmpty(message) || message.Length > 60)
            {
                return;
            }
            if (string.IsNullOrEmpty(title) || title.Length > 16)
            {
                return;
            }

            FB.AppRequest(
                message,
                ids,
                null,
                null,
                null,
                string.Empty,
                title,
                callback
                );
        }
    }
}
