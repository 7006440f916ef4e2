/*
 * Turns an existing SD panel into a new dynamic-layout SD panel by reworking a serialized XML copy
 * of the source panel. Execute asks the user, through a series of modal dialogs, for the new
 * object's name, a root table present in every layout, and then the textblocks, variables,
 * actions, action tables and attribute tables inside that root table. Each extraction step adds a
 * child under one UI elements node of the new panel's designer part and rewrites the matching XML
 * elements in place. Each step also appends those elements to a shared list, which later table
 * steps use to skip tables that are already taken. A dialog not closed with OK ends the wizard
 * before anything is saved; otherwise PrepareLayouts trims every layout down to the chosen region,
 * and UpdateSDPanel moves the XML and the needed variables into the new panel, which is then saved
 * and opened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LayoutExtraction;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutExtraction
{
   /// <summary>
   /// Implements the layout extraction wizard for SD Panel objects.
   /// </summary>
   public class LayoutExtractionWizard : DynamicLayoutExtractionWizardImplementation
   {
      #region Overriden methods

      /// <inheritdoc />
      public override void Execute(KBObject kbo)
      {
         // Helpers signal failures by throwing, and the catch below handles all of them, so an
         // exception raised before layout.Save leaves no new object saved.
         try
         {
            string layoutObjectName;
            // Step 1 of the wizard; no object has been created yet, so returning here costs
            // nothing.
            if (!this.GetLayoutObjectName(out layoutObjectName))
            {
               return;
            }

            // Every later edit is made on this serialized copy, and the source panel is only read
            // from again when its variables are cloned.
            XmlDocument xmlDoc = this.GetAbstractXML(kbo);

            string userRegionRootControlName;
            // Step 2 offers only tables whose controlName appears in every layout, because the
            // later XPath queries look up the region table by that name in each layout.
            if (!this.GetUserRegionRootControlName(xmlDoc, out userRegionRootControlName))
            {
               return;
            }

            // The new panel is built before the element dialogs, because each extracted node needs
            // the designer part to generate its control or variable name.
            SDPanel layout = InitializeLayout(layoutObjectName, kbo);
            FormDesignerPart designerPart = layout.Parts.Get<FormDesignerPart>();
            // Every extraction step adds its nodes under this single UI elements node.
            LayoutDefinitionUIElementsNode uIelementsNode = new LayoutDefinitionUIElementsNode(designerPart.RootElement, designerPart);
            designerPart.RootElement.Children.Add(uIelementsNode);

            // Shared by the extraction steps: each step records the XML elements it rewrote, and
            // the actions and attributes table steps leave out any table that contains a recorded
            // element, so the order of steps matters.
            List<XmlNode> usedXmlNodes = new List<XmlNode>();

            // One grid anywhere in the region, in any layout, is enough to pick the grid layout
            // type.
            if (this.UserRegionContainsGrid(userRegionRootControlName, xmlDoc))
            {
               (designerPart.RootElement as LayoutDefinitionRootNode).LayoutType = DynamicLayoutTypeEnum.GridLayout;
               // Throws unless every layout has exactly one grid under the region, so a panel
               // whose layouts disagree is rejected before any dialog for steps 3 to 7 is shown.
               this.UpdateGridControlName(userRegionRootControlName, designerPart.RootElement as LayoutDefinitionRootNode, xmlDoc);
            }
            else
            {
               (designerPart.RootElement as LayoutDefinitionRootNode).LayoutType = DynamicLayoutTypeEnum.SingleLayout;
            }

            // Steps 3 to 7 run in a fixed order, and a dialog not closed with OK at any of them
            // abandons the unsaved in-memory panel.
            if (!this.ExtractTextBlockNodes(userRegionRootControlName, xmlDoc, uIelementsNode, usedXmlNodes))
            {
               return;
            }

            if (!this.ExtractVariableNodes(userRegionRootControlName, xmlDoc, uIelementsNode, usedXmlNodes))
            {
               return;
            }

            if (!this.ExtractActionNodes(userRegionRootControlName, xmlDoc, uIelementsNode, usedXmlNodes))
            {
               return;
            }

            // Runs after the action step, so a table holding an action that was already extracted
            // is not offered as an actions table.
            if (!this.ExtractActionsNodes(userRegionRootControlName, xmlDoc, uIelementsNode, usedXmlNodes))
            {
               return;
            }

            // Runs last, so tables chosen as actions tables, and any table that encloses extracted
            // elements, are excluded.
            if (!this.ExtractAttributesNodes(userRegionRootControlName, xmlDoc, uIelementsNode, usedXmlNodes))
            {
               return;
            }

            // Must come after extraction, because the extraction queries find the region table by
            // its original controlName, and this step renames it.
            PrepareLayouts(xmlDoc, designerPart.RootElement as LayoutDefinitionRootNode, userRegionRootControlName);
            // Copies the needed variables and the rewritten layout XML into the new panel before
            // it is saved.
            this.UpdateSDPanel(layout, kbo as SDPanel, xmlDoc);
            layout.Save();
            ShowSuccessMessages();

            UIServices.DocumentManager.OpenDocument(layout, new OpenDocumentOptions());
         }
         catch (System.Exception ex)
         {
            // The user sees only the exception message; the full exception goes to the event log
            // below, and kbo?.Model passes null when kbo is null.
            System.Windows.Forms.MessageBox.Show(string.Format(Messages.ErrorLayoutExtractorMessage, ex.Message), Messages.ErrorLayoutExtractorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            ErrorHandler.ErrorToEventViewer("Extract layout failed.", ex, kbo?.Model);
         }
      }

      #endregion Overriden methods

      private void ShowSuccessMessages()
      {
         CommonServices.Output.AddLine(Messages.DynamicLayoutExtracted);
      }

      /// <summary>
      /// Wraps the panel's pattern element in a "detail" root element; input that is not an SD
      /// panel throws, and Execute reports it.
      /// </summary>
      private XmlDocument GetAbstractXML(KBObject kbo)
      {
         SDPanel sdPanel = kbo as SDPanel;

         if (sdPanel == null)
         {
            throw new SDPanelDesignerException(Messages.SDObjectNotFound);
         }

         XmlDocument doc = new XmlDocument();
         XmlElement detailEl = doc.CreateElement("detail");
         // ToXml fills the element before it is attached; the element already belongs to doc
         // because doc created it.
         sdPanel.PatternPart.PanelElement.ToXml(detailEl, SerializationFormat.XMLDoc);

         doc.AppendChild(detailEl);

         return doc;
      }

      /// <summary>
      /// Gives the single grid in each layout's region the root's "Grid" control name, so every
      /// layout's grid ends up with the same name.
      /// </summary>
      private void UpdateGridControlName(string userRegionControlName, LayoutDefinitionRootNode root, XmlDocument doc)
      {
         //There is one grid for each layout. They all must have the same ControlName->GridControlName.
         XmlNodeList layouts = doc.SelectNodes("//layout");

         foreach (XmlNode layout in layouts)
         {
            // The region table is looked up by name inside each layout; step 2 only offered names
            // found in all layouts.
            XmlNodeList grids = layout.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(".//grid");
            if (grids.Count != 1)
            {
               throw new SDPanelDesignerException(Messages.SDUserRegionMustContainOneGrid);
            }

            // Given the count check above, this loop body runs exactly once per layout.
            foreach (XmlNode grid in grids)
            {
               grid.Attributes["controlName"].Value = root.GetControlNameFromId("Grid");
            }
         }
      }

      /// <summary>
      /// The out value stays null unless the user confirms with OK, and the caller then stops the
      /// wizard.
      /// </summary>
      private bool GetLayoutObjectName(out string objectName)
      {
         LayoutObjectNameSelection selectionWindow = new LayoutObjectNameSelection();
         selectionWindow.ShowDialog();

         objectName = null;
         if (selectionWindow.DialogResult == System.Windows.Forms.DialogResult.OK)
         {
            objectName = selectionWindow.ObjectName;
            return true;
         }

         return false;
      }

      /// <summary>
      /// Creates the new panel in the source object's model, inside the "DesignerLayouts" folder,
      /// with dynamic layout properties set. It then takes the first responsive SD panel generator
      /// manager it finds; if there is none, no manager is set here.
      /// </summary>
      private static SDPanel InitializeLayout(string objectName, KBObject kbo)
      {
         SDPanel layout = new SDPanel(kbo.Model);
         layout.Name = objectName;
         layout.Parent = Folder.Get(kbo.Model, new QualifiedName("DesignerLayouts"));
         Helpers.SetDynamicLayoutProperties(layout);
         FormDesignerPart designerPart = layout.Parts.Get<FormDesignerPart>();
         IGeneratorManager manager = designerPart.GeneratorManagers.GetGenerators().FirstOrDefault(g => g.GetGeneratedObjectGuid() == ObjClass.SDPanel && g.GeneratorType == ObjectDesignerGeneratorType.Responsive);
         if (manager != null)
         {
            designerPart.SetGeneratorManager(manager);
         }

         (designerPart.RootElement as LayoutDefinitionRootNode).Title = objectName;

         return layout;
      }

      /// <summary>
      /// Each layout is cut down to the region table alone, which becomes the layout's only child
      /// and is renamed to the root's "UserRegion" control name. For example, a layout with a main
      /// table holding a header table and a region table "TblContent" ends up holding only the
      /// renamed TblContent and its content.
      /// </summary>
      private void PrepareLayouts(XmlDocument doc, LayoutDefinitionRootNode root, string userRegionControlName)
      {
         //Change root control (in any layout) to UserRegion
         foreach (XmlNode layout in doc.SelectNodes("//layout"))
         {
            // The region table is captured before the children are removed; removing an ancestor
            // detaches the region along with it, and AppendChild then moves the region table out
            // of that detached subtree.
            XmlNode node = layout.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName));
            while (layout.FirstChild != null)
            {
               layout.RemoveChild(layout.FirstChild);
            }

            node.Attributes["controlName"].Value = root.GetControlNameFromId("UserRegion");

            layout.AppendChild(node);
         }

         //Remove action OnClickEvent
         XmlNodeList actions = doc.SelectNodes("//action");
         foreach (XmlNode action in actions)
         {
            if (action.Attributes["onClickEvent"] != null)
            {
               action.Attributes.Remove(action.Attributes["onClickEvent"]);
            }
         }

         //Remove grid DefaultAction
         XmlNodeList grids = doc.SelectNodes("//grid");
         // The grid's defaultAction is dropped in every layout as well.
         foreach (XmlNode grid in grids)
         {
            if (grid.Attributes["defaultAction"] != null)
            {
               grid.Attributes.Remove(grid.Attributes["defaultAction"]);
            }
         }
      }

      /// <summary>
      /// The designer's UpdateObject is called both before and after the XML swap below.
      /// </summary>
      private void UpdateSDPanel(SDPanel layout, SDPanel original, XmlDocument doc)
      {
         FormDesignerPart designerPart = layout.Parts.Get<FormDesignerPart>();
         designerPart.UpdateObject(true);

         VariablesPart originalVarsPart = original.GetPart<VariablesPart>();
         VariablesPart layoutVarsPart = layout.GetPart<VariablesPart>();

         foreach (XmlNode childNode in doc.SelectNodes("//data"))
         {
            // Removing '&' turns a data element's attribute into a variable name. Names created by
            // ExtractVariableNodes are handled the same way, so they are copied only if the source
            // panel has a variable with that name.
            string attribute = childNode.Attributes["attribute"].Value.Replace("&", "");
            // Variables the new panel already has are not cloned again, so repeated data elements
            // add nothing new.
            if (layoutVarsPart.GetVariable(attribute) == null)
            {
               Variable originalVariable = originalVarsPart.GetVariable(attribute);
               if (originalVariable != null)
               {
                  layoutVarsPart.Add(originalVariable.Clone(layoutVarsPart));
               }
            }

            // The designer will get the variables from the model upon generation/save
            new SDPanelHelper(layout).SetVariablesPart(layoutVarsPart);
         }

         // Builds a fresh detail element from the new panel, keeps whatever ToXml writes on the
         // root element itself, and replaces all of its content with the edited source copy before
         // loading it back into the panel.
         XmlDocument updatedLayoutXmlDoc = new XmlDocument();
         XmlElement detailEl = updatedLayoutXmlDoc.CreateElement("detail");
         updatedLayoutXmlDoc.AppendChild(detailEl);
         layout.PatternPart.PanelElement.ToXml(updatedLayoutXmlDoc.DocumentElement, SerializationFormat.XMLDoc);
         updatedLayoutXmlDoc.DocumentElement.InnerXml = doc.DocumentElement.InnerXml;
         layout.PatternPart.PanelElement.FromXml(updatedLayoutXmlDoc.DocumentElement, SerializationFormat.XMLDoc);

         designerPart.UpdateObject(true);
      }

      /// <summary>
      /// Searches whole layouts because the region name is null; only the first component in the
      /// dialog's result is used.
      /// </summary>
      private bool GetUserRegionRootControlName(XmlDocument doc, out string controlName)
      {
         ICollection<DetectedUIComponent> commonControls = this.GetControlsCommonToAllLayouts(doc, null, "table");
         ComponentAbstractionSelection selectionWindow = new ComponentAbstractionSelection("Layout extraction wizard", "Step 2 - Select layout root", "SDDynamicLayout", Messages.LayoutExtraction_SelectUCRoot, true, commonControls);
         selectionWindow.ShowDialog();
         if (selectionWindow.DialogResult == System.Windows.Forms.DialogResult.OK)
         {
            controlName = selectionWindow.Result.First().ControlName;
            return true;
         }

         controlName = null;
         return false;
      }

      /// <summary>
      /// Candidates are textblocks found under the region in any layout, not only in all of them.
      /// </summary>
      private bool ExtractTextBlockNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
      {
         // Extract textblocks nodes in the User Region only.
         ICollection<DetectedUIComponent> commonControls = this.GetControlsInAnyLayout(doc, userRegionControlName, "textblock");
         ComponentAbstractionSelection selectionWindow = new ComponentAbstractionSelection("Layout extraction wizard", "Step 3 - Select textblock dynamic components", "Textblock", Messages.LayoutExtraction_SelectTextblocks, false, commonControls);
         selectionWindow.ShowDialog();
         if (selectionWindow.DialogResult == System.Windows.Forms.DialogResult.OK)
         {
            foreach (DetectedUIComponent detectedComponent in selectionWindow.Result)
            {
               LayoutDefinitionTextblockNode newNode = new LayoutDefinitionTextblockNode(uiElementsNode, uiElementsNode.FormDesignerPart);
               // The dialog's internal name is passed only as a candidate; the caption below is
               // taken from the node's InternalName after AddNewChild.
               newNode.CandidateInternalName = detectedComponent.InternalName;
               uiElementsNode.AddNewChild(newNode);
               // The XPath covers the whole document, so textblocks with this name are rewritten
               // in every layout. Any of them outside the region are discarded later by
               // PrepareLayouts.
               foreach (XmlNode textblock in doc.SelectNodes(string.Format("//textblock[@controlName='{0}']", detectedComponent.ControlName)))
               {
                  textblock.Attributes["controlName"].Value = newNode.GetControlNameFromId("Textblock");
                  textblock.Attributes["caption"].Value = newNode.InternalName;
                  usedXmlNodes.Add(textblock);
               }
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// Candidates are data elements keyed by their attribute value, for example "&amp;Total", and
      /// the dialog shows that value with '&amp;' removed.
      /// </summary>
      private bool ExtractVariableNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
      {
         ICollection<DetectedUIComponent> commonControls = this.GetDataInAnyLayout(doc, userRegionControlName);
         ComponentAbstractionSelection selectionWindow = new ComponentAbstractionSelection("Layout extraction wizard", "Step 4 - Select variable dynamic components", "Variable", Messages.LayoutExtraction_SelectVariables, false, commonControls);
         selectionWindow.ShowDialog();
         if (selectionWindow.DialogResult == System.Windows.Forms.DialogResult.OK)
         {
            foreach (DetectedUIComponent detectedComponent in selectionWindow.Result)
            {
               LayoutDefinitionVariableNode newNode = new LayoutDefinitionVariableNode(uiElementsNode, uiElementsNode.FormDesignerPart);
               newNode.CandidateInternalName = detectedComponent.InternalName;
               uiElementsNode.AddNewChild(newNode);
               foreach (XmlNode data in doc.SelectNodes(string.Format("//data[@attribute='{0}']", detectedComponent.ControlName)))
               {
                  // The '&' prefix is put back, so "&Total" becomes "&" plus the variable name
                  // generated by the new node.
                  data.Attributes["attribute"].Value = "&" + newNode.GetVariableNameFromId("Variable");
                  usedXmlNodes.Add(data);
               }
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// Action candidates come from the region in any layout; every action with the chosen name is
      /// renamed and loses its onClickEvent attribute.
      /// </summary>
      private bool ExtractActionNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
      {
         ICollection<DetectedUIComponent> commonControls = this.GetControlsInAnyLayout(doc, userRegionControlName, "action");
         ComponentAbstractionSelection selectionWindow = new ComponentAbstractionSelection("Layout extraction wizard", "Step 5 - Select action dynamic components", "Action", Messages.LayoutExtraction_SelectActions, false, commonControls);
         selectionWindow.ShowDialog();
         if (selectionWindow.DialogResult == System.Windows.Forms.DialogResult.OK)
         {
            foreach (DetectedUIComponent detectedComponent in selectionWindow.Result)
            {
               LayoutDefinitionActionNode newNode = new LayoutDefinitionActionNode(uiElementsNode, uiElementsNode.FormDesignerPart);
               newNode.CandidateInternalName = detectedComponent.InternalName;
               uiElementsNode.AddNewChild(newNode);
               foreach (XmlNode data in doc.SelectNodes(string.Format("//action[@controlName='{0}']", detectedComponent.ControlName)))
               {
                  data.Attributes["controlName"].Value = newNode.GetControlNameFromId("Action");
                  data.Attributes.Remove(data.Attributes["onClickEvent"]);
                  usedXmlNodes.Add(data);
               }
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// Chosen tables get the node's "AttributesTable" control name and lose all their children,
      /// so only the table element and its attributes stay in the layout.
      /// </summary>
      private bool ExtractActionsNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
      {
         // Candidates depend on the elements recorded by steps 3 to 5.
         ICollection<DetectedUIComponent> commonControls = this.GetActionsTablesInAnyLayout(doc, userRegionControlName, usedXmlNodes);
         ComponentAbstractionSelection selectionWindow = new ComponentAbstractionSelection("Layout extraction wizard", "Step 6 - Select actions dynamic components", "Actions", Messages.LayoutExtraction_SelectActionss, false, commonControls);
         selectionWindow.ShowDialog();
         if (selectionWindow.DialogResult == System.Windows.Forms.DialogResult.OK)
         {
            foreach (DetectedUIComponent detectedComponent in selectionWindow.Result)
            {
               LayoutDefinitionActionsNode newNode = new LayoutDefinitionActionsNode(uiElementsNode, uiElementsNode.FormDesignerPart);
               newNode.CandidateInternalName = detectedComponent.InternalName;
               uiElementsNode.AddNewChild(newNode);
               foreach (XmlNode table in doc.SelectNodes(string.Format("//table[@controlName='{0}']", detectedComponent.ControlName)))
               {
                  table.Attributes["controlName"].Value = newNode.GetControlNameFromId("AttributesTable");

                  // Emptying the table also drops any actions inside it.
                  while (table.FirstChild != null)
                  {
                     table.RemoveChild(table.FirstChild);
                  }

                  // Recording the emptied table excludes it, and every table that encloses it,
                  // from the attributes step.
                  usedXmlNodes.Add(table);
               }
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// Works like the actions table step, except for how the candidate tables are chosen.
      /// </summary>
      private bool ExtractAttributesNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
      {
         ICollection<DetectedUIComponent> commonControls = this.GetAttributesTablesInAnyLayout(doc, userRegionControlName, usedXmlNodes);
         ComponentAbstractionSelection selectionWindow = new ComponentAbstractionSelection("Layout extraction wizard", "Step 7 - Select attributes dynamic components", "Attributes", Messages.LayoutExtraction_SelectAttributes, false, commonControls);
         selectionWindow.ShowDialog();
         if (selectionWindow.DialogResult == System.Windows.Forms.DialogResult.OK)
         {
            foreach (DetectedUIComponent detectedComponent in selectionWindow.Result)
            {
               LayoutDefinitionAttributesNode newNode = new LayoutDefinitionAttributesNode(uiElementsNode, uiElementsNode.FormDesignerPart);
               newNode.CandidateInternalName = detectedComponent.InternalName;
               uiElementsNode.AddNewChild(newNode);
               // Every table with the chosen name is renamed and emptied; it is recorded so that
               // it counts as used.
               foreach (XmlNode table in doc.SelectNodes(string.Format("//table[@controlName='{0}']", detectedComponent.ControlName)))
               {
                  table.Attributes["controlName"].Value = newNode.GetControlNameFromId("AttributesTable");

                  while (table.FirstChild != null)
                  {
                     table.RemoveChild(table.FirstChild);
                  }

                  usedXmlNodes.Add(table);
               }
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// Starts from the first layout's elements of the given type, searched under the region table
      /// or, when the name is null, the whole layout. Each one is kept only if every layout has an
      /// element of that type with the same controlName under its matching root. For example, with
      /// layouts A and B, a table T1 in both is kept, T2 only in A is dropped, and a table only in
      /// B is never considered.
      /// </summary>
      private ICollection<DetectedUIComponent> GetControlsCommonToAllLayouts(XmlDocument xmlDoc, string userRegionControlName, string elementType)
      {
         ICollection<DetectedUIComponent> commonControls = new Collection<DetectedUIComponent>();
         XmlNode oneLayout = xmlDoc.SelectSingleNode("//layout");
         XmlNodeList oneLayoutElements;
         if (userRegionControlName == null)
         {
            oneLayoutElements = oneLayout.SelectNodes(string.Format(@".//{0}", elementType));
         }
         else
         {
            oneLayoutElements = oneLayout.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(string.Format(@".//{0}", elementType));
         }

         foreach (XmlNode elementN in oneLayoutElements)
         {
            bool isCommonToAllLayouts = true;
            XmlNodeList layouts = xmlDoc.SelectNodes("//layout");
            foreach (XmlNode layoutN in layouts)
            {
               XmlNode currentLayoutRoot;

               if (userRegionControlName == null)
               {
                  currentLayoutRoot = layoutN;
               }
               else
               {
                  currentLayoutRoot = layoutN.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName));
               }
               if (currentLayoutRoot.SelectSingleNode(string.Format(@".//{0}[@controlName='{1}']", elementType, elementN.Attributes["controlName"].Value)) == null)
               {
                  isCommonToAllLayouts = false;
                  break;
               }
            }

            if (isCommonToAllLayouts)
            {
               // The last argument is an empty string here, while the "any layout" helpers pass
               // the control name.
               DetectedUIComponent component = new DetectedUIComponent(elementType, elementN.Attributes["controlName"].Value, false, "");
               commonControls.Add(component);
            }
         }

         return commonControls;
      }

      /// <summary>
      /// Collects the union of matching elements across the region of every layout, with duplicate
      /// controlNames removed so the first one found is kept.
      /// </summary>
      private ICollection<DetectedUIComponent> GetControlsInAnyLayout(XmlDocument doc, string userRegionControlName, string elementType)
      {
         ICollection<DetectedUIComponent> commonControls = new Collection<DetectedUIComponent>();

         XmlNodeList layouts = doc.SelectNodes("//layout");
         foreach (XmlNode layoutN in layouts)
         {
            XmlNodeList layoutElements = layoutN.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(string.Format(@".//{0}", elementType));
            foreach (XmlNode elementN in layoutElements)
            {
               string controlName = elementN.Attributes["controlName"].Value;
               if (commonControls.All(c => c.ControlName != controlName))
               {
                  DetectedUIComponent component = new DetectedUIComponent(elementType, controlName, false, controlName);
                  commonControls.Add(component);
               }
            }
         }

         return commonControls;
      }

      /// <summary>
      /// Does the same as GetControlsInAnyLayout for data elements, keyed by the attribute value
      /// instead of a controlName.
      /// </summary>
      private ICollection<DetectedUIComponent> GetDataInAnyLayout(XmlDocument doc, string userRegionControlName)
      {
         ICollection<DetectedUIComponent> commonControls = new Collection<DetectedUIComponent>();

         XmlNodeList layouts = doc.SelectNodes("//layout");
         foreach (XmlNode layoutN in layouts)
         {
            XmlNodeList layoutElements = layoutN.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(@".//data");
            foreach (XmlNode elementN in layoutElements)
            {
               string controlName = elementN.Attributes["attribute"].Value;
               if (commonControls.All(c => c.ControlName != controlName))
               {
                  DetectedUIComponent component = new DetectedUIComponent(@"data", controlName, false, controlName.Replace("&", System.String.Empty));
                  commonControls.Add(component);
               }
            }
         }

         return commonControls;
      }

      /// <summary>
      /// A table with no child elements also qualifies, because the count of disallowed descendants
      /// is then zero. The region table itself is never a candidate, because .//table selects only
      /// its descendants.
      /// </summary>
      private ICollection<DetectedUIComponent> GetActionsTablesInAnyLayout(XmlDocument doc, string userRegionControlName, List<XmlNode> usedNodes)
      {
         // Get tables inside the User Region that hold only rows, cells, tables and actions, none of them already used
         ICollection<DetectedUIComponent> commonControls = new Collection<DetectedUIComponent>();

         XmlNodeList layouts = doc.SelectNodes("//layout");
         foreach (XmlNode layoutN in layouts)
         {
            XmlNodeList layoutTables = layoutN.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(@".//table");
            foreach (XmlNode tableN in layoutTables)
            {
               bool isUsed = false;
               foreach (XmlNode des in tableN.SelectNodes(@".//*"))
               {
                  // Comparison is by node reference, so only the exact elements rewritten by
                  // earlier steps count as used.
                  if (usedNodes.Any(node => node == des))
                  {
                     isUsed = true;
                     break;
                  }
               }

               if (!isUsed && tableN.SelectNodes(@".//*[not(self::row or self::cell or self::table or self::action)]").Count == 0)
               {
                  string controlName = tableN.Attributes["controlName"].Value;
                  if (commonControls.All(c => c.ControlName != controlName))
                  {
                     DetectedUIComponent component = new DetectedUIComponent("table", controlName, false, controlName);
                     commonControls.Add(component);
                  }
               }
            }
         }

         return commonControls;
      }

      /// <summary>
      /// Unlike the actions table search, any kind of content is allowed, but the table itself must
      /// not be recorded. For example, an outer table holding an extracted textblock is not
      /// offered, while a table holding only unextracted attributes is.
      /// </summary>
      private ICollection<DetectedUIComponent> GetAttributesTablesInAnyLayout(XmlDocument doc, string userRegionControlName, List<XmlNode> usedNodes)
      {
         // Get tables inside the User Region that are not used themselves and have no used descendants
         ICollection<DetectedUIComponent> commonControls = new Collection<DetectedUIComponent>();

         XmlNodeList layouts = doc.SelectNodes("//layout");
         foreach (XmlNode layoutN in layouts)
         {
            XmlNodeList layoutTables = layoutN.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(@".//table");
            foreach (XmlNode candidate in layoutTables)
            {
               bool isUsed = false;
               if (usedNodes.Any(n => candidate == n))
               {
                  isUsed = true;
               }

               if (!isUsed)
               {
                  foreach (XmlNode des in candidate.SelectNodes(@".//*"))
                  {
                     if (usedNodes.Any(node => node == des))
                     {
                        isUsed = true;
                        break;
                     }
                  }
               }

               if (!isUsed)
               {
                  string controlName = candidate.Attributes["controlName"].Value;
                  if (commonControls.All(c => c.ControlName != controlName))
                  {
                     DetectedUIComponent component = new DetectedUIComponent("table", controlName, false, controlName);
                     commonControls.Add(component);
                  }
               }
            }
         }

         return commonControls;
      }

      /// <summary>
      /// Returns on the first grid found in any layout's region; it is false only when no layout
      /// has one.
      /// </summary>
      private bool UserRegionContainsGrid(string userRegionControlName, XmlDocument doc)
      {
         foreach (XmlNode layoutN in doc.SelectNodes("//layout"))
         {
            foreach (XmlNode grid in layoutN.SelectSingleNode(string.Format(@".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(@".//grid"))
            {
               return true;
            }
         }

         return false;
      }
   }
}
