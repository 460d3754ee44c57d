/*
 * Reads the device location, asks the attendance web service for the contract tied to those
 * coordinates, shows that contract's description with the current employee's name, and enables the
 * scan button only once a location and a described contract are found. Pressing the button scans a
 * QR code, reads the location again, and sends the code, coordinates, employee code and device
 * details to the service. A result ID of 0 replaces the app's main page, and any other result
 * shows the service's message. Both paths share the ButtonScan state and the static MainPage info,
 * and each request starts with a location check that must succeed.
 */
using System;
using ixvitor.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;


namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class empta : ContentPage
    {
        /// <summary>
        /// Holds the first contract returned by the location lookup, and keeps its default value
        /// until a lookup returns at least one row.
        /// </summary>
        Contracts contracts = new Contracts();
     
        public empta()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Disabling the button first keeps a scan from starting before the lookup has
            // confirmed a location and contract, and the lookup turns it back on.
            ButtonScan.IsEnabled = false;

            GetQrCodeValueAsync();
        }

        /// <summary>
        /// Checks the location, then calls the contract lookup. It sets ButtonScan and the Contract
        /// and FormanName labels from the first row of the JSON list the service returns.
        /// </summary>
        private async Task GetQrCodeValueAsync()
        {
            try
            {

                CurrentLocation currentLocation = new CurrentLocation();
                await currentLocation.GetLocation();
                // A title of "ok" marks a successful location read. Any other title is shown to
                // the user along with its message, and the method stops with the button still
                // disabled from OnAppearing.
                if (currentLocation.DisplayAlertTitle == "ok")
                {
                    // A successful read can still have no latitude. That case is treated as a
                    // failure and blocks scanning.
                    if (currentLocation.Latitude == null)
                    {
                        await DisplayAlert("Faild Not ", "Message ", "OK");
                        ButtonScan.IsEnabled = false;
                        return;
                    }
                    else
                    {
                        ButtonScan.IsEnabled = true;
                    }
                }
                else
                {
                    await DisplayAlert(currentLocation.DisplayAlertTitle, currentLocation.DisplayAlertMessage, "OK");
                    return;
                }
                // The coordinates are added to the query string as they are, without escaping.
                string url = "http://attendance.example/WebService.asmx/GetLocationForContract?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;
                url = url + "&Latitude=" + currentLocation.Latitude;
                url = url + "&Longitude=" + currentLocation.Longitude;
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(url);
                // A non-success status throws here, so control goes to the catch block and its
                // alert.
                response.EnsureSuccessStatusCode();
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The body must be a JSON array of contracts, and only element 0 is used. If
                    // the body is a literal null, the list is null and Count throws into the catch
                    // block.
                    List<Contracts> resalt = JsonConvert.DeserializeObject<List<Contracts>>(content);
                    if (resalt.Count > 0)
                    {
                        contracts = resalt[0];
                        Contract.Text = contracts.Contract_Description;
                        FormanName.Text = MainPage.appEmployee.Emp_Name;
                        // A returned contract with no description counts as no match. The button
                        // is disabled again even though it was enabled after the location check.
                        if (contracts.Contract_Description == null)
                        {
                            ButtonScan.IsEnabled = false;

                            await DisplayAlert("تنبيه !", "لم يتم التعرف علي مشروع الموقع الحالي  .", "تم");
                        }
                        else
                        {
                            ButtonScan.IsEnabled = true;

                        }
                    }
                    else
                    {
                        // An empty list shows the same alert text that the catch block uses for a
                        // failed connection.
                        ButtonScan.IsEnabled = false;
                        await DisplayAlert("تنبيه !", "لا يوجد اتصال بالانتدنت حاول مرة اخري  .", "تم");
                    }
                }

            }
            catch
            {
                await DisplayAlert("تنبيه !", "لا يوجد اتصال بالانتدنت حاول مرة اخري  .", "تم");
            }
        }

        /// <summary>
        /// Runs the full check-in: scan, location, submit, then navigation or an error message. If
        /// the scanner returns null, nothing else happens.
        /// </summary>
        async void ButtonScan_Clicked(object sender, EventArgs e)
        {
            // Starts with ID -1 and the connection-failure text. An empty or unread response
            // therefore falls through to the error branch with that message.
            WebResalt webResalt = new WebResalt { ID = -1, Mesage = "لا يوجد اتصال بالانتدنت حاول مرة اخري  ." };
            try
            {
                // The scanner comes from DependencyService, so each platform project supplies its
                // own implementation of IQrScanningService.
                var qrcodetext = await DependencyService.Get<ixvitor.interfaces.IQrScanningService>().ScanAsync();
                if (qrcodetext != null)
                {
                    // The scanned text is kept in the qcode view, and its BarcodeValue is read
                    // back below when the request is built.
                    qcode.BarcodeValue = qrcodetext;
                    qcode.IsVisible = true;
                    // The location is read again here instead of reusing the lookup's, so the
                    // submitted coordinates are those taken at scan time.
                    CurrentLocation currentLocation = new CurrentLocation();
                    await currentLocation.GetLocation();
                    if(currentLocation.DisplayAlertTitle=="ok")
                    {
                        if (currentLocation.Latitude == null)
                        {
                            await DisplayAlert("Faild Not ", "Message ", "OK");
                            ButtonScan.IsEnabled = false;
                            return;
                        }
                        else
                        {
                            ButtonScan.IsEnabled = true;
                        }

                    }
                    else
                    {
                        await DisplayAlert(currentLocation.DisplayAlertTitle, currentLocation.DisplayAlertMessage, "OK");
                        return;
                    }

                    // insert in server database
                    string url = "http://attendance.example/WebService.asmx/tain?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;
                    url = url + "&Latitude=" + currentLocation.Latitude;
                    url = url + "&Longitude=" + currentLocation.Longitude;
                    url = url + "&UserCode=" + MainPage.appEmployee.Emp_Code.ToString();
                    // Only the QR value is escaped. The device fields that follow are added raw.
                    url = url + "&qrcode=" + Uri.EscapeDataString(qcode.BarcodeValue);
                    url = url + "&Device_ID=" + CrossDeviceInfo.Current.Id;
                    url = url + "&Model=" + DeviceInfo.Model;
                    url = url + "&Device_Platform=" + DeviceInfo.Platform.ToString();
                    url = url + "&Manufacturer=" + DeviceInfo.Manufacturer;
                    url = url + "&deviceName=" + DeviceInfo.Name;
                    url = url + "&version=" + DeviceInfo.VersionString;
                    url = url + "&idiom=" + DeviceInfo.Idiom.ToString();
                    url = url + "&deviceType=" + DeviceInfo.DeviceType.ToString();
                    // This request sends linetype=1, while InsertTA sends the same request with
                    // linetype=0.
                    url += "&linetype=1";
                    HttpClient client = new HttpClient();
                    var response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        List<WebResalt> resalt = JsonConvert.DeserializeObject<List<WebResalt>>(content);
                        if (resalt.Count > 0)
                        {
                            webResalt = resalt[0];
                        }
                    }
                    // ID 0 means the service accepted the record. Any other ID shows
                    // webResalt.Mesage, which is either the server's text or the default set
                    // above.
                    if (webResalt.ID == 0)
                    {
                        await DisplayAlert("تم التحضير  ", "تم التحضير", "OK");
                        // Replaces the whole main page with a new MyControlPanel whose Detail is a
                        // navigation page holding ta.
                        Application.Current.MainPage = new MyControlPanel(MyControlPanel.Current_employee)
                        {
                            Detail = new NavigationPage(new ta())
                        };

                    }
                    else
                    {
                        // qurey not excuted or you are out off workinn place clac the buutton again
                        await DisplayAlert("خطا ", webResalt.Mesage, "OK");
                    }
                }
            }
            catch
            {
                // Hides the scanned-code view so a failed attempt does not leave a code showing.
                qcode.IsVisible = false;
                await DisplayAlert("تنبيه !", "لا يوجد اتصال بالانتدنت حاول مرة اخري  .", "تم");
            }
        }
        /// <summary>
        /// Submits a given QR code with linetype=0, after the same location check. On ID 0 it swaps
        /// only the Detail of the current MasterDetailPage instead of replacing the main page.
        /// Exceptions are caught without any alert.
        /// </summary>
        [Obsolete]
        private async Task InsertTA(string qrcodetext)
        {
            try
            {
                CurrentLocation currentLocation = new CurrentLocation();
                await currentLocation.GetLocation();
                if (currentLocation.DisplayAlertTitle == "ok")
                {
                    // Unlike the scan handler, a missing latitude here shows its alert but leaves
                    // ButtonScan as it is.
                    if (currentLocation.Latitude == null)
                    {

                        await DisplayAlert("Faild Not ", "خدمة الموقع غير فعاله ", "OK");

                        return;
                    }
                }
                else
                {
                    await DisplayAlert(currentLocation.DisplayAlertTitle, currentLocation.DisplayAlertMessage, "OK");
                    return;
                }

                // insert in server database
                string url = "http://attendance.example/WebService.asmx/tain?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;
                url = url + "&Latitude=" + currentLocation.Latitude;
                url = url + "&Longitude=" + currentLocation.Longitude;
                url = url + "&UserCode=" + MainPage.appEmployee.Emp_Code.ToString();
                url = url + "&qrcode=" + Uri.EscapeDataString(qrcodetext);
                url = url + "&Device_ID=" + CrossDeviceInfo.Current.Id;
                url = url + "&Model=" + DeviceInfo.Model;
                url = url + "&Device_Platform=" + DeviceInfo.Platform.ToString();
                url = url + "&Manufacturer=" + DeviceInfo.Manufacturer;
                url = url + "&deviceName=" + DeviceInfo.Name;
                url = url + "&version=" + DeviceInfo.VersionString;
                url = url + "&idiom=" + DeviceInfo.Idiom.ToString();
                url = url + "&deviceType=" + DeviceInfo.DeviceType.ToString();
                url += "&linetype=0";
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    List<WebResalt> resalt = JsonConvert.DeserializeObject<List<WebResalt>>(content);
                    if (resalt.Count > 0)
                    {
                        WebResalt webResalt = resalt[0];
                        if (webResalt.ID == 0)
                        {
                            // If the main page is not a MasterDetailPage, the cast gives null, and
                            // the next line throws into the catch block that ignores it.
                            var masterPage = Application.Current.MainPage as MasterDetailPage;
                            masterPage.Detail = new NavigationPage(new ta());
                        }
                        else
                        {
                            await DisplayAlert("Faild Not ", webResalt.Mesage, "OK");
                            // Re-enables scanning after the server rejects the record, so the user
                            // can try again.
                            ButtonScan.IsEnabled = true;
                        }
                    }
                    else
                    {
                        await DisplayAlert("تنبيه !", "لا يوجد اتصال بالانتدنت حاول مرة اخري  .", "تم");
                    }
                }

            }
            catch
            {

            }
        }
    }
}
