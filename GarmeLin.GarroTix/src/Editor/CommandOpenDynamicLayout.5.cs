/*
 * Opens, in the document manager, the KBObject held in the selected pattern element's
 * "dynamicLayout" property, using default open options.
 */
#region Imports DIRECTIVES

using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

#endregion

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdOpenDynamicLayout;
			}
		}

		/// <summary>
		/// BaseElement is cast to PatternInstanceElement, so the command must be attached to such
		/// an element.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}


	}
}
