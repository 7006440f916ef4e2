/*
 * Generates procedural code lines into StringBuilders for an attribute placed on a web form or in
 * a grid, and exposes that attribute's type, name and the names of its related controls.
 * AppendInitializationCode and AppendFreeStyleRefreshCode emit visibility and contextual-help
 * statements. AppendConditionalCellClassCode emits column class assignments, wrapped in a Do Case
 * block when conditional classes are configured. Most behaviour branches on whether the parent
 * WebFormNode is a TransactionNode and whether the direct parent is a GridColumnsNode. Control
 * names come from GetCellControlName, called with keys that match the ControlDef and VariableDef
 * names declared on the class.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Nodes;
using System.Linq;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.PackageBaseTypes;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.LanviRaControls;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Extensions;
using System.Text;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    // These attributes declare the node's named controls and variables, each with a name template
    // built from {InternalName}. The keys passed to GetCellControlName below, such as
    // "TableContainer", "Label" and "IsVisibleVariable", are names declared here, so renaming a
    // key here means renaming it at those call sites too.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]

    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Label", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "TextBlock_var_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Production, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Production, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Production, "SelectionSummary_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Production, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Production, "IsVisible_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "{InternalName}_var_LeftText", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.LanviRaVariableControl, ControlVisibilityType_Enum.Production, "RunTimeSelection_TextBlock_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
        #region Handle conditional data classes

        // Emits the ColumnClass assignment for this cell. With conditional classes, each Case gets
        // the base classes plus its theme class, and only the Otherwise branch also gets rowClass.
        // For example, base classes A and B with rowClass R give Otherwise: cell.ColumnClass = "A"
        // + !" " + "B" + !" " + "R".
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            var cellLocator = GetWebControlNameFromNode();

            List<string> classes;
            // Transactions use HTML column classes, where ordering is also gated by the
            // UseOrderClassOnColumns setting. Every other parent takes the responsive classes from
            // the enclosing GridNode, which must exist on that path.
            if (GetParent<WebFormNode>() is TransactionNode)
                classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.Root.GetSettingsProperties<WebPanelDesignerSettings>().UseOrderClassOnColumns);
            else
                classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ResponsiveTable, ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // Each class is quoted and the classes are joined with + !" " +, so the generated
                // expression concatenates them with single spaces.
                var conditionalCellThemeClasses = classes.Select(c => "\"" + c + "\"").ToArray();
                var conditionalCellThemeClassesStr = $"{String.Join(" + !\" \" + ", conditionalCellThemeClasses)}";

                sb.AppendLine("Do Case");

                foreach (var conditional in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {conditional.Condition}");
                    sb.AppendLine($"{cellLocator}.ColumnClass = {conditionalCellThemeClassesStr} + !\" \" + ThemeClass:{conditional.DefaultThemeClass}");
                }

                sb.AppendLine("Otherwise");

                // rowClass is appended only after the Case branches are written, so conditional
                // cases never include the row class.
                if (!String.IsNullOrEmpty(rowClass))
                    classes.Add(rowClass);

                var mergedCellThemeClasses = classes.Select(c => "\"" + c + "\"").ToArray();
                var mergedCellThemeClassesStr = $"{String.Join(" + !\" \" + ", mergedCellThemeClasses)}";
                sb.AppendLine($"{cellLocator}.ColumnClass = {mergedCellThemeClassesStr}");
                sb.AppendLine("EndCase");

                // Returning here keeps the unconditional assignment below from being emitted after
                // the EndCase.
                return;
            }

            // Path with no conditional classes: the single assignment is base classes plus
            // rowClass when rowClass is non-empty.
            if (!String.IsNullOrEmpty(rowClass))
                classes.Add(rowClass);

            var cellThemeClasses = classes.Select(c => "\"" + c + "\"").ToArray();

            var cellThemeClassesStr = $"{String.Join(" + !\" \" + ", cellThemeClasses)}";

            sb.AppendLine($"{cellLocator}.ColumnClass = {cellThemeClassesStr}");
        }

        #endregion

        // Inside a transaction only the attribute control is hidden. Elsewhere its table container
        // is hidden as well, so the surrounding cell disappears too.
        private void HideAttribute(StringBuilder sb)
        {
            if (GetParent<WebFormNode>() is TransactionNode)
            {
                sb.AppendLine($"{GetWebControlNameFromNode()}.Visible = False");
                return;
            }

            sb.AppendLine($"{GetWebControlNameFromNode()}.Visible = False");
            sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
        }

        // Visibility statements are emitted before contextual help; the help step checks Visible
        // itself and does nothing for hidden attributes.
        public void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Free-style grids and grid columns are skipped here; free-style grids hide the
            // attribute through AppendFreeStyleRefreshCode instead.
            if (!IsInsideParentType<FreeStyleGridNode>()
                && !(this.GetParent<BaseType>() is GridColumnsNode)
                && !Visible)
            {
                HideAttribute(sb);
            }
        }

        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // The help value is placed into generated code as an expression, not as a quoted
            // literal.
            string contextualHelp = GetContextualHelpValue();
            if (!contextualHelp.IsEmpty())
            {
                // Help is emitted only for visible attributes outside transactions.
                if (Visible && !(GetParent<WebFormNode>() is TransactionNode))
                {
                    if (this.GetParent<BaseType>() is GridColumnsNode)
                    {
                        // For grid columns the help goes into the column title as HTML:
                        // TitleFormat = 3 is set, then the description sits in a floated div and
                        // the help text, encoded by LanviRaEncodeForHtmlAttribute.Udp, goes into a
                        // title attribute.
                        sb.AppendLine($"{GetWebControlNameFromNode()}.TitleFormat = 3");
                        sb.AppendLine($@"{GetWebControlNameFromNode()}.Title = '<div class=""LanviRaSection_FloatLeft"">{GetDescriptionValue()}</div><div class=""SELDAZOContextHelp"" title=""' + LanviRaEncodeForHtmlAttribute.Udp({contextualHelp}) + '""/>'");
                    }
                    else
                    {
                        // Outside grids the help becomes the tooltip of the ContextHelpImage
                        // control.
                        sb.AppendLine($"{GetContextualHelpImageControlName()}.TooltipText = {contextualHelp}");
                    }
                }
            }
        }

        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
                HideAttribute(sb);
        }

        #region IWebFormGenerator Members

        public eDBType DataType
        {
            // Attribute must be a Jalnora.Genexus.Common.Objects.Attribute; otherwise the as cast
            // yields null and reading Type throws.
            get { return (Attribute as Jalnora.Genexus.Common.Objects.Attribute).Type; }
        }
        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get { return GetAttribute(); }
        }
        public string ValueExpression
        {
            get { return (Attribute as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }
        public string EffectiveVarAttName
        {
            get
            {
                return this.ValueExpression;
            }
        }
        public bool Required
        {
            get { return false; }
        }
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                // True when the description theme differs from its default; the comparison uses
                // the string forms of both values.
                return (this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString());
            }
        }
        public bool IsVariableControl
        {
            get { return true; }
        }

        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }

        public string GetContextualHelpImageControlName()
        {
            return GetCellControlName("ContextHelpImage");
        }
        public bool ShouldBeIncludedInForm()
        {
            return true;
        }
        public string GetDescriptionTheme()
        {
            // A null theme maps to an empty string rather than throwing.
            if (DescriptionTheme == null) return String.Empty;
            return this.DescriptionTheme.ToString();
        }
        public string GetTableContainerControlName()
        {
            return this.GetCellControlName("TableContainer");
        }
        public string GetLabelControlName()
        {
            return GetCellControlName("Label");
        }
        public string GetLeftTextControlName()
        {
            return GetCellControlName("LeftText");
        }
        public string GetRightTextControlName()
        {
            return GetCellControlName("RightText");
        }
        public string GetLeftTextTheme()
        {
            return LeftTextTheme == null ? string.Empty : LeftTextTheme.ToString();
        }
        public string GetRightTextTheme()
        {
            return RightTextTheme == null ? string.Empty : RightTextTheme.ToString();
        }

        #endregion

        #region IGridAttributeNode

        public string[] GetAvailableClasses()
        {
            // The StandardClassesToAddToColumns setting is a comma-separated list, and each entry
            // is trimmed. For example, "A, B" gives ["A","B"], while an empty setting gives one
            // empty entry.
            var divClasses = (this.Root.GetSettingsProperties<WebPanelDesignerSettings>()).StandardClassesToAddToColumns.Split(',').ToArray();
            divClasses = divClasses.Select(d => d.Trim()).ToArray();
            return divClasses;
        }

        public void AppendAssignmentValueCode(StringBuilder sb)
        {

        }

        public bool GetHasRunTimeColumnSelection()
        {
            return AllowRuntimeColumnSelection;
        }

        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {

        }


        public string CompleteName
        {
            get { return (this.GetAttribute()).Name; }
        }

        public string FieldName
        {
            get { return (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }

        public bool IsVariable { get { return false; } }

        public Jalnora.Genexus.Common.ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }

        public string IsVisibleColumnVariableName
        {
            get
            {
                return GetCellControlName("IsVisibleVariable");
            }
        }

        public string GridSettingsAttributeContainerControlName
        {
            get { return GetCellControlName("GridSettingsContainer"); }
        }

        public bool HasDefinedControlType
        {
            // Callers should check this before reading DefinedControlType, which dereferences the
            // ControlInfoNode child directly.
            get { return GetChildByType<ControlInfoNode>() != null; }
        }

        public LanviRaControlType_Enum DefinedControlType
        {
            get { return GetChildByType<ControlInfoNode>().ControlType; }
        }

        // Grid columns and other placements return different help page ids.
        public override int GetHelpPageId()
        {
            if (GetParent<BaseType>() is GridColumnsNode)
                return 20007;
            else
                return 19988;
        }

        // Explicit IGridItem implementation that forwards the node's own InternalName.
        string IGridItem.InternalName
        {
            get { return InternalName; }
        }

        #endregion
    }
}
