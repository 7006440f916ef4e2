using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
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
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "ConfirmationRequired", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "ActivityList", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "ConfirmResponse", true)]
	[VariableDef("start", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "start", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "ConfirmMessage", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "SearchField", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "SearchText", true)]
	[MethodDef("ClientStart", MethodType_Enum.Source, MethodVisibilityType_Enum.SourceTarget, "ClientStart", false)]
	[MethodDef("Start", MethodType_Enum.Source, MethodVisibilityType_Enum.SourceTarget, "Start", false)]
	[MethodDef("UserStart", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Source, MethodVisibilityType_Enum.SourceTarget, "Refresh", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "ActivityListItem", true)]
	[VariableDef("count", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.IncludeInUserVariableGroup, "OrderedBy", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.IncludeInAllControlsOptionGroup, "TableConditionalConfirm", true)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		public override string InternalCaption
		{ 
			get
			{ 
				// Without a title, the caption falls back to the base caption.
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
				return this.Title;
			}
		}

		#region Public properties

		/// <summary>Gets or sets the title of the SD Panel - the from header will contain this title</summary>
		/// <Purpose>to set the form title (shown on the form header)</Purpose>
		[DefaultValue("")]
		[NodePropertyDefinition()]
		public string Title 
		{ 
			get
			{
				return this.GetPropertyValue<string>("Title");
			}
			set
			{
				this.SetPropertyValue("Title", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("LayoutObject");
			}
			set
			{
				this.SetPropertyValue("LayoutObject", value);
			}
		}

		#endregion

		/// <summary>
		/// Gets the default value for the specified node property
		/// </summary>
		/// <param name="propertyName">Name of the property for returning the default value</param>
		/// <param name="value">The default value of the specified property is returned in this parameter</param>
		/// <param name="properties">Additional properties that can be used to correctly resolve the default value</param>
		/// <returns>True if the default value was found; otherwise, false</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// LayoutObject is the only property with a resolver here, and it comes from the
			// designer settings. Any other name throws.
			if (propertyName == "LayoutObject")
			{
				value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(
				string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#region IGetCommands Members

		/// <summary>Gets the commands available for this node in the specified context</summary>
		/// <returns>An collection with the available commands</returns>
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

		#region ISDRootLayoutGenerator Members

		/// <summary>
		/// Get the form layout.
		/// </summary>
		/// <returns>The XML with the form layout.</returns>
		public string GetLayout()
		{
			// The cache is cleared on entry so current layouts are re-read from the panel for each
			// call. It is cleared again before returning so the document is not held between
			// calls.
			ClearCurrentLayoutCache();
			XmlDocument layoutsDocument = this.GetLayoutObjectXML(this.FormDesignerPart.Model);
			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// Each layout, one per platform and orientation, is sized and filled independently.
			foreach (XmlNode layout in layoutsDocument.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(layout);
				UpdateLayoutContent(layout, s);
			}

			StringBuilder formLayout = new StringBuilder();
			formLayout.Append(layoutsDocument.DocumentElement.InnerXml);
			// Grid data is appended after the layouts, outside any layout element.
			foreach (BaseGridNode grid in this.GetGridNodes())
			{
				grid.AppendGridData(formLayout);
			}
			ClearCurrentLayoutCache();
			return formLayout.ToString();
		}

		/// <summary>
		/// Gets the size for the layout.
		/// </summary>
		/// <param name="layoutNode">Layout node.</param>
		/// <returns>The layout size.</returns>
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// An explicit formClass on the layout's table takes precedence over the platform size.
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

			// The table has no recognised formClass, so the size comes from the platform settings,
			// shifted one step down: Medium gives Small, Large gives Medium, and anything else
			// gives ExtraSmall.
			layoutSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			switch (layoutSize)
			{
				case "Medium":
					return LayoutSize.Small;
				case "Large":
					return LayoutSize.Medium;
				default:
					return LayoutSize.ExtraSmall;
			}
		}

		/// <summary>
		/// Updates the layout with the content, dialogs and action bar information.
		/// </summary>
		/// <param name="layoutRoot">Layout root.</param>
		/// <param name="s">Size of the layout.</param>
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Order matters. Content fills ContentTable first, then dialogs, floating buttons and
			// action bars are added. Removing the controls definition table before the cleanup
			// lets a row left empty by that removal be dropped too.
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		/// <summary>
		/// Generates the dialogs.
		/// </summary>
		/// <param name="layoutRoot">Layout root node.</param>
		/// <param name="s">Size of the form.</param>
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression mainTablePath = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			XmlNode mainTable = layoutRoot.SelectSingleNode(mainTablePath.Expression);
			if (mainTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Only filters shown on demand become dialogs. Their content goes at the end of
			// MainContainer.
			foreach (FiltersNode filter in this.SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(filter.GetLayout(s, layoutRoot));
				XmlNode node = mainTable.OwnerDocument.ImportNode(doc.DocumentElement, true);
				// Each AppendChild moves the first child out of the imported wrapper, so the loop
				// ends when the wrapper is empty. The wrapper element itself is discarded.
				while (node.FirstChild != null)
				{
					mainTable.AppendChild(node.FirstChild);
				}
			}
		}

		/// <summary>
		/// Generates the action bars.
		/// </summary>
		/// <param name="layoutRoot">Layout root.</param>
		/// <param name="s">Size of the form.</param>
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode action in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string layout = action.GetLayout(s, layoutRoot);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(layout);
				XmlNode node = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				layoutRoot.AppendChild(node);
			}
			// The search action is appended after the toolbars are generated, so it lands in the
			// first action bar in document order, which may be one just added.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		/// <summary>
		/// Appends the search action if necessary.
		/// </summary>
		/// <param name="layoutRoot">Layout node.</param>
		/// <param name="s">Size of the form.</param>
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that requires search contributes a search button, so at most one
			// is added per layout.
			BaseGridNode grid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid == null)
			{
				return;
			}

			// A new empty actionBar is created only when the layout has none.
			XmlNode actionBarNode = layoutRoot.SelectSingleNode(@"(.//actionBar)[1]");
			if (actionBarNode == null)
			{
				actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBarNode);
			}

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
			XmlNode searchNode = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
			actionBarNode.AppendChild(searchNode);
		}

		/// <summary>
		/// Cleanups the empty rows in the layout.
		/// </summary>
		/// <param name="layoutRoot">Layout root node.</param>
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			// The "//row" path is absolute, so it selects rows from the whole owner document, not
			// only under layoutRoot.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				// A row is kept if any descendant is something other than row, cell or table,
				// meaning it holds real content.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}
				List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				// Rows with only structural elements are removed when no nested table has a
				// controlName. A named table is kept even if it is empty.
				if (tables.IsEmpty() || tables.All(table => table.Attributes["controlName"] == null))
				{
					deletableRows.Add(row);
				}
			}
			// Removal happens after the scan so the node list being iterated is not changed while
			// it is walked.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		/// <summary>
		/// Generates the content of the SD Panel.
		/// </summary>
		/// <param name="layoutRoot">Layout root node.</param>
		/// <param name="s">Size of the form.</param>
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTablePath = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode contentTable = layoutRoot.SelectSingleNode(contentTablePath.Expression);
			if (contentTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sbGenerationMarkers = new StringBuilder();
			foreach (BaseDesignerNode child in this.Children)
			{
				// Only children that implement ISDLayoutGenerator contribute. Children returning
				// null or empty layout add no row.
				if (!(child is ISDLayoutGenerator))
				{
					continue;
				}
				string layout = ((ISDLayoutGenerator)child).GetLayout(s, layoutRoot);
				if (String.IsNullOrEmpty(layout))
				{
					continue;
				}
				sbGenerationMarkers.Append(SDLayoutHelper.BeginTableRow());
				sbGenerationMarkers.Append(SDLayoutHelper.BeginTableCell());
				sbGenerationMarkers.Append(layout);
				sbGenerationMarkers.Append(SDLayoutHelper.EndTableCell());
				sbGenerationMarkers.Append(SDLayoutHelper.EndTableRow());
			}
			// The whole content of ContentTable is replaced. Each child that produces non-empty
			// layout gets its own row and cell, in child order.
			contentTable.InnerXml = sbGenerationMarkers.ToString();

			SDLayoutHelper.FixRowHeightProperties(contentTable, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(contentTable);
			this.ReplaceNode(contentTablePath, contentTable, layoutRoot);
		}

        internal Dictionary<string, string> GetGridScrollHeightMap()
        {
            // Only grids with an explicit height other than "100%" get a fixed row height. "100%"
            // grids are handled as full-screen items instead. ToDictionary throws if two grids
            // share a control name.
            return GetGridNodes().Where(grid => !String.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
                .ToDictionary(grid => grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
        }

		/// <summary>
		/// Generates the floating action buttons if necessary.
		/// </summary>
		/// <param name="layoutRoot">Layout node.</param>
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings sdPanelSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");
			// When level 1 actions are generated in the layout itself, the floating actions table
			// is removed instead of being filled.
			if (sdPanelSettings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTable != null)
				{
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				}
				return;
			}

			StringBuilder sb = new StringBuilder();
			foreach (ActionNode actionNode in this.SelectElements<ActionNode>(@"//Action[@ButtonType=""Level1""]"))
			{
				// Level 1 actions already shown in a toolbar are not repeated as floating buttons.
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
			// Assigning InnerXml replaces any content the template had in this table.
			if (floatingActionsTable != null)
			{
				floatingActionsTable.InnerXml = sb.ToString();
			}
		}

		/// <summary>
		/// Removes the control definitions from layout.
		/// </summary>
		/// <param name="layoutRoot">Layout root node.</param>
		private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
		{
			XmlNode controlsDefinitionTable = layoutRoot.SelectSingleNode(@".//table[@controlName=""ControlsDefinitionsTable""]");
			if (controlsDefinitionTable != null)
			{
				controlsDefinitionTable.ParentNode.RemoveChild(controlsDefinitionTable);
			}
        }

		/// <summary>
		/// Updates the row style property for full screen items.
		/// </summary>
		/// <param name="node">Layout node.</param>
		/// <returns>If the update should be forwarded.</returns>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		/// <summary>
		/// Gets the name of the controls with 100% scroll height.
		/// </summary>
		/// <returns>The controls.</returns>
		private IEnumerable<string> GetFullscreenGrids()
		{
			// These are grids whose scroll height is exactly "100%". They have their rows
			// stretched by UpdateRowStylePropertyForFullScreenItems.
			return this.GetGridNodes().Where(g => g.ScrollHeight == "100%" && !String.IsNullOrEmpty(g.ScrollHeight)).Select(g => g.GetControlNameFromId("Grid"));
		}

		/// <summary>
		/// Gets the name of the embedded page variables.
		/// </summary>
		/// <returns>The variables.</returns>
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix matches the form the variable takes in the layout's attribute value.
			return this.SelectElements<EmbeddedPageNode>(@"//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		/// <summary>
		/// Updates the row style property for full screen items.
		/// </summary>
		/// <param name="node">Layout node.</param>
		/// <param name="embeddedPagesVariableNames">Names of the embedded page variables.</param>
		/// <param name="fullscreenGrids">Grids that take all available space..</param>
		/// <returns>If the update should be forwarded to the parent node</returns>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			if (node.Name == "grid")
			{
				// A grid without a controlName yields null, which never matches a full-screen grid
				// name.
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}

			// Embedded pages appear as data elements whose attribute is the variable name with the
			// "&" prefix. Such an element always counts as full screen.
			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

            // For a table, each direct child is visited, and its rowHeight is set to "100%" when
            // it holds a full-screen item. It is set to "pd" when it has no rowHeight. An existing
            // rowHeight is overwritten only for full-screen children.
            if (node.Name == "table")
            {
                bool[] childrenFullscreen = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode child = node.ChildNodes.Item(i);
                    childrenFullscreen[i] = this.UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
                    if (child.Attributes["rowHeight"] == null || childrenFullscreen[i])
                    {
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = childrenFullscreen[i] ? "100%" : "pd";
                    }
                }
                // A table reports full screen if any child does, so enclosing rows higher up also
                // get "100%".
                return childrenFullscreen.Any(b => b);
            }
            
            bool anyChildrenFullscreen = false;
            // A tab always counts as full screen, whatever its children hold.
            if (node.Name == "tab")
            {
                anyChildrenFullscreen = true;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                anyChildrenFullscreen |= this.UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
            }

			return anyChildrenFullscreen;
		}

		/// <summary>
		/// Gets the XML with the current layout associated with the Object
		/// </summary>
		/// <param name="kBModel">Design model reference</param>
		/// <returns>The document with the layouts of the layout object.</returns>
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference sdPanel = this.LayoutObject;

			// A missing reference and a reference that does not resolve to an SDPanel are both
			// reported as layout object not found.
			if (sdPanel == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			SDPanel kbSdPanel = sdPanel.GetKBObject(kBModel) as SDPanel;
			if (kbSdPanel == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument doc = new XmlDocument();
			XmlElement docElement = doc.CreateElement("detail", String.Empty);
			kbSdPanel.PatternPart.PanelElement.ToXml(docElement, SerializationFormat.Normalized);
			doc.AppendChild(docElement);

			return doc;
		}

		private XmlDocument currentLayouts = null;

		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}

		/// <summary>
		/// Loads the xml that contains the current layouts of the object.
		/// </summary>
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
			{
				return;
			}

			// The check is repeated inside the lock so concurrent callers build the document only
			// once.
			lock (this)
			{
				if (currentLayouts == null)
				{
					SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
					XmlDocument layouts = new XmlDocument();
					XmlElement docElement = layouts.CreateElement("detail");
					sdPanel.PatternPart.PanelElement.ToXml(docElement, SerializationFormat.Normalized);
					layouts.AppendChild(docElement);
					currentLayouts = layouts;
				}
			}
		}

		/// <summary>
		/// Gets the current layout from XML.
		/// </summary>
		/// <returns>The current layout from XML.</returns>
		/// <param name="layoutToFind">Layout to find.</param>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string platform = layoutToFind.Attributes["Platform"]?.Value;
			string orientation = layoutToFind.Attributes["Orientation"]?.Value;

			// A layout matches when both Platform and Orientation are equal. A missing attribute
			// matches only another missing attribute. The first match wins, and null means no
			// current layout corresponds.
			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string layoutPlatform = layout.Attributes["Platform"]?.Value;
				string layoutOrientation = layout.Attributes["Orientation"]?.Value;
				if (layoutPlatform == platform && layoutOrientation == orientation)
				{
					return layout;
				}
			}

            return null;
        }

		#endregion

		#region IMethodsGenerator Members
        
		/// <summary>
		/// Generates the ClientStart event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			// ClientStart is the only event wrapped in a Composite block. That is why its
			// inherited code is requested with the markers stripped.
			sb.AppendLine("Composite");
			this.AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		/// <summary>
		/// Generates the UserStart event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// The user subroutines start empty. Their content is user defined.
			return string.Empty;
		}

		/// <summary>
		/// Generates the UserRefresh event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		/// <summary>
		/// Generates the Refresh event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			// The user section comes first, then the 'U_Refresh' subroutine is called, so user
			// code in the section runs before it.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		/// <summary>
		/// Generates the Start event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			// As in Refresh, the user section precedes the call to the 'U_Start' subroutine.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
            return sb.ToString();
		}

		/// <summary>
		/// Gets the method parameters definition.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <returns>The method parameters definition.</returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Null means the generated methods take no parameters.
			return null;
		}

		/// <summary>
		/// Gets if the method keeps the user added parameters.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <returns>True if the method keeps the user added parameters.</returns>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// User-added parameters on these methods are not kept.
			return false;
		}

        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (LayoutContentNode layoutContent in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                string eventDefinition = layoutContent.GetStandardMethodSource(eventId);
                if (removeCompositeMarker && !String.IsNullOrEmpty(eventDefinition))
                {
                    // EndComposite must be stripped before Composite; the other order would leave
                    // a stray "End" behind. The caller adds its own Composite block, so inherited
                    // markers are removed to avoid nesting.
                    eventDefinition = Regex.Replace(eventDefinition, "EndComposite", "", RegexOptions.IgnoreCase);
                    eventDefinition = Regex.Replace(eventDefinition, "Composite", "", RegexOptions.IgnoreCase);
                }

                // Layout contents with no code, or only whitespace, for this event are skipped, so
                // they leave no inherited-code markers.
                if (String.IsNullOrEmpty(eventDefinition) || String.IsNullOrEmpty(eventDefinition.Trim()))
                {
                    continue;
                }

                string layoutName = layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model);
                sb.AppendLine();
                // Each inherited block is enclosed in "//+" and "//-" comment lines naming its
                // layout.
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutName));
                sb.AppendLine(eventDefinition);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutName));
            }
        }

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Gets the variables.
		/// </summary>
		/// <param name="varPart">The variable part.</param>
		/// <returns>An amount of variables</returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// ActivityList and its item variables are always declared, whatever the panel
			// contains.
			Variable item = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", item);
			yield return new FormVariable(item, "ActivityList");

			item = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", item);
			yield return new FormVariable(item, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();
			// Paging variables are declared once if any grid needs them. They are numeric with
			// length 10.
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				item = new Variable(varPart);
				item.Type = eDBType.NUMERIC;
				item.Length = 10;
				yield return new FormVariable(item, "start");

				item = new Variable(varPart);
				item.Type = eDBType.NUMERIC;
				item.Length = 10;
				yield return new FormVariable(item, "count");
			}

			// Search variables are declared once if any grid needs them: SearchText as
			// varchar(1000) and SearchField as numeric(10).
			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				item = new Variable(varPart);
				item.Type = eDBType.VARCHAR;
				item.Length = 1000;
				yield return new FormVariable(item, "SearchText");

				item = new Variable(varPart);
				item.Type = eDBType.NUMERIC;
				item.Length = 10;
				yield return new FormVariable(item, "SearchField");
			}

			// Confirmation variables are needed only when some action asks for conditional
			// confirmation.
			if (this.ContainsConfirmActions())
			{
				item = new Variable(varPart);
				item.Type = eDBType.VARCHAR;
				item.Length = 100;
				yield return new FormVariable(item, "ConfirmMessage");

				item = new Variable(varPart);
				item.Type = eDBType.Boolean;
				yield return new FormVariable(item, "ConfirmationRequired");

				item = new Variable(varPart);
				item.Type = eDBType.Boolean;
				yield return new FormVariable(item, "ConfirmResponse");
			}
		}

		#endregion
		/// <summary>
		/// Checks if this SDPanel has any Confirm Conditional Actions
		/// </summary>
		private bool ContainsConfirmActions()
		{
			if (this.SelectElements<ActionNode>(@"//Action[@Confirm=""Conditional""]").IsEmpty())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the grid nodes.
		/// </summary>
		/// <returns>The grid nodes.</returns>
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both free-style and layout grids count as grids for paging, search and height
			// handling.
			return this.SelectElements<BaseGridNode>(@"//FreeStyleGrid | //LayoutGrid");
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		/// <summary>
		/// Replaces the node selected by the expression with the new node.
		/// </summary>
		/// <param name="nodeToReplaceXPathExpresison">Expression that selects the node to replace.</param>
		/// <param name="newNode">The new node.</param>
		/// <param name="webPanelDocument">Document that contains the node to replace.</param>
		internal static void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlDocument webPanelDocument)
		{
			XmlNode oldNode = webPanelDocument.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			oldNode.ParentNode.ReplaceChild(newNode, oldNode);
		}

		/// <summary>
		/// Replaces the node selected by the expression with the new node.
		/// </summary>
		/// <param name="nodeToReplaceXPathExpresison">Expression that selects the node to replace.</param>
		/// <param name="newNode">The new node.</param>
		/// <param name="xmlNode">Node that contains the node to replace.</param>
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode oldNode = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			oldNode.ParentNode.ReplaceChild(newNode, oldNode);
		}
	}
}
