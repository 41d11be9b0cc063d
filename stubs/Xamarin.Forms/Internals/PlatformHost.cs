// Stand-in for the Xamarin.Forms platform layer (what an Android renderer host provides): the hook surface through which
// a host (the device screen, or tests) runs the main thread, answers alerts, persists Application.Properties and
// raises the user's taps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
    public interface IMainThread
    {
        bool IsMainThread { get; }
        void BeginInvoke(Action action);
    }

    // An alert waiting for the user's answer.
    public sealed class PendingDialog
    {
        readonly TaskCompletionSource<string> _answer = new TaskCompletionSource<string>();

        public PendingDialog(string title, string message, IReadOnlyList<string> buttons)
        {
            Title = title; Message = message;
            Buttons = buttons ?? new string[0];
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public Task<string> Result => _answer.Task;

        // Completes the alert with a button's text (null = dismissed).
        public void Answer(string text)
        {
            if (_answer.Task.IsCompleted || !PlatformHost.Close(this)) return;
            _answer.TrySetResult(text);
        }
    }

    public static class PlatformHost
    {
        static readonly List<PendingDialog> Dialogs = new List<PendingDialog>();

        // The UI loop; null = no host: BeginInvokeOnMainThread runs the action at once.
        public static IMainThread MainThread { get; set; }

        // File where Application.Properties are saved (SavePropertiesAsync, sleep); null = memory only.
        public static string PropertiesPath { get; set; }

        public static IReadOnlyList<PendingDialog> PendingDialogs { get { lock (Dialogs) return Dialogs.ToArray(); } }

        public static Task<string> ShowDialog(PendingDialog dialog)
        {
            lock (Dialogs) Dialogs.Add(dialog);
            return dialog.Result;
        }

        internal static bool Close(PendingDialog dialog)
        {
            lock (Dialogs) return Dialogs.Remove(dialog);
        }

        // Hardware back on the page on screen (top modal, else MainPage). False: nothing handled it (the app would close).
        public static bool SendBackButtonPressed()
        {
            var page = Application.Current?.TopPage;
            return page != null && page.SendBackButtonPressed();
        }

        // Taps an element: a Button clicks; a view or span runs its tap gesture recognizers.
        // False when the element takes no taps (none to run).
        public static bool Tap(Element element)
        {
            if (element is Button b) { b.SendClicked(); return true; }
            IList<IGestureRecognizer> gestures = element is View v ? v.GestureRecognizers : element is Span s ? s.GestureRecognizers : null;
            var taps = gestures?.OfType<TapGestureRecognizer>().ToList();
            if (taps == null || taps.Count == 0) return false;
            foreach (var tap in taps) tap.SendTapped(element);
            return true;
        }
    }
}
