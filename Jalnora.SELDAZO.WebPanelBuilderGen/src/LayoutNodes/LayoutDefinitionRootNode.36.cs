/*
 * Acts as the root node of a dynamic layout in the web panel designer. It declares the layout's
 * methods, controls and "Selected" variable through attributes, supplies defaults, visibility and
 * validation for its properties, and builds an abstract web form that wraps a user region and a
 * section of unused controls. When a panel is generated, GetGridAbstractWebForm,
 * GetDetailAbstractWebForm and GetMappedSource reparse the stored user region and rewrite it for
 * one piece of layout content. That content supplies the target names;
 * GetControlsAndVariablesTransformationMap turns them into name maps, which are then applied to
 * the abstract form, to the HTML form sections it references and to event source. The class shares
 * no mutable state between calls: each transformation starts from a fresh parse of the web form
 * part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// Every internal id declared here ("Grid", "GridTable", "MainTable", "UserRegion",
	// "UnusedItemsSection", "Selected" and the method ids) is an id that this class passes to
	// GetControlNameFromId or GetVariableNameFromId or switches on in GetMethod; the patterns
	// embed {InternalName}.
	[MethodDef("HideMultipleActions", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'HideMultipleActions({InternalName})'")]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'DisplayPersistentActions({InternalName})'")]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'RefreshGridActions({InternalName})'")]
	[MethodDef("DisplaySingleActions", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'DisplaySingleActions({InternalName})'")]
	[MethodDef("UpdatePagingControls", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'UpdatePagingControls({InternalName})'")]
	[MethodDef("Load", MethodType_Enum.System, MethodVisibilityType_Enum.ProtectedMethod, "Load")]
	[MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.ProtectedMethod, "Refresh")]
	[MethodDef("LoadGridState", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'LoadGridState({InternalName})'")]
	[MethodDef("SaveGridState", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'SaveGridState({InternalName})'")]
	[MethodDef("SubGridSearch", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'U_Search({InternalName})'")]
	[MethodDef("HideSingleActions", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'HideSingleActions({InternalName})'")]
	[ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicReadOnly, "UserRegion")]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicReadOnly, "UnusedItemsSection")]
	[ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicReadOnly, "Grid")]
	[ControlDef("GridTable", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicReadOnly, "GridTable")]
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.ProtectedMethod, "Start")]
	[MethodDef("UserPagingPrevious", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'U_PagingPrevious({InternalName})'")]
	[MethodDef("UserPagingNext", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'U_PagingNext({InternalName})'")]
	[MethodDef("UserPagingFirst", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'U_PagingFirst({InternalName})'")]
	[VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}")]
	[ControlDef("MainTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
	[MethodDef("UserPagingLast", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'U_PagingLast({InternalName})'")]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.EventBased, MethodVisibilityType_Enum.PublicStub, "'ProcessSelection({InternalName})'")]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// The caption shows Title when it has text; a null or empty Title falls back to the base
		// caption.
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title;
			}
		}

		// The default value comes from GetDefaultValue, and IsVisibleProperty hides this property
		// from the property grid.
		[Category("Web Form Generation")]
		[NodePropertyDefinition]
		[DefaultValue(WebFormGenerators_Enum.HTMLFormSection)]
        [BaseDesignerNodeVisibleResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get
			{
				return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
			}
			set
			{
				base.SetPropertyValue("WebFormGenerator", value);
			}
		}

		// The base resolver gets the first chance at every property; only WebFormGenerator is
		// resolved here, and any other name reaching this point is treated as a missing resolver
		// and throws.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			if (propertyName == "WebFormGenerator")
			{
				// A responsive model defaults to HTMLFormSection; a non-responsive one defaults to
				// Table.
				bool isResponsive = WebFormDefaultsProperty.IsResponsive((IPropertyBag)this.FormDesignerPart.Model);
				value = isResponsive ? WebFormGenerators_Enum.HTMLFormSection : WebFormGenerators_Enum.Table;
				return true;
			}
			else
			{
				throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		
		// Only WebFormGenerator is hidden; every other property name, including unknown ones,
		// reports visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}

		// The components check always runs, but because of the short-circuit "&&" the location
		// check runs only when components are present, so a layout with no components reports just
		// the one error.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ok = true;

			ok &= ValidateComponentsPresence(output);

			ok = ok && ValidateObjectLocation(output);
			
			return ok;
		}
		// Reports a warning when the object is not inside the "DesignerLayouts" folder; it always
		// returns true, so location never fails validation.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject currentObject = base.FormDesignerPart.KBObject;
			// When the knowledge base has no such folder there is nothing to compare against, so
			// the check is skipped.
			Folder layoutsFolder = Folder.Get(base.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (layoutsFolder == null)
			{
				return true;
			}
			// Climbs the parent chain until it reaches the folder's key or runs out of parents; a
			// null result means the folder is not an ancestor.
			while (currentObject != null && currentObject.Key != layoutsFolder.Key)
			{
				currentObject = currentObject.Parent;
			}

			if (currentObject == null)
			{
				output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, base.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
			}
			return true;
		}

		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			// A missing UI elements node and an empty one are the same error, and this one fails
			// validation.
			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Assembles a GxMultiForm document whose single layout form holds MainTable with two rows:
		// the user region in the first row and the unused-items section in the second. Any HTML
		// form sections referenced from the user region are appended after the detail form closes.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			XmlNode node;
			StringBuilder sb = new StringBuilder();
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// This call must come first, because it produces the parsed user region node that the
			// unused-controls section and the trailing forms both read; node stays null when the
			// stored form has no user region.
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
			sb.Append("</detail></Form>");
			// The referenced Form elements are siblings of the layout form inside GxMultiForm, so
			// they are appended only after "</detail></Form>" has been written.
			AppendLayoutsUsedInUserRegion(sb, node);
			sb.Append("</GxMultiForm>");
			return sb.ToString();
		}

		// Copies the outer XML of the Form whose id matches each html element's formId; with a
		// null node nothing is appended.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				foreach (XmlNode htmlSection in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={htmlSection.Attributes["formId"].Value}]").OuterXml);
				}
			}
		}

		// Builds the UnusedItemsSection table with one row, and each component adds its own cells
		// for controls that the user region does not place.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			List<XmlNode> htmlForms;
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			htmlForms = GetHtmlForms(contentContainer);
			// In FreeStyle layouts the Selected variable must appear somewhere. It gets its own
			// label-less cell here when the user region is missing, or when neither the abstract
			// form (a data element) nor any referenced HTML form (a gxAttribute) already shows it.
			if (this.LayoutType == DynamicLayoutTypeEnum.FreeStyle
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> controlProperties = new Dictionary<string, object>();
				controlProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, controlProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			// Only children implementing IDynamicLayoutDefinitionNode contribute; they receive the
			// same HTML form list so they can tell whether their controls already appear there.
			foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(n => n is IDynamicLayoutDefinitionNode))
			{
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html element in the container to its Form element in the owning document,
		// keeping document order; a null container gives an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode node in contentContainer.SelectNodes(".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{node.Attributes["formId"].Value}\"]"));
				}
			}
			return htmlForms;
		}

		// For a Selected variable named N, this yields .//data[@attribute="&N"], which matches the
		// variable's placement in the abstract form.
		public string SelectedVariableXpathSearchExpression
		{
			get { return $".//data[@attribute=\"&{this.GetVariableNameFromId("Selected")}\"]"; }
		}

		// This is the HTML-section counterpart: variables there appear as gxAttribute elements
		// whose AttID carries the "&"-prefixed name.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get { return $".//gxAttribute[@AttID=\"&{this.GetVariableNameFromId("Selected")}\"]"; }
		}

		public string UserRegionXpathSearchExpression
		{
			get { return $".//table[@controlName=\"{this.GetControlNameFromId("UserRegion")}\"]"; }
		}

		public string GridXpathSearchExpression
		{
			get { return $".//grid[@controlName=\"{this.GetControlNameFromId("Grid")}\"]"; }
		}

		// Parses the web form part's editable content and copies its user region as is. When the
		// content has no user region, it writes a fresh skeleton instead and leaves node null.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument originalLayoutFormWebFrom = new XmlDocument();
			originalLayoutFormWebFrom.LoadXml(webFormPart.EditableContent);
			node = originalLayoutFormWebFrom.SelectSingleNode(UserRegionXpathSearchExpression);
			if (node != null)
			{
				// A FreeStyle layout repeats its items inside the Grid control, so a stored user
				// region that lacks that grid cannot be used and is rejected.
				if (this.LayoutType == DynamicLayoutTypeEnum.FreeStyle && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}
				sb.Append(node.OuterXml);
				return;
			}
			// The skeleton is the UserRegion table with one row and one cell; it is empty for
			// non-FreeStyle layouts.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (this.LayoutType == DynamicLayoutTypeEnum.FreeStyle)
			{
				// FreeStyle skeletons nest GridTable, with a single empty row, inside Grid, which
				// is the structure that GridXpathSearchExpression and "//grid/table" lookups later
				// expect.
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

		// The concrete web form is always empty; only the abstract form is produced for this node.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		// Only FreeStyle layouts declare a variable: one Boolean with id "Selected", the
		// row-selection flag. Other layout types yield nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (LayoutType == DynamicLayoutTypeEnum.FreeStyle)
			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "Selected");
			}
		}

		// Returns the placeholder body for a declared method, or null where the method gets no
		// body. Ids not listed here go to the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "Start":
				case "Refresh":
					// Start and Refresh get a placeholder comment in every layout type, with the
					// method type inserted into the text.
					return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
				case "Load":
					// Load gets a body only in FreeStyle layouts.
					if (this.LayoutType == DynamicLayoutTypeEnum.FreeStyle)
					{
						return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
					}
					else
					{
						return null;
					}
				case "SaveGridSettings":
				case "SaveGridState":
				case "LoadGridState":
				case "SubGridSearch":
				case "RefreshGridPanelActions":
				case "UpdatePagingControls":
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
				case "HideSingleActions":
				case "HideMultipleActions":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
					// The grid, paging, action and selection methods get a stub only in FreeStyle
					// layouts; other layout types get null.
					if (this.LayoutType == DynamicLayoutTypeEnum.FreeStyle)
					{
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					return null;
				default:
					return base.GetMethod(method);
			}
		}

		// Parses the object's events source into fragments, finds which declared events were
		// generated in it, and returns the source of the first event whose internal id matches, or
		// null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			BaseCollection<CodeFragment> fragments = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = this.GetEventsPartGeneratedEvents(fragments);
			MethodDefAttribute def = generatedEvents.Keys.FirstOrDefault(d => d.InternalId == eventId);
			if (def != null)
			{
				return generatedEvents[def].Source;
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

		// Each child of the UI elements node gives one slot name (its internal name), in child
		// order.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> layoutSlotNames = new List<string>();
			foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				layoutSlotNames.Add(node.InternalName);
			}
			return layoutSlotNames;
		}

		// Returns the first event node with the given method name, or null when none matches.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(
				n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// A missing events node gives an empty sequence; the result is lazy, so the children are
		// filtered when the sequence is enumerated.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsNode == null)
			{
				return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		// Works on a fresh parse of the stored user region and returns only that element's XML,
		// not a whole GxMultiForm.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode node = this.GetDynamicLayoutWebFormRoot();
			this.ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return node.OuterXml;
		}

		// Rewrites a copy of the user region for grid content. The order matters: names are mapped
		// first, then the grid is configured and auxiliary variables are renamed; content
		// transformations and removal of unused slots run while controls still carry their layout
		// names. Controls and events are renamed after that. HTML sections are registered once all
		// their edits are done, and the invisible row is appended last.
		public void ApplyGridTransformations(XmlNode node,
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
			Dictionary<string, string> mainControlsMap = new Dictionary<string, string>();
			Dictionary<string, string> gridControlsMap = new Dictionary<string, string>();
			Dictionary<string, string> gridVariables = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, mainControlsMap, gridControlsMap, gridVariables, auxiliarVariablesMap);
            // The Grid entry exists in mainControlsMap only when content.ImplementsGrid() is true,
            // so this path needs grid content; otherwise the indexer throws KeyNotFoundException.
            this.ApplyGridSpecificTransformations(node, mainControlsMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), gridControlsMap);
			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			this.AddNamespaceToControlNamesAndEvents(node, mainControlsMap, layoutEventsMap, htmlFormNodes);
			// After this call the html elements carry new formId values, so htmlFormNodes keys no
			// longer match them and no step may use that dictionary afterwards.
			this.UpdateHtmlForms(node, htmlFormNodes, processor);
			this.AddInvisibleAttributes(node, content);
		}

		// Deletes the abstract and HTML markup of attribute and action slots that no content node
		// fills.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node,
		Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			// A slot counts as missing when every content node's LayoutSlotName differs from the
			// slot's internal name; with no content nodes, every slot is missing.
			foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode nodeTable in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(nodeTable);
				}
				foreach (XmlNode nodeHTML in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeTable in nodeHTML.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(nodeTable);
					}
				}
			}
			foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode nodeTable in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(nodeTable);
				}
				foreach (XmlNode nodeHTML in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeTable in nodeHTML.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(nodeTable);
					}
				}
			}
			// Removal waits until every search is done, so no node list is altered while it is
			// still being enumerated.
			foreach (XmlNode nodeToRemove in nodesToRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
		}

		// Adds a row holding an invisible section to the first grid table, with one item per
		// invisible attribute followed by one per invisible variable. The content decides which
		// ones are invisible, using the variable slots that the layout places.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> slotNames = GetVariableSlotsInWebForm();
			IEnumerable<string> atts = content.GetInvisibleAttributes(slotNames);
			IEnumerable<string> vars = content.GetInvisibleVariables(slotNames);
			if (!atts.IsEmpty() || !vars.IsEmpty())
			{
				// Without a grid table nothing is added, even when invisible items exist.
				var containerNode = node.SelectSingleNode(".//grid/table");
				if (containerNode != null)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
					foreach (string att in atts)
					{
						sb.Append(WebLayoutHelper.BeginSectionItem());
						sb.Append(WebLayoutHelper.Attribute(att));
						sb.Append(WebLayoutHelper.EndSectionItem());
					}
					foreach (string var in vars)
					{
						sb.Append(WebLayoutHelper.BeginSectionItem());
						sb.Append(WebLayoutHelper.Variable(var));
						sb.Append(WebLayoutHelper.EndSectionItem());
					}
					sb.Append(WebLayoutHelper.EndSection());
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					XmlDocument rowDocument = new XmlDocument();
					rowDocument.LoadXml(sb.ToString());
					// The row is parsed in its own document, so it must be imported into the
					// target document before it can be appended.
					containerNode.AppendChild(containerNode.OwnerDocument.ImportNode(rowDocument.DocumentElement, true));
				}
			}
		}

		// Yields the internal name of each variable node that the stored layout places in the
		// abstract form or in any of its HTML sections. It checks the stored layout, not the node
		// being transformed, and as an iterator it reparses every time the sequence is enumerated.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode webformNode = this.GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(webformNode);
			foreach (LayoutDefinitionVariableNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webformNode.SelectSingleNode(node.VariableXpathSearchExpression) != null
					|| htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(node.VariableHTMLXpathSearchExpression) != null))
				{
					yield return node.InternalName;
				}
			}
		}

		// Every content node transforms the abstract form first, then every HTML section; for
		// example, 2 content nodes and 3 HTML sections give 2 abstract calls and 6 HTML calls.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<Nodes.IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (Nodes.IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, uiElementsNode);
			}
			foreach (var html in htmlFormNodes.Values)
			{
				foreach (Nodes.IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(html, uiElementsNode);
				}
			}
		}

		// Configures the grid element. It renames the grid, sets its collection and row count, and
		// merges ordering, conditions and responsive column counts into its custom properties XML
		// before handling the selection variable.
		private void ApplyGridSpecificTransformations(XmlNode node,
			string gridControlName,
			string gridSDTCollection,
			Dictionary<string, XmlNode> htmlFormNodes,
			string orders,
			string conditions,
			int maxRows,
			bool shouldIncludeRowSelection,
			int columnsExtraSmall,
			int columnsSmall,
			int columnsMedium,
			int columnsLarge,
			Dictionary<string, string> variableNameMap)
		{
			// A missing grid is fatal, and the grid must keep its layout control name until this
			// lookup has run.
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
			{
				throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, base.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
			}
			gridNode.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customPropDoc = new XmlDocument();

			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				// Existing custom properties are XML text stored in an attribute, so variable
				// renaming is done as plain string replacement before the text is parsed.
				string customProp = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> pair in variableNameMap)
				{
					customProp = customProp.Replace(pair.Key, pair.Value);
					// Each key is replaced both raw and with "&" escaped, because the custom
					// properties hold XML text where variable names may appear as "&amp;Name".
					customProp = customProp.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}
				XmlDocument tmpDoc = new XmlDocument();
				tmpDoc.LoadXml(customProp);
                // The four multi_columns_* values come from the content's column counts for each
                // screen size, overwriting any values stored in the layout.
                SetCustomProperty(tmpDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(tmpDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(tmpDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(tmpDoc, "multi_columns_lg", columnsLarge.ToString());

                customPropDoc.InnerXml = tmpDoc.OuterXml;
            }
            else
			{
                // Without stored custom properties the grid starts from an empty Properties root,
                // so SetProperty can append to it.
                customPropDoc.InnerXml = "<Properties></Properties>";
            }

			// Ordering is written only when the orders string is non-empty, but ControlWhere is
			// always written, so an empty conditions string replaces any stored condition.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(customPropDoc, "ControlOrder", orders);
			}
			SetProperty(customPropDoc, "ControlWhere", conditions);
			this.SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);

			// The maxRows value is written as the grid's rows attribute, overwriting any stored
			// value.
			this.SetXmlProperty(gridNode, "rows", maxRows.ToString());

			this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

        // Updates the Value of the Property whose Name text equals propName, or appends a new
        // Property under the first Properties element. An existing Property must already have a
        // Value child.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode nameNode = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            if (nameNode != null)
            {
                nameNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }
            XmlNode propertyNode = customPropDoc.CreateElement("Property");
            XmlNode nameNode2 = customPropDoc.CreateElement("Name");
            nameNode2.InnerText = propName;
            propertyNode.AppendChild(nameNode2);
            XmlNode valueNode = customPropDoc.CreateElement("Value");
            valueNode.InnerText = value;
            propertyNode.AppendChild(valueNode);
            customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
        }

        // With row selection enabled, every placement of the Selected variable is renamed to the
        // content's variable; without it, every placement is removed from the abstract form and
        // the HTML sections.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key includes the "&" prefix, and it is present only when
				// AddControlTransformationsForGrids ran for grid content.
				string varName = variableNameMap[$"&{this.GetVariableNameFromId("Selected")}"];
				bool varFound = false;
				foreach (XmlNode selectedVarNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVarNode.Attributes["attribute"].Value = varName;
					varFound = true;
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVarNode in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVarNode.Attributes["AttID"].Value = varName;
						varFound = true;
					}
				}
				// Row selection was requested but the layout places no Selected variable anywhere,
				// so the grid cannot support it and generation stops.
				if (!varFound)
				{
					throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, base.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode selectedVarNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVarNode.ParentNode.RemoveChild(selectedVarNode);
				}
				foreach (XmlNode html in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVarNode in html.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVarNode.ParentNode.RemoveChild(selectedVarNode);
					}
				}
			}
		}

		// Passes webFormNode as the HTML form processor, so the new HTML sections are registered
		// with it.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Nodes.WebFormNode webFormNode)
		{
			XmlNode node = this.GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			return node.OuterXml;
		}

		// The detail path is a subset of the grid path: there is no grid setup, no slot removal
		// and no invisible row. Auxiliary renames and content transformations still run before
		// control and event renaming, and HTML sections are registered last.
		public void ApplyDetailTransformations(ILayoutContent content,
			IHTMLFormProcessor processor,
			XmlNode node,
			Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			Dictionary<string, string> controlsMap = new Dictionary<string, string>();
			Dictionary<string, string> dummyVariablesMap = new Dictionary<string, string>();
			Dictionary<string, string> variablesMap = new Dictionary<string, string>();
			Dictionary<string, string> auxVariablesMap = new Dictionary<string, string>();

			// The third map from the name-mapping call lands in variablesMap and the second in
			// dummyVariablesMap, so the argument order here differs from the grid path.
			GetControlsAndVariablesTransformationMap(content, controlsMap, dummyVariablesMap, variablesMap, auxVariablesMap);
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxVariablesMap);
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			this.AddNamespaceToControlNamesAndEvents(node, controlsMap, layoutEventsMap, htmlFormNodes);
			this.UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Renames exact matches only: abstract data elements whose attribute equals a key, and
		// HTML gxAttribute elements whose AttID equals a key. Keys and values both carry the "&"
		// prefix, as built by AddControlTransformationsForAuxiliaryVariables.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (var pair in auxiliarVariablesMap)
			{
				foreach (XmlNode varNode in node.SelectNodes($".//data[@attribute=\"{pair.Key}\"]"))
				{
					varNode.Attributes["attribute"].Value = pair.Value;
				}
			}
			foreach (var formNode in htmlFormNodes.Values)
			{
				foreach (var pair in auxiliarVariablesMap)
				{
					foreach (XmlNode varNode in formNode.SelectNodes($".//gxAttribute[@AttID=\"{pair.Key}\"]"))
					{
						varNode.Attributes["AttID"].Value = pair.Value;
					}
				}
			}
		}

		// Replaces layout names with generated ones: controlName and onClickEvent in the abstract
		// form, and eventGX, Event, ControlName and id in each HTML section.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> layoutEventsMap,
			Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				// An XPath starting with "//" searches the whole owning document, whatever node it
				// is called on, so the HTML Form elements in the same document are searched here
				// too.
				foreach (XmlNode controlNode in node.SelectNodes($"//*[@controlName=\"{pair.Key}\"]"))
				{
					WebLayoutHelper.SetProperty(controlNode, "controlName", pair.Value);
				}
			}

			foreach (KeyValuePair<string, string> pair in layoutEventsMap)
			{
				foreach (XmlNode controlNode in node.SelectNodes($"//*[@onClickEvent=\"{pair.Key}\"]"))
				{
					WebLayoutHelper.SetProperty(controlNode, "onClickEvent", pair.Value);
				}
			}

			foreach (XmlNode html in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in layoutEventsMap)
				{
					foreach (XmlNode controlNode in html.SelectNodes($"//*[@eventGX=\"{pair.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(controlNode, "eventGX", pair.Value);
					}
					foreach (XmlNode controlNode in html.SelectNodes($"//*[@Event=\"{pair.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(controlNode, "Event", pair.Value);
					}
				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode controlNode in html.SelectNodes($"//*[@ControlName=\"{pair.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(controlNode, "ControlName", pair.Value);
					}
				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode controlNode in html.SelectNodes($"//*[@id=\"{pair.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(controlNode, "id", pair.Value);
					}
				}
			}
		}

		// Each HTML section's inner XML is handed to the processor, and the returned id replaces
		// formId on the html element that referenced it; for example, formId "3" becomes "12" when
		// the processor returns 12.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (var pair in htmlFormNodes)
			{
				XmlNode htmlNode = node.SelectSingleNode($".//html[@formId=\"{pair.Key}\"]");
				int formId = processor.AddHTMLFormSection(pair.Value.InnerXml);
				htmlNode.Attributes["formId"].Value = formId.ToString();
			}
		}

		// Maps each html element's formId to the Form element with that id in the same document.
		// Two html elements sharing a formId make Dictionary.Add throw, and an id with no matching
		// Form maps to null.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlForms = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				htmlForms.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{htmlNode.Attributes["formId"].Value}\"]"));
			}
			return htmlForms;
		}

		// Rewrites layout event source for the content in four regex passes: control names,
		// variable-dot-property uses, plain variables, then Do calls. The conditional grid slots
		// are stripped last.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> mainControlsMap = new Dictionary<string, string>();
			Dictionary<string, string> simpleVariablesMap = new Dictionary<string, string>();
			Dictionary<string, string> innerControlsMap = new Dictionary<string, string>();
			Dictionary<string, string> methodNameMap;
			// The four-argument overload merges auxiliary variables into simpleVariablesMap, so
			// the plain-variable pass renames them as well.
			GetControlsAndVariablesTransformationMap(content, mainControlsMap, simpleVariablesMap, innerControlsMap);
			methodNameMap = content.GetMethodNameTransformationMap(this);
			// The delimiters on both sides are consumed by each match, so two words sharing one
			// separator are not both matched: in " Grid.Visible " only "Grid" is passed to the
			// evaluator.
			var source = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(mainControlsMap).Evaluator);
			// The "." between the variable and the property is unescaped, so any single character
			// matches there. The property names come from webControlProperties and are matched
			// case-insensitively.
			source = Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(innerControlsMap).Evaluator, RegexOptions.IgnoreCase);
			// This pass runs after the property pass, so variables already handled with a property
			// are matched again only if the evaluator left a "&name" in place.
			source = Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(simpleVariablesMap).Evaluator);
			// The ".+" is greedy and stops only at a line break, so with two quoted names on one
			// line the match runs from the first quote to the last.
			source = Regex.Replace(source, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
			return RemoveUnneededSlots(source, content);
		}

		// Only grid content has conditional slots; other content keeps the source unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
			return eventSource;
		}

		// The "GridHasRowSelection" slot is dropped when the content has no row selection, and the
		// "GridHasGridAssociatedActions" slot is dropped when it has no actions.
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

		// A convenience overload that folds the auxiliary variable renames into variableNameMap
		// and then discards the separate auxiliary map.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// Fills the maps in a fixed order. UserRegion, grid and component names come from the
		// content; auxiliary variables are copied into variableNameMap. Finally, any other named
		// control in the stored layout gets a generated name.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			// Uses Add, so the caller must pass a controlNameMap without a UserRegion key,
			// normally an empty one, or an ArgumentException is thrown.
			controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

			// Add throws when an auxiliary key such as "&Name" is already in variableNameMap, for
			// example one mapped by a component.
			foreach (var pair in auxiliarVariablesMap)
			{
				variableNameMap.Add(pair.Key, pair.Value);
			}

			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			// The abstract and HTML passes only fill names that are not yet mapped, so entries
			// from the content and components take precedence over generated defaults.
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// For grid content, maps the Grid control to the content's grid name and "&Selected" to
		// the content's multirow flag variable, both with "&" prefixes.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap[$"&{this.GetVariableNameFromId("Selected")}"] = $"&{content.GetMultirowIsSelectedVariableName()}";
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (var contentNode in content.GetContentNodes())
			{
				contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Every auxiliary variable maps "&Name" to "&" followed by the content's generated name
		// for it; an existing key is overwritten.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable var in GetAuxiliarVariables())
			{
				variableNameMap[$"&{var.Name}"] = $"&{content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name)}";
			}
		}

		// Every element with a non-empty controlName that is not yet mapped gets the content's
		// generated control name.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			{
				foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
					{
						controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
					}
				}
			}
		}

		// ControlName values get the content's generated name, while ids not yet mapped are
		// prefixed with the parent's internal name.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode html in dynLayoutForm.SelectNodes(".//html"))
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
						// For example, with parent "Orders", an id "Header" maps to
						// "Orders_Header".
						controlNameMap[node.Attributes["id"].Value] = $"{this.Parent.InternalName}_{node.Attributes["id"].Value}";
					}
				}
			}
		}

		// Returns the space-separated CSS classes of the first grid table in the stored layout; a
		// missing table, attribute or class value gives an empty sequence.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode gridNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (gridNode != null && gridNode.Attributes != null && gridNode.Attributes["class"] != null)
			{
				string classes = gridNode.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classes))
				{
					// Splitting on single spaces leaves empty entries for runs of spaces, so those
					// are dropped: "row  item" yields "row" and "item".
					return from c in classes.Split(new char[] { ' ' }) select c.Trim() into c where !string.IsNullOrEmpty(c) select c;
				}
			}
			return System.Linq.Enumerable.Empty<string>();
		}

		// Builds the full name maps for the content and returns the mapped name of the first grid
		// table's controlName.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			var node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			string id = node != null ? node.Attributes["controlName"]?.Value : null;
			Dictionary<string, string> controlsMap = new Dictionary<string, string>();
			Dictionary<string, string> variablesMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(content, controlsMap, variablesMap, varAsControlMap);
			// The indexer throws KeyNotFoundException when the table has no controlName (a null id
			// throws ArgumentNullException) or when its name is not in the map.
			return controlsMap[id];
		}
		// Auxiliary variables are the object's non-standard variables that are not among the
		// layout's last generated variables.
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = this.LastGeneratedVariables();
			{
				// The filter is deferred, so the variables part is read when the sequence is
				// enumerated, but the generated-variable list was captured when this method was
				// called.
				return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
			}
		}

		// Each call parses the web form part again, so callers receive an independent copy that
		// they can edit without touching the stored form; the result is null when there is no user
		// region.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument originalLayoutFormWebFrom = new XmlDocument();
			originalLayoutFormWebFrom.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return originalLayoutFormWebFrom.SelectSingleNode(UserRegionXpathSearchExpression);
		}
		// Sets the Value of the Property whose Name matches propName, or appends a new Property.
		// Both values must be strings, or the casts throw InvalidCastException.
		private static void SetProperty(object doc, object propName, object propValue)
        {
            // The Name is matched anywhere in the document, but new Property elements go under the
            // root, so the document's root element must be Properties.
            XmlNode tmpNode = (XmlNode)((XmlDocument)doc).SelectSingleNode($"//Name[text() = '{propName}']/parent::Property/Value");
            if (tmpNode != null)
            {
                tmpNode.InnerText = (string)propValue;
                return;
            }
            XmlNode propertyNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
            XmlNode nameNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
            nameNode.InnerText = (string)propName;
            propertyNode.AppendChild(nameNode);
            XmlNode valueNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
            valueNode.InnerText = (string)propValue;
            propertyNode.AppendChild(valueNode);
            ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(propertyNode);
        }

		// Creates the attribute when it is missing and otherwise overwrites its value, so callers
		// need not check whether it exists.
		private void SetXmlProperty(XmlNode node, string name, string value)
        {
			XmlAttribute attribute;
			if (node.Attributes[name] == null)
			{
                attribute = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attribute);
			} else
            {
                attribute = node.Attributes[name];
            }
            attribute.Value = value;
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
