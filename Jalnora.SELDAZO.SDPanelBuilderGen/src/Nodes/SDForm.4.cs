/*
 * Builds the layout and event code for a Smart Device panel from a designer tree whose root is
 * SDForm. GetLayout serializes the panel referenced by LayoutObject to XML and fills each of its
 * "layout" elements in turn. For each one, child nodes add content rows, on-demand filter dialogs,
 * floating buttons and action bars, then helper tables and empty rows are removed. The event
 * generators wrap the standard code of each LayoutContent node around empty user sections.
 * GetVariables declares the panel variables that the grids and actions need. The currentLayouts
 * cache holds the panel's own existing layouts only while GetLayout runs, so child generators can
 * look them up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Framework;
using Artech.Common.Helpers.Resources;
using Artech.Architecture.Common.Framework;
using Artech.Packages.Patterns;
using System.Text.RegularExpressions;
using Artech.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids declared here are the ones the generator methods below bind to through
    // BaseDesignerNodeMethodImplementer, and the ones GetVariables emits through FormVariable, so
    // renaming one side needs the same change on the other.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [MethodDef("ClientStart", MethodType_Enum.System, MethodVisibilityType_Enum.FrontAndBack, "ClientStart", false)]
    [MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.FrontAndBack, "Start", false)]
    [MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.InstanceFront, "'U_Start'", false)]
    [MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.FrontAndBack, "Refresh", false)]
    [MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.InstanceFront, "'U_Refresh'", false)]
    [VariableDef("start", VariableVisibilityType_Enum.System, "start", true)]
    [VariableDef("count", VariableVisibilityType_Enum.System, "count", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.System, "OrderedBy", true)]
#region Generate Activity List
    [VariableDef("ActivityList", VariableVisibilityType_Enum.System, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.System, "ActivityListItem", true)]
#endregion
#region Confirm When Deleting Lines
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.System, "ConfirmResponse", true)]
#endregion
#region Search Action
    [VariableDef("SearchField", VariableVisibilityType_Enum.System, "SearchField", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.System, "SearchText", true)]
#endregion
    [ControlDef("TableConditionalConfirm", ControlType_Enum.ContainerTag, ControlVisibilityType_Enum.InstanceFront, "TableConditionalConfirm", true)]
    public class SDForm : BaseDesignerRootNode, IVariablesGenerator, 
        IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        // Lazily built serialization of this designer's own SDPanel, read by
        // GetCurrentLayoutFromXML; GetLayout sets it to null before and after generating, so it
        // only lives for one generation pass.
        private XmlDocument currentLayouts;

        #region Properties
        public override string InternalCaption
        {
            get
            {
                // With no Title the base caption is shown, so an empty title never produces a
                // blank caption.
                if (string.IsNullOrEmpty(this.Title))
                    return base.InternalCaption;
                return this.Title;
            }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute, System.ComponentModel.DefaultValue("")]
        public string Title
        {
            get
            {
                return this.GetPropertyValue<string>("Title");
            }
            set
            {
                this.SetPropertyValue("Title", value);
            }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        public KBObjectReference LayoutObject
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("LayoutObject");
            }
            set
            {
                this.SetPropertyValue("LayoutObject", value);
            }
        }
        #endregion

        #region IGetCommands Members

        // The six commands are yielded lazily in a fixed order, and each enumeration creates fresh
        // command instances.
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

        #region INodeProvideDefaultValue Members



        // Only LayoutObject has a default, taken from the designer settings; any other property
        // name reaching this resolver throws an SDPanelDesignerException that names the property
        // and this node's path.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                SDPanelDesignerSettings s = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                value = s.LayoutObject;
                return true;
            }
            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region ISDLayoutGenerator

        // Clearing first makes GetCurrentLayoutFromXML re-read the panel during this pass instead
        // of using an earlier snapshot; the second clear lets go of that snapshot once the pass
        // ends.
        public string GetLayout()
        {
            this.ClearCurrentLayoutCache();
            // The template comes from the LayoutObject panel, not from this panel, and is wrapped
            // in a "detail" root whose children are the layout elements processed below.
            XmlDocument layout = this.GetLayoutObjectXML(this.FormDesignerPart.Model);

            (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

            //Platform and size specific layout generators            
            foreach (XmlNode layoutNode in layout.SelectNodes("//layout"))
            {                
                // The size is resolved per layout element, so each platform or orientation variant
                // of the template is generated for its own size.
                LayoutSize s = this.GetLayoutSizeFromLayout(layoutNode);
                this.UpdateLayoutContent(layoutNode, s);
            }

            // The result is the serialized children of the "detail" root, followed by each grid's
            // extra data, appended in the order GetGridNodes returns the grids.
            StringBuilder sb = new StringBuilder();
            sb.Append(layout.DocumentElement.InnerXml);
            foreach (BaseGridNode grid in this.GetGridNodes())
            {
                grid.AppendGridData(sb);
            }
            this.ClearCurrentLayoutCache();

            return sb.ToString();
        }

        // Expects a direct "table" child with a formClass attribute; a missing table or attribute
        // makes this line throw.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string layoutSize = (string)layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

            if (layoutSize == "Large")
                return LayoutSize.Large;
            else if (layoutSize == "Medium")
                return LayoutSize.Medium;
            else if (layoutSize == "Small")
                return LayoutSize.Small;
            else if (layoutSize == "ExtraSmall")
                return LayoutSize.ExtraSmall;

            // When formClass is not one of the four known names, the platform's Size is used,
            // shifted down one step: a platform Size of "Large" gives Medium, "Medium" gives
            // Small, and "Small" or any other value gives ExtraSmall.
            layoutSize = (string)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

            if (layoutSize == "Small")
                return LayoutSize.ExtraSmall;
            else if (layoutSize == "Medium")
                return LayoutSize.Small;
            else if (layoutSize == "Large")
                return LayoutSize.Medium;
            else
                return LayoutSize.ExtraSmall;
        }

        // Content must be generated first, because it replaces ContentTable's children. Then
        // dialogs, floating buttons and action bars are added. Removing the definitions table and
        // cleaning rows come last, so the cleanup sees the final tree.
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            this.GenerateSDPanelContent(layoutRoot, s);
                        
            this.GenerateDialogs(layoutRoot, s);
            this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            this.GenerateActionBars(layoutRoot, s);

            SDForm.RemoveControlDefinitionsFromLayout(layoutRoot);
            this.CleanupEmptyRows(layoutRoot);
        }

        // Each Filters node shown on demand contributes its dialog markup to MainContainer; a
        // template without MainContainer throws even when there are no such filters.
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression mainContainerXPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode pannelPlace = layoutRoot.SelectSingleNode(mainContainerXPath.Expression);
            if (pannelPlace == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);
            
            foreach (var f in this.SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']")) 
            {
                var xl = new XmlDocument();
                // Each filter returns a single-rooted XML string, which is parsed in its own
                // document and then imported, because nodes cannot be moved between documents.
                xl.LoadXml(f.GetLayout(s, layoutRoot));

                var d = pannelPlace.OwnerDocument.ImportNode(xl.DocumentElement, true);

                // AppendChild moves the node out of d, so FirstChild advances on each pass; only
                // the children are moved and the wrapper element itself is dropped.
                while (d.FirstChild != null)
                {
                    pannelPlace.AppendChild(d.FirstChild);
                }
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only action groups rendered as a toolbar become action bars; each bar is appended as
            // a whole element, wrapper included, at the end of the layout element.
            foreach (ActionsNode a in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string actionBarLayout = a.GetLayout(s, layoutRoot);

                XmlDocument layout = new XmlDocument();
                layout.LoadXml(actionBarLayout);

                XmlNode actionBar = layoutRoot.OwnerDocument.ImportNode(layout.DocumentElement, true);
                layoutRoot.AppendChild(actionBar);
            }
            // This runs after the toolbars are appended, so the search button can go into one of
            // those bars.
            this.AppendSearchActionIfNecessary(layoutRoot, s);
            
        }
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that needs a search action gets a button, so a panel gets at
            // most one search button for each layout element.
            BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (grid == null)
            {
                return;
            }
            // Takes the first actionBar in document order under this layout element; when there is
            // none, an empty actionBar element is created and appended to hold the button.
            XmlNode searchButtonActionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
            if (searchButtonActionBar == null)
            {
                    searchButtonActionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(searchButtonActionBar);

            }
            var layout = new XmlDocument();
            layout.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
            searchButtonActionBar.AppendChild(layoutRoot.OwnerDocument.ImportNode(layout.DocumentElement, true));
        }

        // A row is deleted when its subtree has no elements other than rows, cells and tables, and
        // none of its tables has a controlName. For example, row > cell > table with no attributes
        // is deleted, while the same row with a table named "Grid1Table" is kept.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            // Rows are collected first and removed afterwards, because removing nodes while
            // iterating the XmlNodeList would disturb the iteration.
            var deletableRows = new List<XmlNode>();

            //clean rows that doesn't have controls, just tables with no controls            
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // Any other descendant element, such as a grid, data or action, counts as a
                // control and keeps the row.
                if (((XmlNode)row).SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count > 0)
                {
                    continue; //has controls
                }
                var childTables = new List<XmlNode>(((XmlNode)row).SelectNodes(".//table").OfType<XmlNode>());
                if (childTables == null || Jalnora.Common.Collections.Enumerable.IsEmpty(childTables))
                {
                    deletableRows.Add(row);
                    continue;
                }
                // A table with a controlName is treated as a named container and keeps the row
                // even when it is empty.
                if (!childTables.All(table => table.Attributes["controlName"] == null))
                {
                    continue; //has containers
                }
                deletableRows.Add(row);
            }
            
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // ContentTable is required; a template without it throws before any child layout is
        // requested.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression contentTableXPath =  XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]"); 
            XmlNode contentPlace = layoutRoot.SelectSingleNode(contentTableXPath.Expression);
            if (contentPlace == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);

            StringBuilder gridsLayout = new StringBuilder();
            // Children are visited in tree order, and each non-empty child layout is put in its
            // own row and cell, so the content is stacked one item per row.
            foreach (BaseDesignerNode n in this.Children)
            {
                string childLayout = null;
                if (n is ISDLayoutGenerator)
                {
                    childLayout = ((ISDLayoutGenerator)n).GetLayout(s, layoutRoot);                    
                }
                if (!string.IsNullOrEmpty(childLayout))
                {
                   gridsLayout.Append(SDLayoutHelper.BeginTableRow());
                   gridsLayout.Append(SDLayoutHelper.BeginTableCell());
                   gridsLayout.Append(childLayout);
                   gridsLayout.Append(SDLayoutHelper.EndTableCell());
                   gridsLayout.Append(SDLayoutHelper.EndTableRow());
                }
            }
            // Setting InnerXml replaces whatever the template had inside ContentTable with the
            // generated rows; the combined string must be well-formed XML or this throws.
            contentPlace.InnerXml = gridsLayout.ToString();
            // Grids with an explicit non-full-screen scroll height get their row heights fixed
            // first; full-screen items are handled on the next line.
            SDLayoutHelper.FixRowHeightProperties(contentPlace, this.GetGridScrollHeightMap());
            this.UpdateRowStylePropertyForFullScreenItems(contentPlace);
            this.ReplaceNode(contentTableXPath, contentPlace, layoutRoot);
        }

        // Maps each grid's control name to its ScrollHeight, leaving out empty heights and "100%",
        // which are handled as full screen instead. Two grids with the same control name would
        // make ToDictionary throw.
        internal Dictionary<string, string> GetGridScrollHeightMap()
        {
            return this.GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%").ToDictionary(grid => (string)grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
        }


        // Level1 actions become floating buttons only when the template has FloatingActionsTable;
        // if the settings ask for these actions in the layout instead, the table is removed.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            SDPanelDesignerSettings s = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode floatingButtonsPlace = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
            if (floatingButtonsPlace == null)
            {
                return; //not supported
            }
            if (s.GenerateLevel1ActionsInLayout)
            {
                floatingButtonsPlace.ParentNode.RemoveChild(floatingButtonsPlace);
                return;
            }

            StringBuilder layoutContent = new StringBuilder();
            // Each Level1 action not already shown in a toolbar gets its own row and cell; with
            // none left, the table is emptied rather than removed.
            foreach (var c in base.SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
            {
                if (c.IsIncludedInToolbar())
                {
                   //catched when callink layout.XmlLayout on action
                    //dont repeat
                    continue; 
                }
                layoutContent.Append(SDLayoutHelper.BeginTableRow() + SDLayoutHelper.BeginTableCell());
                layoutContent.Append(c.GetLayoutForButtonAction(layoutRoot));
                layoutContent.Append(SDLayoutHelper.EndTableCell() + SDLayoutHelper.EndTableRow());

            }

            floatingButtonsPlace.InnerXml = layoutContent.ToString();
        }
        // Removes only the first ControlsDefinitionsTable found under the layout element, if there
        // is one.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlDefinitionPlace = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlDefinitionPlace != null)
            {
                controlDefinitionPlace.ParentNode.RemoveChild(controlDefinitionPlace);
            }
        }

        #region FullscreenGrids

        // Full-screen items are grids whose ScrollHeight is "100%", tabs, and data elements bound
        // to an EmbeddedPage variable.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            var embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();

            return this.UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
        }

        private IEnumerable<string> GetFullscreenGrids()
        {
            return GetGridNodes().Where(g => g.ScrollHeight == "100%").Select(g => (string)g.GetControlNameFromId("Grid"));
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // The variable names get a "&" prefix because the data elements in the layout
            // reference them in that form in their attribute value.
            return this.SelectElements<EmbeddedPageNode>("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Recursively returns whether a node contains a full-screen item; as a side effect, each
        // direct child of every table gets a rowHeight attribute.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
        {
            if (node.Name == "grid")
            {
                // A grid counts only when its controlName is one of the full-screen grid names;
                // its children are not searched.
                return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
            }
            if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }

            if (node.Name == "table")
            {
                // For each direct child of a table, a missing rowHeight is set to "pd", and a
                // child with a full-screen item gets "100%", replacing any value it had. For
                // example, table > row > cell > grid "Grid1" with ScrollHeight "100%" sets that
                // row's rowHeight to "100%".
                var haveSubChildren = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    var childNode = node.ChildNodes.Item(i);
                    haveSubChildren[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames, fullscreenGrids);
                    //set Grid container rowHeight when grid or subgrids are full screen
                    if (childNode.Attributes["rowHeight"] == null || haveSubChildren[i])
                    {
                        // XmlAttributeCollection.Append replaces an attribute of the same name, so
                        // the row ends with exactly one rowHeight.
                        childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
                        childNode.Attributes["rowHeight"].Value = haveSubChildren[i] ? "100%" : "pd";
                    }
                }

                // The table reports a full-screen item when any child has one, so parent tables'
                // rows also get "100%".
                return haveSubChildren.Any((b) => b);
            }
            bool result = false;
            // A tab is always treated as full screen, and its children are still visited so the
            // tables inside it get their rowHeights.
            if (node.Name == "tab")
            {
                result = true;
            }
            // Nodes that are not tables, such as rows and cells, only pass the result up and get
            // no rowHeight of their own.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                result |= UpdateRowStylePropertyForFullScreenItems(subNode, embeddedPagesVariableNames, fullscreenGrids);
            }
            return result;

        }
        #endregion
        #endregion

        #region Get Base Layout XMLs

        // Both a missing reference and a reference that does not resolve to an SDPanel in the
        // given model throw the same "not found" exception.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference r = this.LayoutObject;
            if (r == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
            }
            SDPanel six = r.GetKBObject(kBModel) as SDPanel;
            if (six == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
            }
            else
            {
                XmlDocument layout = new XmlDocument();
                XmlElement detail = (XmlElement)layout.CreateElement("detail");
                // The panel element is serialized in its type-specific format under the "detail"
                // element; GetLayout then selects its "layout" elements.
                six.PatternPart.PanelElement.ToXml(detail, SerializationFormat.TypeSpecific);
                layout.AppendChild(detail);
                return layout;
            }
        }
        #endregion

        #region Current Layouts
        private void ClearCurrentLayoutCache()
        {
            this.currentLayouts = null;
        }

        // Double-checked lock on this node, so concurrent callers build the cache once. The source
        // is this designer's own KB object, unlike GetLayoutObjectXML, which reads the
        // LayoutObject panel.
        private void LoadCurrentLayouts()
        {
            SDForm layoutRoot = this;
            if (currentLayouts == null)
            {
                lock (layoutRoot)
                {
                    if (currentLayouts == null)
                    {
                        XmlDocument layout = new XmlDocument();
                        XmlElement detail = (XmlElement)layout.CreateElement("detail");
                        SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
                        sdPanel.PatternPart.PanelElement.ToXml(detail, SerializationFormat.TypeSpecific);
                        layout.AppendChild(detail);
                        currentLayouts = layout;
                    }
                }
            }
        }

        // Finds the existing layout whose Platform and Orientation attributes equal those of
        // layoutToFind. A missing attribute matches only a missing attribute, because both read as
        // null. Returns the first match, or null when nothing matches.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            this.LoadCurrentLayouts();
            string platform = ((layoutToFind.Attributes["Platform"] == null) ? null : (string)layoutToFind.Attributes["Platform"].Value);
            string orientation = ((layoutToFind.Attributes["Orientation"] == null) ? null : (string)layoutToFind.Attributes["Orientation"].Value);

            foreach (XmlNode s in currentLayouts.SelectNodes("//layout"))
            {
                string platformFound = ((s.Attributes["Platform"] == null) ? null : (string)s.Attributes["Platform"].Value);
                string orientationFound = ((s.Attributes["Orientation"] == null) ? null : (string)s.Attributes["Orientation"].Value);
                if (orientationFound == orientation && platformFound == platform)
                {
                    return s;
                }
            }
            return null;
        }
        #endregion

        #region GenerateMethods

        // The ClientStart code is wrapped in one Composite ... EndComposite block, and the
        // standard code inherited from layouts is placed inside it.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("Composite");
            // Passing true strips Composite markers from the inherited code, so the only markers
            // left are the pair this method adds.
            this.AppendDynamicLayoutStandardCode(s, "ClientStart", true);
            UserMethodGeneratorHelper h = new UserMethodGeneratorHelper("ClientStart");
            s.AppendLine(h.GetUserSectionStart());
            s.AppendLine(h.GetUserSectionEnd());
            s.AppendLine("EndComposite");
            return s.ToString();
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

        // Refresh has no Composite wrapper: inherited code, then an empty user section, then a
        // call to the UserRefresh event.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder layoutContent = new StringBuilder();
            this.AppendDynamicLayoutStandardCode(layoutContent, "Refresh", false);
            UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("Refresh");
            layoutContent.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
            layoutContent.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
            layoutContent.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
            return layoutContent.ToString();
        }
        // Start follows the same order as Refresh, with the final line calling the UserStart
        // event.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder s = new StringBuilder();
            this.AppendDynamicLayoutStandardCode(s, "Start", false);
            UserMethodGeneratorHelper h = new UserMethodGeneratorHelper("Start");
            s.AppendLine(h.GetUserSectionStart());
            s.AppendLine(h.GetUserSectionEnd());
            s.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
            return s.ToString();
        }
        #endregion

        #region Methods GetMethodParameters
        // Returning null and false tells the framework these methods take no generated parameters
        // and do not keep user-defined ones.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        // Every LayoutContent node with non-blank standard code for eventId adds a block enclosed
        // in start and end comment lines that name its dynamic layout; nodes with blank code add
        // nothing.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            LayoutContentNode layoutSourcePart = null;
            string dynamicLayoutSource = null;
            foreach (BaseDesignerNode bdn in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                if (bdn is LayoutContentNode)
                {
                    layoutSourcePart = (LayoutContentNode)bdn;
                    dynamicLayoutSource = (string)layoutSourcePart.GetStandardMethodSource(eventId);
                    if (!string.IsNullOrWhiteSpace(dynamicLayoutSource))
                    {
                        if (removeCompositeMarker)
                        {
                            // "EndComposite" is removed before "Composite"; in the other order,
                            // each "EndComposite" would leave a stray "End". Matching ignores
                            // case.
                            dynamicLayoutSource = Regex.Replace(dynamicLayoutSource, "EndComposite", "", RegexOptions.IgnoreCase);
                            dynamicLayoutSource = Regex.Replace(dynamicLayoutSource, "Composite", "", RegexOptions.IgnoreCase);
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(dynamicLayoutSource))
                    {
                        sb.AppendLine();
                        sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutSourcePart.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                        sb.AppendLine(dynamicLayoutSource);
                        sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutSourcePart.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    }
                }
            }
        }

        #region Variables generator
        // Variables are yielded lazily, and each one is a new Variable. The two activity-list
        // variables always come first; the paging, search and confirmation pairs follow only when
        // a grid or action needs them.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var;
            // Activity list
            var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList", var);
            yield return new FormVariable(var, "ActivityList");

            var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
            yield return new FormVariable(var, "ActivityListItem");

            IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();
            // Grid paging?
            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                var = new Variable(varPart);
                // start and count are declared as numeric with length 10.
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "start");

                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "count");
            }
            // Search field?
            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                var = new Variable(varPart);
                // SearchText is declared as character with length 1000, and SearchField as numeric
                // with length 10.
                var.Type = eDBType.CHARACTER;
                var.Length = 1000;
                yield return new FormVariable(var, "SearchText");

                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "SearchField");
            }
            // Confirm delete? 
            if (this.ContainsConfirmActions())
            {
                var = new Variable(varPart);
                var.Type = eDBType.CHARACTER;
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
        #region Requires Confirm Variables

        // True when any Action node in the tree has Confirm set to "Conditional".
        private bool ContainsConfirmActions()
        {
            return !Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]"));
        }
        #endregion
        #endregion

        #region Generator

        // The union path returns both FreeStyleGrid and LayoutGrid nodes; the layout, variable and
        // search logic uses this single list.
        IEnumerable<BaseGridNode> GetGridNodes()
        {
            return this.SelectElements<BaseGridNode>(@"//FreeStyleGrid | //LayoutGrid");
        }
        #endregion

        #region Help Page
        public override int GetHelpPageId()
        {
            return 20913;
        }
        #endregion

        #region Helpers

        // Objects are cast to the XML types here. The XPath must match a node that has a parent in
        // webPanelDocument, and that node is then replaced by newNode.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {            
            XmlNode node = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);            
                node.ParentNode.ReplaceChild((XmlNode)newNode, node);            
        }

        // Same replacement with typed arguments; newNode must belong to the same document as
        // xmlNode for ReplaceChild to accept it.
        private void ReplaceNode(System.Xml.XPath.XPathExpression nodeToReplaceXPathExpresison, System.Xml.XmlNode newNode, System.Xml.XmlNode xmlNode)
        {
            XmlNode node = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
                node.ParentNode.ReplaceChild(newNode, node);
        }
        #endregion
    }
}
