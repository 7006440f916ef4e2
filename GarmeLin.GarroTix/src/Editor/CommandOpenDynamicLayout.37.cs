/*
 * Opens the knowledge-base object held in the selected pattern element's dynamicLayout property in
 * the document manager, using default open options.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get  { return GarmeLin.GarroTix.Resources.Messages.CmdOpenDynamicLayout;   }
		}

		/// <summary>
		/// Executes the open dynamic layout.
		/// </summary>
		/// <param name="cmdData">The command data.</param>
		public override void Exec(CommandData cmdData)
		{
			// The property is read again on each execution, so the command opens whatever the
			// element currently holds.
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
