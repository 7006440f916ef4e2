/*
 * Builds the layout XML and event code for an SD panel designer root. GetLayout loads the panel
 * referenced by LayoutObject as XML and reworks each of its layout elements in place. The
 * ContentTable receives the child nodes' layouts, MainContainer receives on-demand filter dialogs,
 * then floating buttons and action bars are added, and control definitions and empty rows are
 * removed. Grid data is appended after the reworked layouts. The currentLayouts field caches this
 * form's own panel XML for GetCurrentLayoutFromXML and is cleared at the start and end of each
 * GetLayout call. The event generators and GetVariables emit code and variables that depend on the
 * grids, LayoutContent nodes and confirm actions found under this node.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each MethodDef id here (Start, ClientStart, UserRefresh, UserStart, Refresh) has a matching
	// BaseDesignerNodeMethodImplementer method below, which supplies its generated source.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = new string[] { "Title"})]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Public, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Public, "start", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Layout, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// XML of this form's own SDPanel, loaded lazily by LoadCurrentLayouts; null means not
		// loaded yet, so each GetLayout run reads a fresh copy and keeps none afterwards.
		private XmlDocument currentLayouts;

		public override string InternalCaption
		{
			// An empty or null Title falls back to the base caption, so an untitled node still
			// shows a caption.
			get { return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
		}

		[NodePropertyDefinition()]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition,
		KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		#region Default Value

		// Only LayoutObject has a resolver, taken from the designer settings; any other property
		// name throws, naming the property and this node's Path.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#endregion

		#region IGetCommands Members

		// Each enumeration creates new command instances, so callers never share command objects
		// between enumerations.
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

		#region ISDLayoutGenerator
		// The template comes from LayoutObject, not from this form's own KB object; only the Title
		// is written back, as that object's description.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();
			XmlDocument doc = GetLayoutObjectXML(FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// Every layout element in the template, for example one per platform or orientation,
			// is sized and rewritten independently.
			foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(layoutNode);

				UpdateLayoutContent(layoutNode, s);
			}

			StringBuilder sb = new StringBuilder();

			// InnerXml drops the synthetic detail wrapper that GetLayoutObjectXML added, leaving
			// only the panel content.
			sb.Append(doc.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in this.GetGridNodes())
				grid.AppendGridData(sb);

			// Cleared again so the cache does not outlive this call.
			ClearCurrentLayoutCache();

			return sb.ToString();
		}

		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// An explicit formClass on the layout's first table wins, and its value maps to the
			// size of the same name; this throws if the layout has no table, and a table without a
			// formClass attribute falls back to the platform size.
			string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"] != null ? layoutNode.SelectSingleNode("table").Attributes["formClass"].Value : null;
			// Example: a first table with formClass="Medium" returns Medium directly; with no
			// formClass or an unknown value, the platform size is used instead.
			switch (formClass)
			{
				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "Large":
					return LayoutSize.Large;
				default:
					formClass = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
					break;
			}
			// The platform size maps one step smaller: Large gives Medium, Medium gives Small, and
			// Small or anything else gives ExtraSmall.
			switch (formClass)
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

		// Order matters: content and dialogs need the template's tables, the search action joins
		// toolbars already added, and empty rows are removed last so rows emptied by earlier steps
		// are caught.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			var xpath = System.Xml.XPath.XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");

			// A layout without a MainContainer table cannot host dialogs, so generation stops with
			// a designer exception.
			var node = layoutRoot.SelectSingleNode(xpath.Expression);
			if (node == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);

			// For each on-demand filter, the children of its generated root are moved into
			// MainContainer; the root itself is discarded.
			foreach (FiltersNode dataFilter in base.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{				
				XmlDocument temp = new XmlDocument();
				temp.LoadXml(dataFilter.GetLayout(s, layoutRoot));
				
				XmlNode filterNode = node.OwnerDocument.ImportNode(temp.DocumentElement, true);
				// AppendChild moves FirstChild out of filterNode, so the loop ends once the
				// imported wrapper is empty.
				while (filterNode.FirstChild != null)
					node.AppendChild(filterNode.FirstChild);
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only actions rendered as Toolbar become action bars, each appended as a new last
			// child of the layout.
			foreach (ActionsNode action in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string layoutForAction = action.GetLayout(s, layoutRoot);

				XmlDocument barDocument = new XmlDocument();
				barDocument.LoadXml(layoutForAction);

				XmlNode actionbarNode = layoutRoot.OwnerDocument.ImportNode(barDocument.DocumentElement, true);
				layoutRoot.AppendChild(actionbarNode);
			}

			// Runs after the toolbars are added so the search button can join the first of them
			// rather than a new bar.
			AppendSearchActionIfNecessary(layoutRoot, s);					
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs search contributes a button, so a layout gets at most
			// one search action from here.
			BaseGridNode grid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

			if (grid != null)
			{
				// The first actionBar in document order is reused; one is created and appended
				// only when the layout has none.
				XmlNode actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (actionBar == null)
				{
					actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBar);
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));

				XmlNode layoutToAppend = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				actionBar.AppendChild(layoutToAppend);
			}
		}

		// The //row path is absolute, so rows of the whole owning document are examined, not only
		// those under layoutRoot.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			// Rows are collected first and removed afterwards so the node list is not changed
			// while it is being iterated.
			List<XmlNode> tableRowsToClean = new List<XmlNode>();
			foreach (XmlNode currentRow in layoutRoot.SelectNodes("//row"))
			{
				// A row holding any element other than row, cell or table (a data item, for
				// example) is kept.
				if (currentRow.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				List<XmlNode> tables = new List<XmlNode>(currentRow.SelectNodes(".//table").OfType<XmlNode>());
				// Example: a row whose only table has controlName="Grid1" is kept; a row with no
				// tables, or whose tables all lack controlName, is removed.
				if (tables.Count() != 0 && !tables.All(table => table.Attributes["controlName"] == null))
				{
					continue;
				}
				tableRowsToClean.Add(currentRow);
			}

			tableRowsToClean.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// The ContentTable's template content is replaced entirely; each child that generates a
		// layout gets its own row and cell, in child order.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression xpath = System.Xml.XPath.XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode layoutTable = layoutRoot.SelectSingleNode(xpath.Expression);

			if (layoutTable == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);

			StringBuilder layoutString = new StringBuilder();

			// Children that do not implement ISDLayoutGenerator, or return an empty layout, add no
			// row.
			foreach (var node in this.Children)
			{
				string currentLayout;
				if (node is ISDLayoutGenerator)
				{
					currentLayout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
					if (currentLayout != null && !string.IsNullOrEmpty(currentLayout))
					{
						layoutString.Append(SDLayoutHelper.BeginTableRow());
						layoutString.Append(SDLayoutHelper.BeginTableCell());
						layoutString.Append(currentLayout);
						layoutString.Append(SDLayoutHelper.EndTableCell());
						layoutString.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}

			// Row heights are normalised first, then rows holding full-screen items are forced to
			// 100%.
			layoutTable.InnerXml = layoutString.ToString();
			SDLayoutHelper.FixRowHeightProperties(layoutTable);
			UpdateRowStylePropertyForFullScreenItems(layoutTable);

			// The rebuilt table is put back at the position that the same XPath matches in
			// layoutRoot.
			this.ReplaceNode(xpath, layoutTable, layoutRoot);
		}

		// When Level1 actions go in the layout, the FloatingActionsTable is removed; otherwise
		// Level1 actions not already in a toolbar are stacked one per row into it.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode actionLayoutTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (actionLayoutTable != null)
				{
					actionLayoutTable.ParentNode.RemoveChild(actionLayoutTable);
				}

				return;
			}


			StringBuilder layoutString = new StringBuilder();

			foreach (ActionNode node in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (!node.IsIncludedInToolbar())
				{
					layoutString.Append(SDLayoutHelper.BeginTableRow());
					layoutString.Append(SDLayoutHelper.BeginTableCell());
					layoutString.Append(node.GetLayoutForButtonAction(layoutRoot));
					layoutString.Append(SDLayoutHelper.EndTableCell());
					layoutString.Append(SDLayoutHelper.EndTableRow());
				}
			}

			// On this path the layout must contain a FloatingActionsTable, since its InnerXml is
			// written without a null check.
			actionLayoutTable.InnerXml = layoutString.ToString();
		}

		// Takes object and casts, so passing anything but an XmlNode throws an
		// InvalidCastException.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionsNode = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionsNode != null)
			{
				controlDefinitionsNode.ParentNode.RemoveChild(controlDefinitionsNode);
			}
		}

		/// <summary>
		/// Replaces 100% rowHeight property for items that need to cover the whole screen
		/// </summary>
		/// <returns>True if current (recursive call) element is a Grid or an Embedded Page (i.e. items that needs to cover the whole screen)</returns>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			// Embedded-page names are computed once and passed down, rather than queried again at
			// each recursive step.
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Names get the "&" prefix so they compare equal to the attribute values of data
			// elements bound to those variables.
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Grids and data bound to embedded-page variables are full-screen; a tab counts as
		// full-screen; other nodes are full-screen when any child is.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
				return true;

			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
				return true;

			if (node.Name == "table")
			{
				bool[] result = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode row = node.ChildNodes.Item(i);
					result[i] = UpdateRowStylePropertyForFullScreenItems(row, embeddedPagesVariableNames);
					// Example: rows A (contains a grid, rowHeight="50%") and B (text only, no
					// rowHeight) become 100% and pd; a non-full-screen row with its own rowHeight
					// keeps it.
					if (row.Attributes["rowHeight"] == null || result[i])
					{
						// Appending an attribute whose name already exists replaces the old one,
						// so an existing rowHeight is overwritten rather than duplicated.
						row.Attributes.Append(row.OwnerDocument.CreateAttribute("rowHeight"));
						row.Attributes["rowHeight"].Value = result[i] ? "100%" : "pd";
					}
				}
				// A table is full-screen when any of its rows is.
				return result.Any(b => b);
			}
			else
			{
				bool currentCellResult = false;
				if (node.Name == "tab")
				{
					// A tab is full-screen even with no full-screen content, but its children are
					// still visited so nested tables get their row heights.
					currentCellResult = true;
				}
				foreach (XmlNode cell in node.ChildNodes)
				{
					currentCellResult |= UpdateRowStylePropertyForFullScreenItems(cell, embeddedPagesVariableNames);
				}
				return currentCellResult;
			}
		}

		// Throws when LayoutObject is unset or does not resolve to an SDPanel in the model;
		// otherwise wraps the panel XML in a new detail root.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference kBObjectReference = LayoutObject;
			if (kBObjectReference == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			SDPanel sdPanel = kBObjectReference.GetKBObject(kBModel) as SDPanel;
			if (sdPanel == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);

			XmlDocument detailAsXML = new XmlDocument();
			XmlElement detailElement = (XmlElement)detailAsXML.CreateElement("detail");
			sdPanel.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.XML);
			detailAsXML.AppendChild(detailElement);
			return detailAsXML;

		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Double-checked lock on this instance, so concurrent callers load the document once; it
		// reads this form's own KB object, not LayoutObject.
		private void LoadCurrentLayouts()
		{
			SDForm m = this;
			if (currentLayouts == null)
			{
				lock (m)
				{
					if (currentLayouts == null)
					{
						SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
						XmlDocument detailAsXML = new XmlDocument();
						XmlElement detailElement = (XmlElement)detailAsXML.CreateElement("detail");
						sdPanel.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.XML);
						detailAsXML.AppendChild(detailElement);
						currentLayouts = detailAsXML;
					}
				}
			}
		}

		// Matches on Platform and Orientation, where a missing attribute matches only a missing
		// attribute. Returns the first match from the cached document, or null.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			string lookingForPlatform = (layoutToFind.Attributes["Platform"] != null ? layoutToFind.Attributes["Platform"].Value : null);
			string lookingForOrientation = (layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value : null);
			LoadCurrentLayouts();
			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string currentPlatform = (layout.Attributes["Platform"] != null ? layout.Attributes["Platform"].Value : null);
				string currentOrientation = (layout.Attributes["Orientation"] != null ? layout.Attributes["Orientation"].Value : null);
				if (currentPlatform == lookingForPlatform && currentOrientation == lookingForOrientation)
				{
					return layout;
				}
			}

			return null;
		}


		#endregion

		#region IMethodsGenerator

		// ClientStart is one Composite block, so inherited code has its own Composite markers
		// stripped before being placed inside it.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// UserStart and UserRefresh have empty generated bodies; they exist as targets for the
			// Do calls in Start and Refresh.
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
			StringBuilder sb = new StringBuilder();			
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			// The user refresh routine runs after the inherited layout code and the user section.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			// The user start routine likewise runs after the inherited code and the user section.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return sb.ToString();
		}

		// No generated parameters, and existing user parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Collects each LayoutContent node's code for eventId; blank code is skipped, and
		// non-blank code is framed by comment lines naming its dynamic layout.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (var item in this.SelectElements(".//LayoutContent"))
			{
				if (item is LayoutContentNode)
				{
					LayoutContentNode node = (LayoutContentNode)item;
					string specificEventCode = node.GetStandardMethodSource(eventId);
					if (removeCompositeMarker && !string.IsNullOrEmpty(specificEventCode))
					{
						// EndComposite is removed before Composite because Composite is a
						// substring of it; the other order would leave a stray "End". Matching
						// ignores case.
						specificEventCode = System.Text.RegularExpressions.Regex.Replace(specificEventCode, "EndComposite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
						specificEventCode = System.Text.RegularExpressions.Regex.Replace(specificEventCode, "Composite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					}
					if (!string.IsNullOrEmpty(specificEventCode) && !string.IsNullOrEmpty(specificEventCode.Trim()))
					{
						sb.AppendLine();
						sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", node.DynamicLayout.GetName(FormDesignerPart.Model)));
						sb.AppendLine(specificEventCode);
						sb.AppendLine(string.Format("//- Code inherited form layout {0} end", node.DynamicLayout.GetName(FormDesignerPart.Model)));
					}

				}
			}
		}
		#endregion

		#region IVariablesGenerator Members

		// ActivityList and ActivityListItem are always yielded; the paging, search and
		// confirmation groups appear only when a grid or action needs them. Names match the
		// VariableDef ids.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable ActivityList = new Variable(varPart);
			// The type is taken by parsing its name against the model, so it must exist in the
			// knowledge base.
			DataType.ParseInto(varPart.Model, "K2BActivityList", ActivityList);
			yield return new FormVariable(ActivityList, "ActivityList");

			Variable ActivityListItem = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", ActivityListItem);
			yield return new FormVariable(ActivityListItem, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

			// Example: any one grid needing paging yields start and count, both INTEGER with
			// length 10.
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				Variable start = new Variable(varPart);
				start.Type = Jalnora.Genexus.Common.eDBType.INTEGER;
				start.Length = 10;
				yield return new FormVariable(start, "start");

				Variable count = new Variable(varPart);
				count.Type = Jalnora.Genexus.Common.eDBType.INTEGER;
				count.Length = 10;
				yield return new FormVariable(count, "count");
			}

			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				Variable SearchText = new Variable(varPart);
				SearchText.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				SearchText.Length = 1000;
				yield return new FormVariable(SearchText, "SearchText");

				Variable SearchField = new Variable(varPart);
				SearchField.Type = Jalnora.Genexus.Common.eDBType.INTEGER;
				SearchField.Length = 10;
				yield return new FormVariable(SearchField, "SearchField");
			}

			// The confirmation trio is yielded only when some action has conditional confirmation.
			if (ContainsConfirmActions())
			{
				Variable ConfirmMessage = new Variable(varPart);
				ConfirmMessage.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				ConfirmMessage.Length = 100;
				yield return new FormVariable(ConfirmMessage, "ConfirmMessage");

				Variable ConfirmationRequired = new Variable(varPart);
				ConfirmationRequired.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(ConfirmationRequired, "ConfirmationRequired");

				Variable ConfirmResponse = new Variable(varPart);
				ConfirmResponse.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(ConfirmResponse, "ConfirmResponse");
			}
		}

		#endregion

		private bool ContainsConfirmActions()
		{
			// True when at least one Action has Confirm="Conditional".
			return (Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements("//Action[@Confirm=\"Conditional\"]")) == false);
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// FreeStyleGrid and LayoutGrid nodes are treated together as the base grid type.
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
            return 20913;
		}

		// Object-typed variant: the arguments are cast to XPathExpression and XmlNode, and the
		// first match is replaced in its parent, throwing if nothing matches.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToRemove = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToRemove.ParentNode.ReplaceChild((XmlNode)newNode, nodeToRemove);
		}

		// Chosen for GenerateSDPanelContent's call because its parameter types match exactly; it
		// throws when the XPath finds no node.
		private void ReplaceNode(System.Xml.XPath.XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToRemove = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToRemove.ParentNode.ReplaceChild(newNode, nodeToRemove);
		}
	}
}
