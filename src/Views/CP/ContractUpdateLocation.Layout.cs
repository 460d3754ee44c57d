/*
 * Builds the page in code as a right-to-left RelativeLayout. AddChild places each view by
 * fractions of the parent's size. The page shows recorded and current coordinates, a save button
 * wired to ButtonSave_Clicked, and a hidden loading panel near the bottom.
 */
using ixvitor.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvitor.Views.CP
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractUpdateLocation : ContentPage
    {
        /// <summary>
        /// Assigned in InitializeComponent, so these stay null until it runs.
        /// </summary>
        private Label ContractDesc;
        private Label RecordLongitude;
        private Label RecordLatitude;
        private Label CurrentLongitude;
        private Label CurrentLatitude;
        private Button ButtonSave;
        private StackLayout activity;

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
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Arguments are fractions of the parent's size: x 0.5 and width 0.45 on a 400-wide parent
        /// give a left edge of 200 and a width of 180.
        /// </summary>
        private static void AddChild(RelativeLayout layout, View view, double width, double height, double x, double y)
        {
            layout.Children.Add(view,
                Constraint.RelativeToParent(parent => parent.Width * x),
                Constraint.RelativeToParent(parent => parent.Height * y),
                Constraint.RelativeToParent(parent => parent.Width * width),
                Constraint.RelativeToParent(parent => parent.Height * height));
        }
    }
}
