/*
 * Defines the designer node for a dynamic web-panel layout. It validates the layout, builds an
 * abstract web-form skeleton around the user's UserRegion, declares its Selected variable and stub
 * methods, and later turns the layout's stored form and event source into concrete output for a
 * given ILayoutContent. Generation paths first re-read the KB object's web form through
 * GetDynamicLayoutWebFormRoot. They then build name maps with
 * GetControlsAndVariablesTransformationMap and apply grid, variable, instance, renaming and
 * HTML-form steps, in a fixed order, to that parsed copy. Much behaviour depends on LayoutType:
 * only LanviRa layouts require a grid and a Selected variable and get stub methods. Referenced
 * HTML forms are found through html elements whose formId points to a Form element in the same XML
 * document, and most steps edit those forms alongside the abstract form.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Encoding;
using Artech.Common.Helpers.Structures;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections.Dictionary;
using System.Text.RegularExpressions;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Collections.Generic;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// Names containing {InternalName} are templates resolved per node instance. Every StubEvent
	// internal id listed here is one that GetMethod answers with a stub comment for LanviRa
	// layouts and with null otherwise.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("UserRegion", ControlType_Enum.Normal, ControlVisibilityType_Enum.Editable, "UserRegion", true)]
	[ControlDef("Grid", ControlType_Enum.Normal, ControlVisibilityType_Enum.Editable, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Editable, "GridTable", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Editable, "UnusedItemsSection", true)]
	[ControlDef("MainTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Internal, "MainTable_{InternalName}", false)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Internal, "Selected_{InternalName}", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "Load", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "Start", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Custom, "Refresh", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'SaveGridState({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'U_Search({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.StubEvent, MethodVisibilityType_Enum.Internal, "'DisplayPersistentActions({InternalName})'", true)]

	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IWebFormGenerator, ISelectWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		#region Properties

		public override string InternalCaption
		{
			// Falls back to the base caption when Title is null or empty, so an untitled layout
			// still shows a caption.
			get
			{
				if (string.IsNullOrEmpty(Title))
					return base.InternalCaption;

				return Title;
			}
		}

		// The value lives in the node's property bag. When it is unset, GetDefaultValue chooses it
		// from the form's responsiveness, and IsVisibleProperty hides it from the property grid.
		[Category("Web Form Generation"), BaseDesignerNodeVisibleResolver(""), NodePropertyDefinition, DefaultValue(WebFormGenerators_Enum.K2BDynamicLayout)]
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

		#endregion

		#region GetDefaultValue

		// Resolution order matters: the base class gets the first chance, then WebFormGenerator is
		// handled here. Any other name reaching this point throws instead of returning false, so
		// each property needing a default must be resolved either in the base or in this method.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				// Example: a responsive form model yields K2BDynamicLayout and a non-responsive
				// one yields GXDynamicLayout.
				bool webFormIsResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
				value = webFormIsResponsive ? WebFormGenerators_Enum.K2BDynamicLayout : WebFormGenerators_Enum.GXDynamicLayout;
				return true;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Hides only WebFormGenerator and reports every other property as visible, regardless of
		// the property bag.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
				return false;
			else
				return true;
		}

		#endregion

		#region Validation

		// The && short-circuits, so the folder check runs only once the components check has
		// passed.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateComponentsPresence(output) &&
				ValidateObjectLocation(output);
		}

		// Walks up the parent chain from the layout's KB object looking for the DesignerLayouts
		// folder. A layout outside it only gets a warning, so this check never fails validation.
		// If the folder does not exist in the model, nothing is checked.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject processedObj = (KBObject)FormDesignerPart.KBObject;
			Folder desiredFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

			if (desiredFolder != null)
			{
				// Example: for an object in a subfolder of DesignerLayouts, the walk goes object,
				// subfolder, DesignerLayouts and stops with a non-null match. If the chain runs
				// past the root, processedObj becomes null.
				while (processedObj != null && processedObj.Key != desiredFolder.Key)
				{
					processedObj = (KBObject)processedObj.Parent;
				}

				if (processedObj == null) //if it got to the top and it didnt find the layouts folder, warning.
				{
					output.Add(
						   new OutputError(
							   String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Warning, new IPosition[]{new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)}));
				}
			}
			return true;
		}

		// Fails when the UI elements child is absent or has no children. Later generation steps
		// call GetChildByType<LayoutDefinitionUIElementsNode>() and use the result directly, so
		// they rely on this node being present.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode layoutDefinitionElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (layoutDefinitionElementsNode == null || layoutDefinitionElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// Output shape: a GxMultiForm whose single layout Form holds MainTable with two rows, the
		// first for the user region and the second for the unused-items section. Any HTML forms
		// referenced from the user region are appended after the layout Form, so their ids still
		// resolve inside the multi-form.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			XmlNode unusedItemsSection;

			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// The out node is the existing UserRegion element, or null when the form has none.
			// Both later steps take it and treat null as "no referenced HTML forms".
			this.AppendDynamicLayoutContent(sb, webFormPart, out unusedItemsSection);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			this.AppendUnusedControlsContent(sb, webFormPart, unusedItemsSection);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());

			sb.Append("</detail></Form>");

			// This must come after the closing Form tag, because the referenced Form elements are
			// siblings of the layout Form, not children of it.
			this.AppendLayoutsUsedInUserRegion(sb, unusedItemsSection);

			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		// Copies, verbatim, the Form element each html reference under the user region points to,
		// matched by the reference's formId.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node == null)
				return;

			foreach(XmlNode n in node.SelectNodes(".//html"))
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + n.Attributes["formId"].Value + "]").OuterXml);			
		}

		// Builds the UnusedItemsSection table as a single row. Each layout definition element adds
		// its own cells through AppendUnusedControlsAbtractLayoutContent, given the user region
		// and its HTML forms so it can tell which controls are already placed.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

			if (LayoutType == DynamicLayoutTypeEnum.LanviRa)
			{
				// For LanviRa layouts the Selected variable must appear somewhere. It is added
				// here only when neither the user region nor any referenced HTML form already
				// contains it, so it is never placed twice.
				if (contentContainer == null ||
					(contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
					 !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)))
				{
					sb.Append(WebLayoutHelper.BeginTableCell());

					Dictionary<string, object> selectedVariableProperties = new Dictionary<string, object>();
					// labelPosition None keeps the hidden Selected variable from getting a
					// caption.
					selectedVariableProperties["labelPosition"] = "None";

					sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, selectedVariableProperties));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}

			foreach (IDynamicLayoutDefinitionNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(n => n is IDynamicLayoutDefinitionNode))
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html reference below contentContainer to its Form element, in document
		// order. A null container gives an empty list, and a formId with no matching Form adds a
		// null entry.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();

			if (contentContainer != null)
			{
				foreach (XmlNode htmlFormReferenceNode in contentContainer.SelectNodes(".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlFormReferenceNode.Attributes["formId"].Value + "\"]"));
				}
			}
			return htmlForms;
		}

		// Matches abstract-form data elements bound to the Selected variable. If
		// GetVariableNameFromId("Selected") returned Sel_A, the expression would be
		// .//data[@attribute="&Sel_A"].
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// Counterpart of SelectedVariableXpathSearchExpression for HTML forms, where a variable is
		// a gxAttribute element keyed by AttID.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// Finds the user region table by its resolved control name. GetDynamicLayoutWebFormRoot
		// and AppendDynamicLayoutContent use it to locate the root of everything the layout
		// defines.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
			}
		}

		// Relative path, so it searches below whichever node it is applied to, typically the user
		// region.
		public string GridXpathSearchExpression
		{
			get
			{
				return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";

			}
		}

		private void AppendDynamicLayoutContent(StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, out XmlNode node)
		{
			// Parses a fresh copy of the web form part's editable content. The returned node
			// belongs to this private document and is not the stored form.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);

			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
			// An existing UserRegion is copied verbatim. For LanviRa layouts it must contain the
			// layout's grid, otherwise generation stops with an exception.
			if (node != null)
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.LanviRa && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}

				sb.Append(node.OuterXml);
				return;
			}

			// With no UserRegion in the form, an empty region is emitted, plus an empty grid for
			// LanviRa layouts.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (this.LayoutType == DynamicLayoutTypeEnum.LanviRa)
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

		#endregion

		#region IWebFormGenerator

		// This node produces only the abstract form; the concrete web form is always an empty
		// string.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return string.Empty;
		}

		#endregion

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.LanviRa)
			{
				// The Variable is created against the given variables part, and its name comes
				// from the "Selected" id via FormVariable.
				Variable var = new Variable(varPart);
				var.Type = eDBType.BOOLEAN;
				// Only LanviRa layouts declare the boolean Selected variable used for row
				// selection.
				yield return new FormVariable(var, "Selected");
			}
		}

		#endregion

		#region IMethodsGenerator Members

		// Maps each method definition to the source placed in the layout's events. A null result
		// for a stub or for Load on non-LanviRa layouts means no event is generated, and unknown
		// ids fall through to the base class.
		public override string GetMethod(MethodDefAttribute method)
		{

			switch (method.InternalId)
			{
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "UMultirowItemSelected":
				case "MultirowItemSelectedSubroutine":
				case "RefreshGridPanelActions":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "UpdatePagingControls":
				case "SubGridSearch":
				case "HideMultipleActions":
				case "HideSingleActions":
				case "DisplaySingleActions":
				case "DisplayPersistentActions":
				case "DisplayMultipleActions":
					{
						// Stubs are generated only for LanviRa layouts. A null return means the
						// method is not emitted at all.
						if (LayoutType == DynamicLayoutTypeEnum.LanviRa)
						{
							return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
						}
						return null;
					}
				// Start and Refresh get a placeholder for every layout type, unlike Load. {0} is
				// filled with the method's MethodType, for example Event.
				case "Start":
				case "Refresh":
					{
						return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
				case "Load":
					{
						if (LayoutType == DynamicLayoutTypeEnum.LanviRa)
						{
							return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
						}
						return null;
					}
				default:
					{
						return base.GetMethod(method);
					}
			}			
		}		

		// Parses the current EventsPart source of the layout object, finds the generated event
		// whose definition has the given InternalId, and returns its source text. It returns null
		// when no generated event has that id.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			var methods = GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(((EventsPart)FormDesignerPart.KBObject.Parts.Get<EventsPart>()).Source));
			var method = methods.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (method != null)
			{
				return methods[method].Source;
			}
			return null;
		}

		// No parameters are generated for any method, and user-typed parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false; 
		}


		#endregion

		// Returns the InternalName of each direct child of the UI elements node, in child order.
		// These names are the slots a content instance can customise.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> retValue = new List<string>();
			foreach (BaseDesignerNode childNode in ((BaseDesignerNode)this.GetChildByType<LayoutDefinitionUIElementsNode>()).Children)
			{
				retValue.Add(childNode.InternalName);
			}
			return retValue;
		}

		// Returns the first event node whose MethodName matches exactly, or null when none
		// matches.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// Yields nothing when the layout has no events node. Otherwise it yields only the
		// LayoutDefinitionEventNode children, skipping other node kinds.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode layoutDefintionEvents = GetChildByType<LayoutDefinitionEventsNode>();
			if (layoutDefintionEvents == null)
				return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();

			return layoutDefintionEvents.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}
				
		#region Helpers

		// Works on a freshly parsed copy of the user region, so the stored layout form is never
		// modified. It returns the transformed region as XML text.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode root = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(root, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            
			return root.OuterXml;
		}

		// Step order matters. Grid-specific changes look up the grid by its layout name before the
		// bulk rename in AddNamespaceToControlNamesAndEvents. Elements missing from the instance
		// are removed before renaming, while their layout names still match. UpdateHtmlForms
		// rewrites formId values only after every step that uses htmlFormNodes has finished.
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
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
			Dictionary<string, string> controlsNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variablesAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlsNameMap, variableNameMap, variablesAsControlNameMap, auxiliarVariablesMap);

			// The Grid key exists only when content.ImplementsGrid() is true (see
			// AddControlTransformationsForGrids). Otherwise this dictionary lookup throws
			// KeyNotFoundException, so this path needs grid content.
			this.ApplyGridSpecificTransformations(node,
				controlsNameMap[GetControlNameFromId("Grid")],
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
				content.GetDataSelectorParameters());

			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

			this.AddNamespaceToControlNamesAndEvents(node, controlsNameMap, layoutEventsMap, htmlFormNodes);
			this.UpdateHtmlForms(node, htmlFormNodes, processor);
			this.AddInvisibleAttributes(node, content);
		}

		// Removes attribute-group and action slots that no content node fills, meaning no content
		// node has a LayoutSlotName equal to the slot's InternalName. Both the abstract form and
		// every HTML form are cleaned.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> toDelete = new List<XmlNode>();
			foreach (var atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attribNodeToRemove in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					toDelete.Add(attribNodeToRemove);
				}

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlAttribNodeToRemove in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						toDelete.Add(htmlAttribNodeToRemove);
					}
				}
			}

			foreach (var actionNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode ActionNodeToRemove in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
				{
					toDelete.Add(ActionNodeToRemove);
				}

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode htmlActionNodeToRemove in htmlForm.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
					{
						toDelete.Add(htmlActionNodeToRemove);
					}
				}
			}

			// Matches are gathered first and deleted afterwards, so no node is removed while a
			// query result is still being walked.
			foreach (XmlNode nodeToDelete in toDelete)
			{
				nodeToDelete.ParentNode.RemoveChild(nodeToDelete);
			}

        }

		// Appends a hidden section, as a new row, to the first grid table in the region. It lists
		// attributes and variables the content marks invisible, based on the variable slots
		// present in the layout's stored form. Nothing is added when both lists are empty or the
		// form has no grid table.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
            IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
            IEnumerable<string> variablesInvisibleAttributes = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> variablesAsGridColumns = content.GetInvisibleVariables(variableSlots);

            if (Jalnora.Common.Collections.Enumerable.IsEmpty(variablesInvisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(variablesAsGridColumns))
                return;

            XmlNode userRegion = node.SelectSingleNode(".//grid/table");
            if (userRegion == null)
                return;

            // The fragment is built as text, parsed into its own document, then imported, because
            // an XmlNode can only be appended to the document that owns it.
            StringBuilder sb = new StringBuilder();
            XmlDocument product = new XmlDocument();

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (string attribute in variablesInvisibleAttributes)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(attribute));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            foreach (string variable in variablesAsGridColumns)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(variable));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            product.LoadXml(sb.ToString());
            userRegion.AppendChild(userRegion.OwnerDocument.ImportNode(product.DocumentElement, true));
        }

		// Re-reads the stored layout form rather than the copy being transformed. It yields the
		// InternalName of each variable definition found either in the user region or in any
		// referenced HTML form. The result is lazy and is evaluated when the caller enumerates it.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			foreach (LayoutDefinitionVariableNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (node.SelectSingleNode(atts.VariableXpathSearchExpression) != null ||
					htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(atts.VariableHTMLXpathSearchExpression) != null))
				{
					yield return atts.InternalName;
				}
			}
		}

		// Every content node transforms the abstract form first, then each HTML form in turn. Each
		// call receives the UI elements definition node to resolve its slot.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode elementsDefinitionNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode childNode in contentNodes)
			{
				childNode.ApplyTransformation(node, elementsDefinitionNode);
			}

			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode childNode in contentNodes)
				{
					childNode.ApplyTransformationToHtmlForm(htmlFormNode, elementsDefinitionNode);
				}
			}
		}

		// Configures the layout's grid element for one instance: control name, SDT collection,
		// custom properties (column counts, order, where, paging), rows, data selector and the
		// Selected variable binding. It throws when the region has no element matching
		// GridXpathSearchExpression.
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
			string[] dataSelectorParameters)
		{
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

			if (gridNode == null)
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, ((Entity)FormDesignerPart.KBObject).Name, GetControlNameFromId("Grid")));

			// The grid is renamed here directly. Later renaming by layout name therefore no longer
			// matches it, so this mapping is applied only once.
			gridNode.Attributes["controlName"].Value = gridControlName;

			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customEvents = new XmlDocument();

			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProps = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Each mapped variable is replaced twice: once raw and once with "&" escaped as
				// "&amp;". The custom properties hold XML text, so a name can appear in either
				// form.
				foreach (var variableName in variableNameMap)
				{
					customProps = customProps.Replace(variableName.Key, variableName.Value);
					// Example: the key &Sel_A mapped to &IsSel also turns &amp;Sel_A into
					// &amp;IsSel.
					customProps = customProps.Replace(variableName.Key.Replace("&", "&amp;"), variableName.Value.Replace("&", "&amp;"));
				}

				XmlDocument customPropDoc = new XmlDocument();
				// The rewritten text must still be well-formed XML, or LoadXml throws.
				customPropDoc.LoadXml(customProps);

				SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

				// The custom properties are re-parsed into customEvents, whose root element is
				// expected to be Properties, because SetProperty appends new entries under
				// /Properties.
				customEvents.InnerXml = customPropDoc.OuterXml;
			}
			else
			{
				customEvents.InnerXml = "<Properties></Properties>";
			}

			// An empty order leaves any existing ControlOrder untouched, while ControlWhere is
			// always written, even when conditions is empty.
			if (!string.IsNullOrEmpty(orders))
				SetProperty(customEvents, "ControlOrder", orders);

			SetProperty(customEvents, "ControlWhere", conditions);

			// Example: pagingMode InfiniteScrolling with scrollBar Form gives InfiniteScrolling=1
			// and ScrollBar=1, and any other scrollBar gives ScrollBar=0. Any other paging mode
			// gives InfiniteScrolling=0 and leaves ScrollBar as it was.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(customEvents, "InfiniteScrolling", "1");
				if (scrollBar == "Form")
				{
					SetProperty(customEvents, "ScrollBar", "1");
				}
				else
				{
					SetProperty(customEvents, "ScrollBar", "0");
				}
			}
			else
			{
				SetProperty(customEvents, "InfiniteScrolling", "0");
			}

			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customEvents.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());
			if (dataSelector != null)
			{
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				// The parameters are joined with commas. For example, {"&A", "&B"} becomes
				// "&A,&B".
				SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Sets the Value of the Property whose Name text equals propName. If none exists, it
		// appends a new Property with Name and Value under the first Properties element.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode propNode = customPropDoc.SelectSingleNode(string.Concat("//Property/Name[text()='", propName, "']"));
			if (propNode != null)
			{
				propNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
			else
			{
				XmlNode newProp = customPropDoc.CreateElement("Property");
				XmlNode newName = customPropDoc.CreateElement("Name");
				newName.InnerText = propName;
				newProp.AppendChild(newName);

				XmlNode newValue = customPropDoc.CreateElement("Value");
				newValue.InnerText = value;
				newProp.AppendChild(newValue);

				customPropDoc.SelectSingleNode("//Properties").AppendChild(newProp);
			}
		}

		// With row selection, each Selected binding in the region and in the HTML forms is renamed
		// to the instance's variable, and finding none at all throws. Without row selection, every
		// such binding is removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// This key is present only after AddControlTransformationsForGrids has run for
				// grid content; it stores names with the leading "&".
				string currentSelectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool foundVariable = false;

				foreach (XmlNode selectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVariableNode.Attributes["attribute"].Value = currentSelectedVariableName;
					foundVariable = true;
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableNode in htmlFormNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableNode.Attributes["AttID"].Value = currentSelectedVariableName;
						foundVariable = true;
					}
				}

				if (!foundVariable)
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((Entity)FormDesignerPart.KBObject).Name));
			}
			else
			{
				foreach (XmlNode selectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVariableNode.ParentNode.RemoveChild(selectedVariableNode);
				}

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableNode in htmlFormNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableNode.ParentNode.RemoveChild(selectedVariableNode);
					}
				}
			}
		}

		// The web form node serves as the HTML form processor, so referenced forms are registered
		// with it.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode root = GetDynamicLayoutWebFormRoot();

			this.ApplyDetailTransformations(layoutContentNode, webFormNode, root, methodNameMap);
			return root.OuterXml;
		}

		// Detail counterpart of ApplyGridTransformations. It skips the grid setup, the removal of
		// unfilled slots and the invisible-attributes section, but keeps the same order of
		// auxiliary renaming, instance transforms, name mapping and HTML form registration.
		public void ApplyDetailTransformations(
            ILayoutContent content,
            IHTMLFormProcessor processor,
            XmlNode node,
            Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode elementsDefinitionNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			Dictionary<string, string> controlsNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variablesAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlsNameMap, variableNameMap, variablesAsControlNameMap, auxiliarVariablesMap);
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.AddNamespaceToControlNamesAndEvents(node, controlsNameMap, layoutEventsMap, htmlFormNodes);
			this.UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Keys and values carry the leading "&". For example, "&Aux" mapped to "&Panel_Aux"
		// rewrites data attribute="&Aux" in the region and gxAttribute AttID="&Aux" in each HTML
		// form.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			//Apply changes to the variables added by the deisnger to the main form.
			foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
			{
				foreach (XmlNode variableNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", pair.Key)))
				{
					variableNode.Attributes["attribute"].Value = pair.Value;
				}
			}

			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
				{
					foreach (XmlNode variableNode in htmlFormNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key)))
					{
						variableNode.Attributes["AttID"].Value = pair.Value;
					}
				}
			}
		}

		// Applies the name maps: controlName and onClickEvent in the abstract form, and eventGX,
		// Event, ControlName and id in HTML forms. The XPath queries begin with "//", so each pass
		// searches the whole owning document, not just the given subtree.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				foreach (XmlNode xmlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(xmlNode, "controlName", pair.Value);
				}
			}

			foreach (KeyValuePair<string, string> pair in layoutEventsMap)
			{
				foreach (XmlNode xmlNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(xmlNode, "onClickEvent", pair.Value);
				}
			}

			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in layoutEventsMap)
				{
					foreach (XmlNode xmlNode in htmlFormNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(xmlNode, "eventGX", pair.Value);
					}
					foreach (XmlNode xmlNode in htmlFormNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(xmlNode, "Event", pair.Value);
					}
				}

				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode xmlNode in htmlFormNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(xmlNode, "ControlName", pair.Value);
					}
				}

				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode xmlNode in htmlFormNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(xmlNode, "id", pair.Value);
					}
				}
			}
		}

		// Hands each HTML form's inner XML to the processor, which returns the id it assigned. The
		// matching html reference in the region is then pointed at that id. Each key came from a
		// reference in the same node, so the lookup finds it.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
			{
				XmlNode htmlFormReferenceNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");

				int formId = processor.AddHTMLFormSection(pair.Value.InnerXml);
				htmlFormReferenceNode.Attributes["formId"].Value = formId.ToString();
			}
		}

		// Keyed by the original formId text. Two references with the same formId make
		// Dictionary.Add throw ArgumentException.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

			foreach (XmlNode htmlFormReferenceNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(htmlFormReferenceNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlFormReferenceNode.Attributes["formId"].Value + "\"]"));
			}
			return htmlFormNodes;
		}

		// Rewrites the layout's event source for one instance in four regex passes: control names,
		// then &var.Property accesses through the variable-as-control map, then remaining
		// &variables, then Do '...' subroutine calls through the instance's method-name map.
		// Grid-only conditional slots that the instance does not need are dropped last.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			Dictionary<string, string> events = content.GetMethodNameTransformationMap(this);

			string retValue = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			// webControlProperties is joined into an alternation, and the match is
			// case-insensitive, so property names match in any casing.
			retValue = Regex.Replace(retValue, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", this.webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			retValue = Regex.Replace(retValue, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			retValue = Regex.Replace(retValue, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(events).Evaluator);

			retValue = RemoveUnneededSlots(retValue, content);

			return retValue;
		}

		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			string retValue = eventSource;
			if (content.ImplementsGrid())
			{
				retValue = RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			return retValue;
		}

		// Each conditional slot is removed only when the content lacks that feature:
		// GridHasRowSelection without row selection, and GridHasGridAssociatedActions without grid
		// actions.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string retValue = eventSource;

			if (!content.HasRowSelection())
			{
				retValue = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", retValue);
			}

			if (!content.HasActions())
			{
				retValue = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", retValue);
			}

			return retValue;
		}

		// Convenience overload: the auxiliary map is discarded, but the 5-argument version still
		// merges auxiliary variables into variableNameMap.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// Fill order sets precedence. The user region, grid and child mappings come first.
		// Auxiliary variables are merged with Add, which throws on a name already in
		// variableNameMap. The scans of the abstract and HTML forms only fill names not mapped
		// yet. For example, an explicitly mapped Grid keeps its instance name rather than a
		// generated one.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode elementsDefinitionNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (var auxpair in auxiliarVariablesMap)
			{
				variableNameMap.Add(auxpair.Key, auxpair.Value);
			}
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				// Add throws if a child or earlier step has already mapped this name, so the grid
				// mapping must stay ahead of AddControlTransformationsForChildren.
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode elementsDefinitionNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var node in content.GetContentNodes())
			{
				node.AddControlsToTransformationMap(elementsDefinitionNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Keys are "&" plus the KB variable name, and values come from the content's naming for
		// generated panels. Assigning by index lets a later variable overwrite an equal key.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable variable in GetAuxiliarVariables())
			{
				variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
			}
		}

		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// Selects every element in the document with a non-empty controlName, and maps each
			// name not already present through the content's generated-panel naming.
			foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
				{
					controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
				}
			}
		}

		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{

			// The inner scans run only when the region has at least one html reference, and
			// repeated passes add nothing because existing keys are skipped.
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
						// HTML ids are prefixed with the parent node's InternalName. For example,
						// a parent named Orders and id btn give Orders_btn.
						controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
					}
				}
			}
		}

        // Returns the CSS classes of the first grid table in the stored form. For example, "row
        // main " yields "row" and "main". Without the table, attribute or a value, it returns an
        // empty sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridDefinitionTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridDefinitionTable != null && gridDefinitionTable.Attributes != null && gridDefinitionTable.Attributes["class"] != null)
            {
                string classesToUse = gridDefinitionTable.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classesToUse))
                {
                    return classesToUse.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        // Looks up the grid table's controlName in a freshly built control map. The dictionary
        // indexer throws when the name is missing from the map.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string controlName = null;
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxNameMap = new Dictionary<string, string>();
            if (GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table") != null)
            {
                if (GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table").Attributes["controlName"] != null)
                {
                    controlName = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table").Attributes["controlName"].Value;
                }
            }

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, auxNameMap);
            return controlNameMap[controlName];
        }

		// Auxiliary variables are those on the layout object that are neither standard nor
		// produced by the layout's own last generation. The query is deferred, so it reads the
		// variables part each time it is enumerated.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
		    var layoutGeneratedVariables = LastGeneratedVariables();
			return (from var in FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables where ((
							  !layoutGeneratedVariables.Contains(var.Name) &&
							  !var.IsStandard)) select var);

		}
		
		// Each call parses the KB object's web form again and returns a new, detached copy of the
		// user region, or null when the form has none. Edits to the result never reach the stored
		// form.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument dynLayoutForm = new XmlDocument();
			dynLayoutForm.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return dynLayoutForm.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// Expects an XmlDocument whose root element is Properties. It updates the Value of the
		// Property with the given Name, or appends a new Property with that Name and Value.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode overrideProprerty = (XmlNode)((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (overrideProprerty != null)
			{
				overrideProprerty.InnerText = (string)propValue;
			}
			else
			{
				XmlNode propertyNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
				XmlNode nameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
				nameNode.InnerText = (string)propName;
				propertyNode.AppendChild(nameNode);
				XmlNode valueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
				valueNode.InnerText = (string)propValue;
				propertyNode.AppendChild(valueNode);
				((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(propertyNode);
			}
		}

		// Creates the attribute when absent, so afterwards the node always carries it with the
		// given value.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] != null)
			{
				node.Attributes[name].Value = value;
			}
			else
			{
				XmlAttribute attrib = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attrib);
				node.Attributes[name].Value = value;
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
