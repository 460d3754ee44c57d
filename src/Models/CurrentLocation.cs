/*
 * Fetches one device position through Xamarin.Essentials and reports the outcome in public string
 * properties instead of returning a value or throwing. Callers await GetLocation and then read
 * DisplayAlertTitle and DisplayAlertMessage. Latitude and Longitude change only on the path that
 * sets the title to "ok".
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ixvitor.Models
{
    public class CurrentLocation
    {
        /// <summary>
        /// Created afresh on each GetLocation call and cancelled after the awaited lookup returns.
        /// </summary>
        CancellationTokenSource cts;

        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string DisplayAlertTitle { get; set; }
        public string DisplayAlertMessage { get; set; }

        public async Task GetLocation()
        {
            try
            {
                // Medium accuracy with a 10-second timeout limits how long the await can take.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                cts = new CancellationTokenSource();
                Xamarin.Essentials.Location location = await Geolocation.GetLocationAsync(request, cts.Token);
                cts.Cancel();
                if (location != null)
                {
                    // A mock-provider fix sets nothing, so every property keeps its value from
                    // before the call.
                    if (location.IsFromMockProvider == false)
                    {

                        // Keeps the first 10 characters of the culture-formatted text, e.g.
                        // 29.37591234567 gives 29.3759123; shorter text is kept whole.
                        if (location.Latitude.ToString().Length >= 10)
                        {
                            Latitude = location.Latitude.ToString().Substring(0, 10);
                        }
                        else
                        {
                            Latitude = location.Latitude.ToString();
                        }

                        if (location.Longitude.ToString().Length >= 10)
                        {
                            Longitude = location.Longitude.ToString().Substring(0, 10);
                        }
                        else
                        {
                            Longitude = location.Longitude.ToString();
                        }

                        DisplayAlertTitle = "ok";
                    }
                }
                else
                {
                    DisplayAlertTitle = "Location";
                    DisplayAlertMessage = "الموقع فارغ";
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                DisplayAlertTitle = "Faild1";
                DisplayAlertMessage = fnsEx.Message;
            }
            catch (PermissionException pEx)
            {
                DisplayAlertTitle = "Faild2";
                DisplayAlertMessage = pEx.Message;
            }
            catch (Exception ex)
            {
                DisplayAlertTitle = "خدمة الموقع";
                DisplayAlertMessage = ex.Message;
            }
        }
    }
}
