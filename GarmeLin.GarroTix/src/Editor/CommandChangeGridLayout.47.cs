/*
 * Asks the user to pick a grid rendering in a dialog, then rewrites the pattern instance node the
 * command was run on to match. A Bootstrap V4 choice points a layoutContent node, which replaces
 * an attributes node if needed, at the chosen dynamic layout and refreshes it through
 * PatternDynamicLayoutHelper. A FlexGrid choice on a layoutContent node swaps it for an attributes
 * node with one attribute child per root-level attribute of the related transaction. Cancelling
 * the dialog leaves the tree unchanged.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Windows.Forms;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdChangeGridLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement composerInstance = (PatternInstanceElement)BaseElement;

			GridRenderEnum layoutResult = GridRenderEnum.FlexGrid;
			DynamicLayoutDefinition selectedLayout = null;

            // Responsive is used only when the root element's webFormDefaults equals this exact
            // string; any other value gives the classic generator type for the dialog.
            bool UseResponsive = composerInstance.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
            WebFormGenerators_Enum webFormType = UseResponsive ? WebFormGenerators_Enum.WebForms_Responsive : WebFormGenerators_Enum.WebForms_Classic;
            SelectGridRenderDialog gridRenderDialog = new SelectGridRenderDialog((KBModel)((PatternInstanceElement)BaseElement).Instance.Model, webFormType, false, true);

			gridRenderDialog.ShowDialog();
			// Any result other than OK returns here, before any element is removed or edited.
			if (gridRenderDialog.DialogResult != DialogResult.OK)
			{
				return;
			}
			selectedLayout = gridRenderDialog.SelectedLayout;
			layoutResult = gridRenderDialog.GridRenderEnum;

            string layoutType = ((PatternInstanceElement)BaseElement).Type;
			if (layoutResult == GridRenderEnum.BootstrapV4)
			{
				PatternInstanceElement layoutElement = null;

				if (layoutType == "LayoutContent")
				{
					layoutElement = (PatternInstanceElement)BaseElement;
					layoutElement.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
					layoutElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutElement);
				}
				else if (layoutType == "Attributes")
				{
					// The node the command was run on is detached, and a new layoutContent child
					// takes its place under the same parent.
					PatternInstanceElement parentElement = ((PatternInstanceElement)BaseElement).Parent;
					parentElement.Children.Remove((PatternInstanceElement)BaseElement);
					layoutElement = (PatternInstanceElement)parentElement.Children.AddNewElement("layoutContent");
				}

				// The reference comes from the layout chosen in the dialog, and -1 is stored as
				// the last structure version before UpdateLayoutContent processes the node.
				layoutElement.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
				layoutElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutElement);
			}
			else if (layoutResult == GridRenderEnum.FlexGrid && layoutType == "LayoutContent")
			{
				PatternInstanceElement parentElement = ((PatternInstanceElement)BaseElement).Parent;
				parentElement.Children.Remove((PatternInstanceElement)BaseElement);
				PatternInstanceElement layoutElement = (PatternInstanceElement)parentElement.Children.AddNewElement("attributes");

                // The transaction is looked up from the parent, which stays in the tree after the
                // old node's removal.
                Transaction transaction = (Transaction)ResolversHelper.FindRelatedTransaction(parentElement);

                TransactionLevel structure = transaction.Structure.Root;
                // Only attributes of the root level are listed, so attributes of nested levels get
                // no column.
                bool descriptionAttEncountered = structure.Attributes.Any(att => att.IsDescriptionAttribute);
				bool isDefault = true;

                foreach (TransactionAttribute att in structure.Attributes)
				{
                    PatternInstanceElement attributeElement = (PatternInstanceElement)layoutElement.Children.AddNewElement("attribute");
                    // When a description attribute exists, only description attributes get both
                    // flags; otherwise only the first attribute does. For example, with attributes
                    // A, B (description) and C, only B is flagged, and with no description
                    // attribute only A is.
                    bool showInExtraSmall = descriptionAttEncountered ? att.IsDescriptionAttribute : isDefault;
                    bool allowRuntimeSelect = descriptionAttEncountered ? att.IsDescriptionAttribute : isDefault;
                    attributeElement.Attributes.SetPropertyValue("attribute", att.Attribute);
                    attributeElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeSelect);
                    attributeElement.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
					// Cleared after the first pass, so isDefault is true for the first attribute
					// only.
					isDefault = false;
				}
			}
		}
	}
}
