/*
 * Defines a designer root node for a dynamic layout, which can be a plain layout or a grid layout.
 * For the designer, it builds an abstract web form that wraps the layout's user region and an
 * unused-items section. It also validates the node and supplies default property values, method
 * bodies and, for grid layouts only, a Boolean Selected variable. When a layout is instantiated
 * into a generated panel, it first builds rename maps for controls, variables and auxiliary
 * variables. It then rewrites a freshly parsed copy of the user region and the HTML forms it
 * references, and finally hands each HTML form to an IHTMLFormProcessor. The WebForm part's
 * editable content is the shared source and is re-parsed on each GetDynamicLayoutWebFormRoot call,
 * so transformations never write back to the part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // These attributes declare the ids that GetMethod, GetControlNameFromId and
    // GetVariableNameFromId are called with further down. Names that contain an {InternalName}
    // placeholder are templates, so the same id yields a different name for each node.
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]

    [MethodDef("HideMultipleActions", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]

    [ControlDef("UserRegion", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "UserRegion", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
    [ControlDef("Grid", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "GridTable", true)]
    [ControlDef("MainTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]

    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]

    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // An empty Title is treated the same as a null one and falls back to the base caption.
        public override string InternalCaption => !string.IsNullOrEmpty(this.Title) ? this.Title : base.InternalCaption;

        // IsVisibleProperty hides this property from the property editor. Its value is read from
        // and written to the property bag under the key "WebFormGenerator".
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Web Form Generation"), DefaultValue(WebFormGenerators_Enum.HtmlForm), NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return base.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }

            set
            {
                base.SetPropertyValue("WebFormGenerator", value);
            }
        }

        // The base resolver is asked first, and only properties it does not handle reach the
        // branches below. WebFormGenerator is the only name resolved here, and any other name
        // throws. For example, a model whose WebFormDefaultsProperty is responsive gets HtmlForm;
        // any other model gets AbstractForm.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            else if (propertyName == "WebFormGenerator")
            {
                value = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model) ? WebFormGenerators_Enum.HtmlForm : WebFormGenerators_Enum.AbstractForm;
                return true;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Every property is visible except WebFormGenerator.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "WebFormGenerator";
        }

        // The && chain short-circuits. When the components check fails, the location check is not
        // run, so the location warning never appears alongside the missing-components error.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return true && ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // Walks up the Parent chain of the owning KB object, looking for the folder named
        // "DesignerLayouts". This method always returns true, so a layout stored elsewhere
        // produces only a warning and never fails validation. If no such folder exists in the
        // model, nothing is checked.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject current = this.FormDesignerPart.KBObject;

            //check for parent folder named "DesignerLayouts"
            Folder designerLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (designerLayoutsFolder != null)
            {
                // The loop stops either at the folder, when the keys match, or after passing the
                // top of the chain, when current becomes null.
                while (current != null && current.Key != designerLayoutsFolder.Key)
                {
                    current = current.Parent;
                }
                if (current == null)
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name),
                        MessageLevel.Warning, new IPosition[]{new FormDesignerPosition(this)}));
                }
            }
            return true;
        }

        // A missing UI elements child and an empty one are both reported as the same error, and
        // validation returns false.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElements == null || uiElements.Children.Count == 0)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Error,
                    new IPosition[]{new FormDesignerPosition(this)}));
                return false;
            }
            return true;
        }

        // Builds a GxMultiForm containing a single layout Form. Its main table has two rows: the
        // first holds the user region and the second holds the unused-items section. The Form
        // elements for any HTML forms referenced inside the user region are then appended as
        // siblings after the detail section. The contentContainer produced by the first step is
        // shared with the later steps.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // The out parameter receives the existing user-region element. It stays null when the
            // web form has none, and the later steps treat null as "no existing content".
            XmlNode contentContainer = null;
            AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Runs after the user region is written, because it checks that region to decide
            // whether a Selected variable must be added.
            AppendUnusedControlsContent(sb, webFormPart, contentContainer);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            // Referenced Forms are copied after </Form> and before </GxMultiForm>, so they end up
            // as siblings of the layout Form.
            AppendLayoutsUsedInUserRegion(sb, contentContainer);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // Copies the complete outer XML of each referenced Form from the document the user region
        // was parsed from. This keeps formId references inside the copied region resolvable in the
        // new GxMultiForm. A null node, meaning no existing user region, adds nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
            {
                return;
            }

            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
            }
        }

        // Emits a table containing the controls that are not placed in the user region. Every
        // child that implements IDynamicLayoutDefinitionNode appends its own unused controls, and
        // uses the region and its HTML forms to decide what is missing.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);
            // A grid layout needs its Selected variable somewhere on the form. The variable is
            // added here, without a label, when it appears neither as a data element in the region
            // nor as a gxAttribute in any referenced HTML form. For example, a grid layout with no
            // user region yet (contentContainer is null) always gets it.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid &&
                (contentContainer == null ||
                 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                  !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                var attributes = new Dictionary<string, object>();
                attributes["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, attributes));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            foreach (var content in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                ((IDynamicLayoutDefinitionNode)content).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html reference inside the region to its Form element in the owning
        // document. A null container gives an empty list. The id is quoted in this XPath, unlike
        // the lookup in AppendLayoutsUsedInUserRegion.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode node in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + node.Attributes["formId"].Value + "\"]"));
                }
            }
            return htmlForms;
        }

        // Matches the Selected variable in the abstract form, where variables appear as data
        // elements whose attribute value carries an "&" prefix.
        public string SelectedVariableXpathSearchExpression => ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
        // Matches the same variable inside HTML forms, where it appears as a gxAttribute whose
        // AttID carries the "&" prefix.
        public string SelectedVariableHTMLXpathSearchExpression => ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
        // Finds the user region through the control name generated for the "UserRegion" id.
        // GetDynamicLayoutWebFormRoot and AppendDynamicLayoutContent both use this expression to
        // locate the region.
        public string UserRegionXpathSearchExpression => ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
        // Finds the grid through its generated control name. Because of this, the grid must be
        // located before AddNamespaceToControlNamesAndEvents renames controls.
        public string GridXpathSearchExpression => ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";

        // Parses the WebForm part's editable content on every call. If the user region exists, it
        // is copied verbatim. A grid layout whose region contains no grid is rejected with an
        // exception rather than producing a form without a grid.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);

            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
            }
            else
            {
                // No user region exists yet, so an empty one is written. For grid layouts it
                // contains an empty grid wrapping an empty GridTable, so the designer starts with
                // the structure that GridXpathSearchExpression requires later.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), null));
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GridTable"), null));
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

        // Always returns an empty string. The layout's form is produced only by
        // GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

        // Iterator method that yields nothing for non-grid layouts. Grid layouts get one Boolean
        // variable under the id "Selected", which backs the row-selection checkbox that the XPath
        // properties above search for.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable selectedVar = new Variable(varPart);
                selectedVar.Type = eDBType.Boolean;
                yield return new FormVariable(selectedVar, "Selected");
            }
        }

        // Chooses the initial body of each declared method by its InternalId. Start and Refresh
        // always get a comment naming the method type. Load gets that comment only for grid
        // layouts. The grid subroutines get a stub comment for grid layouts and null otherwise.
        // Every other id is delegated to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
            case "Start":
            case "Refresh":
                return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            case "SubGridSearch":
            case "DisplaySingleActions":
            case "DisplayMultipleActions":
            case "HideSingleActions":
            case "HideMultipleActions":
            case "RefreshGridPanelActions":
            case "DisplayPersistentActions":
            case "SaveGridState":
            case "LoadGridState":
            case "SaveGridSettings":
            case "UpdatePagingControls":
            case "UserPagingFirst":
            case "UserPagingPrevious":
            case "UserPagingNext":
            case "UserPagingLast":
            case "MultirowItemSelectedSubroutine":
            case "UMultirowItemSelected":
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                }
                return null;
            case "Load":
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                }
                return null;
            default:
                return (string) base.GetMethod(method);
            }
        }

        // Parses the source of the KB object's Events part into code fragments. It then asks the
        // base class which of those fragments belong to generated standard events, and returns the
        // source of the one whose InternalId equals eventId. If there is no match, it returns
        // null.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            BaseCollection<CodeFragment> codeFragments = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> standardMethods = base.GetEventsPartGeneratedEvents(codeFragments);
            MethodDefAttribute mda = standardMethods.Keys.FirstOrDefault<MethodDefAttribute>((MethodDefAttribute def) => def.InternalId == eventId);

            if (mda == null)
            {
                return null;
            }

            return standardMethods[mda].Source;
        }

        // This generator supplies no parameters for any method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters the user added to a method are not kept for any method.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Lists the internal name of each direct child of the UI elements node, in child order.
        // Each of these names is a field whose content can be customized.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> controls = new List<string>();
            foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                controls.Add(node.InternalName);
            }
            return controls;
        }

        // Returns the first event node whose MethodName equals methodName, or null if none
        // matches. This lookup assumes the events child exists.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            LayoutDefinitionEventsNode eventsNode = (LayoutDefinitionEventsNode)this.GetChildByType<LayoutDefinitionEventsNode>();
            return eventsNode.Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when the layout has no events node. Otherwise the LINQ query
        // is lazy and filters the children to event nodes each time it is enumerated.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = (LayoutDefinitionEventsNode)this.GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
            {
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            return from n in eventsNode.Children where n is LayoutDefinitionEventNode select n as LayoutDefinitionEventNode;
        }

        // Works on a fresh parse of the user region, so the transformations never alter the stored
        // layout. Only the transformed region's outer XML is returned. The HTML forms it
        // references are handed to the processor instead.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<String, String> methodNameMap)
        {
            XmlNode gridWebForm = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(gridWebForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return gridWebForm.OuterXml;
        }

        // The order of steps matters. The rename maps are built first. The grid step then looks up
        // the grid's new name under the layout's grid control name. That key exists only when
        // content.ImplementsGrid() is true, and otherwise the indexer throws KeyNotFoundException.
        // Removals run before the namespace renames, so slot searches still see the layout's
        // original names. UpdateHtmlForms serializes each HTML form's inner XML, so it comes after
        // every edit to those forms.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection,
            Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // The Form elements are taken from node.OwnerDocument. Edits made to them therefore
            // change the same document that node belongs to.
            var htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, variableAsControlNameMap, auxiliarVariablesMap);

            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            UpdateHtmlForms(node, htmlFormNodes, processor);

            AddInvisibleAttributes(node, content);
        }

        // Removes the elements of attribute and action slots that no content node fills, comparing
        // each definition node's InternalName with the content nodes' LayoutSlotName values. For
        // example, if the layout defines attribute slots A and B and the content fills only A,
        // every table found for B is removed from both the abstract form and each HTML form.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> toDelete = new List<XmlNode>();

            foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode hfNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    toDelete.Add(hfNode);
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode hfNode in htmlNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        toDelete.Add(hfNode);
                    }

                }
            }
            foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode hfNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    toDelete.Add(hfNode);
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode hfNode in htmlNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        toDelete.Add(hfNode);
                    }
                }
            }

            // Removal is deferred until all searches are done, so the tree is not changed while
            // the node lists from SelectNodes are still being enumerated.
            foreach (XmlNode hfNode in toDelete)
            {
                hfNode.ParentNode.RemoveChild(hfNode);
            }
        }

        // Asks the content which of the layout's variable slots, and which attributes, should stay
        // on the form but hidden. These are placed as items of an invisible section in a new row
        // appended to the first grid table under node. If both lists are empty, or there is no
        // grid table, node is left unchanged.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // The list is materialized once so that both content queries receive the same names.
            List<string> attNames = GetVariableSlotsInWebForm().ToList();

            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(attNames);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(attNames);

            if (invisibleVariables.IsEmpty() && invisibleAttributes.IsEmpty())
            {
                return;
            }

            XmlNode grid = node.SelectSingleNode(".//grid/table");
            if (grid == null)
            {
                return;
            }

            StringBuilder invisibleSection = new StringBuilder();
            invisibleSection.Append(WebLayoutHelper.BeginTableRow());
            invisibleSection.Append(WebLayoutHelper.BeginTableCell());
            invisibleSection.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (string att in invisibleAttributes)
            {
                invisibleSection.Append(WebLayoutHelper.BeginSectionItem());
                invisibleSection.Append(WebLayoutHelper.Attribute(att));
                invisibleSection.Append(WebLayoutHelper.EndSectionItem());
            }

            foreach (string var in invisibleVariables)
            {
                invisibleSection.Append(WebLayoutHelper.BeginSectionItem());
                invisibleSection.Append(WebLayoutHelper.Variable(var));
                invisibleSection.Append(WebLayoutHelper.EndSectionItem());
            }

            invisibleSection.Append(WebLayoutHelper.EndSection());
            invisibleSection.Append(WebLayoutHelper.EndTableCell());
            invisibleSection.Append(WebLayoutHelper.EndTableRow());
            // WebLayoutHelper returns markup strings, so the section is parsed into a separate
            // document first. ImportNode is then required before appending, because nodes cannot
            // be moved directly between documents.
            XmlDocument outerDoc = new XmlDocument();
            outerDoc.LoadXml(invisibleSection.ToString());
            XmlNode invisibleNode = grid.OwnerDocument.ImportNode(outerDoc.DocumentElement, true);
            grid.AppendChild(invisibleNode);
        }

        // Reads a freshly parsed web form rather than the node being transformed, so names are
        // matched against the layout's original markup. Yields the internal name of each variable
        // node that is found either in the abstract form or in any of its HTML forms.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
            foreach (LayoutDefinitionVariableNode var in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(var.VariableXpathSearchExpression) != null ||
                    htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(var.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return var.InternalName;
                }
            }
        }

        // Every content node transforms the abstract form first. Then each HTML form is passed
        // through every content node in turn. Each call receives the UI elements node, which
        // serves as the slot definition.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, uiElementsNode);
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(htmlForm, uiElementsNode);
                }
            }
        }

        // Finds the grid by the layout's own control name, then renames it immediately to
        // gridControlName. It then rewrites the grid's custom-properties XML, sets the row count,
        // and either maps or removes the Selected variable.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
            }
            gridNode.Attributes["controlName"].Value = gridControlName;

            // A null collection leaves the grid's existing collection setting unchanged.
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            // The custom properties are stored as serialized XML inside an attribute value. They
            // are therefore parsed, edited and written back as a string.
            XmlDocument customPropDoc = new XmlDocument();
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProp = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach(KeyValuePair<string,string> kvp in variableNameMap)
                {
                    // Each variable rename is applied twice. The first pass catches a raw
                    // ampersand; the second catches the escaped form. For example, &Selected_X
                    // becomes &Sel_Y, and &amp;Selected_X becomes &amp;Sel_Y.
                    customProp = customProp.Replace(kvp.Key, kvp.Value);

                    //To handle when the string is in xml with &amp;
                    customProp = customProp.Replace(kvp.Key.Replace("&", "&amp;"), kvp.Value.Replace("&", "&amp;"));
                }
                // Parsing happens after the renames, so the variable renames work directly on the
                // text. For example, columnsMedium = 3 makes the Value of the Property named
                // multi_columns_md "3", adding that Property if it does not exist yet.
                XmlDocument tempDoc = new XmlDocument();
                tempDoc.LoadXml(customProp);
                SetCustomProperty(tempDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(tempDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(tempDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(tempDoc, "multi_columns_lg", columnsLarge.ToString());

                // Copying through InnerXml gives customPropDoc its own nodes for the SetProperty
                // calls that follow.
                customPropDoc.InnerXml = tempDoc.OuterXml;
            }
            else
            {
                // A grid without custom properties starts from an empty Properties root. This is
                // the root element that SetProperty appends new entries under.
                customPropDoc.InnerXml = "<Properties></Properties>";
            }

            // An empty or null orders string leaves any existing ControlOrder untouched.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(customPropDoc, "ControlOrder", orders);
            }
            // ControlWhere is written whether conditions is empty or not, replacing whatever value
            // the layout carried.
            SetProperty(customPropDoc, "ControlWhere", conditions);

            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds a Property anywhere in the document whose Name text equals propName and overwrites
        // its Value text. This update assumes a Value child exists. Otherwise a new Property with
        // Name and Value children is appended to the first Properties element found.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            XmlNode nameNode;
            XmlNode valueNode;
            XmlNode propertyNode;
            if (propNode != null)
            {
                valueNode = propNode.ParentNode.SelectSingleNode("./Value");
                valueNode.InnerText = value;
            }
            else
            {
                propertyNode = customPropDoc.CreateElement("Property");
                nameNode = customPropDoc.CreateElement("Name");
                valueNode = customPropDoc.CreateElement("Value");
                nameNode.InnerText = propName;
                valueNode.InnerText = value;
                propertyNode.AppendChild(nameNode);
                propertyNode.AppendChild(valueNode);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
            }
        }

        // With row selection enabled, every Selected reference in the grid and in the HTML forms
        // is pointed at the generated variable. The value taken from variableNameMap already
        // includes the "&" prefix, as AddControlTransformationsForGrids stores it. If no reference
        // exists anywhere, an exception is thrown, because selection cannot work without the
        // checkbox. Without row selection, all references are removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key "&" plus the Selected name exists only if
                // AddControlTransformationsForGrids ran for content that implements a grid.
                string multirowSelectVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool found = false;
                foreach (XmlNode selectedVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVariable.Attributes["attribute"].Value = multirowSelectVariableName;
                    found = true;
                }

                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVariable in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVariable.Attributes["AttID"].Value = multirowSelectVariableName;
                        found = true;
                    }
                }
                if (!found)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode selectedVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVariable.ParentNode.RemoveChild(selectedVariable);
                }

                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVariable in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVariable.ParentNode.RemoveChild(selectedVariable);
                    }
                }
            }
        }

        // The detail path uses the same map building and renaming as the grid path. It skips the
        // grid-specific steps, the removal of unused slots and the invisible section. The web form
        // node acts as the processor that receives the HTML forms.
        public string GetDetailAbstractWebForm(Dictionary<String, String> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
        {
            XmlNode detailWebForm = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, detailWebForm, methodNameMap);
            return detailWebForm.OuterXml;
        }

        // Unlike ApplyGridTransformations, this path never looks up the grid's key in the control
        // map. It therefore also works for content that has no grid.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            Dictionary<string, string> controlTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlTransformationMap = new Dictionary<string, string>();

            Dictionary<string, string> auxvariableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlTransformationMap, variableTransformationMap, variableAsControlTransformationMap, auxvariableNameMap);

            var htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxvariableNameMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            AddNamespaceToControlNamesAndEvents(node, controlTransformationMap, layoutEventsMap, htmlFormNodes);

            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // The keys and values carry the "&" prefix, matching how variables are written in
        // data@attribute and gxAttribute@AttID. For example, an auxiliary variable &Counter
        // becomes "&" followed by the name the content generates for Counter.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var auxVar in auxiliarVariablesMap)
            {
                foreach (XmlNode attNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", auxVar.Key)))
                {
                    attNode.Attributes["attribute"].Value = auxVar.Value;
                }
            }

            foreach (XmlNode htmlNode in htmlFormNodes.Values)
            {
                foreach (var auxiliarVariable in auxiliarVariablesMap)
                {
                    foreach (XmlNode attNode in htmlNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", auxiliarVariable.Key)))
                    {
                        attNode.Attributes["AttID"].Value = auxiliarVariable.Value;
                    }
                }
            }
        }

        // Renames in the abstract form come first: controlName attributes are renamed and
        // onClickEvent references are remapped. Then, for each HTML form, the eventGX and Event
        // attributes are remapped, followed by the ControlName and id attributes. Each attribute
        // value is matched exactly against a map key.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap,
            Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var controlMap in controlNameMap)
            {
                foreach (XmlNode nodeToReplace in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", controlMap.Key)))
                {
                    WebLayoutHelper.SetProperty(nodeToReplace, "controlName", controlMap.Value);
                }
            }

            foreach (var eventMap in layoutEventsMap)
            {
                foreach (XmlNode nodeToReplace in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventMap.Key)))
                {
                    WebLayoutHelper.SetProperty(nodeToReplace, "onClickEvent", eventMap.Value);
                }
            }

            foreach (XmlNode htmlNode in htmlFormNodes.Values)
            {
                foreach (var eventMap in layoutEventsMap)
                {
                    foreach (XmlNode nodeToReplace in htmlNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", eventMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(nodeToReplace, "eventGX", eventMap.Value);
                    }
                    foreach (XmlNode nodeToReplace in htmlNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", eventMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(nodeToReplace, "Event", eventMap.Value);
                    }
                }

                foreach (var controlMap in controlNameMap)
                {
                    foreach (XmlNode nodeToReplace in htmlNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", controlMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(nodeToReplace, "ControlName", controlMap.Value);
                    }
                }

                foreach (var controlMap in controlNameMap)
                {
                    foreach (XmlNode nodeToReplace in htmlNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", controlMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(nodeToReplace, "id", controlMap.Value);
                    }
                }
            }
        }

        // Each referenced HTML form is registered with the processor, which returns a new form id.
        // The html reference in the user region is then repointed to that id. The lookup uses the
        // original formId, which is why each reference is rewritten only once per dictionary key.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var htmlFormNode in htmlFormNodes)
            {
                XmlNode htmlFormReference = node.SelectSingleNode(".//html[@formId=\"" + htmlFormNode.Key + "\"]");
                int newFormId = processor.AddHTMLFormSection(htmlFormNode.Value.InnerXml);
                htmlFormReference.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Maps each formId referenced by an html element under node to the matching Form element
        // in the owning document. If two references share a formId, Dictionary.Add throws
        // ArgumentException.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> list = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlFormNode in node.SelectNodes(".//html"))
            {
                list.Add(htmlFormNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlFormNode.Attributes["formId"].Value + "\"]"));
            }
            return list;
        }

        // Rewrites event source written against the layout's names into the generated panel's
        // names. Control names are replaced first, then variable property references such as
        // &Var.Visible, then plain &Var references, then the quoted subroutine names after Do.
        // Property references are handled before plain variables, so that &Var.Visible is mapped
        // through the control-style map before &Var alone is renamed.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlTransformationMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlTransformationMap, variableTransformationMap, variableAsControlTransformationMap);

            Dictionary<string, string> methodTransformationMap = content.GetMethodNameTransformationMap(this);

            // Captures a word between two non-word characters. ControlMatchEvaluator decides the
            // replacement from controlTransformationMap.
            String mappedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlTransformationMap).Evaluator);

            //map the extended properties of the variables like &Variable.att
            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", this.webControlProperties) + @")\W?", new ControlMatchEvaluator(variableAsControlTransformationMap).Evaluator, RegexOptions.IgnoreCase);

            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableTransformationMap).Evaluator);

            // Matches calls such as Do 'SaveGridState(X)'. The captured name includes its quotes,
            // and the method map from the content is keyed on that form.
            mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodTransformationMap).Evaluator);

            //remove unneeded events
            mappedSource = RemoveUnneededSlots(mappedSource, content);
            return mappedSource;
        }

        // Conditional slots are removed only for grid content. Any other source is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            else
            {
                return eventSource;
            }
        }

        // For example, grid content without row selection and without actions loses both the
        // GridHasRowSelection slot and the GridHasGridAssociatedActions slot. Grid content that
        // has both keeps the source as it is.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string result = eventSource;
            if (!content.HasRowSelection())
            {
                result = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", result);
            }
            if (!content.HasActions())
            {
                result = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result);
            }
            return result;
        }

        // Convenience overload for callers that do not need the auxiliary map on its own. The
        // auxiliary renames are still merged into variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Entries are added in precedence order: the user region first, then the grid and its
        // Selected variable, then the mappings declared by each content node, then the auxiliary
        // variables. Finally, any control in the abstract or HTML forms that is still unmapped
        // receives a generated name. The later steps check ContainsKey first, so they never
        // override an earlier mapping. The auxiliary entries are merged with Add, which throws if
        // a content node already mapped the same variable.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap,
            Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            // Dictionary.Add requires an empty map here. A second call with the same dictionary
            // throws on this duplicate key.
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (var auxvar in auxiliarVariablesMap)
            {
                variableNameMap.Add(auxvar.Key, auxvar.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only grid content adds the grid rename and the Selected variable rename. Both the key
        // and the value of the variable entry carry the "&" prefix.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Each content node adds its own entries to all three maps, judged against the UI elements
        // node's slot definitions.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
            Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode child in content.GetContentNodes())
            {
                child.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // The indexer assignment means a repeated name simply overwrites the earlier entry instead
        // of throwing.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable var in GetAuxiliarVariables())
            {
                variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
            }
        }

        // Every element in the layout's region that has a non-empty controlName and no mapping yet
        // gets the name the content generates for it.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode nodeWithControlName in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(nodeWithControlName.Attributes["controlName"].Value))
                {
                    controlNameMap[nodeWithControlName.Attributes["controlName"].Value] =
                        content.GetGeneratedPanelControlNameFromLayoutName(nodeWithControlName.Attributes["controlName"].Value);
                }
            }
        }

        // ControlName attributes are mapped through the content's name generator. An id attribute
        // gets the parent node's internal name as a prefix. For example, a parent "Orders" with id
        // "Btn1" gives "Orders_Btn1". The ContainsKey checks make the repeated passes for each
        // html reference add nothing new.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlFormNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode nodeWithControlName in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(nodeWithControlName.Attributes["ControlName"].Value))
                    {
                        controlNameMap[nodeWithControlName.Attributes["ControlName"].Value] =
                            content.GetGeneratedPanelControlNameFromLayoutName(nodeWithControlName.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode nodeWithControlName in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(nodeWithControlName.Attributes["id"].Value))
                    {
                        controlNameMap[nodeWithControlName.Attributes["id"].Value] = this.Parent.InternalName + "_" + nodeWithControlName.Attributes["id"].Value;
                    }
                }
            }
        }

        // Returns the CSS classes on the first grid table of the region, splitting on single
        // spaces and dropping empty entries. For example, "row  card" yields "row" and "card". It
        // returns an empty sequence when there is no table or no class attribute.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode table = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (table != null && table.Attributes != null && table.Attributes["class"] != null)
            {
                string classes = table.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classes))
                {
                    return classes.Split(' ').Select<string, string>(c => c.Trim()).Where<string>(c => !string.IsNullOrEmpty(c));
                }
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        // Returns the generated-panel control name of the grid's root table. It returns null when
        // that table has no controlName. The full set of maps is built even in that case.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string nodeControlName = null;
            Dictionary<string, string> transformationMap = null, variableTransformationMap = null, varAsControlNameMap = null;

            XmlNode dynamicLayoutNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (dynamicLayoutNode != null)
            {
                XmlAttribute controlNameAttribute = dynamicLayoutNode.Attributes["controlName"];
                if (controlNameAttribute != null)
                {
                    nodeControlName = controlNameAttribute.Value;
                }
            }

            transformationMap = new Dictionary<string, string>();
            variableTransformationMap = new Dictionary<string, string>();
            varAsControlNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, transformationMap, variableTransformationMap, varAsControlNameMap);
            if (nodeControlName == null)
            {
                return null;
            }
            // Any non-empty controlName in the region is mapped by
            // AddControlTransformationsForAbstractForms, so the lookup resolves for every table
            // with a non-empty name.
            return transformationMap[nodeControlName];
        }

        // Auxiliary variables are the KB object's variables that are neither standard nor among
        // the names the layout generated last time. The LINQ query is lazy and reads the Variables
        // part when it is enumerated.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            List<string> layoutGeneratedVariables = base.LastGeneratedVariables();
            return from Variable var in ((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<VariablesPart>().Variables where !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard select var; ;
        }

        // Each call parses the WebForm part anew. The returned node belongs to a new document, so
        // edits to it never reach the part. It returns null when the content has no user region.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return (XmlNode)document.SelectSingleNode(UserRegionXpathSearchExpression);
        }


        // Updates the Value of the Property whose Name text equals propName. If there is no such
        // Property, a new one is appended to the root Properties element, which must be the
        // document element. propName is placed inside single quotes in the XPath.
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            XmlNode prop = doc.SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            XmlNode nameProp;
            XmlNode valueProp;
            XmlNode propNode;
            if (prop != null)
            {
                // replace the current value of the property
                prop.InnerText = propValue;
                return;
            }
            else
            {
                propNode = doc.CreateNode(XmlNodeType.Element, "Property", null);
                nameProp = doc.CreateNode(XmlNodeType.Element, "Name", null);
                valueProp = doc.CreateNode(XmlNodeType.Element, "Value", null);
                nameProp.InnerText = propName;
                valueProp.InnerText = propValue;
                propNode.AppendChild(nameProp);
                propNode.AppendChild(valueProp);

                doc.SelectSingleNode("/Properties").AppendChild(propNode);
            }
        }

        // Creates the attribute when it is missing, so the value is set whether or not the node
        // already had it.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }

    }
}
