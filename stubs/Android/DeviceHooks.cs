// Stand-in for the device's own surfaces (notifications, system dialogs, storage): the hooks the screen implements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Android.Device
{
    /// <summary>
    /// What the device shows outside the app's pages. <see cref="Show"/> prints a line (toasts, links and apps opened, calls);
    /// <see cref="Dialog"/> asks the user (Google account, photo picker, permission) and returns the answer, or null when
    /// cancelled. With no dialog set there is nobody to ask: account and photo choices are cancelled, permissions granted.
    /// </summary>
    public static class DeviceHooks
    {
        public static Action<string> Show = Console.WriteLine;

        /// <summary>(title, offered answers) -> the typed answer; null when cancelled.</summary>
        public static Func<string, IReadOnlyList<string>, Task<string>> Dialog;

        /// <summary>The device's storage: env DEVICE_DATA, else a folder in the user's local app data.</summary>
        public static string DataFolder
        {
            get
            {
                var folder = System.Environment.GetEnvironmentVariable("DEVICE_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "DorteTecDevice");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Asks through <see cref="Dialog"/>; "Annulla", an empty answer or no dialog at all give null.</summary>
        public static async Task<string> AskAsync(string title, params string[] answers)
        {
            var answer = Dialog == null ? null : await Dialog(title, answers);
            return string.IsNullOrWhiteSpace(answer) || answer == "Annulla" ? null : answer.Trim();
        }
    }
}
