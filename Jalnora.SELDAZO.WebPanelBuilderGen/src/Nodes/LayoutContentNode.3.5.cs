/*
 * Keeps this layout content node's children in step with a layout definition's UI elements, and
 * works out which object and which kind of data source the layout is based on. Textblock and image
 * slots are matched to definitions by name: missing slots are added and slots with no definition
 * are removed. Attribute and action sections are appended for each definition. Attribute sections
 * are filled with nodes built from the base object's candidate attributes. The base object and
 * source kind come from an enclosing grid node if there is one, and otherwise from this node's own
 * references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Design;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Extensibility.Patterns.StateMachines;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Object;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ValueTypeResolvers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ExtractedType;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using LanviRa.UtilsUI;
using Artech.Architecture.Common.Services;
using System.Windows.Forms.Design;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.Unknown, ControlVisibilityType_Enum.None, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.None, "{InternalName}_SDT", true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "DynamicLayout",
        ManagesChildrenSet = true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> baseDesignerNodes = null;
			// This is enumerated lazily, so the removal pass below reads the definitions as they
			// stand when it runs.
			IEnumerable<LayoutDefinitionTextblockNode> textboxDefinitions = Enumerable.OfType<LayoutDefinitionTextblockNode>(layoutElements.Children);
            // Adds a TextBlockNode for each textblock definition whose name no existing
            // TextBlockNode child uses. The definition name becomes both Definition and
            // InternalName, so a later call finds it and does not add a duplicate.
            foreach (LayoutDefinitionTextblockNode txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (Enumerable.All<BaseDesignerNode>(base.Children, (BaseDesignerNode c) => !(c is TextBlockNode) || ((TextBlockNode)c).InternalName != (string)txtDefinition.Definition))
                {
                    TextBlockNode tb = new TextBlockNode(this, base.Part);
                    tb.Definition = (string)txtDefinition.Definition;
                    tb.InternalName = (string)txtDefinition.Definition;

                    base.Children.Add(tb);
                }
            }
			// Removals are gathered in a separate list and deleted with one RemoveAll after the
			// loop, so the children collection is not changed while it is being enumerated.
			baseDesignerNodes = new List<BaseDesignerNode>();
			foreach (TextBlockNode txt in base.GetChildrenByType<TextBlockNode>())
			{
				// A count of zero means no definition matches this slot's name. For example, with
				// definitions "Title" and "Subtitle" and slots "Title" and "Footer", only "Footer"
				// is removed.
				if (Enumerable.Count<LayoutDefinitionTextblockNode>(Enumerable.Where<LayoutDefinitionTextblockNode>(textboxDefinitions, (LayoutDefinitionTextblockNode e) => e.Definition.ToString() == txt.InternalName)) == 0)
				{
					baseDesignerNodes.Add(txt);
				}
			}

			base.Children.RemoveAll(baseDesignerNodes);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateImageSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionImageNode> layoutImageDefinitions = Enumerable.OfType<LayoutDefinitionImageNode>(layoutElements.Children);
			// Image slots are reconciled in the reverse order from textblocks: stale ones are
			// removed first, then missing ones are added. The new List forces the Where to run
			// before RemoveAll changes the children.
			base.Children.RemoveAll(new List<BaseDesignerNode>(Enumerable.Where<ImageNode>(base.GetChildrenByType<ImageNode>(), delegate (ImageNode c)
			{
				return Enumerable.All<LayoutDefinitionImageNode>(layoutImageDefinitions, (LayoutDefinitionImageNode e) => e.Definition.ToString() != c.InternalName);
			})));
			foreach (LayoutDefinitionImageNode txtDefinition in layoutElements.GetChildrenByType<LayoutDefinitionImageNode>())
			{
				if (Enumerable.All<BaseDesignerNode>(base.Children, (BaseDesignerNode c) => !(c is ImageNode) || ((ImageNode)c).InternalName != (string)txtDefinition.Definition))
				{
					ImageNode image = new ImageNode(this, base.Part);
					image.Definition = (string)txtDefinition.Definition;
					image.InternalName = (string)txtDefinition.Definition;
					base.Children.Add(image);
				}
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObj = GetBaseKBObjectFromParent();
			// Candidate attributes come only from a base object that implements
			// IStructureInference. Otherwise an empty list is used, so the extraction below always
			// gets a non-null list.
			List<AbstractAttribute> candidateAtts = (baseObj is IStructureInference)?((IStructureInference)baseObj).GetCandidateAttributes():null;
			if (candidateAtts == null)
			{
				candidateAtts = new List<AbstractAttribute>();
			}

			// A new AttributesNode is appended for every attributes definition. Unlike textblock
			// and image slots, existing sections are not checked first.
			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attsNode = new AttributesNode(this, base.Part);
				attsNode.Definition = (string)attsNodes.Definition;
				base.Children.Add(attsNode);
				IEnumerable<AbstractAttribute> attributesToInclude = ExtractAttributesToInclude(candidateAtts, attsNodes);
				DynamicLayoutVariableSourceEnum variableSource = GetLayoutVariableSourceFromDataSource();
				foreach (AbstractAttribute att in attributesToInclude)
				{
					LayoutVariableNode vNode;
					// The data source decides which node kind represents each attribute: a
					// variable based on the attribute, an SDT variable holding the expanded
					// attribute, or a direct attribute reference. Each node is named after the
					// attribute.
					switch (variableSource)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							VariableNode varNode = new VariableNode(attsNode, base.Part);
							varNode.BasedOn = new BasedOnReference(att.EntityKey);
							varNode.BaseName = att.Name;
							vNode = varNode;
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							SDTVariableNode sdtNode = new SDTVariableNode(attsNode, base.Part);
							sdtNode.Attribute = att.ToExpanded();
							sdtNode.BaseName = att.Name;
							vNode = sdtNode;
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							AttributeNode attNode = new AttributeNode(attsNode, base.Part);
							attNode.Attribute = new KBObjectReference(att.EntityKey);
							attNode.BaseName = att.Name;
							vNode = attNode;
							break;
						default:
							// For any other source value, continue moves on to the next attribute
							// in the foreach, so no node is added for it.
							continue;
					}

					attsNode.Children.Add(vNode);
				}
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actionNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode node;
				node = new ActionsNode(this, base.Part);
				node.InternalName = (string)actionNode.Definition;
				node.Definition = (string)actionNode.Definition;
				base.Children.Add(node);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attributesToInclude;
			// None and unknown values give nothing, and All returns the candidate list itself.
			// Unused removes candidates that are already shown.
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.None:
					attributesToInclude = Enumerable.Empty<AbstractAttribute>();
					break;
				case AttributeImportInferenceEnum.All:
					attributesToInclude = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					// Collects the keys of attributes that this node's LayoutVariableNode children
					// already reference, either directly or through a BasedOn of type Attribute.
					BaseCollection<Jalnora.Udm.Framework.EntityKey> usedAttsKeys = new BaseCollection<Jalnora.Udm.Framework.EntityKey>();
					foreach (LayoutVariableNode node in base.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Attribute != null)
						{
							usedAttsKeys.Add(node.Attribute.EntityKey);
						}
						if (node.BasedOn != null && node.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(node.BasedOn.ObjKey);
						}
					}

					// The key set is filled up front, but the Where runs lazily over
					// candidateAtts. For example, with candidates A, B and C and an existing child
					// based on B, the result is A and C.
					attributesToInclude = Enumerable.Where<AbstractAttribute>(candidateAtts, (AbstractAttribute c) => !usedAttsKeys.Contains(c.EntityKey));
					break;
				default:
					attributesToInclude = Enumerable.Empty<AbstractAttribute>();
					break;
			}

			return attributesToInclude;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			// When the parent is a grid, only the grid's references count and this node's own are
			// ignored. If the grid has none, the result is null.
			BaseGridNode gridParent = this.ParentNode as BaseGridNode;
			if (gridParent != null)
			{
				if (gridParent.Trn != null)
				{
					// References are checked in a fixed order: transaction, then data provider,
					// then SDT. The first one that is set wins.
					return gridParent.Trn.ResolveReference(base.Part.Model);
				}

				if (gridParent.DataProvider != null)
				{
					return gridParent.DataProvider.ResolveReference(base.Part.Model);
				}

				if (gridParent.BasedOnSDT != null)
				{
					return gridParent.BasedOnSDT.ResolveReference(base.Part.Model);
				}

				return null;
			}

			// Without a grid parent, this node's own references are checked in the same order.
			if (this.BaseTrn != null)
			{
				return this.BaseTrn.ResolveReference(base.Part.Model);
			}

			if (this.DataProvider != null)
			{
				return this.DataProvider.ResolveReference(base.Part.Model);
			}

			if (this.BasedOnSDT != null)
			{
				return this.BasedOnSDT.ResolveReference(base.Part.Model);
			}

			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			// Uses the same order and grid precedence as GetBaseKBObjectFromParent, so the source
			// kind it reports matches the object that method resolves.
			BaseGridNode gridParent = this.ParentNode as BaseGridNode;
			if (gridParent != null)
			{
				if (gridParent.Trn != null)
				{
					return Datasource_Enum.Transaction;
				}

				if (gridParent.DataProvider != null)
				{
					return Datasource_Enum.Data_Provider;
				}

				if (gridParent.BasedOnSDT != null)
				{
					return Datasource_Enum.SDT;
				}

				// When no reference is set, the result falls back to Transaction, so callers
				// cannot tell "nothing selected" apart from a transaction source.
				return Datasource_Enum.Transaction;
			}

			if (this.BaseTrn != null)
			{
				return Datasource_Enum.Transaction;
			}

			if (this.DataProvider != null)
			{
				return Datasource_Enum.Data_Provider;
			}

			if (this.BasedOnSDT != null)
			{
				return Datasource_Enum.SDT;
			}

			return Datasource_Enum.Transaction;
		}
    }
}
