/*
 * Builds the layout XML and generated event and variable code for a panel designer root node.
 * GetLayout serializes the referenced layout object into a "detail" document and runs a fixed
 * pipeline over each layout element: child content rows, on-demand filter dialogs, floating action
 * buttons, toolbar action bars, removal of the control definitions table, and pruning of empty
 * rows. Grid data is then appended. The currentLayouts cache holds a separate serialization of the
 * panel being edited; GetLayout clears it at start and end, and GetCurrentLayoutFromXML fills it
 * on demand. GetVariables and the event generators emit variables and code depending on which
 * grids and conditional-confirm actions exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System.Xml.XPath;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using BaseDesignerNodeDefaultValueResolverAttribute = ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute;
	using BaseDesignerNodeMethodImplementerAttribute = ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute;
	using BaseDesignerRootNode = ObjectDesigner.UDM.BaseDesignerRootNode;
	using ControlDefAttribute = ObjectDesigner.Generator.ControlDefAttribute;
	using ControlType_Enum = ObjectDesigner.Generator.ControlType_Enum;
	using ControlVisibilityType_Enum = ObjectDesigner.Generator.ControlVisibilityType_Enum;
	using FormVariable = ObjectDesigner.Generator.FormVariable;
	using IBaseDesignerNodeCommand = ObjectDesigner.Commands.IBaseDesignerNodeCommand;
	using IGetCommands = ObjectDesigner.Commands.IGetCommands;
	using IGetDefaultValue = ObjectDesigner.Interop.INodeGetDefaultValue;
	using IMethodsGenerator = ObjectDesigner.Interop.IMethodsGenerator;
	using ISDLayoutGenerator = ObjectDesigner.Interop.ISDLayoutGenerator;
	using ISDRootLayoutGenerator = ObjectDesigner.Interop.ISDRootLayoutGenerator;
	using IVariablesGenerator = ObjectDesigner.Interop.IVariablesGenerator;
	using LayoutSize = ObjectDesigner.Interop.LayoutSize;
	using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
	using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
	using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
	using NodeDefinitionAttribute = ObjectDesigner.Interop.NodeDefinitionAttribute;
	using NodePropertyDefinitionAttribute = ObjectDesigner.Interop.NodePropertyDefinitionAttribute;
	using VariableDefAttribute = ObjectDesigner.Generator.VariableDefAttribute;
	using VariableVisibilityType_Enum = ObjectDesigner.Generator.VariableVisibilityType_Enum;

	// GetVariables yields FormVariables under several of the VariableDef ids declared here, and
	// each BaseDesignerNodeMethodImplementer attribute below ties a Generate method to one
	// MethodDef id.
	[NodeDefinition("SDPanel",
		false,
		"LanviRa.Resources.Icons, SDPanel",
		typeof (LanviRa.Resources.Icons),
		InternalNameVisible = false
		, CaptionProperties = "Title"
	)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.InInterfaceAndDeclare, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InInterfaceAndDeclare, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.InInterfaceAndDeclare, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InInterfaceAndDeclare, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.InInterfaceAndDeclare, "ConfirmResponse", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.InInterfaceAndDeclare, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.InInterfaceAndDeclare, "start", true)]
	[MethodDef("UserStart", MethodType_Enum.StartEvent, MethodVisibilityType_Enum.PrivateStandardMethod, "'U_Start'", false)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.InInterfaceAndDeclare, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.InInterfaceAndDeclare, "count", true)]
	[MethodDef("ClientStart", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicStandardMethod, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicStandardMethod, "Refresh", false)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.InInterfaceAndDeclare, "OrderedBy", true)]
	[MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.PublicStandardMethod, "Start", false)]
	[MethodDef("UserRefresh", MethodType_Enum.StartEvent, MethodVisibilityType_Enum.PrivateStandardMethod, "'U_Refresh'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Window, ControlVisibilityType_Enum.NoLibSupport, "TableConditionalConfirm", true
	)]
	public class SDForm : BaseDesignerRootNode
		, IVariablesGenerator, IMethodsGenerator, IGetDefaultValue
		, ISDRootLayoutGenerator
		, IGetCommands
	{
		// Serialized copy of the edited panel's own KBObject layouts; null means not loaded yet.
		// It is distinct from the LayoutObject document that GetLayout rewrites.
		private XmlDocument currentLayouts;

		// Falls back to the base caption when Title is null or empty.
		public override string InternalCaption => string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;

		[NodePropertyDefinition()]
		[DefaultValue("")]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>(nameof(Title));
			}
			set
			{
				SetPropertyValue(nameof(Title), value);
			}
		}

		// When no value is set, GetDefaultValue supplies the LayoutObject from the designer
		// settings.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference LayoutObject
		{
			get
			{
				return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>(nameof(LayoutObject));
			}
			set
			{
				SetPropertyValue(nameof(LayoutObject), value);
			}
		}

		// Only LayoutObject is resolved. Any other property name throws SDPanelDesignerException
		// instead of returning false, so another resolved property needs its own branch here.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == nameof(LayoutObject))
			{
				value = FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			else throw new Exception.SDPanelDesignerException(
				string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Lazy iterator yielding three grid commands, then three attribute commands, in this
		// order.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Commands.CommandAddGridFromTransaction();
			yield return new Commands.CommandAddGridFromDataProvider();
			yield return new Commands.CommandAddGridFromSDT();

			yield return new Commands.CommandAddAttributesFromTransaction();
			yield return new Commands.CommandAddAttributesFromSDT();
			yield return new Commands.CommandAddAttributesFromDataProvider();
		}
		// Clearing the cache first makes lookups during this run read the current object state;
		// clearing it again at the end drops the snapshot. As a side effect, the KBObject's
		// description is set to Title.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();
			var layoutToUpdate = GetLayoutObjectXML(this.FormDesignerPart.Model);
			(this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).SetPropertyValue("description", Title);
			// "//layout" matches layout elements at any depth, and each is rewritten in place with
			// the size derived from its own table.
			foreach (XmlNode layoutRoot in layoutToUpdate.SelectNodes("//layout"))
			{
				UpdateLayoutContent(layoutRoot, GetLayoutSizeFromLayout(layoutRoot));
			}
			// The result is the detail root's inner XML, without the wrapper, followed by each
			// grid's data in GetGridNodes order.
			var sb = new System.Text.StringBuilder();
			sb.Append(layoutToUpdate.DocumentElement.InnerXml);
			foreach (var grid in GetGridNodes())
			{
				grid.AppendGridData(sb);
			}

			ClearCurrentLayoutCache();
			return sb.ToString();
		}
		// Uses the formClass of the layout's first "table" child when it is one of the four known
		// names. Otherwise it reads the platform settings Size and shifts it one step smaller.
		// Example: no formClass and a platform Size of "Large" gives Medium. Any unknown value
		// ends at ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			var size = layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;
			switch (size)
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
			size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			switch (size)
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

		// Order matters. ContentTable is filled first, dialogs and buttons follow, and the
		// definitions table is removed before CleanupEmptyRows runs, so rows left empty by that
		// removal are also pruned.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}
		// Throws when no MainContainer table exists. Filters are chosen from the designer node
		// tree, not the XML, by VisualizationMode OnDemand.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XmlNode parentContainerElement = layoutRoot.SelectSingleNode(XPathExpression.Compile(@".//table[@controlName=""MainContainer""]").Expression);
			if (parentContainerElement == null)
				throw new Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);

			foreach (var filter in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				string layout = ((FiltersNode)filter).GetLayout(s, layoutRoot);

				var doc = new XmlDocument();
				doc.LoadXml(layout);
				var importedTable = parentContainerElement.OwnerDocument.ImportNode(doc.DocumentElement, true);
				// AppendChild moves a node out of importedTable, so this loop transfers every
				// child of the filter's root. The root element itself is discarded.
				while (importedTable.FirstChild != null)
					parentContainerElement.AppendChild(importedTable.FirstChild);
			}
		}
		// Each toolbar-rendered ActionsNode adds its whole layout element at the end of
		// layoutRoot. The search action is added after all toolbars.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (var actionsNode in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string layout = actionsNode.GetLayout(s, layoutRoot);
				var doc = new XmlDocument();
				doc.LoadXml(layout);
				var importedTable = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				layoutRoot.AppendChild(importedTable);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// Only the first grid that requires a search action produces a button, even if several do.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			var grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

			if (grid == null)
				return;

			// Reuses the first actionBar below layoutRoot in document order; if there is none, an
			// empty one is created at the end of layoutRoot.
			XmlNode actionBarElement = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (actionBarElement == null)
			{
				actionBarElement = layoutRoot.OwnerDocument.CreateNode(System.Xml.XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(actionBarElement);
			}

			var doc = new XmlDocument();
			doc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
			var importedTable = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
			actionBarElement.AppendChild(importedTable);
		}

		// A row is deletable when its descendants are only row, cell or table elements and none of
		// its tables has a controlName. Example: row/cell/table without controlName is removed;
		// the same with controlName="X", or a row holding a grid, is kept. "//row" searches the
		// whole owning document, not only layoutRoot.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var deletableRows = new List<XmlNode>();
			foreach (XmlNode rowToFix in layoutRoot.SelectNodes("//row"))
			{
				if (rowToFix.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
					continue;
				// A row with no tables at all, only cells, nested rows or nothing, is deleted.
				IEnumerable<XmlNode> tables = new List<XmlNode>(rowToFix.SelectNodes(".//table").OfType<XmlNode>());
				if (tables == null || tables.Count() == 0)
				{
					deletableRows.Add(rowToFix);
					continue;
				}
				if (!tables.All(table => ((XmlNode)table).Attributes["controlName"] == null))
					continue;
				deletableRows.Add(rowToFix);
			}
			// Removal happens after the scan so the XmlNodeList is not changed while it is being
			// iterated.
			deletableRows.ForEach(deletableRow => {
				deletableRow.ParentNode.RemoveChild(deletableRow);
			});
		}

		// Builds one row and cell per child implementing ISDLayoutGenerator that returns non-empty
		// layout text, in child order. Throws when no ContentTable exists.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTableExpression = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode parentContainerElement = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
			if (parentContainerElement == null)
				throw new Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);

			var rowContent = new System.Text.StringBuilder();
			foreach (var node in this.Children)
			{
				if (!(node is ISDLayoutGenerator))
					continue;
				string childGrid = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
				if (string.IsNullOrEmpty(childGrid))
					continue;
				rowContent.Append(SDLayoutHelper.BeginTableRow());
				rowContent.Append(SDLayoutHelper.BeginTableCell());
				rowContent.Append(childGrid);
				rowContent.Append(SDLayoutHelper.EndTableCell());
				rowContent.Append(SDLayoutHelper.EndTableRow());
			}

			// Assigning InnerXml discards whatever ContentTable held before.
			parentContainerElement.InnerXml = rowContent.ToString();
			// Explicit scroll heights are applied first; full-screen rows are then marked by the
			// recursive pass.
			SDLayoutHelper.FixRowHeightProperties(parentContainerElement, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(parentContainerElement);
			this.ReplaceNode(contentTableExpression, parentContainerElement, layoutRoot);
		}

		// Maps each grid's control name to its ScrollHeight for grids with an explicit height
		// other than "100%". Those grids are handled by GetFullscreenGrids. Two grids with the
		// same control name make ToDictionary throw ArgumentException.
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			return GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
						.ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);

		}

		// When settings generate Level1 actions in the layout, the FloatingActionsTable is removed
		// and nothing else happens. Otherwise each Level1 action not already in a toolbar gets its
		// own row.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			var settings = FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>();
			var floatingButtonsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingButtonsTable != null)
					floatingButtonsTable.ParentNode.RemoveChild(floatingButtonsTable);
				return;
			}
			var sb = new System.Text.StringBuilder();
			foreach (var actionNode in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				var fabAction = actionNode as ActionNode;
				if (fabAction.IsIncludedInToolbar())
					continue;
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(fabAction.GetLayoutForButtonAction(layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}

			// Without a FloatingActionsTable, the rows built above are not written anywhere.
			if (floatingButtonsTable != null)
				floatingButtonsTable.InnerXml = sb.ToString();
		}
		// Removes only the first ControlsDefinitionsTable under layoutRoot.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			var controlDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionsTable != null)
				controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
		}
		// Collects embedded-page variable names and full-screen grid names, then starts the
		// recursive pass.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		private IEnumerable<string> GetFullscreenGrids()
		{
			return GetGridNodes()
				.Where(g => g.ScrollHeight == "100%")
				.Select(g => (string)g.GetControlNameFromId("Grid"));
		}

		// The "&" prefix matches how a data element's attribute refers to the variable.
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			return base.SelectElements("//EmbeddedPage")
			 .Select(d => "&" + d.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when a full-screen item lies below node: a listed grid, a data element
		// bound to an embedded page variable, or any tab. For a table, each child receives a
		// rowHeight. Other elements combine child results with |=, which still visits every child,
		// so nested tables deeper down are updated too.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			//Devuelve true si encuentra un grid full screen debajo.
			if (node.Name == "grid")
			{
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}
			//Page de embeeded
			else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
				return true;
			else if (node.Name == "table")
			{
				// Holds each child's result so the table's return value is the OR of all of them.
				var isFullScreenChildBelow = new bool[node.ChildNodes.Count];

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode child = node.ChildNodes.Item(i);
					isFullScreenChildBelow[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);

					// An existing rowHeight is kept unless a full-screen item is below. Example: a
					// row with rowHeight "50%" over an ordinary grid keeps 50%, while a row over a
					// listed full-screen grid gets "100%". XmlAttributeCollection.Append replaces
					// a same-named attribute, so the overwrite works.
					if (child.Attributes["rowHeight"] == null || isFullScreenChildBelow[i])
					{
						//Si ya tengo el attributo es porque lo arregle, no lo corrijo al revez.
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = isFullScreenChildBelow[i] ? "100%" : "pd";
					}
				}
				return isFullScreenChildBelow.Any(b => b);
			}
			else
			{
				bool isFullscreenInTree = false;
				if (node.Name == "tab")
				{
					isFullscreenInTree = true;
				}
				foreach (XmlNode child in node.ChildNodes)
				{
					isFullscreenInTree |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
				}
				return isFullscreenInTree;
			}
		}

		// Throws the same exception both when LayoutObject is unset and when it does not resolve
		// to an SDPanel in the model.
		private System.Xml.XmlDocument GetLayoutObjectXML(Jalnora.Architecture.Common.Objects.KBModel kBModel)
		{
			var sdPanelObjectreference = LayoutObject;
			if (sdPanelObjectreference == null)
				throw new Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

			var sdpanelobject = sdPanelObjectreference.GetKBObject(kBModel) as GarmeLin.WorkWithDevices.Objects.SDPanel;
			if (sdpanelobject == null)
				throw new Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

			var baseXml = new XmlDocument();
			var detailsNode = (XmlElement)baseXml.CreateElement("detail");
			sdpanelobject.PatternPart.PanelElement.ToXml(detailsNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Default);
			baseXml.AppendChild(detailsNode);

			return baseXml;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}
		// The unlocked early return skips the lock once loaded, and the check inside the lock
		// stops two threads from both serializing. The source is FormDesignerPart.KBObject, not
		// LayoutObject.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
				return;
			lock (this)
			{
				if (currentLayouts == null)
				{
					var sdpanelobject = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;

					var baseXml = new System.Xml.XmlDocument();
					var detailsNode = (XmlElement)baseXml.CreateElement("detail");
					sdpanelobject.PatternPart.PanelElement.ToXml(detailsNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Default);
					baseXml.AppendChild(detailsNode);

					currentLayouts = baseXml;
				}
			}
		}

		// Returns the first cached layout whose Platform and Orientation both equal the given
		// node's, or null if none match. A missing attribute counts as null, so two layouts
		// lacking Orientation match on that attribute.
		public XmlNode GetCurrentLayoutFromXML(System.Xml.XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string platform = layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value;
			string orientation = layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value;

			foreach (XmlNode currentLayout in currentLayouts.SelectNodes("//layout"))
			{
				string currentPlatform = currentLayout.Attributes["Platform"] == null ? null : currentLayout.Attributes["Platform"].Value;
				string currentOrientation = currentLayout.Attributes["Orientation"] == null ? null : currentLayout.Attributes["Orientation"].Value;
				if (platform != currentPlatform)
					continue;

				if (orientation != currentOrientation)
					continue;
				return currentLayout;
			}
			return null;
		}

		#region IMethodsGenerator Members
		// The whole event is wrapped in one Composite block, so the inherited code passed here has
		// its own markers stripped to avoid nesting.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			var sb = new System.Text.StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

			var userSection = new ObjectDesigner.UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		// Empty body. Start calls this event through its "Do" line, leaving it for user code.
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

		// Order: inherited layout code, then an empty user section, then a call to the event
		// resolved for the UserRefresh id.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			var sb = new System.Text.StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);

			var userSection = new ObjectDesigner.UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		// Same shape as Refresh, ending with a call to the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			var sb = new System.Text.StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);

			var userSection = new ObjectDesigner.UserMethodGeneratorHelper("Start");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserStart"));
			return sb.ToString();
		}
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		// Each LayoutContentNode adds its standard source for eventId, wrapped in start and end
		// comments that name its dynamic layout. Blank or whitespace-only sources are skipped.
		private void AppendDynamicLayoutStandardCode(System.Text.StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (var aNode in this.SelectElements(".//LayoutContent"))
			{
				if (!(aNode is LayoutContentNode))
					continue;

				LayoutContentNode lc = aNode as LayoutContentNode;
				string targetCode = lc.GetStandardMethodSource(eventId);

				// Remove the composite markers so the code can be included in the user code.
				if (removeCompositeMarker && !string.IsNullOrEmpty(targetCode))
				{
					string composite = "Composite";
					string endComposite = "EndComposite";

					// EndComposite is removed before Composite, because the reverse order would
					// leave "End" behind. Every case-insensitive occurrence anywhere in the text
					// is removed.
					targetCode = System.Text.RegularExpressions.Regex.Replace(targetCode, endComposite, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					targetCode = System.Text.RegularExpressions.Regex.Replace(targetCode, composite, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				}

				if (string.IsNullOrEmpty(targetCode) || string.IsNullOrEmpty(targetCode.Trim()))
					continue;

				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", lc.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(targetCode);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", lc.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}
		#endregion
		#region IVariablesGenerator Members

		/// <summary>
		/// The variables the Form uses
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// Create a container variable for the Activities
			var activityListBasedOnSDT = new Jalnora.Genexus.Common.Variable(varPart);
			// The ActivityList and ActivityListItem variables are always yielded, typed from these
			// type names.
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityListBasedOnSDT);
			yield return new FormVariable(activityListBasedOnSDT, "ActivityList");

			// Create a container variable for the current Activity
			var activityListItemBasedOnSDT = new Jalnora.Genexus.Common.Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItemBasedOnSDT);
			yield return new FormVariable(activityListItemBasedOnSDT, "ActivityListItem");

			// The iterator is lazy, so each Any call below runs its own search over gridNodes.
			var gridNodes = this.GetGridNodes();
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{ //Page related Variables

				// Paging variables start and count are NUMERIC length 10, added when at least one
				// grid requires paging.
				var start = new Jalnora.Genexus.Common.Variable(varPart);
				start.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				start.Length = 10;
				yield return new FormVariable(start, "start");

				var count = new Jalnora.Genexus.Common.Variable(varPart);
				count.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				count.Length = 10;
				yield return new FormVariable(count, "count");
			}

			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				// SearchText is VARCHAR 1000 and SearchField is NUMERIC 10, added when any grid
				// requires search variables.
				var searchText = new Jalnora.Genexus.Common.Variable(varPart);
				searchText.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				searchText.Length = 1000;
				yield return new FormVariable(searchText, "SearchText");

				var searchField = new Jalnora.Genexus.Common.Variable(varPart);
				searchField.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				searchField.Length = 10;
				yield return new FormVariable(searchField, "SearchField");
			}

			if (this.ContainsConfirmActions())
			{
				// confirm related Variables
				var confirmMessage = new Jalnora.Genexus.Common.Variable(varPart);
				confirmMessage.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				confirmMessage.Length = 100;
				yield return new FormVariable(confirmMessage, "ConfirmMessage");

				var confirmationRequired = new Jalnora.Genexus.Common.Variable(varPart);
				confirmationRequired.Type = Jalnora.Genexus.Common.eDBType.Boolean;
				yield return new FormVariable(confirmationRequired, "ConfirmationRequired");

				var confirmResponse = new Jalnora.Genexus.Common.Variable(varPart);
				confirmResponse.Type = Jalnora.Genexus.Common.eDBType.Boolean;
				yield return new FormVariable(confirmResponse, "ConfirmResponse");
			}
		}

		#endregion

		private bool ContainsConfirmActions()
		{
			return !Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements("//Action[@Confirm=\"Conditional\"]"));
		}
		// Matches both FreeStyleGrid and LayoutGrid elements anywhere in the node tree.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// The object parameters are cast to XPathExpression and XmlNode, so other types throw
		// InvalidCastException. The first match is swapped in its parent, and a missing match
		// throws NullReferenceException.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);

			((XmlNode)nodeToReplace.ParentNode).ReplaceChild((XmlNode)newNode, (XmlNode)nodeToReplace);
		}
		// Typed overload with the same replacement behaviour, used by GenerateSDPanelContent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			((XmlNode)nodeToReplace.ParentNode).ReplaceChild(newNode, nodeToReplace);
		}
	}
}
