/*
 * Builds the XML web forms and event code for a dynamic layout definition, and for the panels that
 * use it. GetAbstractWebForm wraps the stored user region in a main table, or builds a default
 * region with an empty grid for Dynamic layouts, and adds a row of hidden unused controls.
 * GetGridAbstractWebForm and GetDetailAbstractWebForm re-parse the stored user region, build name
 * maps from the layout content, and rewrite controls, variables, events and linked HTML forms in
 * that fresh copy. GetMappedSource applies the same maps to event source with regular expressions.
 * Grid-only steps run only for Dynamic layouts or for content that implements a grid.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Artech.Genexus.Common.Helpers;
	using System.Xml;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Artech.Common.Diagnostics;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Artech.Genexus.Common.Parts;
	using System.Collections.Generic;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Artech.Architecture.Common.Objects;
	using System.Text;
	using Jalnora.SELDAZO.Common.ExtendProperties;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using System.Text.RegularExpressions;
	using LanviRa.Utils;
	using LanviRa.Utils.PropertiesDefinition;
	
	// Root node of a dynamic layout definition. The class attributes declare the Selected
	// variable, the grid-related events and the fixed controls whose names this class looks up
	// through GetVariableNameFromId and GetControlNameFromId. Its generated pieces depend on
	// LayoutType: only Dynamic layouts get the grid, the Selected variable and the grid event
	// stubs.
	[VariableDef("Selected", VariableVisibilityType_Enum.HiddenControlAndForm, "Selected_{InternalName}")]
	[MethodDefAttribute("UserPagingPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'U_PagingPrevious({InternalName})'")]
	[MethodDefAttribute("Refresh", MethodType_Enum.Action, MethodVisibilityType_Enum.DynamicLayoutAndWebPanel, "Refresh")]
	[MethodDefAttribute("Start", MethodType_Enum.Action, MethodVisibilityType_Enum.DynamicLayoutAndWebPanel, "Start")]
	[MethodDefAttribute("UserPagingNext", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'U_PagingNext({InternalName})'")]
	[ControlDef("MainTable", ControlType_Enum.BlankSection, ControlVisibilityType_Enum.HiddenControlAndForm, "MainTable_{InternalName}", false)]
	[MethodDefAttribute("LoadGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'LoadGridState({InternalName})'")]
	[MethodDefAttribute("UserPagingLast", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'U_PagingLast({InternalName})'")]
	[MethodDefAttribute("MultirowItemSelectedSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'ProcessSelection({InternalName})'")]
	[MethodDefAttribute("Load", MethodType_Enum.Action, MethodVisibilityType_Enum.DynamicLayoutAndWebPanel, "Load")]
	[MethodDefAttribute("DisplaySingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'DisplaySingleActions({InternalName})'")]
	[MethodDefAttribute("HideMultipleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'HideMultipleActions({InternalName})'")]
	[MethodDefAttribute("HideSingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'HideSingleActions({InternalName})'")]
	[MethodDefAttribute("DisplayPersistentActions", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'DisplayPersistentActions({InternalName})'")]
	[MethodDefAttribute("SubGridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'U_Search({InternalName})'")]
	[MethodDefAttribute("UpdatePagingControls", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'UpdatePagingControls({InternalName})'")]
	[MethodDefAttribute("SaveGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'SaveGridState({InternalName})'")]
	[MethodDefAttribute("RefreshGridPanelActions", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'RefreshGridActions({InternalName})'")]
	[MethodDefAttribute("UserPagingFirst", MethodType_Enum.Event, MethodVisibilityType_Enum.HiddenControlAndForm, "'U_PagingFirst({InternalName})'")]
	[ControlDef("UnusedItemsSection", ControlType_Enum.BlankSection, ControlVisibilityType_Enum.None, "UnusedItemsSection")]
	[NodeDefinition("WebPanelDesignerDynamicLayout",
	false,
	"LanviRa.Resources.Icons, WebDynamicLayout",
	typeof(LanviRa.Resources.Icons),
	InternalNameVisible=false,
	CaptionProperties="Title")]
	[ControlDef("GridTable", ControlType_Enum.BlankSection, ControlVisibilityType_Enum.None, "GridTable")]
	[ControlDef("UserRegion", ControlType_Enum.BlankSection, ControlVisibilityType_Enum.None, "UserRegion")]
	[ControlDef("Grid", ControlType_Enum.BlankSection, ControlVisibilityType_Enum.None, "Grid")]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Shows Title as the caption and falls back to the base caption when Title is null or
		// empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Title;
				}
			}
		}
		
		// Kept in the property bag. Its default comes from GetDefaultValue, and IsVisibleProperty
		// hides it from the property grid.
		[NodePropertyDefinition()]
		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.Theme)]
		[BaseDesignerNodeVisibleResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get
			{
				return base.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
			}
			set
			{
				this.SetPropertyValue("WebFormGenerator", value);
			}
		}
		
		// Lets the base resolver answer first. It handles WebFormGenerator itself and throws for
		// any other property that has no resolver.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			
			if (propertyName == "WebFormGenerator")
			{
				// Responsive models keep Theme, and non-responsive models switch to
				// WebPanelDynamicLayouts, so the initial Theme is only the value the responsive
				// branch keeps.
				WebFormGenerators_Enum generator = WebFormGenerators_Enum.Theme;
				bool responsiveDesign = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
				if (responsiveDesign)
				{
					generator = WebFormGenerators_Enum.Theme;
				}
				else
				{
					generator = WebFormGenerators_Enum.WebPanelDynamicLayouts;
				}
				
				value = generator;
				return true;
			}
			
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		
		// Hides only WebFormGenerator, and every other property stays visible.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			
			return true;
		}
		
		// The && short-circuits, so the location check runs only when components are present.
		// Because ValidateObjectLocation always returns true, the result depends on the components
		// check alone.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = this.ValidateComponentsPresence(output) && this.ValidateObjectLocation(output);
			
			return valid;
		}
		
		// Walks up the parent chain of the designer object until it reaches the DesignerLayouts
		// folder or runs out of parents. Reaching null means the object is outside that folder,
		// which adds an error message without changing the return value. When the folder does not
		// exist, no check is made.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			Jalnora.Architecture.Common.Objects.KBObject dynamicLayout;
			Folder designerLayoutsFolder;
			dynamicLayout = this.FormDesignerPart.KBObject;
			designerLayoutsFolder = Jalnora.Architecture.Common.Objects.Folder.Get(this.FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("DesignerLayouts"));
			if (designerLayoutsFolder != null)
			{
				while (dynamicLayout != null && dynamicLayout.Key != designerLayoutsFolder.Key)
				{
					dynamicLayout = dynamicLayout.Parent;
				}
				
				if (dynamicLayout == null)
				{
					output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
				}
			}
			return true;
		}
		
		// Adds a warning and fails when the UI elements child is missing or has no children.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode;
			uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}
		
		// Builds a multi-form document with form id 1 holding a layout whose main table has two
		// rows: the user region content, then the unused hidden controls. After the detail closes,
		// it appends every HTML form that the user region references.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			XmlNode dynamicLayoutFormContent;
			sb = new StringBuilder();
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());

			//<<MainTable>>
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// Also yields the parsed user region node, which the next two steps need. It is null
			// when the stored form has no user region, and then they add no referenced forms.
			AppendDynamicLayoutContent(sb, webFormPart, out dynamicLayoutFormContent);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			//Unused controls (hidden controls)
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, webFormPart, dynamicLayoutFormContent);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");
			
			AppendLayoutsUsedInUserRegion(sb, dynamicLayoutFormContent);
			
			sb.Append("</GxMultiForm>");
			return sb.ToString();
		}
		
		// For each html element inside the user region, copies the whole Form element whose id
		// matches its formId from the same parsed document.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
				}
			}

		}
		// Emits one table row of hidden items. The Selected variable cell is added only for
		// Dynamic layouts when neither the user region nor any of its HTML forms already shows
		// that variable, so the variable is always present in the form. Each UI element that
		// implements IDynamicLayoutDefinitionNode then adds its own unused controls.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			List<XmlNode> htmlForms;
			Dictionary<string, object> properties;

			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			
			htmlForms = this.GetHtmlForms(contentContainer);
			if (this.LayoutType == DynamicLayoutTypeEnum.Dynamic
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), (string)null, this.InternalName, (ControlInfo)null, properties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			
			foreach (var chunk in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				(chunk as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}
			
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html element's formId to the Form element with that id. Search starts at
		// the document root because the Form elements sit outside the user region.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
				}
			}

			return htmlForms;
		}
		
		// If GetVariableNameFromId("Selected") returns "Selected_Grid1", this gives
		// .//data[@attribute="&Selected_Grid1"], which finds the variable in the abstract form.
		// The HTML form counterpart below matches gxAttribute AttID instead.
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
			}
		}
		
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
			}
		}
		
		// Finds the user region table by its control name. GetDynamicLayoutWebFormRoot and
		// AppendDynamicLayoutContent use it to cut the region out of the stored form.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
			}
		}
		
		// Relative to the user region, so it only finds a grid inside that region.
		public string GridXpathSearchExpression
		{
			get
			{
				return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
			}
		}
		
		// Parses the stored editable form. When it has a user region, a Dynamic layout must
		// contain the grid there or generation stops with an exception, and the region is copied
		// unchanged. Otherwise a default region is written, with an empty grid and grid table for
		// Dynamic layouts, and node stays null.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc;
			DynamicLayoutTypeEnum layoutType;
			doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);

			node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);

			if (node != null)
			{
				layoutType = this.LayoutType;
				if (layoutType == DynamicLayoutTypeEnum.Dynamic && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}
				
				//User Form Here
				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				
				layoutType = this.LayoutType;
				if (layoutType == DynamicLayoutTypeEnum.Dynamic)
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
		}
		
		// Returns an empty form, so only the abstract form is generated for this node.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}
		
		// Only Dynamic layouts declare a variable: one Boolean with id Selected, which backs row
		// selection. Other layout types yield nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.Dynamic)
			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "Selected");
			}
			
			yield break;
		}
		
		// Grid events get a stub body only for Dynamic layouts and null otherwise. Start and
		// Refresh always get a placeholder comment naming the method type. Load gets one only for
		// Dynamic layouts. Ids not listed here go to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "LoadGridState":
				case "UserPagingPrevious":
				case "RefreshGridPanelActions":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "DisplaySingleActions":
				case "UserPagingFirst":
				case "SaveGridState":
				case "SaveGridSettings":
				case "UserPagingLast":
				case "HideSingleActions":
				case "UpdatePagingControls":
				case "SubGridSearch":
				case "UserPagingNext":
				case "DisplayPersistentActions":
				case "DisplayMultipleActions":
				case "HideMultipleActions":
					if (this.LayoutType == DynamicLayoutTypeEnum.Dynamic)
					{
						return $"// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					else
					{
						return null;
					}
				case "Start":
				case "Refresh":
					return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.Dynamic)
					{
						return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
					}
					else
					{
						return null;
					}
			}
			
			return (string)base.GetMethod(method);
		}
		
		// Parses the events part source of the designer object and returns the source of the
		// generated event whose definition has the given internal id, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Dictionary<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute, Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> eventPartEvents = this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute eventDef = eventPartEvents.Keys.FirstOrDefault((def) => def.InternalId == eventId);
			return eventDef == null ? null : eventPartEvents[eventDef].Source;
		}
		
		// This node has no method parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		// User-written parameters are never kept.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Each direct child of the UI elements node contributes its internal name, in child order.
		public override System.Collections.Generic.List<string> GetCustomizableContentFields()
		{
			System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
			foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				fields.Add(node.InternalName);
			}
			return fields;
		}

		// Returns null when no event node has that method name. When several do, the first in
		// child order wins.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}
		
		// Returns an empty sequence when there is no events child, and skips children of other
		// types.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			var eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			if(eventsNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			
			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode) .Select(n => n as LayoutDefinitionEventNode);
		}

		// Works on a fresh parse of the stored user region, so each call starts from an unmodified
		// copy and returns the transformed XML.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode node;
			node = this.GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);				
			return node.OuterXml;
		}
		
		// The HTML form nodes are collected first, while the html elements still carry their
		// original formIds. UpdateHtmlForms relies on those ids and runs after every rename,
		// because it serializes the finished forms. The grid lookup needs content that implements
		// a grid, because only then does the control name map hold the Grid entry. The indexer
		// throws otherwise.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<string, XmlNode> htmlFormNodes;
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> variableAsControlNameMap;
			Dictionary<string, string> auxiliarVariablesMap;
			
			htmlFormNodes = this.GetHTMLFormNodes(node);

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			variableAsControlNameMap = new Dictionary<string, string>();
			auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, variableAsControlNameMap, auxiliarVariablesMap);
			
			ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(),
                content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
            
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			
			AddInvisibleAttributes(node, content);
		}
		// A slot is dropped when no content node's LayoutSlotName equals its internal name. For
		// example, if the layout defines slots A and B and the content fills only A, B's tables
		// are removed from the abstract form and from every HTML form. Nodes are gathered first
		// and removed afterwards so that no node list is changed while it is being enumerated.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			IEnumerable<LayoutDefinitionAttributesNode> layoutDefAttributesNodes = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
				.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
			List<XmlNode> nodesForRemove = new List<XmlNode>();
			
			foreach (var atts in layoutDefAttributesNodes)
			{
				foreach (XmlNode n in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					nodesForRemove.Add(n);
				}
				
				foreach (XmlNode formNode in htmlFormNodes.Values)
				{
					foreach (XmlNode n in formNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						nodesForRemove.Add(n);						
					}
				}
			}
			
			// Action slots follow the same rule as attribute slots, using each action node's own
			// search expressions.
			IEnumerable<LayoutDefinitionActionNode> layoutDefActionNodes = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
				.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
			
			foreach (var atts in layoutDefActionNodes)
			{
				foreach (XmlNode n in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					nodesForRemove.Add(n);						
				}
				
				foreach (XmlNode formNode in htmlFormNodes.Values)
				{
					foreach (XmlNode n in formNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						nodesForRemove.Add(n);						
					}
				}
			}
			
			foreach (XmlNode n in nodesForRemove)
			{
				n.ParentNode.RemoveChild(n);
			}
		}
		
		// When the content reports invisible attributes or variables, adds one row to the first
		// grid table found. That row holds a section with one item per attribute, then one per
		// variable. Nothing is added when both lists are empty or there is no grid table.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> invisibleAttributes;
			IEnumerable<string> invisibleVars;
			IEnumerable<string> variables;
			XmlNode gridTableNode;
			StringBuilder text;
			XmlDocument doc;
			
			variables = this.GetVariableSlotsInWebForm();
			invisibleAttributes = content.GetInvisibleAttributes(variables);
			invisibleVars = content.GetInvisibleVariables(variables);
			
			if (!Jalnora.Common.Collections.Enumerable.IsEmpty<string>(invisibleAttributes) || !Jalnora.Common.Collections.Enumerable.IsEmpty<string>(invisibleVars))
			{
				gridTableNode = node.SelectSingleNode(".//grid/table");
				
				if (gridTableNode != null)
				{
					text = new StringBuilder();
					text.Append(WebLayoutHelper.BeginTableRow());
					text.Append(WebLayoutHelper.BeginTableCell());
					text.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
					foreach (string attr in invisibleAttributes)
					{
						text.Append(WebLayoutHelper.BeginSectionItem());
						text.Append(WebLayoutHelper.Attribute(attr));
						text.Append(WebLayoutHelper.EndSectionItem());
					}
					
					foreach (string inVar in invisibleVars)
					{
						text.Append(WebLayoutHelper.BeginSectionItem());
						text.Append(WebLayoutHelper.Variable(inVar));
						text.Append(WebLayoutHelper.EndSectionItem());
					}
					text.Append(WebLayoutHelper.EndSection());
					text.Append(WebLayoutHelper.EndTableCell());
					text.Append(WebLayoutHelper.EndTableRow());
					
					doc = new XmlDocument();
					// The fragment is built as text and parsed into its own document, so it has to
					// be imported into the target document before it can be appended.
					doc.LoadXml(text.ToString());
					
					gridTableNode.AppendChild(gridTableNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
				}
			}
		}

        // Lazily yields the internal names of the variable nodes that appear in the stored
        // abstract form or in any of its HTML forms. It parses the stored form again, so it
        // reflects the stored layout, not the copy being transformed.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode rootNode = this.GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(rootNode);
            foreach (LayoutDefinitionVariableNode varNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (rootNode.SelectSingleNode(varNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return varNode.InternalName;
                }
            }
        }

        // Every content node transforms the abstract form first. Then each HTML form is passed
        // through every content node in turn.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElements;
			
			uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			
			foreach (IDynamicLayoutContentNode content in contentNodes)
			{
				content.ApplyTransformation(node, uiElements);
			}
			
			foreach (XmlNode htmlNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode content in contentNodes)
				{
					content.ApplyTransformationToHtmlForm(htmlNode, uiElements);
				}
			}
		}
		
		// Fails when the copy has no grid. Otherwise it renames the grid and sets the collection
		// when given. It then rebuilds the custom properties XML with order, conditions, paging,
		// columns and uniqueness, and stores it back as an attribute together with rows and the
		// data selector. Row selection is handled last.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
		{
			XmlNode gridNode;
			XmlDocument xpatternProperties;
			
			gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);
			
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
			}

			// The grid keeps the rename from here on, so the later namespace pass finds no element
			// under the old grid name.
			gridNode.Attributes["controlName"].Value = gridControlName;

			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}
			
			// Existing custom properties are reused after the variable renames and column counts
			// are applied. Without them, an empty Properties root is started.
			xpatternProperties = new XmlDocument();
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string propertyText;
				XmlDocument propsDoc;
				propertyText = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> transformations in variableNameMap)
				{
					propertyText = propertyText.Replace(transformations.Key, transformations.Value);
					// Each name is replaced both raw and with "&" escaped as "&amp;", since the
					// custom properties text may hold either form. For example, "&Selected_Grid1"
					// also matches "&amp;Selected_Grid1".
					propertyText = propertyText.Replace(transformations.Key.Replace("&", "&amp;"), transformations.Value.Replace("&", "&amp;"));
				}
				
				propsDoc = new XmlDocument();
				propsDoc.LoadXml(propertyText);
				
				SetCustomProperty(propsDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(propsDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(propsDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(propsDoc, "multi_columns_lg", columnsLarge.ToString());
				xpatternProperties.InnerXml = propsDoc.OuterXml;
			}
			else
			{
				xpatternProperties.InnerXml = "<Properties></Properties>";
			}

			// An empty or null order leaves any existing ControlOrder as it is, while ControlWhere
			// is always written.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(xpatternProperties, "ControlOrder", orders);
			}
			
			SetProperty(xpatternProperties, "ControlWhere", conditions);


			// With infinite scrolling, ScrollBar is 1 only when scrollBar is "Form" and 0
			// otherwise. Without it, only InfiniteScrolling is set to 0 and ScrollBar is left as
			// it was.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(xpatternProperties, "InfiniteScrolling", 1.ToString());
				if (scrollBar == "Form")
				{
					SetProperty(xpatternProperties, "ScrollBar", 1.ToString());
				}
				else
				{
					SetProperty(xpatternProperties, "ScrollBar", 0.ToString());
				}
			}
			else
			{
				SetProperty(xpatternProperties, "InfiniteScrolling", 0.ToString());
			}
			
			if (unique?.Data != null)
			{
				SetProperty(xpatternProperties, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
			}

			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", xpatternProperties.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			// The parameters are joined with commas, so two parameters "a" and "b" are stored as
			// "a,b".
			if (dataSelector != null)
			{
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// The XPath matches a Name element with the given text. When none exists, a new Property
		// with Name and Value is appended under the first Properties element. When one exists,
		// only its sibling Value text is replaced.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode node;
			// The custom property node doesn't exist
			if (null == (node = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']")))
			{
				XmlNode property, name, pvalue;
				property = customPropDoc.CreateNode(XmlNodeType.Element, "Property", string.Empty);
				name = customPropDoc.CreateNode(XmlNodeType.Element, "Name", string.Empty);
				name.InnerText = propName;
				pvalue = customPropDoc.CreateNode(XmlNodeType.Element, "Value", string.Empty);
				pvalue.InnerText = value;
				property.AppendChild(name);
				property.AppendChild(pvalue);
				customPropDoc.SelectSingleNode("//Properties").AppendChild(property);
			}
			else
			{
				node.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
			
		}
		
		// The variableNameMap key is "&" plus the layout's Selected variable name. That entry
		// exists only when AddControlTransformationsForGrids ran for grid content, so the indexer
		// throws otherwise. Matches in the abstract form and in the HTML forms both count as
		// found.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				string newSelectedVarName;
				bool selectedVariableFound;
				newSelectedVarName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
				selectedVariableFound = false;
				foreach (XmlNode selectedVariableNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					selectedVariableNode.Attributes["attribute"].Value = newSelectedVarName;
					selectedVariableFound = true;
				}
				
				foreach (XmlNode htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableNode in htmlNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableNode.Attributes["AttID"].Value = newSelectedVarName;
						selectedVariableFound = true;
					}
				}
				
				if (!selectedVariableFound)
				{
					// If no selectedvariable is found at all, throw an exception because we can't keep going without it
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				// If no rowselection we should remove the node
				foreach (XmlNode selectedVariableAttribute in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					selectedVariableAttribute.ParentNode.RemoveChild(selectedVariableAttribute);
				}
				
				foreach (XmlNode htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableAttribute in htmlNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableAttribute.ParentNode.RemoveChild(selectedVariableAttribute);
					}
				}
			}
		}
		
		// Passes the web form node as the HTML form processor and returns the transformed copy of
		// the stored user region.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node;
			node = this.GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);				
			return node.OuterXml;
		}
		
		// Runs the same sequence as the grid path but leaves out the grid settings, the removal of
		// unfilled slots and the invisible-attributes row. The auxiliary map is filled by
		// GetControlsAndVariablesTransformationMap, so it must be built before the renames that
		// use it.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode;
			Dictionary<string, XmlNode> htmlFormNodes;
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> variableAsControlNameMap;
			Dictionary<string, string> auxiliarVariablesMap;
			
			uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			variableAsControlNameMap = new Dictionary<string, string>();
			auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, variableAsControlNameMap, auxiliarVariablesMap);		
				
			htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}
		// Map keys carry the "&" prefix, so an auxiliary variable named Counter is matched as data
		// attribute "&Counter" in the abstract form and as gxAttribute AttID "&Counter" in each
		// HTML form.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> map in auxiliarVariablesMap)
			{
				foreach (XmlNode variableNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", map.Key)))
				{
					variableNode.Attributes["attribute"].Value = map.Value;
				}
			}
			
			foreach (XmlNode htmlNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> map in auxiliarVariablesMap)
				{
					foreach (XmlNode variableNode in htmlNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", map.Key)))
					{
						variableNode.Attributes["AttID"].Value = map.Value;
					}
				}	
			}
		}
		
		// The abstract form renames controlName and onClickEvent. HTML forms rename eventGX,
		// Event, ControlName and id. Every search starts with "//", so each one scans the whole
		// owner document and not just the node passed in.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> map in controlNameMap)
			{
				foreach (XmlNode boundControlNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", map.Key)))
				{
					WebLayoutHelper.SetProperty(boundControlNode, "controlName", map.Value);
				}
			}
			
			foreach (KeyValuePair<string, string> map in layoutEventsMap)
			{
				foreach (XmlNode anyoneebound in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", map.Key)))
				{
					WebLayoutHelper.SetProperty(anyoneebound, "onClickEvent", map.Value);
				}
			}
			
			foreach (XmlNode htmlNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> map in layoutEventsMap)
				{
					foreach (XmlNode htmlField in htmlNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", map.Key)))
					{
						WebLayoutHelper.SetProperty(htmlField, "eventGX", map.Value);
					}
					foreach (XmlNode anyeventGX in htmlNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", map.Key)))
					{
						WebLayoutHelper.SetProperty(anyeventGX, "Event", map.Value);
					}
				}
				
				foreach (KeyValuePair<string, string> map in controlNameMap)
				{
					foreach (XmlNode htmlField in htmlNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", map.Key)))
					{
						WebLayoutHelper.SetProperty(htmlField, "ControlName", map.Value);
					}
				}
				
				foreach (KeyValuePair<string, string> map in controlNameMap)
				{
					foreach (XmlNode htmlField in htmlNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", map.Key)))
					{
						WebLayoutHelper.SetProperty(htmlField, "id", map.Value);
					}
				}
			}
		}
		
		// For each original formId, finds the html placeholder in the copy. It hands the form's
		// inner XML to the processor and writes the number the processor returns back as the new
		// formId.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var entry in htmlFormNodes)
			{
				XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + entry.Key + "\"]");
				int pair = processor.AddHTMLFormSection(entry.Value.InnerXml);
				htmlNode.Attributes["formId"].Value = pair.ToString();
			}
		}
		
		// Keyed by formId. Two html elements with the same formId make Dictionary.Add throw
		// ArgumentException.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			var list = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				list.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}
			return list;
		}
		
		// Builds the name maps, including auxiliary variables, which are merged into the variable
		// map, and takes the method name map from the content. Four regex passes follow: bare
		// words set off by non-word characters, "&variable.property" for the listed control
		// properties (case-insensitive), plain "&variable" tokens, and quoted names after Do. Each
		// pass rewrites its matches through an evaluator built over its map. Conditional slots are
		// stripped last.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> webformControlNames;
			Dictionary<string, string> webformVariableNames;
			Dictionary<string, string> variableAsControlNames;
			Dictionary<string, string> webformStringParameters;
			string source;
			
			webformControlNames = new Dictionary<string, string>();
			webformVariableNames = new Dictionary<string, string>();
			variableAsControlNames = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, webformControlNames, webformVariableNames, variableAsControlNames);

			webformStringParameters = content.GetMethodNameTransformationMap(this);
			// The pattern needs a non-word character on both sides, so a word at the very start or
			// end of the source is not matched.
			source = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(webformControlNames).Evaluator);
			source = System.Text.RegularExpressions.Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(variableAsControlNames).Evaluator, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			source = System.Text.RegularExpressions.Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(webformVariableNames).Evaluator);
			
			source = System.Text.RegularExpressions.Regex.Replace(source, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(webformStringParameters).Evaluator);
			
			source = RemoveUnneededSlots(source, content);
			return source;
		}
		
		// Slot removal applies only to content that implements a grid, and any other content
		// returns the source unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			
			return eventSource;
		}
		
		// Removes the GridHasRowSelection slot when the content has no row selection, and the
		// GridHasGridAssociatedActions slot when it has no actions. Each check is independent, so
		// both can be removed.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string source;
			source = eventSource;
			if (!content.HasRowSelection())
			{
				source = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", source);
			}
			
			if (!content.HasActions())
			{
				source = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", source);
			}
			
			return source;
		}
		
		// Uses a throwaway auxiliary map. The auxiliary entries still reach variableNameMap,
		// because the full overload copies them in.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap;
			auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		
		}
		
		// The user region entry is added with Add, so the maps passed in must not already hold
		// that key. The order matters. Grid, child and auxiliary mappings are added first, and the
		// abstract and HTML form passes only fill names that are still missing, so the earlier
		// explicit mappings win. Copying auxiliary entries with Add throws if a child already
		// mapped the same variable name.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			XmlNode rootNode;
			
			LayoutDefinitionUIElementsNode uiElementsNode;
			uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			
			controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (KeyValuePair<string, string> map in auxiliarVariablesMap)
			{
				variableNameMap.Add(map.Key, map.Value);
			}
			
			rootNode = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, rootNode);
			AddControlTransformationsForHTMLForms(content, controlNameMap, rootNode);
		}
		
		// Only grid content maps the grid control and the Selected variable. The variable entry
		// keeps the "&" prefix on both sides, for example "&Selected_Grid1" to "&" plus the
		// content's selection variable name.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}
		
		// Each content node adds its own control, variable and variable-as-control mappings
		// against the layout's UI elements.
		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode;
			uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			
			foreach (IDynamicLayoutContentNode bounded in content.GetContentNodes())
			{
				bounded.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}
		
		// Fills the auxiliary map it is given, under the parameter name variableNameMap, keyed by
		// "&" plus each auxiliary variable's name.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable auxVariable in this.GetAuxiliarVariables())
			{
				variableNameMap["&" + auxVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxVariable.Name);
			}
		}
		
		// Covers every element in the stored form with a non-empty controlName, and skips names
		// already mapped.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode absNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if(!controlNameMap.ContainsKey(absNode.Attributes["controlName"].Value))
				{
					controlNameMap[absNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(absNode.Attributes["controlName"].Value);
				}
			}
		}
		
		// The inner searches start at the document root, so each html element triggers a scan of
		// the whole document. Later passes find every key already mapped and add nothing. HTML ids
		// are prefixed with the parent's internal name, so parent "WP1" and id "btn" give
		// "WP1_btn".
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode formNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode controlField in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if(!controlNameMap.ContainsKey(controlField.Attributes["ControlName"].Value))
					{
						controlNameMap[controlField.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlField.Attributes["ControlName"].Value);
					}
				}
				
				foreach (XmlNode htmlField in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if(!controlNameMap.ContainsKey(htmlField.Attributes["id"].Value))
					{
						controlNameMap[htmlField.Attributes["id"].Value] = this.Parent.InternalName + "_" + htmlField.Attributes["id"].Value;
					}
				}
			}
		}
		
		// Reads the class attribute of the first grid table in the stored form and splits it on
		// spaces, dropping empty pieces. For example, "a  b" yields "a" and "b". Returns an empty
		// sequence when there is no table, no class attribute or an empty value.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode itemRootNode;
			itemRootNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (itemRootNode != null && itemRootNode.Attributes != null && itemRootNode.Attributes["class"] != null)
			{
				string classes;
				classes = itemRootNode.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classes))
				{
					return classes.Split(new char[] { ' ' }).Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}
			
			return Enumerable.Empty<string>();
		}
		
		// Takes the controlName of the first grid table in the stored form and returns its
		// generated panel name from the control map. The dictionary lookup throws when that name
		// has no entry.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string itemRootName;
			XmlNode itemRootNode;
			Dictionary<string, string> webFormControlNames;
			Dictionary<string, string> webFormVariableNames;
			Dictionary<string, string> variableAsControlNames;
			itemRootNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			itemRootName = itemRootNode?.Attributes["controlName"]?.Value;
			webFormControlNames = new Dictionary<string, string>();
			webFormVariableNames = new Dictionary<string, string>();
			variableAsControlNames = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, webFormControlNames, webFormVariableNames, variableAsControlNames);

			return webFormControlNames[itemRootName];
		}
		
		// Auxiliary variables are the non-standard variables of the designer object that are not
		// among those generated last time.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var lastGeneratedVariables = this.LastGeneratedVariables();
			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(@var => !lastGeneratedVariables.Contains(@var.Name) && !@var.IsStandard);
		}
		
		// Parses the stored web form on every call and returns a fresh user region node, or null
		// when the form has no user region.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc;
			doc = new XmlDocument();
			doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
		}
		
		// Updates the Value of the Property whose Name text matches. If none exists, appends a new
		// Property, which requires the document element itself to be Properties because of the
		// absolute "/Properties" path.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode property;
			if ((property = (XmlNode)((XmlDocument)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName))) != null)
			{
				property.InnerText = (string)propValue;
			}
			else
			{
				XmlNode node;
				XmlNode propTag;
				XmlNode nameTag;
				XmlNode valueTag;
				node = (XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties");
				propTag = (XmlNode)((XmlDocument)doc).CreateElement("Property");
				nameTag = (XmlNode)((XmlDocument)doc).CreateElement("Name");
				nameTag.InnerText = (string)propName;
				valueTag = (XmlNode)((XmlDocument)doc).CreateElement("Value");
				valueTag.InnerText = (string)propValue;
				propTag.AppendChild(nameTag);
				propTag.AppendChild(valueTag);
				node.AppendChild(propTag);
			}
		}
		
		// Creates the attribute when it is missing, so setting always succeeds on an element node.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] == null)
			{
				XmlAttribute att;
				att = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(att);
			}
			
			node.Attributes[name].Value = value;
		}
		
		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
