/*
 * Turns a dynamic layout definition into web form markup and maps its names onto a concrete
 * content instance. When the layout is designed, GetAbstractWebForm wraps the stored user-region
 * table, an unused-items section and any HTML forms it references in a multi-form document. When
 * the layout is applied, GetControlsAndVariablesTransformationMap builds name maps from the layout
 * and the content. The grid and detail paths then rewrite a freshly parsed copy of the stored user
 * region with those maps in a fixed order and register its embedded HTML forms with a processor.
 * GetMappedSource applies the same maps to event source text with regular expressions.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Reflection;

using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Diagnostics.Information;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Diagnostics;
using Artech.Common.IO;
using Artech.Common.Services;
using Artech.Common.Structure;
using Artech.Common.Util;
using Artech.Common.Properties;
using Artech.Common.Helpers.IO.Zip;
using Artech.Packages.Patterns;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Providers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Storage;
using Artech.Architecture.UI.Framework.DesignPatterns;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Artech.Genexus.Common.Files;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.Collections.Generic;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Attributes;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.Common.Engine;
using Jalnora.SELDAZO.Common.Infrastructure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Projects;
using LanviRa.Utils;

using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.Packages.Editors.UI.CustomControls;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;

using System.Diagnostics.CodeAnalysis;
using LanviRa.Domain;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	#region Root Node
	// The attributes declare the ids used below with GetControlNameFromId, GetVariableNameFromId
	// and GetMethod, such as "MainTable", "Selected", "Grid" and "UserRegion". Several of their
	// name patterns carry an {InternalName} placeholder.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ValidationOrInvisible,
		"MainTable_{InternalName}", false)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Validation, "Selected_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "UserRegion", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "UnusedItemsSection", true)]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "GridTable", true)]
	#region Generation Methods
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
	#endregion
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Falls back to the base caption when Title is null or empty, so an untitled layout still
		// shows a caption.
		public override string InternalCaption
		{
			get { return String.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
		}

		// The value is read from and written to the node's property bag. GetDefaultValue supplies
		// its default, and IsVisibleProperty hides it from the property grid.
		[NodePropertyDefinition]
		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.LanviRa)]
		[BaseDesignerNodeVisibleResolver(BaseDesignerNodes.Property.WebFormGenerator)]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		// The base resolver is asked first. Only WebFormGenerator is resolved here, and any other
		// property the base does not know raises an exception, so a new property needs a default
		// either in the base or in this method.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				// A responsive model defaults to WebFormGenerators_Enum.LanviRa, and any other
				// model defaults to PanelPositioningEngine.
				value = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model) ? WebFormGenerators_Enum.LanviRa : WebFormGenerators_Enum.PanelPositioningEngine;
				return true;
			}

			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Hides WebFormGenerator and leaves every other property visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		// The && short-circuits, so the folder location is checked only after the layout has been
		// found to contain components.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateComponentsPresence(output)
				&& ValidateObjectLocation(output);
		}

		// Walks up the Parent chain from the designer's object, comparing keys until it reaches
		// the DesignerLayouts folder or runs out of parents. Reaching null means the object lies
		// outside that folder, and an error is added. The method still returns true, so a
		// misplaced layout reports an error without changing the validation result. When no
		// DesignerLayouts folder exists, nothing is checked.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject parentObject = FormDesignerPart.KBObject;
			Folder designerLayoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

			if (designerLayoutsFolder != null)
			{
				// Parents that are not KBObject become null through the as cast, which also ends
				// the walk.
				while (parentObject != null && parentObject.Key != designerLayoutsFolder.Key)
				{
					parentObject = parentObject.Parent as KBObject;
				}

				if (parentObject == null)
				{
					output.Add(
						new OutputError(String.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder,
							FormDesignerPart.KBObject.Name),
						MessageLevel.Error,
						new FormDesignerPosition(this)));
				}
			}
			return true;
		}

		// Passes only when a UI-elements child exists and has at least one child. Otherwise it
		// adds a warning and returns false, which also stops the location check.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode elementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			if (elementsNode != null && elementsNode.Children.Count != 0)
			{
				return true;
			}

			output.Add(
				new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents,
					MessageLevel.Warning,
					new FormDesignerPosition(this)));

			return false;
		}

		// Builds a GxMultiForm whose form 1 holds MainTable with two rows. The first row holds the
		// user region, either copied from the stored form or a default skeleton, and the second
		// holds the unused-items section. HTML forms referenced from the user region are appended
		// after form 1 as sibling Form elements.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");

			XmlNode dynamicLayoutWebFormRootNode;

			sb.Append(WebLayoutHelper.BeginLayout());

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// The out node is the stored UserRegion table, or null when the stored form has none.
			// The two later steps depend on it, so this call must come first.
			AppendDynamicLayoutContent(sb, webFormPart, out dynamicLayoutWebFormRootNode);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			AppendUnusedControlsContent(sb, webFormPart, dynamicLayoutWebFormRootNode);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndLayout());

			sb.Append("</detail></Form>");

			// Runs after the closing tags of form 1, so each copied Form element becomes a sibling
			// of form 1 inside GxMultiForm rather than part of its detail.
			AppendLayoutsUsedInUserRegion(sb, dynamicLayoutWebFormRootNode);

			sb.Append("</GxMultiForm>");


			return sb.ToString();
		}

		// For every html element under the user region, copies the whole Form element whose id
		// equals that element's formId attribute. It searches the document the region was parsed
		// from. When node is null, nothing is appended.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes.GetNamedItem("formId").Value + "]")
						.OuterXml);
				}
			}
		}

		// Opens the UnusedItemsSection table with a single row. For a grid layout it adds a cell
		// holding the Selected variable when that variable is nowhere in the user region's
		// abstract markup or HTML forms, so the form still contains it. It then lets each
		// definition child append whatever of its own controls the user left out.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> forms = GetHtmlForms(contentContainer);

			// Example: in a grid layout whose region has no data element for &Selected and no HTML
			// form with a gxAttribute for it, the hidden Selected cell is added. A null container
			// also counts as missing.
			if (LayoutType == DynamicLayoutTypeEnum.DefaultLayoutWithGrid &&
				(contentContainer == null ||
				(contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
				!forms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				var variables = new Dictionary<string, object>();
				variables["labelPosition"] = "None";
				// The label position is set to None so the fallback variable is emitted without a
				// caption.
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, variables));

				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Only children implementing IDynamicLayoutDefinitionNode take part. Each one gets the
			// container and the resolved HTML forms, so it can check whether its control is
			// already placed.
			foreach (var child in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => (node is IDynamicLayoutDefinitionNode)))
			{
				((IDynamicLayoutDefinitionNode)child).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, forms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves every html element under the container to the Form element whose id matches its
		// formId, keeping document order. A null container gives an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> forms = new List<XmlNode>();

			if (contentContainer != null)
			{
				foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
				{
					forms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
				}
			}
			return forms;
		}

		// Builds an XPath that matches abstract-form data elements bound to the Selected variable.
		// For example, if the variable's name is Selected_L1, the expression is
		// .//data[@attribute="&Selected_L1"].
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// The HTML-form counterpart of the expression above: it matches gxAttribute elements whose
		// AttID is "&" followed by the Selected variable name.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// Locates the table whose controlName is the layout's UserRegion name. The user's editable
		// region is defined as the subtree under this table.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
			}
		}

		// Locates the grid element named after the layout's Grid control, searched below the user
		// region.
		public string GridXpathSearchExpression
		{
			get
			{

				return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";
			}
		}

		// Parses the given part's editable content. Without a UserRegion table, it emits an empty
		// UserRegion table, which for grid layouts holds a Grid with an empty GridTable. In that
		// case node stays null, so later steps treat the layout as empty. When the table exists,
		// its XML is copied verbatim.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument dynamicLayoutWebForm = new XmlDocument();

			dynamicLayoutWebForm.LoadXml(webFormPart.EditableContent);

			node = dynamicLayoutWebForm.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node == null)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				if (LayoutType == DynamicLayoutTypeEnum.DefaultLayoutWithGrid)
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
				return;
			}

			if (LayoutType == DynamicLayoutTypeEnum.DefaultLayoutWithGrid)
			{
				var gridNode = node.SelectNodes(GridXpathSearchExpression);

				// A grid layout whose stored region has lost its Grid control cannot be generated,
				// so an exception is raised instead of emitting markup without a grid.
				if (gridNode.Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}
			}

			sb.Append(node.OuterXml);
		}

		// Returns an empty string. This node's markup comes from GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		// Yields a single boolean variable with id "Selected", and only for grid layouts; any
		// other layout yields an empty sequence. Because this is an iterator, the variable is
		// created only when the result is enumerated.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType == DynamicLayoutTypeEnum.DefaultLayoutWithGrid )
			{
				Variable var = new Variable(varPart);
				
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "Selected");
			}
		}

		// Start and Refresh always get a placeholder comment, and Load gets one only for grid
		// layouts. The listed grid routines get a stub comment in grid layouts and null otherwise.
		// Every other id falls through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			string ID = method.InternalId;

			switch (ID)
			{
				case "Start":
				case "Refresh":
					// {0} is the method's MethodType, so a Start event reads "Code in this Event
					// will be included...".
					return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

				case "Load":
					if (LayoutType == DynamicLayoutTypeEnum.DefaultLayoutWithGrid)
					{
						return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					return null;

				case "HideMultipleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
				case "RefreshGridPanelActions":
				case "DisplaySingleActions":
				case "HideSingleActions":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "SubGridSearch":
				case "UpdatePagingControls":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
					if (LayoutType == DynamicLayoutTypeEnum.DefaultLayoutWithGrid)
					{
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					return null;
			}
			return base.GetMethod(method);
		}


		// Parses the events part source of the designer's object, collects the generated events,
		// and returns the source of the first one whose InternalId equals eventId. It returns null
		// when no such event exists.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Dictionary<MethodDefAttribute, MethodCode> result = GetEventsPartGeneratedEvents(
				CodeFragment.GetParsedEventLines(
				FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));

			MethodDefAttribute method = result.Keys.FirstOrDefault(def => def.InternalId == eventId);

			if (method != null)
				return result[method].Source;

			return null;
		
		}

		// No method receives generated parameters from this node.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited method parameters are not kept for any method of this node.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

        // Returns the InternalName of every direct child of the UI-elements node, in child order.
        // Each of these names is treated as a customizable content field.
        public override List<string> GetCustomizableContentFields()
        {
			List<string> contentFields = new List<string>();

			foreach (var child in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
				contentFields.Add(child.InternalName);

			return contentFields;
        }

		// Returns the first event node whose MethodName equals methodName. Children of other types
		// are skipped, and null is returned when nothing matches.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return this.GetChildByType<LayoutDefinitionEventsNode>().
				Children.FirstOrDefault(n => (n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName)) as LayoutDefinitionEventNode;
		}

		// Returns an empty sequence when there is no events node; otherwise it returns the
		// event-node children, lazily filtered.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsRoot = this.GetChildByType<LayoutDefinitionEventsNode>();

			if (eventsRoot == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}

			return from n in eventsRoot.Children
				   where n is LayoutDefinitionEventNode
				   select n as LayoutDefinitionEventNode;
		}

		// Works on a freshly parsed copy of the stored user region, so the transformations never
		// touch the part's content. It returns the XML of the transformed UserRegion table.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return node.OuterXml;
		}

		// The order matters. HTML forms are collected while their original formIds are still in
		// place. The grid and Selected lookups search by layout names, so they run before
		// AddNamespaceToControlNamesAndEvents renames controls. UpdateHtmlForms snapshots each
		// form's InnerXml, so it runs after every edit to the forms. The invisible-attributes row
		// comes last, added to the first grid table.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			var htmlFormNodes = GetHTMLFormNodes(node);

			//Control variables
			var controlNameMap = new Dictionary<string, string>();

			var variableNameMap = new Dictionary<string, string>();

			var auxiliarVariablesMap = new Dictionary<string, string>();

			var componentsNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, componentsNameMap, auxiliarVariablesMap);

			// The grid entry exists in controlNameMap only when content.ImplementsGrid() is true,
			// so calling this path for non-grid content throws KeyNotFoundException.
			ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			UpdateHtmlForms(node, htmlFormNodes, processor);

			AddInvisibleAttributes(node, content);
		}

		// Removes the markup of attribute slots and action slots that no content node fills,
		// meaning no content node's LayoutSlotName equals the slot's InternalName. Both the
		// abstract form and every HTML form are searched. Nodes are collected first and removed
		// afterwards, so no node list is changed while it is being walked.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			// Both queries are lazy. Each is evaluated when its foreach loop starts, against the
			// current content nodes.
			var slotsIncludedInLanviRa = from att in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
										  where content.GetContentNodes()
											.All(cn => cn.LayoutSlotName != att.InternalName)
										  select att;
			var actionsIncludedInLanviRa = from act in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
											where content.GetContentNodes()
											.All(cn => cn.LayoutSlotName != act.InternalName)
											select act;

			var nodesForRemoval = new List<XmlNode>();

			foreach (var att in slotsIncludedInLanviRa)
			{

				foreach (XmlNode attNode in node.SelectNodes(att.AttributesTableXpathSearchExpression))
				{
					nodesForRemoval.Add(attNode);
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode attNode in htmlFormNode.SelectNodes(att.AttributesTableHTMLXpathSearchExpression))
					{
						nodesForRemoval.Add(attNode);
					}
				}
			}


			foreach (var act in actionsIncludedInLanviRa)
			{

				foreach (XmlNode actionNode in node.SelectNodes(act.GetAbstractFormSearchExpression()))
				{
					nodesForRemoval.Add(actionNode);
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode actionNode in htmlFormNode.SelectNodes(act.GetHTMLFormSearchExpression()))
					{
						nodesForRemoval.Add(actionNode);
					}
				}
			}

			foreach (var nodeToRemove in nodesForRemoval)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
	   }

		// Adds a section listing the attributes and variables that the content marks as invisible.
		// The section is appended as a new row of the first grid table in the document. Nothing
		// happens when both lists are empty or when there is no grid table. Variable slots are
		// taken from a fresh parse of the stored layout, not from the node being transformed.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			var variableSlots = GetVariableSlotsInWebForm();

			var invisibleAttributes = content.GetInvisibleAttributes(variableSlots);

			var invisibleVariables = content.GetInvisibleVariables(variableSlots);

			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
			{
				return;
			}

			var nodeToBeAppended = node.SelectSingleNode(".//grid/table");

			if (nodeToBeAppended != null)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

				foreach (var attName in invisibleAttributes)
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(WebLayoutHelper.Attribute(attName));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}

				foreach (var varName in invisibleVariables)
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(WebLayoutHelper.Variable(varName));
					sb.Append(WebLayoutHelper.EndSectionItem());
				}

				sb.Append(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				// The fragment has a single root row element, so it can be parsed on its own.
				// ImportNode copies it into node's document, because a node from another
				// XmlDocument cannot be appended directly.
				XmlDocument tempDoc = new XmlDocument();
				tempDoc.LoadXml(sb.ToString());
				nodeToBeAppended.AppendChild(nodeToBeAppended.OwnerDocument.ImportNode(tempDoc.DocumentElement, true));
			}
		}


		// Lazily yields the InternalName of each layout variable node that the stored layout uses,
		// either in the abstract form or in any of its HTML forms.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			var node = GetDynamicLayoutWebFormRoot();
			var htmlFormNodes = GetHTMLFormNodes(node);

			foreach (LayoutDefinitionVariableNode variable in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (node.SelectSingleNode(variable.VariableXpathSearchExpression) != null ||
					htmlFormNodes.Values.Any(htmlFormNode => htmlFormNode.SelectSingleNode(variable.VariableHTMLXpathSearchExpression) != null))
				{
					yield return variable.InternalName;
				}
			}
		}

		// Every content node transforms the abstract form first. Then, for each HTML form, every
		// content node transforms that form, so the work grows with the number of content nodes
		// times the number of forms.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			var details = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, details);
			}

			foreach (var htmlFormNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlFormNode, details);
				}
			}
		}

		// Renames the grid to the generated panel's grid name and sets its collection when one is
		// given. It rebuilds its custom properties with renamed variables, the four column counts,
		// the order and the conditions. It also sets the row count and finally applies or removes
		// the Selected variable. A region without the grid raises an exception.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
		{
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

			if (gridNode == null)
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}

			// The grid is renamed here directly. Its new name is not a key of controlNameMap, so
			// the later namespace pass leaves it alone.
			gridNode.Attributes["controlName"].Value = gridControlName;


			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument gridPropertiesDoc = new XmlDocument();

			// Existing custom properties are kept and receive the column counts. When the
			// attribute is absent, the grid starts from an empty Properties element, and no column
			// counts are written.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string patternElementCustompropertiesStr = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

				foreach (var pair in variableNameMap)
				{
					// Variable names are replaced both raw and XML-escaped, because the stored
					// property string may hold '&' as '&amp;'. For example, "&Selected_L1" is also
					// searched as "&amp;Selected_L1".
					patternElementCustompropertiesStr = patternElementCustompropertiesStr.Replace(pair.Key, pair.Value);
					// Both passes rename the same variable: once in raw form and once with '&'
					// escaped as '&amp;'. For example, "&Selected_L1" is also searched as
					// "&amp;Selected_L1".
					patternElementCustompropertiesStr = patternElementCustompropertiesStr.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}


				XmlDocument customPropDoc = new XmlDocument();

				customPropDoc.LoadXml(patternElementCustompropertiesStr);

				// Each count is written as decimal text, so columnsMedium = 3 stores Value "3"
				// under multi_columns_md.
				SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());

				SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());

				SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());

				SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

				gridPropertiesDoc.InnerXml = customPropDoc.OuterXml;
			}
			else
			{
				gridPropertiesDoc.InnerXml = "<Properties></Properties>";
			}

			// ControlOrder is written only for a non-empty orders string. ControlWhere is always
			// written.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(gridPropertiesDoc, "ControlOrder", orders);
			}

			SetProperty(gridPropertiesDoc, "ControlWhere", conditions);

			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", gridPropertiesDoc.OuterXml);

			// The row count is stored as an attribute, so maxRows = 10 gives rows="10".
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Updates the Value of the first Property whose Name text equals propName, anywhere in the
		// document. Otherwise it creates a Property with Name and Value children and appends it to
		// the first Properties element. An existing Property is assumed to have a Value child.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode propertyNode;
			XmlNode propertyNameNode;
			XmlNode propertyValueNode;

			propertyNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (propertyNode != null)
			{
				propertyValueNode = propertyNode.ParentNode.SelectSingleNode("./Value");
				propertyValueNode.InnerText = value;
				return;
			}

			propertyNode = customPropDoc.CreateElement("Property");
			propertyNameNode = customPropDoc.CreateElement("Name");
			propertyValueNode = customPropDoc.CreateElement("Value");

			propertyNode.AppendChild(propertyNameNode);
			propertyNode.AppendChild(propertyValueNode);

			customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);

			propertyNameNode.InnerText = propName;
			propertyValueNode.InnerText = value;
		}

		// The abstract-form search is limited to the grid subtree passed as node, while each HTML
		// form is searched whole. With row selection on, every reference to the Selected variable
		// is renamed, and an exception is raised if none was found. With row selection off, every
		// reference is removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key exists only when AddControlTransformationsForGrids ran for grid content.
				// The mapped value already starts with "&", so it replaces the whole attribute
				// value.
				string selectedVarName = variableNameMap[("&" + (GetVariableNameFromId("Selected")))];

				bool foundOne = false;
				foreach (XmlNode selectedAttribute in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					selectedAttribute.Attributes["attribute"].Value = selectedVarName;
					foundOne = true;
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedAttribute in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						selectedAttribute.Attributes["AttID"].Value = selectedVarName;
						foundOne = true;
					}
				}

				if (!foundOne)
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode selectedNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					selectedNode.ParentNode.RemoveChild(selectedNode);
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedNode in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						selectedNode.ParentNode.RemoveChild(selectedNode);
					}
				}

			}
		}

		// Parses a fresh copy of the stored region. The WebFormNode serves as the HTML form
		// processor that receives the rewritten forms.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

			return node.OuterXml;
		}

		// Follows the same order as the grid path, minus the grid step, the removal of unfilled
		// slots and the invisible-attributes row. Auxiliary variables and content-node
		// transformations run before the renaming of controls and events, and the HTML forms are
		// registered last.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			var details = GetChildByType<LayoutDefinitionUIElementsNode>();

			//Control variables
			var controlNameMap = new Dictionary<string, string>();

			var variableNameMap = new Dictionary<string, string>();

			var auxiliarVariablesMap = new Dictionary<string, string>();

			var componentsNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, componentsNameMap, auxiliarVariablesMap);

			var htmlFormNodes = GetHTMLFormNodes(node);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Keys and values both carry the leading "&", as built by
		// AddControlTransformationsForAuxiliaryVariables, so a reference such as "&Count" in a
		// data or gxAttribute element is replaced by its generated "&" name.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			//Replace auxiliaries
			foreach (var pair in auxiliarVariablesMap)
			{
				foreach (XmlNode auxVariableNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", pair.Key)))
				{
					auxVariableNode.Attributes["attribute"].Value = pair.Value;
				}
			}

			foreach (var htmlFormNode in htmlFormNodes.Values)
			{
				foreach (var pair in auxiliarVariablesMap)
				{
					foreach (XmlNode auxVariableNode in htmlFormNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key)))
					{
						auxVariableNode.Attributes["AttID"].Value = pair.Value;
					}
				}
			}
		}

		// Expressions beginning with "//" are evaluated from the document root, so each pass
		// searches the whole parsed document rather than only node or the current HTML form. The
		// abstract form has its controlName and onClickEvent renamed. HTML content has its
		// eventGX, Event, ControlName and id renamed.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			//Add namespace to control names
			foreach (var pair in controlNameMap)
			{
				foreach (XmlNode n in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(n, "controlName", pair.Value);
				}
			}

			//Add onclickEvent event
			foreach (var pair in layoutEventsMap)
			{
				foreach (XmlNode n in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(n, "onClickEvent", pair.Value);
				}
			}


			foreach (var htmlFormNode in htmlFormNodes.Values)
			{
				//Add events to html controls
				foreach (var pair in layoutEventsMap)
				{
					foreach (XmlNode n in htmlFormNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(n, "eventGX", pair.Value);
					}

					foreach (XmlNode n in htmlFormNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(n, "Event", pair.Value);
					}
				}


				//Add namespace to control names in Html nodes
				foreach (var pair in controlNameMap)
				{
					foreach (XmlNode n in htmlFormNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(n, "ControlName", pair.Value);
					}
				}

				foreach (var pair in controlNameMap)
				{
					foreach (XmlNode n in htmlFormNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(n, "id", pair.Value);
					}
				}
			}
		}

		// Looks up the html element for each original formId and registers that form's inner XML
		// with the processor. The id the processor returns is written back to the element. For
		// example, formId "2" that is registered as 7 becomes formId="7".
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var htmlFormNodePair in htmlFormNodes)
			{
				XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + htmlFormNodePair.Key + "\"]");

				int newFormId = processor.AddHTMLFormSection(htmlFormNodePair.Value.InnerXml);

				htmlNode.Attributes["formId"].Value = newFormId.ToString();
			}
		}

		// Maps each html element's formId to its Form element in the same document. A formId that
		// two html elements share makes Dictionary.Add throw, and a formId with no matching Form
		// is stored with a null value.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			var htmlFormNodes = new Dictionary<string, XmlNode>();

			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}
			return htmlFormNodes;
		}

		// Rewrites layout event source for a content instance in four regex passes. Control names
		// between non-word characters come first. Then "&var.property" references use the
		// variable-as-control map, with the property drawn from webControlProperties and matched
		// case-insensitively. Then plain "&var" references are renamed, and finally quoted names
		// after "Do" go through the method map. Conditional slots are then removed for grid
		// content.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> webControlNameMap = new Dictionary<string, string>();

			Dictionary<string, string> webVariableNameMap = new Dictionary<string, string>();

			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, webControlNameMap, webVariableNameMap, varAsControlNameMap);

			Dictionary<string, string> methodTransformationMap = content.GetMethodNameTransformationMap(this);

			string source = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(webControlNameMap).Evaluator);

			source = Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

			source = Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(webVariableNameMap).Evaluator);

			// Matches "Do", whitespace, and a quoted routine name. The greedy .+ runs up to the
			// last quote on that line, because . does not cross a line break.
			source = Regex.Replace(source, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodTransformationMap).Evaluator);

			source = RemoveUnneededSlots(source, content);

			return source;
		}

		// Only grid content loses conditional slots. For any other content, the source is returned
		// unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			string replacedSource = eventSource;

			if (content.ImplementsGrid())
			{
				replacedSource = RemoveUnneddedSlotsForGrids(eventSource, content);
			}

			return replacedSource;
		}

		// The "GridHasRowSelection" slot is dropped when the content has no row selection, and the
		// "GridHasGridAssociatedActions" slot is dropped when it has no actions. Both checks apply
		// in turn to the same text.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{

			string replacedSource = eventSource;

			if (!content.HasRowSelection())
			{
				replacedSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", replacedSource);
			}

			if (!content.HasActions())
			{
				replacedSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", replacedSource);
			}

			return replacedSource;
		}

		// The auxiliary map is local and dropped afterwards. Its entries still reach
		// variableNameMap through the main overload.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// The maps are expected to start empty, because the UserRegion entry and the merged
		// auxiliary entries use Add, which throws on a duplicate key. Explicit mappings come
		// first: the user region, then the grid, then the content children, then the auxiliaries.
		// The two form scans then fill in only names still missing, so the explicit entries win.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode details = GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

			AddControlTransformationsForAuxiliaryVariables(content,  auxiliarVariablesMap);

			foreach (var pair in auxiliarVariablesMap)
			{
				variableNameMap.Add(pair.Key, pair.Value);
			}

			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();	   

			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				// The indexer overwrites, so for a Selected variable named Selected_L1 the key
				// "&Selected_L1" maps to "&" plus the content's row-selected variable name.
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode details = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var contentNode in content.GetContentNodes())
			{
				contentNode.AddControlsToTransformationMap(details, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Maps every auxiliary variable, for example "&Total", to "&" plus the content's generated
		// name for it.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (var variable in GetAuxiliarVariables())
			{
				variableNameMap["&" + variable.Name] = ("&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name));
			}
		}

		// Controls with an empty controlName are skipped, and names already mapped keep their
		// earlier mapping. Every other name maps through the content's layout-to-panel naming.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			//do this to replace only elements on the dynamic layout form
			foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
				{
					controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
				}
			}
		}

		// The pass runs once for each html element, but each time it scans the whole document from
		// the root, so later passes add nothing new. When there is no html element at all, no
		// ControlName or id mapping is added. An id is prefixed with the parent's InternalName, so
		// parent "Panel1" and id "btn" give "Panel1_btn".
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			//do this to replace only elements on the dynamic layout form
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
					{
						controlNameMap[controlNode.Attributes["ControlName"].Value] =
							content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
					}
				}

				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
					{
						controlNameMap[controlNode.Attributes["id"].Value] =
							Parent.InternalName + "_" + controlNode.Attributes["id"].Value;

					}
				}
			}
		}

		// Reads the class attribute of the first grid table in the stored layout and splits it on
		// spaces, dropping blanks, so "a  b" yields "a" and "b". An empty sequence is returned
		// when the table or the attribute is missing.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

			if (gridTable != null && gridTable.Attributes != null && gridTable.Attributes["class"] != null)
			{
				string classString = gridTable.Attributes["class"].Value;

				if (!String.IsNullOrEmpty(classString))
				{
					return classString.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
				}
			}

			return Enumerable.Empty<string>();
		}

		// Looks up the grid table's controlName in the control map. A table without that attribute
		// leaves the key null, which makes the dictionary lookup throw, and a name absent from the
		// map throws KeyNotFoundException.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string gridTableControlId = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table") != null ?
				GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table").Attributes["controlName"]?.Value :
				null;

			Dictionary<string, string> widgetNameSubstitutionMap = new Dictionary<string, string>();

			Dictionary<string, string> variableNameSubstitutionMap = new Dictionary<string, string>();

			Dictionary<string, string> webFormMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, widgetNameSubstitutionMap, variableNameSubstitutionMap, webFormMap);

			return widgetNameSubstitutionMap[gridTableControlId];
		}

		// The set of generated variable names is fetched once, when the query is built. The
		// returned query then lazily keeps the part's variables that are neither generated by the
		// layout nor standard.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = LastGeneratedVariables();

			return from var in FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables
					   where !layoutGeneratedVariables.Contains(var.Name) &&
					   !var.IsStandard
				 select var;
		}

		// Reparses the designer object's stored web form on each call, so each caller gets its own
		// copy to modify. It returns null when the form has no UserRegion table.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument dynLayoutForm = new XmlDocument();

			dynLayoutForm.LoadXml((FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent));

			return dynLayoutForm.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// Sets the Value of the Property whose Name text equals propName, and otherwise appends a
		// new Property under the root Properties element. Unlike SetCustomProperty, it requires
		// Properties to be the document's root.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode node = ((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

			if (node != null)
			{
				node.InnerText = (string)propValue;
				return;
			}

			XmlNode propertyNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
			XmlNode propertyNameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
			XmlNode propertyValueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);

			propertyNode.AppendChild(propertyNameNode);
			propertyNode.AppendChild(propertyValueNode);

			((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(propertyNode);

			propertyNameNode.InnerText = (string)propName;
			propertyValueNode.InnerText = (string)propValue;
		}

		// Updates an existing attribute or adds a new one. Adding requires node to be an
		// XmlElement.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] != null)
			{
				node.Attributes[name].Value = value;
				return;
			}
			(node as XmlElement).SetAttribute(name, value);
		}


		public override int GetHelpPageId()
        {
            return 20787;
        }
    }
	#endregion Root Node
}
