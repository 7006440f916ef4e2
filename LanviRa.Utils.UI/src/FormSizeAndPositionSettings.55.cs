/*
 * Stores a Windows Forms window's bounds and its maximized or minimized state through the
 * inherited user-settings storage, and applies them to a form later. Save records the normal
 * (restore) bounds even when the window is maximized or minimized. Restore can therefore set the
 * location and size first and then switch the window state. Both methods catch every exception and
 * return silently.
 */
using System;
using System.Windows.Forms;

namespace LanviRa.Utils.UI {
    public class FormSizeAndPositionSettings : UserSettings {
        public void Restore(Form form) {
            try {
                Settings.FormSettings setting = GetSettings<Settings.FormSettings>();

                // A stored value equal to the empty settings means nothing usable was saved, so
                // the form keeps its own start position and size.
                if (setting.Equals(Settings.EmptyFormSettings)) {
                    return;
                }

                // Manual is needed so the assigned Location is used rather than replaced by the
                // form's start-position rule.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new System.Drawing.Point(setting.Position.LocationX, setting.Position.LocationY);
                form.Size = new System.Drawing.Size(setting.Position.Width, setting.Position.Height);

                if (setting.Position.Maximized) {
                    form.WindowState = FormWindowState.Maximized;
                }

                // Checked after Maximized, so if both flags were stored as true, the form ends up
                // minimized.
                if (setting.Position.Minimized) {
                    form.WindowState = FormWindowState.Minimized;
                }

            } catch (Exception) {

            }
        }

        public void Save(Form form) {
            try {
                Settings.FormSettings setting = new Settings.FormSettings();
                setting.Name = NameAttributeValue;

                System.Drawing.Point point;
                System.Drawing.Size size;

                if (form.WindowState == FormWindowState.Maximized) {
                    setting.Position.Maximized = true;
                    setting.Position.Minimized = false;

                    // RestoreBounds gives the normal-state bounds, so the saved size is the
                    // un-maximized one rather than the full-screen size.
                    System.Drawing.Rectangle rect = form.RestoreBounds;
                    point = rect.Location;
                    size = rect.Size;

                } else if (form.WindowState == FormWindowState.Minimized) {
                    setting.Position.Maximized = false;
                    setting.Position.Minimized = true;

                    System.Drawing.Rectangle rect = form.RestoreBounds;
                    point = rect.Location;
                    size = rect.Size;
                } else {
                    setting.Position.Maximized = false;
                    setting.Position.Minimized = false;

                    point = form.Location;
                    size = form.Size;
                }

                setting.Position.LocationX = point.X;
                setting.Position.LocationY = point.Y;
                setting.Position.Height = size.Height;
                setting.Position.Width = size.Width;

                SetSettings(setting);
            } catch (Exception) {


            }
        }
    }
}
