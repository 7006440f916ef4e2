/*
 * Defines the root designer node of a dynamic layout for web panels. It builds the layout's own
 * abstract web form, and it rewrites a fresh copy of that form so the copy can be placed inside a
 * generated panel. On the designer side, GetAbstractWebForm keeps the user-drawn UserRegion table
 * (or emits an empty one) and adds a section for unused controls. On the generation side,
 * GetDynamicLayoutWebFormRoot reads the stored UserRegion back, and
 * GetControlsAndVariablesTransformationMap builds old-to-new name maps from an ILayoutContent.
 * ApplyGridTransformations or ApplyDetailTransformations then renames the grid, variables,
 * controls and events in the abstract form and in its linked HTML forms, and GetMappedSource
 * applies the same maps to event source. FreeStyle layouts must hold a grid and get a Boolean
 * Selected variable plus grid method stubs; other layout types get neither.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard;
using Artech.Udm.Framework;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The ids declared here ('MainTable', 'UnusedItemsSection', 'Grid', 'UserRegion', 'GridTable',
	// 'Selected' and the method ids) are the ones this class passes to GetControlNameFromId and
	// GetVariableNameFromId or switches on in GetMethod. Their name templates contain
	// {InternalName}, so each layout instance gets its own names.
	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "MainTable_{InternalName}", false)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "UnusedItemsSection", true)]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "Grid", true)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "UserRegion", true)]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "GridTable", true)]

	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'U_Search({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'SaveGridState({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'LoadGridState({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.UserControlMethod, MethodVisibilityType_Enum.ProtectedMethod, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("Refresh", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("Load", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Start", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "Start", true)]

	[VariableDef("Selected", VariableVisibilityType_Enum.PrivateVariable, "Selected_{InternalName}", true)]

	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Falls back to the base caption when Title is null or empty, so an untitled layout still
		// shows a caption.
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
				else
				{
					return Title;
				}
			}
		}
		// The declared default is GeneXus, but GetDefaultValue below computes the real default
		// from the model. IsVisibleProperty always hides this property.
		[NodePropertyDefinition]
		[DefaultValue(WebFormGenerators_Enum.GeneXus)]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Web Form Generation")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get
			{
				return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
			}
			set
			{
				SetPropertyValue("WebFormGenerator", value);
			}
		}
		// The base resolver gets the first chance. Only WebFormGenerator is resolved here, and any
		// other name the base can't resolve throws. The method returns true whenever it does not
		// throw.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (!base.GetDefaultValue(propertyName, properties, out value))
			{
				if (propertyName == "WebFormGenerator")
				{
					// A responsive model defaults to the GeneXus generator; a non-responsive one
					// defaults to Actions.
					bool defaultResponsive = WebFormDefaultsProperty.IsResponsive(((KBObjectPart)this.FormDesignerPart).Model);
					value = defaultResponsive ? WebFormGenerators_Enum.GeneXus : WebFormGenerators_Enum.Actions;
				}
				else
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}
			return true;
		}

		// Hides only WebFormGenerator; every other property stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		// The && short-circuits, so the folder check runs only when the components check passed.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			result = result && ValidateComponentsPresence(output);
			// ValidateObjectLocation always returns true even after adding an error, so the
			// overall result depends only on the components check.
			result = result && ValidateObjectLocation(output);

			return result;
		}

		// Checks whether the object lies under the "DesignerLayouts" folder by walking up its
		// Parent chain. If that folder does not exist in the model, nothing is checked.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject currentObject = ((KBObjectPart)this.FormDesignerPart).KBObject;
			Folder targetFolder = Folder.Get(((KBObjectPart)this.FormDesignerPart).Model, new QualifiedName("DesignerLayouts"));

			if (targetFolder != null)
			{
				//Check folders
				while (currentObject != null && currentObject.Key != targetFolder.Key)
				{
					// The loop stops either at the folder, matched by Key, or when the chain runs
					// out. A null result therefore means the object is outside the folder.
					currentObject = currentObject.Parent;
				}
				if (currentObject == null)
				{
					output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, ((KBObjectPart)this.FormDesignerPart).KBObject.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				}
			}
			return true;
		}
		// A missing UI elements node and an empty one are treated alike. The message is a warning,
		// but the method still returns false, so validation fails.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}

		// The order matters. AppendDynamicLayoutContent sets userRegionContent, which then drives
		// both the unused-controls row and the trailing html Form copies. The result has a main
		// table with two rows: the user region and the unused-items section.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			XmlNode userRegionContent;

			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			AppendDynamicLayoutContent(sb, webFormPart, out userRegionContent);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, webFormPart, userRegionContent);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");
			// Appended after the detail Form is closed, so every html Form referenced from the
			// user region sits beside it as a sibling Form inside GxMultiForm.
			AppendLayoutsUsedInUserRegion(sb, userRegionContent);
			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}


		// For each html placeholder inside the user region, copies the whole Form element it
		// points to via formId, taken from the same document. A null node means no user region was
		// stored, so nothing is copied.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode html in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		// In FreeStyle layouts, the Selected variable is added with no label when it is placed
		// neither in the user region nor in any of its html forms. This keeps the variable in the
		// form. Each definition child then adds its own unused controls into the same table row.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			List<XmlNode> htmlForms;
			Dictionary<string, object> extraParameters;

			// Open Layout Section for controls
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			// The html forms are collected once and shared by the FreeStyle check and every child
			// call.
			htmlForms = GetHtmlForms(contentContainer);

			if (LayoutType == DynamicLayoutTypeEnum.FreeStyle
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !htmlForms.Any((XmlNode hf) => { return hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null; }))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				extraParameters = new Dictionary<string, object>();
				extraParameters["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, extraParameters));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Only children implementing IDynamicLayoutDefinitionNode take part; others are
			// skipped.
			BaseDesignerNode uiRegionWrapper = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			IEnumerable<BaseDesignerNode> nodes = uiRegionWrapper.Children.Where(node => node is IDynamicLayoutDefinitionNode);

			foreach (BaseDesignerNode node in nodes)
			{
				((IDynamicLayoutDefinitionNode) node).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}


		// Resolves each html placeholder's formId to the matching Form element in the owning
		// document, in document order. A null container gives an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode node in contentContainer.SelectNodes(".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + node.Attributes["formId"].Value + "\"]"));
				}
			}
			return htmlForms;
		}

		// The abstract form stores variables as data elements whose attribute is "&" plus the
		// name. The HTML forms use gxAttribute elements with AttID instead (next property).
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return String.Format(".//data[@attribute=\"&{0}\"]", GetVariableNameFromId("Selected"));
			}
		}

		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return String.Format(".//gxAttribute[@AttID=\"&{0}\"]", GetVariableNameFromId("Selected"));
			}
		}

		public string UserRegionXpathSearchExpression
		{
			get
			{
				return String.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));
			}
		}
		public string GridXpathSearchExpression
		{
			get
			{
				return String.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));
			}
		}

		// Re-parses the stored web form on each call. The out node is the UserRegion table when
		// one exists, otherwise null, and the callers treat null as "nothing user-drawn".
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);

			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				// A FreeStyle user region without the Grid control is rejected here instead of
				// producing a form with no grid.
				if (LayoutType == DynamicLayoutTypeEnum.FreeStyle &&
					node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}
				// An existing user region is copied verbatim, html placeholders included.
				sb.Append(node.OuterXml);
			}
			else
			{
				// With no stored user region, an empty UserRegion table is emitted. FreeStyle adds
				// an empty Grid holding an empty GridTable, so the grid exists from the start.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				if (LayoutType == DynamicLayoutTypeEnum.FreeStyle)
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

		// Only the abstract form is produced; the concrete web form is always empty.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		// An iterator, so nothing runs until it is enumerated. Non-FreeStyle layouts yield
		// nothing. FreeStyle yields one Boolean variable registered under the "Selected" id.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType != DynamicLayoutTypeEnum.FreeStyle)
			{
				yield break;
			}

			Variable selected2rows = new Variable(varPart);
			selected2rows.Type = eDBType.Boolean;

			yield return new FormVariable(selected2rows, "Selected");

		}

		// The grid-related ids get a placeholder comment only in FreeStyle and null otherwise.
		// Load gets a hint only in FreeStyle, while Refresh and Start always get one. Any other id
		// goes to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{

			switch (method.InternalId)
			{
				case "UpdatePagingControls":
				case "SaveGridState":
				case "SaveGridSettings":
				case "UserPagingLast":
				case "UserPagingNext":
				case "UserPagingPrevious":
				case "UserPagingFirst":
				case "LoadGridState":
				case "HideMultipleActions":
				case "DisplaySingleActions":
				case "DisplayPersistentActions":
				case "UMultirowItemSelected":
				case "RefreshGridPanelActions":
				case "DisplayMultipleActions":
				case "HideSingleActions":
				case "SubGridSearch":
				case "MultirowItemSelectedSubroutine":
					if (this.LayoutType == DynamicLayoutTypeEnum.FreeStyle)
					{
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					return null;
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.FreeStyle)
					{
						return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					return null;
				case "Refresh":
				case "Start":
					return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			}
			return (base.GetMethod(method));
		}

		// Parses the object's events source into lines and lets the base class match them to
		// generated events. It returns the source of the event whose InternalId equals eventId, or
		// null when there is none.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Dictionary<MethodDefAttribute, MethodCode> draft = base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(((KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<EventsPart>().Source));
			MethodDefAttribute eventMethod = draft.Keys.FirstOrDefault((MethodDefAttribute def) => def.InternalId == eventId);
			if (eventMethod != null)
			{
				return draft[eventMethod].Source;
			}
			return null;
		}


		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		// Returns the internal name of every child of the UI elements node, in child order.
		public override List<string> GetCustomizableContentFields()
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<string> result = new List<string>();

			foreach (BaseDesignerNode child in uiElementsNode.Children)
			{
				result.Add(child.InternalName);
			}

			return result;
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}

		// Returns the first event node with the given MethodName, or null when none matches.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault((BaseDesignerNode n) =>
			{
				return n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)(n as LayoutDefinitionEventNode)).MethodName == methodName;

			}) as LayoutDefinitionEventNode;
		}

		// Returns an empty sequence when the events node is missing, so callers can enumerate
		// without a null check.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsNode == null)
			{
				return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			return eventsNode.Children.Where((BaseDesignerNode n) => n is LayoutDefinitionEventNode).Select((BaseDesignerNode n) => n as LayoutDefinitionEventNode);
		}

		// Works on a fresh parse of the stored user region, so the in-place transformations never
		// touch the layout itself. The returned XML is the transformed region.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

			ApplyGridTransformations(dynLayoutForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return dynLayoutForm.OuterXml;
		}

		// The order matters. The html forms are collected first, keyed by their original formId,
		// because UpdateHtmlForms later rewrites those ids. Grid and variable renames run before
		// the content nodes transform the form. Renaming of control names and events happens
		// before the HTML forms go to the processor, so the processor receives the final names.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			// The grid lookup needs the Grid entry that AddControlTransformationsForGrids adds
			// only when the content implements a grid; without it the indexer throws.
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		// Attribute and action slots that no content node fills, matched by LayoutSlotName against
		// InternalName, lose their table in the abstract form and in every HTML form.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			foreach (LayoutDefinitionAttributesNode att in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode abstractNode in node.SelectNodes(att.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(abstractNode);
				}
				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlNode in htmlFormNode.SelectNodes(att.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(htmlNode);
					}
				}
			}
			foreach (LayoutDefinitionActionNode att in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode abstractNode in node.SelectNodes(att.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(abstractNode);
				}
				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlNode in htmlFormNode.SelectNodes(att.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(htmlNode);
					}
				}
			}
			// Removal is deferred until all matches are collected, so no node list is changed
			// while it is being enumerated.
			foreach (XmlNode nodeToRemove in nodesToRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
		}

		// Adds a row with one section, listing the attributes and variables the content reports as
		// invisible, at the end of the grid's table. Nothing is added when both lists are empty or
		// when the form has no grid/table.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
			IEnumerable<string> hiddenAttributes = content.GetInvisibleAttributes(variableSlots);
			IEnumerable<string> hiddenVariables = content.GetInvisibleVariables(variableSlots);
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(hiddenAttributes)
			   && Jalnora.Common.Collections.Enumerable.IsEmpty(hiddenVariables))
			{
				return;
			}
			XmlNode gridTable = (XmlNode)node.SelectSingleNode(".//grid/table");
			if (gridTable == null)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

			foreach (string att in hiddenAttributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(att));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (string var in hiddenVariables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(var));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			XmlDocument doc = new XmlDocument();
			// The fragment is built as text in its own document. ImportNode is needed because
			// XmlDocument refuses to append a node that belongs to another document.
			doc.LoadXml(sb.ToString());
			gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

		// Reads the stored form again rather than the form being transformed. It yields the
		// internal name of each variable slot placed in either the abstract form or a linked HTML
		// form. Being an iterator, it re-runs each time it is enumerated.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
			LayoutDefinitionUIElementsNode uiNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (LayoutDefinitionVariableNode varNode in uiNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				XmlNode htmlVarNode = webFormRoot.SelectSingleNode(varNode.VariableXpathSearchExpression);
				if (htmlVarNode != null
					|| htmlFormNodes.Values.Any((XmlNode hf) => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return (string)varNode.InternalName;
				}
			}
		}

		// Each content node first transforms the abstract form. Then, for each HTML form, every
		// content node applies its HTML transformation.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode layoutUIElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, layoutUIElements);
			}
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlForm, layoutUIElements);
				}

			}
		}

		// A missing grid throws. Otherwise the grid is renamed, bound to the SDT collection when
		// one is given, and its custom properties are rebuilt, with the column counts per screen
		// size, the order and the conditions. The row count comes from maxRows.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
		{
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, ((KBObjectPart)this.FormDesignerPart).KBObject.Name, GetControlNameFromId("Grid")));
			}
			gridNode.Attributes["controlName"].Value = gridControlName;

			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customPropDoc = new XmlDocument();
			// Without stored custom properties, the rebuild starts from an empty Properties root,
			// so the column counts are set only when properties already existed.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customPropertiesXml = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> pair in variableNameMap)
				{
					customPropertiesXml = customPropertiesXml.Replace(pair.Key, pair.Value);
					// The custom properties hold escaped XML, so each variable is replaced both
					// raw and with "&" written as "&amp;"; with only the raw pass,
					// "&amp;Selected_X" would keep its old name.
					customPropertiesXml = customPropertiesXml.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}
				XmlDocument customPropDocTemp = new XmlDocument();
				customPropDocTemp.LoadXml(customPropertiesXml);

				this.SetCustomProperty(customPropDocTemp, "multi_columns_xs", columnsExtraSmall.ToString());
				this.SetCustomProperty(customPropDocTemp, "multi_columns_sm", columnsSmall.ToString());
				this.SetCustomProperty(customPropDocTemp, "multi_columns_md", columnsMedium.ToString());
				this.SetCustomProperty(customPropDocTemp, "multi_columns_lg", columnsLarge.ToString());
				customPropDoc.InnerXml = customPropDocTemp.OuterXml;
			}
			else
			{
				customPropDoc.InnerXml = "<Properties></Properties>";
			}

			// An empty or null order leaves any existing ControlOrder as it was, while
			// ControlWhere is always overwritten.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(customPropDoc, "ControlOrder", orders);
			}
			SetProperty(customPropDoc, "ControlWhere", conditions);


			// Stored back as an attribute value, so the XML writer escapes the properties
			// document. This is why the renames above also handle "&amp;".
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Updates the Value of the Property whose Name text equals propName, or appends a new
		// Name/Value Property under the first Properties element.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode node = null;

			node = (XmlNode)customPropDoc.SelectSingleNode(String.Format("//Property/Name[text()='{0}']", propName));
			if (node != null)
			{
				((XmlNode)node.ParentNode.SelectSingleNode("./Value")).InnerText = value;
				return;
			}

			XmlNode parentNode = (XmlNode)customPropDoc.SelectSingleNode("//Properties");

			XmlNode propertyNode = (XmlNode)customPropDoc.CreateElement("Property");
			node = (XmlNode)customPropDoc.CreateElement("Name");
			node.InnerText = propName;
			propertyNode.AppendChild(node);
			node = (XmlNode)customPropDoc.CreateElement("Value");
			node.InnerText = value;
			propertyNode.AppendChild(node);


			parentNode.AppendChild(propertyNode);

		}

		// With row selection, every Selected occurrence in the abstract form and the HTML forms is
		// renamed to the generated variable. If none exists at all, the layout cannot support
		// selection and generation stops with an error. Without row selection, every occurrence is
		// removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key is "&" plus the layout's Selected name, added by
				// AddControlTransformationsForGrids. The map values already carry their own "&".
				string varName = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool varFound = false;
				foreach (XmlNode variable in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					variable.Attributes["attribute"].Value = varName;
					varFound = true;
				}

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode variable in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						variable.Attributes["AttID"].Value = varName;
						varFound = true;
					}
				}

				if (!varFound)
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((KBObjectPart)this.FormDesignerPart).KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode variable in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					variable.ParentNode.RemoveChild(variable);
				}
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode variable in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						variable.ParentNode.RemoveChild(variable);
					}

				}
			}
		}
		// The detail counterpart of GetGridAbstractWebForm. The WebFormNode serves as the
		// processor that receives the HTML form sections.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, dynLayoutForm, methodNameMap);
			return dynLayoutForm.OuterXml;
		}

		// The same pipeline as the grid case, without the grid-specific step, slot removal and
		// invisible-attribute section. The html forms are still collected before anything renames
		// their formId.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode layoutUIElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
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
		// Keys and values both carry the "&" prefix, so a key like "&Aux" matches data/@attribute
		// in the abstract form and gxAttribute/@AttID in the HTML forms.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
			{
				foreach (XmlNode nodeUsingVariable in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", pair.Key)))
				{
					nodeUsingVariable.Attributes["attribute"].Value = pair.Value;
				}
			}
			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
				{
					foreach (XmlNode nodeUsingVariable in htmlFormNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key)))
					{
						nodeUsingVariable.Attributes["AttID"].Value = pair.Value;
					}
				}
			}
		}

		// Renames controlName and onClickEvent in the abstract form, then eventGX, Event,
		// ControlName and id in the HTML forms. Each XPath starts with "//", so it searches from
		// the root of the owning document, not only below the given node.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				foreach (XmlNode nodeUsingControlName in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(nodeUsingControlName, "controlName", pair.Value);
				}
			}

			foreach (KeyValuePair<string, string> pair in layoutEventsMap)
			{
				foreach (XmlNode nodeUsingEvent in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(nodeUsingEvent, "onClickEvent", pair.Value);
				}
			}

			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in layoutEventsMap)
				{
					foreach (XmlNode nodeUsingEvent in htmlFormNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(nodeUsingEvent, "eventGX", pair.Value);
					}
					foreach (XmlNode nodeUsingEvent in htmlFormNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(nodeUsingEvent, "Event", pair.Value);
					}

				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode nodeUsingControlName in htmlFormNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(nodeUsingControlName, "ControlName", pair.Value);
					}
				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode nodeUsingControlName in htmlFormNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(nodeUsingControlName, "id", pair.Value);
					}
				}
			}
		}

		// For each original formId, the form's inner XML goes to the processor, and the html
		// placeholder gets the id the processor returns. For example, a placeholder with formId
		// "3" becomes "12" when AddHTMLFormSection returns 12.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
			{
				XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");

				int id = processor.AddHTMLFormSection(pair.Value.InnerXml);

				htmlNode.Attributes["formId"].Value = id.ToString();
			}
		}

		// Keys are the html placeholders' formId values, and values are the matching Form elements
		// from the same document. Two placeholders with the same formId make Dictionary.Add throw.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}
			return htmlFormNodes;
		}



		// Rewrites event source in four regex passes. Bare control names come first, then
		// "&var.property" uses of variables treated as controls, then remaining "&variables", then
		// "Do 'sub'" calls. The property pass runs before the plain variable pass so a variable
		// used as a control gets the control mapping first. Conditional slots are stripped last.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlMap);
			Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);
			// The pattern needs a non-word character on both sides of a name. A name at the very
			// start or end of the source is therefore not passed to the evaluator.
			string result = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			result = Regex.Replace(result, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlMap).Evaluator, RegexOptions.IgnoreCase);
			result = Regex.Replace(result, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			result = Regex.Replace(result, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
			result = RemoveUnneededSlots(result, content);
			return result;
		}
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			return eventSource;
		}

		// Drops the GridHasRowSelection slot when the content has no row selection, and the
		// GridHasGridAssociatedActions slot when it has no actions; the rest of the source stays
		// as it is.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string result = eventSource;
			if (!content.HasRowSelection())
			{
				result = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", result);
			}

			if (!content.HasActions())
			{
				result = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result);
			}


			return result;
		}


		// The auxiliary map is discarded, but the variable map still receives the auxiliary
		// entries, because the overload below copies them into it.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}
		// The maps are filled in priority order: user region, grid and Selected, then content
		// children, then auxiliary variables. Any control name left in the stored form gets a
		// default mapping last. The default steps skip names already present, so earlier explicit
		// mappings win.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode layoutUIElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
			{
				// Add throws if a child already mapped the same variable name, instead of silently
				// replacing it.
				variableNameMap.Add(pair.Key, pair.Value);
			}

			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// Only grid content maps the Grid control and the Selected variable; others leave both out
		// of the maps.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode layoutUIElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode n in content.GetContentNodes())
			{
				n.AddControlsToTransformationMap(layoutUIElements, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}
		// Each auxiliary variable is mapped from "&" plus its layout name to "&" plus the name the
		// content generates for it.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{

			foreach (Variable auxVariable in GetAuxiliarVariables())
			{
				variableNameMap["&" + auxVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxVariable.Name);
			}


		}
		// Covers every non-empty controlName in the stored form not yet mapped, letting the
		// content derive the generated name.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
				{
					controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
				}
			}
		}

		// The inner queries start with "//", so each covers the whole owning document. Unmapped
		// ControlName values get a content-derived name. Unmapped id values get the parent node's
		// InternalName plus "_", so id "btn" under parent "Detail" becomes "Detail_btn".
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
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
						controlNameMap[node.Attributes["id"].Value] = base.Parent.InternalName + "_" + node.Attributes["id"].Value;
					}
				}
			}
		}

		// Splits the grid table's class attribute on spaces, trims each part and drops empty
		// parts. For example, "card  wide" gives "card" and "wide". With no grid table or no
		// class, the result is empty.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode gridTableNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridTableNode != null && gridTableNode.Attributes != null && gridTableNode.Attributes["class"] != null)
			{
				string gridTableClass = gridTableNode.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(gridTableClass))
				{
					return gridTableClass.Split(new char[] {' '}).Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}
			return System.Linq.Enumerable.Empty<string>();
		}

		// Looks up the grid table's controlName in a freshly built control map. When the table or
		// its controlName is missing, the lookup uses null, which Dictionary rejects by throwing.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			var gridTableNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			var htmlFormControlName = (gridTableNode != null ? gridTableNode.Attributes["controlName"]: null) ?? null;
			var controlName = (htmlFormControlName != null ? htmlFormControlName.Value : null) ?? null;

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			return controlNameMap[controlName];
		}

		// Returns the object's variables that are neither standard nor among the names in
		// LastGeneratedVariables. The filter is deferred, so it reads the variables when
		// enumerated.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = this.LastGeneratedVariables();

			return ((KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<VariablesPart>().Variables.Where((Variable var) =>
			{
				return !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard;
			});
		}

		// Parses the stored web form anew on every call, so changes to the returned node never
		// reach the part. It returns null when no UserRegion table exists.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(((KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<WebFormPart>().EditableContent);
			return doc.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// Sets the Value of the Property named propName. When there is none, it appends a
		// Name/Value Property under the document element, which must be Properties.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode node = null;
			XmlNode valueNode = null;
			XmlNode nameNode = null;

			node = (XmlNode)((XmlDocument)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (node != null)
			{
				((XmlNode)node).InnerText = (string)propValue;
			}
			else
			{
				XmlNode property;

				property = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);

				XmlNode parentNode = (XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties");
				parentNode.AppendChild(property);

				nameNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
				nameNode.InnerText = (string)propName;
				property.AppendChild(nameNode);
				valueNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
				valueNode.InnerText = (string)propValue;
				property.AppendChild(valueNode);
			}


		}

		// Creates the attribute when absent, then sets its value either way.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			XmlAttribute xmlName;
			if (node.Attributes[name] == null)
			{
				xmlName = (XmlAttribute)node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(xmlName);
			}
			node.Attributes[name].Value = value;
		}
	}
}
