/*
 * Implements an editor command that switches a pattern instance element between a dynamic-layout
 * grid and a standard attribute list. Exec chooses the web form generator from the instance root's
 * settings. It then asks the user for a grid render mode and stops unless the dialog is confirmed.
 * A dynamic-layout choice points a layoutContent element at the chosen layout object, swapping out
 * an attributes element first. A standard choice on a layoutContent element replaces it with an
 * attributes element filled from the related transaction's root level.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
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
using Resources = GarmeLin.GarroTix.Resources;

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
			Jalnora.SELDAZO.WebPanelBuilderGen.GridRenderEnum selection = Jalnora.SELDAZO.WebPanelBuilderGen.GridRenderEnum.Standard;
			DynamicLayoutDefinition dynamicLayout = null;
			WebFormGenerators_Enum webFormGenerator;
			// Only the exact string "Responsive Web Design" selects the responsive generator; any
			// other value falls back to the compatible generator.
			if (((PatternInstanceElement)BaseElement).Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				webFormGenerator = WebFormGenerators_Enum.ResponsiveWebDesign;
			}
			else
			{
				webFormGenerator = WebFormGenerators_Enum.PreviousVersionsCompatible;
			}
			SelectGridRenderDialog selectRenderDialog = new SelectGridRenderDialog(((PatternInstanceElement)BaseElement).Instance.Model, webFormGenerator, false);

			if (selectRenderDialog.ShowDialog() == DialogResult.OK)
			{
				dynamicLayout = (DynamicLayoutDefinition)selectRenderDialog.SelectedLayout;
				selection = selectRenderDialog.GridRenderEnum;
			}
			else
			{
				// Any dialog result other than OK leaves the element unchanged.
				return;
			}

			if (selection == Jalnora.SELDAZO.WebPanelBuilderGen.GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement currentElem = null;
				if (((PatternInstanceElement)BaseElement).Type.ToString() == "LayoutContent")
				{
					currentElem = (PatternInstanceElement)BaseElement;
					currentElem.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
					currentElem.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(currentElem);
				}
				else if (((PatternInstanceElement)BaseElement).Type.ToString() == "Attributes")
				{
					// An attributes element is replaced by a new layoutContent sibling under the
					// same parent, so the properties below are written to the new element.
					PatternInstanceElement parent = ((PatternInstanceElement)BaseElement).Parent;
					parent.Children.Remove((PatternInstanceElement)BaseElement);
					currentElem = (PatternInstanceElement)parent.Children.AddNewElement("layoutContent");
				}
				// Both branches reach this point; the reference and version number are written
				// before UpdateLayoutContent is called on the element.
				currentElem.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
				currentElem.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(currentElem);
			}
			else if (selection == Jalnora.SELDAZO.WebPanelBuilderGen.GridRenderEnum.Standard && ((PatternInstanceElement)BaseElement).Type.ToString() == "LayoutContent")
			{
				// A standard choice on a layoutContent element replaces it with a new attributes
				// element under the same parent; a standard choice on any other element type
				// changes nothing.
				var cur = ((PatternInstanceElement)(base.BaseElement)).Parent;
				cur.Children.Remove((PatternInstanceElement)(base.BaseElement));

				var elem = ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)(cur.Children.AddNewElement("attributes")));

				var trans = ResolversHelper.FindRelatedTransaction(cur);

				// If the root level has any description attribute, only description attributes get
				// both flags set; otherwise only the first attribute gets them. For root
				// attributes Id, Name (description) and Price, only Name is flagged; with no
				// description attribute, only Id is.
				bool hasDescriptions = trans.Structure.Root.Attributes.Any(att => att.IsDescriptionAttribute);
				bool first = true;


				foreach (TransactionAttribute attr in ((Jalnora.Genexus.Common.Parts.TransactionLevel)trans.Structure.Root).Attributes)
				{
					PatternInstanceElement attributeElem = (PatternInstanceElement)elem.Children.AddNewElement("attribute");
					bool showInExtraSmall = hasDescriptions ? attr.IsDescriptionAttribute : first;
					bool allowRuntimeColumnSelection = hasDescriptions ? attr.IsDescriptionAttribute : first;
					attributeElem.Attributes.SetPropertyValue("attribute", attr.Attribute);
					attributeElem.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelection);
					attributeElem.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
					first = false;
				}
			}
		}

	}
}
