/*
 * Builds the generated layout XML and event source for a panel-designer root node. GetLayout
 * serializes the referenced layout object and then, for each layout element, picks a size and runs
 * UpdateLayoutContent. That step fills the content table with child layouts, merges on-demand
 * filter dialogs, fills or removes the floating-actions table, appends toolbars and a search
 * action, drops the controls-definitions table and prunes empty rows. The event generators stitch
 * code from LayoutContent nodes into Start, Refresh and ClientStart, and GetVariables yields form
 * variables based on which grids and actions exist. A lazily built snapshot of the panel's own
 * layouts is cleared at the start and end of GetLayout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;

using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;

using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The variable ids declared here are the ones GetVariables yields under some conditions, such
	// as start, count, SearchText, SearchField and the confirm variables; the Start and Refresh
	// events delegate to the UserStart and UserRefresh methods declared below.
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.FormPrivate, "ConfirmationRequired", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.FormPrivate, "SearchField", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.FormPrivate, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.FormPrivate, "ConfirmResponse", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.FormPrivate, "ActivityListItem", true)]
	[VariableDef("count", VariableVisibilityType_Enum.FormPrivate, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.FormPrivate, "OrderedBy", true)]
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPrivate, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPrivate, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPrivate, "Refresh", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.FormPrivate, "TableConditionalConfirm", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.FormPrivate, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.FormPrivate, "start", true)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.FormPrivate, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.FormPrivate, "'U_Refresh'", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.FormPrivate, "ActivityList", true)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Lazily filled by LoadCurrentLayouts and read by GetCurrentLayoutFromXML. GetLayout sets
		// it to null before and after generating, so lookups made during one generation see a
		// fresh snapshot and none survives afterwards.
		private XmlDocument currentLayouts;

		// Falls back to the base caption whenever Title is null or empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
					return base.InternalCaption;
				else
					return this.Title;
			}
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return this.GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { this.SetPropertyValue("LayoutObject", value); }
		}

		// Only LayoutObject has a resolver, and its default is the LayoutObject from the designer
		// settings. Any other property name throws with that name and this node's path.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Commands are yielded lazily in this fixed order.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		#region Generation Support Members

		public string GetLayout()
		{
			// Clearing first forces any child that calls GetCurrentLayoutFromXML during generation
			// to reload the panel's current layouts.
			this.ClearCurrentLayoutCache();
			// All edits below are made to this newly built document, which wraps the layout
			// object's serialized layouts under a detail root.
			XmlDocument xmlDocument = this.GetLayoutObjectXML(this.FormDesignerPart.Model);
			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// Each layout element gets its own size and is filled independently, so the same
			// children are rendered once per layout.
			foreach (XmlNode currentLayout in xmlDocument.SelectNodes("//layout"))
			{
				var layoutSize = this.GetLayoutSizeFromLayout(currentLayout);
				this.UpdateLayoutContent(currentLayout, layoutSize);
			}

			StringBuilder layoutContent = new StringBuilder();
			// Only the inner XML of the detail root is returned, so the wrapper element is not
			// part of the result.
			layoutContent.Append(xmlDocument.DocumentElement.InnerXml);

			// Grid data is appended after all layouts, in the order GetGridNodes returns the
			// grids.
			foreach (var gridNode in this.GetGridNodes())
			{
				gridNode.AppendGridData(layoutContent);
			}

			this.ClearCurrentLayoutCache();

			return layoutContent.ToString();
		}

		// The formClass attribute on the layout's table child is checked first: Small gives Phone,
		// Medium gives Tablet7, Large gives Tablet10 and ExtraSmall gives Phone7. Any other value
		// falls back to the platform settings Size, which maps one step lower. For example, a
		// formClass of Other with Size Large gives Tablet7. The layout must have a table child
		// carrying formClass.
		private Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			var tableElement = layoutNode.SelectSingleNode("table");
			string sizeAsString = tableElement.Attributes["formClass"].Value;
			if (sizeAsString == "Small")
			{
				return LayoutSize.Phone;
			}
			else if (sizeAsString == "Medium")
			{
				return LayoutSize.Tablet7;
			}
			else if (sizeAsString == "Large")
			{
				return LayoutSize.Tablet10;
			}
			else if (sizeAsString == "ExtraSmall")
			{
				return LayoutSize.Phone7;
			}

			// Unknown or missing sizes from the platform settings end in the default branch and
			// give Phone7.
			sizeAsString = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			switch (sizeAsString)
			{
				case "Small":
					return LayoutSize.Phone7;

				case "Medium":
					return LayoutSize.Phone;

				case "Large":
					return LayoutSize.Tablet7;

				default:
					return LayoutSize.Phone7;
			}
		}

		// The order matters. Dialogs need MainContainer, which survives content generation. The
		// controls-definitions table has a controlName, so it is removed before CleanupEmptyRows,
		// letting a row that held only that table be pruned as well.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			this.GenerateSDPanelContent(layoutRoot, s);
			this.GenerateDialogs(layoutRoot, s);
			this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			this.GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			this.CleanupEmptyRows(layoutRoot);
		}

		/// <summary>
		/// Generate Onscreen dialogs from filters
		/// </summary>
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			// The layout must contain a MainContainer table, or generation stops with an
			// exception.
			XPathExpression xPathFilterHolder = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			var embeddedPageAlternate = layoutRoot.SelectSingleNode(xPathFilterHolder.Expression);
			if (embeddedPageAlternate == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Only filters in OnDemand visualization mode produce dialogs. The children of each
			// dialog's root element are moved into MainContainer, not the root itself.
			foreach (FiltersNode filter in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument dialogDocument = new XmlDocument();
				dialogDocument.LoadXml(filter.GetLayout(s, layoutRoot));
				// Importing is required because nodes from another XmlDocument cannot be appended
				// directly.
				XmlNode importedDialog = embeddedPageAlternate.OwnerDocument.ImportNode(dialogDocument.DocumentElement, true);
				// AppendChild moves the node out of importedDialog, so FirstChild advances until
				// the imported root is empty.
				while (importedDialog.FirstChild != null)
				{
					embeddedPageAlternate.AppendChild(importedDialog.FirstChild);
				}
			}
		}

		/// <summary>
		/// Update the layout with all the action bar required and references in the screen.
		/// </summary>
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only direct ActionsNode children rendered as a toolbar are used. Each one's whole
			// root element is appended at the end of the layout root.
			foreach (ActionsNode actionBarAction in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				var toolbarXMLInLayout = actionBarAction.GetLayout(s, layoutRoot);
				XmlDocument actionBarLayoutDocument = new XmlDocument();
				actionBarLayoutDocument.LoadXml(toolbarXMLInLayout);
				XmlNode actionBarLayoutNode = layoutRoot.OwnerDocument.ImportNode(actionBarLayoutDocument.DocumentElement, true);
				layoutRoot.AppendChild(actionBarLayoutNode);
			}

			// This runs after the toolbars are added, so the search button can join the first
			// actionBar they produced.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action contributes a button; when none does,
			// the layout is left unchanged.
			BaseGridNode gridRequiringAction = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (gridRequiringAction == null)
			{
				return;
			}

			// Takes the first actionBar anywhere below the layout root in document order. If there
			// is none, an empty one is created at the end of the root.
			XmlNode actionBarXmlNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (actionBarXmlNode == null)
			{
				actionBarXmlNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBarXmlNode);
			}

			XmlDocument actionBarDocument = new XmlDocument();
			actionBarDocument.LoadXml(gridRequiringAction.GetSearchButtonLayout(layoutRoot, s));
			XmlNode actionBarNode = layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);
			actionBarXmlNode.AppendChild(actionBarNode);
		}

		/// <summary>
		/// Removes the empty rows from the dynamic layout.
		/// </summary>
		/// <param name="layoutRoot">The layout root.</param>
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			// Rows are collected first and removed afterwards, so the node list being iterated is
			// not changed during the loop.
			List<XmlNode> rowsToDelete = new List<XmlNode>();
			// The path starts with //, so it scans every row in the owning document, not only
			// those under this layout root.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				// A row is removable when its descendants are only rows, cells and tables, and
				// none of those tables has a controlName. For example, row>cell>table with no
				// controlName is removed, row>cell>table with controlName X is kept, and
				// row>cell>data is kept.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
				{
					List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					if (tables.Count() == 0 || tables.All(table => table.Attributes["controlName"] == null))
					{
						rowsToDelete.Add(row);
					}
				}
			}

			rowsToDelete.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		/// <summary>
		/// Generates the SD panel content in the base layout
		/// </summary>
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			// The layout must contain a ContentTable, or generation stops with an exception.
			XPathExpression contentTableNodeFilter = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			var contentTableNode = layoutRoot.SelectSingleNode(contentTableNodeFilter.Expression);
			if (contentTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();
			// Children are visited in their designer order. Each non-empty child layout gets its
			// own row and cell, and children that are not layout generators or that return empty
			// output add nothing.
			foreach (BaseDesignerNode childNode in this.Children)
			{
				if (childNode is ISDLayoutGenerator)
				{
					var childLayout = ((ISDLayoutGenerator)childNode).GetLayout(s, layoutRoot);
					if (!string.IsNullOrEmpty(childLayout))
					{
						sb.Append(SDLayoutHelper.BeginTableRow());
						sb.Append(SDLayoutHelper.BeginTableCell());
						sb.Append(childLayout);
						sb.Append(SDLayoutHelper.EndTableCell());
						sb.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}

			// Setting InnerXml discards whatever content the template's table held.
			contentTableNode.InnerXml = sb.ToString();
			SDLayoutHelper.FixRowHeightProperties(contentTableNode);
			UpdateRowStylePropertyForFullScreenItems(contentTableNode);
			this.ReplaceNode(contentTableNodeFilter, contentTableNode, layoutRoot);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			// When the settings generate Level1 actions in the layout, the FloatingActionsTable is
			// removed, if present, and no floating buttons are built.
			var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode tableNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (tableNode != null)
				{
					tableNode.ParentNode.RemoveChild(tableNode);
				}
				return;
			}

			StringBuilder sb = new StringBuilder();
			// Level1 button actions that are already part of a toolbar are skipped, so they are
			// not rendered twice.
			foreach (ActionNode a in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (a.IsIncludedInToolbar())
				{
					continue;
				}

				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(a.GetLayoutForButtonAction(layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}
			// Nothing is filled if the template has no FloatingActionsTable; an existing table's
			// content is always replaced, even by an
			// empty string when every action is in a toolbar.
			if (tableNode != null)
			{
				tableNode.InnerXml = sb.ToString();
			}
		}

		/// <summary>
		/// Removes the user defined controls for the web/handheld panels.
		/// </summary>
		/// <param name="layoutRoot">The layout root.</param>
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			// Only the first matching table is removed; a layout without one is left as is.
			XmlNode controlDefinitionsTableNode = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionsTableNode == null)
			{
				return;
			}

			controlDefinitionsTableNode.ParentNode.RemoveChild(controlDefinitionsTableNode);
		}

		/// <summary>
		/// Mark all the needed nodes in order to accommodate full screen items
		/// </summary>
		/// <param name="node">The root node.</param>
		/// <returns>True if any of the children required to be full height, False otherwise</returns>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			// Names are computed once here and passed down the recursion instead of being
			// recomputed for every node.
			IEnumerable<string> embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		/// <summary>
		/// Gets the list of embedded pages variable names.
		/// </summary>
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The ampersand prefix makes the names comparable with the attribute values of data
			// elements tested in the recursive overload.
			return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		/// <summary>
		/// Mark all the needed nodes in order to accommodate full screen items
		/// </summary>
		/// <param name="node">The root node.</param>
		/// <param name="embeddedPagesVariableNames">The list of variable names that contain embedded pages.</param>
		/// <returns>True if any of the children required to be full height, False otherwise</returns>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			// A grid marks its whole ancestor chain as full height.
			if (node.Name == "grid")
			{
				return true;
			}
			else if (node.Name == "data" && (node.Attributes != null) && (node.Attributes["attribute"] != null) && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}
			else if (node.Name == "table")
			{
				// Each direct child of a table is evaluated first. A child whose subtree holds
				// full-screen content gets rowHeight 100%, and any other child gets pd only if it
				// has no rowHeight yet. For example, with rows A holding a grid and B with
				// rowHeight 50%, A becomes 100%, B stays 50%, and the table returns true.
				bool[] tableStatus = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var childNode = node.ChildNodes.Item(i);

					tableStatus[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
					if (childNode.Attributes["rowHeight"] == null || tableStatus[i])
					{
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = tableStatus[i] ? "100%" : "pd";
					}
				}

				return tableStatus.Any(b => b);
			}
			else
			{
				// Other elements, such as cells, report true when any child subtree does, which
				// carries the result up to the enclosing table's row.
				bool result = false;
				foreach (XmlNode child in node.ChildNodes)
				{
					result |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
				}
				return result;
			}
		}

		// Throws the same exception whether the reference is null or does not resolve to an
		// SDPanel in the given model.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutReference = this.LayoutObject;
			if (layoutReference == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			SDPanel panel = layoutReference.GetKBObject(kBModel) as SDPanel;
			if (panel == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument xmlDocument = new XmlDocument();
			XmlElement newDetailNode = (XmlElement)xmlDocument.CreateElement("detail");
			panel.PatternPart.PanelElement.ToXml(newDetailNode, SerializationFormat.Minimal);

			xmlDocument.AppendChild(newDetailNode);

			return xmlDocument;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Double-checked locking builds the snapshot once. It is built from this node's own panel
		// object, not from LayoutObject.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts == null)
			{
				lock (this)
				{
					if (currentLayouts == null)
					{
						SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
						XmlDocument layouts = new XmlDocument();
						XmlElement newDetailNode = (XmlElement)layouts.CreateElement("detail");
						sdPanel.PatternPart.PanelElement.ToXml(newDetailNode, SerializationFormat.Minimal);

						layouts.AppendChild(newDetailNode);
						currentLayouts = layouts;
					}
				}
			}
		}

		// Matches on the Platform and Orientation attributes. A missing attribute reads as null,
		// so it matches only a layout that also lacks it. The first match is returned, or null
		// when none matches.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			this.LoadCurrentLayouts();

			string layoutPlatform = layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value;
			string layoutOrientation = layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value;

			foreach (XmlNode currentLayout in currentLayouts.SelectNodes("//layout"))
			{
				var platform = currentLayout.Attributes["Platform"] == null ? null : currentLayout.Attributes["Platform"].Value;
				var orientation = currentLayout.Attributes["Orientation"] == null ? null : currentLayout.Attributes["Orientation"].Value;
				if (platform == layoutPlatform && orientation == layoutOrientation)
				{
					return currentLayout;
				}
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			// The ClientStart body is wrapped in a single Composite block; inherited code has its
			// own markers stripped so they do not nest.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			this.AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		// The user methods are generated with empty bodies.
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
			// Inherited layout code comes first, then the user section, then a call to the
			// UserRefresh event.
			StringBuilder sb = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// The Start event follows the same shape: inherited code, the user section, then a
			// call to UserStart.
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		// No method gets generated parameters, and user-written parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Only LayoutContentNode elements contribute. Code that is empty or only whitespace is
		// skipped, and each contributed block is framed by start and end comment lines naming its
		// layout.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node in this.SelectElements(".//LayoutContent"))
			{
				if (!(node is LayoutContentNode))
				{
					continue;
				}

				var layoutContent = node as LayoutContentNode;
				string code = layoutContent.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !string.IsNullOrEmpty(code))
				{
					// EndComposite is removed before Composite, because removing Composite first
					// would leave End behind. Both removals ignore case and match anywhere in the
					// text.
					code = System.Text.RegularExpressions.Regex.Replace(code, "EndComposite", "", RegexOptions.IgnoreCase);
					code = System.Text.RegularExpressions.Regex.Replace(code, "Composite", "", RegexOptions.IgnoreCase);
				}

				if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(code.Trim()))
				{
					continue;
				}

				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(code);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}
		#endregion

		// Evaluated lazily. The two activity list variables are always yielded; paging, search and
		// confirm variables are yielded only when some grid or action needs them.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var activityListVar = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList", activityListVar);
			yield return new FormVariable(activityListVar, "ActivityList");

			var activityListItemVariable = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", activityListItemVariable);
			yield return new FormVariable(activityListItemVariable, "ActivityListItem");

			// GetGridNodes returns a lazy query, so each Any call below selects the grid nodes
			// again.
			var gridGettingSearchVariables = this.GetGridNodes();
			if (gridGettingSearchVariables.Any(grid => grid.RequiresPagingVariables()))
			{
				var pagingTextVariable = new Variable(varPart);
				pagingTextVariable.Type = eDBType.NUMERIC;
				pagingTextVariable.Length = 10;
				yield return new FormVariable(pagingTextVariable, "start");
				var pagingFieldVariable = new Variable(varPart);
				pagingFieldVariable.Type = eDBType.NUMERIC;
				pagingFieldVariable.Length = 10;
				yield return new FormVariable(pagingFieldVariable, "count");
			}

			if (gridGettingSearchVariables.Any(grid => grid.RequiresSearchVariables()))
			{
				var searchTextVariable = new Variable(varPart);
				searchTextVariable.Type = eDBType.LONGVARCHAR;
				searchTextVariable.Length = 1000;
				yield return new FormVariable(searchTextVariable, "SearchText");
				var searchFieldVariable = new Variable(varPart);
				searchFieldVariable.Type = eDBType.NUMERIC;
				searchFieldVariable.Length = 10;
				yield return new FormVariable(searchFieldVariable, "SearchField");
			}

			// Confirm variables are needed only when at least one action has Confirm set to
			// Conditional.
			if (this.ContainsConfirmActions())
			{
				var confirmActionVariable = new Variable(varPart);
				confirmActionVariable.Type = eDBType.LONGVARCHAR;
				confirmActionVariable.Length = 100;
				yield return new FormVariable(confirmActionVariable, "ConfirmMessage");

				var confirmationRequiredVAR = new Variable(varPart);
				confirmationRequiredVAR.Type = eDBType.BOOLEAN;
				yield return new FormVariable(confirmationRequiredVAR, "ConfirmationRequired");

				var confirmResponseVariable = new Variable(varPart);
				confirmResponseVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(confirmResponseVariable, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			return (!SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty());
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// The as cast means any matched node that is not a BaseGridNode comes through as null.
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		/// <summary>
		/// This method allows to easy replace nodes in the layout doc using Static XPath
		/// </summary>
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			var targetNode = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)(nodeToReplaceXPathExpresison)).Expression);
			targetNode.ParentNode.ReplaceChild((XmlNode)newNode, targetNode);
		}

		// Typed form of the same replacement. The first match of the expression under xmlNode is
		// replaced by newNode in its parent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode toReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			toReplace.ParentNode.ReplaceChild(newNode, toReplace);
		}
	}
}
