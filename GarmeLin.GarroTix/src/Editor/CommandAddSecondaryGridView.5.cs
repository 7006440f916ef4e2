/*
 * Adds a secondary grid view to a pattern instance by letting the user pick a grid rendering
 * layout in a dialog. Exec and Query both resolve the root element the same way: the element
 * itself, or its parent when the command is invoked on an "Attributes" node. Query enables the
 * command only when that root already has layout content. Exec chooses the dialog's rendering
 * engine from the root's "webFormDefaults" property before showing it.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Genexus.MainStructure;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.Commands;
using Artech.Packages.Patterns.Objects.Actions.ProposalRules;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections.Rules;
using Artech.Common.Framework.Selection;
using System.Windows.Forms;
using Artech.Common.Framework.Services;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Genexus.DynamicLayout;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddSecondaryGridView : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.CmdAddSecondaryGridView;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement rootElement;
			// An "Attributes" node is not the root, so its parent is used; any other base element
			// is treated as the root directly.
			if (BaseElement.Type == "Attributes")
			{
				rootElement = BaseElement.Parent as PatternInstanceElement;
			}
			else
			{
				rootElement = BaseElement as PatternInstanceElement;
			}

			DynamicLayoutDefinition secondaryLayout = null;
			Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum renderingEngine;
			// Only the exact string "Responsive Web Design" selects GAM_CONTAINER; any other
			// value, including a missing one, falls through to GAM_FLEX.
			if (((Jalnora.Common.Properties.PropertiesObject)rootElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				renderingEngine = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.GAM_CONTAINER;
			}
			else
			{
				renderingEngine = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.GAM_FLEX;
			}
			SelectGridRenderDialog dlg = new SelectGridRenderDialog((rootElement.Instance as KBObject).Model, renderingEngine, false, false, true);
			// On Cancel nothing is added and the instance is left unchanged.
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				secondaryLayout = dlg.SelectedLayout;
				// The layout's dynamic layout object, not the layout definition itself, is what
				// gets attached as the secondary view.
				PatternDynamicLayoutHelper.AddSecondaryView(rootElement, secondaryLayout.DynamicLayoutObject);
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement rootElement;
			if (BaseElement.Type == "Attributes")
			{
				rootElement = BaseElement.Parent as PatternInstanceElement;
			}
			else
			{
				rootElement = BaseElement as PatternInstanceElement;
			}

			// The command is enabled only when at least one child has type "LayoutContent"; a root
			// with no children disables it.
			if (rootElement.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Enabled;
			}
			else
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
