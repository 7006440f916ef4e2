/*
 * Builds the final SDPanel layout XML and the event source for this designer root. GetLayout
 * serializes the referenced layout object's panel into a "detail" document. It then rewrites each
 * layout element in a fixed order: content table, on-demand filter dialogs, floating actions,
 * toolbars and search action, removal of the definitions table, and pruning of empty rows. Grid
 * data is appended afterwards. The currentLayouts cache is cleared at the start and end of
 * GetLayout, so calls to GetCurrentLayoutFromXML during that run load the panel's current layouts
 * once and share them. The Start, Refresh and ClientStart generators inline code taken from the
 * LayoutContent nodes around empty user sections.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Threading;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The attributes register the node and declare the variables, events and control it can
	// generate; GetVariables decides which of those variables are actually produced.
	[NodeDefinition("SDPanel",false,"LanviRa.Resources.Icons, SDPanel",typeof(Icons), InternalNameVisible = false, CaptionProperties="Title") ]
	[VariableDef("count", VariableVisibilityType_Enum.Auto, "count")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Auto, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Auto, "ActivityListItem")]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Auto, "OrderedBy")]
	[VariableDef("start", VariableVisibilityType_Enum.Auto, "start", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Auto, "ConfirmationRequired")]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Auto, "ConfirmResponse")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Auto, "ConfirmMessage")]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Auto, "SearchField")]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Auto, "SearchText")]
	[MethodDef("Start", MethodType_Enum.Default, MethodVisibilityType_Enum.Auto, "Start")]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Newer, "'U_Start'")]
	[MethodDef("Refresh", MethodType_Enum.Default, MethodVisibilityType_Enum.Auto, "Refresh")]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Newer, "'U_Refresh'")]
	[MethodDef("ClientStart", MethodType_Enum.Default, MethodVisibilityType_Enum.Auto, "ClientStart")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Auto, "TableConditionalConfirm", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Falls back to the base caption when Title is null or empty, so an untitled panel still
		// shows a caption.
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
		}
		// Kept in the property bag; GetLayout also copies it into the panel object's "description"
		// property on every generation.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get	{ return GetPropertyValue<string>("Title"); }
			set	{ this.SetPropertyValue("Title", value); }
		}

		// Points at the SDPanel whose serialized layout is the template that GetLayout rewrites;
		// its default comes from GetDefaultValue.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject");  }
			set { this.SetPropertyValue("LayoutObject", value);	}
		}

		// Only LayoutObject has a default, read from the designer settings; any other property
		// name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}


		// Yields the six add-grid and add-attributes commands lazily in this fixed order, creating
		// new instances on each enumeration.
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
			// Clears the cache so child nodes calling GetCurrentLayoutFromXML during this run
			// reload from the panel's present state rather than a previous generation.
			ClearCurrentLayoutCache();
			XmlDocument layoutXml = GetLayoutObjectXML(this.FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// Each layout element is sized and rewritten independently, so one template can carry
			// several platform or orientation variants.
			foreach (XmlNode layoutNode in layoutXml.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, s);
			}

			// Takes the inner XML of the "detail" root, so the result is the rewritten layout
			// elements followed by each grid's data, with no single root element.
			StringBuilder layout = new StringBuilder();
			layout.Append(layoutXml.DocumentElement.InnerXml);
			foreach (BaseGridNode grid in GetGridNodes())
				grid.AppendGridData(layout);

			// Cleared again so the cached layouts do not outlive this generation.
			ClearCurrentLayoutCache();
			return layout.ToString();
		}
		// Uses an explicit formClass on the layout's direct "table" child if it names one of the
		// four sizes; otherwise maps the platform size one step smaller.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string size = (string)layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;

			if (size == "Small")
				return LayoutSize.Small;
			else if (size == "Medium")
				return LayoutSize.Medium;
			else if (size == "Large")
				return LayoutSize.Large;
			else if (size == "ExtraSmall")
				return LayoutSize.ExtraSmall;

			// Platform fallback: Small gives ExtraSmall, Medium gives Small, Large gives Medium,
			// anything else ExtraSmall; for example a layout with no formClass on a Large platform
			// is generated as Medium.
			size = (string)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			if (size == "Small")
				return LayoutSize.ExtraSmall;

			if (size == "Medium")
				return LayoutSize.Small;

			if (size == "Large")
				return LayoutSize.Medium;

			return LayoutSize.ExtraSmall;
		}
		// Order matters: the content table is filled first, floating actions skip the toolbar
		// actions that GenerateActionBars adds, and empty-row cleanup runs last so rows emptied by
		// the earlier steps are removed too.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot); //Remove ControlDefinitions from layout. 
			CleanupEmptyRows(layoutRoot);
		}

		// Appends the layout of every filter with on-demand visualization into the MainContainer
		// table; a template without MainContainer throws.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression xPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode parentNode = layoutRoot.SelectSingleNode(xPath.Expression);

			if (parentNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			foreach (FiltersNode childNode in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				string actionsNodeLayout = childNode.GetLayout(s, layoutRoot);

				XmlDocument actionXmlDocument = new XmlDocument();
				actionXmlDocument.LoadXml(actionsNodeLayout);

				// The imported wrapper element is discarded and its children moved one by one;
				// AppendChild detaches each child from the wrapper, so FirstChild advances and the
				// loop ends when the wrapper is empty.
				XmlNode actionDocumentTargetElement = parentNode.OwnerDocument.ImportNode(actionXmlDocument.DocumentElement, true);
				while (actionDocumentTargetElement.FirstChild != null)
					parentNode.AppendChild(actionDocumentTargetElement.FirstChild);
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Each ActionsNode rendered as a toolbar contributes its whole root element, appended
			// at the end of the layout element.
			foreach (ActionsNode actionsNode in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{

				string bottomToolbarContent = actionsNode.GetLayout(s, layoutRoot);

				XmlDocument bottomToolbarDoc = new XmlDocument();
				bottomToolbarDoc.LoadXml(bottomToolbarContent);

				XmlNode topToolbar = layoutRoot.OwnerDocument.ImportNode(bottomToolbarDoc.DocumentElement, true);
				layoutRoot.AppendChild(topToolbar);
			}
			// Runs after the toolbars are added so the search button can join the first action bar
			// they created.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Only the first grid that needs a search action contributes a button.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid != null)
			{
				// get the action bar element or create if it does not exist. 
				XmlNode actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (actionBarNode == null)
				{
					actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBarNode);
				}

				string searchButtonLayout = grid.GetSearchButtonLayout(layoutRoot, s);
				XmlDocument actionXmlDocument = new XmlDocument();
				actionXmlDocument.LoadXml(searchButtonLayout);

				XmlNode actionDocumentTargetElement = layoutRoot.OwnerDocument.ImportNode(actionXmlDocument.DocumentElement, true);
				actionBarNode.AppendChild(actionDocumentTargetElement);

			}
		}

		// A row is deleted when it holds nothing but rows, cells and tables, and either has no
		// tables or only tables without a controlName.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			//Cleanup empty tables !!!
			List<XmlNode> deletableRows;
			//Remove empty rows &cells
			deletableRows = new List<XmlNode>();
			// "//row" is absolute, so every row in the owning document is examined, not only those
			// under layoutRoot.
			IEnumerator renum = layoutRoot.SelectNodes("//row").GetEnumerator();
			while (renum.MoveNext())
			{
				XmlNode currentNode = (XmlNode)renum.Current;
				// Any descendant other than row, cell or table counts as real content, so the row
				// is kept.
				if (currentNode.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
					continue; //Content node. 

				List<XmlNode> childTables = new List<XmlNode>(currentNode.SelectNodes(".//table").OfType<XmlNode>());
				if (childTables.Count == 0)
				{
					deletableRows.Add(currentNode); //Empty row
					continue;
				}

				// A single named table keeps the row; for example a row whose only nested table
				// has controlName="Grid1" survives.
				if (!childTables.All(table => table.Attributes["controlName"] == null))
					continue;

				//This table only contains "div tables", delete it.  
				deletableRows.Add(currentNode);
			}
			// Rows are collected first and removed afterwards, so the selected node list is not
			// modified while it is being enumerated.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
		// Replaces the body of the ContentTable with one row and cell per child node that produces
		// a non-empty layout, in the order of this.Children.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression xPath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode parentNode = layoutRoot.SelectSingleNode(xPath.Expression);
			if (parentNode == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

			//Compose all nodes concatenated. 
			StringBuilder ourInnerContent = new StringBuilder();
			foreach (BaseDesignerNode node in this.Children)
			{
				if (!(node is ISDLayoutGenerator))
					continue;

				string detailLayout = (node as ISDLayoutGenerator).GetLayout(s, layoutRoot);
				if (string.IsNullOrEmpty(detailLayout))
					continue;

				ourInnerContent.Append(SDLayoutHelper.BeginTableRow());
				ourInnerContent.Append(SDLayoutHelper.BeginTableCell());
				ourInnerContent.Append(detailLayout);
				ourInnerContent.Append(SDLayoutHelper.EndTableCell());
				ourInnerContent.Append(SDLayoutHelper.EndTableRow());
			}

			//replace the ContentTable with the current set of ContentTable child layouts
			parentNode.InnerXml = ourInnerContent.ToString();

            // Row heights are adjusted for grids with a fixed scroll height first; full-screen
            // rows are then forced to 100%.
            SDLayoutHelper.FixRowHeightProperties(parentNode, GetGridScrollHeightMap());
            UpdateRowStylePropertyForFullScreenItems(parentNode);
            ReplaceNode(xPath, parentNode, layoutRoot);
        }

		// Maps each grid's control name to its ScrollHeight, only for grids with a height other
		// than empty or "100%"; for example a grid with ScrollHeight "300" gives one entry with
		// value "300". ToDictionary throws if two grids share a control name.
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			return this.GetGridNodes().Where(g => !string.IsNullOrEmpty(g.ScrollHeight) && g.ScrollHeight != "100%")
				.ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => (string)grid.ScrollHeight);
		}

		// When the settings generate Level1 actions inside the layout, the FloatingActionsTable is
		// removed and nothing else is done.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode actionBarNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (actionBarNode != null)
					actionBarNode.ParentNode.RemoveChild(actionBarNode);
				return;
			}

			StringBuilder ourInnerContent = new StringBuilder();
			// Each Level1 action not already placed in a toolbar becomes one row and cell in the
			// floating actions table.
			foreach (ActionNode action in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				//Check if this is an action from the toolbar, if yes skip because its already generated in GenerateActionBars()
				if (action.IsIncludedInToolbar())
					continue;

				ourInnerContent.Append(SDLayoutHelper.BeginTableRow());
				ourInnerContent.Append(SDLayoutHelper.BeginTableCell());
				ourInnerContent.Append(action.GetLayoutForButtonAction(layoutRoot));
				ourInnerContent.Append(SDLayoutHelper.EndTableCell());
				ourInnerContent.Append(SDLayoutHelper.EndTableRow());
			}

			// Overwrites the table's content even when no actions qualify, leaving it empty;
			// without the table the built content is dropped.
			if (actionBarNode != null)
				actionBarNode.InnerXml = ourInnerContent.ToString(); //Insert a complete set of table rows & cells
		}

		// Removes only the first ControlsDefinitionsTable found under the layout element, if any.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XPathExpression xPath = XPathExpression.Compile(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			XmlNode parentNode = ((XmlNode)layoutRoot).SelectSingleNode(xPath.Expression);
			if (parentNode != null)
			{
				XmlNode infoNode = parentNode.ParentNode;
				infoNode.RemoveChild(parentNode);
			}
		}

		// Collects the embedded page variable names and full-screen grid names once, then walks
		// the tree recursively.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		// Full-screen grids are those whose ScrollHeight is exactly "100%", the case excluded from
		// GetGridScrollHeightMap.
		private IEnumerable<string> GetFullscreenGrids()
		{
			return GetGridNodes().Where(g => (string) g.ScrollHeight == "100%").Select(g => (string) g.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Prefixes "&" so the names can be compared directly with the "attribute" value of
			// data elements.
			return this.SelectElements("//EmbeddedPage").Select(n => (string) ("&" + n.GetVariableNameFromId("EmbeddedPage")));
		}

		// Returns whether the node needs full height: a grid in the full-screen list, a data
		// element bound to an embedded page variable, any tab, or any node containing one of
		// these.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			if (node.Name == "grid")
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);

			if (node.Name == "data" && node.Attributes!=null && node.Attributes["attribute"]!=null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
				return true;

			// For a table, each child row gets rowHeight "100%" when it needs full height;
			// otherwise a missing rowHeight becomes "pd" and an existing one is kept. For example,
			// rows [fullscreen grid] and [rowHeight="50"] become "100%" and "50", and the table
			// reports true.
			if (node.Name == "table")
			{
				bool[] rowRequiresFullHeightNode = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					rowRequiresFullHeightNode[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);

					if (childNode.Attributes["rowHeight"] == null || rowRequiresFullHeightNode[i])
					{
						// XmlAttributeCollection.Append replaces an existing attribute of the same
						// name, so the next line always sets the single rowHeight attribute.
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = rowRequiresFullHeightNode[i] ? "100%" : "pd"; //Fit Content
					}
				}
				return rowRequiresFullHeightNode.Any(b => b);
			}
			bool requiresFullHeight = false;
			// Tabs always request full height, whatever they contain.
			if (node.Name == "tab")
				requiresFullHeight = true;

			foreach (XmlNode childNode in node.ChildNodes)
				requiresFullHeight |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);

			return requiresFullHeight;
		}

		// Serializes the referenced layout panel under a new "detail" root; a null reference or
		// one that does not resolve to an SDPanel throws.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference kBObjectReference = this.LayoutObject;
			if (kBObjectReference == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			SDPanel sdPanel = kBObjectReference.GetKBObject(kBModel) as SDPanel;
			if (sdPanel == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			XmlDocument sdLayout = new XmlDocument();
			XmlElement sdLayoutParentElement = (XmlElement)sdLayout.CreateElement("detail");
			sdPanel.PatternPart.PanelElement.ToXml(sdLayoutParentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Layout);
			sdLayout.AppendChild(sdLayoutParentElement);
			return sdLayout;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Double-checked locking builds the cached document at most once per cache clear; unlike
		// GetLayoutObjectXML, it serializes this form's own panel, not the layout object.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
				return;

			lock (this)
			{
				if (currentLayouts == null)
				{
					SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
					XmlDocument layouts = new XmlDocument();
					XmlElement sdLayoutParentElement = (XmlElement)layouts.CreateElement("detail");
					sdPanel.PatternPart.PanelElement.ToXml(sdLayoutParentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Layout);
					layouts.AppendChild(sdLayoutParentElement);
					currentLayouts = layouts;
				}
			}
		}

		#region Thread Methods

		// Returns the cached layout whose Platform and Orientation both equal those of
		// layoutToFind, where a missing attribute matches only a missing one; returns null when
		// none match.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			//load only once during generation, recalculate on demand only. 
			LoadCurrentLayouts();
			string platform = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;
			string orientation = layoutToFind.Attributes["Orientation"] != null ? (string)layoutToFind.Attributes["Orientation"].Value : null;
			foreach (XmlNode layout in this.currentLayouts.SelectNodes("//layout"))
			{
				var layoutPlatform = layout.Attributes["Platform"] != null ? layout.Attributes["Platform"].Value : null;
				var layoutOrientation = layout.Attributes["Orientation"] != null ? layout.Attributes["Orientation"].Value : null;
				if (layoutPlatform==platform && layoutOrientation==orientation)
					return layout;
			}
			return null;
		}

		#endregion Thread Methods

		// Wraps everything in a single Composite/EndComposite pair, so the markers in inherited
		// layout code are stripped before inlining.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper MethodGenerationHelper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(MethodGenerationHelper.GetUserSectionStart());
			sb.AppendLine(MethodGenerationHelper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		// Produces no code; this event only holds the user's own code and is called from the
		// generated Start.
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			return string.Empty;
		}

		// Produces no code; this event only holds the user's own code and is called from the
		// generated Refresh.
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		// Emits inherited layout code, an empty user section, then a call to the UserRefresh event
		// by its generated name.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper MethodGenerationHelper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(MethodGenerationHelper.GetUserSectionStart());
			sb.AppendLine(MethodGenerationHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		// Same shape as the Refresh event, ending with a call to the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper MethodGenerationHelper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(MethodGenerationHelper.GetUserSectionStart());
			sb.AppendLine(MethodGenerationHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return sb.ToString();
		}


		// No parameters are generated for any of the declared methods.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}


		// Inlines each LayoutContent node's code for the given event between marker comments
		// naming its dynamic layout; whitespace-only code is skipped.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode node in this.SelectElements(".//LayoutContent"))
			{
				if (!(node is LayoutContentNode))
					continue;

				LayoutContentNode layoutContentNode = node as LayoutContentNode;
				string innerCode = layoutContentNode.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !string.IsNullOrEmpty(innerCode))
				{
					// EndComposite is removed before Composite; the reverse order would leave
					// "End" behind. Matching is case-insensitive and also removes the word inside
					// longer text.
					innerCode = Regex.Replace(innerCode, "EndComposite", "", RegexOptions.IgnoreCase);
					innerCode = Regex.Replace(innerCode, "Composite", "", RegexOptions.IgnoreCase);
				}

				if (string.IsNullOrEmpty(innerCode) || string.IsNullOrEmpty(innerCode.Trim()))
					continue;

				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(innerCode);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		// ActivityList and ActivityListItem are always produced; the others are added only when a
		// grid or action needs them. The iterator is lazy, so these conditions are checked when
		// the caller enumerates.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable varActivityList = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList", varActivityList);
			yield return new FormVariable(varActivityList, "ActivityList");

			Variable varActivityListItem = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", varActivityListItem);
			yield return new FormVariable(varActivityListItem, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

			// Paging variables are numeric with length 10 and appear when any grid requires
			// paging.
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				Variable varStart = new Variable(varPart);
				varStart.Type = eDBType.NUMERIC;
				varStart.Length = 10;
				yield return new FormVariable(varStart, "start");

				Variable varCount = new Variable(varPart);
				varCount.Type = eDBType.NUMERIC;
				varCount.Length = 10;
				yield return new FormVariable(varCount, "count");
			}

			// Search text allows up to 1000 characters; the search field is numeric with length
			// 10.
			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				Variable varSearchText = new Variable(varPart) { Type = eDBType.VARCHAR, Length = 1000};
				yield return new FormVariable(varSearchText, "SearchText");

				Variable varSearchField = new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 };
				yield return new FormVariable(varSearchField, "SearchField");
			}

			// The confirmation message and the two boolean flags are added only when an action
			// uses conditional confirmation.
			if (this.ContainsConfirmActions())
			{
				Variable varConfirmMessage = new Variable(varPart);
				varConfirmMessage.Type = eDBType.VARCHAR;
				varConfirmMessage.Length = 100;
				yield return new FormVariable(varConfirmMessage, "ConfirmMessage");

				Variable varConfirmationRequired = new Variable(varPart);
				varConfirmationRequired.Type = eDBType.BOOLEAN;
				yield return new FormVariable(varConfirmationRequired, "ConfirmationRequired");

				Variable varConfirmResponse = new Variable(varPart);
				varConfirmResponse.Type = eDBType.BOOLEAN;
				yield return new FormVariable(varConfirmResponse, "ConfirmResponse");
			}
		}

		// True when at least one Action node has Confirm set to "Conditional".
		private bool ContainsConfirmActions()
		{
			return Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements("//Action[@Confirm=\"Conditional\"]")) == false;
		}

		// Grids are FreeStyleGrid and LayoutGrid nodes anywhere in the designer tree.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Casts each argument, then replaces the first node matched by the expression with
		// newNode; the node must exist and have a parent, or a null dereference follows.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}
		// Typed form of the replacement, chosen for typed arguments inside this class; it has the
		// same precondition that the matched node exists and has a parent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
