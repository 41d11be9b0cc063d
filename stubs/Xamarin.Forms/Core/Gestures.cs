// Stand-in for Xamarin.Forms' gesture recognizers: taps raised by the host (SendTapped) with their events and commands,
// and the swipe recognizer the app adds (the device's commands do not swipe).
using System;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Tapped;

        // The user tapped `sender` (the view or span that holds this recognizer).
        public void SendTapped(Element sender)
        {
            var parameter = CommandParameter;
            if (Command != null && Command.CanExecute(parameter)) Command.Execute(parameter);
            Tapped?.Invoke(sender, new TappedEventArgs(parameter));
        }
    }

    [Flags] public enum SwipeDirection { Left = 2 }

    public class SwipedEventArgs : EventArgs { }

    public sealed class SwipeGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(SwipeDirection), typeof(SwipeGestureRecognizer), default(SwipeDirection));

        public SwipeDirection Direction { get => (SwipeDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }

        public event EventHandler<SwipedEventArgs> Swiped;
    }
}
