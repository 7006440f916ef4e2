/*
 * Keeps the children of a layout content node in step with a layout definition. Textblocks are
 * added or removed to match the definition's textblocks, and one attributes section and one
 * actions section are added for each matching definition. Attribute sections are filled from the
 * candidate attributes of a base object, which is found on the parent grid when the parent is a
 * grid and on this node otherwise. Each attributes definition's inclusion rule picks all
 * candidates, only those not yet bound by a layout variable of this node, or none. The data source
 * setting then decides whether each attribute becomes a variable, attribute or SDT variable node.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), CaptionProperties="DynamicLayout", ManagesChildrenSet=true, InternalNameVisible=false)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.None, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.None, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode: BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Adds a textblock for each layout definition textblock that has none yet and removes the textblocks no longer defined in the layout.
		/// </summary>
		/// <param name="layoutElements"></param>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Textblocks to drop are collected here and removed together after the loop, so
			// Children is not changed while it is being walked.
			var txtToReplace = new List<BaseDesignerNode>();

			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// A definition counts as covered when any textblock child has an Action equal to
				// the definition name. Otherwise a textblock is created with both Action and Name
				// set to that name. Example: with definitions Header and Footer and one textblock
				// for Header, only Footer is added.
				if (Children.All(v => ! (v is TextBlockNode && ((TextBlockNode)v).Action == actionDefinition.Name)))
				{
					TextBlockNode newTxt = new TextBlockNode(this, this.FormPart);
					newTxt.Action = actionDefinition.Name;
					newTxt.Name = actionDefinition.Name;
					AddChild(newTxt);
				}
			}

			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
				// A textblock stays only if some layout textblock definition has a Name equal to
				// its Action. Example: a textblock for Old, with definitions Header and Footer, is
				// queued for removal.
				if (!Enumerable.Any(from def in
						from v in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>()
						where (v is LayoutDefinitionTextblockNode)
						select v as LayoutDefinitionTextblockNode
					where def.Name == txt.Action
					select def)
				)
				{
					txtToReplace.Add(txt);
				}
			}
			Children.RemoveAll(txtToReplace);

		}

		/// <summary>
		///   Adds the attribute sections of the layout definition, filled with the attributes of the base object
		/// </summary>
		/// <param name="layoutElements"></param>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject obj = GetBaseKBObjectFromParent();
			// With no base object nothing is added, not even empty attribute sections.
			if (obj != null)
			{
				List<AbstractAttribute> candidateAtts = (obj as IStructureInference).GetCandidateAttributes();

				foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
				{
					// One section is added per attributes definition, linked to it through
					// Attributes, and then filled with the included attributes.
					AttributesNode inode = new AttributesNode(this, this.FormPart);
					inode.Attributes = attsNodes.Name;
					AddChild(inode);

					IEnumerable<AbstractAttribute> attsToInclude = ExtractAttributesToInclude(candidateAtts, attsNodes);


					// This lookup is made once per section, and its value picks the node kind for
					// every attribute in that section.
					DynamicLayoutVariableSourceEnum dynamicLayoutVariableSource = GetLayoutVariableSourceFromDataSource();

					foreach (AbstractAttribute att in attsToInclude)
					{
						switch (dynamicLayoutVariableSource)
						{
							case DynamicLayoutVariableSourceEnum.Variable:
								VariableNode vNode = new VariableNode(inode, this.FormPart);
								// A variable is based on the attribute through its entity key; the
								// attribute case below references it directly, and the SDT case
								// copies only the name and description.
								vNode.BasedOn = new BasedOnReference(att.EntityKey);
								vNode.Name = att.Name;
								inode.AddChild(vNode);
								break;
							case DynamicLayoutVariableSourceEnum.Attribute:
								AttributeNode aNode = new AttributeNode(inode, this.FormPart);
								aNode.Reference = new KBObjectReference(att.EntityKey);
								aNode.Name = att.Name;
								inode.AddChild(aNode);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								SDTVariableNode sdtNode = new SDTVariableNode(inode, this.FormPart);
								sdtNode.Description = att.Description;
								sdtNode.Name = att.Name;
								inode.AddChild(sdtNode);
								break;
							// Any other source adds no child for the attribute, so the section can
							// stay empty.
							default:
								break;
						}
					}
				}
			}
		}


		/// <summary>
		///   Adds an actions section for each actions definition of the layout.
		/// </summary>
		/// <param name="layoutElements"></param>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			ActionsNode inode;
			foreach (LayoutDefinitionActionsNode actionNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				// Each actions definition yields one section whose Name and ActionDefinitions both
				// hold the definition's name.
				inode = new ActionsNode(this, this.FormPart);
				inode.Name = actionNode.Name;
				inode.ActionDefinitions = actionNode.Name;
				AddChild(inode);

			}
		}

		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			// Despite its name, this holds the attributes the caller includes, not the ones it
			// leaves out.
			IEnumerable<AbstractAttribute> elementsToExclude;
			
				AttributeImportInferenceEnum attimp = attsNodes.AttributeImportInference;
				switch (attimp)
					{
					case AttributeImportInferenceEnum.All:
							elementsToExclude = candidateAtts;
						break;
					case AttributeImportInferenceEnum.Unused:
						// These are the keys of attributes already bound by this node's layout
						// variables, either directly or through an attribute-type BasedOn
						// reference.
						BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                        foreach (LayoutVariableNode vnode in GetChildrenByType<LayoutVariableNode>())
                        {
                            if (vnode.Attribute != null)
                                usedAttsKeys.Add(vnode.Attribute.EntityKey);
                            if (vnode.BasedOn != null && vnode.BasedOn.BasedOn == BasedOnType.Attribute)
                                usedAttsKeys.Add(vnode.BasedOn.ObjKey);
                        }
                        // The query runs lazily, when the caller enumerates it, and reads the
                        // finished key set. Example: candidates A, B and C, with one variable
                        // based on B, yield A and C.
                        elementsToExclude = from att in candidateAtts where !usedAttsKeys.Contains(att.EntityKey) select att;
						break;
					case AttributeImportInferenceEnum.None:
						// None, like any unknown setting, includes no attributes.
						elementsToExclude = Enumerable.Empty<AbstractAttribute>();
						break;
					default:
						elementsToExclude = Enumerable.Empty<AbstractAttribute>();
						break;
				}

				return elementsToExclude;
		}
	

		/// <summary>
		///   Finds (if any) a base KBObject from the parent grid or, otherwise, from this node.
		/// </summary>
		private KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode gridNode;

			// When the parent is a grid, only the grid's references are checked. A grid with none
			// of them gives null, without falling back to this node's own references.
			if (Parent is BaseGridNode)
			{
				gridNode = Parent as BaseGridNode;
				// BaseTrn wins over DataProvider, which wins over BasedOnSDT.
				// GetSelectedSourceFromParent tests the same order, so both methods agree on the
				// chosen reference.
				if (gridNode.BaseTrn != null)
					return gridNode.BaseTrn.GetReferenceCheckingContext(FormPart.Model);
				else if (gridNode.DataProvider != null)
					return gridNode.DataProvider.GetReferenceCheckingContext(FormPart.Model);
				else if (gridNode.BasedOnSDT != null)
					return gridNode.BasedOnSDT.GetReferenceCheckingContext(FormPart.Model);
				else
					return null;
			}
			else if (BaseTrn != null)
				return BaseTrn.GetReferenceCheckingContext(FormPart.Model);
			else if (DataProvider != null)
				return DataProvider.GetReferenceCheckingContext(FormPart.Model);
			else if (BasedOnSDT != null)
				return BasedOnSDT.GetReferenceCheckingContext(FormPart.Model);
			else
				return null;
		}

		/// <summary>
		///   Retrieves the selected source from the parent grid or, otherwise, from this node
		/// </summary>
		/// <returns>
		///   Returns a <see cref="Datasource_Enum"> Source </see>. Defaults to <see cref="Datasource_Enum.Trn"> Trn</see>
		/// </returns>
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			BaseGridNode gridNode;
			if (Parent is BaseGridNode)
			{
				gridNode = Parent as BaseGridNode;

				if (gridNode.BaseTrn != null)
				{
					return Datasource_Enum.Trn;
				}
				else if (gridNode.DataProvider != null)
				{
					// A DataProvider reference is reported as the BC source.
					return Datasource_Enum.BC;
				}
				else if (gridNode.BasedOnSDT != null)
				{
					return Datasource_Enum.SDT;
				}
			}
			else if (BaseTrn != null)
			{
				return Datasource_Enum.Trn;
			}
			else if (DataProvider != null)
			{
				return Datasource_Enum.BC;
			}
			else if (BasedOnSDT != null)
			{
				return Datasource_Enum.SDT;
			}
			// This is reached when no reference is set, including a grid parent with none. The
			// result is then Trn, even though GetBaseKBObjectFromParent returns null in that case.
			return Datasource_Enum.Trn;
		}

	}

}
