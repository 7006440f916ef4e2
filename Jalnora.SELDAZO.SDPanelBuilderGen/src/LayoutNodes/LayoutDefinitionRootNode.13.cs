/*
 * Builds the layout XML for an SD panel from this designer node and its children. GetLayout
 * serializes the panel's pattern element under a "detail" root. It copies Title into the panel
 * description, then rebuilds every layout element as a root table with two rows. The first row is
 * the user region. If the layout already has one, it is kept with its control and variable names
 * remapped; otherwise a new one is built, holding an empty grid when the layout type is None. The
 * second row is an unused-items table that each UI element child fills in. The node also supplies
 * method stubs, validates its children and lists customizable fields and event nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.BL.Framework.Expand.Xml.Create;
using Jalnora.Architecture.BL.Framework.Expand.Xml.Generate;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.ExtendedPart.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.GridHelpers;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
   /// <summary>
   /// The control ids declared here are the ones the layout code passes to GetControlNameFromId,
   /// and the method ids are the ones GetMethod compares against.
   /// </summary>
   [NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
   [ControlDef("RootTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "RootTable_{InternalName}")]
   [ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "UnusedItemsSection")]
   [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "UserRegion")]
   [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "Grid")]
   [ControlDef("GridInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "GridInnerTable_{InternalName}")] 
   [MethodDef("Load", MethodType_Enum.toClient, MethodVisibilityType_Enum.Public, "Load")]
   [MethodDef("Refresh", MethodType_Enum.toClient, MethodVisibilityType_Enum.Public, "Refresh")]
   [MethodDef("Start", MethodType_Enum.toClient, MethodVisibilityType_Enum.Public, "Start")]
   [MethodDef("ClientStart", MethodType_Enum.toClient, MethodVisibilityType_Enum.Public, "ClientStart")]
   internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
   {
      #region BaseDefinitionRootNode

      /// <summary>
      /// Falls back to the base caption when Title is null or empty, so an untitled node still
      /// shows a caption.
      /// </summary>
      public override string InternalCaption
      {
         get
         {
            if (string.IsNullOrEmpty(this.Title))
            {
               return base.InternalCaption;
            }
            else
            {
               return this.Title;
            }
         }
      }

      /// <summary>
      /// The base resolver is tried first; any property it cannot resolve throws instead of
      /// returning false, so this override returns only true or throws.
      /// </summary>
      public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         if (base.GetDefaultValue(propertyName, properties, out value))
            return true;

         throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
      }

      /// <summary>
      /// Fails with a single error when there is no LayoutDefinitionUIElementsNode child.
      /// AppendUnusedControlsContent and GetCustomizableContentFields read that child without a
      /// null check.
      /// </summary>
      protected override bool InternalValidateData(OutputMessages output)
      {
         if (this.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
         {
            output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
            return false;
         }

         return true;
      }
      #endregion

      #region IGeneratorLayoutGenerator Members
      /// <summary>
      /// Serializes the panel's pattern element in working-set format into a new "detail" element,
      /// which then becomes the document root. GetLayout rewrites the layout elements of the
      /// resulting document.
      /// </summary>
      private XmlDocument GetAbstractXML()
      {
         SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
         XmlDocument doc = new XmlDocument();
         XmlElement node = (XmlElement)doc.CreateElement("detail");
         panel.PatternPart.PanelElement.ToXml(node, SerializationFormat.WorkingSet);
         doc.AppendChild(node);
         return doc;
      }

      /// <summary>
      /// Writing Title into the panel's "description" property is a side effect of building the
      /// layout. The returned string is the root's inner XML, so the "detail" wrapper itself is
      /// left out.
      /// </summary>
      public string GetLayout()
      {
         XmlDocument doc = GetAbstractXML();

         SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
         panel.SetPropertyValue("description", this.Title);

         // "//layout" matches layout elements at any depth, so every one is rebuilt with the same
         // root-table structure.
         foreach (XmlNode item in doc.SelectNodes("//layout"))
         {
            this.UpdateLayoutContent(item);
         }

         return doc.DocumentElement.InnerXml;
      }

      /// <summary>
      /// AppendDynamicLayoutContent must run before AppendUnusedControlsContent. Its out parameter
      /// carries the existing user region, or null when there is none, into the unused-controls
      /// pass.
      /// </summary>
      private void UpdateLayoutContent(XmlNode layoutNode)
      {
         StringBuilder sb = new StringBuilder();

         sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("RootTable")));
         sb.Append(SDLayoutHelper.BeginTableRow());
         sb.Append(SDLayoutHelper.BeginTableCell());

         this.AppendDynamicLayoutContent(sb, layoutNode, out XmlNode unused);
         sb.Append(SDLayoutHelper.EndTableCell());
         sb.Append(SDLayoutHelper.EndTableRow());

         sb.Append(SDLayoutHelper.BeginTableRow());
         sb.Append(SDLayoutHelper.BeginTableCell());
         this.AppendUnusedControlsContent(sb, unused);
         sb.Append(SDLayoutHelper.EndTableCell());
         sb.Append(SDLayoutHelper.EndTableRow());

         sb.Append(SDLayoutHelper.EndTable());

         // Assigning InnerXml parses the string and replaces all previous children. A kept user
         // region survives only because its OuterXml was already copied into the builder.
         layoutNode.InnerXml = sb.ToString();
      }

      /// <summary>
      /// Creates the unused-items table with collapse-space invisible mode and a single row. Each
      /// UI element child implementing IDynamicLayoutDefinitionNode appends its own content. It is
      /// given the existing user region node, which may be null.
      /// </summary>
      private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
      {
         sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
         sb.Append(SDLayoutHelper.BeginTableRow());

         foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
         {
            (node as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
         }
         sb.Append(SDLayoutHelper.EndTableRow());
         sb.Append(SDLayoutHelper.EndTable());
         
      }


      /// <summary>
      /// Looks for a table whose controlName equals the current user region name. If one is found,
      /// it is kept verbatim after renaming and the method returns early. Otherwise a fresh user
      /// region table is written.
      /// </summary>
      private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
      {
         node = layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression);
         DynamicLayoutTypeEnum layoutType;

         if (node != null)
         {
            this.UpdateLayoutNames(node);
            layoutType = this.LayoutType;

            // With layout type None, a kept user region must still contain a grid named after the
            // Grid control. If it does not, generation stops with an exception that names the
            // expected grid.
            if ((layoutType == DynamicLayoutTypeEnum.None) && (node.SelectNodes(this.GridXpathSearchExpression).Count == 0))
            {
               throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
            }

            sb.Append(node.OuterXml);
            return;
         }

         sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UserRegion")));
         sb.Append(SDLayoutHelper.BeginTableRow());
         sb.Append(SDLayoutHelper.BeginTableCell());
         layoutType = this.LayoutType;

         // Only layout type None gets a grid, containing an inner table with one empty row. Any
         // other type leaves the user region cell empty.
         if (layoutType == DynamicLayoutTypeEnum.None)
         {
            sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridInnerTable")));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndGrid());
         }

         sb.Append(SDLayoutHelper.EndTableCell());
         sb.Append(SDLayoutHelper.EndTableRow());
         sb.Append(SDLayoutHelper.EndTable());
      }

      /// <summary>
      /// Rewrites names in the kept XML from those used at the last generation to the current ones,
      /// so renames made in the designer reach the preserved layout. There are four passes: data
      /// elements against variables, tables against attribute groups and then action groups, action
      /// elements, and textblocks. In each pass the first match wins.
      /// </summary>
      private void UpdateLayoutNames(XmlNode node)
      {
         LayoutDefinitionUIElementsNode layout = this.GetChildByType<LayoutDefinitionUIElementsNode>();

         if (layout != null)
         {
            List<string> lastGeneratedVariables = base.LastGeneratedVariables();

            // An XPath beginning with // selects from the document root, so this query and the
            // later //table, //action and //textblock queries cover the whole document that node
            // belongs to.
            foreach (XmlNode data in node.SelectNodes("//data"))
            {
               // For example, "&Customer" becomes "Customer". If that name appears in the last
               // generated variables, the first variable node whose generation name matches
               // rewrites the value to "&" plus its current variable name.
               string vwcAttr = data.Attributes["attribute"].Value.Replace("&", "");
               if (lastGeneratedVariables.Contains(vwcAttr))
               {
                  foreach (LayoutDefinitionVariableNode lnode in this.SelectElements("//Variable"))
                  {
                     if (vwcAttr == lnode.GetVariableNameUsedInGenerationFromId("Variable"))
                     {
                        data.Attributes["attribute"].Value = "&" + lnode.GetVariableNameFromId("Variable");
                        break;
                     }
                  }
               }
            }

            // A table keeps its name when no attribute group or action group reports it as a
            // generation name.
            XmlNodeList datasList = node.SelectNodes("//table");

            foreach (XmlNode table in datasList)
            {
               if ((table.Attributes["controlName"] != null) && (table.Attributes["controlName"].Value != null))
               {
                  bool found = false;
                  string ctrl = table.Attributes["controlName"].Value;

                  foreach (LayoutDefinitionAttributesNode attr in layout.GetChildrenByType<LayoutDefinitionAttributesNode>())
                  {
                     if (attr.GetControlNameUsedInGenerationFromId("AttributesTable") == ctrl)
                     {
                        table.Attributes["controlName"].Value = attr.GetControlNameFromId("AttributesTable");
                        found = true;
                        break;
                     }
                  }

                  // Action groups are searched only when no attribute group matched. Both lookups
                  // use the same "AttributesTable" control id.
                  if (!found)
                  {
                     foreach (LayoutDefinitionActionsNode action in layout.GetChildrenByType<LayoutDefinitionActionsNode>())
                     {
                        if (action.GetControlNameUsedInGenerationFromId("AttributesTable") == ctrl)
                        {
                           table.Attributes["controlName"].Value = action.GetControlNameFromId("AttributesTable");
                           break;
                        }
                     }
                  }
               }
            }

            // Action elements are matched only against LayoutDefinitionActionNode children of the
            // UI elements node.
            foreach (XmlNode action in node.SelectNodes("//action"))
            {
               if ((action.Attributes["controlName"] != null) && (action.Attributes["controlName"].Value != null))
               {
                  string ctrl = action.Attributes["controlName"].Value;

                  foreach (LayoutDefinitionActionNode lnode in layout.GetChildrenByType<LayoutDefinitionActionNode>())
                  {
                     if (lnode.GetControlNameUsedInGenerationFromId("Action") == ctrl)
                     {
                        action.Attributes["controlName"].Value = lnode.GetControlNameFromId("Action");
                        break;
                     }
                  }
               }
            }

            // Textblocks are remapped the same way, through the "Textblock" control id.
            datasList = node.SelectNodes("//textblock");

            foreach (XmlNode textBlock in datasList)
            {
               if ((textBlock.Attributes["controlName"] != null) && (textBlock.Attributes["controlName"].Value != null))
               {
                  string ctrl = textBlock.Attributes["controlName"].Value;

                  foreach (LayoutDefinitionTextblockNode lnode in layout.GetChildrenByType<LayoutDefinitionTextblockNode>())
                  {
                     if (lnode.GetControlNameUsedInGenerationFromId("Textblock") == ctrl)
                     {
                        textBlock.Attributes["controlName"].Value = lnode.GetControlNameFromId("Textblock");
                        break;
                     }
                  }
               }
            }
         }
      }

      #endregion

      #region IVariablesGenerator Members

      /// <summary>
      /// Contributes no variables; the sequence is empty.
      /// </summary>
      public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
      {
         return Enumerable.Empty<FormVariable>();
      }

      /// <summary>
      /// Start, ClientStart and Refresh each get a placeholder comment naming the method type. Load
      /// gets a placeholder only when the layout type is None and null otherwise. Every other id is
      /// delegated to the base implementation.
      /// </summary>
      public override string GetMethod(MethodDefAttribute method)
      {
         string methodId = method.InternalId;

         string StartMethodId = "Start";
         string ClientStartMethodId = "ClientStart";
         string RefreshMethodId = "Refresh";
         if (methodId == StartMethodId || methodId == ClientStartMethodId || methodId == RefreshMethodId)
         {
            return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
         }
         else
         {
            string LoadMethodId = "Load";
            if (methodId == LoadMethodId)
            {
               if (this.LayoutType == DynamicLayoutTypeEnum.None)
               {
                  return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
               }

               return null;
            }
         }

         // We'll take user code from this method.
         return base.GetMethod(method);
      }

      /// <summary>
      /// Parses the source of the virtual events part into code fragments and collects the
      /// generated events keyed by method definition. Returns the source of the first definition
      /// whose InternalId equals eventId, or null when none matches.
      /// </summary>
      internal string GetStandardEventNameSourceFromId(string eventId)
      {
         Jalnora.Common.Collections.BaseCollection<CodeFragment> lines = CodeFragment.GetParsedEventLines(((KBObject)this.FormDesignerPart.KBObject).Parts.Get<VirtualEventsPart>().Source);
         Dictionary<MethodDefAttribute, MethodCode> codes = base.GetEventsPartGeneratedEvents(lines);
         MethodDefAttribute def = codes.Keys.FirstOrDefault(item => item.InternalId == eventId);
         if (def == null)
            return null;

         return codes[def].Source;
      }

      /// <summary>
      /// No parameters are supplied for any method.
      /// </summary>
      public string GetMethodParameters(MethodDefAttribute method)
      {
         return null;
      }

      /// <summary>
      /// User-written parameters are never kept for any method.
      /// </summary>
      public bool KeepUserParameters(MethodDefAttribute methodDef)
      {
         return false;
      }

      #endregion

      #region GetCustomizableContentFields
      /// <summary>
      /// Adds one entry per direct child of the UI elements node, its InternalName, in child order;
      /// duplicates are not removed.
      /// </summary>
      public override List<string> GetCustomizableContentFields()
      {
         List<string> list = new List<string>();

         foreach (BaseDesignerNode children in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
         {
            list.Add(children.InternalName);
         }

         return list;
      }
      #endregion

      #region Events

      /// <summary>
      /// Returns null when there is no events container. Otherwise it returns the first event child
      /// whose MethodName equals methodName exactly, or null if there is none.
      /// </summary>
      internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
      {
         LayoutDefinitionEventsNode node = this.GetChildByType<LayoutDefinitionEventsNode>();
         if (node == null)
         {
            return null;
         }

         var lis = node.Children.Where(n => n is LayoutDefinitionEventNode);
         var aa =lis.Where(n => (n as LayoutDefinitionEventNode).MethodName == methodName);
       return aa.FirstOrDefault() as LayoutDefinitionEventNode;
      }

      /// <summary>
      /// Returns an empty sequence instead of null when there is no events container. The filter is
      /// lazy and is evaluated each time the result is enumerated.
      /// </summary>
      internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
      {
         LayoutDefinitionEventsNode node = this.GetChildByType<LayoutDefinitionEventsNode>();
         if (node == null)
         {
            return Enumerable.Empty<LayoutDefinitionEventNode>();
         }
         return node.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
      }

      #endregion
      public override int GetHelpPageId()
       {
           return 20787;
       }
      #region Properties

      public string UserRegionXpathSearchExpression
      {
         get
         {
            return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("UserRegion"));
         }
      }

      /// <summary>
      /// This is applied to the kept user region to check that the grid exists when the layout type
      /// is None.
      /// </summary>
      public string GridXpathSearchExpression
      {
         get
         {
            return string.Format(".//grid[@controlName=\"{0}\"]", this.GetControlNameFromId("Grid"));
         }
      }

      #endregion

   }
}
