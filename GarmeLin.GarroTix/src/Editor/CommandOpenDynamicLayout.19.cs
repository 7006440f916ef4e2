/*
 * Opens, in an editor document with default options, the KB object stored in the pattern instance
 * element's "dynamicLayout" property.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Editor;
using Jalnora.SELDAZO.UI.Editors;
using System.Windows.Forms;
using LanviRa.HelpersUtils;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text {
			get { return Resources.Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(CommandData cmdData) {
            // BaseElement must be a PatternInstanceElement; if it is a non-null element of any
            // other type, the cast throws InvalidCastException.
            UIServices.DocumentManager.OpenDocument(((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}					
	}
}
