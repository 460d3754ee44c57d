/*
 * Shows a barcode whose value comes from a web service, fetching it when the page appears and
 * again every 15 seconds until the page disappears. Each fetch reads the device location through
 * CurrentLocation, then requests the code using the caller password, the employee code and the
 * coordinates. The first QRcode returned is stored in a field that QrCode then reads to decide
 * whether the barcode is shown. Location problems, empty results and exceptions end in alerts, not
 * thrown errors.
 */
using ixvitor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class formanBarcode : ContentPage
    {
        /// <summary>
        /// Last code received; a failed fetch leaves it unchanged, so QrCode shows the earlier
        /// value again.
        /// </summary>
        QRcode thisQRcode;
        /// <summary>
        /// Replaced on each OnAppearing and cancelled in OnDisappearing.
        /// </summary>
        CancellationTokenSource timer;
        public formanBarcode()
        {
            InitializeComponent();
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            QrCode();
            // The callback captures this local token, so a timer from an earlier appearance still
            // stops after the field is replaced.
            var stop = timer = new CancellationTokenSource();
            Device.StartTimer(TimeSpan.FromSeconds(15), () =>
                    {
                        // Cancellation is noticed at the next tick, which returns false without
                        // fetching.
                        if (stop.IsCancellationRequested)
                            return false;
                        QrCode();

                        return true; // True = Repeat again, False = Stop the timer
                    });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            timer?.Cancel();
        }
        /// <summary>
        /// Started without awaiting from OnAppearing and the timer, so the spinner covers only the
        /// fetch itself.
        /// </summary>
        private async void QrCode()
        {
            activity.IsVisible = true;
            await GetQrCodeValueAsync();
            activity.IsVisible = false;
            // A code of "0" counts as no code and hides the barcode.
            if (thisQRcode != null && thisQRcode.Code != "0") { 
                qcode.BarcodeValue = thisQRcode.Code;
                qcode.IsVisible = true;
            }
            else qcode.IsVisible = false;

        }

        async Task GetQrCodeValueAsync()
        {
            try
            {
                CurrentLocation location = new CurrentLocation();
                await location.GetLocation();
                // Only the "ok" title means the lookup succeeded; any other title and message are
                // shown as an alert and the fetch is skipped.
                if (location.DisplayAlertTitle == "ok")
                {
                    if (location.Latitude == null) {
                        await DisplayAlert("Faild Not ", "خدمة الموقع غير فعاله ", "OK");
                        return;
                    }
                }
                else { await DisplayAlert(location.DisplayAlertTitle, location.DisplayAlertMessage, "OK"); return; }
                string url = "http://service.example/WebService.asmx/GetCode?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;
                url += "&forman_code=" + MainPage.appEmployee.Emp_Code.ToString();
                url += "&Latitude=" + location.Latitude;
                url += "&Longitude=" + location.Longitude;
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();
                if (response.IsSuccessStatusCode)
                {
                    List<QRcode> _QRcodes = JsonConvert.DeserializeObject<List<QRcode>>(await response.Content.ReadAsStringAsync());
                    // An empty list gets the same alert as a connection failure.
                    if (_QRcodes.Count > 0)
                    {
                        thisQRcode = _QRcodes[0];
                        Contract.Text = thisQRcode.Contract_Description;
                        Employees.Text = thisQRcode.emp_counter.ToString();
                        FormanName.Text = MainPage.appEmployee.Emp_Name;
                        // A null description means no contract matched the location.
                        if (thisQRcode.Contract_Description != null)
                        {
                            qcode.IsVisible = true;
                        }
                        else
                        {
                            qcode.IsVisible = false;
                            await DisplayAlert("تنبيه !", "لم يتم التعرف علي مشروع الموقع الحالي  .", "تم");
                        }
                    }
                    else await DisplayAlert("تنبيه !", "لا يوجد اتصال بالانتدنت حاول مرة اخري  .", "تم");
                }
            }
            catch
            {
                // Any exception lands here, including a non-success status raised by
                // EnsureSuccessStatusCode.
                await DisplayAlert("تنبيه !", "لا يوجد اتصال بالانتدنت حاول مرة اخري  .", "تم");
            }
        }
    }
}
