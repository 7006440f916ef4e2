/*
 * Turns a designer tree into the XML layout and event code for a mobile panel, and supplies the
 * variables and commands that tree needs. GetLayout serializes the panel chosen in LayoutObject,
 * works out a size for each layout element, and fills it in this order: child content, on-demand
 * dialogs, floating buttons, toolbars and a search button, then removal of the definitions table
 * and of empty rows. The results are joined with each grid's own data. A cached copy of the
 * current panel's layouts is built on demand by GetCurrentLayoutFromXML and dropped at the start
 * and end of GetLayout. The event generators wrap code taken from LayoutContent nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Utils;
using System.Runtime.CompilerServices;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Declares the hidden variables, control and events this node contributes; each key that
	// GetVariables yields is declared here, and each method id has a matching
	// BaseDesignerNodeMethodImplementer generator below.
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NoVisible, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NoVisible, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.NoVisible, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.NoVisible, "ActivityListItem", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.ControlGroup, ControlVisibilityType_Enum.NoVisible, "TableConditionalConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Normal, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Normal, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title") ]
	[VariableDef("SearchField", VariableVisibilityType_Enum.NoVisible, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.NoVisible, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.NoVisible, "OrderedBy", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.NoVisible, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.NoVisible, "start", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.NoVisible, "ConfirmResponse", true) ]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Lazily built copy of the current panel's serialized layouts, shared between
		// LoadCurrentLayouts and GetCurrentLayoutFromXML; null means it must be rebuilt on next
		// use.
		private XmlDocument currentLayouts;

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null or empty Title falls back to the base caption, so an untitled node still
				// shows a caption.
				if(string.IsNullOrEmpty(this.Title))
				{
					return base.InternalCaption;
				}
				return this.Title;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("Title");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("Title", value);
			}
		}

		// With no value set, the default is resolved through GetDefaultValue, which reads it from
		// the designer settings.
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference LayoutObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<KBObjectReference>("LayoutObject");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("LayoutObject", value);
			}
		}


		// Only "LayoutObject" has a resolver; any other property name throws instead of returning
		// false, so new defaulted properties must be added here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<Settings.SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// An iterator, so each enumeration yields six new command instances: three grid sources,
		// then three attribute sources, in that order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();

			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}


		#region Layout Generation Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout()
		{
			// Clearing first makes any GetCurrentLayoutFromXML call during this run reserialize
			// the panel rather than reuse a copy from an earlier run.
			this.ClearCurrentLayoutCache();

			// The template comes from the panel referenced by LayoutObject; it throws if that
			// reference is missing or does not resolve to an SDPanel.
			XmlDocument currentLayoutXML = GetLayoutObjectXML(this.FormDesignerPart.Model);
			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// Each layout element is edited in place inside currentLayoutXML, so the InnerXml read
			// below already holds every generated layout.
			foreach (XmlNode currentLayout in currentLayoutXML.SelectNodes("//layout"))
			{
				LayoutSize size = GetLayoutSizeFromLayout(currentLayout);
				UpdateLayoutContent(currentLayout, size);
			}

			StringBuilder fullGridData = new StringBuilder();
			// InnerXml of the "detail" wrapper keeps only the layouts themselves, without the
			// wrapper element GetLayoutObjectXML added.
			fullGridData.Append(currentLayoutXML.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in this.GetGridNodes())
				grid.AppendGridData(fullGridData);

			// Cleared again so the cached layouts do not outlive this generation run.
			this.ClearCurrentLayoutCache();

			return fullGridData.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// An explicit formClass wins; a missing attribute gives null, which matches none of
			// the four names and falls through to the platform settings.
			string currentPlatform = layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;

			if (currentPlatform == "Small")
				return LayoutSize.Small;

			if (currentPlatform == "Medium")
				return LayoutSize.Medium;

			if (currentPlatform == "Large")
				return LayoutSize.Large;

			if (currentPlatform == "ExtraSmall")
				return LayoutSize.ExtraSmall;

			// Without formClass the platform size is shifted down one step. Example: platform size
			// "Medium" returns Small, "Large" returns Medium, and any unlisted size returns
			// ExtraSmall.
			currentPlatform = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

			if (currentPlatform == "Small")
				return LayoutSize.ExtraSmall;

			if (currentPlatform == "Medium")
				return LayoutSize.Small;

			if (currentPlatform == "Large")
				return LayoutSize.Medium;

			return LayoutSize.ExtraSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Order matters: dialogs, floating buttons and toolbars are added after the content
			// table is filled. Empty-row cleanup runs last so rows left empty by earlier steps are
			// also removed. The definitions table stays in layoutRoot until every generator that
			// receives layoutRoot has run.
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			// A layout without a MainContainer table cannot host dialogs, so generation stops with
			// an exception instead of silently dropping them.
			XPathExpression tableContainerXPath = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			XmlNode tableContainerNode = layoutRoot.SelectSingleNode(tableContainerXPath.Expression);
			if (tableContainerNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			//The dialogs SD Runtime needs are generated as tables with "OnDemand" visualization (dialogs do not have a
			//visualization property), find all nodes that contain OnDemand visualizations and generate them accordingly
			foreach (FiltersNode dialog in this.SelectElements(@"//Filters[@VisualizationMode='OnDemand']"))
			{
				var currentLayout = new XmlDocument();

				// Each dialog's layout is parsed into its own document and then imported, because
				// nodes cannot be appended across XmlDocuments.
				currentLayout.LoadXml(dialog.GetLayout(s, layoutRoot));
				var importedLayoutNode = tableContainerNode.OwnerDocument.ImportNode(currentLayout.DocumentElement, true);

				//Move the content of the dialog layout into the main container
				while (importedLayoutNode.FirstChild != null)
					tableContainerNode.AppendChild(importedLayoutNode.FirstChild);
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only action groups rendered as toolbars get an action bar; each one is imported as a
			// whole element and appended at the end of layoutRoot.
			foreach (ActionsNode actionBar in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionBarLayout = actionBar.GetLayout(s, layoutRoot);
				var currentLayout = new XmlDocument();

				currentLayout.LoadXml(actionBarLayout);
				var importedLayoutNode = layoutRoot.OwnerDocument.ImportNode(currentLayout.DocumentElement, true);

				layoutRoot.AppendChild(importedLayoutNode);
			}

			// Runs after the toolbars are added so the search button joins the first of those bars
			// when one exists.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs search supplies the button, so at most one search
			// button is added even when several grids need it.
			BaseGridNode requiresSearch = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

			if (requiresSearch == null)
				return;

			// The first actionBar in document order under this layout receives the button; when
			// there is none, a new empty bar is created at the end of layoutRoot.
			XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

			if (actionBar == null)
			{
				//This grid requires a search action, create the action bar if needed
				actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBar);
			}

			var currentLayout = new XmlDocument();

			currentLayout.LoadXml(requiresSearch.GetSearchButtonLayout(layoutRoot, s));
			var importedSearchButton = layoutRoot.OwnerDocument.ImportNode(currentLayout.DocumentElement, true);

			actionBar.AppendChild(importedSearchButton);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			// Rows are collected first and removed afterwards so that the selected node list is
			// not changed while it is being iterated.
			List<XmlNode> deletableRows = new List<XmlNode>();
			List<XmlNode> contentTables = null;

			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				//This row contains non-row non-cell non-table elements, skip
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
					continue;

				contentTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				//Rows without tables, or whose tables have no control name, are deleted
				if (contentTables.Count() != 0 && !contentTables.All(table => table.Attributes["controlName"] == null))
					continue;

				deletableRows.Add(row);
			}

			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression sdPanelContentContainerNodeXPath = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode sdPanelContentContainerNode = layoutRoot.SelectSingleNode(sdPanelContentContainerNodeXPath.Expression);

			// The ContentTable is where child content goes; without it nothing could be placed, so
			// an exception is thrown.
			if (sdPanelContentContainerNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

			StringBuilder dynamicLayout = new StringBuilder();

			// Children are visited in tree order, so their rows appear in the same order as the
			// nodes in the designer.
			foreach (BaseDesignerNode child in this.Children)
			{
				if (!(child is ISDLayoutGenerator))
					continue;

				string childLayout = (child as ISDLayoutGenerator).GetLayout(s, layoutRoot);

				// Children that produce no layout get no row, so no empty row/cell pair is written
				// for them.
				if (string.IsNullOrEmpty(childLayout))
					continue;

				// Each child's layout is wrapped in its own row and cell, giving a single-column
				// table with one row per child.
				dynamicLayout.Append(SDLayoutHelper.BeginTableRow());
				dynamicLayout.Append(SDLayoutHelper.BeginTableCell());
				dynamicLayout.Append(childLayout);
				dynamicLayout.Append(SDLayoutHelper.EndTableCell());
				dynamicLayout.Append(SDLayoutHelper.EndTableRow());
			}

			//Update the xml
			sdPanelContentContainerNode.InnerXml = dynamicLayout.ToString();

			// The row height fix runs before the full-screen pass, which then overwrites rowHeight
			// on rows holding grids or embedded pages.
			SDLayoutHelper.FixRowHeightProperties(sdPanelContentContainerNode);

			//Set the "rowHeight" of the rows that contain full screen items to 100% height
			UpdateRowStylePropertyForFullScreenItems(sdPanelContentContainerNode);

			this.ReplaceNode(sdPanelContentContainerNodeXPath, sdPanelContentContainerNode, layoutRoot);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			// Reads the designer settings to decide whether level-1 actions become floating
			// buttons or stay in the layout.
			Settings.SDPanelDesignerSettings formProperties = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<Settings.SDPanelDesignerSettings>();
			XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");

			// When level-1 actions are generated in the layout, the floating table is not needed
			// and is removed if the template has one.
			if (formProperties.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTable != null)
				{
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				}
				return;
			}

			StringBuilder floatingActionsLayout = new StringBuilder();

			foreach (ActionNode level1Action in this.SelectElements(@"//Action[@ButtonType=""Level1""]"))
			{
				// Level-1 actions already shown in a toolbar are skipped so the same action does
				// not appear twice.
				if (level1Action.IsIncludedInToolbar())
					continue;

				floatingActionsLayout.Append(SDLayoutHelper.BeginTableRow());
				floatingActionsLayout.Append(SDLayoutHelper.BeginTableCell());
				floatingActionsLayout.Append(level1Action.GetLayoutForButtonAction(layoutRoot));
				floatingActionsLayout.Append(SDLayoutHelper.EndTableCell());
				floatingActionsLayout.Append(SDLayoutHelper.EndTableRow());
			}

			// When the template has no FloatingActionsTable, the built rows are discarded.
			if (floatingActionsTable != null)
				floatingActionsTable.InnerXml = floatingActionsLayout.ToString();
		}


		// Takes plain objects and casts them to an XPath expression and two XML nodes; arguments
		// of other types throw an InvalidCastException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplaceNode = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);

			nodeToReplaceNode.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplaceNode);
		}
		// Replaces the first node under xmlNode that matches the expression with newNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReplaceNode(System.Xml.XPath.XPathExpression nodeToReplaceXPathExpresison, System.Xml.XmlNode newNode, System.Xml.XmlNode xmlNode)
		{
			XmlNode nodeToReplaceNode = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			nodeToReplaceNode.ParentNode.ReplaceChild(newNode, nodeToReplaceNode);
		}

		// The definitions table is removed from the final output; a layout without it is left
		// unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionsContainer = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

			if (controlDefinitionsContainer == null)
				return;

			controlDefinitionsContainer.ParentNode.RemoveChild(controlDefinitionsContainer);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			// Embedded page variables are referenced in the layout as "&" plus the variable name,
			// so their names are needed to find those data elements.
			IEnumerable<string> embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();

			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Prefixes "&" so the names compare directly with a data element's attribute value.
			return this.SelectElements(@"//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the node is or contains a full-screen item. Along the way it sets
		// rowHeight on each child of every table it visits: "100%" for children holding such an
		// item, "pd" for children with no rowHeight yet.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			// Full screen if its a grid or an embedded pages container.

			if (node.Name == "grid")
				return true;

			// A data element counts as full screen only when its attribute value is one of the
			// embedded page variables.
			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null &&
				embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
				return true;

			if (node.Name == "table")
			{
				bool[] res = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode rowNode = node.ChildNodes.Item(i);
					res[i] = this.UpdateRowStylePropertyForFullScreenItems(rowNode, embeddedPagesVariableNames);
					// A child that already has rowHeight and holds no full-screen item keeps its
					// value. Example: a table whose first row has a grid and whose second has
					// neither a grid nor rowHeight gets "100%" and "pd".
					if (rowNode.Attributes["rowHeight"] == null || res[i])
					{
						// Appending an attribute with an existing name replaces the old one, so an
						// earlier rowHeight is overwritten here.
						rowNode.Attributes.Append(rowNode.OwnerDocument.CreateAttribute("rowHeight"));
						rowNode.Attributes["rowHeight"].Value = res[i] ? "100%" : "pd";
					}
				}
				return res.Any(b => b);
			}

			bool any = false;
			// A tab element counts as full screen in itself, and its children are still visited so
			// that nested tables get their rowHeight updated.
			if (node.Name == "tab")
			{
				any = true;
			}
			foreach (XmlNode child in node.ChildNodes)
			{
				any |= this.UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
			}
			return any;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			// Serializes the panel chosen by LayoutObject, not the panel being edited, so this is
			// the template that GetLayout fills in.
			KBObjectReference sdPanelReference = this.LayoutObject;

			if (sdPanelReference == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			SDPanel sdPanel = sdPanelReference.GetKBObject(kBModel) as SDPanel;

			if (sdPanel == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument resultDocument = new XmlDocument();
			XmlElement detailElement = resultDocument.CreateElement("detail");
			// The panel element is written as children of a new "detail" element, which becomes
			// the document root.
			sdPanel.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Default);
			resultDocument.AppendChild(detailElement);

			return resultDocument;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadCurrentLayouts()
		{
			// Fast path without locking; the lock below repeats the check so that concurrent
			// callers build the document only once.
			if (this.currentLayouts != null)
				return;

			lock (this)
			{
				if (this.currentLayouts == null)
				{
					// Unlike GetLayoutObjectXML, this serializes the panel owned by this designer
					// part, so lookups return its current layouts rather than the template.
					SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
					XmlDocument layoutsDocument = new XmlDocument();
					XmlElement detailElement = layoutsDocument.CreateElement("detail");
					sdPanel.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Default);
					layoutsDocument.AppendChild(detailElement);
					this.currentLayouts = layoutsDocument;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			// Builds the cache if it is empty; it stays in place until ClearCurrentLayoutCache
			// runs.
			LoadCurrentLayouts();

			// A missing attribute becomes null, and null only matches another missing attribute,
			// so a layout without Platform matches only layouts without Platform.
			string currentPlatform = layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value;
			string currentOrientation = layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value;

			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string platform = layout.Attributes["Platform"] == null ? null : layout.Attributes["Platform"].Value;
				string orientation = layout.Attributes["Orientation"] == null ? null : layout.Attributes["Orientation"].Value;

				if (platform != currentPlatform)
					continue;

				if (orientation != currentOrientation)
					continue;

				// The first layout whose Platform and Orientation both match is returned, even if
				// later layouts also match.
				return layout;
			}

			//No layout was found that matches the criteria, return null
			return null;
		}
		#endregion

		#region IRuleGenerator Implementation
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{

			StringBuilder sb = new StringBuilder();

			// ClientStart is wrapped in a single Composite block; the layout code placed inside
			// has its own markers removed below so the blocks do not nest.
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper standardMethodSourceHelper = new UserMethodGeneratorHelper("ClientStart");
			// The user section markers bound the region kept for hand-written code, between the
			// generated layout code and the closing marker.
			sb.AppendLine(standardMethodSourceHelper.GetUserSectionStart());
			sb.AppendLine(standardMethodSourceHelper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");


			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// Produces no generated code; the user event is only called from Start.
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// Refresh is not wrapped in Composite, so layout code keeps any markers it contains.
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper standardMethodSourceHelper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(standardMethodSourceHelper.GetUserSectionStart());
			sb.AppendLine(standardMethodSourceHelper.GetUserSectionEnd());
			// The user refresh event is called after the generated code and the user section.
			sb.AppendLine($"Do {this.GetEventNameFromId("UserRefresh")}");
			return sb.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{

			StringBuilder sb = new StringBuilder();

			//The "Start" event contain any necessary code from the dynamic layouts
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper standardMethodSourceHelper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(standardMethodSourceHelper.GetUserSectionStart());
			sb.AppendLine(standardMethodSourceHelper.GetUserSectionEnd());
			sb.AppendLine($"Do {this.GetEventNameFromId("UserStart")}");

			return sb.ToString();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are generated for any of this node's methods.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			// Only LayoutContent nodes that are LayoutContentNode instances add code; other
			// matches are skipped.
			foreach (BaseDesignerNode layout in this.SelectElements(".//LayoutContent"))
			{
				if (!(layout is LayoutContentNode))
					continue;

				LayoutContentNode layoutContentNode = layout as LayoutContentNode;

				string source = layoutContentNode.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !string.IsNullOrEmpty(source))
				{
					// EndComposite is removed before Composite; in the other order, "EndComposite"
					// would leave a stray "End". Matching ignores case.
					source = Regex.Replace(source, "EndComposite", "", RegexOptions.IgnoreCase);
					source = Regex.Replace(source, "Composite", "", RegexOptions.IgnoreCase);
				}

				// Null, empty and whitespace-only sources add nothing, not even the marker
				// comments.
				if (string.IsNullOrEmpty(source))
					continue;

				if (string.IsNullOrEmpty(source.Trim()))
					continue;

				sb.AppendLine();
				// Start and end comments naming the source layout bracket each inherited block, so
				// the generated code shows where it came from.
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(source);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}

		}
		#endregion

		#region IVariablesGenerator Implementation
		// An iterator: variables are built only as the caller enumerates, and each block creates a
		// new Variable even though v is reused.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			{
				Variable v;

				{
					// The activity list variables are yielded for every panel, whatever its grids
					// or actions.
					v = new Variable(varPart);
					// The type is parsed from its name into the variable, so it depends on a type
					// with that name being in the model.
					DataType.ParseInto(varPart.Model, "SELDAZOActivityList", v);
					yield return new FormVariable(v, "ActivityList");
				}

				{
					v = new Variable(varPart);
					DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", v);
					yield return new FormVariable(v, "ActivityListItem");
				}

				IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

				// The paging pair is added once if any grid needs it, however many grids do.
				if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
				{
					{
						v = new Variable(varPart);
						v.Type = eDBType.NUMERIC;
						v.Length = 10;
						yield return new FormVariable(v, "start");
					}

					{
						v = new Variable(varPart);
						v.Type = eDBType.NUMERIC;
						v.Length = 10;
						yield return new FormVariable(v, "count");
					}
				}

				// The search text allows up to 1000 characters; the field selector is numeric.
				if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
				{
					{
						v = new Variable(varPart);
						v.Type = eDBType.VARCHAR;
						v.Length = 1000;
						yield return new FormVariable(v, "SearchText");
					}

					{
						v = new Variable(varPart);
						v.Type = eDBType.NUMERIC;
						v.Length = 10;
						yield return new FormVariable(v, "SearchField");
					}
				}

				// The confirmation variables are needed only when at least one action has a
				// conditional confirmation.
				if (this.ContainsConfirmActions())
				{
					{
						v = new Variable(varPart);
						v.Type = eDBType.VARCHAR;
						v.Length = 100;
						yield return new FormVariable(v, "ConfirmMessage");
					}

					{
						v = new Variable(varPart);
						v.Type = eDBType.Boolean;
						yield return new FormVariable(v, "ConfirmationRequired");
					}

					{
						v = new Variable(varPart);
						v.Type = eDBType.Boolean;
						yield return new FormVariable(v, "ConfirmResponse");
					}
				}
			}
		}
		#endregion

		#region Helper Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContainsConfirmActions()
		{
			// True as soon as any Action node has Confirm set to "Conditional".
			return !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(this.SelectElements(@"//Action[@Confirm=""Conditional""]"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both free-style and layout grids are returned; a matched node that is not a
			// BaseGridNode comes back as null.
			return this.SelectElements(@"//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20913;
		}

		#endregion
	}
}
