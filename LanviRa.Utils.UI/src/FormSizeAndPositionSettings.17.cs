/*
 * Saves a Windows Forms window's position, size and maximized/minimized state through the
 * UserSettings base class, and reapplies them later. Save takes RestoreBounds for a maximized or
 * minimized window, so the stored rectangle is always its normal-state one. Restore applies that
 * rectangle, then falls back to the system default location if it overlaps no screen. Both methods
 * silently ignore any exception.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
	public class FormSizeAndPositionSettings : UserSettings
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Restore(Form form)
		{
			try
			{
				Settings.FormSettings settings = GetSettings<Settings.FormSettings>();

				// Nothing saved yet leaves the form's designed position and size untouched.
				if (settings.Equals((object)Settings.EmptyFormSettings))
				{
					return;
				}

				// Manual is needed, otherwise Location is ignored when the form is first shown.
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

				// Size and window state are restored only for resizable, minimizable or
				// maximizable forms, so fixed dialogs keep their designed size.
				if (form.MaximizeBox || form.MinimizeBox
					|| form.FormBorderStyle == FormBorderStyle.Sizable
					|| form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
				{
					form.Size = new Size(settings.Position.Width, settings.Position.Height);
					if (settings.Position.Maximized)
					{
						form.WindowState = FormWindowState.Maximized;
					}
					if (settings.Position.Minimized)
					{
						form.WindowState = FormWindowState.Minimized;
					}
				}

				// A window saved at X=3000 on a disconnected monitor, with one 1920-wide screen
				// left, overlaps no working area and gets a default location.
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
		bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			foreach (Screen screen in Screen.AllScreens)
			{
				Rectangle screenRectangle = screen.WorkingArea;
				if (screenRectangle.IntersectsWith(rect))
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
				Settings.FormSettings settings = new Settings.FormSettings();
				settings.Name = NameAttributeValue;
				Point location;
				Size size;
				// Bounds of a maximized or minimized window are not its normal size, hence
				// RestoreBounds.
				if (form.WindowState == FormWindowState.Maximized)
				{
					settings.Position.Maximized = true;
					settings.Position.Minimized = false;

					Rectangle rect = form.RestoreBounds;
					location = rect.Location;
					size = rect.Size;
				}
				else if (form.WindowState == FormWindowState.Minimized)
				{
					settings.Position.Maximized = false;
					settings.Position.Minimized = true;

					Rectangle rect = form.RestoreBounds;
					location = rect.Location;
					size = rect.Size;
				}
				else
				{
					settings.Position.Maximized = false;
					settings.Position.Minimized = false;

					location = form.Location;
					size = form.Size;
				}
				settings.Position.LocationX = location.X;
				settings.Position.LocationY = location.Y;
				settings.Position.Width = size.Width;
				settings.Position.Height = size.Height;
				SetSettings(settings);
			}
			catch (Exception)
			{
			}
		}
	}
}
