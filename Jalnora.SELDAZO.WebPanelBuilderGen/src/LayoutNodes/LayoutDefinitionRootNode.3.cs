/*
 * Generates and rewrites the layout form of a dynamic-layout definition node. GetAbstractWebForm
 * builds the abstract web form as an XML string: a main table whose first row holds the stored
 * user region, or an empty placeholder with a grid for Grid layouts, and whose second row holds
 * the unused-items section, followed by the HTML forms the region references.
 * GetGridAbstractWebForm and GetDetailAbstractWebForm reload the user region from the object's web
 * form part and build control, variable and auxiliary-variable rename maps. They then apply grid
 * settings and per-content-node transformations, rename controls and events, and register each
 * HTML form with a processor that hands back new form ids. GetMappedSource applies the same maps
 * to event source text with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The ids declared here ("Grid", "GridTable", "UserRegion", "UnusedItemsSection", "MainTable",
	// "Selected") are the same strings passed later to GetControlNameFromId and
	// GetVariableNameFromId, and the method ids are the cases GetMethod answers for. Renaming one
	// here without updating those calls breaks the XPath lookups built from them.
	[ControlDef("Grid", ControlType_Enum.GUIControl, ControlVisibilityType_Enum.NotVisible, "Grid", true)]
	[ControlDef("GridTable", ControlType_Enum.GUIControl, ControlVisibilityType_Enum.NotVisible, "GridTable", true)]
	[ControlDef("UserRegion", ControlType_Enum.GUIControl, ControlVisibilityType_Enum.NotVisible, "UserRegion", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.GUIControl, ControlVisibilityType_Enum.NotVisible, "UnusedItemsSection", true)]
	[ControlDef("MainTable", ControlType_Enum.GUIControl, ControlVisibilityType_Enum.CopyToParts, "MainTable_{InternalName}", false)]
	[MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Visible, "Refresh", true)]
	[MethodDef("Load", MethodType_Enum.Private, MethodVisibilityType_Enum.Visible, "Load", true)]
	[MethodDef("SubGridSearch", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'U_Search({InternalName})'", true)]
	[MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Visible, "Start", true)]
	[MethodDef("UpdatePagingControls", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'UpdatePagingControls({InternalName})'", true)]
	[MethodDef("UserPagingFirst", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'U_PagingFirst({InternalName})'", true)]
	[MethodDef("UserPagingNext", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'U_PagingNext({InternalName})'", true)]
	[MethodDef("UserPagingLast", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'U_PagingLast({InternalName})'", true)]
	[MethodDef("UserPagingPrevious", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'U_PagingPrevious({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'ProcessSelection({InternalName})'", true)]
	[MethodDef("DisplayMultipleActions", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'DisplayMultipleActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'RefreshGridActions({InternalName})'", true)]
	[MethodDef("LoadGridState", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'LoadGridState({InternalName})'", true)]
	[MethodDef("SaveGridState", MethodType_Enum.Public, MethodVisibilityType_Enum.CopyToParts, "'SaveGridState({InternalName})'", true)]
	[VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
	[NodeDefinition("LayoutDefinitionRoot", false, "WebDynamicLayout",
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue,
	IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Uses the Title when it is set; a null or empty Title falls back to the base caption.
		public override string InternalCaption
		{
			get
			{
				if(String.IsNullOrEmpty(Title))
					return base.InternalCaption;
				else
					return Title;
			}
		}

		#region Properties
		// Hidden in the property grid by IsVisibleProperty; when no explicit value is stored, its
		// value comes from the "WebFormGenerator" case in GetDefaultValue.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[Category("Web Form Generation")]
		[DefaultValue(WebFormGenerators_Enum.UseGXGenerator)]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}
		#endregion

		#region Methods
		///<Summary>
		/// Implement INodeGetDefaultValue. Return the default value for each property of the root node.
		/// Based on the design of the WebPanel Form (WebForm or WebFormVariations part)
		/// </Summary> 
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The base resolver is asked first, so this switch only sees properties the base class
			// does not resolve.
			if(base.GetDefaultValue(propertyName, properties, out value))
				return true;

			switch(propertyName)
			{
				case "WebFormGenerator":
					// A responsive model gets UseGXGenerator and any other model gets
					// UpdateGXGenerator.
					bool isResponsive = WebFormDefaultsProperty.IsResponsive(((KBObjectPart)FormDesignerPart).Model);
					value = isResponsive ? WebFormGenerators_Enum.UseGXGenerator : WebFormGenerators_Enum.UpdateGXGenerator;
					return true;
			}

			// Any other property that reaches this point throws, so a new node property that needs
			// a computed default must get a case here or in the base class.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Only WebFormGenerator is hidden; every other property name reports visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "WebFormGenerator")
			{
				return false;
			}
			return true;
		}
		#endregion

		// Validation for this node consists solely of the UI elements check below.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateComponentsPresence(output);
		}

		// The UI elements node is fetched twice. The method stops at the first failure, so at most
		// one error is added, and both failures report the same message positioned at this node.
		private bool ValidateComponentsPresence(OutputMessages output)
		{

			// Check the presence of the UI Elements node
			if(GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents,
				MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// Check That the layout contains at least one UI element
			if(GetChildByType<LayoutDefinitionUIElementsNode>().Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents,
				MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}

		#region IAbstractWebFormGenerator Members
		// The layout Form has id 1 and contains a main table with two rows: the user region (row
		// one) and the unused-items section (row two). The HTML forms referenced from the region
		// come after it as sibling Form elements inside GxMultiForm.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();

			webForm.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			webForm.Append(WebLayoutHelper.BeginLayout());

			webForm.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
			webForm.Append(WebLayoutHelper.BeginTableRow());

			//Content
			webForm.Append(WebLayoutHelper.BeginTableCell());

			XmlNode node;
			// The out node is the user region found in the stored web form, or null when none
			// exists. The unused-controls section and the trailing HTML forms both read from it,
			// so it must be obtained first.
			AppendDynamicLayoutContent(webForm, webFormPart, out node);

			webForm.Append(WebLayoutHelper.EndTableCell());
			webForm.Append(WebLayoutHelper.EndTableRow());

			webForm.Append(WebLayoutHelper.BeginTableRow());
			webForm.Append(WebLayoutHelper.BeginTableCell());

			AppendUnusedControlsContent(webForm, webFormPart, node);

			webForm.Append(WebLayoutHelper.EndTableCell());
			webForm.Append(WebLayoutHelper.EndTableRow());
			webForm.Append(WebLayoutHelper.EndTable());

			webForm.Append(WebLayoutHelper.EndLayout());
			webForm.Append("</detail></Form>");

			// Must be written after the layout Form closes, because each referenced HTML form is
			// emitted as its own Form element next to it.
			AppendLayoutsUsedInUserRegion(webForm, node);

			webForm.Append("</GxMultiForm>");

			return webForm.ToString();
		}

		// For every html element in the region, the Form whose id equals its formId attribute is
		// copied whole. Nothing is appended when the region is null.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if(node != null)
			{
				foreach(XmlNode htmlNode in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument
					.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		// Builds the second-row table holding controls that the region does not place. It is
		// filled by the Selected variable placeholder, when needed, and by each UI element node.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> forms = GetHtmlForms(contentContainer);

			// For Grid layouts the Selected variable is added here only when neither the region's
			// data elements nor any referenced HTML form's gxAttribute already binds it. With no
			// region at all (null container), it is always added.
			if(LayoutType == DynamicLayoutTypeEnum.Grid &&
				(contentContainer == null ||
				(contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
				!forms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, properties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Each UI element that implements IDynamicLayoutDefinitionNode appends its own unused
			// controls. It receives the region and the HTML forms so it can check what is already
			// placed.
			foreach(BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				(node as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, forms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Maps each html element under the container to the Form in the same document whose id
		// matches its formId, keeping document order. A null container yields an empty list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> ret = new List<XmlNode>();
			if(contentContainer != null)
			{
				foreach(XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
				{
					ret.Add(contentContainer.OwnerDocument
					.SelectSingleNode("//Form[@id=\""
					+ htmlNode.Attributes["formId"].Value + "\"]"));
				}
			}
			return ret;
		}

		// XPath for abstract-form data elements bound to the Selected variable. For example, if
		// GetVariableNameFromId("Selected") returned "Selected_X", the expression is
		// .//data[@attribute="&Selected_X"].
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&"
				+ GetVariableNameFromId("Selected") + "\"]";
			}
		}


		// Same lookup as above for HTML forms, where variables appear as gxAttribute elements
		// keyed by AttID.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&"
				+ GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// XPath union, so the user region can be either a table or a section carrying the
		// UserRegion control name.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion")
				+ "\"] | .//section[@controlName=\"" + GetControlNameFromId("UserRegion")
				+ "\"]";
			}
		}

		// Matches grid elements carrying this layout's Grid control name. It is used relative to
		// the user region, never against the whole document.
		public string GridXpathSearchExpression
		{
			get
			{
				return ".//grid[@controlName=\"" + GetControlNameFromId("Grid")
				+ "\"]";
			}
		}

		// Parses the part's editable content into a new document. When a user region exists, it is
		// copied verbatim; otherwise an empty responsive table named after UserRegion is
		// generated.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument webFormNode = new XmlDocument();
			webFormNode.LoadXml(webFormPart.EditableContent);
			node = webFormNode.SelectSingleNode(UserRegionXpathSearchExpression);

			if(node != null)
			{
				DynamicLayoutTypeEnum layoutType = LayoutType;
				// A Grid layout whose stored region lacks the named grid is rejected before any
				// output is written for the region.
				if(layoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}

				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());

				//Content
				sb.Append(WebLayoutHelper.BeginTableCell());

				// Placeholder grid for a region that does not exist yet: a grid wrapping an empty
				// GridTable with a single empty row.
				if(LayoutType == DynamicLayoutTypeEnum.Grid)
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

		#endregion

		#region IWebFormGenerator Members
		// This node produces only the abstract form, so the concrete web form is always an empty
		// string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		#endregion

		#region IVariablesGenerator Members
		// Lazy iterator that yields one Boolean "Selected" variable for Grid layouts, used for
		// multirow processing, and nothing for other layout types.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			//Add variable required for multirow processing
			if(LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				Variable multiRowVariable = new Variable(varPart);
				multiRowVariable.Type = eDBType.Boolean;

				yield return new FormVariable(multiRowVariable, "Selected");
			}
		}

		#endregion
		
		#region IMethodsGenerator Members

		// Start and Refresh always get a placeholder comment. Load and all grid-related ids get
		// text only for Grid layouts and return null otherwise. Any unlisted id is delegated to
		// the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			switch(method.InternalId)
			{
				case "Start":
				case "Refresh":
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "Load":
					if(LayoutType == DynamicLayoutTypeEnum.Grid)
					{
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					return null;
				case "UpdatePagingControls":
				case "UserPagingFirst":
				case "UserPagingNext":
				case "UserPagingLast":
				case "UserPagingPrevious":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "HideMultipleActions":
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
				case "'SaveGridSettings'":
				case "RefreshGridPanelActions":
				case "HideSingleActions":
				case "LoadGridState":
				case "SaveGridState":
				case "SubGridSearch":
					if(LayoutType == DynamicLayoutTypeEnum.Grid)
					{
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					return null;
				default:
					return base.GetMethod(method);
			}					
		}

		// Parses the Events part source of the owning object into code fragments, collects the
		// generated events, and returns the source of the first one whose definition InternalId
		// equals eventId. It returns null when there is no match.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			BaseCollection<CodeFragment> lines = CodeFragment.GetParsedEventLines(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> methods = GetEventsPartGeneratedEvents(lines);

			MethodDefAttribute method = methods.Keys.FirstOrDefault(def => def.InternalId == eventId);

			if(method != null)
			{
				return methods[method].Source;
			}
			
			return null;
		}

		// No method receives generated parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-written parameters are never preserved for any method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Returns the InternalName of each direct child of the UI elements node, in child order,
		// including children that are not dynamic-layout nodes.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> toRet = new List<string>();
			foreach(BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				toRet.Add(node.InternalName);
			}
			return toRet;
		}

		// Returns the first event child whose MethodName matches exactly, or null when none
		// matches.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// When the events node is absent this returns an empty sequence rather than null, so
		// callers can enumerate without checking.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
			return (eventsNode as BaseDesignerNode)?.Children.OfType<LayoutDefinitionEventNode>() ??
				System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
		}
		#endregion

		#region  IDynamicLayoutRootNode Members

		// Works on a fresh copy of the stored user region: it is transformed in place and
		// serialized, so the web form part itself is not modified.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows,
			string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode root = GetDynamicLayoutWebFormRoot();
			ApplyGridTransformations(root, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return root.OuterXml;
		}


		// Order matters. HTML forms are collected before any edit while formId values are still
		// original. Grid settings and the Selected binding run before renaming because they locate
		// nodes by layout names. Renaming precedes UpdateHtmlForms so the processor receives final
		// markup.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows,
			bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();

			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			// The grid's layout name must be a key in controlNameMap.
			// AddControlTransformationsForGrids adds it only when content.ImplementsGrid() is
			// true; otherwise this lookup throws KeyNotFoundException. Unique is passed only when
			// the content asks for it in the grid control.
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows,
				content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(),
				content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(),
				content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			// Removal runs after instance transformations and before renaming, while the slot
			// search expressions still match layout names.
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		// Finds attribute and action slots that no content node fills (no LayoutSlotName equals
		// the slot's InternalName) and deletes their elements from the region and from every HTML
		// form.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> forRemoval = new List<XmlNode>();

			foreach(LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
				.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach(XmlNode attribute in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
				{
					forRemoval.Add(attribute);
				}

				foreach(XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach(XmlNode htmlAttribute in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
					{
						forRemoval.Add(htmlAttribute);
					}
				}
			}

			foreach(LayoutDefinitionActionNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
				.Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach(XmlNode action in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
				{
					forRemoval.Add(action);
				}

				foreach(XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach(XmlNode htmlAction in htmlForm.SelectNodes(atts.GetHTMLFormSearchExpression()))
					{
						forRemoval.Add(htmlAction);
					}
				}
			}

			// Nodes are gathered first and removed afterwards so that no element is removed while
			// its XmlNodeList is still being enumerated.
			foreach(XmlNode control in forRemoval)
			{
				control.ParentNode.RemoveChild(control);
			}

		}

		// Appends one row to the first grid table, containing a section with an item per invisible
		// attribute and per invisible variable. It does nothing when both lists are empty or no
		// grid/table exists.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// Slots are computed from the stored web form, so they reflect the layout's original
			// variable names rather than the renamed ones in the node being edited.
			IEnumerable<string> variableSlots = GetVariableSlotsInWebForm();
			IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(variableSlots);
			IEnumerable<string> invisibleVariables = content.GetInvisibleVariables(variableSlots);

			if(Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
			{
				return;
			}

			XmlNode gridNode = node.SelectSingleNode(".//grid/table");
			if(gridNode == null)
			{
				return;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach(string attid in invisibleAttributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(attid));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach(string varName in invisibleVariables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(varName));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The markup is parsed into its own document and then imported, because a node can
			// only be appended to the document that owns it.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(sb.ToString());
			gridNode.AppendChild(gridNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

		// Lazy. Each enumeration re-reads the stored web form and yields the InternalName of every
		// variable node whose variable appears in the region or in any referenced HTML form.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
			foreach(LayoutDefinitionVariableNode vn in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if(node.SelectSingleNode(vn.VariableXpathSearchExpression) != null
					|| htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(vn.VariableHTMLXpathSearchExpression) != null))
				{
					yield return vn.InternalName;
				}
			}
		}

		// Every content node transforms the region first. Then, for each HTML form, every content
		// node transforms that form, all against the same UI elements node.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode lduenode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				contentNode.ApplyTransformation(node, lduenode);
			}

			foreach(XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach(IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlForm, lduenode);
				}
			}
		}

		// Applies instance settings to the grid element: generated name, collection, custom
		// properties (columns, order, conditions, paging, unique), maximum rows, data selector and
		// the Selected binding.
		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection,
			Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows,
			string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
			Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
		{
			// An absent grid raises an error naming the object and the expected grid control name.
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

			if(gridNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, ((KBObjectPart)FormDesignerPart).KBObject.Name, GetControlNameFromId("Grid")));
				
			}

			// After this line the grid no longer carries its layout name, so later lookups by
			// GridXpathSearchExpression would not find it.
			gridNode.Attributes["controlName"].Value = gridControlName;

			if(gridSDTCollection != null)
			{
				WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			}

			XmlDocument customPropertyDoc = new XmlDocument();
			if(gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProps = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Mapped variable names are replaced in both raw and XML-escaped form. For
				// example, "&Selected_X" is also matched as "&amp;Selected_X". Entries with a null
				// target are skipped.
				foreach(KeyValuePair<string, string> item in variableNameMap.Where(x => x.Value != null))
				{
					customProps = customProps.Replace(item.Key, item.Value);
					customProps = customProps.Replace(item.Key.Replace("&", "&amp;"),
						item.Value.Replace("&", "&amp;"));
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(customProps);
				// Each breakpoint count is written as text into a Property/Name + Value pair. For
				// example, columnsSmall = 2 yields Name "multi_columns_sm" with Value "2",
				// replacing an existing value if present.
				SetCustomProperty(doc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(doc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(doc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(doc, "multi_columns_lg", columnsLarge.ToString());

				customPropertyDoc.InnerXml = doc.OuterXml;
			}
			else
			{
				// A grid without stored custom properties starts from an empty Properties root so
				// the settings below can still be appended.
				customPropertyDoc.InnerXml = "<Properties></Properties>";
			}

			// ControlOrder is written only for a non-empty order, while ControlWhere is always
			// written, replacing any value from the stored properties.
			if(!string.IsNullOrEmpty(orders))
			{
				SetProperty(customPropertyDoc, "ControlOrder", orders);
			}
			SetProperty(customPropertyDoc, "ControlWhere", conditions);
			// "InfiniteScrolling" selects infinite scrolling with a Form scrollbar when scrollBar
			// is "Form" and a Grid scrollbar for any other value. Every other paging mode becomes
			// one page at a time.
			if(pagingMode == "InfiniteScrolling")
			{
				SetProperty(customPropertyDoc, "InfiniteScrolling", "Infinite scrolling");
				if(scrollBar == "Form")
				{
					SetProperty(customPropertyDoc, "ScrollBar", "Form");
				}
				else
				{
					SetProperty(customPropertyDoc, "ScrollBar", "Grid");
				}
			}
			else
			{
				SetProperty(customPropertyDoc, "InfiniteScrolling", "One page at a time");
			}
			// The unique property is set only when a Unique object exists and carries Data.
			if(unique?.Data != null)
			{
				SetProperty(customPropertyDoc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
			}
			// The whole properties document is serialized back into the attribute, replacing the
			// original value.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertyDoc.OuterXml);

			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			// The data selector is stored as a reference string, and its parameters are joined
			// with commas. For example, parameters ["&A", "&B"] become "&A,&B".
			if(dataSelector != null)
			{
				SetXmlProperty(gridNode, "dataSelector",
				new KBObjectReference(dataSelector).ToString());
				SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// Looks up a Property by the text of its Name child. It rewrites the sibling Value when
		// found; otherwise it appends a new Property under the Properties element.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode old = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			XmlNode newProp;
			XmlNode newName;
			if(old != null)
			{
				old.ParentNode.SelectSingleNode("./Value").InnerText = value;
			}
			else
			{
				newProp = customPropDoc.CreateElement("Property");
				newName = customPropDoc.CreateElement("Name");
				XmlNode newValue = customPropDoc.CreateElement("Value");
				newName.InnerText = propName;
				newValue.InnerText = value;

				newProp.AppendChild(newName);
				newProp.AppendChild(newValue);

				customPropDoc.SelectSingleNode("//Properties").AppendChild(newProp);
			}
		}

		// With row selection on, every Selected reference in the grid and the HTML forms is
		// rebound to the mapped name. An error is thrown when no reference exists anywhere. With
		// row selection off, all those references are removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if(shouldIncludeRowSelection)
			{
				// Despite its name, oldSelectKey holds the mapped target, for example "&" +
				// GetMultirowIsSelectedVariableName(). The key is present only if
				// AddControlTransformationsForGrids ran for grid content.
				string oldSelectKey = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool isSelectVariableDefined = false;
				foreach(XmlNode select in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					select.Attributes["attribute"].Value = oldSelectKey;
					isSelectVariableDefined = true;
				}

				foreach(XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach(XmlNode select in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						select.Attributes["AttID"].Value = oldSelectKey;
						isSelectVariableDefined = true;
					}
				}

				if(!isSelectVariableDefined)
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, ((KBObjectPart)FormDesignerPart).KBObject.Name));
				}
			}
			else
			{
				foreach(XmlNode select in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					select.ParentNode.RemoveChild(select);
				}
				foreach(XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach(XmlNode select in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						select.ParentNode.RemoveChild(select);
					}
				}
			}
		}

		// The WebFormNode serves as the HTML form processor that receives each form and supplies
		// its new id.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			return node.OuterXml;
		}

		// Same pipeline as the grid case without grid settings, slot removal or invisible
		// attributes. Here the maps are built before the HTML forms are collected; both steps read
		// only the stored form or the untouched node.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();

			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Keys and values carry the leading "&", as built in
		// AddControlTransformationsForAuxiliaryVariables, so they match data/@attribute in the
		// region and gxAttribute/@AttID in HTML forms directly.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach(KeyValuePair<string, string> item in auxiliarVariablesMap)
			{
				foreach(XmlNode var in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", item.Key)))
				{
					var.Attributes["attribute"].Value = item.Value;
				}
			}

			foreach(XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach(KeyValuePair<string, string> item in auxiliarVariablesMap)
				{
					foreach(XmlNode var in htmlForm.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", item.Key)))
					{
						var.Attributes["AttID"].Value = item.Value;
					}
				}
			}
		}

		// Renames controlName and onClickEvent in the region, and eventGX, Event, ControlName and
		// id in the HTML forms. XPath starting with // is evaluated from the document root, so
		// these matches cover the whole owning document, not just the given node.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach(KeyValuePair<string, string> item in controlNameMap)
			{
				foreach(XmlNode control in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", item.Key)))
				{
					WebLayoutHelper.SetProperty(control, "controlName", item.Value);
				}
			}

			foreach(KeyValuePair<string, string> eventEntry in layoutEventsMap)
			{
				foreach(XmlNode eventNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventEntry.Key)))
				{
					WebLayoutHelper.SetProperty(eventNode, "onClickEvent", eventEntry.Value);
				}
			}

			foreach(XmlNode htmlNode in htmlFormNodes.Values)
			{
				foreach(KeyValuePair<string, string> eventEntry in layoutEventsMap)
				{
					foreach(XmlNode eventNode in htmlNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", eventEntry.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "eventGX", eventEntry.Value);
					}
					foreach(XmlNode eventNode in htmlNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", eventEntry.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "Event", eventEntry.Value);
					}
				}

				foreach(KeyValuePair<string, string> item in controlNameMap)
				{
					foreach(XmlNode control in htmlNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", item.Key)))
					{
						WebLayoutHelper.SetProperty(control, "ControlName", item.Value);
					}
				}

				foreach(KeyValuePair<string, string> item in controlNameMap)
				{
					foreach(XmlNode control in htmlNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", item.Key)))
					{
						WebLayoutHelper.SetProperty(control, "id", item.Value);
					}
				}
			}
		}

		// Each form's inner XML is handed to the processor, which returns a new id. The region's
		// html element that referenced the old id is then pointed at it.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach(KeyValuePair<string, XmlNode> entry in htmlFormNodes)
			{
				XmlNode formReference = node.SelectSingleNode(".//html[@formId=\"" + entry.Key + "\"]");
				int newFormId = processor.AddHTMLFormSection(entry.Value.InnerXml);
				formReference.Attributes["formId"].Value = newFormId.ToString();
			}
		}

		// Maps each html element's formId to its Form element in the same document. Two html
		// elements with the same formId make Dictionary.Add throw an ArgumentException.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> ret = new Dictionary<string, XmlNode>();
			foreach(XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				ret.Add(htmlNode.Attributes["formId"].Value,
					node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
			}
			return ret;
		}

		// Rewrites event source in four regex passes: control names, variables used as controls,
		// plain variables, then quoted Do targets. Conditional slots are stripped last. Control
		// names go first so that variable passes work on text whose control references are already
		// mapped.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

			//Now replace web controls
			layoutSource = Regex.Replace(layoutSource, @"\W(\w+)\W",
				new ControlMatchEvaluator(controlNameMap).Evaluator);

			//Variables used as controls
			layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?",
				new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

			//Now replace variables
			layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
				new ControlMatchEvaluator(variableNameMap).Evaluator);

			// Matches Do followed by whitespace and a single- or double-quoted name. The greedy .+
			// extends to the last quote on that line, and the whole quoted text is looked up in
			// methodNameMap.
			layoutSource = Regex.Replace(layoutSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
				new ControlMatchEvaluator(methodNameMap).Evaluator);

			layoutSource = RemoveUnneededSlots(layoutSource, content);

			return layoutSource;
		}

		// Only contents that implement a grid have conditional slots removed; other sources are
		// returned unchanged.
		private string RemoveUnneededSlots(string layoutSource, ILayoutContent content)
		{
			if(content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(layoutSource, content);
			}
			return layoutSource;
		}

		// Removes the GridHasRowSelection slot when the content has no row selection, and the
		// GridHasGridAssociatedActions slot when it has no actions. Both checks are independent.
		private string RemoveUnneddedSlotsForGrids(string layoutSource, ILayoutContent content)
		{
			string ret = layoutSource;

			if(!content.HasRowSelection())
			{
				ret = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", ret);
			}

			//We need to remove the grid.HasActions sentences
			if(!content.HasActions())
			{
				ret = Jalnora.SELDAZO.Common.LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", ret);
			}
			return ret;
		}

		// Any exception is logged and swallowed, so callers may receive partly filled maps.
		// Auxiliary variables still land in variableNameMap because the five-map overload copies
		// them there.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			try
			{
				Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
				GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
			}
			catch(System.Exception e)
			{
				LanviRa.Utils.ErrorHandler.ExceptionToAllLogs(e, this.Model);
			}
		}

		// Fills the maps in a fixed order: the UserRegion mapping, grid entries, content-node
		// entries, auxiliary variables, then every remaining name found in the stored form. Later
		// steps skip names already mapped, so explicit content mappings take precedence over
		// generated ones.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			// Dictionary.Add throws on an existing key, so the maps passed in must start empty.
			// The same holds for auxiliary keys copied into variableNameMap when a content node
			// has already mapped that variable.
			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

			foreach(KeyValuePair<string, string> item in auxiliarVariablesMap)
			{
				variableNameMap.Add(item.Key, item.Value);
			}

			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		// For grid contents, maps the layout grid name to the content's grid control name and "&"
		// + Selected variable to "&" + the content's is-selected variable.
		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if(content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode lduNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode node in content.GetContentNodes())
			{
				node.AddControlsToTransformationMap(lduNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Each auxiliary variable maps "&Name" to "&" + the generated panel's name for it; an
		// indexer assignment overwrites any existing entry.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach(Variable var in GetAuxiliarVariables())
			{
				variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
			}
		}

		// Every element in the stored region with a non-empty controlName that is still unmapped
		// gets the name the content generates for it.
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap,
			XmlNode dynLayoutForm)
		{
			foreach(XmlNode control in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if(!controlNameMap.ContainsKey(control.Attributes["controlName"].Value))
				{
					controlNameMap[control.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(control.Attributes["controlName"].Value);
				}
			}
		}

		// Runs only when the region has at least one html element. Unmapped ControlName values get
		// the content's generated name, while unmapped id values are prefixed with the parent's
		// InternalName, for example "Main" and "Btn" give "Main_Btn".
		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			foreach(XmlNode form in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach(XmlNode control in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if(!controlNameMap.ContainsKey(control.Attributes["ControlName"].Value))
					{
						controlNameMap[control.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(control.Attributes["ControlName"].Value);
					}
				}
				foreach(XmlNode control in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if(!controlNameMap.ContainsKey(control.Attributes["id"].Value))
					{
						controlNameMap[control.Attributes["id"].Value] = Parent.InternalName + "_" + control.Attributes["id"].Value;
					}
				}
			}
		}

		/// <summary>
		/// Returns the name of the classes applied to the items of a grid, in the case of custom patterns.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			// Splits the grid item table's class attribute on spaces, trims the parts and drops
			// empties, so "Card  Item" yields "Card" and "Item". A missing table, attribute or
			// value yields an empty sequence.
			XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if(node != null && node.Attributes != null && node.Attributes["class"] != null)
			{
				string classValue = node.Attributes["class"].Value;
				if(!string.IsNullOrEmpty(classValue))
				{
					return classValue.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}

			return System.Linq.Enumerable.Empty<string>();
		}

		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string controlName = null;

			XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			if(node != null && node.Attributes["controlName"] != null)
			{
				controlName = node.Attributes["controlName"].Value;
			}

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> discarded = new Dictionary<string, string>();
			// The stored grid table must carry a controlName: a null name makes the indexer throw
			// ArgumentNullException, and a name absent from the map throws KeyNotFoundException.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, discarded);

			return controlNameMap[controlName];
		}

		/// <summary>
		/// Returns the collection of auxiliar variables.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			// Auxiliary variables are the object's variables that are not standard and not among
			// the names returned by LastGeneratedVariables.
			var layoutGeneratedVariables = LastGeneratedVariables();
			return ((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		/// <summary>
		/// Returns the root for the webform editablecontent of the layout definition.
		/// </summary>
		/// <returns></returns>
		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			// Reparses the part on every call, so each caller gets its own document and edits to
			// the returned node never reach the part. The result is null when the stored form has
			// no user region.
			XmlDocument webformRoot = new XmlDocument();
			webformRoot.LoadXml(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<WebFormPart>().EditableContent);
			return webformRoot.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		// doc must be an XmlDocument whose root is Properties. A Property whose Name text equals
		// propName has its Value replaced; otherwise a new Property/Name/Value is appended under
		// the root.
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlNode propValueNode = ((XmlNode)doc).SelectSingleNode("//Name[text() = '" + (string)propName + "']/parent::Property/Value");
			if(propValueNode != null)
			{
				propValueNode.InnerText = (string)propValue;
			}
			else
			{
				XmlNode newProp = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
				XmlNode newName = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
				newName.InnerText = (string)propName;
				XmlNode newValue = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
				newValue.InnerText = (string)propValue;

				newProp.AppendChild(newName);
				newProp.AppendChild(newValue);

				((XmlNode)doc).SelectSingleNode("/Properties").AppendChild(newProp);
			}
		}

		// Overwrites the attribute when it exists; otherwise it creates the attribute in the
		// node's owner document and appends it before setting its value.
		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			if(node.Attributes[name] != null)
			{
				node.Attributes[name].Value = value;
			}
			else
			{
				XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attribute);
				attribute.Value = value;
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
