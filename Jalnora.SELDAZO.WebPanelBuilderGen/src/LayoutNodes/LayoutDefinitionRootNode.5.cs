/*
 * Turns a dynamic layout, edited as an ordinary web form, into reusable form markup and event
 * source, and maps the layout's names onto the panel that uses it. GetAbstractWebForm wraps the
 * stored user region, or a default empty one, together with an unused-controls section in a
 * multi-form XML string, and appends any HTML forms the region references. GetGridAbstractWebForm
 * and GetDetailAbstractWebForm reparse the stored form and build name maps through
 * GetControlsAndVariablesTransformationMap. They then rewrite controls, variables, events and grid
 * properties in place, and finally hand each HTML form to a processor that assigns new form ids.
 * GetMappedSource applies the same maps to event source with regular expressions, and grid layouts
 * add a boolean Selected variable, grid-only method stubs and grid checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.Common.Location;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// The ids declared in these attributes are the string literals this class passes to
	// GetControlNameFromId and GetVariableNameFromId and switches on in GetMethod, so renaming one
	// here means changing the matching literal below. Several name templates contain the
	// {InternalName} placeholder, while Grid, GridTable, UserRegion and UnusedItemsSection use
	// fixed templates.
	[NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[MethodDef("DisplayPersistentActions", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'DisplayPersistentActions({InternalName})'", true)]
	[MethodDef("DisplaySingleActions", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'DisplaySingleActions({InternalName})'", true)]
	[MethodDef("HideMultipleActions", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'HideMultipleActions({InternalName})'", true)]
	[MethodDef("HideSingleActions", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'HideSingleActions({InternalName})'", true)]
	[MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'ProcessSelection({InternalName})'", true)]

	[MethodDef("RefreshGridPanelActions", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'RefreshGridActions({InternalName})'", true)]

    [MethodDef("UpdatePagingControls", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'U_PagingLast({InternalName})'", true)]

    [MethodDef("SubGridSearch", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'U_Search({InternalName})'", true)]

    [MethodDef("SaveGridState", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'SaveGridState({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Property, MethodVisibilityType_Enum.Internal, "'LoadGridState({InternalName})'", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]

    [VariableDef("Selected", VariableVisibilityType_Enum.Internal, "Selected_{InternalName}", true)]

    [ControlDef("MainTable", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.Internal, "MainTable_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.Hidden, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.Hidden, "GridTable", true)]
    [ControlDef("UserRegion", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.Hidden, "UserRegion", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.Hidden, "UnusedItemsSection", true)]

    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		// Property key shared by the WebFormGenerator accessor, the default-value resolver and the
		// visibility check, so all three stay consistent only while they use this constant.
		private const string WEBFORMGENERATOR = "WebFormGenerator";

		// Shows the Title when one is set and falls back to the base caption when Title is null or
		// empty.
		public override string InternalCaption
		{
			get { if (!String.IsNullOrEmpty(this.Title)) return this.Title; return base.InternalCaption; }
		}

		#region Properties

		// Stored in the node's property bag under WEBFORMGENERATOR. When no value is set,
		// GetDefaultValue below picks one from the model's responsive setting, and
		// IsVisibleProperty hides the property from the property grid.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Web Form Generation")]
		[System.ComponentModel.DefaultValue(WebFormGenerators_Enum.Kb3FormGenerator)]
		[BaseDesignerNodeVisibleResolver("")]
		public Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum>(WEBFORMGENERATOR); }
			set { this.SetPropertyValue(WEBFORMGENERATOR, value); }
		}
		#endregion

        #region INodeGetDefaultValue
        // Resolves defaults in two steps: the base class gets the first chance, and only
        // WebFormGenerator is resolved here. Any other property the base does not handle raises a
        // designer exception naming the property and this node's path, so a property added later
        // without a default fails here instead of receiving an arbitrary value.
        public override bool GetDefaultValue( string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value )
		{
			if( base.GetDefaultValue( propertyName, properties, out value ) )
				return true;

			if( String.Equals( propertyName, WEBFORMGENERATOR ) )
			{
				// For example, a responsive model yields Kb3FormGenerator and a non-responsive one
				// yields Kb2FormGeneratior; the setting is read from the form designer part's
				// model, not from the passed property bag.
				bool isResponsive = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive( FormDesignerPart.Model );

				value = ( isResponsive ) ? WebFormGenerators_Enum.Kb3FormGenerator : WebFormGenerators_Enum.Kb2FormGeneratior;
				return true;
			}

			throw new WebPanelDesignerException( String.Format( Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path ) );
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// Hides only WebFormGenerator; every other property name, including names this node does
		// not define, is reported as visible.
		public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			if( String.Equals( propertyName, WEBFORMGENERATOR ) )
				return false;

			return true;
		}

		#endregion

		#region Validations

		// The checks are joined with &&, so the location check runs only when components are
		// present; a layout without components reports just the components warning.
		protected override bool InternalValidateData( OutputMessages output )
		{
			bool isValid =
				true &&
				this.ValidateComponentsPresence(output) &&
                this.ValidateObjectLocation(output);

			return isValid;
		}

        // Walks up the parent chain of the edited object until it reaches one of the two
        // designer-layout folders, and skips the check when neither folder exists in the model.
        // Reaching no such folder adds an error message, but every path returns true, so this
        // check does not change the result of InternalValidateData.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject object_ = (KBObject)this.FormDesignerPart.KBObject;
            Folder folder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            Folder toolFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("LanviRa.DesignSystems.Common.DesignerLayouts"));

            if (folder == null && toolFolder == null)
                return true;

            // A folder that does not exist compares as a null key on its side, so the loop stops
            // only at the folder that does exist, or ends with null after the topmost ancestor.
            while (object_ != null && object_.Key != folder?.Key && object_.Key != toolFolder?.Key)
                object_ = object_.Parent;

            if (object_ == null)
                output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));

            return true;
        }

		// Requires a UI elements child holding at least one element; a missing container and an
		// empty one produce the same warning and both fail validation.
		private bool ValidateComponentsPresence(OutputMessages output)
        {
            var container = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (container == null || container.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            return true;
        }

		#endregion

        #region IAbstractWebFormGenerator

        // Builds the abstract form as one XML string: a main responsive table with two rows, the
        // first holding the user region and the second the unused-items section. After the layout
        // Form element is closed, the HTML forms the user region refers to are appended as further
        // Form elements inside the same multi-form root.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Opens the multi-form root and the layout Form whose id 1 matches the rootId
            // attribute.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Receives the stored user region element, or null when the stored form has none and a
            // default region was generated; both later steps accept null.
            XmlNode container;
            AppendDynamicLayoutContent(sb, webFormPart, out container);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            AppendUnusedControlsContent(sb, webFormPart, container);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");

            // Runs after the layout Form is closed because each appended HTML form becomes its own
            // Form element directly under the multi-form root.
            AppendLayoutsUsedInUserRegion(sb, container);

            sb.Append("</GxMultiForm>");
            return sb.ToString();
        }

        // For each html placeholder inside the region, copies the Form element whose id equals the
        // placeholder's formId, searching the whole owner document. A null region returns at once,
        // and a region without html placeholders appends nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            var htmls = node?.SelectNodes(".//html");
            if (htmls == null)
                return;

            foreach (XmlNode html in htmls)
                sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + html.Attributes["formId"].Value + "]").OuterXml);
        }

        // Fills the second row: an optional Selected variable cell for grid layouts, followed by
        // the markup each layout element contributes for its controls, given the region and the
        // HTML forms it references.
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlNodes = GetHtmlForms(contentContainer);

            // The Selected variable is added here only for a grid layout that does not already
            // place it, either as a data element in the region or as a gxAttribute in any
            // referenced HTML form; a null region counts as not placing it. This keeps the
            // variable in the generated form even when the designer left it out of the region.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid &&
                (contentContainer == null ||
                 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                  !htmlNodes.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                var dict = new Dictionary<string, object>();
                dict["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"),
                    null, this.InternalName, null, dict));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            var childrenPanels = this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode);
            foreach (IDynamicLayoutDefinitionNode childrenNode in childrenPanels)
                childrenNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlNodes);

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Resolves each html placeholder in the region to the Form element with the same id in the
        // owner document, keeping document order. A null region gives an empty list.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            var list = new List<XmlNode>();

            if (contentContainer != null)
                foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
                    list.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));

            return list;
        }

        // XPath expressions for layout placeholders. Variables are matched with their & prefix:
        // for a variable named V the first yields .//data[@attribute="&V"] for the abstract form
        // and the second .//gxAttribute[@AttID="&V"] for HTML forms. The user region may be either
        // a table or a section element carrying the UserRegion control name.
        public string SelectedVariableXpathSearchExpression { get { return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; } }
        public string SelectedVariableHTMLXpathSearchExpression { get { return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]"; } }
        public string UserRegionXpathSearchExpression { get { return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"] | .//section[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]"; } }
        public string GridXpathSearchExpression { get { return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]"; } }

        // Loads the stored editable form and looks for the user region. When it exists, its markup
        // is copied unchanged and returned through the out parameter, and a grid layout whose
        // region lacks the Grid control is rejected with an exception. Otherwise an empty default
        // region is emitted, holding an empty grid with one empty row for grid layouts, and the
        // out parameter stays null.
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


        #region IWebFormGenerator

        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        #endregion


        #region IVariablesGenerator Members

        // Grid layouts contribute one boolean variable with id Selected, the row-selection
        // variable that the Selected expressions above look for; other layout types yield nothing.
        // Being an iterator, the variable is created only when the result is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable v = new Variable(varPart);
                v.Type = eDBType.BOOLEAN;
                yield return (new FormVariable(v, "Selected"));
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // Grid-related subroutines get a placeholder comment for grid layouts and null for any
        // other type. Load follows the same rule but its text names the method type, while Refresh
        // and Start get that text for every layout type. Ids not listed here fall through to the
        // base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "DisplayPersistentActions":
                case "DisplayMultipleActions":
                case "DisplaySingleActions":
                case "HideMultipleActions":
                case "HideSingleActions":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":

                case "RefreshGridPanelActions":

                case "UpdatePagingControls":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingLast":

                case "SubGridSearch":

                case "SaveGridState":
                case "LoadGridState":
                case "SaveGridSettings":
                    if (this.LayoutType != DynamicLayoutTypeEnum.Grid)
                        return null;

                    return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                case "Load":
                    if (this.LayoutType != DynamicLayoutTypeEnum.Grid)
                        return null;

                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Refresh":
                case "Start":
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }

            return base.GetMethod(method);
        }

        // Reparses the events part of the edited object on every call, maps the parsed lines to
        // the generated events, and returns the source of the first event definition whose
        // InternalId equals eventId, or null when none matches.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            var parsedLines = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            
            var generatedEventCodeMap = this.GetEventsPartGeneratedEvents(parsedLines);

            var standardEvent = generatedEventCodeMap.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (standardEvent != null)
                return generatedEventCodeMap[standardEvent].Source;

            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region Callback methods
        // Lists the internal name of every UI element in child order, whatever its element type.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> controlNames = new List<string>();

            var items = GetChildByType<LayoutDefinitionUIElementsNode>().Children;
            foreach (var item in items)
                controlNames.Add(item.InternalName);

            return controlNames;
        }

        // Returns the first event node in the event definitions container whose method name
        // matches exactly, or null when none does.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        // Unlike the single lookup above, this tolerates a missing events container and then
        // returns an empty sequence.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            return GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }
        #endregion

        #region ISelectWebFormGenerator Members
        // Works on a freshly parsed copy of the stored form, so the transformations never touch
        // the stored part. Only the user region's XML is returned; the HTML forms it references
        // leave through the processor, which assigns their new ids.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot();

            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            
            return node.OuterXml;
        }

        // Rewrites the region in a fixed order. HTML forms are collected under their original
        // formId before anything is renamed, and the name maps come from a separate parse of the
        // stored form. Grid settings come first, then auxiliary variables, instance content and
        // removal of unfilled slots. Names and events are namespaced afterwards so that markup
        // added by the instance step is renamed too, HTML forms go to the processor only once all
        // edits are done, and the invisible section is appended last.
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // The Grid layout name must be a key of the map: the grid step adds it for grid
            // content and the abstract-form pass adds any controlName found in the stored form.
            // When neither applies, the indexer throws KeyNotFoundException.
            ApplyGridSpecificTransformations(node, 
                controlNameMap[this.GetControlNameFromId("Grid")], 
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
                content.GetDataSelectorParameters(), 
                content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);

            AddInvisibleAttributes(node, content);
        }

        // Removes the markup of attribute and action slots that no content node fills, comparing
        // each content node's LayoutSlotName with the slot's InternalName. For example, with slots
        // A and B and content filling only A, every match for B in the region and in each HTML
        // form is removed. Nodes are gathered first and removed afterwards, so the node lists
        // being enumerated do not change during iteration.
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                    nodesToRemove.Add(attNode);

                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                    foreach (XmlNode attNode in htmlNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                        nodesToRemove.Add(attNode);
            }

            foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                    nodesToRemove.Add(attNode);

                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                    foreach (XmlNode attNode in htmlNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
                        nodesToRemove.Add(attNode);
            }

            foreach (XmlNode attNode in nodesToRemove)
                attNode.ParentNode.RemoveChild(attNode);
        }

        // Appends a hidden section holding the attributes and variables the content marks as
        // invisible, with the variable slots limited to those actually present in the stored form.
        // Nothing is added when both lists are empty or when the region has no grid table.
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            var allSlots = this.GetVariableSlotsInWebForm();

            var invisibleAttributes = content.GetInvisibleAttributes(allSlots);
            var invisibleVariables = content.GetInvisibleVariables(allSlots);
            if (Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(invisibleVariables))
            {
                return;
            }

            // The relative XPath searches only inside the region and takes the first grid table
            // found.
            XmlNode gridTable = node.SelectSingleNode(".//grid/table");
            if (gridTable == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (string slotName in invisibleAttributes)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(slotName));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            foreach (string slotName in invisibleVariables)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(slotName));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The markup is parsed as a separate document and then imported, because a node cannot
            // be appended to a different document directly. This requires the builder output to
            // form a single root element, the table row.
            XmlDocument docTest = new XmlDocument();
            docTest.LoadXml(sb.ToString());
            gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(docTest.DocumentElement, true));
        }


        // Yields the internal name of each layout variable node whose variable appears in the
        // stored region or in one of its HTML forms. Because this is an iterator, the stored form
        // is parsed only when enumeration starts.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode root = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlForms = GetHTMLFormNodes(root);

            foreach (var varNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (root.SelectSingleNode(varNode.VariableXpathSearchExpression) == null &&
                    !htmlForms.Values.Any(hf => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
                    continue;

                yield return varNode.InternalName;
            }
        }

        // Each content node transforms the region first. Each HTML form is then visited by every
        // content node in turn, so one form is fully processed before the next.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode contentNode in contentNodes)
                contentNode.ApplyTransformation(node, uiElementNode);

            foreach (XmlNode htmlForm in htmlFormNodes.Values)
                foreach (IDynamicLayoutContentNode contentNode in contentNodes)
                    contentNode.ApplyTransformationToHtmlForm(htmlForm, uiElementNode);
        }

        // Requires the Grid control in the region and throws otherwise. Renames the grid, sets its
        // SDT collection when one is given, and rebuilds the custom-properties XML held in the
        // PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute. It then writes rows and the data selector,
        // and finishes with the Selected variable handling.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));

            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

            XmlDocument customPropsDoc = new XmlDocument();
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string gridCustomProps = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // The attribute text is serialized XML, so each variable is replaced in both its
                // raw and its escaped form: for a mapping from &A to &B, both &A and &amp;A are
                // replaced, giving &B and &amp;B.
                foreach (var replace in variableNameMap)
                {
                    gridCustomProps = gridCustomProps.Replace(replace.Key, replace.Value);
                    gridCustomProps = gridCustomProps.Replace(replace.Key.Replace("&", "&amp;"), replace.Value.Replace("&", "&amp;"));
                }

                XmlDocument customPropDoc = new XmlDocument();
                customPropDoc.LoadXml(gridCustomProps);

                SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

                customPropsDoc.InnerXml = customPropDoc.OuterXml;
            }
            else
            {
                // A grid without custom properties starts from an empty Properties root, so the
                // multi-column breakpoint values above are written only for grids that already
                // carried properties.
                customPropsDoc.InnerXml = "<Properties></Properties>";
            }
            
            // Orders are written only when non-empty, but ControlWhere is written on every call,
            // so it is overwritten even when conditions is empty.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(customPropsDoc, "ControlOrder", orders);
            }
            SetProperty(customPropsDoc, "ControlWhere", conditions);
            // Flags are stored as Int16 text: Convert.ToInt16(true) gives "1" and false gives "0".
            // ScrollBar is written only in infinite-scrolling mode, as "1" when scrollBar is
            // "Form" and "0" otherwise; any other paging mode leaves an existing ScrollBar value
            // as it was.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(customPropsDoc, "InfiniteScrolling", Convert.ToInt16(true).ToString());
                if (scrollBar == "Form")
                    SetProperty(customPropsDoc, "ScrollBar", Convert.ToInt16(true).ToString());
                else
                    SetProperty(customPropsDoc, "ScrollBar", Convert.ToInt16(false).ToString());
            }
            else
            {
                SetProperty(customPropsDoc, "InfiniteScrolling", Convert.ToInt16(false).ToString());
            }

            // The unique setting is written only when a value with data is passed;
            // ApplyGridTransformations passes null unless the content asks for the unique setting.
            if (unique?.Data != null)
                SetProperty(customPropsDoc, UniqueHelper.UNIQUE_GRID_PROPERTY, UniqueHelper.UniqueCustomPropertyValue(unique));
			
            // The rebuilt properties document replaces the attribute text, and rows receives
            // maxRows as decimal text, for example 10 becomes "10".
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropsDoc.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                // Parameters are joined with commas, so parameters A and B are stored as "A,B".
                SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        // Updates or adds a Name/Value pair inside the Properties element. When a Property with
        // that Name exists, only its Value text changes; otherwise a new Property is appended. For
        // example, multi_columns_xs with 2 adds
        // <Property><Name>multi_columns_xs</Name><Value>2</Value></Property>.
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode propNode = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (propNode != null)
            {
                propNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }
            
            XmlNode root = customPropDoc.CreateElement("Property");
            XmlNode name = customPropDoc.CreateElement("Name");
            name.InnerText = propName;
            root.AppendChild(name);
            XmlNode val = customPropDoc.CreateElement("Value");
            val.InnerText = value;
            root.AppendChild(val);
            customPropDoc.SelectSingleNode("//Properties").AppendChild(root);
        }

        // Here node is the grid element. With row selection, every Selected placeholder in the
        // grid and in the HTML forms is renamed to the content's variable, and a layout without
        // any such placeholder is rejected. Without row selection, all of those placeholders are
        // removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key carries the & prefix and is added by AddControlTransformationsForGrids
                // for grid content; the mapped value also starts with &, which matches the
                // attribute format of the placeholders.
                string gxAttID = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
                
                bool nameUpdated = false;
                foreach (XmlNode selectedDataNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selectedDataNode.Attributes["attribute"].Value = gxAttID;
                    nameUpdated = true;
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                    foreach (XmlNode selectedGxAttNode in htmlForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedGxAttNode.Attributes["AttID"].Value = gxAttID;
                        nameUpdated = true;
                    }

                if (!nameUpdated)
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
            }
            else
            {
                foreach (XmlNode selectedDataNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                    selectedDataNode.ParentNode.RemoveChild(selectedDataNode);

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                    foreach (XmlNode selectedGxAttNode in htmlForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                        selectedGxAttNode.ParentNode.RemoveChild(selectedGxAttNode);
            }
        }

        // Uses the same fresh-copy approach as the grid variant, with webFormNode acting as the
        // processor that receives the HTML forms.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode node = this.GetDynamicLayoutWebFormRoot();

            ApplyDetailTransformations(
                layoutContentNode, 
                webFormNode, 
                node, 
                methodNameMap);

            return node.OuterXml;
        }

        // Detail layouts get the same renaming as grids but skip the grid-specific step, the
        // removal of unfilled slots and the invisible section. The order still matters: instance
        // transformations run before namespacing, and HTML forms are sent to the processor last.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Renames auxiliary variable references. Keys and values both carry the & prefix, so an
        // auxiliary variable Total is found as data attribute or gxAttribute AttID "&Total" and
        // replaced with the name mapped for the generated panel.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> variableMapping in auxiliarVariablesMap)
            {
                foreach (XmlNode selectedDataNode in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", variableMapping.Key)))
                    selectedDataNode.Attributes["attribute"].Value = variableMapping.Value;
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                foreach (KeyValuePair<string, string> variableMapping in auxiliarVariablesMap)
                    foreach (XmlNode gxAttrNode in htmlFormNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", variableMapping.Key)))
                        gxAttrNode.Attributes["AttID"].Value = variableMapping.Value;
        }

        // Applies the control and event maps to attribute values. In XPath, an expression starting
        // with // is evaluated from the document root even when it is selected on a node, so these
        // passes cover the whole owner document. The abstract-form passes rewrite controlName and
        // onClickEvent, and the HTML-form passes rewrite eventGX, Event, ControlName and id.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> entry in controlNameMap)
                foreach (XmlNode controlNameNode in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", entry.Key)))
                    WebLayoutHelper.SetProperty(controlNameNode, "controlName", entry.Value);

            foreach (KeyValuePair<string, string> entry in layoutEventsMap)
                foreach (XmlNode controlNameNode in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", entry.Key)))
                    WebLayoutHelper.SetProperty(controlNameNode, "onClickEvent", entry.Value);

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> entry in layoutEventsMap)
                {
                    foreach (XmlNode controlNameNode in htmlFormNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", entry.Key)))
                        WebLayoutHelper.SetProperty(controlNameNode, "eventGX", entry.Value);

                    foreach (XmlNode controlNameNode in htmlFormNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", entry.Key)))
                        WebLayoutHelper.SetProperty(controlNameNode, "Event", entry.Value);
                }

                foreach (KeyValuePair<string, string> entry in controlNameMap)
                {
                    foreach (XmlNode controlNameNode in htmlFormNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", entry.Key)))
                        WebLayoutHelper.SetProperty(controlNameNode, "ControlName", entry.Value);
                }

                foreach (KeyValuePair<string, string> entry in controlNameMap)
                {
                    foreach (XmlNode controlNameNode in htmlFormNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", entry.Key)))
                        WebLayoutHelper.SetProperty(controlNameNode, "id", entry.Value);
                }
            }
        }

        // Sends each HTML form's inner markup to the processor and stores the returned id in the
        // matching html placeholder. The placeholder is found by the old formId that keys the
        // dictionary, so this must run after every edit to the forms and placeholders.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> entry in htmlFormNodes)
            {
                XmlNode currentNode = node.SelectSingleNode(".//html[@formId=\"" + entry.Key + "\"]");
                int formId = processor.AddHTMLFormSection(entry.Value.InnerXml);
                currentNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        // Maps each html placeholder's formId to the Form element with that id in the owner
        // document. Dictionary.Add throws ArgumentException when two placeholders share a formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlForms = new Dictionary<string, XmlNode>();
            XmlNodeList htmlFormNodes = node.SelectNodes(".//html");
            foreach (XmlNode htmlForm in htmlFormNodes)
                htmlForms.Add(htmlForm.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlForm.Attributes["formId"].Value + "\"]"));
            return htmlForms;
        }
        #endregion


        // Rewrites layout event source for one content in four regex passes: bare words through
        // the control map, &variable.property uses through the third map, remaining &variables
        // through the variable map, and quoted Do targets through the content's method map.
        // Conditional slots that do not apply to grid content are removed afterwards. Because of
        // this order, property uses are matched before the general variable pass.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> contentAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAndKeyWordsSourceMap = new Dictionary<string, string>();
            Dictionary<string, string> controlAttrAndMethodsSourceMap = new Dictionary<string, string>();
            // Positionally these are the control, variable and var-as-control maps of the overload
            // below; auxiliary variables are still merged into the variable map.
            GetControlsAndVariablesTransformationMap(content, contentAsControlNameMap, varAndKeyWordsSourceMap, controlAttrAndMethodsSourceMap);

            Dictionary<string, string> contentAsMethodNameMap = content.GetMethodNameTransformationMap(this);

            // Matches a word with a non-word character on each side and hands each match to
            // ControlMatchEvaluator built over the control map.
            string mappedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(contentAsControlNameMap).Evaluator);

            // webControlProperties is joined with | into an alternation, so the pattern matches an
            // & variable followed by one of those property names, ignoring case.
            mappedSource = Regex.Replace(mappedSource, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(controlAttrAndMethodsSourceMap).Evaluator, RegexOptions.IgnoreCase);

            mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(varAndKeyWordsSourceMap).Evaluator);

            // Matches Do followed by whitespace and a name enclosed in quote characters, which is
            // handed to the evaluator built over the method map.
            mappedSource = Regex.Replace(mappedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(contentAsMethodNameMap).Evaluator);

            mappedSource = RemoveUnneededSlots(mappedSource, content);
            return mappedSource;
        }

        // Conditional slots are removed only for grid content; other content gets its source back
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            return eventSource;
        }

        // Drops the GridHasRowSelection slot when the content has no row selection and the
        // GridHasGridAssociatedActions slot when it has no actions; when the content has both, the
        // source is returned unchanged.
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string mappedSource = eventSource;

            if (!content.HasRowSelection())
            {
                mappedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", mappedSource);
            }
            
            if (!content.HasActions())
            {
                mappedSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", mappedSource);
            }

            return mappedSource;
        }

        // Convenience overload for callers that need no auxiliary map; auxiliary variables still
        // end up in variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Fills the maps in priority order. UserRegion and, for grid content, Grid are added with
        // Add, so the maps must not already hold those keys. Children then add their entries, and
        // auxiliary variables are copied in with Add as well, throwing on a duplicate key. The
        // abstract-form and HTML-form passes run last and map only names still missing, so
        // explicit mappings take precedence. Each call parses the stored form anew.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (var kvp in auxiliarVariablesMap)
                variableNameMap.Add(kvp.Key, kvp.Value);

            var dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                // Both sides keep the & prefix: the key is & plus this layout's Selected variable
                // name, and the value is & plus the content's multirow selection variable.
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode childNode in content.GetContentNodes())
                childNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
        }

        // Keys are the layout's auxiliary variable names and values the content's generated names,
        // both prefixed with &. Indexer assignment lets a repeated name overwrite an earlier entry
        // instead of throwing.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable aux in GetAuxiliarVariables())
                variableNameMap["&" + aux.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(aux.Name);
        }

        // Every non-empty controlName in the stored document that is still unmapped gets the
        // content's generated name. The // expression scans the whole stored document, not just
        // the region.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode panelNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
                if (!controlNameMap.ContainsKey(panelNode.Attributes["controlName"].Value))
                    controlNameMap[panelNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(panelNode.Attributes["controlName"].Value);
        }

        // Maps ControlName values through the content, and maps id values by prefixing the parent
        // node's internal name and an underscore, so id btn under parent P becomes P_btn. The //
        // expressions scan the whole stored document; the passes repeat once per html placeholder
        // and do nothing when the region has none.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            XmlNodeList html = dynLayoutForm.SelectNodes(".//html");
            foreach (XmlNode htmlNode in html)
            {
                foreach (XmlNode controlNameNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                    if (!controlNameMap.ContainsKey(controlNameNode.Attributes["ControlName"].Value))
                        controlNameMap[controlNameNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(controlNameNode.Attributes["ControlName"].Value);

                foreach (XmlNode idControlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                    if (!controlNameMap.ContainsKey(idControlNode.Attributes["id"].Value))
                        controlNameMap[idControlNode.Attributes["id"].Value] = this.Parent.InternalName + "_" + idControlNode.Attributes["id"].Value;
            }
        }

        // Reads the class attribute of the first grid table in the stored document, splits it on
        // spaces, trims each part and drops empty parts, so "a  b " gives a and b. Returns an
        // empty sequence when there is no grid table, no class attribute or an empty class.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode container = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (container != null && container.Attributes != null && container.Attributes["class"] != null)
            {
                string allClass = container.Attributes["class"].Value;
                if (!String.IsNullOrEmpty(allClass))
                {
                    return allClass.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<string>();
        }

        // Finds the stored controlName of the first grid table and returns the name mapped for the
        // given content. That name must be a key of the control map; a grid table without a
        // controlName leaves id null, and the dictionary indexer then throws.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            string id = null;

            XmlNode content1 = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (content1 != null && content1.Attributes != null && content1.Attributes["controlName"] != null)
            {
                id = content1.Attributes["controlName"].Value;
            }

            Dictionary<string, string> contentAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> idContentAsVariableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> idVarAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, contentAsControlNameMap, idContentAsVariableNameMap, idVarAsControlNameMap);

            return contentAsControlNameMap[id];
        }

        // Auxiliary variables are the object's non-standard variables that the layout did not
        // generate itself, compared by name with LastGeneratedVariables.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        // Parses the stored editable form into a new document on every call, so callers may modify
        // the returned region without affecting the stored part or one another. Returns null when
        // the stored form has no user region.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument dynLayoutForm = new XmlDocument();
            dynLayoutForm.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return dynLayoutForm.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        // Updates or appends a property like SetCustomProperty, but finds the Name element and
        // steps to its sibling Value. New properties go under the document element, which must be
        // Properties. The arguments are cast, so doc must be an XmlDocument and name and value
        // must be strings.
        private static void SetProperty(object doc, Object propName, Object propValue)
        {
            XmlNode prop = ((XmlDocument)doc).SelectSingleNode("//Name[text() = '" + propName + "']/parent::Property/Value");
            if (prop != null)
                prop.InnerText = (string)propValue;
            else
            {
                XmlNode root = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
                XmlNode name = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
                name.InnerText = (string)propName;
                root.AppendChild(name);
                XmlNode val = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
                val.InnerText = (string)propValue;
                root.AppendChild(val);
                ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(root);
            }
        }

        // Creates the attribute first when it is missing, so the assignment below always has an
        // attribute to write to.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute att = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(att);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
