/*
 * Lets the user switch a pattern instance element between a plain attribute list and dynamic
 * layout content, as chosen in a grid render dialog. Exec shows the dialog and does nothing unless
 * it closes with OK. Choosing dynamic layout points a layoutContent element at the selected layout
 * and calls PatternDynamicLayoutHelper.UpdateLayoutContent; an Attributes element is first
 * replaced by a new layoutContent child of the same parent. Choosing Basic on a LayoutContent
 * element replaces it with an attributes element filled from the related transaction's root-level
 * attributes. Query disables the command on an Attributes element that already has a LayoutContent
 * sibling.
 */
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{

		public override string Text
		{
			get { return Patterns.GarroTix.Resources.Messages.CmdChangeGridLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			GridRenderEnum gridRender = GridRenderEnum.Basic;
			DynamicLayoutDefinition selectedLayout = null;

			Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum defaultGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Legacy;

			// The dialog's default generator stays Legacy unless the pattern root's
			// webFormDefaults property is exactly "Responsive Web Design".
			if ((BaseElement.Instance as PatternInstance).PatternPart.RootElement.Attributes.GetPropertyValue<String>("webFormDefaults") == "Responsive Web Design")
			{
				defaultGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.BootstrapDefault;
			}

			SelectGridRenderDialog dlg = new SelectGridRenderDialog(BaseElement.Instance.Model, defaultGenerator, false,
				BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);

			dlg.ShowDialog();

			if (dlg.DialogResult != System.Windows.Forms.DialogResult.OK)
				return;

			selectedLayout = dlg.SelectedLayout;
			gridRender = dlg.GridRenderEnum;

			if (gridRender == GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement instanceElem = null;

				if (BaseElement.Type == "LayoutContent")
				{
					instanceElem = BaseElement;
					instanceElem.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
					instanceElem.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", (-1));
					PatternDynamicLayoutHelper.UpdateLayoutContent(instanceElem);
				}
				else if (BaseElement.Type == "Attributes")
				{
					//changing the attributes element into a dynamic layout content.
					PatternInstanceElement parentOfBase = BaseElement.Parent as PatternInstanceElement;
					// The Attributes element is removed before the new layoutContent element is
					// added, so the parent ends up holding only the replacement.
					parentOfBase.Children.Remove(BaseElement);
					instanceElem = (PatternInstanceElement)parentOfBase.Children.AddNewElement("layoutContent");
				}

				instanceElem.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
				instanceElem.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", (-1));
				PatternDynamicLayoutHelper.UpdateLayoutContent(instanceElem);
				return;
			}

			// Only the Basic choice on a LayoutContent element continues from here. Any other
			// combination leaves the element unchanged.
			if (gridRender != GridRenderEnum.Basic || BaseElement.Type != "LayoutContent")
				return;

			//changing the dynamic layout back into a plain attributes element.
			PatternInstanceElement parent = BaseElement.Parent as PatternInstanceElement;
			parent.Children.Remove(BaseElement);
			PatternInstanceElement nextElem = (PatternInstanceElement)parent.Children.AddNewElement("attributes");
			var transaction = ESResolversHelper.FindRelatedTransaction(parent);
			TransactionLevel rootLevel = transaction.Structure.Root;

			// This is true if at least one root-level attribute is a description attribute.
			bool allATDescription = rootLevel.Attributes.Any(att => att.IsDescriptionAttribute);
			var att_visible = true;

			foreach (TransactionAttribute att in rootLevel.Attributes)
			{
				PatternInstanceElement attributeElem = (PatternInstanceElement)nextElem.Children.AddNewElement("attribute");
				// If any attribute is a description attribute, only description attributes are
				// marked visible. For A, B (description) and C, only B is marked. Otherwise only
				// the first attribute is marked, so A gets true and B and C get false.
				bool visible = allATDescription ? att.IsDescriptionAttribute : att_visible;
				attributeElem.Attributes.SetPropertyValue("attribute", att.Attribute);
				attributeElem.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", visible);
				attributeElem.Attributes.SetPropertyValue("showInExtraSmall", visible);
				att_visible = false;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement parent = BaseElement.Parent as PatternInstanceElement;

			if (BaseElement.Type == "Attributes" && parent.Children.Any(c => c.Type == "LayoutContent"))
				status.State = CommandState.Disabled;
			else
				status.State = CommandState.Enabled;
		}
	}
}
