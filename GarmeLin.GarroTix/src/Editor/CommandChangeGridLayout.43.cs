/*
 * Lets the user choose how a grid is rendered, then rewrites the selected pattern instance element
 * to match that choice. The root element's "webFormDefaults" value decides whether the selection
 * dialog offers responsive or classic layouts. Picking a dynamic layout points a layoutContent
 * element at the chosen layout object and refreshes it through PatternDynamicLayoutHelper. Picking
 * a plain grid on a layout-content element replaces it with an attributes list built from the
 * related transaction's root level.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Editor.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System.Linq;
using System.Windows.Forms;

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
			PatternInstanceElement baseElement = (PatternInstanceElement)BaseElement;
			DynamicLayoutDefinition gridLayout = null;
			GridRenderEnum currentLayout = GridRenderEnum.Grid;
			WebFormGenerators_Enum selectLayoutType = WebFormGenerators_Enum.ResponsiveWebDesign;

			// Any value other than this exact string, including null, switches the dialog to
			// classic layouts.
			if (((PropertiesObject)((PatternInstanceElement)baseElement.Instance.PatternPart.RootElement).Attributes).GetPropertyValue<string>("webFormDefaults") != "Responsive Web Design")
			{
				selectLayoutType = WebFormGenerators_Enum.Classic;
			}

			var dialog = new SelectGridRenderDialog(baseElement.Instance.Model, selectLayoutType, false, true, true);

			// Cancelling the dialog leaves the element untouched.
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			gridLayout = dialog.SelectedLayout;
			currentLayout = dialog.GridRenderEnum;

			if (currentLayout == GridRenderEnum.DynamicLayout)
			{
				PatternInstanceElement layoutContent = null;

				// Type names are compared case-sensitively, so only the exact strings
				// "LayoutContent" and "Attributes" select a branch.
				if (baseElement.Type == "LayoutContent")
				{
					layoutContent = baseElement;
					layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", gridLayout.DynamicLayoutObject);
					layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
				}
				else if (baseElement.Type == "Attributes")
				{
					// An attributes element is removed from its parent, and a new layoutContent
					// child is added in its place; the lines after this block then configure that
					// new child.
					PatternInstanceElement parentElement = (PatternInstanceElement)baseElement.Parent;
					parentElement.Children.Remove(baseElement);
					layoutContent = (PatternInstanceElement)parentElement.Children.AddNewElement("layoutContent");
				}

				layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", gridLayout.DynamicLayoutObject);
				layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
			}
			else if (currentLayout == GridRenderEnum.Grid && baseElement.Type == "LayoutContent")
			{
				PatternInstanceElement parentElement = (PatternInstanceElement)baseElement.Parent;
				parentElement.Children.Remove(baseElement);

				PatternInstanceElement attList = (PatternInstanceElement)parentElement.Children.AddNewElement("attributes");

				TransactionLevel root = ESResolversHelper.FindRelatedTransaction(parentElement).Structure.Root;
				// This flag decides the visibility rule applied to every attribute in the loop
				// below.
				bool hasDescription = root.Attributes.Where((att) => att.IsDescriptionAttribute).Any();
				bool showInExtraSmall = true;

				foreach (TransactionAttribute att in root.Attributes)
				{
					PatternInstanceElement newLayoutAttribute = (PatternInstanceElement)attList.Children.AddNewElement("attribute");
					// If a description attribute exists, only description attributes become
					// visible; otherwise only the first attribute does. For example, with Id, Name
					// (description) and Price, only Name is visible; with no description
					// attribute, only Id is visible.
					bool visible = hasDescription ? att.IsDescriptionAttribute : showInExtraSmall;

					newLayoutAttribute.Attributes.SetPropertyValue("attribute", att.Attribute);
					newLayoutAttribute.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", visible);
					newLayoutAttribute.Attributes.SetPropertyValue("showInExtraSmall", visible);

					// Clearing the flag after the first pass limits the fallback visibility to the
					// first attribute.
					showInExtraSmall = false;
				}
			}
		}
	}
}
