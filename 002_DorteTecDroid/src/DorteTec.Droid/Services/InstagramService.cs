using Android.App;
using Android.Content;
using Android.Content.PM;
using DorteTec.Services.Interfaces;
using DorteTec.Droid.Services;
using System;
using Android.Widget;
using Uri = Android.Net.Uri;
using Java.IO;
using DorteTec.Utils;

namespace DorteTec.Droid.Services
{
    public class InstagramService : IInstagramService
    {
        public void Share(string filePath, MediaFileType fileType)
        {
            // This runs outside the try, so a path the provider does not cover throws to the
            // caller instead of showing a toast.
            Uri urlToShare = AndroidX.Core.Content.FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".fileprovider", new Java.IO.File(filePath));
            try
            {
                Intent intent = new Intent("com.instagram.share.ADD_TO_STORY");
                intent.SetDataAndType(urlToShare, "image/*");
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                Activity activity = MainActivity.Instance;
                // When no installed app handles the intent, nothing happens and no message is
                // shown.
                if (intent.ResolveActivity(activity.PackageManager) != null)
                {
                    activity.StartActivityForResult(intent, 0);
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(Application.Context, e.Message, ToastLength.Long).Show();
            }
        }
    }
}
