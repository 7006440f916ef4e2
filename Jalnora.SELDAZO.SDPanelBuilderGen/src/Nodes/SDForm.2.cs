/*
 * Builds the layout, events and variables for a Smart Devices panel, acting as the root node of a
 * designer node tree. GetLayout serializes the panel named by LayoutObject as a template. For
 * every layout in it, GetLayout fills the ContentTable with the child nodes' layouts and adds
 * on-demand filter dialogs, floating action buttons and toolbar action bars. It then prunes helper
 * tables and empty rows and appends each grid's data. A cached serialization of the panel being
 * edited backs GetCurrentLayoutFromXML, and GetLayout clears that cache before and after it runs.
 * The event generators merge each LayoutContent node's code with empty user sections, and
 * GetVariables yields what the grids and conditional-confirm actions need.
 */
using System;
using System.Text;
using LanviRa.UI.Interop.Genexus;
using LanviRa.UI.Interop.GenexusElement;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Common.ExplorerNodeImplementation;
using Jalnora.SELDAZO.Objects.SolutionPattern;
using tools = LanviRa.Utils.Common;
using msgMan = LanviRa.UI.MessageManager;
using Artech.Common.Framework.Events;
using Jalnora.SELDAZO.Common.FieldFinder;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using Artech.LanviRa.Design.Common.VariablesFinder;
using Jalnora.SELDAZO.Managers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Xml.XPath;
using System.Linq;
using Jalnora.SELDAZO.Common.Managers.SDDesigner;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Registers the node as the SDPanel root, with Title as its caption, and declares its hidden
	// controls, variables and methods. Each MethodDef id below has a generator method marked with
	// the same id, and GetVariables yields variables under these VariableDef names.
	[NodeDefinition("SDPanel", false, "SDPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Hidden, "OrderedBy", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Hidden, "count", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Hidden, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Hidden, "start", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Hidden, "ConfirmResponse", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Hidden, "SearchField", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[MethodDef("Refresh", MethodType_Enum.Implementation, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_Refresh'", false)]
	[MethodDef("ClientStart", MethodType_Enum.Implementation, MethodVisibilityType_Enum.Hidden, "ClientStart", false)]
	[MethodDef("Start", MethodType_Enum.Implementation, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_Start'", false)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator
	{
		// Serialized copy of the panel being edited, built lazily by LoadCurrentLayouts and read
		// by GetCurrentLayoutFromXML. Null means not loaded; GetLayout resets it at its start and
		// end so each run sees the panel as it is at that moment.
		private XmlDocument currentLayouts;

		// Shows the Title as the caption when it is set, and falls back to the base caption when
		// it is null or empty.
		public override string InternalCaption => !(string.IsNullOrEmpty(this.Title)) ? this.Title : base.InternalCaption;

		[System.ComponentModel.DefaultValue("")]
		[NodePropertyDefinition]
		public string Title { get => this.GetPropertyValue<string>(nameof(Title)); set => this.SetPropertyValue(nameof(Title), value); }

		// Reference to the SDPanel whose layouts serve as the template for GetLayout, which throws
		// when it is unset. GetDefaultValue supplies its default.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject { get => this.GetPropertyValue<KBObjectReference>(nameof(LayoutObject)); set => this.SetPropertyValue(nameof(LayoutObject), value); }

		#region INodeGetDefaultValue Members

		// Only LayoutObject is resolved, taken from the designer part's SDPanelDesignerSettings.
		// Any other property name throws with that name and this node's path in the message, so
		// the method never returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(LayoutObject):
					value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).LayoutObject;
					return (true);
				default:
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(global::LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region ISDRootLayoutGenerator Members
		// Produces the full layout XML for the panel. Each template layout is rewritten in place
		// for its size. The inner XML of the template's detail root is then returned, so the
		// detail wrapper itself is not part of the result, with every grid node's data appended
		// after it.
		public string GetLayout()
		{
			// Drops any cached serialization so GetCurrentLayoutFromXML, if reached during
			// generation, reads the edited panel as it is now.
			ClearCurrentLayoutCache();
			XmlDocument layoutXml = GetLayoutObjectXML(FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
			// Each layout element of the template is sized and filled on its own.
			foreach (XmlNode layoutNode in layoutXml.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, s);
			}
			StringBuilder rows = new StringBuilder();
			rows.Append(layoutXml.DocumentElement.InnerXml);
			// Grid data follows the layouts, in the order GetGridNodes returns the FreeStyleGrid
			// and LayoutGrid nodes.
			foreach (var type in GetGridNodes())
			{
				var gridNode = type as BaseGridNode;
				gridNode.AppendGridData(rows);
			}
			// Releases the cached serialization again so it cannot carry over to a later run.
			ClearCurrentLayoutCache();
			return rows.ToString();
		}

		// An explicit formClass on the layout's table wins. Otherwise the platform settings size
		// is shifted one step down: Large gives Medium, Medium gives Small, and Small or any other
		// value gives ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// The form class of the layout table decides the size; otherwise the platform settings are used
			string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;
			switch (formClass)
			{
				case "Small":
					return (LayoutSize.Small);
				case "Medium":
					return (LayoutSize.Medium);
				case "Large":
					return (LayoutSize.Large);
				case "ExtraSmall":
					return (LayoutSize.ExtraSmall);
			}
			string platformSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
			switch (platformSize)
			{
				case "Small":
					return (LayoutSize.ExtraSmall);
				case "Medium":
					return (LayoutSize.Small);
				case "Large":
					return (LayoutSize.Medium);
				default:
					return (LayoutSize.ExtraSmall);
			}
		}

		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			//Generate the content table
			GenerateSDPanelContent(layoutRoot,s);
			// Dialogs, floating buttons and action bars are added after the content. Cleanup runs
			// last so that rows left empty by the earlier steps are removed too.
			GenerateDialogs(layoutRoot,s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			//After inserting the actionBar it does not need the controls definitions.
			RemoveControlDefinitionsFromLayout(layoutRoot);
			//Clean up - Remove empty rows that don't contain any relevant controls
			CleanupEmptyRows(layoutRoot);
		}

		// Appends the layout of every Filters node whose VisualizationMode is OnDemand to the
		// MainContainer table. The layout must contain MainContainer even when no such filters
		// exist, or this throws.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			var mainContainer = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			var mainContainerNode = layoutRoot.SelectSingleNode(mainContainer.Expression);
			if (mainContainerNode == null)
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(global::LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);
			var filtersList = this.SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']");
			foreach (FiltersNode filtersToGenerate in filtersList)
			{
				XmlDocument filtersXML = new XmlDocument();
				filtersXML.LoadXml(filtersToGenerate.GetLayout(s, layoutRoot));
				var filtersLayout = (XmlNode)mainContainerNode.OwnerDocument.ImportNode(filtersXML.DocumentElement, true);
				// AppendChild detaches each node from filtersLayout, so FirstChild advances until
				// it is null. The wrapping root element itself is left behind.
				while (filtersLayout.FirstChild != null)
					mainContainerNode.AppendChild(filtersLayout.FirstChild);
			}
		}

		// Appends one toolbar layout per ActionsNode child rendered as Toolbar, in child order,
		// each as a new element directly under the layout root.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode element in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionBarLayout = element.GetLayoutForToolbar(s, layoutRoot);
				XmlDocument actionBarLayoutXML = new XmlDocument();
				actionBarLayoutXML.LoadXml(actionBarLayout);

				layoutRoot.AppendChild((XmlNode)layoutRoot.OwnerDocument.ImportNode(actionBarLayoutXML.DocumentElement, true));
			}
			// Runs after the toolbars so the search button can go into the first action bar,
			// including one appended just above.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Only the first grid requiring a search action is used, so at most one search button is
		// added per layout. It is placed as the first child of the first actionBar.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid != null)
			{
				var actionBar = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				// In case no action bar exists, we need to generate a new one.
				if (actionBar == null)
				{
					actionBar = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBar);
				}

				var searchLayout = new XmlDocument();
				searchLayout.LoadXml(grid.GetSearchButtonLayout());
				var searchButton = (XmlNode)layoutRoot.OwnerDocument.ImportNode(searchLayout.DocumentElement, true);
				// InsertBefore with a null reference node, as on a newly created bar, appends the
				// button at the end.
				actionBar.InsertBefore(searchButton, actionBar.FirstChild);
			}
		}

		// Removes rows that hold only rows, cells and tables, unless one of those nested tables
		// carries a controlName. Rows are collected first and removed afterwards so the iterated
		// node list is not changed mid-loop. For example, a row with only an empty cell is
		// removed, while one wrapping a table with any controlName is kept.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var rowsToDelete = new List<XmlNode>();
			// The expression starts with //, so it searches the whole owning document rather than
			// just this layout, and it runs again for each layout.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				// Rows holding anything besides rows, cells and tables are kept
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}
				var nestedTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				// No nested table, or the nested tables don't contain any predefined control (like filters)
				if (nestedTables.IsEmpty() ||
					nestedTables.All(table => table.Attributes["controlName"] == null))
				{
					rowsToDelete.Add(row);
				}
			}
			rowsToDelete.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Generates rows representing the inner page content (not title, action bar etc.) This should be mostly table elements of type grid.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Fills the layout's ContentTable and throws if the layout has none.
			XPathExpression contentTable = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			var contentTableNode = layoutRoot.SelectSingleNode(contentTable.Expression);
			if (contentTableNode == null)
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(global::LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);

			StringBuilder contentTableLayout = new StringBuilder();
			foreach (var n in this.Children)
			{
				// Each child implementing ISDLayoutGenerator gets its own row with a single cell,
				// in child order. Children returning null or empty layout add nothing.
				if (n is ISDLayoutGenerator designer)
				{
					string designerLayout = designer.GetLayout(s, layoutRoot);

					if (!string.IsNullOrEmpty(designerLayout))
					{
						contentTableLayout.Append(SDLayoutHelper.BeginTableRow());
						contentTableLayout.Append(SDLayoutHelper.BeginTableCell());

						contentTableLayout.Append(designerLayout);

						contentTableLayout.Append(SDLayoutHelper.EndTableCell());
						contentTableLayout.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}
			// Setting InnerXml replaces whatever the template's ContentTable held with the
			// generated rows.
			contentTableNode.InnerXml = contentTableLayout.ToString();

			// Row heights are first set from the grids' explicit scroll heights. Full-screen items
			// then override rowHeight with 100% where needed.
			SDLayoutHelper.FixRowHeightProperties(contentTableNode, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(contentTableNode);
			// With XPathExpression and XmlNode arguments, this call binds to the private typed
			// overload at the end of the class.
			this.ReplaceNode(contentTable, contentTableNode, layoutRoot);
		}

		/// <summary>
		/// Returns a dictionary mapping the grid controlName to their ScrollHeights.
		/// </summary>
		/// <returns></returns>
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			// Get only grids with ScrollHeight property set that differs from default
			var gridsWithSpecificScrollHeightProperty = this.GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%");
			// Keys are grid control names built from the Grid id, and ToDictionary throws if two
			// such grids share a name. For example, grids with ScrollHeight 50% and 100% yield one
			// entry, mapping the first grid's name to 50%.
			return gridsWithSpecificScrollHeightProperty.ToDictionary(grid => grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
		}

		// Fills the FloatingActionsTable with one row per Level 1 action, or removes that table
		// when the settings place Level 1 actions in the layout.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			var fabLayoutNode = (XmlNode)layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				// Level 1 actions are displayed in the layout itself, so the FAB table is removed
				if (fabLayoutNode != null)
				{
					fabLayoutNode.ParentNode.RemoveChild(fabLayoutNode);
				}
				return;
			}

			// Otherwise generate the floating action buttons
			var cells = new StringBuilder();

			// The search starts with //, so Level 1 actions anywhere in the node tree are
			// considered, not only direct children.
			foreach (ActionNode a in this.SelectElements<ActionNode>(@"//Action[@ButtonType=""Level1""]"))
			{
				// Only actions that are not already displayed in the actionBar toolbar should be displayed as floating action buttons.
				if (a.IsIncludedInToolbar())
				{
					continue;
				}
				cells.Append(SDLayoutHelper.BeginTableRow());
				cells.Append(SDLayoutHelper.BeginTableCell());
				cells.Append(a.GetLayoutForButtonAction(layoutRoot));
				cells.Append(SDLayoutHelper.EndTableCell());
				cells.Append(SDLayoutHelper.EndTableRow());
			}
			// Without a FloatingActionsTable the built rows are discarded. When no action
			// qualifies, the table is emptied.
			if (fabLayoutNode != null)
				fabLayoutNode.InnerXml = cells.ToString();
		}

		// Removes only the first ControlsDefinitionsTable found under the layout root.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			var controlTable = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(@".//table[@controlName=""ControlsDefinitionsTable""]");
			if (controlTable != null)
				controlTable.ParentNode.RemoveChild(controlTable);
		}

		//<summary>
		/// Is there any predefined grid that is set to full screen, nested within the layout?
		/// If yes, set this layout node (row) to fill the whole available height that is left from between the layout header and footer components.
		/// </summary>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			// Gathers the embedded-page variable names and full-screen grid names once, then runs
			// the recursive overload over the content table.
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			var fullscreenGrids = GetFullscreenGrids();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, fullscreenGrids);
		}

		// Control names of grids whose ScrollHeight is exactly 100%, the same grids that
		// GetGridScrollHeightMap leaves out.
		private IEnumerable<string> GetFullscreenGrids()
		{
			return GetGridNodes()
				.Where(grid => grid.ScrollHeight == "100%")
				.Select(grid => grid.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// A leading ampersand is added so the names compare equal to the attribute values of
			// data elements in the layout.
			return this.SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		//<summary>
		/// Is there any predefined grid that is set to full screen, nested within the layout?
		/// If yes, set all layout nodes of this layout branch to fill the whole available height that is left from between the layout header and footer components.
		/// </summary>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			// A grid is full screen when its controlName is listed, and a data element when it
			// shows an embedded page variable. A table is when any direct child is, a tab always
			// is, and any other element is when any descendant is.
			if (node.Name == "grid")
			{
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}

			if (node.Name == "data" && node.Attributes != null &&
				node.Attributes["attribute"] != null &&
				embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return (true);
			}

			if (node.Name == "table")
			{
				// Every child is visited without stopping early, so each one is checked for
				// rowHeight. A child that already has rowHeight and is not full screen keeps its
				// value; otherwise it gets 100% if full screen and pd if not.
				bool[] checks = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var childNode = node.ChildNodes.Item(i);
					checks[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
					// Example: a table whose first row wraps a full-screen grid and whose second
					// row has no rowHeight ends with 100% and pd on those rows. It returns true,
					// so the row holding this table is also set to 100% by its own parent table.
					if (childNode.Attributes["rowHeight"] == null || checks[i])
					{
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = checks[i] ? "100%" : "pd";
					}
				}
				return (checks.Any(b => b));
			}

			bool result = false;
			// Handle layout wrapping tabs
			if (node.Name == "tab")
			{
				// Assume everything in a tab needs to be stretched to fullscreen
				result = true;
			}
			// The |= operator does not short-circuit, so every child is still visited and its
			// tables updated, even after a match or inside a tab.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				result |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
			}

			return (result);
		}

		// Serializes the template panel into a new document whose root is a detail element. A null
		// reference and one that does not resolve to an SDPanel raise the same exception.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObjectReference = this.LayoutObject;
			if (layoutObjectReference == null)
			{
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(global::LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			}
			SDPanel sdPanelLayoutObject = layoutObjectReference.GetKBObject(kBModel) as SDPanel;
			if (sdPanelLayoutObject == null)
			{
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(global::LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			}
			// Create and load the detail node to the node detail document
			XmlDocument xml = new XmlDocument();
			XmlElement detailNode = (XmlElement)xml.CreateElement("detail");

			// GetLayout later looks for layout elements under this detail root.
			sdPanelLayoutObject.PatternPart.PanelElement.ToXml(detailNode, SerializationFormat.FullLayout);
			xml.AppendChild(detailNode);

			return (xml);
		}


		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Builds the cache from the panel being edited, not the template. The null check is
		// repeated inside the lock so two callers passing the first check build it only once.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
				return;
			lock (this)
			{
				if (currentLayouts == null)
				{
					SDPanel sdPanelObject = this.FormDesignerPart.KBObject as SDPanel;
					XmlDocument layouts = new XmlDocument();
					XmlElement lay = (XmlElement)layouts.CreateElement("detail");
					sdPanelObject.PatternPart.PanelElement.ToXml(lay, SerializationFormat.FullLayout);
					layouts.AppendChild(lay);
					currentLayouts = layouts;
				}
			}
		}

		// Finds the edited panel's layout with the same Platform and Orientation as the given one.
		// A missing attribute matches only a layout that also lacks it, since both sides are then
		// null. Returns the first match, or null if none matches.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();
			String platform = (layoutToFind.Attributes["Platform"] == null) ? null : layoutToFind.Attributes["Platform"].Value;
			String orientation = (layoutToFind.Attributes["Orientation"] == null) ? null : layoutToFind.Attributes["Orientation"].Value;

			foreach (XmlNode node in this.currentLayouts.SelectNodes("//layout"))
			{
				string platformAttribute = (node.Attributes["Platform"] == null) ? null : node.Attributes["Platform"].Value;
				string orientationAttribute = (node.Attributes["Orientation"] == null) ? null : node.Attributes["Orientation"].Value;

				if (platformAttribute == platform && orientationAttribute == orientation)
					return (node);
			}
			return (null);
		}

		#endregion


		#region IMethodsGenerator Members

		// The body is one Composite block. Each layout content's ClientStart code has its own
		// markers stripped so it sits inside this single block, followed by an empty user section.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			this.AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		// User events get no generated body; Start and Refresh call them with Do after their user
		// sections.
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
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			// Control passes to the UserRefresh event, named through its id, after the layout code
			// and user section.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return sb.ToString();
		}

		// No parameters are declared for any generated method, and user-edited parameters are not
		// kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Each piece of code is framed by //+ and //- lines naming its dynamic layout, with a
		// blank line before it. Layout contents yielding null, empty or whitespace-only code add
		// nothing.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			// Append the event code of every layout content, optionally without the Composite..EndComposite markers
			foreach (BaseDesignerNode n in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				LayoutContentNode layout = n as LayoutContentNode;
				if (layout == null)
					continue;
				string eventCode = layout.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !string.IsNullOrEmpty(eventCode))
				{
					// EndComposite is removed before Composite because removing Composite first
					// would leave End behind. Matching ignores case and removes every occurrence.
					eventCode = System.Text.RegularExpressions.Regex.Replace(eventCode, "EndComposite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					eventCode = System.Text.RegularExpressions.Regex.Replace(eventCode, "Composite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				}
				if (string.IsNullOrEmpty(eventCode) || string.IsNullOrEmpty(eventCode.Trim()))
					continue;
				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layout.DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(eventCode);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layout.DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}


		#endregion

		#region IVariablesGenerator Members

		// Yields variables lazily in a fixed order. ActivityList and its item are always produced
		// from the SELDAZOActivityList type; the rest depend on the grids and actions.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable activityList = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityList);
			yield return new FormVariable(activityList, "ActivityList");

			Variable activityListItem = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItem);
			yield return new FormVariable(activityListItem, "ActivityListItem");

			var grids = this.GetGridNodes();

			// variables required for pagination (show only xx records)
			if (grids.Any(grid => grid.RequiresPagingVariables()))
			{
				// Start and count are numeric with length 10, produced once even if several grids
				// need paging.
				Variable start = new Variable(varPart);
				start.Type = eDBType.NUMERIC;
				start.Length = 10;
				yield return new FormVariable(start, "start");

				Variable count = new Variable(varPart);
				count.Type = eDBType.NUMERIC;
				count.Length = 10;
				yield return new FormVariable(count, "count");
			}

			if (grids.Any(grid => grid.RequiresSearchVariables()))
			{
				// SearchText holds up to 1000 characters; SearchField is numeric with length 10.
				Variable searchText = new Variable(varPart);
				searchText.Type = eDBType.VARCHAR;
				searchText.Length = 1000;
				yield return new FormVariable(searchText, "SearchText");

				Variable searchField = new Variable(varPart);
				searchField.Type = eDBType.NUMERIC;
				searchField.Length = 10;
				yield return new FormVariable(searchField, "SearchField");
			}

			// Confirm variables are only generated if the panel contains at least one action with Confirm = "Conditional"
			if (this.ContainsConfirmActions())
			{
				// ConfirmMessage holds up to 100 characters, and the two flags that follow are
				// boolean.
				Variable confirmMessage = new Variable(varPart);
				confirmMessage.Type = eDBType.VARCHAR;
				confirmMessage.Length = 100;
				yield return new FormVariable(confirmMessage, "ConfirmMessage");

				Variable confirmationRequired = new Variable(varPart);
				confirmationRequired.Type = eDBType.BOOLEAN;
				yield return new FormVariable(confirmationRequired, "ConfirmationRequired");

				Variable confirmResponse = new Variable(varPart);
				confirmResponse.Type = eDBType.BOOLEAN;
				yield return new FormVariable(confirmResponse, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			return !this.SelectElements<ActionNode>(@"//Action[@Confirm=""Conditional""]").IsEmpty<ActionNode>();
		}
		#endregion

		// Every FreeStyleGrid and LayoutGrid node in the tree. Layout, variable and row-height
		// steps all reach grids through this method.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
		}


		#region IHelp members

		public override int GetHelpPageId()
		{
			return 20913;
		}

		#endregion
		// Replaces the first node matching the expression under the given root with newNode, after
		// casting each argument from object. When nothing matches, reading ParentNode throws
		// NullReferenceException.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode xmlNode = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);

			xmlNode.ParentNode.ReplaceChild((XmlNode)newNode, xmlNode);
		}

		// Typed form of the same replacement, used by GenerateSDPanelContent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode _Node = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			_Node.ParentNode.ReplaceChild(newNode, _Node);
		}
	}
}
