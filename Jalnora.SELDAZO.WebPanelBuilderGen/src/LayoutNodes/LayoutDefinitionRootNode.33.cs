/*
 * Builds and rewrites layout XML for a dynamic layout designer node. GetAbstractWebForm wraps the
 * user region table from the object's web form in a GxMultiForm, adds an unused-items section and
 * copies any referenced HTML forms. GetGridAbstractWebForm and GetDetailAbstractWebForm adapt the
 * layout to one instance. They first fill name maps through
 * GetControlsAndVariablesTransformationMap, then rename grid settings, variables, slots, control
 * names and events in a fixed order. Last, they register each HTML form with the processor.
 * GetMappedSource applies the same maps to event source text with regular expressions. Each
 * GetDynamicLayoutWebFormRoot call parses a fresh copy of the web form part, so edits never touch
 * the stored part.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	using Artech.Architecture.Common.Objects; 
	using Artech.Architecture.UI.Framework.Services; 
	using Artech.Common.Diagnostics; 
	using Artech.Common.Framework.Commands; 
	using Artech.Common.Location; 
	using Artech.Common.Properties; 
	using Artech.Core.UI; 
	using Artech.Genexus.Common; 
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
	using LanviRa.Utils.PropertiesDefinition; 
	using LanviRa.Resources; 
	using System; 
	using System.Collections.Generic; 
	using System.ComponentModel; 
	using System.IO; 
	using System.Linq; 
	using System.Text; 
	using System.Text.RegularExpressions; 
	using System.Xml; 

	// The first argument of each ControlDef, MethodDef and VariableDef below is the id that this
	// class passes to GetControlNameFromId or GetVariableNameFromId, or matches against
	// method.InternalId in GetMethod.
	[ControlDef("UserRegion", ControlType_Enum.Generator, ControlVisibilityType_Enum.Visible, "UserRegion")] 
	[ControlDef("GridTable", ControlType_Enum.Generator, ControlVisibilityType_Enum.Visible, "GridTable")] 
	[ControlDef("UnusedItemsSection", ControlType_Enum.Generator, ControlVisibilityType_Enum.Visible, "UnusedItemsSection")] 
	[ControlDef("MainTable", ControlType_Enum.Generator, ControlVisibilityType_Enum.NotVisible, "MainTable_{InternalName}", false)] 
	[ControlDef("Grid", ControlType_Enum.Generator, ControlVisibilityType_Enum.Visible, "Grid")] 
	[MethodDef("Start", MethodType_Enum.Generator, MethodVisibilityType_Enum.DataImpl, "Start")] 
	[MethodDef("Refresh", MethodType_Enum.Generator, MethodVisibilityType_Enum.DataImpl, "Refresh")] 
	[MethodDef("Load", MethodType_Enum.Generator, MethodVisibilityType_Enum.DataImpl, "Load")] 
	[MethodDef("UpdatePagingControls", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'UpdatePagingControls({InternalName})'")] 
	[MethodDef("UserPagingFirst", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'U_PagingFirst({InternalName})'")] 
	[MethodDef("UserPagingPrevious", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'U_PagingPrevious({InternalName})'")] 
	[MethodDef("UserPagingNext", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'U_PagingNext({InternalName})'")] 
	[MethodDef("UserPagingLast", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'U_PagingLast({InternalName})'")] 
	[MethodDef("HideSingleActions", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'HideSingleActions({InternalName})'")] 
	[MethodDef("DisplaySingleActions", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'DisplaySingleActions({InternalName})'")] 
	[MethodDef("HideMultipleActions", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'HideMultipleActions({InternalName})'")] 
	[MethodDef("SubGridSearch", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'U_Search({InternalName})'")] 
	[MethodDef("LoadGridState", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'LoadGridState({InternalName})'")] 
	[MethodDef("SaveGridState", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'SaveGridState({InternalName})'")] 
	[MethodDef("DisplayPersistentActions", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'DisplayPersistentActions({InternalName})'")] 
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'RefreshGridActions({InternalName})'")] 
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.BackDefined, MethodVisibilityType_Enum.Event, @"'ProcessSelection({InternalName})'")] 
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, @"LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), CaptionProperties="Title", InternalNameVisible=false)] 
	[VariableDef("Selected", VariableVisibilityType_Enum.Event, @"Selected_{InternalName}")] 
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Shows Title when it is set; a null or empty Title falls back to the base caption.
		public override string InternalCaption
		{
		    get
		    {
		        return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
		    }
		}

		#region Properties

		// This property is hidden by IsVisibleProperty, and its default is computed in
		// GetDefaultValue rather than taken from the DefaultValue attribute alone.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.None)]
		public WebFormGenerators_Enum WebFormGenerator { get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); } set { SetPropertyValue("WebFormGenerator", value); } }

		// The base resolver is tried first. Only WebFormGenerator is resolved here: a responsive
		// model gets None, any other gets Artech. Any property the base does not resolve and that
		// is not WebFormGenerator ends in an exception, so a new property without a default fails
		// loudly.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value)) return true;
			if (propertyName == "WebFormGenerator")
			{
				KBModel kbModel = FormDesignerPart.Model;
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(kbModel);
				value = isResponsive ? WebFormGenerators_Enum.None : WebFormGenerators_Enum.Artech;
				return true;
			}
			// Reached for every property name that neither the base nor the WebFormGenerator
			// branch handles.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Only WebFormGenerator is hidden; every other property of this node stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		#endregion

		#region Validations

		// The && short-circuits, so the location check runs only when the layout has components.
		// Only the components check can make the result false.
		protected override bool InternalValidateData(OutputMessages output)
		{
		    var isValid = true;
            isValid = isValid && ValidateComponentsPresence(output);
			isValid = isValid && ValidateObjectLocation(output);
			return isValid;
		}

		// Walks from the designer object up through its Parent chain, looking for the
		// DesignerLayouts folder by key. With no such folder in the model the check passes. A
		// layout outside it only gets a warning, and the method still returns true, so location
		// never blocks validation.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject obj = this.FormDesignerPart.KBObject;
			Folder designerLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (designerLayoutsFolder == null) return true;
			while(obj != null)
			{
				if (obj.Key == designerLayoutsFolder.Key) return true;
				obj = obj.Parent;
			}
			output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
			return true;
		}

		// Fails when the UI elements child is missing or has no children, with an error positioned
		// on this node.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if(uiElementsNode == null || uiElementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

			return true;
		}
		#endregion


		// Produces form 1 as a MainTable with two rows: the user region, then the unused-items
		// section. The Form elements referenced by html elements inside the user region follow it.
		// The node set by AppendDynamicLayoutContent is shared by both later steps. It is null
		// when the web form has no user region, and a fresh empty region is written instead.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			XmlNode node;
			
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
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

			sb.Append("</detail></Form>");
			// Runs after the closing Form tag, so the referenced forms become siblings of form 1
			// inside GxMultiForm rather than nested in it.
			AppendLayoutsUsedInUserRegion(sb, node);
			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		// For each html element under the user region, copies the whole Form of the owner document
		// whose id equals that element's formId. A null region adds nothing.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node == null)
			{
				return;
			}
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
			}

		}
        
        // Writes a one-row UnusedItemsSection table. For grid layouts, the Selected variable must
        // appear somewhere. When neither the user region nor any referenced HTML form holds it, it
        // is placed here in its own cell with no label. Each UI element child that implements
        // IDynamicLayoutDefinitionNode then appends its own unused controls, given the region and
        // its HTML forms.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);
            if (this.LayoutType == DynamicLayoutTypeEnum.RootEventImplementation &&
                (contentContainer == null ||
                 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                  !htmlForms.Any(htmlForm => htmlForm.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                var keyValuePairs = new System.Collections.Generic.Dictionary<string, object>();
                keyValuePairs["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, keyValuePairs));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            var layoutChildren = GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode);
            foreach (IDynamicLayoutDefinitionNode node in layoutChildren)
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

		// Returns the Form node for each html element under the container, in document order. A
		// null container gives an empty list. An html element whose formId matches no Form adds a
		// null entry.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode(@"//Form[@id=""" + htmlNode.Attributes["formId"].Value + @"""]"));
				}
			}
			return htmlForms;
		}

		// Returns an empty string; this node's form output is the abstract form built by
		// GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		// Grid layouts (RootEventImplementation) get one Boolean variable with id Selected; other
		// layout types yield nothing.
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.RootEventImplementation)
			{
				var selectedVar = new Variable(varPart);
				selectedVar.Type = eDBType.Boolean;
				yield return new FormVariable(selectedVar, "Selected");
			}
		}

		// Start and Refresh always get a placeholder comment, while Load gets one only in grid
		// layouts. The listed paging, action, state and selection events get a stub comment in
		// grid layouts and null otherwise. Any other id is left to the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "Refresh":
				case "Start":
					// MethodType is formatted by name, so for Start the comment reads "Code in
					// this Generator ...".
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.RootEventImplementation) return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					return null;

                case "UpdatePagingControls":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
                case "DisplayMultipleActions":
                case "HideSingleActions":
                case "DisplaySingleActions":
                case "HideMultipleActions":
                case "SubGridSearch":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
                case "DisplayPersistentActions":
				case "RefreshGridPanelActions":
                case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
					if (this.LayoutType == DynamicLayoutTypeEnum.RootEventImplementation) return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					return null;
				default:
					return base.GetMethod(method);
			}
		}

		// Parses the object's events part, asks the base class which generated events it holds,
		// and returns the source of the first one whose InternalId equals eventId. When no event
		// matches, it returns null.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = base.GetEventsPartGeneratedEvents(
				CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			MethodDefAttribute methodDef = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
			
			return methodDef != null ? 
				generatedEvents[methodDef].Source : null;
		}

        // No parameters are supplied for any method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-written parameters are never kept for any method.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

		// One entry per UI element child, holding its InternalName, in child order.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> customizableFields = new List<string>();
			foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				customizableFields.Add(node.InternalName);
			}
			return customizableFields;
		}

		#region Dynamic layout events

		// Returns the first child of the events node whose MethodName equals methodName, or null
		// when none does.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n =>
				n is LayoutDefinitionEventNode &&
				((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// A missing events node gives an empty sequence. Children that are not event nodes are
		// filtered out, and the result is lazy.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			var layoutDefinitionEventsNode = GetChildByType<LayoutDefinitionEventsNode>();
			if (layoutDefinitionEventsNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			return layoutDefinitionEventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		#endregion

		#region Layout transformations

		/*
		 * Gets the abstract web form, then applies layout element replacements.
		 */
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, 
			string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, 
			Dictionary<string, string> methodNameMap)
		{
			// Works on a freshly parsed copy of the user region, so repeated calls start from the
			// same layout.
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(dynLayoutForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, 
				methodNameMap, content, processor);
			
			return dynLayoutForm.OuterXml;
		}

		// Steps run in a set order. The grid lookup needs content.ImplementsGrid(), since only
		// then is the layout Grid name added to controlNameMap; otherwise the indexer throws
		// KeyNotFoundException. UpdateHtmlForms copies each HTML form's InnerXml into the
		// processor, so every HTML edit must come before it. AddInvisibleAttributes runs last and
		// appends into the grid table that the earlier steps left in place.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, 
			string conditions, int maxRows, bool shouldIncludeRowSelection, 
			Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
            // Keyed by the original formId, which UpdateHtmlForms later uses to find and rewrite
            // each html element.
            var htmlFormNodes = GetHTMLFormNodes(node);
			var controlNameMap = new Dictionary<string, string>();
			var abstractFormVariableNameMap = new Dictionary<string, string>();
			var htmlFormControlNameMap = new Dictionary<string, string>();
            var htmlFormVariableNameMap = new Dictionary<string, string>();
            // The fourth map collects control names for variables and the fifth holds auxiliary
            // variables only. The fifth is used below to rename variables in the abstract form and
            // in the HTML forms.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, abstractFormVariableNameMap, 
				htmlFormControlNameMap, htmlFormVariableNameMap);

			// The grid's new name is the value mapped from the layout's Grid control name.
			ApplyGridSpecificTransformations(
				node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, 
				htmlFormNodes, orders, conditions, maxRows, 
				content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection,
				content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(),
				abstractFormVariableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters());
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, htmlFormVariableNameMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}
        
		/*
		 * If the instance doesn't have any variable/command mapped to an element, the element will look empty in the web form, 
		 * as the slot name will not be replaced with the control name. 
		 * This method removes it for a better design experience.
		 */
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, 
			ILayoutContent content)
		{
			// Matches are collected first and removed only after all lookups, so no node list from
			// SelectNodes is altered while it is being walked.
			var nodesToRemove = new List<XmlNode>();
			// Selects attribute slots that no content node fills: their InternalName equals no
			// LayoutSlotName. If the content has no nodes, All is true for every slot, so every
			// attribute slot is removed.
			var attributesNodes = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().
				Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
			foreach (LayoutDefinitionAttributesNode atts in attributesNodes)
			{
				foreach (XmlNode attsNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(attsNode);
				}
				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlAttsNode in htmlFormNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(htmlAttsNode);
					}
				}
			}
			// The same rule applies to action slots, matched through their abstract-form and
			// HTML-form search expressions.
			var eventsNodes = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().
				Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
			foreach (LayoutDefinitionActionNode atts in eventsNodes)
			{
				foreach (XmlNode attsNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(attsNode);
				}
				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlAttsNode in htmlFormNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(htmlAttsNode);
					}
				}
			}
			foreach (XmlNode nodeToRemove in nodesToRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
		}

		// Asks the content which attributes and variables to hide, given the variable slots the
		// layout shows. When both lists are empty, or the layout has no grid/table, nothing
		// changes. Otherwise one row is appended at the end of the first grid table, holding a
		// Section_Invisible section with one item per attribute and then one per variable.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
			IEnumerable<string> invisAttributes = content.GetInvisibleAttributes(variableSlots);
			IEnumerable<string> invisVariables = content.GetInvisibleVariables(variableSlots);
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisVariables))
			{
				return;
			}
			XmlNode gridTable = node.SelectSingleNode(".//grid/table");
			if (gridTable == null)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (string attribute in invisAttributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(attribute));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (string variable in invisVariables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(variable));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The markup is parsed into its own document and imported, because a node from another
			// XmlDocument cannot be appended directly.
			XmlDocument invisibleDoc = new XmlDocument();
			invisibleDoc.LoadXml(sb.ToString());
			gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(invisibleDoc.DocumentElement, true));
		}

		// Yields the InternalName of each variable slot found either in the user region or in one
		// of its HTML forms. It reads a fresh parse of the stored layout, so it reflects the
		// layout as designed, not the copy being transformed. The sequence is lazy.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
			foreach (LayoutDefinitionVariableNode varNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(varNode.VariableXpathSearchExpression) != null ||
					htmlFormNodes.Values.Any(htmlForm => htmlForm.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return varNode.InternalName;
				}
			}
		}

		// Every content node first transforms the abstract form. Then, for each HTML form in turn,
		// every content node transforms that form.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, uiElementsNode);
			}
			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
				}
			}
		}
		
		// Throws when the layout has no grid under the layout's Grid control name. The grid is
		// renamed, and the collection is set only when one is given. Custom properties are read
		// from the grid's attribute, or start as an empty Properties element. Order, conditions,
		// paging, rows and the optional data selector are then written back, and the Selected
		// variable is updated last.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection,
			Dictionary<string, XmlNode> htmlFormNodes, string orders, 
			string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, 
			int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
			Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
		{
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null) throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
			
            // The controlName attribute exists here because GridXpathSearchExpression matched on
            // it.
            gridNode.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
			{
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}
			XmlDocument doc = new XmlDocument();
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				// The attribute value is later parsed as XML, after the variable names inside it
				// are renamed.
				string propertysBase64 = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Each variable name is replaced both raw and with "&" escaped as "&amp;", because
				// the property blob can hold either form; for example "&Selected_X" is also
				// replaced as "&amp;Selected_X".
				foreach (var pair in variableNameMap)
				{
					propertysBase64 = propertysBase64.Replace(pair.Key, pair.Value);
					propertysBase64 = propertysBase64.Replace(
						pair.Key.Replace("&", "&amp;"), 
						pair.Value.Replace("&", "&amp;"));
				}
				
				XmlDocument custPropDoc = new XmlDocument();
				custPropDoc.LoadXml(propertysBase64);

                // The four column counts are written as decimal text, for example 2 becomes "2".
                // This happens only when the grid already had custom properties; the empty
                // fallback document does not get them.
                SetCustomProperty(custPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(custPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(custPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(custPropDoc, "multi_columns_lg", columnsLarge.ToString());

                // The updated custom properties become the document that the following SetProperty
                // calls edit.
                doc.InnerXml = custPropDoc.OuterXml;
			}
			else
			{
				doc.InnerXml = "<Properties></Properties>";
			}
			// ControlOrder is written only for a non-empty orders value, so an existing order
			// survives when none is given. ControlWhere is always written.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(doc, "ControlOrder", orders);
			}
			SetProperty(doc, "ControlWhere", conditions);

			// With "InfiniteScrolling" the flag is 1, and ScrollBar is 1 only for "Form",
			// otherwise 0. Any other paging mode sets the flag to 0 and leaves ScrollBar as it
			// was.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(doc, "InfiniteScrolling", 1.ToString());
				if (scrollBar == "Form")
					SetProperty(doc, "ScrollBar", 1.ToString());
				else
					SetProperty(doc, "ScrollBar", 0.ToString());
			}
			else
			{
				SetProperty(doc, "InfiniteScrolling", 0.ToString());
			}

			// The edited properties are stored back on the grid as one serialized attribute,
			// created if absent.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", doc.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			if (dataSelector != null)
			{
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				// The parameters are joined with commas, so {"&A", "&B"} becomes "&A,&B".
				SetXmlProperty(gridNode, "dataSelectorParameters", 
					string.Join(",", dataSelectorParameters));
			}
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Finds a Property whose Name text equals propName and overwrites its Value. Otherwise it
		// appends a new Property with Name and Value to the first Properties element. The name is
		// placed inside single quotes in the XPath.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			var itemProps = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']") as XmlNode;
			if (itemProps != null)
			{
				itemProps.ParentNode.SelectSingleNode("./Value").InnerText = value;
				return;
			}
			itemProps = customPropDoc.CreateElement("Property") as XmlNode;
			var attName = customPropDoc.CreateElement("Name") as XmlNode;
			var attValue = customPropDoc.CreateElement("Value") as XmlNode;

			attName.InnerText = propName;
			attValue.InnerText = value;
			itemProps.AppendChild(attName);
			itemProps.AppendChild(attValue);
			customPropDoc.SelectSingleNode("//Properties").AppendChild(itemProps);
		}
		
		// With row selection, every occurrence of the layout's Selected variable in the grid and
		// in the HTML forms is renamed to the instance's variable. If there is none, it throws.
		// Without row selection, every occurrence is removed.
		private void UpdateMultirowSelectVariable(XmlNode node, 
			Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key is "&" plus the layout variable name, for example "&Selected_G".
				// AddControlTransformationsForGrids adds it for grid content.
				string multirowSelectVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool found = false;
				foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					dataNode.Attributes["attribute"].Value = multirowSelectVariableName;
					found = true;
				}
				foreach (var htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode htmldataNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						htmldataNode.Attributes["AttID"].Value = multirowSelectVariableName;
						found = true;
					}
				}
				if (!found)
				{					
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode dataNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{					
					dataNode.ParentNode.RemoveChild(dataNode);
				}
				foreach (var htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode htmldataNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						htmldataNode.ParentNode.RemoveChild(htmldataNode);
					}
				}
			}
		}
		
		// Works on a freshly parsed copy of the user region, with webFormNode serving as the
		// processor that receives the HTML form sections.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap,  
			ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, dynLayoutForm, methodNameMap);
			return dynLayoutForm.OuterXml;
		}

		// Uses the grid path minus the grid-specific edits, slot removal and invisible attributes.
		// Variables are renamed, then instance transformations run, then namespacing, and the HTML
		// forms are registered last.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, 
			Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			var controlNameMap = new Dictionary<string, string>();
			var abstractFormVariableNameMap = new Dictionary<string, string>();
			var htmlFormControlNameMap = new Dictionary<string, string>();
			var htmlFormVariableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, abstractFormVariableNameMap,
				htmlFormControlNameMap, htmlFormVariableNameMap);
			
			var htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, htmlFormVariableNameMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Sets data elements whose attribute equals a key and gxAttribute elements whose AttID
		// equals a key to the mapped name. Keys carry the leading "&", as in "&Name".
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, 
			Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var pair in auxiliarVariablesMap)
			{
				foreach (XmlNode dataNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", pair.Key)))
				{
					dataNode.Attributes["attribute"].Value = pair.Value;
				}
			}
			foreach (var htmlNode in htmlFormNodes.Values)
			{
				foreach (var pair in auxiliarVariablesMap)
				{
					foreach (XmlNode htmldataNode in htmlNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key)))
					{
						htmldataNode.Attributes["AttID"].Value = pair.Value;
					}
				}
			}
		}
		
		// Renames controlName and onClickEvent in the abstract form. In each HTML form it renames
		// eventGX, Event, ControlName and id. Event values go through layoutEventsMap and names
		// through controlNameMap.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (var pair in controlNameMap)
			{
				// The path starts with "//", so matching elements anywhere in the owner document
				// are renamed, not only those under node.
				foreach (XmlNode ctrlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(ctrlNode, "controlName", pair.Value);
				}
				
			}
			foreach (var pair in layoutEventsMap)
			{
				foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(eventNode, "onClickEvent", pair.Value);
				}
			}
			foreach (var htmlNode in htmlFormNodes.Values)
			{
				foreach (var pair in layoutEventsMap)
				{
					foreach (XmlNode htmleventNode in htmlNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(htmleventNode, "eventGX", pair.Value);
					}
					foreach (XmlNode htmleventNode in htmlNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(htmleventNode, "Event", pair.Value);
					}
				}

				foreach (var pair in controlNameMap)
				{
					foreach (XmlNode htmlnameNode in htmlNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(htmlnameNode, "ControlName", pair.Value);
					}
				}
				foreach (var pair in controlNameMap)
				{
					foreach (XmlNode htmlIdNode in htmlNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(htmlIdNode, "id", pair.Value);
					}
				}
			}
		}

		// Registers each transformed HTML form's inner XML with the processor and points the
		// matching html element's formId at the id the processor returns.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var pair in htmlFormNodes)
			{
				// The html element is found by its original formId, which is the dictionary key,
				// before that id is overwritten.
				XmlNode nodeToReplace = node.SelectSingleNode(@".//html[@formId=""" + pair.Key + @"""]");

				int newId = processor.AddHTMLFormSection(pair.Value.InnerXml);
				nodeToReplace.Attributes["formId"].Value = newId.ToString();
			}
		}

		// Maps each html element's formId to the owner document's Form with that id. A repeated
		// formId makes Add throw, and a formId with no Form maps to null.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node) 
		{
            Dictionary<string, XmlNode> formNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				formNodes.Add(htmlNode.Attributes["formId"].Value, 
					node.OwnerDocument.SelectSingleNode(@"//Form[@id=""" + htmlNode.Attributes["formId"].Value + @"""]"));
			}
            return formNodes;
        }

		// Four regex passes run in order. Whole words go through the control map,
		// &variable.property through the map of variables used as controls, &variable through the
		// variable map, and Do 'name' through the method map. Conditional slots are removed
		// afterwards. Here the auxiliary variables end up in abstractFormVariableNameMap through
		// the four-map overload.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			string eventSource = layoutSource;
			var controlNameMap = new Dictionary<string, string>();
			var abstractFormVariableNameMap = new Dictionary<string, string>();
			var htmlFormControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, abstractFormVariableNameMap, 
				htmlFormControlNameMap);
			var abstractFormMethodNameMap = content.GetMethodNameTransformationMap(this);
			// Every whole word is matched as a control name, also at the very start or end of the
			// source and beside another name with one separator.
			eventSource = Regex.Replace(eventSource, @"(?<!\w)(\w+)(?!\w)", 
				new ControlMatchEvaluator(controlNameMap).Evaluator);
			// The property part is an alternation of webControlProperties, matched
			// case-insensitively.
			eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", 
				new ControlMatchEvaluator(htmlFormControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", 
				new ControlMatchEvaluator(abstractFormVariableNameMap).Evaluator);
			// \x27 and \x22 are the single and double quote, so this matches calls written as Do
			// 'Name' or Do "Name".
			eventSource = Regex.Replace(eventSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", 
				new ControlMatchEvaluator(abstractFormMethodNameMap).Evaluator);
			eventSource = RemoveUnneededSlots(eventSource, content);
			return eventSource;
		}

		// Only content that implements a grid has conditional slots removed; other content is
		// returned unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			else
			{
				return eventSource;
			}
		}
		
		// Drops the GridHasRowSelection slot when there is no row selection, and the
		// GridHasGridAssociatedActions slot when there are no actions.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string replacedSource = eventSource;
			if (!content.HasRowSelection())
			{
				replacedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", replacedSource);
			}
			if (! content.HasActions())
			{
				replacedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", replacedSource);
			}
			return replacedSource;
		}

		// Uses a throwaway auxiliary map; the auxiliary variables still reach variableNameMap
		// through the five-map overload.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, 
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap,auxiliarVariablesMap );
		}

		// Fills the maps in priority order: UserRegion first, then the grid, then the children,
		// then the auxiliary variables merged into variableNameMap. Only after that come the
		// remaining slots of the abstract form and the HTML forms, which skip names already
		// mapped. UserRegion and the merge use Add, so a key already present throws
		// ArgumentException.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, 
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            // Each auxiliary entry must not already be in variableNameMap from the grid or the
            // children, or Add throws.
            foreach (var item in auxiliarVariablesMap)
            {
				variableNameMap.Add(item.Key, item.Value);
            }

			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}
		
		// Adds the Grid control and the Selected variable only for grid content. The indexer
		// overwrites any earlier Selected entry.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, 
			Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}
		
		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, 
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{	
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode childContentNode in content.GetContentNodes())
			{
				childContentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Each auxiliary variable maps as "&Name" to "&" plus the content's generated name for it.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			var layoutElementAuxiliarVariables = GetAuxiliarVariables();

			foreach (var variable in layoutElementAuxiliarVariables)
			{
				variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
			}
		}
		
		// Every non-empty controlName in the layout document that is not yet mapped gets the
		// content's generated name for it.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode layoutSlotNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				// Control slot already added
				if (controlNameMap.ContainsKey(layoutSlotNode.Attributes["controlName"].Value))
					continue;

				controlNameMap[layoutSlotNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(
					layoutSlotNode.Attributes["controlName"].Value);
			}
		}
		
		// ControlName slots get the content's generated name. Ids not yet mapped get the parent's
		// InternalName and an underscore as a prefix. The inner searches do not depend on
		// htmlNode, so without any html element nothing is added, and later passes add nothing
		// new.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode layoutSlotNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					// Control slot already added
					if (controlNameMap.ContainsKey(layoutSlotNode.Attributes["ControlName"].Value))
						continue;

					controlNameMap[layoutSlotNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(
						layoutSlotNode.Attributes["ControlName"].Value);
				}
				
				// For every id that has the form control id + namespace
				foreach (XmlNode idNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					// Control slot already added
					if (controlNameMap.ContainsKey(idNode.Attributes["id"].Value))
						continue;

					// For a parent named P and id btn, the mapped id is P_btn.
					controlNameMap[idNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + idNode.Attributes["id"].Value;
				}
			}
		}

		// Reads the class attribute of the first grid/table and splits it on spaces, trimming and
		// dropping empties, so "a  b" yields a and b. A missing grid table or class gives an empty
		// sequence.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		 {
		 	XmlNode gridNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
		 	if (gridNode != null && gridNode.Attributes != null && gridNode.Attributes["class"] != null)
		 	{
		 		string classAtt = gridNode.Attributes["class"].Value;
		 		if (!string.IsNullOrEmpty(classAtt))
		 			return classAtt.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
			}
		 	return Enumerable.Empty<string>();
		 }

		 // Maps the grid table's controlName through the full control map. The grid table needs a
		 // controlName that the map holds, or the dictionary lookup throws.
		 public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		 {
			string controlName = null;
            XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (node != null && node.Attributes["controlName"] != null)
				controlName = node.Attributes["controlName"].Value;

			var controlNameMap = new Dictionary<string, string>();
			var abstractFormVariableNameMap = new Dictionary<string, string>();
			var htmlFormControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, abstractFormVariableNameMap, 
				htmlFormControlNameMap);

			return controlNameMap[controlName];
		}

		// Returns the object's non-standard variables whose names are not in
		// LastGeneratedVariables. The filter is lazy and runs when enumerated.
		public IEnumerable<Variable> GetAuxiliarVariables() 
		{
			var layoutGeneratedVariables = LastGeneratedVariables();
			return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(
				@var => !layoutGeneratedVariables.Contains(@var.Name) && !@var.IsStandard);
		}

	    // Parses the stored editable content into a new document on every call and returns the
	    // user region table, or null when there is none.
	    public XmlNode GetDynamicLayoutWebFormRoot()
	    {
	        var dynamicLayoutDoc = new XmlDocument();
          
	        dynamicLayoutDoc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
	        return dynamicLayoutDoc.SelectSingleNode(UserRegionXpathSearchExpression);
	    }

        // These are computed on each access. A Selected variable named Selected_G gives
        // .//data[@attribute="&Selected_G"].
        public string SelectedVariableXpathSearchExpression => @".//data[@attribute=""&" + GetVariableNameFromId("Selected") + @"""]";
	    public string SelectedVariableHTMLXpathSearchExpression => @".//gxAttribute[@AttID=""&" + GetVariableNameFromId("Selected") + @"""]";
        public string UserRegionXpathSearchExpression => @".//table[@controlName=""" + GetControlNameFromId("UserRegion") + @"""]";
        public string GridXpathSearchExpression => @".//grid[@controlName=""" + GetControlNameFromId("Grid") + @"""]";
        
        // An existing user region is copied as is, but a grid layout without its Grid control
        // throws. With no region, node stays null and an empty UserRegion table with one cell is
        // written. For grid layouts that cell holds an empty Grid wrapping a GridTable with one
        // empty row.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null)
            {
                // Grid layouts must contain the grid control
                if (LayoutType == DynamicLayoutTypeEnum.RootEventImplementation && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
                return;
            }

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (LayoutType == DynamicLayoutTypeEnum.RootEventImplementation)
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

        // Finds the Value of the Property whose Name text equals propName, anywhere in the
        // document, and overwrites it. Otherwise a new Property is appended to the root, which
        // must be a Properties element.
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            XmlNode valueNode = doc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (valueNode != null)
            {
                valueNode.InnerText = propValue;
                return;
            }
            XmlNode propertyNode = doc.CreateNode(XmlNodeType.Element, "Property", null);
            doc.SelectSingleNode("/Properties").AppendChild(propertyNode);
            XmlNode nameNode = doc.CreateNode(XmlNodeType.Element, "Name", null);
            nameNode.InnerText = propName;
            propertyNode.AppendChild(nameNode);
            XmlNode newValueNode = doc.CreateNode(XmlNodeType.Element, "Value", null);
            newValueNode.InnerText = propValue;
            propertyNode.AppendChild(newValueNode);
        }

        // Creates the attribute when absent, then sets its value.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }

	    #endregion
	}
}
