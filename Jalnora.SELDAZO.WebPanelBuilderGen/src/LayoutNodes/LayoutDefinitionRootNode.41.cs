/*
 * Defines the designer root node for a dynamic layout and turns its stored web form into markup
 * for panels that use it. At design time it validates its children and location, and emits an
 * abstract web form: a main table whose first row holds the user region and whose second row lists
 * unused controls. For Grid layouts it adds a boolean "Selected" variable and stub subroutines.
 * When a layout is applied to a content instance, it builds maps from layout names to generated
 * names and then rewrites a parsed copy of the user region and its linked HTML forms in a fixed
 * order of steps. The same maps drive regex rewriting of event source. Each call to
 * GetDynamicLayoutWebFormRoot re-parses the web form part, so every transformation works on a
 * fresh document and never edits the stored part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Converters;
using Artech.Architecture.UI.Framework.Images;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Resources;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Controls;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.Helpers.Comparison.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.DesignPatterns;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CommandHandlers;
using Jalnora.SELDAZO.ObjectDesigner.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Panel.Design;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Validators.Controls.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Validators.Controls.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Validators.Controls.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Validators.Panel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Validators.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Validators.Dynamic;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using DynamicLayoutHelper = Jalnora.SELDAZO.ObjectDesigner.DynamicLayoutHelper;
using Icons = LanviRa.Resources.Icons;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The first argument of each ControlDef, VariableDef and MethodDef attribute is the id that
	// the code below passes to GetControlNameFromId and GetVariableNameFromId, for example
	// "UserRegion", "Grid" and "Selected". Renaming an id here means renaming it in those calls.
	[NodeDefinition ("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof (Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[ControlDef ("UserRegion", ControlType_Enum.UDM_Attribute, ControlVisibilityType_Enum.Public, "UserRegion", true)]
	[ControlDef ("UnusedItemsSection", ControlType_Enum.UDM_Attribute, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
	[ControlDef ("Grid", ControlType_Enum.UDM_Attribute, ControlVisibilityType_Enum.Public, "Grid", true)]
	[ControlDef ("GridTable", ControlType_Enum.UDM_Attribute, ControlVisibilityType_Enum.Public, "GridTable", true)]
	[VariableDef ("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
	[ControlDef ("MainTable", ControlType_Enum.UDM_Attribute, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
	[MethodDef ("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", true)]
	[MethodDef ("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", true)]
	[MethodDef ("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Load", true)]
	[MethodDef ("LoadGridState", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
	[MethodDef ("SaveGridState", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
	[MethodDef ("SubGridSearch", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
	[MethodDef ("HideSingleActions", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
	[MethodDef ("DisplayPersistentActions", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef ("RefreshGridPanelActions", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef ("DisplaySingleActions", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef ("UpdatePagingControls", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef ("HideMultipleActions", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef ("UserPagingFirst", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef ("UserPagingPrevious", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef ("UserPagingNext", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
	[MethodDef ("UserPagingLast", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
	[MethodDef ("MultirowItemSelectedSubroutine", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Shows the Title when it has text and the base caption when it is null or empty; Title is
		// also the caption property named in NodeDefinition.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty (Title))
					return base.InternalCaption;
				return Title;
			}
		}
		#region Web Form Generation properties

		// The value used when this property is not set comes from GetDefaultValue, which depends
		// on the model. IsVisibleProperty keeps the property hidden in the property grid.
		[DefaultValue (WebFormGenerators_Enum.GenexusLayout)]
		[Category ("Web Form Generation")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver ("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum> ("WebFormGenerator"); }
			set { SetPropertyValue ("WebFormGenerator", value); }
		}
		#endregion


		// Lets the base class resolve the name first. Any other name that is not
		// "WebFormGenerator" throws, so a new property whose default the base does not supply
		// needs its own branch here.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;
			else if (propertyName == "WebFormGenerator")
			{
				// A responsive model defaults to GenexusLayout and any other model defaults to
				// Disabled.
				bool isResponsive = (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model));
				value = isResponsive ? WebFormGenerators_Enum.GenexusLayout : WebFormGenerators_Enum.Disabled;
				return true;
			}
			else
				throw new WebPanelDesignerException(
					string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Only "WebFormGenerator" is hidden; every other property name is reported visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		protected override bool InternalValidateData (OutputMessages output) {
			// The && chain stops at the first failure, so the folder warning is not produced when
			// the components check has already failed.
			bool isValid = true;

			isValid = isValid && ValidateComponentsPresence(output);
			isValid = isValid && ValidateObjectLocation(output);

			return isValid;
		}

		// Walks up the parent chain of the designed object until it reaches the "DesignerLayouts"
		// folder, comparing keys. Reaching null means the object is not under that folder, which
		// gives a warning only. When the folder does not exist, no check is made. The method
		// returns true in every case, so it never fails validation.
		private bool ValidateObjectLocation(OutputMessages output) {
			KBObject current = FormDesignerPart.KBObject;
			Folder designerLayoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

			if (designerLayoutsFolder != null) {
				while (current != null && current.Key != designerLayoutsFolder.Key)
					current = current.Parent;

				if (current == null) {
					output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name),
						MessageLevel.Warning, new FormDesignerPosition(this)));
				}
			}

			return true;
		}

		// A missing UI elements child and one with no children both give the same error and fail
		// validation.
		private bool ValidateComponentsPresence (OutputMessages output) {
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode> ();

			if (uiElementsNode == null || uiElementsNode.Children.Count == 0) {
				output.Add (new OutputError (Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition (this)));
				return false;
			}

			return true;
		}


		// Writes one GxMultiForm document whose root form has id 1 and type layout. The main table
		// has two rows: the first holds the user region (existing or skeleton) and the second
		// holds the unused items section. The HTML forms referenced from the user region are
		// appended as sibling Form elements after the detail is closed.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			XmlNode contentContainer;
			// Must run first, because it sets contentContainer. That value is null when the web
			// form has no user region yet, and both later steps accept null.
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

		// For each html element in the region, copies the whole Form element whose id equals its
		// formId, so those forms travel with the abstract form. A null node adds nothing.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node == null)
				return;

			foreach (XmlNode html in node.SelectNodes(".//html"))
			{
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
			}
		}

		// Builds a table named by the "UnusedItemsSection" id with one row. For a Grid layout, it
		// places the Selected variable here when the user region does not already reference it. It
		// then lets each UI element child that implements IDynamicLayoutDefinitionNode append its
		// own unused controls, given the region and its HTML forms to check against.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));

			sb.Append(WebLayoutHelper.BeginTableRow());

			var html = GetHtmlForms(contentContainer);

			// The Selected variable is added when the layout is Grid and either there is no region
			// yet or neither the region's data nodes nor any HTML form's gxAttribute refer to it.
			// For example, a new Grid layout with no stored region always gets the variable in
			// this section.
			if (LayoutType == DynamicLayoutTypeEnum.Grid &&
				(contentContainer == null ||
				 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
				  !html.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				var variableProperties = new Dictionary<string, object>();
				// The variable is emitted with its label position set to None.
				variableProperties["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, variableProperties));

				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// This step requires the UI elements child to exist; ValidateComponentsPresence is
			// what reports its absence.
			foreach (var node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				(node as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, html);
			}

			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());
		}
		// Returns, in document order, the Form element that each html element in the container
		// points to by formId; the list is empty when the container is null.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> html = new List<XmlNode>(); ;
			if (contentContainer != null)
			{
				foreach (XmlNode h in contentContainer.SelectNodes(".//html"))
				{
					html.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + h.Attributes["formId"].Value + "\"]"));
				}
			}
			return html;
		}

		// Abstract forms refer to a variable through data/@attribute, with the variable name
		// prefixed by "&". For example, if GetVariableNameFromId("Selected") returns
		// "Selected_Orders", this matches data elements whose attribute is "&Selected_Orders".
		public string SelectedVariableXpathSearchExpression
		{
			get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]"; }
		}
		// The same variable as it appears inside HTML forms, where it is referenced through
		// gxAttribute/@AttID.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]"; }
		}
		

		// Locates the user region table by its generated control name. GetAbstractWebForm and
		// GetDynamicLayoutWebFormRoot both use this as the root of everything the layout
		// contributes.
		public string UserRegionXpathSearchExpression
		{
			get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; }
		}

		// Grid control search relative to the user region; ApplyGridSpecificTransformations
		// requires a match.
		public string GridXpathSearchExpression
		{
			get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
		}

		// Parses the part's editable content into a new document. When a user region exists, its
		// XML is copied unchanged, but a Grid layout whose region lacks the Grid control throws.
		// Otherwise a skeleton is written: a responsive UserRegion table with one cell and, for
		// Grid layouts, a Grid holding a GridTable with one empty row. The out node is the
		// existing region, or null when the skeleton was used.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(webFormPart.EditableContent);

			node = document.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				DynamicLayoutTypeEnum dynamicLayoutType = LayoutType;

				if (dynamicLayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
					throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));

				sb.Append(node.OuterXml);
			}
			else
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
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			return   string.Empty;
		}

		// Only Grid layouts contribute a variable: a boolean with id "Selected", matching the
		// VariableDef attribute. Because this is an iterator, LayoutType is read when the sequence
		// is enumerated, not when the method is called.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType != DynamicLayoutTypeEnum.Grid)
				yield break;

			Variable variable = new Variable(varPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "Selected");
		}

		// Grid subroutine ids get a one-line stub comment for Grid layouts and null otherwise.
		// Start and Refresh always get a comment naming the method type, Load gets it only for
		// Grid layouts, and any other id is resolved by the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodName = method.InternalId;


			switch (methodName) {
				case "HideMultipleActions":
				case "DisplaySingleActions":
				case "RefreshGridPanelActions":
				case "UpdatePagingControls":
				case "HideSingleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
				case "SaveGridState":
				case "SaveGridSettings":
				case "LoadGridState":
				case "SubGridSearch":
				case "UserPagingFirst":
				case "UserPagingNext":
				case "UserPagingPrevious":
				case "UserPagingLast":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
					return LayoutType == DynamicLayoutTypeEnum.Grid ? "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel" : null;

				case "Refresh":
				case "Start":
					return string.Format ("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

				case "Load":
					return LayoutType == DynamicLayoutTypeEnum.Grid ? string.Format ("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType) : null;

				default:
					return base.GetMethod (method);
			}
		}

		// Parses the current events source on every call and pairs method definitions with
		// generated events through GetEventsPartGeneratedEvents. It returns the source of the
		// first event whose definition InternalId equals eventId, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			string mappedSource = null;
			var eventSource = FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source;
			var parsedSource = CodeFragment.GetParsedEventLines(eventSource);
			var methodsDictionary = GetEventsPartGeneratedEvents(parsedSource);
			var key = methodsDictionary.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (key != null)
				mappedSource = methodsDictionary[key].Source;

			return mappedSource;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Returns the internal name of each UI element child in child order, duplicates kept. The
		// UI elements child must exist.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> fieldList = new List<string>();
			LayoutDefinitionUIElementsNode node = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (var child in node.Children)
			{
				fieldList.Add(child.InternalName);
			}

			return fieldList;
		}

		// Returns the first event node whose MethodName equals methodName, or null. This one
		// requires the events child to exist, while GetLayoutDefinitionEventNodes returns an empty
		// sequence when it is missing.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			var eventNode = GetChildByType<LayoutDefinitionEventsNode>()
				.Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode) n).MethodName == methodName);
			return eventNode as LayoutDefinitionEventNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			var eventNodes = GetChildByType<LayoutDefinitionEventsNode>();

			// Children of other types are skipped by the type filter before the cast.
			return eventNodes == null
				? Enumerable.Empty<LayoutDefinitionEventNode>()
				: eventNodes.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		// Works on a freshly parsed copy of the user region, so the stored web form part stays
		// unchanged; the processor receives the HTML forms and hands back their new ids.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders,
											string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			var node = GetDynamicLayoutWebFormRoot();

			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return node.OuterXml;
		}
		// Step order matters here. HTML forms are collected first, keyed by their original formId,
		// because UpdateHtmlForms later overwrites those ids. Grid renaming uses names from the
		// layout before any namespacing. Instance transformations run before missing slots are
		// removed. HTML forms are registered with the processor only after every edit to them, and
		// the invisible section is added last.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders,
											string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			var htmlFormNodes = GetHTMLFormNodes(node);
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();
			var auxiliaryVariableMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliaryVariableMap);
			// The controlNameMap indexer throws unless content.ImplementsGrid() added the Grid
			// entry, so this path requires grid content.
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, 
				orders, conditions, maxRows, shouldIncludeRowSelection, 
				content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliaryVariableMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			// Runs after instance transformations, so each content node has already edited its own
			// slot before unused slots are cut out.
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			// The processor receives each form's InnerXml at this point, so later edits to
			// htmlFormNodes would not reach the output.
			UpdateHtmlForms(node, htmlFormNodes, processor);

			AddInvisibleAttributes(node, content);
		}

		// Finds each attributes node and action node in the layout that no content node fills,
		// where a slot is filled when a content node's LayoutSlotName equals the node's internal
		// name. Their elements are removed from the abstract form and from every HTML form. For
		// example, with slots "Main" and "Extra" and content filling only "Main", everything found
		// for "Extra" is removed.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			var toRemove = new List<XmlNode>();

			var fields = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>();

			foreach (var atts in fields.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode n in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					toRemove.Add(n);
				}
				foreach (var htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						toRemove.Add(n);
					}
				}
			}

			var actions = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>();

			foreach (var action in actions.Where(action => content.GetContentNodes().All(cn => cn.LayoutSlotName != action.InternalName)))
			{
				foreach (XmlNode n in node.SelectNodes(action.GetAbstractFormSearchExpression()))
				{
					toRemove.Add(n);
				}
				foreach (var htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(action.GetHTMLFormSearchExpression()))
					{
						toRemove.Add(n);
					}
				}
			}

			// Matches are removed only after all searches are done, so no removal happens while a
			// SelectNodes result is being enumerated.
			foreach (var n in toRemove)
			{
				n.ParentNode.RemoveChild(n);
			}
		}

		// Asks the content for its attributes and variables that are not visible, passing the
		// variable slots the form actually uses. Nothing is added when both lists are empty or
		// when there is no grid table. Otherwise one table row holding a section, with one section
		// item per attribute and per variable, is appended as the grid table's last child.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			var variableSlots = GetVariableSlotsInWebForm();
			var invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
			var invisibleVariables = content.GetInvisibleVariables(variableSlots);

			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
				return;

			var gridTable = node.SelectSingleNode(".//grid/table");

			if (gridTable == null)
				return;

			var sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

			foreach (var attribute in invisibleAttributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(attribute));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			foreach (var variable in invisibleVariables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(variable));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The built row is parsed as its own document, so the helper output must form a single
			// element; ImportNode with deep copy then moves it into the grid's document.
			var invisibleSectionDoc = new XmlDocument();
			invisibleSectionDoc.LoadXml(sb.ToString());

			gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(invisibleSectionDoc.DocumentElement, true));
		}

		// Iterator: the web form is parsed only when enumeration starts. A variable node's
		// internal name is yielded when its variable appears either in the abstract region or in
		// any of its HTML forms.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			var webFormRoot = GetDynamicLayoutWebFormRoot();
			var htmlFormNodes = GetHTMLFormNodes(webFormRoot);

			foreach (var variableNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
					|| htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return variableNode.InternalName;
				}
			}
		}

		// Every content node edits the abstract form first, and then every content node edits each
		// HTML form in turn. contentNodes is therefore enumerated once plus once per HTML form and
		// must give the same items each time.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, uiElementsNode);
			}
			
			foreach (var htmlForm in htmlFormNodes.Values)
			{
				foreach (var contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlForm, uiElementsNode);
				}
			}
		}

		// Throws when the region has no Grid control. Otherwise it renames the grid to its
		// generated name, sets its collection when one is given, and rebuilds the custom
		// properties XML: stored properties with variables renamed and the four column counts
		// updated, or an empty Properties root. ControlOrder is written only for non-empty orders,
		// while ControlWhere and rows are always written. The Selected variable is handled last.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, 
			Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection,
			int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
		{
			var dynamicLayoutContentContainer = node.SelectSingleNode(GridXpathSearchExpression);

			if (dynamicLayoutContentContainer == null)
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));

			dynamicLayoutContentContainer.Attributes["controlName"].Value = gridControlName;

			if (gridSDTCollection != null)
				WebLayoutHelper.SetProperty(dynamicLayoutContentContainer, "collection", gridSDTCollection);

			var customPropDoc = new XmlDocument();

			if (dynamicLayoutContentContainer.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				var customPropStr = dynamicLayoutContentContainer.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

				// For example, with an entry "&A" mapped to "&B", the first replace turns "&A"
				// into "&B" and the second turns "&amp;A" into "&amp;B"; the raw key does not
				// match inside "&amp;A" because "amp;" follows the ampersand.
				foreach (var entry in variableNameMap)
				{
					// Each variable name is replaced both raw and with its ampersand escaped as
					// &amp;, since the custom properties are stored as an XML string in which the
					// ampersand may already be escaped.
					customPropStr = customPropStr.Replace(entry.Key, entry.Value);

					customPropStr = customPropStr.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
				}

				customPropDoc = new XmlDocument();
				customPropDoc.LoadXml(customPropStr);

				SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

				customPropDoc.InnerXml = customPropDoc.OuterXml;
			}
			else
			{
				// An empty Properties root lets SetProperty append under "/Properties" when the
				// grid had no stored custom properties.
				customPropDoc.InnerXml = "<Properties></Properties>";
			}

			if (!string.IsNullOrEmpty(orders))
				SetProperty(customPropDoc, "ControlOrder", orders);

			SetProperty(customPropDoc, "ControlWhere", conditions);

			SetXmlProperty(dynamicLayoutContentContainer, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);
			SetXmlProperty(dynamicLayoutContentContainer, "rows", maxRows.ToString());

			UpdateMultirowSelectVariable(dynamicLayoutContentContainer, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Updates the Value of the first Property whose Name text equals propName anywhere in the
		// document, or appends a new Property with Name and Value under the first Properties
		// element. A null document is ignored, and propName is placed inside quotes in the XPath
		// as it is.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			if (customPropDoc != null)
			{
				XmlNode propName​Node = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
				if (propName​Node != null)
				{
					propName​Node.ParentNode.SelectSingleNode("./Value").InnerText = value;
				}
				else
				{
					XmlNode newProp = customPropDoc.CreateElement("Property");
					XmlNode newName = customPropDoc.CreateElement("Name");
					XmlNode newValue = customPropDoc.CreateElement("Value");

					newName.InnerText = propName;
					newValue.InnerText = value;

					newProp.AppendChild(newName);
					newProp.AppendChild(newValue);

					customPropDoc.SelectSingleNode("//Properties").AppendChild(newProp);
				}
			}
		}

		// Runs while the grid still uses layout names, before ApplyAuxiliarVariableTransformations
		// and namespacing. With row selection, every reference to Selected (data/@attribute inside
		// the grid, gxAttribute/@AttID in the HTML forms) is renamed to the mapped name, which
		// already includes its "&". It throws when no reference exists. Without row selection,
		// every reference is deleted.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The map key exists only when AddControlTransformationsForGrids ran for grid
				// content; for example, "&Selected_Orders" might map to "&IsSelected".
				var selectVarName = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool varUpdated = false;

				foreach (XmlNode nodeToUpdate in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					nodeToUpdate.Attributes["attribute"].Value = selectVarName;
					varUpdated = true;
				}
				foreach (var htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeToUpdate in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						nodeToUpdate.Attributes["AttID"].Value = selectVarName;
						varUpdated = true;
					}
				}

				if (!varUpdated)
					throw new WebPanelDesignerException(string.Format(
						Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable,
						FormDesignerPart.KBObject.Name));
			}
			else
			{
				foreach (XmlNode nodeToUpdate in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					nodeToUpdate.ParentNode.RemoveChild(nodeToUpdate);
				}
				foreach (var htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeToUpdate in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						nodeToUpdate.ParentNode.RemoveChild(nodeToUpdate);
					}
				}
			}
		}

		// Same fresh copy of the user region as the grid path; here the WebFormNode serves as the
		// HTML form processor.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			var node = GetDynamicLayoutWebFormRoot();

			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

			return node.OuterXml;
		}

		// Detail path: the same steps as ApplyGridTransformations without the grid-specific edits,
		// slot removal or invisible section, and in the same order so that forms are registered
		// after all renaming.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();
			var auxiliaryVariableMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliaryVariableMap);

			var htmlForms = GetHTMLFormNodes(node);

			ApplyAuxiliarVariableTransformations(node, htmlForms, auxiliaryVariableMap);
			ApplyInstanceTransformations(node, htmlForms, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlForms);
			UpdateHtmlForms(node, htmlForms, processor);
		}

		// Keys and values carry the "&" prefix, for example "&Total" mapped to the content's
		// generated auxiliary name. Abstract data nodes are renamed first, then gxAttribute nodes
		// in each HTML form; each entry is matched by exact attribute value.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var auxiliarVariableMapEntry in auxiliarVariablesMap)
			{
				foreach (XmlNode n in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", auxiliarVariableMapEntry.Key)))
				{
					n.Attributes["attribute"].Value = auxiliarVariableMapEntry.Value;
				}
			}
			foreach (var htmlForm in htmlFormNodes.Values)
			{
				foreach (var auxiliarVariableMapEntry in auxiliarVariablesMap)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", auxiliarVariableMapEntry.Key)))
					{
						n.Attributes["AttID"].Value = auxiliarVariableMapEntry.Value;
					}
				}
			}
		}


		// Replaces layout names with generated names: controlName and onClickEvent in the abstract
		// form, then eventGX, Event, ControlName and id in the HTML forms. Each XPath begins with
		// "//", so it searches from the document root, which also holds the HTML Form elements.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap,
			Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (var entry in controlNameMap)
			{
				foreach (XmlNode n in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", entry.Key)))
				{
					WebLayoutHelper.SetProperty(n, "controlName", entry.Value);
				}
			}
			foreach (var eventEntry in layoutEventsMap)
			{
				foreach (XmlNode n in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventEntry.Key)))
				{
					WebLayoutHelper.SetProperty(n, "onClickEvent", eventEntry.Value);
				}
			}
			foreach (var htmlForm in htmlFormNodes.Values)
			{
				foreach (var eventEntry in layoutEventsMap)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", eventEntry.Key)))
					{
						WebLayoutHelper.SetProperty(n, "eventGX", eventEntry.Value);
					}

					foreach (XmlNode n in htmlForm.SelectNodes(string.Format("//*[@Event=\"{0}\"]", eventEntry.Key)))
					{
						WebLayoutHelper.SetProperty(n, "Event", eventEntry.Value);
					}
				}

				foreach (var entry in controlNameMap)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", entry.Key)))
					{
						WebLayoutHelper.SetProperty(n, "ControlName", entry.Value);
					}
				}

				foreach (var entry in controlNameMap)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(string.Format("//*[@id=\"{0}\"]", entry.Key)))
					{
						WebLayoutHelper.SetProperty(n, "id", entry.Value);
					}
				}
			}
		}

		// For each collected form, finds the html element that still carries the original formId,
		// registers the form's inner XML with the processor, and writes the returned id back into
		// formId.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var entry in htmlFormNodes)
			{
				XmlNode nodeHTML = node.SelectSingleNode(".//html[@formId=\"" + entry.Key + "\"]");
				int newFormId = processor.AddHTMLFormSection(entry.Value.InnerXml);
				nodeHTML.Attributes["formId"].Value = newFormId.ToString();
			}
		}

		// Maps each html element's formId to its Form element in the same document. Dictionary.Add
		// throws if two html elements share a formId, and a formId with no matching Form maps to
		// null.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

			foreach (XmlNode html in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(html.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));
			}
			return htmlFormNodes;
		}

		// Rewrites layout event source for one content instance in four regex passes. The passes
		// handle words between two non-word characters (control names), "&var" followed by a web
		// control property (variables used as controls, case-insensitive), any "&var" reference,
		// and "Do" followed by a quoted subroutine name. Grid content then loses the conditional
		// slots it does not use.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			var methodNameMap = content.GetMethodNameTransformationMap(this);

			string result = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?",
				new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			// For example, in "Do 'U_Search(Orders)'" the captured group is "'U_Search(Orders)'"
			// with its quotes, the same form as the MethodDef names above.
			result = Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

			result = RemoveUnneededSlots(result, content);

			return result;
		}

		// Only grid content has conditional slots removed; any other content is returned
		// unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}

			return eventSource;
		}

		// Each slot is removed independently: GridHasRowSelection without row selection, and
		// GridHasGridAssociatedActions without actions.
		private static string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			var result = eventSource;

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

		// Drops the separate auxiliary map, but the full overload still copies auxiliary entries
		// into variableNameMap, so callers see them there.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}


		// The maps must be empty on entry, because the UserRegion entry and the auxiliary copy use
		// Add, which throws on a duplicate key. An auxiliary variable therefore must not already
		// be mapped by the grid or children steps. Names from the abstract and HTML forms fill
		// only missing keys, so earlier explicit mappings win.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			var uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

			foreach (var entry in auxiliarVariablesMap)
			{
				variableNameMap.Add(entry.Key, entry.Value);
			}

			var dynLayoutForm = GetDynamicLayoutWebFormRoot();

			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);

		}

		// Both key and value get the "&" prefix so they match variable references as written in
		// forms and source.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}
		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var childNode in content.GetContentNodes())
			{
				childNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Each non-standard variable that the layout did not generate maps "&Name" to "&" plus the
		// content's generated name for it; the indexer overwrites repeated names instead of
		// throwing.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			var auxVariables = GetAuxiliarVariables();
			foreach (var layoutVariable in  auxVariables)
			{
				variableNameMap["&" + layoutVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(layoutVariable.Name);
			}
		}

		// Fallback: any non-empty controlName in the layout form that is still unmapped gets the
		// content's generated name for it.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// All controlName attributes (AbstractForm).
			foreach (XmlNode attNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(attNode.Attributes["controlName"].Value))
				{
					controlNameMap[attNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(attNode.Attributes["controlName"].Value);
				}
			}
		}

		// HTML form fallbacks: ControlName values use the content's generated name, while id
		// values get the parent's internal name as a prefix, for example id "btnOk" under parent
		// "Orders" becomes "Orders_btnOk". Keys already mapped are kept.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode html in dynLayoutForm.SelectNodes(".//html"))
			{
				// All ControlName attributes (HTMLForm).
				foreach (XmlNode attNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(attNode.Attributes["ControlName"].Value))
					{
						controlNameMap[attNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(attNode.Attributes["ControlName"].Value);
					}
				}
				// All id attributes (HTMLForm).
				foreach (XmlNode attNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(attNode.Attributes["id"].Value))
					{
						controlNameMap[attNode.Attributes["id"].Value] = Parent.InternalName + "_" + attNode.Attributes["id"].Value;
					}
				}
				
			}
		}

		// Takes the first grid/table in the parsed form and splits its class attribute on spaces,
		// trimming and dropping empty parts, so "row  card" gives "row" and "card". The result is
		// empty when there is no such table, no class attribute, or an empty one.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode tableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

			if (tableNode != null && tableNode.Attributes != null && tableNode.Attributes["class"] != null)
			{
				string value = tableNode.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(value))
				{
					return value.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}

			return Enumerable.Empty<string>();
		}

		// Returns the generated name of the grid's root table. It is null when there is no grid
		// table or the table has no controlName; otherwise the name comes from the map, which the
		// abstract-form fallback fills for every non-empty controlName.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string rootControlName = null;
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			XmlNode tableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

			if (tableNode != null)
			{
				var controlName = tableNode.Attributes["controlName"]?.Value;

				if (controlName != null)
					rootControlName = controlNameMap[controlName];
			}

			return rootControlName;
		}

		// The variables the user added to the layout: every non-standard variable of the object
		// whose name is not among the last generated variables. The Where is lazy and is evaluated
		// on enumeration.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = LastGeneratedVariables();

			return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		// Parses the stored web form on every call, so callers may change the returned region
		// freely. The result is null when the form has no user region.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			var doc = new XmlDocument();

			doc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);

			return (XmlNode) doc.SelectSingleNode(UserRegionXpathSearchExpression);
		}


		// Writes propValue into the Value of the Property whose Name matches, or appends a new
		// Property with Name and Value under the root element. That root must be named Properties,
		// which both branches of ApplyGridSpecificTransformations provide.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			const string propNameString = "Name";
			const string propValueString = "Value";
			XmlDocument document = (XmlDocument)doc;
			XmlNode propValueNode = document.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (propValueNode != null)
			{
				propValueNode.InnerText = (string)propValue;
				return;
			}
			XmlNode newProp = document.CreateNode(XmlNodeType.Element, "Property", null);
			document.SelectSingleNode("/Properties").AppendChild(newProp);

			XmlNode newName = document.CreateNode(XmlNodeType.Element, propNameString, null);
			newName.InnerText = (string)propName;
			newProp.AppendChild(newName);

			XmlNode newValue = document.CreateNode(XmlNodeType.Element, propValueString, null);
			newValue.InnerText = (string)propValue;
			newProp.AppendChild(newValue);
		}

		// Sets an existing attribute or creates it and then sets it; for example, maxRows 10 gives
		// rows="10" whether or not the grid already had a rows attribute.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			XmlAttribute attNode = null;

			if (node.SelectSingleNode("." + "[@" + name + "]") != null)
			{
				if (name != null)
				{
					node.Attributes[name].Value = value;
				}
			}
			else
			{
				attNode = node.OwnerDocument.CreateAttribute(name);

				node.Attributes.Append(attNode);

				if (node.Attributes[name] != null)
				{
					node.Attributes[name].Value = value;
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
