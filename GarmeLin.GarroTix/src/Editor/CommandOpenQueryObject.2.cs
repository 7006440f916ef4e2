/*
 * Adds a pattern editor command that opens the query object linked to the selected element. It
 * reads a reference from the element's attribute property bag through the shared query object
 * property and resolves it in the instance's model. It turns itself off when no reference is
 * stored.
 */
using LanviRa.Resources;using LanviRa.Utils.PropertiesDefinition;using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;


namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Editor command that opens the query object held in the LanviRa query object property of the
	/// instance.
	/// </summary>
	internal class CommandOpenQueryObject : PatternEditorCommand
	{
		public override string Text
		{
			get {return Messages.CmdOpenQueryObject;} 
		}

		public override void Exec(CommandData cmdData)
		{
			// The reference is read again on each run and resolved against the model of the
			// element's instance, then opened with default document options.
			UIServices.DocumentManager.OpenDocument(((K2BObjectReference) Jalnora.SELDAZO.Common.QueryObjectProperty.Instance.GetValue((IPropertyBag)BaseElement.Attributes)).GetKBObject(BaseElement.Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// With no stored reference the command is shown disabled; otherwise the state is left
			// as the caller set it.
			if (((K2BObjectReference)Jalnora.SELDAZO.Common.QueryObjectProperty.Instance.GetValue((IPropertyBag)BaseElement.Attributes)) == null)
				status.State = CommandState.Disabled;
		}
	}
}
