/*
 * Saves a WinForms window's bounds and maximized or minimized state through the inherited settings
 * storage, and reapplies them later. Save builds a FormSettings record and passes it to
 * SetSettings; Restore reads one back with GetSettings and applies it to a form. Both methods
 * swallow every exception, so a failure never reaches the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(Form form)
        {
            try
            {
                var settings = GetSettings<Settings.FormSettings>();
                Size size;

                // A record equal to EmptyFormSettings means nothing has been stored, so the form
                // keeps its own start position and size.
                if (!settings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual start position makes the form use the Location set below instead of
                    // placing itself.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                    size = new Size(settings.Position.Width, settings.Position.Height);
                    form.Size = size;

                    // The bounds are applied before the window state, so leaving the maximized or
                    // minimized state returns to the saved bounds. If both flags are set,
                    // Minimized is applied last and wins.
                    if (settings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;
                    if (settings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }
            }
            catch (Exception) { }
        }

        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings settings = new Settings.FormSettings();
                settings.Name = NameAttributeValue;

                var bnds = form.RestoreBounds;
                Point location;
                Size size;

                // In the normal state, the live Location and Size are the bounds to store.
                if (form.WindowState != FormWindowState.Maximized && form.WindowState != FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    location = form.Location;

                    settings.Position.LocationX = location.X;
                    settings.Position.LocationY = location.Y;
                    size = form.Size;

                    settings.Position.Width = size.Width;
                    settings.Position.Height = size.Height;
                    settings.Position.Minimized = false;
                }
                else if (form.WindowState == FormWindowState.Maximized)
                {
                    // A maximized or minimized window's Location and Size describe that state, so
                    // RestoreBounds supplies the normal-state bounds for Restore to reuse.
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    bnds = form.RestoreBounds;
                    location = bnds.Location;
                    size = bnds.Size;

                    settings.Position.LocationX = location.X;
                    settings.Position.LocationY = location.Y;
                    settings.Position.Width = size.Width;
                    settings.Position.Height = size.Height;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    bnds = form.RestoreBounds;
                    location = bnds.Location;
                    size = bnds.Size;

                    settings.Position.LocationX = location.X;
                    settings.Position.LocationY = location.Y;
                    settings.Position.Width = size.Width;
                    settings.Position.Height = size.Height;
                }

                // The record is handed to storage only after every branch has filled in its
                // position and flags.
                SetSettings<Settings.FormSettings>(settings);
            }
            catch (Exception) { }
        }
    }
}
