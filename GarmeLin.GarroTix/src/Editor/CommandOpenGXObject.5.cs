/*
 * Pattern editor command that opens the KB object held in the current element's "gxobject"
 * property. Its menu text shows that object's qualified name and lowercased type description, and
 * the command is hidden while the property is empty. Text, Exec and Query each read the property
 * again through GetRelatedGXObject, so all three follow its current value.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenGXObject : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				KBObject relatedGXObject = GetRelatedGXObject();

                // With no object set, the name falls back to an empty string and the type to
                // "object".
                return string.Format(Messages.OpenGXObject, (relatedGXObject?.QualifiedNameString ?? string.Empty), relatedGXObject?.TypeDescriptor?.Description?.ToLowerInvariant() ?? "object");
			}
		}

		private KBObject GetRelatedGXObject()
		{
			return BaseElement.Attributes.GetPropertyValue<KBObject>("gxobject");
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(GetRelatedGXObject(), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Hidden rather than disabled when no object is set; Exec has no null check of its
			// own.
			if (GetRelatedGXObject() != null)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Invisible;
		}
	}
}
