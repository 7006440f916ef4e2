/*
 * Opens the web component stored in the "contentWebComponent" property of the selected pattern
 * element. Text names that object and its lower-cased type in the caption. Query hides the command
 * when the property is empty, and Exec opens whatever the property holds at the moment it runs.
 */
using System;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using GarmeLin.GarroTix.Editor;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenWebComponent : PatternEditorCommand
	{
		public override string Text
		{
			get 
			{
				KBObject gxObject = this.GetRelatedGXObject();
				string relatedGxObjectQualifiedName = (object)gxObject != null ? gxObject.QualifiedNameString : string.Empty;
				// When no object is set, the caption gets an empty name and the word "object" in
				// place of a type description.
				return string.Format(LanviRa.Resources.Messages.OpenGXObject, relatedGxObjectQualifiedName, gxObject?.TypeDescriptor?.Description?.ToLowerInvariant() ?? "object");
			}
		}

		private KBObject GetRelatedGXObject()
		{
			// The property is read as a general KBObject, so no component type is required here.
			return this.BaseElement.Attributes.GetPropertyValue<KBObject>("contentWebComponent");
		}

		public override void Exec(CommandData cmdData)
		{
			// The property is read again at execution time rather than reusing the value used for
			// the caption.
			UIServices.DocumentManager.OpenDocument(this.GetRelatedGXObject(), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Hidden rather than disabled, so elements without a component show no entry at all.
			if (this.GetRelatedGXObject() != null)
			{
				status.State = CommandState.Enabled;
				return;
			}

			status.State = CommandState.Hidden;
		}
	}
}
