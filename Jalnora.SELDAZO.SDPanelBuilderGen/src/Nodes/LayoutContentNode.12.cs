using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Collections.CommandSupport;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Forms;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Validations;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Collections.CommandSupport;
using Artech.Common.Controls;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Handlers;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef declares a protected variable with id "SDTVariable" and name pattern
	/// "{InternalName}_SDT"; GetVariables yields a FormVariable under that same id when BasedOnSDT
	/// is set, and BasedOnSDTVariableName resolves its final name.
	/// </summary>
	[NodeDefinition("LayoutContent",
		false,
		"LanviRa.Resources.Icons, LayoutContent",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible=false,
		CaptionProperties="DynamicLayout",
		  ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator,
     IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		/// <summary>
		/// Caption shown for the node: with a layout referenced it reads "Content (&lt;layout
		/// name&gt;)", for example "Content (Card)" for a layout named Card; without one it falls
		/// back to the internal name.
		/// </summary>
		public override string InternalCaption{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{
				if(DynamicLayout != null)
				{
					return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
				}
				else
				{
					return this.InternalName;
				}
			}
		}


        [BaseDesignerNodeUIValidator]
		[KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel), DeclareReferences = ReferenceType.Hard)]
		[NodePropertyDefinition]
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Stored in the property bag under the key "DynamicLayout"; that key must stay
                // equal to the case label in Validate, which is what triggers the slot rebuild
                // when the reference changes.
                return GetPropertyValue<KBObjectReference>("DynamicLayout");
            }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("DynamicLayout", value);
            }
		}

		/// <summary>
		/// Never shown in the property grid (IsVisibleProperty returns false for it); it only
		/// decides the variable kind when the data source is a transaction, or when there is no
		/// data source at all.
		/// </summary>
		[NodePropertyDefinition(
		)]
        [BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
            }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("DefaultSource", value);
            }
		}

		/// <summary>
		/// First of three data source references read by GetBaseKBObjectFromParent; when several
		/// are set, BaseTrn wins over DataProvider and BasedOnSDT. These are ignored whenever the
		/// parent is a BaseGridNode, whose own source is used instead.
		/// </summary>
		[NodePropertyDefinition(
		)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		
		public KBObjectReference BaseTrn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<KBObjectReference>("BaseTrn");
            }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("BaseTrn", value);
            }
		}

		

		/// <summary>
		/// Second in precedence after BaseTrn: it is only used as the data source when BaseTrn is
		/// null and the parent is not a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition(
		)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]

		public KBObjectReference DataProvider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<KBObjectReference>("DataProvider");
            }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("DataProvider", value);
            }
		}
        /// <summary>
        /// Last in precedence as data source; besides that, when set it makes GetVariables add a
        /// collection variable of this SDT under the "SDTVariable" id.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition(
		)]
		public KBObjectReference BasedOnSDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("BasedOnSDT", value);
            }
		}	
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
		    // The three data source properties are hidden under a LayoutGridNode parent,
		    // DefaultSource is always hidden, and any other property name is visible.
		    switch(propertyName)
		    {
		        case "BasedOnSDT":
		        case "DataProvider":
                case "BaseTrn":
                    return !(this.Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
		    }
		    return true;
		}
		
		/// <summary>
		/// Called when the user changes the DynamicLayout property
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
		{
			// Uses the value already stored in the property; Validate calls the private overload
			// with the incoming value instead.
			OnDynamicLayoutChanged(this.DynamicLayout);
		}
		
		/// <summary>
		/// Refreshes the content slots on this node based or the layout object
		/// </summary>
		/// <param name="layoutRef">The KBObjectReference to the layout</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			// Resolves the layout panel, its FormDesignerPart root and the UI elements node that
			// lists the slots; every Update method below works against this one node.
			var layoutDefinition = layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>();

			// Order matters: variable slots are filled before attributes sections because the
			// Unused inference in ExtractAttributesToInclude skips attributes already bound by
			// LayoutVariableNode children, and the reorder runs last so nodes added by every step
			// get placed.
			UpdateVariableSlotsInLayout(layoutDefinition);
			UpdateActionSlotsInLayout(layoutDefinition);
			UpdateTextblockSlotsInLayout(layoutDefinition);
		    UpdateAttributesSectionsInLayout(layoutDefinition);
			UpdateActionsSectionsInLayout(layoutDefinition);
			ReorderContentNodes(layoutDefinition);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Pulls every slot child (IDynamicLayoutContentNode) out and puts them back in the
            // order of the layout's children. Other children keep their place ahead of them.
            // Example: children [A slot s2, X non-slot, B slot s1] with layout order s1, s2 become
            // [X, B, A].
            List<BaseDesignerNode> dynamicVariables = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode c in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                dynamicVariables.Add(c);
            }
            this.Children.RemoveAll(dynamicVariables);
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                // Takes the first unplaced child whose slot name equals this layout node's
                // internal name; a second child with the same slot name is left for the trailing
                // loop.
                BaseDesignerNode slotNode = dynamicVariables.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
                if (slotNode != null)
                {
                    this.Children.Add(slotNode);
                    dynamicVariables.Remove(slotNode);
                }
            }
            // Children that match no slot are put back after the slot nodes.
            foreach (BaseDesignerNode remainingNode in dynamicVariables)
            {
                this.Children.Add(remainingNode);
            }
        }

		/// <summary>
		/// Creates or removes LayoutVariables or VariableCollections in this node corresponding to the content of the selected layout object
		/// </summary>
		/// <param name="layoutElements">The layout definition uielements</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Starts with an empty candidate list so that, without a data source, no attributes
			// are inferred and the three significant attributes stay null.
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
			AbstractAttribute pkAtt = null;
			AbstractAttribute datt = null;
			AbstractAttribute iatt = null;
			KBObject datasource = GetBaseKBObjectFromParent();
	
			if(datasource != null)
				candidateAttributes = ObjectStructureHelper.GetStructureInference(datasource).GetCandidateAttributes();
			if (candidateAttributes != null)
			{
				// Picks the single primary key, the description and the image attribute that new
				// variable slots may bind to.
				GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
			}

			// Adds nodes only for layout slots with no LayoutVariableNode yet, then removes nodes
			// whose slot is not in the layout; existing matching nodes keep their settings.
			UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

			RemoveInvalidVariableNodes(layoutElements);
		}
		
		/// <summary>
		/// Creates or removes LayoutAction nodes in this node corresponding to the actions of the selected layout object
		/// </summary>
		/// <param name="layoutElements">The layout definition uielements</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Collects LayoutActionNode children whose slot name matches no
			// LayoutDefinitionActionNode in the new layout, so they can be dropped in one
			// RemoveAll.
			List<BaseDesignerNode> currentDynamicActions = new List<BaseDesignerNode>();

			//remove previously inferred actions
			foreach (var tv in from v in this.GetChildrenByType<LayoutActionNode>()
                               where !layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().Any(var => var.InternalName == ((LayoutActionNode)v).LayoutSlotName)
							   select v)
			{
				currentDynamicActions.Add(tv);
			}
			
			Children.RemoveAll(currentDynamicActions);
			
			//Add new inferred actions
			foreach(LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// True only when no LayoutActionNode already serves this slot, so re-running with
				// the same layout adds nothing and keeps user changes on existing action nodes.
				if(Children.All(n => !(n is LayoutActionNode) || ((LayoutActionNode)n).LayoutSlotName != actionDefinition.InternalName))
				{
				    LayoutActionNode tv = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
					tv.LayoutSlotName = actionDefinition.InternalName;
					// The new node is handed the action definition to infer its properties from
					// before it is added as a child.
					tv.InferPropertiesFromLayout(actionDefinition);
					AddNewChild(tv);
				}
			}
		}
		
		/// <summary>
		/// Creates or removes LayoutTextBlocks in this node corresponding to the static text of the content of the provided layout object
		/// </summary>
		/// <param name="layoutElements">The layout definition uielements</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Same remove-then-add pattern as the action slots, applied to TextBlockNode children
			// and LayoutDefinitionTextblockNode slots.
			List<BaseDesignerNode> currentTextBlocks = new List<BaseDesignerNode>();
			
			//remove previously inferred text blocks
			foreach (var layoutNode in from v in this.GetChildrenByType<TextBlockNode>()
                               where !layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().Any(var => var.InternalName == ((TextBlockNode)v).LayoutSlotName)
							   select v)
			{
			    currentTextBlocks.Add(layoutNode);
			}

			Children.RemoveAll(currentTextBlocks);
			
			//Add new inferred text blocks
			foreach(LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
			    // Adds a text block only for slots that no TextBlockNode already holds.
			    if (Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName))
			    {
	                TextBlockNode tv = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
					tv.LayoutSlotName = txtDef.InternalName;
				    // The slot name doubles as the proposed internal name of the new text block.
				    tv.CandidateInternalName = txtDef.InternalName;
					AddNewChild(tv);
                }
			}
			
		}
		
		/// <summary>
		/// Creates or removes LayoutAttribute nodes corresponding to the content of the selected layout object
		/// </summary>
		/// <param name="layoutElements">The body of the layout formdesigner part</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// One AttributesNode is created for each attributes section of the layout that has no
			// node yet, and it is filled from the candidate attributes of the current data source.
			foreach (LayoutDefinitionAttributesNode v in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				// A section that already has an AttributesNode is skipped whole, so its existing
				// children are neither refilled nor duplicated.
				if (Children.Any(n => n is AttributesNode && ((AttributesNode)n).LayoutSlotName == v.InternalName))
					continue;
				var layoutAttributeNode = new AttributesNode(this, FormDesignerPart);
				layoutAttributeNode.CandidateInternalName = v.InternalName;
				layoutAttributeNode.LayoutSlotName = v.InternalName;
			    AddNewChild(layoutAttributeNode);

                // Resolved per new section; when null the section node is still added but left
                // empty.
                KBObject baseKBObject = GetBaseKBObjectFromParent();

				if(baseKBObject != null)
				{
                    var attributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();
					// The section's AttributeImportInference decides which candidates are added:
					// all, only those not bound by a variable slot, or none.
					foreach(var att in ExtractAttributesToInclude(attributes, v))
					{
						// The same for every attribute, since it depends only on the data source;
						// for a data source outside the four handled kinds GetSelectedSource
						// throws here.
						DynamicLayoutVariableSourceEnum varKind = this.GetLayoutVariableSourceFromDataSource();
						switch(varKind)
						{
							// Data provider and procedure sources produce plain variables based on
							// the attribute's key.
							case DynamicLayoutVariableSourceEnum.Variable:
							{
                                var variableNode = new VariableNode(layoutAttributeNode, (FormDesignerPart)this.FormDesignerPart);
								variableNode.CandidateInternalName = att.CandidateInternalName;
								variableNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
								variableNode.Visible = att.VisibleDefault;
								layoutAttributeNode.AddNewChild(variableNode);
								break;
							}
							// Reached only for a transaction source whose DefaultSource is
							// Attribute; the child references the attribute itself.
							case DynamicLayoutVariableSourceEnum.Attribute:
							{
                                var attributeNode = new AttributeNode(layoutAttributeNode, (FormDesignerPart)this.FormDesignerPart);
								attributeNode.CandidateInternalName = att.CandidateInternalName;
								attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
								attributeNode.Visible = att.VisibleDefault;
								layoutAttributeNode.AddNewChild(attributeNode);
								break;
							}
							// SDT sources produce SDT variable nodes that point at the field by
							// the attribute's name, with no BasedOn reference.
							case DynamicLayoutVariableSourceEnum.SDT:
							{
                                var sdtVarNode = new SDTVariableNode(layoutAttributeNode, (FormDesignerPart)this.FormDesignerPart);
								sdtVarNode.CandidateInternalName = att.CandidateInternalName;

								sdtVarNode.Field = att.Name;
								sdtVarNode.Visible = att.VisibleDefault;
                        		layoutAttributeNode.AddNewChild(sdtVarNode);
								break;
							}
						}
					}
				}
			}
			// Runs after the adds; it only drops AttributesNode children whose slot name is absent
			// from the new layout.
			this.RemoveInvalidAttributesNodes(layoutElements);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Gathers AttributesNode children with no matching LayoutDefinitionAttributesNode slot
            // so that one RemoveAll drops them.
            List<BaseDesignerNode> currentAttributesNode = new List<BaseDesignerNode>();

            //remove previously inferred attribute sections
            foreach (var node in from v in this.GetChildrenByType<AttributesNode>()
                               where !layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().Any(var => var.InternalName == ((AttributesNode)v).LayoutSlotName)
                               select v)
            {
                currentAttributesNode.Add(node);
            }

            Children.RemoveAll(currentAttributesNode);
        }

		/// <summary>
		/// Creates ActionsNodes that represent action collections in the layout
		/// </summary>
		/// <param name="layoutElements">The layout element root node</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
		    ActionsNode actionsNode;
			
		    List<BaseDesignerNode> currentActionsNodes = new List<BaseDesignerNode>();
		    // Stale ActionsNode children (slot missing from the layout) are removed before adding,
		    // so the add loop sees only nodes that still fit.
		    foreach (var staleNode in from v in this.GetChildrenByType<ActionsNode>()
		                       where !layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>().Any(d => d.InternalName == ((ActionsNode)v).LayoutSlotName)
		                       select v)
		    {
		        currentActionsNodes.Add(staleNode);
		    }
		    Children.RemoveAll(currentActionsNodes);

		    foreach(LayoutDefinitionActionsNode layoutDefinitionActionsNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				// Existing actions sections are kept untouched; a new ActionsNode is created
				// empty, named after its slot.
				if (Children.Any(n => n is ActionsNode && ((ActionsNode)n).LayoutSlotName == layoutDefinitionActionsNode.InternalName))
					continue;
				actionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
				actionsNode.CandidateInternalName = layoutDefinitionActionsNode.InternalName;
				actionsNode.LayoutSlotName = layoutDefinitionActionsNode.InternalName;
				
				AddNewChild(actionsNode);
			}
		}
		
		/// <summary>
		/// Generates an enumeration of relevant attributes to include in the laytout
		/// </summary>
		/// <param name="attsNodes">The attributes section of the layout definition</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			// All returns the candidates unchanged; Unused filters them; any other inference value
			// yields nothing. Example: candidates A, B, C with a variable slot bound to B give A
			// and C under Unused.
			IEnumerable<AbstractAttribute> atts;
			switch(attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					atts = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
				{
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					
					// A key counts as used when a LayoutVariableNode references the attribute
					// directly or is based on it through an attribute-type BasedOn.
					foreach(var sharedVarDesignerNode in this.GetChildrenByType<LayoutVariableNode>())
					{
						if(sharedVarDesignerNode.Attribute != null)
							usedAttsKeys.Add(sharedVarDesignerNode.Attribute.EntityKey);
						if(sharedVarDesignerNode.BasedOn != null && sharedVarDesignerNode.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(sharedVarDesignerNode.BasedOn.ObjKey);
					}
					
					// Deferred query: it is evaluated when the caller enumerates it, after
					// usedAttsKeys is already filled.
					atts = from att in candidateAtts where !usedAttsKeys.Contains(att.BasedOn.ObjKey) select att;
					break;
				}
				default:
					atts = System.Linq.Enumerable.Empty<AbstractAttribute>();
					break;				
			}
			
			return atts;
		}


        [MethodImpl(MethodImplOptions.NoInlining)]
		public KBObject GetBaseKBObjectFromParent()
		{
			// Under a grid the grid's own source is used, checked as BaseTrn, then DataProvider,
			// then GridSDT, and this node's own source properties are never consulted; with none
			// set the result is null.
			if(this.Parent is BaseGridNode)
			{
				BaseGridNode grid = this.Parent as BaseGridNode;
				if(grid.BaseTrn != null)
				{
					return grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				}
				else if(grid.DataProvider != null)
				{
					return grid.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				}
				else if(grid.GridSDT != null)
				{
					return grid.GridSDT.GetKBObject(this.FormDesignerPart.Model);
				}
				return null;
			}
			
			// Outside a grid the same precedence applies to this node's own references; null when
			// none is set.
			if(this.BaseTrn != null)
			{
				return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
			}
			else if(this.DataProvider != null)
			{
				return this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
			}
			else if(this.BasedOnSDT != null)
			{
				return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
			}
			
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSource()
		{
			// No data source is treated as a transaction, so GetLayoutVariableSourceFromDataSource
			// then falls back to DefaultSource.
			KBObject datasource = this.GetBaseKBObjectFromParent();
			if(datasource == null)
				return Datasource_Enum.Transaction;
			
			if (datasource is Transaction) {
				return Datasource_Enum.Transaction;
			}
			if (datasource is DataProvider) {
				return Datasource_Enum.DataProvider;
			}
			if (datasource is SDT) {
				return Datasource_Enum.SDT;
			}
			if (datasource is Procedure) {
				return Datasource_Enum.Procedure;
			}

		    // Any other object kind is rejected with an exception whose message names the object.
		    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion,datasource.Name));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Collects LayoutVariableNode children whose slot name matches no
			// LayoutDefinitionVariableNode, then drops them together.
			List<BaseDesignerNode> currentDynamicVariables = new List<BaseDesignerNode>();
			
			//remove previously inferred variables
			foreach (var invalidNode in from v in this.GetChildrenByType<LayoutVariableNode>()
                               where !layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().Any(var => var.InternalName == ((LayoutVariableNode)v).LayoutSlotName)
							   select v)
			{
			    currentDynamicVariables.Add(invalidNode);
			}

			Children.RemoveAll(currentDynamicVariables);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, 
		    AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
		    foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // Creates a node only for slots without a LayoutVariableNode, so existing bindings
                // survive a refresh with the same layout.
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode dynVariableNode = new LayoutVariableNode(this, FormDesignerPart);
                    dynVariableNode.LayoutSlotName = varDefinition.InternalName;
                    // Source is set before inference so the new node knows which variable kind it
                    // represents when InferPropertiesFromDatasource runs.
                    dynVariableNode.Source = GetLayoutVariableSourceFromDataSource();
                    dynVariableNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    
                    AddNewChild(dynVariableNode);
                }
            }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			// Maps the data source kind to the variable kind: transaction keeps DefaultSource, SDT
			// gives SDT, data provider and procedure give Variable. Example: with a data provider
			// source the result is Variable whatever DefaultSource holds.
			DynamicLayoutVariableSourceEnum selectedVarSource = this.DefaultSource;
			Datasource_Enum sourceType = GetSelectedSource();
			
			switch(sourceType)
			{
				case Datasource_Enum.Transaction:
					selectedVarSource = this.DefaultSource;
					break;
				case Datasource_Enum.SDT:
					selectedVarSource = DynamicLayoutVariableSourceEnum.SDT;
					break;
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.Procedure:
					selectedVarSource = DynamicLayoutVariableSourceEnum.Variable;
					break;
				default:
					selectedVarSource = this.DefaultSource;
					break;
			}
			
			return selectedVarSource;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;
			
			// The primary key is picked only when exactly one candidate is a key; a two-attribute
			// key leaves pkAtt null.
			if(candidateAttributes.Count(att => att.IsPrimaryKey) == 1)
			{
				pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
			}

			// Description and image attributes are taken from the last matching candidate in list
			// order.
			foreach(AbstractAttribute att in candidateAttributes)
			{
				if(att.IsDescriptionAttribute)
					datt = att;
				if(att.IsImageAttribute)
					iatt = att;
			}
		}
		
		/// <summary>
		/// Gets the relevant static inforamtion from a grid layout
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			//Get the layout
			KBObject layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
		    // The layout panel's designer root is expected to be a LayoutDefinitionRootNode; it
		    // supplies the XPath expressions used to find the user region and the grid.
		    LayoutDefinitionRootNode rootNode = layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
		    // Selects, from a fresh serialization of the layout panel, the user region of the
		    // layout that matches the target platform and orientation.
		    XmlNode transformationResult = GetDynamicLayoutFormUserRegionRoot(layout, rootNode, layoutRoot);
		    
			// Rewrites the selected user region in place; its outer XML is the returned fragment.
			ApplyGridTransformations(transformationResult, rootNode, layoutRoot, s);
			
			return transformationResult.OuterXml;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
		    LayoutDefinitionUIElementsNode layoutElements = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
		    List<XmlNode> modifiedNodes = new List<XmlNode>();

			//Copy variables and control names from the parents' transformation maps
			Dictionary<string, string> grandParentControlsMap = new Dictionary<string,string>();
			Dictionary<string, string> grandParentVariablesMap = new Dictionary<string,string>();
			// The maps are built before any renaming, so their keys are the names as written in
			// the layout panel.
			this.GetControlsAndVariablesTransformationMap(grandParentControlsMap, grandParentVariablesMap);

		    // When the layout has no grid matching the root's grid XPath, an exception names the
		    // layout and the expected grid control.
		    XmlNode grid = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
		    if (grid == null)
		        throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

		    // This path expects the parent to be a BaseGridNode; the grid's height, control name,
		    // default action and collection all come from it.
		    BaseGridNode gridNode = this.Parent as BaseGridNode;
		    // A scroll height of "100%" leaves the height property untouched; any other value is
		    // written on the region node.
		    if (gridNode.ScrollHeight != "100%")
		        SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);
		    // The grid control is renamed to the parent grid's control name before the general
		    // renaming step.
		    grid.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");
		    if(gridNode.ShouldGenerateDefaultAction())
		        SDLayoutHelper.SetProperty(grid, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
		    //Put the collection attribute			
		    if(gridNode.GridType == GridType_Enum.SDTGrid)
		        SDLayoutHelper.SetProperty(grid, "collection", gridNode.GetSDTCollection());

			//Rename the variables referenced in the grid custom properties
			if (grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string eventsAndClassProperty = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Each variable name is replaced in its plain form and again in its XML-escaped
				// form. For example "&Name" is also matched as "&amp;Name", because the property
				// text can hold either.
				foreach(var kv in grandParentVariablesMap)
				{
					eventsAndClassProperty = eventsAndClassProperty.Replace(kv.Key, kv.Value);
					eventsAndClassProperty = eventsAndClassProperty.Replace(kv.Key.Replace("&","&amp;"), kv.Value.Replace("&","&amp;"));
				}
				grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = eventsAndClassProperty;
			}
		    // Recorded so later steps can see that the grid node has already been changed.
		    modifiedNodes.Add(grid);

		    //Change the cotents of the output data
            this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            this.ApplyChildrenTransformations(node, rootNode, layoutElements, modifiedNodes, layoutRoot, s);

			//Change controls names
			this.AddNamespaceToControlNamesAndEvents(node, rootNode, grandParentControlsMap, grandParentVariablesMap);
		}
		
		/// <summary>
		/// Gets the static layout information that should be added to the static layout given the current parameterization of the control
		/// </summary>
		/// <returns>String that contains the relevant part of the static layout</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			//Get the layout
			var layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
		    var rootNode = layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

		    XmlNode transformationResult = GetDynamicLayoutFormUserRegionRoot(layout, rootNode, layoutRoot);
		    
			// Same pipeline as the grid version, without the grid-specific steps.
			ApplyDetailTransformations(transformationResult, rootNode, layoutRoot, s);
			
			return transformationResult.OuterXml;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			// Maps are taken before transformations so their keys match the untouched layout
			// names.
			var grandParentControlsMap = new Dictionary<string, string>();
			var grandParentVariablesMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(grandParentControlsMap, grandParentVariablesMap);

			var modifiedNodes = new List<XmlNode>();
			// Rewrites references to auxiliary variables, then lets each slot child transform its
			// own elements.
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, rootNode.GetChildByType<LayoutDefinitionUIElementsNode>(), modifiedNodes, layoutRoot, s);
			
			//Change controls names
			AddNamespaceToControlNamesAndEvents(node, rootNode, grandParentControlsMap, grandParentVariablesMap);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach(var kv in controlNameMap)
			{
				// The XPath starts with "//", so it searches the whole document the region belongs
				// to, not only the region under node.
				foreach(XmlNode n in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]",kv.Key)))
				{
					SDLayoutHelper.SetProperty(n, "controlName", kv.Value);
				}
			}
			
		    foreach(LayoutDefinitionEventNode layoutNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				// Any element whose onClickEvent equals the layout's event name is pointed at this
				// node's event name for the same method.
				foreach(XmlNode n in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", layoutNode.GetLayoutEventName())))
			    {
			        SDLayoutHelper.SetProperty(n, "onClickEvent", this.GetEventNameFromId(layoutNode.MethodName));
			    }
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach(Variable v in this.GetAuxiliarVariables(rootNode))
			{
				// The ".//" XPath keeps the search inside node. Example: a data element with
				// attribute "&Count" for auxiliary variable Count gets "&" plus the name
				// GetVariableNameFromId returns for "Count".
				foreach(XmlNode node2 in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", v.Name)))
				{
					node2.Attributes["attribute"].Value =  "&" + this.GetVariableNameFromId(v.Name);
					modifiedNodes.Add(node2);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
		    //Transform the elements inside the content
		    foreach (BaseDesignerNode b in this.Children.Where(n => n is IDynamicLayoutContentNode))
		    {
		        IDynamicLayoutContentNode c = b as IDynamicLayoutContentNode;
		        c.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Always produces the detail layout; the grid variant is reached only through
			// GetGridLayout.
			return this.GetDetailLayout(s, layoutRoot);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
		    var nameToName = new Dictionary<string, string>();

		    //Get the event names
		    var currentMethods = Parent.GetMethodDefinitionDictionary();
		    // Maps a layout event name to the parent's event name only when the parent defines a
		    // method with the same internal id.
		    foreach (MethodDefAttribute layoutMethod in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (currentMethods.ContainsKey(layoutMethod.InternalId))
				{
					nameToName.Add(layoutRootNode.GetEventNameFromId(layoutMethod.InternalId), this.Parent.GetEventNameFromId(layoutMethod.InternalId));
				}
			}
			
			// Each dynamic method maps the layout event node's "Event" name to this node's event
			// name. Add throws if a key repeats.
			foreach(MethodDefAttribute md in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode layoutNode = layoutRootNode.GetLayoutDefinitionEventNode(md.InternalId);
				nameToName.Add(layoutNode.GetEventNameFromId("Event"), this.GetEventNameFromId(md.InternalId));
			}

			return nameToName;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Fills the two maps passed in, which the callers create empty. The grid entry is
			// added first, then each slot child's entries, then auxiliary variables, then a
			// fallback for every other named control.
			var layout = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
			var rootNode = layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			if(this.Parent is BaseGridNode)
			{
				controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (BaseDesignerNode b in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                IDynamicLayoutContentNode c = b as IDynamicLayoutContentNode;
                c.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }

		    foreach(Variable v in this.GetAuxiliarVariables(rootNode))
			{
				// The indexer overwrites any entry a slot child already made for the same
				// auxiliary variable.
				variableNameMap["&" + v.Name] =  "&" + this.GetVariableNameFromId(v.Name);
			}
			
			//Evaluates all controls that contain name attributes but are not linked (indicated through relation) with an slot
			XmlDocument doc = LayoutContentNode.GetDynamicLayoutFrom(layout);
			foreach(XmlNode n in doc.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				// Slot-linked controls keep their mapping; others get a prefix. Example: control
				// "btnSave" under a node named Content1 (no grid parent) maps to
				// "Content1_btnSave"; under a grid the grid's internal name is the prefix.
				if(!controlNameMap.ContainsKey(n.Attributes["controlName"].Value))
					controlNameMap[n.Attributes["controlName"].Value] = (this.Parent is BaseGridNode? this.Parent.InternalName : this.InternalName) + "_" + n.Attributes["controlName"].Value;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
		    // Changing the layout is offered only outside a grid; opening the layout is always
		    // offered.
		    if (!(Parent is BaseGridNode))
		        yield return new CommandChangeLayout();
		    yield return new CommandOpenLayout();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return System.Linq.Enumerable.Empty<Type>();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// Yields one method per event node of the layout, each named from its generation
			// pattern after control and variable names are mapped.
			ICollection<MethodDefAttribute> l = new BaseCollection<MethodDefAttribute>();
			var layoutDefinition = GetLayoutDefinitionUIElements();
			var layoutPart = layoutDefinition.FormDesignerPart as FormDesignerPart;
			LayoutDefinitionRootNode rootNode = layoutPart.RootElement as LayoutDefinitionRootNode;
			KBObject kbObj = layoutPart.KBObject;
			
			XmlDocument layout = new XmlDocument();
			var detailElement = layout.CreateElement("detail");
			((SDPanel)kbObj).PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.EventsOnly);
			layout.AppendChild(detailElement);
			
			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			Dictionary<string, string> variableMap = new Dictionary<string, string>();
			// Builds the maps once and reuses them for every event node in the loop.
			this.GetControlsAndVariablesTransformationMap(controlMap, variableMap);

            foreach (LayoutDefinitionEventNode n in rootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute method = new MethodDefAttribute(n.MethodName, n.MethodType, n.MethodVisibilityTypeEnum, n.GetFinalGenerationEventNamePattern(controlMap, variableMap), false);

                l.Add(method);
            }

		    return l;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			// Looks up the layout's event definition by the method's internal id and returns its
			// user-written source after renaming.
			string eventId = method.InternalId;
			LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
			
			LayoutDefinitionEventNode eventDefinitionNode = (LayoutDefinitionEventNode)(layoutElements.Parent as LayoutDefinitionRootNode)
			    .GetLayoutDefinitionEventNode(eventId);
			return this.GetMappedSource(eventDefinitionNode.GetUserDefinedEventSource(), layoutElements);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStandardMethodSource(string eventId)
		{
			var layoutElements = GetLayoutDefinitionUIElements();
			var layoutRootNode = ((LayoutDefinitionUIElementsNode)layoutElements).FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			// Same renaming applied to the layout's standard source for the given event id.
			return this.GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
		    // A null source stays null, so events without code produce nothing.
		    if (layoutSource == null)
				return null;
			
			var layoutRootNode = ((LayoutDefinitionUIElementsNode)layoutElements).FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			
			//convert controls names to namespaced names
			var controlMap = new Dictionary<string, string>();
			var variableMap = new Dictionary<string, string>();
			// Maps are rebuilt on each call; GetMethodNameTransformationMap below builds them
			// again through GetDynamicMethods.
			this.GetControlsAndVariablesTransformationMap(controlMap, variableMap);
			
			//convert method names to namespaced names
			var methodMap = this.GetMethodNameTransformationMap(layoutRootNode);

			// First pass: words enclosed by non-word characters are handed to a
			// ControlMatchEvaluator over the control map.
			string namespacedSource = Regex.Replace(layoutSource, @"\W(\w+)\W",
			                                        new ControlMatchEvaluator(controlMap).Evaluator);
			// Second pass: ampersand-prefixed identifiers, optionally followed by one non-word
			// character, are handed to an evaluator over the variable map.
			namespacedSource = Regex.Replace(namespacedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
			                                 new ControlMatchEvaluator(variableMap).Evaluator);
			
			// Third pass: Do calls whose target is quoted with single or double quotes go through
			// the method name map.
			namespacedSource = Regex.Replace(namespacedSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
			                                 new ControlMatchEvaluator(methodMap).Evaluator);
			
			namespacedSource = RemoveUnneededSlots(namespacedSource);
			
			return namespacedSource;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RemoveUnneededSlots(string eventSource)
		{
			// Returns its input unchanged.
			return eventSource;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            // Each auxiliary variable of the layout becomes a protected variable definition.
            // Example: Count gives the pattern "{InternalName}_Count", since the doubled braces in
            // the format string emit literal braces.
            var l = new List<VariableDefAttribute>();
			
            foreach (Variable v in this.GetAuxiliarVariables(DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode))
            {
                l.Add(new VariableDefAttribute(v.Name,
                                               VariableVisibilityType_Enum.Protected, string.Format("{{InternalName}}_{0}", v.Name), false));
            }

            return l;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Lazy iterator: nothing is read from the layout until the result is enumerated.
            var layoutRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
	        foreach(Variable localVar in LayoutContentNode.GetAuxiliarVariables(layoutRootNode))
	        {
	            // Each auxiliary variable is cloned into varPart and keyed by its own name.
	            yield return new FormVariable(localVar.Clone(varPart), localVar.Name);
	        }
	        
			
	        //add based on variable
	        if(this.BasedOnSDT != null)
	        {
    	        Variable v = new Variable(varPart);
    	        // The added variable gets a table-collection custom type built from the BasedOnSDT
    	        // object.
    	        v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT, eDBType.TABLE_COLLECTION));

    	        yield return new FormVariable(v, "SDTVariable");
	        }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal string BasedOnSDTVariableName()
		{
			// Resolves the final name of the variable declared with id "SDTVariable" on the class.
			return (string)this.GetVariableNameFromId("SDTVariable");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanDeleteChild(BaseDesignerNode child)
		{
			// Only LayoutVariableNodes without a slot name may be deleted; slot-bound nodes and
			// every other child kind are refused.
			return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			// Resolves the slot list of the referenced layout panel, the same node
			// OnDynamicLayoutChanged works from.
			return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			// Serializes the layout panel's events-only XML under a new "detail" root, giving a
			// fresh document on every call.
			var layoutObject = layout as SDPanel;
			
			XmlDocument completeResultOutputDocument = new XmlDocument();
			var detailElement = completeResultOutputDocument.CreateElement("detail");
			layoutObject.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.EventsOnly);
			completeResultOutputDocument.AppendChild(detailElement);
			
			return completeResultOutputDocument;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
            // Reads the target Platform and Orientation from the root of the layout being
            // generated; either may be absent.
            XmlAttributeCollection rootAttributes = ((XmlNode)layoutRoot).Attributes;
            string platform = rootAttributes["Platform"] == null ? null : rootAttributes["Platform"].Value;
            string orientation = rootAttributes["Orientation"] == null ? null : rootAttributes["Orientation"].Value;
            string currentPlatform = null;
            string currentOrientation = null;

            XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
            // Defaults to the first layout element, which is kept when none of them matches.
            XmlNode transformationResult = layoutDocument.SelectSingleNode("//layout");
            foreach (XmlNode node in layoutDocument.SelectNodes("//layout"))
            {
                currentPlatform = node.Attributes["Platform"] == null ? null : node.Attributes["Platform"].Value;
                currentOrientation = node.Attributes["Orientation"] == null ? null : node.Attributes["Orientation"].Value;

                // A missing attribute on either side counts as a match for that criterion, and a
                // later match replaces an earlier one. Example: target A/Portrait with layouts
                // (none), (A, Landscape), (A, Portrait) selects the third.
                bool matches = true;
                if (platform != null && currentPlatform != null)
                    matches = currentPlatform == platform;
                if (orientation != null && currentOrientation != null)
                    matches = matches && orientation == currentOrientation;

                if (matches)
                    transformationResult = node;
            }

            // The user region is searched only inside the chosen layout, using the root's XPath
            // expression.
            return transformationResult.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			// Keeps the layout panel's variables that are neither standard nor among the variables
			// its designer last generated.
			var layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
			
			return from var in ((SDPanel)((FormDesignerPart)((BaseDesignerNode)layoutRootNode).FormDesignerPart).KBObject).GetPart().Variables
				where 
					!layoutGeneratedVariables.Contains(var.Name) && 
					!var.IsStandard
				select var;
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Validate(string propName, object value)
		{
			// A change of DynamicLayout rebuilds the slots from the incoming value; the method
			// returns true for every property and value.
			switch(propName)
			{
				case "DynamicLayout":
                    OnDynamicLayoutChanged(value as Jalnora.Architecture.Common.Objects.KBObjectReference);
					break;
			}
			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20896;
		}
	}
}
