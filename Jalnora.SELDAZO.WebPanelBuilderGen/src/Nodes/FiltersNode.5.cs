/*
 * Builds the extra filter event code for a filters node and wraps many single member accesses
 * behind object-typed static helpers. AppendFilterEventCodeFromLayout reads a method template's
 * text and appends mapped code to a StringBuilder. It first adds the "//+ If.Filters" blocks, then
 * at most one generic-filter slot chosen by the node's filter layout. DeleteConditionalBlocks
 * passes the four conditional marker pairs to a helper. The two private methods fetch
 * enumerated-domain string search variables. The remaining static methods each cast their object
 * arguments to concrete types and forward to one property, method or library call, returning
 * object, bool or an enum.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Validations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Code;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Serializer;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Wizards.GeneralProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Validations;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

// These attributes declare the node's controls, variables and methods as name templates. The three
// tables use the {InternalName} placeholder. The filter tags control, both variable pairs and
// every method use {ParentInternalName}. The quoted method names are literal strings, while
// FilterSummaryDeletedTag names the TagDeleted member of the filter tags control.
[NodeDefinition("Filters", false, "Filters", InternalNameVisible = false), ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainFilterResponsiveTable_{InternalName}", weak: true)]
[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "FilterContainerTable_{InternalName}", weak: true), ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SearchButtonControl_{InternalName}", weak: true)]
[ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Visible, "FilterTagsUserControl_{ParentInternalName}", weak: true)]
[VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.NonVisible, "FilterTagsCollection_{ParentInternalName}", weak: true)]
[VariableDef("DeletedTag", VariableVisibilityType_Enum.NonVisible, "DeletedTag_{ParentInternalName}", weak: true)]
[VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.NonVisible, "GenericFilter_{ParentInternalName}", weak: true)]
[VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.NonVisible, "GenericFilter_PreviousValue_{ParentInternalName}", weak: true)]
[MethodDef("GridSearch", MethodType_Enum.Interface, MethodVisibilityType_Enum.Private, "'Search({ParentInternalName})'", weak: true)]
[MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_Search({ParentInternalName})'", weak: true)]
[MethodDef("FilterSummaryDeletedTag", MethodType_Enum.Interface, MethodVisibilityType_Enum.Private, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", weak: true)]
[MethodDef("UpdateFilterSummary", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdateFilterSummary({ParentInternalName})'", weak: true)]
[MethodDef("CleanFilters", MethodType_Enum.Interface, MethodVisibilityType_Enum.Private, "'CleanFilters({ParentInternalName})'", weak: true)]
public partial class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells, IVariablesDefinitionGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IFiltersComponent, IMethodsGenerator
{
    // Only appends to sb and never clears it, so output from earlier calls stays in front. The
    // detailed-filter stage and the generic-filter stage are independent, so a call can add both,
    // either or neither.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void AppendFilterEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod, Dictionary<string, string> controlMap)
    {
        // The parser works on the template's string form. The slot lookups below call
        // currentMethod.ToString() again and read the full text each time.
        var searchMethodParser = new BasicParser(currentMethod.ToString());

        //Add extra Filter code depending on visibility and layout
        string[] detailedFilterBlocks = searchMethodParser.GetBlocks(new string[] { "//+ If.Filters" }, new string[] { "//-" });
        // Blocks are extracted even when no detailed filter is visible; they are just not
        // appended. When visible, each block is mapped through controlMap separately and written
        // on its own line, in template order.
        if (HasVisibleDetailedFilters())
            foreach (var block in detailedFilterBlocks)
                sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(block, controlMap));

        //Add extra Generic Filter code depending on layout
        if (FilterContext.GetLayoutObject().SupportsGenericFilters)
            switch (this.GetFiltersLayout())
            {
                // Runs only when the filter context's layout supports generic filters. Each layout
                // value picks one named slot, and any FilterLayoutEnum value not listed here
                // appends nothing. For example, OnlyGeneric reads the "OnlyGenericFilter" slot and
                // appends it once after mapping.
                case FilterLayoutEnum.Combined:
                    {
                        string combinedBlock = LayoutConditionalSlotHelper.GetSlotContent("CombinedFilters", currentMethod.ToString());
                        sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(combinedBlock, controlMap));
                    }
                    break;
                case FilterLayoutEnum.OnlyGeneric:
                    {
                        string onlyGenericBlock = LayoutConditionalSlotHelper.GetSlotContent("OnlyGenericFilter", currentMethod.ToString());
                        sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(onlyGenericBlock, controlMap));
                    }
                    break;
                case FilterLayoutEnum.OnlyDetailed:
                    {
                        string onlyDetailedBlock = LayoutConditionalSlotHelper.GetSlotContent("OnlyDetailedFilter", currentMethod.ToString());
                        sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(onlyDetailedBlock, controlMap));
                    }
                    break;
                // The slot name "OnlyOffSectionFilter" differs from the enum member name, so a
                // template must use exactly that slot name for this layout.
                case FilterLayoutEnum.OffSection:
                    {
                        string offSectionBlock = LayoutConditionalSlotHelper.GetSlotContent("OnlyOffSectionFilter", currentMethod.ToString());
                        sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(offSectionBlock, controlMap));
                    }
                    break;
            }
    }

    // The parser arrives as object and is passed through uncast. Four start markers, each paired
    // with the "//-" end marker, go to NJYAh86Sp75F3HcvTjXh in a fixed order: If.Filters,
    // If.CombinedFilters, If.OnlyDetailedFilter, If.OnlyGenericFilter. The first marker is the
    // same one AppendFilterEventCodeFromLayout reads blocks from.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void DeleteConditionalBlocks(object parser)
    {
        NJYAh86Sp75F3HcvTjXh(parser, new string[] { "//+ If.Filters" }, new string[] { "//-" });
        NJYAh86Sp75F3HcvTjXh(parser, new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
        NJYAh86Sp75F3HcvTjXh(parser, new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
        NJYAh86Sp75F3HcvTjXh(parser, new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
    }

    #region Private Methods

    // Resolves the node's variable named by the id "Variable" and passes it, with the node's
    // condition attributes, to ConditionsHelper against this node's model.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerable<VariableDefinition> GetDomainSearchVariables(VariableNode v)
    {
        return ConditionsHelper.GetEnumeratedDomainStringSearchVariables(base.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
    }

    // Makes the same ConditionsHelper call as GetDomainSearchVariables, so for the same v and
    // model both return equivalent results.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerable<VariableDefinition> GetConditionDomainSearchVariables(VariableNode v)
    {
        return ConditionsHelper.GetEnumeratedDomainStringSearchVariables(base.Model, v.GetVariableNameFromId("Variable"), v.ConditionAttributes);
    }

    #endregion

    // Starting here, each helper casts its object arguments to the stated type. A wrong type
    // throws InvalidCastException. A null passes the cast and then fails on member access with
    // NullReferenceException.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetFormDesignerPart(object a)
    {
        return ((BaseDesignerNode)a).FormDesignerPart;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ReturnTrue()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ReturnFalse()
    {
        return false;
    }

    // b must be a string property name, while c is forwarded as an object value without
    // conversion.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetNodePropertyValue(object a, object b, object c)
    {
        ((BaseDesignerNode)a).SetPropertyValue((string)b, c);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNodeAttributes(object a)
    {
        return ((BaseDesignerNode)a).Attributes;
    }

    // Compares the two strings by value, ordinal and case-sensitive. For example, "Filters" and
    // "filters" give false, and two nulls give true.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool StringEquals(object a, object b)
    {
        return (string)a == (string)b;
    }

    // Returns the same property as GetFormDesignerPart.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNodeFormDesignerPart(object a)
    {
        return ((BaseDesignerNode)a).FormDesignerPart;
    }

    // a must be a FormDesignerPart itself, not a node; get one first through
    // GetNodeFormDesignerPart.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetRootElement(object a)
    {
        return ((FormDesignerPart)a).RootElement;
    }

    // a must be a WebFormNode; the enum value is returned directly, not boxed as object.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static WebFormGenerators_Enum GetWebFormGenerator(object a)
    {
        return ((WebFormNode)a).WebFormGenerator;
    }

    // Returns the resource message as object, so callers cast it back to string before formatting.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNoVisibleResolverMessage()
    {
        return LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNodePath(object a)
    {
        return ((BaseDesignerNode)a).Path;
    }

    // Example: ("{0} in {1}", "X", "Y") gives "X in Y". A null format throws
    // ArgumentNullException, and a placeholder above {1} throws FormatException.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object FormatString(object a, object b, object c)
    {
        return string.Format((string)a, b, c);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetDefaultResponsiveSizes(object a)
    {
        return WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetFilterDescriptionLayout(object a)
    {
        return ((WebPanelDesignerSettings)a).FilterDescriptionLayout;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNodeModel(object a)
    {
        return ((BaseDesignerNode)a).Model;
    }

    // Looks up settings for the given model. GetGeneralSettingsInstance below returns the static
    // instance instead, so the two can differ.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetGeneralSettings(object a)
    {
        return SELDAZOGeneralSettings.GetSELDAZOGeneralSettings((KBModel)a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetDefaultSummaryGenerator(object a)
    {
        return ((WebPanelDesignerSettings)a).DefaultSummaryGenerator;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetProcedure(object a, object b)
    {
        return Procedure.Get((KBModel)a, (QualifiedName)b);
    }

    // The != operator is chosen from the static type KBObject at compile time, so any operator
    // that type overloads applies; otherwise references are compared.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ObjectsDiffer(object a, object b)
    {
        return (KBObject)a != (KBObject)b;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetSummaryEmptyStateMessage(object a)
    {
        return ((WebPanelDesignerSettings)a).SummaryEmptyStateMessage;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetGeneralSettingsInstance()
    {
        return SELDAZOGeneralSettings.Instance;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNoDefaultResolverMessage()
    {
        return LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsGridItemVisible(object a)
    {
        return ((IGridItem)a).Visible;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetGridAttribute(object a)
    {
        return ((IGridAttributeNode)a).Attribute;
    }

    // a must be the reference and b the model it resolves in; the argument order matters because
    // both are object.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetReferencedObject(object a, object b)
    {
        return ((KBObjectReference)a).GetKBObject((KBModel)b);
    }

    // Casts to the Jalnora Attribute type by full name because other Attribute types are also in
    // scope.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool CanAddAttributeToGenericFilter(object a)
    {
        return AddAttributeToGenericFilter((Jalnora.Genexus.Common.Objects.Attribute)a);
    }

    // a must be the Jalnora Attribute type, as in the wrapper above; the column type is returned
    // as an unboxed enum.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static eDBType GetAttributeType(object a)
    {
        return ((Jalnora.Genexus.Common.Objects.Attribute)a).Type;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetFormRowsCells(
        object a)
    {
        return WebFormHelper.GetRowsCells(a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object BeginFormSection()
    {
        return Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection();
    }

    // Returns the same StringBuilder, so calls can be chained. A null string appends nothing.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object AppendText(
        object a,
        object b)
    {
        return ((StringBuilder)a).Append((string)b);
    }

    // Named overload of the section start. BeginFormSection above calls the parameterless one.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object BeginNamedFormSection(object a)
    {
        return Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetFiltersCaption(object a)
    {
        return ((WebPanelDesignerSettings)a).Filters;
    }

    // All three arguments must be strings or null; they are forwarded in the same order to
    // WebForm.TextBlock.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object CreateTextBlock(
        object a,
        object b,
        object c)
    {
        return WebForm.TextBlock((string)a, (string)b, (string)c);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object EndFormSection()
    {
        return Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection();
    }

    // Paired by name with EndFormTable below. These wrappers keep no count of open tables or
    // sections, so matching begin and end calls is left to the code that uses them.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object BeginFormTable(
        object a,
        object b)
    {
        return WebForm.BeginTable((string)a, (string)b);
    }

    // All four arguments are forwarded to WebFormHelper without casts, so type checks happen
    // there.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void GenerateAttributesSection(
        object a,
        object b,
        object c,
        object d)
    {
        WebFormHelper.GenerateAttributesInFormSection(a, b, c, d);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object EndFormTable()
    {
        return WebForm.EndTable();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetSearchButtonImage(object a)
    {
        return ((WebPanelDesignerSettings)a).SearchButtonImage;
    }

    // As with ObjectsDiffer, == is resolved from the static type KBObjectReference.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ReferencesEqual(object a, object b)
    {
        return (KBObjectReference)a == (KBObjectReference)b;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetSearchButtonClass(object a)
    {
        return ((WebPanelDesignerSettings)a).SearchButtonClass;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetSearchButtonLayout(object a)
    {
        return ((WebPanelDesignerSettings)a).SearchButtonLayout;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetSearchCaption(object a)
    {
        return ((WebPanelDesignerSettings)a).Search;
    }

    // Looks up the generated event name by its id on the given node.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetEventName(object a, object b)
    {
        return ((BaseDesignerNode)a).GetEventNameFromId((string)b);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object CreateButton(
        object a,
        object b,
        object c,
        object d)
    {
        return WebForm.Button((string)a, (string)b, (string)c, (string)d);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetSearchButtonTooltip(object a)
    {
        return ((WebPanelDesignerSettings)a).SearchButtonTooltip;
    }

    // Returns true for null or "". A non-string argument throws InvalidCastException before the
    // check.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsNullOrEmpty(object a)
    {
        return string.IsNullOrEmpty((string)a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNodeChildren(object a)
    {
        return ((BaseDesignerNode)a).Children;
    }

    // a must be a VariableNode, not any designer node.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetHiddenWebForm(
        object a)
    {
        return ((VariableNode)a).GetHiddenWebForm();
    }

    // With DisposeObject, lets an enumerator be stepped and released through object-typed calls.
    // Disposal is a separate call that MoveNext does not make.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool MoveNext(object a)
    {
        return ((IEnumerator)a).MoveNext();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void DisposeObject(object a)
    {
        ((IDisposable)a).Dispose();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetVariableName(
        object a,
        object b)
    {
        return ((BaseDesignerNode)a).GetVariableNameFromId((string)b);
    }

    // string.Concat treats null as empty, so ("Filter", null) gives "Filter".
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ConcatTwo(
        object a,
        object b)
    {
        return string.Concat((string)a, (string)b);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetControlName(
        object a,
        object b)
    {
        return ((BaseDesignerNode)a).GetControlNameFromId((string)b);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetContextLayoutObject(object a)
    {
        return ((IFilterContext)a).GetLayoutObject();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetInternalName(object a)
    {
        return ((BaseDesignerNode)a).InternalName;
    }

    // Both arguments are passed uncast to WebFormHelper.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetLayoutControlNewName(object a, object b)
    {
        return WebFormHelper.GetLayoutDefiledControlNewControlName(a, b);
    }

    // Nulls count as empty here too. Example: ("A", "_", "B") gives "A_B", and ("A", null, "B")
    // gives "AB".
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ConcatThree(object a, object b, object c)
    {
        return string.Concat((string)a, (string)b, (string)c);
    }

    // a must be an XmlNode and b a string, both forwarded to XmlHelpers.RemoveNode.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RemoveXmlNode(object a, object b)
    {
        XmlHelpers.RemoveNode((XmlNode)a, (string)b);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool LayoutSupportsGenericFilters(object a)
    {
        return ((LayoutObject)a).SupportsGenericFilters;
    }

    // SelectSingleNode returns the first match in document order, or null when nothing matches.
    // Malformed XPath text throws XPathException.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object SelectXmlNode(object a, object b)
    {
        return ((XmlNode)a).SelectSingleNode((string)b);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetXmlNodeName(object a)
    {
        return ((XmlNode)a).Name;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetXmlAttributes(object a)
    {
        return ((XmlNode)a).Attributes;
    }

    // The indexer returns null when no attribute has that name, so callers must check before using
    // the result.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetXmlAttribute(object a, object b)
    {
        return ((XmlAttributeCollection)a)[(string)b];
    }

    // Setting Value is only valid on node types that carry a value, such as attributes and text.
    // On an element it throws InvalidOperationException.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetXmlNodeValue(object a, object b)
    {
        ((XmlNode)a).Value = (string)b;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetXmlNodeValue(object a)
    {
        return ((XmlNode)a).Value;
    }

    // LoadXml replaces the document's whole content, and malformed text throws XmlException.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void LoadXmlDocument(object a, object b)
    {
        ((XmlDocument)a).LoadXml((string)b);
    }

    // Replaces all child nodes with a single text node holding b, so any markup in b is kept as
    // literal text.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetXmlInnerText(object a, object b)
    {
        ((XmlNode)a).InnerText = (string)b;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetOuterXml(object a)
    {
        return ((XmlNode)a).OuterXml;
    }

    // Returns null when a is an XmlDocument itself, since a document has no owner document.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetOwnerDocument(object a)
    {
        return ((XmlNode)a).OwnerDocument;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetDocumentElement(object a)
    {
        return ((XmlDocument)a).DocumentElement;
    }

    // c chooses a deep copy. The imported node belongs to document a but is not yet part of its
    // tree until it is appended or inserted.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ImportXmlNode(object a, object b, bool c)
    {
        return ((XmlDocument)a).ImportNode((XmlNode)b, c);
    }

    // Compiling once lets the expression be reused. Invalid text throws XPathException here rather
    // than at selection time.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object CompileXPath(object a)
    {
        return XPathExpression.Compile((string)a);
    }

    // Forwards all three arguments uncast to WebFormNode.ReplaceNode, so their types are checked
    // there.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void ReplaceWebFormNode(object a, object b, object c)
    {
        WebFormNode.ReplaceNode(a, b, c);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNodeParent(object a)
    {
        return ((BaseDesignerNode)a).Parent;
    }

    // Returns the same property as GetInternalName.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetNodeInternalName(object a)
    {
        return ((BaseDesignerNode)a).InternalName;
    }

    // SetXmlProperty and SetCustomXmlProperty take the same arguments, the node, a name and a
    // value, but call different XmlHelpers methods.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetXmlProperty(object a, object b, object c)
    {
        XmlHelpers.SetXmlProperty((XmlNode)a, (string)b, (string)c);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetCustomXmlProperty(object a, object b, object c)
    {
        XmlHelpers.SetCustomXmlProperty((XmlNode)a, (string)b, (string)c);
    }

    // Returns the source text the expression was compiled from.
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetXPathExpressionText(object a)
    {
        return ((XPathExpression)a).Expression;
    }
}
