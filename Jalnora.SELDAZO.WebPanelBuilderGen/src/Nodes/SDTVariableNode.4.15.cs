/*
 * Generates the web form markup and supporting definitions for a node that shows one field of a
 * structured data type (SDT) variable, either in an attributes section or as a grid column. Both
 * markup paths fill a property dictionary, add date picker settings, and pass it with the owning
 * SDT variable name to WebLayoutHelper. That variable name and the SDT reference and level are
 * found by walking up the designer node tree. Extended control types (dynamic combo, toggle,
 * suggest) add extra variable definitions, which are then bound to KB variables. Load and
 * initialization code is appended through helpers for visibility, contextual help and control
 * info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using System.Windows.Forms;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Categories;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes register the internal controls, variables and methods this node owns, each
    // with a name template built around {InternalName}; FindControlNameByName and the variable
    // names passed in GetVariables refer to these keys, such as "ColumnsFilterSection" or
    // "SELDAZODynamicComboValue".
    [ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Parameterless, MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]

    [ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue
                       , IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator
                       , IVariablesDefinitionGenerator, IStandardGridDataColumn
    {
        // Builds the markup for the field inside an attributes section: base properties and the
        // CSS class come from GetPropertiesForAttributesSectionVariable, then abstract-specific
        // properties are added, and the field is emitted against the SDT variable name resolved by
        // GetVariableSDT.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties;
            string attribute;
            GetPropertiesForAttributesSectionVariable(out properties, out attribute);

            // Must run after the base properties are fetched, because it writes into that same
            // dictionary and adds "title" and the date picker keys with Add, which throws if a key
            // is already present.
            AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);

            // A required field gets a second class appended to the one already chosen, so a class
            // of "Attribute" becomes "Attribute Attribute_Required".
            attribute = Required ? attribute + " Attribute_Required" : attribute;

            string description = Description;
            return WebLayoutHelper.Variable(GetVariableSDT(), attribute, description, null, properties);
        }

        // Adds the optional properties for the attributes-section form of the field; the invite
        // message and line limit only make sense for editable input, so both are skipped when
        // Readonly is set.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["inviteMessage"] = InviteMessage;
            }

            // Zero or a negative MaxNumbersOfLines means no limit, so the key is left out
            // entirely.
            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }

            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            // Tooltip and alternate text go through ParseQuotesInText here, whereas the grid path
            // wraps the same values with DoubleQuote instead.
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(AlternateText);
            }

            AppendDatePickerProperties(properties);
        }

        // Builds the markup for the field as a grid column: base properties and class come from
        // GetPropertiesForGridVariable, then column classes, visibility, quoted texts and date
        // picker settings are added before SimpleGridVariable is called.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string attribute;
            GetPropertiesForGridVariable(out properties, out attribute);

            // The leading space keeps the responsive classes separate from any class text they are
            // joined to.
            properties["ColumnClass"] = " " + GetResponsiveColumnClasses();
            properties["ColVisible"] = Visible;

            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = DoubleQuote(InviteMessage);
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", DoubleQuote(Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = DoubleQuote(AlternateText);
            }

            AppendDatePickerProperties(properties);

            // The column title marks editable required fields with an asterisk, so a Description
            // of "Date" becomes "Date *" when Required and not Readonly, and stays "Date" when
            // Readonly.
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), attribute, string.Format("{0}{1}", Description, (Readonly == false && Required == true ? " *" : "")), null, properties);
        }

        // Chooses exactly one date picker key: when the SDT item is based on a date type and
        // DatePicker is off, USE_DATEPICKER is set to false; in every other case FLAT_DATEPICKER
        // carries DisplayFlat. The same key is added whether or not the node sits under a
        // GridColumnsNode. Because Add is used, this may be called only once per dictionary.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // The item is looked up by FieldSpecifier within the SDT that the SDT reference
            // resolves to in the current model.
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

            if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
            {
                if (!(this.IsInsideParentType<GridColumnsNode>()))
                {
                    properties.Add("USE_DATEPICKER", false);
                }
                else
                {
                    properties.Add("USE_DATEPICKER", false);
                }
            }
            else
            {
                if (!(this.IsInsideParentType<GridColumnsNode>()))
                {
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                }
                else
                {
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                }
            }
        }

        // Copies the type definition of the SDT item named by FieldSpecifier onto the given
        // variable; SDT must resolve to an SDT object, because GetSDTFromReference returns null
        // otherwise and the call on it would fail.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);

            CommonHelpers.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        // Returns the extra variable definitions this node needs; the list stays empty unless the
        // control is a dynamic combo, toggle or suggest.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
        {
            IEnumerable<LanviRa.Utils.VariableDefinition> list = Enumerable.Empty<LanviRa.Utils.VariableDefinition>();

            Domain dom;
            // Only the out domain is used; it is passed on so the helper can base the value
            // variables on an enumerated domain when there is one. The boolean result is not
            // consulted.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out dom);

            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
            {
                // These extended types require a ControlInfoNode child whose item category and
                // data provider resolve in the model; the four names match the VariableDef keys
                // declared on the class, and Union drops any duplicate definitions.
                list = list.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model, "SELDAZODynamicComboValue", "SELDAZODynamicComboValues", "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem",
                                                "DomainElement", (GetChildByType<ControlInfoNode>()).DataSourceFrom, 
                                                GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name,
                                                dom, GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider));
            }

            return list;
        }

        // Lazy iterator: nothing is looked up or changed in the variables part until the result is
        // enumerated. Each definition from GetVariables is matched to a KB variable, whose type is
        // then refreshed from the SDT item it is based on before it is wrapped as a FormVariable.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            foreach (LanviRa.Utils.VariableDefinition var in GetVariables())
            {
                Variable kbVar;
                Jalnora.Architecture.Common.Helpers.KBObjectHelper.GetAssociatedVariable(this.KBModel, FormDesignerPart, var.Name, var.BasedOn, varParts, out kbVar);
                CommonHelpers.DefineVariableBasedOnSDTITem(kbVar, kbVar.BasedOn.Get() as SDTItem);
                yield return new FormVariable(kbVar);
            }
        }

        // An IsVisible variable is needed only when all three hold: the node is under a grid,
        // runtime column selection is allowed, and that grid is the master page grid.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = GetParent<GridNode>();

            return (gridNode != null && this.AllowRuntimeColumnSelection && gridNode.IsMasterPageGrid());
        }

        // Returns the generated name of the control registered under "ColumnsFilterSection", whose
        // template on the class is "{InternalName}_ColumnsFilterSection".
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            string columnFiltersSection = this.FindControlNameByName("ColumnsFilterSection");
            return columnFiltersSection;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            //Si adicionalmente a ser hija de BaseGridNode, es una SDT de variables de grilla
            //en caso contrario, seguro es una SDT para un Header de WorkWithPlus
            BaseGridNode sdtParent = GetParent<BaseGridNode>();
            // A BaseGridNode ancestor alone is not enough; the node must also appear in that
            // grid's GridSDTVariables, otherwise null is returned.
            return
                (sdtParent != null && sdtParent.GridSDTVariables.Contains(this))
                ? sdtParent
                : null;
        }

        // Resolves a reference to an SDT in the current model, returning null both for a null
        // reference and for a reference to some other kind of object, so callers get either an SDT
        // or null.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref == null)
            {
                return null;
            }

            KBObject obj = objref.GetObject(FormDesignerPart.Model);

            if (obj != null && obj is SDT)
            {
                return (SDT)obj;
            }
            else
            {
                return null;
            }
        }

        // Starts the SDT variable name lookup from the nearest designer node above this one and
        // throws a field-specific WebPanelDesignerException if no such parent exists.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVariableSDT()
        {
            BaseDesignerNode parentNode = this.GetParentType<BaseDesignerNode>();

            if (parentNode == null) //Esto nunca deberia de pasar però por las dudas lo dejo.
            {
                throw new WebPanelDesignerException((Messages.FormVariableSDTNotFound(this.Field)));
            }
            return this.GetVariableSDT(parentNode);
        }
        // Resolves the name of the SDT variable that holds this field by looking at the given
        // ancestor: a grid gives GridSDT; an attributes node gives its Level, or when Level is
        // empty the lookup recurses to its parent; a layout content node gives VariableSDT only if
        // it has a ReferenceSDT. For example, an attributes node with an empty Level inside a grid
        // yields the grid's GridSDT. Any other node, including a null parent reached by recursion,
        // yields an empty string.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                return ((BaseGridNode)baseDesignerNode).GridSDT;
            }
            else if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;

                if (!string.IsNullOrEmpty(attributesNode.Level))
                {
                    return attributesNode.Level;
                }
                else
                {
                    return GetVariableSDT(baseDesignerNode.GetParentType<BaseDesignerNode>());
                }
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.ReferenceSDT != null)
                {
                    return layoutContentNode.VariableSDT;
                }
            }
            return string.Empty;
        }

        // Walks up from node to find the SDT reference and level that apply to it, returning null
        // with an empty level once a node has no designer parent. Directly under grid columns, the
        // grid above them supplies both values. Under an attributes node, the node's own
        // ReferenceSDT wins; failing that, a free-style section or layout content two levels up
        // defers to the grid three levels up, except that a layout content node with its own
        // ReferenceSDT returns it with an empty level. Every other case recurses one level higher.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.GetParentType<BaseDesignerNode>() == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            if (node.GetParentType<BaseDesignerNode>() is GridColumnsNode)
            {
                // The `as` cast is dereferenced straight away, so grid columns must sit directly
                // under a BaseGridNode.
                BaseGridNode grid = node.GetParentType<BaseDesignerNode>().GetParentType<BaseDesignerNode>() as BaseGridNode;

                levelSDT = grid.Level;
                return grid.ReferenceSDT;
            }
            if (node.GetParentType<BaseDesignerNode>() is AttributesNode)
            {
                AttributesNode attributesNode = node.GetParentType<BaseDesignerNode>() as AttributesNode;

                if (attributesNode.ReferenceSDT != null)
                {
                    levelSDT = attributesNode.Level;
                    return attributesNode.ReferenceSDT;
                }
                if (node.GetParentType<BaseDesignerNode>().GetParentType<BaseDesignerNode>() is FreeStyleSectionNode)
                {
                    BaseGridNode grid = node.GetParentType<BaseDesignerNode>().GetParentType<BaseDesignerNode>().GetParentType<BaseDesignerNode>() as BaseGridNode;

                    levelSDT = grid.Level;
                    return grid.ReferenceSDT;
                }
                if (node.GetParentType<BaseDesignerNode>().GetParentType<BaseDesignerNode>() is LayoutContentNode)
                {
                    LayoutContentNode layoutContent = node.GetParentType<BaseDesignerNode>().GetParentType<BaseDesignerNode>() as LayoutContentNode;

                    if (layoutContent.ReferenceSDT != null)
                    {
                        levelSDT = string.Empty;
                        return layoutContent.ReferenceSDT;
                    }

                    BaseGridNode grid = node.GetParentType<BaseDesignerNode>().GetParentType<BaseDesignerNode>().GetParentType<BaseDesignerNode>() as BaseGridNode;

                    levelSDT = grid.Level;
                    return grid.ReferenceSDT;
                }
            }
            return GetParentSDTAndLevel(node.GetParentType<BaseDesignerNode>(), out levelSDT);
        }

        // Only contextual help code is appended at load; the grid type and grid node arguments are
        // not used.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            this.AppendContextualHelpLoadEventInitializationCode(sb);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Contextual help load code is written only when a help value is set and the root web
            // form uses the WorkWithForWeb generator; otherwise nothing is appended.
            if (string.IsNullOrEmpty(this.ContextualHelpValue)
                || (FormDesignerPart.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.WorkWithForWeb)
                return;

            AppendContextHelpUserControlLoadCode(sb);
        }

        // Appends visibility code first, then contextual help, then control info initialization,
        // all into the same builder in that order.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);

            AppendControlInfoInitialization(sb);
        }
    }
}
