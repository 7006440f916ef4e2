/*
 * Turns a dynamic layout definition, stored as the web form of a designer object, into generated
 * web panel content. GetAbstractWebForm wraps the layout's user region in a main table, adds a
 * section for controls the layout does not place, and copies the HTML forms the region points to.
 * GetGridAbstractWebForm and GetDetailAbstractWebForm each parse a fresh copy of the stored form
 * and run a fixed chain of rewrites on it. That chain renames controls, variables and events to
 * the names the generated panel uses, drops slots the instance does not fill, and registers each
 * HTML form with a processor. GetMappedSource applies the same name maps to event source text with
 * regular expressions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // Declares this node as the root of a dynamic layout definition. The attributes list the
    // events, the protected subroutines, the controls and the hidden Selected variable, some of
    // whose names carry an {InternalName} placeholder. The class implements the generator
    // interfaces that produce the abstract web form, the variables and the method stubs.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "Title")]

    //Allowed methods
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'LoadGridState({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_Search({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'SaveGridState({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'RefreshGridActions({InternalName})'", true)]

    //Allowed Controls
    [ControlDef("UserRegion", ControlType_Enum.Panel,
        ControlVisibilityType_Enum.Visible, "UserRegion", true)]
    [ControlDef("Grid", ControlType_Enum.Panel,
        ControlVisibilityType_Enum.Visible, "Grid", true)]
    [ControlDef("MainTable", ControlType_Enum.Panel,
        ControlVisibilityType_Enum.Hidden, "MainTable_{InternalName}", false)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Panel,
        ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
    [ControlDef("GridTable", ControlType_Enum.Panel,
        ControlVisibilityType_Enum.Visible, "GridTable", true)]

    //Allowed Variables
    [VariableDef("Selected", VariableVisibilityType_Enum.Hidden, "Selected_{InternalName}", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        IWebFormGenerator,
        ISelectWebFormGenerator,
        IVariablesGenerator,
        IMethodsGenerator,
        INodeIsVisibleProperty
    {
        #region Properties

        // Shows the user's Title when one is set and falls back to the base caption when Title is
        // null or empty.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Title))
                    return base.InternalCaption;
                else
                    return Title;
            }
        }

        // Selects the web form generator. The property is hidden by IsVisibleProperty, and its
        // default comes from GetDefaultValue rather than only from the DefaultValue attribute.
        [Category("Web Form Generation")]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(WebFormGenerators_Enum.DesignSystem)]
        [NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }
        #endregion

        #region Override
        // Gives the base class the first chance to resolve any default. Only WebFormGenerator is
        // resolved here; every other unresolved name throws, so a new property with a computed
        // default needs its own branch.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            // The default follows the model's web form setting. A responsive model gets
            // DesignSystem and any other model gets Bootstrap.
            if (propertyName == "WebFormGenerator")
            {
                var isResponsive = WebFormDefaultsProperty.IsResponsive((IPropertyBag)FormDesignerPart.Model);
                value = isResponsive ? WebFormGenerators_Enum.DesignSystem : WebFormGenerators_Enum.Bootstrap;
                return true;
            }

            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region INodeIsVisibleProperty
        // Hides only WebFormGenerator; every other property reports visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
                return false;

            return true;
        }
        #endregion

        #region Validation
        // The && short-circuits, so the location check runs only after the components check has
        // passed.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return this.ValidateComponentsPresence(output)
                && this.ValidateObjectLocation(output);
        }

        // Checks whether the object lies somewhere below the DesignerLayouts folder by walking up
        // its Parent chain and comparing keys. When the knowledge base has no such folder, the
        // check is skipped.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject kbObject = this.FormDesignerPart.KBObject;
            Folder designerLayouts = (Folder)Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (designerLayouts == null)
                return true;

            // Walk up the folder hierarchy looking for the layouts folder
            while (kbObject != null && kbObject.Key != designerLayouts.Key)
                kbObject = kbObject.Parent;

            // Reaching null means the walk passed the top of the hierarchy without meeting the
            // folder. An error is added to output, but the method returns true in every path, so
            // the outcome shows only in the messages.
            if (kbObject == null)
            {
                output.Add(new OutputError(
                    String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
            }
            return true;
        }

        // A layout with no UI elements node, or with one that has no children, gets a warning and
        // fails validation.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            // Verify if we have any component in the layout
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElements == null || uiElements.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #endregion

        #region IAbstractWebFormGenerator
        // Builds a complete GxMultiForm document as a string. The detail holds one main table with
        // two rows: the layout content first, then the unused items section.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder abstractWebFormBuilder = new StringBuilder();
            // The user region node found by AppendDynamicLayoutContent. The unused section and the
            // form copying below both read it, and it stays null when the stored form has no user
            // region.
            XmlNode gridContainer = null;

            abstractWebFormBuilder.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            abstractWebFormBuilder.Append(WebLayoutHelper.BeginLayout());
            abstractWebFormBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));

            abstractWebFormBuilder.Append(WebLayoutHelper.BeginTableRow());
            abstractWebFormBuilder.Append(WebLayoutHelper.BeginTableCell());
            // Must run before the unused section and the form copying, because it produces the
            // gridContainer both of them read.
            AppendDynamicLayoutContent(abstractWebFormBuilder, webFormPart, out gridContainer);
            abstractWebFormBuilder.Append(WebLayoutHelper.EndTableCell());
            abstractWebFormBuilder.Append(WebLayoutHelper.EndTableRow());

            abstractWebFormBuilder.Append(WebLayoutHelper.BeginTableRow());
            abstractWebFormBuilder.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(abstractWebFormBuilder, webFormPart, gridContainer);
            abstractWebFormBuilder.Append(WebLayoutHelper.EndTableCell());
            abstractWebFormBuilder.Append(WebLayoutHelper.EndTableRow());

            abstractWebFormBuilder.Append(WebLayoutHelper.EndTable());
            abstractWebFormBuilder.Append(WebLayoutHelper.EndLayout());

            // The detail form is closed before the referenced HTML forms are appended, so those
            // forms sit as siblings of Form 1 inside GxMultiForm.
            abstractWebFormBuilder.Append("</detail></Form>");
            AppendLayoutsUsedInUserRegion(abstractWebFormBuilder, gridContainer);
            abstractWebFormBuilder.Append("</GxMultiForm>");

            return abstractWebFormBuilder.ToString();
        }

        // Copies, verbatim, each Form element whose id matches the formId of an html element
        // inside the user region. A null region adds nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
            }
        }

        // Builds the table of controls the layout does not place. For multi-row layouts this
        // includes the Selected variable, and each UI element that implements
        // IDynamicLayoutDefinitionNode adds its own leftovers.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // The HTML forms are fetched once here and shared with the check below and with every
            // child node, so each of them can also search inside HTML forms.
            List<XmlNode> forms = GetHtmlForms(contentContainer);

            // The selection variable is kept in the unused section when the layout does not place it
            if (this.LayoutType == DynamicLayoutTypeEnum.MultiRow
                && (contentContainer == null
                    || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
                        && !forms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                // Emits the Selected variable with labelPosition set to None, so only the control
                // itself appears in the unused section.
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, dic));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // The UI elements child is dereferenced directly here, so this path needs that node to
            // exist. Children that do not implement the interface are skipped.
            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(n => n is IDynamicLayoutDefinitionNode))
                ((IDynamicLayoutDefinitionNode)node).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, forms);

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html element under the container to the Form element whose id equals its
        // formId. The result is empty when the container is null.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> forms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
                    forms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            }
            return forms;
        }

        // Finds abstract form data nodes bound to the Selected variable. The name is prefixed with
        // "&", the way variables appear in the attribute value.
        public string SelectedVariableXpathSearchExpression
        {
            get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        // The HTML form counterpart of the expression above, matching gxAttribute elements by
        // their AttID.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        // Locates the user region table by its control name. It is used both here and by
        // GetDynamicLayoutWebFormRoot to find the root of the layout.
        public string UserRegionXpathSearchExpression
        {
            get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; }
        }

        public string GridXpathSearchExpression
        {
            get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
        }

        // Parses the editable web form content and hands the user region node back through the out
        // parameter. That node stays null when the region is missing.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

            // With no user region, a default one is written. For multi-row layouts it contains a
            // grid with an empty GridTable row, so the rule checked in the else branch also holds
            // for the default.
            if (node == null)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                if (this.LayoutType == DynamicLayoutTypeEnum.MultiRow)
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
                // A stored region for a multi-row layout must contain the named grid. Without it
                // this throws instead of writing a form that later grid transformations could not
                // use.
                if (this.LayoutType == DynamicLayoutTypeEnum.MultiRow && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));

                // An existing region is copied unchanged, including its html references. The Form
                // elements they point to are added afterwards by AppendLayoutsUsedInUserRegion.
                sb.Append(node.OuterXml);
            }
        }

        // Only the abstract form is produced by this node; the concrete web form comes back empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }
        #endregion

        #region IVariablesGenerator
        // Declares one Boolean variable with id Selected, and only for multi-row layouts. Other
        // layout types yield nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.MultiRow)
            {
                Variable selectedVar = new Variable(varPart);
                selectedVar.Type = eDBType.BOOLEAN;
                yield return new FormVariable(selectedVar, "Selected");
            }
        }
        #endregion

        #region IMethodsGenerator
        // Supplies default bodies by method id. Grid subroutines get a stub only in multi-row
        // layouts and null otherwise. Refresh and Start always get a comment, Load gets one only
        // in multi-row layouts, and unknown ids go to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodName = method.InternalId;
            switch (methodName)
            {
                case "SaveGridSettings":
                case "HideMultipleActions":
                case "DisplaySingleActions":
                case "UserPagingLast":
                case "SaveGridState":
                case "MultirowItemSelectedSubroutine":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "SubGridSearch":
                case "HideSingleActions":
                case "LoadGridState":
                case "UserPagingFirst":
                case "DisplayPersistentActions":
                case "DisplayMultipleActions":
                case "UMultirowItemSelected":
                case "UpdatePagingControls":
                case "RefreshGridPanelActions":
                    if (this.LayoutType == DynamicLayoutTypeEnum.MultiRow)
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    return null;
                case "Refresh":
                case "Start":
                    // The method type, for example Event, fills the placeholder in the comment
                    // text.
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.MultiRow)
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    return null;
                default:
                    break;
            }
            return base.GetMethod(method);
        }
        #endregion

        #region IEventHandlerProvider

        // Parses the object's Events part source and asks the base class to match it to generated
        // events. It returns the source of the first event whose InternalId equals eventId, or
        // null when none matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            string eventsPartContent = this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source;
            var parsedCode = CodeFragment.GetParsedEventLines(eventsPartContent);

            var methodsCode = base.GetEventsPartGeneratedEvents(parsedCode);
            MethodDefAttribute event_ = methodsCode.Keys.FirstOrDefault(def => def.InternalId == eventId);
            return event_ != null ? methodsCode[event_].Source : null;
        }

        // No method gets extra parameters from this node.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Verifies if the code defined by developer for event with specified <c>Id</c> should be set as user parameters
        /// for the event' generated subroutine.
        /// </summary>
        /// <param name="methodDef">Metadata for the event/subroutine</param>
        /// <returns>
        ///   <c>true</c> if user parameters should be kept; otherwise, <c>false</c>.
        /// </returns>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion

        #region IContentCustomizable
        // Collects the InternalName of each direct child of the UI elements node, in child order,
        // as the fields that can be customized.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> idNames = new List<string>();
            foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                idNames.Add(node.InternalName);
            }
            return idNames;
        }
        #endregion

        #region Methods
        // Returns the first event child whose MethodName equals the argument, or null. The events
        // node itself is dereferenced without a null check, unlike in
        // GetLayoutDefinitionEventNodes.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when there is no events node. Otherwise it keeps only the
        // LayoutDefinitionEventNode children. The sequence is lazy and reads the children when it
        // is enumerated.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
                return Enumerable.Empty<LayoutDefinitionEventNode>();

            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        // Works on a freshly parsed copy of the stored layout, so the transformations never change
        // the object's own web form. Only the user region's XML is returned, while the HTML forms
        // reach the caller through the processor.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot();
            this.ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        // The order of the steps matters. The grid is found by its layout name before the renaming
        // pass, slots are removed before the names they are found by change, and the HTML forms
        // are registered only after all edits so the registered content is final.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // The HTML form map is keyed by the original formId values. UpdateHtmlForms later uses
            // these keys to find the html elements before it overwrites their ids.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            // Fills all four maps from the layout and the instance. The grid lookup on the next
            // line needs the Grid key, which exists only when the content implements a grid;
            // otherwise the indexer throws.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // Each size column count, the paging mode and the data selector come from the content.
            // Unique is passed only when the content asks for it to be set on the grid control,
            // and is null otherwise.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            
            // Runs before AddNamespaceToControlNamesAndEvents, while the controls still carry the
            // layout names the removal search expressions are built from.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            
            // The last structural step. It captures each HTML form's InnerXml and rewrites its
            // formId, so edits to the HTML forms after this point would not reach the processor.
            UpdateHtmlForms(node, htmlFormNodes, processor);

            // Invisibles
            this.AddInvisibleAttributes(node, content);
        }

        // Finds attribute groups and actions defined in the layout whose InternalName matches no
        // LayoutSlotName of the instance's content nodes. Every matching node is removed from the
        // abstract form and from each HTML form.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            // When the instance of the layout is missing a given attribute or action the whole cell in the
            // screen where it was going to be included must be removed.
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            // A layout attributes node counts as missing only when all content nodes have a
            // different slot name. With no content nodes at all, every attributes node is removed.
            var layoutElementsOfInstance = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts =>
                content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
            foreach (LayoutDefinitionAttributesNode atts in layoutElementsOfInstance)
            {
                foreach (XmlNode nodeAtts in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                    nodesToRemove.Add(nodeAtts);
                foreach (XmlNode htmlAtt in htmlFormNodes.Values)
                {
                    foreach (XmlNode attsHTML in htmlAtt.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                        nodesToRemove.Add(attsHTML);
                }
            }

            var layoutElementsOfInstanceActions = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts =>
                content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
            foreach (LayoutDefinitionActionNode atts in layoutElementsOfInstanceActions)
            {
                foreach (XmlNode nodeAtts in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                    nodesToRemove.Add(nodeAtts);
                foreach (XmlNode htmlAtt in htmlFormNodes.Values)
                {
                    foreach (XmlNode attsHTML in htmlAtt.SelectNodes(atts.GetHTMLFormSearchExpression()))
                        nodesToRemove.Add(attsHTML);
                }
            }

            // The nodes are collected first and removed afterwards, so no XPath result is changed
            // while it is being walked.
            foreach (XmlNode nodeToRemove in nodesToRemove)
                nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
        }

        // When the instance has hidden attributes or variables, it appends one extra row to the
        // first grid item table. That row holds a Section_Invisible section with one item for each
        // name. Without a grid table, nothing is added.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // The variable slots are read from the stored layout, not from the node being
            // transformed. The content then decides which attributes and variables stay hidden
            // given those slots.
            IEnumerable<string> variableSlots = this.GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                XmlNode tableContainerNode = node.SelectSingleNode(".//grid/table");

                if (tableContainerNode != null)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

                    foreach (string att in invisibleAttributes)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Attribute(att));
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

                    // The row is built as text and parsed into its own document. It must be a
                    // single well-formed element, and ImportNode brings it into the target
                    // document before it is appended.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(sb.ToString());

                    tableContainerNode.AppendChild(tableContainerNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
                }
            }
        }

        // Lazily yields the InternalName of each variable node the stored layout actually places,
        // either in the user region or in any of its HTML forms. It parses the web form again on
        // each enumeration.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode wf = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(wf);

            foreach (LayoutDefinitionVariableNode lv in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (wf.SelectSingleNode(lv.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(lv.VariableHTMLXpathSearchExpression) != null))
                    yield return lv.InternalName;
            }
        }

        // Every content node transforms the abstract form first. Then every HTML form is passed to
        // every content node, so each pair is visited once.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode definition = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode n in contentNodes)
                n.ApplyTransformation(node, definition);

            foreach (XmlNode htmlNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode n in contentNodes)
                    n.ApplyTransformationToHtmlForm(htmlNode, definition);
            }
        }

        // Adjusts the grid for one instance. It renames the grid and sets its collection, rebuilds
        // the pattern custom properties (columns, order, conditions, paging, unique), sets the
        // rows and the data selector, and then resolves the Selected variable.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

            // Reaching this point without a grid is an error, because every step below edits the
            // grid node.
            if (gridNode == null)
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));

            // As the pattern is not using the generated name there is no need to add any namespace to controlName of the grid
            gridNode.Attributes["controlName"].Value = gridControlName;

            // Set SDT collection
            if (gridSDTCollection != null)
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

            // Holds the custom properties. They start from the grid's existing
            // PATTERN_ELEMENT_CUSTOM_PROPERTIES when present, or from an empty Properties element
            // otherwise.
            XmlDocument document = new XmlDocument();
            
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string patternProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> pair in variableNameMap)
                {
                    // Each variable mapping is applied twice: once with the raw "&" key and once
                    // with "&" written as "&amp;", because the custom properties are XML text
                    // where "&" can appear escaped. Without the second pass, escaped references
                    // such as "&amp;Selected_X" would keep the layout name.
                    patternProperties = patternProperties.Replace(pair.Key, pair.Value);
                    patternProperties = patternProperties.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
                }
                XmlDocument patternPropertiesDocument = new XmlDocument();
                // The text must still be well-formed XML after the replacements, or LoadXml
                // throws.
                patternPropertiesDocument.LoadXml(patternProperties);

                // The four column counts are written as plain integers. For example, 1, 2, 3 and 4
                // give multi_columns_xs=1 up to multi_columns_lg=4, each added if missing and
                // overwritten if present.
                SetCustomProperty(patternPropertiesDocument, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(patternPropertiesDocument, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(patternPropertiesDocument, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(patternPropertiesDocument, "multi_columns_lg", columnsLarge.ToString());

                document.InnerXml = patternPropertiesDocument.OuterXml;
            }
            else
            {
                document.InnerXml = "<Properties></Properties>";
            }

            // An empty or null order leaves any existing ControlOrder untouched. ControlWhere, in
            // contrast, is written on every call.
            if (!string.IsNullOrEmpty(orders))
                SetProperty(document, "ControlOrder", orders);

            SetProperty(document, "ControlWhere", conditions);

            // Infinite scrolling stores InfiniteScrolling=1 and also ScrollBar, which is 1 only
            // when scrollBar is "Form". Any other paging mode stores InfiniteScrolling=0 and
            // leaves ScrollBar unchanged.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(document, "InfiniteScrolling", 1.ToString());

                if (scrollBar == "Form")
                    SetProperty(document, "ScrollBar", 1.ToString());
                else
                    SetProperty(document, "ScrollBar", 0.ToString());
            }
            else
            {
                SetProperty(document, "InfiniteScrolling", 0.ToString());
            }

            // The unique property is written only when a unique value with data was supplied, and
            // null unique values are tolerated by the ?. operator.
            if (unique?.Data != null)
            {
                SetProperty(document, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UNIQUE_GRID_PROPERTY, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UniqueCustomPropertyValue(unique));
            }

            // The rebuilt document is serialized back into the grid attribute, replacing the
            // previous text or creating the attribute.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", document.OuterXml);

            // Set rows
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            // Set data selector if needed
            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                // The parameters are joined with commas, so { "A", "B" } becomes "A,B". This line
                // is reached only when a data selector is given.
                SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds a Property whose Name text equals propName and sets its Value. When none exists,
        // it adds a new Name/Value Property under the first Properties element. The name is placed
        // inside quotes in the XPath.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propertyNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (propertyNode == null)
            {
                XmlNode node = customPropDoc.CreateElement("Property");
                XmlNode currentPropName = customPropDoc.CreateElement("Name");
                currentPropName.InnerText = propName;
                XmlNode propValue = customPropDoc.CreateElement("Value");
                propValue.InnerText = value;
                node.AppendChild(currentPropName);
                node.AppendChild(propValue);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(node);
            }
            else
            {
                propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
            }
        }

        // Either rebinds the Selected variable to the generated panel's name or removes it
        // everywhere. The choice depends on whether the pattern wants row selection.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            // If the pattern supports selection, replace the internal marker with a suitable generated name
            if (shouldIncludeRowSelection)
            {
                // The key is "&" plus the layout's Selected name, added by
                // AddControlTransformationsForGrids. Without a grid mapping this lookup throws.
                string generatedPanelVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool varFoundInGrid = false, varFoundInHtmlForm = false;
                foreach (XmlNode selectedVarNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedVarNode.Attributes["attribute"].Value = generatedPanelVariableName;
                    varFoundInGrid = true;
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVarNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVarNode.Attributes["AttID"].Value = generatedPanelVariableName;
                        varFoundInHtmlForm = true;
                    }
                }
                // Selection was requested, but the layout places Selected neither in the grid nor
                // in any HTML form, so nothing could be bound.
                if (!varFoundInGrid && !varFoundInHtmlForm)
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
            }
            else
            {
                // Remove the selection variable if present
                foreach (XmlNode selectedVarNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                    selectedVarNode.ParentNode.RemoveChild(selectedVarNode);

                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVarNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                        selectedVarNode.ParentNode.RemoveChild(selectedVarNode);
                }
            }
        }

        // Same flow as the grid variant but without the grid step. The web form node also serves
        // as the processor that receives the HTML forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot();
            this.ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // Runs the shared rewrites in the same order as the grid path: auxiliary variables,
        // instance transformations, renaming and then HTML form registration.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            this.GetChildByType<LayoutDefinitionUIElementsNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            // The HTML form map is taken after the maps are built but before any rewrite, so its
            // keys are still the original form ids.
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Rewrites exact matches only. With a map entry "&Aux" → "&Gen", a data node with
        // attribute="&Aux" and a gxAttribute with AttID="&Aux" both become "&Gen".
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
            {
                foreach (XmlNode selectedVarNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", pair.Key)))
                    selectedVarNode.Attributes["attribute"].Value = pair.Value;
            }
            foreach (XmlNode n in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
                {
                    foreach (XmlNode selectedVarNode in n.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key)))
                        selectedVarNode.Attributes["AttID"].Value = pair.Value;
                }
            }
        }

        // Applies the name maps by exact attribute value. controlName and onClickEvent are
        // rewritten in the abstract form, and eventGX, Event, ControlName and id in the HTML
        // forms. Events use layoutEventsMap and the rest use controlNameMap.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> pair in controlNameMap)
            {
                foreach (XmlNode controlNameNode in node.SelectNodes($"//*[@controlName=\"{pair.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(controlNameNode, "controlName", pair.Value);
                }
            }

            foreach (KeyValuePair<string, string> pair in layoutEventsMap)
            {
                foreach (XmlNode eventNode in node.SelectNodes($"//*[@onClickEvent=\"{pair.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(eventNode, "onClickEvent", pair.Value);
                }
            }

            foreach (XmlNode htmlNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> pair in layoutEventsMap)
                {
                    foreach (XmlNode eventNode in htmlNode.SelectNodes($"//*[@eventGX=\"{pair.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "eventGX", pair.Value);
                    }
                    foreach (XmlNode eventNode in htmlNode.SelectNodes($"//*[@Event=\"{pair.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(eventNode, "Event", pair.Value);
                    }
                }
                
                foreach (KeyValuePair<string, string> pair in controlNameMap)
                {
                    foreach (XmlNode controlNameNode in htmlNode.SelectNodes($"//*[@ControlName=\"{pair.Key}\"]"))
                    {
                         WebLayoutHelper.SetProperty(controlNameNode, "ControlName", pair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> pair in controlNameMap)
                {
                    foreach (XmlNode controlNameNode in htmlNode.SelectNodes($"//*[@id=\"{pair.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(controlNameNode, "id", pair.Value);
                    }
                }
            }
        }

        // Sends each HTML form's inner XML to the processor and writes the section id it returns
        // into the matching html element's formId. That element must still carry the original id
        // used as the key.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
            {
                XmlNode form = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");
                var htmlFormSectionId = processor.AddHTMLFormSection(pair.Value.InnerXml);
                form.Attributes["formId"].Value = htmlFormSectionId.ToString();
            }
        }

        // Maps each html element's formId to the Form element with that id in the owning document.
        // Two html elements with the same formId make Add throw.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            return htmlFormNodes;
        }

        // Rewrites layout event source for one instance in four passes. The passes cover control
        // names, properties used on variables, plain variables, and the subroutine names after Do.
        // Conditional slots are then removed.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            var mapMethodNames = content.GetMethodNameTransformationMap(this);

            // Matches a word between two non-word characters, such as MainTable in " MainTable.",
            // and hands it to the control map evaluator.
            string eventSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
            // Matches a variable followed by a known web control property, such as
            // "&Name.Visible", ignoring case. The evaluator uses the variable-as-control map and
            // group 1 holds "&Name".
            eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            // Any remaining "&Name" reference goes through the variable map, which after
            // GetControlsAndVariablesTransformationMap also holds the auxiliary variables.
            eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            // Matches Do followed by whitespace and a quoted name, such as Do 'LoadGridState(X)',
            // and passes it to the method name map from the content.
            eventSource = Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(mapMethodNames).Evaluator);

            eventSource = RemoveUnneededSlots(eventSource, content);
            return eventSource;
        }

        // Only content with a grid has conditional slots to drop; other content is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // Removes the GridHasRowSelection slot when the content has no row selection, and the
        // GridHasGridAssociatedActions slot when it has no actions.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string transformedSource = eventSource;
            if (!content.HasRowSelection())
                transformedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", transformedSource);

            if (!content.HasActions())
                transformedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", transformedSource);

            return transformedSource;
        }

        // Overload for callers that do not need the auxiliary map. The auxiliary mappings still
        // end up in variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Explicit mappings are added first: user region, grid, content children, auxiliary
        // variables. After that, every remaining control name in the abstract and HTML forms gets
        // a default generated name, so explicit entries always win.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode definition = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            
            // Map user region
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            // Merged with Add, so an auxiliary name already mapped by a content child throws
            // instead of being overwritten.
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
                variableNameMap.Add(pair.Key, pair.Value);
                
            // The default names are read from a fresh parse of the stored layout, so they reflect
            // the definition and not any copy being transformed.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // For grid content, maps the Grid control to the generated grid name and "&Selected…" to
        // "&" plus the generated multirow selection variable.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Each content node adds its own controls, variables and variable-as-control entries,
        // using the UI elements definition to find its slot.
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode definition = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode n in content.GetContentNodes())
                n.AddControlsToTransformationMap(definition, controlNameMap, variableNameMap, varAsControlNameMap);
        }

        // Maps "&Name" of each auxiliary variable to "&" plus the generated panel name for that
        // id. The indexer lets a later duplicate overwrite an earlier one.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable auxiliarVariable in this.GetAuxiliarVariables())
                variableNameMap["&" + auxiliarVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name);
        }
        
        // Covers every element with a non-empty controlName that is not mapped yet. For example,
        // "Btn" maps to the content's generated name for "Btn".
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {            
            foreach (XmlNode controlNode in dynLayoutForm.SelectNodes($"//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                    controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
            }
        }

        // HTML form controls use ControlName and id. An unmapped ControlName gets the content's
        // generated name, and an unmapped id gets the parent node's InternalName, an underscore
        // and the id. For example, id "x1" under parent "P" becomes "P_x1".
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlFormNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach(XmlNode controlNode in dynLayoutForm.SelectNodes($"//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
                        controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
                }

                foreach (XmlNode controlNode in dynLayoutForm.SelectNodes($"//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
                        controlNameMap[controlNode.Attributes["id"].Value] = $"{base.Parent.InternalName}_{controlNode.Attributes["id"].Value}";
                }
            }
        }

        // Splits the class attribute of the first grid item table on spaces and drops empty parts,
        // so "a  b " gives "a" and "b". Without that table or attribute, the result is empty.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode itemTableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (itemTableNode != null && itemTableNode.Attributes != null && itemTableNode.Attributes["class"] != null)
            {
                var classProperty = itemTableNode.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classProperty))
                    return classProperty.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
            }
            return Enumerable.Empty<string>();
        }

        // Takes the controlName of the first grid item table and returns its mapped generated
        // name. The item table must carry a controlName that appears in the map.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string itemRootClass = null;
            if (GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table") is XmlNode node && node.Attributes["controlName"] is XmlNode nameAttr)
                itemRootClass = nameAttr.Value;

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>(), variableNameMap = new Dictionary<string, string>(), varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[itemRootClass];
        }

        // Auxiliary variables are the object's non-standard variables whose names are not among
        // those this layout last generated.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            List<string> layoutGeneratedVariables = this.LastGeneratedVariables();
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Parses the stored editable web form into a new document on each call and returns its
        // user region table, or null. Callers may change the result freely without touching the
        // stored form.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return document.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Same job as SetCustomProperty but with a different search. A new Property is appended
        // under the root Properties element, so the document's root must be Properties.
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            XmlNode valueNode = doc.SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (valueNode == null)
            {
                XmlNode property = doc.CreateNode(XmlNodeType.Element, "Property", null);
                doc.SelectSingleNode("/Properties").AppendChild(property);

                XmlNode prop = doc.CreateNode(XmlNodeType.Element, "Name", null);
                prop.InnerText = propName;
                property.AppendChild(prop);

                prop = doc.CreateNode(XmlNodeType.Element, "Value", null);
                prop.InnerText = propValue;
                property.AppendChild(prop);
                return;
            }

            valueNode.InnerText = propValue;
        }

        // Creates the attribute when it is missing and then sets its value, so the call works
        // whether or not the attribute exists.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attr);
            }

            node.Attributes[name].Value = value;
        }
        #endregion

        #region IHelpContextProvider
        public override int GetHelpPageId() { return 20787; }
        #endregion
    }
}
