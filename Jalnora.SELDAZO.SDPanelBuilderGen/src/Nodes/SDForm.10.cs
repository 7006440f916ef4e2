/*
 * Builds the layout XML and the event source for a designer root node that describes an SD panel.
 * GetLayout serializes the panel of the referenced layout object and reworks each layout element
 * in place, using a size class taken from that layout. The reworked layout gets the child node
 * content, on-demand filter dialogs, floating level-1 actions, toolbars and a search button;
 * definition tables and empty rows are then stripped, and grid data is appended after the layout
 * XML. The panel's own layouts are cached in currentLayouts, which is filled on first lookup and
 * cleared at the start and end of GetLayout. Variables and the Start, Refresh and ClientStart
 * events are emitted according to the grids, actions and layout content nodes found under this
 * node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.ObjectsGenerators;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Packages;
using Artech.Common;
using Artech.Common.Helpers.Object;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Registers the node and declares its variables, event methods and control by id; GetVariables
	// yields FormVariable entries under these variable ids, and the implementer methods below are
	// bound to the MethodDef ids.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.IfUsed, "ConfirmResponse", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.IfUsed, "ConfirmMessage", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.IfUsed, "SearchField", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.IfUsed, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.IfUsed, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.IfUsed, "ConfirmationRequired", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.IfUsed, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.IfUsed, "start", true)]
	[VariableDef("count", VariableVisibilityType_Enum.IfUsed, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.IfUsed, "OrderedBy", true)]

	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Standard, MethodVisibilityType_Enum.Internal, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Internal, "Refresh", false)]

	[ControlDef("TableConditionalConfirm", ControlType_Enum.VisibleControl, ControlVisibilityType_Enum.IfUsed, "TableConditionalConfirm", true)]

	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,INodeGetDefaultValue, ISDRootLayoutGenerator,IGetCommands
	{
		// Serialized panel element of this node's own SD panel, under a "detail" root; null means
		// not loaded yet, and LoadCurrentLayouts fills it on demand.
		private XmlDocument currentLayouts;

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Title is null or empty.
				if (String.IsNullOrEmpty(this.Title))
					return base.InternalCaption;

				return Title;
			}
		}

		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// The SD panel whose panel element is the template that GetLayout rewrites; its default is
		// taken from the designer settings through GetDefaultValue.
		[NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { this.SetPropertyValue("LayoutObject", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only "LayoutObject" has a resolver, so this method either returns true or throws,
			// never false; the exception names the property and this node's path.
			if (propertyName == "LayoutObject")
			{
				value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Commands are yielded lazily in this fixed order, a new instance on each enumeration.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider() ;
			yield return new CommandAddGridFromSDT() ;
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT() ;
			yield return new CommandAddAttributesFromDataProvider() ;
		}

		public string GetLayout()
		{
			// Clearing first means later layout lookups reload the panel after the description is
			// set below, and clearing again at the end keeps the snapshot from outliving this
			// call.
			ClearCurrentLayoutCache();
			XmlDocument layoutContents = GetLayoutObjectXML(this.FormDesignerPart.Model);
			(this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).SetPropertyValue("description", Title);

			// Every layout element of the template is rewritten in place, each with its own size
			// class.
			foreach (XmlNode layout in layoutContents.SelectNodes("//layout"))
			{
				LayoutSize layoutSize = GetLayoutSizeFromLayout(layout);
				UpdateLayoutContent(layout, layoutSize);
			}

			StringBuilder sb = new StringBuilder();
			// Only the inner XML is taken, so the "detail" wrapper built by GetLayoutObjectXML is
			// left out of the result.
			sb.Append(layoutContents.DocumentElement.InnerXml);

			foreach (BaseGridNode gridNode in GetGridNodes())
			{
				gridNode.AppendGridData(sb);
			}

			ClearCurrentLayoutCache();
			return sb.ToString();
		}

		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// Requires a direct "table" child with a formClass attribute; a known formClass wins,
			// for example "Medium" gives Md.
			string size = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
			switch(size)
			{
				case "ExtraSmall":
					return LayoutSize.Xs;
				case "Small":
					return LayoutSize.Sm;
				case "Medium":
					return LayoutSize.Md;
				case "Large":
					return LayoutSize.Lg;
			}
			// Otherwise the platform size is used, one step smaller: "Large" gives Md, "Medium"
			// gives Sm, "Small" gives Xs, and any other value gives Xs.
			size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			switch (size)
			{
				case "Small":
					return LayoutSize.Xs;
				case "Medium":
					return LayoutSize.Sm;
				case "Large":
					return LayoutSize.Md;
			}
			return LayoutSize.Xs;
		}

		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			// The content table is filled before the other parts are appended; empty rows are
			// pruned last, so rows left with nothing once the definitions table is removed are
			// pruned too.
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			// The main container must exist, since dialogs are added to it.
			XPathExpression xpathToMainTable = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			XmlNode mainTableNode = (XmlNode)layoutRoot.SelectSingleNode(xpathToMainTable.Expression);
			if(mainTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Each on-demand filter produces its own layout, which is parsed and imported into the
			// target document.
			foreach (FiltersNode filterNode in base.SelectElements<FiltersNode>(@"//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument formXmlDocument = new XmlDocument();
				formXmlDocument.LoadXml(filterNode.GetLayout(s, layoutRoot));
				XmlNode formTable = (XmlNode)mainTableNode.OwnerDocument.ImportNode(formXmlDocument.DocumentElement, true);
				// AppendChild moves the node out of formTable, so FirstChild advances until all
				// children are moved; the imported wrapper element itself is dropped.
				while (formTable.FirstChild != null)
				{
					mainTableNode.AppendChild(formTable.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only direct children rendered as a toolbar get an action bar, each appended at the
			// end of the layout root in child order.
			foreach (ActionsNode actionsNode in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				var actionBarXmlString = actionsNode.GetLayout(s, layoutRoot);
				var actionBarXmlDocument = new XmlDocument();
				actionBarXmlDocument.LoadXml(actionBarXmlString);
				var  actionBarTable = (XmlNode)layoutRoot.OwnerDocument.ImportNode(actionBarXmlDocument.DocumentElement, true);
				layoutRoot.AppendChild(actionBarTable);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid needing a search action is used, so several such grids still add
			// a single search button.
			BaseGridNode gridNode = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (gridNode == null)
			{
				return;
			}

			// The first action bar in document order is reused, which can be one just appended by
			// a toolbar; an empty one is created only when none exists.
			XmlNode actionBar = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (actionBar == null) //if there is none, create one in layout root
			{
				actionBar = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element,"actionBar",null);
				layoutRoot.AppendChild(actionBar);
			}
			XmlDocument searchActionBar = new XmlDocument();
			searchActionBar.LoadXml(gridNode.GetSearchButtonLayout(layoutRoot, s));
			var search = layoutRoot.OwnerDocument.ImportNode(searchActionBar.DocumentElement, true);
			actionBar.AppendChild(search);
		}

		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
						List<XmlNode> deletableRows = new List<XmlNode>();

						// we need to delete empty (non-visible) rows

						// first, collect all of them
						XmlNodeList rows = layoutRoot.SelectNodes("//row");
						foreach (XmlNode row in rows)
						{
							List<XmlNode> tablesInRow = new List<XmlNode>(row.SelectNodes(@".//table").OfType<XmlNode>());

							// A row can go only when everything below it is rows, cells or tables
							// and none of those tables carries a controlName; a named table, even
							// an empty one, keeps the row.
							if (row.SelectNodes(@".//*[not(self::row or self::cell or self::table)]").Count == 0 // empty row has no controls keeping it visible
								&& tablesInRow.All(table => table.Attributes["controlName"] == null))
							{
								deletableRows.Add(row);
							}
						}

						// now delete them
						deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression xpathToContentTable;
			xpathToContentTable = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode contentTableNode = (XmlNode)layoutRoot.SelectSingleNode(xpathToContentTable.Expression);

			if (contentTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();
			// Children that don't generate layout, or return null or empty XML, add no row.
			foreach (BaseDesignerNode child in Children)
			{
				string xml = null;
				if (child is ISDLayoutGenerator)
				{
					xml = ((ISDLayoutGenerator)child).GetLayout(s, layoutRoot);
				}

				// Each non-empty child layout gets its own row and cell, in child order.
				if (!string.IsNullOrEmpty(xml))
				{
					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.BeginTableCell());

					sb.Append(xml);

					sb.Append(SDLayoutHelper.EndTableCell());
					sb.Append(SDLayoutHelper.EndTableRow());
				}
			}

			// Setting InnerXml replaces whatever the template's content table held.
			contentTableNode.InnerXml = sb.ToString();
			// Row heights are fixed from the explicit grid heights first; the full-screen pass
			// then sets "100%" or "pd" rowHeight values through the table tree.
			SDLayoutHelper.FixRowHeightProperties(contentTableNode, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(contentTableNode);
			this.ReplaceNode(xpathToContentTable, contentTableNode, layoutRoot);
		}

		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			// Maps grid control name to ScrollHeight for grids with an explicit height other than
			// "100%"; those are handled by the full-screen pass instead. Two grids with the same
			// control name make ToDictionary throw.
			return GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%").ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			XmlNode floatingActionButtonTableNode = (XmlNode)layoutRoot.SelectSingleNode(XPathExpression.Compile(@".//table[@controlName=""FloatingActionsTable""]").Expression);
			var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();
			// When level-1 actions go into the layout, the floating table is removed entirely.
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if(floatingActionButtonTableNode != null)
					floatingActionButtonTableNode?.ParentNode?.RemoveChild(floatingActionButtonTableNode);
			}
			else
			{
				// Otherwise each level-1 action not already in a toolbar becomes one row and cell;
				// this branch requires the floating table to exist.
				foreach (var actionNode in SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
				{
					if (actionNode.IsIncludedInToolbar())
						continue;
					sb.Append(SDLayoutHelper.BeginTableRow()); //control row
					sb.Append(SDLayoutHelper.BeginTableCell()); //control cell
					sb.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
					sb.Append(SDLayoutHelper.EndTableCell()); //control cell
					sb.Append(SDLayoutHelper.EndTableRow()); //control row
				}
				// The table's contents are replaced, and left empty when no action qualifies.
				floatingActionButtonTableNode.InnerXml = sb.ToString();
			}
		}

		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			// Only the first definitions table under the root is removed; a null root or a missing
			// table does nothing.
			XmlNode xmlToRemove = ((XmlNode)layoutRoot)?.SelectSingleNode(XPathExpression.Compile(@".//table[@controlName=""ControlsDefinitionsTable""]").Expression);
			xmlToRemove?.ParentNode?.RemoveChild(xmlToRemove);
		}

		//Returns true if this node or any of its descendent have the parent modifier set to 100%, false otherwise
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			// Both lists are deferred queries, so they are re-evaluated at each Contains check
			// during the recursion.
			var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			var fullscreenGrids = GetFullscreenGrids();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, fullscreenGrids);
		}

		private IEnumerable<string> GetFullscreenGrids()
		{
			// Grids whose ScrollHeight is exactly "100%" are the full-screen ones, named by their
			// "Grid" control name.
			var ret = GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => g.GetControlNameFromId("Grid"));

			return ret;
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix matches the form used in a data element's attribute value; a variable
			// named Page1 is matched as "&Page1".
			var ret = this.SelectElements<EmbeddedPageNode>(@"//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
			return ret;
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			// Grid and data elements are the leaves that can need full height.
			if(node.Name == "grid")
			{
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}
			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}
			// Table children are rows here. A row holding a cell that holds a full-screen grid
			// "Grid1" returns true through the OR below, so the row gets rowHeight "100%" and the
			// table reports true to its own parent row.
			if (node.Name == "table")
			{
				//Tables need to analyze its child nodes, via the this algorithm has already applied, see if 
				//any require the parent to be 100%
				var is100 = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; ++i)
				{
					var child = node.ChildNodes.Item(i);
					is100[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
					// A child that needs full height always gets "100%"; otherwise an existing
					// rowHeight is kept and a missing one becomes "pd". Append replaces any
					// attribute of the same name already present.
					if (child.Attributes["rowHeight"] == null || is100[i])
					{
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = is100[i]?"100%":"pd";
					}
				}
				return is100.Any(b => b == true);
			}

			bool returnValue = false;
			// A tab counts as full height even when nothing under it does; other elements report
			// whether any descendant does.
			if(node.Name == "tab")
			{
				returnValue = true;
			}
			foreach (XmlNode child in node.ChildNodes)
			{
				returnValue |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
			}

			return returnValue;
		}
		
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			// A missing reference, or one that doesn't resolve to an SD panel in the model, throws
			// the same exception.
			KBObjectReference layoutObjectReference = LayoutObject;
			if (layoutObjectReference == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			GarmeLin.WorkWithDevices.Objects.SDPanel layoutObject = layoutObjectReference.GetKBObject(kBModel) as GarmeLin.WorkWithDevices.Objects.SDPanel;
			if (layoutObject == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument doc = new XmlDocument();
			XmlElement node = (XmlElement)doc.CreateElement("detail");
			// The panel is serialized into the "detail" element, which then becomes the document
			// element.
			layoutObject.PatternPart.PanelElement.ToXml(node, SerializationFormat.Regular);
			doc.AppendChild(node);
			return doc;
		}

		void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		void LoadCurrentLayouts()
		{
			// Double-checked locking on this instance keeps concurrent callers from building the
			// document twice; the second check catches a load done while waiting for the lock.
			if (currentLayouts == null)
			{
				lock (this)
				{
					if (currentLayouts == null)
					{
						// Unlike GetLayoutObjectXML, this reads the panel of this node's own
						// object, not the referenced layout object.
						GarmeLin.WorkWithDevices.Objects.SDPanel layoutObject = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
						
						XmlDocument doc = new XmlDocument();
						XmlElement node = (XmlElement)doc.CreateElement("detail");
						layoutObject.PatternPart.PanelElement.ToXml(node, SerializationFormat.Regular);
						doc.AppendChild(node);
						currentLayouts = doc;
					}
				}
			}
		}

		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			// Platform and Orientation are compared as strings; a missing attribute reads as null,
			// so a layout without it matches only a stored layout also without it.
			string platform = (string)layoutToFind.Attributes["Platform"]?.Value;
			string orientation = (string)layoutToFind.Attributes["Orientation"]?.Value; ;

			LoadCurrentLayouts();

			// The first stored layout in document order with the same orientation and platform is
			// returned, or null if none matches.
			foreach (XmlNode l in currentLayouts.SelectNodes(@"//layout"))
			{
				string p=(string)l.Attributes["Platform"]?.Value;
				string o=(string)l.Attributes["Orientation"]?.Value;
				if (o != orientation)
				{
					continue;
				}
				if (p != platform)
				{
					continue;
				}
				return l;
			}
			return null;
		}

		#region User methods

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			// ClientStart is wrapped in a single Composite/EndComposite pair, so the markers in
			// the inherited layout code are stripped below.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper userSectionHelper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(userSectionHelper.GetUserSectionStart());
			sb.AppendLine(userSectionHelper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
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

		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// Inherited layout code comes first, then an empty user section, then a call to the
			// event generated for UserRefresh.
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper userSectionHelper = new UserMethodGeneratorHelper("Refresh");

			sb.AppendLine(userSectionHelper.GetUserSectionStart());
			sb.AppendLine(userSectionHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// Same shape as Refresh, ending with a call to the UserStart event.
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper userSectionHelper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(userSectionHelper.GetUserSectionStart());
			sb.AppendLine(userSectionHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		//Methods with parameters not supported
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Returning null gives no parameters to any generated method.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			// Each layout content node found under this node adds its own standard source for the
			// event, in selection order.
			foreach (var child in SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				if (!(child is LayoutContentNode))
				{
					continue;
				}
				string code = child.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !string.IsNullOrEmpty(code))
				{
					// EndComposite is stripped before Composite; the other order would leave "End"
					// from each "EndComposite". Matching ignores case and also hits the word
					// inside longer words.
					code = System.Text.RegularExpressions.Regex.Replace(code, "EndComposite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					code = System.Text.RegularExpressions.Regex.Replace(code, "Composite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				}
				// Code that is null, empty or only whitespace after stripping adds nothing, not
				// even the marker comments.
				if (string.IsNullOrEmpty(code))
				{
					continue;
				}
				if (string.IsNullOrEmpty(code.Trim()))
				{
					continue;
				}
				sb.AppendLine();
				// The start and end comments name the layout the code was inherited from.
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", child.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(code);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", child.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}
		#endregion

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The activity list variables are always yielded; the others only when some grid or
			// action needs them. The sequence is lazy, so the grids are queried when it is
			// enumerated.
			Variable var;
			//ActivityList
			var = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList", var);
			yield return new FormVariable(var, "ActivityList");
			//ActivityListItem
			var = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");
			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				//start
				var = new Variable(varPart);
				// The paging start and count are 10-digit integers, added when any grid requires
				// paging.
				var.Type = eDBType.INT;
				var.Length = 10;
				yield return new FormVariable(var, "start");
				//count
				var = new Variable(varPart);
				var.Type = eDBType.INT;
				var.Length = 10;
				yield return new FormVariable(var, "count");
			}
			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				//SearchText
				var = new Variable(varPart);
				// Search text is a string of up to 1000 characters and the search field is a
				// 10-digit integer, added when any grid requires search.
				var.Type = eDBType.VARCHAR;
				var.Length = 1000;
				yield return new FormVariable(var, "SearchText");
				//SearchField
				var = new Variable(varPart);
				var.Type = eDBType.INT;
				var.Length = 10;
				yield return new FormVariable(var, "SearchField");
			}
			if (this.ContainsConfirmActions())
			{
				//ConfirmMessage
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
				var.Length = 100;
				yield return new FormVariable(var, "ConfirmMessage");
				//ConfirmationRequired
				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmationRequired");
				//ConfirmResponse
				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			// True when at least one action has Confirm set to "Conditional".
			return !Jalnora.Common.Collections.Enumerable.IsEmpty(SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]"));
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both free-style and layout grids count as grids for layout, search, paging and
			// row-height handling.
			return this.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20913;
		}

		/// <summary>
		/// Given an xpath expression for a node, replace it with another node. Can be used like this "nodeToReplaceXPathExpresison = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]"), this.ReplaceNode(nodeToReplaceXPathExpresison, newNodeToReplaceWith, document)
		/// </summary>
		/// <param name="nodeToReplaceXPathExpresison"></param>
		/// <param name="newNode"></param>
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			// Only the first match is replaced; ReplaceChild accepts the new node only if it
			// belongs to the same document as the one it replaces.
			XmlNode formerNode = (XmlNode)((XmlNode)webPanelDocument)?.SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			formerNode.ParentNode.ReplaceChild((XmlNode)newNode, formerNode);			
		}

		/// <summary>
		/// Given an xpath expression for a node, replace it with another node. Can be used like this "nodeToReplaceXPathExpresison = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]"), this.ReplaceNode(nodeToReplaceXPathExpresison, newNodeToReplaceWith, document)
		/// </summary>
		/// <param name="nodeToReplaceXPathExpresison"></param>
		/// <param name="newNode"></param>
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			// The expression is evaluated relative to xmlNode, so a relative path like ".//table"
			// searches only below that node.
			XmlNode formerNode = (XmlNode)xmlNode?.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			formerNode.ParentNode.ReplaceChild(newNode, formerNode);
		}
	}
}
