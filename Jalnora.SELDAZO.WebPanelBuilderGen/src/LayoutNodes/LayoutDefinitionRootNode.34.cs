/*
 * Builds and rewrites the layout form of a designer dynamic layout node. The node is either a
 * single-occurrence region or a multiple-occurrence region built around a grid. GetAbstractWebForm
 * produces the layout's own multi-form XML from the web form part, wrapping the user region and a
 * section of unused controls. When the layout is applied to a generated panel,
 * GetGridAbstractWebForm or GetDetailAbstractWebForm reload the user region table and rewrite it
 * in place: control, variable and event names are mapped through dictionaries filled by
 * GetControlsAndVariablesTransformationMap, unfilled slots are removed, and each referenced HTML
 * form is handed to an IHTMLFormProcessor for a new id. GetMappedSource applies the same maps to
 * event source text with regular expressions, and the layout type decides whether the grid, the
 * Selected variable and the grid event stubs take part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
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
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The attribute list declares the controls, the Selected variable and the events the layout
	// exposes; several names carry an {InternalName} placeholder, and GetMethod below decides
	// which of the listed methods get a body for the current layout type.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "UserRegion", true)]
	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "MainTable_{InternalName}", false)]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "GridTable", true)]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "Grid", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "UnusedItemsSection", true)]

	[MethodDef("UserPagingNext", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("Refresh", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("Start", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("Load", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Public, "Load", true)]

	[VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)] 
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)] 
	
	[MethodDef("LoadGridState", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
	public partial class LayoutDefinitionRootNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Falls back to the base caption only when Title is null or empty, so a titled layout
		// shows its title.
		public override string InternalCaption
		{
			get { return String.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
		}

		#region Properties

		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue(WebFormGenerators_Enum.RESPONSIVE_LAYOUT)]
		[Category("Web Form Generation")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}
		#endregion

		// Tries the base resolver first; only WebFormGenerator is resolved here, from whether the
		// model is responsive (true gives RESPONSIVE_LAYOUT, false gives NEW_PANEL). Any other
		// name the base does not resolve raises a WebPanelDesignerException naming the property
		// and this node's path.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			bool result;
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			if (propertyName == "WebFormGenerator")
			{
				result = WebFormDefaultsProperty.IsResponsive((IPropertyBag)FormDesignerPart.Model);
				value = (result ? WebFormGenerators_Enum.RESPONSIVE_LAYOUT : WebFormGenerators_Enum.NEW_PANEL);
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Hides WebFormGenerator from the property grid and leaves every other property visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		// The && chain short-circuits, so the location check runs only after the components check
		// passes; a layout with no components reports just that error.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			result = result && ValidateComponentsPresence(output);
			result = result && ValidateObjectLocation(output);
			return result;
		}

		// Walks up the parent chain of the owning object until it reaches the DesignerLayouts
		// folder or runs out of parents. Running out means the object sits outside that folder,
		// which yields a warning only; the method returns true in every case, and when no such
		// folder exists nothing is checked.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject kBObject = this.FormDesignerPart.KBObject;
			Folder folder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (folder != null)
			{
				while (kBObject != null && kBObject.Key != folder.Key)
				{
					kBObject = (KBObject)kBObject.Parent;
				}
				if (kBObject == null)
				{
					output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
				}
			}
			return true;
		}

		// Fails with an error when the UI elements child is absent or has no children;
		// AppendUnusedControlsContent and the transformation methods read that child without a
		// null check.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode childByType = base.GetChildByType<LayoutDefinitionUIElementsNode>();
			if (childByType == null || childByType.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Emits a GxMultiForm whose layout form has id 1; the main table has two rows, the first
		// holding the user region and the second the unused-controls section. The node returned by
		// AppendDynamicLayoutContent is passed on so the unused section can see which controls the
		// region already holds, and so the HTML forms it references are copied after the detail
		// form. A null node means the web form part had no user region table, and then no extra
		// forms are appended.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			XmlNode node;
			stringBuilder.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			stringBuilder.Append(WebLayoutHelper.BeginLayout());
			stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			stringBuilder.Append(WebLayoutHelper.BeginTableRow());
			stringBuilder.Append(WebLayoutHelper.BeginTableCell());
			AppendDynamicLayoutContent(stringBuilder, webFormPart, out node);
			stringBuilder.Append(WebLayoutHelper.EndTableCell());
			stringBuilder.Append(WebLayoutHelper.EndTableRow());
			stringBuilder.Append(WebLayoutHelper.BeginTableRow());
			stringBuilder.Append(WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(stringBuilder, webFormPart, node);
			stringBuilder.Append(WebLayoutHelper.EndTableCell());
			stringBuilder.Append(WebLayoutHelper.EndTableRow());
			stringBuilder.Append(WebLayoutHelper.EndTable());
			stringBuilder.Append(WebLayoutHelper.EndLayout());
			stringBuilder.Append("</detail></Form>");
			AppendLayoutsUsedInUserRegion(stringBuilder, node);
			stringBuilder.Append("</GxMultiForm>");
			return stringBuilder.ToString();
		}

		// Copies the whole Form element for each html element inside the user region, looked up by
		// its formId across the source document, so the forms the region points at stay in the
		// output next to the layout form.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node == null)
			{
				return;
			}
			foreach (XmlNode item in node.SelectNodes(".//html"))
			{
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + item.Attributes["formId"].Value + "]").OuterXml);
			}
		}

		// In a multiple-occurrence layout, the Selected variable must appear somewhere on the
		// form. When it is found neither in the user region's data elements nor in any referenced
		// HTML form, a label-less cell holding it is added here; with a null container there is
		// nothing to search, so in that case the variable is added. Each UI element child that
		// implements IDynamicLayoutDefinitionNode then appends its own unused controls, given the
		// container and forms to check against.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);
			if (this.LayoutType == DynamicLayoutTypeEnum.MultipleOccurence && (contentContainer == null || contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null))
			{
				bool anySelectedVariableNodeFound = htmlForms.Any((XmlNode hf) => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null);
				if (!anySelectedVariableNodeFound)
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, dictionary));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			foreach (IDynamicLayoutDefinitionNode definitionNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where((BaseDesignerNode node) => node is IDynamicLayoutDefinitionNode))
			{
				definitionNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html element's formId to its Form element in the owner document; the list
		// is empty when the container is null or holds no html elements.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> list = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode item in contentContainer.SelectNodes(".//html"))
				{
					list.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + item.Attributes["formId"].Value + "\"]"));
				}
			}
			return list;
		}

		// XPath for abstract-form data elements bound to this layout's Selected variable, which is
		// referenced with a leading &.
		public string SelectedVariableXpathSearchExpression => ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";

		// The same match inside an HTML form, where the variable sits in a gxAttribute's AttID.
		public string SelectedVariableHTMLXpathSearchExpression => ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";

		// Locates the user region table by its control name; this table is the root that every
		// transformation below works on.
		public string UserRegionXpathSearchExpression => ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";

		// Locates grid elements carrying the layout's Grid control name, searched beneath the user
		// region.
		public string GridXpathSearchExpression => ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";

		// Parses the web form part's editable content and copies the user region table verbatim
		// when present. A multiple-occurrence layout whose region holds no grid with the Grid
		// control name is rejected with an exception. Otherwise a default region is written and
		// node stays null: an empty responsive table, which in a multiple-occurrence layout
		// contains a grid wrapping an empty GridTable row.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webFormPart.EditableContent);
			node = xmlDocument.SelectSingleNode(UserRegionXpathSearchExpression);
			if (node != null)
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.MultipleOccurence && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}
				sb.Append(node.OuterXml);
				return;
			}
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (this.LayoutType == DynamicLayoutTypeEnum.MultipleOccurence)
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

		// The concrete web form is never produced by this node; only the abstract form carries
		// content, so an empty string is returned.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		// Only a multiple-occurrence layout needs the per-row boolean selection variable, declared
		// under the id "Selected"; other layouts yield nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.MultipleOccurence)
			{
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "Selected");
			}
		}

		// Grid-related events get a stub body only in a multiple-occurrence layout and null
		// otherwise. Start and Refresh always get a placeholder comment naming the method type,
		// while Load gets one only for multiple occurrence. Ids not listed fall through to the
		// base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			string text = method.InternalId;
			switch (text)
			{
			case "HideMultipleActions":
			case "HideSingleActions":
			case "DisplaySingleActions":
			case "DisplayMultipleActions":
			case "DisplayPersistentActions":
			case "UserPagingNext":
			case "UserPagingLast":
			case "UserPagingPrevious":
			case "UserPagingFirst":
			case "UpdatePagingControls":
			case "SubGridSearch":
			case "RefreshGridPanelActions":
			case "SaveGridState":
			case "LoadGridState":
			case "SaveGridSettings":
			case "MultirowItemSelectedSubroutine":
			case "UMultirowItemSelected":
				if (this.LayoutType == DynamicLayoutTypeEnum.MultipleOccurence)
				{
					return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
				}
				return null;
			case "Start":
			case "Refresh":
				return "// LanviRa - Code in this " + method.MethodType.ToString() + " will be included in the final Web Panel. You should delete these comments";
			case "Load":
				if (this.LayoutType == DynamicLayoutTypeEnum.MultipleOccurence)
				{
					return "// LanviRa - Code in this " + method.MethodType.ToString() + " will be included in the final Web Panel. You should delete these comments";
				}
				return null;
			}
			return base.GetMethod(method);
		}

		// Parses the events part source of the owning object, matches the generated events against
		// eventId by InternalId, and returns that event's source, or null when no generated event
		// has the id.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Dictionary<MethodDefAttribute, MethodCode> eventsPartGeneratedEvents = base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			MethodDefAttribute methodDefAttribute = eventsPartGeneratedEvents.Keys.FirstOrDefault((MethodDefAttribute def) => def.InternalId == eventId);
			if (methodDefAttribute == null)
			{
				return null;
			}
			return eventsPartGeneratedEvents[methodDefAttribute].Source;
		}

		// Layout methods declare no parameter list.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Lists the internal name of each UI element child in child order; content nodes refer to
		// these names through their LayoutSlotName.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> list = new List<string>();
			foreach (BaseDesignerNode item in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				list.Add(item.InternalName);
			}
			return list;
		}

		// Returns the first event child whose MethodName equals methodName, or null; unlike
		// GetLayoutDefinitionEventNodes, it expects the events container to exist.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault((BaseDesignerNode n) => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// Yields only the LayoutDefinitionEventNode children, and an empty sequence when the
		// layout has no events container.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode childByType = GetChildByType<LayoutDefinitionEventsNode>();
			if (childByType == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			return childByType.Children.Where((BaseDesignerNode n) => n is LayoutDefinitionEventNode).Select((BaseDesignerNode n) => n as LayoutDefinitionEventNode);
		}

		// Each call works on a freshly parsed copy of the user region, so the layout's stored form
		// is left as it is; the transformed region is returned as XML.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode dynamicLayoutWebFormRoot = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(dynamicLayoutWebFormRoot, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return dynamicLayoutWebFormRoot.OuterXml;
		}

		// Order matters: the grid is configured while it still carries its layout control name,
		// auxiliary variables and content nodes are applied next, and slots without content are
		// removed before names and events are namespaced. UpdateHtmlForms must follow every edit
		// of the HTML forms, since the processor receives each form's XML at that point, and the
		// invisible section is added last, into the abstract form only. The Grid entry of the
		// control map exists only when the content implements a grid, so other content makes that
		// lookup throw.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<string, XmlNode> hTMLFormNodes = GetHTMLFormNodes(node);
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, hTMLFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters());
			ApplyAuxiliarVariableTransformations(node, hTMLFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, hTMLFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, hTMLFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, hTMLFormNodes);
			UpdateHtmlForms(node, hTMLFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		// Collects first and removes afterwards, so the tree is not altered while the searches
		// still run. A slot counts as missing when no content node has a LayoutSlotName equal to
		// its InternalName. For an attributes slot, its tables are dropped from the abstract form
		// and each HTML form, and action slots are handled likewise with the action's own search
		// expressions. For example, an attributes slot "Detail" with no content node of that slot
		// name loses its table everywhere.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			IEnumerable<LayoutDefinitionAttributesNode> childrenByType = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>();
			List<XmlNode> list = new List<XmlNode>();
			foreach (LayoutDefinitionAttributesNode item in childrenByType.Where((LayoutDefinitionAttributesNode atts) => content.GetContentNodes().All((IDynamicLayoutContentNode cn) => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode item2 in node.SelectNodes(item.AttributesTableXpathSearchExpression))
				{
					list.Add(item2);
				}
				foreach (XmlNode value in htmlFormNodes.Values)
				{
					foreach (XmlNode item3 in value.SelectNodes(item.AttributesTableHTMLXpathSearchExpression))
					{
						list.Add(item3);
					}
				}
			}
			foreach (LayoutDefinitionActionNode item5 in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where((LayoutDefinitionActionNode atts) => content.GetContentNodes().All((IDynamicLayoutContentNode cn) => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode item6 in node.SelectNodes(item5.GetAbstractFormSearchExpression()))
				{
					list.Add(item6);
				}
				foreach (XmlNode value2 in htmlFormNodes.Values)
				{
					foreach (XmlNode item7 in value2.SelectNodes(item5.GetHTMLFormSearchExpression()))
					{
						list.Add(item7);
					}
				}
			}
			foreach (XmlNode item8 in list)
			{
				item8.ParentNode.RemoveChild(item8);
			}
		}

		// Attributes and variables that the content reports as invisible, given the variable slots
		// placed on the form, are gathered into one section, named by the content, in a new row of
		// the first grid table. Nothing is added when both lists are empty or the form has no grid
		// table. The row is built as text, parsed into its own document and imported, because a
		// node from another document cannot be appended directly.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> variableSlotsInWebForm = GetVariableSlotsInWebForm();
			IEnumerable<string> enumerable = content.GetInvisibleAttributes(variableSlotsInWebForm);
			IEnumerable<string> enumerable2 = content.GetInvisibleVariables(variableSlotsInWebForm);
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(enumerable) && Jalnora.Common.Collections.Enumerable.IsEmpty(enumerable2))
			{
				return;
			}
			XmlNode xmlNode = node.SelectSingleNode(".//grid/table");
			if (xmlNode != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
				foreach (string item in enumerable)
				{
					stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
					stringBuilder.Append(WebLayoutHelper.Attribute(item));
					stringBuilder.Append(WebLayoutHelper.EndSectionItem());
				}
				foreach (string item2 in enumerable2)
				{
					stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
					stringBuilder.Append(WebLayoutHelper.Variable(item2));
					stringBuilder.Append(WebLayoutHelper.EndSectionItem());
				}
				stringBuilder.Append(WebLayoutHelper.EndSection());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(stringBuilder.ToString());
				xmlNode.AppendChild(xmlNode.OwnerDocument.ImportNode(xmlDocument.DocumentElement, deep: true));
			}
		}

		// Returns the internal names of variable slots whose variable appears in the stored user
		// region or in any HTML form it references. It reads the stored form, not a transformed
		// one, and being an iterator it parses that form again every time the result is
		// enumerated.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
			foreach (LayoutDefinitionVariableNode variableNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null || htmlFormNodes.Values.Any((XmlNode hf) => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return variableNode.InternalName;
				}
			}
		}

		// Every content node transforms the abstract form first and then each HTML form, always
		// with the UI elements node as provider.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode providers = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, providers);
			}
			foreach (XmlNode value in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode2 in contentNodes)
				{
					contentNode2.ApplyTransformationToHtmlForm(value, providers);
				}
			}
		}

		// Throws when the user region has no grid with the Grid control name. The grid is renamed
		// to its generated name and given the SDT collection when one is supplied. Its custom
		// properties are rebuilt in a separate document: existing ones get variable names mapped
		// and the four column counts set, while a grid without them starts from an empty
		// Properties element and gets no column counts.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
		{
			XmlNode xmlNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (xmlNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}
			xmlNode.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(xmlNode, "collection", gridSDTCollection);
			}
			XmlDocument xmlDocument = new XmlDocument();
			if (xmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				// The custom properties are stored as escaped XML text, so each variable is
				// replaced both in its raw form and in its "&amp;" form. For example,
				// "&Selected_X" is also replaced as "&amp;Selected_X".
				string text = xmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> variableName in variableNameMap)
				{
					text = text.Replace(variableName.Key, variableName.Value);
					text = text.Replace(variableName.Key.Replace("&", "&amp;"), variableName.Value.Replace("&", "&amp;"));
				}
				XmlDocument xmlDocument2 = new XmlDocument();
				xmlDocument2.LoadXml(text);
				SetCustomProperty(xmlDocument2, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(xmlDocument2, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(xmlDocument2, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(xmlDocument2, "multi_columns_lg", columnsLarge.ToString());
				xmlDocument.InnerXml = xmlDocument2.OuterXml;
			}
			else
			{
				xmlDocument.InnerXml = "<Properties></Properties>";
			}
			// Sorting is set only for a non-empty orders string, whereas the conditions are always
			// written, even when empty.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(xmlDocument, "ControlOrder", orders);
			}
			SetProperty(xmlDocument, "ControlWhere", conditions);
			// Infinite scrolling is written as 1 or 0, and ScrollBar is set only in that mode: 1
			// when the scroll bar is "Form" and 0 otherwise. For example, "InfiniteScrolling" with
			// scroll bar "Grid" yields InfiniteScrolling 1 and ScrollBar 0, while any other paging
			// mode yields InfiniteScrolling 0 and leaves ScrollBar as found.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(xmlDocument, "InfiniteScrolling", 1.ToString());
				if (scrollBar == "Form")
				{
					SetProperty(xmlDocument, "ScrollBar", 1.ToString());
				}
				else
				{
					SetProperty(xmlDocument, "ScrollBar", 0.ToString());
				}
			}
			else
			{
				SetProperty(xmlDocument, "InfiniteScrolling", 0.ToString());
			}
			// The rebuilt properties go back as serialized XML text, and rows takes maxRows.
			SetXmlProperty(xmlNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", xmlDocument.OuterXml);
			SetXmlProperty(xmlNode, "rows", maxRows.ToString());
			// With a data selector, its reference and the parameters joined by commas are stored,
			// so dataSelectorParameters must not be null then; for parameters "A" and "B" the
			// attribute is "A,B".
			if (dataSelector != null)
			{
				SetXmlProperty(xmlNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(xmlNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}
			UpdateMultirowSelectVariable(xmlNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Updates the Value beside an existing Name equal to propName, or else appends a new
		// Property with Name and Value under the first Properties element found anywhere in the
		// document.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode xmlNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (xmlNode != null)
			{
				xmlNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
				return;
			}
			XmlNode xmlNode2 = customPropDoc.CreateElement("Property");
			XmlNode xmlNode3 = customPropDoc.CreateElement("Name");
			XmlNode xmlNode4 = customPropDoc.CreateElement("Value");
			xmlNode3.InnerText = propName;
			xmlNode4.InnerText = value;
			xmlNode2.AppendChild(xmlNode3);
			xmlNode2.AppendChild(xmlNode4);
			customPropDoc.SelectSingleNode("//Properties").AppendChild(xmlNode2);
		}

		// With row selection on, every reference to Selected within the grid and the HTML forms is
		// pointed at the generated selection variable, and finding none is an error because the
		// selection would have no variable. With it off, each such reference is removed instead.
		// The mapped name comes from AddControlTransformationsForGrids and keeps its leading &.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				string text = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool flag = false;
				XmlNodeList xmlNodeList = node.SelectNodes(SelectedVariableXpathSearchExpression);
				for (int i = 0; i < xmlNodeList.Count; i++)
				{
					xmlNodeList[i].Attributes["attribute"].Value = text;
					flag = true;
				}
				foreach (XmlNode value in htmlFormNodes.Values)
				{
					XmlNodeList xmlNodeList2 = value.SelectNodes(SelectedVariableHTMLXpathSearchExpression);
					for (int j = 0; j < xmlNodeList2.Count; j++)
					{
						xmlNodeList2[j].Attributes["AttID"].Value = text;
						flag = true;
					}
				}
				if (!flag)
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				XmlNodeList xmlNodeList3 = node.SelectNodes(SelectedVariableXpathSearchExpression);
				for (int k = 0; k < xmlNodeList3.Count; k++)
				{
					xmlNodeList3[k].ParentNode.RemoveChild(xmlNodeList3[k]);
				}
				foreach (XmlNode value2 in htmlFormNodes.Values)
				{
					XmlNodeList xmlNodeList4 = value2.SelectNodes(SelectedVariableHTMLXpathSearchExpression);
					for (int l = 0; l < xmlNodeList4.Count; l++)
					{
						xmlNodeList4[l].ParentNode.RemoveChild(xmlNodeList4[l]);
					}
				}
			}
		}

		// WebFormNode serves here as the HTML form processor; as in GetGridAbstractWebForm, a
		// fresh copy of the user region is transformed and returned.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode dynamicLayoutWebFormRoot = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, dynamicLayoutWebFormRoot, methodNameMap);
			return dynamicLayoutWebFormRoot.OuterXml;
		}

		// Detail layouts skip the grid setup, the removal of unfilled slots and the invisible
		// section; the remaining steps keep the grid path's order, with UpdateHtmlForms last. The
		// four maps are filled by position, so dictionary2 receives the variable names and the
		// local named variableNameMap receives the variable-as-control entries.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			GetChildByType<LayoutDefinitionUIElementsNode>();
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, dictionary, dictionary2, variableNameMap, dictionary3);
			Dictionary<string, XmlNode> hTMLFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, hTMLFormNodes, dictionary3);
			ApplyInstanceTransformations(node, hTMLFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, dictionary, layoutEventsMap, hTMLFormNodes);
			UpdateHtmlForms(node, hTMLFormNodes, processor);
		}

		// Keys and values are variable references with a leading &, as built by
		// AddControlTransformationsForAuxiliaryVariables; data elements in the abstract form and
		// gxAttribute elements in the HTML forms are rewritten by exact match.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> item in auxiliarVariablesMap)
			{
				XmlNodeList xmlNodeList = node.SelectNodes($".//data[@attribute=\"{item.Key}\"]");
				for (int i = 0; i < xmlNodeList.Count; i++)
				{
					xmlNodeList[i].Attributes["attribute"].Value = item.Value;
				}
			}
			foreach (XmlNode value in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> item2 in auxiliarVariablesMap)
				{
					XmlNodeList xmlNodeList2 = value.SelectNodes($".//gxAttribute[@AttID=\"{item2.Key}\"]");
					for (int j = 0; j < xmlNodeList2.Count; j++)
					{
						xmlNodeList2[j].Attributes["AttID"].Value = item2.Value;
					}
				}
			}
		}

		// Replaces layout names with generated ones by exact attribute match: controlName and
		// onClickEvent in the abstract form, and eventGX, Event, ControlName and id in each HTML
		// form. The keys are placed inside double-quoted XPath literals.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> item in controlNameMap)
			{
				XmlNodeList xmlNodeList = node.SelectNodes($"//*[@controlName=\"{item.Key}\"]");
				for (int i = 0; i < xmlNodeList.Count; i++)
				{
					WebLayoutHelper.SetProperty(xmlNodeList[i], "controlName", item.Value);
				}
			}
			foreach (KeyValuePair<string, string> item2 in layoutEventsMap)
			{
				XmlNodeList xmlNodeList2 = node.SelectNodes($"//*[@onClickEvent=\"{item2.Key}\"]");
				for (int j = 0; j < xmlNodeList2.Count; j++)
				{
					WebLayoutHelper.SetProperty(xmlNodeList2[j], "onClickEvent", item2.Value);
				}
			}
			foreach (XmlNode value in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> item3 in layoutEventsMap)
				{
					XmlNodeList xmlNodeList3 = value.SelectNodes($"//*[@eventGX=\"{item3.Key}\"]");
					for (int k = 0; k < xmlNodeList3.Count; k++)
					{
						WebLayoutHelper.SetProperty(xmlNodeList3[k], "eventGX", item3.Value);
					}
					XmlNodeList xmlNodeList4 = value.SelectNodes($"//*[@Event=\"{item3.Key}\"]");
					for (int l = 0; l < xmlNodeList4.Count; l++)
					{
						WebLayoutHelper.SetProperty(xmlNodeList4[l], "Event", item3.Value);
					}
				}
				foreach (KeyValuePair<string, string> item4 in controlNameMap)
				{
					XmlNodeList xmlNodeList5 = value.SelectNodes($"//*[@ControlName=\"{item4.Key}\"]");
					for (int m = 0; m < xmlNodeList5.Count; m++)
					{
						WebLayoutHelper.SetProperty(xmlNodeList5[m], "ControlName", item4.Value);
					}
				}
				foreach (KeyValuePair<string, string> item5 in controlNameMap)
				{
					XmlNodeList xmlNodeList6 = value.SelectNodes($"//*[@id=\"{item5.Key}\"]");
					for (int n = 0; n < xmlNodeList6.Count; n++)
					{
						WebLayoutHelper.SetProperty(xmlNodeList6[n], "id", item5.Value);
					}
				}
			}
		}

		// Registers each HTML form's inner XML with the processor and writes the returned id into
		// the matching html element, so the element points at the registered copy rather than at
		// the source form. Any later change to the source Form element does not reach the
		// processor.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> htmlFormNode in htmlFormNodes)
			{
				XmlNode xmlNode = node.SelectSingleNode(".//html[@formId=\"" + htmlFormNode.Key + "\"]");
				int num = processor.AddHTMLFormSection(htmlFormNode.Value.InnerXml);
				xmlNode.Attributes["formId"].Value = num.ToString();
			}
		}

		// Maps each html element's formId to its Form element in the same document, so edits made
		// through the map land in that document. Two html elements with the same formId make Add
		// throw.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> dictionary = new Dictionary<string, XmlNode>();
			XmlNodeList xmlNodeList = node.SelectNodes(".//html");
			for (int i = 0; i < xmlNodeList.Count; i++)
			{
				dictionary.Add(xmlNodeList[i].Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + xmlNodeList[i].Attributes["formId"].Value + "\"]"));
			}
			return dictionary;
		}

		// Rewrites event source written for the layout into the generated panel's names in four
		// regex passes: bare words through the control map, an &variable followed by a web control
		// property through the variable-as-control map, remaining &variables through the variable
		// map, and Do calls through the content's method map. The property pass runs before the
		// plain-variable pass, which could otherwise rename the variable first. Conditional slots
		// the content does not need are removed last.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			Dictionary<string, string> methodNameTransformationMap = content.GetMethodNameTransformationMap(this);
			string text = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			text = Regex.Replace(text, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			text = Regex.Replace(text, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameTransformationMap).Evaluator);
			text = RemoveUnneededSlots(text, content);
			return text;
		}

		// Only content implementing a grid has slots removed; other source passes through
		// unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			return eventSource;
		}

		// Drops the GridHasRowSelection slot when the content has no row selection and the
		// GridHasGridAssociatedActions slot when it has no actions; when both are present, the
		// text is returned as given.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string text = eventSource;
			if (!content.HasRowSelection())
			{
				text = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", text);
			}
			if (!content.HasActions())
			{
				text = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", text);
			}
			return text;
		}

		// An overload for callers that need no separate auxiliary map; auxiliary variables still
		// reach variableNameMap, because the other overload copies them in.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// Fills the maps in a fixed order: the user region, the grid, the content nodes, then the
		// auxiliary variables, which are also copied into variableNameMap. Explicit entries go
		// first so the later passes over the stored form, which fill only names not yet mapped,
		// never override them. The maps should start empty, since Add throws on a key already
		// present, for example an auxiliary variable a content node has already mapped.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			GetChildByType<LayoutDefinitionUIElementsNode>();
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (KeyValuePair<string, string> item in auxiliarVariablesMap)
			{
				variableNameMap.Add(item.Key, item.Value);
			}
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// Maps the layout grid to the content's grid control and the layout Selected variable to
		// the content's multirow selection variable; both variable names carry a leading &.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		// Each content node adds its own controls and variables, resolving its slot against the UI
		// elements node.
		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
			{
				contentNode.AddControlsToTransformationMap(layoutDefinitionUIElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Maps every auxiliary variable to the generated panel's name for it; indexer assignment
		// lets a repeated name overwrite rather than throw.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable auxiliarVariable in GetAuxiliarVariables())
			{
				variableNameMap["&" + auxiliarVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name);
			}
		}

		// Any element in the stored form with a non-empty controlName that is still unmapped gets
		// the generated-panel name the content derives from it.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode item in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(item.Attributes["controlName"].Value))
				{
					controlNameMap[item.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(item.Attributes["controlName"].Value);
				}
			}
		}

		// For HTML forms, ControlName values are mapped through the content, while id values are
		// prefixed with the parent's internal name and an underscore: parent "Root" and id "btn"
		// give "Root_btn". The ContainsKey checks keep names already mapped, such as the grid or
		// the user region, and when the form has no html element nothing is added.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			XmlNodeList xmlNodeList = dynLayoutForm.SelectNodes(".//html");
			for (int i = 0; i < xmlNodeList.Count; i++)
			{
				foreach (XmlNode item in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(item.Attributes["ControlName"].Value))
					{
						controlNameMap[item.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(item.Attributes["ControlName"].Value);
					}
				}
				foreach (XmlNode item2 in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(item2.Attributes["id"].Value))
					{
						controlNameMap[item2.Attributes["id"].Value] = Parent.InternalName + "_" + item2.Attributes["id"].Value;
					}
				}
			}
		}

		// Splits the class of the first grid table on spaces and drops empty pieces, so "a  b"
		// yields "a" and "b"; a missing or empty class yields an empty sequence.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode xmlNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (xmlNode != null && xmlNode.Attributes != null && xmlNode.Attributes["class"] != null)
			{
				string value = xmlNode.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(value))
				{
					return from c in value.Split(new char[1]
						{
							' '
						})
						select c.Trim() into c
						where !string.IsNullOrEmpty(c)
						select c;
				}
			}
			return Enumerable.Empty<string>();
		}

		// Builds the full name maps and looks up the first grid table's controlName in them, so
		// that table must exist and carry a mapped controlName; a null or unmapped name makes the
		// indexer throw.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string value = null;
			XmlNode xmlNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (xmlNode != null && xmlNode.Attributes["controlName"] != null)
			{
				value = xmlNode.Attributes["controlName"].Value;
			}
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			return controlNameMap[value];
		}

		// Auxiliary variables are the object's variables that are neither standard nor among those
		// the layout generated last time.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			List<string> layoutGeneratedVariables = base.LastGeneratedVariables();
			return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where((Variable var) => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		// Parses the web form part on every call, so each caller gets an independent document to
		// edit; returns null when the user region table is absent.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return xmlDocument.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// The same find-or-append as SetCustomProperty, but a new Property is appended only under
		// a root Properties element, and its values are set after the elements are attached.
		private static void SetProperty(XmlDocument doc, string propName, string propValue)
		{
			XmlNode xmlNode = doc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (xmlNode != null)
			{
				xmlNode.InnerText = propValue;
				return;
			}
			XmlNode xmlNode2 = doc.CreateNode(XmlNodeType.Element, "Property", null);
			XmlNode xmlNode3 = doc.CreateNode(XmlNodeType.Element, "Name", null);
			XmlNode xmlNode4 = doc.CreateNode(XmlNodeType.Element, "Value", null);
			xmlNode2.AppendChild(xmlNode3);
			xmlNode2.AppendChild(xmlNode4);
			doc.SelectSingleNode("/Properties").AppendChild(xmlNode2);
			xmlNode3.InnerText = propName;
			xmlNode4.InnerText = propValue;
		}

		// Creates the attribute when it is missing so the assignment below always has a target.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] == null)
			{
				XmlAttribute xmlAttribute = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(xmlAttribute);
			}
			node.Attributes[name].Value = value;
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
