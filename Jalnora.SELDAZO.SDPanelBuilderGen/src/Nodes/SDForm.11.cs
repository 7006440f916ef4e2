/*
 * Turns a designer node tree into the layout XML and event source for a panel object. GetLayout
 * serializes the template panel named by LayoutObject and rewrites each of its layout elements in
 * a fixed order: generated content, on-demand filter dialogs, floating action buttons, toolbar
 * action bars, then cleanup of definition tables and empty rows. It returns the inner XML followed
 * by each grid's own data. The event generators wrap the user sections with code taken from the
 * dynamic layouts, and GetVariables yields only the variables whose features are present. A cached
 * copy of the panel being edited is shared through currentLayouts and is cleared at the start and
 * end of every GetLayout call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Nodes.UIGrid;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Nodes.UIGrid.Form_LayoutFile;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Nodes.UIGrid.Orientation;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Nodes.UIGrid.Orientation.Dialog;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
   // The root node of the panel designer; its attributes declare the controls, variables and
   // methods that the generator methods below fill in, and the names in those attributes must
   // match the ids passed to FormVariable and BaseDesignerNodeMethodImplementer.
   [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons),
      InternalNameVisible = false,
      CaptionProperties = "Title")]
   [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
   [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Visible, "ConfirmResponse", true)]
   [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Visible, "ConfirmMessage", true)]
   [VariableDef("SearchField", VariableVisibilityType_Enum.Visible, "SearchField", true)]
   [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
   [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
   [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Visible, "ConfirmationRequired", true)]
   [VariableDef("SearchText", VariableVisibilityType_Enum.Visible, "SearchText", true)]
   [MethodDef("Start", MethodType_Enum.Override, MethodVisibilityType_Enum.Public, "Start", false)]
   [MethodDef("UserStart", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'U_Start'", false)]
   [MethodDef("ClientStart", MethodType_Enum.Override, MethodVisibilityType_Enum.Public, "ClientStart", false)]
   [MethodDef("UserRefresh", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'U_Refresh'", false)]
   [MethodDef("Refresh", MethodType_Enum.Override, MethodVisibilityType_Enum.Public, "Refresh", false)]
   [VariableDef("start", VariableVisibilityType_Enum.Visible, "start", true)]
   [VariableDef("count", VariableVisibilityType_Enum.Visible, "count", true)]
   [VariableDef("OrderBy", VariableVisibilityType_Enum.Visible, "OrderedBy", true)]
   public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
   {
      // Serialized copy of the panel being edited, wrapped in a "detail" element;
      // LoadCurrentLayouts fills it lazily, ClearCurrentLayoutCache resets it, and
      // GetCurrentLayoutFromXML reads it.
      private XmlDocument currentLayouts;

      public override string InternalCaption
      {
         get
         {
            // An empty or null Title falls back to the base caption, so the node never shows a
            // blank caption.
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

      [NodePropertyDefinition]
      [KBObjectReferenceSettings(typeof(SDPanel))]
      [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
      public KBObjectReference LayoutObject
      {
         get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
         set { SetPropertyValue("LayoutObject", value); }
      }

      public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         // Only LayoutObject has a resolver, and its default comes from the designer settings;
         // asking for any other property is treated as an error and throws.
         if (propertyName == "LayoutObject")
         {
            value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
            return true;
         }
         throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
      }
      public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
      {
         yield return new CommandAddGridFromTransaction();
         yield return new CommandAddGridFromDataProvider();
         yield return new CommandAddGridFromSDT();
         yield return new CommandAddAttributesFromTransaction();
         yield return new CommandAddAttributesFromSDT();
         yield return new CommandAddAttributesFromDataProvider();
      }

        public string GetLayout()
        {
            // Clearing here and again before returning means calls to GetCurrentLayoutFromXML made
            // during generation see one fresh snapshot of the edited panel instead of one left
            // over from an earlier run.
            ClearCurrentLayoutCache();
            // The template is the panel referenced by LayoutObject, not the panel being written;
            // its layouts are edited in this in-memory copy only.
            XmlDocument currentLayout = GetLayoutObjectXML(FormDesignerPart.Model);
            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);
            // Each layout element, one per platform or orientation, is sized on its own and then
            // rewritten in place.
            foreach (XmlNode from in currentLayout.SelectNodes("//layout"))
            {
                LayoutSize layoutSize = this.GetLayoutSizeFromLayout(from);
                this.UpdateLayoutContent(from, layoutSize);
            }
            StringBuilder grids = new StringBuilder();
            // InnerXml drops the "detail" wrapper that GetLayoutObjectXML added, so the result is
            // the bare sequence of layout elements.
            grids.Append(currentLayout.DocumentElement.InnerXml);

            foreach (BaseGridNode grid in GetGridNodes())
            {
                grid.AppendGridData(grids);
            }

            ClearCurrentLayoutCache();
            return grids.ToString();
        }
        private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
        {
            // The first direct table child of the layout holds formClass; one of the four known
            // class names decides the size outright.
            string value = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
            if (value == "Small")
            {
                return LayoutSize.Small;
            }
            if (value == "Medium")
            {
                return LayoutSize.Medium;
            }
            if (value == "Large")
            {
                return LayoutSize.Large;
            }
            if (value == "ExtraSmall")
            {
                return LayoutSize.ExtraSmall;
            }

            // For any other formClass, the platform's Size is used instead, moved down one step:
            // for example, formClass "Custom" with platform Size "Large" gives Medium, and an
            // unknown Size gives ExtraSmall.
            value = (string)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model).Size;
            if (value == "Small")
            {
                return LayoutSize.ExtraSmall;
            }
            if (value == "Medium")
            {
                return LayoutSize.Small;
            }
            if (value == "Large")
            {
                return LayoutSize.Medium;
            }

            return LayoutSize.ExtraSmall;
        }

        private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
        {
            // Order matters: content and dialogs are placed before the definitions table is
            // removed, and empty rows are cleaned last so rows emptied by the earlier removals are
            // dropped as well.
            this.GenerateSDPanelContent(layoutRoot, s);
            this.GenerateDialogs(layoutRoot, s);
            this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
            this.GenerateActionBars(layoutRoot, s);
            SDForm.RemoveControlDefinitionsFromLayout(layoutRoot);
            this.CleanupEmptyRows(layoutRoot);
        }
        private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the expression text is used; the compiled form is not evaluated directly.
            XPathExpression mainContainerExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
            XmlNode mainContainerNode = layoutRoot.SelectSingleNode(mainContainerExpression.Expression);
            if (mainContainerNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
            }
            // Only filters shown on demand become dialogs; each one's generated layout is parsed
            // on its own, imported into the template's document, and then moved into
            // MainContainer.
            foreach (FiltersNode filtersNode in base.SelectElements<FiltersNode>("//Filters[@VisualizationMode='OnDemand']"))
            {
                XmlDocument filterLayoutXmlDocument = new XmlDocument();
                filterLayoutXmlDocument.LoadXml(filtersNode.GetLayout(s, layoutRoot));
                XmlNode importedFilterNode = mainContainerNode.OwnerDocument.ImportNode(filterLayoutXmlDocument.DocumentElement, true);
                // AppendChild detaches the node from the imported wrapper, so the loop moves every
                // child and ends once the wrapper is empty; the wrapper element itself is never
                // added.
                while (importedFilterNode.FirstChild != null)
                {
                    mainContainerNode.AppendChild(importedFilterNode.FirstChild);
                }
            }
        }

        private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
        {
            // Only direct children that render as a toolbar are used; each produces a whole
            // element appended to the end of the layout root.
            foreach (ActionsNode actionsNode in base.GetChildrenByType<ActionsNode>().Where((ActionsNode a) => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
            {
                string layoutXml = actionsNode.GetLayout(s, layoutRoot);
                XmlDocument actionBarDocument = new XmlDocument();
                actionBarDocument.LoadXml(layoutXml);
                XmlNode actionBarNode = layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);
                layoutRoot.AppendChild(actionBarNode);
            }
            // Runs after the toolbars are appended, so the search button joins the first action
            // bar if one now exists.
            this.AppendSearchActionIfNecessary(layoutRoot, s);
        }

        private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
        {
            // Only the first grid that needs a search action is used, so at most one search button
            // is added per layout however many grids ask for one.
            BaseGridNode baseGridNode = this.GetGridNodes().FirstOrDefault(delegate (BaseGridNode g)
            {
                return g.RequiresSearchAction();
            });
            if (baseGridNode != null)
            {
                // The first actionBar anywhere under this layout gets the button; when there is
                // none, an empty actionBar is created at the end of the layout to hold it.
                XmlNode xmlNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
                if (xmlNode == null)
                {
                    xmlNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
                    layoutRoot.AppendChild(xmlNode);
                }
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(baseGridNode.GetSearchButtonLayout(layoutRoot, s));
                XmlNode newChild = layoutRoot.OwnerDocument.ImportNode(xmlDocument.DocumentElement, true);
                xmlNode.AppendChild(newChild);
            }
        }
        // Removes rows that hold only structure: a row is deletable when its descendants are only
        // row, cell or table elements and none of those tables has a controlName.
        private void CleanupEmptyRows(XmlNode layoutRoot)
        {
            List<XmlNode> list = new List<XmlNode>();
            // The path starts with "//", so it selects rows from the root of the whole document,
            // not only from below layoutRoot.
            foreach (XmlNode xmlNode in layoutRoot.SelectNodes("//row"))
            {
                // Any other element, such as a grid, data or action element, keeps the row.
                if (xmlNode.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
                {
                    continue;
                }
                List<XmlNode> list2 = new List<XmlNode>(xmlNode.SelectNodes(".//table").OfType<XmlNode>());
                // Example: a row containing a cell with an unnamed table is removed; the same row
                // whose table has controlName "Grid1Table" is kept.
                if (Jalnora.Common.Collections.Enumerable.IsEmpty<XmlNode>(list2) || list2.All((XmlNode table) => table.Attributes["controlName"] == null))
                {
                    list.Add(xmlNode);
                }
            }
            // Rows are collected first and removed afterwards, so the node list being walked is
            // not changed while it is enumerated.
            list.ForEach(delegate (XmlNode deletableRow)
            {
                deletableRow.ParentNode.RemoveChild(deletableRow);
            });
        }
        private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
        {
            XPathExpression contentTableExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
            XmlNode contentTableNode = layoutRoot.SelectSingleNode(contentTableExpression.Expression);
            if (contentTableNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
            }
            StringBuilder stringBuilder = new StringBuilder();
            // Each child that can produce layout XML gets its own row and cell, in child order;
            // children that produce nothing, or are not layout generators, add no row.
            foreach (BaseDesignerNode baseDesignerNode in this.Children)
            {
                string xmlLayout = null;
                if (baseDesignerNode is ISDLayoutGenerator)
                {
                    xmlLayout = ((ISDLayoutGenerator)baseDesignerNode).GetLayout(s, layoutRoot);
                }
                if (!string.IsNullOrEmpty(xmlLayout))
                {
                    stringBuilder.Append(SDLayoutHelper.BeginTableRow());
                    stringBuilder.Append(SDLayoutHelper.BeginTableCell());
                    stringBuilder.Append(xmlLayout);
                    stringBuilder.Append(SDLayoutHelper.EndTableCell());
                    stringBuilder.Append(SDLayoutHelper.EndTableRow());
                }
            }
            // Assigning InnerXml discards whatever the template's ContentTable held and parses the
            // new rows; malformed child XML fails here.
            contentTableNode.InnerXml = stringBuilder.ToString();
            // Grids with a fixed scroll height get their row heights fixed first, and then rows
            // holding full-screen items are set to 100%.
            SDLayoutHelper.FixRowHeightProperties(contentTableNode, this.GetGridScrollHeightMap());
            this.UpdateRowStylePropertyForFullScreenItems(contentTableNode);
            this.ReplaceNode(contentTableExpression, contentTableNode, layoutRoot);
        }

        internal Dictionary<string, string> GetGridScrollHeightMap()
        {
            // Grids with no scroll height, or with "100%", are left out; the 100% ones are handled
            // as full-screen by GetFullscreenGrids. The key is the grid's control name, and two
            // grids with the same name would make ToDictionary throw.
            return (from g in this.GetGridNodes()
                    where !string.IsNullOrEmpty(g.ScrollHeight) && g.ScrollHeight != "100%"
                    select g).ToDictionary((BaseGridNode grid) => grid.GetControlNameFromId("Grid"), (BaseGridNode grid) => grid.ScrollHeight);
        }
        private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
        {
            XmlNode fabTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            // When level-1 actions are generated inside the layout itself, the floating actions
            // table is not needed and is removed if the template has one.
            if (settings.GenerateLevel1ActionsInLayout)
            {
                if (fabTable != null)
                {
                    fabTable.ParentNode.RemoveChild(fabTable);
                    return;
                }
                return;
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder();
                // Each level-1 action that is not already shown in a toolbar becomes one row in
                // the floating actions table.
                foreach (ActionNode actionNode in base.SelectElements<ActionNode>("//Action[@ButtonType=\"Level1\"]"))
                {
                    if (actionNode.IsIncludedInToolbar())
                    {
                        continue;
                    }
                    stringBuilder.Append(SDLayoutHelper.BeginTableRow());
                    stringBuilder.Append(SDLayoutHelper.BeginTableCell());
                    stringBuilder.Append(actionNode.GetLayoutForButtonAction(layoutRoot));
                    stringBuilder.Append(SDLayoutHelper.EndTableCell());
                    stringBuilder.Append(SDLayoutHelper.EndTableRow());
                }
                // If the template has no floating actions table, the built rows are dropped.
                if (fabTable != null)
                {
                    fabTable.InnerXml = stringBuilder.ToString();
                }
                return;
            }
        }
        private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
        {
            // The definitions table exists only in the template and is removed from every
            // generated layout; nothing happens if it is absent.
            XmlNode controlDefinitionsTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
            if (controlDefinitionsTable != null)
            {
                controlDefinitionsTable.ParentNode.RemoveChild(controlDefinitionsTable);
            }
        }
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
        {
            // Both name lists are built once here and shared by the whole recursive walk below.
            IEnumerable<string> embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();
            IEnumerable<string> fullscreenGrids = this.GetFullscreenGrids();
            return this.UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, fullscreenGrids);
        }
        private IEnumerable<string> GetFullscreenGrids()
        {
            // Only an exact "100%" scroll height counts as full-screen.
            return from g in this.GetGridNodes()
                   where g.ScrollHeight == "100%"
                   select g.GetControlNameFromId("Grid");
        }
        private IEnumerable<string> GetEmbeddedPagesVariableNames()
        {
            // The "&" prefix matches how a variable appears in a data element's attribute value: a
            // variable named Page1 matches attribute "&Page1".
            return from n in base.SelectElements<EmbeddedPageNode>("//EmbeddedPage")
                   select "&" + n.GetVariableNameFromId("EmbeddedPage");
        }
        // Returns whether the subtree holds a full-screen item (a 100% grid, an embedded page or a
        // tab), setting rowHeight on the children of every table it passes.
        private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
        {
            if (node.Name == "grid")
            {
                // A grid without a controlName yields null, which is never in the list, so it
                // counts as not full-screen.
                return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
            }
            if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
            {
                return true;
            }
            if (node.Name == "table")
            {
                bool[] result = new bool[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    XmlNode xmlNode = node.ChildNodes.Item(i);
                    result[i] = this.UpdateRowStylePropertyForFullScreenItems(xmlNode, embeddedPagesVariableNames, fullscreenGrids);
                    // A child that is full-screen, or has no rowHeight yet, gets one: "100%" when
                    // full-screen, otherwise "pd". An existing rowHeight on a non-full-screen
                    // child is kept, and Append replaces any attribute of the same name.
                    if (xmlNode.Attributes["rowHeight"] == null || result[i])
                    {
                        xmlNode.Attributes.Append(xmlNode.OwnerDocument.CreateAttribute("rowHeight"));
                        xmlNode.Attributes["rowHeight"].Value = (result[i] ? "100%" : "pd");
                    }
                }
                // Example: a table whose first row holds full-screen grid "Grid1" and whose second
                // row has its own rowHeight sets the first row to 100%, keeps the second, and
                // returns true so the parent table's row also becomes 100%.
                return result.Any((bool b) => b);
            }
            bool isFullScreenTable = false;
            if (node.Name == "tab")
            {
                // A tab always counts as full-screen, whatever it contains.
                isFullScreenTable = true;
            }
            foreach (XmlNode node2 in node.ChildNodes)
            {
                // The non-short-circuit "|=" still visits every child after one returns true, so
                // row heights deeper in the tree are updated too.
                isFullScreenTable |= this.UpdateRowStylePropertyForFullScreenItems(node2, embeddedPagesVariableNames, fullscreenGrids);
            }
            return isFullScreenTable;
        }

        private XmlDocument GetLayoutObjectXML(KBModel kBModel)
        {
            KBObjectReference layoutObject = this.LayoutObject;
            // A missing reference, or one that does not resolve to a panel in this model, stops
            // generation with the same "layout object not found" error.
            if (layoutObject == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            SDPanel sDPanel = layoutObject.GetKBObject(kBModel) as SDPanel;
            if (sDPanel == null)
            {
                throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
            }
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlElement = xmlDocument.CreateElement("detail");
            // The panel element is serialized into a new "detail" root so that "//layout" queries
            // can find each layout inside it.
            sDPanel.PatternPart.PanelElement.ToXml(xmlElement, SerializationFormat.KB);
            xmlDocument.AppendChild(xmlElement);
            return xmlDocument;
        }
        private void ClearCurrentLayoutCache()
        {
            this.currentLayouts = null;
        }
        private void LoadCurrentLayouts()
        {
            if (this.currentLayouts == null)
            {
                // Double-checked locking: the second null check keeps two threads that passed the
                // first check from both building the document.
                lock (this)
                {
                    if (this.currentLayouts == null)
                    {
                        // The cache is built from the panel being edited, not from the
                        // LayoutObject template that GetLayout rewrites.
                        SDPanel sDPanel = this.FormDesignerPart.KBObject as SDPanel;
                        XmlDocument xmlDocument = new XmlDocument();
                        XmlElement xmlElement = xmlDocument.CreateElement("detail");
                        sDPanel.PatternPart.PanelElement.ToXml(xmlElement, SerializationFormat.KB);
                        xmlDocument.AppendChild(xmlElement);
                        this.currentLayouts = xmlDocument;
                    }
                }
            }
        }
        public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
        {
            this.LoadCurrentLayouts();
            string browser;
            // A missing Platform or Orientation attribute is read as null, so a layout without one
            // only matches a cached layout that also lacks it.
            if (layoutToFind.Attributes["Platform"] != null)
            {
                browser = layoutToFind.Attributes["Platform"].Value;
            }
            else
            {
                browser = null;
            }
            string orientation;
            if (layoutToFind.Attributes["Orientation"] != null)
            {
                orientation = layoutToFind.Attributes["Orientation"].Value;
            }
            else
            {
                orientation = null;
            }
            // The first cached layout whose platform and orientation both match is returned; null
            // means none matched.
            foreach (XmlNode xmlNode in this.currentLayouts.SelectNodes("//layout"))
            {
                string text;
                if (xmlNode.Attributes["Platform"] != null)
                {
                    text = xmlNode.Attributes["Platform"].Value;
                }
                else
                {
                    text = null;
                }
                string text2;
                if (xmlNode.Attributes["Orientation"] != null)
                {
                    text2 = xmlNode.Attributes["Orientation"].Value;
                }
                else
                {
                    text2 = null;
                }
                if (text == browser && text2 == orientation)
                {
                    return xmlNode;
                }
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("ClientStart")]
        public string GenerateClientStartEvent()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // ClientStart is the only event wrapped in Composite/EndComposite, so the inherited
            // code added below has its own markers removed to avoid nesting them.
            stringBuilder.AppendLine("Composite");
            this.AppendDynamicLayoutStandardCode(stringBuilder, "ClientStart", true);
            UserMethodGeneratorHelper eventHelper = new UserMethodGeneratorHelper("ClientStart");
            stringBuilder.AppendLine(eventHelper.GetUserSectionStart());
            stringBuilder.AppendLine(eventHelper.GetUserSectionEnd());
            stringBuilder.AppendLine("EndComposite");
            return stringBuilder.ToString();
        }

        [BaseDesignerNodeMethodImplementer("UserStart")]
        public string GenerateUserStartEvent()
        {
            // The generated body of this user event is always empty.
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
            StringBuilder stringBuilder = new StringBuilder();
            // Refresh and Start share one shape: inherited layout code, an empty user section, and
            // then a call to the matching user event.
            this.AppendDynamicLayoutStandardCode(stringBuilder, "Refresh", false);
            UserMethodGeneratorHelper eventHelper = new UserMethodGeneratorHelper("Refresh");
            stringBuilder.AppendLine(eventHelper.GetUserSectionStart());
            stringBuilder.AppendLine(eventHelper.GetUserSectionEnd());
            // The call uses the name resolved from the UserRefresh id, which declares the event as
            // 'U_Refresh'.
            stringBuilder.AppendLine("Do " + base.GetEventNameFromId("UserRefresh"));
            return stringBuilder.ToString();
        }
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            StringBuilder stringBuilder = new StringBuilder();
            this.AppendDynamicLayoutStandardCode(stringBuilder, "Start", false);
            UserMethodGeneratorHelper eventHelper = new UserMethodGeneratorHelper("Start");
            stringBuilder.AppendLine(eventHelper.GetUserSectionStart());
            stringBuilder.AppendLine(eventHelper.GetUserSectionEnd());
            stringBuilder.AppendLine("Do " + base.GetEventNameFromId("UserStart"));

            return stringBuilder.ToString();
        }
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Null parameters and false here apply to every method this node generates.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
        {
            // Every LayoutContent node in the tree can add code for the given event, in tree
            // order.
            foreach (BaseDesignerNode baseDesignerNode in base.SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode == null)
                {
                    continue;
                }
                string content = layoutContentNode.GetStandardMethodSource(eventId);
                if (removeCompositeMarker && !string.IsNullOrEmpty(content))
                {
                    // EndComposite is removed before Composite; in the other order, removing
                    // "Composite" would leave a stray "End". Both matches ignore case and apply
                    // anywhere in the text.
                    content = Regex.Replace(content, "EndComposite", "", RegexOptions.IgnoreCase);
                    content = Regex.Replace(content, "Composite", "", RegexOptions.IgnoreCase);
                }
                // Code that is empty or only whitespace after marker removal adds nothing, not
                // even the header comments.
                if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(content.Trim()))
                {
                    continue;
                }
                sb.AppendLine();
                // The start and end comment lines name the source layout so the inherited block
                // can be found in the generated event.
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
                sb.AppendLine(content);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
            }
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The activity list variables are always generated, each from a newly created Variable
            // parsed into the named type.
            Variable variable = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList", variable);
            yield return new FormVariable(variable, "ActivityList");

            variable = new Variable(varPart);
            DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", variable);
            yield return new FormVariable(variable, "ActivityListItem");

            IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();

            // start and count, both numeric with length 10, are added only when at least one grid
            // needs paging.
            if (gridNodes.Any((BaseGridNode grid) => grid.RequiresPagingVariables()))
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                variable.Length = 10;
                yield return new FormVariable(variable, "start");

                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                variable.Length = 10;
                yield return new FormVariable(variable, "count");
            }
            
            // SearchText (varchar 1000) and SearchField (numeric 10) are added only when some grid
            // needs search variables.
            if (gridNodes.Any((BaseGridNode grid) => grid.RequiresSearchVariables()))
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.VARCHAR;
                variable.Length = 1000;
                yield return new FormVariable(variable, "SearchText");
                
                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                variable.Length = 10;
                yield return new FormVariable(variable, "SearchField");
            }
            // The three confirmation variables exist only if some action uses conditional
            // confirmation.
            if (this.ContainsConfirmActions())
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.VARCHAR;
                variable.Length = 100;
                yield return new FormVariable(variable, "ConfirmMessage");

                variable = new Variable(varPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "ConfirmationRequired");

                variable = new Variable(varPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "ConfirmResponse");
            }
        }
        private bool ContainsConfirmActions()
        {
            // True when at least one Action element anywhere in the tree has Confirm set to
            // "Conditional".
            return !Jalnora.Common.Collections.Enumerable.IsEmpty<ActionNode>(base.SelectElements<ActionNode>("//Action[@Confirm=\"Conditional\"]"));
        }
        
        private IEnumerable<BaseGridNode> GetGridNodes()
        {
            // Free-style and layout grids anywhere in the tree are both treated as grids; other
            // grid kinds are not included.
            return base.SelectElements<BaseGridNode>("//FreeStyleGrid | //LayoutGrid");
        }
        public override int GetHelpPageId()
        {
            return 20913;
        }
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            // The untyped parameters are cast back to an expression and nodes; the first match of
            // the expression is replaced in its parent by the new node.
            XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }
        private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
        {
            // The typed version does the same replacement: the first node matching the expression
            // under xmlNode is swapped for newNode in its parent.
            XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
        }

    }
}
