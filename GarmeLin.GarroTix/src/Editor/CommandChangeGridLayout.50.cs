/*
 * Switches a pattern instance's grid element between a dynamic-layout rendering and a plain
 * attribute grid. The root element's webFormDefaults setting picks RWD or SAT for the selection
 * dialog, and cancelling the dialog returns without changing anything. If the user chooses layout
 * content, a layoutContent element is pointed at the chosen dynamic layout, its version marker is
 * reset to -1, and its content is refreshed. If the user chooses a grid while a layoutContent
 * element is selected, that element is replaced by an attributes element filled from the related
 * transaction's root level.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Artech.Common.Collections;
	using Artech.Common.Framework.Commands;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using System;
	using System.Linq;
	using System.Windows.Forms;

	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text { get => Resources.Messages.CmdChangeGridLayout; }

		public override void Exec(CommandData cmdData)
		{
			DynamicLayoutDefinition dynamicLayout = null;
			GridRenderEnum gridEnum = GridRenderEnum.Grid;
			PatternInstanceElement gridElement = null;

			// Only an exact match of "Responsive Web Design" selects RWD; any other value selects
			// SAT.
			WebFormGenerators_Enum dynamicEnum = this.BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.RWD : WebFormGenerators_Enum.SAT;
			SelectGridRenderDialog selectRenderStyle = new SelectGridRenderDialog(this.BaseElement.Instance.Model, dynamicEnum, false, true);

			// Any result other than OK returns here, so the instance is only edited after a
			// confirmed choice.
			if (selectRenderStyle.ShowDialog() == DialogResult.OK)
			{
				dynamicLayout = (DynamicLayoutDefinition)selectRenderStyle.SelectedLayout;
				gridEnum = selectRenderStyle.GridRenderEnum;
			}
			else
			{
				return;
			}

			if (gridEnum == GridRenderEnum.LayoutContent)
			{
				if (this.BaseElement.Type == "LayoutContent")
				{
					gridElement = this.BaseElement;
					gridElement.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
					gridElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(gridElement);
				}
				else if (this.BaseElement.Type == "Attributes")
				{
					// An Attributes element is replaced rather than edited: it is removed from its
					// parent's children, and a new layoutContent sibling is added in its place.
					var layoutElements = this.BaseElement.Parent.Children;
					layoutElements.Remove(this.BaseElement);
					gridElement = layoutElements.AddNewElement("layoutContent");
				}
				// This runs after either branch, so the reference and the -1 version marker go
				// onto whichever element gridElement now holds.
				gridElement.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
				gridElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(gridElement);
			}
			else if (gridEnum == GridRenderEnum.Grid && this.BaseElement.Type == "LayoutContent")
			{
				PatternInstanceElement parentElement = this.BaseElement.Parent;
				var layoutElements = parentElement.Children;
				layoutElements.Remove(this.BaseElement);
				var attributesElement = layoutElements.AddNewElement("attributes");

				// The columns come from the root level of the transaction resolved from the
				// parent, because BaseElement has just been removed from the parent's children.
				TransactionLevel level = (TransactionLevel)ResolversHelper.FindRelatedTransaction(parentElement).Structure.Root;
				// When the level has any description attribute, only description attributes get
				// both flags true. Otherwise only the first attribute does, because showAtt drops
				// to false after the first pass. For example, Id, Name (description), Date flags
				// only Name, while Id, Date with no description attribute flags only Id.
				bool isLevelHeader = level.Attributes.Any(att => att.IsDescriptionAttribute);
				bool showAtt = true;
				foreach (TransactionAttribute att in level.Attributes)
				{
					var GridAttrElement = attributesElement.Children.AddNewElement("attribute");
					bool showAttInExtraSmalls = isLevelHeader ? att.IsDescriptionAttribute : showAtt;
					bool allowRuntimeColumnSelection = isLevelHeader ? att.IsDescriptionAttribute : showAtt;
					GridAttrElement.Attributes.SetPropertyValue("attribute", att.Attribute);
					GridAttrElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelection);
					GridAttrElement.Attributes.SetPropertyValue("showInExtraSmall", showAttInExtraSmalls);
					showAtt = false;
				}
			}
			return;
		}
	}
}
