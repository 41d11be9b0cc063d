/*
 * Extends the map Pin with five settable values (IdLocale, NomeLocale, IsSelected, Peso, Distanza)
 * that the pin carries alongside its map data.
 */
using Xamarin.Forms.Maps;

namespace DorteTec.Models
{
    public class CustomPin : Pin
    {
        #region -- Public properties --

        public string IdLocale { get; set; }
        public string NomeLocale { get; set; }
        /// <summary>
        /// Plain auto-properties, not bindable ones, so changing them raises no change
        /// notification.
        /// </summary>
        public bool IsSelected { get; set; }
        public int Peso { get; set; }
        public double Distanza { get; set; }

        #endregion

        #region -- Constructor --

        public CustomPin()
        {
        }

        #endregion
    }
}
