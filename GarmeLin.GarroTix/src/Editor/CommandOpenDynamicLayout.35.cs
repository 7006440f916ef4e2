/*
 * Opens the KB object stored in the selected pattern instance element's dynamicLayout property in
 * the document manager, with default open options, under a menu text taken from the
 * CmdOpenDynamicLayout message resource.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Editor;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text 
		{
			get { return Resources.Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument((BaseElement as PatternInstanceElement).Attributes.GetPropertyValue<Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}

}
