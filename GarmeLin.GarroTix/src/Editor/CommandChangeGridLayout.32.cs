/*
 * Lets the user switch a pattern instance element between a custom dynamic layout and a default
 * list of attributes. Exec shows a grid render dialog and returns on cancel. Choosing Custom
 * points a LayoutContent element at the chosen layout object, first swapping an Attributes element
 * for a new layoutContent child. Choosing Default on a LayoutContent element rebuilds an
 * attributes list from the related transaction's root level. Query hides the command on an
 * Attributes element whose parent already has a LayoutContent child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text {get{return Messages.CmdChangeGridLayout;}}

		public override void Exec(CommandData cmdData)
		{
			GridRenderEnum gridRenderOption = GridRenderEnum.Default;
			DynamicLayoutDefinition dynLayout = null;
			PatternInstanceElement elemLayoutContent;

			//set the appropriate dynamic layout generator to use.
			WebFormGenerators_Enum webFormGenerator = ((PatternInstanceElement)BaseElement).Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design" ? WebFormGenerators_Enum.ResponsiveWebLayout : WebFormGenerators_Enum.LayoutWidget;

			// The fourth argument is true when the selected element is itself Attributes, or when
			// none of its siblings is of type Attributes.
			SelectGridRenderDialog cmd = new SelectGridRenderDialog(((PatternInstanceElement)BaseElement).Instance.Model, webFormGenerator, false, (((PatternInstanceElement)BaseElement).Type == "Attributes" || ((PatternInstanceElement)BaseElement).Parent.Children.All(c => c.Type != "Attributes")), true);
			// A result other than OK returns before anything is changed.
			if (cmd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				dynLayout = cmd.SelectedLayout;
				gridRenderOption = cmd.GridRenderEnum;
			}
			else
				return;

			if (gridRenderOption == GridRenderEnum.Custom)
			{
				elemLayoutContent = null;
				if (((PatternInstanceElement)BaseElement).Type == "LayoutContent")
				{
					elemLayoutContent = (PatternInstanceElement)BaseElement;
					elemLayoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynLayout.DynamicLayoutObject);
					elemLayoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(elemLayoutContent);
				}
				else if (((PatternInstanceElement)BaseElement).Type == "Attributes")
				{
					PatternInstanceElement parentElement = ((PatternInstanceElement)BaseElement).Parent;
					// The Attributes element is removed before the layoutContent child is added,
					// so the new element takes its place under the same parent.
					parentElement.Children.Remove((PatternInstanceElement)BaseElement);
					elemLayoutContent = (PatternInstanceElement)parentElement.Children.AddNewElement("layoutContent");
				}
				// For a LayoutContent element these steps repeat the three just done above; for
				// the new layoutContent child they are the only time the reference is set.
				elemLayoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynLayout.DynamicLayoutObject);
				//Force layout update
				elemLayoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(elemLayoutContent);
			}
			else if (gridRenderOption == GridRenderEnum.Default && ((PatternInstanceElement)BaseElement).Type == "LayoutContent")
			{
				// Only a LayoutContent element is rebuilt here; choosing Default on an Attributes
				// element changes nothing.
				PatternInstanceElement parentElement = ((PatternInstanceElement)BaseElement).Parent;
				parentElement.Children.Remove((PatternInstanceElement)BaseElement);
				PatternInstanceElement attributesElem = (PatternInstanceElement)parentElement.Children.AddNewElement("attributes");

				//look for Description attribute
				TransactionLevel rootTransaction = ESResolversHelper.FindRelatedTransaction(parentElement).Structure.Root;
				// When any root attribute is a description attribute, only the description
				// attributes get both column flags set to true.
				bool hasDescriptionAttribute = rootTransaction.Attributes.Any(att => att.IsDescriptionAttribute);

				bool defaultColumnSettings = true;

				foreach (TransactionAttribute att in rootTransaction.Attributes)
				{
					PatternInstanceElement attributeElem = (PatternInstanceElement)attributesElem.Children.AddNewElement("attribute");

					// Without a description attribute, defaultColumnSettings is true only on the
					// first pass, so root attributes A, B, C give A true and B and C false.
					bool showInExtraSmall = hasDescriptionAttribute ? att.IsDescriptionAttribute : defaultColumnSettings;
					bool allowRuntimeColumnSelection = hasDescriptionAttribute ? att.IsDescriptionAttribute : defaultColumnSettings;

					attributeElem.Attributes.SetPropertyValue("attribute", att.Attribute);
					attributeElem.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelection);
					attributeElem.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);

					defaultColumnSettings = false;
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement parentElement = ((PatternInstanceElement)BaseElement).Parent;
			// Any other element, including an Attributes element without a LayoutContent sibling,
			// leaves the command enabled.
			if (((PatternInstanceElement)BaseElement).Type == "Attributes" && parentElement.Children.Any(c => c.Type == "LayoutContent"))
				status.State = CommandState.Invisible;
			else
				status.State = CommandState.Enabled;
		}
	}
}
