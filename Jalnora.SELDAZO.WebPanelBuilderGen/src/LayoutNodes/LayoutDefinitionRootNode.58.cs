/*
 * Builds and transforms the web form of a dynamic layout definition node that is edited in the
 * panel designer. GetAbstractWebForm wraps the stored user region in a GxMultiForm document.
 * GetVariables and GetMethod supply the layout's generated variable and its method stubs. For an
 * instance of the layout, GetControlsAndVariablesTransformationMap first builds name maps from the
 * ILayoutContent. ApplyGridTransformations or ApplyDetailTransformations then use those maps to
 * rename controls, variables and events in a freshly parsed copy of the user region and its linked
 * html Forms, and end by registering the forms with an IHTMLFormProcessor. GetMappedSource applies
 * the same maps to event source text with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.CustomPropDefs;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Udm.Framework.FormulaItems;
using Jalnora.Udm.Framework.Helpers;
using Jalnora.Udm.Framework.LanguageModel;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.Common.Extensions.Language;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Text.RegularExpressions;
using LanviRa;
using Jalnora.Common.Properties;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// These MethodDef, ControlDef and VariableDef entries declare the ids that this class passes
	// to GetControlNameFromId and GetVariableNameFromId, such as "MainTable",
	// "UnusedItemsSection", "UserRegion", "Grid", "GridTable" and "Selected". Their name patterns
	// contain {InternalName}, for example "Selected_{InternalName}". The method ids in this block
	// are also the cases handled by GetMethod.
	[
	NodeDefinition("WebPanelDesignerDynamicLayout", false, @"LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons),
		InternalNameVisible=false, CaptionProperties="Title"),
	MethodDef("DisplaySingleActions", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true),
	MethodDef("DisplayPersistentActions", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true),
	MethodDef("HideMultipleActions", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true),
	MethodDef("UserPagingFirst", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true),
	MethodDef("HideSingleActions", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true),
	MethodDef("RefreshGridPanelActions", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true),
	MethodDef("Load", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Load", true),
	MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Refresh", true),
	MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Start", true),
	MethodDef("UpdatePagingControls", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true),
	MethodDef("LoadGridState", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true),
	MethodDef("SaveGridState", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true),
	MethodDef("SubGridSearch", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true),
	ControlDef("MainTable", ControlType_Enum.System, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false),
	VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true),
	MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true),
	ControlDef("Grid", ControlType_Enum.System, ControlVisibilityType_Enum.Public, "Grid", true),
	ControlDef("UnusedItemsSection", ControlType_Enum.System, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true),
	ControlDef("UserRegion", ControlType_Enum.System, ControlVisibilityType_Enum.Public, "UserRegion", true),
	ControlDef("GridTable", ControlType_Enum.System, ControlVisibilityType_Enum.Public, "GridTable", true),
	MethodDef("UserPagingLast", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true),
	MethodDef("UserPagingNext", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true),
	MethodDef("UserPagingPrevious", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)
	]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		#region Properties and overrides
		public override string InternalCaption
		{
			get 
			{ 
				
				// A null or empty Title falls back to the base caption, so the node is never shown
				// with a blank caption.
				if(string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
					
				return Title; 
			}
		}


		[
		System.ComponentModel.DefaultValue(WebFormGenerators_Enum.UsePanelsProperty),
		System.ComponentModel.Category("Web Form Generation"),
		BaseDesignerNodeVisibleResolver(""),
		NodePropertyDefinition
		]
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

		// The base resolver is tried first. This override resolves only WebFormGenerator, choosing
		// UsePanelsProperty when the model's web form defaults are responsive and
		// UsePanelsFixedWidth otherwise, so it can differ from the DefaultValue attribute. Any
		// other property name that the base does not resolve throws WebPanelDesignerException.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}

			if (propertyName == "WebFormGenerator")
			{
				bool isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model as IPropertyBag);
				value = isResponsive ? WebFormGenerators_Enum.UsePanelsProperty : WebFormGenerators_Enum.UsePanelsFixedWidth;
				return true;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// WebFormGenerator is reported as not visible and every other property as visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}

			return true;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The && short-circuits, so when the components check fails the location check never
			// runs and no location warning is added.
			return (ValidateComponentsPresence(output) && ValidateObjectLocation(output));
		}

		// Walks the parent chain from the edited object up toward the DesignerLayouts folder. If
		// the folder does not exist, nothing is checked. If the chain ends without reaching it, a
		// warning is added but the method still returns true, so validation never fails here.
		private bool ValidateObjectLocation(OutputMessages output)
		{
			KBObject kbObject = (KBObject)FormDesignerPart.KBObject;
			Folder layoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

			if(layoutsFolder == null)
			{
				return true;
			}

			while (kbObject != null && kbObject.Key != layoutsFolder.Key)
			{
				kbObject = kbObject.Parent;
			}

			if(kbObject == null)
			{
				output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
			}

			return true;
		}

		// A missing UI elements child and an empty one are treated alike: an error is added and
		// false is returned.
		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}
		#endregion

		#region GetAbstractWebForm and subroutines

		// Produces a GxMultiForm with a detail Form whose MainTable has two rows: the user region
		// in the first row and the unused items section in the second. Html Forms referenced from
		// the user region are copied after the detail Form as sibling Forms.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();

			XmlNode node;

			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");

			sb.Append(WebLayoutHelper.BeginLayout());

			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("MainTable"), null));

			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());

			// Must run first: it sets node, which is null when the stored web form has no user
			// region table. The two later steps read it.
			this.AppendDynamicLayoutContent(sb, webFormPart, out node);

			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());

			this.AppendUnusedControlsContent(sb, webFormPart, node);

			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndLayout());

			sb.Append("</detail></Form>");

			// Runs after the detail Form is closed, so the copied Forms become children of
			// GxMultiForm and not of the detail Form.
			this.AppendLayoutsUsedInUserRegion(sb, node);

			sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		// Each html element inside the user region carries a formId. The Form with that id is
		// looked up in the whole owning document and its full XML is appended. With a null node
		// nothing is appended.
		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				var userRegionLayoutFormsIds = node.SelectNodes(".//html");

				foreach (XmlNode n in userRegionLayoutFormsIds)
				{
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + n.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}

		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)

		{
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));

			sb.Append(WebLayoutHelper.BeginTableRow());

			var userRegionLayoutForms = GetHtmlForms(contentContainer);

			// For an inline region, the Selected variable is emitted here only when the user
			// region (or its absence) does not already place it, either as a data element or as a
			// gxAttribute in a linked html form. This keeps exactly one copy of the variable in
			// the output.
			if (this.LayoutType == DynamicLayoutTypeEnum.InlineRegion &&
				(contentContainer == null ||
				(contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null && !userRegionLayoutForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> variableAttributes = new Dictionary<string, object>();

				// The variable is placed without a label.
				variableAttributes.Add("labelPosition", "None");

				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, variableAttributes));

				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Only children that implement IDynamicLayoutDefinitionNode take part. Each child
			// appends its own unused-control content, given the user region and its html forms so
			// that it can skip what is already placed.
			IEnumerable<IDynamicLayoutDefinitionNode> childNodes = GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode).Cast<IDynamicLayoutDefinitionNode>();


			foreach (var node in childNodes)
			{
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, userRegionLayoutForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());
		}

		// Resolves each html element under the container to its Form element through the formId
		// attribute. The lookup is done from the owning document, because Forms are siblings of
		// the detail Form and not descendants of the container. A null container gives an empty
		// list.
		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> forms = new List<XmlNode>();

			if (contentContainer != null)
			{
				var userRegionLayoutFormsIds = contentContainer.SelectNodes(".//html");

				foreach (XmlNode n in userRegionLayoutFormsIds)
				{
					forms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + n.Attributes["formId"].Value + "\"]"));
				}
			}
			

			return forms;
		}

		// Finds the Selected variable in the abstract form, where variables are data elements
		// whose attribute is "&" plus the name. For example, if the variable name is
		// "Selected_Orders", the expression is .//data[@attribute="&Selected_Orders"].
		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// The same lookup for html forms, where the variable appears as a gxAttribute element
		// whose AttID holds the "&" name.
		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
			}
		}

		// Locates the user region table by its controlName. GetAbstractWebForm,
		// GetDynamicLayoutWebFormRoot and AppendDynamicLayoutContent use it to decide whether a
		// region exists.
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
			}
		}

		// Locates the layout's grid by its controlName, relative to the node the expression is
		// applied to.
		public string GridXpathSearchExpression
		{
			get
			{
				return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";
			}
		}

		// Parses the part's editable content into a private document. When a user region table
		// exists, its XML is copied as is; an inline region must then contain the grid. Otherwise
		// an empty responsive user region is emitted, holding, for an inline region, an empty grid
		// with a GridTable of one empty row. The out node stays in the parsed document, so callers
		// can reach its html Forms through OwnerDocument.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument webFormXmlDoc = new XmlDocument();

			webFormXmlDoc.LoadXml(webFormPart.EditableContent);

			node = webFormXmlDoc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node == null)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));

				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell());

				if (this.LayoutType == DynamicLayoutTypeEnum.InlineRegion)
				{
					sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));

					sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("GridTable"), null));

					sb.Append(WebLayoutHelper.BeginTableRow());

					sb.Append(WebLayoutHelper.EndTableRow());

					sb.Append(WebLayoutHelper.EndTable());

					sb.Append(WebLayoutHelper.EndGrid());
				}

				sb.Append(WebLayoutHelper.EndTableCell());

				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.EndTable());
			}
			else
			{
				// An inline region's stored user region has to contain the grid control, because
				// the grid transformations later depend on it.
				if (this.LayoutType == DynamicLayoutTypeEnum.InlineRegion && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}

				sb.Append(node.OuterXml);
			}
		}

		#endregion

		#region IWebFormGenerator and ISelectWebFormGenerator implementations

		public string GetWebForm(WebFormPart webFormPart)
		{
			// The abstract form from GetAbstractWebForm carries the layout, so this generator
			// contributes no web form text.
			return string.Empty;
		}

		#endregion

		#region IVariablesGenerator implementation

		// Only an inline region yields a variable: one Boolean registered under the id "Selected",
		// which the grid's row selection uses. Other layout types yield nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.LayoutType == DynamicLayoutTypeEnum.InlineRegion)
			{
				var variable = new Variable(varPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "Selected");
			}
			yield break;
		}

		#endregion

		#region IMethodsGenerator implementation

		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;

			// Start and Refresh always get placeholder comment text, with method.MethodType
			// inserted into it. Load gets it only for an inline region. The grid, action and
			// paging ids below get stub text for an inline region and null otherwise. Any other id
			// is resolved by the base class.
			switch (methodId)
			{
				case "Start":
				case "Refresh":
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.InlineRegion)
					{
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
					return null;
				case "DisplaySingleActions":
				case "DisplayPersistentActions":
				case "DisplayMultipleActions":
				case "HideSingleActions":
				case "HideMultipleActions":
				case "RefreshGridPanelActions":
				case "UMultirowItemSelected":
				case "MultirowItemSelectedSubroutine":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "UpdatePagingControls":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "SubGridSearch":
					if (this.LayoutType == DynamicLayoutTypeEnum.InlineRegion)
					{
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					}
					return null;
			}

			return base.GetMethod(method);
		}

		// Parses the events part source of the edited object into the events generated for this
		// node. It then returns the source of the first event whose InternalId equals eventId, or
		// null when there is no match.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));

			MethodDefAttribute standardEventDef = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);

			if (standardEventDef != null)
			{
				return generatedEvents[standardEventDef].Source;
			}

			return null;
		}

		// No parameters are produced for any method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Always false, whichever method is passed.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region IGetInlineUserControlCustomizableFields implementation

		// Lists the InternalName of every child of the UI elements node, in child order. These are
		// the fields an instance can customize.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> customizableFields = new List<string>();


				LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

				foreach (var node in uiElementsNode.Children)
				{
					customizableFields.Add(node.InternalName);
				}

			return customizableFields;
		}

		#endregion

		#region Calculation of dynamic grid SQL

		// Returns the first child of the events node that is a LayoutDefinitionEventNode with the
		// given MethodName, or null when none matches.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();


				return eventsNode.Children.FirstOrDefault(n => (n is LayoutDefinitionEventNode) && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// A missing events node gives an empty sequence. Children that are not event nodes are
		// filtered out.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();

			if (eventsNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}
				return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		#endregion

		#region transform web form into layout


		// Works on a fresh parse of the stored user region, so the stored part is not modified.
		// The returned XML is the transformed user region table. Html form content reaches the
		// caller only through processor.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string,string> methodNameMap)
		{
			XmlNode node = this.GetDynamicLayoutWebFormRoot();

			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return node.OuterXml;
		}

		// The order of steps matters. htmlFormNodes is keyed by the original formIds and is
		// collected before anything is renamed, because UpdateHtmlForms later uses those keys.
		// Instance and removal steps see layout-side names, so they must run before
		// AddNamespaceToControlNamesAndEvents renames controls and events. UpdateHtmlForms must
		// come after all renaming so the processor receives the final html.
		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string,string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			Dictionary<String, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(node);
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;
			Dictionary<string, string> auxiliarVarsNameMap;
			
			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();
			auxiliarVarsNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVarsNameMap);

			// The Grid lookup requires content.ImplementsGrid() to be true. Only then does
			// AddControlTransformationsForGrids add the Grid key; otherwise the indexer throws
			// KeyNotFoundException.
			ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
			//transform generated auxiliar variables to panel variables
			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVarsNameMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			UpdateHtmlForms(node, htmlFormNodes, processor);

			// Runs last and appends a row of invisible items to the grid table, after its controls
			// have been renamed.
			this.AddInvisibleAttributes(node, content);
		}

		// A layout attributes table or action is removed when no content node has a LayoutSlotName
		// equal to its InternalName. Matches are removed from the abstract form and from every
		// html form. Nodes are gathered first and removed afterwards, so the tree is not modified
		// while XPath results are being enumerated.
		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();

			foreach (var childNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (var applicableNodeInAbstractForm in node.SelectNodes(childNode.AttributesTableXpathSearchExpression))
				{
					nodesToRemove.Add((XmlNode)applicableNodeInAbstractForm);
				}

				foreach (var userRegionForm in htmlFormNodes.Values)
				{
					foreach (var applicableNodeInHtmlForm in userRegionForm.SelectNodes(childNode.AttributesTableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add((XmlNode)applicableNodeInHtmlForm);
					}
				}
			}

			//remove actions that no longer are on the instance
			foreach (var childNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (var applicableNodeInAbstractForm in node.SelectNodes(childNode.GetAbstractFormSearchExpression()))
				{
					nodesToRemove.Add((XmlNode)applicableNodeInAbstractForm);
				}

				foreach (var userRegionForm in htmlFormNodes.Values)
				{
					foreach (var applicableNodeInHtmlForm in userRegionForm.SelectNodes(childNode.GetHTMLFormSearchExpression()))
					{
						nodesToRemove.Add((XmlNode)applicableNodeInHtmlForm);
					}
				}
			}

			foreach (XmlNode nodeReference in nodesToRemove)
			{
				nodeReference.ParentNode.RemoveChild(nodeReference);
			}
		}

		// Runs only when the instance has invisible attributes or variables and the form has a
		// grid table. It builds one table row whose cell holds a section listing the attributes,
		// then the variables, each as its own section item. The row is appended as the last child
		// of the grid table.
		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> invisibleAttrs = content.GetInvisibleAttributes();
			IEnumerable<string> invisibleVars = content.GetInvisibleVariables();
			XmlNode page;
			StringBuilder source;
			XmlDocument pageDocument;

			if (!Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttrs) || !Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVars))
			{
				page = node.SelectSingleNode(".//grid/table");

				if (page != null)
				{
					source = new StringBuilder();

					source.Append(WebLayoutHelper.BeginTableRow());

					source.Append(WebLayoutHelper.BeginTableCell());

					source.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

					foreach (var attr in invisibleAttrs)
					{
						source.Append(WebLayoutHelper.BeginSectionItem());

						source.Append(WebLayoutHelper.Attribute(attr));

						source.Append(WebLayoutHelper.EndSectionItem());
					}

				    foreach (var var in invisibleVars) 
				    {
						source.Append(WebLayoutHelper.BeginSectionItem());

						source.Append(WebLayoutHelper.Variable(var));

						source.Append(WebLayoutHelper.EndSectionItem());
				    }

					source.Append(WebLayoutHelper.EndSection());

					source.Append(WebLayoutHelper.EndTableCell());

					source.Append(WebLayoutHelper.EndTableRow());

					// The row is parsed into a separate document and imported with ImportNode,
					// because XmlNode.AppendChild rejects a node that belongs to another document.
					pageDocument = new XmlDocument();

					pageDocument.LoadXml(source.ToString());

				    page.AppendChild(page.OwnerDocument.ImportNode(pageDocument.DocumentElement, true));
				}
			}
		}

		// Every content node transforms the abstract form first. Then, for each html form, every
		// content node transforms that form in turn. Each content node receives the UI elements
		// node to find its layout counterpart.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode absLayoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach(IDynamicLayoutContentNode childNode in contentNodes)
			{
				childNode.ApplyTransformation(node, absLayoutNode);
			}
			
			foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
			{
					foreach (IDynamicLayoutContentNode childNode in contentNodes)
					{
						childNode.ApplyTransformationToHtmlForm(htmlFormNode, absLayoutNode);
					}
				
			}

		}

		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
		{
			// The grid is required; when it is missing, WebPanelDesignerException names the object
			// and the expected grid control.
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);

			if (gridNode == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
			}

			// The grid takes the instance's grid control name here, so this rename does not depend
			// on the later generic pass.
			gridNode.Attributes["controlName"].Value = gridControlName;

			// The collection property is set only when a collection name is given. With null, any
			// collection already stored in the layout is kept.
			if (gridSDTCollection != null) WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
			XmlDocument customPropertiesDoc = new XmlDocument();

			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				// Variable names can appear raw or XML-escaped inside this attribute value, so
				// both spellings are replaced. For example, "&Selected_X" is also searched as
				// "&amp;Selected_X". These are plain substring replaces, so a key that is a prefix
				// of another variable name also matches inside that longer name.
				string xml = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

				foreach (var entry in variableNameMap)
				{
					xml = xml.Replace(entry.Key, entry.Value);
					xml = xml.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
				}

				XmlDocument doc = new XmlDocument();

				doc.LoadXml(xml);

				// The four column counts are written only when the grid already had custom
				// properties. In the else branch below they are left out.
				SetCustomProperty(doc, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(doc, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(doc, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(doc, "multi_columns_lg", columnsLarge.ToString());

				// SetProperty appends new entries under the root /Properties element, so the
				// loaded XML is expected to have Properties as its root element, just as the else
				// branch guarantees.
				customPropertiesDoc.InnerXml = doc.OuterXml;
			}
			else
			{
				customPropertiesDoc.InnerXml = "<Properties></Properties>";
			}

			// Ordering is written only when it is non-empty, while ControlWhere below is always
			// written, whatever conditions holds.
			if (!string.IsNullOrEmpty(orders))
			{
				SetProperty(customPropertiesDoc, "ControlOrder", orders);
				
			}

			SetProperty(customPropertiesDoc, "ControlWhere", conditions);

			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertiesDoc.OuterXml);
			// maxRows is stored as text in the grid's rows attribute, for example 10 becomes "10".
			SetXmlProperty(gridNode, "rows", maxRows.ToString());
			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		// When a Property whose Name text equals propName exists, its Value is updated in place.
		// Otherwise a new Property with Name and Value is appended under the first Properties
		// element found anywhere in the document.
		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			XmlNode existingNameNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

			if (existingNameNode != null)
			{
				existingNameNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
				return;
			}

			XmlNode pageProperty = customPropDoc.CreateElement("Property");
			XmlNode nameNode = customPropDoc.CreateElement("Name");
			XmlNode valueNode = customPropDoc.CreateElement("Value");
			nameNode.InnerText = propName;
			valueNode.InnerText = value;

			pageProperty.AppendChild(nameNode);
			pageProperty.AppendChild(valueNode);

			customPropDoc.SelectSingleNode("//Properties").AppendChild(pageProperty);
		}

		// With row selection, every Selected placeholder is renamed to the instance's variable: in
		// the grid subtree (node here is the grid) and anywhere in the html forms. For example,
		// "&Selected_Orders" might become "&OrdersSelected". The method throws if no placeholder
		// was found. Without row selection, every placeholder is removed.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				// The key is present only when AddControlTransformationsForGrids ran for grid
				// content; otherwise the indexer throws KeyNotFoundException.
				string selectedMultirowVariableName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
				bool variableFound = false;

				foreach (XmlNode gridSelectionVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					gridSelectionVariable.Attributes["attribute"].Value = selectedMultirowVariableName;
					variableFound = true;
				}

				foreach (var layoutNode in htmlFormNodes.Values)
				{
					foreach (XmlNode gridSelectionVariable in layoutNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						gridSelectionVariable.Attributes["AttID"].Value = selectedMultirowVariableName;
						variableFound = true;
					}
				}

				if (!variableFound)
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				
				foreach (XmlNode gridSelectionVariable in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					gridSelectionVariable.ParentNode.RemoveChild(gridSelectionVariable);
				}

				foreach (var layoutNode in htmlFormNodes.Values)
				{
					foreach (XmlNode gridSelectionVariable in layoutNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						gridSelectionVariable.ParentNode.RemoveChild(gridSelectionVariable);
					}
				}
			}
		}

		// Like GetGridAbstractWebForm, but for a detail layout. webFormNode is passed as the
		// IHTMLFormProcessor that receives the html forms.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = this.GetDynamicLayoutWebFormRoot();

			this.ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

			return node.OuterXml;
		}

		// Applies the same mapping as the grid path in the same order. It has no grid step, no
		// removal of elements missing from the instance and no invisible attributes row.
		// htmlFormNodes is still collected before any rename, so UpdateHtmlForms can find the html
		// elements by their original formIds.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string,string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode absLayoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;
			Dictionary<string, string> auxiliarVarsNameMap;
			Dictionary<String, XmlNode> htmlFormNodes;

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();
			auxiliarVarsNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVarsNameMap);

			htmlFormNodes = this.GetHTMLFormNodes(node);

			//transform generated auxiliar variables to panel variables
			this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVarsNameMap);

			this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		// Keys and values are full "&" names. A data element's attribute or a gxAttribute's AttID
		// must equal a key exactly to be renamed. Abstract form nodes are handled first, then each
		// html form.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
			{
				foreach (XmlNode variableNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", pair.Key)))
				{
					variableNode.Attributes["attribute"].Value = pair.Value;
				}
			}

			foreach (var layoutNode in htmlFormNodes.Values)
			{
				foreach (var pair in auxiliarVariablesMap)
				{
					foreach (XmlNode variableNode in layoutNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key)))
					{
						variableNode.Attributes["AttID"].Value = pair.Value;
					}
				}
			}
		}

		// Renames controlName and onClickEvent in the abstract form, and eventGX, Event,
		// ControlName and id in the html forms. Paths that begin with "//" are evaluated from the
		// document root, so each search covers the whole parsed web form and not only the given
		// subtree or form.
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<String, XmlNode> htmlFormNodes)
		{
			foreach (var pair in controlNameMap)
			{
				foreach (XmlNode controlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(controlNode, "controlName", pair.Value);
				}
			}

			foreach (var pair in layoutEventsMap)
			{
				foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(eventNode, "onClickEvent", pair.Value);
				}
			}


			foreach(var layoutNode in htmlFormNodes.Values)
			{
				foreach (var pair in layoutEventsMap)
				{
					foreach (XmlNode eventNode in layoutNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "eventGX", pair.Value);
					}
					foreach (XmlNode eventNode in layoutNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(eventNode, "Event", pair.Value);
					}
				}

				foreach (var pair in controlNameMap)
				{
					foreach (XmlNode controlNode in layoutNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(controlNode, "ControlName", pair.Value);
					}
				}

				foreach(var pair in controlNameMap)
				{
					foreach (XmlNode controlNode in layoutNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(controlNode, "id", pair.Value);
					}
				}
				
			}
		}

		// Each html form's inner XML is handed to the processor, which returns a new form id. The
		// matching html element's formId is then rewritten to that id, so the returned user region
		// points at the registered form and not at the layout's own Form.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
			{
				XmlNode htmlElementNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");
				
				int newFormId = processor.AddHTMLFormSection(pair.Value.InnerXml);
				htmlElementNode.Attributes["formId"].Value = newFormId.ToString();

			}
		}

		// Maps each html element's formId to its Form element in the owning document. A formId
		// that appears twice makes Dictionary.Add throw ArgumentException.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> formsCache = new Dictionary<string, XmlNode>();

			foreach (XmlNode htmlNodes in node.SelectNodes(".//html"))
			{
				formsCache.Add(htmlNodes.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNodes.Attributes["formId"].Value + "\"]"));
			}

			return formsCache;
		}

		// Rewrites event source text for an instance in four regex passes, each handing its
		// matches to a ControlMatchEvaluator built over one map. Whole words go through the
		// control map. "&variable" followed by one of the webControlProperties names, ignoring
		// case, goes through the variable-as-control map. Remaining "&variable" tokens go through
		// the variable map. Quoted names after Do go through the method map. For example, in "Do
		// 'LoadGridState(Orders)'" the quoted text is the captured group.
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;
			Dictionary<string, string> methodNameMap;

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			methodNameMap = content.GetMethodNameTransformationMap(this);

			layoutSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

			layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

			layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

			layoutSource = Regex.Replace(layoutSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

			// Slot removal runs after the renaming passes, on the mapped text.
			layoutSource = RemoveUnneededSlots(layoutSource, content);

			return layoutSource;
		}

		// Only grid content has conditional slots removed; any other content returns the source
		// unchanged.
		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			if (content.ImplementsGrid())
			{
				return RemoveUnneddedSlotsForGrids(eventSource, content);
			}

			return eventSource;
		}

		// GridHasRowSelection is removed when the content has no row selection, and
		// GridHasGridAssociatedActions is removed when it has no actions. When both apply, both
		// are removed one after the other.
		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string newSource = eventSource;

			if (!content.HasRowSelection())
			{
				newSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", newSource);
			}

			if (!content.HasActions())
			{
				newSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", newSource);
			}

			return newSource;
		}

		// The auxiliary map is kept local and discarded, but its entries still reach
		// variableNameMap, because the five-argument version copies them there.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVarMap = new Dictionary<string,string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVarMap);
		}

		// Fills the maps in a fixed order: UserRegion first, then grid, children and auxiliary
		// variables. Last, names found in the stored abstract and html forms are added only for
		// keys that are still free, so every explicit mapping from an earlier step wins over the
		// generated default.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string,string> auxiliarVariablesMap)
		{
			//userregion always is there.
			LayoutDefinitionUIElementsNode absLayoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

				// Add throws ArgumentException when a child already mapped the same "&" key, so
				// auxiliary variables must not share a name with a mapped child variable.
				foreach (KeyValuePair<string, string> var in auxiliarVariablesMap)
				{
					variableNameMap.Add(var.Key, var.Value);
				}

			// Fresh parse of the stored web form. The stored form must contain the user region
			// table, because a null root would make the following SelectNodes calls throw.
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				// The indexer overwrites any existing entry, so the grid's selection mapping
				// replaces an earlier one rather than throwing.
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode absLayoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode childNode in content.GetContentNodes())
			{
				childNode.AddControlsToTransformationMap(absLayoutNode, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		// Maps each auxiliary variable as "&Name" to "&" plus the generated panel's name for it,
		// so the keys match data/@attribute and gxAttribute/@AttID values directly.
		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable var in this.GetAuxiliarVariables())
			{
				variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
			}
		}

		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// The "//" path searches the whole owning document, including the html Forms. Empty
			// controlName values are skipped, and names already in the map keep their mapping.
			foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
				{
					controlNameMap[controlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["controlName"].Value);
				}
			}
		}

		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// The inner searches start at the document root and do not use htmlNode, so the outer
			// loop only decides whether they run. With no html element, no ControlName or id
			// mapping is added.
			foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["ControlName"].Value))
					{
						controlNameMap[controlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNode.Attributes["ControlName"].Value);
					}
				}

				foreach (XmlNode controlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(controlNode.Attributes["id"].Value))
					{
						// Html ids get the parent node's InternalName as a prefix. For example, a
						// parent "Orders" and id "btnOk" give "Orders_btnOk".
						controlNameMap[controlNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + controlNode.Attributes["id"].Value;
					}
				}
			}
		}

		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			// Reads the class attribute of the first grid table in the stored form and splits it
			// on spaces, dropping empty pieces. For example, "Row  Card" yields "Row" and "Card".
			// A missing table or class gives an empty sequence.
			XmlNode gridNode =  this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

			if (gridNode != null && gridNode.Attributes != null && gridNode.Attributes["class"] != null)
			{
				string styleClass = gridNode.Attributes["class"].Value;

				if (!string.IsNullOrEmpty(styleClass))
				{
					
					return styleClass.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
				}
			}

			return Enumerable.Empty<string>();
		}

		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string controlName;
			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;
			
			controlName = null;
			
			XmlNode node = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
			
			if( node != null)
			{
				// The grid table must carry a controlName that the map contains. A null name makes
				// the indexer below throw ArgumentNullException, and an unmapped name throws
				// KeyNotFoundException.
				controlName = node.Attributes["controlName"]?.Value;
			}

			controlNameMap = new Dictionary<string,string>();
			variableNameMap = new Dictionary<string,string>();
			varAsControlNameMap = new Dictionary<string,string>();

			// The full map is built only to translate this one layout name into the instance's
			// name.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			return controlNameMap[controlName];
		}

		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			// Auxiliary variables are the object's non-standard variables that are not among those
			// the layout itself last generated, such as its Selected variable.
			var layoutGeneratedVariables = this.LastGeneratedVariables();

			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			// Each call parses the part's editable content again, so the returned node belongs to
			// a new document. Changes to it never reach the stored part. The result is null when
			// there is no user region table.
			XmlDocument root = new XmlDocument();

			root.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);

			return root.SelectSingleNode(UserRegionXpathSearchExpression);
		}
		#endregion

		/*HELPERS*/
		private static void SetProperty(object doc, object propName, object propValue)
		{
			XmlDocument document;
			XmlNode propertyNode;
			XmlNode pageProperty;
			XmlNode valueNode;

			document = (XmlDocument)doc;

			// Looks for the Value of the Property whose Name text equals propName. An existing
			// Value is overwritten; otherwise a Property with Name and Value is appended to the
			// root Properties element.
			valueNode = document.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

			if (valueNode != null)
			{
				valueNode.InnerText = (string)propValue;
				return;
			}

			pageProperty = document.CreateNode(XmlNodeType.Element, "Property", null);
			document.SelectSingleNode("/Properties").AppendChild(pageProperty);

			propertyNode = document.CreateNode(XmlNodeType.Element, "Name", null);
			propertyNode.InnerText = (string)propName;
			pageProperty.AppendChild(propertyNode);

			valueNode = document.CreateNode(XmlNodeType.Element, "Value", null);
			valueNode.InnerText = (string)propValue;
			pageProperty.AppendChild(valueNode);
		}

		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			// A missing attribute is created before it is assigned, so this works both for new
			// attributes such as rows and for existing ones.
			if(node.Attributes[name] == null)
			{
				XmlAttribute checkAtt = node.OwnerDocument.CreateAttribute(name);

				node.Attributes.Append(checkAtt);
			}

			node.Attributes[name].Value = value;
		}

		public override int GetHelpPageId()
		{
			// Returns the same fixed id for every instance of this node.
			return 20787;
		}
	}
}
