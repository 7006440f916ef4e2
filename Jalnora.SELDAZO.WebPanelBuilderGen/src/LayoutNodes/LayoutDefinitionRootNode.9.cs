/*
 * Defines the designer node for a dynamic layout and turns that layout into the XML and event
 * source of the panels that use it. On the design side it builds the layout's own abstract web
 * form: a main table whose first row holds the user region and whose second row holds a section
 * for controls the layout does not place. It also validates the layout, declares its generated
 * variable and method stubs, and hides and defaults its generator property. On the generation side
 * it reloads the user region from the stored web form part into a fresh document and builds
 * control, variable, variable-as-control and auxiliary-variable name maps from the panel's content
 * nodes. It then rewrites the XML in a fixed order (grid properties, auxiliary variables, content
 * transformations, slot removal, renaming, HTML form registration, invisible fields).
 * GetMappedSource applies the same maps to event source text with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Datatypes;
using Jalnora.Architecture.Common.Objects;
using System.Xml;
using Jalnora.Common.Location;
using Jalnora.Common.Xml;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Navigation;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.CustomTypes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Document;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Util.BrowserLocation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Generator.Factories;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
using Jalnora.Genexus.Common.Superforms.Generator;
using Jalnora.SELDAZO.Common.Helpers.UI;
using LanviRa.Resources.Properties;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.MappedSource;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.Common.Helpers;
using Jalnora.Common;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Support;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The ids declared in these attributes ("Grid", "UserRegion", "GridTable",
    // "UnusedItemsSection", "MainTable", "Selected" and the method ids) are the ones this class
    // passes to GetControlNameFromId and GetVariableNameFromId and matches in GetMethod. Most
    // templates embed {InternalName}, so each layout gets names of its own.
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
    [MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "Start", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("Load", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "Load", true)]
    [ControlDef("MainTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "Grid", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "UnusedItemsSection", true)]
    [ControlDef("GridTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "GridTable", true)]
    [ControlDef("UserRegion", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "UserRegion", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("UserPagingNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode,
                                            INodeGetDefaultValue,
                                            IAbstractWebFormGenerator,
                                            IWebFormGenerator,
                                            ISelectWebFormGenerator,
                                            IVariablesGenerator,
                                            IMethodsGenerator,
                                            INodeIsVisibleProperty
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty Title falls back to the base caption, so the node never shows an
                // empty caption.
                if (String.IsNullOrEmpty(Title))
                {
                    return base.InternalCaption;
                }

                return Title;
            }
        }

        // The declared default is KeepCurrent, but GetDefaultValue chooses between KeepCurrent and
        // Transactional from the model, and IsVisibleProperty always hides this property.
        [DefaultValue(WebFormGenerators_Enum.KeepCurrent)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Web Form Generation")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        // The base resolver is asked first. Only WebFormGenerator is resolved here, and any other
        // property that the base does not resolve raises an exception instead of returning false.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }

            if (propertyName == "WebFormGenerator")
            {
                bool responsiveFormDesigner = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                // A responsive form designer model gets KeepCurrent. Any other model gets
                // Transactional.
                value = responsiveFormDesigner ? WebFormGenerators_Enum.KeepCurrent : WebFormGenerators_Enum.Transactional;
                return true;
            }

            // Reaching this line means no resolver exists for the property, so the node's path is
            // included to locate the faulty node.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only this property is hidden. Every other property name stays visible.
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }

            return true;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            bool ok = true;

            // The && short-circuits: when the components check fails, the location check is
            // skipped. Because ValidateObjectLocation always returns true, only a missing
            // component can make validation fail.
            ok = ok && ValidateComponentsPresence(output);
            ok = ok && ValidateObjectLocation(output);

            return ok;
        }

        // Walks up the parent chain of the object that owns this form, looking for the
        // "DesignerLayouts" folder. If the folder does not exist in the model, no check is made.
        // If the chain reaches null without meeting the folder, a warning is added, and the method
        // still returns true.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject currentObject = FormDesignerPart.KBObject;
            Folder layoutDesignerFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (layoutDesignerFolder != null)
            {
                // The loop stops either when it reaches the folder, identified by Key, or when it
                // passes the root and currentObject becomes null. Only the null case is reported.
                while (currentObject != null && currentObject.Key != layoutDesignerFolder.Key)
                {
                    currentObject = currentObject.Parent;
                }

                if (currentObject == null)
                {
                    output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name),
                                                MessageLevel.Warning, new FormDesignerPosition(this)));
                }
            }

            return true;
        }

        private bool ValidateComponentsPresence(OutputMessages output)
        {
            // A missing UI elements node and an empty one are treated alike: both add an
            // Error-level message and fail validation.
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Builds the layout's abstract form as text. The root holds a layout Form with id 1, which
        // contains the main table. That table has two rows: the user region first, then the
        // unused-items section. After the layout Form closes, the Form elements that the region's
        // html nodes reference are appended as siblings. The out value from
        // AppendDynamicLayoutContent feeds both later steps, so the call order must stay as it is.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            XmlNode userRegionNode;
            // userRegionNode stays null when the stored web form has no user region yet. The later
            // steps then add no extra Forms and treat every slot as unused.
            AppendDynamicLayoutContent(sb, webFormPart, out userRegionNode);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            AppendUnusedControlsContent(sb, webFormPart, userRegionNode);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");

            // Runs after the detail Form is closed, so that copied HTML Forms become siblings
            // under the multi-form root rather than nested inside the layout.
            AppendLayoutsUsedInUserRegion(sb, userRegionNode);

            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // Copies the outer XML of every Form whose id matches the formId of an html element inside
        // the user region. This keeps the region's embedded HTML sections together with the
        // generated form. A null region adds nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
            {
                return;
            }

            foreach (XmlNode childNode in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + childNode.Attributes["formId"].Value + "]").OuterXml);
            }
        }

        // Emits a one-row table named from "UnusedItemsSection". Each child definition node that
        // implements IDynamicLayoutDefinitionNode then appends the controls the user region does
        // not place, using the region and its HTML Forms to decide what is already present.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> currentForms = GetHtmlForms(contentContainer);

            // For a grid layout, the Selected variable is added here only when the region does not
            // reference it. That is the case when there is no region at all, or when neither a
            // data node in the abstract XML nor a gxAttribute in any of its HTML Forms names "&"
            // plus the generated Selected name.
            if (LayoutType == DynamicLayoutTypeEnum.Grid
                && (contentContainer == null
                    || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
                        && !currentForms.Any((hf) => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The label is suppressed through the labelPosition "None" option, so only the
                // checkbox-like variable control is shown in the section.
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null,
                    new Dictionary<string, object>() { 
                    { "labelPosition", "None" }}
                    ));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Only children that implement IDynamicLayoutDefinitionNode take part. Other UI
            // element children are skipped, in child order.
            IEnumerable<IDynamicLayoutDefinitionNode> unusedNodes = GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where((BaseDesignerNode node) =>
            {
                return node is IDynamicLayoutDefinitionNode;
            }).OfType<IDynamicLayoutDefinitionNode>();
            foreach (IDynamicLayoutDefinitionNode node in unusedNodes)
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, currentForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves every html element in the container to the Form whose id equals its formId. A
        // null container gives an empty list, which lets callers run Any on the result without a
        // null check.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> currentForms = new List<XmlNode>();

            if (contentContainer != null)
            {
                foreach (XmlNode childNode in contentContainer.SelectNodes(".//html"))
                    currentForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + childNode.Attributes["formId"].Value + "\"]"));
            }
            return currentForms;
        }
        
        public string SelectedVariableXpathSearchExpression
        {
            // Variables are referenced in abstract data nodes with a leading "&". For a generated
            // name S, this yields .//data[@attribute="&S"].
            get { return ".//data[@attribute=\"" + "&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        public string SelectedVariableHTMLXpathSearchExpression
        {
            // This is the HTML form counterpart of the expression above. It matches gxAttribute
            // elements whose AttID is "&S".
            get { return ".//gxAttribute[@AttID=\"" + "&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        public string UserRegionXpathSearchExpression
        {
            // Locates the user region table by its generated control name. It is used by
            // AppendDynamicLayoutContent and by GetDynamicLayoutWebFormRoot.
            get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; }
        }

        public string GridXpathSearchExpression
        {
            // Matches the grid by its layout-side name. It therefore only finds the grid before
            // the name is rewritten to the panel's grid name.
            get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
        }

        // Parses the web form part's editable content. If a user region already exists, it is
        // copied verbatim, with the user's edits, and returned through node. Otherwise an empty
        // region is emitted and node is null. For grid layouts a new region contains a grid that
        // wraps a GridTable table with one empty row.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);

            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                if (LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    XmlNodeList gridNodes = node.SelectNodes(GridXpathSearchExpression);
                    // Any grid in the existing region that matches the generated grid name
                    // satisfies this check. The layout is rejected with an exception instead of
                    // producing a grid layout whose region has no grid.
                    if (gridNodes.Count == 0)
                    {
                        throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                    }
                }

                sb.Append(node.OuterXml);
                return;
            }

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (LayoutType == DynamicLayoutTypeEnum.Grid)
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

        // This node contributes only the abstract form. The plain web form text is always empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

        // A lazy iterator. A grid layout yields one Boolean variable under the id "Selected",
        // which matches the VariableDef on the class. Other layout types yield no variables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable selectedVariable = new Variable(varPart) { Type = eDBType.Boolean };
                yield return new FormVariable(selectedVariable, "Selected");
            }
        }

        public override string GetMethod(MethodDefAttribute method)
        {
            // The grid-related ids get a placeholder comment as their body only in grid layouts,
            // and null otherwise. Start and Refresh always get a note that includes the method
            // type. Load gets that note only for grid layouts. Every other id is left to the base
            // class.
            switch (method.InternalId)
            {
                case "RefreshGridPanelActions":
                case "LoadGridState":
                case "DisplayPersistentActions":
                case "DisplaySingleActions":
                case "SaveGridState":
                case "SaveGridSettings":
                case "SubGridSearch":
                case "UpdatePagingControls":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "UMultirowItemSelected":
                case "UserPagingNext":
                case "UserPagingLast":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "DisplayMultipleActions":
                case "MultirowItemSelectedSubroutine":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    return null;
                case "Start":
                case "Refresh":
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    return null;
            }

            return base.GetMethod(method);
        }

        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // Parses the current events part source into fragments on every call, and lets the
            // base class pair those fragments with method definitions.
            Jalnora.Common.Collections.BaseCollection<CodeFragment> layoutLines = CodeFragment.GetParsedEventLines((this.FormDesignerPart.KBObject.Parts.Get<EventsPart>()).Source);
            Dictionary<MethodDefAttribute, MethodCode> eventsDictionary = base.GetEventsPartGeneratedEvents(layoutLines);

            // The first definition whose InternalId equals eventId wins. With no match the method
            // returns null instead of an empty string.
            MethodDefAttribute methodDef = eventsDictionary.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (methodDef != null)
            {
                return eventsDictionary[methodDef].Source;
            }
            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No extra parameters are generated for any method of this node.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // User-written parameters are never kept for any method of this node.
            return false;
        }

        public override List<string> GetCustomizableContentFields()
        {
            // Returns the internal name of each UI element child, in child order. These names are
            // what the other methods compare with a content node's LayoutSlotName.
            List<string> fieldsList = new List<string>();
            foreach (BaseDesignerNode child in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fieldsList.Add(child.InternalName);
            }

            return fieldsList;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first child of the events node that is a LayoutDefinitionEventNode with
            // a matching MethodName, or null when none matches.
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            var node = GetChildByType<LayoutDefinitionEventsNode>();
            // A missing events node produces an empty sequence rather than null.
            return (node?.Children.OfType<LayoutDefinitionEventNode>()) ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            // GetDynamicLayoutWebFormRoot parses the stored form into a new document on each call.
            // The transformations below therefore change only this copy, and the returned OuterXml
            // is the transformed region.
            XmlNode node = GetDynamicLayoutWebFormRoot();

            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return node.OuterXml;
        }

        /// <summary>
        /// Applies grid specific transformations using new tranformations generated by the dynamic layout content nodes
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, 
            int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, 
            ILayoutContent content, IHTMLFormProcessor processor)
        {
            // The HTML Forms are collected under their original formIds before anything changes,
            // because UpdateHtmlForms later finds each html element by that original id. All steps
            // that edit HTML Form content must come before UpdateHtmlForms, which hands each
            // Form's inner XML to the processor at that moment. AddInvisibleAttributes only edits
            // the abstract grid table, so it can run last.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The grid entry exists in controlNameMap only when content.ImplementsGrid() is true.
            // Otherwise the indexer throws KeyNotFoundException, so this path requires grid
            // content. Unique is passed only when the content asks for it, and is null otherwise.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, 
                htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(),
                content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            UpdateHtmlForms(node, htmlFormNodes, processor);

            AddInvisibleAttributes(node, content);
        }

        // Removes the markup of attribute groups and action slots that no content node fills. A
        // slot is unfilled when no content node's LayoutSlotName equals the slot's InternalName.
        // For example, with slots A and B and content only for A, every node found by B's
        // expressions is removed. With no content nodes at all, All is true for every slot and all
        // of them are removed.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> xmlNodesToRemove = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().
                GetChildrenByType<LayoutDefinitionAttributesNode>().
                Where((atts) => content.GetContentNodes().All((cn) =>
                { 
                    return cn.LayoutSlotName != atts.InternalName; 
                })))
            {
                // Matches are collected from the abstract form and from each HTML Form, but
                // nothing is removed until every search is finished. This keeps the node lists
                // being iterated from changing while they are in use.
                foreach (XmlNode attNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    xmlNodesToRemove.Add(attNode);
                }

                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attNode in htmlNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        xmlNodesToRemove.Add(attNode);
                    }
                }
            }

            foreach (LayoutDefinitionActionNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().
                GetChildrenByType<LayoutDefinitionActionNode>().
                Where((atts) => content.GetContentNodes().All((cn) =>
                {
                    return cn.LayoutSlotName != atts.InternalName;
                })))
            {
                foreach (XmlNode attNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    xmlNodesToRemove.Add(attNode);
                }

                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attNode in htmlNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        xmlNodesToRemove.Add(attNode);
                    }
                }
            }

            foreach (XmlNode xmlNode in xmlNodesToRemove)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
            }
        }

        // Asks the content which attributes and variables must exist but stay hidden, given the
        // variable slots placed in the stored form. If there are any, one row is appended to the
        // first grid/table of the transformed node. The row holds a section with one item per id,
        // attributes first, then variables. Without a grid table, nothing is added.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
            IEnumerable<string> attIds = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> varIds = content.GetInvisibleVariables(variableSlots);

            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(attIds) || !Jalnora.Common.Collections.Enumerable.IsEmpty(varIds))
            {
                XmlNode panelForm = node.SelectSingleNode(".//grid/table");

                if (panelForm != null)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
                    foreach (string attId in attIds)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Attribute(attId));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    foreach (string varId in varIds)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Variable(varId));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    sb.Append(WebLayoutHelper.EndSection());
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    // The row is built as text, parsed into its own document and then brought in
                    // with ImportNode. A node from another document cannot be appended directly.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(sb.ToString());
                    panelForm.AppendChild(panelForm.OwnerDocument.ImportNode(doc.DocumentElement, true));
                }
            }
        }

        // Yields the internal name of each variable node whose variable appears in the stored user
        // region, either in the abstract XML or in any of its HTML Forms. It reads the stored
        // form, not the transformed copy, so it reflects the layout as designed. The iterator is
        // lazy, and each enumeration reparses the form once.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);

            foreach (LayoutDefinitionVariableNode varNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(varNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any((hf) => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return varNode.InternalName;
                }
            }
        }

        /// <summary>
        /// Applies transformations using the transformations generated by the dynamic layout content nodes
        /// </summary>
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            // Content nodes run in the order GetContentNodes returns them, first over the abstract
            // form. Then, for each HTML Form, every content node runs again in that same order, so
            // a node can rely on edits made by the nodes before it.
            foreach (IDynamicLayoutContentNode contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, uiElementsNode);
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
                }
            }
        }

        /// <summary>
        /// Applies grid specific transformations.
        /// </summary>
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes,
                                                        string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, 
                                                        int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            // The grid is searched by its layout-side name, so this step must run before
            // AddNamespaceToControlNamesAndEvents. The grid is then renamed directly to the
            // panel's grid control name. If no grid is found, an exception names the object and
            // the expected control.
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }

            gridNode.Attributes["controlName"].Value = gridControlName;

            // A null collection leaves the grid's existing collection property untouched.
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument gridPatternElementCustomProps = new XmlDocument();

            // When the grid already has custom properties, variable names inside them are remapped
            // and the four multi_columns values are written over them. When it has none, an empty
            // Properties document is started, and the column counts are not written at all.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customPropertiesXml = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> entry in variableNameMap)
                {
                    customPropertiesXml = customPropertiesXml.Replace(entry.Key, entry.Value);
                    // Each mapping is replaced both raw and XML-escaped, because the custom
                    // properties may hold "&Var" either literally or as "&amp;Var"; the raw pass
                    // runs first, so an escaped occurrence is already altered by the time the
                    // second pass looks for it.
                    customPropertiesXml = customPropertiesXml.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
                }
                XmlDocument customPropertiesDoc = new XmlDocument();
                customPropertiesDoc.LoadXml(customPropertiesXml);
                SetCustomProperty(customPropertiesDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_lg", columnsLarge.ToString());

                gridPatternElementCustomProps.InnerXml = customPropertiesDoc.OuterXml;
            }
            else
            {
                gridPatternElementCustomProps.InnerXml = "<Properties></Properties>";
            }

            // ControlOrder is only written for a non-empty orders string. ControlWhere is written
            // on every call with the given conditions.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(gridPatternElementCustomProps, "ControlOrder", orders);
            }
            
            SetProperty(gridPatternElementCustomProps, "ControlWhere", conditions);

            // Infinite scrolling sets InfiniteScrolling to 1, and ScrollBar to 1 only when
            // scrollBar is "Form", 0 otherwise. Any other paging mode sets InfiniteScrolling to 0
            // and leaves ScrollBar as it was.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(gridPatternElementCustomProps, "InfiniteScrolling", 1.ToString());

                if (scrollBar == "Form")
                {
                    SetProperty(gridPatternElementCustomProps, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(gridPatternElementCustomProps, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(gridPatternElementCustomProps, "InfiniteScrolling", 0.ToString());
            }

            // The unique setting is stored only when a unique value with non-null Data was passed.
            if (unique?.Data != null)
            {
                SetProperty(gridPatternElementCustomProps, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
            }
            // The edited property document is serialized back into the grid attribute. The rows
            // attribute carries maxRows as given, with no range check.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", gridPatternElementCustomProps.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            if (dataSelector != null)
            {
                // The data selector is stored as an object reference string, and its parameters as
                // one comma-separated list.
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            // Relies on variableNameMap holding the renamed Selected variable, which
            // AddControlTransformationsForGrids added for grid content.
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds a Property by the exact text of its Name child. If none exists, it appends
        // Property/Name/Value under the first Properties element. For example, a missing
        // multi_columns_md with value 3 becomes a new Property whose Name is multi_columns_md and
        // whose Value is 3. Otherwise only the existing Value text is replaced.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propertiesNode = customPropDoc.SelectSingleNode("//Properties");
            XmlNode propNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (propNode == null)
            {
                XmlNode propWithNameAndValue = customPropDoc.CreateElement("Property");
                XmlNode nameNode = customPropDoc.CreateElement("Name");
                nameNode.InnerText = propName;
                propWithNameAndValue.AppendChild(nameNode);
                XmlNode valueNode = customPropDoc.CreateElement("Value");
                valueNode.InnerText = value;
                propWithNameAndValue.AppendChild(valueNode);
                propertiesNode.AppendChild(propWithNameAndValue);
                return;
            }
            XmlNode valueChild = propNode.ParentNode.SelectSingleNode("./Value");            
            valueChild.InnerText = value;
        }
        
        // With row selection, every reference to the layout's Selected variable in the grid node
        // and in each HTML Form is renamed to the panel's variable. If no reference was found, an
        // exception is thrown. Without row selection, all those references are removed. The
        // abstract search runs under the grid node only, while the HTML search covers each whole
        // Form.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,
            bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {

                // The key is "&" plus the layout's generated Selected name, and the value is "&"
                // plus the content's multirow selected variable name. When that key is absent the
                // indexer throws KeyNotFoundException.
                string newRowSelectVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool isVariablePresent = false;

                foreach (XmlNode dataRowSelectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    dataRowSelectedVariableNode.Attributes["attribute"].Value = newRowSelectVariableName;
                    isVariablePresent = true;
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode gxattRowSelectedVariableNode in htmlFormNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        gxattRowSelectedVariableNode.Attributes["AttID"].Value = newRowSelectVariableName;
                        isVariablePresent = true;
                    }
                }

                if (!isVariablePresent)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode dataRowSelectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    dataRowSelectedVariableNode.ParentNode.RemoveChild(dataRowSelectedVariableNode);
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode gxattRowSelectednode in htmlFormNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        gxattRowSelectednode.ParentNode.RemoveChild(gxattRowSelectednode);
                    }
                }
            }
        }

        /// <summary>
        /// Generates the abstract web form for a panel that is a detail of a multi-row object.
        /// </summary>
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            // Works on a fresh copy of the stored region. The web form node is what receives the
            // HTML Form sections and returns their new ids.
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        /// <summary>
        /// Applies the Detail Panel specific transformations
        /// </summary>
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {

            // This is the same pipeline as the grid path, without grid properties, slot removal or
            // invisible fields. The maps are built from their own fresh copy of the stored form,
            // so building them before collecting HTML Forms does not change the result.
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

        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,
            Dictionary<string, string> auxiliarVariablesMap)
        {
            // Keys and values carry the leading "&", and matching is exact. A data node is renamed
            // only when its whole attribute value equals the key.
            foreach (var item in auxiliarVariablesMap)
            {
                foreach (XmlNode dataNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", item.Key)))
                {
                    dataNode.Attributes["attribute"].Value = item.Value;
                }
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (var item in auxiliarVariablesMap)
                {
                    foreach (XmlNode gxattNode in htmlFormNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", item.Key)))
                    {
                        gxattNode.Attributes["AttID"].Value = item.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the namespace prefix to control names (such as the grid name) and events defined in the source.
        /// The dynamic layout panel is generated in a namespace different to where the original parent is. The references have to reflect this change
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap,
            Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            // Every replacement is an exact match on the attribute value. The expressions start
            // with //, so they match across the whole owning document, not only under the given
            // node or HTML Form.
            foreach (KeyValuePair<string, string> controlNameEntry in controlNameMap)
            {
                foreach (XmlNode controlNameNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", controlNameEntry.Key)))
                {
                    WebLayoutHelper.SetProperty(controlNameNode, "controlName", controlNameEntry.Value);
                }
            }

            foreach (KeyValuePair<string, string> eventEntry in layoutEventsMap)
            {
                foreach (XmlNode eventNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventEntry.Key)))
                {
                    WebLayoutHelper.SetProperty(eventNode, "onClickEvent", eventEntry.Value);
                }
            }


            // Inside HTML Forms, events appear as eventGX or Event attributes, and controls as
            // ControlName or id attributes. Each attribute is rewritten with the same maps used
            // for the abstract form.
            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> eventEntry in layoutEventsMap)
                {
                    foreach (XmlNode gxattNode in htmlFormNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", eventEntry.Key)))
                    {
                        WebLayoutHelper.SetProperty(gxattNode, "eventGX", eventEntry.Value);
                    }

                    foreach (XmlNode gxattNode in htmlFormNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", eventEntry.Key)))
                    {
                        WebLayoutHelper.SetProperty(gxattNode, "Event", eventEntry.Value);
                    }
                }

                foreach (KeyValuePair<string, string> controlNameEntry in controlNameMap)
                {
                    foreach (XmlNode gxattNode in htmlFormNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", controlNameEntry.Key)))
                    {
                        WebLayoutHelper.SetProperty(gxattNode, "ControlName", controlNameEntry.Value);
                    }
                }

                foreach (KeyValuePair<string, string> controlNameEntry in controlNameMap)
                {
                    foreach (XmlNode gxattNode in htmlFormNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", controlNameEntry.Key)))
                    {
                        WebLayoutHelper.SetProperty(gxattNode, "id", controlNameEntry.Value);
                    }
                }
            }
        }

        // For each HTML Form, keyed by its original formId, the processor receives the Form's
        // inner XML and returns a new id. The matching html element's formId is then set to that
        // id. Because the lookup uses the original formId, this must be the only step that changes
        // formIds.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
            {
                XmlNode htmlElement = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");
                int formId = processor.AddHTMLFormSection(pair.Value.InnerXml);
                htmlElement.Attributes["formId"].Value = formId.ToString();
            }
        }

        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            // Keys are formIds. Dictionary.Add throws ArgumentException if two html elements in
            // the region share a formId.
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            }
            return htmlFormNodes;
        }

        // Rewrites event source for the target panel in four passes. Each pass hands its matches
        // to a ControlMatchEvaluator built over one map: words bounded by non-word characters use
        // control names; "&name" followed by a webControlProperties entry (case-insensitive) uses
        // variable-as-control names; remaining "&name" tokens use variable names, auxiliary ones
        // included; and Do followed by a quoted name uses method names. Conditional slots are
        // stripped last.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> methodNameMap = null;

            string mappedSource = null;

            // The four-argument overload still fills variableNameMap with auxiliary variables,
            // because it merges its private auxiliary map into it.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            methodNameMap = content.GetMethodNameTransformationMap(this);

            mappedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

            mappedSource = Regex.Replace(mappedSource, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodNameMap).Evaluator));

            mappedSource = RemoveUnneededSlots(mappedSource, content);

            return mappedSource;
        }

        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            // Conditional slots are only removed for grid content. Other content returns the
            // source unchanged.
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }

            return eventSource;
        }

        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string finalSource = eventSource;

            // Each slot is removed independently. Content with neither row selection nor actions
            // loses both GridHasRowSelection and GridHasGridAssociatedActions.
            if (!content.HasRowSelection())
            {
                finalSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", finalSource);
            }

            if (!content.HasActions())
            {
                finalSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", finalSource);
            }

            return finalSource;
        }

        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // The auxiliary map is discarded after the call, but its entries have already been
            // merged into variableNameMap.
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        
        // Order matters. UserRegion and Grid are inserted with Add, so callers must pass fresh
        // dictionaries or Add throws on an existing key. Content nodes then add their own entries.
        // Auxiliary variables are merged with Add, which throws if a content node already mapped
        // the same key. The last two steps only fill names still missing, so earlier explicit
        // mappings always win over the generated ones.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (KeyValuePair<string, string> entry in auxiliarVariablesMap)
            {
                variableNameMap.Add(entry.Key, entry.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                // The layout's grid name maps to the content's grid control name. The Selected
                // variable maps from "&" plus its layout name to "&" plus the content's
                // selected-variable name, by indexer, so an existing entry is overwritten.
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());

                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
            {
                // Each content node adds its own entries against the same UI elements node. Later
                // nodes see and may overwrite what earlier nodes added.
                contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            // Entries map "&" plus the variable name to "&" plus the name the content generates
            // for it. Here the parameter receives the caller's auxiliary map, not the variable
            // map.
            foreach (Variable var in GetAuxiliarVariables())
            {
                variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
            }
        }

        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // Every non-empty controlName in a fresh copy of the stored region gets a generated
            // panel name, unless one of the earlier steps already mapped it.
            XmlNodeList abstractNodes = dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]");

            foreach (XmlNode abstractNode in abstractNodes)
            {
                if (!controlNameMap.ContainsKey(abstractNode.Attributes["controlName"].Value))
                {
                    controlNameMap[abstractNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(abstractNode.Attributes["controlName"].Value);
                }
            }
        }

        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            XmlNodeList htmlNodes = dynLayoutForm.SelectNodes(".//html");

            // The two searches inside start with //, so they scan the whole document once per html
            // element. A region without html elements adds no entries from this method.
            foreach (XmlNode htmlNode in htmlNodes)
            {
                XmlNodeList webLayoutNodes = dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]");

                foreach (XmlNode webLayoutNode in webLayoutNodes)
                {
                    if (!controlNameMap.ContainsKey(webLayoutNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[webLayoutNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(webLayoutNode.Attributes["ControlName"].Value);
                    }
                }

                XmlNodeList htmlLayoutNodes = dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]");
                foreach (XmlNode htmlLayoutNode in htmlLayoutNodes)
                {
                    if (!controlNameMap.ContainsKey(htmlLayoutNode.Attributes["id"].Value))
                    {
                        // HTML ids are mapped directly, not through the content. For a parent
                        // named P and an id Btn, the new id is P_Btn.
                        controlNameMap[htmlLayoutNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + htmlLayoutNode.Attributes["id"].Value;
                    }
                }
            }
        }


        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            // Looks at the first table inside a grid in the stored region. Its class attribute is
            // split on single spaces, each part is trimmed and empty parts are dropped. For
            // example, "Row  Item" gives Row and Item.
            XmlNode tableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if(tableNode != null 
                && tableNode.Attributes != null 
                && tableNode.Attributes["class"] != null)
            {
                string classAttributeValue = tableNode.Attributes["class"].Value;

                if (!string.IsNullOrEmpty(classAttributeValue))
                {
                    return classAttributeValue.Split(' ').Select((c) => c.Trim()).Where((c) =>
                    {
                        return !string.IsNullOrEmpty(c);
                    });
                }
            }

            // A missing table, a missing class attribute or an empty class gives an empty
            // sequence.
            return Enumerable.Empty<string>();
        }

        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

            // The grid table's layout-side controlName is translated through the full control map.
            // The table must exist and carry a controlName, since a null key makes the dictionary
            // lookup throw ArgumentNullException. A name that is not in the map throws
            // KeyNotFoundException.
            XmlNode tableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            string controlName = null;

            if (tableNode != null)
            {
                controlName = tableNode.Attributes != null && tableNode.Attributes["controlName"] != null ? tableNode.Attributes["controlName"].Value : null;
            }

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            return controlNameMap[controlName];
        }

        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            // Auxiliary variables are those in the object's variables part that are not standard
            // and not among the layout-generated names. The generated names are fetched once,
            // while the Where filter runs lazily on each enumeration.
            var layoutGeneratedVariables = LastGeneratedVariables();
            return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(
                (Variable var) => { return !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard; }
                );
        }

        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            // Each call parses the stored web form into a new document, so callers can edit the
            // returned node freely. The result is null when the form has no user region.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml((this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()).EditableContent);
            XmlNode node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
            return node;
        }

        // Takes object arguments and casts them, so a non-XmlDocument doc fails at the cast. An
        // existing Property found by Name text has its Value replaced. Otherwise a new Property is
        // appended under the root element, which must be Properties.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlDocument document = (XmlDocument)doc;
            XmlNode parentNode = null;
            XmlNode currentNode = null;

            XmlNode nameNode = null;
            XmlNode valueNode = null;

            currentNode = document.SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (currentNode != null)
            {
                currentNode.InnerText = (string)propValue;
                return;
            }

            parentNode = document.CreateNode(XmlNodeType.Element, "Property", null);
            document.SelectSingleNode("/Properties").AppendChild(parentNode);

            nameNode = document.CreateNode(XmlNodeType.Element, "Name", null);
            nameNode.InnerText = (string)propName;
            parentNode.AppendChild(nameNode);

            valueNode = document.CreateNode(XmlNodeType.Element, "Value", null);
            valueNode.InnerText = (string)propValue;
            parentNode.AppendChild(valueNode);
        }

        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            // A missing attribute is created in the node's own document before it is set, so the
            // method both adds and updates.
            if (node.Attributes[name] == null)
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);

                node.Attributes.Append(attribute);
            }

            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node.
            return 20787;
        }
    }
}
