/*
 * The contract the home page offers its view model: changing the search icon, opening
 * notifications, and showing meals or activities.
 */
namespace DorteTec.Views.Interfaces
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using DorteTec.Models;
    using Xamarin.Forms;

    public interface IClienteHomePage : IPage
    {
        void ChangeSearchBarIcon(string path);
        void OpenNotifiche();
        Task ShowPosta(List<Pasto> pastivisibili );
        Task ShowAttività(List<Attivita> listaattivitaofday);
    }
}
