/*
 * Builds the layout XML and the event source code for an SD panel designer root node. GetLayout
 * serializes the panel referenced by LayoutObject and rewrites each of its layout elements for a
 * chosen size. Child node layouts fill ContentTable, on-demand filters go into MainContainer, and
 * floating action buttons, toolbars and a search action are added. Control definitions and rows
 * with no content are then removed, and grid data is appended at the end. The currentLayouts field
 * caches the serialized panel being edited for GetCurrentLayoutFromXML, and GetLayout clears it
 * before and after its run. The event generators wrap code inherited from LayoutContent
 * descendants, and GetVariables declares variables depending on the grids and confirm actions
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The attributes declare the methods, variables and control the generator works with;
	// GetVariables yields a concrete type for every declared variable except OrderBy.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.PartBased, MethodVisibilityType_Enum.None, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.PartBased, MethodVisibilityType_Enum.None, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UserContent, MethodVisibilityType_Enum.Protected, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.UserContent, MethodVisibilityType_Enum.Protected, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.PartBased, MethodVisibilityType_Enum.None, "Refresh", false)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Internal, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Internal, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Internal, "OrderedBy", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Internal, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Internal, "start", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Internal, "ConfirmResponse", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Text, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Serialized panel element of the panel being edited, under a "detail" root; null means
		// not loaded yet, and LoadCurrentLayouts fills it on demand.
		private XmlDocument currentLayouts;

		public override String InternalCaption
		{
			// A null or empty Title falls back to the base caption.
			get { return (String.IsNullOrEmpty(Title))? base.InternalCaption: Title; }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public String Title
		{
			// Stored in the node's property bag; GetLayout also copies it to the edited panel's
			// "description" property.
			get { return GetPropertyValue<String>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Reference to the SDPanel whose layout serves as the template for GetLayout; its default
		// is resolved through GetDefaultValue.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		// Only "LayoutObject" has a default, read from the part's SDPanelDesignerSettings; any
		// other property name throws with the name and this node's Path.
		public bool GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// The six commands are yielded lazily, in this order, each time the sequence is
		// enumerated.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		public String GetLayout()
		{
			// Clearing first makes GetCurrentLayoutFromXML, which child nodes may call during
			// generation, re-read the edited panel instead of a stale copy.
			ClearCurrentLayoutCache();

			XmlDocument result = GetLayoutObjectXML(FormDesignerPart.Model);

			//Set the panel's title
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// Selects layout elements anywhere in the template document, so every platform and
			// orientation layout is rewritten.
			foreach (XmlNode layout in result.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(layout);
				UpdateLayoutContent(layout, s);
			}

			// Only the inner XML of the "detail" root is returned, so the wrapper element is
			// dropped and grid data follows the layouts.
			StringBuilder sb = new StringBuilder();
			sb.Append(result.DocumentElement.InnerXml);
			foreach (BaseGridNode baseGridNode in GetGridNodes())
			{
				baseGridNode.AppendGridData(sb);
			}
			ClearCurrentLayoutCache();
			return sb.ToString();
		}

		// An explicit formClass on the layout's first table child wins, and the layout needs such
		// a table carrying formClass. Otherwise the platform Size is mapped one step smaller:
		// Small gives ExtraSmall, Medium gives Small, Large gives Medium, anything else gives
		// ExtraSmall. For example, formClass "Custom" with platform size "Large" yields Medium.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			String formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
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

			switch ((String)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size)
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

		// The steps run in this order so that generated content exists before rows are cleaned.
		// Running CleanupEmptyRows last also catches rows left empty once the control definitions
		// table is removed.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// MainContainer must exist or the call throws. For each Filters node in OnDemand mode, the
		// layout string is parsed, which requires well-formed XML with one root, then imported
		// into this document. Only the root's children move into the container, not the root
		// itself.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression containerXPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainer = (XmlNode)layoutRoot.SelectSingleNode(containerXPath.Expression);
			if (null == mainContainer)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);
			}

			foreach (FiltersNode filtersNode in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument filtersParent = new XmlDocument();
				filtersParent.LoadXml(filtersNode.GetLayout(s, layoutRoot));
				XmlNode actionResult = (XmlNode)mainContainer.OwnerDocument.ImportNode(filtersParent.DocumentElement, true);
				// AppendChild detaches the node from its old parent, so FirstChild advances until
				// the imported root is empty.
				while (actionResult.FirstChild != null)
				{
					mainContainer.AppendChild(actionResult.FirstChild);
				}
			}
		}

		// Only direct children rendered as Toolbar are used, and each one's root element is
		// appended whole to the end of layoutRoot.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode actionsNode in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				String actionsLayout = actionsNode.GetLayout(s, layoutRoot);
				XmlDocument actionsParent = new XmlDocument();
				actionsParent.LoadXml(actionsLayout);
				XmlNode actionLayoutNode = (XmlNode)layoutRoot.OwnerDocument.ImportNode(actionsParent.DocumentElement, true);
				layoutRoot.AppendChild(actionLayoutNode);
			}

			// Runs after the toolbars are appended, so a toolbar's actionBar can receive the
			// search button.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Only the first grid that requires a search action gets a button. The button goes into
		// the first actionBar under layoutRoot, and an empty actionBar is appended to layoutRoot
		// when none exists.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (null == grid)
			{
				return;
			}
			XmlNode actionBarContainer = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (actionBarContainer == null)
			{
				actionBarContainer = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBarContainer);
			}
			XmlDocument dummyActionsParent = new XmlDocument();
			dummyActionsParent.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
			XmlNode actionButton = layoutRoot.OwnerDocument.ImportNode(dummyActionsParent.DocumentElement, true);
			actionBarContainer.AppendChild(actionButton);
		}

		// A row is deleted when all its descendants are rows, cells or tables and none of those
		// tables has a controlName. Rows are selected across the whole owner document, so rows of
		// layouts already processed are checked again.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var nodesToDelete = new List<XmlNode>();
			foreach (XmlNode layoutRow in layoutRoot.SelectNodes("//row"))
			{
				// Any other element, such as data or grid, counts as content and keeps the row.
				if (layoutRow.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				IEnumerable<XmlNode> nonInmediateChildTables = new List<XmlNode>(layoutRow.SelectNodes(".//table").OfType<XmlNode>());
				if (nonInmediateChildTables == null
					|| nonInmediateChildTables.Count() == 0
					|| nonInmediateChildTables.All(table => table.Attributes["controlName"] == null))
				{
					// Deletion is deferred until the loop ends, so the selected node list is not
					// changed while it is enumerated.
					nodesToDelete.Add(layoutRow);
				}
			}
			nodesToDelete.ForEach(deletableRow => { deletableRow.ParentNode.RemoveChild(deletableRow); });
		}

		// ContentTable must exist or the call throws. Its old content is replaced by one row and
		// cell per child that implements ISDLayoutGenerator and returns a non-empty layout, in
		// Children order.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression containerXPath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode contentTable = (XmlNode)layoutRoot.SelectSingleNode(containerXPath.Expression);
			if (null == contentTable)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);
			}

			StringBuilder sb = new StringBuilder();
			foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode child in Children)
			{
				if (child is ISDLayoutGenerator)
				{
					String layout = ((ISDLayoutGenerator)child).GetLayout(s, layoutRoot);
					if (!String.IsNullOrEmpty(layout))
					{
						sb.Append(SDLayoutHelper.BeginTableRow());
						sb.Append(SDLayoutHelper.BeginTableCell());
						sb.Append(layout);
						sb.Append(SDLayoutHelper.EndTableCell());
						sb.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}
			contentTable.InnerXml = sb.ToString();
			// Row heights are adjusted after the content is set, because both helpers work on the
			// rows just generated.
			SDLayoutHelper.FixRowHeightProperties(contentTable);
			UpdateRowStylePropertyForFullScreenItems(contentTable);
			ReplaceNode(containerXPath, contentTable, layoutRoot);
		}

		// When the settings put level 1 actions in the layout, FloatingActionsTable is removed and
		// nothing is generated. Otherwise each Level1 action not already in a toolbar becomes its
		// own row and cell. With no such actions, the container is emptied; with no container, the
		// built markup is discarded.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings sdPanelDesignerSettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

			XmlNode container = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (sdPanelDesignerSettings.GenerateLevel1ActionsInLayout)
			{
				if (container != null)
				{
					container.ParentNode.RemoveChild(container);
				}
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (ActionNode actionNode in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (actionNode.IsIncludedInToolbar())
				{
					continue;
				}
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}
			if (container != null)
			{
				container.InnerXml = sb.ToString();
			}
		}

		// Removes only the first ControlsDefinitionsTable found under the layout, if any.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode container = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (container != null)
			{
				container.ParentNode.RemoveChild(container);
			}
		}

		// Variable names are computed once here and reused through the whole recursion.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<String> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<String> GetEmbeddedPagesVariableNames()
		{
			// Names carry a leading "&" so they compare directly with a data element's attribute
			// value.
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the subtree holds an item meant to fill the screen: a grid, a data
		// element bound to an embedded page variable, or any tab. For a table, each child row gets
		// rowHeight "100%" when it holds such an item and "pd" when it had no rowHeight; other
		// existing heights are kept. For example, rows [rowHeight "50" with text, no rowHeight
		// with a grid] become ["50", "100%"], and the call returns true.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<String> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
			}

			if (node.Name == "data" 
				&& node.Attributes != null
				&& node.Attributes["attribute"] != null
				&& embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value)
				)
			{
				return true;
			}

			if (node.Name == "table")
			{
				bool[] fullScreenRows = new bool[node.ChildNodes.Count];
				for (int rowIndex = 0; rowIndex < node.ChildNodes.Count; rowIndex++)
				{
					XmlNode row = node.ChildNodes.Item(rowIndex);
					fullScreenRows[rowIndex] = UpdateRowStylePropertyForFullScreenItems(row, embeddedPagesVariableNames);
					if (row.Attributes["rowHeight"] == null || fullScreenRows[rowIndex])
					{
						// Appending an attribute with an existing name replaces the old one, so a
						// full-screen row's previous height is overwritten.
						row.Attributes.Append(row.OwnerDocument.CreateAttribute("rowHeight"));
						row.Attributes["rowHeight"].Value = fullScreenRows[rowIndex] ? "100%" : "pd";
					}
				}
				return fullScreenRows.Any(b => b);
			}

			bool containsLayoutGrid = false;
			// A tab counts as full screen whatever it holds, but its children are still visited so
			// their tables get row heights.
			if (node.Name == "tab")
			{
				containsLayoutGrid = true;
			}

			foreach (XmlNode n in node.ChildNodes)
			{
				containsLayoutGrid |= UpdateRowStylePropertyForFullScreenItems(n, embeddedPagesVariableNames);
			}
			return containsLayoutGrid;
		}

		// A missing reference and a reference that does not resolve to an SDPanel in the model
		// raise the same exception. The panel element is serialized in External format under a new
		// "detail" root.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference panelRef = this.LayoutObject;
			if (panelRef == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			}
			SDPanel sdPanel = panelRef.GetKBObject(kBModel) as SDPanel;
			if (sdPanel == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			}

			XmlDocument sPanelDefinition = new XmlDocument();
			XmlElement sdPanelElement = (XmlElement)sPanelDefinition.CreateElement("detail");
			sdPanel.PatternPart.PanelElement.ToXml(sdPanelElement, SerializationFormat.External);
			sPanelDefinition.AppendChild(sdPanelElement);
			return sPanelDefinition;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Double-checked locking on this instance builds the cache at most once until it is
		// cleared. It uses the same shape as GetLayoutObjectXML, but from the panel being edited
		// rather than the template.
		private void LoadCurrentLayouts()
		{
			if (null == currentLayouts)
			{
				lock (this)
				{
					if (null == currentLayouts)
					{
						var s = FormDesignerPart.KBObject as SDPanel;
						XmlDocument oLayouts = new XmlDocument();
						XmlElement sdPanelElement = (XmlElement)oLayouts.CreateElement("detail");
						s.PatternPart.PanelElement.ToXml(sdPanelElement, SerializationFormat.External);
						oLayouts.AppendChild(sdPanelElement);

						currentLayouts = oLayouts;
					}
				}
			}
		}

		// Matches on Platform and Orientation, where an absent attribute is null and so only
		// matches another absent one. Returns the first match in document order, or null. The node
		// belongs to the cached document, which is replaced after the next cache clear.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string targetPlatform = (layoutToFind.Attributes["Platform"] != null) ? (string)layoutToFind.Attributes["Platform"].Value : null;
			string targetOrientation = (layoutToFind.Attributes["Orientation"] != null) ? (string)layoutToFind.Attributes["Orientation"].Value : null;

			foreach (XmlNode oLayout in this.currentLayouts.SelectNodes("//layout"))
			{
				var plat = (oLayout.Attributes["Platform"] != null) ? (string)oLayout.Attributes["Platform"].Value : null;
				var orientation = (oLayout.Attributes["Orientation"] != null) ? (string)oLayout.Attributes["Orientation"].Value : null;

				if (plat == targetPlatform && orientation == targetOrientation)
				{
					return oLayout;
				}
			}
			return null;
		}

		// Inherited code is added with its own Composite markers stripped, so the output holds a
		// single outer Composite/EndComposite pair around it and the empty user section.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("Composite");
			this.AppendDynamicLayoutStandardCode(stringBuilder, "ClientStart", true);
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ClientStart");
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			stringBuilder.AppendLine("EndComposite");
			return stringBuilder.ToString();
		}

		// Produces no code; GenerateStartEvent ends with a Do of this event's name.
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public String GenerateUserStartEvent()
		{
			String userStart = String.Empty;

			return userStart;
		}

		// Produces no code; GenerateRefreshEvent ends with a Do of this event's name.
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public String GenerateUserRefreshEvent()
		{
			String userRefresh = String.Empty;

			return userRefresh;
		}

		// Inherited layout code comes first, then the user section markers, then a Do of the
		// UserRefresh event so user code runs last.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper hm = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(hm.GetUserSectionStart());
			sb.AppendLine(hm.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		// Same shape as Refresh, ending with a Do of the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public String GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper hm = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(hm.GetUserSectionStart());
			sb.AppendLine(hm.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserStart"));
			return sb.ToString();
		}

		// Null means no parameters are generated for any of the declared methods.
		public String GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Appends the standard source each LayoutContentNode supplies for eventId, bracketed by
		// comment lines naming its dynamic layout. Sources that are null, empty or only whitespace
		// are skipped.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, String eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode child in SelectElements(".//LayoutContent"))
			{
				LayoutContentNode layoutNode;
				if (child is LayoutContentNode)
				{
					layoutNode = child as LayoutContentNode;
					String standardMethodSource = layoutNode.GetStandardMethodSource(eventId);
					if (removeCompositeMarker && !String.IsNullOrEmpty(standardMethodSource))
					{
						// "EndComposite" is removed before "Composite"; in the other order, "End"
						// would be left behind wherever "EndComposite" occurred. Matching ignores
						// case and also removes the words inside longer text.
						standardMethodSource = Regex.Replace(standardMethodSource, "EndComposite", "", RegexOptions.IgnoreCase);
						standardMethodSource = Regex.Replace(standardMethodSource, "Composite", "", RegexOptions.IgnoreCase);
					}
					
					if (!String.IsNullOrEmpty(standardMethodSource) && !String.IsNullOrEmpty(standardMethodSource.Trim()))
					{
						sb.AppendLine().AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutNode.DynamicLayout.GetName(FormDesignerPart.Model)));
						sb.AppendLine(standardMethodSource);
						sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutNode.DynamicLayout.GetName(FormDesignerPart.Model)));
					}
				}
			}
		}

		// ActivityList and ActivityListItem are always declared. start and count (numeric, length
		// 10) are added when any grid needs paging, SearchText (character, 1000) and SearchField
		// (numeric, 10) when any grid needs search, and the three confirm variables when an action
		// uses Conditional confirmation. Being an iterator, the grid nodes are read only when the
		// sequence is enumerated.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable iv = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList", iv);
			yield return new FormVariable(iv, "ActivityList");

			iv = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", iv);
			yield return new FormVariable(iv, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = GetGridNodes();

			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				iv = new Variable(varPart);
				iv.Type = eDBType.NUMERIC;
				iv.Length = 10;
				yield return new FormVariable(iv, "start");

				iv = new Variable(varPart);
				iv.Type = eDBType.NUMERIC;
				iv.Length = 10;
				yield return new FormVariable(iv, "count");
			}

			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				iv = new Variable(varPart);
				iv.Type = eDBType.CHARACTER;
				iv.Length = 1000;
				yield return new FormVariable(iv, "SearchText");

				iv = new Variable(varPart);
				iv.Type = eDBType.NUMERIC;
				iv.Length = 10;
				yield return new FormVariable(iv, "SearchField");
			}

			if (ContainsConfirmActions())
			{
				iv = new Variable(varPart);
				iv.Type = eDBType.CHARACTER;
				iv.Length = 100;
				yield return new FormVariable(iv, "ConfirmMessage");

				iv = new Variable(varPart);
				iv.Type = eDBType.Boolean;
				yield return new FormVariable(iv, "ConfirmationRequired");

				iv = new Variable(varPart);
				iv.Type = eDBType.Boolean;
				yield return new FormVariable(iv, "ConfirmResponse");
			}
		}

		// True when at least one Action element has Confirm set to Conditional.
		private bool ContainsConfirmActions()
		{
			return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}

		// Matches both grid kinds anywhere in the designer tree and casts each with "as", so a
		// match that is not a BaseGridNode yields null.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Finds the first match of the expression under webPanelDocument and swaps it for newNode
		// in its parent; with no match, old is null and the call throws.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode old = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			old.ParentNode.ReplaceChild((XmlNode)newNode, old);
		}

		// Typed counterpart of the static overload, with the same lookup and replacement rules.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode old = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			old.ParentNode.ReplaceChild(newNode, old);
		}
	}
}
