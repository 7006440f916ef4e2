/*
 * Describes a designer node for one variable typed from a structured data type item inside a web
 * panel designer tree. The attributes on the class register the variables and controls the node
 * owns, each under an id and a name pattern containing {InternalName}. Most of the class is small
 * static methods that cast object arguments to concrete types and return one member or the result
 * of one library call, with inlining turned off so each stays a separate call. GetVariables lazily
 * yields up to four form variables, chosen from node flags and the enclosing grid, each tagged
 * with one of the variable ids declared above the class.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under "SDTVariable", with the "SDT" icon from the Icons resource, a
    // hidden internal name described as "Name", and a caption taken from the "SDT:Field" property.
    // Each VariableDef and ControlDef after it pairs an id with a visibility rule and a name
    // pattern. Because every pattern carries {InternalName}, names are per node: for a node named
    // Total, "SDTVar_{InternalName}" reads SDTVar_Total. The four variable ids must match the
    // strings GetVariables passes to FormVariable.
    [NodeDefinition("SDTVariable",
        false,
        "LanviRa.Resources.Icons, SDT",
        typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field")]

    [VariableDef("IsVisibleSDTVariable", 
		        VariableVisibilityType_Enum.ContainingCheckRequired,
		        "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", 
		        VariableVisibilityType_Enum.ContainingCheckRequired,
		        "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable",
		        VariableVisibilityType_Enum.ContainingCheckRequired,
		        "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", 
		        VariableVisibilityType_Enum.ContainingCheckRequired,
		        "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", 
		        ControlType_Enum.None, 
		        ControlVisibilityType_Enum.ContainingCheckRequired,
		        "SDTVar_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", 
		        ControlType_Enum.None, 
		        ControlVisibilityType_Enum.ContainingCheckRequired,
		        "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", 
		        ControlType_Enum.None, 
		        ControlVisibilityType_Enum.ContainingCheckRequired,
		        "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", 
		        ControlType_Enum.None, 
		        ControlVisibilityType_Enum.ContainingCheckRequired,
		        "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", 
		        ControlType_Enum.None, 
		        ControlVisibilityType_Enum.ContainingCheckRequired,
		        "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", 
		        ControlType_Enum.None, 
		        ControlVisibilityType_Enum.ContainingCheckRequired,
		        "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", 
		        ControlType_Enum.None, 
		        ControlVisibilityType_Enum.ContainingCheckRequired,
		        "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", 
		        ControlType_Enum.None,
		        ControlVisibilityType_Enum.ContainingCheckRequired,
		        "Table_Container_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Casts to SDTItem and returns its BasedOn. A non-SDTItem argument throws
        // InvalidCastException. A null argument casts to null, so the member access throws
        // NullReferenceException; the same holds for every cast-then-read helper below.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SDTItemBasedOnOf(object item)
        {
            return ((SDTItem)item).BasedOn;
        }

        // Returns the resource text for a missing visibility resolver, typed as object like the
        // other message helpers.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object NoVisibleResolverMessage()
        {
            return Messages.PELRETECNoVisibleResolverImplemented;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object NodePathOf(object node)
        {
            return ((BaseDesignerNode)node).Path;
        }

        // Reads the grid's NeedGenerateGridKey flag; the argument must be a BaseGridNode or a
        // subclass.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridNeedsGridKey(object grid)
        {
            return ((BaseGridNode)grid).NeedGenerateGridKey;
        }

        // Uses the BasedOnReference from the ObjectDesigner types namespace and reads ObjKey.
        // BasedOnKeyOf uses a different BasedOnReference type, so passing one kind to the other
        // helper throws InvalidCastException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BasedOnObjectKeyOf(object reference)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference)reference).ObjKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetObjectByKey(object model, object key)
        {
            // Looks up a knowledge base object in the given model by entity key; both arguments
            // are cast, so they must be a KBModel and an EntityKey.
            return KBObject.Get((KBModel)model, (Jalnora.Udm.Framework.EntityKey)key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreDifferentObjects(object first, object second)
        {
            // The casts give both sides the static type KBObject, so the comparison uses any !=
            // operator KBObject declares. Compared as plain object, it would test reference
            // identity only.
            return (KBObject)first != (KBObject)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SDTItemDescriptionOf(object item)
        {
            return ((SDTItem)item).Description;
        }

        // Type's own == operator decides equality here; two Type objects for the same class
        // compare equal.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreSameType(Type first, Type second)
        {
            return first == second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static eDBType SDTItemTypeOf(object item)
        {
            return ((SDTItem)item).Type;
        }

        // String.Equals compares ordinally and case-sensitively, so "Name" and "name" differ. A
        // null first argument throws NullReferenceException, while a null second argument just
        // returns false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEqualStrings(object first, object second)
        {
            return ((string)first).Equals((string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RequiredSymbolThemeOf(object settings)
        {
            return ((WebPanelDesignerSettings)settings).RequiredSymbolTheme;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RequiredSymbolOf(object settings)
        {
            return ((WebPanelDesignerSettings)settings).RequiredSymbol;
        }

        // string.Concat treats a null part as empty, so ConcatThree("a", null, "b") returns "ab"
        // instead of failing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThree(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object NodeChildrenOf(object node)
        {
            return ((BaseDesignerNode)node).Children;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object NoDefaultResolverMessage()
        {
            return Messages.PELRETECNoDefaultResolverImplemented;
        }

        // Reads Key from the BasedOnReference in the Genexus custom types namespace, not ObjKey
        // from the ObjectDesigner one.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BasedOnKeyOf(object reference)
        {
            return ((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)reference).Key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static eDBType DomainTypeOf(object domain)
        {
            return ((Domain)domain).Type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static eDBType AttributeTypeOf(object attribute)
        {
            return ((Jalnora.Genexus.Common.Objects.Attribute)attribute).Type;
        }

        // Formats with a single argument, so the format may refer only to {0}. A placeholder such
        // as {1} makes string.Format throw FormatException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object argument)
        {
            return string.Format((string)format, argument);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InternalNameOf(object node)
        {
            return ((BaseDesignerNode)node).InternalName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateTextBlock(object first, object second, object third)
        {
            return WebForm.TextBlock((string)first, (string)second, (string)third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatTwo(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        // StringBuilder.Append returns the same builder, so results of this helper can be chained
        // into further appends on one buffer.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendText(object builder, object text)
        {
            return ((StringBuilder)builder).Append((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ControlNameFromIdOf(object node, object id)
        {
            return ((BaseDesignerNode)node).GetControlNameFromId((string)id);
        }

        // Enum.GetValues returns the values as an Array. A type that is not an enum throws
        // ArgumentException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EnumValuesOf(Type enumType)
        {
            return Enum.GetValues(enumType);
        }

        // Returns the position of value in the array, or -1 for a zero-based array that lacks it.
        // Searching for 5 in {3, 5, 7} gives 1, and searching for 9 gives -1.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexInArray(object array, object value)
        {
            return Array.IndexOf((Array)array, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SelectSingleElementOf(object node, object path)
        {
            return ((BaseDesignerNode)node).SelectSingleElement((string)path);
        }

        // List.ToArray copies the elements, so later changes to the list do not reach the returned
        // array.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListToArray(object list)
        {
            return ((List<string>)list).ToArray();
        }

        // string.Join puts the separator only between elements and turns null elements into empty
        // text, so "," with {"a", null, "b"} gives "a,,b".
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinStrings(object separator, object values)
        {
            return string.Join((string)separator, (string[])values);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ParseQuotes(object text)
        {
            return WebLayoutHelper.ParseQuotesInText((string)text);
        }

        // Passes the cast Variable and SDTItem to the shared EDBTypeHelper routine, which defines
        // the variable from that item.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DefineVariableFromSDTItem(object variable, object item)
        {
            EDBTypeHelper.DefineVariableBasedOnSDTITem((Variable)variable, (SDTItem)item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridGeneratesSettings(object grid)
        {
            return ((BaseGridNode)grid).ShouldGenerateGridSettings();
        }

        // Compares through KBObjectReference's != operator, fixed by the casts. AreSameReferences
        // below is its == counterpart.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreDifferentReferences(object first, object second)
        {
            return (KBObjectReference)first != (KBObjectReference)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveReference(object reference, object model)
        {
            return ((KBObjectReference)reference).GetKBObject((KBModel)model);
        }

        // Hands the node over without casting it, so the helper accepts whatever
        // CommonHelpers.GetParentSDTNode accepts.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ParentSDTNodeOf(object node)
        {
            return CommonHelpers.GetParentSDTNode(node);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MustBeInSDTGridOrAttributesMessage()
        {
            return Messages.WPDSDTVariableMustBeInSDTGridOrAttributes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GridDefinesSDTOf(object grid)
        {
            return ((BaseGridNode)grid).GridDefinesSDT();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GridSDTVariableNameOf(object grid)
        {
            return ((BaseGridNode)grid).GridSDTVariableName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AttributesBasedOnSDTLevelOf(object attributes)
        {
            return ((AttributesNode)attributes).BasedOnSDTLevel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AttributesBasedOnSDTVariableNameOf(object attributes)
        {
            return ((AttributesNode)attributes).BasedOnSDTVariableName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LayoutBasedOnSDTOf(object layout)
        {
            return ((LayoutContentNode)layout).BasedOnSDT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LayoutSDTVariableNameOf(object layout)
        {
            return ((LayoutContentNode)layout).GetSDTVariableName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LevelGridSDTOf(object grid)
        {
            return ((BaseGridNode)grid).LevelGridSDT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GridSDTOf(object grid)
        {
            return ((BaseGridNode)grid).GridSDT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AttributesBasedOnSDTOf(object attributes)
        {
            return ((AttributesNode)attributes).BasedOnSDT;
        }

        // Uses the == operator KBObjectReference declares, if any, for the same reason as
        // AreDifferentReferences.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreSameReferences(object first, object second)
        {
            return (KBObjectReference)first == (KBObjectReference)second;
        }

        // AppendLine adds the text followed by Environment.NewLine and returns the same builder.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendTextLine(object builder, object text)
        {
            return ((StringBuilder)builder).AppendLine((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ShouldHideGridItem(object item)
        {
            return WebFormHelper.ShouldHideItem(item);
        }

        // Joins all strings with no separator, treating null elements as empty; {"a", null, "c"}
        // gives "ac".
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatAll(object values)
        {
            return string.Concat((string[])values);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object VariableNameFromIdOf(object node, object id)
        {
            return ((BaseDesignerNode)node).GetVariableNameFromId((string)id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatFour(object first, object second, object third, object fourth)
        {
            return string.Concat((string)first, (string)second, (string)third, (string)fourth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static InputType_Enum InputTypeOf(object controlInfo)
        {
            return ((ControlInfoNode)controlInfo).InputType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ControlInfoNode.LanviRaControlType_Enum ControlTypeOf(object controlInfo)
        {
            return ((ControlInfoNode)controlInfo).ControlType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ObjectPartsOf(object kbObject)
        {
            return ((KBObject)kbObject).Parts;
        }

        // Splits on any of the given characters and keeps empty entries, so "a;;b" split on ';'
        // gives "a", "" and "b".
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitText(object text, object separators)
        {
            return ((string)text).Split((char[])separators);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StructureRootOf(object structure)
        {
            return ((SDTStructurePart)structure).Root;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LevelIsCollection(object level)
        {
            return ((SDTLevel)level).IsCollection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SDTItemNotDefinedMessage()
        {
            return Messages.SDTItemIsNotDefined;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EntityNameOf(object entity)
        {
            return ((Jalnora.Udm.Framework.Entity)entity).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ClassConditionOf(object themeClass)
        {
            return ((ConditionalThemeClass)themeClass).Condition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ClassNameOf(object themeClass)
        {
            return ((ConditionalThemeClass)themeClass).ClassName;
        }

        // The string != operator compares values ordinally and handles nulls. Two nulls give
        // false, and a null against "x" gives true without throwing, unlike AreEqualStrings.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreDifferentStrings(object first, object second)
        {
            return (string)first != (string)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LeafItemNameOf(object leaf)
        {
            return ((LeafItem<SDTItemEntity>)leaf).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SettingsConditionalClassesOf(object settings)
        {
            return ((WebPanelDesignerSettings)settings).AvailableConditionalClasses;
        }

        // As an iterator, nothing in the body runs until the result is enumerated. The flags are
        // therefore read at enumeration time, and each enumeration creates fresh Variable objects
        // on varParts. Variables come out in a fixed order: visibility, grid key, row selection,
        // selection summary. Any of them may be skipped, and when every condition fails the
        // sequence is empty.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // The visibility variable exists only for a visible node that needs one. It is a plain
            // Boolean, not typed from the SDT item.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable isVisibleVariable = new Variable(varParts);
                isVisibleVariable.Type = eDBType.Boolean;
                yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
            }

            // A grid key variable needs both SelectedKey and NeedShowGridKey. It is typed from the
            // SDT item, so its type follows the field this node shows.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable gridKeyVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(gridKeyVariable);
                yield return new FormVariable(gridKeyVariable, "GridKeySDT");
            }

            // The row selection variable also takes the SDT item's type, so a selection holds
            // values of the same type as the field.
            if (GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(rowSelectionVariable);
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // GetParent may give null when the node is not under a grid. The && stops before
            // ShouldGenerateSelectionSummary in that case, so a summary variable appears only
            // inside a grid.
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null && ShouldGenerateSelectionSummary(grid, this))
            {
                // Like the grid key and row selection variables, the summary variable is typed
                // from the SDT item, not as a Boolean or text.
                Variable selectionSummaryVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(selectionSummaryVariable);
                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }
        }
    }
}
