/*
 * Bindable state for one cuisine filter entry: a name and an image, three enum values
 * (TIPO_CUCINA, CATEGORIA_ATTIVITA, TIPO_PASTO) and four styling values that control how the entry
 * is drawn. Every property goes through SetProperty, so changing any of them, styling included,
 * notifies the views bound to it.
 */
using Xamarin.Forms;
using DorteTec.Database.Model;

namespace DorteTec.Views.Models
{
    public class CucinaFilterViewModel : BaseViewModel
    {
        private string _nome;
        public string Nome
        {
            get => _nome;
            set => SetProperty(ref _nome, value);
        }

        private string _immagine;
        public string Immagine
        {
            get => _immagine;
            set => SetProperty(ref _immagine, value);
        }

        private TIPO_CUCINA _tipoCucina;
        public TIPO_CUCINA TipoCucina
        {
            get => _tipoCucina;
            set => SetProperty(ref _tipoCucina, value);
        }

        private CATEGORIA_ATTIVITA _categoriaAttivita;
        public CATEGORIA_ATTIVITA CategoriaAttivita
        {
            get => _categoriaAttivita;
            set => SetProperty(ref _categoriaAttivita, value);
        }

        private TIPO_PASTO _tipoPasto;
        public TIPO_PASTO TipoPasto
        {
            get => _tipoPasto;
            set => SetProperty(ref _tipoPasto, value);
        }

        /// <summary>
        /// Fully qualified because the Xamarin.Forms using would otherwise make Color resolve to
        /// Xamarin.Forms.Color. The same applies to TextColor below.
        /// </summary>
        private System.Drawing.Color _backgroundColor;
        public System.Drawing.Color BackgroundColor
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value);
        }

        /// <summary>
        /// TextDecorations is the Xamarin.Forms flags enum, so values such as Underline and
        /// Strikethrough can be combined in one assignment.
        /// </summary>
        private TextDecorations _textDecorations;
        public TextDecorations TextDecorations
        {
            get => _textDecorations;
            set => SetProperty(ref _textDecorations, value);
        }

        private System.Drawing.Color _textColor;
        public System.Drawing.Color TextColor
        {
            get => _textColor;
            set => SetProperty(ref _textColor, value);
        }

        private string _textFontFamily;
        public string TextFontFamily
        {
            get => _textFontFamily;
            set => SetProperty(ref _textFontFamily, value);
        }
    }
}
