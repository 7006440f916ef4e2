/*
 * Builds and rewrites the XML forms of a dynamic layout designer node. The class attributes
 * declare the methods, controls and the Selected variable the layout exposes, and GetMethod and
 * the name lookups use the same ids. GetAbstractWebForm wraps the layout's user region and an
 * unused-items row into a GxMultiForm document. When a layout is applied to content, the
 * Apply*Transformations methods reparse the user region from the web form part. They build
 * control, variable and event name maps from the content, rewrite the XML and its HTML forms in a
 * fixed order, and then hand each HTML form to a processor for a new id. GetMappedSource applies
 * the same maps to event source text with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The attributes declare the layout's method, control and variable ids, each with a visibility
	// and a name template. GetMethod switches on these method ids. The control ids "Grid",
	// "GridTable", "UserRegion", "UnusedItemsSection" and "MainTable" and the variable id
	// "Selected" are what GetControlNameFromId and GetVariableNameFromId are called with below.
	[MethodDef("HideMultipleActions", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("Load", MethodType_Enum.Included, MethodVisibilityType_Enum.Private, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Included, MethodVisibilityType_Enum.Private, "Refresh", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'SaveGridState({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'U_Search({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'HideSingleActions({InternalName})'", true)]
	[ControlDef("UserRegion", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "UserRegion", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
	[ControlDef("Grid", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "GridTable", true)]
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Included, MethodVisibilityType_Enum.Private, "Start", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'U_PagingFirst({InternalName})'", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.NonAccesible, "Selected_{InternalName}", true)]
	[ControlDef("MainTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.NonAccesible, "MainTable_{InternalName}", false)]
    [MethodDef("UserPagingLast", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Grid, MethodVisibilityType_Enum.Public, "'ProcessSelection({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{   
		public override string InternalCaption
		{
			// An empty or null Title falls back to the base caption, so Title "" shows the same
			// caption as no Title at all.
			get	{ return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
		}

		// The value is kept in the property bag under the key "WebFormGenerator".
		// IsVisibleProperty hides it in the property grid, and GetDefaultValue supplies its
		// default from the model's responsive web form setting.
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[System.ComponentModel.Category("Web Form Generation")]  
		[System.ComponentModel.DefaultValue(WebFormGenerators_Enum.Bootstrap)]
		[NodePropertyDefinition]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get	{ return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set	{ SetPropertyValue("WebFormGenerator", value); }
		}

		// The base resolver is asked first. Only "WebFormGenerator" is resolved here, and any
		// other property name that reaches this method throws a WebPanelDesignerException carrying
		// the name and this node's Path.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if(propertyName == "WebFormGenerator")
			{
				bool isWebFormResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
				// A responsive model gets the Bootstrap generator; any other model gets Simple.
				value = isWebFormResponsive?WebFormGenerators_Enum.Bootstrap:WebFormGenerators_Enum.Simple;
				return true;
			}

			throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Only the WebFormGenerator property is hidden; every other property name, including
		// unknown ones, reports visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "WebFormGenerator")
				return false;
			return true;
		}
	


		protected override bool InternalValidateData(OutputMessages output)
		{
			bool success = true;
			// The && short-circuits, so a layout with no components gets only the components
			// warning and the location check is not run.
			success = success && ValidateComponentsPresence(output);
			success = success && ValidateObjectLocation(output);
			return success;
		}

		// Walks up the parent chain from the layout's KB object until it reaches the key of the
		// "DesignerLayouts" folder. If the model has no such folder, the check is skipped.
		// Reaching a null parent first adds an error positioned at this node. The method returns
		// true on every path, so the message in output is its only result.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject objectToValidate = this.FormDesignerPart.KBObject;
			Folder layoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts")) as Folder;

			if (layoutsFolder == null)
				return true;

			// The comparison is by Key, so the loop also ends immediately when the object itself
			// is the folder.
			while (objectToValidate.Key != layoutsFolder.Key)
			{
				objectToValidate = objectToValidate.Parent;
				if(objectToValidate == null)
				{
					output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
					return true;
				}
			}

			return true;
		}

		private bool ValidateComponentsPresence(OutputMessages output)
		{
			// A missing UI elements node and a UI elements node with zero children both count as
			// no components.
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
				// Returning false stops InternalValidateData before the location check.
				return false;
			}
			return true;
		}
		// The document holds form 1 of type layout. Its MainTable has two rows: the user region in
		// the first and the unused items section in the second. The Form elements used by HTML
		// controls inside the user region are appended after the detail form.
		// AppendDynamicLayoutContent must run first because the container node it returns feeds
		// both later steps.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// rootId "1" points at the Form with id "1" opened in the same string, which holds the
			// layout detail.
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			XmlNode contentContainer;
			// contentContainer stays null when the web form has no UserRegion table. In that case
			// a generated skeleton is written instead, and no HTML forms are appended.
			AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
 			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, webFormPart, contentContainer);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");
			AppendLayoutsUsedInUserRegion(sb, contentContainer);
            sb.Append("</GxMultiForm>");
			return sb.ToString();
		}

		// For each html element under the user region, the Form with the matching id is looked up
		// anywhere in the owner document and its full XML is copied. A null node appends nothing.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node == null)
				return;

			foreach (XmlNode curHtmlControl in node.SelectNodes(".//html"))
			{
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + curHtmlControl.Attributes["formId"].Value + "]").OuterXml);
			}
		}

		// Writes the second MainTable row. For table layouts, the Selected variable gets a
		// label-less cell here only when the user region does not already use it, either as a data
		// element or inside one of its HTML forms. Each UI element child then appends its own
		// unused controls, given the container and the HTML forms so it can test presence the same
		// way.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

			if (this.LayoutType == DynamicLayoutTypeEnum.TableLayout)
			{
				// A null container means the skeleton grid was generated. In that case Selected is
				// always added here, because nothing in the user region can reference it.
				if (contentContainer == null ||
					(contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
					 !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)))
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> unusedItemTableAttributes = new Dictionary<string, object>();
					unusedItemTableAttributes["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, unusedItemTableAttributes));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}

			// Only children implementing IDynamicLayoutDefinitionNode take part; other UI element
			// children contribute nothing to the unused section.
			using (IEnumerator<BaseDesignerNode> uiElementsChildren = GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode).GetEnumerator())
			{
				while (uiElementsChildren.MoveNext())
				{
					((IDynamicLayoutDefinitionNode)uiElementsChildren.Current).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
				}
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Returns one entry per html element under the container, in document order, each the Form
		// whose id equals that element's formId. A null container gives an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlChildren = new List<XmlNode>();
			
			if(contentContainer != null)
				foreach(XmlNode curHtmlControl in contentContainer.SelectNodes(".//html"))
				{
					htmlChildren.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + curHtmlControl.Attributes["formId"].Value + "\"]"));
				}

			return htmlChildren;
		}

		// The "&" prefix is how a variable reference appears in a data element's attribute value.
		// For example, if the Selected id resolves to "Selected_Orders", the expression is
		// .//data[@attribute="&Selected_Orders"].
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// HTML forms reference variables through gxAttribute elements and their AttID attribute
		// rather than data/@attribute, so a separate expression is needed for them.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// Finds the table whose controlName is the generated UserRegion name.
		// GetDynamicLayoutWebFormRoot and AppendDynamicLayoutContent both locate the layout
		// content through it.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
			}
		}

		public string GridXpathSearchExpression
		{
			get
			{
				return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";
			}
		}


		// Parses the given part's editable content. If the user region exists, it is copied
		// verbatim, but a table layout must contain the generated grid inside it or
		// GridNotFoundInLayout is thrown. Otherwise a skeleton is emitted: a responsive UserRegion
		// table with one cell, holding, for table layouts only, a grid whose GridTable has a
		// single empty row. The out node is null in the skeleton case.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument formXmlDoc = new XmlDocument();
			formXmlDoc.LoadXml(webFormPart.EditableContent);

			node = (XmlNode)formXmlDoc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.TableLayout && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new Exception.WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}

				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				if (this.LayoutType == DynamicLayoutTypeEnum.TableLayout)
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
		
		
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string for any part; the layout's form content comes from
			// GetAbstractWebForm.
			return string.Empty;
		}

		// Yields a single Boolean variable under the "Selected" id for table layouts and nothing
		// for other layout types. Being an iterator, it creates the Variable only when enumerated.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.TableLayout)
			{
				Variable selectedVar = new Variable(varPart);
				selectedVar.Type = eDBType.Boolean;
				yield return new FormVariable(selectedVar, "Selected");
			}
		}


		// Returns the placeholder body for each declared method. Start and Refresh always get an
		// inclusion comment. Load gets one only for table layouts. The grid methods get a one-line
		// stub for table layouts and null otherwise. Any id not listed is resolved by the base
		// class.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "Start":
				case "Refresh":
					// {0} is the method's MethodType, so for Start the text names the Included
					// type.
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.TableLayout)
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					return null;
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
				case "HideSingleActions":
				case "HideMultipleActions":
				case "RefreshGridPanelActions":
				case "UpdatePagingControls":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "SubGridSearch":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
					if (this.LayoutType == DynamicLayoutTypeEnum.TableLayout)
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					return null;
				default:
					return base.GetMethod(method);
			}
        }


        // Reparses the KB object's current Events part source on every call, lets the base class
        // group the parsed fragments by method definition, and returns the source of the first
        // definition whose InternalId equals eventId. An id with no generated event gives null.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            Jalnora.Common.Collections.BaseCollection<CodeFragment> codeFragments;
            Dictionary<MethodDefAttribute, MethodCode> evtSources;
            MethodDefAttribute evtMethodDef;

            codeFragments = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            evtSources = base.GetEventsPartGeneratedEvents(codeFragments);

            evtMethodDef = evtSources.Keys.FirstOrDefault(def => def.InternalId == eventId);

            if (evtMethodDef != null)
            {
                return evtSources[evtMethodDef].Source;
            }
			return null;
		}

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Null for every method, so no parameter list is generated for any of them.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // User-written parameters are never kept, whatever the method.
            return false;
        }

		// One field per UI elements child, in child order, named by its InternalName. Children of
		// every node type are included.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> fields = new List<string>();

			foreach (BaseDesignerNode curNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				fields.Add(curNode.InternalName);
			}

			return fields;
		}

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Matches MethodName exactly and returns the first match, or null when no event node
			// has that name.
			BaseDesignerNode beginSet = this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName);
			return beginSet as LayoutDefinitionEventNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			// A layout without an events node yields an empty sequence instead of failing.
			// Otherwise the filter is lazy and reads the children each time it is enumerated.
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			if(eventsNode == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		// Works on a fresh parse of the KB object's own web form, so the stored layout is left
		// unchanged. The returned XML is only the transformed user region table, not a whole
		// GxMultiForm document.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, 
			int maxRows, 
			string sdtCollection, 
			bool shouldIncludeRowSelection, 
			Dictionary<string, string> methodNameMap)
		{
			XmlNode node;
			//We begin by building the web layout content that will translate into the abstract form. We do it on the XmlNode object level
			node = this.GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return node.OuterXml;
		}

		// The order matters. Name maps are built once and shared. The grid step looks up the
		// mapped grid name, so the content must implement a grid or that lookup throws
		// KeyNotFoundException. Unfilled slots are removed while their layout names are still in
		// place. Renaming comes before UpdateHtmlForms so the processor receives renamed HTML. The
		// invisible section is appended last inside the grid table.
		public void ApplyGridTransformations(XmlNode node,
			string gridSDTCollection, string orders, string conditions, int maxRows, 
			bool shouldIncludeRowSelection,
			Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<string, XmlNode> htmlFormNodes;
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;
			Dictionary<string, string> auxiliarVariablesMap;

			// Keys are the original formId values, captured before UpdateHtmlForms replaces them.
			// The values are Form nodes in the same document, so every later edit to them is what
			// finally reaches the processor.
			htmlFormNodes = this.GetHTMLFormNodes(node);
			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();
			auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			ApplyGridSpecificTransformations(node,
				controlNameMap[this.GetControlNameFromId("Grid")],
				gridSDTCollection, htmlFormNodes, orders,
				conditions,
				maxRows,
				shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
			// Auxiliary variables are renamed before the content nodes run their own
			// transformations over the same XML.
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			// Removal uses definition-level XPaths, so it must run before
			// AddNamespaceToControlNamesAndEvents renames the controls they match.
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		// Attribute and action definitions whose InternalName matches no content node's
		// LayoutSlotName lose their XML in the user region and in every HTML form. For example,
		// with definition slots A and B and content filling only A, B's table is removed. Nodes
		// are collected first and removed afterwards, so the XmlNodeLists being iterated are not
		// changed during the loops.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			IEnumerable<LayoutDefinitionAttributesNode> attributesNodes;

			// The query is lazy and calls content.GetContentNodes() once per definition node while
			// the foreach below runs.
			attributesNodes = from atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
							  where content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)
							  select atts;

			foreach (LayoutDefinitionAttributesNode curToRemove in attributesNodes)
			{
				foreach (XmlNode curXmlAtt in node.SelectNodes(curToRemove.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(curXmlAtt);
				}

				foreach (XmlNode curHtmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode curHtmlAtt in curHtmlForm.SelectNodes(curToRemove.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(curHtmlAtt);
					}
				}
			}

			IEnumerable<LayoutDefinitionActionNode> actionNodes;
			actionNodes = from atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
						  where content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)
						  select atts;

			foreach (LayoutDefinitionActionNode curToRemove in actionNodes)
			{
				foreach (XmlNode curXmlAtt in node.SelectNodes(curToRemove.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(curXmlAtt);
				}

				foreach (XmlNode curHtmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode curHtmlAtt in curHtmlForm.SelectNodes(curToRemove.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(curHtmlAtt);
					}
				}
			}

			//Now remove them.
			foreach (XmlNode curNodeToRemove in nodesToRemove)
			{
				// Each collected node is detached from its own parent, whether it came from the
				// main form or from an HTML form.
				curNodeToRemove.ParentNode.RemoveChild(curNodeToRemove);
			}
		}

		// Asks the content for attributes and variables that must exist but stay hidden, passing
		// the variable slots the form already shows. If both lists are empty or the form has no
		// grid/table, nothing changes. Otherwise one row holding a "Section_Invisible" section is
		// appended as the last row of the grid table: attributes first, then variables, one
		// section item each.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> invisibleAttributes, invisibleVariables, variableSlotsInWebForm;
			XmlNode gridTableNode;
			StringBuilder sb;
			XmlDocument doc;

			// This reads a fresh copy of the stored form, so the slot names are the layout's own,
			// not the renamed ones in node.
			variableSlotsInWebForm = GetVariableSlotsInWebForm();

			invisibleAttributes = content.GetInvisibleAttributes(variableSlotsInWebForm);

			invisibleVariables = content.GetInvisibleVariables(variableSlotsInWebForm);

			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
				return;

			gridTableNode = (XmlNode)node.SelectSingleNode(".//grid/table");
			if (gridTableNode == null)
				return;


			sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

			foreach (string curInvisibleAttribute in invisibleAttributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(curInvisibleAttribute));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			foreach (string curInvisibleVariable in invisibleVariables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(curInvisibleVariable));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The row is built as text, then parsed into its own document.
			doc = new XmlDocument();
			doc.LoadXml(sb.ToString());
			// ImportNode is required because XmlNode.AppendChild rejects a node that belongs to a
			// different XmlDocument.
			gridTableNode.AppendChild(gridTableNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

		/// <summary>
		/// Obtains the names of the layout variables that are referenced in the layout's web form or in its HTML forms.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode dynLayoutWebForm;
			Dictionary<string, XmlNode> htmlFormNodes;

			//Obtain the variables that are referenced in the web layout's user region.
			dynLayoutWebForm = GetDynamicLayoutWebFormRoot();
			// This uses the stored layout form, not the node being transformed, so the names found
			// are the definition names from before any mapping. The method is an iterator and
			// redoes this parse each time it is enumerated.
			htmlFormNodes = GetHTMLFormNodes(dynLayoutWebForm);

			// A variable slot counts when it appears either directly in the user region or in any
			// of its HTML forms.
			foreach (LayoutDefinitionVariableNode curInvisibleSectionVariable in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (dynLayoutWebForm.SelectSingleNode(curInvisibleSectionVariable.VariableXpathSearchExpression) != null ||
					htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(curInvisibleSectionVariable.VariableHTMLXpathSearchExpression) != null))
				{
					yield return curInvisibleSectionVariable.InternalName;
				}
			}
		}

		// Each content node transforms the main form first. Then, for every HTML form, all content
		// nodes run again against that form. contentNodes is therefore enumerated once plus once
		// per HTML form.
		void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementDef;

			uiElementDef = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode curNode in contentNodes)
			{
				curNode.ApplyTransformation(node, uiElementDef);
			}

			foreach (XmlNode curHtmlFormNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode curNode in contentNodes)
				{
					curNode.ApplyTransformationToHtmlForm(curHtmlFormNode, uiElementDef);
				}
			}
		}

		// Throws if the form has no grid under the layout's grid name. Otherwise it renames the
		// grid, sets its collection when one is given, and rebuilds the custom properties with
		// renamed variables and the four column counts. It then sets ControlOrder only for a
		// non-empty order, sets ControlWhere and rows on every call, and finally adds or strips
		// the Selected variable.
		private void ApplyGridSpecificTransformations(XmlNode node,
			string gridControlName,
			string gridSDTCollection,
			Dictionary<string, XmlNode> htmlFormNodes,
			string orders,
			string conditions,
			int maxRows,
			bool shouldIncludeRowSelection,
			int columnsExtraSmall,
			int columnsSmall,
			int columnsMedium,
			int columnsLarge,
			Dictionary<string, string> variableNameMap)
		{
			var gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);

			if (gridNode == null)
			{
				throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}

			// After this rename, the later namespace pass no longer finds the grid under its
			// layout name.
			gridNode.Attributes["controlName"].Value = gridControlName;

			if (gridSDTCollection != null)
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

			XmlDocument propertiesDoc = new XmlDocument();
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string xmlToLoad = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// For example, a pair "&Sel"→"&IsSel" turns both "&Sel" and "&amp;Sel" in the
				// stored text into "&IsSel" and "&amp;IsSel".
				foreach (var pair in variableNameMap)
				{
					xmlToLoad = xmlToLoad.Replace(pair.Key, pair.Value);
					// Each name is replaced twice because the custom properties are stored as
					// escaped XML inside an attribute value, where a variable can show up either
					// with a bare & or as &amp;.
					xmlToLoad = xmlToLoad.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}

				XmlDocument customPropDoc = new XmlDocument();
                customPropDoc.LoadXml(xmlToLoad);
                // Column counts are written as decimal strings. An existing multi_columns_* entry
                // is overwritten; a missing one is appended.
                SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());
                propertiesDoc.InnerXml = customPropDoc.OuterXml;
			}
			else
				propertiesDoc.InnerXml = "<Properties></Properties>";

			if (!String.IsNullOrEmpty(orders))
			{
                SetProperty(propertiesDoc, "ControlOrder", orders);
            }

			SetProperty(propertiesDoc, "ControlWhere", conditions);
			// The whole properties document is serialized back into the grid attribute, creating
			// the attribute if it is missing.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", propertiesDoc.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

        // Updates the Value of the Property whose Name text equals propName. A matched Property
        // must have a Value child. When no Property matches, a new Property with Name and Value is
        // appended under the first Properties element found.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode existingProperty, propValue, propName_node, propNode;

            existingProperty = (XmlNode)customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (existingProperty != null)
            {
                propValue = (XmlNode)existingProperty.ParentNode.SelectSingleNode("./Value");
                propValue.InnerText = value;
                return;
            }

            propNode = (XmlNode)customPropDoc.CreateElement("Property");
            //Name
            propName_node = (XmlNode)customPropDoc.CreateElement("Name");
            //Value
            propValue = (XmlNode)customPropDoc.CreateElement("Value");
            propName_node.InnerText = propName;
            propValue.InnerText = value;
            propNode.AppendChild(propName_node);
            propNode.AppendChild(propValue);
            customPropDoc.SelectSingleNode("//Properties").AppendChild(propNode);
        }

		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			// The rename uses the entry AddControlTransformationsForGrids stores under "&" plus
			// the Selected name. That entry exists only for grid content, otherwise the lookup
			// throws KeyNotFoundException.
			if (shouldIncludeRowSelection)
			{
				//we will need to replace it by its actual definition.
				string selectedVarNameInAbstract = variableNameMap["&" + GetVariableNameFromId("Selected")];
				// Turns true when any data or gxAttribute reference is renamed. If none is found
				// in the main form or any HTML form, row selection is impossible and an exception
				// names the KB object.
				bool selectedVarExists = false;

				foreach (XmlNode curAbstractSelectedNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					curAbstractSelectedNode.Attributes["attribute"].Value = selectedVarNameInAbstract;
					selectedVarExists = true;
				}

				foreach (XmlNode curHtmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode curAbstractSelectedNode in curHtmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						curAbstractSelectedNode.Attributes["AttID"].Value = selectedVarNameInAbstract;
						selectedVarExists = true;
					}
				}

				if(!selectedVarExists)
					throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
			}
			else
			{
				// Without row selection, the data and gxAttribute elements for Selected are
				// removed outright, so the generated form shows no checkbox.
				foreach (XmlNode curAbstractSelectedNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					curAbstractSelectedNode.ParentNode.RemoveChild(curAbstractSelectedNode);
				}

				foreach (XmlNode curHtmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode curAbstractSelectedNode in curHtmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						curAbstractSelectedNode.ParentNode.RemoveChild(curAbstractSelectedNode);
					}
				}
			}
		}


		// The web form node serves as the HTML form processor. As in the grid path, a fresh parse
		// of the stored form is transformed and only the user region XML is returned.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node;
			//We begin by building the web layout content that will translate into the abstract form. We do it on the XmlNode object level
			node = this.GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			return node.OuterXml;
		}

		// Follows the grid path without the grid, slot-removal and invisible-section steps. Maps
		// come first, then the HTML forms are captured under their original ids, then auxiliary,
		// instance and name rewriting. UpdateHtmlForms runs last so the processor gets fully
		// renamed HTML.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node,
			Dictionary<string, string> layoutEventsMap)
		{
            Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;
			Dictionary<string, string> auxiliarVariablesMap;
			Dictionary<string, XmlNode> htmlFormNodes;

			LayoutDefinitionUIElementsNode uiElementDef = GetChildByType<LayoutDefinitionUIElementsNode>();

            controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();
			auxiliarVariablesMap = new Dictionary<string, string>();


			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
			htmlFormNodes = this.GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Keys and values already carry the "&" prefix, so ".//data[@attribute="&Total"]" matches
		// a reference to the Total variable directly. The same renames are applied to
		// gxAttribute/@AttID in every HTML form.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var pair in auxiliarVariablesMap)
			{
				string curXpath = string.Format(".//data[@attribute=\"{0}\"]", pair.Key);

				foreach (XmlNode curAbstractSelectedNode in node.SelectNodes(curXpath))
				{
					curAbstractSelectedNode.Attributes["attribute"].Value = pair.Value;
				}
			}

			foreach (XmlNode curHtmlFormNode in htmlFormNodes.Values)
			{
				foreach (var pair in auxiliarVariablesMap)
				{
					string curXpath = string.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key);
					foreach (XmlNode curAbstractSelectedNode in curHtmlFormNode.SelectNodes(curXpath))
					{
						curAbstractSelectedNode.Attributes["AttID"].Value = pair.Value;
					}
				}
			}
		}

		// Every XPath here starts with "//", so it searches the whole owner document, not only the
		// node or form passed in. The main form gets controlName and onClickEvent renamed. Each
		// HTML form pass renames eventGX, Event, ControlName and id. Matches are by exact
		// attribute value.
		void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string,string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (var pair in controlNameMap)
			{
				string xpath = string.Format("//*[@controlName=\"{0}\"]", pair.Key);
				foreach (XmlNode curNode in node.SelectNodes(xpath))
				{
					WebLayoutHelper.SetProperty(curNode, "controlName", pair.Value);
				}
			}

			foreach (var pair in layoutEventsMap)
			{
				string xpath = string.Format("//*[@onClickEvent=\"{0}\"]", pair.Key);
				foreach (XmlNode curNode in node.SelectNodes(xpath))
				{
					WebLayoutHelper.SetProperty(curNode, "onClickEvent", pair.Value);
				}
			}

			foreach (XmlNode curHtmlFormNode in htmlFormNodes.Values)
			{
				foreach (var pair in layoutEventsMap)
				{
					string xpath = string.Format("//*[@eventGX=\"{0}\"]", pair.Key);
					foreach (XmlNode curNode in curHtmlFormNode.SelectNodes(xpath))
					{
						WebLayoutHelper.SetProperty(curNode, "eventGX", pair.Value);
					}

					xpath = string.Format("//*[@Event=\"{0}\"]", pair.Key);
					foreach (XmlNode curNode in curHtmlFormNode.SelectNodes(xpath))
					{
						WebLayoutHelper.SetProperty(curNode, "Event", pair.Value);
					}
				}

				foreach (var pair in controlNameMap)
				{
					string xpath = string.Format("//*[@ControlName=\"{0}\"]", pair.Key);
					foreach (XmlNode curNode in curHtmlFormNode.SelectNodes(xpath))
					{
						WebLayoutHelper.SetProperty(curNode, "ControlName", pair.Value);
					}
				}
				foreach (var pair in controlNameMap)
				{
					string xpath = string.Format("//*[@id=\"{0}\"]", pair.Key);
					foreach (XmlNode curNode in curHtmlFormNode.SelectNodes(xpath))
					{
						WebLayoutHelper.SetProperty(curNode, "id", pair.Value);
					}
				}

			}
		}

		// For each captured HTML form, the processor receives its inner XML and returns a new form
		// id. The html element that still carries the original formId is then pointed at that id.
		// This must run after every rewrite of the HTML forms, and only once per node, because the
		// lookup depends on the original ids.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var pair in htmlFormNodes)
			{
				int newFormId;
				XmlNode htmlFormXmlNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");

				newFormId = processor.AddHTMLFormSection((pair.Value).InnerXml);

				htmlFormXmlNode.Attributes["formId"].Value = newFormId.ToString();
			}
		}

		// Maps each html element's formId to the Form with that id in the owner document. Two html
		// elements with the same formId make Dictionary.Add throw ArgumentException.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> res;

			res = new Dictionary<string, XmlNode>();

			foreach (XmlNode curHtmlNode in node.SelectNodes(".//html"))
			{
				res.Add(curHtmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + curHtmlNode.Attributes["formId"].Value + "\"]"));
			}

			return res;
		}

		// Rewrites event source in four regex passes. First, words bounded by non-word characters
		// go through the control map. Second, "&var" followed by a listed web control property
		// goes through the variable-as-control map, ignoring case. Third, the remaining "&var"
		// references go through the variable map. Fourth, "Do" followed by a single- or
		// double-quoted name goes through the method map. Grid slots the content does not need are
		// then removed.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			string result;
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;
			Dictionary<string, string> methodNameMap;

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			methodNameMap = content.GetMethodNameTransformationMap(this);

			result = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

			// This pass must come before the plain variable pass; otherwise "&var.Visible" would
			// already carry the variable's new name when the control-property mapping looks it up.
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

			// The captured group includes the quotes, so a call such as Do 'Refresh' is looked up
			// with its quotes.
			result = Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

			result = RemoveUnneededSlots(result, content);
			return result;
		}

		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			// Only grid content has conditional slots removed; any other content returns the
			// source unchanged.
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}

			return eventSource;
		}

		// The two checks are independent. For example, content with actions but no row selection
		// loses only the GridHasRowSelection slot.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string resEvtSource = eventSource;
			if (!content.HasRowSelection())
			{
				resEvtSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", resEvtSource);
			}

			if (!content.HasActions())
			{
				resEvtSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", resEvtSource);
			}

			return resEvtSource;
		}


		// The auxiliary map is local and discarded, but the full overload still copies auxiliary
		// renames into variableNameMap, so callers of this overload get them there.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap;

			auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// The order decides which names win. UserRegion is mapped first, then the grid, the
		// content nodes' own mappings and the auxiliary variables. The form scans last fill only
		// names not yet present. Because the first entries use Add, the maps passed in must be
		// empty or an ArgumentException is thrown.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, 
			Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap,
			Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode uiElementRoot;
			uiElementRoot = GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

			//We need to add the names of the controls that are in the abstract forms, not contained in the content.
			foreach (var pair in auxiliarVariablesMap)
			{
				// Add throws ArgumentException if a content node already mapped the same auxiliary
				// variable name.
				variableNameMap.Add(pair.Key, pair.Value);
			}

			{ //--- DO V. IMPORTANT: <<Don't move the lines in this brackets below this point of code>> if you don't wish to loose several hours of very hard code digging as we did>> IT IS VERY, VERY IMPORTANT>> 07/03/2012
				XmlNode node = this.GetDynamicLayoutWebFormRoot();

				// Both scans skip names already mapped. Run any earlier, they would take the
				// grid's layout name first, and the later controlNameMap.Add for the grid would
				// throw ArgumentException.
				AddControlTransformationsForAbstractForms(content, controlNameMap, node);
				AddControlTransformationsForHTMLForms(content, controlNameMap, node);
			}
		}

		// Applies only to grid content. The layout grid control is mapped with Add, while the
		// Selected variable is mapped with the indexer, so a later or earlier value for that key
		// does not throw.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		// Each content node adds its own control, variable and variable-as-control names, resolved
		// against the UI elements definition.
		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementRoot;
			uiElementRoot = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode curNode in content.GetContentNodes())
			{
				curNode.AddControlsToTransformationMap(uiElementRoot, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Each auxiliary variable is keyed as "&name" and mapped to "&" plus the name the content
		// gives for that variable.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content,	Dictionary<string, string> variableNameMap)
		{
			//Auxiliar vairables always map to the panel name
			foreach (Variable curAuxiliaryVariable in this.GetAuxiliarVariables())
			{
				variableNameMap["&" + curAuxiliaryVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(curAuxiliaryVariable.Name);
			}
		}

		private void AddControlTransformationsForAbstractForms(ILayoutContent content, 
			Dictionary<string, string> controlNameMap,
			XmlNode dynLayoutForm)
		{
			// The XPath is absolute, so every element in the parsed document with a non-empty
			// controlName is mapped. That includes elements inside HTML Form nodes that carry that
			// attribute.
			foreach (XmlNode curControlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(curControlNode.Attributes["controlName"].Value))
				{
					controlNameMap[curControlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(curControlNode.Attributes["controlName"].Value);
				}
			}
		}
		// Maps ControlName attributes through the content, and maps id attributes to the parent
		// node's InternalName, an underscore and the id. For example, parent "Orders" and id
		// "btn1" give "Orders_btn1". The scans cover the whole document and repeat once per html
		// element, but the ContainsKey checks make the repeats no-ops. With no html element,
		// neither attribute is mapped.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, 
			XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlFormNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode curControlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(curControlNode.Attributes["ControlName"].Value))
					{
						controlNameMap[curControlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(curControlNode.Attributes["ControlName"].Value);
					}
				}

				foreach (XmlNode curControlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(curControlNode.Attributes["id"].Value))
					{
						controlNameMap[curControlNode.Attributes["id"].Value] = 
							string.Format("{0}_{1}", this.Parent.InternalName, curControlNode.Attributes["id"].Value);
					}
				}
			}
		}

		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			// The class string is split on single spaces, then each piece is trimmed and empty
			// pieces are dropped. For example, "row  item " yields "row" and "item". A missing
			// table, attribute or value yields an empty sequence.
			XmlNode freeStyleGridItemRootDiv = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (freeStyleGridItemRootDiv != null && freeStyleGridItemRootDiv.Attributes != null && freeStyleGridItemRootDiv.Attributes["class"] != null)
			{
				var classes = freeStyleGridItemRootDiv.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classes))
				{
					return from c in
							   (from s in classes.Split(' ') select s.Trim())
						   where !string.IsNullOrEmpty(c)
						   select c;
				}
			}
			return Enumerable.Empty<string>();
		}

		// Builds a complete set of maps and returns the generated name for the grid table's
		// controlName. If the table or its controlName is missing, layoutName stays null and the
		// indexer throws ArgumentNullException.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string layoutName = null;
			XmlNode gridTableNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridTableNode != null)
			{
				XmlAttribute attr = gridTableNode.Attributes["controlName"];
				if (attr != null)
				{
					layoutName = attr.Value;
				}
			}

			Dictionary<string, string> lcontrolNameMap = new Dictionary<string, string>();
			Dictionary<string, string> lvariableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> lvariableAsControlNameMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, lcontrolNameMap, lvariableNameMap, lvariableAsControlNameMap);

			// Any non-empty controlName in the form is present as a key, because
			// AddControlTransformationsForAbstractForms maps every such attribute.
			return lcontrolNameMap[layoutName];
		}

		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			//Get the names of all the variables that belong to the Layout
			List<string> layoutGeneratedVariables = base.LastGeneratedVariables();

			// Keeps the KB object's variables that are not standard and not among the base class's
			// last generated variables. The query is lazy and reads the Variables part again each
			// time it is enumerated.
			return from Variable var in this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables
				   where
					   layoutGeneratedVariables.Contains(var.Name) == false && 
					   var.IsStandard == false
				   select var;
		}

		#region Utils

		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc = new XmlDocument();
			// Each call parses the stored content into a new XmlDocument, so callers can change
			// the returned node without altering the part. The result is null when the form has no
			// UserRegion table.
			doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return (XmlNode)doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
		}

		static void SetProperty(object doc, object propName, object propValue)
		{
			XmlDocument xmlDoc;
			XmlNode node;
			XmlNode propNode;
			XmlNode propName_node;
			XmlNode propValue_node;

			xmlDoc = (XmlDocument)doc;
			// Finds the Value of the Property whose Name text equals propName. When there is none,
			// a new Property is appended under the document's root, which must be a Properties
			// element, or the root lookup returns null.
			node = xmlDoc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

			if (node == null)
			{
				propNode = xmlDoc.CreateNode(XmlNodeType.Element, "Property", null);
				xmlDoc.SelectSingleNode("/Properties").AppendChild(propNode);
				//Name
				propName_node = xmlDoc.CreateNode(XmlNodeType.Element, "Name", null);
				propName_node.InnerText = (string)propName;
				propNode.AppendChild(propName_node);

				//Value
				propValue_node = xmlDoc.CreateNode(XmlNodeType.Element, "Value", null);
				propValue_node.InnerText = (string)propValue;
				propNode.AppendChild(propValue_node);
			}
			else
			{
				// An existing property keeps its position and only its Value text changes.
				node.InnerText = (string)propValue;
			}
		}

		void SetXmlProperty(XmlNode node, string name, string value)
		{
			XmlAttribute propertyAttribute;

			// The attribute is created on first use, so setting "rows" to "10" works whether or
			// not the grid already had a rows attribute.
			if (node.Attributes[name] == null)
			{
				propertyAttribute = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(propertyAttribute);
			}

			node.Attributes[name].Value = value;
		}

		#endregion

        public override int GetHelpPageId()
        {
            // A fixed help page id, independent of the layout type or any node state.
            return 20787;
        } 
	}
	
}
