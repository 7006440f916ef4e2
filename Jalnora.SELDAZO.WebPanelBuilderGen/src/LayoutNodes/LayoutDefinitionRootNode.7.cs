/*
 * Builds and transforms the XML web form of a dynamic layout designer node, and supplies the
 * variables, method stubs and name maps that panel generation asks for. GetAbstractWebForm wraps
 * the layout's user region and an unused-items section in a GxMultiForm document. It then appends
 * the html Form sections that the region references. When a layout is applied to a concrete panel,
 * GetGridAbstractWebForm or GetDetailAbstractWebForm reload the stored user region and build maps
 * from layout names to generated names through GetControlsAndVariablesTransformationMap. They
 * rewrite that XML and its html Form sections in a fixed order, then register the forms with an
 * IHTMLFormProcessor. GetMappedSource applies the same maps to event source text with regular
 * expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Genexus.Common.Parts;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Collections;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generator;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The MethodDef, ControlDef and VariableDef attributes declare the ids that the code below
    // resolves with GetControlNameFromId, GetVariableNameFromId and the InternalId switch in
    // GetMethod. The name pattern in each attribute often contains {InternalName}.
    [MethodDef("HideMultipleActions", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'HideMultipleActions({InternalName})'", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("DisplaySingleActions", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'U_Search({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'SaveGridState({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("Refresh", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.ClientPublic, "Refresh", true)]
    [MethodDef("Load", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.ClientPublic, "Load", true)]
    [MethodDef("Start", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.ClientPublic, "Start", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'LoadGridState({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'RefreshGridActions({InternalName})'", true)]
    [ControlDef("UnusedItemsSection" /*Defined in Abstract Designer Layout*/, ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "UnusedItemsSection", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'ProcessSelection({InternalName})'", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Protected, "Selected_{InternalName}", true)]
    [ControlDef("MainTable", ControlType_Enum.Other, ControlVisibilityType_Enum.Protected, "MainTable_{InternalName}", false /* Should not include this in the web form, otherwise you will see it in runtime*/)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'U_PagingLast({InternalName})'", true)]
    [ControlDef("Grid", ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "Grid" /*Defined in Abstract Designer Layout*/, true)]
    [ControlDef("GridTable", ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "GridTable", true)]
    [ControlDef("UserRegion", ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "UserRegion", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.UserControl, MethodVisibilityType_Enum.ClientProtected, "'HideSingleActions({InternalName})'", true)]
    public partial class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Title is used whenever it has text; a null or empty Title falls back to the base
        // caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Title))
                    return base.InternalCaption;
                return Title;
            }
        }

        // The value is kept in the node's property bag under the key WebFormGenerator. When it is
        // unset, GetDefaultValue below picks a value from the model's responsive setting.
        // IsVisibleProperty keeps the property out of view.
        [NodePropertyDefinition]
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.JQuery)]
        [BaseDesignerNodeVisibleResolver("")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get
            {
                return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
            }
            set
            {
                SetPropertyValue("WebFormGenerator", value);
            }
        }

        // The base class resolves its own properties first, and only when it declines does this
        // method handle WebFormGenerator. A responsive model gets JQuery and any other model gets
        // HTMLFormTemplate. Any other unresolved property name throws WebPanelDesignerException
        // naming the property and the node path, so a new defaultable property must be handled
        // here.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            else if (propertyName == "WebFormGenerator")
            {
                bool isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);

                value = isResponsive ? WebFormGenerators_Enum.JQuery : WebFormGenerators_Enum.HTMLFormTemplate;
                return true;
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // Only WebFormGenerator is hidden; every other property name reports visible, whatever the
        // bag holds.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
                return false;

            return true;
        }

        // Validation passes only when both checks return true. The && short-circuits, so the
        // location check runs only after the components check succeeds.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateComponentsPresence(output) &&
                ValidateObjectLocation(output);
        }

        // Walks up the parent chain of the KB object that owns the designer part until it reaches
        // one of the two DesignerLayouts folders. When neither folder exists in the model, the
        // check is skipped. Running out of ancestors adds an error message, yet the method returns
        // true in every path, so the result of InternalValidateData comes from the components
        // check.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject parentObject = this.FormDesignerPart.KBObject;
            Folder firstDesignerLayoutsFolder = (Folder)Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            Folder designerLayoutsFolder = (Folder)Folder.Get(this.FormDesignerPart.Model, new QualifiedName("LanviRa.DesignSystems.Common.DesignerLayouts"));
            if (firstDesignerLayoutsFolder == null && designerLayoutsFolder == null)
                return true;
            while (parentObject != null)
            {
                // Either folder may be null; comparing against the null-conditional key lets a
                // missing folder never stop the walk.
                if (parentObject.Key == firstDesignerLayoutsFolder?.Key) break;

                if (parentObject.Key == designerLayoutsFolder?.Key) break;
                parentObject = parentObject.Parent;
            }
            // A null parent here means the loop ran past the top of the chain without meeting
            // either folder.
            if (parentObject == null)
            {
                output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
            }
            return true;
        }

        // Requires a UI elements child with at least one child of its own. A missing node and an
        // empty node both add the same warning and return false, which also skips the location
        // check.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiParent = null;
            uiParent = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiParent == null || uiParent.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        // The markup is written in strict open/close pairs: a MainTable with two rows, the first
        // holding the user region and the second the unused-items section.
        // AppendDynamicLayoutContent must run first because its contentContainer output feeds both
        // AppendUnusedControlsContent and AppendLayoutsUsedInUserRegion. The html Form sections
        // are appended after </detail></Form>, so they sit beside the root layout Form inside
        // GxMultiForm.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The root Form has id 1, matching rootId; copied html sections keep their own ids.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // contentContainer comes back null when the stored web form has no user region, and
            // the later steps treat null as having no region.
            AppendDynamicLayoutContent(sb, webFormPart, out XmlNode contentContainer);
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

        // For each html element inside the user region, copies the whole Form element with the
        // same id from the same loaded document; for example, formId 4 copies //Form[@id=4]. A
        // null node adds nothing, which covers a web form without a user region.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
                return;
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
            }
        }

        // Emits a one-row UnusedItemsSection table. For grid layouts it first adds a label-less
        // Selected variable cell when the user has not already placed that variable, either as a
        // data element in the region or as a gxAttribute in a referenced html form; a missing
        // region counts as not placed. Each UI element that implements
        // IDynamicLayoutDefinitionNode then appends its own unused controls. It receives the
        // region and the html forms for that purpose.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            List<XmlNode> htmlForms;
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            htmlForms = GetHtmlForms(contentContainer);
            // The || short-circuits on a null contentContainer, so the XPath calls run only when a
            // region exists; htmlForms is empty in that case anyway.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid && (contentContainer == null || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null && !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> properties = new Dictionary<string, object> {
                    ["labelPosition"] = "None"
                };
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, properties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            // The UI elements child is dereferenced directly here, so this path expects that node
            // to exist.
            foreach (var unusedItemsFragmentNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => (node is IDynamicLayoutDefinitionNode)))
            {
                (unusedItemsFragmentNode as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html element in the region to the Form element of the same owner document
        // whose id equals its formId; for example, formId "3" selects //Form[@id="3"]. A null
        // container gives an empty list. A formId with no matching Form adds a null entry.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlFormNode in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlFormNode.Attributes["formId"].Value + "\"]"));
                }
            }

            return htmlForms;
        }

        // XPath for data elements bound to the Selected variable in the abstract layout, with the
        // & prefix added. For example, a variable name Selected_L1 gives
        // .//data[@attribute="&Selected_L1"].
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // Same lookup inside html forms, where the variable appears as a gxAttribute whose AttID
        // holds the &-prefixed name.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        // The user region may be either a table or a section carrying the UserRegion control name;
        // the union matches whichever one the layout uses.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"] | .//section[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
            }
        }

        // Matches grid elements that carry the layout's Grid control name. It is used both to
        // require the grid and to locate it.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
            }
        }

        // Parses the web form part's editable content and looks for the user region. With no
        // region, it writes an empty UserRegion table; for grid layouts that table also holds an
        // empty Grid containing a GridTable with one empty row. It then returns with node set to
        // null. With a region, a grid layout must contain the Grid control or
        // WebPanelDesignerException is thrown; otherwise the region markup is copied as it is.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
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
                return;
            }
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
            {
                throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
            }
            sb.Append(node.OuterXml);
        }

        #region IAbstractWebFormGenerator Interface
        // This node returns an empty string here; its form markup is produced by
        // GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }
        #endregion

        #region IVariablesGenerator Members

        // Declares the Boolean Selected variable only for grid layouts, and a non-grid layout
        // yields nothing. The id "Selected" matches the VariableDef attribute on the class.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable selected = new Variable(varPart);
                selected.Type = eDBType.Boolean;
                yield return new FormVariable(selected, "Selected");
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // Chooses source by InternalId. Refresh and Start always get a placeholder comment, and
        // Load gets it only in grid layouts. The listed paging, action, selection and grid-state
        // ids get a stub comment only in grid layouts, and null otherwise. Any id not listed falls
        // through to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Refresh":
                case "Start":
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    return null;
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingLast":
                case "SubGridSearch":
                case "UpdatePagingControls":
                case "RefreshGridPanelActions":
                case "DisplayPersistentActions":
                case "DisplaySingleActions":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "DisplayMultipleActions":
                case "LoadGridState":
                case "SaveGridState":
                case "SaveGridSettings":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    return null;
                default:
                    return (string)base.GetMethod(method);
            }
        }
        // Parses the owning object's Events part source into event lines and maps them to
        // generated events. It returns the source of the first entry whose definition has the
        // given InternalId, or null when none matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            var evtList = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            var evts = this.GetEventsPartGeneratedEvents(evtList);
            var key = evts.Keys.Where(def => def.InternalId == eventId).FirstOrDefault();
            if (key != null)
            {
                return evts[key].Source;
            }
            return null;
        }
        // Always null: this node supplies no parameter text for any method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        // Always false, so user-written parameters are not kept for any method of this node.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        // Lists the internal names of the UI elements node's children in child order. That node is
        // dereferenced directly, so it must exist.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> result = new List<string>();
            foreach (var child in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                result.Add(child.InternalName);
            }
            return result;
        }
        /// <summary>
        /// Gets the event according to its method name
        /// </summary>
        /// <param name="methodName">Method name</param>
        /// <returns>LayoutDefinitionEventNode</returns>
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first event child whose MethodName equals methodName, or null when none
            // does. Unlike GetLayoutDefinitionEventNodes, this dereferences the events node
            // without a null check.
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        /// <summary>
        /// Gets all events defined in the input layout
        /// </summary>
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            // A missing events node yields an empty sequence instead of null, and OfType skips
            // children of other kinds.
            LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
            return eventsNode?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        // Loads a fresh copy of the stored user region, applies every grid transformation to it in
        // place, and returns the changed region markup. The processor receives the html form
        // sections along the way and assigns their new ids.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, 
            bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        // Order matters here. The name maps are built first because the grid control name is read
        // from controlNameMap, and grid settings are applied while Selected and slot names are
        // still layout names. Unused slots are removed before renaming, and names are namespaced
        // only after the instance transformations. Html forms are registered only after all edits
        // to them, since the processor receives their InnerXml as a string. Invisible attributes
        // are added last, directly under the grid table.
        public void ApplyGridTransformations(XmlNode node, 
            string gridSDTCollection,
            string orders, 
            string conditions, 
            int maxRows, 
            bool shouldIncludeRowSelection, 
            Dictionary<string, string> layoutEventsMap, 
            ILayoutContent content, 
            IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);        
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The indexer throws KeyNotFoundException when the content does not implement a grid,
            // because only AddControlTransformationsForGrids adds the Grid entry.
            string gridControlName = controlNameMap[this.GetControlNameFromId("Grid")];
            // Unique is passed only when the content asks for it in the grid control; null leaves
            // the unique property unset.
            ApplyGridSpecificTransformations(node, gridControlName, gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(),
                content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap,
                content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl()?content.GetUnique():null);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            UpdateHtmlForms(node, htmlFormNodes, processor);

            AddInvisibleAttributes(node, content);
        }

        // An attributes slot or action slot counts as unused when no content node has a
        // LayoutSlotName equal to the slot's InternalName; with no content nodes at all, every
        // such slot is unused. Matching nodes are gathered from the abstract form and from every
        // html form first. They are removed only after all the searches, so removal does not
        // disturb the node lists being walked.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            // Remove attributes not used in the instance
            foreach (LayoutDefinitionAttributesNode att in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode nodeToRemove in node.SelectNodes(att.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(nodeToRemove);
                }
                foreach (XmlNode nodeToRemove in htmlFormNodes.Values)
                {
                    foreach (XmlNode formToRemove in nodeToRemove.SelectNodes(att.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(formToRemove);
                    }
                }
            }
            // Remove actions not used in the instance
            foreach (LayoutDefinitionActionNode act in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode nodeToRemove in node.SelectNodes(act.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(nodeToRemove);
                }
                foreach (XmlNode nodeToRemove in htmlFormNodes.Values)
                {
                    foreach (XmlNode formToRemove in nodeToRemove.SelectNodes(act.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(formToRemove);
                    }
                }
            }

            // Each node is detached from its own parent, which works alike for region nodes and
            // html Form nodes.
            foreach (XmlNode nodeToRemove in nodesToRemove)
            {
                nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
            }
        }

        // Asks the content which attributes and variables must be present but hidden, given the
        // variable slots the layout form contains. When both lists are empty, or the node has no
        // grid/table, nothing is added. Otherwise it builds a row holding a Section_Invisible
        // section with one item per attribute and per variable. It parses that row into a separate
        // document and imports it, because a node from another XmlDocument cannot be appended
        // directly.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> variables = GetVariableSlotsInWebForm();
            IEnumerable<string> attributes = content.GetInvisibleAttributes(variables);
            IEnumerable<string> controls = content.GetInvisibleVariables(variables);
            if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(controls))
                return;
            // The leading . limits the search to the grid table inside this node.
            XmlNode gridTable = node.SelectSingleNode(".//grid/table");
            if (gridTable == null)
                return;
            StringBuilder sb = new StringBuilder();
            XmlDocument doc = new XmlDocument();

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (string attribute in attributes)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(attribute));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            foreach (string variable in controls)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(variable));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            doc.LoadXml(sb.ToString());
            gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // Lazily yields the internal names of variable slots that the stored layout form places,
        // either in the abstract region or in any html form it references. It reads a fresh parse
        // of the stored form, not the node being transformed, so removals made earlier in the same
        // run do not change the result.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
            foreach (LayoutDefinitionVariableNode lv in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(lv.VariableXpathSearchExpression) != null || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(lv.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return lv.InternalName;
                }
            }
        }

        // Runs every content node's transformation against the abstract region first, then runs
        // all of them against each html form in turn. The UI elements node is passed along each
        // time.
        private void ApplyInstanceTransformations(XmlNode node, 
                                                        Dictionary<string,XmlNode> htmlFormNodes, 
                                                        IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElement = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode node2 in contentNodes)
            {
                node2.ApplyTransformation(node, uiElement);
            }
            foreach (XmlNode htmlForm in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode node3 in contentNodes)
                {
                    node3.ApplyTransformationToHtmlForm(htmlForm, uiElement);
                }
            }
        }

        // Renames the grid control and sets its collection. It rebuilds the grid's
        // PATTERN_ELEMENT_CUSTOM_PROPERTIES XML with column counts, order, where clause, paging
        // and unique settings. It then sets the rows and data selector attributes and finally
        // handles the Selected variable. A region without the Grid control throws
        // WebPanelDesignerException naming the object.
        private void ApplyGridSpecificTransformations(XmlNode node, 
                                                            string gridControlName,
                                                            string gridSDTCollection,
                                                            Dictionary<string, XmlNode> htmlFormNodes, 
                                                            string orders,
                                                            string conditions,
                                                            int maxRows,
                                                            string pagingMode,
                                                            string scrollBar,
                                                            bool shouldIncludeRowSelection,
                                                            int columnsExtraSmall,
                                                            int columnsSmall,
                                                            int columnsMedium,
                                                            int columnsLarge,
                                                            Dictionary<string, string> variableNameMap,
                                                            Genexus.Common.Objects.DataSelector dataSelector,
                                                            string[] dataSelectorParameters,
                                                            Genexus.Common.CustomTypes.UniqueType unique)                                                       
        {
            
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(
                    string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name,
                    this.GetControlNameFromId("Grid")));
            }

            gridNode.Attributes["controlName"].Value = gridControlName;
            // A null collection leaves any existing collection property untouched.
            if(gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }
            XmlDocument doc = new XmlDocument();
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                // Replacing the transformation here allows the propagation of the collection names to SingleLines
                string frameworkPatternElementCustomProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Variable names inside the stored custom properties are remapped as plain text.
                // For example, "&Selected_L1" becomes "&ItemSelected", and its encoded form
                // "&amp;Selected_L1" becomes "&amp;ItemSelected".
                foreach (KeyValuePair<string, string> variableEntry in variableNameMap)
                {
                    frameworkPatternElementCustomProperties = frameworkPatternElementCustomProperties.Replace(variableEntry.Key, variableEntry.Value);
                    // Cover the case when & is escaped with HTML Encode
                    frameworkPatternElementCustomProperties = frameworkPatternElementCustomProperties.Replace(variableEntry.Key.Replace("&", "&amp;"), variableEntry.Value.Replace("&", "&amp;"));
                }
                XmlDocument customPropertiesDoc = new XmlDocument();
                // The text after replacement must still be well-formed XML, or LoadXml throws
                // XmlException.
                customPropertiesDoc.LoadXml(frameworkPatternElementCustomProperties);
                // When stored custom properties exist, the four column counts overwrite or create
                // their entries whatever the stored values were.
                SetCustomProperty(customPropertiesDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_lg", columnsLarge.ToString());
                doc.InnerXml = customPropertiesDoc.OuterXml;
            }
            else
            {
                // Without stored custom properties the settings start from an empty Properties
                // root, which SetProperty needs as the document element.
                doc.InnerXml = "<Properties></Properties>";
            }
            // An empty or null order leaves any stored ControlOrder as it was, while ControlWhere
            // is written in every case.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(doc, "ControlOrder", orders);
            }
            SetProperty(doc, "ControlWhere", conditions);
            // Only the exact string InfiniteScrolling turns infinite scrolling on. For example,
            // InfiniteScrolling with scrollBar Form gives InfiniteScrolling 1 and ScrollBar 1, and
            // any other scrollBar gives ScrollBar 0. Any other paging mode gives InfiniteScrolling
            // 0 and leaves ScrollBar as stored.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(doc, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    SetProperty(doc, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(doc, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(doc, "InfiniteScrolling", 0.ToString());
            }
            if (unique?.Data != null)
            {
                SetProperty(doc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
            }
            // The rebuilt properties document is stored back as the attribute's string value,
            // creating the attribute if it was absent.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", doc.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            // Parameters are joined with commas; for example, {"&A","&B"} gives "&A,&B".
            // string.Join throws ArgumentNullException if the array is null while a selector is
            // set.
            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }
            // Runs after the grid rename and searches only within the grid node. It needs the
            // Selected variable still under its layout name in order to find it.
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds the Property whose Name text equals propName and replaces its Value text. If none
        // exists, it appends a new Property with Name and Value under the first Properties
        // element. A matched Property is expected to contain a Value child.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propNode = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            if (propNode == null)
            {
                XmlNode propertyNode = customPropDoc.CreateElement("Property");
                XmlNode nameNode = customPropDoc.CreateElement("Name");
                nameNode.InnerText = propName;
                propertyNode.AppendChild(nameNode);
                XmlNode valueNode = customPropDoc.CreateElement("Value");
                valueNode.InnerText = value;
                propertyNode.AppendChild(valueNode);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
                return;
            }
            XmlNode valueNode2 = propNode.ParentNode.SelectSingleNode("./Value");
            valueNode2.InnerText = value;
        }

        // With row selection, every occurrence of the layout's Selected variable in the grid and
        // in the html forms is renamed to the name the content chose. Finding no occurrence
        // throws, because row selection needs the variable on the form. Without row selection,
        // every occurrence is removed. The variableNameMap lookup throws KeyNotFoundException
        // unless AddControlTransformationsForGrids added the entry.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                string selectedVariableInChildWebForm = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
                bool selectedVariableWritten = false;
                foreach (XmlNode selectedVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVariable.Attributes["attribute"].Value = selectedVariableInChildWebForm;
                    selectedVariableWritten = true;
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVariable in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVariable.Attributes["AttID"].Value = selectedVariableInChildWebForm;
                        selectedVariableWritten = true;
                    }
                }
                // Raise error if Selected Variable not written in web form
                if (!selectedVariableWritten)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                // Remove the Selected variable from the generated web form.
                foreach (XmlNode selectedVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVariable.ParentNode.RemoveChild(selectedVariable);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVariable in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVariable.ParentNode.RemoveChild(selectedVariable);
                    }
                }
            }
        }

        // Same flow as the grid variant without the grid settings: it reloads the stored region,
        // applies the detail transformations in place and returns the markup. webFormNode serves
        // as the processor that receives the html form sections.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // A subset of the grid pipeline in the same relative order: auxiliary variable renames,
        // instance transformations, namespacing, and html form registration last so the processor
        // gets the final html. Unused slots are not removed and no invisible section is added.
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

        // Renames auxiliary variables where they are bound as data attributes in the region and as
        // gxAttribute AttID values in html forms. Keys and values both carry the & prefix; for
        // example, "&Total" maps to "&" plus the generated name.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, 
                                                                Dictionary<string, XmlNode> htmlFormNodes, 
                                                                Dictionary<string, string> auxiliarVariablesMap)
        {            
            foreach (KeyValuePair<string,string> entry in auxiliarVariablesMap)
            {
                foreach (XmlNode auxiliarVariable in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", entry.Key)))
                {
                    auxiliarVariable.Attributes["attribute"].Value = entry.Value;
                }
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> entry in auxiliarVariablesMap)
                {
                    foreach (XmlNode auxiliarVariable in hf.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", entry.Key)))
                    {
                        auxiliarVariable.Attributes["AttID"].Value = entry.Value;
                    }
                }
            }
        }

        // Rewrites layout names to generated names: controlName and onClickEvent in the region,
        // and eventGX, Event, ControlName and id in each html form. Event attributes use
        // layoutEventsMap; all the others use controlNameMap.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, 
                                                        Dictionary<string, string> controlNameMap,
                                                        Dictionary<string, string> layoutEventsMap,
                                                        Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var entry in controlNameMap)
            {
                foreach (XmlNode control in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", entry.Key)))
                {
                    WebLayoutHelper.SetProperty(control, "controlName", entry.Value);
                }
            }

            foreach (var entry in layoutEventsMap)
            {
                foreach (XmlNode control in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", entry.Key)))
                {
                    WebLayoutHelper.SetProperty(control, "onClickEvent", entry.Value);
                }
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (var entry in layoutEventsMap)
                {
                    foreach (XmlNode control in hf.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", entry.Key)))
                    {
                        WebLayoutHelper.SetProperty(control, "eventGX", entry.Value);
                    }
                    foreach (XmlNode control in hf.SelectNodes(string.Format("//*[@Event=\"{0}\"]", entry.Key)))
                    {
                        WebLayoutHelper.SetProperty(control, "Event", entry.Value);
                    }
                }
                foreach (var entry in controlNameMap)
                {
                    foreach (XmlNode control in hf.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", entry.Key)))
                    {
                        WebLayoutHelper.SetProperty(control, "ControlName", entry.Value);
                    }
                }
                foreach (var entry in controlNameMap)
                {
                    foreach (XmlNode control in hf.SelectNodes(string.Format("//*[@id=\"{0}\"]", entry.Key)))
                    {
                        WebLayoutHelper.SetProperty(control, "id", entry.Value);
                    }
                }
            }

            
        }

        // Hands each html Form's inner XML to the processor, which returns a new form id, and
        // writes that id into the matching html element of the region. For example, formId "3"
        // becomes "7" when the processor returns 7. Lookup uses the original id, so each html
        // element is found before it is rewritten.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var entry in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode($".//html[@formId=\"{entry.Key}\"]");

                int newFormId = processor.AddHTMLFormSection(entry.Value.InnerXml);
                htmlNode.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Maps each html element's formId to the Form element with that id in the owner document.
        // Dictionary.Add throws ArgumentException if two html elements share a formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode webFormNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(webFormNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + webFormNode.Attributes["formId"].Value + "\"]"));
            }

            return htmlFormNodes;
        }

        // Translates layout event source into the generated panel's names in four regex passes,
        // each handing matches to a ControlMatchEvaluator built over one map. The passes cover
        // control names, then &variable.property uses of variables acting as controls, then plain
        // &variables, then the quoted subroutine name after Do. The property pass runs before the
        // plain variable pass, so those uses are seen with their layout names intact. Conditional
        // slots the content does not need are removed at the end.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            Dictionary<string, string> variableMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlMap, variableMap, varAsControlMap);
            var methodNameMap = content.GetMethodNameTransformationMap(this);
            string eventSource = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(controlMap).Evaluator));
            eventSource = Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new MatchEvaluator(new ControlMatchEvaluator(varAsControlMap).Evaluator), RegexOptions.IgnoreCase);
            eventSource = Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableMap).Evaluator));
            // \x27 and \x22 are the single and double quote, so a call such as Do 'Refresh' hands
            // its quoted name, quotes included, to the method name map.
            eventSource = Regex.Replace(eventSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodNameMap).Evaluator));
            eventSource = RemoveUnneededSlots(eventSource, content);
            return eventSource;
        }

        // Slot removal applies only to content that implements a grid; other content is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            return content.ImplementsGrid() ? RemoveUnneddedSlotsForGrids(eventSource, content) : eventSource;
        }

        // Removes the GridHasRowSelection slot when the content has no row selection, and the
        // GridHasGridAssociatedActions slot when it has no actions. Each removal works on the
        // previous result.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string result = eventSource;
            if (!content.HasRowSelection())
            {
                result = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", result);
            }
            if (!content.HasActions())
            {
                result = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result);
            }
            return result;
        }
        // Convenience overload that discards the auxiliary map. Auxiliary variables still end up
        // in variableNameMap, because the full overload merges them.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Builds the layout-to-generated name maps in a fixed precedence. The user region, the
        // grid and Selected variable, the content node mappings and the auxiliary variables come
        // first, and the scans of the stored form only fill names still missing. The UserRegion
        // entry and the auxiliary merge use Add, so the maps must not already hold those keys or
        // ArgumentException is thrown. Every call reparses the stored web form.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, 
                                                                Dictionary<string, string> variableNameMap, 
                                                                Dictionary<string, string> varAsControlNameMap,
                                                                Dictionary<string, string> auxiliarVariablesMap)
        {
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach(KeyValuePair<string, string> entry in auxiliarVariablesMap)
            {
                variableNameMap.Add(entry.Key, entry.Value);
            }
            XmlNode layoutPartForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, layoutPartForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, layoutPartForm);
        }

        // Only grid content maps the Grid control and the &-prefixed Selected variable. For
        // example, "&Selected_L1" maps to "&" plus the content's multirow selection variable name.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if(content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }
        // Each content node adds its own control, variable and variable-as-control mappings, given
        // the UI elements node.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElement = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(uiElement, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Keys and values both carry the & prefix, so the map applies directly to &-prefixed text
        // and attributes.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            IEnumerable<Variable> variables = GetAuxiliarVariables();
            foreach (Variable gxVariable in variables)
            {
                variableNameMap["&" + gxVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(gxVariable.Name);
            }
        }

        // Any non-empty controlName in the stored document that earlier steps left unmapped gets
        // the content's generated name; existing entries are never overwritten.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach(XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        // For each html element, scans ControlName and id attributes. Unmapped ControlName values
        // get the content's generated name. Unmapped ids get the parent node's internal name plus
        // an underscore; for example, parent Orders and id btnSave give Orders_btnSave. The inner
        // queries start with //, so they cover the whole loaded document, and ContainsKey keeps
        // the first mapping. Without any html element, no ControlName or id entry is added.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode webFormNode in dynLayoutForm.SelectNodes(".//html"))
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
                        controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
                    }
                }
            }
        }

        // Splits the class attribute of the first grid/table in the stored form on spaces,
        // trimming and dropping empty pieces; for example, " a  b " gives a and b. A missing table
        // or an empty attribute gives an empty sequence. The query is evaluated lazily.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (node != null && node.Attributes != null && node.Attributes["class"] != null)
            {
                string classAttribute = node.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classAttribute))
                {
                    return from c in classAttribute.Split(' ')
                        select c.Trim() into c
                        where !string.IsNullOrEmpty(c)
                        select c;
                }
            }
            return Enumerable.Empty<string>();
        }

        // Looks up the generated name of the first grid table's controlName through a freshly
        // built map. A table or attribute that is missing yields a null key, and the indexer then
        // throws ArgumentNullException. A name absent from the map throws KeyNotFoundException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode item = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            string controlName = item?.Attributes["controlName"]?.Value;
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[controlName];
        }

        // Keeps the owning object's variables that are not standard and are not among the names
        // LastGeneratedVariables reports.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            return from var in this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables
                   where !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard
                   select var;
        }

        // Each call parses the Web Form part's editable content into a new XmlDocument and returns
        // its user region, or null when there is none. Edits to the result never reach the stored
        // part.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return doc.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Sets the Value of the Property whose Name equals propName, or appends a new Property
        // under /Properties. The single leading slash requires Properties to be the document
        // element.
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            XmlNode propertyValue = doc.SelectSingleNode($"//Name[text() = '{propName}']/parent::Property/Value");
            if(propertyValue != null)
            {
                propertyValue.InnerText = propValue;
                return;
            }
            XmlNode property = doc.CreateNode(XmlNodeType.Element, "Property", null);
            XmlNode innerPropName = doc.CreateNode(XmlNodeType.Element, "Name", null);
            innerPropName.InnerText = propName;
            property.AppendChild(innerPropName);

            XmlNode innerValue = doc.CreateNode(XmlNodeType.Element, "Value", null);
            innerValue.InnerText = propValue;
            property.AppendChild(innerValue);

            doc.SelectSingleNode("/Properties").AppendChild(property);
        }

        // Creates the attribute when it is absent, so the final assignment always has a target; an
        // existing value is overwritten.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            XmlAttribute attributeNode;
            if (node.Attributes[name] == null)
            {
                attributeNode = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attributeNode);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            // The same fixed id is returned for every instance.
            return 20787;
        }
    }
}
