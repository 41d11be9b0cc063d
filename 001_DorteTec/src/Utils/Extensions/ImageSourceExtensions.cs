/*
 * Reads the whole stream behind a stream-backed ImageSource into a byte array, returning null when
 * the conversion fails.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using DorteTec.Database.Model;
using Xamarin.Forms;

namespace DorteTec.Utils.Extensions
{
    public static class ImageSourceExtensions
    {
        public static async Task<byte[]> ConvertToBytes(this ImageSource imageSource)
        {
            try
            {
                // Only StreamImageSource is handled. Any other kind throws on the cast, and the
                // catch turns that into null.
                Stream stream = await ((StreamImageSource)imageSource).Stream(CancellationToken.None);
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                return bytes;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
