/*
 * Shows a contract's stored coordinates beside the device's current ones and sends the current
 * ones to a web service. The constructor fills the stored fields from the given contract and
 * starts a location lookup, which enables saving only when a latitude comes back. Saving builds a
 * query-string request from the contract ID and the displayed current coordinates. When the first
 * returned result has ID 0, it resets the app's main page to the control panel showing the
 * contract list.
 */
using ixvitor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvitor.Views.CP
{
    public partial class ContractUpdateLocation : ContentPage
    {
        /// <summary>
        /// The constructor replaces this with the passed contract, whose ID is sent on save.
        /// </summary>
        Contracts contracts = new Contracts();
        public ContractUpdateLocation(Contracts item)
        {
            InitializeComponent();
            contracts = item;
            ContractDesc.Text = contracts.Contract_Description;
            RecordLongitude.Text = contracts.Longitude;
            RecordLatitude.Text = contracts.Latitude;
            // Started without awaiting, so the constructor returns while the lookup runs and the
            // current-coordinate labels fill in later.
            GetCurrentLocation();
        }
        async Task GetCurrentLocation()
        {
            try
            {
                CurrentLocation currentLocation = new CurrentLocation();
                await currentLocation.GetLocation();
                // Any other title is shown as an alert together with its message, and saving stays
                // disabled.
                if (currentLocation.DisplayAlertTitle == "ok")
                {
                     // Only Latitude is checked, though both coordinates are copied into the
                     // labels.
                     if (currentLocation.Latitude != null)
                        {
                        CurrentLongitude.Text = currentLocation.Longitude;
                        CurrentLatitude.Text = currentLocation.Latitude;
                        ButtonSave.IsEnabled = true;
                    }
                    else
                    {
                        ButtonSave.IsEnabled = false;
                        await DisplayAlert("Faild Not ", "خدمة الموقع غير فعاله ", "OK");
                    }
                }
                else
                {
                    await DisplayAlert(currentLocation.DisplayAlertTitle, currentLocation.DisplayAlertMessage, "OK");
                    ButtonSave.IsEnabled = false;
                }
            }
            catch { }
        }
        private async void ButtonSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                activity.IsVisible = true;
                string uri = $"http://service.example/WebService.asmx/ContractUpdate?CallerPassword={MainPage.clinetAppInfo.CallerPassword}";
                
                    // Coordinates come from the labels rather than the location object, so the
                    // request sends whatever the lookup last wrote there.
                    uri += $"&Contract={contracts.Contract_ID.ToString()}";
                    uri += $"&Latitude={CurrentLatitude.Text}";
                    uri += $"&Longitude={CurrentLongitude.Text}";
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                if (response.IsSuccessStatusCode)
                {
                    activity.IsVisible = false;
                    var ItemList = JsonConvert.DeserializeObject<List<WebResalt>>(await response.Content.ReadAsStringAsync());
                    // Only the first element decides the outcome: ID 0 means saved, and any other
                    // value shows the no-connection alert. An empty list throws and reaches the
                    // catch below.
                    if (ItemList[0].ID == 0)
                    {
                        await DisplayAlert("حفظ البيانات !", "تم حفظ البيانات .", "تم");
                        // This replaces the whole main page, so the current page is discarded
                        // rather than popped.
                        Application.Current.MainPage = new MyControlPanel(MyControlPanel.Current_employee)
                        { Detail = new NavigationPage(new ContractList()) };

                    }
                        
                    else
                        await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
                }
            }
            catch (Exception)
            {
                // Any exception lands here, including the one EnsureSuccessStatusCode throws for a
                // non-success status.
                activity.IsVisible = false;
                await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");

            }
        }
    }
}
