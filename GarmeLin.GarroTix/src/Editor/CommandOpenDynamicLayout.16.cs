/*
 * Opens the knowledge base object held in the selected pattern element's "dynamicLayout" property
 * in the document manager, using default open options.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;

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
			PatternInstanceElement element = (PatternInstanceElement) this.BaseElement;

			// The property is read directly as a KBObject, without resolving a reference through
			// the model.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)element.Attributes).GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
