namespace DorteTec.Views.Utils
{
    // Card degli sconti del giorno: la stessa card del locale
    public class HomeShopAvvisoView : HomeShopView
    {
    }
}
