using System;

namespace DorteTec.Views.Interfaces
{
    /// <summary>The customer's home page, refreshed by the model and the venue detail.</summary>
    public interface IClienteHomePage : IPage
    {
        void Localize(object sender, EventArgs e);
    }
}
