/*
 * Embeds a layout held in another SDPanel object, referenced through DynamicLayout, as child nodes
 * of a designer node, and renders that layout's XML into the host panel. When the reference is
 * validated, OnDynamicLayoutChanged syncs slot child nodes (variables, actions, text blocks,
 * attribute and action sections) with the elements of the layout definition, then reorders them to
 * match. At generation time GetGridLayout or GetDetailLayout take the matching region of the
 * layout's XML, let each slot child rewrite it, and rename controls, variables and events through
 * the maps built by GetControlsAndVariablesTransformationMap. Event code from the layout is
 * rewritten through the same maps plus a method map, and the layout's own non-standard variables
 * are redeclared under generated names. Inferred content draws on the parent grid's data source
 * when the parent is a BaseGridNode, else on this node's BaseTrn, DataProvider or BasedOnSDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Rules;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The server-only variable declared here has the id "SDTVariable"; GetVariables supplies it
    /// only when BasedOnSDT is set, and BasedOnSDTVariableName resolves its generated name from the
    /// same id.
    /// </summary>
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.ServerOnly , "{InternalName}_SDT" , true)]
    [NodeDefinition("LayoutContent" , false , "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout" , ManagesChildrenSet = true)]
	public class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode 
	{
        /// <summary>
        /// Shows "Content (&lt;layout name&gt;)" once a layout is referenced, for example "Content
        /// (OrderCard)", and falls back to InternalName while DynamicLayout is null.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if(this.DynamicLayout != null)
                {
                    return "Content (" + this.DynamicLayout.GetName(this.FormDesignerPart.Model) + ")";
                }
                return this.InternalName;
            }
        }

        [BaseDesignerNodeUIValidator]
        [KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel), DeclareReferences=ReferenceType.Hard)]
        [NodePropertyDefinition]
        public KBObjectReference DynamicLayout
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("DynamicLayout");
            }
            set
            {
                SetPropertyValue("DynamicLayout" , value);
            }
        }

        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get
            {
                return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
            }
            set
            {
                SetPropertyValue("DefaultSource" , value);
            }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return base.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the SDT in this.Model from the entity key of BasedOnSDT; GetVariables reads it
        /// only after checking that BasedOnSDT is not null.
        /// </summary>
        public KBObject BasedOnSDTObject
        {
            get
            {
                return KBObject.Get(this.Model, BasedOnSDT.EntityKey);
            }
        }

        /// <summary>
        /// The three source properties are hidden whenever the parent is a LayoutGridNode;
        /// DefaultSource is hidden in every case, and any other property name is shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "DataProvider" || propertyName == "BaseTrn" || propertyName == "BasedOnSDT")
            {
                return !(this.Parent is LayoutGridNode);
            }
            else if (propertyName == "DefaultSource")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the slot children from the DynamicLayout value currently stored on the node.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(this.DynamicLayout);
        }

        /// <summary>
        /// A null reference leaves the children unchanged. The order matters: variable slots are
        /// created before the attribute sections, so the Unused import mode of
        /// ExtractAttributesToInclude sees the attributes those slots already cover, and the
        /// reorder runs last so it works on the final set of slot nodes.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            if (layoutRef == null)
                return;
            // Requires the referenced object to have a FormDesignerPart whose root is a
            // LayoutDefinitionRootNode; the explicit cast throws InvalidCastException otherwise.
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)(layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement)).GetChildByType<LayoutDefinitionUIElementsNode>();
            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout( layoutElements );
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Only IDynamicLayoutContentNode children move; other children keep their places ahead of
        /// them. Slot nodes whose slot name matches no layout element are not put back and so leave
        /// Children, while those with an empty slot name go at the end in their previous order.
        /// Example: layout elements A, B, C and slot nodes C, X, (blank), A give A, C, (blank).
        /// </summary>
        private void ReorderContentNodes( LayoutDefinitionUIElementsNode layoutElements )
        {
            List<BaseDesignerNode> custom = new List<BaseDesignerNode>();

            using ( IEnumerator<BaseDesignerNode> dynamicNodes = this.Children.Where( n => n is IDynamicLayoutContentNode ).ToList().GetEnumerator() )
            {

                while ( dynamicNodes.MoveNext() )
                    custom.Add( dynamicNodes.Current );
            }

            // Slot nodes are taken out and then added back in the order of the layout's element
            // children. This makes child order follow the layout's element order.
            this.Children.RemoveAll( custom );
            
            using ( IEnumerator<BaseDesignerNode> structureNodes = layoutElements.Children.GetEnumerator() )
            {
                while ( structureNodes.MoveNext() )
                {
                    BaseDesignerNode layoutDefinitionNode = structureNodes.Current;
                    // Layout elements with no matching slot node add nothing.
                    BaseDesignerNode match = custom.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName );
                    // The Contains check keeps a node from being added twice when two layout
                    // elements share the same name.
                    if ( match != null && !this.Children.Contains( match ) )
                        this.Children.Add( match );
                }
            }
            foreach ( BaseDesignerNode leftover in custom.Where( n => !this.Children.Contains( n ) && String.IsNullOrEmpty( (n as IDynamicLayoutContentNode).LayoutSlotName ) ).ToList() )
                this.Children.Add( leftover );
        }

        /// <summary>
        /// Collects the candidate attributes of the base object (an empty list when there is none),
        /// picks the key, description and image attributes from them, creates missing variable slot
        /// nodes, and then removes variable nodes whose slot no longer exists in the layout.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {

            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null;
            AbstractAttribute datt = null;
            AbstractAttribute iatt = null;
            KBObject BaseKBObject = GetBaseKBObjectFromParent();
            if ( BaseKBObject != null )
            {
                candidateAttributes = BaseKBObject.GetStructureInference().GetCandidateAttributes();
            }
            // When GetCandidateAttributes returns null or an empty list, the three significant
            // attributes stay null.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
            }

            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// For each action element with no LayoutActionNode already bound to its name, a new node
        /// is created and its properties are inferred from that element; nodes that already exist
        /// are kept as they are. Then every LayoutActionNode whose slot name matches no action
        /// element is removed.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach ( LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>() )
            {
                // All is true for a node with no LayoutActionNode children, so a node without
                // actions gets one new action per element.
                if ( this.Children.All( tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName ) )
                {
                    LayoutActionNode otherAct = new LayoutActionNode( this, (FormDesignerPart)this.FormDesignerPart);
                    otherAct.LayoutSlotName = actionDefinition.InternalName;
                    otherAct.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild((BaseDesignerNode)otherAct);
                }
            }

            List<BaseDesignerNode> invalidActions = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionActionNode> layoutActions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
            foreach(LayoutActionNode act in base.GetChildrenByType<LayoutActionNode>())
            {
                if (layoutActions.Where(a => a.InternalName == act.LayoutSlotName).IsEmpty())
                    invalidActions.Add(act);
            }
            this.Children.RemoveAll( invalidActions );
        }

        /// <summary>
        /// Same create-then-prune cycle as for actions, applied to text block slots; a new
        /// TextBlockNode also takes the element's name as its candidate internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach ( LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>() )
            {
                if ( this.Children.All( layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName ) )
                {
                    TextBlockNode txt = new TextBlockNode( this, (FormDesignerPart)this.FormDesignerPart );
                    txt.LayoutSlotName = txtDef.InternalName;
                    txt.CandidateInternalName = txtDef.InternalName;
                    this.AddNewChild( ( BaseDesignerNode )txt );
                }
            }

            // Remove invalid Text nodes
            List<BaseDesignerNode> invalidTextBlock = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> layoutTextblockElements = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();

            foreach (TextBlockNode txt in base.GetChildrenByType<TextBlockNode>() )
            {
                if ( layoutTextblockElements.Where( v => v.InternalName == txt.LayoutSlotName ).IsEmpty() )
                    invalidTextBlock.Add( txt );
            }

            this.Children.RemoveAll( invalidTextBlock );
        }

        /// <summary>
        /// For each attributes element of the layout, a fresh AttributesNode is added and filled
        /// with one child per attribute that ExtractAttributesToInclude selects. The child's type
        /// depends on the variable source: SDT gives an SDTVariableNode bound by field name,
        /// Attribute gives an AttributeNode referencing the attribute's key, and Variable gives a
        /// VariableNode based on it. With no base object the section stays empty.
        /// </summary>
        private void UpdateAttributesSectionsInLayout( LayoutDefinitionUIElementsNode layoutElements )
        {
            foreach ( LayoutDefinitionAttributesNode attributesDef in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>() )
            {
                AttributesNode attributes = new AttributesNode(this , (FormDesignerPart)this.FormDesignerPart);
                attributes.CandidateInternalName = attributesDef.InternalName;
                attributes.LayoutSlotName = attributesDef.InternalName;
                this.AddNewChild(attributes);

                KBObject BaseKBObject = GetBaseKBObjectFromParent();
                if ( BaseKBObject != null )
                {
                    List<AbstractAttribute> candidateAttributes = BaseKBObject.GetStructureInference().GetCandidateAttributes();
                    // The base object and the variable source are resolved again for each section
                    // and each attribute.
                    foreach ( AbstractAttribute aSt in ExtractAttributesToInclude( candidateAttributes, attributesDef ) )
                    {
                        switch ( GetLayoutVariableSourceFromDataSource() )
                        {
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdtVariableNode = new SDTVariableNode( attributes , (FormDesignerPart)this.FormDesignerPart );
                                sdtVariableNode.CandidateInternalName = aSt.CandidateInternalName;
                                sdtVariableNode.Field = aSt.Name;
                                sdtVariableNode.Visible = aSt.VisibleDefault;
                                attributes.AddNewChild( sdtVariableNode );
                                break;
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode attributeNode = new AttributeNode( attributes , (FormDesignerPart)this.FormDesignerPart );
                                attributeNode.CandidateInternalName = aSt.CandidateInternalName;
                                // The cast assumes each candidate's BasedOn is a BasedOnReference;
                                // its ObjKey is the same key the Unused filter compares against.
                                attributeNode.Attribute = new KBObjectReference( ((BasedOnReference)aSt.BasedOn).ObjKey );
                                attributeNode.Visible = aSt.VisibleDefault;
                                attributes.AddNewChild( attributeNode );
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode variableNode = new VariableNode( attributes , (FormDesignerPart)this.FormDesignerPart );
                                variableNode.CandidateInternalName = aSt.CandidateInternalName;
                                variableNode.BasedOn = new BasedOnReference( ((BasedOnReference)aSt.BasedOn).ObjKey );
                                variableNode.Visible = aSt.VisibleDefault;
                                attributes.AddNewChild( variableNode );
                                break;
                        }
                    }
                }
            }
            // Sections whose attributes element has disappeared from the layout are pruned after
            // the new sections are added.
            RemoveInvalidAttributesNodes( layoutElements );
        }

        /// <summary>
        /// Removes AttributesNode children whose slot name matches no attributes element of the
        /// layout.
        /// </summary>
        private void RemoveInvalidAttributesNodes( LayoutDefinitionUIElementsNode layoutElements )
        {
            List<BaseDesignerNode> invalidAttributes = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionAttributesNode> layoutAttributes = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();
            foreach(AttributesNode attributes in base.GetChildrenByType<AttributesNode>())
            {
                if (layoutAttributes.Where(att => att.InternalName == attributes.LayoutSlotName).IsEmpty())
                    invalidAttributes.Add(attributes);
            }
            this.Children.RemoveAll( invalidAttributes );
        }

        /// <summary>
        /// Adds one ActionsNode per actions element, with the element's name as both its candidate
        /// internal name and its slot name.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach ( LayoutDefinitionActionsNode actionsDef in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>() )
            {
                ActionsNode actions = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                actions.CandidateInternalName = actionsDef.InternalName;
                actions.LayoutSlotName = actionsDef.InternalName;
                this.AddNewChild(actions);
            }
        }

        /// <summary>
        /// All returns the candidates as given. Unused drops any candidate whose key already
        /// appears on a LayoutVariableNode child, either as its Attribute or as an attribute-typed
        /// BasedOn. Any other mode yields nothing. Example: with candidates CustomerId and
        /// CustomerName and a variable slot bound to CustomerName, Unused yields only CustomerId.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude( List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> attsToInclude = null;
            switch ( attsNodes.AttributeImportInference )
            {
                case AttributeImportInferenceEnum.All:
                    attsToInclude = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    //Exclude already defined variables attributes and secudt.
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach(LayoutVariableNode variable in base.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (variable.Attribute != null)
                            usedAttsKeys.Add(variable.Attribute.EntityKey);
                        if (variable.BasedOn != null && variable.BasedOn.BasedOn == BasedOnType.Attribute)
                            usedAttsKeys.Add(variable.BasedOn.ObjKey);
                    }
                    // Where is lazy, so the filter runs when the caller enumerates it, against the
                    // keys collected above.
                    attsToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(((BasedOnReference)att.BasedOn).ObjKey));
                    break;
                default:
                    attsToInclude = System.Linq.Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return attsToInclude;
        }

		/// <summary>
		/// When the parent is a BaseGridNode, the grid's sources are tried in the order BaseTrn,
		/// DataProvider, GridSDT, and this node's own properties are ignored even when the grid has
		/// none, which gives null. Otherwise this node's BaseTrn, DataProvider and BasedOnSDT are
		/// tried in that order. Objects are resolved in the form designer's model.
		/// </summary>
		public KBObject GetBaseKBObjectFromParent()
		{
            BaseGridNode parent = this.Parent as BaseGridNode;
            if (this.Parent is BaseGridNode && parent.BaseTrn != null)
            {
				return parent.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
			}
            else if (this.Parent is BaseGridNode && parent.DataProvider != null)
            {
				return parent.DataProvider.GetKBObject(this.FormDesignerPart.Model);
			}
            else if (this.Parent is BaseGridNode && parent.GridSDT != null)
            {
				return parent.GridSDT.GetKBObject(this.FormDesignerPart.Model);
			}
            else if (this.Parent is BaseGridNode)
                return null;
            else if (this.BaseTrn != null)
                return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
            else if (this.DataProvider != null)
				return this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
            else if(this.BasedOnSDT != null)
                return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
            return null;
		}

        /// <summary>
        /// Maps the type of the base object to a data source kind. A missing base object counts as
        /// Transaction, and an object of any other type raises SDPanelDesignerException with its
        /// name.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseObj = GetBaseKBObjectFromParent();
            if (baseObj is Transaction)
                return Datasource_Enum.Transaction;
			else if (baseObj is Procedure)
                return Datasource_Enum.Procedure;
			else if (baseObj is Jalnora.Genexus.Common.Objects.DataProvider)
                return Datasource_Enum.DataProvider;
			else if (baseObj is SDT)
                return Datasource_Enum.SDT;
			else if (baseObj == null)
                return Datasource_Enum.Transaction;
			else
				throw new SDPanelDesignerException( String.Format( Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseObj.Name ) );
        }

        /// <summary>
        /// Removes LayoutVariableNode children whose slot name matches no variable element of the
        /// layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionVariableNode> layoutVariables = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();

            List<BaseDesignerNode> invalidVariables = new List<BaseDesignerNode>();
            foreach ( LayoutVariableNode var in base.GetChildrenByType<LayoutVariableNode>() )
            {
                if ( !layoutVariables.Any( v => v.InternalName == var.LayoutSlotName ) )
                    invalidVariables.Add( var );
            }
            this.Children.RemoveAll( invalidVariables );
        }
        /// <summary>
        /// Creates a LayoutVariableNode for each variable element not yet bound by name; existing
        /// nodes are left untouched, so their inferred settings are not recalculated. A new node's
        /// source follows the data source, and its properties are inferred from the significant
        /// attributes, the candidates and the element.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach ( LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>() )
            {
                if ( this.Children.All( tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName ) )
                {
                    LayoutVariableNode varnode = new LayoutVariableNode( this, this.FormDesignerPart );
                    varnode.LayoutSlotName = varDefinition.InternalName;
                    varnode.Source = GetLayoutVariableSourceFromDataSource();
                    //Include variable candidates in the attribute or variable
                    varnode.InferPropertiesFromDatasource( pkAtt, datt, iatt, candidateAttributes, varDefinition );
                    this.AddNewChild( varnode );
                }
            }
        }

        /// <summary>
        /// Procedure and DataProvider sources yield Variable, and SDT yields SDT. Transaction,
        /// which is also reported when there is no base object, falls back to the DefaultSource
        /// property.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum returnSource;
            switch ( GetSelectedSource() )
            {
                case Datasource_Enum.Procedure:
                case Datasource_Enum.DataProvider:
                    returnSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    returnSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                case Datasource_Enum.Transaction:
                default:
                    returnSource = this.DefaultSource;
                    break;
            }
            return returnSource;
        }

        /// <summary>
        /// The key attribute is set only when exactly one candidate is a primary key, so with a key
        /// made of two attributes it stays null. For the description and image attributes the last
        /// matching candidate in the list wins.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;
            if ( candidateAttributes.Count( att => att.IsPrimaryKey ) == 1 )
                pkAtt = candidateAttributes.First( att => att.IsPrimaryKey );
            foreach ( AbstractAttribute att in candidateAttributes )
            {
                if ( att.IsDescriptionAttribute )
                    datt = att;
                if ( att.IsImageAttribute )
                    iatt = att;
            }
        }

        /// <summary>
        /// Reads the layout's XML, selects the region matching layoutRoot's Platform and
        /// Orientation, applies the grid rewrites, and returns the region's outer XML. All edits go
        /// to the XmlDocument that GetDynamicLayoutFrom builds for this call.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject DynamicLayoutObject = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)DynamicLayoutObject.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode region = GetDynamicLayoutFormUserRegionRoot(DynamicLayoutObject, definitionRoot, layoutRoot);
            ApplyGridTransformations(region, definitionRoot, layoutRoot, s);
            return region.OuterXml;
        }

        /// <summary>
        /// Builds the control and variable maps, finds the grid element through the root's
        /// GridXpathSearchExpression, and copies the parent grid's settings onto it. It then runs
        /// the auxiliary-variable pass, each slot child's own transformation, and finally the
        /// renaming of controls and events. Parent must be a BaseGridNode, since its grid settings
        /// are read directly.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameTransformationMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameTransformationMap, variableNameTransformationMap);
            XmlNode grid = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if ( grid == null )
            {
                // The message names the layout and the grid's control name as the layout root
                // reports it.
                throw new SDPanelDesignerException( string.Format( Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName( this.FormDesignerPart.Model ), rootNode.GetControlNameFromId( "Grid" ) ) );
			}
            BaseGridNode parent = this.Parent as BaseGridNode;
            // A scroll height of exactly "100%" leaves the region's height unset; any other value,
            // for example "300", is written as the region's height.
            if (parent.ScrollHeight != "100%")
            {
                node.SetProperty("height", parent.ScrollHeight);
            }
            // The grid's control name becomes the parent's generated grid name, the same value
            // that GetControlsAndVariablesTransformationMap maps the layout grid's name to.
            grid.Attributes["controlName"].Value = parent.GetControlNameFromId("Grid");

			if (parent.ShouldGenerateDefaultAction())
				grid.SetProperty("defaultAction", parent.GetEventNameFromId("DefaultAction"));
			// A collection is set only for SDT-based grids; the remaining grid settings are copied
			// in every case.
			if ( parent.GridType == GridType_Enum.SDTGrid )
				grid.SetProperty("collection", parent.GetSDTCollection());
			grid.SetProperty("pullToRefresh", parent.PullToRefresh);
			grid.SetProperty("emptyDataSetBackgroundClass", parent.EmptyGridBackgroundClass);
			grid.SetProperty("emptyDataSetTextClass", parent.EmptyGridTextClass);
			grid.SetProperty("emptyDataSetText", parent.EmptyGridText);
			grid.SetProperty("emptyDataSetBackground", parent.EmptyGridBackground);

			// Variable names inside this attribute's value are rewritten by plain string
			// replacement with the variable map, for example "&Count" becomes "&" plus this node's
			// generated name for it.
			XmlAttribute customProperties = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (customProperties != null)
			{
				string scrollData = customProperties.Value;
				foreach (KeyValuePair<string, string> variable in variableNameTransformationMap)
				{
					scrollData = scrollData.Replace(variable.Key, variable.Value);
					// Custom properties may hold variable names raw or XML-escaped, so each name
					// is replaced in both forms. For example "&Name" is also matched as
					// "&amp;Name".
					scrollData = scrollData.Replace(variable.Key.Replace("&", "&amp;"), variable.Value.Replace("&", "&amp;"));
				}
				customProperties.Value = scrollData;
			}
            modifiedNodes.Add(grid);

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameTransformationMap , variableNameTransformationMap );
        }

        /// <summary>
        /// Follows the same path as the grid version without the grid settings: region lookup,
        /// auxiliary variables, child transformations, then renaming. GetLayout delegates here.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s , XmlNode layoutRoot)
        {
            KBObject DynamicLayoutObject = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)DynamicLayoutObject.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode region = GetDynamicLayoutFormUserRegionRoot( DynamicLayoutObject , definitionRoot , layoutRoot );
            ApplyDetailTransformations(region, definitionRoot, layoutRoot, s);
            return region.OuterXml;
        }

        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameTransformationMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameTransformationMap, variableNameTransformationMap);
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents( node, rootNode, controlNameTransformationMap, variableNameTransformationMap );
        }

        /// <summary>
        /// Each element whose controlName equals a key of the control map gets the mapped name.
        /// Then each element whose onClickEvent equals a layout event's generic name gets this
        /// node's event name for that event's method.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            //Replaces all the control names using this node as a parent to use the webpanel as parent.
            foreach ( KeyValuePair<string, string> control in controlNameMap )
            {
                foreach ( XmlNode controlNode in node.SelectNodes( string.Format( "//*[@controlName=\"{0}\"]", control.Key ) ) )
                {
                    controlNode.SetProperty( "controlName", control.Value );
                }
            }
            //  Replaces all the control events referring to the generated layout
            //  using the webpanel as parent and using the standar defined event names instead of generic ones that
            //  are later mapped when the layout is combined with the webpanel.
            foreach ( LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes() )
            {
                foreach ( XmlNode controlNode in node.SelectNodes( string.Format( "//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName() ) ) )
                {
					controlNode.SetProperty( "onClickEvent", this.GetEventNameFromId( eventNode.MethodName ) );
                }
            }
		}

		/// <summary>
		/// Every data element whose attribute names an auxiliary variable, for example
		/// "&amp;Count", is rewritten to "&amp;" plus this node's generated name for that variable
		/// and recorded in modifiedNodes.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach ( Variable aux in GetAuxiliarVariables(rootNode) )
			{
				foreach ( XmlNode auxDefinitionNode in node.SelectNodes( string.Format( ".//data[@attribute=\"&{0}\"]", aux.Name ) ) )
				{
					auxDefinitionNode.Attributes[ "attribute" ].Value = "&" + this.GetVariableNameFromId(aux.Name );
					modifiedNodes.Add( auxDefinitionNode );
				}
			}
		}

        /// <summary>
        /// Each slot child rewrites its own part of the region. Children run in Children order,
        /// which ReorderContentNodes aligns with the layout's element order.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach ( IDynamicLayoutContentNode child in this.Children.Where( n => n is IDynamicLayoutContentNode ) )
            {
                ( child as IDynamicLayoutContentNode ).ApplyTransformation( node, layoutNode, modifiedNodes, layoutRoot, s );
            }
        }

        public string GetLayout(LayoutSize s , XmlNode layoutRoot)
        {
			return this.GetDetailLayout(s, layoutRoot );
        }

        /// <summary>
        /// For each layout method that the parent also defines under the same InternalId, the
        /// layout's event name is mapped to the parent's. Then each dynamic method maps its event
        /// element's generic "Event" name to this node's event name. Dictionary.Add throws
        /// ArgumentException if two entries produce the same key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            var webPanelCustomMethods = this.Parent.GetMethodDefinitionDictionary();
            foreach ( MethodDefAttribute layoutMethod in layoutRootNode.GetMethodDefinitionDictionary().Values )
            {
                if ( webPanelCustomMethods.ContainsKey( layoutMethod.InternalId ) )
                    map.Add( layoutRootNode.GetEventNameFromId( layoutMethod.InternalId ), this.Parent.GetEventNameFromId( layoutMethod.InternalId ) );
            }

            foreach(MethodDefAttribute dynamicEvent in this.GetDynamicMethods() )
            {
                LayoutDefinitionEventNode eventDef = layoutRootNode.GetLayoutDefinitionEventNode(dynamicEvent.InternalId);
                map.Add( eventDef.GetEventNameFromId( "Event" ), this.GetEventNameFromId( dynamicEvent.InternalId ) );
            }
            return map;
        }

        /// <summary>
        /// Fills both maps in steps: the layout grid name to the parent grid name when the parent
        /// is a BaseGridNode, then the entries each slot child adds, then "&amp;name" to the
        /// generated name for each auxiliary variable, and last a prefixed name for every other
        /// named control in the layout.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
			GarmeLin.WorkWithDevices.Objects.SDPanel dynamicLayoutObj = this.DynamicLayout.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as GarmeLin.WorkWithDevices.Objects.SDPanel;
			LayoutDefinitionRootNode layoutDefinitionRoot = dynamicLayoutObj.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            if (this.Parent is BaseGridNode)
            {
                controlNameMap.Add(layoutDefinitionRoot.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }

            LayoutDefinitionUIElementsNode layoutElements = layoutDefinitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach ( IDynamicLayoutContentNode child in this.Children.Where( n => n is IDynamicLayoutContentNode ) )
            {
                child.AddControlsToTransformationMap( layoutElements , controlNameMap , variableNameMap );
            }
            
            //Generate auxialiar variables mapping
            foreach ( Variable var in GetAuxiliarVariables(layoutDefinitionRoot) )
            {
                // The indexer replaces any entry a slot child already set for the same variable
                // name.
                variableNameMap[ "&" + var.Name ] = "&" +GetVariableNameFromId(var.Name);
            }
            


            XmlDocument layoutDefinition = GetDynamicLayoutFrom(dynamicLayoutObj);
            //Map all the controls that don't correspond to generated names (as they dont have the tag layout)
            foreach (XmlNode controlNode in layoutDefinition.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                // Only names not yet mapped get a prefix, so names set for the grid or by slot
                // children are kept. Example: under a parent grid named "Grid1" a layout control
                // "Header" maps to "Grid1_Header"; without a grid parent this node's InternalName
                // is the prefix.
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                    controlNameMap[controlNode.Attributes["controlName"].Value] = ((this.Parent is BaseGridNode) ? this.Parent.InternalName : this.InternalName) + "_" + controlNode.Attributes["controlName"].Value;
            }
        }

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
            return System.Linq.Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Builds one MethodDefAttribute per event element of the layout, named after the event's
        /// method, with a name pattern that GetFinalGenerationEventNamePattern derives from the
        /// control and variable maps.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            KBObject layout = ((KBObjectPart)layoutElements.FormDesignerPart).KBObject;
			XmlDocument temp = new XmlDocument();
			XmlElement ret = temp.CreateElement( "detail" );
			( layout as GarmeLin.WorkWithDevices.Objects.SDPanel ).PatternPart.PanelElement.ToXml( ret, Jalnora.Packages.Patterns.Objects.SerializationFormat.Source );
			temp.AppendChild( ret );
            Dictionary<string, string> controlPrefixMap = new Dictionary<string, string>();
            Dictionary<string, string> variablePrefixMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(controlPrefixMap, variablePrefixMap);

            foreach(LayoutDefinitionEventNode eventNode in definitionRoot.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute attr = new MethodDefAttribute( eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(controlPrefixMap, variablePrefixMap), false );
                methods.Add(attr);
            }

            return methods;
        }

        /// <summary>
        /// Looks up the layout event element by the method's InternalId and returns its
        /// user-written source rewritten by GetMappedSource; a null source stays null.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string eventId = method.InternalId;
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode eventNode = (layoutElements.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(eventId);
            return this.GetMappedSource( eventNode.GetUserDefinedEventSource(), layoutElements );
        }

		/// <summary>
		/// Applies the same rewrite to the layout's standard event source for the given id.
		/// </summary>
		public string GetStandardMethodSource( string eventId )
		{
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            return GetMappedSource(layoutDefinitionNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
		}

		/// <summary>
		/// Runs three regex passes, each handing its matches to a ControlMatchEvaluator over one
		/// map. The first pass catches a word with a non-word character on each side, for control
		/// names. The second catches an "&amp;" name starting with a letter, for variables. The
		/// third catches a Do call followed by a delimited name, for methods. A null source returns
		/// null before any map is built, and the maps are rebuilt on every call.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if (layoutSource == null)
				return null;
			LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			Dictionary<string, string> controlPrefixMap = new Dictionary<string, string>();
			Dictionary<string, string> variablePrefixMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlPrefixMap, variablePrefixMap);
			Dictionary<string, string> methodMap = this.GetMethodNameTransformationMap(layoutDefinitionNode);
			string eventSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlPrefixMap).Evaluator);
			eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variablePrefixMap).Evaluator);
			eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
			eventSource = RemoveUnneededSlots(eventSource);
			return eventSource;
		}

        private string RemoveUnneededSlots( string eventSource )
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
        /// Declares one server-only variable per auxiliary variable of the layout. The doubled
        /// braces in the format string keep a literal placeholder, so an auxiliary variable "Count"
        /// gives the pattern "{InternalName}_Count".
        /// </summary>
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variables = new System.Collections.Generic.List<VariableDefAttribute>();
            KBObject layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
            foreach(Variable var in GetAuxiliarVariables(definitionRoot))
            {
                variables.Add( new VariableDefAttribute( var.Name, VariableVisibilityType_Enum.ServerOnly, String.Format("{{InternalName}}_{0}", var.Name), false ) );
            }
            return variables;
        }

        /// <summary>
        /// Lazy iterator: nothing runs until the caller enumerates. It yields a clone of each
        /// auxiliary variable under its own name, then, when BasedOnSDT is set, a new variable
        /// typed on that SDT under the id "SDTVariable".
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
			KBObject layout = this.DynamicLayout.GetKBObject( this.FormDesignerPart.Model );
			LayoutDefinitionRootNode layoutDefinitionNode = ( LayoutDefinitionRootNode )layout.Parts.Get<FormDesignerPart>().RootElement;
            foreach ( Variable var in GetAuxiliarVariables(layoutDefinitionNode) )
            {
                yield return new FormVariable( var.Clone( varPart ), var.Name );
            }


            if(this.BasedOnSDT != null)
            {
                Variable var = new Variable(varPart);
                var.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(this.BasedOnSDTObject, LanviRa.Utils.KBObjectUtils.StructureObject.GetDbType(this.BasedOnSDTObject, string.Empty)));
                yield return new FormVariable(var, "SDTVariable");
            }
        
            yield break;
        }

        /// <summary>
        /// Returns the generated name of the SDT-typed variable declared under the id
        /// "SDTVariable".
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only LayoutVariableNode children without a slot name may be deleted; slot-bound children
        /// and children of any other type are refused.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }

        /// <summary>
        /// Resolves the layout's UI elements node again from DynamicLayout on every call.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Serializes the SDPanel's pattern panel element in source format under a new "detail"
        /// root element and returns the new document.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom( object layout )
        {
            GarmeLin.WorkWithDevices.Objects.SDPanel sdpanel = layout as GarmeLin.WorkWithDevices.Objects.SDPanel;
            XmlDocument definition = new XmlDocument();
            XmlElement detailNode = ( XmlElement )definition.CreateElement( "detail" );
            sdpanel.PatternPart.PanelElement.ToXml( detailNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Source );
            definition.AppendChild( detailNode );
            return definition;
        }

        /// <summary>
        /// The region comes from the layout's "layout" elements, with missing attributes compared
        /// as null. A layout whose Platform and Orientation both equal layoutRoot's is taken at
        /// once. Otherwise the last layout that agrees wherever both sides set an attribute wins,
        /// and the first layout is the default. Example: for layoutRoot Platform "P1" with no
        /// Orientation, layouts (none, none) then (P1, Portrait) both agree loosely, so the second
        /// is used. The result is then narrowed by UserRegionXpathSearchExpression.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot( object layout, object definitionRoot, object layoutRoot )
        {
            XmlNode root = ( XmlNode )layoutRoot;
            string Platform = root.Attributes[ "Platform" ] != null ? root.Attributes[ "Platform" ].Value : null;
            string Orientation = root.Attributes[ "Orientation" ] != null ? root.Attributes[ "Orientation" ].Value : null;

            XmlDocument definition = GetDynamicLayoutFrom( layout );
            XmlNode userRegion = definition.SelectSingleNode( "//layout" );
            foreach ( XmlNode node in definition.SelectNodes( "//layout" ) )
            {
                string nodePlatform = node.Attributes[ "Platform" ] != null ? node.Attributes[ "Platform" ].Value : null;
                string nodeOrientation = node.Attributes[ "Orientation" ] != null ? node.Attributes[ "Orientation" ].Value : null;

                if ( nodePlatform == Platform && nodeOrientation == Orientation )
                {
                    userRegion = node;
                    break;
                }

                bool matches = true;
                if ( Platform != null && nodePlatform != null )
                {
                    matches = ( nodePlatform == Platform );
                }
                if ( Orientation != null && nodeOrientation != null )
                {
                    matches = matches && ( nodeOrientation == Orientation );
                }
                if ( matches )
                {
                    userRegion = node;
                }
            }
            return userRegion.SelectSingleNode( ( definitionRoot as LayoutDefinitionRootNode ).UserRegionXpathSearchExpression );
        }

        /// <summary>
        /// Auxiliary variables are the layout SDPanel's variables that are not in its root's
        /// LastGeneratedVariables list and are not standard. The result is a lazy Where over that
        /// variable list.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            List<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
            return ((((KBObjectPart)((BaseDesignerRootNode)layoutRootNode).FormDesignerPart).KBObject) as GarmeLin.WorkWithDevices.Objects.SDPanel).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        //Validate the DynamicLayout property value.
        public bool Validate(string propName, object value)
        {
            // Children are rebuilt from the incoming value rather than from the DynamicLayout
            // property, and the value is accepted in every case.
            if (propName == "DynamicLayout") {
                OnDynamicLayoutChanged( value as KBObjectReference );
			}
			return true;
        }

        public override int GetHelpPageId()
        {
            return 0x51A0;
        }

	}
}
