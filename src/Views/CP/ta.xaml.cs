/*
 * Fetches the employee's attendance records from a web service and shows them in a list each time
 * the page appears, with an activity indicator during the request and an alert on any failure. The
 * request URL depends on the control-panel employee's user group, while the employee code always
 * comes from the main page's employee.
 */
using ixvitor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace ixvitor.Views.CP
{
    public partial class ta : ContentPage
    {
        //عرض قائمة الحضور والغياب
        ObservableCollection<Attendance_Details> taData = new ObservableCollection<Attendance_Details>();
        public ta()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();           
            // Runs on every appearance, so returning to the page reloads the list; the call is not
            // awaited.
            GetData();                        
        }
        private async void GetData()
        {
            try
            {
                activity.IsVisible = true;
                string url;
                // Group "S" sends User=Supper; any other group, including null, sends User=No.
                if (MyControlPanel.Current_employee.User_Group == "S")
                {
                    url = "http://hr-portal.example/WebService.asmx/Attendance_Details?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;
                    url = url + "&User=Supper";

                    url = url + "&Emp_Code=" + MainPage.appEmployee.Emp_Code.ToString();
                }
                else
                {
                    url = "http://hr-portal.example/WebService.asmx/Attendance_Details?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;
                   url = url + "&User=No";
                    url = url + "&Emp_Code=" + MainPage.appEmployee.Emp_Code.ToString();
                }

                var client = new HttpClient();
                var response = await client.GetAsync(url);
                // A non-success status throws here and lands in the catch, so it shows the same
                // no-connection alert as a network failure.
                response.EnsureSuccessStatusCode();
                //If everithing ok
                if (response.IsSuccessStatusCode)
                {
                    activity.IsVisible = false;
                    // The collection is replaced rather than updated, so the list is given the new
                    // instance below.
                    taData = JsonConvert.DeserializeObject<ObservableCollection<Attendance_Details>>(await response.Content.ReadAsStringAsync());

                    talist.ItemsSource = taData;

                }

            }
            catch
            {
                //no connection
                activity.IsVisible = false;
                await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
            }
        }
        
    }
}
