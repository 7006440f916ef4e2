/*
 * Opens, as an editor document, the KB object held in the selected element's "dynamicLayout"
 * attribute.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;

using Messages = GarmeLin.GarroTix.Resources.Messages;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		#region Public Properties

		public override string Text
		{
			get { return Messages.CmdOpenDynamicLayout; }
		}

		#endregion

		#region Public Methods

		public override void Exec(CommandData cmdData)
		{
			// The attribute is read each time the command runs, so the editor always opens the
			// layout currently assigned.
			UIServices.DocumentManager.OpenDocument((
				KBObject)BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"),
				new OpenDocumentOptions());
		}

		#endregion
	}
}
