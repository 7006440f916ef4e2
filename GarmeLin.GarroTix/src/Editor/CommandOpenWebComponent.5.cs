/*
 * Pattern editor command that opens the web component held in the current element's
 * "contentWebComponent" property. Its menu text shows the component's qualified name and
 * lowercased type description, Exec opens it, and Query hides the command while the property is
 * empty.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Descriptors;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenWebComponent : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				KBObject relatedWebComponent = GetRelatedGXObject();

                // With no component set, the name falls back to an empty string and the type to
                // "object".
                return string.Format(Messages.OpenGXObject, (relatedWebComponent?.QualifiedNameString ?? string.Empty), relatedWebComponent?.TypeDescriptor?.Description?.ToLowerInvariant() ?? "object");
			}
		}

		private KBObject GetRelatedGXObject()
		{
			return BaseElement.Attributes.GetPropertyValue<KBObject>("contentWebComponent");
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(GetRelatedGXObject(), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Hidden rather than disabled when no component is set; Exec has no null check of its
			// own.
			if (GetRelatedGXObject() != null)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Invisible;
		}
	}
}
