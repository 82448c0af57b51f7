/*
 * Gathers location helpers: lists country names from the installed cultures, turns an address into
 * latitude and longitude through Google Maps web services, looks up an address from coordinates,
 * and converts coordinates between the WGS84 and ED50 ellipsoids. GetLocation and GetLocation_old
 * first check Ordering.OneOfUs and the connection, so outside FullDevelop or offline they return
 * (0, 0) without any request. The two datum conversions share the private EllipsoidData struct and
 * run the same steps with the ellipsoids and parameter signs swapped. No state is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using EventLoggerAndDebug;
using GoogleMaps.LocationServices;
using UtilityLibrary.Tipi;

namespace UtilityLibrary
{
    public static class Localization
    {
        /// <summary>
        /// Scans specific and installed cultures and returns each region's English name once, in
        /// the order first met.
        /// </summary>
        public static List<string> GetCountryList(bool distinctOnly)
        {
            List<string> CultureList = new List<string>();
            CultureInfo[] getCultureInfo = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);
            foreach (CultureInfo Culture in getCultureInfo)
            {
                // Built from the culture name, so several cultures of one country collapse into a
                // single entry by the Contains check below.
                RegionInfo GetRegionInfo = new RegionInfo(Culture.Name);
                if (!CultureList.Contains(GetRegionInfo.EnglishName))
                {
                    CultureList.Add(GetRegionInfo.EnglishName);
                }
            }
            return CultureList;
        }

        public static bool CheckForInternetConnection()
        {
            return Software.CheckForInternetConnection();
        }

        /// <summary>
        /// Both outputs are zeroed before any check, so each early return, and a run where every
        /// attempt fails, leaves the caller with (0, 0).
        /// </summary>
        public static void GetLocation_old(string Country, string State, string City, string Address, DatumEnum Datum, out double Latitude, out double Longitude)
        {
            Latitude = 0;
            Longitude = 0;
            if (!Ordering.OneOfUs())
            {
                return;
            }
            if (!CheckForInternetConnection())
            {
                return;
            }
            // Only the exact string "USA" keeps the state; for "usa", "Italy" or any other value
            // the request carries address, city and country alone.
            if (Country != "USA")
            {
                State = null;
            }
            AddressData res = new AddressData
            {
                Address = Address,
                City = City,
                State = State,
                Country = Country
            };
            var serviceProvider = new GoogleLocationService(false);
            int counter = 0;
            bool retry = true;
            // Only WebException is retried, with no pause between attempts; the 20th failure logs
            // the message and ends the loop with the outputs still 0. Any other exception leaves
            // the method and reaches the caller.
            while (retry)
            {
                try
                {
                    counter++;
                    var point = serviceProvider.GetLatLongFromAddress(res);
                    Latitude = point.Latitude;
                    Longitude = point.Longitude;
                    retry = false;
                }
                catch (WebException ex)
                {
                    if (counter == 20)
                    {
                        retry = false;
                        Logger.Log("Google Maps API Error " + ex.Message);
                    }
                }
            }
        }

        public static void GetLocation(string Country, string State, string City, string Address, DatumEnum Datum, out double Latitude, out double Longitude)
        {
            Latitude = 0;
            Longitude = 0;
            if (!Ordering.OneOfUs())
            {
                return;
            }
            if (!CheckForInternetConnection())
            {
                return;
            }

            // Nulls join as empty text, so Address "Via Roma, 1", City "Pisa", State null and
            // Country "Italy" give "Via Roma, 1 Pisa  Italy", which the next line turns into "Via
            // Roma 1 Pisa  Italy" before it is URL-encoded.
            var concAddress = Address + " " + City + " " + State + " " + Country;

            concAddress = concAddress.Replace(",", "");

            string sensor = "false";
            string geocodeRequest = "http://maps.googleapis.com/maps/api/geocode/xml?address=" + WebUtility.UrlEncode(concAddress) + "&sensor=" + sensor;

            // Every exception, from the request, the XML parse or a missing child node, is
            // swallowed; the outputs keep whatever they held at that moment, which is 0 unless a
            // location was already read.
            try
            {
                System.Xml.XmlDocument myXmlDocument = new System.Xml.XmlDocument();
                myXmlDocument.XmlResolver = null;
                myXmlDocument.Load(geocodeRequest);
                var nodes = myXmlDocument.SelectNodes("/GeocodeResponse/result/geometry/location");
                // Each matching location node overwrites both outputs, so with several results the
                // last one wins, and with none both stay 0.
                foreach (System.Xml.XmlNode node in nodes)
                {
                    // Child 0 is read into Latitude and child 1 into Longitude; a failed parse
                    // sets that output to 0.
                    double.TryParse(node.ChildNodes.Item(0).InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out Latitude);
                    double.TryParse(node.ChildNodes.Item(1).InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out Longitude);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes flag 1 to GetHTML, so the response text is HTML-decoded before it is split on the
        /// marker.
        /// </summary>
        public static void GetLocation2(string inString)
        {
            string[] pts = Regex.Split(GetHTML(@"http://maps.google.com/maps/geo?output=xml&key=abcdefg&q=" + inString, 1), "coordinates&gt;", RegexOptions.Multiline);
            if (pts.Length > 1)
            {
                pts[1].Replace(",0&lt;/", "");
            }
        }

        /// <summary>
        /// Issues a blocking request and reads the whole body as one string; flag 0 returns it
        /// HTML-encoded and any other value returns it HTML-decoded. Request and read errors are
        /// not caught here and reach the caller.
        /// </summary>
        public static string GetHTML(string sURL, int iFlag)
        {
            WebRequest poWebRequest = WebRequest.Create(sURL);
            WebResponse poWebResponse = poWebRequest.GetResponse();
            System.IO.Stream myReceiveStrem = poWebResponse.GetResponseStream();
            System.IO.StreamReader loResponseStream = new System.IO.StreamReader(myReceiveStrem);
            string sTempBuffer = loResponseStream.ReadToEnd();
            // close streams
            myReceiveStrem.Close();
            poWebResponse.Close();
            if (iFlag == 0)
                return WebUtility.HtmlEncode(sTempBuffer);
            return WebUtility.HtmlDecode(sTempBuffer);
        }

        /// <summary>
        /// An ellipsoid given by its semi-major axis a in metres and inverse flattening f_1;
        /// flattening, semi-minor axis and eccentricity squared are recomputed on every call rather
        /// than stored.
        /// </summary>
        private struct EllipsoidData
        {
            public double a;
            public double f_1;

            public double f()
            {
                return (1.0 / this.f_1);
            }

            public double b()
            {
                return (this.a * (1.0 - this.f()));
            }

            /// <summary>
            /// Eccentricity squared as 1 - b²/a², which equals f(2 - f): for f_1 = 297, f ≈
            /// 0.0033670 and e2 ≈ 0.0067227.
            /// </summary>
            public double e2()
            {
                double b = this.b();
                return (1.0 - ((b * b) / (this.a * this.a)));
            }

            /// <summary>
            /// Prime-vertical radius of curvature a / sqrt(1 - e² sin²φ); the argument is already
            /// the sine of the latitude.
            /// </summary>
            public double n(double sinLat)
            {
                return (this.a / Math.Sqrt(1.0 - this.e2() * sinLat * sinLat));
            }
        }

        /// <summary>
        /// Takes WGS84 latitude and longitude in degrees and overwrites both with ED50 degrees. It
        /// assumes zero ellipsoidal height, moves the Earth-centred point with the shift parameters
        /// below and reads the new latitude back in one closed-form step, with no iteration.
        /// </summary>
        public static void ConvertToED50(ref Double lat, ref Double lon)
        {
            double N;
            double LatRad, LonRad;
            LatRad = lat * Matematics.Operations.deg2rad;
            LonRad = lon * Matematics.Operations.deg2rad;

            double sinLat = Math.Sin(LatRad);
            double cosLat = Math.Cos(LatRad);
            double sinLon = Math.Sin(LonRad);
            double cosLon = Math.Cos(LonRad);

            EllipsoidData wgs84 = new EllipsoidData
            {
                a = 6378137.0,
                f_1 = 298.257223563
            };

            EllipsoidData ed50 = new EllipsoidData
            {
                a = 6378388.0,
                f_1 = 297
            };

            N = wgs84.n(sinLat);
            // The "+ 0" terms stand where height would enter (N + h) cosφ cosλ; with h at zero the
            // point lies on the WGS84 surface.
            double x1 = (N + 0) * cosLat * cosLon;
            double y1 = (N + 0) * cosLat * sinLon;
            double z1 = (N * (1.0 - wgs84.e2()) + 0) * sinLat;


            double tx = 1.614E-06;
            double ty = 3.73E-07;
            double tz = 4.334E-06;
            double delta_dx = -90.365;
            double delta_dy = -101.13;
            double delta_dz = -123.384;
            double K = 1.994E-06;

            // Linearised small-angle rotation, scaled by (1 - K), then shifted by subtracting the
            // three deltas in metres; ConvertFromED50 uses the same formula with every parameter
            // negated, which undoes this only to first order.
            double x2 = (1.0 - K) * (x1 + tz * y1 + ty * z1) - delta_dx;
            double y2 = (1.0 - K) * (-tz * x1 + y1 - tx * z1) - delta_dy;
            double z2 = (1.0 - K) * (ty * x1 + tx * y1 + z1) - delta_dz;

            // p is the distance from the polar axis; theta is the parametric latitude on the
            // target ellipsoid that feeds the closed-form latitude below.
            double p = Math.Sqrt(x2 * x2 + y2 * y2);
            double theta = Math.Atan2(z2, (p * (1.0 - ed50.f())));

            double s1 = Math.Pow(Math.Sin(theta), 3);
            double c1 = Math.Pow(Math.Cos(theta), 3);

            double phi = Math.Atan2(z2 + ed50.e2() * ed50.a * s1 / (1.0 - ed50.f()), p - ed50.e2() * ed50.a * c1);
            N = ed50.n(phi);
            double lambda = Math.Atan2(y2, x2);
            double height = p / Math.Cos(phi) - N;
            // Only latitude and longitude go back to the caller; the height computed above is not
            // returned.
            double latGrad = phi * Matematics.Operations.rad2deg;
            double lonGrad = lambda * Matematics.Operations.rad2deg;

            lat = latGrad;
            lon = lonGrad;
        }

        /// <summary>
        /// Mirror of ConvertToED50: reads ED50 degrees, builds the Earth-centred point on the ED50
        /// ellipsoid, applies the negated parameters and writes WGS84 degrees. A round trip through
        /// both methods lands close to, not exactly on, the start.
        /// </summary>
        public static void ConvertFromED50(ref Double lat, ref Double lon)
        {
            double N;
            double LatRad, LonRad;
            LatRad = lat * Matematics.Operations.deg2rad;
            LonRad = lon * Matematics.Operations.deg2rad;

            double sinLat = Math.Sin(LatRad);
            double cosLat = Math.Cos(LatRad);
            double sinLon = Math.Sin(LonRad);
            double cosLon = Math.Cos(LonRad);

            EllipsoidData ed50 = new EllipsoidData
            {
                a = 6378388.0,
                f_1 = 297
            };

            EllipsoidData wgs84 = new EllipsoidData
            {
                a = 6378137.0,
                f_1 = 298.257223563
            };

            N = ed50.n(sinLat);

            double x1 = (N + 0) * cosLat * cosLon;
            double y1 = (N + 0) * cosLat * sinLon;
            double z1 = (N * (1.0 - ed50.e2()) + 0) * sinLat;

            double tx = -1.614E-06;
            double ty = -3.73E-07;
            double tz = -4.334E-06;
            double delta_dx = 90.365;
            double delta_dy = 101.13;
            double delta_dz = 123.384;
            double K = -1.994E-06;

            double x2 = (1.0 - K) * (x1 + tz * y1 + ty * z1) - delta_dx;
            double y2 = (1.0 - K) * (-tz * x1 + y1 - tx * z1) - delta_dy;
            double z2 = (1.0 - K) * (ty * x1 + tx * y1 + z1) - delta_dz;

            double p = Math.Sqrt(x2 * x2 + y2 * y2);
            double theta = Math.Atan2(z2, (p * (1.0 - wgs84.f())));

            double s1 = Math.Pow(Math.Sin(theta), 3);
            double c1 = Math.Pow(Math.Cos(theta), 3);

            double phi = Math.Atan2(z2 + wgs84.e2() * wgs84.a * s1 / (1.0 - wgs84.f()), p - wgs84.e2() * wgs84.a * c1);
            N = wgs84.n(phi);
            double lambda = Math.Atan2(y2, x2);
            double height = p / Math.Cos(phi) - N;

            double latGrad = phi * Matematics.Operations.rad2deg;
            double lonGrad = lambda * Matematics.Operations.rad2deg;

            lat = latGrad;
            lon = lonGrad;
        }

        /// <summary>
        /// Sets all four outputs to null first, so a run where every attempt fails returns nulls;
        /// unlike GetLocation it runs in every version and does not test the connection. Retries
        /// follow the same 20-attempt WebException rule as GetLocation_old.
        /// </summary>
        public static void GetAddress(out string Country, out string State, out string City, out string Address, double Latitude, double Longitude)
        {
            Country = null;
            State = null;
            City = null;
            Address = null;
            var serviceProvider = new GoogleLocationService(true);
            int counter = 0;
            bool retry = true;
            while (retry)
            {
                try
                {
                    counter++;
                    var point = serviceProvider.GetAddressFromLatLang(Latitude, Longitude);
                    Country = point.Country;
                    State = point.State;
                    City = point.City;
                    Address = point.Address;
                    retry = false;
                }
                catch (WebException ex)
                {
                    if (counter == 20)
                    {
                        retry = false;
                        Logger.Log("Google Maps API Error " + ex.Message);
                    }
                }
            }
        }
    }
}
