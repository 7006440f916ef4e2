/*
 * Saves a form's window position, size and minimized or maximized state to user settings and puts
 * them back on the form. Save stores the normal-state bounds and the state flags. Restore sets the
 * location, then the size and state only on forms that can be resized, minimized or maximized. If
 * the restored rectangle touches no screen's working area, Windows picks the location instead.
 * Both methods ignore any exception.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Artech.Common.Helpers;
using static LanviRa.Utils.Settings;

namespace LanviRa.Utils.UI
{
	public partial class FormSizeAndPositionSettings : UserSettings
	{
		public void Restore(Form form)
		{
			try
			{
				FormSettings formSettings = GetSettings<FormSettings>();

				// When the stored settings equal EmptyFormSettings, the form keeps its own start
				// position and size.
				if (!formSettings.Equals(EmptyFormSettings))
				{
					// Manual start position makes the form use the Location assigned next instead
					// of choosing its own.
					form.StartPosition = FormStartPosition.Manual;
					form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

					// Fixed-border forms with no minimize or maximize box keep their designed
					// size. If both flags were stored as true, Minimized wins because it is
					// applied last.
					if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
					{
						form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);

						if (formSettings.Position.Maximized)
						{
							form.WindowState = FormWindowState.Maximized;
						}
						if (formSettings.Position.Minimized)
						{
							form.WindowState = FormWindowState.Minimized;
						}
					}

					// For example, a position saved on a monitor that is now unplugged intersects
					// no working area, so the default location replaces it.
					if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
					{
						form.StartPosition = FormStartPosition.WindowsDefaultLocation;
					}
				}
			}
			catch (Exception ex)
			{ }
		}

		bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			foreach (Screen screen in Screen.AllScreens)
			{
				if (screen.WorkingArea.IntersectsWith(rect))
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
				FormSettings formSettings;
				formSettings = new FormSettings();
				formSettings.Name = NameAttributeValue;

				Rectangle rect;
				Point point;
				Size size;

				// RestoreBounds gives the normal-state rectangle, so a later restore does not
				// reuse the minimized or maximized bounds.
				if (form.WindowState == FormWindowState.Minimized)
				{
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = true;
					rect = form.RestoreBounds;
					point = rect.Location;
					size = rect.Size;
				}
				else if (form.WindowState == FormWindowState.Maximized)
				{
					formSettings.Position.Maximized = true;
					formSettings.Position.Minimized = false;
					rect = form.RestoreBounds;
					point = rect.Location;
					size = rect.Size;
				}
				else
				{
					formSettings.Position.Maximized = false;
					point = form.Location;
					size = form.Size;
					formSettings.Position.Minimized = false;
				}

				formSettings.Position.LocationX = point.X;
				formSettings.Position.LocationY = point.Y;
				formSettings.Position.Width = size.Width;
				formSettings.Position.Height = size.Height;
				SetSettings(formSettings);
			}
			catch (Exception ex)
			{ }
		}
	}
}
