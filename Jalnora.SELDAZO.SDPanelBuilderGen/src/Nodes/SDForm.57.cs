/*
 * Builds the layout XML and the event source code for a panel designer root node. GetLayout loads
 * the template panel named by LayoutObject and walks each layout element in it: it works out a
 * size, fills ContentTable from child nodes, moves on-demand filter dialogs into MainContainer,
 * fills or removes the floating actions table, and appends action bars and a search action. It
 * then strips control definitions and empty rows, and finally appends grid data. While that pass
 * runs, a cached serialization of the panel being edited is served by GetCurrentLayoutFromXML; the
 * cache is cleared both before and after. The event generators emit Start, Refresh and ClientStart
 * source from embedded layout code plus user sections, and GetVariables yields the variables that
 * the grids and confirm actions need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Framework.DataTypes;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Constants;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Collections;
using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Parts;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Xml.Schema;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The variable names declared here are the names GetVariables yields, some only under
    // conditions. The method ids are the ones matched by the BaseDesignerNodeMethodImplementer
    // attributes below, so renaming one side without the other breaks the link.
    [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy", true)]
    [VariableDef("start", VariableVisibilityType_Enum.Public, "start", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("count", VariableVisibilityType_Enum.Public, "count", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse", true)]
    [VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("UserStart", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
    [MethodDef("UserRefresh", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
    [MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("ClientStart", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "ClientStart", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Other, ControlVisibilityType_Enum.InvisibleAndNotAddedToLayout, "TableConditionalConfirm", true)]
    public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
    {
        // Falls back to the base caption when Title is null or empty, so an untitled node still
        // shows a caption.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(Title))
                    return base.InternalCaption;
                return Title;
            }
        }

        // GetLayout also copies this value into the edited panel's description property on every
        // layout generation.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        // When no value is stored, the default comes from GetDefaultValue below, which reads it
        // from the designer settings.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDPanel))]
        public KBObjectReference LayoutObject
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("LayoutObject");
            }
            set
            {
                SetPropertyValue("LayoutObject", value);
            }
        }

        // Resolves only LayoutObject, taking it from the SDPanelDesignerSettings of the owning
        // designer part and returning true. Any other property name throws, and the message
        // includes the property name and this node's path.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "LayoutObject")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
                return true;
            }
            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

        }

        // Lazy iterator: every enumeration creates fresh command instances, always these six and
        // in this order.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        // Clearing the cache first makes GetCurrentLayoutFromXML, when called during generation,
        // serialize the panel's current state instead of a stale copy; clearing it again at the
        // end drops the document. The template is loaded from LayoutObject, not from the panel
        // being edited.
        public string GetLayout()
        {
            ClearCurrentLayoutCache();
            XmlDocument xmlDocument = GetLayoutObjectXML(((FormDesignerPart)this.FormDesignerPart).Model);
            (((FormDesignerPart)this.FormDesignerPart).KBObject as SDPanel).SetPropertyValue("description", Title);

            // Each layout element gets its own size, because size-dependent generators such as
            // filters, action bars and child nodes render differently per size.
            foreach (XmlNode layoutNode in xmlDocument.SelectNodes("//layout"))
            {
                LayoutSize layoutSize = GetLayoutSizeFromLayout(layoutNode);
                UpdateLayoutContent(layoutNode, layoutSize);
            }

            StringBuilder sb = new StringBuilder();
            // Only the inner XML is taken, so the synthetic detail wrapper added by
            // GetLayoutObjectXML does not appear in the result.
            sb.Append(xmlDocument.DocumentElement.InnerXml);

            // Grid data is appended after all layouts, as text following the layout markup rather
            // than inside any layout element.
            foreach (BaseGridNode grid in GetGridNodes())
            {
                grid.AppendGridData(sb);
            }
            ClearCurrentLayoutCache();
            return sb.ToString();
        }

        // Expects the layout to have a direct table child carrying a formClass attribute. A
        // recognised formClass is used as is; otherwise the platform size is shifted down one
        // step.
        private Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            string layoutName = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            if (layoutName == "Small")
            {
                return LayoutSize.Small;
            }
            if (layoutName == "Medium")
            {
                return LayoutSize.Medium;
            }
            if (layoutName == "Large")
            {
                return LayoutSize.Large;
            }
            if (layoutName == "ExtraSmall")
            {
                return LayoutSize.ExtraSmall;
            }
            // Example: a platform size of Medium gives LayoutSize.Small and Large gives Medium.
            // Small, as well as any other or unknown size, gives ExtraSmall.
            layoutName = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, ((FormDesignerPart)this.FormDesignerPart).Model).Size;
            if (layoutName == "Small")
            {
                return LayoutSize.ExtraSmall;
            }
            if (layoutName == "Medium")
            {
                return LayoutSize.Small;
            }
            if (layoutName == "Large")
            {
                return LayoutSize.Medium;
            }
            return LayoutSize.ExtraSmall;
        }

        // The order matters. Content is generated before dialogs and actions are appended, and
        // CleanupEmptyRows runs last so that rows left empty by the earlier steps, including
        // removal of the control definitions table, are also removed.
        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            GenerateSDPanelContent(layoutRoot, s);
            GenerateDialogs(layoutRoot, s);
            GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            GenerateActionBars(layoutRoot, s);
            RemoveControlDefinitionsFromLayout(layoutRoot);
            CleanupEmptyRows(layoutRoot);
        }

        // Only filters whose VisualizationMode is OnDemand are rendered here; other filters are
        // expected to come through the normal content generation. A layout without a MainContainer
        // table throws.
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression contentTableExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode container = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
            if (container == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);

            foreach (FiltersNode filter in base.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument filterXmlDocument = new XmlDocument();
                filterXmlDocument.LoadXml(filter.GetLayout(s, layoutRoot));
                // The filter markup is parsed into its own document, so it must be imported before
                // it can be attached to this layout's document.
                XmlNode filterNode = container.OwnerDocument.ImportNode(filterXmlDocument.DocumentElement, true);
                // AppendChild moves each child out of the imported root, so FirstChild advances
                // each time and the loop ends when the root is empty. Only the children are added;
                // the filter's root element itself is dropped.
                while (filterNode.FirstChild != null)
                    container.AppendChild(filterNode.FirstChild);
            }
        }

        // Only ActionsNode children rendered as Toolbar become action bars. Each is appended as a
        // whole element at the end of the layout root, and then a search action may be added.
        private void GenerateActionBars(XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
        {
            foreach (ActionsNode actions in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                XmlDocument actionBarXmlDocument = new XmlDocument();
                actionBarXmlDocument.LoadXml(actions.GetLayout(s, layoutRoot));
                XmlNode actionBarNode = layoutRoot.OwnerDocument.ImportNode(actionBarXmlDocument.DocumentElement, true);
                layoutRoot.AppendChild(actionBarNode);
            }
            AppendSearchActionIfNecessary(layoutRoot, s);
        }

        // Only the first grid that asks for a search action is used, so at most one search button
        // is added per layout even when several grids need one.
        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
            if (grid == null)
                return;

            // Reuses the first actionBar in document order, which may be one just appended by
            // GenerateActionBars. An empty actionBar is created only when the layout has none at
            // all.
            XmlNode actionBarXmlNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
            if (actionBarXmlNode == null)
            {
                actionBarXmlNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                layoutRoot.AppendChild(actionBarXmlNode);
            }

            XmlDocument searchActionsXmlDocument = new XmlDocument();
            searchActionsXmlDocument.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
            XmlNode searchActionNode = layoutRoot.OwnerDocument.ImportNode(searchActionsXmlDocument.DocumentElement, true);
            actionBarXmlNode.AppendChild(searchActionNode);
        }

        // Rows are collected first and removed afterwards, so the node list being iterated is not
        // changed during the loop.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> deletableRows = new List<XmlNode>();
            foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
            {
                // A row is kept if any descendant is something other than a row, cell or table,
                // such as a control or data element.
                if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                    continue;

                List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                // A row made only of tables is still kept if at least one of those tables has a
                // controlName, because named tables are placeholders that other steps look up.
                if(tables.Count != 0 && !tables.All(table => table.Attributes["controlName"] == null))
                    continue;

                deletableRows.Add(row);
            }

            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        // Rebuilds the ContentTable from scratch. Each direct child that implements
        // ISDLayoutGenerator and returns non-empty markup gets its own row and cell, in child
        // order. A layout without a ContentTable throws.
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression contentTableExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode node = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
            if (node == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);

            StringBuilder sb = new StringBuilder();
            foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node1 in this.Children)
            {
                if (!(node1 is Jalnora.SELDAZO.ObjectDesigner.Interop.ISDLayoutGenerator))
                    continue;

                string str = ((Jalnora.SELDAZO.ObjectDesigner.Interop.ISDLayoutGenerator)node1).GetLayout(s, layoutRoot);
                if (!string.IsNullOrEmpty(str))
                {
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.BeginTableCell());
                    sb.Append(str);
                    sb.Append(SDLayoutHelper.EndTableCell());
                    sb.Append(SDLayoutHelper.EndTableRow());
                }
            }
            // Setting InnerXml throws if the concatenated child markup is not well-formed XML.
            node.InnerXml = sb.ToString();
            SDLayoutHelper.FixRowHeightProperties(node);
            // Runs after FixRowHeightProperties, so the full-screen pass can override the row
            // heights it set.
            UpdateRowStylePropertyForFullScreenItems(node);
            // Looks the ContentTable up again by the same expression and swaps it for the updated
            // node.
            this.ReplaceNode(contentTableExpression, node, layoutRoot);
        }

        // When the settings place Level1 actions in the layout itself, the floating table is only
        // removed. Otherwise it is filled, provided the template contains it.
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            XmlNode floatingActionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (floatingActionsTable != null)
                    floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
                return;
            }

            if (floatingActionsTable == null)
                return;

            StringBuilder sb = new StringBuilder();

            foreach (ActionNode floatingActionNode in base.SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
                // Actions already shown in a toolbar are skipped so the same action does not
                // appear twice.
                if (floatingActionNode.IsIncludedInToolbar())
                    continue;
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(floatingActionNode.GetLayoutForButtonAction(layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
            }

            // With no eligible actions the table is left empty, and CleanupEmptyRows may later
            // remove the row holding it.
            floatingActionsTable.InnerXml = sb.ToString();
        }

        // Takes object and casts it to XmlNode. The definitions table is only needed while
        // generating, so it is removed from the output.
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            XmlNode controlDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlDefinitionsTable != null)
            {
                controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
            }
        }

        // Embedded page variables are named with a leading ampersand so they match the attribute
        // values on data elements.
        private bool UpdateRowStylePropertyForFullScreenItems(System.Xml.XmlNode node)
        {
            IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
            return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
        }

        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
        }

        // Returns true when the node contains a grid or a data element bound to an embedded page
        // variable, which are the items that fill the screen.
        private bool UpdateRowStylePropertyForFullScreenItems(System.Xml.XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
        {
            if (node.Name == "grid")
                return true;
            if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
                return true;

            // For a table, every child row is checked. A row containing a full-screen item is
            // forced to 100%. Any other row gets "pd" only when it has no rowHeight yet.
            if (node.Name == "table")
            {
                bool[] rowsToBeIncluded = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    System.Xml.XmlNode child = node.ChildNodes.Item(i);
                    rowsToBeIncluded[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
                    if (child.Attributes["rowHeight"] == null || rowsToBeIncluded[i])
                    {
                        // Appending an attribute with the same name replaces the existing one in
                        // an XmlAttributeCollection, so this overwrites rowHeight instead of
                        // duplicating it. Example: in a table with a grid row that has rowHeight
                        // 50px and a label row with no rowHeight, the first becomes 100% and the
                        // second becomes pd.
                        child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
                        child.Attributes["rowHeight"].Value = rowsToBeIncluded[i] ? "100%" : "pd";
                    }
                }
                // A table reports true if any of its rows does, so a parent table also stretches
                // the row that contains it.
                return rowsToBeIncluded.Any(b => b == true);
            }

            // Nodes that are neither grids, matching data elements nor tables pass the result up
            // from their descendants unchanged.
            bool result = false;
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                result |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
            }
            return result;
        }

        // Throws when no layout object is referenced or when the reference does not resolve to an
        // SDPanel in the given model.
        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference reference = this.LayoutObject;
            if (reference == null)
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

            SDPanel sdp = reference.GetKBObject(kBModel) as SDPanel;
            if (sdp == null)
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

            var layout = new XmlDocument();
            // The panel element is serialized under a synthetic detail root, which GetLayout later
            // drops by taking the inner XML.
            var sb = layout.CreateElement("detail");
            sdp.PatternPart.PanelElement.ToXml(sb, SerializationFormat.Default);
            
            layout.AppendChild(sb);
            return layout;
        }

        // Clearing forces the next LoadCurrentLayouts call to serialize again.
        private void ClearCurrentLayoutCache()
        {
            this.currentLayouts = null;
        }

        // Double-checked lock: the unlocked check skips locking once the cache is filled, and the
        // check inside the lock stops two threads from both serializing. Unlike
        // GetLayoutObjectXML, this serializes the panel being edited, not the template.
        private void LoadCurrentLayouts()
        {
            if (this.currentLayouts != null)
                return;

            lock (this)
            {
                if (this.currentLayouts == null)
                {
                    SDPanel sdp = ((FormDesignerPart)this.FormDesignerPart).KBObject as SDPanel;
                    XmlDocument temp = new XmlDocument();
                    var sb = temp.CreateElement("detail");
                    sdp.PatternPart.PanelElement.ToXml(sb, SerializationFormat.Default);
                    temp.AppendChild(sb);
                    this.currentLayouts = temp;
                }
            }
        }

        // Finds the cached layout whose Platform and Orientation attributes both equal those of
        // the given node. A missing attribute counts as null, so two layouts both lacking
        // Orientation match on that attribute. The first match is returned, or null when none
        // matches.
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            LoadCurrentLayouts();
            string platformToFind = layoutToFind.Attributes["Platform"]?.Value;
            string orientationToFind = layoutToFind.Attributes["Orientation"]?.Value;

            foreach (XmlNode layoutNode in currentLayouts.SelectNodes("//layout"))
            {
                string platform = layoutNode.Attributes["Platform"]?.Value;
                string orientation = layoutNode.Attributes["Orientation"]?.Value;
                if (platform == platformToFind && orientation == orientationToFind)
                    return layoutNode;
            }
            return null;
        }

        // ClientStart is wrapped in its own Composite and EndComposite, so the markers in the
        // inherited layout code are stripped to avoid nesting them.
        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Composite");

            AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

            UserMethodGeneratorHelper code = new UserMethodGeneratorHelper("ClientStart");
            sb.AppendLine(code.GetUserSectionStart());
            sb.AppendLine(code.GetUserSectionEnd());
            sb.AppendLine("EndComposite");

            return sb.ToString();
        }

        // Empty body; the generated Start event calls this user method through its Do line.
        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            return string.Empty;
        }

        // Empty body; the generated Refresh event calls this user method through its Do line.
        [BaseDesignerNodeMethodImplementer("UserRefresh")]
        public string GenerateUserRefreshEvent()
        {
            return string.Empty;
        }

        // Layout code comes first, then the user section, then a call to the UserRefresh method
        // under its generated event name.
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            StringBuilder sb = new StringBuilder();

            AppendDynamicLayoutStandardCode(sb, "Refresh", false);

            UserMethodGeneratorHelper code = new UserMethodGeneratorHelper("Refresh");
            sb.AppendLine(code.GetUserSectionStart());
            sb.AppendLine(code.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

            return sb.ToString();
        }

        // Same structure as Refresh, but it ends by calling the UserStart method.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder sb = new StringBuilder();

            AppendDynamicLayoutStandardCode(sb, "Start", false);

            UserMethodGeneratorHelper code = new UserMethodGeneratorHelper("Start");
            sb.AppendLine(code.GetUserSectionStart());
            sb.AppendLine(code.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

            return sb.ToString();
        }

        // Returning null and false means these methods have no parameters and user-entered
        // parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Collects standard event code from every LayoutContent descendant. Matches that are not
        // LayoutContentNode are skipped, as are sources that are empty or only whitespace.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            foreach (BaseDesignerNode node in base.SelectElements(".//LayoutContent"))
            {
                LayoutContentNode layoutContent = node as LayoutContentNode;
                if (layoutContent == null)
                    continue;

                string source = layoutContent.GetStandardMethodSource(eventId);
                if (removeCompositeMarker && !string.IsNullOrEmpty(source))
                {
                    // EndComposite is removed before Composite. In the other order "Composite"
                    // would be stripped from inside "EndComposite", leaving a stray "End". Both
                    // replacements ignore case and match anywhere in the text.
                    source = Regex.Replace(source, "EndComposite", "", RegexOptions.IgnoreCase);
                    source = Regex.Replace(source, "Composite", "", RegexOptions.IgnoreCase);
                }

                if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(source.Trim()))
                    continue;

                sb.AppendLine();
                // The start and end marker comments name the source layout, so the inherited block
                // can be identified in the generated event.
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(((FormDesignerPart)this.FormDesignerPart).Model)));
                sb.AppendLine(source);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(((FormDesignerPart)this.FormDesignerPart).Model)));
            }
        }

        // Lazy iterator. ActivityList and ActivityListItem are always yielded; the other groups
        // depend on the grids and actions present when the sequence is enumerated.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            FormVariable fv;
            Variable v;

            v = new Variable(varPart);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList", v);
            fv = new FormVariable(v, "ActivityList");
            yield return fv;

            v = new Variable(varPart);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", v);
            fv = new FormVariable(v, "ActivityListItem");
            yield return fv;

            IEnumerable<BaseGridNode> grids = this.GetGridNodes();
            // Paging variables start and count are numeric with length 10 and are yielded once,
            // however many grids need them.
            if (grids.Any(grid => grid.RequiresPagingVariables()))
            {
                v = new Variable(varPart);
                v.Type = eDBType.NUMERIC;
                v.Length = 10;
                fv = new FormVariable(v, "start");
                yield return fv;

                v = new Variable(varPart);
                v.Type = eDBType.NUMERIC;
                v.Length = 10;
                fv = new FormVariable(v, "count");
                yield return fv;
            }

            // SearchText is a 1000-character varchar and SearchField a numeric with length 10;
            // both are added once if any grid needs search.
            if (grids.Any(grid => grid.RequiresSearchVariables()))
            {
                v = new Variable(varPart);
                v.Type = eDBType.VARCHAR;
                v.Length = 1000;
                fv = new FormVariable(v, "SearchText");
                yield return fv;

                v = new Variable(varPart);
                v.Type = eDBType.NUMERIC;
                v.Length = 10;
                fv = new FormVariable(v, "SearchField");
                yield return fv;
            }

            // The three confirmation variables are added only when at least one action uses
            // conditional confirmation.
            if (this.ContainsConfirmActions())
            {
                v = new Variable(varPart);
                v.Type = eDBType.VARCHAR;
                v.Length = 100;
                fv = new FormVariable(v, "ConfirmMessage");
                yield return fv;

                v = new Variable(varPart);
                v.Type = eDBType.Boolean;
                fv = new FormVariable(v, "ConfirmationRequired");
                yield return fv;

                v = new Variable(varPart);
                v.Type = eDBType.Boolean;
                fv = new FormVariable(v, "ConfirmResponse");
                yield return fv;
            }
        }

        // True when at least one Action element has Confirm set to Conditional.
        private bool ContainsConfirmActions()
        {
            return !((IEnumerable<BaseDesignerNode>)SelectElements("//Action[@Confirm=\"Conditional\"]")).IsEmpty<BaseDesignerNode>();
        }

        /// <summary>
        /// Devuelve los nodos con layout de tipo grid
        /// </summary>
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Both FreeStyleGrid and LayoutGrid elements are collected; the "as" cast yields null
            // for any match that is not a BaseGridNode.
            return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
        }

        public override int GetHelpPageId()
        {
            return 20913;
        }

        // Object-typed overload that casts its arguments to an XPathExpression and two XmlNodes.
        // The expression must match a node that has a parent.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

        // Replaces the first node matching the expression inside xmlNode with newNode; the match
        // must exist and have a parent.
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
        }
    }
}
