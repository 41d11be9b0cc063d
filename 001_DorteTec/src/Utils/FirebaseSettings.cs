/*
 * Holds the Firebase project ID, app ID, API key, database URL and storage URL in static fields.
 * Init sets them, and they stay null until it runs.
 */
using DorteTec.Utils.Extensions;

namespace DorteTec.Utils
{
    public static class FirebaseSettings
    {
        public static string ProjectID;
        public static string ApplicationID;
        public static string ApiKey;
        public static string DBUrl;
        public static string StorageUrl;

        public static void Init(string projectId, string appId, string apiKey, string dbUrl, string storageUrl)
        {
            ProjectID = projectId;
            ApplicationID = appId;
            ApiKey = apiKey;
            DBUrl = dbUrl;
            StorageUrl = storageUrl;
        }
    }
}
