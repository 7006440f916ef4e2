/*
 * Builds and transforms the abstract web form XML of a dynamic layout, and serves it to the
 * designer and to panel generation. At design time, GetAbstractWebForm wraps the stored user
 * region table in a multi-form document. That document also carries a section for controls not
 * placed in the region and copies every HTML sub-form the region references. At generation time,
 * each Get…AbstractWebForm method reparses the stored user region. It then builds name maps from
 * an ILayoutContent instance and runs a fixed chain of rewrites on the fresh copy: renames, grid
 * properties, slot removal and HTML sub-form registration. GetMappedSource applies the same maps
 * to event source text with regular expressions. No state is cached between calls: each pass
 * rereads the web form part and the child nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.CustomTypes;
using System.Xml;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using System.Text.RegularExpressions;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using LanviRa.Utils;
using Artech.Architecture.Common.Locations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DynamicLayoutsGeneration;
using Artech.Common.Collections;
using LanviRa.PostExportTransformation;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// These attributes declare the ids the code resolves through GetControlNameFromId,
	// GetVariableNameFromId and GetMethod, such as "UserRegion", "Grid", "GridTable",
	// "UnusedItemsSection", "MainTable" and "Selected". Each carries a name template, some of
	// which embed {InternalName}. Renaming an id here breaks every lookup and XPath expression
	// built from it below.
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalName, "UserRegion")]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalName, "UnusedItemsSection")]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalName, "Grid")]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalName, "GridTable")]
	[VariableDef("Selected", VariableVisibilityType_Enum.ShortInternalName, "Selected_{InternalName}", true) ]
	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ShortInternalName, "MainTable_{InternalName}", false)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'HideMultipleActions({InternalName})'")]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'DisplayPersistentActions({InternalName})'")]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'RefreshGridActions({InternalName})'")]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'DisplaySingleActions({InternalName})'")]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'UpdatePagingControls({InternalName})'")]
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, @"LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.StandardReferenceName, @"Start")]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'U_PagingPrevious({InternalName})'")]
	[MethodDef("UserPagingNext", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'U_PagingNext({InternalName})'")]
	[MethodDef("UserPagingFirst", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'U_PagingFirst({InternalName})'")]
	[MethodDef("Load", MethodType_Enum.Standard, MethodVisibilityType_Enum.StandardReferenceName, @"Load")]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.StandardReferenceName, @"Refresh")]
	[MethodDef("LoadGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'LoadGridState({InternalName})'")]
	[MethodDef("SaveGridState", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'SaveGridState({InternalName})'")]
	[MethodDef("SubGridSearch", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'U_Search({InternalName})'")]
	[MethodDef("HideSingleActions", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'HideSingleActions({InternalName})'")]
	[MethodDef("UserPagingLast", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'U_PagingLast({InternalName})'")]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalReferenceName, @"'ProcessSelection({InternalName})'")]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Shows the Title when one is set and falls back to the base caption when Title is null or
		// empty.
		public override String InternalCaption
		{
			// Example: Title "Orders" gives "Orders", while an empty Title gives whatever
			// base.InternalCaption yields.
			get
			{
				if (String.IsNullOrEmpty(Title))
					return base.InternalCaption;
				else
					return Title;
			}
		}

		// Picks which web form generator is used. The value lives in the node's property bag, its
		// default comes from GetDefaultValue, and IsVisibleProperty keeps it out of the property
		// grid.
		[BaseDesignerNodeVisibleResolver("")]
		[Category(@"Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.GenABSTRACTFORM)]
		[NodePropertyDefinition]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		// Lets the base class resolve a property first and handles only WebFormGenerator itself.
		// Any other unresolved name is treated as an error and throws.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == @"WebFormGenerator")
			{
				// The default follows the model's web form setting: a responsive model gets
				// GenABSTRACTFORM and a non-responsive one gets GenMULTIFORM.
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
				value = (isResponsive ? (WebFormGenerators_Enum.GenABSTRACTFORM) : (WebFormGenerators_Enum.GenMULTIFORM));
				return true;
			}

			// Reached for any property name that neither the base class nor this method resolves,
			// so each new property with a default needs a branch here.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Hides only WebFormGenerator; every other property name is reported as visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
				return false;

			return true;
		}

		#region Object validation

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool success = true;
       
			// Because of &&, ValidateObjectLocation runs only when ValidateComponentsPresence
			// succeeds, so a layout with no components gets just the warning.
			success = success && ValidateComponentsPresence(output) && ValidateObjectLocation(output);
            
			return success;
		}

		// Walks up from the owning object's parent chain, looking for the "DesignerLayouts"
		// folder. It returns true in every case, so a misplaced layout is reported only through
		// the output messages.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject parent = this.FormDesignerPart.KBObject;
			// A null folder means the knowledge base has no such folder, and the location check is
			// skipped entirely.
			Folder designerLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

			if (designerLayoutsFolder != null)
			{
				//Prevent this condition if the KB does not have a folder designerLayout
				while (parent != null)
				{
					if (parent.Key == designerLayoutsFolder.Key)
						break;
					else if (parent.Parent == null)
					{
						string msg = String.Format(
							Messages.LayoutOutsideDesignerLayoutsFolder,
							this.FormDesignerPart.KBObject.Name);
						output.Add(new OutputError(msg, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					}

					parent = parent.Parent;
				}
			}
			
			return true;
		}
        // Warns and fails when the UI elements child is missing or empty. Later steps such as
        // AppendUnusedControlsContent and GetCustomizableContentFields read that child without a
        // null check.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(
					new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}

		#endregion

		// Wraps the layout in a GxMultiForm whose form id 1 holds a main table with two rows. The
		// first row holds the user region and the second holds the unused items section. The
		// copied HTML sub-forms are placed after the closing Form tag.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			XmlNode contentContainerNode;

			sb.Append(@"<GxMultiForm rootId=""1"" version=""html:1.0;layout:10.3.7""><Form id=""1"" type=""layout""><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// This call must come first: it hands back the user region node that both the
			// unused-controls row and the sub-form copy step read. The node is null when the
			// stored form has no user region.
			AppendDynamicLayoutContent(sb, webFormPart, out contentContainerNode);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, webFormPart, contentContainerNode);
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append(@"</detail></Form>");

			// The html elements inside the copied region point to other Form elements by formId,
			// so those Forms are copied in as siblings to keep the references resolvable.
			AppendLayoutsUsedInUserRegion(sb, contentContainerNode);

			sb.Append(@"</GxMultiForm>");

			return sb.ToString();
		}

		// For each html element under the region, appends the OuterXml of the Form whose id equals
		// its formId. A null node means a freshly built region, which has nothing to copy.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
            if (node != null)
            {
                foreach (XmlNode brokenHtml in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={brokenHtml.Attributes["formId"].Value}]").OuterXml);
                }
            }
		}

		// Builds the unused items table. It may add the Selected variable cell, and then lets each
		// layout-definition child append its own controls that are not used in the region.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

			// The Selected variable is offered only for Grid layouts when it is not already
			// placed. That covers two cases: there is no stored region, or the region has neither
			// a data element nor an HTML gxAttribute for it. Example: a Grid layout whose HTML
			// sub-form already holds the variable gets no extra cell.
			bool showSelectedVariable = this.LayoutType == DynamicLayoutTypeEnum.Grid
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)));

			if (showSelectedVariable)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<String, Object> properties = new Dictionary<string, Object>();
				// "None" keeps the variable from getting a visible label in this section.
				properties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, properties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Only children implementing IDynamicLayoutDefinitionNode take part; other UI element
			// children are skipped.
			IEnumerable<BaseDesignerNode> childrenNodes = GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode);

			foreach (IDynamicLayoutDefinitionNode child in childrenNodes)
			{
				child.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Collects, for every html element under the container, the Form in the owner document
		// whose id matches its formId. The result is in document order, and an empty list comes
		// back when the container is null.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> forms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode brokenHtml in contentContainer.SelectNodes(".//html"))
				{
					forms.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{brokenHtml.Attributes["formId"].Value}\"]"));
				}
			}
			return forms;
		}

        // Matches abstract-form data elements bound to the Selected variable; the attribute value
        // carries a leading "&".
        public string SelectedVariableXpathSearchExpression
		{
			get { return $@".//data[@attribute=""&{GetVariableNameFromId("Selected")}""]"; }
		}

		// Matches HTML sub-form gxAttribute elements bound to the Selected variable, again using
		// the "&"-prefixed name.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get { return $@".//gxAttribute[@AttID=""&{GetVariableNameFromId("Selected")}""]"; }
		}

		// Locates the user region table by its resolved control name; GetDynamicLayoutWebFormRoot
		// and AppendDynamicLayoutContent both depend on it.
		public string UserRegionXpathSearchExpression
		{
			get { return $@".//table[@controlName=""{GetControlNameFromId("UserRegion")}""]"; }
		}

		public string GridXpathSearchExpression
		{
			get { return $@".//grid[@controlName=""{GetControlNameFromId("Grid")}""]"; }
		}

		// Copies the stored user region as-is when it exists, and otherwise writes a default empty
		// region. For Grid layouts the default region holds a grid that wraps an empty GridTable.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument srcDoc = new XmlDocument();
			// Parses the part's editable content into a separate document, so the design-time
			// output never changes the stored form.
			srcDoc.LoadXml(webFormPart.EditableContent);

			node = srcDoc.SelectSingleNode(this.UserRegionXpathSearchExpression);

			if (node != null)
			{
				// A stored Grid layout must keep its grid inside the user region; without it the
				// later grid transformations would have no target, so this fails early.
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}

				sb.Append(node.OuterXml);
			}
			else
			{
				// This branch leaves the out node null, which downstream code reads as "no stored
				// content".
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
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
		
		// Returns an empty string for the non-abstract web form.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		// Iterator: a Grid layout yields one Boolean variable with id "Selected", while other
		// layouts yield nothing. The variable is built only when the sequence is enumerated.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable variable = new Variable(varPart);
                FormVariable selectedProperty = new FormVariable(variable, "Selected");

                variable.Type = eDBType.Boolean;

                yield return selectedProperty;
            }
		}
		
		// Produces default event bodies. Grid-only events get a stub line in Grid layouts and null
		// otherwise. Start and Refresh always get a placeholder comment naming the method type.
		// Load gets one only in Grid layouts, and any other id goes to the base class.
		public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			switch ((string)method.InternalId)
			{
				case "UserPagingFirst":
				case "UserPagingLast":
				case "UserPagingNext":
				case "UserPagingPrevious":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "DisplayPersistentActions":
				case "DisplayMultipleActions":
				case "DisplaySingleActions":
				case "HideMultipleActions":
				case "HideSingleActions":
				case "UpdatePagingControls":
				case "LoadGridState":
				case "SaveGridSettings":
				case "SaveGridState":
				case "RefreshGridPanelActions":
				case "SubGridSearch":
					{
						if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						{
							return @"// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
						}
						else
						{
							return null;
						}
					}

				case "Start":
				case "Refresh":
					{
						// Example: a method whose MethodType is Standard yields the placeholder
						// text with "Standard" inserted at {0}.
						return String.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}

				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
					{
						return String.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					else
					{
						return null;
					}

				default:
					return base.GetMethod(method);
			}
		}



		// Parses the owning object's events source and collects the generated events keyed by
		// their MethodDefAttribute. It returns the source of the first one whose InternalId equals
		// eventId, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			var eventsPart = FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>();
			var parsedEventLines = CodeFragment.GetParsedEventLines(eventsPart.Source);
			var storedEvents = GetEventsPartGeneratedEvents(parsedEventLines);

			MethodDefAttribute selectedEvent = storedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);

			if (selectedEvent != null)
			{
				return storedEvents[selectedEvent].Source;
			}

			return null;
		}

		// No method declared here takes parameters, so none are reported.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-supplied parameters are never kept for these methods.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Lists the InternalName of every UI element child in child order; these names are the
		// fields a user can customize.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> childrenInternalNames = new List<string>();

			foreach (BaseDesignerNode child in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				childrenInternalNames.Add(child.InternalName);
			}

			return childrenInternalNames;
		}

		#region GridAbstractForm generation

		// Returns the first event node whose MethodName matches, or null. Unlike
		// GetLayoutDefinitionEventNodes, it expects the events child to exist.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// Returns an empty sequence when there is no events child. Otherwise it returns the
		// children that are LayoutDefinitionEventNode, lazily cast.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();

			if (eventsNode == null)
				return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		// Reparses the stored user region, so every call transforms a fresh copy. It returns the
		// rewritten region table's XML, while the HTML sub-forms are handed to the processor.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return node.OuterXml;
		}

		// The order matters. HTML forms are gathered while their formIds still match the layout's,
		// and all maps are built before any rename. The grid is renamed with the mapped grid name,
		// which exists only when the content implements a grid, or the dictionary lookup throws.
		// Sub-forms are registered only after every rename, and the invisible-controls row is
		// appended last.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<String, String> controlNameMap = new Dictionary<String, String>();
			Dictionary<String, String> variableNameMap = new Dictionary<String, String>();
			Dictionary<String, String> varAsControlNameMap = new Dictionary<String, String>();
			Dictionary<String, String> auxiliarVariablesMap = new Dictionary<String, String>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }
        // Drops the abstract and HTML elements of attribute blocks and actions that no content
        // node fills. A block counts as filled when some content node's LayoutSlotName equals its
        // InternalName. Example: slots {"A1"} against blocks A1 and A2 removes A2's tables, and
        // empty content removes every block.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<String, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			Func<LayoutDefinitionAttributesNode, bool> attblockpredicate = atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName);
			Func<LayoutDefinitionActionNode, bool> actionpredicate = atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName);

			// Matches are gathered first and removed afterwards, so nodes are not deleted from the
			// lists while those lists are being enumerated.
			List<XmlNode> nodesToRemove = new List<XmlNode>();

			foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(attblockpredicate))
			{
				foreach (XmlNode brokenAttributes in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add(brokenAttributes);
				}

				foreach (XmlNode brokenHtml in htmlFormNodes.Values)
				{
					foreach (XmlNode brokenAttributes in brokenHtml.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(brokenAttributes);
					}
				}
			}

			foreach (LayoutDefinitionActionNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(actionpredicate))
            {
				foreach (XmlNode brokenAttributes in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add(brokenAttributes);
				}

				foreach (XmlNode brokenHtml in htmlFormNodes.Values)
				{
					foreach (XmlNode brokenAttributes in brokenHtml.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(brokenAttributes);
					}
				}
            }

			foreach (XmlNode brokenNode in nodesToRemove)
			{
				brokenNode.ParentNode.RemoveChild(brokenNode);
			}
		}

        // Appends one extra row to the grid's table. The row holds a "Section_Invisible" section
        // listing the attributes and variables the content marks invisible. Nothing is added when
        // both lists are empty or the node has no grid table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// The slots are read from the stored layout, not from the node being transformed, so
			// they use layout-side internal names.
			IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
			IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
			IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

			if (invisibleAttributes.IsEmpty() && invisibleVariables.IsEmpty())
			{
				return;
			}

			XmlNode tableNode = node.SelectSingleNode(".//grid/table");
			if (tableNode == null)
			{
				return;
			}

			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (string attribute in invisibleAttributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(attribute));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			foreach (string variable in invisibleVariables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(variable));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The row is built as text and parsed on its own, then imported, because the target
			// node belongs to a different document.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(sb.ToString());

			tableNode.AppendChild(tableNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

		// Yields the internal name of each variable node that is placed either in the stored
		// region or in any of its HTML sub-forms.
		private IEnumerable<String> GetVariableSlotsInWebForm()
		{
			XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
			Dictionary<String, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);

			foreach (LayoutDefinitionVariableNode variableNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
					|| htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
				{
					yield return variableNode.InternalName;
				}
			}
		}

        // Runs every content node over the abstract region first, and then over each HTML sub-form
        // in turn.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<String, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, uiElementsNode);
			}

			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
				}
			}   
        }

		// Throws when the grid is missing, then sets its control name, its optional SDT
		// collection, its custom properties and its row count. Finally it updates or removes the
		// Selected variable according to shouldIncludeRowSelection.
		private void ApplyGridSpecificTransformations(XmlNode node, String gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, String orders, String conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
		{
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

			if (gridNode == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
				FormDesignerPart.KBObject.Name,
				GetControlNameFromId("Grid")));
			}

			gridNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customPropDoc = new XmlDocument();
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				// The custom properties are an XML document stored as text in one attribute; when
				// absent, an empty Properties root is started instead.
				string customPropertiesXml = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

				// replace variables tranformed before applying the changes,
				// otherwise documents produced by the tranformation might over write
				// properties added by previous tranformations
				foreach (var entry in variableNameMap)
				{
					// Example: the map entry "&A" → "&B" replaces "&A" with "&B" and "&amp;A" with
					// "&amp;B", covering both the raw and the escaped spellings.
					customPropertiesXml = customPropertiesXml.Replace(entry.Key, entry.Value);
					// replace xml encoded variable names also
					customPropertiesXml = customPropertiesXml.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
				}

				XmlDocument transTransformedPropertiesDoc = new XmlDocument();
				transTransformedPropertiesDoc.LoadXml(customPropertiesXml);
				// The four responsive column counts are added or overwritten after the renames, so
				// the renames cannot clobber them.
				SetCustomProperty(transTransformedPropertiesDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(transTransformedPropertiesDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(transTransformedPropertiesDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(transTransformedPropertiesDoc, "multi_columns_lg", columnsLarge.ToString());

				//get back the forst document updated with transformation
				customPropDoc.InnerXml = transTransformedPropertiesDoc.OuterXml;
			}
			else
				customPropDoc.InnerXml = "<Properties></Properties>";


			// ControlOrder is written only for a non-empty orders string, while ControlWhere is
			// written even when conditions is null or empty.
			if (!String.IsNullOrEmpty(orders))
			{
				SetProperty(customPropDoc, "ControlOrder", orders);
			}

			SetProperty(customPropDoc, "ControlWhere", conditions);
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropDoc.OuterXml);

			// The row count is written as a plain attribute on the grid element, created if it is
			// missing.
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Updates the Value of an existing Property whose Name equals propName, or appends a new
		// Property under the first Properties element. The prepared element is only used in the
		// append case.
		private void SetCustomProperty(XmlDocument customPropDoc, String propName, String value)
		{
			XmlNode nameNode;
			XmlNode valueNode;
			XmlNode nodeProp;

			nodeProp = customPropDoc.CreateElement("Property");
			nameNode = customPropDoc.CreateElement("Name");
			nameNode.InnerText = propName;
			valueNode = customPropDoc.CreateElement("Value");
			valueNode.InnerText = value;
			nodeProp.AppendChild(nameNode);
			nodeProp.AppendChild(valueNode);

			XmlNode existingPropNode = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
			if (existingPropNode != null)
			{
				existingPropNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
				return;
			}

			customPropDoc.SelectSingleNode("//Properties").AppendChild(nodeProp);
		}


        // With row selection on, every abstract and HTML reference to the layout's Selected
        // variable is renamed to the mapped instance name, and finding none throws. With it off,
        // every such reference is removed. The map key is the "&"-prefixed layout name added by
        // AddControlTransformationsForGrids.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				string selectedVariableName = variableNameMap[$"&{GetVariableNameFromId("Selected")}"];

				bool selectedVariableFound = false;
				foreach (XmlNode selectNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectNode.Attributes["attribute"].Value = selectedVariableName;
					selectedVariableFound = true;
				}
				foreach (XmlNode htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectHtmlNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectHtmlNode.Attributes["AttID"].Value = selectedVariableName;
						selectedVariableFound = true;
                    }
                }

				if (!selectedVariableFound)
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
                foreach (XmlNode selectNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectNode.ParentNode.RemoveChild(selectNode);
                }

				foreach (XmlNode htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode selectHtmlNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectHtmlNode.ParentNode.RemoveChild(selectHtmlNode);
					}
				}
            }
		}

		// Detail counterpart of GetGridAbstractWebForm. It transforms a fresh copy of the stored
		// region and passes webFormNode as the HTML form processor.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

			return node.OuterXml;
		}

		// Same chain as the grid path minus the grid, slot-removal and invisible-controls steps.
		// Sub-form registration still runs last, after every rename.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<String, String> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			Dictionary<String, String> controlNameMap = new Dictionary<String, String>();
			Dictionary<String, String> variableNameMap = new Dictionary<String, String>();
			Dictionary<String, String> varAsControlNameMap = new Dictionary<String, String>();
			Dictionary<String, String> auxiliarVariablesMap = new Dictionary<String, String>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Rewrites exact matches of each auxiliary variable key, in its "&Name" form, in abstract
		// data attributes and HTML gxAttribute AttIDs.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<String, XmlNode> htmlFormNodes, Dictionary<String, String> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> item in auxiliarVariablesMap)
			{
				foreach (XmlNode dataNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", item.Key)))
				{
					dataNode.Attributes["attribute"].Value = item.Value;
				}

				foreach (XmlNode htmlNode in htmlFormNodes.Values)
				{
					foreach (XmlNode gxAttNode in htmlNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", item.Key)))
					{
						gxAttNode.Attributes["AttID"].Value = item.Value;
					}
				}
			}
		}

        // Applies the control-name map to abstract controlName attributes and the event map to
        // onClickEvent. In each HTML sub-form it then rewrites eventGX and Event with the event
        // map, and ControlName and id with the control-name map.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<String, String> layoutEventsMap, Dictionary<String, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> controlNameMapItem in controlNameMap)
			{
				foreach (XmlNode controlNameNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", controlNameMapItem.Key)))
				{
					WebLayoutHelper.SetProperty(controlNameNode, "controlName", controlNameMapItem.Value);
				}
			}

			foreach (KeyValuePair<string, string> layoutEventsMapItem in layoutEventsMap)
			{
				foreach (XmlNode eventNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", layoutEventsMapItem.Key)))
				{
					WebLayoutHelper.SetProperty(eventNode, "onClickEvent", layoutEventsMapItem.Value);
				}
			}

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
				foreach (KeyValuePair<string, string> layoutEventsMapItem in layoutEventsMap)
				{
					foreach (XmlNode eventNode in htmlFormNode.SelectNodes($"//*[@eventGX=\"{layoutEventsMapItem.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(eventNode, "eventGX", layoutEventsMapItem.Value);
					}
					foreach (XmlNode eventNode in htmlFormNode.SelectNodes($"//*[@Event=\"{layoutEventsMapItem.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(eventNode, "Event", layoutEventsMapItem.Value);
					}
				}

				foreach (KeyValuePair<string, string> controlNameMapItem in controlNameMap)
                {
                    foreach (XmlNode cn in htmlFormNode.SelectNodes($"//*[@ControlName=\"{controlNameMapItem.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(cn, "ControlName", controlNameMapItem.Value);
                    }
                }

				foreach (KeyValuePair<string, string> controlIdMapItem in controlNameMap)
				{
					foreach (XmlNode controlIdNode in htmlFormNode.SelectNodes($"//*[@id=\"{controlIdMapItem.Key}\"]"))
					{
						WebLayoutHelper.SetProperty(controlIdNode, "id", controlIdMapItem.Value);
					}
				}
			}
		}

        // Registers each sub-form's inner XML with the processor and writes the returned id back
        // into the matching html element. Example: formId "3" registered as section 7 becomes "7".
        // It must run last, since it looks html elements up by their original formId.
        private void UpdateHtmlForms(XmlNode node, Dictionary<String, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> item in htmlFormNodes)
			{
				XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + item.Key + "\"]");

				int formId = processor.AddHTMLFormSection(item.Value.InnerXml);
				htmlNode.Attributes["formId"].Value = formId.ToString();
			}
		}

		// Maps each html element's formId to its Form element. Two html elements sharing one
		// formId make Add throw.
		private Dictionary<String, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<String, XmlNode> nodes = new Dictionary<String, XmlNode>();
			foreach (XmlNode brokenHtml in node.SelectNodes(".//html"))
			{
				nodes.Add(brokenHtml.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{brokenHtml.Attributes["formId"].Value}\"]"));
			}
			return nodes;
		}

		// Rewrites event source for one instance with the maps from
		// GetControlsAndVariablesTransformationMap and the content's method map. The passes run in
		// order: words between non-word characters, "&var.property" control-variable uses
		// (case-insensitive), plain "&var" names, and Do calls on quoted subroutine names.
		// Grid-only conditional slots are then dropped.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<String, String> controlNameMap;
			Dictionary<String, String> variableNameMap;
			Dictionary<String, String> controlVariableMap;
			Dictionary<String, String> methodNameMap;
			String mappedSource;

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			controlVariableMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, controlVariableMap);

            methodNameMap = content.GetMethodNameTransformationMap(this);

			mappedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

			mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(controlVariableMap).Evaluator, RegexOptions.IgnoreCase);

			mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
			mappedSource = RemoveUnneededSlots(mappedSource, content);
			
			return mappedSource;
		}

		// Non-grid content returns the source unchanged, and grid content goes through the grid
		// slot removal.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (!content.ImplementsGrid())
			{
				return eventSource;
			}
			else
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}
		}

		// Example: a grid with row selection but no actions keeps the "GridHasRowSelection" slot
		// and loses only "GridHasGridAssociatedActions".
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string result;
			if (!content.HasRowSelection())
			{
				result = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventSource);
			}
			else
			{
				result = eventSource;
			}
			if (!content.HasActions())
			{
				result = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result);
			}
			return result;
		}

		// Overload for callers that don't need the auxiliary variable map; that map is still
		// filled and merged into variableNameMap.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
		{
			Dictionary<String, String> auxiliarVariablesMap = new Dictionary<String, String>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		// Fills the maps in a fixed order: the user region, the grid, the content children and the
		// auxiliary variables. After those come fallbacks for every control name in the stored
		// abstract and HTML forms. Fallbacks skip names already present, so explicit mappings win.
		// The Add calls throw on duplicates, so the maps must start empty.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap, Dictionary<String, String> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (KeyValuePair<string, string> auxiliarEntry in auxiliarVariablesMap)
            {
				// Auxiliary entries go into the variable map through Add, so a key already set by
				// a content child makes this throw.
				variableNameMap.Add(auxiliarEntry.Key, auxiliarEntry.Value);
			}

			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// Only grid content gets the grid control mapping and the "&"-prefixed Selected variable
		// mapping that UpdateMultirowSelectVariable later reads.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap[$"&{GetVariableNameFromId("Selected")}"] = $"&{content.GetMultirowIsSelectedVariableName()}";
			}
		}

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			
			foreach (IDynamicLayoutContentNode childrenNode in content.GetContentNodes())
			{
				childrenNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

        // Maps each auxiliary variable from "&Name" to "&" plus the content's generated name for
        // that id.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Jalnora.Genexus.Common.Variable var in GetAuxiliarVariables())
			{
				variableNameMap[$"&{var.Name}"] = $"&{content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name)}";
			}
		}

        // Covers every non-empty controlName in the stored region that is not mapped yet, asking
        // the content for the generated name.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode cnode in dynLayoutForm.SelectNodes($"//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(cnode.Attributes["controlName"].Value))
				{
                    controlNameMap[cnode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(cnode.Attributes["controlName"].Value);
				}
			}
		}

		// HTML ControlName attributes get generated names from the content, while id attributes
		// get the parent's internal name as a prefix. Example: parent "P" and id "btn" give
		// "P_btn".
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode cnode in dynLayoutForm.SelectNodes($"//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(cnode.Attributes["ControlName"].Value))
					{
						controlNameMap[cnode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(cnode.Attributes["ControlName"].Value);
					}
				}

				foreach (XmlNode cnode in dynLayoutForm.SelectNodes($"//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(cnode.Attributes["id"].Value))
					{
						controlNameMap[cnode.Attributes["id"].Value] = Parent.InternalName + "_" + cnode.Attributes["id"].Value;
					}
				}
			}
		}

        #endregion

        // Returns the space-separated CSS classes on the stored grid's table with blanks dropped.
        // Example: "a  b" yields "a" and "b". It returns an empty sequence when there is no table
        // or class attribute.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode rootNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if (rootNode != null && rootNode.Attributes != null && rootNode.Attributes["class"] != null)
            {
                string classes = rootNode.Attributes["class"].Value;
                if (!String.IsNullOrEmpty(classes))
                {
                    return classes.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
                }
            }

            return System.Linq.Enumerable.Empty<string>();
        }


		// Looks up the mapped name of the grid table's controlName. The attribute must exist and
		// be mapped, since a null or unknown key makes the final dictionary lookup throw.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string found = null;
			
			Dictionary<String, String> controlNameMap;
			Dictionary<String, String> variableNameMap;
			Dictionary<String, String> controlVariableMap;

			XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

			if (node != null)
			{
				XmlAttribute foundAttr = node.Attributes["controlName"];
				if (foundAttr != null)
				{
					found = foundAttr.Value;
				}
			}

			controlNameMap = new Dictionary<String, String>();
			variableNameMap = new Dictionary<String, String>();
			controlVariableMap = new Dictionary<String, String>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, controlVariableMap);

			return controlNameMap[found];
		}
		// Auxiliary variables are the object's non-standard variables that are not among those
		// last generated by the layout.
		public IEnumerable<Jalnora.Genexus.Common.Variable> GetAuxiliarVariables()
		{
			var layoutGeneratedVariables = LastGeneratedVariables();
			return FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && var.IsStandard == false);
		}

		// Parses the stored web form anew on each call and returns its user region table, or null
		// when there is none. Callers can therefore mutate the result without touching the stored
		// part.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument dynamicLayoutFormDoc = new XmlDocument();
			dynamicLayoutFormDoc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return dynamicLayoutFormDoc.SelectSingleNode(UserRegionXpathSearchExpression); 
        }

        // Sets or appends a Name/Value Property under the document's root Properties element; the
        // arguments are cast, so it needs an XmlDocument and strings.
        private static void SetProperty(Object doc, Object propName, Object propValue)
		{
			XmlNode nameNode;
			XmlNode valueNode;
			XmlNode nodeProp;

			nodeProp = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
			nameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
			valueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
			nameNode.InnerText = (string)propName;
			valueNode.InnerText = (string)propValue;
			nodeProp.AppendChild(nameNode);
			nodeProp.AppendChild(valueNode);


			XmlNode propNode = ((XmlDocument)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

			if (null == propNode)
			{
				((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(nodeProp);
				return;
			}

			propNode.InnerText = (string)propValue;
		}

		// Creates the attribute when it is missing, then assigns the value in both cases.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
            if (node.Attributes[name] == null)
            {
                XmlAttribute variableAttribute = (node.OwnerDocument.CreateAttribute(name));
                node.Attributes.Append(variableAttribute);
            }

            node.Attributes[name].Value = value;
		}

        public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
