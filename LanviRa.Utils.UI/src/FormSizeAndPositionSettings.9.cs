/*
 * Saves and restores a form's bounds and maximized or minimized state through the inherited
 * settings store. Save keeps RestoreBounds for maximized or minimized windows and the live bounds
 * otherwise. Restore applies them and switches to the Windows default location if the saved
 * rectangle lies on no screen. Both methods swallow every exception.
 */
using System;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
	public class FormSizeAndPositionSettings : UserSettings
	{
		public void Restore(Form form)
		{
			try
			{
				Settings.FormSettings setting = this.GetSettings<Settings.FormSettings>();
				// A setting equal to Settings.EmptyFormSettings counts as nothing saved, so the
				// form keeps its own start position.
				if (!setting.Equals(Settings.EmptyFormSettings))
				{
					form.StartPosition = FormStartPosition.Manual;
					form.Location = new System.Drawing.Point(setting.Position.LocationX, setting.Position.LocationY);
					// Size and window state are applied only to resizable forms or forms with a
					// minimize or maximize box, so fixed dialogs keep their designed size.
					if (form.MaximizeBox || form.MinimizeBox || (form.FormBorderStyle == FormBorderStyle.Sizable) || (form.FormBorderStyle == FormBorderStyle.SizableToolWindow))
					{
						form.Size = new System.Drawing.Size(setting.Position.Width, setting.Position.Height);
						if (setting.Position.Maximized)
						{
							form.WindowState = FormWindowState.Maximized;
						}
						// Minimized is checked after Maximized, so if both flags are stored,
						// minimized wins.
						if (setting.Position.Minimized)
						{
							form.WindowState = FormWindowState.Minimized;
						}
					}
					if (!this.IsVisibleOnAnyScreen(new System.Drawing.Rectangle(form.Location, form.Size)))
					{
						form.StartPosition = FormStartPosition.WindowsDefaultLocation;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private bool IsVisibleOnAnyScreen(System.Drawing.Rectangle rect)
		{
			Screen[] screens = Screen.AllScreens;
			foreach (Screen screen in screens)
			{
				System.Drawing.Rectangle screenRectangle = screen.WorkingArea;
				// Any overlap counts as visible, even a one-pixel strip.
				if (screenRectangle.IntersectsWith(rect))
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
				Settings.FormSettings setting = default(Settings.FormSettings);
				setting.Name = this.NameAttributeValue;
				if (form.WindowState == FormWindowState.Maximized)
				{
					setting.Position.Maximized = true;
				}
				else
				{
					setting.Position.Maximized = false;
				}
				// RestoreBounds gives the normal-state bounds while the window is maximized or
				// minimized.
				System.Drawing.Rectangle windowRectangleCoordinates = form.RestoreBounds;
				System.Drawing.Point locationFormPoint = windowRectangleCoordinates.Location;
				System.Drawing.Size sizeForm = windowRectangleCoordinates.Size;
				if (form.WindowState == FormWindowState.Minimized)
				{
					setting.Position.Minimized = true;
				}
				else
				{
					setting.Position.Minimized = false;
					if (form.WindowState != FormWindowState.Maximized)
					{
						sizeForm = form.Size;
						locationFormPoint = form.Location;
					}
				}

				setting.Position.LocationY = locationFormPoint.Y;
				setting.Position.LocationX = locationFormPoint.X;
				setting.Position.Width = sizeForm.Width;
				setting.Position.Height = sizeForm.Height;
				base.SetSettings<FormSizeAndPositionSettings.Settings.FormSettings>(setting);
			}
			catch (Exception)
			{
			}
		}
	}
}
