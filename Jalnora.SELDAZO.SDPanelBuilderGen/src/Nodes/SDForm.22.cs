/*
 * Builds the root designer node for a panel: it turns a referenced layout object into final layout
 * XML, writes the source of the Start, ClientStart and Refresh events, and declares the variables
 * the generated panel needs. GetLayout serializes the layout object's panel element into a new
 * document. For each layout element it derives a size and runs a fixed pipeline: child content,
 * on-demand filters, floating actions, toolbars, the search action, removal of the definitions
 * table, then empty-row cleanup. Grid nodes found by XPath feed several steps: row heights,
 * fullscreen row styling, paging and search variables, and grid data appended after the layout.
 * The currentLayouts field caches the panel's own layout for GetCurrentLayoutFromXML, and
 * GetLayout clears it before and after each run.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Xml;
	using System.Xml.XPath;
	using LanviRa.Resources;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Types;
	using Artech.Common.Properties;
	using GarmeLin.WorkWithDevices.Objects;
	using Artech.Architecture.Common.Objects;
	using Artech.Packages.Patterns.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

	// The MethodDef ids Refresh, ClientStart, Start, UserStart and UserRefresh each pair with a
	// BaseDesignerNodeMethodImplementer attribute of the same id further down. The VariableDef ids
	// line up with the names passed to FormVariable in GetVariables.
	[NodeDefinitionAttribute("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons),
						   InternalNameVisible = false,
						   CaptionProperties = "Title")]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Evaluable, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Evaluable, "ActivityListItem", true)]
	[VariableDefAttribute("count", VariableVisibilityType_Enum.Evaluable, "count", true)]
	[VariableDefAttribute("start", VariableVisibilityType_Enum.Evaluable, "start", true)]
	[VariableDefAttribute("OrderBy", VariableVisibilityType_Enum.Evaluable, "OrderedBy", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Evaluable, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmResponse", VariableVisibilityType_Enum.Evaluable, "ConfirmResponse", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Evaluable, "ConfirmMessage", true)]
	[VariableDefAttribute("SearchField", VariableVisibilityType_Enum.Evaluable, "SearchField", true)]
	[VariableDefAttribute("SearchText", VariableVisibilityType_Enum.Evaluable, "SearchText", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.DynamicLayoutMethods, "TableConditionalConfirm", true)]
	[CodeParseHelper.MethodDefAttribute("Refresh", CodeParseHelper.MethodType_Enum.Standard, CodeParseHelper.MethodVisibilityType_Enum.Private, "Refresh", false)]
	[CodeParseHelper.MethodDefAttribute("ClientStart", CodeParseHelper.MethodType_Enum.Standard, CodeParseHelper.MethodVisibilityType_Enum.Private, "ClientStart", false)]
	[CodeParseHelper.MethodDefAttribute("Start", CodeParseHelper.MethodType_Enum.Standard, CodeParseHelper.MethodVisibilityType_Enum.Private, "Start", false)]
	[CodeParseHelper.MethodDefAttribute("UserStart", CodeParseHelper.MethodType_Enum.User, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_Start'", false)]
	[CodeParseHelper.MethodDefAttribute("UserRefresh", CodeParseHelper.MethodType_Enum.User, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_Refresh'", false)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Holds the serialized panel element of this form's own KB object, not of LayoutObject.
		// Null means LoadCurrentLayouts must rebuild it on the next lookup.
		private XmlDocument currentLayouts;

		// Falls back to the base caption when Title is null or empty.
		public override string InternalCaption => string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;

		[NodePropertyDefinition, DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>(nameof(Title)); }
			set { SetPropertyValue(nameof(Title), value); }
		}

		// The default comes from the designer settings through GetDefaultValue. GetLayoutObjectXML
		// throws when this is unset or does not resolve to an SDPanel.
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(LayoutObject)); }
			set { SetPropertyValue(nameof(LayoutObject), value); }
		}

		/// <summary>
		///	Called when a property is added to a node and the developer has choosen to supply a default value for this property when
		/// it is inserted in the model.
		/// If the property is a new property and you want to avoid writing a data provider for your node, you can implement this interface
		/// and use this method to provide default values to varios properties of your node. If you do so, make sure to decorate every 
		/// property of your node that should have a default value with the method resolver attribute
		///	We advise that these properties should not where possible be amenable to being edited. Care has to be taken with a mix of editbale and non 
		/// editable default values.
		///	For example if this method returns true to make the property non editable any changes to this property in the model  will not cause a redisplay of
		/// other properties depending on the non editable property.
		/// </summary>
		/// <param name="propertyName">Name of the property that is attempting to resolve a default value.</param>
		/// <param name="properties">Reference to the root property bag.</param>
		/// <param name="value">Will be reset to the value of this property for all subsequent node types in the inheritence hierarchy until
		/// the first node type that supplies a default method resolver for this property will be applied instead.</param>
		/// <returns>true if a default setting exists for this property, false otherwise.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// LayoutObject is the only property with a resolver here. Any other name throws,
			// naming the property and this node's path.
			if (propertyName == nameof(LayoutObject))
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			else
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Lazily yields the commands in this fixed order each time it is enumerated.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		#region Layout Generation

		public string GetLayout()
		{
			ClearCurrentLayoutCache();

			// The layout template is taken from LayoutObject, and the panel's description is then
			// set to Title as a side effect of generation.
			XmlDocument currentLayout = GetLayoutObjectXML(FormDesignerPart.Model);

			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// "//layout" matches layout elements at any depth. Each one is sized and rewritten in
			// place, so several platform or orientation layouts are handled in one pass.
			foreach (XmlNode child in currentLayout.SelectNodes("//layout"))
			{
				LayoutSize size = GetLayoutSizeFromLayout(child);

				UpdateLayoutContent(child, size);
			}

			StringBuilder sb = new StringBuilder();

			// Only the content of the wrapping detail element is emitted. Each grid's data is then
			// appended after the layout XML.
			sb.Append(currentLayout.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(sb);
			}

			ClearCurrentLayoutCache();
			return sb.ToString();
		}

		// Object-typed overload that casts its arguments. The expression must match a node under
		// the document: with no match, nodeToReplace is null and the ParentNode access throws.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}
		// Typed overload: the expression is evaluated relative to xmlNode, and newNode takes the
		// matched node's place under the same parent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}

		// First maps the formClass of the layout's first table one to one. When that is not a
		// known size, it falls back to the platform settings size shifted one step down.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// The layout must have a table child carrying formClass; otherwise the attribute
			// lookup yields null and reading Value throws.
			string sizeString = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

			switch (sizeString)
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

			// The platform size maps one step smaller. For example, formClass "Custom" with
			// platform size "Large" returns Medium, and any unknown platform size returns
			// ExtraSmall.
			sizeString = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;

			switch (sizeString)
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

		// The order matters. The content and toolbars must exist before the search action looks
		// for an actionBar. The definitions table is removed before cleanup, so a row that only
		// held it becomes empty and is deleted.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s); // #H0113
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// MainContainer is required even when no on-demand filters exist, so a layout without it
		// always throws here.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression mainContainerXPath = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			XmlNode mainContainer = layoutRoot.SelectSingleNode(mainContainerXPath.Expression);

			if (mainContainer == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Each Filters element with VisualizationMode OnDemand gives its own layout document.
			// Only that document's root children are kept, and the root itself is dropped.
			foreach (FiltersNode filtersNode in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(filtersNode.GetLayout(s, layoutRoot));

				XmlNode importedFiltersPanel = mainContainer.OwnerDocument.ImportNode(doc.DocumentElement, true);
				// AppendChild moves the node out of the imported wrapper, so FirstChild advances
				// each pass. The loop ends once the wrapper is empty.
				while (importedFiltersPanel.FirstChild != null)
				{
					mainContainer.AppendChild(importedFiltersPanel.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only direct ActionsNode children rendered as Toolbar take part. Each toolbar root is
			// appended as the last child of layoutRoot, in child order.
			foreach (ActionsNode actions in from a in GetChildrenByType<ActionsNode>() where a.Render == ActionsNode.ActionsRender_Enum.Toolbar select a)
			{
				string layout = actions.GetLayout(s, layoutRoot);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(layout);
				XmlNode importedToolbar = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				layoutRoot.AppendChild(importedToolbar);
			}

			// Runs after the toolbars so it can reuse an actionBar they produced instead of
			// creating one.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that requires a search action contributes a search button, even
			// when several grids require one.
			BaseGridNode gridRequiringSearchAction = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (gridRequiringSearchAction == null)
			{
				return;
			}

			// Picks the first actionBar in document order under this layout. When none exists, an
			// empty actionBar element is created and appended to layoutRoot.
			XmlNode actionBar = layoutRoot.SelectSingleNode(@"(.//actionBar)[1]");
			if (actionBar == null)
			{
				actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBar);
			}

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(gridRequiringSearchAction.GetSearchButtonLayout(layoutRoot, s));
			XmlNode importedToolbar = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);

			actionBar.AppendChild(importedToolbar);
		}

		// Deletes rows that carry nothing visible. A row qualifies when its descendants are only
		// row, cell and table elements and none of those tables has a controlName.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();

			// "//row" starts from the document root, not from layoutRoot, so every call examines
			// rows of every layout in the document.
			foreach (XmlNode rowNode in layoutRoot.SelectNodes("//row"))
			{
				List<XmlNode> tables = new List<XmlNode>(rowNode.SelectNodes(".//table").OfType<XmlNode>());
				// Example: a row holding a cell with an unnamed empty table is deleted. A row
				// containing a data element, or a table with a controlName, is kept.
				if (rowNode.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0 && (tables == null || tables.Count() == 0 || tables.All(table => table.Attributes["controlName"] == null)))
				{
					deletableRows.Add(rowNode);
				}
			}
			// Rows are removed only after the scan, because removing them while iterating the
			// XmlNodeList would disturb the iteration.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// ContentTable is required. Its content is rebuilt from the children implementing
		// ISDLayoutGenerator, in Children order, each wrapped in its own row and cell.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTableXPath = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode contentTable = layoutRoot.SelectSingleNode(contentTableXPath.Expression);

			if (contentTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();

			foreach (BaseDesignerNode node in Children)
			{
				if (node is ISDLayoutGenerator)
				{
					string layout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);

					// Children that return null or empty layout add no row, so they leave no gap
					// in the table.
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

			// Assigning InnerXml discards whatever the template had inside ContentTable.
			contentTable.InnerXml = sb.ToString();

			// Row heights are fixed first from explicit grid scroll heights; the fullscreen pass
			// then adds or overrides rowHeight values.
			SDLayoutHelper.FixRowHeightProperties(contentTable, GetGridScrollHeightMap()); // #H0113
			UpdateRowStylePropertyForFullScreenItems(contentTable); // #H0107
			ReplaceNode(contentTableXPath, contentTable, layoutRoot);
		}

		/// <summary>
		/// Builds the map between the grid names and the designed scroll heights.
		/// </summary>
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			// H6761 Height is set to auto (*) and not to 100%
			IEnumerable<BaseGridNode> grids = GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%");
			// Grids with an empty ScrollHeight or exactly "100%" are left out, because "100%" is
			// handled by GetFullscreenGrids. Example: a grid with ScrollHeight "200" maps its Grid
			// control name to "200". Two grids with the same control name make ToDictionary throw.
			return grids.ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			// When FloatingActionsTable is absent from the layout, both branches below leave the
			// layout unchanged.
			SDPanelDesignerSettings sp = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode fltTable = layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");

			// With the setting off, Level1 actions not already included in a toolbar become
			// floating buttons, one row and cell each. With it on, the floating table is removed
			// entirely.
			if (!sp.GenerateLevel1ActionsInLayout)
			{
				StringBuilder sb = new StringBuilder();

				foreach (ActionNode level1Action in SelectElements("//Action[@ButtonType=\"Level1\"]"))
				{
					if (!level1Action.IsIncludedInToolbar())
					{
						sb.Append(SDLayoutHelper.BeginTableRow());
						sb.Append(SDLayoutHelper.BeginTableCell());
						sb.Append(level1Action.GetLayoutForButtonAction(layoutRoot));
						sb.Append(SDLayoutHelper.EndTableCell());
						sb.Append(SDLayoutHelper.EndTableRow());
					}
				}

				// Nothing is written when the layout has no FloatingActionsTable.
				if (fltTable != null)
					fltTable.InnerXml = sb.ToString();
			}
			else if (fltTable != null)
			{
				// Removing the table leaves its row empty, so CleanupEmptyRows can delete the row
				// later.
				fltTable.ParentNode.RemoveChild(fltTable);
			}
		}

		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			// The table only supplies definitions to the earlier steps; once generation is done it
			// is dropped if present.
			XmlNode controlDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(@".//table[@controlName=""ControlsDefinitionsTable""]");

			if (controlDefinitionsTable != null)
			{
				controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
			}
		}

		#region "Row Cleanup"

		/// <summary>
		/// Looks in all of the node and its childnodes recursively for table of the type ContinuousGrid. Those are garenteed 100 %
		/// width and are allways fullscreen when shown. SD panel does not generate the proper layout for this scenario, so we 
		/// create a rowStyle property for the rows that contain those tables and set it to a high value
		/// </summary>
		/// <returns>returns the result of a recursive call which returns true for a table node which has a containing table node of type ContinuousGrid</returns>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			// Embedded page variable names get the "&" prefix so they compare equal to the
			// attribute values of data elements in the layout.
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		private IEnumerable<string> GetFullscreenGrids()
		{
			// Fullscreen grids are exactly those with ScrollHeight "100%", the complement of the
			// entries kept in GetGridScrollHeightMap.
			return (from g in GetGridNodes().Where(grid => grid.ScrollHeight == "100%") select (string)g.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the subtree holds a fullscreen grid, an embedded page data element, or
		// a tab. Tables along the way stamp rowHeight on their direct children, so the flag
		// propagates upward through nested tables.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			// A grid without controlName compares as null, which is never in the list, so it
			// counts as not fullscreen.
			if (node.Name == "grid")
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);

			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				bool[] hasChildWithContinuousGridCheckResult = new bool[node.ChildNodes.Count];

				// Every child is visited even after a match, so all nested tables still receive
				// their rowHeight values.
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					hasChildWithContinuousGridCheckResult[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);

					// Table children are expected to be elements: a node without an attribute
					// collection has a null Attributes and would throw here.
					if (childNode.Attributes["rowHeight"] == null || hasChildWithContinuousGridCheckResult[i])
					{
						// Appending an attribute whose name already exists replaces the old one.
						// Example: a child with rowHeight "50" whose subtree holds a fullscreen
						// grid becomes "100%", while a child without rowHeight and without a match
						// gets "pd".
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = hasChildWithContinuousGridCheckResult[i] ? "100%" : "pd";
					}
				}

				// A table counts as fullscreen when any of its direct children does.
				return hasChildWithContinuousGridCheckResult.Any(b => b);
			}

			bool result = false;

			// tab nodes attributes do not accept rowHeight, so we just set result to true
			if (node.Name == "tab")
			{
				// A tab counts as fullscreen without any search below it, but its children are
				// still walked below so nested tables get updated.
				result = true;
			}

			// if we have not found it with a shortcut, try to find it recursively
			foreach (XmlNode childNode in node.ChildNodes)
			{
				// "|=" does not short-circuit, so the recursion runs for every child even when
				// result is already true.
				result |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
			}

			return result;
		}

		#endregion "Row Cleanup"

		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			// Both an unset reference and one that does not resolve to an SDPanel in this model
			// raise the same not-found error.
			KBObjectReference layoutObject = LayoutObject;

			if (layoutObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			SDPanel sDPanel = layoutObject.GetKBObject(kBModel) as SDPanel;
			if (sDPanel == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument currentLayout = new XmlDocument();
			XmlElement xmlDetail = currentLayout.CreateElement("detail");
			// The panel element is serialized inline under a new detail root. GetLayout emits only
			// its InnerXml, so detail never reaches the output.
			sDPanel.PatternPart.PanelElement.ToXml(xmlDetail, SerializationFormat.Inline);
			currentLayout.AppendChild(xmlDetail);
			return currentLayout;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		private void LoadCurrentLayouts()
		{
			// Double-checked locking: the second null test keeps two threads that pass the first
			// test from both building the cache.
			if (currentLayouts == null)
			{
				lock (this)
				{
					if (currentLayouts == null)
					{
						SDPanel sp = FormDesignerPart.KBObject as SDPanel;
						XmlDocument currentLayout = new XmlDocument();
						XmlElement xmlDetail = currentLayout.CreateElement("detail");
						sp.PatternPart.PanelElement.ToXml(xmlDetail, SerializationFormat.Inline);
						currentLayout.AppendChild(xmlDetail);

						currentLayouts = currentLayout;
					}
				}
			}
		}

		// Returns the first layout in this panel's cached layouts whose Platform and Orientation
		// both equal those of layoutToFind. It returns null when none matches.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			// A missing attribute becomes null and only matches layouts also lacking it. For
			// example, Platform "A" with no Orientation does not match a layout with Platform "A"
			// and Orientation "Portrait".
			string platformtoFind = null;
			if (layoutToFind.Attributes["Platform"] != null)
			{
				platformtoFind = layoutToFind.Attributes["Platform"].Value;
			}

			string orientationToFind = null;
			if (layoutToFind.Attributes["Orientation"] != null)
			{
				orientationToFind = layoutToFind.Attributes["Orientation"].Value;
			}

			foreach (XmlNode node in currentLayouts.SelectNodes(@"//layout"))
			{
				string platform = null;
				if (node.Attributes["Platform"] != null)
				{
					platform = node.Attributes["Platform"].Value;
				}

				string orientation = null;
				if (node.Attributes["Orientation"] != null)
				{
					orientation = node.Attributes["Orientation"].Value;
				}

				if (orientationToFind == orientation && platform == platformtoFind)
				{
					return node;
				}
			}

			return null;
		}

		#endregion

		#region Methods Generation

		// The whole event is wrapped in one Composite and EndComposite pair. Inherited layout code
		// has its own markers stripped, so only this outer pair remains.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
			// An empty user section is emitted between its start and end markers.
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// Generates an empty body.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			// Generates an empty body.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Start", false);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		// No parameters are generated, and any parameters the user wrote are not kept.
		public string GetMethodParameters(CodeParseHelper.MethodDefAttribute method) => null;
		public bool KeepUserParameters(CodeParseHelper.MethodDefAttribute method) => false;

		// Appends each LayoutContentNode's standard code for eventId, wrapped in start and end
		// marker comments naming its dynamic layout. Matches that are not LayoutContentNode are
		// skipped.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode child in SelectElements(".//LayoutContent"))
			{
				if (!(child is LayoutContentNode lc))
				{
					continue;
				}

				string standardMethodSource = lc.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && string.IsNullOrEmpty(standardMethodSource) == false)
				{
					// EndComposite must be removed before Composite. Removing "Composite" first
					// would turn "EndComposite" into a stray "End".
					standardMethodSource = Regex.Replace(standardMethodSource, "EndComposite", "", RegexOptions.IgnoreCase);
					standardMethodSource = Regex.Replace(standardMethodSource, "Composite", "", RegexOptions.IgnoreCase);
				}

				// Code that was only markers or whitespace is dropped after stripping, so it adds
				// no empty marked block.
				if (string.IsNullOrWhiteSpace(standardMethodSource) == false)
				{
					string layoutName = lc.DynamicLayout.GetName(FormDesignerPart.Model);
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutName));
					sb.AppendLine(standardMethodSource);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutName));
				}
			}
		}
		#endregion

		#region Variables

		// Lazily yields the two activity list variables every time. The paging, search and
		// confirmation variables are added only when some grid or conditional-confirm action needs
		// them.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable activityList = new Variable(varPart);
			// The type is set by parsing the type name in the model, not by assigning Type and
			// Length directly.
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityList);
			yield return new FormVariable(activityList, "ActivityList");

			Variable activityListItem = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItem);
			yield return new FormVariable(activityListItem, "ActivityListItem");

			IEnumerable<BaseGridNode> grids = GetGridNodes();

			// start and count are numeric with length 10, added once no matter how many grids need
			// paging.
			if (grids.Any(grid => grid.RequiresPagingVariables()))
			{
				Variable start = new Variable(varPart);
				start.Type = eDBType.NUMERIC;
				start.Length = 10;
				yield return new FormVariable(start, "start");

				Variable count = new Variable(varPart);
				count.Type = eDBType.NUMERIC;
				count.Length = 10;
				yield return new FormVariable(count, "count");
			}

			// SearchText is a varchar of length 1000; SearchField is numeric with length 10.
			if (grids.Any(grid => grid.RequiresSearchVariables()))
			{
				Variable searchText = new Variable(varPart);
				searchText.Type = eDBType.VARCHAR;
				searchText.Length = 1000;
				yield return new FormVariable(searchText, "SearchText");

				Variable searchField = new Variable(varPart);
				searchField.Type = eDBType.NUMERIC;
				searchField.Length = 10;
				yield return new FormVariable(searchField, "SearchField");
			}

			// Only actions whose Confirm is "Conditional" count. ConfirmMessage is a varchar of
			// length 100, and the other two are booleans.
			if (ContainsConfirmActions())
			{
				Variable confirmMessage = new Variable(varPart);
				confirmMessage.Type = eDBType.VARCHAR;
				confirmMessage.Length = 100;
				yield return new FormVariable(confirmMessage, "ConfirmMessage");

				Variable confirmationRequired = new Variable(varPart);
				confirmationRequired.Type = eDBType.Boolean;
				yield return new FormVariable(confirmationRequired, "ConfirmationRequired");

				Variable confirmResult = new Variable(varPart);
				confirmResult.Type = eDBType.Boolean;
				yield return new FormVariable(confirmResult, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions() => SelectElements("//Action[@Confirm=\"Conditional\"]").Any();

		#endregion

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Matches both FreeStyleGrid and LayoutGrid elements; a match that is not a
			// BaseGridNode comes through the "as" cast as null.
			return from g in SelectElements("//FreeStyleGrid | //LayoutGrid")
				   select (g as BaseGridNode);
		}

		public override int GetHelpPageId() => 20913;
	}
}
