// Stand-in for GoogleMaps.LocationServices (a Google geocoding client): no geocoding service is reached, every lookup fails with a WebException.
using System.Net;

namespace GoogleMaps.LocationServices
{
    public class AddressData
    {
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
    }

    public class MapPoint
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GoogleLocationService
    {
        public GoogleLocationService(bool useHttps) { }

        public MapPoint GetLatLongFromAddress(AddressData address) => throw new WebException("No geocoding service.");

        public AddressData GetAddressFromLatLang(double latitude, double longitude) => throw new WebException("No geocoding service.");
    }
}
