/*
 * Builds the XML layout of a SD panel and the event code and variables that go with it. GetLayout
 * serializes the panel referenced by LayoutObject. For each layout element it then does five
 * things in turn: it fills ContentTable from the child nodes, appends on-demand filter dialogs to
 * MainContainer, fills or removes FloatingActionsTable, appends toolbar action bars and a search
 * action, and strips ControlsDefinitionsTable and empty rows. It returns the layouts followed by
 * each grid's data. The Start, ClientStart and Refresh generators combine code taken from
 * LayoutContent nodes with an empty user section. GetVariables yields variables depending on the
 * grids and on conditional-confirm actions. The cache of this panel's own serialized layouts,
 * currentLayouts, is cleared at both ends of GetLayout and is loaded lazily by
 * GetCurrentLayoutFromXML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.NotVisible, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.NotVisible, "ActivityListItem", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.IncludedString, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[MethodDef("Start", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Private, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("SearchField", VariableVisibilityType_Enum.NotVisible, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.NotVisible, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.NotVisible, "OrderedBy", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.NotVisible, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.NotVisible, "start", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.NotVisible, "ConfirmResponse", true)]
    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Falls back to the base caption when Title is null or empty, so an untitled panel still
		// gets a caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
				else
					return Title;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDPanel))]
		public KBObjectReference LayoutObject
		{
			get { return this.GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { this.SetPropertyValue("LayoutObject", value); }
		}

        // Only LayoutObject has a resolver, and its default comes from the designer part's
        // SDPanelDesignerSettings. Any other property name throws instead of returning false.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                value = settings.LayoutObject;
                return true;
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // An iterator, so each command object is created only when the caller enumerates this far.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

		// The cache is cleared first so that any GetCurrentLayoutFromXML call made during this run
		// reloads the panel's current state. It is cleared again at the end so that later calls do
		// not see a stale snapshot.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();

			XmlDocument parentLayoutXml = this.GetLayoutObjectXML(this.FormDesignerPart.Model);
			((SDPanel)this.FormDesignerPart.KBObject).SetPropertyValue("description", this.Title);
			// Each layout element is sized from its own content and is updated in place inside
			// parentLayoutXml.
			XmlNodeList nodes = parentLayoutXml.SelectNodes("//layout");
			LayoutSize s = LayoutSize.ExtraSmall;
			foreach (XmlNode layout in nodes)
			{
				s = GetLayoutSizeFromLayout(layout);
				UpdateLayoutContent(layout, s);
			}
			
			StringBuilder xmlToBeReturned = new StringBuilder();
			// Only the inner XML of the wrapping detail element is returned, so the result is the
			// layout elements followed by whatever each grid node appends.
			xmlToBeReturned.Append(parentLayoutXml.DocumentElement.InnerXml);

			foreach(var g in this.GetGridNodes())
				g.AppendGridData(xmlToBeReturned);

			ClearCurrentLayoutCache();
			return xmlToBeReturned.ToString();
		}

		// An explicit formClass on the first table child maps one to one. Otherwise the platform
		// settings size maps one step down. For example, no formClass and a platform size of
		// "Large" gives Medium, while "Small" gives ExtraSmall. Any other value, or none, ends at
		// ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			XmlAttribute formClassAttribute = layoutNode.SelectSingleNode("table").Attributes["formClass"];
			string formClass = formClassAttribute != null ? formClassAttribute.Value : null;
			if (formClass == "ExtraSmall")
				return LayoutSize.ExtraSmall;
			else if (formClass == "Small")
				return LayoutSize.Small;
			else if (formClass == "Medium")
				return LayoutSize.Medium;
			else if (formClass == "Large")
				return LayoutSize.Large;

			formClass = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			if (formClass == "Small")
				return LayoutSize.ExtraSmall;
			else if (formClass == "Medium")
				return LayoutSize.Small;
			else if (formClass == "Large")
				return LayoutSize.Medium;

			return LayoutSize.ExtraSmall;
		}

		// The order matters. AppendSearchActionIfNecessary, called from GenerateActionBars, joins
		// the first actionBar that the toolbar step produced. Removing ControlsDefinitionsTable
		// before CleanupEmptyRows lets a row whose only content was that table be deleted as
		// empty.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// MainContainer is required even when no on-demand filters exist; without it, every layout
		// throws.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression mcXPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainer = layoutRoot.SelectSingleNode(mcXPath.Expression);
			if (mainContainer == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

			// The cast in foreach requires every matched node to be a FiltersNode.
			foreach (FiltersNode f in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument n = new XmlDocument();
				n.LoadXml(f.GetLayout(s, layoutRoot));
				// Only the children of the generated root are kept. AppendChild moves each one out
				// of newNode, so FirstChild advances until newNode is empty.
				XmlNode newNode = mainContainer.OwnerDocument.ImportNode(n.DocumentElement, true);
				while (newNode.FirstChild != null)
					mainContainer.AppendChild(newNode.FirstChild);
			}
		}

		// Only ActionsNode children rendered as Toolbar contribute. Each generated element is
		// appended whole at the end of layoutRoot, in enumeration order.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode actionsNode in ((IEnumerable<ActionsNode>)this.GetChildrenByType<ActionsNode>()).Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				XmlDocument templatesXmlDoc = new XmlDocument();
				string layoutToBeInserted = actionsNode.GetLayout(s, layoutRoot);
				templatesXmlDoc.LoadXml(layoutToBeInserted);
				XmlNode ns = layoutRoot.OwnerDocument.ImportNode(templatesXmlDoc.DocumentElement, true);
				layoutRoot.AppendChild(ns);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// At most one search button is added, for the first grid that requires it.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid != null)
			{
				XmlDocument templatesXmlDoc = new XmlDocument();

				// Selects the first actionBar in document order under layoutRoot, so the search
				// button joins the first toolbar.
				XmlNode actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (actionBarNode == null) //if we don't have any action in Toolbar, for example
				{
					actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBarNode);
				}
				templatesXmlDoc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
				XmlNode actionNode = actionBarNode.OwnerDocument.ImportNode(templatesXmlDoc.DocumentElement, true);
				actionBarNode.AppendChild(actionNode);
			}
		}

		// The absolute path "//row" searches the whole owner document, not just layoutRoot. A row
		// is kept if it contains any element other than row, cell or table, or any nested table
		// with a controlName. For example, row > cell > table without controlName > row > cell is
		// deleted.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> nodesToDelete = new List<XmlNode>();
			XmlNodeList rows = layoutRoot.SelectNodes("//row");
			foreach (XmlNode row in rows)
			{
				XmlNodeList nodes = row.SelectNodes(".//*[not(self::row or self::cell or self::table)]");
				if (nodes.Count == 0)
				{
					IEnumerable<XmlNode> nestedTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					if (nestedTables == null || nestedTables.Count() == 0)
						nodesToDelete.Add(row);
					else if (nestedTables.All(table => table.Attributes["controlName"] == null))
						nodesToDelete.Add(row);
				}
			}

			// Deletion is deferred until after the scan so the selected node list is not altered
			// while it is being iterated.
			nodesToDelete.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// ContentTable's previous content is discarded and rebuilt with one row and cell per
		// ISDLayoutGenerator child, in child order. Children that return null or empty output add
		// nothing. A layout without ContentTable throws.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression expr = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode contentTable = layoutRoot.SelectSingleNode(expr.Expression);

			if (contentTable != null)
			{
				StringBuilder strLayout = new StringBuilder();

				string cellLayout = null;
				foreach (BaseDesignerNode children in this.Children)
				{
					if (children is ISDLayoutGenerator)
					{
						cellLayout = (children as ISDLayoutGenerator).GetLayout(s, layoutRoot);

						if (!string.IsNullOrEmpty(cellLayout))
						{
							strLayout.Append(SDLayoutHelper.BeginTableRow());
							strLayout.Append(SDLayoutHelper.BeginTableCell());
							strLayout.Append(cellLayout);
							strLayout.Append(SDLayoutHelper.EndTableCell());
							strLayout.Append(SDLayoutHelper.EndTableRow());
						}
					}
				}
				
				contentTable.InnerXml = strLayout.ToString();

				// FIX row
				SDLayoutHelper.FixRowHeightProperties(contentTable);
				UpdateRowStylePropertyForFullScreenItems(contentTable);
				// With an XPathExpression and two XmlNode arguments, this call binds to the
				// private overload, which is an exact match, rather than the static object
				// overload.
				this.ReplaceNode(expr, contentTable, layoutRoot);
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}
		}

		// When GenerateLevel1ActionsInLayout is set, FloatingActionsTable is removed entirely.
		// Otherwise each Level1 action gets its own row and cell. If the layout has no
		// FloatingActionsTable, the text that was built is discarded.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			XmlNode fabXmlNode = null;
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			fabXmlNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (fabXmlNode != null)
					fabXmlNode.ParentNode.RemoveChild(fabXmlNode);
			}
			else
			{
				StringBuilder fabText = new StringBuilder();
				IEnumerable<BaseDesignerNode> fabNodes = this.SelectElements("//Action[@ButtonType=\"Level1\"]");
				// The cast in foreach requires every node matched by the Level1 query to be an
				// ActionNode.
				foreach (ActionNode fabNode in fabNodes)
				{
					if (fabNode.IsIncludedInToolbar()) //Ignore actions only contained in the Toolbar Actions as FAB
						continue; //The morph138 classes give a different style if FAB are contained inside the ContentTable so we need to ignore them and include them in a separated table called "FloatingActionsTable"

					fabText.Append(SDLayoutHelper.BeginTableRow());
					fabText.Append(SDLayoutHelper.BeginTableCell());
					fabText.Append(fabNode.GetLayoutForButtonAction(layoutRoot));
					fabText.Append(SDLayoutHelper.EndTableCell());
					fabText.Append(SDLayoutHelper.EndTableRow());
				}

				if (fabXmlNode != null)
					fabXmlNode.InnerXml = fabText.ToString();
			}
		}

		// A layout without ControlsDefinitionsTable is left unchanged.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XPathExpression expr = XPathExpression.Compile(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			XmlNode controlsBlock = ((XmlNode)layoutRoot).SelectSingleNode(expr.Expression);
			if (controlsBlock != null)
			{
				// Remove and update layout
				controlsBlock.ParentNode.RemoveChild(controlsBlock);
			}
		}

		// Collects the embedded page variable names once so the recursion does not re-query the
		// node tree at every level.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix builds the form that the comparison expects to find in a data
			// element's attribute value.
			return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}
		// Returns whether the subtree can take full height. A grid, a data element bound to an
		// embedded page variable, and a tab count as true; other nodes take the OR of their
		// children. In a table, each direct child is marked "100%" when it can maximize. Otherwise
		// it gets "pd" only if it had no rowHeight, so an existing height is kept. For example, a
		// row containing a cell that holds a grid becomes "100%".
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
				return true;
			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
				return true;
			if (node.Name == "table")
			{
				bool[] canMaximize = new bool[node.ChildNodes.Count];

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode child = node.ChildNodes.Item(i);
					canMaximize[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
					if (child.Attributes["rowHeight"] == null || canMaximize[i])
					{
						// Appending an attribute whose name already exists replaces the old one,
						// so no duplicate rowHeight is left.
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = canMaximize[i] ? "100%" : "pd";
					}
				}

				// The array is filled for every child before Any runs, so all nested tables are
				// updated even after the first maximizable child.
				return canMaximize.Any(b => b);
			}

			bool result = false;
			if (node.Name == "tab")
				result = true;

			foreach (XmlNode nodeChild in node.ChildNodes)
			{
				// The |= operator keeps evaluating every child, so nested tables further down are
				// still updated once result is already true.
				result |= UpdateRowStylePropertyForFullScreenItems(nodeChild, embeddedPagesVariableNames);
			}

			return result;
		}

		// A null reference and a reference to something other than an SDPanel both throw the same
		// not-found message. Otherwise the panel element is serialized in normalized form under a
		// new detail root.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference reference = this.LayoutObject;
			if (reference == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			}
			else
			{
				SDPanel layoutObject = reference.GetKBObject(kBModel) as SDPanel;

				if (layoutObject == null)
				{
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
				}
				else
				{
					XmlDocument xmlDocument = new XmlDocument();
					XmlElement detailElement = (XmlElement)xmlDocument.CreateElement("detail");
					layoutObject.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Normalized);
					xmlDocument.AppendChild(detailElement);

					return xmlDocument;
				}
			}
		}

		// Snapshot of this designer part's own SD panel layouts; null means it is not loaded.
		XmlDocument currentLayouts = null;
		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}
		// Double-checked locking on this, so concurrent callers serialize the panel only once per
		// cache lifetime.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts == null)
			{
				lock (this)
				{
					if (currentLayouts == null)
					{
						SDPanel currentLayout = this.FormDesignerPart.KBObject as SDPanel;
						XmlDocument layouts = new XmlDocument();
						XmlElement xmlElement = (XmlElement)layouts.CreateElement("detail");
						currentLayout.PatternPart.PanelElement.ToXml(xmlElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Normalized);
						layouts.AppendChild(xmlElement);
						currentLayouts = layouts;
					}
				}
			}
		}
		// Returns the first cached layout whose Platform and Orientation both equal those of
		// layoutToFind. A missing attribute counts as null and matches only another missing one;
		// for example, Platform "A" with no Orientation matches only a layout like that. Returns
		// null when none matches. The node returned belongs to the cached document, not to the
		// caller's.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			string platform = null;
			if (layoutToFind.Attributes["Platform"] != null)
				platform = (string)layoutToFind.Attributes["Platform"].Value;

			string orientation = null;
			if (layoutToFind.Attributes["Orientation"] != null)
				orientation = (string)layoutToFind.Attributes["Orientation"].Value;

			LoadCurrentLayouts();

			XmlNodeList layouts = currentLayouts.SelectNodes("//layout");

			foreach (XmlNode layout in layouts)
			{
				string currentLayoutPlatform = null;
				if (layout.Attributes["Platform"] != null)
					currentLayoutPlatform = (string)layout.Attributes["Platform"].Value;

				string currentLayoutOrientation = (string)(layout.Attributes["Orientation"] == null ? null : layout.Attributes["Orientation"].Value);
				if (platform == currentLayoutPlatform && orientation == currentLayoutOrientation)
					return layout;
			}
			return null;
		}

		// Inherited code has its Composite markers stripped so that the whole event forms a single
		// Composite block with the user section placed last.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder eventCode = new StringBuilder();
			
			eventCode.AppendLine("Composite");
			this.AppendDynamicLayoutStandardCode(eventCode, "ClientStart", true);
			UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("ClientStart");
			eventCode.AppendLine(umh.GetUserSectionStart());
			eventCode.AppendLine(umh.GetUserSectionEnd());
			eventCode.AppendLine("EndComposite");

			return eventCode.ToString();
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

		// Order: inherited layout code, an empty user section, then a call to the UserRefresh
		// event.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder eventCode = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(eventCode, "Refresh", false);
			UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("Refresh");
			eventCode.AppendLine(umh.GetUserSectionStart());
			eventCode.AppendLine(umh.GetUserSectionEnd());
			eventCode.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

			return eventCode.ToString();
		}

		// Same shape as Refresh, but it ends by calling the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder eventCode = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(eventCode, "Start", false);
			UserMethodGeneratorHelper umh = new UserMethodGeneratorHelper("Start");
			eventCode.AppendLine(umh.GetUserSectionStart());
			eventCode.AppendLine(umh.GetUserSectionEnd());
			eventCode.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return eventCode.ToString();
		}

		// No parameters are declared for any generated method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// For every LayoutContent node, the node's source for eventId is fetched. If it is not
		// blank, it is wrapped in start and end comment lines that name its dynamic layout.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			LayoutContentNode layoutContentNode = null;
			string sourceCode;

			foreach (BaseDesignerNode child in this.SelectElements(".//LayoutContent"))
			{
				if (child is LayoutContentNode)
				{
					layoutContentNode = child as LayoutContentNode;
					sourceCode = layoutContentNode.GetStandardMethodSource(eventId);

					if (removeCompositeMarker && !string.IsNullOrEmpty(sourceCode))
					{
						// EndComposite must be removed before Composite. In the reverse order,
						// "EndComposite" would leave "End" behind. Both replacements also match
						// these words inside longer identifiers.
						sourceCode = Regex.Replace(sourceCode, "EndComposite", "", RegexOptions.IgnoreCase);
						sourceCode = Regex.Replace(sourceCode, "Composite", "", RegexOptions.IgnoreCase);
					}

					if (!string.IsNullOrEmpty(sourceCode) && !string.IsNullOrEmpty(sourceCode.Trim()))
					{
						sb.AppendLine();
						sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
						sb.AppendLine(sourceCode);
						sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					}
				}
			}
		}

		// ActivityList and ActivityListItem are always yielded. The start and count variables
		// (CHARACTER of length 10) are yielded when any grid needs paging. SearchText (VARCHAR
		// 1000) and SearchField (CHARACTER 10) are yielded when any grid needs search. The three
		// confirm variables are yielded when a conditional confirm action exists. Being an
		// iterator, nothing is evaluated until enumeration.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
            Variable v = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList", v);
            yield return new FormVariable(v, "ActivityList");

            // A new Variable is created for each entry, so reusing v does not make the yielded
            // FormVariables share one instance.
            v = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", v);
            yield return new FormVariable(v, "ActivityListItem");

			IEnumerable<BaseGridNode> grids = this.GetGridNodes();

			if (grids.Any(grid => grid.RequiresPagingVariables()))
			{
				v = new Variable(varPart);
				v.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				v.Length = 10;
				yield return new FormVariable(v, "start");

				v = new Variable(varPart);
				v.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				v.Length = 10;
				yield return new FormVariable(v, "count");
			}

			if (grids.Any(grid => grid.RequiresSearchVariables()))
			{
				v = new Variable(varPart);
				v.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				v.Length = 1000;
				yield return new FormVariable(v, "SearchText");

				v = new Variable(varPart);
				v.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				v.Length = 10;
				yield return new FormVariable(v, "SearchField");
			}

			if (ContainsConfirmActions())
			{
				v = new Variable(varPart);
				v.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				v.Length = 100;
				yield return new FormVariable(v, "ConfirmMessage");

				v = new Variable(varPart);
				v.Type = Jalnora.Genexus.Common.eDBType.Boolean;
				yield return new FormVariable(v, "ConfirmationRequired");

				v = new Variable(varPart);
				v.Type = Jalnora.Genexus.Common.eDBType.Boolean;
				yield return new FormVariable(v, "ConfirmResponse");
			}
        }

		private bool ContainsConfirmActions()
		{
			// True if any Action node anywhere has Confirm set to Conditional.
			return !base.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// The "as" cast yields null for a matched node that is not a BaseGridNode. Callers
			// invoke members on each element directly, so every FreeStyleGrid and LayoutGrid node
			// must derive from BaseGridNode.
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Replaces the first node under webPanelDocument that the expression matches. If nothing
		// matches, oldNode is null and the ParentNode access throws.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, Object newNode, Object webPanelDocument)
		{
			XmlNode oldNode = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			((XmlNode)oldNode.ParentNode).ReplaceChild((XmlNode)newNode, oldNode);
		}
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode oldNode = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			oldNode.ParentNode.ReplaceChild(newNode, oldNode);
		}
	}
}
