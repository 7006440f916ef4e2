/*
 * Builds the generated layout XML, event source and variable list for a panel-designer root node.
 * GetLayout copies the layouts of a referenced layout panel and fills each one in order: child
 * content, on-demand filter dialogs, floating actions, toolbars and a search action, then it
 * removes the control definitions table and empty rows. Grid data goes after the layout XML. A
 * cached copy of the edited panel's own layouts is cleared at the start and end of GetLayout and
 * lazily reloaded by GetCurrentLayoutFromXML. The event generators wrap code taken from
 * LayoutContent nodes between marker comments and add user sections. GetVariables returns only the
 * variables that the grids and actions need.
 */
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
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DontShow, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DontShow, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.DontShow, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.DontShow, "ActivityListItem", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Custom, ControlVisibilityType_Enum.DontShow, "TableConditionalConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("SearchField", VariableVisibilityType_Enum.DontShow, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.DontShow, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.DontShow, "OrderedBy", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.DontShow, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.DontShow, "start", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.DontShow, "ConfirmResponse", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{

		#region properties
		// Shows the Title when it is set. A null or empty Title falls back to the base caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					return base.InternalCaption;
				}
				return this.Title;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { this.SetPropertyValue("LayoutObject", value); }
		}

		// Resolves only the LayoutObject default, taken from the designer settings. Any other
		// property name throws instead of returning false, so resolvers must not be attached to
		// other properties.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			else
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion
		#region IGetCommands Members

		// Offers the six add-grid and add-attributes commands in this fixed order, one new
		// instance of each per enumeration.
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
		#region GetLayout
		// The cache is cleared before the pass so that lookups through GetCurrentLayoutFromXML
		// reload the panel's current pattern part. It is cleared again after the pass so the
		// document does not outlive the call. The result is the inner XML of the detail wrapper,
		// without the wrapper itself, followed by each grid's data.
		public string GetLayout()
		{
			this.ClearCurrentLayoutCache();

			XmlDocument layoutDoc;

			layoutDoc = this.GetLayoutObjectXML(this.FormDesignerPart.Model);

			var panelNode = this.FormDesignerPart.KBObject as SDPanel;
			// Copies the node Title into the panel's description as a side effect of generating
			// the layout.
			panelNode.SetPropertyValue("description", Title);

			// Each layout element of the copied layout object is filled separately, at the size
			// derived from its own table or platform settings.
			foreach (XmlNode layout in layoutDoc.SelectNodes("//layout"))
			{
				LayoutSize s = this.GetLayoutSizeFromLayout(layout);
				this.UpdateLayoutContent(layout, s);
			}

			StringBuilder sb = new StringBuilder();

			sb.Append(layoutDoc.DocumentElement.InnerXml);
			foreach (BaseGridNode gridNode in GetGridNodes())
			{
				gridNode.AppendGridData(sb);
			}

			this.ClearCurrentLayoutCache();

			return sb.ToString();

		}

		// An explicit formClass on the layout's first table wins. Otherwise the size is one step
		// smaller than the platform's size. For example, platform "Large" gives Medium, and any
		// unknown or missing size gives ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			XmlNode tableNode = layoutNode.SelectSingleNode("table");
			string orientation = (tableNode != null && tableNode.Attributes["formClass"] != null) ? tableNode.Attributes["formClass"].Value : null;
			switch (orientation)
			{
				case "Large":
					return LayoutSize.Large;

				case "Medium":
					return LayoutSize.Medium;

				case "Small":
					return LayoutSize.Small;

				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
			}

			var platformElement = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model);
			string platformSize = (string)platformElement.Size;

			switch (platformSize)
			{
				case "Large":
					return LayoutSize.Medium;

				case "Medium":
					return LayoutSize.Small;

				case "Small":
					return LayoutSize.ExtraSmall;
			}

			return LayoutSize.ExtraSmall;
		}

		// The order matters. Content fills ContentTable, and dialogs need MainContainer. Action
		// bars are appended to the end of the layout root. Removing empty rows runs last, so rows
		// emptied by the earlier steps are also dropped.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			this.GenerateSDPanelContent(layoutRoot, s);
			this.GenerateDialogs(layoutRoot, s);
			this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			this.GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			this.CleanupEmptyRows(layoutRoot);
		}

		// Throws if the layout has no MainContainer table. Only Filters nodes whose
		// VisualizationMode is OnDemand contribute.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression expr = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");

			XmlNode mainControlsTable = layoutRoot.SelectSingleNode(expr.Expression);

			if (mainControlsTable == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);
			}

			foreach (FiltersNode filterNode in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument doc = new XmlDocument();

				doc.LoadXml(filterNode.GetLayout(s, layoutRoot));

				XmlNode child = mainControlsTable.OwnerDocument.ImportNode(doc.DocumentElement, true);

				// AppendChild moves each child out of the imported wrapper, so FirstChild keeps
				// advancing until the wrapper is empty. Only the wrapper's children are added, not
				// the wrapper.
				while (child.FirstChild != null)
					mainControlsTable.AppendChild(child.FirstChild);
			}
		}

		// Only Actions nodes rendered as a toolbar are appended, each as a whole imported element,
		// directly under the layout root.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode actionsNode in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string layout = actionsNode.GetLayout(s, layoutRoot);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(layout);
				XmlNode child = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				layoutRoot.AppendChild(child);
			}

			this.AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// The return after the first iteration means only the first grid that needs a search
		// action adds a search button, even when several grids qualify.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (BaseGridNode g in this.GetGridNodes().Where(grid => grid.RequiresSearchAction()))
			{
				// Reuses the first actionBar anywhere under the layout root, including one just
				// added by GenerateActionBars. An empty actionBar is created only if none exists.
				XmlNode actionBarNode = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");

				if (actionBarNode == null)
				{
					actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBarNode);
				}

				XmlDocument searchActionDocument = new XmlDocument();
				searchActionDocument.LoadXml(g.GetSearchButtonLayout(layoutRoot, s));
				XmlNode child = layoutRoot.OwnerDocument.ImportNode(searchActionDocument.DocumentElement, true);

				actionBarNode.AppendChild(child);

				return;
			}
		}

		// Rows are collected first and removed afterwards, because removing them during the
		// SelectNodes loop would change the nodes being walked.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();

			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				List<XmlNode> list = null;

				// A row counts as empty only if its descendants are nothing but row, cell and
				// table elements. Any other element, such as data or grid, keeps the row.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
				{
					list = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				}

				// An empty row is deleted when it holds no tables, or when none of its nested
				// tables has a controlName. A single named table keeps the whole row.
				if (
					list != null &&
					(((list.Count > 0) && list.All(table => table.Attributes["controlName"] == null))
					|| (list.Count() == 0)))
				{
					deletableRows.Add(row);
				}
			}

			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Throws if the layout has no ContentTable. Its previous contents are discarded and
		// rebuilt from the child nodes.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression expr = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");

			XmlNode contentTable = (XmlNode)layoutRoot.SelectSingleNode(expr.Expression);

			if (contentTable == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();

			// Each child that generates layout and returns non-empty XML gets its own single-cell
			// row, in child order. Children that return null or empty are skipped without adding a
			// row.
			foreach (BaseDesignerNode node in Children)
			{
				if (node is ISDLayoutGenerator)
				{
					string layout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);

					if (!string.IsNullOrEmpty(layout))
					{
						sb.Append(SDLayoutHelper.BeginTableRow());
						sb.Append(SDLayoutHelper.BeginTableCell());
						sb.Append(layout);
						sb.Append(SDLayoutHelper.EndTableCell());
						sb.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}

			contentTable.InnerXml = sb.ToString();

			// Row heights are first set by the helper and then overridden for rows that hold
			// full-screen items.
			SDLayoutHelper.FixRowHeightProperties(contentTable);

			this.UpdateRowStylePropertyForFullScreenItems(contentTable);

			this.ReplaceNode(expr, contentTable, layoutRoot);
		}

		// When the settings place level-1 actions in the layout itself, the floating actions table
		// is removed entirely. Otherwise it is replaced by one row per level-1 action that is not
		// already in a toolbar. If the layout has no such table, nothing happens.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			XmlNode floatingActionsNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsNode != null)
					floatingActionsNode.ParentNode.RemoveChild(floatingActionsNode);
				return;
			}

			if (floatingActionsNode == null)
				return;

			StringBuilder sb = new StringBuilder();

			foreach (BaseDesignerNode node in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				ActionNode actionNode = node as ActionNode;
				// The as-cast assumes that every element matched by the Action selector is an
				// ActionNode.
				if (!actionNode.IsIncludedInToolbar())
				{
					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.BeginTableCell());
					sb.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
					sb.Append(SDLayoutHelper.EndTableCell());
					sb.Append(SDLayoutHelper.EndTableRow());
				}
			}

			floatingActionsNode.InnerXml = sb.ToString();
		}

		// Drops the control definitions table, if present, so it never reaches the generated
		// output.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionsNode = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

			if (controlDefinitionsNode != null)
			{
				controlDefinitionsNode.ParentNode.RemoveChild(controlDefinitionsNode);
			}
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		// Prefixes each embedded-page variable name with "&" so it matches the attribute values of
		// data elements. A variable named X yields "&X".
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// A grid, a tab, or a data element bound to an embedded-page variable counts as a
		// full-screen item, and the result tells the caller whether the subtree holds one. For a
		// table, each direct child row is marked: rowHeight becomes "100%" when the row holds a
		// full-screen item. It becomes "pd" when the row has no rowHeight yet. An existing
		// rowHeight on a row without such an item is left unchanged.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
			}

			if (node.Name == "data")
			{
				if (node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
				{
					return true;
				}
			}

			if (node.Name == "table")
			{
				// One flag per child row, so the table reports a full-screen item if any row has
				// one.
				var tableHasFullScreenItem = new bool[node.ChildNodes.Count];
				for (Int32 j = (0); j < node.ChildNodes.Count; j++)
				{
					XmlNode row = (XmlNode)node.ChildNodes.Item(j);
					tableHasFullScreenItem[j] = UpdateRowStylePropertyForFullScreenItems(row, embeddedPagesVariableNames);
					if (row.Attributes["rowHeight"] == null || tableHasFullScreenItem[j])
					{
						// Appending the attribute first makes the indexer below non-null. For a
						// row that already has rowHeight, the new attribute replaces it, because
						// an element keeps only one attribute per name.
						row.Attributes.Append(row.OwnerDocument.CreateAttribute("rowHeight"));
						row.Attributes["rowHeight"].Value = tableHasFullScreenItem[j] ? "100%" : "pd";
					}
				}
				return tableHasFullScreenItem.Any(b => b);
			}

			bool result = false;
			if (node.Name == "tab")
				result = true;

			// Non-table nodes pass the flag up from any descendant. The recursion still visits
			// every child, so nested tables get their rows marked.
			foreach (XmlNode child in node.ChildNodes)
			{
				result |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
			}

			return result;
		}

		// Serializes the referenced layout panel's element under a new detail root. Throws if the
		// reference is unset or does not resolve to an SDPanel in the given model.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			var layoutReference = this.LayoutObject;
			if (layoutReference == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			var panel = layoutReference.GetKBObject(kBModel) as SDPanel;

			if (panel == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument doc = new XmlDocument();
			XmlElement el = (XmlElement)doc.CreateElement("detail");
			panel.PatternPart.PanelElement.ToXml(el, SerializationFormat.ExternalLanguage);
			doc.AppendChild(el);

			return doc;
		}

		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}
		// Builds the detail document from the edited panel's own pattern part only when no cached
		// copy exists. The cache is checked again after taking the lock on this node, so
		// concurrent callers build it once.
		private void LoadCurrentLayouts()
		{
			SDForm sDPanelDesigner = this;
			bool lockTaken = false;
			try
			{
				if (this.currentLayouts == null)
				{
					Monitor.Enter(sDPanelDesigner, ref lockTaken);
					if (this.currentLayouts == null)
					{
						SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
						XmlDocument doc = new XmlDocument();
						XmlElement el = (XmlElement)doc.CreateElement("detail");
						panel.PatternPart.PanelElement.ToXml(el, SerializationFormat.ExternalLanguage);
						doc.AppendChild(el);

						this.currentLayouts = doc;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(sDPanelDesigner);
				}
			}
		}

		// Matches layouts by their Platform and Orientation attributes, treating a missing
		// attribute as null. A layout without Platform therefore matches only a request that also
		// lacks it. Returns the first match, or null when none matches.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			this.LoadCurrentLayouts();
			var WantedPlatform = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;

			string wantedOrientation = layoutToFind.Attributes["Orientation"] != null ? (string)layoutToFind.Attributes["Orientation"].Value : null;
			foreach (XmlNode layout in this.currentLayouts.SelectNodes("//layout"))
			{
				var platform = layout.Attributes["Platform"] != null ? (string)layout.Attributes["Platform"].Value : null;
				var orientation = layout.Attributes["Orientation"] != null ? (string)layout.Attributes["Orientation"].Value : null;
				if ((platform == WantedPlatform) && (orientation == wantedOrientation))
				{
					return layout;
				}
			}
			return null;
		}
		#endregion

		#region EventsGenerator

		// The whole ClientStart body is wrapped in one Composite and EndComposite pair. For that
		// reason, inherited code has its own markers stripped.
		[BaseDesignerNodeMethodImplementerAttribute("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");

			this.AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementerAttribute("UserStart")]
		public string GenerateUserStartEvent()
		{
			return String.Empty;
		}

		[BaseDesignerNodeMethodImplementerAttribute("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return String.Empty;
		}

		// The user section is followed by a call to the UserRefresh event, so the user routine
		// runs after the inherited layout code.
		[BaseDesignerNodeMethodImplementerAttribute("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();

			this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		// Same shape as Refresh, but the body ends by calling the UserStart event.
		[BaseDesignerNodeMethodImplementerAttribute("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			this.AppendDynamicLayoutStandardCode(sb, "Start", false);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		// Returns no parameters for any method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method, so user-written parameters are not kept.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Copies each LayoutContent node's source for the given event, framed by start and end
		// comments that name the source layout. Nodes that yield no code, or only whitespace after
		// marker removal, add nothing.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode node in SelectElements(".//LayoutContent"))
			{
				if (node is LayoutContentNode)
				{
					LayoutContentNode layout = (LayoutContentNode)node;
					var code = layout.GetStandardMethodSource(eventId);
					if (String.IsNullOrEmpty(code))
						continue;

					if (removeCompositeMarker)
					{
						// EndComposite is removed before Composite. The reverse order would turn
						// EndComposite into a leftover "End". The matching ignores case and also
						// strips these words anywhere inside other text.
						code = Regex.Replace(code, @"EndComposite", "", RegexOptions.IgnoreCase);
						code = Regex.Replace(code, @"Composite", "", RegexOptions.IgnoreCase);
					}
					if (String.IsNullOrEmpty(code) || String.IsNullOrEmpty(code.Trim()))
						continue;

					sb.AppendLine();
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}
		#endregion

		#region IVariablesGenerator Members

		// The iterator is lazy. ActivityList and ActivityListItem are always yielded. Paging,
		// search and confirmation variables are yielded only when some grid or conditional-confirm
		// action needs them, each in a fresh Variable instance.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList", var);

			yield return new FormVariable(var, "ActivityList");

			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", var);

			yield return new FormVariable(var, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

			// Any single grid requiring paging adds start and count once, both numeric of length
			// 10.
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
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

			// SearchText is a 1000-character varchar, and SearchField is numeric of length 10.
			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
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

			// ConfirmMessage and the two boolean flags are added once, whatever the number of
			// conditional-confirm actions.
			if (this.ContainsConfirmActions())
			{
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
				var.Length = 100;

				yield return new FormVariable(var, "ConfirmMessage");

				var = new Variable(varPart);
				var.Type = eDBType.BOOLEAN;

				yield return new FormVariable(var, "ConfirmationRequired");

				var = new Variable(varPart);
				var.Type = eDBType.BOOLEAN;

				yield return new FormVariable(var, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			return !SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}
		#endregion
		#region IGridNodeProvider
		// Collects both FreeStyleGrid and LayoutGrid elements. The as-cast gives null for an
		// element that is not a BaseGridNode.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}
		#endregion
		
		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Casts its loosely typed arguments and swaps the first node matching the expression under
		// the document for the new node. A failed cast throws, and so does a missing match.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		// Evaluates the expression twice against the same node, once to find the parent and once
		// to find the child to replace, and throws if it matches nothing.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression).ParentNode.ReplaceChild(newNode, xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression));
		}

	}
}
