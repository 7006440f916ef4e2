/*
 * Lets the user choose how an element's grid is rendered, then reshapes the pattern instance tree
 * to match. The instance's webFormDefaults property decides whether the selection dialog is built
 * for the Bootstrap or the Html generator, and anything but an OK result ends the command with no
 * changes. Choosing a dynamic layout points a layoutContent element at the chosen layout object
 * and calls PatternDynamicLayoutHelper.UpdateLayoutContent on it. Choosing LayoutGridBr replaces a
 * layout content element with an attributes list built from the related transaction's root
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text { get { return Resources.Messages.CmdChangeGridLayout; } }

		public override void Exec(CommandData cmdData)
		{
			// These starting values are not what decides the outcome: an OK result overwrites them
			// with the dialog's choices, and any other result returns before they are read.
			bool rerender = true;
			GridRenderEnum selectedRender = GridRenderEnum.LayoutGridBr;
			SelectGridRenderDialog dialog = null;
			DynamicLayoutDefinition dynamicLayoutSelected = null;
			WebFormGenerators_Enum webFormGenerator;
			// The match is exact, so any other value of webFormDefaults selects the Html
			// generator.
			if (((PropertiesObject)this.BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				webFormGenerator = WebFormGenerators_Enum.Bootstrap;
			}
			else
			{
				webFormGenerator = WebFormGenerators_Enum.Html;
			}
			dialog = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGenerator, false, true, true);
			dialog.ShowDialog();
			if (dialog.DialogResult == DialogResult.OK)
			{
				rerender = true;
				dynamicLayoutSelected = dialog.SelectedLayout;
				selectedRender = dialog.GridRenderEnum;
			}
			else
			{
				rerender = false;
			}
			if (!rerender)
			{
				return;
			}
			// Render kinds other than DynamicLayout and LayoutGridBr leave the tree as it is.
			if (selectedRender == GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement toLayout = null;
				if (((PatternInstanceElement)this.BaseElement).Type == "LayoutContent")
				{
					toLayout = (PatternInstanceElement)this.BaseElement;
					toLayout.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutSelected.DynamicLayoutObject);
					toLayout.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(toLayout);
				}
				else if (((PatternInstanceElement)this.BaseElement).Type == "Attributes")
				{
					// The attributes element is swapped for a new layoutContent child of the same
					// parent, and that child is given the layout reference below.
					PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
					parent.Children.Remove((PatternInstanceElement)this.BaseElement);
					toLayout = (PatternInstanceElement)parent.Children.AddNewElement("layoutContent");
				}
				// Both branches reach these lines, so toLayout receives the chosen reference, a
				// version number of -1 and a call to UpdateLayoutContent however it was obtained.
				toLayout.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutSelected.DynamicLayoutObject);
				toLayout.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(toLayout);
			}
			else if (selectedRender == GridRenderEnum.LayoutGridBr)
			{
				// Only a LayoutContent element is converted here, so an element that is already an
				// attributes list is left unchanged.
				if (((PatternInstanceElement)this.BaseElement).Type == "LayoutContent")
				{
					PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
					parent.Children.Remove((PatternInstanceElement)this.BaseElement);
					PatternInstanceElement setLayoutContent = (PatternInstanceElement)(parent.Children.AddNewElement("attributes"));
					// The columns come from the root level of the transaction related to the
					// parent, not from the layout that was removed.
					TransactionLevel root = (TransactionLevel)ESResolversHelper.FindRelatedTransaction(parent).Structure.Root;
					bool hasDescriptionAttribute = root.Attributes.Any(att => att.IsDescriptionAttribute);
					bool first = true;
					foreach (var s in root.Attributes)
					{
						var layoutContentAttribute = setLayoutContent.Children.AddNewElement("attribute");
						// Both flags follow the same rule: with root attributes A, B and C where
						// only B is a description attribute, only B gets true; with no description
						// attribute, only A, the first one, gets true.
						bool allowRuntimeColumnSelection = hasDescriptionAttribute ? s.IsDescriptionAttribute : first;
						bool showInExtraSmall = hasDescriptionAttribute ? s.IsDescriptionAttribute : first;
						layoutContentAttribute.Attributes.SetPropertyValue("attribute", s.Attribute);
						layoutContentAttribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelection);
						layoutContentAttribute.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
						first = false;
					}
				}
			}
		}
	}
}
