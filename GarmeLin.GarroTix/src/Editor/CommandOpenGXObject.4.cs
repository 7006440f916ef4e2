/*
 * Opens the knowledge base object that is stored in the "gxobject" property of the selected
 * pattern element. Text builds a caption from that object's qualified name and type. Query hides
 * the command when the property is empty, so the command only appears for elements that point to
 * an object.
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
	internal class CommandOpenGXObject : PatternEditorCommand
	{
		public override string Text
		{
			get 
			{
				KBObject gxObject = this.GetRelatedGXObject();
				// The cast to object makes this a plain reference check rather than a call to any
				// overloaded equality operator. A missing object gives an empty name.
				string relatedGxObjectQualifiedName = (object)gxObject != null ? gxObject.QualifiedNameString : string.Empty;
				// The type description is lower-cased for the caption, and "object" is used when
				// the object or its descriptor is absent.
				return string.Format(LanviRa.Resources.Messages.OpenGXObject, relatedGxObjectQualifiedName, gxObject?.TypeDescriptor?.Description?.ToLowerInvariant() ?? "object");
			}
		}

		private KBObject GetRelatedGXObject()
		{
			// All three members read the property again, so each one sees the element's current
			// value.
			return this.BaseElement.Attributes.GetPropertyValue<KBObject>("gxobject");
		}

		public override void Exec(CommandData cmdData)
		{
			// OpenDocument gets the property value as read right now, using default open options.
			UIServices.DocumentManager.OpenDocument(this.GetRelatedGXObject(), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled only when the property holds an object and hidden otherwise,
			// never merely disabled.
			if (this.GetRelatedGXObject() != null)
			{
				status.State = CommandState.Enabled;
				return;
			}

			status.State = CommandState.Hidden;
		}
	}
}
