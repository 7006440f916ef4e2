/*
 * Saves a form's location, size and maximized or minimized state through the inherited settings
 * store and applies it back later. Save stores the normal-state rectangle even when the window is
 * maximized or minimized. Restore uses that rectangle and sets StartPosition, so it takes effect
 * when called before the form is shown.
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
				Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();
				// An empty result means nothing was saved, so the form keeps its own defaults.
				if (formSettings.Equals(Settings.EmptyFormSettings))
				{
					return;
				}
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
				// Size and window state are applied only to forms the user could resize, maximize
				// or minimize.
				if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
				{
					form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);
					if (formSettings.Position.Maximized)
					{
						form.WindowState = FormWindowState.Maximized;
					}
					// If both flags were stored, minimized wins because it is assigned last.
					if (formSettings.Position.Minimized)
					{
						form.WindowState = FormWindowState.Minimized;
					}
				}
				// If the rectangle touches no screen's working area, for example after a monitor
				// was removed, Windows chooses the location instead.
				if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
				{
					form.StartPosition = FormStartPosition.WindowsDefaultLocation;
				}
			}
			catch (Exception)
			{
			}
		}

		private bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			Screen[] allScreens = Screen.AllScreens;
			for (int num = 0; num < allScreens.Length; num++)
			{
				Rectangle workingArea = allScreens[num].WorkingArea;
				// Any overlap, even one pixel, counts as visible.
				if (workingArea.IntersectsWith(rect))
				{
					return true;
				}
			}
			return false;
		}

		public void Save(Form form)
		{
			try
			{
				Settings.FormSettings formSettings = default(Settings.FormSettings);
				formSettings.Name = NameAttributeValue;
				Point coordinates;
				Size size;
				// RestoreBounds gives the normal-state rectangle, so un-maximizing after Restore
				// returns to a sensible size.
				if (form.WindowState == FormWindowState.Maximized)
				{
					formSettings.Position.Maximized = true;
					formSettings.Position.Minimized = false;
					coordinates = form.RestoreBounds.Location;
					size = form.RestoreBounds.Size;
				}
				else if (form.WindowState == FormWindowState.Minimized)
				{
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = true;
					coordinates = form.RestoreBounds.Location;
					size = form.RestoreBounds.Size;
				}
				else
				{
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = false;
					coordinates = form.Location;
					size = form.Size;
				}
				formSettings.Position.LocationX = coordinates.X;
				formSettings.Position.LocationY = coordinates.Y;
				formSettings.Position.Height = size.Height;
				formSettings.Position.Width = size.Width;
				SetSettings(formSettings);
			}
			catch (Exception)
			{
			}
		}
	}
}
