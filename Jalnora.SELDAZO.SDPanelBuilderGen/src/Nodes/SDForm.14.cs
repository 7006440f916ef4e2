/*
 * Builds the generated layout XML, variables and event source for a panel designer root node.
 * GetLayout turns the referenced layout object's panel into a "detail" XML document and works out
 * a size for each layout element. It then runs a fixed pipeline on that element: fill ContentTable
 * with child layouts, move on-demand filter dialogs into MainContainer, fill or drop
 * FloatingActionsTable, append toolbar action bars and a search button, drop
 * ControlsDefinitionsTable, and prune empty rows. Grid data is appended after the pipeline. The
 * currentLayouts cache holds this panel's own serialized layout for GetCurrentLayoutFromXML, and
 * GetLayout resets it before and after each run. GetVariables and the Start, Refresh and
 * ClientStart generators add variables and inherited layout code depending on which grids and
 * actions the node tree holds.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof (LanviRa.Resources.Icons),
		InternalNameVisible = false, CaptionProperties = "Title")]

	[MethodDef("UserStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_Start'", false)]

	[MethodDef("UserRefresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]

	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Query, "TableConditionalConfirm", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Query, "ConfirmResponse", generateVariablesPart: true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Query, "ConfirmMessage", generateVariablesPart: true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Query, "SearchField", generateVariablesPart: true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Query, "ActivityList", generateVariablesPart: true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Query, "ActivityListItem", generateVariablesPart: true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Query, "ConfirmationRequired", generateVariablesPart: true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Query, "SearchText", generateVariablesPart: true)]

	[MethodDef("Start", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Query, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Query, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Query, "Refresh", false)]

	[VariableDef("start", VariableVisibilityType_Enum.Query, "start", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Query, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Query, "OrderedBy", generateVariablesPart: true)]

	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator,
		IGetCommands
	{
		// Uses Title when it is non-empty and otherwise falls back to the base caption; for
		// example an empty Title gives the base caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Title;
				}
			}
		}

		// Stored in the property bag under "Title"; GetLayout also copies it into the panel
		// object's "description" property.
		[NodePropertyDefinition]
		[DefaultValue("")]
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

		// Reference to the SDPanel whose layout is used as the template; GetLayoutObjectXML throws
		// when it is null or does not resolve to an SDPanel, and GetDefaultValue supplies the
		// designer settings' value as its default.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof (SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		// Only "LayoutObject" has a default here; any other property name throws with the name and
		// this node's path, so each new property that relies on this resolver needs its own
		// branch.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = ((FormDesignerPart) this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(
				string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Yields the six commands lazily, in this fixed order.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		// Clearing the cache first makes GetCurrentLayoutFromXML, called during generation, reload
		// the panel's present layout rather than one cached by an earlier run.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();

			XmlDocument xPtDoc = GetLayoutObjectXML(((KBObjectPart) this.FormDesignerPart).Model);

			(((KBObjectPart) this.FormDesignerPart).KBObject as SDPanel).SetPropertyValue("description", this.Title);

			LayoutSize layoutSize;

			// Each layout element gets its own size and its own pass through the pipeline, all
			// inside the same document.
			foreach (XmlNode layout in xPtDoc.SelectNodes("//layout"))
			{
				layoutSize = GetLayoutSizeFromLayout(layout);
				UpdateLayoutContent(layout, layoutSize);
			}

			StringBuilder sb = new StringBuilder();

			// InnerXml leaves out the "detail" wrapper, so the result is the serialized panel
			// element followed by each grid's data.
			sb.Append(xPtDoc.DocumentElement.InnerXml);

			var grids = GetGridNodes();

			foreach (var grid in grids)
			{
				(grid as BaseGridNode).AppendGridData(sb);
			}

			// Cleared again so the cached document is not kept after this call.
			ClearCurrentLayoutCache();

			return sb.ToString();
		}

		// Expects a direct "table" child with a formClass attribute. A known formClass maps
		// straight to a size.
		private LayoutSize GetLayoutSizeFromLayout(System.Xml.XmlNode layoutNode)
		{
			string formClass;

			formClass = (string) layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

			if (formClass == "Small")
				return LayoutSize.Small;
			else if (formClass == "Medium")
				return LayoutSize.Medium;
			else if (formClass == "Large")
				return LayoutSize.Large;
			else if (formClass == "ExtraSmall")
				return LayoutSize.ExtraSmall;

			// When formClass is none of the four names, the platform setting's size is used
			// shifted one step down: Small gives ExtraSmall, Medium gives Small, Large gives
			// Medium, and anything else gives ExtraSmall.
			formClass = ((SettingsPlatformElement) SDLayoutHelper.GetPlatformSettingsElement(layoutNode,
				((KBObjectPart) (this.FormDesignerPart)).Model)).Size;

			if (formClass == "Small")
				return LayoutSize.ExtraSmall;
			else if (formClass == "Medium")
				return LayoutSize.Small;
			else if (formClass == "Large")
				return LayoutSize.Medium;
			else
				return LayoutSize.ExtraSmall;
		}

		// Order matters. ControlsDefinitionsTable is removed before CleanupEmptyRows, so the row
		// left behind with only cells is pruned in the same pass.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// Throws when the layout has no MainContainer table.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression mainContainerExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainer = (XmlNode) layoutRoot.SelectSingleNode(mainContainerExpression.Expression);

			if (mainContainer == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Each on-demand filter layout is parsed on its own and imported into this layout's
			// document before its content is moved.
			foreach (FiltersNode filter in base.SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']"))

			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(filter.GetLayout(s, layoutRoot));
				XmlNode filterLayout =  (XmlNode)mainContainer.OwnerDocument.ImportNode(xmlDoc.DocumentElement, true);

				// AppendChild detaches the node from filterLayout, so the loop moves every child
				// of the filter root, without the root itself, and stops once it is empty.
				while (filterLayout.FirstChild != null)
				{
					mainContainer.AppendChild(filterLayout.FirstChild);
				}
			}
		}

		// Only ActionsNode children rendered as Toolbar are used; each one's layout becomes a new
		// element appended at the end of the layout root.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			ActionsNode[] toolbarActions = base.GetChildrenByType<ActionsNode>().Where((a) => a.Render == ActionsNode.ActionsRender_Enum.Toolbar).ToArray();

			foreach (ActionsNode actionsNode in toolbarActions)
			{
				string layout = actionsNode.GetLayout(s, layoutRoot);
				XmlDocument xmlDoc = new XmlDocument();
				XmlNode actionBar;

				xmlDoc.LoadXml(layout);
				actionBar = (XmlNode) layoutRoot.OwnerDocument.ImportNode((XmlNode) xmlDoc.DocumentElement, true);

				layoutRoot.AppendChild(actionBar);
			}

			// Runs after the toolbars are added, so the search button can land in an actionBar
			// created just above.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Only the first grid that needs a search action contributes a button, even when several
		// grids need one.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			XmlNode actionBar;
			BaseGridNode gridWithSearchAction;

			gridWithSearchAction = GetGridNodes().FirstOrDefault((g) => g.RequiresSearchAction());

			if (gridWithSearchAction != null)
			{
				// The parentheses make [1] pick the first actionBar in document order among all
				// descendants, rather than the first child actionBar under each parent.
				actionBar = (XmlNode) layoutRoot.SelectSingleNode("(.//actionBar)[1]");

				if (actionBar == null)
				{
					// With no actionBar present, an empty one is created at the end of the layout
					// root to hold the button.
					actionBar = (XmlNode) layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBar);
				}

				XmlDocument subtree = new XmlDocument();

				subtree.LoadXml(gridWithSearchAction.GetSearchButtonLayout(layoutRoot, s));
				XmlNode searchButtonActionNode = (XmlNode) layoutRoot.OwnerDocument.ImportNode(subtree.DocumentElement, true);

				actionBar.AppendChild(searchButtonActionNode);
			}
		}

		// A row is kept when any descendant is something other than row, cell or table (for
		// example data or grid). Otherwise it is removed when it has no tables or none of its
		// tables has a controlName. "//row" is absolute, so rows are checked across the whole
		// owner document.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var rowsToDelete = new List<XmlNode>();

			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				List<XmlNode> tables;

				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count > 0)
				{
					continue;
				}

				tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				if (tables.IsEmpty())
				{
					rowsToDelete.Add(row);
				}
				else if (tables.All((table) => table.Attributes["controlName"] == null))
				{
					rowsToDelete.Add(row);
				}
			}

			// Removal is deferred until after the scan so the node list is not changed while it is
			// being enumerated.
			rowsToDelete.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Throws when there is no ContentTable. Each child that implements ISDLayoutGenerator and
		// returns a non-empty layout gets its own row and cell, in child order.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTableExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode contentLayout = (XmlNode) layoutRoot.SelectSingleNode(contentTableExpression.Expression);

			if (contentLayout == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();
			foreach (BaseDesignerNode child in this.Children)
			{
				string childLayout = child is ISDLayoutGenerator ? ((ISDLayoutGenerator)child).GetLayout(s, layoutRoot) : null;
				if (string.IsNullOrEmpty(childLayout)) continue;
				if (childLayout != null)
				{
					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.BeginTableCell());
					sb.Append(childLayout);
					sb.Append(SDLayoutHelper.EndTableCell());
					sb.Append(SDLayoutHelper.EndTableRow());
				}
			}

			// Setting InnerXml parses the joined string, so every child layout must be a
			// well-formed fragment.
			contentLayout.InnerXml = sb.ToString();

			// Row heights are fixed first from the grid scroll heights, then the rows holding
			// fullscreen content are marked "100%".
			SDLayoutHelper.FixRowHeightProperties(contentLayout, this.GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(contentLayout);

			this.ReplaceNode(contentTableExpression, contentLayout, layoutRoot);
		}

		// Maps each grid's control name to its ScrollHeight when that height is set and is not
		// "100%"; a grid with ScrollHeight "300" gives one entry. ToDictionary throws if two grids
		// share a control name.
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			return this.GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
				.ToDictionary(grid => (string) grid.GetControlNameFromId("Grid"), grid => (string) grid.ScrollHeight);
		}


		// With GenerateLevel1ActionsInLayout set, FloatingActionsTable is removed whether or not
		// actions exist.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings sdSettings = ((FormDesignerPart) this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

			XmlNode activityTableLayout = (XmlNode) layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (sdSettings.GenerateLevel1ActionsInLayout)
			{
				if (activityTableLayout != null)
				{
					activityTableLayout.ParentNode.RemoveChild(activityTableLayout);
				}

				return;
			}

			// Without that table in the layout there is nowhere to place the buttons, so nothing
			// is generated.
			if (activityTableLayout == null)
			{
				return;
			}

			StringBuilder sb = new StringBuilder();

			// Each Level1 action that is not already in a toolbar gets its own row; when none
			// qualifies, the table is left empty.
			foreach (ActionNode actionNode in base.SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
			{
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

			activityTableLayout.InnerXml = sb.ToString();
		}

		// Removes the first ControlsDefinitionsTable found, if any.
		private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
		{
			XmlNode controlDefinitionsTableNode = (XmlNode) layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

			if (controlDefinitionsTableNode == null)
			{
				return;
			}

			controlDefinitionsTableNode.ParentNode.RemoveChild(controlDefinitionsTableNode);
		}

		// Computes the embedded page names and fullscreen grid names once before the recursive
		// walk; the caller ignores the returned flag.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		// Grids with ScrollHeight exactly "100%". Together with GetGridScrollHeightMap this splits
		// the grids, and grids with an empty height fall in neither.
		private IEnumerable<string> GetFullscreenGrids()
		{
			return GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(grid => (string)grid.GetControlNameFromId("Grid"));
		}

		// Prefixed with "&" so they match data attribute values in the layout; variable name X
		// becomes "&X".
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			return base.SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + (string)n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns whether the subtree holds fullscreen content: a listed grid, a data node bound
		// to an embedded page variable, or any tab.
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
				// For a table, each direct child is checked. A child gets rowHeight "100%" when it
				// holds fullscreen content; a child without rowHeight otherwise gets "pd"; a child
				// that already has a rowHeight and no fullscreen content keeps its value.
				var containsFullscreenObjects = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var child = node.ChildNodes.Item(i);
					containsFullscreenObjects[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);

					if (child.Attributes["rowHeight"] == null || containsFullscreenObjects[i])
					{
						// Appending an attribute whose name already exists replaces the old one,
						// so the child never ends up with two rowHeight attributes.
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = containsFullscreenObjects[i] ? "100%" : "pd";
					}
				}

				return containsFullscreenObjects.Any(b => b);
			}
			else
			{
				// |= does not short-circuit, so every child is still visited and nested tables get
				// their rowHeight updates even after a tab has set the result.
				var result = false;
				if (node.Name == "tab")
				{
					result = true;
				}
				foreach (XmlNode child in node.ChildNodes)
				{
					result |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
				}
				return result;
			}
		}

		// Serializes the referenced layout object's panel element under a new "detail" root; a
		// null reference and a non-SDPanel object throw the same exception.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference objectRef = this.LayoutObject;

			if (objectRef == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			SDPanel layoutObject = (objectRef.GetKBObject(kBModel)) as SDPanel;

			if (layoutObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument xPtDoc = new XmlDocument();
			XmlElement ptElement = (XmlElement) xPtDoc.CreateElement("detail");

			layoutObject.PatternPart.PanelElement.ToXml(ptElement, SerializationFormat.Internal);
			xPtDoc.AppendChild(ptElement);

			return xPtDoc;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Lazily serializes this panel's own panel element. The second null check inside the lock
		// on this node makes concurrent callers build it only once.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
			{
				return;
			}

			SDForm _this = this;
			lock (_this)
			{
				if (currentLayouts == null)
				{
					var sdPanel = ((KBObjectPart) this.FormDesignerPart).KBObject as SDPanel;
					var xmlDoc = new XmlDocument();
					var root = (XmlElement) xmlDoc.CreateElement("detail");
					sdPanel.PatternPart.PanelElement.ToXml(root, SerializationFormat.Internal);

					xmlDoc.AppendChild(root);
					currentLayouts = xmlDoc;
				}
			}
		}

		// Returns the first current layout whose Platform and Orientation attributes both equal
		// those of layoutToFind, or null. A missing attribute compares as null, so a layout
		// without Platform matches only layouts that also lack it.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string deviceName = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;

			string deviceOrientation = layoutToFind.Attributes["Orientation"] != null ? (string)layoutToFind.Attributes["Orientation"].Value : null;

			XmlNodeList layouts = currentLayouts.SelectNodes("//layout");

			foreach (XmlNode layout in layouts)
			{
				string platformName = layout.Attributes["Platform"] != null ? (string)layout.Attributes["Platform"].Value : null;

				string orientationPlatform = layout.Attributes["Orientation"] != null
					? (string)layout.Attributes["Orientation"].Value
					: null;

				if (platformName != deviceName)
				{
					continue;
				}

				if (orientationPlatform != deviceOrientation)
				{
					continue;
				}

				return layout;
			}

			return null;
		}

		// The body sits between Composite and EndComposite. Inherited layout code has its own
		// markers stripped, so only this outer pair remains.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("ClientStart");

			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", removeCompositeMarker: true);

			sb.AppendLine(methodHelper.GetUserSectionStart());
			sb.AppendLine(methodHelper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		// Empty body; the Start event calls it through a Do line.
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			return string.Empty;
		}

		// Empty body; the Refresh event calls it through a Do line.
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		// Output order is inherited layout code, then an empty user section, then a Do of the
		// UserRefresh event.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", removeCompositeMarker: false);

			UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("Refresh");

			sb.AppendLine(methodHelper.GetUserSectionStart());
			sb.AppendLine(methodHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}

		// Same shape as the Refresh event, ending with a Do of the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Start", removeCompositeMarker: false);

			UserMethodGeneratorHelper methodHelper = new UserMethodGeneratorHelper("Start");

			sb.AppendLine(methodHelper.GetUserSectionStart());
			sb.AppendLine(methodHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// For each LayoutContent node, its standard source for eventId is wrapped between start
		// and end comment lines that name its dynamic layout.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode node in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				if (node is LayoutContentNode)
				{
					var layoutNode = (LayoutContentNode) node;
					string methodSource = layoutNode.GetStandardMethodSource(eventId);

					if (removeCompositeMarker && !string.IsNullOrEmpty(methodSource))
					{
						// EndComposite is removed first; removing "Composite" first would leave a
						// stray "End" behind.
						methodSource = Regex.Replace(methodSource, "EndComposite", "", RegexOptions.IgnoreCase);
						methodSource = Regex.Replace(methodSource, "Composite", "", RegexOptions.IgnoreCase);
					}

					if (string.IsNullOrEmpty(methodSource))
					{
						continue;
					}

					// Whitespace-only source is skipped too, for example a ClientStart body that
					// held only markers.
					if (string.IsNullOrEmpty(methodSource.Trim()))
					{
						continue;
					}

					sb.AppendLine();

					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start",
						layoutNode.DynamicLayout.GetName(((KBObjectPart) this.FormDesignerPart).Model)));

					sb.AppendLine(methodSource);

					sb.AppendLine(string.Format("//- Code inherited form layout {0} end",
						layoutNode.DynamicLayout.GetName(((KBObjectPart) this.FormDesignerPart).Model)));
				}
			}
		}

		// ActivityList and ActivityListItem are always yielded, with types parsed from SDT names.
		// The other pairs depend on the grids and actions, and the grid query is evaluated again
		// for each Any.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", variable);
			yield return new FormVariable(variable, "ActivityList");

			variable = new Variable(varPart);

			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", variable);
			yield return new FormVariable(variable, "ActivityListItem");

			IEnumerable<BaseGridNode> grids = this.GetGridNodes();

			// start and count, both INT of length 10, are added when any grid needs paging.
			if (grids.Any((grid) => grid.RequiresPagingVariables()))
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				variable.Length = 10;
				yield return new FormVariable(variable, "start");

				variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				variable.Length = 10;
				yield return new FormVariable(variable, "count");
			}

			// SearchText (VARCHAR 1000) and SearchField (INT 10) are added when any grid needs
			// search.
			if (grids.Any((grid) => grid.RequiresSearchVariables()))
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.VARCHAR;
				variable.Length = 1000;
				yield return new FormVariable(variable, "SearchText");

				variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				variable.Length = 10;
				yield return new FormVariable(variable, "SearchField");
			}

			// ConfirmMessage (VARCHAR 100) and two BOOLEAN flags are added when any action uses
			// conditional confirmation.
			if (ContainsConfirmActions())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.VARCHAR;
				variable.Length = 100;
				yield return new FormVariable(variable, "ConfirmMessage");

				variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;

				yield return new FormVariable(variable, "ConfirmationRequired");

				variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;

				yield return new FormVariable(variable, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			return !this.SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}

		// Returns free-style and layout grids together, in the order SelectElements gives.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Expects the expression to match a node that has a parent; arguments are cast, so they
		// must be an XPathExpression and XmlNode instances.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = (XmlNode) ((XmlNode) webPanelDocument).SelectSingleNode(((XPathExpression) nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode) newNode, nodeToReplace);
		}

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode) xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
