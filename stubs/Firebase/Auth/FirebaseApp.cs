// Stand-in for the Firebase Android SDK's FirebaseApp and FirebaseOptions: the default app, made with the project's settings.
using Android.Content;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp instance;

        FirebaseApp(FirebaseOptions options) { Options = options; }

        public static FirebaseApp Instance => instance ?? throw new Java.Lang.RuntimeException("Default FirebaseApp is not initialized in this process. Make sure to call FirebaseApp.initializeApp(Context) first.");

        public FirebaseOptions Options { get; }

        /// <summary>Makes the default app; initializing it again (the app started anew in the same process) replaces it.</summary>
        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options) => instance = new FirebaseApp(options);
    }

    /// <summary>The project's settings: Auth uses the API key and is served by the host of DatabaseUrl (e.g. http://127.0.0.1:9000/); the others are kept by the app's own FirebaseSettings.</summary>
    public class FirebaseOptions : Java.Lang.Object
    {
        FirebaseOptions(Builder b) { ApiKey = b.ApiKey; DatabaseUrl = b.DatabaseUrl; }

        public string ApiKey { get; }
        public string DatabaseUrl { get; }

        public class Builder : Java.Lang.Object
        {
            internal string ApiKey, DatabaseUrl;
            public Builder SetApiKey(string apiKey) { ApiKey = apiKey; return this; }
            public Builder SetApplicationId(string applicationId) => this;
            public Builder SetProjectId(string projectId) => this;
            public Builder SetDatabaseUrl(string databaseUrl) { DatabaseUrl = databaseUrl; return this; }
            public Builder SetStorageBucket(string storageBucket) => this;
            public FirebaseOptions Build() => new FirebaseOptions(this);
        }
    }
}
