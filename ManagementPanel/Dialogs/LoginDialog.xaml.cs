/*
 * Provides a login dialog whose Login, SiteName and FdsName properties are plain values and whose
 * Password is read from attached properties on its PasswordBox, because PasswordBox.Password
 * cannot be bound directly. Setting BindPassword to true subscribes to PasswordChanged, so every
 * keystroke copies the text into BoundPassword, and a change to BoundPassword from elsewhere is
 * written back into the box. The private UpdatingPassword flag stops that write-back while the box
 * itself is the source, so the two never feed each other in a loop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ManagementPanel.Dialogs
{
    public partial class LoginDialog : Window
    {
        public LoginDialog()
        {
            InitializeComponent();
        }

        public readonly static DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached("BoundPassword", typeof (String),
                                                typeof (LoginDialog),
                                                new PropertyMetadata(string.Empty,
                                                                     OnBoundPasswordChanged));

        public readonly static DependencyProperty BindPassword =
            DependencyProperty.RegisterAttached("BindPassword", typeof (bool),
                                                typeof (LoginDialog),
                                                new PropertyMetadata(false,
                                                                     OnBindPasswordChanged));

        private readonly static DependencyProperty UpdatingPassword =
            DependencyProperty.RegisterAttached("UpdatingPassword", typeof (bool),
                                                typeof (LoginDialog),
                                                new PropertyMetadata(false));

        private static void OnBoundPasswordChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = d as PasswordBox;
            if (d == null || !GetBindPassword(d))
            {
                return;
            }

            // The handler is detached while the box is being set, so that writing Password does
            // not raise a PasswordChanged that would write BoundPassword again.
            passwordBox.PasswordChanged -= HandlePasswordChanged;

            var password = (string) e.NewValue;

            // When the change came from HandlePasswordChanged, the box already holds this text, so
            // it is left untouched.
            if (!GetUpdatingPassword(passwordBox))
            {
                passwordBox.Password = password;
            }

            passwordBox.PasswordChanged += HandlePasswordChanged;
        }

        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = dp as PasswordBox;

            if (passwordBox == null)
            {
                return;
            }

            var oldValue = (bool) e.OldValue;
            var newValue = (bool) e.NewValue;

            // Removing before adding keeps at most one subscription when the flag toggles, and
            // turning the flag off stops keystrokes being copied.
            if (oldValue)
            {
                passwordBox.PasswordChanged -= HandlePasswordChanged;
            }

            if (newValue)
            {
                passwordBox.PasswordChanged += HandlePasswordChanged;
            }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            // The flag is raised only around the write, so that OnBoundPasswordChanged, which runs
            // synchronously inside SetBoundPassword, sees it and skips the write-back.
            SetUpdatingPassword(passwordBox, true);
            SetBoundPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);
        }

        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool) dp.GetValue(BindPassword);
        }

        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string) dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool) dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }

        #region properties

        public string Login { get; set; }

        /// <summary>
        /// Reads the attached property on the PasswordBox element, so it is current only when
        /// BindPassword is set on that box, and otherwise returns the empty default.
        /// </summary>
        public string Password
        {
            get { return GetBoundPassword(PasswordBox); }
        }

        public string SiteName { get; set; }

        public string FdsName { get; set; }

        #endregion

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

    }
}
