/*
 * Builds the SD panel designer root node's output: the panel's layout XML, the source of its
 * Start, ClientStart and Refresh events, and the variables those need. GetLayout loads a template
 * from the referenced layout object. For each layout element it picks a size, fills ContentTable
 * with the children's layouts, adds on-demand filter dialogs to MainContainer, fills or removes
 * FloatingActionsTable, appends toolbars and a search action, removes ControlsDefinitionsTable and
 * empty rows, and finally appends each grid's data. A lazily built snapshot of the panel's own
 * layouts, held in currentLayouts, serves GetCurrentLayoutFromXML and is cleared at the start and
 * end of every GetLayout call. Event generators combine code inherited from LayoutContent nodes
 * with empty user sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each MethodDef here is paired by name with a BaseDesignerNodeMethodImplementer method below,
    // and the VariableDef names match the names GetVariables yields for the variables it produces.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("SearchField", VariableVisibilityType_Enum.Protected, "SearchField", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Protected, "ConfirmResponse", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
    [VariableDef("count", VariableVisibilityType_Enum.Protected, "count", true)]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.Protected, "OrderedBy", true)]

    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ClientStart", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]

    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableConditionalConfirm", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.Protected, "SearchText", true)]
    [VariableDef("start", VariableVisibilityType_Enum.Protected, "start", true)]
    [MethodDef("UserStart", MethodType_Enum.Parameterless, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
    [MethodDef("UserRefresh", MethodType_Enum.Parameterless, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]

    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        #region NODE PROPERTIES

        // A null or empty Title falls back to the base caption, so an untitled panel still shows a
        // caption.
        public override string InternalCaption
        {
            get
            {
                return (String.IsNullOrEmpty(Title) ? base.InternalCaption : Title);
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [NodePropertyDefinition()]
        public string Title
        {
            // Stored in the node's property bag under "Title"; GetLayout also copies it into the
            // SDPanel's "description" property.
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Must resolve to an SDPanel; when unset, its default comes from GetDefaultValue through
        // the "OnParentChange" resolver.
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }

        #endregion

        /// <summary>
        /// Provides de default value to the layout property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="properties">Property container</param>
        /// <returns>true if the property has a default value; otherwise, false</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // LayoutObject is the only property with a default, read from the designer settings;
            // any other name throws SDPanelDesignerException carrying the property name and this
            // node's path.
            if (propertyName == "LayoutObject")
            {
                value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #region IGetCommands

        // Iterator method, so each enumeration creates six new command instances in this fixed
        // order.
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
        /// <summary>
        /// Returns the SD Layout Code that represents this node.
        /// </summary>
        public string GetLayout()
        {
            // Runs the whole generation pipeline on a fresh copy of the template and returns it as
            // a string.
            XmlDocument xDoc = null; 

            // Forces GetCurrentLayoutFromXML, which child generators may call during this run, to
            // rebuild its snapshot from the panel's current state instead of reusing one from an
            // earlier call.
            ClearCurrentLayoutCache();

            //load the original layout
            xDoc = GetLayoutObjectXML(this.FormDesignerPart.Model);

            (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

            //update each layout with the generated content
            foreach( XmlNode layoutNode in xDoc.SelectNodes("//layout"))
            {
                // Each layout element in the template is sized from its own table and then
                // rewritten in place inside xDoc.
                LayoutSize layoutSize = this.GetLayoutSizeFromLayout(layoutNode);
                UpdateLayoutContent(layoutNode, layoutSize);
            }

            // Taking InnerXml drops the "detail" wrapper added by GetLayoutObjectXML, so the
            // result is the layout elements followed by the data each grid appends.
            StringBuilder layout = new StringBuilder();
            layout.Append(xDoc.DocumentElement.InnerXml);

            foreach (BaseGridNode g in this.GetGridNodes())
                g.AppendGridData(layout);

            // Cleared again so the snapshot is not kept after generation ends.
            ClearCurrentLayoutCache();
            return layout.ToString();
        }

        /// <summary>
        /// Gets the size for which the layout was designed by looking at the 'formClass' of its table,
        /// falling back to the platform settings.
        /// </summary>
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            // Precondition: the layout needs a direct "table" child with a formClass attribute,
            // since both lookups are dereferenced without a null check.
            string formClass;
            formClass = (String)layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            // Exact, case-sensitive matches map to the size of the same name.
            if (formClass == "ExtraSmall")
                return LayoutSize.ExtraSmall;
            if (formClass == "Small")
                return LayoutSize.Small;
            else if (formClass == "Medium")
                return LayoutSize.Medium;
            else if (formClass == "Large")
                return LayoutSize.Large;

            //if format class was not recognized, then look at the platform settings
            formClass = (String)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
            // The platform size maps one step smaller: Small to ExtraSmall, Medium to Small, Large
            // to Medium. For example, formClass "Custom" with platform size "Large" yields Medium;
            // any other value yields ExtraSmall.
            if (formClass == "Small")
                return LayoutSize.ExtraSmall;
            else if (formClass == "Medium")
                return LayoutSize.Small;
            else if (formClass == "Large")
                return LayoutSize.Medium;
            //if nothing else has been set to then fallback to extra small.
            else
                return LayoutSize.ExtraSmall;
        }

        /// <summary>
        /// Replaces the template generated layout with various nodes from the design time
        /// </summary>
        /// <param name="layoutRoot"></param>
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            // The order matters: the content and dialogs need their placeholder tables present,
            // and CleanupEmptyRows runs last so that rows left empty by removing
            // ControlsDefinitionsTable are also dropped.
            GenerateSDPanelContent(layoutRoot, s);
            GenerateDialogs(layoutRoot, s);
            GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            CleanupEmptyRows(layoutRoot);
        }

        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression xpath;

            // Only the expression string is used, both here and for the lookup.
            xpath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            // Every layout must contain MainContainer, even when there are no on-demand filters;
            // otherwise generation stops with an exception.
            XmlNode mainContainerNode = (XmlNode)layoutRoot.SelectSingleNode(xpath.Expression);
            if (mainContainerNode != null)
            {
                // Each filter layout is parsed and imported. Its children are then moved one by
                // one into MainContainer, because AppendChild detaches each one and advances
                // FirstChild. The wrapping root element itself is discarded.
                foreach (FiltersNode filters in base.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
                {
                    XmlDocument filtersDoc = new XmlDocument();
                    filtersDoc.LoadXml(filters.GetLayout(s, layoutRoot));
                    XmlNode filtersImportNode = mainContainerNode.OwnerDocument.ImportNode(filtersDoc.DocumentElement, true);
                    while (filtersImportNode.FirstChild != null)
                        mainContainerNode.AppendChild(filtersImportNode.FirstChild);
                }
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }
        }

        // Only ActionsNode children rendered as Toolbar are handled here; each one's whole root
        // element is appended at the end of the layout.
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Uses direct children of this node only, not a document-wide selection like the one
            // used for filters.
            foreach (ActionsNode actions in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                String xml = actions.GetLayout(s,layoutRoot);
                XmlDocument actionDoc = new XmlDocument();
                actionDoc.LoadXml(xml);
                XmlNode actionBarImportNode = layoutRoot.OwnerDocument.ImportNode(actionDoc.DocumentElement, true);
                layoutRoot.AppendChild(actionBarImportNode);
            }

            // Runs after the toolbars so the search button can land in an actionBar just appended
            // by them.
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that requires a search action contributes a button, even if
            // several do.
            BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (grid == null)
                return;

            // Targets the first actionBar anywhere under this layout; if there is none, an empty
            // one is created at the end of the layout.
            XmlNode actionbarNode = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
            if (actionbarNode == null)
            {
                actionbarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                layoutRoot.AppendChild(actionbarNode);
            }
            XmlDocument actionDoc = new XmlDocument();
            // The grid's search button markup is parsed, imported and appended as the last child
            // of that actionBar.
            actionDoc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
            XmlNode actionBarImportNode = layoutRoot.OwnerDocument.ImportNode(actionDoc.DocumentElement, true);
            actionbarNode.AppendChild(actionBarImportNode);
        }

        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            // Collects the rows to delete; removal is deferred until the scan is done so the node
            // list being iterated is not changed.
            List<XmlNode> noneMandatoryActionBars = new List<XmlNode>();

            // The path is absolute, so rows are selected from the whole owner document, not just
            // from this layout element.
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                //if there's no "real" content delete the row
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                    continue;

                // A row whose descendants are only rows, cells and tables is deleted when it has
                // no tables or none of its tables has a controlName. For example, a row holding
                // only an empty cell goes, while one holding an empty table with controlName="X"
                // stays.
                List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                if (tables.Count() == 0 || tables.All(table => table.Attributes["controlName"] == null))
                {
                    noneMandatoryActionBars.Add(row);
                }
            }

            // If an outer row and a nested row both qualify, removing the nested one afterwards
            // still works because it keeps its parent inside the detached subtree.
            noneMandatoryActionBars.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression xpath;
            XmlNode nodeToReplace;

            // Every layout must contain ContentTable, which is the placeholder for the panel's
            // child content.
            xpath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            nodeToReplace = (XmlNode)layoutRoot.SelectSingleNode(xpath.Expression);
            
            if (nodeToReplace != null)
            {
                StringBuilder generatedContent = new StringBuilder();
                // Children are visited in order. Each ISDLayoutGenerator child with non-empty
                // output gets its own row and cell; other children and empty output add nothing.
                foreach (BaseDesignerNode n in this.Children)
                {
                    String nodeContent = null;
                    ISDLayoutGenerator lineGen = n as ISDLayoutGenerator;
                    if (lineGen != null)
                    {
                        nodeContent = lineGen.GetLayout(s, layoutRoot);
                    }

                    if (!String.IsNullOrEmpty(nodeContent))
                    {
                        generatedContent.Append(SDLayoutHelper.BeginTableRow());
                        generatedContent.Append(SDLayoutHelper.BeginTableCell());
                        generatedContent.Append(nodeContent);
                        generatedContent.Append(SDLayoutHelper.EndTableCell());
                        generatedContent.Append(SDLayoutHelper.EndTableRow());
                    }
                }
                // Setting InnerXml parses the concatenated markup, so every child's output must be
                // well-formed XML.
                nodeToReplace.InnerXml = generatedContent.ToString();
                // Row heights are normalized first; the full-screen pass then sets the rows that
                // hold grids or embedded pages to "100%".
                SDLayoutHelper.FixRowHeightProperties(nodeToReplace);
                UpdateRowStylePropertyForFullScreenItems(nodeToReplace);
                this.ReplaceNode(xpath, nodeToReplace, layoutRoot);
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }
        }

        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            // The level-1 actions setting decides whether FloatingActionsTable is filled or
            // removed.
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode nodeToReplace = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            // When level-1 actions are not generated in the layout, they go into
            // FloatingActionsTable; actions already included in a toolbar are skipped. When the
            // table is absent from the template, the generated content is not placed anywhere.
            if (!settings.GenerateLevel1ActionsInLayout)
            {
                StringBuilder generatedContent = new StringBuilder();
                // Level-1 Action nodes are selected across the whole designer tree, not just among
                // direct children.
                foreach (ActionNode n in base.SelectElements("//Action[@ButtonType=\"Level1\"]"))
                {
                    if (n.IsIncludedInToolbar())
                    {
                        continue;
                    }
                    generatedContent.Append(SDLayoutHelper.BeginTableRow());
                    generatedContent.Append(SDLayoutHelper.BeginTableCell());
                    generatedContent.Append(n.GetLayoutForButtonAction(layoutRoot));
                    generatedContent.Append(SDLayoutHelper.EndTableCell());
                    generatedContent.Append(SDLayoutHelper.EndTableRow());
                }
                if (nodeToReplace != null)
                    nodeToReplace.InnerXml = generatedContent.ToString();
            }
            else if (nodeToReplace != null)
            {
                //If the level 1 actions are generated in the layout
                nodeToReplace.ParentNode.RemoveChild(nodeToReplace);
            }
        }

        /// <summary>
        /// Removes the table in the layout form the root layout.
        /// </summary>
        /// <param name="layoutRoot"></param>
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            // The parameter is typed object and cast; only the first ControlsDefinitionsTable
            // within this layout is removed.
            XmlNode nodeToReplace = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

            if (nodeToReplace != null)
            {
                nodeToReplace.ParentNode.RemoveChild(nodeToReplace);
            }
        }

        // The return value reports whether any full-screen item was found beneath node;
        // GenerateSDPanelContent ignores it.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // Builds names as "&" plus each EmbeddedPage's variable name to match the "attribute"
            // values of data elements. Select is deferred, so every Contains call reruns this
            // projection.
            return
                this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            // A grid is full-screen, and so is a data element bound to an embedded page variable.
            // A table sets rowHeight on its children, and any other node is full-screen when one
            // of its descendants is.
            bool isFullScreen = false;
            if (node.Name == "grid")
            {
                isFullScreen = true;
            }
            else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                isFullScreen = true;
            }
            else if (node.Name == "table")
            {
                // Holds one flag per child of the table, all evaluated before the table reports
                // its result.
                bool[] isChildFullScreen = new bool[node.ChildNodes.Count];

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode child = node.ChildNodes.Item(i);
                    isChildFullScreen[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);

                    // A full-screen child always gets "100%", because appending an attribute with
                    // an existing name replaces it. A child without a rowHeight gets "pd", and a
                    // non-full-screen child keeps its existing height. For example, rows A
                    // (holding a grid) and B (rowHeight="50") end as "100%" and "50".
                    if (child.Attributes["rowHeight"] == null || isChildFullScreen[i])
                    {
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = isChildFullScreen[i] ? "100%" : "pd";
                    }
                }

                // Reporting true upward lets the row and cell holding a nested table also be
                // stretched by the enclosing table.
                return isChildFullScreen.Any(b => b);
            }
            else
            {
                // Rows, cells and other elements only pass along whether something below them is
                // full-screen.
                foreach (XmlNode child in node.ChildNodes)
                {
                    isFullScreen |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
                }
            }

            return isFullScreen;
        }



        /// <summary>
        /// Gets the root node for the Dynamic Layout attribute described in the pattern configuration.
        /// </summary>
        /// <param name="kBModel"></param>
        /// <returns></returns>
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            // A missing reference and a reference that does not resolve to an SDPanel both throw
            // the same "layout object not found" exception.
            KBObjectReference layoutObjRef = this.LayoutObject;

            if (layoutObjRef == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            SDPanel layoutObj = layoutObjRef.GetKBObject(kBModel) as SDPanel;

            if (layoutObj == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }

            XmlDocument layoutDoc = new XmlDocument();
            // The panel element is serialized in web format under a "detail" root, which GetLayout
            // later strips by taking InnerXml.
            XmlElement layoutElem = (XmlElement)layoutDoc.CreateElement("detail");
            layoutObj.PatternPart.PanelElement.ToXml(layoutElem, SerializationFormat.Web); 
            layoutDoc.AppendChild(layoutElem);
            return layoutDoc;
        }

        // caches the layouts to avoid build o a new document for each 
        // control that needs to be genereated

        private void ClearCurrentLayoutCache()
        {
            // Setting it to null makes the next LoadCurrentLayouts call rebuild the snapshot.
            currentLayouts = null;
        }

        private void LoadCurrentLayouts()
        {
            // Double-checked locking on this node, so concurrent callers build the snapshot at
            // most once.
            if (currentLayouts == null)
            {
                lock (this)
                {
                    if (currentLayouts == null)
                    {
                        // Unlike GetLayoutObjectXML, this serializes the panel being edited, not
                        // the LayoutObject template, and it assumes KBObject is an SDPanel.
                        SDPanel p = this.FormDesignerPart.KBObject as SDPanel;
                        XmlDocument layouts = new XmlDocument();
                        XmlElement layoutElem = (XmlElement)layouts.CreateElement("detail");
                        p.PatternPart.PanelElement.ToXml(layoutElem, SerializationFormat.Web); 
                        layouts.AppendChild(layoutElem);
                        currentLayouts = layouts;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the layout that belongs to the orientation and platform of layoutToFind
        /// </summary>
        /// <param name="layoutToFind">An XML node containing information about 'Platform' and 'Orientation' of a layout.</param>
        /// <returns>
        /// The matching layout node. If no layout is found then returns null.
        /// </returns>
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            // Returns the first layout in document order whose Platform and Orientation both equal
            // those of layoutToFind. A missing attribute counts as null and only matches a layout
            // also missing it, so Platform="P" without Orientation does not match Platform="P"
            // Orientation="Portrait".
            LoadCurrentLayouts();
            XmlNode result = null;

            String nodePlatform, nodeOrientation;

            //get the platform and orientation for the node in question
            if (layoutToFind.Attributes["Platform"] != null)
                nodePlatform = layoutToFind.Attributes["Platform"] != null ? (String)layoutToFind.Attributes["Platform"].Value : null;
            else
                nodePlatform = null;

            if (layoutToFind.Attributes["Orientation"] != null)
                nodeOrientation = layoutToFind.Attributes["Orientation"] != null ? (String)layoutToFind.Attributes["Orientation"].Value : null;
            else
                nodeOrientation = null;

            //look at all the nodes
            foreach (XmlNode layoutNode in currentLayouts.SelectNodes("//layout"))
            {
                String layoutPlatform, layoutOrentation;

                if (layoutNode.Attributes["Platform"] != null)
                    layoutPlatform = layoutNode.Attributes["Platform"] != null ? (String)layoutNode.Attributes["Platform"].Value : null;
                else
                    layoutPlatform = null;

                if (layoutNode.Attributes["Orientation"] != null)
                    layoutOrentation = layoutNode.Attributes["Orientation"] != null ? (String)layoutNode.Attributes["Orientation"].Value : null;
                else
                    layoutOrentation = null;

                // String == compares values, and two nulls are equal, which is what lets
                // attributes missing on both sides match.
                if (layoutPlatform == nodePlatform && layoutOrentation == nodeOrientation)
                {
                    result = layoutNode;
                    break;
                }
            }

            return result;
        }

        #endregion


        #region GENERATION

        // Wraps the inherited ClientStart code and an empty user section in a single Composite ...
        // EndComposite block.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = null;
            // start a controlled region for the user code
            UserMethodGeneratorHelper userStart = new UserMethodGeneratorHelper("ClientStart");

            sb = new StringBuilder();
            sb.AppendLine("Composite");
            // Passing true strips the Composite markers from the inherited code so they don't nest
            // inside this block.
            this.AppendDynamicLayoutStandardCode(sb, "ClientStart",true);
            sb.AppendLine(userStart.GetUserSectionStart());
            sb.AppendLine(userStart.GetUserSectionEnd());
            sb.AppendLine("EndComposite");
            return sb.ToString();
        }

        // Generated empty; the Start event invokes it through a Do statement.
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        // Generated empty; the Refresh event invokes it through a Do statement.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = null;
            sb = new StringBuilder();
            // Inherited layout code comes first, then the user section, and then a call to the
            // UserRefresh subroutine under its generated event name.
            this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);
            // start a controlled region for the user code
            UserMethodGeneratorHelper userStart = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(userStart.GetUserSectionStart());
            sb.AppendLine(userStart.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = null;
            sb = new StringBuilder();
            // Same structure as Refresh: inherited code, then the user section, then a call to
            // UserStart.
            this.AppendDynamicLayoutStandardCode(sb, "Start", false);
            // start a controlled region for the user code
            UserMethodGeneratorHelper userStart = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(userStart.GetUserSectionStart());
            sb.AppendLine(userStart.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("UserStart"));
            return sb.ToString();
        }

        // None of the generated methods declare parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters typed by the user on these methods are not preserved.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion /*GENERATION*/

        // Gathers the standard source for eventId from each LayoutContentNode found under this
        // node, in selection order.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, String eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode n in base.SelectElements(".//LayoutContent"))
            {
                if (n is LayoutContentNode)
                {
                    LayoutContentNode node = (LayoutContentNode)n;
                    String methodSrc = (String)node.GetStandardMethodSource(eventId);
                    if (removeCompositeMarker)
                    {
                        if (!String.IsNullOrEmpty(methodSrc))
                        {
                            // EndComposite is removed before Composite, because removing Composite
                            // first would leave a stray "End" behind. For example, "Composite X
                            // EndComposite" becomes " X ". Matching ignores case.
                            methodSrc = Regex.Replace(methodSrc, "EndComposite", "", RegexOptions.IgnoreCase);
                            methodSrc = Regex.Replace(methodSrc, "Composite", "", RegexOptions.IgnoreCase);
                        }
                    }

                    // Whitespace-only source is skipped. Otherwise the source is framed by
                    // comments naming the layout it was inherited from.
                    if (!String.IsNullOrEmpty(methodSrc) && !String.IsNullOrEmpty(methodSrc.Trim()))
                    {
                        sb.AppendLine();
                        sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", node.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                        sb.AppendLine(methodSrc);
                        sb.AppendLine(string.Format("//- Code inherited form layout {0} end", node.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    }
                }
            }
        }


        #region VARIABLES

        // ActivityList and ActivityListItem are always yielded. The paging, search and
        // confirmation variables are added only when a grid or action needs them.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var;

            var = new Variable(varPart);
            // The type is parsed from its name in the model, and the item variable uses the dotted
            // member path.
            DataType.ParseInto(varPart.Model, "K2BActivityList", var);
            yield return new FormVariable(var, "ActivityList");

            var = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", var);
            yield return new FormVariable(var, "ActivityListItem");

            // GetGridNodes is lazy, so the designer tree is queried again for each Any call.
            IEnumerable<BaseGridNode> grids = this.GetGridNodes();

            if (grids.Any(grid => grid.RequiresPagingVariables()))
            {
                var = new Variable(varPart);
                // Both paging counters are numeric with length 10.
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "start");

                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "count");
            }

            if (grids.Any(grid => grid.RequiresSearchVariables()))
            {
                var = new Variable(varPart);
                // The search text holds up to 1000 characters; the numeric SearchField is declared
                // alongside it.
                var.Type = eDBType.VARCHAR;
                var.Length = 1000;
                yield return new FormVariable(var, "SearchText");

                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                var.Length = 10;
                yield return new FormVariable(var, "SearchField");
            }

            // Yielded only when some Action has Confirm="Conditional", matching the
            // TableConditionalConfirm control declared on the class.
            if (this.ContainsConfirmActions())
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

        private bool ContainsConfirmActions()
        {
            // True when the selection of actions with Confirm="Conditional" is not empty.
            return !Jalnora.Common.Collections.Enumerable.IsEmpty(SelectElements("//Action[@Confirm=\"Conditional\"]"));
        }

        private IEnumerable<BaseGridNode> GetGridNodes()
        {

            // Combines FreeStyleGrid and LayoutGrid nodes from the whole tree; the as cast yields
            // null for any selected node that isn't a BaseGridNode.
            return SelectElements(@"//FreeStyleGrid | //LayoutGrid").Select<BaseDesignerNode, BaseGridNode>(g => g as BaseGridNode);
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }

        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            // Replaces the first node matching the expression under webPanelDocument with newNode;
            // the expression must match, because its parent is dereferenced.
            XmlNode g = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            g.ParentNode.ReplaceChild((XmlNode)newNode, g);
        }

        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            // Typed counterpart of the static overload, with the same requirement that the
            // expression match a node.
            XmlNode g = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            g.ParentNode.ReplaceChild(newNode, g);
        }
    }
}
