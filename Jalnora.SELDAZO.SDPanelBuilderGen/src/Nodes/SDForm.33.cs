/*
 * Builds the layout XML for an SD panel and the source of its standard events. GetLayout
 * serializes the referenced layout object and, for each layout element, runs UpdateLayoutContent.
 * That step fills ContentTable from the child layout generators, then adds on-demand filter
 * dialogs, floating action buttons and toolbar action bars, and drops the controls definitions
 * table and empty rows. Grid data is appended after the layouts. GenerateStartEvent,
 * GenerateClientStartEvent and GenerateRefreshEvent put code inherited from LayoutContent nodes
 * before an empty user section. GetVariables declares variables according to the grids and confirm
 * actions found. currentLayouts caches this panel's own serialized layouts for
 * GetCurrentLayoutFromXML and is cleared at both ends of GetLayout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions;
using Jalnora.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The attributes declare the node, plus the variables, control and events it references; each
	// MethodDef name is bound to a generator method below through
	// BaseDesignerNodeMethodImplementer with the same name.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("SearchField", VariableVisibilityType_Enum.References, "SearchField")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.References, "ConfirmationRequired")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.References, "ConfirmMessage")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.References, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.References, "ActivityListItem")]
	[VariableDef("count", VariableVisibilityType_Enum.References, "count")]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.References, "OrderedBy")]
	[VariableDef("SearchText", VariableVisibilityType_Enum.References, "SearchText")]
	[VariableDef("start", VariableVisibilityType_Enum.References, "start")]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.References, "ConfirmResponse")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.View, ControlVisibilityType_Enum.References, "TableConditionalConfirm")]
	[MethodDef(name: "Start", MethodType = MethodType_Enum.WindowBeforeStart, MethodVisibility = MethodVisibilityType_Enum.Referenced, Description = "Start")]
	[MethodDef(name: "ClientStart", MethodType = MethodType_Enum.WindowBeforeStart, MethodVisibility = MethodVisibilityType_Enum.Referenced, Description = "ClientStart")]
	[MethodDef(name: "UserRefresh", MethodType = MethodType_Enum.UserDefined, MethodVisibility = MethodVisibilityType_Enum.Public, Description = "'U_Refresh'", GenerateRecursively = false)]
	[MethodDef(name: "UserStart", MethodType = MethodType_Enum.UserDefined, MethodVisibility = MethodVisibilityType_Enum.Public, Description = "'U_Start'", GenerateRecursively = false)]
	[MethodDef(name: "Refresh", MethodType = MethodType_Enum.WindowBeforeStart, MethodVisibility = MethodVisibilityType_Enum.Referenced, Description = "Refresh")]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Serialized copy of this panel's own KB object, not of LayoutObject; it stays null until
		// LoadCurrentLayouts fills it and returns to null through ClearCurrentLayoutCache.
		private XmlDocument currentLayouts;

		// Falls back to the base caption when Title is null or empty, so an untitled panel still
		// shows a caption.
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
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
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>("Title"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Title", value); }
		}

		// The value is resolved by name through the resolver; GetDefaultValue supplies it from the
		// designer settings.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<KBObjectReference>("LayoutObject"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("LayoutObject", value); }
		}

		// Only "LayoutObject" has a default, read from SDPanelDesignerSettings; any other property
		// name throws, with the name and this node's path in the message.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (String.Equals(propertyName, "LayoutObject"))
			{
				value = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		// Iterator method: each enumeration creates six new command instances, always in the same
		// order.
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

		// Runs the whole layout generation. It also copies Title into the KB object's description.
		// The returned text is the inner XML of the detail root, so the layouts come without that
		// wrapper, followed by whatever each grid appends.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout()
		{
			// Clearing first means a snapshot loaded by an earlier GetCurrentLayoutFromXML call
			// made outside GetLayout is read again here.
			ClearCurrentLayoutCache();

			// This document comes from the referenced layout object and is separate from the
			// cache, which is built from this panel's own object.
			XmlDocument layoutXML = this.GetLayoutObjectXML(this.FormDesignerPart.Model);
			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
			// Every layout element in the document is rewritten in place with the size derived
			// from its own form class or platform settings.
			foreach (XmlNode layoutDefinitionNode in layoutXML.SelectNodes("//layout"))
			{
				LayoutSize layoutSize = GetLayoutSizeFromLayout(layoutDefinitionNode);

				this.UpdateLayoutContent(layoutDefinitionNode, layoutSize);
			}

			StringBuilder gridDataStringbuilder = new StringBuilder();
			gridDataStringbuilder.Append(layoutXML.DocumentElement.InnerXml);

			foreach (BaseGridNode g in GetGridNodes())
			{
				g.AppendGridData(gridDataStringbuilder);
			}

			// Clearing again keeps the snapshot from outliving this pass, so the next pass
			// reflects any edits made in between.
			ClearCurrentLayoutCache();
			return gridDataStringbuilder.ToString();
		}

		// Requires a direct table child with a formClass attribute. Known class names map one to
		// one. Otherwise the platform settings size maps one step smaller: "Medium" gives Small,
		// "Large" gives Medium. Anything else gives ExtraSmall.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string formClassName = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
			switch (formClassName)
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

			formClassName = Convert.ToString(SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size);
			switch (formClassName)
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			//Order here is important
			this.GenerateSDPanelContent(layoutRoot, s);
			// Content is generated first because it replaces ContentTable's children. Dialogs then
			// land in MainContainer, and action bars are appended at the layout root.
			this.GenerateDialogs(layoutRoot, s);
			this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			this.GenerateActionBars(layoutRoot, s);
			// The controls definitions table is removed only after every generator has been handed
			// layoutRoot, which still contains it while they run.
			RemoveControlDefinitionsFromLayout(layoutRoot);
			// Runs last so rows left empty by earlier steps are caught. For example, the row that
			// held a FloatingActionsTable removed by the settings keeps only its cells, so it gets
			// deleted.
			this.CleanupEmptyRows(layoutRoot);
		}
		
		// Requires a MainContainer table and throws without one. The expression is compiled only
		// to pass its text on to SelectSingleNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTableExpression = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			XmlNode mainLayoutContainer = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
			if(mainLayoutContainer == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Only filters shown on demand become dialogs; the children of each generated root
			// element are moved into MainContainer, and the root element itself is left behind.
			foreach (FiltersNode filters in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument externalNodeDoc = new XmlDocument();
				externalNodeDoc.LoadXml(filters.GetLayout(s, layoutRoot));

				XmlNode layoutDoc = mainLayoutContainer.OwnerDocument.ImportNode(externalNodeDoc.DocumentElement, true);
				// AppendChild moves the node out of layoutDoc, so FirstChild advances until every
				// child is moved.
				while (layoutDoc.FirstChild != null)
				{
					mainLayoutContainer.AppendChild(layoutDoc.FirstChild);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only actions rendered as a toolbar are turned into action bars; each one's whole
			// root element is appended at the end of the layout root.
			foreach(ActionsNode actions in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionBarLayout = actions.GetLayout(s, layoutRoot);
				XmlDocument actionBarXml = new XmlDocument();
				actionBarXml.LoadXml(actionBarLayout);
				XmlNode actionBarDoc = layoutRoot.OwnerDocument.ImportNode(actionBarXml.DocumentElement, true);
				layoutRoot.AppendChild(actionBarDoc);
			}

			//At this point all the toolbars were generated. If there is a grid that requires 
			//a search action, its layout is added to an action bar.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Only the first grid that needs a search action adds a button. It goes into the first
		// actionBar under the layout root in document order. If there is none, an empty actionBar
		// is created at the end of the layout root.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode grid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid != null)
			{
				// The parentheses make [1] pick the first match overall; without them the XPath
				// would pick the first actionBar child of each parent.
				XmlNode insertPlaceNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				XmlDocument searchActionDoc = null;
				if (insertPlaceNode == null)
				{
					insertPlaceNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(insertPlaceNode);
				}

				searchActionDoc = new XmlDocument();
				searchActionDoc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
				XmlNode searchActionNode = layoutRoot.OwnerDocument.ImportNode(searchActionDoc.DocumentElement, true);
				insertPlaceNode.AppendChild(searchActionNode);
			}
		}

		// A row is deleted when its descendants are only rows, cells and tables and no descendant
		// table has a controlName. For example, row/cell/table/row/cell goes, but a row holding
		// table controlName="X" stays.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			// The path starts at the document root, so rows in every layout of the document are
			// examined on each call.
			XmlNodeList rowNodes = layoutRoot.SelectNodes("//row");
			List<XmlNode> deletableRows = new List<XmlNode>();
			foreach (XmlNode row in rowNodes)
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (tables.Count == 0 || tables.All(table => table.Attributes["controlName"] == null))
				{
					deletableRows.Add(row);
				}
			}
			// Rows are collected first and removed afterwards, so the selected node list is not
			// changed while it is being walked.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Requires a ContentTable and throws without one. Each child that implements
		// ISDLayoutGenerator and returns non-empty text becomes one row with one cell, kept in
		// Children order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTableExpression = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode contentTableNode = null;
			contentTableNode = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
			if (contentTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder gridNodesWebPanelDocument = new StringBuilder();

			foreach (BaseDesignerNode n in this.Children)
			{
				if (!(n is ISDLayoutGenerator))
					continue;

				string nodeStart = (n as ISDLayoutGenerator).GetLayout(s, layoutRoot);

				if (string.IsNullOrEmpty(nodeStart))
					continue;

				gridNodesWebPanelDocument.Append(SDLayoutHelper.BeginTableRow());
				gridNodesWebPanelDocument.Append(SDLayoutHelper.BeginTableCell());
				gridNodesWebPanelDocument.Append(nodeStart);
				gridNodesWebPanelDocument.Append(SDLayoutHelper.EndTableCell());
				gridNodesWebPanelDocument.Append(SDLayoutHelper.EndTableRow());
			}
			
			// Setting InnerXml discards whatever rows the layout object had in ContentTable.
			contentTableNode.InnerXml = gridNodesWebPanelDocument.ToString();

			// Row heights are fixed first; the full-screen pass then forces 100% where needed and
			// fills "pd" where no height was set.
			SDLayoutHelper.FixRowHeightProperties(contentTableNode);
			UpdateRowStylePropertyForFullScreenItems(contentTableNode);
			// The typed private overload is chosen here, since its parameter types match the
			// arguments more closely than the object overload.
			this.ReplaceNode(contentTableExpression, contentTableNode, layoutRoot);
		}

		// When level 1 actions are generated in the layout itself, the floating table is removed
		// and nothing else happens. Otherwise each level 1 action that is not already in a toolbar
		// gets its own row in that table.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			XmlNode floatingActionsTableNode;
			StringBuilder fabWebPanelDocument;

			SDPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			floatingActionsTableNode = layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTableNode != null)
				{
					floatingActionsTableNode.ParentNode.RemoveChild(floatingActionsTableNode);
				}
				return;
			}

			fabWebPanelDocument = new StringBuilder();

			foreach (BaseDesignerNode n in this.SelectElements(@"//Action[@ButtonType=""Level1""]"))
			{
				ActionNode action = n as ActionNode;

				// Actions included in a toolbar are skipped so they are not rendered twice.
				if(!action.IsIncludedInToolbar())
				{
					fabWebPanelDocument.Append(SDLayoutHelper.BeginTableRow());
					fabWebPanelDocument.Append(SDLayoutHelper.BeginTableCell());
					fabWebPanelDocument.Append(action.GetLayoutForButtonAction(layoutRoot));
					fabWebPanelDocument.Append(SDLayoutHelper.EndTableCell());
					fabWebPanelDocument.Append(SDLayoutHelper.EndTableRow());
				}
			}
			// Without a FloatingActionsTable in the layout, the built rows are dropped.
			if (floatingActionsTableNode != null)
			{
				floatingActionsTableNode.InnerXml = fabWebPanelDocument.ToString();
			}
		}

		// Takes object and casts it, so the argument must be an XmlNode. A missing table is not an
		// error.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlsDefinitionTableNode = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlsDefinitionTableNode != null)
			{
				controlsDefinitionTableNode.ParentNode.RemoveChild(controlsDefinitionTableNode);
			}
		}

		// Computes the embedded page variable names once and hands them to the recursive overload.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Names get the & prefix so they compare directly with the attribute value of data
			// elements. The projection is deferred, so each Contains call in the recursion
			// enumerates it again.
			return SelectElements("//EmbeddedPage").Select(n => $"&{n.GetVariableNameFromId("EmbeddedPage")}");
		}

		// Returns whether the subtree holds a full-screen item: a grid, a data element bound to an
		// embedded page variable, or a tab. Tables mark each child row on the way back up.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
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
				// One flag per child row, so the table's result is true if any of its rows is full
				// screen.
				bool[] currentRowIsFullScreenItem = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode row = node.ChildNodes.Item(i);
					currentRowIsFullScreenItem[i] = UpdateRowStylePropertyForFullScreenItems(row, embeddedPagesVariableNames);
					// A full-screen row always gets "100%". Other rows keep an existing height and
					// get "pd" only when none was set. Example: a grid row becomes 100%, a text
					// row with rowHeight="50" keeps 50, and the table reports true so its own
					// parent row also becomes 100%.
					if (row.Attributes["rowHeight"] == null || currentRowIsFullScreenItem[i])
					{
						// Appending an attribute whose name already exists replaces the old
						// attribute, so an existing height is overwritten rather than duplicated.
						row.Attributes.Append(row.OwnerDocument.CreateAttribute("rowHeight"));
						row.Attributes["rowHeight"].Value = currentRowIsFullScreenItem[i] ? "100%" : "pd";
					}
				}
				return currentRowIsFullScreenItem.Any(b => b);
			}

			// A tab counts as full screen whatever it holds, yet its children are still visited so
			// nested tables get their heights.
			bool isFullScreenRow = false;
			if(node.Name == "tab")
			{
				isFullScreenRow = true;
			}

			foreach (XmlNode n in node.ChildNodes)
			{
				// The non-short-circuit |= keeps visiting every child even after a true result,
				// which the row height updates below depend on.
				isFullScreenRow |= UpdateRowStylePropertyForFullScreenItems(n, embeddedPagesVariableNames);
			}
			return isFullScreenRow;
		}

		// Both a missing reference and a reference that does not resolve to an SDPanel throw the
		// same not-found error. The panel element is serialized in extended format under a new
		// detail root.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObjectReference = this.LayoutObject;
			if (layoutObjectReference == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			SDPanel layoutObject = layoutObjectReference.GetKBObject(kBModel) as SDPanel;
			if (layoutObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			XmlDocument result = new XmlDocument();
			XmlElement detailElement = result.CreateElement("detail");
			layoutObject.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Extended);
			result.AppendChild(detailElement);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}

		// Double-checked locking on this instance: the unlocked check skips the lock once loaded,
		// and the second check stops two threads from both serializing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadCurrentLayouts()
		{
			SDForm sdform = this;
			bool lockWasTaken = false;

			if (this.currentLayouts == null)
			{
				try
				{
					// The lockWasTaken overload lets the finally block release the monitor only
					// when it was actually acquired.
					Monitor.Enter(sdform, ref lockWasTaken);

					if (this.currentLayouts == null)
					{
						SDPanel layoutObject = this.FormDesignerPart.KBObject as SDPanel;
						XmlDocument doc = new XmlDocument();
						XmlElement detailElement = doc.CreateElement("detail");
						layoutObject.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Extended);
						doc.AppendChild(detailElement);
						this.currentLayouts = doc;
					}
				}
				finally
				{
					if (lockWasTaken)
					{
						Monitor.Exit(sdform);
					}
				}
			}
		}

		// Finds the cached layout whose Platform and Orientation both equal those of layoutToFind,
		// with ordinal case-sensitive comparison. A missing attribute counts as null and matches
		// only another missing one. Example: Platform="Android" with no Orientation matches no
		// layout that has an Orientation. Returns the first match, or null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string platform;

			if (layoutToFind.Attributes["Platform"] != null)
			{
				platform = layoutToFind.Attributes["Platform"].Value;
			}
			else
			{
				platform = null;
			}

			string orientation;
			if (layoutToFind.Attributes["Orientation"] != null)
			{
				orientation = layoutToFind.Attributes["Orientation"].Value;
			}
			else
			{
				orientation = null;
			}

			foreach (XmlNode node in currentLayouts.SelectNodes("//layout"))
			{
				string layoutPlatform = node.Attributes["Platform"] == null ? null : node.Attributes["Platform"].Value;
				string layoutOrientation = node.Attributes["Orientation"] == null ? null : node.Attributes["Orientation"].Value;

				if (string.Equals(layoutPlatform, platform))
				{
					if (string.Equals(layoutOrientation, orientation))
					{
						return node;
					}
				}

			}

			return null;
		}


		// The inherited layout code has its own markers stripped, leaving this single
		// Composite/EndComposite pair around the whole event.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

			UserMethodGeneratorHelper umg = new UserMethodGeneratorHelper("ClientStart");

			sb.AppendLine(umg.GetUserSectionStart());
			sb.AppendLine(umg.GetUserSectionEnd());

			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		// An empty result leaves this user event without a generated body.
		[BaseDesignerNodeMethodImplementer("UserStart")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateUserStartEvent()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		// Inherited layout code and an empty user section come first; the last line calls the
		// UserRefresh event by its generated name.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);

			UserMethodGeneratorHelper umg = new UserMethodGeneratorHelper("Refresh");

			sb.AppendLine(umg.GetUserSectionStart());
			sb.AppendLine(umg.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}

		// Same shape as the Refresh event, ending with a call to the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Start", false);

			UserMethodGeneratorHelper umg = new UserMethodGeneratorHelper("Start");

			sb.AppendLine(umg.GetUserSectionStart());
			sb.AppendLine(umg.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		// No parameters are generated for any of the declared methods.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Collects, for each LayoutContentNode, its standard source for eventId and wraps it in
		// start and end marker comments naming the dynamic layout.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode n in SelectElements(".//LayoutContent"))
			{
				if (!(n is LayoutContentNode))
					continue;

				LayoutContentNode m = n as LayoutContentNode;

				string composite = m.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && !String.IsNullOrEmpty(composite))
				{
					// "EndComposite" has to go before "Composite"; the reverse order would leave
					// "End" behind. The match ignores case and applies anywhere in the text.
					composite = Regex.Replace(composite, "EndComposite", "", RegexOptions.IgnoreCase);
					composite = Regex.Replace(composite, "Composite", "", RegexOptions.IgnoreCase);
				}

				// Sources that are null, empty or only whitespace add nothing, not even the marker
				// comments.
				if (String.IsNullOrEmpty(composite) || String.IsNullOrEmpty(composite.Trim()))
					continue;

				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", m.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(composite);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", m.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		// Iterator method: ActivityList and ActivityListItem are always declared. Paging, search
		// and confirmation variables follow only when some grid or conditional confirm action
		// needs them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable activityList = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityList);
			yield return new FormVariable(activityList, "ActivityList");

			Variable activityListItem = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItem);
			yield return new FormVariable(activityListItem, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

			// Any stops at the first grid that needs paging; the grid list is enumerated again for
			// the search check.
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

			if (ContainsConfirmActions())
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR, Length = 100 }, "ConfirmMessage");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "ConfirmationRequired");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "ConfirmResponse");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContainsConfirmActions()
		{
			// True when at least one action asks for conditional confirmation, which is what the
			// three confirmation variables serve.
			return !SelectElements(@"//Action[@Confirm=""Conditional""]").IsEmpty();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both grid kinds are cast with as, so every element is returned as a BaseGridNode
			// reference.
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20913;
		}
		
		// Object-typed overload: the arguments must be an XPathExpression, an XmlNode and an
		// XmlNode. The expression has to match a node that has a parent, and that node is swapped
		// for newNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
