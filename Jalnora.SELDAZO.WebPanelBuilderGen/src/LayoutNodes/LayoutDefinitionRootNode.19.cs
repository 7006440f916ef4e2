/*
 * Builds the root designer node of a dynamic layout and turns copies of its saved web form into
 * grid or detail content for a generated panel. The layout's web form part is parsed as XML, and
 * everything downstream works on the table whose controlName comes from the "UserRegion" id,
 * together with the HTML form sections that its html elements reference by formId. The grid and
 * detail paths run a fixed sequence: build name maps from the layout content, adjust grid
 * properties (grid path only), rename auxiliary variables, let each content node apply its
 * changes, drop unused elements (grid path only), rename controls and events, then register the
 * HTML form sections with a processor. GetMappedSource applies the same name maps to event source
 * text with regular expressions.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework.Selection;
    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Core.UI.Designers;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Collections;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.ExtendProperties;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.GridNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Artech.Udm.Framework;
    using LanviRa.Resources;
    using LanviRa.Utils.PropertiesDefinition;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;

    // These attributes declare the control, variable and method ids that GetControlNameFromId,
    // GetVariableNameFromId and GetMethod use in this class, such as "MainTable", "Grid",
    // "UserRegion", "UnusedItemsSection" and "Selected". Each name template carries an
    // {InternalName} placeholder.
    [ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainTable_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "GridTable", true)]

    [ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UserRegion", true)]

    [VariableDef("Selected", VariableVisibilityType_Enum.Hidden, "Selected_{InternalName}", true)]

    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadGridState({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_Search({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'SaveGridState({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'RefreshGridActions({InternalName})'", true)]

    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "Refresh", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "Load", true)]

    [ObjectDesigner.Interop.NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Uses Title as the caption whenever it is non-empty. A null or empty Title falls back to
        // the base caption.
        public override string InternalCaption
        {
            get { return String.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
        }

        // This property is hidden by IsVisibleProperty. Its declared default is Responsive, but
        // GetDefaultValue works out the real default from the model's responsive setting.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("")]
        [System.ComponentModel.DefaultValue(WebFormGenerators_Enum.Responsive)]
        [System.ComponentModel.Category("Web Form Generation")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        // The base resolver is asked first. If it declines, only "WebFormGenerator" is resolved
        // here, and any other property name throws. A property added later without a base default
        // therefore needs its own branch here, or reading its default will fail.
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            bool isResponsive = false;

            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            else if (propertyName == "WebFormGenerator")
            {
                isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                // For example, a model whose web form defaults are responsive yields Responsive;
                // any other model yields Denormalized.
                value = isResponsive ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Denormalized;
                return true;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Hides exactly one property, WebFormGenerator, from the property grid and shows every
        // other property.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // The && short-circuits, so the folder location check runs only when the components check
        // passed. ValidateObjectLocation returns true on every path, so only a missing or empty UI
        // elements node can make validation fail.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            isValid = isValid && this.ValidateComponentsPresence(output);
            isValid = isValid && this.ValidateObjectLocation(output);

            return isValid;
        }

        // Walks up the Parent chain from the edited KB object until it reaches the
        // "DesignerLayouts" folder or runs out of parents. Reaching null means the layout lives
        // elsewhere, and that is reported only as a warning. When the model has no such folder,
        // nothing is checked.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject currentKbObj = this.FormDesignerPart.KBObject;
            Folder designerLayoutFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

            if (designerLayoutFolder != null)
            {
                // Comparison is by Key, not by reference, so a different instance that represents
                // the same folder still ends the walk.
                while ((currentKbObj != null) && (currentKbObj.Key != designerLayoutFolder.Key))
                {
                    currentKbObj = currentKbObj.Parent;
                }

                if (currentKbObj == null)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
                }
            }

            return true;
        }

        // Fails with an error when the UI elements child is absent or has no children. Without
        // components there is nothing to place into the layout, and later steps call
        // GetChildByType on this child expecting it to exist.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = null;

            uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if ((uiElementsNode == null) || (uiElementsNode.Children.Count == 0))
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        // Assembles a multi-form document. The main table's first row holds the user region, taken
        // either from the saved form or from a generated skeleton. The second row holds the unused
        // items section. Copies of the HTML forms that the region references follow the detail
        // form. The XmlNode produced by AppendDynamicLayoutContent feeds both later steps, so it
        // must be built first.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            XmlNode node = null;

            // The main layout form is written with id 1 and is the root form. HTML forms copied in
            // later keep their own ids.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendDynamicLayoutContent(sb, webFormPart, out node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            // This call comes after </Form> is closed, so each referenced HTML form becomes a
            // sibling Form element of the multi-form rather than part of the layout's detail.
            AppendLayoutsUsedInUserRegion(sb, node);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // Copies the full Form element for each html reference inside the user region, taking it
        // from the same saved document. When the region came from the generated skeleton, node is
        // null and no forms are added.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                foreach (XmlNode html in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        // Writes the unused items table. For grid layouts it first adds the Selected variable
        // cell, unless the user region already places that variable in the abstract form or in one
        // of its HTML forms. Each UI element child that implements IDynamicLayoutDefinitionNode
        // then appends its own unused controls. Children that do not implement it are skipped.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            List<XmlNode> htmlForms;
            Dictionary<string, object> parameters = null;

            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            htmlForms = GetHtmlForms(contentContainer);
            if (LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                // A null container means the skeleton region was generated. That skeleton never
                // contains Selected, so grid layouts always get the extra cell in that case.
                if ((contentContainer == null) ||
                    ((contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null) &&
                     (!htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    parameters = new Dictionary<string, object>();
                    // Places the Selected checkbox without a caption.
                    parameters["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, parameters));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html element's formId to the matching Form element in the same document.
        // Results follow document order, and two references to one formId give two entries. A null
        // container yields an empty list.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));
                }
            }

            return htmlForms;
        }

        // Search expressions for the Selected variable in the abstract form. The abstract form
        // refers to variables through a data element whose attribute value is the name prefixed
        // with "&". For a variable named V the expression is .//data[@attribute="&V"].
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // HTML forms refer to the same variable through gxAttribute elements whose AttID holds
        // "&V". Each place that looks for Selected therefore checks both this expression and the
        // previous one.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // GetDynamicLayoutWebFormRoot and AppendDynamicLayoutContent use this expression to pick
        // the region table. All grid and detail transformations therefore operate on that subtree
        // and on the Form elements it references.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
            }
        }

        // GetAbstractWebForm uses this expression to check that a grid layout's region contains
        // its grid. ApplyGridSpecificTransformations uses it to find the grid to rewrite.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
            }
        }

        // Parses the web form part's editable content each time it is called. If the region table
        // is missing, a skeleton region is written. For grid layouts that skeleton holds an empty
        // grid wrapping a GridTable with one empty row, and node stays null. Otherwise the saved
        // region is copied verbatim, and node points into the freshly parsed document so that
        // later steps can follow its html references.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc;
            node = null;

            doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
            if (node == null)
            {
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
            else
            {
                // A grid layout whose saved region has lost its Grid control is rejected here
                // rather than producing a form that later grid transformations could not find.
                if ((this.LayoutType == DynamicLayoutTypeEnum.Grid) && (node.SelectNodes(this.GridXpathSearchExpression).Count == 0))
                {
                    throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
            }
        }

        // Only the abstract web form is produced for this node. The concrete web form is always
        // empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

        // Yields a single Boolean variable with id "Selected" for grid layouts and nothing
        // otherwise. As an iterator, it reads LayoutType when it is enumerated, not when it is
        // called.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN }, "Selected");
            }
        }

        // Supplies the initial body for each declared method. Start and Refresh always get a
        // placeholder comment. Load gets one only for grid layouts. The grid subroutines get a
        // stub for grid layouts and null otherwise. Ids not listed here are passed to the base
        // class.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Refresh":
                case "Start":
                    // The {0} takes the method kind, so an event such as Start yields text naming
                    // its MethodType.
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    else
                        return null;

                case "UMultirowItemSelected":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "UserPagingLast":
                case "UserPagingNext":
                case "LoadGridState":
                case "SubGridSearch":
                case "UpdatePagingControls":
                case "SaveGridSettings":
                case "SaveGridState":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "MultirowItemSelectedSubroutine":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    else
                        return null;

                default:
                    return base.GetMethod(method);
            }
        }

        // Parses the events part source into code fragments and maps them to generated methods. It
        // returns the source of the first method whose InternalId equals eventId, or null when the
        // events part holds no such generated method.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            string Response = null;
            EventsPart eventsPart = this.FormDesignerPart.KBObject.Parts.Get<EventsPart>();
            BaseCollection<CodeFragment> fragments = CodeFragment.GetParsedEventLines(eventsPart.Source);
            Dictionary<MethodDefAttribute, MethodCode> generatedEventsDictionary = this.GetEventsPartGeneratedEvents(fragments);

            MethodDefAttribute value = generatedEventsDictionary.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (value != null)
                Response = generatedEventsDictionary[value].Source;
            return Response;
        }

        // No declared method takes parameters from this node.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameter lists are never preserved for these methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Returns one field name per UI elements child, in child order, using each child's
        // InternalName.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> fieldNames = new List<string>();
            foreach (BaseDesignerNode childNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fieldNames.Add(childNode.InternalName);
            }

            return fieldNames;
        }

        // Returns the first event node whose MethodName equals methodName exactly, using
        // case-sensitive string equality. It returns null when there is no match or when the child
        // is not an event node.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => (n is LayoutDefinitionEventNode) && (((LayoutDefinitionEventNode)n).MethodName == methodName)) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when no events node exists. Otherwise it returns a lazily
        // filtered view of that node's event children.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
            {
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            else
            {
                return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
            }
        }

        // Starts from a freshly loaded copy of the user region, so the stored web form part is
        // never modified. The returned XML has its html formIds renumbered to the indexes that the
        // processor assigned.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();

            this.ApplyGridTransformations(dynLayoutForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return dynLayoutForm.OuterXml;
        }

        // Order matters here. Name maps are built first. Grid properties are set next, then
        // auxiliary variables are renamed before content nodes apply their own changes, so those
        // changes see the final variable names. Unused elements are removed, then controls and
        // events are renamed. HTML forms are registered after every edit, because UpdateHtmlForms
        // copies their XML at that moment. The content must implement a grid, because the "Grid"
        // key in controlNameMap is added only in that case.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            // The content's unique setting is passed only when the content asks for it to be set
            // on the grid control. Otherwise null is passed and the unique property is left out.
            this.ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            // this method must be invoked after the customization so attributes map to variables present in grid instance.
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            // must be applied after transformations to not remove variables introduced in buttons (user grid has paging on html forms)
            this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            // Renaming runs after the removal pass, so it touches only elements that remain in the
            // instance.
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            this.UpdateHtmlForms(node, htmlFormNodes, processor);

            // Runs last, so the invisible section added to the grid uses the names that the
            // content returns and is not changed by any earlier mapping.
            this.AddInvisibleAttributes(node, content);
        }

        /// <summary>
        /// - When two actions can be applied to an attribute or variable such as footers and headers that using the same field in the layout but different web forms we may end up with forms with references to elements that do not exist in the final layout form. To avoid this we first create the forms with all actions defined for the webform attributes/variables. 
        /// - Only after the transformation is applied we can determine if any of these control or variables are performing an action different from the one we are interested in. 
        /// - If this is the case we will remove the form section so the action is applied to the instance so no duplicate information appears.
        /// </summary>
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            // Matches are collected first and removed afterwards, so no XPath result list is
            // enumerated while the tree changes.
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            // Selects attribute groups whose InternalName equals no content node's LayoutSlotName,
            // meaning the instance left that slot unused. Both the abstract form table and its
            // HTML form counterparts are queued for removal.
            foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode xmlNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(xmlNode);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode xmlNode in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(xmlNode);
                    }
                }
            }

            // Applies the same slot filter to action nodes. Each action node supplies its own
            // search expressions for the abstract and HTML forms.
            foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode xmlNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(xmlNode);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode xmlNode in htmlForm.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(xmlNode);
                    }
                }
            }

            foreach (XmlNode xmlNode in nodesToRemove)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
            }
        }

        // Asks the content which attributes and variables should be present but invisible, given
        // the variable slots the layout places. If there are none, or no grid table exists under
        // node, nothing is added. Otherwise one row with a section of items is appended to the
        // first grid table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> attributesInWebForm = this.GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(attributesInWebForm);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(attributesInWebForm);

            if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                return;
            }

            // Only the first grid table under the node receives the section.
            XmlNode gridTable = node.SelectSingleNode(".//grid/table");
            if (gridTable == null)
            {
                return;
            }

            XmlDocument doc = new XmlDocument();

            StringBuilder sections = new StringBuilder();
            sections.Append(WebLayoutHelper.BeginTableRow());
            sections.Append(WebLayoutHelper.BeginTableCell());
            sections.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (string attribute in invisibleAttributes)
            {
                sections.Append(WebLayoutHelper.BeginSectionItem());
                sections.Append(WebLayoutHelper.Attribute(attribute));
                sections.Append(WebLayoutHelper.EndSectionItem());
            }

            foreach (string variable in invisibleVariables)
            {
                sections.Append(WebLayoutHelper.BeginSectionItem());
                sections.Append(WebLayoutHelper.Variable(variable));
                sections.Append(WebLayoutHelper.EndSectionItem());
            }

            sections.Append(WebLayoutHelper.EndSection());
            sections.Append(WebLayoutHelper.EndTableCell());
            sections.Append(WebLayoutHelper.EndTableRow());

            // The fragment is parsed in a separate document so it can be built as text with
            // WebLayoutHelper before being inserted.
            doc.LoadXml(sections.ToString());

            // Nodes belong to the document that created them, so the fragment is deep-imported
            // into the grid's document before it is appended.
            gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // Reads a fresh copy of the stored region rather than the node being transformed. It
        // yields the InternalName of every variable node that appears in the abstract form or in
        // any referenced HTML form. Because it is lazy, each enumeration parses the web form part
        // again.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode layoutAbstractForm = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(layoutAbstractForm);
            var variableNodes = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>();
            foreach (LayoutDefinitionVariableNode node in variableNodes)
            {
                string internalName = node.InternalName;

                bool htmlExists = htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(node.VariableHTMLXpathSearchExpression) != null);
                if (layoutAbstractForm.SelectSingleNode(node.VariableXpathSearchExpression) != null || htmlExists)
                {
                    yield return internalName;
                }
            }
        }

        // Every content node is applied to the abstract form first. Then, for each HTML form,
        // every content node is applied to that form in the same order.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            foreach (IDynamicLayoutContentNode contnetNode in contentNodes)
            {
                contnetNode.ApplyTransformation(node, this.GetChildByType<LayoutDefinitionUIElementsNode>());
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode contnetNode in contentNodes)
                {
                    contnetNode.ApplyTransformationToHtmlForm(htmlForm, this.GetChildByType<LayoutDefinitionUIElementsNode>());
                }
            }
        }

        // Finds the grid in the region and throws if it is missing. It renames the grid, sets its
        // SDT collection when one is given, and rebuilds the serialized custom properties from
        // variable names, responsive column counts, order, conditions, paging and unique settings.
        // It then writes rows and the data selector and finally handles the Selected variable.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            XmlNode grid = node.SelectSingleNode(this.GridXpathSearchExpression);
            if (grid == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
            }

            grid.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(grid, "collection", gridSDTCollection);
            }

            XmlDocument customPropsDoc = new XmlDocument();
            // Existing custom properties get variable renames and the four column counts. For
            // example, columnsSmall 2 sets multi_columns_sm to "2". When the grid has none, an
            // empty Properties root is used and no column counts are written.
            if (grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> keyValuePair in variableNameMap)
                {
                    customProperties = customProperties.Replace(keyValuePair.Key, keyValuePair.Value);
                    // Custom properties are XML text, so a variable can appear either raw or with
                    // its ampersand escaped. Both forms are replaced: for example, "&Selected" and
                    // "&amp;Selected" both become the mapped name.
                    customProperties = customProperties.Replace(keyValuePair.Key.Replace("&", "&amp;"), keyValuePair.Value.Replace("&", "&amp;"));
                }

                XmlDocument responsiveDoc = new XmlDocument();
                responsiveDoc.LoadXml(customProperties);
                this.SetCustomProperty(responsiveDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                this.SetCustomProperty(responsiveDoc, "multi_columns_sm", columnsSmall.ToString());
                this.SetCustomProperty(responsiveDoc, "multi_columns_md", columnsMedium.ToString());
                this.SetCustomProperty(responsiveDoc, "multi_columns_lg", columnsLarge.ToString());
                // The rewritten properties are copied as text into customPropsDoc, which
                // SetProperty then edits.
                customPropsDoc.InnerXml = responsiveDoc.OuterXml;
            }
            else
            {
                customPropsDoc.InnerXml = "<Properties></Properties>";
            }

            // ControlOrder is written only when orders is non-empty. ControlWhere is always
            // written, so a null or empty condition gives an empty Value.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(customPropsDoc, "ControlOrder", orders);
            }

            SetProperty(customPropsDoc, "ControlWhere", conditions);

            // Paging mode is compared as enum text. Infinite scrolling writes 1, and ScrollBar
            // becomes 1 only for the Form scroll bar and 0 otherwise. Any other mode writes
            // InfiniteScrolling 0 and leaves ScrollBar untouched.
            if (pagingMode == PagingModes_Enum.InfiniteScrolling.ToString())
            {
                SetProperty(customPropsDoc, "InfiniteScrolling", 1.ToString());
                if (scrollBar == ScrollBar_Enum.Form.ToString())
                {
                    SetProperty(customPropsDoc, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(customPropsDoc, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(customPropsDoc, "InfiniteScrolling", 0.ToString());
            }

            // The unique property is written only when a unique setting exists and carries data.
            if (unique?.Data != null)
            {
                SetProperty(customPropsDoc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
            }

            // The custom properties are stored on the grid as a serialized XML string in an
            // attribute, not as child nodes.
            this.SetXmlProperty(grid, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropsDoc.OuterXml);

            this.SetXmlProperty(grid, "rows", maxRows.ToString());

            // For example, a selector with parameters ["A", "B"] gets dataSelectorParameters "A,B"
            // beside the selector's KB reference text.
            if (dataSelector != null)
            {
                this.SetXmlProperty(grid, "dataSelector", new KBObjectReference(dataSelector).ToString());
                this.SetXmlProperty(grid, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            this.UpdateMultirowSelectVariable(grid, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Looks for a Property whose Name text equals propName anywhere in the document and
        // overwrites its Value. When none exists, a new Property with Name and Value is appended
        // to the first Properties element. The existing-property branch assumes a Value child is
        // present.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propertyNodeName = null;
            XmlNode propertyNode = null;
            XmlNode propertyValueNode = null;

            propertyNodeName = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (propertyNodeName != null)
            {
                propertyValueNode = propertyNodeName.ParentNode.SelectSingleNode("./Value");
                propertyValueNode.InnerText = value;
            }
            else
            {
                propertyNode = customPropDoc.CreateElement("Property");

                propertyNodeName = customPropDoc.CreateElement("Name");
                propertyValueNode = customPropDoc.CreateElement("Value");
                propertyNodeName.InnerText = propName;
                propertyValueNode.InnerText = value;

                propertyNode.AppendChild(propertyNodeName);
                propertyNode.AppendChild(propertyValueNode);

                customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
            }
        }

        // With row selection enabled, every Selected reference in the grid and its HTML forms is
        // repointed to the content's mapped variable. If none is found anywhere, an exception is
        // thrown, because the instance would have no way to select rows. Without selection, every
        // such reference is removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key and the value both keep the "&" prefix, matching the way data and
                // gxAttribute elements name variables. AddControlTransformationsForGrids supplies
                // this entry only for grid content.
                var variableInGrid = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
                bool found = false;
                foreach (XmlNode attribute in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    attribute.Attributes["attribute"].Value = variableInGrid;
                    found = true;
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode xmlNode in htmlForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        xmlNode.Attributes["AttID"].Value = variableInGrid;
                        found = true;
                    }
                }

                if (!found)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode attribute in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    attribute.ParentNode.RemoveChild(attribute);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode xmlNode in htmlForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        xmlNode.ParentNode.RemoveChild(xmlNode);
                    }
                }
            }
        }

        // Works on a fresh copy of the user region and passes the web form node as the processor
        // that receives the HTML form sections.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();

            this.ApplyDetailTransformations(layoutContentNode, webFormNode, dynLayoutForm, methodNameMap);

            return dynLayoutForm.OuterXml;
        }

        // Follows the grid path without the grid property step, the removal of unused slots or the
        // invisible attributes section. Auxiliary variables are still renamed before content nodes
        // apply their changes, and HTML forms are registered last.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            this.UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Keys and values are "&"-prefixed variable names. Only exact matches are rewritten: data
        // elements by their attribute value in the abstract form, and gxAttribute elements by
        // AttID in HTML forms.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> keyValuePair in auxiliarVariablesMap)
            {
                foreach (XmlNode attribute in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", keyValuePair.Key)))
                {
                    attribute.Attributes["attribute"].Value = keyValuePair.Value;
                }
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> keyValuePair in auxiliarVariablesMap)
                {
                    foreach (XmlNode xmlNode in htmlForm.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", keyValuePair.Key)))
                    {
                        xmlNode.Attributes["AttID"].Value = keyValuePair.Value;
                    }
                }
            }
        }

        // Rewrites controlName and onClickEvent values for the abstract form, and eventGX, Event,
        // ControlName and id values for HTML forms. Every expression starts with "//", so it
        // searches the whole owner document rather than only the node or form passed in. After the
        // first rename, an old key no longer matches, so repeating the search for each HTML form
        // finds nothing new.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> keyValuePair in controlNameMap)
            {
                foreach (XmlNode attribute in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", keyValuePair.Key)))
                {
                    WebLayoutHelper.SetProperty(attribute, "controlName", keyValuePair.Value);
                }
            }

            foreach (KeyValuePair<string, string> keyValuePair in layoutEventsMap)
            {
                foreach (XmlNode attribute in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", keyValuePair.Key)))
                {
                    WebLayoutHelper.SetProperty(attribute, "onClickEvent", keyValuePair.Value);
                }
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> keyValuePair in layoutEventsMap)
                {
                    foreach (XmlNode attribute in htmlForm.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", keyValuePair.Key)))
                    {
                        WebLayoutHelper.SetProperty(attribute, "eventGX", keyValuePair.Value);
                    }

                    foreach (XmlNode attribute in htmlForm.SelectNodes(String.Format("//*[@Event=\"{0}\"]", keyValuePair.Key)))
                    {
                        WebLayoutHelper.SetProperty(attribute, "Event", keyValuePair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> keyValuePair in controlNameMap)
                {
                    foreach (XmlNode attribute in htmlForm.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", keyValuePair.Key)))
                    {
                        WebLayoutHelper.SetProperty(attribute, "ControlName", keyValuePair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> keyValuePair in controlNameMap)
                {
                    foreach (XmlNode attribute in htmlForm.SelectNodes(String.Format("//*[@id=\"{0}\"]", keyValuePair.Key)))
                    {
                        WebLayoutHelper.SetProperty(attribute, "id", keyValuePair.Value);
                    }
                }
            }
        }

        // For each collected form, this method finds the html reference in node by its original
        // formId and hands the form's inner XML to the processor. It then writes the index the
        // processor returns back into formId. The copied XML is fixed at this point, so every edit
        // to the forms must happen before this call.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> htmlForm in htmlFormNodes)
            {
                XmlNode htmlReference = node.SelectSingleNode(".//html[@formId=\"" + htmlForm.Key + "\"]");
                int newIndex = processor.AddHTMLFormSection(htmlForm.Value.InnerXml);
                htmlReference.Attributes["formId"].Value = newIndex.ToString();
            }
        }

        // Keys are the formId values of the html references. Dictionary.Add throws when two
        // references share a formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

            foreach (XmlNode htmlForm in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlForm.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlForm.Attributes["formId"].Value + "\"]"));
            }

            return htmlFormNodes;
        }

        // Maps layout event source onto the instance. Whole-word control names are replaced first.
        // Then "&var" followed by a web control property is rewritten through the
        // variable-as-control map, before the general variable pass so that this more specific
        // pattern is handled first. Quoted subroutine names after Do are rewritten through the
        // layout's event name map. Finally, grid conditional slots are removed.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> layoutGeneratedEventsMap = content.GetMethodNameTransformationMap(this);
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            // A name is matched only when a non-word character sits on both sides. For example, in
            // " Grid1.Visible" the word Grid1 is captured between the space and the dot.
            string eventSource = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

            // The match is case-insensitive and requires one character between the variable and a
            // property name from webControlProperties.
            eventSource = Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            eventSource = Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            // \x27 and \x22 are the apostrophe and the double quote, so both 'Sub' and "Sub" forms
            // after Do are captured, together with the quotes.
            eventSource = Regex.Replace(eventSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(layoutGeneratedEventsMap).Evaluator);

            eventSource = RemoveUnneededSlots(eventSource, content);

            return eventSource;
        }

        // Only grid content has conditional slots removed. Detail content is returned unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return this.RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            else
            {
                return eventSource;
            }
        }

        // Each slot is removed independently. Content with neither row selection nor actions loses
        // both the GridHasRowSelection and the GridHasGridAssociatedActions slots.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string unneededConds = eventSource;

            if (!content.HasRowSelection())
            {
                unneededConds = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", unneededConds);
            }

            if (!content.HasActions())
            {
                unneededConds = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", unneededConds);
            }

            return unneededConds;
        }

        // Convenience overload that builds and then discards the auxiliary map. Auxiliary names
        // still reach variableNameMap, because the full overload copies them in.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // The maps must start empty, because the UserRegion entry and the auxiliary variables are
        // added with Add, which throws on an existing key. Grid, child and auxiliary mappings come
        // first. The abstract-form and HTML-form passes then fill in only names that are still
        // unmapped, so explicit mappings always win over generated ones.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            // Auxiliary variables are added to the general variable map as well. Event source
            // mapping then renames them together with other variables, and a duplicate key already
            // placed by the grid or child steps makes Add throw.
            foreach (KeyValuePair<string, string> variableMapping in auxiliarVariablesMap)
            {
                variableNameMap.Add(variableMapping.Key, variableMapping.Value);
            }

            // Reads the stored region independently of any node being transformed, so the
            // generated control names come from the saved layout.
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();

            this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Grid content maps the Grid control to the content's grid name and maps "&"+Selected to
        // "&"+ the content's multirow selection variable.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Each content node adds its own control, variable and variable-as-control mappings,
        // resolved against the layout's UI elements.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Maps every auxiliary variable to the generated panel's name for it, both "&"-prefixed.
        // The indexer assignment lets a repeated name overwrite the earlier entry.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable variable in this.GetAuxiliarVariables())
            {
                variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
            }
        }

        // Reads the class attribute of the first grid table in the stored form and splits it on
        // spaces, dropping empty pieces. For example, "row  item" yields "row" and "item". A
        // missing table or class gives an empty sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridTableNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridTableNode != null && gridTableNode.Attributes != null && gridTableNode.Attributes["class"] != null)
            {
                string gridTableClass = gridTableNode.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(gridTableClass))
                {
                    return gridTableClass.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return System.Linq.Enumerable.Empty<string>();
        }

        // Takes the controlName of the stored grid table and returns the generated name that the
        // full transformation map assigns to it. That name normally comes from the abstract-form
        // pass when no explicit mapping exists.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string rootClass = null;
            Dictionary<string, string> controlNameMap, variableNameMap, varAsControlNameMap;

            XmlNode gridTableNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridTableNode != null && gridTableNode.Attributes != null && gridTableNode.Attributes["controlName"] != null)
            {
                rootClass = gridTableNode.Attributes["controlName"].Value;
            }
            else
            {
                rootClass = null;
            }

            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();

            varAsControlNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[rootClass];
        }

        // Every element with a non-empty controlName anywhere in the document gets a generated
        // name from the content, unless an earlier step already mapped it.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode formElement in dynLayoutForm.SelectNodes(@"//*[@controlName][@controlName!=""""]"))
            {
                if (!controlNameMap.ContainsKey(formElement.Attributes["controlName"].Value))
                {
                    controlNameMap[formElement.Attributes["controlName"].Value]
                        = content.GetGeneratedPanelControlNameFromLayoutName(formElement.Attributes["controlName"].Value);
                }
            }
        }

        // ControlName values get names generated by the content. Element ids are prefixed with the
        // parent node's InternalName, so with parent "Detail1", the id "btn" becomes
        // "Detail1_btn". Both queries cover the whole document, so the resulting entries do not
        // depend on which html reference is being visited. They are added only when at least one
        // reference exists.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlFormReference in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode formElement in dynLayoutForm.SelectNodes(@"//*[@ControlName][@ControlName!=""""]"))
                {
                    if (!controlNameMap.ContainsKey(formElement.Attributes["ControlName"].Value))
                    {
                        controlNameMap[formElement.Attributes["ControlName"].Value]
                            = content.GetGeneratedPanelControlNameFromLayoutName(formElement.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode formElement in dynLayoutForm.SelectNodes(@"//*[@id][@id!=""""]"))
                {
                    if (!controlNameMap.ContainsKey(formElement.Attributes["id"].Value))
                    {
                        controlNameMap[formElement.Attributes["id"].Value]
                            = this.Parent.InternalName + "_" + formElement.Attributes["id"].Value;
                    }
                }
            }
        }

        // Auxiliary variables are the object's non-standard variables that are absent from the
        // last generated set. The query is lazy and is evaluated when enumerated.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            VariablesPart parameters = this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>();
            var layoutGeneratedVariables = this.LastGeneratedVariables();
            return parameters.Variables.Where(var => (!layoutGeneratedVariables.Contains(var.Name)) && (!var.IsStandard));
        }

        // Parses a new document on each call, so callers can change the returned node freely. The
        // result is null when the saved form has no user region table.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument dynLayoutForm = new XmlDocument();

            dynLayoutForm.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);

            return dynLayoutForm.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        // Sets the Value of the Property whose Name text equals propName. If no such Property
        // exists, one is appended under the root Properties element. propName is placed inside
        // single quotes in the XPath. A null propValue leaves the Value empty.
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            XmlNode valueNode = null;
            XmlNode propertyNode = null;
            XmlNode nameNode = null;

            valueNode = doc.SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

            if (valueNode == null)
            {
                propertyNode = doc.CreateNode(XmlNodeType.Element, "Property", null);
                doc.SelectSingleNode("/Properties").AppendChild(propertyNode);

                nameNode = doc.CreateNode(XmlNodeType.Element, "Name", null);
                nameNode.InnerText = propName;
                propertyNode.AppendChild(nameNode);

                valueNode = doc.CreateNode(XmlNodeType.Element, "Value", null);
                propertyNode.AppendChild(valueNode);
            }

            valueNode.InnerText = propValue;
        }

        // Creates the attribute when it is missing so the final assignment always has a target. An
        // existing value is overwritten.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            XmlAttribute attribute;

            if (node.Attributes[name] == null)
            {
                attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }

            node.Attributes[name].Value = value;
        }

        // Returns a fixed help page id for this node.
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
