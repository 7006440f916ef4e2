/*
 * Opens the knowledge base object stored in the element's "dynamicLayout" attribute in the
 * document manager, using default open options.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenDynamicLayout : PatternEditorCommand
	{
		#region Properties

		public override string Text
		{
			get
			{
				return Resources.Messages.CmdOpenDynamicLayout;
			}
		}
		#endregion Properties

		#region Public methods

		public override void Exec(CommandData cmdData)
		{
			// The attribute is read directly as a KBObject, so no reference is resolved against
			// the model here.
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
		#endregion Public methods
	}
}
