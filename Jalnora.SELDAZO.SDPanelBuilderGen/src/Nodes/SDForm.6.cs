/*
 * Builds the generated layout XML and event source for a panel designer root node. GetLayout loads
 * the panel referenced by LayoutObject and fills each of its layout elements in place: child
 * layouts go into ContentTable, on-demand filter dialogs into MainContainer, then floating buttons
 * and action bars are added and unused markup is pruned. After that it appends each grid's data to
 * the result. The event generators wrap inherited dynamic-layout code around empty user sections,
 * and GetVariables declares paging, search and confirmation variables only when grids or actions
 * need them. currentLayouts caches the designed panel's own layout XML, and GetLayout clears it
 * before and after each run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;

using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structures;
using Artech.Common.Properties;
using Artech.Common.Queries;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Tools;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Architecture.Common.Objects.Backup;
using Artech.Common.Helpers;
using Artech.Common;
using LanviRa.Utils.Settings;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region MethodTypes
	
	// Each MethodDef id below is produced by a method in this class tagged
	// BaseDesignerNodeMethodImplementer with the same id.
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Terminal, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[MethodDef("ClientStart", MethodType_Enum.Default, MethodVisibilityType_Enum.Protected, "ClientStart", false)]
	[MethodDef("Start", MethodType_Enum.Default, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Default, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Visible, "'U_Refresh'", false)]
	#endregion

	#region VariablesTypes
	
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Visible, "ConfirmationRequired", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Visible, "ConfirmResponse", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Visible, "start", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Visible, "ConfirmMessage", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Visible, "count", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Visible, "SearchField", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Visible, "SearchText", true)]	
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Visible, "OrderedBy", true)]
	#endregion

	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false,
		CaptionProperties = "Title")]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		/// <summary>
		/// Serialized copy of the designed panel's own layouts, read by GetCurrentLayoutFromXML.
		/// Null means not yet loaded; LoadCurrentLayouts fills it on first use.
		/// </summary>
		private XmlDocument currentLayouts;

		#region Properties

		public override string InternalCaption
		{
			get
			{
				// A null or empty Title falls back to the base caption.
				return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
		#endregion
		
		/// <summary>
		/// When a default is needed, GetDefaultValue fills it from the designer settings'
		/// LayoutObject.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		#region Design Rules

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// LayoutObject is the only property with a default; any other name throws with the
			// property name and this node's path.
			if (propertyName == "LayoutObject")
			{
				SDPanelDesignerSettings seldaZoPlatformSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				value = seldaZoPlatformSettings.LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Yields a fresh command instance of each kind, in this fixed order, on every enumeration.
		/// </summary>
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

		#region Layout Generation

		public string GetLayout()
		{
			// Clearing first makes GetCurrentLayoutFromXML, when called by children during
			// generation, reread the panel rather than use a snapshot from an earlier run.
			ClearCurrentLayoutCache();

			XmlDocument layoutDocument = GetLayoutObjectXML(FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// Each layout element is rewritten in place inside layoutDocument, so the later
			// InnerXml read sees all changes.
			foreach (XmlNode layoutNode in layoutDocument.SelectNodes("//layout"))
			{
				LayoutSize size = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, size);
			}

			StringBuilder sb = new StringBuilder();
			// InnerXml drops the wrapping detail element and keeps only its children; grid data
			// follows it.
			sb.Append(layoutDocument.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(sb);
			}

			ClearCurrentLayoutCache();

			return sb.ToString();
		}

		/// <summary>
		/// An explicit formClass on the layout's table child wins. Otherwise the platform size maps
		/// one step smaller, and anything unrecognized gives ExtraSmall. Example: no formClass and
		/// platform size "Large" gives Medium.
		/// </summary>
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;

			switch (formClass)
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

			string platformSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;

			switch (platformSize)
			{
				case "Small":
					return LayoutSize.ExtraSmall;
				case "Medium":
					return LayoutSize.Small;
				case "Large":
					return LayoutSize.Medium;
			}

			return LayoutSize.ExtraSmall;
		}

		/// <summary>
		/// Content, dialogs, buttons and bars are inserted first, so the control-definition removal
		/// and empty-row cleanup run on the finished markup and never drop rows that generators
		/// just filled.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize size)
		{
			GenerateSDPanelContent(layoutRoot, size);
			GenerateDialogs(layoutRoot, size);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, size);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize size)
		{
			// The compiled expression is only used for its text here; MainContainer must exist or
			// generation stops with an exception.
			XPathExpression mainContainerExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainer = layoutRoot.SelectSingleNode(mainContainerExpression.Expression);

			if (mainContainer == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			foreach (FiltersNode filters in SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument dialogDocument = new XmlDocument();
				// Only the children of the dialog's root element are moved into MainContainer; the
				// root itself is discarded.
				dialogDocument.LoadXml(filters.GetLayout(size, layoutRoot));

				XmlNode importedDialog = mainContainer.OwnerDocument.ImportNode(dialogDocument.DocumentElement, true);
				// AppendChild moves the node out of importedDialog, so FirstChild advances each
				// pass and the loop ends when the imported root is empty.
				while (importedDialog.FirstChild != null)
				{
					mainContainer.AppendChild(importedDialog.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize size)
		{
			// Only actions rendered as a toolbar are emitted here. Each one's whole root element
			// is appended to the end of the layout.
			foreach (ActionsNode actions in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionsLayout = actions.GetLayout(size, layoutRoot);

				XmlDocument actionsDocument = new XmlDocument();
				actionsDocument.LoadXml(actionsLayout);

				XmlNode importedActions = layoutRoot.OwnerDocument.ImportNode(actionsDocument.DocumentElement, true);
				layoutRoot.AppendChild(importedActions);
			}

			AppendSearchActionIfNecessary(layoutRoot, size);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize size)
		{
			// Only the first grid needing a search action gets a button; any further ones are
			// ignored.
			BaseGridNode searchGrid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (searchGrid == null)
			{
				return;
			}

			// The button goes into the first actionBar in document order; if none exists, an empty
			// one is created at the end of the layout.
			XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (actionBar == null)
			{
				actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBar);
			}

			XmlDocument searchDocument = new XmlDocument();
			searchDocument.LoadXml(searchGrid.GetSearchButtonLayout(layoutRoot, size));

			XmlNode importedSearch = layoutRoot.OwnerDocument.ImportNode(searchDocument.DocumentElement, true);
			actionBar.AppendChild(importedSearch);
		}

		/// <summary>
		/// A row is removed when its descendants are only rows, cells and tables and none of those
		/// tables has a controlName. Example: row&gt;cell&gt;table is removed, while
		/// row&gt;cell&gt;table[controlName="X"] or a row holding a data element is kept. The //row
		/// query runs against the whole owning document.
		/// </summary>
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();

			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (tables == null || tables.IsEmpty() || tables.All(table => table.Attributes["controlName"] == null))
				{
					deletableRows.Add(row);
				}
			}

			// Removal is deferred until after the loop so the node list being iterated is not
			// changed during iteration.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize size)
		{
			// ContentTable must exist in every layout, otherwise generation throws.
			XPathExpression contentTableExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode contentTable = layoutRoot.SelectSingleNode(contentTableExpression.Expression);

			if (contentTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder content = new StringBuilder();

			// Children are visited in order; each non-empty layout becomes one row holding one
			// cell, so row order follows child order.
			foreach (BaseDesignerNode child in Children)
			{
				if (!(child is ISDLayoutGenerator))
				{
					continue;
				}

				string childLayout = ((ISDLayoutGenerator)child).GetLayout(size, layoutRoot);
				if (!string.IsNullOrEmpty(childLayout))
				{
					content.Append(SDLayoutHelper.BeginTableRow());
					content.Append(SDLayoutHelper.BeginTableCell());
					content.Append(childLayout);
					content.Append(SDLayoutHelper.EndTableCell());
					content.Append(SDLayoutHelper.EndTableRow());
				}
			}

			// Assigning InnerXml discards whatever the template had in ContentTable.
			contentTable.InnerXml = content.ToString();
			// Row heights are fixed before the full-screen pass, which then overrides rows holding
			// full-screen items with 100%.
			SDLayoutHelper.FixRowHeightProperties(contentTable, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(contentTable);
			this.ReplaceNode(contentTableExpression, contentTable, layoutRoot);
		}

		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			// Maps grid control name to scroll height for grids with an explicit height other than
			// 100%; 100% grids are handled as full-screen items instead. ToDictionary throws if
			// two grids share a control name.
			return GetGridNodes()
				.Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
				.ToDictionary(grid => grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			// With this setting on, the FloatingActionsTable is removed and no floating buttons
			// are built.
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTable != null)
				{
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				}
				return;
			}

			StringBuilder buttons = new StringBuilder();

			// Level1 actions already shown in a toolbar are skipped, and each remaining action
			// becomes its own row.
			foreach (ActionNode action in SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
			{
				if (action.IsIncludedInToolbar())
				{
					continue;
				}

				buttons.Append(SDLayoutHelper.BeginTableRow());
				buttons.Append(SDLayoutHelper.BeginTableCell());
				buttons.Append(action.GetLayoutForButtonAction(layoutRoot));
				buttons.Append(SDLayoutHelper.EndTableCell());
				buttons.Append(SDLayoutHelper.EndTableRow());
			}

			// Without a FloatingActionsTable the built buttons are dropped. With no qualifying
			// actions, the table is emptied.
			if (floatingActionsTable != null)
			{
				floatingActionsTable.InnerXml = buttons.ToString();
			}
		}

		private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
		{
			XmlNode controlsDefinitionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlsDefinitionsTable != null)
			{
				controlsDefinitionsTable.ParentNode.RemoveChild(controlsDefinitionsTable);
			}
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		private IEnumerable<string> GetFullscreenGrids()
		{
			return GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => g.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix matches how variables appear in data elements' attribute values.
			return SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		/// <summary>
		/// Returns whether the node holds a full-screen item: a grid in the full-screen list, a
		/// data element bound to an embedded-page variable, or any tab. For a table, each child row
		/// gets rowHeight "100%" when it holds such an item, or "pd" when it has no rowHeight yet;
		/// existing heights on other rows are kept. Example: a table with rows A (no height) and B
		/// (fullscreen grid) sets A="pd" and B="100%" and returns true, which marks the enclosing
		/// row too.
		/// </summary>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			if (node.Name == "grid")
			{
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}

			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null
				&& embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				bool[] rowIsFullScreen = new bool[node.ChildNodes.Count];
				for (int index = 0; index < node.ChildNodes.Count; index++)
				{
					XmlNode row = node.ChildNodes.Item(index);
					rowIsFullScreen[index] = UpdateRowStylePropertyForFullScreenItems(row, embeddedPagesVariableNames, fullscreenGrids);

					if (row.Attributes["rowHeight"] == null || rowIsFullScreen[index])
					{
						row.Attributes.Append(row.OwnerDocument.CreateAttribute("rowHeight"));
						row.Attributes["rowHeight"].Value = rowIsFullScreen[index] ? "100%" : "pd";
					}
				}

				return rowIsFullScreen.Any(fullScreen => fullScreen);
			}

			// A tab counts as full screen even with no full-screen child, but its children are
			// still visited so their rows get updated.
			bool containsFullScreenItem = node.Name == "tab";
			foreach (XmlNode child in node.ChildNodes)
			{
				containsFullScreenItem |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
			}

			return containsFullScreenItem;
		}

		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			// Both a missing reference and a reference that does not resolve to an SDPanel give
			// the same not-found error.
			KBObjectReference layoutReference = LayoutObject;
			if (layoutReference == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			SDPanel layoutPanel = layoutReference.GetKBObject(kBModel) as SDPanel;
			if (layoutPanel == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument document = new XmlDocument();
			XmlElement detail = document.CreateElement("detail");
			// The layout panel's element tree is serialized under a new detail root, the shape
			// GetLayout expects when it selects //layout elements.
			layoutPanel.PatternPart.PanelElement.ToXml(detail, (SerializationFormat)1);
			document.AppendChild(detail);

			return document;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
			{
				return;
			}

			// Double-checked under a lock on this instance, so concurrent callers serialize the
			// panel once.
			lock (this)
			{
				if (currentLayouts == null)
				{
					// Unlike GetLayoutObjectXML, this serializes the panel being designed, not the
					// referenced layout object.
					SDPanel panel = FormDesignerPart.KBObject as SDPanel;
					XmlDocument document = new XmlDocument();
					XmlElement detail = document.CreateElement("detail");
					panel.PatternPart.PanelElement.ToXml(detail, (SerializationFormat)1);
					document.AppendChild(detail);
					currentLayouts = document;
				}
			}
		}

		/// <summary>
		/// Returns the first cached layout whose Platform and Orientation both equal those of
		/// layoutToFind, or null. A missing attribute matches only a missing attribute, so a layout
		/// without Orientation never matches one with Orientation="Portrait".
		/// </summary>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string platform = layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value;
			string orientation = layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value;

			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string layoutPlatform = layout.Attributes["Platform"] == null ? null : layout.Attributes["Platform"].Value;
				string layoutOrientation = layout.Attributes["Orientation"] == null ? null : layout.Attributes["Orientation"].Value;

				if (layoutPlatform == platform && layoutOrientation == orientation)
				{
					return layout;
				}
			}

			return null;
		}

		#endregion

		#region Source Generation

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			// Inherited layout code comes first, then an empty user section, then a call to the
			// user event, so user code in UserStart runs last.
			AppendDynamicLayoutStandardCode(sb, "Start", false);

			UserMethodGeneratorHelper sectionHelper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(sectionHelper.GetUserSectionStart());
			sb.AppendLine(sectionHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

			return sb.ToString();
		}
        
    	/// <summary>
    	/// Generates no code; UserStart's body is left for the user.
    	/// </summary>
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
        
        /// <summary>
        /// The whole body is wrapped in one Composite block, which is why inherited code is passed
        /// with its own markers stripped.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClientStart")]
    	public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();

            sb.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

			UserMethodGeneratorHelper sectionHelper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(sectionHelper.GetUserSectionStart());
            sb.AppendLine(sectionHelper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");

			return sb.ToString();
		}
        
		/// <summary>
		/// Follows the same order as Start, ending with a call to the user refresh event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);

			UserMethodGeneratorHelper sectionHelper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(sectionHelper.GetUserSectionStart());
			sb.AppendLine(sectionHelper.GetUserSectionEnd());

            sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

            return sb.ToString();
		}

		/// <summary>
		/// No parameters are generated for any method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Appends each LayoutContent node's source for eventId, framed by start and end marker
		/// comments naming the dynamic layout. Code that is empty or whitespace-only is skipped.
		/// </summary>
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			LayoutContentNode node = null;

			foreach (var child in SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				if ((child as LayoutContentNode) != null)
				{
					node = child as LayoutContentNode;
					string methodSource = node.GetStandardMethodSource(eventId);

					// "EndComposite" must be removed before "Composite", or the shorter match
					// would leave a stray "End". Both removals are case-insensitive and hit every
					// occurrence. Example: "Composite Msg('x') EndComposite" becomes " Msg('x') ".
					if (removeCompositeMarker && !String.IsNullOrEmpty(methodSource))
					{
						//remove composite & endcomposite
						methodSource = Regex.Replace(methodSource, "EndComposite", "", RegexOptions.IgnoreCase);
						methodSource = Regex.Replace(methodSource, "Composite", "", RegexOptions.IgnoreCase);
					}

					if (!String.IsNullOrEmpty(methodSource) && !String.IsNullOrEmpty(methodSource.Trim()))
					{
						sb.AppendLine();
						sb.AppendLine("//+ Code inherited form layout " + node.DynamicLayout.GetName(FormDesignerPart.Model) + " start");
						sb.AppendLine(methodSource);
						sb.AppendLine("//- Code inherited form layout " + node.DynamicLayout.GetName(FormDesignerPart.Model) + " end");
					}
				}
			}
		}
	  #endregion 
		#region IGetVariables Members

		/// <summary>
		/// ActivityList and its item are always declared; the other variables appear only when a
		/// grid or action needs them. The method runs lazily, and the grids query is re-evaluated
		/// by each Any call.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{ 
			Variable tmp;

			tmp = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", tmp);
			yield return new FormVariable(tmp, "ActivityList");
			tmp = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", tmp);
			yield return new FormVariable(tmp, "ActivityListItem");

			IEnumerable<BaseGridNode> grids = GetGridNodes();
			// Paging needs start and count as 10-digit numerics.
			if (grids.Any(grid => grid.RequiresPagingVariables()))
			{
				tmp = new Variable(varPart);
				tmp.Type = eDBType.NUMERIC;
				tmp.Length = 10;
				yield return new FormVariable(tmp, "start");

				tmp = new Variable(varPart);
				tmp.Type = eDBType.NUMERIC;
				tmp.Length = 10;
				yield return new FormVariable(tmp, "count");
			}

			// Search needs a 1000-character text and a numeric field selector.
			if (grids.Any(grid => grid.RequiresSearchVariables()))
			{
				tmp = new Variable(varPart);
				tmp.Type = eDBType.VARCHAR;
				tmp.Length = 1000;
				yield return new FormVariable(tmp, "SearchText");

				tmp = new Variable(varPart);
				tmp.Type = eDBType.NUMERIC;
				tmp.Length = 10;
				yield return new FormVariable(tmp, "SearchField");
			}

			// Any action with Confirm="Conditional" adds the message and the two boolean flags.
			if (ContainsConfirmActions())
			{
				tmp = new Variable(varPart);
				tmp.Type = eDBType.VARCHAR;
				tmp.Length = 100;
				yield return new FormVariable(tmp, "ConfirmMessage");

				tmp = new Variable(varPart);
				tmp.Type = eDBType.BOOLEAN;
				yield return new FormVariable(tmp, "ConfirmationRequired");

				tmp = new Variable(varPart);
				tmp.Type = eDBType.BOOLEAN;
				yield return new FormVariable(tmp, "ConfirmResponse");
			}
		}
		
		#endregion

		private bool ContainsConfirmActions()
		{
			return !(SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]").IsEmpty());
		}
	
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both free-style and layout grids count as grids for all grid-based rules in this
			// class.
			return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
		}
	   
		#region BaseDesignerRootNode Overrides

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 20913;
		}

		#endregion

		#region Node Replacement

		/// <summary>
		/// The expression must match a node in the document; otherwise the ParentNode access
		/// throws.
		/// </summary>
		internal static void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlDocument webPanelDocument)
		{
			XmlNode nodeToReplace = webPanelDocument.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}

		/// <summary>
		/// Same as the static overload, but searches relative to xmlNode, so a layout-relative
		/// expression such as ".//table" is scoped to that layout.
		/// </summary>
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}

		#endregion
	}
}
