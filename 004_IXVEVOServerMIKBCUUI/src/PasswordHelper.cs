/*
 * Attached properties that let XAML bind a PasswordBox's password as a plain string. Setting
 * Attach to true subscribes PasswordChanged, which copies the box's Password into the Password
 * attached property. A change to that property from a binding writes back into the box. The
 * private IsUpdating flag marks the copy from box to property, so the property-changed callback
 * does not reassign the box's Password while the user is typing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.BCU.UI
{
    public static class PasswordHelper
    {
        // Override the property to allow binding Passwords in XAML files
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper),
            new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordHelper),
            new PropertyMetadata(false, Attach));

        /// <summary>
        /// Per-box flag that is true only during PasswordChanged's write to PasswordProperty, and
        /// false when unset.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordHelper));

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                PasswordBox passwordBlock = sender as PasswordBox;
                // The handler is removed while Password is assigned, so the assignment does not
                // raise PasswordChanged and loop back into SetPassword. It is re-added afterwards,
                // which also subscribes a box whose Password is bound without Attach being set.
                passwordBlock.PasswordChanged -= PasswordChanged;

                // When the change came from PasswordChanged, the box already holds this value, so
                // it is not written back.
                if (!GetIsUpdating(passwordBlock))
                {
                    passwordBlock.Password = (string)e.NewValue;
                }
                passwordBlock.PasswordChanged += PasswordChanged;
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught when Password value is getting changed", error);
            }
        }

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                PasswordBox passwordBlock = sender as PasswordBox;

                if (passwordBlock == null)
                    return;

                // OldValue basically tracks if a passwordBlock was already attached
                if ((bool)e.OldValue)
                {
                    passwordBlock.PasswordChanged -= PasswordChanged;
                }
                if ((bool)e.NewValue)
                {
                    passwordBlock.PasswordChanged += PasswordChanged;
                }
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught while attaching event handlers to PasswordBox.", error);
            }
        }

        // On PasswordChanged event, set IsUpdating as true before updating the password property and setting it back to false
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                PasswordBox passwordBlock = sender as PasswordBox;

                // The flag must be set before SetPassword, because the property-changed callback
                // runs during that call and reads it.
                SetIsUpdating(passwordBlock, true);
                SetPassword(passwordBlock, passwordBlock.Password);
                SetIsUpdating(passwordBlock, false);
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error(string.Empty, error);
            }
        }
    }
}
