/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state
 * through the UserSettings base. Save builds a FormSettings record from the form and hands it to
 * SetSettings. Restore reads the record back with GetSettings and applies it to the form.
 * StartPosition only takes effect when a form is first shown, so Restore suits a form not yet
 * displayed. Both methods swallow every exception, so a failure raises no error.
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
				var formSettings = GetSettings<Settings.FormSettings>();
				// With no saved record, the form keeps its own start position and size.
				if (formSettings.Equals(Settings.EmptyFormSettings))
					return;

				// Location is only honoured at first show when StartPosition is Manual.
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

				// Size is applied only to forms that can be resized, maximized or minimized, so a
				// fixed-size dialog keeps its designed size.
				if (form.MaximizeBox || form.MinimizeBox
					|| form.FormBorderStyle == FormBorderStyle.Sizable
					|| form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
				{
					form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);
					if (formSettings.Position.Maximized)
					{
						form.WindowState = FormWindowState.Maximized;
					}
					// This is checked after Maximized, so a record with both flags set ends up
					// minimized.
					if (formSettings.Position.Minimized)
					{
						form.WindowState = FormWindowState.Minimized;
					}
				}

				// If the restored rectangle touches no screen's working area, for example after a
				// monitor is removed, Windows picks the location instead.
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
			Screen[] screens = Screen.AllScreens;
			for (int i = 0; i < screens.Length; i++)
			{
				Rectangle workingArea = screens[i].WorkingArea;
				if (workingArea.IntersectsWith(rect))
					return true;
			}
			return false;
		}

		public void Save(Form form)
		{
			try
			{
				Settings.FormSettings formSettings;
				formSettings = new Settings.FormSettings();
				formSettings.Name = NameAttributeValue;
				Rectangle bounds;

				// A minimized or maximized form saves RestoreBounds, its normal-state rectangle,
				// so restoring later gives a sensible size when the window is un-maximized.
				if (form.WindowState == FormWindowState.Minimized)
				{
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = true;

					bounds = form.RestoreBounds;
					Point location = bounds.Location;
					bounds = form.RestoreBounds;
					Size size = bounds.Size;
					formSettings.Position.LocationX = location.X;
					formSettings.Position.LocationY = location.Y;
					formSettings.Position.Height = size.Height;
					formSettings.Position.Width = size.Width;
				}
				else if (form.WindowState == FormWindowState.Maximized)
				{
					formSettings.Position.Maximized = true;
					formSettings.Position.Minimized = false;

					bounds = form.RestoreBounds;
					Point location = bounds.Location;
					bounds = form.RestoreBounds;
					Size size = bounds.Size;
					formSettings.Position.LocationX = location.X;
					formSettings.Position.LocationY = location.Y;
					formSettings.Position.Height = size.Height;
					formSettings.Position.Width = size.Width;
				}
				else
				{
					Point location = form.Location;
					formSettings.Position.LocationX = location.X;
					formSettings.Position.LocationY = location.Y;

					Size size = form.Size;
					formSettings.Position.Height = size.Height;
					formSettings.Position.Width = size.Width;
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = false;
				}

				SetSettings(formSettings);

			}
			catch (Exception)
			{
			}
		}
	}
}
