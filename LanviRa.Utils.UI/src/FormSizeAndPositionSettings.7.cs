/*
 * Saves and restores a WinForms window's location, size and maximized or minimized state through
 * the inherited typed settings store. When the window is maximized or minimized, Save records its
 * restore bounds, so Restore can apply the normal bounds before setting the state. Restore does
 * nothing when the stored value equals the empty default. It falls back to the system default
 * location when the restored rectangle misses every screen's working area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
namespace LanviRa.Utils.UI;


public class FormSizeAndPositionSettings : UserSettings
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Restore(Form form)
	{
		try
		{
			Settings.FormSettings settings = GetSettings<Settings.FormSettings>();
			// An empty stored value means nothing was saved, so the form keeps its designed start
			// position.
			if (settings.Equals(Settings.EmptyFormSettings))
			{
				return;
			}
			// Manual start position makes the form use the Location set next when it is shown.
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
			// Size and state are applied only to forms that are sizable or have a maximize or
			// minimize box.
			if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
			{
				form.Size = new Size(settings.Position.Width, settings.Position.Height);
				if (settings.Position.Maximized)
				{
					form.WindowState = FormWindowState.Maximized;
				}
				if (settings.Position.Minimized)
				{
					// If both flags are set, Minimized wins because it is assigned last.
					form.WindowState = FormWindowState.Minimized;
				}
			}
			// Example: a saved location of (-5000, 0) from a removed monitor intersects no working
			// area, so Windows picks the position.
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
	private bool IsVisibleOnAnyScreen(Rectangle rect)
	{
		Screen[] allScreens = Screen.AllScreens;
		for (int num = 0; num < allScreens.Length; num++)
		{
			Rectangle workingArea = allScreens[num].WorkingArea;
			if (workingArea.IntersectsWith(rect))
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
			Point point;
			Size size;
			Rectangle restoreBounds;
			Settings.FormSettings formSettings = default(Settings.FormSettings);

			formSettings.Name = NameAttributeValue;
			if (form.WindowState == FormWindowState.Maximized)
			{
				formSettings.Position.Maximized = true;
				formSettings.Position.Minimized = false;
				// RestoreBounds holds the normal-state bounds, so a later Restore gets the
				// unmaximized size.
				restoreBounds = form.RestoreBounds;
				point = restoreBounds.Location;
				restoreBounds = form.RestoreBounds;
				size = restoreBounds.Size;
			}
			else if (form.WindowState == FormWindowState.Minimized)
			{
				formSettings.Position.Maximized = false;
				formSettings.Position.Minimized = true;
				restoreBounds = form.RestoreBounds;
				point = restoreBounds.Location;
				restoreBounds = form.RestoreBounds;
				size = restoreBounds.Size;
			}
			else
			{
				formSettings.Position.Maximized = false;
				formSettings.Position.Minimized = false;
				point = form.Location;
				size = form.Size;
			}
			formSettings.Position.LocationX = point.X;
			formSettings.Position.LocationY = point.Y;
			formSettings.Position.Height = size.Height;
			formSettings.Position.Width = size.Width;
			SetSettings<Settings.FormSettings>(formSettings);
		}
		catch (Exception)
		{
		}
	}
}
