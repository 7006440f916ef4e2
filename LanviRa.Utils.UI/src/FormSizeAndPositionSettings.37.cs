/*
 * Persists a Windows Forms window's location, size and maximized or minimized state through the
 * inherited GetSettings/SetSettings storage, and reapplies it later. Save captures the form's
 * current geometry into a FormSettings record, and Restore reads that record back and pushes it
 * onto the form. Both routes touch the form only through small static helpers that cast an object
 * to Form. Any exception in either method is caught and discarded, so a failure silently stops the
 * operation at the step that threw.
 */
using Artech.Common.Framework.Preferences;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        // Size and Position
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings settings = base.GetSettings<Settings.FormSettings>();
                // A record equal to EmptyFormSettings is treated as nothing saved, and the form
                // keeps its designer defaults.
                if (!settings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual start position is needed for the assigned Location to be honoured
                    // when the form is shown; otherwise Windows Forms picks its own position.
                    SetStartPosition(form, FormStartPosition.Manual);
                    SetLocation(form, new Point(settings.Position.LocationX, settings.Position.LocationY));
                    SetSize(form, new Size(settings.Position.Width, settings.Position.Height));
                    // Window state is applied after size so that the saved normal bounds become
                    // what the form returns to when restored. If both flags were set, Minimized
                    // wins because it is assigned last.
                    if (settings.Position.Maximized)
                        SetWindowState(form, FormWindowState.Maximized);
                    if (settings.Position.Minimized)
                        SetWindowState(form, FormWindowState.Minimized);
                }
            }
            catch (Exception ex)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            Point location = new Point();
            Size size = new Size();
            Rectangle bounds = new Rectangle();
            try
            {
                Settings.FormSettings settings = new Settings.FormSettings();
                settings.Name = NameAttributeValue;
                // A maximized or minimized form reports a screen-filling or off-screen Location
                // and Size, so RestoreBounds is read instead to keep the normal-state bounds.
                if (GetWindowState(form) == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    bounds = GetRestoreBounds(form);
                    location = bounds.Location;
                    bounds = GetRestoreBounds(form);
                    size = bounds.Size;
                }
                else if (GetWindowState(form) == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    bounds = GetRestoreBounds(form);
                    location = bounds.Location;
                    bounds = GetRestoreBounds(form);
                    size = bounds.Size;
                }
                else
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    location = GetLocation(form);
                    size = GetSize(form);
                }
                settings.Position.LocationX = location.X;
                settings.Position.LocationY = location.Y;
                settings.Position.Width = size.Width;
                settings.Position.Height = size.Height;
                base.SetSettings<Settings.FormSettings>(settings);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Each helper casts its object argument to Form. A non-Form argument throws
        /// InvalidCastException, which Restore and Save swallow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStartPosition(object form, FormStartPosition position) => ((Form)form).StartPosition = position;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocation(object form, Point location) => ((Form)form).Location = location;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSize(object form, Size size) => ((Form)form).Size = size;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWindowState(object form, FormWindowState state) => ((Form)form).WindowState = state;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FormWindowState GetWindowState(object form) => ((Form)form).WindowState;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetRestoreBounds(object form) => ((Form)form).RestoreBounds;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point GetLocation(object form) => ((Form)form).Location;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Size GetSize(object form) => ((Form)form).Size;
    }
}
