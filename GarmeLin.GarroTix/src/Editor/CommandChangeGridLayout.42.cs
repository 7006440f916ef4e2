/*
 * Lets the user switch a pattern element between a dynamic layout and a list of transaction
 * attributes. It first reads the root element's web form defaults to choose a generator, and then
 * shows a grid render selection dialog. On OK, it changes the pattern instance tree directly. For
 * a dynamic layout, a layout content element is pointed at the chosen layout and updated. For a
 * standard render, a layout content element is replaced by an attributes element filled from the
 * related transaction. Cancelling leaves the tree untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Artech.Architecture.Common.Misc;
using Artech.Architecture.Language.Parsing.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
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
			Jalnora.SELDAZO.WebPanelBuilderGen.GridRenderEnum gridRenderEnum=Jalnora.SELDAZO.WebPanelBuilderGen.GridRenderEnum.Standard;

			DynamicLayoutDefinition slectedLayout = null;

			WebFormGenerators_Enum webFormGenerator;
			// Only this exact string selects the responsive generator. Any other value, including
			// null, falls back to the previous-versions-compatible generator.
			if (((PropertiesObject)this.BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
				webFormGenerator = WebFormGenerators_Enum.ResponsiveWebDesign;
			else
				webFormGenerator = WebFormGenerators_Enum.PreviousVersionsCompatible;

			SelectGridRenderDialog dlg = new SelectGridRenderDialog(this.BaseElement.Instance.Model, webFormGenerator, false, true, true);
			// Any result other than OK returns before the instance tree or any property is
			// modified.
			if ((dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK))
			{
				return;
			}

			gridRenderEnum = dlg.GridRenderEnum;
			slectedLayout = dlg.SelectedLayout;

			// Dynamic layout handles two cases: an existing layout content element is retargeted,
			// and an attributes element is replaced by a new layout content child of the same
			// parent.
			if (gridRenderEnum == GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement layoutContentInstanceElement = null;
				if (this.BaseElement.Type == "LayoutContent")
				{
					layoutContentInstanceElement = this.BaseElement;
					layoutContentInstanceElement.Attributes.SetPropertyValue("dynamicLayoutReference", slectedLayout.DynamicLayoutObject);
					layoutContentInstanceElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentInstanceElement);
				}
				else if (this.BaseElement.Type == "Attributes")
				{
					//Replace the attributes with a layout content
					PatternInstanceElement parentElement = this.BaseElement.Parent;
					// The old element is removed before the new layoutContent child is added, so
					// the parent holds the new element instead of the attributes one.
					parentElement.Children.Remove(this.BaseElement);
					layoutContentInstanceElement = (PatternInstanceElement)parentElement.Children.AddNewElement("layoutContent");
				}

				// Both cases share this step. The layout reference is set, the recorded structure
				// version is reset to -1, and the helper update runs only after both properties
				// are in place.
				layoutContentInstanceElement.Attributes.SetPropertyValue("dynamicLayoutReference", slectedLayout.DynamicLayoutObject);
				layoutContentInstanceElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContentInstanceElement);
			}
			else if (gridRenderEnum == GridRenderEnum.Standard && this.BaseElement.Type == "LayoutContent")
			{
				//Replace the layout content with the attributes of the transaction
				PatternInstanceElement parentElement = this.BaseElement.Parent;
				parentElement.Children.Remove(this.BaseElement);
				PatternInstanceElement attributesInstanceElement = (PatternInstanceElement)parentElement.Children.AddNewElement("attributes");

				//Get the attributes
				Jalnora.Genexus.Common.Objects.Transaction transaction = ESResolversHelper.FindRelatedTransaction(parentElement);
				// If any root-level attribute is a description attribute, description attributes
				// drive the flags below; otherwise the first attribute does.
				bool hasDescriptionAttribute = transaction.Structure.Root.Attributes.Any(att => att.IsDescriptionAttribute);

				bool isFirstAttribute = true;
				foreach (TransactionAttribute att in transaction.Structure.Root.Attributes)
				{
					PatternInstanceElement attributeElement = (PatternInstanceElement)attributesInstanceElement.Children.AddNewElement("attribute");

					// Both flags follow the same rule. Root attributes A, B (description), C: only
					// B gets true. With no description attribute, A, B, C: only A gets true.
					bool isVisibleInExtraSmall;
					if (!hasDescriptionAttribute)
						isVisibleInExtraSmall = isFirstAttribute;
					else
						isVisibleInExtraSmall = att.IsDescriptionAttribute;

					bool allowRuntimeColumnSelection = hasDescriptionAttribute ? att.IsDescriptionAttribute : isFirstAttribute;

					attributeElement.Attributes.SetPropertyValue("attribute", att.Attribute);
					attributeElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowRuntimeColumnSelection);
					attributeElement.Attributes.SetPropertyValue("showInExtraSmall", isVisibleInExtraSmall);

					// After the first iteration every later attribute counts as not first.
					isFirstAttribute = false;
				}
			}
		}
	}
}
