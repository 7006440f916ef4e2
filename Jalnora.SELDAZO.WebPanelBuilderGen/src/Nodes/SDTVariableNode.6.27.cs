/*
 * Declares part of the designer node for a structured-data-type variable, with its control and
 * variable name templates, plus thin static accessors. Each accessor takes loosely typed object
 * arguments, casts them to the expected concrete type and returns one property, a helper result or
 * a simple string operation. The accessors share no state and need no call order; any argument of
 * the wrong type throws InvalidCastException at the cast.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects.UI;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Variables;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.DynamicWWPPatternGenerator;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Builders;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes from here down to the class declaration declare this node's definition, then
	// its controls and private variables; every name template contains the {InternalName}
	// placeholder.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PRIVATE, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PRIVATE, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PRIVATE, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.DEFINE, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.PRIVATE, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// NoInlining keeps the JIT from inlining this and the following accessors, so each stays a
		// separate call.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object VariableNameFromId(object node, object id)
		{
			// Delegates the lookup to the node's own GetVariableNameFromId with the id cast to
			// string.
			return ((BaseDesignerNode)node).GetVariableNameFromId((string)id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatFour(object first, object second, object third, object fourth)
		{
			// C# string concatenation treats null as empty, so ("a", "b", null, "d") yields "abd"
			// rather than throwing.
			return (string)first + (string)second + (string)third + (string)fourth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static InputType_Enum InputTypeOf(object controlInfo)
		{
			// Reads the input type from a ControlInfoNode.
			return ((ControlInfoNode)controlInfo).InputType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static LanviRaControlType_Enum ControlTypeOf(object controlInfo)
		{
			// Reads the control type, as opposed to the input type read by InputTypeOf, from the
			// same kind of ControlInfoNode.
			return ((ControlInfoNode)controlInfo).ControlType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object PartsOf(object kbObject)
		{
			// Returns the Parts collection of a knowledge-base object.
			return ((KBObject)kbObject).Parts;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SplitText(object text, object separators)
		{
			// Splits on any of the given characters, keeping empty entries: "a;;b" split on ';'
			// gives three items, the middle one empty. A null text throws NullReferenceException.
			return ((string)text).Split((char[])separators);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object StructureRootOf(object structurePart)
		{
			// Returns the root level of a structure part.
			return ((SDTStructurePart)structurePart).Root;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsCollectionLevel(object level)
		{
			// True when the given structure level is a collection.
			return ((SDTLevel)level).IsCollection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SDTItemIsNotDefinedMessage()
		{
			// Returns the resource message used when a structure item is not defined.
			return Messages.SDTItemIsNotDefined;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object EntityNameOf(object entity)
		{
			// Returns the name of an Entity.
			return ((Entity)entity).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConditionOf(object themeClass)
		{
			// Condition and ClassName are read separately from the same ConditionalThemeClass.
			return ((ConditionalThemeClass)themeClass).Condition;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ClassNameOf(object themeClass)
		{
			// Returns the class name paired with that condition.
			return ((ConditionalThemeClass)themeClass).ClassName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool TextsDiffer(object first, object second)
		{
			// Uses string's value inequality, which is ordinal and null-aware: two nulls compare
			// equal, while null and "" differ.
			return (string)first != (string)second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LeftTextClassesOf(object node)
		{
			// Forwards the node unchanged to the shared helper for left-text classes.
			return CommonHelpers.GetLeftTextClasses(node);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RightTextClassesOf(object node)
		{
			// Forwards the node unchanged to the shared helper for right-text classes.
			return CommonHelpers.GetRightTextClasses(node);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LeafNameOf(object leaf)
		{
			// Returns the name of a tree leaf that wraps a structure item entity.
			return ((LeafItem<SDTItemEntity>)leaf).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AvailableConditionalClassesOf(object settings)
		{
			// Returns the conditional classes listed in the web panel designer settings.
			return ((WebPanelDesignerSettings)settings).AvailableConditionalClasses;
		}
	}
}
