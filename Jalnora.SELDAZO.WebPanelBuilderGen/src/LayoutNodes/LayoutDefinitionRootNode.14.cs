/*
 * Acts as the root designer node of a dynamic layout: it validates the layout, builds the abstract
 * web form XML edited in the designer, and later rewrites that XML and event source when the
 * layout is applied to a concrete content instance. The grid and detail entry points start from
 * GetDynamicLayoutWebFormRoot, which re-parses the object's web form and returns its user region
 * table, so each call works on a private copy. GetControlsAndVariablesTransformationMap fills name
 * dictionaries (controls, variables, controls used as variables, auxiliary variables), which the
 * grid and detail transformations and GetMappedSource then apply. In those paths the XML is first
 * edited by searching for layout names, then renamed to generated names, and only then are the
 * HTML form sections handed to an IHTMLFormProcessor for new ids. Single-grid layouts also get a
 * Boolean Selected variable, a grid skeleton and stub subroutine bodies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Detach;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// Ids such as Grid, GridTable, UserRegion, MainTable, UnusedItemsSection and Selected, passed
	// below to GetControlNameFromId and GetVariableNameFromId, match the ids declared in these
	// attributes. GetMethod decides for each declared method id whether it gets a body.
	[MethodDef("LoadGridState", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
	[MethodDef("Load", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("Start", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
	[MethodDef("Refresh", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.GridSDT, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
	[VariableDefAttribute("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
	[ControlDefAttribute("MainTable", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
	[ControlDefAttribute("Grid", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Unknown, "Grid", true)]
	[ControlDefAttribute("GridTable", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Unknown, "GridTable", true)]
	[NodeDefinitionAttribute("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDefAttribute("UnusedItemsSection", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Unknown, "UnusedItemsSection", true)]
	[ControlDefAttribute("UserRegion", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Unknown, "UserRegion", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Shows the Title when one is set, and falls back to the base caption for a null or empty
		// title.
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(Title) ? base.InternalCaption : this.Title; }
		}

		// Chooses how the web form is generated; IsVisibleProperty reports it as not visible, so
		// its value normally comes from GetDefaultValue.
		[NodePropertyDefinition]
		[DefaultValue(WebFormGenerators_Enum.XMLFirst)] //Has interaction with the other properties default value logic, check GetDefaultValue to fully understand.
        [BaseDesignerNodeVisibleResolver("")]
		[Category("Web Form Generation")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		// Lets the base resolve the default first; only properties it cannot resolve reach this
		// node, and WebFormGenerator is the only one handled here. Any other unresolved name
		// throws a WebPanelDesignerException naming the property and this node's path, so a new
		// property with a computed default has to be added to this branch.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (!base.GetDefaultValue(propertyName, properties, out value))
			{
				if (propertyName == "WebFormGenerator")
				{
					// A model whose web form defaults are not responsive gets CodeFirst; a
					// responsive model gets XMLFirst, matching the declared DefaultValue.
					value = !WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model)
								? WebFormGenerators_Enum.CodeFirst 
								: WebFormGenerators_Enum.XMLFirst;						
					return true;
				}
				else
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}

			return true;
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

		// The checks short-circuit in order: components are checked only if base validation
		// passes, and the location only if the layout has components. The location check never
		// fails validation; it can only add a warning.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return base.InternalValidateData(output)
				&& ValidateComponentsPresence(output)
				&& ValidateObjectLocation(output);
		}

		// Walks up the Parent chain from the object that owns the form until it reaches the
		// DesignerLayouts folder or runs out of parents. An object inside a subfolder of
		// DesignerLayouts stops at that folder and passes silently, while an object elsewhere ends
		// with null and gets a warning.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject object_to_validate_location = (KBObject)FormDesignerPart.KBObject;
			Folder designerLayouts_folder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			// A model without a DesignerLayouts folder skips the check entirely.
			if (designerLayouts_folder == null)
				return true;

			while (object_to_validate_location != null && object_to_validate_location.Key != designerLayouts_folder.Key)
			{
				object_to_validate_location = object_to_validate_location.Parent;
			}

			if (object_to_validate_location == null)
			{
				output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
			}

			return true;
		}

		// A layout with no UI elements node, or with an empty one, is reported as an error and
		// stops validation.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		// Produces a GxMultiForm whose form 1 holds a main table with two rows: the user region,
		// taken from the editable form or created empty, and the unused items section. The HTML
		// forms referenced from the user region are appended after form 1 so the result carries
		// them along.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder generatedAbstractWebForm = new StringBuilder();
			generatedAbstractWebForm.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			generatedAbstractWebForm.Append(WebLayoutHelper.BeginLayout());

			XmlNode originalAbstractFormNode;
			generatedAbstractWebForm.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			generatedAbstractWebForm.Append(WebLayoutHelper.BeginTableRow());
			generatedAbstractWebForm.Append(WebLayoutHelper.BeginTableCell());
			// Must run before the two later steps, because it supplies the parsed user region they
			// read; that node is null when the editable form has no user region.
			AppendDynamicLayoutContent(generatedAbstractWebForm, webFormPart, out originalAbstractFormNode);
			generatedAbstractWebForm.Append(WebLayoutHelper.EndTableCell());
			generatedAbstractWebForm.Append(WebLayoutHelper.EndTableRow());
			generatedAbstractWebForm.Append(WebLayoutHelper.BeginTableRow());
			generatedAbstractWebForm.Append(WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(generatedAbstractWebForm, webFormPart, originalAbstractFormNode);
			generatedAbstractWebForm.Append(WebLayoutHelper.EndTableCell());
			generatedAbstractWebForm.Append(WebLayoutHelper.EndTableRow());
			generatedAbstractWebForm.Append(WebLayoutHelper.EndTable());

			generatedAbstractWebForm.Append(WebLayoutHelper.EndLayout());
			generatedAbstractWebForm.Append("</detail></Form>");

			// Written after form 1 is closed, because each referenced HTML form is a sibling Form
			// element of the GxMultiForm, not part of the layout.
			AppendLayoutsUsedInUserRegion(generatedAbstractWebForm, originalAbstractFormNode);

			generatedAbstractWebForm.Append("</GxMultiForm>");

			return generatedAbstractWebForm.ToString();
		}

		// Copies the whole Form element whose id equals each html element's formId, looked up in
		// the same document as the user region; a null node adds nothing.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode e in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + e.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		// Fills the unused items table, first with the Selected variable when a single-grid layout
		// does not already place it, then with whatever each UI element child reports as unused.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> usedForms = GetHtmlForms(contentContainer);
			// The Selected variable is added when there is no user region, or when it appears
			// neither as a data element in the user region nor as a gxAttribute in any HTML form
			// the region references. Placing it in either spot keeps it out of this section.
			if (LayoutType == DynamicLayoutTypeEnum.SingleGrid
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null && !usedForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> properties = new Dictionary<String, object>();
				properties["labelPosition"] = "None"; //prevent generator from adding a label to selected var
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, properties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Only children implementing IDynamicLayoutDefinitionNode take part; each receives the
			// user region and the used HTML forms so it can check its own controls against them.
			var children = GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode);
			foreach (IDynamicLayoutDefinitionNode unusedChild in children)
			{
				unusedChild.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, usedForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html element under the node to the Form element with the same id, in
		// document order; a null node gives an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode node)
		{
			List<XmlNode> usedForms = new List<XmlNode>();
			if (node != null)
			{
				var node1 = node.SelectNodes(".//html");
				foreach (XmlNode nd in node1)
				{
					usedForms.Add(node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + nd.Attributes["formId"].Value + "\"]"));
				}
			}
			return usedForms;
		}

		// These expressions are evaluated relative to a user region node. Variables carry a
		// leading & both in the abstract form's data/@attribute and in HTML forms'
		// gxAttribute/@AttID; for a Selected name of Selected_A the first yields
		// .//data[@attribute="&Selected_A"].
		public string SelectedVariableXpathSearchExpression { get { return ".//data[@attribute=\"&"+ GetVariableNameFromId("Selected") + "\"]"; } }
		public string SelectedVariableHTMLXpathSearchExpression { get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]"; } }
		public string UserRegionXpathSearchExpression { get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; } }
		public string GridXpathSearchExpression { get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; } }

		// Parses the object's editable web form and returns its user region through node. Without
		// a region it writes an empty responsive table named after UserRegion, holding a grid with
		// an empty GridTable row for single-grid layouts, and node stays null. With a region it
		// copies the region's XML unchanged.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);
			node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);

			if (node == null)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				if (LayoutType == DynamicLayoutTypeEnum.SingleGrid)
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

			// A single-grid layout whose user region lacks the Grid control cannot be built, so it
			// fails with the grid name instead of emitting an incomplete form.
			if (LayoutType == DynamicLayoutTypeEnum.SingleGrid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
			{
				throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
			}

			sb.Append(node.OuterXml);
		}

		// Returns empty text; the form content comes from GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		// Yields one Boolean variable with id Selected for single-grid layouts and nothing for
		// other layout types.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType == DynamicLayoutTypeEnum.SingleGrid)
			{
				Variable selectedVariable = new Variable(varPart);
				selectedVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(selectedVariable, "Selected");
			}
		}

		// Picks the body emitted for each declared method id; null means the method gets no body.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "LoadGridState":
				case "UMultirowItemSelected":
				case "SaveGridSettings":
				case "DisplaySingleActions":
				case "HideMultipleActions":
				case "UserPagingFirst":
				case "SubGridSearch":
				case "UpdatePagingControls":
				case "UserPagingLast":
				case "DisplayMultipleActions":
				case "SaveGridState":
				case "UserPagingNext":
				case "RefreshGridPanelActions":
				case "UserPagingPrevious":
				case "HideSingleActions":
				case "DisplayPersistentActions":
				case "MultirowItemSelectedSubroutine":
					// These grid subroutines apply only when the layout has a grid, so other
					// layout types get no body and single-grid layouts get a stub comment.
					if (LayoutType == DynamicLayoutTypeEnum.SingleGrid)
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					else
						return null;
				// Start and Refresh always get a comment body naming the method type, while Load
				// gets one only in single-grid layouts.
				case "Start":
				case "Refresh":
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "Load":
					if (LayoutType == DynamicLayoutTypeEnum.SingleGrid)
					{
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					return null;
				default:
					return base.GetMethod(method);
			}
		}

		// Parses the events part source of the owning object and lets the base match the parsed
		// events to method definitions. It returns the source of the first definition whose
		// InternalId equals eventId, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			var methods = base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			var method = methods.Keys.FirstOrDefault(def => def.InternalId == eventId);
			return method == null ? null : methods[method].Source;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Lists the internal name of every UI element child, in child order.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> fields = new List<string>();
			foreach (var child in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				fields.Add(child.InternalName);
			}
			return fields;
		}

		// Returns the first child of the events collection that is an event node with the given
		// MethodName, or null.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{

			return this.GetChildByType<LayoutDefinitionEventsNode>().Children
				.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((n as LayoutDefinitionEventNode).MethodName == methodName)) as LayoutDefinitionEventNode;
		}

		// Returns an empty sequence when the layout has no events collection; otherwise it
		// returns, lazily, only the children that are event nodes.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			var eventsCollection = GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsCollection == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			return eventsCollection.Children
				.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		// Takes a fresh copy of the user region, applies the grid transformations for the given
		// content and returns only the region's XML. The HTML forms leave through the processor,
		// which assigns their new ids.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode layoutAbstractWebFormNodeGrid = this.GetDynamicLayoutWebFormRoot();

			this.ApplyGridTransformations(layoutAbstractWebFormNodeGrid, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return layoutAbstractWebFormNodeGrid.OuterXml;
		}

		// The steps must keep this order. Grid-specific changes, including the Selected variable
		// search, use layout names, so they run before AddNamespaceToControlNamesAndEvents renames
		// controls. Instance transformations and removals edit the HTML forms before
		// UpdateHtmlForms copies their XML to the processor, and invisible controls are appended
		// last to the grid's table.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			// Collected before any change so that every later step edits the same HTML Form nodes,
			// keyed by their original formId.
			Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> controlAsVariableMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, controlAsVariableMap, auxiliarVariablesMap);

			// The grid's new name comes from controlNameMap under the layout grid name, an entry
			// AddControlTransformationsForGrids adds only when the content implements a grid. The
			// unique value is passed only when ShouldSetUniqueInGridControl is true.
			this.ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			this.UpdateHtmlForms(node, htmlFormNodes, processor);
			this.AddInvisibleAttributes(node, content);
		}

		// Deletes, from the user region and every HTML form, the attribute tables and actions
		// whose UI element has no content node with a matching LayoutSlotName. Nodes are gathered
		// first and removed afterwards, so no node list is changed while it is being enumerated.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> controlsToDelete = new List<XmlNode>();
			IEnumerable<LayoutDefinitionAttributesNode> attributesNodes = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
			foreach (LayoutDefinitionAttributesNode atts in attributesNodes)
			{
				foreach (XmlNode hfAttNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					controlsToDelete.Add(hfAttNode);
				}

				foreach (XmlNode hfAttNode in htmlFormNodes.Values)
				{
					foreach (XmlNode hfAttNode2 in hfAttNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						controlsToDelete.Add(hfAttNode2);
					}
				}
			}

			IEnumerable<LayoutDefinitionActionNode> actionsNodes = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
			foreach (LayoutDefinitionActionNode atts in actionsNodes)
			{
				foreach (XmlNode hfAttNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					controlsToDelete.Add(hfAttNode);
				}

				foreach (XmlNode hfAttNode in htmlFormNodes.Values)
				{
					foreach (XmlNode hfAttNode2 in hfAttNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						controlsToDelete.Add(hfAttNode2);
					}
				}
			}

			foreach (XmlNode node2 in controlsToDelete)
			{
				node2.ParentNode.RemoveChild(node2);
			}
		}

		// Adds a section of invisible attributes and variables as a new row of the first grid
		// table. Nothing changes when both lists are empty or when no grid table exists.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// The names of variable slots that the layout form actually places are passed to the
			// content when it computes the invisible lists.
			IEnumerable<string> variableSlots = this.GetVariableSlotsInWebForm();

			IEnumerable<string> attributes = content.GetInvisibleAttributes(variableSlots);
			IEnumerable<string> variables = content.GetInvisibleVariables(variableSlots);
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(variables))
			{
				return;
			}

			XmlNode icons = node.SelectSingleNode(".//grid/table");
			if (icons == null)
			{
				return;
			}

			//builbin invisible control xml
			StringBuilder invisibleControlsSB = new StringBuilder();
			invisibleControlsSB.Append(WebLayoutHelper.BeginTableRow());
			invisibleControlsSB.Append(WebLayoutHelper.BeginTableCell());
			invisibleControlsSB.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (string att in attributes)
			{
				invisibleControlsSB.Append(WebLayoutHelper.BeginSectionItem());
				invisibleControlsSB.Append(WebLayoutHelper.Attribute(att));
				invisibleControlsSB.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (string var in variables)
			{
				invisibleControlsSB.Append(WebLayoutHelper.BeginSectionItem());
				invisibleControlsSB.Append(WebLayoutHelper.Variable(var));
				invisibleControlsSB.Append(WebLayoutHelper.EndSectionItem());
			}
			invisibleControlsSB.Append(WebLayoutHelper.EndSection());
			invisibleControlsSB.Append(WebLayoutHelper.EndTableCell());
			invisibleControlsSB.Append(WebLayoutHelper.EndTableRow());

			// The row is built as text, parsed into its own document, and then imported so it can
			// be appended to the grid's document.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(invisibleControlsSB.ToString());

			icons.AppendChild(icons.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

		// Yields the internal name of each variable UI element found in a fresh copy of the user
		// region, either in the abstract markup or in one of its HTML forms. It reads the saved
		// form, not the node being transformed.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = this.GetDynamicLayoutWebFormRoot();
			var nodes = this.GetHTMLFormNodes(webFormRoot);

			foreach (LayoutDefinitionVariableNode varNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(varNode.VariableXpathSearchExpression) != null
					|| (nodes.Values.Any(hf => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null)))
					yield return varNode.InternalName;
			}
		}

		// Every content node transforms the abstract form first, and then each HTML form in turn.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode childNode in contentNodes)
			{
				childNode.ApplyTransformation(node, uiElementsNode);
			}

			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode childNode in contentNodes)
				{
					childNode.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
				}
			}
		}

		// Fails when the node has no grid with the layout grid name. Otherwise it renames the
		// grid, sets its collection, rewrites its custom properties and XML attributes, and
		// finally updates or removes the Selected variable.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
		{
			XmlNode gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
			}

			gridNode.Attributes["controlName"].Value = gridControlName;

			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument gridCustomProperties = new XmlDocument();

			// Existing custom properties are kept with variable names mapped. The column counts
			// per screen size are written only in this branch, so a grid without custom properties
			// gets none of them.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProp = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string,string> entry in variableNameMap)
				{
					customProp = customProp.Replace(entry.Key, entry.Value);
					// Custom properties are stored as escaped XML text, so each variable name is
					// replaced both raw and with & escaped as &amp;. For example &Selected_G1
					// becomes &Sel_Grid1 and &amp;Selected_G1 becomes &amp;Sel_Grid1.
					customProp = customProp.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
				}

				XmlDocument customPropDoc = new XmlDocument();
				customPropDoc.LoadXml(customProp);
				
				this.SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				this.SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
				this.SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
				this.SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

				gridCustomProperties.InnerXml = customPropDoc.OuterXml;
			}
			else
			{
				gridCustomProperties.InnerXml = "<Properties></Properties>";
			}

			// ControlOrder is written only for non-empty orders, while ControlWhere is written
			// every time.
			if (!String.IsNullOrEmpty(orders))
				SetProperty(gridCustomProperties, "ControlOrder", orders);
			SetProperty(gridCustomProperties, "ControlWhere", conditions);
			// With InfiniteScrolling paging, the ScrollBar flag is 1 only when scrollBar is Form
			// and 0 otherwise. Any other paging mode sets InfiniteScrolling to 0 and leaves
			// ScrollBar as it was.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(gridCustomProperties, "InfiniteScrolling", "1");
				if (scrollBar == "Form")
					SetProperty(gridCustomProperties, "ScrollBar", "1");
				else SetProperty(gridCustomProperties, "ScrollBar", "0");
			}
			else
				SetProperty(gridCustomProperties, "InfiniteScrolling", "0");

			if (unique?.Data != null)
			{
				SetProperty(gridCustomProperties, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UNIQUE_GRID_PROPERTY, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UniqueCustomPropertyValue(unique));
			}

			this.SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", gridCustomProperties.OuterXml);

			// maxRows becomes the grid's rows attribute as text, so 10 gives rows="10".
			this.SetXmlProperty(gridNode, "rows", maxRows.ToString());

			// The data selector reference and its parameters, joined by commas (A and B give A,B),
			// are written only when a selector is given.
			if (dataSelector != null)
			{
				this.SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				this.SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}

			this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Sets the Value of the Property whose Name text equals propName, or appends a new
		// Property with Name and Value under the Properties element.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode existingCustomPropNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (existingCustomPropNode != null)
			{
				XmlNode prop = existingCustomPropNode.ParentNode;
				prop.SelectSingleNode("./Value").InnerText = value;
			}
			else
			{
				XmlNode customPropNode = customPropDoc.CreateElement("Property");
				XmlNode customPropNameNode = customPropDoc.CreateElement("Name");
				XmlNode valueNode = customPropDoc.CreateElement("Value");
				customPropNameNode.InnerText = propName;
				valueNode.InnerText = value;
				customPropNode.AppendChild(customPropNameNode);
				customPropNode.AppendChild(valueNode);
				customPropDoc.SelectSingleNode("//Properties").AppendChild(customPropNode);
			}
		}

		// With row selection on, every Selected occurrence in the user region and its HTML forms
		// is renamed to the generated variable, and having no occurrence at all is an error. With
		// row selection off, every occurrence is deleted.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key carries the & prefix that AddControlTransformationsForGrids used. The
				// value keeps its & as well, matching how variables are written in data/@attribute
				// and gxAttribute/@AttID.
				string selectedVariableName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
				bool found = false;
				foreach (XmlNode selectedVariableNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					selectedVariableNode.Attributes["attribute"].Value = selectedVariableName;
					found = true;
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableNode in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableNode.Attributes["AttID"].Value = selectedVariableName;
						found = true;
					}
				}

				if (!found)
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode selectedVariable in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					selectedVariable.ParentNode.RemoveChild(selectedVariable);
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableHTMLNode in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableHTMLNode.ParentNode.RemoveChild(selectedVariableHTMLNode);
					}
				}
			}
		}

		// The WebFormNode doubles as the processor that receives the HTML form sections.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode layoutAbstractWebFormNodeDetail = this.GetDynamicLayoutWebFormRoot();
			this.ApplyDetailTransformations(layoutContentNode, webFormNode, layoutAbstractWebFormNodeDetail, methodNameMap);

			return layoutAbstractWebFormNodeDetail.OuterXml;
		}

		// Follows the grid path without the grid-specific step, the removal of unused elements and
		// the invisible controls. Auxiliary variables and content nodes still run before renaming,
		// and UpdateHtmlForms still runs last.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> controlAsVariableMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, controlAsVariableMap, auxiliarVariablesMap);
			Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);
			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			this.UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Renames each auxiliary variable in the user region's data/@attribute and in every HTML
		// form's gxAttribute/@AttID. Keys and values both carry the & prefix, so &Aux becomes the
		// content's generated &name.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> keyAndPropertyName in auxiliarVariablesMap)
			{
				foreach (XmlNode gridNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", keyAndPropertyName.Key)))
				{
					gridNode.Attributes["attribute"].Value = keyAndPropertyName.Value;
				}
			}

			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> keyAndPropertyName in auxiliarVariablesMap)
				{
					foreach (XmlNode gridNode in htmlForm.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", keyAndPropertyName.Key)))
					{
						gridNode.Attributes["AttID"].Value = keyAndPropertyName.Value;
					}
				}
			}
		}

		// Replaces layout names with generated ones: controlName and onClickEvent in the abstract
		// form, and eventGX, Event, ControlName and id in the HTML forms.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> idAndFullyQualifiedName in controlNameMap)
			{
				// The expression starts with //, so it matches anywhere in the document holding
				// node, not only below it.
				foreach (XmlNode gridNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", idAndFullyQualifiedName.Key)))
				{
					WebLayoutHelper.SetProperty(gridNode, "controlName", idAndFullyQualifiedName.Value);
				}
			}

			foreach (KeyValuePair<string, string> idAndGeneratedMethod in layoutEventsMap)
			{
				foreach (XmlNode gridNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", idAndGeneratedMethod.Key)))
				{
					WebLayoutHelper.SetProperty(gridNode, "onClickEvent", idAndGeneratedMethod.Value);
				}
			}

			foreach (XmlNode xmlNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> idAndGeneratedMethod in layoutEventsMap)
				{
					foreach (XmlNode gridLayoutNodeEvent in xmlNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", idAndGeneratedMethod.Key)))
					{
						WebLayoutHelper.SetProperty(gridLayoutNodeEvent, "eventGX", idAndGeneratedMethod.Value);
					}
					foreach (XmlNode gridLayoutNodeEvent in xmlNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", idAndGeneratedMethod.Key)))
					{
						WebLayoutHelper.SetProperty(gridLayoutNodeEvent, "Event", idAndGeneratedMethod.Value);
					}
				}

				foreach (KeyValuePair<string, string> idAndFullyQualifiedName in controlNameMap)
				{
					foreach (XmlNode gridLayoutNodeEvent in xmlNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", idAndFullyQualifiedName.Key)))
					{
						WebLayoutHelper.SetProperty(gridLayoutNodeEvent, "ControlName", idAndFullyQualifiedName.Value);
					}
				}

				foreach (KeyValuePair<string, string> idAndFullyQualifiedName in controlNameMap)
				{
					foreach (XmlNode gridNode in xmlNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", idAndFullyQualifiedName.Key)))
					{
						WebLayoutHelper.SetProperty(gridNode, "id", idAndFullyQualifiedName.Value);
					}
				}
			}
		}

		// For each HTML form, the current inner XML goes to the processor, and the html anchor
		// carrying the old formId is repointed to the returned id. The processor receives text, so
		// edits made to the form after this call do not reach it.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> mapElement in htmlFormNodes)
			{
				XmlNode anchorNode = node.SelectSingleNode(".//html[@formId=\"" + mapElement.Key + "\"]");

				int newFormId = processor.AddHTMLFormSection(mapElement.Value.InnerXml);
				anchorNode.Attributes["formId"].Value = newFormId.ToString();
			}
		}

		// Maps each html element's formId to the Form element with that id in the same document.
		// Dictionary.Add throws if two html elements share a formId.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlForms = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				htmlForms.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}

			return htmlForms;
		}

		// Maps layout event source onto a content instance in four regex passes, then drops
		// conditional slots the content does not need.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlsToAttributesMap = new Dictionary<string, string>();
			Dictionary<string, string> controlsToVariablesMap = new Dictionary<string, string>();
			Dictionary<string, string> controlsAsVariablesMap = new Dictionary<string, string>();
			// The maps are passed by position, so controlsToAttributesMap receives control names,
			// controlsToVariablesMap variable names and controlsAsVariablesMap the
			// control-as-variable entries. Auxiliary variables also land in the variable map.
			this.GetControlsAndVariablesTransformationMap(content, controlsToAttributesMap, controlsToVariablesMap, controlsAsVariablesMap);
			Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

			// Each pass hands its matches to a ControlMatchEvaluator built over one map. The
			// passes look for, in order, words between non-word characters, then variable
			// references followed by a web control property name (ignoring case), then any &name
			// reference.
			string mappedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlsToAttributesMap).Evaluator);

			mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(controlsAsVariablesMap).Evaluator, RegexOptions.IgnoreCase);

			mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(controlsToVariablesMap).Evaluator);

			// The last pass catches subroutine calls such as Do 'U_Search(Grid1)'. The captured
			// group includes the quotes, in line with the quoted method names that the MethodDef
			// attributes declare.
			mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

			mappedSource = RemoveUnneededSlots(mappedSource, content);

			return mappedSource;
		}

		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return this.RemoveUnneddedSlotsForGrids(eventSource, content);
			}

			return eventSource;
		}

		// The GridHasRowSelection slot is removed when the content has no row selection, and
		// GridHasGridAssociatedActions when it has no actions; both removals can apply.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string slotsRemovedSource = eventSource;

			if (!content.HasRowSelection())
			{
				slotsRemovedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", slotsRemovedSource);
			}

			if (!content.HasActions())
			{
				slotsRemovedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", slotsRemovedSource);
			}

			return slotsRemovedSource;
		}

		// Convenience overload that discards the auxiliary map, though the full overload still
		// copies its entries into variableNameMap.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var autoVarMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, autoVarMap);
		}

		// Fills the maps in priority order: the user region, the grid and Selected variable,
		// content node entries, auxiliary variables, and last the names found in the form. The
		// form-based steps add only names that are not yet mapped, so earlier explicit entries
		// win.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

			// Add is used here, so a key already placed by a content node throws instead of being
			// overwritten.
			foreach (KeyValuePair<string, string> variable in auxiliarVariablesMap)
			{
				variableNameMap.Add(variable.Key, variable.Value);
			}

			XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
			this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// Only grid content maps the Grid control and the Selected variable; for a generated name
		// IsSel the Selected key maps to &IsSel.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			IEnumerable<IDynamicLayoutContentNode> nodes = content.GetContentNodes();

			foreach (IDynamicLayoutContentNode childNode in nodes)
			{
				childNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Keys and values get the & prefix so they match variable references in the form and in
		// event source.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable variable in this.GetAuxiliarVariables())
			{
				variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
			}
		}

		// Any element in the parsed form with a non-empty controlName and no mapping yet gets the
		// content's generated control name.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			XmlNodeList controlNameAttributeNodes = dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]");
			foreach (XmlNode nodeWithControlNameAttribute in controlNameAttributeNodes)
			{
				if (!controlNameMap.ContainsKey(nodeWithControlNameAttribute.Attributes["controlName"].Value))
				{
					controlNameMap[nodeWithControlNameAttribute.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(nodeWithControlNameAttribute.Attributes["controlName"].Value);
				}
			}			
		}

		// The body repeats once per html element and reads ControlName and id across the whole
		// parsed form. Names are added only when missing, so repeating the body gives the same
		// map; with no html element, nothing is added.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			XmlNodeList htmlForm = dynLayoutForm.SelectNodes(".//html");
			foreach (XmlNode nodeWithhtml in htmlForm)
			{
				XmlNodeList controlNames = dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]");

				foreach (XmlNode nodeWithControlNameAttributes in controlNames)
				{
					if (!controlNameMap.ContainsKey(nodeWithControlNameAttributes.Attributes["ControlName"].Value))
					{
						controlNameMap[nodeWithControlNameAttributes.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(nodeWithControlNameAttributes.Attributes["ControlName"].Value);
					}
				}

				XmlNodeList idAttributes = dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]");

				foreach (XmlNode nodeWithIdAttribute in idAttributes)
				{
					if (!controlNameMap.ContainsKey(nodeWithIdAttribute.Attributes["id"].Value))
					{
						// The fallback prefixes the parent's internal name, so id var1 under a
						// parent named Detail gives Detail_var1.
						controlNameMap[nodeWithIdAttribute.Attributes["id"].Value] = this.Parent.InternalName + "_" + nodeWithIdAttribute.Attributes["id"].Value; //this occurs when there is no ControlName associated with the id, for e.g: The variable var1, used as a label in layout.
					}
				}
			}
		}

		// Splits the class attribute of the first grid table on spaces, trimming and dropping
		// empty entries, so "a  b " gives a and b. A missing table or class gives an empty
		// sequence.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode gridTableRoot = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridTableRoot != null && gridTableRoot.Attributes != null && gridTableRoot.Attributes["class"] != null)
			{
				string classValue = gridTableRoot.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classValue))
				{
					return classValue.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}
			return Enumerable.Empty<string>();
		}

		// Looks the grid table's controlName up in the control name map. This requires the table
		// to exist with a controlName that the map holds, otherwise the dictionary lookup throws.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			XmlNode gridTableRoot = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			string tableRootName = null;
			if (gridTableRoot != null)
			{
				XmlAttribute controlNameAttribute = gridTableRoot.Attributes["controlName"];
				tableRootName = controlNameAttribute != null ? controlNameAttribute.Value : null;
			}
			Dictionary<string, string> controlsToAttributesMap = new Dictionary<string, string>();
			Dictionary<string, string> controlsToVariablesMap = new Dictionary<string, string>();
			Dictionary<string, string> controlsAsVariablesMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, controlsToAttributesMap, controlsToVariablesMap, controlsAsVariablesMap);
			return controlsToAttributesMap[tableRootName];
		}

		// Returns the object's non-standard variables whose names are not among
		// LastGeneratedVariables.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = this.LastGeneratedVariables();

			var variablePart = this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>();

			return variablePart.Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		// Parses the object's web form on every call, so each caller edits its own copy and the
		// part stays untouched. Returns null when there is no user region.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc = new XmlDocument();
            WebFormPart part = this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>();
            string sourceForm = part.EditableContent;
			doc.LoadXml(sourceForm);
			return doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
		}

		// Updates the Value of the Property whose Name equals propName, or appends a new Property
		// under the root Properties element; doc must be an XmlDocument with that root.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlDocument document = (XmlDocument)doc;
			XmlNode existingValue = document.SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (existingValue != null)
			{
				existingValue.InnerText = (string)propValue;
				return;
			}

			XmlNode newProperty = document.CreateNode(XmlNodeType.Element, "Property", null);
			document.SelectSingleNode("/Properties").AppendChild(newProperty);
			XmlNode name = document.CreateNode(XmlNodeType.Element, "Name", null);
			name.InnerText = (string)propName;
			newProperty.AppendChild(name);
			XmlNode value = document.CreateNode(XmlNodeType.Element, "Value", null);
			value.InnerText = (string)propValue;
			newProperty.AppendChild(value);
		}

		// Creates the attribute when it is missing, then sets it.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] != null)
			{
				node.Attributes[name].Value = value;
			}
			else
			{
				XmlAttribute att = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(att);
				node.Attributes[name].Value = value;
			}
		}

		#region BaseDesignerNode Members

		public override int GetHelpPageId()
		{
			return 20787;
		}

		#endregion
	}
}
