/*
 * Builds the layout XML and generated event code for a panel root node. GetLayout serializes the
 * panel of the referenced layout object into a detail document and sizes each layout element. It
 * then fills the content table from the children and adds on-demand filter dialogs, floating
 * buttons and toolbars. Next it drops the controls definitions table and prunes empty rows, and
 * grid nodes append their own data after the XML. A cached copy of the edited object's own
 * layouts, cleared at the start and end of GetLayout, lets GetCurrentLayoutFromXML match layouts
 * by platform and orientation. The event generators weave in standard code from layout content
 * nodes, and GetVariables emits the variables that grids and conditional confirmations need.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using System.Xml;
using System.ComponentModel;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Diagnostics;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Converter;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen;

using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Declares the variables, the table control and the event methods this root contributes; the
    // ids here are the names GetVariables yields through nameof and the ids the
    // BaseDesignerNodeMethodImplementer attributes below bind to; note the OrderBy id maps to a
    // variable named OrderedBy.
    [
    VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true),
    VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true),
    VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true),
    VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true),
    ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true),
    MethodDef("Start", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "Start", false),
    MethodDef("ClientStart", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "ClientStart", false),
    MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_Refresh'", false),
    MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_Start'", false),
    MethodDef("Refresh", MethodType_Enum.Embedded, MethodVisibilityType_Enum.Private, "Refresh", false),
    NodeDefinition("SDPanel", false/*is external*/, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title"),
    VariableDef("SearchField", VariableVisibilityType_Enum.Private, "SearchField", true),
    VariableDef("count", VariableVisibilityType_Enum.Private, "count", true),
    VariableDef("OrderBy", VariableVisibilityType_Enum.Private, "OrderedBy", true),
    VariableDef("SearchText", VariableVisibilityType_Enum.Private, "SearchText", true),
    VariableDef("start", VariableVisibilityType_Enum.Private, "start", true),
    VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Private, "ConfirmResponse", true)
    ]
    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        // An empty or null Title falls back to the base caption, so an untitled panel still shows
        // a caption.
        public override string InternalCaption => string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;

        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get => GetPropertyValue<string>(nameof(Title));
            set => SetPropertyValue(nameof(Title), value);
        }

        // Its default is resolved through GetDefaultValue below, which reads it from the designer
        // settings.
        [BaseDesignerNodeDefaultValueResolver(nameof(OnParentChange))]
        [KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel))]
        [NodePropertyDefinition]
        public KBObjectReference LayoutObject
        {
            get => GetPropertyValue<KBObjectReference>(nameof(LayoutObject));
            set => SetPropertyValue(nameof(LayoutObject), value);
        }

        // Only LayoutObject has a default here, taken from the panel designer settings of the form
        // part; any other property name throws, with the name and this node's path in the message.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == nameof(LayoutObject))
            {
                value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }

            throw new SDPanelDesignerException(
                string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }



        // Offers six commands that add grids or attributes from a transaction, a data provider or
        // an SDT, yielded lazily in this order.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();

        }

        public string GetLayout()
        {
            // Dropping the cache here makes GetCurrentLayoutFromXML, reached while children build
            // their layouts, reload from the object's present state instead of a copy from an
            // earlier call.
            ClearCurrentLayoutCache();

            // The template comes from the referenced LayoutObject, not from the edited object; it
            // throws if that reference is missing or does not resolve to a panel.
            XmlDocument layouts = GetLayoutObjectXML(((KBObjectPart)FormDesignerPart).Model);

            (((KBObjectPart)FormDesignerPart).KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).SetPropertyValue("description", Title);

            // Each layout element is sized and filled on its own, so a document with several
            // layouts gets content generated once per size.
            foreach (XmlNode node in layouts.SelectNodes("//layout"))
            {
                Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s = GetLayoutSizeFromLayout(node);
                UpdateLayoutContent(node, s);
            }

            StringBuilder dynLayouts = new StringBuilder();
            // Only the inner XML of the detail root is kept, so the result is a bare run of layout
            // elements followed by whatever each grid appends.
            string layoutsStr = layouts.DocumentElement.InnerXml;
            dynLayouts.Append(layoutsStr);

            foreach (BaseGridNode gridNode in GetGridNodes())
            {
                gridNode.AppendGridData(dynLayouts);
            }

            // Cleared again so no copy outlives this call.
            ClearCurrentLayoutCache();

            return dynLayouts.ToString();
        }

        // First reads formClass on the layout's direct table child, which must exist with that
        // attribute; any of the four known names maps straight across. Otherwise the platform
        // settings Size is used one step smaller, for example Large gives Medium and Small gives
        // ExtraSmall; anything else gives ExtraSmall.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            String screenSize = (string)layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            switch (screenSize)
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
            screenSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, ((KBObjectPart)FormDesignerPart).Model).Size;
            switch (screenSize)
            {
                case "Small":
                    return LayoutSize.ExtraSmall;
                case "Medium":
                    return LayoutSize.Small;
                case "Large":
                    return LayoutSize.Medium;
            }
            return LayoutSize.ExtraSmall;
        }


        // Content is generated first because it replaces the ContentTable; dialogs, floating
        // buttons and toolbars then add to the tree, and the control definitions removal and
        // empty-row cleanup run last so they see the finished content.
        private void UpdateLayoutContent(XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
        {
            this.GenerateSDPanelContent(layoutRoot, s);
            this.GenerateDialogs(layoutRoot, s);
            this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            this.GenerateActionBars(layoutRoot, s);

            RemoveControlDefinitionsFromLayout(layoutRoot);
            CleanupEmptyRows(layoutRoot);
        }
    
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the expression string of the compiled path is used, for the lookup below.
            XPathExpression mc = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode mainContainerTable = (XmlNode)layoutRoot.SelectSingleNode(mc.Expression);

            // Dialogs are appended into MainContainer, so a layout without it cannot be generated.
            if (mainContainerTable == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);
            }

            // The path starts at the root, so OnDemand filter nodes anywhere in the tree are
            // included, each rendered for the current size.
            foreach (FiltersNode filtersNode in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument filterModalDoc = new XmlDocument();
                filterModalDoc.LoadXml(filtersNode.GetLayout(s, layoutRoot));
                // The filter layout is parsed in its own document and must be imported before it
                // can be appended here.
                XmlNode filterModalNode = mainContainerTable.OwnerDocument.ImportNode(filterModalDoc.DocumentElement, true);

                // Only the first child of the returned root is moved into MainContainer; the
                // wrapper element and any further children are dropped.
                if (filterModalNode.FirstChild != null)
                {
                    mainContainerTable.AppendChild(filterModalNode.FirstChild);
                }
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only ActionsNode children rendered as Toolbar become action bars; each is appended
            // as its own element at the layout root, after any bars already there.
            IEnumerable<ActionsNode> actionBars = this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar);

            foreach (ActionsNode actionBarNode in actionBars)
            {
                String actionBarCode = actionBarNode.GetLayout(s, layoutRoot);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(actionBarCode);
                XmlNode actionBar = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);

                layoutRoot.AppendChild(actionBar);
            }
            // Runs after the toolbars so the search button can join the first bar instead of
            // always creating one.
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        // Uses only the first grid that asks for a search action, so at most one search button is
        // added per layout.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode grid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

            if (grid == null)
                return;

            // The first actionBar anywhere under this layout receives the button, which may be one
            // of the toolbars just added.
            XmlNode actionBarInLayout = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
            if (actionBarInLayout == null) // No toolbar actions were defined, let´s create one for us...
            {
                actionBarInLayout = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                layoutRoot.AppendChild(actionBarInLayout);
            }

            XmlDocument doc = new XmlDocument();
            // The grid renders the button for this layout and size; the parsed result is imported
            // because it belongs to another document.
            doc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
            XmlNode searchActionLayout = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
            actionBarInLayout.AppendChild(searchActionLayout);
        }

        // The //row path searches the whole owner document, so rows of every layout element are
        // examined. A row goes when its subtree holds only rows, cells and tables and none of
        // those tables has a controlName. For example, row, cell, table without controlName is
        // deleted, while row, cell, table controlName="X" is kept.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> deletableRows = new List<XmlNode>();
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // Any descendant other than row, cell or table, such as a data or grid element,
                // counts as content and keeps the row.
                bool emptyNonTableElements = row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0;
                if (!emptyNonTableElements)
                    continue;

                // A row with no nested table at all falls through to deletion; one with tables is
                // kept unless every table lacks controlName.
                List<XmlNode> tablesContained = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                if ((tablesContained != null) &&
                     tablesContained.Count() != 0 &&
                     !tablesContained.All(table => 
                     {
                         XmlAttributeCollection attributes = table.Attributes;
                         return attributes["controlName"] == null;
                     }))
                {
                    continue;
                }

                deletableRows.Add(row);
            }

            // Rows are removed only after the scan, so the node list being walked is not changed
            // while it is read.
            deletableRows.ForEach(deletableRow => { deletableRow.ParentNode.RemoveChild(deletableRow); });
        }
        
        // Every ISDLayoutGenerator child that returns a non-empty layout gets its own row and
        // cell, in child order, and the result replaces all prior content of ContentTable; it
        // throws if that table is missing.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression content = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode contentTable = (XmlNode)layoutRoot.SelectSingleNode(content.Expression);

            if (contentTable == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder contentBuilder = new StringBuilder();

            foreach (BaseDesignerNode child in Children)
            {
                if (child is ISDLayoutGenerator)
                {
                    String layout = ((ISDLayoutGenerator)child).GetLayout(s, layoutRoot);

                    if (!string.IsNullOrEmpty(layout))
                    {
                        contentBuilder.Append(SDLayoutHelper.BeginTableRow());
                        contentBuilder.Append(SDLayoutHelper.BeginTableCell());

                        contentBuilder.Append(layout);

                        contentBuilder.Append(SDLayoutHelper.EndTableCell());
                        contentBuilder.Append(SDLayoutHelper.EndTableRow());
                    }
                }
            }

            contentTable.InnerXml = contentBuilder.ToString();

            // Row heights are set after the new XML is in place, first by the layout helper, then
            // for grid and embedded page rows.
            SDLayoutHelper.FixRowHeightProperties(contentTable);
            UpdateRowStylePropertyForFullScreenItems(contentTable);
            ReplaceNode(content, contentTable, layoutRoot);
        }



        // When the settings put level 1 actions in the layout, the floating table is removed and
        // no floating buttons are made. Otherwise each level 1 action not shown in the toolbar
        // gets its own row and cell; without a FloatingActionsTable the built content is
        // discarded.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            StringBuilder floatingContentBuilder = new StringBuilder();

            SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode floatingActions = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (floatingActions != null)
                    floatingActions.ParentNode.RemoveChild(floatingActions);
                return;
            }

            var floatingButtons = this.SelectElements("//Action[@ButtonType=\"Level1\"]");

            foreach (ActionNode floatingNode in floatingButtons)
            {
                if (floatingNode.IsIncludedInToolbar())
                    continue;

                floatingContentBuilder.Append(SDLayoutHelper.BeginTableRow());
                floatingContentBuilder.Append(SDLayoutHelper.BeginTableCell());
                floatingContentBuilder.Append(floatingNode.GetLayoutForButtonAction(layoutRoot));
                floatingContentBuilder.Append(SDLayoutHelper.EndTableCell());
                floatingContentBuilder.Append(SDLayoutHelper.EndTableRow());
            }

            if (floatingActions != null)
                floatingActions.InnerXml = floatingContentBuilder.ToString();
        }

        //automatically remove the controls definitions table
        private static void RemoveControlDefinitionsFromLayout(Object layoutRoot)
        {
            // Only the first matching table is removed; the argument is typed as Object and cast
            // to XmlNode.
            XmlNode controlDefTable = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlDefTable != null)
                controlDefTable.ParentNode.RemoveChild(controlDefTable);
        }

        // Collects the embedded page variable names once and passes them down the recursion.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Each name gets a leading ampersand so it can be compared with data attribute values,
            // e.g. an EmbeddedPage variable Page1 becomes &Page1.
            return SelectElements("//EmbeddedPage").Select(n => String.Format("&{0}", n.GetVariableNameFromId("EmbeddedPage")));
        }

        // Returns true when the subtree holds a grid or a data element bound to an embedded page
        // variable; recursion stops at a grid. Children of a table get rowHeight "100%" when their
        // subtree had such an item, else "pd" only if they had none. Example: rows A with a grid
        // and B with rowHeight="50" end as 100% and 50.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            if (node.Name == "grid")
            {
                return true;
            }
            else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }
            else if (node.Name == "table")
            {
                bool[] gridFound = new bool[node.ChildNodes.Count];

                for (int index = 0; index < node.ChildNodes.Count; index++)
                {
                    XmlNode currentChild = node.ChildNodes.Item(index);

                    gridFound[index] = UpdateRowStylePropertyForFullScreenItems(currentChild, embeddedPagesVariableNames);

                    //If the row style was specified with a different value it will not be changed
                    if (currentChild.Attributes["rowHeight"] == null || gridFound[index])
                    {
                        // Appending a same-named attribute replaces an existing one, so a row
                        // holding a full-screen item is forced to 100% even if it had another
                        // height.
                        currentChild.Attributes.Append(currentChild.OwnerDocument.CreateAttribute("rowHeight"));
                        currentChild.Attributes["rowHeight"].Value = gridFound[index] ? "100%" : "pd";
                    }
                }

                // A table reports true if any child did, so an outer row around it also becomes
                // 100%.
                return gridFound.Any(b => b);
            }
            else
            {
                // Other elements are passed through: every child is visited so nested tables are
                // still updated, and the results are ORed.
                bool foundIndications = false;

                foreach (XmlNode child in node.ChildNodes)
                {
                    foundIndications |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
                }
                return foundIndications;
            }
        }

        // Both a null reference and one that does not resolve to a panel throw the same message;
        // the panel element is serialized in XEV3 format under a new detail root.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference AssociateKBObject = this.LayoutObject;

            if (AssociateKBObject == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
            }

            GarmeLin.WorkWithDevices.Objects.SDPanel associatedPattern = AssociateKBObject.GetKBObject(kBModel) as GarmeLin.WorkWithDevices.Objects.SDPanel;

            if (associatedPattern == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
            }

            XmlDocument Layouts = new XmlDocument();
            XmlElement detailElement = (XmlElement)Layouts.CreateElement("detail");
            associatedPattern.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.XEV3);

            Layouts.AppendChild(detailElement);
            return Layouts;
        }

        private void ClearCurrentLayoutCache()
        {
            // Forces the next LoadCurrentLayouts call to rebuild.
            currentLayouts = null;
        }

        // Double-checked locking on this instance builds the cache once; unlike GetLayoutObjectXML
        // it serializes the edited object's own panel.
        private void LoadCurrentLayouts()
        {
            if (currentLayouts != null)
                return;

            lock (this)
            {
                if (currentLayouts == null)
                {
                    GarmeLin.WorkWithDevices.Objects.SDPanel pattern = ((KBObjectPart)this.FormDesignerPart).KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
                    XmlDocument layouts = new XmlDocument();
                    XmlElement detailElement = (XmlElement)layouts.CreateElement("detail");
                    pattern.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.XEV3);
                    layouts.AppendChild(detailElement);
                    currentLayouts = layouts;
                }
            }
        }

        // Returns the first cached layout whose Platform and Orientation both equal those of the
        // given node, an absent attribute counting as null on either side; for example
        // Platform="A" with no Orientation matches only a layout with Platform="A" and no
        // Orientation. Returns null when none matches.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            //Bring the correct one from the layouts file
            XmlNode currentLayout;

            LoadCurrentLayouts();
            string platform = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;
            string orientation = layoutToFind.Attributes["Orientation"] != null ? (string)layoutToFind.Attributes["Orientation"].Value : null;

            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                string curPlatform = layout.Attributes["Platform"] != null ? (string)layout.Attributes["Platform"].Value : null;
                string curOrientation = layout.Attributes["Orientation"] != null ? (string)layout.Attributes["Orientation"].Value : null;

                if (curPlatform == platform && curOrientation == orientation)
                {
                    currentLayout = layout;
                    return currentLayout;
                }
            }

            return null;
        }

        // The body is wrapped in Composite and EndComposite, so markers are stripped from
        // inherited code to avoid nesting them.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");
            AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        // The user start event gets no generated body.
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            string result = string.Empty;
            return result;
        }

        // The user refresh event gets no generated body.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            string result = string.Empty;
            return result;
        }

        // Inherited layout code comes first, then an empty user section, then a call to the
        // UserRefresh event under its generated name.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Refresh");
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        // Same shape as Refresh, ending with a call to the UserStart event.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Start");
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return sb.ToString();
        }

        // None of these generated methods declares parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters a user typed on these methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #region Private
        // Gathers, for each LayoutContentNode, the standard code it supplies for the event,
        // wrapped in start and end marker comments naming its dynamic layout; elements of another
        // type are skipped.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, String eventId, bool removeCompositeMarker = false)
        {
            foreach (BaseDesignerNode node in SelectElements(".//LayoutContent"))
            {
                if (!(node is LayoutContentNode))
                    continue;

                LayoutContentNode layoutContentNode = (LayoutContentNode)node;
                String standardCode = layoutContentNode.GetStandardMethodSource(eventId);

                if (removeCompositeMarker && !string.IsNullOrEmpty(standardCode))
                {
                    // EndComposite is removed before Composite because the shorter match would
                    // otherwise leave a stray End behind.
                    standardCode = Regex.Replace(standardCode, "EndComposite", "", RegexOptions.IgnoreCase);
                    standardCode = Regex.Replace(standardCode, "Composite", "", RegexOptions.IgnoreCase);
                }

                // Code that is empty or only whitespace, including what is left after marker
                // removal, adds nothing, not even the markers.
                if (string.IsNullOrEmpty(standardCode) || string.IsNullOrEmpty(standardCode.Trim()))
                    continue;

                sb.AppendLine();
                sb.AppendLine($"//+ Code inherited form layout {layoutContentNode.DynamicLayout.GetName(((KBObjectPart)this.FormDesignerPart).Model)} start");
                sb.AppendLine(standardCode);
                sb.AppendLine($"//- Code inherited form layout {layoutContentNode.DynamicLayout.GetName(((KBObjectPart)this.FormDesignerPart).Model)} end");
            }
        }
        #endregion

        // ActivityList and its item are always yielded, typed by parsing the named data types.
        // Paging start and count, numeric length 10, come only if some grid requires paging.
        // SearchText, character 1000, and SearchField, numeric 10, come only if some grid requires
        // search. The three confirmation variables come only when a conditional confirm action
        // exists.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Jalnora.Genexus.Common.Variable ActivityList = new Jalnora.Genexus.Common.Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList", ActivityList);
            yield return new FormVariable(ActivityList, nameof(ActivityList));

            Jalnora.Genexus.Common.Variable ActivityListItem = new Jalnora.Genexus.Common.Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", ActivityListItem);
            yield return new FormVariable(ActivityListItem, nameof(ActivityListItem));

            IEnumerable<BaseGridNode> gridContainers = GetGridNodes();

            // The grid sequence is lazy, so each Any call here re-runs the element selection.
            if (gridContainers.Any(grid => grid.RequiresPagingVariables()))
            {
                Jalnora.Genexus.Common.Variable start = new Jalnora.Genexus.Common.Variable(varPart);
                start.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                start.Length = 10;
                yield return new FormVariable(start, nameof(start));

                Jalnora.Genexus.Common.Variable count = new Jalnora.Genexus.Common.Variable(varPart);
                count.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                count.Length = 10;
                yield return new FormVariable(count, nameof(count));
            }

            if (gridContainers.Any(grid => grid.RequiresSearchVariables()))
            {
                Jalnora.Genexus.Common.Variable SearchText = new Jalnora.Genexus.Common.Variable(varPart);
                SearchText.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
                SearchText.Length = 1000;
                yield return new FormVariable(SearchText, nameof(SearchText));

                Jalnora.Genexus.Common.Variable SearchField = new Jalnora.Genexus.Common.Variable(varPart);
                SearchField.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                SearchField.Length = 10;
                yield return new FormVariable(SearchField, nameof(SearchField));
            }

            // Dialogs required variables
            if (ContainsConfirmActions())
            {
                Jalnora.Genexus.Common.Variable ConfirmMessage = new Jalnora.Genexus.Common.Variable(varPart);
                ConfirmMessage.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
                ConfirmMessage.Length = 100;
                yield return new FormVariable(ConfirmMessage, nameof(ConfirmMessage));

                Jalnora.Genexus.Common.Variable ConfirmationRequired = new Jalnora.Genexus.Common.Variable(varPart);
                ConfirmationRequired.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(ConfirmationRequired, nameof(ConfirmationRequired));

                Jalnora.Genexus.Common.Variable ConfirmResponse = new Jalnora.Genexus.Common.Variable(varPart);
                ConfirmResponse.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(ConfirmResponse, nameof (ConfirmResponse));
            }
        }

        #region Conditional Confirmation
        // True when at least one Action anywhere in the tree has Confirm set to Conditional.
        private bool ContainsConfirmActions()
        {
            return !SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
        }
        #endregion

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Both grid element kinds anywhere in the tree are returned, cast with as.
            return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        // Returns a fixed help page id.
        public override int GetHelpPageId()
        {
            return 20913;
        }

        #region NodeReplacement
        // Replaces the first match of the expression under the given document with newNode; the
        // arguments arrive as Object and are cast, and the match must exist and have a parent.
        internal static void ReplaceNode(Object nodeToReplaceXPathExpresison, Object newNode, Object webPanelDocument)
        {
            XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);

            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

        // Typed overload with the same rule: the first match is swapped in place for newNode.
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }
        #endregion
    }
}
