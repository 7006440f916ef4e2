/*
 * Keeps this layout content node's children in step with a layout definition's UI elements. Text
 * block and image slots are added for each definition whose internal name no child already has,
 * and are removed when no definition of their kind shares their name. Attribute and actions
 * sections are added for each definition; each attribute section is filled with attribute,
 * variable or SDT-variable nodes, depending on the layout variable source. The base object and
 * data source are taken from a parent grid when there is one, otherwise from this node's own
 * transaction, data provider or SDT, in that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.UI;
using Jalnora.Common.Message;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Model.DataServices;
using Jalnora.SELDAZO.Model.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Packaging;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Packaging.WebFramework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Items;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UIHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
        InternalNameVisible = false,
        ManagesChildrenSet = true,
        CaptionProperties = "DynamicLayout")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.EventsAndGenerics, "{InternalName}_SDT",
        true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Header, ControlVisibilityType_Enum.EventsAndGenerics,
        "{InternalName}_InvisibleControlsSection", true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator,
        IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ILayoutContent,
        IContentPageProperties, ICanDeleteChildNode, INodeGetDefaultValue
    {


 


        #region TextBlock

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // The adding pass runs before the removal pass, so each newly added text block matches
            // a definition and survives the removal below.
            foreach (var txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {   //Add new
                // Checks every child of any type, so a child of another kind with the same
                // internal name also prevents a text block being added. Duplicate definition names
                // yield one node, because the first added node then matches.
                if (Children.All(n => n.InternalName != txtDefinition.InternalName))
                {
                    TextBlockNode txt = new TextBlockNode(this, GetLayoutPart());
                    txt.Name = txtDefinition.InternalName;
                    txt.InternalName = txtDefinition.InternalName;
                    this.AddChild(txt);
                }
            }

            // OfType is lazy, so each Count call in the loop below enumerates the definitions
            // again.
            IEnumerable<LayoutDefinitionTextblockNode> layoutTextblockDefinitions = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().OfType<LayoutDefinitionTextblockNode>();

            //Remove textblocks
            List<BaseDesignerNode> deleteNodes = new List<BaseDesignerNode>();

            foreach (TextBlockNode n in GetChildrenByType<TextBlockNode>())
            {
                // A count of zero means no text block definition has this name. Matches are
                // collected first and removed afterwards, so Children is not changed while it is
                // being enumerated.
                if (layoutTextblockDefinitions.Count(x => x.InternalName == n.InternalName) == 0)
                    deleteNodes.Add(n);
            }

            Children.RemoveAll(deleteNodes);
        }


        #endregion


        #region Image


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateImageSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionImageNode> layoutImageDefinitions = layoutElements.GetChildrenByType<LayoutDefinitionImageNode>().OfType<LayoutDefinitionImageNode>();
            // Stale images are copied into a new list before RemoveAll, so the sequence being
            // filtered is not changed while it is read. Here removal comes first, then the adding
            // pass.
            Children.RemoveAll(new List<BaseDesignerNode>(this.GetChildrenByType<ImageNode>().Where(i => layoutImageDefinitions.All(d => d.InternalName != i.InternalName))));

            foreach (var imgDefinition in layoutElements.GetChildrenByType<LayoutDefinitionImageNode>())
            {   //Add new
                if (Children.All(n => n.InternalName != imgDefinition.InternalName))
                {
                    ImageNode img = new ImageNode(this, GetLayoutPart());
                    img.Name = imgDefinition.InternalName;
                    img.InternalName = imgDefinition.InternalName;
                    this.AddChild(img);
                }
            }
        }


        #endregion


        #region Attributes

       
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // When there is no base object, the null-conditional yields null and an empty
            // candidate list is used. A non-null object that does not implement
            // IStructureInference makes the cast throw InvalidCastException.
            List<AbstractAttribute> candidateAtts = ((IStructureInference)GetBaseKBObjectFromParent())?.GetCandidateAttributes() ?? new List<AbstractAttribute>();

            IEnumerable<LayoutDefinitionAttributesNode> ads = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>();

            foreach (LayoutDefinitionAttributesNode att in ads)
            {
                // A section is added for every definition; existing children are not checked for
                // the same internal name.
                AttributesNode attsSectionNode = new AttributesNode(this, GetLayoutPart());
                attsSectionNode.InternalName = att.InternalName;
                AddChild(attsSectionNode);

                //Add inference atts from tree
                IEnumerable<AbstractAttribute> tmpAttsToInclude = ExtractAttributesToInclude(candidateAtts, att);

                var layoutSource = GetLayoutVariableSourceFromDataSource();

                foreach (AbstractAttribute item in tmpAttsToInclude)
                {
                    AttributeNode attAdd;
                    VariableNode varAdd;
                    SDTVariableNode sdtAdd;

                    // Sources other than these three cases add nothing, leaving the section empty.
                    switch (layoutSource)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            attAdd = new AttributeNode(attsSectionNode, GetLayoutPart());
                            attAdd.Attribute = new KBObjectReference(item.EntityKey);
                            attAdd.Name = item.Name;

                            attsSectionNode.AddChild(attAdd);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            varAdd = new VariableNode(attsSectionNode, GetLayoutPart());
                            varAdd.BasedOn = new BasedOnReference(item.EntityKey);
                            varAdd.Name = item.Name;

                            attsSectionNode.AddChild(varAdd);
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            sdtAdd = new SDTVariableNode(attsSectionNode, GetLayoutPart());
                            sdtAdd.BasedOn = new BasedOnReference(item.EntityKey);
                            sdtAdd.Name = item.Name;

                            attsSectionNode.AddChild(sdtAdd);
                            break;
                    }

                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> tmpAtts;

            // All returns the candidate list itself. Unused drops attributes already referenced by
            // layout variable children. None and any other value return an empty sequence.
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    tmpAtts = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    var usedAttsKeys = new BaseCollection<EntityKey>();
                    // A child counts as using an attribute when it references it directly, or when
                    // its BasedOn points to an attribute. BasedOn values of other kinds are
                    // ignored.
                    foreach (LayoutVariableNode item in base.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (item.Attribute != null)
                            usedAttsKeys.Add(item.Attribute.EntityKey);
                        if (item.BasedOn != null)
                        {
                            if (item.BasedOn.BasedOn == BasedOnType.Attribute)
                                usedAttsKeys.Add(item.BasedOn.ObjKey);
                        }
                            
                    }

                    // The key set is filled before this point, but the Where is deferred and runs
                    // when the caller enumerates. For example, with candidates A, B and C and one
                    // variable based on B, the result is A and C.
                    tmpAtts = candidateAtts.Where(a => !usedAttsKeys.Any(k => k == a.EntityKey));

                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    tmpAtts = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return tmpAtts;
        }


        /// <summary>
        /// A parent grid takes precedence. Its transaction, data provider or SDT is returned, or
        /// null if it has none; this node's own properties are then not consulted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private KBObject GetBaseKBObjectFromParent()
        {
            if (this.Parent is BaseGridNode grid)
                return grid.BaseTrn ?? grid.DataProvider ?? grid.BasedOnSDT;

            if (BaseTrn != null)
                return BaseTrn;

            if (DataProvider != null)
                return DataProvider;

            if (BasedOnSDT != null)
                return BasedOnSDT;

            return null;
        }

        /// <summary>
        /// Uses the same precedence as GetBaseKBObjectFromParent but maps the result to a source
        /// kind. Trn is the fallback when nothing is set, so a grid with no source gives Trn even
        /// if this node has a data provider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Datasource_Enum GetSelectedSourceFromParent()
        {
            if (this.Parent is BaseGridNode grid)
            {
                if (grid.BaseTrn != null)
                    return Datasource_Enum.Trn;

                if (grid.DataProvider != null)
                    return Datasource_Enum.DataProvider;

                if (grid.BasedOnSDT != null)
                    return Datasource_Enum.Sdt;

                return Datasource_Enum.Trn;
            }

            if (BaseTrn != null)
                return Datasource_Enum.Trn;
            
            if (DataProvider != null)
                return Datasource_Enum.DataProvider;

            if (BasedOnSDT != null)
                return Datasource_Enum.Sdt;

            return Datasource_Enum.Trn;
        }

        #region Actions

        /// <summary>
        /// Each actions definition adds a new ActionsNode whose Name and InternalName both come
        /// from the definition. Existing children with that name are not checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionActionsNode> actionsSections = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>();

            foreach (LayoutDefinitionActionsNode actionsDef in actionsSections)
            {
                ActionsNode action = new ActionsNode(this, GetLayoutPart());
                action.InternalName = actionsDef.InternalName;
                action.Name = actionsDef.InternalName;
                this.AddChild(action);
            }
        }
        #endregion

        #endregion

    }
}
