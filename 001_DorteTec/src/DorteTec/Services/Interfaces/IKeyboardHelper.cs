using System;

namespace DorteTec.Services.Interfaces
{
    /// <summary>
    /// The platform's soft keyboard: whether it is shown, and hiding it.
    /// </summary>
    public interface IKeyboardHelper
    {
        event EventHandler KeyboardIsShown;

        event EventHandler KeyboardIsHidden;

        bool IsShowingKeyboard { get; set; }

        void HideKeyboard();
    }
}
