/*
 * Generates and rewrites the XML form of a dynamic layout designer node, and provides its default
 * events, its variables and its validation. GetAbstractWebForm builds the layout's own editable
 * form: it reuses the stored user region or builds an empty scaffold, and adds a section for
 * unused controls. GetGridAbstractWebForm and GetDetailAbstractWebForm reparse the stored Web Form
 * part on each call and build name maps with GetControlsAndVariablesTransformationMap. They then
 * apply a fixed sequence of in-place XML rewrites and hand each referenced HTML form to an
 * IHTMLFormProcessor. GetMappedSource applies the same maps to event source text with regular
 * expressions. No state is kept in fields between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Genexus.Common.CustomTypes;
using CA = Jalnora.Common.Helpers.CodeAnalysis;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.ContentEditMode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The attributes declare the events, hidden subroutines, auxiliary controls and the hidden
	// Selected variable that the node exposes. Their name templates contain the {InternalName}
	// placeholder, for example "MainTable_{InternalName}" and "Selected_{InternalName}". GetMethod
	// below decides per layout type which of these methods get code.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, CaptionProperties = "Title")]

	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultEvent, "Refresh", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultEvent, "Load", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultEvent, "Start", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_Search({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'SaveGridState({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'ProcessSelection({InternalName})'", true)]
	[ControlDef("MainTable", ControlType_Enum.Auxiliar, ControlVisibilityType_Enum.Hidden, "MainTable_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.Auxiliar, ControlVisibilityType_Enum.Design, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Auxiliar, ControlVisibilityType_Enum.Design, "GridTable", true)]
	[ControlDef("UserRegion", ControlType_Enum.Auxiliar, ControlVisibilityType_Enum.Design, "UserRegion", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Auxiliar, ControlVisibilityType_Enum.Design, "UnusedItemsSection", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Hidden, "Selected_{InternalName}", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator,
		ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Uses the Title property as the caption when it is set; for a null or empty Title it
		// falls back to the base caption.
		public override string InternalCaption
		{
			get
			{
				if (!String.IsNullOrEmpty(Title))
					return Title;
				return base.InternalCaption;
			}
		}

		// Stored in the node's property bag under the key "WebFormGenerator". The default that is
		// actually resolved comes from GetDefaultValue, which depends on the model's responsive
		// setting. IsVisibleProperty hides this property.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue(WebFormGenerators_Enum.Genexus)]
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

		// The base resolver is asked first and wins whenever it supplies a value. Only
		// WebFormGenerator is resolved here, and any other unresolved name throws
		// WebPanelDesignerException. For example, a responsive model yields Genexus and a
		// non-responsive one yields GenexusOldAA.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
				value = isResponsive ? WebFormGenerators_Enum.Genexus : WebFormGenerators_Enum.GenexusOldAA;
				return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Hides only WebFormGenerator from the property grid; every other property name reports as
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		#region Validate

		// Both checks must pass. The location check returns true in every path and only adds an
		// error message, so the result depends on whether components are present. Because &&
		// short-circuits, the location check runs only when components exist.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateComponentsPresence(output) &&
				ValidateObjectLocation(output);
		}

		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject layoutObject = FormDesignerPart.KBObject;
			// When the knowledge base has no DesignerLayouts folder, the location check is skipped
			// entirely.
			Folder designerLayoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (designerLayoutsFolder != null)
			{
				// Walks up the parent chain from the layout object until it reaches the
				// DesignerLayouts folder or runs out of parents. A null result means the object is
				// not inside that folder at any depth.
				while (layoutObject != null && layoutObject.Key != designerLayoutsFolder.Key)
				{
					layoutObject = layoutObject.Parent;
				}

				if (layoutObject == null)
				{
					output.Add(new OutputError(String.Format(
						Messages.LayoutOutsideDesignerLayoutsFolder,
						FormDesignerPart.KBObject.Name),
						MessageLevel.Error, new FormDesignerPosition(this)));
				}
			}
			return true;
		}

		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode layoutGeneratorsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			// A missing UI elements node and an empty one are treated alike. Each adds a warning
			// and fails validation.
			if (layoutGeneratorsNode == null || layoutGeneratorsNode.Children.Count == 0)
			{
				output.Add(new OutputError(
				   Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		#endregion

		#region GenerateAbstractWeb

		// Builds a GxMultiForm whose single layout form, id 1, holds a main table with two rows.
		// The first row is the user region content and the second is the unused-items section. The
		// node returned by AppendDynamicLayoutContent feeds both later steps. It is null when the
		// stored form has no user region; in that case no extra HTML forms are appended after the
		// detail element.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>") ;
			sb.Append(WebLayoutHelper.BeginLayout());

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// Must run before the unused-controls row and the HTML form copy, because it produces
			// the user-region node that both of them read.
			AppendDynamicLayoutContent(sb, webFormPart, out XmlNode node);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, webFormPart, node);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			// Referenced HTML Form elements are placed after the closing detail tag so that they
			// sit as sibling forms inside GxMultiForm.
			sb.Append("</detail></Form>");

			// append the html forms used in the user region
			AppendLayoutsUsedInUserRegion(sb, node);

			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			// Every html element inside the user region points to a Form element by its formId.
			// The Form elements are looked up across the whole owner document and copied verbatim.
			if (node != null)
			{
				foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={htmlNode.Attributes["formId"].Value}]").OuterXml);
				}
			}
		}

		// Writes one table row. The row holds an optional Selected variable cell followed by
		// whatever each dynamic layout child contributes for its controls that the user region
		// does not place. Those children receive the region and its HTML forms so they can detect
		// which controls are already used.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			List<XmlNode> forms = null;
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			forms = this.GetHtmlForms(contentContainer);

			// The Selected variable is added only for grid layouts, and only when the region does
			// not already show it. It counts as shown when it is bound either as a data attribute
			// in the abstract form or as a gxAttribute in any referenced HTML form. A missing
			// region also counts as not showing it.
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !forms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> varParms = new Dictionary<string, object>();
				// The variable cell is emitted without a label.
				varParms["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, varParms));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Only children that implement IDynamicLayoutDefinitionNode contribute; other UI
			// element children are skipped.
			foreach (IDynamicLayoutDefinitionNode childNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
				childNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, forms);

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Returns one entry per html element in the container, in document order, each resolved to
		// its Form element by formId. With a null container it returns an empty list, so the later
		// Any call still works.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> both = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode temp in contentContainer.SelectNodes(".//html"))
				{
					// find the mapped node in form template to be placed
					both.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{temp.Attributes["formId"].Value}\"]"));
				}
			}
			return both;
		}

		// The four XPath expressions below are relative to a context node and embed the generated
		// control or variable names. Variable references in abstract forms are data elements whose
		// attribute value starts with "&". In HTML forms they are gxAttribute elements with an
		// AttID.
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}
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

		// Parses the Web Form part's editable content and returns the user-region table through
		// the out parameter. If the region is found, its markup is copied as is. Otherwise an
		// empty responsive table is emitted and the out node stays null.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc;

			doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);
			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				// A grid layout whose stored region has lost its grid control cannot be generated,
				// so this throws instead of emitting a form without a grid.
				if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				// For grid layouts the fallback scaffold contains a grid with one empty responsive
				// table row. This gives later edits a place to put grid items.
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
		}
		#endregion

		#region GenerateWeb

		// This node produces only the abstract form; the plain web form is always an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		#endregion

		#region GetVariables

		// Yields a single Boolean variable with the id "Selected" for grid layouts. Every other
		// layout type gets an empty sequence.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				var variable = new Variable(varPart);
				FormVariable ret = new FormVariable(variable, "Selected");
				variable.Type = eDBType.Boolean;

				yield return ret;
			}
		}

		#endregion

		#region GetMethod
		// For the grid subroutines listed here it returns a stub line when the layout is a grid
		// and null otherwise. Refresh and Start always get a placeholder comment naming the method
		// type. Load gets that placeholder only for grid layouts. All other ids are passed to the
		// base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "UserPagingPrevious":
				case "UserPagingFirst":
				case "UserPagingLast":
				case "UserPagingNext":
				case "SubGridSearch":
				case "RefreshGridPanelActions":
				case "LoadGridState":
				case "SaveGridState":
				case "UpdatePagingControls":
				case "DisplaySingleActions":
				case "DisplayPersistentActions":
				case "DisplayMultipleActions":
				case "HideSingleActions":
				case "HideMultipleActions":
				case "UMultirowItemSelected":
				case "SaveGridSettings":
				case "MultirowItemSelectedSubroutine":
					if (LayoutType != DynamicLayoutTypeEnum.Grid)
					{
						return null;
					}
					else
					{
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}

				case "Refresh":
				case "Start":
					// The method type is interpolated, so an event produces text such as "Code in
					// this Event will be included…".
					return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";

				case "Load":
					if (LayoutType != DynamicLayoutTypeEnum.Grid)
					{
						return null;
					}
					return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
			}

			return base.GetMethod(method);
		}
		#endregion GetMethod

		#region INodeGetDefaultValues
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			// Parses the current source of the object's Events part and takes the first parsed
			// event whose definition has the requested internal id. It returns that event's source
			// text, or null when no event matches.
			Dictionary<MethodDefAttribute, MethodCode> parsedMethods = base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			var eventDef = parsedMethods.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (eventDef != null)
				return parsedMethods[eventDef].Source;
			else
				return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Collects the internal name of every child of the UI elements node, in child order.
		public override List<String> GetCustomizableContentFields()
		{
			List<String> internalNames = new List<string>();
			foreach (BaseDesignerNode content in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				internalNames.Add(content.InternalName);
			}
			return internalNames;
		}

		#endregion

		#region Gets
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Returns the first event node whose MethodName equals the given name, or null when
			// none matches.
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode node = GetChildByType<LayoutDefinitionEventsNode>();
			// A missing events node yields an empty sequence instead of null.
			return node?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
		}

		#endregion

		// Works on a freshly parsed copy of the stored user region, so the stored Web Form part is
		// never modified. It returns that copy's markup after all the grid transformations have
		// been applied.
		public string GetGridAbstractWebForm(
			ILayoutContent content,
			IHTMLFormProcessor processor,
			string orders,
			string conditions,
			int maxRows,
			string sdtCollection,
			bool shouldIncludeRowSelection,
			Dictionary<string, string> methodNameMap)
		{
			var node = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(
				node,
				sdtCollection,
				orders,
				conditions,
				maxRows,
				shouldIncludeRowSelection,
				methodNameMap,
				content,
				processor);
			return node.OuterXml;
		}

		// The maps are built once and shared by every step that follows. The order is fixed for
		// several reasons. Removal of unused slots runs while names still hold their layout
		// values. Control names and events are renamed before UpdateHtmlForms, so the processor
		// receives the renamed HTML. Invisible attributes are appended last, after the grid
		// properties are set.
		public void ApplyGridTransformations(
			XmlNode node,
			string gridSDTCollection,
			string orders,
			string conditions,
			int maxRows,
			bool shouldIncludeRowSelection,
			Dictionary<string, string> layoutEventsMap,
			ILayoutContent content,
			IHTMLFormProcessor processor)
		{
			var htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			// The auxiliary map is filled here as well and is also merged into variableNameMap.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			// The grid's key is added by AddControlTransformationsForGrids when the content
			// implements a grid, or by the abstract-form scan when the stored form names a grid
			// control. If neither step adds it, the indexer throws KeyNotFoundException.
			ApplyGridSpecificTransformations(
				node,
				controlNameMap[GetControlNameFromId("Grid")],
				gridSDTCollection,
				htmlFormNodes,
				orders,
				conditions,
				maxRows,
				content.GetPagingMode(),
				content.GetScrollBar(),
				shouldIncludeRowSelection,
				content.GetColumnsExtraSmall(),
				content.GetColumnsSmall(),
				content.GetColumnsMedium(),
				content.GetColumnsLarge(),
				variableNameMap,
				content.GetDataSelector(),
				content.GetDataSelectorParameters(),
				content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		// Removes the markup of attribute slots and action slots that no content node fills. A
		// slot is unfilled when no content node's LayoutSlotName equals the slot's internal name.
		// Matches are removed from the abstract form and from every HTML form.
		private void RemoveWebFormForElementsMissingFromInstance(
			XmlNode node,
			Dictionary<string, XmlNode> htmlFormNodes,
			ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			foreach (LayoutDefinitionAttributesNode attributes in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode removedNode in node.SelectNodes(attributes.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(removedNode);
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode removedNode in html.SelectNodes(attributes.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(removedNode);
					}
				}
			}
			foreach (LayoutDefinitionActionNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode removedNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(removedNode);
				}
				foreach (var html in htmlFormNodes.Values)
				{
					foreach (XmlNode removedNode in html.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(removedNode);
					}
				}
			}
			// Nodes are collected first and removed afterwards, so that no removal happens while a
			// SelectNodes result is still being enumerated.
			foreach (XmlNode removedNode in nodesToRemove)
			{
				removedNode.ParentNode.RemoveChild(removedNode);
			}
		}

		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// The slot list is taken from the stored form. The node being transformed is not read
			// here.
			IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
			var invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
			var invisibleVariables = content.GetInvisibleVariables(variableSlots);
			// When the content reports nothing invisible, no section is added.
			if (!invisibleAttributes.Any() && !invisibleVariables.Any())
				return;

			// Invisible items go into the first grid table in the region. If the region has no
			// grid table, nothing is added even when invisible items exist.
			XmlNode hiddenSection = node.SelectSingleNode(".//grid/table");
			if (hiddenSection != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

				foreach (string attName in invisibleAttributes)
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(WebLayoutHelper.Attribute(attName));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}
				foreach (string variableId in invisibleVariables)
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(WebLayoutHelper.Variable(variableId));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}

				sb.Append(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				// The generated row is parsed into its own document and then imported. A node must
				// belong to the target document before it can be appended there.
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(sb.ToString());
				hiddenSection.AppendChild(
					hiddenSection.OwnerDocument.ImportNode(
						doc.DocumentElement,
						true));
			}
		}

		// Enumerated lazily. It returns the internal name of each layout variable that the stored
		// form shows, either as an abstract data binding or in any referenced HTML form.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(dynLayoutForm);
			LayoutDefinitionUIElementsNode container = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (LayoutDefinitionVariableNode layoutDefVariable in container.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (dynLayoutForm.SelectSingleNode(layoutDefVariable.VariableXpathSearchExpression) != null
					|| htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(layoutDefVariable.VariableHTMLXpathSearchExpression) != null))
				{
					yield return layoutDefVariable.InternalName;
				}
			}
		}

		// Each content node transforms the abstract form first. Then, for every HTML form, each
		// content node transforms that form, so contentNodes is enumerated once plus once per HTML
		// form.
		private void ApplyInstanceTransformations(
			XmlNode node,
			Dictionary<string, XmlNode> htmlFormNodes,
			IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			var rootNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode content in contentNodes)
			{
				content.ApplyTransformation(
					node,
					rootNode);
			}
			foreach (var html in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode content in contentNodes)
				{
					content.ApplyTransformationToHtmlForm(
						html,
						rootNode);
				}
			}
		}

		private void ApplyGridSpecificTransformations(
			XmlNode node,
			string gridControlName,
			string gridSDTCollection,
			Dictionary<string, XmlNode> htmlFormNodes,
			string orders,
			string conditions,
			int maxRows,
			string pagingMode,
			string scrollBar,
			bool shouldIncludeRowSelection,
			int columnsExtraSmall,
			int columnsSmall,
			int columnsMedium,
			int columnsLarge,
			Dictionary<string, string> variableNameMap,
			DataSelector dataSelector,
			string[] dataSelectorParameters,
			UniqueType unique)
		{
			// A stored layout without the grid control cannot take grid settings, so this throws
			// and names the object and the expected grid control.
			var gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}
			// The grid is renamed directly to its generated name here. Later control-name passes
			// look only for layout names, so they do not touch it again.
			gridNode.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}
			XmlDocument webPanelProperties = new XmlDocument();
			// The four multi_columns properties are set only when the grid already carries custom
			// properties. Otherwise the properties start from an empty Properties element and
			// those column counts are left out.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProps = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Variable names inside the custom properties XML are replaced as plain text. The
				// second Replace handles the same names written with "&amp;" as the ampersand. For
				// example, with the pair "&Selected_X" to "&Sel", the text "&amp;Selected_X"
				// becomes "&amp;Sel".
				foreach (KeyValuePair<string, string> variable in variableNameMap)
				{
					customProps = customProps.Replace(variable.Key, variable.Value);
					customProps = customProps.Replace(variable.Key.Replace("&", "&amp;"), variable.Value.Replace("&", "&amp;")); // sometimes in event handler of pattern event, the ampersand is converted into entity, so again doing the same
				}
				var customProperties = new XmlDocument();
				customProperties.LoadXml(customProps);
				SetCustomProperty(customProperties, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(customProperties, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(customProperties, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(customProperties, "multi_columns_lg", columnsLarge.ToString());

				webPanelProperties.InnerXml = customProperties.OuterXml;
			}
			else
			{
				webPanelProperties.InnerXml = "<Properties></Properties>";
			}
			// An empty or null orders string leaves any existing ControlOrder unchanged.
			// ControlWhere is always written, even when conditions is empty.
			if (!String.IsNullOrEmpty(orders))
				SetProperty(webPanelProperties, "ControlOrder", orders);
			SetProperty(webPanelProperties, "ControlWhere", conditions);
			// Any paging mode other than "InfiniteScrolling" writes InfiniteScrolling as "0" and
			// leaves ScrollBar unchanged. In infinite mode, ScrollBar is "1" only for the "Form"
			// scroll bar and "0" for anything else.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(webPanelProperties, "InfiniteScrolling", "1");
				if (scrollBar == "Form")
				{
					SetProperty(webPanelProperties, "ScrollBar", "1");
				}
				else
				{
					SetProperty(webPanelProperties, "ScrollBar", "0");
				}
			}
			else
			{
				SetProperty(webPanelProperties, "InfiniteScrolling", "0");
			}

			if (unique?.Data != null)
			{
				SetProperty(webPanelProperties, Common.ExtendProperties.UniqueHelper.UNIQUE_GRID_PROPERTY, Common.ExtendProperties.UniqueHelper.UniqueCustomPropertyValue(unique));
			}


			// The rebuilt properties document is written back as serialized XML into the grid
			// attribute. This replaces whatever value the attribute held before.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", webPanelProperties.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());
			// The parameters are stored comma-joined, so a parameter array {"&A", "&B"} becomes
			// "&A,&B".
			if (dataSelector != null)
			{
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			// Finds a Property whose Name text equals propName exactly and overwrites its Value.
			// Otherwise it appends a new Property to the first Properties element. For example,
			// with columnsSmall set to 2 and no existing entry, it adds a Property named
			// multi_columns_sm with the Value "2".
			XmlNode prop = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

			XmlNode propnode;
			XmlNode propname;
			XmlNode propvalue;

			if (prop != null)
				prop.ParentNode.SelectSingleNode("./Value").InnerText = value;
			else
			{
				propnode = customPropDoc.CreateElement("Property");
				propname = customPropDoc.CreateElement("Name");
				propvalue = customPropDoc.CreateElement("Value");
				propname.InnerText = propName;
				propvalue.InnerText = value;
				propnode.AppendChild(propname);
				propnode.AppendChild(propvalue);

				customPropDoc.SelectSingleNode("//Properties").AppendChild(propnode);
			}
		}

		// With row selection on, every Selected reference in the grid and in the HTML forms is
		// renamed to the mapped name. With it off, those references are removed.
		private void UpdateMultirowSelectVariable(
			XmlNode node,
			Dictionary<string, XmlNode> htmlFormNodes,
			bool shouldIncludeRowSelection,
			Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key is written by AddControlTransformationsForGrids only for content that
				// implements a grid. Each map value keeps its leading "&", so a data attribute
				// "&Selected_L" might become "&ProductsSelected".
				string selectedVarName = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool patternSupport = false;
				foreach (XmlNode selectedVar in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVar.Attributes["attribute"].Value = selectedVarName;
					patternSupport = true;
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVar in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVar.Attributes["AttID"].Value = selectedVarName;
						patternSupport = true;
					}
				}
				// Row selection was requested but the layout has no Selected variable to rename,
				// so generation stops with an error that names the object.
				if (!patternSupport)
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
			}
			else
			{
				foreach (XmlNode selectedVar in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVar.ParentNode.RemoveChild(selectedVar);
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVar in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVar.ParentNode.RemoveChild(selectedVar);
					}
				}
			}
		}

		// Detail forms follow the same parse, transform and serialize path as grids. They skip the
		// grid settings, the removal of empty slots and the invisible-attribute section.
		public string GetDetailAbstractWebForm(
			Dictionary<string, string> methodNameMap,
			ILayoutContent layoutContentNode,
			WebFormNode webFormNode)
		{
			var node = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(
				layoutContentNode,
				webFormNode,
				node,
				methodNameMap);
			return node.OuterXml;
		}

		// The maps must be built before any rewrite, because every step looks up names as they
		// appear in the stored layout.
		public void ApplyDetailTransformations(
			ILayoutContent content,
			IHTMLFormProcessor processor,
			XmlNode node,
			Dictionary<string, string> layoutEventsMap)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			var htmlFormNodes = GetHTMLFormNodes(node);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Rebinds auxiliary variables by exact value match. For example, a pair "&Aux" → "&GenAux"
		// rewrites data attribute="&Aux" in the abstract form and gxAttribute AttID="&Aux" in each
		// HTML form.
		private void ApplyAuxiliarVariableTransformations(
			XmlNode node,
			Dictionary<string, XmlNode> htmlFormNodes,
			Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> var in auxiliarVariablesMap)
			{
				foreach (XmlNode targetNode in node.SelectNodes($".//data[@attribute=\"{var.Key}\"]"))
				{
					targetNode.Attributes["attribute"].Value = var.Value;
				}
			}
			foreach (XmlNode html in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> var in auxiliarVariablesMap)
				{
					foreach (XmlNode targetNode in html.SelectNodes($".//gxAttribute[@AttID=\"{var.Key}\"]"))
					{
						targetNode.Attributes["AttID"].Value = var.Value;
					}
				}
			}
		}

		private void AddNamespaceToControlNamesAndEvents(
			XmlNode node,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> layoutEventsMap,
			Dictionary<string, XmlNode> htmlFormNodes)
		{
			// These XPath expressions start with //, so each one searches the whole owner document
			// from its root, not just the node subtree. Each key is replaced in a single pass.
			foreach (KeyValuePair<string, string> control in controlNameMap)
			{
				foreach (XmlNode targetNode in node.SelectNodes($"//*[@controlName=\"{control.Key}\"]"))
				{
					WebLayoutHelper.SetProperty(targetNode, "controlName", control.Value);
				}
			}
			foreach (KeyValuePair<string, string> layoutEvent in layoutEventsMap)
			{
				foreach (XmlNode targetNode in node.SelectNodes($"//*[@onClickEvent=\"{layoutEvent.Key}\"]"))
				{
					WebLayoutHelper.SetProperty(targetNode, "onClickEvent", layoutEvent.Value);
				}
			}
			// In HTML forms, events can appear as eventGX or Event attributes, and controls as
			// ControlName or id attributes. Each attribute kind gets its own pass with the
			// matching map.
			foreach (XmlNode html in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> layoutEvent in layoutEventsMap)
				{
					foreach (XmlNode targetNode in html.SelectNodes($"//*[@eventGX=\"{layoutEvent.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(targetNode, "eventGX", layoutEvent.Value);
					}
					foreach (XmlNode targetNode in html.SelectNodes($"//*[@Event=\"{layoutEvent.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(targetNode, "Event", layoutEvent.Value);
					}
				}
				foreach (KeyValuePair<string, string> control in controlNameMap)
				{
					foreach (XmlNode targetNode in html.SelectNodes($"//*[@ControlName=\"{control.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(targetNode, "ControlName", control.Value);
					}
				}
				foreach (KeyValuePair<string, string> control in controlNameMap)
				{
					foreach (XmlNode targetNode in html.SelectNodes($"//*[@id=\"{control.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(targetNode, "id", control.Value);
					}
				}
			}
		}

		// Registers each HTML form's inner markup with the processor, which returns a new form id.
		// The html reference in the region is then repointed to that id. This must run after the
		// renaming steps so that the registered markup already carries the generated names.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> htmlForm in htmlFormNodes)
			{
				XmlNode formNode = node.SelectSingleNode($".//html[@formId=\"{htmlForm.Key}\"]");
				int newFormId = processor.AddHTMLFormSection(htmlForm.Value.InnerXml);
				formNode.Attributes["formId"].Value = newFormId.ToString();
			}
		}

		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
			// The result is keyed by the formId text. Two html elements that point to the same
			// form would make Add throw ArgumentException.
			foreach (XmlNode targetNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(targetNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{targetNode.Attributes["formId"].Value}\"]"));
			}
			return htmlFormNodes;
		}

		// Rewrites layout event source into instance source in four regex passes, then drops
		// conditional slots. Pass one maps whole words that are control names. Pass two maps
		// "&var" followed by one character and a listed control property, using the
		// variable-as-control map. Pass three maps remaining "&var" tokens. Pass four maps quoted
		// Do targets, such as Do 'LoadGridState(L1)', through the method-name map.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			string retSource;
			Dictionary<string, string> controlNameMap, variableNameMap, varAsControlNameMap;
			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> executeExprMap;
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			executeExprMap = content.GetMethodNameTransformationMap(this);

			retSource = Regex.Replace(layoutSource, @"(?<!\w)(\w+)(?!\w)", new ControlMatchEvaluator(controlNameMap).Evaluator);
			retSource = Regex.Replace(retSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			retSource = Regex.Replace(retSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			// The hex escapes stand for the apostrophe and the double quote. The greedy .+ runs to
			// the last quote on the line.
			retSource = Regex.Replace(retSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(executeExprMap).Evaluator);
			retSource = RemoveUnneededSlots(retSource, content);
			return retSource;
		}

		// Only grid content has conditional slots removed. Any other content returns the source
		// unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
				return RemoveUnneddedSlotsForGrids(eventSource, content);

			return eventSource;
		}

		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string retSource = eventSource;
			// The GridHasRowSelection slot is removed when the content has no row selection. The
			// GridHasGridAssociatedActions slot is removed when it has no actions.
			if (!content.HasRowSelection())
				retSource = Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", retSource);
			if (!content.HasActions())
				retSource = Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", retSource);
			return retSource;
		}

		// Callers that do not need the auxiliary map use this overload. The auxiliary names are
		// still merged into variableNameMap.
		public void GetControlsAndVariablesTransformationMap(
			ILayoutContent content,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(
				content,
				controlNameMap,
				variableNameMap,
				varAsControlNameMap,
				auxiliarVariablesMap);
		}

		// Fills the maps in priority order. First come the user region and the grid, then the
		// content children, then auxiliary variables. The form scans run last and only fill names
		// that are still unmapped. The maps must start empty, because the user-region entry and
		// the auxiliary merge use Add, which throws ArgumentException on a key that is already
		// present.
		public void GetControlsAndVariablesTransformationMap(
			ILayoutContent content,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap,
			Dictionary<string, string> auxiliarVariablesMap)
		{
			// Mapping from internal control ids to actual control ids
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			// The grid control is added with Add, while the Selected variable is set with the
			// indexer. A grid entry already present would therefore throw.
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (KeyValuePair<string, string> auxVariable in auxiliarVariablesMap)
			{
				variableNameMap.Add(auxVariable.Key, auxVariable.Value);
			}

			// The scans read the stored form, so the mapped names come from the layout as saved
			// and not from any node being transformed.
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		private void AddControlTransformationsForGrids(
			ILayoutContent content,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(
			ILayoutContent content,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode rootNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			// Each content node adds its own entries to the shared maps, in content order. A later
			// node can overwrite an earlier one only if it uses the indexer.
			foreach (IDynamicLayoutContentNode content1 in content.GetContentNodes())
			{
				content1.AddControlsToTransformationMap(
					rootNode,
					controlNameMap,
					variableNameMap,
					varAsControlNameMap);
			}
		}

		private void AddControlTransformationsForAuxiliaryVariables(
			ILayoutContent content,
			Dictionary<string, string> variableNameMap)
		{
			// Maps each auxiliary variable "&Name" to "&" plus the generated panel name for that
			// variable.
			foreach (Variable var in GetAuxiliarVariables())
			{
				variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
			}
		}

		private void AddControlTransformationsForAbstractForms(
			ILayoutContent content,
			Dictionary<string, string> controlNameMap,
			XmlNode dynLayoutForm)
		{

			// Any element with a non-empty controlName that is still unmapped gets a generated
			// name from the content. Names mapped earlier keep their mapping.
			foreach (XmlNode targetNode in dynLayoutForm.SelectNodes(@"//*[@controlName][@controlName!=""""]"))
			{
				if (!controlNameMap.ContainsKey(targetNode.Attributes["controlName"].Value)) // add section names and tab names
				{
					controlNameMap[targetNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(targetNode.Attributes["controlName"].Value);
				}
			}
		}

		private void AddControlTransformationsForHTMLForms(
			ILayoutContent content,
			Dictionary<string, string> controlNameMap,
			XmlNode dynLayoutForm)
		{
			// The inner scans search the whole document and are repeated once per html element.
			// When the region has no html element, no HTML-form names are added.
			foreach (XmlNode htmlTargetNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode targetNode in dynLayoutForm.SelectNodes(@"//*[@ControlName][@ControlName!=""""]"))
				{
					if (!controlNameMap.ContainsKey(targetNode.Attributes["ControlName"].Value)) // add section names and tab names
					{
						controlNameMap[targetNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(targetNode.Attributes["ControlName"].Value);
					}
				}
				foreach (XmlNode targetNode in dynLayoutForm.SelectNodes(@"//*[@id][@id!=""""]"))
				{
					if (!controlNameMap.ContainsKey(targetNode.Attributes["id"].Value))
					{
						// Unmapped HTML ids are prefixed with the parent node's internal name. For
						// example, with a parent named "Layout1", the id "btnSave" maps to
						// "Layout1_btnSave".
						controlNameMap[targetNode.Attributes["id"].Value] = Parent.InternalName + "_" + targetNode.Attributes["id"].Value;
					}
				}
			}
		}

		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			// Reads the class attribute of the first grid table in the stored form. A missing
			// table, attribute or class value yields an empty sequence.
			XmlNode gridTable = dynLayoutForm.SelectSingleNode("//grid/table");
			if (gridTable != null && gridTable.Attributes != null && gridTable.Attributes["class"] != null)
			{
				string cssClass = gridTable.Attributes["class"].Value;
				if (!String.IsNullOrEmpty(cssClass))
				{
					// Splits on single spaces and drops empty pieces, so "a  b " yields "a" and
					// "b".
					return cssClass.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
				}
			}
			return Enumerable.Empty<string>();
		}

		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			// If the stored form has no grid table or the table has no controlName, the key is
			// null and the dictionary lookup throws ArgumentNullException.
			var gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			var controlName = gridTable?.Attributes["controlName"]?.Value;
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			return controlNameMap[controlName];
		}

		// Auxiliary variables are the non-standard variables of the object's Variables part whose
		// names are not in the list returned by LastGeneratedVariables.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			IEnumerable<string> layoutGeneratedVariables = base.LastGeneratedVariables();
			return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var =>
				!layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		// Parses a new document on every call. Callers can therefore mutate the returned node
		// freely, and edits never reach the Web Form part. The result is null when the stored form
		// has no user-region table.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument editableContent = new XmlDocument();
			editableContent.LoadXml((FormDesignerPart.KBObject.Parts.Get<WebFormPart>()).EditableContent);
			return editableContent.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		private static void SetProperty(object doc, object propName, object propValue)
		{
			// The document must be an XmlDocument whose root element is Properties. A Property
			// with a matching Name gets its Value text replaced; otherwise a new Name and Value
			// pair is appended under the root.
			XmlNode node = ((XmlDocument)doc).SelectSingleNode($"//Name[text() = '{propName}']/parent::Property/Value");
			if (node == null)
			{
				XmlNode prop, name, value;
				prop = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
				((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(prop);
				name = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
				name.InnerText = (string)propName;
				prop.AppendChild(name);
				value = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
				value.InnerText = (string)propValue;
				prop.AppendChild(value);
			}
			else
			{
				node.InnerText = (string)propValue;
			}
		}

		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			// Overwrites the attribute when it exists and creates it otherwise, so every call
			// leaves exactly one attribute with the given value.
			if (node.Attributes[name] != null)
				node.Attributes[name].Value = value;
			else
			{
				XmlAttribute att = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(att);
				node.Attributes[name].Value = value;
			}
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
