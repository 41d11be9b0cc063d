namespace DorteTec.Services.Interfaces
{
    using System;

    /// <summary>Device location permission and GPS failure handling.</summary>
    public interface IGeolocationService
    {
        Action OnGPSException { get; set; }

        bool HasLocationPermission();
    }
}
