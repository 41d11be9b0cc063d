/*
 * Runs a five-image tutorial carousel on a ClienteTutorialPage. It highlights the indicator button
 * that matches the current carousel position and switches between the tutorial layout and a
 * loader. Init must be called first: it fills and configures the carousel, hooks TutorialChanged
 * to item changes, paints the starting indicator and shows the tutorial. The firstAccess flag
 * passed to Init decides where Avanti and Back lead. On first access Avanti replaces the
 * application's main page and Back does nothing; otherwise both pop the modal page.
 */
using System;
using System.Collections.Generic;
using DorteTec.Controller.Interfaces;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Views;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class ClienteTutorialController : IClienteTutorialController
    {
        /// <summary>
        /// Page whose carousel, five indicator buttons, avanti button, layouts and navigation every
        /// method reads or changes; assigned once in the constructor.
        /// </summary>
        private ClienteTutorialPage _view;

        /// <summary>
        /// Becomes true at the same points where the avanti button's text is set to the Understood
        /// label; starts false in the constructor.
        /// </summary>
        private bool HasSeenTutorial;
        /// <summary>
        /// Copied from Init's argument, so it holds the default false until Init runs.
        /// </summary>
        private bool FirstAccess;

        public ClienteTutorialController(ClienteTutorialPage view)
        {
            _view = view;
            HasSeenTutorial = false;
        }

        public void Init(bool firstAccess)
        {
            FirstAccess = firstAccess;
            // The list order fixes the carousel positions 0 to 4 that TutorialChanged maps to
            // switch1Button through switch5Button.
            _view.tutorialCarousel.ItemsSource = new List<string>
            {
                "Immagine1.png",
                "Immagine2.png",
                "Immagine3.png",
                "Immagine4.png",
                "Immagine5.png"
            };
            // Looping is turned off only on Android; on other platforms the carousel keeps its
            // default Loop value.
            if (Device.RuntimePlatform == Device.Android)
                _view.tutorialCarousel.Loop = false;
            _view.tutorialCarousel.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            _view.tutorialCarousel.HeightRequest = 220;
            _view.tutorialCarousel.PeekAreaInsets = 0;

            _view.tutorialCarousel.CurrentItemChanged += TutorialChanged;

            // When this is not the first access, the label changes at once; on first access it
            // waits until the last image is shown (see TutorialChanged).
            if (!FirstAccess)
            {
                _view.avantiButton.Text =
                    "  " +
                    Lang.Understood
                    + "  ";
                HasSeenTutorial = true;
            }


            // The handler is called directly with null arguments, which it does not read, so the
            // indicator matches the starting position before any swipe happens.
            TutorialChanged(null, null);
            ToTutorial();
        }

        /// <summary>
        /// Shows the loader first. On first access the main page is replaced, so nothing is popped;
        /// otherwise the modal tutorial page is popped and awaited. ToTutorial then restores the
        /// tutorial layout in both cases.
        /// </summary>
        public async void Avanti()
        {
            ToLoad();
            if (FirstAccess)
            {
                Application.Current.MainPage=new ClienteNavigationPage();
            }
            else
            {
                await _view.Navigation.PopModalAsync();
            }
            ToTutorial();
        }

        /// <summary>
        /// Each Position block from 0 to 4 colours exactly one button with the PrimaryColor
        /// resource and the other four with BackgroundColor. For example, Position 2 highlights
        /// switch3Button. A position outside 0 to 4 leaves all colours unchanged. Both resource
        /// keys must exist and hold Color values for the casts to succeed.
        /// </summary>
        private void TutorialChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (_view.tutorialCarousel.Position == 0)
            {
                _view.switch1Button.BackgroundColor =
                    (Color) Application.Current.Resources["PrimaryColor"];
                _view.switch2Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
            }

            if (_view.tutorialCarousel.Position == 1)
            {
                _view.switch1Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor =
                    (Color) Application.Current.Resources["PrimaryColor"];
                _view.switch3Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
            }

            if (_view.tutorialCarousel.Position == 2)
            {
                _view.switch1Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor =
                    (Color) Application.Current.Resources["PrimaryColor"];
                _view.switch4Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
            }

            if (_view.tutorialCarousel.Position == 3)
            {
                _view.switch1Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor =
                    (Color) Application.Current.Resources["PrimaryColor"];
                _view.switch5Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
            }

            if (_view.tutorialCarousel.Position == 4)
            {
                _view.switch1Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor =
                    (Color) Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor =
                    (Color) Application.Current.Resources["PrimaryColor"];
                // On first access, only reaching the fifth image (position 4) relabels the avanti
                // button.
                if (FirstAccess)
                {
                    _view.avantiButton.Text =
                        "  " +
                        Lang.Understood
                        + "  ";
                    HasSeenTutorial = true;
                }
            }
        }

        /// <summary>
        /// Hides the tutorial and shows the loader; ToTutorial does the reverse, so exactly one of
        /// the two is visible after either call.
        /// </summary>
        public void ToLoad()
        {
            _view.tutorialLayout.IsVisible = false;
            _view.loader.IsVisible = true;
        }

        public void ToTutorial()
        {
            _view.tutorialLayout.IsVisible = true;
            _view.loader.IsVisible = false;
        }

        /// <summary>
        /// On first access there is no modal page to return from, so the back action is ignored and
        /// the user stays on the tutorial.
        /// </summary>
        public async void Back()
        {
            if (!FirstAccess)
            {
                await _view.Navigation.PopModalAsync();
            }
        }
    }
}
