/*
 * Turns a designed SD panel's node tree into layout XML and event source code. GetLayout
 * serializes the referenced layout object's panel into a "detail" document. For each layout it
 * picks a size, fills ContentTable with the children's layouts and adds on-demand filter dialogs,
 * floating action buttons and action bars. It then strips definition tables and empty rows, and
 * appends grid data. The Start, Refresh and ClientStart generators prefix user sections with
 * standard code taken from LayoutContent nodes. GetVariables declares system variables only when
 * grids or confirm actions need them. A cached serialization of the panel being designed is kept
 * only for the length of a GetLayout call.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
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
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using Artech.Common.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents a SD Panel object node.
	/// </summary>
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.System, "SearchField", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.System, "ConfirmResponse", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.System, "SearchText", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.System, "ActivityList", true)]
	[VariableDef("start", VariableVisibilityType_Enum.System, "start", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.System, "ActivityListItem", true)]
	[VariableDef("count", VariableVisibilityType_Enum.System, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.System, "OrderedBy", true)]
	[MethodDef("ClientStart", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "ClientStart", false)]
	[MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("UserStart", MethodType_Enum.Procedure, MethodVisibilityType_Enum.ProtectedInherited, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.Procedure, MethodVisibilityType_Enum.ProtectedInherited, "'U_Refresh'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.System, "TableConditionalConfirm", true)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Serialization of this node's own SDPanel, not of LayoutObject. It is filled lazily by
		// LoadCurrentLayouts and reset to null at the start and end of GetLayout, so lookups see
		// the panel as it is during that call.
		private XmlDocument currentLayouts;

		#region Overrides	

		public override string InternalCaption
		{
			get
			{
				// An empty or null Title falls back to the base caption, so the node is never
				// shown with a blank caption.
				if (string.IsNullOrEmpty((string)Title))
				{
					return base.InternalCaption;
				}

				return Title;
			}
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject
		{
			get { return base.GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { base.SetPropertyValue("LayoutObject", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition()]
		public string Title
		{
			get { return (string)base.GetPropertyValue<string>("Title"); }
			set { base.SetPropertyValue("Title", value); }
		}
		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "LayoutObject":
					// The default comes from the designer settings of the owning part, so a new
					// node inherits the layout object configured there.
					value = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).LayoutObject;
					return true;
				default:
					// Only LayoutObject has a resolver; any other property name asking for a
					// default fails here.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Implementation of GetCommands
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Iterator method: a fresh set of six command instances is created on each
			// enumeration.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}
		#endregion
		#region ISDRootLayoutGenerator

		public string GetLayout()
		{
			// Clearing first means GetCurrentLayoutFromXML, if called during generation, reloads
			// the panel rather than reusing an earlier serialization.
			ClearCurrentLayoutCache();

			// Throws if LayoutObject is unset or does not resolve to an SDPanel in the model.
			var layoutXML = GetLayoutObjectXML(this.FormDesignerPart.Model);

			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// "//layout" searches the whole document, so every platform/orientation layout is
			// generated in turn.
			var layoutNodes = layoutXML.SelectNodes("//layout");

			foreach (XmlNode layout in layoutNodes)
			{
				LayoutSize layoutSize;

				layoutSize = GetLayoutSizeFromLayout(layout);

				UpdateLayoutContent(layout, layoutSize);
			}

			var sb = new StringBuilder();

			// Only the inner XML is returned, dropping the synthetic "detail" wrapper added by
			// GetLayoutObjectXML.
			sb.Append(layoutXML.DocumentElement.InnerXml);

			foreach (var x in GetGridNodes())
			{
				x.AppendGridData(sb);
			}

			// Cleared again so the cached document does not outlive this call.
			ClearCurrentLayoutCache();

			return sb.ToString();
		}

		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// A formClass on the layout's first child table takes priority over the platform
			// settings. If the table or attribute is missing, color is null and the switch falls
			// through.
			string color = layoutNode.SelectSingleNode("table")?.Attributes["formClass"]?.Value;

			switch (color)
			{
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "Large":
					return LayoutSize.Large;
				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
				default:
					break;
			}

			var platformSettingsElement = (SettingsPlatformElement)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model);

			// The platform size maps one step down, e.g. "Medium" becomes LayoutSize.Small and
			// "Large" becomes Medium. Any other value, including null, gives ExtraSmall.
			string size = (string)platformSettingsElement.Size;


			switch (size)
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

		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Order matters: content replaces ContentTable before dialogs and buttons are added.
			// ControlsDefinitionsTable is removed before empty rows are swept, so rows left empty
			// by the removal are deleted too.
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}
		#endregion IGetLayoutHelpers

		#region ISDRootLayoutGenerator

		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			// Look for the MainContainer and append the generated content of each on-demand filter to it

			var mainContainerXPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");

			// MainContainer is required. Each dialog is appended to it, and a layout without it
			// stops generation with an exception.
			var mainContainerNode = layoutRoot.SelectSingleNode(mainContainerXPath.Expression);

			if (mainContainerNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Only filters whose VisualizationMode is OnDemand produce dialogs.
			var filterNodes = this.SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']");

			foreach (var f in filterNodes)
			{
				XmlDocument filterDocument = new XmlDocument();

				// Each filter returns its own XML fragment. It is parsed separately and then
				// imported, because nodes from another XmlDocument cannot be appended directly.
				filterDocument.LoadXml(f.GetLayout(s, layoutRoot));

				var node = (XmlNode)mainContainerNode.OwnerDocument.ImportNode(filterDocument.DocumentElement, true);

				// AppendChild moves the node, so FirstChild advances each pass. This adds the
				// fragment's children and discards its root element.
				while (node.FirstChild != null)
				{
					mainContainerNode.AppendChild(node.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only ActionsNode children rendered as Toolbar become action bars. Each one's whole
			// root element is appended directly under the layout.
			var toolbarNodes = base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar);

			foreach (var at in toolbarNodes)
			{
				var layout = (string)at.GetLayout(s, layoutRoot);

				XmlDocument actionDocument = new XmlDocument();

				actionDocument.LoadXml(layout);

				var node = (XmlNode)layoutRoot.OwnerDocument.ImportNode(actionDocument.DocumentElement, true);

				layoutRoot.AppendChild(node);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action contributes a search button, even if
			// several grids do.
			BaseGridNode searchGrid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

			if (searchGrid == null)
			{
				return;
			}

			// The button goes into the first actionBar anywhere under the layout. When there is
			// none, an empty actionBar is created at the end of the layout to hold it.
			var actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

			if (actionBarNode == null)
			{
				actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);

				layoutRoot.AppendChild(actionBarNode);
			}

			var actionBarHTML = searchGrid.GetSearchButtonLayout(layoutRoot, s);

			XmlDocument actionDocument = new XmlDocument();
			actionDocument.LoadXml(actionBarHTML);
			var newActionBar = (XmlNode)layoutRoot.OwnerDocument.ImportNode(actionDocument.DocumentElement, true);
			actionBarNode.AppendChild(newActionBar);
		}

		/// <summary>
		/// Remove empty row elements from generated layout.
		/// </summary>
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var deletableRows = new List<XmlNode>();

			// "//row" is evaluated from the document root, so rows of every layout in the document
			// are examined, not only those below layoutRoot.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				// A row holding any element other than row, cell or table has content and is kept.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				// A structural-only row is still kept if one of its tables has a controlName,
				// since named tables are controls. For example, a row whose only descendant is an
				// unnamed table is deleted.
				if (tables.IsEmpty() || tables.All(table => table.Attributes["controlName"] == null))
				{
					deletableRows.Add(row);
				}
			}

			// Removal happens after the scan so the document is not changed while the selected
			// node list is still being read.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Replace ContentTable with genexus layout

			var contentTableXpath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");

			// ContentTable is required; without it the panel's content has nowhere to go.
			var parentNode = layoutRoot.SelectSingleNode(contentTableXpath.Expression);

			if (parentNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();

			foreach (var item in this.Children)
			{
				// Children that are not layout generators, or that return an empty layout, add no
				// row. Each remaining child gets one single-cell row, in child order.
				var generator = item as ISDLayoutGenerator;

				if (generator == null)
				{
					continue;
				}

				var itemLayout = (string)generator.GetLayout(s, layoutRoot);

				if (string.IsNullOrEmpty(itemLayout))
				{
					continue;
				}

				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(itemLayout);
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}

			// Assigning InnerXml discards whatever ContentTable held in the layout object.
			parentNode.InnerXml = sb.ToString();

			// Grids with a fixed scroll height are passed by control name so their rows can be
			// sized. Fullscreen grids are handled next by
			// UpdateRowStylePropertyForFullScreenItems.
			SDLayoutHelper.FixRowHeightProperties(parentNode, GetGridScrollHeightMap());

			UpdateRowStylePropertyForFullScreenItems(parentNode);

			ReplaceNode(contentTableXpath, parentNode, layoutRoot);
		}

		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			// Keys are grid control names and values their ScrollHeight. A grid with "50%" is
			// included, while "100%" or empty is left out. ToDictionary throws if two grids
			// produce the same control name.
			return GetGridNodes()
				.Where(g => !string.IsNullOrEmpty(g.ScrollHeight) && g.ScrollHeight != "100%")
				.ToDictionary(g => (string)g.GetControlNameFromId("Grid"), g => (string)g.ScrollHeight);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			var s = (SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			var table = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			// When level-1 actions are rendered inside the layout, the floating table is not
			// needed and is removed entirely.
			if (s.GenerateLevel1ActionsInLayout)
			{
				if (table != null)
				{
					table.ParentNode.RemoveChild(table);
				}

				return;
			}
			var fabHTML = new StringBuilder();
			foreach (var actionNode in this.SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
			{
				// Level-1 actions already placed in a toolbar are skipped so they do not appear
				// twice.
				if (actionNode.IsIncludedInToolbar())
				{
					continue;
				}

				fabHTML.Append(SDLayoutHelper.BeginTableRow());
				fabHTML.Append(SDLayoutHelper.BeginTableCell());
				fabHTML.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
				fabHTML.Append(SDLayoutHelper.EndTableCell());
				fabHTML.Append(SDLayoutHelper.EndTableRow());
			}

			// No need to create the FloatingActionsTable, it's already present in the UI, but hidden by default.
			if (table != null)
			{
				(table as XmlNode).InnerXml = fabHTML.ToString();
			}
		}

		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			// Only the first ControlsDefinitionsTable under the layout is removed; a layout
			// without one is left unchanged.
			var definitions = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

			if (definitions != null)
			{
				definitions.ParentNode.RemoveChild(definitions);
			}
		}

		#endregion

		#region ISDLayoutGenerator - Methods

		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			var sdStructureReference = this.LayoutObject;

			if (sdStructureReference == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			// Both an unset reference and one resolving to something other than an SDPanel raise
			// the same "layout object not found" error.
			var webPanel = sdStructureReference.GetKBObject(kBModel) as SDPanel;
			if (webPanel == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			var webPanelDocument = new XmlDocument();
			// The panel element is serialized under a synthetic "detail" root. GetLayout later
			// strips it by taking DocumentElement.InnerXml.
			var detail = (XmlElement)webPanelDocument.CreateElement("detail");
			webPanel.PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.KB);
			webPanelDocument.AppendChild(detail);
			return webPanelDocument;
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			// Embedded page variables and "100%" grids are both treated as fullscreen items that
			// should stretch their rows.
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		private IEnumerable<string> GetFullscreenGrids()
		{
			return this.GetGridNodes().Where(grid => grid.ScrollHeight == "100%").Select(grid => (string)grid.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Names are prefixed with "&" to match the way variables appear in the data elements'
			// attribute values.
			return this.SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => (string)"&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			// If we found a grid, we don't need to continue recursion
			if (node.Name == "grid")
			{
				// A grid is fullscreen only if its controlName is in the list; grids are leaves
				// for this search.
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}
			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				// Each child of a table is treated as a row. Its result is kept so the table
				// reports whether any row holds a fullscreen item.
				var tableContainsAFullscreenGridStatus = new bool[node.ChildNodes.Count];

				// Check if any of the cells in this table contains a fullscreen grid. If it does, update the corresponding row's rowHeight. 
				for (int j = 0; j < node.ChildNodes.Count; j++)
				{
					XmlNode buf = node.ChildNodes.Item(j);

					// Recursion runs first so nested tables get their rows updated before this row
					// is decided.
					tableContainsAFullscreenGridStatus[j] = UpdateRowStylePropertyForFullScreenItems(buf, embeddedPagesVariableNames, fullscreenGrids);

					// A row with a fullscreen item gets "100%", a row with no rowHeight gets "pd",
					// and an existing rowHeight on a non-fullscreen row is kept. Appending an
					// attribute with the same name replaces the old one. For example, a table
					// whose first row holds a 100% grid and whose second row has no rowHeight ends
					// with "100%" and "pd" and returns true.
					if (buf.Attributes["rowHeight"] == null || tableContainsAFullscreenGridStatus[j])
					{
						buf.Attributes.Append(buf.OwnerDocument.CreateAttribute("rowHeight"));
						buf.Attributes["rowHeight"].Value = tableContainsAFullscreenGridStatus[j] ? "100%" : "pd";
					}
				}

				return tableContainsAFullscreenGridStatus.Any(b => b);
			}
			else
			{
				bool containsFullScreenGrid = false;

				if (node.Name == "tab")
				{
					// A tab counts as fullscreen in itself, but its children are still visited so
					// their tables get row heights.
					containsFullScreenGrid = true;
				}

				foreach (XmlNode n in node.ChildNodes)
				{
					// "|=" evaluates the right side for every child, so recursion is not cut short
					// once a match is found.
					containsFullScreenGrid |= UpdateRowStylePropertyForFullScreenItems(n, embeddedPagesVariableNames, fullscreenGrids);
				}

				return containsFullScreenGrid;
			}
		}
		#endregion

		#region ISDPanelLayoutGenerator
		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
			{
				return;
			}

			// The second null check inside the lock ensures only one serialization is stored if
			// two callers race past the first check.
			lock (this)
			{
				if (currentLayouts == null)
				{
					var currentLayout = this.FormDesignerPart.KBObject as SDPanel;

					var currentLayoutsXML = new XmlDocument();

					var buf = (XmlElement)currentLayoutsXML.CreateElement("detail");

					currentLayout.PatternPart.PanelElement.ToXml(buf, Jalnora.Packages.Patterns.Objects.SerializationFormat.KB);

					currentLayoutsXML.AppendChild(buf);

					currentLayouts = currentLayoutsXML;
				}
			}

		}
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();
			// A missing Platform or Orientation attribute is read as null. Null then matches only
			// layouts that also lack that attribute.
			string platform = layoutToFind.Attributes["Platform"] == null ? null : (string)layoutToFind.Attributes["Platform"].Value;
			string orientation = layoutToFind.Attributes["Orientation"] == null ? null : (string)layoutToFind.Attributes["Orientation"].Value;

			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string platformValue = layout.Attributes["Platform"] == null ? null : (string)layout.Attributes["Platform"].Value;

				string orientationValue = layout.Attributes["Orientation"] == null ? null : (string)layout.Attributes["Orientation"].Value;

				if (platformValue != platform)
				{
					continue;
				}

				if (orientationValue != orientation)
				{
					continue;
				}

				// The first layout with the same platform and orientation is returned, or null
				// when none matches.
				return layout;
			}

			return null;
		}
		#endregion

		#region ISDPanelGenerator
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			// ClientStart code is wrapped in a single Composite block, so layout code merged into
			// it has its own markers removed.
			sb.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

			// The user section markers are written empty; the helper's start and end lines delimit
			// where user code goes.
			UserMethodGeneratorHelper parser = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(parser.GetUserSectionStart());

			sb.AppendLine(parser.GetUserSectionEnd());
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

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

			UserMethodGeneratorHelper parser = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(parser.GetUserSectionStart());

			sb.AppendLine(parser.GetUserSectionEnd());

			// After the standard layout code and user section, the generated Refresh calls the
			// user refresh event named from its id.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Start", false);

			UserMethodGeneratorHelper parser = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(parser.GetUserSectionStart());

			sb.AppendLine(parser.GetUserSectionEnd());

			// Start ends the same way, calling the user start event after the inherited layout
			// code.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return sb.ToString();
		}
		#endregion

		#region IMethodsGenerator Members

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region ISDPanelGenerator - Methods

		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			// Each LayoutContent node contributes its own code for the given event, in selection
			// order.
			foreach (var layoutContent in from BaseDesignerNode child in this.SelectElements<LayoutContentNode>(".//LayoutContent")

										  where child is LayoutContentNode

										  select child as LayoutContentNode)
			{
				var code = layoutContent.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && !string.IsNullOrEmpty(code))
				{
					// "EndComposite" is removed before "Composite". The other order would leave
					// "End" behind, because "Composite" is a substring of "EndComposite". Both
					// replacements ignore case and match anywhere in the text.
					code = Regex.Replace(code, "EndComposite", "", RegexOptions.IgnoreCase);
					code = Regex.Replace(code, "Composite", "", RegexOptions.IgnoreCase);
				}

				// Code that is empty or whitespace after marker removal adds nothing, not even the
				// surrounding comment lines.
				if (string.IsNullOrWhiteSpace(code)) continue;

				sb.AppendLine();
				// Start and end comment lines name the source layout so the inherited block can be
				// identified in the generated event.
				sb.AppendLine("//+ Code inherited form layout " + layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
				sb.AppendLine(code);
				sb.AppendLine("//- Code inherited form layout " + layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");
			}
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Returns form variables.
		/// </summary>
		/// <param name="varPart">Form variables part</param>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// ActivityList and ActivityListItem are declared every time. The other variables
			// depend on the grids and actions present, and the method is an iterator, so these
			// checks run when the result is enumerated.
			var activityList = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityList);
			yield return new FormVariable(activityList, "ActivityList");

			var activityListItem = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItem);
			yield return new FormVariable(activityListItem, "ActivityListItem");

			var gridNodes = GetGridNodes();

			// The paging variables start and count are both declared when any single grid needs
			// paging.
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				var start = new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 };
				yield return new FormVariable(start, "start");

				var count = new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 };
				yield return new FormVariable(count, "count");
			}

			// SearchText is character 1000 and SearchField numeric 10; they are added when any
			// grid needs search.
			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				var searchText = new Variable(varPart) { Type = eDBType.CHARACTER, Length = 1000 };
				yield return new FormVariable(searchText, "SearchText");

				var searchField = new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 };
				yield return new FormVariable(searchField, "SearchField");
			}

			// The three confirmation variables exist only when at least one action has
			// Confirm="Conditional".
			if (ContainsConfirmActions())
			{
				var confirmMessage = new Variable(varPart) { Type = eDBType.CHARACTER, Length = 100 };
				yield return new FormVariable(confirmMessage, "ConfirmMessage");

				var confirmationRequired = new Variable(varPart) { Type = eDBType.BOOLEAN };
				yield return new FormVariable(confirmationRequired, "ConfirmationRequired");

				var confirmResponse = new Variable(varPart) { Type = eDBType.BOOLEAN };
				yield return new FormVariable(confirmResponse, "ConfirmResponse");
			}
		}
		#endregion

		#region Private Methods
		private bool ContainsConfirmActions()
		{
			return this.SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]").IsEmpty() == false;
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both free-style and layout grids are included, searched across the whole node tree.
			return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20913;
		}

		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			// Casts its object arguments and replaces the first node matching the expression under
			// webPanelDocument. A missing match leaves nodeToReplace null.
			var nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);

			((XmlNode)nodeToReplace.ParentNode).ReplaceChild((XmlNode)newNode, (XmlNode)nodeToReplace);
		}

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			var nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			((XmlNode)nodeToReplace.ParentNode).ReplaceChild((XmlNode)newNode, (XmlNode)nodeToReplace);
		}
	}
}
