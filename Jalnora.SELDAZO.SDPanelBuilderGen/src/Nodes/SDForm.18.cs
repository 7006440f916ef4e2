/*
 * SDForm is the root designer node of an SD panel. It builds the panel's layout XML, declares the
 * variables the panel needs and produces the source of its standard events. GetLayout serializes
 * the panel element of the referenced layout object into a "detail" document and reworks each
 * "layout" element in turn. Child layouts go into ContentTable, and dialogs, floating buttons,
 * action bars and a search button are added; definition tables and empty rows are then stripped.
 * Grid data is appended at the end. The event generators wrap code taken from LayoutContent nodes
 * around user-section markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Engine;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.ComponentModel;
using GarmeLin.WorkWithDevices;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Public, "start", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Public, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy", true)]
	[MethodDef("ClientStart", MethodType_Enum.Public, MethodVisibilityType_Enum.ModifiableByUser, "ClientStart", false)]
	[MethodDef("UserStart", MethodType_Enum.Private, MethodVisibilityType_Enum.DoNotModify, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.Private, MethodVisibilityType_Enum.DoNotModify, "'U_Refresh'", false)]
	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.ModifiableByUser, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.ModifiableByUser, "Start", false)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Lazily filled by LoadCurrentLayouts with the serialized XML of the panel being designed
		// (FormDesignerPart.KBObject), not of LayoutObject; null means "reload on next lookup".
		private XmlDocument currentLayouts;

		// Shows Title when it has text; a null or empty Title falls back to the base caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
					return base.InternalCaption;
				else
					return Title;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		// Only LayoutObject has a resolver, and its default is read from the designer settings.
		// Any other property name throws rather than returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		// Yields the six commands lazily, in this fixed order, creating new instances on each
		// enumeration.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		// Works on a fresh copy of LayoutObject's XML, not on the current panel. The panel's
		// description is set to Title as a side effect. The result is the inner XML of the
		// "detail" root, so the wrapper is dropped: the layout elements come first, followed by
		// each grid's data.
		public string GetLayout()
		{
			// Clearing first makes any GetCurrentLayoutFromXML call made during generation reload
			// the panel's current XML instead of using a stale copy.
			ClearCurrentLayoutCache();

			XmlDocument layoutToUse = GetLayoutObjectXML(FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			foreach (XmlNode layoutNode in layoutToUse.SelectNodes("//layout"))
			{
				var size = this.GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, size);
			}

			StringBuilder layoutBuilder = new StringBuilder();
			layoutBuilder.Append(layoutToUse.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(layoutBuilder);
			}

			// Cleared again so the serialized panel is not kept between calls.
			ClearCurrentLayoutCache();

			return layoutBuilder.ToString();
		}

		// Expects each layout to have a child table whose formClass attribute is present; without
		// them this lookup throws.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string layoutClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
			
			switch (layoutClass)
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

			// When formClass is not a known class, the platform settings size is used shifted down
			// one step. For example, "Large" gives Medium and "Small" gives ExtraSmall, and any
			// unknown size also gives ExtraSmall.
			layoutClass = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
			switch (layoutClass)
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

		// Order matters. ContentTable must be rebuilt before the other steps, because dialogs go
		// into MainContainer and action bars onto the layout root. ControlsDefinitionsTable is
		// removed before CleanupEmptyRows, so a row left empty by that removal is deleted in the
		// same pass.
		private void UpdateLayoutContent(XmlNode layoutRoot,LayoutSize s)
		{
			this.GenerateSDPanelContent(layoutRoot, s);

			this.GenerateDialogs(layoutRoot, s);
			this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);

			this.GenerateActionBars(layoutRoot,s);

			RemoveControlDefinitionsFromLayout(layoutRoot);
			this.CleanupEmptyRows(layoutRoot);
		}

		// MainContainer is mandatory; the compiled expression is used only for its text.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression mainContainerExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainerNode = layoutRoot.SelectSingleNode(mainContainerExpression.Expression);
			if (mainContainerNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

			// Each filter's layout root element is discarded, and only its children are moved into
			// MainContainer.
			foreach (FiltersNode filters in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument layoutDoc = new XmlDocument();
				layoutDoc.LoadXml(filters.GetLayout(s, layoutRoot));
				XmlNode layoutNode = mainContainerNode.OwnerDocument.ImportNode(layoutDoc.DocumentElement, true);
				// AppendChild moves the node out of layoutNode, so FirstChild advances each time.
				// A foreach over ChildNodes would skip nodes while the list shrinks.
				while (layoutNode.FirstChild != null)
				{
					mainContainerNode.AppendChild(layoutNode.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only ActionsNode children rendered as Toolbar are included. Each one's whole root
			// element is appended to the layout root, after any existing children.
			foreach (ActionsNode node in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionsLayout = node.GetLayout(s, layoutRoot);
				XmlDocument actionBarDocument = new XmlDocument();
				actionBarDocument.LoadXml(actionsLayout);
				XmlNode actionBarNode = (XmlNode)layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);
				layoutRoot.AppendChild(actionBarNode);
			}

			// Runs after the toolbars are appended, so the search button can land in one of those
			// new action bars.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Uses only the first grid that needs a search action, so one button is added even if
		// several grids require it.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			var grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid == null)
			{
				return;
			}
			// Takes the first actionBar in document order anywhere below the layout; an empty one
			// is created only when none exists.
			XmlNode actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (actionBarNode == null)
			{
				actionBarNode = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBarNode);
			}
			XmlDocument actionBarDocument = new XmlDocument();
			actionBarDocument.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
			XmlNode actionBarButtonNode = (XmlNode)layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);
			actionBarNode.AppendChild(actionBarButtonNode);
		}

		// Because the path starts with "//", rows are gathered from the whole owning document, not
		// just from layoutRoot. A row is deletable when it holds only row, cell and table elements
		// and no table has a controlName. For example, row>cell>table with no controlName is
		// removed, row>cell>table controlName="Grid1" is kept, and row>cell>data is kept. Text
		// nodes are not elements, so text alone does not save a row.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				var tables = new List<XmlNode>(System.Linq.Enumerable.OfType<XmlNode>(row.SelectNodes(".//table")));
				if (tables.Count == 0 || tables.All(table => table.Attributes["controlName"] == null))
				{
					deletableRows.Add(row);
				}
			}

			// Removal waits until the scan ends so the node list being walked is not changed. A
			// deletable row nested in another deletable row is still removed from its detached
			// parent without error.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// ContentTable is mandatory, and its existing content is replaced while its attributes
		// stay.
		private void GenerateSDPanelContent(XmlNode layoutRoot,LayoutSize s)
		{
			XPathExpression nodeToReplaceXPathExpresison = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode nodeToReplace = (XmlNode)layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			if (nodeToReplace == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

			StringBuilder sb = new StringBuilder();
			// Children contribute in tree order. Each non-empty layout from an ISDLayoutGenerator
			// child gets its own row and cell, and non-generators and empty results add nothing.
			foreach (BaseDesignerNode node in this.Children)
			{
				string innerLayout = null;

				if (!(node is ISDLayoutGenerator))
				{
					continue;
				}

				innerLayout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);

				if (string.IsNullOrEmpty(innerLayout))
				{
					continue;
				}

				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(innerLayout);
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}
			nodeToReplace.InnerXml = sb.ToString();

			// Row heights are fixed from the explicit grid scroll heights first; full-screen items
			// then set "100%" on the rows that contain them.
			SDLayoutHelper.FixRowHeightProperties(nodeToReplace, GetGridScrollHeightMap());
			this.UpdateRowStylePropertyForFullScreenItems(nodeToReplace);
			this.ReplaceNode(nodeToReplaceXPathExpresison, nodeToReplace, layoutRoot);
		}

		// Maps each grid's "Grid" control name to its ScrollHeight, skipping empty values and
		// "100%", which GetFullscreenGrids covers. Two grids with the same control name make
		// ToDictionary throw ArgumentException.
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			return GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%").ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
		}

		// When the settings put Level 1 actions in the layout, the FloatingActionsTable is
		// removed. Otherwise, if that table exists, its content is replaced with one row per Level
		// 1 action not already in a toolbar. If no action qualifies, the table is left empty.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			
			XmlNode actionTableNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (actionTableNode != null)
				{
					actionTableNode.ParentNode.RemoveChild(actionTableNode);
				}
				return;
			}
			if (actionTableNode == null)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (ActionNode node in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (node.IsIncludedInToolbar())
				{
					continue;
				}
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(node.GetLayoutForButtonAction(layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}
			actionTableNode.InnerXml = sb.ToString();
		}

		// Removes only the first ControlsDefinitionsTable found; the argument must be an XmlNode
		// despite its object type.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode actionTableNode = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (actionTableNode != null) 
			{
				actionTableNode.ParentNode.RemoveChild(actionTableNode);
			}
		}

		// Returns whether anything under node is full screen. The name and grid sequences are
		// deferred queries, so each Contains call in the recursion re-runs them.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		private IEnumerable<string> GetFullscreenGrids()
		{
			return this.GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => (string)g.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix matches the form used in a data element's attribute value for a
			// variable.
			return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Recursively reports whether the subtree holds a full-screen item: a grid listed as full
		// screen, a data element bound to an embedded-page variable, or any tab. Tab children are
		// still visited so their tables get row heights.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			if (node.Name == "grid")
			{
				// A grid without controlName yields null here and never counts as full screen.
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}
			else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}
			else if (node.Name == "table")
			{
				// The children of a table are treated as rows with attributes. Each row's result
				// is kept so the table can report whether any row was full screen.
				bool[] containsFullscreenGrid = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var cell = node.ChildNodes.Item(i);
					containsFullscreenGrid[i] = UpdateRowStylePropertyForFullScreenItems(cell, embeddedPagesVariableNames, fullscreenGrids);

					// A row containing a full-screen item gets rowHeight "100%", and Append
					// replaces an existing attribute of that name. Other rows get "pd" only if
					// they have no rowHeight, so a row with rowHeight="50" keeps it. A table with
					// such a row returns true, so the row enclosing that table also becomes
					// "100%".
					if (cell.Attributes["rowHeight"] == null || containsFullscreenGrid[i])
					{
						cell.Attributes.Append(cell.OwnerDocument.CreateAttribute("rowHeight"));
						cell.Attributes["rowHeight"].Value = containsFullscreenGrid[i] ? "100%" : "pd";
					}
				}

				return containsFullscreenGrid.Any(b => b);
			}
			bool result = false;

			if (node.Name == "tab")
			{
				result = true;
			}
			foreach (XmlNode subnode in node.ChildNodes)
			{
				result |= UpdateRowStylePropertyForFullScreenItems(subnode, embeddedPagesVariableNames, fullscreenGrids);

			}
			return result;
		}

		// Throws when LayoutObject is unset or does not resolve to an SDPanel in the given model.
		// A fresh document with a "detail" root is built on each call, and GetLayout edits it.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			var modelReference = LayoutObject;
			if (modelReference == null) 
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			SDPanel sdtObject = modelReference.GetKBObject(kBModel) as SDPanel;
			if (sdtObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument document = new XmlDocument();
			XmlElement detail = (XmlElement)document.CreateElement("detail");
			sdtObject.PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.Normalized);
			document.AppendChild(detail);
			return document;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Double-checked locking: the outer check skips the lock once the cache is loaded, and the
		// inner check stops a second thread from rebuilding it. The document shape matches
		// GetLayoutObjectXML.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
			{
				return;
			}
			lock (this)
			{
				if (currentLayouts == null)
				{
					SDPanel currentPanel = FormDesignerPart.KBObject as SDPanel;
					var document = new XmlDocument();
					XmlElement detail = (XmlElement)document.CreateElement("detail");
					currentPanel.PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.Normalized);
					document.AppendChild(detail);
					currentLayouts = document;
				}
			}
		}

		// Returns the first layout of the current panel whose Platform and Orientation both equal
		// those of layoutToFind, or null. A missing attribute compares as null, so it matches only
		// another layout that also lacks it.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			string platformToFind = layoutToFind.Attributes["Platform"] != null ? layoutToFind.Attributes["Platform"].Value : null;
			string orientationToFind = layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value : null;

			LoadCurrentLayouts();
			foreach (XmlNode node in currentLayouts.SelectNodes("//layout"))
			{
				string currentPlatform = node.Attributes["Platform"] != null ? node.Attributes["Platform"].Value : null;	
				string currentOrientation = node.Attributes["Orientation"] != null ? node.Attributes["Orientation"].Value : null;
				if (currentPlatform == platformToFind && currentOrientation == orientationToFind)
				{
					return node;
				}
			}

			return null;
		}

		// The only event wrapped in Composite/EndComposite. Inherited code has its own markers
		// stripped so the result keeps a single outer block.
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

		// UserStart and UserRefresh contribute no generated code; Start and Refresh call them
		// through "Do".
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

		// Inherited layout code comes first, then the empty user section, then a call to the
		// UserRefresh event under its generated name.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return sb.ToString();
		}

		// No event declares parameters, and user-written parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// For each LayoutContentNode found below this node, the source of the named standard event
		// is appended. Each block is preceded by a blank line and framed by start/end comment
		// lines naming its dynamic layout.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			LayoutContentNode source = null;
			IEnumerable<BaseDesignerNode> designerNodeEnum = this.SelectElements(".//LayoutContent");
			foreach (BaseDesignerNode node in designerNodeEnum)
			{
				string currentEventSource = null;
				if (!(node is LayoutContentNode))
				{
					continue;
				}
				source = (LayoutContentNode)node;
				currentEventSource = source.GetStandardMethodSource(eventId);
				// "EndComposite" is removed before "Composite"; in the other order, "EndComposite"
				// would leave "End" behind. Both replacements ignore case and match anywhere in
				// the text.
				if (removeCompositeMarker && !string.IsNullOrEmpty(currentEventSource))
				{
					currentEventSource = Regex.Replace(currentEventSource, "EndComposite", "", RegexOptions.IgnoreCase);
					currentEventSource = Regex.Replace(currentEventSource, "Composite", "", RegexOptions.IgnoreCase);
				}
				// Sources that are empty or whitespace only, including those emptied by marker
				// removal, add nothing.
				if (string.IsNullOrEmpty(currentEventSource) || string.IsNullOrEmpty(currentEventSource.Trim()))
				{
					continue;
				}
				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", source.DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(currentEventSource);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", source.DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}

		// ActivityList and ActivityListItem are always declared, typed by the SELDAZO activity
		// list SDT and its item. Paging variables start and count (NUMERIC 10) are added when any
		// grid needs paging. Search variables SearchText (VARCHAR 1000) and SearchField (NUMERIC
		// 10) are added when any grid needs search. The confirm variables (VARCHAR 100 message and
		// two Booleans) are added when a conditional-confirm action exists. Each variable's id
		// must match a VariableDef on the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable tmpVar = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList", tmpVar);
			yield return new FormVariable(tmpVar, "ActivityList");

			tmpVar = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", tmpVar);
			yield return new FormVariable(tmpVar, "ActivityListItem");

			// Not materialized, so each Any call below re-runs the grid query.
			var gridNodes = GetGridNodes();

			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				tmpVar = new Variable(varPart);
				tmpVar.Type = eDBType.NUMERIC;
				tmpVar.Length = 10;
				yield return new FormVariable(tmpVar, "start");

				tmpVar = new Variable(varPart);
				tmpVar.Type = eDBType.NUMERIC;
				tmpVar.Length = 10;
				yield return new FormVariable(tmpVar, "count");
			}

			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				tmpVar = new Variable(varPart);
				tmpVar.Type = eDBType.VARCHAR;
				tmpVar.Length = 1000;
				yield return new FormVariable(tmpVar, "SearchText");

				tmpVar = new Variable(varPart);
				tmpVar.Type = eDBType.NUMERIC;
				tmpVar.Length = 10;
				yield return new FormVariable(tmpVar, "SearchField");
			}

			if (this.ContainsConfirmActions())
			{
				tmpVar = new Variable(varPart);
				tmpVar.Type = eDBType.VARCHAR;
				tmpVar.Length = 100;
				yield return new FormVariable(tmpVar, "ConfirmMessage");

				tmpVar = new Variable(varPart);
				tmpVar.Type = eDBType.Boolean;
				yield return new FormVariable(tmpVar, "ConfirmationRequired");

				tmpVar = new Variable(varPart);
				tmpVar.Type = eDBType.Boolean;
				yield return new FormVariable(tmpVar, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			// True when at least one Action node has Confirm="Conditional".
			return !Jalnora.Common.Collections.Enumerable.IsEmpty(SelectElements("//Action[@Confirm=\"Conditional\"]"));
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both grid kinds are returned together; the "as" cast gives null for any matched node
			// that is not a BaseGridNode.
			return from g in SelectElements("//FreeStyleGrid | //LayoutGrid") select g as BaseGridNode;
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Finds the first node matching the expression under the given root and swaps newNode into
		// its parent. The expression must match a node that has a parent, or this throws.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		// Same logic as the static overload, with typed parameters.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}
	}
}
