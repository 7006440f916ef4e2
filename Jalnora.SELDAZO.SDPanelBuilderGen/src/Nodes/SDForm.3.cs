/*
 * Builds the final layout XML for a panel designer node and generates its event source and
 * variables. GetLayout serializes the referenced layout object into a fresh "detail" document. For
 * each layout it picks a size, fills ContentTable with the child nodes' fragments and adds
 * on-demand filter dialogs, floating Level1 buttons, toolbar action bars and a search button. It
 * then strips the control definitions table and empty rows, and appends grid data to the result.
 * The event generators wrap code inherited from LayoutContent nodes around user sections.
 * GetVariables yields variables that depend on the grids and confirm actions present. The
 * currentLayouts cache is filled lazily by GetCurrentLayoutFromXML and cleared at both ends of
 * GetLayout.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using Artech.Architecture.BL.Framework;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
    using Artech.Packages.Patterns.Objects;
    using GarmeLin.WorkWithDevices;
    using GarmeLin.WorkWithDevices.Objects;
    using GarmeLin.WorkWithDevices.Parts;
    using LanviRa.Resources;
    using Messages = LanviRa.Resources.Messages;
    using GenexusCommonTypes = Artech.Genexus.Common.Types;

    /// <summary>
    /// The variable names declared here are the ones GetVariables yields. The Start and Refresh
    /// generators end with a Do on the event names resolved for UserStart and UserRefresh.
    /// </summary>
    [NodeDefinition("SDPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("count", VariableVisibilityType_Enum.ReadOnly)]
    [VariableDef("start", VariableVisibilityType_Enum.ReadOnly)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.ReadOnly, "OrderedBy")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ReadOnly)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.ReadOnly)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ReadOnly)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReadOnly)]
    [VariableDef("SearchField", VariableVisibilityType_Enum.ReadOnly)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.ReadOnly)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ReadOnly)]
    [MethodDef("ClientStart")]
    [MethodDef("Refresh")]
    [MethodDef("Start")]
    [MethodDef("UserStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_Start'")]
    [MethodDef("UserRefresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_Refresh'")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.ReadOnly)]
    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator
    {
        #region Definition

        /// <summary>
        /// Falls back to the base caption when Title is null or empty, so an untitled panel still
        /// shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return (!string.IsNullOrEmpty(Title)) ? Title : base.InternalCaption;
            }
        }

        /// <summary>
        /// Besides being the caption, GetLayout copies this value into the panel's "description"
        /// property on every layout build.
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Must resolve to an SDPanel when GetLayout runs, or GetLayoutObjectXML throws. Its
        /// default comes from the designer settings through GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [NodePropertyDefinition]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { this.SetPropertyValue("LayoutObject", value); }
        }

        /// <summary>
        /// Only "LayoutObject" has a default here, and it is read from SDPanelDesignerSettings. Any
        /// other property name throws with the name and this node's Path instead of returning
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region Layout

        /// <summary>
        /// Serialized copy of the edited panel's own pattern part, built on demand by
        /// LoadCurrentLayouts. Null means it must be rebuilt on the next read.
        /// </summary>
        private XmlDocument currentLayouts;

        /// <summary>
        /// Clearing the cache first and again at the end keeps any lookup made during or after the
        /// build from seeing a stale copy of the panel's layouts.
        /// </summary>
        public string GetLayout()
        {
            ClearCurrentLayoutCache();

            // A new document is serialized from the referenced layout object on each call, so all
            // the edits below touch only this copy.
            var currentLayoutDocument = GetLayoutObjectXML((KBModel)FormDesignerPart.Model);
            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

            // Each layout element is handled on its own, with a size taken from its table's
            // formClass or from its platform settings.
            var currentLayouts = currentLayoutDocument.SelectNodes("//layout");
            foreach (XmlNode node in currentLayouts)
            {
                LayoutSize s;
                s = this.GetLayoutSizeFromLayout(node);
                this.UpdateLayoutContent(node, s);
            }

            var contentBuffer = new StringBuilder();
            // Only the inner XML of the "detail" root is kept, so the caller gets the layout
            // elements without the wrapper. Grid data text follows directly after them.
            contentBuffer.Append(currentLayoutDocument.DocumentElement.InnerXml);

            foreach (var grid in GetGridNodes())
            {
                grid.AppendGridData(contentBuffer);
            }

            // Cleared again so a later GetCurrentLayoutFromXML reloads from the panel as it stands
            // after this build.
            ClearCurrentLayoutCache();

            return contentBuffer.ToString();
        }

        /// <summary>
        /// Get device size from layout
        /// </summary>
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            // Each layout needs a "table" child carrying a formClass attribute. The four named
            // classes map directly to a size.
            string layoutClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

            if (layoutClass == "Small")
            {
                return LayoutSize.Small;
            }
            if (layoutClass == "Medium")
            {
                return LayoutSize.Medium;
            }
            if (layoutClass == "Large")
            {
                return LayoutSize.Large;
            }
            if (layoutClass == "ExtraSmall")
            {
                return LayoutSize.ExtraSmall;
            }

            // Any other formClass falls back to the platform settings Size, mapped one step
            // smaller. Small becomes ExtraSmall, Medium becomes Small and Large becomes Medium.
            // For example, a settings Size of "Large" yields LayoutSize.Medium. An unknown value
            // yields ExtraSmall.
            var settings = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, (KBModel)FormDesignerPart.Model);
            layoutClass = settings.Size;

            if (layoutClass == "Small")
            {
                return LayoutSize.ExtraSmall;
            }
            if (layoutClass == "Medium")
            {
                return LayoutSize.Small;
            }
            if (layoutClass == "Large")
            {
                return LayoutSize.Medium;
            }
            return LayoutSize.ExtraSmall;
        }

        /// <summary>
        /// Modifies the layout definition to include the container that will hold all the child layoutcontents
        /// </summary>
        /// <param name="layoutRoot">The layout XmlNode that contains the definition</param>
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            // create the layout container
            this.GenerateSDPanelContent(layoutRoot, s);

            // The steps run in this order: content, dialogs, floating buttons, action bars, then
            // removal of the control definitions table. Row cleanup comes last so it can drop rows
            // left empty by the earlier steps.
            this.GenerateDialogs(layoutRoot, s);

            this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);

            // generate appropiate actionbars based on what riaded from metadata
            this.GenerateActionBars(layoutRoot, s);

            RemoveControlDefinitionsFromLayout(layoutRoot);

            this.CleanupEmptyRows(layoutRoot);
        }

        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            // MainContainer receives the dialog content, and the whole build fails if the layout
            // lacks it.
            XPathExpression mainContainerExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            var tableWrapper = layoutRoot.SelectSingleNode(mainContainerExpression.Expression);

            if (tableWrapper == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }

            // The path begins with "//", so it finds every on-demand Filters element anywhere
            // under this node. Each one adds its own dialog.
            foreach (var filters in this.SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument currentLayoutDocument = new XmlDocument();
                currentLayoutDocument.LoadXml(filters.GetLayout(s, layoutRoot));
                XmlNode content = tableWrapper.OwnerDocument.ImportNode(currentLayoutDocument.DocumentElement, true);

                // Moves the children of the imported root one at a time into MainContainer and
                // drops the root itself. Each AppendChild detaches the node, so FirstChild
                // advances until the root is empty.
                while (content.FirstChild != null)
                {
                    tableWrapper.AppendChild(content.FirstChild);
                }
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only actions rendered as a toolbar become action bars. Each bundle's root element is
            // appended whole as a new child at the end of the layout.
            foreach (var actions in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string layoutBundle = actions.GetLayoutForToolbar(s, layoutRoot);
                XmlDocument currentLayoutDocument = new XmlDocument();

                currentLayoutDocument.LoadXml(layoutBundle);
                XmlNode sibling = layoutRoot.OwnerDocument.ImportNode(currentLayoutDocument.DocumentElement, true);

                layoutRoot.AppendChild(sibling);
            }

            // Runs after the toolbars so the search button can go into the first actionBar they
            // produced.
            this.AppendSearchActionIfNecessary(layoutRoot, s);
        }

        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that needs a search action is used, so a layout gets at most one
            // search button.
            var grid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (grid != null)
            {
                // Picks the first actionBar in document order under this layout. If there is none,
                // an empty one is created at the end of the layout.
                XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionBar == null)
                {
                    actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);

                    layoutRoot.AppendChild(actionBar);
                }

                XmlDocument currentLayoutDocument = new XmlDocument();
                currentLayoutDocument.LoadXml(grid.GetSearchButtonLayout());
                XmlNode sibling = layoutRoot.OwnerDocument.ImportNode(currentLayoutDocument.DocumentElement, true);

                // Inserting before the first child puts the search button ahead of the other
                // actions. When the bar is empty, FirstChild is null and the button is simply
                // appended.
                actionBar.InsertBefore(sibling, actionBar.FirstChild);
            }
        }

        /// <summary>
        /// A row is deleted when every descendant is a row, cell or table and none of its tables
        /// has a controlName. For example, row/cell/table(no controlName)/row/cell is removed, but
        /// a row holding a table with controlName="Grid1" or any data element is kept.
        /// </summary>
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            var deleteableRows = new List<XmlNode>();
            // Delete rows that are empty exception for the ones with controlname
            XmlNodeList rows = layoutRoot.SelectNodes("//row");
            // The path starts at the document root, so rows of layouts processed earlier are
            // checked again too.
            foreach (XmlNode row in rows)
            {
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                {
                    continue;
                }

                var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

                if (tables.IsEmpty())
                {
                    deleteableRows.Add(row);
                    continue;
                }

                if (tables.All(table => table.Attributes["controlName"] == null))
                {
                    deleteableRows.Add(row);
                }
            }

            // Removal waits until the scan ends so the node list is not changed while it is
            // walked. When nested rows both qualify, the outer one goes first and the inner one is
            // still removed from its detached parent.
            deleteableRows.ForEach(deleteableRow => deleteableRow.ParentNode.RemoveChild(deleteableRow));
        }

        /// <summary>
        /// ContentTable must exist. Its current content is replaced by one row and cell per child
        /// node that produces a non-empty fragment, in child order.
        /// </summary>
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression expr = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");

            XmlNode contentTable = layoutRoot.SelectSingleNode(expr.Expression);

            if (contentTable == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder contentBuilder = new StringBuilder();

            foreach (var child in this.Children)
            {
                if (child is ISDLayoutGenerator)
                {
                    string fragment = (child as ISDLayoutGenerator).GetLayout(s, layoutRoot);

                    if (!string.IsNullOrEmpty(fragment))
                    {
                        contentBuilder.Append(SDLayoutHelper.BeginTableRow());
                        contentBuilder.Append(SDLayoutHelper.BeginTableCell());
                        contentBuilder.Append(fragment);
                        contentBuilder.Append(SDLayoutHelper.EndTableCell());
                        contentBuilder.Append(SDLayoutHelper.EndTableRow());
                    }
                }
            }

            // Assigning InnerXml discards whatever the layout object had in ContentTable.
            contentTable.InnerXml = contentBuilder.ToString();

            // Row heights are fixed first from grids with an explicit scroll height. The
            // full-screen pass then overrides rows that hold 100% grids, embedded pages or tabs.
            SDLayoutHelper.FixRowHeightProperties(contentTable, GetGridScrollHeightMap());

            UpdateRowStylePropertyForFullScreenItems(contentTable);

            this.ReplaceNode(expr, contentTable, layoutRoot);
        }

        /// <summary>
        /// Maps each grid's control name to its ScrollHeight when the height is set and is not
        /// "100%". A grid with ScrollHeight "300" gives an entry of its control name to "300",
        /// while 100% grids are handled by GetFullscreenGrids. ToDictionary throws if two such
        /// grids share a control name.
        /// </summary>
        internal Dictionary<string, string> GetGridScrollHeightMap()
        {
            return this.GetGridNodes()
                .Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
                .ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
        }

        /// <summary>
        /// When the settings ask for Level1 actions in the layout itself, the FloatingActionsTable
        /// is removed and no buttons are built. Otherwise the table, if present, is refilled.
        /// </summary>
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            var plainSdpanel = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode floatingTableWrapperForAction = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (plainSdpanel.GenerateLevel1ActionsInLayout)
            {
                if (floatingTableWrapperForAction != null)
                {
                    floatingTableWrapperForAction.ParentNode.RemoveChild(floatingTableWrapperForAction);
                }
                return;
            }

            if (floatingTableWrapperForAction == null)
            {
                return;
            }

            StringBuilder floatingButtonStringBuilder = new StringBuilder();

            // Each Level1 action not already in the toolbar gets its own row and cell. If none
            // qualify, the table ends up empty because InnerXml is still overwritten.
            foreach (var action in this.SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
            {
                var currentAction = action as ActionNode;
                if (!currentAction.IsIncludedInToolbar())
                {
                    floatingButtonStringBuilder.Append(SDLayoutHelper.BeginTableRow());
                    floatingButtonStringBuilder.Append(SDLayoutHelper.BeginTableCell());
                    floatingButtonStringBuilder.Append(currentAction.GetLayoutForButtonAction(layoutRoot));
                    floatingButtonStringBuilder.Append(SDLayoutHelper.EndTableCell());
                    floatingButtonStringBuilder.Append(SDLayoutHelper.EndTableRow());
                }
            }

            floatingTableWrapperForAction.InnerXml = floatingButtonStringBuilder.ToString();
        }

        /// <summary>
        /// Only the first ControlsDefinitionsTable under the layout is removed, and a missing table
        /// is ignored.
        /// </summary>
        private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
        {
            // Remove the controls
            XmlNode empty = layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (empty != null)
            {
                empty.ParentNode.RemoveChild(empty);
            }
        }

        /// <summary>
        /// Computes the embedded page names and full-screen grid names once, then starts the
        /// recursive pass that sets rowHeight on table children.
        /// </summary>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            var embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();
            var fullscreenGrids = this.GetFullscreenGrids();

            return this.UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, fullscreenGrids);
        }

        private IEnumerable<string> GetFullscreenGrids()
        {
            // The query is deferred, so it is evaluated again on every Contains call during the
            // recursion.
            var fullscreenGrids = this.GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => g.GetControlNameFromId("Grid"));

            return fullscreenGrids;
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Names are prefixed with "&" to match the "attribute" values of data elements. If a
            // page's variable name is Page1, a data element with attribute="&Page1" counts as
            // full-screen.
            var embeddedPagesVariableNames = this.SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));

            return embeddedPagesVariableNames;
        }

        /// <summary>
        /// Returns true when the node holds something that should fill the screen. That is a grid
        /// named in fullscreenGrids, a data element bound to an embedded page variable, or any tab.
        /// Grids and data elements end the recursion.
        /// </summary>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
        {
            if (node.Name == "grid")
            {
                return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
            }

            if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }

            if (node.Name == "table")
            {
                bool[] children = new bool[node.ChildNodes.Count];

                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    XmlNode child = node.ChildNodes.Item(i);

                    children[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);

                    // A child holding a full-screen item always gets rowHeight "100%", and the
                    // existing attribute is replaced. A child without one keeps an existing
                    // rowHeight, or gets "pd" when it has none.
                    if ((child.Attributes["rowHeight"] == null) || children[i])
                    {
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = children[i] ? "100%" : "pd";
                    }
                }

                // Any full-screen child makes the table count as full-screen for its own parent.
                // For example, a 100% grid inside table/row/cell marks the row "100%", and the row
                // of every enclosing table as well.
                return children.Any(b => { return b == true; });
            }

            bool result = false;

            // A tab counts as full-screen whatever it contains, yet its children are still visited
            // so nested tables get their rowHeight values.
            if (node.Name == "tab")
            {
                result = true;
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                result |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
            }

            return result;
        }

        /// <summary>
        /// Throws the same error whether the reference is unset or does not resolve to an SDPanel
        /// in the given model.
        /// </summary>
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference reference = LayoutObject;
            if (reference == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            SDPanel sdLayout = reference.GetKBObject(kBModel) as SDPanel;
            if (sdLayout == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            XmlDocument layoutObjectDoc = new XmlDocument();

            XmlElement detailElement = (XmlElement)layoutObjectDoc.CreateElement("detail");
            sdLayout.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.Full);
            layoutObjectDoc.AppendChild(detailElement);
            return layoutObjectDoc;
        }

        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        /// <summary>
        /// Uses a double-checked lock on this instance. It serializes the panel being edited rather
        /// than the referenced layout object used by GetLayoutObjectXML.
        /// </summary>
        private void LoadCurrentLayouts()
        {
            if (currentLayouts == null)
            {
                lock (this)
                {
                    if (currentLayouts == null)
                    {
                        var sdLayout = FormDesignerPart.KBObject as SDPanel;

                        var layoutDefinition = new XmlDocument();
                        var detailElement = (XmlElement)layoutDefinition.CreateElement("detail");

                        sdLayout.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.Full);

                        layoutDefinition.AppendChild(detailElement);

                        currentLayouts = layoutDefinition;
                    }
                }
            }
        }

        /// <summary>
        /// Matches on the Platform and Orientation attributes, treating a missing attribute as
        /// null. A layout without Orientation therefore matches only layouts that also lack it.
        /// Returns the first match, or null.
        /// </summary>
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            this.LoadCurrentLayouts();
            string platform = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;
            string orientation = layoutToFind.Attributes["Orientation"] != null ? (string)layoutToFind.Attributes["Orientation"].Value : null;
            foreach (XmlNode node in currentLayouts.SelectNodes("//layout"))
            {
                string platformToCompare = node.Attributes["Platform"] != null ? (string)node.Attributes["Platform"].Value : null;
                string orientationToCompare = node.Attributes["Orientation"] != null ? (string)node.Attributes["Orientation"].Value : null;
                if (platformToCompare == platform && orientationToCompare == orientation)
                    return node;
            }
            return null;
        }

        #endregion

        #region Editor Methods

        /// <summary>
        /// The whole event is wrapped in one Composite/EndComposite pair. Inherited code has its
        /// own markers stripped so the blocks do not nest.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder source = new StringBuilder();

            source.AppendLine("Composite");

            this.AppendDynamicLayoutStandardCode(source, "ClientStart", true);

            UserMethodGeneratorHelper setupParmHelper = new UserMethodGeneratorHelper("ClientStart");

            source.AppendLine(setupParmHelper.GetUserSectionStart());

            source.AppendLine(setupParmHelper.GetUserSectionEnd());

            source.AppendLine("EndComposite");

            return source.ToString();
        }

        /// <summary>
        /// User events start empty. Start and Refresh call them with Do after their own code.
        /// </summary>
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

        /// <summary>
        /// Inherited layout code runs first and then the user section. The Do on UserRefresh comes
        /// last, so the user event sees the refreshed state.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder source = new StringBuilder();

            this.AppendDynamicLayoutStandardCode(source, "Refresh", false);

            UserMethodGeneratorHelper setupParmHelper = new UserMethodGeneratorHelper("Refresh");

            source.AppendLine(setupParmHelper.GetUserSectionStart());

            source.AppendLine(setupParmHelper.GetUserSectionEnd());

            source.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return source.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder source = new StringBuilder();

            this.AppendDynamicLayoutStandardCode(source, "Start", false);

            UserMethodGeneratorHelper setupParmHelper = new UserMethodGeneratorHelper("Start");

            source.AppendLine(setupParmHelper.GetUserSectionStart());

            source.AppendLine(setupParmHelper.GetUserSectionEnd());

            source.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return source.ToString();
        }

        /// <summary>
        /// No parameters are generated for any of this node's methods, and user-written parameters
        /// are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Appends the standard code each LayoutContent node supplies for eventId, framed by start
        /// and end comments that name the source layout. Empty or whitespace-only code adds
        /// nothing.
        /// </summary>
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (var node in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                if (!(node is LayoutContentNode))
                {
                    continue;
                }

                LayoutContentNode layoutContent = node as LayoutContentNode;

                string variableText = layoutContent.GetStandardMethodSource(eventId);

                if (removeCompositeMarker && !string.IsNullOrEmpty(variableText))
                {
                    // EndComposite is removed before Composite, because the reverse order would
                    // leave a stray "End" from "EndComposite". Matching ignores case and also
                    // strips the text inside longer words.
                    variableText = System.Text.RegularExpressions.Regex.Replace(variableText, "EndComposite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    variableText = System.Text.RegularExpressions.Regex.Replace(variableText, "Composite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }

                if (!string.IsNullOrEmpty(variableText) && !string.IsNullOrEmpty(variableText.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine("//+ Code inherited form layout " + layoutContent.DynamicLayout.GetName(FormDesignerPart.Model) + " start");
                    sb.AppendLine(variableText);
                    sb.AppendLine("//- Code inherited form layout " + layoutContent.DynamicLayout.GetName(FormDesignerPart.Model) + " end");
                }
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Results are yielded lazily. ActivityList and ActivityListItem are always present. start
        /// and count appear only when some grid needs paging, and SearchText and SearchField only
        /// when some grid needs search. The three confirmation variables appear only when a
        /// conditional-confirm action exists.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable activityList = new Variable(varPart);
            // The types are parsed by name from the model, so the K2BActivityList structure and
            // its K2BActivityListItem level must resolve there.
            GenexusCommonTypes.DataType.ParseInto(varPart.Model, "K2BActivityList", activityList);

            yield return new FormVariable(activityList, "ActivityList");

            Variable activityListItem = new Variable(varPart);
            GenexusCommonTypes.DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", activityListItem);

            yield return new FormVariable(activityListItem, "ActivityListItem");

            var gridNodes = this.GetGridNodes();

            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                yield return new FormVariable(new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10
                }, "start");

                yield return new FormVariable(new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10
                }, "count");
            }

            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                Variable searchText = new Variable(varPart)
                {
                    Type = eDBType.CHARACTER,
                    Length = 1000,
                };

                yield return new FormVariable(searchText, "SearchText");

                Variable searchField = new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10,
                };

                yield return new FormVariable(searchField, "SearchField");
            }

            if (this.ContainsConfirmActions())
            {
                Variable confmMsg = new Variable(varPart)
                {
                    Type = eDBType.CHARACTER,
                    Length = 100,
                };

                yield return new FormVariable(confmMsg, "ConfirmMessage");

                Variable confmReq = new Variable(varPart)
                {
                    Type = eDBType.Boolean,
                };

                yield return new FormVariable(confmReq, "ConfirmationRequired");

                Variable confmRes = new Variable(varPart)
                {
                    Type = eDBType.Boolean,
                };

                yield return new FormVariable(confmRes, "ConfirmResponse");
            }
        }

        /// <summary>
        /// True when at least one Action under this node has Confirm="Conditional", which is what
        /// triggers the confirmation variables.
        /// </summary>
        private bool ContainsConfirmActions()
        {
            var containsConfirmationActions = this.SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]");
            return !containsConfirmationActions.IsEmpty();
        }

        /// <summary>
        /// Covers both grid kinds, so the paging, search, scroll-height and full-screen logic
        /// treats free-style and layout grids alike.
        /// </summary>
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }

        #endregion

        #region Layout helper methods

        /// <summary>
        /// Untyped overload that casts its arguments to XPathExpression, XmlNode and XmlNode. The
        /// expression must match a node that has a parent, and that node is swapped for newNode.
        /// </summary>
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode empty = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            empty.ParentNode.ReplaceChild((XmlNode)newNode, empty);
        }

        /// <summary>
        /// Typed twin used by GenerateSDPanelContent, with the same rule that the expression must
        /// select a node with a parent.
        /// </summary>
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode empty = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            empty.ParentNode.ReplaceChild(newNode, empty);
        }

        #endregion
    }
}
