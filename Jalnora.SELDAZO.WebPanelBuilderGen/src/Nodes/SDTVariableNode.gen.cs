/*
 * Turns the design-time settings of an SDT variable node into fragments of generated code, written
 * as text into a StringBuilder. The class attributes declare the controls, variables, icons and
 * methods the node owns, each with a name pattern built around {InternalName}. Each method reads
 * settings through GetPropertyValue, from the ControlInfoNode child, or from the root work panel
 * cast to WebFormNode. It then hands them to GridHelper, which writes the text. The generators
 * return null, or append nothing, when the node's control type does not call for that piece of
 * code.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using System;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    using System.Linq;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Artech.Common.Collections;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

    // The string keys in these attributes ("Variable", "MatchCount", "Iterator",
    // "SELDAZODynamicComboValues", "LanviRaDynamicComboSetValues" and so on) are the same keys the
    // methods below pass to GetPropertyValue and GetPropertyValueString, so renaming a key here
    // means renaming it at every read as well.
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("LeftText", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "{InternalName}_var_LeftText", true)]
    [ControlDefAttribute("RightText", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "{InternalName}_var_RightText", true)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "{InternalName}_GridSettingsContainer", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable",false,"LanviRa.Resources.Icons, SDT",typeof(LanviRa.Resources.Icons), InternalNameVisible=false
            , InternalNameDescription="Name"
            , CaptionProperties="SDT:Field"
            , ImageProperties="ElementRelativePosition:Visible:Required")]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDefAttribute("Label", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "TextBlock_var_{InternalName}", true)]
    [IconDefAttribute("SDTItemSameRowRequired","LanviRa.Resources.Icons, SDTItemSameRowRequired",typeof(LanviRa.Resources.Icons))]
    [VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Mandatory, "IsVisibleSDTVar_{InternalName}", true)]
    [IconDefAttribute("InvisibleSDTItem","LanviRa.Resources.Icons, InvisibleSDTItem",typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("SDT","LanviRa.Resources.Icons, SDT",typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("SDTItemSameRow","LanviRa.Resources.Icons, SDTItemSameRow",typeof(LanviRa.Resources.Icons))]
    [VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Mandatory, "GridKey_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Mandatory, "'{InternalName}_SetValues'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Mandatory, "&{InternalName}.CreateItem", true)]
    [IconDefAttribute("SDTItemRequired","LanviRa.Resources.Icons, SDTItemRequired",typeof(LanviRa.Resources.Icons))]
    [VariableDefAttribute("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Mandatory, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDefAttribute("Variable", ControlType_Enum.Editable_xview, ControlVisibilityType_Enum.Mandatory, "SDTVar_{InternalName}", true)]
    [VariableDefAttribute("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Mandatory, "{InternalName}_SourceDPItem", true)]
    [VariableDefAttribute("MatchCount", VariableVisibilityType_Enum.Mandatory, "{InternalName}_MatchCount", true)]
    [VariableDefAttribute("Iterator", VariableVisibilityType_Enum.Mandatory, "{InternalName}_Iterator", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Mandatory, "S_{InternalName}", true)]
    [VariableDefAttribute("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Mandatory, "{InternalName}_DynamicComboValues", true)]
    [VariableDefAttribute("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Mandatory, "{InternalName}_DynamicComboValue", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Mandatory, "SelectionSummary_{InternalName}", true)]
    public class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGridSDTVariableNode, IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn {
        /// <summary>
        /// Generates the code for the set values subroutine of the dynamic combobox and toggle control types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine ()
        {
            {
                // Both checks return false when the node has no ControlInfoNode child, so a node
                // without one, or with any other control type, gets no subroutine.
                if ( HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() )
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    
// This cannot be null here, because the check above only passes when a ControlInfoNode child
// exists.
ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
// These four keys match VariableDefAttribute entries on the class, and MatchCount and Iterator
// below do too. Each value is cast directly to string, so a stored null stays null, while a
// non-string value would throw InvalidCastException.
string category = ((string)this.GetPropertyValue("SELDAZODynamicComboCategoryValue"));
string values = ((string)this.GetPropertyValue("SELDAZODynamicComboValues"));
string value = ((string)this.GetPropertyValue("SELDAZODynamicComboValue"));
string spdITem = ((string)this.GetPropertyValue("SELDAZODynamicComboSourceDPItem"));
string dataType = ((string)this.GetPropertyValue("DomainElement"));
string matchCount = ((string)this.GetPropertyValue("MatchCount"));
string iterator = ((string)this.GetPropertyValue("Iterator"));
// The helper gets the control type converted to its SELDAZO constant, the control property string,
// the gathered values, ControlName and TypeInfo, and writes the whole subroutine into sb; the
// literal null and false arguments are passed through unchanged.
Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridHelper.AppendSELDAZODynamicComboSetValuesSubroutine(sb,LanviRaControlType_To_SELDAZOConstant(controlInfoNode), GetLanviRaControlPropertyString(controlInfoNode), controlInfoNode, values, category, value, null, spdITem, this.ControlName, false,TypeInfo,dataType,null,matchCount,iterator);
                    // The caller receives the subroutine text; the null below tells it there is
                    // nothing to generate.
                    return sb.ToString();
                }
                return null;
            }
        }
        /// <summary>
        /// Append the required code to initialize the column header and to bind to it's container element.
        /// This code will be bound to the SetValuesInSDT method used by the grid / freestyle grid
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
        {
            string gridVarName;
            {
                // The "Variable" key is the ControlDef entry whose name pattern is
                // SDTVar_{InternalName}; its value is the prefix of the generated assignment.
                gridVarName = ((string)this.GetPropertyValue("Variable"));
                // The work panel must be a WebFormNode: with any other type the cast yields null
                // and reading ConstructorGeneratorType_Target below throws NullReferenceException.
                WebFormNode webFormNodeParent = this.RootNode().WorkPanel() as WebFormNode;
                List<string> classes;
                // For every generator target except this one, the classes come from this node's
                // own column settings. For this target they are the responsive classes built from
                // the parent GridNode's column classes and the four ShowIn flags, so a GridNode
                // ancestor is then required.
                if ( webFormNodeParent.ConstructorGeneratorType_Target != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.GeneXusWebPanelBuilderIncludesNoRenderGridSDT_v2_0 )
                {
                    classes =  this.ColumnClasses().GetHTMLColumnClasses(false);
                }
                else
                {
                    classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnClasses(), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
                }
                // The separator turns the class list into a concatenation expression in the
                // generated code, for example ["ColA", "ColB"] gives ColA + !" " + ColB, and a
                // one-item list gives just that item.
                string classesValue = System.String.Join(" + !\" \" + ", classes.ToArray());
                // The emitted line has the form <variable>.ColumnHeaderClass = <expression>.
                AppendLine(sb, gridVarName + ".ColumnHeaderClass = " + classesValue);
            }
        }
        /// <summary>
        /// Append the conditional cell class code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(System.Text.StringBuilder sb, string rowClass)
        {
            string gridVarName;
            {
                gridVarName = ((string)this.GetPropertyValue("Variable"));
                WebFormNode webFormNodeParent = null;
                webFormNodeParent = this.RootNode().WorkPanel() as WebFormNode;
                List<string> classes;
                // Picks the base column classes in the same way AppendColumnHeaderInitialization
                // does, so header and cell stay consistent.
                if ( webFormNodeParent.ConstructorGeneratorType_Target != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.GeneXusWebPanelBuilderIncludesNoRenderGridSDT_v2_0 )
                {
                    classes =  this.ColumnClasses().GetHTMLColumnClasses(false);
                }
                else
                {
                    classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnClasses(), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
                }
                // A generated Do Case block is written only when conditional classes exist and the
                // list is not empty; otherwise a single assignment is emitted.
                if ( ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty() )
                {
                    // This expression is built before rowClass is added, so the Case branches
                    // carry only the base classes and their conditional style class, never the row
                    // class.
                    string classesValue = System.String.Join(" + !\" \" + ", classes.ToArray());
                    AppendLine(sb, "Do Case");
                    foreach ( Jalnora.SELDAZO.Common.Types.ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses )
                    {
                        // Each conditional class becomes one branch, for example DataItem "&Amount
                        // > 0" with Value "Positive" and base classes ["C1"] gives Case &Amount >
                        // 0 followed by <variable>.ColumnClass = C1 + !" " + StyleClass:Positive.
                        AppendLine(sb, "Case " + conditionalClass.DataItem);
                        AppendLine(sb, gridVarName + ".ColumnClass = " + classesValue + " + !\" \" + StyleClass:" + conditionalClass.Value);
                    }
                    // The Otherwise branch is the only one that receives rowClass, appended last
                    // so it follows the base classes in the expression.
                    AppendLine(sb, "Otherwise");
                    if ( !String.IsNullOrEmpty(rowClass) )
                    {
                        // Adds to the same list that was used for the branch expressions above,
                        // which is why that expression had to be joined first.
                        classes.Add(rowClass);
                    }
                    string otherwiseClassesValue = System.String.Join(" + !\" \" + ", classes.ToArray());
                    AppendLine(sb, gridVarName + ".ColumnClass = " + otherwiseClassesValue);
                    AppendLine(sb, "EndCase");
                }
                else
                {
                    // Without conditional classes the row class, when given, is simply added after
                    // the base classes, for example ["C1"] and "Odd" give C1 + !" " + Odd.
                    if ( !String.IsNullOrEmpty(rowClass) )
                    {
                        classes.Add(rowClass);
                    }
                    string classesValue = System.String.Join(" + !\" \" + ", classes.ToArray());
                    AppendLine(sb, gridVarName + ".ColumnClass = " + classesValue);
                }
            }
        }
        /// <summary>
        /// Appends the modal confirmation select statement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendModalConfirmedCode(System.Text.StringBuilder sb)
        {
            // Modal settings (program name, return values, window origin, ModalWindow,
            // ModalWebComponent) come from the work panel, so it must be a WebFormNode.
            WebFormNode webFormNodeParent = this.RootNode().WorkPanel() as WebFormNode;
            {
                // Unlike the generators that check HasDynamicComboboxLanviRaControlType first,
                // this method reads LanviRaControlType without a null check, so a ControlInfoNode
                // child is required.
                ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
                // The set-values method name is read from OriginalNode under the MethodDef key
                // "LanviRaDynamicComboSetValues"; ValueExpression and the node's Variable and
                // MatchCount values are passed along with the modal settings.
                Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridHelper.AppendModalConfirmedCode(sb, controlInfoNode.LanviRaControlType, false, webFormNodeParent.GetPropertyValueString("ModalEventProgramName"), webFormNodeParent.GetPropertyValueString("ModalEventReturnValues"), webFormNodeParent.GetPropertyValueString("ModalWindowOrigin"), controlInfoNode.GetControlPropertyValue(ControlPropertyId_Enum.ExternalObject, this), OriginalNode.GetPropertyValueString("LanviRaDynamicComboSetValues"), webFormNodeParent.GetPropertyValue("ModalWindow"), webFormNodeParent.GetPropertyValue("ModalWebComponent"), ValueExpression,null, this.GetPropertyValue("Variable"), this.GetPropertyValue("MatchCount"));
            }
        }
        /// <summary>
        /// Appends the modal cancellation select statement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendModalCancelledCode(System.Text.StringBuilder sb)
        {
            WebFormNode webFormNodeParent = this.RootNode().WorkPanel() as WebFormNode;
            {
                ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
                // The cancelled branch needs fewer inputs than the confirmed one: no return
                // values, control type, set-values name, ValueExpression or MatchCount.
                Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridHelper.AppendModalCancelledCode(sb, webFormNodeParent.GetPropertyValueString("ModalEventProgramName"), webFormNodeParent.GetPropertyValueString("ModalWindowOrigin"), controlInfoNode.GetControlPropertyValue(ControlPropertyId_Enum.ExternalObject, this), webFormNodeParent.GetPropertyValue("ModalWindow"), webFormNodeParent.GetPropertyValue("ModalWebComponent"), this.GetPropertyValue("Variable"));
            }
        }
        /// <summary>
        /// Append the control info initialization to it's container.
        /// This code will be bound to the SetValuesInSDT method used by the grid / freestyle grid
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendControlInfoInitialization(System.Text.StringBuilder sb)
        {
            {
                // Dynamic combobox and toggle controls are initialized with the set-values method
                // name and four style settings read from the ControlInfoNode child.
                if ( HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() )
                {
                    // Reads the method name from OriginalNode, like AppendModalConfirmedCode, so
                    // both refer to the same set-values subroutine.
                    string methodWrite = OriginalNode.GetPropertyValueString("LanviRaDynamicComboSetValues");
                    string normalColor = this.GetChildByType<ControlInfoNode>().BackColor;
                    string color = this.GetChildByType<ControlInfoNode>().ForeColor;
                    string fontSize = this.GetChildByType<ControlInfoNode>().FontSize;
                    string backgroundStyle = this.GetChildByType<ControlInfoNode>().BackgroundStyle;
                    Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridHelper.AppendControlInfoInitializationLanviRaDynamicCombobox(sb, this.GetChildByType<ControlInfoNode>().LanviRaControlType, methodWrite, ControlName, normalColor, color, fontSize, backgroundStyle);
                }
                // The three blocks are separate if statements, not else-ifs, so each one whose
                // condition holds appends its own initialization to sb in this order.
                ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
                if ( controlInfoNode != null && controlInfoNode.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.LanviRaDataProviderComboboxControl )
                {
                    // The DataProvider property is converted with as, so a value of another type
                    // reaches the helper as null, together with the DataProviderText property.
                    SELDAZO.Common.CommonGenerationHelpers.GridHelper.AppendControlInfoInitialization(sb, this.GetPropertyValue("Variable"), controlInfoNode.GetControlPropertyValue(ControlPropertyId_Enum.DataProvider, this) as Artech.Genexus.Common.Objects.DataProvider, controlInfoNode.GetControlPropertyValue(Jalnora.SELDAZO.Common.ControlPropertyId_Enum.DataProviderText));
                }
                if ( controlInfoNode != null && controlInfoNode.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.LanviRaDynamicSuggestControl )
                {
                    // The dynamic suggest branch reads NormalColor, FontColor, FontSize,
                    // BackgroundStyle and OtherAttributes from the control info node, which
                    // differs from the properties read in the combobox branch.
                    Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridHelper.AppendControlInfoInitializationLanviRaDynamicSuggest(sb, this.GetPropertyValue("Variable"), controlInfoNode.NormalColor, controlInfoNode.FontColor, controlInfoNode.FontSize, controlInfoNode.BackgroundStyle, controlInfoNode.OtherAttributes);
                }
            }
        }
        /// <summary>
        /// Determines whether currently the SDT Variable has a DynamicCombobox LanviRaControlType type.
        /// </summary>
        /// <returns>true if it has DynamicCombobox LanviRaControlType type.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasDynamicComboboxLanviRaControlType()
        {
            ControlInfoNode cInfoNode = this.GetChildByType<ControlInfoNode>();
            {
                // A missing ControlInfoNode child counts as "not this type", which lets callers
                // test the type without their own null check.
                if ( cInfoNode is null )
                {
                    return false;
                }
                // Compares against LanviRaDynamicComboboxControl only; the toggle and suggest
                // checks below follow the same pattern with their own enum value.
                return cInfoNode.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.LanviRaDynamicComboboxControl;
            }
        }
        /// <summary>
        /// Determines whether currently the SDT Variable has a Toggle LanviRaControlType type.
        /// </summary>
        /// <returns>true if it has Toggle LanviRaControlType type.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasToggleLanviRaControlType()
        {
            ControlInfoNode cInfoNode = this.GetChildByType<ControlInfoNode>();
            {
                if ( cInfoNode is null )
                {
                    return false;
                }
                return cInfoNode.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.LanviRaToggleControl;
            }
        }
        /// <summary>
        /// Determines whether currently the SDT Variable has a Suggest LanviRaControlType type.
        /// </summary>
        /// <returns>true if it has Suggest LanviRaControlType type.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasSuggestLanviRaControlType()
        {
            ControlInfoNode cInfoNode = this.GetChildByType<ControlInfoNode>();
            {
                if ( cInfoNode is null )
                {
                    return false;
                }
                // LanviRaSuggestControl is a different enum member from
                // LanviRaDynamicSuggestControl, which AppendControlInfoInitialization tests
                // directly.
                return cInfoNode.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.LanviRaSuggestControl;
            }
        }
        /// <summary>
        /// Determines whether should be included in form or not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldBeIncludedInForm()
            {
                {
                    // Returns true unconditionally; no node setting can exclude this node from the
                    // form.
                    return true;
                }
            }
        /// <summary>
        /// Returns the Description Theme string or string.Empty if no value present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDescriptionTheme()
            {
                {
                    // A null DescriptionTheme yields an empty string, and
                    // ForceGenerateSeparateDescription compares through this method.
                    if ( this.DescriptionTheme is null )
                    {
                        return string.Empty;
                    }
                    // The theme is compared as text, so two themes with the same ToString output
                    // count as equal.
                    return DescriptionTheme.ToString();
                }
            }
        /// <summary>
        /// Indicates if the separate description will be set because it is different from the Content Theme.
        /// </summary>
        public bool ForceGenerateSeparateDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // True whenever the description theme's text differs from the default's text. With
                // no DescriptionTheme set, "" is compared with the default's string form, so the
                // result is true unless that string is also empty.
                return GetDescriptionTheme() != GetDefaultDescriptionThemeValue().ToString();
            }
        }
        /// <summary>
        /// Generates the code for the create item event of the dynamic combobox control type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent ()
        {
            {
                ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
                // The create-item event exists only for a dynamic combobox whose control info has
                // EnableAddItem set; every other case returns null.
                if ( HasDynamicComboboxLanviRaControlType() && controlInfoNode != null && controlInfoNode.EnableAddItem)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // The work panel supplies the modal origin, window and web component, so here
                    // too it must be a WebFormNode.
                    WebFormNode webFormNodeParent = this.RootNode().WorkPanel() as WebFormNode;
                    // Passes this node itself to the helper, along with the external object
                    // control property and the grid variable name derived from the control info
                    // node.
                    Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridHelper.AppendModalWindowCode(sb,webFormNodeParent.GetPropertyValueString("ModalWindowOrigin"), this, webFormNodeParent.GetPropertyValue("ModalWindow"), webFormNodeParent.GetPropertyValue("ModalWebComponent"), controlInfoNode.GetControlPropertyValue(ControlPropertyId_Enum.ExternalObject, this), DynamicComboInformation.GetGridVariableName(controlInfoNode));
                    return sb.ToString();
                }
                // Null means no create-item event is generated for this node.
                return null;
            }
        }
    }
}
