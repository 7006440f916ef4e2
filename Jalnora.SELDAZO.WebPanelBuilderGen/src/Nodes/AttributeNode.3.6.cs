/*
 * Generates lines of event code for an attribute placed on a web panel, writing each statement
 * into a caller-supplied StringBuilder, and answers grid and form generator interfaces about the
 * attribute's type, name and control names. AppendInitializationCode runs the visibility,
 * contextual help and control info steps in that order. AppendConditionalCellClassCode builds a
 * ColumnClass assignment whose form depends on whether the form generator is FreeStyle and whether
 * conditional cell classes are defined. Control and variable names are looked up by keys that
 * match the first arguments of the ControlDef and VariableDef attributes on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef and VariableDef is the key that the name getters below
    // pass to GetInternalControlName or GetInternalVariableName, for example "TableContainer" or
    // "IsVisibleVariable".
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Label",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock",  ControlType_Enum.FormControl,  ControlVisibilityType_Enum.Visible_Non_Record_Non_FreeStyle, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.VisibleNonFreeStyle, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleNonFreeStyle, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.VisibleNonFreeStyle, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.VisibleNonFreeStyle, "IsVisible_{InternalName}", true)]
        [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleNonFreeStyle, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        /// <summary>
        /// Emits a ColumnClass assignment whose value is an expression in the generated code. For
        /// example, base classes ["A","B"] joined with the separator give A + !" " + B. When
        /// conditional classes exist, each Case line appends its StyleClass to that base, and the
        /// Otherwise line uses the base plus rowClass.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // The string form of the Attribute property names the target whose ColumnClass
            // property every emitted assignment sets.
            string columnLayoutVariableName = Convert.ToString(this.Attribute);
            List<string> rowClasses;
            // FreeStyle panels use responsive classes driven by the per-breakpoint ShowIn flags.
            // Other panels use plain HTML column classes.
            if (this.GetWebFormGenerator() == WebFormGenerators_Enum.FreeStyle)
            {
                rowClasses = WebLayoutHelper.GetResponsiveColumnClasses(
                    this.GetParent<GridNode>(), this,
                    this.ShouldGenerateOrderOnColumnTitle(),
                    this.ShowInExtraSmall,
                    this.ShowInSmall,
                    this.ShowInMedium,
                    this.ShowInLarge);
            }
            else
            {
                // Bootstrap tags are read from the panel settings only when ordering on the column
                // title is generated; otherwise the flag stays false.
                bool useBootstrapTags = false;
                if (this.ShouldGenerateOrderOnColumnTitle())
                    useBootstrapTags = this.GetParent<WebPanelNode>().GetSettingsProperties<WebPanelDesignerSettings>().UseBootstrapTags;

                rowClasses = WebLayoutHelper.GetHTMLColumnClasses(useBootstrapTags);
            }

            string defaultOtherClass;
            if (this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This first join leaves out rowClass, so the Case branches never carry the row
                // class.
                defaultOtherClass = string.Join(" + !\" \" + ", rowClasses.Select(s => s).ToArray());

                sb.AppendLine("Do Case");

                foreach (ConditionalThemeClass condClass in this.ConditionalCellClasses.ConditionalClasses)
                {
                    // The string form of each conditional class becomes the Case condition.
                    sb.AppendLine("Case " + condClass);
                    sb.AppendLine(columnLayoutVariableName + ".ColumnClass = " + defaultOtherClass + " + !\" \" + StyleClass:" + condClass.Class);
                }

                sb.AppendLine("Otherwise");
                // rowClass is added to the list returned by the helper only after all Case lines
                // are written, so it reaches only the Otherwise assignment. An empty or null
                // rowClass adds nothing.
                if (!string.IsNullOrEmpty(rowClass))
                    rowClasses.Add(rowClass);

                defaultOtherClass = string.Join(" + !\" \" + ", rowClasses.Select(s => s).ToArray());
                sb.AppendLine(columnLayoutVariableName + ".ColumnClass = " + defaultOtherClass);

                sb.AppendLine("EndCase");
            }
            else
            {
                // Without conditional classes, a single unconditional assignment is emitted,
                // including rowClass when it is given.
                if (!string.IsNullOrEmpty(rowClass))
                    rowClasses.Add(rowClass);

                defaultOtherClass = string.Join(" + !\" \" + ", rowClasses.Select(s => s).ToArray());
                sb.AppendLine(columnLayoutVariableName + ".ColumnClass = " + defaultOtherClass);
            }
        }

        /// <summary>
        /// FreeStyle panels hide the whole table container control; other generators hide the
        /// attribute control itself.
        /// </summary>
        private void HideAttribute(StringBuilder sb)
        {
            if (this.GetWebFormGenerator() == WebFormGenerators_Enum.FreeStyle)
            {
                sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
            }
            else
            {
                sb.AppendLine(this.Attribute + ".Visible = False");
            }
        }

        /// <summary>
        /// Order of output: the hide statement, then the help text setup, then the data provider or
        /// options lines.
        /// </summary>
        public void AppendInitializationCode(StringBuilder sb)
        {
            this.AppendVisibilityInitializationCode(sb);
            this.AppendContextualHelpInitializationCode(sb);
            this.AppendControlInfoInitialization(sb);
        }

        /// <summary>
        /// Nothing is emitted when there is no ControlInfoNode child or its ControlType is null.
        /// Control types other than the four handled cases also emit nothing.
        /// </summary>
        public void AppendControlInfoInitialization(StringBuilder sb)
        {
            ControlInfoNode controlInfoNode;
            LanviRaControlType_Enum? controlType;
            controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
                controlType = controlInfoNode.ControlType;
            else
                controlType = null;

            if (!controlType.HasValue)
            {
                return;
            }

            switch (controlType.GetValueOrDefault())
            {
                case LanviRaControlType_Enum.DataSource:
                    // DataSource and LookupTable emit the same line. A null DataProvider makes the
                    // ?. yield null, which concatenates as an empty name.
                    sb.AppendLine(this.Attribute + ".DataProvider = " + this.GetChildByType<ControlInfoNode>().DataProvider?.Name + ";");
                    break;

                case LanviRaControlType_Enum.LookupTable:
                    sb.AppendLine(this.Attribute + ".DataProvider = " + this.GetChildByType<ControlInfoNode>().DataProvider?.Name + ";");
                    break;
                case LanviRaControlType_Enum.ComboBox:
                    // ComboBox and Radio emit Options(value, description) with the Validation text
                    // appended directly after the closing parenthesis, with no separator.
                    sb.AppendLine(this.Attribute + ".Options(" +
                                                            this.GetChildByType<ControlInfoNode>().Value +
                                                   ", " +
                                                   this.GetChildByType<ControlInfoNode>().Description +
                                                   ")" +
                                       this.GetChildByType<ControlInfoNode>().Validation);
                    break;

                case LanviRaControlType_Enum.Radio:
                    sb.AppendLine(this.Attribute + ".Options(" +
                                                            this.GetChildByType<ControlInfoNode>().Value +
                                                   ", " +
                                                   this.GetChildByType<ControlInfoNode>().Description +
                                                   ")" +
                                       this.GetChildByType<ControlInfoNode>().Validation);
                    break;
            }
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Columns placed directly under a GridColumnsNode, and any node inside a
            // FreeStyleGridNode, get no hide statement here. Every other invisible attribute gets
            // one.
            if (!(this.GetParent() is GridColumnsNode))
            {
                if (!this.IsInsideParentType<FreeStyleGridNode>())
                {
                    if (!this.Visible)
                        this.HideAttribute(sb);
                }
            }
        }

        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            string contextualHelpValue = GetContextualHelpValue();
            // Help code is produced only for visible attributes with non-empty help text, and only
            // under the FreeStyle generator.
            if (!string.IsNullOrEmpty(contextualHelpValue) && this.Visible)
            {
                if (this.GetWebFormGenerator() == WebFormGenerators_Enum.FreeStyle)
                {
                    if (this.GetParent() is GridColumnsNode)
                    {
                        // For grid columns, the title is replaced by HTML markup holding the
                        // description and a help element. Its title attribute takes the help
                        // value, encoded at run time by the LanviRaEncodeForHtmlAttribute.Udp call
                        // in the generated code.
                        sb.AppendLine(this.Attribute + ".TitleFormat = 3");
                        sb.AppendLine(this.Attribute + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + 
                                           this.GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + " +
                                           "LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + " + 
                                           "'\"/>'");
                    }
                    else
                    {
                        // Outside grid columns, the help value becomes the tooltip of the
                        // ContextHelpImage control.
                        sb.AppendLine(this.GetContextualHelpImageControlName() + ".TooltipText = " + contextualHelpValue);
                    }
                }
            }
        }

        /// <summary>
        /// Only hides: a visible attribute produces no statement on refresh, so nothing here makes
        /// it visible again.
        /// </summary>
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!this.Visible)
            {
                this.HideAttribute(sb);
            }
        }

        public eDBType DataType
        {
            get
            {
                return (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).GetAttributeDBType();
            }
        }

        public ITypedObject TypeInfo
        {
            get { return this.GetAttribute(); }
        }

        public string ValueExpression
        {
            // Returns null when GetAttribute returns null or an object that is not the Attribute
            // type, because of the as cast and the ?. operator.
            get { return (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute)?.Name; }
        }

        public string EffectiveVarAttName
        {
            // Same value as ValueExpression, the attribute's name.
            get { return this.ValueExpression; }
        }

        public bool Required
        {
            // A fixed answer: attribute nodes never report themselves as required through this
            // member.
            get { return false; }
        }

        public bool ForceGenerateSeparateDescription
        {
            // Compares string forms, so a theme equal to the default value yields false and any
            // other theme forces a separate description.
            get { return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString(); }
        }

        public bool IsVariableControl { get { return true; } }

        public string GetContextualHelpValue()
        {
            return this.ContextualHelpValue;
        }

        /// <summary>
        /// Gets the name of the contextual help image control.
        /// </summary>
        public string GetContextualHelpImageControlName()
        {
            return this.GetInternalControlName("ContextHelpImage");
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        public string GetDescriptionTheme()
        {
            // A null theme yields an empty string instead of a ToString call.
            if (this.DescriptionTheme == null)
                return string.Empty;
            else
                return this.DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
            return this.GetInternalControlName("TableContainer");
        }

        public string GetLabelControlName()
        {
            return this.GetInternalControlName("Label");
        }

        public string GetLeftTextControlName()
        {
            return this.GetInternalControlName("LeftText");
        }

        public string GetRightTextControlName()
        {
            return this.GetInternalControlName("RightText");
        }
        public string GetLeftTextTheme()
        {
            // An unset LeftTextTheme falls back to the enum's default value, so a description is
            // still returned rather than null.
            return this.LeftTextTheme.GetValueOrDefault().GetDescription();
        }
        public string GetRightTextTheme()
        {
            // Same fallback as the left text: an unset theme yields the default enum value's
            // description.
            return this.RightTextTheme.GetValueOrDefault().GetDescription();
        }

        public void SetLabelWidth(string width)
        {
            // Only records the width on the node and emits no code.
            this.labelWidth = width;
        }

        public string[] GetAvailableClasses()
        {
            // The comma-separated setting is split without trimming. For example, "A, B" yields
            // "A" and " B" with its leading space.
            return this.GetParent<WebPanelNode>().GetSettingsProperties<WebPanelDesignerSettings>().AvailableClasses.Split(',').Select(s => s).ToArray();
        }

        /// <summary>
        /// Attributes emit no assignment code here.
        /// </summary>
        public void AppendAssignmentValueCode(StringBuilder sb)
        {
        }

        public bool GetHasRunTimeColumnSelection()
        {
            // Runtime column selection is reported directly from the AllowRuntimeColumnSelection
            // property.
            return this.AllowRuntimeColumnSelection;
        }

        /// <summary>
        /// Emits nothing for column selection visibility.
        /// </summary>
        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// CompleteName and FieldName both return the attribute's name, or null when GetAttribute
        /// returns null.
        /// </summary>
        public string CompleteName { get { return this.GetAttribute()?.Name; } }
        public string FieldName { get { return this.GetAttribute()?.Name; } }
        /// <summary>
        /// IsVariable is false while IsVariableControl above is true. These two answers belong to
        /// different interfaces.
        /// </summary>
        public bool IsVariable { get { return false; } }
        public ITypedObject GetTypeInfo()
        {
            return this.GetAttribute();
        }
        /// <summary>
        /// The name comes from the IsVisibleVariable VariableDef key declared on the class.
        /// </summary>
        public string IsVisibleColumnVariableName { get { return this.GetInternalVariableName("IsVisibleVariable"); } }
    }
}
