/*
 * Declares the SDT-variable designer node's class-level metadata and a flat set of static
 * accessors. Each accessor takes loosely typed arguments, casts them to one concrete designer,
 * knowledge-base or SDT type, and returns a single property, message resource or library call
 * result. The attributes register eight text-block controls, four variables and the node
 * definition itself. No accessor keeps state or calls another accessor, so they may be called in
 * any order, and each depends only on the caller passing an object of the type its cast expects.
 * Every accessor is marked NoInlining, so the JIT keeps it as its own call rather than folding it
 * into its caller.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// All eight control definitions use the TextBlock control type, AlwaysGenerate visibility and
	// a trailing true flag. Each name template embeds the {InternalName} token, so the generated
	// names differ between nodes only by that internal name.
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysGenerate, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.AlwaysGenerate, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysGenerate, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AlwaysGenerate, "IsVisibleSDTVar_{InternalName}", true)]
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Casts its argument to GridNode, so any other object throws InvalidCastException. A null
		// passes the cast but then fails on the property read with NullReferenceException. The
		// same cast-then-read rule holds for every single-argument accessor below that casts.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReadAllowRuntimeColumnSelection(object a)
		{
			return ((GridNode)a).AllowRuntimeColumnSelection;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadItemBasedOn(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.SDT.SDTItem)a).BasedOn;
		}

		// Takes no argument and returns a message resource typed as object.
		// ReadNoDefaultResolverMessage, ReadMustBeInSDTGridMessage and ReadItemNotDefinedMessage
		// have the same shape, so callers must cast the result back to its real type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadNoVisibleResolverMessage()
		{
			return LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadNodePath(object a)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).Path;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReadNeedGenerateGridKey(object a)
		{
			return ((BaseGridNode)a).NeedGenerateGridKey;
		}

		// Casts to the BasedOnReference type from ObjectDesigner.Types, not the one from
		// Genexus.Common.CustomTypes that ReadReferenceKey uses. Passing either type to the
		// other's accessor throws InvalidCastException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadReferenceObjKey(object a)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference)a).ObjKey;
		}

		// Argument order matters: the KBModel comes first and the EntityKey second, matching
		// KBObject.Get. Swapping them fails at the first cast.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LoadObject(object a, object b)
		{
			return Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)a, (Jalnora.Udm.Framework.EntityKey)b);
		}

		// The comparison runs through the static KBObject type, so the != used is KBObject's own
		// operator if it declares one, and reference inequality otherwise. ReferencesDiffer and
		// ReferencesEqual do the same for KBObjectReference.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ObjectsDiffer(object a, object b)
		{
			return (Jalnora.Architecture.Common.Objects.KBObject)a != (Jalnora.Architecture.Common.Objects.KBObject)b;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadItemDescription(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.SDT.SDTItem)a).Description;
		}

		// The parameters are already System.Type, so no cast can fail. Two nulls compare equal,
		// and a null against a non-null type compares unequal.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool TypesEqual(System.Type a, System.Type b)
		{
			return a == b;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Jalnora.Genexus.Common.eDBType ReadItemType(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.SDT.SDTItem)a).Type;
		}

		// Calls Equals on the first string, so a null first argument throws NullReferenceException
		// and a null second argument returns false. The comparison is ordinal and case-sensitive,
		// so "Name" and "name" differ.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringsEqual(object a, object b)
		{
			return ((string)a).Equals((string)b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadRequiredSymbolTheme(object a)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)a).RequiredSymbolTheme;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadRequiredSymbol(object a)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)a).RequiredSymbol;
		}

		// string.Concat treats null arguments as empty, so ConcatThree("a", null, "c") yields
		// "ac". ConcatTwo and ConcatFour behave the same way.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatThree(object a, object b, object c)
		{
			return string.Concat((string)a, (string)b, (string)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadChildNodes(object a)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).Children;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadNoDefaultResolverMessage()
		{
			return LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadReferenceKey(object a)
		{
			return ((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)a).Key;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Jalnora.Genexus.Common.eDBType ReadDomainType(object a)
		{
			return ((Jalnora.Genexus.Common.Objects.Domain)a).Type;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Jalnora.Genexus.Common.eDBType ReadAttributeType(object a)
		{
			return ((Jalnora.Genexus.Common.Objects.Attribute)a).Type;
		}

		// The second argument's static type is object, so the single-argument Format overload is
		// chosen and fills only {0}. For example, FormatText("Item {0} is missing", "Code") gives
		// "Item Code is missing". A {1} in the format throws FormatException, and an array passed
		// as the second argument still counts as one argument.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatText(object a, object b)
		{
			return string.Format((string)a, b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadInternalName(object a)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).InternalName;
		}

		// All three arguments are cast to string before WebForm.TextBlock is called, so each must
		// be a string or null, or the cast throws.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateTextBlock(object a, object b, object c)
		{
			return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)a, (string)b, (string)c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatTwo(object a, object b)
		{
			return string.Concat((string)a, (string)b);
		}

		// Returns the same StringBuilder it was given, so calls can be chained. AppendTextLine
		// differs only in adding Environment.NewLine after the text.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendText(object a, object b)
		{
			return ((System.Text.StringBuilder)a).Append((string)b);
		}

		// The first argument is the node that performs the lookup and the second is the identifier
		// string. LookupVariableName follows the same order.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LookupControlName(object a, object b)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).GetControlNameFromId((string)b);
		}

		// Returns the enum's values as an Array ordered by underlying value. A Type that is not an
		// enum throws ArgumentException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadEnumValues(System.Type a)
		{
			return System.Enum.GetValues(a);
		}

		// Array.IndexOf matches with Equals, so a boxed value is found only if it has the same
		// enum type. For example, searching for the int 2 in an enum whose member equals 2 returns
		// -1, not that member's position.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfValue(object a, object b)
		{
			return System.Array.IndexOf((System.Array)a, b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectElement(object a, object b)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).SelectSingleElement((string)b);
		}

		// The cast requires exactly a List<string>, so a List<object> throws InvalidCastException
		// even if every element is a string.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ListToArray(object a)
		{
			return ((System.Collections.Generic.List<string>)a).ToArray();
		}

		// The second argument must already be a string[], such as the result of ListToArray. For
		// example, a ", " separator over "a", "b", "c" gives "a, b, c", and a null separator joins
		// with nothing between the parts.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object JoinTexts(object a, object b)
		{
			return string.Join((string)a, (string[])b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ParseQuotes(object a)
		{
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText((string)a);
		}

		// This is the only accessor that returns nothing. It hands the Variable and the SDTItem to
		// EDBTypeHelper, so any change to the variable is made by that helper on the object passed
		// in.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DefineVariableFromItem(object a, object b)
		{
			Jalnora.SELDAZO.ObjectDesigner.EDBTypeHelper.DefineVariableBasedOnSDTITem((Jalnora.Genexus.Common.Variable)a, (Jalnora.Genexus.Common.Parts.SDT.SDTItem)b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReadShouldGenerateGridSettings(object a)
		{
			return ((BaseGridNode)a).ShouldGenerateGridSettings();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReferencesDiffer(object a, object b)
		{
			return (Jalnora.Architecture.Common.Objects.KBObjectReference)a != (Jalnora.Architecture.Common.Objects.KBObjectReference)b;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ResolveReference(object a, object b)
		{
			return ((Jalnora.Architecture.Common.Objects.KBObjectReference)a).GetKBObject((Jalnora.Architecture.Common.Objects.KBModel)b);
		}

		// Passes its argument through without a cast, so any type check is left to
		// CommonHelpers.GetParentSDTNode. CheckHideItem and the left and right text-class readers
		// pass their argument through the same way.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FindParentSDTNode(object a)
		{
			return CommonHelpers.GetParentSDTNode(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadMustBeInSDTGridMessage()
		{
			return LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes;
		}

		// The grid readers cast to BaseGridNode, the attributes readers to AttributesNode and the
		// layout readers to LayoutContentNode. Each node must go to the reader matching its own
		// type, or the cast throws.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReadGridDefinesSDT(object a)
		{
			return ((BaseGridNode)a).GridDefinesSDT();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadGridSDTVariableName(object a)
		{
			return ((BaseGridNode)a).GridSDTVariableName();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadAttributesSDTLevel(object a)
		{
			return ((AttributesNode)a).BasedOnSDTLevel;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadAttributesSDTVariableName(object a)
		{
			return ((AttributesNode)a).BasedOnSDTVariableName();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadLayoutBasedOnSDT(object a)
		{
			return ((LayoutContentNode)a).BasedOnSDT;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadLayoutSDTVariableName(object a)
		{
			return ((LayoutContentNode)a).GetSDTVariableName();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadLevelGridSDT(object a)
		{
			return ((BaseGridNode)a).LevelGridSDT;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadGridSDT(object a)
		{
			return ((BaseGridNode)a).GridSDT;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadAttributesBasedOnSDT(object a)
		{
			return ((AttributesNode)a).BasedOnSDT;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReferencesEqual(object a, object b)
		{
			return (Jalnora.Architecture.Common.Objects.KBObjectReference)a == (Jalnora.Architecture.Common.Objects.KBObjectReference)b;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendTextLine(object a, object b)
		{
			return ((System.Text.StringBuilder)a).AppendLine((string)b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool CheckHideItem(object a)
		{
			return WebFormHelper.ShouldHideItem(a);
		}

		// string.Concat skips null elements of the array, but a null array itself throws
		// ArgumentNullException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatAll(object a)
		{
			return string.Concat((string[])a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LookupVariableName(object a, object b)
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)a).GetVariableNameFromId((string)b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatFour(object a, object b, object c, object d)
		{
			return string.Concat((string)a, (string)b, (string)c, (string)d);
		}

		// Both control readers return enum values typed as their enums, not as object, so callers
		// compare them directly without a cast.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Jalnora.Genexus.Common.Properties.ATT.InputType_Enum ReadControlInputType(object a)
		{
			return ((ControlInfoNode)a).InputType;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Jalnora.SELDAZO.Common.LanviRaControlType_Enum ReadControlType(object a)
		{
			return ((ControlInfoNode)a).ControlType;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadObjectParts(object a)
		{
			return ((Jalnora.Architecture.Common.Objects.KBObject)a).Parts;
		}

		// With the separator array containing ',', "a,,b" splits into "a", "" and "b", keeping the
		// empty entry. A null or empty separator array splits on white space instead.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SplitText(object a, object b)
		{
			return ((string)a).Split((char[])b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadStructureRoot(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.SDTStructurePart)a).Root;
		}

		// Reads IsCollection from an SDTLevel, which is a different type from the SDTStructurePart
		// that ReadStructureRoot casts to.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReadLevelIsCollection(object a)
		{
			return ((Jalnora.Genexus.Common.Parts.SDT.SDTLevel)a).IsCollection;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadItemNotDefinedMessage()
		{
			return LanviRa.Resources.Messages.SDTItemIsNotDefined;
		}

		// Reads Name from the framework Entity type. ReadLeafName reads Name from a LeafItem of
		// SDTItemEntity, so the two accessors are not interchangeable.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadEntityName(object a)
		{
			return ((Jalnora.Udm.Framework.Entity)a).Name;
		}

		// ReadClassCondition and ReadConditionalClassName both cast to ConditionalThemeClass and
		// read two different properties of that type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadClassCondition(object a)
		{
			return ((Jalnora.SELDAZO.Common.Types.ConditionalThemeClass)a).Condition;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadConditionalClassName(object a)
		{
			return ((Jalnora.SELDAZO.Common.Types.ConditionalThemeClass)a).ClassName;
		}

		// Uses the string inequality operator, which compares values and accepts null on either
		// side. For example, null against null gives false and null against "" gives true, whereas
		// StringsEqual throws when its first argument is null.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringsDiffer(object a, object b)
		{
			return (string)a != (string)b;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadLeftTextClasses(object a)
		{
			return CommonHelpers.GetLeftTextClasses(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadRightTextClasses(object a)
		{
			return CommonHelpers.GetRightTextClasses(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadLeafName(object a)
		{
			return ((Jalnora.Common.Helpers.Structure.LeafItem<Jalnora.Genexus.Common.Parts.SDT.SDTItemEntity>)a).Name;
		}

		// Like the two required-symbol readers, this one expects WebPanelDesignerSettings, so
		// passing a designer node instead throws InvalidCastException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadAvailableConditionalClasses(object a)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)a).AvailableConditionalClasses;
		}
	}
}
