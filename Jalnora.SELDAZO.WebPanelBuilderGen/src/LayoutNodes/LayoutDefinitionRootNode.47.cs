/*
 * Turns a dynamic layout designed in the form designer into web form XML and event code. At design
 * time it emits a multi-form document: the layout's user region (or a default one), followed by an
 * unused-items row that other designer nodes fill. When a panel is generated, the stored user
 * region is parsed again and rewritten in a fixed order. Name maps are built from the layout
 * content, then come grid settings, auxiliary variable renames, per-content-node edits, removal of
 * empty slots, and renaming of control names and events. Finally each embedded HTML form is handed
 * to a processor that returns a new form id. Event source text is rewritten with the same name
 * maps through regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Placeholders;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;

using Jalnora.Udm.Framework;

using Jalnora.Core.CrossPlatform;

using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Builders;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using Jalnora.GXplorer.Common.Model.Visual;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator.InformationBuilders;
using Jalnora.SELDAZO.ObjectDesigner.Generator.StaticEvaluators;
using Jalnora.Genexus.Common.Errors;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Attributes;

using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using VariableProperties = System.Collections.Generic.Dictionary<string, string>;
using MethodNameMap = System.Collections.Generic.Dictionary<string, string>;
using ControlNameMap = System.Collections.Generic.Dictionary<string, string>;
using VariableNameMap = System.Collections.Generic.Dictionary<string, string>;

using QualifiedNameColectionMap = System.Collections.Generic.Dictionary<string, Jalnora.Architecture.Common.Objects.QualifiedNameCollection>;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Events;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Errors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	 
	// The ids declared by these ControlDef, VariableDef and MethodDef attributes ("UserRegion",
	// "Grid", "GridTable", "MainTable", "Selected", "Start" and the grid subroutines) are the keys
	// that the members below pass to GetControlNameFromId and GetVariableNameFromId, or match on
	// in GetMethod.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false
		, "LanviRa.Resources.Icons, WebDynamicLayout"
		, typeof(LanviRa.Resources.Icons)
		, InternalNameVisible = false
		, CaptionProperties = "Title")]
	
	[ControlDef("UserRegion", ControlType_Enum.NotInstanceProperty, ControlVisibilityType_Enum.Visible, "UserRegion", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.NotInstanceProperty, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
	[ControlDef("Grid", ControlType_Enum.NotInstanceProperty, ControlVisibilityType_Enum.Visible, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.NotInstanceProperty, ControlVisibilityType_Enum.Visible, "GridTable", true)]
	[ControlDef("MainTable", ControlType_Enum.NotInstanceProperty, ControlVisibilityType_Enum.SystemNotVisible, "MainTable_{InternalName}", false)]
	
	[VariableDef("Selected", VariableVisibilityType_Enum.SystemNotVisible, "Selected_{InternalName}", true)]

	[MethodDef("RefreshGridPanelActions", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("Start", MethodType_Enum.KBObjectNoArgumentInternalEventMethod, MethodVisibilityType_Enum.MethodCodeVisible, "Start", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("Refresh", MethodType_Enum.KBObjectNoArgumentInternalEventMethod, MethodVisibilityType_Enum.MethodCodeVisible, "Refresh", true)]
    [MethodDef("Load", MethodType_Enum.KBObjectNoArgumentInternalEventMethod, MethodVisibilityType_Enum.MethodCodeVisible, "Load", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'U_Search({InternalName})'", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'SaveGridState({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.GridControlEventMethod_1BC, MethodVisibilityType_Enum.MethodSystemNotVisible, "'U_PagingLast({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{		
		// Uses the Title when it has text; a null or empty Title falls back to the base caption.
		public override string InternalCaption
		{ 
			get
			{
				return String.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title;
			}
		}

		// Stored in the node's property bag. Its default comes from GetDefaultValue, and
		// IsVisibleProperty hides it from the property grid.
		[NodePropertyDefinition]
		[DefaultValue(WebFormGenerators_Enum.WebPanelBuilderGeneratorResponsive)]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("Web Form Generation")]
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

		// The base resolver gets the first chance. Only "WebFormGenerator" is resolved here, and
		// any other name the base does not resolve throws. A model whose web form defaults are
		// responsive gets the responsive generator; any other model gets the plain builder
		// generator.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (propertyName == "WebFormGenerator")
			{
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
				value = isResponsive ? WebFormGenerators_Enum.WebPanelBuilderGeneratorResponsive : WebFormGenerators_Enum.WebPanelBuilderGenerator;
				return true;
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Hides exactly one property, WebFormGenerator; every other property name is reported
		// visible.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return propertyName != "WebFormGenerator";
		}

		// The && short-circuits: the folder location is only checked when the layout has
		// components. Because ValidateObjectLocation returns true in all cases, the components
		// check alone decides the result, and the location check only adds messages.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateComponentsPresence(output)
				&& this.ValidateObjectLocation(output);
		}

		// Walks up the parent chain from the layout's object until it reaches the
		// "DesignerLayouts" folder. If the model has no such folder, the check is skipped. If the
		// walk runs off the top, an error message is added, but the method still returns true.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject obj = this.FormDesignerPart.KBObject;
			Jalnora.Architecture.Common.Objects.Folder layoutFolder = Jalnora.Architecture.Common.Objects.Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
			if (layoutFolder == null)
				return true;

			// Stops either at the folder (obj non-null) or after passing the root (obj null),
			// which means the folder is not an ancestor.
			while (obj != null && obj.Key != layoutFolder.Key)
				obj = obj.Parent;

			if (obj == null)
				output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));

			return true;
		}

		// Fails when the UI elements container is absent or has no children. The message is logged
		// at warning level, but the false result still makes InternalValidateData fail.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode elementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (elementsNode == null || elementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		#region WebBroker Generator

		// Builds a GxMultiForm whose form id 1 holds a responsive main table with two rows. Row
		// one is the user region, either copied from the stored form or a default. Row two is the
		// unused-items section. After form 1 is closed, the Form elements referenced by html nodes
		// inside the user region are copied in, so their formId references still resolve in the
		// output.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">");
				sb.Append("<Form id=\"1\" type=\"layout\">");
					sb.Append("<detail>");

						sb.Append(WebLayoutHelper.BeginLayout());
					
						sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
							sb.Append(WebLayoutHelper.BeginTableRow());
							sb.Append(WebLayoutHelper.BeginTableCell());

							// Set by AppendDynamicLayoutContent to the stored user region table.
							// It stays null when the stored form has none, and in that case no
							// extra forms are appended and the unused section sees no content.
							XmlNode userRegionNode;
							this.AppendDynamicLayoutContent(sb, webFormPart, out userRegionNode);

							sb.Append(WebLayoutHelper.EndTableCell());
							sb.Append(WebLayoutHelper.EndTableRow());

							sb.Append(WebLayoutHelper.BeginTableRow());
							sb.Append(WebLayoutHelper.BeginTableCell());

							this.AppendUnusedControlsContent(sb, webFormPart, userRegionNode);

							sb.Append(WebLayoutHelper.EndTableCell());
							sb.Append(WebLayoutHelper.EndTableRow());
						sb.Append(WebLayoutHelper.EndTable());

						sb.Append(WebLayoutHelper.EndLayout());

					sb.Append("</detail>");
				sb.Append("</Form>");

				//in case user regions add references to other forms
				this.AppendLayoutsUsedInUserRegion(sb, userRegionNode);			

			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		// Copies, verbatim, every Form element of the stored document whose id equals the formId
		// of an html element inside the user region, in the order the html elements appear. A null
		// region adds nothing.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node == null)
				return;
			
			foreach (XmlNode html in node.SelectNodes(".//html"))
			{
				sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
			}
		}

		// Emits a one-row table for controls that are not placed in the user region. For grid
		// layouts it first adds the Selected variable, without a label, unless the region already
		// shows it. Then every UI element child that implements IDynamicLayoutDefinitionNode
		// appends its own unused content, given the region and its HTML forms so it can skip items
		// already placed.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			var htmlForms = GetHtmlForms(contentContainer);

			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			// The variable is added only for grid layouts, and only when there is no region or
			// when neither the region's data elements nor any referenced HTML form's gxAttribute
			// elements name &Selected. A non-grid layout never gets the cell.
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid && (contentContainer == null 
				|| (contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null
				&& !htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, properties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			foreach (BaseDesignerNode node in	GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
				((IDynamicLayoutDefinitionNode)node).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Returns one Form node per html element under the container, in document order, looked up
		// by the quoted formId. A null container yields an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode node in contentContainer.SelectNodes(".//html"))
				{
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode(
						"//Form[@id=\"" + node.Attributes["formId"].Value + "\"]"));
				}
			}
			
			return htmlForms;
		}

        // Matches data elements bound to the Selected variable. For a resolved name X, the
        // expression is .//data[@attribute="&X"], because variables are stored with a leading "&".
        public string SelectedVariableXpathSearchExpression
        {
            get { return string.Concat(".//data[@attribute=\"&", GetVariableNameFromId("Selected"), "\"]"); }
        }
        // The HTML-form counterpart: matches gxAttribute elements whose AttID is "&" followed by
        // the resolved Selected name.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get { return string.Concat(".//gxAttribute[@AttID=\"&", GetVariableNameFromId("Selected"), "\"]"); }
        }
        // Locates the user region table by its resolved control name. GetDynamicLayoutWebFormRoot
        // and AppendDynamicLayoutContent use it as the layout's root.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
            }
        }
        // Relative to the user region. It finds grid elements carrying the layout's own, still
        // unmapped, Grid control name.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
            }
        }
                
		// Parses the stored editable form content into a new document. If the user region exists,
		// it is copied as is, but a grid layout must contain its Grid control there or a
		// WebPanelDesignerException is thrown. Otherwise a default region table is written,
		// holding an empty grid that wraps an empty GridTable when the layout type is Grid. The
		// out node belongs to the freshly parsed document, so the callers can resolve Form
		// references against that same document.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);
			
			node = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
			if (node != null)
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));

				sb.Append(node.OuterXml);
			}
			else
			{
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
		}

		// Returns an empty string; the content for this node is produced by GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}
		#endregion

		#region IVariablesGenerator Members

		// Iterator, so the layout type is read only when the result is enumerated. Grid layouts
		// yield a single Boolean variable with id "Selected"; other layout types yield nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "Selected");
			}
		}

		#endregion

		#region IMethodsGenerator Members

        // The grid subroutine ids get a placeholder comment body when the layout is a grid, and
        // null otherwise. Start and Refresh always get a comment naming the method type. Load gets
        // that comment only for grid layouts, and null otherwise. Ids not listed fall through to
        // the base implementation.
        public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;

			switch (methodId)
			{
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "UpdatePagingControls":
				case "SubGridSearch":
				case "HideMultipleActions":
				case "DisplayMultipleActions":
				case "HideSingleActions":
				case "DisplaySingleActions":
				case "DisplayPersistentActions":
				case "RefreshGridPanelActions":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
					if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					else
						return null;
				case "Start":
				case "Refresh":
					return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    else
                        return null;
				default :
					return base.GetMethod(method);
			}	
		}

		// Parses the Events part source on every call, maps the parsed lines to the generated
		// events, and returns the source of the first event whose definition's InternalId equals
		// eventId. It returns null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			var standardEvents = GetEventsPartGeneratedEvents(Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));
			MethodDefAttribute method = standardEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (method != null)
				return standardEvents[method].Source;
			
			return null;
		}

		// No method gets generated parameters from this node; callers always receive null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		// Returns the internal name of every child of the UI elements container, in child order,
		// whatever the child's type.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> customizableVariables = new List<string>();
			foreach (	BaseDesignerNode var in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
				customizableVariables.Add(var.InternalName);
			return customizableVariables;

		}

		#region internal methods supporting transaltion to web Panel

		// Returns the first event node whose MethodName equals methodName exactly, or null when
		// none matches. Unlike GetLayoutDefinitionEventNodes, this method does not check whether
		// the events container is missing.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// Returns an empty sequence when there is no events container. Otherwise the filter is
		// lazy, so it reflects the children as they are when the result is enumerated.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsNode == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		// Reloads the stored user region, rewrites it in place for the given grid content, and
		// returns only that region's XML. The referenced HTML forms are not part of the returned
		// string; UpdateHtmlForms passes them to the processor.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, 
			string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode layoutNode = this.GetDynamicLayoutWebFormRoot();

            this.ApplyGridTransformations(layoutNode, sdtCollection, orders, conditions, maxRows,
				shouldIncludeRowSelection, methodNameMap, content, processor);

            return layoutNode.OuterXml;
		}

        // The order of the steps matters. The HTML forms are collected while the formIds are still
        // original. All maps are keyed by the layout's original names, so renaming by
        // AddNamespaceToControlNamesAndEvents comes after the steps that search by those names.
        // UpdateHtmlForms must follow every edit to the form bodies, because the processor
        // receives a snapshot of their inner XML.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection,
			Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			// Keyed by the original formId values, which UpdateHtmlForms later replaces in the
			// html elements.
			Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);
			
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The grid's mapped name comes from controlNameMap. The key exists only when the
            // content implements a grid, because AddControlTransformationsForGrids adds it only
            // then; otherwise the indexer throws.
            this.ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(),
				content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			this.RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

			this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			this.UpdateHtmlForms(node, htmlFormNodes, processor);
			
			this.AddInvisibleAttributes(node, content);
		}

		// For every attributes slot and every action slot that no content node fills (no
		// LayoutSlotName equals the slot's internal name), collects the slot's elements from the
		// abstract form and from every HTML form. For example, if the content fills only
		// "Actions1", the tables for an attributes slot "Attributes1" are dropped. Removal waits
		// until all searches finish, so no node list is changed while it is being enumerated.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			
			foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
				.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach(XmlNode variableNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
					nodesToRemove.Add(variableNode);

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
					foreach (XmlNode varibaleNode in htmlFormNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
						nodesToRemove.Add(varibaleNode);
			}

			foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
				.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode variableNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
					nodesToRemove.Add(variableNode);

				foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
					foreach (XmlNode varibaleNode in htmlFormNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
						nodesToRemove.Add(varibaleNode);
			}

			foreach (XmlNode varibaleNode in nodesToRemove)
				varibaleNode.ParentNode.RemoveChild(varibaleNode);
		}

		// Asks the content for attributes and variables that must be present but hidden, based on
		// which variable slots the stored layout uses. When there are any, a new row containing a
		// section with one item per attribute, then one per variable, is appended to the first
		// table directly under a grid. Without such a table, nothing is added.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// Reads the stored layout rather than the node being transformed, so the slots are
			// detected under their original names.
			IEnumerable<string> layoutUsedVariableIds = this.GetVariableSlotsInWebForm();
			IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(layoutUsedVariableIds);
			IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(layoutUsedVariableIds);

			if(Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes))
				return; //in this case there is nothing else to do;
			
			XmlNode gridNode = node.SelectSingleNode(".//grid/table");
			if(gridNode == null)
				return; //if there is no grid the invisible attributes won't work

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (var att in invisibleAttributes) 
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(att));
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

			// The row is built as text, so it is parsed into a separate document. It is then
			// imported into the target document, because a node from another document cannot be
			// appended directly.
			XmlDocument htmlPieces = new XmlDocument();
			htmlPieces.LoadXml(sb.ToString());
			gridNode.AppendChild(node.OwnerDocument.ImportNode(htmlPieces.DocumentElement, true));
		}

		// Lazily yields the internal name of each variable slot that the stored layout places,
		// either as a data element in the abstract form or as a gxAttribute in any referenced HTML
		// form.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode layoutNode = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(layoutNode);
			foreach (LayoutDefinitionVariableNode vnode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (layoutNode.SelectSingleNode(vnode.VariableXpathSearchExpression) != null 
					|| htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(vnode.VariableHTMLXpathSearchExpression) != null))
					yield return vnode.InternalName;
			}
		}

		// Each content node first transforms the abstract form. Then, for each HTML form, every
		// content node transforms it in turn. contentNodes is enumerated once for the abstract
		// form and once more per HTML form.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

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

		// Requires the grid element, found by its original name, or a WebPanelDesignerException is
		// thrown. The element is renamed and bound to the collection when one is given. Its custom
		// properties are then rebuilt with variable renames, the four multi-column counts,
		// ordering and conditions. The result is stored back as an XML string attribute, together
		// with the row limit.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, 
			string conditions, int maxRows, bool shouldIncludeRowSelection, 
			int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, 
			Dictionary<string, string> variableNameMap)
		{
			XmlNode gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);
			if (gridNode == null)
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));

			// The grid is renamed directly here; the later namespacing pass handles the other
			// controls.
			gridNode.Attributes["controlName"].Value = gridControlName;
			if (gridSDTCollection != null)
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

			XmlDocument props = new XmlDocument();
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProps =  gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Custom properties are stored as escaped XML text inside an attribute, so each
				// variable rename is applied both raw and with "&" written as "&amp;". For
				// example, "&Sel" becomes "&amp;Sel" on both sides of the replacement.
				foreach (var keyValuePair in variableNameMap)
				{
					customProps = customProps.Replace(keyValuePair.Key, keyValuePair.Value);
					customProps = customProps.Replace(keyValuePair.Key.Replace("&", "&amp;"), keyValuePair.Value.Replace("&", "&amp;"));
				}

				XmlDocument customPropDoc = new XmlDocument();
                customPropDoc.LoadXml(customProps);
				// Each count is replaced if a Property with that Name exists; otherwise the
				// Property is appended.
				SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());
				props.InnerXml = customPropDoc.OuterXml;
			}
			else
			{
				// Without stored custom properties, the document starts with an empty Properties
				// root, so it ends up holding only ControlOrder and ControlWhere.
				props.InnerXml = "<Properties></Properties>";
			}

			// An empty or null orders value leaves any existing ControlOrder as it was.
			// ControlWhere is written in every case.
			if (!String.IsNullOrEmpty(orders))
				SetProperty(props, "ControlOrder", orders);
			SetProperty(props, "ControlWhere", conditions);

			// The whole properties document becomes a serialized string in the attribute. Setting
			// an attribute value escapes the markup.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", props.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap); 
		}

		// The XPath selects the Name element whose text equals propName exactly, so ParentNode is
		// its Property, whose Value is overwritten. When no Name matches, a new Property with Name
		// and Value children is appended to the first Properties element. For example, with no
		// "multi_columns_md" present, a new Property with Name "multi_columns_md" is added, with
		// the value given.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode propNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			
			if (propNode == null)
			{
				propNode = customPropDoc.CreateElement("Property");
				XmlNode nameNode = customPropDoc.CreateElement("Name");	
				nameNode.InnerText = propName;
				XmlNode valueNode = customPropDoc.CreateElement("Value");
				valueNode.InnerText = value;
				propNode.AppendChild(nameNode);
				propNode.AppendChild(valueNode);
				customPropDoc.SelectSingleNode("//Properties").AppendChild(propNode);
				return;
			}

			propNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
		}

		// With row selection, every Selected reference is renamed to the mapped variable: data
		// elements searched under the grid element only, plus gxAttribute elements in all HTML
		// forms. At least one reference must exist, or the method throws. Without row selection,
		// all of those references are removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			//this has to be done because the variable name has changed
			if (shouldIncludeRowSelection)
			{
				// The mapped value already carries the "&" prefix, because
				// AddControlTransformationsForGrids stores both key and value as "&" plus the
				// name.
				string actualSelectedVariableName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
				bool isVariableUsed = false;
				foreach (XmlNode variableNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
				{
					variableNode.Attributes["attribute"].Value = actualSelectedVariableName;
					isVariableUsed = true;
				}

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variableNode in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        variableNode.Attributes["AttID"].Value = actualSelectedVariableName;
                        isVariableUsed = true;
                    }
                }
				
				if (!isVariableUsed)
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, 
						this.FormDesignerPart.KBObject.Name));
			}
			else
			{
				foreach (XmlNode variableNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
					variableNode.ParentNode.RemoveChild(variableNode);

                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variableNode in htmlFormNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                        variableNode.ParentNode.RemoveChild(variableNode);
                }
			}
		}

		// Detail counterpart of GetGridAbstractWebForm. It reloads the stored user region,
		// transforms it in place, and returns its XML, using the WebFormNode as the processor for
		// the HTML forms.
		public string GetDetailAbstractWebForm(	Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode layoutXmlNode = this.GetDynamicLayoutWebFormRoot();
			
			ApplyDetailTransformations(layoutContentNode, webFormNode, layoutXmlNode, methodNameMap);
			
			return layoutXmlNode.OuterXml;
		}

		// Runs the same steps as the grid path, in the same order, minus the grid settings, the
		// removal of unfilled slots and the invisible attributes. Here the maps are built before
		// the HTML forms are collected, which is possible because map building reads a separately
		// loaded copy of the layout.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
						
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);

			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			
			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			this.UpdateHtmlForms(node, htmlFormNodes, processor);
		}

        // Keys and values both include the "&" prefix, and matching is on the exact attribute
        // value. For example, the pair ("&A", "&B") turns data attribute="&A" into "&B" in the
        // abstract form, and gxAttribute AttID="&A" into "&B" in every HTML form.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
			foreach (KeyValuePair<string,string> keyValue in auxiliarVariablesMap)
			{
				foreach (XmlNode variableNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", keyValue.Key)))
				{
					variableNode.Attributes["attribute"].Value = keyValue.Value;
				}
			}

			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string,string> keyValue in auxiliarVariablesMap)
				{
					foreach (XmlNode variableNode in htmlFormNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", keyValue.Key)))
					{
						variableNode.Attributes["AttID"].Value = keyValue.Value;
					}
				}
			}
		}

		// Applies the control map to controlName in the abstract form, and the events map to
		// onClickEvent. In each HTML form it applies the events map to eventGX and Event, then the
		// control map to ControlName and id. All these expressions begin with //, so each search
		// covers the whole owner document, not only the subtree that was passed in.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, ControlNameMap controlNameMap, 
			Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> keyValue in controlNameMap)
			{
				foreach (XmlNode controlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", keyValue.Key)))
				{
					WebLayoutHelper.SetProperty(controlNode, "controlName", keyValue.Value);
				}
			}

            foreach (System.Collections.Generic.KeyValuePair<string, string> keyValue in layoutEventsMap)
			{
				foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", keyValue.Key)))
				{
					WebLayoutHelper.SetProperty(eventNode, "onClickEvent", keyValue.Value);
				}
			}

			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> keyValue in layoutEventsMap)
				{
					foreach (XmlNode eventNode in htmlFormNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", keyValue.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "eventGX", keyValue.Value);
					}

					foreach (XmlNode eventNode in htmlFormNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", keyValue.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "Event", keyValue.Value);
					}
				}

				foreach (KeyValuePair<string, string> keyValue in controlNameMap)
				{
					foreach (XmlNode eventNode in htmlFormNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", keyValue.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "ControlName", keyValue.Value);
					}
				}

				foreach (KeyValuePair<string, string> keyValue in controlNameMap)
				{
					foreach (XmlNode controlNode in htmlFormNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", keyValue.Key)))
					{
						WebLayoutHelper.SetProperty(controlNode, "id", keyValue.Value);
					}
				}
			}
		}

		// For each collected form, finds the html element that still carries the original formId.
		// The form's inner XML is sent to the processor, and the id it returns replaces the
		// formId. Only the first html element with a given id is updated.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,  IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> html in htmlFormNodes)
			{
				XmlNode layoutHtml = node.SelectSingleNode(".//html[@formId=\"" + html.Key + "\"]");
				int newFormTransactionId = processor.AddHTMLFormSection(html.Value.InnerXml);
				
				layoutHtml.Attributes["formId"].Value = newFormTransactionId.ToString();
			}
		}
		
		// Maps each html element's formId to the matching Form element of the same document. A
		// formId that appears on two html elements makes Dictionary.Add throw.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, 
					node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}
			return htmlFormNodes;
		}
		
		// Rewrites layout event source for a content instance in four regex passes, each resolved
		// through ControlMatchEvaluator with one map. The passes handle control names, then
		// "&variable.Property" uses of web control properties, then plain "&variable" references,
		// and finally Do calls using the content's method map. Property access is handled before
		// plain variables, so those references are resolved with the variable-as-control map
		// first. Grid-only conditional slots are then stripped.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
            Dictionary<string, string> controlNameChangeMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameChangeMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameChangeMap = new Dictionary<string, string>();

			string controlsEventBindings = layoutSource;


			GetControlsAndVariablesTransformationMap(content, controlNameChangeMap, variableNameChangeMap, varAsControlNameChangeMap);
						
			// A word is captured only when there is a non-word character on each side, so a word
			// at the very start or end of the source is not matched.
			controlsEventBindings = Regex.Replace(controlsEventBindings, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameChangeMap).Evaluator);

            controlsEventBindings = Regex.Replace(controlsEventBindings, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|",webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameChangeMap).Evaluator, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			
			controlsEventBindings = Regex.Replace(controlsEventBindings, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameChangeMap).Evaluator);
            
            MethodNameMap methodNamechangeMap = content.GetMethodNameTransformationMap(this);

			controlsEventBindings = Regex.Replace(controlsEventBindings, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNamechangeMap).Evaluator);
			// Only content that implements a grid has slots removed; other source is returned
			// unchanged.
			controlsEventBindings = this.RemoveUnneededSlots(controlsEventBindings, content);

			return controlsEventBindings;
		}

		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
				eventSource = RemoveUnneddedSlotsForGrids(eventSource, content);

			return eventSource;
		}

		// Each slot is removed independently, so content with neither row selection nor actions
		// loses both "GridHasRowSelection" and "GridHasGridAssociatedActions".
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string newEventSource = eventSource;
			if (!content.HasRowSelection())
				newEventSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", newEventSource);

			if (!content.HasActions())
				newEventSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", newEventSource);

			return newEventSource;
		}

		// Convenience overload: the auxiliary map is built internally and not returned, but its
		// entries are still merged into variableNameMap by the full overload.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, ControlNameMap controlNameMap, VariableNameMap variableNameMap, VariableNameMap varAsControlNameMap)
		{
          
            VariableNameMap auxiliarVariablesMap = new VariableNameMap();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
           
        }

        // The maps must start empty, because the UserRegion entry is added with Add. Specific
        // mappings come first: the user region, the grid, the content nodes, and the auxiliary
        // variables, which are added to variableNameMap with Add and so throw on a key the content
        // nodes already mapped. The generic passes over abstract and HTML forms fill in only names
        // that are still unmapped.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, ControlNameMap controlNameMap, VariableNameMap variableNameMap, VariableNameMap varAsControlNameMap, VariableNameMap auxiliarVariablesMap)
        {
		    LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            
			this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

			this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (var auxiliarVariable in auxiliarVariablesMap)
            {
                variableNameMap.Add(auxiliarVariable.Key, auxiliarVariable.Value);
            }
            
            // Reparsed from the stored form, so the controls are discovered under their original
            // layout names.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

			this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

			this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// Adds two entries, but only for grid content: the Grid control, and the Selected variable
		// with "&" on both key and value.
		private void AddControlTransformationsForGrids(ILayoutContent content, ControlNameMap controlNameMap, VariableNameMap variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}

		}

		private void AddControlTransformationsForChildren(ILayoutContent content, ControlNameMap controlNameMap, VariableNameMap variableNameMap, VariableNameMap varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in content.GetContentNodes())
			{
				contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

        // Each non-standard variable of the object that the layout did not itself generate is
        // mapped from "&" plus its name to "&" plus the content's generated name for it.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, VariableNameMap variableNameMap)
        {
            foreach (var auxiliarVariable in this.GetAuxiliarVariables())
            {
                variableNameMap["&" + auxiliarVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name);
            }
        }

		// Every element in the document with a non-empty controlName that is not already mapped
		// gets the content's generated panel name.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, ControlNameMap controlNameMap, XmlNode dynLayoutForm)
		{
			XmlNodeList dynLayoutControls = dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]");
			foreach (XmlNode controlNode in dynLayoutControls)
			{
				if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
					controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
			}
		}

		// Unmapped ControlName values get the content's generated name. Unmapped id values get the
		// parent's internal name, an underscore and the id; for example, a parent "P" and an id
		// "btn" give "P_btn". The searches are absolute, so every html element repeats the same
		// search, and iterations after the first find the keys already present.
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, ControlNameMap controlNameMap, XmlNode dynLayoutForm)
		{
			XmlNodeList htmlForms = dynLayoutForm.SelectNodes(".//html");
			foreach (XmlNode htmlForm in htmlForms)
			{
				XmlNodeList dynLayoutControls2 = dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]");
				foreach (XmlNode controlNode in dynLayoutControls2)
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
						controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
				}

				XmlNodeList dynLayoutControlIds = dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]");
				foreach (XmlNode controlNode in dynLayoutControlIds)
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
						controlNameMap[controlNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + controlNode.Attributes["id"].Value;
				}
			}
		}

		// Reads the class attribute of the first table directly under a grid, splits it on spaces
		// and drops empty pieces. For example, "a  b" yields "a" and "b". A missing table, missing
		// attribute or empty value yields an empty sequence.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode node = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if (node != null && node.Attributes != null && node.Attributes["class"] != null)
			{
				string classes = node.Attributes["class"].Value;
				if (!String.IsNullOrEmpty(classes))
					return classes.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
			}
				
			return Enumerable.Empty<string>();
		}

		// Returns the mapped name of the first table directly under a grid in the stored layout. A
		// non-empty controlName is always in the map, because
		// AddControlTransformationsForAbstractForms covers every one. When the table or its
		// controlName is missing, the key is null and the Dictionary indexer throws.
		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string layoutGridControlName;
			ControlNameMap nameMap;
			VariableNameMap variableNameMap, auxiliarVariableName;

			layoutGridControlName = null;
			nameMap = new ControlNameMap();
			variableNameMap = new VariableNameMap();
            auxiliarVariableName = new VariableNameMap();

			XmlNode dynLayoutControl = this.GetDynamicLayoutWebFormRoot();
			dynLayoutControl = dynLayoutControl.SelectSingleNode("//grid/table");
			if (dynLayoutControl != null)
			{
				if (dynLayoutControl.Attributes["controlName"] != null)
				{
					layoutGridControlName = dynLayoutControl.Attributes["controlName"].Value;
				}
			}

			this.GetControlsAndVariablesTransformationMap(content, nameMap, variableNameMap, auxiliarVariableName);

			return nameMap[layoutGridControlName];
		}

        // Returns the object's variables that are not standard and whose names are not among the
        // variables the layout last generated.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = this.LastGeneratedVariables();

            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => (!layoutGeneratedVariables.Contains(var.Name)) && !var.IsStandard);
        }

		// Parses the stored form into a new document on every call and returns the user region
		// table, or null. Edits made to the result are not written back to the part.
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
		}
		#endregion
		
		#region Static Private methods
		// doc must be an XmlDocument whose document element is Properties, and the name and value
		// must be strings, because of the casts. If a Property with the given Name exists, its
		// Value is overwritten; otherwise a new Property is appended under the root.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode propNode;
			XmlNode nameNode;
			XmlNode valueNode;

			XmlNode existingValueNode = ((XmlDocument)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
			if (existingValueNode != null)
			{
				existingValueNode.InnerText = ((string)(propValue));
				return;
			}

			propNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
			nameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
			nameNode.InnerText = ((string)(propName));
			valueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
			valueNode.InnerText = ((string)(propValue));
			propNode.AppendChild(nameNode);
			propNode.AppendChild(valueNode);
			((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(propNode);
		}

		// Creates the attribute when it is missing, so the value can then be set through the
		// attribute collection in both cases.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if (node.Attributes[name] == null)
			{
				XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attribute);
			}

			node.Attributes[name].Value = value;
		}
		#endregion

		#region Metadata explanation
		public override int GetHelpPageId()
		{
			return 20787;
		}
		#endregion

	}
}
