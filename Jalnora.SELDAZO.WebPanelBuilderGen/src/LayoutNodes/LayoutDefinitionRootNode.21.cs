/*
 * Root node of a dynamic layout in the web panel designer. It validates the layout and builds the
 * abstract web form the designer edits: a user region, plus a section holding controls not yet
 * placed. For collection-grid layouts it also adds a Boolean selection variable and method stubs.
 * At generation time it reloads the stored form and builds maps from layout control, variable and
 * event names to the names an instance needs, then rewrites a fresh copy of the user region for
 * grid or detail use. Each embedded HTML form goes to a processor that returns its new form id,
 * and the same maps drive the regex rewriting of event source in GetMappedSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.UDMAccess;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using System.IO;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Artech.Architecture.Common.Events;
using Artech.Common.Event;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Parts.Commons;
using LanviRa.Utils;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.ObjectsOutputTab;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The first argument of each MethodDefAttribute is an id that GetMethod switches on.
    // "Selected", "Grid", "GridTable", "MainTable", "UserRegion" and "UnusedItemsSection" are the
    // ids passed to GetControlNameFromId and GetVariableNameFromId throughout the class.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Selected", VariableVisibilityType_Enum.HiddenNonEditable, "Selected_{InternalName}")]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Service, ControlVisibilityType_Enum.Visible, "UnusedItemsSection")]
    [ControlDef("Grid", ControlType_Enum.Service, ControlVisibilityType_Enum.Visible, "Grid")]
    [ControlDef("GridTable", ControlType_Enum.Service, ControlVisibilityType_Enum.Visible, "GridTable")]
    [ControlDef("MainTable", ControlType_Enum.Service, ControlVisibilityType_Enum.HiddenNonEditable, "MainTable_{InternalName}", false)]
    [ControlDef("UserRegion", ControlType_Enum.Service, ControlVisibilityType_Enum.Visible, "UserRegion")]
    [MethodDefAttribute("Start", MethodType_Enum.Service, MethodVisibilityType_Enum.PubliclyEditable, "Start")]
    [MethodDefAttribute("Refresh", MethodType_Enum.Service, MethodVisibilityType_Enum.PubliclyEditable, "Refresh")]
    [MethodDefAttribute("Load", MethodType_Enum.Service, MethodVisibilityType_Enum.PubliclyEditable, "Load")]
    [MethodDefAttribute("RefreshGridPanelActions", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'RefreshGridActions({InternalName})'")]
    [MethodDefAttribute("MultirowItemSelectedSubroutine", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'ProcessSelection({InternalName})'")]
    [MethodDefAttribute("DisplaySingleActions", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'DisplaySingleActions({InternalName})'")]
    [MethodDefAttribute("HideSingleActions", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'HideSingleActions({InternalName})'")]
    [MethodDefAttribute("DisplayPersistentActions", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'DisplayPersistentActions({InternalName})'")]
    [MethodDefAttribute("HideMultipleActions", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'HideMultipleActions({InternalName})'")]
    [MethodDefAttribute("UpdatePagingControls", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'UpdatePagingControls({InternalName})'")]
    [MethodDefAttribute("LoadGridState", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'LoadGridState({InternalName})'")]
    [MethodDefAttribute("SaveGridState", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'SaveGridState({InternalName})'")]
    [MethodDefAttribute("UserPagingFirst", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'U_PagingFirst({InternalName})'")]
    [MethodDefAttribute("UserPagingNext", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'U_PagingNext({InternalName})'")]
    [MethodDefAttribute("UserPagingPrevious", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'U_PagingPrevious({InternalName})'")]
    [MethodDefAttribute("UserPagingLast", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'U_PagingLast({InternalName})'")]
    [MethodDefAttribute("SubGridSearch", MethodType_Enum.General, MethodVisibilityType_Enum.PrivatelyEditable, "'U_Search({InternalName})'")]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator,
        IVariablesGenerator,
        IMethodsGenerator,
        INodeIsVisibleProperty
    {
        // Shows the Title when one is set; a null or empty Title falls back to the base caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                    return base.InternalCaption;
                else
                    return this.Title;
            }
        }

        // Stored in the node's property bag under the same name. When unset, GetDefaultValue
        // derives it from the model, and IsVisibleProperty keeps it out of view.
        [Category("Web Form Generation")]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(WebFormGenerators_Enum.Bootstrap)]
        [NodePropertyDefinition()]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return this.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { this.SetPropertyValue("WebFormGenerator", value); }
        }

        // Defaults resolved by the base class win. Only WebFormGenerator is resolved here; any
        // other name the base leaves unresolved raises WebPanelDesignerException carrying the
        // property name and this node's path.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            switch (propertyName)
            {
                case "WebFormGenerator":
                    // Example: a model whose web form defaults are responsive yields Bootstrap;
                    // any other model yields Legacy.
                    bool isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                    value = isResponsive ? WebFormGenerators_Enum.Bootstrap : WebFormGenerators_Enum.Legacy;
                    return true;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Every property is visible except WebFormGenerator, the single name that returns false.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "WebFormGenerator":
                    return false;
                default:
                    break;
            }
            return true;
        }


        protected override bool InternalValidateData(OutputMessages output)
        {
            // The && short-circuits, so the folder location is checked only when the layout
            // already has components.
            return ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // Walks up from the designer's object through its Parent chain looking for the
        // DesignerLayouts folder. Example: an object inside folder X, which sits inside
        // DesignerLayouts, matches on the second step when obj becomes X's parent.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject obj = (KBObject)this.FormDesignerPart.KBObject;
            Folder designerLayouts = Folder.Get(obj.Model, new QualifiedName("DesignerLayouts"));
            // A model without a DesignerLayouts folder has no location rule to check.
            if (designerLayouts == null)
                return true;
            while (obj != null)
            {
                if (obj.Key == designerLayouts.Key)
                    return true;
                obj = obj.Parent;
            }
            // Reached only when the Parent chain ends in null without meeting the folder; the
            // object's name is reported through output.
            output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
            return true;
        }

        // A missing UI elements node, or one without children, is reported at warning level, yet
        // the method returns false, which also stops InternalValidateData before the location
        // check.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            else
                return true;
        }

        #region INodeGenerateAbstractWebForm Members

        // Assembles the designer's abstract form as one GxMultiForm string. Form 1 holds MainTable
        // with two rows: the first is the user region, the second the unused-items section. Any
        // HTML forms the region refers to are appended after form 1 closes.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {

            StringBuilder sb = new StringBuilder();
            // Set by AppendDynamicLayoutContent to the stored user region table, or to null when
            // the part has none. The unused section and the HTML form copying both read it, so the
            // region has to be appended first.
            XmlNode contentContainer;
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">");
            sb.Append("<Form id=\"1\" type=\"layout\">");
            sb.Append("<detail>");
            {
                sb.Append(WebLayoutHelper.BeginLayout());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                AppendUnusedControlsContent(sb, webFormPart, contentContainer);
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndLayout());
            }
            sb.Append("</detail>");
            sb.Append("</Form>");
            // Runs after </Form> so the copied HTML Form elements become siblings of form 1 inside
            // GxMultiForm.
            AppendLayoutsUsedInUserRegion(sb, contentContainer);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // For every html element below the region, copies the Form element from the same document
        // whose id equals that element's formId. A null region appends nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            // Handle HTML / Web Component controls
            if (node != null)
            {
                foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        // Builds the row of controls not yet placed in the user region. contentContainer, and the
        // HTML forms it references, let each element tell which of its controls are already in
        // use.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = this.GetHtmlForms(contentContainer);

            // The Selected variable is offered only for collection-grid layouts. It is offered
            // only while it appears neither in the region's data elements nor in any referenced
            // HTML form's gxAttribute elements; a null region counts as not placed.
            if (this.LayoutType == DynamicLayoutTypeEnum.CollectionGrid
                && contentContainer?.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null
                && !htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // labelPosition None writes the variable without a caption next to it.
                properties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, properties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Only UI element children implementing IDynamicLayoutDefinitionNode contribute, each
            // appending its own unused controls into this row.
            foreach (IDynamicLayoutDefinitionNode node in from n in uiElementsNode.Children where n is IDynamicLayoutDefinitionNode select n)
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the Form elements referenced by html elements below the container, in document
        // order; a null container gives an empty list.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> result = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
                {
                    result.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
                }
            }
            return result;
        }

        #endregion
        #region INodeGenerateWebForm Members

        // XPath for data elements bound to the Selected variable, which is referenced with a
        // leading ampersand: for a variable name V the expression is .//data[@attribute="&V"].
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // The same variable as it appears inside HTML forms, where the gxAttribute element carries
        // the reference in AttID.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // Locates the user region table by its control name; every form read and transformation in
        // this class starts from the node it selects.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
            }
        }

        // Matches grid elements by the layout's Grid control name, the name
        // ApplyGridSpecificTransformations later replaces with the instance's one.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
            }
        }

        // Reuses the stored user region when the passed part's editable content has one, and
        // otherwise writes an empty responsive region. node reports which case applied, so the
        // later steps can inspect the stored region.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);

            // The XPath starts from the whole document, so the first matching region anywhere in
            // the stored content is taken.
            node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);

            // Handle LayoutType
            DynamicLayoutTypeEnum layoutType = this.LayoutType;

            if (node != null)
            {
                // A collection-grid layout whose stored region lacks the named grid stops the
                // build, with the grid's control name in the message.
                if (layoutType == DynamicLayoutTypeEnum.CollectionGrid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // A new collection-grid region starts with the grid wrapping a GridTable that
                // holds one empty row. That grid/table shape is what the grid transformations and
                // AddInvisibleAttributes look for.
                if (layoutType == DynamicLayoutTypeEnum.CollectionGrid)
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

        // The concrete web form is always empty; the layout contributes only through its abstract
        // form.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        #endregion

        #region IVariablesGenerator Members

        // A lazy iterator. Only collection-grid layouts yield one Boolean variable registered
        // under the id "Selected"; any other layout type produces an empty sequence.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable @var = null;

            // Handle LayoutType
            DynamicLayoutTypeEnum layoutType = this.LayoutType;

            if (layoutType == DynamicLayoutTypeEnum.CollectionGrid)
            {
                @var = new Variable(varPart);
                @var.Type = eDBType.Boolean;
                yield return new FormVariable(@var, "Selected");
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // Returns placeholder text per method id: Start and Refresh always get a comment, while
        // Load and the grid helper subroutines get text only for collection grids. Null means no
        // code for that method, and ids not listed go to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodName = (string)method.InternalId;

            // Handle LayoutType
            DynamicLayoutTypeEnum layoutType = this.LayoutType;

            // Decide how to generate each method based on the layoutType
            switch (methodName)
            {
                case "Start":
                case "Refresh":
                    // The method type is formatted into the text; for example, Service gives "Code
                    // in this Service will be included...".
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

                case "Load":
                    if (layoutType == DynamicLayoutTypeEnum.CollectionGrid)
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    return null;

                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "HideSingleActions":
                case "DisplayPersistentActions":
                case "HideMultipleActions":
                case "UpdatePagingControls":
                case "UMultirowItemSelected":
                case "LoadGridState":
                case "SaveGridState":
                case "SaveGridSettings":
                case "UserPagingFirst":
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "UserPagingLast":
                case "MultirowItemSelectedSubroutine":
                case "RefreshGridPanelActions":
                case "SubGridSearch":
                    if (layoutType == DynamicLayoutTypeEnum.CollectionGrid)
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    return null;

                default:
                    return base.GetMethod(method);
            }
        }

        #endregion

        // Parses the object's Events part source and asks the base for the layout-generated events
        // found in it. Returns the source of the event whose InternalId equals eventId, or null
        // when none matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            var eventLines = CodeFragment.GetParsedEventLines(((KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> layoutEvents = this.GetEventsPartGeneratedEvents(eventLines);
            MethodDefAttribute method = layoutEvents.Keys.FirstOrDefault(def => (string)def.InternalId == eventId);

            return method != null ? layoutEvents[method].Source : null;
        }


        // No parameters are generated for layout methods, and KeepUserParameters below never keeps
        // parameters a user wrote.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // The customizable fields are the internal names of every UI element child, in child
        // order.
        public override List<string> GetCustomizableContentFields()
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            List<string> result = new List<string>();

            foreach (BaseDesignerNode node in uiElementsNode.Children)
            {
                result.Add(node.InternalName);
            }
            return result;
        }

        // Null when there is no events node or no event child with that MethodName; the first
        // match wins when several share it.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            return eventsNode?.Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Same filter, returning every event child, or an empty sequence when there is no events
        // node.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            return eventsNode == null ? Enumerable.Empty<LayoutDefinitionEventNode>() : eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        #region Generator GridAbstractWebForm

        // Works on a freshly parsed copy of the stored user region, so the stored form stays
        // untouched; returns the transformed XML.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();

            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return node.OuterXml;
        }

        // Order matters. The name maps come first, built from the untouched stored form, and grid
        // settings are applied while the grid still has its layout name. Variables are renamed,
        // each content node transforms its slots, and slots the instance does not use are removed.
        // Only then are controls and events namespaced, so earlier XPath lookups by layout names
        // still match. HTML forms are registered after all rewriting, and invisible attributes are
        // added last into the grid's table.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // Keys are the formId values under node; the values are Form elements of the same
            // document, which the steps below edit in place.
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The indexer relies on the Grid entry that AddControlTransformationsForGrids adds
            // when the content implements a grid. Unique is passed only when the content asks for
            // it.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")],
                gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(),
                shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap,
                content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            UpdateHtmlForms(node, htmlFormNodes, processor);

            AddInvisibleAttributes(node, content);
        }

        // A layout slot is unused when no content node names it in LayoutSlotName. The attribute
        // tables and action controls of such slots are removed from the abstract form and from
        // every HTML form. Example: with slots A and B and content naming only A, B's elements go.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();

            var layoutAttributes = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));

            foreach (LayoutDefinitionAttributesNode atts in layoutAttributes)
            {
                foreach (XmlNode att in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(att);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode att in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(att);
                    }
                }
            }

            var layoutActions = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));

            foreach (LayoutDefinitionActionNode atts in layoutActions)
            {
                foreach (XmlNode att in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(att);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode att in htmlForm.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(att);
                    }
                }
            }

            // Removal waits until all searches are done, so the node lists being walked are not
            // changed while the loops run.
            foreach (XmlNode n in nodesToRemove)
            {
                n.ParentNode.RemoveChild(n);
            }
        }

        // Content decides which attributes and variables must be present but hidden, given the
        // variable slots the stored form actually places. If any exist, they go into a hidden
        // section inside a new row appended to the first grid/table; nothing is added when that
        // table is absent.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();

            IEnumerable<string> invisibleAtts = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAtts) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                XmlNode bottomTable = node.SelectSingleNode(".//grid/table");

                if (bottomTable != null)
                {
                    StringBuilder invisibleSb = new StringBuilder();
                    invisibleSb.Append(WebLayoutHelper.BeginTableRow());
                    invisibleSb.Append(WebLayoutHelper.BeginTableCell());
                    invisibleSb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

                    foreach (string att in invisibleAtts)
                    {
                        invisibleSb.Append(WebLayoutHelper.BeginSectionItem());
                        invisibleSb.Append(WebLayoutHelper.Attribute(att));
                        invisibleSb.Append(WebLayoutHelper.EndSectionItem());
                    }

                    foreach (string att in invisibleVariables)
                    {
                        invisibleSb.Append(WebLayoutHelper.BeginSectionItem());
                        invisibleSb.Append(WebLayoutHelper.Variable(att));
                        invisibleSb.Append(WebLayoutHelper.EndSectionItem());
                    }

                    invisibleSb.Append(WebLayoutHelper.EndSection());
                    invisibleSb.Append(WebLayoutHelper.EndTableCell());
                    invisibleSb.Append(WebLayoutHelper.EndTableRow());

                    XmlDocument doc = new XmlDocument();
                    // The snippet is one table row, so it parses with a single root. It is then
                    // imported, because a node from another XmlDocument cannot be appended
                    // directly.
                    doc.LoadXml(invisibleSb.ToString());

                    bottomTable.AppendChild(bottomTable.OwnerDocument.ImportNode(doc.DocumentElement, true));
                }
            }
        }

        // Lazy. Checks the stored form rather than the node being transformed, and yields the
        // internal name of each variable node placed either in the region or in one of its HTML
        // forms.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);

            foreach (LayoutDefinitionVariableNode variableNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variableNode.InternalName;
                }
            }
        }

        // Every content node first transforms the abstract region; then each HTML form in turn
        // receives every content node.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode cn in contentNodes)
            {
                cn.ApplyTransformation(node, uiElementsNode);
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode cn in contentNodes)
                {
                    cn.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
                }
            }
        }

        // Renames the grid, then sets its collection, rewrites its custom properties XML, and sets
        // rows, data selector and selection variable. A missing grid throws, naming the object and
        // the grid control name.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            XmlNode gridElementNode = node.SelectSingleNode(this.GridXpathSearchExpression);
            if (gridElementNode == null)
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, ((KBObjectPart)this.FormDesignerPart).KBObject.Name, GetControlNameFromId("Grid")));
            // Unless the new name equals the layout's, the grid stops matching
            // GridXpathSearchExpression from here on.
            gridElementNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridElementNode, "collection", gridSDTCollection);
            }

            // Starts empty and ends up holding either the edited copy of the existing properties
            // or a bare Properties root.
            XmlDocument customPropertiesDocument = new XmlDocument();

            // Existing custom properties are copied after variable renaming. Each key is replaced
            // both raw and XML-escaped ('&' written as "&amp;") because the property XML is stored
            // inside an attribute value and may have either form. The replacement is plain
            // substring matching, so a variable whose name is a prefix of another can rewrite part
            // of the longer one.
            if (gridElementNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customPropertiesContent = gridElementNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (var variablePair in variableNameMap)
                {
                    customPropertiesContent = customPropertiesContent.Replace(variablePair.Key, variablePair.Value);
                    customPropertiesContent = customPropertiesContent.Replace(variablePair.Key.Replace("&", "&amp;"), variablePair.Value.Replace("&", "&amp;"));
                }

                XmlDocument cpd = new XmlDocument();
                cpd.LoadXml(customPropertiesContent);
                // Column counts per breakpoint are written only when custom properties already
                // existed; a new bare Properties root does not receive them.
                SetCustomProperty(cpd, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(cpd, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(cpd, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(cpd, "multi_columns_lg", columnsLarge.ToString());
                customPropertiesDocument.InnerXml = cpd.OuterXml;
            }
            else
            {
                customPropertiesDocument.InnerXml = "<Properties></Properties>";
            }

            // A null or empty orders string leaves any existing ControlOrder as it was, while
            // ControlWhere is written in every case.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(customPropertiesDocument, "ControlOrder", orders);
            }

            SetProperty(customPropertiesDocument, "ControlWhere", conditions);

            // Example: pagingMode "InfiniteScrolling" with scrollBar "Form" stores
            // InfiniteScrolling 1 and ScrollBar 1, and any other scrollBar gives ScrollBar 0. Any
            // other paging mode stores InfiniteScrolling 0 and leaves ScrollBar untouched.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(customPropertiesDocument, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    SetProperty(customPropertiesDocument, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(customPropertiesDocument, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(customPropertiesDocument, "InfiniteScrolling", 0.ToString());
            }

            // Skipped both when no unique is passed and when the one passed carries no Data.
            if (unique?.Data != null)
            {
                SetProperty(customPropertiesDocument, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
            }

            // The properties document is serialized back into the grid attribute as one string,
            // which is why ampersands can appear escaped when it is read.
            SetXmlProperty(gridElementNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesDocument.OuterXml);

            // maxRows is stored as its decimal text, so 10 becomes "10".
            SetXmlProperty(gridElementNode, "rows", maxRows.ToString());

            if (dataSelector != null)
            {
                SetXmlProperty(gridElementNode, "dataSelector", new Jalnora.Architecture.Common.Objects.KBObjectReference(dataSelector).ToString());
                // Parameters are joined with commas, so { "a", "b" } becomes "a,b".
                SetXmlProperty(gridElementNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            UpdateMultirowSelectVariable(gridElementNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Updates the Value next to the first Property whose Name text equals propName, or else
        // appends a new Property with Name and Value under the first Properties element. Example:
        // "multi_columns_xs" with "2" either replaces the existing value or adds
        // <Property><Name>multi_columns_xs</Name><Value>2</Value></Property>.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode prop;
            if ((prop = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']")) != null)
            {
                prop.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }

            XmlNode propertiesNode = customPropDoc.SelectSingleNode("//Properties");

            XmlNode propertyNode = customPropDoc.CreateElement("Property");

            XmlNode nameNode = customPropDoc.CreateElement("Name");
            nameNode.InnerText = propName;

            XmlNode valueNode = customPropDoc.CreateElement("Value");
            valueNode.InnerText = value;

            propertyNode.AppendChild(nameNode);
            propertyNode.AppendChild(valueNode);

            propertiesNode.AppendChild(propertyNode);
        }

        // With row selection, every reference to the layout's Selected variable in the grid and in
        // the HTML forms is pointed at the instance's variable, and finding none is an error.
        // Without row selection, every such reference is removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key exists when AddControlTransformationsForGrids ran for grid content. It
                // maps "&" plus the layout variable name to "&" plus the content's selection
                // variable.
                string selectedVariableName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
                bool replaced = false;
                foreach (XmlNode selNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selNode.Attributes["attribute"].Value = selectedVariableName;
                    replaced = true;
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selNode in htmlNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selNode.Attributes["AttID"].Value = selectedVariableName;
                        replaced = true;
                    }
                }

                // The message names the designer's object.
                if (!replaced)
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((KBObjectPart)this.FormDesignerPart).KBObject.Name));
            }
            else
            {
                foreach (XmlNode selNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selNode.ParentNode.RemoveChild(selNode);
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selNode in htmlNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selNode.ParentNode.RemoveChild(selNode);
                    }
                }
            }
        }
        #endregion

        #region Generator DetailAbstractWebForm

        // Same pattern as the grid path: a fresh copy of the stored region, with the WebFormNode
        // serving as the HTML form processor.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();

            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

            return node.OuterXml;
        }

        // A subset of the grid steps, with no grid settings, no removal of unused slots and no
        // invisible section. Maps are still built before any rewriting, and names are still
        // namespaced before the HTML forms are registered.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            this.GetChildByType<LayoutDefinitionUIElementsNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Keys and values carry the leading ampersand, so "&Aux" mapped to "&P_Aux" rewrites both
        // data attribute="&Aux" and gxAttribute AttID="&Aux".
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> item in auxiliarVariablesMap)
            {
                foreach (XmlNode dNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", item.Key)))
                {
                    dNode.Attributes["attribute"].Value = item.Value;
                }

                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attNode in htmlNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", item.Key)))
                    {
                        attNode.Attributes["AttID"].Value = item.Value;
                    }
                }
            }
        }

        // Rewrites names attribute by attribute. Abstract form elements use controlName and
        // onClickEvent; HTML form elements use eventGX, Event, ControlName and id, with the
        // control map supplying both ControlName and id values. Each pair is applied in turn, in
        // dictionary order.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> item in controlNameMap)
            {
                foreach (XmlNode n in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", item.Key)))
                {
                    WebLayoutHelper.SetProperty(n, "controlName", item.Value);
                }
            }

            foreach (KeyValuePair<string, string> item in layoutEventsMap)
            {
                foreach (XmlNode n in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", item.Key)))
                {
                    WebLayoutHelper.SetProperty(n, "onClickEvent", item.Value);
                }
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                // Event Values
                foreach (var item in layoutEventsMap)
                {
                    foreach (XmlNode n in htmlFormNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(n, "eventGX", item.Value);
                    }
                    foreach (XmlNode n in htmlFormNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(n, "Event", item.Value);
                    }
                }

                // ControlName Values
                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode n in htmlFormNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(n, "ControlName", item.Value);
                    }
                }

                // Id Values
                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode n in htmlFormNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(n, "id", item.Value);
                    }
                }
            }
        }

        // Each HTML form's inner XML is handed to the processor, which returns the id it now lives
        // under, and the matching html element's formId is rewritten to that id. Example: formId
        // "2" registered as 5 becomes "5".
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> item in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + item.Key + "\"]");

                int newFormId = processor.AddHTMLFormSection(item.Value.InnerXml);

                htmlNode.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Maps each formId to its Form element; two html elements with the same formId make
        // Dictionary.Add throw ArgumentException.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> result = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                result.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            }
            return result;
        }

        #endregion

        // Rewrites layout event source for an instance in four regex passes. Bare words go through
        // the control map, &variable.property through the variable-as-control map, remaining
        // &variables through the variable map, and Do calls with a quoted name through the method
        // name map. Conditional slots the content does not need are stripped afterwards.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            var controlMap = new Dictionary<string, string>();
            var variableMap = new Dictionary<string, string>();
            var variableAsControlMap = new Dictionary<string, string>();

            var newLayoutSource = "";

            GetControlsAndVariablesTransformationMap(content, controlMap, variableMap, variableAsControlMap);

            var methodNameMap = content.GetMethodNameTransformationMap(this);

            // The pattern needs a non-word character on each side, so a name at the very start or
            // end of the source is not matched.
            newLayoutSource = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlMap).Evaluator);
            // Matched case-insensitively against the web control property names joined into one
            // alternation.
            newLayoutSource = Regex.Replace(newLayoutSource, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(variableAsControlMap).Evaluator, RegexOptions.IgnoreCase);
            newLayoutSource = Regex.Replace(newLayoutSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableMap).Evaluator);
            // Matches Do, whitespace, then a name in single or double quotes, written as \x27 and
            // \x22.
            newLayoutSource = Regex.Replace(newLayoutSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            newLayoutSource = RemoveUnneededSlots(newLayoutSource, content);

            return newLayoutSource;
        }

        // Only grid content has conditional slots to remove; other source is returned unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            else
                return eventSource;
        }

        // Example: grid content with no row selection and no actions loses both the
        // GridHasRowSelection and the GridHasGridAssociatedActions slots.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string modifiedEventSource = eventSource;

            if (!content.HasRowSelection())
                modifiedEventSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", modifiedEventSource);

            if (!content.HasActions())
                modifiedEventSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", modifiedEventSource);

            return modifiedEventSource;
        }

        // Overload that discards the auxiliary variable map; those variables still land in
        // variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the maps in priority order: the user region, then the grid and Selected variable,
        // then each content node's mappings, then auxiliary variables. Abstract form and HTML form
        // names come last, and only for names not yet mapped.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            this.GetChildByType<LayoutDefinitionUIElementsNode>();

            // Uses Add, so a map that already holds the user region name throws.
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            // Merged with Add, so an auxiliary variable key already mapped by a content node
            // throws ArgumentException.
            foreach (var item in auxiliarVariablesMap)
            {
                variableNameMap.Add(item.Key, item.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());

                // Index assignment, so any earlier Selected mapping is overwritten.
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode cn in content.GetContentNodes())
            {
                cn.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            IEnumerable<Variable> variables = GetAuxiliarVariables();
            foreach (Variable @var in variables)
            {
                // Example: auxiliary variable Aux maps "&Aux" to "&" followed by the content's
                // generated name for Aux.
                variableNameMap["&" + @var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(@var.Name);
            }
        }

        // Every non-empty controlName in the stored form that is not yet mapped gets the content's
        // generated name, so mappings made earlier take precedence.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode nameNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(nameNode.Attributes["controlName"].Value))
                {
                    controlNameMap[nameNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(nameNode.Attributes["controlName"].Value);
                }
            }
        }

        // For each html element, the whole stored form is scanned for ControlName and id values.
        // Because existing keys are skipped, scans after the first add nothing, and a form without
        // html elements adds nothing here.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode nameNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode controlNameNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNameNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[controlNameNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNameNode.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode idNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(idNode.Attributes["id"].Value))
                    {
                        // Ids are prefixed with the parent node's internal name, so parent P with
                        // id btn becomes P_btn.
                        controlNameMap[idNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + idNode.Attributes["id"].Value;
                    }
                }
            }


        }

        // CSS classes on the first grid/table of the stored form, split on spaces with empty
        // entries dropped: "row  card " gives row and card. No table or no class gives an empty
        // sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode bottomTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if (bottomTable != null && bottomTable.Attributes != null && bottomTable.Attributes["class"] != null)
            {
                string classes = bottomTable.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classes))
                {
                    return classes.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return Enumerable.Empty<string>();
        }

        // Looks up the first grid/table's controlName in a freshly built map; a null or unmapped
        // key makes the dictionary indexer throw.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode bottomTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            string key = bottomTable?.Attributes["controlName"]?.Value;

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            return controlNameMap[key];
        }

        // Lazily filters the object's variables down to those that are not standard and not listed
        // by LastGeneratedVariables.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            IEnumerable<string> layoutGeneratedVariables = this.LastGeneratedVariables();
            return from variable in ((KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<VariablesPart>().Variables
                   where !layoutGeneratedVariables.Contains(variable.Name) && !variable.IsStandard
                   select variable;
        }

        // Parses the object's stored web form on every call, so each caller gets an independent
        // document. Returns the user region table, or null when the form has none.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(((KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<WebFormPart>().EditableContent);
            return document.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        // Same update-or-append as SetCustomProperty, but a new Property goes only under a root
        // Properties element. The casts require an XmlDocument and string name and value.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlDocument document = (XmlDocument)doc;
            XmlNode valueNode = document.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (valueNode != null)
            {
                valueNode.InnerText = (string)propValue;
                return;
            }
            XmlNode propertiesNode = document.SelectSingleNode("/Properties");
            XmlNode propertyNode = document.CreateNode(XmlNodeType.Element, "Property", null);
            XmlNode nameNode = document.CreateNode(XmlNodeType.Element, "Name", null);
            nameNode.InnerText = (string)propName;
            XmlNode newValueNode = document.CreateNode(XmlNodeType.Element, "Value", null);
            newValueNode.InnerText = (string)propValue;
            propertyNode.AppendChild(nameNode);
            propertyNode.AppendChild(newValueNode);
            propertiesNode.AppendChild(propertyNode);
        }

        // Creates the attribute when missing, then sets it, so an existing value is overwritten.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            XmlAttribute attr = null;
            if (node.Attributes[name] == null)
            {
                attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
