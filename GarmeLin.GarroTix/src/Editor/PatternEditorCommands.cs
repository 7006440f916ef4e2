/*
 * Provides editor commands for pattern instance elements. Each command takes its menu text from
 * resources, acts on its BaseElement in Exec, and in most of them Query sets its visibility. One
 * command switches an element between grid and dynamic-layout rendering through a selection dialog
 * and PatternDynamicLayoutHelper. The other commands open a KB object that is read from the
 * element's properties in the document manager.
 */
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			GridRenderEnum gridRenderType = GridRenderEnum.Grids;
			DynamicLayoutDefinition layoutDefinition = null;

			PatternInstanceElement rootElement = (PatternInstanceElement)BaseElement.Instance.PatternPart.RootElement;
			// Only the exact string "Responsive Web Design" selects ResponsiveWebDesign. Any other
			// value of webFormDefaults, null included, falls to AbstractLayout.
			WebFormGenerators_Enum webFormGenerator = rootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design"
				? WebFormGenerators_Enum.ResponsiveWebDesign
				: WebFormGenerators_Enum.AbstractLayout;

			PatternInstanceElement instanceElementAsParent = (PatternInstanceElement)BaseElement.Parent;
			// The render is simple when the element is itself an Attributes node, or when no child
			// of its parent is one. For example, a LayoutContent whose parent also holds an
			// Attributes child is not simple.
			bool isSimpleRender = BaseElement.Type == "Attributes" || instanceElementAsParent.Children.All(c => c.Type != "Attributes");

			SelectGridRenderDialog f = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGenerator, false, isSimpleRender, true);
			f.ShowDialog();
			// Cancelling or closing the dialog returns before any conversion, so the element is
			// left unchanged.
			if (f.DialogResult != DialogResult.OK)
			{
				return;
			}

			// A direct cast, so a selected layout of another non-null type throws
			// InvalidCastException here.
			layoutDefinition = (DynamicLayoutDefinition)f.SelectedLayout;
			gridRenderType = f.GridRenderEnum;

			// The chosen render and the element's current type together pick the helper call. A
			// LayoutContent element targeted at a dynamic layout is re-laid out, and an Attributes
			// element is converted from grid. Choosing Grids converts only LayoutContent back to a
			// grid. Every other combination changes nothing.
			if (gridRenderType == GridRenderEnum.DynamicLayout)
			{
				if (BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(this.BaseElement, layoutDefinition.DynamicLayoutObject);
				}
				else if (BaseElement.Type == "Attributes")
				{
					PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(this.BaseElement, layoutDefinition.DynamicLayoutObject);
				}
			}
			else if (gridRenderType == GridRenderEnum.Grids)
			{
				if (BaseElement.Type == "LayoutContent")
				{
					PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(this.BaseElement);
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The cast assumes the parent is a PatternInstanceElement and throws otherwise, as in
			// Exec.
			PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;

			// An Attributes element is hidden once a sibling LayoutContent exists. All other
			// elements stay enabled.
			if (this.BaseElement.Type == "Attributes" && parent.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Invisible;
				return;
			}
			else
			{
				status.State = CommandState.Enabled;
				return;
			}
		}
	}

	internal class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdOpenSummaryPanel;
			}
		}
		public override void Exec(CommandData cmdData)
		{
			KBObjectReference summaryPanelReference = this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference");
			// The reference is resolved against the model of the element's pattern instance.
			KBObject summaryPanel = summaryPanelReference.GetKBObject((this.BaseElement.Instance as KBObject).Model);
			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			KBObjectReference summaryPanelReference = this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference");
			// Query only hides the command when the reference is null. Otherwise it leaves the
			// status as it was given.
			if (summaryPanelReference == null)
			{
				status.State = CommandState.Invisible;
			}
		}
	}

	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.CommandOpenPopOverPanel;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel popOverPanel = this.BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent");
			UIServices.DocumentManager.OpenDocument(popOverPanel, new OpenDocumentOptions());
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Visibility depends on the webComponentReference property, while Exec reads and opens
			// the separate webComponent property.
			if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
			{
				status.State = CommandState.Invisible;
			}
		}
	}

	internal class CommandOpenDynamicLayout : PatternEditorCommand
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
			// Opens the KB object held in the element's dynamicLayout property, with default
			// options.
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		} 
	}
}
