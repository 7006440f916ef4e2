/*
 * Turns a dynamic layout definition into generator input: at design time it builds an abstract
 * multi-form XML holding the layout's user region and a section for unused controls. The user
 * region is copied from the object's web form, or built as an empty placeholder when the web form
 * has none. At generation time it reloads that user region and rewrites it for one concrete
 * instance. It builds rename maps for controls, variables and auxiliary variables, then applies
 * grid settings or detail steps, per-element transformations, renames and HTML form registration
 * in a fixed order to one XML tree. Event source text is mapped through regular expressions with
 * the same maps, and conditional slots are stripped for grids lacking row selection or actions.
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
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Types;
using Artech.Common.Localizations;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using GenexusCommon = Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    [NodeDefinitionAttribute("LayoutDefinitionRoot", false, "WebDynamicLayout", InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("DisplayMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplayMultipleActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
    [ControlDef("MainTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "Grid", true)]
    [ControlDef("UserRegion", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "UserRegion", true)]
    [ControlDef("GridTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "GridTable", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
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
		// Uses Title when it has text; a null or empty Title falls back to the base caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}

				return Title;
			}
		}

        // Stored in the node's property bag; the default handed out through INodeGetDefaultValue
        // is computed in GetDefaultValue, and IsVisibleProperty reports this property as hidden.
        [NodePropertyDefinition(), BaseDesignerNodeVisibleResolverAttribute(""), DefaultValue(WebFormGenerators_Enum.NewWeb), Category("Web Form Generation")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return this.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { this.SetPropertyValue("WebFormGenerator", value); }
		}

		#endregion

		#region INodeGetDefaultValue Members
		// Asks the base node first, so any property it resolves never reaches the checks below.
		// WebFormGenerator takes its default from the model's web form defaults: a responsive
		// model yields NewWeb, any other yields Standard. Any other property name that the base
		// does not resolve throws, so a new property needing a computed default must get its own
		// branch here.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}

			if (propertyName == "WebFormGenerator")
			{
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
				value = isResponsive?WebFormGenerators_Enum.NewWeb : WebFormGenerators_Enum.Standard;
				return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion

        #region INodeIsVisibleProperty
        // Hides only WebFormGenerator; every other property name, known or not, is reported
        // visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
                return false;

            return true;
        }
        #endregion

        #region Validations

        // Validation of this node consists solely of checking that the layout has components.
        protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateComponentsPresence(output);
		}

		// Fails with one error positioned on this node when the UI elements child is absent or has
		// no children; a single child of any kind is enough to pass.
		bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (uiElementsNode == null || uiElementsNode.Children.Count <= 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		#endregion

		#region IWebFormGenerator Members

		// Builds the layout's abstract form as a GxMultiForm whose root form has id 1. That form
		// holds a main table with one row for the user region and one for the unused items
		// section, and copies of the HTML forms the user region references follow it. The out node
		// from AppendDynamicLayoutContent is null when the web form has no user region. Both later
		// steps read it, so the rows must be appended in this order.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb;
            XmlNode dynamicLayoutNode;

            sb = new StringBuilder();
            // The literal header opens the root form that rootId points to; its detail and Form
            // elements are closed before the HTML forms are appended, so those become sibling Form
            // elements inside GxMultiForm.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
			AppendDynamicLayoutContent(sb, webFormPart, out dynamicLayoutNode);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, dynamicLayoutNode);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");

            // Runs after the root form is closed; with a null node it adds nothing.
            AppendLayoutsUsedInUserRegion(sb, dynamicLayoutNode);

			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

        // For each html element under the user region, copies the whole Form element whose id
        // equals that element's formId from the same source document, so the references stay
        // resolvable inside the generated multi-form.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
                return;

            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode(string.Concat("//Form[@id=", htmlNode.Attributes["formId"].Value, "]")).OuterXml);
            }
        }

        /// <summary>
        /// Appends to the abstract/layout form <paramref name="sb"/> the layout with the unused controls.
        /// </summary>
        /// <param name="sb">Abstract/layout form to be appended with the unused controls layout.</param>
        /// <param name="webFormPart">The web form part being generated.</param>
        /// <param name="contentContainer">The dynamic layout node, if any.</param>
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            // The unused items section is a table with a single row; each cell appended below
            // becomes one column of that row.
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // Empty when there is no user region, which keeps the Any check and the child calls
            // below valid.
            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            // The Selected variable is added here only for Standard layouts, and only when the
            // designer did not place it. That is the case when there is no user region at all, or
            // when the region has no data element for it and no referenced HTML form has a
            // gxAttribute for it. The variable is then present without duplicating one the
            // designer placed.
            if (this.LayoutType == DynamicLayoutTypeEnum.Standard &&
                (contentContainer == null ||
                 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                  !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                var layoutAttributes = new Dictionary<string, object>();
                // Requests no label for this variable.
                layoutAttributes["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, layoutAttributes));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Only children implementing IDynamicLayoutDefinitionNode contribute; each appends its
            // own unused controls and receives the user region node and its HTML forms.
            foreach (IDynamicLayoutDefinitionNode dynamicLayoutContentNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
                dynamicLayoutContentNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the Form elements referenced by html elements under the container, one per html
        // element in document order, so a form referenced twice appears twice; a null container
        // gives an empty list. The id is quoted in the XPath, so it is compared as a string.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            var result = new List<XmlNode>();
            if (contentContainer != null)
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
                    result.Add(contentContainer.OwnerDocument.SelectSingleNode(string.Concat("//Form[@id=\"", htmlNode.Attributes["formId"].Value, "\"]")));

            return result;
        }

        // Matches abstract-form data elements bound to the Selected variable; variables are
        // referenced with a leading ampersand, so for a variable name N the attribute must equal
        // &N exactly.
        public string SelectedVariableXpathSearchExpression { get { return (".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]"); } }
        // Same match for HTML forms, where a bound variable appears as a gxAttribute whose AttID
        // is the ampersand-prefixed name.
        public string SelectedVariableHTMLXpathSearchExpression { get { return (".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]"); } }

        // The user region may be either a table or a section carrying the UserRegion control name;
        // the union matches both kinds, and SelectSingleNode callers take the first in document
        // order.
        public string UserRegionXpathSearchExpression { get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"] | .//section[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; } }
		// Only grids carrying this node's Grid control name count; other grids in the region are
		// not considered by the Standard checks or by the grid configuration.
		public string GridXpathSearchExpression { get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; } }
        // Reads the user region from the object's current web form. When it is present, a Standard
        // layout must contain the Grid control inside it or generation stops with an exception,
        // and the region's XML is copied unchanged. When it is absent, an empty UserRegion table
        // is built instead, holding an empty grid with an empty GridTable for Standard layouts,
        // and the out node stays null.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);
			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.Standard && node.SelectNodes(GridXpathSearchExpression).Count == 0)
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

				if (this.LayoutType == DynamicLayoutTypeEnum.Standard)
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
        #endregion

        #region IAbstractWebFormGenerator Members

        // Returns an empty string; this node's form content is produced through
        // GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}
		#endregion

		#region IVariablesGenerator Members

        // Only Standard layouts declare a variable: a single Boolean with id Selected, matching
        // the VariableDef on the class. As an iterator, it reads the layout type when the sequence
        // is enumerated, not when the method is called.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType != DynamicLayoutTypeEnum.Standard)
                yield break;

            // We need a variable that holds if the row is selected.
            var variable = new Variable(varPart);
            variable.Type = eDBType.BOOLEAN;
            yield return new FormVariable(variable, "Selected");
        }
		#endregion

		#region IMethodsGenerator

		// Supplies the body text for the methods declared on the class. Grid-related subroutines
		// get a placeholder stub comment only for Standard layouts and null otherwise. Refresh and
		// Start get an explanatory comment for every layout type. Ids not listed here fall through
		// to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodName = method.InternalId;

            if (methodName == "DisplaySingleActions" ||
                methodName == "HideSingleActions" ||
                methodName == "HideMultipleActions" ||
                methodName == "DisplayMultipleActions" ||
                methodName == "DisplayPersistentActions" ||
                methodName == "RefreshGridPanelActions" ||
                methodName == "UpdatePagingControls" ||
                methodName == "SaveGridState" ||
                methodName == "'SaveGridSettings'" ||
                methodName == "MultirowItemSelectedSubroutine" ||
                methodName == "UMultirowItemSelected" ||
                methodName == "UserPagingNext" ||
                methodName == "UserPagingPrevious" ||
                methodName == "UserPagingLast" ||
                methodName == "UserPagingFirst" ||
                methodName == "SubGridSearch" ||
                methodName == "LoadGridState")
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Standard)
                    return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";

                return null;
            }

			if (methodName == "Refresh" || methodName == "Start")
			{
				// The method type, such as Event, is formatted into the text.
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			}

			// Load differs from Refresh and Start: layouts other than Standard get no body text
			// for it.
			if (methodName == "Load")
			{
                if (this.LayoutType == DynamicLayoutTypeEnum.Standard)
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

 				return null;
			}

			return base.GetMethod(method);
		}
		#endregion

		#region IParsedEventSource Members

		// Parses the current events part source into event lines and maps them to the generated
		// event definitions. It returns the source of the first definition whose InternalId equals
		// eventId, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			// Get the current events part
			var eventSources = GetEventsPartGeneratedEvents(
				CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));

            MethodDefAttribute standardEvent = eventSources.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (standardEvent != null)
			{
				return eventSources[standardEvent].Source;
			}

			return null;
		}

		#endregion

		#region IMethodParametersResolver Members

		// No parameter list is generated for any method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-written parameters are never preserved for any method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Lists the internal name of every direct child of the UI elements node, in child order,
		// with no filtering by type.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> result = new List<string>();
			foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				result.Add(node.InternalName);
			}
			return result;
		}

		#region More code gen only support for dynamic layouts

		// Returns the first event child whose MethodName equals methodName, or null if there is
		// none.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // A missing events node yields an empty sequence; otherwise the result is a lazy view over
        // the current children.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            return eventsNode?.Children.OfType<LayoutDefinitionEventNode>() ?? System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        #endregion
        #region layout based grid transformations
        // Produces the grid form for one instance: it reloads the user region from the stored web
        // form, transforms that copy in place and returns its XML. The referenced HTML forms are
        // handed to the processor and relinked under their new ids.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor,
            string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection,
            Dictionary<string, string> methodNameMap)
        {
            XmlNode dynamicLayoutWebFormRoot = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(dynamicLayoutWebFormRoot, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return dynamicLayoutWebFormRoot.OuterXml;
        }

        // The order of steps matters. HTML form nodes are collected first, keyed by their original
        // formId, because UpdateHtmlForms later rewrites those ids. The grid step must run before
        // AddNamespaceToControlNamesAndEvents because it finds the grid by its layout control
        // name. The invisible section is appended last into the already transformed grid table.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions,
            int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap,
            ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariableNameMap);
            // The grid's new name comes from the map entry keyed by the layout Grid control name.
            // AddControlTransformationsForGrids adds it for grid content, or the abstract-form
            // scan adds it from the grid's controlName; if neither did, the indexer throws
            // KeyNotFoundException. Unique is passed only when ShouldSetUniqueInGridControl is
            // true, else null.
            ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection,
                htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection,
                content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(),
                content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique(): null);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableNameMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }
        // Drops layout slots this instance does not fill: each attributes group or action element
        // whose internal name matches no content node's LayoutSlotName loses its markup in the
        // user region and in every HTML form. Matches are all collected first and removed
        // afterwards, so the XPath searches run over an unchanged tree. Example: with action slots
        // A and B and content filling only A, the markup of B is removed.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            var nodesToRemove = new List<XmlNode>();
            var imageAttributes = this.GetChildByType<LayoutDefinitionUIElementsNode>()
                                      .GetChildrenByType<LayoutDefinitionAttributesNode>()
                                      .Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));

            foreach (var atts in imageAttributes)
            {
                foreach (XmlNode xmlNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                    nodesToRemove.Add(xmlNode);

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode xmlNode in htmlFormNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                        nodesToRemove.Add(xmlNode);
                }
            }

            var actionsNodes = this.GetChildByType<LayoutDefinitionUIElementsNode>()
                                        .GetChildrenByType<LayoutDefinitionActionNode>()
                                        .Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));

            foreach (var atts in actionsNodes)
            {
                foreach (XmlNode xmlNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                    nodesToRemove.Add(xmlNode);

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode xmlNode in htmlFormNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
                        nodesToRemove.Add(xmlNode);
                }
            }

            foreach (var modelElement in nodesToRemove)
            {
                modelElement.ParentNode.RemoveChild(modelElement);
            }
        }

        // Adds a section listing the attributes and variables that the content reports as
        // invisible, given the variable slots present in the stored form. Nothing is added when
        // both lists are empty or when no grid table exists under the node. Otherwise one row,
        // holding one cell with the section, is appended to the grid table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
            IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

            if (invisibleAttributes.IsEmpty() && invisibleVariables.IsEmpty())
                return;

            // Only the first grid table in document order receives the section.
            XmlNode grid = node.SelectSingleNode(".//grid/table");
            if (grid == null)
                return;

            var sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (var attr in invisibleAttributes)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(attr));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            foreach (var sdtAttrName in invisibleVariables)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(sdtAttrName));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The fragment is parsed in its own document and then imported, because AppendChild
            // accepts only nodes owned by the target document.
            var doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            grid.AppendChild(grid.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // Yields the internal name of each variable element that the stored web form places,
        // either as a data element in the user region or as a gxAttribute in a referenced HTML
        // form. A variable found in both places is yielded once. The form is reparsed here, so
        // names are checked against the untransformed layout, not against the instance being
        // edited.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);

            foreach (LayoutDefinitionVariableNode var in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                XmlNode layoutVariable = webFormRoot.SelectSingleNode(var.VariableXpathSearchExpression);
                if (layoutVariable != null)
                    yield return var.InternalName;
                else
                {
                    if (htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(var.VariableHTMLXpathSearchExpression) != null))
                        yield return var.InternalName;
                }
            }
        }

        // Each content node first transforms the user region; then every HTML form is passed
        // through every content node in turn, so contentNodes is enumerated once for the region
        // and again for each form.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            var uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, uiElements);
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode contentNode in contentNodes)
                    contentNode.ApplyTransformationToHtmlForm(htmlFormNode, uiElements);
            }
        }

        // Configures the grid for the instance. The grid is located by the layout Grid control
        // name and renamed to gridControlName; a missing grid stops generation with an exception.
        // Its custom properties are rebuilt, order, conditions, paging, uniqueness, row count and
        // data selector are written, and finally the Selected variable is renamed or removed.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection,
            Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar,
            bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap,
            DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            XmlNode dynamicLayoutGridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (dynamicLayoutGridNode == null)
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            // The grid's controlName is replaced here, before the generic renaming pass runs.
            dynamicLayoutGridNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                // The collection property is set only when a collection name is given.
                WebLayoutHelper.SetProperty(dynamicLayoutGridNode, "collection", gridSDTCollection);
            }

            // Combine the custom properties from the layout and our internal ones

            XmlDocument gridProperties = new XmlDocument();
            if (dynamicLayoutGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string gridPropertiesString = dynamicLayoutGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Entries whose target is null are skipped. Each remaining variable name is
                // replaced as plain text in both its raw and its ampersand-escaped spelling. For a
                // map entry &A to &B, both &A and &amp;A are rewritten, so the reference changes
                // whichever spelling the stored properties use.
                foreach (var keyval in variableNameMap.Where(x => x.Value != null))
                {
                    gridPropertiesString = gridPropertiesString.Replace(keyval.Key, keyval.Value);
                    gridPropertiesString = gridPropertiesString.Replace(keyval.Key.Replace("&", "&amp;"), keyval.Value.Replace("&", "&amp;"));
                }

                XmlDocument clonedGridProperties = new XmlDocument();
                clonedGridProperties.LoadXml(gridPropertiesString);
                // Column counts per screen size are written only into existing custom properties;
                // a grid without them gets an empty Properties document below instead.
                SetCustomProperty(clonedGridProperties, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(clonedGridProperties, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(clonedGridProperties, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(clonedGridProperties, "multi_columns_lg", columnsLarge.ToString());

                gridProperties.InnerXml = clonedGridProperties.OuterXml;
            }
            else
            {
                // Starting from a Properties root lets SetProperty below append new entries under
                // /Properties.
                gridProperties.InnerXml = "<Properties></Properties>";
            }

            // The generator ignores the order & order descending tags on download layout, but still needs
            // these values. If the custom property is used it works just the same as before which makes
            // no sense
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(gridProperties, "ControlOrder", orders);
            }

            // ControlWhere is written even when conditions is empty, unlike ControlOrder.
            SetProperty(gridProperties, "ControlWhere", conditions);
            // Only the exact value InfiniteScrolling selects infinite scrolling, and then any
            // scroll bar value other than Form means Grid. Every other paging mode becomes one
            // page at a time, with no ScrollBar property written.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(gridProperties, "InfiniteScrolling", "Infinite scrolling");
                if (scrollBar == "Form")
                {
                    SetProperty(gridProperties, "ScrollBar", "Form");
                }
                else
                {
                    SetProperty(gridProperties, "ScrollBar", "Grid");
                }
            }
            else
            {
                SetProperty(gridProperties, "InfiniteScrolling", "One page at a time");
            }

            // Uniqueness is written only when a unique setting carrying data was passed.
            if (unique?.Data != null)
            {
                SetProperty(gridProperties, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
            }
            // The merged properties are stored back on the grid attribute, replacing the layout's
            // original text.
            SetXmlProperty(dynamicLayoutGridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", gridProperties.OuterXml);

            // The row count is always written, including zero.
            SetXmlProperty(dynamicLayoutGridNode, "rows", maxRows.ToString());
            // The data selector reference and its parameters, joined with commas, are written only
            // when a selector is given.
            if (dataSelector != null)
            {
                SetXmlProperty(dynamicLayoutGridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                SetXmlProperty(dynamicLayoutGridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }


           
            UpdateMultirowSelectVariable(dynamicLayoutGridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Sets one Name/Value pair in a custom properties document. If any Property has a Name
        // with exactly this text, its Value text is replaced; otherwise a new Property is appended
        // to the first Properties element. Example: on an empty Properties element with
        // multi_columns_xs and 2, it adds a Property whose Name is multi_columns_xs and whose
        // Value is 2.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            var nameVariableNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            XmlNode propertyNode;
            XmlNode nameNode;
            XmlNode valueNode;
            if (nameVariableNode == null)
            {
                //Does not exist so create it:
                propertyNode = customPropDoc.CreateElement("Property");
                nameNode = customPropDoc.CreateElement("Name");
                nameNode.InnerText = propName;
                valueNode = customPropDoc.CreateElement("Value");
                valueNode.InnerText = value;

                propertyNode.AppendChild(nameNode);
                propertyNode.AppendChild(valueNode);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
                return;
            }
            else
            {
               nameVariableNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
               return;
            }          
        }

        // With row selection, every data element and gxAttribute bound to the layout's Selected
        // variable is pointed at the instance's selection variable, and finding none anywhere
        // stops generation with an exception. Without row selection, all of them are removed from
        // the user region and from each HTML form.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The map value already carries its leading ampersand, so it is written as is.
                // AddControlTransformationsForGrids adds this key when the content implements a
                // grid; without it the indexer throws.
                string newName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];

                bool found = false;
                foreach (XmlNode variable in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    variable.Attributes["attribute"].Value = newName;
                    found = true;
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlVariable in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        htmlVariable.Attributes["AttID"].Value = newName;
                        found = true;
                    }
                }

                if (!found)
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
            }
            else
            {
                foreach (XmlNode xmlNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode xmlNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        xmlNode.ParentNode.RemoveChild(xmlNode);
                    }
                }
            }
        }


        #endregion layout based grid transformations

        #region layout based detail transformations

        // Detail counterpart of GetGridAbstractWebForm: reloads the user region, transforms it for
        // this content with the web form node acting as the HTML form processor, and returns the
        // XML.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode dynamicLayoutWebFormRoot = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, dynamicLayoutWebFormRoot, methodNameMap);
            return dynamicLayoutWebFormRoot.OuterXml;
        }

        // Runs the same shared steps as the grid path in the same order, but without grid
        // configuration, removal of unfilled slots or the invisible section. The HTML forms are
        // collected after the maps are built here; they must still be collected before
        // UpdateHtmlForms changes their ids.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string,string> layoutEventsMap)
        {
            Dictionary<string, string>  controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string>  variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string>  varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string>  auxiliarVariableNameMap = new Dictionary<string, string>(); ;
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariableNameMap);
            
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableNameMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Renames auxiliary variable references whose value equals a map key exactly, in data
        // elements of the user region and gxAttribute elements of every HTML form; keys and values
        // both carry the leading ampersand.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string>  auxiliarVariablesMap)
        {
            foreach (var item in auxiliarVariablesMap)
            {
                foreach (XmlNode variableNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", item.Key)))
                {
                    variableNode.Attributes["attribute"].Value = item.Value;
                }
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (var item in auxiliarVariablesMap)
                {
                    foreach (XmlNode variableNode in htmlFormNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", item.Key)))
                    {
                        variableNode.Attributes["AttID"].Value = item.Value;
                    }
                }

            }
        }

        // Renames controls and event references using the maps. Every search starts with //, so it
        // runs over the whole owner document rather than only below node or below one HTML form.
        // The abstract-form pass rewrites controlName and onClickEvent; the HTML-form pass
        // rewrites eventGX, Event, ControlName and id. Each map entry is applied in turn over the
        // current tree.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node,
            Dictionary<string, string> controlNameMap,
            Dictionary<string, string> layoutEventsMap,
            Dictionary<string, XmlNode>  htmlFormNodes)
        {
            foreach (var item in controlNameMap)
            {
                foreach (XmlNode controlManager in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", item.Key)))
                {
                    WebLayoutHelper.SetProperty(controlManager, "controlName", item.Value);
                }
            }

            foreach (var item in layoutEventsMap)
            {
                foreach (XmlNode controlManager in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", item.Key)))
                {
                    WebLayoutHelper.SetProperty(controlManager, "onClickEvent", item.Value);
                }
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (var item in layoutEventsMap)
                {
                    foreach (XmlNode controlManager in htmlFormNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlManager, "eventGX", item.Value);
                    }
                    foreach (XmlNode controlManager in htmlFormNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlManager, "Event", item.Value);
                    }
                }

                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode controlManager in htmlFormNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlManager, "ControlName", item.Value);
                    }
                }

                foreach (var item in controlNameMap)
                {
                    foreach (XmlNode controlManager in htmlFormNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", item.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlManager, "id", item.Value);
                    }
                }
            }
        }

        // Registers each collected HTML form with the processor by passing a copy of its current
        // inner XML as a string, then points the matching html element at the id the processor
        // returns. It must therefore run after every other HTML form change, since later edits to
        // the Form nodes would not reach the processor.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> htmlFormNode in htmlFormNodes)
            {
                // The lookup uses the original formId kept as the dictionary key.
                XmlNode abstractHtmlNode = node.SelectSingleNode(".//html[@formId=\"" + htmlFormNode.Key + "\"]");

                // The processor returns the id under which it stored the form, and that id
                // replaces the original formId.
                int formId = processor.AddHTMLFormSection(htmlFormNode.Value.InnerXml);                
                abstractHtmlNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        // Maps each html element's formId to the Form element with that id in the same document.
        // Dictionary.Add throws ArgumentException when two html elements share one formId, and a
        // formId without a matching Form maps to null.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode(string.Concat("//Form[@id=\"", htmlNode.Attributes["formId"].Value, "\"]")));
            }

            return htmlFormNodes;
        }
        #endregion layout based detail transformations

        #region other helper methods



        // Rewrites event source written against the layout so it uses the instance's names. The
        // maps come from the four-argument overload, which logs and swallows failures, so a
        // failing content can leave them partly filled. Four regex passes run in order: control
        // names, variables used with a web control property, plain variables, and subroutine names
        // after Do; conditional slots are stripped last.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            var controlNameTransformationMap = new Dictionary<string, string>();
            var variableNameTransformationMap = new Dictionary<string, string>();

            var varAsControlNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameTransformationMap, variableNameTransformationMap, varAsControlNameMap);
            var methodNameMap = content.GetMethodNameTransformationMap(this);

            string result = layoutSource;

            // A word is a candidate only when a non-word character sits on each side of it; each
            // match goes to a ControlMatchEvaluator over the control map.
            result = Regex.Replace(result, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameTransformationMap).Evaluator);
            // Matches a variable, then any single character, then one of the web control property
            // names, ignoring case; for &Customer.X where X is one of those names, the first group
            // is &Customer.
            result = Regex.Replace(result, string.Concat(@"(&[a-zA-Z][a-zA-Z_0-9]*).(", String.Join("|", webControlProperties), @")\W?"), new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            // Every remaining ampersand-prefixed identifier, with an optional following character,
            // is looked up in the variable map.
            result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameTransformationMap).Evaluator);
            // Matches Do followed by spaces or tabs and a quoted name, as in Do 'Refresh', so
            // called subroutines are renamed through the content's method name map.
            result = Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            result = RemoveUnneededSlots(result, content);
            return result;
        }

        // Conditional slots are removed only for grid content; other content is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // Drops the row selection slot when the content has no row selection and the grid actions
        // slot when it has no actions; the checks are independent, so either, both or neither slot
        // may be removed.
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

        // Overload for callers that do not need the separate auxiliary map, whose entries still
        // reach variableNameMap. Any exception is written to all logs and swallowed, so callers
        // continue with whatever entries were added before the failure.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content,
                                                             Dictionary<string, string> controlNameMap,
                                                             Dictionary<string, string> variableNameMap,
                                                             Dictionary<string, string> varAsControlNameMap)
        {
			try {
				Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
				GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
			} catch (System.Exception e) {
				LanviRa.Utils.ErrorHandler.ExceptionToAllLogs(e, this.Model);
			}
        }

        // Fills the rename maps in a fixed order. The user region is mapped first and the grid
        // next, each content node then adds its own entries, and auxiliary variables are merged
        // into variableNameMap. The two scans of the stored form then map only control names not
        // yet present, so mappings from earlier steps win. Example: a control already mapped by a
        // content node keeps that name, while an unmentioned one gets a name from
        // GetGeneratedPanelControlNameFromLayoutName.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content,
                                                             Dictionary<string, string> controlNameMap,
                                                             Dictionary<string, string> variableNameMap,
                                                             Dictionary<string, string> varAsControlNameMap,
                                                             Dictionary<string, string> auxiliarVariablesMap)
        {
            // Add throws if the caller passes a map that already holds the UserRegion name; the
            // callers here pass fresh maps.
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            // Add throws ArgumentException when a content node already mapped the same
            // ampersand-prefixed name.
            foreach (var item in auxiliarVariablesMap)
            {
                variableNameMap.Add(item.Key, item.Value);
            }
            // A fresh parse of the stored form, so the scans below see the original layout names.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Grid content maps the layout grid to the instance grid name, and the layout Selected
        // variable to the instance's row selection variable, both sides with an ampersand. The
        // variable uses the indexer and so overwrites an earlier entry, while the control uses Add
        // and throws on a duplicate.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap,
                                                       Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        // Delegates to each content node, passing the UI elements node and all three maps.
        private void AddControlTransformationsForChildren(ILayoutContent content,
                                                          Dictionary<string, string> controlNameMap,
                                                          Dictionary<string, string> variableNameMap,
                                                          Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode layoutNode in content.GetContentNodes())
            {
                layoutNode.AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Maps every user-added variable as &Name to the ampersand-prefixed name the content
        // generates for it; the indexer lets a repeated name overwrite the earlier entry.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (var item in GetAuxiliarVariables())
            {
                variableNameMap["&" + item.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(item.Name);
            }
        }

        // Scans every element in the whole document with a non-empty controlName, not only the
        // user region, and asks the content for a generated name for each one not yet mapped.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content,
                                                               Dictionary<string, string> controlNameMap,
                                                               XmlNode dynLayoutForm)
        {
            foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        // For HTML forms, ControlName values not yet mapped get content-generated names, and id
        // values not yet mapped get the parent node's internal name plus an underscore. The inner
        // scans search the whole document and do not read htmlNode, so any number of html elements
        // gives the same result, while zero html elements adds nothing.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content,
                                                           Dictionary<string, string> controlNameMap,
                                                           XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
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
                        // Example: with a parent named Detail and an id Button1, the new name is
                        // Detail_Button1.
                        controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
                    }
                }

                
            }
        }

        // Returns the CSS classes on the first grid table in the stored web form, split on spaces
        // with empty pieces dropped: a class value of 'a  b ' gives a and b. A missing grid table,
        // a missing class attribute or an empty value gives an empty sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if(gridNode != null && gridNode.Attributes != null && gridNode.Attributes["class"] != null)
            {
                string cssClasses = gridNode.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(cssClasses))
                {
                    return cssClasses.Split(' ')
                                     .Select(c => c.Trim())
                                     .Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return System.Linq.Enumerable.Empty<string>();

        }

        // Looks up the instance name for the first grid table's layout control name, using freshly
        // built maps. The grid table must carry a controlName the maps contain: a null name makes
        // the lookup throw ArgumentNullException, and an unmapped one KeyNotFoundException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode gridNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            string gridItemRootLayoutControlName = gridNode?.Attributes["controlName"]?.Value;

            var controlNameMap = new Dictionary<string, string>();
            var variableNameMap = new Dictionary<string, string>();
            var varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            return controlNameMap[gridItemRootLayoutControlName];
        }

        // Variables of the object that are neither standard nor among the names returned by
        // LastGeneratedVariables count as user-added. The filter runs when the result is
        // enumerated.
        public IEnumerable<GenexusCommon.Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            IEnumerable<GenexusCommon.Variable> userAddedVariables = FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
            return userAddedVariables;
        }

        // Parses the stored web form into a new document on every call and returns its user
        // region, or null when there is none; edits to the returned node do not change the stored
        // content.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument layoutDoc = new XmlDocument();
            layoutDoc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return layoutDoc.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Sets a Name/Value pair in a properties document whose root element is Properties. An
        // existing Property with that Name text gets its Value replaced; otherwise a new Property
        // is appended to the root. Arguments are cast, so doc must be an XmlDocument and the other
        // two strings. Unlike SetCustomProperty, it looks for the Properties element only at the
        // document root.
        private static void SetProperty(object doc, object propName, object propValue)
        {
			var existingValueNode = ((XmlDocument)doc).SelectSingleNode("//Name[text() = '" + (string)propName + "']/parent::Property/Value");
			if (existingValueNode != null)
			{
				existingValueNode.InnerText = (string) propValue;
				return;
			}

			var nameVariableNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
			((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(nameVariableNode);

			var nameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
			nameNode.InnerText = (string) propName;
			nameVariableNode.AppendChild(nameNode);

			var valueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
			valueNode.InnerText = (string) propValue;
			nameVariableNode.AppendChild(valueNode);
        }

        // Creates the attribute when it is absent and then sets its value, so an existing
        // attribute keeps its place but loses its old value.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute newAttribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(newAttribute);
            }

            node.Attributes[name].Value = value;
        }

        #endregion other helper methods

        public override int GetHelpPageId() { return 20787; }
    }
}
