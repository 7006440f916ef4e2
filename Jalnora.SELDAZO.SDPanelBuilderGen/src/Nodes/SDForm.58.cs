/*
 * Builds the layout XML and event source code for a smart-device panel from its designer node
 * tree. GetLayout serializes the referenced layout panel under a detail root and picks a size for
 * each layout element. It then fills each layout in a fixed sequence: child content into
 * ContentTable, on-demand filter dialogs into MainContainer, floating Level1 actions, toolbar
 * action bars and a search button, and finally it strips the control definitions table and empty
 * rows. A second serialization, of the panel being designed, is cached in currentLayouts and
 * cleared at the start and end of GetLayout, so lookups by platform and orientation read the
 * current panel. The Start, Refresh and ClientStart generators place code inherited from dynamic
 * layouts before empty user sections. GetVariables always declares two activity list variables and
 * adds others only when grids or actions call for them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Core.UI.Mvp.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.ViewModels;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// A SD Panel Designer
	/// </summary>

	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("UserStart", MethodType_Enum.UserSection, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UserSection, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "ClientStart", false)]

	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Public, "start", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Public, "count", true)]

	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Falls back to the base caption when Title is null or empty, so an untitled panel still
		// shows a caption.
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(Title))
					return base.InternalCaption;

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

		// Reference to the SD panel whose serialized layouts GetLayout starts from; its default
		// value is resolved through GetDefaultValue.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		// Resolves only LayoutObject, taking it from the designer's SDPanelDesignerSettings; any
		// other property name throws with that name and this node's path, rather than returning
		// false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

        // Yields six commands lazily, three that add grids and three that add attributes, each
        // from a transaction, data provider or SDT; callers receive them in this order.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();

			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		// Returns the inner XML of the detail root, which is the layout elements without their
		// wrapper, followed by each grid's appended data. Clearing the cache on entry and exit
		// makes layout lookups made during this call read a fresh serialization of the designed
		// panel, and leaves no stale copy for later calls.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();
			XmlDocument layoutXML = GetLayoutObjectXML(FormDesignerPart.Model);

			// Update title
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// Each layout element is sized and then filled in place inside layoutXML, so the edits
			// are present when InnerXml is read below.
			foreach (XmlNode layoutNode in layoutXML.SelectNodes("//layout"))
			{
				LayoutSize layoutSize = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, layoutSize);
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(layoutXML.DocumentElement.InnerXml);

			// Grid data goes after all layouts, in the order GetGridNodes returns the grids.
			foreach (BaseGridNode grid in GetGridNodes())
				grid.AppendGridData(sb);
			ClearCurrentLayoutCache();

			return sb.ToString();
		}

		// A formClass on the layout's first child table maps directly to the size of the same
		// name; for example, formClass="Medium" gives LayoutSize.Medium. When the attribute is
		// missing or not one of the four names, the platform settings decide.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// The size class of the main table takes precedence
			XmlAttribute formClassAttribute = layoutNode.SelectSingleNode("table").Attributes["formClass"];
			string formClass = (formClassAttribute == null ? null : formClassAttribute.Value);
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

			// Otherwise, the size comes from the platform settings
			string platformSize;
			SettingsPlatformElement tableSettings = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model);
			platformSize = tableSettings.Size;

			// Platform sizes map one step down: Small gives ExtraSmall, Medium gives Small and
			// Large gives Medium. Any other or missing size gives ExtraSmall.
			switch (platformSize)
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


		// Toolbars are appended before the search button is placed, so that button can land in a
		// toolbar's actionBar. Control definitions are removed before the empty-row sweep, so rows
		// left empty by that removal are deleted as well.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);

			GenerateActionBars(layoutRoot, s);

			RemoveControlDefinitionsFromLayout(layoutRoot);

			CleanupEmptyRows(layoutRoot);
		}

		// Requires a table named MainContainer and throws otherwise, even when no on-demand filter
		// exists. Each on-demand Filters node supplies a fragment whose root element is only a
		// wrapper, and the children of that wrapper are moved into MainContainer.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression nodeToReplaceXPathExpresison = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainerTableNode = (XmlNode)layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			if(mainContainerTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}
			foreach (FiltersNode filterNode in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument newDialogContent = new XmlDocument();
				newDialogContent.LoadXml(filterNode.GetLayout(s, layoutRoot));
				XmlNode importedNode = mainContainerTableNode.OwnerDocument.ImportNode(newDialogContent.DocumentElement, true);
				// AppendChild takes the node away from its current parent, so FirstChild advances
				// on each pass and the loop ends when the wrapper is empty.
				while (importedNode.FirstChild != null)
					mainContainerTableNode.AppendChild(importedNode.FirstChild);
			}
		}

		// Unlike dialogs, each child ActionsNode rendered as Toolbar is appended whole, root
		// element included, as the last child of layoutRoot.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode action in GetChildrenByType<ActionsNode>().Where((ActionsNode a) => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string layout = action.GetLayout(s, layoutRoot);
				XmlDocument updatedGridContent = new XmlDocument();
				updatedGridContent.LoadXml(layout);
				XmlNode importedNode = layoutRoot.OwnerDocument.ImportNode(updatedGridContent.DocumentElement, true);
				layoutRoot.AppendChild(importedNode);
			}

			// Runs after the toolbars are appended, so an actionBar from one of them can receive
			// the search button.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action gets a button, so at most one search
			// button is added per layout.
			BaseGridNode gridForSearchActions = this.GetGridNodes().FirstOrDefault((BaseGridNode g) => g.RequiresSearchAction());

			if (gridForSearchActions != null)
			{
				// Takes the first actionBar anywhere under this layout in document order; when
				// none exists, an empty one is created at the end of the layout.
				XmlNode actionBar = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (actionBar == null)
				{
					actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBar);
				}

				XmlDocument columnTableWithButton = new XmlDocument();
				columnTableWithButton.LoadXml(gridForSearchActions.GetSearchButtonLayout(layoutRoot, s));
				XmlNode importedAction = layoutRoot.OwnerDocument.ImportNode(columnTableWithButton.DocumentElement, true);
				actionBar.AppendChild(importedAction);
			}
		}

		// Example: row > cell > unnamed table > row > cell is deleted, while a row whose only
		// content is a table with controlName="X" is kept. Any row holding an element such as data
		// or grid is also kept. The XPath //row starts at the document root, so each call scans
		// the rows of every layout in the document, not only those of layoutRoot.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableNodesList = new List<XmlNode>();

			foreach (XmlNode row in ((IEnumerable)layoutRoot.SelectNodes("//row")))
			{
				// Any descendant other than row, cell or table counts as content and keeps the
				// row.
				bool hasNestedElements = row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0;
				if (hasNestedElements)
					continue;

				// A row holding only unnamed tables can be removed
				List<XmlNode> nestedTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				// A row with no nested tables, or with only unnamed ones, falls through to
				// deletion.
				if (nestedTables.Count() > 0 && !nestedTables.All((XmlNode table) => table.Attributes["controlName"] == null))
					continue;

				deletableNodesList.Add(row);
			}

			// Removal happens after the scan, so the node list is not modified while it is being
			// enumerated.
			deletableNodesList.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Requires a table named ContentTable and throws otherwise. Its previous contents are
		// discarded and rebuilt from this node's children that implement ISDLayoutGenerator, in
		// child order. Each non-empty fragment is wrapped in its own row and cell, and children
		// returning null or empty add no row.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression nodeToReplaceXPathExpresison = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");

			XmlNode contentTableNode = (XmlNode)layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			if (contentTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}
			StringBuilder nodeContent = new StringBuilder();
			foreach (BaseDesignerNode subNode in this.Children)
			{
				if (subNode is ISDLayoutGenerator)
				{
					string subNodeContent = ((ISDLayoutGenerator)subNode).GetLayout(s, layoutRoot);
					if (string.IsNullOrEmpty(subNodeContent))
						continue;

					nodeContent.Append(SDLayoutHelper.BeginTableRow());
					nodeContent.Append(SDLayoutHelper.BeginTableCell());
					nodeContent.Append(subNodeContent);
					nodeContent.Append(SDLayoutHelper.EndTableCell());
					nodeContent.Append(SDLayoutHelper.EndTableRow());
				}
			}
			contentTableNode.InnerXml = nodeContent.ToString();
			// The full-screen pass runs after the helper, so a row holding a grid or an embedded
			// page ends with rowHeight 100% whatever the helper set.
			SDLayoutHelper.FixRowHeightProperties(contentTableNode);
			UpdateRowStylePropertyForFullScreenItems(contentTableNode);
			ReplaceNode(nodeToReplaceXPathExpresison, contentTableNode, layoutRoot);
		}

		// When the settings generate Level1 actions in the layout itself, the floating table is
		// removed and nothing else happens. Otherwise the table, if present, is refilled with one
		// row per Level1 action not included in a toolbar; with no such action it is emptied but
		// kept.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingTable = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingTable != null)
				{
					floatingTable.ParentNode.RemoveChild(floatingTable);
				}
				return;
			}

			StringBuilder nodeContent = new StringBuilder();

			foreach (ActionNode action in this.SelectElements(@"//Action[@ButtonType=""Level1""]"))
			{
				if (!action.IsIncludedInToolbar())
				{
					nodeContent.Append(SDLayoutHelper.BeginTableRow());
					nodeContent.Append(SDLayoutHelper.BeginTableCell());
					nodeContent.Append(action.GetLayoutForButtonAction(layoutRoot));
					nodeContent.Append(SDLayoutHelper.EndTableCell());
					nodeContent.Append(SDLayoutHelper.EndTableRow());
				}
			}

			if (floatingTable != null)
			{
				floatingTable.InnerXml = nodeContent.ToString();
			}
		}

		// Removes only the first table named ControlsDefinitionsTable; a layout without one is
		// left unchanged.
		private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
		{
			XmlNode table = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (table != null)
			{
				table.ParentNode.RemoveChild(table);
			}
		}

		// Gathers the embedded page variable names and starts the recursive pass from the given
		// node; GenerateSDPanelContent ignores the returned flag.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		// Each name carries a leading &, the form in which a data element's attribute value refers
		// to a variable. The result is a deferred query, so SelectElements runs again on each
		// Contains check.
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			IEnumerable<BaseDesignerNode> nodes = base.SelectElements("//EmbeddedPage");
			return from n in nodes select "&" + n.GetVariableNameFromId("EmbeddedPage");
		}

		// Returns whether the subtree holds a full-screen item, meaning a grid or a data element
		// bound to an embedded page variable. Only tables write attributes. Each child of a table
		// gets rowHeight 100% when its subtree holds such an item, pd when it holds none and had
		// no rowHeight, and otherwise keeps its value. Example: a table whose first row holds a
		// grid, and whose second row has rowHeight="50" and no grid, ends with 100% and 50.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				// return true for node of type grid
				return true;
			}

			// Return true for a node which is of type data and bound to a variable associated to an Embdedded Page.  
			// This is to ensure that the parent table (typically) is stretched to take up the height of the panel
			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null
				  	&& embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				bool[] columnHasFullScreenItem = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode child = node.ChildNodes.Item(i);

					columnHasFullScreenItem[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);

					// Appending an attribute whose name already exists replaces the old one, so a
					// child that already has a rowHeight is overwritten when it holds a
					// full-screen item.
					if (child.Attributes["rowHeight"] == null || columnHasFullScreenItem[i])
					{
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = (columnHasFullScreenItem[i] ? "100%" : "pd");
					}
				}

				// return true if any of the columns contains full screen items
				return columnHasFullScreenItem.Any(b => b);
			}
			else
			{
				// The |= still calls the method for every child after a match is found, so nested
				// tables further down are updated too.
				bool containsFullscreen = false;
				foreach (XmlNode childNode in node.ChildNodes)
				{
					containsFullscreen |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
				}

				return containsFullscreen;
			}
		}

		// Throws when LayoutObject is unset or does not resolve to an SDPanel in the model. The
		// panel's pattern element is serialized in editing form under a new detail root, in a
		// separate document that GetLayout can edit.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference referenceLayoutObject = LayoutObject;
			if (referenceLayoutObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			SDPanel PanelObject = referenceLayoutObject.GetKBObject(kBModel) as SDPanel;
			if (PanelObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlPanel = (XmlElement)xmlDoc.CreateElement("detail");


			((WorkWithDevicesPatternPart)PanelObject.PatternPart).PanelElement.ToXml(xmlPanel, SerializationFormat.ForEditing);
			xmlDoc.AppendChild(xmlPanel);
			return xmlDoc;
		}


		// Serialized form of the designed panel, built lazily by LoadCurrentLayouts and reset by
		// ClearCurrentLayoutCache; null means it is not loaded.
		private XmlDocument currentLayouts;

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Double-checked load: the unlocked test skips the lock once the document is loaded, and
		// the test inside the lock keeps two threads from both building it. Unlike
		// GetLayoutObjectXML, it reads FormDesignerPart.KBObject, the panel being designed, and
		// not the LayoutObject reference.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
				return;

			lock (this)
			{
				if (currentLayouts == null)
				{
					SDPanel PanelObject = this.FormDesignerPart.KBObject as SDPanel;

					XmlDocument xmlDoc = new XmlDocument();
					XmlElement xmlPanel = (XmlElement)xmlDoc.CreateElement("detail");


					((WorkWithDevicesPatternPart)PanelObject.PatternPart).PanelElement.ToXml(xmlPanel, SerializationFormat.ForEditing);
					xmlDoc.AppendChild(xmlPanel);

					// ensure this is always last
					currentLayouts = xmlDoc;
				}
			}
		}

		// Returns the first cached layout whose Platform and Orientation both equal those of
		// layoutToFind, or null. A missing attribute matches only a missing attribute, so a layout
		// without Orientation does not match one that has it.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();
			string platformToFind = (layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value);
			string orientationToFind = (layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value);
			foreach (XmlNode availableLayout in currentLayouts.SelectNodes("//layout"))
			{
				string platform = availableLayout.Attributes["Platform"] == null ? null : availableLayout.Attributes["Platform"].Value;
				string orientation = availableLayout.Attributes["Orientation"] == null ? null : availableLayout.Attributes["Orientation"].Value;

				if (platform == platformToFind && orientation == orientationToFind)
					return availableLayout;
			}

			return null;
		}

		// Unlike Start and Refresh, the whole body is wrapped in Composite and EndComposite, which
		// is why inherited code has its own markers stripped before it is embedded.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(sb, ClientDynamicLayoutStandardCodeEvent, true);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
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

		// The body holds inherited dynamic layout code, then an empty user section, then a Do of
		// the event named for UserRefresh.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, RefreshDynamicLayoutStandardCodeEvent, false) ;

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine(string.Concat("Do ", GetEventNameFromId("UserRefresh")));

			return sb.ToString();
		}
		
		// Same shape as Refresh, ending with a Do of the event named for UserStart.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{

			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, StartDynamicLayoutStandardCodeEvent, false);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			
			sb.AppendLine(string.Concat("Do ", GetEventNameFromId("UserStart")));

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

		// For each LayoutContentNode found under this node, gets its standard source for eventId
		// and appends it between start and end marker comments that name the dynamic layout. A
		// node whose code is null, empty or whitespace adds nothing, not even markers.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode node in SelectElements(".//LayoutContent"))
			{
				LayoutContentNode layoutContentNode = node as LayoutContentNode;
				if (layoutContentNode == null)
					continue;

                string code = layoutContentNode.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && !string.IsNullOrEmpty(code))
				{
					// EndComposite is removed first, because removing Composite first would leave
					// each EndComposite as a stray End. Both replacements ignore case.
					code = Regex.Replace(code, "EndComposite", "", RegexOptions.IgnoreCase);
					code = Regex.Replace(code, "Composite", "", RegexOptions.IgnoreCase);
				}

				if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(code.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));	// Localizable, no translation required, only visible during testing (comments in source)
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));	// Localizable, no translation required, only visible during testing (comments in source)
				}
			}
		}

		// Entries are yielded lazily, so the grids and actions are queried only while the caller
		// enumerates. Example: one grid needing paging, with no search and no conditional confirm
		// actions, yields ActivityList, ActivityListItem, start and count.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable v = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList", v);
			yield return new FormVariable(v, "ActivityList");

			v = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", v);
			yield return new FormVariable(v, "ActivityListItem");

			var grids = GetGridNodes();

			// Paging start and count are numeric with length 10 and are added once, however many
			// grids need them.
			if (grids.Any((BaseGridNode grid) => grid.RequiresPagingVariables()))
			{
				v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				v.Length = 10;
				yield return new FormVariable(v, "start");

				v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				v.Length = 10;
				yield return new FormVariable(v, "count");
			}

			// Search text is a varchar of length 1000 and the search field a numeric of length 10,
			// added once for all grids that need them.
			if (grids.Any((BaseGridNode grid) => grid.RequiresSearchVariables()))
			{
				v = new Variable(varPart);
				v.Type = eDBType.VARCHAR;
				v.Length = 1000;
				yield return new FormVariable(v, "SearchText");

				v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				v.Length = 10;
				yield return new FormVariable(v, "SearchField");
			}

			// Any Action with Confirm set to Conditional adds the message text and the two Boolean
			// flags.
			if (this.ContainsConfirmActions())
			{
				v = new Variable(varPart);
				v.Type = eDBType.VARCHAR;
				v.Length = 100;
				yield return new FormVariable(v, "ConfirmMessage");

				v = new Variable(varPart);
				v.Type = eDBType.Boolean;
				yield return new FormVariable(v, "ConfirmationRequired");

				v = new Variable(varPart);
				v.Type = eDBType.Boolean;
				yield return new FormVariable(v, "ConfirmResponse");
			}
		}

		// Event identifiers passed to GetStandardMethodSource; they match the Start, Refresh and
		// ClientStart method names declared on the class.
		private const string ClientDynamicLayoutStandardCodeEvent = "ClientStart";
		private const string StartDynamicLayoutStandardCodeEvent  = "Start";
		private const string RefreshDynamicLayoutStandardCodeEvent= "Refresh";

		private bool ContainsConfirmActions()
		{
			return !this.SelectElements(@"//Action[@Confirm=""Conditional""]").IsEmpty();
		}

		// Grids are FreeStyleGrid and LayoutGrid elements; the query is deferred and runs again
		// each time its result is enumerated.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return this.SelectElements(@"//FreeStyleGrid | //LayoutGrid").Select((BaseDesignerNode g) => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Replaces the first node matching the expression with newNode; if nothing matches,
		// nodeToReplace is null and the call throws.
		internal static void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlDocument webPanelDocument)
		{
			XmlNode nodeToReplace = webPanelDocument.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}

		// Same replacement as the static overload, but the expression is evaluated from xmlNode
		// instead of from a whole document.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
