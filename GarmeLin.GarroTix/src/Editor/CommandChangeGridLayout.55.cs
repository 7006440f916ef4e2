/*
 * Pattern-editor command that asks the user for a grid render mode in a dialog and rewrites the
 * selected pattern element to match. The root element's "webFormDefaults" setting picks the
 * generator version passed to the dialog. For a responsive layout, a layoutContent element is
 * pointed at the chosen dynamic layout and refreshed by PatternDynamicLayoutHelper. For Wsh, a
 * LayoutContent element is swapped for an "attributes" element filled from the related
 * transaction's root level.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Patterns.WebFormWithGrid;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.GenexusLayout;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
		{
			// Only the exact string "Responsive Web Design" selects V3; any other value selects
			// V2.
			WebFormGenerators_Enum webFormGeneratorType = (BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design") ? WebFormGenerators_Enum.V3 : WebFormGenerators_Enum.V2;
			SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGeneratorType, false);
			bool flag = (selectGridRenderDialog.ShowDialog() == DialogResult.OK);
			// Cancelling the dialog returns before any element is changed.
			if (!flag)
			{
				return;
			}
			DynamicLayoutDefinition dynamicLayoutDefinition = selectGridRenderDialog.SelectedLayout;
			GridRenderEnum gridRenderEnum = selectGridRenderDialog.GridRenderEnum;

			if (gridRenderEnum == GridRenderEnum.ResponsiveDesignLayout)
			{
				PatternInstanceElement patternInstanceElement = null;
				// A LayoutContent element is edited in place, keeping its position under its
				// parent.
				if (BaseElement.Type == "LayoutContent")
				{
					patternInstanceElement = BaseElement;
					patternInstanceElement.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutDefinition.DynamicLayoutObject);
					patternInstanceElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(patternInstanceElement);
				}
				else if (BaseElement.Type == "Attributes")
				{
					// An Attributes element is removed, and a new layoutContent child of the same
					// parent takes its place.
					PatternInstanceElement parent = BaseElement.Parent;
					parent.Children.Remove(BaseElement);
					patternInstanceElement = parent.Children.AddNewElement("layoutContent");
				}
				patternInstanceElement.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutDefinition.DynamicLayoutObject);
				// Resetting the structure version number to -1 comes before UpdateLayoutContent,
				// which then rebuilds the content from the referenced dynamic layout.
				patternInstanceElement.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(patternInstanceElement);
			}
			else if (gridRenderEnum == GridRenderEnum.Wsh && BaseElement.Type == "LayoutContent")
			{
				// Wsh only acts when the current element is LayoutContent; any other pairing of
				// render mode and element type changes nothing.
				PatternInstanceElement parent = BaseElement.Parent;
				parent.Children.Remove(BaseElement);
				PatternInstanceElement patternInstanceElement2 = parent.Children.AddNewElement("attributes");
				// The transaction is resolved from the parent, because the current element has
				// already been removed from it.
				TransactionLevel related_table = ResolversHelper.FindRelatedTransaction(parent).Structure.Root as TransactionLevel;
				bool haveDescription = related_table.Attributes.Any((TransactionAttribute att) => att.IsDescriptionAttribute);
				bool isFirst = true;
				foreach (TransactionAttribute current in related_table.Attributes)
				{
					PatternInstanceElement newElement = patternInstanceElement2.Children.AddNewElement("attribute");
					// If any attribute is a description attribute, exactly those get true for both
					// flags; otherwise only the first does. For example, with A, B (description)
					// and C, only B is flagged; with none marked, only A is.
					bool show_no_exibir = haveDescription ? current.IsDescriptionAttribute : isFirst;
					bool allow_runtime_column_selection = haveDescription ? current.IsDescriptionAttribute : isFirst;
					newElement.Attributes.SetPropertyValue("attribute", current.Attribute);
					newElement.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allow_runtime_column_selection);
					newElement.Attributes.SetPropertyValue("showInExtraSmall", show_no_exibir);
					isFirst = false;
				}
			}
		}
	}
}
