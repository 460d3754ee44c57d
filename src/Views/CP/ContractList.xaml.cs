/*
 * Loads contracts from a web service into talist when the page is created, and opens a tapped
 * contract for editing. OnTap relies on the list holding the deserialized Contracts items.
 */
using ixvitor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractList : ContentPage
    {
        ObservableCollection<Contracts> taData = new ObservableCollection<Contracts>();

        public ContractList()
        {
            InitializeComponent();

            // Not awaited, so the page appears before data arrives; GetData catches its own
            // errors.
            GetData();
        }

        private async void GetData()
        {
            try
            {

                activity.IsVisible = true;
                var uri = new Uri("http://service.example/WebService.asmx/Get_Contracts?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword);
                var httpClient = new HttpClient();
                var results = await httpClient.GetAsync(uri);
                // A non-success status throws here and lands in the catch, which hides the spinner
                // and shows an alert.
                results.EnsureSuccessStatusCode();
                if (results.IsSuccessStatusCode)
                {
                    activity.IsVisible = false;
                    var json = await results.Content.ReadAsStringAsync();

                    taData = JsonConvert.DeserializeObject<ObservableCollection<Contracts>>(json);
                    // The collection is replaced rather than refilled, so ItemsSource must be
                    // reassigned to show the new items.
                    talist.ItemsSource = taData;

                }
            }


            catch (Exception)
            {
                activity.IsVisible = false;
            await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
            }


        }



        [Obsolete]
        private void OnTap(object sender, ItemTappedEventArgs e)
        {


            var menudata = (Contracts)e.Item;
            // Replaces the app's main page outright, discarding the current navigation stack.
            App.Current.MainPage = new MyControlPanel(MyControlPanel.Current_employee)
            {

                Detail = new NavigationPage(new ContractUpdateLocation(menudata))
            };



        }
    }
}
