/*
 * Writes raw image bytes into shared media storage and reports success as a bool instead of
 * throwing. Above Android 10 the bytes are decoded into a bitmap and re-encoded as PNG through a
 * MediaStore entry. On Android 10 and below they are written unchanged to the public Pictures
 * folder, and a media scan broadcast lets gallery apps see the file.
 */
namespace DorteTec.Droid.Extensions
{
	using Android.Content;
	using Android.Graphics;
	using Android.Net;
	using Android.OS;
	using Android.Provider;
	using System;
	using System.IO;

	public static class ImageExtensions
    {
		public static bool SaveImage(this string fileName, byte[] imageBytes, Context context)
		{
			try
			{
				// The check is strictly greater than Q, so Android 10 itself takes the direct file
				// path branch.
				if (Build.VERSION.SdkInt > BuildVersionCodes.Q)
				{
					ContentResolver contentResolver = context.ContentResolver;
					ContentValues contDescription = new ContentValues();
					contDescription.Put(MediaStore.IMediaColumns.DisplayName, fileName);
					contDescription.Put(MediaStore.IMediaColumns.MimeType, "image/png");
					contDescription.Put(MediaStore.IMediaColumns.RelativePath, Android.OS.Environment.DirectoryDcim + "/test");

					var imageUri = contentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, contDescription);
					var stream = contentResolver.OpenOutputStream(imageUri);

					BitmapFactory.Options options = new BitmapFactory.Options();
					options.InJustDecodeBounds = true;

					Bitmap image = BitmapFactory.DecodeStream(new MemoryStream(imageBytes));
					image.Compress(Bitmap.CompressFormat.Png, 100, stream);
					
					stream.Flush();
					stream.Close();
				}
				else
				{
					var storagePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).ToString();
					var filePath = System.IO.Path.Combine(storagePath, fileName);

					System.IO.File.WriteAllBytes(filePath, imageBytes);

					var mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
					mediaScanIntent.SetData(Android.Net.Uri.FromFile(new Java.IO.File(filePath)));
					context.SendBroadcast(mediaScanIntent);
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
