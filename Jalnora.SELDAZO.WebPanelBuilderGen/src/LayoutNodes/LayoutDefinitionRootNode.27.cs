/*
 * Defines the root node of a dynamic web panel layout definition. It validates the layout, builds
 * an abstract web form that wraps a user region and an unused-items section, and supplies method
 * stubs and a Boolean Selected variable for Tabular layouts. For a grid or detail instance, it
 * parses the stored web form, builds maps from layout names to instance names using an
 * ILayoutContent, and rewrites variables. It then lets each content node transform its slots,
 * renames controls and events, and registers each embedded HTML Form with an IHTMLFormProcessor.
 * GetMappedSource applies the same maps to event source text through regular expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Icons = LanviRa.Resources.Icons;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Text.RegularExpressions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Collections;
using Artech.Architecture.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// Root of a dynamic layout definition. The attributes declare the private subroutines, the
	// Selected variable, the controls and the Load, Refresh and Start events the designer offers.
	// Their name templates contain {InternalName}, so each layout gets its own names, such as
	// MainTable_{InternalName}. Many grid-related members below only take effect when LayoutType
	// is Tabular.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[MethodDef("UserPagingFirst", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'")]
	[MethodDef("UserPagingNext", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'")]
	[MethodDef("UserPagingLast", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'")]
	[MethodDef("UserPagingPrevious", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'")]
	[MethodDef("SubGridSearch", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'")]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'")]
	[MethodDef("LoadGridState", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'")]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'")]
	[MethodDef("SaveGridState", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'")]
	[MethodDef("UpdatePagingControls", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'")]
	[MethodDef("HideMultipleActions", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'")]
	[MethodDef("HideSingleActions", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'")]
	[MethodDef("DisplaySingleActions", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'")]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.MultiRowItemSelectedSubroutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'")]
	[VariableDef("Selected", VariableVisibilityType_Enum.Local, "Selected_{InternalName}")]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Grid")]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "GridTable")]
	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", canHaveVisibleControlProperty: false)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "UserRegion")]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "UnusedItemsSection")]
	[MethodDef("Load", MethodType_Enum.Semantic, MethodVisibilityType_Enum.Protected, "Load")]
	[MethodDef("Refresh", MethodType_Enum.Semantic, MethodVisibilityType_Enum.Protected, "Refresh")]
	[MethodDef("Start", MethodType_Enum.Semantic, MethodVisibilityType_Enum.Protected, "Start")]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		#region Properties

		// Shows Title when it is set and falls back to the base caption for a null or empty title.
		public override string InternalCaption
		{
			get { return !string.IsNullOrEmpty(this.Title) ? this.Title : base.InternalCaption; }
		}

		// Chooses which generator produces the web form. It is hidden by IsVisibleProperty, and
		// its effective default comes from GetDefaultValue, which looks at the model.
		[Category("Web Form Generation")]
		[NodePropertyDefinition]
		[DefaultValue(ObjectDesigner.Interop.WebFormGenerators_Enum.AbstractWebFormGenerator)]
		[BaseDesignerNodeVisibleResolver]
		public ObjectDesigner.Interop.WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<ObjectDesigner.Interop.WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}
		#endregion

		// Resolves defaults the base class does not handle. The only one handled here is
		// WebFormGenerator; any other unresolved name throws WebPanelDesignerException with the
		// property name and the node path.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;
			if (propertyName == "WebFormGenerator")
			{
				// Responsive models get the abstract generator and all others get WG. The setting
				// is read each time a default is asked for, so it follows the model rather than a
				// stored value.
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
				value = isResponsive ? ObjectDesigner.Interop.WebFormGenerators_Enum.AbstractWebFormGenerator : ObjectDesigner.Interop.WebFormGenerators_Enum.WG;
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#region IIsVisibleProperty
		// Hides WebFormGenerator from the property grid and shows every other property.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}
		#endregion

		#region Check

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ok = true;

			// Because of the && short-circuit, the folder check runs only when the components
			// check passes. The folder check always returns true, so ok is false only when the
			// layout has no components.
			ok = ValidateComponentsPresence(output) && ValidateObjectLocation(output);

			return ok;
		}

		// Walks up the parent chain from the layout object to see whether it sits somewhere under
		// the DesignerLayouts folder. If the model has no such folder, nothing is checked. When
		// the chain ends without meeting the folder, an error is added to output, yet true is
		// still returned, so the result shows up only in the messages.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject o = this.FormDesignerPart.KBObject;
			// The folder is looked up by its qualified name in the current model.
			Folder designerLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (designerLayoutsFolder == null)
			{
				return true;
			}

			// Compares by Key rather than by reference, so ancestors returned by Parent match the
			// folder instance loaded above.
			while (o != null && o.Key != designerLayoutsFolder.Key)
			{
				o = o.Parent;
			}

			if (o == null)
			{
				output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
			}
			return true;
		}

		// Passes only when a UI-elements child node exists and has at least one child. Otherwise a
		// warning is added and false is returned, which also skips the folder check in
		// InternalValidateData.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			bool result = uiElementsNode != null && uiElementsNode.Children.Count != 0;
			if (!result)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
			}
			return result;
		}
		#endregion
        #region IWebFormGenerator

        // Builds one GxMultiForm whose layout Form, with id 1, holds a MainTable with two rows:
        // the user region first, then the unused-items section. The user region node found while
        // writing the first row drives both the second row and the trailing copies, so these calls
        // must keep their order. HTML Form elements referenced inside the user region are appended
        // after the layout Form as siblings.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">");
            sb.Append("<Form id=\"1\" type=\"layout\">");
            sb.Append("<detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            XmlNode entireDynamicUserRegion;
            // entireDynamicUserRegion comes back null when the stored form has no user region
            // table. A default region is written in that case, and no control counts as already
            // placed.
            AppendDynamicLayoutContent(sb, webFormPart, out entireDynamicUserRegion);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, entireDynamicUserRegion);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");
            // Written after the closing Form tag, so the copied Forms become siblings of the
            // layout Form inside GxMultiForm.
            AppendLayoutsUsedInUserRegion(sb, entireDynamicUserRegion);
			sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // For every html placeholder under the user region, copies the whole Form element whose id
        // equals the placeholder's formId from the same document. Does nothing when no user region
        // was found.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
            {
                return;
            }
            foreach (XmlNode layout in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={layout.Attributes["formId"].Value}]").OuterXml);
            }
        }

        // Builds the single-row UnusedItemsSection table. In a Tabular layout the Selected
        // variable is put here without a label when the user region is absent or holds it neither
        // as a data element nor inside any referenced HTML Form. This keeps the variable in the
        // form even when the designer did not place it. Each UI element implementing
        // IDynamicLayoutDefinitionNode then adds its own unused controls, checked against the same
        // region and HTML Forms.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode entireDynamicUserRegion)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            // Computed once and shared with every child, so each one checks placement in the same
            // HTML Forms. The list is empty when the region is null.
            List<XmlNode> htmlForms = GetHtmlForms(entireDynamicUserRegion);
            if (this.LayoutType == DynamicLayoutTypeEnum.Tabular &&
                (entireDynamicUserRegion == null ||
                 (entireDynamicUserRegion.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null &&
                  !htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<String, Object> attributes = new Dictionary<string, Object>();
                attributes["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), (string)null, this.InternalName, (ControlInfo)null, attributes));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(n => n is IDynamicLayoutDefinitionNode))
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, entireDynamicUserRegion, htmlForms);
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html placeholder's formId to the Form element with that id in the owning
        // document. A formId that matches no Form adds a null entry.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode layout in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{layout.Attributes["formId"].Value}\"]"));
                }
            }
            return htmlForms;
        }

        // XPath built from the generated Selected name. For an illustrative name Selected_L1 this
        // gives .//data[@attribute="&Selected_L1"] for the abstract form. The ampersand is part of
        // the stored attribute value.
        public string SelectedVariableXpathSearchExpression => $".//data[@attribute=\"&{GetVariableNameFromId("Selected")}\"]";
        // HTML Forms store the variable in gxAttribute/@AttID instead of data/@attribute, so they
        // need their own expression.
        public string SelectedVariableHTMLXpathSearchExpression => $".//gxAttribute[@AttID=\"&{GetVariableNameFromId("Selected")}\"]";
        // These paths are relative, so they search below whatever node evaluates them: a parsed
        // document or a region node.
        public string UserRegionXpathSearchExpression => $".//table[@controlName=\"{GetControlNameFromId("UserRegion")}\"]";
        public string GridXpathSearchExpression => $".//grid[@controlName=\"{GetControlNameFromId("Grid")}\"]";

        // Parses the stored editable form and looks for the user region table. If found, it is
        // copied verbatim, and a Tabular layout must contain the Grid inside it or
        // WebPanelDesignerException is thrown. If not found, a default empty region is written
        // instead, holding an empty Grid wrapping an empty GridTable row for Tabular layouts, and
        // node stays null.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml((string)webFormPart.EditableContent);
            node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
            if (node != null)
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Tabular && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
                return;
            }

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (this.LayoutType == DynamicLayoutTypeEnum.Tabular)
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

        // Returns an empty string; the form content of this node is produced by
        // GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        #endregion

        #region VariablesGenerator

        // Iterator that yields one Boolean variable with id Selected for Tabular layouts and
        // nothing otherwise. Its body runs only when the result is enumerated, so LayoutType is
        // read at that time.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Tabular)
            {
                Variable selected = new Variable(varPart);
                selected.Type = eDBType.Boolean;
                yield return new FormVariable(selected, "Selected");
            }
        }
        #endregion

        #region Methods

        // Supplies the initial source of each declared method. Start and Refresh always get a
        // placeholder comment whose {0} is filled with the method's MethodType. Load and the grid
        // subroutines get text only in Tabular layouts and null otherwise. Any other id goes to
        // the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Start":
                case "Refresh":
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Tabular)
                    {
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    else
                    {
                        return null;
                    }

                // Every id in this group gets the same stub in Tabular layouts. Some of these ids
                // are not declared by a MethodDef on this class, so they are reached only when
                // such an attribute is passed in.
                case "UserPagingNext":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "UserPagingPrevious":
                case "SubGridSearch":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "LoadGridState":
                case "SaveGridState":                
                case "RefreshGridPanelActions":
                case "UpdatePagingControls":
                case "SaveGridSettings":
                case "DisplayMultipleActions":
                case "HideMultipleActions":
                case "HideSingleActions":                
                case "DisplaySingleActions":
                case "DisplayPersistentActions":                
                    if (this.LayoutType == DynamicLayoutTypeEnum.Tabular)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    else
                    {
                        return null;
                    }
                default:
                    return base.GetMethod(method);
            }

        }

        // Parses the Events part source of the owning object on every call and splits it into
        // generated events. It then returns the source of the first event whose InternalId equals
        // eventId, or null when none matches.
        public String GetStandardEventNameSourceFromId(string eventId)
        {
            Dictionary<MethodDefAttribute, MethodCode> generatedEvents = this.GetEventsPartGeneratedEvents(
                CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source)
                );
            MethodDefAttribute methodDef = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (methodDef == null)
            {
                return null;
            }

            String layoutEventsSource = generatedEvents[methodDef].Source;
            return layoutEventsSource;
        }

        // No parameter list is generated for these methods, and user-written parameters are not
        // kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        // Lists the internal name of every child of the UI-elements node, in child order, as the
        // fields an instance can customise.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> allLayouts = new List<string>();
            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                allLayouts.Add(node.InternalName);
            }
            return allLayouts;
        }

        // Returns the first event node whose MethodName matches, or null when none does. The
        // events child node is expected to exist here.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Returns an empty sequence when there is no events child node; otherwise returns its
        // event-node children, filtered lazily.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            var layoutDefinitionEventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (layoutDefinitionEventsNode == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            return layoutDefinitionEventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        // Produces a grid instance form by transforming a fresh copy of the stored user region in
        // place and serialising it. HTML Forms are not part of the returned text; they are handed
        // to processor during the transformation.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection,
            bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        // The order of steps matters. HTML Form nodes are captured by their original formId first.
        // Name maps are built while layout names are still in place. Grid settings, auxiliary
        // variables and content slots are then rewritten. Unused attribute groups and actions are
        // removed using layout-named search expressions, so this step precedes renaming. Controls
        // and events are renamed next. UpdateHtmlForms copies each Form's content to processor, so
        // it follows every edit to the Forms. The invisible section is added last.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection,
            Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            var htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
            // The indexer needs the Grid key, which is added only when content.ImplementsGrid() is
            // true. For other content it throws KeyNotFoundException.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions,
                maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(),
                content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters());
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }

        // Finds the attribute groups and actions of the definition whose InternalName equals no
        // content node's LayoutSlotName. Their elements are then deleted from the abstract form
        // and from every HTML Form. Matches are collected first and removed afterwards, so no
        // XmlNodeList is changed while it is being enumerated.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToBeRemoved = new List<XmlNode>();
            foreach (var uielementNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attNode in node.SelectNodes(uielementNode.AttributesTableXpathSearchExpression))
                {
                    nodesToBeRemoved.Add(attNode);
                }
                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attNode in htmlFormNode.SelectNodes(uielementNode.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToBeRemoved.Add(attNode);
                    }
                }
            }

            //search for all the elements placed in other places and check if they exist in the instance
            foreach (var uielementNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attNode in node.SelectNodes(uielementNode.GetAbstractFormSearchExpression()))
                {
                    nodesToBeRemoved.Add(attNode);
                }
                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attNode in htmlFormNode.SelectNodes(uielementNode.GetHTMLFormSearchExpression()))
                    {
                        nodesToBeRemoved.Add(attNode);
                    }
                }
            }

            foreach (var wrongNode in nodesToBeRemoved)
            {
                wrongNode.ParentNode.RemoveChild(wrongNode);
            }
        }

        // Asks content which attributes and variables to hide, given the variable slots placed in
        // the stored form. It then appends a row to the first grid table under node, holding a
        // section with one item per name. Nothing is added when both lists are empty or when the
        // region has no grid table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            var variableSlots = GetVariableSlotsInWebForm();
            var invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
            var invisibleVariables = content.GetInvisibleVariables(variableSlots);

            if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                return;
            }

            // Takes the table of the first grid below node; a layout without one gets no invisible
            // section.
            XmlNode invisibleSectionNode = node.SelectSingleNode(".//grid/table");
            if (invisibleSectionNode == null)
            {
                return;
            }

            StringBuilder invisibleTable = new StringBuilder();
            invisibleTable.Append(WebLayoutHelper.BeginTableRow());
            invisibleTable.Append(WebLayoutHelper.BeginTableCell());
            // The section is named by content and given Section_Invisible as its second argument.
            invisibleTable.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (string invAttr in invisibleAttributes)
            {
                invisibleTable.Append(WebLayoutHelper.BeginSectionItem());
                invisibleTable.Append(WebLayoutHelper.Attribute(invAttr));
                invisibleTable.Append(WebLayoutHelper.EndSectionItem());
            }
            foreach (string invVar in invisibleVariables)
            {
                invisibleTable.Append(WebLayoutHelper.BeginSectionItem());
                invisibleTable.Append(WebLayoutHelper.Variable(invVar));
                invisibleTable.Append(WebLayoutHelper.EndSectionItem());
            }

            invisibleTable.Append(WebLayoutHelper.EndSection());
            invisibleTable.Append(WebLayoutHelper.EndTableCell());
            invisibleTable.Append(WebLayoutHelper.EndTableRow());

            // The markup is parsed in its own document and then imported, because a node from
            // another XmlDocument cannot be appended directly.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(invisibleTable.ToString());
            invisibleSectionNode.AppendChild(invisibleSectionNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // Iterator yielding the internal name of each variable element of the definition that
        // appears in the stored user region or in any of its HTML Forms. It reads the stored form,
        // not the node being transformed, and parses it again each time it is enumerated.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            var dynLayoutFormNode = GetDynamicLayoutWebFormRoot();
            var htmlFormNodes = GetHTMLFormNodes(dynLayoutFormNode);
            var layoutDefinitionUIElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (var varNode in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (dynLayoutFormNode.SelectSingleNode(varNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(htmlFormNode => htmlFormNode.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return varNode.InternalName;
                }
            }
        }

        // Each content node transforms the abstract form first. Then every HTML Form is passed
        // through all content nodes in the same order.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (var contentNode in contentNodes)
            {
                contentNode.ApplyTransformation(node, layoutDefinitionUIElementsNode);
            }
            foreach (var htmlNodeForm in htmlFormNodes.Values)
            {
                foreach (var contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(htmlNodeForm, layoutDefinitionUIElementsNode);
                }
            }
        }

        // Throws when the region has no Grid. Otherwise it renames the grid, sets its collection
        // when one is given, and rebuilds PATTERN_ELEMENT_CUSTOM_PROPERTIES. Ordering, conditions,
        // paging, rows and the data selector are written next, and the Selected variable is
        // handled last.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows,
            string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, 
            Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
        {
            XmlNode gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(String.Format(
                    Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, 
                    FormDesignerPart.KBObject.Name, 
                    GetControlNameFromId("Grid")));
            }
            // The grid gets gridControlName directly here, rather than through the general
            // control-name pass.
            gridNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }
            XmlDocument customPropertiesDoc = new XmlDocument();
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Every map entry is applied in turn to the whole serialised text before it is
                // parsed.
                foreach (var variableName in variableNameMap)
                {
                    customProperties = customProperties.Replace(variableName.Key, variableName.Value);
                    // Custom properties hold XML text, so an ampersand in a variable name may
                    // appear escaped as "&amp;". Both spellings are replaced so a name like
                    // "&Selected_X" is renamed either way.
                    customProperties = customProperties.Replace(variableName.Key.Replace("&", "&amp;"), variableName.Value.Replace("&", "&amp;"));
                }
                XmlDocument customPropDoc = new XmlDocument();
                customPropDoc.LoadXml(customProperties);
                // The four column counts are set or added, so existing values are overwritten for
                // each breakpoint.
                this.SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                this.SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
                this.SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
                this.SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());
                // The edited document replaces the empty one through InnerXml, which parses its
                // serialised form again.
                customPropertiesDoc.InnerXml = customPropDoc.OuterXml;
            }
            else
            {
                // Without existing custom properties, an empty Properties root is used, so
                // SetProperty below can append to it.
                customPropertiesDoc.InnerXml = "<Properties></Properties>";
            }
            // ControlOrder is written only for a non-empty orders string, while ControlWhere is
            // written on every call.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(customPropertiesDoc, "ControlOrder", orders);
            }
            SetProperty(customPropertiesDoc, "ControlWhere", conditions);
            // Example: pagingMode "InfiniteScrolling" with scrollBar "Grid" gives
            // InfiniteScrolling 1 and ScrollBar 0. Any other paging mode gives InfiniteScrolling 0
            // and leaves ScrollBar as it was.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(customPropertiesDoc, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    SetProperty(customPropertiesDoc, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(customPropertiesDoc, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(customPropertiesDoc, "InfiniteScrolling", 0.ToString());
            }
            // The serialised properties are stored back as an attribute; SetXmlProperty creates
            // the attribute when it is absent.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesDoc.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", (new KBObjectReference(dataSelector)).ToString());
                // Parameters are stored comma-joined; for example, A and B become A,B.
                SetXmlProperty(gridNode, "dataSelectorParameters", String.Join(",", dataSelectorParameters));
            }
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds the Property whose Name text is propName and replaces its Value text. When none
        // exists, it appends a new Property with Name and Value under the first Properties element
        // found anywhere in the document.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode customPropNode = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            if (customPropNode==null)
            {
                XmlNode newProp = customPropDoc.CreateElement("Property");
                XmlNode nameNode = customPropDoc.CreateElement("Name");
                XmlNode valueNode = customPropDoc.CreateElement("Value");
                nameNode.InnerText = propName;
                valueNode.InnerText = value;
                newProp.AppendChild(nameNode);
                newProp.AppendChild(valueNode);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(newProp);
                return;
            }
            XmlNode valueNodeProperty = customPropNode.ParentNode.SelectSingleNode("./Value");
            valueNodeProperty.InnerText = value;
        }

        // With row selection, every Selected slot inside the grid and in the HTML Forms is renamed
        // to the instance variable. At least one slot must exist, or WebPanelDesignerException is
        // thrown. Without row selection, every such slot is removed instead.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key carries the & prefix and is added to variableNameMap only for grid
                // content, as done in AddControlTransformationsForGrids.
                String variableName = variableNameMap[$"&{this.GetVariableNameFromId("Selected")}"];
                bool selectedSlotPresent = false;
                foreach (XmlNode selectedVar in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selectedVar.Attributes["attribute"].Value = variableName;
                    selectedSlotPresent = true;
                }

                foreach (XmlNode htmlNodeForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVar in htmlNodeForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVar.Attributes["AttID"].Value = variableName;
                        selectedSlotPresent = true;
                    }
                }
                if (!selectedSlotPresent)
                {
                    throw new WebPanelDesignerException(
                        string.Format(
                        Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, 
                        FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode selectedVar in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selectedVar.ParentNode.RemoveChild(selectedVar);
                }

                foreach (XmlNode htmlNodeForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode attNode in htmlNodeForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        attNode.ParentNode.RemoveChild(attNode);
                    }
                }

            }
        }

        // Detail version of GetGridAbstractWebForm; webFormNode acts as the processor that
        // receives the HTML Forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // Follows the same sequence as the grid path, without the grid settings, the removal of
        // unused elements and the invisible section. The maps are built before the HTML Forms are
        // captured here; building them reads its own parse of the stored form, so node is not
        // touched.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, System.Xml.XmlNode node, Dictionary<string, string> layoutEventsMap)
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

        // Rewrites exact matches of each auxiliary variable key in data attributes of the abstract
        // form and in gxAttribute AttID values of each HTML Form. For example, an illustrative
        // &Aux becomes the &-prefixed generated name.
        private void ApplyAuxiliarVariableTransformations(System.Xml.XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var variableTransform in auxiliarVariablesMap)
            {
                foreach (XmlNode attNode in node.SelectNodes($".//data[@attribute=\"{variableTransform.Key}\"]"))
                {
                    attNode.Attributes["attribute"].Value = variableTransform.Value;
                }
            }
            foreach (var htmlNodeForm in htmlFormNodes.Values)
            {
                foreach (var variableTransform in auxiliarVariablesMap)
                {
                    foreach (XmlNode attNode in htmlNodeForm.SelectNodes($".//gxAttribute[@AttID=\"{variableTransform.Key}\"]"))
                    {
                        attNode.Attributes["AttID"].Value = variableTransform.Value;
                    }
                }
            }
        }

        // Renames controls and events through the maps by exact attribute value. In the abstract
        // form it changes controlName and onClickEvent; in HTML Forms it changes eventGX, Event,
        // ControlName and id. Every query starts with //, so it searches the whole document that
        // owns node, not just the region or one Form.
        private void AddNamespaceToControlNamesAndEvents(System.Xml.XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var controlNameTransform in controlNameMap)
            {
                foreach (XmlNode attNode in node.SelectNodes($"//*[@controlName=\"{controlNameTransform.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(attNode, "controlName", controlNameTransform.Value);
                }
            }

            foreach (var eventNameTransform in layoutEventsMap)
            {
                foreach (XmlNode attNode in node.SelectNodes($"//*[@onClickEvent=\"{eventNameTransform.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(attNode, "onClickEvent", eventNameTransform.Value);
                }
            }

            // Because the paths are absolute, each pass over an HTML Form runs the same
            // document-wide queries.
            foreach (XmlNode htmlNodeForm in htmlFormNodes.Values)
            {
                foreach (var eventNameTransform in layoutEventsMap)
                {
                    foreach (XmlNode attNode in htmlNodeForm.SelectNodes($"//*[@eventGX=\"{eventNameTransform.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(attNode, "eventGX", eventNameTransform.Value);
                    }
                    foreach (XmlNode attNode in htmlNodeForm.SelectNodes($"//*[@Event=\"{eventNameTransform.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(attNode, "Event", eventNameTransform.Value);
                    }
                }

                foreach (var controlNameTransform in controlNameMap)
                {
                    foreach (XmlNode attNode in htmlNodeForm.SelectNodes($"//*[@ControlName=\"{controlNameTransform.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(attNode, "ControlName", controlNameTransform.Value);
                    }
                }

                foreach (var controlNameTransform in controlNameMap)
                {
                    foreach (XmlNode attNode in htmlNodeForm.SelectNodes($"//*[@id=\"{controlNameTransform.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(attNode, "id", controlNameTransform.Value);
                    }
                }
            }
        }

        // For each captured Form, passes its inner XML to processor.AddHTMLFormSection and sets
        // the placeholder's formId to the returned value. Placeholders are found by their old id,
        // so this must run once, after all edits to the Forms.
        private void UpdateHtmlForms(System.Xml.XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var htmlNodeFormTransform in htmlFormNodes)
            {
                XmlNode htmlNodeReference = node.SelectSingleNode($".//html[@formId=\"{htmlNodeFormTransform.Key}\"]");
                var addHTMLFormSection = processor.AddHTMLFormSection(htmlNodeFormTransform.Value.InnerXml);
                htmlNodeReference.Attributes["formId"].Value = addHTMLFormSection.ToString();
            }
        }

        // Keys are formId strings and values are the Form elements found in the owning document.
        // Two placeholders with the same formId make Add throw ArgumentException.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(System.Xml.XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{htmlNode.Attributes["formId"].Value}\"]"));
            }
            return htmlFormNodes;
        }

        // Rewrites event source from layout names to instance names in four regex passes, each
        // delegating the replacement to ControlMatchEvaluator over one map. The passes handle
        // control names as word tokens, &variables followed by a web control property, plain
        // &variables, and the quoted subroutine name after Do. The property pass runs before the
        // plain-variable pass, so it still sees layout variable names. Conditional slots the
        // content does not need are dropped last.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);
            string source;
            source = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(
                controlNameMap).Evaluator);
            source = Regex.Replace(source, $"(&[a-zA-Z][a-zA-Z_0-9]*).({String.Join("|", webControlProperties)})\\W?", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(
                varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            source = Regex.Replace(source, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(
                variableNameMap).Evaluator);
            // Matches Do, whitespace and a name quoted with single or double quotes given as hex
            // escapes. The .+ is greedy, so the match extends to the last quote on that line.
            source = Regex.Replace(source, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(
                methodNameMap).Evaluator);
            source = RemoveUnneededSlots(source, content);
            return source;
        }

        // Only grid content has conditional slots to drop.
        private String RemoveUnneededSlots(String eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return this.RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        // Drops the GridHasRowSelection slot when there is no row selection and the
        // GridHasGridAssociatedActions slot when there are no actions. With both present, the
        // source comes back unchanged.
        private String RemoveUnneddedSlotsForGrids(String eventSource, ILayoutContent content)
        {
            var resultingSource = eventSource;
            if (content.HasRowSelection() == false)
            {
                resultingSource = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", resultingSource);
            }
            if (content.HasActions() == false)
            {
                resultingSource = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", resultingSource);
            }
            return resultingSource;
        }

        // Overload for callers that do not need the auxiliary map; those variables still end up in
        // variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the maps from layout names to instance names, which are expected to be empty on
        // entry because the Add calls throw on duplicates. Explicit entries come first:
        // UserRegion, then Grid and Selected for grid content, then each content node's own names.
        // Auxiliary variables are merged into variableNameMap with Add, so a key already added
        // there throws. Remaining control names found in the stored form are filled only where no
        // key exists, so explicit entries always win.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (var item in auxiliarVariablesMap) { variableNameMap.Add(item.Key, item.Value); }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // For grid content, maps the Grid control and the &-prefixed Selected variable to the
        // content's grid control name and its multirow selection variable.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap[($"&{GetVariableNameFromId("Selected")}")] = $"&{content.GetMultirowIsSelectedVariableName()}";
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var cn in content.GetContentNodes())
            {
                cn.AddControlsToTransformationMap(layoutDefinitionUIElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Each auxiliary variable maps from &Name to & plus the generated panel name that content
        // assigns. Assignment through the indexer overwrites any earlier entry for the same key.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable variable in this.GetAuxiliarVariables())
            {
                variableNameMap[($"&{variable.Name}")] = ($"&{content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name)}");
            }
        }

        // Every non-empty controlName anywhere in the stored form's document gets a generated
        // name, unless it is already mapped.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode atNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(atNode.Attributes["controlName"].Value))
                {
                    controlNameMap[(atNode.Attributes["controlName"].Value)] = content.GetGeneratedPanelControlNameFromLayoutName(atNode.Attributes["controlName"].Value);
                }
            }
        }

        // Runs once per html placeholder, so nothing is added when there is none. The inner
        // queries use // and therefore scan the whole document, Form elements included.
        // ControlName values get the content's generated name, and id values are prefixed with the
        // parent's InternalName: for example, id Btn under parent P becomes P_Btn. Existing keys
        // are never replaced.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode formNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(formNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[formNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(formNode.Attributes["ControlName"].Value);
                    }
                }
                foreach (XmlNode formNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(formNode.Attributes["id"].Value))
                    {
                        controlNameMap[(formNode.Attributes["id"].Value)] = $"{this.Parent.InternalName}_{formNode.Attributes["id"].Value}";
                    }
                }
            }
        }

        // Returns the CSS classes on the first grid table in the stored form's document, split on
        // spaces with empty pieces dropped. For example, " a  b" gives a and b. The result is
        // empty when there is no such table or class.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridTableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridTableNode != null)
            {
                if (gridTableNode.Attributes != null && gridTableNode.Attributes["class"] != null)
                {
                    var cssClass = gridTableNode.Attributes["class"].Value;
                    if (!String.IsNullOrEmpty(cssClass))
                    {
                        return cssClass.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                    }
                }
            }
            return Enumerable.Empty<string>();
        }

        // Maps the controlName of the first grid table through a fresh control map. If that table
        // or attribute is absent, the key is null and the dictionary indexer throws
        // ArgumentNullException; an unmapped name throws KeyNotFoundException.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode userRegionNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            String userRegionControlName = userRegionNode?.Attributes["controlName"]?.Value;
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[userRegionControlName];
        }

        // Returns the variables of the owning object that the layout did not generate itself and
        // that are not standard; the filter is applied lazily.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = this.LastGeneratedVariables();
            return ((VariablesPart)this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>()).Variables.Where(
                    var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Parses the stored editable form again on each call, so edits to the returned node never
        // reach the part and each caller gets an independent copy. Returns the user region table,
        // or null. The node keeps its owner document, which is how the Forms referenced by html
        // placeholders are found later.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml((string)((WebFormPart)this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()).EditableContent);
            return (XmlNode)doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }
        // Sets the Value of the Property whose Name text equals propName, or appends a new
        // Property under the root element, which must be named Properties. The arguments are cast,
        // so doc must be an XmlDocument and the other two strings.
        private static void SetProperty(Object doc, Object propName, Object propValue)
        {
            XmlNode valueSearch = ((XmlDocument)doc).SelectSingleNode($"//Name[text() = '{propName}']/parent::Property/Value");

            if (valueSearch != null)
            {
                valueSearch.InnerText = (string)propValue;
                return;
            }

            XmlNode property = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
            ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(property);
            XmlNode name = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
            name.InnerText = (string)propName;
            property.AppendChild(name);

            XmlNode value = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
            value.InnerText = (string)propValue;
            property.AppendChild(value);
        }

        // Creates the attribute when it is absent, then assigns the value in both cases.
        private void SetXmlProperty(XmlNode node, String name, String value)
        {
            XmlAttribute newAtt = node.OwnerDocument.CreateAttribute(name);
            if (node.Attributes[name] == null)
            {
                node.Attributes.Append(newAtt);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787; //Dynamic layout help page
        }
    }
}
