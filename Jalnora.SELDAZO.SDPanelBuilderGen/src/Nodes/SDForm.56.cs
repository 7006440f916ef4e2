/*
 * Builds the XML layout of an SD panel and the event source that goes with it. GetLayout reads the
 * template panel named by LayoutObject and walks each of its layout elements. For each one it
 * fills the content table from the children, adds on-demand filter dialogs, floating and toolbar
 * actions and a search button, then strips the control-definitions table and empty rows. Finally
 * it appends each grid's data. The lazily built currentLayouts copy of the edited panel's own
 * layout serves GetCurrentLayoutFromXML; GetLayout clears it before and after, so lookups during
 * one generation see one snapshot. The Start, Refresh and ClientStart generators splice in code
 * taken from LayoutContent nodes, and GetVariables adds variables depending on grid and action
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes {
    // The MethodDef ids here match the ids given to the BaseDesignerNodeMethodImplementer methods
    // below, and the VariableDef ids match the names yielded by GetVariables.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Default, "OrderedBy", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Default, "start", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Default, "count", true)]
	[MethodDef("Refresh", MethodType_Enum.Default, MethodVisibilityType_Enum.OnlyImplementation, "Refresh", false)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Both, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Both, "'U_Refresh'", false)]
	[MethodDef("Start", MethodType_Enum.Default, MethodVisibilityType_Enum.OnlyImplementation, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Default, MethodVisibilityType_Enum.OnlyImplementation, "ClientStart", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Default, "ConfirmationRequired", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Default, "SearchField", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Default, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Default, "ConfirmResponse", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Default, "SearchText", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands {

        // Falls back to the base caption when Title is null or empty, so an untitled node still
        // shows a name.
        public override string InternalCaption {
            get {
                if (string.IsNullOrEmpty(Title)) {
                    return base.InternalCaption;
                }

                return Title;
            }
        }

        // Besides naming the node, GetLayout copies this value into the edited panel's
        // "description" property on every layout generation.
        [NodePropertyDefinition, System.ComponentModel.DefaultValue("")]
        public string Title {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Names the SD panel whose serialized pattern XML is the template for GetLayout; a null or
        // unresolvable reference makes generation throw.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }

        #region Default Value Resolvers

        // Only LayoutObject has a default, read from the designer's SDPanelDesignerSettings; any
        // other property name throws instead of returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region Commands

        // Yields the six commands offered on this node, in this order, one at a time as the caller
        // enumerates.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }
        #endregion

        // The result is the inner XML of the template's "detail" root, after every layout element
        // has been rewritten, followed by each grid's appended data.
        public string GetLayout()
        {
            // Make sure we don't get an old layout.
            ClearCurrentLayoutCache(); 

            // The template comes from LayoutObject, not from the panel being edited; that panel is
            // only read through the currentLayouts cache.
            XmlDocument layoutObjectDoc = GetLayoutObjectXML(FormDesignerPart.Model);

            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

            // "//layout" finds every layout element in the template, and each is sized and filled
            // on its own, so several sizes or orientations can come from one template.
            foreach (XmlNode layoutRoot in layoutObjectDoc.SelectNodes("//layout")) {
                LayoutSize layoutSize = GetLayoutSizeFromLayout(layoutRoot);
                UpdateLayoutContent(layoutRoot, layoutSize);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(layoutObjectDoc.DocumentElement.InnerXml);

            foreach (BaseGridNode grid in GetGridNodes())
            {
                grid.AppendGridData(sb);
            }

            // Clearing again means a later call, or a lookup after generation, never reuses a
            // snapshot taken during this run.
            ClearCurrentLayoutCache();
            return sb.ToString();
        }

        // An explicit formClass on the layout's direct "table" child maps one-to-one to a size.
        // Otherwise the platform settings size is shifted one step smaller: Small gives
        // ExtraSmall, Medium gives Small, Large gives Medium, and anything else gives ExtraSmall.
        // For example, no formClass and a platform size of "Large" yields LayoutSize.Medium.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string platform;
            // When the layout has no direct "table" child, or that table has no formClass
            // attribute, the platform fallback below is used.
            XmlNode tableNode = layoutNode.SelectSingleNode("table");
            platform = (tableNode != null && tableNode.Attributes["formClass"] != null) ? tableNode.Attributes["formClass"].Value : null;

            switch (platform)
            {
                case "Small":
                    return LayoutSize.Small;
                case "Medium":
                    return LayoutSize.Medium;
                case "Large":
                    return LayoutSize.Large;
                case "ExtraSmall":
                    return LayoutSize.ExtraSmall;
                default:
                    platform = (string)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
                    switch (platform)
                    {
                        case "Small":
                            return LayoutSize.ExtraSmall;
                        case "Medium":
                            return LayoutSize.Small;
                        case "Large":
                            return LayoutSize.Medium;
                        default:
                            return LayoutSize.ExtraSmall;
                    }
            }
        }

        // The order matters. The content table is filled first, dialogs and action bars are added
        // next, and the control-definitions table is removed before the empty-row cleanup, so a
        // row left empty by that removal is itself deleted.
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            GenerateSDPanelContent(layoutRoot, s);
            GenerateDialogs(layoutRoot, s);
            GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            CleanupEmptyRows(layoutRoot);
        }

        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the expression's string is used. A layout without a MainContainer table is
            // rejected, since dialogs have nowhere to go.
            XPathExpression compiledExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode mainContainer = layoutRoot.SelectSingleNode(compiledExpression.Expression);
            if (mainContainer == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }

            // Only Filters nodes whose VisualizationMode is OnDemand become dialogs. Each filter's
            // layout is parsed, imported into the layout's document, and its children, not its
            // root element, are moved into MainContainer.
            foreach (FiltersNode filter in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument filterDoc = new XmlDocument();
                filterDoc.LoadXml(filter.GetLayout(s, layoutRoot));
                XmlNode filterLayout = mainContainer.OwnerDocument.ImportNode(filterDoc.DocumentElement, true);

                // AppendChild moves the node out of filterLayout, so FirstChild advances each pass
                // and the loop ends once the imported root is empty.
                while (filterLayout.FirstChild != null)
                {
                    mainContainer.AppendChild(filterLayout.FirstChild);
                }
            }
        }

        // Each child ActionsNode rendered as a Toolbar adds its parsed layout as a new element at
        // the end of layoutRoot. The search button is added afterwards, so it can land in one of
        // these bars.
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s) {
            foreach (string actionLayout in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar).Select(a => a.GetLayout(s, layoutRoot)))
            {
                XmlDocument actionBarDocument = new XmlDocument();
                actionBarDocument.LoadXml(actionLayout);
                XmlNode newActionBarNode = layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);

                layoutRoot.AppendChild(newActionBarNode);
            }

            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        // Uses only the first grid that needs a search action, so at most one search button is
        // added per layout element.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode gridNode = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

            if (gridNode == null)
                return;

            // The parentheses make this the first actionBar in document order anywhere below
            // layoutRoot. When none exists, an empty actionBar is appended to layoutRoot to hold
            // the button.
            XmlNode actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
            if (actionBarNode == null)
            {
                actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                layoutRoot.AppendChild(actionBarNode);
            }

            XmlDocument searchButtonXmlDoc = new XmlDocument();
            searchButtonXmlDoc.LoadXml(gridNode.GetSearchButtonLayout(layoutRoot, s));
            actionBarNode.AppendChild(layoutRoot.OwnerDocument.ImportNode(searchButtonXmlDoc.DocumentElement, true));
        }

        // A row is deleted when its descendants are only row, cell and table elements and none of
        // those tables has a controlName. "//row" is evaluated from the document root, so rows in
        // every layout element of the document are checked on each call.
        private void CleanupEmptyRows(XmlNode layoutRoot) {
            List<XmlNode> cellsToDelete = new List<XmlNode>();

            foreach (XmlNode row in layoutRoot.SelectNodes("//row")) {
                // Any other descendant element, such as data, grid or actionBar, keeps the row.
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0) {
                    continue;
                }

                List<XmlNode> cells = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                if (cells != null) {
                    // A nested table with a controlName keeps the row even when it is empty, so
                    // named containers such as an emptied FloatingActionsTable survive.
                    if (cells.Count() != 0 && !cells.All(table => table.Attributes["controlName"] == null)) {
                        continue;
                    }
                }
                cellsToDelete.Add(row);
            }

            // Deletion waits until the scan ends so the node list being iterated is not changed
            // while it is read.
            cellsToDelete.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // The ContentTable is required, and its template content is discarded. Each child that
        // implements ISDLayoutGenerator adds its own row and cell in child order, and a null or
        // empty result adds nothing.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s) {
            XPathExpression compiledExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode mainContentNode = layoutRoot.SelectSingleNode(compiledExpression.Expression);

            if (mainContentNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder nodesAsXml = new StringBuilder();
            foreach (BaseDesignerNode n in this.Children)
            {
                if (n is ISDLayoutGenerator) 
                {
                    string umlpart = ((ISDLayoutGenerator)n).GetLayout(s, layoutRoot);

                    if (umlpart != null)
                    {
                        if (!string.IsNullOrEmpty(umlpart))
                        {
                            nodesAsXml.Append(SDLayoutHelper.BeginTableRow());
                            nodesAsXml.Append(SDLayoutHelper.BeginTableCell());
                            nodesAsXml.Append(umlpart);
                            nodesAsXml.Append(SDLayoutHelper.EndTableCell());
                            nodesAsXml.Append(SDLayoutHelper.EndTableRow());
                        }
                    }
                }
            }

            mainContentNode.InnerXml = nodesAsXml.ToString();

            // Runs after InnerXml is set, so the row-height helpers see the generated rows.
            // Full-screen rows are then forced to a height of 100%.
            SDLayoutHelper.FixRowHeightProperties(mainContentNode);
            UpdateRowStylePropertyForFullScreenItems(mainContentNode);
            ReplaceNode(compiledExpression, mainContentNode, layoutRoot);
        }

        // When the settings ask for level-one actions to be generated in the layout, the
        // FloatingActionsTable is removed outright. Otherwise it is refilled with one row per
        // Level1 action that is not already in a toolbar.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            XmlNode floatingActionButtonsNode;

            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            floatingActionButtonsNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (floatingActionButtonsNode != null)
                {
                    floatingActionButtonsNode.ParentNode.RemoveChild(floatingActionButtonsNode);
                }
                return;
            }

            StringBuilder nodesAsXml = new StringBuilder();

            foreach (ActionNode n in SelectElements("//Action[@ButtonType=\"Level1\"]")) {
                if (n.IsIncludedInToolbar())
                    continue;

                nodesAsXml.Append(SDLayoutHelper.BeginTableRow());
                nodesAsXml.Append(SDLayoutHelper.BeginTableCell());
                nodesAsXml.Append(n.GetLayoutForButtonAction(layoutRoot));
                nodesAsXml.Append(SDLayoutHelper.EndTableCell());
                nodesAsXml.Append(SDLayoutHelper.EndTableRow());
            }

            // Without a FloatingActionsTable in the template, the rows built above are discarded.
            // With no qualifying actions, the table is emptied but its row is kept by
            // CleanupEmptyRows because the table has a controlName.
            if (floatingActionButtonsNode != null)
            {
                floatingActionButtonsNode.InnerXml = nodesAsXml.ToString();
            }

            return;
        }

        // Removes only the first ControlsDefinitionsTable found below layoutRoot; when there is
        // none, nothing changes.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlsDefinitionTable;

            controlsDefinitionTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlsDefinitionTable == null)
                return;

            controlsDefinitionTable.ParentNode.RemoveChild(controlsDefinitionTable);
        }

        /// <returns>true if current node is a grid (dynamic or static) or an embedded panel with a grid inside</returns>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            // The embedded-page variable names are collected once here and reused through the
            // whole recursion.
            var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Prefixes each name with "&" so it can be compared directly with the attribute value
            // of data elements; an id resolving to X gives "&X".
            return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }


        /// <returns>true if current node is a grid (dynamic or static) or an embedded panel with a grid inside</returns>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            // A grid, or a data element bound to an embedded-page variable, counts as full screen.
            // A table sets rowHeight on each child: "100%" when the child holds a full-screen
            // item, "pd" when it had no rowHeight, and an existing rowHeight is kept otherwise.
            // For example, a table with a grid row and a row with rowHeight "50" gets "100%" and
            // "50", and returns true.
            if (node.Name == "grid")
            {
                return true;
            }
            if (node.Name == "data" && node.Attributes !=null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }
            if (node.Name == "table")
            {
                var isFullScreenItem = new bool[node.ChildNodes.Count];
                for(int i = 0; i<node.ChildNodes.Count;i++){
                    var row = node.ChildNodes.Item(i);
                    isFullScreenItem[i] = UpdateRowStylePropertyForFullScreenItems(row, embeddedPagesVariableNames);
                    if (row.Attributes["rowHeight"] == null || isFullScreenItem[i])
                    {
                        row.Attributes.Append(row.OwnerDocument.CreateAttribute("rowHeight"));
                        row.Attributes["rowHeight"].Value = isFullScreenItem[i] ? "100%" : "pd";
                    }
                }
                return isFullScreenItem.Any(b => b);

            }
            // Other elements, such as rows and cells, report whether any child is full screen.
            // Using |= visits every child with no short-circuit, so nested tables further along
            // are still updated.
            var result = false;
            foreach (XmlNode childNode in node.ChildNodes)
            {
                result |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
            }
            return result;

        }

        // Throws the same error when the reference is null and when it does not resolve to an
        // SDPanel in the given model. The pattern's panel element is serialized in SD format under
        // a new "detail" root.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference layoutReference = this.LayoutObject;
            if (layoutReference == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            SDPanel layout = layoutReference.GetKBObject(kBModel) as SDPanel;
            if (layout == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            XmlDocument patternXML = new XmlDocument();
            XmlElement patternElement = (XmlElement)patternXML.CreateElement("detail");
            layout.PatternPart.PanelElement.ToXml(patternElement, SerializationFormat.SD);

            patternXML.AppendChild(patternElement);
            return patternXML;
        }

        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        // Double-checked locking on this instance, so concurrent callers build the snapshot once.
        // It is built from the panel being edited, in the same "detail" form as the template.
        private void LoadCurrentLayouts()
        {
            if (currentLayouts != null)
            {
                return;
            }

            lock (this)
            {
                if (currentLayouts == null)
                {
                    SDPanel formObject = FormDesignerPart.KBObject as SDPanel;
                    XmlDocument baseLayoutDocument = new XmlDocument();
                    XmlElement baseLayoutElement = (XmlElement)baseLayoutDocument.CreateElement("detail");
                    formObject.PatternPart.PanelElement.ToXml(baseLayoutElement, SerializationFormat.SD);
                    baseLayoutDocument.AppendChild(baseLayoutElement);

                    currentLayouts = baseLayoutDocument;
                }
            }
        }

        // Matches on the Platform and Orientation attributes. A missing attribute counts as null
        // and matches only a layout that also lacks it, so Platform "P" with no Orientation finds
        // only a layout with Platform "P" and no Orientation. Returns the first match, or null
        // when there is none.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            LoadCurrentLayouts();

            string platform = (string)(layoutToFind.Attributes["Platform"] != null ? layoutToFind.Attributes["Platform"].Value : null);
            string orientation;

            orientation = (string)(layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value : null);

            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                string match = (string)(layout.Attributes["Platform"] != null ? layout.Attributes["Platform"].Value : null);
                string match2 = (string)(layout.Attributes["Orientation"] != null ? layout.Attributes["Orientation"].Value : null);

                if (match == platform && match2 == orientation)
                    return layout;
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");
            AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
            // Emits the start and end markers of an empty user section, where user-written code
            // goes.
            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute("UserStart")]
        public string GenerateUserStartEvent()
        {
            // The user events are generated empty; Start and Refresh call them with "Do".
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementerAttribute("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        // Emits the inherited layout code, the empty user section, then a call to the event named
        // by the UserRefresh id, so user refresh code runs after the generated part.
        [BaseDesignerNodeMethodImplementerAttribute("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();

            AppendDynamicLayoutStandardCode(sb, "Refresh", false);
            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Start", false);
            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return sb.ToString();
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // For each LayoutContentNode it takes that layout's code for the event and wraps it in
        // "//+" and "//-" comment lines naming the layout, skipping code that is empty or
        // whitespace only.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            LayoutContentNode layoutContent;
            foreach (BaseDesignerNode n in SelectElements(".//LayoutContent"))
            {
                if (!(n is LayoutContentNode))
                    continue;

                layoutContent = n as LayoutContentNode;
                string standardCodeFromLayout = layoutContent.GetStandardMethodSource(eventId);

                // EndComposite is removed before Composite; in the other order the second pattern
                // would leave "End" behind. Both replacements are case-insensitive and remove
                // every occurrence, not only whole lines.
                if (removeCompositeMarker && !string.IsNullOrEmpty(standardCodeFromLayout))
                {
                    standardCodeFromLayout = System.Text.RegularExpressions.Regex.Replace(standardCodeFromLayout, "EndComposite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    standardCodeFromLayout = System.Text.RegularExpressions.Regex.Replace(standardCodeFromLayout, "Composite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }

                // Checked after marker removal, because code that held only the Composite markers
                // becomes whitespace.
                if (string.IsNullOrEmpty(standardCodeFromLayout) || string.IsNullOrEmpty(standardCodeFromLayout.Trim()))
                    continue;

                sb.AppendLine();
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
                sb.AppendLine(standardCodeFromLayout);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
            }
        }

        // The activity-list variables are always yielded, typed from the K2BActivityList SDT and
        // its item. Paging, search and confirmation variables are added only when a grid or an
        // action needs them. The sequence is lazy, and each Any call runs the grid selection
        // again.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart) {

            var v = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList", v);
            yield return new FormVariable(v, "ActivityList");

            v = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", v);
            yield return new FormVariable(v, "ActivityListItem");

            IEnumerable<BaseGridNode> gridNodes = GetGridNodes();

            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                // Paging variables are numeric with length 10. SearchText is a varchar of 1000 and
                // ConfirmMessage a varchar of 100.
                v = new Variable(varPart); v.Type = eDBType.NUMERIC; v.Length = 10;
                yield return new FormVariable(v, "start");

                v = new Variable(varPart); v.Type = eDBType.NUMERIC; v.Length = 10;
                yield return new FormVariable(v, "count");
            }

            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                v = new Variable(varPart); v.Type = eDBType.VARCHAR; v.Length = 1000;
                yield return new FormVariable(v, "SearchText");

                v = new Variable(varPart); v.Type = eDBType.NUMERIC; v.Length = 10;
                yield return new FormVariable(v, "SearchField");
            }

            if (ContainsConfirmActions())
            {
                v = new Variable(varPart); v.Type = eDBType.VARCHAR; v.Length = 100;
                yield return new FormVariable(v, "ConfirmMessage");

                v = new Variable(varPart); v.Type = eDBType.Boolean;
                yield return new FormVariable(v, "ConfirmationRequired");

                v = new Variable(varPart); v.Type = eDBType.Boolean;
                yield return new FormVariable(v, "ConfirmResponse");
            }
        }

        // True when at least one Action node anywhere in the tree has Confirm set to
        // "Conditional".
        private bool ContainsConfirmActions()
        {
            IEnumerable<BaseDesignerNode> confirmActions = SelectElements("//Action[@Confirm=\"Conditional\"]");
            return !Jalnora.Common.Collections.Enumerable.IsEmpty(confirmActions);
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Covers both grid kinds; each match is cast with "as" to BaseGridNode.
            return SelectElements("//FreeStyleGrid | //LayoutGrid").Select( g=> g as BaseGridNode);
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }


        // The object parameters are cast back to XPathExpression and XmlNode. The expression must
        // match a node that has a parent, or the ParentNode access throws.
        internal static void ReplaceNode(Object nodeToReplaceXPathExpresison, Object newNode, Object webPanelDocument)
        {
            XmlNode currentSDLayout = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            currentSDLayout.ParentNode.ReplaceChild((XmlNode)newNode, currentSDLayout);
        }

        // Typed overload; with XPathExpression and XmlNode arguments, as in
        // GenerateSDPanelContent, overload resolution picks this one over the static object
        // version.
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode currentSDLayout = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            currentSDLayout.ParentNode.ReplaceChild(newNode, currentSDLayout);
        }
    }
}
