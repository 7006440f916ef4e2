/*
 * Editor command that asks the user for a grid render and layout, then rebuilds the selected
 * pattern element to match. The web form default on the pattern's root element decides which
 * generator the dialog offers. A responsive choice leaves a layoutContent element that points to
 * the chosen dynamic layout and is refreshed by the helper. A classic choice on layout content
 * swaps it for an attributes element filled from the related transaction's root level. Cancelling
 * the dialog changes nothing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using GarmeLin.GarroTix.Resources;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.WorkWithDevices.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override String Text 
		{
			get 
			{ 
				return Messages.CmdChangeGridLayout; 
			} 
		}

		public override void Exec(CommandData cmdData)
		{
			DynamicLayoutDefinition dl = null;
			GridRenderEnum gridRender = GridRenderEnum.ClassicGrid;
			WebFormGenerators_Enum frw;

			// Only this exact text selects Bootstrap; any other value, including a missing one,
			// falls back to WorkWithPlusWeb.
			if (this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				frw = WebFormGenerators_Enum.Bootstrap;
			}
			else
			{
				frw = WebFormGenerators_Enum.WorkWithPlusWeb;
			}
			var gridRenderDialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, frw, false, true);
			gridRenderDialog.ShowDialog();
			// Any result other than OK, such as closing the dialog, exits before the element tree
			// is touched.
			if (gridRenderDialog.DialogResult != DialogResult.OK)
				return;

			dl = gridRenderDialog.SelectedLayout;
			gridRender = gridRenderDialog.GridRenderEnum;

			if (gridRender == GridRenderEnum.ResponsiveGrid)
			{
				PatternInstanceElement layoutContent = null;
				if (this.BaseElement.Type == "LayoutContent")
				{
					layoutContent = (PatternInstanceElement) this.BaseElement;
					layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dl.DynamicLayoutObject);
					layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
				}
				else if (this.BaseElement.Type == "Attributes")
				{
					// An Attributes element is removed and a new layoutContent element is added
					// under the same parent in its place.
					var parent = this.BaseElement.Parent;
					parent.Children.Remove((PatternInstanceElement) this.BaseElement);
					layoutContent = (PatternInstanceElement) parent.Children.AddNewElement("layoutContent");
				}

				// Whichever branch ran, the layout content now references the selected dynamic
				// layout object before the helper updates its contents.
				layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dl.DynamicLayoutObject);
				layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
				return;
			}

			// A ClassicGrid choice on an Attributes element falls through both branches, so
			// nothing is changed.
			if (gridRender == GridRenderEnum.ClassicGrid && this.BaseElement.Type == "LayoutContent")
			{
				var parent = this.BaseElement.Parent;
				parent.Children.Remove((PatternInstanceElement)this.BaseElement);

				var attributes = (PatternInstanceElement)parent.Children.AddNewElement("attributes");
				var transaction = (Transaction)ResolversHelper.FindRelatedTransaction(parent);
				var root = (TransactionLevel)transaction.Structure.Root;
				// If any root attribute is a description attribute, only those attributes get both
				// flags set to true; otherwise only the first attribute does. For example, Id,
				// Name (description) and Price give true only to Name; with no description
				// attribute, only Id is true.
				bool lstHaveDescription = root.Attributes.Any(att => att.IsDescriptionAttribute);
				bool first = true;
				foreach (var att in root.Attributes)
				{
					var attribute = (PatternInstanceElement)attributes.Children.AddNewElement("attribute");
					Boolean showInExtraSmall = lstHaveDescription ? att.IsDescriptionAttribute : first;
					Boolean allowRuntimeColumnSelection = lstHaveDescription ? att.IsDescriptionAttribute : first;
					attribute.Attributes.SetPropertyValue("attribute", att.Attribute);
					attribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelection);
					attribute.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
					first = false;
				}
			}
		}
	}
}
