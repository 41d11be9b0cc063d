/*
 * Wraps Firebase Storage to upload and delete files at folder/uid/fileId paths, authenticating
 * each request with the token held by DorteTecModel.Instance.
 */
using Firebase.Storage;
using DorteTec.Models;
using DorteTec.Utils;
using System;
using System.IO;
using System.Threading.Tasks;


namespace DorteTec.Database.Firebase
{
    public class Storage
    {
        FirebaseStorage FirebaseStorage;

        public Storage ()
        {

            // The factory reads AuthToken each time a token is requested, so a token later changed
            // on the model is picked up without rebuilding this object.
            FirebaseStorage = new global::Firebase.Storage.FirebaseStorage(FirebaseSettings.StorageUrl, new FirebaseStorageOptions()
            {
                AuthTokenAsyncFactory = () => Task.FromResult(DorteTecModel.Instance.AuthToken),
                ThrowOnCancel = true
            }
            );
        }

        public async Task<string> UploadFile(Stream fileStream, string folder, string uid, string fileId)
        {

            // Awaits the upload and returns the download URL that PutAsync yields; errors reach
            // the caller.
            string url = await FirebaseStorage.Child(folder).Child(uid).Child(fileId).PutAsync(fileStream);
            return url;


        }

        /// <summary>
        /// Because it is async void, callers cannot await it or observe a failure; exceptions are
        /// only written to debug output.
        /// </summary>
        public async void RemoveFile(string folder, string uid, string fileId)
        {

            try
            {
                await FirebaseStorage.Child(folder).Child(uid).Child(fileId).DeleteAsync();
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }
        }
    }
}
