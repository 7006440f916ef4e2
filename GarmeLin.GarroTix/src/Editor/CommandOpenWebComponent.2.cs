#region Imports

using System;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;


#endregion

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Opens the web component stored in the element's contentWebComponent property.
	/// </summary>
	internal class CommandOpenWebComponent : PatternEditorCommand
	{
		/// <summary>
		/// This method must return the item's text. This text will appear in the Patterns Browser, whenever this command
		/// is included in a group which is included in a tab, in a PatternEmittedElement or PatternInstanceElement
		/// If you do not want that behaviour, the return value should be empty ("").
		/// </summary>
		public override String Text
		{
			get
			{
				KBObject contentGXObject = GetRelatedGXObject();
				// With no linked object, the name is empty and the type falls back to "object", so
				// the text still formats.
				return string.Format(Messages.OpenGXObject, (contentGXObject != null ? contentGXObject.QualifiedNameString : string.Empty), (contentGXObject?.TypeDescriptor?.Description?.ToLowerInvariant() ?? "object"));
			}
		}

		private KBObject GetRelatedGXObject()
		{
			return this.BaseElement.Attributes.GetPropertyValue<KBObject>("contentWebComponent");
		}

		/// <summary>
		/// This method is called when the associated item is selected in the Patterns Browser.
		/// </summary>
		/// <param name="cmdData">Commands related data. This fields exists for coherence with Genexus Environment</param>
		public override void Exec(CommandData cmdData)
		{
			// Query disables this command when the link is null, so Exec expects a non-null object
			// here.
			UIServices.DocumentManager.OpenDocument(GetRelatedGXObject(), new OpenDocumentOptions());
		}

		/// <summary>
		/// The command is enabled only while the contentWebComponent property holds an object.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (GetRelatedGXObject() != null)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Disabled;
		}
	}
}
