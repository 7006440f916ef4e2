/*
 * Lets the user switch a pattern instance element between a dynamic layout and a plain grid of
 * attributes. Exec shows a grid render dialog set up from the pattern root's webFormDefaults
 * value. On OK, it rewrites the instance tree. Choosing a dynamic layout points a layoutContent
 * element at the selected layout and refreshes it. Choosing a grid replaces a LayoutContent
 * element with an attributes element filled from the related transaction's root level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;

using Artech.Genexus.Common.Parts;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdChangeGridLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement baseElement = ((PatternEditorCommand)this).BaseElement;
			string webFormDefaults = ((PatternBase)baseElement.Instance).PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults");
			// Only the exact value "Responsive Web Design" selects the responsive generator; any
			// other value, null included, falls back to PhoneVersion.
			WebFormGenerators_Enum webFormGenerator = webFormDefaults == "Responsive Web Design" ? WebFormGenerators_Enum.ResponsiveWebDesign : WebFormGenerators_Enum.PhoneVersion;
			SelectGridRenderDialog gridRenderDialog = new SelectGridRenderDialog(((KBObject)baseElement.Instance).Model, webFormGenerator, false, true);
			gridRenderDialog.ShowDialog();
			// Cancelling or closing the dialog leaves the instance untouched.
			if (gridRenderDialog.DialogResult != DialogResult.OK)
				return;

			DynamicLayoutDefinition dynamicLayoutDefinition = (DynamicLayoutDefinition)gridRenderDialog.SelectedLayout;
			GridRenderEnum gridRender = gridRenderDialog.GridRenderEnum;

			if (gridRender == GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement patternInstanceElement = null;
				// An element that is already LayoutContent is updated in place and keeps its
				// position under its parent.
				if (baseElement.Type == "LayoutContent")
				{
					patternInstanceElement = baseElement;
					patternInstanceElement.Attributes.SetPropertyValue("dynamicLayoutReference", (object)dynamicLayoutDefinition.DynamicLayoutObject);
					patternInstanceElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", (object)-1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(patternInstanceElement);
				}
				else if (baseElement.Type == "Attributes")
				{
					// An Attributes element is removed and a new layoutContent child is added to
					// the same parent, so its explicit attribute list is discarded.
					PatternInstanceElement parentElement = baseElement.Parent;
					parentElement.Children.Remove(baseElement);
					patternInstanceElement = parentElement.Children.AddNewElement("layoutContent");
				}
				// The layout reference is stored and the structure version number is reset to -1
				// before UpdateLayoutContent runs on the element.
				patternInstanceElement.Attributes.SetPropertyValue("dynamicLayoutReference", (object)dynamicLayoutDefinition.DynamicLayoutObject);
				patternInstanceElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", (object)-1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(patternInstanceElement);
			}
			else if (gridRender == GridRenderEnum.Grid && baseElement.Type == "LayoutContent")
			{
				PatternInstanceElement patternInstanceElement1 = baseElement.Parent;
				patternInstanceElement1.Children.Remove(baseElement);
				PatternInstanceElement patternInstanceElement2 = patternInstanceElement1.Children.AddNewElement("attributes");
				// The transaction is resolved from the parent element, and one attribute child is
				// created for each attribute of its root level, in order.
				TransactionLevel root = ResolversHelper.FindRelatedTransaction(patternInstanceElement1).Structure.Root;
				bool flag = root.Attributes.Any((TransactionAttribute att) => att.IsDescriptionAttribute);
				bool isFirst = true;
				foreach (TransactionAttribute attribute in root.Attributes)
				{
					PatternInstanceElement patternInstanceElement3 = patternInstanceElement2.Children.AddNewElement("attribute");
					// If the level has any description attribute, only description attributes get
					// runtime column selection and extra-small visibility; otherwise only the
					// first attribute does. For A, B (description), C only B is flagged; with no
					// description attribute only A is.
					bool flag2 = flag ? attribute.IsDescriptionAttribute : isFirst;
					bool flag3 = flag ? attribute.IsDescriptionAttribute : isFirst;
					patternInstanceElement3.Attributes.SetPropertyValue("attribute", attribute.Attribute);
					patternInstanceElement3.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", (object)flag3);
					patternInstanceElement3.Attributes.SetPropertyValue("showInExtraSmall", (object)flag2);
					isFirst = false;
				}
			}
		}
	}
}
