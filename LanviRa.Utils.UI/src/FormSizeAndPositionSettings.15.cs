/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state
 * through the inherited user-settings store. Save records the normal (restored) bounds plus the
 * window state and hands them to SetSettings, and Restore reads them back with GetSettings and
 * applies them to a form. Restore then checks the result against every screen's working area so a
 * window stored off-screen is not placed there. Both methods swallow any exception and leave the
 * form as it was.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Architecture.Common.UserSettings;
using Artech.Architecture.Common.Services;
using Settings = Artech.Genexus.Common.Objects.Settings;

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
				// When nothing usable is stored, the form keeps its designer position and size.
				if (settings.Equals(Settings.EmptyFormSettings))
				{
					return;
				}
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
				// Fixed-size forms without maximize or minimize boxes keep their designer size;
				// only the location is applied.
				if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
					form.Size = new Size(settings.Position.Width, settings.Position.Height);
				if (settings.Position.Maximized)
				{
					form.WindowState = FormWindowState.Maximized;
				}
				// If both flags are stored as true, minimized wins because it is applied last.
				if (settings.Position.Minimized)
				{
					form.WindowState = FormWindowState.Minimized;
				}
                // Example: a stored location of (5000, 100) with one 1920x1080 working area
                // intersects no screen, so control reaches the fallback below.
                if (IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
				{
					return;
				}
				// Hands placement back to Windows instead of the manual location.
				form.StartPosition = FormStartPosition.WindowsDefaultLocation;

			}
			catch (Exception)
			{
				//Ignore exceptions if settings are invalid, use just the form size that was set in the designer
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
			Screen [] screens;
			int i;
			Rectangle screenRect;
			screens = Screen.AllScreens;
			i = 0;
			while (i < screens.Length)
            {
				screenRect = screens[i].WorkingArea;
				if (screenRect.IntersectsWith(rect))
                {
					return true;
                }
				i++;
			}
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save(Form form)
        {
			try
			{
				Settings.FormSettings settings;
				Point p;
				settings = new Settings.FormSettings();
				settings.Name = NameAttributeValue;
				if (form.WindowState == FormWindowState.Maximized)
				{
					settings.Position.Maximized = true;
					settings.Position.Minimized = false;
					// RestoreBounds supplies the normal-state bounds, so restoring later gives the
					// un-maximized size and position.
					var bounds = form.RestoreBounds;
					p = bounds.Location;
					settings.Position.LocationX = p.X;
					settings.Position.LocationY = p.Y;
					var size = bounds.Size;
					settings.Position.Height = size.Height;
					settings.Position.Width = size.Width;
				}
				else if (form.WindowState == FormWindowState.Minimized)
				{
					settings.Position.Maximized = false;
					settings.Position.Minimized = true;
					var bounds = form.RestoreBounds;
					p = bounds.Location;
					settings.Position.LocationX = p.X;
					settings.Position.LocationY = p.Y;
					var size = bounds.Size;
					settings.Position.Height = size.Height;
					settings.Position.Width = size.Width;
				}
				else 
				{
					settings.Position.Maximized = false;
					settings.Position.Minimized = false;
					// In the normal state the current bounds are already the ones to keep.
					p = form.Location;
					settings.Position.LocationX = p.X;
					settings.Position.LocationY = p.Y;
					var size = form.Size;
					settings.Position.Height = size.Height;
					settings.Position.Width = size.Width;
				}
				SetSettings<Settings.FormSettings>(settings);
			}
			catch (Exception)
			{
				//Ignore exceptions just don't save off the info
			}
		}
	}
}
