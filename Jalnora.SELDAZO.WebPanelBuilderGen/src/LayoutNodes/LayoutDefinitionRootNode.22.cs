/*
 * Turns a designer layout definition into web form XML and event code for the panels that use it.
 * GetAbstractWebForm wraps the layout's user region in a main table. That region is either the
 * stored one or a newly built empty one. It then adds a section for items the region does not
 * place, plus every HTML form the region references. The grid and detail paths reload the stored
 * web form and build name maps from an ILayoutContent with
 * GetControlsAndVariablesTransformationMap. They then rewrite the fresh XML copy in a fixed order
 * of steps. GetMappedSource applies the same maps to event source text with regular expressions,
 * and list layouts alone need a grid and a Boolean selection variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Commands;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.EditableClasses;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UIDesigners;
using Jalnora.SELDAZO.ObjectDesigner.UIDesigners.Actions;
using Jalnora.SELDAZO.ObjectDesigner.UIDesigners.Actions.SimpleActions;
using Artech.Packages.Editors.UI;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.UI;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The MethodDef, ControlDef and VariableDef attributes declare the subroutines, controls and
	// variable this layout contributes. The {InternalName} placeholder in each name template ties
	// the generated name to this node's InternalName. GetMethod below supplies the body text for
	// each declared method id.
	[MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
	[MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "Start", true)]
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("UserRegion", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "UserRegion", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("Load", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
	[ControlDef("GridTable", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "GridTable", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
	[ControlDef("MainTable", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.Class, ControlVisibilityType_Enum.Public, "Grid", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			// Falls back to the base caption whenever Title is null or empty, so an untitled
			// layout still shows a caption.
			get { return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
		}

		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.AbstractAndHTMLAndResponsive)]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public WebFormGenerators_Enum WebFormGenerator
		{
			// The value lives in the node's property bag under its own name; when it was never
			// set, GetDefaultValue below resolves it.
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Base resolvers take precedence, so only properties the base does not resolve reach
			// the checks below.
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				// A model whose web form defaults are responsive gets
				// AbstractAndHTMLAndResponsive; any other model gets AbstractAndHTMLGenerator.
				value = (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model) ? WebFormGenerators_Enum.AbstractAndHTMLAndResponsive : WebFormGenerators_Enum.AbstractAndHTMLGenerator);
				return true;
			}

			// Any other unresolved property is treated as an error instead of returning false, so
			// a new property needs a default branch here or in the base.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only WebFormGenerator is hidden from the property grid; every other property stays
			// visible.
			if (propertyName == "WebFormGenerator")
				return false;
			return true;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The && chain short-circuits, so each check runs only if the previous ones passed.
			// ValidateObjectLocation always returns true, so it can add a warning but never fails
			// validation by itself.
			return (base.InternalValidateData(output) && ValidateComponentsPresence(output) && ValidateObjectLocation(output));
		}

		private  bool ValidateObjectLocation(OutputMessages output)
		{
			// Starts at the panel object and walks up its Parent chain, comparing keys with the
			// DesignerLayouts folder.
			KBObject parentObject = this.FormDesignerPart.KBObject;
			Folder dynLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			// When no DesignerLayouts folder exists, the location check is skipped entirely and no
			// warning is produced.
			if (dynLayoutsFolder != null)
			{
				while (parentObject != null && parentObject.Key != dynLayoutsFolder.Key)
				{
					parentObject = (KBObject)parentObject.Parent;
				}
				// Reaching null means the chain never met the folder key, so the object lives
				// outside it and only a warning is recorded.
				if (parentObject == null)
				{
					output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
				}
			}
			return true;
		}

		private bool ValidateComponentsPresence(OutputMessages output)
		{
			var rootNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			// Fails with an error when there is no UI elements child or that child has no
			// children; the loop body always returns on its first pass.
			while (rootNode == null || rootNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Form id 1 is the layout form itself. HTML forms the region references are appended
			// later as sibling Form elements inside GxMultiForm.
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			// The main table has two rows: the first holds the user region and the second holds
			// the unused-items section.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			XmlNode contentContainer;
			// contentContainer receives the user region node from the stored form, or null when an
			// empty region had to be generated. The following steps use it to see which controls
			// the region already places.
			this.AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			this.AppendUnusedControlsContent(sb, webFormPart, contentContainer);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");
			// Referenced forms are copied after the detail element has been closed, so they become
			// siblings of the layout form rather than children of it.
			AppendLayoutsUsedInUserRegion(sb, contentContainer);
			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			// A null node means the user region was generated from scratch, so there are no
			// referenced HTML forms to copy.
			if (node == null)
				return;
			foreach(XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				// Each html element's formId names a Form element in the same document, and that
				// Form's whole XML is copied into the output.
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
			}
		}

		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			// This section holds controls that the user region does not place, so they still exist
			// in the abstract form.
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			List<XmlNode> htmlForms = this.GetHtmlForms(contentContainer);
			// For list layouts, the Selected variable is added here only when neither the region
			// nor any referenced HTML form already binds it. For example, a region containing a
			// data element bound to &Selected_<InternalName> skips this cell.
			if (this.LayoutType == DynamicLayoutTypeEnum.List && (contentContainer == null ||
				(contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null && !htmlForms.Any(htmlForm => htmlForm.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				var dictionary = new Dictionary<String, Object>();
				// The Selected variable is placed with no label.
				dictionary["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, dictionary));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			var childrenWhihAreDynamicUIElements = this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode);
			foreach (IDynamicLayoutDefinitionNode node in childrenWhihAreDynamicUIElements)
			{
				// Each dynamic child node appends its own unused controls and decides what counts
				// as unused from the container and the HTML forms.
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			var htmlForms = new List<XmlNode>();
			// Returns an empty list when the region was generated, because there are then no html
			// references to follow.
			if (contentContainer != null)
			{
				foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
				{
					// One entry is added per html element in document order; SelectSingleNode
					// yields null when no Form carries that id, so an entry can be null.
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
				}
			}
			return htmlForms;
		}

		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				// Abstract forms store a variable binding as the variable name prefixed with &, in
				// the attribute attribute of a data element.
				return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}

		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				// HTML forms store the same binding in the AttID attribute of gxAttribute
				// elements.
				return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}

		public string UserRegionXpathSearchExpression
		{
			get
			{
				// The user region is the table whose controlName is this layout's UserRegion
				// control name.
				return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
			}
		}

		public string GridXpathSearchExpression
		{
			get
			{
				// The search is relative, so it finds the grid only below the node it is evaluated
				// on.
				return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
			}
		}

		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			// The editable content is parsed into a throwaway document, and the returned node
			// belongs to that document, not to the part.
			XmlDocument tempDoc = new XmlDocument();
			tempDoc.LoadXml(webFormPart.EditableContent);
			node = tempDoc.SelectSingleNode(this.UserRegionXpathSearchExpression);
			if (node != null)
			{
				// A list layout whose stored region has no grid cannot be generated, so this
				// throws instead of producing a form without one.
				if (this.LayoutType == DynamicLayoutTypeEnum.List && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}

				// An existing region is copied verbatim, including any grid the user designed.
				sb.Append(node.OuterXml);
				return;
			}

			// Fallback region: an empty responsive table; list layouts also get a grid holding a
			// GridTable with one empty row.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (this.LayoutType == DynamicLayoutTypeEnum.List)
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

		public string GetWebForm(WebFormPart webFormPart)
		{
			// No HTML web form is produced; the layout is expressed only through the abstract
			// form.
			return string.Empty; // No Webform.
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Only list layouts declare variables, and then only Selected.
			if (this.LayoutType != DynamicLayoutTypeEnum.List)
				yield break;
			Variable selectedVariable = new Variable(varPart);
			// Selected is Boolean and is registered under the id Selected, which
			// GetVariableNameFromId resolves to the Selected_{InternalName} template.
			selectedVariable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(selectedVariable, "Selected");
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			string internalId = method.InternalId;
			switch (internalId)
			{
				case "SaveGridState":
				case "SaveGridSettings":
				case "LoadGridState":
				case "DisplayPersistentActions":
				case "RefreshGridPanelActions":
				case "SubGridSearch":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "DisplayMultipleActions":
				case "HideMultipleActions":
				case "UpdatePagingControls":
				case "UserPagingFirst":
				case "DisplaySingleActions":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "HideSingleActions":
				case "UserPagingLast":
					// All of these subroutine ids get a single comment line as their body for list
					// layouts and null for any other layout type.
					if (this.LayoutType == DynamicLayoutTypeEnum.List)
					{
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					return null;
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.List)
					{
						// Load gets its comment body only for list layouts; the method type is
						// inserted into the text.
						return "// LanviRa - Code in this " + method.MethodType + " will be included in the final Web Panel. You should delete these comments";
					}
					return null;
				case "Start":
				case "Refresh":
					// Start and Refresh get the comment body for every layout type.
					return "// LanviRa - Code in this " + method.MethodType + " will be included in the final Web Panel. You should delete these comments";
			}

			// Ids not listed above fall through to the base implementation.
			return base.GetMethod(method);
		}

		public string GetStandardEventNameSourceFromId(string eventId)
		{
			// Parses the current Events part source and lets the base pick out the generated
			// events from it.
			var parsedCode = CodeFragment.GetParsedEventLines(
				FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> dictionary = base.GetEventsPartGeneratedEvents(parsedCode);
			var method = dictionary.Keys.FirstOrDefault(def => def.InternalId == eventId);
			// Returns the source of the first generated event whose definition has the requested
			// InternalId, or null when there is none.
			if (method != null)
				return dictionary[method].Source;
			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No method here takes parameters.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// User-added parameters are never kept.
			return false;
		}

		public override List<string> GetCustomizableContentFields()
		{
			// Returns one id per direct child of the UI elements node, namely its InternalName, in
			// child order.
			List<string> ids = new List<string>();
			var rootNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var node in rootNode.Children)
			{
				ids.Add(node.InternalName);
			}

			return ids;
		}

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			var rootNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			// Returns the first event node whose MethodName matches exactly, or null; children
			// that are not event nodes are ignored.
			LayoutDefinitionEventNode evtNode =
				rootNode.Children.FirstOrDefault(node => node is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)node).MethodName == methodName) as
				LayoutDefinitionEventNode;

			return evtNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode rootNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			if (rootNode == null)
			{
				// An absent events container yields an empty sequence, so callers can enumerate
				// without a null check.
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}

			// The sequence is lazy, so it reflects the children at the time it is enumerated.
			return rootNode.Children.Where(node => (node is LayoutDefinitionEventNode)).Select(n => n as LayoutDefinitionEventNode);
		}

		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor,
			string orders, string conditions, int maxRows, string sdtCollection,
			bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			// Each call works on a fresh copy of the stored user region, so the transformations
			// never change the saved web form.
			var oFormNode = this.GetDynamicLayoutWebFormRoot();
			this.ApplyGridTransformations(oFormNode, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return oFormNode.OuterXml;
		}

		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			// The HTML form map is captured before any renaming; its keys are the original formIds
			// that UpdateHtmlForms later looks up.
			var htmlFormNodes = this.GetHTMLFormNodes(node);
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();
			var auxiliarVariablesMap = new Dictionary<string, string>();
			// Fills all four maps. The Grid lookup just below needs content.ImplementsGrid() to be
			// true, because only then does the control map contain that key.
			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			// Grid settings are applied first; this step finds the grid by the layout's own Grid
			// name and renames it.
			this.ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows,
				content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection,
				content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters());
			// Steps run in a fixed order: auxiliary variables, per-node transformations, removal
			// of unfilled slots, renaming, HTML form registration and invisible attributes.
			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			// Each HTML form is re-registered with the processor, and its html reference is
			// repointed to the new id.
			this.UpdateHtmlForms(node, htmlFormNodes, processor);
			// Runs last, so hidden attributes are added into the already transformed grid table.
			this.AddInvisibleAttributes(node, content);
		}

		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			var uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			// Attribute and action slots count as unfilled when no content node has a
			// LayoutSlotName equal to the slot's InternalName; those slots are removed from both
			// the abstract and the HTML forms.
			var attributeNodes = uiElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
			var buttonNodes = uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));

			// Matches are collected first and removed afterwards, so the node lists being iterated
			// are never modified during enumeration.
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			foreach (var attsNode in attributeNodes)
			{
				foreach(XmlNode attNode in node.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(attNode);
				}
				foreach(XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach(XmlNode attNode in htmlFormNode.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(attNode);
					}
				}
			}

			foreach (var buttonNode in buttonNodes)
			{
				foreach (XmlNode attNode in node.SelectNodes(buttonNode.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(attNode);
				}
				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode attNode in htmlFormNode.SelectNodes(buttonNode.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(attNode);
					}
				}
			}

			foreach (XmlNode nodeToRemove in nodesToRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
		}

		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// Reads the variable slots from the stored form and lets the content decide which
			// attributes and variables to add as hidden.
			var variableSlotsInWebForm = GetVariableSlotsInWebForm();
			var attributes = content.GetInvisibleAttributes(variableSlotsInWebForm);
			var variables = content.GetInvisibleVariables(variableSlotsInWebForm);

			// Nothing is added when there are no hidden attributes and no hidden variables.
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(variables))
			{
				return;
			}

			// The first table directly inside a grid receives the hidden content; without one the
			// method silently adds nothing.
			var nodeToAddInvisibleContentTo = node.SelectSingleNode(".//grid/table");
			if (nodeToAddInvisibleContentTo == null)
			{
				return;
			}

			var sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// Builds one extra row with a single named section, holding one section item per
			// attribute and then one per variable.
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (var attribute in attributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(attribute));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (var variable in variables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(variable));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			XmlDocument doc = new XmlDocument();
			// The fragment is parsed in its own document and imported, because XML nodes cannot be
			// appended across documents without ImportNode.
			doc.LoadXml(sb.ToString());
			nodeToAddInvisibleContentTo.AppendChild(nodeToAddInvisibleContentTo.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			// Reads the saved form, not the copy being transformed, so the result reflects the
			// layout as stored.
			var webFormRoot = this.GetDynamicLayoutWebFormRoot();
			var htmlFormNodes = this.GetHTMLFormNodes(webFormRoot);
			var rootNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (LayoutDefinitionVariableNode variableNode in rootNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// A variable slot counts when its binding appears in the region or in any
				// referenced HTML form; results are yielded lazily by InternalName.
				if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null ||
					htmlFormNodes.Values.Any(htmlForm => htmlForm.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return variableNode.InternalName;
				}
			}
		}

		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode rootNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			// Every content node transforms the abstract region first, then every HTML form in
			// turn, with the forms as the outer loop.
			foreach (IDynamicLayoutContentNode layoutNode in contentNodes)
			{
				layoutNode.ApplyTransformation(node, rootNode);
			}
			foreach(var htmlForm in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode layoutNode in contentNodes)
				{
					layoutNode.ApplyTransformationToHtmlForm(htmlForm, rootNode);
				}
			}
		}

		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar,
					bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<String, String> variableNameMap, DataSelector dataSelector, String[] dataSelectorParameters)
		{
			// Add GridControlName and GridCollection.
			var gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);

			// A region without a grid throws, naming the panel and the grid control name.
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
			}
			// The grid is renamed to its target name at once, so later lookups by the layout's
			// Grid name no longer find it.
			gridNode.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customProperties = new XmlDocument();
			// The custom properties attribute holds serialized XML. Variable names are replaced in
			// the raw text, once plainly and once with & written as &amp;, so escaped references
			// are caught too. For example, both &Selected_X and &amp;Selected_X are rewritten.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				//Replace controls names before creating a XmlDocument
				string customPropertiesValue = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

				foreach (KeyValuePair<string, string> keyValuePair in variableNameMap)
				{
					customPropertiesValue = customPropertiesValue.Replace(keyValuePair.Key, keyValuePair.Value);
					customPropertiesValue = customPropertiesValue.Replace(keyValuePair.Key.Replace("&", "&amp;"), keyValuePair.Value.Replace("&", "&amp;"));
				}
				
				XmlDocument customPropertiesBaseDoc = new XmlDocument();
				customPropertiesBaseDoc.LoadXml(customPropertiesValue);

				// The column counts for the four breakpoints are written only when the grid
				// already had custom properties; otherwise the properties start as an empty
				// Properties element.
				SetCustomProperty(customPropertiesBaseDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(customPropertiesBaseDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(customPropertiesBaseDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(customPropertiesBaseDoc, "multi_columns_lg", columnsLarge.ToString());
				customProperties.InnerXml = customPropertiesBaseDoc.OuterXml;

			}
			else
			{
				customProperties.InnerXml = "<Properties></Properties>";
			}
			
			// ControlOrder is set only for a non-empty orders string, while ControlWhere is always
			// written, even when conditions is empty.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(customProperties, "ControlOrder", orders);
			}
			SetProperty(customProperties, "ControlWhere", conditions);
			// Infinite scrolling writes InfiniteScrolling 1, plus ScrollBar 1 when scrollBar is
			// Form and 0 otherwise. Any other paging mode writes InfiniteScrolling 0 and leaves
			// ScrollBar as it was.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(customProperties, "InfiniteScrolling", 1.ToString());
				if (scrollBar == "Form")
				{
					SetProperty(customProperties, "ScrollBar", 1.ToString());
				}
				else
				{
					SetProperty(customProperties, "ScrollBar", 0.ToString());
				}
			}
			else
			{
				SetProperty(customProperties, "InfiniteScrolling", 0.ToString());
			}

			// The serialized properties document is stored back into the same attribute, which is
			// created if missing.
			this.SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customProperties.OuterXml);
			this.SetXmlProperty(gridNode, "rows", maxRows.ToString());

			if (dataSelector != null)
			{
				// Data selector attributes are written only when a selector is given, with its
				// parameters joined by commas.
				this.SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				this.SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}

			// Row selection handling comes last, after variableNameMap has been used on the custom
			// properties.
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			// Looks for a Name element with exactly this text. If found, its sibling Value is
			// updated. Otherwise a new Property holding Name and Value is appended under the first
			// Properties element, for example Name multi_columns_md with Value 3.
			XmlNode existingPropertyName = customPropDoc.SelectSingleNode(String.Concat("//Property/Name[text()='", propName, "']"));
			XmlNode propNode = customPropDoc.CreateElement("Property");
			XmlNode nameNode = customPropDoc.CreateElement("Name");
			XmlNode valueNode = customPropDoc.CreateElement("Value");

			if (existingPropertyName == null)
			{
				customPropDoc.SelectSingleNode("//Properties")
					.AppendChild(propNode);

				propNode.AppendChild(nameNode);
				propNode.AppendChild(valueNode);

				nameNode.InnerText = (propName);
				valueNode.InnerText = value;
				return;
			}
			existingPropertyName.ParentNode.SelectSingleNode("./Value").InnerText = (value);
		}

		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,
			bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The target name comes from the entry that AddControlTransformationsForGrids adds
				// under & plus the Selected variable name.
				string selectedVariable = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool atLeastOneMatchFound = false;
				foreach (XmlNode selectedNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					selectedNode.Attributes["attribute"].Value = selectedVariable;
					atLeastOneMatchFound = true;
				}

				foreach(var htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedNode in htmlNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						selectedNode.Attributes["AttID"].Value = selectedVariable;
						atLeastOneMatchFound = true;
					}
				}

				// Row selection was requested but no form binds the Selected variable, so
				// generation fails rather than producing a grid without selection.
				if (!atLeastOneMatchFound)
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				// Without row selection, every binding of Selected is removed from both the
				// abstract and the HTML forms.
				foreach (XmlNode selectedNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					selectedNode.ParentNode.RemoveChild(selectedNode);
				}
				foreach (var htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedNode in htmlNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						selectedNode.ParentNode.RemoveChild(selectedNode);
					}
				}
			}
		}

		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
		{
			var oFormNode = this.GetDynamicLayoutWebFormRoot();
			// The web form node is passed as the HTML form processor that re-registers the
			// referenced forms.
			this.ApplyDetailTransformations(layoutContentNode, webFormNode, oFormNode, methodNameMap);
			return oFormNode.OuterXml;
		}

		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, System.Xml.XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			// The detail path mirrors the grid path without the grid settings, the slot removal
			// and the invisible attributes.
			var rootNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			var auxiliarVariablesMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			var htmlFormNodes = this.GetHTMLFormNodes(node);
			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach(var m in auxiliarVariablesMap)
			{
				// Keys and values carry the & prefix, matching how data elements bind variables in
				// abstract forms.
				foreach (XmlNode ctrlName in node.SelectNodes(String.Format(@".//data[@attribute=""{0}""]", m.Key)))
				{
					ctrlName.Attributes["attribute"].Value = m.Value;
				}
			}
			foreach(var node2 in htmlFormNodes.Values)
			{
				foreach (var m in auxiliarVariablesMap)
				{
					// HTML forms bind the same variables through the AttID attribute of
					// gxAttribute elements.
					foreach (XmlNode ctrlName in node2.SelectNodes(String.Format(@".//gxAttribute[@AttID=""{0}""]", m.Key)))
					{
						ctrlName.Attributes["AttID"].Value = m.Value;
					}
				}
			}
		}
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> itControlNameMap in controlNameMap)
			{
				// XPath expressions beginning with // search the whole owner document of node, not
				// only its subtree. Every controlName equal to a map key is rewritten, for example
				// a layout name renamed to its generated panel name.
				foreach (XmlNode ctrlName in node.SelectNodes(String.Format(@"//*[@controlName=""{0}""]", itControlNameMap.Key)))
				{
					WebLayoutHelper.SetProperty(ctrlName, "controlName", itControlNameMap.Value);
				}
			}
			foreach (KeyValuePair<string, string> itLayoutEventsMap in layoutEventsMap)
			{
				// Click events are renamed through the layout events map so that they point at the
				// panel's method names.
				foreach (XmlNode ctrlName in node.SelectNodes(String.Format(@"//*[@onClickEvent=""{0}""]", itLayoutEventsMap.Key)))
				{
					WebLayoutHelper.SetProperty(ctrlName, "onClickEvent", itLayoutEventsMap.Value);
				}
			}
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> itLayoutEventsMap in layoutEventsMap)
				{
					// In HTML forms, events appear in both eventGX and Event attributes, and
					// control names appear in both ControlName and id attributes; all four are
					// rewritten.
					foreach (XmlNode htmlNodeAttributeTable in htmlForm.SelectNodes(String.Format(@"//*[@eventGX=""{0}""]", itLayoutEventsMap.Key)))
					{
						WebLayoutHelper.SetProperty(htmlNodeAttributeTable, "eventGX", itLayoutEventsMap.Value);
					}
					foreach (XmlNode htmlNodeAttributeTable in htmlForm.SelectNodes(String.Format(@"//*[@Event=""{0}""]", itLayoutEventsMap.Key)))
					{
						WebLayoutHelper.SetProperty(htmlNodeAttributeTable, "Event", itLayoutEventsMap.Value);
					}
				}
				foreach (KeyValuePair<string, string> itControlNameMap in controlNameMap)
				{
					foreach (XmlNode htmlNodeAttributeTable in htmlForm.SelectNodes(String.Format(@"//*[@ControlName=""{0}""]", itControlNameMap.Key)))
					{
						WebLayoutHelper.SetProperty(htmlNodeAttributeTable, "ControlName", itControlNameMap.Value);
					}
				}
				foreach (KeyValuePair<string, string> itControlNameMap in controlNameMap)
				{
					foreach (XmlNode htmlNodeAttributeTable in htmlForm.SelectNodes(String.Format(@"//*[@id=""{0}""]", itControlNameMap.Key)))
					{
						WebLayoutHelper.SetProperty(htmlNodeAttributeTable, "id", itControlNameMap.Value);
					}
				}
			}
		}

		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> itFormNodeMap in htmlFormNodes)
			{
				// Finds the html reference by its original formId and registers only the form's
				// inner XML; the id the processor returns replaces the old formId.
				XmlNode node2 = node.SelectSingleNode(".//html[@formId=\"" + itFormNodeMap.Key + "\"]");
				var formId = processor.AddHTMLFormSection(itFormNodeMap.Value.InnerXml);
				node2.Attributes["formId"].Value = formId.ToString();
			}
		}

		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			var formNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode xf in node.SelectNodes(".//html"))
			{
				// Maps each formId to its Form element; two html references with the same formId
				// make Dictionary.Add throw.
				formNodes.Add(xf.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + xf.Attributes["formId"].Value + "\"]"));
			}

			return formNodes;
		}


		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			// The four-argument overload drops the auxiliary map, but those entries were also
			// merged into variableNameMap and are still applied.
			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			Dictionary<string, string> eventMethodMap = content.GetMethodNameTransformationMap(this);
			// First pass: each word between two non-word characters is evaluated against the
			// control name map.
			var result = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			// Second pass: a variable followed by a property name from webControlProperties,
			// matched case-insensitively, uses the variable-as-control map.
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + @")\W?",
										   new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			// Third pass maps any remaining &variable, and the fourth maps Do calls to quoted
			// subroutine names through the event method map.
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			result = Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(eventMethodMap).Evaluator);

			// Conditional slots are stripped only after all names have been mapped.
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

		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string updatedEvent = eventSource;
			if (!content.HasActions())
			{
				// Grid content without actions loses the GridHasGridAssociatedActions slot, and
				// content without row selection loses the GridHasRowSelection slot.
				updatedEvent = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", updatedEvent);

			}
			if (!content.HasRowSelection())
			{
				updatedEvent = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", updatedEvent);

			}
			return updatedEvent;
		}

		public void GetControlsAndVariablesTransformationMap(ILayoutContent content,
			Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap,
			Dictionary<String, String> varAsControlNameMap)
		{
			var autiliarVariablesMap = new Dictionary<String, String>();
			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, autiliarVariablesMap);
		}

		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, 
			Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap,
			Dictionary<String, String> varAsControlNameMap, Dictionary<String, String> auxiliarVariablesMap)
		{
			var rootNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			// The UserRegion entry is always added first. Dictionary.Add throws on a duplicate
			// key, while the later form scans add only keys that are still missing.
			controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			// Auxiliary variables are merged with Add, so a name already mapped by a child node
			// would throw here.
			foreach (var keyValuePair in auxiliarVariablesMap)
			{
				variableNameMap.Add(keyValuePair.Key, keyValuePair.Value);
			}

			var dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
			// The abstract and HTML scans run last and give generated names only to control names
			// the earlier steps did not map.
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				// Uses the indexer, so an existing Selected entry is overwritten rather than
				// causing a throw.
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var rootNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode layoutNode in content.GetContentNodes())
			{
				layoutNode.AddControlsToTransformationMap(rootNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<String, String> variableNameMap)
		{
			foreach(var variable in this.GetAuxiliarVariables())
			{
				// Each auxiliary variable maps &Name to & plus the generated panel name that the
				// content returns for Name.
				variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
			}
		}

		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// Covers every element with a non-empty controlName; the ContainsKey guard keeps
			// earlier explicit mappings.
			foreach (XmlNode ctrlName in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(ctrlName.Attributes["controlName"].Value))
				{
					controlNameMap[ctrlName.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(ctrlName.Attributes["controlName"].Value);
				}
			}
		}

		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				// The searches use absolute paths, so each html reference rescans the whole stored
				// document; the guard ensures each name is still mapped only once.
				foreach (XmlNode ctrlName in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(ctrlName.Attributes["ControlName"].Value))
					{
						controlNameMap[ctrlName.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(ctrlName.Attributes["ControlName"].Value);
					}
				}
				foreach (XmlNode htmlNodeId in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(htmlNodeId.Attributes["id"].Value))
					{
						// HTML ids not mapped otherwise get the parent's InternalName as a prefix,
						// for example parent Panel1 and id btn become Panel1_btn.
						controlNameMap[htmlNodeId.Attributes["id"].Value] = this.Parent.InternalName + "_" + htmlNodeId.Attributes["id"].Value;
					}
				}

			}
		}

		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			var gridNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if  (gridNode != null && gridNode.Attributes != null  && gridNode.Attributes["class"] != null) {
				string classAttributeValue = gridNode.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classAttributeValue))
				{
					// The class attribute is split on spaces, trimmed, and stripped of empty
					// entries, so "a  b" gives a and b.
					return classAttributeValue.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));			
				}							
			}
			
			// Returns empty when there is no grid table or it has no class attribute.
			return Enumerable.Empty<string>();
		}

		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string tableControlName = null;
			XmlNode tableNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			
			if (tableNode != null) {
				XmlAttribute controlNameAttribute = tableNode.Attributes["controlName"];
				
				if (controlNameAttribute != null) {
						tableControlName = controlNameAttribute.Value;
				}
			}
			var controlNameMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();

			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			// Looks up the generated name of the grid item table. A table without controlName
			// leaves the key null, and a null key makes the Dictionary indexer throw
			// ArgumentNullException.
			return controlNameMap[tableControlName];
		}

		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = this.LastGeneratedVariables();			
			// Auxiliary variables are the panel's non-standard variables that are not among those
			// the layout last generated.
			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => 
				!layoutGeneratedVariables.Contains(var.Name) && 
				!var.IsStandard);
		}

		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument webFormDoc = new XmlDocument();
			// Parses the stored content anew on every call, so callers may change the returned
			// node freely; the result is null when no user region is found.
			webFormDoc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			var rootFormDynamicLayoutNode = webFormDoc.SelectSingleNode(this.UserRegionXpathSearchExpression);
			return rootFormDynamicLayoutNode;
		}

		static void SetProperty(dynamic doc, dynamic propName, dynamic propValue)
		{
			XmlNode nameNode;
			XmlNode valueNode;
			// Expects a document whose root element is Properties. The Value of a Property whose
			// Name matches exactly is overwritten; otherwise a new Property is appended under the
			// root.
			XmlNode propNode = doc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

			if (propNode == null)
			{
				propNode = doc.CreateNode(XmlNodeType.Element, "Property", null);
				valueNode = doc.CreateNode(XmlNodeType.Element, "Value", null);
				nameNode = doc.CreateNode(XmlNodeType.Element, "Name", null);
				doc.SelectSingleNode("/Properties").AppendChild(propNode);
				propNode.AppendChild(nameNode);
				propNode.AppendChild(valueNode);
				nameNode.InnerText = propName;
				valueNode.InnerText = propValue;
				return;
			}
			propNode.InnerText = propValue;
		}

		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			// The attribute is created when it is missing, so callers can set new and existing
			// attributes alike.
			if(node.Attributes[name] == null)
			{
				node.Attributes.Append(node.OwnerDocument.CreateAttribute(name));
			}
			node.Attributes[name].Value = value;
		}


		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
