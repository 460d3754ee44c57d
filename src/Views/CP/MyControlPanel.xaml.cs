/*
 * Shows a flyout control panel for a logged-in employee, with a menu that depends on the
 * employee's role, and swaps the detail area as items are chosen. The constructor stores the
 * employee in a static field, fills the header labels and calls Menu. Menu picks the item list
 * from User_Group and wires each selection to NavigateFromMenu. NavigateFromMenu maps an item ID
 * to one of three outcomes: a fresh page, a logout that deletes the stored login and resets the
 * app root, or quitting the app.
 */
using ixvitor.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyControlPanel : FlyoutPage
    {
        List<HomeMenuItem> menuItems;
        /// <summary>
        /// Static, so constructing another panel replaces the employee that every reader of this
        /// field sees.
        /// </summary>
        internal static Employee Current_employee;
        MainPage RootPage => Application.Current.MainPage as MainPage;
        /// <summary>
        /// Holds pages keyed by menu ID. Each selection of IDs 1 to 7 discards the stored page and
        /// stores a new one, so a page's state does not survive being chosen again.
        /// </summary>
        Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();
        public MyControlPanel(Employee employee)
        {
            Current_employee = employee;
            // Must run before the header labels and ListViewMenu are used, since these are created
            // from the XAML. The employee is set first because Menu reads its User_Group.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            C_UserName.Text = Current_employee.Emp_Name;
            C_UserJob.Text = Current_employee.JobDescription;
            Menu();
        }
       
        /// <summary>
        /// Example: choosing ID 4 stores a new TodayTA inside a NavigationPage under key 4, makes
        /// it the Detail and closes the flyout.
        /// </summary>
        public async Task NavigateFromMenu(int id)
        {
            switch (id)
            {
                case 1:
                    {
                        if (MenuPages.ContainsKey(id))
                            MenuPages.Remove(id);
                        MenuPages.Add(id, new NavigationPage(new formanBarcode()));

                        break;
                    }
                case 2:
                    {
                        if (MenuPages.ContainsKey(id))
                            MenuPages.Remove(id);
                        MenuPages.Add(id, new NavigationPage(new empta()));

                        break;
                    }
                case 3:
                    {

                        if (MenuPages.ContainsKey(id))
                            MenuPages.Remove(id);
                        MenuPages.Add(id, new NavigationPage(new EmpRegistering()));

                        break;
                    }
                case 4:
                    {

                        if (MenuPages.ContainsKey(id))
                            MenuPages.Remove(id);
                        MenuPages.Add(id, new NavigationPage(new TodayTA()));

                        break;
                    }
                case 5:
                    {

                        if (MenuPages.ContainsKey(id))
                            MenuPages.Remove(id);
                        MenuPages.Add(id, new NavigationPage(new ta()));

                        break;
                    }
                case 6:
                    {

                        if (MenuPages.ContainsKey(id))
                            MenuPages.Remove(id);
                        MenuPages.Add(id, new NavigationPage(new EmployeeUpdate()));

                        break;
                    }
                case 7:
                    {

                        if (MenuPages.ContainsKey(id))
                            MenuPages.Remove(id);
                        MenuPages.Add(id, new NavigationPage(new ContractList()));

                        break;
                    }
                case 8:
                    {
                        // Drops any cached page but builds none; the logout itself runs after the
                        // switch.
                        if (MenuPages.ContainsKey(id))
                            MenuPages.Remove(id);

                        break;
                    }
                case 9:
                    {
                        // Returns at once so the Detail lookup below is skipped.
                        Application.Current.Quit();

                        return;
                    }

            }

            if (id == 8)
            {
                // Awaited, so the stored login for this employee is deleted before the app root is
                // replaced.
                await App.DBemac.DeleteLoginAsync(Current_employee);
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                // Ids 1 to 7 always add a page just above, so this lookup finds one.
                var newPage = MenuPages[id];

                if (newPage != null)
                {
                    Detail = newPage;
                    // On Android the flyout closes only after a 100 ms pause following the Detail
                    // swap.
                    if (Device.RuntimePlatform == Device.Android)
                        await Task.Delay(100);

                    IsPresented = false;
                }
            }
        }

        private void Menu()
        {
            // The group string selects the menu: "No" gets IDs 2, 5, 8 and 9; "Yes" gets 1, 3, 4,
            // 5, 8 and 9; "S" gets 4 to 9. "No" and "Yes" share the first title but open different
            // pages (empta versus formanBarcode).
            switch (Current_employee.User_Group)
            {
                case "No":
                    {
                        menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem { ID = 2, Title="التحضير", Image="tain.png" },
                new HomeMenuItem { ID = 5, Title="اليوميات", Image="talist.png" },
                new HomeMenuItem { ID = 8, Title="الخروج من المستخدم", Image="tain.png" },
                new HomeMenuItem { ID = 9, Title="انهاء التطبيق", Image="end.png" },

            };
                        break;
                    }
                case "Yes":
                    {
                        menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem { ID = 1, Title="التحضير", Image="tain.png"},
                new HomeMenuItem { ID = 3, Title="اضافة عامل", Image="User.png" },
                new HomeMenuItem { ID = 4, Title="تحضير اليوم", Image="talist.png"},
                new HomeMenuItem { ID = 5, Title="اليوميات", Image="talist.png"},
                 new HomeMenuItem { ID = 8, Title="الخروج من المستخدم", Image="logout.png"},
                new HomeMenuItem { ID = 9, Title="انهاء التطبيق", Image="end.png" },

            };
                        break;
                    }
                case "S":
                    {
                        menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem { ID = 4, Title="تحضير اليوم", Image="talist.png"},
                new HomeMenuItem { ID = 5, Title="اليوميات", Image="talist.png"},
                new HomeMenuItem { ID = 6, Title="تفعيل عامل", Image="User.png" },
                new HomeMenuItem { ID = 7, Title="تحديث موقع العقود", Image="update.png"},
                   new HomeMenuItem { ID = 8, Title="الخروج من المستخدم", Image="logout.png"},
                new HomeMenuItem { ID = 9, Title="انهاء التطبيق", Image="end.png" },

            };
                        break;
                    }
            }



            ListViewMenu.ItemsSource = menuItems;
            // The first item is marked selected before the handler below is attached, so it is
            // highlighted without opening its page.
            ListViewMenu.SelectedItem = menuItems[0];
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // A cleared selection raises the event with null, which is ignored here.
                if (e.SelectedItem == null)
                    return;
                int id = ((HomeMenuItem)e.SelectedItem).ID;

                await NavigateFromMenu(id);
            };
        }

        /// <summary>
        /// Resets the app root as ID 8 does, but leaves the stored login in place.
        /// </summary>
        private void LogOut()
        {
            Application.Current.MainPage = new MainPage();
        }
    }
}
