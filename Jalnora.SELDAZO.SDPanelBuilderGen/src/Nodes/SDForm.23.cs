/*
 * Turns an SDPanel designer tree into layout markup and event code. GetLayout serializes the panel
 * named by LayoutObject as a template. It sizes each layout, fills it from the child nodes in a
 * fixed order, prunes it, and appends grid data. While it runs, a cached copy of the form's own
 * current layouts is available to child nodes through GetCurrentLayoutFromXML. The same node also
 * produces the Start, Refresh and ClientStart event sources, with code inherited from
 * LayoutContent nodes, and the variables the generated object needs, depending on which grids and
 * actions are present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.UserControls.Forms;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.UI.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.States;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.NodeTypes.Composite.Groups;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework.References;
using LanviRa.NodeTypes.Composite.Groups;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Root designer node for an SDPanel. The attributes declare the synchronized variables, the
	// built-in and user events and the conditional-confirm table that the generators below fill
	// in.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.kSynchronized, "ActivityList", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.kSynchronized, "ConfirmationRequired", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.kSynchronized, "ActivityListItem", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.kSynchronized, "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmResponse", VariableVisibilityType_Enum.kSynchronized, "ConfirmResponse", true)]
	[VariableDefAttribute("SearchText", VariableVisibilityType_Enum.kSynchronized, "SearchText", true)]
	[VariableDefAttribute("start", VariableVisibilityType_Enum.kSynchronized, "start", true)]
	[MethodDefAttribute("UserStart", MethodType_Enum.kUser, MethodVisibilityType_Enum.kPrivate, "'U_Start'", false)]
	[VariableDefAttribute("SearchField", VariableVisibilityType_Enum.kSynchronized, "SearchField", true)]
	[VariableDefAttribute("count", VariableVisibilityType_Enum.kSynchronized, "count", true)]
	[MethodDefAttribute("ClientStart", MethodType_Enum.kBuiltIn, MethodVisibilityType_Enum.kProtected, "ClientStart", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.kBuiltIn, MethodVisibilityType_Enum.kProtected, "Refresh", false)]
	[VariableDefAttribute("OrderBy", VariableVisibilityType_Enum.kSynchronized, "OrderedBy", true)]
	[MethodDefAttribute("Start", MethodType_Enum.kBuiltIn, MethodVisibilityType_Enum.kProtected, "Start", false)]
	[MethodDefAttribute("UserRefresh", MethodType_Enum.kUser, MethodVisibilityType_Enum.kPrivate, "'U_Refresh'", false)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.kTable, ControlVisibilityType_Enum.kDesigned, "TableConditionalConfirm", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator,
							IGetCommands
	{
		// The caption falls back to the base caption whenever Title is null or empty.
		public override String InternalCaption => string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue(nameof(Title), value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof (SDPanel))]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(LayoutObject)); }
			set { SetPropertyValue(nameof(LayoutObject), value); }
		}

		// Only LayoutObject has a resolver, and it takes the value from the designer settings. Any
		// other property name throws, so a new property marked with a default-value resolver needs
		// a branch here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == nameof(LayoutObject))
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// The six commands are yielded lazily, so each enumeration creates new command instances.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		// The cache is cleared before generation, so child nodes calling GetCurrentLayoutFromXML
		// see the form's current state. It is cleared again afterwards so no stale copy outlives
		// the call. The panel description is set to Title as a side effect.
		public string GetLayout()
		{
			this.ClearCurrentLayoutCache();
			XmlDocument layoutObjectXml = GetLayoutObjectXML(FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
			foreach (XmlNode layout in layoutObjectXml.SelectNodes("//layout"))
			{
				LayoutSize layoutSize;
				layoutSize = this.GetLayoutSizeFromLayout(layout);
				this.UpdateLayoutContent(layout, layoutSize);
			}

			var sb = new StringBuilder();
			// The result drops the wrapping detail element added by GetLayoutObjectXML and keeps
			// only its inner markup, followed by each grid's appended data.
			sb.Append(layoutObjectXml.DocumentElement.InnerXml);
			foreach (BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(sb);
			}

			this.ClearCurrentLayoutCache();
			return sb.ToString();
		}

		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// Only an explicit formClass of Small, Medium, Large or ExtraSmall maps straight to a
			// size. Any other value falls back to the platform setting. The first table under the
			// layout is read, so a layout with no table throws here; one with no formClass
			// attribute falls back to the platform setting.
			var formClass = (string) layoutNode.SelectSingleNode("table").Attributes["formClass"]?.Value;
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

			// The platform size is mapped one step smaller. For example, a platform Size of
			// "Large" yields LayoutSize.Medium and "Small" yields ExtraSmall. Any unknown or null
			// size also yields ExtraSmall.
			var layoutSizeFromPlatform = (string) SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
			switch (layoutSizeFromPlatform)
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

		// The order matters. Content fills ContentTable before dialogs are appended to
		// MainContainer. Action bars are added after floating actions. The definitions table is
		// removed and empty rows are pruned last, so rows emptied by the earlier steps are also
		// deleted.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// A layout without a MainContainer table makes generation fail. Each on-demand filter
		// contributes its dialog markup, but only the children of the dialog's root element are
		// moved in, and the root itself is discarded.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression xpath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			var mainContent = (XmlNode) layoutRoot.SelectSingleNode(xpath.Expression);
			if (mainContent == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			foreach (FiltersNode filters in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				var dialogDoc = new XmlDocument();
				dialogDoc.LoadXml(filters.GetLayout(s, layoutRoot));
				XmlNode importedDialog = mainContent.OwnerDocument.ImportNode(dialogDoc.DocumentElement, true);
				// AppendChild moves the node out of importedDialog, so FirstChild advances each
				// pass until the imported root is empty.
				while (importedDialog.FirstChild != null)
				{
					mainContent.AppendChild(importedDialog.FirstChild);
				}
			}
		}

		// Only action groups rendered as Toolbar become action bars. Each group's whole root
		// element is appended directly under the layout root, in child order.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode actions in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionsMarkup = actions.GetLayout(s, layoutRoot);
				var dialog = new XmlDocument();
				dialog.LoadXml(actionsMarkup);
				XmlNode actionBar = layoutRoot.OwnerDocument.ImportNode(dialog.DocumentElement, true);
				layoutRoot.AppendChild(actionBar);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode gridNodeWithSearchAction;
			XmlNode toolbarContainer;
			// Only the first grid that needs a search action is used, so at most one search button
			// is added per layout.
			gridNodeWithSearchAction = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (gridNodeWithSearchAction != null)
			{
				// The button joins the first actionBar in the layout. That may be one just added
				// by GenerateActionBars, and a new actionBar is created only when none exists.
				toolbarContainer = (XmlNode) layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (toolbarContainer == null)
				{
					toolbarContainer = (XmlNode) layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(toolbarContainer);
				}

				var dialog = new XmlDocument();
				string actionsMarkup = gridNodeWithSearchAction.GetSearchButtonLayout(layoutRoot, s);
				dialog.LoadXml(actionsMarkup);
				toolbarContainer.AppendChild(layoutRoot.OwnerDocument.ImportNode(dialog.DocumentElement, true));
			}
		}

		// A row is deleted when its descendants are only rows, cells and tables and none of those
		// tables has a controlName. For example, row>cell>table without controlName is removed,
		// while row>cell>table controlName="X" or a row holding a data element is kept. Rows are
		// collected first and removed afterwards rather than during the node-list loop. The //row
		// path searches the whole owning document, not only layoutRoot.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var deletableRows = new List<XmlNode>();
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(@".//*[not(self::row or self::cell or self::table)]").Count == 0)
				{
					var innerTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					if (innerTables == null || innerTables.Count == 0 || innerTables.All(table => table.Attributes["controlName"] == null))
					{
						deletableRows.Add(row);
					}
				}
			}

			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Every child implementing ISDLayoutGenerator that returns non-empty markup gets its own
		// row and cell, in child order. Assigning InnerXml then replaces everything previously
		// inside ContentTable. The row heights are fixed from the grid scroll-height map after
		// that, and then the full-screen rows are marked.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression nodeToReplaceXPath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			var contentContainer = (XmlNode) layoutRoot.SelectSingleNode(nodeToReplaceXPath.Expression);
			if (contentContainer == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}

			var content = new StringBuilder();
			foreach (BaseDesignerNode child in Children)
			{
				string currencyMarkup;
				if (!(child is ISDLayoutGenerator))
				{
					continue;
				}

				currencyMarkup = ((ISDLayoutGenerator) child).GetLayout(s, layoutRoot);
				if (string.IsNullOrEmpty(currencyMarkup))
				{
					continue;
				}

				content.Append(SDLayoutHelper.BeginTableRow());
				content.Append(SDLayoutHelper.BeginTableCell());
				content.Append(currencyMarkup);
				content.Append(SDLayoutHelper.EndTableCell());
				content.Append(SDLayoutHelper.EndTableRow());
			}

			contentContainer.InnerXml = content.ToString();
			SDLayoutHelper.FixRowHeightProperties(contentContainer, GetGridScrollHeightMap());
			UpdateRowStylePropertyForFullScreenItems(contentContainer);
			this.ReplaceNode(nodeToReplaceXPath, contentContainer, layoutRoot);
		}

		// Grids with an empty scroll height or "100%" are left out; the 100% ones are handled as
		// full-screen rows instead. Keys are grid control names, so two grids resolving to the
		// same name make ToDictionary throw.
		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			return GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%")
								.ToDictionary(grid => grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			XmlNode floatingActionsContainer;
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			floatingActionsContainer = (XmlNode) layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			// When level-1 actions are generated in the layout itself, the floating table is
			// removed entirely instead of being filled.
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsContainer != null)
				{
					floatingActionsContainer.ParentNode.RemoveChild(floatingActionsContainer);
				}

				return;
			}

			var sb = new StringBuilder();
			// Level-1 actions already shown in the toolbar are skipped so that they do not appear
			// twice. If the layout has no FloatingActionsTable, nothing is assigned below.
			foreach (var action in SelectElements(@"//Action[@ButtonType=""Level1""]"))
			{
				var actionNode = action as ActionNode;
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

			if (floatingActionsContainer != null)
			{
				floatingActionsContainer.InnerXml = sb.ToString();
			}
		}

		// A layout without the definitions table is left unchanged.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionsTable;
			controlDefinitionsTable = (XmlNode) ((XmlNode) layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionsTable != null)
			{
				controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
			}
		}

		// Returns whether the given node contains any full-screen item, and marks row heights as a
		// side effect.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node) 
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		private IEnumerable<string> GetFullscreenGrids()
		{
			// A grid counts as full screen only when its ScrollHeight is exactly "100%".
			return GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => g.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix lets these names match the attribute value of data elements that bind
			// a variable. For example, a variable named Page1 becomes "&Page1".
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Walks the tree and reports whether a full-screen item lies beneath the node. Grids match
		// by controlName and data elements by embedded-page variable, and a tab always counts.
		// Each direct child of a table gets a rowHeight: "100%" when it holds a full-screen item.
		// It gets "pd" when it had no rowHeight. Otherwise its existing rowHeight is kept.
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
				bool[] childResults = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var tableRow = node.ChildNodes.Item(i);
					childResults[i] = UpdateRowStylePropertyForFullScreenItems(tableRow, embeddedPagesVariableNames, fullscreenGrids);
					if (tableRow.Attributes["rowHeight"] == null || childResults[i])
					{
						tableRow.Attributes.Append(tableRow.OwnerDocument.CreateAttribute("rowHeight"));
						tableRow.Attributes["rowHeight"].Value = childResults[i] ? "100%" : "pd";
					}
				}

				// A table reports full screen if any of its rows does, so the marking propagates
				// to enclosing table rows.
				return childResults.Any(b => b);
			}

			bool result = false;

			// tabs are shown fullscreen by default
			if (node.Name == "tab")
			{
				result = true;
			}

			// All children are visited even after a match, because the recursion also sets
			// rowHeight in nested tables.
			foreach (XmlNode child in node.ChildNodes)
			{
				result |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
			}

			return result;
		}

		// Throws the same error when the reference is unset or does not resolve to an SDPanel in
		// the model. The serialized panel is wrapped in a detail root so the XmlDocument has a
		// single document element.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutReference = LayoutObject;
			if (layoutReference == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			var actualLayout = layoutReference.GetKBObject(kBModel) as SDPanel;
			if (actualLayout == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			var xmlDocument = new XmlDocument();
			var container = (XmlElement) xmlDocument.CreateElement("detail");
			actualLayout.PatternPart.PanelElement.ToXml(container, Jalnora.Packages.Patterns.Objects.SerializationFormat.LLM);
			xmlDocument.AppendChild(container);
			return xmlDocument;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Loads the serialized layouts of the form's own object lazily, using a check, a lock on
		// this node and a second check. The cache holds until ClearCurrentLayoutCache resets it.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts != null)
			{
				return;
			}

			SDForm form = this;
			lock (form)
			{
				if (currentLayouts == null)
				{
					var layoutPart = FormDesignerPart.KBObject as SDPanel;
					var contentXml = new XmlDocument();
					var container = (XmlElement) contentXml.CreateElement("detail");
					layoutPart.PatternPart.PanelElement.ToXml(container, Jalnora.Packages.Patterns.Objects.SerializationFormat.LLM);
					contentXml.AppendChild(container);
					currentLayouts = contentXml;
				}
			}
		}

		// Finds the current layout with the same Platform and Orientation as the given one and
		// returns the first match, or null. A missing attribute is treated as null, so it only
		// matches layouts that also lack that attribute.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();
			string xMLLayoutSizePlatform = layoutToFind.Attributes["Platform"] == null
											? null
											: (string) layoutToFind.Attributes["Platform"].Value;
			string xMLOrientation = layoutToFind.Attributes["Orientation"] == null
										? null
										: (string) layoutToFind.Attributes["Orientation"].Value;
			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string currentLayoutPlatform = layout.Attributes["Platform"] == null ? null : (string) layout.Attributes["Platform"].Value;
				string orientation = layout.Attributes["Orientation"] == null ? null : (string) layout.Attributes["Orientation"].Value;
				if (currentLayoutPlatform != xMLLayoutSizePlatform)
				{
					continue;
				}

				if (orientation != xMLOrientation)
				{
					continue;
				}

				return layout;
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			var sb = new StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			var helper = new UserMethodGeneratorHelper("ClientStart");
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

		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			var sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			var helper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			var sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			var helper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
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

		// Each LayoutContent node's source for the event is surrounded by start and end comments
		// naming its dynamic layout, in the order the nodes are found. Sources that are empty or
		// only whitespace are skipped, including those left empty after the markers are stripped.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			LayoutContentNode layoutContent;
			string eventSource;
			foreach (BaseDesignerNode n in base.SelectElements(".//LayoutContent"))
			{
				if (!(n is LayoutContentNode))
				{
					continue;
				}

				layoutContent = n as LayoutContentNode;
				eventSource = layoutContent.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !string.IsNullOrEmpty(eventSource))
				{
					// EndComposite is removed before Composite. Removing Composite first would
					// leave a stray "End" behind. The match ignores case and removes every
					// occurrence.
					eventSource = Regex.Replace(eventSource, "EndComposite", "", RegexOptions.IgnoreCase);
					eventSource = Regex.Replace(eventSource, "Composite", "", RegexOptions.IgnoreCase);
				}

				if (string.IsNullOrEmpty(eventSource) || string.IsNullOrEmpty(eventSource.Trim()))
				{
					continue;
				}

				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(eventSource);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}

		// The two activity-list variables are always produced. The others depend on the grids and
		// actions present. The method is an iterator, so nothing is created until the result is
		// enumerated, and each variable is a new instance.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList", var);
			yield return new FormVariable(var, "ActivityList");
			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = GetGridNodes();
			// Paging variables hold numbers up to 10 digits and are needed when any grid pages.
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

			// Conditional confirmation needs a message of up to 100 characters plus two flags.
			if (ContainsConfirmActions())
			{
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
				var.Length = 100;
				yield return new FormVariable(var, "ConfirmMessage");
				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmationRequired");
				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			// True when at least one action has Confirm set to Conditional.
			return !SelectElements(@"//Action[@Confirm=""Conditional""]").IsEmpty();
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both free-style and layout grids are returned, in the order SelectElements gives
			// them.
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// The XPath must match a node that has a parent; otherwise the dereference throws.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = (XmlNode) ((XmlNode) webPanelDocument).SelectSingleNode(((XPathExpression) nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode) newNode, nodeToReplace);
		}

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode) xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
