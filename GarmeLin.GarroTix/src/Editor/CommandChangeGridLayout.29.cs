/*
 * Lets the user switch a pattern-instance element between a grid of transaction attributes and a
 * dynamic layout. Exec picks a standard or responsive generator from the instance root's
 * webFormDefaults property and shows a render dialog. Depending on the choice, it either points a
 * layoutContent element at the selected layout, or swaps the element under its parent for the
 * other kind. Query hides the command on an Attributes element that already has a LayoutContent
 * sibling.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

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
			// Only the exact value "Responsive Web Design" selects Responsive; any other value
			// yields Standard.
			WebFormGenerators_Enum webFormGenerators_Enum = ((PropertiesObject)this.BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ?
				WebFormGenerators_Enum.Responsive :
				WebFormGenerators_Enum.Standard;
			// The fourth argument is true when the command runs on an Attributes element or when
			// no sibling has type Attributes; a LayoutContent beside an Attributes sibling gets
			// false.
			SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(this.BaseElement.Instance.Model, webFormGenerators_Enum, false, this.BaseElement.Type == "Attributes" || ((PatternInstanceElement)this.BaseElement.Parent).Children.All(
				(PatternInstanceElement c) => c.Type != "Attributes"), true);
			// Any result other than OK leaves the instance unchanged.
			if (selectGridRenderDialog.ShowDialog() != DialogResult.OK)
				return;
			GridRenderEnum gridRenderEnum = selectGridRenderDialog.GridRenderEnum;
			// The cast runs before the render check, so the selected layout must be a
			// DynamicLayoutDefinition or null whichever render is chosen, otherwise it throws.
			DynamicLayoutDefinition dynamicLayoutDefinition = (DynamicLayoutDefinition)selectGridRenderDialog.SelectedLayout;

			if (gridRenderEnum == GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement myself = null;
				// A LayoutContent element is retargeted in place at the chosen layout.
				if (this.BaseElement.Type == "LayoutContent")
				{
					myself = this.BaseElement;
					myself.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutDefinition.DynamicLayoutObject);
					myself.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(myself);
				}
				else if (this.BaseElement.Type == "Attributes")
				{
					PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
					// An Attributes element is replaced: it is removed and a new layoutContent
					// child of the same parent receives the layout settings below.
					parent.Children.Remove(this.BaseElement);
					myself = (PatternInstanceElement)((PatternInstanceElementChildren)parent.Children).AddNewElement("layoutContent");
				}
				myself.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutDefinition.DynamicLayoutObject);
				myself.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(myself);
			}
			else if (gridRenderEnum == GridRenderEnum.Grid && this.BaseElement.Type == "LayoutContent")
			{
				PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
				parent.Children.Remove(this.BaseElement);
				PatternInstanceElement attributesElement = (PatternInstanceElement)((PatternInstanceElementChildren)parent.Children).AddNewElement("attributes");
				// The new attribute list mirrors the root level of the transaction related to the
				// parent.
				Transaction transaction = ESResolversHelper.FindRelatedTransaction(parent);
				TransactionLevel level = transaction.Structure.Root;
				bool hasDescription = level.Attributes.Any((TransactionAttribute att) => att.IsDescriptionAttribute);
				bool isFirst = true;
				foreach (TransactionAttribute transactionAttribute in level.Attributes)
				{
					PatternInstanceElement attributeElement = (PatternInstanceElement)((PatternInstanceElementChildren)attributesElement.Children).AddNewElement("attribute");
					// If any root attribute is a description attribute, only description
					// attributes get true; otherwise only the first does. With Id, Name
					// (description) and Price, only Name is true; with no description attribute,
					// only Id.
					bool visible = hasDescription ? transactionAttribute.IsDescriptionAttribute : isFirst;
					attributeElement.Attributes.SetPropertyValue("attribute", transactionAttribute.Attribute);
					attributeElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", visible);
					attributeElement.Attributes.SetPropertyValue("showInExtraSmall", visible);
					isFirst = false;
				}
			}
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
			PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
			if (this.BaseElement.Type == "Attributes" && parent.Children.Any(new System.Func<PatternInstanceElement, bool>((c) => c.Type == "LayoutContent")))
			{
				status.State = CommandState.Invisible;
				return;
			}
			// Every other element, including each LayoutContent, gets an enabled command.
			status.State = CommandState.Enabled;
        }
	}
}
