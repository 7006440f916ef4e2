/*
 * Builds the panel's layout XML and event code from the node tree, starting from the layouts of
 * the panel picked as LayoutObject. GetLayout serializes that panel, then for each of its layouts
 * fills ContentTable with child layouts and adds dialogs, floating buttons and action bars. It
 * then strips helper tables and empty rows and appends grid data. A per-generation cache of the
 * edited panel's own layouts is cleared before and after each run, and GetCurrentLayoutFromXML
 * fills it on demand. The event generators splice code from LayoutContent nodes ahead of the user
 * sections, and GetVariables yields the variables that grids and confirm actions need.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Root designer node of the panel. The attributes declare the table, variables and events the
    // generated object may hold. The partial part further down yields the variables, creating each
    // one only when the node tree calls for it.
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalOption, "TableConditionalConfirm", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal_AlwaysInclude, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal_AlwaysInclude, "ConfirmMessage", true)]
    [VariableDef("SearchField", VariableVisibilityType_Enum.Internal_AlwaysInclude, "SearchField", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Internal_AlwaysInclude, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal_AlwaysInclude, "ActivityListItem", true)]
    [VariableDef("count", VariableVisibilityType_Enum.Internal_AlwaysInclude, "count", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.Internal_AlwaysInclude, "OrderedBy", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.Internal_AlwaysInclude, "SearchText", true)]
    [VariableDef("start", VariableVisibilityType_Enum.Internal_AlwaysInclude, "start", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Internal_AlwaysInclude, "ConfirmResponse", true)]

    [MethodDef("Start", MethodType_Enum.BaseDesignerNode, MethodVisibilityType_Enum.Event, "Start", false)]
    [MethodDef("ClientStart", MethodType_Enum.BaseDesignerNode, MethodVisibilityType_Enum.Event, "ClientStart", false)]
    [MethodDef("UserRefresh", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserEvent, "'U_Refresh'", false)]
    [MethodDef("UserStart", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserEvent, "'U_Start'", false)]
    [MethodDef("Refresh", MethodType_Enum.BaseDesignerNode, MethodVisibilityType_Enum.Event, "Refresh", false)]
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = new string[] { "Title" })]
    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
    {
        // The caption shown for the node is the Title when one is set. An empty or null Title
        // falls back to the base caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return this.Title;
                }
            }
        }
        
        // Also written to the edited panel's description at the start of every GetLayout run.
        [NodePropertyDefinition, DefaultValue("")]
        public string Title
        {
            get { return base.GetPropertyValue<string>("Title"); }
            set { base.SetPropertyValue("Title", value); }
        }

        // The panel whose serialized layouts seed generation. Its default comes from the designer
        // settings through GetDefaultValue.
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), NodePropertyDefinition]
        public KBObjectReference LayoutObject
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("LayoutObject");
            }
            set
            {
                base.SetPropertyValue("LayoutObject", value);
            }
        }
     
        // Only LayoutObject has a default resolver. It reads the value from
        // SDPanelDesignerSettings, and any other property name throws a designer exception naming
        // the property and this node's path.
        public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // Commands are yielded lazily, in this fixed order, each as a new instance per
        // enumeration.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }
        #region Layout generation

        // Order matters here. The cache is cleared first so lookups see this run's panel state,
        // and cleared again at the end so no stale layouts remain after the call. Grid data is
        // appended after the XML has been flattened to a string.
        public string GetLayout()
        {
            XmlDocument layoutXML;
            StringBuilder sb;
            this.ClearCurrentLayoutCache();
            layoutXML = GetLayoutObjectXML(this.FormDesignerPart.Model);
            (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);
            // One generation pass per layout element, each sized separately, so a panel with phone
            // and tablet layouts is processed twice.
            foreach (XmlNode layoutNode in layoutXML.SelectNodes("//layout"))
            {
                this.UpdateLayoutContent(layoutNode, GetLayoutSizeFromLayout(layoutNode));
            }
            // Only the inner XML of the wrapping "detail" element is returned, not the wrapper
            // itself.
            sb = new StringBuilder(layoutXML.DocumentElement.InnerXml);
            foreach (var node in this.GetGridNodes())
                node.AppendGridData(sb);
            this.ClearCurrentLayoutCache();
            return sb.ToString();
        }

        // Assumes the layout has a child table carrying a formClass attribute. A recognised
        // formClass value maps one to one to the same LayoutSize.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string platformDevice;
            platformDevice = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            switch (platformDevice)
            {
                case "Small":
                    return LayoutSize.Small;
                case "Medium":
                    return LayoutSize.Medium;
                case "Large":
                    return LayoutSize.Large;
                case "ExtraSmall":
                    return LayoutSize.ExtraSmall;
            }
            // When formClass is not one of the four names, the platform size is used shifted one
            // step smaller. For example, "Large" gives Medium, "Medium" gives Small, and "Small"
            // or any unknown value gives ExtraSmall.
            platformDevice = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
            switch (platformDevice)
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
        // Content goes in first, so dialogs, buttons and bars are added around it. Control
        // definitions are then removed, and empty rows are cleaned last so rows emptied by the
        // earlier steps are also dropped.
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            this.GenerateSDPanelContent(layoutRoot, s);
            this.GenerateDialogs(layoutRoot, s);
            this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            this.GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            this.CleanupEmptyRows(layoutRoot);
        }
        // Every OnDemand Filters node in the tree contributes its dialog markup to MainContainer.
        // A layout without MainContainer aborts generation.
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            XmlNode mainContainer = layoutRoot.SelectSingleNode(XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]").Expression);
            if (mainContainer == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            foreach(FiltersNode filter in base.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode importedNode = null;
                xmlDoc.LoadXml(filter.GetLayout(s, layoutRoot));
                importedNode = mainContainer.OwnerDocument.ImportNode(xmlDoc.DocumentElement, true);
                // AppendChild moves each node out of the imported root, so the loop ends when the
                // root is empty. Only its children land in MainContainer, and the wrapping element
                // is discarded.
                while (importedNode.FirstChild != null)
                {
                    mainContainer.AppendChild(importedNode.FirstChild);
                }
            }
        }
        // Only direct children rendered as Toolbar are used, each appended as a whole element to
        // the end of the layout root.
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            IEnumerable<ActionsNode> toolbars;
            toolbars = base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar);
            XmlDocument xmlDoc;
            XmlNode importedNode = null;
            foreach (ActionsNode node in toolbars)
            {
                string html = node.GetLayout(s, layoutRoot);
                xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(html);
                importedNode = layoutRoot.OwnerDocument.ImportNode(xmlDoc.DocumentElement, true);
                layoutRoot.AppendChild(importedNode);
            }
            // Runs after the toolbars are added, so the search button can join the first of their
            // action bars.
            this.AppendSearchActionIfNecessary(layoutRoot, s);
        }
        
        // Only the first grid that requires a search action contributes a button, even when
        // several grids do.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode searchOnGrid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            
            if (searchOnGrid != null)
            {
                // Picks the first actionBar in document order within this layout. If there is
                // none, an empty one is created at the end of the layout.
                XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionBar == null)
                {
                    actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBar);
                }
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode importedNode = null;
                xmlDoc.LoadXml(searchOnGrid.GetSearchButtonLayout(layoutRoot, s));
                importedNode = layoutRoot.OwnerDocument.ImportNode(xmlDoc.DocumentElement, true);
                actionBar.AppendChild(importedNode);
            }
        }

        // Rows are collected first and removed afterwards, because removing nodes while iterating
        // the selected list would disturb the iteration.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> deletableRows = new List<XmlNode>();

            // The "//row" path is absolute, so rows anywhere in the owning document are checked,
            // not only those under layoutRoot.
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // A row counts as empty when it holds only row, cell and table elements. It is
                // then kept only if one of its tables has a controlName, since named tables are
                // targets other steps fill.
                if(row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
                {
                    List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                    if (tables == null || tables.Count() == 0 || tables.All(table => table.Attributes["controlName"] == null))
                    {
                        deletableRows.Add(row);
                    }
                }        
            }
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // Each child that produces non-empty layout gets its own row and cell inside ContentTable.
        // Nodes that are not layout generators, or that return empty markup, add no row.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XmlNode contentTable;

            XPathExpression nodeToReplaceXpath;

            nodeToReplaceXpath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            contentTable = (XmlNode)layoutRoot.SelectSingleNode(nodeToReplaceXpath.Expression);

            if (contentTable == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

            StringBuilder content = new StringBuilder();
            string nodeLayout;
            foreach (var childNode in this.Children)
            {
                if (childNode is ISDLayoutGenerator)
                    nodeLayout = ((ISDLayoutGenerator)childNode).GetLayout(s, layoutRoot);
                else
                    continue;

                if (string.IsNullOrEmpty(nodeLayout)) continue;

                content.Append(SDLayoutHelper.BeginTableRow());
                content.Append(SDLayoutHelper.BeginTableCell());
                content.Append(nodeLayout);
                content.Append(SDLayoutHelper.EndTableCell());
                content.Append(SDLayoutHelper.EndTableRow());
            }
            // Assigning InnerXml discards whatever the template's ContentTable held.
            contentTable.InnerXml = content.ToString();
            // Row heights are fixed first. The full-screen pass then forces "100%" on rows holding
            // grids, embedded pages or tabs.
            SDLayoutHelper.FixRowHeightProperties(contentTable);
            this.UpdateRowStylePropertyForFullScreenItems(contentTable);
            this.ReplaceNode(nodeToReplaceXpath, contentTable, layoutRoot);
        }
        // When the settings place level-one actions in the layout itself, the FloatingActionsTable
        // is removed. Otherwise it is filled with those actions.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode table = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (table != null)
                {
                    table.ParentNode.RemoveChild(table);
                }
                return;
            }
            StringBuilder sb = new StringBuilder();
            foreach (BaseDesignerNode action in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                // The pattern match skips matched elements that are not ActionNode, and the next
                // check skips actions already shown in a toolbar, so no action appears twice.
                if (!(action is ActionNode actionNode))
                {
                    continue;
                }
                if (actionNode.IsIncludedInToolbar())
                {
                    continue;
                }
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            }
            // If the layout has no FloatingActionsTable, the built rows are dropped. If no action
            // qualifies, an existing table is left empty.
            if (table != null)
            {
                table.InnerXml = sb.ToString();
            }
        }

        // Removes the first ControlsDefinitionsTable under the root, if any. The argument must be
        // an XmlNode despite its object type.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlDefinitionsTable;

            controlDefinitionsTable = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlDefinitionsTable != null)
            {
                controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
            }
        }

        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            //rowHeight should be 100% in Grids and EmbeddedPages
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        // Prefixes "&" so the names match the attribute values of data elements bound to
        // embedded-page variables.
        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Returns whether the subtree holds a full-screen item: a grid, a data element bound to an
        // embedded-page variable, or a tab. Tables pass this result up from their children.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            if (node.Name == "grid" || (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null &&
                embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))) return true;

            if (node.Name == "table")
            {
                bool[] childrenWithFullScreenRows = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode childNode = node.ChildNodes.Item(i);
                    childrenWithFullScreenRows[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
                    // A child holding a full-screen item always gets "100%". Other children get
                    // "pd" only when they have no rowHeight, so an existing height is kept. For
                    // example, a row with a grid becomes "100%" even if it had "pd".
                    if (childNode.Attributes["rowHeight"] == null || childrenWithFullScreenRows[i])
                    {
                        // Appending an attribute with an existing name replaces the old one, so no
                        // duplicate rowHeight is created.
                        childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
                        childNode.Attributes["rowHeight"].Value = childrenWithFullScreenRows[i] ? "100%" : "pd";
                    }
                }
                return childrenWithFullScreenRows.Any(b => b);
            }

            bool isFullScreenRow = false;
            // Tabs count as full screen even without grids inside. Other nodes are full screen
            // when any descendant is.
            if (node.Name == "tab") isFullScreenRow = true; //tabs always
            foreach (XmlNode subnode in node.ChildNodes)
                isFullScreenRow |= UpdateRowStylePropertyForFullScreenItems(subnode, embeddedPagesVariableNames);

            return isFullScreenRow;
        }
        // Both a missing reference and a reference that does not resolve to an SDPanel raise the
        // same not-found exception. The panel element is serialized in design-time format under a
        // new "detail" root.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference objLayoutObject = this.LayoutObject;

            if (objLayoutObject == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

            SDPanel objSDPanel = objLayoutObject.GetKBObject(kBModel) as SDPanel;

            if (objSDPanel == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

            XmlDocument resultDoc = new XmlDocument();
            XmlElement child = (XmlElement)resultDoc.CreateElement("detail");
            objSDPanel.PatternPart.PanelElement.ToXml(child, SerializationFormat.DesignTime);
            resultDoc.AppendChild(child);
            return resultDoc;
        }
        /// <summary>
        /// Flushes the in memory cache of layouts.
        /// </summary>
        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }
        /// <summary>
        /// Loads the current layouts.
        /// </summary>
        private void LoadCurrentLayouts()
        {
            if (currentLayouts == null)
            {
                lock (this)
                {
                    if (currentLayouts == null)
                    {
                        SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
                        XmlDocument layoutsDoc = new XmlDocument();
                        XmlElement detail = layoutsDoc.CreateElement("detail");
                        sdPanel.PatternPart.PanelElement.ToXml(detail, SerializationFormat.DesignTime);
                        layoutsDoc.AppendChild(detail);
                        currentLayouts = layoutsDoc;
                    }
                }
            }
        }
        // A layout matches when both its Platform and Orientation attribute values equal those of
        // the given node, with a missing attribute on both sides counting as equal. For example,
        // Platform "A" with no Orientation matches only layouts that have Platform "A" and no
        // Orientation. The first match is returned, or null.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            string platform = (string)layoutToFind.Attributes.GetNamedItem("Platform")?.Value;
            string orientation = (string)layoutToFind.Attributes.GetNamedItem("Orientation")?.Value;

            this.LoadCurrentLayouts();
            foreach (XmlNode layout in this.currentLayouts.SelectNodes("//layout"))
            {
                string layoutPlatform = layout.Attributes.GetNamedItem("Platform") != null
                    ? layout.Attributes.GetNamedItem("Platform").Value
                    : null;
                string layoutOrientation = layout.Attributes.GetNamedItem("Orientation") == null
                    ? null
                    : layout.Attributes.GetNamedItem("Orientation").Value;
                if (layoutOrientation != orientation)
                {
                    continue;
                }
                if (layoutPlatform == platform)
                {
                    return layout;
                }
            }
            return null;
        }
        // Any action with a conditional confirm makes GetVariables add the confirmation variables.
        private Boolean ContainsConfirmActions()
        {
            return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
        }
        // Matches that are not BaseGridNode come through as null, because the result is cast with
        // "as". The selection is re-run each time the result is enumerated.
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }
        public override int GetHelpPageId()
        {
            return 20913;
        }

        // Replaces the first node matching the expression under the given XmlNode with newNode.
        internal static void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, Object webPanelDocument)
        {
            XmlNode grid;

            grid = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            grid.ParentNode.ReplaceChild(newNode, grid);
        }
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode grid;

            grid = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            grid.ParentNode.ReplaceChild(newNode, grid);
        }
        #endregion

        #region Methods for each event

        // Wraps the event in one Composite block. Inherited code has its own Composite markers
        // stripped, so it sits inside this single block.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb;
            UserMethodGeneratorHelper helper;

            sb = new StringBuilder();
            sb.AppendLine("Composite");
            AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

            helper = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        // No standard code is generated. The body stays empty.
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

        // Inherited layout code comes first, then the user section, and finally a call to the
        // UserRefresh event.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb;
            UserMethodGeneratorHelper helper;

            sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Refresh", false);

            helper = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        // Same structure as Refresh, ending with a call to the UserStart event.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb;
            UserMethodGeneratorHelper helper;

            sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Start", false);
            helper = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
            
            return sb.ToString();
        }

        // These events take no generated parameters, and user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Each LayoutContent descendant whose standard source for the event is not blank is added
        // between start and end marker comments naming its dynamic layout.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode child in this.SelectElements(".//LayoutContent"))
            {
                if (child is LayoutContentNode layoutContent)
                {
                    string eventSource = layoutContent.GetStandardMethodSource(eventId);

                    if (removeCompositeMarker && !string.IsNullOrEmpty(eventSource))
                    {
                        // EndComposite is removed before Composite. Removing Composite first would
                        // leave a stray "End" behind.
                        eventSource = Regex.Replace(eventSource, "EndComposite", "", RegexOptions.IgnoreCase);
                        eventSource = Regex.Replace(eventSource, "Composite", "", RegexOptions.IgnoreCase);
                    }
                    if (string.IsNullOrWhiteSpace(eventSource))
                    {
                        continue;
                    }
                    sb.AppendLine();
                    sb.AppendLine($"//+ Code inherited form layout {((KBObjectReference)layoutContent.DynamicLayout).GetName(this.FormDesignerPart.Model)} start");
                    sb.AppendLine(eventSource);
                    sb.AppendLine($"//- Code inherited form layout {((KBObjectReference)layoutContent.DynamicLayout).GetName(this.FormDesignerPart.Model)} end");
                    continue;
                }
            }
        }
        #endregion
    }
    #region Variables generation
    public partial class SDForm
    {
        /// <summary>
        /// Yielded lazily, so the grid and confirm checks run when the caller enumerates.
        /// ActivityList and ActivityListItem are always yielded, and the other variables follow in
        /// groups.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var;
            var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList", var);
            yield return new FormVariable(var, "ActivityList");

            var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", var);
            yield return new FormVariable(var, "ActivityListItem");

            IEnumerable<BaseGridNode> grids = this.GetGridNodes();
            // If any grid requires paging, start and count are added once as 10-digit numerics,
            // however many grids need them.
            if (grids.Any(grid => grid.RequiresPagingVariables()))
            {
                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "start");

                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "count");
            }
            // If any grid requires search, SearchText is added as a 1000-character varchar and
            // SearchField as a 10-digit numeric.
            if (grids.Any(grid => grid.RequiresSearchVariables()))
            {
                var = new Variable(varPart);
                var.Type = eDBType.VARCHAR;
                var.Length = 1000;
                yield return new FormVariable(var, "SearchText");

                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "SearchField");
            }
            // The confirm message and the two boolean flags are added only when a
            // conditional-confirm action exists.
            if (this.ContainsConfirmActions())
            {
                var = new Variable(varPart);
                var.Type = eDBType.VARCHAR;
                var.Length = 100;
                yield return new FormVariable(var, "ConfirmMessage");

                var = new Variable(varPart);
                var.Type = eDBType.Boolean;
                yield return new FormVariable(var, "ConfirmationRequired");

                var = new Variable(varPart);
                var.Type = eDBType.Boolean;
                yield return new FormVariable(var, "ConfirmResponse");
            }
        }
    }
    #endregion
}
