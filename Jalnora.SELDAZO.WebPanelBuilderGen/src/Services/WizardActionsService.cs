/*
 * Creates wizard steps for a web panel designer. Each step is a new web component panel whose form
 * is filled from items chosen out of the wizard's SDT, and a step node that references the panel
 * is added under the wizard's steps container. CreateWizardStep drives the flow, and
 * CreateDesignerNodesFromSelectedItems picks one of three layouts: a block of variables for
 * root-level items, a multirow grid bound to a transaction level for collection items, or the
 * generated SDT tree pruned to the selection. The grid path needs a transaction level, found by
 * walking the tables that hold the selected attributes and, up to a fixed depth, their
 * superordinated tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using static LanviRa.Utils.KBObjectUtils;

using Attribute = Artech.Genexus.Common.Objects.Attribute;
using SELDAZOConstants = LanviRa.Utils.Constants;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Services
{
	public static class WizardActionsService
	{
		/// <summary>
		/// Stores only a reference; GetWizardSDT resolves it again against the designer model on
		/// every call.
		/// </summary>
		public static void SetWizardSDT(WizardMainNode node, SDT sdt)
		{
			node.SDT = new KBObjectReference(sdt);
		}

		public static SDT GetWizardSDT(WizardMainNode node)
		{
			// Yields null when no SDT was set or the reference resolves to an object of another
			// type.
			return node.SDT?.GetKBObject(node.FormDesignerPart.Model) as SDT;
		}

		public static WebPanel CreateWizardStep(WizardMainNode wizardMainNode, string stepName, BaseCollection<ISDTStructureItem> selectedItems, bool isEditableStep)
		{
			Module wizardModule = wizardMainNode.FormDesignerPart.KBObject.Module;
			// The steps container is created on first use, so the first step creates it and later
			// steps reuse it.
			WizardStepsNode wizardStepsNode = wizardMainNode.GetChildByType<WizardStepsNode>();

			if(wizardStepsNode == null)
			{
				wizardStepsNode = new WizardStepsNode(wizardMainNode, wizardMainNode.FormDesignerPart);
				wizardMainNode.AddNewChild(wizardStepsNode);
			}

			// Resolved once here and passed down; every layout path reads the SDT structure
			// through this instance.
			SDT wizardSDT = GetWizardSDT(wizardMainNode);

			// The new panel lives in the same model and module as the object that hosts the
			// wizard.
			WebPanel stepPanel = new WebPanel(wizardMainNode.Model);
			stepPanel.Module = wizardModule;
			stepPanel.Name = stepName;

			SetWebPanelProperties(stepPanel, wizardStepsNode);

			WebFormNode webFormNode = CreateDesignerPart(stepPanel);

			// With no selected items the form stays empty; this guard also protects
			// CreateDesignerNodesFromSelectedItems, which reads the first item.
			if(selectedItems.Count > 0)
			{
				CreateDesignerNodesFromSelectedItems(webFormNode, wizardSDT, selectedItems, isEditableStep);
			}

			// Registered after the form is filled, so the step node points at a panel whose
			// designer content is already built.
			AddWizardStep(wizardStepsNode, stepPanel);
			return stepPanel;
		}

		public static void SetWebPanelProperties(WebPanel webPanel, BaseDesignerNode node)
		{
			// Marks the panel as a web component and files it in the same folder as the object
			// that owns the given node's designer part.
			webPanel.SetPropertyValue("WEB_COMP", "Yes");
			webPanel.SetPropertyValue("Folder", node.FormDesignerPart.KBObject.GetPropertyValue<KBObjectReference>("Folder"));
		}

		public static WebFormNode CreateDesignerPart(WebPanel webPanelToCreate)
		{
			FormDesignerPart formDesignerPart = webPanelToCreate.Parts.Get<FormDesignerPart>();
			// The generator manager is chosen by a fixed id from the shared constants, and the
			// root element is read only after it is set; the cast yields null if the root is not a
			// web form.
			IGeneratorManager genManager = formDesignerPart.GeneratorManagers.GetGeneratorManager(SELDAZOConstants.WebPanelDesignerGeneratorGUID);
			formDesignerPart.SetGeneratorManager(genManager);

			return formDesignerPart.RootElement as WebFormNode;
		}

		public static void AddWizardStep(WizardStepsNode wizardStepsNode, WebPanel stepPanel)
		{
			WizardStepNode wizardStepNode = new WizardStepNode(wizardStepsNode, wizardStepsNode.FormDesignerPart);
			// The step's candidate name comes from the panel name, and the step holds a reference
			// to the panel as its web component.
			wizardStepNode.CandidateInternalName = stepPanel.Name;
			wizardStepsNode.AddNewChild(wizardStepNode);
			wizardStepNode.WebComponent = new KBObjectReference(stepPanel);
		}

		/// <summary>
		/// Precondition: selectedItems holds at least one item. The checks run in order and the
		/// first match wins; for example, two items under one collection level reach
		/// AddCollectionLevelToWebForm in an editable step, but go straight to AddSDT in a
		/// read-only step.
		/// </summary>
		private static void CreateDesignerNodesFromSelectedItems(WebFormNode webFormNode, SDT mainSDT, BaseCollection<ISDTStructureItem> selectedItems, bool isEditableStep)
		{
			// If the step is not editable then always Add the entire selected subtree
			if(!isEditableStep)
			{
				AddSDT(webFormNode, mainSDT, selectedItems, isEditableStep);
				return;
			}

			// If selected items come from different levels then also add the entire selected subtree
			if(AreFromDifferentLevels(selectedItems))
			{
				AddSDT(webFormNode, mainSDT, selectedItems, isEditableStep);
				return;
			}

			ISDTStructureItem structureItem = selectedItems[0];

			// If selected items are from the first level
			if(IsFromFirstLevel(mainSDT, structureItem))
			{
				AddFirstLevelItemsToWebForm(webFormNode, mainSDT, selectedItems);
				return;
			}

			// If selected items are from a collection level (table level)
			if(IsFromCollectionLevel(structureItem))
			{
				AddCollectionLevelToWebForm(webFormNode, mainSDT, selectedItems);
				return;
			}

			// If selected items are from a non collection level then also add the entire selected subtree
			AddSDT(webFormNode, mainSDT, selectedItems, isEditableStep);
		}

		/// <summary>
		/// The grid is used only when every item maps to an attribute or domain and some
		/// transaction level covers the attributes; otherwise the pruned SDT tree is added as
		/// editable.
		/// </summary>
		private static void AddCollectionLevelToWebForm(WebFormNode webFormNode, SDT mainSDT, BaseCollection<ISDTStructureItem> selectedItems)
		{
			if(AreAllItemsBasedOnAttributeOrDomain(selectedItems))
			{
				TransactionLevel trnLevel = GetRelatedTransactionForAttributes(selectedItems, webFormNode.FormDesignerPart.Model);

				if(trnLevel != null)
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
		/// Domain-based items and entries that are not SDTItems are skipped, so the result can be
		/// shorter than the selection, or empty.
		/// </summary>
		private static BaseCollection<Attribute> GetSelectedItemsAttributeList(BaseCollection<ISDTStructureItem> selectedItems)
		{
			BaseCollection<Attribute> attList = new BaseCollection<Attribute>();
			foreach(SDTItem sdtItem in selectedItems.OfType<SDTItem>())
			{
				if(sdtItem.AttributeBasedOn != null)
				{
					attList.Add(sdtItem.AttributeBasedOn);
				}
			}
			return attList;
		}

		private static void AddGridMultipleRowSelectionFromItems(WebFormNode webFormNode, TransactionLevel trnLevel, BaseCollection<ISDTStructureItem> selectedItems)
		{
			// Named after the level that holds the first item; all items share that parent because
			// selections from mixed levels were routed to AddSDT earlier.
			GridNode gridNode = new GridNode(webFormNode, webFormNode.FormDesignerPart);
			gridNode.CandidateInternalName = selectedItems[0].Parent.Name;
			bool useMyAttributes = false;

			// A root level binds the grid directly to its transaction. For a deeper level,
			// useMyAttributes becomes true only when every attribute of that level appears among
			// the selected attributes.
			if(IsFirstTransactionLevel(trnLevel))
			{
				gridNode.BaseTrn = new KBObjectReference(trnLevel.Transaction);
			}
			else
			{
				BaseCollection<Attribute> attList = GetSelectedItemsAttributeList(selectedItems);

				if(trnLevel.Attributes.All(att => attList.Contains(att.Attribute)))
				{
					useMyAttributes = true;
				}
			}

			gridNode.ForceMultirow = true;

			GridColumnsNode gridSourceListNode = new GridColumnsNode(gridNode, gridNode.FormDesignerPart);

			foreach(SDTItem sdtItem in selectedItems.OfType<SDTItem>())
			{
				if(sdtItem.AttributeBasedOn != null)
				{
					AttributeNode attributeNode = new AttributeNode(gridSourceListNode, gridSourceListNode.FormDesignerPart);
					attributeNode.Attribute = new KBObjectReference(sdtItem.AttributeBasedOn);
					// Key columns are flagged only for a deeper level whose attributes are all
					// selected; at the root level the base transaction is set instead.
					if(!IsFirstTransactionLevel(trnLevel) && useMyAttributes && trnLevel.PrimaryKey.Find(trnAtt => trnAtt.Attribute == sdtItem.AttributeBasedOn) != null)
						attributeNode.SelectedKey = true;
					gridSourceListNode.AddNewChild(attributeNode);
				}
				else if(sdtItem.DomainBasedOn != null)
				{
					VariableNode newVariableNode = new VariableNode(gridSourceListNode, gridSourceListNode.FormDesignerPart);
					newVariableNode.CandidateInternalName = sdtItem.Name;
					newVariableNode.BasedOn = new BasedOnReference(sdtItem.DomainBasedOn.Key);
					newVariableNode.Readonly = false;
					gridSourceListNode.AddNewChild(newVariableNode);
				}
				else
				{
					// Callers reach this method only after AreAllItemsBasedOnAttributeOrDomain has
					// passed, so every item falls into one of the two branches above.
					throw new ApplicationException("Error calling method AddGridMultipleRowSelectionFromItems with items with DomainBasedOn and AttributeBasedOn set to true");
				}
			}

			// True when the selected attributes match the level's primary key by name and in
			// count. For a key {A, B}, selecting A and B passes, while selecting A, B and C fails
			// on the count.
			if(GetSelectedItemsAttributeList(selectedItems).All(att => trnLevel.PrimaryKey.Find(attTable => attTable.Name == att.Name) != null)
				&& GetSelectedItemsAttributeList(selectedItems).Count == trnLevel.PrimaryKey.Count)
			{
				// In case that the selected items match the primary key exactly, we add the description and image attributes manually
				if(trnLevel.DescriptionAttribute != null && !trnLevel.DescriptionAttribute.IsKey)
				{
					AttributeNode descriptionAttributeNode = new AttributeNode(gridSourceListNode, gridSourceListNode.FormDesignerPart);
					descriptionAttributeNode.Attribute = new KBObjectReference(trnLevel.DescriptionAttribute);
					gridSourceListNode.AddNewChild(descriptionAttributeNode);
				}

				// As with the description, the image is skipped when it is part of the key,
				// because key attributes were already added as columns.
				if(trnLevel.ImageAttribute != null && !trnLevel.ImageAttribute.IsKey)
				{
					AttributeNode imageAttributeNode = new AttributeNode(gridSourceListNode, gridSourceListNode.FormDesignerPart);
					imageAttributeNode.Attribute = new KBObjectReference(trnLevel.ImageAttribute);
					gridSourceListNode.AddNewChild(imageAttributeNode);
				}
			}

			gridNode.AddNewChild(gridSourceListNode);
			webFormNode.AddNewChild(gridNode);

			// Filters and orders are inferred only when the grid has a base transaction, and that
			// is set only for root levels.
			if(IsFirstTransactionLevel(trnLevel))
			{
				// Use this object to return a list of transaction structures as attribute lists and sort the lists according to its attributes count
				TransactionStructureInference trnStructure = new TransactionStructureInference(trnLevel.Transaction);
				InstanceNodeCreationService.UpdateFilters(trnStructure, Datasource_Enum.DEFINED_IN_BASE_TABLE, gridNode);
				InstanceNodeCreationService.UpdateOrders(trnStructure, gridNode);
			}
		}

		private static bool IsFromCollectionLevel(ISDTStructureItem iSDTStructureItem)
		{
			// True only when the item's direct parent is a collection level; items directly under
			// a non-collection level fall through to AddSDT.
			return iSDTStructureItem.Parent is SDTLevel && (iSDTStructureItem.Parent as SDTLevel).IsCollection;
		}

		private static bool AreAllItemsBasedOnAttributeOrDomain(BaseCollection<ISDTStructureItem> selectedItems)
		{
			// Also requires each item to be an SDTItem. An empty selection returns true, although
			// callers never pass one.
			return selectedItems.All(item => item is SDTItem
							&& ((item as SDTItem).AttributeBasedOn != null || (item as SDTItem).DomainBasedOn != null));
		}

		private static void AddFirstLevelItemsToWebForm(WebFormNode webFormNode, SDT mainSDT, BaseCollection<ISDTStructureItem> selectedItems)
		{
			if(AreAllItemsBasedOnAttributeOrDomain(selectedItems))
			{
				AddVariablesForFirstLevel(webFormNode, selectedItems);
				return;
			}

			// If any of the items is not based in an attribute or domain then add the entire selected subtree
			AddSDT(webFormNode, mainSDT, selectedItems, true);
		}

		/// <summary>
		/// Each item becomes an editable variable based on its attribute or domain, and all of them
		/// go into one attributes block appended to the form.
		/// </summary>
		private static void AddVariablesForFirstLevel(WebFormNode webFormNode, BaseCollection<ISDTStructureItem> selectedItems)
		{
			AttributesNode attributesNode = new AttributesNode(webFormNode, webFormNode.FormDesignerPart);

			foreach(SDTItem sdtItem in selectedItems.OfType<SDTItem>())
			{
				VariableNode varNode = new VariableNode(attributesNode, attributesNode.FormDesignerPart);

				if(sdtItem.AttributeBasedOn != null)
				{
					varNode.BasedOn = new BasedOnReference(sdtItem.AttributeBasedOn.Key);
				}
				else if(sdtItem.DomainBasedOn != null)
				{
					varNode.BasedOn = new BasedOnReference(sdtItem.DomainBasedOn.Key);
				}
				else
				{
					throw new ApplicationException("AddVariblesForFirstLevel called with an SDTITem that has AttributeBasedOn and DomainBasedOn set to null");
				}

				varNode.Readonly = false;
				attributesNode.AddNewChild(varNode);
			}

			webFormNode.AddNewChild(attributesNode);
		}

		private static bool IsFromFirstLevel(SDT mainSDT, ISDTStructureItem iSDTStructureItem)
		{
			// Compares the parent with the root level of the main SDT by reference.
			return iSDTStructureItem.Parent is SDTLevel && iSDTStructureItem.Parent as SDTLevel == mainSDT.SDTStructure.Root;
		}

		/// <summary>
		/// Returns true as soon as any item has a parent different from another item's parent; a
		/// single item, or items sharing one parent, return false. The first outer pass already
		/// decides the answer.
		/// </summary>
		private static bool AreFromDifferentLevels(BaseCollection<ISDTStructureItem> selectedItems)
		{
			foreach(ISDTStructureItem selectedItem in selectedItems)
			{
				ISDTStructureItem itemParent = selectedItems.Find(item => item.Parent != selectedItem.Parent);

				if(itemParent != null)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Generates nodes for the whole SDT, then removes SDT variable nodes whose field matches
		/// no selected SDTItem by full name. It also removes nodes whose matching item is in
		/// GetItemsBasedOnSDT, because those are regenerated from their own referenced SDTs
		/// afterwards.
		/// </summary>
		private static void AddSDT(WebFormNode webFormNode, SDT mainSDT, BaseCollection<ISDTStructureItem> selectedItems, bool isEditableStep)
		{
			InstanceNodeCreationService.GenerateFromSDT(webFormNode, mainSDT);

			// The enumerator is disposed in finally, so it is released even if a lookup throws.
			IEnumerator<SDTVariableNode> variableNodesEnumerator = webFormNode.SelectElements<SDTVariableNode>("//SDTVariable").GetEnumerator();
			// Make sure that only the selected items are shown in the Web Form with a try/finally statement
			try
			{
				while(variableNodesEnumerator.MoveNext())
				{
					SDTVariableNode varNode = variableNodesEnumerator.Current;
					ISDTStructureItem item = selectedItems.Find(sel => sel is SDTItem && (sel as SDTItem).FullName == SdtStructure.GetSDTItem(mainSDT, varNode.FieldSpecifier).FullName);

					if(item == null)
					{
						RemoveSDTVariableNode(varNode);
					}
					else 
					{
						ISDTStructureItem sdtStructItem = GetItemsBasedOnSDT(selectedItems).Find(sel => sel is SDTItem && (sel as SDTItem).FullName == SdtStructure.GetSDTItem(mainSDT, varNode.FieldSpecifier).FullName);

						if(sdtStructItem != null)
						{
							RemoveSDTVariableNode(varNode);
						}
					}
				}
			}
			finally
			{
				if(variableNodesEnumerator != null)
				{
					variableNodesEnumerator.Dispose();
				}
			}

			// Get referenced SDTs of items that contain an SDT as BASED_ON
			foreach(SDT referencedSDT in GetReferencedSDT(selectedItems, webFormNode.FormDesignerPart.Model))
			{
				// Nodes for each referenced SDT are appended after pruning, so the removal above
				// does not touch them.
				InstanceNodeCreationService.GenerateFromSDT(webFormNode, referencedSDT);
			}

			if(isEditableStep)
			{
				// Runs after the referenced SDTs are added, so their variables become editable
				// too.
				foreach(SDTVariableNode varNode in webFormNode.SelectElements<SDTVariableNode>("//SDTVariable"))
				{
					varNode.Readonly = false;
				}
			}
		}

		private static void RemoveSDTVariableNode(SDTVariableNode sdtVariableNode)
		{
			BaseDesignerNode parent = sdtVariableNode.Parent;
			parent.RemoveChild(sdtVariableNode);

			// Removing a field can leave its container empty, so empty ancestors are pruned as
			// well.
			RemoveParentsWithoutChildren(parent);
		}

		private static IBaseCollection<ISDTStructureItem> GetItemsBasedOnSDT(BaseCollection<ISDTStructureItem> selectedItems)
		{
			// Selects SDTItems whose Type, cast to int, equals 254; these are the items that
			// GetReferencedSDT resolves to other SDTs.
			return selectedItems.FindAll(item => item is SDTItem && (int)(item as SDTItem).Type == 254);
		}

		private static List<SDT> GetReferencedSDT(BaseCollection<ISDTStructureItem> selectedItems, KBModel model)
		{
			List<SDT> sdtList = new List<SDT>();
			foreach(SDTItem item in GetItemsBasedOnSDT(selectedItems).OfType<SDTItem>())
			{
				// Collection items are skipped, and items whose referenced SDT cannot be resolved
				// are dropped.
				if(!item.IsCollection)
				{
					SDT sdt = SDTHandlingHelper.GetReferencedSDTFromSDTItem(item, model);

					if(sdt != null)
					{
						sdtList.Add(sdt);
					}
				}
			}
			return sdtList;
		}

		private static void RemoveParentsWithoutChildren(BaseDesignerNode node)
		{
			// Climbs while nodes are empty and stops at a node that has children or at the root,
			// which has no parent and is never removed.
			if(node.Parent != null && node.Children.Count == 0)
			{
				node.Parent.RemoveChild(node);
				RemoveParentsWithoutChildren(node.Parent);
			}
		}

		#region Get Related Transaction Level of the selected items
		/// <summary>
		/// Returns the transaction level of the first table from which all selected attributes are
		/// reachable, or null if there is none.
		/// </summary>
		private static TransactionLevel GetRelatedTransactionForAttributes(BaseCollection<ISDTStructureItem> selectedItems, KBModel model)
		{
			BaseCollection<Attribute> attList = GetSelectedItemsAttributeList(selectedItems);

			// If there are no attributes then we cannot find any transaction
			if(attList.Count == 0)
			{
				return null;
			}

			// Sort the attributes from the smallest number of tables to largest so as we find the smallest tables first
			foreach(Attribute att in attList.OrderBy(att => { return GetTablesWithAttribute(att, model).Count(); }))
			{
				// Tables that have the attribute in their primary key come first, because
				// OrderByDescending puts true before false.
				foreach(Table t in GetTablesWithAttribute(att, model).OrderByDescending(t => t.TableStructure.PrimaryKey.Find(ta => ta.Name == att.Name) != null))
				{
					/* we will use a copy of the list of attributes since we have to remove the ones that have been found in related tables,
					 * but on the first iteration we need the original list 
					 */
					BaseCollection<Attribute> attsToMatch = new BaseCollection<Attribute>(attList);

					/* We indicate a maximum number of tables to navigate that we will call generation calculations.
					 * If we navigate all the tables we can have exponentially large calculations
					 */
					int maxSubordinatedTablesNavigation = 5;
					int subordinatedTablesNavigation = 0;

					// The attribute list shrinks as tables are matched, so a fresh copy per
					// candidate table keeps one table's matches from carrying over to the next.
					if(FindAttInRelatedTables(att, attsToMatch, model, t, subordinatedTablesNavigation, maxSubordinatedTablesNavigation))
					{
						return GetBestTrnLevel(t);
					}
				}
			}

			return null;
		}

		private static bool FindAttInRelatedTables(Attribute att, BaseCollection<Attribute> attsToMatch, KBModel model, Table baseTable, int subordinatedTablesNavigation, int maxSubordinatedTablesNavigation)
		{
			// Removes from attsToMatch every attribute that this table holds. The list is shared
			// by all recursive calls, so attributes found in one branch stay removed while sibling
			// branches run.
			attsToMatch.RemoveAll(baseTable.GetAttributes().FindAll(attInTable => attsToMatch.Contains(attInTable)).ConvertAll(currentAtt => currentAtt as Attribute));
			if(attsToMatch.IsEmpty())
			{
				return true;
			}

			// With a maximum of 5, tables at depths 0 through 6 have their attributes removed, but
			// only depths 0 through 5 recurse further; the call at depth 6 returns false unless
			// its own removal emptied the list.
			if(subordinatedTablesNavigation > maxSubordinatedTablesNavigation)
			{
				return false;
			}

			// Follows superordinated relations depth first and stops at the first branch that
			// empties the list.
			foreach(TableRelation tableRelation in baseTable.SuperordinatedTables)
			{
				if(FindAttInRelatedTables(att, attsToMatch, model, tableRelation.RelatedTable, subordinatedTablesNavigation + 1, maxSubordinatedTablesNavigation))
				{
					return true;
				}
			}

			return false;
		}

		private static TransactionLevel GetBestTrnLevel(Table table)
		{
			// Takes the table's best associated transaction and returns the level of its structure
			// that maps to this table.
			return table.BestAssociatedTransaction.Structure.GetLevelOfTable(table);
		}

		private static IEnumerable<Table> GetTablesWithAttribute(Attribute att, KBModel model)
		{
			// Keeps only references whose source is a Table; each source is fetched from the model
			// twice, once for the test and once for the cast.
			return att.GetReferencesTo(1)
				.FindAll(er => KBObject.Get(model, er.From) is Table)
				.Select(er => KBObject.Get(model, er.From) as Table);
		}

		private static bool IsFirstTransactionLevel(TransactionLevel trnLevel)
		{
			// Compares by reference with the root level of the level's own transaction.
			return (trnLevel.Transaction.Structure.Root as TransactionLevel) == trnLevel;
		}
		#endregion
	}
}
