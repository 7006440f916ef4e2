/*
 * Generates the lines of source code that set up how a designer attribute node appears on a
 * generated web form or grid. Each Append method writes indented lines into a caller's
 * StringBuilder. The target control is always resolved through Attribute.Dms().To(this). Output
 * depends on three things: the generator chosen on the part's WebFormNode (Responsive, HTML or
 * another), whether the node sits in a grid, and its Visible, help and theme properties.
 * AppendInitializationCode runs the visibility, contextual help and control info steps in that
 * fixed order. The read-only properties report type, value expression and fixed answers to the
 * grid and form interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.FormGenerator;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef attributes map logical names to name templates built from the
	// node's InternalName. The keys used with GetControlName in this class ("ContextHelpImage",
	// "TableContainer", "Label", "LeftText", "RightText") match the first argument of these
	// ControlDef entries, so renaming one side without the other breaks the lookup.
	[NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
    [VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Visible, "Aggregations_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [IconDef("InvisibleAtt")]
    [IconDef("NoSkipAtt")]
    public partial class AttributeNode : BaseDesignerNode,
        IElementRelativePosition,
        IWebFormGenerator,
        IAbstractWebFormGenerator,
        INodeIsVisibleProperty,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IGridAttributeNode,
        IGridItem,
        IGetAvailableConditionalColumnClasses,
        IDataItem,
        ICustomizableColumn,
        IStandardGridDataColumn,
        IStandardGridColumn
    {
	    // Emits one assignment of ColumnHeaderClass on the attribute's control, built from the
	    // same column classes that AppendConditionalCellClassCode uses for cells.
	    internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            var controlName = Attribute.Dms().To(this);

            List<string> columnClasses;
            // A Responsive generator takes its classes from the parent grid's layout for this
            // column and the four ShowIn size flags. Any other generator uses the plain HTML
            // column classes.
            if ((Part.GetDefinition() as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Responsive)
            {
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetLayout(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                // Layout panel responsive classes apply only when
                // ShouldGenerateOrderOnColumnTitle() is true and the designer setting is on. If
                // either is false, the plain set is used.
                bool useLayoutPanelResponsiveClasses = ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().UseLayoutPanelResponsiveClasses;
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(useLayoutPanelResponsiveClasses);
            }

            // Each class becomes a quoted literal, and the literals are joined with a quoted
            // space. For example, ["A","B"] gives !"A" + !" " + !"B", which the generated code
            // evaluates to "A B".
            string classes = string.Join(" + !\" \" + ", columnClasses.Select(columnClass => "!\"" + columnClass + "\"").ToArray());

            sb.AppendIndentedLine(controlName.Plus(".ColumnHeaderClass = ").Plus(classes));
        }

        // Emits the ColumnClass assignment for the cell. If the node has conditional classes, this
        // is a Do Case block with one Case per condition and an Otherwise branch. Otherwise it is
        // a single assignment. rowClass is added only when it is non-empty.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            var controlName = Attribute.Dms().To(this);

            List<string> columnClasses;
            if ((Part.GetDefinition() as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Responsive)
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetLayout(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                bool useLayoutPanelResponsiveClasses = ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().UseLayoutPanelResponsiveClasses;
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(useLayoutPanelResponsiveClasses);
            }

            // A null ConditionalCellClasses and an empty ConditionalClasses list are handled the
            // same way: both take the plain assignment branch.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // The Case strings are joined before rowClass is added, so conditional branches
                // get the base classes plus their theme class, but never the row class.
                string classes = string.Join(" + !\" \" + ", columnClasses.Select(columnClass => "!\"" + columnClass + "\"").ToArray());

                sb.AppendIndentedLine("Do Case");
                foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendIndentedLine("Case " + conditionalClass.Condition);
                    // The condition and the theme class name are inserted as given, so each
                    // condition must already be a valid expression in the generated language.
                    sb.AppendIndentedLine(controlName + ".ColumnClass = " + classes + " + !\" \" + StyleClass:" + conditionalClass.ThemeClass);
                }
                sb.AppendIndentedLine("Otherwise");

                // rowClass is added only here, after every Case line has been written, so only the
                // Otherwise branch carries it.
                if (!string.IsNullOrEmpty(rowClass))
                    columnClasses.Add(rowClass);

                string otherwiseClasses = string.Join(" + !\" \" + ", columnClasses.Select(columnClass => "!\"" + columnClass + "\"").ToArray());
                sb.AppendIndentedLine(controlName + ".ColumnClass = " + otherwiseClasses);
                sb.AppendIndentedLine("EndCase");
            }
            else
            {
                // Same rule as the conditional branch: the row class goes after the column classes
                // when it is non-empty.
                if (!string.IsNullOrEmpty(rowClass))
                    columnClasses.Add(rowClass);

                string classes = string.Join(" + !\" \" + ", columnClasses.Select(columnClass => "!\"" + columnClass + "\"").ToArray());
                sb.AppendIndentedLine(controlName + ".ColumnClass = " + classes);
            }
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            // Hiding is written before the help and control info lines, so those later lines
            // always follow a possible Visible = False in the output.
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendControlInfoInitialization(sb);
        }

        // Writes control-info setup for the attribute, based on the ControlType of its
        // ControlInfoNode child. Nothing is emitted if there is no such child, if ControlType is
        // unset, or if ControlType is a value other than the three handled below.
        public void AppendControlInfoInitialization(StringBuilder sb)
        {
            ControlInfoNode ctrlInfoNode = GetChildByType<ControlInfoNode>();

            LanviRaControlType_Enum? controlType = null;

            if (ctrlInfoNode != null)
                controlType = ctrlInfoNode.ControlType;

            if (!controlType.HasValue) return;

            switch (controlType.Value)
            {
                case LanviRaControlType_Enum.DATAPROVIDER:
                {
                    // A missing DataProviderShared reference, or one that does not resolve to a
                    // DataProvider, is passed on as null. A missing parameters value is also
                    // passed as null.
                    DataProvider dataProvider = ctrlInfoNode.DataProviderShared == null ? null : ctrlInfoNode.DataProviderShared.Resolve(Model) as DataProvider;
                    var parameters = ctrlInfoNode.DataProviderParameters == null ? null : ctrlInfoNode.DataProviderParameters.Value;
                    sb.AppendDataProviderControlInfo(Attribute.Dms().To(this), dataProvider, parameters);
                    break;
                }
                case LanviRaControlType_Enum.GRID:
                {
                    // The GRID case also resolves its reference as a DataProvider, but from
                    // GridShared, with GridParameters.
                    DataProvider dataProvider = ctrlInfoNode.GridShared == null ? null : ctrlInfoNode.GridShared.Resolve(Model) as DataProvider;
                    var parameters = ctrlInfoNode.GridParameters == null ? null : ctrlInfoNode.GridParameters.Value;
                    sb.AppendGridControlInfo(Attribute.Dms().To(this), dataProvider, parameters);
                    break;
                }
                case LanviRaControlType_Enum.GENERIC:
                {
                    sb.AppendGenericControlInfo(Attribute.Dms().To(this), ctrlInfoNode.CodeWidget, ctrlInfoNode.WidgetProperties, ctrlInfoNode.WidgetEvents, ctrlInfoNode.WidgetMethods, ctrlInfoNode.IsUserControl);
                    break;
                }
            }
        }

        // Grid columns and nodes inside a FreeStyleGridNode are skipped at initialization.
        // AppendFreeStyleRefreshCode writes the same hiding without these parent checks.
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (!(this.Parent is GridColumnsNode) && !base.IsInsideParentType<FreeStyleGridNode>() && !this.Visible)
            {
                HideAttribute(sb);
            }
        }

        // Help text is written only for a visible node with non-empty help under the Responsive
        // generator. The HTML generator and hidden nodes get no help lines.
        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            string contextValue = GetContextualHelpValue();
            if (!string.IsNullOrEmpty(contextValue))
            {
                if (this.Visible)
                {
                    if ((Part.GetDefinition() as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Responsive)
                    {
                        if (!(this.Parent is GridColumnsNode))
                        {
                            // Outside a grid, the help becomes the tooltip of the separate
                            // ContextHelpImage control.
                            sb.AppendIndentedLine(GetControlName("ContextHelpImage").Plus(".TooltipText = ").Plus(contextValue));
                        }
                        else
                        {
                            // Inside grid columns there is no separate help control. The column
                            // title itself is rebuilt as markup: the description floats on the
                            // left, and a help element carries the text.
                            sb.AppendIndentedLine(this.Attribute.Dms().To(this).Plus(".TitleFormat = 3"));
                            // The help text is passed through LanviRaEncodeForHtmlAttribute
                            // at run time because it ends up inside a title attribute.
                            sb.AppendIndentedLine(this.Attribute.Dms().To(this).Plus(".Title = '<div class=\"LanviRaSection_FloatLeft\">").Plus(GetDescriptionValue()).Plus("</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(").Plus(contextValue).Plus(") + '\"/>'"));
                        }
                    }
                }
            }
        }
        #region Hide

        // Under any non-HTML generator, and outside a grid, the whole table container is hidden,
        // so the attribute's surrounding controls disappear along with it. In the HTML generator,
        // or inside a grid, only the attribute's own control is hidden.
        private void HideAttribute(StringBuilder sb)
        {
            if ((Part.GetDefinition() as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HTML && !InsideGrid)
            {
                sb.AppendIndentedLine(GetTableContainerControlName().Plus(".Visible = False"));
            }
            else
            {
                sb.AppendIndentedLine(Attribute.Dms().To(this).Plus(".Visible = False"));
            }
        }

        #endregion

        // Unlike AppendVisibilityInitializationCode, this checks only Visible, with no test on the
        // parent type.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
            {
                HideAttribute(sb);
            }
        }

        // Returns UNDEFINED when the reference does not resolve, or resolves to something other
        // than an Attribute.
        public Jalnora.Genexus.Common.eDBType DataType
        {
            get
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.Dms().To(this) as Jalnora.Genexus.Common.Objects.Attribute;
                return attribute == null ? Jalnora.Genexus.Common.eDBType.UNDEFINED : attribute.TypeId;
            }
        }

        public ITypedObject TypeInfo
        {
            get { return GetAttribute(); }
        }

        // Returns the attribute's name, which is used as the expression for the column's value. It
        // is null when the reference is not an Attribute; EffectiveVarAttName passes on the same
        // value.
        public string ValueExpression
        {
            get
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.Dms().To(this) as Jalnora.Genexus.Common.Objects.Attribute;
                return attribute == null ? null : attribute.Name;
            }
        }

        public string EffectiveVarAttName
        {
            get { return this.ValueExpression; }
        }

        // Always false for this node type, whatever the attribute's own settings are.
        public bool Required
        {
            get { return false; }
        }

        // The comparison uses string forms, so the result is true whenever the chosen theme's text
        // differs from the default's text. A null DescriptionTheme would fail at ToString here,
        // unlike in GetDescriptionTheme.
        public bool ForceGenerateSeparateDescription
        {
            get { return this.DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
        }

        // Always true, so callers treat this node as a variable-style control.
        public bool IsVariableControl
        {
            get { return true; }
        }

        public string GetContextualHelpValue()
        {
            return this.ContextualHelpValue;
        }

        public string GetContextualHelpImageControlName()
        {
            return this.GetControlName("ContextHelpImage");
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        // A null theme gives an empty string instead of failing.
        public string GetDescriptionTheme()
        {
            return DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
            return this.GetControlName("TableContainer");
        }

        public string GetLabelControlName()
        {
            return this.GetControlName("Label");
        }

        public string GetLeftTextControlName()
        {
            return this.GetControlName("LeftText");
        }

        public string GetRightTextControlName()
        {
            return this.GetControlName("RightText");
        }
		
        // Both text themes are turned into class names by GetThemeClassName.
        public string GetLeftTextTheme()
        {
            return this.GetThemeClassName(this.LeftTextTheme);
        }

        public string GetRightTextTheme()
        {
            return this.GetThemeClassName(this.RightTextTheme);
        }

        public void SetLabelWidth(string width)
        {

        }
	}
}
