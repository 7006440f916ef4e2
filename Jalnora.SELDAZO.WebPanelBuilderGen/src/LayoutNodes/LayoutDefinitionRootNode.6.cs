/*
 * Represents a dynamic layout in the web panel designer: it checks the layout, emits the abstract
 * web form for the layout's own panel, and rewrites that form and its event code when the layout
 * is placed into a generated panel. GetAbstractWebForm wraps the stored user region in a main
 * table and adds an unused-items section and the HTML forms that the region references. The grid
 * and detail paths each reload the user region from the web form part into a new XmlDocument. They
 * build name maps from the ILayoutContent, rename controls, variables and events, and pass each
 * HTML form to an IHTMLFormProcessor. GetMappedSource applies the same maps to event source text
 * with regular expressions. Every transformation works on its own parsed copy, so the order of
 * steps inside one pass matters, but nothing carries over between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Architecture.Common;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Nodes.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The ids in these attributes ("Grid", "UserRegion", "MainTable", "Selected" and the method
	// ids) are the ones passed to GetControlNameFromId, GetVariableNameFromId and GetMethod in
	// this class, so renaming an id here means changing those calls too; several names embed
	// {InternalName}.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Grid", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]

	[ControlDef("MainTable", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicInSubForms, "MainTable_{InternalName}", false)]
    [ControlDef("GridTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "GridTable", true)]
    [ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "UserRegion", true)]
    [MethodDef("Refresh", MethodType_Enum.DataProvider, MethodVisibilityType_Enum.Private, "Refresh", true)]
    [MethodDef("Load", MethodType_Enum.DataProvider, MethodVisibilityType_Enum.Private, "Load", true)]
    [MethodDef("Start", MethodType_Enum.DataProvider, MethodVisibilityType_Enum.Private, "Start", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_Search({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'LoadGridState({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'SaveGridState({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ProcessSelection({InternalName})'", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Public, "Selected_{InternalName}", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        public override string InternalCaption
        {
            // An empty or null Title falls back to the base caption, so the node always shows some
            // caption.
            get { return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
        }

        // Hidden in the property grid by IsVisibleProperty; when the bag has no stored value,
        // GetDefaultValue decides between the two generators.
        [NodePropertyDefinition]
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.GeneXus)]
        [BaseDesignerNodeVisibleResolver("")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // The base resolver gets the first chance; only what it doesn't resolve reaches the
            // checks below.
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            if (propertyName == "WebFormGenerator")
            {
                // Responsive models default to the GeneXus generator and all other models to
                // Artech.
                bool isResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                value = isResponsive ? WebFormGenerators_Enum.GeneXus : WebFormGenerators_Enum.Artech;

                return true;
            }

            // Any property without a resolver here or in the base throws, so a new property that
            // needs a computed default must be added to this method.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Only WebFormGenerator is hidden; every other property stays visible.
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }
            return true;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // The && short-circuits: the folder check runs only when components are present, and
            // it never fails validation by itself.
            return ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        private bool ValidateObjectLocation(OutputMessages output)
        {
            // The walk starts at the layout object itself and moves up through Parent until it
            // reaches one of the two layout folders or runs out of parents.
            KBObject currentFolder = FormDesignerPart.KBObject;
            Folder dynamicLayoutsFolder = Folder.Get(FormDesignerPart.KBObject.Model, new QualifiedName("DesignerLayouts"));
            Folder designerLayouts = Folder.Get(FormDesignerPart.KBObject.Model, new QualifiedName("LanviRa.DesignSystems.Common.DesignerLayouts"));
            // When neither folder exists in the model there is nothing to compare against, so
            // location isn't checked.
            if (dynamicLayoutsFolder == null && designerLayouts == null)
            {
                return true;
            }
            // Example: an object in DesignerLayouts/Sub climbs object, Sub, DesignerLayouts,
            // matches on the last step and breaks with a non-null currentFolder, so no warning is
            // added.
            while (currentFolder != null)
            {
                if (currentFolder.Key == (dynamicLayoutsFolder != null ? dynamicLayoutsFolder.Key : null))
                {
                    break;
                }
                if (currentFolder.Key == (designerLayouts != null ? designerLayouts.Key : null))
                {
                    break;
                }
                currentFolder = currentFolder.Parent;
            }
            // Reaching the top without a match only adds a warning; the method still returns true,
            // so the layout remains valid.
            if (currentFolder == null)
            {
                output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
            }
            return true;
        }

        private bool ValidateComponentsPresence(OutputMessages output)
        {
            // The layout needs a UI elements container with at least one child; a missing
            // container and an empty one give the same error.
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElements != null && uiElements.Children.Count > 0)
            {
                return true;
            }
            else
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
        }

        // Builds a GxMultiForm whose form id 1 holds a main table with two rows: the user region
        // in the first row and the unused-items section in the second. The HTML forms referenced
        // from the user region follow as sibling Form elements.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            XmlNode node;

            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // node comes back as the user-region element from the panel's current content, or null
            // when the content has none and a default region was emitted.
            AppendDynamicLayoutContent(sb, webFormPart, out node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // This runs after the user region is known, because it needs that region and its HTML
            // forms to tell which elements are already placed.
            AppendUnusedControlsContent(sb, webFormPart, node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            // The referenced forms are appended after the closing Form tag, so they are siblings
            // of form 1 inside GxMultiForm.
            AppendLayoutsUsedInUserRegion(sb, node);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            // With no user region (null node) no extra forms are copied.
            if (node != null)
            {
                foreach (XmlNode listedHTMLForm in node.SelectNodes(".//html"))
                {
                    // Each html placeholder's formId selects the Form element with that id in the
                    // same document, and its full XML is copied.
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + listedHTMLForm.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            // Every element that the user region doesn't place yet goes into this section, so the
            // designer still shows it somewhere on the form.
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            if (this.LayoutType == DynamicLayoutTypeEnum.SimpleGridLayout)
            {
                // Selected counts as placed if the region binds it through a data element or any
                // referenced HTML form binds it through gxAttribute; with a null region it counts
                // as absent.
                bool selectedVariablePresent = contentContainer != null
                    && (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) != null
                        || htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null));
                // Example: a SimpleGridLayout whose region never binds Selected gets a cell here
                // holding the variable with labelPosition None; other layout types never get this
                // cell.
                if (!selectedVariablePresent)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, new Dictionary<string, object>() { { "labelPosition", "None" } }));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            // Only children that implement IDynamicLayoutDefinitionNode take part; each appends
            // its own unused content, using the region and the forms list to see what is already
            // placed.
            foreach (IDynamicLayoutDefinitionNode childNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(delegate (BaseDesignerNode node) { return node is IDynamicLayoutDefinitionNode; }))
            {
                childNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            // One entry per html placeholder in document order, so a formId referenced twice
            // appears twice.
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode listedHTMLForm in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + listedHTMLForm.Attributes["formId"].Value + "\"]"));
                }
            }
            return htmlForms;
        }

        public string SelectedVariableXpathSearchExpression
        {
            // Matches abstract-form data elements that bind the Selected variable; the attribute
            // value carries a leading ampersand before the variable name.
            get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        public string SelectedVariableHTMLXpathSearchExpression
        {
            // The HTML-form counterpart: gxAttribute elements whose AttID is the
            // ampersand-prefixed Selected variable name.
            get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        public string UserRegionXpathSearchExpression
        {
            // The union finds the user region whether it was drawn as a table or a section;
            // single-node callers take the first match in document order.
            get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"] | .//section[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; }
        }

        public string GridXpathSearchExpression
        {
            // Looks for a grid with the Grid control name anywhere below the context node.
            get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
        }

        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument layoutContent = new XmlDocument();
            // Parses the panel's current editable content, so edits made in the designer are what
            // gets wrapped.
            layoutContent.LoadXml(webFormPart.EditableContent);

            node = layoutContent.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null)
            {
                // A SimpleGridLayout whose region has no Grid control can't be generated; the
                // exception stops emission before anything is appended for the region.
                if (this.LayoutType == DynamicLayoutTypeEnum.SimpleGridLayout && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }
                // The existing region is copied unchanged, including its html placeholders.
                sb.Append(node.OuterXml);
            }
            else
            {
                // When there is no region yet, an empty one is emitted; for SimpleGridLayout it
                // holds an empty grid whose free-style table has one empty row.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                if (this.LayoutType == DynamicLayoutTypeEnum.SimpleGridLayout)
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

        public string GetWebForm(WebFormPart webFormPart)
        {
            // This node emits only the abstract form; the HTML web form result is always empty.
            return string.Empty;
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Only SimpleGridLayout declares a variable: a Boolean whose id is "Selected",
            // matching the VariableDef on the class. Other layouts yield nothing.
            switch (this.LayoutType)
            {
                case DynamicLayoutTypeEnum.SimpleGridLayout:
                    Variable var = new Variable(varPart);
                    var.Type = eDBType.BOOLEAN;

                    yield return new FormVariable(var, "Selected");
                    break;
                default:
                    break;
            }
        }

        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Start":
                case "Refresh":
                    // Start and Refresh always get a placeholder comment that names the method
                    // type.
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    // Load gets the placeholder only in grid layouts; returning null for other
                    // layouts means no body text is offered for it.
                    if (this.LayoutType == DynamicLayoutTypeEnum.SimpleGridLayout)
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    else
                        return null;
                case "SaveGridSettings":
                case "SaveGridState":
                case "LoadGridState":
                case "SubGridSearch":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingLast":
                case "UpdatePagingControls":
                case "UMultirowItemSelected":
                case "MultirowItemSelectedSubroutine":
                case "DisplayMultipleActions":
                case "DisplaySingleActions":
                case "HideMultipleActions":
                case "HideSingleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                    // The grid paging, state, selection and action events get a one-line stub only
                    // for SimpleGridLayout and null otherwise; ids not listed go to the base
                    // implementation.
                    if (this.LayoutType == DynamicLayoutTypeEnum.SimpleGridLayout)
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    else
                        return null;
                default:
                    return base.GetMethod(method);
            }
        }

        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // Re-parses the events part of the layout object on every call, so the result reflects
            // its current source.
            Jalnora.Common.Collections.BaseCollection<CodeFragment> userCode = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);

            Dictionary<MethodDefAttribute, MethodCode> definedMethodsMap = base.GetEventsPartGeneratedEvents(userCode);
            // Looks the id up among the methods the base finds in that source; returns that
            // method's source, or null when the id isn't present.
            MethodDefAttribute methodDef = definedMethodsMap.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (methodDef != null)
            {
                return definedMethodsMap[methodDef].Source;
            }

            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No parameter list is supplied for any layout method.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // User-written parameters are never kept for any method.
            return false;
        }

        public override List<string> GetCustomizableContentFields()
        {
            List<string> customizableFields = new List<string>();
            // Every UI element child is listed by internal name, in child order, whatever its
            // type.
            foreach (BaseDesignerNode uiElement in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                customizableFields.Add(uiElement.InternalName);
            }
            return customizableFields;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first event node with the given MethodName, or null when none matches;
            // this lookup expects the events container to exist.
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            // Unlike the lookup above, a missing events container yields an empty sequence instead
            // of failing.
            return GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            // Each call works on a fresh parse of the stored user region, so the transformation
            // never changes the layout itself.
            XmlNode root = this.GetDynamicLayoutWebFormRoot();
            this.ApplyGridTransformations(root, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return root.OuterXml;
        }

        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // The HTML forms are keyed by their original formId before anything changes, because
            // UpdateHtmlForms later uses those keys to find placeholders and then overwrites the
            // ids.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableNameMap = new Dictionary<string, string>();

            // All four maps are filled once from the content and shared by the steps below.
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariableNameMap);

            // The Grid lookup requires content.ImplementsGrid() to be true, because only then is
            // the Grid key added to controlNameMap; otherwise the indexer throws
            // KeyNotFoundException. Unique is passed only when the content asks for it.
            this.ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableNameMap);
            // Instance transformations run before pruning, so each content node still sees every
            // slot while it edits the form.
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            // HTML forms are handed to the processor only after every rename, since their XML text
            // is captured at that moment.
            this.UpdateHtmlForms(node, htmlFormNodes, processor);
            // Invisible attributes go only into the abstract form, after the HTML forms are
            // registered.
            this.AddInvisibleAttributes(node, content);
        }

        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            // Attribute groups with no content node whose LayoutSlotName equals their internal
            // name are unused in this instance, so their tables are removed from both the abstract
            // form and every HTML form.
            foreach (LayoutDefinitionAttributesNode attributeNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode unusedNode in node.SelectNodes(attributeNode.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(unusedNode);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode unusedNode in htmlForm.SelectNodes(attributeNode.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(unusedNode);
                    }
                }
            }
            // The same rule applies to action elements, each of which supplies its own search
            // expressions for both form kinds.
            foreach (LayoutDefinitionActionNode actionNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode unusedNode in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(unusedNode);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode unusedNode in htmlForm.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(unusedNode);
                    }
                }
            }

            // Nodes are gathered first and removed afterwards, so the node lists being walked
            // aren't changed during the loops.
            foreach (XmlNode nodeToRemove in nodesToRemove)
            {
                nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
            }
        }

        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // Slots are read from the layout's stored form through a fresh parse, not from the
            // node being transformed.
            IEnumerable<string> slots = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(slots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(slots);

            // Nothing is added when the content reports no invisible attributes and no invisible
            // variables.
            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                // Only the first grid's free-style table receives the hidden section; without such
                // a table the invisible items are skipped.
                XmlNode contentContainer = node.SelectSingleNode(".//grid/table");
                if (contentContainer != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    // All hidden attributes come first and then hidden variables, each in its own
                    // section item inside one section.
                    sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
                    foreach (string invisibleAttribute in invisibleAttributes)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Attribute(invisibleAttribute));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }

                    foreach (string invisibleVariable in invisibleVariables)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Variable(invisibleVariable));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }

                    sb.Append(WebLayoutHelper.EndSection());
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());

                    XmlDocument tmpDoc = new XmlDocument();
                    // The row is built as text and parsed in a separate document, so it has to be
                    // imported into the target document before it can be appended.
                    tmpDoc.LoadXml(sb.ToString());

                    contentContainer.AppendChild(contentContainer.OwnerDocument.ImportNode(tmpDoc.DocumentElement, true));
                }
            }
        }

        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);
            foreach (LayoutDefinitionVariableNode variableNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // A variable slot counts when the abstract form binds it or any HTML form does;
                // the else-if yields each name at most once.
                if (node.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null)
                {
                    yield return variableNode.InternalName;
                }
                else if (htmlFormNodes.Values.Any((hf) => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variableNode.InternalName;
                }
            }
        }

        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            var uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            // Every content node edits the abstract form first and then each HTML form in turn, so
            // n nodes and k forms make n × (1 + k) calls.
            foreach (IDynamicLayoutContentNode childNode in contentNodes)
            {
                childNode.ApplyTransformation(node, uiElements);
            }
            foreach (XmlNode listedHTMLForm in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode childNode in contentNodes)
                {
                    childNode.ApplyTransformationToHtmlForm(listedHTMLForm, uiElements);
                }
            }
        }

        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            // A missing grid is fatal here, naming the object and the expected grid control name.
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }

            // The grid is renamed directly to its mapped name before the general control rename
            // runs.
            gridNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                // A null collection leaves the grid's collection property as it was.
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument customPropDoc = new XmlDocument();
            // Existing custom properties are reused after variable renaming and get the four
            // responsive column counts; without that attribute the grid starts from an empty
            // Properties element and no column counts are written.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProps = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> entry in variableNameMap)
                {
                    customProps = customProps.Replace(entry.Key, entry.Value);
                    // The properties are XML text, so an ampersand in a name may appear escaped.
                    // Both forms are replaced: "&Sel" and "&amp;Sel".
                    customProps = customProps.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
                }

                XmlDocument extendedCustomPropDoc = new XmlDocument();
                extendedCustomPropDoc.LoadXml(customProps);
                SetCustomProperty(extendedCustomPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(extendedCustomPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(extendedCustomPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(extendedCustomPropDoc, "multi_columns_lg", columnsLarge.ToString());

                // The edited properties are copied into customPropDoc so that both branches
                // continue with the same document.
                customPropDoc.InnerXml = extendedCustomPropDoc.OuterXml;
            }
            else
            {
                customPropDoc.InnerXml = "<Properties></Properties>";
            }

            // An empty order string leaves ControlOrder as it is, but ControlWhere is always
            // written.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(customPropDoc, "ControlOrder", orders);
            }

            SetProperty(customPropDoc, "ControlWhere", conditions);

            // Example: InfiniteScrolling with scrollBar "Form" writes InfiniteScrolling=1 and
            // ScrollBar=1, and any other scrollBar gives ScrollBar=0. Any other paging mode writes
            // InfiniteScrolling=0 and leaves ScrollBar untouched.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(customPropDoc, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    // Enabling scroll bar at layout level
                    SetProperty(customPropDoc, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(customPropDoc, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(customPropDoc, "InfiniteScrolling", 0.ToString());
            }

            // The unique setting is written only when a UniqueType with data was passed.
            if (unique?.Data != null)
            {
                SetProperty(customPropDoc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
            }


            // The whole property document is stored back as the text of the grid attribute.
            this.SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);

            this.SetXmlProperty(gridNode, "rows", maxRows.ToString());

            // With a data selector the grid stores its reference and the parameters joined with
            // commas; without one these attributes stay as they were.
            if (dataSelector != null)
            {
                KBObjectReference dataSelectorReference = new KBObjectReference(dataSelector);
                this.SetXmlProperty(gridNode, "dataSelector", dataSelectorReference.ToString());
                this.SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            // Row selection is handled last, and it can throw if selection is requested but
            // nothing binds Selected.
            this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            // Finds a Property whose Name text equals propName and overwrites the Value beside it;
            // the names passed are fixed literals.
            XmlNode customPropNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (customPropNode != null)
            {
                customPropNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }
            else
            {
                // Otherwise a new Property with Name then Value is appended to the first
                // Properties element.
                XmlNode customPropElement = customPropDoc.CreateElement("Property");
                XmlNode customPropName = customPropDoc.CreateElement("Name");
                customPropElement.AppendChild(customPropName);
                customPropName.InnerText = propName;
                XmlNode customPropValue = customPropDoc.CreateElement("Value");
                customPropValue.InnerText = value;
                customPropElement.AppendChild(customPropValue);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(customPropElement);
            }
        }

        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The map value already carries the leading ampersand, matching the attribute and
                // AttID format. The key exists only when the grid mapping added it.
                String macroVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];

                bool hasAtLeastOne = false;
                foreach (XmlNode dataNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    dataNode.Attributes["attribute"].Value = macroVariableName;
                    hasAtLeastOne = true;
                }
                foreach (XmlNode listedHTMLForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode gxAttributeNode in listedHTMLForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        gxAttributeNode.Attributes["AttID"].Value = macroVariableName;
                        hasAtLeastOne = true;
                    }
                }
                // Requesting row selection when neither the abstract form nor any HTML form binds
                // Selected throws, naming the object.
                if (!hasAtLeastOne)
                {
                    string message = string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name);
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(message);
                }
            }
            else
            {
                // Without row selection every Selected binding is removed from both form kinds
                // rather than left pointing at a variable that won't exist.
                foreach (XmlNode dataNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    dataNode.ParentNode.RemoveChild(dataNode);
                }
                foreach (XmlNode listedHTMLForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode gxAttributeNode in listedHTMLForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        gxAttributeNode.ParentNode.RemoveChild(gxAttributeNode);
                    }
                }
            }
        }

        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            // The detail path also starts from a fresh parse of the stored user region; the
            // WebFormNode serves as the HTML form processor.
            XmlNode root = this.GetDynamicLayoutWebFormRoot();
            this.ApplyDetailTransformations(layoutContentNode, webFormNode, root, methodNameMap);
            return root.OuterXml;
        }

        // Unlike the grid path, this skips grid changes, pruning of unused elements and invisible
        // attributes; the renaming and registration steps run in the same order.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableNameMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariableNameMap);

            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableNameMap);
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            this.UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            // Exact matches only: a data element bound to "&Aux" becomes the mapped name; both
            // keys and values include the ampersand.
            foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
            {
                foreach (XmlNode dataNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", pair.Key)))
                {
                    dataNode.Attributes["attribute"].Value = pair.Value;
                }
            }
            // The same renaming is applied to gxAttribute AttID values in every HTML form.
            foreach (XmlNode listedHTMLForm in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
                {
                    foreach (XmlNode gxAttributeNode in listedHTMLForm.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key)))
                    {
                        gxAttributeNode.Attributes["AttID"].Value = pair.Value;
                    }
                }
            }
        }

        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> pair in controlNameMap)
            {
                // A path that starts with // searches the whole owner document, not only the node
                // it is called on.
                foreach (XmlNode layoutElement in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
                {
                    WebLayoutHelper.SetProperty(layoutElement, "controlName", pair.Value);
                }
            }

            foreach (KeyValuePair<string, string> pair in layoutEventsMap)
            {
                // Button events are renamed through onClickEvent in the abstract form.
                foreach (XmlNode layoutElement in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
                {
                    WebLayoutHelper.SetProperty(layoutElement, "onClickEvent", pair.Value);
                }
            }

            foreach (XmlNode listedHTMLForm in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> pair in layoutEventsMap)
                {
                    // In HTML forms, events can appear as eventGX or Event, and both are renamed.
                    // These // paths also cover the whole document on every pass.
                    foreach (XmlNode layoutElement in listedHTMLForm.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
                    {
                        WebLayoutHelper.SetProperty(layoutElement, "eventGX", pair.Value);
                    }

                    foreach (XmlNode layoutElement in listedHTMLForm.SelectNodes(string.Format("//*[@Event=\"{0}\"]", pair.Key)))
                    {
                        WebLayoutHelper.SetProperty(layoutElement, "Event", pair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> pair in controlNameMap)
                {
                    // HTML controls are renamed through ControlName, and elements with a matching
                    // id attribute get their id mapped as well.
                    foreach (XmlNode layoutElement in listedHTMLForm.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
                    {
                        WebLayoutHelper.SetProperty(layoutElement, "ControlName", pair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> pair in controlNameMap)
                {
                    foreach (XmlNode layoutElement in listedHTMLForm.SelectNodes(string.Format("//*[@id=\"{0}\"]", pair.Key)))
                    {
                        WebLayoutHelper.SetProperty(layoutElement, "id", pair.Value);
                    }
                }
            }
        }

        // Each original formId finds its placeholder, the Form's inner XML (without the Form
        // element itself) is registered with the processor, and the returned id replaces the old
        // one in the placeholder.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> layoutElement in htmlFormNodes)
            {
                XmlNode oldLayoutNode = node.SelectSingleNode(".//html[@formId=\"" + layoutElement.Key + "\"]");
                int formId = processor.AddHTMLFormSection(layoutElement.Value.InnerXml);
                oldLayoutNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            // Dictionary.Add throws if two placeholders share a formId; a formId with no matching
            // Form maps to null.
            Dictionary<string, XmlNode> nodes = new Dictionary<string, XmlNode>();

            foreach (XmlNode listedHTMLForm in node.SelectNodes(".//html"))
            {
                nodes.Add(
                    listedHTMLForm.Attributes["formId"].Value,
                    node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + listedHTMLForm.Attributes["formId"].Value + "\"]"));
            }
            return nodes;
        }

        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            // The four-argument overload still merges auxiliary variables into variableNameMap, so
            // they are renamed below.
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);
            // The first pass maps bare words between non-word characters through the control map;
            // the matched text is passed to ControlMatchEvaluator built over that map.
            string eventSource = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator((IDictionary<string, string>)controlNameMap).Evaluator);
            // Then &variable.property references, where the property is one of
            // webControlProperties (case-insensitive), go through the variable-as-control map.
            eventSource = Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator((IDictionary<string, string>)varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            // Then remaining &variable names go through the variable map, and finally the quoted
            // subroutine names in Do calls go through the method map from the content.
            eventSource = Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator((IDictionary<string, string>)variableNameMap).Evaluator);
            eventSource = Regex.Replace(eventSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator((IDictionary<string, string>)methodNameMap).Evaluator);

            // Conditional slots are removed last, after all renaming.
            eventSource = this.RemoveUnneededSlots(eventSource, content);

            return eventSource;
        }

        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            // Only content that implements a grid has conditional slots removed; any other source
            // comes back unchanged.
            if (content.ImplementsGrid())
            {
                return this.RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            String retVal = eventSource;

            if (!content.HasRowSelection())
            {
                // Example: grid content without row selection loses the "GridHasRowSelection"
                // slot, and without actions also the "GridHasGridAssociatedActions" slot.
                retVal = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", retVal);
            }

            if (!content.HasActions())
            {
                retVal = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", retVal);
            }

            return retVal;
        }

        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // A throwaway auxiliary map is used for callers that don't need it.
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            // Add is used here and in the grid and merge steps, so the maps must start empty and a
            // duplicate key throws.
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            // The grid mappings and then explicit mappings from the content nodes go in first; the
            // fallbacks below only fill names that are still unmapped.
            this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (var pair in auxiliarVariablesMap)
            {
                // Auxiliary variables join the ordinary variable map so that one pass renames
                // both; a child that already mapped the same variable makes Add throw.
                variableNameMap.Add(pair.Key, pair.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            // Fallbacks come from the layout's stored form: first abstract controlName values,
            // then HTML ControlName and id values.
            this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                // Both grid mappings exist only for grid content; the Selected variable becomes
                // the content's multirow selection variable, with ampersands on both sides.
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode node in content.GetContentNodes())
            {
                // Each content node adds its own control, variable and variable-as-control
                // mappings against the layout's UI elements.
                node.AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable variable in this.GetAuxiliarVariables())
            {
                // Every auxiliary variable is mapped to the generated panel's name for it; the
                // indexer lets a later entry overwrite an earlier one.
                variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
            }
        }

        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // Every element in the stored document with a non-empty controlName that isn't mapped
            // yet gets the generated panel's name for that layout name.
            foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // The inner scans don't use htmlNode, so they run once per html placeholder and the
            // ContainsKey checks keep repeats from changing the map. A layout with no html
            // placeholder gets no ControlName or id mappings.
            foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["ControlName"].Value))
                    {
                        controlNameMap[node.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["ControlName"].Value);
                    }
                }
                foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["id"].Value))
                    {
                        // Unmapped ids are prefixed with the parent's internal name: with parent
                        // "Orders", id "Header" becomes "Orders_Header".
                        controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
                    }
                }
            }
        }

        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            // Reads the classes on the first grid's free-style table in the stored layout.
            var node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (node != null)
            {
                if (node.Attributes != null && node.Attributes["class"] != null)
                {
                    var classesStr = node.Attributes["class"].Value;
                    if (!string.IsNullOrEmpty(classesStr))
                    {
                        // Example: "a  b " splits into "a", "", "b", "" and yields only "a" and
                        // "b".
                        return classesStr.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                    }
                }
            }
            return Enumerable.Empty<string>();
        }

        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            // Finds the controlName of the first grid's table in the stored layout and looks up
            // the name it gets in the generated panel.
            XmlNode root = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            XmlAttribute descriptorName = root?.Attributes["controlName"];
            string basedOnDescriptorName = descriptorName == null ? null : descriptorName.Value;

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            // A missing table or attribute gives a null key and the indexer throws; a name with no
            // mapping throws KeyNotFoundException.
            return controlNameMap[basedOnDescriptorName];
        }

        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = this.LastGeneratedVariables();
            // Auxiliary variables are the layout object's non-standard variables that aren't among
            // those the layout last generated.
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(variable => !layoutGeneratedVariables.Contains(variable.Name) && !variable.IsStandard);
        }

        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument root = new XmlDocument();
            // Parsed anew on every call, so each caller gets an independent document it may
            // change; returns null when there is no user region.
            root.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return (XmlNode)root.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        private static void SetProperty(object doc, object propName, object propValue)
        {
            // Finds the Value of the Property whose Name text equals propName; when none exists, a
            // new Property is added under the root Properties element, which must be the document
            // element.
            XmlNode propSearchNode = (XmlNode)((XmlDocument)doc).SelectSingleNode("//Name[text() = '" + propName + "']/parent::Property/Value");
            if (propSearchNode == null)
            {
                XmlNode namePropNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", (string)null);
                namePropNode.InnerText = (string)propName;
                XmlNode valuePropNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", (string)null);
                valuePropNode.InnerText = (string)propValue;
                XmlNode property = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", (string)null);
                property.AppendChild(namePropNode);
                property.AppendChild(valuePropNode);
                ((XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties")).AppendChild(property);
            }
            else
            {
                propSearchNode.InnerText = (string)propValue;
            }
        }

        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            // Creates the attribute when it is missing, so the value is always set.
            if (node.Attributes[name] == null)
            {
                XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
            }
            node.Attributes[name].Value = value;
        }



        public override int GetHelpPageId()
        {
            // Fixed help page id, the same whatever the layout type or state.
            return 20787;
        }
    }
}
