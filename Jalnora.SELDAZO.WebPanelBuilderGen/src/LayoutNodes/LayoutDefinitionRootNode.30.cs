/*
 * Represents the root node of a dynamic web panel layout in the designer and turns its stored web
 * form into generation output. GetAbstractWebForm wraps the stored user region, or a default
 * skeleton when there is none, into a multi-form XML with an unused-items section and the HTML
 * forms it references. The grid and detail paths reparse the stored form and build name maps from
 * an ILayoutContent through GetControlsAndVariablesTransformationMap. They then rewrite the XML in
 * a fixed order: variables, per-instance content, control and event names, and finally the
 * registration of HTML form sections. GetMappedSource applies the same maps to event source with
 * regular expressions. Validation, default property values and method stubs depend on LayoutType
 * and on the children of the UI elements and events nodes.
 */
using LanviRa.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Location;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.References.PropertyBrowserTypes.Editors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Core.UI.Framework.Operations;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.GXPlorerAutoIntegration;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The attributes declare the static controls, the events, the private subroutines and the
	// private Selected variable this layout contributes; several name patterns carry an
	// {InternalName} placeholder.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("UserRegion", ControlType_Enum.IsStaticName)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.IsStaticName)]
    [ControlDef("Grid", ControlType_Enum.IsStaticName)]
	[ControlDef("GridTable", ControlType_Enum.IsStaticName)]
	[ControlDef("MainTable", ControlType_Enum.IsStaticName, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]

    [MethodDef("Load", MethodType_Enum.Event)]
    [MethodDef("Start", MethodType_Enum.Event)]
    [MethodDef("Refresh", MethodType_Enum.Event)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'")]
    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'")]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'")]
	[MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'")]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'")]

	[VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}")]

    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'")]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'")]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'")]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'")]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'")]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'")]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'")]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'")]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'")]

    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, 
		ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{       
        public override string InternalCaption
        {
            get
            {
				// Falls back to the base caption when Title is null or empty, so an untitled
				// layout still shows a caption.
				return string.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title;
            }
        }

		// IsVisibleProperty hides this property from the grid, and GetDefaultValue computes its
		// default from the model's responsive setting.
		[Category("Web Form Generation")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue(WebFormGenerators_Enum.GeneXus16Onward)]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The base resolver is asked first, so only properties it does not resolve reach the
			// cases below; any property name other than WebFormGenerator ends in a
			// WebPanelDesignerException that names the property and this node's path.
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;
			else if (propertyName == "WebFormGenerator")
			{
				// A responsive model defaults to GeneXus16Onward, and any other model defaults to
				// GeneXus15.
				bool isResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
				value = isResponsive ? WebFormGenerators_Enum.GeneXus16Onward : WebFormGenerators_Enum.GeneXus15;
				return true;
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only WebFormGenerator is hidden; every other property name is reported visible.
			if (propertyName == "WebFormGenerator")
				return false;
			else
				return true;
		}

		// Runs the component check first; because of the && short-circuit, a layout with no
		// components skips the location check entirely.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool valid = true;

			valid = valid && ValidateComponentsPresence(output);
			valid = valid && ValidateObjectLocation(output);

			return valid;
		}

		private bool ValidateObjectLocation(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			KBObject kbObject = (KBObject)this.FormDesignerPart.KBObject;
			Folder designerLayoutsFolder = Folder.Get(FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("DesignerLayouts"));

			// When the model has no DesignerLayouts folder, the location check does nothing.
			if (designerLayoutsFolder != null)
			{
				// Climbs from the KB object through its parents until it meets the DesignerLayouts
				// folder; reaching a null parent means the object lies outside that folder.
				while (kbObject != null && kbObject.Key != designerLayoutsFolder.Key)
					kbObject = (KBObject)kbObject.Parent;

				if (kbObject == null)
				{
					Jalnora.Common.Diagnostics.OutputError errMsg = new Jalnora.Common.Diagnostics.OutputError(
						string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name),
						Jalnora.Common.Diagnostics.MessageLevel.Error,
						new FormDesignerPosition(this));
					output.Add(errMsg);
				}
			}
			// A misplaced object is reported as an error message, but the method still returns
			// true, so the result of InternalValidateData depends only on the components check.
			return true;
		}

		private bool ValidateComponentsPresence(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			// A missing UI elements node and one with no children are treated alike: a warning is
			// added and validation returns false.
			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				Jalnora.Common.Diagnostics.OutputError errMsg = new Jalnora.Common.Diagnostics.OutputError(
					Messages.DynamicLayoutMustContainComponents,
					Jalnora.Common.Diagnostics.MessageLevel.Warning,
					new FormDesignerPosition(this));
				output.Add(errMsg);
				return false;
			}
			return true;
		}

		#region IAbstractWebFormGenerator implementation

		// Produces one Form with id 1 whose main table has two rows: the user region content, then
		// the unused items section. Referenced HTML forms are appended after that Form, inside the
		// same GxMultiForm root.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">");
            sb.Append("<Form id=\"1\" type=\"layout\">");
            sb.Append("<detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            XmlNode contentContainer;
            // contentContainer receives the stored user region node, or null when the stored form
            // has none; both of the later steps accept null.
            AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, contentContainer);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");

			// Runs after the layout Form is closed, so each referenced HTML form becomes a sibling
			// Form element rather than nested content.
			AppendLayoutsUsedInUserRegion(sb, contentContainer);

            sb.Append("</GxMultiForm>");

			return sb.ToString();
		}

		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			if (node != null)
			{
				// Each html placeholder names its form through formId; the matching Form element
				// is looked up in the stored document and copied verbatim.
				foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
				{
					sb.Append(node.OwnerDocument.SelectSingleNode(@"//Form[@id=" + htmlNode.Attributes["formId"].Value + @"]").OuterXml);
				}
			}
		}

        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

			// The Selected variable cell is added only for Default layouts, and only when the
			// variable is placed neither in the user region's data nodes nor in any referenced
			// HTML form; this includes the case where there is no stored user region at all.
			if (LayoutType == DynamicLayoutTypeEnum.Default &&
				(contentContainer == null ||
				(contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null &&
				!htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";
				// labelPosition None makes the variable render without a label in the unused items
				// row.
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, properties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Each UI element child that implements IDynamicLayoutDefinitionNode appends its own
			// unused controls, given the stored user region (possibly null) and its HTML forms.
			foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Returns an empty list when contentContainer is null, so callers can query the result
		// without a null check; the order follows the html placeholders.
		List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			List<XmlNode> htmlForms = new List<XmlNode>();
			if(contentContainer != null)
				foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode(@"//Form[@id=""" + htmlNode.Attributes["formId"].Value + @"""]"));
			return htmlForms;
		}

		public string SelectedVariableXpathSearchExpression
		{
			// Built from the variable name with an & prefix, which is how abstract forms hold
			// variable references in a data element's attribute value.
			get { return @".//data[@attribute=""&" + GetVariableNameFromId("Selected") + @"""]"; }
		}

		public string SelectedVariableHTMLXpathSearchExpression
		{
			// Same lookup for HTML forms, where the reference sits in a gxAttribute element's
			// AttID.
			get { return @".//gxAttribute[@AttID=""&" + GetVariableNameFromId("Selected") + @"""]"; }
		}
		public string UserRegionXpathSearchExpression
		{
			get { return @".//table[@controlName=""" + GetControlNameFromId("UserRegion") + @"""]"; }
		}

		public string GridXpathSearchExpression
		{
			get { return @".//grid[@controlName=""" + GetControlNameFromId("Grid") + @"""]"; }
		}
		
        // Parses the part's editable content afresh; node is set to the stored user region table,
        // or to null when there is none.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(webFormPart.EditableContent);
			node = (XmlNode)doc.SelectSingleNode(UserRegionXpathSearchExpression);

			// Without a stored user region, a default skeleton is emitted: an empty responsive
			// UserRegion table and, for Default layouts, a Grid holding a GridTable with one empty
			// row.
			if (node == null)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                if (this.LayoutType == DynamicLayoutTypeEnum.Default)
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
            else
            {
                // A stored user region is copied as is, but for Default layouts it must contain
                // the Grid control; otherwise generation stops with GridNotFoundInLayout.
                if (this.LayoutType == DynamicLayoutTypeEnum.Default)
                {
                    string controlNameFromId = GetControlNameFromId("Grid");
                    XmlNodeList gridNodes = node.SelectNodes(GridXpathSearchExpression);
                    if (gridNodes.Count == 0)
                        throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, controlNameFromId));
                }
                sb.Append(node.OuterXml);
            }
		}

		#endregion
		
		#region IWebFormGenerator implementation

		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		#endregion

		#region IVariablesGenerator implementation

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Only Default layouts declare a variable: a Boolean bound to the Selected id,
			// matching the VariableDef attribute on the class.
			if(LayoutType == DynamicLayoutTypeEnum.Default)
			{
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "Selected");
			}
		}

		#endregion

		#region IMethodsGenerator

		// Grid subroutine ids get a stub comment body only in Default layouts and null otherwise.
		// Load is likewise limited to Default, while Start and Refresh always receive the
		// placeholder comment that names the method type. Ids not listed here are left to the base
		// class.
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodName = method.InternalId;
			switch (methodName)
			{
				case "SaveGridSettings":
				case "SaveGridState":
				case "LoadGridState":
				case "UpdatePagingControls":
				case "UMultirowItemSelected":
				case "MultirowItemSelectedSubroutine":
				case "UserPagingFirst":
				case "UserPagingPrevious":
				case "UserPagingNext":
				case "UserPagingLast":
				case "RefreshGridPanelActions":
				case "SubGridSearch":
				case "HideSingleActions":
				case "HideMultipleActions":
				case "DisplaySingleActions":
				case "DisplayMultipleActions":
				case "DisplayPersistentActions":
					if (this.LayoutType == DynamicLayoutTypeEnum.Default)
						return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
					return null;

				case "Load":
					if (this.LayoutType == DynamicLayoutTypeEnum.Default)
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					return null;

				case "Start":
				case "Refresh":
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

				default:
					return base.GetMethod(method);
			}
		}

		// Parses the current Events part source into fragments, asks the base class which
		// generated events they define, and returns the source of the one whose InternalId equals
		// eventId, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
			Jalnora.Common.Collections.BaseCollection<CodeFragment> fragments = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> definedMethods = base.GetEventsPartGeneratedEvents(fragments);

			MethodDefAttribute attribute = definedMethods.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (attribute != null)
				return definedMethods[attribute].Source;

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
		#endregion

		// Lists the InternalName of each direct child of the UI elements node, in child order.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> fields = new List<string>();

			foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				fields.Add(node.InternalName);
			}
			return fields;
		}

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Returns null when no child of the events node is an event node with that MethodName.
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			// Unlike GetLayoutDefinitionEventNode, an absent events node yields an empty sequence
			// here.
			LayoutDefinitionEventsNode node = this.GetChildByType<LayoutDefinitionEventsNode>();

			if (node == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();

			return node.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		#region Grid

		// Transforms a fresh copy of the stored user region, so repeated calls start from the same
		// stored form and never modify the part itself.
		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

			return node.OuterXml;
		}

		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // HTML forms are collected before any change, keyed by their original formId, so later
            // steps can still find them after renames.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            // All four maps come from one call, and the auxiliary variable entries also end up in
            // variableNameMap.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The grid is renamed and configured first, using the mapped name of the layout's Grid
            // control.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters());
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            // Instance transformations and slot removal run before
            // AddNamespaceToControlNamesAndEvents rewrites control names and events.
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			// UpdateHtmlForms hands each HTML form's InnerXml to the processor, so every change to
			// the HTML forms must come before it; AddInvisibleAttributes only touches the abstract
			// form and can follow.
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			// Nodes are collected first and removed afterwards, so no selected node list is walked
			// while its document changes.
			List<XmlNode> nodesToRemove = new List<XmlNode>();

			// An attributes slot is dropped when no content node uses its InternalName as
			// LayoutSlotName. With content slots {A} and attribute slots A and B, only B's tables
			// are removed, from the abstract form and from every HTML form.
			foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
					nodesToRemove.Add(attNode);
				foreach (XmlNode attNodeHTML in htmlFormNodes.Values)
					foreach (XmlNode attNodeHTML2 in attNodeHTML.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
						nodesToRemove.Add(attNodeHTML2);
			}

			// Action slots follow the same rule, using the action node's own search expressions.
			foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
					nodesToRemove.Add(attNode);
				foreach (XmlNode attNodeHTML in htmlFormNodes.Values)
					foreach (XmlNode attNodeHTML2 in attNodeHTML.SelectNodes(atts.GetHTMLFormSearchExpression()))
						nodesToRemove.Add(attNodeHTML2);
			}

			foreach (XmlNode removeNode in nodesToRemove)
				removeNode.ParentNode.RemoveChild(removeNode);
			
		}

		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			// Bound slots come from the stored form, not from node, so they reflect the slots
			// placed before any transformation.
			IEnumerable<string> boundAttributes = GetVariableSlotsInWebForm();
			IEnumerable<string> invisibleAttributes = content.GetInvisibleAttributes(boundAttributes);
			IEnumerable<string> invisibleSlots = content.GetInvisibleVariables(boundAttributes);			
			XmlNode gridTable;
			StringBuilder sb;
			XmlDocument doc;

			// Nothing is added when both lists are empty.
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleSlots))
				return;

			// The invisible section goes into the first grid table below node; when there is no
			// such table, the method returns without adding anything.
			gridTable = node.SelectSingleNode(".//grid/table");

			if (gridTable == null)
				return;

			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (string attName in invisibleAttributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(attName));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (string varSlotName in invisibleSlots)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(varSlotName));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			// The markup is parsed in its own document and then imported, because XmlDocument
			// refuses to append a node owned by another document.
			doc = new XmlDocument();
			doc.LoadXml(sb.ToString());
			gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

		// Yields the InternalName of each variable slot that is referenced either in the stored
		// user region or in any of its HTML forms; the sequence is lazy, so the form is parsed
		// only when the sequence is enumerated.
		private IEnumerable<string> GetVariableSlotsInWebForm()
		{
			XmlNode rootNode = this.GetDynamicLayoutWebFormRoot();
			Dictionary<string, XmlNode> htmlFormNodes = this.GetHTMLFormNodes(rootNode);

			foreach(LayoutDefinitionVariableNode varNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (rootNode.SelectSingleNode(varNode.VariableXpathSearchExpression) != null || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
					yield return varNode.InternalName;
			}
		}

		// Every content node transforms the abstract form first, then each HTML form in turn, all
		// against the same UI elements node.
		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode definitionLayout = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode cn in contentNodes)
				cn.ApplyTransformation(node, definitionLayout);

			foreach (XmlNode htmlNode in htmlFormNodes.Values)
				foreach (IDynamicLayoutContentNode cn in contentNodes)
					cn.ApplyTransformationToHtmlForm(htmlNode, definitionLayout);
        }

        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
        {
            XmlNode xpathNode = node.SelectSingleNode(GridXpathSearchExpression);
            // A form without the Grid control cannot be configured as a grid and raises a
            // WebPanelDesignerException.
            if (xpathNode == null)
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
            xpathNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
				WebLayoutHelper.SetProperty(xpathNode, "collection", gridSDTCollection);

            XmlDocument gridCustomPropertiesDoc = new XmlDocument();
            // Column counts are applied only when the grid already carries custom properties;
            // otherwise an empty Properties document is started and no multi_columns values are
            // written.
            if (xpathNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string gridCustomPropertiesXml = xpathNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// The custom properties are an XML string stored inside an attribute, so variable
				// names can appear raw or entity-escaped. Both forms are replaced, for example
				// "&A" to "&B" and also "&amp;A" to "&amp;B".
				foreach (KeyValuePair<string, string> nameTransformation in variableNameMap)
				{
					gridCustomPropertiesXml = gridCustomPropertiesXml.Replace(nameTransformation.Key, nameTransformation.Value);
					gridCustomPropertiesXml = gridCustomPropertiesXml.Replace(nameTransformation.Key.Replace("&","&amp;"), nameTransformation.Value.Replace("&", "&amp;"));
				}
                XmlDocument customPropertyXDoc = new XmlDocument();
                customPropertyXDoc.LoadXml(gridCustomPropertiesXml);

                SetCustomProperty(customPropertyXDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropertyXDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropertyXDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropertyXDoc, "multi_columns_lg", columnsLarge.ToString());

                gridCustomPropertiesDoc.InnerXml = customPropertyXDoc.OuterXml;
            }
            else
            {
                gridCustomPropertiesDoc.InnerXml = "<Properties></Properties>";
            }
            // An empty orders value leaves any stored ControlOrder untouched, while ControlWhere
            // is always written.
            if (!string.IsNullOrEmpty(orders))
                SetProperty(gridCustomPropertiesDoc, "ControlOrder", orders);

            SetProperty(gridCustomPropertiesDoc, "ControlWhere", conditions);

            // InfiniteScrolling paging writes 1, plus a ScrollBar of 1 for Form or 0 for any other
            // value; every other paging mode writes 0 and leaves ScrollBar as stored.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(gridCustomPropertiesDoc, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                    SetProperty(gridCustomPropertiesDoc, "ScrollBar", 1.ToString());
                else
                    SetProperty(gridCustomPropertiesDoc, "ScrollBar", 0.ToString());
            }
            else
                SetProperty(gridCustomPropertiesDoc, "InfiniteScrolling", 0.ToString());

            // The edited properties are written back as a single XML string in the attribute, and
            // rows receives maxRows.
            this.SetXmlProperty(xpathNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", gridCustomPropertiesDoc.OuterXml);
			this.SetXmlProperty(xpathNode, "rows", maxRows.ToString());

			// With a data selector, its object reference and the comma-joined parameters are
			// stored; parameters x and y give x,y.
			if (dataSelector != null)
			{
				this.SetXmlProperty(xpathNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
				this.SetXmlProperty(xpathNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
			}

			UpdateMultirowSelectVariable(xpathNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			// Finds the Name element by its exact text anywhere in the document. A missing
			// property is created with Name and Value under the first Properties element; for an
			// existing one, only its Value is replaced.
			XmlNode propNode = customPropDoc.SelectSingleNode(@"//Property/Name[text()='" + propName + @"']");
			if (propNode == null)
			{
				// Create property
				XmlNode propertyNode = customPropDoc.CreateElement("Property");
				XmlNode nameNode = customPropDoc.CreateElement("Name");
				XmlNode valueNode = customPropDoc.CreateElement("Value");
				nameNode.InnerText = propName;
				valueNode.InnerText = value;
				propertyNode.AppendChild(nameNode);
                propertyNode.AppendChild(valueNode);
				customPropDoc.SelectSingleNode(@"//Properties").AppendChild(propertyNode);
			}
			else
				propNode.ParentNode.SelectSingleNode(@"./Value").InnerText = value;
		}

		// With row selection, every Selected reference in the abstract form and in the HTML forms
		// is renamed to the mapped name. variableNameMap must hold that key, and
		// AddControlTransformationsForGrids adds it only for content that implements a grid.
		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			if (shouldIncludeRowSelection)
			{
				string selectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
				bool selectedVarPresent = false;
				foreach (XmlNode varNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					varNode.Attributes["attribute"].Value = selectedVariableName;
					selectedVarPresent = true;
				}
				foreach (XmlNode htmlNode in htmlFormNodes.Values)
					foreach (XmlNode varNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						varNode.Attributes["AttID"].Value = selectedVariableName;
						selectedVarPresent = true;
					}
					

				// Row selection needs at least one placed Selected variable; if none was found,
				// generation stops with an exception naming the object.
				if (!selectedVarPresent)
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
			}
			else
			{
				// Without row selection, all Selected references are removed from both kinds of
				// form.
				foreach (XmlNode varNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					varNode.ParentNode.RemoveChild(varNode);
				}
				foreach (XmlNode htmlNode in htmlFormNodes.Values)
					foreach (XmlNode varNode in htmlNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
						varNode.ParentNode.RemoveChild(varNode);
			}
		}

		#endregion

		#region Detail
		// Uses the same fresh-copy approach as the grid path but with fewer steps: no grid
		// configuration, no slot removal and no invisible section.
		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();

			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

			return node.OuterXml;
		}

		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode layoutUIElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			//Rename controls to add the layout name
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxVariableNameMap = new Dictionary<string, string>();
			
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxVariableNameMap);

			// HTML forms are gathered before the variable and instance steps change them, and
			// UpdateHtmlForms snapshots them last.
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxVariableNameMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}
		#endregion

		// Keys and values carry the & prefix, as built in
		// AddControlTransformationsForAuxiliaryVariables; for example, a data node whose attribute
		// is &Counter receives the mapped name.
		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> kVP in auxiliarVariablesMap)
			{
				string oldVarName = kVP.Key;
				string newVarName = kVP.Value;
				foreach (XmlNode variableNode in node.SelectNodes(String.Format(@".//data[@attribute=""{0}""]", oldVarName)))
				{
					variableNode.Attributes["attribute"].Value = newVarName;
				}
			}

			foreach (XmlNode htmlNode in htmlFormNodes.Values)
				foreach (KeyValuePair<string, string> kVP in auxiliarVariablesMap)
				{
					string oldVarName = kVP.Key;
					string newVarName = kVP.Value;
					foreach (XmlNode variableNode in htmlNode.SelectNodes(String.Format(@".//gxAttribute[@AttID=""{0}""]", oldVarName)))
					{
						variableNode.Attributes["AttID"].Value = newVarName;
					}
				}
		}

		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			// Because these expressions start with //, they match across the whole owning
			// document, not only below node or the HTML form; every attribute value equal to a key
			// is replaced by the mapped value.
			foreach (KeyValuePair<string, string> kVP in controlNameMap)
			{
				foreach (XmlNode layoutControlNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", kVP.Key)))
					WebLayoutHelper.SetProperty(layoutControlNode, "controlName", kVP.Value);
			}

			foreach (KeyValuePair<string, string> kVP in layoutEventsMap)
			{
				foreach (XmlNode layoutControlNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", kVP.Key)))
					WebLayoutHelper.SetProperty(layoutControlNode, "onClickEvent", kVP.Value);
			}
			
			// In HTML forms, events are rewritten in both the eventGX and Event attributes, and
			// control names in both the ControlName and id attributes.
			foreach(XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> kVP in layoutEventsMap)
				{
					foreach (XmlNode layoutControlNode in htmlForm.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", kVP.Key)))
						WebLayoutHelper.SetProperty(layoutControlNode, "eventGX", kVP.Value);
					foreach (XmlNode layoutControlNode in htmlForm.SelectNodes(String.Format("//*[@Event=\"{0}\"]", kVP.Key)))
						WebLayoutHelper.SetProperty(layoutControlNode, "Event", kVP.Value);
				}
				foreach (KeyValuePair<string, string> kVP in controlNameMap)
				{
					foreach (XmlNode layoutControlNode in htmlForm.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", kVP.Key)))
						WebLayoutHelper.SetProperty(layoutControlNode, "ControlName", kVP.Value);
				}
				foreach (KeyValuePair<string, string> kVP in controlNameMap)
				{
					foreach (XmlNode layoutControlNode in htmlForm.SelectNodes(String.Format("//*[@id=\"{0}\"]", kVP.Key)))
						WebLayoutHelper.SetProperty(layoutControlNode, "id", kVP.Value);
				}
			}
		}

		// Each HTML form's InnerXml goes to the processor, which returns a new form id, and the
		// placeholder's formId is set to that id; a placeholder with formId 3 and a returned id 12
		// ends with formId 12.
		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach(KeyValuePair<string, XmlNode> htmlNodePair in htmlFormNodes)
			{
				XmlNode placeholderNode = node.SelectSingleNode(@".//html[@formId=""" + htmlNodePair.Key + @"""]");
				int htmlFormId = processor.AddHTMLFormSection(htmlNodePair.Value.InnerXml);
				placeholderNode.Attributes["formId"].Value = htmlFormId.ToString();
			}
		}

		// Keys are the placeholders' formId values; Dictionary.Add throws if two placeholders
		// share a formId.
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();

			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode(@"//Form[@id=""" + htmlNode.Attributes["formId"].Value + @"""]"));
			}
			return htmlFormNodes;
		}

		#region Event code
		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> methodNameMap;
			// Builds the same maps as form generation, plus the method map that the content
			// supplies for this layout.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
			methodNameMap = content.GetMethodNameTransformationMap(this);

			string methodSource = layoutSource;

			// Replace control names
			methodSource = Regex.Replace(methodSource, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
            // Applied case-insensitively to &Name followed by one character and a property listed
            // in webControlProperties; it runs before the plain variable pass, which would
            // otherwise match the same &Name.
            methodSource = Regex.Replace(methodSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new MatchEvaluator(new ControlMatchEvaluator(varAsControlNameMap).Evaluator), RegexOptions.IgnoreCase);
			methodSource = Regex.Replace(methodSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
			// Matches Do, whitespace and a quoted subroutine call such as Do 'LoadGridState(X)',
			// up to the last quote on that line, and looks it up in methodNameMap.
			methodSource = Regex.Replace(methodSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodNameMap).Evaluator));

            methodSource = RemoveUnneededSlots(methodSource, content);

            return methodSource;
		}

		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			// Non-grid content keeps every conditional slot.
			if (!content.ImplementsGrid())
				return eventSource;
			else
				return RemoveUnneddedSlotsForGrids(eventSource, content);
		}

		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string parsedSource = eventSource;

			// Each slot is removed only when its feature is absent, so content with both row
			// selection and actions comes back unchanged.
			if (!content.HasRowSelection())
				parsedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", parsedSource);
			if (!content.HasActions())
				parsedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", parsedSource);

			return parsedSource;
		}
		#endregion

		// Overload for callers that do not need the auxiliary map; auxiliary variables still end
		// up in variableNameMap.
		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
            LayoutDefinitionUIElementsNode layoutUIElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            // Uses Add on the fresh maps, so UserRegion is mapped first, and later steps that
            // check ContainsKey keep this entry.
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

			//General control names, not found in each transation
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);			
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

			// Add throws if a child already mapped the same auxiliary variable key.
			foreach (KeyValuePair<string, string> auxVariable in auxiliarVariablesMap)
				variableNameMap.Add(auxVariable.Key, auxVariable.Value);

            //Control names for abstract web form
            XmlNode node = GetDynamicLayoutWebFormRoot();
			// These two steps run last and only fill in names that are not mapped yet, so the
			// specific mappings from grids and children win over the generic ones.
			AddControlTransformationsForAbstractForms(content, controlNameMap, node);
			AddControlTransformationsForHTMLForms(content, controlNameMap, node);
        }

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
				// Maps & plus the Selected variable name to & plus the content's multirow selected
				// variable name.
				variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode node = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach(IDynamicLayoutContentNode childNode in content.GetContentNodes())
				childNode.AddControlsToTransformationMap(node, controlNameMap, variableNameMap, varAsControlNameMap);
		}

		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			foreach (Variable auxVar in GetAuxiliarVariables())
				variableNameMap["&" + auxVar.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxVar.Name);
		}

		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// Skips elements whose controlName is empty; the // expression searches the whole
			// document that holds dynLayoutForm.
			foreach (XmlNode layoutControlNode in dynLayoutForm.SelectNodes(@"//*[@controlName][@controlName!=""""]"))
			{
				if (!controlNameMap.ContainsKey(layoutControlNode.Attributes["controlName"].Value)) // When having layout event sources mapped at the start of the loop, it will be already added
					controlNameMap[layoutControlNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(layoutControlNode.Attributes["controlName"].Value);
			}
		}

		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// For each html placeholder, ControlName and id attributes are read from the whole
			// document that holds dynLayoutForm, and ContainsKey keeps the first mapping of each
			// name.
			foreach (XmlNode hfNode in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode layoutControlNode in dynLayoutForm.SelectNodes(@"//*[@ControlName][@ControlName!=""""]"))
				{
					if (!controlNameMap.ContainsKey(layoutControlNode.Attributes["ControlName"].Value)) // When having layout event sources mapped at the start of the loop, it will be already added
						controlNameMap[layoutControlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(layoutControlNode.Attributes["ControlName"].Value);
				}
				foreach (XmlNode layoutControlNode in dynLayoutForm.SelectNodes(@"//*[@id][@id!=""""]"))
				{
					if (!controlNameMap.ContainsKey(layoutControlNode.Attributes["id"].Value)) // When having layout event sources mapped at the start of the loop, it will be already added
						controlNameMap[layoutControlNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + layoutControlNode.Attributes["id"].Value;
				}
			}
		}

		// Splits the class attribute of the first grid table on spaces and drops empty entries, so
		// "a  b" gives a and b; no table, no class or an empty class yields an empty sequence.
		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode node = GetDynamicLayoutWebFormRoot();
			XmlNode gridTableNode = node.SelectSingleNode("//grid/table");
			if (gridTableNode != null && gridTableNode.Attributes != null && gridTableNode.Attributes["class"] != null)
			{
				string tableClass = gridTableNode.Attributes["class"].Value;

				if (!String.IsNullOrEmpty(tableClass))
					return tableClass.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
			}
			return Enumerable.Empty<string>();
		}

		public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
		{
			string tableClass;

			Dictionary<string, string> controlNameMap;
			Dictionary<string, string> variableNameMap;
			Dictionary<string, string> varAsControlNameMap;

            XmlNode node = GetDynamicLayoutWebFormRoot();
            XmlNode gridTableNode = node.SelectSingleNode("//grid/table");
            // Holds the grid table's controlName, which must be present and mapped, because the
            // dictionary lookup below throws otherwise.
            tableClass = gridTableNode?.Attributes["controlName"]?.Value;

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			varAsControlNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			return controlNameMap[tableClass];
        }

        public IEnumerable<Variable> GetAuxiliarVariables()
		{
			// Auxiliary variables are the object's non-standard variables that
			// LastGeneratedVariables does not list.
			IEnumerable<string> layoutGeneratedVariables = LastGeneratedVariables();
			return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && ! var.IsStandard);
		}

		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			// Parses the web form part on every call, so each caller gets a node in a new
			// document, or null when no UserRegion table exists.
			XmlDocument doc = new XmlDocument();
            doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
		}

		private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            // Updates or inserts a Name/Value property: the first Name with this exact text gets
            // its Value replaced; otherwise a new Property is appended to the root Properties
            // element, which must exist.
            XmlNode node = doc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (node != null)
            {
                node.InnerText = propValue;
            }
            else
            {
                XmlNode nodeProperty = doc.CreateNode(XmlNodeType.Element, "Property", null);
                XmlNode nodeName = doc.CreateNode(XmlNodeType.Element, "Name", null);
                XmlNode nodeValue = doc.CreateNode(XmlNodeType.Element, "Value", null);

                nodeName.InnerText = propName;
                nodeValue.InnerText = propValue;
                nodeProperty.AppendChild(nodeName);
                nodeProperty.AppendChild(nodeValue);

                doc.SelectSingleNode(@"/Properties").AppendChild(nodeProperty);
            }
		}

		private void SetXmlProperty(XmlNode node, string name, string value)
		{
            // Creates the attribute when it is absent, then assigns the value in either case.
            if (node.Attributes[name] == null)
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }
            node.Attributes[name].Value = value;
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}
    }
}
