/*
 * Turns a panel designer tree into panel layout XML and event source. GetLayout serialises the
 * referenced layout object and rewrites each of its layout elements in a fixed order: content,
 * on-demand filter dialogs, floating action buttons, toolbars and a search action, then cleanup.
 * It then appends grid data from the grid nodes. A cached serialisation of the panel being
 * designed is built lazily by GetCurrentLayoutFromXML and cleared before and after each GetLayout
 * run. The event generators prepend standard code taken from LayoutContent nodes, and GetVariables
 * yields the variables that the grids and actions found in the tree need.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Packages.Patterns;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Collections;
using Jalnora.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetVariables yields every VariableDef name here except OrderBy, and each of the five
	/// MethodDef names has a BaseDesignerNodeMethodImplementer method below.
	/// </summary>
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("OrderBy","OrderedBy")]
	[VariableDef("start")]
	[VariableDef("ActivityListItem")]
	[VariableDef("count")]
	[MethodDef("Refresh")]
	[MethodDef("UserStart", "'U_Start'")]
	[MethodDef("UserRefresh", "'U_Refresh'")]
	[MethodDef("Start")]
	[MethodDef("ClientStart")]
	[VariableDef("ConfirmationRequired")]
	[ControlDef("TableConditionalConfirm","TableConditionalConfirm")]
	[VariableDef("SearchField")]
	[VariableDef("ConfirmMessage")]
	[VariableDef("ConfirmResponse")]
	[VariableDef("SearchText")]
	[VariableDef("ActivityList")]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		/// <summary>
		/// Serialisation of the panel being designed (FormDesignerPart.KBObject), wrapped in a
		/// "detail" element; it stays null until GetCurrentLayoutFromXML first needs it and is
		/// reset by GetLayout.
		/// </summary>
		private XmlDocument currentLayouts;

		public override string InternalCaption
		{
			// An empty or null Title falls back to the base caption.
			get { return String.IsNullOrEmpty(Title)? base.InternalCaption : Title; }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only LayoutObject has a default, read from the designer settings; any other property
			// name throws, naming the property and this node's path.
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The six commands are offered in this fixed order.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		#region Ytem generation methods

		public string GetLayout()
		{
			XmlDocument mergedLayout;
			StringBuilder generatedLayout;
			// Clearing first makes lookups during this run read the panel's present state rather
			// than a serialisation from an earlier run.
			ClearCurrentLayoutCache();
			mergedLayout = GetLayoutObjectXML((KBModel)FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);
			// Every layout element of the merged document is rewritten in place, each with the
			// size derived from its own table.
			foreach(XmlNode layoutNode in mergedLayout.SelectNodes("//layout"))
			{
				LayoutSize layoutSize = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, layoutSize);
			}
			generatedLayout = new StringBuilder();
			// InnerXml drops the "detail" wrapper that GetLayoutObjectXML added, so the result is
			// a sequence of layout elements followed by grid data.
			generatedLayout.Append(mergedLayout.DocumentElement.InnerXml);
			foreach (BaseGridNode grid in GetGridNodes())
				grid.AppendGridData(generatedLayout);
			// Clearing again means the cached XML is not kept between runs.
			ClearCurrentLayoutCache();			
			return generatedLayout.ToString();
		}

		/// <summary>
		/// Expects the layout to have a direct table child carrying a formClass attribute. A known
		/// formClass maps directly; otherwise the platform settings size is used, shifted one step
		/// smaller, so "Large" gives Medium and "Small" gives ExtraSmall, and any other value gives
		/// ExtraSmall.
		/// </summary>
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string size = (string)(layoutNode.SelectSingleNode("table").Attributes["formClass"].Value);
			switch (size)
			{
				case "Small": return LayoutSize.Small;
				case "Medium": return LayoutSize.Medium;
				case "Large": return LayoutSize.Large;
				case "ExtraSmall": return LayoutSize.ExtraSmall;
			}
			size = (string)(SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model)).Size;
			switch (size)
			{
				case "Small": return LayoutSize.ExtraSmall;
				case "Medium": return LayoutSize.Small;
				case "Large": return LayoutSize.Medium;
			}
			return LayoutSize.ExtraSmall;
		}

		/// <summary>
		/// The order matters: the removals run only after every generator has seen the full layout,
		/// and CleanupEmptyRows runs last so that rows emptied by removing tables are dropped too.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		/// <summary>
		/// Each on-demand filters node yields an XML fragment; the children of its root element are
		/// moved into MainContainer, and the root itself is discarded. A layout without
		/// MainContainer throws.
		/// </summary>
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTablePath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainer = layoutRoot.SelectSingleNode(contentTablePath.Expression);
			if (mainContainer != null)
			{
				foreach (FiltersNode filtersNode in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
				{
					XmlDocument filters = new XmlDocument();
					filters.LoadXml(filtersNode.GetLayout(s, layoutRoot));
					XmlNode importedNode = mainContainer.OwnerDocument.ImportNode(filters.DocumentElement, true);
					// AppendChild moves the node out of importedNode, so FirstChild advances each
					// pass until the imported root is empty.
					while (importedNode.FirstChild != null)
						mainContainer.AppendChild(importedNode.FirstChild);
				}
			}
			else
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only actions nodes rendered as a toolbar are appended, each as a whole element at
			// the end of the layout root.
			foreach (ActionsNode actionsNode in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actualLayout = actionsNode.GetLayout(s, layoutRoot);
				XmlDocument actionsNodeDocument = new XmlDocument();
				actionsNodeDocument.LoadXml(actualLayout);
				XmlNode extendNode = layoutRoot.OwnerDocument.ImportNode(actionsNodeDocument.DocumentElement, true);
				layoutRoot.AppendChild(extendNode);
			}
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		/// <summary>
		/// Uses the first grid that asks for a search action and puts its button in the first
		/// actionBar in the layout, creating an empty actionBar at the end of the layout when there
		/// is none. With no such grid, the layout is left unchanged.
		/// </summary>
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode mainSDGrid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (mainSDGrid == null)
				return;
			XmlNode existentActionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
			if (existentActionBar == null)
			{
				existentActionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
				layoutRoot.AppendChild(existentActionBar);
			}
			XmlDocument searchButton = new XmlDocument();
			searchButton.LoadXml(mainSDGrid.GetSearchButtonLayout(layoutRoot, s));
			existentActionBar.AppendChild(layoutRoot.OwnerDocument.ImportNode(searchButton.DocumentElement, true));
		}

		/// <summary>
		/// A row is deleted when it contains only rows, cells and tables, and either holds no table
		/// or none of its nested tables has a controlName. For example, a row whose cell held only
		/// ControlsDefinitionsTable, removed earlier, is deleted. Rows are collected first and
		/// removed afterwards, so the node list is not changed while it is being read.
		/// </summary>
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
					continue;
				List<XmlNode> nestedTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (nestedTables.Count == 0)
				{
					deletableRows.Add(row);
					continue;
				}
				if (nestedTables.All(table => table.Attributes["controlName"] == null))
				{
					deletableRows.Add(row);
					continue;
				}
			}
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		/// <summary>
		/// Replaces ContentTable's children with one row and cell per child node that produces a
		/// non-empty layout, in child order, then sets row heights. A layout without ContentTable
		/// throws.
		/// </summary>
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression contentTablePath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode contentTable = layoutRoot.SelectSingleNode(contentTablePath.Expression);
			if (contentTable != null)
			{
				StringBuilder result = new StringBuilder();
				foreach (BaseDesignerNode webComponent in Children)
				{
					if (webComponent is ISDLayoutGenerator)
					{
						string layout = ((ISDLayoutGenerator)webComponent).GetLayout(s, layoutRoot);
						if (!String.IsNullOrEmpty(layout))
						{
							result.Append(SDLayoutHelper.BeginTableRow());
							result.Append(SDLayoutHelper.BeginTableCell());
							result.Append(layout);
							result.Append(SDLayoutHelper.EndTableCell());
							result.Append(SDLayoutHelper.EndTableRow());
						}
					}
				}
				contentTable.InnerXml = result.ToString();
				// Full-screen rows are marked after the general row-height fix, so their "100%"
				// setting is the one kept.
				SDLayoutHelper.FixRowHeightProperties(contentTable);
				UpdateRowStylePropertyForFullScreenItems(contentTable);
				ReplaceNode(contentTablePath, contentTable, layoutRoot);
			}
			else
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
		}

		/// <summary>
		/// When the settings put Level1 actions in the layout, FloatingActionsTable is removed.
		/// Otherwise it is filled with one row per Level1 action that is not on a toolbar. If the
		/// table is absent, the built rows are discarded.
		/// </summary>
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTable != null)
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				return;
			}
			StringBuilder floatingActions = new StringBuilder();
			foreach (ActionNode child in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (child.IsIncludedInToolbar())
					continue;
				floatingActions.Append(SDLayoutHelper.BeginTableRow());
				floatingActions.Append(SDLayoutHelper.BeginTableCell());
				floatingActions.Append(child.GetLayoutForButtonAction(layoutRoot));
				floatingActions.Append(SDLayoutHelper.EndTableCell());
				floatingActions.Append(SDLayoutHelper.EndTableRow());
			}
			if (floatingActionsTable != null)
				floatingActionsTable.InnerXml = floatingActions.ToString();
		}
		#endregion

		#region Utility methods

		/// <summary>
		/// Removed after generation, because the definitions table is not part of the final layout.
		/// </summary>
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlsDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlsDefinitionsTable != null)
				controlsDefinitionsTable.ParentNode.RemoveChild(controlsDefinitionsTable);
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix matches the form in which a data element's attribute value names a
			// variable, for example "&" followed by the embedded page's variable name.
			return from n in SelectElements("//EmbeddedPage") select "&" + n.GetVariableNameFromId("EmbeddedPage");
		}

		/// <summary>
		/// Returns true when the node is a grid, a data element bound to an embedded page variable,
		/// or has such a descendant. Inside a table, every child that contains one gets rowHeight
		/// "100%". Any other child gets "pd" only when it has no rowHeight yet, so existing heights
		/// survive. For example, a row holding a grid gets "100%", and its parent table reports
		/// true in turn.
		/// </summary>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
				return true;
			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
				return true;
			if (node.Name == "table")
			{
				bool[] fullScreenChildItems = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					fullScreenChildItems[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
					if (childNode.Attributes["rowHeight"] == null || fullScreenChildItems[i])
					{
						// XmlAttributeCollection.Append replaces an attribute of the same name, so
						// an existing rowHeight is overwritten rather than duplicated.
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = fullScreenChildItems[i] ? "100%" : "pd";
					}
				}
				return fullScreenChildItems.Any(b => { return b; });
			}
			else
			{
				bool hasFullScreenChildItem = false; // "|=" means "hasFullScreenChildItem = hasFullScreenChildItem || function()"
				foreach (XmlNode childNode in node.ChildNodes)
					hasFullScreenChildItem |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
				return hasFullScreenChildItem;
			}
		}

		/// <summary>
		/// Throws when no layout object is referenced or the reference does not resolve to an
		/// SDPanel in the given model; otherwise it returns the panel element serialised under a
		/// new "detail" root.
		/// </summary>
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference objectReference = this.LayoutObject;
			if (objectReference == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			SDPanel layoutObject = objectReference.GetKBObject(kBModel) as SDPanel;
			if (layoutObject == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			XmlDocument layoutObjectXml = new XmlDocument();
			XmlElement layoutNodeXml = (XmlElement)layoutObjectXml.CreateElement("detail");
			layoutObject.PatternPart.PanelElement.ToXml(layoutNodeXml, Jalnora.Packages.Patterns.Objects.SerializationFormat.Default);
			layoutObjectXml.AppendChild(layoutNodeXml);
			return layoutObjectXml;
		}

		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}

		/// <summary>
		/// A double check around the lock means the serialisation is built once per cache lifetime,
		/// even when lookups are repeated.
		/// </summary>
		private void LoadCurrentLayouts()
		{
			if (this.currentLayouts != null)
				return;
			SDForm self = this;
			lock (self)
			{
				if (this.currentLayouts == null)
				{
					SDPanel layout = FormDesignerPart.KBObject as SDPanel;
					XmlDocument currentLayoutObject = new XmlDocument();
					XmlElement currentLayoutNodeXml = (XmlElement)currentLayoutObject.CreateElement("detail");
					layout.PatternPart.PanelElement.ToXml(currentLayoutNodeXml, Jalnora.Packages.Patterns.Objects.SerializationFormat.Default);
					currentLayoutObject.AppendChild(currentLayoutNodeXml);
					this.currentLayouts = currentLayoutObject;
				}
			}
		}

		/// <summary>
		/// Finds the layout in the current panel that has the same Platform and Orientation
		/// attributes; an attribute missing on both sides counts as equal. Returns the first match,
		/// or null when none matches.
		/// </summary>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			string platform = layoutToFind.Attributes["Platform"] == null ? null : (string)layoutToFind.Attributes["Platform"].Value;
			string orientation = layoutToFind.Attributes["Orientation"] == null ? null : (string)layoutToFind.Attributes["Orientation"].Value;
			if (this.currentLayouts == null)
				LoadCurrentLayouts();
			foreach (XmlNode currentLayoutNode in this.currentLayouts.SelectNodes("//layout"))
			{
				string currentPlatform = currentLayoutNode.Attributes["Platform"] == null ? null : (string)currentLayoutNode.Attributes["Platform"].Value;
				string currentOrientation = currentLayoutNode.Attributes["Orientation"] == null ? null : (string)currentLayoutNode.Attributes["Orientation"].Value;
				if (currentOrientation != orientation)
					continue;
				if (currentPlatform != platform)
					continue;
				return currentLayoutNode;
			}
			return null;
		}

		private bool ContainsConfirmActions()
		{
			// True when at least one action has conditional confirmation, which decides whether
			// the three confirmation variables are generated.
			return !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(SelectElements("//Action[@Confirm=\"Conditional\"]"));
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both free-style and layout grids are included, in selection order.
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		/// <summary>
		/// This overload takes untyped arguments and casts them, so passing anything other than an
		/// XPathExpression and XmlNodes throws an InvalidCastException.
		/// </summary>
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
		#endregion

		#region User methods

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{			
			StringBuilder sb = new StringBuilder();
			// The whole event is wrapped in Composite/EndComposite, so the inherited code has its
			// own markers stripped to avoid nesting them.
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
			return String.Empty;
		}

		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return String.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			// The user's UserRefresh event runs after the inherited code and the user section.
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
			// As with Refresh, Start ends by calling the user's UserStart event.
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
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
		#endregion

		/// <summary>
		/// Appends, for each LayoutContent node, its standard source for the event, framed by start
		/// and end comment lines naming the layout. Sources that are empty or only whitespace are
		/// skipped.
		/// </summary>
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{			
			LayoutContentNode layoutContent = null;
			foreach (BaseDesignerNode layoutContentNode in this.SelectElements(".//LayoutContent"))
			{
				//appends code from referenced layout
				if (layoutContentNode is LayoutContentNode)
				{
					layoutContent = (LayoutContentNode)layoutContentNode;
					string s = layoutContent.GetStandardMethodSource(eventId);
					if (removeCompositeMarker == true && !String.IsNullOrEmpty(s))
					{
						// EndComposite is removed first; removing Composite first would leave a
						// stray "End" behind. The match ignores case and also hits these words
						// inside longer text.
						s = Regex.Replace(s, "EndComposite", "", RegexOptions.IgnoreCase);
						s = Regex.Replace(s, "Composite", "", RegexOptions.IgnoreCase);
					}
					if (!String.IsNullOrEmpty(s) && !String.IsNullOrEmpty(s.Trim()))
					{
						sb.AppendLine();
						sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model)));
						sb.AppendLine(s);
						sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model)));
					}
				}
			}
		}

		/// <summary>
		/// The two activity variables are always yielded. Paging, search and confirmation variables
		/// are yielded only when a grid or action needs them. The sequence is lazy, so the grid and
		/// action checks run when it is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;
			// added Activity vars.
			KBModel m = varPart.Model;
			// Each variable gets a new instance, because every yielded FormVariable keeps its own.
			var = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(m, "SELDAZOActivityList", var);
			yield return new FormVariable(var, "ActivityList");
			var = new Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(m, "SELDAZOActivityList.SELDAZOActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");
			// Both paging counters are NUMERIC of length 10.
			if (GetGridNodes().Any(grid => grid.RequiresPagingVariables()))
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
			if (GetGridNodes().Any(grid => grid.RequiresSearchVariables()))
			{				
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
				// SearchText holds up to 1000 characters, and SearchField is numeric.
				var.Length = 1000;
				yield return new FormVariable(var, "SearchText");				
				var = new Variable(varPart);
				var.Type = eDBType.NUMERIC;
				var.Length = 10;
				yield return new FormVariable(var, "SearchField");
			}
			if (this.ContainsConfirmActions())
			{				
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
				var.Length = 100;
				yield return new FormVariable(var, "ConfirmMessage");				
				var = new Variable(varPart);
				// Both flags are Boolean and need no length.
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmationRequired");				
				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmResponse");
			}
		}
	}
}
