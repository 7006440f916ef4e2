/*
 * Builds and rewrites the XML form for a dynamic layout node in a web panel designer.
 * GetAbstractWebForm reads the object's stored web form and wraps its UserRegion table, or an
 * empty placeholder, in a main table. It adds a section for unused controls and copies every HTML
 * Form that the region refers to. For generation, GetControlsAndVariablesTransformationMap first
 * builds name maps from an ILayoutContent. ApplyGridTransformations or ApplyDetailTransformations
 * then use those maps to rewrite a freshly parsed copy of the region and hand each edited HTML
 * form to an IHTMLFormProcessor. GetMappedSource applies the same maps to event source text with
 * regular expressions. Each read of the web form parses EditableContent again, so edits only reach
 * the returned XML, never the stored part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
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


namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The ids declared by these attributes ("UserRegion", "Grid", "GridTable",
	// "UnusedItemsSection", "MainTable", "Selected") are the ones later passed to
	// GetControlNameFromId and GetVariableNameFromId. Several templates embed {InternalName}, so
	// the names they describe differ for each node instance.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "UserRegion", true)]
	[ControlDef("GridTable", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "GridTable", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "UnusedItemsSection", true)]
	[ControlDef("MainTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "MainTable_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.ReadOnly, "Grid", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Hidden, "Selected_{InternalName}", true)]
	[MethodDef("SaveGridState", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, @"'SaveGridState({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, @"'LoadGridState({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, @"'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, @"'RefreshGridActions({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, @"'ProcessSelection({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.IncludeInParse, MethodVisibilityType_Enum.Invisible, "'U_Search({InternalName})'", true)]
	[MethodDef("Start", MethodType_Enum.OnlyDeclare, MethodVisibilityType_Enum.Protected, "Start", true)]
	[MethodDef("Load", MethodType_Enum.OnlyDeclare, MethodVisibilityType_Enum.Protected, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.OnlyDeclare, MethodVisibilityType_Enum.Protected, "Refresh", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		#region Properties

		// Falls back to the base caption whenever Title is null or empty.
		public override string InternalCaption
		{
			get
			{
				return (string.IsNullOrEmpty(Title)) ? base.InternalCaption : Title;
			}
		}

		// The default value is not fixed here. GetDefaultValue computes it from the model, and
		// IsVisibleProperty hides the property from the user.
		[NodePropertyDefinition]
		[DefaultValue(WebFormGenerators_Enum.BC)]
		[Category("Web Form Generation")]
		[BaseDesignerNodeVisibleResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}
		#endregion

		#region INodeGetDefaultValue
		// The base resolver is asked first. Only when it declines is WebFormGenerator resolved
		// here: BC for a responsive model, JSP otherwise. Any other unresolved property name
		// throws. When nothing throws, the method reports true.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (!base.GetDefaultValue(propertyName, properties, out value))
			{
				if (propertyName == "WebFormGenerator")
				{
					bool responsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(((KBObjectPart)FormDesignerPart).Model);
					value = (responsive) ? WebFormGenerators_Enum.BC : WebFormGenerators_Enum.JSP;
				}
				else
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}
			return true;
		}
		#endregion

		#region INodeIsVisibleProperty
		// Only WebFormGenerator is hidden; every other property name is reported as visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "WebFormGenerator")
				return false;
			return true;
		}
		#endregion

		#region Validity

		// && short-circuits, so the location check runs only when the component check passes.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateComponentsPresence(output)&&
				ValidateObjectLocation(output);
		}

		// Walks up the Parent chain from the owning KB object until it reaches the DesignerLayouts
		// folder or runs out of parents. A miss only adds a warning, and the method always returns
		// true. When the model has no such folder, nothing is checked.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			Folder designerLayoutsFolder = (Folder)Folder.Get(((KBObjectPart)FormDesignerPart).Model, new QualifiedName("DesignerLayouts"));
			KBObject obj = ((KBObjectPart)FormDesignerPart).KBObject;
			if (designerLayoutsFolder != null)
			{
				while (obj != null && obj.Key != designerLayoutsFolder.Key)
				{
					obj = obj.Parent;
				}
				if (obj == null)
				{
					output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, ((KBObjectPart)FormDesignerPart).KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
				}
			}
			return true;
		}

		// Fails with an error both when the UI elements child is absent and when it exists but has
		// no children.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		#endregion

		#region IAbstractWebFormGenerator

		// The result is one GxMultiForm with a main table of two rows: the user region first, then
		// the unused-items section. The stored UserRegion node found in the first step is passed
		// on to the later steps. Referenced forms are appended after the closing Form tag, so they
		// become sibling Form elements inside GxMultiForm.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			XmlNode node;

			StringBuilder sb = new StringBuilder();

			//MultiForm
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			//main layout
			AppendDynamicLayoutContent(sb, webFormPart, out node);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			//Unneeded Controls
			AppendUnusedControlsContent(sb, webFormPart, node);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");

			//user region layouts
			AppendLayoutsUsedInUserRegion(sb, node);

			sb.Append("</GxMultiForm>");
			
			return sb.ToString();
		}

		// For each html element inside the region, copies the whole Form element whose id equals
		// its formId from the same parsed document. Nothing is appended when the region was not
		// found.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode html in node.SelectNodes(".//html"))
				{
					//add the form
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		// Writes a table with a single row. For grid layouts it may first add a cell holding the
		// Selected variable with its label hidden. Then each UI element child that implements
		// IDynamicLayoutDefinitionNode appends its own unused controls, using the region and its
		// HTML forms to decide what is already placed.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);
			// Worked case: a grid layout whose stored form has no UserRegion table gets the
			// variable cell. A grid layout whose region contains a data element for the Selected
			// variable gets no cell, and neither does one whose HTML form has a gxAttribute for
			// it. Non-grid layouts never get one.
			if (LayoutType == DynamicLayoutTypeEnum.Grid &&
				(contentContainer == null ||
				(contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null && !htmlForms.Any((hf) => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{//The multirow selected variable must be present for overriding to work
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				variableProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), (string)null, InternalName, (ControlInfo)null, variableProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			foreach (IDynamicLayoutDefinitionNode child in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where((node)=> node is IDynamicLayoutDefinitionNode))
			{
				child.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html element in the container to the Form element with the same id, in
		// document order. A null container gives an empty list, and two html elements naming one
		// form give two entries.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode(string.Format("//Form[@id=\"{0}\"]", html.Attributes["formId"].Value)));
				}
			}
			return htmlForms;
		}

		// Matches data elements bound to the Selected variable. The "&" prefix is how variables
		// appear in the attribute. If the variable name were Selected_Orders, the expression would
		// be .//data[@attribute="&Selected_Orders"].
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return string.Format(".//data[@attribute=\"&{0}\"]", GetVariableNameFromId("Selected"));
			}
		}

		// HTML-form counterpart of SelectedVariableXpathSearchExpression: there the variable
		// appears in the AttID attribute of gxAttribute elements.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return string.Format(".//gxAttribute[@AttID=\"&{0}\"]", GetVariableNameFromId("Selected"));
			}
		}

		// Locates the user region table by its control name. Every later transformation starts
		// from the node this expression finds.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));
			}
		}

		// Locates grid elements by the Grid control name; it is used both to require a grid and to
		// edit it.
		public string GridXpathSearchExpression
		{
			get
			{
				return string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));
			}
		}

		// Parses the stored web form anew, and the node handed back belongs to this new document.
		// That is why later steps can reach the referenced Form elements through its
		// OwnerDocument. When no region exists, a placeholder table is written. For grid layouts
		// the placeholder holds an empty Grid with an empty GridTable, so a grid layout always
		// offers a grid.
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
				if (LayoutType == DynamicLayoutTypeEnum.Grid)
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
			else
			{
				// A grid layout whose stored region has no Grid element cannot be generated, so
				// building stops with an error instead of emitting the region.
				if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}
				sb.Append(node.OuterXml);
			}
		}
		#endregion

		#region IWebFormGenerator
		// Always returns an empty string. Form content for this node comes from GetAbstractWebForm
		// instead.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}
		#endregion

		#region IVariablesGenerator
		// Iterator: only grid layouts yield a variable, a single boolean registered under the id
		// "Selected". Other layout types yield nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				Variable v = new Variable(varPart);
				v.Type = eDBType.BOOLEAN;
				yield return new FormVariable(v, "Selected");
			}
		}
		#endregion

		#region IMethodsGenerator

		// Load gets a placeholder comment only in grid layouts. Start and Refresh always get one.
		// The grid helper subroutines get a stub line in grid layouts and null otherwise. Any id
		// not listed here is resolved by the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodSignature = method.InternalId;

			switch (methodSignature)
			{
				case "Load":
					if (LayoutType == DynamicLayoutTypeEnum.Grid)
					{
						return String.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					else
					{
						return null;
					}
				case "Start":
				case "Refresh":
					return String.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "DisplayPersistentActions":
				case "RefreshGridPanelActions":
				case "DisplayMultipleActions":
				case "DisplaySingleActions":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "HideMultipleActions":
				case "HideSingleActions":
				case "UpdatePagingControls":
				case "UserPagingNext":
				case "UserPagingLast":
				case "SubGridSearch":
				case "UserPagingFirst":
				case "UserPagingPrevious":
					if (LayoutType == DynamicLayoutTypeEnum.Grid)
					{
						return @"// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					else
					{
						return null;
					}
				default:
					break;
			}
			return base.GetMethod(method);
		}
		#endregion

		// Parses the Events part of the owning object, looks for the generated event whose
		// definition has this InternalId, and returns that event's source. It returns null when no
		// generated event matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			var eventLines = CodeFragment.GetParsedEventLines(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = GetEventsPartGeneratedEvents(eventLines);
			MethodDefAttribute methodAttribute = generatedEvents.Keys.FirstOrDefault((def) => def.InternalId == eventId);
			if (methodAttribute != null)
			{
				return generatedEvents[methodAttribute].Source;
			}
			return null;
		}

		// No parameter list is produced for any method definition.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters the user edited are never preserved for any method.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Collects the InternalName of every UI element child in child order, one field per child.
		public override List<string> GetCustomizableContentFields()
		{
			var fields = new List<string>();
			var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (var child in uiElementsNode.Children)
			{
				fields.Add(child.InternalName);
			}
			return fields;
		}

		// Returns the first event child whose MethodName matches, or null. Unlike
		// GetLayoutDefinitionEventNodes, it expects the events child to exist.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault((n) => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// An absent events child yields an empty sequence rather than null. Children that are not
		// event nodes are skipped, and the filter runs lazily on enumeration.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		// Works on a fresh parse of the stored region and returns its outer XML after the grid
		// transformations. The HTML forms leave through the processor, not in the returned string.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content,processor);
			return node.OuterXml;
		}

		// Name maps are built before any edit. The grid step finds the grid and the Selected
		// variable by their layout names and maps them to generated names, so it runs before the
		// general renaming. UpdateHtmlForms passes each form's InnerXml to the processor only
		// after every edit to it. The invisible-attribute section is appended last, inside the
		// already renamed grid table.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();//Necessary to handle the case of the variables used to fill dvelcombos
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			//Apply transformations
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters());
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);

			AddInvisibleAttributes(node, content);
		}

		// A slot is dropped when no content node names it as its LayoutSlotName. For example, an
		// attributes node "Detail" with no content node whose LayoutSlotName is "Detail" loses its
		// table in the region and in every HTML form. Matches are collected first and removed
		// afterwards, so no node list is modified while it is being walked. If the content has no
		// nodes at all, All is true for every slot, and every attributes and action slot is
		// removed.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts =>
				content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode nodeSlotInUserRegion in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(nodeSlotInUserRegion);
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeSlotInHTMLForm in html.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(nodeSlotInHTMLForm);
					}
				}
			}

			foreach (LayoutDefinitionActionNode actionNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts =>
				   content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode nodeSlotInUserRegion in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(nodeSlotInUserRegion);
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeSlotInHTMLForm in html.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(nodeSlotInHTMLForm);
					}
				}
			}

			foreach(XmlNode nodeToRemove in nodesToRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
		}

		// Asks the content which attribute and variable slots should be invisible, given the
		// variable slots in the stored form, and does nothing when both lists are empty. It also
		// does nothing when the result has no .//grid/table. Otherwise it appends one row whose
		// section holds each invisible attribute, then each invisible variable, as separate items.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
			var invisibleSlots = content.GetInvisibleAttributes(variableSlots);
			var invisibleVariables = content.GetInvisibleVariables(variableSlots);

			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleSlots) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables)) { return; }

			XmlNode resultLayout = node.SelectSingleNode(".//grid/table");
			if (resultLayout == null) {  return; }

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (var invisibleSlot in invisibleSlots)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(invisibleSlot));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (var invisibleVariable in invisibleVariables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(invisibleVariable));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The markup is parsed in a separate document and imported, because a node can only be
			// appended to the document that owns it.
			XmlDocument responseHelper = new XmlDocument();
			responseHelper.LoadXml(sb.ToString());
			resultLayout.AppendChild(resultLayout.OwnerDocument.ImportNode(responseHelper.DocumentElement, true));
		}

		// Reads the stored form, not the transformed copy, and yields the InternalName of each
		// variable node that is referenced in the region or any of its HTML forms. Being an
		// iterator, it parses the form again every time the sequence is enumerated.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode root = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(root);
			foreach (LayoutDefinitionVariableNode node in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (root.SelectSingleNode(node.VariableXpathSearchExpression) != null || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(node.VariableHTMLXpathSearchExpression) != null))
				{
					yield return node.InternalName;
				}
			}
		}

		// Every content node is applied to the region first. Then, for each HTML form in turn,
		// every content node is applied to that form. Each call receives the original UI elements
		// node as the reference layout.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode originalLayoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode cn in contentNodes)
			{
				cn.ApplyTransformation(node, originalLayoutNode);
			}
			foreach (XmlNode html in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode cn in contentNodes)
				{
					cn.ApplyTransformationToHtmlForm(html, originalLayoutNode);
				}
			}
		}

		// Stops with an error when the region has no grid. Otherwise the grid gets its generated
		// control name and, when given, the SDT collection. Its custom properties are rebuilt,
		// then its row count and data selector are set, and the Selected variable is handled last.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
		{
			XmlNode grid = node.SelectSingleNode(GridXpathSearchExpression);
			if (grid == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, ((KBObjectPart)FormDesignerPart).KBObject.Name, this.GetControlNameFromId("Grid")));
			}
			grid.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(grid, "collection", gridSDTCollection);
			}

			XmlDocument customPropertyContent = new XmlDocument();
			if(grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{

				// The custom properties are stored as escaped XML inside an attribute. Each
				// variable is replaced both raw and with & written as &amp;, so references in
				// either form get the generated name. All names are replaced in one pass and only
				// whole names match, so longer names that start with a mapped key stay as they are.
				string content = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				Dictionary<string, string> replacements = new Dictionary<string, string>();
				foreach (var transformation in variableNameMap)
				{
					replacements[transformation.Key] = transformation.Value;
					replacements[transformation.Key.Replace("&","&amp;")] = transformation.Value.Replace("&", "&amp;");
				}
				if (replacements.Count > 0)
				{
					// Example: the map entry &Selected_X to &IsSel adds a second pair,
					// &amp;Selected_X to &amp;IsSel. Text containing &amp;Selected_X then becomes
					// &amp;IsSel, while &Selected_Xtra is left alone. The replacement is skipped
					// when the map is empty, because an empty alternation would match at every
					// position.
					content = Regex.Replace(content, "(" + string.Join("|", replacements.Keys.OrderByDescending(k => k.Length).Select(Regex.Escape)) + ")(?![A-Za-z0-9_])", m => replacements[m.Value]);
				}

				// The column counts for the four breakpoints overwrite existing entries or are
				// added when missing.
				var customPropsDoc = new XmlDocument();
				customPropsDoc.LoadXml(content);
				SetCustomProperty(customPropsDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(customPropsDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(customPropsDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(customPropsDoc, "multi_columns_lg", columnsLarge.ToString());
				customPropertyContent.InnerXml = customPropsDoc.OuterXml;
			}
			else
			{
				// A grid without stored custom properties starts from an empty Properties root, so
				// the settings below still have a place to go.
				customPropertyContent.InnerXml = @"<Properties></Properties>";
			}

			// ControlOrder is written only for a non-empty order. ControlWhere is written on every
			// call.
			if (String.IsNullOrEmpty(orders) == false)
			{
				SetProperty(customPropertyContent, "ControlOrder", orders);
			}
			SetProperty(customPropertyContent, "ControlWhere", conditions);

			// InfiniteScrolling becomes 1 and ScrollBar follows the scroll bar mode, 1 for "Form"
			// and 0 otherwise. Any other paging mode sets InfiniteScrolling to 0 and leaves
			// ScrollBar as it was.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(customPropertyContent, "InfiniteScrolling", 1.ToString());
				if (scrollBar == "Form")
				{
					SetProperty(customPropertyContent, "ScrollBar", 1.ToString());
				}
				else
				{
					SetProperty(customPropertyContent, "ScrollBar", 0.ToString());
				}
			}
			else
			{
				SetProperty(customPropertyContent, "InfiniteScrolling", 0.ToString());
			}
			// The rebuilt properties are stored back as serialized XML in the same attribute,
			// which is created if it was missing.
			SetXmlProperty(grid, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertyContent.OuterXml);

			SetXmlProperty(grid, "rows", maxRows.ToString());
			// Both selector attributes are written only with a selector, and the parameters are
			// joined with commas.
			if(dataSelector!=null)
			{
				SetXmlProperty(grid, "dataSelector", new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(grid, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}

			UpdateMultirowSelectVariable(grid, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Updates the Value next to the Name element with this text when it exists. Otherwise it
		// appends a new Property with Name and Value to the first Properties element found
		// anywhere in the document.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode property = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (property == null)
			{
				XmlNode nodeProperty = customPropDoc.CreateElement("Property");
				XmlNode conprop = customPropDoc.CreateElement("Name");
				conprop.InnerText = propName;
				nodeProperty.AppendChild(conprop);
				XmlNode conValue = customPropDoc.CreateElement("Value");
				conValue.InnerText = value;
				nodeProperty.AppendChild(conValue);
				customPropDoc.SelectSingleNode("//Properties").AppendChild(nodeProperty);
			}
			else
			{
				property.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
		}

		// With row selection, every reference to the layout's Selected variable, in the region or
		// in HTML forms, is repointed to the mapped name. The lookup needs the "&Selected" entry
		// that AddControlTransformationsForGrids adds for grid content. If no reference is found
		// in either place, generation stops with an error. Without row selection, every such
		// reference is removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				string varToUse = variableNameMap[String.Format("&{0}", GetVariableNameFromId("Selected"))];

				bool variableRowSelectedInUserRegion = false;
				foreach (XmlNode data in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					data.Attributes["attribute"].Value = varToUse;
					variableRowSelectedInUserRegion = true;
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode data in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						data.Attributes["AttID"].Value = varToUse;
						variableRowSelectedInUserRegion = true;
					}
				}
				if(!variableRowSelectedInUserRegion)
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((KBObjectPart)FormDesignerPart).KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode data in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					data.ParentNode.RemoveChild(data);
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode data in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						data.ParentNode.RemoveChild(data);
					}
				}
			}
		}

		// Same flow as GetGridAbstractWebForm but for detail layouts; the WebFormNode receives the
		// HTML forms as the processor.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			return node.OuterXml;
		}

		// Detail layouts skip the grid, slot removal and invisible-attribute steps. Auxiliary
		// variables and instance transformations run before the renaming, and the forms go to the
		// processor last.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode originalLayoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();//Necessary to handle the case of the variables used to fill dvelcombos
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Map keys and values already carry the "&" prefix, so a key matches the attribute text
		// directly. For example, "&Total" mapped to "&PanelTotal" rewrites data attribute="&Total"
		// in the region and gxAttribute AttID="&Total" in every HTML form.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{

			foreach (var variable in auxiliarVariablesMap)
			{
				foreach (XmlNode data in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", variable.Key)))
				{
					data.Attributes["attribute"].Value = variable.Value;
				}
			}
			foreach (XmlNode html in htmlFormNodes.Values)
			{
				foreach (var variable in auxiliarVariablesMap)
				{
					foreach (XmlNode data in html.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", variable.Key)))
					{
						data.Attributes["AttID"].Value = variable.Value;
					}
				}
			}
		}

		// The abstract form uses controlName and onClickEvent. HTML forms use eventGX, Event,
		// ControlName and id. Every pattern starts with //, so the search covers the whole owner
		// document of the node passed in, not just the subtree below it.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				foreach (XmlNode control in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(control, "controlName", pair.Value);
				}
			}
			foreach (KeyValuePair<string, string> pair in layoutEventsMap)
			{
				foreach (XmlNode control in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(control, "onClickEvent", pair.Value);
				}
			}

			foreach (XmlNode html in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in layoutEventsMap)
				{
					foreach (XmlNode innerEvent in html.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(innerEvent, "eventGX", pair.Value);
					}
					foreach (XmlNode innerEvent in html.SelectNodes(String.Format("//*[@Event=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(innerEvent, "Event", pair.Value);
					}
				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode control in html.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(control, "ControlName", pair.Value);
					}
				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode control in html.SelectNodes(String.Format("//*[@id=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(control, "id", pair.Value);
					}
				}
			}
		}

		// Keys are the original formIds. Each form's final InnerXml is registered with the
		// processor, and the html element that pointed at the old id is given the index the
		// processor returns.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var html in htmlFormNodes)
			{
				XmlNode htmlNode = node.SelectSingleNode(@".//html[@formId=""" + html.Key + @"""]");
				int newFormIndex = processor.AddHTMLFormSection(html.Value.InnerXml);
				htmlNode.Attributes["formId"].Value = newFormIndex.ToString();
			}
		}

		// Maps each formId found in the region to its Form element in the same document. Two html
		// elements with the same formId make Add throw, and a formId without a matching Form maps
		// to null.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode html in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(html.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode(string.Format("//Form[@id=\"{0}\"]", html.Attributes["formId"].Value)));
			}
			return htmlFormNodes;
		}

		// Rewrites event source in four regex passes. Whole words go through the control map.
		// &variable followed by one of the web control properties goes through the var-as-control
		// map. Remaining &variable tokens go through the variable map. Do followed by a quoted
		// subroutine name goes through the method map. The variable map also holds the auxiliary
		// entries, because the four-argument overload merges them in.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();//Necessary to handle the case of the variables used to fill dvelcombos
			Dictionary<string, string> methodNameMap;


			string eventSource;
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			methodNameMap = content.GetMethodNameTransformationMap(this);
			eventSource = Regex.Replace(layoutSource, @"(?<!\w)(\w+)(?!\w)", new ControlMatchEvaluator(controlNameMap).Evaluator);
			eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			// Example: Do 'SaveGridState(Orders)' captures the quoted text 'SaveGridState(Orders)'
			// as group 1. Since .+ is greedy and does not cross a newline, the capture runs to the
			// last quote on that line.
			eventSource = Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
			eventSource = RemoveUnneededSlots(eventSource, content);
			return eventSource;
		}

		// Only content that implements a grid has conditional slots removed; other source is
		// returned unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			return ((content.ImplementsGrid())?RemoveUnneddedSlotsForGrids(eventSource, content):eventSource);
		}

		// The GridHasRowSelection slot is dropped when the content has no row selection, and the
		// GridHasGridAssociatedActions slot when it has no actions. Either, both or neither may
		// go.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string src = eventSource;
			if (!content.HasRowSelection())
			{
				src = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", src);
			}
			if (!content.HasActions())
			{
				src = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", src);
			}
			return src;
		}

		// Discards the separate auxiliary map, but its entries still end up in variableNameMap
		// through the five-argument overload.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// Entries added explicitly come first: the user region, the grid, each content node and
		// the auxiliary variables. Merging auxiliary entries uses Add, so a key that a content
		// node already mapped throws. Control names found in the stored form are then filled in
		// only when not yet mapped, so explicit mappings win.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode originalLayoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
			{
				variableNameMap.Add(pair.Key, pair.Value);
			}

			XmlNode html = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, html);
			AddControlTransformationsForHTMLForms(content, controlNameMap, html);
		}

		// For grid content only, the Grid control and the Selected variable, both with "&"
		// prefixes, are mapped. The indexer overwrites any earlier variable entry.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap[String.Format("&{0}", GetVariableNameFromId("Selected"))] = String.Format("&{0}", content.GetMultirowIsSelectedVariableName());
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode originalLayoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode cn in content.GetContentNodes())
			{
				cn.AddControlsToTransformationMap(originalLayoutNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Maps each auxiliary variable as "&Name" to "&" plus the generated panel's name for that
		// variable.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable var in GetAuxiliarVariables())
			{
				variableNameMap[String.Format("&{0}", var.Name)] = String.Format("&{0}", content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name));
			}
		}

		// Every element with a non-empty controlName anywhere in the parsed document gets a
		// generated name, unless the name is already mapped.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode control in dynLayoutForm.SelectNodes(@"//*[@controlName][@controlName!=""""]"))
			{
				if (!controlNameMap.ContainsKey(control.Attributes["controlName"].Value))
				{
					controlNameMap[control.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(control.Attributes["controlName"].Value);
				}
			}
		}

		// ControlName values get generated names from the content, while id values are prefixed
		// with the parent's internal name: parent "Orders" and id "btn1" give "Orders_btn1". The
		// searches cover the whole document and repeat once per html element. Repeats add nothing
		// because of the ContainsKey guards, and with no html elements nothing is mapped here.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode html in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode control in dynLayoutForm.SelectNodes(@"//*[@ControlName][@ControlName!=""""]"))
				{
					if (!controlNameMap.ContainsKey(control.Attributes["ControlName"].Value))
					{
						controlNameMap[control.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(control.Attributes["ControlName"].Value);
					}
				}

				foreach (XmlNode control in dynLayoutForm.SelectNodes(@"//*[@id][@id!=""""]"))
				{
					if (!controlNameMap.ContainsKey(control.Attributes["id"].Value))
					{
						controlNameMap[control.Attributes["id"].Value] = String.Format("{0}_{1}", Parent.InternalName, control.Attributes["id"].Value);
					}
				}
			}
		}

		// Reads the class attribute of the first grid table and splits it on spaces. Empty pieces
		// are dropped, so "a  b" yields "a" and "b". With no table, no class attribute or an empty
		// value, the result is empty.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode mainTableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (mainTableNode != null && mainTableNode.Attributes != null && mainTableNode.Attributes["class"] != null)
			{
				string mainTableClasses = mainTableNode.Attributes["class"].Value;
				if (!String.IsNullOrEmpty(mainTableClasses))
				{
					return from c in mainTableClasses.Split(' ') select c.Trim() into c where !String.IsNullOrEmpty(c) select c;
				}
			}
			return Enumerable.Empty<string>();
		}

		// Builds the full control map and returns the generated name for the control name of the
		// first grid table.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string firstControlName = null;
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			XmlNode mainTableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (mainTableNode != null && mainTableNode.Attributes["controlName"] != null)
			{
				firstControlName = mainTableNode.Attributes["controlName"].Value;
			}
			return controlNameMap[firstControlName];
		}

		// Auxiliary variables are the object's variables that are neither standard nor among the
		// names from LastGeneratedVariables. The filter runs lazily on enumeration.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = LastGeneratedVariables();
			return ((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		// Each call parses the stored form into a new document, so callers can edit the returned
		// region freely. It returns null when the form has no UserRegion table.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<WebFormPart>().EditableContent);
			return doc.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// Expects a Properties document root. It updates the Value of the Property whose Name text
		// equals propName, or appends a new Property under /Properties. The name is placed inside
		// a single-quoted XPath literal.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode existing = (XmlNode)((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			
			if (existing != null) 
			{ 
				existing.InnerText = (string)propValue; 
			}
			else
			{
				XmlNode node = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
				XmlNode name = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
				name.InnerText = (string)propName;
				node.AppendChild(name);
				XmlNode value = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
				value.InnerText = (string)propValue;
				node.AppendChild(value);
				((XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties")).AppendChild(node);
			}
		}

		// Creates the attribute on first use, so the value can be set whether or not the attribute
		// already exists.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			XmlAttribute att;
			if (node.Attributes[name] == null) { att = node.OwnerDocument.CreateAttribute(name); node.Attributes.Append(att); }
			node.Attributes[name].Value = value;
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
