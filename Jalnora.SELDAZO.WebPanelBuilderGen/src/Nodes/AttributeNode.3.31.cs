/*
 * Emits lines of generated event code for an attribute placed on a web form, and exposes the
 * attribute's name, type and settings to grid and data-item consumers. The append methods write
 * into a caller-supplied StringBuilder. Their output depends on the root WebFormNode's generator
 * and on where the node sits, either directly under a GridColumnsNode, inside a free-style grid,
 * or elsewhere. Control and variable names are not hard-coded. They come from the class's
 * ControlDef and VariableDef declarations through GetControlName and GetVariableName.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a logical key with a name pattern containing
    // {InternalName}. The getters below pass those keys to GetControlName and GetVariableName, for
    // example "TableContainer" and "IsVisibleVariable", so renaming a key here breaks the matching
    // getter.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
        InternalNameReadonly = true, InternalNameVisible = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "{InternalName}_att_ContextHelpImage", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Variable, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Variable, "S_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Variable, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Variable, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Variable, "IsVisible_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Generated, "RunTimeSelection_TextBlock_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        // Writes the ColumnClass assignment for this attribute's column. The class list is turned
        // into a chain of quoted pieces joined by a blank literal. For classes ["A","B"] the
        // right-hand side is "A " + !" " + "B ". With conditional classes this becomes a Do Case
        // block with one Case per rule, followed by an Otherwise branch.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string attName = Attribute.GetName(this.FormDesignerPart.Model);
            List<string> responsiveClasses = new List<string>();
            string conditionsClasses;
            string htmlClasses;
            // Non-Abstract generators use the HTML column classes, whose flag needs both ordering
            // on the title and the GenerateMultiStyle setting. The Abstract generator derives
            // responsive classes from the column index and the four screen-size flags.
            if ((this.FormDesignerPart.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
            {
                responsiveClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().GenerateMultiStyle);
            }
            else
            {
                responsiveClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnIndex(this), this.ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            if ((ConditionalCellClasses != null) && (!ConditionalCellClasses.ConditionalClasses.IsEmpty()))
            {
                // The Case branches use only the responsive classes and the condition's theme
                // class. This string is joined before rowClass is added, so rowClass does not
                // appear in the Case branches.
                conditionsClasses = String.Join(" + !\" \" + ", responsiveClasses.Select(s => "\"" + s + " \""));

                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass condition in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + condition.ConditionRule);
                    sb.AppendLine(attName + ".ColumnClass = " + conditionsClasses + " + !\" \" + ThemeClass:" + condition.Theme);
                }

                sb.AppendLine("Otherwise");
                // rowClass is appended only for the Otherwise branch and for the unconditional
                // assignment. An empty or null rowClass adds nothing.
                if (!String.IsNullOrEmpty(rowClass))
                    responsiveClasses.Add(rowClass);
                htmlClasses = String.Join(" + !\" \" + ", responsiveClasses.Select(s => "\"" + s + " \""));
                sb.AppendLine(attName + ".ColumnClass = " + htmlClasses);
                sb.AppendLine("EndCase");
            }
            else
            {
                if (!String.IsNullOrEmpty(rowClass))
                    responsiveClasses.Add(rowClass);
                htmlClasses = String.Join(" + !\" \" + ", responsiveClasses.Select(s => "\"" + s + " \""));
                sb.AppendLine(attName + ".ColumnClass = " + htmlClasses);
            }
        }

        // Outside a grid, and with any generator but HTML, the whole table container is hidden so
        // its label and surrounding text go with it. Inside a grid, or under the HTML generator,
        // only the attribute control's Visible is set.
        private void HideAttribute(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.HTML && !this.IsInsideGrid())
            {
                sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
            }
            else
            {
                sb.AppendLine(this.Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
            }
        }

        // Visibility code is written before contextual-help code. When the node is hidden, the
        // help lines are skipped anyway because they require Visible.
        public void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Grid columns and items inside a free-style grid are skipped here. For free-style
            // grids, hiding is emitted by AppendFreeStyleRefreshCode instead.
            if (!(this.GetParent() is GridColumnsNode) && !IsInsideParentType<FreeStyleGridNode>() && !Visible)
            {
                HideAttribute(sb);
            }
        }

        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            string ContextualHelpValue = GetContextualHelpValue();
            // Help is emitted only when all three hold: the node is visible, the help value is
            // non-empty, and the generator is Abstract.
            if (Visible && !String.IsNullOrEmpty(ContextualHelpValue) && (this.FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
            {
                string attName = Attribute.GetName(this.Model);
                if (this.GetParent() is GridColumnsNode)
                {
                    // Inside grid columns the help becomes part of the column title. The title
                    // markup holds the description and a help element whose title attribute is the
                    // help value. That value is inserted unquoted as an expression of the
                    // generated code and passed through LanviRaEncodeForHtmlAttribute.Udp.
                    sb.AppendLine(attName + ".TitleFormat = 3");
                    sb.AppendLine(attName + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    // Outside grid columns the help value is placed on the tooltip of the
                    // ContextHelpImage control.
                    sb.AppendLine(this.GetContextualHelpImageControlName() + ".TooltipText = " + ContextualHelpValue);
                }
            }
        }
        // Free-style rows hide the attribute during refresh rather than at initialization, which
        // AppendVisibilityInitializationCode skips for them.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
            {
                this.HideAttribute(sb);
            }
        }

        // Resolves the attribute from the form's model and reads its database type through the
        // Jalnora attribute class.
        public eDBType DataType
        {
            get
            {
                return (Attribute.GetAttribute(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
        }

        public ITypedObject TypeInfo
        {
            get
            {
                return GetAttribute();
            }
        }

        public string ValueExpression
        {
            get
            {
                return (Attribute.GetAttribute(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
            }
        }

        // Same text as ValueExpression, which is the model attribute's name.
        public string EffectiveVarAttName
        {
            get
            {
                return ValueExpression;
            }
        }

        public bool Required { get { return false; } }

        // True when the description theme differs from the default's string form. A null theme
        // yields an empty string through GetDescriptionTheme, so it counts as different unless the
        // default's string is empty.
        public bool ForceGenerateSeparateDescription
        {
            get { return GetDescriptionTheme() != GetDescriptionThemeDefaultValue().ToString(); }
        }

        public bool IsVariableControl { get { return true; } }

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
        // Maps a null DescriptionTheme to an empty string, so callers compare strings without null
        // checks.
        public string GetDescriptionTheme()
        {
            if (DescriptionTheme == null)
                return String.Empty;
            else
                return DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
            return GetControlName("TableContainer");
        }

        public string GetLabelControlName()
        {
            return this.GetControlName("Label");
        }
        public string GetLeftTextControlName()
        {

            return GetControlName("LeftText");
        }

        public string GetRightTextControlName()
        {

            return GetControlName("RightText");
        }
        public string GetLeftTextTheme()
        {
            return this.LeftTextTheme;
        }

        public string GetRightTextTheme()
        {
            return this.RightTextTheme;
        }

        // Splits the AvailableClasses setting on commas and trims each entry, so " a, b ,c" gives
        // ["a","b","c"]. Empty pieces are kept: an empty setting yields one empty string, and
        // "a,,b" yields ["a","","b"].
        public string[] GetAvailableClasses()
        {
            return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AvailableClasses.Split(',').Select(s => s.Trim()).ToArray();
        }

        public  void AppendAssignmentValueCode(StringBuilder sb)
        { }
        public bool GetHasRunTimeColumnSelection()
        {
            return AllowRuntimeColumnSelection;
        }
        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        { }

        // CompleteName and FieldName both return the attribute's own name, with no qualification.
        public string CompleteName
        {
            get { return this.GetAttribute().Name; }
        }

        public string FieldName
        {
            get { return this.GetAttribute().Name; }
        }

        public bool IsVariable
        {
            get { return false; }
        }

        public ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }

        // Name of the per-attribute IsVisible variable declared by the "IsVisibleVariable"
        // VariableDef.
        public string IsVisibleColumnVariableName
        {
            get { return this.GetVariableName("IsVisibleVariable"); }
        }

        public string GridSettingsAttributeContainerControlName
        {
            get { return GetControlName("GridSettingsContainer"); }
        }

        // Must be checked before reading DefinedControlType. Without a ControlInfoNode child that
        // property reads ControlType from a null reference.
        public bool HasDefinedControlType
        {
            get { return this.GetChildByType<ControlInfoNode>() != null; }
        }

        public Jalnora.SELDAZO.Common.LanviRaControlType_Enum DefinedControlType
        {
            get { return ((ControlInfoNode)(this.GetChildByType<ControlInfoNode>())).ControlType; }
        }

        // Picks the help page by placement, returning one id for a grid column and another for any
        // other position.
        public override int GetHelpPageId()
        {
            if (this.GetParent() is GridColumnsNode)
            {
                return 20007;
            }
            else
            {
                return 19988;
            }
        }

        // Explicit implementation so code holding the node as an IGridItem receives the node's
        // InternalName.
        string IGridItem.InternalName
        {
            get { return this.InternalName; }
        }
    }
}
