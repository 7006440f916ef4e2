/*
 * Builds the generated layout and event source for an SD panel designer root node. GetLayout
 * serializes the panel referenced by LayoutObject into a detail XML document. For each layout
 * element it picks a size and runs a fixed pipeline: fill the content table, append dialogs,
 * floating buttons and action bars, then prune leftover rows. It then appends each grid's data.
 * Child nodes add their own fragments through ISDLayoutGenerator, and may read the designer's
 * current layouts through GetCurrentLayoutFromXML, whose cache GetLayout clears at start and end;
 * the event generators wrap code inherited from LayoutContent nodes around user sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Architecture.UI.Framework.Designers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common.Helpers.Error;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Root designer node of an SD panel. The VariableDef, ControlDef and MethodDef attributes
	// declare the names it can contribute, while GetVariables and the
	// BaseDesignerNodeMethodImplementer methods below decide which variables are yielded and what
	// source each event gets.
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicMethod, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicMethod, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.SystemMethod, "Refresh", false)]
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField", true)]
    [VariableDef("count", VariableVisibilityType_Enum.Public, "count", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText", true)]
    [VariableDef("start", VariableVisibilityType_Enum.Public, "start", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse", true)]
    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{

		// Shows Title when it is set; a null or empty Title falls back to the base caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
				return this.Title;
			}
		}

		#region Properties

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Reference to the SDPanel whose layout GetLayout uses as its template; GetDefaultValue
		// below supplies its default from the designer settings.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		#endregion Properties

		#region Defaults

		// Only LayoutObject has a default, read from the SDPanelDesignerSettings of the form
		// designer part. Any other property name throws instead of returning false, so a new
		// defaulted property needs its own branch here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			else
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion Defaults

		#region Commands

		// Iterator: the six commands are created lazily, in this order, each time the sequence is
		// enumerated, so every enumeration gets fresh instances.
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		#region IGenerateLayout Members

		// The result is the inner XML of the template's detail element, so the detail wrapper
		// itself is dropped, followed by each grid's data in grid-node order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout()
		{
			// Clearing first means a GetCurrentLayoutFromXML call made by a child node during this
			// run reloads the designer's current layouts instead of reusing a snapshot from an
			// earlier run.
			ClearCurrentLayoutCache();

			var layoutRoot = GetLayoutObjectXML(FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
			// Each layout element of the template is sized and rebuilt in place inside the
			// template document.
			foreach (XmlNode layoutNode in layoutRoot.SelectNodes("//layout"))
			{
				var layout = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, layout);
			}

			var sb = new StringBuilder();
			sb.Append(layoutRoot.DocumentElement.InnerXml);
			foreach (var gridNode in GetGridNodes())
			{
				gridNode.AppendGridData(sb);
			}
			// Cleared again so the cached document is not held beyond this generation.
			ClearCurrentLayoutCache();
			return sb.ToString();
		}

        // Expects a direct table child with a formClass attribute. A recognised formClass maps
        // straight to a size; otherwise the platform settings Size is used one step smaller, e.g.
        // Large gives Medium and Medium gives Small, while Small and any unknown value both give
        // ExtraSmall.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

            if (formClass == "Small")
                return LayoutSize.Small;
            else if (formClass == "Medium")
                return LayoutSize.Medium;
            else if (formClass == "Large")
                return LayoutSize.Large;
            else if (formClass == "ExtraSmall")
                return LayoutSize.ExtraSmall;

            formClass = (string)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;

            if (formClass == "Small")
                return LayoutSize.ExtraSmall;
            else if (formClass == "Medium")
                return LayoutSize.Small;
            else if (formClass == "Large")
                return LayoutSize.Medium;
            else
                return LayoutSize.ExtraSmall;
        }

        // Order matters: ContentTable is filled first, then dialogs and actions are added.
        // CleanupEmptyRows runs only after ControlsDefinitionsTable is removed, so rows left
        // holding nothing but unnamed tables after the earlier steps are pruned too.
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// Throws when the layout has no MainContainer table, even if there are no on-demand
		// filters.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression expressionToEvaluate = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");

			XmlNode n = layoutRoot.SelectSingleNode(expressionToEvaluate.Expression);
			if (n == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

			// Only Filters nodes with VisualizationMode OnDemand contribute, and their fragments
			// go into MainContainer, not ContentTable.
			foreach (FiltersNode filters in SelectElements(@"//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument filterLayout = new XmlDocument();
				filterLayout.LoadXml(filters.GetLayout(s, layoutRoot));

				// The fragment root is imported into the layout's document only as a carrier; just
				// its children are moved.
				var layoutRow = n.OwnerDocument.ImportNode(filterLayout.DocumentElement, true);
				// Appending a node detaches it from its old parent, so taking FirstChild
				// repeatedly drains the imported root; iterating ChildNodes while moving would
				// skip nodes.
				while (layoutRow.FirstChild != null)
					n.AppendChild(layoutRow.FirstChild);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
			// Only direct ActionsNode children rendered as Toolbar are added, each appended as a
			// new last child of the layout element.
			foreach (var embeddedPageAction in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				XmlDocument options = new XmlDocument();
				options.LoadXml(embeddedPageAction.GetLayout(s, layoutRoot));
				layoutRoot.AppendChild(layoutRoot.OwnerDocument.ImportNode(options.DocumentElement, true));
			}

            // Runs after the toolbars are appended so the search button can join one of their
            // actionBar elements.
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that needs a search action gets a button; further grids needing
            // one are not handled here.
            BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (grid != null)
            {
                // Takes the first actionBar in document order anywhere under the layout; a new
                // empty actionBar is appended at the end of the layout only when none exists.
                var actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionBar == null)
                {
                    actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBar);
                }

                XmlDocument options = new XmlDocument();

                options.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));

                var importedLayout = layoutRoot.OwnerDocument.ImportNode(options.DocumentElement, true);
                actionBar.AppendChild(importedLayout);

            }
        }

        // A row is removable when it holds only rows, cells and tables and none of those tables
        // has a controlName. For example, a row whose only descendant is an unnamed empty table
        // goes, but a row containing a data element or a named table stays.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> rowsToRemove = new List<XmlNode>();
			// The //row path starts from the document root, so rows of every layout in the
			// document are examined, not only those under layoutRoot.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
					continue;

				List<XmlNode> deletableTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				if (deletableTables.Count == 0)
				{
					rowsToRemove.Add(row);
					continue;
				}

				if (deletableTables.All(table => table.Attributes["controlName"] == null))
				{
					rowsToRemove.Add(row);
				}
			}
			// Removal waits until the scan ends so the node list is not changed mid-iteration. A
			// nested row removed after its outer row still has a parent inside the detached
			// subtree, so RemoveChild still succeeds.
			rowsToRemove.ForEach(deletableRow =>
			{
				deletableRow.ParentNode.RemoveChild(deletableRow);
			});
		}

		// Replaces whatever ContentTable held with one row and cell per child implementing
		// ISDLayoutGenerator that returns a non-empty layout, keeping the children's order; throws
		// when ContentTable is missing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression expressionToEvaluate = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode tableElement = layoutRoot.SelectSingleNode(expressionToEvaluate.Expression);
			if (tableElement == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			StringBuilder sb = new StringBuilder();
			foreach (BaseDesignerNode node in this.Children)
			{
				if (node is ISDLayoutGenerator)
				{
					string contentLayout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
					if (!string.IsNullOrEmpty(contentLayout))
					{
						sb.Append(SDLayoutHelper.BeginTableRow());
						sb.Append(SDLayoutHelper.BeginTableCell());
						sb.Append(contentLayout);
						sb.Append(SDLayoutHelper.EndTableCell());
						sb.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}
			tableElement.InnerXml = sb.ToString();
			// The helper adjusts row heights first. The full-screen pass then sets rowHeight to
			// 100% on rows holding grids, tabs or embedded pages, and to pd on other rows that
			// have no rowHeight.
			SDLayoutHelper.FixRowHeightProperties(tableElement);
			UpdateRowStylePropertyForFullScreenItems(tableElement);
			this.ReplaceNode(expressionToEvaluate, tableElement, layoutRoot);
		}

		// Level1 actions become floating buttons only when the settings do not ask for them in the
		// layout; in that case the FloatingActionsTable placeholder is removed instead. Without a
		// placeholder nothing is done.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingActionsTableElement = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (floatingActionsTableElement == null)
				return;
			if (settings.GenerateLevel1ActionsInLayout)
			{
				floatingActionsTableElement.ParentNode.RemoveChild(floatingActionsTableElement);
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (ActionNode button in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				// Actions already included in a toolbar are skipped here.
				if (button.IsIncludedInToolbar()) { continue; }
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(button.GetLayoutForButtonAction(layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}
			// With no qualifying buttons the table is left empty, but because it has a
			// controlName, a row holding it survives CleanupEmptyRows.
			floatingActionsTableElement.InnerXml = sb.ToString();
		}

		// Takes object but casts it to XmlNode; drops the ControlsDefinitionsTable, if present, so
		// it does not reach the output.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionsElement = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionsElement != null)
			{
				controlDefinitionsElement.ParentNode.RemoveChild(controlDefinitionsElement);
			}
		}

        // Entry point of the full-screen row pass; builds the embedded-page variable names and
        // recurses from the given node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        // Yields each EmbeddedPage node's variable name prefixed with &, the form data elements
        // use in their attribute value. The query is deferred, so it runs again each time it is
        // enumerated.
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            return from n in this.SelectElements("//EmbeddedPage")
                   select "&" + n.GetVariableNameFromId("EmbeddedPage");
        }

        // Returns true when the subtree contains a grid, a tab, or a data element bound to an
        // embedded-page variable, the items treated as full screen.
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            if (node.Name == "grid")
            {
                return true;
            }

            // variables for EmbeddedPage controls
            if (node.Name == "data" &&
                node.Attributes != null &&
                node.Attributes["attribute"] != null &&
                embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value)
            )
            {
                return true;
            }

            if (node.Name == "table")
            {
                // Each child is visited before its own rowHeight is set, so nested tables are
                // resolved bottom-up.
                var hasOwnElement = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    var child = node.ChildNodes.Item(i);
                    hasOwnElement[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
                    // An existing rowHeight is kept only when the child holds no full-screen item;
                    // Append with an existing name replaces that attribute. Example: a row with a
                    // grid becomes 100%, a row with rowHeight 50dip and no grid keeps it, and a
                    // row with no rowHeight gets pd. Table children are assumed to be elements.
                    if (child.Attributes["rowHeight"] == null || hasOwnElement[i])
                    {
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = (hasOwnElement[i]) ? "100%" : "pd";
                    }
                }
                // A table reports full-screen content if any child does, which lets the enclosing
                // table give its own row 100% as well.
                return hasOwnElement.Any(b => b);
            }

            var isGrid = false;
            // A tab counts as full screen by itself, yet its children are still visited so their
            // tables get rowHeight set.
            if (node.Name == "tab")
            {
                isGrid = true;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                isGrid |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
            }

            return isGrid;
        }
        #endregion

        // Throws SDLayoutObjectNotFound both when LayoutObject is unset and when it does not
        // resolve to an SDPanel in the model. The panel element is serialized into a new detail
        // root, a document separate from the designer's current layouts.
        [MethodImpl(MethodImplOptions.NoInlining)]
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObjRef = LayoutObject;
			if (layoutObjRef == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			SDPanel layoutObject = layoutObjRef.GetKBObject(kBModel) as SDPanel;
			if (layoutObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			XmlDocument layoutDocument = new XmlDocument();
			XmlElement element = (XmlElement)layoutDocument.CreateElement("detail");
			layoutObject.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.Http);
			layoutDocument.AppendChild(element);
			return layoutDocument;
		}

		// Forces LoadCurrentLayouts to rebuild on its next call.
		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}

		// Double-checked lock: the unlocked test skips locking once loaded, and the test inside
		// stops two threads from both building the document. Unlike GetLayoutObjectXML, it
		// serializes the designer part's own panel, not the LayoutObject template.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadCurrentLayouts()
		{
			if (this.currentLayouts != null)
				return;
			lock (this)
			{
				if (this.currentLayouts == null)
				{
					SDPanel layoutObject = FormDesignerPart.KBObject as SDPanel;
					XmlDocument layoutDocument = new XmlDocument();
					XmlElement element = (XmlElement)layoutDocument.CreateElement("detail");
					layoutObject.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.Http);
					layoutDocument.AppendChild(element);
					this.currentLayouts = layoutDocument;
				}
			}
		}

		// Returns the first current layout whose Platform and Orientation equal those of
		// layoutToFind, or null. A missing attribute matches only another missing one; a layout
		// without Orientation does not match every orientation.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			this.LoadCurrentLayouts();
			string platform = (layoutToFind.Attributes["Platform"] != null) ? (string)layoutToFind.Attributes["Platform"].Value : null;
			string orientation = (layoutToFind.Attributes["Orientation"] != null) ? (string)layoutToFind.Attributes["Orientation"].Value : null;
			foreach (XmlNode layout in this.currentLayouts.SelectNodes("//layout"))
			{
				string availablePlatform = (layout.Attributes["Platform"] != null) ? (string)layout.Attributes["Platform"].Value : null;
				string availableOrientation = (layout.Attributes["Orientation"] != null) ? (string)layout.Attributes["Orientation"].Value : null;
				if (availablePlatform == platform && availableOrientation == orientation)
				{
					return layout;
				}
			}
			return null;
		}

		#region IBaseDesignerNode implementers

		// The whole event is wrapped in Composite/EndComposite, so inherited layout code is
		// stripped of its own markers to avoid nesting.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		// The user subroutines start empty; the Start and Refresh events call them with Do.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		// Inherited layout code comes first, then the user section, then a Do of the subroutine
		// registered for UserRefresh, so that subroutine runs last.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("UserRefresh")));
			return sb.ToString();
		}

        // Same shape as Refresh, ending with a Do of the subroutine registered for UserStart.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("UserStart")));
			
			return sb.ToString();
		}

		// Null for every method, so no parameter list is generated for any declared method.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Gathers the standard source each LayoutContentNode under this node gives for eventId,
		// wrapping each non-blank piece in start and end comments naming its layout; matches of
		// another type are skipped.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode element in SelectElements(@".//LayoutContent"))
			{
				if (!(element is LayoutContentNode))
					continue;
				LayoutContentNode dynamicLayout = element as LayoutContentNode;
				string standardSource = dynamicLayout.GetStandardMethodSource(eventId);
				
				if (removeCompositeMarker && !String.IsNullOrEmpty(standardSource))
				{
					// EndComposite is removed before Composite; the reverse order would leave End
					// behind. Example: 'Composite X EndComposite' becomes ' X ' after both passes.
					// Matching ignores case.
					standardSource = Regex.Replace(standardSource, "EndComposite", "", RegexOptions.IgnoreCase);
					standardSource = Regex.Replace(standardSource, "Composite", "", RegexOptions.IgnoreCase);
				}
				// Checked after marker removal, so a source that held only markers or whitespace
				// is dropped.
				if (String.IsNullOrEmpty(standardSource) || String.IsNullOrEmpty(standardSource.Trim()))
					continue;
				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", dynamicLayout.DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(standardSource);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", dynamicLayout.DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}

        #region IVariableGenerator

        // Iterator yielding fresh Variable objects: both activity-list variables always, start and
        // count as 10-digit numerics when any grid needs paging, SearchText (varchar 1000) and
        // SearchField (numeric 10) when any grid needs search, and the three confirm variables
        // when a Conditional confirm action exists.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            var df = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList", df);
            yield return new FormVariable(df, "ActivityList");
            df = new Variable(varPart);
            // The item type is named through its parent list type in dotted form.
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", df);
            yield return new FormVariable(df, "ActivityListItem");

            // gridNodes is a deferred query, so each Any call runs SelectElements again.
            var gridNodes = GetGridNodes();
            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                df = new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10,
                };
                yield return new FormVariable(df, "start");
                df = new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10,
                };
                yield return new FormVariable(df, "count");
            }

            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                df = new Variable(varPart)
                {
                    Type = eDBType.VARCHAR,
                    Length = 1000,
                };
                yield return new FormVariable(df, "SearchText");
                df = new Variable(varPart)
                {
                    Type = eDBType.NUMERIC,
                    Length = 10,
                };
                yield return new FormVariable(df, "SearchField");
            }

            if (ContainsConfirmActions())
            {
                df = new Variable(varPart)
                {
                    Type = eDBType.VARCHAR,
                    Length = 100
                };
                yield return new FormVariable(df, "ConfirmMessage");
                df = new Variable(varPart)
                {
                    Type = eDBType.BOOLEAN
                };
                yield return new FormVariable(df, "ConfirmationRequired");
                df = new Variable(varPart)
                {
                    Type = eDBType.BOOLEAN
                };
                yield return new FormVariable(df, "ConfirmResponse");
            }
        }

        // True when any Action under this node has Confirm set to Conditional, which is what makes
        // GetVariables add the confirm variables.
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ContainsConfirmActions()
        {
            return SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty() == false;
        }

        #endregion

        // Matches FreeStyleGrid and LayoutGrid elements; the as cast yields null for any match
        // that is not a BaseGridNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }

        // Selects the target again by the XPath and swaps newNode into its parent; throws if
        // nothing matches. Arguments are typed object and cast inside.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

        // Typed instance overload with the same behaviour; the call in GenerateSDPanelContent
        // resolves to this one because its arguments are more specific.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
        }
    }
}
