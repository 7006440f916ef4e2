/*
 * Builds the final layout XML and the generated event code for an SD panel designer root node.
 * GetLayout serializes the chosen layout object to XML and fills each of its layout elements in a
 * fixed order: child content, on-demand filter dialogs, floating action buttons, toolbars, then
 * cleanup. After that it appends grid data. The cached XML of the panel's own current layouts is
 * shared state, built on first use by GetCurrentLayoutFromXML and cleared at the start and end of
 * each GetLayout call. The Generate*Event methods and GetVariables produce the events and
 * variables that the class attributes declare. Their output depends on which grids, actions and
 * layout contents the node tree holds.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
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
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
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
	// Declares the variables, one invisible table control and five events or subroutines for this
	// node. Each MethodDef id has a matching BaseDesignerNodeMethodImplementer method below, and
	// GetVariables builds most of the declared variables only when the node tree needs them.
	[ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotOverWritable, "ConfirmationRequired", true)]
	[ObjectDesigner.Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotOverWritable, "ConfirmMessage", true)]
	[ObjectDesigner.Generator.VariableDef("ActivityList", VariableVisibilityType_Enum.NotOverWritable, "ActivityList", true)]
	[ObjectDesigner.Generator.VariableDef("ActivityListItem", VariableVisibilityType_Enum.NotOverWritable, "ActivityListItem", true)]
	[ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "TableConditionalConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.NotOverWritable, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.NotOverWritable, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.NotOverWritable, "Refresh", false)]
	[ObjectDesigner.Interop.NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ObjectDesigner.Generator.VariableDef("SearchField", VariableVisibilityType_Enum.NotOverWritable, "SearchField", true)]
	[ObjectDesigner.Generator.VariableDef("count", VariableVisibilityType_Enum.NotOverWritable, "count", true)]
	[ObjectDesigner.Generator.VariableDef("OrderBy", VariableVisibilityType_Enum.NotOverWritable, "OrderedBy", true)]
	[ObjectDesigner.Generator.VariableDef("SearchText", VariableVisibilityType_Enum.NotOverWritable, "SearchText", true)]
	[ObjectDesigner.Generator.VariableDef("start", VariableVisibilityType_Enum.NotOverWritable, "start", true)]
	[ObjectDesigner.Generator.VariableDef("ConfirmResponse", VariableVisibilityType_Enum.NotOverWritable, "ConfirmResponse", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// When Title is empty, the base caption is shown, so an untitled panel still has a
				// visible caption.
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}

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

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Only LayoutObject has a resolver: its default is read from the designer settings.
			// Any other property name is a configuration error and throws with the property name
			// and this node's path.
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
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

		public string GetLayout()
		{
			// The cache is cleared first so that child generators calling GetCurrentLayoutFromXML
			// during this pass reload the panel's current XML rather than reusing a copy from an
			// earlier call.
			ClearCurrentLayoutCache();

			// Iterate through all the layouts for the object
			XmlDocument layoutDataDoc = GetLayoutObjectXML(this.FormDesignerPart.Model);

			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// Each layout element, such as one per platform or orientation, is sized and filled
			// independently.
			foreach (XmlNode layoutData in layoutDataDoc.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(layoutData);

				UpdateLayoutContent(layoutData, s);
			}

			StringBuilder layoutText = new StringBuilder();
			// Only the children of the root detail element are returned, so the wrapper element is
			// not part of the result. Grid data is appended as text after the layout markup.
			layoutText.Append(layoutDataDoc.DocumentElement.InnerXml);

			foreach (var gridData in GetGridNodes())
			{
				gridData.AppendGridData(layoutText);
			}

			// Clearing again drops the cached XML once generation ends, so a later call does not
			// work from stale content.
			ClearCurrentLayoutCache();

			return layoutText.ToString();
		}

		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// An explicit formClass on the layout's table takes precedence over the platform size.
			string formClassValue = layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;

			switch (formClassValue)
			{
				case "Small": return LayoutSize.Small;
				case "Medium": return LayoutSize.Medium;
				case "Large": return LayoutSize.Large;
				case "ExtraSmall": return LayoutSize.ExtraSmall;
			}

			// Without a recognized formClass, the platform size maps one step down: Small gives
			// ExtraSmall, Medium gives Small and Large gives Medium. For example, a layout without
			// formClass on a platform sized "Medium" yields LayoutSize.Small. Any other value
			// falls through to ExtraSmall.
			string platformSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

			switch (platformSize)
			{
				case "Small": return LayoutSize.ExtraSmall;
				case "Medium": return LayoutSize.Small;
				case "Large": return LayoutSize.Medium;
			}

			return LayoutSize.ExtraSmall;
		}

		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Row cleanup runs last, so it sees the rows left empty by all the earlier steps.
			GenerateSDPanelContent(layoutRoot, s);

			GenerateDialogs(layoutRoot, s);

			GenerateFloatingActionButtonsIfNecessary(layoutRoot);

			GenerateActionBars(layoutRoot, s);

			RemoveControlDefinitionsFromLayout(layoutRoot);

			CleanupEmptyRows(layoutRoot);
		}

		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression nodeToReplaceXPathExpresison = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");

			// The compiled expression is only used for its text. A template without a
			// MainContainer table cannot host dialogs, so this is treated as an error.
			XmlNode mainContainer = layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			if (mainContainer == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Only filters shown on demand become dialogs. Each filter's layout is parsed on its
			// own and imported, because nodes from another XmlDocument cannot be appended
			// directly.
			foreach (FiltersNode filters in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument auxDoc = new XmlDocument();
				auxDoc.LoadXml(filters.GetLayout(s, layoutRoot));

				XmlNode xmlDialog = mainContainer.OwnerDocument.ImportNode(auxDoc.DocumentElement, deep: true);

				// AppendChild moves the node out of xmlDialog, so FirstChild advances each pass.
				// Only the children are moved into MainContainer; the imported wrapper element is
				// dropped.
				while (xmlDialog.FirstChild != null)
				{
					mainContainer.AppendChild(xmlDialog.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only actions nodes rendered as a toolbar add an action bar. Each one is appended
			// whole as a new child of the layout root.
			foreach (var actionsNode in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				XmlDocument auxDoc = new XmlDocument();
				auxDoc.LoadXml(actionsNode.GetLayout(s, layoutRoot));

				XmlNode actionBarXmlNode = layoutRoot.OwnerDocument.ImportNode(auxDoc.DocumentElement, deep: true);

				layoutRoot.AppendChild(actionBarXmlNode);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// At most one search action is added: the first grid that requires it supplies the
			// button, even if several grids need search.
			BaseGridNode gridNodeWithSearch = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

			if (gridNodeWithSearch == null)
			{
				return;
			}

			// The search button joins the first existing action bar, in document order. If there
			// is none, an empty actionBar element is created for it.
			XmlNode actionBarXmlNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

			if (actionBarXmlNode == null)
			{
				actionBarXmlNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBarXmlNode);
			}

			XmlDocument auxDoc = new XmlDocument();
			auxDoc.LoadXml(gridNodeWithSearch.GetSearchButtonLayout(layoutRoot, s));

			XmlNode searchActionXmlNode = layoutRoot.OwnerDocument.ImportNode(auxDoc.DocumentElement, deep: true);

			actionBarXmlNode.AppendChild(searchActionXmlNode);
		}

		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var deletableRows = new List<XmlNode>();

			// A row survives if any descendant is something other than row, cell or table, meaning
			// real content. If it holds only structure, it is deleted when it has no tables or
			// when none of its tables has a controlName. For example, row > cell > table (no
			// controlName) > row > cell is deleted.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (tables.Count == 0)
				{
					deletableRows.Add(row);

					continue;
				}

				if (!tables.All(table => table.Attributes["controlName"] == null))
				{
					continue;
				}

				deletableRows.Add(row);
			}

			// Rows are collected during the scan and removed afterwards, so the selected node list
			// is not changed while it is being walked.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			// The ContentTable of the template is required. Its existing children are discarded
			// and rebuilt from this node's children below.
			var nodeToReplaceXPathExpresison = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			var mainContainer = layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			if (mainContainer == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			var strb = new StringBuilder();

			foreach (BaseDesignerNode n in Children)
			{
				string partialLayout = null;
				// Children that are not layout generators, or that return empty markup, add no
				// row. Each of the others gets its own single-cell row, in child order.
				if (n is ISDLayoutGenerator layoutGenerator)
				{
					partialLayout = layoutGenerator.GetLayout(s, layoutRoot);
				}

				if (string.IsNullOrEmpty(partialLayout))
				{
					continue;
				}

				strb.Append(SDLayoutHelper.BeginTableRow());
				strb.Append(SDLayoutHelper.BeginTableCell());
				strb.Append(partialLayout);
				strb.Append(SDLayoutHelper.EndTableCell());
				strb.Append(SDLayoutHelper.EndTableRow());
			}

			mainContainer.InnerXml = strb.ToString();
			// Row heights are fixed first. Full-screen items are then marked so that grids,
			// embedded pages and tabs get a "100%" row height.
			SDLayoutHelper.FixRowHeightProperties(mainContainer);

			UpdateRowStylePropertyForFullScreenItems(mainContainer);

			this.ReplaceNode(nodeToReplaceXPathExpresison, mainContainer, layoutRoot);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			// When level-1 actions are generated in the layout itself, the floating table is
			// removed entirely rather than left empty.
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTable != null)
				{
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				}

				return;
			}

			StringBuilder strFloatingActionButtons = new StringBuilder();

			foreach (ActionNode a in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				// Level-1 actions already in a toolbar are skipped, so one action does not appear
				// both as a floating button and in a toolbar.
				if (a.IsIncludedInToolbar())
				{
					continue;
				}

				strFloatingActionButtons.Append(SDLayoutHelper.BeginTableRow());
				strFloatingActionButtons.Append(SDLayoutHelper.BeginTableCell());
				strFloatingActionButtons.Append(a.GetLayoutForButtonAction(layoutRoot));
				strFloatingActionButtons.Append(SDLayoutHelper.EndTableCell());
				strFloatingActionButtons.Append(SDLayoutHelper.EndTableRow());
			}

			// The buttons are written only if the template has a FloatingActionsTable. Otherwise
			// the built markup is discarded.
			if (floatingActionsTable != null)
			{
				floatingActionsTable.InnerXml = strFloatingActionButtons.ToString();
			}
		}

		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			// The control definitions table is removed from the final output when the template has
			// one.
			XmlNode controlsDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

			if (controlsDefinitionsTable != null)
			{
				controlsDefinitionsTable.ParentNode.RemoveChild(controlsDefinitionsTable);
			}
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Names are prefixed with "&" so they compare equal to the attribute values of data
			// elements bound to embedded page variables.
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the subtree holds something that should take the full remaining
		// height. That means a grid, a data element bound to an embedded page variable, or a tab.
		// The method also sets rowHeight on the direct children of every table it walks.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid") //if it's a grid, keep proportion for black height
			{
				return true;
			}

			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null
				&& embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				var bFullScreenChild = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					bFullScreenChild[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
					// A child that is full-screen is forced to "100%", and one with no rowHeight
					// gets "pd". An existing rowHeight on a non-full-screen child is kept. For
					// example, in a table with a grid row and an unmarked text row, the grid row
					// gets "100%", the text row gets "pd", and the table reports true.
					if (childNode.Attributes["rowHeight"] == null || bFullScreenChild[i])
					{
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = bFullScreenChild[i] ? "100%" : "pd";
					}
				}
				return bFullScreenChild.Any(b => b);
			}

			bool bFullScreenChild1 = false;
			// A tab counts as full-screen even with no full-screen content, and its children are
			// still walked so that their tables get updated.
			if (node.Name == "tab")
				bFullScreenChild1 = true;
			foreach (XmlNode child in node.ChildNodes)
			{
				bFullScreenChild1 |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
			}
			return bFullScreenChild1;
		}

		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			// The layout comes from the referenced layout object, not from this panel. A missing
			// reference and a reference that does not resolve to an SDPanel both raise the same
			// error.
			KBObjectReference layoutObject = this.LayoutObject;

			if (layoutObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			var panel = layoutObject.GetKBObject(kBModel) as SDPanel;
			if (panel == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument document = new XmlDocument();
			XmlElement serializedItem = document.CreateElement("detail");
			// The panel element is serialized under a new detail root, so "//layout" queries run
			// against that document.
			panel.PatternPart.PanelElement.ToXml(serializedItem, SerializationFormat.IncludeEEEnvironment);
			document.AppendChild(serializedItem);

			return document;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		private void LoadCurrentLayouts()
		{
			if (currentLayouts == null)
			{
				// Double-checked locking: the second null test stops two threads that both saw
				// null from building the document twice.
				lock (this)
				{
					if (currentLayouts == null)
					{
						// Unlike GetLayoutObjectXML, this serializes the designer's own panel,
						// holding the layouts it currently has.
						SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
						XmlDocument document = new XmlDocument();
						XmlElement serializedItem = document.CreateElement("detail");
						sdPanel.PatternPart.PanelElement.ToXml(serializedItem, SerializationFormat.IncludeEEEnvironment);
						document.AppendChild(serializedItem);

						currentLayouts = document;
					}
				}
			}
		}

		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			// A layout matches only when both Platform and Orientation are equal, and a missing
			// attribute matches only a missing attribute (null equals null). The first match in
			// document order is returned, or null if none matches.
			string platform = layoutToFind.Attributes["Platform"] != null ? layoutToFind.Attributes["Platform"].Value.ToString() : null;
			string orientation = layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value.ToString() : null;

			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				if (platform != (layout.Attributes["Platform"] != null ? layout.Attributes["Platform"].Value.ToString() : null))
				{
					continue;
				}

				if (orientation != (layout.Attributes["Orientation"] != null ? layout.Attributes["Orientation"].Value.ToString() : null))
				{
					continue;
				}

				return layout;
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder strb = new StringBuilder();

			// ClientStart is wrapped in one Composite block. Layout code is stripped of its own
			// markers so that it is not nested in a second block.
			strb.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(strb, "ClientStart", removeCompositeMarker: true);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");

			strb.AppendLine(helper.GetUserSectionStart());
			strb.AppendLine(helper.GetUserSectionEnd());

			strb.AppendLine("EndComposite");

			return strb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// UserStart and UserRefresh are generated with empty bodies. Start and Refresh call
			// them after their user sections.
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
			StringBuilder strb = new StringBuilder();

			// Refresh output is the inherited layout code, then an empty user section, then a Do
			// call to the generated name of the UserRefresh subroutine. Start follows the same
			// order with UserStart.
			AppendDynamicLayoutStandardCode(strb, "Refresh", removeCompositeMarker: false);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");

			strb.AppendLine(helper.GetUserSectionStart());
			strb.AppendLine(helper.GetUserSectionEnd());

			strb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

			return strb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder strb = new StringBuilder();

			AppendDynamicLayoutStandardCode(strb, "Start", removeCompositeMarker: false);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");

			strb.AppendLine(helper.GetUserSectionStart());
			strb.AppendLine(helper.GetUserSectionEnd());

			strb.AppendLine("Do " + GetEventNameFromId("UserStart"));

			return strb.ToString();
		}

		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			// No generated method takes parameters, and parameters written by the user are not
			// kept.
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode node in this.SelectElements(".//LayoutContent"))
			{
				// Matches that are not LayoutContentNode instances are skipped.
				if (!(node is LayoutContentNode layoutContentNode))
				{
					continue;
				}

				string standardMethodSource = layoutContentNode.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && !string.IsNullOrEmpty(standardMethodSource))
				{
					// EndComposite is removed before Composite. In the other order, "EndComposite"
					// would leave a stray "End" behind. Matching ignores case.
					standardMethodSource = Regex.Replace(standardMethodSource, "EndComposite", "", RegexOptions.IgnoreCase);
					standardMethodSource = Regex.Replace(standardMethodSource, "Composite", "", RegexOptions.IgnoreCase);
				}

				if (string.IsNullOrEmpty(standardMethodSource))
				{
					continue;
				}

				// Code that is only whitespace is dropped too, so no empty inherited block is
				// emitted.
				if (string.IsNullOrEmpty(standardMethodSource.Trim()))
				{
					continue;
				}

				sb.AppendLine();
				// Each layout's code is framed by start and end marker comments naming the dynamic
				// layout it came from.
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(standardMethodSource);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Both activity list variables are always produced. Their types are parsed from the
			// named data type, and the item type is given as a qualified name.
			Variable activityList = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityList);
			yield return new FormVariable(activityList, "ActivityList");

			Variable activityListItem = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItem);
			yield return new FormVariable(activityListItem, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = GetGridNodes();

			// Paging variables are produced only if some grid needs paging, and search variables
			// only if some grid needs search. Each Any call re-runs the element selection.
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 }, "start");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 }, "count");
			}

			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR, Length = 1000 }, "SearchText");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 }, "SearchField");
			}

			// The three confirmation variables are needed only when at least one action uses
			// conditional confirmation.
			if (ContainsConfirmActions())
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR, Length = 100 }, "ConfirmMessage");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "ConfirmationRequired");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			return !Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements("//Action[@Confirm=\"Conditional\"]"));
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both free-style and layout grids are selected, each cast to BaseGridNode.
			return from g in this.SelectElements("//FreeStyleGrid | //LayoutGrid")
				   select g as BaseGridNode;
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			// This overload takes object arguments and casts them. Passing anything other than an
			// XPathExpression and XmlNodes throws InvalidCastException. The node to replace is
			// looked up by the expression's text and swapped within its parent.
			XmlNode nodeToBeReplaced = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToBeReplaced.ParentNode.ReplaceChild((XmlNode)newNode, nodeToBeReplaced);
		}

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToBeReplaced = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToBeReplaced.ParentNode.ReplaceChild(newNode, nodeToBeReplaced);
		}
	}
}
