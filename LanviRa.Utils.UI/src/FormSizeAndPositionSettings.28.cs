/*
 * Saves a form's normal-state bounds and its minimized or maximized flag through the base class's
 * SetSettings, and reads them back through GetSettings to place the form again. Restore is the
 * read side: it applies the saved location, applies the size only to forms the user could resize,
 * sets the window state, and falls back to default placement when the result lies off every
 * screen. Both methods swallow any exception, so a failed save or restore leaves the form as it
 * was or partly updated.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using System.Drawing;

namespace LanviRa.Utils.UI
{
    /// <summary>
    /// A form settings implementation that saves and restores the form's position and size.
    /// Minimization and maximization are also saved and restored.
    /// </summary>
    public class FormSizeAndPositionSettings : UserSettings
    {
        /// <summary>
        /// Will restore the settings stored by Save().
        /// </summary>
        /// <param name="form">The form on which to restore the settings</param>
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

                // A result equal to the empty settings means nothing was saved yet, so the form
                // keeps its own start position and size.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                    return;

                // Manual is needed or the form ignores the assigned Location when first shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

                // Fixed-size forms without minimize or maximize buttons keep their designed size,
                // so a stale saved size cannot distort them.
                if (form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow
                    || form.MaximizeBox || form.MinimizeBox)
                {
                    form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);
                }

                if (formSettings.Position.Maximized)
                    form.WindowState = FormWindowState.Maximized;

                // Checked after Maximized, so if both flags were somehow set, Minimized wins; Save
                // never writes both as true.
                if (formSettings.Position.Minimized)
                    form.WindowState = FormWindowState.Minimized;

                // The test uses the saved normal bounds, so a form saved on a monitor that is now
                // gone, for example at X = -2000, gets default placement instead of opening out of
                // view.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any overlap with a screen's working area counts, so a form with one pixel on screen is
        /// treated as visible.
        /// </summary>
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] allScreens = Screen.AllScreens;
            for (int i = 0; i < allScreens.Length; i++)
            {
                Rectangle screenWorkingArea = allScreens[i].WorkingArea;
                if (screenWorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the form settings.
        /// </summary>
        /// <param name="form">The form which must be saved.</param>
        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = new Settings.FormSettings();
                formSettings.Name = NameAttributeValue;

                if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Minimized = true;
                    formSettings.Position.Maximized = false;

                    // RestoreBounds gives the normal-state rectangle, so restoring and then
                    // un-minimizing returns the form to its real size rather than the minimized
                    // one.
                    Rectangle bounds = form.RestoreBounds;

                    Point location = bounds.Location;
                    formSettings.Position.LocationX = location.X;
                    formSettings.Position.LocationY = location.Y;

                    Size size = bounds.Size;
                    formSettings.Position.Width = size.Width;
                    formSettings.Position.Height = size.Height;
                }
                else
                {
                    formSettings.Position.Minimized = false;

                    if (form.WindowState == FormWindowState.Maximized)
                    {
                        formSettings.Position.Maximized = true;

                        // For example, a form maximized to 1920x1040 with normal bounds 100,100 at
                        // 800x600 is saved as 100,100 at 800x600 with Maximized set.
                        Rectangle bounds = form.RestoreBounds;

                        Point location = bounds.Location;
                        formSettings.Position.LocationX = location.X;
                        formSettings.Position.LocationY = location.Y;

                        Size size = bounds.Size;
                        formSettings.Position.Width = size.Width;
                        formSettings.Position.Height = size.Height;
                    }
                    else
                    {
                        formSettings.Position.Maximized = false;

                        Rectangle bounds = form.Bounds;

                        Point location = bounds.Location;
                        formSettings.Position.LocationX = location.X;
                        formSettings.Position.LocationY = location.Y;

                        Size size = bounds.Size;
                        formSettings.Position.Width = size.Width;
                        formSettings.Position.Height = size.Height;
                    }
                }

                // Any exception before this line is swallowed, so the previously stored settings
                // stay unchanged.
                SetSettings(formSettings);
            }
            catch (Exception)
            {
            }
        }
    }
}
