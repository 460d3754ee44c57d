/*
 * Handles sign-in. Each time the page appears it reads employees stored in the local database,
 * fills the code and password boxes from the first one and logs in on its own; otherwise the user
 * starts Login through OnLogon. Login checks both boxes, sends them with device details as query
 * parameters to a remote logon service, and parses the JSON reply as a list of employees. If the
 * first entry has Can_Log equal to "Y", it is kept in the static appEmployee and written to the
 * local store, and the app's root page is replaced by a control panel whose detail page depends on
 * User_Group.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Collections.Generic;
using ixvitor.Models;
using System.Timers;
using Xamarin.Essentials;
using Plugin.DeviceInfo;
using ixvitor.Services;
using ixvitor.Views.CP;

namespace ixvitor.Views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Static, so every instance shares it; its CallerPassword is the first query parameter of
        /// every logon request.
        /// </summary>
        public static ClinetAppInfo clinetAppInfo = new ClinetAppInfo();
        /// <summary>
        /// Set from the first entry of each non-empty logon reply before Can_Log is checked, then
        /// passed to the control panel.
        /// </summary>
        public static Employee appEmployee;

        public MainPage()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetLocalUser();
        }


        /// <summary>
        /// Runs on every appearance. With no stored employee it returns and leaves the boxes for
        /// manual entry; with several, only the first record is used.
        /// </summary>
        private async void GetLocalUser()
        {
            List<Employee> mEmployee = await App.DBemac.GetsCurrentEmployee();
            if (mEmployee.Count.Equals(0))
                return;
            txtUser_Code.Text = mEmployee[0].Emp_Code.ToString();
            txtUser_Password.Text = mEmployee[0].Password;
            this.Login();
        }

        async void Login()
        {
            // The indicator is shown and the button disabled up front, so each early return and
            // each catch below restores both.
            activity.IsVisible = true;
            mLogon.IsEnabled = false;


            if(string.IsNullOrEmpty(txtUser_Code.Text))
            {
                activity.IsVisible = false;
                mLogon.IsEnabled = true;
                await DisplayAlert("تنبيه !", " حدد رمز المستخدم .", "تم");
                return;
            }

            if (string.IsNullOrEmpty(txtUser_Password.Text))
            {
                activity.IsVisible = false;
                mLogon.IsEnabled = true;
                await DisplayAlert("تنبيه !", " حدد رمز الدخول .", "تم");
                return;
            }


            var client = new HttpClient();

            try
            {
             
                // Only the two user-entered values go through Uri.EscapeDataString; the caller
                // password and device values are appended as they are.
                var uri = "http://attendance-service.example/WebService.asmx/logon?CallerPassword=" + clinetAppInfo.CallerPassword;

                uri = uri + "&Emp_Code=" + Uri.EscapeDataString(txtUser_Code.Text);
                uri = uri + "&Password=" + Uri.EscapeDataString(txtUser_Password.Text);
                uri = uri + "&Device_ID=" + CrossDeviceInfo.Current.Id;
                uri = uri + "&Model=" + DeviceInfo.Model;
                uri = uri + "&Device_Platform=" + DeviceInfo.Platform.ToString();
                uri = uri + "&Manufacturer=" + DeviceInfo.Manufacturer;
                uri = uri + "&deviceName=" + DeviceInfo.Name;
                uri = uri + "&version=" + DeviceInfo.VersionString;
                uri = uri + "&idiom=" + DeviceInfo.Idiom.ToString();
                uri = uri + "&deviceType=" + DeviceInfo.DeviceType.ToString();

                var response = await client.GetAsync(uri);
                // A non-success status throws HttpRequestException here, which the first catch
                // reports as a missing connection.
                response.EnsureSuccessStatusCode();
                
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    var results = JsonConvert.DeserializeObject<List<Employee>>(result);
                    // An empty list counts as wrong credentials and is handled in the else branch.
                    if (results.Count > 0)
                    {
                        appEmployee = results[0];
                        // Any value other than "Y", null included, stops the login and shows the
                        // Log_Reson text sent back by the server.
                        if (appEmployee.Can_Log != "Y")
                        {
                            mLogon.IsEnabled = true;
                            activity.IsVisible = false;
                            await DisplayAlert("تنبيه !", appEmployee.Log_Reson, "OK");
                            return;
                        }
                        await App.DBemac.GetsCurrentEmployee();
                        // The delete runs before the save. GetLocalUser reads stored employees
                        // through GetsCurrentEmployee on the next appearance.
                        await App.DBemac.DeleteLoginAsync( appEmployee);
                        await App.DBemac.SaveLoginAsync(appEmployee);
                        // "No" opens ta as the detail page, while "Yes" and "S" both open TodayTA;
                        // any other value leaves the current page in place.
                        switch (appEmployee.User_Group)
                        {
                            case "No":
                                Application.Current.MainPage = new MyControlPanel(appEmployee)
                                {
                                    Detail = new NavigationPage(new ta())
                                };
                                break;
                            case "Yes":
                                Application.Current.MainPage = new MyControlPanel(appEmployee)
                                {
                                    Detail = new NavigationPage(new TodayTA())
                                };
                                break;
                            case "S":
                                Application.Current.MainPage = new MyControlPanel(appEmployee)
                                {
                                    Detail = new NavigationPage(new TodayTA())
                                };
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        mLogon.IsEnabled = true;
                        activity.IsVisible = false;
                        // Built from the typed values only so it can be passed to
                        // DeleteLoginAsync. A non-numeric code such as "A12" makes Convert.ToInt32
                        // throw, and the general catch then shows the same invalid-data alert.
                        Employee ch = new Employee();
                        ch.Emp_Code = Convert.ToInt32(txtUser_Code.Text);
                        ch.Password = txtUser_Password.Text;
                        await App.DBemac.DeleteLoginAsync(ch);
                        await DisplayAlert("تنبيه !", "البيانات المدخلة غير صحيحه  .", "تم");
                    }
                }

             }
            catch (HttpRequestException)
            {
                mLogon.IsEnabled = true;
                activity.IsVisible = false;
                await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
            }
            catch (Exception)
            {
                // Catches other failures, for example malformed JSON, or a reply of null that
                // makes results.Count throw.
                mLogon.IsEnabled = true;
                activity.IsVisible = false;
                await DisplayAlert("تنبيه !", "البيانات المدخلة غير صحيحه  .", "تم");
            }


        }

        /// <summary>
        /// Event handler that runs the same Login used by the automatic sign-in.
        /// </summary>
        void OnLogon(object sender, EventArgs e)
        {
            this.Login();
        }


    }
}
