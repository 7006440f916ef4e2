/*
 * Builds the layout XML and the generated event code for the root designer node of an SDPanel.
 * GetLayout serializes the SDPanel named by LayoutObject under a "detail" root and handles each of
 * its layout elements in turn. For each one it fills the named template tables with the layouts of
 * child nodes, adds dialogs, floating buttons, toolbars and a search action, then drops the
 * controls-definitions table and any empty rows. Grid data is appended after the layout XML. The
 * generator methods build Start, ClientStart and Refresh source, which includes code copied from
 * LayoutContent nodes. GetVariables declares variables according to the grids and confirm actions
 * found in the tree. The currentLayouts field caches a serialization of this panel's own layouts
 * for GetCurrentLayoutFromXML, and GetLayout clears it both before and after its pass.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Resources;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using System.Xml.XPath;
	using System.Drawing;
	using System.Windows.Forms;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Collections;
	using Jalnora.Architecture.Common.Descriptors;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Architecture.UI.Framework.Errors;
	using Jalnora.Architecture.Common.Collections.Search;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Common;
	using Jalnora.Common.Collections;
	using Jalnora.Common.Errors;
	using Jalnora.Common.Util;
	using Jalnora.Common.Properties;
	using Jalnora.Core.UI.Services;

	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Types;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Collections;

	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Definitions;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Parsers.CodeParsers;
	using Jalnora.Common.Helpers.VisualInheritance;
	using Jalnora.Packages.Patterns.Objects;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
	using Jalnora.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Tasks;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

    // The MethodDef, VariableDef and ControlDef attributes list the events, variables and control
    // that this node declares. The methods marked BaseDesignerNodeMethodImplementer below supply
    // the bodies of the declared events by their id.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysGenerate, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysGenerate, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.OnlyWhenHasCode, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.OnlyWhenHasCode, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysGenerate, "Refresh", false)]

	[VariableDefAttribute("SearchField", VariableVisibilityType_Enum.AlwaysGenerate, "SearchField", true)]
	[VariableDefAttribute("count", VariableVisibilityType_Enum.AlwaysGenerate, "count", true)]
	[VariableDefAttribute("OrderBy", VariableVisibilityType_Enum.AlwaysGenerate, "OrderedBy", true)]
	[VariableDefAttribute("SearchText", VariableVisibilityType_Enum.AlwaysGenerate, "SearchText", true)]
	[VariableDefAttribute("start", VariableVisibilityType_Enum.AlwaysGenerate, "start", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.AlwaysGenerate, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.AlwaysGenerate, "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmResponse", VariableVisibilityType_Enum.AlwaysGenerate, "ConfirmResponse", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.AlwaysGenerate, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.AlwaysGenerate, "ActivityListItem", true)]

	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysGenerate, "TableConditionalConfirm", true)]

	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Lazily built by LoadCurrentLayouts from this designer part's own SDPanel, not from
		// LayoutObject. It stays null until first use, and ClearCurrentLayoutCache resets it so a
		// later GetLayout cannot reuse a stale serialization.
		private XmlDocument currentLayouts;

		public override string InternalCaption
		{
			get
			{
				// An empty Title counts the same as a missing one, so the node keeps the base
				// caption until a non-empty title is set.
				if (String.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}

				return Title;
			}
		}

		[DefaultValue(""), NodePropertyDefinition]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		// Names the SDPanel whose layouts serve as the template for GetLayout. Its default is
		// resolved through GetDefaultValue from the designer settings.
		[KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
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

		#region INodeGetDefaultValue Members

		// Only "LayoutObject" is resolved here, from the SDPanelDesignerSettings of the designer
		// part. Any other property name throws SDPanelDesignerException instead of returning
		// false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(String.Format(CultureInfo.CurrentCulture, Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region IGetCommands Members
		// This is an iterator, so each enumeration creates six new command instances in this fixed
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
		#endregion
		#region Layout region
		// The cache is cleared first so that lookups made during this pass read the panel as it is
		// now. The template is then fetched and Title is copied into the KB object's description.
		// Each layout is rewritten in place, the inner XML of the "detail" root becomes the
		// output, and the grid data is appended after it.
		public string GetLayout()
		{
			XmlDocument processedLayout;
			StringBuilder sb;

			ClearCurrentLayoutCache();

			processedLayout = GetLayoutObjectXML(FormDesignerPart.Model);

			(FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).SetPropertyValue("description", Title);

			// Each layout element gets its own size, so one template can produce several
			// differently sized layouts in one pass.
			foreach (XmlNode layoutNode in processedLayout.SelectNodes("//layout"))
			{
				LayoutSize size = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, size);
			}

			// Layouts
			sb = new StringBuilder();
			// InnerXml drops the "detail" wrapper added by GetLayoutObjectXML, leaving only the
			// layout elements.
			sb.Append(processedLayout.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(sb);
			}

			// The cache is cleared again so it does not outlive this pass.
			ClearCurrentLayoutCache();

			return sb.ToString();
		}
		
		// Expects the layout to have a "table" child carrying a formClass attribute. Four known
		// class names map directly to a size. Any other value falls back to the platform settings
		// size, shifted one step smaller.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string sizeString;
			sizeString = (string)layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
			if (sizeString == "Small")
				return LayoutSize.Small;
			else if (sizeString == "Medium")
				return LayoutSize.Medium;
			else if (sizeString == "Large")
				return LayoutSize.Large;
			else if (sizeString == "ExtraSmall")
				return LayoutSize.ExtraSmall;
			else
			{
				// Fallback
				sizeString = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
				// The fallback mapping is Small→ExtraSmall, Medium→Small, Large→Medium, and
				// anything else→ExtraSmall. For example, formClass "Custom" with a platform size
				// of "Large" gives Medium.
				if (sizeString == "Small")
					return LayoutSize.ExtraSmall;
				else if (sizeString == "Medium")
					return LayoutSize.Small;
				else if (sizeString == "Large")
					return LayoutSize.Medium;
				else
					return LayoutSize.ExtraSmall;
			}
		}

		// Every step edits the same layoutRoot and sees the changes made by the steps before it.
		// Empty rows are cleaned up last, so a row left holding only empty cells after the
		// controls-definitions table is removed gets dropped as well.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// The MainContainer table must exist, and its absence throws even when no OnDemand filters
		// are present. Each filter layout is parsed and imported, and then only the children of
		// its root element are moved into MainContainer.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression expression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainerTable = layoutRoot.SelectSingleNode(expression.Expression);
			if (mainContainerTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}
			XmlDocument xdoc;

			XmlNode importedNode;
			foreach (FiltersNode filtersNode in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				xdoc = new XmlDocument();
				xdoc.LoadXml(filtersNode.GetLayout(s, layoutRoot));
				importedNode = mainContainerTable.OwnerDocument.ImportNode(xdoc.DocumentElement, true);
				// Moving FirstChild detaches it from importedNode, so the loop ends once every
				// child has moved, in their original order.
				while (importedNode.FirstChild != null)
				{
					mainContainerTable.AppendChild(importedNode.FirstChild);
				}
			}
		}

		// Each toolbar-rendered ActionsNode child adds its whole layout element at the end of
		// layoutRoot.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			string value;
			XmlDocument xdoc;
			XmlNode toolbarNode;

			foreach (var actionNode in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				value = actionNode.GetLayout(s, layoutRoot);
				toolbarNode = layoutRoot;

				xdoc = new XmlDocument();
				xdoc.LoadXml(value);

				toolbarNode.AppendChild(toolbarNode.OwnerDocument.ImportNode(xdoc.DocumentElement, true));
			}

			// This runs after the toolbars are appended, so the search button can go into an
			// actionBar that one of them just added.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Only the first grid that requires a search action is used. Its button goes into the
		// first actionBar under layoutRoot in document order, and an empty actionBar is appended
		// to layoutRoot when none exists.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode grid;
			XmlNode actionToolbar;
			XmlDocument xdoc;
			XmlNode searchButton;

			grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid != null)
			{
                actionToolbar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionToolbar == null)
                {
                    actionToolbar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionToolbar);
                }
                xdoc = new XmlDocument();
                xdoc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
                searchButton = actionToolbar.AppendChild(actionToolbar.OwnerDocument.ImportNode(xdoc.DocumentElement, true));
			}
		}

		// A row is deleted when every descendant it has is a row, cell or table element and none
		// of its tables has a controlName. The path "//row" searches from the document root, so
		// rows in every layout of the document are checked on each call. Deletions wait until the
		// loop ends so the node list is not changed while it is being read.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var rows = layoutRoot.SelectNodes("//row");
			var deletableRows = new List<XmlNode>();
			foreach (XmlNode row in rows)
			{
				var otherElements = row.SelectNodes(".//*[not(self::row or self::cell or self::table)]");
				if (otherElements.Count != 0) continue;
				// For example, row>cell>table with no controlName is removed, but the same shape
				// with controlName="Grid1" is kept.
				var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				// We have a row. If any of the tables has a controlName attribute (that means it
				// is a container for controls), then we don't delete the row.
				if (tables != null && tables.Count() != 0 && !tables.All(table => table.Attributes["controlName"] == null)) continue;
				deletableRows.Add(row);
			}
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// The ContentTable must exist. Each child that implements ISDLayoutGenerator and returns
		// non-empty XML gets its own row and cell, and children that return nothing leave no row
		// behind.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression expression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode panelTableNode = layoutRoot.SelectSingleNode(expression.Expression);
			if (panelTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder content = new StringBuilder();
			string thisNodeLayout;
			foreach (BaseDesignerNode n in this.Children)
			{
				if (!(n is ISDLayoutGenerator))
					continue;
				thisNodeLayout = ((ISDLayoutGenerator)n).GetLayout(s, layoutRoot);
				if (thisNodeLayout == null || thisNodeLayout == String.Empty)
					continue;
				content.Append(SDLayoutHelper.BeginTableRow());
				content.Append(SDLayoutHelper.BeginTableCell());
				content.Append(thisNodeLayout);
				content.Append(SDLayoutHelper.EndTableCell());
				content.Append(SDLayoutHelper.EndTableRow());
			}

			// Setting InnerXml discards whatever the template had inside ContentTable. It also
			// parses the built string, so each child's layout must be well-formed XML.
			panelTableNode.InnerXml = content.ToString();
			SDLayoutHelper.FixRowHeightProperties(panelTableNode);
			UpdateRowStylePropertyForFullScreenItems(panelTableNode);

			ReplaceNode(expression, panelTableNode, layoutRoot);
		}

		// When the settings generate level-1 actions inside the layout, the FloatingActionsTable
		// is removed and nothing else happens. Otherwise the table, if present, gets one row per
		// Level1 action that is not already included in a toolbar.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings;
			StringBuilder sb;
			IEnumerable<ActionNode> fabNodes;
			XmlNode fabTableNode;

			settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			fabTableNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (fabTableNode != null)
				{
					fabTableNode.ParentNode.RemoveChild(fabTableNode);
				}
				return;
			}

			if (fabTableNode == null)
				return;

			sb = new StringBuilder();
			fabNodes = this.SelectElements("//Action[@ButtonType=\"Level1\"]").Select(n => n as ActionNode);

			foreach (ActionNode actionNode in fabNodes)
			{
				if (actionNode.IsIncludedInToolbar())
					continue;
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}

			// This is assigned even when no action qualifies, which leaves the table present but
			// empty.
			fabTableNode.InnerXml = sb.ToString();
		}

		// Takes an object and casts it to XmlNode. Only the first ControlsDefinitionsTable found
		// is removed.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionsTable;
			controlDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

			if (controlDefinitionsTable != null)
			{
				controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
			}
		}

		// Computes the embedded-page variable names once, then passes them through the whole
		// recursion.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames;
			
			embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Prefixing "&" matches the form these names take in the "attribute" value of data
			// elements; a variable named X becomes "&X".
			return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// A grid, or a data element bound to an embedded-page variable, counts as full-screen. For
		// a table, each direct child gets rowHeight "100%" when it contains such an item. A child
		// with no rowHeight otherwise gets "pd", and an existing rowHeight on a child without such
		// an item is kept.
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

			bool[] result;
			if (node.Name == "table")
			{
				result = new bool[node.ChildNodes.Count];

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var innerNode = node.ChildNodes.Item(i);
					// The recursive call runs for every child and is not cut short, so tables
					// nested deeper are updated too.
					result[i] = UpdateRowStylePropertyForFullScreenItems(innerNode, embeddedPagesVariableNames);

					if (innerNode.Attributes["rowHeight"] == null || result[i])
					{
						// Appending an attribute whose name already exists replaces the old one,
						// so "100%" overrides any earlier rowHeight. For example, rows [grid],
						// [rowHeight=50%] and [plain] end up as 100%, 50% and pd.
						innerNode.Attributes.Append(innerNode.OwnerDocument.CreateAttribute("rowHeight"));
						innerNode.Attributes["rowHeight"].Value = (result[i] ? "100%" : "pd");
					}
				}

				return result.Any(b => b);
			}

			bool any = false;

			foreach (XmlNode childNode in node.ChildNodes)
			{
				// The |= operator, unlike ||, keeps visiting the remaining children after a match
				// so their tables are still updated.
				any |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
			}

			return any;
		}


		// Throws SDPanelDesignerException both when LayoutObject is unset and when it does not
		// resolve to an SDPanel in the given model. Builds a new document on every call.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutSDPanel = this.LayoutObject;
			if (layoutSDPanel == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			GarmeLin.WorkWithDevices.Objects.SDPanel layout = layoutSDPanel.GetKBObject(kBModel) as GarmeLin.WorkWithDevices.Objects.SDPanel;
			if (layout == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument doc = new XmlDocument();
			XmlElement detail = (XmlElement)doc.CreateElement("detail");
			((GarmeLin.WorkWithDevices.Objects.SDPanel)layout).PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.Kb);
			doc.AppendChild(detail);
			return doc;
		}

        

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Uses double-checked locking on this node, so concurrent callers serialize the panel only
		// once per cache lifetime.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
				return;

			SDForm node = this;

			lock (node)
			{
				if (currentLayouts != null)
					return;

				GarmeLin.WorkWithDevices.Objects.SDPanel layout = FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;

				XmlDocument doc = new XmlDocument();
				XmlElement detail = (XmlElement)doc.CreateElement("detail");
				((GarmeLin.WorkWithDevices.Objects.SDPanel)layout).PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.Kb);
				doc.AppendChild(detail);

				currentLayouts = doc;
			}
		}

		// Returns the first current layout whose Platform and Orientation attributes both equal
		// those of layoutToFind, or null when none does. A missing attribute counts as null, so
		// Platform="P1" with no Orientation matches only a P1 layout that also has no Orientation.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			XmlNode layout;
			string orientation;
			string platform;

			LoadCurrentLayouts();

            platform = (layoutToFind.Attributes["Platform"] == null ? null : (string)layoutToFind.Attributes["Platform"].Value);
			orientation = (layoutToFind.Attributes["Orientation"] == null ? null : (string)layoutToFind.Attributes["Orientation"].Value);

			foreach (XmlNode layoutNode in currentLayouts.SelectNodes("//layout"))
			{
				string layoutNodePlatform = layoutNode.Attributes["Platform"] == null ? null : (string)layoutNode.Attributes["Platform"].Value;
				string layoutNodeOrientation = layoutNode.Attributes["Orientation"] == null ? null : (string)layoutNode.Attributes["Orientation"].Value;
				if (layoutNodePlatform == platform)
				{
					if (layoutNodeOrientation == orientation)
					{
						layout = layoutNode;
						return layout;
					}
				}
			}

			return null;
		}
		#endregion

		#region Generator methods

		// The body is wrapped in one Composite/EndComposite block. Inherited code is passed with
		// the strip flag set, so its own markers are removed and do not nest inside this block.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb;
			UserMethodGeneratorHelper oldStartHelper;

			sb = new StringBuilder();

			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			oldStartHelper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(oldStartHelper.GetUserSectionStart());
			sb.AppendLine(oldStartHelper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		// Returns no generated body; the Start event calls this user event through its "Do" line.
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			return String.Empty;
		}

		// Returns no generated body; the Refresh event calls this user event through its "Do"
		// line.
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return String.Empty;
		}

		// Inherited layout code comes first, then an empty user section, and finally a call to the
		// UserRefresh event under its generated name.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper oldStartHelper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(oldStartHelper.GetUserSectionStart());
			sb.AppendLine(oldStartHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}

		// Same shape as Refresh, but it ends by calling the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			UserMethodGeneratorHelper oldStartHelper;

			AppendDynamicLayoutStandardCode(sb, "Start", false);
			oldStartHelper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(oldStartHelper.GetUserSectionStart());
			sb.AppendLine(oldStartHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		// Returns null for every method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Visits each LayoutContent node under this one and copies its standard source for
		// eventId, placed between start and end marker comments that name the layout. Code that is
		// empty or only whitespace, including code left empty after the markers are stripped, is
		// skipped.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			string code;

			foreach (BaseDesignerNode container in this.SelectElements(".//LayoutContent"))
			{
				LayoutContentNode layout = container as LayoutContentNode;
				if (layout == null)
					continue;
				code = layout.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !String.IsNullOrEmpty(code))
				{
					// "EndComposite" is removed before "Composite", because doing it the other way
					// round would leave a stray "End". For example, "Composite x EndComposite"
					// becomes " x ". Both replacements ignore case.
					code = Regex.Replace(code, "EndComposite", "", RegexOptions.IgnoreCase);
					code = Regex.Replace(code, "Composite", "", RegexOptions.IgnoreCase);
				}

				if (String.IsNullOrEmpty(code) || String.IsNullOrEmpty(code.Trim()))
					continue;

				sb.AppendLine();
				sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layout.DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(code);
				sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layout.DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}

		#endregion
		#region IVariablesGenerator Members

		// The activity list variables are always yielded. Paging variables (VARCHAR 10) appear
		// when any grid needs paging, search variables when any grid needs search, and confirm
		// variables when a conditional-confirm action exists. Being an iterator, it only runs as
		// far as the caller enumerates.
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Variable vDefinition;

			//Activity variables

			vDefinition = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList", vDefinition);
			yield return new FormVariable(vDefinition, "ActivityList");

			vDefinition = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", vDefinition);
			yield return new FormVariable(vDefinition, "ActivityListItem");

			//Grid search/paging variables

			SDForm node = this;
			IEnumerable<BaseGridNode> allGridNodes = node.GetGridNodes();

			// GetGridNodes is lazy, so each Any call here runs the element query again.
			if (allGridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				vDefinition = new Variable(varPart);
				vDefinition.Type = eDBType.VARCHAR;
				vDefinition.Length = 10;
				yield return new FormVariable(vDefinition, "start");

				vDefinition = new Variable(varPart);
				vDefinition.Type = eDBType.VARCHAR;
				vDefinition.Length = 10;
				yield return new FormVariable(vDefinition, "count");
			}

			if (allGridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				vDefinition = new Variable(varPart);
				vDefinition.Type = eDBType.LONGVARCHAR;
				vDefinition.Length = 1000;
				yield return new FormVariable(vDefinition, "SearchText");

				vDefinition = new Variable(varPart);
				vDefinition.Type = eDBType.VARCHAR;
				vDefinition.Length = 10;
				yield return new FormVariable(vDefinition, "SearchField");
			}

			//Add variables needed by Conditional Confirm

			if (ContainsConfirmActions())
			{
				vDefinition = new Variable(varPart);
				vDefinition.Type = eDBType.LONGVARCHAR;
				vDefinition.Length = 100;
				yield return new FormVariable(vDefinition, "ConfirmMessage");

				vDefinition = new Variable(varPart);
				vDefinition.Type = eDBType.Boolean;
				yield return new FormVariable(vDefinition, "ConfirmationRequired");

				vDefinition = new Variable(varPart);
				vDefinition.Type = eDBType.Boolean;
				yield return new FormVariable(vDefinition, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			// True when at least one Action element has Confirm="Conditional".
			return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}

		#endregion

		#region Helpers GridNodes getter

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Matches both grid kinds, casting each with "as". The query is lazy and runs again on
			// every enumeration.
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		#endregion

		#region Help identifier
		public override int GetHelpPageId()
		{
			return 20913;
		}
		#endregion

		
		#region Helpers

		// This overload takes objects and casts them to their real types. It replaces the first
		// node under the third argument that matches the expression, and it needs that match to
		// exist and have a parent.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XPathExpression expr = (XPathExpression)nodeToReplaceXPathExpresison;

			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(expr.Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, (XmlNode)nodeToReplace);
		}

		// A call made with statically typed XPathExpression and XmlNode arguments binds to this
		// overload rather than the object-typed one above.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}

		#endregion
	}

}
