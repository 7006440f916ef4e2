/*
 * Populates a dynamic layout content node from a layout definition and passes web form generation
 * on to the layout definition root. Attribute and action sections become AttributesNode and
 * ActionsNode children. Variable slots become LayoutVariableNode children, and those whose slot no
 * longer exists are removed. The base KB object and the data source kind are read from the parent
 * node and this node's own references, checked in the same priority order.
 * GetLayoutVariableSourceFromDataSource turns that source kind into the kind of child to create:
 * attribute, SDT member or variable. Candidate attributes come from the base object and are
 * filtered for each section by that section's import setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Project;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), CaptionProperties = "DynamicLayout", InternalNameVisible = false,ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.GrpHeader, ControlVisibilityType_Enum.ClosedInvisible, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.PublicInOut, "{InternalName}_SDT", true)]
    partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator,ILayoutContent,ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties //has to be a designer node to comply with object structure.
    {
        
        
        /// <summary>
        /// For each attributes section in the layout, adds an AttributesNode that carries the
        /// section's designer state. That node then gets one child for each included candidate
        /// attribute. Nothing is added when no base object can be found. A source value outside the
        /// three handled cases adds the group but no children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAttributesSectionsInLayout( LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject baseObj = GetBaseKBObjectFromParent();
            if (baseObj != null)
            {

                // The cast requires the base object to implement IStructureInference; any other
                // object throws InvalidCastException here.
                var baseObjAtts = ((IStructureInference)baseObj).GetCandidateAttributes();
                foreach (LayoutDefinitionAttributesNode attsNode in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
                {
                    AttributesNode parent = new AttributesNode(this, FormDesignerPart);
                    // The designer state is copied before the group joins this node, so the group
                    // is already configured when it is added.
                    parent.CopyDesignerStateFrom(attsNode);
                    this.AddNewChild(parent);

                    var attsToInclude = ExtractAttributesToInclude(baseObjAtts, attsNode);
                    
                    // The source depends only on the parent and this node, so each section and
                    // each attribute get the same value.
                    DynamicLayoutVariableSourceEnum selectedSource = GetLayoutVariableSourceFromDataSource();
                    foreach (AbstractAttribute att in attsToInclude)
                    {
                        switch (selectedSource)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode attNode = new AttributeNode(parent, FormDesignerPart);
                                attNode.Name = att.Name;
                                attNode.Attribute = new KBObjectReference(att.EntityKey);                              
                                parent.AddNewChild(attNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode varSdt = new SDTVariableNode(parent, FormDesignerPart);
                                varSdt.Name = att.Name;
                                varSdt.BasedOn = new BasedOnReference(att.EntityKey);
                                parent.AddNewChild(varSdt);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode varNode = new VariableNode(parent, FormDesignerPart);
                                varNode.BasedOn = new BasedOnReference(att.EntityKey);
                                varNode.Name = att.Name;
                                parent.AddNewChild(varNode);
                                break;
                            default:
                                break;
                        }

                    }

                }
            }
            
        }
        
        /// <summary>
        /// Each actions section produces one empty ActionsNode. Only its caption is copied from the
        /// definition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode actionsNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode act = new ActionsNode(this, this.FormDesignerPart);
                act.Caption = actionsNode.Caption;               
                this.AddNewChild(act);
            }
        }

        /// <summary>
        /// Picks candidate attributes by the section's inference mode. With All, every candidate is
        /// returned. With Unused, candidates already referenced by this node's LayoutVariableNode
        /// children are left out. With None, or any other value, nothing is returned. Example:
        /// candidates A, B and C, where one variable child has Attribute B and another is based on
        /// attribute C, gives only A.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> foundAttributes;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    foundAttributes = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    // Keys are gathered from a variable's direct Attribute reference and from its
                    // BasedOn reference, so both ways of binding count as used.
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (var child in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (child.Attribute != null)
                            usedAttsKeys.Add(child.Attribute.EntityKey);

                        // Only an attribute-type BasedOn counts. Variables based on other kinds of
                        // object do not mark anything as used.
                        if (child.BasedOn != null && child.BasedOn.BasedOn == BasedOnType.Attribute)
                            usedAttsKeys.Add(child.BasedOn.ObjKey);
                    }
                    // The Where runs lazily over the captured key set, so filtering happens when
                    // the caller enumerates the result.
                    foundAttributes = candidateAtts.Where((att) => !usedAttsKeys.Contains(att.EntityKey));
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    foundAttributes = Enumerable.Empty<AbstractAttribute>();
                    break;
            }
          return foundAttributes;
        }

        /// <summary>
        /// Finds the KB object whose structure feeds this layout, using the first match in a fixed
        /// order. That order is a DataProvider parent, then BasedOnSDT, then the grid parent's
        /// EpiBelongs, JEW or ObjWebForm, then BaseTrn, then DataProvider. It returns null when
        /// none is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private  KBObject  GetBaseKBObjectFromParent()
        {
            if (Parent is Jalnora.SELDAZO.ObjectDesigner.DataProviderNode)
                return ((Jalnora.SELDAZO.ObjectDesigner.DataProviderNode)Parent).AssociatedKBObject;
            if (this.BasedOnSDT != null)
                return this.BasedOnSDT.AssociatedKBObject;


            // A grid parent with none of its three references set does not end the search; control
            // falls through to BaseTrn and DataProvider.
            if (this.Parent is Jalnora.SELDAZO.ObjectDesigner.BaseGridNode)
            {
                BaseGridNode basegridNode = Parent as BaseGridNode;
                if (basegridNode.EpiBelongs!=null)
                {
                   return basegridNode.EpiBelongs.AssociatedKBObject;
                    
                }

                if (basegridNode.JEW!=null)
                {
                    return basegridNode.JEW.AssociatedKBObject;
                    
                }

                if (basegridNode.ObjWebForm!=null)
                {
                    return basegridNode.ObjWebForm.AssociatedKBObject;
                }
 
 
            }
          


            if (this.BaseTrn!=null)
            {
                return this.BaseTrn.AssociatedKBObject;
            }
            if (this.DataProvider!=null)
            {
                return this.DataProvider.AssociatedKBObject;
            }


            return null;
        }

        /// <summary>
        /// Follows the same order as GetBaseKBObjectFromParent so the source kind matches the
        /// object that was found. Example: a grid parent with only ObjWebForm set returns WebPanel,
        /// and a node with only DataProvider set returns Variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private  Datasource_Enum GetSelectedSourceFromParent()
        {
            if (Parent is Jalnora.SELDAZO.ObjectDesigner.DataProviderNode)
                return Datasource_Enum.Variable;
            if (this.BasedOnSDT != null)
                return Datasource_Enum.Variable;


            if (this.Parent is Jalnora.SELDAZO.ObjectDesigner.BaseGridNode)
            {
                BaseGridNode basegridNode = Parent as BaseGridNode;
                if (basegridNode.EpiBelongs!=null)
                {
                    return Datasource_Enum.Variable;
                    
                }

                if (basegridNode.JEW!=null)
                {
                    return Datasource_Enum.Variable;
                    
                }
               
                if (basegridNode.ObjWebForm != null)
                {
                    return Datasource_Enum.WebPanel;
                }
           
                // This check comes after the three grid references, so an SDT grid with none of
                // them set returns Variable without supplying a base object.
                if (basegridNode.GetGridType()==BaseGridNode.GridType_Enum.SDTGrid)
                {
                    return Datasource_Enum.Variable;
                    
                }
           }



            if (this.BaseTrn!=null)
            {
                return Datasource_Enum.WebPanel;
            }
            if (this.DataProvider != null)
            {
                return Datasource_Enum.Variable;
            }

            return Datasource_Enum.None;
        }
        
        
        /// <summary>
        /// Deletes variable children whose LayoutSlotName matches no variable definition's
        /// InternalName in the layout. Matching variables are first collected into a list and
        /// removed together afterwards, so the children are not changed while being scanned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> varsToRemove = new List<BaseDesignerNode>();
            // This sequence is lazy, so the definitions are scanned again for each variable child
            // that is tested.
            IEnumerable<LayoutDefinitionVariableNode> varDefinitions = layoutElements.Children.Where((v) => v is LayoutDefinitionVariableNode)
                                                                                                       .Select((v) => v as LayoutDefinitionVariableNode);
            foreach (var varNode in this.GetChildrenByType<LayoutVariableNode>())
            {
                if (!varDefinitions.Any((v) => v.InternalName == varNode.LayoutSlotName))
                {
                    varsToRemove.Add(varNode);
                }
            }

            this.RemoveAll(varsToRemove);
        }

        /// <summary>
        /// Adds a LayoutVariableNode for each variable definition whose slot has no child yet, and
        /// lets it infer its settings from the key, description and candidate attributes. It then
        /// adds a key variable for each primary key attribute not already covered by a newly
        /// inferred BasedOn. Example: with key attributes Id and Code and one new slot inferred as
        /// based on Id, only Code gets an extra key variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements,List<AbstractAttribute> pkAtts, AbstractAttribute datt,AbstractAttribute iatt)
        {
            
            List<EntityKey> basedOnVariables = new List<EntityKey>();

            foreach (var varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // A child that is not a LayoutVariableNode gives a null slot name, so it never
                // counts as filling the slot.
                if (this.Children.All((v) => (v as LayoutVariableNode)?.LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode varNode = new LayoutVariableNode(this,FormDesignerPart);
                    varNode.LayoutSlotName = varDefinition.InternalName;
                    varNode.Source = GetLayoutVariableSourceFromDataSource();
                    varNode.InferPropertiesFromDatasource(pkAtts, datt, iatt,candidateAttributes,varDefinition);
                    if (varNode.BasedOn != null)
                    {
                        // Only slots created in this call are recorded here. Their BasedOn keys
                        // keep the key loop below from duplicating them.
                        basedOnVariables.Add(varNode.BasedOn.ObjKey);
                    }
                    
                    this.AddNewChild(varNode);
                }
            }
            foreach (var att in pkAtts.Where((p) => !basedOnVariables.Contains(p.BasedOn.ObjKey)))
            {
                // Key variables get no LayoutSlotName. They are bound both through BasedOn and
                // through a direct attribute reference, and are flagged SelectedKey.
                LayoutVariableNode varNode = new LayoutVariableNode(this,FormDesignerPart);
                varNode.Source = GetLayoutVariableSourceFromDataSource();
                varNode.BasedOn = att.BasedOn;
                varNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                varNode.SelectedKey = true;
                
                this.AddNewChild(varNode);
            }
            
        }

        /// <summary>
        /// Maps the parent's data source onto the child kind to create. WebPanel becomes SDT, while
        /// Variable and Attribute both become Variable. None and any unhandled value fall back to
        /// DefaultSource, which is the only way the Attribute child kind is chosen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum result;
            Datasource_Enum  selectedSource = GetSelectedSourceFromParent();
            switch (selectedSource)
            {
                case Datasource_Enum.None:
                    result = this.DefaultSource;
                    break;

                case Datasource_Enum.WebPanel:
                    result = DynamicLayoutVariableSourceEnum.SDT;
                    break;

                case Datasource_Enum.Variable:
                case Datasource_Enum.Attribute:
                    result = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                default:
                    result = this.DefaultSource;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Forwards to detail form generation; no grid order, condition or row limit applies here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
                return GetDetailAbstractWebForm(webFormPart);        
        }

        /// <summary>
        /// Builds the grid form through the layout definition root. The parent must be a
        /// BaseGridNode, because a null parent from the 'as' cast fails at the first member access.
        /// Only SDT grids supply the JEW value as a string and its filter flag. Other grids pass
        /// null and false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
                BaseGridNode parent = this.Parent as BaseGridNode;
                string jonString = null;
                bool hasFiltersSet=false;
                if (parent.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    jonString = (string)parent.JEW;
                    hasFiltersSet = parent.GetJEWFilterSet();
                }
            Dictionary<string, string> dynamicGridMethods = null;
            // The layout root comes from the backing part of the grid's DynamicLayout designer
            // part. It is cast directly, so any other backing type throws.
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)(parent.DynamicLayout.Get<FormDesignerPart>() as FormDesignerPart).BackingPart;
            // The method name map is built here and passed along so that the root can rename the
            // grid's dynamic methods.
            dynamicGridMethods = layoutRoot.GetMethodNameTransformationMap();

            return layoutRoot.GetGridAbstractWebForm(this,FormDesignerPart.BackingPart as WebFormNode, orders, conditions, maxRows, jonString,hasFiltersSet,dynamicGridMethods);

           

        }
    }
}
