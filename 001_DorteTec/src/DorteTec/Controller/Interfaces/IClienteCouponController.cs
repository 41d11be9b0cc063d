using System;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Customer's photos and coupons (ClienteCouponPage).</summary>
    public interface IClienteCouponController
    {
        void Init();
        void Back(object sender, EventArgs e);
    }
}
