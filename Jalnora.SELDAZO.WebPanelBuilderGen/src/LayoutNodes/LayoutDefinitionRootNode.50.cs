/*
 * Describes a dynamic layout for web panels as a root designer node and turns it into concrete web
 * forms and event code. The class declares the controls, variable and events the layout
 * contributes, checks that the layout is valid, and builds a skeleton abstract web form for the
 * designer to edit. Generation parses the stored editable form and selects its user-region table.
 * The grid or detail pipeline then builds name maps from an ILayoutContent, renames controls,
 * variables and events in the abstract form and in every embedded HTML form, and registers the
 * rewritten HTML forms with an IHTMLFormProcessor. GetMappedSource applies the same maps to event
 * source text using regular expressions. Free layouts leave out the grid, the Selected variable
 * and the grid subroutines.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	using System;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Xml;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Diagnostics;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using LanviRa.Resources;
	using Jalnora.Common.Collections;
	using Enumerable = System.Linq.Enumerable;

	// Root node of a dynamic layout definition. The first argument of each ControlDef, VariableDef
	// and MethodDef is the id that GetControlNameFromId, GetVariableNameFromId and GetMethod
	// receive. The MainTable control, the Selected variable and the hidden subroutines carry an
	// {InternalName} placeholder in their declared names, while the other controls and the three
	// public events keep fixed names. The class also implements the web form, variable and method
	// generator interfaces, so one node both describes the layout and produces its generated
	// parts.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "GridTable", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UserRegion", true)]
	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainTable_{InternalName}", false)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Hidden, "Selected_{InternalName}", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'SaveGridState({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_Search({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingLast({InternalName})'", true)]

    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Shows the user-entered Title as the caption and falls back to the inherited caption when
        // base.Title is null or empty.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(base.Title))
                {
                    return base.InternalCaption;
                }

                return this.Title;
            }
        }

        // Stored in the property bag under the key "WebFormGenerator". IsVisibleProperty always
        // hides it from the property grid, and when the bag holds no value GetDefaultValue
        // resolves it from the model.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.Default)]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return base.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { this.SetPropertyValue("WebFormGenerator", value); }
        }

        // Lets the base resolver try first. Only when the base finds no default does this override
        // step in, and then it handles only WebFormGenerator: any other property name throws a
        // WebPanelDesignerException that carries the name and this node's path. The method never
        // returns false; it either sets value and returns true or throws.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (!base.GetDefaultValue(propertyName, properties, out value))
			{
                if ("WebFormGenerator" != propertyName)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                }

                // A responsive model makes the default Default, and a non-responsive model makes
                // it Legacy.
                bool responsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                value = responsive ? WebFormGenerators_Enum.Default : WebFormGenerators_Enum.Legacy;
			}

            return true;
        }

        // Hides only WebFormGenerator; every other property stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }

            return true;
        }

        // The && short-circuits, so the location check runs only when the components check passes.
        // The location check adds at most a warning and never fails validation by itself.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return this.ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // Walks up the parent chain from the edited object and looks for the DesignerLayouts
        // folder by key. If the folder does not exist in the model, no check is made. If the chain
        // runs out before reaching the folder, one warning is added at this node. The method
        // always returns true.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject currentObject = (KBObject)FormDesignerPart.KBObject;
            Folder parent = Folder.Get(FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("DesignerLayouts"));

            if (parent != null)
            {
                // Stops either at the folder or at null. Only the null outcome means the object
                // lies outside the folder.
                while (currentObject != null && currentObject.Key != parent.Key)
                {
                    currentObject = (KBObject)currentObject.Parent;
                }

                if (currentObject == null)
                {
                    OutputError outputError = new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning);
                    outputError.Positions.Add(new FormDesignerPosition(this));
                    output.Add(outputError);
                }
            }

            return true;
        }

        private bool ValidateComponentsPresence(OutputMessages output)
        {
            // The layout needs a UI elements child with at least one element. A missing child and
            // an empty child both produce the same error, and validation stops there.
            LayoutDefinitionUIElementsNode component = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            if (component == null || component.Children.Count == 0)
            {
                OutputError outputError = new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error);
                outputError.Positions.Add(new FormDesignerPosition(this));
                output.Add(outputError);
                return false;
            }

            return true;
        }

        // Builds the editable skeleton: a GxMultiForm with one layout Form whose id is 1, holding
        // a main table with two rows. The first row holds the user region, copied from the stored
        // form or created empty. The second row holds the unused items section. Every HTML form
        // that the user region references is then appended after the layout Form.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">");
            sb.Append("<Form id=\"1\" type=\"layout\">");
            sb.Append("<detail>");
            // Set by AppendDynamicLayoutContent to the stored user-region node, or null when the
            // stored form has none. A null value makes the later steps treat the layout as having
            // no placed content.
            XmlNode contentContainer;
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            this.AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Must run after AppendDynamicLayoutContent, because it decides what is still unused
            // by searching contentContainer and the HTML forms it references.
            this.AppendUnusedControlsContent(sb, webFormPart, contentContainer);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());

            sb.Append("</detail></Form>");
            // Appended after the closing Form tag, so each referenced HTML form becomes a sibling
            // Form inside GxMultiForm and keeps its original id.
            this.AppendLayoutsUsedInUserRegion(sb, contentContainer);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // For every html element under node, copies the Form element of the same document whose id
        // equals that element's formId. With a null node nothing is appended.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                foreach (XmlNode xnode in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + xnode.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }
        // Builds the UnusedItemsSection table with a single row. The row gets a cell for the
        // Selected variable when the layout needs it and has not placed it yet. Each UI element
        // that implements IDynamicLayoutDefinitionNode then adds its own unused controls, given
        // the placed content and the referenced HTML forms.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // Computed once and used twice: in the Selected check below and by every child node in
            // the loop.
            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            // Adds the Selected variable only for non-free layouts, and only when there is no
            // stored user region, or when neither the user region's data bindings nor any
            // referenced HTML form's gxAttribute bindings already use the variable.
            if (this.LayoutType != DynamicLayoutTypeEnum.Free
                && (contentContainer == null
                    || (contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null
                        && !htmlForms.Any((hf) => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> properties = new Dictionary<string, object>();

                // Places the variable with no label.
                properties["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, properties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Children that do not implement IDynamicLayoutDefinitionNode are filtered out and add
            // nothing.
            foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the Form elements referenced by the html elements under contentContainer, in
        // document order and with one entry per html element. A null container gives an empty
        // list.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> result = new List<XmlNode>();

            if (contentContainer != null)
            {
                foreach (XmlNode xnode in contentContainer.SelectNodes(".//html"))
                {
                    result.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + xnode.Attributes["formId"].Value + "\"]"));
                }
            }

            return result;
        }

        // Both expressions match bindings of the Selected variable by its name prefixed with "&".
        // The first matches data elements through their attribute value in the abstract form, and
        // the second matches gxAttribute elements through their AttID in HTML forms.
        public string SelectedVariableXpathSearchExpression => ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
        public string SelectedVariableHTMLXpathSearchExpression => ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";

        // Both expressions find layout containers by controlName: the user-region table and the
        // grid.
        public string UserRegionXpathSearchExpression => ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
        public string GridXpathSearchExpression => ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";

        // Parses the stored editable form each time. If the form has a user region, that region is
        // copied as-is after a check that a non-free layout contains the Grid control; a missing
        // grid throws. If the form has no user region, a new empty one is emitted and node stays
        // null. For non-free layouts, the new region holds an empty Grid that wraps an empty
        // GridTable with one empty row.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(webFormPart.EditableContent);
            node = document.SelectSingleNode(this.UserRegionXpathSearchExpression);

            if (node != null)
            {
                if (this.LayoutType != DynamicLayoutTypeEnum.Free && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }

                // The returned node belongs to the freshly parsed document. Later OwnerDocument
                // lookups therefore search this copy, not the part itself.
                sb.Append(node.OuterXml);
                return;
            }

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (this.LayoutType != DynamicLayoutTypeEnum.Free)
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

        // This node produces only the abstract form, so the concrete form is always empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        // Lazy iterator: LayoutType is read when the sequence is enumerated. A free layout yields
        // nothing, and any other layout yields one Boolean variable with the id Selected.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (LayoutType != DynamicLayoutTypeEnum.Free)
            {
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "Selected");
            }
        }

        // Supplies the body for each method id. A null result means the method is not generated.
        // In a free layout, every grid-related subroutine and Load return null. Start and Refresh
        // always get a placeholder comment, with method.MethodType formatted into the text; for
        // example, a Load in a grid layout returns the comment formatted with that event's type.
        // Ids that match no case go to the base.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "UserPagingLast":
                case "UserPagingNext":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "SaveGridSettings":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "DisplayPersistentActions":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "RefreshGridPanelActions":
                case "UpdatePagingControls":
                case "SubGridSearch":
                case "LoadGridState":
                case "SaveGridState":
                    // The grid subroutines exist only when there is a grid, so a free layout omits
                    // them. Other layouts get a stub comment as the body.
                    if (this.LayoutType == DynamicLayoutTypeEnum.Free)
                    {
                        return null;
                    }
                    return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                case "Start":
                case "Refresh":
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Free)
                    {
                        return null;
                    }
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }

            return base.GetMethod(method);
        }

        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // Parses the events part source, lets the inherited GetEventsPartGeneratedEvents match
            // the generated methods, and returns the source of the first method whose InternalId
            // equals eventId. It returns null when no method matches.
            Dictionary<MethodDefAttribute, MethodCode> generatedEvents = this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
            MethodDefAttribute foundMethodDef = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (foundMethodDef != null)
            {
                return generatedEvents[foundMethodDef].Source;
            }

            return null;
        }

        // No method takes generated parameters, and user-written parameters are never kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Lists the internal name of every UI element child in child order. These names are the
        // fields that a concrete use of the layout can fill.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> result = new List<string>();
            foreach (BaseDesignerNode nodechild in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                result.Add(nodechild.InternalName);
            }

            return result;
        }

        // Returns the first event node whose MethodName equals methodName, or null when none does.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }
        // Returns an empty sequence when there is no events container. Otherwise the filter and
        // projection are lazy and run on enumeration.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode node = GetChildByType<LayoutDefinitionEventsNode>();
            if (node == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }

            return node.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        // Starts from a fresh parse of the stored user region, so the part itself never changes.
        // The method applies the grid pipeline and returns the transformed XML.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot();
            this.ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        // Order matters here. The HTML forms are collected first, keyed by their original formId,
        // before UpdateHtmlForms replaces those ids. All name maps are built before any rewrite.
        // The grid and Selected lookups, the slot removal and the instance transformations search
        // by the layout's own names, so they run before AddNamespaceToControlNamesAndEvents
        // renames things. UpdateHtmlForms captures each HTML form's XML, so it must follow every
        // edit to those forms. The content must implement a grid, because the grid name is read
        // from controlNameMap by indexer.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableNameMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariableNameMap);
            // Passes the generated grid name together with the four responsive column counts taken
            // from the content.
            this.ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableNameMap);
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            this.UpdateHtmlForms(node, htmlFormNodes, processor);
            // Runs last and touches only the abstract form: it adds a hidden section to the grid
            // table.
            this.AddInvisibleAttributes(node, content);
        }

        // Finds attribute and action slots whose InternalName matches no content node's
        // LayoutSlotName, and deletes their elements from the abstract form and from every HTML
        // form. For example, if the slots are A and B and the content fills only A, every element
        // found by B's search expressions is removed.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();

            foreach (LayoutDefinitionAttributesNode attribute in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode att in node.SelectNodes(attribute.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(att);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode att in htmlForm.SelectNodes(attribute.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(att);
                    }
                }
            }
            foreach (LayoutDefinitionActionNode attribute in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode att in node.SelectNodes(attribute.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(att);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode att in htmlForm.SelectNodes(attribute.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(att);
                    }
                }
            }

            // Elements are removed only after all searches finish, so no node list is changed
            // while it is still being walked.
            foreach (XmlNode att in nodesToRemove)
            {
                att.ParentNode.RemoveChild(att);
            }
        }

        // Asks the content which attributes and variables must be present but hidden, giving it
        // the variable slots the layout places. If both lists are empty, nothing changes.
        // Otherwise the method builds a row with one cell holding a Section_Invisible section with
        // one item per entry, and appends the row to the first grid table. When there is no grid
        // table, nothing is added.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> invisibleVariables = this.GetVariableSlotsInWebForm();
            var invisibleAttributes = content.GetInvisibleAttributes(invisibleVariables);
            var invisibleAttributeHierarchyMap = content.GetInvisibleVariables(invisibleVariables);

            if (invisibleAttributes.IsEmpty() && invisibleAttributeHierarchyMap.IsEmpty())
            {
                return;
            }

            XmlNode cellToInsertInvisibleFlags = node.SelectSingleNode(".//grid/table");

            if (cellToInsertInvisibleFlags != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

                foreach (var attribute in invisibleAttributes)
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.Attribute(attribute));
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
                foreach (var variable in invisibleAttributeHierarchyMap)
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.Variable(variable));
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }

                sb.Append(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                // The row is built as text in a separate document. It has to be imported into
                // node's document before AppendChild will accept it.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sb.ToString());

                cellToInsertInvisibleFlags.AppendChild(cellToInsertInvisibleFlags.OwnerDocument.ImportNode(doc.DocumentElement, true));
            }
        }

        // Lazy iterator that reparses the stored form each time it is enumerated, so it reflects
        // the layout as saved, not a transformed copy. It yields the internal name of each
        // variable slot that is bound in the abstract form or in any referenced HTML form.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormNode = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(webFormNode);

            foreach (var node in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormNode.SelectSingleNode(node.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(htmlForm => htmlForm.SelectSingleNode(node.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return node.InternalName;
                }
            }
        }

        // Each content node first rewrites the abstract form and then every HTML form, always in
        // the order of contentNodes, against the same UI elements definition. contentNodes is
        // enumerated once more for each HTML form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode definition = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode item in contentNodes)
            {
                item.ApplyTransformation(node, definition);
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode item in contentNodes)
                {
                    item.ApplyTransformationToHtmlForm(htmlFormNode, definition);
                }
            }

        }

        // Throws if the grid is missing. Otherwise it renames the grid, sets its collection when
        // one is given, and rebuilds PATTERN_ELEMENT_CUSTOM_PROPERTIES. Variable names are
        // rewritten inside that text, the four multi_columns values are set, ControlOrder is set
        // when non-empty, and ControlWhere is always set. The method then writes the rows
        // attribute and finally updates the Selected bindings.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            XmlNode gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);

            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, ((KBObjectPart)this.FormDesignerPart).KBObject.Name, this.GetControlNameFromId("Grid")));
            }

            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument customPropertiesDocument = new XmlDocument();

            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties;

                customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                foreach (KeyValuePair<string, string> variableEntry in variableNameMap)
                {
                    // Each variable is replaced in both its plain and its escaped form. For
                    // example, a map entry from &A to &B also turns &amp;A into &amp;B, so the
                    // text still parses after replacement.
                    customProperties = customProperties.Replace(variableEntry.Key, variableEntry.Value);
                    customProperties = customProperties.Replace(variableEntry.Key.Replace("&", "&amp;"), variableEntry.Value.Replace("&", "&amp;"));
                }

                XmlDocument properties = new XmlDocument();
                properties.LoadXml(customProperties);

                this.SetCustomProperty(properties, "multi_columns_xs", columnsExtraSmall.ToString());
                this.SetCustomProperty(properties, "multi_columns_sm", columnsSmall.ToString());
                this.SetCustomProperty(properties, "multi_columns_md", columnsMedium.ToString());
                this.SetCustomProperty(properties, "multi_columns_lg", columnsLarge.ToString());

                // Copying the XML resets customPropertiesDocument so that both branches leave a
                // Properties document for the SetProperty calls below.
                customPropertiesDocument.InnerXml = properties.OuterXml;
            }
            else
            {
                // With no stored custom properties, the document starts empty and the
                // multi_columns values are not added.
                customPropertiesDocument.InnerXml = "<Properties></Properties>";
            }

            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(customPropertiesDocument, "ControlOrder", orders);
            }

            // Written even when conditions is empty, unlike ControlOrder.
            SetProperty(customPropertiesDocument, "ControlWhere", conditions);

            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesDocument.OuterXml);
            // maxRows is stored as its decimal text, so 10 becomes rows="10". SetXmlProperty
            // creates the attribute if it is missing.
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Updates the Value next to the first Name whose text is propName, or appends a new
        // Property to the first Properties element. For example, if multi_columns_xs is absent and
        // value is "2", it appends
        // <Property><Name>multi_columns_xs</Name><Value>2</Value></Property>.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propertyNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            XmlNode nameNode;
            XmlNode valueNode;

            if (propertyNode != null)
            {
                propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }

            propertyNode = customPropDoc.CreateElement("Property");
            nameNode = customPropDoc.CreateElement("Name");
            nameNode.InnerText = propName;
            valueNode = customPropDoc.CreateElement("Value");
            valueNode.InnerText = value;

            propertyNode.AppendChild(nameNode);
            propertyNode.AppendChild(valueNode);

            customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
        }

        // With row selection on, every binding of the Selected variable inside the grid node and
        // in every HTML form is renamed to the generated name, and at least one binding must exist
        // or the method throws. With row selection off, those same bindings are removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The map stores both sides with a leading "&", so the new value is written
                // including that prefix. For example, if the content's selected variable is IsSel,
                // the attribute becomes "&IsSel".
                string newMultirowIsSelectedVariableName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
                bool foundVariable = false;

                foreach (XmlNode variable in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    variable.Attributes["attribute"].Value = newMultirowIsSelectedVariableName;
                    foundVariable = true;
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variable in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        variable.Attributes["AttID"].Value = newMultirowIsSelectedVariableName;
                        foundVariable = true;
                    }
                }

                if (!foundVariable)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((KBObjectPart)this.FormDesignerPart).KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode variable in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    variable.ParentNode.RemoveChild(variable);
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variable in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        variable.ParentNode.RemoveChild(variable);
                    }
                }
            }

        }

        // Same pattern as the grid form: a fresh user-region copy, transformed and serialized.
        // Here webFormNode acts as the processor that receives the HTML forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            var node = this.GetDynamicLayoutWebFormRoot();
            this.ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // A shorter version of the grid pipeline: it has no grid step, no slot removal and no
        // hidden section. The name maps still come before the HTML form lookup and all renaming,
        // and UpdateHtmlForms still runs last.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            BaseDesignerNode gridParent = this.GetChildByType<LayoutDefinitionUIElementsNode>(); //Don't remove.  This forces generator initilization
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

        // Map keys and values both carry the "&" prefix. A key must equal a binding exactly: data
        // attributes in the abstract form and gxAttribute AttIDs in HTML forms are rewritten only
        // on an exact match.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> mapEntry in auxiliarVariablesMap)
            {
                foreach (XmlNode variable in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", mapEntry.Key)))
                {
                    variable.Attributes["attribute"].Value = mapEntry.Value;
                }
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> mapEntry in auxiliarVariablesMap)
                {
                    foreach (XmlNode variable in htmlFormNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", mapEntry.Key)))
                    {
                        variable.Attributes["AttID"].Value = mapEntry.Value;
                    }
                }
            }
        }

        // Applies the maps by exact attribute match. In the abstract form it renames controlName
        // and onClickEvent. In each HTML form it renames eventGX, Event, ControlName and id. Every
        // expression begins with //, so it matches anywhere in the document that owns the context
        // node, not only below it.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> mapEntry in controlNameMap)
            {
                foreach (XmlNode element in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", mapEntry.Key)))
                {
                    WebLayoutHelper.SetProperty(element, "controlName", mapEntry.Value);
                }
            }

            foreach (KeyValuePair<string, string> mapEntry in layoutEventsMap)
            {
                foreach (XmlNode element in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", mapEntry.Key)))
                {
                    WebLayoutHelper.SetProperty(element, "onClickEvent", mapEntry.Value);
                }
            }

            foreach (XmlNode hfNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> mapEntry in layoutEventsMap)
                {
                    foreach (XmlNode element in hfNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", mapEntry.Key)))
                    {
                        WebLayoutHelper.SetProperty(element, "eventGX", mapEntry.Value);
                    }
                    foreach (XmlNode element in hfNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", mapEntry.Key)))
                    {
                        WebLayoutHelper.SetProperty(element, "Event", mapEntry.Value);
                    }
                }

                foreach (KeyValuePair<string, string> mapEntry in controlNameMap)
                {
                    foreach (XmlNode element in hfNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", mapEntry.Key)))
                    {
                        WebLayoutHelper.SetProperty(element, "ControlName", mapEntry.Value);
                    }
                }

                foreach (KeyValuePair<string, string> mapEntry in controlNameMap)
                {
                    foreach (XmlNode element in hfNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", mapEntry.Key)))
                    {
                        WebLayoutHelper.SetProperty(element, "id", mapEntry.Value);
                    }
                }
            }
        }

        // Registers the final inner XML of each HTML form with the processor and points the
        // matching html element at the id the processor returns. For example, formId "3" whose
        // form is registered as 7 becomes formId="7".
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");
                int htmlFormId = processor.AddHTMLFormSection(pair.Value.InnerXml);
                htmlNode.Attributes["formId"].Value = htmlFormId.ToString();
            }
        }

        // Keys are the html elements' formId values and values are the matching Form elements. Two
        // html elements with the same formId make Dictionary.Add throw.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> result = new Dictionary<string, XmlNode>();

            foreach (XmlNode xnode in node.SelectNodes(".//html"))
            {
                result.Add(xnode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + xnode.Attributes["formId"].Value + "\"]"));
            }

            return result;
        }

        // Rewrites event source text in four passes, each of which hands its matches to a
        // ControlMatchEvaluator built over one map. The passes handle control names in words
        // bounded by non-word characters, "&var.Property" where the property is one of
        // webControlProperties, plain "&var" names, and quoted Do subroutine names. Conditional
        // slots that the content does not need are then removed.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameTransformationMap;
            Dictionary<string, string> variableNameTransformationMap;
            Dictionary<string, string> varAsControlNameTransformationMap;
            Dictionary<string, string> eventNameTransformationMap;

            string result;

            controlNameTransformationMap = new Dictionary<string, string>();
            variableNameTransformationMap = new Dictionary<string, string>();
            varAsControlNameTransformationMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameTransformationMap, variableNameTransformationMap, varAsControlNameTransformationMap);
            eventNameTransformationMap = content.GetMethodNameTransformationMap(this);

            // The control pass runs first and the variable pass runs after the property pass, so
            // "&x.Visible" is handled by the control-as-variable map before plain "&x" is mapped.
            result = Regex.Replace(layoutSource, @"\W(\w+)\W", (new ControlMatchEvaluator(controlNameTransformationMap)).Evaluator);
            result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", (new ControlMatchEvaluator(varAsControlNameTransformationMap)).Evaluator, RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", (new ControlMatchEvaluator(variableNameTransformationMap)).Evaluator);
            result = Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", (new ControlMatchEvaluator(eventNameTransformationMap)).Evaluator);
            result = RemoveUnneededSlots(result, content);
            return result;
        }

        // Conditional slots exist only for grids, so content without a grid gets its source back
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }

            return eventSource;
        }

        // Removes the GridHasRowSelection slot when the content has no row selection, and the
        // GridHasGridAssociatedActions slot when it has no actions. Both may be removed.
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

        // Convenience overload that throws away the auxiliary map. The auxiliary entries still
        // reach variableNameMap, because the full overload copies them there.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the maps in a fixed order: user region, grid, content children, then auxiliary
        // variables. The abstract-form and HTML-form passes then map only control names that are
        // still missing, so the specific mappings made earlier win. The maps must start empty of
        // these keys, because Add throws on a duplicate user-region name or on an auxiliary
        // variable that is already mapped.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            BaseDesignerNode gridParent = this.GetChildByType<LayoutDefinitionUIElementsNode>(); //Don't remove.  This forces generator initilization
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (KeyValuePair<string, string> entry in auxiliarVariablesMap)
            {
                variableNameMap.Add(entry.Key, entry.Value);
            }

            // Reparses the stored form, so the fallback names come from the saved layout.
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
            this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only grid content adds the Grid control and the Selected variable. Both sides of the
        // variable entry are written with "&", for example "&" plus the Selected name mapping to
        // "&IsSel".
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Each content node adds its own entries against the UI elements definition.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode gridContentParent = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode item in content.GetContentNodes())
            {
                item.AddControlsToTransformationMap(gridContentParent, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Uses the indexer, so a later auxiliary variable silently replaces an earlier entry for
        // the same "&" name.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable layoutVariable in this.GetAuxiliarVariables())
            {
                variableNameMap["&" + layoutVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(layoutVariable.Name);
            }
        }

        // Every element in the document with a non-empty controlName gets a generated name from
        // the content, unless that name is already mapped.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm) {
            foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                {
                    controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
                }
            }
        }

        // Maps ControlName values through the content and id values as the parent's internal name
        // plus "_" plus the id; for example, parent P and id btn give P_btn. The ContainsKey
        // checks make the passes after the first one add nothing, and a form with no html element
        // adds no entries at all.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (var htmlNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
                    {
                        controlNameMap[controlNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + controlNode.Attributes["id"].Value;
                    }
                }
            }
        }

        // Splits the class attribute of the first grid table on spaces and drops empty pieces, so
        // "a  b" yields "a" and "b". It returns an empty sequence when there is no table, no class
        // attribute or an empty value.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if (node != null)
            {
                if (node.Attributes != null && node.Attributes["class"] != null)
                {
                    string cssClassString = node.Attributes["class"].Value;

                    if (!string.IsNullOrEmpty(cssClassString))
                    {
                        return cssClassString.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                    }
                }
            }

            return Enumerable.Empty<string>();
        }

        // Reads the controlName of the first grid table in the stored form and returns its
        // generated name from the full control map. The table must exist and its name must be in
        // the map, or the final dictionary lookup throws.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            Dictionary<string, string> controlNameTransformationMap;
            Dictionary<string, string> variableNameTransformationMap;
            Dictionary<string, string> varAsControlNameTransformationMap;

            string controlName = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table")?.Attributes["controlName"]?.Value;

            controlNameTransformationMap = new Dictionary<string, string>();
            variableNameTransformationMap = new Dictionary<string, string>(); //Don't remove.  This dictionary will be used just to get data from base
            varAsControlNameTransformationMap = new Dictionary<string, string>(); //Don't remove.  This dictionary will be used just to get data from base
            this.GetControlsAndVariablesTransformationMap(content, controlNameTransformationMap, variableNameTransformationMap, varAsControlNameTransformationMap);

            return controlNameTransformationMap[controlName];
        }

        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            List<string> layoutGeneratedVariables = this.LastGeneratedVariables();
            // Auxiliary variables are the object's variables that are neither standard nor in
            // LastGeneratedVariables. The filter is lazy, but the list of generated names is taken
            // when this method is called.
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Each call parses the stored editable form into a new document, so callers may change the
        // result without touching the part. The result is null when the form has no user region.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument document;

            document = new XmlDocument();
            document.LoadXml(((KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<WebFormPart>().EditableContent);

            return document.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        // Sets the Value next to the Name whose text is propName, or appends a new Property.
        // Unlike SetCustomProperty, it appends only to a Properties element at the document root.
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            XmlNode propertyNode = doc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (propertyNode != null)
            {
                propertyNode.InnerText = propValue;
                return;
            }

            XmlNode elementProperty = doc.CreateNode(XmlNodeType.Element, "Property", null);
            XmlNode elementName = doc.CreateNode(XmlNodeType.Element, "Name", null);
            XmlNode elementValue = doc.CreateNode(XmlNodeType.Element, "Value", null);
            elementName.InnerText = propName;
            elementValue.InnerText = propValue;
            elementProperty.AppendChild(elementName);
            elementProperty.AppendChild(elementValue);
            doc.SelectSingleNode("/Properties").AppendChild(elementProperty);
        }

        // Creates the attribute when it is missing and then sets its value, so the call works
        // whether or not the attribute already exists.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }

            node.Attributes[name].Value = value;
        }

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
