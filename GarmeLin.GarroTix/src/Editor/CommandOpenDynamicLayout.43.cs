/*
 * Editor command that reads the KB object in the current pattern element's "dynamicLayout"
 * property and opens it in the document manager with default open options.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		#region Properties
		public override string Text { get { return Messages.CmdOpenDynamicLayout; } }
		#endregion

		#region Public Methods
		public override void Exec(CommandData cmdData)
		{
			KBObject layout = BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout");

			UIServices.DocumentManager.OpenDocument(layout, new OpenDocumentOptions());
		}
		#endregion
	}
}
