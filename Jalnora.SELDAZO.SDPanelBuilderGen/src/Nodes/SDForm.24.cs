/*
 * Builds the layout XML and event source for a panel designer root node. GetLayout serializes the
 * panel named by LayoutObject into a "detail" document. Each "layout" element then passes through
 * a fixed sequence: content table, on-demand filter dialogs, floating action buttons, toolbar
 * action bars, removal of the controls-definitions table, and removal of empty rows. The grid
 * nodes' own data is appended after that. The same node also supplies the generated ClientStart,
 * Start and Refresh event code, the automatic variables that its grids and confirm actions need,
 * and its designer commands. A layout cache of the edited object's own panel element is cleared at
 * the start and end of each GetLayout run.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Jalnora.Architecture.Common.Descriptors;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Common.Collections;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Utils;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.SDPanelBuilderGen.UDP;
    using Jalnora.Packages.Patterns.Objects;
    using GarmeLin.WorkWithDevices;
    using GarmeLin.WorkWithDevices.Objects;
    using Jalnora.Udm.Framework;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;

    // The class attributes declare the automatic variables, methods and the
    // TableConditionalConfirm control by id. GetVariables produces the variable types, and each
    // method id is implemented by a member tagged with BaseDesignerNodeMethodImplementer carrying
    // the same id.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.AUTOMATIC, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.AUTOMATIC, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.AUTOMATIC, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.AUTOMATIC, "ConfirmMessage", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.AUTOMATIC, "ConfirmResponse", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.AUTOMATIC, "SearchText", true)]
    [VariableDef("start", VariableVisibilityType_Enum.AUTOMATIC, "start", true)]
    [MethodDef("UserStart", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_Start'", false)]
    [VariableDef("SearchField", VariableVisibilityType_Enum.AUTOMATIC, "SearchField", true)]
    [VariableDef("count", VariableVisibilityType_Enum.AUTOMATIC, "count", true)]
    [MethodDef("ClientStart", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "ClientStart", false)]
    [MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.AUTOMATIC, "OrderedBy", true)]
    [MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("UserRefresh", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_Refresh'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.STATIC, ControlVisibilityType_Enum.AUTOMATIC, "TableConditionalConfirm", true)]
    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {

        #region Properties

        // Stored in the node's property bag under "Title". GetLayout copies it into the edited
        // object's "description" property.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        public override string InternalCaption
        {
            // An empty or null Title falls back to the base caption, so the node never shows a
            // blank caption.
            get { return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
        }

        // Names the panel whose serialized layout is the starting point for GetLayout. When unset,
        // its default comes from GetDefaultValue through the "OnParentChange" resolver.
        [NodePropertyDefinition]
        [KBObjectReferenceSettingsAttribute(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }

        #endregion

        #region Public Methods
        #region IGetDefaultValue
        // Resolves only "LayoutObject", taking it from the designer part's
        // SDPanelDesignerSettings.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }
            else
            {
                // Any other property name is an error, and the message includes the property name
                // and this node's path.
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion
        #region IGetCommands

        // Yields the six grid and attribute commands lazily, always in this fixed order.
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

        #region ISDRootLayoutGenerator
        // The result is the inner XML of the "detail" wrapper, so the wrapper itself is not part
        // of the output. Each grid's AppendGridData output follows that inner XML.
        public string GetLayout()
        {
            // The layout cache is emptied first, so GetCurrentLayoutFromXML reloads the edited
            // object's current panel element during this run rather than using a copy from an
            // earlier call.
            this.ClearCurrentLayoutCache();
            // Throws if LayoutObject is unset or does not resolve. The next line overwrites the
            // edited object's description with Title before any layout work starts.
            var doc = GetLayoutObjectXML(this.FormDesignerPart.Model);
            (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

            // The template may hold several "layout" elements. Each one gets its own size and is
            // rewritten in place within doc.
            foreach (XmlNode layout in doc.SelectNodes("//layout"))
            {
                LayoutSize layoutSize = GetLayoutSizeFromLayout(layout);

                UpdateLayoutContent(layout, layoutSize);
            }

            var sb = new StringBuilder();
            sb.Append(doc.DocumentElement.InnerXml);

            // Runs after every layout has been rewritten, so grid data is always appended after
            // all layout XML.
            foreach (var grid in GetGridNodes())
            {
                var g = grid as BaseGridNode;
                g.AppendGridData(sb);
            }

            // Cleared again so the cache does not outlive this generation pass.
            this.ClearCurrentLayoutCache();
            return sb.ToString();
        }

        // The explicit formClass wins when it matches one of the four names. Otherwise the
        // platform settings size is mapped one step smaller: "Small" gives ExtraSmall, "Medium"
        // gives Small and "Large" gives Medium. Anything unmatched ends as ExtraSmall.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            // Reads the first direct "table" child of the layout element, not a nested table.
            string settingsSize = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

            switch (settingsSize)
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
                    break;
            }

            // Only reached when formClass is none of the four names. For example, formClass
            // "Custom" together with platform size "Large" yields LayoutSize.Medium.
            settingsSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
            switch (settingsSize)
            {
                case "Small":
                    return LayoutSize.ExtraSmall;
                case "Medium":
                    return LayoutSize.Small;
                case "Large":
                    return LayoutSize.Medium;
                default:
                    break;
            }

            return LayoutSize.ExtraSmall;
        }

        // The order is significant. The generation steps all receive layoutRoot while the
        // ControlsDefinitionsTable is still present, that table is removed only afterwards, and
        // empty-row cleanup runs last so it sees the final tree.
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            GenerateSDPanelContent(layoutRoot, s);
            GenerateDialogs(layoutRoot, s);
            GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            CleanupEmptyRows(layoutRoot);
        }

        // Every Filters element with VisualizationMode "OnDemand" contributes its dialog markup to
        // the MainContainer table. A layout without that table throws even if no such filters
        // exist.
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            var mainContainerExpression = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
            var dialogsDefinitionsElement = layoutRoot.SelectSingleNode(mainContainerExpression.Expression);
            if (dialogsDefinitionsElement == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);
            }

            foreach (FiltersNode filters in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                var modalDialogXMLDoc = new XmlDocument();
                modalDialogXMLDoc.LoadXml(filters.GetLayout(s, layoutRoot));
                // The fragment is parsed in its own document, so it must be imported into the
                // layout's document before any of it can be attached.
                XmlNode newNode = dialogsDefinitionsElement.OwnerDocument.ImportNode(modalDialogXMLDoc.DocumentElement, true);
                // AppendChild moves each child out of newNode, so FirstChild advances until empty.
                // Only the fragment's children are added, not its root element.
                while (newNode.FirstChild != null)
                {
                    dialogsDefinitionsElement.AppendChild(newNode.FirstChild);
                }
            }
        }

        // Only action groups rendered as Toolbar are added here. Each contributes its whole
        // imported root element appended at the end of layoutRoot.
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            //actions in the ToolsBar(TopBar) are obtained
            foreach (ActionsNode actionGroup in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string actionBarLayout = actionGroup.GetLayout(s, layoutRoot);
                XmlDocument actionBarDefinitionsXMLDoc = new XmlDocument();
                actionBarDefinitionsXMLDoc.LoadXml(actionBarLayout);
                XmlNode newNode = layoutRoot.OwnerDocument.ImportNode(actionBarDefinitionsXMLDoc.DocumentElement, true);
                layoutRoot.AppendChild(newNode);
            }

            // Must follow the toolbar loop, because the search button looks for an existing
            // actionBar, which may be one of those just appended.
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        // Only the first grid that requires a search action gets a search button, even if several
        // grids require one.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            var grid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

            if (grid != null)
            {
                // Picks the first actionBar anywhere under layoutRoot in document order.
                var actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionBar == null)
                {
                    // With no actionBar present, an empty one is created at the end of layoutRoot
                    // to hold the button.
                    actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBar);
                }

                var actionBarDefinitionsXMLDoc = new XmlDocument();
                actionBarDefinitionsXMLDoc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
                XmlNode newNode = layoutRoot.OwnerDocument.ImportNode(actionBarDefinitionsXMLDoc.DocumentElement, true);
                actionBar.AppendChild(newNode);
            }
        }

        // A row is deleted when it holds only row, cell and table elements and none of its nested
        // tables has a controlName. For example, row > cell > table with no controlName is
        // removed, while row > cell > table controlName="X" is kept.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            //Remove generated empty rows.
            List<XmlNode> rowsToDelete = new List<XmlNode>();
            // The absolute "//row" path matches rows across the whole owning document, not only
            // those under layoutRoot.
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                //Only non-row controls prevent deleting the row.
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                {
                    continue;
                }

                // Collects all nested tables, at any depth, below the row.
                var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                if (tables.Count() == 0 || tables.All(table => table.Attributes["controlName"] == null))
                {
                    rowsToDelete.Add(row);
                }
            }
            // Deletion happens after the scan, so the node list being iterated is not changed
            // while it is read.
            rowsToDelete.ForEach(deletableRow =>
            {
                deletableRow.ParentNode.RemoveChild(deletableRow);
            });
        }

        // Rebuilds the ContentTable from scratch. Each child node implementing ISDLayoutGenerator
        // that returns non-empty markup becomes one row with one cell, in Children order. Children
        // returning null or empty markup add no row.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            var contentTableExpression = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
            var contentTableDefinitionsElement = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
            if (contentTableDefinitionsElement == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);
            }

            var content = new StringBuilder();

            foreach (BaseDesignerNode child in this.Children)
            {
                if (!(child is ISDLayoutGenerator))
                {
                    continue;
                }
                var layout = (child as ISDLayoutGenerator).GetLayout(s, layoutRoot);
                if (String.IsNullOrEmpty(layout))
                {
                    continue;
                }
                content.Append(SDLayoutHelper.BeginTableRow());
                content.Append(SDLayoutHelper.BeginTableCell());
                content.Append(layout);
                content.Append(SDLayoutHelper.EndTableCell());
                content.Append(SDLayoutHelper.EndTableRow());
            }

            // Replaces whatever the template had inside the content table.
            contentTableDefinitionsElement.InnerXml = content.ToString();
            // Grids with an explicit, non-100% scroll height are fixed first. Full-screen items
            // are handled in the next step.
            SDLayoutHelper.FixRowHeightProperties(contentTableDefinitionsElement, GetGridScrollHeightMap());
            UpdateRowStylePropertyForFullScreenItems(contentTableDefinitionsElement);
            this.ReplaceNode(contentTableExpression, contentTableDefinitionsElement, layoutRoot);
        }

        // Maps each grid's "Grid" control name to its ScrollHeight, skipping empty values and
        // "100%". Two grids with the same control name would make ToDictionary throw.
        internal Dictionary<string, string> GetGridScrollHeightMap()
        {
            return GetGridNodes()
                .Where(grid =>
                        !String.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
                .ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
        }

        // When the designer setting GenerateLevel1ActionsInLayout is on, the FloatingActionsTable
        // is removed and nothing is generated. Otherwise each Level1 button action that is not
        // already in the toolbar becomes one row in that table.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            XmlNode floatingActionsTable;

            var generateLevel1ActionsInLayout = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout;
            floatingActionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (generateLevel1ActionsInLayout)
            {
                if (floatingActionsTable != null)
                {
                    floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
                }

                return;
            }

            var fabSb = new StringBuilder();

            foreach (BaseDesignerNode buttonAction in SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                var action = buttonAction as ActionNode;

                // Actions already included in the toolbar are skipped, so the same action is not
                // rendered both as a toolbar item and as a floating button.
                if (action.IsIncludedInToolbar())
                {
                    continue;
                }

                fabSb.Append(SDLayoutHelper.BeginTableRow());
                fabSb.Append(SDLayoutHelper.BeginTableCell());
                fabSb.Append(action.GetLayoutForButtonAction(layoutRoot));
                fabSb.Append(SDLayoutHelper.EndTableCell());
                fabSb.Append(SDLayoutHelper.EndTableRow());
            }

            // Without a FloatingActionsTable in the template, the rows built above are dropped.
            if (floatingActionsTable != null)
            {
                floatingActionsTable.InnerXml = fabSb.ToString();
            }
        }

        // Removes at most the first ControlsDefinitionsTable found below layoutRoot. Only
        // layoutRoot is cast, so any other type passed in throws.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlDefinitionsElement;
            controlDefinitionsElement = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

            if (controlDefinitionsElement != null)
            {
                controlDefinitionsElement.ParentNode.RemoveChild(controlDefinitionsElement);
            }
        }

        // If some Grid has 100% height values, some Row and DynamicLayout must be defined with pd as a height property in order not to strecth the element.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            // Embedded-page names are compared against "data" attribute values, which is why each
            // one carries the "&" prefix.
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
        }

        //Grids with ScrollHeight==100%
        private IEnumerable<string> GetFullscreenGrids()
        {
            // The opposite filter from GetGridScrollHeightMap: only grids whose ScrollHeight is
            // exactly "100%", again keyed by the "Grid" control name.
            return GetGridNodes().Where(g => !string.IsNullOrEmpty(g.ScrollHeight) && g.ScrollHeight == "100%").Select(grid => (string)grid.GetControlNameFromId("Grid"));
        }

        //Array of all the embedded pages mentioned in the layout
        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Prefixes "&" to each EmbeddedPage variable name so it matches the attribute value
            // written in layout "data" elements.
            return SelectElements("//EmbeddedPage").Select(n => "&" + (string)n.GetVariableNameFromId("EmbeddedPage"));
        }

        //Returns a bool value saying if the node is or include a dynamic layout/grid with 100% height
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
        {
            // Recursive walk. A grid counts as full screen when its controlName is in the
            // full-screen list, and a data element counts when it binds an embedded page. A table
            // marks each child's rowHeight, while tab elements and other elements pass their
            // children's results upward.
            if (node.Name == "grid")
            {
                // A grid without a controlName gives null here, which does not match any name, so
                // it counts as not full screen.
                return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
            }
            else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null
                && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }
            else  if (node.Name == "table")
            {
                //Get whether each one of the element children has a grid with high size
                bool[] result = new bool[node.ChildNodes.Count];
                // A child that holds a full-screen item always gets rowHeight "100%". Any other
                // child keeps an existing rowHeight, or gets "pd" if it has none. For example,
                // with rows A (full-screen grid) and B (no rowHeight), A becomes "100%", B becomes
                // "pd", and the table returns true.
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode child = node.ChildNodes.Item(i);
                    result[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
                    // Appending an attribute with an existing name replaces the old one, which is
                    // how "100%" overrides a rowHeight already present.
                    if (child.Attributes["rowHeight"] == null || result[i])
                    {
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = result[i] ? "100%" : "pd";
                    }
                }
                //If any of the children has a high grid returns true
                return result.Any(b => b);
            }
            else
            {
                // A tab is always reported as full screen, whatever its children contain.
                bool childrenContainsFullscreenGrid = false;
                if (node.Name == "tab")
                {
                    childrenContainsFullscreenGrid = true;
                }

                // The non-short-circuit |= still visits every child, so nested tables under later
                // children are updated even once a match is found.
                foreach (XmlNode child in node.ChildNodes)
                {
                    childrenContainsFullscreenGrid |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
                }

                return childrenContainsFullscreenGrid;
            }
        }

        // Replaces the first match of the expression under webPanelDocument with newNode. The
        // arguments are cast from object, so arguments of other types throw, and an expression
        // with no match fails when its parent is read.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            var nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            var nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
        }

        // Serializes the LayoutObject panel's element into a new document under a "detail" root.
        // That document is what GetLayout edits.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference panelReference = this.LayoutObject;

            // A missing reference and a reference that does not resolve to an SDPanel both raise
            // the same "layout object not found" error.
            if (panelReference == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
            }
            else
            {
                SDPanel layoutPanel = panelReference.GetKBObject(kBModel) as SDPanel;

                if (layoutPanel == null)
                {
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
                }
                else
                {
                    var doc = new XmlDocument();

                    var element = doc.CreateElement("detail");
                    layoutPanel.PatternPart.PanelElement.ToXml(element, (SerializationFormat)1);
                    doc.AppendChild(element);
                    return doc;
                }
            }
        }
        #endregion

        // Cached serialization of the edited object's own panel element (not LayoutObject). It is
        // null until LoadCurrentLayouts runs and is reset by ClearCurrentLayoutCache.
        XmlDocument currentLayouts;
        // Called at the start and end of GetLayout. The next GetCurrentLayoutFromXML call then
        // re-reads the panel element.
        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        // Double-checked: the second null test inside the lock keeps two concurrent callers from
        // both building the document.
        private void LoadCurrentLayouts()
        {
            if (this.currentLayouts == null)
            {
                lock (this)
                {
                    if (this.currentLayouts == null)
                    {
                        var sdPanel = this.FormDesignerPart.KBObject as SDPanel;
                        var layouts = new XmlDocument();

                        var element = layouts.CreateElement("detail");
                        sdPanel.PatternPart.PanelElement.ToXml(element, (SerializationFormat)1);
                        layouts.AppendChild(element);
                        this.currentLayouts = layouts;
                    }
                }
            }
        }

        // Finds, in the edited object's current layouts, the first layout whose Platform and
        // Orientation match those of layoutToFind. Returns null when none matches.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            string platform = null, orientation = null;

            LoadCurrentLayouts();

            // A missing attribute stays null, and null only matches a layout that also lacks that
            // attribute.
            if (layoutToFind.Attributes["Platform"] != null)
            {
                platform = layoutToFind.Attributes["Platform"].Value;
            }
            if (layoutToFind.Attributes["Orientation"] != null)
            {
                orientation = layoutToFind.Attributes["Orientation"].Value;
            }

            foreach (XmlNode layout in this.currentLayouts.SelectNodes("//layout"))
            {
                string currentPlatform, currentOrientation;
                
                currentPlatform = layout.Attributes["Platform"] != null ? layout.Attributes["Platform"].Value : null;
                currentOrientation = layout.Attributes["Orientation"] != null ? layout.Attributes["Orientation"].Value : null;

                // Both values must be equal, so a layout with Platform but no Orientation does not
                // match a request that has both.
                if (currentPlatform == platform && currentOrientation == orientation)
                {
                    return layout;
                }
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder result = new StringBuilder();

            // The whole event body sits inside a single Composite/EndComposite pair, which is why
            // inherited layout code is passed with removeCompositeMarker set.
            result.AppendLine("Composite");
            // Inherited layout code comes first, and the user section follows it.
            this.AppendDynamicLayoutStandardCode(result, "ClientStart", true);
            var helper = new UserMethodGeneratorHelper("ClientStart");
            result.AppendLine(helper.GetUserSectionStart());
            result.AppendLine(helper.GetUserSectionEnd());
            result.AppendLine("EndComposite");

            return result.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder result = new StringBuilder();

            // Unlike ClientStart, this event is not wrapped in Composite, so inherited code keeps
            // its markers.
            AppendDynamicLayoutStandardCode(result, "Refresh", false);
            var helper = new UserMethodGeneratorHelper("Refresh");
            result.AppendLine(helper.GetUserSectionStart());
            result.AppendLine(helper.GetUserSectionEnd());
            // Ends by invoking the event generated for the UserRefresh id, after the user section.
            result.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return result.ToString();
        }

        // Same shape as Refresh: inherited layout code, an empty user section, then a call to the
        // UserStart event.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder result = new StringBuilder();

            AppendDynamicLayoutStandardCode(result, "Start", false);
            var helper = new UserMethodGeneratorHelper("Start");
            result.AppendLine(helper.GetUserSectionStart());
            result.AppendLine(helper.GetUserSectionEnd());
            result.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
            return result.ToString();
        }

        // Returns no parameters for any method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method, so user-edited parameters are never kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // For each LayoutContentNode, appends its standard source for eventId between marker
        // comment lines that name the layout. Code that is empty or only whitespace adds nothing.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode child in this.SelectElements(".//LayoutContent"))
            {
                if (child is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = (LayoutContentNode)child;

                    string customCode = layoutContentNode.GetStandardMethodSource(eventId);
                    // "EndComposite" is removed before "Composite". The other order would strip
                    // the "Composite" part of "EndComposite" and leave "End" behind. The
                    // case-insensitive match also removes these words when they appear inside
                    // longer identifiers.
                    if (removeCompositeMarker && !string.IsNullOrEmpty(customCode))
                    {
                        customCode = Regex.Replace(customCode, "EndComposite", "", RegexOptions.IgnoreCase);
                        customCode = Regex.Replace(customCode, "Composite", "", RegexOptions.IgnoreCase);
                    }

                    // The Trim check skips code that is left as only whitespace, for example after
                    // the markers were stripped.
                    if (!string.IsNullOrEmpty(customCode) && !string.IsNullOrEmpty(customCode.Trim()))
                    {
                        string layoutName = layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model);
                        sb.AppendLine();
                        // The layout name shown in both marker lines comes from the node's
                        // DynamicLayout resolved in the current model.
                        sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutName));
                        sb.AppendLine(customCode);
                        sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutName));
                    }
                }
            }
        }
        #endregion

        #region IVariablesGenerator
        // Yields variables lazily. ActivityList and ActivityListItem are always produced, with
        // types parsed from their type names. The other groups appear only when some grid or
        // action needs them.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = null;

            // A fresh Variable is created for every yield, so each FormVariable gets its own
            // instance.
            var = new Variable(varPart);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList", var);
            yield return new FormVariable(var, "ActivityList");

            var = new Variable(varPart);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
            yield return new FormVariable(var, "ActivityListItem");

            // The grid node query result is stored once but is re-enumerated by each Any call
            // below.
            var gridNodes = this.GetGridNodes();

            //Paging variables
            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                // The "start" and "count" paging variables are added when at least one grid
                // requires paging variables.
                var = new Variable(varPart);
                var.Type = (eDBType)4;
                var.Length = 10;
                yield return new FormVariable(var, "start");

                var = new Variable(varPart);
                var.Type = (eDBType)4;
                var.Length = 10;
                yield return new FormVariable(var, "count");
            }

            // SearchText and SearchField are added when at least one grid requires search
            // variables.
            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                var = new Variable(varPart);
                var.Type = (eDBType)13;
                var.Length = 1000;
                yield return new FormVariable(var, "SearchText");

                var = new Variable(varPart);
                var.Type = (eDBType)4;
                var.Length = 10;
                yield return new FormVariable(var, "SearchField");
            }

            // The three confirm variables are added only when some Action has
            // Confirm="Conditional".
            if (this.ContainsConfirmActions())
            {
                var = new Variable(varPart);
                var.Type = (eDBType)13;
                var.Length = 100;
                yield return new FormVariable(var, "ConfirmMessage");

                var = new Variable(varPart);
                var.Type = (eDBType)15;
                yield return new FormVariable(var, "ConfirmationRequired");

                var = new Variable(varPart);
                var.Type = (eDBType)15;
                yield return new FormVariable(var, "ConfirmResponse");
            }
        }

        // True when at least one Action element anywhere has Confirm="Conditional".
        private bool ContainsConfirmActions()
        {
            return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
        }

        // Matches FreeStyleGrid and LayoutGrid elements anywhere in the tree. An element that is
        // not a BaseGridNode yields null.
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }
        #endregion

        #region Methods

        // Returns a fixed help page id, independent of the node's properties.
        public override int GetHelpPageId()
        {
            return 20913;
        }
        #endregion
    }
}
