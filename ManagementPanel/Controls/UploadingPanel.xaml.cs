/*
 * Code-behind for a panel that holds login, user name and access token as dependency properties
 * and forwards its upload click to a ConfigurationObserver. It also binds a PasswordBox through
 * three attached properties: BindPassword switches syncing on, BoundPassword carries the text, and
 * UpdatingPassword marks a copy that started in the box. Typing raises PasswordChanged, whose
 * handler copies Password into BoundPassword under the UpdatingPassword flag. A change to
 * BoundPassword from elsewhere is written back to Password with the handler detached, so neither
 * direction feeds back into the other.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ManagementPanel.Controls
{
    /// <summary>
    /// Interaction logic for UploadingPanel.xaml
    /// </summary>
    public partial class UploadingPanel : UserControl
    {
        public UploadingPanel()
        {
            InitializeComponent();
        }

        public ConfigurationObserver ConfigurationObserver { get; set; }

        /// <summary>
        /// ConfigurationObserver has no default, so it must be assigned before the button is
        /// clicked, or this throws a NullReferenceException.
        /// </summary>
        private void UploadClick(object sender, RoutedEventArgs e)
        {
            ConfigurationObserver.Upload();
        }

        #region Properties

        public string Login
        {
            get { return (string)GetValue(LoginProperty); }
            set { SetValue(LoginProperty, value); }
        }
        public static readonly DependencyProperty LoginProperty =
            DependencyProperty.Register("Login", typeof(string), typeof(UploadingPanel), new PropertyMetadata(String.Empty));

        #endregion

        #region BindPassword

        public static bool GetBindPassword(DependencyObject obj)
        {
            return (bool)obj.GetValue(BindPasswordProperty);
        }

        public static void SetBindPassword(DependencyObject obj, bool value)
        {
            obj.SetValue(BindPasswordProperty, value);
        }

        public static readonly DependencyProperty BindPasswordProperty =
            DependencyProperty.RegisterAttached(
            "BindPassword",
            typeof(Boolean),
            typeof(UploadingPanel),
            new PropertyMetadata(false, OnBindPasswordChanged));

        /// <summary>
        /// Only PasswordBox targets react. Turning the flag from true to false detaches the
        /// handler, and from false to true attaches it, so the box is subscribed exactly once while
        /// the flag is set.
        /// </summary>
        static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox pwdBox = (dp as PasswordBox);

            if (pwdBox == null)
            {
                return;
            }

            var oldValue = (bool) e.OldValue;

            var newValue = (bool)e.NewValue;

            if (oldValue) pwdBox.PasswordChanged -= HandlePasswordChanged;

            if (newValue) pwdBox.PasswordChanged += HandlePasswordChanged;
        }


        #endregion

        #region BoundPassword

        public static string GetBoundPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject obj, string value)
        {
            obj.SetValue(BoundPasswordProperty, value);
        }

        public static readonly DependencyProperty BoundPasswordProperty =
            DependencyProperty.RegisterAttached(
            "BoundPassword",
            typeof(string),
            typeof(UploadingPanel),
            new PropertyMetadata(String.Empty, OnBoundPasswordChanged));

        static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = d as PasswordBox;

            // Skips boxes that never opted in with BindPassword, so a bound value alone never
            // attaches the handler.
            if (passwordBox == null || !GetBindPassword(d))
            {
                return;
            }

            // Detaching first keeps the later += from adding a second subscription. It also stops
            // the Password assignment below from re-entering HandlePasswordChanged.
            passwordBox.PasswordChanged -= HandlePasswordChanged;

            var newPassword = (string)e.NewValue;

            // When the change came from HandlePasswordChanged, the box already holds this text, so
            // it is not assigned again.
            if (!GetUpdatingPassword(passwordBox))
                passwordBox.Password = newPassword;

            passwordBox.PasswordChanged += HandlePasswordChanged;
        }

        #endregion

        #region UpdatingPassword

        public static bool GetUpdatingPassword(DependencyObject obj)
        {
            return (bool)obj.GetValue(UpdatingPasswordProperty);
        }

        public static void SetUpdatingPassword(DependencyObject obj, bool value)
        {
            obj.SetValue(UpdatingPasswordProperty, value);
        }

        public static readonly DependencyProperty UpdatingPasswordProperty =
            DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(UploadingPanel), new PropertyMetadata(false));


        #endregion

        #region Методы

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            // Raising the flag around the copy lets OnBoundPasswordChanged, which runs
            // synchronously inside SetBoundPassword, tell this change apart from an outside one.
            SetUpdatingPassword(passwordBox, true);
            SetBoundPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);            
        }

        #endregion

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register("UserName", typeof(string), typeof(UploadingPanel), new PropertyMetadata(String.Empty));


        public string AccessToken
        {
            get { return (string)GetValue(AccessTokenProperty); }
            set { SetValue(AccessTokenProperty, value); }
        }

        public static readonly DependencyProperty AccessTokenProperty =
            DependencyProperty.Register("AccessToken", typeof(string), typeof(UploadingPanel), new PropertyMetadata(String.Empty));
    }
}
