/*
 * Shows the current customer's most recent coupons on a ClienteCouponPage. Init first switches the
 * page to its loader, then reads the customer's coupons on a background task and binds the same
 * view-model collection to both list views. It then reveals exactly one layout: the team list, the
 * standard list, or the empty-state layout. The back button closes the page by popping it from the
 * modal stack.
 */
using System;
using System.Linq;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using System.Collections.ObjectModel;
using DorteTec.Views.Models;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class ClienteCouponController : IClienteCouponController
    {
        /// <summary>
        /// The loader is shown before the await, so it stays visible while the query runs. The
        /// layout switch happens only after Storie has been filled.
        /// </summary>
        public async void Init()
        {
            Load();
            View.TopToolbar.indietroButton.Clicked += Back;
            View.TopToolbar.menu.IsVisible = false;

            await Task.Run(() =>
            {
                // Coupons are sorted by Timestamp with the newest first, and only the first 15 are
                // kept. For example, 40 coupons become the 15 newest, while 4 coupons are all
                // kept.
                Storie = DorteTecModel.Instance.DBCoupon.GetAllFromUser(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id).OrderByDescending(x => x.Timestamp)
                        .Take(15).ToList().ToStoriaViewModels();
            });

            View.couponLayout.storieCarousel.IsVisible = false;
            View.couponLayout.storieListView.ItemsSource = Storie;
            View.couponLayout.storieListView.SelectionMode = ListViewSelectionMode.None;
            // Both list views share one collection, so whichever layout is revealed shows the same
            // items.
            View.teamCouponListView.ItemsSource = Storie;

            // A non-empty list in a Team app goes to the team layout, and any other non-empty list
            // goes to the standard list. An empty list shows the no-coupon layout.
            if (Storie.Count > 0)
            {
                if (DorteTecModel.Instance.AppType == AppType.Team)
                {
                    ToTeamCouponList();
                }
                else
                {
                    ToCouponList();
                }
            }
            else
            {
                ToNoCoupon();
            }
        }

        DorteTec.Views.ClienteCouponPage View;

        ObservableCollection<StoriaViewModel> Storie;

        public ClienteCouponController(DorteTec.Views.ClienteCouponPage view)
        {
            View = view;
        }

        /// <summary>
        /// Load and the three To methods each set all four layouts, leaving exactly one visible.
        /// </summary>
        public void Load()
        {
            View.loaderLayout.IsVisible = true;
            View.couponLayout.IsVisible = false;
            View.teamCouponLayout.IsVisible = false;
            View.noCouponLayout.IsVisible = false;
        }

        public void ToCouponList()
        {
            View.loaderLayout.IsVisible = false;
            View.couponLayout.IsVisible = true;
            View.teamCouponLayout.IsVisible = false;
            View.noCouponLayout.IsVisible = false;
        }

        public void ToTeamCouponList()
        {
            View.loaderLayout.IsVisible = false;
            View.couponLayout.IsVisible = false;
            View.teamCouponLayout.IsVisible = true;
            View.noCouponLayout.IsVisible = false;
        }

        public void ToNoCoupon()
        {
            View.loaderLayout.IsVisible = false;
            View.couponLayout.IsVisible = false;
            View.teamCouponLayout.IsVisible = false;
            View.noCouponLayout.IsVisible = true;
        }

        public void ToStoria()
        {
        }

        /// <summary>
        /// Back is attached to the toolbar back button in Init.
        /// </summary>
        public async void Back(object sender, EventArgs e)
        {
            await View.Navigation.PopModalAsync();
        }
    }
}
