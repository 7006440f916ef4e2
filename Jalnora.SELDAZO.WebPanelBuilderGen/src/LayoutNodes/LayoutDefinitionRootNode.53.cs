/*
 * Turns a designer layout definition into web form XML and event code for a generated panel. While
 * the layout is edited, GetAbstractWebForm wraps the stored user region, or a default skeleton, in
 * a multi-form XML document and adds a hidden row for unused items. When the layout is applied,
 * GetGridAbstractWebForm and GetDetailAbstractWebForm reload a fresh copy of the stored user
 * region and build name maps from layout names to generated names with
 * GetControlsAndVariablesTransformationMap. They then rewrite that copy in a fixed order and end
 * by registering its HTML forms with a processor. GetMappedSource uses the same maps to rewrite
 * event source text with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The ids declared here ("Grid", "MainTable", "UserRegion", "Selected" and the method ids) are
    // the ids that GetControlNameFromId, GetVariableNameFromId and GetMethod look up below.
    // Grid-only subroutines are declared here for every layout, and GetMethod returns null for
    // them when LayoutType is not Grid.
    [NodeDefinition("WebPanelDesignerDynamicLayout",
        false,
        "LanviRa.Resources.Icons, WebDynamicLayout",
        typeof(Icons),
         InternalNameVisible = false,
        CaptionProperties = "Title")]

    [MethodDefAttribute("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDefAttribute("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_Search({InternalName})'", true)]
    [MethodDefAttribute("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'SaveGridState({InternalName})'", true)]
    [MethodDefAttribute("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Load", true)]
    [MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", true)]
    [MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", true)]

    [ControlDef("Grid", ControlType_Enum.NotAbstract, ControlVisibilityType_Enum.Hidden, "Grid", true)]
    [ControlDef("MainTable", ControlType_Enum.NotAbstract, ControlVisibilityType_Enum.Visible, "MainTable_{InternalName}", false)]
    [ControlDef("GridTable", ControlType_Enum.NotAbstract, ControlVisibilityType_Enum.Hidden, "GridTable", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.NotAbstract, ControlVisibilityType_Enum.Hidden, "UnusedItemsSection", true)]
    [ControlDef("UserRegion", ControlType_Enum.NotAbstract, ControlVisibilityType_Enum.Hidden, "UserRegion", true)]

    [MethodDefAttribute("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_PagingNext({InternalName})'", true)]
    [MethodDefAttribute("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDefAttribute("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_PagingFirst({InternalName})'", true)]
    [MethodDefAttribute("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_PagingLast({InternalName})'", true)]

    [VariableDef("Selected", VariableVisibilityType_Enum.Hidden, "Selected_{InternalName}", true)]
    [MethodDefAttribute("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ProcessSelection({InternalName})'", true)]
    [MethodDefAttribute("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDefAttribute("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDefAttribute("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadGridState({InternalName})'", true)]
    [MethodDefAttribute("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'RefreshGridActions({InternalName})'", true)]
    [MethodDefAttribute("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'HideMultipleActions({InternalName})'", true)]
    [MethodDefAttribute("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'HideSingleActions({InternalName})'", true)]

    public class LayoutDefinitionRootNode :
        BaseDesignerDynamicLayoutRootNode,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        IWebFormGenerator,
        ISelectWebFormGenerator,
        IVariablesGenerator,
        IMethodsGenerator,
        INodeIsVisibleProperty
    {
        #region Node X Manager

        public override string InternalCaption
        {
            get
            {
                // An unset or empty Title falls back to the base caption, so the node always shows
                // some caption.
                if (string.IsNullOrEmpty(this.Title))
                {
                    return base.InternalCaption;
                }

                return Title;
            }
        }

        // The DefaultValue attribute names ADVANCED_IR, but GetDefaultValue below works out the
        // real default from the model's responsive setting, and IsVisibleProperty hides the
        // property.
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.ADVANCED_IR)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return this.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { this.SetPropertyValue("WebFormGenerator", value); }
        }

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The base resolver gets the first chance. Only names it does not resolve reach the
            // branches below.
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            else if (propertyName == "WebFormGenerator")
            {
                // A responsive model gets ADVANCED_IR and any other model gets STANDARD.
                bool responsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);

                value = responsive ? WebFormGenerators_Enum.ADVANCED_IR : WebFormGenerators_Enum.STANDARD;
                return true;
            }

            // Any property name that neither the base nor this node resolves is an error, not a
            // silent null default.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Hides WebFormGenerator from the property editor. Every other property stays visible.
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }

            return true;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            // The && short-circuits, so the location check runs only when the components check has
            // passed.
            isValid = isValid && this.ValidateComponentsPresence(output);
            isValid = isValid && this.ValidateObjectLocation(output);

            return isValid;
        }

        // Walks up the parent chain of the edited object to see whether it lies under the
        // "DesignerLayouts" folder. Outside that folder it only adds an Info message and still
        // returns true, so location never makes validation fail. If the model has no such folder,
        // no check is made.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject parentKBObject = this.FormDesignerPart.KBObject;

            Folder designerLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

            if (designerLayoutsFolder != null)
            {
                // The walk stops at the folder or at a null parent. Reaching null means the folder
                // is not among the ancestors.
                while (parentKBObject != null && parentKBObject.Key != designerLayoutsFolder.Key)
                {
                    parentKBObject = parentKBObject.Parent;
                }

                if (parentKBObject == null)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder,
                        this.FormDesignerPart.KBObject.Name), MessageLevel.Info, new FormDesignerPosition(this)));
                }
            }
            return true;
        }

        // A layout with no UI elements child, or one whose UI elements child has no children, gets
        // the same Warning and fails validation. Both cases are reported because later methods
        // enumerate that child's children.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            if (uiElementsNode == null)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            else if (uiElementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        #endregion

        #region IWebGeneratorContext Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Builds a main table with two rows. The first row holds the user region and the
            // second holds the hidden unused-items section. The HTML Form elements referenced from
            // the user region follow as siblings of the detail Form.
            StringBuilder sb = new StringBuilder();

            // The layout itself is the Form with id "1" (rootId). html elements inside it point at
            // other Form elements through their formId attribute.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            XmlNode userRegionContentContainer;

            // AppendDynamicLayoutContent must run first. Its out node, which is null when the
            // stored form has no user region table yet, is needed by both calls that follow.
            this.AppendDynamicLayoutContent(sb, webFormPart, out userRegionContentContainer);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            this.AppendUnusedControlsContent(sb, webFormPart, userRegionContentContainer);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            // The referenced Forms are written after the detail Form closes because they are
            // separate Form elements of the multi-form document, not children of the layout.
            this.AppendLayoutsUsedInUserRegion(sb, userRegionContentContainer);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // For each html element under the user region, copies the whole Form whose id equals that
        // element's formId from the same parsed document. A null node appends nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                foreach (XmlNode htmlSectionFormReference in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlSectionFormReference.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        // Fills the hidden "UnusedItemsSection" table with one row. Each UI element child may add
        // cells for controls the user did not place in the region, and grid layouts may also get a
        // cell with the selection variable.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            // The Selected variable is added only for grid layouts that do not already show it.
            // That holds when there is no user region yet, or when neither a data element in the
            // region nor a gxAttribute in any referenced HTML form names it. A new grid layout
            // with no region gets the variable here.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid
                && (contentContainer == null
                    || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
                        && !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // The parameter "labelPosition" = "None" renders the selection variable without a
                // caption.
                parameters["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, parameters));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // The Where filter lets the foreach cast each child to IDynamicLayoutDefinitionNode
            // without an InvalidCastException. Other children are skipped.
            foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children
                .Where(node => node is IDynamicLayoutDefinitionNode))
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the Form nodes referenced by html elements under the container, in document
        // order. A null container gives an empty list, so the Any call in
        // AppendUnusedControlsContent still works.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlSectionFormReference in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms
                        .Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlSectionFormReference.Attributes["formId"].Value + "\"]"));
                }
            }
            return htmlForms;
        }

        public string SelectedVariableXpathSearchExpression
        {
            // Matches data elements that bind the variable by name with a leading "&". For
            // example, if GetVariableNameFromId("Selected") gave "Selected_G", the pattern would
            // be .//data[@attribute="&Selected_G"].
            get { return @".//data[@attribute=""&" + this.GetVariableNameFromId("Selected") + @"""]"; }
        }

        public string SelectedVariableHTMLXpathSearchExpression
        {
            // The HTML-form counterpart of the expression above: HTML forms bind variables through
            // gxAttribute elements and their AttID attribute instead of data/@attribute.
            get { return @".//gxAttribute[@AttID=""&" + this.GetVariableNameFromId("Selected") + @"""]"; }
        }

        public string UserRegionXpathSearchExpression
        {
            // Locates the user region table by its generated control name.
            // GetDynamicLayoutWebFormRoot and AppendDynamicLayoutContent use it to find where the
            // stored layout starts.
            get { return @".//table[@controlName=""" + this.GetControlNameFromId("UserRegion") + @"""]"; }
        }

        public string GridXpathSearchExpression
        {
            // Used relative to the user region, so only a grid with the layout's grid control name
            // counts.
            get { return @".//grid[@controlName=""" + this.GetControlNameFromId("Grid") + @"""]"; }
        }

        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            // Parses the current editable content of the web form part. The out node belongs to
            // this new document, and AppendLayoutsUsedInUserRegion later uses its OwnerDocument to
            // find the referenced Forms.
            XmlDocument xDoc = new XmlDocument();

            xDoc.LoadXml(webFormPart.EditableContent);

            node = xDoc.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null)
            {
                // A stored grid layout whose region has lost its grid cannot be rendered, so it
                // throws instead of emitting a form without a grid.
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));

                // An existing region is copied unchanged, with all the user's edits kept.
                sb.Append(node.OuterXml);
            }
            else
            {
                // No region exists yet, so a default skeleton is emitted. It is a responsive table
                // named after "UserRegion" with one cell. Grid layouts also get a grid holding a
                // "GridTable" with one empty row, which the user then fills.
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

        public string GetWebForm(WebFormPart webFormPart)
        {
            // Always returns an empty string. The layout's form content is produced by
            // GetAbstractWebForm.
            return String.Empty;

        }

        #endregion

        #region IAdditionalVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Grid layouts declare one SINT variable with id "Selected", the row selection flag
            // the Selected bindings refer to. Other layouts declare none. The iterator runs
            // lazily, so LayoutType is read when the result is enumerated.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.SINT }, "Selected");
            }
        }

        #endregion

        #region IMethodsGenerator Members

        public override string GetMethod(MethodDefAttribute method)
        {
            // Supplies placeholder bodies for the layout's own methods. Start and Refresh always
            // get a note comment. Load gets one only for grid layouts. The grid subroutines get a
            // stub for grid layouts and null otherwise. Any other id goes to the base
            // implementation.
            switch (method.InternalId)
            {
                case "Start":
                case "Refresh":
                    // {0} is filled with method.MethodType, for example the Event value for the
                    // Start and Refresh events declared above.
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    return null;

                case "UpdatePagingControls":
                case "SubGridSearch":
                case "SaveGridState":
                case "SaveGridSettings":
                case "LoadGridState":
                case "RefreshGridPanelActions":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "DisplayPersistentActions":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "UserPagingFirst":
                case "UserPagingLast":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    return null;

                default:
                    break;
            }

            return base.GetMethod(method);
        }

        #endregion

        #region IEventsGenerator Members

        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // Parses the source of the object's events part on each call and returns the source of
            // the first generated event whose InternalId equals eventId. It returns null when none
            // matches.
            foreach (KeyValuePair<MethodDefAttribute, MethodCode> kvp in this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source)))
            {
                MethodDefAttribute def = kvp.Key;

                if (def.InternalId == eventId)
                {
                    return kvp.Value.Source;
                }
            }
            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No method of this layout gets generated parameters.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Parameters the user wrote are never kept for any method.
            return false;
        }

        #endregion

        // Lists the internal name of each direct child of the UI elements node, in child order. It
        // expects that child to exist, which ValidateComponentsPresence checks.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> result = new List<string>();

            foreach (BaseDesignerNode cn in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                result.Add(cn.InternalName);
            }
            return result;
        }

        #region DesignerLayout Methods

        //Returns the first layout event with that name, or null if there isnt one
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // MethodName is compared with ordinary string equality, so the match is
            // case-sensitive.
            return (GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode
                    && ((LayoutDefinitionEventNode)n).MethodName == methodName)) as LayoutDefinitionEventNode;
        }

        //Returns all the LayoutDefinitionEventNode children of that layout
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
            // A layout without an events node yields an empty sequence instead of throwing.
            if (eventsNode == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            // The filter and cast run lazily, each time the result is enumerated.
            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        /// <summary>
        /// Returns an abstract web form with the layout applied, calling the interface methods from <paramref name="content"/>
        /// </summary>
        /// <param name="content">The content object used to render the layout</param>
        /// <param name="processor">The processor used to add the HTML Form layout parts to the webpanel</param>
        /// <param name="orders">The grid orders, if any</param>
        /// <param name="conditions">The grid where clause, if any</param>
        /// <param name="maxRows">The maximum number of rows in the grid</param>
        /// <param name="sdtCollection">The collection the grid is based on, if any</param>
        /// <param name="shouldIncludeRowSelection">Whether the layout selection variable is mapped to the generated one or removed from the form</param>
        /// <param name="methodNameMap">The mapping that has webpaneldesigner layout method names as keys and the names used in the generated code as values</param>
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            // Works on a freshly parsed copy of the stored user region, so the transformations
            // below never change the layout's own web form part.
            XmlNode node = this.GetDynamicLayoutWebFormRoot();

            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return node.OuterXml;
        }

        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // HTML form nodes are collected by their original formId before any change, because
            // UpdateHtmlForms later rewrites those formId attributes and uses these keys to find
            // the references.
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            Dictionary<string, string> attributeNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxVariablesMap = new Dictionary<string, string>();


            // The maps are built before any rewrite. The steps below look up layout names that the
            // rewrites would otherwise have already replaced.
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, attributeNameMap, auxVariablesMap);

            // The grid entry in controlNameMap exists only when content.ImplementsGrid() is true,
            // so a content without a grid throws KeyNotFoundException here.
            this.ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxVariablesMap);

            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            // Slots the content does not fill are removed after the instance transformations have
            // run on the slots it does fill.
            this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            // Renaming follows the content-specific steps, which still search by layout control
            // names and event names.
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            // HTML forms are registered last, so the processor receives their final markup with
            // all renames applied.
            this.UpdateHtmlForms(node, htmlFormNodes, processor);

            // Invisible attributes are added after registration and go only into the abstract grid
            // table, never into the HTML forms.
            this.AddInvisibleAttributes(node, content);

        }

        // For each attribute slot and each action slot whose InternalName matches no content
        // node's LayoutSlotName, collects that slot's tables from the abstract form and from every
        // HTML form. For example, if slots A and B exist and the content fills only A, every node
        // found for B is removed.
        private void RemoveWebFormForElementsMissingFromInstance(System.Xml.XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode attributesNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attributesGeneratorNode in node.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(attributesGeneratorNode);
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode hfNode in hf.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(hfNode);
                    }
                }
            }

            foreach (LayoutDefinitionActionNode actionsNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode actionNode in node.SelectNodes(actionsNode.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(actionNode);
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode hfNode in hf.SelectNodes(actionsNode.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(hfNode);
                    }
                }
            }


            // Removal is deferred until collection ends, so no node list is changed while it is
            // being walked.
            foreach (XmlNode removeNode in nodesToRemove)
            {
                removeNode.ParentNode.RemoveChild(removeNode);
            }
        }

        private void AddInvisibleAttributes(System.Xml.XmlNode node, ILayoutContent content)
        {
            // Names of the layout's variable slots that actually appear in the stored form. The
            // content uses them to decide which attributes and variables still need a hidden
            // placement.
            IEnumerable<string> variablesNames = GetVariableSlotsInWebForm();
            IEnumerable<string> attributesNames = content.GetInvisibleAttributes(variablesNames);
            IEnumerable<string> variablesNamesToAdd = content.GetInvisibleVariables(variablesNames);

            // When there is nothing to hide, the form is left untouched.
            if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributesNames) && Jalnora.Common.Collections.Enumerable.IsEmpty(variablesNamesToAdd))
            {
                return;
            }

            // The section goes into the first table directly under a grid, so the hidden values
            // exist in each grid row. Without such a table nothing is added.
            XmlNode gridTableNode = node.SelectSingleNode(".//grid/table");
            if (gridTableNode == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // Builds a new row whose cell holds one section named by the content with class
            // "Section_Invisible". Each invisible attribute and then each invisible variable gets
            // its own section item.
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (string attName in attributesNames)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(attName));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            foreach (string attName in variablesNamesToAdd)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(attName));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            XmlDocument newDoc = new XmlDocument();
            newDoc.LoadXml(sb.ToString());

            // The row is parsed in its own document, so ImportNode must copy it into the grid
            // table's document before AppendChild accepts it.
            gridTableNode.AppendChild(gridTableNode.OwnerDocument.ImportNode(newDoc.DocumentElement, true));
        }

        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            // Reads the stored form, not the partly transformed copy, so it reports where the
            // layout originally placed each variable slot.
            XmlNode webFormRoot = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(webFormRoot);

            foreach (LayoutDefinitionVariableNode variableNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // A slot counts when its variable is found in the abstract form or in any
                // referenced HTML form. Names are yielded lazily, in child order.
                if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variableNode.InternalName;
                }
            }
        }

        private void ApplyInstanceTransformations(System.Xml.XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            // Every content node first transforms the abstract form. Then each HTML form in turn
            // receives the HTML transformation of every content node.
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

        private void ApplyGridSpecificTransformations(System.Xml.XmlNode node, string gridControlName, string gridSDTCollection,
            Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall,
            int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            // The grid is looked up relative to the user region by its layout control name.
            // Without it, the layout cannot host the grid content, so the method throws.
            XmlNode rootNode = node.SelectSingleNode(GridXpathSearchExpression);

            if (rootNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
            }

            // The grid takes its generated name here. AddNamespaceToControlNamesAndEvents later
            // finds nothing left under the old name.
            rootNode.Attributes["controlName"].Value = gridControlName;


            if (gridSDTCollection != null)
            {
                // The collection property is set only when the grid is based on a collection.
                // Otherwise it keeps its stored value.
                WebLayoutHelper.SetProperty(rootNode, "collection", gridSDTCollection);
            }

            XmlDocument customPropsDoc = new XmlDocument();
            // The custom properties are kept as an XML string in an attribute of the grid. When
            // present, they are rewritten for generated variable names and given the column counts
            // of the four breakpoints.
            if (rootNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customPropsDocSource = rootNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                foreach (var variableId in variableNameMap)
                {
                    customPropsDocSource = customPropsDocSource.Replace(variableId.Key, variableId.Value);
                    // The custom properties are XML text held in an attribute, so a variable can
                    // appear raw or entity-escaped. For example, a key "&Selected_G" is also
                    // replaced where it appears as "&amp;Selected_G".
                    customPropsDocSource = customPropsDocSource.Replace(variableId.Key.Replace("&", "&amp;"), variableId.Value.Replace("&", "&amp;"));
                }

                XmlDocument xChildDoc = new XmlDocument();
                xChildDoc.LoadXml(customPropsDocSource);
                // Each breakpoint's column count is written as its decimal text. For example, 2
                // columns on medium screens give multi_columns_md = "2".
                SetCustomProperty(xChildDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(xChildDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(xChildDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(xChildDoc, "multi_columns_lg", columnsLarge.ToString());


                // Assigning InnerXml parses the edited text into customPropsDoc, which then has
                // Properties as its root.
                customPropsDoc.InnerXml = xChildDoc.OuterXml;
            }
            else
            {
                // Without stored custom properties, it starts from an empty Properties root so
                // that SetProperty can append under /Properties.
                customPropsDoc.InnerXml = "<Properties></Properties>";
            }
            // The order is written only when one is given. Otherwise any stored ControlOrder is
            // kept.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(customPropsDoc, "ControlOrder", orders);
            }
            // The condition is written on every call, unlike the order, so any stored ControlWhere
            // is replaced.
            SetProperty(customPropsDoc, "ControlWhere", conditions);

            // The custom properties are serialized back into the attribute, which is created when
            // missing. rows is set to maxRows as text, for example 10 gives "10".
            SetXmlProperty(rootNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropsDoc.OuterXml);
            SetXmlProperty(rootNode, "rows", maxRows.ToString());

            // The grid root is passed here, so in the abstract form only selection bindings inside
            // the grid are updated or removed. HTML forms are searched as a whole.
            this.UpdateMultirowSelectVariable(rootNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            // Finds the Name element whose text equals propName and updates the Value next to it.
            // Otherwise it appends a new Property under the first Properties element, for example
            // <Property><Name>multi_columns_xs</Name><Value>1</Value></Property>.
            XmlNode existingNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

            if (existingNode != null)
            {
                existingNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }

            XmlNode propNode = customPropDoc.CreateElement("Property");
            XmlNode nameNode = customPropDoc.CreateElement("Name");
            XmlNode valueNode = customPropDoc.CreateElement("Value");

            nameNode.InnerText = propName;

            valueNode.InnerText = value;

            propNode.AppendChild(nameNode);
            propNode.AppendChild(valueNode);

            XmlNode propertiesNode = customPropDoc.SelectSingleNode("//Properties");
            propertiesNode.AppendChild(propNode);

        }

        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The mapped value already carries the leading "&" that
                // AddControlTransformationsForGrids adds. For example, a selection variable named
                // X gives "&X". The key exists only when the content implements a grid.
                string variableAttributeName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];

                bool selectedVariableMised = false;

                foreach (XmlNode selectedVarOccurrence in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selectedVarOccurrence.Attributes["attribute"].Value = variableAttributeName;
                    selectedVariableMised = true;
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlSelectedVarOccurrence in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        htmlSelectedVarOccurrence.Attributes["AttID"].Value = variableAttributeName;
                        selectedVariableMised = true;
                    }
                }

                // Row selection was requested, but the layout binds the Selected variable nowhere,
                // neither in the grid nor in any HTML form. The generated panel could not track
                // selection, so this throws.
                if (!selectedVariableMised)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));

                }
            }
            else
            {
                // Without row selection, every binding of the Selected variable is deleted from
                // the grid and from the HTML forms.
                foreach (XmlNode selectedVarOccurrence in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selectedVarOccurrence.ParentNode.RemoveChild(selectedVarOccurrence);
                }

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlSelectedVarOccurrence in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        htmlSelectedVarOccurrence.ParentNode.RemoveChild(htmlSelectedVarOccurrence);
                    }
                }
            }
        }

        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            // Same flow as GetGridAbstractWebForm, on a fresh copy of the stored region. The
            // WebFormNode is passed on as the IHTMLFormProcessor that registers the HTML forms.
            XmlNode node = this.GetDynamicLayoutWebFormRoot();

            this.ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

            return node.OuterXml;
        }

        // The detail form runs a subset of the grid steps: auxiliary variables, instance
        // transformations, renaming and HTML form registration. It has no grid rewrite, no removal
        // of unfilled slots and no invisible attributes. The HTML form nodes are collected before
        // any rewrite, as in the grid flow.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, System.Xml.XmlNode node, Dictionary<string, string> layoutEventsMap)
        {

            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();


            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            Dictionary<string, string> attributeNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxVariablesMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, attributeNameMap, auxVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxVariablesMap);

            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            this.UpdateHtmlForms(node, htmlFormNodes, processor);

        }

        private void ApplyAuxiliarVariableTransformations(System.Xml.XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            // Keys and values both carry a leading "&", for example "&Page" mapped to "&" plus the
            // generated name. Only exact bindings in data/@attribute and gxAttribute/@AttID are
            // rewritten.
            foreach (var auxiliarVariableMap in auxiliarVariablesMap)
            {
                foreach (XmlNode selectedVarOccurrence in node.SelectNodes(string.Format(@".//data[@attribute=""{0}""]", auxiliarVariableMap.Key)))
                {
                    selectedVarOccurrence.Attributes["attribute"].Value = auxiliarVariableMap.Value;
                }

            }
            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (var auxiliarVariableMap in auxiliarVariablesMap)
                {
                    foreach (XmlNode htmlSelectedVarOccurrence in htmlFormNode.SelectNodes(string.Format(@".//gxAttribute[@AttID=""{0}""]", auxiliarVariableMap.Key)))
                    {
                        htmlSelectedVarOccurrence.Attributes["AttID"].Value = auxiliarVariableMap.Value;
                    }
                }
            }
        }

        private void AddNamespaceToControlNamesAndEvents(System.Xml.XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            // In the abstract form, controlName and onClickEvent are renamed. In HTML forms,
            // eventGX, Event, ControlName and id are renamed. XPath patterns that start with //
            // are evaluated from the owner document's root, so each lookup covers the whole
            // document and not only the node's subtree.
            foreach (var controlMap in controlNameMap)
            {
                foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@controlName=""{0}""]", controlMap.Key)))
                {
                    WebLayoutHelper.SetProperty(controlNode, "controlName", controlMap.Value);
                }
            }

            foreach (var eventMap in layoutEventsMap)
            {
                foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@onClickEvent=""{0}""]", eventMap.Key)))
                {
                    WebLayoutHelper.SetProperty(controlNode, "onClickEvent", eventMap.Value);
                }
            }

            foreach (var htmlNode in htmlFormNodes.Values)
            {
                foreach (var eventMap in layoutEventsMap)
                {
                    foreach (XmlNode controlNode in htmlNode.SelectNodes(string.Format(@"//*[@eventGX=""{0}""]", eventMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "eventGX", eventMap.Value);
                    }
                    foreach (XmlNode controlNode in htmlNode.SelectNodes(string.Format(@"//*[@Event=""{0}""]", eventMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "Event", eventMap.Value);
                    }
                }

                foreach (var controlMap in controlNameMap)
                {
                    foreach (XmlNode controlNode in htmlNode.SelectNodes(string.Format(@"//*[@ControlName=""{0}""]", controlMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "ControlName", controlMap.Value);
                    }
                }
                foreach (var controlMap in controlNameMap)
                {
                    foreach (XmlNode controlNode in htmlNode.SelectNodes(string.Format(@"//*[@id=""{0}""]", controlMap.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNode, "id", controlMap.Value);
                    }
                }
            }
        }

        private void UpdateHtmlForms(System.Xml.XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            //Everything is done, lets add the HTML nodes to the webpanel
            foreach (var htmlformId in htmlFormNodes)
            {
                XmlNode htmlSectionReference = node.SelectSingleNode(".//html[@formId=\"" + htmlformId.Key + "\"]");

                int formId = processor.AddHTMLFormSection(htmlformId.Value.InnerXml);
                htmlSectionReference.Attributes["formId"].Value = formId.ToString();
            }
        }

        private Dictionary<string, XmlNode> GetHTMLFormNodes(System.Xml.XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

            // Maps each html reference's formId to the Form element with that id. Two references
            // to the same formId make Dictionary.Add throw ArgumentException.
            foreach (XmlNode htmlFormHook in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlFormHook.Attributes["formId"].Value,
                    node.OwnerDocument.SelectSingleNode(@"//Form[@id=""" + htmlFormHook.Attributes["formId"].Value + @"""]"));
            }

            return htmlFormNodes;
        }

        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            Dictionary<string, string> attributeNameMap = new Dictionary<string, string>();


            // The four-argument overload also merges the auxiliary variables into variableNameMap,
            // so the variable pass below renames them.
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, attributeNameMap);

            Dictionary<string, string> controlTransformationMap = content.GetMethodNameTransformationMap(this);

            // Words enclosed in non-word characters go through the control map. A name at the very
            // start or end of the source has no enclosing character and is not matched.
            string currentMethodEventSource =
                Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

            // Matches a variable followed by one separator character and one of the
            // webControlProperties names, ignoring case. It uses the map of variables used as
            // controls.
            currentMethodEventSource = Regex.Replace(currentMethodEventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(attributeNameMap).Evaluator, RegexOptions.IgnoreCase);

            // Any remaining variable references, "&" followed by a letter and then letters, digits
            // or underscores, go through the variable map.
            currentMethodEventSource = Regex.Replace(currentMethodEventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
               new ControlMatchEvaluator(variableNameMap).Evaluator);


            // Matches "Do" followed by spaces or tabs and a quoted name. \x27 is a single quote
            // and \x22 a double quote. The greedy .+ runs to the last quote on the line. The
            // quoted subroutine names are mapped to the content's method names.
            currentMethodEventSource = Regex.Replace(currentMethodEventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(controlTransformationMap).Evaluator);
            return RemoveUnneededSlots(currentMethodEventSource, content);
        }

        #region RemoveDisabledConditionalBlocks

        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            // Only grid contents have conditional slots to remove. Other sources are returned
            // unchanged.
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string currentMethodEventSource = eventSource;

            // Each missing feature removes its own conditional block, and both blocks go when the
            // grid has neither row selection nor actions.
            if (!content.HasRowSelection())
            {
                currentMethodEventSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", currentMethodEventSource);
            }

            if (!content.HasActions())
            {
                currentMethodEventSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", currentMethodEventSource);
            }

            return currentMethodEventSource;
        }
        #endregion


        #region Transformations

        // Callers that do not need the auxiliary map use this overload. The auxiliary names still
        // end up in variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();


            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the caller's maps in a fixed order: user region, grid, the content's children, and
        // auxiliary variables merged into variableNameMap. Then control names found in the stored
        // form that are still unmapped get generic names. Explicit mappings come first, so they
        // win over the generic fallbacks.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            // Add throws on an existing key, so the maps must arrive empty. Every caller in this
            // class passes new dictionaries.
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (var auxiliarVariableMap in auxiliarVariablesMap)
            {
                // Add throws ArgumentException if a content child already mapped the same "&"
                // variable name.
                variableNameMap.Add(auxiliarVariableMap.Key, auxiliarVariableMap.Value);
            }

            // The stored form is parsed again here, so names come from the layout as saved, not
            // from any copy being transformed.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());

                // Both sides get a "&" prefix, so the entry matches variable references in event
                // source and data/@attribute values in forms.
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable auxiliaryVariable in this.GetAuxiliarVariables())
            {
                // The auxiliary name is used as the id. For example, a variable Page maps "&Page"
                // to "&" plus whatever the content generates for "Page".
                variableNameMap["&" + auxiliaryVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliaryVariable.Name);
            }
        }

        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // Every element of the document with a non-empty controlName that is not mapped yet
            // gets the content's generated name for it.
            foreach (XmlNode controlNode in dynLayoutForm.SelectNodes(@"//*[@controlName][@controlName!=""""]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                {
                    controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
                }
            }
        }

        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlFormNode in dynLayoutForm.SelectNodes(".//html"))
            {
                // These searches do not depend on htmlFormNode, so they repeat once per html
                // element. A layout without html elements gets no ControlName or id mappings.
                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes(@"//*[@ControlName][@ControlName!=""""]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode idNode in dynLayoutForm.SelectNodes(@"//*[@id][@id!=""""]"))
                {
                    if (!controlNameMap.ContainsKey(idNode.Attributes["id"].Value))
                    {
                        // Unmapped ids get the parent node's InternalName as a prefix. For
                        // example, parent "Orders" and id "div1" give "Orders_div1".
                        controlNameMap[idNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + idNode.Attributes["id"].Value;
                    }
                }
            }
        }
        
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode tableNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if(tableNode != null && tableNode.Attributes != null && tableNode.Attributes["class"] != null)
            {
                string className = tableNode.Attributes ["class"].Value;
                if(!string.IsNullOrEmpty(className))
                {
                    // The class attribute is split on single spaces, and the pieces are trimmed
                    // and stripped of empties. For example, "item  wide" gives "item" and "wide".
                    return className.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<string>();
        }

        // Takes the controlName of the first table directly under a grid in the stored form and
        // returns its generated name. The lookup expects that table to have a controlName that the
        // maps cover.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string itemRootControlName = null;

            XmlNode tableNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if (tableNode != null && tableNode.Attributes["controlName"] != null)
            {
                itemRootControlName = tableNode.Attributes["controlName"].Value;
            }

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            return controlNameMap[itemRootControlName];
        }
        #endregion

        public IEnumerable<Jalnora.Genexus.Common.Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = base.LastGeneratedVariables();
            // Auxiliary variables are the object's non-standard variables that the layout did not
            // generate itself. The filter runs lazily on enumeration.
            return this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            // Each call parses a new document, so callers can change the returned node without
            // touching the stored web form. The result is null when the stored form has no user
            // region table.
            XmlDocument xDoc = new XmlDocument();

            xDoc.InnerXml = this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;

            return xDoc.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            // Updates the Value of the Property whose Name text equals propName. Otherwise it
            // appends a new Property under the document's Properties root, for example
            // ControlOrder with the given orders text.
            XmlNode existingNode = doc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

            if (existingNode != null)
            {
                existingNode.InnerText = propValue;
                return;
            }

            XmlNode propNode = doc.CreateNode(XmlNodeType.Element, "Property", null);

            XmlNode propertiesNode = doc.SelectSingleNode("/Properties");
            propertiesNode.AppendChild(propNode);

            XmlNode nameNode = doc.CreateNode(XmlNodeType.Element, "Name", null);
            nameNode.InnerText = propName;
            propNode.AppendChild(nameNode);

            XmlNode valueNode = doc.CreateNode(XmlNodeType.Element, "Value", null);
            valueNode.InnerText = propValue;
            propNode.AppendChild(valueNode);
        }

        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            // Creates the attribute when missing, so the value assignment that follows always has
            // an attribute to write to.
            if (node.Attributes[name] == null)
            {
                XmlAttribute newAttr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(newAttr);
            }
            node.Attributes[name].Value = value;
        }

        #endregion

        #region New Help

        public override int GetHelpPageId()
        {
            return 20787;
        }

        #endregion
    }
}
