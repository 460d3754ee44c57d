/*
 * Shows a list of employees fetched from a web service, and lets the user filter it by app-access
 * status and by name. The constructor fills the status picker first and then starts the
 * asynchronous fetch. When the fetch completes, it stores the employees in a field, sets a loaded
 * flag and rebinds the list. The picker and search handlers call the same rebind method, which
 * rebuilds the shown list from the stored employees. Tapping an employee swaps the application's
 * main page to a control panel that shows that employee's details.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Net.Http;

using Xamarin.Forms;

using ixvitor.Models;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Timers;

using ZXing.Net.Mobile.Forms;

namespace ixvitor.Views.CP
{
    public partial class EmployeeUpdate : ContentPage
    {
        /// <summary>
        /// Stays false until the fetch succeeds, so filter events raised earlier bind an empty list
        /// rather than unloaded data.
        /// </summary>
        bool msrun = false;
        List<Status> mystatus = new List<Status> { };
        ObservableCollection<Employee> curr_Employee = new ObservableCollection<Employee>();
        List<Employee> curr_EmployeeF = new List<Employee> { };
        public EmployeeUpdate()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            msrun = false;
            // Runs before GetData because DataBindShow reads PickerStatus.SelectedItem, and that
            // picker must already have its items.
            GetDataStatus();
            GetData();
        }
        /// <summary>
        /// This is async void, so the constructor does not wait for it and callers cannot catch its
        /// exceptions.
        /// </summary>
        async void GetData()
        {
            try
            {
                activity.IsVisible = true;
                var client = new HttpClient();
                var uriA = "http://staffservice.example/WebService.asmx/EmpList?CallerPassword=" +
                       MainPage.clinetAppInfo.CallerPassword + "";
                var response = await client.GetAsync(uriA);
                // A non-success status throws here and lands in the catch block, which hides the
                // spinner and shows an alert.
                response.EnsureSuccessStatusCode();
                if (response.IsSuccessStatusCode)
                {
                    activity.IsVisible = false;
                    var content = await response.Content.ReadAsStringAsync();
                    curr_Employee = JsonConvert.DeserializeObject<ObservableCollection<Employee>>(content);
                    msrun = true;
                    DataBindShow();
                }
            }
            catch
            {
                activity.IsVisible = false;
                await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
            }
        }
        /// <summary>
        /// Filters in two steps, first by status and then by name. For example, with status id 1
        /// and search text "Al", it shows employees whose AppAccess is "Yes" and whose Emp_Name
        /// contains "Al", with case counted.
        /// </summary>
        private void DataBindShow()
        {
            ObservableCollection<Employee> PickerStatusF = new ObservableCollection<Employee>();
            ObservableCollection<Employee> item = new ObservableCollection<Employee>();

            // Before loading finishes, PickerStatusF is still its new empty collection, so the
            // list shows nothing.
            if (msrun)
            {
                Status st = (Status)PickerStatus.SelectedItem;
                if (st != null)
                {
                    switch (st.id)
                    {
                        case 0:
                            PickerStatusF = new ObservableCollection<Employee>(curr_Employee.Where(c => c.AppAccess == "No"));
                            break;
                        case 1:
                            PickerStatusF = new ObservableCollection<Employee>(curr_Employee.Where(c => c.AppAccess == "Yes"));
                            break;

                        default:
                            // For any id other than 0 or 1, such as 2, the filter is skipped and
                            // the stored collection is bound as it is.
                            PickerStatusF = curr_Employee;
                            break;
                    }
                }
                else { PickerStatusF = curr_Employee; }
                if (!string.IsNullOrWhiteSpace(msearsh.Text))
                {
                    item = new ObservableCollection<Employee>(PickerStatusF.Where(c => c.Emp_Name.Contains(msearsh.Text)));
                }
                else { item = PickerStatusF; }
                EmpList.ItemsSource = item;

            }
            else
            {
                item = PickerStatusF;
                EmpList.ItemsSource = item;
            }


        }
        /// <summary>
        /// Ids 0, 1 and 2 match the switch cases in DataBindShow.
        /// </summary>
        void GetDataStatus()
        {
            mystatus = new List<Status> { };
            Status ST = new Status();
            ST.Description = "لا";
            ST.id = 0;
            mystatus.Add(ST);

            ST = new Status();
            ST.Description = "نعم";
            ST.id = 1;
            mystatus.Add(ST);


            ST = new Status();
            ST.Description = "الجميع";
            ST.id = 2;
            mystatus.Add(ST);
            // Setting the ItemsSource can raise SelectedIndexChanged while msrun is false, which
            // binds an empty list.
            PickerStatus.ItemsSource = mystatus;

            PickerStatus.SelectedItem = mystatus[0].Description;
            PickerStatus.SelectedIndex = mystatus[0].id;
        }

        private void PickerContracts_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void msearsh_TextChanged(object sender, TextChangedEventArgs e)
        {
            DataBindShow();
        }

        /// <summary>
        /// Any exception while building the new main page is swallowed, so a failed tap does
        /// nothing.
        /// </summary>
        private void EmpList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var c = (Employee)e.Item;
                Xamarin.Forms.Application.Current.MainPage = new MyControlPanel(MyControlPanel.Current_employee)
                {
                    Detail = new NavigationPage(new EmployeeDetails(c))
                };


            }
            catch
            {
            }
        }

        private void PickerStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that case skips the rebind.
            if (PickerStatus.SelectedIndex >= 0)
            {
                DataBindShow();
            }
        }
    }
}
