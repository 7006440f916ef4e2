/*
 * Pattern-editor command that switches a grid element between a dynamic-layout form and a plain
 * list of attributes. Exec shows a grid-render selection dialog seeded with the instance's
 * web-form default, and cancelling it changes nothing. Choosing CustomSkin points a layoutContent
 * element at the chosen dynamic layout, first replacing an attributes element if that was the
 * selection. Choosing the default render on a layoutContent element replaces it with an attributes
 * element rebuilt from the related transaction's root-level attributes.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement dynamicLayoutElement = null;
			GridRenderEnum gridRender;
			DynamicLayoutDefinition result;

			// Only the exact value "Responsive Web Design" on the pattern root's webFormDefaults
			// property gives Responsive; any other value, including an unset one, falls back to
			// Standard.
			WebFormGenerators_Enum defaultLayoutGenerator =
				((BaseElement.Instance as PatternInstance).PatternPart.RootElement.Attributes as PropertiesObject)
				.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design"
					? WebFormGenerators_Enum.Responsive
					: WebFormGenerators_Enum.Standard;

			SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(
				BaseElement.Instance.Model,
				defaultLayoutGenerator,
				false, true);

			if (selectGridRenderDialog.ShowDialog() != DialogResult.OK)
				return;

			result = selectGridRenderDialog.SelectedLayout;

			gridRender = selectGridRenderDialog.GridRenderEnum;

			if (gridRender == GridRenderEnum.CustomSkin)
			{
				if (BaseElement.Type == "LayoutContent")
				{
					dynamicLayoutElement = BaseElement;

					dynamicLayoutElement.Attributes.SetPropertyValue(
						"dynamicLayoutReference",
						result.DynamicLayoutObject);

					dynamicLayoutElement.Attributes.SetPropertyValue(
						"lastDynamicLayoutStructureVersionNumber",
						-1);

					PatternDynamicLayoutHelper.UpdateLayoutContent(dynamicLayoutElement);
				}
				else if (BaseElement.Type == "Attributes")
				{
					// The attributes element is replaced by a fresh layoutContent under the same
					// parent, which the shared statements below then fill in.
					PatternInstanceElement parentElement = BaseElement.Parent;

					parentElement.Children.Remove(this.BaseElement);

					dynamicLayoutElement = parentElement.Children
						.AddNewElement("layoutContent");
				}

				dynamicLayoutElement.Attributes.SetPropertyValue(
					"dynamicLayoutReference",
					result.DynamicLayoutObject);

				dynamicLayoutElement.Attributes.SetPropertyValue(
					"lastDynamicLayoutStructureVersionNumber",
					-1);

				PatternDynamicLayoutHelper.UpdateLayoutContent(dynamicLayoutElement);
				return;
			}

			// From here on, only the enum's default value on a layoutContent element has any
			// effect; every other combination leaves the instance unchanged.
			if (gridRender != default(GridRenderEnum) || BaseElement.Type != "LayoutContent")
				return;

			PatternInstanceElement layoutParentElement = BaseElement.Parent;

			layoutParentElement.Children.Remove(this.BaseElement);

			PatternInstanceElement attributesElement = layoutParentElement.Children
				.AddNewElement("attributes");

			Transaction transactionElement = ResolversHelper.FindRelatedTransaction(layoutParentElement);

			bool hasDescriptionAttribute = transactionElement.Structure.Root.Attributes.Any(att => att.IsDescriptionAttribute);

			bool allowRuntimeColumnSelection = true;

			foreach (TransactionAttribute transactionAttribute in transactionElement.Structure.Root.Attributes)
			{
				PatternInstanceElement panelAttributesElement =
					attributesElement.Children.AddNewElement("attribute");

				// If the transaction has a description attribute, only description attributes get
				// true. If it has none, only the first attribute gets true, because the flag is
				// cleared after each pass. For attributes A, B, C with B as the description
				// attribute, the values are false, true, false; with no description attribute they
				// are true, false, false.
				bool showInExtraSmall = hasDescriptionAttribute ? transactionAttribute.IsDescriptionAttribute : allowRuntimeColumnSelection;

				panelAttributesElement.Attributes.SetPropertyValue("attribute", transactionAttribute.Attribute);

				panelAttributesElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", showInExtraSmall);

				panelAttributesElement.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);

				allowRuntimeColumnSelection = false;
			}
		}
	}
}
