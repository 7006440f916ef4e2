/*
 * Builds the generated layout, event code and variables for a mobile panel from a tree of designer
 * nodes. GetLayout serializes the template panel chosen in LayoutObject and picks a size for each
 * of its layouts. It fills each layout with the children's markup, filter dialogs, floating
 * buttons and action bars, then strips the definitions table, prunes empty rows and appends grid
 * data. The currentLayouts field caches a serialization of the panel being designed; GetLayout
 * clears it at its start and end, and GetCurrentLayoutFromXML loads it on demand in between.
 * Separate generator methods emit Start, ClientStart and Refresh source and declare variables that
 * depend on the grids and actions present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts.SD;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers.Versioning;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts.SD.Variables;
using Artech.Udm.Framework;
using System.Windows.Forms;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Common.Diagnostics;
using Artech.Common.Framework;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

    // Root node of the panel designer; the attributes declare the variables, hidden control and
    // events it owns, and the methods below generate the layout XML, event source and variable
    // declarations for them.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("SearchField", VariableVisibilityType_Enum.Visible, "SearchField", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.Visible, "SearchText", true)]
    [VariableDef("start", VariableVisibilityType_Enum.Visible, "start", true)]
    [VariableDef("count", VariableVisibilityType_Enum.Visible, "count", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Visible, "ConfirmMessage", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Visible, "ConfirmResponse", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Visible, "ConfirmationRequired", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.Visible, "OrderedBy", true)]
    [ControlDef("TableConditionalConfirm",
        ControlType_Enum.SD_HIDDEN, ControlVisibilityType_Enum.SD_VISIBLE, "TableConditionalConfirm",
        true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "ClientStart", false)]
    [MethodDef("UserStart", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_Start'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [MethodDef("UserRefresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_Refresh'", false)]
    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        // Holds a serialization of the panel being designed, under a "detail" root; null means not
        // loaded yet, so LoadCurrentLayouts builds it on the next lookup.
        private XmlDocument currentLayouts;

        public override string InternalCaption
        {
            // An empty or null Title falls back to the base caption, so a panel without a title
            // still shows a caption.
            get { return !string.IsNullOrEmpty(Title) ? Title : base.InternalCaption; }
        }

        [System.ComponentModel.DefaultValue("")]
        [NodePropertyDefinition()]
        public string Title
        {
            // Title and LayoutObject are kept in the node's property bag under their own names
            // rather than in fields.
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [NodePropertyDefinition()]
        public KBObjectReference LayoutObject
        {
            // GetDefaultValue handles this property name and returns the LayoutObject from the
            // designer settings; GetLayoutObjectXML throws when the reference is null or does not
            // resolve to a panel.
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }


        #region IMethodsGenerator Members

        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // Only "LayoutObject" has a resolver; any other property name throws with the name and
            // this node's path in the message.
            if (propertyName == "LayoutObject")
            {
                SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
                value = settings.LayoutObject;
                return true;
            }

            throw new SDPanelDesignerException(
                string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Each enumeration yields six new command instances in this fixed order, three for
            // grids and three for attributes.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }


        public string GetLayout()
        {
            // Clearing here drops any serialization left from an earlier run, so child nodes that
            // call GetCurrentLayoutFromXML during this run see the panel as it is now.
            ClearCurrentLayoutCache();
            XmlDocument layoutDoc = GetLayoutObjectXML(this.FormDesignerPart.Model);
            SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
            // Copies Title into the description of the panel being designed before any layout is
            // generated.
            sdPanel.SetPropertyValue("description", Title);

            // Each layout of the template is sized and then filled in place; all changes go into
            // layoutDoc, which is read back as a whole after the loop.
            foreach (XmlNode childNode in layoutDoc.SelectNodes("//layout"))
            {
                LayoutSize size = GetLayoutSizeFromLayout(childNode);
                this.UpdateLayoutContent(childNode, size);
            }

            StringBuilder grids = new StringBuilder();
            // Returns the inner XML of the "detail" root, that is the sibling layout elements,
            // followed by the data each FreeStyleGrid or LayoutGrid node appends.
            grids.Append(layoutDoc.DocumentElement.InnerXml);
            foreach (BaseGridNode node in this.GetGridNodes())
            {
                node.AppendGridData(grids);
            }
            // Clearing again at the end leaves no cache behind to go stale after later edits.
            ClearCurrentLayoutCache();
            return grids.ToString();
        }

        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {            
            // First looks at the formClass attribute on the layout's direct "table" child; a name
            // of ExtraSmall, Small, Medium or Large maps to the size of the same name.
            string layoutSize = layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;

            switch (layoutSize)
            {
                case "ExtraSmall":
                    return LayoutSize.ExtraSmall;
                case "Small":
                    return LayoutSize.Small;
                case "Medium":
                    return LayoutSize.Medium; 
                case "Large":
                    return LayoutSize.Large;
            }

            // When formClass is missing or unknown, the platform settings Size is used, shifted
            // one step down: with no formClass and Size "Large" the result is Medium, "Small"
            // gives ExtraSmall.
            layoutSize = (string)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

            switch (layoutSize)
            {
                case "Small":
                    return LayoutSize.ExtraSmall;
                case "Medium":
                    return LayoutSize.Small;
                case "Large":
                    return LayoutSize.Medium;
            }
            // Any other Size value, including null, falls back to ExtraSmall.
            return LayoutSize.ExtraSmall;
        }

        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize layoutSize)
        {
            // ContentTable is replaced first; dialogs go into MainContainer, then floating buttons
            // and action bars are added. Removing the definitions table and pruning rows run last,
            // so rows left empty by the earlier steps are caught.
            GenerateSDPanelContent(layoutRoot, layoutSize);
            GenerateDialogs(layoutRoot, layoutSize);
            GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            GenerateActionBars(layoutRoot, layoutSize);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            CleanupEmptyRows(layoutRoot);
        }

        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize layoutSize)
        {
            XmlNode mainContainerTable;
            // Compiling only turns the string back into Expression; the layout must contain a
            // table named MainContainer, or generation stops with an exception.
            XPathExpression xPathExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            mainContainerTable = layoutRoot.SelectSingleNode(xPathExpression.Expression);

            if (mainContainerTable == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

            // Each filter shown on demand renders its own layout XML, which is parsed and imported
            // into this layout's document.
            foreach (FiltersNode filter in SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']"))
            {
                var filterDoc = new XmlDocument();
                filterDoc.LoadXml(filter.GetLayout(layoutSize, layoutRoot));

                XmlNode filterRoot = mainContainerTable.OwnerDocument.ImportNode(filterDoc.DocumentElement, true);
                // AppendChild moves each child out of filterRoot, so taking FirstChild until it is
                // null moves every child in order. The filter's root element itself is dropped.
                while (filterRoot.FirstChild != null)
                {
                    mainContainerTable.AppendChild(filterRoot.FirstChild);
                }
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize layoutSize)
        {
            // Only direct child Actions nodes rendered as a toolbar produce a bar; each one is
            // imported and appended as the last child of the layout.
            foreach (ActionsNode actionBarNode in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string actionBarLayout = actionBarNode.GetLayout(layoutSize, layoutRoot);
                var actionBarDoc = new XmlDocument();
                actionBarDoc.LoadXml(actionBarLayout);
                XmlNode actionBarRoot = layoutRoot.OwnerDocument.ImportNode(actionBarDoc.DocumentElement, true);
                layoutRoot.AppendChild(actionBarRoot);
            }

            // Runs after the toolbars are appended, so the search button can go into a bar created
            // just above.
            AppendSearchActionIfNecessary(layoutRoot, layoutSize);
        }

        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize layoutSize)
        {
            // Only the first grid that asks for a search action gets a button, even if several
            // grids ask.
            var gridNodeWithSearch = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction()); 
            if (gridNodeWithSearch != null)
            {
                // The button goes into the first actionBar anywhere under this layout; with none
                // present, an empty actionBar is created at the end of the layout.
                XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionBar == null)
                {
                    actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBar);
                }

                var searchButtonDoc = new XmlDocument();
                searchButtonDoc.LoadXml(gridNodeWithSearch.GetSearchButtonLayout(layoutRoot, layoutSize));

                XmlNode searchButtonNode = layoutRoot.OwnerDocument.ImportNode(searchButtonDoc.DocumentElement, true);
                actionBar.AppendChild(searchButtonNode);
            }
        }

        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            var deletableRows = new List<XmlNode>();
            // The absolute path "//row" matches rows across the whole owner document, not only
            // under layoutRoot.
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // A row holding any element other than row, cell or table, such as a grid or data
                // element, has content and is kept.
                int nonTableNodes = row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count;
                if (nonTableNodes != 0)
                {
                    continue;
                }

                List<XmlNode> cellTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                // A row of bare structure is deleted unless one of its tables has a controlName.
                // For example, row > cell > table without a name is removed, while row > cell >
                // table controlName="X" stays.
                if (cellTables == null || cellTables.IsEmpty() || cellTables.All(table => table.Attributes["controlName"] == null))
                {
                    deletableRows.Add(row);
                }
            }
            //Remove nodes outside foreach loop
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize layoutSize)
        {
            // The layout must contain a table named ContentTable; its existing children are
            // replaced by the generated rows.
            XPathExpression xPathExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode contentTableRootElt = layoutRoot.SelectSingleNode(xPathExpression.Expression);
            if (contentTableRootElt == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder layout = new StringBuilder();
            // Children that generate layout are visited in tree order; each non-empty result gets
            // its own row and cell, so the panel stacks children vertically in the same order.
            foreach (BaseDesignerNode child in this.Children)
            {
                string childLayout = String.Empty;
                if (child is ISDLayoutGenerator)
                {
                    childLayout = ((ISDLayoutGenerator)child).GetLayout(layoutSize, layoutRoot);
                    if (!string.IsNullOrEmpty(childLayout))
                    {
                        layout.Append(SDLayoutHelper.BeginTableRow());
                        layout.Append(SDLayoutHelper.BeginTableCell());
                        layout.Append(childLayout);
                        layout.Append(SDLayoutHelper.EndTableCell());
                        layout.Append(SDLayoutHelper.EndTableRow());
                    }
                }
            }

            // Assigning InnerXml parses the built markup and discards whatever the template placed
            // in ContentTable.
            contentTableRootElt.InnerXml = layout.ToString();

            // Row heights are adjusted using the scroll height of each grid that has a fixed one,
            // keyed by grid control name.
            Helpers.SDLayoutHelper.FixRowHeightProperties(contentTableRootElt, GetGridScrollHeightMap());

            // Rows that hold full-screen grids, embedded pages or tabs are then set to grow to
            // 100%.
            UpdateRowStylePropertyForFullScreenItems(contentTableRootElt);

            this.ReplaceNode(xPathExpression, contentTableRootElt, layoutRoot);
        }

        /// <summary>
        /// Creates a mapping between the control name of a grid to its scoll height property value.
        /// </summary>
        internal Dictionary<String, String> GetGridScrollHeightMap()
        {
            // Grids with no scroll height or "100%" are left out; "100%" grids are handled by
            // GetFullscreenGrids. A grid with ScrollHeight "300" gives one entry from its control
            // name to "300", and two grids with the same control name would make ToDictionary
            // throw.
            return GetGridNodes().Where(grid => !String.IsNullOrEmpty(grid.ScrollHeight) && (grid.ScrollHeight != "100%"))
                .ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
        }

        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode layoutFloatingActionTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            // When level 1 actions are generated inside the layout, the floating table is removed
            // from the template and nothing else is done.
            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (layoutFloatingActionTable != null)
                {
                    layoutFloatingActionTable.ParentNode.RemoveChild(layoutFloatingActionTable);
                }
                return;
            }

            StringBuilder layoutFloatingActionTableLayout = new StringBuilder();

            // Each level 1 action outside a toolbar becomes one row and cell in the floating
            // table, in document order.
            foreach (ActionNode floatingAction in base.SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
            {
                var actionNode = floatingAction as ActionNode;
                //Generate only the actions that are not included in a Toolbar
                if (!actionNode.IsIncludedInToolbar())
                {
                    layoutFloatingActionTableLayout.Append(SDLayoutHelper.BeginTableRow());
                    layoutFloatingActionTableLayout.Append(SDLayoutHelper.BeginTableCell());
                    layoutFloatingActionTableLayout.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
                    layoutFloatingActionTableLayout.Append(SDLayoutHelper.EndTableCell());
                    layoutFloatingActionTableLayout.Append(SDLayoutHelper.EndTableRow());
                }
            }

            // With no actions the table is emptied. A template without this table keeps nothing of
            // the built markup.
            if (layoutFloatingActionTable != null)
            {
                layoutFloatingActionTable.InnerXml = layoutFloatingActionTableLayout.ToString();
            }
        }

        private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
        {
            // The definitions table only holds control definitions for the designer and is not
            // part of the generated layout.
            var controlDefinitionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

            //There is no table in the layout where to generate the controls definition, just return and do nothing
            if (controlDefinitionsTable != null)
            {
                //Remove the controls definitions table
                controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
            }
        }

        //When a full screen grid or an embedded page is present inside one the layout rows, we need to enable that
        //row to automatically grow in height so that it can fill out the screen. This is done by forcing the row
        //height to be 100% rather than the default of the SD Panel framework.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            // Collects embedded page variable names and full-screen grid names once and then walks
            // the subtree.
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
        }

        private IEnumerable<string> GetFullscreenGrids()
        {
            // Grids whose scroll height is exactly "100%" are full screen; they are named by the
            // control name for their "Grid" id.
            return GetGridNodes().Where(g => (g.ScrollHeight == "100%")).Select(grid => (string)grid.GetControlNameFromId("Grid"));
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Names get a leading "&" because they are compared with the attribute value on data
            // elements in the layout.
            return base.SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + (string)n.GetVariableNameFromId("EmbeddedPage"));
        }

        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<String> fullscreenGrids)
        {
            // Returns whether this subtree holds a full-screen item: a grid whose controlName is
            // in the list, or a data element bound to an embedded page variable.
            if (node.Name == "grid")
            {
                return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
            }
            else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }
            else if (node.Name == "table")
            {
                // For a table, every child is checked first; a child with a full-screen item gets
                // rowHeight "100%", overwriting any value, and a child without rowHeight gets
                // "pd". For example, two rows where only the first holds full-screen grid "Grid1"
                // end as "100%" and "pd", and a row already set to "50" keeps it.
                bool[] childrenShouldHaveRowHeight100Percent = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode child = node.ChildNodes.Item(i);
                    childrenShouldHaveRowHeight100Percent[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
                    if ((child.Attributes["rowHeight"] == null) || childrenShouldHaveRowHeight100Percent[i])
                    {
                        // Appending an attribute named like an existing one replaces it, so this
                        // sets or overwrites rowHeight.
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = childrenShouldHaveRowHeight100Percent[i] ? "100%" : "pd";
                    }
                }
                // A table reports full screen when any of its children does, so the 100% height
                // spreads up through the enclosing tables and rows.
                return childrenShouldHaveRowHeight100Percent.Any(b => b);
            }
            else
            {
                bool result = false;
                // Any tab element counts as full screen, whatever it holds; other elements count
                // when any descendant does.
                if (node.Name == "tab")
                {
                    result = true;
                }
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // The loop does not stop at the first match, so every nested table in the
                    // subtree is still visited and gets its row heights set.
                    result |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
                }
                return result;
            }

        }

        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            // Reads the template panel chosen in LayoutObject, not the panel being designed.
            KBObjectReference layoutReference = this.LayoutObject;
            if (layoutReference == null)
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

            SDPanel layoutObject = layoutReference.GetKBObject(kBModel) as SDPanel;
            if (layoutObject == null)
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

            XmlDocument result = new XmlDocument();
            XmlElement node = (XmlElement)result.CreateElement("detail");
            // The template's panel element is written in full under a new "detail" root, so the
            // template object itself is not changed by the edits made to this copy.
            layoutObject.PatternPart.PanelElement.ToXml(node, SerializationFormat.Full);

            result.AppendChild(node);

            return result;
        }

        private void ClearCurrentLayoutCache()
        {
            this.currentLayouts = null;
        }

        private void LoadCurrentLayouts()
        {
            if (this.currentLayouts == null)
            {
                // Double-checked under a lock on this node: the second null test stops a second
                // thread from building the document again after the first one finished.
                lock (this)
                {
                    if (this.currentLayouts == null)
                    {
                        // Serializes the panel being designed in the same way GetLayoutObjectXML
                        // serializes the template, so both documents use the same layout elements
                        // and attributes.
                        SDPanel layoutObject = this.FormDesignerPart.KBObject as SDPanel;
                        XmlDocument newCurrentLayout = new XmlDocument();
                        XmlElement detailNode = (XmlElement)newCurrentLayout.CreateElement("detail");
                        layoutObject.PatternPart.PanelElement.ToXml(detailNode, SerializationFormat.Full);

                        newCurrentLayout.AppendChild(detailNode);

                        this.currentLayouts = newCurrentLayout;
                    }
                }
            }
        }

        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            // Loads the cache on first use; it lasts until ClearCurrentLayoutCache runs.
            this.LoadCurrentLayouts();

            // Platform and Orientation must both match exactly, with a missing attribute matching
            // only a missing one. A layout to find with Platform but no Orientation matches a
            // current layout with the same Platform and no Orientation, and not one that has an
            // Orientation.
            string platformToFind = (string)layoutToFind.Attributes["Platform"]?.Value;
            string orientationToFind = (string)layoutToFind.Attributes["Orientation"]?.Value;

            foreach (XmlNode layout in this.currentLayouts.SelectNodes("//layout"))
            {
                string platformFound = layout.Attributes["Platform"]?.Value;
                string orientationFound = (layout.Attributes["Orientation"] == null ? null : (string)layout.Attributes["Orientation"].Value);

                if ((platformFound == platformToFind) && (orientationFound == orientationToFind))
                {
                    return layout;
                }
            }

            // The first match in document order wins; null means the panel being designed has no
            // layout for that platform and orientation.
            return null;
        }

        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            // Wraps the whole event in a single Composite block; passing true strips the markers
            // from the inherited code so no block sits inside another.
            sb.AppendLine("Composite");

            AppendDynamicLayoutStandardCode(sb, "ClientStart", true); //Remove the composite markers from here.

            var helper = new UserMethodGeneratorHelper("ClientStart");
            // Leaves an empty user section between the markers for code the user adds; unlike
            // Start and Refresh, no subroutine call follows.
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            // The U_Start and U_Refresh subroutines get an empty generated body; Start and Refresh
            // end with a call to them.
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
            StringBuilder sb = new StringBuilder();
            // Code inherited from layouts comes first, then the user section, then the call to the
            // UserRefresh subroutine.
            AppendDynamicLayoutStandardCode(sb, "Refresh", false);
            var helper = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());

            // The event name for the UserRefresh id is used, so the call matches the subroutine
            // name declared for that method.
            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            // Start follows the same order as Refresh and ends with a call to the UserStart
            // subroutine.
            AppendDynamicLayoutStandardCode(sb, "Start", false);
            var helper = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
            return sb.ToString();
        }

        #region IMethodsGenerator Members

        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            // No parameters are generated for any method, and user parameters are not kept.
            return null;
        }

        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            LayoutContentNode layoutContentNode;
            // Gathers the standard code each LayoutContent node supplies for the event, one block
            // per node in document order.
            foreach (var node in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                if (node is LayoutContentNode)
                {
                    layoutContentNode = node as LayoutContentNode;

                    string eventCode = layoutContentNode.GetStandardMethodSource(eventId);
                    if (removeCompositeMarker && !string.IsNullOrEmpty(eventCode))
                    {
                        String pattern = "Composite";
                        // "EndComposite" is removed before "Composite" because removing
                        // "Composite" first would leave a stray "End". Both removals ignore case
                        // and hit every occurrence.
                        eventCode = System.Text.RegularExpressions.Regex.Replace(eventCode, "EndComposite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        eventCode = System.Text.RegularExpressions.Regex.Replace(eventCode, pattern, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                    // Code that is empty or only whitespace adds nothing, not even the marker
                    // comments.
                    if (!string.IsNullOrWhiteSpace(eventCode))
                    {
                        sb.AppendLine();
                        // The start and end comment lines name the layout the code came from, so
                        // each inherited block can be found in the event.
                        sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                        sb.AppendLine(eventCode);
                        sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    }
                }
            }

        }

        #region IMethodsGenerator Members


        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The activity list variables are always declared; their types are set by parsing the
            // type names into each variable.
            Variable pActivityList = new Variable(varPart);
            bool success = DataType.ParseInto(varPart.Model, "K2BActivityList", pActivityList);
            yield return new FormVariable(pActivityList, "ActivityList");

            pActivityList = new Variable(varPart);
            success = DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", pActivityList);
            yield return new FormVariable(pActivityList, "ActivityListItem");

            // The list is built lazily, so the grids are looked up only when a caller enumerates
            // past the first two variables.
            IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

            // Paging variables start and count, numeric length 10, are declared only when some
            // grid needs paging.
            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                Variable pInt10 = new Variable(varPart);
                pInt10.Type = eDBType.NUMERIC;
                pInt10.Length = 10;
                yield return new FormVariable(pInt10, "start");

                pInt10 = new Variable(varPart);
                pInt10.Type = eDBType.NUMERIC;
                pInt10.Length = 10;
                yield return new FormVariable(pInt10, "count");
            }

            // Search variables are declared only when some grid needs search: SearchText as
            // varchar 1000 and SearchField as numeric 10.
            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                Variable pString1000 = new Variable(varPart);
                pString1000.Type = eDBType.VARCHAR;
                pString1000.Length = 1000;
                yield return new FormVariable(pString1000, "SearchText");

                Variable pInt10 = new Variable(varPart);
                pInt10.Type = eDBType.NUMERIC;
                pInt10.Length = 10;
                yield return new FormVariable(pInt10, "SearchField");
            }

            // The three confirmation variables, a 100-character message and two booleans, are
            // declared only when some action asks for conditional confirmation.
            if (ContainsConfirmActions())
            {
                Variable pString100 = new Variable(varPart);
                pString100.Type = eDBType.VARCHAR;
                pString100.Length = 100;
                yield return new FormVariable(pString100, "ConfirmMessage");

                Variable pStringConfirmRequered = new Variable(varPart);
                pStringConfirmRequered.Type = eDBType.Boolean;
                yield return new FormVariable(pStringConfirmRequered, "ConfirmationRequired");

                Variable pStringBoolean = new Variable(varPart);
                pStringBoolean.Type = eDBType.Boolean;
                yield return new FormVariable(pStringBoolean, "ConfirmResponse");
            }
        }

        #endregion

        private bool ContainsConfirmActions()
        {
            //Check for an action with conditional confirmation
            return !this.SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]").IsEmpty();
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Both free style grids and layout grids are treated as grid nodes by the layout,
            // variable and height code above.
            return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 0x51B1;
        }

        #region Private methods


        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            // Takes object arguments and casts them, so arguments of another type throw an invalid
            // cast exception. When the expression matches nothing, the lookup returns null and the
            // replace call throws.
            XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }
        #endregion
    }
}
