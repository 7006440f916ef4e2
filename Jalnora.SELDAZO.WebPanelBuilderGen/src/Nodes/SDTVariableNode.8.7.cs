/*
 * Generates source text for a designer node that represents an SDT variable. It builds a
 * subroutine that loads the values of a dynamic combo or toggle control, a web event that opens a
 * modal window to create a new combo item, and the statements that set the grid column header and
 * cell classes. The class attributes declare control, variable and method name templates built
 * around {InternalName}. The two generator methods carry BaseDesignerNodeMethodImplementer names
 * that match the MethodDef entries. Each generator reads its settings from a child ControlInfoNode
 * or from the node's properties and writes into a StringBuilder. It returns null when the node's
 * control type does not apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Services.Internal;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.TreeView.Nodes.EmbeddedEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.TreeView.Nodes.Variables;
using FormGenerationResult = Jalnora.SELDAZO.WebPanelBuilderGen.Services.WebFormGenerationResult;
using LanviRa.Resources;
using WebComponentGenerationResult = Jalnora.SELDAZO.WebPanelBuilderGen.Services.WebComponentGenerationResult;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef gives a logical control name, a type, a visibility and a name template. The
    // templates differ only in the text placed around the {InternalName} placeholder, so every
    // SDTVariable node declares its own distinct set of control names.
    [ControlDef("RightText", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "{InternalName}_var_RightText")]
    [ControlDef("LeftText", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "{InternalName}_var_LeftText")]
    [ControlDef("Label", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "TextBlock_var_{InternalName}")]
    [ControlDef("Variable", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "SDTVar_{InternalName}")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "{InternalName}_ColumnsFilterSection")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDef("TableContainer", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "Table_Container_{InternalName}")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "{InternalName}_GridSettingsContainer")]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "{InternalName}_var_ContextHelpImage")]	
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextControl, ControlVisibilityType_Enum.LayoutReference, "TextBlock_var_Required_{InternalName}")]	

    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameDescription = "Name", CaptionProperties = "SDT:Field", InternalNameVisible = false)]       

    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.LayoutReference, "{InternalName}_SourceDPItem")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.LayoutReference, "IsVisibleSDTVar_{InternalName}")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.LayoutReference, "GridKey_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.LayoutReference, "S_{InternalName}")]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.LayoutReference, "{InternalName}_DynamicComboValue")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.LayoutReference, "SelectionSummary_{InternalName}")]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.LayoutReference, "&{InternalName}.CreateItem")]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.LayoutReference, "{InternalName}_DynamicComboValues")]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.LayoutReference, "{InternalName}_DynamicComboCategoryValue")]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.WebSubroutine, MethodVisibilityType_Enum.LayoutReference, "'{InternalName}_SetValues'")]

    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, 
                                           INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        #region Code Generators

        /// <summary>
        /// Returns text only when the control type is a dynamic combobox or a toggle and a
        /// ControlInfoNode child exists. In every other case it returns null. If DataSourceFrom
        /// matches none of the three handled sources, nothing is appended, so the result is an
        /// empty string rather than null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
            {
                Jalnora.Genexus.Common.Objects.Attribute attrComboValue = null;
                Jalnora.Genexus.Common.Objects.Attribute attrComboCategory = null;
                Jalnora.Genexus.Common.Objects.Attribute attrComboText = null;
                Jalnora.Genexus.Common.Objects.Attribute attrComboDescription = null;
                Jalnora.Genexus.Common.Objects.Attribute attrComboColor = null;
                Jalnora.Genexus.Common.Objects.Attribute attrComboFontColor = null;
                IEnumerable<string> attrSDTColumnNames = null;
                bool showSelectItem = false;
                Jalnora.Genexus.Common.Objects.DataProvider dp = null;
                // A node without a ControlInfoNode child has no data source settings, so the
                // method falls through to the null return.
                ControlInfoNode ctrInfoNode = base.GetChildByType<ControlInfoNode>();
                if (ctrInfoNode != null)
                {
                    // The numeric DataSourceFrom setting picks one of three generation branches
                    // below: a data provider, KB attributes, or an enumerated domain.
                    ControlDataSourceFrom_Enum controlDataSourceFrom = (ControlDataSourceFrom_Enum)ctrInfoNode.DataSourceFrom;
                    string sdtVar = (string)GetPropertyValue("SELDAZODynamicComboSourceDPItem");

                    // Each optional attribute reference is resolved against KBModel only when it
                    // is set. The 'as' cast yields null when the reference is unset or the object
                    // found is not an Attribute, and the Attribute branch receives that null.
                    object obj2 = (ctrInfoNode.ValueAttribute != null) ? KBObject.Get(KBModel, ctrInfoNode.ValueAttribute) : null;
                    attrComboValue = obj2 as Jalnora.Genexus.Common.Objects.Attribute;
                    obj2 = (ctrInfoNode.CategoryAttribute != null) ? KBObject.Get(KBModel, ctrInfoNode.CategoryAttribute) : null;
                    attrComboCategory = obj2 as Jalnora.Genexus.Common.Objects.Attribute;
                    obj2 = (ctrInfoNode.TextAttribute != null) ? KBObject.Get(KBModel, ctrInfoNode.TextAttribute) : null;
                    attrComboText = obj2 as Jalnora.Genexus.Common.Objects.Attribute;
                    obj2 = (ctrInfoNode.DescriptionAttribute != null) ? KBObject.Get(KBModel, ctrInfoNode.DescriptionAttribute) : null;
                    attrComboDescription = obj2 as Jalnora.Genexus.Common.Objects.Attribute;
                    obj2 = (ctrInfoNode.ColorAttribute != null) ? KBObject.Get(KBModel, ctrInfoNode.ColorAttribute) : null;
                    attrComboColor = obj2 as Jalnora.Genexus.Common.Objects.Attribute;
                    obj2 = (ctrInfoNode.FontColorAttribute != null) ? KBObject.Get(KBModel, ctrInfoNode.FontColorAttribute) : null;
                    attrComboFontColor = obj2 as Jalnora.Genexus.Common.Objects.Attribute;
                    // SDTColumnsNames is a semicolon-separated list, and each entry is cut to the
                    // text after its last dot. For example, "Item.Code;Item.Name" gives "Code" and
                    // "Name". Entries for which HelperFunctions.IsQualifiedName returns true are
                    // then dropped. When the setting is null, an empty sequence is used, so the
                    // 'as' cast always succeeds.
                    obj2 = (ctrInfoNode.SDTColumnsNames != null) ? ctrInfoNode.SDTColumnsNames.Split(';').Select(v => v.Split('.').Last()).Where(v => !HelperFunctions.IsQualifiedName(v))
                                                                 : Enumerable.Empty<string>();
                    attrSDTColumnNames = obj2 as IEnumerable<string>;
                    // The empty-item flag is passed only to the Attribute branch.
                    showSelectItem = (bool)ctrInfoNode.AddEmptyItem;

                    // These property values are cast directly to string. A null value passes
                    // through, but a value of any other type throws InvalidCastException before
                    // any text is generated.
                    string dynamicComboValues = (string)GetPropertyValue("SELDAZODynamicComboValues"); 
                    string dynamicComboCategoryValue = (string)GetPropertyValue("SELDAZODynamicComboCategoryValue");
                    string dynamicComboValue = (string)GetPropertyValue("SELDAZODynamicComboValue"); 
                    string variable = (string)GetPropertyValue("Variable");
                    string domainElement = (string)GetPropertyValue("DomainElement");

                    // The data provider, its parameter text and the SDT item names are used only
                    // by the DataProvider_InTable branch. The DataProviderParameters value is
                    // converted with ToString, and a null value stays null.
                    obj2 = (ctrInfoNode.DataProvider != null) ? KBObject.Get(KBModel, ctrInfoNode.DataProvider) : null;
                    dp = obj2 as Jalnora.Genexus.Common.Objects.DataProvider;
                    string dpParameters = ctrInfoNode.DataProviderParameters?.ToString();
                    string valueSDTItem = ctrInfoNode.ValueSDTItem;
                    string categorySDTItem = ctrInfoNode.CategorySDTItem;
                    string textSDTItem = ctrInfoNode.TextSDTItem;
                    string colorSDTItem = ctrInfoNode.ColorSDTItem;
                    string fontColorSDTItem = ctrInfoNode.FontColorSDTItem;

                    StringBuilder sb = new StringBuilder();
                    // Only the Attribute branch receives the category, description and empty-item
                    // settings. The data provider branch works from SDT item names instead.
                    if (controlDataSourceFrom == ControlDataSourceFrom_Enum.DataProvider_InTable)
                    {
                        LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDataProviderInTable(sb,
                                                                                        dynamicComboValues,
                                                                                        dynamicComboValue,
                                                                                        variable,
                                                                                        dp,
                                                                                        dpParameters,
                                                                                        sdtVar,
                                                                                        valueSDTItem,
                                                                                        categorySDTItem,
                                                                                        textSDTItem,
                                                                                        colorSDTItem,
                                                                                        fontColorSDTItem,
                                                                                        KBModel);
                    }
                    else if (controlDataSourceFrom == ControlDataSourceFrom_Enum.Attribute)
                    {
                        LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb,
                                                                                        attrComboValue, 
                                                                                        attrComboCategory,
                                                                                        attrComboText,
                                                                                        attrComboDescription,
                                                                                        attrComboColor,
                                                                                        attrComboFontColor,
                                                                                        attrSDTColumnNames,
                                                                                        showSelectItem,
                                                                                        dynamicComboValues,
                                                                                        dynamicComboCategoryValue,
                                                                                        dynamicComboValue,
                                                                                        variable);
                    }
                    else if (controlDataSourceFrom == ControlDataSourceFrom_Enum.Domain)
                    {
                        Domain domain;
                        // A domain source needs the variable's type to be based on an enumerated
                        // domain, because the domain's elements supply the values. Any other type
                        // aborts generation with a WebPanelDesignerException. The 'out' value is
                        // used only after this check passes.
                        if (!EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain))
                        {
                            throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
                        }
                        LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDomain(sb,
                                                                                        dynamicComboValues,
                                                                                        dynamicComboValue,
                                                                                        variable,
                                                                                        domainElement,
                                                                                        domain,
                                                                                        KBModel);
                    }


                    // Reached by all three branches and by an unmatched source, so the result here
                    // is never null.
                    return sb.ToString();
                }
            }
            // Null means the node contributes no subroutine, for example when the control type is
            // neither a dynamic combobox nor a toggle.
            return null;
        }
        #endregion Code Generators
        #region Method Generators

        /// <summary>
        /// Unlike the SetValues subroutine, this event is generated only for dynamic comboboxes,
        /// not toggles. It also requires a ControlInfoNode with EnableAddItem set; otherwise the
        /// method returns null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            if (HasDynamicComboboxLanviRaControlType())
            {
                ControlInfoNode ctrInfoNode = base.GetChildByType<ControlInfoNode>();
                if ((ctrInfoNode != null) && ctrInfoNode.EnableAddItem)
                {
                    // The modal settings come from the enclosing WebFormNode, found by searching
                    // up through any tables or grids.
                    WebFormNode webFormNode = this.GetParentByType<WebFormNode>();
                    // The generated event uses the form's modal window origin, window and web
                    // component, together with this node's PConvertName. It also passes the KB
                    // object named by ItemOrigin, or null when none is set.
                    // ModalDataProviderStructureForNewItem must be non-null, and its semicolons
                    // become commas, so "Code;Name" is passed as "Code,Name".
                    var sb = new StringBuilder();
                    CommonGenerationHelpers.GenerateLanviRaDynamicComboCreateItem(sb,
                                                                                   webFormNode.ModalWindowOrigin,
                                                                                   this.PConvertName,
                                                                                   webFormNode.ModalWindow,
                                                                                   webFormNode.ModalWebComponent,
                                                                                   (ctrInfoNode.ItemOrigin != null) ? KBObject.Get(KBModel, ctrInfoNode.ItemOrigin) : null,
                                                                                   ctrInfoNode.ModalDataProviderStructureForNewItem.Replace(';', ',')
                                                                                  );

                    return sb.ToString();
                }
            }
            return null;
        }
        #endregion Method Generators

        /// <summary>
        /// Appends a single assignment of the variable's ColumnHeaderClass. The node must sit under
        /// a WebFormNode, and GetParent&lt;GridNode&gt;() must return a grid whenever the generator
        /// is not GAM, because both results are dereferenced without checks.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {

            string variable;
            List<string> classes;
            string responsiveClassString;
            variable = (string)GetPropertyValue("Variable");
            // Non-GAM generators get classes that depend on the grid's ResponsiveBehavior and the
            // four ShowIn flags for each screen size. The GAM generator gets plain HTML column
            // classes.
            if (this.GetParentByType<WebFormNode>().WebFormGeneratorType() != WebFormGenerators_Enum.GAM)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ResponsiveBehavior, false,
                    ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            // Each class is quoted and joined with a concatenated literal space. For example,
            // classes a and b become "a" + !" " + "b" in the generated code.
            responsiveClassString = string.Join(" + !\" \" + ", classes.Select((string c) => '"' + c + '"').ToArray());

            sb.AppendLine($"{variable}.ColumnHeaderClass = {responsiveClassString}");
            return;
        }
        /// <summary>
        /// Appends the assignment of the variable's ColumnClass. Responsive and GAM classes are
        /// chosen in the same way as for the column header. When conditional cell classes exist,
        /// the assignment is wrapped in a Do Case block with one Case per condition. rowClass is
        /// added only to the unconditional value, and only when it is not blank.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string variable;
            List<string> classes;
            string responsiveClassString;
            variable = (string)GetPropertyValue("Variable");
            if (this.GetParentByType<WebFormNode>().WebFormGeneratorType() != WebFormGenerators_Enum.GAM)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ResponsiveBehavior, false,
                    ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(false);
            }

            //no condition for this class so "otherwise" is required
            if (ConditionalCellClasses != null && ConditionalCellClasses.ConditionalClasses.Any())
            {
                // The class string is built before rowClass is added. Because of this, every Case
                // line carries only the base classes plus that case's theme class, never the row
                // class.
                responsiveClassString = string.Join(" + !\" \" + ", classes.Select((string c) => '"' + c + '"').ToArray());
                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass classCondition in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {classCondition.Condition}");
                    // The theme class is appended as a StyleClass reference after a literal space.
                    // For example, base class a with theme class Warn gives "a" + !" " +
                    // StyleClass:Warn.
                    sb.AppendLine($"{variable}.ColumnClass = {responsiveClassString} + !\" \" + StyleClass:{classCondition.ThemeClass}");
                }
                sb.AppendLine("Otherwise");
                // The Otherwise branch is the only place where the row class applies when
                // conditions exist. Rebuilding the string here keeps it out of the Case lines
                // written above.
                if (!string.IsNullOrWhiteSpace(rowClass))
                {
                    // Adding the row class changes the list that WebLayoutHelper returned for this
                    // call.
                    classes.Add(rowClass);
                    responsiveClassString = string.Join(" + !\" \" + ", classes.Select((string c) => '"' + c + '"').ToArray());
                }
                sb.AppendLine($"{variable}.ColumnClass = {responsiveClassString}");
                sb.AppendLine("EndCase");
            }
            else
            {
                // With no conditions there is a single assignment. For example, classes a with
                // rowClass Odd produce ColumnClass = "a" + !" " + "Odd". A blank rowClass leaves
                // only "a".
                if (!string.IsNullOrWhiteSpace(rowClass))
                {
                    classes.Add(rowClass);
                }
                responsiveClassString = string.Join(" + !\" \" + ", classes.Select((string c) => '"' + c + '"').ToArray());
                sb.AppendLine($"{variable}.ColumnClass = {responsiveClassString}");
            }
            return;
        }
    }
}
