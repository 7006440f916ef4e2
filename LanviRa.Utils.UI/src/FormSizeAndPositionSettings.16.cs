/*
 * Saves and restores a WinForms form's location, size and maximized or minimized state through the
 * GetSettings and SetSettings calls of the UserSettings base. Save copies the form's bounds into a
 * new Settings.FormSettings named by NameAttributeValue. When the form is maximized or minimized,
 * Save uses its normal-state bounds instead. Restore applies those values and sets size and window
 * state only on resizable forms. It falls back to the Windows default location when the saved
 * rectangle reaches no screen. Both methods catch every exception, so a failure never reaches the
 * caller.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Settings = LanviRa.Resources.Settings;
namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings localSettings = GetSettings<Settings.FormSettings>();
                // Settings equal to EmptyFormSettings leave the form's start position, location
                // and size as designed.
                if (localSettings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // Manual start position is required, or WinForms ignores the assigned Location
                // when the form is shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(localSettings.Position.LocationX, localSettings.Position.LocationY);

                // Fixed-size dialogs keep their designed size. If both flags are stored as true,
                // the Minimized check runs last and wins.
                if (form.MaximizeBox
                    || form.MinimizeBox
                    || form.FormBorderStyle == FormBorderStyle.Sizable
                    || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(localSettings.Position.Width, localSettings.Position.Height);
                    if (localSettings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    if (localSettings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }

                // This runs against the rectangle just assigned. For example, a location saved on
                // a monitor that is no longer attached overlaps no working area, so Windows picks
                // the position instead.
                if (!this.IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                {
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; ++i)
            {
                // Any overlap, even a single pixel, counts as visible. With no screens the method
                // returns false.
                if (screens[i].WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings localSettings = new Settings.FormSettings();
                localSettings.Name = this.NameAttributeValue;

                Point location;
                Size size;
                // For maximized or minimized forms, RestoreBounds gives the normal-state
                // rectangle. Restore then reapplies the window state on top of that normal size.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    localSettings.Position.Maximized = true;
                    localSettings.Position.Minimized = false;
                    Rectangle formBounds = form.RestoreBounds;
                    location = formBounds.Location;
                    formBounds = form.RestoreBounds;
                    size = formBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    localSettings.Position.Maximized = false;
                    localSettings.Position.Minimized = true;
                    Rectangle formBounds = form.RestoreBounds;
                    location = formBounds.Location;
                    formBounds = form.RestoreBounds;
                    size = formBounds.Size;
                }
                else
                {
                    localSettings.Position.Maximized = false;
                    localSettings.Position.Minimized = false;
                    location = form.Location;
                    size = form.Size;
                }

                localSettings.Position.LocationX = location.X;
                localSettings.Position.LocationY = location.Y;
                localSettings.Position.Height = size.Height;
                localSettings.Position.Width = size.Width;

                this.SetSettings(localSettings);
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
