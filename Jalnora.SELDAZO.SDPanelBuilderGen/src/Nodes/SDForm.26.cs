/*
 * Builds the XML layout of a mobile panel from a referenced layout panel, and generates the event
 * code and variables that the panel needs. GetLayout copies the referenced panel's XML. For each
 * layout in it, GetLayout picks a size, fills ContentTable with the output of the child nodes,
 * adds on-demand filter dialogs, floating buttons, toolbars and a search action, then strips the
 * controls definitions table and empty rows. Grid data is appended after the layouts. The
 * currentLayouts cache is cleared at the start and end of GetLayout. The event generators wrap
 * code inherited from LayoutContent nodes around empty user sections.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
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
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// GetVariables yields variables under ids declared here, such as ActivityList, start and
	// SearchText. The method ids ClientStart, Start, Refresh, UserStart and UserRefresh are bound
	// by the BaseDesignerNodeMethodImplementer attributes further down.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.HIDDEN, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HIDDEN, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.HIDDEN, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HIDDEN, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.HIDDEN, "ConfirmResponse", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.HIDDEN, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.HIDDEN, "start", true)]
	[MethodDef("UserStart", MethodType_Enum.USER_STANDARD, MethodVisibilityType_Enum.ENABLED, "'U_Start'", false)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.HIDDEN, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.HIDDEN, "count", true)]
	[MethodDef("ClientStart", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.ALL, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.ALL, "Refresh", false)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.HIDDEN, "OrderedBy", true)]
	[MethodDef("Start", MethodType_Enum.STANDARD, MethodVisibilityType_Enum.ALL, "Start", false)]
	[MethodDef("UserRefresh", MethodType_Enum.USER_STANDARD, MethodVisibilityType_Enum.ENABLED, "'U_Refresh'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.DVB, ControlVisibilityType_Enum.CHECKBOX, "TableConditionalConfirm", true)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands {

		// XML snapshot of this node's own panel, built on first use by LoadCurrentLayouts and read
		// by GetCurrentLayoutFromXML. GetLayout sets it to null before and after each pass, so
		// lookups within one pass share one snapshot and the next pass reloads it.
		private XmlDocument currentLayouts;

		public override string InternalCaption {
			// A null or empty Title falls back to the base caption.
			get { return String.IsNullOrEmpty(Title) ? base.InternalCaption : (string)Title; }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title {
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject {
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		// Only LayoutObject has a default, taken from the designer settings. Any other property
		// name throws, so callers must ask only for properties marked with a default value
		// resolver.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out Object value) {
			if (propertyName == "LayoutObject") {
				value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands() {
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		#endregion

		#region ISDLayoutGenerator Members

		// The order of steps matters. The referenced panel is serialized into a fresh document
		// that can be changed freely. Each layout element in that document is rebuilt. The detail
		// wrapper's inner XML is then taken, so the wrapper itself is left out, and each grid
		// appends its data after all layouts.
		public string GetLayout() {
			XmlDocument doc = null;
			StringBuilder sb = null;

			ClearCurrentLayoutCache();
			doc = GetLayoutObjectXML(this.FormDesignerPart.Model);
			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			foreach (XmlNode layoutNode in doc.SelectNodes("//layout")) {
				LayoutSize s = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, s);
			}
			sb = new StringBuilder();
			sb.Append(doc.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in GetGridNodes()) {
				grid.AppendGridData(sb);
			}
			ClearCurrentLayoutCache();
			return sb.ToString();
		}
		#endregion

		// Reads formClass from the layout's table child, so the layout needs a table element with
		// that attribute. Known class names map directly. Otherwise the platform settings size is
		// shifted one step down: Small gives ExtraSmall, Medium gives Small, Large gives Medium.
		// For example, formClass "Custom" with platform size "Large" yields Medium. Any size that
		// isn't recognised yields ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode) {

			string size = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

			switch (size) {
				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "Large":
					return LayoutSize.Large;
				default:
					size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

					switch (size) {
						case "Small":
							return LayoutSize.ExtraSmall;
						case "Medium":
							return LayoutSize.Small;
						case "Large":
							return LayoutSize.Medium;
					}
					break;
			}

			return LayoutSize.ExtraSmall;
		}

		// ContentTable is filled first. ControlsDefinitionsTable is removed only after every
		// generator has been given layoutRoot, so each generator still sees that table. Empty rows
		// are cleaned last so that rows left bare by the earlier steps are caught.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s) {

			GenerateSDPanelContent(layoutRoot, s);

			GenerateDialogs(layoutRoot, s);

			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);

			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s) {
			//Append eventual dialogs
			XPathExpression contentTableExpression = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			// The compiled expression is used only for its string.
			XmlNode contentTableNode = (XmlNode)layoutRoot.SelectSingleNode(contentTableExpression.Expression);

			if (contentTableNode == null) {
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Handles only Filters nodes whose VisualizationMode is OnDemand. Each node's layout
			// string must be a well-formed XML document.
			foreach (FiltersNode filters in SelectElements("//Filters[@VisualizationMode='OnDemand']")) {
				XmlDocument contentDoc = new XmlDocument();
				contentDoc.LoadXml(filters.GetLayout(s, layoutRoot));

				// Nodes from another XmlDocument must be imported before they can be appended to
				// this one.
				XmlNode importedNode = contentTableNode.OwnerDocument.ImportNode(contentDoc.DocumentElement, true);

				// Only the first child of the imported root is moved into MainContainer. The root
				// element itself and any later siblings are dropped, and an empty root adds
				// nothing.
				if (importedNode.FirstChild == null) {
					continue;
				}

				contentTableNode.AppendChild(importedNode.FirstChild);
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s) {
			// Only direct children of type ActionsNode that render as Toolbar are handled. Each
			// one adds an action bar as a new child of the layout root, before the search action
			// is placed.
			using (IEnumerator<ActionsNode> actionsE = GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar).GetEnumerator()) {
				while (actionsE.MoveNext()) {
					var layoutString = actionsE.Current.GetLayout(s, layoutRoot);

					var actionBarDoc = new XmlDocument();
					actionBarDoc.LoadXml(layoutString);
					var importedActionBar = layoutRoot.OwnerDocument.ImportNode(actionBarDoc.DocumentElement, true);

					layoutRoot.AppendChild(importedActionBar);
				}
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s) {
			// Only the first grid that requires a search action gets a button, even when several
			// grids do.
			var gridWithSearchEnabled = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			XmlNode actionBar;

			//If we haven't generated an action bar containing our preferred platform size, we'll get the first one.
			actionBar = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");

			if (gridWithSearchEnabled != null) {
				//If the search action hasn't been appended we create a new actionBar.
				if (actionBar == null) {
					actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", "");
					layoutRoot.AppendChild(actionBar);
				}

				var layoutString = gridWithSearchEnabled.GetSearchButtonLayout(layoutRoot, s);

				var searchActionDoc = new XmlDocument();
				searchActionDoc.LoadXml(layoutString);

				actionBar.AppendChild(layoutRoot.OwnerDocument.ImportNode(searchActionDoc.DocumentElement, true));
			}
		}

		// A row is removed when it holds only row, cell and table elements and none of its tables
		// has a controlName. For example, row > cell > table with no controlName is removed, while
		// a row holding a grid element is kept. The //row path scans the whole owner document, not
		// only layoutRoot.
		private void CleanupEmptyRows(XmlNode layoutRoot) {
			List<XmlNode> nodesToBeRemoved = new List<XmlNode>();

			foreach (XmlNode rowNode in layoutRoot.SelectNodes("//row")) {
				List<XmlNode> tables = null;

				// tables stays null when the row holds any other element kind, which keeps the
				// row.
				if (rowNode.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0) {
					tables = new List<XmlNode>(rowNode.SelectNodes(".//table").OfType<XmlNode>());
				}

				if (tables is null)
					continue;

				if (tables.Count == 0 || tables.All(table => table.Attributes["controlName"] == null))
					nodesToBeRemoved.Add(rowNode);
			}

			// Removal waits until the scan ends so that the selected node list isn't changed while
			// it is iterated.
			nodesToBeRemoved.ForEach(deletableRow => { deletableRow.ParentNode.RemoveChild(deletableRow); });
		}

		// Needs a ContentTable in the layout. Each direct child that generates a layout gets its
		// own row and cell, and children returning null or empty text are skipped.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s) {
			XPathExpression contentTableExpression = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode contentTableNode = (XmlNode)layoutRoot.SelectSingleNode(contentTableExpression.Expression);
			StringBuilder controlsDefinition = new StringBuilder();
			string generatedControl;

			if (contentTableNode == null) {
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			foreach (BaseDesignerNode node in this.Children) {
				if (node is ISDLayoutGenerator && !String.IsNullOrEmpty(generatedControl = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot))) {
					controlsDefinition.Append(SDLayoutHelper.BeginTableRow());
					controlsDefinition.Append(SDLayoutHelper.BeginTableCell());

					controlsDefinition.Append(generatedControl);

					controlsDefinition.Append(SDLayoutHelper.EndTableCell());

					controlsDefinition.Append(SDLayoutHelper.EndTableRow());
				}
			}

			// Replaces all existing content of ContentTable. The joined fragments must form
			// well-formed XML, or the assignment throws.
			contentTableNode.InnerXml = controlsDefinition.ToString();

			// Explicit grid scroll heights are applied first. Full-screen rows are then given a
			// 100% row height.
			Helpers.SDLayoutHelper.FixRowHeightProperties(contentTableNode, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(contentTableNode);
			ReplaceNode(contentTableExpression, contentTableNode, layoutRoot);
		}

		// Maps a grid's control name to its ScrollHeight for grids with an explicit height other
		// than 100%. A grid at 50% is included, while empty or 100% heights are left to the
		// full-screen pass. Two grids with the same control name make ToDictionary throw.
		internal Dictionary<string, string> GetGridScrollHeightMap() {
			return GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%").ToDictionary(grid => grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
		}

		private void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot) {
			XmlNode controlDefContainer = null;

			//Remove control definitions table from layout
			if ((controlDefContainer = (XmlNode)layoutRoot.SelectSingleNode(@".//table[@controlName=""ControlsDefinitionsTable""]")) != null) {
				controlDefContainer.ParentNode.RemoveChild(controlDefContainer);
			};
		}

		// When the settings place Level1 actions in the layout, the FloatingActionsTable dock is
		// removed and nothing is built. Otherwise each Level1 action that isn't included in a
		// toolbar becomes one row in the dock. The built rows are dropped if the layout has no
		// dock.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot) {
			var sdPanel = (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart;
			var properties = sdPanel.GetSettingsProperties<SDPanelDesignerSettings>();

			XmlNode floatingButtonsDock = (XmlNode)layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");

			if (properties.GenerateLevel1ActionsInLayout) {
				if (floatingButtonsDock != null)
					floatingButtonsDock.ParentNode.RemoveChild(floatingButtonsDock);

				return;
			}

			StringBuilder controlsDefinition = new StringBuilder();

			foreach (ActionNode action in SelectElements(@"//Action[@ButtonType=""Level1""]")) {
				if (action.IsIncludedInToolbar())
					continue;

				controlsDefinition.Append(SDLayoutHelper.BeginTableRow());
				controlsDefinition.Append(SDLayoutHelper.BeginTableCell());

				controlsDefinition.Append(action.GetLayoutForButtonAction(layoutRoot));

				controlsDefinition.Append(SDLayoutHelper.EndTableCell());
				controlsDefinition.Append(SDLayoutHelper.EndTableRow());
			}

			if (floatingButtonsDock != null)
				floatingButtonsDock.InnerXml = controlsDefinition.ToString();
		}

		// Collects the embedded page variable names and full-screen grid names once, then walks
		// the tree with them.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node) {
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			IEnumerable<string> fullscreenGrids = GetFullscreenGrids();

			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, fullscreenGrids);
		}

		private IEnumerable<string> GetFullscreenGrids() {
			return GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => g.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames() {
			// The "&" prefix lets these names match the attribute value of data elements in the
			// recursive walk.
			return this.SelectElements(@"//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the node is, or contains, a full-screen item: a grid listed as full
		// screen, a data element bound to an embedded page variable, or any tab. For table > row >
		// cell > grid with a full-screen grid, the row gets rowHeight 100% and the table returns
		// true, so an enclosing table marks its own row too.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids) {
			if (node.Name == "grid") {
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			} else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value)) {
				return true;
			} else if (node.Name == "table") {
				var childrenNeedsToResizeInfo = new bool[node.ChildNodes.Count];

				// Update the rowHeight of the rows that contains the items covered above:
				// because the rowHeight is based on the iterated row's content, and it doesn't update
				// to cover the full screen height without setting the height of the row to that amount.
				for (var i = 0; i < node.ChildNodes.Count; ++i) {
					var child = node.ChildNodes.Item(i);
					childrenNeedsToResizeInfo[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);

					// Attributes.Append replaces an attribute of the same name. A row that needs
					// full screen therefore gets 100% even if it already had a height, and a row
					// without a height gets pd.
					if (child.Attributes["rowHeight"] == null || childrenNeedsToResizeInfo[i]) {
						var rowHeightAttribute = child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						rowHeightAttribute.Value = childrenNeedsToResizeInfo[i] ? "100%" : "pd";
					}
				}

				return childrenNeedsToResizeInfo.Any(b => b);
			} else {
				bool returnValue = false;
				if (node.Name == "tab")
				{
					returnValue = true;
				}
				// The |= operator doesn't short-circuit, so every child is visited and nested
				// tables all get their row heights updated.
				foreach (XmlNode child in node.ChildNodes) {
					returnValue |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
				}
				return returnValue;
			}
		}
		#region Current layout Methods
		// Throws when LayoutObject is unset or doesn't resolve to an SDPanel in the model.
		// Otherwise it returns the panel element serialized under a new detail root, which
		// GetLayout then changes in place.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel) {
			KBObjectReference layout = LayoutObject;

			if (layout == null) {
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			SDPanel sdPanel = layout.GetKBObject(kBModel) as SDPanel;

			//Layout object not found!
			if (sdPanel == null) {
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument result = new XmlDocument();
			XmlElement doc = (XmlElement)result.CreateElement("detail");

			sdPanel.PatternPart.PanelElement.ToXml(doc, SerializationFormat.SlimWId);
			result.AppendChild(doc);

			return result;
		}
		private void ClearCurrentLayoutCache() {
			currentLayouts = null;
		}

		// Double-checked lock on this node, so concurrent callers build the snapshot once. The
		// snapshot comes from this node's own panel, not from the referenced layout object.
		private void LoadCurrentLayouts() {
			if (currentLayouts == null) {
				lock (this) {
					if (currentLayouts == null) {
						SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
						XmlDocument doc = new XmlDocument();
						XmlElement doc2 = (XmlElement)doc.CreateElement("detail");

						sdPanel.PatternPart.PanelElement.ToXml(doc2, SerializationFormat.SlimWId);
						doc.AppendChild(doc2);

						currentLayouts = doc;
					}
				}
			}
		}

		// Returns the first cached layout whose Platform and Orientation attributes both equal
		// those of layoutToFind. A missing attribute counts as null and matches only another
		// missing one, and null is returned when no layout matches.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind) {
			string platform, orientation;

			LoadCurrentLayouts();

			platform = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;
			orientation = layoutToFind.Attributes["Orientation"] != null ? orientation = (string)layoutToFind.Attributes["Orientation"].Value : null;

			//Find using layout
			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout")) {
				var targetPlatform = layout.Attributes["Platform"] != null ? (string)layout.Attributes["Platform"].Value : null;
				var targetOrientation = layout.Attributes["Orientation"] != null ? (string)layout.Attributes["Orientation"].Value : null;

				if (targetPlatform == platform) {
					if (targetOrientation == orientation) {
						return layout;
					}
				}
			}

			return null;
		}
		#endregion

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent() {
			StringBuilder sb = new StringBuilder();

			// Inherited code has its Composite markers stripped below, so the only block is this
			// outer Composite/EndComposite pair.
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

			Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper h = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("ClientStart");

			sb.AppendLine(h.GetUserSectionStart());
			sb.AppendLine(h.GetUserSectionEnd());

			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent() {
			string sbUserStart = string.Empty;

			return sbUserStart;
		}

		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent() {
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent() {
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);

			Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper h = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("Refresh");

			sb.AppendLine(h.GetUserSectionStart());
			sb.AppendLine(h.GetUserSectionEnd());

			// The user refresh event runs after the inherited code and the user section.
			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

			return sb.ToString();

		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent() {
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Start", false);

			Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper h = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("Start");

			sb.AppendLine(h.GetUserSectionStart());
			sb.AppendLine(h.GetUserSectionEnd());
			// The user start event runs after the inherited code and the user section.
			sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		// No parameters are generated for any method.
		public string GetMethodParameters(MethodDefAttribute method) {
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method) {
			return false;
		}

		#endregion

		// For each LayoutContent node, this appends that layout's source for eventId between //+
		// and //- marker comments that name the layout. Null, empty and whitespace-only sources
		// add nothing.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker) {
			LayoutContentNode layoutContentNode;
			string standardEventCode;

			foreach (BaseDesignerNode standardOverrideNode in this.SelectElements(".//LayoutContent")) {
				if (standardOverrideNode is LayoutContentNode) {
					layoutContentNode = standardOverrideNode as LayoutContentNode;
					standardEventCode = layoutContentNode.GetStandardMethodSource(eventId);

					if (removeCompositeMarker && !String.IsNullOrEmpty(standardEventCode)) {
						// EndComposite has to go first: removing Composite first would turn
						// EndComposite into a stray End.
						standardEventCode = Regex.Replace(standardEventCode, "EndComposite", "", RegexOptions.IgnoreCase);
						standardEventCode = Regex.Replace(standardEventCode, "Composite", "", RegexOptions.IgnoreCase);
					}

					// The null check has to come first because Trim fails on null.
					if (!String.IsNullOrEmpty(standardEventCode) && !String.IsNullOrEmpty(standardEventCode.Trim())) {
						sb.AppendLine();
						sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
						sb.AppendLine(standardEventCode);
						sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					}
				}
			}
		}

		#region IVariablesGenerator Members
		// ActivityList and ActivityListItem are always yielded, with types parsed from data type
		// names. start and count (numeric, length 10) are yielded when any grid needs paging.
		// SearchText (varchar 1000) and SearchField (numeric 10) are yielded when any grid needs
		// search. The three confirm variables are yielded when an action has a conditional
		// confirm.
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart) {
			Jalnora.Genexus.Common.Variable activityList = new Jalnora.Genexus.Common.Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityList);
			yield return new FormVariable(activityList, "ActivityList");

			Jalnora.Genexus.Common.Variable activityListItem = new Jalnora.Genexus.Common.Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItem);
			yield return new FormVariable(activityListItem, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = GetGridNodes();

			if (gridNodes.Any(grid => grid.RequiresPagingVariables())) {
				Jalnora.Genexus.Common.Variable start = new Jalnora.Genexus.Common.Variable(varPart);
				start.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				start.Length = 10;
				yield return new FormVariable(start, "start");

				Jalnora.Genexus.Common.Variable count = new Jalnora.Genexus.Common.Variable(varPart);
				count.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				count.Length = 10;
				yield return new FormVariable(count, "count");
			}

			if (gridNodes.Any(grid => grid.RequiresSearchVariables())) {
				Jalnora.Genexus.Common.Variable searchText = new Jalnora.Genexus.Common.Variable(varPart);
				searchText.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				searchText.Length = 1000;
				yield return new FormVariable(searchText, "SearchText");

				Jalnora.Genexus.Common.Variable searchField = new Jalnora.Genexus.Common.Variable(varPart);
				searchField.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				searchField.Length = 10;
				yield return new FormVariable(searchField, "SearchField");
			}

			if (ContainsConfirmActions()) {
				Jalnora.Genexus.Common.Variable confirmMessage = new Jalnora.Genexus.Common.Variable(varPart);
				confirmMessage.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				confirmMessage.Length = 100;
				yield return new FormVariable(confirmMessage, "ConfirmMessage");

				Jalnora.Genexus.Common.Variable confirmationNeeded = new Jalnora.Genexus.Common.Variable(varPart);
				confirmationNeeded.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(confirmationNeeded, "ConfirmationRequired");

				Jalnora.Genexus.Common.Variable confirmResponse = new Jalnora.Genexus.Common.Variable(varPart);
				confirmResponse.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(confirmResponse, "ConfirmResponse");
			}
		}
		#endregion

		private bool ContainsConfirmActions() {
			// True when at least one Action has Confirm set to Conditional.
			return !Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements(@"//Action[@Confirm=""Conditional""]"));
		}

		private IEnumerable<BaseGridNode> GetGridNodes() {
			// Covers both FreeStyleGrid and LayoutGrid nodes anywhere under this node.
			return this.SelectElements(@"//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		#region Help


		public override int GetHelpPageId() {
			return 20913;
		}

		#endregion

		#region Replacers
		// Untyped overload: the arguments must be an XPathExpression, an XmlNode and an XmlNode,
		// or the casts throw. The first match under the third argument is swapped for newNode, so
		// the expression must match a node that has a parent.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument) {
			XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);


		}
		// Typed overload with the same rule: the expression must match a node that has a parent,
		// or ReplaceChild can't be reached.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode) {
			XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);


		}
		#endregion
	}
}
