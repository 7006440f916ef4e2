/*
 * Builds an SD panel's layout and event source from the designer node tree. GetLayout loads a
 * template panel as XML. For each of its layout elements it fills the content table from the child
 * nodes, then adds on-demand filter dialogs, floating action buttons, toolbar action bars and a
 * search action. It then drops the control definitions table and empty rows, and finally appends
 * grid data. Row heights are adjusted so that full-screen grids, embedded pages and tabs fill
 * their rows. A cached XML copy of the edited panel's current layouts is built on demand and
 * cleared at the start and end of each GetLayout run.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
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
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Root designer node of an SD panel. The attributes declare the hidden variables, the hidden
	// table control, and the events and subroutines whose bodies are supplied by the methods
	// marked with BaseDesignerNodeMethodImplementer using the same id.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.NoVisible, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.NoVisible, "ActivityListItem", true)]
	[VariableDef("start", VariableVisibilityType_Enum.NoVisible, "start", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NoVisible, "ConfirmationRequired", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.NoVisible, "SearchField", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.NoVisible, "SearchText", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.NoVisible, "ConfirmResponse", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NoVisible, "ConfirmMessage", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.NoVisible, "OrderedBy", true)]
	[VariableDef("count", VariableVisibilityType_Enum.NoVisible, "count", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.ControlNoVisible, "TableConditionalConfirm", true)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("UserStart", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Uses Title as the caption and falls back to the base caption when Title is null or
		// empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
					return base.InternalCaption;
				return Title;
			}
		}

		// Panel title; GetLayout also copies it into the edited object's description property.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set
			{ 
				SetPropertyValue("Title", value);
			}
		}

		// Reference to the SD panel used as the layout template. Its default comes from the
		// designer settings through GetDefaultValue, and GetLayoutObjectXML throws when it is null
		// or does not resolve to an SD panel.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		// Only LayoutObject has a default, read from the designer part's SDPanelDesignerSettings;
		// any other property name throws with that name and this node's path.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				//This is the only default value that we have for this type of node
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		//Use this to implement commands that appear in the Toolbox.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The commands are yielded lazily, so each enumeration creates new command instances.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		#region Layout Generation
		// Produces the final layout text from a fresh copy of the template. The result holds the
		// processed layout elements side by side with no common root, followed by the data of
		// every grid.
		public string GetLayout()
		{
			XmlDocument mergedLayout;
			StringBuilder htmlLayout;

            // Clears the cache first so that GetCurrentLayoutFromXML reloads the panel's present
            // layouts instead of ones left from an earlier run.
            ClearCurrentLayoutCache();
            // The template's XML is the working copy that every later step edits.
            mergedLayout = GetLayoutObjectXML(FormDesignerPart.Model);
            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

            // Each layout element gets its own size class and its own generated content.
            foreach (XmlNode layoutNode in mergedLayout.SelectNodes("//layout"))
            {
                LayoutSize layoutSize = GetLayoutSizeFromLayout(layoutNode);
                UpdateLayoutContent(layoutNode, layoutSize);
            }

            htmlLayout = new StringBuilder();
            // Keeps only the inner XML of the detail wrapper created by GetLayoutObjectXML, so the
            // wrapper itself never appears in the output.
            htmlLayout.Append(mergedLayout.DocumentElement.InnerXml);

            foreach (BaseGridNode gridNode in GetGridNodes())
                gridNode.AppendGridData(htmlLayout);

            // Clears the cache again so the cached document does not outlive this call.
            ClearCurrentLayoutCache();
			return htmlLayout.ToString();
		}

		// A formClass attribute on the layout's first table child takes priority. Otherwise the
		// platform size is shifted one step down: a Medium platform yields Small and a Large one
		// yields Medium. Unknown or missing values end as ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string layoutSize = layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;
			switch (layoutSize)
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

			layoutSize =
				SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model)
					.Size;
			switch (layoutSize)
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

		// Row cleanup runs last so that a row left empty by an earlier step, such as the removal
		// of the control definitions table, is also removed.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);

			//This method has to be called after calling GenerateSDPanelContent
			//as it relies on the fact that the main container table is identified with the attribute controlName=MainContainer
			GenerateDialogs(layoutRoot, s);

			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		/// <summary>
		/// This method has to be called after calling GenerateSDPanelContent since
		/// it relies on the fact that the main container table is identified with the attribute controlName=MainContainer
		/// </summary>
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			// The XPath is relative, so only the main container inside this layout is found. A
			// layout without one cannot host dialogs, and an exception is thrown.
			XPathExpression containerSelector = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");

			XmlNode containerNode = (XmlNode)layoutRoot.SelectSingleNode(containerSelector.Expression);
			if (containerNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

			// SelectElements queries the designer node tree, not the XML. Each Filters node shown
			// on demand adds its layout to the main container.
			foreach (FiltersNode filters in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument filtersLayout = new XmlDocument();
				filtersLayout.LoadXml(filters.GetLayout(s, layoutRoot));
				XmlNode layoutDocFilters = containerNode.OwnerDocument.ImportNode(filtersLayout.DocumentElement, true);

				// AppendChild moves the node out of its imported parent, so taking FirstChild
				// repeatedly moves every child, in order, until none remain.
				while (layoutDocFilters.FirstChild != null)
				{
					containerNode.AppendChild(layoutDocFilters.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only actions rendered as a toolbar become action bars, and each one is appended
			// directly under the layout root.
			foreach (ActionsNode action in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string layout = action.GetLayout(s, layoutRoot);
				XmlDocument layoutDoc = new XmlDocument();
				layoutDoc.LoadXml(layout);
				XmlNode actionsNode = layoutRoot.AppendChild(layoutRoot.OwnerDocument.ImportNode(layoutDoc.DocumentElement, true));
			}
			// Runs after the toolbar bars exist, so the search button joins the first of them
			// instead of a new bar.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action contributes a button, so each layout
			// gets at most one search button.
			BaseGridNode gridWithSearch = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (gridWithSearch != null)
			{
                // Reuses the layout's first actionBar and creates one only when no toolbar
                // produced any.
                XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionBar == null)
                {
                    actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBar);
                }
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(gridWithSearch.GetSearchButtonLayout(layoutRoot, s));
				XmlNode imported = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
                actionBar.AppendChild(imported);
			}
		}

		// Removes a row when it contains nothing but rows, cells and tables and none of its nested
		// tables has a controlName, for example a row holding only an unnamed empty table. The
		// XPath starts at the document root, so rows of every layout in the document are checked.
		// Removal is deferred until after the loop finishes iterating the selected rows.
		private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> cleanup = new List<XmlNode>();
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                    continue;

                List<XmlNode> tables = new List<XmlNode>((row.SelectNodes(".//table")).OfType<XmlNode>());
                if (tables.Count() == 0 || tables.All(table => table.Attributes["controlName"] == null))
                    cleanup.Add(row);
            }

            cleanup.ForEach(deletableRow =>
            {
                deletableRow.ParentNode.RemoveChild(deletableRow);
            });
        }

		// Replaces the content table's inner XML with the layouts of the children that implement
		// ISDLayoutGenerator, wrapping each non-empty layout in its own row and cell. Children
		// that return null or empty text add no row.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression selector = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode nodeToReplace = (XmlNode)layoutRoot.SelectSingleNode(selector.Expression);
			if (nodeToReplace == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

            StringBuilder stringBuilder = new StringBuilder();
			foreach (BaseDesignerNode child in Children)
			{
				if (child is ISDLayoutGenerator)
				{
					string layout = ((ISDLayoutGenerator)child).GetLayout(s, layoutRoot);
					if (!string.IsNullOrEmpty(layout))
					{
						stringBuilder.Append(SDLayoutHelper.BeginTableRow());
						stringBuilder.Append(SDLayoutHelper.BeginTableCell());
						stringBuilder.Append(layout);
						stringBuilder.Append(SDLayoutHelper.EndTableCell());
						stringBuilder.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}
			nodeToReplace.InnerXml = stringBuilder.ToString();

			// Sets row heights from grid scroll heights first.
			// UpdateRowStylePropertyForFullScreenItems then forces rows holding full-screen items
			// to 100%, overriding any height set here for those rows.
			SDLayoutHelper.FixRowHeightProperties(nodeToReplace, GetGridScrollHeightMap());
            UpdateRowStylePropertyForFullScreenItems(nodeToReplace);
			ReplaceNode(selector, nodeToReplace, layoutRoot);
		}

		// Maps each grid's control name to its scroll height, skipping grids with no height and
		// grids at 100%, which are treated as full screen instead. Two grids with the same control
		// name make ToDictionary throw.
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			return GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && 
				grid.ScrollHeight != "100%").ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
		}

		// When the settings place Level1 actions in the layout, the floating actions table is
		// removed. Otherwise the table is filled with one row for each Level1 action not already
		// in the toolbar. If the layout has no such table, the built rows are discarded.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			XmlNode fabTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (settings.GenerateLevel1ActionsInLayout)
			{
				//Remove the Level1 table so that it doesn't appear in the UI.
				fabTable?.ParentNode?.RemoveChild(fabTable);
				return;
			}

			StringBuilder strXml = new StringBuilder();
			foreach (BaseDesignerNode child in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				ActionNode action = (child as ActionNode);
				// Skips actions already shown in the toolbar so they are not repeated as floating
				// buttons.
				if (action.IsIncludedInToolbar()) continue;
				strXml.Append(SDLayoutHelper.BeginTableRow());
				strXml.Append(SDLayoutHelper.BeginTableCell());
				strXml.Append(action.GetLayoutForButtonAction(layoutRoot));
				strXml.Append(SDLayoutHelper.EndTableCell());
				strXml.Append(SDLayoutHelper.EndTableRow());

			}

			if (fabTable != null)
			{
				fabTable.InnerXml = strXml.ToString();
			}
		}

		// Removes the first table named ControlsDefinitionsTable in this layout, if there is one,
		// so it does not reach the output.
		private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
		{
			XmlNode selector = layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (selector != null)
				selector.ParentNode.RemoveChild(selector);
		}
        
		//This method returns true if the node or any of its descendents will be full screen grids
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			IEnumerable<string> fullscreenGrids = GetFullscreenGrids();

			bool result = UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, fullscreenGrids);
			return result;
		}

		// A grid is full screen when its scroll height is exactly 100%. Names come from the
		// control id Grid so they can be compared with the controlName attributes of grid
		// elements.
		private IEnumerable<string> GetFullscreenGrids()
		{
			return GetGridNodes()
							.Where(g => g.ScrollHeight == "100%")
							.Select(
								grid =>
									(string)grid.GetControlNameFromId("Grid")
						);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The ampersand prefix lets these names be compared with the attribute values of data
			// elements.
			return SelectElements("//EmbeddedPage").Select(n => "&" + (string)n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns whether the node holds a full-screen item: a grid named in the full-screen list,
		// a data element bound to an embedded page variable, or any tab. For a table, each direct
		// child also gets a rowHeight: 100% when it holds such an item, or pd when it has no
		// height yet; other existing heights stay. For example, a table with a plain row and a row
		// holding a 100% grid sets pd and 100% and returns true.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			if (node.Name == "grid")
			{
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}

			if (node.Name == "data"
				&& node.Attributes != null
				&& node.Attributes["attribute"] != null
				&& embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				// Records every child's result before combining them, so every row is updated even
				// after one returns true.
				bool[] rows = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode rowNode = node.ChildNodes.Item(i);
					rows[i] = UpdateRowStylePropertyForFullScreenItems(rowNode, embeddedPagesVariableNames, fullscreenGrids);

					if (rowNode.Attributes["rowHeight"] == null || rows[i])
					{
						// Appending an attribute whose name already exists replaces the old
						// attribute, so an earlier rowHeight is overwritten here.
						rowNode.Attributes.Append(rowNode.OwnerDocument.CreateAttribute("rowHeight"));
						rowNode.Attributes["rowHeight"].Value = rows[i] ? "100%" : "pd";
					}
				}

				return rows.Any(b => b == true);
			}

			// A tab counts as full screen whatever it contains. Its children are still walked so
			// that nested tables get their row heights.
			bool any = false;
			if (node.Name == "tab")
			{
				any = true;
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				// The non-short-circuit |= keeps visiting later children after one has returned
				// true.
				any |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
			}

			return any;
		}

		// Serializes the template panel's pattern element into a new document under a detail root.
		// Throws when the reference is missing or does not resolve to an SD panel in the given
		// model.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference LayoutObjectRef = LayoutObject;

			if (LayoutObjectRef == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			SDPanel layoutObjectReference = LayoutObjectRef.GetKBObject(kBModel) as SDPanel;

			if (layoutObjectReference == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument doc = new XmlDocument();
			XmlElement detail = (XmlElement)doc.CreateElement("detail");
			layoutObjectReference.PatternPart.PanelElement.ToXml(detail, SerializationFormat.Full);
			doc.AppendChild(detail);

			return doc;
		}

        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        // Builds the cache from the edited panel itself, not from the template. The second null
        // check inside the lock stops two callers from both building it.
        private void LoadCurrentLayouts()
        {
            if (currentLayouts == null)
            {
                lock (this)
                {
                    if (currentLayouts != null)
                        return;

                    SDPanel webPanelObject = FormDesignerPart.KBObject as SDPanel;
                    XmlDocument tempDoc = new XmlDocument();
                    XmlElement detail = (XmlElement)tempDoc.CreateElement("detail");
                    webPanelObject.PatternPart.PanelElement.ToXml(detail, SerializationFormat.Full);
                    tempDoc.AppendChild(detail);
                    currentLayouts = tempDoc;
                }
            }
        }

		/// <summary>
		/// Search for a layout matching the specified <paramref name="layoutToFind"/>,
		/// that have the same Platform and Orientation properties.
		/// </summary>
		/// <param name="layoutToFind">The layout to search for.</param>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            string platform = layoutToFind.Attributes["Platform"]?.Value;
            string orientation = layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value : null;

            LoadCurrentLayouts();

            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                string existingLayoutPlatform = layout.Attributes["Platform"]?.Value;
                string existingLayoutOrientation = layout.Attributes["Orientation"] != null ? layout.Attributes["Orientation"].Value : null;
                if (existingLayoutPlatform == platform && existingLayoutOrientation == orientation)
                    return layout;
            }

            return null;
        }
        #endregion

        #region Code Generation
        // Wraps ClientStart in a single Composite block. The inherited layout code is added with
        // its own markers stripped, followed by an empty user section.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");
            AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
            UserMethodGeneratorHelper userCodeHelper = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(userCodeHelper.GetUserSectionStart());
            sb.AppendLine(userCodeHelper.GetUserSectionEnd());
            // Add EndComposite comment to close event
            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        // The user subroutines get empty generated bodies.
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

        // Emits the inherited layout code, then an empty user section, then a Do call to the user
        // refresh subroutine under its event name.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();

            AppendDynamicLayoutStandardCode(sb, "Refresh", false);
            UserMethodGeneratorHelper userCodeHelper = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(userCodeHelper.GetUserSectionStart());
            sb.AppendLine(userCodeHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        // Same structure as Refresh, ending with a Do call to the user start subroutine.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            AppendDynamicLayoutStandardCode(sb, "Start", false);
            UserMethodGeneratorHelper userCodeHelper = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(userCodeHelper.GetUserSectionStart());
            sb.AppendLine(userCodeHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

            return sb.ToString();
        }

        // No parameters are generated for any method, and parameters written by the user are not
        // kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Collects the standard source that each LayoutContent node in the tree supplies for
        // eventId. Non-blank code is framed with start and end comments naming its dynamic layout.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode child in this.SelectElements(".//LayoutContent"))
            {
                LayoutContentNode layoutContentNode = child as LayoutContentNode;
                if (layoutContentNode == null)
                    continue;

                string standardGeneratedSource = layoutContentNode.GetStandardMethodSource(eventId);
                if (removeCompositeMarker && !string.IsNullOrEmpty(standardGeneratedSource))
                {
                    // EndComposite must be removed before Composite; in the reverse order,
                    // removing Composite would leave a stray End behind.
                    standardGeneratedSource = Regex.Replace(standardGeneratedSource, "EndComposite", "", RegexOptions.IgnoreCase);
                    standardGeneratedSource = Regex.Replace(standardGeneratedSource, "Composite", "", RegexOptions.IgnoreCase);
                }

                if(!string.IsNullOrWhiteSpace(standardGeneratedSource))
                {
                    sb.AppendLine();
					sb.AppendLine($"//+ Code inherited form layout {layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)} start");
                    sb.AppendLine(standardGeneratedSource);
					sb.AppendLine($"//- Code inherited form layout {layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)} end");
                }
            }
        }
        #endregion

        // Yields the hidden variables declared on the class. Both activity list variables are
        // always yielded. Numeric start and count of length 10 are added only when a grid needs
        // paging, and SearchText (varchar of length 1000) and SearchField only when a grid needs
        // search. The three confirmation variables are added only when some action uses
        // conditional confirmation.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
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

			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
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

			if (this.ContainsConfirmActions())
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

		// True when any Action node in the tree has Confirm set to Conditional.
		private bool ContainsConfirmActions()
		{
			return !SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}

		// Returns both free-style and layout grids found anywhere in the designer tree, cast to
		// BaseGridNode.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		#region Utility Methods
		// Object-typed overload callable from elsewhere in the assembly. It casts its arguments,
		// recompiles the expression, and replaces the first match under webPanelDocument with
		// newNode inside that match's parent.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XPathExpression rowToReplaceXPathExpression = XPathExpression.Compile((string)((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			XmlNode rowToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(rowToReplaceXPathExpression.Expression);

			((XmlNode)rowToReplace.ParentNode).ReplaceChild((XmlNode)newNode, (XmlNode)rowToReplace);
		}

		// Replaces the first node matching the expression under xmlNode with newNode, in that
		// node's parent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			var rowToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			rowToReplace.ParentNode.ReplaceChild(newNode, rowToReplace);
		}
		#endregion

	}

}
