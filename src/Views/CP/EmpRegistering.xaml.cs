/*
 * Collects a new employee's details from the page's entry fields, checks them, and sends them in
 * the query string of a GET request to a web service. The reply is read as a JSON list, and its
 * first item decides the outcome: an ID of zero shows a confirmation and replaces the app's main
 * page with a control panel on the barcode page, and any other result shows the returned message.
 */
using System;
using ixvitor.Models;
using System.Collections.Generic;

using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpRegistering : ContentPage
    {
        public EmpRegistering()
        {
            InitializeComponent();
        }

        #region Event handler
        [Obsolete]
        async void ButtonSave_Clicked(object sender, EventArgs e)
        {
            // Default result with ID -1 is kept if the service returns an empty list, so that case
            // ends in the error alert.
            WebResalt webResalt = new WebResalt { ID = -1, Mesage = "لا يوجد اتصال بالانتدنت حاول مرة اخري  ." };

            // Failed checks return silently with no alert; a null entry also fails here, since
            // null never equals 12.
            if (EmpCivilId.Text?.Length != 12)
            {
                return;
            }
            if (string.IsNullOrEmpty(EmpName.Text))
            {
                return;
            }
            if (string.IsNullOrEmpty(EmpNationality.Text))
            {
                return;
            }
            if (string.IsNullOrEmpty(EmpJob.Text))
            {
                return;
            }
            // The phone must be exactly 8 characters.
            if (Empphone.Text?.Length != 8)
            {
                return;
            }
            try
            {
                // Each value is escaped so spaces, ampersands or Arabic text cannot break the
                // query, and a null CallerPassword is sent as an empty value.
                string url = "http://api.example/WebService.asmx/EmpNew?CallerPassword=" + Uri.EscapeDataString(MainPage.clinetAppInfo.CallerPassword ?? string.Empty);
                url += "&id=" + Uri.EscapeDataString(EmpCivilId.Text);
                url += "&name=" + Uri.EscapeDataString(EmpName.Text);
                url += "&nationality=" + Uri.EscapeDataString(EmpNationality.Text);
                url += "&phone=" + Uri.EscapeDataString(Empphone.Text);
                url += "&job=" + Uri.EscapeDataString(EmpJob.Text);
               
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(url);
                // A non-success status throws into the catch below, so the following check is true
                // whenever it is reached.
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // A body that fails to parse also throws and ends in the connection alert.
                    var resalt = Newtonsoft.Json.JsonConvert.DeserializeObject<List<WebResalt>>(content);
                    if (resalt.Count > 0)
                    {
                        webResalt = resalt[0];
                    }
                }
            }
            catch
            {
                await DisplayAlert("تنبيه !", "لا يوجد اتصال بالانتدنت حاول مرة اخري  .", "تم");
                return;
            }
            if (webResalt.ID == 0)
            {
                await DisplayAlert("تم اضافة العامل  ", "الاتصال مع المسئول للتفعيل", "OK");
                // Replacing the root page, rather than pushing a new one, leaves no back
                // navigation to this form.
                App.Current.MainPage = new MyControlPanel(MyControlPanel.Current_employee)
                {
                    Detail = new NavigationPage(new formanBarcode()) { },
                };

            }
            else
            {
                await DisplayAlert("خطا ", webResalt.Mesage, "OK");
            }
        }
        #endregion


    }
}
