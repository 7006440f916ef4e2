/*
 * Switches a pattern element between a responsive dynamic layout and a plain attribute list. Exec
 * uses the root's webFormDefaults setting to choose the generator family for the grid render
 * dialog, then shows the dialog. On OK it either points layout content at the chosen dynamic
 * layout, or replaces the element with a new attributes list built from the related transaction's
 * root attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdChangeGridLayout;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			GridRenderEnum gridRenderEnum;
			DynamicLayoutDefinition selectedDynamicLayout = null;

			WebFormGenerators_Enum webFormDefault;
			// Only the exact text "Responsive Web Design" selects the default generator; any other
			// value, including null, selects Angular.
			string strValue = BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults");

			if (strValue == "Responsive Web Design")
			{
				webFormDefault = WebFormGenerators_Enum.Default;
			}
			else
			{
				webFormDefault = WebFormGenerators_Enum.Angular;
			}

			SelectGridRenderDialog gridLayoutSelect = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormDefault, false, true, true);

			gridLayoutSelect.ShowDialog();

			// A cancelled dialog leaves the pattern instance untouched.
			if (gridLayoutSelect.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				selectedDynamicLayout = gridLayoutSelect.SelectedLayout;
				gridRenderEnum = gridLayoutSelect.GridRenderEnum;

				if (gridRenderEnum == GridRenderEnum.ResponsiveDynamicLayout)
				{
					PatternInstanceElement newLayoutContent = null;
					// An element that already holds layout content is retargeted in place, while
					// an attributes element is removed and replaced by a new layoutContent child
					// of the same parent.
					if (this.BaseElement.Type == "LayoutContent")
					{
						newLayoutContent = this.BaseElement;
						newLayoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", selectedDynamicLayout.DynamicLayoutObject);
						newLayoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
						PatternDynamicLayoutHelper.UpdateLayoutContent(newLayoutContent);
					}
					else if (this.BaseElement.Type == "Attributes")
					{
						PatternInstanceElement parent = this.BaseElement.Parent;
						parent.Children.Remove(this.BaseElement);
						newLayoutContent = parent.Children.AddNewElement("layoutContent");
					}

					newLayoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", selectedDynamicLayout.DynamicLayoutObject);
					newLayoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(newLayoutContent);
				}
				else if (gridRenderEnum == default(GridRenderEnum))
				{
					if (this.BaseElement.Type == "LayoutContent")
					{
						PatternInstanceElement parent = this.BaseElement.Parent;
						parent.Children.Remove(this.BaseElement);
						PatternInstanceElement newAttributes = parent.Children.AddNewElement("attributes");

						Transaction tr = ESResolversHelper.FindRelatedTransaction(parent);
						// If any root attribute is marked as a description, the description
						// attributes get both flags; otherwise only the first attribute does.
						bool setFirstAttributeToDesc = tr.Structure.Root.Attributes.Any((att => att.IsDescriptionAttribute));
						bool firstAtt = true;
						foreach (TransactionAttribute ta in tr.Structure.Root.Attributes)
						{
							PatternInstanceElement newAttribute = newAttributes.Children.AddNewElement("attribute");

							// Example: root attributes A, B (description) and C give true only to
							// B. With no description attribute, only A gets true, because firstAtt
							// is cleared after the first pass.
							bool isDescAttribute = setFirstAttributeToDesc ? ta.IsDescriptionAttribute : firstAtt;
							bool isMainAttribute = setFirstAttributeToDesc ? ta.IsDescriptionAttribute : firstAtt;

							newAttribute.Attributes.SetPropertyValue("attribute", ta.Attribute);
							newAttribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", isMainAttribute);
							newAttribute.Attributes.SetPropertyValue("showInExtraSmall", isDescAttribute);
							firstAtt = false;
						}
					}
				}
			}
		}
	}
}
