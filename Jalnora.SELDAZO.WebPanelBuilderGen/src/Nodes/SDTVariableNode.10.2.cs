/*
 * Gathers, as one part of the SDTVariableNode class, a set of internal static adapters. Each one
 * takes plain object arguments and casts them to a concrete model or generator type, then reads
 * one property, calls one method or forwards to one code-writing helper. Results come back boxed
 * as object, except bool and enum results, so callers must cast them again. A wrong runtime type
 * makes the cast throw InvalidCastException before any work is done. The Write helpers append
 * generated code to a caller's StringBuilder and return nothing, so the order in which they are
 * called sets the order of the emitted text.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.CodeParser.QuickParser;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Base;
using Jalnora.SELDAZO.Common.Properties.ButtonControl;
using Jalnora.SELDAZO.Common.Properties.ControlVisibility;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Conventions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Context;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare, by key, the controls, variables, methods and icons the node owns,
	// and each control, variable and method entry carries a name pattern built around
	// {InternalName}, such as "SDTVar_{InternalName}" for the Variable control. The class
	// implements many generator and grid-column interfaces, so this one node type serves web form,
	// variable, method and column generation.
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Declaration, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Implementation, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
	[ControlDef("RightText", ControlType_Enum.Visible, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	public class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// A null argument passes the cast but then fails with NullReferenceException on the call,
		// and a non-BaseGridNode fails with InvalidCastException.
		internal static bool ReadGridDefinesSDT(object a)
		{
			return ((BaseGridNode)a).GridDefinesSDT();
		}
		internal static object ReadGridSDTVariableName(object a)
		{
			return ((BaseGridNode)a).GridSDTVariableName();
		}
		// The property value is returned boxed, so the caller must cast it back to the property's
		// own type.
		internal static object ReadBasedOnSDTLevel(object a)
		{
			return ((AttributesNode)a).BasedOnSDTLevel;
		}
		internal static object ReadBasedOnSDTVariableName(object a)
		{
			return ((AttributesNode)a).BasedOnSDTVariableName();
		}
		// Reads a property also named BasedOnSDT, but on LayoutContentNode. Passing an
		// AttributesNode here, or a LayoutContentNode to ReadAttributesBasedOnSDT, throws
		// InvalidCastException.
		internal static object ReadLayoutBasedOnSDT(object a)
		{
			return ((LayoutContentNode)a).BasedOnSDT;
		}
		internal static object ReadLayoutSDTVariableName(object a)
		{
			return ((LayoutContentNode)a).GetSDTVariableName();
		}
		// LevelGridSDT and the GridSDT read below are separate properties of BaseGridNode, so the
		// two readers are not interchangeable.
		internal static object ReadLevelGridSDT(object a)
		{
			return ((BaseGridNode)a).LevelGridSDT;
		}
		internal static object ReadGridSDT(object a)
		{
			return ((BaseGridNode)a).GridSDT;
		}
		internal static object ReadAttributesBasedOnSDT(object a)
		{
			return ((AttributesNode)a).BasedOnSDT;
		}
		// Both arguments must be KBObjectReference or null. The result follows the == operator as
		// it resolves for KBObjectReference operands.
		internal static bool ReferencesAreEqual(object a, object b)
		{
			return (KBObjectReference)a == (KBObjectReference)b;
		}
		// Returns the builder that AppendLine returns, so calls can be chained. A null line still
		// appends the line terminator.
		internal static object AppendLineTo(object a, object b)
		{
			return ((StringBuilder)a).AppendLine((string)b);
		}
		// The argument goes through uncast, so any type check is left to
		// WebFormHelper.ShouldHideItem.
		internal static bool ItemShouldBeHidden(object a)
		{
			return WebFormHelper.ShouldHideItem(a);
		}
		// string.Concat treats null elements as empty, so {"a", null, "b"} gives "ab". A null
		// array throws ArgumentNullException.
		internal static object ConcatAll(object a)
		{
			return string.Concat((string[])a);
		}
		internal static object ResolveVariableName(object a, object b)
		{
			return ((BaseDesignerNode)a).GetVariableNameFromId((string)b);
		}
		// Null parts count as empty: "A", null, "B", "C" gives "ABC".
		internal static object ConcatFour(object a, object b, object c, object d)
		{
			return string.Concat((string)a, (string)b, (string)c, (string)d);
		}
		internal static InputType_Enum ReadInputType(object a)
		{
			return ((ControlInfoNode)a).InputType;
		}
		internal static LanviRaControlType_Enum ReadControlType(object a)
		{
			return ((ControlInfoNode)a).ControlType;
		}
		internal static object ReadParts(object a)
		{
			return ((KBObject)a).Parts;
		}
		// A null or empty separator array splits on white space. Adjacent separators yield empty
		// entries: "a,,b" split on ',' gives "a", "", "b".
		internal static object SplitText(object a, object b)
		{
			return ((string)a).Split((char[])b);
		}
		internal static object ReadStructureRoot(object a)
		{
			return ((SDTStructurePart)a).Root;
		}
		// Only an SDTLevel is accepted. The flag comes back as an unboxed bool, unlike the
		// object-returning readers.
		internal static bool LevelIsCollection(object a)
		{
			return ((SDTLevel)a).IsCollection;
		}
		// The only reader that takes no argument; it returns the resource text from Messages as
		// object.
		internal static object ReadSDTItemIsNotDefinedMessage()
		{
			return Messages.SDTItemIsNotDefined;
		}
		internal static object ReadEntityName(object a)
		{
			return ((Entity)a).Name;
		}
		internal static ControlDataSourceFrom_Enum ReadDataSourceFrom(object a)
		{
			return ((ControlInfoNode)a).DataSourceFrom;
		}
		// Forwards sixteen arguments by position to AppendSetValuesSubroutine. The parameter
		// letters skip h and j, so only the positional order has to match the helper's signature.
		// c and m arrive already typed, b must be a KBModel, d an IControlInfoProperties, n an
		// ITypedObject, and every other value a string.
		internal static void WriteSetValuesSubroutine(object a, object b, ControlDataSourceFrom_Enum c, object d, object e, object f, object g, object i, object k, object l, bool m, object n, object o, object p, object r, object s)
		{
			LanviRaExtendedControlsHelper.AppendSetValuesSubroutine((StringBuilder)a, (KBModel)b, c, (IControlInfoProperties)d, (string)e, (string)f, (string)g, (string)i, (string)k, (string)l, m, (ITypedObject)n, (string)o, (string)p, (string)r, (string)s);
		}
		internal static object ReadConditionalClassCondition(object a)
		{
			return ((ConditionalThemeClass)a).Condition;
		}
		internal static object ReadConditionalClassName(object a)
		{
			return ((ConditionalThemeClass)a).ClassName;
		}
		// Reads the effective value through ControlInfoPropertiesHelper, not a stored property.
		// The argument only has to implement IControlInfoProperties rather than be a
		// ControlInfoNode.
		internal static bool ReadEnableAddItem(object a)
		{
			return ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue((IControlInfoProperties)a);
		}
		internal static object ResolveControlName(object a, object b)
		{
			return ((BaseDesignerNode)a).GetControlNameFromId((string)b);
		}
		internal static object ReadNewItemComponent(object a)
		{
			return ((ControlInfoNode)a).NewItemComponent;
		}
		// Resolves the reference against the given KBModel and returns whatever GetKBObject
		// yields, boxed.
		internal static object ResolveReferencedObject(object a, object b)
		{
			return ((KBObjectReference)a).GetKBObject((KBModel)b);
		}
		internal static object ReadNewItemParameters(object a)
		{
			return ((ControlInfoNode)a).NewItemParameters;
		}
		// Reads ParseableString.Data the same way ReadDataproviderParametersData does. The two are
		// kept for different parameter sources.
		internal static object ReadNewItemParametersData(object a)
		{
			return ((ParseableString)a).Data;
		}
		// The builder comes first and f must be a KBObject. The remaining five values are strings
		// passed in the helper's order.
		internal static void WriteCreateItemCode(object a, object b, object c, object d, object e, object f, object g)
		{
			LanviRaExtendedControlsHelper.AppendCreateItemCode((StringBuilder)a, (string)b, (string)c, (string)d, (string)e, (KBObject)f, (string)g);
		}
		internal static object ResolveEventName(object a, object b)
		{
			return ((BaseDesignerNode)a).GetEventNameFromId((string)b);
		}
		// The control type and the bool arrive unboxed. Of the other eleven values, g must be a
		// KBObject and the rest strings.
		internal static void WriteModalConfirmedCode(object a, LanviRaControlType_Enum b, bool c, object d, object e, object f, object g, object i, object k, object l, object m, object n, object o, object p)
		{
			LanviRaExtendedControlsHelper.AppendModalConfirmedCode((StringBuilder)a, b, c, (string)d, (string)e, (string)f, (KBObject)g, (string)i, (string)k, (string)l, (string)m, (string)n, (string)o, (string)p);
		}
		// d must be a KBObject. The other five values after the builder are cast to string.
		internal static void WriteModalCancelledCode(object a, object b, object c, object d, object e, object f, object g)
		{
			LanviRaExtendedControlsHelper.AppendModalCancelledCode((StringBuilder)a, (string)b, (string)c, (KBObject)d, (string)e, (string)f, (string)g);
		}
		internal static object ReadEmptyItemText(object a)
		{
			return ((ControlInfoNode)a).EmptyItemText;
		}
		internal static object ReadNoResultsFoundText(object a)
		{
			return ((ControlInfoNode)a).NoResultsFoundText;
		}
		internal static object ReadAddItemCaption(object a)
		{
			return ((ControlInfoNode)a).AddItemCaption;
		}
		internal static object ReadSearchFieldInviteMessage(object a)
		{
			return ((ControlInfoNode)a).SearchFieldInviteMessage;
		}
		// After the builder and control type, all six remaining values must be strings or null.
		internal static void WriteExtendedControlInitialization(object a, LanviRaControlType_Enum b, object c, object d, object e, object f, object g, object i)
		{
			LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization((StringBuilder)a, b, (string)c, (string)d, (string)e, (string)f, (string)g, (string)i);
		}
		internal static object ReadImageRegionsDataprovider(object a)
		{
			return ((ControlInfoNode)a).ImageRegionsDefinitionDataprovider;
		}
		internal static object ReadImageRegionsDataproviderParameters(object a)
		{
			return ((ControlInfoNode)a).ImageRegionsDefinitionDataproviderParameters;
		}
		internal static object ReadDataproviderParametersData(object a)
		{
			return ((ParseableString)a).Data;
		}
		// c must be a DataProvider, and b and d strings. The dataprovider read by
		// ReadImageRegionsDataprovider therefore has to be resolved to a DataProvider before it
		// reaches this call.
		internal static void WriteImageRegionSelectorInitialization(object a, object b, object c, object d)
		{
			LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization((StringBuilder)a, (string)b, (DataProvider)c, (string)d);
		}
		internal static object ReadColorOptionPickerDataprovider(object a)
		{
			return ((ControlInfoNode)a).ColorOptionPickerDataprovider;
		}
		internal static object ReadColorOptionPickerDataproviderParameters(object a)
		{
			return ((ControlInfoNode)a).ColorOptionPickerDataproviderParameters;
		}
		// Same shape as the image-region writer: builder, string, DataProvider, string, in that
		// order.
		internal static void WriteColorOptionPickerInitialization(object a, object b, object c, object d)
		{
			LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization((StringBuilder)a, (string)b, (DataProvider)c, (string)d);
		}
		// Min, max and step are returned boxed in whatever type ControlInfoNode declares.
		// WriteNumericSliderInitialization casts its three matching arguments to string, so only
		// string or null values pass through unchanged.
		internal static object ReadNumericMinValue(object a)
		{
			return ((ControlInfoNode)a).NumericControlTypeMinValue;
		}
		internal static object ReadNumericMaxValue(object a)
		{
			return ((ControlInfoNode)a).NumericControlTypeMaxValue;
		}
		internal static object ReadNumericStep(object a)
		{
			return ((ControlInfoNode)a).NumericControlTypeStep;
		}
		// Number visibility and the readonly flag below are returned unboxed and go straight into
		// the slider writer's two bool parameters.
		internal static bool ReadSliderNumberVisible(object a)
		{
			return ((ControlInfoNode)a).NumericSliderNumberVisible;
		}
		internal static bool ReadSliderNumberReadonly(object a)
		{
			return ((ControlInfoNode)a).NumericSliderNumberReadonly;
		}
		// Casts b to e to string. A min, max or step value of any other runtime type throws
		// InvalidCastException here rather than in the helper.
		internal static void WriteNumericSliderInitialization(object a, object b, object c, object d, object e, bool f, bool g)
		{
			LanviRaExtendedControlsHelper.AppendNumericSliderInitialization((StringBuilder)a, (string)b, (string)c, (string)d, (string)e, f, g);
		}
		// Uses ordinal string inequality, so "a" and "A" differ, null and "" differ, and two nulls
		// are equal.
		internal static bool TextsDiffer(object a, object b)
		{
			return (string)a != (string)b;
		}
		// Like the right-text reader, passes the argument uncast to CommonHelpers, which decides
		// which types it accepts.
		internal static object ReadLeftTextClasses(object a)
		{
			return CommonHelpers.GetLeftTextClasses(a);
		}
		internal static object ReadRightTextClasses(object a)
		{
			return CommonHelpers.GetRightTextClasses(a);
		}
		// Only a LeafItem<SDTItemEntity> is accepted. Any other leaf item type throws
		// InvalidCastException.
		internal static object ReadLeafItemName(object a)
		{
			return ((LeafItem<SDTItemEntity>)a).Name;
		}
		// Reads the conditional classes from the designer settings object, not from the node, so
		// callers must pass a WebPanelDesignerSettings.
		internal static object ReadAvailableConditionalClasses(object a)
		{
			return ((WebPanelDesignerSettings)a).AvailableConditionalClasses;
		}
	}
}
