/*
 * Adds an "Open Object" command to the pattern editor that reads the object stored under the
 * element's "gxobject" attribute and opens it through UIServices.DocumentManager with default
 * OpenDocumentOptions.
 */
using System;

// Common framework
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;

// Obsolete
using Artech.Packages.Patterns.Actions.ActionsCommands;
using Artech.Packages.Patterns.Visualization.Arrangement.Tabular.Columns;

//Packages.Patterns
using Artech.Packages.Patterns.Actions;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Visualization.Layout;
using Artech.Packages.Patterns.Virtualization;
using Artech.Packages.Patterns.Visualization;

// Architecture
using Artech.Architecture.Common.Attributes;     //GxAttribute
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Attributes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
//

using SELDAZO.Patterns.FendaVio.Actions;
using SELDAZO.Patterns.FendaVio.Actions.Dispatcher;


using SELDAZO.Patterns.FendaVio.Resources;
using Artech.Common.Properties;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand
	{
		#region PatternEditorCommand overrides
		/// <summary>
		/// Query is not overridden here, so whether the command is shown or enabled is left to
		/// PatternEditorCommand.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			PropertiesObject patternInstanceElementAttributes = this.BaseElement.Attributes;

			// The as-cast gives null when the attribute holds anything other than a WebPanel, and
			// that null is passed on to OpenDocument unchanged.
			Jalnora.Genexus.Common.Objects.WebPanel refObject = patternInstanceElementAttributes["gxobject"] as Jalnora.Genexus.Common.Objects.WebPanel;

			UIServices.DocumentManager.OpenDocument(refObject, new OpenDocumentOptions());
		}

		public override string Text
		{
			get { return "Open Object"; }
		}
		#endregion
	}
}
