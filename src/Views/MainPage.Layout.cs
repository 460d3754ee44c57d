/*
 * Builds the login page in code on a right-to-left RelativeLayout, placing each view either as a
 * fraction of the parent's size or relative to a sibling background box. The entries, location
 * labels and hidden busy panel are kept as fields for the rest of the partial class. Tapping the
 * orange label calls OnLogon.
 */
using System;
using Xamarin.Forms;

namespace ixvitor.Views
{
    public partial class MainPage : ContentPage
    {
        private BoxView bUserCode;
        private BoxView bPassword;
        private Entry txtUser_Code;
        private Entry txtUser_Password;
        private Label mLogon;
        private Label lblLatitude;
        private Label lblLongitude;
        private StackLayout activity;

        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            FlowDirection = FlowDirection.RightToLeft;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.White;

            var layout = new RelativeLayout
            {
                FlowDirection = FlowDirection.RightToLeft,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };

            // Header
            var header = new Image
            {
                Source = LoadImage("ixvitor.Images.Headerbg.png"),
                Aspect = Aspect.Fill
            };
            layout.Children.Add(header,
                ParentWidth(0),
                ParentHeight(0),
                ParentWidth(1),
                ParentHeight(0.1));

            var title = new Label
            {
                BackgroundColor = Color.Transparent,
                Text = "تسجيل الدخول",
                Style = FindStyle("LableCenterWhite")
            };
            layout.Children.Add(title,
                ParentWidth(0.05),
                ParentHeight(0.15),
                ParentWidth(0.9),
                ParentHeight(0.1));

            // User code
            bUserCode = new BoxView
            {
                CornerRadius = 7,
                BackgroundColor = Color.White
            };
            layout.Children.Add(bUserCode,
                ParentWidth(0.1),
                ParentHeight(0.25),
                ParentWidth(0.8),
                ParentHeight(0.05));

            var userIconFrame = new Frame
            {
                CornerRadius = 5f,
                BackgroundColor = Color.White,
                HasShadow = false,
                Padding = new Thickness(3),
                Content = new Image
                {
                    Source = LoadImage("ixvitor.Images.User.png"),
                    Aspect = Aspect.Fill
                }
            };
            layout.Children.Add(userIconFrame,
                ViewX(bUserCode, 1, 4),
                ViewY(bUserCode, 1, 0),
                ParentWidth(0.1),
                ParentHeight(0.05));

            txtUser_Code = new Entry
            {
                Keyboard = Keyboard.Numeric,
                BackgroundColor = Color.Transparent,
                Placeholder = "اسم المستخدم",
                FontFamily = "Janna",
                MaxLength = 4,
                FlowDirection = FlowDirection.RightToLeft
            };
            layout.Children.Add(txtUser_Code,
                ViewX(bUserCode, 2.3, 0),
                ViewY(bUserCode, 1, 0),
                ParentWidth(0.65),
                ParentHeight(0.045));

            // Password
            bPassword = new BoxView
            {
                CornerRadius = 7,
                BackgroundColor = Color.White
            };
            layout.Children.Add(bPassword,
                ParentWidth(0.1),
                ParentHeight(0.35),
                ParentWidth(0.8),
                ParentHeight(0.05));

            var passwordIconFrame = new Frame
            {
                CornerRadius = 5f,
                BackgroundColor = Color.White,
                HasShadow = false,
                Padding = new Thickness(3),
                Content = new Image
                {
                    Source = LoadImage("ixvitor.Images.Password.png"),
                    Aspect = Aspect.Fill
                }
            };
            layout.Children.Add(passwordIconFrame,
                ViewX(bPassword, 1, 4),
                ViewY(bPassword, 1, 0),
                ParentWidth(0.1),
                ParentHeight(0.05));

            txtUser_Password = new Entry
            {
                Keyboard = Keyboard.Numeric,
                BackgroundColor = Color.Transparent,
                Placeholder = "رمز المرور",
                FontFamily = "Janna",
                IsPassword = true,
                MaxLength = 4,
                FlowDirection = FlowDirection.RightToLeft
            };
            layout.Children.Add(txtUser_Password,
                ViewX(bPassword, 2.3, 5),
                ViewY(bPassword, 1, 0),
                ParentWidth(0.65),
                ParentHeight(0.05));

            // Logon button
            mLogon = new Label
            {
                Text = "تسجيل الدخول ",
                FontFamily = "Lobna",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            RelativeLayout.SetWidthConstraint(mLogon, ParentWidth(0.3));
            RelativeLayout.SetHeightConstraint(mLogon, ParentHeight(0.045));
            var logonTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            logonTap.Tapped += OnLogon;
            mLogon.GestureRecognizers.Add(logonTap);

            var logonFrame = new Frame
            {
                CornerRadius = 7f,
                BackgroundColor = Color.Orange,
                HasShadow = false,
                Padding = new Thickness(5, 0, 5, 0),
                Content = mLogon
            };
            layout.Children.Add(logonFrame,
                ParentWidth(0.3),
                ParentHeight(0.45),
                ParentWidth(0.4),
                ParentHeight(0.045));

            // Location
            lblLatitude = new Label
            {
                BackgroundColor = Color.Transparent,
                Text = "",
                Style = FindStyle("LableLeft")
            };
            layout.Children.Add(lblLatitude,
                ParentWidth(0.01),
                ParentHeight(0.5),
                ParentWidth(0.5),
                ParentHeight(0.045));

            lblLongitude = new Label
            {
                BackgroundColor = Color.Transparent,
                Text = " ",
                Style = FindStyle("LableLeft")
            };
            layout.Children.Add(lblLongitude,
                ParentWidth(0.51),
                ParentHeight(0.5),
                ParentWidth(0.5),
                ParentHeight(0.045));

            // Version
            var versionPanel = new StackLayout
            {
                Padding = new Thickness(12),
                IsVisible = true
            };
            versionPanel.Children.Add(new Label
            {
                Text = "Ver 1.05 ( 14 ) ",
                FlowDirection = FlowDirection.RightToLeft,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black
            });
            layout.Children.Add(versionPanel,
                ParentWidth(0),
                ParentHeight(0.95),
                ParentWidth(1),
                ParentHeight(0.05));

            // Busy indicator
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
                Text = "تسجيل الدخول  ...",
                FlowDirection = FlowDirection.RightToLeft,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Orange
            });
            layout.Children.Add(activity,
                ParentWidth(0),
                ParentHeight(0.8),
                ParentWidth(1),
                ParentHeight(0.1));

            Content = layout;
        }

        private static Constraint ParentWidth(double factor, double constant = 0)
        {
            return Constraint.RelativeToParent(parent => parent.Width * factor + constant);
        }

        /// <summary>
        /// The factor scales the live parent height. For example, ParentHeight(0.25) on an 800-high
        /// parent places the user-code box at y = 200.
        /// </summary>
        private static Constraint ParentHeight(double factor, double constant = 0)
        {
            return Constraint.RelativeToParent(parent => parent.Height * factor + constant);
        }

        private static Constraint ViewX(View view, double factor, double constant)
        {
            // The view follows its sibling's current X. For example, ViewX(bPassword, 2.3, 5) with
            // the sibling at X = 40 gives 97.
            return Constraint.RelativeToView(view, (parent, sibling) => sibling.X * factor + constant);
        }

        private static Constraint ViewY(View view, double factor, double constant)
        {
            return Constraint.RelativeToView(view, (parent, sibling) => sibling.Y * factor + constant);
        }

        private static ImageSource LoadImage(string resource)
        {
            return (ImageSource)new ImageResourceExtension { Source = resource }.ProvideValue(null);
        }

        private Style FindStyle(string key)
        {
            object value;
            // Page resources are checked first, so a page style overrides an application style
            // with the same key. A value under the key that is not a Style yields null.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
