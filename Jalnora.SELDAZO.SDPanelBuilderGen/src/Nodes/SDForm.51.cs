/*
 * Builds the layout XML and event source for a SD panel designer root node. GetLayout serializes
 * the panel element of the referenced layout SDPanel into a detail document. For each layout
 * element it picks a LayoutSize and fills it: child layouts go into ContentTable, on-demand
 * filters into MainContainer, Level1 actions into FloatingActionsTable, and toolbar actions plus a
 * search action go into action bars, before helper tables and empty rows are stripped. Grid data
 * is appended after the layout XML. A cache of the panel's own serialized layouts is cleared at
 * the start and end of GetLayout and rebuilt lazily by GetCurrentLayoutFromXML. The event
 * generators copy standard code from LayoutContent nodes, and GetVariables yields only the
 * variables the grids and conditional confirms call for.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The variable, method and control names declared here are the ones the members below produce:
    // GetVariables yields FormVariables under these variable names, and GenerateStartEvent and
    // GenerateRefreshEvent emit a Do call to the event names resolved for UserStart and
    // UserRefresh, whose own bodies are empty.
    [
       VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InnerReferencesOnly, "ConfirmationRequired"),
       VariableDef("SearchField", VariableVisibilityType_Enum.InnerReferencesOnly, "SearchField"),
       VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InnerReferencesOnly, "ConfirmMessage"),
       VariableDef("ConfirmResponse", VariableVisibilityType_Enum.InnerReferencesOnly, "ConfirmResponse"),
       VariableDef("ActivityListItem", VariableVisibilityType_Enum.InnerReferencesOnly, "ActivityListItem"),
       VariableDef("count", VariableVisibilityType_Enum.InnerReferencesOnly, "count"),
       VariableDef("OrderBy", VariableVisibilityType_Enum.InnerReferencesOnly, "OrderedBy"),
       NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title"),
       MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMembers, "Start"),
       MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMembers, "ClientStart"),
       MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMembers, "Refresh"),
       ControlDef("TableConditionalConfirm", ControlType_Enum.HiddenControl, ControlVisibilityType_Enum.PublicMembers, "TableConditionalConfirm"),
       VariableDef("SearchText", VariableVisibilityType_Enum.InnerReferencesOnly, "SearchText"),
       VariableDef("start", VariableVisibilityType_Enum.InnerReferencesOnly, "start"),
       MethodDef("UserStart", MethodType_Enum.UserSection, MethodVisibilityType_Enum.Internal, "'U_Start'"),
       MethodDef("UserRefresh", MethodType_Enum.UserSection, MethodVisibilityType_Enum.Internal, "'U_Refresh'"),
       VariableDef("ActivityList", VariableVisibilityType_Enum.InnerReferencesOnly, "ActivityList")
    ]

    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        /// <inheritdoc/>
        public override string InternalCaption
        {
            get
            {
                // An empty or missing Title falls back to the base caption, so the node always
                // shows some caption.
                if (string.IsNullOrEmpty(Title))
                {
                    return base.InternalCaption;
                }

                return Title;
            }
        }

        /// <summary>
        /// Caption default value
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title
        {
            // Title is kept in the node's property bag. GetLayout also copies it into the SDPanel
            // description.
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// LayoutObject to use as base for generate de layout of the SD Panel 
        /// </summary>
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference LayoutObject
        {
            // When unset, the OnParentChange resolver lets GetDefaultValue supply the LayoutObject
            // from the designer settings.
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }

        /// <summary>
        /// Manage the default values of the properties
        /// </summary>
        /// <param name="propertyName">PropertyName to obtain the default value</param>
        /// <param name="properties">list of the actual properties</param>
        /// <param name="value">Value of the default value of the property</param>
        /// <returns>True when the default value was resolved</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // LayoutObject is the only property with a resolver here. Any other name reaching this
            // method raises an exception that carries the property name and node path.
            if (string.Equals(propertyName, "LayoutObject"))
            {
                // The default comes from the designer-wide SDPanelDesignerSettings, so every new
                // form starts from the same layout object.
                value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).LayoutObject;
                return true;
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Methods to Get commands to addGrid
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The six commands are yielded lazily, in this fixed order: three add grids and three
            // add attributes, each from a transaction, a data provider or an SDT.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        // Holds the panel's own serialized layouts for GetCurrentLayoutFromXML. It is null when
        // not yet loaded or after a clear.
        private XmlDocument currentLayouts = null;

        /// <summary>
        /// Methods to Get Layout for generator code
        /// </summary>
        public string GetLayout()
	        {
            // Clearing first makes lookups during this run read the panel's current state, not a
            // document cached by an earlier run.
            ClearCurrentLayoutCache();
            // The result is a detail document built from the LayoutObject template, not from this
            // panel, and it throws if LayoutObject is unset or does not resolve to an SDPanel.
            var currentLayout = GetLayoutObjectXML(FormDesignerPart.Model);

            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// Each layout element, for instance one per platform and orientation, is sized and
			// filled on its own, in document order.
			foreach (XmlNode layoutData in currentLayout.SelectNodes("//layout"))
			{
				var size = GetLayoutSizeFromLayout(layoutData);

	                UpdateLayoutContent(layoutData, size);
	            }

	            // The returned text is the detail element's inner XML, so the detail wrapper
	            // itself is dropped, followed by each grid's appended data.
	            StringBuilder sb = new StringBuilder();

	            sb.Append(currentLayout.DocumentElement.InnerXml);

			// Grid data is appended after all layouts are complete, outside any layout element.
			foreach (var gridNode in GetGridNodes())
			{
				gridNode.AppendGridData(sb);
			}

            // The cache is cleared again so the serialized panel is not kept between runs.
            ClearCurrentLayoutCache();

	            return sb.ToString();
	        }

		// Picks the size from the table's formClass when it names one of the four sizes. Otherwise
		// the platform settings size is shifted down one step: Small gives ExtraSmall, Medium
		// gives Small, Large gives Medium, and anything else gives ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// Assumes every layout has a direct table child; if the table has no formClass
			// attribute, the platform size is used instead.
			string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;

			// Example: formClass "Large" returns Large directly. A missing or unknown formClass,
			// such as "Huge", falls through to the platform lookup below.
			switch (formClass)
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

			// The platform element is looked up from the layout node and the model. Only its Size
			// string is used.
			string elementSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;

			switch (elementSize)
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

	        // The order matters. ContentTable must be filled before action bars are appended, and
	        // the search action needs the action bars added by GenerateActionBars. Removing the
	        // definitions table comes before row cleanup, so rows emptied by that removal are
	        // deleted too.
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
        /// Generate Dialogs in the LayoutRoot
        /// </summary>
        /// <param name="layoutRoot">Xml Layout</param>
        /// <param name="s">Layout Size</param>
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            // MainContainer is required. Without it, on-demand filter dialogs have no place to go,
            // and an exception is thrown.
            XPathExpression mainContainerExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode mainContainer = layoutRoot.SelectSingleNode(mainContainerExpression.Expression);

            if(mainContainer == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }
            // Only filters whose VisualizationMode is OnDemand produce dialog content here.
            foreach (FiltersNode filterForSearch in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument doc = new XmlDocument();
                // Each filter returns its layout as an XML string, which is parsed into a separate
                // document before import.
                doc.LoadXml(filterForSearch.GetLayout(s, layoutRoot));
                // ImportNode copies the filter's root into this layout's document so its children
                // can be appended here.
                XmlNode filterNode = mainContainer.OwnerDocument.ImportNode(doc.DocumentElement, true);
                // Only the children of the filter's root are moved, not the root itself.
                // AppendChild takes each node away from its old parent, so FirstChild advances
                // until the root is empty.
                while (filterNode.FirstChild != null)
                {
                    mainContainer.AppendChild(filterNode.FirstChild);
                }
            }
        }

		/// <summary>
		/// Generate Action Bars in the LayoutRoot
		/// </summary>
		/// <param name="layoutRoot">Xml Layout</param>
		/// <param name="s">Layout Size</param>
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
            // Only direct children of type ActionsNode whose Render is Toolbar become action bars.
            // Each is appended whole as a new child of the layout root.
            IEnumerator<ActionsNode> toolbarActionsEnumerator = (from a in GetChildrenByType<ActionsNode>() where a.Render == ActionsNode.ActionsRender_Enum.Toolbar
                                                                 select a).GetEnumerator();

            while (toolbarActionsEnumerator.MoveNext())
            {
                string actionBarXML = toolbarActionsEnumerator.Current.GetLayout(s, layoutRoot);
                XmlDocument actionBarDocument = new XmlDocument();
                actionBarDocument.LoadXml(actionBarXML);
                XmlNode importedActionBarToolbar = layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);
                layoutRoot.AppendChild(importedActionBarToolbar);
            }
            // Runs after the toolbars are appended, so the search action can join the first of
            // them instead of a new bar.
            AppendSearchActionIfNecessary(layoutRoot, s);
		}

		/// <summary>
		/// Appends a searchAction in the first actionBar element of the layout.
		/// </summary>
		/// <param name="layoutRoot">Xml Layout</param>
		/// <param name="s">Layout Size</param>
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action contributes one, so at most one
			// search button is added per layout.
			var gridWithSearchAction = (from g in GetGridNodes()
										where g.RequiresSearchAction()
										select g).FirstOrDefault();

			if (gridWithSearchAction != null)
			{
				// The parentheses make this the first actionBar in document order under the
				// layout, not the first actionBar child of each parent.
				XmlNode mainActionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

				if (mainActionBarNode == null)
				{
					// If no action bar exists, an empty actionBar element is created at the end of
					// the layout to hold the search button.
					mainActionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);

					layoutRoot.AppendChild(mainActionBarNode);
				}

				XmlDocument searchActionBarDocument = new XmlDocument();
				searchActionBarDocument.LoadXml(gridWithSearchAction.GetSearchButtonLayout(layoutRoot, s));

				XmlNode availableImportedNode = layoutRoot.OwnerDocument.ImportNode(searchActionBarDocument.DocumentElement, true);
				mainActionBarNode.AppendChild(availableImportedNode);
			}
		}

        /// <summary>
        /// Remove leftovers that are generated from within GX
        /// </summary>
        /// <param name="layoutRoot">Xml Layout</param>
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            // A row is deleted when everything under it is only rows, cells and tables, and none
            // of those tables has a controlName. Rows are collected first and removed after the
            // loop, so the document is not changed while the query result is being read.
            List<XmlNode> rowNodes = new List<XmlNode>();

            foreach (var queryNode in layoutRoot.SelectNodes("//row"))
            {
                // Any other descendant element, such as data or grid, means the row has content
                // and is kept.
                if (((XmlNode)queryNode).SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                {
                    continue;
                }
                var queryTableList = new List<XmlNode>(from XmlNode tableInQuery in ((XmlNode)queryNode).SelectNodes(".//table") select tableInQuery);
                // Example: a row holding a cell with an unnamed table is deleted, while a row
                // holding a table named ContentTable is kept.
                if (queryTableList.Count == 0 ||
                    queryTableList.All(table => table.Attributes["controlName"] == null))
                {
                    rowNodes.Add((XmlNode)queryNode);
                }
            }

            rowNodes.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

		/// <summary>
		/// Generate the SD Panel content in the LayoutRoot
		/// </summary>
		/// <param name="layoutRoot">Xml Layout</param>
		/// <param name="s">Layout Size</param>
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
            // The same compiled expression is used again by ReplaceNode below to find the
            // ContentTable.
            XPathExpression placeHolderExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");

		    XmlNode contentPlaceHolder = layoutRoot.SelectSingleNode(placeHolderExpression.Expression);

			// A layout without a ContentTable cannot receive the form's content, so generation
			// stops with an exception.
			if (contentPlaceHolder == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

		    StringBuilder layoutSb = new StringBuilder();

		    string layout = null;

			// Children that are not layout generators, or that return empty layout, add nothing.
			// Each other child gets its own row and cell, in child order.
			foreach (var node in Children)
			{
				if (!(node is ISDLayoutGenerator)) continue;

		        layout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);

				if (!string.IsNullOrEmpty(layout))
				{
					layoutSb.Append(SDLayoutHelper.BeginTableRow());
					layoutSb.Append(SDLayoutHelper.BeginTableCell());
                    layoutSb.Append(layout);
					layoutSb.Append(SDLayoutHelper.EndTableCell());
					layoutSb.Append(SDLayoutHelper.EndTableRow());
				}
			}

            // Setting InnerXml replaces any template content of ContentTable with the generated
            // rows.
            contentPlaceHolder.InnerXml = layoutSb.ToString();

		    // Row heights are fixed first. The full-screen pass that follows sets rowHeight again
		    // on rows that hold a grid or an embedded page.
		    SDLayoutHelper.FixRowHeightProperties(contentPlaceHolder);
			UpdateRowStylePropertyForFullScreenItems(contentPlaceHolder);
			ReplaceNode(placeHolderExpression, contentPlaceHolder, layoutRoot);
		}

        /// <summary>
        /// Generate Floating Action in the LayoutRoot
        /// </summary>
        /// <param name="layoutRoot">Xml Layout</param>
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            // When Level1 actions are generated in the layout itself, the floating placeholder is
            // removed instead of filled.
            SDPanelDesignerSettings settings = (SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode floatingActionButtonsPlaceHolder = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (floatingActionButtonsPlaceHolder != null)
                {
                    floatingActionButtonsPlaceHolder.ParentNode.RemoveChild(floatingActionButtonsPlaceHolder);
                }
                return;
            }
            StringBuilder layoutFloatingAction = new StringBuilder();

            // Every Level1 action is examined. Those already included in a toolbar are skipped so
            // they are not shown twice.
            IEnumerator<BaseDesignerNode> level1Actions = ((IEnumerable<BaseDesignerNode>)SelectElements("//Action[@ButtonType=\"Level1\"]")).GetEnumerator();

            while (level1Actions.MoveNext())
            {
                ActionNode floatingAction = level1Actions.Current as ActionNode;
                if (!floatingAction.IsIncludedInToolbar())
                {
                    layoutFloatingAction.Append(SDLayoutHelper.BeginTableRow());
                    layoutFloatingAction.Append(SDLayoutHelper.BeginTableCell());
                    layoutFloatingAction.Append(floatingAction.GetLayoutForButtonAction(layoutRoot));
                    layoutFloatingAction.Append(SDLayoutHelper.EndTableCell());
                    layoutFloatingAction.Append(SDLayoutHelper.EndTableRow());
                }
            }
            // The placeholder's existing content is replaced. With no qualifying actions it is
            // left empty.
            floatingActionButtonsPlaceHolder.InnerXml = layoutFloatingAction.ToString();
        }

		/// <summary>
		/// Removes the node with controlName="ControlsDefinitionsTable" in layout scope
		/// </summary>
		/// <param name="layoutRoot">The root of the layout.</param>
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			// The table of control definitions is removed from the final layout, and a layout
			// without one is left unchanged.
			XmlNode controlsDefinitionsNode = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlsDefinitionsNode != null)
			{
				controlsDefinitionsNode.ParentNode.RemoveChild(controlsDefinitionsNode);
			}
		}

        /// <summary>
        /// Updates the style property for the full screen items.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>If the grid is full screen</returns>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            // Embedded page names are computed once here and passed down the recursion, not
            // re-queried for every node.
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        /// <summary>
        /// Gets the embedded pages variable names.
        /// </summary>
        /// <returns>Embedded pages variable names.</returns>
        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Each name is the EmbeddedPage variable prefixed with "&", the form in which a data
            // node's attribute value refers to it.
            return SelectElements("//EmbeddedPage").Select(n => "&" + ((BaseDesignerNode)n).GetVariableNameFromId("EmbeddedPage"));
        }

        /// <summary>
        /// Updates the row style property for full screen items.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="embeddedPagesVariableNames">The embedded pages variable names.</param>
        /// <returns>If the grid is full screen</returns>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            //if is a grid -> fullscreen.
            //if it is a data control and the attribute is bound to an embedded page -> fullscreen.
            //If it is a table loop in all childs to check if it has a MobileGrid, if it has, block the childs(row) with the property 'style:rowHeight' to 100%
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
                // Full-screen results are kept per child so that each row's height can be set and
                // the table can report whether any child was full screen.
                bool[] isFullScreenChild = new bool[node.ChildNodes.Count];

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode childNode = node.ChildNodes.Item(i);
                    isFullScreenChild[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);

                    // A child missing rowHeight gets "pd". A full-screen child gets "100%" even if
                    // it had a value. Other existing values are kept. Example: a table whose first
                    // row holds a grid and whose second row has no rowHeight ends with "100%" and
                    // "pd", and returns true.
                    if (childNode.Attributes["rowHeight"] == null || isFullScreenChild[i])
                    {
                        // Appending an attribute with an existing name replaces the old one in the
                        // collection, so there is never a duplicate rowHeight.
                        childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
                        childNode.Attributes["rowHeight"].Value = isFullScreenChild[i] ? "100%" : "pd";
                    }
                }

                return isFullScreenChild.Any(b => b);
            }

            // Nodes that are not grids, data or tables are full screen if any descendant is. Every
            // child is still visited so nested tables get updated.
            bool isParentFullScreen = false;

            foreach (XmlNode childNode in node.ChildNodes)
            {
                isParentFullScreen |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
            }

            return isParentFullScreen;
        }

        /// <summary>
        /// Gets the layout object XML.
        /// </summary>
        /// <param name="kBModel">The k b model.</param>
        /// <returns>A xml with the structure of the pattern instance. </returns>
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            // Both a missing reference and one that does not resolve to an SDPanel give the same
            // not-found exception.
            KBObjectReference layoutObjectReference = this.LayoutObject;
            if (layoutObjectReference == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            SDPanel layoutObject = layoutObjectReference.GetKBObject(kBModel) as SDPanel;
            if (layoutObject == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            XmlDocument doc = new XmlDocument();
            XmlElement element = (XmlElement)doc.CreateElement("detail");
            // The panel element is written in Generator format under a new detail root, which
            // GetLayout later drops.
            layoutObject.PatternPart.PanelElement.ToXml(element, SerializationFormat.Generator);
            doc.AppendChild(element);

            return doc;
        }

        /// <summary>
        /// Clears the cache of the previously read current layout definitions.
        /// </summary>
        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

		/// <summary>
		/// Loads the current layout definitions.
		/// </summary>
		private void LoadCurrentLayouts()
		{
			// Fast path. After the first load, later calls return without locking until the cache
			// is cleared.
			if (currentLayouts != null)
				return;

			// Checked again under the lock, so only one thread builds the document when several
			// call at once.
			lock (this)
			{
				if (currentLayouts != null)
					return;

				// Unlike GetLayoutObjectXML, this serializes this node's own SDPanel, not the
				// referenced layout object.
				SDPanel currentLayoutObject = FormDesignerPart.KBObject as SDPanel;
				XmlDocument doc = new XmlDocument();
				XmlElement element = (XmlElement)doc.CreateElement("detail");
				currentLayoutObject.PatternPart.PanelElement.ToXml(element, SerializationFormat.Generator);
				doc.AppendChild(element);

				currentLayouts = doc;
			}
		}
		/// <summary>
		/// Gets the current layout from XML.
		/// </summary>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			// The cache is built on first use after a clear, so a call made after GetLayout has
			// finished builds it again.
			LoadCurrentLayouts();

			// A missing Platform or Orientation attribute is read as null, and null matches only a
			// layout that also lacks it.
			string platformValue = layoutToFind.Attributes["Platform"] is null? null : layoutToFind.Attributes["Platform"].Value;
			string orientationValue = layoutToFind.Attributes["Orientation"] is null ? null : layoutToFind.Attributes["Orientation"].Value;
			foreach (XmlNode layoutNode in currentLayouts.SelectNodes("//layout"))
			{
				string thisPlatformValue = layoutNode.Attributes["Platform"] is null? null : layoutNode.Attributes["Platform"].Value;
				string thisOrientationValue = layoutNode.Attributes["Orientation"] is null? null : layoutNode.Attributes["Orientation"].Value;
				// The first layout with the same Platform and Orientation wins. Example: Platform
				// "X" with no Orientation matches only a layout that has Platform "X" and no
				// Orientation attribute. With no match the method returns null.
				if (thisPlatformValue == platformValue)
				{
					if (thisOrientationValue == orientationValue)
					{
						return layoutNode;
					}
				}
			}
			return null;
		}

         /// <summary>
        /// Generates the client start event.
        /// </summary>
        /// <returns>Generated code.</returns>
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            var sb = new StringBuilder();

            // ClientStart is wrapped in one Composite block, so the inherited code below is
            // appended with its own markers removed.
            sb.AppendLine("Composite");
            AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

            // An empty user section is emitted between the start and end markers so user code has
            // a place to go.
            UserMethodGeneratorHelper userCode = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(userCode.GetUserSectionStart());
            sb.AppendLine(userCode.GetUserSectionEnd());

            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        /// <summary>
        /// Generates the user start event calls.
        /// </summary>
        /// <returns> Empty string</returns>
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            // The user event bodies are generated empty. Start and Refresh only emit a Do call to
            // them.
            return string.Empty;
        }

        /// <summary>
        /// Generates the user refresh event calls.
        /// </summary>
        /// <returns> Empty string</returns>
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        /// <summary>
        /// Generates the refresh event.
        /// </summary>
        /// <returns>Generated code.</returns>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            var sb = new StringBuilder();

            // Refresh keeps the inherited Composite markers as they are, then calls the user
            // refresh event after the user section.
            AppendDynamicLayoutStandardCode(sb, "Refresh", false);

            UserMethodGeneratorHelper userCode = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(userCode.GetUserSectionStart());
            sb.AppendLine(userCode.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        /// <summary>
        /// Generates the start event.
        /// </summary>
        /// <returns>Generated code.</returns>
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            var sb = new StringBuilder();

            // Same shape as Refresh: inherited standard code, an empty user section, then a Do of
            // the user start event.
            AppendDynamicLayoutStandardCode(sb, "Start", false);

            UserMethodGeneratorHelper userCode = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(userCode.GetUserSectionStart());
            sb.AppendLine(userCode.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
            return sb.ToString();
        }

        /// <summary>
        /// Method to get the method for use as signature for code generation
        /// </summary>
        /// <param name="method">Method definition</param>
        /// <returns>Always null</returns>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No event here takes parameters, so no signature text is produced.
            return null;
        }

        /// <summary>
        /// Method for get if a method has user parameters or not
        /// </summary>
        /// <param name="method">Method definition</param>
        /// <returns>Always false</returns>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Appends dynamic layout standard code.
        /// </summary>
        /// <param name="sb">String builder.</param>
        /// <param name="eventId">Standard event method name.</param>
        /// <param name="removeCompositeMarker">Indicates if the "Composite" and "EndComposite" markers will be removed.</param>
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            // Each LayoutContent node anywhere below this form may contribute standard code for
            // the requested event, in selection order.
            var layoutContentEnumerator = ((IEnumerable<BaseDesignerNode>)SelectElements(".//LayoutContent")).GetEnumerator();

            while (layoutContentEnumerator.MoveNext())
            {
                if (layoutContentEnumerator.Current is LayoutContentNode layoutContent)
                {
                    var eventStandardSource = layoutContent.GetStandardMethodSource(eventId);
                    // Remove "EndComposite" and "Composite" markers if this is explicitly requested
                    if (removeCompositeMarker && !string.IsNullOrEmpty(eventStandardSource))
                    {
                        // EndComposite is removed before Composite. Doing it the other way round
                        // would leave "End" behind from each EndComposite. Both replacements
                        // ignore case.
                        eventStandardSource = Regex.Replace(eventStandardSource, "EndComposite", "", RegexOptions.IgnoreCase);
                        eventStandardSource = Regex.Replace(eventStandardSource, "Composite", "", RegexOptions.IgnoreCase);
                    }
                    if (!string.IsNullOrEmpty(eventStandardSource))
                    {
                        // Code that is only whitespace after marker removal is skipped, so no
                        // empty start and end comment block is written.
                        if (string.IsNullOrWhiteSpace(eventStandardSource.Trim()))
                            continue;
                        sb.AppendLine();
                        // The inherited code is bracketed by start and end comments naming the
                        // source layout, with a blank line before each block.
                        sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
                        sb.AppendLine(eventStandardSource);
                        sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
                    }
                }
            }
        }

        /// <summary>
        /// Checks if has confirms action.
        /// </summary>
        /// <returns>If there is an action with conditional confirmation</returns>
        private bool ContainsConfirmActions()
        {
            // True when at least one Action has Confirm set to Conditional. GetVariables uses this
            // to add the confirm dialog variables.
            return !SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
        }

        /// <summary>
        /// Yields the grids.
        /// </summary>
        /// <returns>Grid nodes</returns>
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Both free-style and layout grids are returned, anywhere under this form.
            return from g in SelectElements("//FreeStyleGrid | //LayoutGrid") select g as BaseGridNode;
        }

        #region Variables

        /// <summary>
        /// Enumerates the system variables.
        /// </summary>
        /// <param name="varPart">Variable part.</param>
        /// <returns>
        /// System variables.
        /// </returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable cVariable;

			// The activity list and its item are always yielded, with types parsed from the named
			// SDT and its item.
			cVariable = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList", cVariable);
			yield return new FormVariable(cVariable, "ActivityList");

			cVariable = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", cVariable);
			yield return new FormVariable(cVariable, "ActivityListItem");

			// Each variable group below is yielded only when at least one grid needs it, and each
			// group is yielded once no matter how many grids ask.
			var grids = GetGridNodes();

            // start and count are numeric, length 10, for paging.
            if (grids.Any(grid => grid.RequiresPagingVariables()))
            {
                cVariable = new Variable(varPart);
                cVariable.Type = eDBType.NUMERIC;
                cVariable.Length = 10;
                yield return new FormVariable(cVariable, "start");

                cVariable = new Variable(varPart);
                cVariable.Type = eDBType.NUMERIC;
                cVariable.Length = 10;
                yield return new FormVariable(cVariable, "count");
            }

            // SearchText is character, length 1000, and SearchField is numeric, length 10.
            if (grids.Any(grid => grid.RequiresSearchVariables()))
			{
				cVariable = new Variable(varPart);
				cVariable.Type = eDBType.CHARACTER;
				cVariable.Length = 1000;
				yield return new FormVariable(cVariable, "SearchText");

				cVariable = new Variable(varPart);
				cVariable.Type = eDBType.NUMERIC;
				cVariable.Length = 10;
				yield return new FormVariable(cVariable, "SearchField");
			}

			// This variables are used to show/hide the confirm dialog if some action confirm is required
			if (this.ContainsConfirmActions())
			{
				// A new Variable is built for each yield, so the yielded FormVariables never share
				// an instance.
				cVariable = new Variable(varPart);
				cVariable.Type = eDBType.CHARACTER;
				cVariable.Length = 100;
				yield return new FormVariable(cVariable, "ConfirmMessage");

				cVariable = new Variable(varPart);
				cVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(cVariable, "ConfirmationRequired");

				cVariable = new Variable(varPart);
				cVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(cVariable, "ConfirmResponse");
			}

            yield break;
		}
        #endregion

        /// <summary>
        /// Gets the help page id.
        /// </summary>
        /// <returns>
        /// The help page id.
        /// </returns>
        public override int GetHelpPageId()
        {
            return 20913;
        }

        // Finds the first match of the expression in the given node and puts the new node in its
        // place in the same parent. It throws if nothing matches.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument){
            XmlNode originalNode = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            originalNode.ParentNode.ReplaceChild((XmlNode)newNode, originalNode);
        }

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			// Same as the static overload, with typed arguments. The match is found again each
			// time this is called.
			XmlNode originalNode = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			originalNode.ParentNode.ReplaceChild(newNode, originalNode);
		}
	}
}
