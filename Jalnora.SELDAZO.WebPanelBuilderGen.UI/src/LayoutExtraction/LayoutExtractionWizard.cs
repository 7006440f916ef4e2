/*
 * Turns an existing web panel whose form is abstract into a new dynamic layout object by walking
 * the user through a chain of selection dialogs. Execute loads the panel's abstract form XML and
 * asks for a name and a root table, the user region. It then runs the textblock, variable, action,
 * actions-table and attributes-table steps in a fixed order, each adding configuration nodes to
 * the new layout and renaming the matching XML elements in place. The XmlDocument and the
 * usedXmlNodes list are shared by every step, so later steps see earlier renames and skip tables
 * that already hold chosen elements. The edited XML finally becomes the new object's web form,
 * which is saved and opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.LayoutExtraction;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using System.Xml;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.LayoutExtraction
{
    /// <summary>
    /// Wizard that builds the layout object; it has no fields, so all state travels through
    /// Execute's locals and the arguments passed to the helpers.
    /// </summary>
    public class LayoutExtractionWizard : DynamicLayoutExtractionWizardImplementation
    {
        /// <summary>
        /// Cancelling any dialog returns early, before the Save call near the end. Any exception in
        /// the chain, including the WebPanelDesignerException thrown by the helpers, is shown in a
        /// message box, logged and written to the output instead of propagating to the caller.
        /// </summary>
        public override void Execute(KBObject kbo)
        {
            try
            {
                string layoutObjectName;
                if (!GetLayoutObjectName(out layoutObjectName))
                    return;

                // Loaded before the root selection because the candidate tables offered in that
                // dialog come from this document.
                XmlDocument xmlDoc = GetAbstractXML(kbo);

                string userRegionControlName;
                if (!GetUserRegionRootControlName(xmlDoc, out userRegionControlName))
                    return;

                // Created only once the name and root are known; it is placed in the
                // DesignerLayouts folder of the source object's model.
                WebPanel layout = InitializeLayout(layoutObjectName, kbo);
                var formDesignerPart = layout.Parts.Get<FormDesignerPart>();
                // The layout's root comes with its UI elements node (a required child); the components go there.
                LayoutDefinitionUIElementsNode uiElementsNode = formDesignerPart.RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
                // Collects every XML element claimed by a step, so the actions-table and
                // attributes-table steps can leave out tables that are, or contain, already
                // claimed elements.
                List<XmlNode> usedXmlNodes = new List<XmlNode>();

                //Set the default layout as Grid if there are Grids and as without underlying
                // provider if there are no Grids
                if (UserRegionContainsGrid(userRegionControlName, xmlDoc))
                {
                    ((formDesignerPart.RootElement as LayoutDefinitionRootNode)).LayoutType = DynamicLayoutTypeEnum.Grid;
                    // Throws unless the user region holds exactly one grid, so a region with two
                    // grids aborts the whole wizard through the catch block.
                    UpdateGridControlName(userRegionControlName, (formDesignerPart.RootElement as LayoutDefinitionRootNode), xmlDoc);
                }
                else
                {
                    ((formDesignerPart.RootElement as LayoutDefinitionRootNode)).LayoutType = DynamicLayoutTypeEnum.StaticCode;
                }

                //Extract any other layout element from the UserRegion
                if (!ExtractTextBlockNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
                    return;
                // The order of these steps matters: steps 6 and 7 filter their candidates by
                // usedXmlNodes, which only the earlier steps fill. For instance, a table holding a
                // textblock chosen in step 3 is never offered as an actions or attributes table.
                if (!ExtractVariableNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
                    return;
                if (!ExtractActionNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
                    return;
                if (!ExtractActionsNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
                    return;
                if (!ExtractAttributesNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
                    return;

                // Runs after all renames because it keeps only the user-region table of each
                // layout and discards everything around it.
                PrepareLayout(xmlDoc, formDesignerPart.RootElement as LayoutDefinitionRootNode, userRegionControlName);

                // The source panel is passed so that variables referenced by the remaining data
                // elements can be copied from it.
                UpdateWebPanel(layout, kbo as WebPanel, xmlDoc);

                KBObjectUtils.Save(layout);

                ShowSuccessMessages();

                // Reached only after the save has succeeded.
                UIServices.DocumentManager.OpenDocument(layout, new OpenDocumentOptions());
            }
            catch (System.Exception e)
            {
                // Only e.Message goes into the dialog text; the full exception goes to the event
                // viewer and the SELDAZO output. The kbo?.Model expression keeps the logging call
                // working when kbo is null.
                MessageBox.Show(String.Format(Messages.ErrorLayoutExtractorMessage, e.Message),
    Messages.ErrorLayoutExtractorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ErrorHandler.ErrorToEventViewer("Extract layout failed", e, kbo?.Model);
                SELDAZOOutput.Error(e);
            }
        }

        private void ShowSuccessMessages()
        {
            // A single line on the shared output pane; success shows no dialog.
            CommonServices.Output.AddLine(Messages.DynamicLayoutExtracted);
        }

        /// <summary>
        /// Returns the panel's editable web form content parsed as XML. Both checks throw
        /// WebPanelDesignerException, one when the object is not a WebPanel and one when its form
        /// root is not abstract, and Execute turns either into an error message.
        /// </summary>
        private XmlDocument GetAbstractXML(KBObject kbo)
        {
            WebPanel wpObj = kbo as WebPanel;
            if (wpObj == null)
            {
                throw new WebPanelDesignerException(Messages.ObjectToExtractNotFound);
            }

            if (!WebLayoutHelper.WebPanelFormRootIsAbstract(wpObj))
            {
                throw new WebPanelDesignerException(Messages.PELRETECLayoutObjectDoesNotContainAbstractForm);
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(wpObj.WebForm.EditableContent);
            return doc;
        }

        private void UpdateGridControlName(string userRegionControlName, LayoutDefinitionRootNode root, XmlDocument doc)
        {
            // With a Grid layout, the user region must hold exactly one grid, otherwise this throws.
            // That single grid is renamed to the layout's "Grid" control.
            var userRegionNode = doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName));
            // Only grids under the first table in document order with this controlName are
            // counted.
            var userRegionGrids = userRegionNode.SelectNodes(".//grid");
            if (userRegionGrids.Count != 1)
            {
                throw new WebPanelDesignerException(Messages.SDUserRegionMustContainOneGrid);
            }

            foreach (XmlNode grid in userRegionGrids)
            {
                grid.Attributes["controlName"].Value = root.GetControlNameFromId("Grid");
            }
        }

        /// <summary>
        /// Shows the name dialog modally. Any result other than OK yields false with objectName
        /// null, which makes Execute stop before anything is created.
        /// </summary>
        private bool GetLayoutObjectName(out string objectName)
        {
            LayoutObjectNameSelection genericWindow = new LayoutObjectNameSelection();
            genericWindow.ShowDialog();

            objectName = null;
            if (genericWindow.DialogResult == DialogResult.OK)
            {
                objectName = genericWindow.ObjectName;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the in-memory WebPanel for the layout in this order: name, folder, dynamic-layout
        /// properties, then the generator. The generator chosen is the first one whose generated
        /// object is a WebPanel and whose type is the dynamic layout generator; when none matches,
        /// SetGeneratorManager is not called. The root's title is set to the object name.
        /// </summary>
        private static WebPanel InitializeLayout(string objectName, KBObject kbo)
        {
            var layout = new WebPanel(kbo.Model)
            {
                Name = objectName,
                Parent = Folder.Get(kbo.Model, new QualifiedName("DesignerLayouts")),
            };

            ObjectDesigner.Helpers.SetDynamicLayoutProperties(layout);
            var formDesignerPart = layout.Parts.Get<FormDesignerPart>();
            var generator = formDesignerPart.GeneratorManagers.GetGenerators().FirstOrDefault(g => g.GetGeneratedObjectGuid() == ObjClass.WebPanel && g.GeneratorType == Jalnora.SELDAZO.ObjectDesigner.Interop.ObjectDesignerGeneratorType.DynamicLayoutGenerator);
            
            if (generator != null)
            {
                formDesignerPart.SetGeneratorManager(generator);
            }
            (formDesignerPart.RootElement as LayoutDefinitionRootNode).Title = objectName;
            return layout;
        }

        /// <summary>
        /// Makes two passes over the edited XML. First, each layout element is emptied and given
        /// back only its user-region table, renamed to the root's UserRegion control name. The
        /// table reference stays usable after its ancestor is removed, so appending it makes it the
        /// layout's sole child; for example, a layout holding a header table, the region table and
        /// a footer ends up holding just the renamed region table. Every layout must contain a
        /// table with that controlName, otherwise node is null and the rename throws. Second,
        /// onClickEvent is stripped from every action left in the document.
        /// </summary>
        private void PrepareLayout(XmlDocument doc, LayoutDefinitionRootNode root, string userRegionControlName)
        {
            XmlNodeList nodes = doc.SelectNodes("//layout");
            foreach (XmlNode layout in nodes)
            {
                var node = layout.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName));
                while (layout.FirstChild != null)
                {
                    layout.RemoveChild(layout.FirstChild);
                }

                node.Attributes["controlName"].Value = root.GetControlNameFromId("UserRegion");
                layout.AppendChild(node);
            }

            XmlNodeList actions = doc.SelectNodes("//action");
            foreach (XmlNode action in actions)
            {
                if (action.Attributes["onClickEvent"] != null)
                {
                    action.Attributes.Remove(action.Attributes["onClickEvent"]);
                }
            }
        }

        /// <summary>
        /// The designer part is pushed to the object first, then missing variables are copied, then
        /// the form XML is written and converted, and finally the designer part is updated once
        /// more. For each data element all ampersands are removed to get the variable name, so
        /// attribute "&amp;Total" looks up "Total". A variable is cloned from the source panel only
        /// when the new object lacks it and the source has it. Names found in neither are skipped
        /// silently, and a name repeated across data elements is copied once because the first copy
        /// makes the lookup non-null.
        /// </summary>
        private void UpdateWebPanel(WebPanel layout, WebPanel original, XmlDocument doc)
        {
            var newFormDesignerPart = layout.Parts.Get<FormDesignerPart>();
            newFormDesignerPart.UpdateObject(true);

            var originalVariablesPart = original.Parts.Get<VariablesPart>();
            var newVariablesPart = layout.Parts.Get<VariablesPart>();

            foreach (XmlNode data in doc.SelectNodes("//data"))
            {
                string variableName = data.Attributes["attribute"].Value.Replace("&", "");
                if (newVariablesPart.GetVariable(variableName) == null)
                {
                    Variable dynamicLayoutVariable = originalVariablesPart.GetVariable(variableName);
                    if (dynamicLayoutVariable != null)
                    {
                        newVariablesPart.Add(dynamicLayoutVariable.Clone(newVariablesPart));
                    }
                }
            }

            newVariablesPart.Save();

            // The web form receives the document after PrepareLayout and all renames, so it holds
            // only the user region carrying the layout's control names.
            layout.Parts.Get<WebFormPart>().EditableContent = doc.OuterXml;
            layout.Parts.Get<WebFormPart>().EditableToStored(new OutputMessages());
            newFormDesignerPart.UpdateObject(true);
        }

        /// <summary>
        /// Offers every table inside the first layout element as a possible root; passing null to
        /// GetControlsCommonToAllLayouts searches the whole layout rather than a region. Only the
        /// first selected entry is used as the user-region control name, and cancelling returns
        /// false with the name null.
        /// </summary>
        private bool GetUserRegionRootControlName(XmlDocument doc, out string controlName)
        {
            // we need to get all the components that appear inside a layout node 
            ICollection<DetectedUIComponent> candidates = GetControlsCommonToAllLayouts(doc, null, "table");

            ComponentAbstractionSelection genericWindow = new ComponentAbstractionSelection("Layout extraction wizard",
                "Step 2 - Select layout root",
                "SDDynamicLayout", Messages.LayoutExtraction_SelectUCRoot, true, candidates);

            genericWindow.ShowDialog();

            if (genericWindow.DialogResult == DialogResult.OK)
            {
                controlName = genericWindow.Result.First().ControlName;
            }
            else
            {
                controlName = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Step 3. Candidates are the textblocks inside the user region, one per control name. For
        /// each selected candidate a textblock config node is added to the UI elements node. Then
        /// every textblock in the whole document with that control name, in any layout, gets the
        /// node's Textblock control name and has its caption replaced by the node's internal name,
        /// and each is recorded as used. Cancelling returns false, which ends the wizard.
        /// </summary>
        private bool ExtractTextBlockNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
        {
            ICollection<DetectedUIComponent> candidates = GetControlsInAnyLayout(doc, userRegionControlName, "textblock");

            ComponentAbstractionSelection genericWindow = new ComponentAbstractionSelection("Layout extraction wizard",
                "Step 3 - Select textblock dynamic components",
                "Textblock", Messages.LayoutExtraction_SelectTextblocks, false, candidates);

            genericWindow.ShowDialog();

            if (genericWindow.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent result in genericWindow.Result)
                {
                    var configNode = new LayoutDefinitionTextblockNode(uiElementsNode, uiElementsNode.FormDesignerPart)
                    {
                        CandidateInternalName = result.InternalName
                    };
                    uiElementsNode.AddNewChild(configNode);

                    var nodes = doc.SelectNodes(String.Format("//textblock[@controlName='{0}']", result.ControlName));

                    foreach (XmlNode node in nodes)
                    {
                        node.Attributes["controlName"].Value = configNode.GetControlNameFromId("Textblock");
                        node.Attributes["caption"].Value = configNode.InternalName;

                        usedXmlNodes.Add(node);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Step 4 works on data elements keyed by their attribute value rather than controlName.
        /// For example, a data element with attribute "&amp;Total" becomes a candidate whose
        /// control name is "&amp;Total" and whose internal name is "Total". Once chosen, every data
        /// element with attribute "&amp;Total" is rewritten to "&amp;" plus the config node's
        /// Variable name and recorded as used.
        /// </summary>
        private bool ExtractVariableNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
        {
            ICollection<DetectedUIComponent> candidates = GetDataInAnyLayout(doc, userRegionControlName);

            ComponentAbstractionSelection genericWindow = new ComponentAbstractionSelection("Layout extraction wizard",
                "Step 4 - Select variable dynamic components",
                "Variable", Messages.LayoutExtraction_SelectVariables, false, candidates);

            genericWindow.ShowDialog();

            if (genericWindow.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent result in genericWindow.Result)
                {
                    var configNode = new LayoutDefinitionVariableNode(uiElementsNode, uiElementsNode.FormDesignerPart)
                    {
                        CandidateInternalName = result.InternalName
                    };
                    uiElementsNode.AddNewChild(configNode);

                    var nodes = doc.SelectNodes(String.Format("//data[@attribute='{0}']", result.ControlName));

                    foreach (XmlNode node in nodes)
                    {
                        // The ampersand prefix is kept here, and UpdateWebPanel strips it again to
                        // look up the plain variable name.
                        node.Attributes["attribute"].Value = "&" + configNode.GetVariableNameFromId("Variable");
                        usedXmlNodes.Add(node);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Step 5 for action elements: each chosen action gets the config node's Action control
        /// name in every layout, loses its onClickEvent attribute and is recorded as used.
        /// </summary>
        private bool ExtractActionNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
        {
            ICollection<DetectedUIComponent> candidates = GetControlsInAnyLayout(doc, userRegionControlName, "action");

            ComponentAbstractionSelection genericWindow = new ComponentAbstractionSelection("Layout extraction wizard",
                "Step 5 - Select action dynamic components",
                "Action", Messages.LayoutExtraction_SelectActions, false, candidates);

            genericWindow.ShowDialog();

            if (genericWindow.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent result in genericWindow.Result)
                {
                    var configNode = new LayoutDefinitionActionNode(uiElementsNode, uiElementsNode.FormDesignerPart)
                    {
                        CandidateInternalName = result.InternalName
                    };
                    uiElementsNode.AddNewChild(configNode);

                    var nodes = doc.SelectNodes(String.Format("//action[@controlName='{0}']", result.ControlName));

                    foreach (XmlNode node in nodes)
                    {
                        node.Attributes["controlName"].Value = configNode.GetControlNameFromId("Action");
                        node.Attributes.Remove(node.Attributes["onClickEvent"]);

                        usedXmlNodes.Add(node);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Step 6 offers tables in the user region that hold nothing but rows, cells, tables and
        /// actions, and that contain no element claimed in steps 3 to 5. Each chosen table is
        /// renamed in every layout and stripped of all its children. The emptied table is then
        /// recorded as used, which keeps it out of step 7.
        /// </summary>
        private bool ExtractActionsNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
        {
            ICollection<DetectedUIComponent> candidates = GetActionsTablesInAnyLayout(doc, userRegionControlName, usedXmlNodes);

            ComponentAbstractionSelection genericWindow = new ComponentAbstractionSelection("Layout extraction wizard",
                "Step 6 - Select actions dynamic components",
                "Actions", Messages.LayoutExtraction_SelectActionss, false, candidates);

            genericWindow.ShowDialog();

            if (genericWindow.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent result in genericWindow.Result)
                {
                    var configNode = new LayoutDefinitionActionsNode(uiElementsNode, uiElementsNode.FormDesignerPart)
                    {
                        CandidateInternalName = result.InternalName
                    };
                    uiElementsNode.AddNewChild(configNode);

                    var nodes = doc.SelectNodes(String.Format("//table[@controlName='{0}']", result.ControlName));

                    foreach (XmlNode node in nodes)
                    {
                        node.Attributes["controlName"].Value = configNode.GetControlNameFromId("AttributesTable");
                        while (node.FirstChild != null)
                        {
                            node.RemoveChild(node.FirstChild);
                        }

                        usedXmlNodes.Add(node);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Step 7 offers any remaining table of the user region that is not itself claimed and
        /// contains no claimed element; this also leaves out the tables picked in step 6. Chosen
        /// tables are renamed in every layout and emptied, as in step 6.
        /// </summary>
        private bool ExtractAttributesNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
        {
            ICollection<DetectedUIComponent> candidates = GetAttributesTablesInAnyLayout(doc, userRegionControlName, usedXmlNodes);

            ComponentAbstractionSelection genericWindow = new ComponentAbstractionSelection("Layout extraction wizard",
                "Step 7 - Select attributes dynamic components",
                "Attributes", Messages.LayoutExtraction_SelectAttributes, false, candidates);

            genericWindow.ShowDialog();

            if (genericWindow.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent result in genericWindow.Result)
                {
                    var configNode = new LayoutDefinitionAttributesNode(uiElementsNode, uiElementsNode.FormDesignerPart)
                    {
                        CandidateInternalName = result.InternalName
                    };
                    uiElementsNode.AddNewChild(configNode);

                    var nodes = doc.SelectNodes(String.Format("//table[@controlName='{0}']", result.ControlName));
                    foreach (XmlNode node in nodes)
                    {
                        node.Attributes["controlName"].Value = configNode.GetControlNameFromId("Action");
                        while (node.FirstChild != null)
                        {
                            node.RemoveChild(node.FirstChild);
                        }

                        usedXmlNodes.Add(node);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists every element of elementType under the first layout element, or, when a control
        /// name is passed, under the first table with that control name inside it. Nothing is
        /// deduplicated here, and each internal name is left empty.
        /// </summary>
        private ICollection<DetectedUIComponent> GetControlsCommonToAllLayouts(XmlDocument xmlDoc, string userRegionControlName, string elementType)
        {
            ICollection<DetectedUIComponent> candidates = new System.Collections.ObjectModel.Collection<DetectedUIComponent>();
            XmlNode abstractElement = xmlDoc.SelectSingleNode("//layout");
            var userRegionNode = abstractElement;
            if (userRegionControlName != null)
            {
               userRegionNode  = abstractElement.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName));
            }

            var nodes = userRegionNode.SelectNodes(String.Format(".//{0}", elementType));
            foreach (XmlNode node in nodes)
            {
                candidates.Add(new DetectedUIComponent(elementType, node.Attributes["controlName"].Value, false, ""));
            }

            return candidates;
        }

        /// <summary>
        /// Candidates come from the first table in the document with the region's control name, so
        /// elements that exist only in other layouts are not offered, while the extract steps later
        /// rename matches in all layouts. Repeated control names yield one candidate, whose
        /// internal name equals its control name. Each element needs a controlName attribute, or
        /// reading its value throws.
        /// </summary>
        private ICollection<DetectedUIComponent> GetControlsInAnyLayout(XmlDocument doc, string userRegionControlName, string elementType)
        {
            ICollection<DetectedUIComponent> candidates = new System.Collections.ObjectModel.Collection<DetectedUIComponent>();
            var userRegionNode = doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName));
            var nodes = userRegionNode.SelectNodes(String.Format(".//{0}", elementType));
            foreach (XmlNode node in nodes)
            {
                string currentControlName = node.Attributes["controlName"].Value;
                if (candidates.All(c => c.ControlName != currentControlName))
                {
                    candidates.Add(new DetectedUIComponent(elementType, currentControlName, false, currentControlName));
                }
            }

            return candidates;
        }

        /// <summary>
        /// Same shape as GetControlsInAnyLayout, but keyed by each data element's attribute value;
        /// the internal name drops every ampersand.
        /// </summary>
        private ICollection<DetectedUIComponent> GetDataInAnyLayout(XmlDocument doc, string userRegionControlName)
        {
            ICollection<DetectedUIComponent> candidates = new System.Collections.ObjectModel.Collection<DetectedUIComponent>();
            var userRegionNode = doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName));
            var userRegionNodes = userRegionNode.SelectNodes(".//data");
            foreach (XmlNode node in userRegionNodes)
            {
                string controlName = node.Attributes["attribute"].Value;
                if (candidates.All(c => c.ControlName != controlName))
                {
                    candidates.Add(new DetectedUIComponent("data", controlName, false, controlName.Replace("&", string.Empty)));
                }
            }

            return candidates;
        }

        /// <summary>
        /// A table qualifies only when none of its descendants is in usedNodes and the XPath filter
        /// finds no descendant other than row, cell, table or action; an empty table qualifies too.
        /// For example, a table with a row, a cell and two unchosen actions qualifies, but not if
        /// it also holds a textblock or if one of its actions was chosen in step 5. Nested tables
        /// are checked independently, so an outer table and an inner one can both be offered.
        /// Whether the table itself is in usedNodes is not checked here, unlike in
        /// GetAttributesTablesInAnyLayout.
        /// </summary>
        private ICollection<DetectedUIComponent> GetActionsTablesInAnyLayout(XmlDocument doc, string userRegionControlName, List<XmlNode> usedNodes)
        {
            ICollection<DetectedUIComponent> candidates = new System.Collections.ObjectModel.Collection<DetectedUIComponent>();
            var userRegionNode = doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName));
            var userRegionNodes = userRegionNode.SelectNodes(".//table");
            foreach (XmlNode node in userRegionNodes)
            {
                bool canBeUsed = false;  
                foreach (XmlNode des in node.SelectNodes(".//*")) 
                {
                    if (usedNodes.Any(o => o == des))
                    {
                        canBeUsed = true;
                        break;
                    }
                }

                // node only contains action children
                var check = node.SelectNodes(".//*[not(self::row or self::cell or self::table or self::action)]");
                if (canBeUsed == false && check.Count == 0)
                {
                    string controlName = node.Attributes["controlName"].Value;
                    if (candidates.All(c => c.ControlName != controlName))
                    {
                        candidates.Add(new DetectedUIComponent("table", controlName, false, controlName));
                    }
                }
            }

            return candidates;
        }

        /// <summary>
        /// A table is offered when neither it nor any of its descendants is in usedNodes, with no
        /// limit on what kinds of children it has. Tables emptied in step 6 are left out because
        /// they were themselves added to usedNodes.
        /// </summary>
        private ICollection<DetectedUIComponent> GetAttributesTablesInAnyLayout(XmlDocument doc, string userRegionControlName, List<XmlNode> usedNodes)
        {
            ICollection<DetectedUIComponent> candidates = new System.Collections.ObjectModel.Collection<DetectedUIComponent>();
            var userRegionNode = doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName));
            var userRegionNodes = userRegionNode.SelectNodes(".//table");
            foreach (XmlNode node in userRegionNodes)
            {
                XmlNode candidate = node;
                bool canBeUsed = false;
                if (usedNodes.Any(n => candidate == n)) //If the candidate is coming from a WP body. We wont wnat that the whole layout to be abstracted.
                {
                    canBeUsed = true;
                }

                if (canBeUsed == false)
                {
                    foreach (XmlNode des in candidate.SelectNodes(".//*"))
                    {
                        if (usedNodes.Any(o => o == des))
                        {
                            canBeUsed = true;
                            break;
                        }
                    }
                }

                if (canBeUsed == false)
                {
                    string controlName = candidate.Attributes["controlName"].Value;
                    if (candidates.All(c => c.ControlName != controlName))
                    {
                        candidates.Add(new DetectedUIComponent("table", controlName, false, controlName));
                    }
                }
            }

            return candidates;
        }

        /// <summary>
        /// True when at least one grid lies anywhere under the region's table. This selects the
        /// Grid layout type, after which UpdateGridControlName demands exactly one grid.
        /// </summary>
        private bool UserRegionContainsGrid(string userRegionControlName, XmlDocument doc)
        {
            var userRegionNode = doc.SelectSingleNode(".//table[@controlName='" + userRegionControlName + "']");

            var grids = userRegionNode.SelectNodes(".//grid");
            return grids.Count > 0;
        }
    }
}
