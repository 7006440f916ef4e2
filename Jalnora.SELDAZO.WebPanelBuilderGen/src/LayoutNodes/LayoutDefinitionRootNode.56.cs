/*
 * Builds and reshapes the web form markup for a dynamic layout in a web panel designer. For the
 * layout's own design view, GetAbstractWebForm wraps the stored UserRegion table, or a generated
 * default one, in a multi-form document. The same class also validates the layout and supplies its
 * Selected variable and its method stubs. When a layout is applied to content, the grid and detail
 * paths reparse a fresh copy of the stored UserRegion and build name maps for controls, variables
 * and auxiliary variables through GetControlsAndVariablesTransformationMap. They then rewrite that
 * copy in a fixed order, ending with re-registration of the HTML sub-forms. GetMappedSource
 * applies the same maps to event source text using regular expressions.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Helpers;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Genexus.Upgrade;
using Jalnora.SELDAZO.ObjectDesigner.Pattern.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Pattern.Attributes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes {
    // Each ControlDef, VariableDef and MethodDef pairs an id used in this class, such as "Grid",
    // "Selected", "UserRegion" or "MainTable", with a name pattern containing {InternalName}.
    // GetControlNameFromId, GetVariableNameFromId and GetMethod are called with these ids.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, $"{nameof(LanviRa)}.{nameof(LanviRa.Resources)}.{nameof(LanviRa.Resources.Icons)}, {"WebDynamicLayout"}",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'DisplaySingleActions({InternalName})'")]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'DisplayPersistentActions({InternalName})'")]
    [MethodDef("HideMultipleActions", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'HideMultipleActions({InternalName})'")]
    [MethodDef("UserPagingFirst", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'U_PagingFirst({InternalName})'")]
    [MethodDef("HideSingleActions", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'HideSingleActions({InternalName})'")]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'RefreshGridActions({InternalName})'")]
    [MethodDef("Load", MethodType_Enum.Predefined, MethodVisibilityType_Enum.PublicOnly, "Load")]
    [MethodDef("Refresh", MethodType_Enum.Predefined, MethodVisibilityType_Enum.PublicOnly, "Refresh")]
    [MethodDef("Start", MethodType_Enum.Predefined, MethodVisibilityType_Enum.PublicOnly, "Start")]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'UpdatePagingControls({InternalName})'")]
    [MethodDef("LoadGridState", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'LoadGridState({InternalName})'")]
    [MethodDef("SaveGridState", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'SaveGridState({InternalName})'")]
    [MethodDef("SubGridSearch", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'U_Search({InternalName})'")]
    [ControlDef("MainTable", ControlType_Enum.Predefined, ControlVisibilityType_Enum.PrivateOnly, "MainTable_{InternalName}", Nullable = false)]
    [VariableDef("Selected", VariableVisibilityType_Enum.PrivateOnly, "Selected_{InternalName}")]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'ProcessSelection({InternalName})'")]
    [ControlDef("Grid", ControlType_Enum.Predefined, ControlVisibilityType_Enum.Public, "Grid")]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Predefined, ControlVisibilityType_Enum.Public, "UnusedItemsSection")]
    [ControlDef("UserRegion", ControlType_Enum.Predefined, ControlVisibilityType_Enum.Public, "UserRegion")]
    [ControlDef("GridTable", ControlType_Enum.Predefined, ControlVisibilityType_Enum.Public, "GridTable")]
    [MethodDef("UserPagingLast", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'U_PagingLast({InternalName})'")]
    [MethodDef("UserPagingNext", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'U_PagingNext({InternalName})'")]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Abstract, MethodVisibilityType_Enum.PrivateOnly, "'U_PagingPrevious({InternalName})'")]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Shows the Title when it has text; a null or empty Title falls back to the base caption.
        public override string InternalCaption
        {
            get 
            {
                if (string.IsNullOrEmpty(Title))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return Title;
                }
            }
        }

        // Selects the kind of form generated for the layout. IsVisibleProperty hides it from the
        // property grid, and its computed default comes from GetDefaultValue.
        [NodePropertyDefinition]
        [Category("Web Form Generation")]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(WebFormGenerators_Enum.FormResponsive)]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get
            {
                return GetPropertyValue<WebFormGenerators_Enum>(nameof(WebFormGenerator));
            }
            set
            {                
                SetPropertyValue(nameof(WebFormGenerator), value);
            }
        }

        // The base resolver gets the first chance. After it, only WebFormGenerator is resolved
        // here, and any other property name throws instead of returning false. A new property
        // without a default must therefore be handled in the base class or in this method.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }

            if (propertyName == nameof(WebFormGenerator))
            {
                // The default follows the model: a model whose web form defaults are responsive
                // yields FormResponsive, and any other model yields Form.
                value = (WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model)) ? WebFormGenerators_Enum.FormResponsive : WebFormGenerators_Enum.Form;
                return true;
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // Hides WebFormGenerator and leaves every other property visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == nameof(WebFormGenerator))
            {
                return false;
            }

            return true;
        }
        
        // The && chain short-circuits, so when the components check fails, the folder check does
        // not run. ValidateObjectLocation returns true even after it adds an error, so the overall
        // result depends only on the components check.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = true;
            result = result && ValidateComponentsPresence(output);
            result = result && ValidateObjectLocation(output);

            return result;
        }

        // Walks up the parent chain of the layout's knowledge base object, looking for the folder
        // named DesignerLayouts. If no such folder exists, nothing is checked.
        bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject current = this.FormDesignerPart.KBObject;
            Folder folder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (folder != null)
            {
                //Look for the DesignerLayouts folder among the object's ancestors
                while (current != null && current.Key != folder.Key)
                {
                    // The walk stops either at the folder, matched by Key, or at null once it
                    // passes the top ancestor. A null result means the folder is not an ancestor.
                    current = current.Parent;
                }

                //If the layout is not inside the DesignerLayouts folder
                if (current == null)
                {
                    //warn  the user
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                }
            }

            return true;
        }

        // Requires a UI elements child with at least one child of its own. A missing or empty
        // container adds a warning-level message but still returns false, which stops
        // InternalValidateData before the location check.
        bool ValidateComponentsPresence(OutputMessages output)
        {
            var uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            if ((uiElements == null) || (uiElements.Children.Count == 0))
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        #region Web Form generator

        // Composes a multi-form document whose first Form, with id 1, has a main table of two
        // rows. The first row holds the user region and the second holds the unused-items section.
        // The order of the steps matters: AppendDynamicLayoutContent supplies the parsed
        // UserRegion node that the later steps read. Any HTML forms that the region references are
        // appended after the closing Form tag.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("MainTable"), null));

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            XmlNode node;
            // node comes back null when the stored form has no UserRegion table. In that case a
            // default region is generated, and the later steps see no existing content and no HTML
            // forms.
            AppendDynamicLayoutContent(sb, webFormPart, out node);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Receives the same UserRegion node, so it can tell which controls the layout already
            // places and add only what is missing.
            AppendUnusedControlsContent(sb, webFormPart, node);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");

            // The referenced Form elements become siblings of Form 1 inside GxMultiForm, so the
            // formId on each html placeholder resolves within the same document.
            AppendLayoutsUsedInUserRegion(sb, node);

            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // For every html element under the user region, copies the outer XML of the Form in the
        // source document whose id equals that element's formId. A null node adds nothing.
        void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                XmlNodeList htmlNodes = node.SelectNodes(".//html");
                foreach (XmlNode hn in htmlNodes)
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={hn.Attributes["formId"].Value}]").OuterXml);
                }
            }
        }

        // Builds a one-row table named after the UnusedItemsSection control. Into that row go the
        // Selected variable, when the grid layout lacks it, and whatever each layout element
        // reports as unused.
        void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);
            // Only grid layouts need row selection. The variable cell is added when there is no
            // user region at all, or when neither the abstract form nor any referenced HTML form
            // binds the Selected variable.
            if (LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                //Grids need the selection variable, add it when the layout doesn't show it
                if (contentContainer == null
                    || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
                        && !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)))
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    var controlProperties = new Dictionary<string, object>();
                    // Hides the label of the generated variable control.
                    controlProperties["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, controlProperties));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
            }

            var layoutDefinitionTreeItemsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            // Only children that implement IDynamicLayoutDefinitionNode take part. Each one
            // appends its own unused content, given the user region and the list of HTML forms.
            var groupedUnusedContentNodes = layoutDefinitionTreeItemsNode.Children.Where(node => node is IDynamicLayoutDefinitionNode);
            foreach (IDynamicLayoutDefinitionNode layoutNode in groupedUnusedContentNodes)
            {
                layoutNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html placeholder under the container to the Form with the matching id
        // anywhere in the owner document, keeping document order. Returns an empty list for a null
        // container.
        List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                XmlNodeList htmlNodes = contentContainer.SelectNodes(".//html");
                foreach (XmlNode hn in htmlNodes)
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{hn.Attributes["formId"].Value}\"]"));
                }
            }
            return htmlForms;
        }

        // Matches abstract-form data elements bound to the Selected variable. The variable name is
        // written with its & prefix, as it appears in the attribute.
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return $".//data[@attribute=\"&{GetVariableNameFromId("Selected")}\"]";
            }
        }

        // The HTML-form counterpart of SelectedVariableXpathSearchExpression, matching gxAttribute
        // elements by AttID.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return $".//gxAttribute[@AttID=\"&{GetVariableNameFromId("Selected")}\"]";
            }
        }

        // Finds the table whose controlName is the name generated for the UserRegion id. Every
        // stored-layout lookup in this class starts from this table.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return $".//table[@controlName=\"{GetControlNameFromId("UserRegion")}\"]";
            }
        }

        // Matches grid elements that carry the control name generated for the Grid id.
        public string GridXpathSearchExpression
        {
            get
            {
                return $".//grid[@controlName=\"{GetControlNameFromId("Grid")}\"]";
            }
        }


        // Parses the stored editable web form on each call. If it has a UserRegion table, that
        // table is copied verbatim. Otherwise a default responsive UserRegion table is emitted,
        // with an empty grid inside it for grid layouts.
        void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument dynLayout = new XmlDocument();
            dynLayout.LoadXml(webFormPart.EditableContent);

            node = dynLayout.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                DynamicLayoutTypeEnum type = LayoutType;
                // A grid layout whose stored region lacks the named grid is rejected here.
                // ApplyGridSpecificTransformations also throws when it cannot find that grid.
                if (type == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
                return;
            }

            // Fallback skeleton: a responsive table holding one row and one cell.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                // The generated grid holds a GridTable with a single empty row, ready for grid
                // items to be placed in it.
                sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("GridTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndGrid());
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }
                
        // Only the abstract form is produced for this node, so the concrete form is always empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }


        #endregion

        #region IVariablesGenerator Members

        // Yields one Boolean variable under the id "Selected" for grid layouts and nothing
        // otherwise. Because this is an iterator, LayoutType is read when enumeration starts, not
        // when the method is called.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            DynamicLayoutTypeEnum type = LayoutType;

            if (type == DynamicLayoutTypeEnum.Grid)
            {
                Variable selected = new Variable(varPart);
                selected.Type = eDBType.Boolean;
                yield return new FormVariable(selected, "Selected");
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // Chooses a body by method id. The grid-related ids get a stub comment for grid layouts
        // and null otherwise. Load gets an explanatory comment only for grid layouts, while
        // Refresh and Start always get it. Any other id goes to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodName = (string)method.InternalId;

            switch (methodName)
            {
                case "UserPagingLast":
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "UserPagingFirst":
                case "DisplaySingleActions":
                case "DisplayPersistentActions":
                case "DisplayMultipleActions":
                case "HideMultipleActions":
                case "HideSingleActions":
                case "RefreshGridPanelActions":
                case "UpdatePagingControls":
                case "LoadGridState":
                case "SaveGridState":
                case "SubGridSearch":
                case "UMultirowItemSelected":
                case "MultirowItemSelectedSubroutine":
                case "SaveGridSettings":

                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    else
                    {
                        return null;
                    }
                case "Load":
                    //If it is a grid and it implements some of the predefined methods
                    if ((LayoutType == DynamicLayoutTypeEnum.Grid))
                    {
                        // The comment interpolates the method's MethodType value, so its wording
                        // depends on how that enum value renders as text.
                        return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
                    }
                    else
                    {
                        return null;
                    }
                case "Refresh":
                case "Start":
                    return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
                default:
                    return base.GetMethod(method);
            }
        }

        // Parses the Events part source on every call, has the base class match the parsed lines
        // to method definitions, and returns the source of the definition whose InternalId equals
        // eventId. Returns null when no definition matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            BaseCollection<CodeFragment> dynLayoutMethodsLines = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> defsCode = base.GetEventsPartGeneratedEvents(dynLayoutMethodsLines);
            MethodDefAttribute eventDef = defsCode.Keys.FirstOrDefault(def => (string)def.InternalId == eventId);
            if (eventDef != null)
            {
                return defsCode[eventDef].Source;
            }
            return null;
        }

        // This node supplies no parameter list for any of its methods.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters written by the user are never kept for these methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Returns the internal name of every direct child of the UI elements container, in child
        // order. These names are the slots that content can fill.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> customizableContentFields = new List<string>();
            foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                customizableContentFields.Add(node.InternalName);
            }

            return customizableContentFields;
        }

        // Returns the first event node whose MethodName equals methodName, or null when none
        // matches.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when the layout has no events container. Otherwise it returns
        // a lazy filter over that container's children.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode container = GetChildByType<LayoutDefinitionEventsNode>();
            if (container == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            return container.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        #endregion

        // Works on a fresh parse of the stored UserRegion, rewrites it in place, and returns its
        // XML, so the stored form itself is never modified.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        // The order is fixed. HTML forms are collected first, keyed by their original formId,
        // because UpdateHtmlForms later looks up placeholders by that id. Name maps are built
        // before any renaming. UpdateHtmlForms runs after every step that edits the HTML forms,
        // since it re-registers their final content. Invisible attributes are appended last.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The lookup by the grid's layout name requires content.ImplementsGrid() to be true.
            // Only then does AddControlTransformationsForGrids add that key; otherwise the
            // dictionary indexer throws KeyNotFoundException.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }

        // Drops the placeholders of layout slots that the content leaves empty. These are
        // attributes nodes and action nodes whose InternalName matches no content node's
        // LayoutSlotName. For example, if content fills only slot A and the layout defines
        // attributes slots A and B, every placeholder for B is removed from the abstract form and
        // from each HTML form.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            var layoutElements = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
            List<XmlNode> selectedNodes = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode atts in layoutElements)
            {
                // Find the attributes place holder in the form
                foreach (XmlNode attributeNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    selectedNodes.Add(attributeNode);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode attributeNode in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        selectedNodes.Add(attributeNode);
                    }
                }
            }
            var layoutActions = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
            foreach (LayoutDefinitionActionNode atts in layoutActions)
            {
                // Find the actions place holder in the form
                foreach (XmlNode attributeNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    selectedNodes.Add(attributeNode);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode attributeNode in htmlForm.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        selectedNodes.Add(attributeNode);
                    }
                }
            }

            // Nodes are collected first and removed afterwards, so no removal happens while a
            // selected node list is still being walked.
            foreach (XmlNode selectedNode in selectedNodes)
            {
                selectedNode.ParentNode.RemoveChild(selectedNode);
            }
        }

        // Adds a section listing the invisible attributes and variables as a new last row of the
        // first grid table. Nothing is added when both lists are empty or when no grid/table
        // element exists.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            var invisibleAttributes = content.GetInvisibleAttributes();
            var invisibleVariables = content.GetInvisibleVariables();
            if (invisibleAttributes.IsEmpty() && invisibleVariables.IsEmpty())
            {
                return;
            }
            // find the grid table node where the new section goes
            XmlNode gridNode = node.SelectSingleNode(".//grid/table");
            if (gridNode == null)
            {
                return;
            }
            // build the section string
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
            foreach (var variable in invisibleVariables)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(variable));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            // create a document from the section string
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            // insert the new section into the grid table node.
            gridNode.AppendChild(gridNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // Every content node first transforms the abstract form. Then each HTML form is given to
        // every content node in turn, and the UI elements container is passed along each time.
        // contentNodes is enumerated once for the abstract form and once for each HTML form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            var uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, uiElements);
            }

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode content in contentNodes)
                {
                    content.ApplyTransformationToHtmlForm(htmlForm, uiElements);
                }
            }
        }

        // Throws when the region has no grid. Otherwise the grid takes the generated control name,
        // takes the SDT collection when one is given, and has its custom properties rebuilt. It
        // also gets order and where conditions, a row count, and the Selected variable handled.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }
            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }
            XmlDocument customPropsDoc = new XmlDocument();
            // The column counts per screen size are written only into existing custom properties.
            // When the attribute is absent, the grid starts from an empty Properties element and
            // receives no multi_columns entries.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string patternElementProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Variable references in the custom properties are replaced both raw and as
                // "&amp;"-escaped text, because the value may hold escaped XML. For example
                // "&Selected_X" also matches as "&amp;Selected_X".
                foreach (var item in variableNameMap)
                {
                    patternElementProperties = patternElementProperties.Replace(item.Key, item.Value);
                    patternElementProperties = patternElementProperties.Replace(item.Key.Replace("&", "&amp;"), item.Value.Replace("&", "&amp;"));
                }
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(patternElementProperties);
                SetCustomProperty(doc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(doc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(doc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(doc, "multi_columns_lg", columnsLarge.ToString());
                // Copies the edited properties into customPropsDoc, so both branches continue with
                // the same document.
                customPropsDoc.InnerXml = doc.OuterXml;
            }
            else
            {
                customPropsDoc.InnerXml = "<Properties></Properties>";
            }


            // An empty or null orders string leaves any existing ControlOrder unchanged.
            // ControlWhere, by contrast, is always written.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(customPropsDoc, "ControlOrder", orders);
            }

            SetProperty(customPropsDoc, "ControlWhere", conditions);
            // The custom properties are stored back as serialized XML text inside an attribute.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropsDoc.OuterXml);
            // Row count example: maxRows 10 sets rows="10". The value is written as given, with no
            // range check.
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds the Property whose Name text equals propName and replaces its Value text. If there
        // is none, it appends a new Name/Value Property to the first Properties element. propName
        // is placed inside single quotes in the XPath.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode customProp = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            if (customProp != null)
            {
                customProp.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }
            XmlNode innerProp = customPropDoc.CreateElement("Property");
            XmlNode name = customPropDoc.CreateElement("Name");
            XmlNode val = customPropDoc.CreateElement("Value");
            name.InnerText = propName;
            val.InnerText = value;
            innerProp.AppendChild(name);
            innerProp.AppendChild(val);
            customPropDoc.SelectSingleNode("//Properties").AppendChild(innerProp);
        }

        // With row selection, every Selected binding in the grid and in the HTML forms is renamed
        // to the content's variable, taken from the map entry that
        // AddControlTransformationsForGrids adds. If no binding is found, it throws. Without row
        // selection, all of those bindings are removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key and the new value both keep the & prefix. For example, "&" plus the
                // layout variable name maps to "&" plus the content's multirow variable name.
                string newSelectedVarName = variableNameMap[$"&{GetVariableNameFromId("Selected")}"];
                bool foundSelectedNode = false;
                foreach (XmlNode selectedVarNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVarNode.Attributes["attribute"].Value = newSelectedVarName;
                    foundSelectedNode = true;
                }
                foreach (XmlNode h in htmlFormNodes.Values)
                {
                    foreach (XmlNode n in h.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        n.Attributes["AttID"].Value = newSelectedVarName;
                        foundSelectedNode = true;
                    }
                }
                if (!foundSelectedNode)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode selectedVarNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVarNode.ParentNode.RemoveChild(selectedVarNode);
                }
                foreach (XmlNode h in htmlFormNodes.Values)
                {
                    foreach (XmlNode n in h.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        n.ParentNode.RemoveChild(n);
                    }
                }
            }
        }


        // Detail counterpart of GetGridAbstractWebForm. The web form node serves as the processor
        // that receives the re-registered HTML forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // Same pipeline as ApplyGridTransformations but without the grid properties, the removal
        // of unfilled slots and the invisible section. Here HTML forms are collected after the
        // maps are built, which is still before any node is rewritten.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            var uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();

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

        // Rewrites bindings of auxiliary variables. Keys and values both include the & prefix, for
        // data elements in the abstract form and for gxAttribute AttID values in each HTML form.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var item in auxiliarVariablesMap)
            {
                foreach (XmlNode dataNode in node.SelectNodes($".//data[@attribute=\"{item.Key}\"]"))
                {
                    dataNode.Attributes["attribute"].Value = item.Value;
                }
            }

            foreach (XmlNode h in htmlFormNodes.Values)
            {
                foreach (var item in auxiliarVariablesMap)
                {
                    foreach (XmlNode n in h.SelectNodes($".//gxAttribute[@AttID=\"{item.Key}\"]"))
                    {
                        n.Attributes["AttID"].Value = item.Value;
                    }
                }
            }
        }

        // Renames controls and event references. In the abstract form these are controlName and
        // onClickEvent attributes. In HTML forms they are eventGX, Event, ControlName and id
        // attributes. Every search starts with //, so it covers the whole owner document rather
        // than only the node or HTML form it is called on.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<String, XmlNode> htmlFormNodes)
        {
            foreach (var item in controlNameMap)
            {
                foreach (XmlNode n in node.SelectNodes($"//*[@controlName=\"{item.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(n, "controlName", item.Value);
                }
            }
            foreach (var item in layoutEventsMap)
            {
                foreach (XmlNode n in node.SelectNodes($"//*[@onClickEvent=\"{item.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(n, "onClickEvent", item.Value);
                }
            }

            foreach (XmlNode h in htmlFormNodes.Values)
            {
                foreach (var item in layoutEventsMap)
                {
                    foreach (XmlNode n in h.SelectNodes($"//*[@eventGX=\"{item.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(n, "eventGX", item.Value);
                    }
                    foreach (XmlNode n in h.SelectNodes($"//*[@Event=\"{item.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(n, "Event", item.Value);
                    }
                }
                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode n in h.SelectNodes($"//*[@ControlName=\"{item.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(n, "ControlName", item.Value);
                    }
                }
                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode n in h.SelectNodes($"//*[@id=\"{item.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(n, "id", item.Value);
                    }
                }
            }
        }

        // Each HTML form's inner XML is handed to the processor, which returns a new form id, and
        // the matching html placeholder is pointed at that id. For example, the placeholder with
        // formId "3" becomes formId "7" when the processor returns 7. Because the lookup uses the
        // original id, this step can run only once per copy.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var item in htmlFormNodes)
            {
                XmlNode nodeToReplace = node.SelectSingleNode($".//html[@formId=\"{item.Key}\"]");
                int newFormId = processor.AddHTMLFormSection(item.Value.InnerXml);
                nodeToReplace.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Maps each html placeholder's formId to the Form with that id in the owner document.
        // Dictionary.Add throws if two placeholders share a formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlForms = new Dictionary<string, XmlNode>();
            XmlNodeList nodes = node.SelectNodes(".//html");
            foreach (XmlNode n in nodes)
            {
                htmlForms.Add(n.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{n.Attributes["formId"].Value}\"]"));
            }
            return htmlForms;
        }

        // Renames references in event source through four regex passes, each using a
        // ControlMatchEvaluator built over one map. After the passes, conditional slots the
        // content does not need are removed. The four-argument map overload is used, and it still
        // merges auxiliary variables into variableNameMap, so those are renamed too.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

            // Process the code replacing all the control references by corresponding objects
            string resultLayoutSource = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
            // Process the code replacing the variables used as controls
            resultLayoutSource = Regex.Replace(resultLayoutSource, $"(&[a-zA-Z][a-zA-Z_0-9]*).({string.Join("|", webControlProperties)})\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            // Process the code replacing all the variable references by corresponding objects
            resultLayoutSource = Regex.Replace(resultLayoutSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            // Process the code replacing the subroutine calls
            resultLayoutSource = Regex.Replace(resultLayoutSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            // Slot removal runs after renaming, on the already-mapped text.
            resultLayoutSource = RemoveUnneededSlots(resultLayoutSource, content);

            return resultLayoutSource;
        }

        // Only content that implements a grid has removable slots. Any other source is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // Each missing feature strips its own slot, and the two removals are chained on the same
        // text. Without row selection, "GridHasRowSelection" is removed. Without actions,
        // "GridHasGridAssociatedActions" is removed.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string eventsSourceWithUnneededSlotsRemoved = eventSource;
            if (!content.HasRowSelection())
            {
                eventsSourceWithUnneededSlotsRemoved = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventsSourceWithUnneededSlotsRemoved);
            }
            if (!content.HasActions())
            {
                eventsSourceWithUnneededSlotsRemoved = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", eventsSourceWithUnneededSlotsRemoved);
            }

            return eventsSourceWithUnneededSlotsRemoved;
        }

        // Overload for callers that have no use for a separate auxiliary map. A local map is
        // filled and discarded, but its entries still reach variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the maps in priority order. First come UserRegion, the grid entries and the
        // per-content-node entries. Auxiliary variables follow and are copied into variableNameMap
        // with Add, which throws if a content node already mapped the same key. Finally, any
        // remaining names from the stored form are filled in, but only where no entry exists yet.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            // Add throws when the key is already present, so controlNameMap must arrive without a
            // UserRegion entry. Callers here pass new dictionaries.
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (var item in auxiliarVariablesMap)
            {
                variableNameMap.Add(item.Key, item.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Grid content maps the layout grid to its control name and the Selected variable to the
        // content's multirow variable. Non-grid content adds neither entry.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap[$"&{GetVariableNameFromId("Selected")}"] = $"&{content.GetMultirowIsSelectedVariableName()}";
            }
        }

        // Each content node adds the controls, variables and variables-used-as-controls it
        // replaces, resolved against the UI elements container.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Example: an auxiliary variable named X maps "&X" to "&" plus whatever name the content
        // generates for X.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable auxiliarVariable in GetAuxiliarVariables())
            {
                variableNameMap[$"&{auxiliarVariable.Name}"] = $"&{content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name)}";
            }
        }

        // Every element with a non-empty controlName that is not mapped yet gets the generated
        // panel name that the content returns for it.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode n in dynLayoutForm.SelectNodes($"//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(n.Attributes["controlName"].Value))
                {
                    controlNameMap[n.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(n.Attributes["controlName"].Value);
                }
            }
        }

        // In HTML markup, ControlName values are mapped through the content, while id values get
        // the parent's InternalName and an underscore as a prefix. For example, with a parent
        // named P, id "btn1" becomes "P_btn1". The searches span the whole document and repeat
        // once for each html element; repeats only meet keys that are already mapped.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode n in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode childN in dynLayoutForm.SelectNodes($"//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(childN.Attributes["ControlName"].Value))
                    {
                        controlNameMap[childN.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(childN.Attributes["ControlName"].Value);
                    }
                }
                foreach (XmlNode childN in dynLayoutForm.SelectNodes($"//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(childN.Attributes["id"].Value))
                    {
                        controlNameMap[childN.Attributes["id"].Value] = Parent.InternalName + "_" + childN.Attributes["id"].Value;
                    }
                }
            }
        }

        // Returns the CSS classes on the first grid/table element. The class value is split on
        // spaces, and empty pieces are trimmed away, so "a  b" yields "a" and "b". Returns nothing
        // when there is no grid table or no class.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode($"//grid/table");

            if (node != null && node.Attributes != null && node.Attributes["class"] != null)
            {
                string cssClass = node.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(cssClass))
                {
                    return cssClass.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<string>();

        }

        // Takes the controlName of the first grid/table and returns the name mapped for it. The
        // table must carry a controlName that the map covers; a null or unmapped name makes the
        // indexer throw.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string rootname = null;
            if(GetDynamicLayoutWebFormRoot()
                .SelectSingleNode($"//grid/table")?.Attributes["controlName"]?.Value is string n)
            {
                rootname = n;
            }

            Dictionary<string, string> controlNameMap = new();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, new Dictionary<string, string>(), new Dictionary<string, string>());

            return controlNameMap[rootname];
        }


        // Auxiliary variables are the non-standard variables of the layout object whose names are
        // not among the variables last generated by this node. The result is filtered lazily.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = this.LastGeneratedVariables();
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Parses the stored editable form on each call, so each caller gets an independent copy it
        // can change. Returns null when the form has no UserRegion table.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument dynLayoutForm = new XmlDocument();
            dynLayoutForm.LoadXml(((WebFormPart)this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()).EditableContent);
            return dynLayoutForm.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Sets the Value of the Property whose Name text equals propName. If there is none, it
        // appends a new Property to the root Properties element. Unlike SetCustomProperty, the
        // append target must be the document element.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlElement prop = (XmlElement)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);

            XmlElement n = (XmlElement)((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (n != null)
            {
                n.InnerText = (string)propValue;
                return;
            }

            XmlElement name = (XmlElement)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
            name.InnerText = (string)propName;
            prop.AppendChild(name);

            XmlElement val = (XmlElement)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
            val.InnerText = (string)propValue;
            prop.AppendChild(val);

            ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(prop);
        }

        // Creates the attribute when it is missing, so the assignment that follows never meets a
        // null attribute.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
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
