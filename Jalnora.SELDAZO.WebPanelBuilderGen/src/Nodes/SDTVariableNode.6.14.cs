/*
 * Generates code text for an SDT variable placed in a web panel design: a subroutine that loads
 * values into a dynamic combo or toggle control, an event that creates a new combo item, column
 * class assignments for grid cells and headers, and the code run when a modal is confirmed. The
 * class attributes declare the controls, variables and methods the node owns. The generator
 * methods fetch their names through GetControlName, GetVariableName and GetMethodName, and pass
 * them to LanviRaExtendedControlsHelper, which writes the text. Shared modal names come from the
 * parent web form, while per-node names come from this node. The column class methods choose
 * responsive classes when the web form uses Generator2, and plain HTML column classes otherwise.
 */
using Artech.Architecture.Common.CodeParser;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Genexus.Common.Objects;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelCodeParsing.ModifyOperations;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef entries are name templates in which {InternalName}
    // stands for the node's internal name. For an internal name Orders, the Variable control
    // template gives SDTVar_Orders, and the methods below use that name through
    // GetControlName("Variable").
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

    [ControlDef("RequiredTextBlock", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "{InternalName}_var_RightText", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.MarkupBased, ControlVisibilityType_Enum.Required, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Required, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Required, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Required, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Required, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Required, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Required, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Required, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Required, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Required, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "&{InternalName}.CreateItem", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
            IWebFormGenerator,
            IAbstractWebFormGenerator,
            INodeIsVisibleProperty,
            INodeGetDefaultValue,
            IVariablesGenerator,
            IGridSDTVariableNode,
            IGridItem,
            IGetAvailableConditionalColumnClasses,
            ICustomizableColumn,
            IMethodsGenerator,
            IVariablesDefinitionGenerator,
            IStandardGridDataColumn,
            IStandardGridColumn
    {
        // Supplies the body of the 'LanviRaDynamicComboSetValues' subroutine declared above. A
        // null return means this node generates no subroutine.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
        public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
            // The subroutine is built only for dynamic combobox or toggle control types. Every
            // other control type skips this block and gets null.
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
            {
                // The ControlInfoNode child holds the data source settings. Without it there is
                // nothing to generate, so the method falls through to null.
                ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
                if (controlInfoNode != null)
                {
                    ControlDataSourceFrom_Enum dataSource = controlInfoNode.DataSourceFrom;

                    // Each attribute reference is resolved against the model. An unset reference
                    // gives null through the null-conditional operator, and a resolved object that
                    // is not an Attribute also becomes null through the as cast.
                    Attribute valueAttribute = controlInfoNode.ValueAttribute?.GetAttribute(Model) as Attribute;
                    Attribute descriptionAttribute = controlInfoNode.DescriptionAttribute?.GetAttribute(Model) as Attribute;
                    Attribute categoryAttribute = controlInfoNode.CategoryAttribute?.GetAttribute(Model) as Attribute;
                    Attribute categoryDescriptionAttribute = controlInfoNode.CategoryDescriptionAttribute?.GetAttribute(Model) as Attribute;
                    Attribute helperAttribute = controlInfoNode.HelperAttribute?.GetAttribute(Model) as Attribute;
                    Attribute imageAttribute = controlInfoNode.ImageAttribute?.GetAttribute(Model) as Attribute;
                    // Fixed selection values are read as a semicolon-separated list, with each
                    // entry trimmed and empty entries dropped. For example, "A; B;;C " yields A, B
                    // and C. A null Values gives an empty sequence rather than null.
                    IEnumerable<string> availableSelectionValues = controlInfoNode.Values?.ToString()?.Split(';')?.Select(v => v.Trim()).Where(v => !String.IsNullOrEmpty(v))
                        ?? System.Linq.Enumerable.Empty<string>();

                    bool addEmptyEntry = controlInfoNode.AddEmptyItem;

                    // These names come from the VariableDef and ControlDef templates declared on
                    // the class. They are cast to string because the lookups return a wider type.
                    string comboValues = (string)GetVariableName("K2BDynamicComboValues");
                    string categorySelectedValue = (string)GetVariableName("K2BDynamicComboCategoryValue");
                    string comboSelectedValue = (string)GetVariableName("K2BDynamicComboValue");
                    string variableName = (string)GetControlName("Variable");

                    DataProvider itemsDataProvider = controlInfoNode.ItemsDataProvider?.GetObject(Model) as DataProvider;
                    string valueItem = controlInfoNode.ValueItem?.ToString();
                    // The helper's description argument receives the SourceDPItem variable name.
                    // The data provider's description member is passed separately as
                    // descriptionItem.
                    string description = (string)GetVariableName("K2BDynamicComboSourceDPItem");
                    string descriptionItem = controlInfoNode.DescriptionItem;
                    string categoryItem = controlInfoNode.CategoryItem;
                    string categoryDescriptionItem = controlInfoNode.CategoryDescriptionItem;
                    string helperItem = controlInfoNode.HelperItem;
                    string imageItem = controlInfoNode.ImageItem;
                    KBModel model = (KBModel)Model;

                    StringBuilder sb = new StringBuilder();

                    // Only three data sources are handled. Any other enum value leaves the builder
                    // empty, so the method returns an empty string instead of null.
                    switch (dataSource)
                    {
                        case ControlDataSourceFrom_Enum.Attribute:
                            LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb,
                                HTMLControlProvider.GetControlType(controlInfoNode),
                                valueAttribute,
                                descriptionAttribute,
                                categoryAttribute,
                                categoryDescriptionAttribute,
                                helperAttribute,
                                imageAttribute,
                                availableSelectionValues,
                                addEmptyEntry,
                                comboValues,
                                categorySelectedValue,
                                comboSelectedValue,
                                variableName,
                                controlInfoNode.AdditionalCssClass,
                                controlInfoNode.Name,
                                controlInfoNode.EmptyItemText);
                            break;
                        case ControlDataSourceFrom_Enum.DataProvider:
                            LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDataProvider(sb,
                                comboValues,
                                comboSelectedValue,
                                variableName,
                                itemsDataProvider,
                                valueItem,
                                description,
                                descriptionItem,
                                categoryItem,
                                categoryDescriptionItem,
                                helperItem,
                                imageItem,
                                model);
                            break;
                        case ControlDataSourceFrom_Enum.Domain:
                            // A domain source needs the variable's type to be based on an
                            // enumerated domain. Otherwise a WebPanelDesignerException stops
                            // generation, and on success the out parameter supplies the domain
                            // whose values are emitted.
                            if (!EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out Domain domain))
                                throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
                            string domainElement = (string)GetVariableName("DomainElement");
                            LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDomain(sb,
                                comboValues,
                                comboSelectedValue,
                                variableName,
                                domainElement,
                                domain,
                                model);
                            break;
                    }

                    return sb.ToString();
                }
            }

            return null;
        }

        // Emits a single ColumnHeaderClass assignment for the variable control. The class list
        // depends on the web form's generator.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            List<string> columnClassList;
            // For Generator2 the responsive classes depend on the container node and on the four
            // ShowIn visibility flags. Other generators get plain HTML column classes with no
            // per-size visibility.
            if (GetParent<WebFormNode>().GetAppEventGenerator() == WebFormGenerators_Enum.Generator2)
                // we use this method instead of using BootstrapClasses.GetResponsiveColumnClasses because we get the container node
                // of the SDT variable to send it as parameter
                columnClassList = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetContainerNode(this), false, ShowInExtraSmall,
                    ShowInSmall, ShowInMedium, ShowInLarge);
            else
                columnClassList = WebLayoutHelper.GetHTMLColumnClasses(false);

            string variable = (string)GetControlName("Variable");
            
            // Each class is wrapped as a literal !"c" and joined with + !" " +, so the generated
            // expression concatenates the classes with spaces. Classes a and b yield !"a" + !" " +
            // !"b" on the right-hand side.
            string columnClasses = StringHelper.Join(" + !\" \" + ", columnClassList.Select(c => "!\"" + c + "\"").ToArray());
            sb.AppendLine(variable + ".ColumnHeaderClass = " + columnClasses);
        }
        // Emits the per-row ColumnClass assignment for the variable control. When conditional cell
        // classes exist, the code is wrapped in a Do Case block, and rowClass is appended only
        // where no condition applies.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string variable = (string)GetControlName("Variable");
            List<string> columnClassList;
            if (GetParent<WebFormNode>().GetAppEventGenerator() == WebFormGenerators_Enum.Generator2)
                columnClassList = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetContainerNode(this), false, ShowInExtraSmall,
                    ShowInSmall, ShowInMedium, ShowInLarge);
            else
                columnClassList = WebLayoutHelper.GetHTMLColumnClasses(false);

            // The Do Case form is used only when ConditionalCellClasses is set and its list is not
            // empty. An empty list falls through to the single assignment.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This string is built before rowClass is added. Each Case branch therefore gets
                // the base column classes plus its own StyleClass, without the row class.
                string columnClasses = StringHelper.Join(" + !\" \" + ", columnClassList.Select(c => "!\"" + c + "\"").ToArray());
                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass themeClass in ConditionalCellClasses.ConditionalClasses)
                {
                    // Each condition is emitted verbatim after Case. The matching branch appends
                    // its theme class as a StyleClass: reference instead of a quoted literal.
                    sb.AppendLine("Case " + themeClass.Condition);
                    sb.AppendLine(variable + ".ColumnClass = " + columnClasses + " + !\" \" + StyleClass:" + themeClass.Class);
                }
                // The Otherwise branch is the only place in the Do Case form where the row class
                // appears. That is why the list is re-joined after rowClass is added.
                sb.AppendLine("Otherwise");
                if (!String.IsNullOrEmpty(rowClass))
                    columnClassList.Add(rowClass);
                columnClasses = StringHelper.Join(" + !\" \" + ", columnClassList.Select(c => "!\"" + c + "\"").ToArray());
                sb.AppendLine(variable + ".ColumnClass = " + columnClasses);
                sb.AppendLine("EndCase");
            }
            else
            {
                // A null or empty rowClass is skipped, so no stray empty literal is joined into
                // the expression.
                if (!String.IsNullOrEmpty(rowClass))
                    columnClassList.Add(rowClass);
                string columnClasses = StringHelper.Join(" + !\" \" + ", columnClassList.Select(c => "!\"" + c + "\"").ToArray());
                sb.AppendLine(variable + ".ColumnClass = " + columnClasses);
            }
        }
        // Produces the event that lets the user add an item to the combo. It applies only to
        // dynamic comboboxes, not toggles, and returns null when add-item is disabled or no
        // ControlInfoNode exists.
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
            WebFormNode webForm = GetParent<WebFormNode>();
            if (HasDynamicComboboxLanviRaControlType())
            {
                ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
                if (controlInfoNode != null && controlInfoNode.EnableAddItem)
                {
                    StringBuilder code = new StringBuilder();
                    // The modal window, web component and origin variable belong to the parent web
                    // form and are shared across nodes. InternalName is what lets the generated
                    // code tell which combo opened the modal.
                    LanviRaExtendedControlsHelper.GenerateCreateItemEvent(code,
                        webForm.GetVariableName("ModalWindowOrigin"),
                        InternalName,
                        webForm.GetControlName("ModalWindow"),
                        webForm.GetControlName("ModalWebComponent"),
                        controlInfoNode.CreateItemDataProvider?.GetObject(Model),
                        controlInfoNode.RefreshComboAfterCreateItem);
                    return code.ToString();
                }
            }
            return null;
        }

        // Appends the code for a confirmed modal for this node's control. It passes the name of
        // the LanviRaDynamicComboSetValues subroutine together with the shared modal names, so the
        // helper can refer to that subroutine and to this node's variable control.
        internal void AppendModalConfirmedCode(StringBuilder sb)
        {
            WebFormNode webForm = GetParent<WebFormNode>();
            ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
            // The ControlInfoNode is passed to GetControlType without a null check here. The
            // optional create-item data provider resolves to null when it is not set.
            LanviRaExtendedControlsHelper.GenerateModalConfirmedCode(sb,
                HTMLControlProvider.GetControlType(controlInfo),
                webForm.GetVariableName("ModalEventProgramName"),
                webForm.GetVariableName("ModalEventReturnValues"),
                webForm.GetVariableName("ModalWindowOrigin"),
                controlInfo.CreateItemDataProvider?.GetObject(Model),
                GetMethodName("LanviRaDynamicComboSetValues"),
                webForm.GetControlName("ModalWindow"),
                webForm.GetControlName("ModalWebComponent"),
                GetControlName("Variable"),
                InternalName);
        }
    }
}
