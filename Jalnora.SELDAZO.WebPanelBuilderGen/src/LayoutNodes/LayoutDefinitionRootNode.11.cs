/*
 * Defines the designer node for a dynamic layout. It validates the layout, declares its generated
 * variable and method stubs, and writes the layout's form XML. GetAbstractWebForm builds a
 * multi-form document. In it, a main table wraps the user region and an unused-items section, and
 * the HTML forms the region refers to are appended after it. When a layout is used,
 * GetGridAbstractWebForm or GetDetailAbstractWebForm each parse a fresh copy of the stored user
 * region. They fill name maps through GetControlsAndVariablesTransformationMap and rewrite
 * controls, variables, events and embedded HTML forms in a fixed order. GetMappedSource applies
 * the same maps to event source text through a series of regex passes.
 */
using System;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Internal.LocalizationTagger;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Artech.Core.Definitions;


using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Abstractions;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Genexus.Common.Parts.WebComponents;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Design;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Resources = LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.SubForm;
using LanviRa.Utils.PanelWizard;

using LanviRa.Utils.DynamicWeb;
using LanviRa.Utils.PropertiesDefinition;

using Artech.GXplorer.Common.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CustomTypesHelper;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The control, variable and method ids declared here ("MainTable", "Grid", "UserRegion",
    // "GridTable", "UnusedItemsSection", "Selected", and the method ids) are the ids this class
    // passes to GetControlNameFromId, GetVariableNameFromId and GetMethod. A template such as
    // "MainTable_{InternalName}" holds a placeholder for the node's internal name.
    [NodeDefinition(
        "WebPanelDesignerDynamicLayout",
        false,
        "LanviRa.Resources.Icons, WebDynamicLayout",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]

    [ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainTable_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "Grid", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
    [ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "GridTable", true)]
    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UserRegion", true)]

    [VariableDef("Selected", VariableVisibilityType_Enum.Hidden, "Selected_{InternalName}", true)]

    [MethodDef("RefreshGridPanelActions", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("Refresh", MethodType_Enum.Main, MethodVisibilityType_Enum.Visible, "Refresh", true)]
    [MethodDef("Start", MethodType_Enum.Main, MethodVisibilityType_Enum.Visible, "Start", true)]
    [MethodDef("LoadGridState", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'LoadGridState({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'U_Search({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'SaveGridState({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("Load", MethodType_Enum.Main, MethodVisibilityType_Enum.Visible, "Load", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.SubGeneration, MethodVisibilityType_Enum.Hidden, "'U_PagingLast({InternalName})'", true)]

    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, IVariablesGenerator, IMethodsGenerator
    {
        // Shows the Title property when it has text, and falls back to the base caption when Title
        // is null or empty.
        public override string InternalCaption
        {
            get      
            {
                if (string.IsNullOrEmpty(Title))
                {
                    return base.InternalCaption;
                }
                return Title;
            }
        }

        // Stored in the node's property bag under "WebFormGenerator". GetDefaultValue below works
        // out its default from the model, and IsVisibleProperty keeps it hidden.
        [DefaultValue(WebFormGenerators_Enum.Laurel)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Web Form Generation")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get => GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
            set => SetPropertyValue("WebFormGenerator", value);
        }

        // The base resolver is asked first, and only what it cannot resolve reaches the
        // WebFormGenerator case. Any other unresolved property name throws a
        // WebPanelDesignerException that carries the property name and this node's path.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            if (propertyName == "WebFormGenerator")
            {
                // The default depends on the KB model. Responsive forms use Laurel, others
                // LanviRaGenerator.
                var isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                value = isResponsive ? WebFormGenerators_Enum.Laurel : WebFormGenerators_Enum.LanviRaGenerator;
                return true;
            }
            throw new WebPanelDesignerException(string.Format(Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // Only WebFormGenerator is hidden; every other property name reports visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }
            return true;
           
        }

        // flag starts true and nothing changes it, so the result is just the two checks joined by
        // &&. Because && short-circuits, the location check runs only when the components check
        // passed.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool flag = true;
            return flag && ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // Walks up the parent chain of the edited KB object, looking for the folder whose
        // qualified name is "DesignerLayouts". If that folder does not exist in the model, no
        // check is made. This method returns true in every case, so a misplaced layout is reported
        // only through the Error message added to output.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject currentParent = FormDesignerPart.KBObject;
            Folder designerLayoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (designerLayoutsFolder != null)
            {
                // The loop ends either on reaching the folder or on running past the top of the
                // chain, where Parent yields null.
                while (currentParent != null && currentParent.Key != designerLayoutsFolder.Key)
                {
                    currentParent = currentParent.Parent;
                }

                // A null here means the folder was never met among the ancestors, so the object
                // lies outside it.
                if (currentParent == null)
                {
                    output.Add(new OutputError(string.Format(Resources.Messages.LayoutOutsideDesignerLayoutsFolder,
                                                             FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                }
            }
            return true;
        }

        // Fails with a Warning when the UI elements child node is missing or has no children. This
        // false is what stops InternalValidateData before the location check.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode childByType = GetChildByType<LayoutDefinitionUIElementsNode>();
            if ((childByType == null) || (childByType.Children.Count == 0))
            {
                output.Add(new OutputError(Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        // Builds the layout's abstract form. One layout Form holds MainTable with two rows: the
        // user region first, then the unused-items section. The HTML Forms that the region
        // references are appended after that. The order is required because
        // AppendDynamicLayoutContent produces the region node that the two later steps read.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var sb = new StringBuilder();

            // rootId="1" points at the Form written on the next line with id="1", which makes that
            // layout Form the root of the multi-form.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">"); 
            sb.Append(string.Format("<Form id=\"1\" type=\"layout\">"));
            
            sb.Append("<detail>");
             
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            
            // node receives the user region element parsed from the web form part, or null when
            // the part has none. In that case a default region is written and the later steps see
            // no HTML forms.
            AppendDynamicLayoutContent(sb, webFormPart, out var node);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Runs after the region is written, because it checks whether the region already
            // contains the Selected variable before adding it.
            AppendUnusedControlsContent(sb, webFormPart, node);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            
            sb.Append("</detail></Form>");
            // Placed after </Form> so that each referenced HTML Form becomes a sibling of the
            // layout Form under GxMultiForm rather than being nested inside it.
            AppendLayoutsUsedInUserRegion(sb, node);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // For every html element inside the region, finds the Form in the same document whose id
        // equals that element's formId and copies its whole XML. The formId is inserted without
        // quotes, so the predicate compares numbers; for example, formId "3" matches Form id="3".
        // Nothing is appended when node is null.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                foreach (XmlNode html in node.SelectNodes(".//html"))
                {
                    XmlNode form = node.OwnerDocument.SelectSingleNode($"//Form[@id={html.Attributes["formId"].Value}]");
                    sb.Append(form.OuterXml);
                }
            }
        }

        // Writes the unused-items table as a single row. For Grid layouts, it first adds a
        // Selected variable cell with no label when neither the region nor any of its HTML forms
        // already shows that variable. Then each UI element that implements
        // IDynamicLayoutDefinitionNode appends its own unused content, given the region and its
        // HTML forms.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> forms = GetHtmlForms(contentContainer);
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                // A null container means the default region was written, and that region has no
                // Selected variable. In that case the cell is always added.
                if (contentContainer == null ||
                    (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                     !forms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)))
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    var htmlControlDefinition = new Dictionary<string, object>();
                    // "None" keeps the variable from rendering with a caption in the unused
                    // section.
                    htmlControlDefinition["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, htmlControlDefinition));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            // Only children that implement IDynamicLayoutDefinitionNode contribute here; other
            // children of the UI elements node are skipped.
            foreach (IDynamicLayoutDefinitionNode unusedControl in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                unusedControl.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, forms);
            }
            
             sb.Append(WebLayoutHelper.EndTableRow());
             sb.Append(WebLayoutHelper.EndTable());
        }

        // Collects the Form elements referenced by the html elements under contentContainer, in
        // document order. The id is matched as a quoted string. A null container gives an empty
        // list.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            var forms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
                {
                    forms.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{html.Attributes["formId"].Value}\"]"));
                }
            }

            return forms;
        }

        // Matches abstract-form data elements bound to the Selected variable. If
        // GetVariableNameFromId("Selected") returned "Selected_L1", this matches
        // attribute="&Selected_L1".
        public string SelectedVariableXpathSearchExpression => $".//data[@attribute=\"&{GetVariableNameFromId("Selected")}\"]";

        // Same match as SelectedVariableXpathSearchExpression, but for HTML forms, where the
        // binding is held in the AttID attribute of gxAttribute elements.
        public string SelectedVariableHTMLXpathSearchExpression => $".//gxAttribute[@AttID=\"&{GetVariableNameFromId("Selected")}\"]";

        // Finds the table whose controlName is the generated UserRegion name. GetAbstractWebForm
        // and GetDynamicLayoutWebFormRoot both use it to pick the region out of the web form.
        public string UserRegionXpathSearchExpression => $".//table[@controlName=\"{GetControlNameFromId("UserRegion")}\"]";

        // Finds the Grid control below the current node by its layout control name, before that
        // name is replaced by the generated one.
        public string GridXpathSearchExpression => $".//grid[@controlName=\"{GetControlNameFromId("Grid")}\"]";

        // Parses the editable web form and copies an existing user region unchanged. For Grid
        // layouts, the region must contain the layout's grid, or GridNotFoundInLayout is thrown
        // with the expected grid control name. When there is no region, a fresh UserRegion table
        // is written instead. For Grid layouts that table holds an empty grid wrapping a GridTable
        // with one empty row.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            var docElement = new XmlDocument();
            docElement.LoadXml(webFormPart.EditableContent);
            node = docElement.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                if ((LayoutType == DynamicLayoutTypeEnum.Grid) && (node.SelectNodes(GridXpathSearchExpression).Count == 0))
                {
                    throw new WebPanelDesignerException(string.Format(Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());
                    sb.Append(WebLayoutHelper.EndGrid());
                }

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
        }

        // Returns an empty string for every web form part.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        // This is a lazy iterator, so LayoutType is read when a caller enumerates the result, not
        // when the method is called. Grid layouts yield one Boolean variable registered under the
        // id "Selected"; other layout types yield nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable selectedVariable = new Variable(varPart);
                selectedVariable.Type = eDBType.Boolean;
                yield return new FormVariable(selectedVariable, "Selected");
            }
        }

        // Refresh and Start get a placeholder comment for every layout type. Load gets it only for
        // Grid layouts. The grid-support subroutine ids get stub text for Grid layouts and null
        // otherwise. Any id not listed falls through to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            string id = method.InternalId;
            switch (id)
            {
                case "Refresh":
                case "Start":
                    return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
                case "Load":
                    // For example, a Load method on a non-grid layout returns null, while on a
                    // Grid layout it returns the placeholder with its MethodType in the text.
                    return this.LayoutType == DynamicLayoutTypeEnum.Grid
                        ? $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments"
                        : null;
                case "DisplaySingleActions":
                case "HideSingleActions":
                case "DisplayMultipleActions":
                case "HideMultipleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "SubGridSearch":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "SaveGridState":
                case "SaveGridSettings":
                case "LoadGridState":
                case "UpdatePagingControls":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingLast":
                    return this.LayoutType == DynamicLayoutTypeEnum.Grid ?
                        $"// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel" : null;
            }

            return (string)base.GetMethod(method);
        }

        // Parses the current source of the KB object's events part and has the base class match it
        // against the generated events. It then returns the source of the first event whose
        // InternalId equals eventId, or null when no event has that id.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            Dictionary<MethodDefAttribute, MethodCode> generatedSource =
                base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));

            var key = generatedSource.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (key != null)
            {
                return generatedSource[key].Source;
            }
            return null;
        }

        // Every method is given null parameters, whatever method is passed.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-written parameters are not kept for any method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Returns the internal name of every child of the UI elements node, in child order. These
        // are the fields a layout instance can fill.
        public override List<string> GetCustomizableContentFields()
        {
            var innerNodes = new List<string>();
            LayoutDefinitionUIElementsNode elements = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (BaseDesignerNode node in elements.Children)
            {
                innerNodes.Add(node.InternalName);
            }

            return innerNodes;
        }

        // Returns the first event node whose MethodName equals methodName. It returns null when no
        // event node matches.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
             return (this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName)) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when the events node is missing, instead of failing, and skips
        // children that are not LayoutDefinitionEventNode.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode events = this.GetChildByType<LayoutDefinitionEventsNode>();
            return events?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        // Works on a fresh parse of the stored user region, so the transformations change only
        // that copy and not the web form part's content. The result is the transformed region's
        // outer XML.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode tableNode = GetDynamicLayoutWebFormRoot();

            ApplyGridTransformations(tableNode, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return tableNode.OuterXml;
        }

        // Gathers the HTML form nodes first, keyed by their original formIds, because
        // UpdateHtmlForms later replaces those ids. The grid step finds the grid by its layout
        // name, so it must run before AddNamespaceToControlNamesAndEvents renames controls.
        // UpdateHtmlForms hands each HTML form's content to the processor, so edits to those forms
        // must come before it.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection,
            Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            var controlNameMap = new Dictionary<string, string>();
            var variableNameMap = new Dictionary<string, string>();
            var varAsControlNameMap = new Dictionary<string, string>();
            var auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The lookup needs the Grid entry that AddControlTransformationsForGrids adds only
            // when content.ImplementsGrid() is true. Without it, the indexer throws
            // KeyNotFoundException. The unique setting is passed only when the content asks for it
            // in the grid control.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }

        // Removes the form parts of attribute groups and actions whose InternalName no content
        // node uses as its LayoutSlotName. With no content nodes at all, every such group and
        // action is removed. Matches are gathered first and removed afterwards, so no XmlNodeList
        // is changed while it is being walked.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode att in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode selectNode in node.SelectNodes(att.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(selectNode);
                }

                foreach (XmlNode value in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectNode in value.SelectNodes(att.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(selectNode);
                    }
                }
            }

            foreach (var action in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode selectNode in node.SelectNodes(action.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(selectNode);
                }

                foreach (XmlNode value in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectNode in value.SelectNodes(action.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(selectNode);
                    }
                }
            }

            foreach (var xml in nodesToRemove)
            {
                // Each collected node is detached from its own parent. This covers matches in the
                // abstract region and in separate HTML Form elements alike.
                xml.ParentNode.RemoveChild(xml);
            }
        }

        // Asks the content which attributes and variables are invisible, given the variable slots
        // the stored layout shows. When at least one exists, a row holding a "Section_Invisible"
        // section is built with one item for each of them. That row is appended to the grid's item
        // table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                // Takes the first table directly under a grid. A layout without one gets no
                // invisible section, even when invisible items exist.
                XmlNode table = node.SelectSingleNode(".//grid/table");
                if (table != null)
                {
                    StringBuilder settings = new StringBuilder();
                    settings.Append(WebLayoutHelper.BeginTableRow());
                    settings.Append(WebLayoutHelper.BeginTableCell());
                    settings.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(),
                        "Section_Invisible"));

                    foreach (string invisibleAttribute in invisibleAttributes)
                    {
                        settings.Append(WebLayoutHelper.BeginSectionItem());
                        settings.Append(WebLayoutHelper.Attribute(invisibleAttribute));
                        settings.Append(WebLayoutHelper.EndSectionItem());
                    }

                    foreach (string invisibleVariable in invisibleVariables)
                    {
                        settings.Append(WebLayoutHelper.BeginSectionItem());
                        settings.Append(WebLayoutHelper.Variable(invisibleVariable));
                        settings.Append(WebLayoutHelper.EndSectionItem());
                    }

                    settings.Append(WebLayoutHelper.EndSection());
                    settings.Append(WebLayoutHelper.EndTableCell());
                    settings.Append(WebLayoutHelper.EndTableRow());

                    // The row is built as text, parsed into its own document, then imported.
                    // XmlNode.AppendChild rejects nodes that belong to a different document.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(settings.ToString());
                    table.AppendChild(table.OwnerDocument.ImportNode(doc.DocumentElement, true));
                }
            }
        }

        // A lazy sequence of the internal names of variable nodes that appear either in the stored
        // abstract region or in any of its HTML forms. The else-if yields each name at most once.
        // Because it reads the stored web form, it reflects the layout as saved, not the copy
        // being transformed.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
            foreach (LayoutDefinitionVariableNode variable in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(variable.VariableXpathSearchExpression) != null)
                {
                    yield return variable.InternalName;
                }
                else if (htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variable.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variable.InternalName;
                }
            }
        }

        // First lets every content node transform the abstract region. Then, for each HTML form in
        // turn, it applies every content node's HTML transformation. All content nodes get the
        // same UI elements node to resolve their slots.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            var uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode instanceVariable in contentNodes)
            {
                instanceVariable.ApplyTransformation(node, uiElements);
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode instanceVariable in contentNodes)
                {
                    instanceVariable.ApplyTransformationToHtmlForm(htmlForm, uiElements);
                }
            }
        }

        // Throws when the region has no grid, naming the KB object and the expected grid name.
        // Otherwise it renames the grid and sets its collection. It rebuilds the custom properties
        // from the existing attribute, or from an empty Properties element, then adds order,
        // conditions, paging and unique settings. Finally it writes the properties, row count and
        // data selector back as attributes and settles the Selected variable.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, Jalnora.Genexus.Common.Objects.DataSelector dataSelector, string[] dataSelectorParameters, Jalnora.Genexus.Common.CustomTypes.UniqueType unique)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
                    this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }

            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument properties = new XmlDocument();
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string propertiesXml = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (var item in variableNameMap)
                {
                    // Variable names are replaced both raw and XML-escaped, because the custom
                    // properties may hold "&var" either literally or as "&amp;var". For example,
                    // "&Selected_L1" and "&amp;Selected_L1" both map to the generated name.
                    propertiesXml = propertiesXml.Replace(item.Key, item.Value);
                    // With a map entry "&Selected_L1" to "&Sel", the first Replace handles the
                    // literal form and this one turns "&amp;Selected_L1" into "&amp;Sel".
                    propertiesXml = propertiesXml.Replace(item.Key.Replace("&", "&amp;"), item.Value.Replace("&", "&amp;"));
                }

                XmlDocument customPropDoc = new XmlDocument();
                customPropDoc.LoadXml(propertiesXml);
                // The four responsive column counts are always written, overwriting any values
                // already in the custom properties.
                SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());
                // The edited document is copied into properties, so later SetProperty calls work
                // on an XmlDocument whose root is the Properties element.
                properties.InnerXml = customPropDoc.OuterXml;
            }
            else
            {
                properties.InnerXml = "<Properties></Properties>";
            }

            // ControlOrder is written only for a non-empty orders string, while ControlWhere is
            // written on every call with whatever conditions holds.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(properties, "ControlOrder", orders);
            }

            SetProperty(properties, "ControlWhere", conditions);

            // For "InfiniteScrolling", the flag is 1 and ScrollBar is 1 only when scrollBar is
            // "Form". For example, scrollBar "Grid" gives ScrollBar 0. Any other paging mode sets
            // the flag to 0 and leaves ScrollBar as it was.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(properties, "InfiniteScrolling", "1");
                if (scrollBar == "Form")
                {
                    SetProperty(properties, "ScrollBar", "1");
                }
                else
                {
                    SetProperty(properties, "ScrollBar", "0");
                }
            }
            else
            {
                SetProperty(properties, "InfiniteScrolling", "0");
            }

            // The null-conditional operator skips the property both when unique is null and when
            // its parsed Data is null.
            if (((ParseableString)unique)?.Data != null)
            {
                SetProperty(properties, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UNIQUE_GRID_PROPERTY, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UniqueCustomPropertyValue(unique));
            }

            // The whole Properties document is stored as serialized text in a grid attribute,
            // which is created if it is missing.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", properties.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                // Parameters are joined with commas, so {"&A", "&B"} becomes "&A,&B".
                SetXmlProperty(gridNode, "dataSelectorParameters", String.Join(",", dataSelectorParameters));
            }

            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Replaces the Value text of the Property whose Name text equals propName, anywhere in the
        // document. When there is none, a new Name/Value Property is appended under the first
        // Properties element. For example, setting "multi_columns_md" to "3" on a document without
        // it adds that pair. A matching Property is assumed to have a Value child.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode property = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            if (property != null)
            {
                property.ParentNode.SelectSingleNode("./Value").InnerText = value;
            }
            else
            {
                XmlNode propNode = customPropDoc.CreateElement("Property");
                XmlNode nameNode = customPropDoc.CreateElement("Name");
                XmlNode valueNode = customPropDoc.CreateElement("Value");
                nameNode.InnerText = propName;
                valueNode.InnerText = value;

                propNode.AppendChild(nameNode);
                propNode.AppendChild(valueNode);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(propNode);
            }
        }

        // With row selection, every Selected binding found under the grid and in every HTML form
        // is rebound to the content's selection variable. If none is found, an exception names the
        // KB object. Without row selection, those bindings are removed. The "&" key must be in
        // variableNameMap, as AddControlTransformationsForGrids puts it there; otherwise the
        // indexer throws KeyNotFoundException.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,
            bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                string selectedVariable = variableNameMap[$"&{GetVariableNameFromId("Selected")}"];
                bool result = false;
                // node here is the grid element, so abstract bindings outside the grid are not
                // touched. HTML forms are searched in full.
                foreach (XmlNode selectedNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedNode.Attributes["attribute"].Value = selectedVariable;
                    result = true;
                }

                foreach (XmlNode htmlFormNodesValue in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlSelectedNode in htmlFormNodesValue.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        htmlSelectedNode.Attributes["AttID"].Value = selectedVariable;
                        result = true;
                    }
                }
                
                if (!result)
                {
                    throw new WebPanelDesignerException(string.Format(Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode selectedNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedNode.ParentNode.RemoveChild(selectedNode);
                }

                foreach (XmlNode htmlFormNodesValue in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlSelectedNode in htmlFormNodesValue.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        htmlSelectedNode.ParentNode.RemoveChild(htmlSelectedNode);
                    }
                }
            }
        }

        // Detail version of GetGridAbstractWebForm. It transforms a fresh parse of the stored
        // region, with webFormNode acting as the HTML form processor.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode tableNode = GetDynamicLayoutWebFormRoot();

            this.ApplyDetailTransformations(layoutContentNode, webFormNode, tableNode, methodNameMap);

            return tableNode.OuterXml;
        }

        // Unlike the grid path, it has no grid step, no removal of unused elements and no
        // invisible section. Renaming still comes before UpdateHtmlForms, so the processor
        // receives HTML forms that already carry the generated names.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            var controlNameMap = new Dictionary<string, string>();
            var variableNameMap = new Dictionary<string, string>();
            var varAsControlNameMap = new Dictionary<string, String>();
            var auxiliarVariablesMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            this.UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Rebinds abstract data elements and HTML gxAttribute elements whose binding equals a map
        // key, such as "&Total", to the mapped generated name. Each key is placed inside double
        // quotes in the XPath.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,
            Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> keyValuePair in auxiliarVariablesMap)
            {
                foreach (XmlNode selectedNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", keyValuePair.Key)))
                {
                    selectedNode.Attributes["attribute"].Value = keyValuePair.Value;
                }
            }

            foreach (XmlNode htmlFormNodesValue in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> keyValuePair in auxiliarVariablesMap)
                {
                    foreach (XmlNode selectedNode in htmlFormNodesValue.SelectNodes((string.Format(".//gxAttribute[@AttID=\"{0}\"]", (object)keyValuePair.Key))))
                    {
                        selectedNode.Attributes["AttID"].Value = keyValuePair.Value;
                    }
                }
            }
        }

        // Replaces layout control names and event names with their generated ones. The abstract
        // form gets controlName and onClickEvent updated, and the HTML forms get eventGX, Event,
        // ControlName and id updated. Because every expression starts with //, each search covers
        // the whole owner document, not only the node or form it is called on.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> keyValuePair in controlNameMap)
            {
                foreach (XmlNode selectNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", keyValuePair.Key)))
                {
                    WebLayoutHelper.SetProperty(selectNode, "controlName", keyValuePair.Value);
                }
            }
            foreach (KeyValuePair<string, string> keyValuePair in layoutEventsMap)
            {
                foreach (XmlNode selectNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", keyValuePair.Key)))
                {
                    WebLayoutHelper.SetProperty(selectNode, "onClickEvent", keyValuePair.Value);
                }
            }

            foreach (XmlNode htmlFormNodesValue in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> keyValuePair in layoutEventsMap)
                {
                    foreach (XmlNode selectNode in htmlFormNodesValue.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", keyValuePair.Key)))
                    {
                        WebLayoutHelper.SetProperty(selectNode, "eventGX", keyValuePair.Value);
                    }

                    foreach (XmlNode selectNode in htmlFormNodesValue.SelectNodes(string.Format("//*[@Event=\"{0}\"]", keyValuePair.Key)))
                    {
                        WebLayoutHelper.SetProperty(selectNode, "Event", keyValuePair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> keyValuePair in controlNameMap)
                {
                    foreach (XmlNode selectNode in htmlFormNodesValue.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", keyValuePair.Key)))
                    {
                        WebLayoutHelper.SetProperty(selectNode, "ControlName", keyValuePair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> keyValuePair in controlNameMap)
                {
                    foreach (XmlNode selectNode in htmlFormNodesValue.SelectNodes(string.Format("//*[@id=\"{0}\"]", keyValuePair.Key)))
                    {
                        WebLayoutHelper.SetProperty(selectNode, "id", keyValuePair.Value);
                    }
                }

            }
        }

        // For each HTML form, keyed by its original formId, sends the form's inner XML to the
        // processor and writes the returned id into the matching html element. For example, formId
        // "2" returning 7 becomes formId="7". The dictionary was built before any id changed, so
        // the keys still match.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> keyValuePair in htmlFormNodes)
            {
                XmlNode html = node.SelectSingleNode(".//html[@formId=\"" + keyValuePair.Key + "\"]");
                int htmlAttId = processor.AddHTMLFormSection(keyValuePair.Value.InnerXml);
                html.Attributes["formId"].Value = htmlAttId.ToString();
            }
        }

        // Maps each html element's formId to the Form with that id in the owner document.
        // Dictionary.Add throws ArgumentException if two html elements share a formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            var htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode xmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(xmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{xmlNode.Attributes["formId"].Value}\"]"));
            }
            return htmlFormNodes;
        }

        // Builds the control, variable and property-qualified name maps, plus the method map from
        // the content, then rewrites the layout's event source in four regex passes. The passes
        // handle, in order: whole words as control names, "&var.Property" with a listed property,
        // ignoring case, then plain "&var" references, and finally Do calls with a quoted
        // subroutine name. The property-qualified pass runs before the plain variable pass, so
        // those occurrences reach their own map first.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> webControlNameMap = new Dictionary<string, string>();
            var webControlTokens = new Dictionary<string, string>();
            var codeTokens = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, webControlNameMap, webControlTokens, codeTokens);
            Dictionary<string, string> webControlMethodMap = content.GetMethodNameTransformationMap(this);

            string result = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(webControlNameMap).Evaluator);
            result = System.Text.RegularExpressions.Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", this.webControlProperties) + @")\W?", new ControlMatchEvaluator(codeTokens).Evaluator, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            result = System.Text.RegularExpressions.Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(webControlTokens).Evaluator);
            result = System.Text.RegularExpressions.Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(webControlMethodMap).Evaluator);
            // Conditional slots are removed last, after every name in the text has been mapped.
            result = RemoveUnneededSlots(result, content);
            return result;
        }

        // Only content that implements a grid has slots removed; any other source is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // Each slot is removed independently. For example, content with actions but no row
        // selection loses only the "GridHasRowSelection" slot.
        string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string result = eventSource;
            if (!content.HasRowSelection()) result = Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", result);
            if (!content.HasActions()) result = Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result);
            return result;
        }

        // Convenience overload. Auxiliary variables are still merged into variableNameMap by the
        // full overload, so callers receive them there even though the separate map is discarded.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var auxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the maps in a fixed order: the user region, the grid, the content nodes, then
        // auxiliary variables. The later control-name passes over the stored form add only names
        // not already mapped, so earlier entries win. Dictionary.Add is used for the region, and
        // for copying auxiliary variables into variableNameMap. If a key is already present, for
        // example an "&name" a content node mapped, it throws ArgumentException.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, String> auxiliarVariablesMap)
        {
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (var item in auxiliarVariablesMap)
            {
                variableNameMap.Add(item.Key, item.Value);
            }
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Adds the grid control name, and maps the layout's "&" Selected variable to the content's
        // selection variable. That variable entry is the key UpdateMultirowSelectVariable later
        // requires.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap[$"&{GetVariableNameFromId("Selected")}"] =
                    $"&{content.GetMultirowIsSelectedVariableName()}";
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
            Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode dynamicLayoutContentNode in content.GetContentNodes())
            {
                dynamicLayoutContentNode.AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap,
                    varAsControlNameMap);
            }
        }

        // Maps each auxiliary variable as "&Name" to the generated panel's variable named after
        // the same id, also prefixed with "&".
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable var in GetAuxiliarVariables())
            {
                variableNameMap[$"&{var.Name}"] = $"&{content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name)}";
            }
        }

        // Covers every element in the stored web form document that has a non-empty controlName
        // and is not mapped yet. Each gets the generated panel name the content derives from the
        // layout name.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content,
            Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode childNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(childNode.Attributes["controlName"].Value))
                {
                    controlNameMap[childNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(childNode.Attributes["controlName"].Value);
                }
            }
        }

        // HTML ControlName values get names from the content. Element ids get the parent node's
        // internal name as a prefix; for example, parent "Products" and id "btn1" give
        // "Products_btn1". The searches start from the document root, and the ContainsKey checks
        // mean each name is added at most once, however many html elements exist.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode childNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(childNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[childNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(childNode.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode childNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(childNode.Attributes["id"].Value))
                    {
                        controlNameMap[childNode.Attributes["id"].Value] =
                            $"{Parent.InternalName}_{childNode.Attributes["id"].Value}";
                    }
                }
            }
        }

        // Splits the class attribute of the first grid item table on spaces and drops blanks, so
        // "a  b " yields "a" and "b". A missing table, attribute or value yields an empty
        // sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode rootItemNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (rootItemNode != null && rootItemNode.Attributes != null && rootItemNode.Attributes["class"] != null)
            {
                string allClasses = rootItemNode.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(allClasses))
                {
                    return allClasses.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<string>();
        }

        // Maps the layout control name of the first grid item table through the full
        // transformation map. The table must carry a controlName that is in the map. With none,
        // the key is null and the indexer throws ArgumentNullException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode rootItemNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            string rootItemControlName = (rootItemNode != null && rootItemNode.Attributes != null && rootItemNode.Attributes["controlName"] != null) ? rootItemNode.Attributes["controlName"].Value : null;
            
            var controlNameMap = new Dictionary<string, string>();
            var variableNameMap = new Dictionary<string, string>();
            var varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap,variableNameMap, varAsControlNameMap);
            return controlNameMap[rootItemControlName];
        }

        // Returns the non-standard variables of the KB object that are not among the names
        // LastGeneratedVariables returns. These are the variables the layout author declared
        // directly.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && var.IsStandard == false);
        }

        // Parses the stored web form on every call and returns its user region table, or null when
        // there is none. Callers can change the result without affecting the stored part.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            var docElement = new XmlDocument();
            docElement.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return docElement.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Looks anywhere in the document for the Value under a Property whose Name text equals
        // propName, and replaces its text. Otherwise it creates a Property with Name and Value
        // under the root Properties element. That branch requires doc to be an XmlDocument whose
        // root is Properties, which holds for the properties document built in
        // ApplyGridSpecificTransformations.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            var propEl = ((XmlNode)doc).SelectSingleNode($"//Name[text() = '{propName}']/parent::Property/Value");
            if (propEl == null)
            {
                var propertyEl = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
                var propertiesEl = ((XmlNode)doc).SelectSingleNode("/Properties");
                propertiesEl.AppendChild(propertyEl);

                var nameEl = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
                nameEl.InnerText = (string)propName;
                propertyEl.AppendChild(nameEl);

                var propValueEl = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
                propValueEl.InnerText = (string)propValue;
                propertyEl.AppendChild(propValueEl);
            }
            else
            {
                propEl.InnerText = (string)propValue;
            }
        }

        // Overwrites an existing attribute, or creates and appends one before setting it. The grid
        // can therefore receive properties such as "rows" or "dataSelector" it did not have.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] != null)
            {
                node.Attributes[name].Value = value;
                return;
            }

            XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
            node.Attributes.Append(attr);

            if (node.Attributes[name] != null)
            {
                node.Attributes[name].Value = value;
            }
        }

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
