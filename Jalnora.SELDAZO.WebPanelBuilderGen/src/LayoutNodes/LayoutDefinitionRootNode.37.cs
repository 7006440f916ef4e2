/*
 * Defines a designer node for a dynamic layout and turns its stored web form into generated panel
 * content. For the designer it checks that the layout has components and sits under the
 * DesignerLayouts folder, supplies the Selected variable and method stubs, and builds an abstract
 * web form around the user region. For generation, GetControlsAndVariablesTransformationMap fills
 * name maps from an ILayoutContent. ApplyGridTransformations and ApplyDetailTransformations then
 * use those maps to rewrite a freshly parsed copy of the user region and its referenced HTML forms
 * in a fixed order. GetMappedSource applies the same maps to event source text with regular
 * expressions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.Elderen.Common.Entities;
using Jalnora.Elderen.Common.Helpers;
using Jalnora.Elderen.Common.Objects.Procedure;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.SDT;
using Jalnora.Elderen.Common.Types.Attributes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Elderen.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The ids in these attributes are the ones passed to GetControlNameFromId and
	// GetVariableNameFromId below, and the method ids are matched against
	// MethodDefAttribute.InternalId in GetMethod.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("MainTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.External, "MainTable_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "GridTable", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "UnusedItemsSection", true)]
	[ControlDef("UserRegion", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "UserRegion", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.External, "Selected_{InternalName}", true)]
	[MethodDef("Load", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'SaveGridState({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'U_Search({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "Start", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		IWebFormGenerator,
		ISelectWebFormGenerator,
		IVariablesGenerator,
		IMethodsGenerator,
		INodeIsVisibleProperty
	{
#region Properties relevant in the designer

		// Falls back to the base caption only when Title is null or empty, so a set Title always
		// wins.
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
			}
		}

		// Stored in the node's property bag under the literal name "WebFormGenerator". Its default
		// is resolved by GetDefaultValue, and IsVisibleProperty hides it from the property grid.
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.HTML5)]
		[NodePropertyDefinition]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get
			{
				return base.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
			}
			set
			{
				SetPropertyValue("WebFormGenerator", value);
			}
		}
#endregion
#region IDynamicLayoutDefinitionNode implementation
		// Lets the base class resolve first. This override only adds WebFormGenerator, whose
		// default follows the model: HTML5 when WebFormDefaultsProperty reports it as responsive,
		// HTML4 otherwise.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			else if (string.Equals(propertyName, "WebFormGenerator"))
			{
				value = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model) ? WebFormGenerators_Enum.HTML5 : WebFormGenerators_Enum.HTML4;
				return true;
			}
			// Any property that neither the base nor the branch above resolves is reported with
			// its name and the node path instead of returning false.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Hides only WebFormGenerator; every other property name is reported visible.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (string.Equals(propertyName, "WebFormGenerator"))
			{
				return false;
			}
			return true;
		}
		
		// The && short-circuits, so the folder check runs only when components are present.
		// ValidateObjectLocation returns true on every path, so the result is decided by the
		// component check alone.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateComponentsPresence(output)
					&& ValidateObjectLocation(output);
		}

		// Walks up the parent chain of the layout's KB object looking for the DesignerLayouts
		// folder. A layout found outside it only gets a warning, so validation still passes. If
		// the folder does not exist in the model, nothing is checked.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject designerLayout = FormDesignerPart.KBObject;
			Folder designerLayoutsfolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (designerLayoutsfolder == null)
			{
				return true;
			}

			KBObject parent = designerLayout;

			// The loop ends either at the object whose key equals the folder's key or after the
			// root, whose Parent is null. The null case means the folder was never reached.
			while (parent != null && parent.Key != designerLayoutsfolder.Key)
			{
				parent = parent.Parent;
			}

			if (parent == null)
			{
				output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
			}
			return true;
		}

		// Fails with an error when the UI elements container is missing or has no children. An
		// empty layout therefore blocks the location check that follows in InternalValidateData.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (uiElements == null || uiElements.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
#endregion

#region IGenerator implementation
		// Builds a GxMultiForm whose layout Form has id 1. The main table has two rows: the first
		// holds the user region and the second holds the unused-items section. contentContainer is
		// set by AppendDynamicLayoutContent and is null when the stored content has no user
		// region, which the two later steps accept.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			XmlNode contentContainer;
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// Receives the user region node so it can skip adding items that the region already
			// shows.
			AppendUnusedControlsContent(sb, webFormPart, contentContainer);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");
			// Runs after the layout Form is closed, so each referenced HTML form becomes a sibling
			// Form inside GxMultiForm and its formId reference resolves within the same document.
			AppendLayoutsUsedInUserRegion(sb, contentContainer);
			sb.Append("</GxMultiForm>");
			return sb.ToString();
		}

		// For every html element in the user region, looks up the Form with the matching id
		// anywhere in the owner document and copies its markup verbatim. A null node means there
		// is no stored region and nothing is appended.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node == null)
			{
				return;
			}

			foreach (XmlNode html in node.SelectNodes(".//html"))
			{
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
			}
		}

		// Emits a one-row table named UnusedItemsSection. For multirow layouts it first adds the
		// Selected variable when the region does not already show it. Each UI element that
		// implements IDynamicLayoutDefinitionNode then appends its own unused content, using the
		// region and its HTML forms to decide what is missing.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

			// Example: for a Multirow layout whose region has no data element with attribute "&"
			// plus the Selected name, and no HTML form with a matching gxAttribute, a cell with
			// the variable is added. With no stored region at all the variable is also added.
			if (LayoutType == DynamicLayoutTypeEnum.Multirow
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> hints = new Dictionary<string, object>();
				// The hint suppresses the variable's label in this cell.
				hints["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, hints));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			foreach (IDynamicLayoutDefinitionNode node in GetChildByType<LayoutDefinitionUIElementsNode>().
				Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Returns one Form node per html element, in document order. A form referenced twice
		// therefore appears twice, and a null container gives an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> ret = new List<XmlNode>();

			if (contentContainer != null)
			{
				foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
				{
					ret.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));
				}
			}

			return ret;
		}

		// Matches the data element bound to the Selected variable. For a variable named Sel this
		// yields .//data[@attribute="&Sel"], because abstract forms store variables with a leading
		// ampersand.
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return String.Concat(".//data[@attribute=\"&", GetVariableNameFromId("Selected"), "\"]");
			}
		}

		// The HTML form counterpart of the expression above: it matches on the gxAttribute
		// element's AttID instead of a data element's attribute.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return String.Concat(".//gxAttribute[@AttID=\"&", GetVariableNameFromId("Selected"), "\"]");
			}
		}

		// Locates the user region table by its layout control name. GetDynamicLayoutWebFormRoot
		// and AppendDynamicLayoutContent both use it to pick the root.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return String.Concat(".//table[@controlName=\"", GetControlNameFromId("UserRegion"), "\"]");
			}
		}

		// Matches the grid by its layout name. After ApplyGridSpecificTransformations renames the
		// grid, this expression no longer finds it.
		public string GridXpathSearchExpression
		{
			get
			{
				return String.Concat(".//grid[@controlName=\"", GetControlNameFromId("Grid"), "\"]");
			}
		}

		// Parses the web form part's stored content. If a user region exists it is copied
		// unchanged and returned through node. Otherwise a default skeleton is written and node
		// stays null. The skeleton is a UserRegion table with one cell, holding an empty Grid with
		// a one-row GridTable for multirow layouts.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument contentDocument = new XmlDocument();
			contentDocument.LoadXml(webFormPart.EditableContent);

			node = contentDocument.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				// A stored multirow region must contain the grid. Without it, later grid
				// transformations would find nothing, so the error names the expected grid
				// control.
				if (LayoutType == DynamicLayoutTypeEnum.Multirow && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}

				sb.Append(node.OuterXml);
				return;
			}

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (LayoutType == DynamicLayoutTypeEnum.Multirow)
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
		// Produces no concrete web form; content for this node comes from GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		// Yields a single Boolean Selected variable for multirow layouts and nothing otherwise. It
		// is lazily evaluated, so LayoutType is read when the caller enumerates.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType == DynamicLayoutTypeEnum.Multirow)
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "Selected");
			}
		}

		// Grid-related ids get a placeholder stub only for multirow layouts and null otherwise.
		// Load follows the same rule, while Refresh and Start get the comment for every layout
		// type. Unlisted ids fall through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "RefreshGridPanelActions":
				case "SubGridSearch":
				case "HideSingleActions":
				case "HideMultipleActions":
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
				case "UpdatePagingControls":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingFirst":
				case "UserPagingLast":
					{
						if (LayoutType == DynamicLayoutTypeEnum.Multirow)
						{
							return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
						}
						return null;
					}
				case "Load":
					{
						if (LayoutType == DynamicLayoutTypeEnum.Multirow)
						{
							// {0} is the enum's name. For example, MethodType_Enum.EventHandler
							// produces "Code in this EventHandler will be included…".
							return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
						}
						return null;
					}
				case "Refresh":
				case "Start":
					{
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
			}
			return base.GetMethod(method);
		}

		// Parses the current events source of the KB object and returns the source of the
		// generated event whose definition has the given InternalId. It returns null when no
		// generated event matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			var codeFragments = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
			var generatedMethods = GetEventsPartGeneratedEvents(codeFragments);

			var stdActionMethod = generatedMethods.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (stdActionMethod != null)
			{
				return generatedMethods[stdActionMethod].Source;
			}

			return null;
		}

		// No parameters are generated for any of this node's methods.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters written by the user are never preserved for these methods.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
#endregion

#region INodeHasStoreableContentFields
		// Lists the internal name of each direct child of the UI elements container, in child
		// order. These names are the fields whose content can be customized.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> fields = new List<string>();

			foreach (var node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				fields.Add(node.InternalName);
			}

			return fields;
		}
#endregion
#region Generating Layout Events

		// Returns the first event node whose MethodName equals methodName, or null when none
		// matches. Children of other types are skipped by the type test before the cast.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().
				Children.FirstOrDefault(
				n =>
					n is LayoutDefinitionEventNode &&
						((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// A missing events container gives an empty sequence instead of null. The filter is
		// deferred, so children are read when the result is enumerated.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			return
				eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).
					Select(n => n as LayoutDefinitionEventNode);
		}

		// Works on a newly parsed copy of the stored user region, transforms it in place and
		// returns its markup. The designer's own stored content is not changed.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection,
			bool shouldIncludeRowSelection, Dictionary<string,string> methodNameMap)
		{
			XmlNode root = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(root, sdtCollection, orders, conditions, maxRows,
									shouldIncludeRowSelection, methodNameMap, content, processor);
			return root.OuterXml;
		}

		// The steps run in a fixed order. HTML forms are collected while they still carry their
		// original formIds, and every map is built before any rename. Removal and instance edits
		// search by layout names, so renaming comes after them. UpdateHtmlForms copies each form's
		// final markup to the processor once all edits are done. The invisible-attributes row is
		// added last, so the renames never touch it.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows,
											 bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<String, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content,
													controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			// The grid entry exists when the content implements a grid. Otherwise it comes from
			// the generic mapping of every named control in the layout.
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")],
			                                 gridSDTCollection, htmlFormNodes, orders, conditions, maxRows,
			                                 shouldIncludeRowSelection, content.GetColumnsExtraSmall(),
			                                 content.GetColumnsSmall(), content.GetColumnsMedium(),
			                                 content.GetColumnsLarge(), variableNameMap);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			UpdateHtmlForms(node, htmlFormNodes, processor);

			AddInvisibleAttributes(node, content);
		}

		// A slot is unfilled when no content node has it as LayoutSlotName. For example, with
		// attribute slots A and B and content filling only A, the nodes of B are removed from the
		// abstract form and from each HTML form. Content with no nodes leaves every slot unfilled.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node,
																 Dictionary<String, XmlNode> htmlFormNodes,
																 ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().
																GetChildrenByType<LayoutDefinitionAttributesNode>().
																Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(attNode);
				}

				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlAttNode in html.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(htmlAttNode);
					}
				}
			}

			foreach (LayoutDefinitionActionNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().
				GetChildrenByType<LayoutDefinitionActionNode>().
				Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode actionNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(actionNode);
				}

				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlActionNode in html.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(htmlActionNode);
					}
				}
			}

			// Removal waits until all matches are collected, so no XmlNodeList is enumerated while
			// the tree changes.
			foreach (XmlNode removeNode in nodesToRemove)
			{
				removeNode.ParentNode.RemoveChild(removeNode);
			}
		}

		// Asks the content which attributes and variables must be present but hidden, passing the
		// variable slots the layout shows. When there are any, it appends one row to the grid's
		// table. That row holds a section with one item per attribute, followed by one per
		// variable.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			var variableSlots = GetVariableSlotsInWebForm();

			var invisibleControlsToAdd = content.GetInvisibleAttributes(variableSlots);
			var invisibleVariablesToAdd = content.GetInvisibleVariables(variableSlots);

			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleControlsToAdd) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariablesToAdd))
			{
				return;
			}

			// Only the first table directly under a grid is used. Content without a grid table
			// gets no invisible section.
			XmlNode gridTable = node.SelectSingleNode(".//grid/table");
			if (gridTable == null)
			{
				return;
			}

			StringBuilder invisibleAttributesSB = new StringBuilder();
			invisibleAttributesSB.Append(WebLayoutHelper.BeginTableRow());
			invisibleAttributesSB.Append(WebLayoutHelper.BeginTableCell());
			invisibleAttributesSB.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

			foreach (var invisibleControl in invisibleControlsToAdd)
			{
				invisibleAttributesSB.Append(WebLayoutHelper.BeginSectionItem());
				invisibleAttributesSB.Append(WebLayoutHelper.Attribute(invisibleControl));
				invisibleAttributesSB.Append(WebLayoutHelper.EndSectionItem());
			}

			foreach (var invisibleVariable in invisibleVariablesToAdd)
			{
				invisibleAttributesSB.Append(WebLayoutHelper.BeginSectionItem());
				invisibleAttributesSB.Append(WebLayoutHelper.Variable(invisibleVariable));
				invisibleAttributesSB.Append(WebLayoutHelper.EndSectionItem());
			}

			invisibleAttributesSB.Append(WebLayoutHelper.EndSection());
			invisibleAttributesSB.Append(WebLayoutHelper.EndTableCell());
			invisibleAttributesSB.Append(WebLayoutHelper.EndTableRow());

			// The fragment is built as text, so it is parsed into its own document and imported.
			// AppendChild only accepts nodes owned by the target document.
			XmlDocument invisibleAttributesDocument = new XmlDocument();
			invisibleAttributesDocument.LoadXml(invisibleAttributesSB.ToString());
			gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(invisibleAttributesDocument.DocumentElement, true));
		}

		// Reads a fresh copy of the stored layout, not the node being transformed, so it reports
		// slots as they appear before any renames. It yields the internal name of each variable
		// slot found in the abstract form or in any referenced HTML form.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);

			foreach (LayoutDefinitionVariableNode cn in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(cn.VariableXpathSearchExpression) != null
				    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(cn.VariableHTMLXpathSearchExpression) != null))
				{
					yield return cn.InternalName;
				}
			}
		}

		// Every content node transforms the abstract form first. Then, for each HTML form in turn,
		// every content node transforms that form.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode layoutRootNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode content in contentNodes)
			{
				content.ApplyTransformation(node, layoutRootNode);
			}

			foreach (var htmlForm in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode content in contentNodes)
				{
					content.ApplyTransformationToHtmlForm(htmlForm, layoutRootNode);
				}
			}
		}

		// Locates the grid by its layout name and renames it to the generated grid name. It sets
		// the SDT collection when one is given and rebuilds the grid's custom properties. It then
		// sets rows and adjusts the Selected variable.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection,
			Dictionary<String, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows,
			bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, 
			int columnsLarge, Dictionary<string, string> variableNameMap)
		{
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, 
					FormDesignerPart.KBObject.Name,
					GetControlNameFromId("Grid")));
			}

			// Expects the grid element to carry a controlName attribute. After this line
			// GridXpathSearchExpression no longer matches it.
			gridNode.Attributes["controlName"].Value = gridControlName;

			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument gridConfig = new XmlDocument();
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				// Custom properties can hold variable names both raw and XML-escaped, so each
				// mapping is applied twice. For example "&Sel" and "&amp;Sel" are both replaced.
				string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach(var auxVariables in variableNameMap)
				{
					customProperties = customProperties.Replace(auxVariables.Key, auxVariables.Value);
					customProperties = customProperties.Replace(auxVariables.Key.Replace("&", "&amp;"),
					                                            auxVariables.Value.Replace("&", "&amp;"));
				}
				// The renamed text must be well-formed XML with a Properties element, because
				// SetCustomProperty appends missing entries under it.
				XmlDocument columnCustomProperties = new XmlDocument();
				columnCustomProperties.LoadXml(customProperties);

				// For example, columnsExtraSmall = 1 sets or adds a Property named
				// multi_columns_xs with Value "1".
				SetCustomProperty(columnCustomProperties, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(columnCustomProperties, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(columnCustomProperties, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(columnCustomProperties, "multi_columns_lg", columnsLarge.ToString());

				gridConfig.InnerXml = columnCustomProperties.OuterXml;
			}
			else
			{
				gridConfig.InnerXml = "<Properties></Properties>";
			}

			// ControlOrder is written only for a non-empty orders string, while ControlWhere is
			// written for any conditions value.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(gridConfig, "ControlOrder", orders);
			}

			SetProperty(gridConfig, "ControlWhere", conditions);

			// SetXmlProperty creates the attribute when the grid does not have it yet.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", gridConfig.OuterXml);
			
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Updates the Value of the Property whose Name text equals propName, or appends a new
		// Name/Value Property under the first Properties element. An existing Property is expected
		// to have a Value child.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode customPropertyNode;
			if ((customPropertyNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']")) != null)
			{
				customPropertyNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
			else
			{
				XmlNode propertyNode = customPropDoc.CreateElement("Property");
				XmlNode equivalentNameNode, equivalentValueNode;
				(equivalentNameNode = customPropDoc.CreateElement("Name")).InnerText = propName;
				(equivalentValueNode = customPropDoc.CreateElement("Value")).InnerText = value;

				propertyNode.AppendChild(equivalentNameNode);
				propertyNode.AppendChild(equivalentValueNode);

				customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
			}
		}

		// With row selection, every occurrence of Selected is rebound to the generated name. The
		// map value already includes the ampersand, for example "&Sel" becomes "&GenSel". Without
		// row selection, every occurrence is deleted. Abstract-form matches are searched only
		// below the node passed in, while every collected HTML form is searched.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,
			bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key exists only when AddControlTransformationsForGrids ran for content that
				// implements a grid. Otherwise the lookup throws KeyNotFoundException.
				string newSelectedvariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool containsSelectedVariable = false;

				foreach(XmlNode formNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					formNode.Attributes["attribute"].Value = newSelectedvariableName;
					containsSelectedVariable = true;
				}

				foreach(XmlNode formNode in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlFormNode in formNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						htmlFormNode.Attributes["AttID"].Value = newSelectedvariableName;
						containsSelectedVariable = true;
					}
				}

				// Row selection was requested, but neither the grid nor any HTML form shows the
				// Selected variable, so the error names the layout object.
				if (!containsSelectedVariable)
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode formNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					formNode.ParentNode.RemoveChild(formNode);
				}

				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode formNode in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						formNode.ParentNode.RemoveChild(formNode);
					}
				}
			}
		}

		// The detail counterpart of GetGridAbstractWebForm. webFormNode receives the HTML form
		// sections as the IHTMLFormProcessor.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode root = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, root, methodNameMap);
			return root.OuterXml;
		}

		// The same pipeline as the grid case without grid edits, slot removal or invisible
		// attributes. HTML forms are still collected before any rename, so their formId keys are
		// the original ones.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			GetChildByType<LayoutDefinitionUIElementsNode>();

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content,
				controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Keys and values include the ampersand. For example, "&Total" mapped to "&Panel_Total"
		// rebinds every data element and HTML gxAttribute whose value is exactly "&Total".
		private void ApplyAuxiliarVariableTransformations(XmlNode node,
			Dictionary<string, XmlNode> htmlFormNodes,
			Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> variableMap in auxiliarVariablesMap)
			{
				foreach (XmlNode formNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", variableMap.Key)))
				{
					formNode.Attributes["attribute"].Value = variableMap.Value;
				}
			}

			foreach (XmlNode formNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> variableMap in auxiliarVariablesMap)
				{
					foreach (XmlNode htmlFormNode in formNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", variableMap.Key)))
					{
						htmlFormNode.Attributes["AttID"].Value = variableMap.Value;
					}
				}
			}
		}

		// Renames controls and click events in the abstract form, then events, ControlName and id
		// attributes in each HTML form. Expressions that start with // select from the whole owner
		// document rather than only below the given node. Each rename goes through
		// WebLayoutHelper.SetProperty.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap,
														Dictionary<string,string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> namespaceMap in controlNameMap)
			{
				foreach (XmlNode controlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", namespaceMap.Key)))
				{
					WebLayoutHelper.SetProperty(controlNode, "controlName", namespaceMap.Value);
				}
			}

			foreach (KeyValuePair<string, string> eventMap in layoutEventsMap)
			{
				foreach(XmlNode controlNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventMap.Key)))
				{
					WebLayoutHelper.SetProperty(controlNode, "onClickEvent", eventMap.Value);
				}
			}

			foreach (XmlNode formNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> eventMap in layoutEventsMap)
				{
					// HTML forms carry events in two attribute spellings, eventGX and Event, so
					// both are rewritten.
					foreach (XmlNode htmlFormNode in formNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", eventMap.Key)))
					{
						WebLayoutHelper.SetProperty(htmlFormNode, "eventGX", eventMap.Value);
					}

					foreach (XmlNode htmlFormNode in formNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", eventMap.Key)))
					{
						WebLayoutHelper.SetProperty(htmlFormNode, "Event", eventMap.Value);
					}
				}

				foreach (KeyValuePair<string, string> namespaceMap in controlNameMap)
				{
					foreach (XmlNode htmlFormNode in formNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", namespaceMap.Key)))
					{
						WebLayoutHelper.SetProperty(htmlFormNode, "ControlName", namespaceMap.Value);
					}
				}

				foreach (KeyValuePair<string, string> namespaceMap in controlNameMap)
				{
					// HTML elements are also renamed by their id, using the same control map that
					// AddControlTransformationsForHTMLForms filled with id entries.
					foreach (XmlNode htmlFormNode in formNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", namespaceMap.Key)))
					{
						WebLayoutHelper.SetProperty(htmlFormNode, "id", namespaceMap.Value);
					}
				}
			}
		}

		// Registers each HTML form's current inner markup with the processor and points the
		// matching html reference at the returned id. For example, a reference with formId "2" and
		// a returned id of 5 becomes formId="5". It needs the original ids as keys and must run
		// after all HTML edits.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> html in htmlFormNodes)
			{
				XmlNode reference = node.SelectSingleNode(".//html[@formId=\"" + html.Key + "\"]");
				int formId = processor.AddHTMLFormSection(html.Value.InnerXml);
				reference.Attributes["formId"].Value = formId.ToString();
			}
		}

		// Maps each referenced formId to its Form node. Two html elements with the same formId
		// make Dictionary.Add throw ArgumentException.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodeCollection = new Dictionary<string, XmlNode>();
			foreach (XmlNode html in node.SelectNodes(".//html"))
			{
				htmlFormNodeCollection.Add(html.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));
			}
			return htmlFormNodeCollection;
		}

		// Applies the name maps to event source text in four regex passes: words between non-word
		// characters through the control map, and &var.Property for the names in
		// webControlProperties through the variable-as-control map. Next come &var through the
		// variable map and Do calls through the method map. ControlMatchEvaluator decides each
		// replacement.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content,
													controlNameMap, variableNameMap, variableAsControlNameMap);
			Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

			var newSource = Regex.Replace(layoutSource, @"\W(\w+)\W",
						new ControlMatchEvaluator(controlNameMap).Evaluator);

			// For "&Sel.Visible = 1", with Visible listed, group 1 captures "&Sel" and group 2
			// captures "Visible". The match ignores case.
			newSource = Regex.Replace(newSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" +
				string.Join("|", webControlProperties) + @")\W?",
					   new ControlMatchEvaluator(variableAsControlNameMap).Evaluator,
					   RegexOptions.IgnoreCase);
			newSource = Regex.Replace(newSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
						new ControlMatchEvaluator(variableNameMap).Evaluator);

			// Matches a Do followed by whitespace and a quoted name. For example, Do
			// 'LoadGridState' captures "'LoadGridState'" with its quotes. The greedy .+ extends to
			// the last quote on that line.
			newSource = Regex.Replace(newSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
									new ControlMatchEvaluator(methodNameMap).Evaluator);

			newSource = RemoveUnneededSlots(newSource, content);

			return newSource;
		}

		// Conditional slots are trimmed only for content that implements a grid. Other sources are
		// returned unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}

			return eventSource;
		}

		// Each missing feature removes its own slot, so content without row selection and without
		// actions loses both slots.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string source = eventSource;

			if (!content.HasRowSelection())
			{
				source = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", source);
			}
			if (!content.HasActions())
			{
				source = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", source);
			}

			return source;
		}
#endregion
#region Content Nodes
		// Uses a throwaway auxiliary map. The auxiliary entries still reach variableNameMap
		// through the full overload.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, 
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// Fills the maps in order: the user region, the grid and Selected, content children, then
		// auxiliary variables. Every other named control in the stored layout is mapped last, and
		// only when not already present, so the earlier, explicit mappings take precedence.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, 
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap,
			Dictionary<string, string> auxiliarVariablesMap)
		{
			GetChildByType<LayoutDefinitionUIElementsNode>();

			// Add throws if the key is already present, so callers pass empty dictionaries.
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			
			foreach (KeyValuePair<string, string> auxiliarVariable in auxiliarVariablesMap)
			{
				// Add throws ArgumentException when a grid or child mapping already used the same
				// variable key.
				variableNameMap.Add(auxiliarVariable.Key, auxiliarVariable.Value);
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
				// The indexer overwrites any earlier entry for Selected.
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode layoutRootNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode ifc in content.GetContentNodes())
			{
				ifc.AddControlsToTransformationMap(layoutRootNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// For a variable named Total, the key is "&Total" and the value is "&" followed by the
		// content's generated name for Total.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable auxiliarVariable in GetAuxiliarVariables())
			{
				variableNameMap["&" + auxiliarVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name);
			}
		}

		// Selects every element in the stored document with a non-empty controlName and gives it
		// the content's generated name.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode ctrlNode in dynLayoutForm.SelectNodes("//*[@" + "controlName][@controlName" + "!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(ctrlNode.Attributes["controlName"].Value))
				{
					controlNameMap[ctrlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(ctrlNode.Attributes["controlName"].Value);
				}
			}
		}

		// Runs once per html element in the layout, so a layout without HTML forms gets no
		// ControlName or id mappings. The inner queries are document-wide, and the ContainsKey
		// guard makes repeated passes add nothing new.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode form in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode ctrlNode in dynLayoutForm.SelectNodes("//*[@" + "ControlName][@ControlName" + "!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(ctrlNode.Attributes["ControlName"].Value))
					{
						controlNameMap[ctrlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(ctrlNode.Attributes["ControlName"].Value);
					}
				}

				foreach (XmlNode ctrlNode in dynLayoutForm.SelectNodes("//*[@" + "id][@id" + "!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(ctrlNode.Attributes["id"].Value))
					{
						// HTML ids are prefixed with the parent's internal name. For example,
						// parent "Main" and id "btn1" give "Main_btn1".
						controlNameMap[ctrlNode.Attributes["id"].Value] = string.Concat(Parent.InternalName,"_",ctrlNode.Attributes["id"].Value);
					}
				}
			}
		}
#endregion

#region Utilities

		// Returns the class tokens of the first grid table in the stored layout. For example, "a
		// b" gives "a" and "b", since empty pieces are dropped. No grid table or no class gives an
		// empty array.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode gridNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridNode != null && gridNode.Attributes != null && gridNode.Attributes["class"] != null)
			{
				string classNames = gridNode.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classNames))
				{
					return classNames.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}
			return new string[0];
		}

		// Maps the grid table's layout controlName through a freshly built control map. A grid
		// table without controlName gives a null key, which the dictionary indexer rejects with
		// ArgumentNullException.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			XmlNode gridSDTControlNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			string gridControlName = gridSDTControlNode != null && gridSDTControlNode.Attributes["controlName"] != null
				? gridSDTControlNode.Attributes["controlName"].Value
				: null;

			Dictionary<string, string> controlNameTransformationMap = new Dictionary<string, string>();
			Dictionary<string, string> variableTransformationMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameTransformationMap, variableTransformationMap, varAsControlNameMap);
			return controlNameTransformationMap[gridControlName];
		}

		// Returns variables of the KB object that are neither standard nor listed by
		// LastGeneratedVariables. The query is deferred, but the generated list is fetched once,
		// when this method is called.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = LastGeneratedVariables();
			return from variable in FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables
				   where !layoutGeneratedVariables.Contains(variable.Name) && !variable.IsStandard
				   select variable;
		}

		// Each call parses a new XmlDocument from the stored web form. Callers get independent
		// copies, and edits never reach the part. The result is null when the stored form has no
		// user region table.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument contentDocument = new XmlDocument();
			contentDocument.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);

			return contentDocument.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// Sets the Value of the Property whose Name text equals propName. Otherwise it appends a
		// new Property under the document element, which must be Properties. Arguments are cast,
		// so a non-XmlDocument or non-string input throws InvalidCastException.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlDocument document = (XmlDocument)doc;
			XmlNode property;
			if ((property = document.SelectSingleNode(string.Format(@"//Name[text() = '{0}']/parent::Property/Value",propName))) == null)
			{
				XmlNode propertyNode = document.CreateNode(XmlNodeType.Element, "Property", null);
				document.SelectSingleNode("/Properties").AppendChild(propertyNode);
				XmlNode nameNode, valueNode;
				(nameNode = document.CreateNode(XmlNodeType.Element, "Name", null)).InnerText = (string)propName;
				propertyNode.AppendChild(nameNode);
				(valueNode = document.CreateNode(XmlNodeType.Element, "Value", null)).InnerText = (string)propValue;
				propertyNode.AppendChild(valueNode);
			}
			else
			{
				property.InnerText = (string)propValue;
			}
		}

		// Creates the attribute when missing, so the final assignment always has a target.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] == null)
			{
				XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attr);
			}

			node.Attributes[name].Value = value;
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}
	#endregion
	}
}
