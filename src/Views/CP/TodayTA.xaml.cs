/*
 * Loads today's attendance records from a web service and shows them in a list that can be
 * narrowed by contract and then by foreman, each chosen from a picker whose options are also
 * fetched from the service. The constructor starts three async loads without awaiting them, so
 * they can finish in any order, and each one toggles the shared activity indicator. DataBindShow
 * is the single filtering step; it reads the downloaded records in curr_ta and is run whenever
 * attendance or foremen arrive. Picker changes only refilter once attendance has rows. Any failed
 * request ends in the same no-connection alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using ixvitor.Models;

namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TodayTA : ContentPage
    {
        /// <summary>
        /// Contracts as returned by the service; mycontracts is the copy bound to the picker, with
        /// an extra leading entry whose Contract_ID is 0.
        /// </summary>
        private List<Contracts> contracts = new List<Contracts>();
        private List<Contracts> mycontracts = new List<Contracts>();
        /// <summary>
        /// Foremen as returned by the service; myemployees is the copy bound to the foreman picker,
        /// with a leading Emp_Code 0 entry for users in group S.
        /// </summary>
        private List<Employee> employees = new List<Employee>();
        private List<Employee> myemployees = new List<Employee>();

        /// <summary>
        /// First filter stage (by contract) feeding show_taEmps, the second stage (by foreman) that
        /// becomes the list's items.
        /// </summary>
        private ObservableCollection<Attendance_Details> show_tas = new ObservableCollection<Attendance_Details>();
        private ObservableCollection<Attendance_Details> show_taEmps = new ObservableCollection<Attendance_Details>();
        private ObservableCollection<Attendance_Details> show_InvitesList = new ObservableCollection<Attendance_Details>();
        private ObservableCollection<Employee> show_Employee = new ObservableCollection<Employee>();

        /// <summary>
        /// Latest download of today's attendance; the picker handlers skip refiltering while it is
        /// empty.
        /// </summary>
        private ObservableCollection<Attendance_Details> curr_ta = new ObservableCollection<Attendance_Details>();
        private List<Attendance_Details> curr_taF = new List<Attendance_Details>();

        public TodayTA()
        {
            InitializeComponent();

            // These run concurrently, so GetFormanData may read the contract picker before
            // GetContractsData has filled it.
            GetContractsData();
            GetFormanData();
            GetData();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        
        }

        private async void GetData()
        {
            try {
                activity.IsVisible = true;

                string SiteWeburl = "http://attendance-api.example/WebService.asmx/Attendance_Today?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;            
                var httpClient = new HttpClient();

                HttpResponseMessage response = await httpClient.GetAsync(SiteWeburl);
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    activity.IsVisible = false;
                    // Replaces the whole record set, then filters it against whatever the pickers
                    // currently hold.
                    curr_ta = JsonConvert.DeserializeObject<ObservableCollection<Attendance_Details>>(await response.Content.ReadAsStringAsync());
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
        /// Filters in two stages: by selected contract, then by selected foreman. An ID of 0, a
        /// null item or no selection leaves a stage unfiltered and passes the same collection
        /// instance on rather than a copy. Example: contract 5 and foreman 12 keep only rows with
        /// Contract_ID 5 and Forman 12. When curr_ta is empty, the list is bound to show_taEmps as
        /// it already stands.
        /// </summary>
        private void DataBindShow()
        {
            if (curr_ta.Count != 0)
            {
                var currContracts = (Contracts)PickerContracts.SelectedItem;
                if (PickerContracts.SelectedIndex != -1 )
                {
                    if (currContracts != null)
                    {
                        if (currContracts.Contract_ID != 0)
                        {
                            show_tas = new ObservableCollection<Attendance_Details>(from c in curr_ta where c.Contract_ID == currContracts.Contract_ID select c);
                        }
                        else
                        {
                            show_tas = curr_ta;
                        }
                    }
                    else
                    {
                        show_tas = curr_ta;
                    }
                }
                else
                {

                        show_tas = curr_ta;

                }

                var currEmployee = (Employee)forman.SelectedItem;
                if (forman.SelectedIndex != -1 )
                {
                    if (currEmployee != null)
                    {
                        // Only positive codes filter, so the leading entry with code 0 shows all
                        // foremen's rows.
                        if (currEmployee.Emp_Code > 0)
                        {
                            show_taEmps = new ObservableCollection<Attendance_Details>(from c in show_tas where c.Forman == currEmployee.Emp_Code select c);
                        }
                        else
                        {
                            show_taEmps = show_tas;
                        }
                    }
                    else
                    {
                        show_taEmps = show_tas;
                    }
                }
                else
                {

                        show_taEmps = show_tas;

                }
            }

            talist.ItemsSource = show_taEmps;
        }

        private async void GetContractsData()
        {
            try {
                activity.IsVisible = true;
                string SiteWeburl = "";
                // Users in group S get every contract; anyone else gets only the contracts tied to
                // their own employee code.
                if (MyControlPanel.Current_employee.User_Group == "S")
                {
                    SiteWeburl = "http://attendance-api.example/WebService.asmx/Get_Contracts?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword;
                }
                else
                {
                    SiteWeburl = "http://attendance-api.example/WebService.asmx/Get_Formn_Contracts?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword + "&forman=" + MyControlPanel.Current_employee.Emp_Code.ToString();

                }
            
                var httpClient = new HttpClient();

                HttpResponseMessage response = await httpClient.GetAsync(SiteWeburl);
                response.EnsureSuccessStatusCode();
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    contracts = JsonConvert.DeserializeObject<List<Contracts>>(content);
                    // Builds the leading entry with ID 0, which DataBindShow treats as no contract
                    // filter.
                    Contracts s = new Contracts();
                    s.Contract_ID = 0;
                    s.Contract_Description = "الكل";
                    mycontracts.Add(s);
                    foreach (Contracts c in contracts)
                    {
                        // Each item is copied into a new object carrying only the ID and
                        // description.
                        s = new Contracts();
                        s.Contract_ID = c.Contract_ID;
                        s.Contract_Description = c.Contract_Description;
                        mycontracts.Add(s);

                    }
                    PickerContracts.ItemsSource = mycontracts;
                    PickerContracts.SelectedItem = mycontracts[0].Contract_Description;
                    // The first entry's ID is 0, so this selects index 0. The change can raise
                    // PickerContracts_SelectedIndexChanged.
                    PickerContracts.SelectedIndex = mycontracts[0].Contract_ID;
                }
            }
            catch
            {
                await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
            }
            activity.IsVisible = false;



        }
        /// <summary>
        /// Rebuilds the foreman choices. Group S users get the foremen of the selected contract, or
        /// ContractId=0 when nothing is selected yet. Other users get only themselves, with the
        /// picker locked. Afterwards the first entry is selected and the list is refiltered.
        /// </summary>
        private async void GetFormanData()
        {
            myemployees = new List<Employee>();
            try {
                activity.IsVisible = true;

                if (MyControlPanel.Current_employee.User_Group == "S")
                {
                    var current_Contract = (Contracts)PickerContracts.SelectedItem;
                    string SiteWeburl;
                    if(current_Contract != null)
                    {
                        SiteWeburl = "http://attendance-api.example/WebService.asmx/Get_Formans?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword+ "&ContractId=" + current_Contract.Contract_ID.ToString();
                    }
                    else
                    {
                        SiteWeburl = "http://attendance-api.example/WebService.asmx/Get_Formans?CallerPassword=" + MainPage.clinetAppInfo.CallerPassword + "&ContractId=0";
                     
                    }  
                    var httpClient = new HttpClient();

                    HttpResponseMessage response = await httpClient.GetAsync(SiteWeburl);
                    if (response.IsSuccessStatusCode)
                    {

                        string content = await response.Content.ReadAsStringAsync();
                        employees = JsonConvert.DeserializeObject<List<Employee>>(content);
                        Employee s = new Employee();
                        // Recreated here because the method can run again on each contract change.
                        myemployees = new List<Employee>();
                        s.Emp_Code = 0;
                        s.Emp_Name = "الكل";
                        myemployees.Add(s);
                        foreach (Employee c in employees)
                        {
                            s = new Employee();
                            s.Emp_Code = c.Emp_Code;
                            s.Emp_Name = c.Emp_Name;
                            // Entries without a name are left out of the picker.
                            if(c.Emp_Name != null)
                            {
                                myemployees.Add(s);
                            }
                        }
                        // The picker is enabled only when at least one real foreman follows the
                        // leading code 0 entry.
                        if (myemployees.Count > 1)
                        {
                            forman.IsEnabled = true;
                        }
                        else
                        {
                            forman.IsEnabled = false;
                        }


                    }
               }
               else
               {
                    // Only the signed-in employee is offered. Their code is used as the foreman
                    // filter, so they see just their own rows.
                    Employee s = new Employee();
                    s.Emp_Code =  MainPage.appEmployee.Emp_Code;
                    s.Emp_Name = MainPage.appEmployee.Emp_Name;
                    myemployees.Add(s);
                    forman.IsEnabled = false;

               }

               forman.ItemsSource = myemployees;
               forman.SelectedItem = myemployees[0].Emp_Name;
               forman.SelectedIndex = myemployees[0].Emp_Code;
               DataBindShow();

            }
            catch
            {
                await DisplayAlert("تنبيه !", "لا يوجد اتصال .", "تم");
            }
            activity.IsVisible = false;



        }

        /// <summary>
        /// Reloads foremen for the new contract, which refilters again when its request completes.
        /// The immediate DataBindShow applies the new contract with the current foreman selection
        /// in the meantime.
        /// </summary>
        private void PickerContracts_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (curr_ta.Count > 0)
            {
                GetFormanData();
                DataBindShow();
            }
        }

        private void forman_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped until attendance has loaded, since GetData binds the list itself once it
            // arrives.
            if (curr_ta.Count > 0)
            {
                DataBindShow();
            }

        }
    }
}
