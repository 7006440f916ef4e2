/*
 * Acts as the root designer node of an SDPanel: it turns its child nodes into the panel's layout
 * XML, its event source and the variables it needs. GetLayout serializes the referenced layout
 * object's panel element into an XmlDocument. For each layout element, it derives a size and runs
 * a fixed chain of passes: content, on-demand filter dialogs, floating buttons, action bars,
 * removal of the control definitions table and removal of empty rows. Child nodes may call
 * GetCurrentLayoutFromXML during that work. It reads a lazily loaded copy of this panel's own
 * layouts, and GetLayout clears that cache before and after each run. The Start, Refresh and
 * ClientStart generators splice in code from LayoutContent nodes around user sections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ConfirmationRequired")]
    [VariableDef("ConfirmMessage")]
    [VariableDef("ActivityList")]
    [VariableDef("ActivityListItem")]
    [ControlDef("TableConditionalConfirm")]
    [MethodDef("Start")]
    [MethodDef("ClientStart")]
    [MethodDef("UserRefresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_Refresh'", false)]
    [MethodDef("UserStart", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_Start'", false)]
    [MethodDef("Refresh")]
    [VariableDef("SearchField")]
    [VariableDef("count")]
    [VariableDef("OrderBy", default(VariableVisibilityType_Enum), "OrderedBy", true)]
    [VariableDef("SearchText")]
    [VariableDef("start")]
    [VariableDef("ConfirmResponse")] 
    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
    {
        /// <summary>
        /// Shows Title when it has a value; an empty or null Title falls back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Title))
                {
                    return base.InternalCaption;
                }
                return Title;
            }
        }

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

        /// <summary>
        /// Resolves only the LayoutObject property, taking it from the SDPanelDesignerSettings of
        /// the designer part; any other property name throws, with the name and this node's path in
        /// the message.
        /// </summary>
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

        /// <summary>
        /// Yields six fresh command instances on every call, in a fixed order: three grid-adding
        /// commands, then three attribute-adding commands.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        /// <summary>
        /// Returns the inner XML of the layout template's root detail element, so the wrapper
        /// itself is dropped, followed by whatever each grid node appends. The cache is cleared
        /// first so child nodes see layouts read during this run. It is cleared again at the end so
        /// no stale document is kept.
        /// </summary>
        public string GetLayout()
        {
            ClearCurrentLayoutCache();
            XmlDocument layoutXML = GetLayoutObjectXML(this.FormDesignerPart.Model);

            SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
            // Side effect on the edited KB object: its description is overwritten with Title on
            // every layout generation.
            panel.SetPropertyValue("description", this.Title);

            // The path is absolute, so every layout element in the template document is processed,
            // each with its own size.
            foreach (XmlNode layout in layoutXML.SelectNodes("//layout"))
            {
                LayoutSize size = GetLayoutSizeFromLayout(layout);
                UpdateLayoutContent(layout, size);
            }

            StringBuilder sbExtensionApply = new StringBuilder();
            sbExtensionApply.Append(layoutXML.DocumentElement.InnerXml);
            foreach (BaseGridNode n in GetGridNodes())
            {
                n.AppendGridData(sbExtensionApply);
            }
            ClearCurrentLayoutCache();
            return sbExtensionApply.ToString();
        }


        /// <summary>
        /// Reads the formClass attribute of the layout's first child table, which must exist or the
        /// lookup fails. A known formClass maps one size up: ExtraSmall to Small, Small to Medium,
        /// Medium to Large and Large to ExtraLarge. Any other value falls back to the platform
        /// settings Size, which maps one-to-one. An unknown value there gives Small. Example:
        /// formClass "Medium" returns Large, and the platform settings are never read.
        /// </summary>
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            if (formClass == "Small")
            {
                return LayoutSize.Medium;
            }
            else if (formClass == "Medium")
            {
                return LayoutSize.Large;
            }
            else if (formClass == "Large")
            {
                return LayoutSize.ExtraLarge;
            }
            else if (formClass == "ExtraSmall")
            {
                return LayoutSize.Small;
            }
            formClass = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
            if (formClass == "Small")
            {
                return LayoutSize.Small;
            }
            else if (formClass == "Medium")
            {
                return LayoutSize.Medium;
            }
            else if (formClass == "Large")
            {
                return LayoutSize.Large;
            }
            return LayoutSize.Small;
        }

        /// <summary>
        /// The order matters. Content and dialogs need the ContentTable and MainContainer tables,
        /// which are still present. The controls definitions table is removed only after every
        /// generator has run. Empty rows are cleaned last, so rows emptied by earlier passes are
        /// also dropped.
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
        /// MainContainer is required even when no on-demand filters exist, and its absence throws.
        /// Each Filters node whose VisualizationMode is OnDemand contributes its layout. The
        /// children of that layout's root element are moved into MainContainer, while the root
        /// element itself is discarded.
        /// </summary>
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression expr = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode xmlNode = layoutRoot.SelectSingleNode(expr.Expression);
            if (xmlNode == null)
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

            foreach (FiltersNode filtersNode in this.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(filtersNode.GetLayout(s, layoutRoot));
                XmlNode cell = xmlNode.OwnerDocument.ImportNode(doc.DocumentElement, true);
                // AppendChild moves the node out of the imported copy, so FirstChild advances
                // until the copy is empty.
                while (cell.FirstChild != null)
                {
                    xmlNode.AppendChild(cell.FirstChild);
                }
            }
        }
        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only child ActionsNode instances rendered as Toolbar get an element here. Each whole
            // imported root is appended directly under the layout root, after the existing
            // content.
            foreach (ActionsNode actionNode in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string groupLayout = actionNode.GetLayout(s, layoutRoot);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(groupLayout);
                XmlNode newNode = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
                layoutRoot.AppendChild(newNode);
            }
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        /// <summary>
        /// Uses the first grid that asks for a search action; later grids that also ask are
        /// ignored. The search button goes into the first actionBar in document order under this
        /// layout. If there is none, a new empty actionBar is appended to the layout root.
        /// </summary>
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (grid == null)
                return;
            XmlNode actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
            if (actionBarNode == null)
            {
                actionBarNode = layoutRoot.OwnerDocument.CreateNode(System.Xml.XmlNodeType.Element, "actionBar", null);
                layoutRoot.AppendChild(actionBarNode);
            }
            XmlDocument searchGroupLayout = new XmlDocument();
            searchGroupLayout.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
            XmlNode newNode = layoutRoot.OwnerDocument.ImportNode(searchGroupLayout.DocumentElement, true);
            actionBarNode.AppendChild(newNode);
        }

        /// <summary>
        /// A row is deleted when none of its nested tables has a controlName and it holds no
        /// element other than row, cell or table. Example: a row with a cell holding an unnamed
        /// table is removed, while a row holding a data element stays. Matches are collected first
        /// and removed afterwards, because removing while iterating the selected node list would
        /// disturb the enumeration. "//row" is absolute, so rows anywhere in the owner document are
        /// examined.
        /// </summary>
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> deletableRows = new List<XmlNode>();
            foreach (XmlNode n in layoutRoot.SelectNodes("//row"))
            {
                IEnumerable<XmlNode> tables = n.SelectNodes(".//table").OfType<XmlNode>();
                if ((tables.Count() == 0 || tables.All(table => table.Attributes["controlName"] == null)) &&
                    (n.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0))
                {
                    deletableRows.Add(n);
                }
            }
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        /// <summary>
        /// Each child that implements ISDLayoutGenerator and returns a non-empty layout gets its
        /// own row and cell, in child order. The resulting rows replace all previous content of
        /// ContentTable, and a missing ContentTable throws. Row heights are then fixed and
        /// full-screen items forced to 100% on the finished table.
        /// </summary>
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression expr = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode tableNode = layoutRoot.SelectSingleNode(expr.Expression);

            if (tableNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }

            StringBuilder sb = new StringBuilder();
            string rowLayout = null;
            foreach (BaseDesignerNode child in Children)
            {
                if (!(child is ISDLayoutGenerator))
                {
                    continue;
                }
                rowLayout = ((ISDLayoutGenerator)child).GetLayout(s, layoutRoot);
                if (!string.IsNullOrEmpty(rowLayout))
                {
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.BeginTableCell());
                    sb.Append(rowLayout);
                    sb.Append(SDLayoutHelper.EndTableCell());
                    sb.Append(SDLayoutHelper.EndTableRow());
                }
            }
            tableNode.InnerXml = sb.ToString();
            SDLayoutHelper.FixRowHeightProperties(tableNode);
            UpdateRowStylePropertyForFullScreenItems(tableNode);
            this.ReplaceNode(expr, tableNode, layoutRoot);
        }

        /// <summary>
        /// When the settings place level 1 actions in the layout, the FloatingActionsTable is
        /// removed entirely. Otherwise it is refilled with one row per Level1 action not already
        /// included in the toolbar. If the table is absent, the built rows are discarded.
        /// </summary>
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            XmlNode table;

            SDPanelDesignerSettings properties = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            table = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

            if (properties.GenerateLevel1ActionsInLayout)
            {
                if (table != null)
                    table.ParentNode.RemoveChild(table);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                foreach (ActionNode a in SelectElements("//Action[@ButtonType=\"Level1\"]"))
                {
                    if (!a.IsIncludedInToolbar())
                    {
                        sb.Append(SDLayoutHelper.BeginTableRow());
                        sb.Append(SDLayoutHelper.BeginTableCell());
                        sb.Append(a.GetLayoutForButtonAction(layoutRoot));
                        sb.Append(SDLayoutHelper.EndTableCell());
                        sb.Append(SDLayoutHelper.EndTableRow());
                    }
                }
                if (table != null)
                    table.InnerXml = sb.ToString();
            }
        }

        /// <summary>
        /// The controls definitions table only carries control templates for the other passes, so
        /// it is removed once they have run.
        /// </summary>
        private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
        {
            XmlNode table;

            table = layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (table != null)
                table.ParentNode.RemoveChild(table);
        }

        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        /// <summary>
        /// Embedded page variables are referenced in layout data elements with a leading ampersand,
        /// so the names are prefixed with "&amp;" to compare directly with the attribute values.
        /// </summary>
        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        /// <summary>
        /// Returns whether the subtree contains a full-screen item. These are a grid element, a tab
        /// element, or a data element bound to an embedded page variable. Inside a table, each
        /// child marked full screen gets rowHeight "100%". A child with no rowHeight gets "pd". A
        /// child that already has a rowHeight and is not full screen keeps it. The table then
        /// reports true if any child did, so the flag rises through nested tables. Example: a table
        /// whose rows hold a grid and then plain data gives the first row "100%" and the second
        /// "pd".
        /// </summary>
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            //Items contained in a Grid and EmbeddedPages
            //Need to have rowHeight in 100%
            if(node.Name == "grid")
            {
                return true;
            }
            if(node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }
            if(node.Name == "table")
            {
                bool[] nextChildmust100 = new bool[node.ChildNodes.Count];
                
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode childNode = node.ChildNodes.Item(i);
                    nextChildmust100[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
                    if (childNode.Attributes["rowHeight"] == null || nextChildmust100[i])
                    {
                        childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
                        childNode.Attributes["rowHeight"].Value = nextChildmust100[i] ? "100%" : "pd";
                    }
                }
                return nextChildmust100.Any(b => b);
            }
            // Tab elements count as full screen and still recurse, so tables nested inside their
            // pages also get their row heights set.
            bool result = false;
            if (node.Name == "tab")
                result = true;
            foreach(XmlNode childNode in node.ChildNodes)
                result |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
            return result;
        }

        /// <summary>
        /// Throws when LayoutObject is unset or does not resolve to an SDPanel in the model. The
        /// resolved panel's element is serialized without namespaces under a new detail root, and
        /// that document becomes the template GetLayout edits.
        /// </summary>
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference layoutObject = this.LayoutObject;
            if (layoutObject == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            SDPanel panel = layoutObject.GetKBObject(kBModel) as SDPanel;
            if (panel == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            XmlDocument doc = new XmlDocument();
            XmlElement detail = (XmlElement)doc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(detail, SerializationFormat.XmlOmitNamespaces);
            doc.AppendChild(detail);

            XmlDocument layoutDoc = doc;
            return layoutDoc;
        }

        private void ClearCurrentLayoutCache()
        {
            currentLayouts = null;
        }

        /// <summary>
        /// Builds the same detail wrapper as GetLayoutObjectXML, but from this designer's own
        /// SDPanel instead of the referenced layout object. A null cache is checked again inside
        /// the lock, so concurrent callers build the document only once.
        /// </summary>
        private void LoadCurrentLayouts()
        {
            if (currentLayouts == null)
            {
                lock (this)
                {
                    if (currentLayouts == null)
                    {
                        XmlDocument doc = new XmlDocument();
                        XmlElement detail = (XmlElement)doc.CreateElement("detail");
                        SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
                        panel.PatternPart.PanelElement.ToXml(detail, SerializationFormat.XmlOmitNamespaces);
                        doc.AppendChild(detail);
                        currentLayouts = doc;
                    }

                }
            }
        }

        /// <summary>
        /// Matches on the Platform and Orientation attributes, treating a missing attribute as null
        /// on both sides. A layout with neither attribute therefore matches the first stored layout
        /// that also lacks both. It returns null when nothing matches.
        /// </summary>
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {

            string platform = layoutToFind.Attributes["Platform"] != null ? layoutToFind.Attributes["Platform"].Value : null;
            string orientation = layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value : null;
            LoadCurrentLayouts();

            foreach (XmlNode n in currentLayouts.SelectNodes("//layout"))
            {
                if ((n.Attributes["Platform"] != null ? n.Attributes["Platform"].Value : null) == platform &&
                         (n.Attributes["Orientation"] != null ? n.Attributes["Orientation"].Value : null) == orientation)
                    return n;
            }
            return null;
        }



        /// <summary>
        /// The whole event is wrapped in a single Composite/EndComposite block. Inherited layout
        /// code is stripped of its own markers, so it does not open nested blocks inside it.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder code = new StringBuilder();

            code.AppendLine("Composite");
            AppendDynamicLayoutStandardCode(code, "ClientStart", true);
            UserMethodGeneratorHelper h = new UserMethodGeneratorHelper("ClientStart");
            code.AppendLine(h.GetUserSectionStart());
            code.AppendLine(h.GetUserSectionEnd());
            code.AppendLine("EndComposite");
            
            return code.ToString();
        }

        /// <summary>
        /// Emits an empty body; the subroutine only serves as the user hook invoked at the end of
        /// Start.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        /// <summary>
        /// Emits an empty body; the subroutine only serves as the user hook invoked at the end of
        /// Refresh.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        /// <summary>
        /// Inherited layout code comes first, then the user section markers, and finally a call to
        /// the UserRefresh subroutine by its generated event name.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder code = new StringBuilder();
            AppendDynamicLayoutStandardCode(code, "Refresh", false);
            UserMethodGeneratorHelper h = new UserMethodGeneratorHelper("Refresh");
            code.AppendLine(h.GetUserSectionStart());
            code.AppendLine(h.GetUserSectionEnd());
            code.AppendLine("Do " + GetEventNameFromId("UserRefresh"));
            return code.ToString();
        }

        /// <summary>
        /// Same shape as Refresh, but it ends by calling the UserStart subroutine.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder code = new StringBuilder();
            AppendDynamicLayoutStandardCode(code, "Start", false);
            UserMethodGeneratorHelper h = new UserMethodGeneratorHelper("Start");
            code.AppendLine(h.GetUserSectionStart());
            code.AppendLine(h.GetUserSectionEnd());
            code.AppendLine("Do " + GetEventNameFromId("UserStart"));
            return code.ToString();
        }

        /// <summary>
        /// No method gets parameters, and user-added parameters are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }


        /// <summary>
        /// Each LayoutContent node contributes its standard source for the event. Blank or
        /// whitespace-only code is skipped, and the rest is framed by start and end marker comments
        /// naming the dynamic layout.
        /// </summary>
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (var n in SelectElements(".//LayoutContent"))
            {
                if (n is LayoutContentNode)
                {
                    LayoutContentNode layout = n as LayoutContentNode;
                    string eventCode = layout.GetStandardMethodSource(eventId);
                    if (removeCompositeMarker && !String.IsNullOrEmpty(eventCode))
                    {
                        // EndComposite must be removed before Composite. Otherwise "EndComposite"
                        // would lose its inner match and leave a stray "End" in the code.
                        eventCode = Regex.Replace(eventCode, "EndComposite", "", RegexOptions.IgnoreCase);
                        eventCode = Regex.Replace(eventCode, "Composite", "", RegexOptions.IgnoreCase);
                    }
                    if(String.IsNullOrEmpty(eventCode) || String.IsNullOrEmpty(eventCode.Trim()))
                        continue;
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(eventCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layout.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// ActivityList and ActivityListItem are always yielded. Paging variables are added only if
        /// some grid needs them: start and count, each numeric length 10. Search variables follow
        /// the same rule: SearchText as varchar 1000 and SearchField as numeric 10. The three
        /// confirmation variables are added only when a conditional confirm action exists. Because
        /// the result is lazy, conditions are evaluated only as it is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable v;
            v = new Variable(varPart);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList", v);
            yield return new FormVariable(v, "ActivityList");

            v = new Variable(varPart);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", v);
            yield return new FormVariable(v, "ActivityListItem");

            IEnumerable<BaseGridNode> grids = GetGridNodes();
            if (grids.Any(grid => grid.RequiresPagingVariables()))
            {
                v = new Variable(varPart);
                v.Type = eDBType.NUMERIC;
                v.Length = 10;
                yield return new FormVariable(v, "start");
                v = new Variable(varPart);
                v.Type = eDBType.NUMERIC;
                v.Length = 10;
                yield return new FormVariable(v, "count");
            }
            if (grids.Any(grid => grid.RequiresSearchVariables()))
            {
                v = new Variable(varPart);
                v.Type = eDBType.VARCHAR;
                v.Length = 1000;
                yield return new FormVariable(v, "SearchText");
                v = new Variable(varPart);
                v.Type = eDBType.NUMERIC;
                v.Length = 10;
                yield return new FormVariable(v, "SearchField");
            }
            if (ContainsConfirmActions())
            {
                v = new Variable(varPart);
                v.Type = eDBType.VARCHAR;
                v.Length = 100;
                yield return new FormVariable(v, "ConfirmMessage");

                v = new Variable(varPart);
                v.Type = eDBType.BOOLEAN;
                yield return new FormVariable(v, "ConfirmationRequired");
                v = new Variable(varPart);
                v.Type = eDBType.BOOLEAN;
                yield return new FormVariable(v, "ConfirmResponse");
            }
        }

        /// <summary>
        /// Looks for any Action node anywhere whose Confirm property is Conditional.
        /// </summary>
        private bool ContainsConfirmActions()
        {
            return !SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty<BaseDesignerNode>();
        }

        /// <summary>
        /// Collects both free-style and layout grids anywhere under this node, in selection order.
        /// </summary>
        IEnumerable<BaseGridNode> GetGridNodes()
        {
            return SelectElements("//FreeStyleGrid | //LayoutGrid")
                .Select(g => g as BaseGridNode);
        }



        public override int GetHelpPageId()
        {
            return 20913;
        }

        /// <summary>
        /// Untyped overload: the arguments are cast to XPathExpression, XmlNode and XmlNode, so
        /// passing other types throws InvalidCastException. Like the typed version, it replaces the
        /// first node matching the expression with the new node in that node's parent.
        /// </summary>
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode node = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            node.ParentNode.ReplaceChild((XmlNode)newNode, node);
        }

        /// <summary>
        /// The node found by the expression must exist and have a parent. In GenerateSDPanelContent
        /// the new node is the same table found by the expression.
        /// </summary>
        void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode node = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            node.ParentNode.ReplaceChild(newNode, node);
        }
    }
}
