/*
 * Builds and rewrites the XML web form of a dynamic layout root node. GetAbstractWebForm first
 * validates nothing itself; it wraps the user region found in the object's web form part, or an
 * empty placeholder, in a main table, adds an unused-items section, and appends the html Form
 * sections that the region references. The grid and detail paths each parse a fresh copy of the
 * stored form and build control, variable and auxiliary-variable name maps from an ILayoutContent.
 * They then apply variable, instance, removal and renaming steps to that copy, and hand each html
 * Form's markup to an IHTMLFormProcessor, whose new form ids are written back. GetMappedSource
 * applies the same maps to event source text through regular expressions, and the stored web form
 * part is only read here.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // Each id used below with GetControlNameFromId or GetVariableNameFromId (UserRegion, Grid,
    // GridTable, MainTable, UnusedItemsSection, Selected) appears in one of these attributes, next
    // to most of the method ids that GetMethod answers for.
    [ControlDef("UserRegion", ControlType_Enum.Any, ControlVisibilityType_Enum.Visible, "UserRegion", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Any, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
    [ControlDef("Grid", ControlType_Enum.Any, ControlVisibilityType_Enum.Visible, "Grid", true)] //required to set the grid name exactly as it is on the layout
    [ControlDef("GridTable", ControlType_Enum.Any, ControlVisibilityType_Enum.Visible, "GridTable", true)] //required to set the grid name exactly as it is on the layout
    [VariableDef("Selected", VariableVisibilityType_Enum.Prefix, "Selected_{InternalName}", true)]
    [ControlDef("MainTable", ControlType_Enum.Any, ControlVisibilityType_Enum.Prefix, "MainTable_{InternalName}", false)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("Load", MethodType_Enum.Standard, MethodVisibilityType_Enum.Visible, "Load", true)]
    [MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Visible, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Visible, "Refresh", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'LoadGridState({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'SaveGridState({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'U_Search({InternalName})'", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("HideSingleActions", MethodType_Enum.Extended, MethodVisibilityType_Enum.Prefix, "'HideSingleActions({InternalName})'", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // The Title wins when it has text; a null or empty Title falls back to the base caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                    return base.InternalCaption;

                return this.Title;
            }
        }

        #region  New Properties

        /// <summary>
        /// Get or set the host web form generator
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.GeneXus)]
        [NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        #endregion

        #region GetDefaultValue
        // The base resolver is asked first, so any property it knows never reaches the checks
        // below.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            // WebFormGenerator is the only property this override resolves itself.
            if (propertyName == "WebFormGenerator")
            {
                // A responsive model yields the same value named in the DefaultValue attribute
                // above; any other model yields Legacy.
                var responsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                value = responsive ? WebFormGenerators_Enum.GeneXus : WebFormGenerators_Enum.Legacy;
                return true;
            }
            // Every other property name the base did not resolve ends here as an exception
            // carrying the name and this node's Path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }
        #endregion

        #region IsVisibleProperty
        // Returns false only for WebFormGenerator and true for every other name, so that one
        // property is reported as not visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Validate Data
        // The && short-circuits, so the folder check runs only after the components check has
        // passed.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateComponentsPresence(output) &&
                    ValidateObjectLocation(output);
        }

        // Adds at most a warning and returns true in every case, so the object's location can
        // never make validation fail.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject o = this.FormDesignerPart.KBObject;
            // When no DesignerLayouts folder exists the ancestor walk is skipped and no warning is
            // possible.
            Folder folder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (folder != null)
            {
                // Climbs the Parent chain from the layout object; the loop stops either at the
                // folder or at null after passing the root.
                while (o != null && o.Key != folder.Key)
                    o = o.Parent;

                // Reaching null means the folder was not among the object's ancestors, which is
                // reported as a warning, not an error.
                if (o == null)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning,
                        new FormDesignerPosition(this)));
                }
            }
            return true;
        }

        // A missing UI elements child and an empty one are treated the same: both add an error and
        // fail validation.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode ui = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (ui == null || ui.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #endregion

        #region Generation

        // Emits the layout's abstract form in four stages: a fixed GxMultiForm and Form wrapper, a
        // main table whose first row holds the user region, a second row holding the unused-items
        // section, and finally the html Forms referenced from the user region.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Form id 1 matches rootId; the html Form sections added by
            // AppendLayoutsUsedInUserRegion become its siblings inside GxMultiForm, after the
            // detail closes.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            XmlNode userRegion;
            // The user region node found here feeds both later stages, so this call must run
            // before the unused-items row and the trailing Form sections are written. It stays
            // null when the stored form has no user region.
            AppendDynamicLayoutContent(sb, webFormPart, out userRegion);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Given the user region node so it can check which controls and variables the region
            // already contains.
            AppendUnusedControlsContent(sb, webFormPart, userRegion);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");

            // Written after </Form> closes, because the referenced html Forms are separate Form
            // elements rather than part of the layout detail.
            AppendLayoutsUsedInUserRegion(sb, userRegion);

            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // A null region ends the method, so a form without a user region contributes no html Form
        // sections.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
            {
                //Invalid form, does not contain a user region.
                return;
            }

            // Each html element inside the region names its form through formId; the matching Form
            // element is looked up in the whole document the region was parsed from and copied as
            // text.
            foreach (XmlNode html in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode(@"//Form[@id=" + html.Attributes["formId"].Value + @"]").OuterXml);
            }
        }

        // Opens the unused-items table, optionally adds the Selected variable, then lets each UI
        // element child write its own cells into the same row.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            //This section must contain an item for each control not added to the grid.
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            // The html Forms are collected once here, both for the Selected check below and to
            // pass to every child.
            var htmlForms = GetHtmlForms(contentContainer);
            // For web panel layouts the Selected variable is added only when it is found neither
            // as a data element in the region nor as a gxAttribute in any html Form. A null region
            // always gets it, since there is nothing to search.
            if (this.LayoutType == DynamicLayoutTypeEnum.WebPanel &&
                (contentContainer == null ||
                 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                  !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // The variable is placed without a label.
                properties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, properties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            // Only children implementing IDynamicLayoutDefinitionNode take part; each gets the
            // region and the html Forms to decide what it still has to add.
            foreach (IDynamicLayoutDefinitionNode node in ((LayoutDefinitionUIElementsNode)this.GetChildByType<LayoutDefinitionUIElementsNode>()).Children.Where(node => node is IDynamicLayoutDefinitionNode))
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the Form element for each html reference in the region, in document order; a
        // null region gives an empty list.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> output = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
                {
                    // The search is rooted at the owner document, so it finds the Form wherever it
                    // sits, not just inside the region.
                    output.Add(contentContainer.OwnerDocument.SelectSingleNode(@"//Form[@id=""" + html.Attributes["formId"].Value + @"""]"));
                }
            }

            return output;
        }

        // The variable is stored with a leading ampersand in the data element's attribute; for a
        // Selected name V the expression is .//data[@attribute="&V"].
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // Same search as SelectedVariableXpathSearchExpression, but in html Forms, where the
        // variable appears as a gxAttribute whose AttID holds "&V".
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // Finds the table whose controlName equals this layout's UserRegion control name, anywhere
        // below the node it is evaluated on.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
            }
        }

        // Relative search, so it finds the grid only inside the node it is evaluated against, such
        // as the user region.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
            }
        }

        // Returns the region found in the stored form through the out parameter, or null when a
        // placeholder had to be generated.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            // Parses the part's editable content into a new document, so nothing done to the node
            // here changes the part.
            doc.LoadXml(webFormPart.EditableContent);

            // The first matching table is taken as the user region.
            node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);

            if (node != null)
            {
                // A web panel layout must have its grid inside the user region; other layout types
                // skip this check.
                if (this.LayoutType == DynamicLayoutTypeEnum.WebPanel && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));

                // The existing region is copied unchanged as text.
                sb.Append(node.OuterXml);
            }
            else
            {
                // Without a stored region, an empty region table with the UserRegion control name
                // is emitted, and the out node stays null.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // Web panel placeholders also get an empty grid wrapping a GridTable with a single
                // empty row, so the grid the rest of the generation requires is present.
                if (this.LayoutType == DynamicLayoutTypeEnum.WebPanel)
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
        #endregion

        #region Proxy Generation

        // Returns an empty string for every input.
        public string GetWebForm(WebFormPart webFormPart)
        {
            //Nothing should be applied to the .aspx for this kind of form.
            return string.Empty;
        }

        // Iterator: nothing runs until the caller enumerates. Web panel layouts then yield one
        // boolean variable with id Selected; other layout types yield nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.WebPanel)
            {
                var variable = new Variable(varPart);
                variable.Type = eDBType.BOOLEAN;

                yield return new FormVariable(variable, "Selected");
            }
        }
        #endregion

        #region Multi-methodds
        // Paging, selection, action and grid-state method ids get a stub comment only for web
        // panel layouts and null otherwise. Load gets its comment only for web panels, while Start
        // and Refresh get it for every layout type. Unlisted ids go to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodInternalName = method.InternalId;
            switch (methodInternalName)
            {
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "HideMultipleActions":
                case "DisplayMultipleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "DisplaySingleActions":
                case "UpdatePagingControls":
                case "HideSingleActions":
                case "SubGridSearch":
                case "SaveGridSettings":
                case "LoadGridState":
                case "SaveGridState":
                    // For any non web panel layout these grid-related methods produce null instead
                    // of a stub.
                    if (this.LayoutType == DynamicLayoutTypeEnum.WebPanel)
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    else
                        return null;
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.WebPanel)
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    else
                        return null;
                // Start and Refresh are the only ids here that return text regardless of layout
                // type; the text names the method's MethodType.
                case "Start":
                case "Refresh":
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }

            return base.GetMethod(method);
        }
        #endregion

        #region Multiple kb versions code

        // Parses the Events part source, collects the generated events, and returns the source of
        // the first one whose InternalId equals eventId, or null when none matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            Dictionary<MethodDefAttribute, MethodCode> generatedMethods = GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));

            MethodDefAttribute def = generatedMethods.Keys.FirstOrDefault(d => d.InternalId == eventId);

            if (def != null)
                return generatedMethods[def].Source;

            return null;
        }
        #endregion

        #region Multiple layout methodds
        // Both members answer the same way for every method: no parameters, and user parameters
        // are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion

        #region Selection methods

        // Lists the InternalName of each UI element child, in child order.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> options = new List<string>();
            foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
                options.Add(node.InternalName);
            return options;
        }

        // Returns the first event node whose MethodName equals methodName, or null if none does.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)(n as LayoutDefinitionEventNode)).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when there is no events container; otherwise a lazy filter
        // over its event-node children.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
                return Enumerable.Empty<LayoutDefinitionEventNode>();

            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        #endregion

        #region Grid specific methods

        // Builds the form for one grid instance: a fresh copy of the stored user region is
        // transformed and returned as XML text.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();

            this.ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return node.OuterXml;
        }

        // The steps run in a fixed order. Name maps are built first, because every later step
        // reads them. The html Form nodes are gathered before UpdateHtmlForms, which rewrites
        // formId. UpdateHtmlForms copies each html Form's markup into the processor, so every edit
        // to those Forms must come before it. The invisible-attributes row is added last.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // Keys are the original formId values; they must be captured here, before
            // UpdateHtmlForms replaces them with the processor's ids.
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            // The Grid entry of controlNameMap exists only when content.ImplementsGrid() is true,
            // so the lookup on the next line needs such content.
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The column counts are read from the content here and written into the grid's custom
            // properties.
            this.ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            // Each content node edits the abstract form and then every html Form.
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            this.UpdateHtmlForms(node, htmlFormNodes, processor);

            // Works on the grid table inside node after all renaming, adding one row that holds
            // the invisible attributes and variables.
            this.AddInvisibleAttributes(node, content);
        }

        // Removes the XML for attribute-table and action definitions that no content node fills. A
        // definition counts as missing when no content node's LayoutSlotName equals its
        // InternalName.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();

            // For each unfilled attribute definition, the matching elements are gathered from the
            // abstract form and from every html Form.
            foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode xmlNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(xmlNode);
                }

                foreach (XmlNode xmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode innerNode in xmlNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(innerNode);
                    }
                }
            }
            // Action definitions are handled the same way, using the action node's own
            // abstract-form and html search expressions.
            foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode xmlNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(xmlNode);
                }

                foreach (XmlNode xmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode innerNode in xmlNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(innerNode);
                    }
                }
            }

            // Removal is deferred until all searches finish, so no node list is altered while it
            // is being enumerated.
            foreach (XmlNode xmlNode in nodesToRemove)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
            }
        }

        // Adds nothing when the content reports no invisible attributes and no invisible
        // variables, or when node has no grid table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // Slots are taken from the stored, untransformed form, so presence is judged by the
            // layout's own names rather than the renamed ones.
            IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

            if (Jalnora.Common.Collections.Enumerable.IsEmpty<string>(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty<string>(invisibleVariables))
                return;

            // The row is appended to the first grid/table found below node.
            XmlNode container = node.SelectSingleNode(".//grid/table");
            if (container == null)
                return;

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

            // The fragment is parsed in its own document and then brought in with ImportNode,
            // since a node from another XmlDocument cannot be appended directly.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());

            container.AppendChild(container.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // Lazily yields the InternalName of each variable definition that appears in the stored
        // form, either as a data element in the user region or as a gxAttribute in one of its html
        // Forms.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(webFormRoot);

            foreach (LayoutDefinitionVariableNode def in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(def.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(def.VariableHTMLXpathSearchExpression) != null))
                    yield return def.InternalName;
            }
        }
        
        // Every content node is applied to the abstract form first; afterwards each html Form gets
        // every content node again, so n content nodes and m forms give n × (m + 1) calls.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode ui = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode cn in contentNodes)
            {
                cn.ApplyTransformation(node, ui);
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode cn in contentNodes)
                {
                    cn.ApplyTransformationToHtmlForm(htmlForm, ui);
                }
            }
        }

        // Renames the grid, sets its collection, rewrites its custom properties and row count, and
        // then keeps or strips the Selected variable.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            // A grid missing from the region stops generation with an error naming the object and
            // the expected grid control name.
            if (gridNode == null)
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, ((BaseDesignerPart)this.FormDesignerPart).KBObject.Name, this.GetControlNameFromId("Grid")));

            // gridControlName is the generated name the map holds for the layout's Grid control.
            gridNode.Attributes["controlName"].Value = gridControlName;
            // A null collection leaves any existing collection property untouched.
            if (gridSDTCollection != null)
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

            XmlDocument customPropertyDocument = new XmlDocument();
            // The custom properties are stored as XML text inside an attribute, so they are edited
            // as text first and then parsed.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customPropertiesDoc = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Each mapping is applied both raw and with '&' escaped as "&amp;", because the
                // stored property text can hold either form. For example, "&Selected_X" and
                // "&amp;Selected_X" are both replaced.
                foreach (KeyValuePair<string, string> kp in variableNameMap)
                {
                    customPropertiesDoc = customPropertiesDoc.Replace(kp.Key, kp.Value);
                    customPropertiesDoc = customPropertiesDoc.Replace(kp.Key.Replace("&", "&amp;"), kp.Value.Replace("&", "&amp;"));
                }

                XmlDocument customPropDoc = new XmlDocument();
                customPropDoc.LoadXml(customPropertiesDoc);

                // The four column counts overwrite or add Property entries; they are set only when
                // the grid already had custom properties.
                SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

                customPropertyDocument.InnerXml = customPropDoc.OuterXml;
            }
            else
            {
                // Without stored properties the document starts as an empty Properties root, and
                // the column counts are not added.
                customPropertyDocument.InnerXml = "<Properties></Properties>";
            }
            // An empty or null order leaves any existing ControlOrder untouched.
            if (!string.IsNullOrEmpty(orders))
                SetProperty(customPropertyDocument, "ControlOrder", orders);

            // ControlWhere is always written, so a null or empty condition still replaces whatever
            // was stored.
            SetProperty(customPropertyDocument, "ControlWhere", conditions);
            // The finished properties are written back to the grid as XML text, creating the
            // attribute if needed.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertyDocument.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            //Selected variable
            this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds the first Property whose Name text equals propName and overwrites its Value.
        // Otherwise it appends a new Property with Name and Value to the first Properties element;
        // for example, multi_columns_xs with 2 adds
        // <Property><Name>multi_columns_xs</Name><Value>2</Value></Property>.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            // propName is placed inside single quotes in the XPath, so it is expected to contain
            // none.
            XmlNode propNode = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            // If propnode exists, update
            if (propNode != null)
            {
                propNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }
            // If not - create it
            XmlNode property = customPropDoc.CreateElement("Property");
            XmlNode name = customPropDoc.CreateElement("Name");
            XmlNode valueNode = customPropDoc.CreateElement("Value");
            name.InnerText = propName;
            valueNode.InnerText = value;

            property.AppendChild(name);
            property.AppendChild(valueNode);

            // The search starts at the document root, so the first Properties element anywhere
            // receives the new entry.
            customPropDoc.SelectSingleNode("//Properties").AppendChild(property);
        }

        // With row selection, every Selected reference in the grid and the html Forms is renamed
        // to the content's variable, and at least one must exist. Without it, every such reference
        // is removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                //Should add multi-row select
                string variableName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
                bool variableFound = false;
                // The new name keeps the leading ampersand from the map, matching how the data
                // attribute stores variables.
                foreach (XmlNode selectedVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVariable.Attributes["attribute"].Value = variableName;
                    variableFound = true;
                }

                foreach (XmlNode html in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVariable in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVariable.Attributes["AttID"].Value = variableName;
                        variableFound = true;
                    }
                }

                // Requesting row selection from a layout that holds no Selected variable is an
                // error, since there would be nothing to bind.
                if (!variableFound)
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((BaseDesignerPart)this.FormDesignerPart).KBObject.Name));
            }
            else
            {
                //Should remove multi-row select
                foreach (XmlNode selected in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    // Removing while a node list is being enumerated works here because each
                    // removed node is a match, not a node the list still has to walk into.
                    selected.ParentNode.RemoveChild(selected);
                }
                foreach (XmlNode html in htmlFormNodes.Values)
                {
                    foreach (XmlNode selected in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selected.ParentNode.RemoveChild(selected);
                    }
                }
            }
        }

        #endregion

        #region Multiple detail HTML forms across multiple kb versions
        // Builds the form for a detail view; webFormNode serves as the processor that receives the
        // html Form sections.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();

            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

            return node.OuterXml;
        }

        // Detail forms get the same map, auxiliary-variable, instance, renaming and html steps as
        // grids, but no grid-specific settings, no removal of unfilled slots and no
        // invisible-attributes row.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            //Apply Customizable
            this.GetChildByType<LayoutDefinitionUIElementsNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // Gathered before UpdateHtmlForms so the keys are still the original formId values.
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            //Apply instance
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            //Apply Events
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            //HTML
            this.UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Map keys and values both carry the leading ampersand; data attributes in the abstract
        // form and gxAttribute AttID values in html Forms are renamed wherever they equal a key
        // exactly.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> kp in auxiliarVariablesMap)
            {
                foreach (XmlNode selectedVariable in node.SelectNodes(string.Format(@".//data[@attribute=""{0}""]", kp.Key)))
                {
                    selectedVariable.Attributes["attribute"].Value = kp.Value;
                }
            }
            // The html Forms are handled in a second pass with the same map.
            foreach (XmlNode html in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> kp in auxiliarVariablesMap)
                {
                    foreach (XmlNode selectedVariable in html.SelectNodes(string.Format(@".//gxAttribute[@AttID=""{0}""]", kp.Key)))
                    {
                        selectedVariable.Attributes["AttID"].Value = kp.Value;
                    }
                }
            }
        }

        // Renames controls and events from layout names to generated names. An XPath starting with
        // // is evaluated from the document root, so these searches reach every element in the
        // owner document, including the html Form sections, not just the subtree below node or
        // below each Form.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> kp in controlNameMap)
            {
                // Abstract-form controls carry their name in controlName.
                foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@controlName=""{0}""]", kp.Key)))
                    WebLayoutHelper.SetProperty(controlNode, "controlName", kp.Value);
            }

            // Click events in the abstract form are matched on onClickEvent.
            foreach (KeyValuePair<string, string> kp in layoutEventsMap)
            {
                foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@onClickEvent=""{0}""]", kp.Key)))
                    WebLayoutHelper.SetProperty(controlNode, "onClickEvent", kp.Value);
            }

            // In html Forms, events are matched on both eventGX and Event, and controls on both
            // ControlName and id.
            foreach (KeyValuePair<string, XmlNode> kp in htmlFormNodes)
            {
                foreach (KeyValuePair<string, string> events in layoutEventsMap)
                {
                    foreach (XmlNode controlNode in kp.Value.SelectNodes(string.Format(@"//*[@eventGX=""{0}""]", events.Key)))
                        WebLayoutHelper.SetProperty(controlNode, "eventGX", events.Value);

                    foreach (XmlNode controlNode in kp.Value.SelectNodes(string.Format(@"//*[@Event=""{0}""]", events.Key)))
                        WebLayoutHelper.SetProperty(controlNode, "Event", events.Value);
                }

                foreach (KeyValuePair<string, string> controlName in controlNameMap)
                {
                    foreach (XmlNode controlNode in kp.Value.SelectNodes(string.Format(@"//*[@ControlName=""{0}""]", controlName.Key)))
                        WebLayoutHelper.SetProperty(controlNode, "ControlName", controlName.Value);
                }
                foreach (KeyValuePair<string, string> controlName in controlNameMap)
                {
                    foreach (XmlNode controlNode in kp.Value.SelectNodes(string.Format(@"//*[@id=""{0}""]", controlName.Key)))
                        WebLayoutHelper.SetProperty(controlNode, "id", controlName.Value);
                }
            }
        }

        // For each original formId, the html element pointing at it is found, the Form's inner
        // markup is registered with the processor, and the returned id replaces the old one.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> kp in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode(@".//html[@formId=""" + kp.Key + @"""]");
                // The processor receives a text copy, so changes made to the Form node after this
                // call do not reach the generated section.
                int newFormId = processor.AddHTMLFormSection(kp.Value.InnerXml);
                htmlNode.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Maps each html element's formId to its Form element, searched across the whole document;
        // two html elements with the same formId make Add throw.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> originalHTMLDefinitionNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                originalHTMLDefinitionNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode(@"//Form[@id=""" + htmlNode.Attributes["formId"].Value + @"""]"));
            }

            return originalHTMLDefinitionNodes;
        }

        // Rewrites layout event source for one content instance: controls, then variables used as
        // controls, then plain variables, then called method names. The conditional slots the
        // content does not need are dropped last.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            string output;

            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            Dictionary<string, string> variableMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
            Dictionary<string, string> methodMap;
            
            // The four-map overload also merges the auxiliary-variable names into variableMap.
            this.GetControlsAndVariablesTransformationMap(content, controlMap, variableMap, varAsControlMap);
            methodMap = content.GetMethodNameTransformationMap(this);

            // Each word set off by non-word characters on both sides is passed to an evaluator
            // built over the control map.
            output = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator);
            // Matches a variable followed by one character and one of the names in
            // webControlProperties, joined into an alternation and ignoring case, so &X plus a
            // property goes through the variable-as-control map.
            output = Regex.Replace(output, @"(&[a-zA-Z][a-zA-Z_0-9]*).("+string.Join("|", this.webControlProperties)+@")\W?", new ControlMatchEvaluator(varAsControlMap).Evaluator, RegexOptions.IgnoreCase);
            // Runs after the property pass, since this pattern would also match the variable part
            // of &X followed by a property.
            output = Regex.Replace(output, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator);
            // Matches Do, whitespace, and a name in single or double quotes, as in Do
            // 'ProcessSelection(Grid)'; the method map comes from the content.
            output = Regex.Replace(output, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodMap).Evaluator);

            output = this.RemoveUnneededSlots(output, content);

            return output;
        }

        // Only content that implements a grid has slots removed; other content gets the source
        // back unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // The GridHasRowSelection slot goes when the content has no row selection, and the
        // GridHasGridAssociatedActions slot goes when it has no actions; both can be removed from
        // the same source.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string eventSourceToReturn = eventSource;

            if (!content.HasRowSelection())
            {
                eventSourceToReturn = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventSourceToReturn);
            }
            if (!content.HasActions())
            {
                eventSourceToReturn = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", eventSourceToReturn);
            }

            return eventSourceToReturn;
        }

        // Convenience overload: builds the auxiliary map internally, and its entries still end up
        // in variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the maps in priority order: the user region, the grid, the content's child nodes,
        // and the auxiliary variables. Two passes over the stored form then fill in any remaining
        // control names.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode ui = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            // Add throws if the key already exists, so the maps are expected to arrive empty.
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            // Auxiliary renames are copied into the variable map so source rewriting sees them
            // too.
            foreach (KeyValuePair<string, string> kp in auxiliarVariablesMap)
            {
                variableNameMap.Add(kp.Key, kp.Value);
            }

            // Because the form passes only add names not yet in the map, entries from the content,
            // grid and children win over the fallback names generated for the rest.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only grid content adds entries: the Grid control name, and the Selected variable mapped
        // with ampersands on both sides, for example "&" + layout name to "&" + the content's
        // selected-variable name.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Each content node adds its own controls and variables, given the layout's UI elements
        // node to resolve its slot.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode ui = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode cn in content.GetContentNodes())
            {
                cn.AddControlsToTransformationMap(ui, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Maps each auxiliary variable V from "&V" to "&" plus the content's generated name for V;
        // the indexer overwrites any earlier entry for the same name.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            //Create auxiliarVariablesMaps
            foreach (Variable @var in GetAuxiliarVariables())
            {
                variableNameMap["&" + @var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(@var.Name);
            }
        }

        // Every element in the stored form with a non-empty controlName that is still unmapped
        // gets the content's generated name for it.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                    controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
            }
        }

        // The searches run from the document root, so each pass over an html element sees the same
        // set of elements, and names already mapped are skipped.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode html in dynLayoutForm.SelectNodes(".//html"))
            {
                // ControlName values in html sections are mapped through the content, as in the
                // abstract form.
                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
                        controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
                }

                // Unmapped id values are prefixed with the parent node's InternalName and an
                // underscore; for example, with a parent named P, id btn becomes P_btn.
                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
                        controlNameMap[controlNode.Attributes["id"].Value] = Parent.InternalName + "_" + controlNode.Attributes["id"].Value;
                }
            }
        }
        #endregion

        #region Auxiliar Rules

        /// <summary>
        /// Gets the css classes of a grid item list.
        /// </summary>
        /// <returns>Css classes.</returns>
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            // Reads the class attribute of the first grid/table in the stored form.
            XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (node != null && node.Attributes != null && node.Attributes["class"] != null)
            {
                string nodeClass = node.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(nodeClass))
                {
                    // Splits on single spaces and drops the empty pieces that repeated spaces
                    // leave, so "a  b" gives a and b.
                    return nodeClass.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return Enumerable.Empty<string>();
        }


        /// <summary>
        /// Gets the control name of free style list items. Since we can't define input names for root free styles controls, the only way to changed the name of the root control is by applying directly to the control "controlName" property.
        /// </summary>
        /// <param name="content">Content.</param>
        /// <returns>Root control name.</returns>
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            // Looks up the generated name of the grid table's own controlName in the full control
            // map, since that name can only be changed through the controlName property.
            string oldControlName = null;
            Dictionary<string, string> map;
            Dictionary<string, string> map2;
            Dictionary<string, string> varAsControlNameMap;
            this.GetControlsAndVariablesTransformationMap(content, map = new Dictionary<string, string>(), map2 = new Dictionary<string, string>(), varAsControlNameMap = new Dictionary<string, string>());
            XmlNode webFormRoot = this.GetDynamicLayoutWebFormRoot();
            // The first grid table in the stored form supplies the layout name to look up.
            XmlNode gridTable = webFormRoot.SelectSingleNode("//grid/table");
            if (gridTable != null)
            {
                XmlNode controlNameAttribute = gridTable.Attributes["controlName"];

                if (controlNameAttribute != null)
                    oldControlName = controlNameAttribute.Value;
            }
            return map[oldControlName];
        }
        #endregion

        #region Utils

        /// <summary>
        /// Gets the auxiliar variables that were declared by the LAB.
        /// </summary>
        /// <returns>Enumerable containing the variables.</returns>
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            // Variables produced by this layout's last generation are excluded.
            HashSet<string> layoutGeneratedVariables = this.LastGeneratedVariables();
           
            // The query is lazy: the Variables part is read when the result is enumerated, and
            // standard variables are always left out.
            return from variable in ((BaseDesignerPart)this.FormDesignerPart).KBObject.Parts.Get<VariablesPart>().Variables
                   where !layoutGeneratedVariables.Contains(variable.Name) && !variable.IsStandard
                   select variable;
        }

        // Parses the web form part into a new document on each call and returns its user region
        // table, or null when there is none. Edits to the result never reach the part.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument tempDoc = new XmlDocument();
            tempDoc.LoadXml(((BaseDesignerPart)this.FormDesignerPart).KBObject.Parts.Get<WebFormPart>().EditableContent);

            return tempDoc.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            // Updates the Value of the Property whose Name text equals propName. propName is
            // quoted with single quotes in the XPath.
            XmlNode elem = doc.SelectSingleNode($"//Name[text() = '{propName}']/parent::Property/Value");
            if (elem != null)
            {
                elem.InnerText = propValue;
                return;
            }

            // When no such Property exists, a new one is appended to the root Properties element,
            // which the callers above guarantee by parsing stored properties or starting from an
            // empty Properties document.
            XmlNode parent = doc.SelectSingleNode("/Properties");
            XmlNode property = doc.CreateNode(System.Xml.XmlNodeType.Element, "Property", null);
            XmlNode namenode = doc.CreateNode(System.Xml.XmlNodeType.Element, "Name", null);
            XmlNode value = doc.CreateNode(System.Xml.XmlNodeType.Element, "Value", null);
            namenode.InnerText = propName;
            value.InnerText = propValue;

            property.AppendChild(namenode);
            property.AppendChild(value);
            parent.AppendChild(property);
        }

        // Creates the attribute when missing, then sets its value, so the method both adds and
        // overwrites.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
            }

            node.Attributes[name].Value = value;
        }

        #endregion

        #region IDesignerNodesHelpContextProvider Members

        public override int GetHelpPageId()
        {
            return 20787;
        }

        #endregion
	}
}
