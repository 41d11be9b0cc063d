/*
 * Groups up to three StoriaViewModel cards into one bindable set. Any of First, Second or Third
 * may be left null when fewer stories are available.
 */
namespace DorteTec.Views.Models
{
    public class StorieSetViewModel : BaseViewModel
    {
        private StoriaViewModel _first;
        public StoriaViewModel First
        {
            get => _first;
            set => SetProperty(ref _first, value);
        }

        private StoriaViewModel _second;
        public StoriaViewModel Second
        {
            get => _second;
            set => SetProperty(ref _second, value);
        }

        private StoriaViewModel _third;
        public StoriaViewModel Third
        {
            get => _third;
            set => SetProperty(ref _third, value);
        }
    }
}
