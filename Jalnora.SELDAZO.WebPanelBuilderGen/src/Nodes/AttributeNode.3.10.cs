/*
 * Generates event-code text for an attribute placed on a web panel form or grid, writing each
 * statement as a line into a caller-supplied StringBuilder. It can write a column class
 * assignment, either as a single line or as a Do Case over the node's conditional classes. It can
 * also write hide statements, contextual help, and setup for a dynamic combo box or link control.
 * AppendInitializationCode runs three steps in a fixed order: visibility, then contextual help,
 * then control info. Most branches depend on the root WebFormNode's ApproachToGenerate and on
 * whether the node sits directly under a GridColumnsNode. The remaining members resolve the
 * declared control and variable names by key, or read the underlying attribute through the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Attributes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Exceptions;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Syntax;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.GridHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region ControlDefs

    // Each ControlDef declares a control under a key (first argument) that this class later passes
    // to GetControlName, for example "TableContainer" or "ContextHelpImage". The third argument is
    // the control's name pattern, built around {InternalName}.
    [ControlDef("ContextHelpImage", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "{InternalName}_att_ContextHelpImage", true)]
    //The text block that holds the text in an attribute textbox 
    [ControlDef("Label", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "TextBlock_var_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("LeftText", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "{InternalName}_var_RightText", true)]
    //The textblock container in a table
    [ControlDef("TableContainer", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "Table_Container_{InternalName}", true)]
    //Grid gridsettings attribute container
    [ControlDef("GridSettingsContainer", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.IsDefault, "RunTimeSelection_TextBlock_{InternalName}", true)]
    #endregion

    #region Variables
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.IsAvailableAllGenerationLevels, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.IsAvailableAllGenerationLevels, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.IsAvailableAllGenerationLevels, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.IsAvailableAllGenerationLevels, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.IsAvailableAllGenerationLevels, "GridKey_{InternalName}", true)] 
    #endregion


    [NodeDefinition("Attribute", false,
        "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible=true, InternalNameReadonly=true,
		CaptionProperties="Attribute",
		ImageProperties="ElementRelativePosition: Visible:Required")]

    [IconDef("NoSkipAttribute","LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute","LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // Every line this method writes assigns to this name's ColumnClass property, so the
            // attribute name is resolved once against the model and reused.
            string thisAttribute = this.Attribute.GetName(this.Model);
            List<string> baseClasses;
            // Forms that are not Responsive use the HTML column classes, which depend only on the
            // title-ordering flag. Responsive forms build their classes from grid orderability and
            // the four ShowIn size flags.
            if ((this.Part.RootNode as WebFormNode).ApproachToGenerate != WebFormGenerators_Enum.Responsive)
            {
                // Ordering on the column title is requested only when the node's own check passes
                // and the designer setting GenerateOrderOnColumnTitle is also on. If either one is
                // false, the HTML classes are built without it.
                bool orderOnColumnTitle = this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().GenerateOrderOnColumnTitle;
                baseClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(orderOnColumnTitle);
            }
            else
            {
                // Asks the enclosing GridNode whether this column is orderable and combines that
                // answer with the title-ordering check and the ShowInExtraSmall, ShowInSmall,
                // ShowInMedium and ShowInLarge flags.
                baseClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsOrderableColumn(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            //------------------------------------------------------------------------------------------------------------------------
            //If there are no conditional classes, there's no point generating more code.
            if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.Count == 0)
            {
                // rowClass is appended as the last class only when it has content. Both null and
                // an empty string leave the list unchanged.
                if (!rowClass.IsNullOrEmpty())
                {
                    baseClasses.Add(rowClass);
                }
                // Joins the classes with + !" " + between them, so the generated code concatenates
                // them with spaces at run time. Each entry is spliced in as an expression term.
                // For example, classes A and B with rowClass R produce A + !" " + B + !" " + R.
                string elseClass = string.Join(" + !\" \" + ", baseClasses.Select(s => s).ToArray());
                sb.AppendLine(thisAttribute + ".ColumnClass = " + elseClass);
                return;
            }
            //------------------------------------------------------------------------------------------------------------------------
            string baseClass = string.Join(" + !\" \" + ", baseClasses.Select(s => s).ToArray());
            // Writes one Case per conditional class, in collection order. Each Condition text is
            // copied verbatim as the case expression, so it must already be valid generated code.
            sb.AppendLine("Do Case");
            foreach (var conditionalClass in ConditionalCellClasses.ConditionalClasses)
            {
                sb.AppendLine("Case " + conditionalClass.Condition);
                // For example, base classes A and B with style class Red produce ColumnClass = A +
                // !" " + B + !" " + StyleClass:Red.
                sb.AppendLine(thisAttribute + ".ColumnClass = " + baseClass + " + !\" \" + StyleClass:" + (string)conditionalClass.StyleClass);
            }
            sb.AppendLine("Otherwise");
            // Only the Otherwise branch receives rowClass, which matches the output of the
            // no-condition path above. Add mutates the list returned by the helper, after
            // baseClass has already been captured.
            if (!rowClass.IsNullOrEmpty())
            {
                baseClasses.Add(rowClass);
            }
            // otherwiseClass therefore differs from baseClass only when rowClass has content.
            string otherwiseClass = string.Join(" + !\" \" + ", baseClasses.Select(s => s).ToArray());
            sb.AppendLine(thisAttribute + ".ColumnClass = " + otherwiseClass);
            sb.AppendLine("EndCase");
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HideAttribute(StringBuilder sb)
        {
            // HTML forms always hide the attribute control itself. Other approaches hide the
            // attribute only when HiddenAltWhenCollapsed is set; otherwise they hide the whole
            // TableContainer control, which takes any label and side texts with it.
            if ((this.Part.RootNode as WebFormNode).ApproachToGenerate == WebFormGenerators_Enum.HTML)
            {
                sb.AppendLine(this.Attribute.GetName(this.Model) + ".Visible = False");
            }
            else if (this.HiddenAltWhenCollapsed)
            {
                sb.AppendLine(this.Attribute.GetName(this.Model) + ".Visible = False");
            }
            else
            {
                sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendInitializationCode(StringBuilder sb)
        {
            // The three steps write their lines in this order, so any visibility statement appears
            // before the help and control-info statements.
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            this.AppendControlInfoInitialization(sb);
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendControlInfoInitialization(StringBuilder sb)
        {
            // Only a ControlInfoNode child changes the output. Without one nothing is written, and
            // control types other than DynamicComboBox and Link also write nothing.
            ControlInfoNode child = this.GetChildByType<ControlInfoNode>();
            if (child != null)
            {
                if (child.ControlType == LanviRaControlType_Enum.DynamicComboBox)
                {
                    // A missing data provider reference gives null through ?. and a target that is
                    // not a DataProvider gives null through as. Missing parameters likewise pass
                    // null rather than text.
                    var dataProvider = child.DataProviderReference?.GetTarget(this.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
                    AppendDynamicComboBoxCode(sb, this.Attribute.GetName(this.Model), dataProvider, child.DataProviderParameters?.ToString());
                }
                else if (child.ControlType == LanviRaControlType_Enum.Link)
                {
                    // Forwards every link setting of the child (fixed link, link attribute,
                    // conditional links, tooltip and target) so that AppendLink can build the link
                    // statements for this attribute.
                    AppendLink(sb, this.Attribute.GetName(this.Model), child.FixedLink, child.LinkAttribute, child.ConditionalLinksCollection, child.LinkTooltip, child.LinkTarget);
                }
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Grid column children and attributes anywhere inside a free-style grid are skipped
            // here. Only other invisible attributes get hide statements during initialization.
            if (this.Parent is GridColumnsNode)
            {
                //Do nothing.
            }
            else if (this.IsInsideParentType<FreeStyleGridNode>())
            {
                //Do nothing.
            }
            else if (!Visible)
            {
                this.HideAttribute(sb);
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // The help value is spliced into generated code as an expression, not as a quoted
            // literal.
            var contextualHelpValue = this.GetContextualHelpValue();
            // Nothing is written when the help text is null or empty, or when the attribute is not
            // visible.
            if (contextualHelpValue.IsNullOrEmpty() || !Visible)
            {
                return;
            }
            // Contextual help is written only for Responsive forms; HTML and any other approach
            // get no help statements.
            if ((this.Part.RootNode as WebFormNode).ApproachToGenerate != WebFormGenerators_Enum.Responsive)
            {
                return;
            }
            if (this.Parent is GridColumnsNode)
            {
                // Grid columns carry the help inside the column title. TitleFormat is set first,
                // and then the Title is built as markup: the description in a left-floated div,
                // followed by a help element whose title holds the help text.
                sb.AppendLine(this.Attribute.GetName(this.Model) + ".TitleFormat = 3");
                // The help value is spliced in as an expression and passed through
                // LanviRaEncodeForHtmlAttribute at run time, so quotes in the text cannot break
                // the title attribute.
                sb.AppendLine(this.Attribute.GetName(this.Model) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + '\"/>'");
            }
            else
            {
                // Outside grid columns, the help text becomes the tooltip of the ContextHelpImage
                // control declared by this node.
                sb.AppendLine(this.GetControlName("ContextHelpImage") + ".TooltipText = " + contextualHelpValue);
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            // Free-style refresh uses the same hiding rules as HideAttribute, so the choice
            // between hiding the attribute and hiding its container is the same here.
            if (this.Visible == false)
            {
                this.HideAttribute(sb);
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        #region IWebFormGenerator Miembros
        public bool Required
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // An attribute node always reports itself as not required.
                return false;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public bool ForceGenerateSeparateDescription
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The theme counts as customized when its text differs from the default's text;
                // equal strings mean no separate description is forced.
                return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public bool IsVariableControl
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Reports true for this node even though IsVariable in the data-item members
                // reports false.
                return true;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetContextualHelpValue()
        {
            // Returns the stored ContextualHelpValue unchanged. The initialization code treats
            // null and empty as "no help".
            return this.ContextualHelpValue;
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetContextualHelpImageControlName()
        {
            // Like the other name getters here, this resolves by the ControlDef key declared on
            // the class.
            return (string)this.GetControlName("ContextHelpImage");
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ShouldBeIncludedInForm()
        {
            return true;
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------------------
        #region IAbstractWebFormGenerator Miembros
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetDescriptionTheme()
        {
            // A null DescriptionTheme gives an empty string instead of calling ToString on null.
            return this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty;
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetTableContainerControlName()
        {
            // The table container is the control that HideAttribute hides for approaches other
            // than HTML.
            return (string)this.GetControlName("TableContainer");
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLabelControlName()
        {
            return (string)this.GetControlName("Label");
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLeftTextControlName()
        {
            return (string)this.GetControlName("LeftText");
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetRightTextControlName()
        {
            return (string)this.GetControlName("RightText");
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLeftTextTheme()
        {
            return (string)this.LeftTextTheme;
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetRightTextTheme()
        {
            return (string)this.RightTextTheme;
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLabelWidth(string width)
        {
            // Only stores the width; nothing else happens here.
            this.labelWidth = width;
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated AvailableClasses setting. Entries are not trimmed, so "A,
            // B" yields "A" and " B", and an empty setting yields a single empty entry.
            return ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().AvailableClasses.Split(',').Select(s => s).ToArray();
        }
        //------------------------------------------------------------------------------------------------------------------------
        #region IVariablesGenerator
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendAssignmentValueCode(StringBuilder sb)
        {
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetHasRunTimeColumnSelection()
        {
            // Exposes the base node's AllowRuntimeColumnSelection flag under this interface name.
            return base.AllowRuntimeColumnSelection;
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }
        #endregion

        #region IDataItem Members
        public eDBType DataType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Reads the data type from the model's Attribute object that this node's key
                // refers to.
                return (this.Attribute.GetTarget(this.Model) as Jalnora.Genexus.Common.Objects.Attribute).DataType;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public string CompleteName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // CompleteName and FieldName both return the same attribute name from
                // GetAttribute.
                return (string)this.GetAttribute().Name;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public string FieldName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)this.GetAttribute().Name;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public bool IsVariable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public string ValueExpression
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The value expression is the attribute's bare name. EffectiveVarAttName returns
                // this same text.
                return (string)(this.Attribute.GetTarget(this.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ITypedObject GetTypeInfo()
        {
            return this.GetAttribute();
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------------------
        #region ITypedObject Members

        public ITypedObject TypeInfo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.GetAttribute();
            }
        }

        #endregion
        #region IVariablesGenerator Members

        public string EffectiveVarAttName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.ValueExpression; }
        }

        #endregion
        #region IGridAttributeNode Members

        //------------------------------------------------------------------------------------------------------------------------
        public string IsVisibleColumnVariableName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Resolves the variable declared under the "IsVisibleVariable" key in the
                // VariableDef list on the class.
                return (string)base.GetVariable("IsVisibleVariable");
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public string GridSettingsAttributeContainerControlName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Resolves the control declared under the "GridSettingsContainer" key.
                return (string)base.GetControlName("GridSettingsContainer");
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public bool HasDefinedControlType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // True when a ControlInfoNode child exists. DefinedControlType reads that child
                // directly, so callers check this property first.
                return base.GetChildByType<ControlInfoNode>() != null;
            }
        }
        //------------------------------------------------------------------------------------------------------------------------
        public LanviRaControlType_Enum DefinedControlType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Reads the control type from the same ControlInfoNode child that
                // AppendControlInfoInitialization uses.
                return base.GetChildByType<ControlInfoNode>().ControlType;
            }
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // The help page depends only on the parent: a GridColumnsNode parent gets one id and
            // every other placement gets the other.
            if (this.Parent is GridColumnsNode)
            {
                return 20007;
            }
            return 19988;
        }
        //------------------------------------------------------------------------------------------------------------------------
        #region IStandardGridColumn
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsBasedOnAttribute()
        {
            // Always true, because this column is always backed by an attribute.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EntityKey AttributeBasedOn()
        {
            // The cast to object makes this a reference null check that bypasses any == overload
            // on EntityKey; a null key returns null.
            if ((object)this.Attribute == null)
            {
                return null;
            }
            return this.Attribute;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetName()
        {
            // Uses the same model-resolved name that the ColumnClass statements above assign to.
            return this.Attribute.GetName(this.Model);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetColumnType()
        {
            // A fixed "att" tag identifies this column as attribute-based.
            return "att";
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------------------
    }
}
