/*
 * Saves and reapplies a Windows Forms window's bounds and maximized or minimized state through the
 * inherited GetSettings and SetSettings store. Save records the normal (restored) bounds even when
 * the form is maximized or minimized. That lets Restore switch to manual placement, apply those
 * bounds, and then put the saved window state on top. Both methods swallow every exception, so
 * failures never reach the caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using Artech.Common.Properties;
using LanviRa.FormsForGx;
using System.Windows.Forms;
using static LanviRa.FormsForGx.Settings;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                var settings = GetSettings<LanviRa.FormsForGx.Settings.FormSettings>();
                // Settings equal to EmptyFormSettings mean nothing has been saved yet, so the form
                // keeps its designer placement.
                if (settings.Equals(EmptyFormSettings))
                    return;

                // Without Manual, the form's StartPosition rule would override the Location set
                // next when the form is first shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
                form.Size = new Size(settings.Position.Width, settings.Position.Height);

                if (settings.Position.Maximized)
                    form.WindowState = FormWindowState.Maximized;

                // Checked after Maximized, so Minimized wins if both flags are set, though Save
                // never stores both.
                if (settings.Position.Minimized)
                    form.WindowState = FormWindowState.Minimized;
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            Point location = default(Point);
            Size size = default(Size);
            try
            {
                FormSettings settings = default(FormSettings);
                settings.Name = NameAttributeValue;

                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    // RestoreBounds holds the size and position the form returns to when
                    // un-maximized, whereas Location and Size would give the maximized rectangle.
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    location = form.Location;
                    size = form.Size;
                }

                settings.Position.LocationX = location.X;
                settings.Position.LocationY = location.Y;
                settings.Position.Height = size.Height;
                settings.Position.Width = size.Width;
                // The stored record is what Restore later reads back through GetSettings.
                SetSettings(settings);
            }
            catch (Exception)
            {
            }
        }
    }
}
