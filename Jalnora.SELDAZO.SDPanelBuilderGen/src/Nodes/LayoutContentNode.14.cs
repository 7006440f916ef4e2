/*
 * A designer node that takes the layout of a chosen SDPanel and turns it into content for its
 * parent. It keeps its child nodes in step with the layout definition's slots, and it produces
 * layout XML, event code and variables renamed for this node. When DynamicLayout changes, Validate
 * calls OnDynamicLayoutChanged, which adds and removes variable, action, textblock and section
 * children to match the definition and then reorders them. At generation time GetGridLayout or
 * GetDetailLayout serializes the layout and picks the layout element that fits the requested
 * platform and orientation. It then rewrites controls, variables and events in it, and GetMethod
 * and GetStandardMethodSource rewrite event code through the same name maps. The object behind
 * inferred fields comes from the parent grid when there is one, and otherwise from this node's own
 * BaseTrn, DataProvider or BasedOnSDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System.Windows.Forms;
using Artech.Common.Framework.Dependency;
using Artech.Core.UI;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef declares a local variable with id "SDTVariable"; GetVariables supplies its
	/// definition when BasedOnSDT is set, and BasedOnSDTVariableName resolves its generated name.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), CaptionProperties = "DynamicLayout", ManagesChildrenSet = true, InternalNameVisible = false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.LOCAL, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator,
		IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		/// <summary>
		/// With a layout chosen, the caption is "Content (" plus the layout's name plus ")";
		/// without one, the internal name is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (DynamicLayout != null)
				{
					return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
				}
				else
				{
					return this.InternalName;
				}
			}
		}

		/// <summary>
		/// Changing this reference drives the whole child synchronization, through Validate and
		/// OnDynamicLayoutChanged.
		/// </summary>
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Soft), BaseDesignerNodeUIValidator()]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { this.SetPropertyValue("DynamicLayout", value); }
		}

		/// <summary>
		/// Used when the source object is a Transaction, or when no source object is set, to choose
		/// between variables, SDT fields and attributes; IsVisibleProperty always hides it.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { this.SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// This and the two references below are read by GetBaseKBObjectFromParent only when the
		/// parent is not a grid.
		/// </summary>
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Transaction)), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(DataProvider)), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(SDT)), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// The three source-object properties are hidden under a LayoutGridNode parent, because the
		/// grid's own references are used instead. DefaultSource is always hidden, and every other
		/// property is shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "BasedOnSDT" || propertyName == "DataProvider" || propertyName == "BaseTrn")
				return !(this.Parent is LayoutGridNode);

			if (propertyName == "DefaultSource")
				return false;

			return true;
		}

		/// <summary>
		/// Public entry point that resynchronizes the children against the layout currently stored
		/// in DynamicLayout.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			OnDynamicLayoutChanged(DynamicLayout);
		}
		/// <summary>
		/// Validate calls this with the incoming reference, before that reference is the stored
		/// one, so the children follow the new layout rather than the old one.
		/// </summary>
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			KBObject layout = layoutRef.GetKBObject(FormDesignerPart.Model);

			// Reads the UI-elements node from the layout SDPanel's designer part; every update
			// below compares this node's children with its children.
			LayoutDefinitionUIElementsNode layoutElements = ((layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>() as LayoutDefinitionUIElementsNode);

			// Slot updates run first and section updates next; ReorderContentNodes runs last so
			// that it sees every content node the earlier steps added.
			this.UpdateVariableSlotsInLayout(layoutElements);
			this.UpdateActionSlotsInLayout(layoutElements);
			this.UpdateTextblockSlotsInLayout(layoutElements);
			this.UpdateAttributesSectionsInLayout(layoutElements);
			this.UpdateActionsSectionsInLayout(layoutElements);
			this.ReorderContentNodes(layoutElements);
		}

		/// <summary>
		/// Removes every IDynamicLayoutContentNode child and puts them back in definition order;
		/// children of other kinds stay where they were.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToReorder = new List<BaseDesignerNode>();
			//reorder layout nodes as they come in the layout definition
			foreach (BaseDesignerNode node in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				nodesToReorder.Add(node);
			}
			// After this removal the kept nodes exist only in the local list until the loop below
			// adds them back.
			this.Children.RemoveAll(nodesToReorder);

			// The content nodes are rebuilt in the order of the layout definition's children.
			// Definition children with no matching content node, such as sections created again
			// elsewhere, are skipped. Content nodes with no matching definition
			// are dropped.
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// FirstOrDefault takes the first removed node whose LayoutSlotName equals the
				// definition's InternalName, so only one content node per slot name is re-added.
				BaseDesignerNode contentNode = nodesToReorder.FirstOrDefault(delegate(BaseDesignerNode node) { return (node as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName; });
				if (contentNode != null)
					this.Children.Add(contentNode);
			}
		}

		/// <summary>
		/// Adds variable children for new variable slots, with properties inferred from the source
		/// object, and then deletes variable children whose slot has left the definition.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
			AbstractAttribute pkAtt = null, datt = null, iatt = null;

			// With no source object, the candidate list stays empty and the primary key,
			// description and image attributes stay null.
			KBObject basedOnObject = GetBaseKBObjectFromParent();
			if (basedOnObject != null)
			{
				candidateAttributes = (ObjectStructureHelper.GetStructureInference(basedOnObject) as IStructureInference).GetCandidateAttributes();
				// Significant attributes are looked for only when the inference returned a
				// non-empty list.
				if (candidateAttributes != null && candidateAttributes.Count > 0)
					GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
			}
			UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
			RemoveInvalidVariableNodes(layoutElements);
		}

		/// <summary>
		/// Keeps action children matched to action slots by name: first it adds a LayoutActionNode
		/// for each slot that has none, then it deletes each LayoutActionNode whose slot name no
		/// longer appears.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToDelete;
			IEnumerable<LayoutDefinitionActionNode> nodesDefinition;
			IEnumerator<LayoutDefinitionActionNode> actionDefinitionEnumerator;

			//Insert any missing actions
			using (actionDefinitionEnumerator = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().GetEnumerator())
				while (actionDefinitionEnumerator.MoveNext())
				{
					LayoutDefinitionActionNode actionDefinition = actionDefinitionEnumerator.Current;
					// All() is true when no LayoutActionNode child already carries this slot name;
					// other kinds of child always pass the test.
					if (this.Children.All(delegate(BaseDesignerNode tv)
					{ return !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName; }))
					{
						LayoutActionNode lvn = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);

						lvn.LayoutSlotName = actionDefinition.InternalName;

						// The new node takes its initial properties from the action definition
						// before it is attached.
						lvn.InferPropertiesFromLayout(actionDefinition);

						base.AddNewChild(lvn);
					}
				}

			//Delete inexistent action nodes
			nodesToDelete = new List<BaseDesignerNode>();
			// OfType filters the definition's direct children; the query is lazy and is evaluated
			// again for each action checked below.
			nodesDefinition = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
			using (IEnumerator<LayoutActionNode> actionsEnumerator = this.GetChildrenByType<LayoutActionNode>().GetEnumerator())
			{
				while (actionsEnumerator.MoveNext())
				{
					LayoutActionNode action = actionsEnumerator.Current;
					if (Jalnora.Common.Collections.Enumerable.IsEmpty<LayoutDefinitionActionNode>(from v in nodesDefinition
																								  where v.InternalName == action.LayoutSlotName
																								  select v))
					{
						nodesToDelete.Add(action);
					}
				}
			}
			// Removal is deferred until enumeration ends, because removing from Children inside
			// the loop would change the sequence being enumerated.
			this.Children.RemoveAll(nodesToDelete);
		}

		/// <summary>
		/// Works the same way as UpdateActionSlotsInLayout, for TextBlockNode children matched to
		/// textblock slots; new textblocks also take the slot name as their candidate internal
		/// name.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToDelete;
			IEnumerable<LayoutDefinitionTextblockNode> nodesDefinition;
			IEnumerator<LayoutDefinitionTextblockNode> txtDefinitionEnumerator;

			//Insert any missing textblocks
			using (txtDefinitionEnumerator = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().GetEnumerator())
				while (txtDefinitionEnumerator.MoveNext())
				{
					LayoutDefinitionTextblockNode txtDef = txtDefinitionEnumerator.Current;
					if (this.Children.All(delegate(BaseDesignerNode layoutNode)
						 { return !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName; }))
					{
						TextBlockNode txtBlock = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);

						txtBlock.LayoutSlotName = txtDef.InternalName;
						txtBlock.CandidateInternalName = txtDef.InternalName;

						base.AddNewChild(txtBlock);
					}
				}

			//Delete inexistent textblock nodes
			nodesToDelete = new List<BaseDesignerNode>();
			nodesDefinition = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
			using (IEnumerator<TextBlockNode> enumerator = this.GetChildrenByType<TextBlockNode>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TextBlockNode txtBlockNode = enumerator.Current;
					if (Jalnora.Common.Collections.Enumerable.IsEmpty<LayoutDefinitionTextblockNode>(from v in nodesDefinition
																									 where v.InternalName == txtBlockNode.LayoutSlotName
																									 select v))
					{
						nodesToDelete.Add(txtBlockNode);
					}
				}
			}
			this.Children.RemoveAll(nodesToDelete);
		}


		/// <summary>
		/// Adds an AttributesNode for each attributes definition and fills it with one child per
		/// attribute chosen by ExtractAttributesToInclude, then deletes AttributesNode children
		/// whose slot is gone.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			//Create the attributes and SDTs sections
			foreach (LayoutDefinitionAttributesNode attsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attsNode = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);

				attsNode.CandidateInternalName = attsDefinition.InternalName;

				attsNode.LayoutSlotName = attsDefinition.InternalName;

				base.AddNewChild(attsNode);

				// The source object is resolved again for each section; when it is null the
				// section is added empty.
				KBObject basedOnObject = GetBaseKBObjectFromParent();

				if (basedOnObject != null)
				{
					VariableNode attVar;
					AttributeNode att;
					SDTVariableNode sdtVar;
					List<AbstractAttribute> candidateAttributes = (ObjectStructureHelper.GetStructureInference(basedOnObject) as IStructureInference).GetCandidateAttributes();

					foreach (AbstractAttribute candidateAttribute in ExtractAttributesToInclude(candidateAttributes, attsDefinition))
					{
						// The kind of child depends on the source object. Variable gives a
						// variable based on the attribute, SDT gives an SDT field named after the
						// attribute, and Attribute gives a direct attribute reference. The last
						// two kinds come only from the source object or DefaultSource.
						DynamicLayoutVariableSourceEnum varSource = GetLayoutVariableSourceFromDataSource();
						switch (varSource)
						{
							case DynamicLayoutVariableSourceEnum.Variable:
								attVar = new VariableNode(attsNode, (FormDesignerPart)this.FormDesignerPart);
								attVar.CandidateInternalName = candidateAttribute.CandidateInternalName;
								attVar.BasedOn = new BasedOnReference(candidateAttribute.BasedOn.ObjKey);
								attVar.Visible = candidateAttribute.VisibleDefault;
								attsNode.AddNewChild(attVar);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								sdtVar = new SDTVariableNode(attsNode, (FormDesignerPart)this.FormDesignerPart);
								sdtVar.CandidateInternalName = candidateAttribute.CandidateInternalName;
								sdtVar.Field = candidateAttribute.Name;
								sdtVar.Visible = candidateAttribute.VisibleDefault;
								attsNode.AddNewChild(sdtVar);
								break;
							case DynamicLayoutVariableSourceEnum.Attribute:
								att = new AttributeNode(attsNode, (FormDesignerPart)this.FormDesignerPart);
								att.CandidateInternalName = candidateAttribute.CandidateInternalName;
								att.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
								att.Visible = candidateAttribute.VisibleDefault;
								attsNode.AddNewChild(att);
								break;
						}
					}
				}
			}
			// Runs after the additions, so a section added just above survives only if its slot
			// name is in the definition, which holds because it was created from it.
			RemoveInvalidAttributesNodes(layoutElements);
		}

		/// <summary>
		/// Deletes each AttributesNode whose LayoutSlotName matches no attributes definition by
		/// InternalName.
		/// </summary>
		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToDelete = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionAttributesNode> attsDefinitions = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();

			foreach (AttributesNode attsNode in this.GetChildrenByType<AttributesNode>())
			{
				if (Jalnora.Common.Collections.Enumerable.IsEmpty<LayoutDefinitionAttributesNode>(from v in attsDefinitions
																								  where v.InternalName == attsNode.LayoutSlotName
																								  select v))
				{
					nodesToDelete.Add(attsNode);
				}
			}
			this.Children.RemoveAll(nodesToDelete);
		}

		/// <summary>
		/// Adds an ActionsNode for each actions definition, naming it and its slot after the
		/// definition.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			ActionsNode actNode;
			foreach (LayoutDefinitionActionsNode actDef in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				actNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);

				actNode.CandidateInternalName = actDef.InternalName;
				actNode.LayoutSlotName = actDef.InternalName;

				base.AddNewChild(actNode);
			}
		}

		/// <summary>
		/// Chooses which candidate attributes fill an attributes section, according to the
		/// definition's AttributeImportInference.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> retList;

			switch (attsNodes.AttributeImportInference)
			{
				// Unused skips attributes already shown by a LayoutVariableNode child, either as
				// its Attribute or as a BasedOn of kind AttributeOrStructure. For example, with
				// candidates A, B and C and one variable child on B, the result is A and C.
				case AttributeImportInferenceEnum.Unused:
					ICollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode layoutVariable in this.GetChildrenByType<LayoutVariableNode>())
					{
						if (layoutVariable.Attribute != null)
							usedAttsKeys.Add(layoutVariable.Attribute.EntityKey);
						if (layoutVariable.BasedOn != null && layoutVariable.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.AttributeOrStructure)
							usedAttsKeys.Add(layoutVariable.BasedOn.ObjKey);
					}
					// The Where is lazy; the caller enumerates it only after usedAttsKeys is
					// complete.
					retList = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
					break;
				case AttributeImportInferenceEnum.All:
					retList = candidateAtts;
					break;
				// Any other inference setting imports nothing.
				default:
					retList = System.Linq.Enumerable.Empty<AbstractAttribute>();
					break;
			}

			return retList;
		}


		/// <summary>
		/// Determine what's the BO, either based on Grid or on the Layout Content Node
		/// </summary>
		/// <returns></returns>
		public KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode baseNode;

			// A grid parent's references replace this node's own completely: the order is
			// Transaction, then DataProvider, then SDT, and if all three are null the result is
			// null, whatever this node holds.
			if (this.Parent is BaseGridNode)
			{
				baseNode = this.Parent as BaseGridNode;

				if (baseNode.BaseTrn != null)
					return baseNode.BaseTrn.GetKBObject(FormDesignerPart.Model);
				if (baseNode.DataProvider != null)
					return baseNode.DataProvider.GetKBObject(FormDesignerPart.Model);
				if (baseNode.GridSDT != null)
					return baseNode.GridSDT.GetKBObject(FormDesignerPart.Model);
				return null;
			}

			// Without a grid parent the same order is applied to this node's BaseTrn, DataProvider
			// and BasedOnSDT.
			if (BaseTrn != null)
				return BaseTrn.GetKBObject(FormDesignerPart.Model);
			if (DataProvider != null)
				return DataProvider.GetKBObject(FormDesignerPart.Model);
			if (BasedOnSDT != null)
				return BasedOnSDT.GetKBObject(FormDesignerPart.Model);
			return null;
		}

		/// <summary>
		/// Sorts the source object into a data-source kind; a missing object counts as Transaction.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
            KBObject obj = this.GetBaseKBObjectFromParent();

            if (obj == null || obj is Transaction)
            {
                return Datasource_Enum.Transaction;
            }
            else if (obj is DataProvider)
            {
                return Datasource_Enum.DataProvider;
            }
            else if (obj is SDT)
            {
                return Datasource_Enum.SDT;
            }
            else if (obj is Procedure)
            {
                return Datasource_Enum.Procedure;
            }
            else
            {
                // Any other object type cannot feed a layout-based region and aborts with a
                // designer exception naming it.
                throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, obj.Name));
            }
		}

		/// <summary>
		/// Deletes each LayoutVariableNode child whose LayoutSlotName equals the InternalName of no
		/// variable definition.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToDelete = new List<BaseDesignerNode>();
			IEnumerator<LayoutVariableNode> variablesEnumerator;
			IEnumerable<LayoutDefinitionVariableNode> variablesDefinition;
			variablesDefinition = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();
			using (variablesEnumerator = this.GetChildrenByType<LayoutVariableNode>().GetEnumerator())
				while (variablesEnumerator.MoveNext())
				{
					LayoutVariableNode var = variablesEnumerator.Current;
					if (!variablesDefinition.Any(v => v.InternalName == var.LayoutSlotName))
					{
						nodesToDelete.Add(var);
					}
				}
			this.Children.RemoveAll(nodesToDelete);
		}

		/// <summary>
		/// Adds a LayoutVariableNode for each variable definition that has none yet, using the
		/// candidate and significant attributes gathered by UpdateVariableSlotsInLayout; existing
		/// variable children are left untouched.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			using (IEnumerator<LayoutDefinitionVariableNode> variablesEnumerator = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
				while (variablesEnumerator.MoveNext())
				{
					LayoutDefinitionVariableNode varDefinition = variablesEnumerator.Current;
					if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
					{
						LayoutVariableNode lvn = new LayoutVariableNode(this, this.FormDesignerPart);
						lvn.LayoutSlotName = varDefinition.InternalName;
						lvn.Source = GetLayoutVariableSourceFromDataSource();

						lvn.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);

						base.AddNewChild(lvn);
					}
				}
		}

		/// <summary>
		/// Maps the source kind to how inferred fields are bound. A DataProvider or Procedure
		/// always gives variables, an SDT gives SDT fields, and a Transaction or any other kind
		/// falls back to DefaultSource.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum retValue;

			Datasource_Enum selectedSource = GetSelectedSource();

			switch (selectedSource)
			{
				case Datasource_Enum.Transaction:
					retValue = DefaultSource;
					break;
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.Procedure:
					retValue = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.SDT:
					retValue = DynamicLayoutVariableSourceEnum.SDT;
					break;
				default:
					retValue = DefaultSource;
					break;
			}

			return retValue;
		}
		/// <summary>
		/// Picks out special attributes from the candidates. pkAtt is set only when exactly one
		/// candidate is a primary key, so a two-attribute key leaves it null. The description and
		/// image attributes take the last match in list order.
		/// </summary>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			if (candidateAttributes.Count(att => att.IsPrimaryKey) == 1)
				pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
			datt = null;
			iatt = null;
			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (att.IsDescriptionAttribute)
					datt = att;
				if (att.IsImageAttribute)
					iatt = att;
			}
		}

		/// <summary>
		/// Gets the grid layout specified, but with all the transformations applied
		/// </summary>
		/// <param name="s">Size (portrait, landscape...)</param>
		/// <returns></returns>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Resolves the layout SDPanel, selects its user region for the requested layout,
			// applies the grid transformations to that XML and returns it as text.
			KBObject layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode gridNode = GetDynamicLayoutFormUserRegionRoot(layout, definitionRoot, layoutRoot);
			this.ApplyGridTransformations(gridNode, definitionRoot, layoutRoot, s);
			return gridNode.OuterXml;
		}

		/// <summary>
		/// Rewrites the layout XML of a grid: it sets the grid control's name, height, default
		/// action and collection, and maps variable names in custom properties. It then applies the
		/// auxiliary-variable, child and naming transformations in that order.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifNodes = new List<XmlNode>();
			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			Dictionary<string, string> varNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlMap, varNameMap);

			// The grid element is found with the definition's own XPath expression; if it is
			// missing, generation stops with an exception naming the layout and the expected grid
			// control.
			XmlNode gridRect = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (gridRect == null)
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

			// This path expects the parent to be a BaseGridNode, because its grid settings are
			// read directly below.
			BaseGridNode gridNode = this.Parent as BaseGridNode;

			// A height is written only when the scroll height differs from "100%".
			if (gridNode.ScrollHeight != "100%")
				SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);

			// The grid element takes the parent grid's control name, so it is renamed here and not
			// through the control map.
			gridRect.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");

			//Apply default action
			if (gridNode.ShouldGenerateDefaultAction())
				SDLayoutHelper.SetProperty(gridRect, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));

			//Collection grid sdts 
			if (gridNode.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(gridRect, "collection", gridNode.GetSDTCollection());
			}

			//override dynamic layout's user-added custom properties
			XmlNode customProperties = gridRect.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (customProperties != null)
			{
				string sProperties = customProperties.Value;
				foreach (KeyValuePair<string, string> entry in varNameMap)
				{
					sProperties = sProperties.Replace(entry.Key, entry.Value);
					// Custom properties may hold variable names either raw or XML-escaped. Both
					// forms are replaced: a key "&X" is also looked for as "&amp;X".
					sProperties = sProperties.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
				}
				customProperties.Value = sProperties;
			}
			// modifNodes collects the elements already rewritten and is handed to the later steps.
			modifNodes.Add(gridRect);

			ApplyAuxiliarVariableTransformations(node, rootNode, modifNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifNodes, layoutRoot, s);
			// Runs last: it changes controlName and onClickEvent values across the document, so
			// the steps before it get the XML with the layout's original names.
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlMap, varNameMap);
		}

		/// <summary>
		/// Works the same way as GetGridLayout, but applies the detail transformations, which leave
		/// out the grid-specific steps.
		/// </summary>
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode dtlRoot = GetDynamicLayoutFormUserRegionRoot(layout, definitionRoot, layoutRoot);
			this.ApplyDetailTransformations(dtlRoot, definitionRoot, layoutRoot, s);
			return dtlRoot.OuterXml;
		}

		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlMap;
			Dictionary<string, string> varMap;
			LayoutDefinitionUIElementsNode layoutNode;
			List<XmlNode> modifNodes;

			controlMap = new Dictionary<string, string>();
			varMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlMap, varMap);
			layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			modifNodes = new List<XmlNode>();

			ApplyAuxiliarVariableTransformations(node, rootNode, modifNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlMap, varMap);
		}

		/// <summary>
		/// An XPath starting with "//" searches the whole document that holds node, not just its
		/// subtree. Every element whose controlName is a map key takes the mapped name, and every
		/// onClickEvent equal to a layout event's name takes this node's event name for that
		/// method.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(System.Xml.XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (KeyValuePair<string, string> entry in controlNameMap)
			{
				foreach (XmlNode control in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", entry.Key)))
				{
					SDLayoutHelper.SetProperty(control, "controlName", entry.Value);
				}
			}
			foreach (LayoutDefinitionEventNode eventDefinition in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode onClickEvent in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventDefinition.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(onClickEvent, "onClickEvent", base.GetEventNameFromId(eventDefinition.MethodName));
				}
			}
		}

		/// <summary>
		/// Each data element whose attribute is "&amp;Name" for an auxiliary variable is rewritten
		/// to "&amp;" plus this node's generated name for that variable, and is recorded in
		/// modifNodes.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable v in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode contentNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", v.Name)))
				{
					contentNode.Attributes["attribute"].Value = "&" + base.GetVariableNameFromId(v.Name);
					modifNodes.Add(contentNode);
				}
			}
		}

		/// <summary>
		/// Each content child transforms the XML for its own slot, in child order.
		/// </summary>
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (BaseDesignerNode childNode in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(childNode as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifNodes, layoutRoot, s);
			}
		}
		/// <summary>
		/// Used as the generic layout entry point; it always produces the detail form.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return this.GetDetailLayout(s, layoutRoot);
		}
		/// <summary>
		/// Builds the map from layout event names to this node's event names. Methods the parent
		/// also defines map to the parent's event names, and each dynamic method maps the layout
		/// event's "Event" name to this node's. Dictionary.Add throws if a key appears twice.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> retList = new Dictionary<string, string>();
			IDictionary<string, MethodDefAttribute> parentMethodList = this.Parent.GetMethodDefinitionDictionary();
			foreach (MethodDefAttribute layoutMetDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (parentMethodList.ContainsKey(layoutMetDef.InternalId))
					retList.Add(layoutRootNode.GetEventNameFromId(layoutMetDef.InternalId), this.Parent.GetEventNameFromId(layoutMetDef.InternalId));
			}
			foreach (MethodDefAttribute dynMethod in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode triggerEvent = layoutRootNode.GetLayoutDefinitionEventNode(dynMethod.InternalId);

				retList.Add(triggerEvent.GetEventNameFromId("Event"), this.GetEventNameFromId(dynMethod.InternalId));
			}
			return retList;
		}

		/// <summary>
		/// Fills the two maps from layout names to generated names. The grid control maps to the
		/// parent's grid, content children add their own entries, and auxiliary variables map to
		/// "&amp;" plus their generated names. Any other named control in the layout gets a prefix:
		/// control "Btn1" under node "Content1" becomes "Content1_Btn1", and a grid parent's name
		/// is used instead of the node's when there is one.
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel sdpanel = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode rootDefNode = sdpanel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			// Add throws on an existing key, so callers pass empty dictionaries.
			if (this.Parent is BaseGridNode)
				controlNameMap.Add(rootDefNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));

			LayoutDefinitionUIElementsNode layoutNode = rootDefNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (BaseDesignerNode childNode in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(childNode as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
			}

			//Now get all auxiliar variables (the ones that were not mapped to any control attribute)
			foreach (Variable v in GetAuxiliarVariables(rootDefNode))
			{
				// The indexer overwrites, so an auxiliary variable already mapped by a child takes
				// this mapping instead.
				variableNameMap["&" + v.Name] = "&" + base.GetVariableNameFromId(v.Name);
			}
			//Now get all controls that might be in the layout and were not defined in the node.
			foreach (XmlNode userDefinedControlNode in GetDynamicLayoutFrom(sdpanel).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				//If it has a controlName attribute and it was not in the layout node - add a mapping to prevent side effects
				if (!controlNameMap.ContainsKey(userDefinedControlNode.Attributes["controlName"].Value))
					controlNameMap[userDefinedControlNode.Attributes["controlName"].Value] =
						(this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + userDefinedControlNode.Attributes["controlName"].Value; //generated repeated controls, remap them.
			}
		}

		/// <summary>
		/// Changing the layout is offered only when the parent is not a grid; opening it is always
		/// offered.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(this.Parent is BaseGridNode))
				yield return new CommandChangeLayout();

			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Declares no supported child types; the children here are created by the synchronization
		/// methods through AddNewChild.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return System.Linq.Enumerable.Empty<Type>();
		}


		/// <summary>
		/// Turns each event node of the layout definition into a method definition. Its generated
		/// name pattern comes from the current control and variable maps, so it follows the
		/// children's slot names.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> resMethodList = new BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode layout = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootDefNode = layout.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			KBObject rootKBObject = layout.FormDesignerPart.KBObject;

			XmlDocument document = new XmlDocument();
			XmlElement detailRootNode = document.CreateElement("detail");
			(rootKBObject as SDPanel).PatternPart.PanelElement.ToXml(detailRootNode, SerializationFormat.Dat);
			document.AppendChild(detailRootNode);

			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			Dictionary<string, string> varMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlMap, varMap);

			foreach (LayoutDefinitionEventNode layoutEvent in rootDefNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute metDef = new MethodDefAttribute(layoutEvent.MethodName, layoutEvent.MethodType, layoutEvent.MethodVisibilityTypeEnum, layoutEvent.GetFinalGenerationEventNamePattern(controlMap, varMap), false);
				resMethodList.Add(metDef);
			}
			return resMethodList;
		}
		/// <summary>
		/// Finds the layout event whose id equals the method's InternalId and returns its
		/// user-written code with layout names replaced by this node's names.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string id = method.InternalId;
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionEventNode layoutMethodNode;
			LayoutDefinitionRootNode rootDefNode = layoutElements.Parent as LayoutDefinitionRootNode;
			layoutMethodNode = (LayoutDefinitionEventNode)rootDefNode.GetLayoutDefinitionEventNode(id);
			return GetMappedSource(layoutMethodNode.GetUserDefinedEventSource(), layoutElements);
		}

		/// <summary>
		/// Like GetMethod, but for a standard event of the layout, looked up by event id.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootDefNode = layoutElements.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			return GetMappedSource(rootDefNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
		}

		/// <summary>
		/// Rewrites layout event code for this node; a null source returns null without building
		/// any map.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if (layoutSource == null)
				return null;

			LayoutDefinitionRootNode rootDefNode = layoutElements.FormDesignerPart.RootElement as LayoutDefinitionRootNode;

			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			Dictionary<string, string> varMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlMap, varMap);

			Dictionary<string, string> methodMap = GetMethodNameTransformationMap(rootDefNode);

			string retMethodSource = layoutSource;
			// Three passes use a ControlMatchEvaluator over a different map: first words set off
			// by non-word characters against the control map, then "&" names against the variable
			// map, then quoted Do calls against the method map.
			retMethodSource = Regex.Replace(retMethodSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlMap).Evaluator);
			retMethodSource = Regex.Replace(retMethodSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(varMap).Evaluator);
			retMethodSource = Regex.Replace(retMethodSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodMap).Evaluator);

			retMethodSource = RemoveUnneededSlots(retMethodSource);

			return retMethodSource;
		}

		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Declares one local variable for each auxiliary variable of the layout, named
		/// "{InternalName}_" plus the variable's name; the doubled braces keep the placeholder as
		/// literal text through string.Format.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> resVarList = new List<VariableDefAttribute>();
			LayoutDefinitionRootNode layoutDefinitionRoot = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement
				as LayoutDefinitionRootNode;
			foreach (Variable v in GetAuxiliarVariables(layoutDefinitionRoot))
			{
				resVarList.Add(new VariableDefAttribute(v.Name, VariableVisibilityType_Enum.LOCAL, string.Format("{{InternalName}}_{0}", v.Name), false));
			}
			return resVarList;
		}

		/// <summary>
		/// An iterator, so nothing is read until it is enumerated. It yields a clone of each
		/// auxiliary variable in varPart under its own name, then, when BasedOnSDT is set, a
		/// variable typed on that SDT under the id "SDTVariable".
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRoot = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement
				as LayoutDefinitionRootNode;
			foreach (Variable v in GetAuxiliarVariables(layoutDefinitionRoot))
			{
				yield return new FormVariable((Variable)v.Clone(varPart), v.Name);
			}
			if (this.BasedOnSDT != null)
			{
				Variable varDefinition = new Variable(varPart);
				SDT basedOn = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;

				varDefinition.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(basedOn, eDBType.GX_SDT));

				yield return new FormVariable(varDefinition, "SDTVariable");
			}
		}

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Auxiliary variables are the layout SDPanel's variables that are neither standard nor in
		/// the layout's last generated set, so they are not tied to any slot.
		/// </summary>
		private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
		{
			ICollection<string> layoutGeneratedVariables = layoutRootNode.LastGeneratedVariables();
			return ((layoutRootNode.FormDesignerPart.KBObject as SDPanel).GetPart().Variables).Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		/// <summary>
		/// Only variable children with no slot name can be deleted; every slot-bound child and
		/// every other kind is kept.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode &&
				string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		/// <summary>
		/// Property hook: a new DynamicLayout value resynchronizes the children before it is
		/// stored; the value is always accepted.
		/// </summary>
		public bool Validate(string propName, object value)
		{
			if (propName == "DynamicLayout" && value is KBObjectReference)
				OnDynamicLayoutChanged(value as KBObjectReference);
			return true;
		}

		/// <summary>
		/// Reads the UI-elements node of the SDPanel referenced by DynamicLayout; it expects
		/// DynamicLayout to be set.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			LayoutDefinitionRootNode rootDefNode = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement
				as LayoutDefinitionRootNode;

			return rootDefNode.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Builds a new XmlDocument whose root "detail" element holds the panel element of the
		/// SDPanel, serialized in Dat format.
		/// </summary>
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			SDPanel sdpanel = layout as SDPanel;

			XmlDocument document = new XmlDocument();
			XmlElement rootNode = (XmlElement)document.CreateElement("detail");
			sdpanel.PatternPart.PanelElement.ToXml(rootNode, SerializationFormat.Dat);
			document.AppendChild(rootNode);
			return document;
		}

		/// <summary>
		/// Picks the layout element that fits the requested Platform and Orientation and returns
		/// its user region. An attribute missing on either side counts as a match, and the last
		/// matching element wins. If nothing matches, the first layout element is used.
		/// </summary>
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
			XmlNode requestedLayout = (XmlNode)layoutRoot;
			string requestedPlatform = requestedLayout.Attributes["Platform"] != null ? requestedLayout.Attributes["Platform"].Value : null;
			string requestedOrientation = requestedLayout.Attributes["Orientation"] != null ? requestedLayout.Attributes["Orientation"].Value : null;

			XmlDocument dynamicLayout = GetDynamicLayoutFrom(layout);
			XmlNode retNode = dynamicLayout.SelectSingleNode("//layout");

			foreach (XmlNode currentNode in dynamicLayout.SelectNodes("//layout"))
			{
				string platform = currentNode.Attributes["Platform"] != null ? currentNode.Attributes["Platform"].Value : null;
				string orientation = currentNode.Attributes["Orientation"] != null ? currentNode.Attributes["Orientation"].Value : null;

				bool ok = true;
				// For example, a request for Android in landscape rejects an Android layout marked
				// Portrait but accepts an Android layout with no Orientation.
				if (requestedPlatform != null && platform != null)
				{
					ok = (platform == requestedPlatform);
				}
				if (requestedOrientation != null && orientation != null)
				{
					ok = ok && (orientation == requestedOrientation);
				}
				if (ok)
				{
					retNode = currentNode;
				}
			}
			// The user region is located with the definition root's own XPath expression.
			return retNode.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
		}

		/// <summary>
		/// Returns a fixed help page id for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20896;
		}
	}
}
