/*
 * Defines the designer node for a dynamic web panel layout. It turns the layout's WebFormPart into
 * an abstract multi-form and declares the grid selection variable and method stubs it contributes.
 * It also checks where the layout sits and rewrites the layout's form and event source into the
 * names of one concrete content instance. Reads of the stored layout form parse its XML into a new
 * XmlDocument each time, so the transformations below edit only that copy. Instantiation first
 * builds name maps with GetControlsAndVariablesTransformationMap, then edits the user region node
 * in a fixed order. Last, it registers each embedded HTML form with an IHTMLFormProcessor and
 * repoints its placeholder; GetMappedSource applies the same maps to event source text with
 * regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerBase.ToolWindows;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerBase.Methods;
using System.Text.RegularExpressions;
using Artech.Udm.Framework.Transactions;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // These attributes declare the control, variable and method ids that the code below looks up,
    // such as "UserRegion", "Grid", "MainTable" and "Selected". GetMethod switches on the
    // InternalId of the MethodDef entries to decide what text each generated method receives.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Public)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public)]
    [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Public)]
    [ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}")]
    [ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    [MethodDef("Start", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Protected, "Start")]
    [MethodDef("Load", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Protected,  "Load")]
    [MethodDef("Refresh", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Protected, "Refresh")]
    [MethodDef("HideSingleActions", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'")]
    [MethodDef("HideMultipleActions", MethodType_Enum.Method, MethodVisibilityType_Enum.Private,  "'HideMultipleActions({InternalName})'")]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'")]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Method, MethodVisibilityType_Enum.Private,  "'RefreshGridActions({InternalName})'")]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Method, MethodVisibilityType_Enum.Private,  "'DisplaySingleActions({InternalName})'")]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'")]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'")]
    [MethodDef("UserPagingNext", MethodType_Enum.Method, MethodVisibilityType_Enum.Private,  "'U_PagingNext({InternalName})'")]
    [MethodDef("UserPagingFirst", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'")]
    [MethodDef("UserPagingLast", MethodType_Enum.Method, MethodVisibilityType_Enum.Private,  "'U_PagingLast({InternalName})'")]
    [MethodDef("LoadGridState", MethodType_Enum.Method, MethodVisibilityType_Enum.Private,  "'LoadGridState({InternalName})'")]
    [MethodDef("SaveGridState", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'")]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Method, MethodVisibilityType_Enum.Private,  "'ProcessSelection({InternalName})'")]
    [MethodDef("SubGridSearch", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'")]
    public partial class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Falls back to the base caption whenever Title is null or empty, so a layout without a
        // title still shows a caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                {
                    return base.InternalCaption;
                }
                return this.Title;
            }
        }

        // The value lives in the node's property bag. IsVisibleProperty hides it from the property
        // browser, and GetDefaultValue picks its default from the model's responsive setting.
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(WebFormGenerators_Enum.SELDAZOWebFormStandard)]
        [Category("Web Form Generation")]
        [NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get
            {
                return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
            }
            set
            {
                this.SetPropertyValue("WebFormGenerator", value);
            }
        }
        // XPath that finds, in the abstract form, every data element whose attribute is the
        // Selected variable with a leading '&'. For example, if GetVariableNameFromId returns
        // "SelA", the expression is .//data[@attribute="&SelA"].
        public string SelectedVariableXpathSearchExpression
        {
            get { return String.Concat(@".//data[@attribute=""&", GetVariableNameFromId("Selected"), @"""]"); }
        }
        // Same search as SelectedVariableXpathSearchExpression, but for HTML form sections, where
        // a variable reference is a gxAttribute element keyed by its AttID attribute.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get { return String.Concat(@".//gxAttribute[@AttID=""&", GetVariableNameFromId("Selected"), @"""]"); }
        }
        // XPath for the table whose controlName is the resolved UserRegion name; that table is the
        // root of everything the layout lets the user design.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return String.Concat(".//table[@controlName=\"", GetControlNameFromId("UserRegion"), "\"]");
            }
        }
        // XPath for the grid element whose controlName is the resolved Grid name. Grid layouts
        // must contain it inside the user region.
        public string GridXpathSearchExpression
        {
            get
            {
                return String.Concat(".//grid[@controlName=\"", GetControlNameFromId("Grid"), "\"]");
            }
        }

        /// <summary>
        /// Get default value for a property.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="properties">Properties bag.</param>
        /// <param name="value">Returned value.</param>
        /// <returns>True if propName is supported and Value was retrieved.</returns>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The base resolver is asked first. Only a property it does not handle falls through
            // to the WebFormGenerator case here.
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;
            else if (propertyName == "WebFormGenerator")
            {
                // Responsive models default to the standard generator; all other models default to
                // SELDAZOWebForm.
                bool isResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive((IPropertyBag)this.FormDesignerPart.Model);
                value = isResponsive ? WebFormGenerators_Enum.SELDAZOWebFormStandard : WebFormGenerators_Enum.SELDAZOWebForm;
                return true;
            }

            // Any property name that neither the base class nor this method resolves raises an
            // exception naming the property and this node's path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Indicates if the given property must be shown in property browser or not
        /// </summary>
        /// <param name="propertyName">Property name.</param>        
        /// <param name="propertyBag">Property bag.</param>
        /// <returns>True if it must be shown, false otherwise.</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // WebFormGenerator is never shown; every other property name is reported as visible by
            // this node.
            if (propertyName == "WebFormGenerator")
                return false;

            return true;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // The && short-circuits, so the folder location check only runs when the layout has at
            // least one UI element.
            return ValidateComponentsPresence(output) && ValidateObjectLocation(output);
        }

        // Walks the parent chain of the layout's KB object, looking for the "DesignerLayouts"
        // folder. When the model has no such folder, the check is skipped and passes.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject myParent = this.FormDesignerPart.KBObject;

            Folder layoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (layoutsFolder == null)
            {
                return true;
            }

            // Climbs one parent at a time until an ancestor's key equals the folder's key or the
            // chain ends at null.
            while (myParent != null)
            {
                if (myParent.Key != layoutsFolder.Key)
                {
                    myParent = myParent.Parent;
                }
                else
                {
                    return true;
                }
            }

            // Reached only when no ancestor is the layouts folder. The error is added with the
            // position of this node.
            output.Add(new OutputError(
                string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name),
                MessageLevel.Error,
                new IPosition[] { new FormDesignerPosition(this) }));

            // Returns true on every path, so the error added above is reported through output but
            // does not change the result of InternalValidateData.
            return true;
        }

        // Fails with a warning when there is no UI elements child node or it has no children.
        // Returning false also stops InternalValidateData before the location check.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            // Check access components
            LayoutDefinitionUIElementsNode element = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (element == null || element.Children.Count == 0)
            {
                output.Add(new OutputError(
                    Messages.DynamicLayoutMustContainComponents,
                    MessageLevel.Warning,
                    new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            return true;
        }
        #region ISelectWebFormGenerator Members

        // Builds a GxMultiForm string with one layout Form whose main table has two rows. The
        // first row holds the user region, either copied from the stored form or an empty
        // skeleton. The second row holds the unused items section. The HTML forms the user region
        // refers to are appended as extra Form elements.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            XmlNode userRegionNode;
            // This must run first: it yields the user region node that the unused items section
            // and the referenced form copy both read. The node is null when the stored form has no
            // user region table yet.
            this.AppendDynamicLayoutContent(sb, webFormPart, out userRegionNode);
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
            // Referenced forms go after the closing </Form> because they are sibling Form elements
            // of the multi-form, not part of the layout's detail.
            AppendLayoutsUsedInUserRegion(sb, userRegionNode);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // Copies, for each html placeholder inside the user region, the Form element with the
        // matching id from the same parsed document. Nothing is appended when the user region did
        // not exist.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
            {
                return;
            }

            // Append the forms referenced from the user region
            foreach (XmlNode referencedForm in node.SelectNodes(".//html"))
            {
                // Requires each placeholder to carry a formId whose Form exists in the document;
                // otherwise SelectSingleNode yields null and reading OuterXml throws.
                sb.Append(node.OwnerDocument.SelectSingleNode(String.Concat("//Form[@id=", referencedForm.Attributes["formId"].Value, "]")).OuterXml);
            }
        }

        // Writes the table of controls that the user region does not place. For Grid layouts it
        // adds the Selected variable when the user region lacks it. Every child that implements
        // IDynamicLayoutDefinitionNode then appends its own unused controls, given the user region
        // and its HTML forms.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            List<XmlNode> formNodes = GetHtmlForms(contentContainer);

            // The Selected cell is added only for Grid layouts and only when Selected appears
            // neither in the abstract user region nor in any of its HTML forms. For example, a new
            // grid layout with no user region yet always gets the cell.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid
                && (contentContainer == null
                    || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
                        && !formNodes.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                // labelPosition "None" is passed as an extra attribute of the variable element
                // written for Selected.
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                attributes["labelPosition"] = "None";
                sb.Append(
                    WebLayoutHelper.Variable(
                        this.GetVariableNameFromId("Selected"),
                        null,
                        this.InternalName,
                        null,
                        attributes));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Requires the UI elements child node to exist. ValidateComponentsPresence reports its
            // absence, but this method does not check for it.
            foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, formNodes);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html placeholder in the container to its Form element in the owner
        // document, quoting the id in the XPath. Returns an empty list when the container is null.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> listReturn = new System.Collections.Generic.List<XmlNode>();
            if (contentContainer != null)
            {
                System.Xml.XmlNodeList imcludedForms = contentContainer.SelectNodes(".//html");
                foreach (XmlNode hf in imcludedForms)
                {
                    listReturn.Add(contentContainer.OwnerDocument.SelectSingleNode(String.Concat("//Form[@id=\"", hf.Attributes["formId"].Value, "\"]")));
                }
            }
            return listReturn;
        }
        #endregion

        #region IWebFormGenerator Members

        // Parses the stored editable content into a new document and looks for the user region
        // table in it. When there is none, it writes an empty responsive user region instead, and
        // for Grid layouts that region holds a grid with an empty GridTable row.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);

            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node == null)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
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
                // The out node stays null here, which tells GetAbstractWebForm that no referenced
                // forms need copying.
                return;

            }

            // An existing user region of a Grid layout must contain the Grid control, or
            // generation stops with an exception. Otherwise the whole region is copied verbatim
            // through OuterXml.
            if (
            this.LayoutType == DynamicLayoutTypeEnum.Grid
                        &&
            node
            .SelectNodes(GridXpathSearchExpression)
            .Count == 0)
            {
                throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
            }
            else
            {
                sb.Append(node.OuterXml);
            }
        }

        // Returns an empty string; the form content produced by this node comes from
        // GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Variables generated by this layout.
        /// </summary>
        /// <param name="varPart">Variables part.</param>
        /// <returns>Variables.</returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Only Grid layouts declare a variable: one Boolean with id "Selected", which backs
            // row selection. Other layout types yield an empty sequence. The method is an
            // iterator, so the variable is created when the caller enumerates.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable itemSelectedFormVar = new Variable(varPart);
                itemSelectedFormVar.Type = eDBType.Boolean;
                yield return new FormVariable(itemSelectedFormVar, "Selected");
            }

        }
        
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Get the method code from a 'MethodDef' attribute.
        /// </summary>
        /// <param name="method">Method definition attribute.</param>
        /// <returns>Method code or null if the method doesn't exist.</returns>
        public override string GetMethod(MethodDefAttribute method)
        {
            // Start and Refresh always get placeholder comment text naming the method type. Load
            // gets it only for Grid layouts. The grid subroutine ids get a stub line for Grid
            // layouts and null otherwise, which per the summary means the method does not exist.
            // Any other id is left to the base class.
            switch (method.InternalId)
            {
                case "Start":
                case "Refresh":
                    {
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                case "Load":
                    {
                        if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                        {
                            return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                        }
                        else
                        {
                            return null;
                        }
                    }
                case "HideSingleActions":
                case "HideMultipleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "UpdatePagingControls":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "LoadGridState":
                case "SaveGridState":
                case "SaveGridSettings":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "SubGridSearch":
                {
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    else
                    {
                        return null;
                    }
                }
                default:
                    {
                        return base.GetMethod(method);
                    }
            }
        }

        // Parses the source of the KB object's EventsPart into code fragments and lets
        // GetEventsPartGeneratedEvents pick out the generated events. It returns the source of the
        // first one whose MethodDef InternalId equals eventId, or null when none matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            BaseCollection<CodeFragment> eventCode = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> generatedEvents = GetEventsPartGeneratedEvents(eventCode);
            MethodDefAttribute selectMethod = generatedEvents.Keys.FirstOrDefault(def =>  def.InternalId == eventId);
            if (selectMethod != null)
            {
                return generatedEvents[selectMethod].Source;
            }
            return null;
        }

        // No method of this layout takes parameters, so every MethodDef gets null here.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Always false, so user-entered parameters of generated methods are not kept for this
        // layout.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Returns the InternalName of every child of the UI elements node in child order. Those
        // names are the slots content can customize. The UI elements node must exist.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> customizableLayoutContentList = new System.Collections.Generic.List<string>();
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (BaseDesignerNode layoutDefinitionComponentNode in uiElementsNode.Children)
            {
                customizableLayoutContentList.Add(layoutDefinitionComponentNode.InternalName);
            }
            return customizableLayoutContentList;
        }

        #endregion
        // Returns the first event node whose MethodName matches, or null. Unlike
        // GetLayoutDefinitionEventNodes, it requires the events child node to exist.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return base.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when there is no events child node. The Where/Select is lazy,
        // so children are read when the caller enumerates.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = base.GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
            {
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        // Reparses the stored user region, transforms that fresh copy for the given grid content,
        // and returns the transformed user region's XML.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(dynLayoutForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return dynLayoutForm.OuterXml;
        }

        // Runs the grid instantiation steps in order on the user region node. It collects the HTML
        // forms by their original ids, builds the name maps, then applies grid, auxiliary
        // variable, content, slot removal and renaming edits. Last, it re-registers the HTML forms
        // and adds the invisible section.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // Collected before any edit, keyed by each placeholder's original formId.
            // UpdateHtmlForms later uses these keys to find the placeholders again.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The Grid key exists only when the content implements a grid, because
            // AddControlTransformationsForGrids adds it only then; otherwise this lookup throws
            // KeyNotFoundException. The four column counts come from the content.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            // Renaming comes after the content-specific steps and before UpdateHtmlForms, which
            // registers each HTML form's inner XML after these renames.
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            
            UpdateHtmlForms(node, htmlFormNodes, processor);
            // Runs last, so the invisible section row is appended to the grid table after every
            // other edit.
            AddInvisibleAttributes(node, content);
        }

		// Deletes the form markup of attribute and action slots that the content does not fill. A
		// slot counts as missing when its InternalName equals no content node's LayoutSlotName.
		// For example, with slots "Header" and "Footer" and content filling only "Header", every
		// element matched by Footer's expressions is removed from the abstract form and all HTML
		// forms.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> toBeRemoved = new List<XmlNode>();
			foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode hf in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					toBeRemoved.Add(hf);
				}

				foreach (XmlNode hf in htmlFormNodes.Values)
				{
					foreach (XmlNode w in hf.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						toBeRemoved.Add(w);
					}
				}
			}

			foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode hf in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					toBeRemoved.Add(hf);
				}

				foreach (XmlNode hf in htmlFormNodes.Values)
				{
					foreach (XmlNode w in hf.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						toBeRemoved.Add(w);
					}
				}
			}

			// Matches are collected first and removed afterwards, so no removal happens while an
			// XmlNodeList from SelectNodes is being enumerated.
			foreach (XmlNode hf in toBeRemoved)
			{
				hf.ParentNode.RemoveChild(hf);
			}
		}

        // Adds a hidden section with the attributes and variables that the content reports as
        // invisible. The content receives the variable slots already placed in the form. Nothing
        // is added when both lists are empty or when no table sits directly under a grid.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // GetVariableSlotsInWebForm reparses the stored form, so it sees the layout's own
            // names rather than the renamed node passed in.
            IEnumerable<string> singleVars = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAts = content.GetInvisibleAttributes(singleVars);
            IEnumerable<string> invisibleVars = content.GetInvisibleVariables(singleVars);
            if (invisibleAts.IsEmpty() && invisibleVars.IsEmpty())
            {
                return;
            }

            XmlNode gridTableNode = node.SelectSingleNode(".//grid/table");
            if (gridTableNode == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // One row and cell hold a section named by the content, with one section item per
            // invisible attribute followed by one per invisible variable.
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (string att in invisibleAts)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(att));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            foreach (string var in invisibleVars)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(var));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The markup is parsed in its own document, so it must be imported into the target's
            // document before AppendChild; nodes from another XmlDocument cannot be appended
            // directly.
            XmlDocument invisibleAttsDoc = new XmlDocument();
            invisibleAttsDoc.LoadXml(sb.ToString());

            gridTableNode.AppendChild(node.OwnerDocument.ImportNode(invisibleAttsDoc.DocumentElement, true));
        }

        // Yields the InternalName of each variable slot whose variable appears in the abstract
        // user region or in any of its HTML forms. As an iterator, it reparses the stored form
        // each time it is enumerated.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(dynLayoutForm);
            foreach (LayoutDefinitionVariableNode varNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (dynLayoutForm.SelectSingleNode(varNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return varNode.InternalName;
                }
            }
        }

        // Each content node first transforms the abstract user region. Then every content node
        // transforms every HTML form, so contentNodes is enumerated once more per HTML form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode cn in contentNodes)
            {
                cn.ApplyTransformation(node, uiElementsNode);
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode cn in contentNodes)
                {
                    cn.ApplyTransformationToHtmlForm(hf, uiElementsNode);
                }
            }
        }

        // The Grid control must be present or an exception names the object and the grid. The grid
        // then gets the content's control name, an optional collection, rebuilt custom properties
        // and a row count. Last, the Selected variable is renamed or removed.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }
            // The grid's controlName attribute is set directly here, before the general renaming
            // in AddNamespaceToControlNamesAndEvents runs.
            gridNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument customPropDoc = new XmlDocument();
            // Existing custom properties are rewritten as text with the variable map, reparsed,
            // and given the four column counts. For example, columnsMedium 3 yields a Property
            // with Name multi_columns_md and Value "3".
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProps = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                
                foreach (KeyValuePair<string, string> valuePair in variableNameMap)
                {
                    customProps = customProps.Replace(valuePair.Key, valuePair.Value);
                    // Each key is also replaced in its '&amp;'-escaped form. This is because the
                    // custom properties hold XML in which a variable such as '&Sel' may appear as
                    // '&amp;Sel'.
                    customProps = customProps.Replace(valuePair.Key.Replace("&", "&amp;"), valuePair.Value.Replace("&", "&amp;"));
                }

                XmlDocument customPropNode = new XmlDocument();
                customPropNode.LoadXml(customProps);
                SetCustomProperty(customPropNode, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropNode, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropNode, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropNode, "multi_columns_lg", columnsLarge.ToString());
                customPropDoc.InnerXml = customPropNode.OuterXml;
            }
            else
            {
                // Without custom properties, the document starts as an empty Properties root.
                // SetProperty needs that root because it appends under "/Properties".
                customPropDoc.InnerXml = string.Format("<{0}></{0}>", "Properties");
            }
            // ControlOrder is written only for a non-empty orders string, while ControlWhere is
            // written on every call, even when conditions is empty.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(customPropDoc, "ControlOrder", orders);
            }

            SetProperty(customPropDoc, "ControlWhere", conditions);

            // The rebuilt document is stored back as the attribute's string value. maxRows becomes
            // the rows attribute, so 10 gives rows="10".
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Looks for a Name element with the given text inside a Property. If found, it overwrites
        // the sibling Value; if not, it appends a new Property with Name and Value to the first
        // Properties element. Calling it twice with the same name updates one entry rather than
        // adding a second.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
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
            }
            else
            {
                propNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
            }
        }

        // With row selection, every Selected reference in the abstract form and in the HTML forms
        // is renamed to the mapped variable. At least one reference must exist, or an exception is
        // thrown. Without row selection, every such reference is deleted.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key and the mapped value both carry the leading '&', matching the data and
                // gxAttribute values, so "&SelA" might become "&IsSel". The key is added by
                // AddControlTransformationsForGrids only for grid content.
                string rowSelectVariable = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool foundSelectedVar = false;
                foreach (XmlNode selectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVariableNode.Attributes["attribute"].Value = rowSelectVariable;
                    foundSelectedVar = true;
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVariableNode in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVariableNode.Attributes["AttID"].Value = rowSelectVariable;
                        foundSelectedVar = true;
                    }
                }
                if (!foundSelectedVar)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode node2 in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    node2.ParentNode.RemoveChild(node2);
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode node2 in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        node2.ParentNode.RemoveChild(node2);
                    }
                }
            }
        }

        // Detail counterpart of GetGridAbstractWebForm: it works on a freshly parsed user region,
        // and the WebFormNode serves as the HTML form processor.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode webFormNode)
        {
            XmlNode detailNode = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, detailNode, methodNameMap);
            return detailNode.OuterXml;
        }

        // Applies the detail instantiation steps. It builds the name maps, renames auxiliary
        // variables, runs each content node's transformation and renames controls and events, then
        // re-registers the HTML forms. There is no grid, slot removal or invisible-section step.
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

        // Rewrites references to auxiliary variables, matching exact attribute values:
        // data/@attribute in the abstract form and gxAttribute/@AttID in each HTML form. Keys and
        // values carry the '&' prefix, as built by AddControlTransformationsForAuxiliaryVariables.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> variablePair in auxiliarVariablesMap)
            {
                foreach (XmlNode selectedVariableNode in node.SelectNodes(string.Format(@".//data[@attribute=""{0}""]", variablePair.Key)))
                {
                    selectedVariableNode.Attributes["attribute"].Value = variablePair.Value;
                }
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> variablePair in auxiliarVariablesMap)
                {
                    foreach (XmlNode selectedVariableNode in hf.SelectNodes(string.Format(@".//gxAttribute[@AttID=""{0}""]", variablePair.Key)))
                    {
                        selectedVariableNode.Attributes["AttID"].Value = variablePair.Value;
                    }
                }
            }
        }

        // Replaces layout names with instance names by exact attribute match. In the abstract form
        // it renames controlName and onClickEvent. In each HTML form it renames eventGX and Event
        // from the event map, and ControlName and id from the control map.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string,string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> ctrlPair in controlNameMap)
            {
                foreach (XmlNode ctrlNode in node.SelectNodes(string.Format(@"//*[@controlName=""{0}""]", ctrlPair.Key)))
                {
                    WebLayoutHelper.SetProperty(ctrlNode, "controlName", ctrlPair.Value);
                }
            }

            foreach (KeyValuePair<string, string> layoutEventPair in layoutEventsMap)
            {
                foreach (XmlNode methodCallNode in node.SelectNodes(string.Format(@"//*[@onClickEvent=""{0}""]", layoutEventPair.Key)))
                {
                    WebLayoutHelper.SetProperty(methodCallNode, "onClickEvent", layoutEventPair.Value);
                }
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> layoutEventPair in layoutEventsMap)
                {
                    foreach (XmlNode methodCallNode in hf.SelectNodes(string.Format(@"//*[@eventGX=""{0}""]", layoutEventPair.Key)))
                    {
                        WebLayoutHelper.SetProperty(methodCallNode, "eventGX", layoutEventPair.Value);
                    }
                    foreach (XmlNode methodCallNode in hf.SelectNodes(string.Format(@"//*[@Event=""{0}""]", layoutEventPair.Key)))
                    {
                        WebLayoutHelper.SetProperty(methodCallNode, "Event", layoutEventPair.Value);
                    }
                }
                foreach (KeyValuePair<string, string> ctrlPair in controlNameMap)
                {
                    foreach (XmlNode ctrlNode in hf.SelectNodes(string.Format(@"//*[@ControlName=""{0}""]", ctrlPair.Key)))
                    {
                        WebLayoutHelper.SetProperty(ctrlNode, "ControlName", ctrlPair.Value);
                    }
                }
                foreach (KeyValuePair<string, string> ctrlPair in controlNameMap)
                {
                    foreach (XmlNode ctrlNode in hf.SelectNodes(string.Format(@"//*[@id=""{0}""]", ctrlPair.Key)))
                    {
                        WebLayoutHelper.SetProperty(ctrlNode, "id", ctrlPair.Value);
                    }
                }
            }
        }

        // For each original form id, finds the html placeholder, registers the Form's current
        // inner XML with the processor, and writes the returned id into the placeholder. For
        // example, formId "2" with a returned 7 becomes formId="7". After this the original ids no
        // longer match, so a second call on the same node would not find the placeholders.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> htmlFormNode in htmlFormNodes)
            {
                XmlNode frmNode = node.SelectSingleNode(@".//html[@formId=""" + htmlFormNode.Key + @"""]");
                int newFormId = processor.AddHTMLFormSection(htmlFormNode.Value.InnerXml);
                frmNode.Attributes["formId"].Value = newFormId.ToString();
            }
        }

        // Maps each placeholder's formId to its Form element in the owner document. Two
        // placeholders sharing a formId make Dictionary.Add throw. A Form that cannot be found is
        // stored as null.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<String, XmlNode> controlForms = new Dictionary<string, XmlNode>();
            foreach (XmlNode hf in node.SelectNodes(".//html"))
            {
                controlForms.Add(hf.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode(String.Concat("//Form[@id=\"", hf.Attributes["formId"].Value, "\"]")));
            }
            return controlForms;
        }

        // Rewrites layout event source into the content's names in four regex passes, then drops
        // conditional slots the content does not need. The passes run in order: control names,
        // variables used with a control property, plain variables, then Do calls through the
        // method name map.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            string filteredSource;
            Dictionary<string, string> controlNameMap = new System.Collections.Generic.Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new System.Collections.Generic.Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new System.Collections.Generic.Dictionary<string, string>();
            // The four-argument overload discards its auxiliary map, but auxiliary variables are
            // still mapped because they are copied into variableNameMap.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

            // Each word must have a non-word character on both sides, so a name at the very start
            // or end of the source is not matched by this pass.
            filteredSource = Regex.Replace(layoutSource, @"\W(\w+)\W",
                new ControlMatchEvaluator(controlNameMap).Evaluator);

            // Matches an &Variable followed by one character and one of the webControlProperties
            // names, ignoring case, such as "&Sel.Visible". It runs before the plain variable
            // pass, which would otherwise see these occurrences first.
            filteredSource = Regex.Replace(filteredSource, String.Concat(@"(&[a-zA-Z][a-zA-Z_0-9]*).(", String.Join("|", webControlProperties), ")\\W?"),
                                new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

            filteredSource = Regex.Replace(filteredSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
                new ControlMatchEvaluator(variableNameMap).Evaluator);

            // Targets a Do followed by whitespace and a quoted name, so subroutine calls are
            // looked up in the method map.
            filteredSource = Regex.Replace(filteredSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
                new ControlMatchEvaluator(methodNameMap).Evaluator);

            filteredSource = this.RemoveUnneededSlots(filteredSource, content);

            return filteredSource;
        }

        // Only grid content gets slot removal; for any other content the source is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // Removes the "GridHasRowSelection" slot when the content has no row selection and the
        // "GridHasGridAssociatedActions" slot when it has no actions. Each removal feeds into the
        // next.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            String newSource = eventSource;
            if (!content.HasRowSelection())
            {
                newSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", newSource);
            }
            if (!content.HasActions())
            {
                newSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", newSource);
            }
            return newSource;
        }

        // Convenience overload for callers that do not need the auxiliary variable map on its own.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxVariables = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxVariables);
        }

        // Fills the maps in a fixed order: the user region, the grid, the content nodes, then the
        // auxiliary variables. Last come the names found in the abstract and HTML forms. The
        // UserRegion entry and the copied auxiliary entries use Add, so a key already present
        // throws; the maps are expected empty on entry.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode elementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            // Auxiliary variables also go into the general variable map, so GetMappedSource
            // renames them in event source.
            foreach (KeyValuePair<string, string> auxVarPair in auxiliarVariablesMap)
            {
                variableNameMap.Add(auxVarPair.Key, auxVarPair.Value);
            }

            // Names are read from a fresh parse of the stored form, not from any node being
            // transformed. The two form passes fill only names not mapped yet, so the explicit
            // entries above take precedence.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only grid content adds entries: the Grid control name and the Selected variable, each
        // side prefixed with '&' for the variable.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Each content node adds its own control, variable and variable-as-control entries, using
        // the layout's UI elements node to resolve its slots.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode elementsNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(elementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Maps each auxiliary variable to the generated panel's name, both with the '&' prefix.
        // For example, "&Total" maps to '&' plus whatever name the content returns for "Total".
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable auxVariable in GetAuxiliarVariables())
            {
                variableNameMap["&" + auxVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxVariable.Name);
            }
        }

        // Every element with a non-empty controlName that is not yet mapped is mapped to the
        // content's generated name for it.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode node in dynLayoutForm.SelectNodes(@"//*[@controlName][@controlName!=""""]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        // ControlName attributes are mapped through the content. Each id attribute is mapped to
        // the parent's InternalName, an underscore and the id, so parent "Detail" and id "btn"
        // give "Detail_btn". The queries run once per html placeholder, and already mapped names
        // are skipped, so repeats do not change the map; with no placeholders nothing is added.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode hf in dynLayoutForm.SelectNodes(@".//html"))
            {
                foreach (XmlNode node in dynLayoutForm.SelectNodes(@"//*[@ControlName][@ControlName!=""""]"))
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["ControlName"].Value))
                    {
                        controlNameMap[node.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["ControlName"].Value);
                    }
                }
                foreach (XmlNode node in dynLayoutForm.SelectNodes(@"//*[@id][@id!=""""]"))
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["id"].Value))
                    {
                        controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
                    }
                }
            }
        }

        // Reads the class attribute of the first table directly under a grid in the stored user
        // region. It splits the value on spaces, trims the parts and drops empty ones, so "a  b"
        // yields "a" and "b". Returns an empty sequence when there is no such table, class or
        // value.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridRooNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridRooNode != null && gridRooNode.Attributes != null && gridRooNode.Attributes["class"] != null)
            {
                if (!string.IsNullOrEmpty(gridRooNode.Attributes["class"].Value))
                {
                    return gridRooNode.Attributes["class"].Value.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        // Maps the controlName of that grid item table through a freshly built transformation map.
        // If there is no such table, itemId stays null and the indexer throws
        // ArgumentNullException. A name missing from the map throws KeyNotFoundException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            String itemId = null;
            XmlNode gridRootNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridRootNode != null && gridRootNode.Attributes["controlName"] != null)
            {
                itemId = gridRootNode.Attributes["controlName"].Value;
            }
            Dictionary<string, string> controlNameMap = new System.Collections.Generic.Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new System.Collections.Generic.Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new System.Collections.Generic.Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[itemId];
        }

        // Auxiliary variables are those in the KB object's VariablesPart that are neither standard
        // nor among LastGeneratedVariables. The Where is lazy, so the filter runs when the result
        // is enumerated.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = this.LastGeneratedVariables();
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Parses the stored editable content into a new XmlDocument on each call, so callers may
        // edit the result without touching the part or each other. Returns null when there is no
        // user region table.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument dynLayoutForm = new XmlDocument();
            dynLayoutForm.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return dynLayoutForm.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Takes objects and casts them: doc must be an XmlDocument and the name and value strings,
        // or the casts throw. It updates the Value of the Property whose Name matches. Otherwise
        // it appends a new Property under the root, which must be an element named Properties.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlNode existingValueNode = ((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (existingValueNode != null)
            {
                existingValueNode.InnerText = (string)propValue;
                return;
            }

            XmlNode propNameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
            propNameNode.InnerText = (string)propName;

            XmlNode propValueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
            propValueNode.InnerText = (string)propValue;

            XmlNode propertyNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);

            propertyNode.AppendChild(propNameNode);
            propertyNode.AppendChild(propValueNode);

            ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(propertyNode);
        }


        // Adds the attribute when it is missing, so the following assignment works for both new
        // and existing attributes.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }
            node.Attributes[name].Value = value;
        }

        // Returns the fixed help page id used for this node.
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
