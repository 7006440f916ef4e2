/*
 * Chooses a report layout template for a work-with instance through the sibling Modes element.
 * Query enables the command only when reporting is enabled there. After OK in the
 * ChangeReportLayout dialog, Exec writes the selected template into its ReportLayout property.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI.Editor;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeReportLayout : PatternEditorCommand
	{
		public CommandChangeReportLayout(PatternInstanceElement baseElement) : base(baseElement) { }

		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdChangeReportLayout;
			}
		}
		public override void Exec(CommandData cmdData)
		{
			ChangeReportLayout dlg = new ChangeReportLayout();
			dlg.ShowDialog();
			if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				PatternInstanceElement reportSettingsElem = PatternHelpers.GetSibling(BaseElement, "Modes");
				ReportingProperties.ReportLayoutProperty.Instance.SetValue(reportSettingsElem.Attributes, dlg.SelectedReportTemplate);
			}
			// The dialog is disposed whether or not the user confirmed.
			dlg.Dispose();
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement reportSettingsElem = PatternHelpers.GetSibling(BaseElement, "Modes");
			status.State = ReportingProperties.ReportEnabledProperty.Instance.GetValue(reportSettingsElem.Attributes) ? CommandState.Enabled : CommandState.Disabled;
		}
	}
}
