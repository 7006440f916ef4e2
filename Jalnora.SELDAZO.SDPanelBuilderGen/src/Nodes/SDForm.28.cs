/*
 * Turns a referenced layout panel into generated layout XML, and supplies the event source and
 * variables that the generated panel needs. GetLayout serializes the layout object into a "detail"
 * document. For each layout element it works out a LayoutSize and runs a fixed pipeline: content,
 * dialogs, floating actions, action bars, control-definition removal and empty-row cleanup. Grid
 * data is then appended to the resulting text. The currentLayouts cache holds the designer's own
 * panel XML for GetCurrentLayoutFromXML and is cleared at the start and end of each GetLayout
 * pass. The Start, ClientStart and Refresh generators merge code inherited from LayoutContent
 * nodes with empty user sections.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;

using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using SDPanelDesignerSettingsBase = Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Every id that GetVariables passes to FormVariable is declared by a VariableDef here, and
	// every MethodDef id has a matching BaseDesignerNodeMethodImplementer method below.
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Developer, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Developer, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Developer, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Developer, "ActivityListItem", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Developer, "TableConditionalConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Hidden, MethodVisibilityType_Enum.Developer, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Hidden, MethodVisibilityType_Enum.Developer, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.ReadOnly, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.ReadOnly, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Hidden, MethodVisibilityType_Enum.Developer, "Refresh", false)]
	[NodeDefinition("SDPanel", false,
		"LanviRa.Resources.Icons, SDPanel", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Developer, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Developer, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Developer, "OrderedBy", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Developer, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Developer, "start", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Developer, "ConfirmResponse", true)]
    public class SDForm :
        BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
        INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
        // Cached serialization of this designer's own SDPanel, where null means not loaded;
        // LoadCurrentLayouts fills it and ClearCurrentLayoutCache empties it.
        private XmlDocument currentLayouts;

        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

		// Falls back to the base caption when Title is null or empty, so an untitled node still
		// shows a caption.
		public override string InternalCaption 
        {
			get
			{
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
				else
				{
					return Title;
				}
			}
		}

        // Reference to the SDPanel whose layouts serve as the template for GetLayout; its default
        // is resolved through GetDefaultValue from the designer settings.
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }        

        // Only LayoutObject has a resolver; any other property name throws instead of returning
        // false, so callers never get an unresolved default silently.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettingsBase>().LayoutObject;
                return true;
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // An iterator, so each enumeration creates six fresh command instances in this fixed
        // order.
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
            // Clearing first makes any GetCurrentLayoutFromXML call made by child generators
            // during this pass reload the panel's current XML instead of a stale copy.
            ClearCurrentLayoutCache();
            // The template comes from LayoutObject, not from the edited panel; the panel's
            // description is then set from Title before generation.
            XmlDocument currentLayoutXml = GetLayoutObjectXML(FormDesignerPart.Model);
            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

            // Each layout element, one per platform and orientation, is rewritten in place with
            // its own size, so all later steps operate on this one document.
            foreach (XmlNode root in currentLayoutXml.SelectNodes("//layout"))
            {
                LayoutSize size = GetLayoutSizeFromLayout(root);
                UpdateLayoutContent(root, size);
            }

            // Only the inner XML of the "detail" root is returned, so the wrapper element is
            // dropped; grid data is appended after all layouts as plain text.
            StringBuilder tabsLayout = new StringBuilder();
            tabsLayout.Append(currentLayoutXml.DocumentElement.InnerXml);

            foreach (BaseGridNode grid in GetGridNodes())
            {
                grid.AppendGridData(tabsLayout);
            }
            // Cleared again so the cached panel XML does not outlive this generation pass.
            ClearCurrentLayoutCache();

            return tabsLayout.ToString();
        }

        // Requires a direct table child carrying a formClass attribute; a recognized formClass
        // name maps straight to the matching LayoutSize.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string layoutName = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

            if (layoutName == "ExtraSmall")
            {
                return LayoutSize.ExtraSmall;
            }

            if (layoutName == "Small")
            {
                return LayoutSize.Small;
            }

            if (layoutName == "Medium")
            {
                return LayoutSize.Medium;
            }

            if (layoutName == "Large")
            {
                return LayoutSize.Large;
            }

			// Otherwise the platform settings size is shifted one step down: Small gives
			// ExtraSmall, Medium gives Small, Large gives Medium, and any other value gives
			// ExtraSmall. For example, an unrecognized formClass on a Large platform yields
			// Medium.
			SettingsPlatformElement platformSettingsElement = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model);
	
            string layoutSizeString = platformSettingsElement.Size;

            if (layoutSizeString == "Small")
            {
                return LayoutSize.ExtraSmall;
            }
            else if (layoutSizeString == "Medium")
            {
                return LayoutSize.Small;
            }
            else if (layoutSizeString == "Large")
            {
                return LayoutSize.Medium;
            }
            else
            {
                return LayoutSize.ExtraSmall;
            }
        }
	 
        // The order matters: content replaces ContentTable before anything is added, and child
        // generators receive layoutRoot while ControlsDefinitionsTable is still present. Empty-row
        // cleanup runs last so it sees the final structure.
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            this.GenerateSDPanelContent(layoutRoot, s);
            this.GenerateDialogs(layoutRoot, s);
            this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            this.GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            this.CleanupEmptyRows(layoutRoot);
        }

        // MainContainer is required even when there are no on-demand filters, because the check
        // comes before the loop. Each OnDemand Filters node's layout is parsed and imported, and
        // only its child nodes, not its wrapper element, are moved into MainContainer.
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression mainContainerTableXpathExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode filterContainer = layoutRoot.SelectSingleNode(mainContainerTableXpathExpression.Expression);
            if (filterContainer == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }

            foreach (FiltersNode filter in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(filter.GetLayout(s, layoutRoot));
                XmlNode dialogNode = filterContainer.OwnerDocument.ImportNode(xmlDocument.DocumentElement, true);
                // AppendChild detaches the node from dialogNode, so repeatedly taking FirstChild
                // moves every child in order until none are left.
                while (dialogNode.FirstChild != null)
                {
                    filterContainer.AppendChild(dialogNode.FirstChild);
                }
            }
        }

        // Only direct ActionsNode children rendered as Toolbar are handled; each toolbar becomes a
        // new last child of the layout root.
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            foreach (var actionsNode in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string toolbarLayout = actionsNode.GetLayout(s, layoutRoot);

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(toolbarLayout);
                XmlNode toolbarNode = layoutRoot.OwnerDocument.ImportNode(xmlDocument.DocumentElement, true);
                layoutRoot.AppendChild(toolbarNode);
            }

            // Runs after the toolbars are appended, so an actionBar element inside a toolbar can
            // receive the search button.
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        // Only the first grid that requires a search action contributes a button, so at most one
        // search button is added per layout.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode searchGrid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

            if (searchGrid != null)
            {
                // Picks the first actionBar in document order anywhere under the layout, creating
                // and appending an empty one when there is none.
                XmlNode actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

                if (actionBarNode == null)
                {
                    actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBarNode);
                }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(searchGrid.GetSearchButtonLayout(layoutRoot, s));
                XmlNode searchButtonLayoutNode = layoutRoot.OwnerDocument.ImportNode(xmlDocument.DocumentElement, true);
                actionBarNode.AppendChild(searchButtonLayoutNode);
            }            
        }

        // A row is removed when all its descendants are row, cell or table elements and no nested
        // table has a controlName. For example, row>cell>table>row>cell is removed, but a row
        // holding a table with controlName="Grid1" is kept.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> deletableRows = new List<XmlNode>();

            // The "//row" path starts at the document root, so rows of every layout in the
            // document are checked, not only those under layoutRoot.
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
                {
                    var nestedTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

                    if (nestedTables.Count == 0 || nestedTables.All(table => table.Attributes["controlName"] == null))
                    {
                        deletableRows.Add(row);
                    }
                }
            }
            //Can't remove nodes from result of SelectNodes
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // ContentTable must exist or generation throws. Its previous content is fully replaced by
        // one row with one cell for each child implementing ISDLayoutGenerator, in child order.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression stdTableXpathExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode stdTable = layoutRoot.SelectSingleNode(stdTableXpathExpression.Expression);
            if (stdTable == null) 
			{
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder content = new StringBuilder();

            foreach (BaseDesignerNode sdpChild in this.Children)
            {
                string sdpcContent;

                if ((sdpChild is ISDLayoutGenerator))
                {					
                    sdpcContent = (sdpChild as ISDLayoutGenerator).GetLayout(s, layoutRoot); // SDP Layout
					// Children that produce no layout are skipped, so no empty row or cell is
					// emitted for them.
					if (string.IsNullOrEmpty(sdpcContent))
					{
						continue;
					}
			        content.Append(SDLayoutHelper.BeginTableRow());
			        content.Append(SDLayoutHelper.BeginTableCell());
			        content.Append(sdpcContent);
			        content.Append(SDLayoutHelper.EndTableCell());
			        content.Append(SDLayoutHelper.EndTableRow());
				}
            }
			
            stdTable.InnerXml = content.ToString();
			//Compute correct row height values based on element heights
			SDLayoutHelper.FixRowHeightProperties(stdTable);
            // Runs after the row heights are computed so that rows holding grids, embedded pages
            // or tabs end up with "100%".
            UpdateRowStylePropertyForFullScreenItems(stdTable);
            this.ReplaceNode(stdTableXpathExpression, stdTable, layoutRoot);
        }

        // When GenerateLevel1ActionsInLayout is set, the FloatingActionsTable is removed and
        // nothing is generated. Otherwise each Level1 action that is not in a toolbar becomes one
        // row, and the table is overwritten even if no action qualifies.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            SDPanelDesignerSettingsBase settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettingsBase>();
            XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (floatingActionsTable != null)
                {
                    floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
                }
                return;
            }

            StringBuilder content = new StringBuilder();

            foreach (BaseDesignerNode node in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                ActionNode action = node as ActionNode;

                if (action.IsIncludedInToolbar())
                {
                    continue;
                }
                content.Append(SDLayoutHelper.BeginTableRow());
                content.Append(SDLayoutHelper.BeginTableCell());
                content.Append(action.GetLayoutForButtonAction(layoutRoot));
                content.Append(SDLayoutHelper.EndTableCell());
                content.Append(SDLayoutHelper.EndTableRow());
            }

            if (floatingActionsTable != null)
            {
                floatingActionsTable.InnerXml = content.ToString();
            }
        }

        // A layout without a ControlsDefinitionsTable is left unchanged.
        private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
        {
            XmlNode controlDefinitionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

            if (controlDefinitionsTable != null)
            {
                controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
            }
        }

        // Computes the embedded-page names once and then walks the tree; the returned flag tells
        // whether the subtree needs full height.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Each name is "&" plus the EmbeddedPage variable name; for example, a variable name
            // Page1 becomes "&Page1", which is then compared with the attribute value of data
            // elements.
            return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Recursive. A grid returns true at once without descending, and a data element bound to
        // an embedded-page variable also returns true.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            if (node.Name == "grid")
            {
                return true;
            }

            if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null
                && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }

            // Every child of a table is treated as a row and evaluated; the table reports full
            // size when any of its rows does.
            if (node.Name == "table")
            {
                bool[] childrenNeedFullSize = new bool[node.ChildNodes.Count];
                for (int childNumber = 0; childNumber < node.ChildNodes.Count; childNumber++)
                {
                    XmlNode row = node.ChildNodes.Item(childNumber);
                    childrenNeedFullSize[childNumber] = UpdateRowStylePropertyForFullScreenItems(row, embeddedPagesVariableNames);

                    // A row needing full size gets "100%" and a row with no rowHeight gets "pd",
                    // while an existing rowHeight on other rows is kept. Appending an attribute
                    // with an existing name replaces the old one; for example, rowHeight="50dip"
                    // over a grid becomes "100%".
                    if (row.Attributes["rowHeight"] == null || childrenNeedFullSize[childNumber])
                    {
                        row.Attributes.Append(row.OwnerDocument.CreateAttribute("rowHeight"));
                        row.Attributes["rowHeight"].Value = childrenNeedFullSize[childNumber] ? "100%" : "pd";
                    }
                }

                return childrenNeedFullSize.Any(b => b);
            }

            bool needsFullSize = false;

            // A tab always needs full size, but its children are still visited so that nested
            // tables get their rows updated.
            if (node.Name == "tab")
            {
                needsFullSize = true;
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                needsFullSize |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
            }

            return needsFullSize;
        }

        // Throws when the reference is unset or does not resolve to an SDPanel. The panel element
        // is serialized in Internal format under a new "detail" root, matching the shape built by
        // LoadCurrentLayouts.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference layoutReference = LayoutObject;

            if (layoutReference == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            SDPanel layoutObject = layoutReference.GetKBObject(kBModel) as SDPanel;

            if (layoutObject == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement panel = xmlDocument.CreateElement("detail");
            layoutObject.PatternPart.PanelElement.ToXml(panel, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);
            xmlDocument.AppendChild(panel);
            return xmlDocument;
        }

        private void ClearCurrentLayoutCache()
        {
            this.currentLayouts = null;
        }

        // Double-checked locking on this instance builds the cache once. Unlike
        // GetLayoutObjectXML, it serializes the designer's own KBObject rather than LayoutObject.
        private void LoadCurrentLayouts()
        {
            if (currentLayouts == null)
            {
                lock (this)
                {
                    if (currentLayouts == null)
                    {
                        SDPanel layoutObject = (FormDesignerPart.KBObject as SDPanel);
                        XmlDocument xmlDocument = new XmlDocument();
                        XmlElement panel = xmlDocument.CreateElement("detail");
                        layoutObject.PatternPart.PanelElement.ToXml(panel, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);
                        xmlDocument.AppendChild(panel);
                        currentLayouts = xmlDocument;
                    }
                }
            }
        }

        // Returns the first cached layout whose Platform and Orientation both equal those of
        // layoutToFind, or null if none does. A missing attribute counts as null, so a layout
        // without Platform only matches layouts that also lack it.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            LoadCurrentLayouts();

            string layoutPlatform = layoutToFind.Attributes["Platform"] == null ? null : (string)layoutToFind.Attributes["Platform"].Value;
            string layoutOrientation = layoutToFind.Attributes["Orientation"] == null ? null : (string)layoutToFind.Attributes["Orientation"].Value;

            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                string currentPlatform = layout.Attributes["Platform"] != null ? (string)layout.Attributes["Platform"].Value : null;
                string currentOrientation = layout.Attributes["Orientation"] == null ? null : (string)layout.Attributes["Orientation"].Value;

                if (currentPlatform != layoutPlatform)
                {
                    continue;
                }

                if (currentOrientation != layoutOrientation)
                {
                    continue;
                }

                return layout;
            }

            return null;
        }

        // The whole event is a single Composite block, so inherited code has its own Composite
        // markers stripped before being placed inside it.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
            UserMethodGeneratorHelper dynamicLayoutCode = new UserMethodGeneratorHelper("ClientStart");

			sb.AppendLine(dynamicLayoutCode.GetUserSectionStart());
			sb.AppendLine(dynamicLayoutCode.GetUserSectionEnd());
            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        // Produces no generated code; the Start event invokes it through a Do call.
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        // Produces no generated code; the Refresh event invokes it through a Do call.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

		// Inherited layout code comes first, then an empty user section, then a Do call to the
		// UserRefresh event so the user's refresh logic runs last.
		[BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
            UserMethodGeneratorHelper dynamicLayoutCode = new UserMethodGeneratorHelper("Refresh");

			sb.AppendLine(dynamicLayoutCode.GetUserSectionStart());
			sb.AppendLine(dynamicLayoutCode.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));
			
            return sb.ToString();
        }

		// Same structure as Refresh, ending with a Do call to the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            AppendDynamicLayoutStandardCode(sb, "Start", false);
            UserMethodGeneratorHelper dynamicLayoutCode = new UserMethodGeneratorHelper("Start");

            sb.AppendLine(dynamicLayoutCode.GetUserSectionStart());
            sb.AppendLine(dynamicLayoutCode.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

            return sb.ToString();
        }

        // Returns null for every method.
        public string GetMethodParameters(K2B.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method.
        public bool KeepUserParameters(K2B.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }

        // For each LayoutContentNode under this node, its standard source for eventId is wrapped
        // between "//+" and "//-" marker lines naming its dynamic layout; sources that are empty
        // or whitespace-only produce no output.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode node in this.SelectElements(".//LayoutContent"))
            {
                if (!(node is LayoutContentNode))
                {
                    continue;
                }

                LayoutContentNode layoutContent = node as LayoutContentNode;
                string layoutSource = layoutContent.GetStandardMethodSource(eventId);

                if (removeCompositeMarker && !string.IsNullOrEmpty(layoutSource))
                {
                    // EndComposite is removed before Composite, since removing Composite first
                    // would leave "End" behind; both are matched case-insensitively.
                    layoutSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, "EndComposite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    layoutSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, "Composite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }

                // Checked after marker removal, so a source holding only Composite markers is
                // skipped.
                if (string.IsNullOrEmpty(layoutSource) || string.IsNullOrEmpty(layoutSource.Trim()))
                {
                    //No code to output
                    continue;
                }
                sb.AppendLine();
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
                sb.AppendLine(layoutSource);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
            }
        }

        #region Variables

        // ActivityList and ActivityListItem are always yielded. start and count (NUMERIC 10) are
        // yielded when any grid needs paging, SearchText (VARCHAR 1000) and SearchField (NUMERIC
        // 10) when any grid needs search, and the three confirmation variables when a
        // conditional-confirm action exists.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Variables for get confirm value from Activity List
            Variable activityList = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList", activityList);
            yield return new FormVariable(activityList, "ActivityList");

            Variable activityListItem = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", activityListItem);
            yield return new FormVariable(activityListItem, "ActivityListItem");

            // GetGridNodes is deferred, so each Any call below reruns the element selection.
            IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

            //start, count
            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                Variable startVariable = new Variable(varPart);
                startVariable.Type = eDBType.NUMERIC;
                startVariable.Length = 10;
                yield return new FormVariable(startVariable, "start");

                Variable countVariable = new Variable(varPart);
                countVariable.Type = eDBType.NUMERIC;
                countVariable.Length = 10;
                yield return new FormVariable(countVariable, "count");
            }

            //SearchText, SearchField
            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                Variable searchTextVariable = new Variable(varPart);
                searchTextVariable.Type = eDBType.VARCHAR;
                searchTextVariable.Length = 1000;
                yield return new FormVariable(searchTextVariable, "SearchText");

                Variable searchFieldVariable = new Variable(varPart);
                searchFieldVariable.Type = eDBType.NUMERIC;
                searchFieldVariable.Length = 10;
                yield return new FormVariable(searchFieldVariable, "SearchField");
            }

            //conditional confirmation
            if (ContainsConfirmActions())
            {
                Variable confirmMessage = new Variable(varPart);
                confirmMessage.Type = eDBType.VARCHAR;
                confirmMessage.Length = 100;
                yield return new FormVariable(confirmMessage, "ConfirmMessage");

                Variable condiitionalRequiredConfirm = new Variable(varPart);
                condiitionalRequiredConfirm.Type = eDBType.BOOLEAN;
                yield return new FormVariable(condiitionalRequiredConfirm, "ConfirmationRequired");

                Variable confirmResponse = new Variable(varPart);
                confirmResponse.Type = eDBType.BOOLEAN;
                yield return new FormVariable(confirmResponse, "ConfirmResponse");
            }
        }        

        #endregion

        // True when at least one Action element has Confirm="Conditional".
        private bool ContainsConfirmActions()
        {
            return !Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements("//Action[@Confirm=\"Conditional\"]"));
        }

        // Deferred query over FreeStyleGrid and LayoutGrid elements, each cast with as, so every
        // enumeration runs the selection again.
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            return this.SelectElements("//FreeStyleGrid | //LayoutGrid")
                .Select(g => g as BaseGridNode);
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }

		// Untyped overload that casts its arguments; the first node matching the expression must
		// exist and is replaced in its parent by newNode.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument) {
			XmlNode oldNode = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			oldNode.ParentNode.ReplaceChild((XmlNode)newNode, oldNode);
		}
		// The typed overload; GenerateSDPanelContent passes an XPathExpression and two XmlNodes,
		// so its call resolves here.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode) 
		{
            XmlNode oldNode = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            oldNode.ParentNode.ReplaceChild(newNode, oldNode);
        }
    }
}
