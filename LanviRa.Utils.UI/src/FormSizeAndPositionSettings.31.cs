/*
 * Saves and restores a WinForms window's bounds and its maximized or minimized state through the
 * UserSettings storage base. Save records the normal-state rectangle even while the form is
 * maximized or minimized, so Restore can put back a usable size. Restore applies a stored record
 * only if it differs from the empty record, and falls back to the system's default location when
 * the saved rectangle overlaps no screen. Both methods swallow every exception, so failures are
 * silent. The StartPosition change only matters if Restore runs before the form is first shown.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LanviRa.Utils.SettingsStorage.SettingDefinitions;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                var scrSet = GetSettings<Settings.FormSettings>();
                // With no saved record the empty record comes back, and the form keeps its
                // designed placement.
                if (scrSet.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // Without Manual, the assigned Location would be ignored when the form is first
                // shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(scrSet.Position.LocationX, scrSet.Position.LocationY);

                // Size and window state are applied only to forms the user could resize, maximize
                // or minimize, so a fixed dialog keeps its designed size.
                if (form.MaximizeBox || form.MinimizeBox ||
                    (form.FormBorderStyle == FormBorderStyle.Sizable) ||
                    (form.FormBorderStyle == FormBorderStyle.SizableToolWindow))
                {
                    form.Size = new Size(scrSet.Position.Width, scrSet.Position.Height);

                    if (scrSet.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }

                    // This is checked after Maximized, so if both flags were set the form ends
                    // minimized; Save never writes both.
                    if (scrSet.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }

                // For example, a form saved at X=3000 on a monitor that is now unplugged overlaps
                // no working area, so Windows picks the location instead.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                {
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screen = Screen.AllScreens;
            for (int i = 0; i < screen.Length; i++)
            {
                Rectangle screeWorkingArea = screen[i].WorkingArea;
                // Any overlap, even a single pixel, counts as visible.
                if (screeWorkingArea.IntersectsWith(rect))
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
                var scrSet = new Settings.FormSettings
                {
                    Name = NameAttributeValue
                };

                Point scrPos;
                Size scrSize;

                if (form.WindowState == FormWindowState.Maximized)
                {
                    // RestoreBounds holds the normal-state rectangle, so un-maximizing after a
                    // restore returns to the earlier size rather than the full-screen one.
                    scrSize = form.RestoreBounds.Size;
                    scrPos = form.RestoreBounds.Location;

                    scrSet.Position.Maximized = true;
                    scrSet.Position.Minimized = false;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    scrSet.Position.Maximized = false;
                    scrSet.Position.Minimized = true;
                    scrPos = form.RestoreBounds.Location;
                    scrSize = form.RestoreBounds.Size;
                }
                else
                {
                    scrPos = form.Location;
                    scrSize = form.Size;
                    scrSet.Position.Maximized = false;
                    scrSet.Position.Minimized = false;
                }

                scrSet.Position.LocationX = scrPos.X;
                scrSet.Position.LocationY = scrPos.Y;
                scrSet.Position.Width = scrSize.Width;
                scrSet.Position.Height = scrSize.Height;
                SetSettings(scrSet);
            }
            catch (Exception)
            {
            }
        }
    }
}
