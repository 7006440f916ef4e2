/*
 * Lets the user pick a new grid rendering for a pattern instance element through a dialog, then
 * rewrites the element tree to match. The generator type passed to the dialog comes from the root
 * element's "webFormDefaults" property. Choosing Blocky points a layoutContent element at the
 * selected dynamic layout and refreshes it, or replaces an attributes element with a new
 * layoutContent element under the same parent. Choosing Standard replaces a layoutContent element
 * with an attributes element holding one attribute child per attribute of the related
 * transaction's root level. A cancelled dialog or any other choice leaves the tree unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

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
			var webformdefaults = element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults");
			// Only the exact value "Responsive Web Design" selects V1; any other value selects V2.
			var generatorType = webformdefaults == "Responsive Web Design"
				? WebFormGenerators_Enum.V1
				: WebFormGenerators_Enum.V2;

			var frmSelGrid = new SelectGridRenderDialog(element.Instance.Model, generatorType, false);
			if (frmSelGrid.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			DynamicLayoutDefinition dynTemplateToUse = frmSelGrid.SelectedLayout;
			var gridRenderEnum = frmSelGrid.GridRenderEnum;

			if (gridRenderEnum == GridRenderEnum.Blocky)
			{
				PatternInstanceElement layDynMe = null;
				if (element.Type == "LayoutContent")
				{
					layDynMe = element;
					layDynMe.Attributes.SetPropertyValue("dynamicLayoutReference", dynTemplateToUse.DynamicLayoutObject);
					layDynMe.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layDynMe);
				}
				else if (element.Type == "Attributes")
				{
					var parentElement = element.Parent;
					parentElement.Children.Remove(element);
					layDynMe = parentElement.Children.AddNewElement("layoutContent");
				}
				// Both branches arrive here, so a newly created layoutContent element also gets
				// the selected layout reference and is refreshed.
				layDynMe.Attributes.SetPropertyValue("dynamicLayoutReference", dynTemplateToUse.DynamicLayoutObject);
				layDynMe.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layDynMe);
				return;
			}

			if (gridRenderEnum != GridRenderEnum.Standard)
			{
				return;
			}
			if (element.Type != "LayoutContent")
			{
				return;
			}

			var parent = element.Parent;
			parent.Children.Remove(element);
			var attributesElement = parent.Children.AddNewElement("attributes");

			// Columns are taken only from the root level of the transaction related to the parent,
			// so attributes of nested levels are not added.
			var refTransaction = ResolversHelper.FindRelatedTransaction(parent);
			var txLevel = refTransaction.Structure.Root as TransactionLevel;
			var hasDescriptionAttributes = txLevel.Attributes.Any(att => att.IsDescriptionAttribute);
			bool isFirst = true;
			foreach (var transAtt in txLevel.Attributes)
			{
				var attribute = attributesElement.Children.AddNewElement("attribute");
				// If the transaction has description attributes, only those are shown on
				// extra-small screens and allow runtime column selection; otherwise only the first
				// attribute does. For example, with A, B (description) and C only B is marked, and
				// with no description attribute only A is.
				var showInExtraSmall = hasDescriptionAttributes ? transAtt.IsDescriptionAttribute : isFirst;
				var flag = hasDescriptionAttributes ? transAtt.IsDescriptionAttribute : isFirst;
				attribute.Attributes.SetPropertyValue("attribute", transAtt.Attribute);
				attribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", flag);
				attribute.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
				isFirst = false;
			}
		}
	}
}
