/*
 * Defines a designer node for a dynamic web layout: it builds the editable form for the layout and
 * later stamps copies of it into generated Web Panels. For editing, GetAbstractWebForm wraps the
 * stored UserRegion table, or a fresh skeleton, in a GxMultiForm with a second row for unused
 * controls, followed by the HTML forms the region references. For instancing, the grid and detail
 * paths each reparse the stored form and build control, variable and auxiliary-variable name maps
 * from an ILayoutContent. They then rewrite the XML in a fixed order and register every referenced
 * HTML form with an IHTMLFormProcessor as the last rename step. GetMappedSource applies the same
 * maps to event source text with regular expressions. Grid layouts also contribute the Selected
 * variable, a Load event and paging and action subroutine stubs; other layout types get only Start
 * and Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using System.Xml;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.DomainModel;
using Artech.Common.Diagnostics;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Artech.Common.Properties;
using LanviRa.Utils.PropertiesDefinition;
using System.ComponentModel;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicLayouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.UITypeEditors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UITypeEditors;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Genexus.Common.Helpers.HTML;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The attributes declare the events, subroutines, controls and the one variable this node
    // contributes, each by an internal id. Code below looks these up through GetControlNameFromId
    // and GetVariableNameFromId with ids such as "UserRegion", "Grid", "MainTable",
    // "UnusedItemsSection", "GridTable" and "Selected". The quoted name templates contain the
    // {InternalName} placeholder where the name depends on the instance.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title"), MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethodBaseCode, "Refresh")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethodBaseCode, "Start"), MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethodBaseCode, "Load")]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'U_PagingFirst({InternalName})'")]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'U_PagingPrevious({InternalName})'")]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'U_PagingNext({InternalName})'")]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'U_PagingLast({InternalName})'")]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'U_Search({InternalName})'")]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'ProcessSelection({InternalName})'")]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'RefreshGridActions({InternalName})'")]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'DisplaySingleActions({InternalName})'")]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'HideSingleActions({InternalName})'")]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'DisplayPersistentActions({InternalName})'")]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'HideMultipleActions({InternalName})'")]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'UpdatePagingControls({InternalName})'")]
    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'LoadGridState({InternalName})'")]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TabPrivateSubroutine, "'SaveGridState({InternalName})'")]

    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.PrivateAlways, "UserRegion"), ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalNameStrict, "MainTable_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.PrivateAlways, "Grid"), ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.PrivateAlways, "UnusedItemsSection"), ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.PrivateAlways, "GridTable")]
    [VariableDef("Selected", VariableVisibilityType_Enum.PrivateStrict, "Selected_{InternalName}")]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator,
        IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        public override string InternalCaption
        {
            // Falls back to the base caption when Title is null or empty, so an untitled layout
            // still shows a caption; a non-empty Title always wins.
            get
            {
                if (string.IsNullOrEmpty(Title))
                    return base.InternalCaption;
                return Title;
            }
        }
 
        // Read and written through the node's property bag. When no value is stored,
        // GetDefaultValue below picks HTML or GeneXus depending on whether the form is responsive,
        // which can differ from the HTML given in the DefaultValue attribute.
        [Category("Web Form Generation"), NodePropertyDefinition(), BaseDesignerNodeVisibleResolver(""), DefaultValue(WebFormGenerators_Enum.HTML)]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return base.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");  }
            set
            {
                SetPropertyValue("WebFormGenerator", value);
            }
        }
      
        // Defaults are resolved by the base class first; only if it declines is WebFormGenerator
        // handled here. Any other property name that neither resolves ends in a
        // WebPanelDesignerException, so each new property of this node needs a default either here
        // or in the base class.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            if (propertyName == "WebFormGenerator")
            {
                // Responsive forms default to the HTML generator and all others to GeneXus; the
                // check reads the model of the designer part, not this node.
                bool isResponsiveObject = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                value = isResponsiveObject ? WebFormGenerators_Enum.HTML : WebFormGenerators_Enum.GeneXus;
                return true;
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // Hides only WebFormGenerator from the property grid, so it keeps its resolved default
        // unless set in code; every other property name reports visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }
            return true;
        }
        
        // The && short-circuits, so the folder location check runs only when the layout has at
        // least one component. Warnings from the component check make the whole validation fail.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // When a DesignerLayouts folder exists, walks from the KB object up its Parent chain until
        // it reaches an object with the folder's key; reaching null means the layout is outside
        // that folder. If the folder does not exist, no check is made.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            Folder designerLayoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            KBObject objectContainer = FormDesignerPart.KBObject;
            if (designerLayoutsFolder != null)
            {
                while (objectContainer != null && objectContainer.Key != designerLayoutsFolder.Key)
                {
                    objectContainer = objectContainer.Parent;
                }
                // The error is only recorded in output; the method still returns true below, so
                // this finding never changes the boolean result of InternalValidateData.
                if (objectContainer == null)
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error,
                                new FormDesignerPosition(this)));
                }
            }
            return true;
        }

        // The same warning is raised in two cases: there is no UI elements child at all, or the
        // child exists but has zero children. Both cases return false and so stop the location
        // check.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode layoutUINode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (layoutUINode == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning,
                            new FormDesignerPosition(this)));
                return false;
            }
            else if (layoutUINode.Children.Count == 0)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning,
                            new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #region IAbstractWebFormGenerator Members

        // Builds the editing form as a string. The outer GxMultiForm has root form id 1, which
        // holds MainTable with two rows: the first holds the user region, the second the
        // unused-controls section. The HTML forms referenced from the user region are appended
        // after the closing Form tag as sibling Form elements. The node returned by
        // AppendDynamicLayoutContent is null when the stored form has no UserRegion table, and
        // then nothing extra is appended.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">");
            sb.Append("<Form id=\"1\" type=\"layout\">");
            sb.Append("<detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            XmlNode node;
            // node must come from this call before the unused-controls row and the trailing forms
            // are built, because both search inside it to decide what is already placed.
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
            sb.Append("</detail>");
            sb.Append("</Form>");
            AppendLayoutsUsedInUserRegion(sb, node);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }
        // For each html element inside the user region, copies the whole Form whose id equals that
        // element's formId from the same document, so the multi-form keeps the referenced HTML
        // layouts beside the main form.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                foreach (XmlNode n in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={n.Attributes["formId"].Value}]").OuterXml);
                }
            }
        }
        // Opens a one-row table named after UnusedItemsSection. For grid layouts it may place the
        // Selected variable in its own cell; then each child that implements
        // IDynamicLayoutDefinitionNode appends cells for its own controls. Each child gets the
        // user-region node and the referenced HTML forms so it can tell what is already used.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            List<XmlNode> htmlForms;
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            htmlForms = GetHtmlForms(contentContainer);
            // The Selected variable is offered here only for Grid layouts, and only when it is not
            // already placed. That holds when there is no user region yet, or when neither the
            // abstract content nor any referenced HTML form contains it. A layout whose grid
            // already shows Selected gets no duplicate.
            if (LayoutType == DynamicLayoutTypeEnum.Grid
                && (contentContainer == null
                    || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
                        && !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                // labelPosition "None" renders the Selected variable with no label.
                Dictionary<string, object> props = new Dictionary<string, object>()
                {
                    {"labelPosition", "None"}
                };
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, InternalName, null, props));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            foreach (IDynamicLayoutDefinitionNode child in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where((node) => (node is IDynamicLayoutDefinitionNode)))
            {
                child.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html element under the container to its Form element by formId and returns
        // them in document order. A null container yields an empty list, which the unused-controls
        // logic treats as "nothing placed".
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer) 
        {  
            List<XmlNode> result = new List<XmlNode>();
            if (contentContainer != null) 
            {
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html")) 
                { 
                    result.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{htmlNode.Attributes["formId"].Value}\"]")); 
                }
            }
            return result;
        }

        #endregion
     
        #region Private Methods
        // These four XPath strings are rebuilt on every read from the current resolved names, so
        // they follow renames of the node. Variable references carry a leading "&" in the abstract
        // form's data/@attribute and in the HTML forms' gxAttribute/@AttID, so both Selected
        // searches match "&" plus the variable name.
        public string SelectedVariableXpathSearchExpression => $".//data[@attribute=\"&{GetVariableNameFromId("Selected")}\"]";
        public string SelectedVariableHTMLXpathSearchExpression => $".//gxAttribute[@AttID=\"&{GetVariableNameFromId("Selected")}\"]";
        public string UserRegionXpathSearchExpression => $".//table[@controlName=\"{GetControlNameFromId("UserRegion")}\"]";
        public string GridXpathSearchExpression => $".//grid[@controlName=\"{GetControlNameFromId("Grid")}\"]";
        // Parses the web form part's editable content and returns the UserRegion table through
        // node. When that table exists it is copied verbatim, but a Grid layout whose region lacks
        // the Grid control raises an exception. When it is missing, a new UserRegion table with a
        // single cell is emitted; for Grid layouts the cell holds a Grid control wrapping a
        // GridTable with one empty row.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null)
            {
                if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                if (LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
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
        // Returns an empty string for any input; the form markup of this node is produced through
        // GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        #region IVariablesGenerator Members

        // An iterator, so LayoutType is read when the result is enumerated, not when the method is
        // called. Grid layouts yield exactly one INT variable under the id "Selected"; every other
        // layout type yields nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {        
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable selectedVariable = new Variable(varPart);
                selectedVariable.Type = eDBType.INT;
                yield return new FormVariable(selectedVariable, "Selected");
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // Start and Refresh always get a placeholder comment naming the method type. Load and the
        // grid subroutine ids get text only for Grid layouts and null otherwise. Any id not listed
        // in the switch is resolved by the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            string id = method.InternalId;
            switch (id)
            {
                case "Start":
                case "Refresh":
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    return null;
                case "MultirowItemSelectedSubroutine":
                case "RefreshGridPanelActions":
                case "DisplaySingleActions":
                case "HideSingleActions":
                case "DisplayPersistentActions":
                case "DisplayMultipleActions":
                case "HideMultipleActions":
                case "SubGridSearch":
                case "UpdatePagingControls":
                case "LoadGridState":
                case "SaveGridSettings" :
                case "SaveGridState":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingLast":
                case "UMultirowItemSelected":
                    // For non-grid layouts these grid-only subroutines return null, while their
                    // stub text is returned only when a grid exists.
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    return null;
                default:
                    return base.GetMethod(method);
            }
        }

        // Parses the KB object's Events part source on each call and returns the source of the
        // first generated method whose InternalId equals eventId, or null when none matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            Dictionary<MethodDefAttribute, MethodCode> methods = this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
            var methodAttribute = methods.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (methodAttribute != null)
            {
                return methods[methodAttribute].Source;
            }

            return null;
        }

        // No method of this node declares parameters, whatever the method definition.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method definition.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region ILayoutDefinitionNode Members

        // Lists the internal name of every direct child of the UI elements node, in child order.
        // It expects that node to exist, which ValidateComponentsPresence reports on when it does
        // not.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> fieldsToCustomize = new List<string>();
            foreach (BaseDesignerNode control in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fieldsToCustomize.Add(control.InternalName);
            }
            return fieldsToCustomize;
        }

        #endregion

        #region Utility Methods

        // Returns the first event child whose MethodName equals methodName exactly, or null when
        // none matches. Children that are not LayoutDefinitionEventNode are skipped.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            var eventNodes = from n in GetChildByType<LayoutDefinitionEventsNode>().Children where n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName select n ;
            return eventNodes.FirstOrDefault() as LayoutDefinitionEventNode;
        }

#pragma warning disable 612
        // Returns an empty sequence when there is no events child. Otherwise it returns a lazy
        // query over its event children, so later changes to the children show up in results
        // enumerated afterwards.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            var eventsRootNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsRootNode == null)
            {
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
            }           
            return from n in eventsRootNode.Children 
                   where n is LayoutDefinitionEventNode 
                   select n as LayoutDefinitionEventNode;
        }
#pragma warning restore 612

        /// <summary>
        /// Returns the Web Form associated with the dynamic layout to be used as the instance of the grid control
        /// </summary>
        /// <param name="content">Layout content node where the parameters specific to the grid were set</param>
        /// <param name="processor">The layout content HTML form processor</param>
        /// <param name="orders">Orders clause of the grid's source SDT</param>
        /// <param name="conditions">Conditions to apply to the grid's filter in the HTML format</param>
        /// <param name="maxRows">Maximum number of rows which are displayed in each page of the grid</param>
        /// <param name="sdtCollection">Collection variable</param>
        /// <param name="shouldIncludeRowSelection">Indicates if the row selection slot should be filled or removed</param>
        /// <param name="methodNameMap">A dictionary of method names in the layout definition (keys) and their corresponding translations (values)</param>
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows,
                                     string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            // Works on a freshly parsed copy of the stored UserRegion table, so repeated calls
            // never see each other's edits. Returns that table's outer XML after all grid
            // transformations.
            XmlNode node = this.GetDynamicLayoutWebFormRoot();
            this.ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        /// <summary>
        /// Applies feature specific transformations the Grid instance of the Dynamic Layout XML
        /// </summary>
        /// <param name="node">The XmlNode instance of the container of the web form, where the changes should be applied</param>
        /// <param name="gridSDTCollection">The name of the Grid's SDT collection variable</param>
        /// <param name="orders">The name of the Sort clause of the source SDT</param>
        /// <param name="conditions">The filter to apply to the source SDT</param>
        /// <param name="maxRows">The number of rows per page to display in the grid</param>
        /// <param name="shouldIncludeRowSelection">Indicates if the row selection slot should be filled or removed</param>
        /// <param name="layoutEventsMap">A dictionary with event names in the layout form (keys) and their corresponding names in the new Web Panel (values)</param>
        /// <param name="content">Layout content node where the parameters specific to the grid were set</param>
        /// <param name="processor">The layout content's HTML form processor</param>
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows,
                                              bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // The HTML forms are collected by their original formId before any rewriting, because
            // UpdateHtmlForms later looks up the html elements by those same ids. The name maps
            // are then built from the content, and every later step depends on them.
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> methodNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, methodNameMap, auxiliarVariablesNameMap);
            // Looks up the Grid entry in controlNameMap, which exists only when
            // content.ImplementsGrid() is true, so this path requires grid content. Unique is
            // passed only when the content asks for it to be set on the grid control.
            this.ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection,
                                                  htmlFormNodes, orders, conditions, maxRows,
                                                  content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection,
                                                  content.GetColumnsExtraSmall(), content.GetColumnsSmall(),
                                                  content.GetColumnsMedium(), content.GetColumnsLarge(),
                                                  variableNameMap,
                                                   content.GetDataSelector(),
                                                   content.GetDataSelectorParameters(),
                                                   content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
            // The order matters. Auxiliary variables and per-slot content changes run first, then
            // slots absent from this instance are pruned, then names and events are rewritten.
            // Only after that are the HTML forms handed to the processor, so it receives their
            // final XML. Invisible attributes are added last, to the grid table of the abstract
            // form only.
            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesNameMap);
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            this.UpdateHtmlForms(node, htmlFormNodes, processor);
            this.AddInvisibleAttributes(node, content);

        }

        // A slot is dropped when no content node names it as its LayoutSlotName. For attribute
        // slots and action slots alike, the matching elements are removed from the abstract form
        // and from every referenced HTML form. All matches are gathered first and removed at the
        // end, so no node is removed while the XPath result lists are still being walked.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToDelete = new List<XmlNode>();

            foreach (LayoutDefinitionAttributesNode attsNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
                                                                        .Where((LayoutDefinitionAttributesNode atts) =>
                                                                                content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {

                foreach (XmlNode tableNode in node.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
                {
                    nodesToDelete.Add(tableNode);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach(XmlNode tableNode in htmlForm.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToDelete.Add(tableNode);
                    }
                }
            }

            foreach (LayoutDefinitionActionNode actionNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
                                                                        .Where(atts =>
                                                                                content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode tableNode in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
                {
                    nodesToDelete.Add(tableNode);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach(XmlNode aNode in htmlForm.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
                    {
                        nodesToDelete.Add(aNode);
                    }
                }
            }

            foreach (XmlNode tableNode in nodesToDelete)
            {
                tableNode.ParentNode.RemoveChild(tableNode);
            }
        }

        // The variable slots are read from a freshly parsed stored form, not from node, so a slot
        // counts if the layout itself places it, even though node may already be renamed or
        // pruned. When both lists are empty, or there is no grid/table element, the form is left
        // unchanged.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> invisibleAttributes, invisibleVariables, invisibleVariableSlots;  
            invisibleVariableSlots = this.GetVariableSlotsInWebForm();
            invisibleAttributes = content.GetInvisibleAttributes(invisibleVariableSlots);
            invisibleVariables = content.GetInvisibleVariables(invisibleVariableSlots);

            if (invisibleAttributes.IsEmpty() && invisibleVariables.IsEmpty())
            {
                return;
            }
            XmlNode gridTableNode = node.SelectSingleNode(".//grid/table");
            if (gridTableNode == null)
            {
                return;
            }

            // Builds a row holding one cell with a section of attribute and variable items, in
            // that order. It is parsed as its own document and imported before appending, because
            // a node from another XmlDocument cannot be appended directly.
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (string inAttr in invisibleAttributes)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(inAttr));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            foreach (string inVar in invisibleVariables)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(inVar));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            XmlDocument addAttributesDoc = new XmlDocument();
            addAttributesDoc.LoadXml(sb.ToString());
            gridTableNode.AppendChild(gridTableNode.OwnerDocument.ImportNode(addAttributesDoc.DocumentElement, true));
        }

        /// <summary>
        /// Returns an IEnumerable of strings with the names of the variable slots of this Dynamic Layout that are present in its web form
        /// </summary>
        /// <returns>An IEnumerable of strings with the names of the variable slots present in the web form</returns>
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            // An iterator: the stored form is parsed once per enumeration. A variable slot is
            // yielded when its variable appears in the abstract form or in any referenced HTML
            // form; each slot is yielded at most once.
            XmlNode webFormRoot = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(webFormRoot);
            foreach (LayoutDefinitionVariableNode variableNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variableNode.InternalName;
                }
            }
        }

        // Each content node changes the abstract form first; then every HTML form is passed
        // through every content node. The content sequence is enumerated once for the abstract
        // pass and once more per HTML form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes) 
        {
            LayoutDefinitionUIElementsNode layoutElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var cn in contentNodes)
            {
                cn.ApplyTransformation(node, layoutElementsNode);
            }
            foreach (var form in htmlFormNodes.Values) 
            {
                foreach (IDynamicLayoutContentNode cn in contentNodes)
                { 
                    cn.ApplyTransformationToHtmlForm(form, layoutElementsNode); 
                }
            }
        }

        /// <summary>
        /// Applies Grid Specific transformations to the Web Panel being generated by the dynamic layout
        /// </summary>
        /// <param name="node">The XmlNode instance of the Web Form being generated </param>
        /// <param name="gridControlName">The name of the Grid Control</param>
        /// <param name="gridSDTCollection">The name of the collection variable</param>
        /// <param name="orders">The order clause of the Grid's Source SDT</param>
        /// <param name="conditions">The filter for the Grid's source SDT</param>
        /// <param name="maxRows">The number of rows to display in a single page</param>
        /// <param name="pagingMode">Indicates the paging mode to use for the grid</param>
        /// <param name="scrollBar">Indicates the name of the Grid's scroll bar (if there's one)</param>
        /// <param name="shouldIncludeRowSelection">Indicates if the row selection slot should be filled or removed</param>
        /// <param name="columnsExtraSmall">The number of columns to display for extra small form factors in responsive grids</param>
        /// <param name="columnsSmall">The number of columns to display for small form factors in responsive grids</param>
        /// <param name="columnsMedium">The number of columns to display for medium form factors in responsive grids</param>
        /// <param name="columnsLarge">The number of columns to display for large form factors in responsive grids</param>
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection,
                                                      Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, 
                                                      string pagingMode, string scrollBar, bool shouldIncludeRowSelection,
                                                      int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
                                                      Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            // The grid is searched by its layout name, so this must run before
            // AddNamespaceToControlNamesAndEvents; its controlName is then set straight to the
            // generated name.
            XmlNode gridInstanceNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridInstanceNode == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
                                                          this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }
            gridInstanceNode.Attributes["controlName"].Value = gridControlName;
            
            // A null collection leaves any collection already on the grid in place.
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridInstanceNode, "collection", gridSDTCollection);
            }
            
            // cpDoc receives either the stored custom properties, with variables renamed and
            // column counts set, or an empty Properties element. In the empty case the four
            // multi_columns values are not written.
            XmlDocument cpDoc = new XmlDocument();
            if (gridInstanceNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = gridInstanceNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Variable names are replaced both in raw form and in their XML-escaped &amp;
                // form, because the custom properties are stored as escaped XML inside an
                // attribute. All names are replaced in a single pass, and only whole variable
                // names match, so a key that is a prefix of another name leaves that name intact.
                Dictionary<string, string> replacements = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> variableMapping  in variableNameMap)
                {
                    replacements[variableMapping.Key] = variableMapping.Value;
                    replacements[variableMapping.Key.Replace("&", "&amp;")] = variableMapping.Value.Replace("&", "&amp;");
                }
                if (replacements.Count > 0)
                {
                    // Example: a map of "&A" to "&B" yields keys "&A" and "&amp;A". In "&amp;A)"
                    // the escaped key matches because ")" passes the lookahead, giving "&amp;B)",
                    // while "&amp;A1" is left alone. With a map of "&A" to "&B" and "&B" to "&C",
                    // "&A" becomes "&B" and is not turned into "&C", since replaced text is not
                    // scanned again.
                    string pattern = "(" + string.Join("|", replacements.Keys.OrderByDescending(k => k.Length).Select(k => System.Text.RegularExpressions.Regex.Escape(k))) + ")(?![A-Za-z0-9_])";
                    customProperties = System.Text.RegularExpressions.Regex.Replace(customProperties, pattern, m => replacements[m.Value]);
                }
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(customProperties);
                this.SetCustomProperty(doc, "multi_columns_xs", columnsExtraSmall.ToString());
                this.SetCustomProperty(doc, "multi_columns_sm", columnsSmall.ToString());
                this.SetCustomProperty(doc, "multi_columns_md", columnsMedium.ToString());
                this.SetCustomProperty(doc, "multi_columns_lg", columnsLarge.ToString());
                cpDoc.InnerXml = doc.OuterXml;
            }
            else
            {
                cpDoc.InnerXml = "<Properties></Properties>";
            }
            // An empty or null order leaves any existing ControlOrder untouched, while
            // ControlWhere is always written.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(cpDoc, "ControlOrder", orders);
            }
            SetProperty(cpDoc, "ControlWhere", conditions);
            // Only the exact mode "InfiniteScrolling" turns infinite scrolling on, and then
            // ScrollBar is 1 only for scrollBar "Form" and 0 otherwise. Any other mode writes
            // InfiniteScrolling 0 and leaves ScrollBar as it was.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(cpDoc, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    SetProperty(cpDoc, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(cpDoc, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(cpDoc, "InfiniteScrolling", 0.ToString());
            }
            // The unique custom property is written only when a Unique value with non-null Data is
            // given.
            if (unique?.Data != null)
            {
                SetProperty(cpDoc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
            }
            // The finished custom properties document goes back onto the grid element as a
            // serialized string attribute, followed by the page size in rows.
            SetXmlProperty(gridInstanceNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", cpDoc.OuterXml);
            SetXmlProperty(gridInstanceNode, "rows", maxRows.ToString());
            // Parameters are joined with commas and no spaces: for example "&A" and "&B" give
            // "&A,&B".
            if (dataSelector != null)
            {
                SetXmlProperty(gridInstanceNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                SetXmlProperty(gridInstanceNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }
            UpdateMultirowSelectVariable(gridInstanceNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Updates the Value sibling of the first Name whose text equals propName. Otherwise it
        // appends a new Property with Name and Value to the first Properties element found
        // anywhere in the document.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode property = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            if (property != null)
            {
                property.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }

            property = customPropDoc.CreateElement("Property");
            XmlNode nameNode = customPropDoc.CreateElement("Name");
            XmlNode valueNode = customPropDoc.CreateElement("Value");
            nameNode.InnerText = propName;
            valueNode.InnerText = value;
            property.AppendChild(nameNode);
            property.AppendChild(valueNode);
            XmlNode propertiesNode = customPropDoc.SelectSingleNode("//Properties");
            propertiesNode.AppendChild(property);
        }

        // Here node is the grid element, so only Selected references inside the grid are changed
        // in the abstract form, while HTML forms are searched as a whole.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key is "&" plus the layout's Selected name, added by
                // AddControlTransformationsForGrids only for grid content. Every matching
                // data@attribute and gxAttribute@AttID is repointed to the generated panel's
                // variable.
                string selectedVariableFromWebFormPart = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
                bool variableFound = false;
                foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    dataNode.Attributes["attribute"].Value = selectedVariableFromWebFormPart;
                    variableFound = true;
                }

                foreach (var form in htmlFormNodes.Values )
                {
                    foreach( XmlNode dataNode in form.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        dataNode.Attributes["AttID"].Value = selectedVariableFromWebFormPart;
                        variableFound = true;
                    }
                }
                // Row selection was requested but the layout never places the Selected variable,
                // so selection cannot be generated and the whole transformation stops with an
                // exception.
                if (!variableFound)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable,
                                                                     this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                // Without row selection, each element that references Selected is removed itself,
                // in both the grid and every HTML form; the container around it stays.
                foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    dataNode.ParentNode.RemoveChild(dataNode);
                }
                foreach(XmlNode form in htmlFormNodes.Values )
                { 
                    foreach( XmlNode dataNode in form.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        dataNode.ParentNode.RemoveChild(dataNode);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Web Form associated with the dynamic layout
        /// to be used as the source for an Business Component Request
        /// </summary>
        /// <param name="methodNameMap">A dictionary of method names in the layout definition (keys) and their corresponding translations (values)</param>
        /// <param name="layoutContentNode">Layout Content node wher parameters specific to the Business Component Request were set</param>
        /// <param name="webFormNode">The WebFormNode instance of the generated business component request</param>
        /// <returns>The contents of the generated business component request's web form</returns>
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
        {
            // Same flow as the grid path but for a detail form; the WebFormNode is passed on as
            // the HTML form processor. It works on a fresh copy of the stored UserRegion.
            XmlNode node = this.GetDynamicLayoutWebFormRoot();
            this.ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // Unlike the grid path, this skips grid settings, pruning of unused slots and invisible
        // attributes. It still builds the maps first, applies auxiliary variables and content
        // changes, renames controls and events, and registers the HTML forms last.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode layoutElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> methodNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, methodNameMap, auxiliarVariablesMap);
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);
    
            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            this.UpdateHtmlForms(node, htmlFormNodes, processor);
        }


        // Replaces only exact attribute values. Keys and values both carry the leading "&", as
        // built in AddControlTransformationsForAuxiliaryVariables, and the abstract form is
        // handled before the HTML forms.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> aux in auxiliarVariablesMap)
            {
                foreach (XmlNode dataNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", aux.Key)))
                {
                    dataNode.Attributes["attribute"].Value = aux.Value;
                }
            }

            foreach (var form in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> aux in auxiliarVariablesMap)
                {
                    foreach (XmlNode dataNode in form.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", aux.Key)))
                    {
                        dataNode.Attributes["AttID"].Value = aux.Value;
                    }
                }
            }
        }

        // Entries are applied one at a time in dictionary order, so a new value that equals a
        // later key is renamed again. These XPath expressions start with //, so they are evaluated
        // from the root of the owning document rather than from node or the given form.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> ctrl in controlNameMap)
            {
                foreach (XmlNode ctrlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", ctrl.Key)))
                {
                    WebLayoutHelper.SetProperty(ctrlNode, "controlName", ctrl.Value);
                }
            }

            foreach (KeyValuePair<string, string> ev in layoutEventsMap)
            {
                foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", ev.Key)))
                {
                    WebLayoutHelper.SetProperty(eventNode, "onClickEvent", ev.Value);
                }
            }

            // HTML forms use different attribute names than the abstract form: eventGX and Event
            // for events, and ControlName and id for controls.
            foreach(XmlNode node2 in htmlFormNodes.Values)
            { 
                foreach (KeyValuePair<string, string> ev in layoutEventsMap)
                {
                    foreach (XmlNode eventNode in node2.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", ev.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "eventGX", ev.Value);
                    }
                    foreach (XmlNode eventNode in node2.SelectNodes(string.Format("//*[@Event=\"{0}\"]", ev.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "Event", ev.Value);
                    }
                }
                foreach (KeyValuePair<string, string> ctrl in controlNameMap)
                {
                    foreach (XmlNode ctrlNode in node2.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", ctrl.Key)))
                    {
                        WebLayoutHelper.SetProperty(ctrlNode, "ControlName", ctrl.Value);
                    }
                }
                foreach (KeyValuePair<string, string> ctrl in controlNameMap)
                {
                    foreach (XmlNode ctrlNode in node2.SelectNodes(string.Format("//*[@id=\"{0}\"]", ctrl.Key)))
                    {
                        WebLayoutHelper.SetProperty(ctrlNode, "id", ctrl.Value);
                    }
                }
            }
        }

        // For each original formId, registers the transformed form's inner XML with the processor
        // and writes the returned id back onto the html element. Example: formId "3", for which
        // the processor returns 7, becomes formId "7". This must run after every rename, since the
        // processor receives a copy of the XML.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach( var kvp in htmlFormNodes )
            {
                XmlNode n = node.SelectSingleNode(".//html[@formId=\"" + kvp.Key + "\"]");
                int newId = processor.AddHTMLFormSection(kvp.Value.InnerXml);
                n.Attributes["formId"].Value = newId.ToString();
            }
        }

        // Maps each html element's formId to its Form element from the owning document. Two html
        // elements with the same formId make Dictionary.Add throw an ArgumentException.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value,
                                    node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            }
            return htmlFormNodes;
        }

        // Rewrites event source for an instance in four regex passes: control names, then
        // variables used with a control property, then plain variables, then Do calls to
        // subroutines. The property pass runs before the plain-variable pass so that a variable
        // followed by one of the property names is mapped by the property map first. Grid-only
        // conditional slots are removed last.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            string eventSource;
            Dictionary<string, string> controlNamesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNamesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNamesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> methodNamesTransformationMap;
            GetControlsAndVariablesTransformationMap(content, controlNamesTransformationMap, variableNamesTransformationMap, varAsControlNamesTransformationMap);
            methodNamesTransformationMap = content.GetMethodNameTransformationMap(this);

            // Each match consumes the non-word characters on both sides of the word, so a word at
            // the very start or end of the source is not matched. Of two words separated by a
            // single delimiter, only the first is matched in this pass.
            eventSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"\W(\w+)\W", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(controlNamesTransformationMap).Evaluator);
            String controlPropertiesRegex = $"({String.Join("|", webControlProperties)})";
            eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, $"(&[a-zA-Z][a-zA-Z_0-9]*).{controlPropertiesRegex}\\W?",
                                                                       new Jalnora.SELDAZO.Common.ControlMatchEvaluator(varAsControlNamesTransformationMap).Evaluator,
                                                                       System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(variableNamesTransformationMap).Evaluator);

            // The group captures the quoted subroutine name with its quotes; for example, in "Do
            // 'U_Search(Grid1)'" it is "'U_Search(Grid1)'". The greedy .+ runs to the last quote
            // on the same line.
            eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(methodNamesTransformationMap).Evaluator);
            eventSource = RemoveUnneededSlots(eventSource, content);
            return eventSource;
        }

        /// <summary>
        /// Removes section of a given static action in the new Web Panel by removing the matched conditional slots
        ///  to the provided source if the given condition is met
        /// </summary>
        /// <param name="eventSource">The event source from where to remove the slots</param>
        /// <param name="content">Instance of the content node containing the dynamic layout being parsed</param>
        /// <returns>The provided event source removed of the unused static action slots</returns>
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            // Conditional slots are removed only for content that implements a grid; any other
            // content returns the source unchanged.
            if(content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            else
            {
                return eventSource;
            }
        }

        /// <summary>
        /// Removes section of a given static action in the new Web Panel by removing the matched conditional slots
        ///  to the provided source if the given condition is met
        /// </summary>
        /// <param name="eventSource">The event source from where to remove the slots</param>
        /// <param name="content">Instance of the content node containing the dynamic layout being parsed</param>
        /// <returns>The provided event source removed of the unused static action slots</returns>
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            // The two checks are independent. For example, content with no row selection but with
            // actions loses only the GridHasRowSelection slot, and content with neither loses
            // both.
            string result;
            if(!content.HasRowSelection())
            {
                result = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventSource); 
            }else
            {
                result = eventSource;
            }

            if(!content.HasActions())
            {
                result = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result); 
            }

            return result;
        }

        // The auxiliary-variable map is discarded here, but its entries still reach
        // variableNameMap through the five-argument overload.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap,
                                                                      Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        { 
            Dictionary<string, string> auxiliarVariables = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariables);
        }

        // Fills the caller's maps in a fixed order. UserRegion goes first with Add, so a map that
        // already holds that key throws. Then come the grid entries, each content node's own
        // entries and auxiliary variables, which also use Add into variableNameMap, so a duplicate
        // key throws. Names found in the stored form are added last and only when not yet present,
        // so explicit mappings always win.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap,
                                                                      Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap,
                                                                      Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode layoutElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            
            this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (KeyValuePair<string, string> aux in auxiliarVariablesMap)
            {
                variableNameMap.Add(aux.Key, aux.Value);
            }
            
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
            this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Maps the Grid control and the "&"-prefixed Selected variable only when the content
        // implements a grid; the indexer overwrites any earlier Selected entry.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            //The generation of the grid can produce more than one control in the Web Panel or
            //contain references to multiple controls
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap[$"&{GetVariableNameFromId("Selected")}"] = $"&{content.GetMultirowIsSelectedVariableName()}";
            }
        }

        // Each content node adds its own control, variable and variable-as-control entries, using
        // the layout's UI elements node to find its slot.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode layoutElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(layoutElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Example: an auxiliary variable named Counter maps "&Counter" to "&" plus the name the
        // content generates for Counter.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable aux in this.GetAuxiliarVariables())
            {
                variableNameMap[$"&{aux.Name}"] = $"&{content.GetGeneratedPanelAuxiliarVariableNameFromId(aux.Name)}";
            }
        }

        // Every element in the stored form with a non-empty controlName that is still unmapped
        // gets a name from the content.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value]= content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        // For each html element, the whole stored document is scanned for ControlName and id
        // attributes; because of the ContainsKey checks, scans after the first add nothing. Ids
        // are prefixed with the parent node's internal name, for example "btn" under parent
        // "Panel1" becomes "Panel1_btn". When the form has no html elements, nothing is added
        // here.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (var form in dynLayoutForm.SelectNodes(".//html"))
            {
                XmlNode htmlNode = (XmlNode)form;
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
                        controlNameMap[node.Attributes["id"].Value] = Parent.InternalName + "_" + node.Attributes["id"].Value;
                    }
                }
            }
        }

        // Splits the class attribute of the first grid/table element on single spaces, trims each
        // part and drops empty parts, so "a  b" gives "a" and "b". A missing table, attribute or
        // value gives an empty sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridTableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridTableNode!=null && gridTableNode.Attributes != null && gridTableNode.Attributes["class"] != null)
            {
                var customClasses = gridTableNode.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(customClasses))
                {
                   return customClasses.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        // Returns the generated name of the first grid/table element's controlName. If that table
        // or its controlName is missing, the key is null and the dictionary lookup throws, as it
        // also does when the name is absent from the map.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            Dictionary<string, string> variableNameMap, controlNameMap;
            string itemsLayoutControlName = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table")?.Attributes?["controlName"]?.Value;
            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, new Dictionary<string, string>());
            return controlNameMap[itemsLayoutControlName];
        }

        // Auxiliary variables are the KB object's non-standard variables whose names are not among
        // those last generated by the layout. The query is lazy, and the name test is a
        // case-sensitive exact match.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            IEnumerable<string> layoutGeneratedVariables = this.LastGeneratedVariables();
            return from var in FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables
                                         .Where(@var => !layoutGeneratedVariables.Contains(@var.Name) && !@var.IsStandard)
                    select var;
        }

        // Parses the web form part on each call, so every caller gets its own independent copy to
        // change. Returns only the UserRegion table, or null when the form has none.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return xmlDoc.SelectSingleNode(UserRegionXpathSearchExpression); //Get only the html of the UserRegion
        }
        #endregion

        #region private Helpers
        // Updates the Value of the Property whose Name text equals propName. Otherwise it appends
        // a new Property with Name and Value under the root element, which must be Properties or
        // the root lookup returns null.
        private static void SetProperty(XmlDocument cpDoc, string propName, string propValue)
        {
            XmlNode nProperty, nPropValue, nPropName;
            if ((nPropValue = cpDoc.SelectSingleNode($"//Name[text() = '{propName}']/parent::Property/Value")) != null)
            {

                nPropValue.InnerText = propValue;
                return;
            }
            else
            {
                nProperty = cpDoc.CreateNode(XmlNodeType.Element, "Property", null);
                cpDoc.SelectSingleNode("/Properties").AppendChild(nProperty);

                nPropName = cpDoc.CreateNode(XmlNodeType.Element, "Name", null);
                nPropName.InnerText = propName;
                nProperty.AppendChild(nPropName);

                nPropValue = cpDoc.CreateNode(XmlNodeType.Element, "Value", null);
                nPropValue.InnerText = propValue;
                nProperty.AppendChild(nPropValue);
            }
        }

        // Sets the attribute when present and creates it through the owner document otherwise, so
        // callers need not check for its existence.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            XmlAttribute attribute;
            if (node.Attributes[name] != null)
            {
                node.Attributes[name].Value = value;
            }
            else 
            {
                attribute = node.OwnerDocument.CreateAttribute(name);
                attribute.Value = value;
                node.Attributes.Append(attribute);
            }
        }
        #endregion


        // Returns the same fixed help page id for every instance of this node.
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
