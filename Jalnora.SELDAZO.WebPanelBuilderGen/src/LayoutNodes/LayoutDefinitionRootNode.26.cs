/*
 * Builds and transforms the web form of a dynamic layout definition node, either for the
 * designer's own editing form or as XML adapted to one concrete use of the layout. For the
 * designer, GetAbstractWebForm wraps the stored UserRegion table, or a default one, in a main
 * table and adds a section for controls not yet placed. For generation, GetGridAbstractWebForm and
 * GetDetailAbstractWebForm reload the UserRegion subtree from the object's WebFormPart and build
 * control, variable and auxiliary-variable rename maps from the untouched layout. They then
 * rewrite the copy step by step, and the order of those steps matters. GetMappedSource applies the
 * same maps to event source text. Every method re-reads the stored form, so no parsed XML is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.CodeGeneration.Finders;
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
using Jalnora.SELDAZO.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enums;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Collections;
using LanviRa.Utils;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Collections.Generic;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Location;
using Artech.Common.Services;
using Artech.Core;
using Artech.Genexus.Common.Clauses;
using Jalnora.SELDAZO.Common.CodeParseHelper.KB.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Templates;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Generator.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Generator.Variables;
using LanviRa.UDMProperties;
using LanviRa.K2BPanel;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper.KB;
using Jalnora.SELDAZO.Common.CodeParseHelper.KB.Impl;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The ids declared by these attributes are the ones passed to GetControlNameFromId,
	// GetVariableNameFromId and MethodDefAttribute.InternalId throughout this class, such as
	// "Grid", "UserRegion", "MainTable" and "Selected"; the fourth argument is the name template
	// holding {InternalName}.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false
		, CaptionProperties = "Title"
		)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("DisplayMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'DisplayMultipleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'SaveGridState({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private_TypeAndBody, "'U_Search({InternalName})'", true)]
	[ControlDef("UserRegion", ControlType_Enum.ContentPlaceHolder, ControlVisibilityType_Enum.Any, "UserRegion", true)]
	[ControlDef("Grid", ControlType_Enum.ContentPlaceHolder, ControlVisibilityType_Enum.Any, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.ContentPlaceHolder, ControlVisibilityType_Enum.Any, "GridTable", true)]
	[ControlDef("MainTable", ControlType_Enum.ContentPlaceHolder, ControlVisibilityType_Enum.Internal_TypeAndBody, "MainTable_{InternalName}", false)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.ContentPlaceHolder, ControlVisibilityType_Enum.Any, "UnusedItemsSection", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Internal, "Selected_{InternalName}", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue,
		IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get
			{
				// A non-empty Title wins; an empty or null Title falls back to the base caption.
				return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
			}
		}

		// The value lives in the node's property bag. It is hidden from the property grid by
		// IsVisibleProperty, and when unset its default is computed in GetDefaultValue.
		[Category("Web Form Generation")]
		[NodePropertyDefinition]
		[DefaultValue(WebFormGenerators_Enum.DAC)]
		[BaseDesignerNodeVisibleResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		// The base resolver is tried first. Only WebFormGenerator is resolved here, so any other
		// property that reaches this point throws, and a new property with a computed default must
		// be added as another branch.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;
			else if (propertyName == "WebFormGenerator")
			{
				// The default depends on the model: a responsive web form default gives DAC,
				// otherwise KB.
				bool isResponsive = WebFormDefaultsProperty.IsResponsive((Jalnora.Common.Properties.IPropertyBag)FormDesignerPart.Model);
				value = isResponsive ? WebFormGenerators_Enum.DAC : WebFormGenerators_Enum.KB;
				return true;
			}
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// WebFormGenerator is always hidden; every other property name is reported as visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		// The && chain short-circuits: when base validation fails the component check is skipped,
		// and the folder check runs only when components are present.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return
				base.InternalValidateData(output) &&
				ValidateComponentsPresence(output) &&
				ValidateObjectLocation(output);
		}

		// Checks that the edited object sits somewhere below the DesignerLayouts folder of the
		// model. If that folder does not exist, nothing is checked. The method returns true in
		// every case, so the error it adds is reported through output only and does not change the
		// result of InternalValidateData.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject currentObject = this.FormDesignerPart.KBObject;
			Folder designerLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (designerLayoutsFolder != null)
			{
				// Walks up the parent chain until it reaches the folder's key or runs out of
				// parents. For an object in DesignerLayouts/Sub, the walk goes object, Sub,
				// DesignerLayouts and stops with a non-null value, so no error is added.
				while (currentObject != null && currentObject.Key != designerLayoutsFolder.Key)
				{
					currentObject = currentObject.Parent;
				}
				if (currentObject == null)
				{
					output.Add(new OutputError(
							string.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name),
							MessageLevel.Error,
							new FormDesignerPosition(this))
						);
				}
			}
			return true;
		}

		// A missing UI elements child and an empty one are treated alike. The message is added at
		// warning level, yet false is returned, so validation still fails.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			if ((uiElementsNode == null) || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(
						LanviRa.Resources.Messages.DynamicLayoutMustContainComponents,
						MessageLevel.Warning,
						new FormDesignerPosition(this))
					);
				return false;
			}

			return true;
		}

		#region IAbstractFormGenerator Members

		// The result is a GxMultiForm whose layout Form has id 1. Inside it, the MainTable has two
		// rows: the first holds the user region and the second holds the unused-items section. The
		// HTML forms referenced from the user region follow as sibling Form elements. The user
		// region must be written before the unused section, because that section needs to know
		// which controls are already placed.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			XmlNode contentContainer = null;
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// contentContainer stays null when the stored form has no UserRegion table; in that
			// case a default region is written and later steps treat nothing as placed.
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
			// Appended after the detail Form is closed, so each referenced Form becomes a sibling
			// of Form id 1 inside GxMultiForm.
			AppendLayoutsUsedInUserRegion(sb, contentContainer);
			sb.Append("</GxMultiForm>");
			return sb.ToString();
		}

		// Each html element under the user region names a Form through its formId attribute. That
		// whole Form element is copied from the source document. With a null node nothing is
		// appended.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if(node != null)
			{
				foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		// Writes one table row named UnusedItemsSection. For grid layouts, a cell with the
		// Selected variable comes first, then each UI element child that implements
		// IDynamicLayoutDefinitionNode appends its own unplaced controls. The child receives the
		// container and HTML forms so it can skip what the user already placed.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);
			// The Selected variable is added only for grid layouts when it is absent both from the
			// abstract form (a data element) and from every referenced HTML form (a gxAttribute
			// element). It is always added when there is no stored user region.
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid &&
				(contentContainer == null ||
				(contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
				!htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				var labelsAttribute = new Dictionary<string, object>();
				// The variable is emitted with no label.
				labelsAttribute["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, labelsAttribute));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			// Expects the UI elements child to exist; ValidateComponentsPresence is where its
			// absence is reported.
			foreach (var node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				((IDynamicLayoutDefinitionNode)node).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html element under the container to the Form element whose id equals its
		// formId. The list keeps document order. A null container gives an empty list.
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

		#endregion

		#region IWebFormGenerator Members

		// The "&" prefix marks a variable reference in the data element's attribute value. For
		// example, if GetVariableNameFromId("Selected") returned "Selected_L1", the expression
		// would be .//data[@attribute="&Selected_L1"].
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// The HTML form counterpart of the expression above: the variable appears as a gxAttribute
		// whose AttID carries the same "&"-prefixed name.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// Finds the table carrying the resolved UserRegion control name. The subtree it selects is
		// the root that GetDynamicLayoutWebFormRoot returns and that every generation transform
		// edits.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
			}
		}

		// Relative to the user region node: the grid whose controlName is the resolved Grid
		// control name.
		public string GridXpathSearchExpression
		{
			get
			{
				return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";
			}
		}

		// Parses the stored editable form and copies the user region verbatim when it exists. Grid
		// layouts must then contain the named grid inside it. When there is no user region, it
		// writes a default responsive UserRegion table with one cell. For grid layouts, that cell
		// holds a grid wrapping a GridTable with one empty row. In both branches the out node
		// reports what was found, or null.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);
			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
			if (node != null)
			{
				DynamicLayoutTypeEnum layoutType = this.LayoutType;
				// A grid layout whose user region lacks the grid cannot be generated, so this
				// stops the whole abstract form build.
				if (layoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				DynamicLayoutTypeEnum layoutType = this.LayoutType;
				if (layoutType == DynamicLayoutTypeEnum.Grid)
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

		// This node supplies its form only through GetAbstractWebForm; the plain web form is
		// always empty.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		#endregion

		#region IVariablesGenerator Members
		// Only grid layouts yield a variable: one Boolean bound to the "Selected" id. Other layout
		// types yield nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "Selected");
			}
			yield break;
		}
		#endregion

		#region IMethodsGenerator Members

		// The grid subroutines get a placeholder body only in grid layouts and null in other
		// layouts. Load likewise gets its comment only in grid layouts. Start and Refresh get the
		// comment in every layout. Any other id is left to the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			var methodInternalId = method.InternalId;
			switch (methodInternalId)
			{
				case "DisplaySingleActions":
				case "HideSingleActions":
				case "DisplayMultipleActions":
				case "HideMultipleActions":
				case "DisplayPersistentActions":
				case "UpdatePagingControls":
				case "RefreshGridPanelActions":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "SubGridSearch":
					if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					else
						return null;
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					return null;
				case "Start":
				case "Refresh":
					// MethodType is formatted by name, so an Event method yields "...Code in this
					// Event will be included...".
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				default:
					return base.GetMethod(method);
			}
		}

		// Parses the object's Events part and looks up the generated events by MethodDefAttribute.
		// It returns the source of the first definition whose InternalId equals eventId, or null
		// when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			var parsedLines = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
			var generatedEvents = GetEventsPartGeneratedEvents(parsedLines);
			MethodDefAttribute def = generatedEvents.Keys.FirstOrDefault(d => d.InternalId == eventId);
			if (def != null)
				return generatedEvents[def].Source;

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

		// The list holds the InternalName of every UI elements child, in child order.
		public override System.Collections.Generic.List<string> GetCustomizableContentFields()
		{
			System.Collections.Generic.List<string> contentFields = new System.Collections.Generic.List<string>();
			foreach (var n in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
				contentFields.Add(n.InternalName);

			return contentFields;
		}

		#endregion

		// Returns the first event child whose MethodName matches, or null. The events child itself
		// must exist.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => (n is LayoutDefinitionEventNode) && ((n as LayoutDefinitionEventNode).MethodName == methodName)) as LayoutDefinitionEventNode;
		}

		// Unlike the single lookup above, this one copes with a missing events child by returning
		// an empty sequence; the filtering is deferred until enumeration.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsNode == null)
				return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		// Works on a fresh copy of the stored user region, so the stored form is never altered.
		// The returned XML is only the UserRegion table after every grid transform.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			var dynLayoutForm = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(dynLayoutForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return dynLayoutForm.OuterXml;
		}

		// The maps are built first, from a freshly loaded stored form, so they reflect the
		// original names. The grid step looks up the grid by its original name, and so do the
		// instance and removal steps; all of them must therefore run before
		// AddNamespaceToControlNamesAndEvents renames controls. UpdateHtmlForms comes after the
		// renames so that the processor receives renamed HTML. The invisible section is appended
		// last, to the grid table.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows,
			bool shouldIncludeRowSelection,
			Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			var htmlFormNodes = GetHTMLFormNodes(node);
			Dictionary<string, string> controlsMap = new Dictionary<string, string>(), variablesMap = new Dictionary<string, string>(), varsAsControlsMap = new Dictionary<string, string>(),
				auxiliarVariablesMap = new Dictionary<string, string>();
			// The grid's entry in controlsMap is added only when content.ImplementsGrid() is true,
			// so this method expects grid content; otherwise the indexer below throws
			// KeyNotFoundException.
			GetControlsAndVariablesTransformationMap(content, controlsMap, variablesMap, varsAsControlsMap, auxiliarVariablesMap);

			ApplyGridSpecificTransformations(node, controlsMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows,
				content.GetPagingMode(),
				content.GetScrollBar(),
				shouldIncludeRowSelection,
				content.GetColumnsExtraSmall(),
				content.GetColumnsSmall(),
				content.GetColumnsMedium(),
				content.GetColumnsLarge(),
				variablesMap,
				content.GetDataSelector(),
				content.GetDataSelectorParameters());
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			// Runs after the content nodes' own transformations and removes only slots that no
			// content node fills.
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlsMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		// For every attribute slot and action slot of the definition whose InternalName matches no
		// content node's LayoutSlotName, it gathers the matching elements from the abstract form
		// and from each HTML form. For example, an attributes slot with no content node loses its
		// table in both places.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();

			foreach (var atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts =>  
							content.GetContentNodes().All( cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attrNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
					nodesToRemove.Add(attrNode);
				foreach (XmlNode htmlform in htmlFormNodes.Values)
					foreach(XmlNode attrNode in htmlform.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
						nodesToRemove.Add(attrNode);
			}

			foreach (var atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts =>
							content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attrNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
					nodesToRemove.Add(attrNode);
				foreach (XmlNode htmlform in htmlFormNodes.Values)
					foreach (XmlNode attrNode in htmlform.SelectNodes(atts.GetHTMLFormSearchExpression()))
						nodesToRemove.Add(attrNode);
			}

			// Removal is deferred until all searches are done, so no node is detached while its
			// XmlNodeList is still being read.
			foreach (var n in nodesToRemove)
			{
				n.ParentNode.RemoveChild(n);
			}
		}

		// The content decides which attributes and variables are invisible, given the variable
		// slots actually placed in the layout. If both sets are empty, or there is no grid table,
		// nothing changes. Otherwise one extra row with a "Section_Invisible" section, holding
		// each item, becomes the last row of the grid table.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			var variableSlots = GetVariableSlotsInWebForm();
			var invisibleComponents = content.GetInvisibleAttributes(variableSlots);
			var invisibleVariables = content.GetInvisibleVariables(variableSlots);
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleComponents) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
				return;

			XmlNode gridTable = node.SelectSingleNode(".//grid/table");
			if (gridTable == null)
				return;

			StringBuilder invisibleSectionContent = new StringBuilder();
			invisibleSectionContent.Append(WebLayoutHelper.BeginTableRow());
			invisibleSectionContent.Append(WebLayoutHelper.BeginTableCell());
			invisibleSectionContent.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (var component in invisibleComponents)
			{
				invisibleSectionContent.Append(WebLayoutHelper.BeginSectionItem());
				invisibleSectionContent.Append(WebLayoutHelper.Attribute(component));
				invisibleSectionContent.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (var variable in invisibleVariables)
			{
				invisibleSectionContent.Append(WebLayoutHelper.BeginSectionItem());
				invisibleSectionContent.Append(WebLayoutHelper.Variable(variable));
				invisibleSectionContent.Append(WebLayoutHelper.EndSectionItem());
			}
			invisibleSectionContent.Append(WebLayoutHelper.EndSection());
			invisibleSectionContent.Append(WebLayoutHelper.EndTableCell());
			invisibleSectionContent.Append(WebLayoutHelper.EndTableRow());

			// The markup is parsed into its own document and then imported, because an XmlDocument
			// will not accept a node that belongs to another document.
			var invisibleSection = new XmlDocument();
			invisibleSection.LoadXml(invisibleSectionContent.ToString());
			gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(invisibleSection.DocumentElement, true));
		}

		// Reloads the stored form and yields the InternalName of each variable slot found in the
		// abstract form or in any of its HTML forms. The sequence is lazy, so each enumeration
		// repeats the parse.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			var dynLayoutForm = GetDynamicLayoutWebFormRoot();
			var htmlFormNodes = GetHTMLFormNodes(dynLayoutForm);
			foreach(var varDef in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (dynLayoutForm.SelectSingleNode(varDef.VariableXpathSearchExpression) != null ||
					htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(varDef.VariableHTMLXpathSearchExpression) != null))
					yield return varDef.InternalName;
			}
			yield break;
		}

		// Every content node transforms the abstract form first. Then each HTML form is passed
		// through all content nodes in the same order.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode content in contentNodes)
			{
				content.ApplyTransformation(node, uiElementsNode);
			}
			foreach (var htmlFormNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode content in contentNodes)
				{
					content.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
				}
			}
		}

		// The grid must be present in the user region, or generation stops with an error naming
		// the object. After that, the grid's name, collection, custom properties, rows and data
		// selector are set, and the Selected variable is handled last.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows,
			string pagingMode, string scrollBar,
			bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
			Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
		{
			var gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));

			// The new name comes from controlsMap; the grid's original controlName was the key.
			gridNode.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customPropertiesDoc = new XmlDocument();
			// Existing custom properties keep their content, with variable names renamed through
			// the map, and get the four multi-column counts. Without them, an empty Properties
			// document is started and no column counts are written.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				var attValue = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> kvp in variableNameMap)
				{
					attValue = attValue.Replace(kvp.Key, kvp.Value);
					// The custom properties value holds XML text, so each variable name is
					// replaced both as written and with "&" escaped as "&amp;". For example,
					// "&Selected_L1" is also matched as "&amp;Selected_L1".
					attValue = attValue.Replace(kvp.Key.Replace("&", "&amp;"), kvp.Value.Replace("&", "&amp;"));
				}
				XmlDocument tmpDoc = new XmlDocument();
				tmpDoc.LoadXml(attValue);
				// An int count is written as text: columnsSmall of 2 sets multi_columns_sm to "2".
				// A Property element is appended when the name is not yet present.
				SetCustomProperty(tmpDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(tmpDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(tmpDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(tmpDoc, "multi_columns_lg", columnsLarge.ToString());
				customPropertiesDoc.InnerXml = tmpDoc.OuterXml;
			}
			else
			{
				customPropertiesDoc.InnerXml = "<Properties></Properties>";
			}
			// The order is written only when non-empty, while the conditions are written on every
			// call.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(customPropertiesDoc, "ControlOrder", orders);
			}
			SetProperty(customPropertiesDoc, "ControlWhere", conditions);
			// InfiniteScrolling paging writes "1" plus a ScrollBar of "1" for "Form" and "0" for
			// anything else. Any other paging mode writes "0" and leaves ScrollBar untouched.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(customPropertiesDoc, "InfiniteScrolling", "1");
				if (scrollBar == "Form")
				{
					SetProperty(customPropertiesDoc, "ScrollBar", "1");
				}
				else
				{
					SetProperty(customPropertiesDoc, "ScrollBar", "0");
				}
			}
			else
			{
				SetProperty(customPropertiesDoc, "InfiniteScrolling", "0");
			}
			// The whole properties document is stored back as one attribute value.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesDoc.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			//Base dataSelector property is handled on the Grid generator, in KBObjectImp. The web form's data selector is the one that should be used (although this leads to confusion)
			if (dataSelector != null)
			{
				// The parameters are joined with commas: { "&A", "&B" } becomes "&A,&B".
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}

			// Runs on the grid node, so for the abstract form only the grid's subtree is searched,
			// while each HTML form is searched in full.
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Searches the whole document for a Name with the given text and overwrites its sibling
		// Value. Otherwise it appends a new Property under the first Properties element, which may
		// sit at any depth, unlike in SetProperty.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode propNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if(propNode != null)
			{
				propNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
			else
			{
				XmlNode propertyNode = customPropDoc.CreateElement("Property");
				XmlNode nameNode = customPropDoc.CreateElement("Name");
				XmlNode valueNode = customPropDoc.CreateElement("Value");
				customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
				propertyNode.AppendChild(nameNode);
				propertyNode.AppendChild(valueNode);

				nameNode.InnerText = propName;
				valueNode.InnerText = value;
			}
		}

		// With row selection, the "&"-prefixed Selected key must be in the map, which
		// AddControlTransformationsForGrids adds. Every occurrence in the grid and in the HTML
		// forms is rebound, and finding none throws. Without row selection, every occurrence is
		// removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				string selectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];

				bool variableFound = false;
				foreach (XmlNode varNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					varNode.Attributes["attribute"].Value = selectedVariableName;
					variableFound = true;
				}
				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode varNode in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						varNode.Attributes["AttID"].Value = selectedVariableName;
						variableFound = true;
					}
				}
				if (!variableFound)
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
			}
			else
			{
				foreach (XmlNode varNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					varNode.ParentNode.RemoveChild(varNode);
				}
				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode varNode in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						varNode.ParentNode.RemoveChild(varNode);
					}
				}
			}
		}

		// The WebFormNode serves as the IHTMLFormProcessor that receives the HTML form sections.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			return node.OuterXml;
		}

		// Runs the same pipeline as the grid path without the grid step, slot removal or the
		// invisible section. The maps are again built before any renaming.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			Dictionary<string, string> controlsMap = new Dictionary<string, string>(), variablesMap = new Dictionary<string, string>(),
				varsAsControlsMap = new Dictionary<string, string>(), auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlsMap, variablesMap, varsAsControlsMap, auxiliarVariablesMap);

			var htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlsMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Keys and values both carry the "&" prefix, so "&Total" mapped to "&X" rewrites data
		// attribute="&Total" and gxAttribute AttID="&Total" to "&X".
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var variableNamePair in auxiliarVariablesMap)
			{
				foreach (XmlNode varNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", variableNamePair.Key)))
				{
					varNode.Attributes["attribute"].Value = variableNamePair.Value;
				}
			}
			foreach (XmlNode formNode in htmlFormNodes.Values)
			{
				foreach (var variableNamePair1 in auxiliarVariablesMap)
				{
					foreach (XmlNode varNode in formNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", variableNamePair1.Key)))
					{
						varNode.Attributes["AttID"].Value = variableNamePair1.Value;
					}
				}
			}
		}

		// Each key k with value v changes any controlName, onClickEvent, eventGX, Event,
		// ControlName or id attribute equal to k into v. The paths start with "//", so they search
		// the owner document as a whole rather than only the given subtree. The Form elements are
		// therefore renamed in place before UpdateHtmlForms reads them.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> kvp in controlNameMap)
			{
				foreach (XmlNode controlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", kvp.Key)))
				{
					WebLayoutHelper.SetProperty(controlNode, "controlName", kvp.Value);
				}
			}
			foreach (KeyValuePair<string, string> kvp in layoutEventsMap)
			{
				foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", kvp.Key)))
				{
					WebLayoutHelper.SetProperty(eventNode, "onClickEvent", kvp.Value);
				}
			}
			foreach (var formNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> kvp in layoutEventsMap)
				{
					foreach (XmlNode eventNode in formNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", kvp.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "eventGX", kvp.Value);
					}
					foreach (XmlNode eventNode in formNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", kvp.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "Event", kvp.Value);
					}
				}
				foreach (KeyValuePair<string, string> kvp in controlNameMap)
				{
					foreach (XmlNode controlNode in formNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", kvp.Key)))
					{
						WebLayoutHelper.SetProperty(controlNode, "ControlName", kvp.Value);
					}
				}
				foreach (KeyValuePair<string, string> kvp in controlNameMap)
				{
					foreach (XmlNode controlNode in formNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", kvp.Key)))
					{
						WebLayoutHelper.SetProperty(controlNode, "id", kvp.Value);
					}
				}
			}
		}

		// Each HTML form's inner XML is registered with the processor, and the html element's
		// formId is replaced by the section id returned. This is how the output comes to point at
		// the processor's sections instead of the stored Form ids.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> htmlFormNode in htmlFormNodes)
			{
				XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + htmlFormNode.Key + "\"]");

				//Section must be added with processor to ensure ClientScript is properly handled
				int sectionId = processor.AddHTMLFormSection(htmlFormNode.Value.InnerXml);
				htmlNode.Attributes["formId"].Value = sectionId.ToString();
			}
		}

		// Maps each formId found under the node to its Form element in the same document. Two html
		// elements with the same formId make Dictionary.Add throw.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			var htmlFormNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}
			return htmlFormNodes;
		}

		// Rewrites layout event source for one concrete use, applying the same maps as the form
		// transforms in four passes: controls, variables used as controls, plain variables, then
		// the subroutine names called with Do.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			var controlsMap = new Dictionary<string, string>();
			var variablesMap = new Dictionary<string, string>();
			var varAsControlsMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlsMap, variablesMap, varAsControlsMap);
			var methodMap = content.GetMethodNameTransformationMap(this);

			// A name needs a non-word character on each side to match, so a name at the very start
			// or very end of the source is not seen. Each match goes to a ControlMatchEvaluator
			// built over controlsMap.
			string eventSource = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlsMap).Evaluator);

			//First do varAsControls replacement, because they are more specific and if a variable has a substring equal to another variable,
			//the wrong variable might be replaced
			eventSource = Regex.Replace(eventSource, string.Format("(&[a-zA-Z][a-zA-Z_0-9]*).({0})\\W?", string.Join("|", webControlProperties)), new ControlMatchEvaluator(varAsControlsMap).Evaluator, RegexOptions.IgnoreCase);
			//Vars might be used along with a property in Web Controls or alone in variables, first check for the var and propName variant, because if not
			//it might check the wrong variable.
			eventSource = Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variablesMap).Evaluator);

			// Matches Do followed by spaces or tabs and a quoted name in single or double quotes,
			// such as Do 'UpdatePagingControls(L1)'.
			eventSource = Regex.Replace(eventSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodMap).Evaluator);

			// Conditional slots are stripped after all renaming is done.
			eventSource = RemoveUnneededSlots(eventSource, content);

			return eventSource;
		}

		// Source for non-grid content is returned unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid() == false)
				return eventSource;
			return RemoveUnneddedSlotsForGrids(eventSource, content);
		}

		// Each slot is removed on its own: content without row selection loses
		// GridHasRowSelection, and content without actions loses GridHasGridAssociatedActions;
		// content with neither loses both.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string sourceToReturn = eventSource;
			if (!content.HasRowSelection())
			{
				sourceToReturn = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", sourceToReturn);
			}
			if (!content.HasActions())
			{
				sourceToReturn = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", sourceToReturn);
			}
			return sourceToReturn;
		}

		// The auxiliary map here is local, but its entries are still merged into variableNameMap
		// by the overload below.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// The explicit mappings come first: user region, grid, content nodes, auxiliary variables.
		// Names found afterwards in the abstract and HTML forms are added only when not yet
		// mapped, so the explicit mappings win. Several steps use Add, so callers pass fresh
		// dictionaries, and an auxiliary variable already mapped by a content node makes the merge
		// throw ArgumentException.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (KeyValuePair<string, string> map in auxiliarVariablesMap)
			{
				variableNameMap.Add(map.Key, map.Value);
			}

			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// Both sides of the Selected mapping carry "&", matching how variables appear in data
		// attributes and in source.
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
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode cn in content.GetContentNodes())
			{
				cn.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Each auxiliary variable "&Name" maps to "&" plus the name the content gives it in the
		// generated panel.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable variable in GetAuxiliarVariables())
			{
				variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
			}
		}

		// Every element with a non-empty controlName, searched across the whole document, is
		// mapped to the content's generated name unless the name is already mapped.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode abNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(abNode.Attributes["controlName"].Value))
				{
					controlNameMap[abNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(abNode.Attributes["controlName"].Value);
				}
			}
		}

		// Runs only when an html element exists. ControlName values get the content's generated
		// name, and id values are prefixed with the parent's InternalName: parent "Panel1" and id
		// "btn" give "Panel1_btn". The inner searches cover the whole document for each html
		// element, and the ContainsKey guard keeps later passes from changing earlier entries.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode hfNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(hfNode.Attributes["ControlName"].Value))
					{
						controlNameMap[hfNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(hfNode.Attributes["ControlName"].Value);
					}
				}
				foreach (XmlNode hfNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(hfNode.Attributes["id"].Value))
					{
						controlNameMap[hfNode.Attributes["id"].Value] = Parent.InternalName + "_" + hfNode.Attributes["id"].Value;
					}
				}
			}

		}

		// Splits the grid table's class attribute on spaces and drops empty pieces, so "a  b "
		// yields "a" and "b". The result is empty when there is no grid table or no class.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridTable != null && gridTable.Attributes != null && gridTable.Attributes["class"] != null)
			{
				string classes = gridTable.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classes))
				{
					return classes.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}
			return System.Linq.Enumerable.Empty<string>();
		}

		// Reads the stored grid table's controlName and returns what the maps turn it into. A grid
		// table with a controlName present in the map is required, since a null or unmapped key
		// makes the indexer throw.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string controlName = null;
			XmlNode gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridTable != null)
			{
				XmlNode attributeNode = gridTable.Attributes["controlName"];
				if (attributeNode != null)
					controlName = attributeNode.Value;
			}
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>(), variableNameMap = new Dictionary<string, string>(),
				varAsControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			return controlNameMap[controlName];
		}

		// Auxiliary variables are the object's variables that are neither standard nor among those
		// last generated for this layout.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = this.LastGeneratedVariables();
			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		// Each call parses the stored content into a new document, so callers can change the
		// returned node freely without touching the stored part or one another's copies. It
		// returns null when the form has no user region.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument dynLayoutForm = new XmlDocument();
			dynLayoutForm.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return dynLayoutForm.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// Requires Properties to be the document element, since new entries are appended under
		// "/Properties". The Value is found through the Name's parent Property, and the object
		// arguments are cast to string.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode propNode = (System.Xml.XmlNode)((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (propNode == null)
			{
				XmlNode propertyNode = ((System.Xml.XmlDocument)doc).CreateNode(System.Xml.XmlNodeType.Element, "Property", null);
				XmlNode nameNode = ((System.Xml.XmlDocument)doc).CreateNode(System.Xml.XmlNodeType.Element, "Name", null);
				XmlNode valueNode =((System.Xml.XmlDocument)doc).CreateNode(System.Xml.XmlNodeType.Element, "Value", null);
				((System.Xml.XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(propertyNode);
				propertyNode.AppendChild(nameNode);
				propertyNode.AppendChild(valueNode);

				nameNode.InnerText = (string)propName;
				valueNode.InnerText = (string)propValue;
			}
			else
			{
				propNode.InnerText = (string)propValue;
			}
		}

		// An attribute is created on every call but appended only when missing; the value is then
		// set on whichever attribute is present.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			XmlAttribute prop = node.OwnerDocument.CreateAttribute(name);
			if (node.Attributes[name] == null)
				node.Attributes.Append(prop);
			node.Attributes[name].Value = value;
		}

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
