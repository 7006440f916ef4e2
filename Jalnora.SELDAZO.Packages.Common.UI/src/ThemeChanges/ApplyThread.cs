/*
 * Runs an apply job where parameters[0] is the target Theme and parameters[1] the changes file
 * path. The file is loaded as XML into ThemeChanges and passed to Apply.Execute, with progress
 * written in one output section.
 */
using LanviRa.Utils;
using LanviRa.Utils.ThemeChanges;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.ThemeChanges
{
	/// <summary>
	/// The thread that applies changes.
	/// </summary>
	public class ApplyThread : LanviRa.Utils.Threading
	{
		public override bool Task(params object[] parameters)
		{
			var result = true;
			var theme = parameters[0] as Theme;
			var fromPath = parameters[1] as string;

			SELDAZOOutput.Clear(SELDAZOOutput.DefaultWindow);

			SELDAZOOutput.StartSection(string.Format("Apply changes from '{0}' to theme '{1}' version {2}.", fromPath, theme.Name, theme.VersionId));

			LanviRa.Utils.ThemeChanges.ThemeChanges changes = XmlUtils.Load<LanviRa.Utils.ThemeChanges.ThemeChanges>(fromPath);

			bool dirty;
			if (Apply.Execute(theme, changes, out dirty))
			{
				// The theme is saved only when Apply.Execute succeeds, with Dirty taken from what
				// it reports.
				theme.Dirty = dirty;
				theme.Save();
			}

			SELDAZOOutput.EndSection();

			return result;
		}
	}
}
