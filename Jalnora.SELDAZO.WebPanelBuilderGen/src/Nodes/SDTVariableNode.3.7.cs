/*
 * Builds the web form output and generated variables for a designer node bound to one field of an
 * SDT. The variable's SDT name or reference comes from walking up the parent nodes. The
 * attributes-section and grid-column builders each start from a base property dictionary, add
 * invite message, tooltip, alternate text and date picker entries, and pass the result to
 * WebLayoutHelper. When the node uses a dynamic combobox, toggle or suggest control, the variable
 * methods add value variables and, in work panels, MatchCount and Iterator variables whose
 * creation depends on the child ControlInfoNode.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LanviRa.Resources;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each declaration below is a key. Each template contains an
    // {InternalName} placeholder. GetColumnFiltersSectionControlName passes the key
    // ColumnsFilterSection to GetNameForType, and GetVariables passes keys such as
    // K2BDynamicComboValue, MatchCount and Iterator to the extended controls helper.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKeySDT", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "GridKey_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required"
		)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "{InternalName}_var_ContextHelpImage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleSDTVariable", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "IsVisibleSDTVar_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboSetValues", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0x01, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)0x02, "'{InternalName}_SetValues'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboCreateItem", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)0x00, (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)0x02, "&{InternalName}.CreateItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectorTextBlock", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "Table_Container_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridSettingsContainer", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "{InternalName}_GridSettingsContainer", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnsFilterSection", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "{InternalName}_ColumnsFilterSection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "TextBlock_var_Required_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BDynamicComboValues", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "{InternalName}_DynamicComboValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BDynamicComboCategoryValue", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "{InternalName}_DynamicComboCategoryValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BDynamicComboValue", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "{InternalName}_DynamicComboValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "S_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "SelectionSummary_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BDynamicComboSourceDPItem", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "{InternalName}_SourceDPItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "TextBlock_var_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "{InternalName}_var_LeftText", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Variable", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "SDTVar_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Iterator", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "{InternalName}_Iterator", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MatchCount", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)0x02, "{InternalName}_MatchCount", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)0x01, (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)0x02, "{InternalName}_var_RightText", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
        IElementRelativePosition,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        IGridSDTVariableNode,
        IGridItem,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses,
        Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator,
        Jalnora.SELDAZO.Common.IStandardGridDataColumn,
        Jalnora.SELDAZO.Common.IStandardGridColumn
    {
        // Produces the variable markup for an attributes section. It gets the base properties and
        // class value, adds abstract-form properties, then resolves the variable name through
        // GetVariableSDT, which throws when the node has no parent.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties;
            string vValue, description;

            GetPropertiesForAttributesSectionVariable(out properties, out vValue);
            AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);

            // The required class is added even for a read-only node, so a class value "Field"
            // becomes "Field Attribute_Required". The grid builder instead marks the description,
            // and only for editable nodes.
            if (Required)
                vValue = vValue + " Attribute_Required";

            description = this.Description;

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), vValue, description, null, properties);
        }

        // Indexer assignments overwrite a key already in the dictionary, but the "title" entry
        // uses Add, which throws ArgumentException if that key is already present.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            // An invite message is emitted only for editable nodes with non-empty text; here it
            // keeps its quotes unparsed, under the key "inviteMessage".
            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = InviteMessage;

            // A zero or negative line count leaves the key out.
            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!String.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            // Date picker keys are added last with Add, so calling this twice on the same
            // dictionary throws.
            AppendDatePickerProperties(properties);
        }

        // Produces the markup for the node as a grid column. It needs a GridNode ancestor, because
        // the column class is computed from that grid's ShowInAttributesSection result and the
        // four size flags.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string vValue;

            GetPropertiesForGridVariable(out properties, out vValue);

            // The leading space keeps the classes separate from any text placed before them.
            properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ShowInAttributesSection(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            properties["ColVisible"] = Visible;

            // In a grid the invite message key is "invitemsg", and its quotes are parsed. This
            // differs from the attributes-section key.
            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!String.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            AppendDatePickerProperties(properties);

            // The description gets " *" only when the column is editable and required, so "Price"
            // becomes "Price *".
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), vValue, this.Description + (!this.Readonly && this.Required ? " *" : ""), null, properties);
        }

        // Resolves the SDT item named by FieldSpecifier in the referenced SDT. A date-based item
        // with DatePicker off gets USE_DATEPICKER false. Every other case gets FLAT_DATEPICKER set
        // from DisplayFlat.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
            if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
            {
                if (!this.IsInsideParentType<GridColumnsNode>())
                    properties.Add("USE_DATEPICKER", false);
                else
                    properties.Add("USE_DATEPICKER", false);
            }
            else
            {
                if (!this.IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                }
                else
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
            }
        }

        // Resolves the same SDT item as the date picker logic and lets the helper assign the
        // variable's definition from it.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)
                                                               CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);

            CommonHelpers.AssignVariableBasedOnSDTItem(var, sdtItem);
        }

        // Returns an empty sequence unless the node has a dynamic combobox, toggle or suggest
        // control. In those cases the ControlInfoNode child is dereferenced, along with its
        // ItemCategory and DataProvider, so that child must exist.
        public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
        {
            IEnumerable<LanviRa.Utils.VariableDefinition> vars = Enumerable.Empty<LanviRa.Utils.VariableDefinition>();
            Jalnora.Genexus.Common.Objects.Domain vDomain;
            // The boolean result is ignored. Only the out domain is used, and it is passed to the
            // helper below.
            Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out vDomain);
            // Union drops duplicate definitions from the empty starting sequence and the helper's
            // output.
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
                vars = vars.Union(Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model, GetChildByType<ControlInfoNode>(), "K2BDynamicComboValue", "K2BDynamicComboValues", "K2BDynamicComboCategoryValue", "K2BDynamicComboSourceDPItem", "DomainElement", (GetChildByType<ControlInfoNode>()).DataSourceFrom, ((KBObject)(GetChildByType<ControlInfoNode>()).ItemCategory.GetKBObject(this.Model)).Name, vDomain, (GetChildByType<ControlInfoNode>()).DataProvider.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.DataProvider,"MatchCount","Iterator"));

            return vars;
        }

        // True only when a ControlInfoNode child exists, its data source is an SDT and its
        // ComboCount is positive. A missing child yields false instead of throwing.
        private bool ShouldGenerateMatchCountVariable()
        {
            var ctlInfoNode = GetChildByType<ControlInfoNode>();
            if (ctlInfoNode == null)
                return false;
            return ctlInfoNode.IsDataSourceFromSDT() && ctlInfoNode.ComboCount > 0;
        }

        // Same rule as the MatchCount check, but for a collection data source. Both checks can be
        // true at once only if the child reports both source kinds.
        private bool ShouldGenerateIteratorVariable()
        {
            var ctlInfoNode = GetChildByType<ControlInfoNode>();
            if (ctlInfoNode == null)
                return false;
            return ctlInfoNode.IsDataSourceFromCollection() && ctlInfoNode.ComboCount > 0;
        }

        // Iterator method, so nothing runs until enumeration. It yields zero, one or two
        // variables, and only for a WebFormVariablesPart whose FormDesignerPart is an IWorkPanel.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            if ((HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType()) && varPart is Jalnora.Genexus.Common.Parts.WebFormVariablesPart
                && (varPart as Jalnora.Genexus.Common.Parts.WebFormVariablesPart).FormDesignerPart is Jalnora.SELDAZO.Common.IWorkPanel)
            {
                if (ShouldGenerateMatchCountVariable())
                {
                    // A scope that is not an SDTReferencedScope gives a null object name. The
                    // format then leaves that slot empty.
                    var scope = varPart.Scope as Jalnora.Genexus.Common.Parts.SDT.SDTReferencedScope<Jalnora.Genexus.Common.Parts.SDTReferencedPart>;
                    // Format slot {2} carries the item formula plus ".MatchCount)". With formula
                    // F, object Obj and level L the source is "ExternalCall(F.MatchCount).Obj.L";
                    // with no scope and no level it is "ExternalCall(F.MatchCount).".
                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varPart)
                    {
                        AssignmentSource = String.Format("ExternalCall({2}.{0}{1}", scope == null ? null : scope.SDTReferencedPart.KBObject.Name, varPart.Level == null || varPart.Level.Name.ToLower() == "" ? "" : "." + varPart.Level.Name, GetFullQualifiedItemFormula() + ".MatchCount)"),
                        Description = "Match Count",
                        Name = "MatchCount" + GeneratorUtils.GetIdFromObject(this),
                        TypeName = "numeric",
                        Length = 4,
                        Decimals = 0,
                        Signed = false,
                        Picture = "ZZZ9"
                    };
                }

                // Built the same way as MatchCount, with ".Iterator)" in slot {2} and the node id
                // appended to the name "Iterator".
                if (ShouldGenerateIteratorVariable())
                {
                    var scope = varPart.Scope as Jalnora.Genexus.Common.Parts.SDT.SDTReferencedScope<Jalnora.Genexus.Common.Parts.SDTReferencedPart>;

                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varPart)
                    {
                        AssignmentSource = String.Format("ExternalCall({2}.{0}{1}", scope == null ? null : scope.SDTReferencedPart.KBObject.Name, varPart.Level == null || varPart.Level.Name.ToLower() == "" ? "" : "." + varPart.Level.Name, GetFullQualifiedItemFormula() + ".Iterator)"),
                        Description = "Iterator",
                        Name = "Iterator" + GeneratorUtils.GetIdFromObject(this),
                        TypeName = "numeric",
                        Length = 4,
                        Decimals = 0,
                        Signed = false,
                        Picture = "ZZZ9"
                    };
                }
            }
        }

        // True when runtime column selection is allowed, or when the parent grid's mobile areas
        // share any bit with ColumnSelection, ColumnPriority or ColumnVisibility. With no parent
        // grid, only the first condition counts.
        private bool NeedsIsVisibleVariable()
        {
            var grid = GetParent<GridNode>();
            return (AllowRuntimeColumnSelection || ((grid != null) && (grid.ShowAsMobileGrid() & (GridNode.MobileArea_Enum.ColumnSelection | GridNode.MobileArea_Enum.ColumnPriority | GridNode.MobileArea_Enum.ColumnVisibility)) != 0));
        }

        public string GetColumnFiltersSectionControlName()
        {
            return GetNameForType("ColumnsFilterSection");
        }       
        
        // Returns the grid ancestor only when this node is one of its GridSDTVariables. A node
        // nested under a grid but not registered there gets null.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            var parentNode = this.GetParent<BaseGridNode>();
            if (parentNode != null && parentNode.GridSDTVariables.Contains(this))
                return parentNode;

            return null;
        }

        /// <summary>
        /// This method gets the SDT from the reference.
        /// </summary>
        /// <returns> SDT </returns>
        public Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            // A null reference, or one that resolves to something other than an SDT in the
            // designer part's model, gives null.
            if (objref != null)
            {
                var vsdtKBObject = objref.GetKBObject(FormDesignerPart.Model);
                if (vsdtKBObject is Genexus.Common.Objects.SDT)
                    return (Genexus.Common.Objects.SDT)vsdtKBObject;
            }
            return null;
        }

        // Fails early with the field name in the message, because the SDT name can only be found
        // from a parent.
        public string GetVariableSDT()
        {
            var parentNode = this.GetParentNode();
            if (parentNode == null)
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException("The SDT variable has no parent node: " + Field);

            return GetVariableSDT(parentNode);
        }

        // Checks in order: a grid's SDT, then an attributes section bound directly, then a layout
        // content with an SDT. For example, an attributes section with SDTLevel "Items" under grid
        // G recurses and returns G's SDT. When nothing matches, it returns an empty string, not
        // null.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            var grid = baseDesignerNode as BaseGridNode;
            if (grid != null)
                return grid.SDT;

            var attributesSection = baseDesignerNode as AttributesNode;
            if (attributesSection != null)
            {
                // An empty level means the section is bound to the SDT itself. A non-empty level
                // means the section shows a level of an SDT owned by an ancestor.
                if (String.IsNullOrEmpty(attributesSection.SDTLevel))
                    return attributesSection.SDT;
                return GetVariableSDT(attributesSection.GetParentNode());
            }

            var layoutContent = baseDesignerNode as LayoutContentNode;
            if ((layoutContent != null) && (layoutContent.SDT != null))
                return layoutContent.SDT;

            return string.Empty;
        }

        /// <summary>
        /// This method gets the parents SDT reference and returns it together
        /// with the level within it.
        /// </summary>
        /// <param name="levelSDT">The level within the sdt found</param>
        /// <param name="node"> The node which contains a parent sdt </param>
        /// <returns>The SDT reference found on the node</returns>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            // Reaching the root ends the search with a null reference and an empty level.
            if (node.GetParentNode() == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            // A grid column takes the grandparent grid's SDT, with the grid's collection items
            // name as the level. This assumes that grandparent is a BaseGridNode.
            if (node.GetParentNode() is GridColumnsNode)
            {
                var parentGrid = node.GetParentNode().GetParentNode() as BaseGridNode;
                levelSDT = parentGrid.CollectionItemsName;
                return parentGrid.SDT;
            }
            if (node.GetParentNode() is AttributesNode)
            {
                var attributesSection = node.GetParentNode() as AttributesNode;
                // A section with its own SDT wins and reports its own SDTLevel, even when it sits
                // inside a grid.
                if (attributesSection.SDT != null)
                {
                    levelSDT = attributesSection.SDTLevel;
                    return attributesSection.SDT;
                }
                // An unbound section in a free-style section uses the grid three levels up, with
                // its collection items name as the level.
                if (node.GetParentNode().GetParentNode() is FreeStyleSectionNode)
                {
                    var parentGrid = node.GetParentNode().GetParentNode().GetParentNode() as BaseGridNode;
                    levelSDT = parentGrid.CollectionItemsName;
                    return parentGrid.SDT;
                }
                if (node.GetParentNode().GetParentNode() is LayoutContentNode)
                {
                    var layoutContent = node.GetParentNode().GetParentNode() as LayoutContentNode;
                    // A layout content with its own SDT gives an empty level. Otherwise the grid
                    // three levels up is used, as in the free-style case.
                    if (layoutContent.SDT != null)
                    {
                        levelSDT = string.Empty;
                        return layoutContent.SDT;
                    }
                    var parentGrid = node.GetParentNode().GetParentNode().GetParentNode() as BaseGridNode;
                    levelSDT = parentGrid.CollectionItemsName;
                    return parentGrid.SDT;
                }
            }
            // Any other parent, including an unbound attributes section with a different
            // grandparent, moves the search one level up.
            return GetParentSDTAndLevel(node.GetParentNode(), out levelSDT);
        }

        // Grid type and grid node are not used; only the contextual help initialization is
        // appended to the builder.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }
    }
}
