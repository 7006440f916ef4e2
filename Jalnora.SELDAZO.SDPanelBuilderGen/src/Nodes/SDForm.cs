/*
 * Builds the layout XML and the event source code for a panel designer root node. GetLayout copies
 * the panel XML of the referenced layout object and edits each layout element in it. For each one
 * it fills the content table, adds on-demand filter dialogs, sets the floating action buttons,
 * adds toolbars and the search button, and strips the control definitions table and empty rows. It
 * then appends the data of each grid. The event generators merge code inherited from each
 * LayoutContent node with empty user code sections, and GetVariables declares hidden variables
 * based on the grids and confirm actions present. The currentLayouts cache holds this panel's own
 * layout XML; GetLayout clears it before and after each pass, and GetCurrentLayoutFromXML refills
 * it on demand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using LanviRa.Resources;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region Declaration

	// Declares the hidden variables, the system form events, the private user code methods, the
	// hidden conditional confirm table and the child node types this root accepts, grouped by
	// category. LayoutGridNode is the one child type declared with IncludeInDefault set to false.
	[VariableDef(SDForm.VariablesInternalId.ActivityList, VariableVisibilityType_Enum.Hidden, "ActivityList")]
	[VariableDef(SDForm.VariablesInternalId.ActivityListItem, VariableVisibilityType_Enum.Hidden, "ActivityListItem")]
	[VariableDef(SDForm.VariablesInternalId.ConfirmationRequired, VariableVisibilityType_Enum.Hidden, "ConfirmationRequired")]
	[VariableDef(SDForm.VariablesInternalId.ConfirmResponse, VariableVisibilityType_Enum.Hidden, "ConfirmResponse")]
	[VariableDef(SDForm.VariablesInternalId.ConfirmMessage, VariableVisibilityType_Enum.Hidden, "ConfirmMessage")]
	[VariableDef(SDForm.VariablesInternalId.SearchField, VariableVisibilityType_Enum.Hidden, "SearchField")]
	[VariableDef(SDForm.VariablesInternalId.SearchText, VariableVisibilityType_Enum.Hidden, "SearchText")]
	[VariableDef(SDForm.VariablesInternalId.Start, VariableVisibilityType_Enum.Hidden, "start")]
	[VariableDef(SDForm.VariablesInternalId.Count, VariableVisibilityType_Enum.Hidden, "count")]
	[VariableDef(SDForm.VariablesInternalId.OrderBy, VariableVisibilityType_Enum.Hidden, "OrderedBy")]
	[MethodDef(SDForm.EventsInternalId.Start, MethodType_Enum.FormEvent, MethodVisibilityType_Enum.System, "Start")]
	[MethodDef(SDForm.EventsInternalId.ClientStart, MethodType_Enum.FormEvent, MethodVisibilityType_Enum.System, "ClientStart")]
	[MethodDef(SDForm.EventsInternalId.Refresh, MethodType_Enum.FormEvent, MethodVisibilityType_Enum.System, "Refresh")]
	[MethodDef(SDForm.EventsInternalId.UserStart, MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_Start'")]
	[MethodDef(SDForm.EventsInternalId.UserRefresh, MethodType_Enum.Code, MethodVisibilityType_Enum.Private, "'U_Refresh'")]
	[ControlDef(SDForm.ControlsId.TableConditionalConfirm, ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm")]
	[ChildDefinition(typeof(EmbeddedPageNode), true, true, Category = SDForm.ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(UserRegionNode), true, true, Category = SDForm.ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(TextBlockNode), true, true, Category = SDForm.ChildCategoriesId.Atomic)]
	[ChildDefinition(typeof(AttributesNode), true, true, Category = SDForm.ChildCategoriesId.Composite)]
	[ChildDefinition(typeof(GroupNode), true, true, Category = SDForm.ChildCategoriesId.UIStructure)]
	[ChildDefinition(typeof(TabsNode), true, true, Category = SDForm.ChildCategoriesId.UIStructure)]
	[ChildDefinition(typeof(ActionsNode), true, true, Category = SDForm.ChildCategoriesId.Composite)]
	[ChildDefinition(typeof(ColumnsNode), true, true, Category = SDForm.ChildCategoriesId.UIStructure)]
	[ChildDefinition(typeof(FreeStyleGridNode), true, true, Category = SDForm.ChildCategoriesId.Composite)]
	[ChildDefinition(typeof(LayoutGridNode), true, true, Category = SDForm.ChildCategoriesId.Composite, IncludeInDefault = false)]
	[ChildDefinition(typeof(LayoutContentNode), true, true, Category = SDForm.ChildCategoriesId.Composite)]
	[ChildDefinition(typeof(ComponentNode), true, true, Category = SDForm.ChildCategoriesId.UIStructure)]
	[NodeDefinition(nameof(SDPanel), false, nameof(SDPanel), InternalNameVisible = false, CaptionProperties = "Title")]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		/// <summary>
		/// Cached XML of this panel's own layouts, wrapped in a detail element. LoadCurrentLayouts
		/// fills it lazily and ClearCurrentLayoutCache resets it, so each GetLayout pass starts
		/// from a fresh snapshot.
		/// </summary>
		private XmlDocument currentLayouts;

		public SDForm(FormDesignerPart formDesignerPart) :
			base(formDesignerPart)
		{
		}

		/// <summary>
		/// The parent argument is not handed on; only the designer part reaches the base
		/// constructor.
		/// </summary>
		public SDForm(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Title is null or empty.
				return !string.IsNullOrEmpty(Title) ? Title : base.InternalCaption;
			}
		}

		#region Internal ids definition

		internal new static class EventsInternalId
		{
			public const string Refresh = "Refresh";
			public const string Start = "Start";
			public const string Load = "Load";
			public const string UserStart = "UserStart";
			public const string UserRefresh = "UserRefresh";
			public const string ClientStart = "ClientStart";
		}

		/// <summary>
		/// Ids handed to UserMethodGeneratorHelper to produce the start and end markers of the
		/// user-editable code sections.
		/// </summary>
		internal static class UserCodeSectionId
		{
			public const string Refresh = "Refresh";
			public const string Start = "Start";
			public const string Load = "Load";
			public const string ClientStart = "ClientStart";
		}

		/// <summary>
		/// Start and Count are lowercase, matching the variable names declared in the class
		/// attributes.
		/// </summary>
		internal static class VariablesInternalId
		{
			public const string ActivityList = "ActivityList";
			public const string ActivityListItem = "ActivityListItem";
			public const string SearchText = "SearchText";
			public const string SearchField = "SearchField";
			public const string Start = "start";
			public const string Count = "count";
			public const string OrderBy = "OrderBy";
			public const string ConfirmationRequired = "ConfirmationRequired";
			public const string ConfirmMessage = "ConfirmMessage";
			public const string ConfirmResponse = "ConfirmResponse";
		}

		internal static class ControlsId
		{
			public const string TableConditionalConfirm = "TableConditionalConfirm";
		}

		internal static class ChildCategoriesId
		{
			public const string Atomic = "Atomic";
			public const string Composite = "Composite";
			public const string UIStructure = "UIStructure";
		}

		#endregion

		#region Node Properties

		/// <summary>
		/// Besides naming the node, GetLayout writes this value into the panel object's description
		/// property on each call.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get
			{
				return GetPropertyValue<String>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		/// <summary>
		/// When unset, the default comes from GetDefaultValue, which reads it from the designer
		/// settings. GetLayoutObjectXML requires it to resolve to an SDPanel.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel))]
		public KBObjectReference LayoutObject
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("LayoutObject");
			}
			set
			{
				SetPropertyValue("LayoutObject", value);
			}
		}

		#endregion

		/// <summary>
		/// Resolves only LayoutObject. Any other property name throws, with the name and this
		/// node's path in the message.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Iterator method, so each enumeration creates a new set of command instances.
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

		#region Generators

		/// <summary>
		/// The edits apply to a document newly built by GetLayoutObjectXML, and the cache is
		/// cleared on entry and exit, so no layout XML carries over between calls.
		/// </summary>
		public string GetLayout()
		{
			ClearCurrentLayoutCache();

			XmlDocument layoutFromLayoutObject = GetLayoutObjectXML(FormDesignerPart.Model);
			(FormDesignerPart.KBObject as Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel).SetPropertyValue("description", Title);

			foreach (XmlNode layoutNode in layoutFromLayoutObject.SelectNodes("//layout"))
			{
				// Size is decided per layout element, because each one can carry its own formClass
				// or platform settings.
				LayoutSize layoutSize = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, layoutSize);
			}

			StringBuilder resultLayout = new StringBuilder();
			// InnerXml drops the detail wrapper element added by GetLayoutObjectXML, so the result
			// is the sequence of layout elements followed by the grid data.
			resultLayout.Append(layoutFromLayoutObject.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(resultLayout);
			}

			ClearCurrentLayoutCache();
			return resultLayout.ToString();
		}

		/// <summary>
		/// An explicit formClass on the table wins. Otherwise the platform size is mapped one step
		/// smaller.
		/// </summary>
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// Throws if the layout has no table child. A table without a formClass attribute falls
			// back to the platform size below.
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

			// Example: with no formClass and a platform Size of "Large", the result is Medium. An
			// unrecognised or missing size ends at ExtraSmall.
			string platform = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
			switch (platform)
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
		/// Order matters. The controls definitions table is removed only after every generator has
		/// been given layoutRoot. CleanupEmptyRows runs last, so a row left holding nothing after
		/// that removal is also deleted.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			this.GenerateSDPanelContent(layoutRoot, s);
			this.GenerateDialogs(layoutRoot, s);
			this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			this.GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		/// <summary>
		/// Each filter set to OnDemand visualization adds the children of its own layout root to
		/// the end of the MainContainer table. Throws if the layout has no MainContainer table.
		/// </summary>
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression mainContainerTable = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			XmlNode node = layoutRoot.SelectSingleNode(mainContainerTable.Expression);
			if (node == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			foreach (var filter in SelectElements<FiltersNode>(@"//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(filter.GetLayout(s, layoutRoot));

				// Nodes parsed into another XmlDocument must be imported before they can be
				// appended to this layout's document.
				var table = node.OwnerDocument.ImportNode(xmlDocument.DocumentElement, true);

				// AppendChild moves the node out of the imported root, so FirstChild advances each
				// pass and the loop ends once the root is empty. The root element itself is never
				// added.
				while (table.FirstChild != null)
				{
					node.AppendChild(table.FirstChild);
				}
			}
		}

		/// <summary>
		/// Each ActionsNode child rendered as a toolbar adds its toolbar layout as a new last child
		/// of the layout. The search button is handled after all toolbars have been added, so it
		/// can land in one of their action bars.
		/// </summary>
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (var actions in from children in GetChildrenByType<ActionsNode>() where children.Render == ActionsNode.ActionsRender_Enum.Toolbar select children)
			{
				string layoutForToolbar = actions.GetLayoutForToolbar(s, layoutRoot);

				XmlDocument layoutDocument = new XmlDocument();
				layoutDocument.LoadXml(layoutForToolbar);
				XmlNode layoutNode = layoutRoot.OwnerDocument.ImportNode(layoutDocument.DocumentElement, true);

				layoutRoot.AppendChild(layoutNode);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action is used, so at most one search button
			// is added per layout.
			BaseGridNode gridWithSearch = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (gridWithSearch != null)
			{
				// Uses the first actionBar in document order under this layout. If there is none,
				// an empty one is created and appended at the end of the layout.
				XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

				if (actionBar == null)
				{
					actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBar);
				}

				// Search field is converted into a toolbar button
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(gridWithSearch.GetSearchButtonLayout());
				XmlNode actionNode = layoutRoot.OwnerDocument.ImportNode(xmlDocument.DocumentElement, true);

				// Puts the search button before existing actions. When actionBar is empty,
				// FirstChild is null and InsertBefore appends it.
				actionBar.InsertBefore(actionNode, actionBar.FirstChild);
			}
		}

		/// <summary>
		/// A row is deletable when its descendant elements are only rows, cells and tables, and
		/// none of those tables has a controlName. Example: row &gt; cell &gt; table without
		/// controlName is removed, while row &gt; cell &gt; table controlName="X" or row &gt; cell
		/// &gt; data is kept.
		/// </summary>
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			// The //row path starts at the document root, so each call scans the rows of every
			// layout in the document, not only layoutRoot.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
				{
					var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

					if (tables == null || tables.IsEmpty() || tables.All(table => table.Attributes["controlName"] == null))
					{
						deletableRows.Add(row);
					}
				}
			}

			// Removal is deferred until the scan is done, so the selected node list is not changed
			// while it is being read.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		/// <summary>
		/// Rebuilds the ContentTable from scratch, putting each child that implements
		/// ISDLayoutGenerator in its own row and cell, in child order. Children that return null or
		/// empty text add no row. Throws if the layout has no ContentTable.
		/// </summary>
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTableExpression = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode contentTable = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
			if (contentTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();
			foreach (BaseDesignerNode designerNode in this.Children)
			{
				if (designerNode is ISDLayoutGenerator)
				{
					string layoutContent = (designerNode as ISDLayoutGenerator).GetLayout(s, layoutRoot);

					if (layoutContent != null && !string.IsNullOrEmpty(layoutContent))
					{
						sb.Append(SDLayoutHelper.BeginTableRow());
						sb.Append(SDLayoutHelper.BeginTableCell());
						sb.Append(layoutContent);
						sb.Append(SDLayoutHelper.EndTableCell());
						sb.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}

			// Assigning InnerXml discards whatever the template content table held and parses the
			// generated rows in its place.
			contentTable.InnerXml = sb.ToString();
			// Row heights are fixed before the full-screen pass. That pass only overwrites a
			// rowHeight when the row has none or holds full-screen content.
			SDLayoutHelper.FixRowHeightProperties(contentTable, GetGridScrollHeightMap());

			UpdateRowStylePropertyForFullScreenItems(contentTable);
			ReplaceNode(contentTableExpression, contentTable, layoutRoot);
		}

		/// <summary>
		/// Maps grid control names to fixed scroll heights, leaving out empty heights and "100%",
		/// which GetFullscreenGrids handles. ToDictionary throws if two grids produce the same
		/// control name.
		/// </summary>
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			return GetGridNodes()
				.Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
				.ToDictionary(grid => grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
		}

		/// <summary>
		/// When Level1 actions are not generated in the layout, every Level1 action that is not in
		/// a toolbar becomes a row of FloatingActionsTable. Otherwise the table is removed
		/// entirely. If the table is missing, the built rows are dropped.
		/// </summary>
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");
			if (!settings.GenerateLevel1ActionsInLayout)
			{
				StringBuilder sbFloatingActionsTable = new StringBuilder();
				foreach (var node in SelectElements<ActionNode>(@"//Action[@ButtonType=""Level1""]"))
				{
					var actionNode = node;

					if (!actionNode.IsIncludedInToolbar())
					{
						sbFloatingActionsTable.Append(SDLayoutHelper.BeginTableRow());
						sbFloatingActionsTable.Append(SDLayoutHelper.BeginTableCell());
						sbFloatingActionsTable.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
						sbFloatingActionsTable.Append(SDLayoutHelper.EndTableCell());
						sbFloatingActionsTable.Append(SDLayoutHelper.EndTableRow());
					}
				}

				if (floatingActionsTable != null)
				{
					// With no qualifying actions the table is emptied, but it keeps its
					// controlName, so CleanupEmptyRows leaves its row in place.
					floatingActionsTable.InnerXml = sbFloatingActionsTable.ToString();
				}
			}
			else
			{
				if (floatingActionsTable != null)
				{
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				}
			}
		}

		/// <summary>
		/// Only the first ControlsDefinitionsTable under the layout is removed.
		/// </summary>
		private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
		{
			XmlNode controlDefinitionsXMLnode = layoutRoot.SelectSingleNode(@".//table[@controlName=""ControlsDefinitionsTable""]");
			if (controlDefinitionsXMLnode != null)
			{
				controlDefinitionsXMLnode.ParentNode.RemoveChild(controlDefinitionsXMLnode);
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
			// The "&" prefix makes these names match the attribute values of data elements
			// compared in the recursive overload.
			return SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		/// <summary>
		/// Returns true when the subtree holds a full-screen grid, a data element bound to an
		/// embedded page variable, or any tab. Inside a table, each child that needs full screen
		/// gets rowHeight "100%", and a child with no rowHeight gets "pd". Example: table &gt; row
		/// (no rowHeight) &gt; cell &gt; grid listed in fullscreenGrids gives a row with rowHeight
		/// "100%", and the table returns true.
		/// </summary>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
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
				bool[] childrenRequiresFullScreen = new bool[node.ChildNodes.Count];

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					childrenRequiresFullScreen[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
					if (childNode.Attributes["rowHeight"] == null || childrenRequiresFullScreen[i])
					{
						// Appending an attribute whose name is already present replaces the old
						// one, so an existing rowHeight is overwritten only on this path.
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = childrenRequiresFullScreen[i] ? "100%" : "pd";
					}
				}

				return childrenRequiresFullScreen.Any(b => b);
			}

			bool isFullScreen = false;

			// A tab counts as full screen whatever it contains; its children are still visited so
			// nested tables get their row heights.
			if (node.Name == "tab")
			{
				isFullScreen = true;
			}

			foreach (XmlNode childNode in node.ChildNodes)
			{
				isFullScreen |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
			}

			return isFullScreen;
		}

		/// <summary>
		/// Serializes the referenced layout object's panel element into a new document under a
		/// detail root. Throws when the reference is unset or does not resolve to an SDPanel in the
		/// given model.
		/// </summary>
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObjectKBObject = this.LayoutObject;
			if (layoutObjectKBObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel layoutObject = layoutObjectKBObject.GetKBObject(kBModel) as Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel;
			if (layoutObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument resultDocument = new XmlDocument();
			XmlElement detailXml = resultDocument.CreateElement("detail");
			layoutObject.PatternPart.PanelElement.ToXml(detailXml);
			resultDocument.AppendChild(detailXml);

			return resultDocument;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		/// <summary>
		/// Double-checked lock on this instance. Unlike GetLayoutObjectXML, it reads the panel
		/// being designed (FormDesignerPart.KBObject), not the referenced layout object.
		/// </summary>
		private void LoadCurrentLayouts()
		{
			if (currentLayouts == null)
			{
				lock (this)
				{
					if (currentLayouts == null) // Double check
					{
						Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel layoutObject = FormDesignerPart.KBObject as Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel;
						XmlDocument resultDocument = new XmlDocument();
						XmlElement detailXml = resultDocument.CreateElement("detail");
						layoutObject.PatternPart.PanelElement.ToXml(detailXml);
						resultDocument.AppendChild(detailXml);

						currentLayouts = resultDocument;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first layout in this panel's current XML whose Platform and Orientation
		/// match those of layoutToFind, or null if none matches. A missing attribute counts as
		/// null, so a layout without Orientation matches only layouts that also lack it.
		/// </summary>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();
			string platform = (layoutToFind.Attributes["Platform"] == null) ? null : layoutToFind.Attributes["Platform"].Value;
			string orientation = (layoutToFind.Attributes["Orientation"] == null) ? null : layoutToFind.Attributes["Orientation"].Value;

			foreach (XmlNode currLayout in currentLayouts.SelectNodes("//layout"))
			{
				string currLayoutPlatform = (currLayout.Attributes["Platform"] == null) ? null : currLayout.Attributes["Platform"].Value;
				string currLayoutOrientation = (currLayout.Attributes["Orientation"] == null) ? null : currLayout.Attributes["Orientation"].Value;

				if (currLayoutPlatform == platform && currLayoutOrientation == orientation)
				{
					return currLayout;
				}
			}

			return null;
		}

		#endregion

		#region Generators

		/// <summary>
		/// The whole event is wrapped in one Composite/EndComposite pair, and the inherited layout
		/// code is stripped of its own markers. Unlike Start and Refresh, no user method call is
		/// emitted.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(EventsInternalId.ClientStart)]
		public string GenerateClientStartEvent()
		{
			StringBuilder generateClientStart = new StringBuilder();
			generateClientStart.AppendLine("Composite");
			this.AppendDynamicLayoutStandardCode(generateClientStart, SDForm.EventsInternalId.ClientStart, true);
			UserMethodGeneratorHelper generateRefreshHelper = new UserMethodGeneratorHelper(UserCodeSectionId.ClientStart);
			generateClientStart.AppendLine(generateRefreshHelper.GetUserSectionStart());
			generateClientStart.AppendLine(generateRefreshHelper.GetUserSectionEnd());
			generateClientStart.AppendLine("EndComposite");

			return generateClientStart.ToString();
		}

		/// <summary>
		/// Empty generated body; this event is the target of the Do line that GenerateStartEvent
		/// emits.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(EventsInternalId.UserStart)]
		public string GenerateUserStartEvent()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer(EventsInternalId.UserRefresh)]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		/// <summary>
		/// Emits inherited layout code, then an empty user section, then a Do call to the
		/// UserRefresh event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(EventsInternalId.Refresh)]
		public string GenerateRefreshEvent()
		{
			StringBuilder generateRefreshEvent = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(generateRefreshEvent, SDForm.EventsInternalId.Refresh, false);
			UserMethodGeneratorHelper generateRefreshHelper = new UserMethodGeneratorHelper(UserCodeSectionId.Refresh);
			generateRefreshEvent.AppendLine(generateRefreshHelper.GetUserSectionStart());
			generateRefreshEvent.AppendLine(generateRefreshHelper.GetUserSectionEnd());
			generateRefreshEvent.AppendLine("Do " + this.GetEventNameFromId(SDForm.EventsInternalId.UserRefresh));

			return generateRefreshEvent.ToString();
		}

		[BaseDesignerNodeMethodImplementer(EventsInternalId.Start)]
		public string GenerateStartEvent()
		{
			StringBuilder generateStartEvent = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(generateStartEvent, SDForm.EventsInternalId.Start, false);
			UserMethodGeneratorHelper generateStartHelper = new UserMethodGeneratorHelper(UserCodeSectionId.Start);
			generateStartEvent.AppendLine(generateStartHelper.GetUserSectionStart());
			generateStartEvent.AppendLine(generateStartHelper.GetUserSectionEnd());
			generateStartEvent.AppendLine("Do " + this.GetEventNameFromId(SDForm.EventsInternalId.UserStart));

			return generateStartEvent.ToString();
		}

		#endregion

		/// <summary>
		/// Null parameters and false for KeepUserParameters apply to every method this node
		/// generates.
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
		/// Collects the standard source of the given event from each LayoutContent node and wraps
		/// each non-blank piece in start and end marker comments that name its dynamic layout.
		/// </summary>
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode layoutContentNodeXMLnode in this.SelectElements<LayoutContentNode>(@".//LayoutContent"))
			{
				if (layoutContentNodeXMLnode is LayoutContentNode)
				{
					LayoutContentNode layoutContent = (layoutContentNodeXMLnode as LayoutContentNode);
					string parentSource = layoutContent.GetStandardMethodSource(eventId);
					if (removeCompositeMarker && !string.IsNullOrEmpty(parentSource))
					{
						// EndComposite must go first; removing "Composite" first would leave a
						// stray "End" behind.
						parentSource = Regex.Replace(parentSource, "EndComposite", "", RegexOptions.IgnoreCase);
						parentSource = Regex.Replace(parentSource, "Composite", "", RegexOptions.IgnoreCase);
					}

					if (!string.IsNullOrEmpty(parentSource) && !string.IsNullOrEmpty(parentSource.Trim()))
					{
						sb.AppendLine();
						sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
						sb.AppendLine(parentSource);
						sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					}
				}
			}
		}

		/// <summary>
		/// The activity list variables are always declared. Paging variables (two NUMERIC(10)) are
		/// added when any grid needs paging, search variables when any grid needs search, and the
		/// three confirmation variables when any action uses conditional confirmation. Each
		/// variable gets its own Variable instance.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable v = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", v);
			yield return new FormVariable(v, VariablesInternalId.ActivityList);

			v = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", v);
			yield return new FormVariable(v, VariablesInternalId.ActivityListItem);

			// Each Any below re-runs the grid selection, because GetGridNodes returns a new query
			// each time.
			IEnumerable<BaseGridNode> grids = GetGridNodes();

			if (grids.Any(grid => grid.RequiresPagingVariables()))
			{
				v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				v.Length = 10;
				yield return new FormVariable(v, VariablesInternalId.Start);

				v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				v.Length = 10;
				yield return new FormVariable(v, VariablesInternalId.Count);
			}

			if (grids.Any(grid => grid.RequiresSearchVariables()))
			{
				v = new Variable(varPart);
				v.Type = eDBType.VARCHAR;
				v.Length = 1000;
				yield return new FormVariable(v, VariablesInternalId.SearchText);

				v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				v.Length = 10;
				yield return new FormVariable(v, VariablesInternalId.SearchField);
			}

			if (this.ContainsConfirmActions())
			{
				v = new Variable(varPart);
				v.Type = eDBType.VARCHAR;
				v.Length = 100;
				yield return new FormVariable(v, VariablesInternalId.ConfirmMessage);

				v = new Variable(varPart);
				v.Type = eDBType.BOOLEAN;
				yield return new FormVariable(v, VariablesInternalId.ConfirmationRequired);

				v = new Variable(varPart);
				v.Type = eDBType.BOOLEAN;
				yield return new FormVariable(v, VariablesInternalId.ConfirmResponse);
			}

		}

		private bool ContainsConfirmActions()
		{
			return !SelectElements<ActionNode>(@"//Action[@Confirm=""Conditional""]").IsEmpty();
		}

		/// <summary>
		/// Includes both free-style and layout grids. Every caller triggers a new selection over
		/// the node tree.
		/// </summary>
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		/// <summary>
		/// Replaces the first node matching the expression. If nothing matches, nodeToReplace is
		/// null and the call throws.
		/// </summary>
		internal static void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlDocument webPanelDocument)
		{
			XmlNode nodeToReplace = webPanelDocument.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}

		/// <summary>
		/// Same as the static overload, but searches relative to the given node instead of a whole
		/// document.
		/// </summary>
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}

	#endregion
}
