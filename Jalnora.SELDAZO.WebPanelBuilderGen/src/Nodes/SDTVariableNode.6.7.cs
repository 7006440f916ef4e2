/*
 * Builds the web form markup and the form variable definitions for a designer node bound to one
 * field of a structured data type. GetAbstractWebForm chooses between grid-column output and
 * attributes-section output based on the direct parent node. Both paths fill a property
 * dictionary, add tooltip, alternate text and date picker flags, and pass the variable name from
 * GetVariableSDT to WebLayoutHelper. The two GetVariables overloads list the extra variables the
 * node needs: combo helper definitions, plus form variables for the field itself, a visibility
 * flag, row selection and a column summary. GetVariableSDT walks up the parents to find the node
 * that supplies the variable name, and throws when no such parent exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.UI.Framework.Classifier;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.Design_Patterns;
using Jalnora.Architecture.UI.Framework.Explorer;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.UI.Parser;
using Jalnora.SELDAZO.Common.UI.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.WebSdtComplexControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Helpers.Security;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using LanviRa.SELDAZOResourcesManager;
using Jalnora.Genexus.Common.Objects;
using LanviRa.DynamicComboCommon;
using Jalnora.Architecture.Common.Objects;
using Jalnora.GXplorer.Common.Enum;
using Jalnora.GXplorer.Common;
using LanviRa.Colorpicker;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys passed to GetControlName and GetGeneratedName in this file, such as "Variable",
    // "ColumnsFilterSection", "RowSelectionVariable" and "SelectionSummaryVariable", match the
    // first argument of these ControlDef and VariableDef entries. Each pattern contains the
    // literal placeholder {InternalName}.
    [NodeDefinition("SDTVariable", false,
        "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field",
        ImageProperties = "ElementRelativePosition:Visible:Required")
    ]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "SDTVar_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "{InternalName}_var_RightText", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "TextBlock_var_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.UserDefined, "Table_Container_{InternalName}", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.UserDefined, "GridKey_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.UserDefined, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.UserDefined, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.UserDefined, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.UserDefined, "{InternalName}_SourceDPItem", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.UserDefined, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.UserDefined, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.UserDefined, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.UserDefined, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.UserDefined, "IsVisibleSDTVar_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Sub, MethodVisibilityType_Enum.UserDefined, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.UserDefined, "&{InternalName}.CreateItem", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {

        // Fills the property set for a grid column. The second out value receives the theme text,
        // not a name. It is an empty string when Theme is null.
        private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
        {
            // A new dictionary is created on each call. Later steps in the grid path add "title"
            // and "FLAT_DATEPICKER"/"USE_DATEPICKER" with Add, which throws ArgumentException if
            // the key already exists. ControlInfoProperties must therefore not add those keys.
            properties = new Dictionary<string, object>();
            properties.Add("ColReadOnly", Readonly);
            properties.Add("ColAutoResize", AutoResize);
            properties.Add("FieldSpecifier", GetFieldSpecifier());
            properties.Add("ControlName", GetControlName("Variable"));

            // Width and Height are emitted only when AutoResize is off; empty values are skipped.
            // With AutoResize on, any configured Width or Height is not written out.
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }

            themeStr = Theme == null ? string.Empty : Theme.ToString();
            properties.Add("ReturnOnClick", ReturnOnClick);
            // The ControlInfo child is optional. When it is missing or is not a ControlInfoNode,
            // no control-type-specific properties are added.
            ControlInfoNode controlInfo = GetChild("ControlInfo") as ControlInfoNode;
            if (controlInfo != null)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, themeStr);
            }
        }

        // The choice rests only on the direct parent. A GridColumnsNode parent gives grid-column
        // output, and any other parent gives the attributes-section layout. The webFormPart
        // argument is not read here.
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (base.GetParent() is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }
            else
            {
                return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
            }
        }

        // Passes null for both label settings, so SetLabelPositionProperty receives nulls for this
        // overload.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetAbstractWebForm(webFormPart, null, null);
        }

        // Builds the attributes-section layout. The variable name from the property helper is
        // extended with a style suffix when the field is required.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties;
            string variableName;
            string description;
            GetPropertiesForAttributesSectionVariable(out properties, out variableName);
            AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);

            if (this.Required)
            {
                // For example, a variableName of "Customer" with Required set becomes "Customer
                // Attribute_Required". This holds even when the field is read-only.
                variableName = variableName + " Attribute_Required";
            }

            description = Description;

            return WebLayoutHelper.Variable(this.GetVariableSDT(), variableName, description, null, properties);
        }
        
        // Adds the properties specific to the attributes section. Invite message and maximum line
        // count apply only to editable fields. A MaxNumbersOfLines of zero or less is skipped.
        // This path stores the invite message raw under "inviteMessage", whereas the grid path
        // stores it quote-parsed under "invitemsg".
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["inviteMessage"] = this.InviteMessage;
            }

            if (!Readonly && this.MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }

            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            // "title" is added with Add, so a duplicate key throws. "alt" below uses the indexer
            // and overwrites any existing value.
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }

            AppendDatePickerProperties(properties);
        }

        // Builds the grid-column layout. The second out value of GetPropertiesForGridVariable (the
        // theme text) is what gets passed to SimpleGridVariable as its name argument.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string variableName;
            GetPropertiesForGridVariable(out properties, out variableName);
            // Computes the responsive column classes from the grid's columns node and the four
            // ShowIn flags, trims them, then prefixes a single space. This needs a GridNode
            // ancestor with a GridColumnsNode child; otherwise the chained call runs on null and
            // throws.
            properties["ColumnClass"] = " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetChildByType<GridColumnsNode>(), false,
                                                                                                                this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).Trim();

            // The indexer is used, so this overwrites any "ColVisible" value already set by the
            // control-info helper.
            properties["ColVisible"] = Visible;

            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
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

            // The caption is Description plus " *" only for editable required fields. For example,
            // Description "Date" with Required true and Readonly false gives "Date *". With
            // Readonly true it stays "Date".
            return WebLayoutHelper.SimpleGridVariable(this.GetVariableSDT(), variableName
                                                        , string.Format("{0}{1}", Description, !Readonly && this.Required ? " *" : "")
                                                        , null
                                                        , properties);
        }

        // Adds exactly one date picker key using Add, so it must run at most once per dictionary.
        // A date-based field with DatePicker off gets USE_DATEPICKER false. Every other case,
        // including an unresolved field, gets FLAT_DATEPICKER set to DisplayFlat. Grid and
        // non-grid placement add the same value.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // GetSDTItem receives null when the SDT reference does not resolve. A null sdtitem, or
            // one with no BasedOn, falls through to the FLAT_DATEPICKER branch.
            var sdtitem = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);

            if (sdtitem != null && sdtitem.BasedOn != null && IsDateVariable(sdtitem.BasedOn, ((KBObjectPart)FormDesignerPart).Model) && !DatePicker)
            {
                if (IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("USE_DATEPICKER", false);
                }
                else // Attributes or frame
                {
                    properties.Add("USE_DATEPICKER", false);
                }
            }
            else
            {
                if (IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                }
                else // Attributes or frame
                {
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                }
            }
        }

        // Copies the field's type onto the given variable. GetSDTFromReference returns null for a
        // missing or non-SDT reference, and the chained call then throws. The cast throws if the
        // found item is not an SDTItem.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            var sdtitem = (SDTItem)this.GetSDTFromReference(this.SDT).GetSDTItemByFieldSpecifier(this.FieldSpecifier);
            LanviRaSDKHelper.SetVariableCommonTypeFromSDTItem(var, sdtitem);
        }

        // Returns an empty sequence unless the node uses a dynamic combo, toggle or suggest
        // control type. Only the out domain of IsBasedOnEnumeratedDomain is used; its return value
        // is ignored.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> variableDefinitionColl = Enumerable.Empty<VariableDefinition>();
            Domain enumeratedDomain;
            EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out enumeratedDomain);
            if (HasDynamicComboboxLanviRaControlType()
                || HasToggleLanviRaControlType()
                || HasSuggestLanviRaControlType()
                )
            {
                // Reads the ControlInfoNode child, its ItemCategory and its DataProvider directly.
                // For those control types the child and the ItemCategory reference must therefore
                // resolve, or a null dereference occurs. Union drops duplicate definitions.
                variableDefinitionColl = variableDefinitionColl.Union(
                    LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model, this.GetChildByType<ControlInfoNode>(),
                                                                                                "SELDAZODynamicComboValue",
                                                                                                "SELDAZODynamicComboValues",
                                                                                                "SELDAZODynamicComboCategoryValue",
                                                                                                "SELDAZODynamicComboSourceDPItem",
                                                                                                "DomainElement",
                                                                                                GetChildByType<ControlInfoNode>().DataSourceFrom,
                                                                                                ((KBObject)GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model)).Name,
                                                                                                enumeratedDomain,
                                                                                                GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider,
                                                                                                "MatchCount",
                                                                                                "Iterator"));
            }
            return variableDefinitionColl;
        }

        // Returns false when there is no ControlInfoNode child; otherwise the helper decides.
        private bool ShouldGenerateMatchCountVariable()
        {
            var controlInfo = GetChildByType<ControlInfoNode>();
            return controlInfo != null && LanviRaExtendedControlsHelper.NeedsMatchCountVariable(controlInfo);
        }

        // Same pattern as ShouldGenerateMatchCountVariable, but for the iterator variable.
        private bool ShouldGenerateIteratorVariable()
        {
            var controlInfo = GetChildByType<ControlInfoNode>();
            return controlInfo != null && LanviRaExtendedControlsHelper.NeedsIteratorVariable(controlInfo);
        }

        // A lazy iterator yielding, in order, up to four form variables: the field variable, the
        // visibility flag, the row selection variable and the summary variable. Nothing runs until
        // the sequence is enumerated, so exceptions surface at enumeration time. The varPart
        // argument is not read.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Domain enumeratedDomain;
            String type, collectionAttribute;
            bool isCollection;
            bool isUDP;
            short decimals;
            short numberFormat;
            short includeSecondsInHourFormat;
            short appendS;
            string hourFormat;
            string timeRef;
            short includeCentury;

            SDT sdt = GetSDTFromReference(SDT);
            SDTItem sdtitem = CommonHelpers.GetSDTItem(sdt, FieldSpecifier);
            // The field variable is produced only when the field specifier resolves inside the
            // referenced SDT. Otherwise only the later conditional variables can appear.
            if (sdtitem != null)
            {
                LanviRaSDKHelper.MapDataTypeToCommon(((KBObjectPart)this.FormDesignerPart).Model, sdtitem, out type, out collectionAttribute, out isCollection, out isUDP, out decimals, out enumeratedDomain, out numberFormat, out includeSecondsInHourFormat, out appendS, out hourFormat, out timeRef, out includeCentury);
                // Only the field variable is created with the subordinate flag true. Every other
                // variable here passes false.
                bool varIsSubordinate = true;

                FormVariable var = new FormVariable(GetVariableSDT(), type, varIsSubordinate);
                var.IsUDP = isUDP;
                var.Decimals = decimals;
                var.EnumeratedDomai = enumeratedDomain;
                var.NumberFormat = numberFormat;
                var.IsCollection = isCollection;
                CommonContext context = CommonContext.Current;
                // The seconds-in-hour-format values and their Specified flag are set only when
                // there is no current context, or the SmartDevice level is at least 9. Otherwise
                // both are left untouched.
                if (context == null || context.SmartDevice.IsAtLeast(9))
                {
                    var.IncludeSecondsInHourFormat = includeSecondsInHourFormat;
                    var.IncludeSecondsInHourFormatSpecified = true;
                }
                var.AppendS = appendS;
                var.TimeFormat = hourFormat;
                var.TimeRef = timeRef;
                var.IncludeCentury = includeCentury;

                yield return var;
            }

            if (NeedsIsVisibleVariable())
            {
                FormVariable var = new FormVariable(GetIsVisibleVariable(), "Boolean", false);
                yield return var;
            }

            // RunTime selection yields an Integer variable and requires the grid's row-selection
            // property. ToggleGridButton yields a Boolean variable and does not require it. Both
            // use the "S_{InternalName}" pattern, so at most one of them is produced.
            if (this.RowSelectionActionType == RowSelectionActionType.RunTime)
            {
                GridNode grid = GetParent<GridNode>();
                if (grid != null && AllowRuntimeColumnSelection && grid.HasGridRowSelectionProperty())
                {
                    FormVariable var = new FormVariable(KBObjectExtensions.GetGeneratedName(this, "RowSelectionVariable"), "Integer", false);
                    yield return var;
                }
            }
            else if (this.RowSelectionActionType == RowSelectionActionType.ToggleGridButton)
            {
                GridNode grid = GetParent<GridNode>();
                if (grid != null && AllowRuntimeColumnSelection)
                {
                    FormVariable var = new FormVariable(KBObjectExtensions.GetGeneratedName(this, "RowSelectionVariable"), "Boolean", false);
                    yield return var;
                }
            }

            // The summary variable requires a GridNode ancestor whose total mode is not None, and
            // a column with summary enabled. Its type string comes from the grid summary helper.
            GridNode gridParent = GetParent<GridNode>();
            if (gridParent != null && gridParent.GridTotalMode != GridTotalModeEnum.None && this.HasColumnSummaryEnabled())
            {
                FormVariable var = new FormVariable(KBObjectExtensions.GetGeneratedName(this, "SelectionSummaryVariable"), LanviRa.WebGridCompleto.GridSummaryVariableHelper.GetSummaryVariableTypeString(), false);
                yield return var;
            }
        }

        // Returns false unless a GridNode ancestor has the row-selection property and runtime
        // column selection is allowed. When those hold, the grid validation helper gives the final
        // answer.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridParent = GetParent<GridNode>();
            if (gridParent != null
                && gridParent.HasGridRowSelectionProperty()
                && AllowRuntimeColumnSelection)
            {
                return WebPanelValidationHelper.ValidateResetGridOnShowHideCondition(gridParent);
            }
            return false;
        }

        // Resolves the control name registered under the "ColumnsFilterSection" key.
        public string GetColumnFiltersSectionControlName()
        {
            return this.GetControlName("ColumnsFilterSection");
        }

        // Returns the grid only if the grid lists this node among its GridSDTVariables. A node
        // nested under a grid but not registered there gives null.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode grid = base.GetParent<BaseGridNode>();
            if (grid != null && grid.GridSDTVariables.Contains(this))
            {
                return grid;
            }
            else
            {
                return null;
            }
        }

        // Returns null for a null reference, or when the reference resolves to something other
        // than an SDT. The lookup uses the model of the form designer part.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject kbobject = objref.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model);
                if (kbobject is SDT)
                {
                    return (SDT)kbobject;
                }
            }
            return null;
        }

        // Throws a WebPanelDesignerException when no SDT-carrying parent exists. The message is
        // the resource text followed directly by Field.
        public string GetVariableSDT()
        {
            var parentWithSDT = ((BaseDesignerNode)GetParentWithSDTAttribute());
            if (parentWithSDT == null)
            {
                throw new WebPanelDesignerException(MessageResources.ParentWithSDTNotFound + Field);
            }
            return GetVariableSDT(parentWithSDT);
        }

        // Resolves the variable name by node kind. An SDT-based grid gives its internal name; any
        // other grid recurses to its own SDT parent. An attributes node with an empty Field gives
        // its SDTStructure; one with a Field recurses upward. A layout content node with a
        // definition gives that definition's InternalName. For example, an attributes node with
        // Field "Lines" under an SDT-based grid named "Grid1" gives "Grid1".
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            BaseGridNode gridParent = baseDesignerNode as BaseGridNode;
            if (gridParent != null)
            {
                if (gridParent.IsSDTBasedGrid())
                    return gridParent.GetInternalName();
                else
                    return GetVariableSDT((BaseDesignerNode)gridParent.GetParentWithSDTAttribute());
            }
            var attributesNode = baseDesignerNode as AttributesNode;
            if (attributesNode != null)
            {
                if (string.IsNullOrEmpty(attributesNode.Field))
                    return attributesNode.SDTStructure;
                else
                    return GetVariableSDT((BaseDesignerNode)baseDesignerNode.GetParentWithSDTAttribute());
            }
            var layoutContentNode = baseDesignerNode as LayoutContentNode;
            if (layoutContentNode != null && layoutContentNode.LayoutDefinition != null)
            {
                return layoutContentNode.LayoutDefinition.InternalName;
            }

            // Reached for unmatched node kinds, and when a recursive step receives a null parent,
            // because each as-cast of null yields null. Unlike the parameterless overload, this
            // overload does not throw in that case.
            return string.Empty;
        }
    }
}
