/*
 * An editor command that opens, through the document manager, the knowledge base object stored in
 * the selected pattern element's dynamicLayout property. Its menu text comes from the resource
 * messages.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using GarmeLin.GarroTix.Resources;
using Artech.Common.Framework.Selection;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Components;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Artech.Packages.Patterns.Custom;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Misc;
using Jalnora.SELDAZO.ObjectDesigner.BaseClasses;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils;


namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdOpenDynamicLayout;
			}
		} 
		
		public override void Exec(CommandData cmdData)
		{
			// The property is read as a KBObject and passed straight to OpenDocument with default
			// options.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
