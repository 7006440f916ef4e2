/*
 * Turns a dynamic layout defined in the designer into abstract web form XML, and declares through
 * attributes the controls, variables and subroutines the layout adds. GetAbstractWebForm builds
 * the designer-time form: it wraps the user region stored in the KB object's WebFormPart in a main
 * table, and adds a second row for controls the layout does not place. When a concrete panel is
 * generated, GetGridAbstractWebForm or GetDetailAbstractWebForm reload that region and run a fixed
 * series of XML rewrites. These rewrites are driven by name maps from
 * GetControlsAndVariablesTransformationMap, and embedded HTML forms are then re-registered through
 * an IHTMLFormProcessor. GetMappedSource applies the same maps to event source text with regular
 * expressions.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The internal ids declared in these attributes are the ones this class later switches on in
	// GetMethod and passes to GetControlNameFromId and GetVariableNameFromId, such as "Grid",
	// "UserRegion", "GridTable" and "Selected". Renaming an id here means renaming every string
	// use of it below.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("DisplaySingleActions", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'")]
	[MethodDef("DisplayPersistentActions", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'")]
	[MethodDef("HideMultipleActions", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'")]
	[MethodDef("UserPagingFirst", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'")]
	[MethodDef("HideSingleActions", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'")]
	[MethodDef("RefreshGridPanelActions", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'")]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start")]
	[MethodDef("UpdatePagingControls", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'")]
    [MethodDef("LoadGridState", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'")]
    [MethodDef("SaveGridState", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'")]
    [MethodDef("SubGridSearch", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'")]
    [ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'")]
    [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Grid")]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "UnusedItemsSection")]
    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "UserRegion")]
    [ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "GridTable")]
	[MethodDef("UserPagingLast", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'")]
	[MethodDef("UserPagingNext", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'")]
	[MethodDef("UserPagingPrevious", MethodType_Enum.RuleSubroutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'")]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, 
        IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, 
        INodeIsVisibleProperty
	{
        // The caption shown for the node follows the Title property whenever it has text. A null
        // or empty Title falls back to the base caption.
        public override string InternalCaption
        {
            get
            {
                if ((string.IsNullOrEmpty(Title)))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return Title;
                }
            }
        }

		// The DefaultValue attribute names the dynamic layout generator, but GetDefaultValue below
		// computes the real default from the model, and IsVisibleProperty keeps this property
		// hidden from the property grid.
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue(WebFormGenerators_Enum.WebPanelDynamicLayout)]
		[NodePropertyDefinition]
        [Category("Web Form Generation")]
		public WebFormGenerators_Enum WebFormGenerator { get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); } set { SetPropertyValue("WebFormGenerator", value); } }

		// The base resolver is asked first. Only WebFormGenerator is resolved here, and any other
		// name the base does not handle throws, so a new NodePropertyDefinition needs a default in
		// one of the two places.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			else if (propertyName == "WebFormGenerator")
			{
				// A responsive model gets the dynamic layout generator. Any other model gets the
				// smart devices generator.
				if (WebFormDefaultsProperty.IsResponsive(((KBObjectPart)FormDesignerPart).Model))
					value = (WebFormGenerators_Enum.WebPanelDynamicLayout);
				else
				{
					value = (WebFormGenerators_Enum.WebPanelSmartDevices);
				}
				return true;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		// WebFormGenerator is the only property this node hides; every other name is reported
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "WebFormGenerator")
			{
				return false;
			}
			else
			{
				return true;
			}
		}

        protected override bool InternalValidateData(OutputMessages output)
        {
            // The && chain short-circuits: when the components check fails, the location check is
            // not run, so a layout with no components reports only the warning.
            return
                true &&
                ValidateComponentsPresence(output) &&
                ValidateObjectLocation(output);
        }

        // Walks the parent chain of the KB object until it reaches the DesignerLayouts folder or
        // runs out of parents. If the folder does not exist in the model, nothing is checked. It
        // returns true even after adding an error, so the error reaches the output without
        // stopping the validation chain.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject kbObject = FormDesignerPart.KBObject as KBObject;
            Folder designerFolder = Folder.Get(((KBObjectPart)FormDesignerPart).Model, new QualifiedName("DesignerLayouts"));

            if (designerFolder != null)
            {
                // The loop ends either on the folder itself, meaning the object lies somewhere
                // beneath it, or on null after passing the top of the hierarchy.
                while (kbObject != null && kbObject.Key != designerFolder.Key)
                {
                    kbObject = kbObject.Parent;
                }

                // Only a null result means the object was never found under the folder, so only
                // that case reports the error.
                if (kbObject == null)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                }
            }

            return true;
        }

        // The layout must have a UI elements child with at least one child of its own. A missing
        // UI elements node and an empty one give the same warning and the same false result.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();

            if (uiElements == null || uiElements.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }
		// Builds one GxMultiForm string. Form 1 holds a main table of two rows: the first row has
		// the user region, and the second has the section for unused controls. The region node
		// returned by AppendDynamicLayoutContent feeds both later steps, so the order of these
		// calls matters. The node is null when the stored form has no user region.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();            
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			XmlNode node;
			// After this call, node holds the user region of the stored form, or null when a blank
			// region was just written in its place. The two later steps treat null as a layout
			// with no content.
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
            // The HTML forms that the region refers to are written after Form 1 closes, as sibling
            // Form elements, because the region only points at them through formId.
            AppendLayoutsUsedInUserRegion(sb, node);
			sb.Append("</GxMultiForm>");
			return sb.ToString();
		}

        /// <summary>
        /// Include the html forms referenced from the User Region
        /// </summary>
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                // For each html element anywhere inside the region, the Form element whose id
                // equals its formId is looked up in the same document and copied whole.
                foreach (XmlNode html in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode(string.Concat("//Form[@id=", html.Attributes["formId"].Value, "]")).OuterXml);
                }
            }
        }

		// Fills the second row of the main table. A multiple-rows layout must show the Selected
		// variable somewhere, so a label-less copy is added here when the region lacks it. After
		// that, each UI element child appends its own unused controls, given the region and the
		// list of HTML forms.
		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            List<XmlNode> htmlFormNodes = GetHtmlForms(contentContainer);

            // The variable is added only for multiple-rows layouts, and only when the region is
            // null or holds no matching data element and no HTML form holds a matching
            // gxAttribute. For example, a region that already has a data element with attribute
            // "&Selected_L1" skips this cell.
            if (LayoutType == DynamicLayoutTypeEnum.MultipleRows &&
                (contentContainer == null ||
                 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                  !htmlFormNodes.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, this.InternalName, null, properties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Only children that implement IDynamicLayoutDefinitionNode take part. Each one
            // decides what to append by itself, in the order of the UI elements node's children.
            foreach (IDynamicLayoutDefinitionNode unusedContent in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                unusedContent.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlFormNodes);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
		}

        /// <summary>
        /// Returns the html form for every html element in the content container
        /// </summary>
        /// <returns>The list of the html forms In the order in wich they appear in the tree</returns>
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            // A null container gives an empty list. The Any check in AppendUnusedControlsContent
            // then finds no HTML-placed Selected variable.
            List<XmlNode>  htmlFormsInTree = new List<XmlNode>();
            if (contentContainer != null) 
            {
                foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
                {
                    htmlFormsInTree.Add(contentContainer.OwnerDocument.SelectSingleNode(string.Concat("//Form[@id=\"", html.Attributes["formId"].Value, "\"]")));
                }
            }

            return htmlFormsInTree;
        }

        // Matches a Selected variable placed in abstract layout XML, where a data element carries
        // the name with a leading & in its attribute attribute. For a variable named Selected_L1
        // the path is .//data[@attribute="&Selected_L1"].
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]";
            }
        }
        // The same search for HTML forms, where a placed variable appears as a gxAttribute element
        // whose AttID holds the &-prefixed name.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]";
            }
        }
        // Locates the user region, which is the table whose controlName is the layout's UserRegion
        // control name. GetDynamicLayoutWebFormRoot and AppendDynamicLayoutContent use this path
        // to find the part of the stored form that this node owns.
        public string UserRegionXpathSearchExpression
        {
            get
            {
                return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]";
            }
        }
        // Locates the layout's grid by the layout-side control name. The path only matches before
        // the grid is renamed for a generated panel.
        public string GridXpathSearchExpression
        {
            get
            {
                return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]";
            }
        }
		 
		// Loads the WebFormPart's editable content and looks for the user region. When there is
		// none, it writes an empty responsive UserRegion table and returns with node set to null;
		// a multiple-rows layout also gets an empty grid holding an empty GridTable. When a region
		// exists, it is copied verbatim, but a multiple-rows layout must contain its Grid.
		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument layoutDoc = new XmlDocument();
			layoutDoc.LoadXml(webFormPart.EditableContent);
			node = layoutDoc.SelectSingleNode(UserRegionXpathSearchExpression);
			if(node == null)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				if (LayoutType == DynamicLayoutTypeEnum.MultipleRows)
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
				return;
			}
            // A multiple-rows layout whose region has no grid with the layout's Grid control name
            // is rejected before anything is copied.
            if (LayoutType == DynamicLayoutTypeEnum.MultipleRows && node.SelectNodes(GridXpathSearchExpression).Count == 0)
            {
				throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid") ));
            }
			sb.Append(node.OuterXml);
		}
        // Always returns an empty string; this node's form output comes from GetAbstractWebForm.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }


        // Only a multiple-rows layout declares a variable: the boolean behind the "Selected" id,
        // used for row selection. Any other layout type yields an empty sequence.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
            if (LayoutType == DynamicLayoutTypeEnum.MultipleRows)
            {
                Variable selectVar = new Variable(varPart);
                selectVar.Type = eDBType.Boolean;
                yield return new FormVariable(selectVar, "Selected");
            }
			yield break;
		}
       
        // Gives the body the designer places in each declared method. Start and Refresh always get
        // a placeholder comment, and Load gets one only for multiple-rows layouts. The listed grid
        // subroutines get a stub only for multiple-rows layouts and null otherwise. Every other id
        // is left to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Start":
                case "Refresh":
                    // {0} is filled with the method's MethodType, so an event gets a comment
                    // naming its method type.
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.MultipleRows)
                    {
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    return null;
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "RefreshGridPanelActions":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "LoadGridState":
                case "SaveGridState":
                case "SubGridSearch":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "DisplayPersistentActions":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "UpdatePagingControls":
                case "SaveGridSettings":
                    if (LayoutType == DynamicLayoutTypeEnum.MultipleRows)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    return null;
                default:
                    return base.GetMethod(method);
            }
        }

		// Parses the source of the KB object's EventsPart into generated events keyed by their
		// MethodDefAttribute. It then returns the source of the first one whose InternalId equals
		// eventId, or null when none matches.
		public string GetStandardEventNameSourceFromId(string eventId)
		{
            Dictionary<MethodDefAttribute, MethodCode> definitions = GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(((EventsPart)(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<EventsPart>())).Source));
			var attributeDef = definitions.Keys.FirstOrDefault(def => def.InternalId == eventId);

			if (attributeDef != null)
			{
                return definitions[attributeDef].Source;
			}
			else
			{
				return null;
			}
		}

		// Always returns null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Always returns false.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
        }

        // Collects the InternalName of every direct child of the UI elements node, in child order,
        // as the fields a user can customize.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> customizableFieldNames = new List<string>();
            
            foreach(var node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                customizableFieldNames.Add(node.InternalName);
            }

            return customizableFieldNames;
        }

		// Returns the first child of the events node that is a LayoutDefinitionEventNode with the
		// given MethodName, or null when there is none.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// A layout without an events node yields an empty sequence instead of null. Otherwise the
		// children are filtered lazily, each time the result is enumerated.
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode evtNode = GetChildByType<LayoutDefinitionEventsNode>();

			if (evtNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			else
			{
				return evtNode.Children.Where(n => n is LayoutDefinitionEventNode).Select((n) => n as LayoutDefinitionEventNode);
			}
		}



        /// <summary>
        /// Gets the abstract form of the dynamic layout. 
        /// This function sets all the controls that the user will use in the redered webpanel
        /// It replaces the variables placeholder with the variables names defines in the layout
        /// And it replaces the dynamic tag with the HTML parsed and with all the transformations applied. 
        /// </summary>
        /// <param name="content">The layout section this dynamic layout relates to</param>
        /// <param name="orders">The current orders in the action bar</param>
        /// <param name="conditions">Any additional conditions in the grid</param>
        /// <param name="maxRows">The number of rows to show</param>
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
            // GetDynamicLayoutWebFormRoot loads a new XmlDocument on each call, so the rewrites
            // below change only this copy and never the stored web form.
            XmlNode rootNode = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(rootNode, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return rootNode.OuterXml;
        }

        // Runs the grid pipeline in a fixed order. The HTML form map is taken first, keyed by the
        // original formIds, and the name maps are built from the content. Grid settings and the
        // Selected variable come next, then auxiliary variables, per-instance changes and removal
        // of unfilled slots. These steps all find elements by layout names, so the renaming pass
        // runs after them. HTML forms are re-registered once all edits are done, and invisible
        // attributes are added last.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableNameToKeepMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, variableControlNameMap, auxiliarVariableNameToKeepMap);

            // The grid's generated name is looked up by its layout name. That key exists only when
            // content.ImplementsGrid() is true; otherwise the indexer throws KeyNotFoundException.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableNameToKeepMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			// Renaming has to follow every step that searches by layout control names. Otherwise
			// those searches would stop matching.
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            // UpdateHtmlForms copies each form's InnerXml into the processor, so any change made
            // to an HTML form after this line would not reach the generated panel.
            UpdateHtmlForms(node, htmlFormNodes, processor);
            AddInvisibleAttributes(node, content);
        }
 
        // An attributes or action definition node is an unfilled slot when no content node has a
        // LayoutSlotName equal to its InternalName. Its elements are removed from the region and
        // from every HTML form. For example, a content with nodes only for slots A and B removes
        // the elements of a slot C.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();

            var attributesNodes = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
            foreach (var atts in attributesNodes)
            {
                foreach (XmlNode attAsLabel in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(attAsLabel);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode attAsLabel in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(attAsLabel);
                    }
                }
            }
            
            var actionNodes = GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
            foreach (var actions in actionNodes)
            {
                foreach (XmlNode actionBtn in node.SelectNodes(actions.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(actionBtn);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode actionBtn in htmlForm.SelectNodes(actions.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(actionBtn);
                    }
                }
            }

            // Removal runs only after all searches are done, so the node lists being enumerated
            // above are not changed while they are walked.
            foreach (XmlNode node2 in nodesToRemove)
            {                
                node2.ParentNode.RemoveChild(node2);
            }

        }

        // Adds one table row at the end of the first grid table in the region. The row holds a
        // section with an item for each invisible attribute and each invisible variable. Nothing
        // is added when both lists are empty or when the region has no grid table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            var pattributes = content.GetInvisibleAttributes();
            var pvariables = content.GetInvisibleVariables();

            if (Jalnora.Common.Collections.Enumerable.IsEmpty(pattributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(pvariables))
            {
                return;
            }

            XmlNode grid = node.SelectSingleNode(".//grid/table");
            if (grid == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (var attr in pattributes)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(attr));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

			foreach (var var in pvariables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(var));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The row is built as text and parsed into its own document, so it has to be imported
            // into the grid's document before it can be appended there.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            grid.AppendChild(grid.OwnerDocument.ImportNode(doc.DocumentElement, true));
		}

        // Each content node first transforms the abstract region. Then every HTML form goes
        // through every content node's HTML transformation, with content nodes kept in the order
        // the content returns them.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode definition = GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode content in contentNodes)
            {
                content.ApplyTransformation(node, definition);
            }

			foreach (XmlNode html in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode content in contentNodes)
				{
					content.ApplyTransformationToHtmlForm(html, definition);
				}
			}
        }

        // Finds the grid by its layout name, which is why this runs before the renaming pass, and
        // throws when it is absent. It renames the grid and sets its SDT collection when one is
        // given. It rebuilds the custom properties, setting the column counts, order and
        // conditions. Finally it writes those properties and the row count back as attributes and
        // handles the Selected variable.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            XmlNode grid = node.SelectSingleNode(GridXpathSearchExpression);

            if (grid == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }

            // The grid is renamed directly here. The later renaming pass looks for the old name,
            // so it no longer touches this element.
            grid.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(grid, "collection", gridSDTCollection);
            }

            XmlDocument propertiesDoc = new XmlDocument();
            if (grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // The custom properties are stored as XML text inside an attribute, so a variable
                // can appear either raw or entity-escaped. For example, "&Selected_L1" is also
                // replaced in its "&amp;Selected_L1" form.
                foreach (var keyValue in variableNameMap)
                {
                    customProperties = customProperties.Replace(keyValue.Key, keyValue.Value);
                    customProperties = customProperties.Replace(keyValue.Key.Replace("&", "&amp;"), keyValue.Value.Replace("&", "&amp;"));
                }

                XmlDocument customPropertiesDoc = new XmlDocument();
                customPropertiesDoc.LoadXml(customProperties);
                // Each breakpoint count is written as a decimal string into an existing property
                // or a new one. For example, counts 1, 2, 3 and 4 become multi_columns_xs=1,
                // multi_columns_sm=2, multi_columns_md=3 and multi_columns_lg=4.
                SetCustomProperty(customPropertiesDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropertiesDoc, "multi_columns_lg", columnsLarge.ToString());
                // The edited properties become the working document. Its root has to be
                // Properties, because SetProperty appends new entries under "/Properties".
                propertiesDoc.InnerXml = customPropertiesDoc.OuterXml;
            }
            else
            {
                // A grid without custom properties starts from an empty Properties element, so the
                // order and condition settings below still have a root to attach to.
                propertiesDoc.InnerXml = "<Properties></Properties>";
            }

            // An empty or null orders string leaves ControlOrder as it was. ControlWhere is
            // written on every call, so an empty conditions string replaces any existing
            // condition.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(propertiesDoc, "ControlOrder", orders);
            }
            SetProperty(propertiesDoc, "ControlWhere", conditions);

            // The properties document is stored back as serialized XML text inside the attribute,
            // the same form it was read from.
            SetXmlProperty(grid, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", propertiesDoc.OuterXml);
            // The row limit is written as a decimal string, so a maxRows of 10 gives rows="10".
            SetXmlProperty(grid, "rows", maxRows.ToString());

            UpdateMultirowSelectVariable(grid, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Finds the Property whose Name text equals propName and overwrites its Value. The
        // existing Property must have a Value child. When no such Property exists, a new Property
        // with Name and Value is appended to the first Properties element.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propNameNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

            if (propNameNode != null)
            {
                propNameNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
            }
            else
            {
                XmlNode newProp = customPropDoc.CreateElement("Property");
                XmlNode newPropName = customPropDoc.CreateElement("Name");
                XmlNode newPropValue = customPropDoc.CreateElement("Value");
                newPropName.InnerText = propName;
                newPropValue.InnerText = value;
                newProp.AppendChild(newPropName);
                newProp.AppendChild(newPropValue);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(newProp);
            }
        }

        // With row selection, every Selected reference in the grid and in the HTML forms is
        // renamed to the generated variable name; if none is found at all, generation fails.
        // Without row selection, every such reference is removed. In both cases the elements are
        // found by the layout's variable name.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key carries the & prefix, matching the entry
                // AddControlTransformationsForGrids adds, for example "&Selected_L1". The value is
                // the &-prefixed generated name.
                string selectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool found = false;

                foreach (XmlNode var in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    var.Attributes["attribute"].Value = selectedVariableName;
                    found = true;
                }

                foreach (XmlNode form in htmlFormNodes.Values)
                {
                    foreach (XmlNode var in form.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        var.Attributes["AttID"].Value = selectedVariableName;
                        found = true;
                    }
                }

                // The found flag is set by matches in either place, so one reference in the
                // abstract grid or in any HTML form is enough.
                if (!found)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode var in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    var.ParentNode.RemoveChild(var);
                }

                foreach (XmlNode form in htmlFormNodes.Values)
                {
                    foreach (XmlNode var in form.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        var.ParentNode.RemoveChild(var);
                    }
                }
            }
        }

        // Works on a fresh copy of the region, like GetGridAbstractWebForm. The WebFormNode is
        // passed as the IHTMLFormProcessor that receives the HTML forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode rootNode = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, rootNode, methodNameMap);

            return rootNode.OuterXml;
        }

        // The detail pipeline is the grid pipeline without the grid-specific step, slot removal
        // and invisible attributes. It keeps the same order: auxiliary variables and instance
        // changes, then renaming, then HTML form re-registration.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableNameToKeepMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, variableControlNameMap, auxiliarVariableNameToKeepMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableNameToKeepMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Keys and values carry the & prefix, as AddControlTransformationsForAuxiliaryVariables
        // builds them. If the map holds "&Counter" → "&MyCounter", every data element with
        // attribute="&Counter" and every gxAttribute with AttID="&Counter" takes the new name.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var keyValue in auxiliarVariablesMap)
            {
                foreach (XmlNode var in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", keyValue.Key)))
                {
                    var.Attributes["attribute"].Value = keyValue.Value;
                }
            }

            foreach (XmlNode form in htmlFormNodes.Values)
            {
                foreach (var keyValue in auxiliarVariablesMap)
                {
                    foreach (XmlNode var in form.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", keyValue.Key)))
                    {
                        var.Attributes["AttID"].Value = keyValue.Value;
                    }
                }
            }
        }

        // Applies the control map to controlName attributes and the event map to onClickEvent
        // attributes. In HTML forms the maps go to eventGX, Event, ControlName and id attributes.
        // The "//" paths are absolute, so each query covers the whole document that holds the
        // node, not only the node's subtree.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var keyValue in controlNameMap)
            {
                foreach (XmlNode controlName in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", keyValue.Key)))
                {
                    WebLayoutHelper.SetProperty(controlName, "controlName", keyValue.Value);
                }
            }

            foreach (var keyValue in layoutEventsMap)
            {
                foreach (XmlNode onClickEvent in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", keyValue.Key)))
                {
                    WebLayoutHelper.SetProperty(onClickEvent, "onClickEvent", keyValue.Value);
                }
            }

            foreach (XmlNode html in htmlFormNodes.Values)
            {
                foreach (var keyValue in layoutEventsMap)
                {
                    foreach (XmlNode onClickEvent in html.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", keyValue.Key)))
                    {
                        WebLayoutHelper.SetProperty(onClickEvent, "eventGX", keyValue.Value);
                    }

                    foreach (XmlNode onClickEvent in html.SelectNodes(string.Format("//*[@Event=\"{0}\"]", keyValue.Key)))
                    {
                        WebLayoutHelper.SetProperty(onClickEvent, "Event", keyValue.Value);
                    }
                }

                foreach (var keyValue in controlNameMap)
                {
                    foreach (XmlNode controlName in html.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", keyValue.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlName, "ControlName", keyValue.Value);
                    }
                }

				foreach (var keyValue in controlNameMap)
				{
					foreach (XmlNode controlName in html.SelectNodes(string.Format("//*[@id=\"{0}\"]", keyValue.Key)))
					{
						WebLayoutHelper.SetProperty(controlName, "id", keyValue.Value);
					}
				}

            }
        }

        // Hands the final InnerXml of each HTML form to the processor, which returns a new form
        // id. That id is then written into the html element that referred to the original id. The
        // keys are the original formIds captured before any rewrite.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var keyValue in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + keyValue.Key + "\"]");
                int formId = processor.AddHTMLFormSection(keyValue.Value.InnerXml);

                htmlNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        // Maps each html element's formId to the Form element with that id in the same document.
        // Dictionary.Add throws when two html elements share a formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormsInTree = new Dictionary<string, XmlNode>();

            foreach (XmlNode html in node.SelectNodes(".//html"))
            {
                htmlFormsInTree.Add(html.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode(string.Concat("//Form[@id=\"", html.Attributes["formId"].Value, "\"]")));
            }

            return htmlFormsInTree;
        }


        // Rewrites event source text in four regex passes, each handing its matches to a
        // ControlMatchEvaluator built over one map. The passes cover control names,
        // &variable.property uses, plain &variables and Do calls to layout subroutines. The grid's
        // conditional slots are removed afterwards. The four-map overload is used, but auxiliary
        // variables still reach variablesMap because the full overload merges them in.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
			Dictionary<string, string> controlsMap = new Dictionary<string, string>();
			Dictionary<string, string> variablesMap = new Dictionary<string, string>();
			Dictionary<string, string> webControlsMap = new Dictionary<string, string>();
			Dictionary<string, string> layoutMethodsMap;

			GetControlsAndVariablesTransformationMap(content, controlsMap, variablesMap, webControlsMap);
			layoutMethodsMap = content.GetMethodNameTransformationMap(this);

			// Candidate names are whole words with a non-word character on each side, such as the
			// Grid_L1 in " Grid_L1.".
			string result = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlsMap).Evaluator);
			// Matches a variable followed by one of the listed web control properties,
			// case-insensitively, and maps it through the table of variables used as controls.
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(webControlsMap).Evaluator, RegexOptions.IgnoreCase);
			result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variablesMap).Evaluator);
			// Matches Do, whitespace, then a quoted name such as Do 'U_Search(L1)'. The greedy .+
			// runs to the last quote on the same line.
			result = Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(layoutMethodsMap).Evaluator);

            result = RemoveUnneededSlots(result, content);
            return result;
        }

        // Slot removal applies only to content that implements a grid; other source is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }

            return eventSource;
        }

        // Removes the GridHasRowSelection slot when the content has no row selection, and the
        // GridHasGridAssociatedActions slot when it has no actions. Both removals can apply to the
        // same source.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string eventsSourceWithoutUnusedControls = eventSource;
            if(!content.HasRowSelection()){
                //No Support for row selection
                eventsSourceWithoutUnusedControls = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventsSourceWithoutUnusedControls);
            }

            if(!content.HasActions()){
                eventsSourceWithoutUnusedControls = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", eventsSourceWithoutUnusedControls);
            }

            return eventsSourceWithoutUnusedControls;

        }

        // Convenience overload: auxiliary variables are still computed and merged into
        // variableNameMap, but their separate map is discarded.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> tmpVaribleMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, tmpVaribleMap);
        }

        // Fills maps from layout names to generated names. The user region comes first, then the
        // grid and Selected variable, then each content node, then auxiliary variables. Every
        // remaining named element in the stored form gets a fallback only when not already mapped,
        // so earlier entries win. Callers must pass empty maps.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode definition = GetChildByType<LayoutDefinitionUIElementsNode>();

            // Add throws on a duplicate key, which is why the maps have to start empty.
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (var keyValue in auxiliarVariablesMap)
            {
                // Add throws if a child already mapped the same variable key.
                variableNameMap.Add(keyValue.Key, keyValue.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());

                // Both sides get the & prefix, mapping for example "&Selected_L1" to "&" plus the
                // content's selection variable name.
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode definition = GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode content2 in content.GetContentNodes())
            {
                content2.AddControlsToTransformationMap(definition, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable var in GetAuxiliarVariables())
            {
                // Auxiliary names are mapped with the & prefix on both sides, matching how
                // variables are referenced in data elements and gxAttribute AttIDs.
                variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
            }
        }

        // Elements with an empty controlName are skipped. The path is absolute, so it scans the
        // whole stored document, and the content names each not-yet-mapped control.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode webFormNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(webFormNode.Attributes["controlName"].Value))
                {
                    controlNameMap[webFormNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(webFormNode.Attributes["controlName"].Value);
                }
            }
        }

        // ControlName attributes in the stored document are named by the content. Unmapped id
        // attributes instead get the parent node's InternalName as a prefix, so parent "L1" with
        // id "btnOk" gives "L1_btnOk". The queries ignore the current html element and only add
        // missing keys, so later passes of the outer loop change nothing more.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (object node in dynLayoutForm.SelectNodes(".//html"))
            {
                XmlNode innerHtmlForm = (node as XmlNode);
                foreach (XmlNode webFormNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(webFormNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[webFormNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(webFormNode.Attributes["ControlName"].Value);
                    }
                }


				foreach (XmlNode webFormNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(webFormNode.Attributes["id"].Value))
					{
						// Control has namespace added after Inner forms have been generated
						controlNameMap[webFormNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + webFormNode.Attributes["id"].Value;
					}

				}


            }
        }

        // Reads the class attribute of the first grid table and splits it on spaces, dropping
        // empty pieces. For example, "Row  Card " yields "Row" and "Card". A missing grid table or
        // class gives an empty sequence.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridItemRoot = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if (gridItemRoot != null && gridItemRoot.Attributes != null && gridItemRoot.Attributes["class"] != null)
            {
                string classesString = gridItemRoot.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classesString))
                {
                    return classesString.
                        Split(' ').
                        Select(c => c.Trim()).
                        Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<string>();
        }

        // The layout must have a grid table whose controlName appears in the map. A null name or
        // an unmapped one makes the final dictionary lookup throw.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string controlName = null;
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlMap = new Dictionary<string, string>();

            XmlNode gridItemRoot = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if (gridItemRoot!=null)
            {
                XmlAttribute controlNameObj = gridItemRoot.Attributes["controlName"];
                controlName = controlNameObj == null ? null : controlNameObj.Value;
            }
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlMap);

            return controlNameMap[controlName];
        }

        // Auxiliary variables are the KB object's variables that are neither standard nor among
        // the names the layout last generated, such as its Selected variable. The filter is lazy
        // and is checked against the list captured here.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            List<string> layoutGeneratedVariables = LastGeneratedVariables();

            return ((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Parses the current editable content of the WebFormPart into a new document on each call.
        // It returns the user region table, or null when the form has none.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument layoutDoc = new XmlDocument();
            layoutDoc.LoadXml(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<WebFormPart>().EditableContent);

            return layoutDoc.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Finds the Value of the Property whose Name text equals propName and overwrites it.
        // Otherwise it appends a new Property under the root Properties element. The creation
        // branch needs doc to be an XmlDocument, and the new Property is attached first and then
        // filled.
        private static void SetProperty(Object doc, Object propName, Object propValue)
        {
            XmlNode currProp = (doc as XmlNode).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));

            if (currProp != null)
            {
                currProp.InnerText = (string)propValue;
            }
            else
            {
                XmlNode newProp = (doc as XmlDocument).CreateNode(XmlNodeType.Element, "Property", null);
                (doc as XmlNode).SelectSingleNode("/Properties").AppendChild(newProp);

                XmlNode newPropName = (doc as XmlDocument).CreateNode(XmlNodeType.Element, "Name", null);
                newPropName.InnerText = (string)propName;
                newProp.AppendChild(newPropName);

                XmlNode newPropValue = (doc as XmlDocument).CreateNode(XmlNodeType.Element, "Value", null);
                newPropValue.InnerText = (string)propValue;
                newProp.AppendChild(newPropValue);
            }
        }

        // Creates the attribute when it is missing, then sets its value, so an existing attribute
        // is overwritten and not duplicated.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attrib = node.OwnerDocument.CreateAttribute(name);

                node.Attributes.Append(attrib);
            }

            node.Attributes[name].Value = value;
        }
        public override int GetHelpPageId()
        {
            return 20787;
        }
	}
}
