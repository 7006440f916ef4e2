/*
 * Turns this designer root node into a generated SD panel: layout XML, event source and form
 * variables. GetLayout serializes the panel referenced by LayoutObject into a "detail" document.
 * For each layout element it fills ContentTable from the child generators, moves on-demand filter
 * dialogs into MainContainer, fills or drops the floating action table, and appends toolbar action
 * bars and a search action. It then strips the controls definition table and empty rows. The
 * currentLayouts cache is cleared at both ends of GetLayout and lazily refilled by
 * GetCurrentLayoutFromXML from the designed panel itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Parts;
using Artech.Common.Extensions;
using Artech.Common.Helpers.Logging;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Editors.Defaults;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.MasterPages;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// These definitions declare the events, controls and variables this node contributes; every
	// MethodDef id has a matching BaseDesignerNodeMethodImplementer below, and most VariableDef
	// ids match names yielded by GetVariables.
	[MethodDef( "UserStart", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_Start'" ),
		MethodDef( "UserRefresh", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_Refresh'" ),
		ControlDef( "TableConditionalConfirm", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Public, "TableConditionalConfirm" ),
		VariableDef( "ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse" ),
		VariableDef( "ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage" ),
		VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField"),
		VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList"),
		VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem"),
		VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired"),
		VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText"),
		
		MethodDef( "Start", MethodType_Enum.EventStart, MethodVisibilityType_Enum.Protected, "Start" ), 
		MethodDef("ClientStart", MethodType_Enum.EventStart, MethodVisibilityType_Enum.Protected, "ClientStart"), 
		MethodDef( "Refresh", MethodType_Enum.EventStart, MethodVisibilityType_Enum.Protected, "Refresh" ),
		VariableDef("start", VariableVisibilityType_Enum.Public, "start"),
		VariableDef("count", VariableVisibilityType_Enum.Public, "count"),
		VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy"), 
				
        NodeDefinition( "SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title" )]
	public partial class SDForm : BaseDesignerRootNode, 
		IVariablesGenerator,
		IMethodsGenerator,
		INodeGetDefaultValue,
		ISDRootLayoutGenerator,
		IGetCommands
	{
		#region Properties
		public override string InternalCaption 
		{
			// Falls back to the base caption when Title is null or empty, so an untitled panel
			// still shows a caption.
			get { return  string.IsNullOrEmpty(Title) ? base.InternalCaption : this.Title; }
		}

		[NodePropertyDefinition,
		DefaultValue( "" )]
		public string Title
		{
			get { return GetPropertyValue<string>( "Title" ); }
			set { SetPropertyValue( "Title", value ); }
		}
		
		// The default for this reference is supplied through GetDefaultValue, which reads it from
		// the designer settings.
		[NodePropertyDefinition,		
		KBObjectReferenceSettings( typeof( Patterns.WorkWithDevices.Objects.SDPanel ) ),
		BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>( "LayoutObject" ); }
			set { SetPropertyValue( "LayoutObject", value ); }
		}

	    #endregion 

        #region INodeGetDefaultValue
        // Only "LayoutObject" has a default, read from SDPanelDesignerSettings; the comparison is
        // ordinal and case-sensitive, and any other property name throws, so giving another
        // property a default resolver needs a new branch here.
        public bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
        {
			if (string.Equals(propertyName, "LayoutObject"))
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion


		#region Commands.IGetCommands

		// Yields fresh command instances on every enumeration, in this fixed order: grids from
		// transaction, data provider and SDT, then attributes from the same three sources.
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

		#region ISDRootLayoutGenerator
		public string GetLayout()
		{
			// Dropping the cache first means layouts loaded during an earlier generation are never
			// reused; the second clear at the end releases the parsed copy.
			ClearCurrentLayoutCache();
			XmlDocument xmlDocument = GetLayoutObjectXML(FormDesignerPart.Model);
			(FormDesignerPart.KBObject as Patterns.WorkWithDevices.Objects.SDPanel).SetPropertyValue("description", this.Title);
			// The absolute path selects every layout element in the document, one per platform or
			// size variant.
			var layouts = xmlDocument.SelectNodes("//layout");

			foreach (XmlNode layout in layouts)
			{
				LayoutSize layoutSize = GetLayoutSizeFromLayout(layout);
				UpdateLayoutContent(layout, layoutSize);
			}

			StringBuilder result = new StringBuilder();
			// Only the inner XML is returned, so the surrounding "detail" wrapper is not part of
			// the output; each grid's data is appended after all layouts.
			result.Append(xmlDocument.DocumentElement.InnerXml);

			foreach (var g in GetGridNodes())
				g.AppendGridData(result);
			ClearCurrentLayoutCache();

			return result.ToString();
		}

		// Maps the formClass of the layout's direct table child to a size. Unknown classes fall
		// back to the platform settings size shifted one step down: platform "Large" gives Medium,
		// "Medium" gives Small, "Small" and anything else give ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string sizeName = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
			switch (sizeName)
			{
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "Large":
					return LayoutSize.Large;
				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
				default:
					sizeName = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;

					if (sizeName == "Small")
						return LayoutSize.ExtraSmall;
					if (sizeName == "Medium")
						return LayoutSize.Small;
					if (sizeName == "Large")
						return LayoutSize.Medium;

					// default value
					return LayoutSize.ExtraSmall;
			}
		}

		// Order matters: content and dialogs are built first, then actions. The controls
		// definition table is removed next, and empty-row cleanup runs last so rows emptied by the
		// earlier steps are also removed.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);

			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);

			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			// The compiled expression is used only for its Expression string; dialogs cannot be
			// placed without MainContainer, hence the exception.
			var mainContainerXPath = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");

			//if for some reason the layout does not contain the MainContainer table an exception is thrown
			XmlNode mainContainerNode = layoutRoot.SelectSingleNode(mainContainerXPath.Expression);
			if (mainContainerNode == null)
			{
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Only filter nodes with VisualizationMode OnDemand become dialogs. Each dialog layout
			// is parsed as its own document and imported; only the root's children are moved, and
			// the wrapper root itself is discarded.
			foreach (var dialog in SelectElements<Nodes.FiltersNode>(@"//Filters[@VisualizationMode='OnDemand']"))
			{
				string dialogLayout = dialog.GetLayout(s, layoutRoot);
				XmlDocument dialogLayoutDocument = new XmlDocument();
				dialogLayoutDocument.LoadXml(dialogLayout);
				var newNode = mainContainerNode.OwnerDocument.ImportNode(dialogLayoutDocument.DocumentElement, true);
				// AppendChild moves the node out of newNode, so FirstChild advances on each pass
				// and the loop ends when all children are moved.
				while (newNode.FirstChild != null)
					mainContainerNode.AppendChild(newNode.FirstChild); // move imported children into the Main Container
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only direct ActionsNode children rendered as Toolbar are used; unlike dialogs, each
			// result is appended whole, keeping its actionBar root.
			foreach (var set in this.GetChildrenByType<ActionsNode>().Where(actions => actions.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionBarLayout = set.GetLayout(s, layoutRoot);
				XmlDocument actionBarDocument = new XmlDocument();
				actionBarDocument.LoadXml(actionBarLayout);
				var newNode = layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);
				layoutRoot.AppendChild(newNode); // import <actionBar> tag
			}

			// Runs after the toolbars are appended so the search button can join the first
			// actionBar they produced.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that requires a search action gets a button; later searchable
			// grids add none.
			var searchableGrid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (searchableGrid == null)
				return;

			// The parentheses make [1] pick the first actionBar in document order under this
			// layout, not the first child of each parent.
			var actionBarNodeXPath = @"(.//actionBar)[1]";

			XmlNode actionBarNode = layoutRoot.SelectSingleNode(actionBarNodeXPath);

			if (actionBarNode == null)
			{
				// With no toolbar present, an empty actionBar is created to hold the search
				// button.
				actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBarNode);
			}

			XmlDocument actionBarDocument = new XmlDocument();
			string actionBarLayout = searchableGrid.GetSearchButtonLayout(layoutRoot, s);
			actionBarDocument.LoadXml(actionBarLayout);
			XmlNode newNode = layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);
			actionBarNode.AppendChild(newNode);
		}

		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> rowsToBeDeleted = new List<XmlNode>();
			// With the leading // the query is evaluated from the document root, so it covers
			// every row in the owning document.
			XmlNodeList childNodes = layoutRoot.SelectNodes("//row");

			foreach (XmlNode row in childNodes)
			{
				// A row qualifies only when its descendants are just rows, cells and tables.
				// Example: row>cell>table without controlName is deleted; row>cell>table
				// controlName="X" is kept.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
				{
					List<XmlNode> childTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					if (childTables.IsEmpty() || childTables.All(table => table.Attributes["controlName"] == null))
					{
						rowsToBeDeleted.Add(row);
					}
				}
			}
			// Deletion is deferred until the scan ends so the node list being iterated is not
			// modified while it is read.
			rowsToBeDeleted.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Each child that implements ISDLayoutGenerator and returns non-empty markup becomes its
		// own single-cell row, in child order. The table's previous inner XML is overwritten
		// wholesale.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			var nodeToReplaceXPathExpresison = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode table = layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			//if for some reason the layout does not contain the content table an exception is thrown
			if (table == null)
			{
			    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sbContentTableLines = new StringBuilder();

			foreach (var child in Children)
			{
				ISDLayoutGenerator layoutGenerator = child as ISDLayoutGenerator;
				if (layoutGenerator == null)
					continue;

				string cellContent = layoutGenerator.GetLayout(s, layoutRoot);
				if (string.IsNullOrEmpty(cellContent))
					continue;

				sbContentTableLines.Append(SDLayoutHelper.BeginTableRow());
				sbContentTableLines.Append(SDLayoutHelper.BeginTableCell());
				sbContentTableLines.Append(cellContent);
				sbContentTableLines.Append(SDLayoutHelper.EndTableCell());
				sbContentTableLines.Append(SDLayoutHelper.EndTableRow());
			}

			table.InnerXml = sbContentTableLines.ToString();

			// Row heights are fixed first from the explicit scroll-height map; full-screen rows
			// are then set to 100% by the recursive pass.
			SDLayoutHelper.FixRowHeightProperties(table, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(table);
			ReplaceNode(nodeToReplaceXPathExpresison, table, layoutRoot);
		}
		#endregion

	    // Maps each grid's control name to its ScrollHeight, skipping empty values and "100%",
	    // which GetFullscreenGrids handles; ToDictionary throws if two grids share a control name.
	    internal Dictionary<string, string> GetGridScrollHeightMap()
	    {
		    return this.GetGridNodes()
			    .Where(g => !string.IsNullOrEmpty(g.ScrollHeight) && g.ScrollHeight != "100%")
			    .ToDictionary(grid => (string) grid.GetControlNameFromId("Grid"), grid => (string) grid.ScrollHeight);
	    }

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			// When the settings place level-1 actions in the layout itself, the floating table is
			// removed and nothing is generated.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			XmlNode fabTable = layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (fabTable != null)
					fabTable.ParentNode.RemoveChild(fabTable);
				return;
			}

			StringBuilder floatingActionsContent = new StringBuilder();
			// Each Level1 action not already shown in a toolbar gets one row; if the layout has no
			// FloatingActionsTable the built content is discarded.
			foreach (ActionNode actionNode in SelectElements<ActionNode>(@"//Action[@ButtonType=""Level1""]"))
			{
				if (actionNode.IsIncludedInToolbar())
					continue;
				floatingActionsContent.Append(SDLayoutHelper.BeginTableRow());
				floatingActionsContent.Append(SDLayoutHelper.BeginTableCell());
				floatingActionsContent.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
				floatingActionsContent.Append(SDLayoutHelper.EndTableCell());
				floatingActionsContent.Append(SDLayoutHelper.EndTableRow());
			}

			if (fabTable != null)
				fabTable.InnerXml = floatingActionsContent.ToString();
		}

		// Takes object and casts, so any argument that is not an XmlNode throws
		// InvalidCastException.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionTable = ((XmlNode)layoutRoot).SelectSingleNode(@".//table[@controlName=""ControlsDefinitionsTable""]");
			if (controlDefinitionTable != null)
				controlDefinitionTable.ParentNode.RemoveChild(controlDefinitionTable);
		}

		IEnumerable<string> GetFullscreenGrids()
		{
			// Only grids whose ScrollHeight is exactly "100%" count as full screen.
			return GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => (string)g.GetControlNameFromId("Grid"));
		}

		IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix makes these names comparable to the attribute values of data elements
			// in the layout.
			return this.SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		// Recursive pass that returns whether a subtree holds a full-screen item: a listed grid, a
		// data element bound to an embedded page variable, or any tab.
		bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			if (node.Name == "grid")
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);

			if (node.Name == "data" && node.Attributes != null &&
				node.Attributes["attribute"] != null &&
				embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				// Inside a table every child is visited. A growable child gets rowHeight "100%"; a
				// non-growable child gets "pd" only when it had no rowHeight. Example: rows A
				// (full-screen grid) and B (rowHeight "50") become "100%" and "50".
				var growableChildren = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; ++i)
				{
					var child = node.ChildNodes.Item(i);

					growableChildren[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);

					if (child.Attributes["rowHeight"] == null || growableChildren[i])
					{
						// Appending an attribute with an existing name replaces the old one, so
						// this also overwrites a previous rowHeight.
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = growableChildren[i] ? "100%" : "pd";
					}
				}

				return growableChildren.Any(_ => _);
			}

			bool hasChildren = false;
			if (node.Name == "tab")
				hasChildren = true;
			
			// The non-short-circuit |= keeps visiting every child, so nested tables are updated
			// even after a growable item is found.
			foreach (XmlNode child in node.ChildNodes)
			{
				hasChildren |= UpdateRowStylePropertyForFullScreenItems(child,embeddedPagesVariableNames, fullscreenGrids);
			}
			return hasChildren;
		}

		// Reads the referenced layout object (the template), not the designed panel, and wraps its
		// serialized panel in a "detail" element; a missing reference or a non-SDPanel object both
		// throw.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObject = this.LayoutObject;
			if (layoutObject == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			Patterns.WorkWithDevices.Objects.SDPanel sdPanel = layoutObject.GetKBObject(kBModel) as Patterns.WorkWithDevices.Objects.SDPanel;

			if (sdPanel == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument xmlLayout = new XmlDocument();

			XmlElement layoutElement = (XmlElement)xmlLayout.CreateElement("detail");
			sdPanel.PatternPart.PanelElement.ToXml(layoutElement, SerializationFormat.External);
			xmlLayout.AppendChild(layoutElement);
			return xmlLayout;
		}

		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}
		// Double-checked locking: the outer check skips the lock once loaded, and the inner check
		// stops a second thread from reloading. The source here is the designed panel's own
		// object, not LayoutObject.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
				return;
			lock (this)
			{
				if (currentLayouts == null)
				{
					Patterns.WorkWithDevices.Objects.SDPanel layoutObject = FormDesignerPart.KBObject as Patterns.WorkWithDevices.Objects.SDPanel;
					XmlDocument xmlLayout = new XmlDocument();
					XmlElement layoutElement = (XmlElement)xmlLayout.CreateElement("detail");
					layoutObject.PatternPart.PanelElement.ToXml(layoutElement, SerializationFormat.External);
					xmlLayout.AppendChild(layoutElement);
					currentLayouts = xmlLayout;
				}
			}
		}
		// Finds the designed panel's layout with the same Platform and Orientation as the given
		// node. An absent attribute is treated as null and matches only another absent one; the
		// first match wins, else null.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			string currentPlatformName;
			if (layoutToFind.Attributes["Platform"] != null)
				currentPlatformName = layoutToFind.Attributes["Platform"].Value;
			else
				currentPlatformName = null;

			string currentOrientationName;
			if (layoutToFind.Attributes["Orientation"] != null)
				currentOrientationName = layoutToFind.Attributes["Orientation"].Value;
			else
				currentOrientationName = null;

			if (this.currentLayouts == null)
				LoadCurrentLayouts();
			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				var platform = layout.Attributes["Platform"] == null ? null : layout.Attributes["Platform"].Value;
				var orientation = layout.Attributes["Orientation"] == null ? null : layout.Attributes["Orientation"].Value;
				if (platform != currentPlatformName || orientation != currentOrientationName)
					continue;

				return layout;
			}
			return null;
		}
		#region IMethodsGenerator

		// Wraps everything in Composite/EndComposite, so inherited code has its own markers
		// stripped to avoid nesting them.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sourceCode = new StringBuilder();

			sourceCode.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(sourceCode, "ClientStart", true);

			UserMethodGeneratorHelper userClientStartHelper = new UserMethodGeneratorHelper("ClientStart");
			sourceCode.AppendLine(userClientStartHelper.GetUserSectionStart());
			sourceCode.AppendLine(userClientStartHelper.GetUserSectionEnd());

			sourceCode.AppendLine("EndComposite");

			return sourceCode.ToString();
		}

		// Empty output leaves the user event's body for the user to write.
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

		// Inherited layout code comes first, then the preserved user section, then a call to the
		// user refresh event.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder userCode = new StringBuilder();
			AppendDynamicLayoutStandardCode(userCode, "Refresh", false);
			UserMethodGeneratorHelper RefreshSyncHelper = new UserMethodGeneratorHelper( "Refresh" );
			userCode.AppendLine(RefreshSyncHelper.GetUserSectionStart());
			userCode.AppendLine(RefreshSyncHelper.GetUserSectionEnd());
			userCode.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

			return userCode.ToString();
		}

		[BaseDesignerNodeMethodImplementer( "Start" )]
		public string GenerateStartEvent()
		{
			StringBuilder userCode = new StringBuilder();

			AppendDynamicLayoutStandardCode(userCode, "Start", false);
			UserMethodGeneratorHelper userStartHelper = new UserMethodGeneratorHelper( "Start" );
			userCode.AppendLine( userStartHelper.GetUserSectionStart() );
			userCode.AppendLine( userStartHelper.GetUserSectionEnd() );

			userCode.AppendLine( "Do " + GetEventNameFromId( "UserStart" ) );

			return userCode.ToString();
		}

		// Returns null for every method.
		public string GetMethodParameters( MethodDefAttribute method )
		{
			return null;
		}

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Appends the standard source of each layout content node for the given event to the sb parameter,
		/// surrounded by markers with the layout name.
		/// </summary>
		/// <param name="sb">The destination string builder.</param>
		/// <param name="eventId">The standard event id.</param>
		/// <param name="removeCompositeMarker">Whether Composite markers are removed from the source.</param>
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			string eventCode;
			foreach (LayoutContentNode layoutContentNode in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				if (layoutContentNode == null)
					continue;

				eventCode = layoutContentNode.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && !string.IsNullOrEmpty(eventCode))
				{
					// EndComposite is removed before Composite because the latter is contained in
					// it; in the other order "EndComposite" would leave "End" behind. Matching is
					// case-insensitive and applies anywhere in the code.
					eventCode = Regex.Replace(eventCode, "EndComposite", "", RegexOptions.IgnoreCase);
					eventCode = Regex.Replace(eventCode, "Composite", "", RegexOptions.IgnoreCase);
				}

				// Code that is empty or whitespace only is skipped, so no empty marker pair is
				// written for that layout.
				if (string.IsNullOrEmpty(eventCode) || string.IsNullOrEmpty(eventCode.Trim()))
					continue;

				sb.AppendLine();
				sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(eventCode); 
                sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}

		#endregion

		#region IVariablesGenerator

		// ActivityList and its item are always yielded. Paging variables (numeric length 10) are
		// added if any grid needs paging, search variables (text 1000, field number 10) if any
		// grid needs search, and confirm variables if any action has conditional confirmation.
		public IEnumerable<FormVariable> GetVariables( Jalnora.Genexus.Common.Parts.VariablesPart varPart )
		{
            Variable var;

			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", var);
			yield return new FormVariable(var, "ActivityList");

			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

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
		#endregion 

		private bool ContainsConfirmActions()
		{
			// True when at least one action has Confirm set to Conditional; this decides whether
			// the three confirm variables are generated.
			return !SelectElements<ActionNode>( @"//Action[@Confirm=""Conditional""]" ).IsEmpty();
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// The union selects both grid element kinds in one query.
			return SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
		}


		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Object-typed overload that casts each argument; the node found by the expression must
		// exist and have a parent, or the call throws.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode node = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			((XmlNode)node.ParentNode).ReplaceChild((XmlNode)newNode, node);
		}

		// Finds the node by expression under xmlNode and swaps newNode into its place in the same
		// parent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode node = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			node.ParentNode.ReplaceChild(newNode, node);
		}
	}
}
