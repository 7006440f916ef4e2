/*
 * Stores a form's normal-state bounds and its maximized or minimized flag through the inherited
 * GetSettings and SetSettings calls, and applies them back to a form. Restore leaves a form alone
 * when its stored settings equal EmptyFormSettings. Both methods discard any exception.
 */
using System.Drawing;
using System.Windows.Forms;
using LanviRa.UI;
using LanviRa.UserSettings;
using System;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.UI
{
	public class FormSizeAndPositionSettings : UserSettings
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Restore(Form form)
		{
			try
			{
				Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

				// A match with the empty value keeps the form's own designer placement.
				if (formSettings.Equals(Settings.EmptyFormSettings))
					return;

				// Manual start position stops Windows Forms from overriding the assigned Location
				// when the form is shown.
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
				form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);

				// Bounds are set before the state, so a maximized form later restores to them. If
				// both flags are set, Minimized wins because it is applied last.
				if (formSettings.Position.Maximized)
					form.WindowState = FormWindowState.Maximized;

				if (formSettings.Position.Minimized)
					form.WindowState = FormWindowState.Minimized;
			}
			catch (Exception)
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save(Form form)
		{
			try
			{
				Rectangle bounds;
				Point location;
				Size size;

				Settings.FormSettings formSettings;
				formSettings = new Settings.FormSettings();
				formSettings.Name = NameAttributeValue;

				// Only in Normal state are the live Location and Bounds the ones worth keeping.
				if (form.WindowState == FormWindowState.Normal)
				{
					formSettings.Position.Minimized = false;
					location = form.Location;
					formSettings.Position.Maximized = false;
					bounds = form.Bounds;
				}
				else
				{
					// RestoreBounds holds the normal-state rectangle, so a maximized window is not
					// saved at full-screen size.
					if (form.WindowState == FormWindowState.Minimized)
					{
						formSettings.Position.Maximized = false;
						formSettings.Position.Minimized = true;
						bounds = form.RestoreBounds;
					}
					else
					{
						formSettings.Position.Maximized = true;
						formSettings.Position.Minimized = false;
						bounds = form.RestoreBounds;
					}

					location = bounds.Location;
				}


				formSettings.Position.LocationX = location.X;
				formSettings.Position.LocationY = location.Y;
				size = bounds.Size;
				formSettings.Position.Width = size.Width;
				formSettings.Position.Height = size.Height;
				SetSettings<Settings.FormSettings>(formSettings);
			}
			catch (Exception)
			{
			}
		}

	}
}
