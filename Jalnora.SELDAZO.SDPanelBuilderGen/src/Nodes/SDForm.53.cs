/*
 * Turns a designer node tree into SD panel layout XML and event source. GetLayout serializes the
 * panel element of the referenced layout object. For each layout in it, GetLayout picks a size,
 * fills ContentTable with child markup, adds on-demand filter dialogs, floating action buttons,
 * toolbars and a search action, removes the controls-definition table and empty rows, and then
 * appends grid data. GetCurrentLayoutFromXML finds this panel's own current layouts by platform
 * and orientation, using a lazily built cache that GetLayout clears at its start and end. The
 * event generators emit Start, Refresh and ClientStart source that includes code inherited from
 * dynamic layout content, and GetVariables yields the variables that grids and confirm actions
 * need.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Exceptions;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.Common.Data.Helpers;
using Artech.Packages.Patterns.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The method and variable ids declared here are the ids that the
    // BaseDesignerNodeMethodImplementer methods and GetVariables below supply content for.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [MethodDef("Start",        MethodType_Enum.User, MethodVisibilityType_Enum.DesignerInternal, "Start", false)]
    [MethodDef("ClientStart",  MethodType_Enum.User, MethodVisibilityType_Enum.DesignerInternal, "ClientStart", false)]
    [MethodDef("Refresh",      MethodType_Enum.User, MethodVisibilityType_Enum.DesignerInternal, "Refresh", false)]

    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.DesignerInternal, "TableConditionalConfirm", true)]

    [VariableDef("SearchText", VariableVisibilityType_Enum.DesignerInternal, "SearchText", true)]

    [VariableDef("start", VariableVisibilityType_Enum.DesignerInternal, "start", true)] //Needed only for the pager.

    [MethodDef("UserStart", MethodType_Enum.UserDefault, MethodVisibilityType_Enum.Internal, "'U_Start'", false)]
    [MethodDef("UserRefresh", MethodType_Enum.UserDefault, MethodVisibilityType_Enum.Internal, "'U_Refresh'", false)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.DesignerInternal, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.DesignerInternal, "ActivityListItem", true)]
    [VariableDef("count", VariableVisibilityType_Enum.DesignerInternal, "count", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DesignerInternal, "ConfirmationRequired", true)]
    [VariableDef("SearchField", VariableVisibilityType_Enum.DesignerInternal, "SearchField", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DesignerInternal, "ConfirmMessage", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.DesignerInternal, "ConfirmResponse", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.DesignerInternal, "OrderedBy", true)]

    public class SDForm : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        INodeGetDefaultValue,
        ISDRootLayoutGenerator,
        IGetCommands
    {
        // Caption text for the node. GetLayout also writes it into the panel's description
        // property.
        [DefaultValue("")]
		[NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Falls back to the base caption when Title is null or empty, so an untitled node still
        // shows a caption.
        public override string InternalCaption
        {
            get { 
                return (string.IsNullOrEmpty(Title)) ? base.InternalCaption : Title;
            }
        }

		// The SD panel whose serialized panel element GetLayout uses as its template. Its default
		// value comes from GetDefaultValue.
		[NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set {  SetPropertyValue("LayoutObject", value); }
        }

        #region INodeGetDefaultValue Members

        // Only LayoutObject has a default, taken from the SDPanelDesignerSettings of the form
        // designer part. Any other property name throws instead of returning false, so callers
        // must ask only for LayoutObject.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;

                return true;
            }

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region IGetCommands Members
        // An iterator, so the six commands are created lazily, in this fixed order, each time the
        // sequence is enumerated.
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

        #region ISDRootNodeGenerator Members
        // The cache is cleared first so that lookups made during this run reload the panel's
        // current layouts from its KBObject. It is cleared again at the end so the snapshot does
        // not outlive the call.
        public string GetLayout()
        {
            this.ClearCurrentLayoutCache();

            // The template comes from the LayoutObject reference, not from this panel's own
            // KBObject. That is why a separate cache exists for the current layouts.
            XmlDocument layoutRoot = GetLayoutObjectXML(this.FormDesignerPart.Model);

            GarmeLin.WorkWithDevices.Objects.SDPanel sdPanel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
            sdPanel.SetPropertyValue("description", Title);

            // Each layout element is rewritten in place inside layoutRoot. Its size depends on its
            // own formClass or platform settings, so different layouts can receive different
            // markup.
            foreach (XmlNode layout in layoutRoot.SelectNodes("//layout"))
            {
                LayoutSize size = GetLayoutSizeFromLayout(layout);
                UpdateLayoutContent(layout, size);
            }

            StringBuilder updatedLayout = new StringBuilder();
            // InnerXml drops the synthetic detail wrapper added by GetLayoutObjectXML, so the
            // result is only the serialized panel content.
            updatedLayout.Append(layoutRoot.DocumentElement.InnerXml);

            // Grid data goes after the layout markup, once per grid node, in the order
            // GetGridNodes returns them.
            foreach (BaseGridNode grid in GetGridNodes())
                grid.AppendGridData(updatedLayout);

            this.ClearCurrentLayoutCache();

            return updatedLayout.ToString();
        }


        // The formClass attribute on the layout's first child table wins when it names one of the
        // four sizes. Otherwise the platform settings size is shifted one step down: Small gives
        // ExtraSmall, Medium gives Small, and Large gives Medium.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string platform;

            XmlAttribute formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"];
            platform = formClass != null ? formClass.Value : null;

            if (platform == "Small") return LayoutSize.Small;
            if (platform == "Medium") return LayoutSize.Medium;
            if (platform == "Large") return LayoutSize.Large;
            if (platform == "ExtraSmall") return LayoutSize.ExtraSmall;

            // Example: with no formClass and a platform size of "Large", this branch returns
            // LayoutSize.Medium. A null or unknown size falls through to ExtraSmall.
            platform = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

            if (platform == "Small") return LayoutSize.ExtraSmall;
            if (platform == "Medium") return LayoutSize.Small;
            if (platform == "Large") return LayoutSize.Medium;

            return LayoutSize.ExtraSmall;
        }

        // Order matters. CleanupEmptyRows runs last so that rows left empty by earlier steps, such
        // as removing the floating actions table or the controls definitions table, are caught.
        // Action bars come after content so the search button can join a toolbar that
        // GenerateActionBars has just added.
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
            // The compiled expression is only read back as a string for SelectSingleNode.
            XPathExpression mainContainerXPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode filterContainerTable = (XmlNode)layoutRoot.SelectSingleNode(mainContainerXPath.Expression);

            // A template without MainContainer cannot host dialogs, so generation stops with a
            // designer exception.
            if(filterContainerTable == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }

            // Only Filters nodes whose VisualizationMode is OnDemand produce dialogs. Other
            // filters are left to GenerateSDPanelContent through the child loop.
            foreach (FiltersNode filtersNode in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument newContent = new XmlDocument();
                newContent.LoadXml(filtersNode.GetLayout(s, layoutRoot));

                // ImportNode copies the parsed fragment into the layout's document, which is
                // required before any of its nodes can be appended there.
                XmlNode dialogLayout = filterContainerTable.OwnerDocument.ImportNode(newContent.DocumentElement, true);
                // Appending a node moves it out of its old parent, so this loop drains the
                // imported root. Its children land in MainContainer while the wrapper element
                // itself is dropped.
                while (dialogLayout.FirstChild != null)
                {
                    filterContainerTable.AppendChild(dialogLayout.FirstChild);
                }
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only Actions nodes rendered as a Toolbar are handled. Each one contributes its whole
            // root element, appended at the end of the layout.
            foreach (ActionsNode actionsNode in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string toolbarMarkup = actionsNode.GetLayout(s, layoutRoot);
                XmlDocument newToolbar = new XmlDocument();

                newToolbar.LoadXml(toolbarMarkup);

                XmlNode actionBarNode = layoutRoot.OwnerDocument.ImportNode(newToolbar.DocumentElement, true);

                layoutRoot.AppendChild(actionBarNode);
            }

            // Runs after the toolbars so that an actionBar they produced can receive the search
            // button.
            this.AppendSearchActionIfNecessary(layoutRoot, s);
        }

        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that needs a search action contributes a button, so several
            // searchable grids still yield one search button.
            BaseGridNode firstControlWithSearchActionLayout = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

            if (firstControlWithSearchActionLayout == null)
            {
                return;
            }

            // The first actionBar in document order under this layout is used. If there is none,
            // an empty one is created and appended.
            XmlNode actionBarNode = layoutRoot
                .SelectSingleNode("(.//actionBar)[1]");

            if (actionBarNode == null)
            {
                actionBarNode = (XmlNode)layoutRoot.OwnerDocument
                    .CreateNode(XmlNodeType.Element, "actionBar", null);

                layoutRoot.AppendChild(actionBarNode);
            }

            XmlDocument newAction = new XmlDocument();
            newAction.LoadXml(firstControlWithSearchActionLayout.GetSearchButtonLayout(layoutRoot, s));

            XmlNode newActionNode = (XmlNode)layoutRoot.OwnerDocument
                .ImportNode(newAction.DocumentElement, true);

            actionBarNode.AppendChild(newActionNode);
        }
        
        // A row is removed when its subtree holds nothing but row, cell and table elements, and
        // either holds no table or only tables with no controlName. Example: row > cell > table
        // without controlName is deleted. A row whose table has controlName MainContainer is kept.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> deletableRows = new List<XmlNode>();

            // The absolute path selects rows across the whole owner document, not only under
            // layoutRoot.
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // Any other element, such as a data or grid element, marks the row as real
                // content, so it is kept.
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                {
                    continue;
                }

                List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

                if (tables.Count() == 0)
                {
                    deletableRows.Add(row);
                    continue;
                }

                if (tables.All(table => table.Attributes["controlName"] == null))
                {
                    deletableRows.Add(row);
                    continue;
                }
            }

            // Removal happens after the scan so the node list being iterated is not altered
            // mid-loop.
            deletableRows.ForEach(deletableRow =>
            {
                deletableRow.ParentNode.RemoveChild(deletableRow);
            });
        }

        // Rebuilds ContentTable from the children of this node. Each child that implements
        // ISDLayoutGenerator and returns non-empty markup gets its own row and cell, in child
        // order. Any existing content of the table is discarded.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression contentContainerXPath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode contentNode = (XmlNode)layoutRoot.SelectSingleNode(contentContainerXPath.Expression);

            // ContentTable is required in every layout of the template. Without it the designer
            // exception stops the whole GetLayout call.
            if (contentNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder rows = new StringBuilder();

            foreach (BaseDesignerNode node in Children)
            {
                string newRow;

                if (!(node is ISDLayoutGenerator))
                    continue;

                newRow = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
                // Both null and empty markup are skipped, so such a child adds no empty row.
                if (newRow == null)
                    continue;

                if (!string.IsNullOrEmpty(newRow))
                {
                    rows.Append(SDLayoutHelper.BeginTableRow());

                    rows.Append(SDLayoutHelper.BeginTableCell());
                    rows.Append(newRow);
                    rows.Append(SDLayoutHelper.EndTableCell());

                    rows.Append(SDLayoutHelper.EndTableRow());
                }
            }

            contentNode.InnerXml = rows.ToString();
            // Row height fixes from the helper come first. The full-screen pass then overrides
            // rowHeight where a grid or embedded page needs the remaining space.
            SDLayoutHelper.FixRowHeightProperties(contentNode);
            UpdateRowStylePropertyForFullScreenItems(contentNode);
            
            this.ReplaceNode(contentContainerXPath, contentNode, layoutRoot);
        }

        // Does nothing when the template lacks FloatingActionsTable. With
        // GenerateLevel1ActionsInLayout set, the table is removed entirely. Otherwise its content
        // is replaced by one row per Level1 action that is not already in a toolbar.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            XmlNode floatingActionButtonTable;

            SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

            floatingActionButtonTable = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (floatingActionButtonTable == null)
            {
                return;
            }

            if (settings.GenerateLevel1ActionsInLayout)
            {
                var parent = floatingActionButtonTable.ParentNode;

                parent.RemoveChild(floatingActionButtonTable);
            }
            else
            {
                StringBuilder actionListingLayoutInfo = new StringBuilder();

                // The query selects only Action nodes with ButtonType Level1. An empty result
                // leaves the table with empty InnerXml, and CleanupEmptyRows may later drop its
                // row if the table has no controlName.
                IEnumerable<ActionNode> level1Actions = this.SelectElements("//Action[@ButtonType=\"Level1\"]").Select(n => n as ActionNode);

                foreach (var action in level1Actions)
                {
                    if (!action.IsIncludedInToolbar())
                    {
                        actionListingLayoutInfo.Append(SDLayoutHelper.BeginTableRow());
                        actionListingLayoutInfo.Append(SDLayoutHelper.BeginTableCell());
                        actionListingLayoutInfo.Append(action.GetLayoutForButtonAction(layoutRoot));
                        actionListingLayoutInfo.Append(SDLayoutHelper.EndTableCell());

                        actionListingLayoutInfo.Append(SDLayoutHelper.EndTableRow());
                    }
                }

                floatingActionButtonTable.InnerXml = actionListingLayoutInfo.ToString();
            }
        }

        // Removes the ControlsDefinitionsTable from the layout, if one is present.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlCandidatesRoot;

            controlCandidatesRoot = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            
            if (controlCandidatesRoot == null)
                return;

            var parent = controlCandidatesRoot.ParentNode;

            parent.RemoveChild(controlCandidatesRoot);
        }

        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();
            
            return this.UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        // Builds the value form used in data attributes: a variable named X becomes "&X", so it
        // can be compared directly with a data element's attribute value.
        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Returns true when the subtree holds a grid or a data element bound to an embedded page
        // variable. Only children of table elements receive a rowHeight; other elements just pass
        // the flag upward.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            if (node.Name == "grid")
            {
                return true;
            }
            if ( node.Name == "data" 
                 && node.Attributes != null
                 && node.Attributes["attribute"] != null
                 && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                    return true;
            }
            if(node.Name == "table")
            {

                /* array to store information that this table contains content that must be rendered in a new row */
                bool[] childNodeRowBreakStatus = new bool[node.ChildNodes.Count];  // children of container
                for (int f = 0; f < node.ChildNodes.Count; f++)
                {

                    XmlNode childNode = node.ChildNodes.Item(f);
                    childNodeRowBreakStatus[f] = this.UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
                    // A child that needs full height always gets "100%", replacing any existing
                    // rowHeight because Append swaps out an attribute with the same name. A child
                    // without rowHeight otherwise gets "pd". Example: children grid and cell give
                    // "100%" and "pd", and the table returns true.
                    if (childNode.Attributes["rowHeight"] == null || childNodeRowBreakStatus[f])
                    {
                        childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
                        childNode.Attributes["rowHeight"].Value = childNodeRowBreakStatus[f] ? "100%" : "pd";
                    }
                }
                return childNodeRowBreakStatus.Any(b => b);
            }

            bool containsFullScreenItems = false;
            // For other elements the OR covers every child, so each nested table still gets
            // processed even after a full-screen item is found.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                containsFullScreenItems |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
            }
            return containsFullScreenItems;
        }

        // Serializes the referenced layout object's panel element into a detail root. Both a
        // missing reference and a reference that does not resolve to an SD panel raise the same
        // not-found exception.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            XmlDocument xmlDocument;

            KBObjectReference layoutObjectRef = this.LayoutObject;

            if (layoutObjectRef == null) throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

            GarmeLin.WorkWithDevices.Objects.SDPanel patternInstance = layoutObjectRef.GetKBObject(kBModel) as GarmeLin.WorkWithDevices.Objects.SDPanel;

            if (patternInstance == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            
            xmlDocument = new XmlDocument();
            XmlElement detailElement = (XmlElement)xmlDocument.CreateElement("detail");

            patternInstance.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.FullDom);
            xmlDocument.AppendChild(detailElement);

            return xmlDocument;
        }

        // Snapshot of this panel's own current layouts. It stays null until LoadCurrentLayouts
        // fills it and returns to null whenever GetLayout clears it.
        XmlDocument currentLayouts = null;
       
        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }
        
        // Double-checked: the unlocked test skips the lock once the cache is filled, and the
        // second test inside the lock prevents a second build.
        private void LoadCurrentLayouts()
        {
            if (currentLayouts != null)
                return;

            lock (this)
            {
                if (currentLayouts == null)
                {
                    GarmeLin.WorkWithDevices.Objects.SDPanel patternInstance = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;

                    XmlDocument layouts = new XmlDocument();
                    XmlElement detailElement = (XmlElement)layouts.CreateElement("detail");

                    patternInstance.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.FullDom);
                    layouts.AppendChild(detailElement);

                    currentLayouts = layouts;
                }
            }
        }

        // Returns the first current layout whose Platform and Orientation attribute values equal
        // those of layoutToFind, or null when none matches. A missing attribute counts as null, so
        // it matches only another layout that also lacks that attribute.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            LoadCurrentLayouts();

            string targetPlatform = layoutToFind.Attributes["Platform"] != null ? layoutToFind.Attributes["Platform"].Value : null;
            string targetOrientation = layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value : null;

            foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
            {
                string platform =       layout.Attributes["Platform"] != null ? layout.Attributes["Platform"].Value : null;
                string orientation =    layout.Attributes["Orientation"] != null ? layout.Attributes["Orientation"].Value : null;

                if (platform == targetPlatform && orientation == targetOrientation)
                    return layout;
            }
            return null;
        }
        #endregion

        [BaseDesignerNodeMethodImplementer("ClientStart")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public string GenerateClientStartEvent()
        {
            StringBuilder method = new StringBuilder();

            // The whole ClientStart body is wrapped in one Composite block. This is why inherited
            // code is passed with removeCompositeMarker set.
            method.AppendLine("Composite");

            this.AppendDynamicLayoutStandardCode(method, "ClientStart", true);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");

            method.AppendLine(helper.GetUserSectionStart());

            method.AppendLine(helper.GetUserSectionEnd());

            method.AppendLine("EndComposite");

            return method.ToString();
        }

        // Returns empty text, so the UserStart event gets no generated body.
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        // Returns empty text, so the UserRefresh event gets no generated body.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Refresh")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public string GenerateRefreshEvent()
        {
            StringBuilder method = new StringBuilder();

            // Inherited layout code comes first, then the user section markers, then a call to the
            // UserRefresh event, so user code in that event runs after the generated part.
            AppendDynamicLayoutStandardCode(method, "Refresh", false);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");

            method.AppendLine(helper.GetUserSectionStart());
            method.AppendLine(helper.GetUserSectionEnd());

            method.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return method.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder method = new StringBuilder();

            // Same order as Refresh: inherited code, user section markers, then a Do of the
            // UserStart event.
            AppendDynamicLayoutStandardCode(method, "Start", false);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");

            method.AppendLine(helper.GetUserSectionStart());
            method.AppendLine(helper.GetUserSectionEnd());

            method.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return method.ToString();
        }

        // Returns null for every method definition.
        public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method definition.
        public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
        {
            return false;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode node in SelectElements(".//LayoutContent"))
            {
                if (!(node is LayoutContentNode))
                    continue;

                LayoutContentNode l = node as LayoutContentNode;

                string code = l.GetStandardMethodSource(eventId);

                // EndComposite is stripped before Composite. In the reverse order, "Composite"
                // would match inside "EndComposite" and leave a stray "End".
                if (removeCompositeMarker && !string.IsNullOrEmpty(code))
                {
                    code = Regex.Replace(code, "EndComposite", "", RegexOptions.IgnoreCase);
                    code = Regex.Replace(code, "Composite", "", RegexOptions.IgnoreCase);
                }

                if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(code.Trim()))
                {
                    sb.AppendLine();

                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", l.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(code);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", l.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        #region IVariablesGenerator Members

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            SDForm form = this;

            Jalnora.Genexus.Common.Variable variable;

            //"&ActivityList" -> TableCollection
            variable = new Jalnora.Genexus.Common.Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            //"&ActivityListItem" -> TableItem
            variable = new Jalnora.Genexus.Common.Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            IEnumerable<BaseGridNode> gridNodes = form.GetGridNodes();

            // Any single grid that requires paging variables is enough to add start and count once
            // for the whole form.
            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                //"&start" -> Integer
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.INT32;
                variable.Length = 10;
                yield return new FormVariable(variable, "start");

                //"&count" -> Integer
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.INT32;
                variable.Length = 10;
                yield return new FormVariable(variable, "count");
            }

            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                //Only if there is a grid that requires them. I can't attach a variable to a grid (it is non-visual),
                //that's why the need to attach all required variables to the form.

                //"&SearchText" -> Char(1000)
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.STRING;
                variable.Length = 1000;
                yield return new FormVariable(variable, "SearchText");

                //"&SearchField" -> Integer
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.INT32;
                variable.Length = 10;
                yield return new FormVariable(variable, "SearchField");
            }

            // A single conditional-confirm action anywhere in the tree adds all three confirm
            // variables.
            if (form.ContainsConfirmActions())
            {
                //"&ConfirmMessage" -> Char(100)
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.STRING;
                variable.Length = 100;
                yield return new FormVariable(variable, "ConfirmMessage");

                //"&ConfirmationRequired" -> Boolean
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "ConfirmationRequired");

                //"&ConfirmResponse" -> Boolean
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "ConfirmResponse");
            }
        }

        // True when at least one Action node has Confirm set to Conditional.
        private bool ContainsConfirmActions()
        {
            return Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(this.SelectElements("//Action[@Confirm=\"Conditional\"]")) == false;
        }

        #endregion

        // Matches both FreeStyleGrid and LayoutGrid nodes. The query is evaluated again on each
        // call, and each caller's enumeration repeats it.
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }

        // Replaces the first node under webPanelDocument that matches the expression with newNode.
        // The untyped parameters are cast directly, so they must be an XPathExpression, an XmlNode
        // and an XmlNode.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);

            nodeToReplace.ParentNode.ReplaceChild(newNode as XmlNode, nodeToReplace);
        }

        // Typed form of the replacement used by GenerateSDPanelContent. It locates the first match
        // under xmlNode and swaps newNode into the matched node's parent.
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

            nodeToReplace.ParentNode.ReplaceChild(newNode as XmlNode, nodeToReplace);
        }
    }
}
