/*
 * Lets the user switch a pattern instance element between a collapsed grid bound to a dynamic
 * layout and a normal grid that lists transaction attributes. Exec asks for the rendering and the
 * layout through SelectGridRenderDialog, and picks the web form generator from the root element's
 * webFormDefaults setting. For Collapse, a LayoutContent element is pointed at the chosen layout,
 * while an Attributes element is swapped in its parent for a new layoutContent child that then
 * gets the layout. For Normal, a LayoutContent element is swapped for an attributes element that
 * holds one entry per attribute of the related transaction's root level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{ 
		public override string Text 
		{
			get { return Resources.Messages.CmdChangeGridLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement element = BaseElement as PatternInstanceElement;
			GridRenderEnum gridEnum = GridRenderEnum.Normal;
			DynamicLayoutDefinition selectedLayout = null;

			WebFormGenerators_Enum webFormGenerator;
			if (element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
				webFormGenerator = WebFormGenerators_Enum.DynamicLayout;
			else
				webFormGenerator = WebFormGenerators_Enum.DynamicLayoutPlugin;

			SelectGridRenderDialog renderDialog = new SelectGridRenderDialog(element.Instance.Model, webFormGenerator, false, true, true);
			renderDialog.ShowDialog();
			// Any result other than OK, such as closing the dialog, returns before the element or
			// its parent is changed.
			if (renderDialog.DialogResult != DialogResult.OK)
			{
				return;
			}
			selectedLayout = renderDialog.SelectedLayout;
			gridEnum = renderDialog.GridRenderEnum;

			if (gridEnum == GridRenderEnum.Collapse)
			{
				PatternInstanceElement layoutElement = null;
				if (element.Type == "LayoutContent")
				{
					layoutElement = element;
					layoutElement.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
					layoutElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutElement);
				}
				else if (element.Type == "Attributes")
				{
					// The old element is removed before the new one is added, so the parent ends
					// up with a layoutContent child in place of the attributes child, and the
					// layout settings below are applied to that new child.
					PatternInstanceElement parent = element.Parent;
					parent.Children.Remove(element);
					layoutElement = (PatternInstanceElement)parent.Children.AddNewElement("layoutContent");
				}
				layoutElement.Attributes.SetPropertyValue("dynamicLayoutReference", selectedLayout.DynamicLayoutObject);
				layoutElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutElement);
			}
			else if (gridEnum == GridRenderEnum.Normal)
			{
				if (element.Type == "LayoutContent")
				{
					PatternInstanceElement parent = element.Parent;
					// The LayoutContent element is replaced the same way, by an attributes child
					// of the same parent, which the loop below fills from the transaction.
					parent.Children.Remove(element);
					PatternInstanceElement attributesElement = (PatternInstanceElement)parent.Children.AddNewElement("attributes");
					TransactionLevel transaction = Helpers.ESResolversHelper.FindRelatedTransaction(parent).Structure.Root as TransactionLevel;
					// If any attribute is a description attribute, only description attributes get
					// both flags; otherwise only the first attribute does. For example, with
					// attributes A, B (description) and C, only B is flagged, and with no
					// description attribute only A is.
					bool allTxToShowInXS = transaction.Attributes.Any(att => att.IsDescriptionAttribute);
					bool isFirst = true;

					foreach (var att in transaction.Attributes)
					{
						PatternInstanceElement customAttributes = (PatternInstanceElement)attributesElement.Children.AddNewElement("attribute");
						bool isDescription = allTxToShowInXS ? att.IsDescriptionAttribute : isFirst;
						bool showInXS = allTxToShowInXS ? att.IsDescriptionAttribute : isFirst;
						customAttributes.Attributes.SetPropertyValue("attribute", att.Attribute);
						customAttributes.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", showInXS);
						customAttributes.Attributes.SetPropertyValue("showInExtraSmall", isDescription);
						isFirst = false;
					}
				}
			}
		}
	}

}
