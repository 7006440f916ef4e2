using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls.ListControl;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls.Menu;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Controls;
using Artech.LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [IconDef("NoSkipAttribute", @"LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", @"LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AnyAttributeNestedLevel, @"IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.AnyAttributeNestedLevel, @"GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AnyAttributeNestedLevel, @"S_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.AnyAttributeNestedLevel, @"Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AnyAttributeNestedLevel, @"SelectionSummary_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, @"Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, @"{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, @"{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, @"{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, @"{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, @"TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, @"{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AnyAttributeNestedLevel, @"RunTimeSelection_TextBlock_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), CaptionProperties = "Attribute", InternalNameVisible = true, InternalNameReadonly = true, ImageProperties = @"ElementRelativePosition: Visible:Required")]
    public partial class AttributeNode : BaseDesignerNode
        , IElementRelativePosition
        , IWebFormGenerator
        , IAbstractWebFormGenerator
        , INodeIsVisibleProperty
        , INodeGetDefaultValue
        , IVariablesGenerator
        , IGridAttributeNode
        , IGridItem
        , IGetAvailableConditionalColumnClasses
        , IGetCommands
        , IDataItem
        , ICustomizableColumn
        , IStandardGridDataColumn
        , IStandardGridColumn
    {

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string attributeName = Attribute.GetName(Part.KB);
            List<string> columnClasses;

            if ((Part.RootNode as WebFormNode).FormGenerator == WebFormGenerators_Enum.PanelBuilder)
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnPosition(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle);
            }

            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                string defBlock = string.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());

                sb.AppendLine("Do Case");

                foreach (ConditionalThemeClass cond in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + cond.RuleExpression);
                    sb.AppendLine(attributeName + ".ColumnClass = " + defBlock + " + !\" \" + StyleClass:" + cond.StyleClass);
                }

                sb.AppendLine("Otherwise");
                if (!rowClass.IsEmpty())
                {
                    columnClasses.Add(rowClass);
                }

                string otherwiseBlock = string.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());
                sb.AppendLine(attributeName + ".ColumnClass = " + otherwiseBlock);

                sb.AppendLine("EndCase");
            }
            else
            {
                if (!rowClass.IsEmpty())
                {
                    columnClasses.Add(rowClass);
                }

                string classesBlock = string.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());
                sb.AppendLine(attributeName + ".ColumnClass = " + classesBlock);
            }
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        private void HideAttribute(StringBuilder sb)
        {
            if ((Part.RootNode as WebFormNode).FormGenerator == WebFormGenerators_Enum.Transaction)
            {
                sb.AppendLine(Attribute.GetName(Part.KB) + ".Visible = False");
            }
            else
            {
                if (this.IsDataObjectAttribute())
                {
                    sb.AppendLine(Attribute.GetName(Part.KB) + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                }
            }
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendControlInfoInitialization(sb);
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public void AppendControlInfoInitialization(StringBuilder sb)
        {
            ControlInfoNode cinode = GetChildByType<ControlInfoNode>();

            if (cinode != null)
            {
                if (cinode.ControlType != LanviRaControlType_Enum.CORDLR7ChartsChart)
                {
                    return;
                }

                sb.AppendChartInitializationCode(
                    Attribute.GetName(KB),
                    cinode.DataProvider?.GetRefersToObject(KB) as DataProvider,
                    cinode.CallPrograms?.GetValidValues());
            }
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (Parent is GridColumnsNode)
            {
                return;
            }

            if (IsInsideParentType<FreeStyleGridNode>())
            {
                return;
            }

            if (Visible)
            {
                return;
            }

            HideAttribute(sb);
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            string rule = GetContextualHelpValue();

            if (rule.IsEmpty())
            {
                return;
            }

            if (!Visible)
            {
                return;
            }

            if ((Part.RootNode as WebFormNode).FormGenerator != WebFormGenerators_Enum.PanelBuilder)
            {
                return;
            }

            if (Parent is GridColumnsNode)
            {
                sb.AppendLine(Attribute.GetName(KB) + ".TitleFormat = 3");
                sb.AppendLine(Attribute.GetName(KB) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + rule + ") + '\"/>'");
            }
            else
            {
                sb.AppendLine(this.GetAssociatedControlInternalName("ContextHelpImage") + ".TooltipText = " + rule);
            }
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
            {
                HideAttribute(sb);
            }
        }

        public eDBType DataType
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return (Attribute.GetReferencedPart(Part.KB) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
        }

        public ITypedObject TypeInfo
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return GetAttribute(); }
        }

        public string ValueExpression
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return (Attribute.GetReferencedPart(Part.KB) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }

        public string EffectiveVarAttName
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return ValueExpression; }
        }

        public bool Required
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return false; }
        }

        #region IElementRelativePosition Members

        public bool ForceGenerateSeparateDescription
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get
            {
                return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
            }
        }

        #endregion IElementRelativePosition Members

        #region IVariableInfo Members

        public bool IsVariableControl
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return true; }
        }

        #endregion

        #region IWebControlInfo Members

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetContextualHelpImageControlName()
        {
            return this.GetAssociatedControlInternalName("ContextHelpImage");
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetDescriptionTheme()
        {
            if (DescriptionTheme == null)
            {
                return String.Empty;
            }

            return DescriptionTheme.ToString();
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif
        public string GetTableContainerControlName()
        {
            return this.GetAssociatedControlInternalName("TableContainer");
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetLabelControlName()
        {
            return this.GetAssociatedControlInternalName("Label");
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetLeftTextControlName()
        {
            return this.GetAssociatedControlInternalName("LeftText");
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetRightTextControlName()
        {
            return this.GetAssociatedControlInternalName("RightText");
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetLeftTextTheme()
        {
            return LeftTextTheme.FillThemePadding();
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetRightTextTheme()
        {
            return RightTextTheme.FillThemePadding();
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif 

        public void SetLabelWidth(string width)
        {
            labelWidth = width;
        }

        #endregion

        #region IGetAvailableConditionalClasses Members

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string[] GetAvailableClasses()
        {
            return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().StyleSheetClasses.Split(',')
                .Select(p => p.ToString()).ToArray();
        }
        #endregion

        #region IVariablesGenerator Members

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif
        public void AppendAssignmentValueCode(StringBuilder sb)
        {
        }
        #endregion


        #region IGridAttributeNode Members

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif
        public bool GetHasRunTimeColumnSelection()
        {
            return AllowRuntimeColumnSelection;
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }
        #endregion IGridAttributeNode Members



        string IGridItem.InternalName
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get
            {
                return InternalName;
            }
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        private bool rt(Jalnora.Genexus.Common.Parts.TransactionAttribute tAtt)
        {
            return object.Equals(tAtt.Attribute, Attribute?.GetReferencedPart(Part.KB));
        }

        public string CompleteName
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return GetAttribute().Name; }
        }

        public string FieldName
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return GetAttribute().Name; }
        }

        public bool IsVariable
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return false; }
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }

        public string IsVisibleColumnVariableName
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get
            {
                return this.GetAssociatedVariableName("IsVisibleVariable");
            }
        }

        public string GridSettingsAttributeContainerControlName
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get
            {
                return this.GetAssociatedControlInternalName("GridSettingsContainer");
            }
        }

        public bool HasDefinedControlType
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return GetChildByType<ControlInfoNode>() != null; }
        }
        public LanviRaControlType_Enum DefinedControlType
        {
#if DEBUG
            [MethodImpl(MethodImplOptions.NoInlining)]
#endif
            get { return GetChildByType<ControlInfoNode>()?.ControlType ?? LanviRaControlType_Enum.eLabel; }
        }


#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public override int GetHelpPageId()
        {
            if (Parent is GridColumnsNode)
            {
                return 20007;
            }
            return 19988;
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public bool IsBasedOnAttribute()
        {
            return true;
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetName()
        {
            return Attribute.GetName(KB);
        }

#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif

        public string GetColumnType()
        {
            return "att";
        }
    }
}
