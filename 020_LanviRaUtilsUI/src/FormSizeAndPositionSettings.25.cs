using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
	public class FormSizeAndPositionSettings : UserSettings
	{
		public FormSizeAndPositionSettings(string formName) : base("FormSettings", formName)
		{
		}

		/// <summary>
		/// Applies saved bounds to a form. StartPosition takes effect only when the form is first
		/// shown, so call this before showing it. Any exception stops the restore at that point.
		/// </summary>
		public void Restore(Form form)
		{
			try
			{
				Settings.FormSettings fs = GetSettings<Settings.FormSettings>();
				if (fs.Equals(Settings.EmptyFormSettings))
				{
					// No saved settings
					return;
				}
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(fs.Position.LocationX, fs.Position.LocationY);
				// Size and maximized or minimized state are restored only for resizable,
				// maximizable or minimizable forms. A fixed dialog keeps its designed size.
				if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
				{
					form.Size = new Size(fs.Position.Width, fs.Position.Height);
					if (fs.Position.Maximized)
					{
						form.WindowState = FormWindowState.Maximized;
					}
					if (fs.Position.Minimized)
					{
						form.WindowState = FormWindowState.Minimized;
					}
				}
				// If the saved rectangle meets no screen's working area, for example after a
				// monitor is removed, Windows picks the position instead.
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
				Settings.FormSettings fs;
				fs = default(Settings.FormSettings);
				fs.Name = base.NameAttributeValue;
				Point position;
				Size size;

				// While maximized or minimized, RestoreBounds holds the normal bounds. Restoring
				// therefore brings back the un-maximized size together with the state flag.
				if (form.WindowState == FormWindowState.Maximized)
				{
					fs.Position.Maximized = true;
					fs.Position.Minimized = false;
					position = form.RestoreBounds.Location;
					size = form.RestoreBounds.Size;
				}
				else if (form.WindowState == FormWindowState.Minimized)
				{
					fs.Position.Maximized = false;
					fs.Position.Minimized = true;
					position = form.RestoreBounds.Location;
					size = form.RestoreBounds.Size;
				}
				else
				{
					fs.Position.Maximized = false;
					fs.Position.Minimized = false;
					position = form.Location;
					size = form.Size;
				}
				fs.Position.LocationX = position.X;
				fs.Position.LocationY = position.Y;
				fs.Position.Height = size.Height;
				fs.Position.Width = size.Width;
				SetSettings<Settings.FormSettings>(fs);
			}
			catch (Exception)
			{

			}
		}
	}
}
