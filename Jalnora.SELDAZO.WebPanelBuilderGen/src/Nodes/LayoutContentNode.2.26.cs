/*
 * Brings the layout content node's children into line with a layout definition's UI elements: text
 * blocks, attribute sections and action sections. Sections already present are matched by Code
 * against the definition's Text and skipped, and text blocks with no matching definition are
 * removed. Attribute sections are filled from candidate attributes inferred from a base KB object,
 * filtered by each definition's import mode, with each attribute added as a variable, attribute or
 * SDT child according to the layout variable source. The base object and the selected data source
 * are both resolved from the parent grid when there is one, otherwise from this node, checking the
 * transaction first, then the data provider, then the SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Parts;
using Jalnora.Udm.Framework;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutInference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Adds text blocks for the definition's text-block elements, then removes text blocks
		/// whose Name matches no definition Text; each new block takes the definition's Text as
		/// both Code and Name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> currentIItems = new List<BaseDesignerNode>();

			// This is a deferred query, so each Count call in the removal loop runs it again over
			// the definition's current children.
			IEnumerable<LayoutDefinitionTextblockNode> layoutIItems = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);

			foreach (LayoutDefinitionTextblockNode action in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// A definition yields a text block only when All holds for every current child;
				// with no children All returns true, so the block is created.
				if (!this.Children.All(_v => ((AbstractLayoutControlNode)_v).UniqueID == action.UniqueID))
					continue;

				TextBlockNode tb = new TextBlockNode(this, FormDesigner);
				tb.Code = action.Text;
				tb.Name = action.Text;
				AddChild(tb);
			}

			// Removals are collected here and applied in one RemoveAll after the loop, so Children
			// is not changed while it is being walked. For example, blocks named "Header" and
			// "Old" against definitions with Text "Header" leave only "Header".
			foreach (TextBlockNode action in this.GetChildrenByType<TextBlockNode>())
			{
				if (layoutIItems.Count(t => t.Text == action.Name) == 0)
					currentIItems.Add(action);
			}

			this.Children.RemoveAll(currentIItems);
		}
		/// <summary>
		/// Creates one attributes section per attributes definition whose Text is not yet used as
		/// the Code of an existing AttributesNode, then fills each new section with the attributes
		/// chosen by ExtractAttributesToInclude.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObject;
			List<AbstractAttribute> attributeCandidates;

			// With no transaction, data provider or SDT to infer from, no attribute sections are
			// added at all.
			if ((baseKBObject = this.GetBaseKBObjectFromParent()) == null)
				return;

			attributeCandidates = ((IStructureInference)StructureInferenceFactory.GetInference(baseKBObject)).GetCandidateAttributes();

			foreach (LayoutDefinitionAttributesNode attributesNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				// Sections that already exist are left as they are and are not refilled. For
				// example, definitions "A" and "B" with an existing section coded "A" create only
				// "B".
				if (this.GetChildrenByType<AttributesNode>().Any(_v => _v.Code == attributesNodes.Text))
					continue;

				AttributesNode attributes = new AttributesNode(this, FormDesigner);
				attributes.Code = attributesNodes.Text;
				AddChild(attributes);

				IEnumerable<AbstractAttribute> attributesToInclude = ExtractAttributesToInclude(attributeCandidates, attributesNodes);
				// The source decides the child type: Variable gives a VariableNode based on the
				// attribute, Attribute gives an AttributeNode referencing it, and SDT gives an
				// SDTVariableNode copying its BasedOn.
				DynamicLayoutVariableSourceEnum det = this.GetLayoutVariableSourceFromDataSource();

				foreach (AbstractAttribute attribute in attributesToInclude)
				{
					SDTVariableNode sdt;
					VariableNode var;
					AttributeNode att;
					switch (det)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							var = new VariableNode(attributes, FormDesigner);
							var.BasedOn = new BasedOnReference(attribute.KBObject.EntityKey);
							var.Name = attribute.Name;
							attributes.AddChild(var);
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							att = new AttributeNode(attributes, FormDesigner);
							att.Attribute = new KBObjectReference(attribute.KBObject.EntityKey);
							att.Code = attribute.Name;
							attributes.AddChild(att);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							sdt = new SDTVariableNode(attributes, FormDesigner);
							sdt.BasedOn = attribute.BasedOn;
							sdt.Name = attribute.Name;
							attributes.AddChild(sdt);
							break;
						// Any other source adds no children, so the new section stays empty.
						default:
							break;
					}
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// At most one actions section is added per definition. Name and Code both take the
			// definition's Text.
			foreach (LayoutDefinitionActionsNode actions in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode action;
				// Matching is by Code only, so an existing section counts as present whatever its
				// Name is.
				if (this.GetChildrenByType<ActionsNode>().Any(_v => _v.Code == actions.Text))
					continue;
				action = new ActionsNode(this, FormDesigner);
				action.Name = actions.Text;
				action.Code = actions.Text;
				AddChild(action);
			}
		}
		/// <summary>
		/// Chooses which candidates to import from the definition's inference mode: All returns the
		/// list unchanged, None or any unlisted mode returns an empty sequence, and Unused filters
		/// as below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attsToInclude;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					attsToInclude = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					// Keys in use come from this node's LayoutVariableNode children, either from a
					// direct attribute reference or from a BasedOn of attribute type.
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode variable in this.GetChildrenByType<LayoutVariableNode>())
					{
						if (variable.Attribute != null)
							usedAttsKeys.Add(variable.Attribute.EntityKey);

						if (variable.BasedOn != null)
							if (variable.BasedOn.BasedOn == BasedOnType.Attribute)
								usedAttsKeys.Add(variable.BasedOn.ObjKey);
					}
					// The filter is deferred but reads usedAttsKeys, which is complete by then.
					// For example, candidates X, Y and Z with a variable based on Y give X and Z.
					attsToInclude = candidateAtts.Where(_ => !usedAttsKeys.Contains(_.KBObject.EntityKey));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					attsToInclude = Enumerable.Empty<AbstractAttribute>();
					break;
			}

			return attsToInclude;
		}
		/// <summary>
		/// The first reference that is set wins, in the order transaction, data provider, SDT; the
		/// parent grid's references are used instead of this node's whenever the parent is a
		/// BaseGridNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode parentAsGrid;

			if (this.Parent is BaseGridNode)
			{
				parentAsGrid = this.Parent as BaseGridNode;

				if (parentAsGrid.BaseTrn != null)
					return (KBObject)parentAsGrid.BaseTrn.GetKBObject(FormDesigner.Model);
				else
					if (parentAsGrid.DataProvider != null)
						return (KBObject)parentAsGrid.DataProvider.GetKBObject(FormDesigner.Model);
					else
						if (parentAsGrid.BasedOnSDT != null)
							return (KBObject)parentAsGrid.BasedOnSDT.GetKBObject(FormDesigner.Model);
			}
			else
			{
				if (this.BaseTrn != null)
					return (KBObject)this.BaseTrn.GetKBObject(FormDesigner.Model);
				else
					if (this.DataProvider != null)
						return (KBObject)this.DataProvider.GetKBObject(FormDesigner.Model);
					else
						if (this.BasedOnSDT != null)
							return (KBObject)this.BasedOnSDT.GetKBObject(FormDesigner.Model);
			}
			// Also reached when the parent is a grid with none of the three set, because this
			// node's own references are then not consulted.
			return null;
		}
		/// <summary>
		/// Uses the same precedence and parent-grid rule as GetBaseKBObjectFromParent, but reports
		/// which kind of source was found instead of loading it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode parentAsGrid = this.Parent as BaseGridNode;

				if (parentAsGrid.BaseTrn != null)
					return Datasource_Enum.Transaction;
				else
					if (parentAsGrid.DataProvider != null)
						return Datasource_Enum.DataProvider;
					else
						if (parentAsGrid.BasedOnSDT != null)
							return Datasource_Enum.SDT;
			}
			else
			{
				if (this.BaseTrn != null)
					return Datasource_Enum.Transaction;
				else
					if (this.DataProvider != null)
						return Datasource_Enum.DataProvider;
					else
						if (this.BasedOnSDT != null)
							return Datasource_Enum.SDT;
			}
			// When no source is set this still returns Transaction, so the result alone cannot
			// tell an unset source from a transaction.
			return Datasource_Enum.Transaction;
		}
	}
}
