/*
 * Builds the grid node's settings output: one override decides whether grid settings are generated
 * at all, and the other appends runtime column switches to the abstract form text.
 * ShouldGenerateGridSettings checks the .NET Core runtime first and, there, returns the
 * AllowRuntimeColumnSelection flag directly. Otherwise it reads the designer settings and the form
 * generator before falling back to the base rule. AppendGridContentSettingsAbstractForm lets the
 * base write first. It then walks the grid column children in order and, for every one found among
 * the hideable columns, writes a selector text block section followed by a switch variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.SpecializedForms.PropertiesWindow;
using Jalnora.Architecture.UI.Framework.Wcf;
using Jalnora.Architecture.UI.Framework.Wizards;
using Jalnora.GXplorer.Common.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Actions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Logic;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Logic.BlockTables;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Definition;
using Jalnora.SELDAZO.WebPanelBuilderGen.PHN;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.IOSBehavior;
using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.Nodes.Actions;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common.WebLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NodeProperties;
using DesignTime = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NodeProperties.DesignTime;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Definition.Generators;
using SELDAZO.Packages.Editors.UI;
using Jalnora.Core.UI.Widgets;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These ControlDef, VariableDef and MethodDef attributes declare hidden controls, variables
    // and events whose name patterns carry the {InternalName} placeholder.
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "GridFiltersUC_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Hidden, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Hidden, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Hidden, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Hidden, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn_{InternalName}", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Subroutine, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateGridSettings()
        {
            // On .NET Core only this flag decides, so the Excel and generator checks and the base
            // rule are never consulted there.
            if (RuntimeVersion.IsNetCore)
                return AllowRuntimeColumnSelection;

            // The direct cast requires Part to be a FormDesignerPart; any other part type throws
            // InvalidCastException here.
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

            // Settings are suppressed only when Excel export is off and the generator is
            // Responsive. With ExportToExcelEnabled true, control falls through to the base rule
            // whatever the generator is. If Part is not a WebFormPart, or its node is not a
            // WebFormNode, the as-casts and ?. hand null to WebFormGenerator.
            if (!settings.ExportToExcelEnabled && WebFormNode.WebFormGenerator((Part as WebFormPart)?.Node as WebFormNode) == WebFormGenerators_Enum.Responsive) return false;

            // In every remaining case the base class rule decides.
            return (base.ShouldGenerateGridSettings());

        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // Base content is appended first, so the column switches below always follow it in sb.
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

            // This is the same condition as the .NET Core branch of ShouldGenerateGridSettings. In
            // any other case only the base output is written.
            if (RuntimeVersion.IsNetCore && AllowRuntimeColumnSelection)
            {
                // A child is emitted only if it appears in the set that matches its node type.
                // Columns left out of these sets, and children of other node types, produce no
                // output.
                GetHideableColumns(out IEnumerable<AttributeNode> availableAttributes, out IEnumerable<VariableNode> availableVariables, out IEnumerable<SDTVariableNode> availableSDTVariables);

                // Walking the GridColumnsNode children keeps the switches in the grid's column
                // order rather than the order of the hideable sets.
                foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
                {
                    if (node is AttributeNode attr && availableAttributes.Contains(attr))
                    {
                        // The section is opened and closed right away, so it wraps only the
                        // selector text block; the switch variable is appended after EndSection,
                        // outside it.
                        sb.AppendLine(WebLayoutHelper.Section(GenerateRuntimeSelectorTextblockField(attr.InternalName, null, attr.SelectorTextBlock)));
                        sb.AppendLine(WebLayoutHelper.EndSection());
                        // labelPosition set to None is passed as a control parameter for the
                        // switch variable below.
                        var controlParameters = new Dictionary<string, object>
                        {
                            { "labelPosition", "None" }
                        };
                        // The switch is bound to the attribute's IsVisibleVariable, and its name
                        // comes from GenerateAttributeSwitchVariableName applied to InternalName.
                        // The variable and SDT branches below use their own name generators.
                        sb.AppendLine(WebLayoutHelper.Variable(attr.IsVisibleVariable, null, GenerateAttributeSwitchVariableName(attr.InternalName), null, controlParameters));
                    }
                    else if (node is VariableNode var && availableVariables.Contains(var))
                    {
                        // The layout matches the attribute branch: a closed section holding the
                        // text block, then the switch.
                        sb.AppendLine(WebLayoutHelper.Section(GenerateRuntimeSelectorTextblockField(var.InternalName, null, ((VariableNode)var).SelectorTextBlock)));
                        sb.AppendLine(WebLayoutHelper.EndSection());
                        var controlParameters = new Dictionary<string, object>
                        {
                            { "labelPosition", "None" }
                        };
                        // A plain variable column binds its switch to IsVisibleVariable, named
                        // through GenerateVariableSwitchVariableName.
                        sb.AppendLine(WebLayoutHelper.Variable(((VariableNode)var).IsVisibleVariable, null, GenerateVariableSwitchVariableName(var.InternalName), null, controlParameters));
                    }
                    else if (node is SDTVariableNode sdtVar && availableSDTVariables.Contains(sdtVar))
                    {
                        // The SDT branch repeats the same section-then-switch layout.
                        sb.AppendLine(WebLayoutHelper.Section(GenerateRuntimeSelectorTextblockField(sdtVar.InternalName, null, ((SDTVariableNode)sdtVar).SelectorTextBlock)));
                        sb.AppendLine(WebLayoutHelper.EndSection());
                        var controlParameters = new Dictionary<string, object>
                        {
                            { "labelPosition", "None" }
                        };
                        // An SDT column binds to IsVisibleSDTVariable rather than
                        // IsVisibleVariable, named through GenerateSDTVariableSwitchVariableName.
                        sb.AppendLine(WebLayoutHelper.Variable(sdtVar.IsVisibleSDTVariable, null, GenerateSDTVariableSwitchVariableName(sdtVar.InternalName), null, controlParameters));
                    }
                }
            }
        }
    }
}
