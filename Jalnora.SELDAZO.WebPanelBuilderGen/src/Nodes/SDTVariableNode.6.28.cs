/*
 * Supplies the conditional theme classes a named column may use, for a node that places an SDT
 * variable on a generated web panel. The lookup first tries the grid item matching the name and
 * falls back to the settings of the enclosing complete web panel. It then drops the classes that
 * CommonHelpers reports as this node's left and right text classes. The evaluator expression
 * output is left null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Impl;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Genexus.Common.Parts.GridEvents;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts.Evaluator;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SDTVariable",
    false,
    "LanviRa.Resources.Icons, SDT",
    typeof(LanviRa.Resources.Icons),
    InternalNameVisible = false,
    InternalNameDescription = "Name",
    CaptionProperties = "SDT:Field"
    )]
#pragma warning disable CS0618 // Type or member is obsolete
    [ControlDef("RequiredTextBlock", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisible, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NotVisible, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisible, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Declaration, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NotVisible, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, CommonGenerationHelpers.ICustomizableColumn
#pragma warning restore CS0618 // Type or member is obsolete
    {
        public void GetAvailableConditionalColumnClasses(string name, out ConditionalClassEvaluator evaluatorExpression
            , out ConditionalThemeClass[] condClasses)
        {
            // Both outputs are out parameters and must be assigned on every path;
            // evaluatorExpression is not assigned again below, so callers always receive null for
            // it.
            evaluatorExpression = null;
            condClasses = null;
            // A null result means no grid item matches the name, which selects the panel-wide
            // fallback below.
            IGridItem item = FindGridItem(name);
            if (item != null)
            {
                condClasses = item.GetAvailableConditionalColumnClasses().ToArray();
            }
            else
            {
                // The fallback reads the class list shared by the whole web panel rather than one
                // column's list.
                ICompleteWebPanel panel = GetParent<ICompleteWebPanel>();
                condClasses = panel.Settings.AvailableConditionalClasses.ToArray();
            }

            if (condClasses != null)
            {
                // Removes this node's own left and right text classes by exact, case-sensitive
                // string equality, so a class whose name differs only in letter case is kept; both
                // helpers are called again for every candidate class.
                condClasses = condClasses.Where(a => a.ClassName != CommonHelpers.GetLeftTextClasses(this) && a.ClassName != CommonHelpers.GetRightTextClasses(this))
                    .ToArray();
            }
        }
    }
}
