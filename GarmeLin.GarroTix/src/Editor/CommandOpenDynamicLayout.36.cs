/*
 * Opens the KB object held in the selected pattern element's "dynamicLayout" attribute through the
 * document manager, using default open options. Exec casts BaseElement to PatternInstanceElement
 * before reading the attribute.
 */
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common;

using Jalnora.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement gridElement = this.BaseElement as PatternInstanceElement;
			KBObject dynamicLayout = gridElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout");
			IDocumentManagerService docMgr = Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager;

			docMgr.OpenDocument(dynamicLayout, new Jalnora.Architecture.UI.Framework.Services.OpenDocumentOptions());
		}
	}
}
