/*
 * Builds the designer root node for an SDPanel: it declares the variables, controls and events the
 * generated object exposes, and turns its child nodes into layout XML and event source. GetLayout
 * loads the referenced layout object and updates each layout element in it. For each one it fills
 * the content table, appends on-demand filter dialogs, floating action buttons, toolbars and a
 * search action, removes the control definitions table and prunes rows with no content, then
 * appends grid data. Event generators wrap code contributed by LayoutContent children around empty
 * user sections. GetVariables adds paging, search and confirmation variables only when grids or
 * actions need them. A cached copy of the panel's current layouts backs GetCurrentLayoutFromXML
 * and is cleared at both the start and the end of GetLayout.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;
    using Jalnora.Architecture.Common.Collections;
    using Jalnora.Architecture.Common.Descriptors;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Common;
    using Jalnora.Common.Collections;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Collections;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Parts.SDT;
    using Jalnora.Genexus.Common.Types;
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
    using Jalnora.Packages.Patterns.Objects;
    using GarmeLin.WorkWithDevices;
    using GarmeLin.WorkWithDevices.Objects;
    using LanviRa.Resources;

    // The VariableDef, ControlDef and MethodDef attributes declare the ids this node may generate;
    // GetVariables and the BaseDesignerNodeMethodImplementer methods below supply definitions and
    // source under those same ids.
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Visible, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Visible, "ConfirmMessage", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
    [MethodDef("Start", MethodType_Enum.Both, MethodVisibilityType_Enum.Event, "Start", false)]
    [MethodDef("ClientStart", MethodType_Enum.Both, MethodVisibilityType_Enum.Event, "ClientStart", false)]
    [MethodDef("UserRefresh", MethodType_Enum.Macro, MethodVisibilityType_Enum.MacroS, "'U_Refresh'", false)]
    [MethodDef("UserStart", MethodType_Enum.Macro, MethodVisibilityType_Enum.MacroS, "'U_Start'", false)]
    [MethodDef("Refresh", MethodType_Enum.Both, MethodVisibilityType_Enum.Event, "Refresh", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("SearchField", VariableVisibilityType_Enum.Visible, "SearchField", true)]
    [VariableDef("count", VariableVisibilityType_Enum.Visible, "count", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.Visible, "OrderedBy", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.Visible, "SearchText", true)]
    [VariableDef("start", VariableVisibilityType_Enum.Visible, "start", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Visible, "ConfirmResponse", true)]
    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        // Falls back to the base caption when Title is null or empty, so a panel without a title
        // still shows a caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                    return base.InternalCaption;
                else
                    return this.Title;
            }
        }

        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        // The resolver attribute names OnParentChange, and the default value itself comes from
        // GetDefaultValue below.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [NodePropertyDefinition]
        public KBObjectReference LayoutObject
        {
            get { return this.GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { this.SetPropertyValue("LayoutObject", value); }
        }

        // Only LayoutObject has a default resolver, and its value is read from the form part's
        // SDPanelDesignerSettings. Any other property name throws, with that name and this node's
        // path, instead of returning false.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // An iterator, so each enumeration creates six new command instances in this fixed order.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        // The cache is cleared first so that any GetCurrentLayoutFromXML call made during this run
        // reloads the panel's current layouts instead of using a copy from an earlier run. It is
        // cleared again at the end so the copy is not kept between runs.
        public string GetLayout()
        {
            this.ClearCurrentLayoutCache();

            XmlDocument layout = this.GetLayoutObjectXML(this.FormDesignerPart.Model);
            var sdpanel = this.FormDesignerPart.KBObject as SDPanel;
            // Copies Title into the panel's description property before any layout is produced.
            sdpanel.SetPropertyValue("description", this.Title);

            // Every layout element at any depth is updated in place inside the same document, and
            // its size decides how child nodes render.
            foreach (XmlNode layoutRoot in layout.SelectNodes("//layout"))
            {
                ObjectDesigner.Interop.LayoutSize s = this.GetLayoutSizeFromLayout(layoutRoot);
                UpdateLayoutContent(layoutRoot, s);
            }

            StringBuilder result = new StringBuilder();
            // Only the children of the detail root are emitted, which drops the wrapper element
            // built by GetLayoutObjectXML; grid data follows the XML.
            result.Append(layout.DocumentElement.InnerXml);

            foreach (BaseGridNode grid in this.GetGridNodes())
                grid.AppendGridData(result);

            this.ClearCurrentLayoutCache();

            return result.ToString();
        }

        // The formClass of the first table child is checked first, and its four names map to the
        // size of the same name. Otherwise the platform settings size is used, shifted one step
        // down: Small gives ExtraSmall, Medium gives Small, Large gives Medium, and anything else
        // gives ExtraSmall. For example, formClass Custom with platform size Large yields Medium.
        private ObjectDesigner.Interop.LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string sizeText;

            sizeText = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            if (sizeText == "Small")
            {
                return ObjectDesigner.Interop.LayoutSize.Small;
            }
            else if (sizeText == "Medium")
            {
                return ObjectDesigner.Interop.LayoutSize.Medium;
            }
            else if (sizeText == "Large")
            {
                return ObjectDesigner.Interop.LayoutSize.Large;
            }
            else if (sizeText == "ExtraSmall")
            {
                return ObjectDesigner.Interop.LayoutSize.ExtraSmall;
            }

            sizeText = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

            if (sizeText == "Small")
            {
                return ObjectDesigner.Interop.LayoutSize.ExtraSmall;
            }
            else if (sizeText == "Medium")
            {
                return ObjectDesigner.Interop.LayoutSize.Small;
            }
            else if (sizeText == "Large")
            {
                return ObjectDesigner.Interop.LayoutSize.Medium;
            }
            else
            {
                return ObjectDesigner.Interop.LayoutSize.ExtraSmall;
            }
        }

        // Order matters: the content table is filled before dialogs go into MainContainer. The
        // control definitions table is removed and empty rows are pruned only after buttons and
        // action bars are added, so pruning sees the final tree.
        private void UpdateLayoutContent(XmlNode layoutRoot, ObjectDesigner.Interop.LayoutSize s)
        {
            this.GenerateSDPanelContent(layoutRoot, s);
            this.GenerateDialogs(layoutRoot, s);
            this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            this.GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            this.CleanupEmptyRows(layoutRoot);
        }

        // A layout without MainContainer is an error. Each Filters node with OnDemand
        // visualization renders its layout into a separate document. That document is imported
        // into this one, and its top-level children are moved into MainContainer while the wrapper
        // element itself is discarded.
        private void GenerateDialogs(XmlNode layoutRoot, ObjectDesigner.Interop.LayoutSize s)
        {
            XPathExpression xpath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode rootNode = layoutRoot.SelectSingleNode(xpath.Expression);

            if (rootNode == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

            var filters = this.SelectElements("//Filters[@VisualizationMode='OnDemand']");
            XmlDocument mainLayoutDocument;
            XmlNode importedNode;

            foreach (FiltersNode filter in filters)
            {
                mainLayoutDocument = new XmlDocument();
                mainLayoutDocument.LoadXml(filter.GetLayout(s, layoutRoot));
                importedNode = rootNode.OwnerDocument.ImportNode(mainLayoutDocument.DocumentElement, true);

                // AppendChild moves the node out of importedNode, so FirstChild advances until the
                // wrapper is empty.
                while (importedNode.FirstChild != null)
                    rootNode.AppendChild(importedNode.FirstChild);
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, ObjectDesigner.Interop.LayoutSize s)
        {
            // Only ActionsNode children whose Render is Toolbar are used; each adds one imported
            // element at the end of layoutRoot.
            foreach (var actionNode in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string actionbar = actionNode.GetLayout(s, layoutRoot);

                XmlDocument mainLayoutDocument = new XmlDocument();
                mainLayoutDocument.LoadXml(actionbar);
                XmlNode importedNode = layoutRoot.OwnerDocument.ImportNode(mainLayoutDocument.DocumentElement, true);

                layoutRoot.AppendChild(importedNode);
            }

            // Runs after the toolbars so the search button can join the first actionBar they
            // created.
            this.AppendSearchActionIfNecessary(layoutRoot, s);
        }

        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, ObjectDesigner.Interop.LayoutSize s)
        {
            // Only the first grid that requires a search action gets a button, even when several
            // grids do.
            BaseGridNode searchableGrid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (searchableGrid != null)
            {
                // The parentheses make [1] pick the first actionBar in document order, not the
                // first one under each parent; when none exists, a new one is appended at the end
                // of layoutRoot.
                XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

                if (actionBar == null)
                {
                    actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBar);
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(searchableGrid.GetSearchButtonLayout(layoutRoot, s));

                var importedNode = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
                actionBar.AppendChild(importedNode);
            }
        }

        // A row is removed when its descendants are only rows, cells and tables and none of those
        // tables has a controlName, or when it has no descendant table at all. For example,
        // row/cell/table without controlName is removed, while row/cell/table with controlName X
        // and row/cell/data are kept. Rows are collected first and removed afterwards, so the node
        // list being walked is not changed during the loop.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            var deletableRows = new List<XmlNode>();
            // //row is an absolute path, so it matches rows anywhere in layoutRoot's owner
            // document, not only below layoutRoot.
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // Any descendant element other than row, cell or table means the row has content,
                // so it is kept.
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count > 0)
                {
                    continue;
                }

                List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());   
               
                if (tables != null)
                {
                    if (System.Linq.Enumerable.All(tables, table => table.Attributes["controlName"] == null))
                    {
                        deletableRows.Add(row);
                        continue;
                    }
                }

                if (tables.Count() == 0)
                {
                    deletableRows.Add(row);
                    continue;
                }
                               
            }
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // Throws when ContentTable is missing. Each child that implements ISDLayoutGenerator and
        // returns non-empty layout gets its own row and cell, in child order. Children that return
        // null or an empty string add no row.
        private void GenerateSDPanelContent(XmlNode layoutRoot, ObjectDesigner.Interop.LayoutSize s)
        {
            XPathExpression xpath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode rootNode = layoutRoot.SelectSingleNode(xpath.Expression);

            if (rootNode == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

            StringBuilder layout = new StringBuilder();

            foreach (var node in this.Children)
            {
                string nodeLayout = null;

                if (node is ObjectDesigner.Interop.ISDLayoutGenerator)
                {
                    nodeLayout = ((ObjectDesigner.Interop.ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
                }

                if (string.IsNullOrEmpty(nodeLayout))
                    continue;

                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());
                layout.Append(nodeLayout);
                layout.Append(SDLayoutHelper.EndTableCell());
                layout.Append(SDLayoutHelper.EndTableRow());
            }

            // Setting InnerXml discards whatever the layout object had placed inside ContentTable.
            rootNode.InnerXml = layout.ToString();

            SDLayoutHelper.FixRowHeightProperties(rootNode);
            // Runs after FixRowHeightProperties, so full-height children end with a 100% rowHeight
            // that overrides what that step set.
            this.UpdateRowStylePropertyForFullScreenItems(rootNode);
            this.ReplaceNode(xpath, rootNode, layoutRoot);
        }

        // When the settings put level-1 actions in the layout itself, FloatingActionsTable is
        // removed and nothing else happens. Otherwise each Level1 Action that is not included in a
        // toolbar becomes a row. When no such action exists, the table is emptied, and when the
        // table is missing the built rows are dropped.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            SDPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode floatingActionButtonsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (designerSettings.GenerateLevel1ActionsInLayout)
            {
                if (floatingActionButtonsTable != null)
                    floatingActionButtonsTable.ParentNode.RemoveChild(floatingActionButtonsTable);
                return;
            }

            StringBuilder layout = new StringBuilder();

            foreach (ActionNode actionNode in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                if (actionNode.IsIncludedInToolbar())
                    continue;

                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());
                layout.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
                layout.Append(SDLayoutHelper.EndTableCell());
                layout.Append(SDLayoutHelper.EndTableRow());
            }

            if (floatingActionButtonsTable != null)
                floatingActionButtonsTable.InnerXml = layout.ToString();
        }

        // Removing the table is skipped when it is absent. The caller runs this after content,
        // dialogs and actions are generated.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlsDefinitionTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlsDefinitionTable != null)
                controlsDefinitionTable.ParentNode.RemoveChild(controlsDefinitionTable);
        }

        // Collects the embedded page variable names once and passes them down the recursion.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return this.UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Each EmbeddedPage element yields its variable name prefixed with &, which is the
            // form compared against a data element's attribute value; a variable named X gives &X.
            // Select is deferred, so the names are projected again each time Contains walks them.
            return this.SelectElements("//EmbeddedPage").Select(n => "&"  + (string)n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Returns true when the subtree holds something that needs full height: a grid, or a data
        // element bound to an embedded page variable. A table reports true if any of its children
        // did, so the need propagates up through nested tables, while other elements OR their
        // children's results.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            // A grid always takes the full row height
            if (node.Name == "grid")
                return true;

            if (node.Name == "data" &&
                node.Attributes != null &&
                node.Attributes["attribute"] != null &&
                embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
                return true;

            // Children of a table that need the full height get a 100% row height
            if (node.Name == "table")
            {
                // Inside a table, each direct child gets rowHeight 100% if its subtree needs full
                // height, or pd if it had no rowHeight. An existing rowHeight is kept on children
                // that do not need full height. For example, in a table of two rows where the
                // first holds a grid, the first gets 100% and the second gets pd unless it already
                // had a value.
                bool[] sizeChanges = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode child = node.ChildNodes.Item(i);
                    sizeChanges[i] = this.UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
                    if (child.Attributes["rowHeight"] == null || sizeChanges[i])
                    {
                        // Appending an attribute with a name already present replaces the old one,
                        // so this also overwrites an existing rowHeight on full-height children.
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = sizeChanges[i] ? "100%" : "pd";
                    }
                }
                return System.Linq.Enumerable.Any(sizeChanges, b => b);
            }
            else
            {
                bool anyChanges = false;
                foreach (XmlNode child in node.ChildNodes)
                    anyChanges |= this.UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
                return anyChanges;
            }
        }

        /// <summary>
        /// Gets the definition of the layout object, looked up in the
        /// specified KBModel.
        /// </summary>
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            // A missing reference and one that does not resolve to an SDPanel in the model raise
            // the same error. The panel element is serialized into a new detail element, which
            // becomes the document root.
            KBObjectReference layoutObjectReference = (KBObjectReference)this.LayoutObject;
            if (layoutObjectReference == null)
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

            SDPanel layoutObject = layoutObjectReference.GetKBObject(kBModel) as SDPanel;

            if (layoutObject == null)
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

            XmlDocument layout = new XmlDocument();
            XmlElement detailElement = (XmlElement)layout.CreateElement("detail");
            layoutObject.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.Normal);
            layout.AppendChild(detailElement);
            return layout;
        }

        // Resets the cache so the next LoadCurrentLayouts call rebuilds it.
        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        // Double-checked lock: the cache is built at most once per clear. It comes from this
        // form's own panel, not from the LayoutObject template, and has the same detail-rooted
        // shape as GetLayoutObjectXML.
        private void LoadCurrentLayouts()
        {
            if (currentLayouts == null)
            {
                lock (this)
                {
                    if (currentLayouts == null)
                    {
                        SDPanel layoutObject = this.FormDesignerPart.KBObject as SDPanel;

                        XmlDocument layout = new XmlDocument();
                        XmlElement detailElement = (XmlElement)layout.CreateElement("detail");
                        layoutObject.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.Normal);
                        layout.AppendChild(detailElement);

                        currentLayouts = layout;
                    }
                }
            }
        }

        // Finds the cached layout whose Platform and Orientation both equal those of layoutToFind,
        // with a missing attribute counting as null. A layout without Orientation therefore only
        // matches another layout that also lacks it. The first match in document order is
        // returned, or null when nothing matches.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            String platform;
            String orientation;

            this.LoadCurrentLayouts();

            if (layoutToFind.Attributes["Platform"] != null)
                platform = layoutToFind.Attributes["Platform"].Value;
            else
                platform = null;

            if (layoutToFind.Attributes["Orientation"] != null)
                orientation = layoutToFind.Attributes["Orientation"].Value;
            else
                orientation = null;

            foreach (System.Xml.XmlNode n in this.currentLayouts.SelectNodes("//layout"))
            {
                string tmpOrientation;
                string tmpPlatform;

                if (n.Attributes["Platform"] != null)
                    tmpPlatform = n.Attributes["Platform"].Value;
                else
                    tmpPlatform = null;

                tmpOrientation = n.Attributes["Orientation"] == null ? null : n.Attributes["Orientation"].Value;

                if (orientation == tmpOrientation && platform == tmpPlatform)
                    return n;
            }

            return null;
        }

        // The event is wrapped in Composite and EndComposite. Inherited layout code has its own
        // markers stripped first, so the markers do not nest, and the empty user section follows
        // the inherited code.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb;

            sb = new StringBuilder();
            sb.AppendLine("Composite");
            this.AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        // Generates no code for this macro, while Start still calls it with Do after its user
        // section.
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        // Generates no code for this macro, while Refresh still calls it with Do after its user
        // section.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        // Emits inherited layout code, then the user section, then a Do of the UserRefresh macro
        // under its generated event name.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb;

            sb = new StringBuilder();
            this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        // Same shape as the Refresh event: inherited code, user section, then a Do of the
        // UserStart macro.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb;

            sb = new StringBuilder();
            this.AppendDynamicLayoutStandardCode(sb, "Start", false);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return sb.ToString();
        }

        // Returns null for every method, and KeepUserParameters returns false for every method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // For each LayoutContent element that is a LayoutContentNode, takes its standard source
        // for eventId. Unless that source is empty or whitespace, it appends a blank line and the
        // source framed by //+ and //- lines naming the dynamic layout.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (var node in this.SelectElements(".//LayoutContent"))
            {
                if (!(node is LayoutContentNode))
                    continue;

                LayoutContentNode layoutContent = node as LayoutContentNode;
                var content = layoutContent.GetStandardMethodSource(eventId);

                if (!string.IsNullOrEmpty(content))
                {
                    if (removeCompositeMarker)
                    {
                        // EndComposite is removed before Composite, because removing Composite
                        // first would turn EndComposite into a stray End. Both matches ignore case
                        // and also hit these words inside longer identifiers.
                        content = Regex.Replace(content, @"EndComposite", "", RegexOptions.IgnoreCase);
                        content = Regex.Replace(content, @"Composite", "", RegexOptions.IgnoreCase);
                    }
                }

                if (string.IsNullOrEmpty(content))
                    continue;

                // Checked after marker removal, so source that held only Composite and
                // EndComposite around whitespace is skipped.
                if (string.IsNullOrEmpty(content.Trim()))
                    continue;

                sb.AppendLine();
                // Code inherited form layout [dynamic layout name] start
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                sb.AppendLine(content);
                // Code inherited form layout [dynamic layout name] end
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
            }
        }

        // The two activity list variables are always yielded. start and count, both numeric of
        // length 10, follow if any grid needs paging, and SearchText (varchar 1000) and
        // SearchField (numeric 10) follow if any grid needs search. The three confirmation
        // variables come last, and only when a Conditional confirm action exists.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable v;

            v = new Variable(varPart);
            // ParseInto types v from the named type in the model.
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList", v);
            yield return new FormVariable(v, "ActivityList");

            v = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", v);
            yield return new FormVariable(v, "ActivityListItem");

            // Each Any call below enumerates the lazy projection from GetGridNodes separately.
            var gridNodes = this.GetGridNodes();

            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                v = new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10
                };
                yield return new FormVariable(v, "start");

                v = new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10
                };
                yield return new FormVariable(v, "count");
            }

            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                v = new Variable(varPart)
                {
                    Type = eDBType.VARCHAR,
                    Length = 1000
                };
                yield return new FormVariable(v, "SearchText");

                v = new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10
                };
                yield return new FormVariable(v, "SearchField");
            }

            // yield break ends the sequence here, so the confirmation variables are skipped when
            // no action has Confirm set to Conditional.
            if (!this.ContainsConfirmActions())
                yield break;

            v = new Variable(varPart)
            {
                Type = eDBType.VARCHAR,
                Length = 100
            };
            yield return new FormVariable(v, "ConfirmMessage");

            v = new Variable(varPart)
            {
                Type = eDBType.BOOLEAN
            };
            yield return new FormVariable(v, "ConfirmationRequired");

            v = new Variable(varPart)
            {
                Type = eDBType.BOOLEAN
            };
            yield return new FormVariable(v, "ConfirmResponse");
        }

        private bool ContainsConfirmActions()
        {
            // True when any Action element has Confirm set to Conditional.
            return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Matches both grid kinds anywhere, and the as cast yields null for an element that is
            // not a BaseGridNode.
            return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }

        // Takes object parameters and casts them to XPathExpression and XmlNode. The first node
        // the expression selects under the document is then swapped for newNode in its parent.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

        // Typed overload used by GenerateSDPanelContent; the expression is evaluated relative to
        // xmlNode, and the first match is replaced in its parent.
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
        }
    }
}
