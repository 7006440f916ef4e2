/*
 * Lets the user switch a pattern instance's grid between a responsive dynamic layout and a classic
 * attribute list. Exec reads the root element's webFormDefaults to pick the generator and shows
 * the grid render dialog. On OK it either points a layout content element at the chosen dynamic
 * layout, or replaces the layout content with an attributes element filled from the related
 * transaction's root level. Query hides the command on an attributes element that already has a
 * layout content sibling.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
    class CommandChangeGridLayout : PatternEditorCommand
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
			var isLayoutContent = BaseElement.Type == "LayoutContent";
			var isAttributesPart = BaseElement.Type == "Attributes";
			var webFormDefaults = BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults");
			// Only the exact value "Responsive Web Design" selects the abstract layout generator;
			// any other value, null included, falls back to the classic theme generator.
			var generator = webFormDefaults == "Responsive Web Design" ? WebFormGenerators_Enum.AbstractLayoutGeneratorName : WebFormGenerators_Enum.ThemeClassicGeneratorName;

			//Select Layout
			var selectLayout = new SelectGridRenderDialog(
				(KBModel)BaseElement.Instance.Model,
				generator,
				false,
				isAttributesPart || BaseElement.Parent.Children.All(c => c.Type != "Attributes"),
				true);

			selectLayout.ShowDialog();
			// Cancelling or closing the dialog leaves the instance untouched.
			if (selectLayout.DialogResult != DialogResult.OK)
				return;

			DynamicLayoutDefinition selectedLayoutDefinition = selectLayout.SelectedLayout;
			var selectedRender = selectLayout.GridRenderEnum;
			if (selectedRender == GridRenderEnum.Responsive)
			{
				PatternInstanceElement layoutContentElement = null;
				if (isLayoutContent)
				{
					layoutContentElement = BaseElement;
					layoutContentElement.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayoutDefinition.DynamicLayoutObject);
					layoutContentElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentElement);
				}
				else if (isAttributesPart)
				{
					var parent = BaseElement.Parent;
					// The attributes element is removed before the new layout content is added, so
					// the parent ends up with the layout content in its place.
					parent.Children.Remove(BaseElement);
					layoutContentElement = parent.Children.AddNewElement("layoutContent");
				}
				// Both branches leave layoutContentElement pointing at the element that receives
				// the selected layout reference.
				layoutContentElement.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayoutDefinition.DynamicLayoutObject);
				layoutContentElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentElement);
			}
			else if (selectedRender == GridRenderEnum.Classic && isLayoutContent)
			{
				//Delete Layout content
				var parent = BaseElement.Parent;
				parent.Children.Remove(BaseElement);
				var content = parent.Children.AddNewElement("attributes");
				// The cast expects the related object of the parent to be a transaction.
				var transaction = (Transaction)ESResolversHelper.FindRelatedTransaction(parent);
				var level = transaction.Structure.Root;
				// Example: root attributes A, B and C, with only B a description attribute, give B
				// as the only visible column; with no description attribute, only the first, A, is
				// visible.
				bool showInExtraSmall = level.Attributes.Any(att => att.IsDescriptionAttribute);
				bool isFirst = true;
				foreach (TransactionAttribute att in level.Attributes)
				{
					var attribute = content.Children.AddNewElement("attribute");

					bool visible = showInExtraSmall ? att.IsDescriptionAttribute : isFirst;

					attribute.Attributes.SetPropertyValue("attribute", att.Attribute);
					attribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", visible);
					attribute.Attributes.SetPropertyValue("showInExtraSmall", visible);
					isFirst = false;
				}
			}
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			var parent = BaseElement.Parent;
			// Hiding the command here keeps it off an attributes element once a layout content
			// sibling exists; every other element gets it enabled.
			if (BaseElement.Type == "Attributes" && parent.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Invisible;
				return;
			}
			status.State = CommandState.Enabled;
		}
	}
}
