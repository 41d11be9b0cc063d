namespace DorteTec.Controller.Interfaces
{
    using System;

    /// <summary>Customer's photos and coupons (ClienteCouponPage).</summary>
    public interface IClienteCouponController
    {
        void Init();
        void Back(object sender, EventArgs e);
    }
}
