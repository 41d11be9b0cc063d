/*
 * Saves raw image bytes under the given file name through ImageExtensions.SaveImage, using
 * MainActivity.Instance as the context, and returns its success flag; nothing is awaited, so it
 * completes synchronously.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using DorteTec.Droid.Extensions;
using DorteTec.Services.Interfaces;
using Java.IO;
using System;
using Uri = Android.Net.Uri;
using System.Threading.Tasks;

namespace DorteTec.Droid.Services
{
    public class GalleryService : IGalleryService
    {
        public async Task<bool> SaveImageFromByte(byte[] imageBytes, string fileName)
        {
            Context context = MainActivity.Instance;
            bool result = ImageExtensions.SaveImage(fileName, imageBytes, context);
            return result;
        }
    }
}
