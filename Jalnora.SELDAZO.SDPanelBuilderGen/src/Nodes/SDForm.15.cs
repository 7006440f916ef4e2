/*
 * Builds the generated SDPanel layout XML and event source text from a designer node tree.
 * GetLayout copies the chosen layout object's panel XML and fills each layout element in a fixed
 * order: content table, on-demand filter dialogs, floating action buttons, toolbars and search
 * button, then removes the control definitions table and empty rows, before appending grid data. A
 * cached XML copy of the panel's own layouts, cleared at the start and end of GetLayout, lets
 * GetCurrentLayoutFromXML match layouts by platform and orientation. The event generators wrap
 * code inherited from LayoutContent nodes in marker comments, and GetVariables yields the
 * variables that grids and actions need.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Outline;
using GarmeLin.WorkWithDevices.Parts;
using Icons = LanviRa.Resources.Icons;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The method ids ClientStart, Start, Refresh, UserStart and UserRefresh match the
	// BaseDesignerNodeMethodImplementer attributes on the generator methods below, and the
	// variable ids match the names passed to FormVariable in GetVariables.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Private, "ConfirmResponse", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Private, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Private, "OrderedBy", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Private, "SearchField", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Private, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Private, "start", true)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ClientStart", false)]
	[MethodDef("UserStart", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateUser, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateUser, "'U_Refresh'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// When Title is null or empty the caption falls back to the base caption, so an untitled
		// panel still shows a name.
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
			}
		}

		// Its default comes from GetDefaultValue, which reads the LayoutObject setting of the
		// designer settings.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		// Only "LayoutObject" is resolved; any other property name throws with the property name
		// and this node's path rather than returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// An iterator, so every enumeration creates six new command instances, yielded in this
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

		// Clearing the cache first means GetCurrentLayoutFromXML serializes the panel as it stands
		// now, not as it stood in an earlier run; clearing it again at the end keeps that copy
		// from outliving this call.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();

			XmlDocument layoutNodes = GetLayoutObjectXML(FormDesignerPart.Model);

			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
			
			// Each layout element, for example one per platform and orientation, is filled for its
			// own size class.
			foreach (XmlNode layout in layoutNodes.SelectNodes("//layout"))
			{
				var layoutSize = GetLayoutSizeFromLayout(layout);
				UpdateLayoutContent(layout, layoutSize);
			}

			var stringBuilder = new StringBuilder();
			// InnerXml of the "detail" root gives the layout elements without the wrapper element.
			stringBuilder.Append(layoutNodes.DocumentElement.InnerXml);

			foreach (var gridNode in this.GetGridNodes())
			{
				gridNode.AppendGridData(stringBuilder);
			}

			ClearCurrentLayoutCache();

			return stringBuilder.ToString();
		}

		// An explicit formClass on the first child table wins. Otherwise the platform Size maps
		// one step smaller: "Small" gives ExtraSmall, "Medium" gives Small, "Large" gives Medium,
		// and any other value, including null, gives ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

			if (formClass == "Small")
			{
				return LayoutSize.Small;
			}
			if (formClass == "Medium")
			{
				return LayoutSize.Medium;
			}
			if (formClass == "Large")
			{
				return LayoutSize.Large;
			}
			if (formClass == "ExtraSmall")
			{
				return LayoutSize.ExtraSmall;
			}

			var size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;

			if (size == "Small")
			{
				return LayoutSize.ExtraSmall;
			}
			else if (size == "Medium")
			{
				return LayoutSize.Small;
			}
			else if (size == "Large")
			{
				return LayoutSize.Medium;
			}
			else
			{
				return LayoutSize.ExtraSmall;
			}
		}

		/// <summary>
		/// Update all layout content with the grids and dialogs
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			// The order matters: content is built before dialogs and buttons are added, and
			// CleanupEmptyRows runs last so rows left without a named table once the definitions
			// or floating table is removed are dropped.
			GenerateSDPanelContent(layoutRoot, s);

			GenerateDialogs(layoutRoot, s);

			GenerateFloatingActionButtonsIfNecessary(layoutRoot);

			GenerateActionBars(layoutRoot, s);

			RemoveControlDefinitionsFromLayout(layoutRoot);

			CleanupEmptyRows(layoutRoot);
		}

		// Throws when the layout has no MainContainer table, even if no on-demand filters exist.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression mainContainerXPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");

			XmlNode mainContainer = (XmlNode)layoutRoot.SelectSingleNode(mainContainerXPath.Expression);
			if (mainContainer == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			foreach (FiltersNode filter in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument document = new XmlDocument();

				//Import FSG Popup into FSG Design Layout
				document.LoadXml(filter.GetLayout(s, layoutRoot));
				XmlNode importedNode = mainContainer.OwnerDocument.ImportNode(document.DocumentElement, true);
				// AppendChild moves the node out of importedNode, so FirstChild advances each
				// time; the loop moves all children of the popup's root and drops the root itself.
				while (importedNode.FirstChild != null)
				{
					mainContainer.AppendChild(importedNode.FirstChild);
				}
			}
		}

		// Each toolbar-rendered actions node adds its whole root element as a new child of the
		// layout element.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode node in GetChildrenByType<ActionsNode>().Where((a) => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionBarLayout = node.GetLayout(s, layoutRoot);

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(actionBarLayout);

				XmlNode actionBarImportedNode = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				layoutRoot.AppendChild(actionBarImportedNode);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Only the first grid that needs a search action gets a button, so several searchable
		// grids still produce one button.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid == null)
			{
				return;
			}

			// The first actionBar in document order is used, which can be one just added by
			// GenerateActionBars; if none exists an empty actionBar is created at the end of the
			// layout.
			XmlNode actionBar = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (actionBar == null)
			{
				actionBar = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBar);
			}

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));

			XmlNode searchButtonImportedNode = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
			actionBar.AppendChild(searchButtonImportedNode);
		}

		// A row is kept when it holds any element other than row, cell or table, or any table with
		// a controlName. For example, row/cell/table without controlName is removed, while
		// row/cell/table controlName="X" or a row holding a data element stays.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> rowsToDelete = new List<XmlNode>();

			foreach(XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				if (tables.Count() == 0 || tables.All(table => table.Attributes["controlName"] == null))
				{
					rowsToDelete.Add(row);
				}
			}

			// Rows are removed only after the scan, so the node list is not changed while it is
			// being iterated.
			rowsToDelete.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// The ContentTable's existing content is replaced completely: each child that implements
		// ISDLayoutGenerator and returns a non-empty layout becomes its own row and cell, in child
		// order.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTableXPath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");

			XmlNode contentNode = (XmlNode)layoutRoot.SelectSingleNode(contentTableXPath.Expression);
			if (contentNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();

			foreach (BaseDesignerNode n in this.Children)
			{
				if (!(n is ISDLayoutGenerator))
				{
					continue;
				}

				string layout = ((ISDLayoutGenerator)n).GetLayout(s, layoutRoot);
				if (!string.IsNullOrEmpty(layout))
				{
					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.BeginTableCell());

					sb.Append(layout);

					sb.Append(SDLayoutHelper.EndTableCell());
					sb.Append(SDLayoutHelper.EndTableRow());
				}
			}

			contentNode.InnerXml = sb.ToString();
			// Row heights are set from the grid scroll heights first;
			// UpdateRowStylePropertyForFullScreenItems then sets rows that hold full-screen items
			// to "100%".
			SDLayoutHelper.FixRowHeightProperties(contentNode, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(contentNode);
			ReplaceNode(contentTableXPath, contentNode, layoutRoot);
		}

		// Maps each grid's control name to its scroll height, skipping empty and "100%" heights,
		// which are handled as full screen. ToDictionary throws if two grids share a control name.
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			return GetGridNodes()
					.Where(grid => !String.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
					.ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
		}

		// When level 1 actions are generated in the layout itself, the FloatingActionsTable is
		// removed. Otherwise its content is replaced by one row per level 1 action not already in
		// a toolbar, which leaves it empty when there are none.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			XmlNode floatingActionsNode = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsNode != null)
				{
					floatingActionsNode.ParentNode.RemoveChild(floatingActionsNode);
				}

				return;
			}
			
			StringBuilder buttonsLayout = new StringBuilder();

			foreach (ActionNode action in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (action.IsIncludedInToolbar())
					continue;

				buttonsLayout.Append(SDLayoutHelper.BeginTableRow());
				buttonsLayout.Append(SDLayoutHelper.BeginTableCell());

				buttonsLayout.Append(action.GetLayoutForButtonAction(layoutRoot));

				buttonsLayout.Append(SDLayoutHelper.EndTableCell());
				buttonsLayout.Append(SDLayoutHelper.EndTableRow());
			}
			
			// Without a FloatingActionsTable the built buttons are discarded.
			if (floatingActionsNode != null)
			{
				floatingActionsNode.InnerXml = buttonsLayout.ToString();
			}
		}

		// Only the first ControlsDefinitionsTable found is removed.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			var controlDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionsTable != null)
			{
				controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
			}
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		// Full-screen grids are those with ScrollHeight "100%", given by control name to match
		// grid controlName attributes.
		private IEnumerable<string> GetFullscreenGrids()
		{
			return GetGridNodes().Where((g) => g.ScrollHeight == "100%")
								 .Select((grid) => (string)grid.GetControlNameFromId("Grid"));
		}

		// The "&" prefix matches the form of data elements' attribute values, so an embedded page
		// variable named Page1 is compared as "&Page1".
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			return SelectElements("//EmbeddedPage").Select((n) => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns whether the subtree holds a full-screen item: a listed full-screen grid, a data
		// element bound to an embedded page variable, or any tab. For a table, each child row
		// whose subtree returns true gets rowHeight "100%"; other rows get "pd" only when they
		// have no rowHeight, so existing heights are kept.
		bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			if (node.Name == "grid")
			{
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}

			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				// Every child is visited before Any is evaluated, so all nested tables are updated
				// even after a true result.
				bool[] properties = new bool[node.ChildNodes.Count];

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode rowNode = node.ChildNodes.Item(i);
					properties[i] = UpdateRowStylePropertyForFullScreenItems(rowNode, embeddedPagesVariableNames, fullscreenGrids);

					if (rowNode.Attributes["rowHeight"] == null || properties[i])
					{
						rowNode.Attributes.Append(rowNode.OwnerDocument.CreateAttribute("rowHeight"));
						rowNode.Attributes["rowHeight"].Value = properties[i] ? "100%" : "pd";
					}
				}

				return properties.Any(b => b);
			}

			bool result = false;

			if (node.Name == "tab")
			{
				result = true;
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				// Using |= instead of a short-circuit test makes the recursion reach every child,
				// so nested tables further on are still updated.
				result |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
			}

			return result;
		}

		// Throws when LayoutObject is unset or does not resolve to an SDPanel in the model;
		// otherwise returns the panel element serialized under a "detail" root.
		XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObjectReference = LayoutObject;
			if (layoutObjectReference == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			SDPanel layoutObjectRef = layoutObjectReference.GetKBObject(kBModel) as SDPanel;
			if (layoutObjectRef == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument xmlDocument = new XmlDocument();
			XmlElement rootNode = (XmlElement)xmlDocument.CreateElement("detail");

			layoutObjectRef.PatternPart.PanelElement.ToXml(rootNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Designer);
			xmlDocument.AppendChild(rootNode);
			return xmlDocument;
		}

		#region Multiple layouts: Navigation methods for secondary layouts

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}
		// The null check and lock give one lazy serialization of this panel's own layouts per
		// cache lifetime; the second check inside the lock stops a second thread from serializing
		// again.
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
					SDPanel layoutInitial = FormDesignerPart.KBObject as SDPanel;
					XmlDocument xml = new XmlDocument();
					XmlElement rootNode = (XmlElement)xml.CreateElement("detail");
					layoutInitial.PatternPart.PanelElement.ToXml(rootNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Designer);
					xml.AppendChild(rootNode);
					currentLayouts = xml;
				}
			}
		}

		// A layout matches when both its Platform and Orientation attributes equal those of the
		// given node, where a missing attribute counts as null; for example, two layouts with
		// neither attribute match. The first match is returned, or null when none matches.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string platform = layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value;
			string orientation = layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value;

			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string xmlPlatform = layout.Attributes["Platform"] == null ? null : layout.Attributes["Platform"].Value;
				string xmlOrientation = layout.Attributes["Orientation"] == null ? null : layout.Attributes["Orientation"].Value;
				if (xmlPlatform == platform && xmlOrientation == orientation)
					return layout;
			}
			return null;
		}
		#endregion

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			var stringBuilder = new StringBuilder();

			stringBuilder.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(stringBuilder, "ClientStart", true);

			// The user section markers are written with nothing between them.
			var helper = new UserMethodGeneratorHelper("ClientStart");
			stringBuilder.AppendLine(helper.GetUserSectionStart());

			stringBuilder.AppendLine(helper.GetUserSectionEnd());
			stringBuilder.AppendLine("EndComposite");

			return stringBuilder.ToString();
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

		// Inherited Refresh code and an empty user section come first, then a call to the
		// UserRefresh subroutine under its event name.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			var stringBuilder = new StringBuilder();

			AppendDynamicLayoutStandardCode(stringBuilder, "Refresh", false);

			var helper = new UserMethodGeneratorHelper("Refresh");
			stringBuilder.AppendLine(helper.GetUserSectionStart());

			stringBuilder.AppendLine(helper.GetUserSectionEnd());

			stringBuilder.AppendLine($"Do {GetEventNameFromId("UserRefresh")}");

			return stringBuilder.ToString();
		}

		// Built the same way as Refresh, but ending with a call to the UserStart subroutine.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			var stringBuilder = new StringBuilder();

			AppendDynamicLayoutStandardCode(stringBuilder, "Start", false);

			var helper = new UserMethodGeneratorHelper("Start");
			stringBuilder.AppendLine(helper.GetUserSectionStart());

			stringBuilder.AppendLine(helper.GetUserSectionEnd());

			stringBuilder.AppendLine($"Do {GetEventNameFromId("UserStart")}");

			return stringBuilder.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// For every LayoutContentNode under this node, its code for eventId is wrapped in begin
		// and end comment lines that name its dynamic layout; code that is empty or only
		// whitespace after stripping adds nothing.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			const string compositePatternReplacement = "";
			const string dynamicLayoutCommentBeginPattern = "//+ Code inherited form layout {0} start";
			const string dynamicLayoutCommentEndPattern = "//- Code inherited form layout {0} end";

			foreach (var layoutContent in this.SelectElements(".//LayoutContent"))
			{
				if (!(layoutContent is LayoutContentNode))
				{
					continue;
				}

				LayoutContentNode layout = (LayoutContentNode)layoutContent;
				string code = layout.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && !String.IsNullOrEmpty(code))
				{
					// EndComposite is removed first because removing "Composite" first would leave
					// a stray "End". Matching is case-insensitive and also hits these words inside
					// longer ones.
					code = Regex.Replace(code, "EndComposite", compositePatternReplacement, RegexOptions.IgnoreCase);
					code = Regex.Replace(code, "Composite", compositePatternReplacement, RegexOptions.IgnoreCase);
				}

				if (!String.IsNullOrWhiteSpace(code))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format(dynamicLayoutCommentBeginPattern, layout.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format(dynamicLayoutCommentEndPattern, layout.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// Gets the collection of variables.
		/// </summary>
		/// <param name="varPart">The var part.</param>
		/// <returns>
		/// The collection of variables.
		/// </returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// An iterator, so the grid and action checks run only when the result is enumerated.
			var kbModel = varPart.Model;

			// The two activity list variables are always yielded; the groups below depend on the
			// grids and actions present.
			var variableActivityList = new Variable(varPart);
			DataType.ParseInto(kbModel, "K2BActivityList", variableActivityList);
			yield return new FormVariable(variableActivityList, "ActivityList");

			var variableActivityListItem = new Variable(varPart);
			DataType.ParseInto(kbModel, "K2BActivityList.K2BActivityListItem", variableActivityListItem);
			yield return new FormVariable(variableActivityListItem, "ActivityListItem");

			// If any grid needs paging, numeric start and count variables of length 10 are added,
			// once for all grids.
			if (this.GetGridNodes().Any(grid => grid.RequiresPagingVariables()))
			{
				var variableStart = new Variable(varPart);
				variableStart.Type = eDBType.NUMERIC;
				variableStart.Length = 10;
				yield return new FormVariable(variableStart, "start");

				var variableCount = new Variable(varPart);
				variableCount.Type = eDBType.NUMERIC;
				variableCount.Length = 10;
				yield return new FormVariable(variableCount, "count");
			}

			// Search needs a 1000-character text variable and a numeric field selector of length
			// 10, again shared by all grids.
			if (this.GetGridNodes().Any(grid => grid.RequiresSearchVariables()))
			{
				var variableSearchText = new Variable(varPart);
				variableSearchText.Type = eDBType.CHARACTER;
				variableSearchText.Length = 1000;
				yield return new FormVariable(variableSearchText, "SearchText");

				var variableSearchField = new Variable(varPart);
				variableSearchField.Type = eDBType.NUMERIC;
				variableSearchField.Length = 10;
				yield return new FormVariable(variableSearchField, "SearchField");
			}

			// Conditional confirm actions share one message variable of length 100 and two boolean
			// flags for the request and the user's answer.
			if (ContainsConfirmActions())
			{
				var variableConfirmMessage = new Variable(varPart);
				variableConfirmMessage.Type = eDBType.CHARACTER;
				variableConfirmMessage.Length = 100;
				yield return new FormVariable(variableConfirmMessage, "ConfirmMessage");

				var variableConfirmationShow = new Variable(varPart);
				variableConfirmationShow.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variableConfirmationShow, "ConfirmationRequired");

				var variableConfirmResponse = new Variable(varPart);
				variableConfirmResponse.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variableConfirmResponse, "ConfirmResponse");
			}
		}

		/// <summary>
		/// Contains conditional confirm actions?
		/// </summary>
		private bool ContainsConfirmActions()
		{
			return !SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}

		// Matches both free-style and layout grids; each match is cast with "as", so one that is
		// not a BaseGridNode comes through as null.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select((g) => g as BaseGridNode);
		}

		#region Help

		/// <summary>
		/// Gets the help id for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20913;
		}

		#endregion

		// Takes object parameters and casts them to XPathExpression and XmlNode. The first node
		// matched by the expression is swapped for newNode in its parent, so the expression must
		// match a node that has a parent.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
