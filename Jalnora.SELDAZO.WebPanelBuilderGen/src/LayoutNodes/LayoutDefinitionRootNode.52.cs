/*
 * Generates the form and event content for a dynamic layout definition node in a web panel
 * designer, and validates the node's child structure. GetAbstractWebForm builds the abstract form
 * markup from the stored web form part. It wraps the user region, a section for unused controls
 * and any HTML forms that region references. GetGridAbstractWebForm and GetDetailAbstractWebForm
 * each re-parse the stored form and then pass it through an ordered chain of in-place XML
 * rewrites. These rewrites are driven by name maps that GetControlsAndVariablesTransformationMap
 * fills from an ILayoutContent. GetMappedSource uses the same maps to rewrite event source text
 * with regular expressions.
 */
#pragma warning disable
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Artech.Genexus.Common.Parts;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DataSelector;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Parts.Diagram;
using Artech.Core.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// Declares the events, support subroutines, the Selected variable and the layout controls this
	// node exposes, several with generated names that embed InternalName. GetMethod, GetVariables
	// and the XML search expressions below rely on these ids, such as "Grid", "UserRegion" and
	// "Selected".
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Interface, "Start", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Interface, "Refresh", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'LoadGridState({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'SaveGridState({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Support, MethodVisibilityType_Enum.WorkWithURL, "'U_Search({InternalName})'", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Interface, "Load", true)]
	[NodeDefinition("WebPanelDesignerDynamicLayout",false,"LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("Selected", VariableVisibilityType_Enum.WorkWithURL, "Selected_{InternalName}", true)]
	[ControlDef("MainTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.HelperMethod, "MainTable_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.Layout, ControlVisibilityType_Enum.Interface, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Interface, "GridTable", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Layout, ControlVisibilityType_Enum.Interface, "UnusedItemsSection", true)]
	[ControlDef("UserRegion", ControlType_Enum.Layout, ControlVisibilityType_Enum.Interface, "UserRegion", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode,INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			// A null or empty Title falls back to the base caption, so an untitled node still
			// shows a caption.
			get { return String.IsNullOrEmpty(Title)? base.InternalCaption : Title; }
		}

		#region Properties


		// Which web form generator to use. Its default is resolved in GetDefaultValue, and
		// IsVisibleProperty hides it from the property list.
		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.Autorecover)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		#endregion

		#region Overriden Methods

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The base resolver gets the first chance. Only a property it does not know reaches
			// the branches below.
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			else if (propertyName == "WebFormGenerator")
			{
				// A responsive model defaults to Autorecover, and any other model defaults to
				// Regular.
				bool useJquery = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);

				value = (useJquery) ? WebFormGenerators_Enum.Autorecover : WebFormGenerators_Enum.Regular;

				return true;
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#endregion


		#region INodeIsVisibleProperty
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only WebFormGenerator is hidden. Every other property name is reported as visible.
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		#endregion

		#region BaseDesignerDynamicLayoutRootNode

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isOk = true;

			// The && chain short-circuits. When components are missing, the location check is
			// skipped, so the user sees only the error.
			isOk = isOk && ValidateComponentsPresence(output);
			isOk = isOk && ValidateObjectLocation(output);

			return isOk;
		}

		// Warns when the layout object is not located under the "DesignerLayouts" folder. It
		// returns true in every case, so the warning never blocks validation.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject layout = FormDesignerPart.KBObject;
			Folder designerFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			// When the model has no such folder, no location check is made.
			if (designerFolder != null)
			{
				// Walks up the Parent chain from the layout object. Reaching null means the folder
				// was never an ancestor.
				while (layout != null && layout.Key != designerFolder.Key)
				{
					layout = layout.Parent;
				}
				if (layout == null)
				{
					output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name),
								MessageLevel.Warning, new FormDesignerPosition(this)));
				}
			}
            return true;
		}

		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElements;
			// A missing UI elements child and an empty one are treated the same way: both add an
			// error and fail validation.
			if ((uiElements = GetChildByType<LayoutDefinitionUIElementsNode>()) == null || uiElements.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents,
				                        MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		#endregion

		#region IAbstractWebFormGenerator
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Builds one multi-form document whose root Form has id 1. Its main table has two
			// rows: the user region content first, and the unused items section second. Forms
			// referenced from HTML sections are appended after the root Form is closed.
			StringBuilder sb = new StringBuilder();
			XmlNode node = null;
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");

			//Agregamos el contenido (controles SD y atributos) que todavía no se usaron para ninguna sección de la grilla en el form abstracto de la grilla.
			//Form del panel - tabla principal
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// This call must come first. Its out node, the user region parsed from the stored
			// form, feeds both the unused-controls step and the appended HTML layouts.
			AppendDynamicLayoutContent(sb, webFormPart, out node);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, webFormPart, node);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());

			sb.Append("</detail></Form>"); // final layout detail

			// Runs after the detail is closed, so each referenced Form becomes a sibling of the
			// root Form rather than part of its content.
			AppendLayoutsUsedInUserRegion(sb, node);

			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		// Copies, for each html element inside the user region, the whole Form element whose id
		// matches that element's formId. Nothing is appended when the stored form had no user
		// region.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			//Agregamos los layouts asociados a html en la user region, si los hubiera.
			if (node != null)
			{
				foreach (XmlNode html in node.SelectNodes($".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			// For grid layouts, adds the Selected variable when the user region does not already
			// use it. Each child implementing IDynamicLayoutDefinitionNode then adds its own
			// controls that the layout left unplaced.
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);
			if (this.LayoutType == DynamicLayoutTypeEnum.GRID)
			{
				// The Selected variable is added with its label hidden when there is no user
				// region, or when neither the abstract form nor any referenced HTML form mentions
				// it.
				if (contentContainer == null ||
					(contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null && !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)))
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> paramDictionary = new Dictionary<string, object>();
					paramDictionary["labelPosition"] = "None";
					sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, paramDictionary));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			// Only children implementing IDynamicLayoutDefinitionNode take part. Other children of
			// the UI elements node are skipped.
			foreach (IDynamicLayoutDefinitionNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(n => n is IDynamicLayoutDefinitionNode))
			{
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html element in the container to the Form whose id equals its formId, in
		// document order. A null container yields an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode html in contentContainer.SelectNodes($".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));
				}
			}
			return htmlForms;
		}

		// Abstract forms reference variables in a data element's attribute value, prefixed with
		// "&". For example, a variable named "Selected_Orders" gives
		// .//data[@attribute="&Selected_Orders"].
		public string SelectedVariableXpathSearchExpression { get { return $".//data[@attribute=\"&{GetVariableNameFromId("Selected")}\"]"; } }

		// HTML forms reference the same variable through gxAttribute elements whose AttID carries
		// the "&" prefix.
		public string SelectedVariableHTMLXpathSearchExpression { get { return $".//gxAttribute[@AttID=\"&{GetVariableNameFromId("Selected")}\"]"; } }

		public string UserRegionXpathSearchExpression { get { return $".//table[@controlName=\"{GetControlNameFromId("UserRegion")}\"]"; } }
		public string GridXpathSearchExpression { get { return $".//grid[@controlName=\"{GetControlNameFromId("Grid")}\"]"; } }

		// Parses the stored web form and copies its user region table verbatim when it exists.
		// Otherwise it emits an empty user region, and node stays null.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);
			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
			if (node != null)
			{
				// A grid layout whose stored user region lacks the grid control cannot be used, so
				// generation stops with an exception.
				if (LayoutType == DynamicLayoutTypeEnum.GRID && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}
				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				// A fallback grid region holds one grid containing a GridTable with a single empty
				// row, which gives later transformations a grid to locate.
				if (LayoutType == DynamicLayoutTypeEnum.GRID)
				{
					sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));	// grid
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

		// This node produces no regular web form text. Only the abstract form above carries
		// content.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}
		#endregion

		#region IVariablesGenerator

		// Yields one Boolean variable with the "Selected" id for grid layouts and nothing for any
		// other layout type. LayoutType is read when the sequence is enumerated, not when the
		// method is called.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
 
			DynamicLayoutTypeEnum webPanelType = LayoutType;
			if (webPanelType == DynamicLayoutTypeEnum.GRID)
            {
				Variable var = new Variable(varPart);
				var.Type = eDBType.Boolean;

				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "Selected");
			}
		}
		#endregion

		#region IMethodsGenerator
		public override string GetMethod(MethodDefAttribute method)
		{
			// Start and Refresh always get a placeholder comment. Load gets one only for grid
			// layouts. Grid support subroutines get a stub only for grid layouts and null
			// otherwise. Any other id is handled by the base.
			switch (method.InternalId)
			{
				case "Start":
				case "Refresh":
					return String.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "Load":
					if (LayoutType == DynamicLayoutTypeEnum.GRID)
					{
						return String.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					else
					{
						return null;
					}
                case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "RefreshGridPanelActions":
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
				case "HideMultipleActions":
				case "HideSingleActions":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "UserPagingFirst":
				case "UserPagingNext":
				case "UserPagingPrevious":
				case "UserPagingLast":
				case "SubGridSearch":
                case "UpdatePagingControls":
					if (LayoutType == DynamicLayoutTypeEnum.GRID)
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

		public string GetStandardEventNameSourceFromId(string eventId)
        {
			// Parses the Events part source into generated events keyed by their definitions. It
			// returns the source of the first event whose InternalId matches, or null when none
			// does.
			var generatedEvents = GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			var uniqueEvent = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);

			if (uniqueEvent != null)
			{
				return generatedEvents[uniqueEvent].Source;
			}
			else
			{
				return null;
			}
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No method of this node declares parameters.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// User-edited parameters are never kept for these methods.
			return false;
		}
		#endregion

		#region BaseDesignerNode
		public override List<string> GetCustomizableContentFields()
		{
			// Lists the InternalName of each UI element child, in child order.
			List<string> contentFields = new List<string>();
			foreach (var child in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				contentFields.Add(child.InternalName);
			}

			return contentFields;
		}
		#endregion

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Returns the first event node whose MethodName matches, or null when none does.
			return GetChildByType<LayoutDefinitionEventsNode>().Children
				.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
			// A node without an events child yields an empty sequence rather than null.
			if (eventsNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			// Each call parses a fresh copy of the stored user region, so the rewrites below never
			// change the web form part itself.
			XmlNode webFormClone = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(webFormClone, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return webFormClone.OuterXml;
		}

		public void ApplyGridTransformations(XmlNode node, String gridSDTCollection, String orders, String conditions, int maxRows, bool shouldIncludeRowSelection,
			Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{

			// HTML forms are collected before any change, keyed by their original formId values.
			// UpdateHtmlForms later finds the html elements by these keys.
			var htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			Dictionary<string, string> variableMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariables = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlMap, variableMap, varAsControlNameMap, auxiliarVariables);

			// Looking up the grid's layout name in controlMap assumes the content implements a
			// grid. Otherwise AddControlTransformationsForGrids added no entry and the lookup
			// throws.
			this.ApplyGridSpecificTransformations(node, controlMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection,
				content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableMap);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariables);

			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            // Control, id and event names are rewritten after the instance and removal steps, so
            // those earlier steps run while elements still carry their layout names.
            this.AddNamespaceToControlNamesAndEvents(node, controlMap, layoutEventsMap, htmlFormNodes);

			// Each HTML form is handed to the processor only after every rewrite has been applied
			// to it.
			this.UpdateHtmlForms(node, htmlFormNodes, processor);

			this.AddInvisibleAttributes(node, content);
		}
		
		// Removes, from the abstract form and from every HTML form, the markup of attribute and
		// action slots that no content node fills. A slot counts as filled when some content
		// node's LayoutSlotName equals its InternalName.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string,XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();

			foreach (LayoutDefinitionAttributesNode attributesNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
															 .Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName  != atts.InternalName)))
			{
				foreach (XmlNode n in node.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(n);
				}

				foreach (var hf in htmlFormNodes.Values)
				{
					foreach (XmlNode n in hf.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(n);
					}
				}
			}

			foreach (LayoutDefinitionActionNode actionNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
															 .Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName  != atts.InternalName)))
			{
				foreach (XmlNode n in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(n);
				}

				foreach (var hf in htmlFormNodes.Values)
				{
					foreach (XmlNode n in hf.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(n);
					}
				}
			}

			// Nodes are removed only after collection, so the node lists being enumerated are not
			// changed mid-walk.
			foreach (var n in nodesToRemove)
			{
				n.ParentNode.RemoveChild(n);
			}
		}

		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// The slot list comes from a fresh parse of the stored form, so it reflects the layout
			// as designed, not the node being transformed.
			var variablesInWebform = GetVariableSlotsInWebForm();
			var invisibleControls = content.GetInvisibleAttributes(variablesInWebform);
			var invisibleVariables = content.GetInvisibleVariables(variablesInWebform);

			StringBuilder sb = new StringBuilder();
			
			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleControls) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
			{
				// The section goes into the first table directly under a grid. When there is no
				// such table, nothing is added, even if hidden items exist.
				var invisibleControlsSection = node.SelectSingleNode(".//grid/table");
				if (invisibleControlsSection != null)
				{
					// The row is built as text, parsed into its own document and then imported. A
					// node from another document must be imported before AppendChild can accept
					// it.
					XmlDocument invisibleControlsDoc = new XmlDocument();

					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

					foreach (var atributeName in invisibleControls)
					{
						sb.Append(WebLayoutHelper.BeginSectionItem());				
						sb.Append(WebLayoutHelper.Attribute(atributeName));
						sb.Append(WebLayoutHelper.EndSectionItem());
					}

					foreach (var v in invisibleVariables)
					{
						sb.Append(WebLayoutHelper.BeginSectionItem());
						sb.Append(WebLayoutHelper.Variable(v));					
						sb.Append(WebLayoutHelper.EndSectionItem());
					}

					sb.Append(WebLayoutHelper.EndSection());
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());

					invisibleControlsDoc.LoadXml(sb.ToString());
					invisibleControlsSection.AppendChild(invisibleControlsSection.OwnerDocument.ImportNode(invisibleControlsDoc.DocumentElement, true));
				}
			}
		}
		
		// Yields the InternalName of each variable slot that the stored abstract form or any
		// referenced HTML form uses. Results are produced lazily while the caller enumerates.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
			var htmlFormNodes = GetHTMLFormNodes(webFormRoot);
			foreach (LayoutDefinitionVariableNode varNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(varNode.VariableXpathSearchExpression) != null
					|| htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return varNode.InternalName;
				}
			}
		}

		private void ApplyInstanceTransformations(XmlNode node,  Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
			// All content nodes transform the abstract form first. Then every content node
			// transforms each HTML form in turn.
			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, uiElements);
			}

			foreach (var hf in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(hf, uiElements);
				}
			}
		}

		private void ApplyGridSpecificTransformations(XmlNode node, String gridControlName, String gridSDTCollection,
						Dictionary<string, XmlNode> htmlFormNodes, String orders, String conditions, int maxRows, bool shouldIncludeRowSelection,
						int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, 
						Dictionary<string, string> variableNameMap)
		{
			// Fails with the object's name and the expected grid name when the form has no grid
			// control under its layout name.
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}
			gridNode.Attributes["controlName"].Value = gridControlName;

			// The collection property is set only when one is given. A null collection leaves the
			// grid's existing setting alone.
			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customPropDoc = new XmlDocument();
			// Existing custom properties keep their entries. Variable names are remapped first,
			// then the four column counts are set. For example, extra-small 1 and large 4 store
			// "1" and "4" under multi_columns_xs and multi_columns_lg.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProps = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				
				// Replaces each name both as is and in its escaped form, because the properties
				// are stored as XML text in which "&" may appear as "&amp;". For example,
				// "&Selected_X" is matched both as "&Selected_X" and as "&amp;Selected_X".
				foreach (var c in variableNameMap)
				{
					customProps = customProps.Replace(c.Key, c.Value);
					customProps = customProps.Replace(c.Key.Replace("&", "&amp;"), c.Value.Replace("&", "&amp;"));
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(customProps);

				SetCustomProperty(doc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(doc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(doc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(doc, "multi_columns_lg", columnsLarge.ToString());
				
				customPropDoc.InnerXml = doc.OuterXml;
			}
			else
			{
				customPropDoc.InnerXml = "<Properties></Properties>";
			}

			// An empty or null order list leaves any existing ControlOrder untouched. ControlWhere
			// is written every time.
			if (!String.IsNullOrEmpty(orders))
			{
				SetProperty(customPropDoc, "ControlOrder", orders);
			}
			SetProperty(customPropDoc, "ControlWhere", conditions);

			// The updated property document is written back as the grid's attribute text, creating
			// the attribute when it is missing.
			this.SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);
			
			this.SetXmlProperty(gridNode, "rows", maxRows.ToString());

			this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);

		}

		// Updates the Value beside a Name element whose text equals propName anywhere in the
		// document, or appends a new Name/Value Property to the first Properties element. The name
		// is placed inside a single-quoted XPath literal.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			{
				XmlNode nameNode, valueNode, propertyNode, existingNode;
				existingNode = customPropDoc.SelectSingleNode(String.Concat("//Property/Name[text()='", propName, "']"));

				if (existingNode != null)
				{
					existingNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
				}
				else
				{
					propertyNode = customPropDoc.CreateElement("Property");
					nameNode = customPropDoc.CreateElement("Name");
					valueNode = customPropDoc.CreateElement("Value");

					nameNode.InnerText = propName;
					valueNode.InnerText = value;

					propertyNode.AppendChild(nameNode);
					propertyNode.AppendChild(valueNode);
					customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
				}
			}
		}

		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			// With row selection, every use of the layout's Selected variable is renamed to the
			// mapped name, which includes the "&" prefix. For example, "&Selected_Orders" becomes
			// "&" plus the content's multirow variable name.
			if (shouldIncludeRowSelection)
			{
				// The map entry exists only when AddControlTransformationsForGrids saw a
				// grid-implementing content.
				string newSelectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
				XmlNodeList nodes = node.SelectNodes(SelectedVariableXpathSearchExpression);
				var variableUsed = false;
				foreach (XmlNode selectedVariable in nodes)
				{
					selectedVariable.Attributes["attribute"].Value = newSelectedVariableName;
					variableUsed = true;
				}

				foreach (var hf in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariable in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariable.Attributes["AttID"].Value = newSelectedVariableName;
						variableUsed = true;
					}
				}

				// Row selection requires at least one use of the variable in the abstract form or
				// an HTML form. Otherwise generation stops with an exception naming the object.
				if (!variableUsed)
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else //if we shouldn't include row selection, remove the special variable used to detect row selection if it exists.
			{
				// Without row selection, every use of the variable is removed from the abstract
				// form and from each HTML form.
				XmlNodeList nodes = node.SelectNodes(SelectedVariableXpathSearchExpression);
				foreach (XmlNode selectedVariable in nodes)
				{
					selectedVariable.ParentNode.RemoveChild(selectedVariable);
				}
				
				foreach (var hf in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariable in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariable.ParentNode.RemoveChild(selectedVariable);
					}
				}
			}
		}

		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
		{
			// Works on a fresh parse of the stored user region, like the grid variant. The web
			// form node serves as the HTML form processor.
			XmlNode webFormClone = GetDynamicLayoutWebFormRoot();
			this.ApplyDetailTransformations(layoutContentNode, webFormNode, webFormClone, methodNameMap);
			return webFormClone.OuterXml;
		}

		// Follows the grid chain without the grid, slot removal and hidden-item steps: auxiliary
		// variables, then content transformations, then renaming, then HTML form registration.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();

			var transformationMap = new Dictionary<string, string>();
			var variableNameMap = new Dictionary<string, string>();
			var varAsControlNameMap = new Dictionary<string, string>();
			var auxiliarVariables = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, transformationMap, variableNameMap, varAsControlNameMap, auxiliarVariables);

			var htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariables);
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.AddNamespaceToControlNamesAndEvents(node, transformationMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Keys and values carry the "&" prefix. For example, an entry "&Total" to "&Orders_Total"
		// rewrites data/@attribute in the abstract form and gxAttribute/@AttID in every HTML form.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var c in auxiliarVariablesMap)
			{
				var auxVarNodes = node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", c.Key));
				foreach (XmlNode auxVarNode in auxVarNodes)
				{
					auxVarNode.Attributes["attribute"].Value = c.Value;
				}
			}

			foreach (var hf in htmlFormNodes.Values)
			{
				foreach (var c in auxiliarVariablesMap)
				{
					var auxVarNodes = hf.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", c.Key));
					foreach (XmlNode auxVarNode in auxVarNodes)
					{
						auxVarNode.Attributes["AttID"].Value = c.Value;
					}
				}
			}
		}

		// Renames controlName and onClickEvent in the abstract form, and eventGX, Event,
		// ControlName and id in HTML forms. Every expression starts with //, so XPath searches the
		// whole owning document rather than only the given node.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (var c in controlNameMap)
			{
				var conditionNodes = node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", c.Key));
				foreach (XmlNode condition in conditionNodes)
				{
					WebLayoutHelper.SetProperty(condition, "controlName", c.Value);
				}
			}

			foreach (var c in layoutEventsMap)
			{
				var eventNodes = node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", c.Key));
				foreach (XmlNode eventNode in eventNodes)
				{
					WebLayoutHelper.SetProperty(eventNode, "onClickEvent", c.Value);
				}
			}

			foreach (var hf in htmlFormNodes.Values)
			{
				foreach (var c in layoutEventsMap)
				{
					var eventNodes = hf.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", c.Key));
					foreach (XmlNode eventNode in eventNodes)
					{
						WebLayoutHelper.SetProperty(eventNode, "eventGX", c.Value);
					}
					eventNodes = hf.SelectNodes(string.Format("//*[@Event=\"{0}\"]", c.Key));
					foreach (XmlNode eventNode in eventNodes)
					{
						WebLayoutHelper.SetProperty(eventNode, "Event", c.Value);
					}
				}

				foreach (var c in controlNameMap)
				{
					var controlNameNodes = hf.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", c.Key));
					foreach (XmlNode controlNameNode in controlNameNodes)
					{
						WebLayoutHelper.SetProperty(controlNameNode, "ControlName", c.Value);
					}
				}

				foreach (var c in controlNameMap)
				{
					var idNodes = hf.SelectNodes(string.Format("//*[@id=\"{0}\"]", c.Key));
					foreach (XmlNode idNode in idNodes)
					{
						WebLayoutHelper.SetProperty(idNode, "id", c.Value);
					}
				}
			}
		}

		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var c in htmlFormNodes)
			{
				// The html element is found by the original formId. Its formId is then replaced
				// with the id the processor assigns to the registered form content.
				var htmlNode = node.SelectSingleNode(".//html[@formId=\"" + c.Key + "\"]");

				var htmlId = processor.AddHTMLFormSection(c.Value.InnerXml);

				htmlNode.Attributes["formId"].Value = htmlId.ToString();
			}
		}

		// Maps each html element's formId to the Form element with that id. Two html elements
		// sharing a formId make Dictionary.Add throw.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			var nodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlNode in node.SelectNodes($".//html"))
			{
				nodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}

			return nodes;
		}

		public String GetMappedSource(String layoutSource, ILayoutContent content)

        {
            var webControlMap = new Dictionary<String, String>();
            var directMap = new Dictionary<String, String>();
            var varAsControlNameMap = new Dictionary<String, String>();

            // The four-argument overload builds the control, variable and variable-as-control
            // maps. Auxiliary variable renames are still merged into the variable map.
            GetControlsAndVariablesTransformationMap(content, webControlMap, directMap, varAsControlNameMap);

			var methodNameMap = content.GetMethodNameTransformationMap(this);

            // Each whole identifier is looked up in the control map; the evaluator decides what
            // replaces a match. Names at the very start or end of the source are matched too.
            var mappedEvent = Regex.Replace(layoutSource, "(?<!\\w)(\\w+)(?!\\w)", new ControlMatchEvaluator(webControlMap).Evaluator);

            mappedEvent = Regex.Replace(mappedEvent, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

            // Maps plain variable references, such as "&Selected_Orders" followed by an optional
            // non-word character, through the variable map.
            mappedEvent = Regex.Replace(mappedEvent, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(directMap).Evaluator);

            // Maps subroutine calls. "Do" followed by whitespace and a quoted name, such as Do
            // 'LoadGridState(X)', is passed with its quoted part to the method name map.
            mappedEvent = Regex.Replace(mappedEvent, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            // Conditional slots are handled last, after every name has been mapped.
            mappedEvent = RemoveUnneededSlots(mappedEvent, content);

            return mappedEvent;

        }

        private String RemoveUnneededSlots(String eventSource, ILayoutContent content)
        {
            // Only grid content has conditional slots to drop. Other content is returned
            // unchanged.
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        private String RemoveUnneddedSlotsForGrids(String eventSource, ILayoutContent content)
        {
            var translatedEvent = eventSource;
            // Row selection and grid actions are checked independently, so either or both slots
            // may be removed.
            if (!content.HasRowSelection()) { translatedEvent = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", translatedEvent); }
            if (!content.HasActions()) { translatedEvent = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", translatedEvent); }
            return translatedEvent;
        }

		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// The auxiliary map is discarded, but its entries still reach variableNameMap through
			// the five-argument overload.
			var auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, 
																				Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{

			LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
			// Order matters. User region, grid and child entries are added first with Add, which
			// throws on a duplicate key. Names found in the stored forms are added only when not
			// yet mapped, so specific mappings win over generic ones.
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			foreach (var c in auxiliarVariablesMap)
			{
				// Add throws if a child already mapped the same variable name.
				variableNameMap.Add(c.Key, c.Value);
			}
			var dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
            // Only grid content maps the grid control and the Selected variable. Both keys and
            // values are written with the "&" prefix for the variable.
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();				
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
			{
				// Each content node adds its own entries, given the layout's UI elements for
				// reference.
				contentNode.AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			var auxiliarVariables = GetAuxiliarVariables();

			foreach (var var in auxiliarVariables)
			{
				// Every auxiliary variable is mapped from "&" plus its name to "&" plus the
				// generated panel's name for it.
				variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
			}
		}

		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// Selects every element with a non-empty controlName anywhere in the stored document.
			var controls = dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]");

			foreach (XmlNode control in controls) //contiene un grid, user controls y attributes
			{
				if (!controlNameMap.ContainsKey(control.Attributes["controlName"].Value))
				{
					controlNameMap[control.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(control.Attributes["controlName"].Value);
				}
			}
		}

		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// The body runs once per html element, but its searches cover the whole document.
			// After the first pass, the ContainsKey checks keep later passes from changing
			// existing entries.
			foreach (XmlNode htmlDefinitionSection in dynLayoutForm.SelectNodes(".//html"))
			{
				var controls = dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]");
				foreach (XmlNode control in controls) //contiene un grid, user controls y attributes
				{
					if (!controlNameMap.ContainsKey(control.Attributes["ControlName"].Value))
					{
						controlNameMap[control.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(control.Attributes["ControlName"].Value);
					}
				}

				var controlIds = dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]");
				foreach (XmlNode controlId in controlIds)
				{
					if (!controlNameMap.ContainsKey(controlId.Attributes["id"].Value))
					{
						// An HTML id with no mapping gets the parent's InternalName as a prefix.
						// For example, parent "Orders" and id "Btn" give "Orders_Btn".
						controlNameMap[controlId.Attributes["id"].Value] = Parent.InternalName + "_" + controlId.Attributes["id"].Value;
					}
				}
			}
		}

		public IEnumerable<String> GetFreeStyleGridItemRootClasses()
		{
			// Reads the class attribute of the first grid table. For example, "Card  Row " yields
			// "Card" and "Row". A missing table, a missing attribute or an empty value yields
			// nothing.
			var node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (node != null && node.Attributes != null && node.Attributes["class"] != null)
			{
				String classes = node.Attributes["class"].Value;
				if (!String.IsNullOrEmpty(classes))
				{
					return classes.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
				}
			}
			return Enumerable.Empty<String>();
		}

		public String GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			var node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			String rootControlName = null;
			// The root name is looked up in the control map filled below. A name absent from that
			// map makes the dictionary indexer throw.
			if (node != null) { rootControlName = node.Attributes["controlName"]?.Value; }
			var directMap = new Dictionary<String, String>();
			var webControlMap = new Dictionary<String, String>();
			var varAsControlNameMap = new Dictionary<String, String>();
			GetControlsAndVariablesTransformationMap(content, directMap, webControlMap, varAsControlNameMap);
			return directMap[rootControlName];
		}

		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			// Auxiliary variables are the object's non-standard variables that were not produced
			// by the last layout generation. The filter is applied lazily.
			var layoutGeneratedVariables = this.LastGeneratedVariables();
			return FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>().Variables.Where(@var => !layoutGeneratedVariables.Contains(@var.Name) && !@var.IsStandard);
		}

		// Parses the stored web form on every call and returns its user region table, or null when
		// it has none. Each caller gets an independent copy to change.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(((WebFormPart)this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()).EditableContent);
			return doc.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		#region LayourDefinitionUIContainerNode-specific overrides
		// Sets the Value beside a Name element whose text equals the property name anywhere in the
		// document. Otherwise it appends a new Property under the document's root Properties
		// element.
		private static void SetProperty(object doc, object propName, object propValue)
        {
            {
                XmlNode nameNode, valueNode, propertyNode, existingNode;
                existingNode = ((XmlNode)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
                if (existingNode != null)
                {
                    existingNode.InnerText = (string)propValue;
                }
                else
                {
                    propertyNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
                    nameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
                    valueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
                    nameNode.InnerText = (string)propName;
                    valueNode.InnerText = (string)propValue;
                    propertyNode.AppendChild(nameNode);
                    propertyNode.AppendChild(valueNode);
                    ((XmlNode)doc).SelectSingleNode("/Properties").AppendChild(propertyNode);
                }
            }
        }

        // Overwrites the attribute when present, or creates and appends it first.
        private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] != null)
			{
				node.Attributes[name].Value = value;
			}
			else
			{
				var attribute = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attribute);
				node.Attributes[name].Value = value;
			}
		}

        // Returns a fixed help page id for this node.
        public override int GetHelpPageId()
        {           
            return 20787;
        }
        #endregion
    }
}
