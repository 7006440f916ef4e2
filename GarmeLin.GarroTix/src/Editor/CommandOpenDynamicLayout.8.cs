/*
 * Adds an editor command that opens the knowledge-base object held in the element's
 * "dynamicLayout" attribute in the IDE document manager. The command text comes from the GarroTix
 * resource messages.
 */
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

using Artech.Common.Framework.Commands;
using Artech.Common.Framework.UI;
using Artech.Common.Helpers.Errors;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.UI;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Enumerations;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;

using Artech.Packages.Patterns.Custom;

using GeneXus.Utils;
using GarmeLin.GarroTix.Resources;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			// The attribute is read as a KBObject at run time and passed straight to OpenDocument
			// with default options.
			UIServices.DocumentManager.OpenDocument(
				(BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout")),
				new OpenDocumentOptions());

		}

	}
}
