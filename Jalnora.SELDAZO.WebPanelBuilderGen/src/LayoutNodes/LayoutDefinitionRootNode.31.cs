/*
 * Builds the design-time form for a dynamic layout root node and later rebinds that layout into a
 * generated web panel. At design time, GetAbstractWebForm wraps the user region from the stored
 * web form, or an empty placeholder, in a main table with an unused-items section, and
 * GetVariables and GetMethod add the Selected variable and the event and subroutine stubs. At
 * generation time, GetGridAbstractWebForm or GetDetailAbstractWebForm reparse the stored user
 * region. They build control, variable and event name maps from an ILayoutContent and apply
 * ordered XML rewrites to the abstract form and its linked html forms. GetMappedSource applies the
 * same maps to event source text with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using IVariable = Artech.Genexus.Common.Interfaces.IVariable;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The attributes declare the controls, the Selected variable, and the events and subroutines
    // this node contributes. Entries whose visibility is PrefixWithNodeInternalName carry an
    // {InternalName} placeholder in their generated name. The ids used below with
    // GetControlNameFromId and GetVariableNameFromId, such as "Grid", "UserRegion" and "Selected",
    // are the first argument of these declarations.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("UserRegion", ControlType_Enum.INLINE, ControlVisibilityType_Enum.Visible, "UserRegion", true)]
    [ControlDef("Grid", ControlType_Enum.INLINE, ControlVisibilityType_Enum.Visible, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.INLINE, ControlVisibilityType_Enum.Visible, "GridTable", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.INLINE, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
    [ControlDef("MainTable", ControlType_Enum.INLINE, ControlVisibilityType_Enum.PrefixWithNodeInternalName, "MainTable_{InternalName}", false)]
    [VariableDef("Selected", VariableVisibilityType_Enum.PrefixWithNodeInternalName, "Selected_{InternalName}", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Load", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'LoadGridState({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'SaveGridState({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'U_Search({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrefixWithNodeInternalName, "'U_PagingFirst({InternalName})'", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Shows Title when it has text; a null or empty Title falls back to the base caption.
        public override string InternalCaption
        {
			get
            {
                return string.IsNullOrEmpty(Title)?base.InternalCaption:Title;
            }
        }

        // The DefaultValue attribute names Responsive, but GetDefaultValue below computes the
        // default from the model. IsVisibleProperty hides this property from the property grid.
        [Category("Web Form Generation")]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(WebFormGenerators_Enum.Responsive)]
        [NodePropertyDefinition()]
        public WebFormGenerators_Enum WebFormGenerator { get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); } set { SetPropertyValue("WebFormGenerator", value); } }

        // Defers to the base resolver first and handles only WebFormGenerator itself. Any other
        // property that the base does not resolve throws, so a new node property needs a default
        // resolver either here or in the base.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            if (propertyName == "WebFormGenerator")
            {
                // The default follows the model's web form setting: Responsive when the model is
                // responsive, Abstract otherwise.
                bool isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                value = isResponsive ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Abstract;
                return true;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }


        // Hides exactly one property, WebFormGenerator. Every other name, including unknown ones,
        // is reported visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }

            return true;
        }

        // The && chain short-circuits. When the components check fails, the location check is
        // never run and only the missing-components warning is reported.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;
            isValid = isValid && ValidateComponentsPresence(output);
            isValid = isValid && ValidateObjectLocation(output);
            return isValid;
        }

        // Runs only when a folder named DesignerLayouts exists in the model. It walks the Parent
        // chain from the designed object and compares keys at each step. Reaching null means the
        // object is not under that folder, and an error is added to output. The method returns
        // true either way, so validity is decided by the caller reading the output, not by this
        // result.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            var designerFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (designerFolder != null)
            {
                KBObject rootFolder = FormDesignerPart.KBObject;
                // For example, object → FolderA → DesignerLayouts stops at the third step. If the
                // chain ends at the root without a key match, rootFolder becomes null.
                while (rootFolder != null && rootFolder.Key != designerFolder.Key)
                {
                    rootFolder = rootFolder.Parent;
                }
                if (rootFolder == null)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                }
            }
            return true;
        }

        // A missing UI elements node and an empty one are treated alike. Both add a warning and
        // return false, which also stops the location check.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Produces a GxMultiForm document. Its detail form holds a MainTable with two rows: the
        // user region first and the unused-items section second. The XmlNode from
        // AppendDynamicLayoutContent is passed on to the later steps. It is null when the stored
        // form has no user region yet, and the later steps then treat the layout as empty.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            XmlNode node;
            AppendDynamicLayoutContent(sb, webFormPart, out node);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // The unused-items section needs the user region node so it can skip controls that are
            // already placed there.
            AppendUnusedControlsContent(sb, webFormPart, node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());

            sb.Append("</detail></Form>");
            // The referenced html Form elements are appended after the detail form closes and
            // before GxMultiForm closes, so they become sibling forms that the html elements in
            // the user region can point to by id.
            AppendLayoutsUsedInUserRegion(sb, node);
            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // Copies the outer XML of every Form that an html element inside the user region
        // references through its formId attribute. A null node appends nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
                {
                    sb.Append(htmlNode.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        // Emits a table holding controls that exist in the layout definition but are not placed in
        // the user region. The Selected variable is added here only for new web panel layouts, and
        // only when neither the abstract form nor any linked html form already contains it. Every
        // UI element child that implements IDynamicLayoutDefinitionNode then appends its own
        // unused controls.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlFormsNode = GetHtmlForms(contentContainer);
            // Worked case: for a ForNewWebPanel layout with no stored user region,
            // contentContainer is null, so Selected is emitted. If &Selected already sits in a
            // data element or in a gxAttribute of any html form, it is skipped.
            if (LayoutType == DynamicLayoutTypeEnum.ForNewWebPanel && (contentContainer == null || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null && !htmlFormsNode.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> controlInfo = new Dictionary<string, object>();
                // Placed without a label, so only the variable control itself appears in the
                // section.
                controlInfo["labelPosition"] = "None";
                
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, controlInfo));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
                
            foreach (var node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                ((IDynamicLayoutDefinitionNode)node).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlFormsNode);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html element under the container to the Form with the matching id in the
        // owner document. The list keeps document order and is empty when the container is null.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlFormsNode = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
                {
                    htmlFormsNode.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
                }
            }

            return htmlFormsNode;
        }

        // Example: if GetVariableNameFromId("Selected") returns "Sel", the expression is
        // .//data[@attribute="&Sel"]. It is relative, so it searches only below the node it is
        // applied to.
        public string SelectedVariableXpathSearchExpression { get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]"; } }

        // The html form counterpart of the expression above. The variable appears there as a
        // gxAttribute whose AttID carries the & prefix.
        public string SelectedVariableHTMLXpathSearchExpression { get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]"; } }

        // Finds the user region table by the control name declared for "UserRegion".
        public string UserRegionXpathSearchExpression { get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; } }

        // Finds the grid by the declared "Grid" control name. ApplyGridSpecificTransformations
        // renames it, so later searches with this expression no longer match it.
        public string GridXpathSearchExpression { get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; } }

        // Parses the current editable form. If the user region already exists, it is copied
        // verbatim. Otherwise an empty user region is written, and for new web panel layouts it
        // holds an empty grid with an empty GridTable. In the else branch node stays null.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                // A new web panel layout needs its grid. A stored user region without one fails
                // generation here instead of producing a form that the later grid transformations
                // could not process.
                if (LayoutType == DynamicLayoutTypeEnum.ForNewWebPanel && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                if (LayoutType == DynamicLayoutTypeEnum.ForNewWebPanel)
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
        }

        #region Layout Methods
        // This generator contributes no web form through this path, so it always returns an empty
        // string. Content comes from GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        // Iterator: nothing is created until the caller enumerates it. Only ForNewWebPanel layouts
        // get the boolean Selected variable; other layout types yield no variables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.ForNewWebPanel)
            {
                var variable = new Variable(varPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "Selected");
            }
        }

        // Chooses stub code by method id. Load gets a comment body only for new web panel layouts,
        // while Start and Refresh always get one. Grid-related subroutines get a stub for new web
        // panel layouts and null otherwise. Any other id goes to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Load":
                    if (LayoutType != DynamicLayoutTypeEnum.ForNewWebPanel)
                        return null;
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType.ToString());
                case "Start":
                case "Refresh":
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType.ToString());
                case "LoadGridState":
                case "RefreshGridPanelActions":
                case "SaveGridState":
                case "SaveGridSettings":
                case "UpdatePagingControls":
                case "SubGridSearch":
                case "HideMultipleActions":
                case "HideSingleActions":
                case "DisplayMultipleActions":
                case "DisplaySingleActions":
                case "DisplayPersistentActions":
                case "UserPagingNext":
                case "UserPagingLast":
                case "UserPagingPrevious":
                case "UserPagingFirst":
                case "UMultirowItemSelected":
                case "MultirowItemSelectedSubroutine":
                    //For grid related methods, if the layout is not intended for
                    //multirow view we just return them blank
                    if (LayoutType != DynamicLayoutTypeEnum.ForNewWebPanel)
                        return null;
                    return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                default:
                    return base.GetMethod(method);
            }
        }

        // Parses the designed object's events source, takes the events recognised as generated,
        // and returns the source of the one whose InternalId matches. It returns null when no
        // generated event has that id.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            var eventLines = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> generatedEvents = GetEventsPartGeneratedEvents(eventLines);
            MethodDefAttribute methodDef = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (methodDef == null)
            {
                return null;
            }
            return generatedEvents[methodDef].Source;
        }

        // No method of this node declares parameters, so null is returned for every method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are never preserved for any method of this node.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Lists the internal name of every UI element child in child order. These names are the
        // content fields that can be customised.
        public override List<string> GetCustomizableContentFields()
        {
            var fillList = new List<string>();
            foreach (var child in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fillList.Add(child.InternalName);
            }
            return fillList;
        }

        // Returns the first event child whose MethodName matches, or null when none does.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when there is no events node. Otherwise it returns a lazily
        // filtered view of the event children, so later changes to the children show through.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            var eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        // Works on a freshly parsed copy of the stored user region, so the stored web form part is
        // not modified. The returned XML is the transformed user region table.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection,
            Dictionary<string, string> methodNameMap)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        // The order matters. Name maps are built before any edit. The grid is handled while it
        // still carries its layout control name. Slots are removed and renames applied before
        // UpdateHtmlForms hands each html form's InnerXml to the processor, and edits after that
        // would not reach the processor. Invisible attributes are appended last into the grid
        // table.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap,
            ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
            
            // The grid's new name is looked up by its layout control name. The lookup throws
            // KeyNotFoundException if that key was not put into controlNameMap.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(),
                    content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(),
                    variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters());
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }

        // Removes the form parts of attribute and action slots that no content node fills. For
        // example, with slots "Main" and "Extra" and content nodes only for "Main", every node
        // that Extra's search expressions find is removed. If the content has no nodes, All is
        // true for every slot, so all of them are removed. Nodes are collected first and deleted
        // afterwards so the XPath node lists are not changed while they are being read.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> webFormSlotsToDelete = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode deleteNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    webFormSlotsToDelete.Add(deleteNode);
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode deleteNode in htmlNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        webFormSlotsToDelete.Add(deleteNode);
                    }
                }
            }
            // The same rule applies to action slots, using the action node's own search
            // expressions for the abstract form and the html forms.
            foreach (LayoutDefinitionActionNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode deleteNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    webFormSlotsToDelete.Add(deleteNode);
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode deleteNode in htmlNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        webFormSlotsToDelete.Add(deleteNode);
                    }
                }
            }

            foreach (XmlNode deleteNode in webFormSlotsToDelete)
            {
                deleteNode.ParentNode.RemoveChild(deleteNode);
            }
        }

        // Asks the content which attributes and variables must be present but hidden. If there are
        // any, it builds one row holding a section of them and appends that row to the first
        // grid/table. Without a grid table the method returns silently. The row is parsed into its
        // own document and imported, because a node cannot be appended across documents without
        // ImportNode.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> variableSlotsInWebForm = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlotsInWebForm);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlotsInWebForm);
            
            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                XmlNode gridNode = node.SelectSingleNode(".//grid/table");
                if (gridNode == null)
                {
                    return;
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
                foreach (string attr in invisibleAttributes)
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.Attribute(attr));
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
                
                foreach (string var in invisibleVariables)
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.Variable(var));
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
                
                sb.Append(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sb.ToString());
                
                gridNode.AppendChild(gridNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
            }
        }

        // Lazy iterator over the variable slots placed in the stored layout, judged by the
        // abstract form or by any html form. It reparses the stored form on each enumeration, so
        // it ignores edits already made to the node being transformed.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
            foreach (LayoutDefinitionVariableNode child in GetChildByType<LayoutDefinitionUIElementsNode>()
                .GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(child.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(child.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return child.InternalName;
                }
            }
        }

        // Gives each content node a pass over the abstract form, then over each html form.
        // contentNodes is enumerated once for the abstract form and again for every html form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode =
                GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, uiElementsNode);
            }

            foreach (var htmlNode in htmlFormNodes.Values)
            {
                foreach (var contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(htmlNode, uiElementsNode);
                }

            }
        }

        // Renames the grid and fills its properties. These include the collection, the custom
        // property XML with remapped variable names and column counts, order, condition, paging,
        // rows and data selector. The method ends by binding or removing the Selected variable. It
        // throws if the user region has no grid.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
        {
            //Replace generic controlName attribute with the right name
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
                    ((KBObjectPart)FormDesignerPart).KBObject.Name, GetControlNameFromId("Grid")));
            }
            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }
            XmlDocument tempDoc = new XmlDocument();
            // Set custom properties
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customPropertiesTemp = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> pair in variableNameMap)
                {
                    customPropertiesTemp = customPropertiesTemp.Replace(pair.Key, pair.Value);
                    // The custom-properties text is itself XML, so a variable can appear raw
                    // ("&Sel") or entity-escaped ("&amp;Sel"). Both spellings are replaced so each
                    // occurrence is rebound.
                    customPropertiesTemp = customPropertiesTemp.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
                }
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(customPropertiesTemp);
                // Each of the four column counts overwrites an existing entry with the same name
                // or adds a new one.
                SetCustomProperty(doc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(doc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(doc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(doc, "multi_columns_lg", columnsLarge.ToString());
                tempDoc.InnerXml = doc.OuterXml;
            }
            else
            {
                // Without existing custom properties, the method starts from an empty Properties
                // root. SetProperty can append to that root because it searches /Properties.
                tempDoc.InnerXml = ("<Properties></Properties>");
            }
            // An empty or null order leaves any existing ControlOrder untouched, while
            // ControlWhere is written on every call.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(tempDoc, "ControlOrder", orders);

            }
            SetProperty(tempDoc, "ControlWhere", conditions);
            // Only "InfiniteScrolling" enables infinite scrolling. ScrollBar is then 1 for "Form"
            // and 0 for anything else. Every other paging mode writes InfiniteScrolling 0 and
            // leaves ScrollBar as it was.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(tempDoc, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    SetProperty(tempDoc, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(tempDoc, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(tempDoc, "InfiniteScrolling", 0.ToString());
            }

            // The properties document is stored back as a serialized string in the grid's
            // attribute, replacing the original value.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", tempDoc.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            // Both data selector attributes are written only when a selector is given. Its
            // parameters are joined with commas and no spaces.
            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Looks for a Name element with the exact text, at any depth. When one exists, the first
        // Value child of its parent is overwritten. Otherwise a Property with Name and Value is
        // appended to the first Properties element.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            //Check if it exists, update it.
            XmlNode propNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            //if it does not, create it.
            if (propNode == null)
            {
                XmlNode propParent = customPropDoc.SelectSingleNode("//Properties");
                XmlNode newProp = customPropDoc.CreateElement("Property");
                XmlNode name = customPropDoc.CreateElement("Name");
                XmlNode propValue = customPropDoc.CreateElement("Value");
                name.InnerText = propName;
                propValue.InnerText = value;
                newProp.AppendChild(name);
                newProp.AppendChild(propValue);
                propParent.AppendChild(newProp);
                return;
            }
            propNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
        }


        // With row selection on, every reference to the layout's Selected variable, in the
        // abstract form and in the html forms, is rebound to the mapped name. At least one
        // reference must exist or generation fails. With row selection off, each referencing
        // element is removed. The map lookup needs the "&"-prefixed key that
        // AddControlTransformationsForGrids registers.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                //Update the selectedCurrentRow reference to the generated row selection variable
                string selectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool updated = false;
                foreach (XmlNode updateNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    updateNode.Attributes["attribute"].Value = selectedVariableName;
                    updated = true;
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode updateNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        updateNode.Attributes["AttID"].Value = selectedVariableName;
                        updated = true;
                    }
                }
                if (!updated)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((KBObjectPart)FormDesignerPart).KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode updateNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    updateNode.ParentNode.RemoveChild(updateNode);
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode updateNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        updateNode.ParentNode.RemoveChild(updateNode);
                    }
                }
            }
        }

        // The WebFormNode is passed on as the IHTMLFormProcessor that receives the html form
        // sections. Like the grid path, this works on a fresh copy of the stored user region.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // A reduced form of the grid path. It rebinds auxiliary variables, runs the content
        // transformations, renames controls and events, and registers html forms. It has no
        // grid-specific step, no slot removal and no invisible attributes.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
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

        // Map keys and values carry the & prefix, as in "&Total" → "&Gen_Total". They are compared
        // to the full attribute value, so only exact matches are rewritten.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> auxVar in auxiliarVariablesMap)
            {
                foreach (XmlNode updateNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", auxVar.Key)))
                {
                    updateNode.Attributes["attribute"].Value = auxVar.Value;
                }
            }
            foreach (XmlNode htmlNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> auxVar in auxiliarVariablesMap)
                {
                    foreach (XmlNode updateNode in htmlNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", auxVar.Key)))
                    {
                        updateNode.Attributes["AttID"].Value = auxVar.Value;
                    }
                }
            }
        }

        // Rewrites controlName and onClickEvent in the abstract form, and eventGX, Event,
        // ControlName and id in the html forms. These XPath expressions start with //, so each one
        // searches the whole owner document of the node, not just the node's subtree.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> map in controlNameMap)
            {
                foreach (XmlNode updateNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", map.Key)))
                {
                    WebLayoutHelper.SetProperty(updateNode, "controlName", map.Value);
                }
            }
            foreach (KeyValuePair<string, string> map in layoutEventsMap)
            {
                foreach (XmlNode updateNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", map.Key)))
                {
                    WebLayoutHelper.SetProperty(updateNode, "onClickEvent", map.Value);
                }
            }

            foreach (XmlNode htmlNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> map in layoutEventsMap)
                {
                    foreach (XmlNode updateNode in htmlNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", map.Key)))
                    {
                        WebLayoutHelper.SetProperty(updateNode, "eventGX", map.Value);
                    }
                    foreach (XmlNode updateNode in htmlNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", map.Key)))
                    {
                        WebLayoutHelper.SetProperty(updateNode, "Event", map.Value);
                    }
                }
                foreach (KeyValuePair<string, string> map in controlNameMap)
                {
                    foreach (XmlNode updateNode in htmlNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", map.Key)))
                    {
                        WebLayoutHelper.SetProperty(updateNode, "ControlName", map.Value);
                    }
                }
                foreach (KeyValuePair<string, string> map in controlNameMap)
                {
                    foreach (XmlNode updateNode in htmlNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", map.Key)))
                    {
                        WebLayoutHelper.SetProperty(updateNode, "id", map.Value);
                    }
                }
            }
        }

        // Hands each html form's inner XML to the processor, which returns a new id. The matching
        // html element's formId is then rewritten to that id. The lookup uses the original id,
        // because dictionary keys are the ids read before any rewrite.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var htmlPair in htmlFormNodes)
            {
                XmlNode updateTarget = node.SelectSingleNode(".//html[@formId=\"" + htmlPair.Key + "\"]");
                int htmlFormId = processor.AddHTMLFormSection(htmlPair.Value.InnerXml);
                updateTarget.Attributes["formId"].Value = htmlFormId.ToString();
            }
        }

        // Maps each formId to its Form element in the owner document. Two html elements with the
        // same formId make Dictionary.Add throw ArgumentException.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            }

            return htmlFormNodes;
        }

        // Rewrites event source text in a fixed order: control names, then &variable.property
        // uses, then plain variables, then Do subroutine calls. Slots that the content does not
        // need are removed at the end. Each match goes to a ControlMatchEvaluator built over the
        // matching map. The first pattern needs a non-word character on both sides, so a name at
        // the very start or end of the text is not matched.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            var methodsNameMap = content.GetMethodNameTransformationMap(this);
            string rebindedLayoutSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
            // This pass runs before the plain variable pass so that &Var.Property uses are
            // resolved against varAsControlNameMap first. The property names come from
            // webControlProperties and are matched case-insensitively.
            rebindedLayoutSource = Regex.Replace(rebindedLayoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            rebindedLayoutSource = Regex.Replace(rebindedLayoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            // Matches Do followed by whitespace and a quoted subroutine name, in single or double
            // quotes, so subroutine calls are renamed through the content's method map.
            rebindedLayoutSource = Regex.Replace(rebindedLayoutSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodsNameMap).Evaluator);
            rebindedLayoutSource = RemoveUnneededSlots(rebindedLayoutSource, content);
            return rebindedLayoutSource;
        }

        // Only content that implements a grid has conditional slots removed. Any other source is
        // returned unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if(content.ImplementsGrid())
            {
               return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            else
            {
                return eventSource;
            }
        }

        // The row-selection slot is removed when the content has no row selection, and the actions
        // slot when it has no grid actions. Both checks are independent, so either, both or
        // neither slot may go.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string rebindedSource = eventSource;
            if(!content.HasRowSelection())
            {
                rebindedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", rebindedSource);
            }
            if(!content.HasActions())
            {
                rebindedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", rebindedSource);
            }

            return rebindedSource;
        }

        // The auxiliary map is thrown away here, but the five-argument overload also merges
        // auxiliary variables into variableNameMap, so callers of this overload still get them.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap,
                auxiliarVariablesMap);
        }

        // Explicit mappings come first: user region, grid, content children and auxiliary
        // variables. The auxiliary entries are merged with Add, so a key already mapped by a child
        // throws ArgumentException. Names found only in the stored form are filled in last and
        // only where no mapping exists yet, so the explicit mappings win.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content,
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
            Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            
            LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (KeyValuePair<string, string> auxVarPair in auxiliarVariablesMap)
            {
                variableNameMap.Add(auxVarPair.Key, auxVarPair.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Maps the grid and the Selected variable only for content that implements a grid.
        // Otherwise UpdateMultirowSelectVariable cannot find its key.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                //Register the transformation map for the variable that says if the row is selected
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Every content node adds its own control and variable mappings, resolved against the same
        // UI elements node.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
            {
                contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Keys and values are prefixed with &, matching how variables appear in form attributes
        // and in source.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (var variable in GetAuxiliarVariables())
            {
                variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
            }
        }

        // Every non-empty controlName in the stored form that is still unmapped gets the generated
        // panel's name for it from the content.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode controlNameNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNameNode.Attributes["controlName"].Value))
                {
                    //We have the layout user defined name in the attribute
                    controlNameMap[controlNameNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNameNode.Attributes["controlName"].Value);
                }
            }
        }

        // For each html element in the stored form, unmapped ControlName values get
        // content-generated names. Unmapped id values get the parent's internal name plus an
        // underscore, so an id "Card" under a parent named "Orders" becomes "Orders_Card". The
        // inner queries start with //, so each pass reads the same whole-document set, and
        // repeated passes add nothing new because of the ContainsKey checks.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode controlNameNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNameNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[controlNameNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNameNode.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode controlNameNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNameNode.Attributes["id"].Value))
                    {
                        controlNameMap[controlNameNode.Attributes["id"].Value] = Parent.InternalName + "_" + controlNameNode.Attributes["id"].Value;
                    }
                }
            }
        }

        // Splits the class attribute of the first grid/table on spaces, trims the pieces and drops
        // empty ones. So "a  b" yields a and b. It returns an empty sequence when there is no grid
        // table or no class.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridRoot = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridRoot != null && gridRoot.Attributes != null && gridRoot.Attributes["class"] != null)
            {
                var classValue = gridRoot.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classValue))
                {
                    return classValue.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<string>();
        }

        // Maps the controlName of the first grid/table in the stored form to its generated name.
        // When that element or attribute is absent, layoutControlName stays null, and the
        // dictionary indexer throws ArgumentNullException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string layoutControlName = null;
            XmlNode gridNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridNode != null && gridNode.Attributes["controlName"] != null)
            {
                layoutControlName = gridNode.Attributes["controlName"].Value;
            }

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap,
                varAsControlNameMap);
            return controlNameMap[layoutControlName];
        }

        // Auxiliary variables are the object's non-standard variables that are not among the last
        // generated ones. The result is a lazy Where, so it reflects the variables part at the
        // time it is enumerated.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            IEnumerable<string> layoutGeneratedVariables = LastGeneratedVariables();

            return
                FormDesignerPart.KBObject.Parts.Get<VariablesPart>()
                    .Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Each call reparses the stored web form into a new document. The returned node can
        // therefore be edited freely without touching the part. The result is null when the form
        // has no user region.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return doc.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        #endregion

        // doc must be an XmlDocument whose root is Properties, and the name and value must be
        // strings, or the casts throw. An existing Property Value found by Name text is
        // overwritten. Otherwise a new Property is appended under the root.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlNode orderProp = ((XmlDocument)doc).SelectSingleNode(string.Format(@"//Name[text() = '{0}']/parent::Property/Value", propName));

            if (orderProp == null)
            {
                XmlNode prop = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
                ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(prop);

                XmlNode name = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
                name.InnerText = (string)propName;
                prop.AppendChild(name);

                XmlNode value = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
                value.InnerText = (string)propValue;
                prop.AppendChild(value);
            }
            else
            {
                orderProp.InnerText = (string)propValue;
            }
        }

        // Creates the attribute when it is missing and then sets its value, so calling it again
        // replaces the earlier value.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attrib = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attrib);
            }
            node.Attributes[name].Value = value;
        }
        
        // Returns the same constant for every instance, whatever the layout type or content.
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
