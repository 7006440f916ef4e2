/*
 * Builds the design-time behaviour of a form variable bound to one field of a structured data type
 * (SDT), selected by the SDT reference and FieldSpecifier. It fills property dictionaries for
 * standalone and grid rendering, both of which end by adding date-picker keys. It also resolves
 * the SDT object and the name of the enclosing SDT variable by walking up the designer tree. It
 * declares extra variables for extended combo, toggle and suggest controls and for runtime column
 * selection, and it appends load and initialization code. All of it reads shared node state such
 * as Readonly, Required, Visible, SDT, FieldSpecifier and TypeInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Consts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlRenderer;
using Jalnora.SELDAZO.Common.Controls.Attributes;
using Jalnora.SELDAZO.Common.Controls.ControlDefinitions;
using Jalnora.SELDAZO.Common.Controls.ExtendedControlEditor.ControlValues;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a logical name with a name template
    // containing {InternalName}. GetVariables() passes the logical variable names used here, such
    // as "K2BDynamicComboValue", to the extended-control helper.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "SDTVar_{InternalName}",true)]
    [ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "TextBlock_var_{InternalName}",true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "RunTimeSelector_TextBlock_{InternalName}",true)]
    [ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_ColumnsFilterSection",true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_GridSettingsContainer",true)]    
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PUBLIC, "SelectionSummary_{InternalName}",true)]
    [VariableDef("K2BDynamicComboValue"    , VariableVisibilityType_Enum.PUBLIC, "{InternalName}_DynamicComboValue",true)]
    [VariableDef("K2BDynamicComboValues"   , VariableVisibilityType_Enum.PUBLIC, "{InternalName}_DynamicComboValues",true)]    
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.PUBLIC, "{InternalName}_DynamicComboCategoryValue",true)]
    [VariableDef("K2BDynamicComboSourceDPItem" , VariableVisibilityType_Enum.PUBLIC, "{InternalName}_SourceDPItem",true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PUBLIC, "IsVisibleSDTVar_{InternalName}",true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.PUBLIC, "GridKey_{InternalName}",true)]    
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PUBLIC, "S_{InternalName}",true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.DynamicComboSetValues, visibility: MethodVisibilityType_Enum.PUBLIC, generatedMethodName: "'{InternalName}_SetValues'", isGeneratedMethodNameQuoted:true)]    
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.DynamicComboCreateItem, visibility: MethodVisibilityType_Enum.PUBLIC, generatedMethodName: "&{InternalName}.CreateItem", isGeneratedMethodNameQuoted:true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,               
                                    INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
                                    IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator,
                                    IStandardGridDataColumn, IStandardGridColumn
    {
        // Fills the non-grid properties. Invite message and maximum line count are written only
        // when the variable is editable, and the label position comes from the caller's arguments.
        // Most keys are set through the indexer and simply overwrite, but "title" uses Add, so a
        // dictionary that already holds "title" makes this throw.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
            {
                properties["inviteMessage"] = InviteMessage;
            }
            // A MaxNumbersOfLines of zero or less leaves the key out, so no line limit is emitted.
            if (!Readonly && MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            }
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
            if (!String.IsNullOrEmpty(Tooltip))
            {
                // Text goes through ParseQuotesInText here, while the grid path converts tooltip
                // and alternate text with ToInvariantString.
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!String.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(AlternateText);
            }
            // Runs last and uses Add, so it must run only once per dictionary.
            AppendDatePickerProperties(properties);

        }

        // Produces the grid-cell form of the variable. It starts from
        // GetPropertiesForGridVariable, then adds column classes and visibility, and renders
        // through SimpleGridVariable under the name from GetVariableSDT(). The caption is
        // Description with " *" appended only when the variable is Required and not Readonly:
        // Description "Name" gives "Name *", or "Name" when Readonly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> pros;
            string labelWidth;
            GetPropertiesForGridVariable(out pros, out labelWidth);
            // Needs a GridNode ancestor, since its result is dereferenced directly. The class
            // names it returns for this column and the Show* flags are joined with single spaces.
            pros["ColumnClass"] = " ".JoinWith(WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetLanviRaResponsiveClassColumns(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
            pros["ColVisible"] = Visible;

            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                // The grid path uses the key "invitemsg", where the standalone path uses
                // "inviteMessage".
                pros["invitemsg"] = InviteMessage.ToInvariantString();
            }
            if (!string.IsNullOrEmpty(Tooltip))
            {
                pros.Add("title", Tooltip.ToInvariantString());
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                pros["alt"] = AlternateText.ToInvariantString();
            }
            AppendDatePickerProperties(pros);
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(),
                                                                  labelWidth,
                                                                  string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""),
                                                                  null,
                                                                  pros);
        }

        // Looks up the SDT item that FieldSpecifier names. When that item is based on a date type
        // and DatePicker is off, it adds USE_DATEPICKER = false. In every other case, including
        // items with no BasedOn, it adds FLAT_DATEPICKER = DisplayFlat. The key is written with
        // Add, so the dictionary must not already contain it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, this.FormDesignerPart.Model) && !DatePicker)
            {
                if (!(base.IsInsideParentType<GridColumnsNode>()))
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
                if (!(base.IsInsideParentType<GridColumnsNode>()))
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);                    
                }
                else
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
                }
            }

        }

        // GetItemFromPath's result is cast directly. If FieldSpecifier names something that is not
        // an SDTItem, this throws InvalidCastException, and an unresolved SDT reference fails on
        // the null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnSDTITem(Variable var)
        {            
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItemFromPath(FieldSpecifier);
            DefineVariable(var, sdtItem);
        }

        // Iterator, so nothing runs until enumerated. It yields at most one variable, and only
        // when AllowRuntimeColumnSelection is on. The temporary SDT node is typed by the attribute
        // TypeInfo resolves to, or else by TypeInfo's name. It is wrapped in the resolved SDT's
        // name when there is one. The direction is "IN,OUT" when the node is Visible and "OUT"
        // otherwise.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (AllowRuntimeColumnSelection)
            {
                // Direct cast: a null result passes through, but a reference to an object that is
                // not an SDT throws.
                SDT objLevel = ((SDT)ModelUtils.GetObjectFromReference(SDT, this.Model));
                Jalnora.Genexus.Common.Objects.Attribute attributeFromReference = ModelUtils.GetObjectFromReference(TypeInfo, this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                if ((objLevel == null))
                {
                    // When the node's own SDT reference does not resolve, a fixed object reference
                    // is tried instead. Only if that also fails are the unwrapped overloads used.
                    Guid guid = new Guid("{780C1538-9005-4db8-AFE4-C6E9982B1323}");
                    objLevel = ((SDT)ModelUtils.GetObjectFromReference(new KBObjectReference(guid), this.Model));
                }
                if (objLevel != null)
                {
                    if ((attributeFromReference != null))
                    {
                        yield return new FormVariable(Jalnora.SELDAZO.Common.GXHelper.CreateTempSDTNode(objLevel.Name, attributeFromReference, varParts), this.Visible ? "IN,OUT" : "OUT");
                    }
                    else
                    {
                        yield return new FormVariable(Jalnora.SELDAZO.Common.GXHelper.CreateTempSDTNode(objLevel.Name, TypeInfo.Name.ToString(), varParts), this.Visible ? "IN,OUT" : "OUT");
                    }
                }
                else
                {
                    if ((attributeFromReference != null))
                    {
                        yield return new FormVariable(Jalnora.SELDAZO.Common.GXHelper.CreateTempSDTNode(attributeFromReference, varParts), this.Visible ? "IN,OUT" : "OUT");
                    }
                    else
                    {
                        yield return new FormVariable(Jalnora.SELDAZO.Common.GXHelper.CreateTempSDTNode(TypeInfo.Name.ToString(), varParts), this.Visible ? "IN,OUT" : "OUT");
                    }
                }
            }
        }

        // Returns no definitions unless the node uses a dynamic combo, toggle or suggest control
        // type. In that case the helper receives the child ControlInfoNode's data source settings,
        // its item category name, its data provider and any enumerated domain behind TypeInfo.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> varDefinitions = Enumerable.Empty<VariableDefinition>();

            Jalnora.Genexus.Common.Objects.Domain domainObj;
            // The boolean result is ignored, so only the out value domainObj is used, whatever it
            // is.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out domainObj);

            if(this.HasDynamicComboboxLanviRaControlType() || this.HasToggleLanviRaControlType() || this.HasSuggestLanviRaControlType())
            {
                // A ControlInfoNode child must exist here, and its ItemCategory must resolve to an
                // object, because .Name is read without a check. DataProvider uses an "as" cast,
                // so a non-DataProvider object is passed on as null.
                ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
                varDefinitions = varDefinitions.Union(
                                 LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
                                            this.Model, "K2BDynamicComboValue", "K2BDynamicComboValues", "K2BDynamicComboCategoryValue", "K2BDynamicComboSourceDPItem", "DomainElement",
                                            controlInfoNode.DataSourceFrom, controlInfoNode.ItemCategory.GetKBObject(this.Model).Name, domainObj, controlInfoNode.DataProvider.GetKBObject(this.Model) as DataProvider));
            }

            return varDefinitions;

        }


        // True only when the node has a GridNode ancestor and both that grid and this node allow
        // runtime column selection. The value returned inside the if is the grid's flag, which is
        // already known to be true there.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            GridNode parentGrid = GetParent<GridNode>();
            if (parentGrid != null && parentGrid.AllowRuntimeColumnSelection && AllowRuntimeColumnSelection)
            {
                return parentGrid.AllowRuntimeColumnSelection;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            // The child found under the name "ControlInfo" must be a ControlInfoNode, or the cast
            // throws.
            return ((ControlInfoNode)this.GetNode("ControlInfo")).GetConfigurationValue("ColumnsFilterSection");
        }

        // A BaseGridNode ancestor counts only if it lists this node in GridSDTVariables. A node
        // that sits below a grid without being registered gets null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null && grid.GridSDTVariables.Contains(this))
            {
                return grid;
            }

            return null;            
        }

        // Opens the object for edit. Returns null for a null reference, an unresolved object, or
        // an object that is not an SDT, so callers must handle null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject sdt = (KBObject)this.Model.GetObjectFromReference(objref, TransactionType.Edit);
                if (sdt != null && sdt is SDT)
                {
                    return (SDT)sdt;
                }
            }
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT()
        {
            BaseDesignerNode parent = GetParent<BaseDesignerNode>();
            if (parent == null)
            {
                // The exception message is the NoParent resource text followed by Field.
                throw new WebPanelDesignerException(Messages.NoParent + this.Field);
            }
            return GetVariableSDT(parent);
        }

        // Climbs the tree until some node names the SDT variable. A LayoutContentNode returns its
        // SDT variable value, or an empty string if it has no SDT of its own, and it does not
        // climb further. An AttributesNode returns its non-blank Definition or climbs. A grid
        // returns its settings node's SDT when custom settings are enabled, or climbs. Any other
        // node, or a null parent at the root, yields an empty string. Example: blank Definition,
        // then a grid without custom settings, then a layout with an SDT gives the layout's
        // variable value.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            // The "as" result is used only in the BaseGridNode branch, where it cannot be null.
            BaseGridNode gridNode = baseDesignerNode as BaseGridNode;            
            if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = (LayoutContentNode)baseDesignerNode;
                if (layoutContentNode.ControlInfo.GetValueOrDefaultWithoutInheritance<KBObjectReference>(PropertiesNames.SDT, null, false) == null) 
                { 
                    return string.Empty; 
                }
                return layoutContentNode.GetVariableValue(PropertiesNames.SDT); 
            }
            else if (baseDesignerNode is AttributesNode)
            {
                AttributesNode atts = baseDesignerNode as AttributesNode;
                if(!string.IsNullOrWhiteSpace(atts.Definition))
                {
                    return atts.Definition;
                }
                else
                {
                    return GetVariableSDT(baseDesignerNode.GetParent<BaseDesignerNode>());
                }
            }else if (baseDesignerNode is BaseGridNode)
            {
                if (gridNode.EnableCustomSettings)
                { return (String)WebFormHelper.GetOrCreateGridSettingsNode(gridNode).SDT; }
                else { return GetVariableSDT(gridNode.GetParent<BaseDesignerNode>()); }
                
            }
            return string.Empty;
        }

        // Finds the SDT reference in effect for a node together with the level name (levelSDT). A
        // grid supplies its WorkScreen as the level. An AttributesNode with its own SDT supplies
        // its Definition. A LayoutContentNode with an SDT supplies an empty level. At the root the
        // result is null with an empty level.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            BaseDesignerNode parent = node != null ? node.GetParent<BaseDesignerNode>() : null;
            if (parent != null)
            {
                if (parent is GridColumnsNode)
                {
                    // The node above a GridColumnsNode must be a BaseGridNode, or grid is null and
                    // the next line throws.
                    var grid = parent.GetParent<BaseDesignerNode>() as BaseGridNode;
                    levelSDT = grid.WorkScreen;
                    // Grid branches pass a default reference rather than null, so they never
                    // return null even when the grid has no SDT set.
                    return grid.ControlInfo.GetValueOrDefaultWithoutInheritance<KBObjectReference>(PropertiesNames.SDT, new KBObjectReference(Guid.Empty), false);
                }
                else if (parent is AttributesNode) 
                {
                    var atts = parent as AttributesNode;
                    KBObjectReference attsSDT = atts.ControlInfo.GetValueOrDefaultWithoutInheritance<KBObjectReference>(PropertiesNames.SDT, null, false);
                    if (attsSDT != null)
                    {
                        levelSDT = atts.Definition;
                        return attsSDT;
                    }

                    // Without its own SDT, an AttributesNode defers to its grandparent. A
                    // free-style section or a layout without an SDT resolves to the grid above it,
                    // and anything else recurses from the AttributesNode.
                    BaseDesignerNode grandParent = parent.GetParent<BaseDesignerNode>();
                    if (grandParent is FreeStyleSectionNode)
                    {
                        var grid = grandParent.GetParent<BaseDesignerNode>() as BaseGridNode;
                        levelSDT = grid.WorkScreen;
                        return grid.ControlInfo.GetValueOrDefaultWithoutInheritance<KBObjectReference>(PropertiesNames.SDT, new KBObjectReference(Guid.Empty), false);
                    }
                    if (grandParent is LayoutContentNode)
                    {
                        var layoutContentNode = grandParent as LayoutContentNode;
                        KBObjectReference layoutSDT = layoutContentNode.ControlInfo.GetValueOrDefaultWithoutInheritance<KBObjectReference>(PropertiesNames.SDT, null, false);
                        if (layoutSDT == null)
                        {
                            var grid = grandParent.GetParent<BaseDesignerNode>() as BaseGridNode;
                            levelSDT = grid.WorkScreen;
                            return grid.ControlInfo.GetValueOrDefaultWithoutInheritance<KBObjectReference>(PropertiesNames.SDT, new KBObjectReference(Guid.Empty), false);
                        }
                        levelSDT = string.Empty;
                        return layoutSDT;
                    }
                    return GetParentSDTAndLevel(parent, out levelSDT);
                }
                else
                {
                    // Parents of any other type are skipped by recursing upward with the same out
                    // parameter.
                    return GetParentSDTAndLevel(parent, out levelSDT);
                }
                
            }
            levelSDT = string.Empty;
            return null;
        }
        
        // Load-event code for this node currently consists only of the contextual-help part.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {      
            this.AppendContextualHelpLoadEventInitializationCode(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Emitted only when a contextual help value is set and the parent web form is
            // generated as a web user control. The parent form must be a WebFormNode, or the cast
            // throws.
            if (!string.IsNullOrEmpty(ContextualHelpValue) && ((WebFormNode)this.GetParentWebForm()).GeneratorType == WebFormGenerators_Enum.WebUserControl)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendControlInfoInitialization(sb);
        }
    }
}
