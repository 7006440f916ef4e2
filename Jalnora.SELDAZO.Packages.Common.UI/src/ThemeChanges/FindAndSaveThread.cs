/*
 * Runs a compare job where parameters[0] and parameters[1] are the two Theme versions and
 * parameters[2] the output path. Find.Execute builds the ThemeChanges, which are written as XML
 * only when it succeeds, and that success is returned. The static properties decide whether the
 * find and apply commands are shown.
 */
using LanviRa.Utils;
using LanviRa.Utils.ThemeChanges;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	/// <summary>
	/// The thread that finds and saves changes.
	/// </summary>
	public class FindAndSaveThread : LanviRa.Utils.Threading
	{
		/// <summary>
		/// Should the command be visible.
		/// </summary>
		public static bool FindEnabled
		{
			// Visible only when GetFileFlag reports the named flag file.
			get { return LanviRa.Utils.FileUtils.GetFileFlag("K2BT_EnableAdvancedCommands.flag"); }
		}

		/// <summary>
		/// Should the command be visible.
		/// </summary>
		public static bool ApplyEnabled
		{
			get { return true; }
		}


		public override bool Task(params object[] parameters)
		{
			var result = true;
			var fromTheme = parameters[0] as Theme;
			var toTheme = parameters[1] as Theme;
			var toPath = parameters[2] as string;

			SELDAZOOutput.Clear(SELDAZOOutput.DefaultWindow);

			SELDAZOOutput.StartSection(string.Format("Compare theme '{0}' version {1} to theme '{2}' version {3}.", fromTheme.Name, fromTheme.VersionId, toTheme.Name, toTheme.VersionId));

			LanviRa.Utils.ThemeChanges.ThemeChanges changes = null;
			// On failure nothing is saved, and false is returned after the section is closed.
			result = result && Find.Execute(fromTheme, toTheme, out changes);

			if (result)
			{
				SELDAZOOutput.Message("Saving comparison results to '" + toPath + "'.");
				XmlUtils.Save(changes, toPath);
			}

			SELDAZOOutput.EndSection();

			return result;
		}
	}
}
