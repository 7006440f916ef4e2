/*
 * Saves a form's position, size and maximized or minimized state through the UserSettings base,
 * and puts it back on the form later. Save stores the normal-window bounds even when the window is
 * maximized or minimized. Restore can then size the normal window before it reapplies the state.
 * Restore switches to the default location when the saved rectangle touches no screen's working
 * area. Both methods catch every exception and stop without reporting it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Artech.Common.Util;

namespace LanviRa.Utils.UI
{
	public class FormSizeAndPositionSettings : UserSettings
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Restore(Form form)
		{
			try
			{
				var formSettings = GetSettings<Settings.FormSettings>();

                // A record equal to EmptyFormSettings counts as no saved state, and the form is
                // left untouched.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                    return;

                // Manual placement is needed or the form ignores the Location set on the next
                // line.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

                // Size and window state are restored only for forms that can be resized, minimized
                // or maximized. Fixed-size dialogs keep their designed size but still get the
                // saved location.
                if (form.MaximizeBox || form.MinimizeBox
                    || (form.FormBorderStyle == System.Windows.Forms.FormBorderStyle.Sizable)
                    || (form.FormBorderStyle == System.Windows.Forms.FormBorderStyle.SizableToolWindow))
                {
                    form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);

                    if (formSettings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;
                    // If both flags were set, Minimized wins because it is assigned last.
                    if (formSettings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }

                // For example, a form saved on a second monitor that has since been removed
                // intersects no working area, so Windows picks its location. Even a one-pixel
                // overlap counts as visible.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
			}
			catch (Exception)
			{
			}
		}		

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			foreach (var screen in Screen.AllScreens)
				if (screen.WorkingArea.IntersectsWith(rect))
					return true;

			return false;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Save(Form form)
		{
			try
			{
				Settings.FormSettings formSettings = new Settings.FormSettings();
                Point location = new Point();
                System.Drawing.Size size = new Size();
                Rectangle restoreBounds = new Rectangle();

                formSettings.Name = NameAttributeValue;

                // While maximized or minimized, Location and Size describe that state, so
                // RestoreBounds supplies the normal bounds that Restore reapplies.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    restoreBounds = form.RestoreBounds;
                    location = restoreBounds.Location;
                    size = restoreBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;
                    restoreBounds = form.RestoreBounds;
                    location = restoreBounds.Location;
                    size = restoreBounds.Size;
                }
                else
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = false;
                    location = form.Location;
                    size = form.Size;
                }

                formSettings.Position.LocationX = location.X;
                formSettings.Position.LocationY = location.Y;
                formSettings.Position.Width = size.Width;
                formSettings.Position.Height = size.Height;

                SetSettings(formSettings);
			}
			catch (Exception)
			{
			}
		}
	}
}
