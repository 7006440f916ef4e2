/*
 * Adds a wizard step to a designer tree by creating a new web panel and filling its form from
 * items of the wizard's SDT. Exec makes sure the wizard main node has a steps container and a
 * resolvable SDT, asking for the SDT if needed. It then asks for the new panel's name and the SDT
 * items to use, and sets the panel up as a web component in the wizard's folder on the web panel
 * designer generator. Next it fills the panel's root form node, registers a step node that points
 * to the panel, and opens it. The form gets editable variables, a multirow grid on a transaction
 * level found by walking table relations, or generated SDT variable nodes pruned to the selection.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Common.Properties;
using System;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Parts;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
using Image = System.Drawing.Image;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    /// <summary>
    /// Designer node command: Image, Text and Category describe the menu entry, Query decides
    /// whether it is enabled, and Exec does the work.
    /// </summary>
    public class CommandCreateWizardStep : IBaseDesignerNodeCommand
    {
        public Image Image
        {
            get
            {
                return LanviRa.Resources.UI.Icons.Step_Wizard.ToBitmap();
            }
        }
        public string Text
        {
            get
            {
                return LanviRa.Resources.Messages.CommandCreateWizardStepText;
            }
        }
        /// <summary>
        /// An empty category is returned for this command.
        /// </summary>
        public string Category { get { return String.Empty; } }

        /// <summary>
        /// Any of the three dialogs can be cancelled, and cancelling returns before the web panel
        /// is configured or any step node is added. A steps container created for a WizardMainNode
        /// is the only change made before the dialogs.
        /// </summary>
        public void Exec(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node, Artech.Common.Framework.Commands.CommandData cmdData)
        {
            FormDesignerPart part = node.FormDesignerPart;
            WizardMainNode mainNode;
            WizardStepsNode mycpyNode;

            // On the main node, the steps container is looked up among its children and created on
            // demand. Otherwise the node is taken to be the steps node itself, with the main node
            // as its parent.
            if (node is WizardMainNode)
            {
                mainNode = node as WizardMainNode;
                mycpyNode = mainNode.GetChildByType<WizardStepsNode>();
                if (mycpyNode == null)
                {
                    mycpyNode = new Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WizardStepsNode(mainNode, mainNode.FormDesignerPart);
                    mainNode.AddNewChild(mycpyNode);
                }
            }
            else
            {
                mainNode = node.Parent as WizardMainNode;
                mycpyNode = node as WizardStepsNode;
            }

            // The SDT is asked for again both when no reference is stored and when the stored
            // reference no longer resolves to an object in the current model.
            if (mainNode.SDT == null || mainNode.SDT.GetKBObject(part.Model) == null)
            {
                SetWizardSDTDialog setWizardSDTDialog = new SetWizardSDTDialog();
                if (setWizardSDTDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                mainNode.SDT = new KBObjectReference(setWizardSDTDialog.SelectedSDT);
                setWizardSDTDialog.Dispose();
            }

            SDT selectedSDT = mainNode.SDT.GetKBObject(part.Model) as SDT;

            // The name dialog receives the model and the module of the object that owns the
            // designer part. Its WebPanelToCreate is the panel that is configured below.
            CreateWizardStepSelectObjectName createWizardStepSelectObjectName = new CreateWizardStepSelectObjectName(part.Model, part.KBObject.Module);
            if (createWizardStepSelectObjectName.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            SelectSDTItemsForWizardStep selectSDTItemsForWizardStepForm = new SelectSDTItemsForWizardStep(part.Model, selectedSDT);
            if (selectSDTItemsForWizardStepForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            WebPanel webPanelCreated = createWizardStepSelectObjectName.WebPanelToCreate;
            SetWebPanelProperties(webPanelCreated, mycpyNode);

            WebFormNode webFormNode = CreateDesignerPart(webPanelCreated);

            // With no items selected, the form keeps whatever the generator produced, and only the
            // step node is registered.
            if (selectSDTItemsForWizardStepForm.SelectedItems.Count > 0)
            {
                CreateDesignerNodesFromSelectedItems(webFormNode, selectedSDT, selectSDTItemsForWizardStepForm.SelectedItems, selectSDTItemsForWizardStepForm.IsEditableStep);
            }
            AddWizardStep(mycpyNode, webPanelCreated);

            // The created panel is opened in the editor with its window activated, so the user
            // lands on the new step.
            OpenDocumentOptions openOpts = new OpenDocumentOptions ();
            openOpts.ActivateWindow = true;

            UIServices.DocumentManager.OpenDocument(webPanelCreated, openOpts);

            createWizardStepSelectObjectName.Dispose();
            selectSDTItemsForWizardStepForm.Dispose();
        }

        /// <summary>
        /// Marks the panel as a web component through WEB_COMP, as wizard steps are embedded
        /// through WizardStepNode.WebComponent. It also copies the Folder reference from the object
        /// owning the given node's designer part, so the new panel lands in the wizard's folder.
        /// </summary>
        public void SetWebPanelProperties(WebPanel webPanel, BaseDesignerNode node)
        {
            webPanel.SetPropertyValue("WEB_COMP", "Yes");
            webPanel.SetPropertyValue("Folder", node.FormDesignerPart.KBObject.GetPropertyValue<KBObjectReference>("Folder"));
        }

        /// <summary>
        /// Switches the panel's form part to the generator manager registered under the web panel
        /// designer GUID, then returns the root element. The as-cast yields null if that root is
        /// not a WebFormNode.
        /// </summary>
        public WebFormNode CreateDesignerPart(WebPanel webPanelToCreate)
        {
            FormDesignerPart formPart = webPanelToCreate.Parts.Get<FormDesignerPart>();
            IGeneratorManager generator = formPart.GeneratorManagers.GetGeneratorManager(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID);
            formPart.SetGeneratorManager(generator);

            return formPart.RootElement as WebFormNode; 
        }

        /// <summary>
        /// The step node takes its candidate internal name from the panel name and is attached to
        /// the steps container before its WebComponent reference is set.
        /// </summary>
        public void AddWizardStep(WizardStepsNode wizardStepsNode, WebPanel stepPanel)
        {
            WizardStepNode wizardStepNode = new WizardStepNode(wizardStepsNode, wizardStepsNode.FormDesignerPart);
            wizardStepNode.CandidateInternalName = stepPanel.Name;
            wizardStepsNode.AddNewChild(wizardStepNode);
            wizardStepNode.WebComponent = new KBObjectReference(stepPanel);
        }

        /// <summary>
        /// The command is enabled unconditionally, whatever node or data it is queried with.
        /// </summary>
        public void Query(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node, Artech.Common.Framework.Commands.CommandData cmdData, ref Artech.Common.Framework.Commands.CommandStatus status)
        {
            status.Enable(true);
        }

        /// <summary>
        /// Read-only steps, and selections whose items come from more than one parent level, go
        /// straight to AddSDT. Otherwise all items share one parent, so the first item stands for
        /// the group. Root-level items become plain variables, collection-level items become a
        /// grid, and any other nested level falls back to AddSDT. Example: an editable step with
        /// two items under a collection level goes to AddCollectionLevelToWebForm.
        /// </summary>
        private void CreateDesignerNodesFromSelectedItems(WebFormNode webFormNode, SDT mainSDT, BaseCollection<ISDTStructureItem> selectedItems, bool isEditableStep)
        {
            if (!(isEditableStep))
            {
                AddSDT(webFormNode, mainSDT, selectedItems, isEditableStep);
            }
            else if (AreFromDifferentLevels(selectedItems))
            {
                AddSDT(webFormNode, mainSDT, selectedItems, isEditableStep);
            }
            else if (IsFromFirstLevel(mainSDT, selectedItems[0]))
            {
                AddFirstLevelItemsToWebForm(webFormNode, mainSDT, selectedItems);
            }
            else if (IsFromCollectionLevel(selectedItems[0]))
            {
                AddCollectionLevelToWebForm(webFormNode, mainSDT, selectedItems);
            }
            else
            {
                AddSDT(webFormNode, mainSDT, selectedItems, isEditableStep);
            }
        }

        /// <summary>
        /// A grid is built only when every item is based on an attribute or a domain and a
        /// transaction level containing their attributes can be found. Every other case uses AddSDT
        /// as an editable step.
        /// </summary>
        private void AddCollectionLevelToWebForm(WebFormNode webFormNode, SDT mainSDT, BaseCollection<ISDTStructureItem> selectedItems)
        {
            if (AreAllItemsBasedOnAttributeOrDomain(selectedItems))
            {
                TransactionLevel trnLevel = GetRelatedTransactionForAttributes(selectedItems, webFormNode.FormDesignerPart.Model);
                if (trnLevel != null)
                {
                    AddGridMultipleRowSelectionFromItems(webFormNode, trnLevel, selectedItems);
                }
                else
                {
                    AddSDT(webFormNode, mainSDT, selectedItems, true);
                }
            }
            else
            {
                AddSDT(webFormNode, mainSDT, selectedItems, true);
            }
        }

        /// <summary>
        /// Domain-based items contribute nothing to this list. The foreach casts each item to
        /// SDTItem, so callers pass selections already checked by
        /// AreAllItemsBasedOnAttributeOrDomain.
        /// </summary>
        private BaseCollection<Attribute> GetSelectedItemsAttributeList(BaseCollection<ISDTStructureItem> selectedItems)
        {
            BaseCollection<Attribute> attList = new BaseCollection<Attribute>();
            foreach (SDTItem sdtItem in selectedItems)
            {
                if (sdtItem.AttributeBasedOn != null)
                {
                    attList.Add(sdtItem.AttributeBasedOn);
                }
            }
            return attList;
        }

        /// <summary>
        /// The grid is named after the parent level of the first item. For a non-root level,
        /// failCreatingAttributes becomes true when each attribute of the level is found among the
        /// selected attributes. Only then are the selected primary key attributes marked as
        /// SelectedKey.
        /// </summary>
        private void AddGridMultipleRowSelectionFromItems(WebFormNode webFormNode, TransactionLevel trnLevel, BaseCollection<ISDTStructureItem> selectedItems)
        {
            GridNode gridNode = new GridNode(webFormNode, webFormNode.FormDesignerPart);
            gridNode.CandidateInternalName = selectedItems[0].Parent.Name;
            bool failCreatingAttributes = false;
            if (IsFirstTransactionLevel(trnLevel))
            {
                // A root level can serve as the grid's base transaction. This is also the only
                // case where filters and orders are inferred at the end.
                gridNode.BaseTrn = new KBObjectReference(trnLevel.Transaction);
            }
            else
            {
                BaseCollection<Attribute> attList = GetSelectedItemsAttributeList(selectedItems);
                if (trnLevel.Attributes.All(att => attList.Contains((Attribute)att)))
                {
                    failCreatingAttributes = true;
                }
            }
            // Forced multirow, so the grid works as a multiple row selection even when the columns
            // alone would not imply it.
            gridNode.ForceMultirow = true;
            GridColumnsNode gridColumnsNodes = new GridColumnsNode(gridNode, gridNode.FormDesignerPart);
            foreach (SDTItem sdtItem in selectedItems)
            {
                if (sdtItem.AttributeBasedOn != null)
                {
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode attributeNode = new AttributeNode(gridColumnsNodes, gridColumnsNodes.FormDesignerPart);
                    attributeNode.Attribute = new KBObjectReference(sdtItem.AttributeBasedOn);
                    if (!IsFirstTransactionLevel(trnLevel) && (failCreatingAttributes) && (trnLevel.PrimaryKey.Find(trnAtt => trnAtt.Attribute == sdtItem.AttributeBasedOn) != null))
                    {
                        attributeNode.SelectedKey = true;
                    }
                    gridColumnsNodes.AddNewChild(attributeNode);
                }
                else if (sdtItem.DomainBasedOn != null)
                {
                    VariableNode variableNode = new VariableNode(gridColumnsNodes, gridColumnsNodes.FormDesignerPart);
                    variableNode.CandidateInternalName = sdtItem.Name;
                    variableNode.BasedOn = new BasedOnReference(sdtItem.DomainBasedOn.Key);
                    variableNode.Readonly = false;
                    gridColumnsNodes.AddNewChild(variableNode);
                }
                else
                {
                    // Reached only for an item with neither an attribute nor a domain. The
                    // AreAllItemsBasedOnAttributeOrDomain check before this call excludes that
                    // case.
                    throw new ApplicationException("Error calling method AddGridMultipleRowSelectionFromItems with items with DomainBasedOn and AttributeBasedOn set to true");
                }
            }
            // The extra columns are added only when the selected attributes are exactly the
            // level's primary key, matched by name with equal counts. Example: a key {CustomerId}
            // and a selection {CustomerId} add the level's description and image attributes,
            // unless those are key attributes themselves.
            if (GetSelectedItemsAttributeList(selectedItems).All(att => trnLevel.PrimaryKey.Find(attTable => attTable.Name == att.Name) != null) && (GetSelectedItemsAttributeList(selectedItems).Count == trnLevel.PrimaryKey.Count))
            {
                if (trnLevel.DescriptionAttribute != null && !trnLevel.DescriptionAttribute.IsKey)
                {
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode attributeNode = new AttributeNode(gridColumnsNodes, gridColumnsNodes.FormDesignerPart);
                    attributeNode.Attribute = new KBObjectReference((Attribute)trnLevel.DescriptionAttribute);
                    gridColumnsNodes.AddNewChild(attributeNode);
                }
                if (trnLevel.ImageAttribute != null && !trnLevel.ImageAttribute.IsKey)
                {
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode attributeNode = new AttributeNode(gridColumnsNodes, gridColumnsNodes.FormDesignerPart);
                    attributeNode.Attribute = new KBObjectReference((Attribute)trnLevel.ImageAttribute);
                    gridColumnsNodes.AddNewChild(attributeNode);
                }
            }
            // Columns are attached to the grid and the grid to the form. Filters and orders are
            // inferred afterwards, and only for a root level, from the transaction structure with
            // the Start data source.
            gridNode.AddNewChild(gridColumnsNodes);
            webFormNode.AddNewChild(gridNode);
            if (IsFirstTransactionLevel(trnLevel))
            {
                TransactionStructureInference trnStructure = new TransactionStructureInference(trnLevel.Transaction);
                GridAdditionActionHelper.UpdateFilters(trnStructure, Datasource_Enum.Start, gridNode);
                GridAdditionActionHelper.UpdateOrders(trnStructure, gridNode);
            }
        }

        /// <summary>
        /// True only when the item's parent is an SDTLevel marked as a collection. Items whose
        /// parent is not an SDTLevel give false.
        /// </summary>
        private bool IsFromCollectionLevel(ISDTStructureItem iSDTStructureItem)
        {
            return (iSDTStructureItem.Parent as SDTLevel != null && (iSDTStructureItem.Parent as SDTLevel).IsCollection);
        }

        
        /// <summary>
        /// Requires each item to be an SDTItem, since other ISDTStructureItem kinds fail the check.
        /// On an empty collection, All returns true.
        /// </summary>
        private bool AreAllItemsBasedOnAttributeOrDomain(BaseCollection<ISDTStructureItem> selectedItems)
        {
            return selectedItems.All(item => (item is SDTItem) && ((item as SDTItem).AttributeBasedOn != null || (item as SDTItem).DomainBasedOn != null) );
        }

        private void AddFirstLevelItemsToWebForm(WebFormNode webFormNode, SDT mainSDT, BaseCollection<ISDTStructureItem> selectedItems)
        {
            if (AreAllItemsBasedOnAttributeOrDomain(selectedItems))
            {
                AddVariablesForFirstLevel(webFormNode, selectedItems);
            }
            else
            {
                AddSDT(webFormNode, mainSDT, selectedItems, true);
            }
        }

        /// <summary>
        /// Builds one AttributesNode container holding one editable variable per item. A variable
        /// is based on the attribute's key when one is set, otherwise on the domain's key. No
        /// candidate names are set here, unlike the grid variables.
        /// </summary>
        private void AddVariablesForFirstLevel(WebFormNode webFormNode, BaseCollection<ISDTStructureItem> selectedItems)
        {
            var attributesNode = new AttributesNode(webFormNode, webFormNode.FormDesignerPart);
            foreach (SDTItem sdtItem in selectedItems)
            {
                VariableNode variableNode = new VariableNode(attributesNode, attributesNode.FormDesignerPart);
                if (sdtItem.AttributeBasedOn != null)
                {
                    variableNode.BasedOn = new BasedOnReference(sdtItem.AttributeBasedOn.Key);
                }
                else if (sdtItem.DomainBasedOn != null)
                {
                    variableNode.BasedOn = new BasedOnReference(sdtItem.DomainBasedOn.Key);
                }
                else
                {
                    throw new ApplicationException("AddVariblesForFirstLevel called with an SDTITem that has AttributeBasedOn and DomainBasedOn set to null");
                }
                variableNode.Readonly = false;
                attributesNode.AddNewChild(variableNode);
            }
            webFormNode.AddNewChild(attributesNode);
        }

        /// <summary>
        /// Compares the item's parent with the root of the SDT structure by reference, so only
        /// direct children of the root count as first level.
        /// </summary>
        private bool IsFromFirstLevel(SDT mainSDT, ISDTStructureItem iSDTStructureItem)
        {
            return (iSDTStructureItem.Parent as SDTLevel != null && (iSDTStructureItem.Parent as SDTLevel) == mainSDT.SDTStructure.Root);

        }

        /// <summary>
        /// Returns true as soon as any item has a different parent from another item. A single item
        /// or an empty selection gives false.
        /// </summary>
        private bool AreFromDifferentLevels(BaseCollection<ISDTStructureItem> selectedItems)
        {
            foreach (ISDTStructureItem selectedItem in selectedItems)
            {
                if (selectedItems.Find(item => item.Parent != selectedItem.Parent) != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Generates nodes for the whole SDT, then prunes every SDTVariable node whose field
        /// specifier does not resolve to a selected item. It also prunes the nodes of selected
        /// items whose type is itself an SDT. Non-collection SDT-typed items are then expanded by
        /// generating nodes from their referenced SDT. For editable steps, every SDTVariable node
        /// in the form, including the expanded ones, is made writable.
        /// </summary>
        private void AddSDT(WebFormNode webFormNode, SDT mainSDT, BaseCollection<ISDTStructureItem> selectedItems, bool isEditableStep)
        {
            Services.InstanceNodeCreationService.GenerateFromSDT(webFormNode, mainSDT);
            foreach (SDTVariableNode sdtVariableNode in webFormNode.SelectElements<SDTVariableNode>("//SDTVariable"))
            {
                if (selectedItems.Find(item => item == LanviRa.Utils.KBObjectUtils.SdtStructure.GetSDTItem(mainSDT, sdtVariableNode.FieldSpecifier)) == null)
                {
                    RemoveSDTVariableNode(sdtVariableNode);
                }
                else if (GetItemsBasedOnSDT(selectedItems).Find(item => item == LanviRa.Utils.KBObjectUtils.SdtStructure.GetSDTItem(mainSDT, sdtVariableNode.FieldSpecifier)) != null)
                {
                    RemoveSDTVariableNode(sdtVariableNode);
                }
            }

            foreach (SDT referencedSDT in GetReferencedSDT(selectedItems, webFormNode.FormDesignerPart.Model))
            {
                Services.InstanceNodeCreationService.GenerateFromSDT(webFormNode, referencedSDT);
            }

            if (isEditableStep)
            {
                foreach (SDTVariableNode sdtVariableNode in webFormNode.SelectElements<SDTVariableNode>("//SDTVariable"))
                {
                    sdtVariableNode.Readonly = false;
                }
            }
        }

        /// <summary>
        /// Detaches the node and then prunes any ancestors that this leaves without children.
        /// </summary>
        private void RemoveSDTVariableNode(SDTVariableNode sdtVariableNode)
        {
            BaseDesignerNode parent = null;
            parent = sdtVariableNode.Parent as BaseDesignerNode;
            parent.RemoveChild(sdtVariableNode);
            RemoveParentsWithoutChilds(parent);
        }

        /// <summary>
        /// Selects the items whose type is an SDT. Only these are expanded through their referenced
        /// SDT in AddSDT.
        /// </summary>
        private IBaseCollection<ISDTStructureItem> GetItemsBasedOnSDT(BaseCollection<ISDTStructureItem> selectedItems)
        {
            return selectedItems.FindAll(item => (item is SDTItem) && (item as SDTItem).Type == eDBType.GX_SDT);
        }

        /// <summary>
        /// Collection items are skipped, and unresolvable references are dropped. The list can
        /// therefore be shorter than the number of SDT-typed items.
        /// </summary>
        private List<SDT> GetReferencedSDT(BaseCollection<ISDTStructureItem> selectedItems, KBModel model)
        {
            List<SDT> sdts = new List<SDT>();
            foreach (SDTItem item in GetItemsBasedOnSDT(selectedItems))
            {
                if (!item.IsCollection)
                {
                    SDT sdt = SDTHandlingHelper.GetReferencedSDTFromSDTItem(item, model);
                    if (sdt != null)
                    {
                        sdts.Add(sdt);
                    }
                }
            }
            return sdts;
        }

        /// <summary>
        /// Climbs while the node has no children, detaching each empty node from its parent. It
        /// stops at the first ancestor that still has children.
        /// </summary>
        private void RemoveParentsWithoutChilds(BaseDesignerNode node)
        {
            if (node.Children.Count == 0)
            {
                node.Parent.RemoveChild(node);
                RemoveParentsWithoutChilds(node.Parent as BaseDesignerNode);
            }
        }

        /// <summary>
        /// Finds the transaction level whose table, together with its superordinated tables, holds
        /// every selected attribute. Attributes contained in the fewest tables are tried first. For
        /// each attribute, tables where it is part of the primary key come first, because sorting
        /// the boolean in descending order puts true first. The first table that succeeds yields
        /// its best transaction level. Example: with A found only in T1 and B in a superordinate of
        /// T1, the result is T1's level.
        /// </summary>
        private TransactionLevel GetRelatedTransactionForAttributes(BaseCollection<ISDTStructureItem> selectedItems, KBModel model)
        {
            BaseCollection<Attribute> attList = GetSelectedItemsAttributeList(selectedItems);
            //If there are not attributes at least to navigate from
            if (attList.Count == 0)
            {
                return null;
            }
            foreach (Attribute att in attList.OrderBy(att => GetTablesWithAttribute(att, model).Count()))
            {
                foreach (Table table in GetTablesWithAttribute(att, model).OrderByDescending(t => t.TableStructure.PrimaryKey.Find(ta => ta.Name == att.Name) != null))
                {
                    // A fresh copy is needed for each candidate table, because
                    // FindAttInRelatedTables removes matched attributes from the list it receives.
                    BaseCollection<Attribute> attsToMatch = new BaseCollection<Attribute>(attList);
                    int subordinatedTablesNavigation = 0;
                    // The depth counter starts at 0, and the limit check runs after matching.
                    // Tables down to depth 6 can therefore still supply attributes, but a table at
                    // depth 6 is not expanded any further.
                    int maxSubordinatedTablesNavigation = 5;
                    if (FindAttInRelatedTables(att, attsToMatch, model, table, subordinatedTablesNavigation, maxSubordinatedTablesNavigation))
                    {
                        return GetBestTrnLevel(table);
                    }

                }
            }
            return null;
        }

        
        /// <summary>
        /// Removes the attributes held by baseTable from attsToMatch and succeeds once none remain.
        /// Otherwise it recurses through SuperordinatedTables. All branches share one list, so
        /// attributes matched in a branch that later fails stay removed for the branches tried
        /// after it.
        /// </summary>
        private bool FindAttInRelatedTables(Attribute att, BaseCollection<Attribute> attsToMatch, KBModel model, Table baseTable, int subordinatedTablesNavigation, int maxSubordinatedTablesNavigation)
        {
            attsToMatch.RemoveAll(baseTable.GetAttributes().FindAll(attInTable => attsToMatch.Contains(attInTable)).ConvertAll(currentAtt => currentAtt as Attribute));
            if (attsToMatch.Count() == 0)
            {
                return true;
            }
            if (subordinatedTablesNavigation > maxSubordinatedTablesNavigation)
            {
                return false;
            }
            foreach (TableRelation rel in baseTable.SuperordinatedTables)
            {
                if (FindAttInRelatedTables(att, attsToMatch, model, rel.RelatedTable, subordinatedTablesNavigation + 1, maxSubordinatedTablesNavigation))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the level that maps to the table inside the structure of the table's best
        /// associated transaction.
        /// </summary>
        private TransactionLevel GetBestTrnLevel(Table table)
        {
            return table.BestAssociatedTransaction.Structure.GetLevelOfTable(table);
        }

        /// <summary>
        /// Keeps only the references whose source resolves to a Table in the model and returns
        /// those tables. Each source is resolved twice, once to filter it and once to project it.
        /// </summary>
        private IEnumerable<Table> GetTablesWithAttribute(Attribute att, KBModel model)
        {
            return att.GetReferencesTo(1).FindAll(er => Artech.Architecture.Common.Objects.KBObject.Get(model, er.From) as Table != null).Select(er => Artech.Architecture.Common.Objects.KBObject.Get(model, er.From) as Table);
        }

        /// <summary>
        /// A level counts as first when it is the root of its transaction's structure, compared by
        /// reference.
        /// </summary>
        private bool IsFirstTransactionLevel(TransactionLevel trnLevel)
        {
            return (trnLevel.Transaction.Structure.Root == trnLevel);
        }
    }
}
