/*
 * Emits code text into StringBuilders for an attribute placed on a designed web form or grid, and
 * exposes the attribute's name, type and themes to the form and report generators. Column-class
 * assignments are built from responsive or HTML class lists; when conditional cell classes exist
 * they are wrapped in a Do Case block. Initialization runs three steps in a fixed order:
 * contextual help, then control-info setup, then hiding when not visible. Control and variable
 * names are looked up by the keys declared in the ControlDef and VariableDef attributes on the
 * class, so a key used in code must match one declared there.
 */
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef key here, such as TableContainer, Label, LeftText, RightText or
    // ContextHelpImage, is the string passed to GetControlName further down, and its pattern
    // includes the node's InternalName; renaming a key means changing both places.
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "TextBlock_var_{InternalName}", isUserModifiable: true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "{InternalName}_GridSettingsContainer", isUserModifiable: true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "{InternalName}_ColumnsFilterSection", isUserModifiable: true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "{InternalName}_att_ContextHelpImage", isUserModifiable: true )]
    [ControlDef( "RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "RunTimeSelection_TextBlock_{InternalName}", isUserModifiable: true )]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "{InternalName}_var_RightText", isUserModifiable: true )]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "{InternalName}_var_LeftText", isUserModifiable: true )]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "Table_Container_{InternalName}", isUserModifiable: true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DefaultVisible | ControlVisibilityType_Enum.Code, "TextBlock_var_Required_{InternalName}", isUserModifiable: true )]
    [VariableDef( "AggregationVariable", VariableVisibilityType_Enum.Code, "Aggregation_{InternalName}", isUserModifiable: true )]
    [VariableDef( "RowSelectionVariable", VariableVisibilityType_Enum.Code, "S_{InternalName}", isUserModifiable: true )]
    [VariableDef( "GridKey", VariableVisibilityType_Enum.Code, "GridKey_{InternalName}", isUserModifiable: true )]
    [VariableDef( "IsVisibleVariable", VariableVisibilityType_Enum.Code, "IsVisible_{InternalName}", isUserModifiable: true )]
    [VariableDef( "SelectionSummaryVariable", VariableVisibilityType_Enum.Code, "SelectionSummary_{InternalName}", isUserModifiable: true )]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition,
                                         IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
                                         IVariablesGenerator,
                                         IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
                                         IGetCommands, IDataItem, ICustomizableColumn,
                                         IStandardGridDataColumn, IStandardGridColumn
    {
        #region Code

        // Writes a ColumnClass assignment joining the classes with a space literal; e.g. classes a
        // and b with rowClass r give X.ColumnClass = 'a' + !" " + 'b' + !" " + 'r'.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // The attribute is formatted as text and used as the control reference on the left of
            // every emitted assignment.
            string columnGridProperty = $"{Attribute}";

            List<string> columnClasses;

            // The layout style of the columns is set using the ColumnClass property.
            string columnClassExpr;
            // Web panels take responsive classes from the parent grid and the per-size ShowIn
            // flags; any other form uses the HTML column classes.
            if (Root as WebFormNode == WebFormGenerators_Enum.WebPanel)
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                // Responsive grid configuration applies only when column-title ordering is
                // generated and the flex-layout setting is on; the cast throws if GenerationObject
                // is not a FormDesignerPart.
                bool useResponsiveGridConfiguration = ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)GenerationObject).GetSettingsProperties<WebPanelDesignerSettings>().FlexLayout.UseResponsiveGridConfiguration;
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(useResponsiveGridConfiguration);
            }

            // A null holder or an empty list both fall through to the single plain assignment
            // below.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This first expression is built before rowClass is added, so the Case branches
                // never contain the row class, only the base classes plus the conditional style
                // class.
                columnClassExpr = string.Join(" + !\" \" + ", columnClasses.Select(c => $@"'{c}'").ToArray());
                sb.AppendLine("Do Case");
                foreach (var conditionalCellClass in ConditionalCellClasses.ConditionalClasses)
                {
                    // Each condition becomes one Case line in the order the conditional classes
                    // are stored; the first matching case wins in the generated code.
                    sb.AppendLine($@"Case {conditionalCellClass.Condition.GetCode()}");
                    sb.AppendLine($"{columnGridProperty}.ColumnClass = {columnClassExpr} + !\" \" + StyleClass:{conditionalCellClass.StyleClass.GetCode()}");
                }
                sb.AppendLine("Otherwise");
                if (!string.IsNullOrEmpty(rowClass))
                {
                    // Adding rowClass here puts it only into the Otherwise branch; an empty or
                    // null rowClass adds nothing.
                    columnClasses.Add(rowClass);
                }
                columnClassExpr = string.Join(" + !\" \" + ", columnClasses.Select(c => $@"'{c}'").ToArray());
                sb.AppendLine($"{columnGridProperty}.ColumnClass = {columnClassExpr}");
                sb.AppendLine("EndCase");
                // Returning here keeps the unconditional assignment below from being emitted a
                // second time after EndCase.
                return;
            }

            if (!string.IsNullOrEmpty(rowClass))
            {
                columnClasses.Add(rowClass);
            }
            columnClassExpr = string.Join(" + !\" \" + ", columnClasses.Select(c => $@"'{c}'").ToArray());

            sb.AppendLine($"{columnGridProperty}.ColumnClass = {columnClassExpr}");
        }

        // Abstract web forms and free-style grid members hide the attribute control itself;
        // everything else hides the table container control named from the TableContainer key.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideAttribute(StringBuilder sb)
        {
            if (Root as WebFormNode == WebFormGenerators_Enum.AbstractWebForm || IsInsideParentType<FreeStyleGridNode>())
            {
                sb.AppendLine($"{Attribute}.Visible = False");
                return;
            }

            sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
        }

        // Appends the three initialization parts; each one may write nothing when its own
        // conditions do not hold.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendInitializationCode(StringBuilder sb)
        {
            // Contextual help has to be set up first because it can overwrite the title of the attribute header.
            AppendContextualHelpInitializationCode(sb);

            AppendControlInfoInitialization(sb);
            AppendVisibilityInitializationCode(sb);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendControlInfoInitialization(StringBuilder sb)
        {
            // No ControlInfoNode child means the attribute keeps its default control and nothing
            // is emitted.
            ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
            if (controlInfo == null) return;

            LanviRaControlType_Enum? controlTypeNullable = (LanviRaControlType_Enum?)controlInfo.ControlType;
            if (controlTypeNullable == null) return;
            LanviRaControlType_Enum controlType = controlTypeNullable.Value;

            // Only these three control types emit setup code; any other value falls out of the
            // switch with no output.
            switch (controlType)
            {
                case LanviRaControlType_Enum.DataSelector:
                    // Data selectors and resource references get the data provider and the
                    // autocomplete provider; the data provider is passed as null when it is not a
                    // DataProvider.
                    sb.AppendControlInfoInitialization($"{Attribute}", controlInfo.DataProvider as DataProvider, controlInfo.AutocompleteDataProvider);
                    break;
                case LanviRaControlType_Enum.DynamicComboControl:
                    sb.AppendDynamicComboControlInfoInitialization($"{Attribute}", controlInfo.ItemValues, controlInfo.ItemDescriptions, controlInfo.ItemsCondition, controlInfo.EmptyItem, controlInfo.EmptyItemText);
                    break;
                case LanviRaControlType_Enum.ResourceReference:
                    sb.AppendResourceReferenceControlInfoInitialization($"{Attribute}", controlInfo.DataProvider as DataProvider, controlInfo.AutocompleteDataProvider);
                    break;
            }
        }

        /// <summary>
        /// Add visibility code for the attribute if it is not visible
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Attributes under grid columns or inside a free-style grid are skipped here;
            // free-style grid members are hidden through AppendFreeStyleRefreshCode instead.
            if (!(this.GetParent() is GridColumnsNode) && !IsInsideParentType<FreeStyleGridNode>())
            {
                if (!Visible)
                {
                    HideAttribute(sb);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Help text is emitted only when a value exists, the attribute is visible, and the
            // root form is a web panel; otherwise nothing is written.
            string contextHelpValue = GetContextualHelpValue();
            if (string.IsNullOrEmpty(contextHelpValue)) return;

            if (!Visible) return;
            if (!(Root as WebFormNode == WebFormGenerators_Enum.WebPanel)) return;

            // For a grid column the help goes into the column title: TitleFormat is set to 3 and
            // the description is placed literally in the markup while the help value is encoded at
            // run time by LanviRaEncodeForHtmlAttribute.
            if (this.GetParent() is GridColumnsNode)
            {
                sb.AppendLine($"{Attribute}.TitleFormat = 3");
                sb.AppendLine($"{Attribute}.Title = '<div class=\"LanviRaSection_FloatLeft\">{GetDescriptionValue()}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({contextHelpValue}) + '\"/>'");
            }
            else
            {
                // Outside grid columns the help value becomes the tooltip of the control named by
                // the ContextHelpImage key.
                sb.AppendLine($"{GetContextualHelpImageControlName()}.TooltipText = {contextHelpValue}");
            }
        }

        // Unlike the initialization path, this hides the attribute whatever its parent is, so
        // free-style grid members are covered.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
            {
                HideAttribute(sb);
            }
        }

        #endregion

        #region  Interop.IWebFormGenerator

        // Casts the Attribute property to the Genexus attribute object; the cast throws if it
        // holds any other type.
        public eDBType DataType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ((Jalnora.Genexus.Common.Objects.Attribute)(Attribute)).DataType; }
        }

        // Returns the same object as GetTypeInfo further down.
        public ITypedObject TypeInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetAttribute(); }
        }

        // The attribute name is used as the value expression, and EffectiveVarAttName reuses it
        // unchanged.
        public string ValueExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ((Jalnora.Genexus.Common.Objects.Attribute)(Attribute)).Name; }
        }

        public string EffectiveVarAttName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ValueExpression; }
        }

        // Always false in this part, whatever the attribute's own settings.
        public bool Required
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        // True when the description theme's text differs from the default theme's text, forcing a
        // separate description to be generated.
        public bool ForceGenerateSeparateDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
            }
        }

        // Always true here, while IsVariable further down is always false.
        public bool IsVariableControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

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

        #endregion

        #region INodeIsVisibleProperty Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        // A null theme yields an empty string rather than null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDescriptionTheme()
        {
            return (DescriptionTheme == null) ? String.Empty : DescriptionTheme.ToString();
        }

        // Name of the container control that HideAttribute hides outside free-style grids and
        // abstract web forms.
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

        // Left and right text themes are mapped through GetStyleGuideStyleClassValue rather than
        // returned as raw values.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLeftTextTheme()
        {
            return GetStyleGuideStyleClassValue(LeftTextTheme);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRightTextTheme()
        {
            return GetStyleGuideStyleClassValue(RightTextTheme);
        }

        // Only stores the width in labelWidth.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLabelWidth(string width)
        {
            labelWidth = width;
        }

        #endregion

        #region IGetAvailableConditionalColumnClasses members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            return WebLayoutHelper.GetHTMLColumnClasses(((FormDesignerPart)GenerationObject).GetSettingsProperties<WebPanelDesignerSettings>().FlexLayout.UseResponsiveGridConfiguration).Select(c => $@"'{c}'").ToArray();
        }
        #endregion

        #region ICommand Members
        /// <summary>
        /// Each class should add the code that perform the assignment in the conditional rules
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAssignmentValueCode(StringBuilder sb)
        {
        }

        // Reports whether run-time column selection is allowed, straight from
        // AllowRuntimeColumnSelection.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetHasRunTimeColumnSelection()
        {
            return AllowRuntimeColumnSelection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }

        #endregion

        #region Report Members

        // Reads the name through GetAttribute, whereas ValueExpression reads the Attribute
        // property; a non-Attribute result from GetAttribute makes this throw.
        public string CompleteName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }

        // Same value as CompleteName.
        public string FieldName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }

        public bool IsVariable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        // Same object returned by the TypeInfo property.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }

        #endregion

        #region ICustomizableColumn
        // Resolved from the IsVisibleVariable key, whose declared pattern is
        // IsVisible_{InternalName}.
        public string IsVisibleColumnVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetVariableName("IsVisibleVariable"); }
        }
        #endregion
    }
}
