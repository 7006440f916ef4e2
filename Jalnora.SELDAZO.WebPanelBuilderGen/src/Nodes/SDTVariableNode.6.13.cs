/*
 * Builds the generated web-form markup and variable definitions for a designer node bound to one
 * field of an SDT, both as a standalone variable and as a grid column. Property dictionaries for
 * the abstract web form are filled from the node's settings and, for grids, handed to
 * WebLayoutHelper.SimpleGridVariable. Several lookups walk up the designer tree: from parent to
 * parent to find the SDT variable name, or the SDT reference and its level, that the field belongs
 * to. Extended control types such as dynamic combos, toggles and suggests add extra global
 * variables. Initialization helpers append the node's generated code to a shared StringBuilder in
 * a fixed sequence.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Text;

using Jalnora.Common.Helpers.Attributes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.KPM;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.ThemeClassEditor.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Objects.KPM;
using Jalnora.SELDAZO.LayoutDesigner.Common;

using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.UIObjects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects.Data;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.Packages.Editors.Attributes;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Tools;
using Jalnora.SELDAZO.WebPanelBuilderGen.CElements;
using Jalnora.Genexus.Common.Factories.Objects;
using Jalnora.SELDAZO.Common.LayoutDesigner;
using Jalnora.SELDAZO.LayoutDesigner.Common.Grid;
using Jalnora.Core.UI.Designers;
using Jalnora.SELDAZO.LayoutDesigner.CodeGeneration;
using Jalnora.SELDAZO.LayoutDesigner.Common;
using Jalnora.Core.UI.Framework.TypeConverters;
using LanviRa.WebDesignUtils;
using LanviRa.Utils.UI;
using Jalnora.Common.Framework.Compiler.Navigation;
using LanviRa.Utils;
using LanviRa.Utils;
using Jalnora.Common.Services.Interfaces;
using static Jalnora.SELDAZO.Common.CommonGenerationHelpers.CommonGenerationHelper;
using static Jalnora.SELDAZO.ObjectDesigner.Common.Helpers.WebFormHelper;
using Jalnora.SELDAZO.Common.Helpers.WebDesignUtilsExtensions;
using Jalnora.Architecture.UI.Framework.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interfaces.CommonInterfaces;
using Jalnora.PackageManager;
using Jalnora.SELDAZO.Common.Extensibility.WebDesign;
using Jalnora.SELDAZO.LayoutDesigner.Common.Settings;

using Control = Jalnora.Genexus.Common.Parts.WWC.Control;
using ObjectType = Jalnora.Genexus.Common.ObjectType;
using Label = Jalnora.Genexus.Common.Parts.WWC.Label;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each definition is the key the class uses to refer to it, as in
	// BuildControlName("ColumnsFilterSection") and the variable keys passed in GetVariables; the
	// name templates embed the node's {InternalName}.
	[ControlDef("RequiredTextBlock", ControlType_Enum.System, ControlVisibilityType_Enum.System, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.System, ControlVisibilityType_Enum.System, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.System, ControlVisibilityType_Enum.System, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.System, ControlVisibilityType_Enum.System, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.System, ControlVisibilityType_Enum.System, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.System, ControlVisibilityType_Enum.System, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.System, ControlVisibilityType_Enum.System, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.System, ControlVisibilityType_Enum.System, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.System, ControlVisibilityType_Enum.System, "{InternalName}_ColumnsFilterSection", true)]

	[ControlDef("Variable", ControlType_Enum.System, ControlVisibilityType_Enum.System, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Global, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Global, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboValues", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Table, MethodVisibilityType_Enum.Global, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Global, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Global, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Global, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Global, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Global, "S_{InternalName}", true)]
	
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
		// Adds the non-grid properties to a dictionary the caller has already created; label
		// position and width are forwarded unchanged to WebFormHelper.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            // Invite message and line limit only apply to editable variables; a MaxNumbersOfLines
            // of zero or less adds nothing.
            if (!this.Readonly)
            {
                if (!string.IsNullOrEmpty(this.InviteMessage)) properties["inviteMessage"] = this.InviteMessage;
                if (this.MaxNumbersOfLines > 0) properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }

            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            // title is inserted with Add, so the dictionary must not already hold a title key when
            // this runs, while alt below uses the indexer and would overwrite.
            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!string.IsNullOrEmpty(this.AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);

            // Date picker keys are added with Add as well, so this method must run only once per
            // dictionary.
            AppendDatePickerProperties(properties);
        }

		// Produces the grid-column markup: base properties and the control type come from
		// GetPropertiesForGridVariable, then the same tooltip, alt and date picker rules as
		// outside a grid are layered on, plus column class and visibility.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string type;
            GetPropertiesForGridVariable(out properties, out type);
            if (!this.Readonly)
            {
                // In a grid the invite message goes under invitemsg and is quote-parsed, unlike
                // the inviteMessage key used outside grids.
                if (!string.IsNullOrEmpty(this.InviteMessage)) properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
            }
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }

            AppendDatePickerProperties(properties);

            // Responsive classes are computed against the nearest GridNode ancestor and joined
            // with single spaces into one class string.
            properties["ColumnClass"] = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).Join(" ");

            properties["ColVisible"] = Visible;

            // The variable name comes from GetVariableSDT(), which throws
            // WebPanelDesignerException when the node has no parent. The caption gets " *" only
            // for editable required fields: Description "Amount" with Required true and Readonly
            // false gives "Amount *", while the same field with Readonly true gives "Amount".
            string template = WebLayoutHelper.SimpleGridVariable(
                    variableName: GetVariableSDT(),
                    controlType: type,
                    caption: string.Format("{0}{1}", Description, (!this.Readonly && Required) ? " *" : ""),
                    control: null,
                    properties: properties);

            return template;
        }

		// Emits exactly one date picker key. USE_DATEPICKER, always false, is written when the SDT
		// item is based on a date type and DatePicker is off; in every other case FLAT_DATEPICKER
		// carries DisplayFlat. For example, a date field with DatePicker false yields
		// USE_DATEPICKER=false, and a date field with DatePicker true and DisplayFlat true yields
		// FLAT_DATEPICKER=true.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // The SDT item is resolved from the SDT reference and FieldSpecifier on each call.
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

            if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
            {
                if (!IsInsideParentType<GridColumnsNode>())
                {
                    // DatePicker is false on this path, so both branches add false.
                    properties.Add("USE_DATEPICKER", DatePicker);
                }
                else
                {
                    properties.Add("USE_DATEPICKER", false);
                }
            }
            else
            {
                if (!IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
                }
                else
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
                }
            }
        }

		// Looks up the item with FindItemToVisualUse on the base model and passes it to the
		// two-argument overload; the cast throws if the found item is not an SDTItem.
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).FindItemToVisualUse(base.Model, this.FieldSpecifier);
            DefineVariableBasedOnSDTITem(var, sdtItem);
        }

		// Returns an empty sequence unless the control type is dynamic combobox, toggle or
		// suggest, in which case the helper supplies definitions named by the variable keys
		// declared on this class.
		[MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> result = Enumerable.Empty<VariableDefinition>();

            Domain domain;
            // The boolean result is ignored; only the domain written to the out parameter is
            // passed on.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain);

            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
            {
                // The ControlInfoNode child must exist here, since its data source, item category
                // and data provider are read directly. Union drops any definitions that compare
                // equal.
                result = result.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
                                                            Model,
                                                            "SELDAZODynamicComboValue",
                                                            "SELDAZODynamicComboValues",
                                                            "SELDAZODynamicComboCategoryValue",
                                                            "SELDAZODynamicComboSourceDPItem",
                                                            "DomainElement",
                                                            GetChildByType<ControlInfoNode>().DataSourceFrom,
                                                            GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject<Entity>(Model).Name, domain, GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(base.Model) as DataProvider));
            }

            return result;
        }

		// An iterator that yields no form variables for any VariablesPart.
		[MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            yield break;
        }

		// True in two cases: the node sits under a GridColumnsNode whose nearest GridNode ancestor
		// shows condensed mode, or the user may choose columns at run time; otherwise false.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            if (this.IsInsideParentType<GridColumnsNode>() && gridNode != null && gridNode.ShowInCondensedMode)
            {
                return true;
            }
            else if (AllowRuntimeColumnSelection)
            {
                return true;
            }
            return false;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            // Resolves the ColumnsFilterSection definition declared on the class, whose template
            // is "{InternalName}_ColumnsFilterSection".
            return this.BuildControlName("ColumnsFilterSection");
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            // Being below a grid is not enough: the nearest BaseGridNode is returned only if its
            // GridSDTVariables list contains this node, otherwise null.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid != null && grid.GridSDTVariables.Contains(this))
            {
                return grid;
            }
            return null;
        }

		// Returns null for a null reference, for an unresolved reference, and for an object that
		// is not an SDT; the cast to KBObject throws if Get returns some other type.
		[MethodImpl(MethodImplOptions.NoInlining)]
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref == null)
                return null;

            KBObject sdt = (KBObject)objref.Get(this.Model, this.TypeName);

            if (sdt == null)
                return null;

            return sdt as SDT;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT()
        {
            // The direct parent must be a BaseDesignerNode; the cast throws otherwise, and a
            // missing parent raises an exception naming the Field.
            BaseDesignerNode baseDesignerNode = (BaseDesignerNode)this.GetParent();
            if (baseDesignerNode == null)
                throw new WebPanelDesignerException(string.Format(Messages.SDTGridVarNoFound, this.Field));
            return GetVariableSDT(baseDesignerNode);
        }

		// Resolves the SDT variable name from the given node upward. A grid returns its
		// GridSDTVariable; an AttributesNode returns its own GridSdtVarName or, when that is
		// empty, repeats the lookup on its parent; a LayoutContentNode with a grid reference
		// returns that object's name. Anything else, including a null node reached at the top,
		// yields an empty string, so the climb only continues through AttributesNode parents.
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            BaseGridNode gridNode = baseDesignerNode as BaseGridNode;

            if (gridNode != null) // inside grid
            {
                return gridNode.GridSDTVariable;
            }
            else // outside grid
            {
                AttributesNode parentAttNode = baseDesignerNode as AttributesNode;

                if (parentAttNode != null)
                {
                    if (!string.IsNullOrEmpty(parentAttNode.GridSdtVarName))
                    {
                        return parentAttNode.GridSdtVarName;
                    }
                    else
                    {
                        // Example: an AttributesNode with an empty GridSdtVarName directly under a
                        // grid resolves to the grid's GridSDTVariable.
                        return GetVariableSDT((BaseDesignerNode)baseDesignerNode.GetParent());
                    }
                }
                else
                {
                    if (baseDesignerNode is LayoutContentNode)
                    {
                        LayoutContentNode lcNode = baseDesignerNode as LayoutContentNode;
                        if (lcNode.CompositeLScanvasNode.GridReference != null)
                        {
                            return lcNode.CompositeLScanvasNode.GridReference.GetKBObject(Model).Name;
                        }
                    }
                }
            }
            return string.Empty;
        }

		// Walks up from the node to find the SDT reference and its level within the SDT. The root
		// returns null with an empty level, and any parent type not handled below is skipped by
		// repeating the search from that parent.
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.GetParent() == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            // A grid column takes the SDT and level of the grid two steps up, the parent of the
            // GridColumnsNode.
            if (node.GetParent() is GridColumnsNode)
            {
                BaseGridNode columnsGridNode = node.GetParent().GetParent() as BaseGridNode;
                levelSDT = columnsGridNode.LevelGridSDT;
                return columnsGridNode.SDTName;
            }

            if (node.GetParent() is AttributesNode)
            {
                AttributesNode parentAttNode = (AttributesNode)node.GetParent();
                // An AttributesNode's own SDT reference wins. When it has none, the levelSDT it
                // wrote is replaced by one of the branches below or by the recursive call.
                KBObjectReference sdtReference = parentAttNode.GetSDTReference(out levelSDT);
                if (sdtReference != null)
                {
                    return sdtReference;
                }

                // An attributes block inside a free-style section takes the SDT and level of the
                // grid three steps up.
                if (node.GetParent().GetParent() is FreeStyleSectionNode)
                {
                    BaseGridNode freeStyleGridNode = node.GetParent().GetParent().GetParent() as BaseGridNode;
                    levelSDT = freeStyleGridNode.LevelGridSDT;
                    return freeStyleGridNode.SDTName;
                }

                if (node.GetParent().GetParent() is LayoutContentNode)
                {
                    LayoutContentNode lcNode = (LayoutContentNode)node.GetParent().GetParent();
                    // A layout content node without its own SDT defers to the grid above it. One
                    // with an SDT returns it with an empty level, because the content node's SDT
                    // is the root.
                    if (lcNode.SDT == null)
                    {
                        BaseGridNode layoutGridNode = node.GetParent().GetParent().GetParent() as BaseGridNode;
                        levelSDT = layoutGridNode.LevelGridSDT;
                        return layoutGridNode.SDTName;
                    }
                    levelSDT = string.Empty;
                    return lcNode.SDT;
                }
            }

            return GetParentSDTAndLevel((BaseDesignerNode)node.GetParent(), out levelSDT);
        }

		// The grid type and grid node arguments are not used; only contextual help loading code is
		// appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Load code is added only when a contextual help value is set and the web form is not
            // a CategoryComboBoxFiltering form.
            if ((this.GetDesignerType() as WebFormNode).GetWebFormType() != WebFormGenerators_Enum.CategoryComboBoxFiltering && !string.IsNullOrEmpty(this.ContextualHelpValue))
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

		// Appends visibility, contextual help and control info initialization to the same builder,
		// so the generated text appears in that sequence.
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendControlInfoInitialization(sb);
        }
    }
}
