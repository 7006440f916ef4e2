/*
 * Builds the serialized layout of an SDPanel form node, along with the event code and variables
 * that layout needs. GetLayout loads the panel referenced by LayoutObject as XML and rewrites each
 * layout element in place through UpdateLayoutContent: content table, on-demand filter dialogs,
 * floating buttons, toolbars, search action, then cleanup. It returns the root's inner XML
 * followed by each grid's data. A separate cache, currentLayouts, holds the form's own panel XML
 * for GetCurrentLayoutFromXML; GetLayout clears it at its start and end. The Start, Refresh and
 * ClientStart generators merge code inherited from LayoutContent nodes with an empty user section,
 * and GetVariables yields the variables the class attributes declare, most of them only when some
 * grid or action needs them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Text.RegularExpressions;
using System.Xml.XPath;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The VariableDef names match the names yielded by GetVariables, and the MethodDef ids match
	// the BaseDesignerNodeMethodImplementer ids on the generator methods below, so renaming one
	// side needs the same change on the other.
	[VariableDef("count", VariableVisibilityType_Enum.Public, "count", true)]
	[MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy", true)]
	[MethodDef("ClientStart", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "ClientStart", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Cell, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("UserStart", MethodType_Enum.UserControlled, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[VariableDef("start", VariableVisibilityType_Enum.Public, "start", true)]
	[MethodDef("UserRefresh", MethodType_Enum.UserControlled, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText", true)]
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof (LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
        // Serialized XML of the form's own SDPanel under a "detail" root, used only by
        // GetCurrentLayoutFromXML; null means not loaded yet, and LoadCurrentLayouts fills it
        // lazily.
        private XmlDocument currentLayouts;

		// Shows the Title when it is set and falls back to the base caption when Title is null or
		// empty.
		public override string InternalCaption
		{
			get
			{
			    if (string.IsNullOrEmpty((string)Title))
			        return base.InternalCaption;

			    return Title;
			}
		}
		
		#region Layout renderers

		// The cache is dropped first so that lookups made while the layouts are generated rebuild
		// it from the current state of the panel rather than from a previous run.
		public string GetLayout()
		{
            ClearCurrentLayoutCache();

            // The layout comes from the referenced layout object, not from this form's own panel;
            // this throws SDPanelDesignerException when the reference is missing or does not
            // resolve to an SDPanel.
            XmlDocument currentLayout = GetLayoutObjectXML(this.FormDesignerPart.Model);

            (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

            // Each layout element is one platform/orientation variant, and each is rewritten in
            // place with the size derived from it.
            XmlNodeList layoutsNode = currentLayout.SelectNodes("//layout");

            foreach (XmlNode n in layoutsNode)
            {
                LayoutSize s = GetLayoutSizeFromLayout(n);
                UpdateLayoutContent(n, s);
            }

			StringBuilder sb = new StringBuilder();

            // Only the inner XML is taken, so the artificial "detail" wrapper added by
            // GetLayoutObjectXML is not part of the result.
            sb.Append(currentLayout.DocumentElement.InnerXml);

            // Grid data is appended after all layouts, once per FreeStyleGrid or LayoutGrid node
            // in the tree.
            foreach (var g in GetGridNodes())
            {
                g.AppendGridData(sb);
            }
            // Cleared again so the cached XML does not outlive this call.
            ClearCurrentLayoutCache();

			return sb.ToString();
		}

        // An explicit formClass on the layout's table wins; otherwise the platform Size is mapped
        // one step down, for example Size "Medium" gives LayoutSize.Small and "Large" gives
        // Medium, and any other value gives ExtraSmall.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            // Requires a direct child table element carrying a formClass attribute.
            string size = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

            if (size == "Small") return LayoutSize.Small;
            if (size == "Medium") return LayoutSize.Medium;
            if (size == "Large") return LayoutSize.Large;
            if (size == "ExtraSmall") return LayoutSize.ExtraSmall;

            size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

            if (size == "Small") return LayoutSize.ExtraSmall;
            if (size == "Medium") return LayoutSize.Small;
            if (size == "Large") return LayoutSize.Medium;

            return LayoutSize.ExtraSmall;
        }

        // The order matters: content and dialogs fill the existing containers first, the action
        // bar step may add actionBar elements that the search step reuses, and CleanupEmptyRows
        // runs last so that rows emptied by earlier removals are dropped too.
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            this.GenerateSDPanelContent(layoutRoot, s);
            this.GenerateDialogs(layoutRoot, s);

            GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            this.GenerateActionBars(layoutRoot, s);

            RemoveControlDefinitionsFromLayout(layoutRoot);

            CleanupEmptyRows(layoutRoot);
        }

        // The MainContainer check happens before the loop, so a layout without it fails even when
        // no on-demand filters exist.
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            var xpExprMainContainer = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");

            var div = layoutRoot.SelectSingleNode(xpExprMainContainer.Expression);

            if (div == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);

            // Each on-demand filter renders its own XML fragment; only the children of that
            // fragment's root are moved into MainContainer, not the root itself.
            foreach (FiltersNode filter in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                var tempDoc = new XmlDocument();
                tempDoc.LoadXml(filter.GetLayout(s, layoutRoot));

                XmlNode importTempDoc = div.OwnerDocument.ImportNode(tempDoc.DocumentElement, true);

                // AppendChild moves the node out of the imported fragment, so FirstChild advances
                // each time and the loop ends once every child has been moved.
                while (importTempDoc.FirstChild != null)
                    div.AppendChild(importTempDoc.FirstChild);
            }
        }

        // Only ActionsNode children rendered as Toolbar are added, each appended as a whole
        // element at the end of the layout root.
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            foreach (var actionNode in GetChildrenByType<ActionsNode>()
                                           .Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                XmlDocument buttonActionBarDoc = new XmlDocument();
                buttonActionBarDoc.LoadXml(actionNode.GetLayout(s, layoutRoot));

                XmlNode importDoc = layoutRoot.OwnerDocument.ImportNode(buttonActionBarDoc.DocumentElement, true);

                layoutRoot.AppendChild(importDoc);
            }
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        // At most one search button is added, for the first grid that requires it, even when
        // several grids do.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (grid != null)
            {
                // Reuses the first actionBar anywhere under this layout, including one just
                // appended by GenerateActionBars; a new empty actionBar is created only when there
                // is none.
                XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionBar == null)
                {
                    actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBar);
                }

                XmlDocument buttonActionBarDoc = new XmlDocument();
                buttonActionBarDoc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));

                XmlNode importDoc = layoutRoot.OwnerDocument.ImportNode(buttonActionBarDoc.DocumentElement, true);

                actionBar.AppendChild(importDoc);
            }
        }

        /// <summary>
        /// Delete the rows that is empty, where can be
        /// </summary>
        /// <param name="layoutRoot"></param>
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            // Rows are collected first and removed afterwards, because removing nodes while
            // iterating the selected list would alter the tree being walked.
            var deletableRows = new List<XmlNode>();

            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // A row is kept as soon as it contains any element other than row, cell or table,
                // for example a grid or data element.
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count > 0)
                    continue;

                var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                // A row made only of rows and cells, with no table, is removed.
                if (tables.Count <= 0)
                {
                    deletableRows.Add(row);
                    continue;
                }

                // if none of the tables has a "controlName" property then assume
                // the row can be deleted
                if (tables.All(table => table.Attributes["controlName"] == null))
                {
                    deletableRows.Add(row);
                }
            }
            // Every collected row is removed from its own parent.
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // The existing content of ContentTable is discarded and rebuilt from this node's children;
        // a layout without ContentTable throws SDPanelDesignerException.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            var xpExprContentTable = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");

            XmlNode table = layoutRoot.SelectSingleNode(xpExprContentTable.Expression);

            if (table == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);

            var content = new StringBuilder();

            foreach (BaseDesignerNode d in this.Children)
            {
                // Children that do not implement ISDLayoutGenerator, or that return null or an
                // empty string, add no row.
                string result = (d as ISDLayoutGenerator)?.GetLayout(s, layoutRoot);
                if (string.IsNullOrEmpty(result))
                    continue;
                // Each generated fragment is wrapped in its own row and cell, so three generating
                // children give three rows.
                content.Append(SDLayoutHelper.BeginTableRow());
                content.Append(SDLayoutHelper.BeginTableCell());

                content.Append(result);

                content.Append(SDLayoutHelper.EndTableCell());
                content.Append(SDLayoutHelper.EndTableRow());
            }
            
            table.InnerXml = content.ToString();

            // Grids with a fixed scroll height are passed by control name so their rows get a
            // matching height.
            SDLayoutHelper.FixRowHeightProperties(table, GetGridScrollHeightMap());

            // Runs after the fixed heights, so rows holding full-screen grids or embedded pages
            // end up with rowHeight "100%".
            this.UpdateRowStylePropertyForFullScreenItems(table);

            // Re-selects the ContentTable with the same expression under layoutRoot and swaps in
            // the rebuilt table.
            this.ReplaceNode(xpExprContentTable, table, layoutRoot);
        }

        // Maps each grid's control name to its ScrollHeight, for example "Grid1" to "300dip",
        // skipping empty values and "100%", which are handled as full-screen instead; ToDictionary
        // throws ArgumentException if two grids share a control name.
        internal Dictionary<string,string> GetGridScrollHeightMap()
        {
            return this.GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%").ToDictionary(grid => (string) grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
        }

        // When the setting places Level 1 actions in the layout, the FloatingActionsTable
        // placeholder is removed and nothing is generated; otherwise it is filled only if the
        // layout has one.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            var settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (floatingActionsTable != null)
                    floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
                return;
            }

            if (floatingActionsTable == null)
                return;

            StringBuilder content = new StringBuilder();

            // Level 1 actions that are already part of a toolbar are skipped so they do not appear
            // twice.
            foreach (BaseDesignerNode node in SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                ActionNode data = node as ActionNode;
                if (data.IsIncludedInToolbar())
                    continue;

                content.Append(SDLayoutHelper.BeginTableRow());
                content.Append(SDLayoutHelper.BeginTableCell());

                content.Append(data.GetLayoutForButtonAction(layoutRoot));

                content.Append(SDLayoutHelper.EndTableCell());
                content.Append(SDLayoutHelper.EndTableRow());
            }

            // With no qualifying actions, the table is left empty rather than removed.
            floatingActionsTable.InnerXml = content.ToString();
        }

        /// <summary>
        /// Remove the invisible ControlsDefinitionsTable
        /// </summary>
        /// <param name="layoutRoot">XML root node</param>
        private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
        {
            XmlNode controlsDefinitionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlsDefinitionsTable != null)
            {
                controlsDefinitionsTable.ParentNode.RemoveChild(controlsDefinitionsTable);
            }
        }

        /// <summary>
        /// Modifies the RowHeight property in the layout developers maze tree, if the nesting tree and the fullscreen items done define a deadlock
        /// where it would be impossible to calculate the heights of all containers. In such situations the rowHeight is set to "100%", which in the dynamic layout algorithm
        /// will trigger a content-flow layout outside the height constrains of the mobile device.
        /// 
        /// Limitation: When there are more than one non-fixed height array containers in the same row only one of them will be scrolable. The other one will be forced to expand in height 
        /// according to its content. Tyically this layout is not really useful, So carefull construction of developers maze design will produce the expected result.  
        /// 
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {

            // Both lists are lazy queries, and they are re-evaluated each time the recursive
            // overload calls Contains on them.
            var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            var fullscreenGrids = GetFullscreenGrids();

            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, fullscreenGrids);
        }

        private IEnumerable<string> GetFullscreenGrids()
        {
            return this.GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(grid => (string)grid.GetControlNameFromId("Grid"));
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }
        // Returns true when the node is or contains a full-screen item: a grid listed in
        // fullscreenGrids, a data element bound to an embedded page variable, or any tab.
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

            // For a table, each direct child gets rowHeight "100%" if it contains a full-screen
            // item; otherwise it gets "pd", unless it already has a rowHeight, which is then kept.
            // For example, two rows, one holding a full-screen grid and one holding plain data,
            // become "100%" and "pd".
            if (node.Name == "table")
            {
                var childrenNodeFlags = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    var childNode = node.ChildNodes.Item(i);
                    childrenNodeFlags[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);

                    if (childNode.Attributes["rowHeight"] != null && !childrenNodeFlags[i]) continue;

                    // XmlAttributeCollection.Append replaces any existing attribute with the same
                    // name, so a previously set rowHeight is overwritten here when the child is
                    // full-screen.
                    childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
                    childNode.Attributes["rowHeight"].Value = childrenNodeFlags[i] ? "100%" : "pd";
                }

                // A table reports full-screen content upward when any of its children does.
                return childrenNodeFlags.Any(b => b);
            }

            var containsFullscreenItem = false;
            // Tabs always count as full-screen, even without full-screen children.
            if (node.Name == "tab") containsFullscreenItem = true;
            foreach (XmlNode childNode in node.ChildNodes)
            {
                containsFullscreenItem |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
            }
            return containsFullscreenItem;
        }

        // Wraps the referenced panel's serialization in a new "detail" root so that "//layout"
        // queries and DocumentElement.InnerXml work on it.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference referenceToPanel = this.LayoutObject;
            if (referenceToPanel == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

            SDPanel panel = referenceToPanel.GetKBObject(kBModel) as SDPanel;
            if (panel == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

            XmlDocument returnDoc = new XmlDocument();
            var detail = (XmlElement) returnDoc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(detail, SerializationFormat.PatternToolFormat);
            returnDoc.AppendChild(detail);
            return returnDoc;
        }

        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        // Double-checked locking: the unlocked test avoids taking the lock once the cache is
        // loaded, and the test inside the lock stops two threads from both building it.
        private void LoadCurrentLayouts()
        {
            if (currentLayouts != null)
                return;

            lock (this)
            {
                if (currentLayouts == null)
                {
                    // Unlike GetLayoutObjectXML, this serializes the form's own KB object rather
                    // than the panel referenced by LayoutObject.
                    SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
                    XmlDocument layoutsDoc = new XmlDocument();
                    var detail = (XmlElement) layoutsDoc.CreateElement("detail");
                    panel.PatternPart.PanelElement.ToXml(detail, SerializationFormat.PatternToolFormat);
                    layoutsDoc.AppendChild(detail);
                    currentLayouts = layoutsDoc;
                }
            }
        }

        // Finds the layout in this form's own panel that has the same Platform and Orientation as
        // the given one; a missing attribute compares as null, so two layouts both lacking
        // Orientation match. Returns the first match, or null when none matches.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            LoadCurrentLayouts();

            string platform = layoutToFind.Attributes["Platform"]?.Value;
            string orientation = layoutToFind.Attributes["Orientation"]?.Value;

            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                string layoutPlatform = layout.Attributes["Platform"]?.Value;
                string layoutOrientation = layout.Attributes["Orientation"]?.Value;

                if (layoutPlatform == platform && layoutOrientation == orientation)
                    return layout;
            }
            return null;
        }

        #endregion

        #region View Properties

        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            // Stored in the node's property bag under "Title"; the caption and the KB object
            // description both read it.
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            // When unset, the value is resolved through GetDefaultValue via the OnParentChange
            // resolver.
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }

        #endregion

        #region INodeGetDefaultValue Members

        // Only LayoutObject has a default, taken from the designer settings; asking for any other
        // property throws SDPanelDesignerException naming the property and this node's path.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }
            else
                throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region IGetCommands Members

        // Iterator method: each enumeration creates six new command instances, in this order.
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

        #region IMethodsGenerator Members

        /// <summary>
        /// Gets the event's executable code
        /// </summary>
        /// <returns></returns>
        /// <remarks>In this case we are using the standard event's code generation pipeline except for 'ClientStart', 'Start' and 'Refresh' events, whose call to the user
        /// code must be suppressed because it requires extra parameters which are not supported by the standard call event. Once the basic source is generated, we proceed
        /// to add the standard user section section and the source to call the user event, but this extra code is embedded using calls or macros available from the 
        /// public API.</remarks>
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            // ClientStart supplies its own Composite/EndComposite pair, which is why the inherited
            // code below has its markers stripped, leaving a single pair around the whole event.
            StringBuilder output = new StringBuilder();

            output.AppendLine("Composite");

            // Unlike Start and Refresh, no "Do" call to a user event follows the user section
            // here.
            AppendDynamicLayoutStandardCode(output, "ClientStart", removeCompositeMarker: true);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");

            output.AppendLine(helper.GetUserSectionStart());

            output.AppendLine(helper.GetUserSectionEnd());

            output.AppendLine("EndComposite");

            return output.ToString();
        }

        // The user-controlled Start and Refresh methods get an empty generated body; Start and
        // Refresh reach them through the "Do" lines they emit.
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
            StringBuilder output = new StringBuilder();

            AppendDynamicLayoutStandardCode(output, "Refresh", removeCompositeMarker: false);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");

            output.AppendLine(helper.GetUserSectionStart());

            output.AppendLine(helper.GetUserSectionEnd());

            // The user event is called after the inherited code and the empty user section, so it
            // runs last.
            output.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return output.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder output = new StringBuilder();

            AppendDynamicLayoutStandardCode(output, "Start", removeCompositeMarker: false);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");

            output.AppendLine(helper.GetUserSectionStart());

            output.AppendLine(helper.GetUserSectionEnd());

            output.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return output.ToString();
        }

        // Null and false mean no generated parameters and no user-defined parameters are kept for
        // any of these methods.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #region Private implementation

        // Appends the standard source for eventId from every LayoutContent node under this form,
        // each block framed by start and end comments naming its dynamic layout; nodes of other
        // types and empty or whitespace-only sources add nothing.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            var nodes = this.SelectElements(".//LayoutContent");
            LayoutContentNode layout = null;

            foreach (var node in nodes)
            {
                string eventSource = string.Empty;

                if (node is LayoutContentNode)
                {
                    layout = node as LayoutContentNode;

                    eventSource = layout.GetStandardMethodSource(eventId);

                    if (removeCompositeMarker && !string.IsNullOrEmpty(eventSource))
                    {
                        // EndComposite must be removed before Composite; in the other order a
                        // leftover "End" would remain. IgnoreCase also removes lower-case
                        // spellings.
                        eventSource = Regex.Replace(eventSource, "EndComposite", string.Empty, RegexOptions.IgnoreCase);
                        eventSource = Regex.Replace(eventSource, "Composite", string.Empty, RegexOptions.IgnoreCase);
                    }

                    // The Trim check skips sources that are only whitespace, including ones left
                    // blank by the marker removal above.
                    if (!string.IsNullOrEmpty(eventSource) && !string.IsNullOrEmpty(eventSource.Trim()))
                    {
                        sb.AppendLine();
                        sb.AppendLine("//+ Code inherited form layout " + layout.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
                        sb.AppendLine(eventSource);
                        sb.AppendLine("//- Code inherited form layout " + layout.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree node to calculate the set of variables required by the layout.
        /// </summary>
        /// <param name="varPart"></param>
        /// <returns></returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The method is an iterator, so grids and actions are queried only when the result is
            // enumerated; each yielded FormVariable wraps a new Variable, even though this local
            // is reused.
            Variable variable;

            // This is common to all dynamic layouts
            variable = new Variable(varPart);
            // ActivityList and ActivityListItem are the only variables yielded unconditionally.
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            SDForm form = this;

            var grids = form.GetGridNodes();

            #region Required variables by pagination

            // Paging adds start and count as 10-digit numerics when any grid requires them.
            if (grids.Any(grid => grid.RequiresPagingVariables()))
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                variable.Length = 10;
                yield return new FormVariable(variable, "start");

                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                variable.Length = 10;
                yield return new FormVariable(variable, "count");
            }
            #endregion

            #region Required variables by searching subsystem

            // Searching adds SearchText, a 1000-character VARCHAR, and SearchField, a 10-digit
            // numeric, when any grid requires them.
            if (grids.Any(grid => grid.RequiresSearchVariables()))
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.VARCHAR;
                variable.Length = 1000;
                yield return new FormVariable(variable, "SearchText");

                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                variable.Length = 10;
                yield return new FormVariable(variable, "SearchField");
            }
            #endregion

            // An action anywhere in the tree with Confirm="Conditional" adds the message text and
            // the two boolean flags.
            var confirm = form.ContainsConfirmActions();
            if (confirm)
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.VARCHAR;
                variable.Length = 100;
                yield return new FormVariable(variable, "ConfirmMessage");

                variable = new Variable(varPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = new Variable(varPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ConfirmResponse");
            }
        }

        private bool ContainsConfirmActions()
        {
            // True when at least one Action element in the tree has Confirm="Conditional".
            return !Jalnora.Common.Collections.Enumerable.IsEmpty(SelectElements("//Action[@Confirm=\"Conditional\"]"));
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Both FreeStyleGrid and LayoutGrid elements are returned; the "as" cast yields null
            // for any matched node that is not a BaseGridNode.
            return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        #endregion
        #endregion

        public override int GetHelpPageId()
        {
            return 20913;
        }
        #region Static Methods
        // Replaces the first node matched by the expression under the given node; the arguments
        // are cast, so passing other types throws InvalidCastException, and an expression with no
        // match, or a match without a parent, throws NullReferenceException.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

        // Typed counterpart of the static overload above, with the same preconditions;
        // GenerateSDPanelContent uses this one.
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode nodeToReplace = (XmlNode)((XmlNode)xmlNode).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }
        #endregion
    }
}
