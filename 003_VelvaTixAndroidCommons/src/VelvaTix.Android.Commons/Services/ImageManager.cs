/*
 * Registers a Xamarin.Forms dependency that re-encodes image bytes as JPEG, choosing quality and
 * target size from a QualityLevel. The input is decoded into a bitmap, and one switch picks the
 * quality value and whether to rescale. The chosen bitmap is then compressed into a memory stream,
 * and those bytes are returned.
 */
[assembly: Xamarin.Forms.Dependency(typeof(DorteTec.Droid.Services.ImageManager))]

namespace DorteTec.Droid.Services
{
	using Android.Graphics;
	using DorteTec.Services.Interfaces;
	using DorteTec.Utils;
	using System.IO;
    using Xamarin.Forms;

	public class ImageManager : IImageManager
    {
		public byte[] Compress(byte[] imageData, QualityLevel compressionLevel)
		{
			Bitmap image = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
			int compressionRate = 0;
			Bitmap scaleAndCropResult = null;

			switch (compressionLevel)
			{
				case QualityLevel.Low:
					compressionRate = 30;

					// Scaling goes to fixed sizes whatever the source ratio. For example, a
					// 4000x3000 landscape photo becomes 1280x960, a 3000x4000 portrait one becomes
					// 1080x1920, and a square image keeps its size.
					if (image.Width > image.Height)
						scaleAndCropResult = Bitmap.CreateScaledBitmap(image, 1280, 960, false);
					else if (image.Width == image.Height)
						scaleAndCropResult = image;
					else
						scaleAndCropResult = Bitmap.CreateScaledBitmap(image, 1080, 1920, false);

					break;

				case QualityLevel.Medium:
					compressionRate = 50;

					if (image.Width > image.Height)
						scaleAndCropResult = Bitmap.CreateScaledBitmap(image, 1280, 960, false);
					else if (image.Width == image.Height)
						scaleAndCropResult = image;
					else
						scaleAndCropResult = Bitmap.CreateScaledBitmap(image, 1080, 1920, false);

					break;

				case QualityLevel.MediumProfilePic:
					compressionRate = 50;
					scaleAndCropResult = image;
					break;

				case QualityLevel.High:
					compressionRate = 80;
					scaleAndCropResult = image;
					break;

				default:
					compressionRate = 80;
					scaleAndCropResult = image;
					break;
			}

			using (var imageStream = new MemoryStream())
			{
				scaleAndCropResult.Compress(Bitmap.CompressFormat.Jpeg, compressionRate, imageStream);
				return imageStream.ToArray();
			}
		}
	}
}
