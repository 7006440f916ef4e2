/*
 * Builds the layout XML and the event and variable definitions for a panel designer's root node.
 * GetLayout serializes the referenced layout object's panel into a "detail" document and rewrites
 * each "layout" element in a fixed order: content, dialogs, floating buttons, action bars, then
 * cleanup. It then appends each grid's data to the resulting text. Child nodes supply XML
 * fragments through their GetLayout methods, and SDForm wraps them in rows and cells and splices
 * them into named tables. A cached serialization of the designer's own object, cleared at the
 * start and end of GetLayout, lets GetCurrentLayoutFromXML look up the stored layout for a
 * platform and orientation.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
    using GarmeLin.WorkWithDevices.Objects;
    using LanviRa.Resources;

    // Root designer node whose attributes declare the five events, ten variables and one control
    // it contributes; the MethodImplementer methods and GetVariables below produce the code and
    // definitions for them.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ClientStart", false)]
    [MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_Refresh'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_Start'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Event, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Event, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Event, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Event, "ConfirmMessage", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Event, "ConfirmResponse", true)]
    [VariableDef("SearchField", VariableVisibilityType_Enum.Event, "SearchField", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.Event, "SearchText", true)]
    [VariableDef("count", VariableVisibilityType_Enum.Event, "count", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.Event, "OrderedBy", true)]
    [VariableDef("start", VariableVisibilityType_Enum.Event, "start", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.DataWeb, ControlVisibilityType_Enum.WebOnly, "TableConditionalConfirm", true)]
    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        // Lazily built serialization of this designer's own panel, filled by LoadCurrentLayouts
        // and reset to null by ClearCurrentLayoutCache.
        private XmlDocument currentLayouts;

        public override string InternalCaption
        {
            get
            {
                // A null or empty Title falls back to the base caption.
                return string.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title;
            }
        }

        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        public KBObjectReference LayoutObject
        {
            get { return this.GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { this.SetPropertyValue("LayoutObject", value); }
        }

        // Resolves defaults only for LayoutObject, taking the value from the designer's panel
        // settings; any other property name throws, so each new resolvable property needs its own
        // branch here.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).LayoutObject;
                return true;
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Commands are produced lazily and in this fixed order each time the sequence is
            // enumerated.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        public string GetLayout()
        {
            // The cache is cleared first so lookups made during this generation serialize the
            // current state of the panel, not one left from a previous call.
            this.ClearCurrentLayoutCache();
            // The layout comes from the object referenced by LayoutObject, which may differ from
            // the panel being designed.
            XmlDocument xmlDoc = this.GetLayoutObjectXML(this.FormDesignerPart.Model);

            GarmeLin.WorkWithDevices.Objects.SDPanel sdPanelObject = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
            // Copies the designer Title into the panel object's description property as a side
            // effect of generation.
            sdPanelObject.SetPropertyValue("description", this.Title);

            #region Transform

            // Each layout, one per size or platform variant, is transformed in place using the
            // size derived from its own attributes.
            foreach (XmlNode layoutNode in xmlDoc.SelectNodes("//layout"))
            {
                LayoutSize s = this.GetLayoutSizeFromLayout(layoutNode);
                this.UpdateLayoutContent(layoutNode, s);
            }

            #endregion

            StringBuilder base64LayoutStringBuilder = new StringBuilder();
            // Only the children of the root "detail" element are emitted, so the returned text is
            // a sequence of layout elements with no single root.
            base64LayoutStringBuilder.Append(xmlDoc.DocumentElement.InnerXml);

            #region Append grid nodes to layout xml

            // Grid data is appended after the layout XML as text, in the order GetGridNodes
            // returns the grids.
            foreach (var gridNode in this.GetGridNodes())
            {
                ((BaseGridNode)gridNode).AppendGridData(base64LayoutStringBuilder);
            }

            // Cleared again so the serialization built during this call is not reused by later
            // lookups.
            this.ClearCurrentLayoutCache();

            #endregion

            return base64LayoutStringBuilder.ToString();
        }

        // Maps a layout to a size, first from the formClass attribute of its "table" child, which
        // must exist. Otherwise it falls back to the platform setting shifted down one step.
        // Example: formClass "Medium" gives Medium directly; with an unknown formClass and a
        // platform size of "Medium" the result is Small, and an unknown platform size gives
        // ExtraSmall.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string size = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            switch (size)
            {
                case "Small": return LayoutSize.Small;
                case "Medium": return LayoutSize.Medium;
                case "Large": return LayoutSize.Large;
                case "ExtraSmall": return LayoutSize.ExtraSmall;
            }

            // Reached only when formClass matched none of the four names above.
            size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
            switch (size)
            {
                case "Small": return LayoutSize.ExtraSmall;
                case "Medium": return LayoutSize.Small;
                case "Large": return LayoutSize.Medium;
                default: return LayoutSize.ExtraSmall;
            }
        }

        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            // Order matters: content fills ContentTable first, dialogs go into MainContainer, then
            // floating buttons and action bars are added. The controls definitions table is
            // removed next, and the row cleanup runs last so it sees the final tree.
            this.GenerateSDPanelContent(layoutRoot, s);
            this.GenerateDialogs(layoutRoot, s);
            this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            this.GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);

            // Empty children rows (without any grid) have to be removed
            this.CleanupEmptyRows(layoutRoot);
        }

        // Each on-demand Filters node yields a fragment whose root element is discarded and whose
        // children are moved into MainContainer. A layout without MainContainer throws even when
        // there are no such filters.
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            String basicPathToMainContainer = ".//table[@controlName=\"MainContainer\"]";
            // The compiled expression is used only for its text in the lookup below.
            XPathExpression mainContainerExpression = XPathExpression.Compile(basicPathToMainContainer);

            //To point the Main Container
            XmlNode mainContainer = layoutRoot.SelectSingleNode(mainContainerExpression.Expression);

            if (mainContainer == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }

            XmlDocument dialogDoc = null;

            // GENERATE DIALOGS
            foreach (FiltersNode floatingFiltersNode in this.SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']"))
            {
                dialogDoc = new XmlDocument();
                // The fragment is parsed in its own document and then imported, because nodes from
                // another document cannot be appended directly.
                dialogDoc.LoadXml(floatingFiltersNode.GetLayout(s, layoutRoot));

                XmlNode filtersNode = mainContainer.OwnerDocument.ImportNode(dialogDoc.DocumentElement, true);
                // AppendChild moves the node out of the imported element, so FirstChild advances
                // until the element is empty and children keep their order.
                while (filtersNode.FirstChild != null)
                {
                    mainContainer.AppendChild(filtersNode.FirstChild);
                }
            }
        }

        /// <summary>
        /// Generates Action Bars.
        /// </summary>
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument actionXmlDoc = null;
            // Only child ActionsNode instances rendered as a toolbar produce action bars; each
            // bar's root element is appended to the layout root itself, after any existing
            // children.
            foreach (ActionsNode actionNode in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string actionsLayout = actionNode.GetLayout(s, layoutRoot);
                actionXmlDoc = new XmlDocument();
                actionXmlDoc.LoadXml(actionsLayout);
                XmlNode actionBarNode = layoutRoot.OwnerDocument.ImportNode(actionXmlDoc.DocumentElement, true);
                layoutRoot.AppendChild(actionBarNode);
            }

            // Runs after the toolbar bars are added so the search button merges into the first of
            // them instead of creating a separate bar.
            this.AppendSearchActionIfNecessary(layoutRoot, s);
        }

        /// <summary>
        /// If there's any grid that needs a search action, we'll generate it.
        /// </summary>
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that asks for a search action is used, so at most one search
            // button is added per layout.
            BaseGridNode requiredSearchGrid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

            if (requiredSearchGrid == null)
            {
                return;
            }

            // If it exists already, merge it (add the necessary action buttons).
            XmlNode existingSearchActionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
            if (existingSearchActionBar == null)
            {
                // When no bar exists, an empty actionBar element with no namespace is created at
                // the end of the layout root.
                existingSearchActionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                layoutRoot.AppendChild(existingSearchActionBar);
            }

            XmlDocument xmlDocSearchActionBar = new XmlDocument();
            xmlDocSearchActionBar.LoadXml(requiredSearchGrid.GetSearchButtonLayout(layoutRoot, s));
            XmlNode importSearchActionBarNode = layoutRoot.OwnerDocument.ImportNode(xmlDocSearchActionBar.DocumentElement, true);
            existingSearchActionBar.AppendChild(importSearchActionBarNode);
        }

        /// <summary>
        /// Removes all the empty rows: rows holding nothing but rows, cells and tables, where none of the tables has a control name.
        /// </summary>
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> emptyRows = new List<XmlNode>();
            // The path starts with "//", so rows anywhere in the owning document are examined, not
            // only those under layoutRoot.
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // A row holding any element other than row, cell or table, such as a grid or data
                // element, is kept without further checks.
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                {
                    continue;
                }

                var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                // A row with no nested tables, or with tables none of which has a controlName, is
                // collected. Example: row > cell > table without controlName is removed, while the
                // same row with table controlName="X" stays.
                if ((tables == null) || tables.IsEmpty() || tables.All(table => table.Attributes["controlName"] == null))
                {
                    emptyRows.Add(row);
                }
            }

            // Removal happens after the scan so the selected node list is not changed while it is
            // iterated; a nested empty row listed after its removed ancestor is removed from the
            // detached subtree.
            emptyRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // Replaces the contents of ContentTable with one row and cell per child that generates
        // layout XML, then adjusts row heights. Children returning null or empty XML add no row.
        // Example: three generator children where one returns "" give two rows, in child order.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            // The variable name refers to the main container, but the table looked up here is
            // ContentTable.
            String basicPathToMainContainer = ".//table[@controlName=\"ContentTable\"]";
            XPathExpression mainContainerExpression = XPathExpression.Compile(basicPathToMainContainer);
            XmlNode mainContainer = layoutRoot.SelectSingleNode(mainContainerExpression.Expression);

            if (mainContainer == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder mainContainerBuilder;
            String xmlNode = String.Empty;
            mainContainerBuilder = new StringBuilder();
            foreach (BaseDesignerNode node in this.Children)
            {
                if (node is ISDLayoutGenerator)
                {
                    xmlNode = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
                    if (!string.IsNullOrEmpty(xmlNode))
                    {
                        mainContainerBuilder.Append(SDLayoutHelper.BeginTableRow());
                        mainContainerBuilder.Append(SDLayoutHelper.BeginTableCell());
                        mainContainerBuilder.Append(xmlNode);
                        mainContainerBuilder.Append(SDLayoutHelper.EndTableCell());
                        mainContainerBuilder.Append(SDLayoutHelper.EndTableRow());
                    }
                }
            }

            // Assigning InnerXml parses the built text, so every child fragment must be
            // well-formed XML for this to succeed.
            mainContainer.InnerXml = mainContainerBuilder.ToString();

            // Grids with explicit non-full scroll heights are handled by the helper; full-screen
            // grids and embedded pages are handled by the next call.
            SDLayoutHelper.FixRowHeightProperties(mainContainer, this.GetGridScrollHeightMap());
            this.UpdateRowStylePropertyForFullScreenItems(mainContainer);
            // Looks ContentTable up again by the same expression and replaces it within its parent
            // by the node just filled.
            this.ReplaceNode(mainContainerExpression, mainContainer, layoutRoot);
        }

        // Maps grid control name to scroll height for grids whose height is set and is not "100%".
        // Example: grids with "50%", "" and "100%" give one entry. Two grids with the same control
        // name make ToDictionary throw.
        internal Dictionary<string, string> GetGridScrollHeightMap()
        {
            return this.GetGridNodes()
                .Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
                .ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
        }

        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            // When the setting asks for level-1 actions inside the layout, the floating actions
            // table is removed, so no floating buttons are produced.
            var sdPanelSettingProperties = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            var table = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
            if (sdPanelSettingProperties.GenerateLevel1ActionsInLayout)
            {
                if (table != null)
                {
                    table.ParentNode.RemoveChild(table);
                }

                return;
            }

            StringBuilder builder = new StringBuilder();
            // Each level-1 action becomes one row and cell in the floating table, in selection
            // order.
            foreach (ActionNode fabNode in this.SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
            {
                if (fabNode.IsIncludedInToolbar())
                {
                    // No need to show toolbar buttons, they are shown in an action bar, otherwise
                    // they will appear twice.
                    continue;
                }

                builder.Append(SDLayoutHelper.BeginTableRow());
                builder.Append(SDLayoutHelper.BeginTableCell());

                builder.Append(fabNode.GetLayoutForButtonAction(layoutRoot));

                builder.Append(SDLayoutHelper.EndTableCell());
                builder.Append(SDLayoutHelper.EndTableRow());
            }

            // When the layout object has no floating actions table, nothing is written; otherwise its
            // previous content is replaced, and an empty string is written when there are no
            // floating buttons.
            if (table == null)
            {
                return;
            }

            // Assigning InnerXml discards the table's previous children; an empty builder leaves
            // the table empty.
            table.InnerXml = builder.ToString();
        }

        // Removes only the first ControlsDefinitionsTable found; a layout without one is left
        // unchanged.
        private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
        {
            var controlsDefinitionsOutput = layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlsDefinitionsOutput == null)
            {
                return;
            }
            controlsDefinitionsOutput.ParentNode.RemoveChild(controlsDefinitionsOutput);
        }

        // Collects the embedded page variable names and full-screen grid names, then walks the
        // tree from the given node; the result says whether anything under it fills the screen.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();
            return this.UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, this.GetFullscreenGrids());
        }

        private IEnumerable<string> GetFullscreenGrids()
        {
            // Full-screen grids are those whose ScrollHeight is exactly "100%", identified by
            // their Grid control name.
            return this.GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => (string)g.GetControlNameFromId("Grid"));
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Names get the "&" prefix so they compare equal to the attribute values of data
            // elements in the layout XML.
            var embeddedPagesVariableNames = this.SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + (string)n.GetVariableNameFromId("EmbeddedPage"));
            return embeddedPagesVariableNames;
        }

        // Recursively marks rows that must fill the screen and reports whether the node contains a
        // full-screen item. Grids match by controlName, data elements by their attribute value,
        // and tab elements always count as full-screen. Any other element is full-screen when one
        // of its children is.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
        {
            if (node.Name == "grid")
            {
                return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
            }

            if (node.Name == "data"
                && node.Attributes != null
                && node.Attributes["attribute"] != null
                && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }

            // Tables set each child's rowHeight, so a table that contains a full-screen item
            // propagates "100%" upward through its rows.
            if (node.Name == "table")
            {
                var fullscreenChildren = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    var childNode = node.ChildNodes.Item(i);
                    fullscreenChildren[i] = this.UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
                    // An existing rowHeight is overwritten only with "100%"; a child without one
                    // gets "100%" or "pd". Example: a table whose first row holds a full-screen
                    // grid and whose second row has no rowHeight ends with "100%" and "pd".
                    if (childNode.Attributes["rowHeight"] == null || fullscreenChildren[i])
                    {
                        // Appending an attribute with a name already on the element replaces the
                        // existing one, so this never duplicates rowHeight.
                        childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
                        childNode.Attributes["rowHeight"].Value = fullscreenChildren[i] ? "100%" : "pd";
                    }
                }

                // The whole array is filled before this check, so every child is visited even
                // after a full-screen one is found.
                return fullscreenChildren.Any(b => b);
            }

            bool hasFullScreenChildren = false;
            if (node.Name == "tab")
            {
                hasFullScreenChildren = true;
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                hasFullScreenChildren |= this.UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
            }

            return hasFullScreenChildren;
        }

        // Both a missing reference and one that does not resolve to a panel in the model throw the
        // same exception.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            var reference = LayoutObject;
            if (reference == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            SDPanel sdPanel = reference.GetKBObject(kBModel) as SDPanel;
            if (sdPanel == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            XmlDocument layoutXML = new XmlDocument();
            XmlElement detailNode = (XmlElement)layoutXML.CreateElement("detail");
            // The panel element is serialized under a new "detail" root, giving one document whose
            // "//layout" nodes GetLayout transforms.
            sdPanel.PatternPart.PanelElement.ToXml(detailNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Xml);
            layoutXML.AppendChild(detailNode);
            return layoutXML;
        }

        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        // Builds the cache from this designer's own panel object, using the same "detail" wrapping
        // as GetLayoutObjectXML. The null check is repeated inside the lock so only one thread
        // builds it.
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
                    GarmeLin.WorkWithDevices.Objects.SDPanel sdPanel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
                    XmlDocument layouts = new XmlDocument();
                    XmlElement detailNode = (XmlElement)layouts.CreateElement("detail");
                    sdPanel.PatternPart.PanelElement.ToXml(detailNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Xml);
                    layouts.AppendChild(detailNode);
                    currentLayouts = layouts;
                }
            }
        }

        // Finds the cached layout with the same Platform and Orientation attributes as the given
        // node; a missing attribute counts as null and matches only a layout that also lacks it.
        // Returns the first match in document order, or null when none matches.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            var platformString = layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value;
            var orientationString = layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value;

            this.LoadCurrentLayouts();

            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                var platform = layout.Attributes["Platform"] == null ? null : layout.Attributes["Platform"].Value;
                var orientation = layout.Attributes["Orientation"] == null ? null : layout.Attributes["Orientation"].Value;

                if (platform != platformString)
                    continue;
                if (orientation != orientationString)
                    continue;

                return layout;
            }

            return null;
        }

        #region User Methods

        // ClientStart code is a Composite block that contains the inherited layout code and an
        // empty user section.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Composite");

            // Composite markers are stripped from the inherited code because the block is already
            // opened and closed here.
            this.AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

            UserMethodGeneratorHelper clientStartMethodUserSectionHelper = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(clientStartMethodUserSectionHelper.GetUserSectionStart());
            sb.AppendLine(clientStartMethodUserSectionHelper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            // Empty source for this user event; it is only invoked through "Do" from Start.
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            // Empty source for this user event; it is only invoked through "Do" from Refresh.
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();

            // Refresh code is the inherited layout code, then an empty user section, then a call
            // to the user refresh event.
            this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);

            UserMethodGeneratorHelper refreshMethodUserSectionHelper = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(refreshMethodUserSectionHelper.GetUserSectionStart());
            sb.AppendLine(refreshMethodUserSectionHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            // Start code follows the same shape as Refresh: inherited code, user section, then a
            // call to the user start event.
            this.AppendDynamicLayoutStandardCode(sb, "Start", false);

            UserMethodGeneratorHelper startMethodUserSectionHelper = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(startMethodUserSectionHelper.GetUserSectionStart());
            sb.AppendLine(startMethodUserSectionHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return sb.ToString();
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Returns no parameters for any method.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // User-written parameters are never kept for any method.
            return false;
        }
        #endregion

        // Appends, for each LayoutContent node, its standard source for the event between start
        // and end comment lines naming its layout. Sources that are empty or only whitespace,
        // including after marker removal, are skipped.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (var node in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                var c = node as LayoutContentNode;
                if (c == null)
                {
                    continue;
                }

                string source = c.GetStandardMethodSource(eventId);
                if (removeCompositeMarker && !string.IsNullOrEmpty(source))
                {
                    // EndComposite is removed before Composite because removing "Composite" first
                    // would leave "End" behind. Example: "EndComposite" becomes "" in this order,
                    // but would become "End" in the other.
                    source = Regex.Replace(source, "EndComposite", "", RegexOptions.IgnoreCase);
                    source = Regex.Replace(source, "Composite", "", RegexOptions.IgnoreCase);
                }

                if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(source.Trim()))
                {
                    continue;
                }

                sb.AppendLine();
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", c.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                sb.AppendLine(source);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", c.DynamicLayout.GetName(this.FormDesignerPart.Model)));
            }
        }

        #region IVariablesGenerator

        // Yields variables lazily: the activity list pair always, then paging, search and
        // confirmation variables only when a grid or action needs them.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            SDForm form = this;

            const string controlItemType = "SELDAZOActivityList.SELDAZOActivityListItem";
            const string controlType = "SELDAZOActivityList";

            Variable actList = new Variable(varPart);
            // The type name is parsed against the model, so the variable's type is resolved from
            // that name in the knowledge base.
            DataType.ParseInto(varPart.Model, controlType, actList);
            yield return new FormVariable(actList, "ActivityList");

            Variable actItem = new Variable(varPart);
            DataType.ParseInto(varPart.Model, controlItemType, actItem);
            yield return new FormVariable(actItem, "ActivityListItem");

            IEnumerable<BaseGridNode> gridNodes = form.GetGridNodes();
            // Paging variables are emitted once when at least one grid needs them, however many
            // grids do.
            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                Variable start = new Variable(varPart);
                start.Type = eDBType.INT;
                start.Length = 10;
                yield return new FormVariable(start, "start");

                Variable count = new Variable(varPart);
                count.Type = eDBType.INT;
                count.Length = 10;
                yield return new FormVariable(count, "count");
            }

            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                Variable srchText = new Variable(varPart);
                srchText.Type = eDBType.VARCHAR;
                // The search text is a 1000-character string; the search field is an integer.
                srchText.Length = 1000;
                yield return new FormVariable(srchText, "SearchText");

                Variable srchField = new Variable(varPart);
                srchField.Type = eDBType.INT;
                srchField.Length = 10;
                yield return new FormVariable(srchField, "SearchField");
            }

            // Confirmation variables are emitted when any action has conditional confirmation.
            if (form.ContainsConfirmActions())
            {
                Variable confMes = new Variable(varPart);
                confMes.Type = eDBType.VARCHAR;
                confMes.Length = 100;
                yield return new FormVariable(confMes, "ConfirmMessage");

                Variable confReq = new Variable(varPart);
                confReq.Type = eDBType.BOOLEAN;
                yield return new FormVariable(confReq, "ConfirmationRequired");

                Variable confRes = new Variable(varPart);
                confRes.Type = eDBType.BOOLEAN;
                yield return new FormVariable(confRes, "ConfirmResponse");
            }
        }

        #endregion

        private bool ContainsConfirmActions()
        {
            // True when at least one Action element has Confirm set to "Conditional".
            return !this.SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]").IsEmpty();
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Grids are both FreeStyleGrid and LayoutGrid elements, in the order SelectElements
            // returns them.
            return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }

        #region ReplaceNode

        // Expects an XmlNode document, an XPathExpression and an XmlNode replacement; other types
        // throw an InvalidCastException. The expression must match a node that has a parent.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode oldNode = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            oldNode.ParentNode.ReplaceChild((XmlNode)newNode, oldNode);
        }

        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            // Replaces the first node matching the expression under xmlNode with newNode in the
            // same parent position.
            XmlNode oldNode = (XmlNode)((XmlNode)xmlNode).SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            oldNode.ParentNode.ReplaceChild(newNode, oldNode);
        }
        #endregion
    }
}
