/*
 * Turns a dynamic layout design into web form XML and transforms that XML when a layout is applied
 * to a generated web panel. While the layout is edited, GetAbstractWebForm wraps the stored user
 * region and an unused-items section in a GxMultiForm document, and validation, defaults,
 * variables and method stubs are supplied to the designer. When a panel is generated,
 * GetControlsAndVariablesTransformationMap fills name maps from an ILayoutContent. The grid or
 * detail path then rewrites control, variable and event names in the user region and its linked
 * html forms, in a fixed order, and GetMappedSource rewrites event source text with the same maps.
 * GetDynamicLayoutWebFormRoot parses the stored web form again on every call, so each caller works
 * on its own copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;

using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes {

    // The first argument of each attribute is the id that GetMethod switches on, and that
    // GetControlNameFromId and GetVariableNameFromId receive in this class.
    [MethodDef("Start", MethodType_Enum.Generic, MethodVisibilityType_Enum.Protected, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Generic, MethodVisibilityType_Enum.Protected, "Refresh", true)]
    [MethodDef("Load", MethodType_Enum.Generic, MethodVisibilityType_Enum.Protected, "Load", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
    
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]

    [ControlDef("UserRegion", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Public, "UserRegion", true)]
    [ControlDef("Grid", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Public, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Public, "GridTable", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
    [ControlDef("MainTable", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator
        , ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty {

        // Uses the Title property when it has text; a null or empty Title falls back to the base
        // caption.
        public override string InternalCaption {
            get {
                return (String.IsNullOrEmpty(this.Title)) ? base.InternalCaption : this.Title;
            }
        }

        #region Properties

        // Hides the base member with new and keeps its value in the property bag under
        // "WebFormGenerator". The DefaultValue attribute says Enabled, but GetDefaultValue works
        // the value out from the model, and IsVisibleProperty hides the property.
        [Category("Web Form Generation")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(WebFormGenerators_Enum.Enabled)]
        public new WebFormGenerators_Enum WebFormGenerator { get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); } set { SetPropertyValue("WebFormGenerator", value); } }

        #endregion

        #region Property Value Customization

        // Asks the base class first. Only WebFormGenerator is resolved here, and any other name
        // that the base does not resolve throws.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {            
            if (base.GetDefaultValue(propertyName, properties, out value)) {
                return true;
            } else if (propertyName == "WebFormGenerator") {
                // A model with responsive web form defaults gives Enabled; any other model gives
                // Disabled.
                bool shouldApplyWebFormDefaults = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                value = shouldApplyWebFormDefaults ? WebFormGenerators_Enum.Enabled : WebFormGenerators_Enum.Disabled;
                return true;
            }

            // The message is built from the unresolved property name and this node's Path.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // Hides only WebFormGenerator and reports every other property as visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
            if (propertyName == "WebFormGenerator") {
                return false;
            }
            return true;
        }

        #endregion

        #region Validation and Processing

        #region Validation
        // The && chain stops at the first failure, so the folder check runs only when components
        // are present. A layout with no components therefore reports only the components error.
        protected override bool InternalValidateData(OutputMessages output) {
            bool isValid = true;

            isValid = isValid && ValidateComponentsPresence(output);
            isValid = isValid && ValidateObjectLocation(output);

            return isValid;
        }

        // Always returns true, so a layout outside the folder gets a warning and validation still
        // passes. When the model has no DesignerLayouts folder, no check is made at all.
        private bool ValidateObjectLocation(OutputMessages output) {
            // The object must be located under the DesignerLayouts folder
            KBObject currentFolderParentObject = this.FormDesignerPart.KBObject;
            Folder layoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (layoutsFolder != null) {
                // Walks up the Parent chain, comparing by Key, until it reaches the folder or
                // passes the top of the chain.
                while (currentFolderParentObject != null && currentFolderParentObject.Key != layoutsFolder.Key) {
                    currentFolderParentObject = currentFolderParentObject.Parent;
                }
                // A null value means the whole chain was walked without meeting the folder.
                if (currentFolderParentObject == null) {
                    output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Warn, new FormDesignerPosition(this)));
                }
            }

            return true;
        }

        // Fails with an error when there is no UI elements child or when it has no children,
        // because the layout must offer at least one component.
        private bool ValidateComponentsPresence(OutputMessages output) {
            LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiNode == null || uiNode.Children.Count == 0) {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        #endregion

        #region WebForm
        /// <summary>
        /// This method generates the Web Form corresponding to the layout using the layout generated by this
        /// abstract node.
        /// </summary>
        /// <param name="webFormPart">WebFormPart where the layout source will be added.</param>
        public string GetAbstractWebForm(WebFormPart webFormPart) {
            // The output is one GxMultiForm with Form id 1 of type layout. Its detail holds
            // MainTable with two rows: the first row is the user region and the second is the
            // unused-items section.
            StringBuilder sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">");
            sb.Append("<Form id=\"1\" type=\"layout\">");

            // Detail
            sb.Append("<detail>");

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginLayout());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            // Set by AppendDynamicLayoutContent, and null when the stored form has no user region.
            // The later steps accept null.
            XmlNode contentContainer;
            AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            // Receives the user region so that controls already placed there are not offered again
            // as unused.
            AppendUnusedControlsContent(sb, webFormPart, contentContainer);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndLayout());

            sb.Append("</detail>");
            sb.Append("</Form>");

            // Written after </Form>, so each html form referenced from the user region becomes a
            // sibling Form inside GxMultiForm.
            AppendLayoutsUsedInUserRegion(sb, contentContainer);

            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // For each html element in the user region, the matching Form from the same parsed
        // document is copied whole. For example, formId "2" selects //Form[@id=2].
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node) {
            if (node != null) {
                foreach (XmlNode hf in node.SelectNodes(".//html")) {
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + hf.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        // Builds the UnusedItemsSection table with a single row. For grid layouts it may first add
        // the Selected variable, then lets each layout definition child append its own unplaced
        // controls to that row.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer) {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            // Holds the Form elements linked from the user region. The list is empty when
            // contentContainer is null.
            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            if (LayoutType == DynamicLayoutTypeEnum.Grid) {
                // The variable is added when there is no user region at all, or when neither the
                // abstract form nor any linked html form already refers to the Selected variable.
                if (contentContainer == null ||
                    (contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null
                    && !htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))) {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    // The variable is written with its label position set to None.
                    properties["labelPosition"] = "None";
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, properties));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
            }

            // Children that do not implement IDynamicLayoutDefinitionNode add nothing here. Each
            // child that does gets the user region and html forms so it can skip controls already
            // placed.
            foreach (var node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode)) {
                // Adding the controls currently displayed in the layout, if any.
                (node as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
        }

        // Resolves each html element under contentContainer to the Form with the same id in its
        // owner document. The result keeps document order.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer) {
            List<XmlNode> res = new List<XmlNode>();
            if (contentContainer != null) {
                foreach (XmlNode node in contentContainer.SelectNodes(".//html")) {
                    res.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + node.Attributes["formId"].Value + "\"]"));
                }
            }

            return res;
        }

        public string SelectedVariableXpathSearchExpression
        {
            // Matches data elements whose attribute is "&" plus the Selected variable name. For
            // example, a variable name of Selected_G1 gives .//data[@attribute="&Selected_G1"].
            get { return @".//data[@attribute=""&" + GetVariableNameFromId("Selected") + @"""]"; }
        }

        public string SelectedVariableHTMLXpathSearchExpression
        {
            // The html form counterpart of SelectedVariableXpathSearchExpression. It matches
            // gxAttribute elements by their AttID instead of data elements by attribute.
            get { return @".//gxAttribute[@AttID=""&" + GetVariableNameFromId("Selected") + @"""]"; }
        }

        public string UserRegionXpathSearchExpression { 
            // Finds the table whose controlName is the UserRegion control name. The relative .//
            // form searches below whatever node it is applied to.
            get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; } 
        }

        public string GridXpathSearchExpression 
        { 
            // Finds the grid element by the Grid control name below the node it is applied to.
            get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; } 
        }

        /// <summary>
        /// Appends the user region of the layout or, when it is missing, an empty one depending on the layout type.
        /// </summary>
        /// <param name="sb">Where to append the xml.</param>
        /// <param name="webFormPart">Current webform part.</param>
        /// <param name="node">To be returned. User region node.</param>
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node) {
            // Parses the editable content into a new document. The out node belongs to that
            // document, which is why AppendLayoutsUsedInUserRegion can reach the linked Form
            // elements through node.OwnerDocument.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null) {
                // A grid layout whose stored user region lacks the named grid cannot be generated,
                // so it throws instead of writing incomplete XML.
                if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0) {
                    throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }
                // An existing user region is copied as it stands, including any html element
                // references.
                sb.Append(node.OuterXml);
            } else {
                // With no stored user region, an empty responsive UserRegion table is written and
                // node stays null. For grid layouts the table contains a Grid that holds a
                // GridTable with one empty row, so the required grid is always present.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                if (LayoutType == DynamicLayoutTypeEnum.Grid) {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());
                }
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }
        }

        public string GetWebForm(WebFormPart webFormPart) {
            return String.Empty; // This is not a IWebFormPartGenerator. Return empty string.
        }
        #endregion

        #region Variables
        // Yields one Boolean variable under the id "Selected" for grid layouts, and nothing for
        // any other layout type.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart) {
            // Available only to grids
            if (LayoutType == DynamicLayoutTypeEnum.Grid) {
                Variable runtimeMultirowIsSelectedVariable = new Variable(varPart);
                runtimeMultirowIsSelectedVariable.Type = eDBType.Boolean;
                yield return new FormVariable(runtimeMultirowIsSelectedVariable, "Selected");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the custom code for the specified method definition
        /// </summary>
        /// <param name="method">A method definition</param>
        /// <returns>Method code</returns>
        public override string GetMethod(MethodDefAttribute method) {
            // The grouped subroutine ids return a placeholder comment only for grid layouts and
            // null otherwise. Start and Refresh always return a note, Load does so only for grids,
            // and every other id goes to the base class.
            switch (method.InternalId) {
                case "SaveGridSettings":
                case "SaveGridState":
                case "DisplayMultipleActions":
                case "DisplaySingleActions":
                case "HideMultipleActions":
                case "HideSingleActions":
                case "LoadGridState":
                case "RefreshGridPanelActions":
                case "DisplayPersistentActions":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "UserPagingFirst":
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "UserPagingLast":
                case "UpdatePagingControls":
                case "SubGridSearch":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    else
                    {
                        return null;
                    }

                case "Start":
                case "Refresh":
                    // The note is formatted with method.MethodType. For Start, declared as
                    // MethodType_Enum.Generic, it reads "Code in this Generic will be
                    // included...".
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    else
                    {
                        return null;
                    }
                default:
                    return base.GetMethod(method);
            }
        }

        public string GetStandardEventNameSourceFromId(string eventId) {
            // Parses the events part source of the edited object into event lines.
            var eventsSource = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);

            // Keys are this node's method definitions, each paired with its generated event.
            var layoutDefinitionEvents = base.GetEventsPartGeneratedEvents(eventsSource);

            // The first definition with a matching InternalId wins. When there is no match, null
            // is returned.
            MethodDefAttribute gridViewEventMethod = layoutDefinitionEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);

            if (gridViewEventMethod != null) {
                return layoutDefinitionEvents[gridViewEventMethod].Source;
            }

            return null;
        }

        /// <summary>
        /// Gets the method parameters, including default values if the parameters have them
        /// </summary>
        /// <param name="method">A method definition</param>
        /// <returns>Method parameters</returns>
        public string GetMethodParameters(MethodDefAttribute method) {
            // No id is handled, so every method definition gets null parameters.
            switch (method.InternalId) {
                default:
                    return null;
            }
        }

        // No id is handled, so user parameters are never kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef) {
            switch (methodDef.InternalId) {
                default:
                    return false;
            }
        }

        #endregion

        #region Content Customizations
        // One entry per UI element child, named by its InternalName and kept in child order.
        public override List<string> GetCustomizableContentFields() {
            List<string> fields = new List<string>();
            foreach (BaseDesignerNode uiNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children) {
                fields.Add(uiNode.InternalName);
            }

            return fields;
        }
        #endregion

        #endregion

        #region WebPanel Generation

        // Expects an events child node to exist. Returns the first event node whose MethodName
        // matches, or null.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(String methodName) {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();

            return eventsNode.Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when there is no events child node.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes() {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => (LayoutDefinitionEventNode)n as LayoutDefinitionEventNode);
        }

        // Works on a fresh copy of the stored user region, transforms it in place and returns its
        // XML. The linked html forms are not part of this result; they reach the processor through
        // UpdateHtmlForms.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap) {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        /// <summary>
        /// Applies grid dependent transformations.
        /// </summary>
        /// <param name="node">Editable Content.</param>
        /// <param name="orders">Sort settings.</param>
        /// <param name="conditions">Filter settings.</param>
        /// <param name="gridSDTCollection"> Variable name used to refresh the grid.</param>
        /// <param name="layoutEventsMap">Dyn layout, client events dictionary.</param>
        public void ApplyGridTransformations(XmlNode node, String gridSDTCollection, String orders, String conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor) {
            // Collected first, keyed by the original formId, because UpdateHtmlForms later needs
            // those original keys to find the html elements again.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            // The auxiliary variable map is filled here and is also merged into variableNameMap.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
            // The grid is renamed here, before AddNamespaceToControlNamesAndEvents runs. That
            // later step searches for old names, so the grid, which no longer has its old name, is
            // not matched again.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            // Slot removal runs after the instance transformations have been applied and before
            // names are rewritten.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            // Changes the html forms in place, so it must run before UpdateHtmlForms sends their
            // content to the processor.
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            // Runs after the other renaming steps because the processor receives each html form's
            // content as it is at this point, and the formId values are replaced with new ids.
            UpdateHtmlForms(node, htmlFormNodes, processor);
            // Changes only the abstract form, so running it after the html forms are handed off
            // has no effect on them.
            AddInvisibleAttributes(node, content);
        }

        // Removes, from the abstract form and from every html form, the tables of attribute nodes
        // and the elements of action nodes whose slot no content node fills. Nodes are collected
        // first and removed only after all searches finish.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content) {
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            // All over an empty sequence is true, so when the content has no nodes, every
            // attributes and action slot is removed.
            foreach (LayoutDefinitionAttributesNode att in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(
                atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName))) {
                foreach (XmlNode n in node.SelectNodes(att.AttributesTableXpathSearchExpression)) {
                    nodesToRemove.Add(n);
                }
                foreach (XmlNode hf in htmlFormNodes.Values) {
                    foreach (XmlNode n in hf.SelectNodes(att.AttributesTableHTMLXpathSearchExpression)) {
                        nodesToRemove.Add(n);
                    }
                }
            }

            foreach (LayoutDefinitionActionNode att in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().
                Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName))) {
                foreach (XmlNode n in node.SelectNodes(att.GetAbstractFormSearchExpression())) {
                    nodesToRemove.Add(n);
                }

                foreach (XmlNode hf in htmlFormNodes.Values) {
                    foreach (XmlNode n in hf.SelectNodes(att.GetHTMLFormSearchExpression())) {
                        nodesToRemove.Add(n);
                    }
                }
            }

            foreach (XmlNode n in nodesToRemove) {
                // Removes each collected node from its own parent, whether it sits in the abstract
                // form or in an html form.
                n.ParentNode.RemoveChild(n);
            }
        }

        /// <summary>
        /// Adds a section holding the invisible attributes and variables to the grid item table.
        /// </summary>
        /// <param name="node"></param>
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content) {
            // Both lists depend on the variable slots found in the stored web form. The section is
            // added only when at least one list is non-empty.
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(this.GetVariableSlotsInWebForm());
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(this.GetVariableSlotsInWebForm());
            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables)) {
                // Targets the first table directly under a grid. When there is none, nothing is
                // added.
                XmlNode invisibleSection = node.SelectSingleNode(".//grid/table");
                if (invisibleSection != null) {
                    StringBuilder insertionSb = new StringBuilder();
                    insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    // Invisible attributes go into the section first, followed by the invisible
                    // variables, each as its own section item.
                    insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
                    foreach (string controlHtml in invisibleAttributes) {
                        insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                        insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(controlHtml));
                        insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
                    }
                    foreach (string invisibleVariable in invisibleVariables) {
                        insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                        insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(invisibleVariable));
                        insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
                    }
                    insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
                    insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    insertionSb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                    XmlDocument doc = new XmlDocument();
                    // The markup is built as text and parsed into a separate document, so it must
                    // be imported before it can be appended.
                    doc.LoadXml(insertionSb.ToString());
                    // ImportNode copies the element into the target document, because a node owned
                    // by another XmlDocument cannot be appended directly.
                    invisibleSection.AppendChild(invisibleSection.OwnerDocument.ImportNode(doc.DocumentElement, true));
                }
            }
        }

        /// <summary>
        /// Get the variable slots used in the web form.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetVariableSlotsInWebForm() {
            // Reads the stored web form rather than any transformed copy. Because the method uses
            // yield, this parse runs only when enumeration starts, and again each time the result
            // is enumerated.
            XmlNode root = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(root);
            foreach (LayoutDefinitionVariableNode variableNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>()) {
                // A variable slot counts as used when the user region or any linked html form
                // refers to it.
                if (root.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null)) {
                    yield return variableNode.InternalName;
                }
            }
        }

        /// <summary>
        /// Applies changes generated by the components.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="htmlFormNodes">HTML forms.</param>
        /// <param name="contentNodes"></param>
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<String, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes) {
            // Every content node transforms the abstract form first. Then each html form is passed
            // through all content nodes in the same order.
            LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in contentNodes) {
                contentNode.ApplyTransformation(node, uiNode);
            }

            foreach (XmlNode hf in htmlFormNodes.Values) {
                foreach (IDynamicLayoutContentNode contentNode in contentNodes) {
                    contentNode.ApplyTransformationToHtmlForm(hf, uiNode);
                }
            }
        }

        /// <summary>
        /// Executes grid-specific transformations.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="gridControlName"></param>
        /// <param name="gridSDTCollection"></param>
        /// <param name="htmlFormNodes"></param>
        /// <param name="orders"></param>
        /// <param name="conditions"></param>
        private void ApplyGridSpecificTransformations(XmlNode node, String gridControlName, String gridSDTCollection,
            Dictionary<String, XmlNode> htmlFormNodes, String orders, String conditions, int maxRows, bool shouldIncludeRowSelection,
            int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
            Dictionary<string, string> variableNameMap) {
            // The grid must exist in the node being transformed, otherwise generation stops with
            // an error naming the object and the grid control.
            XmlNode grid = node.SelectSingleNode(GridXpathSearchExpression);
            if (grid == null) {
                throw new WebPanelDesignerException(String.Format(
                    Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
                    FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }
            // The controlName attribute is known to exist because the search expression matched on
            // it.
            grid.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null) {
                // The collection property is set only when a collection name is given; with null
                // the grid keeps whatever it had.
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(grid, "collection", gridSDTCollection);
            }

            // Replace Pattern properties
            XmlDocument properties = new XmlDocument();
            // When the grid has custom properties, variable names are first replaced in their
            // text, and the text is then parsed so the column counts can be set. Otherwise the
            // properties start as an empty Properties element.
            if (grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null) {
                string propertiesStr = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Replace variable names
                foreach (KeyValuePair<string, string> entry in variableNameMap) {
                    propertiesStr = propertiesStr.Replace(entry.Key, entry.Value);
                    // Each variable name is replaced twice, once plain and once with "&" written
                    // as "&amp;", because the custom properties string is serialized XML where the
                    // ampersand may be escaped. Example: "&Selected_Grid1" is also matched as
                    // "&amp;Selected_Grid1".
                    propertiesStr = propertiesStr.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
                }
                XmlDocument customProperties = new XmlDocument();
                customProperties.LoadXml(propertiesStr);
                // Each count is written as text, for example a medium column count of 3 becomes
                // "3". A Property entry is added when it is missing.
                SetCustomProperty(customProperties, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customProperties, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customProperties, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customProperties, "multi_columns_lg", columnsLarge.ToString());
                // The working properties document is replaced with the customized copy.
                properties.InnerXml = customProperties.OuterXml;
            } else {
                properties.InnerXml = "<Properties></Properties>";
            }

            if (!String.IsNullOrEmpty(orders))
                SetProperty(properties, "ControlOrder", orders);
            // ControlOrder is written only for non-empty orders, while ControlWhere is written on
            // every call, so an empty conditions string replaces any earlier filter. The resulting
            // XML then overwrites the grid's custom properties attribute, and the Selected
            // variable is renamed or removed before rows is set.
            SetProperty(properties, "ControlWhere", conditions);

            // Replace and overwrite Pattern properties.
            SetXmlProperty(grid, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", properties.OuterXml);

            // Enable or disable multirow functionalities
            UpdateMultirowSelectVariable(grid, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
            // Stores the row limit as text, so a maxRows of 10 gives rows="10".
            SetXmlProperty(grid, "rows", maxRows.ToString());
        }

        // Looks up the Property whose Name text equals propName. When there is none, a Name and
        // Value pair is appended to the first Properties element; otherwise only the sibling Value
        // is updated.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value) {
            XmlNode propNameDocNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            XmlNode propDocNode;
            XmlNode nameDocNode;
            XmlNode valueDocNode;

            if (propNameDocNode == null) {
                nameDocNode = customPropDoc.CreateElement("Name");
                valueDocNode = customPropDoc.CreateElement("Value");
                nameDocNode.InnerText = propName;
                valueDocNode.InnerText = value;
                propDocNode = customPropDoc.CreateElement("Property");
                propDocNode.AppendChild(nameDocNode);
                propDocNode.AppendChild(valueDocNode);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(propDocNode);
            } else {
                // Expects the existing Property to already have a Value child.
                propNameDocNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
            }
        }

        /// <summary>
        /// Uses the grid nodes to update the SDT variable name transformation map.
        /// </summary>
        /// <param name="node">Grid node, unique instance across output abstract and html forms.</param>
        /// <param name="htmlFormNodes">Html form nodes.</param>
        /// <param name="shouldIncludeRowSelection">Lets the framework know when we should update transformation name.</param>
        /// <param name="variableNameMap">Name transformation map.</param>
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<String, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap) {
            // With row selection on, every reference to the Selected variable is renamed, and the
            // layout must contain at least one. With it off, all such references are removed.
            if (shouldIncludeRowSelection) {
                // The key exists only when AddControlTransformationsForGrids saw grid content. It
                // maps "&" plus the layout variable name to "&" plus the content's multirow
                // variable name.
                String newName = variableNameMap[("&" + GetVariableNameFromId("Selected"))];

                bool foundASelectedVariableName = false;
                // Abstract form references are searched only inside the grid node passed in, while
                // the html forms are searched in full.
                foreach (XmlNode selectedVarNode in node.SelectNodes(SelectedVariableXpathSearchExpression)) {
                    selectedVarNode.Attributes["attribute"].Value = newName;
                    foundASelectedVariableName = true;
                }

                foreach (XmlNode hf in htmlFormNodes.Values) {
                    foreach (XmlNode selectedVarNode in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression)) {
                        selectedVarNode.Attributes["AttID"].Value = newName;
                        foundASelectedVariableName = true;
                    }
                }

                // Row selection was requested, but the layout has nowhere to show the Selected
                // variable.
                if (!foundASelectedVariableName) {
                    throw new WebPanelDesignerException(String.Format(
                        Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable,
                        FormDesignerPart.KBObject.Name));
                }

            } else {
                foreach (XmlNode selectedVarNode in node.SelectNodes(SelectedVariableXpathSearchExpression)) {
                    selectedVarNode.ParentNode.RemoveChild(selectedVarNode);
                }

                foreach (XmlNode hf in htmlFormNodes.Values) {
                    foreach (XmlNode selectedVarNode in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression)) {
                        selectedVarNode.ParentNode.RemoveChild(selectedVarNode);
                    }
                }

            }
        }

        /// <summary>
        /// Generates Abstract Layout for Detail variant. No grid specific transformations are required at this point.
        /// </summary>
        /// <param name="methodNameMap">Generated method transformation map.</param>
        /// <param name="layoutContentNode"></param>
        /// <returns>Transformed Source.</returns>
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode) {
            // webFormNode serves as the IHTMLFormProcessor that receives the html form sections.
            XmlNode node = GetDynamicLayoutWebFormRoot();
            // Detail has no grid, but can have multiple SDTs
            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        /// <summary>
        /// Applies detail dependent transformations.
        /// </summary>
        /// <param name="node"></param>
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap) {
            // Follows the grid path without the grid-specific, slot removal and invisible-section
            // steps. UpdateHtmlForms again comes last so the processor receives fully renamed html
            // forms.
            LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();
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

        // Keys and values carry the "&" prefix from
        // AddControlTransformationsForAuxiliaryVariables. Abstract form data elements are matched
        // by attribute and html form gxAttribute elements by AttID, and only exact matches are
        // renamed.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap) {
            foreach (KeyValuePair<string, string> old2New in auxiliarVariablesMap) {
                foreach (XmlNode n in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", old2New.Key))) {
                    n.Attributes["attribute"].Value = old2New.Value;
                }
            }

            foreach (XmlNode hf in htmlFormNodes.Values) {
                foreach (KeyValuePair<string, string> old2New in auxiliarVariablesMap) {
                    foreach (XmlNode n in hf.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", old2New.Key))) {
                        n.Attributes["AttID"].Value = old2New.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Add 'namespace' to all existing control names.
        /// Applies to events as well.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="controlNameMap"></param>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<String, XmlNode> htmlFormNodes) {
            // Replaces only attribute values equal to an old name. The abstract form's controlName
            // and onClickEvent are rewritten, and in html forms eventGX, Event, ControlName and id
            // are rewritten. Every search starts with //, so it scans the whole document that owns
            // the node, not only the node's subtree.
            foreach (KeyValuePair<string, string> old2New in controlNameMap) {
                foreach (XmlNode n in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", old2New.Key))) {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "controlName", old2New.Value);
                }
            }

            foreach (KeyValuePair<string, string> old2New in layoutEventsMap) {
                foreach (XmlNode n in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", old2New.Key))) {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "onClickEvent", old2New.Value);
                }
            }

            foreach (XmlNode hf in htmlFormNodes.Values) {
                foreach (KeyValuePair<string, string> old2New in layoutEventsMap) {
                    foreach (XmlNode n in hf.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", old2New.Key))) {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "eventGX", old2New.Value);
                    }

                    foreach (XmlNode n in hf.SelectNodes(String.Format("//*[@Event=\"{0}\"]", old2New.Key))) {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "Event", old2New.Value);
                    }
                }

                foreach (KeyValuePair<string, string> old2New in controlNameMap) {
                    foreach (XmlNode n in hf.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", old2New.Key))) {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "ControlName", old2New.Value);
                    }
                }

                foreach (KeyValuePair<string, string> old2New in controlNameMap) {
                    foreach (XmlNode n in hf.SelectNodes(String.Format("//*[@id=\"{0}\"]", old2New.Key))) {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "id", old2New.Value);
                    }
                }
            }
        }

        // Each html form's inner XML is registered with the processor, and the returned id
        // replaces the formId on the matching html element. For example, formId "3" for which the
        // processor returns 7 becomes "7".
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor) {
            foreach (KeyValuePair<string, XmlNode> hf in htmlFormNodes) {
                // Searches by the original formId captured in GetHTMLFormNodes before any
                // renaming.
                XmlNode node2 = node.SelectSingleNode(".//html[@formId=\"" + hf.Key + "\"]");
                int id = processor.AddHTMLFormSection(hf.Value.InnerXml);
                node2.Attributes["formId"].Value = id.ToString();
            }
        }

        // Maps each html element's formId to the Form with that id in the same document.
        // Dictionary.Add throws ArgumentException when two html elements share a formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node) {
            Dictionary<string, XmlNode> res = new Dictionary<string, XmlNode>();
            foreach (XmlNode node2 in node.SelectNodes(".//html")) {
                res.Add(node2.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + node2.Attributes["formId"].Value + "\"]"));
            }

            return res;
        }

        /// <summary>
        /// Performs transformations over script source.
        /// </summary>
        /// <param name="layoutSource">Original Source.</param>
        /// <param name="content"></param>
        /// <returns>Transformed Source.</returns>
        public string GetMappedSource(string layoutSource, ILayoutContent content) {
            // Builds the name maps, then rewrites the source in four regex passes: control names,
            // variable.property pairs, variables, and Do subroutine calls. Finally it drops the
            // conditional slots the content does not need.
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> methodNameMap;

            // This overload also merges the auxiliary variables into variableNameMap.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            methodNameMap = content.GetMethodNameTransformationMap(this);

            // Each match is a word with one non-word character on each side, and the captured word
            // is what the evaluator looks up in controlNameMap.
            string mappedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

            // Special case for Web Controls - variable.property 
            mappedSource = Regex.Replace(
                mappedSource, String.Format(@"(&[a-zA-Z][a-zA-Z_0-9]*).({0})\W?", String.Join("|", webControlProperties)),
                new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

            // Variables are an ampersand followed by a letter and then letters, digits or
            // underscores. For example, a source containing &Selected_G1 is looked up under
            // "&Selected_G1".
            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            // Matches Do, whitespace, and a name enclosed in single (\x27) or double (\x22) quote
            // characters, which is then looked up in methodNameMap.
            mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            // Runs last, on the already renamed source.
            return RemoveUnneededSlots(mappedSource, content);
        }

        // Only grid content has conditional slots; any other content's source is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content) {
            if (content.ImplementsGrid()) {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            } else {
                return eventSource;
            }
        }

        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            // Without row selection the GridHasRowSelection slot is removed, and without actions
            // the GridHasGridAssociatedActions slot is removed. Both checks apply independently.
            string resultEvent = eventSource;

            if (!content.HasRowSelection())
            {
                resultEvent = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", resultEvent);
            }

            if (!content.HasActions())
            {
                resultEvent = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", resultEvent);
            }

            return resultEvent;
        }

        #region GetMappedSource - Support Routines
        // Overload for callers that do not need auxiliary names separately; those names still
        // reach variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap) {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap) {
            LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            // Order matters. UserRegion, the grid and the children are mapped first, and the
            // auxiliary entries are then added with Add, which throws on a key that is already
            // mapped. The last two steps only fill names that are still unmapped, so the earlier,
            // specific entries win.
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (KeyValuePair<string, string> varEntry in auxiliarVariablesMap) {
                variableNameMap.Add(varEntry.Key, varEntry.Value);
            }

            // Uses the stored web form rather than a transformed copy, so the names are collected
            // from the original layout.
            XmlNode root = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, root);
            AddControlTransformationsForHTMLForms(content, controlNameMap, root);
        }

        // Only grid content maps the Grid control and the Selected variable. The control uses Add,
        // so it must not be mapped yet, while the variable uses the indexer.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap) {
            if (content.ImplementsGrid()) {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap[("&" + GetVariableNameFromId("Selected"))] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (var layoutNode in content.GetContentNodes()) {
                // Each content node adds its own controls and variables to the maps, using the UI
                // elements node of this layout.
                layoutNode.AddControlsToTransformationMap(uiNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Each auxiliary variable is mapped with an ampersand on both sides, so a variable Aux
        // gives "&Aux" to "&" plus the content's generated name.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap) {
            foreach (Variable auxVar in GetAuxiliarVariables()) {
                variableNameMap["&" + auxVar.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxVar.Name);
            }
        }

        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm) {
            // Matches every element with a non-empty controlName in the whole owning document.
            // Names already mapped are kept, and the rest get a generated panel name from the
            // content.
            foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]")) {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value)) {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        // Runs its searches once per html element, each over the whole owning document. With no
        // html element nothing is added, and after the first pass the ContainsKey checks skip
        // names already mapped.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm) {
            foreach (XmlNode hfNode in dynLayoutForm.SelectNodes(".//html")) {
                foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]")) {
                    if (!controlNameMap.ContainsKey(node.Attributes["ControlName"].Value)) {
                        controlNameMap[node.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]")) {
                    if (!controlNameMap.ContainsKey(node.Attributes["id"].Value)) {
                        // An id is prefixed with the parent node's internal name and an
                        // underscore, so a parent named P and an id btn give "P_btn".
                        controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
                    }
                }
            }
        }
        #endregion

        #region Customize WWGrid

        // Splits the class attribute of the first grid table on spaces and drops empty pieces, so
        // "a  b" gives a and b. Returns an empty sequence when there is no table or no class
        // attribute.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses() {
            XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (node != null && node.Attributes != null && node.Attributes["class"] != null) {
                string resString = node.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(resString)) {
                    return resString.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<string>();
        }

        public string GetFreeStyleGridItemRootControlName(ILayoutContent content) {
            // Reads the stored grid table's control name.
            // AddControlTransformationsForAbstractForms maps every non-empty controlName, so a
            // named table is always found in the map.
            string currentRootItem = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table")?.Attributes["controlName"]?.Value;
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[currentRootItem];
        }
        #endregion

        /// <summary>
        /// Gets a collection of enabled variables whose names are not between the generated web panel ones.
        /// Invisible controls need to be added to the layout instance.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Variable> GetAuxiliarVariables() {
            // Keeps the object's variables that are neither standard nor among the names this
            // layout last generated.
            var layoutGeneratedVariables = base.LastGeneratedVariables();
            return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(
                var => !(layoutGeneratedVariables.Contains(var.Name) || var.IsStandard));
        }

        // Parses the stored editable content on every call, so changes to the returned node never
        // reach the stored web form. Returns null when there is no user region.
        public XmlNode GetDynamicLayoutWebFormRoot() {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            XmlNode dynLayoutForm = doc.SelectSingleNode(UserRegionXpathSearchExpression);
            return dynLayoutForm;
        }

        #region WebPanel Generation Support Routines

        // Looks up the Value element through its Name and parent Property. When it is missing, a
        // new Property is appended to the document's root, which must be a Properties element
        // because the search is absolute.
        private static void SetProperty(XmlDocument doc, string propName, string propValue) {
            XmlNode nodeValue = doc.SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            XmlNode nodeProp;
            XmlNode nodeName;
            if (nodeValue == null) {
                nodeName = doc.CreateNode(XmlNodeType.Element, "Name", null);
                nodeValue = doc.CreateNode(XmlNodeType.Element, "Value", null);
                nodeName.InnerText = propName;
                nodeValue.InnerText = propValue;
                nodeProp = doc.CreateNode(XmlNodeType.Element, "Property", null);
                nodeProp.AppendChild(nodeName);
                nodeProp.AppendChild(nodeValue);
                doc.SelectSingleNode("/Properties").AppendChild(nodeProp);
            } else {
                nodeValue.InnerText = propValue;
            }
        }

        // Overwrites the attribute when it exists and adds it otherwise, so the call works either
        // way.
        private void SetXmlProperty(XmlNode node, String name, String value) {
            XmlAttribute newAttr = node.OwnerDocument.CreateAttribute(name);
            if (node.Attributes[name] != null) {
                node.Attributes[name].Value = value;
            } else {
                node.Attributes.Append(newAttr);
                node.Attributes[name].Value = value;
            }
        }

        #endregion WebPanel Generation Support Routines

        #endregion

        // Returns a fixed help page id for this node.
        public override int GetHelpPageId() {
            return 20787;
        }
    }
}
