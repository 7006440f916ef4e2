/*
 * Generates the layout XML and event source of an SDPanel from a designer root node. GetLayout
 * copies the layouts of the referenced template panel, picks a size class for each layout, and
 * fills it from the child nodes: the content table, on-demand filter dialogs, floating action
 * buttons and toolbars. It then removes helper tables and empty rows, and grid nodes append their
 * own data after the layouts. A cache of the edited panel's current layouts is built lazily and
 * cleared at the start and end of GetLayout, so each generation reads it fresh. Other methods emit
 * Start, Refresh and ClientStart source with merged LayoutContent code, and declare the variables
 * that grids and confirm actions need.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
   // Root node of the panel designer; the attributes declare its icon and caption property, plus
   // the variables, control and events that the generator methods below fill in by id.
   [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
   [VariableDef("SearchField", VariableVisibilityType_Enum.None, "SearchField", true)]
   [VariableDef("count", VariableVisibilityType_Enum.None, "count", true)]
   [VariableDef("OrderBy", VariableVisibilityType_Enum.None, "OrderedBy", true)]
   [VariableDef("SearchText", VariableVisibilityType_Enum.None, "SearchText", true)]
   [VariableDef("start", VariableVisibilityType_Enum.None, "start", true)]
   [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.None, "ConfirmResponse", true)]
   [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]
   [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]
   [VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
   [VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
   [ControlDef("TableConditionalConfirm", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
   [MethodDef("Start", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generate, "Start", false)]
   [MethodDef("ClientStart", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generate, "ClientStart", false)]
   [MethodDef("UserRefresh", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.GenerateNotEmpty, "'U_Refresh'", false)]
   [MethodDef("UserStart", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.GenerateNotEmpty, "'U_Start'", false)]
   [MethodDef("Refresh", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generate, "Refresh", false)]
   public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
   {
      // Lazily built copy of the edited panel's own layouts, wrapped under a "detail" root; null
      // means it must be rebuilt before lookup.
      private XmlDocument currentLayouts;

      public override string InternalCaption
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return string.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title; }
      }
      [NodePropertyDefinition]
      [DefaultValue("")]
      public string Title
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return GetPropertyValue<string>("Title"); }
         [MethodImpl(MethodImplOptions.NoInlining)]
         set { SetPropertyValue("Title", value); }
      }

      // The SDPanel whose layouts serve as the template in GetLayout; its default comes from the
      // designer settings through GetDefaultValue.
      [NodePropertyDefinition]
      [KBObjectReferenceSettings(typeof(SDPanel))]
      [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
      public KBObjectReference LayoutObject
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
         [MethodImpl(MethodImplOptions.NoInlining)]
         set { SetPropertyValue("LayoutObject", value); }
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         // Only LayoutObject has a default resolver; any other property name is an error and
         // throws rather than returning false.
         if (propertyName == "LayoutObject")
         {
            value = (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).LayoutObject;
            return true;
         }

         throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
      {
         // The six commands are always offered, in this fixed order.
         yield return new CommandAddGridFromTransaction();
         yield return new CommandAddGridFromDataProvider();
         yield return new CommandAddGridFromSDT();
         yield return new CommandAddAttributesFromTransaction();
         yield return new CommandAddAttributesFromSDT();
         yield return new CommandAddAttributesFromDataProvider();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public string GetLayout()
      {
         // Drops any cache left by an earlier call so GetCurrentLayoutFromXML, which child nodes
         // may call during generation, reads the panel's current layouts afresh.
         ClearCurrentLayoutCache();
         // Works on a fresh copy of the template panel's XML, so edits below never touch the
         // template object itself.
         XmlDocument layout = GetLayoutObjectXML(this.FormDesignerPart.Model);
         ((SDPanel)this.FormDesignerPart.KBObject).SetPropertyValue("description", Title);

         // Each layout element is filled independently, using the size class derived from its own
         // table or platform settings.
         foreach (XmlNode layoutNode in layout.SelectNodes("//layout"))
         {
            LayoutSize size = GetLayoutSizeFromLayout(layoutNode);
            UpdateLayoutContent(layoutNode, size);
         }

         StringBuilder layoutContent = new StringBuilder();
         // Only the inner XML of the "detail" wrapper is returned, so the result is the sequence
         // of layout elements without the artificial root.
         layoutContent.Append(layout.DocumentElement.InnerXml);

         foreach (BaseGridNode grid in GetGridNodes())
         {
            grid.AppendGridData(layoutContent);
         }

         // The cache is released again so it does not outlive this generation pass.
         ClearCurrentLayoutCache();
         return layoutContent.ToString();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
      {
         // The main table's formClass attribute names the size directly when it is one of the four
         // known values; the caller needs a table child with that attribute.
         string designValuePlatform = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

         if (designValuePlatform == "Small")
         {
            return LayoutSize.Small;
         }

         if (designValuePlatform == "Medium")
         {
            return LayoutSize.Medium;
         }

         if (designValuePlatform == "Large")
         {
            return LayoutSize.Large;
         }

         if (designValuePlatform == "ExtraSmall")
         {
            return LayoutSize.ExtraSmall;
         }

         // Otherwise the platform's Size is used, shifted one step down: Small gives ExtraSmall,
         // Medium gives Small, Large gives Medium. Any other value, for example "ExtraLarge", also
         // gives ExtraSmall.
         designValuePlatform = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

         if (designValuePlatform == "Small")
         {
            return LayoutSize.ExtraSmall;
         }

         if (designValuePlatform == "Medium")
         {
            return LayoutSize.Small;
         }

         if (designValuePlatform == "Large")
         {
            return LayoutSize.Medium;
         }

         return LayoutSize.ExtraSmall;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
      {
         // Content goes in first so later steps find the generated controls; the control
         // definitions table is removed only after every generator has run.
         GenerateSDPanelContent(layoutRoot, s);

         GenerateDialogs(layoutRoot, s);

         GenerateFloatingActionButtonsIfNecessary(layoutRoot);

         GenerateActionBars(layoutRoot, s);

         RemoveControlDefinitionsFromLayout(layoutRoot);

         // Row cleanup runs last so it judges rows by the final structure, after helper tables are
         // gone.
         CleanupEmptyRows(layoutRoot);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
      {
         // On-demand filter dialogs are placed inside the MainContainer table; a layout without it
         // is rejected with an exception.
         XPathExpression nodeToReplaceXPathExpresison = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
         XmlNode newNode = layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
         if (newNode == null)
         {
            throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
         }

         IEnumerator<BaseDesignerNode> enumerator = null;
         try
         {
            XmlDocument document;
            XmlNode replacement;
            // Only Filters nodes whose VisualizationMode is OnDemand produce dialogs; other
            // filters are handled elsewhere.
            enumerator = ((IEnumerable<BaseDesignerNode>)SelectElements("//Filters[@VisualizationMode='OnDemand']")).GetEnumerator();

            while (enumerator.MoveNext())
            {
               FiltersNode filters = (FiltersNode)enumerator.Current;
               document = new XmlDocument();
               document.LoadXml(filters.GetLayout(s, layoutRoot));
               // The filter layout is parsed in its own document and must be imported before it
               // can be inserted into the layout's document.
               replacement = newNode.OwnerDocument.ImportNode(document.DocumentElement, true);
               // Only the first child of the filter's root element is moved into the container;
               // the root itself is discarded.
               if (replacement.FirstChild != null)
               {
                  newNode.AppendChild(replacement.FirstChild);
               }
            }
         }
         finally
         {
            if (enumerator != null)
            {
               enumerator.Dispose();
            }
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
      {
         XmlNode newNode;
         // Only child ActionsNode elements rendered as a toolbar are appended, each as a new last
         // child of the layout root.
         foreach (ActionsNode actionBar in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
         {
            string actionBarLayout = actionBar.GetLayout(s, layoutRoot);
            XmlDocument document = new XmlDocument();
            document.LoadXml(actionBarLayout);
            newNode = layoutRoot.OwnerDocument.ImportNode(document.DocumentElement, true);

            layoutRoot.AppendChild(newNode);
         }

         // Runs after the toolbars exist so the search button can join the first action bar
         // instead of creating a new one.
         AppendSearchActionIfNecessary(layoutRoot, s);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
      {
         // Only the first grid that asks for a search action gets a button, even when several
         // grids ask.
         BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
         if (grid != null)
         {
            // Takes the first actionBar in document order under this layout; when there is none,
            // an empty one is appended to the layout root.
            XmlNode actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
            if (actionBarNode == null)
            {
               actionBarNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
               layoutRoot.AppendChild(actionBarNode);
            }

            XmlDocument document = new XmlDocument();
            document.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
            XmlNode newNode = layoutRoot.OwnerDocument.ImportNode(document.DocumentElement, true);
            actionBarNode.AppendChild(newNode);
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void CleanupEmptyRows(XmlNode layoutRoot)
      {
         List<XmlNode> deletableRows = new List<XmlNode>();
         // The XPath starts with "//", so it scans every row in the owning document, not only
         // those under layoutRoot.
         foreach (XmlNode rowNode in layoutRoot.SelectNodes("//row"))
         {
            // A row counts as empty when its only descendant elements are rows, cells and tables;
            // text content is not considered by this test.
            if (rowNode.SelectNodes(@".//*[not(self::row or self::cell or self::table)]").Count == 0)
            {
               List<XmlNode> tables = new List<XmlNode>(rowNode.SelectNodes(".//table").OfType<XmlNode>());
               if (tables.Count == 0)
               {
                  // A row holding nothing but layout structure and no table is removed.
                  deletableRows.Add(rowNode);
               }
               else if (tables.All(table => table.Attributes["controlName"] == null))
               {
                  // Tables without controlName are anonymous containers, so a row holding only
                  // those is removed too; one named table keeps the row.
                  deletableRows.Add(rowNode);
               }
            }
         }

         // Removal is deferred until the scan finishes so deleting nodes does not disturb the node
         // list being iterated.
         deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
      {
         XPathExpression nodeToReplaceXPathExpresison = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
         XmlNode newNode = layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

         if (newNode == null)
         {
            throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
         }

         // Each child that produces layout gets its own row and cell, stacked in child order
         // inside ContentTable.
         StringBuilder sdPanelContentGridData = new StringBuilder();
         // Generate SDPanel content
         foreach (BaseDesignerNode node in this.Children)
         {
            if (node is ISDLayoutGenerator)
            {
               string nodeLayout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
               // Children returning null or empty layout add no row, which avoids empty rows in
               // the content table.
               if (!string.IsNullOrEmpty(nodeLayout))
               {
                  sdPanelContentGridData.Append(SDLayoutHelper.BeginTableRow());

                  sdPanelContentGridData.Append(SDLayoutHelper.BeginTableCell());
                  sdPanelContentGridData.Append(nodeLayout);
                  sdPanelContentGridData.Append(SDLayoutHelper.EndTableCell());

                  sdPanelContentGridData.Append(SDLayoutHelper.EndTableRow());
               }
            }
         }

         // Setting InnerXml replaces whatever the template put in ContentTable with the generated
         // rows.
         newNode.InnerXml = sdPanelContentGridData.ToString();
         SDLayoutHelper.FixRowHeightProperties(newNode);
         // Sets row heights after the content exists, so grids and embedded pages found in the new
         // rows can stretch to full height.
         UpdateRowStylePropertyForFullScreenItems(newNode);
         this.ReplaceNode(nodeToReplaceXPathExpresison, newNode, layoutRoot);
      }


      [MethodImpl(MethodImplOptions.NoInlining)]
      private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
      {
         // When the settings ask for level 1 actions in the layout, the floating actions table is
         // removed; otherwise it is refilled.
         SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
         XmlNode actionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
         if (settings.GenerateLevel1ActionsInLayout)
         {
            if (actionsTable != null)
            {
               actionsTable.ParentNode.RemoveChild(actionsTable);
            }
         }
         else if (actionsTable != null)
         {
            StringBuilder sb = new StringBuilder();

            // For each action, check if it has a ButtonType of level1, append it to the buttons
            foreach (ActionNode action in SelectElements("//Action[@ButtonType=\"Level1\"]"))
            {
               if (!action.IsIncludedInToolbar())
               {
                  sb.Append(SDLayoutHelper.BeginTableRow());

                  sb.Append(SDLayoutHelper.BeginTableCell());
                  sb.Append(action.GetLayoutForButtonAction(layoutRoot));
                  sb.Append(SDLayoutHelper.EndTableCell());

                  sb.Append(SDLayoutHelper.EndTableRow());
               }
            }
            // An empty result still clears the table's template content.
            actionsTable.InnerXml = sb.ToString();
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
      {
         // Only the first ControlsDefinitionsTable under this layout is removed; if none exists
         // nothing happens.
         XmlNode deleteNode = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");

         if (deleteNode != null)
         {
            deleteNode.ParentNode.RemoveChild(deleteNode);
         }
      }

      // For small layouts rows that have at least one child with rowHeight="100%" need to be set to 100%
      [MethodImpl(MethodImplOptions.NoInlining)]
      private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
      {
         // Embedded page variable names are computed once here and passed down the recursion.
         IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
         return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private IEnumerable<string> GetEmbeddedPagesVariableNames()
      {
         return
             SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      // Returns true if there is at least one child with rowHeight="100%" in the current subtree, false otherwise
      private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
      {
         bool fullScreen = false;

         // A grid ends the recursion; its own descendants are not visited.
         if (node.Name == "grid")
         {
            // if the node is a grid -> returns true, it should have 100% size
            return true;
         }
         else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null &&
             (embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value)))
         {
            // if the node is an embedded page -> returns true, it should have 100% size
            return true;
         }
         else
         {
            if (node.Name == "table")
            {
               // If the node is a table, determine which childs are 100% and calculate the rowHeights appropriately
               bool[] children = new bool[node.ChildNodes.Count];
               // Each direct child of a table is visited first, so its rowHeight reflects whether
               // anything below it needs full height.
               for (int i = 0; i < node.ChildNodes.Count; i++)
               {
                  XmlNode childNode = node.ChildNodes.Item(i);
                  children[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);

                  // If there is no declared rowHeight, declare it and set it to "pd" (preffered)
                  if (childNode.Attributes["rowHeight"] == null || children[i])
                  {
                     // Appending an attribute with an existing name replaces the old one. A child
                     // with its own rowHeight that needs no full height keeps its value, a child
                     // without one gets "pd", and a full-height child always gets "100%". For a
                     // table whose second row holds a grid, that row becomes "100%" and the first
                     // becomes "pd".
                     childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight")); // Creates rowHeight="pd"
                     childNode.Attributes["rowHeight"].Value = children[i] ? "100%" : "pd";             // Sets rowHeight="100%" for full screen descendants
                                                                                                        // sets rowHeight="pd" for relative descendants
                  }
               }

               // Table is 100% if it contains at least one child with 100% size
               return children.Any(b => b);
            }
            else
            {
               if (node.Name == "tab")
               {
                  // If the node is a tab, beware it is being regenerated each time.
                  // Therefore there might be previous rows with 100% height set
                  // Setting the variable to true we ensure two things:
                  // 1. All tables inside this tab will be forced to 100% height.
                  // 2. Any other row generated outside the tab will be reset to "pd"
                  fullScreen = true;
               }

               foreach (XmlNode child in node.ChildNodes)
               {
                  // Every child is visited even after one reports full height, because the
                  // recursion also sets row heights deeper in the tree.
                  fullScreen |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
               }

               return fullScreen;
            }
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private XmlDocument GetLayoutObjectXML(KBModel kBModel)
      {
         KBObjectReference objRef = this.LayoutObject;
         // A missing reference and a reference that does not resolve to an SDPanel raise the same
         // not-found error.
         if (objRef == (KBObjectReference)null)
         {
            throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
         }

         SDPanel panel = objRef.GetKBObject(kBModel) as SDPanel;
         if (panel == (KBObject)null)
         {
            throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
         }

         XmlDocument document = new XmlDocument();
         // The panel XML is written under a synthetic "detail" root so several layout elements can
         // share one document.
         XmlElement root = (XmlElement)document.CreateElement("detail");
         panel.PatternPart.PanelElement.ToXml(root);
         document.AppendChild(root);
         return document;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void ClearCurrentLayoutCache()
      {
         // Clear current layout cache.
         currentLayouts = null;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void LoadCurrentLayouts()
      {
         if (currentLayouts == null)
         {
            // Double-checked locking: the second null test stops two threads from both building
            // the cache.
            lock (this)
            {
               if (currentLayouts == null)
               {
                  // Reads the panel being designed, not the template in LayoutObject, so lookups
                  // return the layouts as currently saved.
                  SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
                  XmlDocument doc = new XmlDocument();
                  XmlElement root = (XmlElement)doc.CreateElement("detail");
                  sdPanel.PatternPart.PanelElement.ToXml(root);
                  doc.AppendChild(root);
                  currentLayouts = doc;
               }
            }
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
      {
         this.LoadCurrentLayouts();

         // A layout is matched on Platform and Orientation together; a missing attribute counts as
         // null and matches only another missing one.
         string platformAttributeInNode = layoutToFind.Attributes["Platform"] != null ? layoutToFind.Attributes["Platform"].Value : null;
         string orientationAttributeInNode = layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value : null;

         // The first matching layout is returned; null is returned when none matches.
         foreach (XmlNode compareAgainstNode in currentLayouts.SelectNodes("//layout"))
         {
            string compareAgainstPlatformAttribute = compareAgainstNode.Attributes["Platform"] != null ? compareAgainstNode.Attributes["Platform"].Value : null;
            string compareAgainstOrientationAttribute = compareAgainstNode.Attributes["Orientation"] != null ? compareAgainstNode.Attributes["Orientation"].Value : null;
            if (compareAgainstPlatformAttribute == platformAttributeInNode && compareAgainstOrientationAttribute == orientationAttributeInNode)
            {
               return compareAgainstNode;
            }
         }

         return null;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("ClientStart")]
      public string GenerateClientStartEvent()
      {
         StringBuilder sb = new StringBuilder();
         // The whole event is wrapped in one Composite block, so the code merged from layouts has
         // its own markers stripped.
         sb.AppendLine("Composite");
         AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
         UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
         sb.AppendLine(helper.GetUserSectionStart());
         sb.AppendLine(helper.GetUserSectionEnd());
         sb.AppendLine("EndComposite");

         return sb.ToString();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("UserStart")]
      public string GenerateUserStartEvent()
      {
         // Returns no code for this user event.
         return String.Empty;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("UserRefresh")]
      public string GenerateUserRefreshEvent()
      {
         // Returns no code for this user event.
         return String.Empty;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("Refresh")]
      public string GenerateRefreshEvent()
      {
         StringBuilder sb = new StringBuilder();
         // "Refresh" generates the standard code for the panels (country/currency selector and password generator)
         AppendDynamicLayoutStandardCode(sb, "Refresh", false);
         UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
         sb.AppendLine(helper.GetUserSectionStart());
         sb.AppendLine(helper.GetUserSectionEnd());
         // The user's Refresh event is called after the standard code and the user section.
         sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

         return sb.ToString();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("Start")]
      public string GenerateStartEvent()
      {
         StringBuilder sb = new StringBuilder();
         // "Start" generates the standard code for the panels (country/currency selector and password generator)
         AppendDynamicLayoutStandardCode(sb, "Start", false);
         UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
         sb.AppendLine(helper.GetUserSectionStart());
         sb.AppendLine(helper.GetUserSectionEnd());
         // The user's Start event is called after the standard code and the user section.
         sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

         return sb.ToString();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public string GetMethodParameters(MethodDefAttribute method)
      {
         // These events take no parameters.
         return null;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool KeepUserParameters(MethodDefAttribute method)
      {
         // No parameters typed by the user are kept for these events.
         return false;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
      {
         // Every LayoutContent descendant may supply code for the event; nodes that are not
         // LayoutContentNode are skipped.
         foreach (BaseDesignerNode node in ((IEnumerable<BaseDesignerNode>)SelectElements(".//LayoutContent")))
         {
            LayoutContentNode childLayout = node as LayoutContentNode;
            if (childLayout == null)
            {
               continue;
            }

            string eventSource = childLayout.GetStandardMethodSource(eventId);
            if (removeCompositeMarker && !string.IsNullOrEmpty(eventSource))
            {
               // EndComposite is removed before Composite; in the reverse order "EndComposite"
               // would be left as "End". Both matches ignore case.
               eventSource = Regex.Replace(eventSource, "EndComposite", "", RegexOptions.IgnoreCase);
               eventSource = Regex.Replace(eventSource, "Composite", "", RegexOptions.IgnoreCase);
            }

            // Whitespace-only source is skipped, so no empty start and end markers are written.
            if (!string.IsNullOrEmpty(eventSource) && !string.IsNullOrEmpty(eventSource.Trim()))
            {
               sb.AppendLine();
               // Start and end marker comments name the source layout around each inherited block.
               sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", childLayout.DynamicLayout.GetName(FormDesignerPart.Model)));
               sb.AppendLine(eventSource);
               sb.AppendLine(string.Format("//- Code inherited form layout {0} end", childLayout.DynamicLayout.GetName(FormDesignerPart.Model)));
            }
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
      {
         // The activity list variable and its item are always declared, whatever the panel
         // contains.
         Variable activityList = new Variable(varPart);
         DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityList);
         yield return new FormVariable(activityList, "ActivityList");

         Variable activityListItem = new Variable(varPart);
         DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItem);
         yield return new FormVariable(activityListItem, "ActivityListItem");

         IEnumerable<BaseGridNode> grids = this.GetGridNodes();

         // Paging variables are declared once if at least one grid needs them, however many grids
         // ask.
         if (grids.Any(grid => grid.RequiresPagingVariables()))
         {
            Variable start = new Variable(varPart);
            start.Type = eDBType.NUMERIC;
            start.Length = 10;
            yield return new FormVariable(start, "start");

            Variable count = new Variable(varPart);
            count.Type = eDBType.NUMERIC;
            count.Length = 10;
            yield return new FormVariable(count, "count");
         }

         if (grids.Any(grid => grid.RequiresSearchVariables()))
         {
            Variable searchText = new Variable(varPart);
            searchText.Type = eDBType.VARCHAR;
            // The search text allows up to 1000 characters, and the search field is a 10-digit
            // number.
            searchText.Length = 1000;
            yield return new FormVariable(searchText, "SearchText");

            Variable searchField = new Variable(varPart);
            searchField.Type = eDBType.NUMERIC;
            searchField.Length = 10;
            yield return new FormVariable(searchField, "SearchField");
         }

         // The confirmation variables are declared only when some action uses conditional
         // confirmation.
         if (this.ContainsConfirmActions())
         {
            Variable confirmMessage = new Variable(varPart);
            confirmMessage.Type = eDBType.VARCHAR;
            confirmMessage.Length = 100;
            yield return new FormVariable(confirmMessage, "ConfirmMessage");

            Variable confirmationRequired = new Variable(varPart);
            confirmationRequired.Type = eDBType.Boolean;
            yield return new FormVariable(confirmationRequired, "ConfirmationRequired");

            Variable confirmResponse = new Variable(varPart);
            confirmResponse.Type = eDBType.Boolean;
            yield return new FormVariable(confirmResponse, "ConfirmResponse");
         }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private bool ContainsConfirmActions()
      {
         // True when at least one Action node has Confirm set to Conditional.
         return !SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private IEnumerable<BaseGridNode> GetGridNodes()
      {
         // Both free-style and layout grids are returned, in the order the selection yields them.
         return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      public override int GetHelpPageId()
      {
         return 20913;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
      {
         // Finds the first node matching the expression under the given node and swaps it for
         // newNode in its parent; a match with a parent is required.
         XmlNode oldNode = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
         oldNode.ParentNode.ReplaceChild((XmlNode)newNode, oldNode);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
      {
         // Same swap as the static overload, with typed parameters instead of casts.
         XmlNode oldNode = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
         oldNode.ParentNode.ReplaceChild(newNode, oldNode);
      }
   }
}
