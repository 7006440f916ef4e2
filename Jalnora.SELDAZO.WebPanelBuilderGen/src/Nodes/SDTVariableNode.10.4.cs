/*
 * Declares, through class attributes, the named controls, variables and methods that an SDT
 * variable node contributes to a generated web panel, and supplies static accessors and forwarders
 * for it. Each helper takes its arguments as object and casts them to the concrete type it needs.
 * It then either reads one property or passes the cast values, unchanged and in the same order, to
 * a LanviRaExtendedControlsHelper or CommonHelpers method. None of the helpers keeps state, so
 * they can be called in any order. A wrong argument type fails at the cast with
 * InvalidCastException before any work is done.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every ControlDef, VariableDef and MethodDef template embeds the {InternalName} placeholder,
    // which ties each declared name to this node. The two MethodDef templates differ in form: one
    // is written as a &-prefixed member call ending in .CreateItem, and the other is wrapped in
    // single quotes.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("TableContainer", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Parameter, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
    [ControlDef("Variable", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Form, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Public, "{InternalName}_SourceDPItem", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
        INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
        IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // NoInlining keeps this helper, and every helper below that carries it, as a separate call
        // that the JIT will not merge into its caller.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataProviderItemImages(object a)
        {
            // Casting null to ControlInfoNode succeeds, so a null argument fails here on the
            // property read with NullReferenceException rather than at the cast.
            return ((ControlInfoNode)a).DataProviderItemImages;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetSuggestMaxItems(object a)
        {
            // The typed int return hands callers the value directly, unlike the object-returning
            // readers, which hand back a reference they must cast.
            return ((ControlInfoNode)a).SuggestMaxItems;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FilterOperator_Enum GetFilterOperator(object a)
        {
            // The enum value comes back typed, so callers can compare it against
            // FilterOperator_Enum members without a further cast.
            return ((ControlInfoNode)a).FilterOperator;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetCaseSensitive(object a)
        {
            return ((ControlInfoNode)a).CaseSensitive;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateSetValuesForDataProvider(object a, object b, object c, object d, object e, object f, object g, object i, object k, object m, object n, object o, object p)
        {
            // The thirteen arguments map position for position: a is the StringBuilder the
            // subroutine is written into, e must be a DataProvider, p a KBModel, and every other
            // slot a string. A non-string in any string slot fails the cast before the helper
            // runs.
            LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDataProvider((StringBuilder)a, (String)b, (String)c, (String)d, (DataProvider)e, (String)f, (String)g, (String)i, (String)k, (String)m, (String)n, (String)o, (KBModel)p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateSetValuesForDomain(object a, object b, object c, object d, object e, object f, object g)
        {
            // This is the Domain counterpart of the forwarder above. The StringBuilder comes
            // first, the Domain sits sixth (f), the KBModel comes last, and b through e are
            // strings.
            LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDomain((StringBuilder)a, (String)b, (String)c, (String)d, (String)e, (Domain)f, (KBModel)g);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetConditionalClassCondition(object a)
        {
            // Reads the condition half of a conditional theme class; GetConditionalClassName below
            // reads the class-name half of the same object.
            return ((ConditionalThemeClass)a).Condition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetConditionalClassName(object a)
        {
            return ((ConditionalThemeClass)a).ClassName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeControlNameFromId(object a, object b)
        {
            // The instance method is called through BaseDesignerNode, so any node derived from it
            // can be passed here, not only ControlInfoNode.
            return ((BaseDesignerNode)a).GetControlNameFromId((String)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNewItemComponent(object a)
        {
            return ((ControlInfoNode)a).NewItemComponent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNewItemParameters(object a)
        {
            return ((ControlInfoNode)a).NewItemParameters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetParseableStringData(object a)
        {
            // Unwraps a ParseableString to its Data, the only non-node type besides
            // ConditionalThemeClass, LeafItem and the settings object that these readers accept.
            return ((ParseableString)a).Data;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendCreateItemCode(object a, object b, object c, object d, object e, object f, object g)
        {
            // After the StringBuilder, b through e and g are strings and f must be a KBObject; the
            // order matches the helper's parameter list exactly.
            LanviRaExtendedControlsHelper.AppendCreateItemCode((StringBuilder)a, (String)b, (String)c, (String)d, (String)e, (KBObject)f, (String)g);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeEventNameFromId(object a, object b)
        {
            return ((BaseDesignerNode)a).GetEventNameFromId((String)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendModalConfirmedCode(object a, LanviRaControlType_Enum b, object c, object d, object e, object f, object g, object i, object k, object m, object n)
        {
            // b is already typed as LanviRaControlType_Enum, so it passes through without a cast.
            // Of the rest, a is the StringBuilder, f the KBObject, and all others are strings.
            LanviRaExtendedControlsHelper.AppendModalConfirmedCode((StringBuilder)a, b, (String)c, (String)d, (String)e, (KBObject)f, (String)g, (String)i, (String)k, (String)m, (String)n);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendModalCancelledCode(object a, object b, object c, object d, object e, object f, object g)
        {
            // d is the KBObject here, unlike the create-item and modal-confirmed forwarders, where
            // it sits sixth.
            LanviRaExtendedControlsHelper.AppendModalCancelledCode((StringBuilder)a, (String)b, (String)c, (KBObject)d, (String)e, (String)f, (String)g);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEmptyItemText(object a)
        {
            return ((ControlInfoNode)a).EmptyItemText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNoResultsFoundText(object a)
        {
            return ((ControlInfoNode)a).NoResultsFoundText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAddItemCaption(object a)
        {
            return ((ControlInfoNode)a).AddItemCaption;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSearchFieldInviteMessage(object a)
        {
            return ((ControlInfoNode)a).SearchFieldInviteMessage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendExtendedControlInitialization(object a, LanviRaControlType_Enum b, object c, object d, object e, object f, object g, object i)
        {
            // b passes through typed as LanviRaControlType_Enum. The six trailing arguments must
            // all be strings, or the matching cast throws.
            LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization((StringBuilder)a, b, (String)c, (String)d, (String)e, (String)f, (String)g, (String)i);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetImageRegionsDefinitionDataprovider(object a)
        {
            return ((ControlInfoNode)a).ImageRegionsDefinitionDataprovider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetImageRegionsDefinitionDataproviderParameters(object a)
        {
            return ((ControlInfoNode)a).ImageRegionsDefinitionDataproviderParameters;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AppendImageRegionSelectorInitialization(object a, object b, object c, object d)
        {
            // c must be a DataProvider; a is the StringBuilder, and b and d are strings.
            LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization((StringBuilder)a, (String)b, (DataProvider)c, (String)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringsDiffer(object a, object b)
        {
            // Both operands are cast to String, so the inequality operator compares contents, not
            // references. For example, two separate instances holding "ab" give false, null
            // against null gives false, and null against any string gives true. A non-string
            // argument throws at the cast.
            return (String)a != (String)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeLeftTextClasses(object a)
        {
            // The argument is passed through uncast, so any type check happens inside
            // CommonHelpers rather than here.
            return CommonHelpers.GetLeftTextClasses(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNodeRightTextClasses(object a)
        {
            return CommonHelpers.GetRightTextClasses(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLeafItemName(object a)
        {
            // The cast requires exactly LeafItem<SDTItemEntity>; a LeafItem with any other type
            // argument fails with InvalidCastException.
            return ((LeafItem<SDTItemEntity>)a).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSettingsAvailableConditionalClasses(object a)
        {
            // The argument must be the nested WebPanelDesignerSettings type inside Settings, not
            // the outer Settings type.
            return ((Settings.WebPanelDesignerSettings)a).AvailableConditionalClasses;
        }
    }
}
