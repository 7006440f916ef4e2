/*
 * Builds the runtime layout XML and event source code for an SD panel designer root. GetLayout
 * loads the panel XML of the object referenced by LayoutObject. For every layout element it fills
 * the ContentTable with the children's layouts and appends on-demand filter dialogs, floating
 * action buttons and toolbars. It then strips the controls-definitions table and empty rows, and
 * returns the inner XML plus each grid's data. The currentLayouts cache holds this panel's own
 * serialized layouts: GetCurrentLayoutFromXML loads it lazily, and GetLayout clears it before and
 * after a run. The remaining members declare the variables the generated panel needs and generate
 * the source for its Start, ClientStart and Refresh events.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using LanviRa.Resources;

using Jalnora.Common.Properties;
using Jalnora.Common.Collections;

using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Packages.Patterns.Objects;

using GarmeLin.WorkWithDevices.Objects;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The VariableDef, ControlDef and MethodDef attributes declare the names this node
    // contributes; the methods marked with BaseDesignerNodeMethodImplementer below supply the
    // source for the matching MethodDef ids.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("SearchField", VariableVisibilityType_Enum.None, "SearchField", true)]
    [VariableDef("count", VariableVisibilityType_Enum.None, "count", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.None, "OrderedBy", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.None, "SearchText", true)]
    [VariableDef("start", VariableVisibilityType_Enum.None, "start", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.None, "ConfirmResponse", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Focusable, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
    [MethodDef("Start", MethodType_Enum.Developer, MethodVisibilityType_Enum.None, "Start", false)]
    [MethodDef("ClientStart", MethodType_Enum.Developer, MethodVisibilityType_Enum.None, "ClientStart", false)]
    [MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
    [MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
    [MethodDef("Refresh", MethodType_Enum.Developer, MethodVisibilityType_Enum.None, "Refresh", false)]

    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        // Serialized panel of this designer's own KBObject, wrapped in a detail element; null
        // means not loaded yet, and LoadCurrentLayouts rebuilds it on next use.
        private XmlDocument currentLayouts;

        // Shows Title when it is set; a null or empty Title falls back to the base caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Title))
                    return (string)base.InternalCaption;
                else
                    return this.Title;
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get
            {
                return (string)GetPropertyValue<string>("Title");
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        // GetDefaultValue below answers for this property name by reading LayoutObject from the
        // designer settings.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("LayoutObject");
            }
            set
            {
                SetPropertyValue("LayoutObject", value);
            }
        }

        // Only "LayoutObject" is resolved, returning true with the settings value; any other
        // property name throws instead of returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // Iterator: the six commands are created fresh, in this fixed order, each time the
        // sequence is enumerated.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        // The cache is cleared first so any GetCurrentLayoutFromXML call made by child generators
        // reloads the panel as it is now, and cleared again at the end so no document outlives the
        // call.
        public string GetLayout()
        {
            ClearCurrentLayoutCache();

            XmlDocument doc = GetLayoutObjectXML(FormDesignerPart.Model);

            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

            // Each layout element is rewritten in place inside the template document before the
            // result is serialized.
            XmlNodeList layouts = doc.SelectNodes("//layout");
            foreach (XmlNode layout in layouts)
            {
                LayoutSize s = GetLayoutSizeFromLayout(layout);
                UpdateLayoutContent(layout, s);
            }

            StringBuilder layoutSB = new StringBuilder();
            // InnerXml leaves out the synthetic detail wrapper added in GetLayoutObjectXML, so the
            // result is the sequence of layout elements only.
            layoutSB.Append(doc.DocumentElement.InnerXml);

            // Grid data is appended after all layout XML, once per grid, not once per layout.
            foreach (BaseGridNode grid in GetGridNodes())
            {
                grid.AppendGridData(layoutSB);
            }

            ClearCurrentLayoutCache();

            return layoutSB.ToString();
        }

        // Requires the layout to have a table child with a formClass attribute; otherwise the
        // attribute lookup throws.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            // A recognised formClass maps one size up, e.g. formClass "Medium" gives
            // LayoutSize.Large and "ExtraSmall" gives Small.
            string size = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            if (size == "Small")
                return LayoutSize.Medium;
            if (size == "Medium")
                return LayoutSize.Large;
            if (size == "Large")
                return LayoutSize.ExtraLarge;
            if (size == "ExtraSmall")
                return LayoutSize.Small;

            // Any other formClass falls back to the platform settings Size, which maps one-to-one;
            // an unrecognised Size yields Small.
            size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
            if (size == "Small")
                return LayoutSize.Small;
            if (size == "Medium")
                return LayoutSize.Medium;
            if (size == "Large")
                return LayoutSize.Large;
            return LayoutSize.Small;

        }

        // Order matters: content is generated before dialogs and bars are appended, and empty rows
        // are cleaned up last so rows left without controls by the earlier removals are dropped
        // too.
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);

			CleanupEmptyRows(layoutRoot);
        }

        // MainContainer must exist or generation stops with an exception; each on-demand Filters
        // node's layout is parsed and its root's children are moved into MainContainer, discarding
        // the root element itself.
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            XmlNode filterNode = layoutRoot.SelectSingleNode(XPathExpression.Compile(@".//table[@controlName=""MainContainer""]").Expression);
            if (filterNode == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

            foreach (FiltersNode filtersNode in SelectElements(@"//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(filtersNode.GetLayout(s, layoutRoot));
                // ImportNode is needed because nodes from the freshly parsed document cannot be
                // appended to the panel document directly.
                XmlNode importedLayout = filterNode.OwnerDocument.ImportNode(doc.DocumentElement, true);
                // AppendChild moves the node out of importedLayout, so FirstChild advances each
                // pass and the loop ends once the imported root is empty.
                while (importedLayout.FirstChild != null)
                    filterNode.AppendChild(importedLayout.FirstChild);
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only ActionsNode children rendered as Toolbar get a bar; each parsed bar is appended
            // whole, root element included, at the end of the layout.
            foreach (ActionsNode actions in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string actionsLayout = actions.GetLayout(s, layoutRoot);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(actionsLayout);
                XmlNode importedLayout = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
                layoutRoot.AppendChild(importedLayout);
            }

            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        // Check if some of the grids has the SearchAction set. In that case, a search action must be generated outside grid layout structures.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that needs a search action is used, so at most one search button
            // is added per layout.
            BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (grid != null)
            {
                // The button goes into the first actionBar in document order, which may be one
                // just appended by GenerateActionBars.
                XmlNode actionBarNode = layoutRoot.SelectSingleNode(@"(.//actionBar)[1]");
                if (actionBarNode == null)
                {
                    // No actionBar defined in layout. Create action bar node.
                    actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBarNode);
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));

                XmlNode importedLayout = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
                actionBarNode.AppendChild(importedLayout);
            }
        }

        // A row is deletable when its descendants are only row, cell and table elements and none
        // of those tables has a controlName; e.g. row>cell>table without controlName is removed,
        // while row>cell>data or a table with controlName="Grid1" keeps it.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
			List<XmlNode> deletableRows = new List<XmlNode>();
			// The "//row" path is absolute, so it is evaluated from the document root rather than
			// from layoutRoot.
			XmlNodeList rows = layoutRoot.SelectNodes("//row");
			foreach (XmlNode row in rows)
			{
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
                {
					List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					if (tables == null || tables.Count() == 0)
						deletableRows.Add(row);
					else if (tables.All(table => table.Attributes["controlName"] == null))
						deletableRows.Add(row);
                }
            }
            // Removal is deferred until after the scan so the selected node list is not changed
            // while it is being iterated.
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // ContentTable must exist; its previous children are replaced by one row and cell per
        // child node that implements ISDLayoutGenerator and returns non-empty layout, in child
        // order.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
			XPathExpression contentTableExpression = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode tableToPlaceGeneratedControls = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
			if (tableToPlaceGeneratedControls == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

			StringBuilder sb = new StringBuilder();
			foreach (BaseDesignerNode node in this.Children)
			{
				if (!(node is ISDLayoutGenerator))
					continue;

				string nodeLayout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);

                if (nodeLayout != null && !string.IsNullOrEmpty(nodeLayout))
                {
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.BeginTableCell());
                    sb.Append(nodeLayout);
                    sb.Append(SDLayoutHelper.EndTableCell());
                    sb.Append(SDLayoutHelper.EndTableRow());
                }
            }
			tableToPlaceGeneratedControls.InnerXml = sb.ToString();
            // Row heights are fixed first, and then rows leading to full-screen items are forced
            // to 100%.
            SDLayoutHelper.FixRowHeightProperties(tableToPlaceGeneratedControls);

            UpdateRowStylePropertyForFullScreenItems(tableToPlaceGeneratedControls);

            this.ReplaceNode(contentTableExpression, tableToPlaceGeneratedControls, layoutRoot);
		}

		// When the settings generate Level1 actions in the layout, the FloatingActionsTable is
		// removed and nothing is generated; a layout without that table is left unchanged.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			XmlNode floatingActionsTable;
			StringBuilder sb;

			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			floatingActionsTable = layoutRoot.SelectSingleNode(XPathExpression.Compile(@".//table[@controlName=""FloatingActionsTable""]").Expression);
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTable != null)
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				return;
			}

			if (floatingActionsTable == null)
				return;

			sb = new StringBuilder();
			// Level1 actions already shown in a toolbar are skipped; each remaining one gets its
			// own row and cell, and the table's previous contents are replaced.
			foreach (BaseDesignerNode designerNode in SelectElements(@"//Action[@ButtonType=""Level1""]"))
			{
				ActionNode node = designerNode as ActionNode;
				if (node.IsIncludedInToolbar())
					continue;

				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(node.GetLayoutForButtonAction(layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}
			floatingActionsTable.InnerXml = sb.ToString();
		}

		// Removes the first ControlsDefinitionsTable under the layout; a layout without one is
		// left unchanged.
		static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlsDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(XPathExpression.Compile(@".//table[@controlName=""ControlsDefinitionsTable""]").Expression);
			if (controlsDefinitionsTable != null)
				controlsDefinitionsTable.ParentNode.RemoveChild(controlsDefinitionsTable);
		}

		bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		// Each EmbeddedPage variable name gets an "&" prefix, e.g. Foo becomes &Foo, to match the
		// form of the attribute values on data elements.
		IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			return SelectElements(@"//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the subtree holds a full-screen item: a grid, or a data element bound
		// to an embedded page variable; a tab element also counts, as does any element with such a
		// descendant.
		bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
			}
			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}
			// For a table, every direct child is processed and the table is full if any child is;
			// e.g. rows [grid row, label row without rowHeight] become 100% and pd.
			if (node.Name == "table")
			{
				bool[] isFull = new bool[node.ChildNodes.Count];

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					isFull[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
					// A full child always gets 100%; a non-full child keeps an existing rowHeight
					// and gets "pd" only when it has none.
					if (childNode.Attributes["rowHeight"] == null || isFull[i])
					{
						// Appending a new attribute with a name already present replaces the
						// existing attribute rather than adding a duplicate.
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = isFull[i] ? "100%" : "pd";
					}
				}

				return isFull.Any(b => b);
			}

			bool containsTab = false;
			if (node.Name == "tab")
				containsTab = true;

			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames))
					containsTab = true;
			}
			return containsTab;
		}

		// Throws when LayoutObject is unset or does not resolve to an SDPanel in the given model;
		// the panel XML is wrapped in a new detail root element.
		XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			if (LayoutObject == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			SDPanel sdroot = LayoutObject.GetKBObject(kBModel) as SDPanel;
			if (sdroot == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument xml = new XmlDocument();
			XmlElement detail = (XmlElement)xml.CreateElement("detail");
			sdroot.PatternPart.PanelElement.ToXml(detail, SerializationFormat.PublicFormat);
			xml.AppendChild(detail);
			return xml;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Double-checked locking on this instance ensures the cache is built once; it serializes
		// this designer's own KBObject, not LayoutObject.
		private void LoadCurrentLayouts()
		{
			SDForm instance = this;
			if (currentLayouts == null)
			{
				lock (instance)
				{
					if (currentLayouts == null)
					{
						SDPanel root = (FormDesignerPart.KBObject as SDPanel);
						XmlDocument xml = new XmlDocument();
						XmlElement detail = (XmlElement)xml.CreateElement("detail");
						root.PatternPart.PanelElement.ToXml(detail, SerializationFormat.PublicFormat);
						xml.AppendChild(detail);
						currentLayouts = xml;
					}
				}
			}
		}

		/// <summary>
		/// Searches the current layouts for the one with the same platform and orientation as the one requested.
		/// Returns null if none matches.
		/// </summary>
		/// <param name="layoutToFind">The layout to search for.</param>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();
			string platform = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;
			string orientation = (layoutToFind.Attributes["Orientation"] != null) ? (string)layoutToFind.Attributes["Orientation"].Value : null;
			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string layoutPlatform = layout.Attributes["Platform"] != null ? (string)layout.Attributes["Platform"].Value : null;
				string layoutOrientation = (layout.Attributes["Orientation"] != null) ? (string)layout.Attributes["Orientation"].Value : null;
				if (layoutPlatform == platform && layoutOrientation == orientation)
				{
					return layout;
				}
			}

			return null;
		}

		// Inherited code is stripped of its own Composite markers so the output has exactly one
		// Composite/EndComposite pair around it and the user section.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper ums = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(ums.GetUserSectionStart());
			sb.AppendLine(ums.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		// No generated code for the user start event.
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			return string.Empty;
		}

		// No generated code for the user refresh event.
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		// Inherited code first, then the user section, then a Do call to the UserRefresh event, so
		// user refresh logic runs after it.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper ums = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(ums.GetUserSectionStart());
			sb.AppendLine(ums.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		// Same shape as the refresh event, ending in a Do call to the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper ums = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(ums.GetUserSectionStart());
			sb.AppendLine(ums.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return sb.ToString();
		}

		// No parameters are declared for any generated method, and user parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

        // Collects each LayoutContent node's standard source for eventId; nodes that are not
        // LayoutContentNode, and blank or whitespace-only code, are skipped.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode node in SelectElements(".//LayoutContent"))
            {
                LayoutContentNode lcn = node as LayoutContentNode;
                if (lcn == null)
                    continue;

                string code = lcn.GetStandardMethodSource(eventId);
                if (removeCompositeMarker && !string.IsNullOrEmpty(code))
                {
                    // EndComposite is removed before Composite because the second pattern would
                    // otherwise match inside EndComposite and leave "End" behind; both matches
                    // ignore case.
                    code = Regex.Replace(code, "EndComposite", "", RegexOptions.IgnoreCase);
                    code = Regex.Replace(code, "Composite", "", RegexOptions.IgnoreCase);
                }

                if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(code.Trim()))
                    continue;

                sb.AppendLine();
                // Each inherited block is wrapped in //+ and //- comment lines naming its layout.
                sb.AppendLine(String.Format(@"//+ Code inherited form layout {0} start", lcn.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                sb.AppendLine(code);
                sb.AppendLine(String.Format(@"//- Code inherited form layout {0} end", lcn.DynamicLayout.GetName(this.FormDesignerPart.Model)));
            }
        }

        // Iterator: ActivityList and ActivityListItem are always yielded, and the other variables
        // only when some grid or action needs them; the conditions are checked when the sequence
        // is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {

            Variable var;

            var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList", var);
            yield return new FormVariable(var, "ActivityList");

            var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
            yield return new FormVariable(var, "ActivityListItem");

            IEnumerable<BaseGridNode> grids = GetGridNodes();

            // Paging needs start and count as NUMERIC(10); searching needs SearchText
            // VARCHAR(1000) and SearchField NUMERIC(10).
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

            // Confirmation needs a VARCHAR(100) message and two Boolean flags.
            if (ContainsConfirmActions())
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

        // True when at least one Action node has Confirm set to Conditional.
        private bool ContainsConfirmActions()
        {
            return !SelectElements(@"//Action[@Confirm=""Conditional""]").IsEmpty();
        }

        // Selects FreeStyleGrid and LayoutGrid nodes and casts each to BaseGridNode.
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            return SelectElements(@"//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

		#region Overriden Methods
		public override int GetHelpPageId()
		{
			return 20913;
		}
		#endregion
		#region Static Methods
		// Replaces the first node matched by the expression under the given root; the match must
		// exist and have a parent, or the call throws.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode wpNodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			wpNodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, wpNodeToReplace);
		}
		#endregion
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode wpNodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			wpNodeToReplace.ParentNode.ReplaceChild(newNode, wpNodeToReplace);
		}
	}
}
