/*
 * Lets the user switch a pattern element's grid between a dynamic layout and a grid render, and
 * converts the element to match the choice. Exec reads the root element's "webFormDefaults"
 * property to choose which generators the dialog lists. It then shows SelectGridRenderDialog and,
 * on OK, passes the element to a PatternDynamicLayoutHelper conversion picked by the chosen render
 * and the element's Type, "LayoutContent" or "Attributes". Query disables the command for an
 * "Attributes" element whose parent already has a "LayoutContent" child.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace GarmeLin.GarroTix.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
 		public override string Text { get { return Messages.CmdChangeGridLayout; } }
 
		public override void Exec(CommandData cmdData)
		{
            // FlexibleLayout is the default; only the exact string "Responsive Web Design" widens
            // it to FlexibleLayoutAndRWD.
            WebFormGenerators_Enum webFormGeneratorType = WebFormGenerators_Enum.FlexibleLayout;

            //First check if the Web Form Custom Type is using responsive design, if so the combo should list
            //both RWD and flexible layout
            if (((PropertiesObject)BaseElement.Instance.PatternPart.RootElement.Attributes).GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
                webFormGeneratorType = WebFormGenerators_Enum.FlexibleLayoutAndRWD;

            // The fourth argument is true when this element is "Attributes" or no child of its
            // parent is "Attributes", so a "LayoutContent" element beside an "Attributes" sibling
            // passes false.
            SelectGridRenderDialog selectLayoutRenderDlg = new SelectGridRenderDialog(BaseElement.Instance.Model, webFormGeneratorType, false, BaseElement.Type == "Attributes" || BaseElement.Parent.Children.All(c => c.Type != "Attributes"), true);

            selectLayoutRenderDlg.ShowDialog();
            // Cancel or any other non-OK result leaves the element untouched.
            if (selectLayoutRenderDlg.DialogResult != System.Windows.Forms.DialogResult.OK)
                return;

            DynamicLayoutDefinition definition = (DynamicLayoutDefinition)selectLayoutRenderDlg.SelectedLayout;
            GridRenderEnum selectedGridRender = selectLayoutRenderDlg.GridRenderEnum;

            // Only these two renders act, and each acts only for the listed element types, so
            // RWDGridRender on an "Attributes" element changes nothing.
            if (selectedGridRender == GridRenderEnum.Basic)
            {
                //Grid Dynamic layout
                if (BaseElement.Type == "LayoutContent")
                {
                    PatternDynamicLayoutHelper.UdpateFromDynamicLayoutToDynamicLayout(BaseElement, (KBObjectReference)definition.DynamicLayoutObject);
                }
                else if (BaseElement.Type == "Attributes")
                {
                    PatternDynamicLayoutHelper.UpdateFromGridToDynamicLayout(BaseElement, (KBObjectReference)definition.DynamicLayoutObject);
                }
            }
            else if (selectedGridRender == GridRenderEnum.RWDGridRender)
            {
                //Changed from dynamiclayout to rwdgrid render - update visual instances elements
                if (BaseElement.Type == "LayoutContent")
                {
                    PatternDynamicLayoutHelper.UpdateFromDynamicLayoutToGrid(BaseElement);
                }
            }
		}

		/// <summary>
		/// Query only ever disables the "Attributes" element when a "LayoutContent" sibling exists,
		/// and enables the command in every other case.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			var root = BaseElement.Parent;
			if (BaseElement.Type == "Attributes" && root.Children.Any(c => c.Type == "LayoutContent"))
			{
				status.State = CommandState.Disabled;
				return;
			}

			status.State = CommandState.Enabled;
		}
	}
}
