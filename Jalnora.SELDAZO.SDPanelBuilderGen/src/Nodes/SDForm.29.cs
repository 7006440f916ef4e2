/*
 * Builds the layout XML for an SD panel and the event code and variables it needs. GetLayout
 * serializes the panel named by LayoutObject and, for each layout in it, fills placeholder tables
 * (ContentTable, MainContainer, FloatingActionsTable) with markup from child nodes, appends action
 * bars and a search action, prunes placeholders and empty rows, and then appends grid data. A
 * cached serialization of the designed panel's own layouts is cleared before and after each
 * GetLayout run and is filled lazily, under a lock, by GetCurrentLayoutFromXML, which looks up a
 * layout by platform and orientation. The Start, Refresh and ClientStart generators wrap code
 * inherited from LayoutContent nodes around an empty user section. GetVariables yields the fixed
 * activity-list variables plus paging, search and confirmation variables only when grids or
 * actions need them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Threading;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;

using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;

using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Adapter;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.SDPanelBuilderGen.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Display;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Declares the events and user subroutines this node generates code for, the variables
	// GetVariables may yield and the TableConditionalConfirm control; each GenerateXxx method
	// below is bound to one of these MethodDef ids by its implementer attribute.
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false),
	MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ClientStart", false),
	MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Refresh'", false),
	MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Start'", false),
	MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false),
	NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField", true),
	VariableDef("count", VariableVisibilityType_Enum.Public, "count", true),
	VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy", true),
	VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText", true),
	VariableDef("start", VariableVisibilityType_Enum.Public, "start", true),
	VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true),
	VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true),
	VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse", true),
	VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true),
	VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true),
	ControlDef("TableConditionalConfirm", ControlType_Enum.GeneXus, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Shows the Title when it has text; a null or empty Title falls back to the base caption.
		public override string InternalCaption
		{
			get
			{
                return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
			}
		}
	
		// GetLayout also copies this value into the description property of the designed SDPanel.
		[NodePropertyDefinition, DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}
		
		// Its default comes from GetDefaultValue through the resolver attribute, which reads the
		// designer settings.
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(SDPanel)), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { this.SetPropertyValue("LayoutObject", value); }
		}
		
		// Only LayoutObject has a resolver here: its value is the LayoutObject from the part's
		// SDPanelDesignerSettings, and any other property name throws, so each new
		// resolver-defaulted property needs its own branch.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = ((SDPanelDesignerSettings)(this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).LayoutObject;
				return true;
			}
			else
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,	propertyName, this.Path));
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();

			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}
		
		// The layout cache is cleared first so lookups during this run reserialize the panel, and
		// cleared again at the end so later calls do not read stale XML.
		public string GetLayout()
        {
			ClearCurrentLayoutCache();

			// The document comes from the referenced layout object, not from the panel being
			// designed, and this throws when that reference is missing or does not resolve to an
			// SDPanel.
			var wpDoc = GetLayoutObjectXML(this.FormDesignerPart.Model);

			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// Each layout element is filled on its own, with its own size.
			foreach (XmlNode layoutNode in wpDoc.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(layoutNode);

                UpdateLayoutContent(layoutNode, s);
            }

			// Only the inner XML of the detail root is returned, so the wrapper element is
			// dropped; each grid's data follows in grid order.
			var layoutData = new StringBuilder();
			layoutData.Append(wpDoc.DocumentElement.InnerXml);
			foreach (var g in GetGridNodes())
			{
				g.AppendGridData(layoutData);
			}
			ClearCurrentLayoutCache();
            return layoutData.ToString();
        }
		
		// Needs a direct table child on the layout node. An explicit formClass maps one to one;
		// otherwise the platform setting's size is shifted down one step, e.g. no formClass and
		// platform size Large gives Medium, and an unknown or missing size gives ExtraSmall.
		LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			XmlAttribute formClassAttribute = layoutNode.SelectSingleNode("table").Attributes["formClass"];
			string formSize = formClassAttribute != null ? formClassAttribute.Value : null;
			if (formSize == "Small")
				return LayoutSize.Small;
			else if (formSize == "Medium")
				return LayoutSize.Medium;
			else if (formSize == "Large")
				return LayoutSize.Large;
			else if (formSize == "ExtraSmall")
				return LayoutSize.ExtraSmall;

			formSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			if (formSize == "Small")
				return LayoutSize.ExtraSmall;
			else if (formSize == "Medium")
				return LayoutSize.Small;
			else if (formSize == "Large")
				return LayoutSize.Medium;
			return LayoutSize.ExtraSmall;
		}

		// Content, dialogs, floating buttons and action bars are inserted first; the
		// ControlsDefinitionsTable and empty rows are removed last, once all insertion is done.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			this.GenerateSDPanelContent(layoutRoot, s);
			this.GenerateDialogs(layoutRoot, s);
			this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			this.GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			this.CleanupEmptyRows(layoutRoot);
		}
		
		// A layout without a MainContainer table throws.
		void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression targetNodeXPathExpression;
			targetNodeXPathExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode tableNode = layoutRoot.SelectSingleNode(targetNodeXPathExpression.Expression);
			if (tableNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

			// Each on-demand Filters node's markup is parsed and imported into the layout's
			// document, because nodes from another document cannot be appended directly; the
			// children are then moved and the wrapper element is discarded.
			foreach (var filtersDialog in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				var dialogXmlDoc = new XmlDocument();
				dialogXmlDoc.LoadXml(((FiltersNode)filtersDialog).GetLayout(s, layoutRoot));
				var dialogNode = tableNode.OwnerDocument.ImportNode(dialogXmlDoc.DocumentElement, true);
				// AppendChild moves the child out of dialogNode, so FirstChild advances each pass
				// and the loop ends once the wrapper is empty.
				while (dialogNode.FirstChild != null)
					tableNode.AppendChild(dialogNode.FirstChild);
			}
		}

		// Only direct ActionsNode children rendered as Toolbar are appended, in child order, at
		// the end of the layout; the search action is added afterwards so it can land in one of
		// these bars.
		void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (var actionBars in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				var actionBarXmlString = actionBars.GetLayout(s, layoutRoot);

				var actionBarXmlDoc = new XmlDocument();
				actionBarXmlDoc.LoadXml(actionBarXmlString);
				layoutRoot.AppendChild(layoutRoot.OwnerDocument.ImportNode(actionBarXmlDoc.DocumentElement, true));
			}
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

        // Uses the first grid that requires a search action and puts its button into the first
        // actionBar anywhere under the layout, creating an empty actionBar element at the end of
        // the layout when there is none.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
			var grid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid == null)
				return; // no grid or a grid without search
			var actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (actionBar == null)
			{
				actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBar);
			}
			var searchActionXmlDoc = new XmlDocument();
			searchActionXmlDoc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
			actionBar.AppendChild(layoutRoot.OwnerDocument.ImportNode(searchActionXmlDoc.DocumentElement, true));
		}

		// A row counts as empty when it has no descendants other than rows, cells and tables. It
		// is deleted if it has no tables, or if none of its tables has a controlName, so named
		// placeholder tables keep their rows.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var rowsToDelete = new List<XmlNode>();
			// The XPath starts with //, so it selects rows in the whole document, not only under
			// layoutRoot.
			var allRows = layoutRoot.SelectNodes("//row");
			foreach (XmlNode row in allRows)
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0) // the row has no content
				{
					var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					if (tables.Count == 0)
						rowsToDelete.Add(row);
					else if (tables.All(table => table.Attributes["controlName"] == null))
						rowsToDelete.Add(row);
				}
			}
			// Rows are removed only after the scan, so the node list being iterated is not changed
			// while it is read.
			rowsToDelete.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
		
		// A layout without a ContentTable throws. Each child implementing ISDLayoutGenerator that
		// returns non-empty markup gets one row with one cell, in child order, and the table's
		// previous contents are replaced entirely.
		void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression targetNodeXPathExpression;
			targetNodeXPathExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode tableNode = layoutRoot.SelectSingleNode(targetNodeXPathExpression.Expression);
			if (tableNode == null)
				throw  new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

			var s1 = new System.Text.StringBuilder();
			foreach (var n in this.Children)
			{
				string generatedLayout = null;
				if (n is ISDLayoutGenerator)
					generatedLayout = ((ISDLayoutGenerator)n).GetLayout(s, layoutRoot);
				if (generatedLayout == null)
					continue;
				if (generatedLayout.Length == 0)
					continue;
				s1.Append(SDLayoutHelper.BeginTableRow());
				s1.Append(SDLayoutHelper.BeginTableCell());
				s1.Append(generatedLayout);
				s1.Append(SDLayoutHelper.EndTableCell());
				s1.Append(SDLayoutHelper.EndTableRow());
			}
			tableNode.InnerXml = s1.ToString();

			// Row heights are fixed first, then full-screen rows are forced to 100%.
			SDLayoutHelper.FixRowHeightProperties(tableNode);
			UpdateRowStylePropertyForFullScreenItems(tableNode);
			this.ReplaceNode(targetNodeXPathExpression, tableNode, layoutRoot);
		}
		
		// Level1 actions go into FloatingActionsTable unless the setting asks for them in the
		// layout, in which case the placeholder table is removed instead.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			var buttons = this.SelectElements("//Action[@ButtonType=\"Level1\"]");

			var cnf = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			XmlNode floatingActionsTableNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (cnf.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTableNode != null)
				{
					floatingActionsTableNode.ParentNode.RemoveChild(floatingActionsTableNode);
				}
				return;
			}

			var s1 = new System.Text.StringBuilder();
			// Every selected Action element is cast to ActionNode. Actions already in a toolbar
			// are skipped, and when the layout has no FloatingActionsTable the built markup is
			// discarded.
			foreach (ActionNode b in buttons)
			{
				if (b.IsIncludedInToolbar())
					continue;

				s1.Append(SDLayoutHelper.BeginTableRow());
				s1.Append(SDLayoutHelper.BeginTableCell());
				s1.Append((b.GetLayoutForButtonAction(layoutRoot)));
				s1.Append(SDLayoutHelper.EndTableCell());
				s1.Append(SDLayoutHelper.EndTableRow());
			}
			if (floatingActionsTableNode != null)
				floatingActionsTableNode.InnerXml = s1.ToString();
		}

		// The parameter is typed object but must be an XmlNode. A layout without the
		// ControlsDefinitionsTable is left unchanged.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionNode = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionNode != null)
			{
				controlDefinitionNode.ParentNode.RemoveChild(controlDefinitionNode);
			}
		}
		
		#region UpdateRowStylePropertyForFullScreenItems
		
		// Embedded-page names are collected once and passed through the whole recursion.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			var embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		// Each name gets a leading & so it can be compared with the attribute value of data
		// elements.
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the node or a descendant needs full height: a grid, a tab, or a data
		// element bound to an embedded-page variable. Inside a table, each child that needs it
		// gets rowHeight 100%, and a child without rowHeight gets pd; e.g. a table with one row
		// holding a grid and one plain row gives 100% and pd (or keeps the existing value) and
		// reports true.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid") // A grid always needs a full cell
				return true;
			
			if (node.Name == "data" &&
			    node.Attributes != null && node.Attributes["attribute"] != null &&
			    embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				// Results are kept per child so that every child is visited and updated before Any
				// combines them.
				var childReults = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					childReults[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);

					if (childNode.Attributes["rowHeight"] == null || childReults[i])
					{
						// Appending an attribute whose name already exists replaces the old one,
						// so this works whether or not rowHeight was present.
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = childReults[i] ? "100%" : "pd";
					}
				}
				return childReults.Any(b => b);
			}

				// No need to check this node. The parent already know if it is a row full screen.
			bool result = false;
			if (node.Name == "tab") // Tab needs to be full screen. Otherwise it may crash on some devices.
				result = true;
			// The recursive call runs for every child even after result is true, so tables nested
			// below are still updated.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				result |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
			}
			return result;
		}
		#endregion

		// Serializes the referenced panel's pattern element in normalized form under a new detail
		// root; a null reference or one that does not resolve to an SDPanel throws.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference l = this.LayoutObject;
			if (l == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			SDPanel panel = l.GetKBObject(kBModel) as SDPanel;
			
			if (panel == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlElem = (XmlElement)xmlDoc.CreateElement("detail");
			panel.PatternPart.PanelElement.ToXml(xmlElem, Jalnora.Packages.Patterns.Objects.SerializationFormat.Normalized);
			xmlDoc.AppendChild(xmlElem);

			return xmlDoc;
		}

		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}

		// Returns at once when cached; otherwise it locks this instance and checks again, so only
		// one caller serializes. It serializes the panel being designed, not the LayoutObject used
		// by GetLayoutObjectXML.
		private void LoadCurrentLayouts()
		{
			if (this.currentLayouts != null)
				return;

			bool lockWasTaken = false;
			var temp = this;

			try
			{
				Monitor.Enter(temp, ref lockWasTaken);

				if (this.currentLayouts == null)
				{
					var sdPanel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
					XmlDocument xmlDoc = new XmlDocument();
					XmlElement xmlElem = (XmlElement)xmlDoc.CreateElement("detail");
					sdPanel.PatternPart.PanelElement.ToXml(xmlElem, Jalnora.Packages.Patterns.Objects.SerializationFormat.Normalized);
					xmlDoc.AppendChild(xmlElem);

					this.currentLayouts = xmlDoc;
				}
			}
			finally
			{
				if (lockWasTaken)
					Monitor.Exit(temp);
			}

		}
		
		// Matches on the Platform and Orientation attributes; a missing attribute counts as null
		// and matches only another missing one. Returns the first match, or null.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			string platform = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;
			string orientation = layoutToFind.Attributes["Orientation"] != null ? (string)layoutToFind.Attributes["Orientation"].Value : null;

			this.LoadCurrentLayouts();
			
			foreach (XmlNode node in this.currentLayouts.SelectNodes("//layout"))
			{
				string platform2 = node.Attributes["Platform"] != null ? (string)node.Attributes["Platform"].Value : null;
				string orientation2 = node.Attributes["Orientation"] != null ? (string)node.Attributes["Orientation"].Value : null;
				if (platform == platform2 && orientation == orientation2)
					return node;
			}
			return null;
		}

		#region Code generation
		#region Client Start

        // The whole event is one Composite block, so markers in inherited code are stripped and
        // only the outer pair remains.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			var eventCode = new StringBuilder();
			eventCode.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(eventCode, "ClientStart", true);
			UserMethodGeneratorHelper userCHelper = new UserMethodGeneratorHelper("ClientStart");
			eventCode.AppendLine(userCHelper.GetUserSectionStart());
			eventCode.AppendLine(userCHelper.GetUserSectionEnd());
			eventCode.AppendLine("EndComposite");

			return eventCode.ToString();
		}

        #endregion

        #region User Start

        // Generates no code for this subroutine.
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        #endregion

        #region User Refresh

        // Generates no code for this subroutine.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        #endregion

        #region Refresh

        // Inherited layout code comes first, then the empty user section, then the call to the
        // UserRefresh subroutine as the last statement.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            var eventCode = new StringBuilder();

			this.AppendDynamicLayoutStandardCode(eventCode, "Refresh", false);

			UserMethodGeneratorHelper userCHelper = new UserMethodGeneratorHelper("Refresh");
			eventCode.AppendLine(userCHelper.GetUserSectionStart());
			eventCode.AppendLine(userCHelper.GetUserSectionEnd());
			eventCode.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

			return eventCode.ToString();
        }
        #endregion

		#region Start

        // Same order as Refresh, ending with a call to the UserStart subroutine.
        [BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			var eventCode = new StringBuilder();

			AppendDynamicLayoutStandardCode(eventCode, "Start", false);

			UserMethodGeneratorHelper userCHelper = new UserMethodGeneratorHelper("Start");
			eventCode.AppendLine(userCHelper.GetUserSectionStart());
			eventCode.AppendLine(userCHelper.GetUserSectionEnd());
			eventCode.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return eventCode.ToString();
		}
		#endregion
		#endregion

        // No parameters are generated for any method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-entered parameters are never kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

		#region Dynamic layout

         // For each LayoutContent node, appends its source for the given event between marker
         // comments naming the dynamic layout; null, empty or whitespace-only source adds nothing.
         private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode node in SelectElements(".//LayoutContent"))
            {
                var layoutSetting = node as LayoutContentNode;
                if (layoutSetting == null)
                    continue;
                var src = layoutSetting.GetStandardMethodSource(eventId);
                if (removeCompositeMarker && !string.IsNullOrEmpty(src))
                {
                    // EndComposite is removed before Composite; e.g. "Composite a EndComposite"
                    // becomes "Composite a " and then " a ", while the reverse order would leave "
                    // a End". Both matches ignore case and also hit these words inside longer
                    // names.
                    src = Regex.Replace(src, "EndComposite", "", RegexOptions.IgnoreCase);
                    src = Regex.Replace(src, "Composite", "", RegexOptions.IgnoreCase);
                }
                if (!string.IsNullOrEmpty(src) && !string.IsNullOrEmpty(src.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutSetting.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(src);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutSetting.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }
        #endregion

		#region Variables

        // Results are yielded lazily. The two activity-list variables always appear; start and
        // count appear only for grids needing paging, SearchText and SearchField only for grids
        // needing search, and the three confirmation variables only when a conditional-confirm
        // action exists.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable activityVariable = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityVariable);
			yield return new FormVariable(activityVariable, "ActivityList");

			activityVariable = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityVariable);
			yield return new FormVariable(activityVariable, "ActivityListItem");

			var gridNodes = this.GetGridNodes();
			Variable var2;
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				var2 = new Variable(varPart);
				var2.Type = eDBType.NUMERIC;
				var2.Length = 10;
				yield return new FormVariable(var2, "start");

				var2 = new Variable(varPart);
				var2.Type = eDBType.NUMERIC;
				var2.Length = 10;
				yield return new FormVariable(var2, "count");
			}

			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				var2 = new Variable(varPart);
				var2.Type = eDBType.VARCHAR;
				var2.Length = 1000;
				yield return new FormVariable(var2, "SearchText");

				var2 = new Variable(varPart);
				var2.Type = eDBType.NUMERIC;
				var2.Length = 10;
				yield return new FormVariable(var2, "SearchField");
			}

			if (this.ContainsConfirmActions())
			{
				var conditionalConfirmVariable = new Variable(varPart);
				conditionalConfirmVariable.Type = eDBType.VARCHAR;
				conditionalConfirmVariable.Length = 100;
				yield return new FormVariable(conditionalConfirmVariable, "ConfirmMessage");

				conditionalConfirmVariable = new Variable(varPart);
				conditionalConfirmVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(conditionalConfirmVariable, "ConfirmationRequired");

				conditionalConfirmVariable = new Variable(varPart);
				conditionalConfirmVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(conditionalConfirmVariable, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			// True when at least one Action has Confirm set to Conditional.
			return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}
		
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
            // Selects FreeStyleGrid and LayoutGrid elements; the as cast turns any element that is
            // not a BaseGridNode into null.
            return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20913;
		}
		
		#region Utils
		// Replaces the first node matching the expression with newNode; no match throws, and every
		// argument must be of the cast type.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode oldNode = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			oldNode.ParentNode.ReplaceChild((XmlNode)newNode, oldNode);
		}
		
		// Typed overload with the same behavior as the static one.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode oldNode = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			oldNode.ParentNode.ReplaceChild(newNode, oldNode);
		}
		#endregion
    }
}
