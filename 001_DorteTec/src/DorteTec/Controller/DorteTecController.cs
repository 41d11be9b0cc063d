/*
 * Holds the first-page view and the navigation object passed to its constructor, and offers a
 * helper that raises PropertyChanged so bound views can refresh.
 */
using DorteTec.Views.Interfaces;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using System.Windows.Input;
using DorteTec.Models;

namespace DorteTec.Controller
{
    public class DorteTecController : BaseDorteTecController, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public INavigation Navigation { get; set; }

        public ICommand RistoratoreRegClicked { get; set; }

        IFirstPage _view;

        public DorteTecController(IFirstPage view, INavigation navigation)
        {
            _view = view;
            Navigation = navigation;
        }

        /// <summary>
        /// Leaves _view and Navigation null.
        /// </summary>
        public DorteTecController()
        {

        }

        /// <summary>
        /// Raises PropertyChanged for the given name. Called with no argument, it uses the calling
        /// member's name. It does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanges([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Close()
        {

        }

        public void OnLoad()
        {

        }
    }
}
