namespace DorteTec.Views.Utils
{
    // Card degli omaggi del giorno: la stessa card del locale, con l'omaggio al posto dello sconto
    public class HomeShopOmaggioView : HomeShopView
    {
    }
}
