using System;
using System.ComponentModel;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The class attributes declare the controls, the Selected variable and the events and
    // subroutines that the designer exposes for this layout node. Several generated names carry an
    // {InternalName} placeholder. The node implements the web form, variable and method generator
    // interfaces that the members below fulfil.
    [ControlDef("UserRegion", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "UserRegion", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
    [ControlDef("Grid", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "GridTable", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.GeneratedInPanel, "Selected_{InternalName}", true)]
    [ControlDef("MainTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.GeneratedInPanel, "MainTable_{InternalName}", false)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(global::LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible=false)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "Load", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "Refresh", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "Start", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'LoadGridState({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'SaveGridState({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'U_Search({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedInPanel, "'ProcessSelection({InternalName})'", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Shows Title when it is set. A null or empty Title falls back to the base caption.
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
            }
        }

        // The value is kept in the node's property bag under the same name. IsVisibleProperty
        // hides it from the property grid, and GetDefaultValue resolves its default from the
        // model.
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.GenerateWithGeneXusBootstraps)]
        [NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get
            {
                return base.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
            }
            set
            {
                SetPropertyValue("WebFormGenerator", value);
            }
        }

        // Base resolvers get the first chance. Only WebFormGenerator is resolved here, and any
        // other name the base does not handle throws. A new property with a computed default
        // therefore needs its own branch here.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            if (propertyName == "WebFormGenerator")
            {
                // Example: a responsive model yields GenerateWithGeneXusBootstraps, and a
                // non-responsive one yields GenerateWithGeneXusGeneratorInterface.
                bool isResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                value = isResponsive ? WebFormGenerators_Enum.GenerateWithGeneXusBootstraps : WebFormGenerators_Enum.GenerateWithGeneXusGeneratorInterface;
                return true;

            }

            // The message carries the unresolved property name and this node's path.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // Always hides WebFormGenerator and shows every other property.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
                return false;
            return true;
        }

        // The && short-circuits. The location check runs only when components are present, so a
        // layout without components is reported once, without a location message.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool bIsValid = true;
            bIsValid = bIsValid && ValidateComponentsPresence(output);
            bIsValid = bIsValid && ValidateObjectLocation(output);

            return bIsValid;
        }

        // Walks up the parent chain from the designer's object, comparing keys with the
        // DesignerLayouts folder. When the model has no such folder, the check is skipped. An
        // object outside the folder gets an error message, but the method still returns true, so
        // the validity result rests on the components check alone.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject newParent = FormDesignerPart.KBObject;
            Folder designerLayoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (designerLayoutsFolder == null)
                return true;

            // Stops at the folder, or at null once the chain passes the topmost parent.
            while (newParent != null && newParent.Key != designerLayoutsFolder.Key)
                newParent = newParent.Parent;

            if (newParent == null)
                output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return true;
        }

        // A missing UI elements node, or one with zero children, produces a warning and makes
        // validation fail.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElementsNode == null || uiElementsNode.Children.Count <= 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        // Builds a GxMultiForm whose detail Form (id 1) holds MainTable. MainTable's first row
        // carries the user region and its second row the unused-items table. Copies of the HTML
        // Form elements that the user region references follow the detail Form. contentNode links
        // these steps; it is null when the stored web form has no user region, and then no extra
        // forms are copied.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            // MainTable uses the default responsive sizes and is named from the MainTable control
            // id.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(default(ResponsiveSizes), GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Receives the stored user-region node. Its owner document also holds the Form
            // elements that the later steps look up by id.
            XmlNode contentNode;
            AppendDynamicLayoutContent(sb, webFormPart, out contentNode);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, contentNode);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            // Appended after the closing detail Form, so the copied Form elements become its
            // siblings inside GxMultiForm.
            AppendLayoutsUsedInUserRegion(sb, contentNode);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // For each html element inside the user region, copies the whole Form element from the
        // same document whose id equals that element's formId. A null node appends nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
                return;

            foreach (XmlNode formNode in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode(string.Concat(@"//Form[@id=", formNode.Attributes["formId"].Value, @"]")).OuterXml);
            }
        }

        // Writes a one-row table named after UnusedItemsSection. A grid layout first gets the
        // Selected variable, with no label, when the variable is placed neither in the user region
        // nor in any referenced HTML form, so the grid output keeps a binding for it. Each UI
        // element child that implements IDynamicLayoutDefinitionNode then appends its own unused
        // controls. Each child receives the same container and HTML forms so it can check what is
        // already placed.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            List<XmlNode> HTMLFormNodes;
            Dictionary<string, object> dynLayoutAttributes;

            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            HTMLFormNodes = GetHtmlForms(contentContainer);

            // Three conditions must all hold: the layout is a grid, Selected is absent from the
            // abstract user region (or there is no region), and Selected is absent from every HTML
            // form.
            if (LayoutType == DynamicLayoutTypeEnum.Grid
                && (contentContainer == null || contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null)
                && !HTMLFormNodes.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                dynLayoutAttributes = new Dictionary<string, object>();
                dynLayoutAttributes.Add("labelPosition", "None");

                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, dynLayoutAttributes));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Dereferenced without a null check, so the layout must have a UI elements child at
            // this point.
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var content in uiElementsNode.Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                ((IDynamicLayoutDefinitionNode)content).
                    AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, HTMLFormNodes);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns one entry per html element under the container, in document order. Each entry is
        // the Form element with id equal to its formId, searched anywhere in the owner document. A
        // null container gives an empty list.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> HTMLFormNodes = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
                {
                    HTMLFormNodes.Add(contentContainer.OwnerDocument.SelectSingleNode(string.Concat(@"//Form[@id=""", htmlNode.Attributes["formId"].Value, @"""]")));
                }
            }
            return HTMLFormNodes;
        }

        // XPath for data elements bound to the Selected variable. The stored attribute value
        // starts with an ampersand, so for a variable named V it matches @attribute="&V".
        public string SelectedVariableXpathSearchExpression
        {
            get { return string.Concat(@".//data[@attribute=""&", GetVariableNameFromId("Selected"), @"""]"); }
        }

        // The same variable inside HTML forms, where a binding is a gxAttribute element that
        // carries the name in AttID.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get { return string.Concat(@".//gxAttribute[@AttID=""&", GetVariableNameFromId("Selected"), @"""]"); }
        }

        // Finds the user-region table by its controlName. AppendDynamicLayoutContent and
        // GetDynamicLayoutWebFormRoot both locate the region with it.
        public string UserRegionXpathSearchExpression
        {
            get { return string.Concat(@".//table[@controlName=""", GetControlNameFromId("UserRegion"), @"""]"); }
        }

        // A relative search for the grid control, evaluated under the user region or under the
        // whole form.
        public string GridXpathSearchExpression
        {
            get { return string.Concat(@".//grid[@controlName=""", GetControlNameFromId("Grid"), @"""]"); }
        }

        // Parses the stored web form afresh on each call. When the user-region table exists, its
        // XML is copied unchanged. When it is missing, an empty user-region table is written, and
        // for a grid layout that table contains a grid holding an empty GridTable. Either way, the
        // output contains the controls that the grid transformations later search for.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);

            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                // A grid layout whose stored region has lost its grid control throws
                // GridNotFoundInLayout instead of emitting a layout without a grid.
                if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                // The copy keeps the region's html references. AppendLayoutsUsedInUserRegion later
                // appends the Form elements they point to.
                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(default(ResponsiveSizes), GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                if (LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(default(ResponsiveSizes), GetControlNameFromId("GridTable"), null));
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

        // Returns an empty string; the layout is carried by the abstract form that
        // GetAbstractWebForm builds.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        // A grid layout contributes one boolean variable with the id Selected. Other layout types
        // contribute none.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable var = new Variable(varPart);
                var.Type = eDBType.BOOLEAN;
                yield return new FormVariable(var, "Selected");
            }
            yield break;
        }

        // Supplies the initial bodies for declared methods. Start and Refresh always get a comment
        // line formatted with the method type, while Load gets it only for grid layouts. The
        // listed grid subroutines get a one-line stub for grid layouts and null otherwise. Any
        // other id goes to the base.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Start":
                case "Refresh":
                    // Example: Start is declared as MethodType_Enum.Event, so the text reads "Code
                    // in this Event will be included…".
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    return null;
                case "LoadGridState":
                case "SaveGridState":
                case "SaveGridSettings":
                case "SubGridSearch":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "UpdatePagingControls":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    return null;
            }
            return base.GetMethod(method);
        }

        // Parses the object's Events part into code fragments and collects the events the base
        // recognises as generated. Returns the source of the event whose InternalId equals
        // eventId, or null when none matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            BaseCollection<CodeFragment> collection = CodeFragment.GetParsedEventLines(((KBPartCollection<KBObject, KBObjectPart>)FormDesignerPart.KBObject.Parts).Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> generatedEvents = GetEventsPartGeneratedEvents(collection);
            {
                MethodDefAttribute eventMethod = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
                return eventMethod == null ? null : generatedEvents[eventMethod].Source;
            }
        }

        // No method gets a parameter list from this node.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-written parameters are never kept for any method.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Lists the InternalName of each UI element child, in child order, as the fields that can
        // be customized.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> fields = new List<string>();
            {
                foreach (BaseDesignerNode child in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
                {
                    fields.Add(child.InternalName);
                }
            }
            return fields;
        }

        // Returns the first event child whose MethodName matches exactly, or null. The events node
        // itself must exist.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children
                .FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Unlike the single lookup, a missing events node yields an empty sequence. The result is
        // filtered lazily.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        // Works on a fresh parse of the stored user region, so repeated calls never see each
        // other's edits. Only the region's XML is returned; the HTML form content has already been
        // passed to processor during the transformation.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(webFormRoot, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return webFormRoot.OuterXml;
        }

        // Order matters. The name maps are computed first, while all names are still layout names.
        // Grid rewriting renames the grid and binds or drops the Selected variable. Removal then
        // runs while searches can still use layout names, and namespacing follows. UpdateHtmlForms
        // must come after every edit because it reads the final HTML content and rewrites formIds.
        // AddInvisibleAttributes reads its own new parse of the stored form.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
            // controlNameMap must hold the grid's layout name. AddControlTransformationsForGrids
            // adds it for grid content, and otherwise only the abstract-form scan can add it.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }

        // Removes the markup of attribute groups and actions that the layout defines but this
        // content instance does not fill, meaning those whose InternalName matches no content
        // node's LayoutSlotName. Removal covers both the user region and every HTML form. Nodes
        // are gathered first and detached afterwards, so the document stays unchanged while the
        // XPath results are being walked.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();

            foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
                .Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attsNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(attsNode);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode attsNode in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(attsNode);
                    }
                }
            }

            foreach (LayoutDefinitionActionNode action in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
                .Where(action => content.GetContentNodes().All(cn => cn.LayoutSlotName != action.InternalName)))
            {
                foreach (XmlNode actionNode in node.SelectNodes(action.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(actionNode);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode actionNode in htmlForm.SelectNodes(action.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(actionNode);
                    }
                }
            }

            // Each collected node is detached from its own parent, wherever in the document it
            // sits.
            foreach (XmlNode nodeToRemove in nodesToRemove)
            {
                nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
            }
        }

        // Appends one row to the grid's table that holds an invisible section. The section
        // contains the attributes and variables that the content reports as invisible, given the
        // variable slots placed in the stored form. Nothing is added when both lists are empty or
        // when the node has no grid table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

            if (Jalnora.Common.Collections.Enumerable.IsEmpty<string>(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty<string>(invisibleVariables))
                return;

            XmlNode gridTable = node.SelectSingleNode(".//grid/table");
            if (gridTable == null)
                return;

            // The row is built as text first, then parsed so it can be inserted as nodes.
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (string attribute in invisibleAttributes)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(attribute));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            foreach (string variable in invisibleVariables)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(variable));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // ImportNode with deep set to true copies the parsed row into the grid's own document.
            // Appending a node owned by another document would throw.
            XmlDocument rowDoc = new XmlDocument();
            rowDoc.LoadXml(sb.ToString());
            gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(rowDoc.DocumentElement, true));
        }

        // Lazily yields the InternalName of each variable node placed in the stored user region or
        // in any of its HTML forms. It parses the stored form itself rather than reading the node
        // being transformed.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
            foreach (LayoutDefinitionVariableNode variableNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variableNode.InternalName;
                }
            }
        }

        // Each content node transforms the abstract region first, and then each HTML form in turn.
        // Every call receives the UI elements node so the content node can find its layout
        // definition.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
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

        // Throws if the grid is missing. In the custom properties, layout variable names are
        // replaced in both their raw form and their &amp;-escaped form, because the properties are
        // stored as escaped XML text inside an attribute. The four multi_columns values are always
        // overwritten. ControlOrder is set only when orders is non-empty, while ControlWhere is
        // always set, even to null or empty.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));

            gridNode.Attributes["controlName"].Value = gridControlName;
            // A null collection leaves the grid's collection property as stored.
            if (gridSDTCollection != null)
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

            XmlDocument customPropertiesDoc = new XmlDocument();
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Example: the entry "&Name" → "&CustName" rewrites both "&Name" and "&amp;Name"
                // in the stored text.
                foreach (KeyValuePair<string, string> variableName in variableNameMap)
                {
                    customProperties = customProperties.Replace(variableName.Key, variableName.Value);
                    customProperties = customProperties.Replace(variableName.Key.Replace("&", "&amp;"), variableName.Value.Replace("&", "&amp;"));
                }
                XmlDocument customPropDoc = new XmlDocument();
                customPropDoc.LoadXml(customProperties);
                SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());
                // The edited document becomes customPropertiesDoc, which the ControlOrder and
                // ControlWhere writes below then update.
                customPropertiesDoc.InnerXml = customPropDoc.OuterXml;
            }
            else
            {
                // Without stored custom properties, the multi_columns values are not written; the
                // new document starts with an empty Properties root.
                customPropertiesDoc.InnerXml = "<Properties></Properties>";
            }

            if (!string.IsNullOrEmpty(orders))
                SetProperty(customPropertiesDoc, "ControlOrder", orders);
            SetProperty(customPropertiesDoc, "ControlWhere", conditions);
            // The properties document is serialized back into the attribute as text. rows receives
            // maxRows in decimal, so 25 becomes "25".
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesDoc.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds a Property whose Name text equals propName and overwrites its Value, which a
        // matched Property must have. When there is no match, appends a new Property with Name and
        // Value under the first Properties element. Example: multi_columns_md set to "3" either
        // updates the existing entry or adds one.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode nameNode = customPropDoc.SelectSingleNode(string.Concat("//Property/Name[text()='", propName, "']"));
            if (nameNode != null)
            {
                nameNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }

            XmlNode propertyNode = customPropDoc.CreateElement("Property");
            XmlNode newNameNode = customPropDoc.CreateElement("Name");
            XmlNode valueNode = customPropDoc.CreateElement("Value");
            newNameNode.InnerText = propName;
            valueNode.InnerText = value;
            propertyNode.AppendChild(newNameNode);
            propertyNode.AppendChild(valueNode);
            customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
        }

        // With row selection on, each binding of the Selected variable, in the region and in HTML
        // forms, is renamed to the generated variable; finding no binding at all throws. With row
        // selection off, every such binding is removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key is "&" plus the Selected variable name.
                // AddControlTransformationsForGrids adds it only for grid content, and the indexer
                // throws when it is absent.
                string selectedVariableName = variableNameMap[string.Concat("&", GetVariableNameFromId("Selected"))];
                bool found = false;
                foreach (XmlNode selectedNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedNode.Attributes["attribute"].Value = selectedVariableName;
                    found = true;
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedNode.Attributes["AttID"].Value = selectedVariableName;
                        found = true;
                    }
                }
                // found covers both the abstract region and the HTML forms, so one binding
                // anywhere is enough.
                if (!found)
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
            }
            else
            {
                foreach (XmlNode selectedNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedNode.ParentNode.RemoveChild(selectedNode);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedNode.ParentNode.RemoveChild(selectedNode);
                    }
                }
            }
        }

        // webFormNode also acts as the processor that receives the HTML form sections. Like the
        // grid path, this works on a fresh parse of the stored region.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, webFormRoot, methodNameMap);
            return webFormRoot.OuterXml;
        }

        // Follows the same sequence as ApplyGridTransformations, without the grid, removal and
        // invisible-attribute steps. The HTML form dictionary is built before any edit, and
        // UpdateHtmlForms stays last because it reads the final HTML content.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Keys and values carry the leading ampersand. Example: "&Total" in data/@attribute and in
        // gxAttribute/@AttID becomes "&" plus the generated name the content gives it.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> auxiliarVariable in auxiliarVariablesMap)
            {
                foreach (XmlNode dataNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", auxiliarVariable.Key)))
                {
                    dataNode.Attributes["attribute"].Value = auxiliarVariable.Value;
                }
            }
            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> auxiliarVariable in auxiliarVariablesMap)
                {
                    foreach (XmlNode attributeNode in htmlForm.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", auxiliarVariable.Key)))
                    {
                        attributeNode.Attributes["AttID"].Value = auxiliarVariable.Value;
                    }
                }
            }
        }

        // Renames layout control names to generated ones: controlName in the abstract form, and
        // ControlName and id in HTML forms. Also renames layout event names to mapped ones:
        // onClickEvent in the abstract form, and eventGX and Event in HTML forms. Every XPath
        // starts with "//", so each search covers the whole owner document. Each map entry is
        // applied in turn, matching exact attribute values only.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> controlName in controlNameMap)
            {
                foreach (XmlNode controlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", controlName.Key)))
                {
                    WebLayoutHelper.SetProperty(controlNode, "controlName", controlName.Value);
                }
            }
            foreach (KeyValuePair<string, string> layoutEvent in layoutEventsMap)
            {
                foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", layoutEvent.Key)))
                {
                    WebLayoutHelper.SetProperty(eventNode, "onClickEvent", layoutEvent.Value);
                }
            }
            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> layoutEvent in layoutEventsMap)
                {
                    foreach (XmlNode eventNode in htmlForm.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", layoutEvent.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "eventGX", layoutEvent.Value);
                    }
                    foreach (XmlNode eventNode in htmlForm.SelectNodes(string.Format("//*[@Event=\"{0}\"]", layoutEvent.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "Event", layoutEvent.Value);
                    }
                }
                foreach (KeyValuePair<string, string> controlName in controlNameMap)
                {
                    foreach (XmlNode controlNode in htmlForm.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", controlName.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "ControlName", controlName.Value);
                    }
                }
                foreach (KeyValuePair<string, string> controlName in controlNameMap)
                {
                    foreach (XmlNode controlNode in htmlForm.SelectNodes(string.Format("//*[@id=\"{0}\"]", controlName.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "id", controlName.Value);
                    }
                }
            }
        }

        // For each form id, passes the HTML form's inner XML to processor, which returns the id of
        // the newly added section, and points the html element at that id. Example: formId "5"
        // whose section is added as 12 ends up as formId="12". Each html element is looked up by
        // its old id, so this runs once, after all edits.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> htmlForm in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode(string.Concat(".//html[@formId=\"", htmlForm.Key, "\"]"));
                int newFormId = processor.AddHTMLFormSection(htmlForm.Value.InnerXml);
                htmlNode.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Keys are formId strings, and Dictionary.Add throws when two html elements share a
        // formId. Values are the matching Form elements found anywhere in the owner document, or
        // null when absent.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode(string.Concat("//Form[@id=\"", htmlNode.Attributes["formId"].Value, "\"]")));
            }
            return htmlFormNodes;
        }

        // Rewrites layout event source for one content instance in four regex passes, each handing
        // matches to a ControlMatchEvaluator over one map. The first pass checks words between
        // non-word characters against control names, and the second checks "&var" followed by one
        // of the webControlProperties names against variables used as controls. The third checks
        // any remaining "&var" against variable names, and the last checks Do calls with a quoted
        // subroutine name against method names. Grid-only conditional slots are stripped at the
        // end.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            // The method name map comes from the content, which receives this node so it can
            // resolve the layout's methods.
            Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

            string source = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
            // Runs before the plain variable pass, so a variable followed by a control property
            // goes through the variable-as-control map first. IgnoreCase lets property names match
            // in any letter case.
            source = Regex.Replace(source, string.Concat("(&[a-zA-Z][a-zA-Z_0-9]*).(", string.Join("|", webControlProperties), ")\\W?"), new MatchEvaluator(new ControlMatchEvaluator(varAsControlNameMap).Evaluator), RegexOptions.IgnoreCase);
            source = Regex.Replace(source, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
            source = Regex.Replace(source, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodNameMap).Evaluator));
            source = RemoveUnneededSlots(source, content);
            return source;
        }

        // Only grid content has conditional slots removed; any other content is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            return eventSource;
        }

        // GridHasRowSelection is removed when the content has no row selection, and
        // GridHasGridAssociatedActions when it has no actions. One call can remove both.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string source = eventSource;
            if (!content.HasRowSelection())
                source = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", source);
            if (!content.HasActions())
                source = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", source);
            return source;
        }

        // Convenience overload that discards the separate auxiliary map. The auxiliary variables
        // still end up in variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // The maps must start empty, because UserRegion and Grid are added with Add and auxiliary
        // variables are copied with Add, so a key that already exists throws. The explicit
        // mappings go in first. The abstract-form and HTML-form scans then fill only names that
        // are not yet mapped, so the explicit mappings win.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (KeyValuePair<string, string> auxiliarVariable in auxiliarVariablesMap)
            {
                variableNameMap.Add(auxiliarVariable.Key, auxiliarVariable.Value);
            }
            // A separate fresh parse of the stored form, so the scans see layout names even while
            // a caller's copy is being edited.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // For grid content, maps the grid control to the content's grid name and "&Selected-name"
        // to "&" plus the content's multirow selection variable.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap[string.Concat("&", GetVariableNameFromId("Selected"))] = string.Concat("&", content.GetMultirowIsSelectedVariableName());
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Each auxiliary variable maps from "&Name" to "&" plus the generated panel name that the
        // content derives from Name.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable variable in GetAuxiliarVariables())
            {
                variableNameMap[string.Concat("&", variable.Name)] = string.Concat("&", content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name));
            }
        }

        // The XPath is absolute, so the scan covers the whole document holding the region, HTML
        // Form elements included. Empty controlName values are skipped.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                    controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
            }
        }

        // ControlName values get the content's generated names, while bare id values get the
        // parent node's InternalName as a prefix, e.g. id "btnOk" under a parent named "Orders"
        // becomes "Orders_btnOk". The searches are absolute and repeat once per html element;
        // ContainsKey keeps the first mapping, and a region with no html element adds nothing.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
                        controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
                }
                foreach (XmlNode idNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(idNode.Attributes["id"].Value))
                        controlNameMap[idNode.Attributes["id"].Value] = string.Concat(Parent.InternalName, "_", idNode.Attributes["id"].Value);
                }
            }
        }

        // Returns the class names of the first grid table in the stored form, split on spaces with
        // blanks dropped, e.g. "row  card" gives "row" and "card". Returns an empty sequence when
        // there is no table or no class.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode tableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (tableNode != null && tableNode.Attributes != null && tableNode.Attributes["class"] != null)
            {
                string classes = tableNode.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classes))
                    return classes.Split(new char[] { ' ' }).Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        // Maps the first grid table's layout controlName to its generated name through a fully
        // built control map. A missing table or controlName leaves the key null, and the
        // dictionary indexer then throws, as it also does for a name that is not mapped.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode tableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            string layoutControlName = null;
            if (tableNode != null && tableNode.Attributes["controlName"] != null)
                layoutControlName = tableNode.Attributes["controlName"].Value;

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[layoutControlName];
        }

        // Lazily selects the object's variables that are not standard and not among the names
        // LastGeneratedVariables returns.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            return ((KBPartCollection<KBObject, KBObjectPart>)FormDesignerPart.KBObject.Parts).Get<VariablesPart>().Variables
                .Where(variable => !layoutGeneratedVariables.Contains(variable.Name) && !variable.IsStandard);
        }

        // Parses the stored web form on every call, so each caller gets an independent copy whose
        // edits never reach the part. Returns null when no user-region table is present.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(((KBPartCollection<KBObject, KBObjectPart>)FormDesignerPart.KBObject.Parts).Get<WebFormPart>().EditableContent);
            return doc.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Same contract as SetCustomProperty, but new entries are appended under the document's
        // root element, which must be named Properties.
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            XmlNode valueNode = doc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (valueNode != null)
            {
                valueNode.InnerText = propValue;
                return;
            }

            XmlNode propertyNode = doc.CreateNode(XmlNodeType.Element, "Property", null);
            doc.SelectSingleNode("/Properties").AppendChild(propertyNode);
            XmlNode nameNode = doc.CreateNode(XmlNodeType.Element, "Name", null);
            nameNode.InnerText = propName;
            propertyNode.AppendChild(nameNode);
            XmlNode newValueNode = doc.CreateNode(XmlNodeType.Element, "Value", null);
            newValueNode.InnerText = propValue;
            propertyNode.AppendChild(newValueNode);
        }

        // Creates the attribute when it is missing and then sets it, so an existing value is
        // replaced.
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
