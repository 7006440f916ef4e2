/*
 * Turns a designer tree into the layout XML, event code and variables of an SD panel. GetLayout
 * starts from the layout object's serialized panel. For each layout in it, child generators fill
 * ContentTable, on-demand filter dialogs go into MainContainer, and floating action tables and
 * action bars are built. Definition tables and empty rows are then stripped, and grid data is
 * appended. The Start, ClientStart and Refresh generators copy standard code from every
 * LayoutContent descendant, and GetVariables adds helper variables only when grids or
 * conditional-confirm actions need them. A per-instance cache of the edited panel's own layouts
 * serves GetCurrentLayoutFromXML and is cleared around each GetLayout run.
 */
using LanviRa.Resources;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title"
        )]
    [ControlDef("TableConditionalConfirm")]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.Private, "OrderedBy", true)]
    [MethodDef("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public)]
    [MethodDef("UserStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_Start'")]
    [MethodDef("ClientStart", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public)]
    [MethodDef("UserRefresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_Refresh'")]
    [MethodDef("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public)]
    [VariableDef("count")]
    [VariableDef("ActivityList")]
    [VariableDef("ActivityListItem")]
    [VariableDef("start")]
    [VariableDef("SearchField")]
    [VariableDef("SearchText")]
    [VariableDef("ConfirmResponse")]
    [VariableDef("ConfirmMessage")]
    [VariableDef("ConfirmationRequired")]
    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue,
        ISDRootLayoutGenerator, IGetCommands
    {
        #region Node properties

        /// <summary>
        /// Shows the Title when one is set; a null or empty Title falls back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Title))
                    return base.InternalCaption;

                return Title;
            }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }
 
        #endregion

        #region default values (startup page, layout object, etc..

        /// <summary>
        /// Only LayoutObject has a default, taken from the designer settings of the form part; any
        /// other property name throws with the property name and this node's path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                value = settings.LayoutObject;
                return true;
            }

            throw new SDPanelDesignerException(
                string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        #endregion

        #region Commands

        /// <summary>
        /// Lazily yields six fresh command instances on each enumeration; callers that enumerate
        /// twice get new objects.
        /// </summary>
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

        /// <summary>
        /// Emits the server Start body: inherited layout code first, then an empty user section,
        /// then a call to the UserStart event so user code runs after the layout code.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            AppendDynamicLayoutStandardCode(sb, "Start", false);
            
            UserMethodGeneratorHelper umgHelper = new UserMethodGeneratorHelper("Start");

            sb.AppendLine(umgHelper.GetUserSectionStart());
            sb.AppendLine(umgHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

            return sb.ToString();
        }
        /// <summary>
        /// Wraps the whole body in one Composite/EndComposite pair, so markers in the inherited
        /// layout code are stripped (removeCompositeMarker true). No user event is called here,
        /// unlike Start and Refresh.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Composite");
            AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

            UserMethodGeneratorHelper umgHelper = new UserMethodGeneratorHelper("ClientStart");

            sb.AppendLine(umgHelper.GetUserSectionStart());
            sb.AppendLine(umgHelper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");

            return sb.ToString();
        }
        /// <summary>
        /// UserStart and UserRefresh get empty generated bodies; Start and Refresh still call them
        /// through Do.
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
        /// Same shape as GenerateStartEvent: inherited layout code, an empty user section, then a
        /// call to UserRefresh.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Refresh", false);

            UserMethodGeneratorHelper umgHelper = new UserMethodGeneratorHelper("Refresh");

            sb.AppendLine(umgHelper.GetUserSectionStart());
            sb.AppendLine(umgHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }
        
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        #region User parameters

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Appends the standard code for eventId from each LayoutContent descendant that has any.
        /// Each non-blank block is framed by start and end comment lines that name the layout, so
        /// several layouts contribute separately marked blocks in tree order.
        /// </summary>
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode node in this.SelectElements(".//LayoutContent"))
            {
                LayoutContentNode layoutContent = node as LayoutContentNode;
                // SelectElements may return nodes that are not LayoutContentNode; those are
                // skipped rather than cast.
                if (layoutContent == null)
                    continue;

                string source = layoutContent.GetStandardMethodSource(eventId);
                if (removeCompositeMarker && !string.IsNullOrEmpty(source))
                {
                    // EndComposite must be removed before Composite, case-insensitively. Removing
                    // Composite first would turn "EndComposite" into a stray "End".
                    source = Regex.Replace(source, "EndComposite", "", RegexOptions.IgnoreCase);
                    source = Regex.Replace(source, "Composite", "", RegexOptions.IgnoreCase);
                }

                // Sources left empty or whitespace-only, possibly only after the markers are
                // stripped, add no block at all.
                if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(source.Trim()))
                    continue;

                string layoutName = layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model);
                sb.AppendLine();
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutName));
                sb.AppendLine(source);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutName));
            }
        }

        #region Variables

        /// <summary>
        /// Yields variables lazily. The two activity-list variables are always produced.
        /// start/count, SearchText/SearchField and the three confirm variables appear only when
        /// some grid or action needs them. Example: one grid that needs paging and no search or
        /// conditional confirm gives four variables.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Jalnora.Genexus.Common.Variable activityList = new Jalnora.Genexus.Common.Variable(varPart);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList", activityList);
            yield return new FormVariable(activityList, "ActivityList");

            Jalnora.Genexus.Common.Variable activityListItem = new Jalnora.Genexus.Common.Variable(varPart);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", activityListItem);
            yield return new FormVariable(activityListItem, "ActivityListItem");

            // GetGridNodes is a deferred query, so each Any below walks the tree again.
            IEnumerable<BaseGridNode> grids = this.GetGridNodes();

            if (grids.Any(grid => grid.RequiresPagingVariables()))
            {
                // start and count are both numeric length 10 and are always added as a pair.
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.NUMERIC, Length = 10 }, "start");
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.NUMERIC, Length = 10 }, "count");
            }

            if (grids.Any(grid => grid.RequiresSearchVariables()))
            {
                // SearchText holds up to 1000 characters; SearchField is numeric.
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.CHARACTER, Length = 1000 }, "SearchText");
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.NUMERIC, Length = 10 }, "SearchField");
            }

            if (ContainsConfirmActions())
            {
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.CHARACTER, Length = 100 }, "ConfirmMessage");
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.BOOLEAN }, "ConfirmationRequired");
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.BOOLEAN }, "ConfirmResponse");
            }
        }

        #endregion

        /// <summary>
        /// Looks anywhere in the document for an Action whose Confirm attribute is "Conditional";
        /// one such action is enough.
        /// </summary>
        private bool ContainsConfirmActions()
        {
            return !Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements("//Action[@Confirm=\"Conditional\"]"));
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Collects both free-style and layout grids; any match that is not a BaseGridNode
            // becomes null through the as cast.
            return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        #region Layout

        /// <summary>
        /// Builds the final layout text. The current-layout cache is cleared before and after, so
        /// lookups made during this run reload the edited panel once and none survive the run. The
        /// panel description is set from Title before generation.
        /// </summary>
        public string GetLayout()
        {
            ClearCurrentLayoutCache();

            // The template comes from the LayoutObject panel, not from the panel being edited; the
            // edited panel only feeds the current-layout cache.
            XmlDocument layoutXML = GetLayoutObjectXML(this.FormDesignerPart.Model);
            SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
            panel.SetPropertyValue("description", this.Title);

            // Each layout element, for example one per platform and orientation, is updated in
            // place with the size derived from it.
            foreach (XmlNode layoutNode in layoutXML.SelectNodes("//layout"))
            {
                UpdateLayoutContent(layoutNode, this.GetLayoutSizeFromLayout(layoutNode));
            }

            StringBuilder sb = new StringBuilder();
            // Only the children of the detail root are emitted; the wrapper element created in
            // GetLayoutObjectXML is dropped.
            sb.Append(layoutXML.DocumentElement.InnerXml);
            foreach (BaseGridNode grid in GetGridNodes())
            {
                // Grid data is appended after all layout markup, in GetGridNodes order.
                grid.AppendGridData(sb);
            }
            ClearCurrentLayoutCache();
            return sb.ToString();
        }

        /// <summary>
        /// An explicit formClass on the layout's table wins. Otherwise the platform settings size
        /// is mapped one step smaller. Example: formClass "Other" with platform size "Large" gives
        /// Medium, "Small" gives ExtraSmall, and any unmatched size also gives ExtraSmall.
        /// </summary>
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string text = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            if (text == "Small")
                return LayoutSize.Small;
            if (text == "Medium")
                return LayoutSize.Medium;
            if (text == "Large")
                return LayoutSize.Large;
            if (text == "ExtraSmall")
                return LayoutSize.ExtraSmall;

            text = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
            if (text == "Small")
                return LayoutSize.ExtraSmall;
            if (text == "Medium")
                return LayoutSize.Small;
            if (text == "Large")
                return LayoutSize.Medium;
            return LayoutSize.ExtraSmall;
        }

        /// <summary>
        /// The order matters. Content and dialogs are placed first. Floating actions and action
        /// bars follow, and the search button goes into an existing action bar when one is present.
        /// The control definitions table is then removed, and empty rows are cleaned last so rows
        /// emptied by the earlier steps are also caught.
        /// </summary>
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            GenerateSDPanelContent(layoutRoot, s);
            GenerateDialogs(layoutRoot, s);
            GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            CleanupEmptyRows(layoutRoot);
        }

        /// <summary>
        /// Appends the markup of every filter shown on demand into MainContainer. A layout without
        /// MainContainer throws, even when no such filter exists.
        /// </summary>
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression expr;
            expr = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode contentTables = (XmlNode)layoutRoot.SelectSingleNode(expr.Expression);
            if (contentTables == null) throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);

            foreach (FiltersNode filter in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument panel = new XmlDocument();
                panel.LoadXml(filter.GetLayout(s, layoutRoot));

                // The filter markup is imported into this layout's document, and then only its
                // children are moved. AppendChild detaches each node from dialogNode, so the loop
                // runs until FirstChild is null.
                XmlNode dialogNode = contentTables.OwnerDocument.ImportNode(panel.DocumentElement, true);
                while (dialogNode.FirstChild != null)
                    contentTables.AppendChild(dialogNode.FirstChild);
            }
        }

        /// <summary>
        /// Only ActionsNode children rendered as a toolbar get markup, and each is appended
        /// directly under the layout root in child order.
        /// </summary>
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            foreach (ActionsNode actions in this.GetChildrenByType<ActionsNode>().Where(delegate(ActionsNode a) { return a.Render == ActionsNode.ActionsRender_Enum.Toolbar; }))
            {
                string newMarkup = actions.GetLayout(s, layoutRoot);
                XmlDocument xml = new XmlDocument();
                XmlNode newNode;

                xml.LoadXml(newMarkup);
                newNode = (XmlNode)layoutRoot.OwnerDocument.ImportNode(xml.DocumentElement, true);
                layoutRoot.AppendChild(newNode);
            }
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        /// <summary>
        /// Runs after the toolbars are appended, so the first actionBar found may be one they
        /// added. With none, a new empty actionBar is appended under the layout root to hold the
        /// search button. Only the first grid that needs a search action is used.
        /// </summary>
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode grid = this.GetGridNodes().FirstOrDefault(delegate(BaseGridNode g) { return g.RequiresSearchAction(); });
            if (grid == null)
                return;

            // The parentheses make [1] pick the first actionBar in document order under layoutRoot
            // rather than the first within each parent.
            XmlNode actionBar = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");

            if (actionBar == null)
            {
                actionBar = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                layoutRoot.AppendChild(actionBar);
            }
            
            XmlDocument xml = new XmlDocument();
            XmlNode newNode;

            xml.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
            newNode = (XmlNode)layoutRoot.OwnerDocument.ImportNode(xml.DocumentElement, true);

            actionBar.AppendChild(newNode);
        }

        /// <summary>
        /// A row is deletable when its only descendants are rows, cells and tables, and none of
        /// those tables has a controlName. The absolute //row path matches rows anywhere in the
        /// owning document. Rows are collected first and removed afterwards so the node list is not
        /// changed while it is walked.
        /// </summary>
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            // remove useless rows in layout
            List<XmlNode> deletableRows = new List<XmlNode>();
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                    continue;

                IEnumerable<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                // A row with no table at all, such as one holding only empty cells, is removed
                // too.
                if (tables.Count<XmlNode>() == 0 ||
                    tables.All<XmlNode>(delegate(XmlNode table) { return table.Attributes["controlName"] == null; })
                    )
                {
                    deletableRows.Add(row);
                }
            }
            deletableRows.ForEach(delegate(XmlNode deletableRow) { deletableRow.ParentNode.RemoveChild(deletableRow); });
        }

        /// <summary>
        /// Replaces ContentTable's contents with one row and cell per child that implements
        /// ISDLayoutGenerator and returns non-empty markup, in child order. Null and empty results
        /// add nothing, and a layout without ContentTable throws.
        /// </summary>
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression expr;
            XmlNode contentTables;

            expr = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            contentTables = (XmlNode)layoutRoot.SelectSingleNode(expr.Expression);
            if (contentTables == null) throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);

            StringBuilder sb = new StringBuilder();
            foreach (BaseDesignerNode n in this.Children)
            {
                if (!(n is ISDLayoutGenerator))
                    continue;

                string layout = ((ISDLayoutGenerator)n).GetLayout(s, layoutRoot);
                if (layout != null)
                {
                    if (!string.IsNullOrEmpty(layout))
                    {
                        sb.Append(SDLayoutHelper.BeginTableRow());
                        sb.Append(SDLayoutHelper.BeginTableCell());
                        sb.Append(layout);
                        sb.Append(SDLayoutHelper.EndTableCell());
                        sb.Append(SDLayoutHelper.EndTableRow());
                    }
                }
            }

            // Setting InnerXml discards whatever the template had inside ContentTable.
            contentTables.InnerXml = sb.ToString();

            // Grids with a scroll height other than 100% get row heights from the map, while
            // full-screen grids and embedded pages are handled next by the row style pass.
            Helpers.SDLayoutHelper.FixRowHeightProperties(contentTables, GetGridScrollHeightMap());
            UpdateRowStylePropertyForFullScreenItems(contentTables);
            // Looks the ContentTable up again by the same expression and puts contentTables back
            // in its place in the layout.
            this.ReplaceNode(expr, contentTables, layoutRoot);
        }

        /// <summary>
        /// Maps each grid's control name to its ScrollHeight, leaving out empty and "100%" heights.
        /// ToDictionary throws if two such grids share a control name.
        /// </summary>
        internal Dictionary<string, string> GetGridScrollHeightMap()
        {
            return this.GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%").ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
        }

        /// <summary>
        /// When the settings put Level1 actions in the layout, the FloatingActionsTable is removed.
        /// Otherwise it is refilled with one row per Level1 action that is not in a toolbar, and
        /// with no such action it ends up empty. Without the table the built markup is not used.
        /// </summary>
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            XmlNode tableNode;
            SDPanelDesignerSettings settings;
            StringBuilder sb;

            settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            tableNode = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (tableNode != null)
                    tableNode.ParentNode.RemoveChild(tableNode);
                return;
            }
            sb = new StringBuilder();
            foreach (ActionNode actionNode in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                if (!actionNode.IsIncludedInToolbar())
                {
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.BeginTableCell());
                    sb.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
                    sb.Append(SDLayoutHelper.EndTableCell());
                    sb.Append(SDLayoutHelper.EndTableRow());
                }
            }
            if (tableNode != null)
                tableNode.InnerXml = sb.ToString();
        }

        /// <summary>
        /// Takes object and casts to XmlNode; the definitions table is removed from the layout only
        /// when present.
        /// </summary>
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlDefinitionsTable;
            XPathExpression expr;
            expr = XPathExpression.Compile(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            controlDefinitionsTable = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(expr.Expression);
            if (controlDefinitionsTable != null)
            {
                controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
            }
        }

        /// <summary>
        /// Gathers the embedded-page variable names and the full-screen grids, then runs the
        /// recursive pass over the content table.
        /// </summary>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            IEnumerable<string> fullscreenGrids = GetFullscreenGrids();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, fullscreenGrids);
        }

        private IEnumerable<string> GetFullscreenGrids()
        {
            // Only grids whose ScrollHeight is exactly "100%" count as full screen, by their grid
            // control name.
            return GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => (string)g.GetControlNameFromId("Grid"));
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Names carry the & prefix so they compare equal to the attribute values of data nodes
            // in the layout.
            return this.SelectElements("//EmbeddedPage").Select(n => (string)("&" + n.GetVariableNameFromId("EmbeddedPage")));
        }

        /// <summary>
        /// Returns whether the subtree holds a full-screen item: a full-screen grid, a data node
        /// bound to an embedded page variable, or any tab. Inside a table, each child row gets
        /// rowHeight "100%" when it holds one, and "pd" when it had no rowHeight. Other existing
        /// heights are kept.
        /// </summary>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
        {
            if (node.Name == "grid")
                return fullscreenGrids.Contains<string>(node.Attributes["controlName"]?.Value);

            if (node.Name == "data" &&
                node.Attributes != null &&
                node.Attributes["attribute"] != null &&
                embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
                return true;

            if (node.Name == "table")
            {
                bool[] styleStarDifferent = new bool[node.ChildNodes.Count];
                for (var i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode rowNode = node.ChildNodes.Item(i);
                    styleStarDifferent[i] = UpdateRowStylePropertyForFullScreenItems(rowNode, embeddedPagesVariableNames, fullscreenGrids);
                    if (rowNode.Attributes["rowHeight"] == null || styleStarDifferent[i])
                    {
                        // Appending an attribute with a name already present replaces the old one,
                        // so a row with any rowHeight holding a full-screen item ends up with
                        // "100%".
                        rowNode.Attributes.Append(rowNode.OwnerDocument.CreateAttribute("rowHeight"));
                        rowNode.Attributes["rowHeight"].Value = styleStarDifferent[i] ? "100%" : "pd";
                    }
                }
                // The table reports true when any of its rows did, so enclosing tables also mark
                // their rows as full height.
                return styleStarDifferent.Any(b => b);
            }
            else
            {
                bool result = false;

                // Tabs always count as full screen, and their children are still walked so nested
                // tables are updated.
                if (node.Name == "tab")
                    result = true;

                foreach (XmlNode child in node.ChildNodes)
                {
                    result |= this.UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
                }

                return result;
            }
        }

        /// <summary>
        /// Serializes the panel referenced by LayoutObject under a new detail root. A missing
        /// reference, or one that does not resolve to an SDPanel, throws the same not-found error.
        /// </summary>
        private XmlDocument GetLayoutObjectXML(Jalnora.Architecture.Common.Objects.KBModel kBModel)
        {
            KBObjectReference layoutObjRef = this.LayoutObject;
            if (layoutObjRef == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

            SDPanel panel = layoutObjRef.GetKBObject(kBModel) as SDPanel;
            if (panel == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

            XmlDocument layoutXML = new XmlDocument();
            XmlElement layoutDetailXML = (XmlElement)layoutXML.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(layoutDetailXML, Jalnora.Packages.Patterns.Objects.SerializationFormat.Standard);
            layoutXML.AppendChild(layoutDetailXML);

            return layoutXML;
        }

        /// <summary>
        /// Forces the next LoadCurrentLayouts call to serialize the panel again.
        /// </summary>
        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        /// <summary>
        /// If not previously loaded from the KB, it fills the currentLayouts attribute of the node for the current SDPanel object
        /// </summary>
        private void LoadCurrentLayouts()
        {
            // Double-checked locking on this instance: the unlocked check skips the lock once
            // loaded, and the second check inside the lock keeps two threads from both
            // serializing.
            if (currentLayouts == null)
            {
                bool lockWasTaken = false;
                SDForm o = this;

                try
                {
                    System.Threading.Monitor.Enter(o, ref lockWasTaken);
                    if (currentLayouts == null)
                    {
                        XmlDocument layoutXml = new XmlDocument();
                        XmlElement layoutXmlElement = (XmlElement)layoutXml.CreateElement("detail");

                        // Unlike GetLayoutObjectXML, this serializes the edited panel itself, so
                        // lookups see its current layouts.
                        SDPanel panel = ((KBObject)this.FormDesignerPart.KBObject) as SDPanel;
                        panel.PatternPart.PanelElement.ToXml(layoutXmlElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Standard);
                        layoutXml.AppendChild(layoutXmlElement);

                        currentLayouts = layoutXml;
                    }
                }
                finally
                {
                    if (lockWasTaken)
                        System.Threading.Monitor.Exit(o);
                }
            }
        }

        /// <summary>
        /// Returns the first cached layout whose Platform and Orientation equal those of
        /// layoutToFind, or null. A missing attribute counts as null and matches only another
        /// missing one.
        /// </summary>
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            LoadCurrentLayouts();

            string orientation = (layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value);
            string platform = (layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value);
            string tempPlatform;
            string tempOrientation;

            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                tempPlatform = (layout.Attributes["Platform"] == null ? null : layout.Attributes["Platform"].Value);
                tempOrientation = (layout.Attributes["Orientation"] == null ? null : layout.Attributes["Orientation"].Value);

                if (tempPlatform == platform && tempOrientation == orientation)
                    return layout;
            }

            return null;
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20913;
        }

        #region Layout Utility Methods

        /// <summary>
        /// Object-typed overload: the arguments are cast to XPathExpression and XmlNode. The
        /// expression must match a node that has a parent, or a NullReferenceException follows.
        /// </summary>
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

        /// <summary>
        /// Typed overload used by GenerateSDPanelContent, with the same need for a match that has a
        /// parent.
        /// </summary>
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
        }

        #endregion

    }
}
