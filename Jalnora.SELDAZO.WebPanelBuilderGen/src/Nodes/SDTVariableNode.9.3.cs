/*
 * Declares, through attributes on the partial SDTVariableNode class, the variables, controls, one
 * event, one function and the icons this node kind works with. Each name template contains
 * {InternalName}, and each entry carries a visibility setting and a boolean flag. The class body
 * is a set of internal static helpers that take arguments typed as object, cast them to a concrete
 * type and then do one thing: read a member, make one call or do one string operation. None of the
 * helpers keeps state, so each result depends only on its arguments and the objects they point to.
 * Every helper is marked NoInlining, so it stays its own method call instead of being folded into
 * its caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every VariableDef, ControlDef and MethodDef entry here uses Generate_Protected visibility
    // and passes true as its last argument. The two MethodDef entries differ in kind: an Event
    // named by a quoted string, and a Function written as a CreateItem call on the variable.
    // NodeDefinition hides the internal name, labels it Name, and lists ElementRelativePosition,
    // Visible and Required as its image properties. These are the same three inputs that
    // GetSDTItemIconName takes.
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Generate_Protected, "GridKey_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
		InternalNameDescription = "Name", ImageProperties = "ElementRelativePosition:Visible:Required", CaptionProperties = "SDT:Field")]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Generate_Protected, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Generate_Protected, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", CodeParseHelper.MethodType_Enum.Function, CodeParseHelper.MethodVisibilityType_Enum.Generate_Protected, "&{InternalName}.CreateItem", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "TextBlock_var_Required_{InternalName}", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Generate_Protected, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Generate_Protected, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Generate_Protected, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generate_Protected, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generate_Protected, "SelectionSummary_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Generate_Protected, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "SDTVar_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Generate_Protected, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Generate_Protected, "{InternalName}_MatchCount", true)]
	[ControlDef("RightText", ControlType_Enum.Shared, ControlVisibilityType_Enum.Generate_Protected, "{InternalName}_var_RightText", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Resolves the reference's name against the given model. The first argument must be a
		// KBObjectReference and the second a KBModel, or the cast throws InvalidCastException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetReferenceName(object kbObjReference, object kbModel)
		{
			return ((KBObjectReference)kbObjReference).GetName((KBModel)kbModel);
		}

		// Null and empty text both give true, because casting null to string yields null. A
		// non-string argument throws InvalidCastException instead of returning false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyText(object value)
		{
			return String.IsNullOrEmpty((string)value);
		}

		// The cast targets BaseDesignerNode, so this reads InternalCaption from any designer node,
		// not only an SDTVariableNode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeInternalCaption(object node)
		{
			return ((BaseDesignerNode)node).InternalCaption;
		}

		// Fills placeholders {0} and {1} of format. For example, "{0} of {1}" with 3 and 5 gives
		// "3 of 5". A null format throws ArgumentNullException, and a format that refers to {2}
		// throws FormatException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatWithTwoArguments(object format, object first, object second)
		{
			return String.Format((string)format, first, second);
		}

		// The Parent comes back typed as object, so using it as a grid or form node needs another
		// cast, like the ones GridNeedsGridKey and GetWebFormGenerator apply to their argument.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetParentOfNode(object node)
		{
			return ((BaseDesignerNode)node).Parent;
		}

		// Takes its three inputs already typed, with no casts, and lets IconHelper pick the icon
		// name from the combination of visibility, relative position and required flag.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSDTItemIconName(bool visibleProperty, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum elementRelativePosition, bool requiredProperty)
		{
			return IconHelper.GetIconNameFromPropertiesFromSDTItem(visibleProperty,
				elementRelativePosition, requiredProperty);
		}

		// Asks the ElementRelativePosition property definition whether it is visible for this
		// node, so the rule lives with the property rather than the node.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsElementRelativePositionVisible(object node)
		{
			return PropertyDefinitions.ElementRelativePositionProperty.IsVisible((BaseDesignerNode)node);
		}

		// Passes the raw description string to CommonHelpers.DescriptionLayout. A null description
		// passes through the cast unchanged.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDescriptionLayout(object description)
		{
			return CommonHelpers.DescriptionLayout((string)description);
		}

		// The value stays typed as object, so a property of any type can be set, while the
		// property name must be a string.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetNodePropertyValue(object node, object propertyName, object value)
		{
			((BaseDesignerNode)node).SetPropertyValue((string)propertyName, value);
		}

		// Returns the Instance member of the calculated-description property definition, typed as
		// object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCalculatedDescriptionProperty()
		{
			return PropertyDefinitions.CalculatedDescriptionProperty.Instance;
		}

		// Returns the node's Attributes collection as object, so the caller must cast it back
		// before using it.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeAttributes(object node)
		{
			return ((BaseDesignerNode)node).Attributes;
		}

		// Turns a stored description string into its value for the given model through
		// DynamicDescriptionResolver.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ResolveDescriptionValue(object description, object kbModel)
		{
			return DynamicDescriptionResolver.GetDescriptionValue((string)description, (KBModel)kbModel);
		}

		// The id is a string key. The VariableDef attributes above declare ids such as Iterator,
		// MatchCount and RowSelectionVariable, each with its own name template.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeVariableNameFromId(object node, object id)
		{
			return ((BaseDesignerNode)node).GetVariableNameFromId((string)id);
		}

		// Lets the ElementRelativePosition property add its web-form-defaults warning for this
		// node to messages. The helper returns nothing, so its result is whatever gets added to
		// the passed collection.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddWebFormDefaultsWarning(object node, object messages)
		{
			PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion((BaseDesignerNode)node, (OutputMessages)messages);
		}

		// Runs the node's InternalValidateData with the given message collection and passes its
		// boolean result straight back.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool RunInternalValidateData(object node, object messages)
		{
			return ((BaseDesignerNode)node).InternalValidateData((OutputMessages)messages);
		}

		// Returns the PopOverReadonly resource text unformatted. Any placeholders in it are left
		// for the caller to fill, for example through FormatWithArgument.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPopOverReadonlyMessage()
		{
			return LanviRa.Resources.Messages.PopOverReadonly;
		}

		// Fills {0} in parentString with childString. For example, "Item {0}" with "Name" gives
		// "Item Name". A null childString is formatted as empty text.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatWithArgument(object parentString, object childString)
		{
			return string.Format((string)parentString, childString);
		}

		// The message must be a BaseMessage or a subclass of it. Passing a plain string throws
		// InvalidCastException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddOutputMessage(object messages, object message)
		{
			((OutputMessages)messages).Add((BaseMessage)message);
		}

		// Looks up an SDT item from two strings: the SDT name first, then the item name. Swapping
		// them still compiles, because both parameters are object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSDTItemByName(object sdt, object sdtItem)
		{
			return CommonHelpers.GetSDTItem((string)sdt, (string)sdtItem);
		}

		// Returns the resource text named SDTUsedInVariableDoestNotContainItem, unformatted.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSDTDoesNotContainItemMessage()
		{
			return LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem;
		}

		// Returns the node's Model typed as object. Other helpers here, such as
		// ResolveDescriptionValue and GetKBObjectByKey, cast their model argument back to KBModel.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeModel(object node)
		{
			return ((BaseDesignerNode)node).Model;
		}

		// Accepts any BaseGridNode and forwards to its ShouldGenerateNewRowSelection check.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridShouldGenerateNewRowSelection(object gridNode)
		{
			return ((BaseGridNode)gridNode).ShouldGenerateNewRowSelection();
		}

		// Casts to SDTItem, so passing an attribute or domain here throws instead of being
		// checked.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsSelectionUnsupportedItem(object sdtItem)
		{
			return EDBTypeHelper.IsSelectionUnsupportedDataType((SDTItem)sdtItem);
		}

		// Returns the Instance member of the ElementRelativePosition property definition, typed as
		// object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetElementRelativePositionProperty()
		{
			return PropertyDefinitions.ElementRelativePositionProperty.Instance;
		}

		// Uses the string == operator, which compares by value and treats two nulls as equal. For
		// example, two separately built "a" strings give true. Unlike TextEquals, it does not
		// throw when first is null.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool TextsAreEqual(object first, object second)
		{
			return (string)first == (string)second;
		}

		// Turns a runtime type handle into its System.Type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Type GetTypeFromTypeHandle(RuntimeTypeHandle handle)
		{
			return System.Type.GetTypeFromHandle(handle);
		}

		// Compares two Type values with the Type inequality operator. TypesAreEqual is its exact
		// opposite.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool TypesDiffer(System.Type first, System.Type second)
		{
			return first != second;
		}

		// Requires a FormDesignerPart. Any other part type throws InvalidCastException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPartRootElement(object part)
		{
			return ((FormDesignerPart)part).RootElement;
		}

		// Requires a WebFormNode specifically, not just any designer node, and returns the
		// generator enum value directly.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static WebFormGenerators_Enum GetWebFormGenerator(object webFormNode)
		{
			return ((WebFormNode)webFormNode).WebFormGenerator;
		}

		// Reads Parent through a BaseDesignerNode cast and returns it typed as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeParent(object node)
		{
			return ((BaseDesignerNode)node).Parent;
		}

		// Casts to GridNode rather than BaseGridNode, so only that grid type is accepted here.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GetAllowRuntimeColumnSelection(object gridNode)
		{
			return ((GridNode)gridNode).GetAllowRuntimeColumnSelectionValue();
		}

		// Returns the item's BasedOn value as object. GetBasedOnObjKey and GetBasedOnKey each
		// expect a specific BasedOnReference type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSDTItemBasedOn(object sdtItem)
		{
			return ((SDTItem)sdtItem).BasedOn;
		}

		// Returns the resource text named PELRETECNoVisibleResolverImplemented, unformatted.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNoVisibleResolverMessage()
		{
			return LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented;
		}

		// Returns the node's Path as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodePath(object node)
		{
			return ((BaseDesignerNode)node).Path;
		}

		// Reads NeedGenerateGridKey as a property of any BaseGridNode. It is not a method call.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridNeedsGridKey(object gridNode)
		{
			return ((BaseGridNode)gridNode).NeedGenerateGridKey;
		}

		// Two different BasedOnReference types are used in this class: this one from SELDAZO
		// common types exposes ObjKey, and the one in GetBasedOnKey exposes Key. Passing one type
		// to the other's helper throws InvalidCastException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBasedOnObjKey(object basedOn)
		{
			return ((Jalnora.SELDAZO.Common.Types.BasedOnReference)basedOn).ObjKey;
		}

		// Loads the KBObject for the key from the given model. The key must be an EntityKey.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetKBObjectByKey(object kbModel, object key)
		{
			return KBObject.Get((KBModel)kbModel, (EntityKey)key);
		}

		// Both operands are cast first, so the comparison uses the inequality operator that
		// applies to KBObject rather than a comparison of plain object references.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool KBObjectsDiffer(object first, object second)
		{
			return (KBObject)first != (KBObject)second;
		}

		// Returns the item's Description as object. ResolveDescriptionValue and
		// GetDescriptionLayout take such description text.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSDTItemDescription(object sdtItem)
		{
			return ((SDTItem)sdtItem).Description;
		}

		// Compares two Type values with the Type equality operator.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool TypesAreEqual(System.Type first, System.Type second)
		{
			return first == second;
		}

		// This helper, GetDomainType and GetAttributeType each return an eDBType. Here it comes
		// from an SDT item, and in the other two from a domain or an attribute.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static eDBType GetSDTItemType(object sdtItem)
		{
			return ((SDTItem)sdtItem).Type;
		}

		// Calls Equals on first, so a null first throws NullReferenceException, while a null
		// second just gives false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool TextEquals(object first, object second)
		{
			return ((string)first).Equals((string)second);
		}

		// The settings object must be a WebPanelDesignerSettings. The theme is returned as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRequiredSymbolTheme(object settings)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)settings).RequiredSymbolTheme;
		}

		// Returns the configured required symbol from the same settings type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRequiredSymbol(object settings)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)settings).RequiredSymbol;
		}

		// String + treats null as empty. For example, "a", null and "c" give "ac".
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatThree(object first, object second, object third)
		{
			return (string)first + (string)second + (string)third;
		}

		// Returns the node's Children collection as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeChildren(object node)
		{
			return ((BaseDesignerNode)node).Children;
		}

		// Returns the KBObject that owns the given part.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPartKBObject(object part)
		{
			return ((KBObjectPart)part).KBObject;
		}

		// Returns the resource text named PELRETECNoDefaultResolverImplemented, unformatted.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNoDefaultResolverMessage()
		{
			return LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented;
		}

		// Expects the BasedOnReference type whose member is Key, not the one used by
		// GetBasedOnObjKey.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBasedOnKey(object basedOn)
		{
			return ((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)basedOn).Key;
		}

		// Reads the data type of a Domain.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static eDBType GetDomainType(object domain)
		{
			return ((Domain)domain).Type;
		}

		// Reads the data type of an Attribute, using the Attribute type named in full.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static eDBType GetAttributeType(object attribute)
		{
			return ((Jalnora.Genexus.Common.Objects.Attribute)attribute).Type;
		}
		// Returns the node's InternalName as object.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeInternalName(object node)
		{
			return ((BaseDesignerNode)node).InternalName;
		}
		// Argument order is the control name, then the default name. Both must be strings.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetActualControlName(object controlName, object defaultName)
		{
			return LanviRa.Utils.ControlNames.GetActualControlName((string)controlName, (string)defaultName);
		}
		// Argument order is name, caption, then class name. All three are object, so swapping them
		// still compiles.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateTextBlock(object name, object caption, object className)
		{
			return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)name, (string)caption, (string)className);
		}
		// String + treats null as empty. For example, "Tab" and null give "Tab".
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatTwo(object first, object second)
		{
			return (string)first + (string)second;
		}
		// Returns the same StringBuilder it appended to. A null text appends nothing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendText(object builder, object text)
		{
			return ((System.Text.StringBuilder)builder).Append((string)text);
		}
		// The control counterpart of GetNodeVariableNameFromId. Its ids match ControlDef entries
		// such as Label, Variable or TableContainer.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeControlNameFromId(object node, object id)
		{
			return ((BaseDesignerNode)node).GetControlNameFromId((string)id);
		}
		// Returns an array of the enum's values. A Type that is not an enum throws
		// ArgumentException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEnumValues(System.Type enumType)
		{
			return System.Enum.GetValues(enumType);
		}

		// Returns the position of value in the array. For example, for values {A, B, C} and value
		// B the result is 1, and a value not in the array gives -1.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfValue(object values, object value)
		{
			return System.Array.IndexOf((Array)values, value);
		}
		// Selects one element below the node by a string path.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectNodeElement(object node, object path)
		{
			return ((BaseDesignerNode)node).SelectSingleElement((string)path);
		}
		// The gridItem must implement IGridItem. SDTVariableNode itself does, so a node can pass
		// itself.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridColumnFiltersExist(object gridNode, object gridItem)
		{
			return ((GridNode)gridNode).ColumnFiltersExistForColumn((IGridItem)gridItem);
		}
		// Copies the list into a new array, so later changes to the list do not reach the array.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToStringArray(object list)
		{
			return ((List<string>)list).ToArray();
		}
		// For example, ", " with {"A", "B"} gives "A, B". An empty array gives empty text, and
		// null entries become empty text.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object JoinStrings(object separator, object values)
		{
			return String.Join((string)separator, (string[])values);
		}
		// Runs WebLayoutHelper.ParseQuotesInText on the text and returns the result.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ParseQuotesInText(object sValue)
		{
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText((string)sValue);
		}
		// Defines the passed variable from the SDT item. Nothing is returned, so the effect is on
		// the variable object passed in.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DefineVariableFromSDTItem(object hiddenVariable, object sdtItem)
		{
			EDBTypeHelper.DefineVariableBasedOnSDTITem((Jalnora.Genexus.Common.Variable)hiddenVariable, (SDTItem)sdtItem);
		}

		// Decides from the control-info properties whether the match-count variable is generated.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ShouldGenerateMatchCount(object infoProperties)
		{
			return ControlInfoPropertiesHelper.ShouldGenerateMatchCountVariable((IControlInfoProperties)infoProperties);
		}

		// Decides from the same control-info properties whether the iterator variable is
		// generated.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ShouldGenerateIterator(object infoProperties)
		{
			return ControlInfoPropertiesHelper.ShouldGenerateIteratorVariable((IControlInfoProperties)infoProperties);
		}
		// Accepts any BaseGridNode and forwards to its ShouldGenerateGridSettings check.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GridShouldGenerateSettings(object gridNode)
		{
			return ((BaseGridNode)gridNode).ShouldGenerateGridSettings();
		}

		// Casts both operands, so the comparison uses the inequality operator that applies to
		// KBObjectReference.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReferencesDiffer(object first, object second)
		{
			return (KBObjectReference)first != (KBObjectReference)second;
		}

		// Resolves the reference to its KBObject in the given model. GetReferenceName resolves
		// only its name.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetReferencedKBObject(object kbObjReference, object kbModel)
		{
			return ((KBObjectReference)kbObjReference).GetKBObject((KBModel)kbModel);
		}

		// Accepts only an SDTVariableNode, unlike the other node helpers, which accept any
		// BaseDesignerNode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FindParentSDTNode(object node)
		{
			return CommonHelpers.GetParentSDTNode((SDTVariableNode)node);
		}
		// Returns the resource text named WPDSDTVariableMustBeInSDTGridOrAttributes, unformatted.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMustBeInSDTGridOrAttributesMessage()
		{
			return LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes;
		}
	}
}
