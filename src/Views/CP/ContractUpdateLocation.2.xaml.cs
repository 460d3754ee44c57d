using ixvitor.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dialog = ixvitor.Models.Drawables.Dialog;

namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractUpdateLocation : ContentPage
    {
        private Label ContractDesc;
        private Label RecordLongitude;
        private Label RecordLatitude;
        private Label CurrentLongitude;
        private Label CurrentLatitude;
        private Button ButtonSave;
        private StackLayout activity;

        public ContractUpdateLocation()
        {
            InitializeComponent();
            // The header is filled only when a contract is selected.
            if (!String.IsNullOrEmpty(Models.Global.ContractID))
            {
                ContractDesc.Text = "العقد / " + Models.Global.Year + "/" + Models.Global.ContractID;
            }
            // Only the longitude is checked, so the latitude is shown on the assumption that both
            // are set together.
            if (Models.Global.ContractLong != null)
            {
                RecordLongitude.Text = Models.Global.ContractLong;
                RecordLatitude.Text = Models.Global.ContractLat;
            }
        }

        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            FlowDirection = FlowDirection.RightToLeft;
            BackgroundColor = Color.White;
            Title = "تحديث موقع مشروع";
            Padding = new Thickness(0);
            IconImageSource = "hamburger.png";

            var layout = new RelativeLayout
            {
                FlowDirection = FlowDirection.RightToLeft,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(10, 5, 5, 5),
                BackgroundColor = Color.White
            };

            ContractDesc = new Label { Style = FindStyle("Lable_title_Center") };
            AddChild(layout, ContractDesc, 1, 0.05, 0, 0.05);

            AddChild(layout, new Label { Text = " الموقع المسجل", Style = FindStyle("Lable_title_Center") }, 1, 0.05, 0.05, 0.1);

            AddChild(layout, new Label { Text = "خط طول", Style = FindStyle("LableRightData") }, 0.45, 0.05, 0.05, 0.15);
            RecordLongitude = new Label { Style = FindStyle("Lable_title_Center") };
            AddChild(layout, RecordLongitude, 0.45, 0.05, 0.5, 0.15);

            AddChild(layout, new Label { Text = "خط عرض", Style = FindStyle("LableRightData") }, 0.45, 0.05, 0.05, 0.2);
            RecordLatitude = new Label { Style = FindStyle("Lable_title_Center") };
            AddChild(layout, RecordLatitude, 0.45, 0.05, 0.5, 0.2);

            AddChild(layout, new Label { Text = " الموقع الحالي", Style = FindStyle("Lable_title_Center") }, 1, 0.05, 0.05, 0.25);

            AddChild(layout, new Label { Text = "خط طول", Style = FindStyle("LableRightData") }, 0.45, 0.05, 0.05, 0.3);
            CurrentLongitude = new Label { Style = FindStyle("Lable_title_Center") };
            AddChild(layout, CurrentLongitude, 0.45, 0.05, 0.5, 0.3);

            AddChild(layout, new Label { Text = "خط عرض", Style = FindStyle("LableRightData") }, 0.45, 0.05, 0.05, 0.35);
            CurrentLatitude = new Label { Style = FindStyle("Lable_title_Center") };
            AddChild(layout, CurrentLatitude, 0.45, 0.05, 0.5, 0.35);

            ButtonSave = new Button { Text = "حفظ " };
            ButtonSave.Clicked += ButtonSave_Clicked;
            AddChild(layout, ButtonSave, 1, 0.05, 0.05, 0.45);

            activity = new StackLayout
            {
                Padding = new Thickness(12),
                IsVisible = false
            };
            activity.Children.Add(new ActivityIndicator
            {
                IsRunning = true,
                IsEnabled = true,
                IsVisible = true,
                Color = Color.Orange,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            });
            activity.Children.Add(new Label
            {
                Text = "تحميل البيانات ...",
                FlowDirection = FlowDirection.RightToLeft,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Orange
            });
            AddChild(layout, activity, 1, 0.1, 0, 0.88);

            Content = layout;
        }

        private static Style FindStyle(string key)
        {
            // A key missing from the application resources makes the indexer throw.
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Every value is a fraction of the parent size. For example, on a 400×800 parent, width
        /// 0.45 and x 0.5 give a view 180 wide placed at 200.
        /// </summary>
        private static void AddChild(RelativeLayout layout, View view, double width, double height, double x, double y)
        {
            layout.Children.Add(view,
                Constraint.RelativeToParent(parent => parent.Width * x),
                Constraint.RelativeToParent(parent => parent.Height * y),
                Constraint.RelativeToParent(parent => parent.Width * width),
                Constraint.RelativeToParent(parent => parent.Height * height));
        }

        /// <summary>
        /// Three paths. Online with an unexpired, non-empty token, it uploads and then updates the
        /// local row. Online without one, it opens a login dialog and saves only after login ends.
        /// Offline, it stores the change locally unless the login has expired.
        /// </summary>
        private async void ButtonSave_Clicked(System.Object sender, System.EventArgs e)
        {
            ProgressActive(true);
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                if (Models.Global.TokenExpire > DateTime.Today && !string.IsNullOrEmpty(Models.Global.Token))
                {
                    await ContractModel.LocationUpdateAsync(int.Parse(Models.Global.ContractID), Models.Global.ContractYear, Models.Global.Current.Longitude.ToString(), Models.Global.Current.Latitude.ToString());
                    await Models.Global.SQL.UpdateAsync(Models.Global.Contract);
                    await DisplayAlert("تم حفظ التعديل بنجاح", "تم", "موافق");
                    // The list is reset to just the freshly read row, so later pages see the saved
                    // values rather than stale ones.
                    Global.Contracts = new List<Contract> { await Models.Global.SQL.GetFirstAsync(x => x.ContractID == Models.Global.ContractID && x.UserID == Models.Global.UserID) };
                    // The page is popped before the map dialog opens, so the popup shows over the
                    // previous page.
                    await Navigation.PopAsync();
                    Dialog.ViewMessage(async (frame) =>
                    {
                        frame.Content = new ContractLocationMap();
                        await frame.PopupAsync();
                    }, "حفظ موقع مشروع");
                }
                else
                {
                    Login dialogContent = new Login(true);
                    dialogContent.ParentFrame = Dialog.ViewMessage(dialogContent, "تسجيل الدخول");
                    // This runs when the login dialog finishes, so the upload waits on login.
                    // ProgressActive(false) at the end of the handler runs before this delegate
                    // does.
                    dialogContent.EndTask = async delegate (object sander1, EventArgs e1)
                    {
                        // The page is popped first here, unlike the direct path, because the login
                        // dialog is still over it when this runs.
                        await Navigation.PopAsync();
                        await ContractModel.LocationUpdateAsync(int.Parse(Models.Global.ContractSerial), Models.Global.ContractYear, Models.Global.Current.Longitude.ToString(), Models.Global.Current.Latitude.ToString());
                        await Models.Global.SQL.UpdateAsync(Models.Global.Contract);
                        await DisplayAlert("تم حفظ التعديل بنجاح", "تم", "موافق");
                        Global.Contracts = new List<Contract> { await Models.Global.SQL.GetFirstAsync(x => x.ContractSerial == Models.Global.ContractSerial && x.UserID == Models.Global.UserID) };
                        Dialog.ViewMessage(async (frame) =>
                        {
                            frame.Content = new ContractLocationMap();
                            await frame.PopupAsync();
                        }, "حفظ موقع مشروع");
                    };
                }
            }
            else
            {
                // Even offline, an expired login blocks the local save and asks for login again.
                if (Models.Global.TokenExpire <= DateTime.Now)
                {
                    await DisplayAlert("انتهت صلاحية التسجيل", "تسجيل الدخول", "موافق");
                    Dialog.ViewMessage(new Login(true), "تسجيل الدخول");
                }
                else
                {
                    // Offline, the new coordinates go onto the local contract. OfflineUpdateStatus
                    // marks the row so it can be found later for upload.
                    Models.Global.Contract.ModifyDate = DateTime.Now.ToString();
                    Models.Global.Contract.Longitude = Models.Global.Current.Longitude.ToString();
                    Models.Global.Contract.Latitude = Models.Global.Current.Latitude.ToString();
                    Models.Global.Contract.OfflineUpdateStatus = "تعديل موقع";
                    await Models.Global.SQL.UpdateAsync(Models.Global.Contract);
                    await DisplayAlert("تم حفظ التعديل بنجاح", "تم", "موافق");
                    Global.Contracts = new List<Contract> { await Models.Global.SQL.GetFirstAsync(x => x.ContractSerial == Models.Global.ContractSerial && x.UserID == Models.Global.UserID) };
                    await Navigation.PopAsync();
                    Dialog.ViewMessage(async (frame) =>
                    {
                        frame.Content = new ContractLocationMap();
                        await frame.PopupAsync();
                    }, "حفظ موقع مشروع");
                }
            }
            ProgressActive(false);
        }
    }
}
