/*
 * Builds the generated layout, event code and variables for a designer root node that produces an
 * SDPanel. GetLayout serializes the referenced layout object, then, for each layout in it, picks a
 * size, fills the content table, adds on-demand filter dialogs, floating action buttons and action
 * bars, and strips template-only parts and empty rows. Child nodes contribute their own layout
 * fragments, which are parsed and imported into the template document. A cached copy of this
 * panel's current layouts is cleared at the start and end of each GetLayout call and is reloaded
 * on demand by GetCurrentLayoutFromXML. The event generators combine code inherited from dynamic
 * layouts with empty user sections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Xml;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers.Log;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Adapters;
using System.Xml.XPath;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using GarmeLin.WorkWithDevices.Parts;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using System.Threading;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The attributes on this class declare the variables, events and hidden control that the
	// generated panel exposes; GetVariables and the BaseDesignerNodeMethodImplementer methods
	// below supply the definitions for several of them.
	[NodeDefinition("SDPanel",false,"LanviRa.Resources.Icons, SDPanel", typeof(Icons),InternalNameVisible=false, CaptionProperties = "Title")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Free, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Free, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Free, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Free, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Free, "ConfirmResponse", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Free, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Free, "start", true)]
	[MethodDef("UserStart", MethodType_Enum.UpdateOnly, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Free, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Free, "count", true)]
	[MethodDef("ClientStart", MethodType_Enum.NeverUpdate, MethodVisibilityType_Enum.Public, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.NeverUpdate, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Free, "OrderedBy", true)]
	[MethodDef("Start", MethodType_Enum.NeverUpdate, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UpdateOnly, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{

		public override string InternalCaption
		{
			get
			{
				// A null or empty Title falls back to the base caption, so the node is never shown
				// without a caption.
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
				else
				{
					return Title;
				}
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
            // LayoutObject is the only property with a default here; its value comes from the
            // designer settings and not from the node.
            if (propertyName == "LayoutObject")
            {
                value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }
            // Any other property name is an error, so a new resolver-backed property must also get
            // a branch above.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#region IGenerateCode Members

		// Yields six commands in a fixed order; because this is an iterator, each enumeration
		// creates new command instances.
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

        #region Generate Layout

        public string GetLayout()
        {
            // Clearing first means any GetCurrentLayoutFromXML call made during this pass reloads
            // the layouts from the panel's current state and not from an earlier run.
            ClearCurrentLayoutCache();
            // Throws if LayoutObject is unset or does not resolve to an SDPanel, so the
            // description below is only set once a template exists.
            XmlDocument layoutObjectXML = GetLayoutObjectXML((KBModel)FormDesignerPart.Model);
            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
            // Each layout element (for example one per platform or orientation) is processed on
            // its own, with a size derived from its own table.
            foreach (XmlNode layoutRoot in layoutObjectXML.SelectNodes("//layout"))
            {
                LayoutSize size = GetLayoutSizeFromLayout(layoutRoot);
                UpdateLayoutContent(layoutRoot, size);
            }

            StringBuilder gridDataStringBuilder = new StringBuilder();
            // InnerXml drops the synthetic "detail" wrapper created in GetLayoutObjectXML, so only
            // the layouts themselves are returned, followed by each grid's data.
            gridDataStringBuilder.Append(layoutObjectXML.DocumentElement.InnerXml);
            foreach (var grid in GetGridNodes())
            {
                grid.AppendGridData(gridDataStringBuilder);
            }
            // Cleared again so the cached document does not outlive this generation pass.
            ClearCurrentLayoutCache();
            return gridDataStringBuilder.ToString();
        }

        // Expects the layout's first table child to carry a formClass attribute; an explicit class
        // maps directly to the size of the same name.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

            if (formClass == "Medium")
            {
                return LayoutSize.Medium;
            }
            else if (formClass == "Small")
            {
                return LayoutSize.Small;
            }
            else if (formClass == "Large")
            {
                return LayoutSize.Large;
            }
            else if (formClass == "ExtraSmall")
            {
                return LayoutSize.ExtraSmall;
            }
            else
            {
                // Depending on the trn platform settings
                formClass = (string)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
                if (formClass == "Medium")
                {
                    return LayoutSize.Small;
                }
                else if (formClass == "Large")
                {
                    return LayoutSize.Medium;
                }
                else
                {
                    return LayoutSize.ExtraSmall;
                }
            }
        }

        // Order matters: content and dialogs are built while the template's placeholder tables
        // still exist, and only afterwards are the control definitions removed and empty rows
        // pruned.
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
            // Dialog content is appended to the MainContainer table, so a template without it
            // cannot be generated.
            XPathExpression findNode = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode node = (XmlNode)layoutRoot.SelectSingleNode(findNode.Expression);
            if (node == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }

            // Only filter nodes shown on demand produce dialogs; other filter modes are not
            // handled here.
            foreach (BaseDesignerNode filtersNode in base.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                FiltersNode f = (FiltersNode)filtersNode;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(f.GetLayout(s, layoutRoot));
                XmlNode tg = (XmlNode)node.OwnerDocument.ImportNode(doc.DocumentElement, true);
                // AppendChild moves each node out of the imported element, so the loop ends once
                // it is empty; the imported root element itself is discarded and only its children
                // are added.
                while (tg.FirstChild != null)
                {
                    node.AppendChild(tg.FirstChild);
                }
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only Actions children rendered as a toolbar become action bars; each one's whole
            // fragment is appended directly under the layout root.
            IEnumerator<ActionsNode> enumerator = base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar).GetEnumerator();
            while (enumerator.MoveNext())
            {
                string toolItemTable = enumerator.Current.GetLayout(s, layoutRoot);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(toolItemTable);
                XmlNode tg = (XmlNode)layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
                layoutRoot.AppendChild(tg);
            }

            // Runs after the toolbars are added so the search button can join the first action bar
            // they created.
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that needs a search action gets a button, even when several
            // grids ask for one.
            BaseGridNode simpleSearchGrid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

            if (simpleSearchGrid != null)
            {
                // Reuses the first actionBar in the layout; one is created under the layout root
                // only when none exists yet.
                XmlNode actionBar = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (actionBar == null)
                {
                    actionBar = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(actionBar);
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(simpleSearchGrid.GetSearchButtonLayout(layoutRoot, s));
                XmlNode tg = (XmlNode)layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
                actionBar.AppendChild(tg);
            }
        }

        // A row is removable when every descendant is a row, cell or table and none of its tables
        // has a controlName. For example, row/cell/table/row/cell with no controlName is removed,
        // while a row holding a table named "Grid1" stays.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> deletableRows = new List<XmlNode>();
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
                {
                    List<XmlNode> nodeTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                    if (nodeTables != null && nodeTables.Count == 0 ||
                        nodeTables.All(table => table.Attributes["controlName"] == null))
                    {
                        deletableRows.Add(row);
                    }
                }
            }
            // Removal happens after the scan so the selected node list is not changed while it is
            // being enumerated.
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }
        // Replaces the whole content of the ContentTable placeholder with one row and cell per
        // direct child that produces layout; anything the template had inside that table is lost.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression mainSDPanelContainerXpath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode container = (XmlNode)layoutRoot.SelectSingleNode(mainSDPanelContainerXpath.Expression);

            if (container != null)
            {
                StringBuilder sbContainerLayout = new StringBuilder();
                foreach (BaseDesignerNode node in base.Children)
                {
                    string childLayout;
                    // Children that do not implement ISDLayoutGenerator contribute nothing to the
                    // content table.
                    if (node is ISDLayoutGenerator)
                    {
                        childLayout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);

                        if (childLayout != null)
                        {
                            // Null and empty fragments are skipped, so a child with nothing to
                            // show adds no empty row.
                            if (!string.IsNullOrEmpty(childLayout))
                            {
                                sbContainerLayout.Append(SDLayoutHelper.BeginTableRow());
                                sbContainerLayout.Append(SDLayoutHelper.BeginTableCell());
                                sbContainerLayout.Append(childLayout);
                                sbContainerLayout.Append(SDLayoutHelper.EndTableCell());
                                sbContainerLayout.Append(SDLayoutHelper.EndTableRow());
                            }
                        }
                    }
                }
                container.InnerXml = sbContainerLayout.ToString();

                // Row heights are fixed first with grid scroll heights, then full-screen rows are
                // marked, which may override those values with "100%".
                SDLayoutHelper.FixRowHeightProperties(container, GetGridScrollHeightMap());
                UpdateRowStylePropertyForFullScreenItems(container);

                ReplaceNode(mainSDPanelContainerXpath, container, layoutRoot);
            }
            else
            {
                // The ContentTable placeholder is required; a template without it stops
                // generation.
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }
        }

        // Maps each grid's control name to its explicit scroll height, leaving out empty and
        // "100%" values, which are handled as full screen instead. ToDictionary throws if two
        // grids resolve to the same control name.
        internal Dictionary<string, string> GetGridScrollHeightMap()
        {
            return GetGridNodes().Where(n => !string.IsNullOrEmpty(n.ScrollHeight) && n.ScrollHeight != "100%").ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
        }

        #region FAB Methods
        // When the settings put level-one actions in the layout itself, the floating table
        // placeholder is removed and no buttons are built.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            var floatingActionTableNode = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (floatingActionTableNode != null)
                {
                    floatingActionTableNode.ParentNode.RemoveChild(floatingActionTableNode);
                }
                return;
            }

            // Get floatingActionButtonsLayout
            StringBuilder floatingActionBarTable = new StringBuilder();
            foreach (BaseDesignerNode buttonParent in base.SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                ActionNode buttonNode = buttonParent as ActionNode;
                if (buttonNode == null)
                {
                    continue;
                }
                // Level-one actions already placed in a toolbar are skipped so the same action is
                // not shown twice.
                if (buttonNode.IsIncludedInToolbar())
                {
                    continue;
                }
                floatingActionBarTable.Append(SDLayoutHelper.BeginTableRow());
                floatingActionBarTable.Append(SDLayoutHelper.BeginTableCell());
                floatingActionBarTable.Append(buttonNode.GetLayoutForButtonAction(layoutRoot));
                floatingActionBarTable.Append(SDLayoutHelper.EndTableCell());
                floatingActionBarTable.Append(SDLayoutHelper.EndTableRow());
             }

            // The placeholder's content is replaced even when no buttons were built, which leaves
            // it empty; without a placeholder the built rows are dropped.
            if (floatingActionTableNode != null)
            {
                floatingActionTableNode.InnerXml = floatingActionBarTable.ToString();
            }
        }
        #endregion

        // Removes only the first ControlsDefinitionsTable placeholder; a layout without one is
        // left unchanged.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode childToRemove = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (childToRemove != null)
            {
                childToRemove.ParentNode.RemoveChild(childToRemove);
            }
        }

        // Embedded pages are matched by their bound variable name, written with a leading "&" as
        // it appears in data attributes.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
        }

        private IEnumerable<string> GetFullscreenGrids()
        {
            return GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => (string)g.GetControlNameFromId("Grid"));
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Returns whether the node holds full-screen content. Grids count when their control name
        // is in the full-screen list; data bound to an embedded-page variable counts; tabs always
        // count; any other node counts when a descendant does.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
        {
            // Caso Bloque Layout Grid, es Full Screen si el ScrollHeight = "100%"
            // Caso EmbeddedPage, es Full Screen si la VarName que se bindea coincide con alguna variable EmbeddedPage
            // Caso Tab, siempre es Full Screen
            // Caso otros Layout, busco en sus hijos si hay un elemnto full screen, en ese caso devuelvo Full Screen
            // Por defecto asumo que no es full screen
            if (node.Name == "grid")
            {
                // A grid with no controlName yields null, which matches no full-screen name.
                return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
            }
            else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }
            else if (node.Name == "table")
            {
                // Every child of a table is visited, not just until the first full-screen one, so
                // all nested rows get their rowHeight set.
                bool[] isFullScreen = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode child = node.ChildNodes.Item(i);
                    isFullScreen[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
                    // A full-screen child always gets "100%", and a child with no rowHeight gets
                    // "pd"; an existing height on a child that is not full screen is kept.
                    // Example: with rows [full-screen grid, rowHeight="50dip"], the first gets
                    // "100%", the second keeps "50dip", and the table returns true.
                    if (child.Attributes["rowHeight"] == null || isFullScreen[i])
                    {
                        // Appending an attribute with a name that already exists replaces the old
                        // one, so this also overwrites an earlier rowHeight.
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = isFullScreen[i] ? "100%" : "pd";
                    }
                }
                return isFullScreen.Any(b => b);
            }
            else
            {
                bool hasFullScreen = false;
                if (node.Name == "tab")
                {
                    hasFullScreen = true;
                }
                foreach (XmlNode child in node.ChildNodes)
                {
                    // The non-short-circuit OR makes every child be visited, so tables nested
                    // under tabs or cells are still updated.
                    hasFullScreen |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
                }
                return hasFullScreen;
            }
        }

        // Serializes the referenced layout panel into a new document under a "detail" root; a
        // missing reference or one that does not resolve to an SDPanel throws.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference layoutObjectRef = LayoutObject;
            if (layoutObjectRef == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            SDPanel sdPanelLayout = layoutObjectRef.GetKBObject(kBModel) as SDPanel;
            if (sdPanelLayout == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            XmlDocument doc = new XmlDocument();
            XmlElement element = (XmlElement)doc.CreateElement("detail");
            sdPanelLayout.PatternPart.PanelElement.ToXml(element, SerializationFormat.Transaction);
            doc.AppendChild(element);
            return doc;
        }
        #region Compiled Layout

        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        // Double-checked locking on this instance: the unlocked check avoids locking once loaded,
        // and the second check inside the lock stops two threads from both building the document.
        private void LoadCurrentLayouts()
        {
            SDForm _this = this;
            bool lockTaken = false;

            if (currentLayouts == null)
            {
                try
                {
                    System.Threading.Monitor.Enter(_this, ref lockTaken);
                    if (currentLayouts == null)
                    {
                        // Unlike GetLayoutObjectXML, this serializes the panel being designed and
                        // not the referenced layout object, into the same "detail" shape.
                        SDPanel sdPanelLayout = FormDesignerPart.KBObject as SDPanel;
                        XmlDocument doc = new XmlDocument();
                        XmlElement element = (XmlElement)doc.CreateElement("detail");
                        sdPanelLayout.PatternPart.PanelElement.ToXml(element, SerializationFormat.Transaction);
                        doc.AppendChild(element);
                        currentLayouts = doc;
                    }
                }
                finally
                {
                    // The lock is released only if Enter actually took it, so an exception thrown
                    // before taking it does not cause an unmatched Exit.
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(_this);
                    }
                }

            }
        }

        // Finds the layout in this panel's current layouts with the same Platform and Orientation
        // as the given node, or returns null when none matches.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            LoadCurrentLayouts();
            // A missing attribute is treated as null, and null matches only another missing
            // attribute, so a layout with no Platform never matches one that has a Platform.
            string platform = (string)(layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value);
            string orientation = (string)(layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value);
            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                string p = (string)(layout.Attributes["Platform"] == null ? null : layout.Attributes["Platform"].Value);
                string o = (string)(layout.Attributes["Orientation"] == null ? null : layout.Attributes["Orientation"].Value);
                if (string.Equals(p, platform) && string.Equals(o, orientation))
                {
                    return layout;
                }
            }

            return null;
        }


        #endregion

        #endregion

        #region Generate Event

        // Wraps the whole event in a single Composite ... EndComposite block, which is why
        // inherited code is stripped of its own markers.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");
            // Passing true removes Composite markers from inherited code so the blocks are not
            // nested inside the outer one.
            AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
            UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(userHelper.GetUserSectionStart());
            sb.AppendLine(userHelper.GetUserSectionEnd());
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        // UserStart and UserRefresh get no generated body; the Start and Refresh events call them
        // with Do after the user section.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        // Emits inherited dynamic-layout code, an empty user section, then a Do call to the
        // UserRefresh event, so user refresh logic runs last.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Refresh", false);
            UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(userHelper.GetUserSectionStart());
            sb.AppendLine(userHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));
            return sb.ToString();
        }

        // Same structure as Refresh, but ending with a Do call to the UserStart event.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            AppendDynamicLayoutStandardCode(sb, "Start", false);
            UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(userHelper.GetUserSectionStart());
            sb.AppendLine(userHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserStart"));
            return sb.ToString();
        }

        // No method declared on this node takes parameters, and user-entered parameters are not
        // kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion


        #region DynamicLayout
        // Collects the standard code for the given event from every LayoutContent descendant and
        // wraps each non-blank piece in start and end comments naming its dynamic layout.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            LayoutContentNode f = null;
            string cs = null;

            foreach (BaseDesignerNode node in base.SelectElements(".//LayoutContent"))
            {
                if (node is LayoutContentNode)
                {
                    f = (LayoutContentNode)node;
                    cs = f.GetStandardMethodSource(eventId);

                    if (removeCompositeMarker && !string.IsNullOrEmpty(cs))
                    {
                        // EndComposite is removed before Composite; in the opposite order the word
                        // "End" would be left behind. Matching ignores case.
                        cs = Regex.Replace(cs, "EndComposite", string.Empty, RegexOptions.IgnoreCase);
                        cs = Regex.Replace(cs, "Composite", string.Empty, RegexOptions.IgnoreCase);
                    }

                    // Code that is empty or only whitespace after marker removal is skipped, so no
                    // empty inherited block is written.
                    if (!string.IsNullOrEmpty(cs) && !string.IsNullOrEmpty(cs.Trim()))
                    {
                        sb.AppendLine();
                        sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", f.DynamicLayout.GetName((KBModel)this.FormDesignerPart.Model)));
                        sb.AppendLine(cs);
                        sb.AppendLine(string.Format("//- Code inherited form layout {0} end", f.DynamicLayout.GetName((KBModel)this.FormDesignerPart.Model)));
                    }
                }
            }
        }

        #endregion

        #region VariablesGenerator members

        // The activity-list variables are always returned; paging, search and confirmation
        // variables are added only when some grid or action needs them.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // A new Variable is built for each yield because the caller receives the object itself
            // and may keep it.
            Variable var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList", var);
            yield return new FormVariable(var, "ActivityList");
            var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
            yield return new FormVariable(var, "ActivityListItem");
            IEnumerable<BaseGridNode> gridNodes = GetGridNodes();
            // Paging needs two 10-digit numeric variables, start and count, shared by all grids
            // that request paging.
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
            // Search uses a 1000-character text and a numeric field selector, declared once no
            // matter how many grids search.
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
            // Confirmation variables exist only when some action uses conditional confirmation.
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

        #endregion

        #region Private Methods
        private bool ContainsConfirmActions()
        {
            // True when at least one Action anywhere in the tree has Confirm set to "Conditional".
            return !Jalnora.Common.Collections.Enumerable.IsEmpty(SelectElements("//Action[@Confirm=\"Conditional\"]"));
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Both free-style and layout grids are treated as BaseGridNode; the "as" cast yields
            // null for any matched node of another type.
            return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        #region IHelpProvider Members
        public override int GetHelpPageId()
        {
            return 20913;
        }
        #endregion
        #endregion

        #region Metodos Estaticos

        // Replaces the first node matched by the expression under the given root with newNode; the
        // arguments must be an XPathExpression and XmlNodes, and an expression that matches
        // nothing makes the replacement fail.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XPathExpression expr = (XPathExpression)nodeToReplaceXPathExpresison;
            string nodeXpath = expr.Expression;
            XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(nodeXpath);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
            
        }
        // Typed form of the method above; newNode must belong to the same document as the node
        // being replaced.
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            string nodeXpath = nodeToReplaceXPathExpresison.Expression;
            XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeXpath);
            nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
            
        }


        #endregion
    }
}
