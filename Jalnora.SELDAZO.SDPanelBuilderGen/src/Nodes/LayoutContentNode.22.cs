using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Core.UI;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Enum = System.Enum;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the internal-only SDTVariable, named {InternalName}_SDT; GetVariables supplies its
	/// SDT-typed variable when BasedOnSDT is set, and BasedOnSDTVariableName resolves its final
	/// name.
	/// </summary>
	[VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.InternalOnly, "{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands , IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		/// <summary>
		/// Shows the referenced layout's name when one is set, e.g. a layout named CustomerCard
		/// gives "Content (CustomerCard)"; with no layout the plain InternalName is used.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (DynamicLayout != null)
					return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
				return InternalName;
			}
		}

		#region UDM Properties
		/// <summary>
		/// Layout from which to get the xml
		/// </summary>
		/// 	
		[BaseDesignerNodeUIValidator()]
        [NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Reference)]
		public KBObjectReference DynamicLayout
		{
			// The property key must stay "DynamicLayout": Validate compares the incoming name with
			// this literal to start the slot sync.
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { SetPropertyValue("DynamicLayout", value); }
		}

		/// <summary>
		/// DynamicLayout variable source
		/// </summary>
		/// 
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			// Consulted by GetLayoutVariableSourceFromDataSource for a Transaction source, which
			// also covers the case of no base object; IsVisibleProperty always hides it.
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// Base Transaction
		/// </summary>		
         [NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			// Read by GetBaseKBObjectFromParent ahead of DataProvider and BasedOnSDT, but only
			// when the parent is not a BaseGridNode; hidden by IsVisibleProperty under a
			// LayoutGridNode parent.
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		/// <summary>
		/// DataProvider
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			// Second choice for the base object after BaseTrn, under the same parent rules.
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Based On SDT
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			// Last choice for the base object; when set, GetVariables also emits the SDTVariable
			// typed from this SDT.
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}
        #endregion

        #region IPropertyVisibilityHandler Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // BaseTrn, BasedOnSDT and DataProvider are hidden when the parent is a LayoutGridNode;
            // DefaultSource is hidden in every case; any other property is shown.
            switch (propertyName)
            {
                case "BaseTrn":
                case "BasedOnSDT":
                case "DataProvider":
                    return !(this.Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
            }
            return true;
        }

        #endregion

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDynamicLayoutChanged()
        {
            // Re-syncs the children against the layout reference currently stored in the property.
            OnDynamicLayoutChanged(DynamicLayout);
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            // The referenced panel's designer root is cast to LayoutDefinitionRootNode, so a panel
            // with another root type makes this throw; its UI-elements child supplies every
            // definition the steps below read.
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

            // Variable slots are synced before attribute sections so that
            // ExtractAttributesToInclude, in Unused mode, sees the LayoutVariableNode children
            // created here and skips their attributes.
            UpdateVariableSlotsInLayout(layoutElements);

            UpdateActionSlotsInLayout(layoutElements);

            UpdateTextblockSlotsInLayout(layoutElements);

            UpdateAttributesSectionsInLayout(layoutElements);

            UpdateActionsSectionsInLayout(layoutElements);

            // Reordering runs last so the nodes added by the steps above are placed as well.
            ReorderContentNodes(layoutElements);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Pulls every IDynamicLayoutContentNode child out and re-adds them in the order of the
            // definition children, matching LayoutSlotName to InternalName; other children are
            // left alone. A content node whose slot name matches no definition child is not put
            // back, and of two nodes sharing a slot name only the first is re-added. Example:
            // definitions [Name, Photo] and content nodes [Photo, Name] come back as [Name,
            // Photo].
            List<BaseDesignerNode> contentNodes = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode contentNode in Children.Where(n => n is IDynamicLayoutContentNode))
                contentNodes.Add(contentNode);
            Children.RemoveAll(contentNodes);

            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
                Children.Add(contentNodes.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Starts empty rather than null so UpdateVariableContents receives a list when no base
            // object is found; the three significant attributes then stay null.
            List<AbstractAttribute> candidateAtts = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null;
            AbstractAttribute datt = null;
            AbstractAttribute iatt = null;

            KBObject baseKBObject = GetBaseKBObjectFromParent();
            if(baseKBObject != null)
            {
	            // Candidates come from the base object's structure inference; significant
	            // attributes are looked for only when that list is non-empty.
	            candidateAtts = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();
		
                if(candidateAtts != null && candidateAtts.Count > 0)
	                GetSignificantAttributes(candidateAtts, out pkAtt, out datt, out iatt);
            }

            UpdateVariableContents(candidateAtts, layoutElements, pkAtt, datt, iatt);

			// Runs after creation, so slots dropped from the layout lose their nodes while nodes
			// for surviving slots stay.
			RemoveInvalidVariableNodes(layoutElements);
        }

		/// <summary>
		/// Gives each action definition a LayoutActionNode unless one already carries its
		/// InternalName as LayoutSlotName (the negated All acts as an Any), then removes
		/// LayoutActionNode children whose slot name no action definition has.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// add LayoutActionNodes that need to be added
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// if it already exists, do nothing
				if (!Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
					continue;

				// if no node existed, create a new one
				LayoutActionNode actionNode = new LayoutActionNode(this, FormDesignerPart);
				actionNode.LayoutSlotName = actionDefinition.InternalName;
				actionNode.InferPropertiesFromLayout(actionDefinition);
				AddNewChild(actionNode);
			}

			List<BaseDesignerNode> actionsNodes = new List<BaseDesignerNode>();

			// A lazy query: it is re-run against layoutElements.Children for each node checked
			// below.
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = 
				layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

			// remove all LayoutActionNode node if it has no corresponding Layout Definition node 
			foreach (LayoutActionNode node in GetChildrenByType<LayoutActionNode>())
			{
				if (!actionDefinitions.Any(tv => tv.InternalName == node.LayoutSlotName))
					actionsNodes.Add(node);
			}
			Children.RemoveAll(actionsNodes);
		}

		/// <summary>
		/// Mirrors the action sync for textblocks: missing TextBlockNodes are added and named after
		/// their slot, and those without a matching definition are removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// if it already exists, do nothing
				if (!Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
					continue;

				// if no node existed, create a new one
				TextBlockNode txt = new TextBlockNode(this, FormDesignerPart);
				txt.LayoutSlotName = txtDef.InternalName;
				// The definition's name is also proposed as the internal name, so a slot Title
				// proposes Title for the new textblock.
				txt.CandidateInternalName = txtDef.InternalName;
				AddNewChild(txt);
			}

			List<BaseDesignerNode> nodesToDelete = new List<BaseDesignerNode>();

			IEnumerable<LayoutDefinitionTextblockNode> txtDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);

			// remove the textblock node if it has no corresponding Layout Definition node 
			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
				if (!txtDefinitions.Any(tv => tv.InternalName == txt.LayoutSlotName))
				{
					nodesToDelete.Add(txt);
				}
			}
			Children.RemoveAll(nodesToDelete);
		}

		/// <summary>
		/// Adds an AttributesNode per attributes definition and fills it with one child per
		/// attribute chosen by ExtractAttributesToInclude, then drops AttributesNodes with no
		/// matching definition.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{

			foreach (LayoutDefinitionAttributesNode attsDef in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attsNode = new AttributesNode(this, FormDesignerPart);
				attsNode.CandidateInternalName = attsDef.InternalName;
				attsNode.LayoutSlotName = attsDef.InternalName;
				AddNewChild(attsNode);

				// The base object is resolved per definition; with none, the section is added with
				// no children.
				KBObject baseKBObject = GetBaseKBObjectFromParent();
				if(baseKBObject != null)
				{
		            List<AbstractAttribute> candidateAtts = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();
		
		            foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAtts, attsDef))
		            {
		                VariableNode varNode = null;
		                AttributeNode attNode = null;
		                SDTVariableNode varSDTNode = null;

		                // The kind of child follows the base source: Variable gives a VariableNode
		                // based on the attribute, Attribute a reference to it, SDT an
		                // SDTVariableNode whose Field is the attribute name; any other value adds
		                // nothing. Example: a DataProvider base maps to Variable, so each
		                // attribute becomes a VariableNode.
		                DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();
		                switch (source)
		                {
		                    case DynamicLayoutVariableSourceEnum.Variable:
		                        varNode = new VariableNode(attsNode, FormDesignerPart);
		                        varNode.CandidateInternalName = att.CandidateInternalName;
		                        varNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
		                        varNode.Visible = att.VisibleDefault;
		                        attsNode.AddNewChild(varNode);
		                        break;
		                    case DynamicLayoutVariableSourceEnum.Attribute:
		                        attNode = new AttributeNode(attsNode, FormDesignerPart);
		                        attNode.CandidateInternalName = att.CandidateInternalName;
		                        attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
		                        attNode.Visible = att.VisibleDefault;
		                        attsNode.AddNewChild(attNode);
		                        break;
		                    case DynamicLayoutVariableSourceEnum.SDT:
		                        varSDTNode = new SDTVariableNode(attsNode, FormDesignerPart);
		                        varSDTNode.CandidateInternalName = att.CandidateInternalName;
		                        varSDTNode.Field = att.Name;
		                        varSDTNode.Visible = att.VisibleDefault;
		                        attsNode.AddNewChild(varSDTNode);
		                        break;
		                    default:
		                        break;
		                }
		            }
				}
			}

			RemoveInvalidAttributesNodes(layoutElements);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToDelete = new List<BaseDesignerNode>();
			// remove all attributes node if it has no corresponding Layout Definition node 
			foreach (AttributesNode node in GetChildrenByType<AttributesNode>())
			{
				// A node is kept only while some attributes definition has its LayoutSlotName as
				// InternalName; a count of zero marks it for removal.
				if (layoutElements.Children.Where(v => v is LayoutDefinitionAttributesNode).Select(v => v as LayoutDefinitionAttributesNode).Count(v => v.InternalName == node.LayoutSlotName) <= 0)
				{
					nodesToDelete.Add(node);
				}
			}
			Children.RemoveAll(nodesToDelete);
		}

		/// <summary>
		/// Adds one ActionsNode per actions definition, with both its proposed internal name and
		/// slot name taken from the definition.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{

			foreach (LayoutDefinitionActionsNode actionsDef in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsNode;
				actionsNode = new ActionsNode(this, FormDesignerPart);
				actionsNode.CandidateInternalName = actionsDef.InternalName;
				actionsNode.LayoutSlotName = actionsDef.InternalName;
				AddNewChild(actionsNode);
			}
		}



        /// <summary>
        /// Picks attributes for a section by its AttributeImportInference: All returns every
        /// candidate, Unused drops those already bound to a LayoutVariableNode child (through its
        /// Attribute or an attribute-based BasedOn), and None or any other value returns nothing.
        /// Example: candidates A, B, C with a variable slot bound to B give A and C under Unused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> attsToReturn;
            AttributeImportInferenceEnum importInferenceEnum = attsNodes.AttributeImportInference;
            switch (importInferenceEnum)
            {
                case AttributeImportInferenceEnum.All:
                    attsToReturn = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode vn in GetChildrenByType<LayoutVariableNode>())
                    {
                        if (vn.Attribute != null)
                            usedAttsKeys.Add(vn.Attribute.EntityKey);
                        if (vn.BasedOn != null && vn.BasedOn.BasedOn == BasedOnType.Attribute)
                            usedAttsKeys.Add(vn.BasedOn.ObjKey);
                    }
                    // The Where is lazy, but the set of used keys is complete before anything
                    // enumerates it.
                    attsToReturn = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    attsToReturn = Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return attsToReturn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KBObject GetBaseKBObjectFromParent()
        {
	        // With a grid parent the grid decides: its BaseTrn, then DataProvider, then GridSDT,
	        // the first non-null wins and this node's own properties are ignored; null when the
	        // grid has none of them.
	        if(this.Parent is BaseGridNode)
	        {
                BaseGridNode grid = this.Parent as BaseGridNode;
                if(grid.BaseTrn != null)
	                return grid.BaseTrn.GetKBObject (this.FormDesignerPart.Model);
                
                if(grid.DataProvider != null)
	                return grid.DataProvider.GetKBObject (this.FormDesignerPart.Model);
	                
                if(grid.GridSDT != null)
	               	return grid.GridSDT.GetKBObject(this.FormDesignerPart.Model);

                return null;
	        }

	        // Without a grid parent the same order applies to this node's BaseTrn, DataProvider
	        // and BasedOnSDT.
	        if(this.BaseTrn != null)
	            return this.BaseTrn.GetKBObject (this.FormDesignerPart.Model);
	        
	        if(this.DataProvider != null)
	            return this.DataProvider.GetKBObject (this.FormDesignerPart.Model);
	        
	        if(this.BasedOnSDT != null)
	        	return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
	        
	        return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseKBObject = GetBaseKBObjectFromParent();

            // No base object counts as a Transaction source; Transaction, DataProvider, SDT and
            // Procedure map to their own values, and any other object type throws
            // SDPanelDesignerException naming the object.
            if (baseKBObject == null)
                return Datasource_Enum.Transaction;
            else if (baseKBObject is Transaction)
                return Datasource_Enum.Transaction;
            else if (baseKBObject is Jalnora.Genexus.Common.Objects.DataProvider)
                return Datasource_Enum.DataProvider;
            else if (baseKBObject is SDT)
                return Datasource_Enum.SDT;
            else if (baseKBObject is Procedure)
                return Datasource_Enum.Procedure;

            throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKBObject.Name));
        }

        /// <summary>
        /// Removes LayoutVariableNode children whose slot name no variable definition carries, so
        /// renamed or deleted slots lose their node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> childrenList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionVariableNode> variableNodeList = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
            foreach (LayoutVariableNode child in GetChildrenByType<LayoutVariableNode>())
            {
                if (variableNodeList.Count(v => v.InternalName == child.LayoutSlotName) <= 0)
                    childrenList.Add(child);
            }
            Children.RemoveAll(childrenList);
        }

		/// <summary>
		/// Update the contents based on the candidate attributes
		/// </summary>
		/// <param name="candidateAttributes"></param>
		/// <param name="layoutElements"></param>
		/// <param name="pkAatt"></param>
		/// <param name="datt"></param>
		/// <param name="iatt"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			// A LayoutVariableNode is created only for definitions no existing node claims; its
			// Source is set from the base object's kind before its properties are inferred from
			// the primary-key, description and image attributes and the candidate list.
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// if it already exists, do nothing
				// if it doesn't, create a new one
				if (!Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
					continue;

				LayoutVariableNode varNode = new LayoutVariableNode(this, FormDesignerPart);
				varNode.LayoutSlotName = varDefinition.InternalName;
				varNode.Source = GetLayoutVariableSourceFromDataSource();
				varNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
				AddNewChild(varNode);
			}
		}


        /// <summary>
        /// Chooses what a slot binds to from the base source: Transaction (also when there is no
        /// base object) uses DefaultSource, SDT gives SDT, and DataProvider and Procedure give
        /// Variable. An exception from GetSelectedSource propagates to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum returnVal;
            switch (GetSelectedSource())
            {
                case Datasource_Enum.Transaction:
	                returnVal = DefaultSource;
	                break;
	                
                case Datasource_Enum.SDT:
                    returnVal = DynamicLayoutVariableSourceEnum.SDT;
	                break;

                case Datasource_Enum.DataProvider:
                    returnVal = DynamicLayoutVariableSourceEnum.Variable;
	                break;
				
                case Datasource_Enum.Procedure:
                    returnVal = DynamicLayoutVariableSourceEnum.Variable;
	                break;
				
				default:
	                returnVal = DefaultSource;
                    break;
            }
            return returnVal;
        }

        /// <summary>
        /// pkAtt is set only when exactly one candidate is a primary key, so a composite key of two
        /// attributes leaves it null. For description and image the loop keeps overwriting, so the
        /// last flagged attribute wins: with A and C both description attributes, datt is C.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;

            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);

			foreach (AbstractAttribute att in candidateAttributes)
			{
                if (att.IsDescriptionAttribute)
					datt = att;
				if (att.IsImageAttribute)
					iatt = att;
			}
        }
        #endregion

		#region ISDLayoutGenerator

		/// <summary>
		/// Builds the grid variant: the referenced panel is serialized, the user region of the
		/// layout matching layoutRoot is located and transformed for grids, and its outer XML is
		/// returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject dynamicLayout = DynamicLayout.GetKBObject( FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement;

			XmlNode location = GetDynamicLayoutFormUserRegionRoot(dynamicLayout, definitionRoot, layoutRoot);

			// apply the transformations to the XML node
			ApplyGridTransformations(location, definitionRoot, layoutRoot, s);

			return location.OuterXml;
		}


		/// <summary>
		/// Renames the grid element and sets its properties, then runs the shared transformation
		/// steps. gridNode is used without a null check, so this path needs a BaseGridNode parent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyGridTransformations(System.Xml.XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutElementsNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			// Both maps are built from a new serialization of the referenced panel, so they do not
			// depend on the edits made below.
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			// The grid element is looked up under the region with the definition root's XPath; a
			// region without it raises an exception naming the layout and the expected grid
			// control.
			XmlNode root = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (root == null)
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

			BaseGridNode gridNode = this.Parent as BaseGridNode;
			// Height is written only when ScrollHeight differs from the literal "100%", and it
			// goes on the region node, not on the grid element.
			if (gridNode.ScrollHeight != "100%")
			{
				SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);
			}
			// rename Grid controlName property
			root.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");
            // The default action and the SDT collection are set on the grid element only when the
            // grid calls for them.
            if (gridNode.ShouldGenerateDefaultAction())
            {
				SDLayoutHelper.SetProperty(root, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
			}
			if (gridNode.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(root, "collection", gridNode.GetSDTCollection());
			}

			// rename the variables referenced in the custom properties
			if (root.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				// Variable names inside the custom-properties text are rewritten with each
				// variableNameMap pair, such as auxiliary variables keyed as "&Counter".
				string customProperties = root.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> variable in variableNameMap)
				{
					customProperties = customProperties.Replace(variable.Key, variable.Value);
					// Both plain and XML-escaped forms are replaced. For example, "&Name" becomes
					// "&Content1_Name", and "&amp;Name" becomes "&amp;Content1_Name".
					customProperties = customProperties.Replace(variable.Key.Replace("&", "&amp;"), variable.Value.Replace("&", "&amp;"));
				}
				root.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
			}
			// The grid element joins the modified-node list handed to the later steps.
			modifiedNodes.Add(root);

			// Order: auxiliary data bindings first, then each content child's transformation, then
			// control and event renaming with the maps built at the start.
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutElementsNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// Same flow as GetGridLayout with the detail steps; GetLayout uses this variant.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject dynamicLayout = DynamicLayout.GetKBObject( FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement;

			XmlNode location = GetDynamicLayoutFormUserRegionRoot(dynamicLayout, definitionRoot, layoutRoot);

			// apply the transformations to the XML node
			ApplyDetailTransformations(location, definitionRoot, layoutRoot, s);

			return location.OuterXml;
		}

		
		/// <summary>
		/// Detail variant: no grid handling, only the three shared steps in the same order as the
		/// grid path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			LayoutDefinitionUIElementsNode layoutElementsNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot,s);
			ApplyChildrenTransformations(node, rootNode, layoutElementsNode, modifiedNodes,layoutRoot,s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);

		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Both XPath queries start with //, so they match across the whole document that holds
			// node, not only below it. Each controlName equal to a map key is replaced by its
			// mapped name.
			foreach (KeyValuePair<string, string> control in controlNameMap)
				foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@controlName=""{0}""]", control.Key)))
					SDLayoutHelper.SetProperty(controlNode, "controlName", control.Value);

			// onClickEvent values naming a layout event are pointed at this node's event for the
			// same method name.
			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
				foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@onClickEvent=""{0}""]", eventNode.GetLayoutEventName())))
					SDLayoutHelper.SetProperty(controlNode, "onClickEvent", GetEventNameFromId(eventNode.MethodName));
		}

		/// <summary>
		/// For each auxiliary variable, data elements under node whose attribute value is exactly
		/// "&amp;Name" are rebound to the node's own variable name and recorded as modified.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// find and replace &newvarinlayout.attribute to &internalname.attribute
			foreach (Variable var in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode dataNode in node.SelectNodes(string.Format(@".//data[@attribute=""&{0}""]", var.Name)))
				{
					dataNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId(var.Name);
					modifiedNodes.Add(dataNode);
				}
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// Content children transform in the current Children order, which ReorderContentNodes
			// aligns with the layout's definition order.
			foreach (IDynamicLayoutContentNode ctrl in Children.Where(n => n is IDynamicLayoutContentNode).Cast<IDynamicLayoutContentNode>())
				ctrl.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
		}

		#endregion //ISDLayoutGenerator

		#region IDynamicLayoutGenerator members
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Only the detail variant is reached from here.
			return GetDetailLayout(s, layoutRoot);
		}

		/// <summary>
		/// Maps layout event names to generated ones: layout methods whose id the parent also
		/// defines go to the parent's event name, and each dynamic method of this node goes from
		/// its layout event's Event name to this node's. Dictionary.Add throws on a repeated key,
		/// so no layout event name may appear twice across the two loops.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> eventNameMap = new Dictionary<string, string>();
			IDictionary<string, MethodDefAttribute> methodDefinitionDictionary = Parent.GetMethodDefinitionDictionary();
			// build a dictionary to find a method in the parent given the id in the layout
			foreach (MethodDefAttribute node in layoutRootNode.GetMethodDefinitionDictionary().Values)
				if (methodDefinitionDictionary.ContainsKey(node.InternalId))
					eventNameMap.Add(layoutRootNode.GetEventNameFromId(node.InternalId), Parent.GetEventNameFromId(node.InternalId));

			foreach (MethodDefAttribute method in GetDynamicMethods())
			{
				LayoutDefinitionEventNode lenode = layoutRootNode.GetLayoutDefinitionEventNode(method.InternalId);
				eventNameMap.Add(lenode.GetEventNameFromId("Event"), GetEventNameFromId(method.InternalId));
			}
			
			return eventNameMap;
		}

		/// <summary>
		/// Fills the control and variable maps used to rename the embedded layout. Specific entries
		/// come first: the grid control for a grid parent, each content child's entries, and the
		/// auxiliary variables. Every remaining non-empty controlName then gets a prefix, the
		/// grid's InternalName under a grid parent or else this node's, joined by an underscore:
		/// node Content1 and control Title give Content1_Title. The ContainsKey check keeps earlier
		/// entries from being replaced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetControlsAndVariablesTransformationMap(
			Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel obj = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode definitionRootNode = obj.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			if (Parent is BaseGridNode)
				controlNameMap.Add(definitionRootNode.GetControlNameFromId("Grid"), Parent.GetControlNameFromId("Grid"));

			LayoutDefinitionUIElementsNode layoutElementsNode = definitionRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode ctrl in Children.Where(n => n is IDynamicLayoutContentNode).Cast<IDynamicLayoutContentNode>())
				ctrl.AddControlsToTransformationMap(layoutElementsNode, controlNameMap, variableNameMap);

			foreach (Variable var in GetAuxiliarVariables(definitionRootNode))
				variableNameMap["&" + var.Name] = "&" + GetVariableNameFromId(var.Name);

			// every other control in the layout gets the node name as prefix
			foreach (XmlNode node in GetDynamicLayoutFrom(obj).SelectNodes(@"//*[@controlName][@controlName!='']"))
			{
				if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
					controlNameMap[node.Attributes["controlName"].Value] = (Parent is BaseGridNode ? Parent.InternalName : InternalName) + "_" + node.Attributes["controlName"].Value;
			}
		}




		/// <summary>
		/// The change-layout command is offered only outside a grid; open-layout is offered in both
		/// cases. The iterator runs lazily.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(Parent is BaseGridNode))
				yield return new CommandChangeLayout();
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// No child types are offered; the children come from the slot-sync methods.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return Enumerable.Empty<Type>();
		}
		#endregion

		#region IMethodsGenerator

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> ret = new BaseCollection<MethodDefAttribute>();
			// get dynamic event names			
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode definitionRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			KBObject obj = layoutElements.FormDesignerPart.KBObject;

			XmlDocument dom = new XmlDocument();
			XmlElement detail = dom.CreateElement("detail");
			(obj as SDPanel).PatternPart.PanelElement.ToXml(detail, SerializationFormat.Default);
			dom.AppendChild(detail);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			// One method definition per layout event node, keeping its name, type and visibility
			// and resolving its generation name pattern through the control and variable maps.
			foreach (LayoutDefinitionEventNode eventNode in definitionRootNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute methoddef = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum,
					eventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
				ret.Add(methoddef);

			}
			return ret;
		}
		#endregion //IMethodsGenerator
		#region IDynamicMethodsGenerator

		/// <summary>
		/// Looks the method's InternalId up among the layout root's event nodes and returns that
		/// event's user-written source after renaming through GetMappedSource.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			string s = method.InternalId;

			LayoutDefinitionEventNode eventNode = (layoutElements.Parent as LayoutDefinitionRootNode).
				GetLayoutDefinitionEventNode(s);

			string source = eventNode.GetUserDefinedEventSource();

			return GetMappedSource(source, layoutElements);
		}

		/// <summary>
		/// Same renaming, applied to the layout's standard event source for eventId.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();

			LayoutDefinitionRootNode definitionRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			string source = definitionRootNode.GetStandardEventNameSourceFromId(eventId);

			return GetMappedSource(source, layoutElements);
		}

		/// <summary>
		/// Returns null for a null source. Otherwise three regex passes run in order: words between
		/// non-word characters through the control map, &amp;-prefixed identifiers (a letter, then
		/// letters, digits or underscores, plus one optional trailing non-word character) through
		/// the variable map, then Do calls through the event map.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if (layoutSource == null)
				return null;

			FormDesignerPart part = layoutElements.FormDesignerPart;
			KBObject kbObject = part.KBObject;
			LayoutDefinitionRootNode definitionRootNode = (LayoutDefinitionRootNode)part.RootElement;

			GetDynamicLayoutFrom(kbObject);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			Dictionary<string, string> eventNameMap = GetMethodNameTransformationMap(definitionRootNode);

			string src = Regex.Replace(layoutSource, @"\W(\w+)\W",
				new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
			src = Regex.Replace(src, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
				new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
			src = Regex.Replace(src, @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
				new MatchEvaluator(new ControlMatchEvaluator(eventNameMap).Evaluator));

			src = RemoveUnneededSlots(src);

			return src;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}
		/// <summary>
		/// Generated methods get no parameter text from this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region IVariablesGenerator

		/// <summary>
		/// One internal-only definition per auxiliary variable; the doubled braces keep
		/// {InternalName} literal, so Counter gives the pattern {InternalName}_Counter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> ret = new List<VariableDefAttribute>();
			foreach (Variable v in GetAuxiliarVariables((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
			{
				ret.Add(new VariableDefAttribute(v.Name, VariableVisibilityType_Enum.InternalOnly, String.Format("{{InternalName}}_{0}", v.Name), false));
			}
			return ret;
		}

		/// <summary>
		/// Lazily yields a clone of each auxiliary variable into varPart under its original name as
		/// id, then, when BasedOnSDT is set, a new variable typed from that SDT under the
		/// SDTVariable id declared on the class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutDefinitionRootNode definitionRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			
			foreach (Variable auxVar in GetAuxiliarVariables(definitionRootNode))
			{
                yield return new FormVariable(auxVar.Clone(varPart) as Variable, auxVar.Name);
			}

			if (BasedOnSDT != null)
			{
				Variable sdtVar = new Variable(varPart);
				sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT, eDBType.GX_SDT));
                yield return new FormVariable(sdtVar, "SDTVariable");
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal string BasedOnSDTVariableName()
		{
			// Resolves the class-level SDTVariable id to its generated name.
			return GetVariableNameFromId("SDTVariable");
		}
		
		/// <summary>
		/// Auxiliary variables are the layout panel's variables minus those its last generation
		/// produced and the standard ones. The object parameter must be both a BaseDesignerRootNode
		/// and a BaseDesignerNode for the casts; the result is lazy and is filtered again on each
		/// enumeration.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static System.Collections.Generic.IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			var layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
			return (((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables
				.Where(v => !layoutGeneratedVariables.Contains(v.Name) && !v.IsStandard);
		}
		#endregion //IVariablesGenerator

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Validate(string propName, object value)
		{
			// The incoming value, not the stored property, drives the sync, so the children follow
			// the new layout; every value is accepted because the result is always true.
			if (propName == "DynamicLayout" && value is KBObjectReference)
			OnDynamicLayoutChanged(value as KBObjectReference);
			return true;
		}

		public override int GetHelpPageId()
        {
			return 20896;
        }

        #region ICanDeleteChildNode Members

        /// <summary>
        /// Only LayoutVariableNodes with a null or empty LayoutSlotName can be deleted; slot-bound
        /// variables and every other child type are refused.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            if (!(child is LayoutVariableNode))
                return false;

            LayoutVariableNode variableNode = child as LayoutVariableNode;
            return string.IsNullOrEmpty(variableNode.LayoutSlotName);
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Reads the UI-elements node from the referenced panel's layout definition root; the
        /// method generators above use it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
			LayoutDefinitionRootNode definitionRootNode =
	        	(LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			return definitionRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();  
        }

		/// <summary>
		/// Each call builds a new document with a detail root element and serializes the panel
		/// element into it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			SDPanel panel = layout as SDPanel;
			XmlDocument doc = new XmlDocument();
			XmlElement detail = doc.CreateElement("detail");
			panel.PatternPart.PanelElement.ToXml(detail, SerializationFormat.Default);
			doc.AppendChild(detail);
			return doc;
		}

		/// <summary>
		/// Picks the layout for the target. It starts with the first layout element and walks them
		/// all; a layout matches unless both sides set Platform and differ, or both set Orientation
		/// and differ, and the last match wins. Example: target Platform P1 and layouts L1 (P2), L2
		/// (none), L3 (P1) give L3; with no match the first is kept. The user region is then
		/// selected under the chosen layout.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
			XmlNode layoutRootNode = (XmlNode)layoutRoot;

			string layoutPlatform;
            if(layoutRootNode.Attributes["Platform"] != null)
            	layoutPlatform = layoutRootNode.Attributes["Platform"].Value;
			else
				layoutPlatform = null;
			
			string layoutOrientation;
			if(layoutRootNode.Attributes["Orientation"] != null)
            	layoutOrientation = layoutRootNode.Attributes["Orientation"].Value;
			else
				layoutOrientation = null;
			
			XmlDocument doc = GetDynamicLayoutFrom(layout);
			XmlNode loc = doc.SelectSingleNode("//layout");

			foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
			{
                string nodePlatform;
	            if(layoutNode.Attributes["Platform"] != null)
	            	nodePlatform = layoutNode.Attributes["Platform"].Value;
				else
					nodePlatform = null;

             	string nodeOrientation;
	            if(layoutNode.Attributes["Orientation"] != null)
	            	nodeOrientation = layoutNode.Attributes["Orientation"].Value;
				else
					nodeOrientation = null;

                bool matches = true;
                if (layoutPlatform != null && nodePlatform != null)
                    matches = matches && nodePlatform == layoutPlatform;
                if (layoutOrientation != null && nodeOrientation != null)
                    matches = matches && layoutOrientation == nodeOrientation;

                if (matches)
                    loc = layoutNode;
            }
			return loc.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
		}
        #endregion
    }
}
