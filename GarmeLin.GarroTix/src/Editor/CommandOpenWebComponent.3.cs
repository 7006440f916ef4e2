/*
 * Builds an open command from the KBObject held in the element's "contentWebComponent" attribute,
 * reusing the generic open-object message for its label. Text, Query and Exec each read the
 * attribute again. Query enables the command only when it is set, and Exec hands it to the
 * document manager.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using System;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Opens the web component related with a pattern instance element.
	/// </summary>
	internal class CommandOpenWebComponent : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				KBObject genexusObject = GetRelatedGXObject();
				// An empty name and the word "object" are shown when no component is linked;
				// otherwise the type description is lowercased.
				return string.Format(Messages.OpenGXObject, genexusObject != null ? genexusObject.QualifiedNameString : string.Empty, genexusObject?.TypeDescriptor?.Description?.ToLowerInvariant() ?? "object");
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
			// Disabled whenever the attribute is null.
			if (GetRelatedGXObject() != null)
			{
				status.State = CommandState.Enabled;
			}
			else
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
