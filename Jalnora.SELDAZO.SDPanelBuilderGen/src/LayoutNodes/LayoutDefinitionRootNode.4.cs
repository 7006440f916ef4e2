/*
 * Turns the panel's serialized definition into layout XML for a dynamic layout and supplies the
 * designer hooks around it. GetLayout serializes the panel element under a "detail" wrapper,
 * copies Title into the panel's description, and rebuilds every "layout" element as a two-row root
 * table. The first row holds the user region: either the existing one, with generated names mapped
 * back to designer names, or a new empty table. The second row holds an unused-items section that
 * each child element node fills in. The remaining members give validation, caption, default
 * values, method bodies and lookups over event and UI element child nodes.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml;
using System.Collections.Generic;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
   [NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
   [MethodDef("Start", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "Start", true)]
   [MethodDef("ClientStart", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "ClientStart", true)]
   [MethodDef("Load", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "Load", true)]
   [MethodDef("Refresh", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "Refresh", true)]
   [ControlDef("RootTable", ControlType_Enum.ControlLike, ControlVisibilityType_Enum.Visible, "RootTable_{InternalName}", true)]
   [ControlDef("Grid", ControlType_Enum.ControlLike, ControlVisibilityType_Enum.Visible, "Grid", true)]
   [ControlDef("GridInnerTable", ControlType_Enum.ControlLike, ControlVisibilityType_Enum.Visible, "GridInnerTable_{InternalName}", true)]
   [ControlDef("UserRegion", ControlType_Enum.ControlLike, ControlVisibilityType_Enum.Visible, "UserRegion", true)]
   [ControlDef("UnusedItemsSection", ControlType_Enum.ControlLike, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]

   internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
   {
      /// <summary>
      /// Uses Title when it has text, so a node with a title is captioned by it; an empty or null
      /// Title falls back to the base caption.
      /// </summary>
      public override string InternalCaption
      {
         get
         {
             if (!String.IsNullOrEmpty(this.Title))
             {
                 return this.Title;
             }
            return base.InternalCaption;
         }
      }

      /// <summary>
      /// Only the base resolver is tried; a property it cannot resolve raises an exception instead
      /// of returning false, so this override never returns false.
      /// </summary>
      public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         //No resolvemos aqui las constantes o las variables de la descripción del panel como si hacemos en el WorkWithPanels
         //porque transforman los contenidos en tiempo real porque es concepto distinto y no nos interesa.         

         if  (base.GetDefaultValue(propertyName, properties, out value))
               return true;

         throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

      }

      /// <summary>
      /// Fails with a single error when there is no UI elements child; several methods below
      /// dereference that child without a null check and rely on this rule.
      /// </summary>
      protected override bool InternalValidateData(OutputMessages output)
      {
         if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
         {
            output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
            return false;
         }

         return true;
      }

      /// <summary>
      /// The KBObject is cast with "as", so a non-SDPanel object gives null and the next line
      /// throws. The "detail" element becomes the document element once it is appended.
      /// </summary>
      private XmlDocument GetAbstractXML()
      {
         SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;

         XmlDocument doc = new XmlDocument();
         XmlElement content = (XmlElement)doc.CreateElement("detail");
         panel.PatternPart.PanelElement.ToXml(content, Jalnora.Packages.Patterns.Objects.SerializationFormat.XmlWithProperties);
         
         doc.AppendChild(content);

         return doc;
      }

      /// <summary>
      /// Besides building the XML, this writes Title into the panel's "description" property on
      /// every call.
      /// </summary>
      public string GetLayout()
      {
         XmlDocument doc = GetAbstractXML();
         (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

         // Each layout found at any depth is rewritten in place, so a panel with several layouts
         // gets the same root structure in each.
         XmlNodeList layouts = doc.SelectNodes("//layout");
         foreach (XmlNode layout in layouts)
         {
             UpdateLayoutContent(layout);
         }

         // InnerXml drops the "detail" wrapper, so callers get only the serialized panel content.
         return doc.DocumentElement.InnerXml;
      }

      /// <summary>
      /// The result has a root table with two rows: the user region in the first row and the
      /// unused-items section in the second. Assigning InnerXml at the end replaces all of the
      /// layout's old children.
      /// </summary>
      private void UpdateLayoutContent(XmlNode layoutNode)
      {
         StringBuilder sb = new StringBuilder();

         sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable"), null, null));
         sb.Append(SDLayoutHelper.BeginTableRow());
         sb.Append(SDLayoutHelper.BeginTableCell());

         // Set to the existing user region table, or null when none was found. Both steps read the
         // old content because the layout is only overwritten after they finish.
         XmlNode childNode;         
         AppendDynamicLayoutContent(sb, layoutNode, out childNode);

         sb.Append(SDLayoutHelper.EndTableCell());
         sb.Append(SDLayoutHelper.EndTableRow());            

         sb.Append(SDLayoutHelper.BeginTableRow());
         sb.Append(SDLayoutHelper.BeginTableCell());

         AppendUnusedControlsContent(sb, childNode);

         sb.Append(SDLayoutHelper.EndTableCell());
         sb.Append(SDLayoutHelper.EndTableRow());
         sb.Append(SDLayoutHelper.EndTable());

         layoutNode.InnerXml = sb.ToString();
      }

      /// <summary>
      /// The section is a table built with the collapse-space invisible mode. Each child that
      /// implements IDynamicLayoutDefinitionNode appends its own cells to the single row, in child
      /// order, and receives the old user region node, which may be null.
      /// </summary>
      private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
      {
         sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
         sb.Append(SDLayoutHelper.BeginTableRow());

         // Throws if the UI elements child is missing, which InternalValidateData reports as an
         // error.
         foreach (IDynamicLayoutDefinitionNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
         {
            node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
         }

         sb.Append(SDLayoutHelper.EndTableRow());      
         sb.Append(SDLayoutHelper.EndTable());
      }

      /// <summary>
      /// The ".//" prefix searches descendants of the node the expression is run on, matching the
      /// table whose controlName equals the resolved UserRegion control name.
      /// </summary>
      public string UserRegionXpathSearchExpression
      {
         get
         {
            return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));
         }
      }

      public string GridXpathSearchExpression
      {
          get
          {
              return string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));
          }
      }

      /// <summary>
      /// When a user region already exists, its names are mapped back and its XML is copied
      /// unchanged. Otherwise a fresh region is built, and only for a root layout it contains a
      /// grid wrapping an inner table with one empty row.
      /// </summary>
      private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
      {
         node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);

         if (node != null)
         {
            UpdateLayoutNames(node);

            // For a root layout an existing region without the expected grid is rejected with an
            // exception. The check runs after renaming, against the resolved Grid control name.
            if (LayoutType == DynamicLayoutTypeEnum.RootLayout && node.SelectNodes(GridXpathSearchExpression).Count == 0)
            {
                throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
            }

            sb.Append(node.OuterXml);
            // Returning here skips the default table, so an existing region is never duplicated.
            return;
         }

         sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion"), null, null));
         sb.Append(SDLayoutHelper.BeginTableRow());
         sb.Append(SDLayoutHelper.BeginTableCell());

         if (LayoutType == DynamicLayoutTypeEnum.RootLayout)
         {
            sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable"), null, null));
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
      /// Maps names from the previous generation back to the names currently set in the designer,
      /// so the layout follows renamed variables, tables, actions and text blocks. Nothing changes
      /// when there is no UI elements child.
      /// </summary>
      private void UpdateLayoutNames(XmlNode node)
      {
         var variablesNode = GetChildByType<LayoutDefinitionUIElementsNode>();
         if (variablesNode == null)
            return;

         var listVariablesInternalName = LastGeneratedVariables();

         foreach (XmlNode n in node.SelectNodes("//data"))
         {
            // Every "&" is removed before comparing. For example, "&Var1" is looked up as "Var1".
            // When it is a generated name matching a variable node, it is rewritten to "&" plus
            // that node's current variable name.
            string attribute = n.Attributes["attribute"].Value.Replace("&", "");
            if (listVariablesInternalName.Contains(attribute))
            {
               foreach (LayoutDefinitionVariableNode livn in this.SelectElements<LayoutDefinitionVariableNode>("//Variable"))
               {
                  if (attribute == livn.GetVariableNameUsedInGenerationFromId("Variable"))
                  {
                     n.Attributes["attribute"].Value = "&" + livn.GetVariableNameFromId("Variable");
                     break;
                  }
               }
            }
         }

         // Attribute table nodes are tried first and action table nodes only when none matched,
         // both under the "AttributesTable" id. The first match wins and unmatched names stay as
         // they are.
         foreach (XmlNode n in node.SelectNodes("//table"))
         {
            if (n.Attributes["controlName"] != null && n.Attributes["controlName"].Value != null)
            {
               string controlName = n.Attributes["controlName"].Value;
               bool isAttribute = false;
               foreach (LayoutDefinitionAttributesNode attributesTableNode in variablesNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
               {
                  if (attributesTableNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                  {
                     n.Attributes["controlName"].Value = attributesTableNode.GetControlNameFromId("AttributesTable");
                     isAttribute = true;
                     break;
                  }
               }

               if (!isAttribute)
               {
                  foreach (LayoutDefinitionActionsNode actionsTableNode in variablesNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                  {
                     if (actionsTableNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                     {
                        n.Attributes["controlName"].Value = actionsTableNode.GetControlNameFromId("AttributesTable");
                        break;
                     }
                  }
               }
            }
         }

         // Actions use the same first-match rule, comparing against each action node's generated
         // "Action" control name.
         foreach (XmlNode n in node.SelectNodes("//action"))
         {
            if (n.Attributes["controlName"] != null && n.Attributes["controlName"].Value != null)
            {
               string controlName = n.Attributes["controlName"].Value;
               foreach (LayoutDefinitionActionNode actionNode in variablesNode.GetChildrenByType<LayoutDefinitionActionNode>())
               {
                  if (actionNode.GetControlNameUsedInGenerationFromId("Action") == controlName)
                  {
                     n.Attributes["controlName"].Value = actionNode.GetControlNameFromId("Action");
                     break;
                  }
               }
            }
         }

         // Text blocks are renamed the same way under the "Textblock" id; tables, actions and text
         // blocks are all read from the UI elements child's direct children.
         foreach (XmlNode n in node.SelectNodes("//textblock"))
         {
            if (n.Attributes["controlName"] != null && n.Attributes["controlName"].Value != null)
            {
               string controlName = n.Attributes["controlName"].Value;
               foreach (LayoutDefinitionTextblockNode textblockNode in variablesNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
               {
                  if (textblockNode.GetControlNameUsedInGenerationFromId("Textblock") == controlName)
                  {
                     n.Attributes["controlName"].Value = textblockNode.GetControlNameFromId("Textblock");
                     break;
                  }
               }
            }
         }
      }

      #region IVariablesGenerator Members

      /// <summary>
      /// Contributes no form variables; the sequence is empty rather than null.
      /// </summary>
      public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
      {
         return Enumerable.Empty<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable>();
      }

      #endregion

      #region IMethodsGenerator Members

      /// <summary>
      /// Start, ClientStart and Refresh always get a body made only of a comment. Load gets one
      /// only for a root layout and null otherwise. Any other method id is left to the base
      /// implementation.
      /// </summary>
      public override string GetMethod(MethodDefAttribute method)
      {           
         string methodId = method.InternalId;

         if (methodId == "Start" || methodId == "ClientStart" || methodId == "Refresh")
            return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);      

         if (methodId == "Load")
         {
            if (LayoutType == DynamicLayoutTypeEnum.RootLayout)
               return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
            else
               return null;            
         }

         return base.GetMethod(method);
      }

      /// <summary>
      /// Parses the virtual events part source, then picks the first generated event whose
      /// definition has this InternalId. Returns that event's source, or null when no such event
      /// exists.
      /// </summary>
      internal string GetStandardEventNameSourceFromId(string eventId)
      {
         var generatedEvents = GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source));
         var def = generatedEvents.Keys.FirstOrDefault(d => d.InternalId == eventId);

         if (def == null)
            return null;

         return generatedEvents[def].Source;
      }

      /// <summary>
      /// No method gets parameters from this node.
      /// </summary>
      public string GetMethodParameters(MethodDefAttribute method)
      {         
         return null;
      }

      /// <summary>
      /// "new" hides the base member, so a call through a base-typed reference still runs the base
      /// version rather than this one.
      /// </summary>
      public new bool KeepUserParameters(MethodDefAttribute method)
      {
         return false;
      }

      /// <summary>
      /// Returns one InternalName per direct child of the UI elements node, in child order; throws
      /// when that child is missing.
      /// </summary>
      public override List<string> GetCustomizableContentFields()
      {
         List<string> toReturn = new List<string>();

         foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
         {
            toReturn.Add(node.InternalName);
         } 

         return toReturn;
      }

      /// <summary>
      /// Returns the first event node whose MethodName matches, or null. It throws when there is no
      /// events child, unlike GetLayoutDefinitionEventNodes.
      /// </summary>
      internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
      {
         return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
      }

      internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
      {
         LayoutDefinitionEventsNode node = GetChildByType<LayoutDefinitionEventsNode>();
         
         // A missing events child yields an empty sequence, so callers can enumerate without a
         // null check.
         return (IEnumerable<LayoutDefinitionEventNode>)((node == null) ? null : node.Children.OfType<LayoutDefinitionEventNode>()) ?? Enumerable.Empty<LayoutDefinitionEventNode>();
      } 

      #endregion

      #region INodeGetHelpTopic Members

      /// <summary>
      /// Código para mostrar la ayuda de esta solución al usuario.
      /// </summary>
      public override int GetHelpPageId()
      {
         return 20787;
      }
      #endregion INodeGetHelpTopic Members
   }
}
