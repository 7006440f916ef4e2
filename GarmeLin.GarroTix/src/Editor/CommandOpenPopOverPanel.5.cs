/*
 * Opens the WebPanel held in the element's "webComponent" property, and disables the command when
 * the element's "webComponentReference" property is null.
 */
#region Imports DIRECTIVES

using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;

#endregion

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CommandOpenPopOverPanel;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(((PatternInstanceElement)BaseElement).Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		/// <summary>
		/// Only the disabling case is set here; when a reference exists, status.State keeps
		/// whatever value it had on entry. The check reads the reference property, while Exec opens
		/// the separate "webComponent" value.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement element = (PatternInstanceElement)BaseElement;
			if (element.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
		}
	}
}
