/*
 * Editor command that switches a pattern element between a dynamic layout and a plain attribute
 * grid, based on the user's choice in a dialog. It offers the grid-template generator as the
 * default when the pattern root's web form defaults are "Responsive Web Design", and the layouts
 * list otherwise. For Dynamic, the chosen layout is stored on a layout content element and that
 * element is refreshed. For Grid, a layout content element is replaced under its parent by an
 * attributes element filled from the related transaction's root level.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using GarmeLin.GarroTix.Services;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		#region Properties
		public override string Text { get { return Messages.CmdChangeGridLayout; } }
		#endregion

		#region Public Methods
		public override void Exec(CommandData cmdData)
		{
			GridRenderEnum selectedGridRender = GridRenderEnum.Grid;
			DynamicLayoutDefinition dynamicLayout = null;

			WebFormGenerators_Enum defaultGenerator = WebFormGenerators_Enum.LayoutsList;
			if (BaseElement.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				defaultGenerator = WebFormGenerators_Enum.GridTemplate;
			}

			SelectGridRenderDialog dialog = new SelectGridRenderDialog(BaseElement.Instance.Model, defaultGenerator, false, true, true);
			dialog.ShowDialog();
			// Cancelling the dialog returns before anything is read from it, so the pattern
			// instance is left unchanged.
			if (dialog.DialogResult != DialogResult.OK)
				return;

			dynamicLayout = (DynamicLayoutDefinition)dialog.SelectedLayout;
			selectedGridRender = dialog.GridRenderEnum;

			if (selectedGridRender == GridRenderEnum.Dynamic)
			{
				PatternInstanceElement layoutContent = null;
				if (BaseElement.Type == "LayoutContent")
				{
					layoutContent = BaseElement;
					layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
					layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
					PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
				}
				else if (BaseElement.Type == "Attributes")
				{
					// An attributes element is swapped for a new layout content element under the
					// same parent, which then receives the layout reference below.
					PatternInstanceElement parent = BaseElement.Parent;
					parent.Children.Remove(BaseElement);
					layoutContent = parent.Children.AddNewElement("layoutContent");
				}

				layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayout.DynamicLayoutObject);
				layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
				PatternDynamicLayoutHelper.UpdateLayoutContent(layoutContent);
			}
			else if (selectedGridRender == GridRenderEnum.Grid)
			{
				// Grid only acts on a layout content element; on any other element the command
				// does nothing.
				if (BaseElement.Type != "LayoutContent")
					return;

				PatternInstanceElement parent = BaseElement.Parent;
				parent.Children.Remove(BaseElement);
				PatternInstanceElement attributesInstance = parent.Children.AddNewElement("attributes");

				// The attributes come from the root level of the transaction linked to the parent
				// element.
				TransactionLevel level = ESResolversHelper.FindRelatedTransaction(parent).Structure.Root;
				bool hasDescriptionAttribute = level.Attributes.Any(att => att.IsDescriptionAttribute);
				bool isFirst = true;
				foreach (TransactionAttribute att in level.Attributes)
				{
					PatternInstanceElement newItemList = attributesInstance.Children.AddNewElement("attribute");
					// If the level has a description attribute, only description attributes are
					// visible; otherwise only the first one is. Example: A, B(description), C
					// shows only B, while A, B, C with no description shows only A.
					bool visible = hasDescriptionAttribute ? att.IsDescriptionAttribute : isFirst;
					newItemList.Attributes.SetPropertyValue("attribute", att.Attribute);
					newItemList.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", visible);
					newItemList.Attributes.SetPropertyValue("showInExtraSmall", visible);
					isFirst = false;
				}
			}
		}
		#endregion
	}
}
