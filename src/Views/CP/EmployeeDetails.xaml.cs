/*
 * Shows one employee for editing and sends the changes back to a web service. The constructor
 * stores the passed Employee, fills the two-entry status picker synchronously, then starts GetJobs
 * without awaiting it. OnAppearing copies the employee's fields into the controls, possibly before
 * the job list has arrived, so GetJobs selects the employee's job again once curr_Jobs is loaded.
 * Button_Clicked builds a query string from the picker selections and the entry texts, calls the
 * EmpActivate endpoint, and on a zero result ID replaces the main page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using ixvitor.Models;

namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeDetails : ContentPage
    {
        /// <summary>
        /// Starts empty so DataBindShow's Find works before GetJobs fills it; Find then returns
        /// null and the job picker stays unselected.
        /// </summary>
        List<Jobs> curr_Jobs = new List<Jobs>();
        Employee curr_Employee = new Employee();
        List<Status> mystatus = new List<Status>();

        public EmployeeDetails(Employee thisEmployee)
        {
            InitializeComponent();

            curr_Employee = thisEmployee;
            // Must run before DataBindShow, which selects by index into the ItemsSource set here.
            GetDataStatus();
            // Not awaited: the constructor returns while the request is still running.
            GetJobs();
            }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            DataBindShow();
        }
        async void GetJobs()
        {
            try
            {
                activity.IsVisible = true;
                var uri = "http://api.example/WebService.asmx/Jobs?" +

                    "CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;

                var httpClient = new HttpClient();

                HttpResponseMessage response = await httpClient.GetAsync(uri);
                // A non-success status throws here, so control goes to the catch and the alert is
                // shown instead of the list.
                response.EnsureSuccessStatusCode();
                if (response.IsSuccessStatusCode)
                {
                    // Read the response as a string.  
                    var ress = await response.Content.ReadAsStringAsync();

                    curr_Jobs = JsonConvert.DeserializeObject<List<ixvitor.Models.Jobs>>(ress);


                    PickerJob.ItemsSource = curr_Jobs;
                    PickerJob.SelectedItem = curr_Jobs[0].Description;
                    PickerJob.SelectedIndex = curr_Jobs[0].Job_Code;
                    // Overrides the two selections above with the Jobs object whose Job_Code
                    // matches the employee, or null if none matches.
                    PickerJob.SelectedItem = curr_Jobs.Find(j => j.Job_Code == curr_Employee.Job_Code);
                }
            }
            catch
            {
                await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
            }
            activity.IsVisible = false;
        }

        void DataBindShow()
        {
            Emp_Name.Text = curr_Employee.Emp_Name;
            remark.Text = curr_Employee.remark;
            // Selects nothing until curr_Jobs has been loaded; GetJobs repeats this selection
            // afterwards.
            PickerJob.SelectedItem = curr_Jobs.Find(j => j.Job_Code == curr_Employee.Job_Code);
            PickerJob.Title = curr_Employee.JobDescription;
            // Only the exact string "Yes" maps to index 1; any other value, including null,
            // selects index 0.
            if (curr_Employee.AppAccess == "Yes")
            {
                PickerStatus.SelectedItem = "نعم";
                PickerStatus.SelectedIndex = 1;
            }
            else
            {
                PickerStatus.SelectedItem = "لا";
                PickerStatus.SelectedIndex = 0;
            }
            Day_Salary.Text = curr_Employee.Day_Salary;
            Password.Text = curr_Employee.Password;
        }
        void GetDataStatus()
        {


            // Index in this list equals id, so SelectedIndex can be set from the id and
            // Button_Clicked can read id back.
            mystatus = new List<Status>();
            Status mystat = new Status();
            mystat.Description = "لا";
            mystat.id = 0;
            mystatus.Add(mystat);
            mystat = new Status();
            mystat.Description = "نعم";
            mystat.id = 1;
            mystatus.Add(mystat);
            

            PickerStatus.ItemsSource = mystatus;
            PickerStatus.SelectedItem = mystatus[0].Description;
            PickerStatus.SelectedIndex = mystatus[0].id;
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                activity.IsVisible = true;
                var uri = "http://api.example/WebService.asmx/EmpActivate?" +
                                  "CallerPassword=" + MainPage.clinetAppInfo.CallerPassword +
                                  "&empCode=" + curr_Employee.Emp_Code;
                // When no job is selected, the employee's existing Job_Code is sent so the request
                // always carries a job.
                var jb = (Jobs)PickerJob.SelectedItem;
                if (jb != null)
                {
                    uri += "&Job=" + jb.Job_Code;
                }
                else
                {
                    uri += "&Job=" + curr_Employee.Job_Code;
                }
                // The status with id 1 is the one DataBindShow selects for AppAccess "Yes", so it
                // is sent as Active=Yes.
                if (((Status)PickerStatus.SelectedItem).id == 1)
                {
                    uri += "&Active=Yes" ;
                }
                else
                {
                    uri += "&Active=No";
                }
                // Null entry text becomes an empty value, and escaping keeps characters such as &
                // or = from splitting the query string.
                uri += "&Password=" + Uri.EscapeDataString(Password.Text ?? string.Empty) +
                                  "&salary=" + Uri.EscapeDataString(Day_Salary.Text ?? string.Empty);

                var httpClient = new HttpClient();

                HttpResponseMessage response = await httpClient.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                activity.IsVisible = false;
                if (response.IsSuccessStatusCode)
                {
                    // Read the response as a string.  
                    var ress = await response.Content.ReadAsStringAsync();
                    var webin = JsonConvert.DeserializeObject<List<WebResalt>>(ress);

                    // The first result's ID decides the outcome: 0 means saved, and any other
                    // value shows the alert text used for connection failures.
                    if (webin[0].ID == 0)
                    {
                        await DisplayAlert("حفظ البيانات !", "تم حفظ البيانات .", "تم");
                        // Replacing MainPage discards this page and opens the control panel with
                        // EmployeeUpdate as its detail.
                        Application.Current.MainPage = new MyControlPanel(MyControlPanel.Current_employee) {  Detail = new NavigationPage(new EmployeeUpdate()) };
                    }
                    else
                    {
                        await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
                    }

                }
            }
            catch
            {
                activity.IsVisible = false;
                await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
            }
        }
    }
}
