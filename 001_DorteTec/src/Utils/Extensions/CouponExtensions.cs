/*
 * Builds StoriaViewModel entries from Coupon records for display. It copies the story, client,
 * venue-name, image, meal and discount fields, turns the coupon timestamp into a readable date,
 * and picks a user icon that depends on the platform.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using DorteTec.Database.Model;
using DorteTec.Views.Models;
using Xamarin.Forms;

namespace DorteTec.Utils.Extensions
{
    public static class CouponExtensions
    {
        public static ObservableCollection<StoriaViewModel> ToStoriaViewModels(this List<Coupon> coupons)
        {
            ObservableCollection<StoriaViewModel> l = new ObservableCollection<StoriaViewModel>();
            // Any exception during conversion ends the loop silently, so the caller gets back the
            // items converted before the failure, possibly none.
            try
            {
                foreach (var c in coupons) l.Add(c.ToStoriaViewModel());
            }
            catch (Exception)
            {

            }
            return l;
        }

        public static StoriaViewModel ToStoriaViewModel(this Coupon coupon)
        {
            // NomeUtente receives the venue name, not a client name. Orario passes through
            // GetDateTime and then LocalizeAndBeautify. UserIcon is one glyph string on Android
            // and another elsewhere. Frase and FraseData are fixed Italian text pieces.
            return new StoriaViewModel
            {
                Id = coupon.IdStoria,
                IdUtente = coupon.IdCliente,
                Immagine = coupon.Immagine,
                NomeUtente = coupon.NomeLocale,
                Orario = coupon.Timestamp.GetDateTime().LocalizeAndBeautify(),
                TipoPasto = coupon.Pasto.ToString(),
                Sconto = coupon.Sconto,
                UserIcon = (Device.RuntimePlatform == "Android") ? "\uf015" : "\ue88a",
                PastoIcon = coupon.Pasto.GetIcon(),
                Frase = "Hai ottenuto ",
                FraseData = " il ",
                IsDownloadable = true,
                IsDownloading = false,
            };
        }

    }
}
