/*
 * Builds and applies a designer layout for web panels, either as a plain region or as a grid,
 * depending on LayoutType. Validation requires UI element children and warns when the object sits
 * outside the DesignerLayouts folder. GetAbstractWebForm wraps the object's user region table in a
 * main table and adds an unused-items section. When the layout is applied to content, the grid and
 * detail paths each re-read the user region from the object's web form part and build name maps
 * with GetControlsAndVariablesTransformationMap. They then rewrite controls, variables, events and
 * linked HTML forms, and finally register each HTML form with the processor, which returns a new
 * form id. GetMappedSource applies the same maps to event source text through regular expressions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DynamicValue;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Services.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Utils.PropertiesDefinition;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The template names in these attributes contain {InternalName}, so each layout instance gets
	// its own control, variable and subroutine names. GetMethod below switches on the same ids to
	// decide which declared methods receive generated placeholder bodies.
	[MethodDef("Load", MethodType_Enum.Static, MethodVisibilityType_Enum.Parts, "Load", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Programming_Interface, "UnusedItemsSection", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'U_PagingFirst({InternalName})'", true)]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Programming_Interface, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Programming_Interface, "GridTable", true)]
	[ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Master_Page_Variable, "MainTable_{InternalName}", false)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Programming_Interface, "UserRegion", true)]
	[MethodDef("Refresh", MethodType_Enum.Static, MethodVisibilityType_Enum.Parts, "Refresh", true)]
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(global::LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'ProcessSelection({InternalName})'", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Master_Page_Variable, "Selected_{InternalName}", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'LoadGridState({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'SaveGridState({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("Start", MethodType_Enum.Static, MethodVisibilityType_Enum.Parts, "Start", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'U_Search({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Instance, MethodVisibilityType_Enum.EventsLogic, "'DisplayPersistentActions({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			// The Title property wins when it has any text; a null or empty Title falls back to
			// the base caption.
			get
			{
                if (string.IsNullOrEmpty(this.Title))
                {
                    return base.InternalCaption;
                }
                return this.Title;
			}
		}
		
		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.Responsive)]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public WebFormGenerators_Enum WebFormGenerator
		{
			// The property bag key "WebFormGenerator" must match the literal tested in
			// GetDefaultValue and IsVisibleProperty, or the default and the hiding stop applying
			// to this property.
			get { return base.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { this.SetPropertyValue("WebFormGenerator", value); }
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The base resolver is consulted first, so only properties it cannot resolve reach the
			// cases below.
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				// The default follows the model's web form defaults: a responsive model yields
				// Responsive, otherwise Absolute, regardless of the DefaultValue attribute on the
				// property.
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model); 
				value = isResponsive ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Absolute;
				return true;
			}

			// Any property name that neither the base nor this method resolves raises an
			// exception, so every new property without a base default needs its own case here.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only WebFormGenerator is hidden; every other property name reports visible.
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}

            return true;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The && short-circuits, so the folder check only runs when components are present.
			// ValidateObjectLocation only adds a warning and returns true, so the result rests on
			// the components check alone.
			return (ValidateComponentsPresence(output) && ValidateObjectLocation(output));
		}

		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject currentObject = this.FormDesignerPart.KBObject;
			// When the model has no DesignerLayouts folder, the location check is skipped entirely
			// and nothing is reported.
			Folder designerLayoutsFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (designerLayoutsFolder != null)
			{
				// Walks up the parent chain until it meets the folder's key. Reaching null means
				// the object is not nested anywhere below DesignerLayouts, at any depth.
				while (currentObject != null && currentObject.Key != designerLayoutsFolder.Key)
				{
					currentObject = currentObject.Parent;
				}

				if (currentObject == null)
				{
					// Reported as a warning, so generation can still proceed for a layout stored
					// elsewhere.
					output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
				}
			}

			return true;
		}

		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElements = base.GetChildByType<LayoutDefinitionUIElementsNode>();
			// A missing UI elements node and an empty one are treated alike: both are an error and
			// fail validation.
			if (uiElements == null || uiElements.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			
			return true;
		}
		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The result is a multi-form document. Form 1 holds a main table with two rows, the
			// user region and then the unused-items section. Any HTML forms referenced from the
			// user region follow the detail form as sibling Form elements.
			StringBuilder sb = new StringBuilder();
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			XmlNode node;
			// node receives the user region parsed from the web form part, or null when it has
			// none. The unused-items section and the HTML form copying below both depend on it, so
			// this call must come first.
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
			AppendLayoutsUsedInUserRegion(sb, node);
			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			//If the object contains HTML Forms, get those forms and add them to the webform.
			if (node != null)
			{
				// Each html element inside the user region names a Form by its formId attribute.
				// That Form is looked up in the same parsed document and copied whole into the
				// output.
				foreach (XmlNode layout in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + layout.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			// The section always opens a table and a single row, even when no cell is added to it.
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			
			List<XmlNode> htmlForms = this.GetHtmlForms(contentContainer);

			// For a grid layout, the Selected variable is placed here only when it is not already
			// used in the layout. For example, with no user region it is always added. With a user
			// region, it is added only if neither the abstract form nor any linked HTML form
			// references it.
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> varProps = new Dictionary<string, object>();
				// The variable is emitted without a label.
				varProps["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

            LayoutDefinitionUIElementsNode uiNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
			// Only children implementing IDynamicLayoutDefinitionNode take part. Each one appends
			// its own unused controls, given the user region and the HTML forms found in it.
			IEnumerable<BaseDesignerNode> nodes = uiNode.Children.Where(node => node is IDynamicLayoutDefinitionNode);
               
			foreach (IDynamicLayoutDefinitionNode component in nodes)
			{
				component.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

            sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			// The result keeps the order of the html elements and is empty when there is no user
			// region.
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode layout in contentContainer.SelectNodes(".//html"))
				{
					// Unlike AppendLayoutsUsedInUserRegion, the id here is quoted in the XPath
					// predicate.
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + layout.Attributes["formId"].Value + "\"]"));
				}
			}
			return htmlForms;
		}
	
		public string SelectedVariableXpathSearchExpression
		{
			// In the abstract form a variable is referenced as data/@attribute with a leading
			// ampersand. If the Selected name resolves to Selected_Orders, this matches
			// attribute="&Selected_Orders".
			get { return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; }
		}

		public string SelectedVariableHTMLXpathSearchExpression
		{
			// The HTML form counterpart: there the same variable appears as the AttID of a
			// gxAttribute element.
			get { return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; }
		}

		public string UserRegionXpathSearchExpression
		{
			// Locates the user region table by the layout-specific control name. Every read of the
			// layout's content starts from this table.
			get { return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]"; }
		}

		public string GridXpathSearchExpression
		{
			get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
		}

		// If the web form part already has a user region, it is copied verbatim. A grid layout
		// must then contain its grid, or an exception is raised. Otherwise an empty responsive
		// user region is emitted, holding an empty grid with the GridTable for grid layouts, and
		// node stays null.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument tempDoc = new XmlDocument();
            tempDoc.LoadXml(webFormPart.EditableContent);

			node = tempDoc.SelectSingleNode(UserRegionXpathSearchExpression);
			if (node != null)
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}
				sb.Append(node.OuterXml);
				return;
			}

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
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
		#endregion

		#region IWebFormGenerator Members
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Only the abstract web form carries content; this generator yields an empty form.
			return string.Empty;
		}
		#endregion

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Lazily yields one Boolean variable bound to the Selected id for grid layouts, and
			// nothing for other layout types.
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "Selected");
			}
		}

		#endregion
		
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodName = method.InternalId;
			// Start and Refresh always get placeholder comment text. Load gets it only for grids.
			// The grid action and paging ids get a stub only for grids and null otherwise. Any
			// other id falls through to the base implementation.
			switch (methodName)
			{
				case "Start":
				case "Refresh":
					{
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}

				case "Load":
					{
						if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						{
							return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
						}
						return null;
					}

				case "HideMultipleActions":
				case "HideSingleActions":
				case "DisplaySingleActions":
				case "DisplayPersistentActions":
				case "UserPagingPrevious":
				case "MultirowItemSelectedSubroutine":
				case "RefreshGridPanelActions":
				case "UserPagingNext":
				case "UserPagingLast":
				case "UserPagingFirst":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "DisplayMultipleActions":
				case "UpdatePagingControls":
				case "SubGridSearch":
				case "UMultirowItemSelected":
					{
						if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						{
							return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
						}
						return null;
					}

				default:
					{
						return base.GetMethod(method);
					}
			}
		}

		public string GetStandardEventNameSourceFromId(string eventId)
		{
			// Parses the events part source into event lines and lets the base class match them to
			// generated events. The source of the first event whose InternalId equals eventId is
			// returned, or null when none matches.
			var eventMethods = base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source));

			var eventMethod = eventMethods.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (eventMethod != null)
			{
				return eventMethods[eventMethod].Source;
			}
			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are generated for any method of this layout.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// User-entered parameters are never kept for these methods.
			return false;
		}

		public override List<string> GetCustomizableContentFields()
		{
			List<string> identifiers = new List<string>();
			// Returns the internal name of every UI element child, in child order. This assumes
			// the UI elements node exists.
			foreach (BaseDesignerNode component in base.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				identifiers.Add(component.InternalName);
			}

			return identifiers;
		}

		#region Method Helpers

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Returns the first event child whose MethodName matches, or null. Unlike
			// GetLayoutDefinitionEventNodes below, it needs the events node to exist.
			return base.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault	(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventNode = base.GetChildByType<LayoutDefinitionEventsNode>();
			
			// A missing events node yields an empty sequence instead of failing.
			if (eventNode == null)
				return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();

			return eventNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
 		}
		
		#endregion

		#region Abstract Form Transformations
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			// Each call parses a fresh copy of the user region, so the transformations below
			// change only that copy and never the web form part itself.
			XmlNode node = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			return node.OuterXml;
		}

        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
		    // HTML forms are collected before any renaming, keyed by their current formId values.
		    var htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNamesMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNamesMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            // Fills the control, variable and auxiliary variable maps from the content.
            // varAsControlNamesMap is built but not used on this path.
            GetControlsAndVariablesTransformationMap(content, controlNamesMap, variablesMap, varAsControlNamesMap, auxiliarVariablesMap);
	
			// The grid's layout control name is looked up in the control map. That entry is added
			// only when the content implements a grid, so non-grid content makes the indexer throw
			// here.
			ApplyGridSpecificTransformations(node, controlNamesMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variablesMap, content.GetDataSelector(), content.GetDataSelectorParameters());
		    
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
		
			//Apply all grid child transformations.
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            // Removal of unfilled slots runs after the instance transformations. The renaming pass
            // runs later still, so both steps can still match layout-side names.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			
			AddNamespaceToControlNamesAndEvents(node, controlNamesMap, layoutEventsMap, htmlFormNodes);

		    // HTML forms are registered only after all renaming, because their inner XML is handed
		    // to the processor at that point.
		    UpdateHtmlForms(node, htmlFormNodes, processor);
			
		    // Invisible attributes go last and are appended to the first grid table of the
		    // transformed node.
		    AddInvisibleAttributes(node, content);
        }
		
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            // Remove all attributes/actions that don't have a matching UI Element.
            LayoutDefinitionUIElementsNode uiNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> nodesToRemove = new List<XmlNode>();

            // A slot counts as unfilled when no content node has its InternalName as
            // LayoutSlotName. For example, with attribute slots A and B and content filling only
            // A, every element matched by B's search expressions is removed.
            foreach (LayoutDefinitionAttributesNode att in uiNode.GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode nodeAttribute in node.SelectNodes(att.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(nodeAttribute);
                }
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeAttribute in htmlForm.SelectNodes(att.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(nodeAttribute);
					}
				}
            }

            // Action slots follow the same rule, using the action's own search expressions for the
            // abstract form and for the HTML forms.
            foreach (LayoutDefinitionActionNode act in uiNode.GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode nodeAttribute in node.SelectNodes(act.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(nodeAttribute);
                }
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeAttribute in htmlForm.SelectNodes(act.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add(nodeAttribute);
					}
				}
            }

            // Matches are gathered first and removed here, so no node list is being walked while
            // the document changes.
            foreach (XmlNode node2 in nodesToRemove)
            {
                // Remove the current node.
                node2.ParentNode.RemoveChild(node2);
            }
        }

        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // The names of variable slots actually present in the layout decide which attributes
            // and variables the content reports as invisible.
            var variableSlots = this.GetVariableSlotsInWebForm();
            IEnumerable<string> hiddenControls = content.GetInvisibleAttributes(variableSlots);
            IEnumerable<string> visibleControls = content.GetInvisibleVariables(variableSlots);

            // When both lists are empty, no invisible section is added at all.
            if (Jalnora.Common.Collections.Enumerable.IsEmpty(hiddenControls) && Jalnora.Common.Collections.Enumerable.IsEmpty(visibleControls))
            {
                return;
            }

            // Only the first grid table is used; without one, nothing is added.
            XmlNode grid = node.SelectSingleNode(".//grid/table");

            if (grid != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // Builds one row containing a section named by the content. That section holds an
                // item per hidden attribute, then an item per entry from GetInvisibleVariables.
                sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

                foreach (string invisibleAttribute in hiddenControls)
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.Attribute(invisibleAttribute));
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }

                foreach (string invisibleVariable in visibleControls)
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.Variable(invisibleVariable));
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }

                sb.Append(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                var doc = new XmlDocument();
                // The built markup must form a single well-formed element, since it is parsed as
                // its own document.
                doc.LoadXml(sb.ToString());

                // ImportNode with deep copy is required because the parsed row belongs to another
                // XmlDocument.
                grid.AppendChild(grid.OwnerDocument.ImportNode(doc.DocumentElement, true));
            }
        }

        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            // This reads a fresh copy of the user region, so it sees the layout as stored rather
            // than the copy currently being transformed.
            var webFormRoot = this.GetDynamicLayoutWebFormRoot();
            var htmlForms = this.GetHTMLFormNodes(webFormRoot);
            foreach (var variableSlot in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // A slot counts as present if its variable appears in the abstract form or in any
                // linked HTML form.
                if (webFormRoot.SelectSingleNode(variableSlot.VariableXpathSearchExpression) != null
                    || htmlForms.Values.Any(hf => hf.SelectSingleNode(variableSlot.VariableHTMLXpathSearchExpression) != null))
                {
                    string varName = variableSlot.InternalName;
                    yield return varName;
                }
            }
        }

        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();
			// Every content node transforms the abstract form first; then each HTML form is passed
			// through all content nodes again.
			foreach (IDynamicLayoutContentNode childNode in contentNodes)
			{
				childNode.ApplyTransformation(node, uiNode);
			}
			
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode childNode in contentNodes)
				{
					childNode.ApplyTransformationToHtmlForm(htmlForm, uiNode);
				}
			}
			
		}

		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes
		                                              , string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection
                                                      , int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
        {
            // The grid must exist in the user region; otherwise generation stops with an exception
            // naming the object and the grid control.
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}
			// The grid is renamed here, before the general renaming pass, using the mapped name
			// passed in by the caller.
			gridNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument customPropertiesDoc = new XmlDocument();

            // The stored custom properties are an XML string. Layout variable names are replaced
            // inside it before parsing. The second Replace covers names escaped as "&amp;" within
            // the attribute text, e.g. "&Selected_X" is also matched as "&amp;Selected_X".
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string propfixed = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> var in variableNameMap)
                {
					propfixed = propfixed.Replace(var.Key, var.Value);
					propfixed = propfixed.Replace(var.Key.Replace("&", "&amp;"), var.Value.Replace("&", "&amp;"));
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(propfixed);

				// The four column counts are written only when the grid already carries custom
				// properties. The else branch below starts from an empty Properties element
				// without them.
				SetCustomProperty(doc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(doc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(doc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(doc, "multi_columns_lg", columnsLarge.ToString());

                customPropertiesDoc.InnerXml = doc.OuterXml;
            }
            else
            {
                //If the element previously didn't have PATTERN_ELEMENT_CUSTOM_PROPERTIES
                //(eg: before, the element only could be outside a container) there should
                //be created the whole content.
                customPropertiesDoc.InnerXml = "<Properties></Properties>";
            }

			// Orders are written only when non-empty, while ControlWhere is always written with
			// the given conditions.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(customPropertiesDoc, "ControlOrder", orders);
			}

			SetProperty(customPropertiesDoc, "ControlWhere", conditions);

			// InfiniteScrolling paging sets the flag to 1, with ScrollBar 1 for "Form" and 0
			// otherwise. Any other paging mode sets the flag to 0 and leaves ScrollBar as it was.
			if (pagingMode == "InfiniteScrolling")
			{
				SetProperty(customPropertiesDoc, "InfiniteScrolling", 1.ToString());

				if (scrollBar == "Form")
				{
					SetProperty(customPropertiesDoc, "ScrollBar", 1.ToString());
				}
				else
				{
					SetProperty(customPropertiesDoc, "ScrollBar", 0.ToString());
				}
			}
			else
			{
				SetProperty(customPropertiesDoc, "InfiniteScrolling", 0.ToString());
			}

            // The edited properties document is serialized back into the grid's attribute, which
            // is created if it is missing.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesDoc.OuterXml);

			SetXmlProperty(gridNode, "rows", maxRows.ToString());
			
			if (dataSelector != null)
			{
				SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				// Parameters are joined with commas, so ["a", "b"] is stored as "a,b".
				SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}		

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

		// Looks for a Property whose Name text equals propName and overwrites its Value. If none
		// exists, a new Property with Name and Value is appended under the first Properties
		// element.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode existingProp = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (existingProp != null)
			{
				existingProp.ParentNode.SelectSingleNode("./Value").InnerText = value;
				return;
			}

			XmlNode root = customPropDoc.SelectSingleNode("//Properties");
			XmlNode addedNode = customPropDoc.CreateElement("Property");
			root.AppendChild(addedNode);

			XmlNode nodeName = customPropDoc.CreateElement("Name");
			nodeName.InnerText = propName;
			addedNode.AppendChild(nodeName);

			XmlNode nodeValue = customPropDoc.CreateElement("Value");
			nodeValue.InnerText = value;
			addedNode.AppendChild(nodeValue);
		}

		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key carries the leading ampersand, as built in
				// AddControlTransformationsForGrids. For example, "&Selected_Orders" mapped to
				// "&IsSelected" makes every reference read "&IsSelected".
				string value = variableNameMap["&" + GetVariableNameFromId("Selected")];

				bool hasASelectedVariable = false;
				foreach (XmlNode nodeVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					nodeVariable.Attributes["attribute"].Value = value;
					hasASelectedVariable = true;
				}

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeVariable in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						nodeVariable.Attributes["AttID"].Value = value;
						hasASelectedVariable = true;
					}
				}
				
				// Row selection needs at least one reference to the Selected variable, counting
				// the grid and all HTML forms together; otherwise an exception is raised.
				if (!hasASelectedVariable)
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable,this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				// Without row selection, every reference to the Selected variable is deleted from
				// the grid and from the HTML forms.
				foreach (XmlNode nodeVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					nodeVariable.ParentNode.RemoveChild(nodeVariable);
				}

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode nodeVariable in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						nodeVariable.ParentNode.RemoveChild(nodeVariable);
					}
				}
			}
		}
		#endregion

		#region Detail Form Transformations
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			// The web form node is passed as the HTML form processor that receives the rewritten
			// forms.
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			return node.OuterXml;
		}

        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
            // The detail path has no grid step, no removal of unfilled slots and no invisible
            // section. It only renames auxiliary variables, runs the instance transformations,
            // renames controls and events, and registers the HTML forms.
            LayoutDefinitionUIElementsNode uiNode = base.GetChildByType<LayoutDefinitionUIElementsNode>();

            Dictionary<string, string> controlNamesMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNamesMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNamesMap, variablesMap, varAsControlNamesMap, auxiliarVariablesMap);
	        var htmlFormNodes = GetHTMLFormNodes(node);
	        ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNamesMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}
		#endregion

		#region General Transformations
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			// Keys and values carry the leading ampersand. For example, a key "&Counter" mapped to
			// "&Gen_Counter" rewrites data elements whose attribute is exactly "&Counter".
			foreach (KeyValuePair<string, string> aux in auxiliarVariablesMap)
			{
				foreach (XmlNode atts in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", aux.Key)))
				{
					atts.Attributes["attribute"].Value = aux.Value;
				}
			}

			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> aux in auxiliarVariablesMap)
				{
					// In HTML forms the same rename targets the AttID of gxAttribute elements.
					foreach (XmlNode atts in htmlForm.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", aux.Key)))
					{
						atts.Attributes["AttID"].Value = aux.Value;
					}
				}	
			}
		}
		
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			// These XPath queries begin with "//", so each one searches the whole owner document
			// rather than only the passed node's subtree.
			foreach (KeyValuePair<string, string> control in controlNameMap)
			{
				foreach (XmlNode webControls in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", control.Key)))
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(webControls, "controlName", control.Value);
				}
			}

			foreach (KeyValuePair<string, string> events in layoutEventsMap)
			{
				// Button events are matched on the exact onClickEvent value and replaced with the
				// mapped event name.
				foreach (XmlNode webControls in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", events.Key)))
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(webControls, "onClickEvent", events.Value);
				}
			}

			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> events in layoutEventsMap)
				{
					// HTML forms reference events through eventGX or Event attributes, so both are
					// renamed.
					foreach (XmlNode webControls in htmlForm.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", events.Key)))
					{
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(webControls, "eventGX", events.Value);
					}
					foreach (XmlNode webControls in htmlForm.SelectNodes(string.Format("//*[@Event=\"{0}\"]", events.Key)))
					{
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(webControls, "Event", events.Value);
					}
				}
			}

			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> control in controlNameMap)
				{
					// In HTML forms, control names appear as ControlName and as id, and the same
					// control map is applied to both.
					foreach (XmlNode webControls in htmlForm.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", control.Key)))
					{
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(webControls, "ControlName", control.Value);
					}
				}
			}
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> control in controlNameMap)
				{
					foreach (XmlNode webControls in htmlForm.SelectNodes(string.Format("//*[@id=\"{0}\"]", control.Key)))
					{
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(webControls, "id", control.Value);
					}
				}
			}
         }

		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
			{
				// Each form's html reference is found by its original formId. It is updated after
				// the processor assigns the new id.
				XmlNode htmlFormNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");
				
				//Replace form html instance and obtain new Id for the form.
				int newFormId = processor.AddHTMLFormSection(pair.Value.InnerXml);

				//Update explicit reference.
				htmlFormNode.Attributes["formId"].Value = newFormId.ToString();
			}
		}

		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlFormNode in node.SelectNodes(".//html"))
			{
				// Maps each formId to its Form element in the same document. A formId used twice
				// inside the user region makes Add throw.
				htmlFormNodes.Add(htmlFormNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlFormNode.Attributes["formId"].Value + "\"]"));
			}
			return htmlFormNodes;
		}
		#endregion

		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			string preInitSource = layoutSource;

			Dictionary<string, string> controlNamesMap = new Dictionary<string, string>();
			Dictionary<string, string> variablesMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNamesMap = new Dictionary<string, string>();
			
			// The four-argument overload is used; auxiliary variables still reach variablesMap
			// through the merge in the full overload.
			GetControlsAndVariablesTransformationMap(content, controlNamesMap, variablesMap, varAsControlNamesMap);

			// The content supplies a map from method names to their replacements; the Do pass
			// below uses it.
			Dictionary<string, string> methodsToRemove = content.GetMethodNameTransformationMap(this);

			//Search for control names delimited by one non-word character.
			preInitSource = Regex.Replace(preInitSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNamesMap).Evaluator);

			//Search for variables preceeded by & symbols
			preInitSource = Regex.Replace(preInitSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties)+ ")\\W?", new ControlMatchEvaluator(varAsControlNamesMap).Evaluator, RegexOptions.IgnoreCase);

			//Remove symbol before variable names.
			preInitSource = Regex.Replace(preInitSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variablesMap).Evaluator);

			// Matches Do followed by whitespace and a quoted name in single or double quotes. The
			// greedy .+ reaches the last quote on the same line.
			preInitSource = Regex.Replace(preInitSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodsToRemove).Evaluator);

            preInitSource = RemoveUnneededSlots(preInitSource, content);

			return preInitSource;
		}

        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            // Conditional slot removal applies only to content that implements a grid.
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string source = eventSource;
            // Without row selection, the GridHasRowSelection slot is removed from the source, and
            // without actions the GridHasGridAssociatedActions slot is removed. Each removal is
            // independent.
            if (!content.HasRowSelection())
            {
                source = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", source);
            }
            if (!content.HasActions())
            {
                source = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", source);
            }
            return source;
        }


		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			// The auxiliary map is local and discarded, but its entries are still merged into
			// variableNameMap by the full overload.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}
		
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode uiNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			// The user region is mapped first. Grid, children and auxiliary entries follow, and
			// names found in the forms only fill gaps afterwards.
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			
			foreach (var kvp in auxiliarVariablesMap)
			{
				// Add throws if an auxiliary key was already placed by the grid or children steps.
				// Such a collision aborts the whole map building.
				variableNameMap.Add(kvp.Key, kvp.Value);
			}

			var node = GetDynamicLayoutWebFormRoot();
			// Names found only in the stored form are mapped last. Their ContainsKey checks keep
			// every explicit mapping made above.
			AddControlTransformationsForAbstractForms(content, controlNameMap, node);
			AddControlTransformationsForHTMLForms(content, controlNameMap, node);
		}

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				// The indexer overwrites any earlier entry for the Selected variable; both sides
				// carry the leading ampersand.
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode childNode in content.GetContentNodes())
			{
				// Each content node adds its own control, variable and variable-as-control
				// mappings, resolved against the UI elements node.
				childNode.AddControlsToTransformationMap(uiNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			IEnumerable<Variable> variables = GetAuxiliarVariables();
			foreach (Variable variable in variables)
			{
                // For example, an auxiliary variable Counter maps "&Counter" to "&" plus the
                // generated panel's name for that id.
                variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
			}
		}

		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// Every element with a non-empty controlName that has no mapping yet gets the
			// generated panel name supplied by the content.
			foreach (XmlNode nodes in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(nodes.Attributes["controlName"].Value))
				{
					controlNameMap[nodes.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(nodes.Attributes["controlName"].Value);
				}
			}
		}

		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// The html element only drives repetition. The inner queries run over the whole
			// document, so later passes find keys already mapped and add nothing, and with no html
			// element nothing is mapped.
			foreach (XmlNode htmlForm in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode nodes in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(nodes.Attributes["ControlName"].Value))
					{
						controlNameMap[nodes.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(nodes.Attributes["ControlName"].Value);
					}
				}
				foreach (XmlNode nodes in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(nodes.Attributes["id"].Value))
					{
						// Unmapped ids are prefixed with the parent's internal name. For example,
						// parent Orders and id btn give Orders_btn.
						controlNameMap[nodes.Attributes["id"].Value] = this.Parent.InternalName + "_" + nodes.Attributes["id"].Value;
					}
				}
			}
		}

	    public IEnumerable<string> GetFreeStyleGridItemRootClasses()
	    {
	        var root = this.GetDynamicLayoutWebFormRoot();
	        var table = root.SelectSingleNode("//grid/table");
	        if (table != null && table.Attributes != null && table.Attributes["class"] != null)
	        {
	            var rootClass = table.Attributes["class"].Value;
	            if (!string.IsNullOrEmpty(rootClass))
	            {
	                // Splits the first grid table's class attribute on spaces and drops empty
	                // pieces, so "a  b" yields a and b. Without such a table or class the sequence
	                // is empty.
	                return rootClass.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
	            }
	        }
            return System.Linq.Enumerable.Empty<string>();
	    }

		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
		    var root = this.GetDynamicLayoutWebFormRoot();
		    var table = root.SelectSingleNode("//grid/table");
		    string name = null;
		    if (table != null)
		    {
		        // The first grid table's controlName is translated through the freshly built
		        // control map. A missing controlName, or a name absent from the map, makes the
		        // indexer throw.
		        var controlName = table.Attributes["controlName"];
		        if (controlName != null)
		        {
		            name = controlName.Value;
		        }
		    }
		    var controlNamesMap = new Dictionary<string, string>();
		    var variablesMap = new Dictionary<string, string>();
		    var varAsControlNamesMap = new Dictionary<string, string>();
		    GetControlsAndVariablesTransformationMap(content, controlNamesMap, variablesMap, varAsControlNamesMap);
		    return controlNamesMap[name];
		}

		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			LayoutGeneratedVariables layoutGeneratedVariables = this.LastGeneratedVariables();
			// Auxiliary variables are the object's non-standard variables that are not in the last
			// set of layout-generated variables.
			return ((FormDesignerPart)this.FormDesignerPart).KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

        public XmlNode GetDynamicLayoutWebFormRoot()
		{
            XmlDocument doc = new XmlDocument();
            // Parses the current editable content on every call. The returned node belongs to a
            // new document, so changes to it never reach the web form part, and it is null when no
            // user region exists.
            doc.LoadXml(((FormDesignerPart)this.FormDesignerPart).KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent);

			XmlNode dynLayoutForm = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
            return dynLayoutForm;
        }
        
		#region Helpers

		private static void SetProperty(object doc, object propName, object propValue)
		{
			// Finds the Value of the Property whose Name text equals propName and replaces its
			// text. When none exists, a new Property is appended under the document's root
			// Properties element.
			XmlNode node = ((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (node != null)
			{
				node.InnerText = (string)propValue;
			}
			else
			{
				XmlNode propertyNode =
					((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
				XmlNode nameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
				nameNode.InnerText = (string)propName;

				XmlNode valueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
				valueNode.InnerText = (string)propValue;

				propertyNode.AppendChild(nameNode);
				propertyNode.AppendChild(valueNode);
				((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(propertyNode);
			}
		}

		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			// When the attribute is missing it is created on the first pass, and the second pass
			// assigns the value. The loop therefore ends after at most two passes.
			do
            {
                if (node.Attributes[name] != null)
                {
                    node.Attributes[name].Value = value;
                    break;
                }
                else
                {
                    XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
                    node.Attributes.Append(attribute);
                }
            }
            while (true);
		}

		#endregion Helpers

		public override int GetHelpPageId()
		{
			return 20787;
        }
    }
}
