/*
 * Builds the designer's abstract web form for a dynamic layout and later rewrites that layout into
 * the form, variables and event code of a generated panel. GetAbstractWebForm wraps the stored
 * user region, or an empty one, in a main table with a second row for controls the user has not
 * placed. The grid and detail paths each parse a fresh copy of the stored region and build name
 * maps through GetControlsAndVariablesTransformationMap. They then edit that copy in a fixed order
 * and register its HTML forms with a processor. GetMappedSource applies the same maps to event
 * source text with regular expressions. The Flexible layout type turns on the grid, the Selected
 * variable and the grid subroutine stubs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using System.ComponentModel;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Reflection;
using Artech.Genexus.Common;
using LanviRa.Utils.Helpers;
using Artech.Common.Helpers.Patterns;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // Each MethodDef declares an event or subroutine whose body GetMethod supplies, keyed by its
    // first argument; the quoted patterns embed {InternalName}, so every layout node gets its own
    // subroutine names.
    [MethodDef("Refresh", MethodType_Enum.AllEvents, MethodVisibilityType_Enum.Public)]
    [MethodDef("Start", MethodType_Enum.AllEvents, MethodVisibilityType_Enum.Public)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'")]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'")]
    [MethodDef("HideSingleActions", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'")]
    [MethodDef("HideMultipleActions", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'")]
    [MethodDef("UpdatePagingControls", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'")]
    [MethodDef("UserPagingFirst", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'")]
    [MethodDef("UserPagingPrevious", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'")]
    [MethodDef("UserPagingNext", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'")]
    [MethodDef("UserPagingLast", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'")]
    [MethodDef("SubGridSearch", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'")]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'")]
    [MethodDef("SaveGridState", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'")]
    [MethodDef("LoadGridState", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'")]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'")]
    [MethodDef("Load", MethodType_Enum.AllEvents, MethodVisibilityType_Enum.Public)]

    [VariableDef("Selected", VariableVisibilityType_Enum.Protected, "Selected_{InternalName}")]
    [ControlDef("MainTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false )]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "UnusedItemsSection")]
    [ControlDef("GridTable", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "GridTable")]
    [ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "UserRegion")]
    [ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.None, "Grid")]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // An empty or null Title falls back to the base caption, so the tree never shows a blank
        // label.
        public override string InternalCaption { get { return String.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title; } }

        // The property is hidden in the grid by IsVisibleProperty, and its effective default comes
        // from GetDefaultValue, which depends on whether the model is responsive.
        [Category("Web Form Generation")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.DynamicLayouts)]
        public Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum WebFormGenerator
        {
            // The string key must match the literal tested in GetDefaultValue and
            // IsVisibleProperty; renaming only one of them breaks the default and the hiding.
            get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }


        // The base resolver gets the first chance; only WebFormGenerator is resolved here, and any
        // other name with no resolver throws instead of returning false.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }

            if (propertyName == "WebFormGenerator")
            {
                // For a responsive model the default is DynamicLayouts; otherwise it is HTML.
                bool isResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                value = isResponsive ? Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.DynamicLayouts : Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.HTML;
                return true;
            }

            // Throwing makes a property that was declared without a default resolver fail at once,
            // with its name and the node path in the message.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // Only WebFormGenerator is hidden; every other property stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
                return false;

            return true;
        }

        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // The && short-circuits, so the folder-location warning is skipped when the component
            // check has already failed.
            return true && ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // Walks the object's parent chain looking for a folder named DesignerLayouts and compares
        // folders by Key. Outside that folder it adds only a warning, and it returns true in every
        // case, so location never blocks validation. When no such folder exists, nothing is
        // checked.
        private bool ValidateObjectLocation(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            KBObject current = this.FormDesignerPart.KBObject;

            KBObject designerLayoutsFolder = Jalnora.Architecture.Common.Objects.Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

            if (designerLayoutsFolder != null)
            {
                // The loop stops when it reaches the folder or when the parent chain ends with
                // null; only the null case means the layout sits outside the folder.
                while (current != null && current.Key != designerLayoutsFolder.Key)
                {
                    current = (KBObject)current.Parent;
                }

                if (current == null)
                {
                    output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
                }
            }

            return true;
        }


        // A missing UI elements child and an empty one both produce the same error and fail
        // validation. Later methods call GetChildByType for this child without a null check and
        // rely on it being present.
        private bool ValidateComponentsPresence(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();

            if (uiElementsNode == null)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            if (uiElementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Produces a two-row main table. The first row holds the user region, copied from the
        // stored form or generated empty. The second row holds the unused-items section. After the
        // layout Form closes, the Form elements of any HTML forms used inside the region are
        // appended as siblings inside GxMultiForm.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            XmlNode contentContainer;

            // rootId="1" points at the Form with id 1 opened here, which holds the layout;
            // appended HTML Form elements keep their own ids.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // This call must come before the unused-controls step and the HTML-form step, because
            // it sets contentContainer, which both read; it stays null when the stored form has no
            // user region.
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
            sb.Append("</detail></Form>");
            AppendLayoutsUsedInUserRegion(sb, contentContainer);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // Copies, for each html element in the region, the whole Form element whose id equals its
        // formId, looked up in the region's owning document. With no region nothing is appended.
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

        // In Flexible layouts this section offers the Selected variable, with no label, only when
        // the user has not already placed it in the region or in any HTML form the region uses.
        // Each dynamic layout child then appends its own unplaced controls, given the region and
        // its HTML forms.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            // Example: in a Flexible layout with no stored region, contentContainer is null and
            // the variable is always added. If the region contains a data element whose attribute
            // is "&" plus the Selected name, it is skipped.
            if (this.LayoutType == DynamicLayoutTypeEnum.Flexible &&
                (contentContainer == null ||
                 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                  !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, properties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Only children that implement IDynamicLayoutDefinitionNode contribute; the others are
            // ignored here.
            foreach (BaseDesignerNode node in base.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                (node as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the Form elements referenced by html elements in the region, in document order,
        // and an empty list when there is no region.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
                }
            }

            return htmlForms;
        }

        // Matches abstract-form data elements bound to the Selected variable; variable references
        // carry a leading "&". For example, if the generated name is "Selected_G1", the expression
        // matches data elements with attribute "&Selected_G1".
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // HTML forms bind variables through gxAttribute elements with an AttID attribute, so they
        // need this separate expression.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // The user region is found by the table whose controlName is the generated UserRegion
        // name; GetDynamicLayoutWebFormRoot and AppendDynamicLayoutContent both use it to find the
        // region.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
            }
        }

        // Used both to require a grid in Flexible layouts and to locate the grid that the grid
        // transformations edit.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";
            }
        }

        // Parses the stored web form and copies the user region verbatim when present. A Flexible
        // region without the expected grid throws. With no stored region it emits an empty
        // UserRegion table, and for Flexible layouts it nests an empty grid holding a GridTable
        // with one empty row.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);

            // The out parameter is assigned before the branch, so callers get null when the region
            // is missing and must handle that case.
            node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);

            if (node != null)
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Flexible && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
                return;
            }

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (this.LayoutType == DynamicLayoutTypeEnum.Flexible)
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

        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        // The iterator yields one Boolean variable tagged "Selected" for Flexible layouts and
        // nothing otherwise; varPart is only touched when the sequence is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Flexible)
            {
                Jalnora.Genexus.Common.Variable selectedVariable = new Jalnora.Genexus.Common.Variable(varPart);
                selectedVariable.Type = eDBType.Boolean;
                yield return new FormVariable(selectedVariable, "Selected");
            }
        }

        // Refresh and Start always get a placeholder comment body. Load gets one only in Flexible
        // layouts. The grid-related subroutine ids get a stub line in Flexible layouts and null
        // otherwise. Ids not listed fall through to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Refresh":
                case "Start":
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Flexible)
                    {
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    return null;
                case "DisplaySingleActions":
                case "HideSingleActions":
                case "DisplayPersistentActions":
                case "HideMultipleActions":
                case "DisplayMultipleActions":
                case "UMultirowItemSelected":
                case "MultirowItemSelectedSubroutine":
                case "UpdatePagingControls":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "SubGridSearch":
                case "SaveGridState":
                case "SaveGridSettings":
                case "LoadGridState":
                case "RefreshGridPanelActions":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Flexible)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    return null;
            }

            return base.GetMethod(method);
        }

        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // Re-parses the current events source on every call, so edits made since the last call
            // are seen.
            Jalnora.Common.Collections.BaseCollection<CodeFragment> eventLines = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> parsedEvents = base.GetEventsPartGeneratedEvents(eventLines);

            // The first generated event whose InternalId equals eventId wins; null is returned
            // when none matches.
            var methodDef = parsedEvents.Keys.FirstOrDefault(def => (def.InternalId == eventId));
            if (methodDef != null)
            {
                return parsedEvents[methodDef].Source;
            }
            else
            {
                return null;
            }
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
        {
            return false;
        }

        public override List<string> GetCustomizableContentFields()
        {
            List<string> res = new List<string>();
            // Only direct children of the UI elements node are listed, one internal name each, in
            // child order.
            foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                res.Add(node.InternalName);
            }
            
            return res;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first event node whose MethodName matches exactly, or null. Unlike
            // GetLayoutDefinitionEventNodes, it expects the events child to exist.
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when there is no events child; otherwise it lazily filters the
        // children down to event nodes.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }

            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        #region Grid Transformations

        // Works on a freshly parsed copy of the stored region, so the transformations never alter
        // the stored form; only the region element's XML is returned.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(dynLayoutForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return dynLayoutForm.OuterXml;
        }

        // The order matters. HTML forms are collected first, keyed by their original formIds. Grid
        // settings, auxiliary-variable renames, instance transformations and removals all locate
        // elements by layout names. Only after them are controls and events renamed. The HTML
        // forms are then re-registered with their final content, and the invisible-items section
        // is added last.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // The keys are the formIds as stored; UpdateHtmlForms later uses them to find each
            // html element and replace its formId.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The grid's entry exists only when content.ImplementsGrid() is true; otherwise the
            // indexer throws KeyNotFoundException.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")],
                gridSDTCollection,
                htmlFormNodes,
                orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(),
                shouldIncludeRowSelection, 
                content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(),
                variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(),
                content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
            
            // Auxiliary variables are renamed before the content nodes transform the form, so
            // those nodes already see the final variable names.
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            // Elements whose slot is not filled by this content are dropped before the renaming
            // step.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            // Renaming comes after the steps above because they search by the original layout
            // control names and would no longer match renamed elements.
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            UpdateHtmlForms(node, htmlFormNodes, processor);

            // AddInvisibleAttributes appends to the grid's first table, so it needs the grid to
            // still be in place.
            AddInvisibleAttributes(node, content);
        }

        // Drops the abstract-form and HTML-form elements of attribute groups and actions that no
        // content node fills. For example, with slots {"Attrs1"} and attribute nodes Attrs1 and
        // Attrs2, only the tables of Attrs2 are removed. Matches are gathered first and removed at
        // the end, so nothing is detached while a SelectNodes result is still being enumerated.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            List<XmlNode> previusPropertiesNodes = new List<XmlNode>();
            // A UI element counts as used when at least one content node's LayoutSlotName equals
            // its InternalName.
            foreach (LayoutDefinitionAttributesNode attsNode in uiElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode previousTableNode in node.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
                {
                    previusPropertiesNodes.Add(previousTableNode);
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode previousTableNode in htmlFormNode.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression))
                    {
                        previusPropertiesNodes.Add(previousTableNode);
                    }
                }
            }

            // Actions follow the same rule as attribute groups but locate their elements through
            // the action node's own search expressions.
            foreach (LayoutDefinitionActionNode actionNode in uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode previousActionNode in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
                {
                    previusPropertiesNodes.Add(previousActionNode);
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode previousActionNode in htmlFormNode.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
                    {
                        previusPropertiesNodes.Add(previousActionNode);
                    }
                }
            }

            foreach (XmlNode previousContentNode in previusPropertiesNodes)
            {
                previousContentNode.ParentNode.RemoveChild(previousContentNode);
            }
        }

        // Asks the content which attributes and variables must be present but hidden, given the
        // variable slots the layout uses. When both lists are empty nothing is added. Otherwise
        // one row with a section of items is appended to the first table inside a grid.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // The slots come from the stored form, not from the node being transformed, so names
            // renamed earlier in the pipeline do not affect which slots count as used.
            IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

            if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                return;
            }

            // With no table directly inside a grid, the invisible items are silently left out.
            XmlNode mainTable = node.SelectSingleNode(".//grid/table");
            if (mainTable != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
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

                // The fragment is parsed in its own document and then imported, because
                // XmlDocument rejects appending a node that belongs to another document.
                XmlDocument invisibleAttributesDoc = new XmlDocument();
                invisibleAttributesDoc.LoadXml(sb.ToString());
                XmlNode importedSection = mainTable.OwnerDocument.ImportNode(invisibleAttributesDoc.DocumentElement, true);
                mainTable.AppendChild(importedSection);
            }
        }

        // Lazily yields the internal name of each variable node referenced either in the stored
        // region or in any HTML form it uses.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);

            foreach (LayoutDefinitionVariableNode variableNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null ||
                    htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variableNode.InternalName;
                }
            }
        }

        // Every content node first transforms the abstract region; then every HTML form is passed
        // through all content nodes in the same order.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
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

        // Throws when the form has no grid. Variable renames are applied to the grid's
        // custom-properties XML as both raw and XML-escaped text, because the attribute may hold
        // "&" escaped as "&amp;".
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection,
            int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            XmlNode gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);

            if (gridNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
            }

            // The grid gets its final name here, directly; the later control renaming searches for
            // the old name and no longer finds the grid.
            gridNode.Attributes["controlName"].Value = gridControlName;
            // With a null collection the grid keeps whatever collection property it already had.
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }


            XmlDocument gridPatternDoc = new XmlDocument();
            // Existing custom properties are kept: variable names are rewritten and the four
            // responsive column counts are set. Without the attribute, an empty Properties
            // document is started.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string gridPatternProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> variableMap in variableNameMap)
                {
                    // Example: the map entry "&Selected_G" to "&IsSel" first replaces the raw text
                    // and then "&amp;Selected_G" with "&amp;IsSel". That covers both forms in
                    // which the reference can appear in the serialized properties.
                    gridPatternProperties = gridPatternProperties.Replace(variableMap.Key, variableMap.Value);
                    gridPatternProperties = gridPatternProperties.Replace(variableMap.Key.Replace("&", "&amp;"), variableMap.Value.Replace("&", "&amp;"));
                }

                XmlDocument patternPropertiesDoc = new XmlDocument();
                patternPropertiesDoc.LoadXml(gridPatternProperties);
                // SetCustomProperty finds the Properties element anywhere in the document, while
                // SetProperty below requires it to be the root.
                SetCustomProperty(patternPropertiesDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(patternPropertiesDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(patternPropertiesDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(patternPropertiesDoc, "multi_columns_lg", columnsLarge.ToString());
                gridPatternDoc.InnerXml = patternPropertiesDoc.OuterXml;
            }
            else
            {
                gridPatternDoc.InnerXml = "<Properties></Properties>";
            }

            // An empty or null order leaves any existing ControlOrder untouched, whereas
            // ControlWhere is written on every call.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(gridPatternDoc, "ControlOrder", orders);
            }
            SetProperty(gridPatternDoc, "ControlWhere", conditions);

            // Example: paging "InfiniteScrolling" with scroll bar "Form" gives InfiniteScrolling 1
            // and ScrollBar 1; any other scroll bar gives ScrollBar 0. Any other paging mode gives
            // InfiniteScrolling 0 and leaves ScrollBar as it was.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(gridPatternDoc, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    SetProperty(gridPatternDoc, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(gridPatternDoc, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(gridPatternDoc, "InfiniteScrolling", 0.ToString());
            }

            // unique is null when the content says not to set it on the grid control; a unique
            // with no Data is skipped as well.
            if (unique?.Data != null)
            {
                SetProperty(gridPatternDoc, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UNIQUE_GRID_PROPERTY, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UniqueCustomPropertyValue(unique));
            }

            // The whole properties document is stored back as the attribute's text; the DOM
            // escapes it when the form is serialized.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", gridPatternDoc.OuterXml);

            // The rows attribute is created when missing and overwritten otherwise.
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                // Parameters are joined with commas and no spaces; for example, "&A" and "&B"
                // become "&A,&B".
                SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",",dataSelectorParameters));
            }

            // Runs last, with the variable map built earlier, so the Selected references get the
            // generated panel's variable name.
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Updates the Value of the Property whose Name text equals propName; otherwise it appends
        // a new Property with that name and value. The document must contain a Properties element,
        // and propName is placed inside single quotes in the XPath.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode existingNameNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (existingNameNode != null)
            {
                existingNameNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }

            XmlNode propertyNode = customPropDoc.CreateElement("Property");
            XmlNode propertyNameNode = customPropDoc.CreateElement("Name");
            XmlNode propertyValueNode = customPropDoc.CreateElement("Value");
            propertyNameNode.InnerText = propName;
            propertyValueNode.InnerText = value;
            propertyNode.AppendChild(propertyNameNode);
            propertyNode.AppendChild(propertyValueNode);
            customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
        }

        // With row selection, every Selected reference in the region and its HTML forms is
        // rewritten to the mapped variable. If none exists, this throws, because the layout cannot
        // support item selection. Without row selection, all those references are removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key exists only when AddControlTransformationsForGrids ran for grid content;
                // it holds the mapped reference, including the leading "&".
                string multirowSelectVariableXpath = variableNameMap["&" + this.GetVariableNameFromId("Selected")];


                // The flag is shared by the abstract-form loop and the HTML-form loop, so one
                // match in either form is enough to avoid the exception.
                bool variableDataXmlFound = false;
                foreach (XmlNode variableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    variableNode.Attributes["attribute"].Value = multirowSelectVariableXpath;
                    variableDataXmlFound = true;
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variableNode in htmlFormNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        variableNode.Attributes["AttID"].Value = multirowSelectVariableXpath;
                        variableDataXmlFound = true;
                    }
                }

                if (!variableDataXmlFound)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                // Without row selection the variable must not reach the generated form, so its
                // data elements are detached from their parents.
                foreach (XmlNode variableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    variableNode.ParentNode.RemoveChild(variableNode);
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variableNode in htmlFormNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        variableNode.ParentNode.RemoveChild(variableNode);
                    }
                }
            }
        }
        #endregion
        #region Detail Transformations

        // The web form node is passed as the processor that receives the rewritten HTML forms and
        // returns their new ids.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, dynLayoutForm, methodNameMap);
            return dynLayoutForm.OuterXml;
        }

        // The detail pipeline runs the shared steps in the same order as the grid path: auxiliary
        // renames, instance transformations, control and event renaming, then HTML-form
        // registration. It has no grid settings, no removal of unfilled slots and no invisible
        // section.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();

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

        // Matches the exact attribute value, including "&", for each map entry. For example,
        // "&Total" mapped to "&P_Total" rewrites data attributes and gxAttribute AttIDs equal to
        // "&Total".
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> variableMap in auxiliarVariablesMap)
            {
                foreach (XmlNode variableNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", variableMap.Key)))
                {
                    variableNode.Attributes["attribute"].Value = variableMap.Value;
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variableNode in htmlFormNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", variableMap.Key)))
                    {
                        variableNode.Attributes["AttID"].Value = variableMap.Value;
                    }
                }
            }
        }

        // Renames controlName and onClickEvent in the abstract form, and eventGX, Event,
        // ControlName and id in the HTML forms. The XPaths start with "//", so each search covers
        // the whole owning document rather than only the subtree passed in. As a result, every
        // HTML form is searched through the same document.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> controlMap in controlNameMap)
            {
                foreach (XmlNode controlNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", controlMap.Key)))
                {
                    WebLayoutHelper.SetProperty(controlNode, "controlName", controlMap.Value);
                }
            }

            foreach (KeyValuePair<string, string> eventMap in layoutEventsMap)
            {
                foreach (XmlNode triggerEventNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventMap.Key)))
                {
                    WebLayoutHelper.SetProperty(triggerEventNode, "onClickEvent", eventMap.Value);
                }
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                //event mapping 
                foreach (KeyValuePair<string, string> eventMap in layoutEventsMap)
                {
                    foreach (XmlNode eventNode in htmlFormNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", eventMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "eventGX", eventMap.Value);
                    }
                    foreach (XmlNode eventNode in htmlFormNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", eventMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "Event", eventMap.Value);
                    }
                }

                //control name mapping 
                foreach (KeyValuePair<string, string> controlMap in controlNameMap)
                {
                    foreach (XmlNode controlNode in htmlFormNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", controlMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "ControlName", controlMap.Value);
                    }
                }

                foreach (KeyValuePair<string, string> controlMap in controlNameMap)
                {
                    foreach (XmlNode controlNode in htmlFormNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", controlMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "id", controlMap.Value);
                    }
                }
            }
        }

        // Each collected HTML form is registered with the processor using its edited inner XML.
        // The html element that used the old formId then receives the returned id.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> kvp in htmlFormNodes)
            {
                XmlNode htmlFormUsingNode = node.SelectSingleNode(".//html[@formId=\"" + kvp.Key + "\"]");
                // add the new formId to the generated tree
                int newFormId = processor.AddHTMLFormSection(kvp.Value.InnerXml);
                htmlFormUsingNode.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Maps each html element's formId to its Form element. Two html elements with the same
        // formId make Dictionary.Add throw ArgumentException.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            }

            return htmlFormNodes;
        }


        // Rewrites the layout's event code for the generated panel in four regex passes. The first
        // pass handles words between non-word characters, using control names. The second handles
        // variables followed by a control property, the third plain "&" variables, and the fourth
        // "Do" calls to quoted subroutine names. Conditional slots that do not apply are stripped
        // afterwards.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> namesMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNamesMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, namesMap, variableNamesMap, varAsControlNameMap);

            Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

            // The lookbehind and lookahead require a non-word character on both sides, so a word
            // at the very start or end of the text is not visited.
            string eventSource = Regex.Replace(layoutSource, @"(?<=\W)(\w+)(?=\W)", new ControlMatchEvaluator(namesMap).Evaluator);
            // This property-qualified pass runs before the plain-variable pass so that a variable
            // used as a control gets its varAsControlNameMap mapping, with case ignored.
            eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNamesMap).Evaluator);
            // Only the quoted name after "Do" plus whitespace is passed to the evaluator with the
            // method-name map from the content.
            eventSource = Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            eventSource = RemoveUnneededSlots(eventSource, content);

            return eventSource;
        }

        // Only grid content has conditional slots to strip; other content is returned unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }

            return eventSource;
        }

        // Example: grid content with no row selection but with actions loses only the
        // GridHasRowSelection slot.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string eventSourceNoSlots = eventSource;

            if (!content.HasRowSelection())
            {
                eventSourceNoSlots = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventSourceNoSlots);
            }

            if (!content.HasActions())
            {
                eventSourceNoSlots = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", eventSourceNoSlots);
            }

            return eventSourceNoSlots;
        }


        // The auxiliary map is discarded here, but its entries still reach variableNameMap through
        // the five-argument overload.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // The maps are filled in priority order. First come the user region, then grid and
        // Selected, then what each content node adds, then auxiliary variables. Last come defaults
        // for every remaining control name in the stored form. The fallbacks use ContainsKey, so
        // earlier specific entries win. The Add calls expect empty maps.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();

            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (KeyValuePair<string, string> var in auxiliarVariablesMap)
            {
                // Add throws ArgumentException if a content node already mapped the same variable
                // name.
                variableNameMap.Add(var.Key, var.Value);
            }

            // The fallbacks read the stored form, so controls that exist only after transformation
            // are not mapped.
            var dynLayoutForm = GetDynamicLayoutWebFormRoot();

            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only grid content maps the grid control and the Selected variable; without it, later
        // grid steps that index these keys throw.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                // grid control
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());

                //we need to map the multirow select variable to the generated variable name
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
            IEnumerable<IDynamicLayoutContentNode> contentNodes = content.GetContentNodes();

            // We need to first get all nodes in the dynamic layout and generate the matches
            foreach (IDynamicLayoutContentNode contentNode in contentNodes)
            {
                contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            // Each auxiliary variable maps "&Name" to "&" plus the generated panel's name for it;
            // the indexer lets later entries replace earlier ones.
            foreach (Jalnora.Genexus.Common.Variable var in GetAuxiliarVariables())
            {
                variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
            }
        }

        // Gives every element with a non-empty controlName, anywhere in the document, a generated
        // name unless it is already mapped.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                {
                    controlNameMap[controlNode.Attributes["controlName"].Value] =
                        content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
                }
            }
        }
        
        // Maps HTML-form ControlName attributes through the content and id attributes to the
        // parent's InternalName, an underscore and the id. For example, parent "Orders" and id
        // "btn1" give "Orders_btn1". Each html element triggers a document-wide scan, and with the
        // ContainsKey checks, scans after the first add nothing. With no html element, none of
        // these are mapped.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode node in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[controlNode.Attributes["ControlName"].Value] =
                            content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
                    {
                        controlNameMap[controlNode.Attributes["id"].Value] =
                            this.Parent.InternalName + "_" + controlNode.Attributes["id"].Value;
                    }
                }
            }
        }

        // Splits the class attribute of the first table inside a grid on spaces and drops blank
        // entries; for example, "Row  Card " gives "Row" and "Card". The result is empty when
        // there is no such table or class.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            var dynLayoutForm = GetDynamicLayoutWebFormRoot();
            XmlNode mainTable = dynLayoutForm.SelectSingleNode("//grid/table");
            if (mainTable != null && mainTable.Attributes != null && mainTable.Attributes["class"] != null)
            {
                string classValue = mainTable.Attributes["class"].Value;
                if (!String.IsNullOrEmpty(classValue))
                {
                    return classValue.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<string>();
        }

        // Looks up the mapped name of the grid's first table using the full control map. When the
        // table or its controlName is missing, the key is null and the dictionary indexer throws
        // ArgumentNullException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {

            var dynLayoutForm = GetDynamicLayoutWebFormRoot();
            XmlNode mainTable = dynLayoutForm.SelectSingleNode("//grid/table");
            var controlName = mainTable == null || mainTable.Attributes == null || mainTable.Attributes["controlName"] == null ? null : mainTable.Attributes["controlName"].Value;

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[controlName];
        }

        // Auxiliary variables are those in the object's variables part that are neither standard
        // nor among the layout's last generated variables. The filter is lazy and is re-evaluated
        // on each enumeration.
        public IEnumerable<Jalnora.Genexus.Common.Variable> GetAuxiliarVariables()
        {
            IEnumerable<string> layoutGeneratedVariables = this.LastGeneratedVariables();
            return FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>().Variables
                .Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);

        }
        // Every call parses a new document, so callers can edit the returned region freely; the
        // result is null when the stored form has no user region.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument dynLayoutForm = new XmlDocument();
            dynLayoutForm.LoadXml(FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent);

            return dynLayoutForm.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        // Updates the Value under the Property whose Name text equals propName, or appends a new
        // Property when none exists. The absolute "/Properties" path requires Properties to be the
        // document's root element.
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            // Create Property elements
            XmlNode propertyNameNode = null;

            XmlNode propElements = doc.SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (propElements == null)
            {
                XmlNode propertyNode = doc.CreateNode(XmlNodeType.Element, "Property", null);
                propertyNameNode = doc.CreateNode(XmlNodeType.Element, "Name", null);
                XmlNode propertyValueNode = doc.CreateNode(XmlNodeType.Element, "Value", null);
                // Add data to the Property elements
                propertyNameNode.InnerText = propName;
                propertyValueNode.InnerText = propValue;
                // Assemble the DOM
                propertyNode.AppendChild(propertyNameNode);
                propertyNode.AppendChild(propertyValueNode);
                doc.SelectSingleNode("/Properties").AppendChild(propertyNode);
                return;
            }

            propElements.InnerText = propValue;
        }

        // Creates the attribute when absent so the assignment below always has a target; an
        // existing value is simply overwritten.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute newProp = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(newProp);
            }
            node.Attributes[name].Value = value;
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
