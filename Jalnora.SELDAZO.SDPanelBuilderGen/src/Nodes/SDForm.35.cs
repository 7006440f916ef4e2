/*
 * Builds the layout XML and the event and variable definitions for a panel form designer node.
 * GetLayout serializes the panel named by LayoutObject into a "detail" document. It rewrites each
 * "layout" element in place: child node markup goes into ContentTable, on-demand filter dialogs
 * into MainContainer, and floating buttons, toolbars and the search button are added. The controls
 * definitions table and empty rows are then removed, and grid data is appended. The currentLayouts
 * cache holds this form's own panel XML for GetCurrentLayoutFromXML and is cleared at the start
 * and end of each GetLayout. The event generators wrap code inherited from LayoutContent nodes in
 * user section markers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.DynamicLayouts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Interfaces;
using Artech.Common.Controls;
using LanviRa.Resources;
using LanviRa.Utils;
using System.IO;
using Artech.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The variable names in these attributes match the second argument of the FormVariable objects
	// built in GetVariables. The methods marked User (UserStart, UserRefresh) have empty
	// generators, and the Start and Refresh generators end with a Do of them.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
		CaptionProperties = "Title")]

	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Visible, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Visible, "ConfirmMessage", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDefAttribute("SearchField", VariableVisibilityType_Enum.Visible, "SearchField", true)]
	[VariableDefAttribute("count", VariableVisibilityType_Enum.Visible, "count", true)]
	[VariableDefAttribute("OrderBy", VariableVisibilityType_Enum.Visible, "OrderedBy", true)]
	[VariableDefAttribute("SearchText", VariableVisibilityType_Enum.Visible, "SearchText", true)]
	[VariableDefAttribute("start", VariableVisibilityType_Enum.Visible, "start", true)]
	[VariableDefAttribute("ConfirmResponse", VariableVisibilityType_Enum.Visible, "ConfirmResponse", true)]

	[MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None,
		"Start", false)]
	[MethodDefAttribute("ClientStart", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None,
		"ClientStart", false)]
	[MethodDefAttribute("UserRefresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private,
		"'U_Refresh'", false)]
	[MethodDefAttribute("UserStart", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private,
		"'U_Start'", false)]
	[MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.System, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None,
		"Refresh", false)]

	/// <summary>
	/// Represents a WorkWithDevices's Panel Form.
	/// </summary>
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
        #region Fields

        // The XML of this form's own panel. Null means it is not loaded; LoadCurrentLayouts fills
        // it and ClearCurrentLayoutCache resets it.
        private XmlDocument currentLayouts;

        #endregion // Fields

        #region Properties

        #region InternalCaption

        /// <summary>
        /// Gets the node caption to display in the objects explorer.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // A null or empty Title falls back to the base caption, so a node without a title
                // still shows a name.
                if (String.IsNullOrEmpty(this.Title))
                    return base.InternalCaption;

                return this.Title;
            }
        }

        #endregion // InternalCaption

        #region Title

        /// <summary>
        /// Gets or sets the Title property.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        #endregion // Title

        #region LayoutObject

        /// <summary>
        /// Gets or sets the 'LayoutObject' property.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            get { return this.GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { this.SetPropertyValue("LayoutObject", value); }
        }

        #endregion // LayoutObject

        #endregion // Properties

        #region INodeGetDefaultValue

        // Only LayoutObject has a default, which is read from the designer part's
        // SDPanelDesignerSettings. Any other property name throws, and the message includes the
        // property name and this node's Path, so the method never returns false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                value = settings.LayoutObject;
                return true;
            }

            throw new SDPanelDesignerException(
                string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path)
            );
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// Gets the commands supported by this object.
        /// </summary>
        /// <returns>List of supported commands.</returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Yields the three grid commands and then the three attribute commands in this fixed
            // order, creating new instances on each enumeration.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();

            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        #endregion // IGetCommands Members

        #region ISDRootLayoutGenerator

        /// <summary>
        /// Gets the root layout XML string.
        /// </summary>
        /// <returns></returns>
        public string GetLayout()
        {
            // Clearing first ensures GetCurrentLayoutFromXML does not serve panel XML cached by an
            // earlier call.
            ClearCurrentLayoutCache();

            // The template comes from the LayoutObject reference, not from this form's own panel.
            // This throws if the reference is unset or does not resolve to an SDPanel.
            var sdPanelsLayoutRoot = this.GetLayoutObjectXML(this.FormDesignerPart.Model);

            SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
            // The form's Title is copied into the panel's description before any layout is
            // generated.
            panel.SetPropertyValue("description", this.Title);

            // Every "layout" element in the template is processed in document order, and each one
            // is sized and rewritten in place.
            var layouts = sdPanelsLayoutRoot.SelectNodes("//layout").GetEnumerator();
            try
            {
                while (layouts.MoveNext())
                {
                    XmlNode targetLayout = (XmlNode)layouts.Current;

                    LayoutSize layoutSize = GetLayoutSizeFromLayout(targetLayout);

                    this.UpdateLayoutContent(targetLayout, layoutSize);
                }
            }
            finally
            {
                // The enumerator is disposed only when it implements IDisposable, which matches
                // what a foreach loop would do.
                IDisposable disposable = layouts as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            StringBuilder xmlLayout = new StringBuilder();

            // Only the inner XML is kept, so the "detail" wrapper created by GetLayoutObjectXML is
            // not part of the result.
            xmlLayout.Append(sdPanelsLayoutRoot.DocumentElement.InnerXml);

            // Grid data is appended after all layout markup, once for each FreeStyleGrid or
            // LayoutGrid node.
            foreach (BaseGridNode grid in this.GetGridNodes())
            {
                grid.AppendGridData(xmlLayout);
            }

            // Clearing again keeps the cached panel XML from outliving this call.
            ClearCurrentLayoutCache();

            return xmlLayout.ToString();
        }

        // Expects the layout to have a direct "table" child with a formClass attribute. If
        // formClass is Small, Medium, Large or ExtraSmall, that size is used directly. Otherwise
        // the platform settings size is shifted one step down: Small gives ExtraSmall, Medium
        // gives Small, Large gives Medium, and anything else gives ExtraSmall. For example,
        // formClass "Custom" with a platform size of "Large" yields Medium.
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            var pageClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

            string layoutSize;

            if (pageClass == "Small")
            {
                return LayoutSize.Small;
            }
            else if (pageClass == "Medium")
            {
                return LayoutSize.Medium;
            }
            else if (pageClass == "Large")
            {
                return LayoutSize.Large;
            }
            else if (pageClass == "ExtraSmall")
            {
                return LayoutSize.ExtraSmall;
            }

            layoutSize = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

            if (layoutSize == "Small")
            {
                return LayoutSize.ExtraSmall;
            }
            else if (layoutSize == "Medium")
            {
                return LayoutSize.Small;
            }
            else if (layoutSize == "Large")
            {
                return LayoutSize.Medium;
            }
            else
            {
                return LayoutSize.ExtraSmall;
            }
        }

        // Order matters. ContentTable is filled before the dialogs and buttons are added. The
        // controls definitions table is removed before empty-row cleanup, so a row that held only
        // that table becomes empty and is removed in the same pass.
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
            // MainContainer is required, and a layout without one throws.
            XPathExpression dataNodeXPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode dataNode = layoutRoot.SelectSingleNode(dataNodeXPath.Expression);

            if (dataNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }

            // Each filters node in OnDemand mode returns a wrapped fragment. The fragment is
            // parsed, imported into the layout's document, and then only its children are moved
            // into MainContainer, so the wrapper element is discarded.
            foreach (FiltersNode filters in base.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument tempDoc = new XmlDocument();
                tempDoc.LoadXml(filters.GetLayout(s, layoutRoot));

                XmlNode dialogNode = dataNode.OwnerDocument.ImportNode(tempDoc.DocumentElement, true);

                // AppendChild moves the node out of dialogNode, so FirstChild advances on each
                // pass and the loop ends once the wrapper is empty.
                while (dialogNode.FirstChild != null)
                {
                    dataNode.AppendChild(dialogNode.FirstChild);
                }
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only direct children of type ActionsNode that render as a Toolbar are used. Each
            // one's layout is imported and appended as the last child of layoutRoot.
            IEnumerator<ActionsNode> toolbars = (from a in base.GetChildrenByType<ActionsNode>()
                                                 where a.Render == ActionsNode.ActionsRender_Enum.Toolbar
                                                 select a)
                                 .GetEnumerator();
            try
            {
                while (toolbars.MoveNext())
                {
                    string layout = ((ActionsNode)toolbars.Current).GetLayout(s, layoutRoot);

                    XmlNode toolbarLayout;
                    XmlDocument tempDoc = new XmlDocument();
                    tempDoc.LoadXml(layout);
                    toolbarLayout = layoutRoot.AppendChild(layoutRoot.OwnerDocument.ImportNode(tempDoc.DocumentElement, true));
                }
            }
            finally
            {
                if (toolbars != null)
                    toolbars.Dispose();
            }

            // The search action runs after the toolbars so that its button can go into an
            // actionBar that was just added.
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        // At most one search button is added, taken from the first grid that requires it. The
        // button goes into the first actionBar found under layoutRoot in document order. If there
        // is none, an empty actionBar is created at the end of layoutRoot, and the button becomes
        // that actionBar's last child.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode grid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());

            if (grid == null)
                return;

            XmlNode toolbarLayoutNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

            if (toolbarLayoutNode == null)
            {
                //No Toolbar at all -> Create one
                toolbarLayoutNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                layoutRoot.AppendChild(toolbarLayoutNode);
            }

            XmlDocument doc = new XmlDocument();

            doc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));

            toolbarLayoutNode.AppendChild(toolbarLayoutNode.OwnerDocument.ImportNode(doc.DocumentElement, true));
        }

        // A row is removed when it has no descendant elements other than row, cell or table, and
        // none of its nested tables has a controlName. The "//row" path is absolute, so each call
        // examines rows across the whole document, not only those under layoutRoot.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> emptyRows = new List<XmlNode>();

            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // Any other descendant element, such as data or grid, counts as content and keeps
                // the row.
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                {
                    continue;
                }

                List<XmlNode> deletableNodes = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

                // For example, row > cell > table (no controlName) > row > cell is collected,
                // while a row holding a table named "MainContainer" is kept.
                if (deletableNodes.Count() == 0 || deletableNodes.All(table => table.Attributes["controlName"] == null))
                {
                    emptyRows.Add(row);
                }
            }

            // Removal waits until the scan is finished, so the document is not changed while the
            // selected node list is being walked.
            emptyRows.ForEach(deletableRow =>
            {
                deletableRow.ParentNode.RemoveChild(deletableRow);
            });
        }

        // ContentTable is required. Each direct child that implements ISDLayoutGenerator
        // contributes its markup wrapped in its own row and cell, in child order, and null or
        // empty markup is skipped. Setting InnerXml replaces everything the template had inside
        // ContentTable. Row heights are then fixed and full-screen rows are marked.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression dataNodeXPath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode dataNode = layoutRoot.SelectSingleNode(dataNodeXPath.Expression);

            if (dataNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder dataSource = new StringBuilder();

            foreach (BaseDesignerNode node in this.Children)
            {
                string dataNodeSource;

                if (node is ISDLayoutGenerator)
                {
                    dataNodeSource = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
                }
                else
                {
                    continue;
                }

                if (string.IsNullOrEmpty(dataNodeSource))
                {
                    continue;
                }

                dataSource.Append(SDLayoutHelper.BeginTableRow());
                dataSource.Append(SDLayoutHelper.BeginTableCell());
                dataSource.Append(dataNodeSource);
                dataSource.Append(SDLayoutHelper.EndTableCell());
                dataSource.Append(SDLayoutHelper.EndTableRow());
            }

            dataNode.InnerXml = dataSource.ToString();
            SDLayoutHelper.FixRowHeightProperties(dataNode);
            UpdateRowStylePropertyForFullScreenItems(dataNode);
            this.ReplaceNode(dataNodeXPath, dataNode, layoutRoot);
        }

        // When settings place level 1 actions in the layout, the FloatingActionsTable is removed
        // and nothing is generated. Otherwise each Action with ButtonType Level1 that is not
        // included in a toolbar becomes a row and cell of button markup. That markup replaces the
        // table's content, which is left empty when no such action exists. Without the table, the
        // markup is built but not placed.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            XmlNode targetNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (targetNode != null)
                    targetNode.ParentNode.RemoveChild(targetNode);
                return;
            }

            StringBuilder dataSource = new StringBuilder();

            foreach (ActionNode action in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                if (action.IsIncludedInToolbar())
                {
                    continue;
                }

                dataSource.Append(SDLayoutHelper.BeginTableRow());
                dataSource.Append(SDLayoutHelper.BeginTableCell());
                dataSource.Append(action.GetLayoutForButtonAction(layoutRoot));
                dataSource.Append(SDLayoutHelper.EndTableCell());
                dataSource.Append(SDLayoutHelper.EndTableRow());
            }

            if (targetNode != null)
                targetNode.InnerXml = dataSource.ToString();
        }

        // Removes the first ControlsDefinitionsTable under layoutRoot, and does nothing if there
        // is none.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlDefinitionTable = ((XmlNode)layoutRoot)
                                            .SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            //Remove Controls Section
            if (controlDefinitionTable != null)
                controlDefinitionTable.ParentNode.RemoveChild(controlDefinitionTable);
        }

        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            // The names are a lazy query, so each Contains check during the recursion re-runs the
            // EmbeddedPage selection.
            var embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // An EmbeddedPage whose variable is named X yields "&X", the form compared against a
            // data element's attribute value.
            return base.SelectElements("//EmbeddedPage").Select((n) => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Returns true when the node is or contains a full-screen item: a grid, a data element
        // bound to an embedded page variable, or any tab. For a table, each child is set to
        // rowHeight "100%" if it contains such an item. A child without a rowHeight gets "pd", and
        // an existing rowHeight is kept on children with no full-screen item. For example, a row
        // with a grid and rowHeight "50%" becomes "100%", and a following row with no rowHeight
        // gets "pd".
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            if (node.Name == "grid")
            {
                return true;
            }

            if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }

            if (node.Name == "table")
            {
                bool[] containsFullScreenItem = new bool[node.ChildNodes.Count];

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode currChildNode = node.ChildNodes.Item(i);

                    containsFullScreenItem[i] = UpdateRowStylePropertyForFullScreenItems(currChildNode, embeddedPagesVariableNames);

                    if (currChildNode.Attributes["rowHeight"] == null || containsFullScreenItem[i])
                    {
                        // rowHeight attribute for row 
                        currChildNode.Attributes.Append(currChildNode.OwnerDocument.CreateAttribute("rowHeight"));
                        currChildNode.Attributes["rowHeight"].Value = containsFullScreenItem[i] ? "100%" : "pd";
                    }
                }

                // A table with no children yields an empty array and so returns false.
                return containsFullScreenItem.Any(b => b);
            }

            bool foundInChildren = false;

            if (node.Name == "tab")
            {
                // A tab always reports a full-screen item, but its children are still visited so
                // that nested tables get their row heights updated.
                foundInChildren = true;
            }

            foreach (var currChildNode in node.ChildNodes.OfType<XmlNode>())
            {
                // The |= operator does not short-circuit, so every child is visited and updated
                // even after a match is found.
                foundInChildren |= this.UpdateRowStylePropertyForFullScreenItems(currChildNode, embeddedPagesVariableNames);
            }

            return foundInChildren;
        }

        // A null reference and a reference that does not resolve to an SDPanel in the given model
        // both throw the same message. The panel element is serialized under a new "detail" root.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            var layout = this.LayoutObject;

            if (layout == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            var layoutObject = layout.GetKBObject(kBModel) as SDPanel;
            if (layoutObject == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.CreateElement("detail");
            layoutObject.PatternPart.PanelElement.ToXml(root, SerializationFormat.Netsize);
            doc.AppendChild(root);

            return doc;
        }

        private void ClearCurrentLayoutCache()
        {
            this.currentLayouts = null;
        }

        // Builds from this form's own KB object, not from LayoutObject. The second null check
        // inside the lock on this instance lets only one caller build the document when several
        // see it unset.
        private void LoadCurrentLayouts()
        {
            SDForm targetNode = this;

            if (this.currentLayouts == null)
            {
                lock (targetNode)
                {
                    if (this.currentLayouts == null)
                    {
                        var layoutObject = this.FormDesignerPart.KBObject as SDPanel;
                        XmlDocument doc = new XmlDocument();
                        var root = (XmlElement)doc.CreateElement("detail");
                        layoutObject.PatternPart.PanelElement.ToXml(root, SerializationFormat.Netsize);
                        doc.AppendChild(root);
                        this.currentLayouts = doc;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current layout with the same platform and orientation as the given layout.
        /// </summary>
        /// <returns></returns>
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            // Returns the first cached layout whose Platform and Orientation attributes both
            // match, or null if none does. A missing attribute compares as null, so two layouts
            // that both lack Orientation match on it. If this is called outside GetLayout, the
            // loaded cache stays until the next GetLayout clears it.
            this.LoadCurrentLayouts();
            string targetPlaform = layoutToFind.Attributes["Platform"]?.Value;
            string targetOrientation = layoutToFind.Attributes["Orientation"]?.Value;

            foreach (var layout in this.currentLayouts.SelectNodes("//layout"))
            {
                XmlNode node = (XmlNode)layout;
                var foundPlaform = node.Attributes["Platform"]?.Value;
                var foundOrientation = node.Attributes["Orientation"]?.Value;

                if (foundPlaform == targetPlaform && foundOrientation == targetOrientation)
                {
                    return node;
                }
            }

            return null;
        }

        #endregion // ISDLayoutGenerator

        #region IMethodsGenerator

        // Produces a single Composite ... EndComposite block. Inherited code has its own markers
        // stripped so that it all sits inside this one pair, followed by empty user section
        // markers.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Composite");

            this.AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

            UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("ClientStart");

            sb.AppendLine(umgh.GetUserSectionStart());

            sb.AppendLine(umgh.GetUserSectionEnd());

            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        // Returns empty source. Start calls this event through Do.
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        // Returns empty source. Refresh calls this event through Do.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        #endregion

        // Emits inherited Refresh code, then empty user section markers, then a Do of the
        // UserRefresh event, with no Composite wrapper.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();

            this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);

            UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("Refresh");

            sb.AppendLine(umgh.GetUserSectionStart());

            sb.AppendLine(umgh.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        // Same shape as Refresh, using the Start code and ending with a Do of the UserStart event.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            this.AppendDynamicLayoutStandardCode(sb, "Start", false);

            UserMethodGeneratorHelper umgh = new UserMethodGeneratorHelper("Start");

            sb.AppendLine(umgh.GetUserSectionStart());

            sb.AppendLine(umgh.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return sb.ToString();
        }

        #region IMethodsGenerator

        // No method defined on this node receives a parameter list.
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are never kept for any method.
        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }

        #endregion // IMethodsGenerator

        #region Private

        // For each LayoutContent element below this node that is a LayoutContentNode, fetches its
        // standard source for eventId. Each non-blank source is appended between start and end
        // comment lines naming its dynamic layout, preceded by a blank line.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode node in base.SelectElements(".//LayoutContent"))
            {
                LayoutContentNode content;

                content = node as LayoutContentNode;

                if (content == null)
                {
                    continue;
                }

                string source = content.GetStandardMethodSource(eventId);

                if (removeCompositeMarker && !string.IsNullOrEmpty(source))
                {
                    // EndComposite is removed first; removing "Composite" first would leave "End"
                    // behind. For example, "Composite x EndComposite" becomes "Composite x " and
                    // then " x ". The match ignores case and also strips these words when they
                    // appear inside longer words.
                    source = Regex.Replace(source, "EndComposite", "", RegexOptions.IgnoreCase);
                    source = Regex.Replace(source, "Composite", "", RegexOptions.IgnoreCase);
                }

                // Source that is blank after stripping is skipped, so no empty marker block is
                // written.
                if (string.IsNullOrWhiteSpace(source))
                {
                    continue;
                }

                sb.AppendLine();

                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));

                sb.AppendLine(source);

                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.DynamicLayout.GetName(this.FormDesignerPart.Model)));
            }
        }

        #endregion Private

        #region IVariablesGenerator Members

        // Lazily yields ActivityList and ActivityListItem every time. It adds numeric start and
        // count (length 10) if any grid needs paging. It adds SearchText (varchar 1000) and
        // numeric SearchField (length 10) if any grid needs search. It adds ConfirmMessage
        // (varchar 100) plus the boolean ConfirmationRequired and ConfirmResponse when an action
        // has a conditional confirm.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable varActiviyList = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList", varActiviyList);
            yield return new FormVariable(varActiviyList, "ActivityList");


            Variable varActiviyListItem = new Variable(varPart);
            // The item type is named through its parent type, as
            // "SELDAZOActivityList.SELDAZOActivityListItem".
            DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", varActiviyListItem);
            yield return new FormVariable(varActiviyListItem, "ActivityListItem");


            // gridNodes is a lazy query, so each Any call below re-selects the grid nodes.
            IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

            if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
            {
                Variable varStart = new Variable(varPart);
                varStart.Type = eDBType.NUMERIC;
                varStart.Length = 10;
                yield return new FormVariable(varStart, "start");

                Variable varCount = new Variable(varPart);
                varCount.Type = eDBType.NUMERIC;
                varCount.Length = 10;
                yield return new FormVariable(varCount, "count");
            }

            if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
            {
                Variable varSearchText = new Variable(varPart);
                varSearchText.Type = eDBType.VARCHAR;
                varSearchText.Length = 1000;
                yield return new FormVariable(varSearchText, "SearchText");

                Variable varSearchField = new Variable(varPart);
                varSearchField.Type = eDBType.NUMERIC;
                varSearchField.Length = 10;
                yield return new FormVariable(varSearchField, "SearchField");
            }

            if (ContainsConfirmActions())
            {
                Variable varConfirmMessage = new Variable(varPart);
                varConfirmMessage.Type = eDBType.VARCHAR;
                varConfirmMessage.Length = 100;
                yield return new FormVariable(varConfirmMessage, "ConfirmMessage");

                Variable varConfirmationRequired = new Variable(varPart);
                varConfirmationRequired.Type = eDBType.Boolean;
                yield return new FormVariable(varConfirmationRequired, "ConfirmationRequired");

                Variable varConfirmResponse = new Variable(varPart);
                varConfirmResponse.Type = eDBType.Boolean;
                yield return new FormVariable(varConfirmResponse, "ConfirmResponse");
            }
        }

        #endregion

        #region Helpers

        private bool ContainsConfirmActions()
        {
            // True when at least one Action anywhere has Confirm set to "Conditional".
            return !base.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Both grid kinds are selected from anywhere in the tree and cast with "as" to
            // BaseGridNode.
            return base.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        #endregion

        #region IGetHelpPageId

        public override int GetHelpPageId()
        {
            return 20913;
        }

        // Replaces the first node under webPanelDocument that matches the expression. If nothing
        // matches, oldNode is null and the call throws, so the node must exist.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode oldNode = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            oldNode.ParentNode.ReplaceChild((XmlNode)newNode, oldNode);
        }

        // Typed form of the static overload, used by GenerateSDPanelContent; it has the same
        // requirement that the expression matches a node.
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode oldNode = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            oldNode.ParentNode.ReplaceChild(newNode, oldNode);
        }

        #endregion
    }
}
