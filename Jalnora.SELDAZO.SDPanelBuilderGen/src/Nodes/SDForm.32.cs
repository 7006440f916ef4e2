/*
 * Builds the layout XML and the generated event source and variables for an SD panel designer root
 * node. GetLayout serializes the referenced layout object's panel XML and runs a fixed chain of
 * steps on each layout element in it. Those steps fill ContentTable with the layouts of the child
 * nodes, add on-demand filter dialogs, fill the floating action buttons, add toolbar action bars
 * and a search button, and prune helper tables and empty rows. Grid data is then appended after
 * the XML. A cached serialization of the panel's own layouts supports GetCurrentLayoutFromXML and
 * is cleared at the start and end of GetLayout. The event generators wrap user sections around
 * standard code inherited from LayoutContent nodes, and GetVariables declares only the variables
 * that the grids and actions need.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.UI.Editors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using System.ComponentModel;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common.Collections;
using System.Linq;
using Artech.Common.Exceptions;
using System.Xml.XPath;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Packages.Patterns.Objects;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.UI.Editors.UDP;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The variable, control and method ids declared here are the ids used by GetVariables, the
	// method implementers and GetEventNameFromId below, so renaming one side without the other
	// breaks the lookup.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Private, "ConfirmResponse", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Private, "SearchField", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Private, "SearchText", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Private, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Private, "OrderedBy", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Private, "start", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "Refresh", false)]
	[MethodDef("ClientStart", MethodType_Enum.Standard, MethodVisibilityType_Enum.Event, "ClientStart", false)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		#region Root node properties

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		// The caption shows Title when it is non-empty and falls back to the base caption
		// otherwise, for example when Title has its default of "".
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
					return base.InternalCaption;

				return Title;
			}
		}
		#endregion
		#region INodeGetDefaultValue
		// Only LayoutObject has a resolver here: it takes its default from the designer settings.
		// Any other property name throws, so a new property that uses the default resolver
		// attribute needs its own branch.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		#region IGetCommands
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
		#region ISDRootLayoutGenerator
		// Clearing the cache before and after means that every GetCurrentLayoutFromXML call made
		// by child nodes during this run shares one serialization of the current panel, and later
		// calls will see fresh data.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();

			XmlDocument layout = GetLayoutObjectXML(this.FormDesignerPart.Model);

			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// Each layout element, for example one per platform or orientation, is sized and
			// rewritten on its own.
			XmlNodeList layoutNode = layout.SelectNodes("//layout");

			foreach (XmlNode node in layoutNode)
			{
				LayoutSize sizeFromLayout = GetLayoutSizeFromLayout(node);

				UpdateLayoutContent(node, sizeFromLayout);
			}

			StringBuilder strings = new StringBuilder();

			// Only the inner XML of the detail wrapper is returned, so the wrapper element itself
			// never reaches the output.
			strings.Append(layout.DocumentElement.InnerXml);

			foreach (BaseGridNode gridNode in GetGridNodes())
				gridNode.AppendGridData(strings);

			ClearCurrentLayoutCache();

			return strings.ToString();
		}

        // A formClass of Small, Medium, Large or ExtraSmall maps directly. Any other value falls
        // back to the platform setting's Size, shifted one step smaller. For example, a Large
        // platform maps to Medium, Medium maps to Small, and Small or any unknown value maps to
        // ExtraSmall.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string layoutNodeClass = (string) layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

			switch (layoutNodeClass)
			{
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "Large":
					return LayoutSize.Large;
				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
                default:
					layoutNodeClass = (string) SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
					switch (layoutNodeClass)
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
		}

		// The order matters: content is built first, dialogs and buttons are then added, and the
		// helper ControlsDefinitionsTable is removed before the row cleanup, so rows left empty by
		// that removal are pruned too.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// The MainContainer table is required and its absence throws. Each on-demand Filters node
		// adds its dialog markup into it.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			var getMainContainer = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			var table = layoutRoot.SelectSingleNode(getMainContainer.Expression);

			if (table == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			foreach (FiltersNode filtersNode in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				var document = new XmlDocument();
				document.LoadXml(filtersNode.GetLayout(s, layoutRoot));
				var grid = table.OwnerDocument.ImportNode(document.DocumentElement, true);
				// AppendChild moves the node out of the imported fragment, so FirstChild advances
				// each pass. Only the children are added, and the fragment's root element is
				// dropped.
				while (grid.FirstChild != null)
				{
					table.AppendChild(grid.FirstChild);
				}
			}
		}

		// Only ActionsNode children rendered as Toolbar become action bars, appended to the end of
		// the layout in child order. The search button runs afterwards, so it can reuse the first
		// of those bars.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			var actionBarsNode = from n in this.GetChildrenByType<ActionsNode>()
			                     where n.Render == ActionsNode.ActionsRender_Enum.Toolbar
			                     select n;
			foreach (ActionsNode actionBar in actionBarsNode)
			{
				var document = new XmlDocument();
				document.LoadXml(actionBar.GetLayout(s, layoutRoot));
				var bar = layoutRoot.OwnerDocument.ImportNode(document.DocumentElement, true);

				layoutRoot.AppendChild(bar);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action contributes the button, so at most
			// one search button is added per layout.
			var gridWithSearchAction = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

			if (gridWithSearchAction != null)
			{
				// The button goes into the first actionBar in the layout; an empty bar is created
				// at the end of the layout only when none exists.
				XmlNode actionBar = (XmlNode) layoutRoot.SelectSingleNode("(.//actionBar)[1]");

				if (actionBar == null)
				{
					actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBar);
				}

				XmlDocument searchLayoutDocument = new XmlDocument();
				searchLayoutDocument.LoadXml(gridWithSearchAction.GetSearchButtonLayout(layoutRoot, s));
				XmlNode searchLayout = layoutRoot.OwnerDocument.ImportNode(searchLayoutDocument.DocumentElement, true);
				actionBar.AppendChild(searchLayout);
			}
		}

		// A row is removed when its descendants are only rows, cells and tables and none of those
		// tables has a controlName, for example a row holding a bare cell. Matches are collected
		// first and removed afterwards, so the node list is not changed while it is being walked.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			var deletableRows = new List<XmlNode>();

			// The leading // makes this select rows across the whole owning document, not only
			// those under layoutRoot.
			var rows = layoutRoot.SelectNodes("//row");
			if (rows != null)
			{
				foreach (XmlNode row in rows)
				{
					var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>()); //obtenemos las tablas de la row

					// Any other descendant element, such as data or grid, keeps the row.
					if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
						continue;

					if (tables != null)
					{
						if (tables.Count() == 0)
							deletableRows.Add(row);
						else if (tables.All(table => table.Attributes["controlName"] == null))
							deletableRows.Add(row);
					}
				}
			}

			//Delete all deletableRows
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Each child node that produces non-empty layout text gets its own row and cell, in child
		// order. The assignment to InnerXml then replaces whatever the template had inside
		// ContentTable.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			var getNodeToReplace = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			var contentTable = (XmlNode)layoutRoot.SelectSingleNode(getNodeToReplace.Expression);

			if (contentTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}
			else
			{
				var contentBuilder = new StringBuilder();

				foreach (BaseDesignerNode child in this.Children)
				{
					if (!(child is ISDLayoutGenerator))
						continue;

					string childLayout = (child as ISDLayoutGenerator).GetLayout(s, layoutRoot);

					if (string.IsNullOrEmpty(childLayout))
						continue;

					contentBuilder.Append(SDLayoutHelper.BeginTableRow());
					contentBuilder.Append(SDLayoutHelper.BeginTableCell());
					contentBuilder.Append(childLayout);
					contentBuilder.Append(SDLayoutHelper.EndTableCell());
					contentBuilder.Append(SDLayoutHelper.EndTableRow());
				}

				contentTable.InnerXml = contentBuilder.ToString();

				// Row heights are fixed first and then overridden to 100% for rows that lead to
				// full-screen items. This order lets the full-screen rule win.
				SDLayoutHelper.FixRowHeightProperties(contentTable);

				UpdateRowStylePropertyForFullScreenItems(contentTable);

				// ReplaceNode re-selects the node that matches the same expression and swaps
				// contentTable into its place in the parent.
				this.ReplaceNode(getNodeToReplace, contentTable, layoutRoot);
			}
		}

		// When the settings ask for level-1 actions inside the layout, the floating table is
		// dropped entirely. Otherwise each Level1 action not already in a toolbar gets a row in
		// it. If the template has no FloatingActionsTable, the built content is discarded.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			var sdPanelDesignerSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			var floatingActionsTable =
				layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (sdPanelDesignerSettings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTable != null)
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);

				return;
			}

			var contentBuilder = new StringBuilder();

			var enumerator = this.SelectElements("//Action[@ButtonType=\"Level1\"]").GetEnumerator();

			while (enumerator.MoveNext())
			{
				var actionNode = enumerator.Current as ActionNode;

				if (actionNode.IsIncludedInToolbar())
					continue;

				contentBuilder.Append(SDLayoutHelper.BeginTableRow());
				contentBuilder.Append(SDLayoutHelper.BeginTableCell());
				contentBuilder.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
				contentBuilder.Append(SDLayoutHelper.EndTableCell());
				contentBuilder.Append(SDLayoutHelper.EndTableRow());
			}

			if (floatingActionsTable != null)
				floatingActionsTable.InnerXml = contentBuilder.ToString();
		}

		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			var controlsDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlsDefinitionsTable != null)
				controlsDefinitionsTable.ParentNode.RemoveChild(controlsDefinitionsTable);
		}

		// Embedded page names are computed once as "&" plus each EmbeddedPage variable name, so
		// they can be matched against data attribute values during the recursion.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Returns true when the subtree holds a grid, a data element bound to an embedded page
        // variable, or a tab; a tab counts as full-screen even when empty. For each direct child
        // of a table, a true result sets rowHeight to 100%. A false result writes "pd" only when
        // rowHeight is missing, so an existing height is kept. For example, in a table whose two
        // rows hold a grid and a label without rowHeight, the rows get 100% and pd, and the table
        // reports true.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
				return true;
            if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
                return true;
            if (node.Name == "table")
			{
				var enableRowProperty = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var n = node.ChildNodes.Item(i);
                    enableRowProperty[i] = UpdateRowStylePropertyForFullScreenItems(n, embeddedPagesVariableNames);

					if (n.Attributes["rowHeight"] == null || enableRowProperty[i])
					{
						// Appending a same-named attribute replaces any existing rowHeight, and
						// its value is then set.
						n.Attributes.Append(n.OwnerDocument.CreateAttribute("rowHeight"));
						n.Attributes["rowHeight"].Value = enableRowProperty[i] ? "100%" : "pd" ;
					}
				}
				return enableRowProperty.Any(b => b);
			}

			var enableChildRowAttribute = false;

			if (node.Name == "tab")
				enableChildRowAttribute = true;

			foreach (XmlNode child in node.ChildNodes)
			{
                enableChildRowAttribute |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
			}

			return enableChildRowAttribute;
		}

		// Reads the layout template from the SD panel named by LayoutObject. It throws when the
		// reference is unset or does not resolve to an SDPanel. The panel XML is wrapped in a
		// detail element, which the //layout queries in GetLayout rely on.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference kBObjRef = this.LayoutObject;
			
			if(kBObjRef == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			
			SDPanel layoutObject = kBObjRef.GetKBObject(kBModel) as SDPanel;
			
			if (layoutObject == null)
				 throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			
		   XmlDocument layoutObjtDoc = new XmlDocument();
		   XmlElement detail = (XmlElement)layoutObjtDoc.CreateElement("detail");
		   layoutObject.PatternPart.PanelElement.ToXml(detail, SerializationFormat.Default);
		   layoutObjtDoc.AppendChild(detail);
		   return layoutObjtDoc;
	    }

		/// <summary>
		/// Clears the current layout.
		/// </summary>
		/// <remarks>
		/// This method is used to clean current layouts cache. The cache can be used when obtaining layouts from the associated SDpanel
		/// object during form source generation, so only one serializacion takes place
		/// </remarks>
		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}

		// Builds the cache from this panel's own KB object rather than from the layout object. The
		// second null check inside the lock stops two threads that both saw null from serializing
		// twice.
		private void LoadCurrentLayouts()
		{
			if (this.currentLayouts == null)
			{
				lock (this)
				{
					if (this.currentLayouts == null)
					{
						var layouts = new XmlDocument();
						var m = this.FormDesignerPart.KBObject as SDPanel;
						var layoutsRoot = layouts.CreateElement("detail");

						m.PatternPart.PanelElement.ToXml(layoutsRoot, SerializationFormat.Default);

						layouts.AppendChild(layoutsRoot);
						this.currentLayouts = layouts;
					}
				}
			}
		}

		/// <summary>
		/// Finds the layout of the current panel with the same platform and orientation as the given layout
		/// </summary>
		/// <param name="layoutToFind">Layout whose platform and orientation are to be matched.</param>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			// A missing Platform or Orientation attribute compares as null, so a layout lacking
			// one only matches current layouts that also lack it. The first match is returned, or
			// null when none matches.
			LoadCurrentLayouts();

			var currentPlatform = (string) (layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value);
			var currentOrientation = (string) (layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value);

			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string platform = layout.Attributes["Platform"] == null ? null : (string) layout.Attributes["Platform"].Value;
				string orientation = layout.Attributes["Orientation"] == null ? null : (string) layout.Attributes["Orientation"].Value;
                
				if (platform != currentPlatform)
					continue;
				if (orientation != currentOrientation)
					continue;

			    return layout;
			}

			return null;
		}
		#endregion
		#region Events
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			var source = new StringBuilder();
			source.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(source, "ClientStart", true);
			var helper = new UserMethodGeneratorHelper("ClientStart");
			source.AppendLine(helper.GetUserSectionStart());
			source.AppendLine(helper.GetUserSectionEnd());
			source.AppendLine("EndComposite");
			return source.ToString();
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
			var source = new StringBuilder();
			AppendDynamicLayoutStandardCode(source, "Refresh", false);
			var helper = new UserMethodGeneratorHelper("Refresh");
			source.AppendLine(helper.GetUserSectionStart());
			source.AppendLine(helper.GetUserSectionEnd());
			source.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return source.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			var source = new StringBuilder();
			AppendDynamicLayoutStandardCode(source, "Start", false);
			var helper = new UserMethodGeneratorHelper("Start");

			source.AppendLine(helper.GetUserSectionStart());
			source.AppendLine(helper.GetUserSectionEnd());
			source.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return source.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// For each LayoutContent node, its standard source for eventId is wrapped in start and end
		// comment markers naming the layout. Empty or whitespace-only source is skipped.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode designerNode in this.SelectElements(".//LayoutContent"))
			{
				if (designerNode is LayoutContentNode)
				{
					var layout = designerNode as LayoutContentNode;
					string layoutMethod = layout.GetStandardMethodSource(eventId);

					if (removeCompositeMarker && !string.IsNullOrEmpty(layoutMethod))
					{
						// EndComposite is removed before Composite. In the other order,
						// "EndComposite" would leave a stray "End" behind. Both matches ignore
						// case.
						layoutMethod = Regex.Replace(layoutMethod, "EndComposite", string.Empty, RegexOptions.IgnoreCase);
						layoutMethod = Regex.Replace(layoutMethod, "Composite", string.Empty, RegexOptions.IgnoreCase);
					}

					if (!string.IsNullOrEmpty(layoutMethod) && layoutMethod.Trim() != String.Empty)
					{
						sb.AppendLine();
						sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
						sb.AppendLine(layoutMethod);
						sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					}
				}
			}
		}
		#endregion
		#region IVariablesGenerator Members
		// ActivityList and ActivityListItem are always declared. Paging, search and confirmation
		// variables are added only when a grid or an Action needs them, so a panel without grids
		// or conditional confirms gets just the first two.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;
			
			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", var);
			yield return new FormVariable(var, "ActivityList");
			
			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

			// start and count are 10-digit numerics, shared by all grids that page.
			if (System.Linq.Enumerable.Any(gridNodes, grid => grid.RequiresPagingVariables()))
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

			if (System.Linq.Enumerable.Any(gridNodes, grid => grid.RequiresSearchVariables()))
			{
				// SearchText holds up to 1000 characters, and SearchField is a 10-digit numeric.
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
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
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "ConfirmationRequired");

				var = new Variable(varPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			// True when any Action node anywhere in the tree has Confirm set to Conditional.
			return  ! ((IEnumerable<BaseDesignerNode>) this.SelectElements("//Action[@Confirm=\"Conditional\"]")).IsEmpty(); 
		}
		#endregion

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Collects both grid kinds from anywhere in the tree, in document order; the same
			// helper feeds layout, search and variable generation.
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		#region Overridable methods

		public override int GetHelpPageId()
		{
			return 20913;
		}

		#endregion

		// Untyped overload for callers that pass plain objects; it casts and does the same swap as
		// the typed one below.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode existingNode = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			existingNode.ParentNode.ReplaceChild(((XmlNode)newNode), existingNode);
		}

		// Replaces the first node that matches the expression under xmlNode with newNode in that
		// node's parent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode existingNode = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			existingNode.ParentNode.ReplaceChild(newNode, existingNode);
		}
	}
}
