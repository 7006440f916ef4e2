/*
 * Opens the object that the element's "summaryPanelReference" points to, resolving that reference
 * against the owning instance's model first; the command is disabled while the reference is null.
 */
#region Imports DIRECTIVES

using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;

#endregion

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdOpenSummaryPanel;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			// GetKBObject turns the stored reference into the actual object using the model of the
			// owning pattern instance; Query disables the command when this same reference is
			// null.
			UIServices.DocumentManager.OpenDocument(((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(((PatternInstanceElement)BaseElement).Instance.Model), new OpenDocumentOptions());
		}
		/// <summary>
		/// As in the pop-over command, a non-null reference leaves status.State untouched.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement element = (PatternInstanceElement)BaseElement;
			if (element.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
		}
	}
}
