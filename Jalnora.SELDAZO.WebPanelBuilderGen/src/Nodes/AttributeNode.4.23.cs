/*
 * Part of the AttributeNode designer node, which writes generated source lines into a
 * StringBuilder and exposes values taken from the object returned by GetAttribute.
 * AppendConditionalCellClassCode builds a column's ColumnClass assignment, as a Do Case block when
 * conditional classes are set. AppendInitializationCode emits the hide statement first and then
 * the contextual help statements. HideAttribute picks what to hide from the form type and from
 * whether the node sits in a grid. The Get...ControlName and variable-name members pass the
 * ControlDef and VariableDef keys declared on the class to GetControlName and GetVariableName.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Artech.Common.Collections;
    using Artech.Common.Helpers;
    using Artech.Common.Helpers.Reflection;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Grid.Utils;
    using Jalnora.SELDAZO.Common.Grids;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.Common.Section.Utils;
    using Jalnora.SELDAZO.Common.ThemeClass;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.Common.Types.ExtendedAttributes;
    using Jalnora.SELDAZO.Common.Utils;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Language;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Artech.Udm.Framework;

    // The first argument of each ControlDef, VariableDef and IconDef is the key the members below
    // pass to GetControlName or GetVariableName, such as "TableContainer" or "IsVisibleVariable".
    // Each name pattern embeds {InternalName}, so every node gets its own control and variable
    // names.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    [ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        #region [IGetAvailableConditionalColumnClasses Members]
        
        // The class list comes from one of two helpers depending on form type. If conditional
        // classes are set, each condition gets its own Case branch and the base list goes under
        // Otherwise; if not, a single assignment is written. For classes c1 and c2 the joined
        // expression is c1 + !" " + c2.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            List<string> cssClasses;

            // Computed once because every ColumnClass assignment below targets this same control
            // expression, resolved against the parent node.
            string attributeReference = Attribute.GetExpressionFromWebLayoutAttribute(GetParent());

            // Responsive forms pass the grid's order flag, the title-order flag and the four
            // screen-size flags. Other forms pass one flag, true only when title ordering applies
            // and the designer settings have ApplyColumnStyles set.
            if (this.GetWebFormType() == WebFormGenerators_Enum.Responsive)
                cssClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ShouldGenerateOrder(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            else
                cssClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.GetParent<WebPanelDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().ApplyColumnStyles);

            // A null ConditionalCellClasses and an empty ConditionalClasses list both fall through
            // to the single unconditional assignment.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // Joined before rowClass is added, so the Case branches never carry rowClass. The
                // Select is an identity projection.
                string classCode = string.Join(" + !\" \" + ", cssClasses.Select(c => c).ToArray());

                sb.Append_("Do Case");

                foreach (var conditionalClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.Append_($"Case {conditionalClass.ConditionDefinition}");

                    // Each branch keeps the base classes and adds its own style class. For a class
                    // named Red the line ends with + !" " + StyleClass:Red.
                    sb.Append_($"{attributeReference}.ColumnClass = {classCode} + !\" \" + StyleClass:{conditionalClass.Class}");
                }

                sb.Append_("Otherwise");

                // Adds rowClass to the list returned by the helper only after all Case branches
                // are written, so only the Otherwise branch gets it. A null or empty rowClass is
                // skipped.
                if (!rowClass.IsNullOrEmpty())
                    cssClasses.Add(rowClass);

                string otherwiseCode = string.Join(" + !\" \" + ", cssClasses.Select(c => c).ToArray());
                sb.Append_($"{attributeReference}.ColumnClass = {otherwiseCode}");

                sb.Append_("EndCase");
            }
            else
            {
                if (!rowClass.IsNullOrEmpty())
                    cssClasses.Add(rowClass);

                string nonConditional = string.Join(" + !\" \" + ", cssClasses.Select(c => c).ToArray());
                sb.Append_($"{attributeReference}.ColumnClass = {nonConditional}");
            }
        }
        #endregion

        #region IWebFormGenerator Members
     
        // Web forms and nodes inside a grid hide the attribute control itself. Any other case
        // hides the TableContainer control that wraps it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideAttribute(StringBuilder sb)
        {
            if (this.GetWebFormType() == WebFormGenerators_Enum.Web)
                sb.Append_($"{Attribute.GetExpressionFromWebLayoutAttribute(GetParent())}.Visible = False");
            else if (this.IsInsideGrid())
                sb.Append_($"{Attribute.GetExpressionFromWebLayoutAttribute(GetParent())}.Visible = False");
            else
                sb.Append_($"{GetTableContainerControlName()}.Visible = False");
        }
        
        // Both steps write into the same builder. The help step also returns early for nodes that
        // are not visible.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Nodes under a FreeStyleGridNode get no hide statement here;
            // AppendFreeStyleRefreshCode writes the same hide call when Visible is false.
            if (!this.IsInsideParentType<FreeStyleGridNode>())
            {
                // Nodes placed directly under GridColumnsNode are not hidden by this step.
                if (!(GetParent() is GridColumnsNode) && !Visible)
                    HideAttribute(sb);
            }
        }

        // Writes nothing when the help value is null or empty, when the node is hidden, or when
        // the form is not Responsive. A grid column puts the help into its title, while any other
        // placement sets the tooltip of its ContextHelpImage control.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            string contextHelpValue = GetContextualHelpValue();

            if (String.IsNullOrEmpty(contextHelpValue) || !Visible)
                return;

            if (this.GetWebFormType() != WebFormGenerators_Enum.Responsive)
                return;

            if (GetParent() is GridColumnsNode)
            {
                // TitleFormat 3 is set before Title, and the column title is then written as HTML.
                // The description goes in one div, and the help text sits in a second div as a
                // title attribute. The help text passes through
                // LanviRaEncodeForHtmlAttribute before being placed inside that attribute.
                sb.Append_($"{Attribute.GetExpressionFromWebLayoutAttribute(GetParent())}.TitleFormat = 3");
                // The description is placed as literal text inside the quoted title string. The
                // help value, by contrast, is joined in as an expression that is evaluated and
                // encoded when the generated code runs.
                sb.Append_($"{Attribute.GetExpressionFromWebLayoutAttribute(GetParent())}.Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextHelpValue + ") + '\"/>'");
            }
            else
                sb.Append_($"{GetContextualHelpImageControlName()}.TooltipText = {contextHelpValue}");
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            /* Si la columna no es visible en el FreeStyle hay que ocultarla */
            if (!Visible)
                HideAttribute(sb);
        }
        
        // Falls back to INTERNAL_NONE when GetAttribute returns something that is not an
        // Attribute.
        public Jalnora.Genexus.Common.eDBType DataType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (GetAttribute() is Genexus.Common.Objects.Attribute ? ((Genexus.Common.Objects.Attribute)(GetAttribute())).Type : Jalnora.Genexus.Common.eDBType.INTERNAL_NONE); }
        }

        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetAttribute(); }
        }

        // Gives an empty string when GetAttribute is not an Attribute; EffectiveVarAttName returns
        // this same value.
        public string ValueExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetAttribute() is Genexus.Common.Objects.Attribute ? ((Genexus.Common.Objects.Attribute)GetAttribute()).Name : string.Empty; }
        }
        
        public string EffectiveVarAttName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ValueExpression; }
        }
        
        // This node never reports itself as required.
        public bool Required
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }
        
        // Compares the string forms of the current and default description themes, and is true
        // only when they differ.
        public bool ForceGenerateSeparateDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
        }
        
        #endregion

        #region IAbstractWebFormGenerator Members
        
        public bool IsVariableControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }
        
        #endregion

        #region Contextual help methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetContextualHelpImageControlName()
        {
            return GetControlName("ContextHelpImage");
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldBeIncludedInForm()
        {
            return true;
        }
        
        // A null theme gives an empty string instead of a value.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDescriptionTheme()
        {
            return (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTableContainerControlName()
        {
            return GetControlName("TableContainer");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLabelControlName()
        {
            return GetControlName("Label");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLeftTextControlName()
        {
            return GetControlName("LeftText");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRightTextControlName()
        {
            return GetControlName("RightText");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLeftTextTheme()
        {
            return GetText(LeftTextTheme);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRightTextTheme()
        {
            return GetText(RightTextTheme);
        }

        #region IGridAttributeNode Members

        // Splits the settings string on commas and trims each entry, so "A, B" gives ["A", "B"].
        // An empty setting gives one empty entry.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            return GetParent<WebPanelDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().AvailableThemeClasses.Split(',').Select(x => x.Trim()).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAssignmentValueCode(StringBuilder sb)
        { }

        // Reads the node's AllowRuntimeColumnSelection setting directly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetHasRunTimeColumnSelection()
        {
            return AllowRuntimeColumnSelection;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        { }

        #endregion

        #region IDataItem Members

        // Unlike ValueExpression, this and FieldName read Name from GetAttribute without a type
        // check.
        public string CompleteName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetAttribute().Name; }
        }

        public string FieldName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetAttribute().Name; }
        }

        public bool IsVariable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }

        #endregion

        #region ICustomizableColumn

        // Returns one page id when the node sits directly under GridColumnsNode and the other id
        // for any other parent.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            if (GetParent() is GridColumnsNode)
                return 20007;
            else
                return 19988;
        }

        #endregion

        #region IGridItem Members

        // Explicit interface implementation, so the node's own InternalName is seen through
        // IGridItem.
        string IGridItem.InternalName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return InternalName; }
        }

        #endregion

        #region Grid Column Properties

        // Resolves the name declared by the IsVisibleVariable VariableDef on the class.
        public string IsVisibleColumnVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetVariableName("IsVisibleVariable"); }
        }

        public string GridSettingsAttributeContainerControlName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetControlName("GridSettingsContainer"); }
        }

        // True when the node has a ControlInfoNode child.
        public bool HasDefinedControlType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetChildByType<ControlInfoNode>() != null; }
        }

        // Read this only after HasDefinedControlType is true, since it uses the same child lookup
        // without a null check.
        public LanviRaControlType_Enum DefinedControlType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetChildByType<ControlInfoNode>().Type; }
        }

        #endregion
    }
}
