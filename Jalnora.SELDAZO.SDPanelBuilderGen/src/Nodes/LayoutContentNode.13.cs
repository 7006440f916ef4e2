/*
 * Embeds a layout taken from another panel object, referenced by DynamicLayout, into the host
 * panel, either on its own or as a grid's content. When that reference is validated,
 * OnDynamicLayoutChanged syncs the child nodes with the slots declared in the layout's UI elements
 * node: variables, actions, textblocks, attribute sections and action sections. It then puts the
 * children into layout order. At generation time GetGridLayout and GetDetailLayout pick the layout
 * XML for the host's platform and orientation, rename controls, variables and events into this
 * node's namespace, and let each content child apply its own transformation. Event source code is
 * rewritten with regexes driven by the same control, variable and method name maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using Jalnora.Common.Collections;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Workers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Views;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef entry declares an "SDTVariable" with the name pattern "{InternalName}_SDT".
	/// GetVariables yields a variable under that id when BasedOnSDT is set, and
	/// BasedOnSDTVariableName resolves its generated name.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), ManagesChildrenSet = true, InternalNameVisible = false, CaptionProperties = "DynamicLayout")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		/// <summary>
		/// Once a layout is chosen, the caption shows its name, e.g. a layout object named Detail
		/// gives "Content (Detail)". Without a layout the caption falls back to InternalName.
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

		/// <summary>
		/// This is the panel object that supplies the layout. Every generation path here
		/// dereferences it, and Validate starts the child sync when this property name changes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeUIValidator]
		[KBObjectReferenceSettingsAttribute(typeof(SDPanel), DeclareReferences = ReferenceType.Both)]
		public KBObjectReference DynamicLayout
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("DynamicLayout", value); }
		}

        /// <summary>
        /// DefaultSource is hidden by IsVisibleProperty. GetLayoutVariableSourceFromDataSource uses
        /// it only when the data source resolves to a Transaction or to no object at all.
        /// </summary>
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// BaseTrn, DataProvider and BasedOnSDT are the node's own data sources.
		/// GetBaseKBObjectFromParent checks them in that order, and only when Parent is not a
		/// BaseGridNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DataProvider");  }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT");  }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("BasedOnSDT", value); }
		}

        /// <summary>
        /// The three data-source properties are hidden when the parent is a LayoutGridNode.
        /// DefaultSource is never shown, and every other property is visible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn" || propertyName == "DataProvider" || propertyName == "BasedOnSDT")
				return !(Parent is LayoutGridNode);

			if (propertyName == "DefaultSource")
				return false;

			return true;
		}

        /// <summary>
        /// Re-runs the slot sync with the reference currently stored in DynamicLayout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
		{
			OnDynamicLayoutChanged(DynamicLayout);
		}

		/// <summary>
		/// Validate passes the incoming value here, so the sync works from that reference rather
		/// than from the property. A null reference leaves the children untouched. The steps run in
		/// order: slot nodes are created and stale ones removed first, and ReorderContentNodes runs
		/// last so it sees the final set of children.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		 void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			if (layoutRef == null)
				return;

			// The referenced object's designer root must be a LayoutDefinitionRootNode, or the
			// cast throws. Its UI elements child lists the slots that every update step below
			// reads.
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

			// UpdateVariableSlotsInLayout;
			UpdateVariableSlotsInLayout(layoutElements);

			// UpdateActionSlotsInLayout;
			UpdateActionSlotsInLayout(layoutElements);

			// UpdateTextblockSlotsInLayout;
			UpdateTextblockSlotsInLayout(layoutElements);

			// Add Attribute sections;
			UpdateAttributesSectionsInLayout(layoutElements);

			// Add Action sections;
			UpdateActionsSectionsInLayout(layoutElements);

			// ReorderContentNodes -> We need to respect the order that users define on the layout;
			ReorderContentNodes(layoutElements);
		}

        /// <summary>
        /// Example: the layout slots are A, B and C, and the content children are C, A and a user
        /// variable U with no slot name. Afterwards any non-content children come first, then the
        /// nodes for A, B and C in slot order, and U comes last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> all = new List<BaseDesignerNode>();

			// The nodes are copied into a list so they are still held after Children.RemoveAll
			// detaches them.
			foreach (BaseDesignerNode n in Children.Where(n => n is IDynamicLayoutContentNode))
				all.Add(n);

			// Every content node is detached first and then re-added in layout order, with
			// user-added variables appended last. Nodes that
			// are not IDynamicLayoutContentNode keep their position ahead of them.
			Children.RemoveAll(all);

			// Each layout element is matched to a content node whose LayoutSlotName equals its
			// InternalName. If two nodes share a slot name, only the first one found is re-added.
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				Children.Add(all.FirstOrDefault(n => ((IDynamicLayoutContentNode)n).LayoutSlotName == layoutDefinitionNode.InternalName));
			}

			// Only LayoutVariableNode children with an empty slot name are re-added after the
			// slot-ordered nodes.
			foreach (LayoutVariableNode userVar in all.OfType<LayoutVariableNode>().Where(v => String.IsNullOrEmpty(v.LayoutSlotName)))
				Children.Add(userVar);
		}

        /// <summary>
        /// Without a base object the candidate list stays empty and the three significant
        /// attributes stay null, so new variable slots are inferred with no data source
        /// information. Missing slots are added before stale ones are removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();

			AbstractAttribute pkAtt = null;
			AbstractAttribute datt = null;
			AbstractAttribute iatt = null;

			KBObject baseObject = GetBaseKBObjectFromParent();

			if (baseObject != null)
			{
				// The primary key, description and image attributes are looked up only when the
				// inference returns a non-empty list.
				candidateAttributes = ObjectStructureHelper.GetStructureInference(baseObject).GetCandidateAttributes();
				if (candidateAttributes != null && candidateAttributes.Count > 0)
					GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
			}

			UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

			RemoveInvalidVariableNodes(layoutElements);
		}

        /// <summary>
        /// Every action slot without a LayoutActionNode gets a new node, and action nodes whose
        /// slot has left the layout are removed. layoutActions is a lazy query, so it reads the
        /// layout's children at the time of removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionActionNode> layoutActions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();

			foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// All is true when no LayoutActionNode child already holds this slot name.
				// Existing action nodes are left as they are, so their properties are not inferred
				// again.
				if (Children.All(tv => !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
				{
					LayoutActionNode actionNode = new LayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
					actionNode.LayoutSlotName = actionDefinition.InternalName;
					actionNode.InferPropertiesFromLayout(actionDefinition);
					AddNewChild(actionNode);
				}
			}

			// Nodes to remove are gathered during the loop and removed from Children only
			// afterwards.
			List<BaseDesignerNode> childrenToRemove = new List<BaseDesignerNode>();

			foreach (LayoutActionNode actionNode in GetChildrenByType<LayoutActionNode>())
				if (layoutActions.Where(v => v.InternalName == actionNode.LayoutSlotName).IsEmpty())
					childrenToRemove.Add(actionNode);

			Children.RemoveAll(childrenToRemove);
		}

        /// <summary>
        /// Works like the action sync, but for textblocks. A new TextBlockNode takes the slot name
        /// both as its candidate internal name and as its LayoutSlotName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName))
				{
					TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);
					txt.CandidateInternalName = txtDef.InternalName;
					txt.LayoutSlotName = txtDef.InternalName;
					AddNewChild(txt);
				}
			}

			List<BaseDesignerNode> al = new List<BaseDesignerNode>();
			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
				if (layoutElements.Children.OfType<LayoutDefinitionTextblockNode>().Where(v => v.InternalName == txt.LayoutSlotName).IsEmpty())
					al.Add(txt);

			Children.RemoveAll(al);
		}

        /// <summary>
        /// For each attributes slot a new AttributesNode is added and filled with one child per
        /// attribute chosen by ExtractAttributesToInclude. The kind of child follows
        /// GetLayoutVariableSourceFromDataSource. RemoveInvalidAttributesNodes then drops sections
        /// whose slot name is no longer in the layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionAttributesNode layoutDefinitionAttributesNode in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode atts = new AttributesNode(this, (FormDesignerPart)FormDesignerPart);
				atts.CandidateInternalName = layoutDefinitionAttributesNode.InternalName;
				atts.LayoutSlotName = layoutDefinitionAttributesNode.InternalName;

				AddNewChild(atts);

				// The base object is resolved again for each section. With no base object the
				// section is added but stays empty.
				KBObject baseObject = GetBaseKBObjectFromParent();

				if (baseObject != null)
				{
					// The filter is applied lazily as the while loop pulls items. The used keys
					// were already collected inside ExtractAttributesToInclude.
					List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseObject).GetCandidateAttributes();

					IEnumerator<AbstractAttribute> enumer = ExtractAttributesToInclude(candidateAttributes, layoutDefinitionAttributesNode).GetEnumerator();
					while (enumer.MoveNext())
					{
						AbstractAttribute att = enumer.Current;

						VariableNode variable = null;
						AttributeNode attNode = null;
						SDTVariableNode sdtVariable = null;

						// The source is chosen per attribute. Variable gives a VariableNode based
						// on the attribute's key, SDT gives an SDTVariableNode whose Field is the
						// attribute name, and Attribute gives an AttributeNode that references the
						// attribute. Any other value creates no child for that attribute.
						DynamicLayoutVariableSourceEnum layoutSource = GetLayoutVariableSourceFromDataSource();
						switch (layoutSource)
						{
							case DynamicLayoutVariableSourceEnum.Variable:
								variable = new VariableNode(atts, (FormDesignerPart)FormDesignerPart);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								sdtVariable = new SDTVariableNode(atts, (FormDesignerPart)FormDesignerPart);
								break;
							case DynamicLayoutVariableSourceEnum.Attribute:
								attNode = new AttributeNode(atts, (FormDesignerPart)FormDesignerPart);
								break;
						}

						if (attNode != null)
						{
							attNode.CandidateInternalName = att.CandidateInternalName;
							attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
							// Each created child takes the attribute's VisibleDefault as its
							// initial Visible value.
							attNode.Visible = att.VisibleDefault;
							atts.AddNewChild(attNode);
						}

						if (variable != null)
						{
							variable.CandidateInternalName = att.CandidateInternalName;
							variable.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
							variable.Visible = att.VisibleDefault;
							atts.AddNewChild(variable);
						}

						if (sdtVariable != null)
						{
							sdtVariable.CandidateInternalName = att.CandidateInternalName;
							sdtVariable.Field = att.Name;
							sdtVariable.Visible = att.VisibleDefault;
							atts.AddNewChild(sdtVariable);
						}
					}
				}
			}
			// Runs once, after all sections have been added, against the same layout element list.
			RemoveInvalidAttributesNodes(layoutElements);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			foreach (AttributesNode var in GetChildrenByType<AttributesNode>())
				if (layoutElements.Children.OfType<LayoutDefinitionAttributesNode>().Where(v => v.InternalName == var.LayoutSlotName).IsEmpty())
					toRemove.Add(var);

			Children.RemoveAll(toRemove);
		}

        /// <summary>
        /// Adds one ActionsNode per actions slot, named after that slot. This method removes no
        /// stale nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actionDef in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actions = new ActionsNode(this, (FormDesignerPart)FormDesignerPart);
				actions.CandidateInternalName = actionDef.InternalName;
				actions.LayoutSlotName = actionDef.InternalName;
				AddNewChild(actions);
			}
		}

        /// <summary>
        /// All returns every candidate, and None or any other value returns an empty sequence.
        /// Unused leaves out attributes already bound by a LayoutVariableNode child, either through
        /// its Attribute reference or through an attribute-based BasedOn. Example: the candidates
        /// are CustomerId and CustomerName, and a layout variable is based on CustomerName, so
        /// Unused yields only CustomerId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> includedAtts;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					includedAtts = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					// The keys are collected eagerly here. The Where below is only evaluated when
					// the caller enumerates the result.
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode layoutVariableNode in GetChildrenByType<LayoutVariableNode>())
					{
						if (layoutVariableNode.Attribute != null)
							usedAttsKeys.Add(layoutVariableNode.Attribute.EntityKey);
						if (layoutVariableNode.BasedOn != null && layoutVariableNode.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(layoutVariableNode.BasedOn.ObjKey);
					}
					includedAtts = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					includedAtts = System.Linq.Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return includedAtts;
		}

        /// <summary>
        /// Inside any BaseGridNode, only the grid's sources count, checked as BaseTrn, then
        /// DataProvider, then GridSDT. This node's own properties are then ignored. Outside a grid,
        /// the node's own BaseTrn, DataProvider and BasedOnSDT are checked in that order. The first
        /// non-null reference wins, and null is returned when none is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public KBObject GetBaseKBObjectFromParent()
		{
			if (Parent is BaseGridNode)
			{
				BaseGridNode grid = Parent as BaseGridNode;
				if (grid.BaseTrn != null)
					return grid.BaseTrn.GetKBObject(FormDesignerPart.Model);

				if (grid.DataProvider != null)
					return grid.DataProvider.GetKBObject(FormDesignerPart.Model);

				if (grid.GridSDT != null)
					return grid.GridSDT.GetKBObject(FormDesignerPart.Model);

				return null;
			}

			if (BaseTrn != null)
				return BaseTrn.GetKBObject(FormDesignerPart.Model);

			if (DataProvider != null)
				return DataProvider.GetKBObject(FormDesignerPart.Model);

			if (BasedOnSDT != null)
				return BasedOnSDT.GetKBObject(FormDesignerPart.Model);

			return null;
		}

        /// <summary>
        /// Maps the base object's type to a data source kind. When no object is resolved, the
        /// method returns Transaction. Any type other than the four listed throws
        /// SDPanelDesignerException with the object's name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSource()
		{
			KBObject parent = GetBaseKBObjectFromParent();
			if (parent == null)
				return Datasource_Enum.Transaction;
			else if (parent is Transaction)
				return Datasource_Enum.Transaction;
			else if (parent is DataProvider)
				return Datasource_Enum.DataProvider;
			else if (parent is SDT)
				return Datasource_Enum.SDT;
			else if (parent is Procedure)
				return Datasource_Enum.Procedure;
			else
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion, parent.Name));
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
			// Variable nodes without a matching slot are removed. User-added ones with an empty
			// slot name, which are the only deletable children, are kept.
			foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
				if (!String.IsNullOrEmpty(var.LayoutSlotName) && !layoutElements.Children.OfType<LayoutDefinitionVariableNode>().Any(v => v.InternalName == var.LayoutSlotName))
					toRemove.Add(var);
			Children.RemoveAll(toRemove);
		}

        /// <summary>
        /// Creates a LayoutVariableNode only for variable slots that no existing variable child
        /// holds, so existing ones keep their settings. Each new node gets the resolved source and
        /// infers its properties from the significant attributes, the candidate list and the slot
        /// definition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
					var.LayoutSlotName = varDefinition.InternalName;
					var.Source = GetLayoutVariableSourceFromDataSource();

					var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);

					AddNewChild(var);
				}
			}
		}

        /// <summary>
        /// Transaction, or no base object at all, uses DefaultSource. SDT forces SDT, and
        /// DataProvider or Procedure force Variable. GetSelectedSource can throw for unsupported
        /// object types, and that exception passes through here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum var = DefaultSource;

			switch (GetSelectedSource())
			{
				case Datasource_Enum.Transaction:
					var = DefaultSource;
					break;
				case Datasource_Enum.SDT:
					var = DynamicLayoutVariableSourceEnum.SDT;
					break;
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.Procedure:
					var = DynamicLayoutVariableSourceEnum.Variable;
					break;
				default:
					var = DefaultSource;
					break;
			}

			return var;
		}

        /// <summary>
        /// The primary key is set only when exactly one candidate is a key, so a composite key of A
        /// and B leaves pkAtt null. For the description and image attributes, the last match in
        /// list order wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;

			if (candidateAttributes.Count(att => att.IsPrimaryKey) == 1)
				pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);

			foreach (var att in candidateAttributes)
			{
				if (att.IsDescriptionAttribute)
					datt = att;

				if (att.IsImageAttribute)
					iatt = att;
			}
		}

        /// <summary>
        /// Resolves the layout panel, picks its layout XML for the host's platform and orientation,
        /// applies the grid transformations to the user region node, and returns that node's outer
        /// XML.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject baseObject = DynamicLayout.GetKBObject(FormDesignerPart.Model);

			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)(baseObject.Parts.Get<FormDesignerPart>()).RootElement;

			XmlNode node = GetDynamicLayoutFormUserRegionRoot(baseObject, definitionRoot, layoutRoot);

			ApplyGridTransformations(node, definitionRoot, layoutRoot, s);

			return node.OuterXml;
		}

        /// <summary>
        /// Order matters here. The name maps are built first, then the grid element is found
        /// through the root's XPath expression (its absence throws). The grid's properties are set
        /// and its custom properties rewritten next. Auxiliary variable and child transformations
        /// follow, and renaming into this node's namespace runs last, over every element whose
        /// controlName still equals a name from the source layout. Grid settings are read from
        /// Parent as a BaseGridNode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			XmlNode gridXmlNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (gridXmlNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

			BaseGridNode gridNode = Parent as BaseGridNode;

			// A scroll height of "100%" writes no height property. Any other value is set on the
			// user region root, not on the grid element.
			if (gridNode.ScrollHeight != "100%")
				SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);

			// The grid element is renamed directly to the parent grid's control name.
			gridXmlNode.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");

			if (gridNode.ShouldGenerateDefaultAction())
				SDLayoutHelper.SetProperty(gridXmlNode, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));

			if (gridNode.GridType == GridType_Enum.SDTGrid)
				SDLayoutHelper.SetProperty(gridXmlNode, "collection", gridNode.GetSDTCollection());

			if (gridXmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProperties = gridXmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> pair in variableNameMap)
				{
					customProperties = customProperties.Replace(pair.Key, pair.Value);
					// Custom properties may hold variable names as raw text or XML-escaped. Both
					// forms are replaced, with "&Foo" also matched as "&amp;Foo".
					customProperties = customProperties.Replace(pair.Key.Replace("&", "&amp;"), pair.Value.Replace("&", "&amp;"));
				}
				gridXmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
			}

			modifiedNodes.Add(gridXmlNode);

			// The grid element is already recorded in modifiedNodes, and the later steps receive
			// that same list.
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

        /// <summary>
        /// Same flow as GetGridLayout, but it uses the detail transformations, which have no
        /// grid-specific steps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject baseObject = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)(baseObject.Parts.Get<FormDesignerPart>()).RootElement;

			XmlNode node = GetDynamicLayoutFormUserRegionRoot(baseObject, definitionRoot, layoutRoot);

			ApplyDetailTransformations(node, definitionRoot, layoutRoot, s);

			return node.OuterXml;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

        /// <summary>
        /// Both XPath queries start with "//", so they match anywhere in the document that holds
        /// node, not only below it. Each control name from the map is replaced with its mapped
        /// value. Each onClickEvent that equals a layout event's name gets this node's event name
        /// for that method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				foreach (XmlNode attr in node.SelectNodes(string.Format(@"//*[@controlName=""{0}""]", pair.Key)))
					SDLayoutHelper.SetProperty(attr, "controlName", pair.Value);
			}
			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode attr in node.SelectNodes(string.Format(@"//*[@onClickEvent=""{0}""]", eventNode.GetLayoutEventName())))
					SDLayoutHelper.SetProperty(attr, "onClickEvent", GetEventNameFromId(eventNode.MethodName));
			}
		}

        /// <summary>
        /// Searches only below node (".//") for data elements whose attribute is "&amp;" plus the
        /// name of an auxiliary variable. It replaces that value with "&amp;" and the variable's
        /// generated name, and records each changed element in modifiedNodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable var in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode attr in node.SelectNodes(string.Format(@".//data[@attribute=""&{0}""]", var.Name)))
				{
					attr.Attributes["attribute"].Value = String.Concat("&", GetVariableNameFromId(var.Name));
					modifiedNodes.Add(attr);
				}
			}
		}

        /// <summary>
        /// Each content child rewrites its own part of the layout XML, using the shared
        /// modifiedNodes list and the layout's UI elements node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (BaseDesignerNode layoutChildNode in Children.Where(n => n is IDynamicLayoutContentNode))
				((IDynamicLayoutContentNode)layoutChildNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
		}

		/// <summary>
		/// Returns the detail form. The grid form is built only through GetGridLayout.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return GetDetailLayout(s, layoutRoot);
		}

        /// <summary>
        /// For source layout methods that Parent also defines, the layout's event name maps to
        /// Parent's event name. For each dynamic method, the layout event node's "Event" name maps
        /// to this node's event name. Dictionary.Add throws ArgumentException when a key is added
        /// twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> map = new Dictionary<string, string>();

			IDictionary<string, MethodDefAttribute> eventsDictionary = Parent.GetMethodDefinitionDictionary();

			foreach (MethodDefAttribute method in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (eventsDictionary.ContainsKey(method.InternalId))
					map.Add(layoutRootNode.GetEventNameFromId(method.InternalId), Parent.GetEventNameFromId(method.InternalId));
			}
			foreach (MethodDefAttribute method in GetDynamicMethods())
			{
				LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(method.InternalId);
				map.Add(eventNode.GetEventNameFromId("Event"), GetEventNameFromId(method.InternalId));
			}

			return map;
		}

        /// <summary>
        /// The grid mapping is added first, then the entries from the content children, then the
        /// auxiliary variables as "&amp;Name" to "&amp;" plus the generated name. Auxiliary
        /// variables use the indexer, so they overwrite matching entries from the children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel sourcePanel = DynamicLayout.GetKBObject(base.FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode rootNode = sourcePanel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			if (Parent is BaseGridNode)
				controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), Parent.GetControlNameFromId("Grid"));

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode layoutChildNode in Children.Where(n => n is IDynamicLayoutContentNode))
				layoutChildNode.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);

			foreach (Variable variable in GetAuxiliarVariables(rootNode))
				variableNameMap[String.Concat("&", variable.Name)] = String.Concat("&", GetVariableNameFromId(variable.Name));

			// Every other control with a non-empty controlName in the source panel's XML gets a
			// prefixed name. Names already mapped are not overwritten. Example: a control "Title"
			// under a grid whose InternalName is Grid1 becomes "Grid1_Title". Outside a grid the
			// prefix is this node's InternalName.
			foreach(XmlNode control in GetDynamicLayoutFrom(sourcePanel).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{ 
				if (!controlNameMap.ContainsKey(control.Attributes["controlName"].Value))
					controlNameMap[control.Attributes["controlName"].Value] = (Parent is BaseGridNode ? Parent.InternalName : InternalName) + "_" + control.Attributes["controlName"].Value;
			}
		}


        /// <summary>
        /// Changing the layout is offered only outside grids. Opening the layout is offered in both
        /// cases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(Parent is BaseGridNode))
			{
				yield return new CommandChangeLayout();
			}

			yield return new CommandOpenLayout();
		}

        /// <summary>
        /// No child types are reported as supported. The children in this file are added by the
        /// slot sync methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return System.Linq.Enumerable.Empty<Type>();
		}

        /// <summary>
        /// Builds one MethodDefAttribute per event node of the layout definition. Its generation
        /// name pattern is resolved through the control and variable maps of this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();

			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode definitionRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			//Get Event Names;
			KBObject obj = layoutElements.FormDesignerPart.KBObject;
			XmlDocument doc = new XmlDocument();
			XmlElement e = doc.CreateElement("detail");
			(obj as SDPanel).PatternPart.PanelElement.ToXml(e, SerializationFormat.Definition);
			doc.AppendChild(e);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			foreach (LayoutDefinitionEventNode eventNode in definitionRootNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute method = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
				methods.Add(method);
			}
			return methods;
		}

        /// <summary>
        /// Finds the layout's event node by the method's InternalId and returns its user-defined
        /// source with names mapped into this node's namespace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;

			LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
			LayoutDefinitionEventNode eventNode = (layoutNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(methodId);

			return GetMappedSource(eventNode.GetUserDefinedEventSource(), layoutNode);
		}

        /// <summary>
        /// Maps the source of the layout's standard event with the given id, in the same way
        /// GetMethod maps user-defined events.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
			return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutNode);
		}
		
		/// <summary>
		/// A null source is returned as null. Three regex passes follow, each handing matches to a
		/// ControlMatchEvaluator built on its own map. The first takes a word between two non-word
		/// characters and uses the control map. The second takes an "&amp;name" variable plus an
		/// optional following character and uses the variable map. The third takes a quoted name
		/// after Do and uses the method map.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if (layoutSource == null)
				return null;

			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(rootNode);

			string end = Regex.Replace(layoutSource, @"\W(\w+)\W", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));

			// Example: in "&Qty)" the match is "&Qty)" and the captured group is "&Qty".
			end = Regex.Replace(end, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));

			end = Regex.Replace(end, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodNameMap).Evaluator));

			return RemoveUnneededSlots(end);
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
        /// Declares one protected variable for each auxiliary variable of the source panel. The
        /// doubled braces in the format become literal braces, so a variable named Total gets the
        /// pattern "{InternalName}_Total".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> vars = new List<VariableDefAttribute>();

			KBObject sourcePanel = DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)sourcePanel.Parts.Get<FormDesignerPart>().RootElement;

			foreach (Variable var in GetAuxiliarVariables(rootNode))
				vars.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Protected, string.Format("{{InternalName}}_{0}", var.Name), false));

			return vars;
		}

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated. It yields clones of
        /// the auxiliary variables, created in varPart under their own names. When BasedOnSDT is
        /// set, it then yields a variable typed by that SDT under the id "SDTVariable", matching
        /// the class-level VariableDef.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (Variable var in LayoutContentNode.GetAuxiliarVariables((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
			{
				yield return new FormVariable(var.Clone(varPart), var.Name);
			}

			if (this.BasedOnSDT != null)
			{
				Variable v = new Variable(varPart);
				
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.INTERNAL));
				
				yield return new FormVariable(v, "SDTVariable");
			}
		}

        /// <summary>
        /// Resolves the generated name of the variable declared under the "SDTVariable" id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
        
        /// <summary>
        /// Only user-added variable nodes, which have an empty slot name, can be deleted. A
        /// slot-bound variable node would be created again by UpdateVariableContents on the next
        /// sync.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return (child is LayoutVariableNode && String.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName));
        }

        /// <summary>
        /// Reads the UI elements node from the referenced layout panel's designer root, the same
        /// source that OnDynamicLayoutChanged syncs against.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			KBObject baseObject = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			return (baseObject.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
		}

        /// <summary>
        /// Serializes the panel's pattern element in definition format under a new "detail" root
        /// element of a fresh document. Each call builds a separate document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel panel = layout as SDPanel;

            XmlDocument tree = new XmlDocument();
            XmlElement root = tree.CreateElement("detail");
            (panel.PatternPart.PanelElement).ToXml(root, SerializationFormat.Definition);
            tree.AppendChild(root);

            return tree;
        }

        /// <summary>
        /// Layout choice starts with the first "//layout" element. A layout matches when Platform
        /// and Orientation agree wherever both sides set them, and a missing attribute on either
        /// side counts as agreement. The last matching layout wins, and if none match, the first
        /// layout is kept. Example: the host has Platform P and Orientation Landscape. L1 with no
        /// attributes matches, L2 with P and Portrait does not, and L3 with only P matches, so L3
        /// is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            XmlNode layoutRootNode = (XmlNode)layoutRoot;
            string platform = layoutRootNode.Attributes["Platform"] != null ? layoutRootNode.Attributes["Platform"].Value : null;
            string orientation = layoutRootNode.Attributes["Orientation"] != null ? layoutRootNode.Attributes["Orientation"].Value : null;

            XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
            XmlNode actualNode = layoutDocument.SelectSingleNode("//layout");
            foreach (XmlNode layoutDescriptionNode in layoutDocument.SelectNodes("//layout"))
            {
                string layoutPlatform = layoutDescriptionNode.Attributes["Platform"] != null ? layoutDescriptionNode.Attributes["Platform"].Value : null;
                string layoutOrientation = layoutDescriptionNode.Attributes["Orientation"] != null ? layoutDescriptionNode.Attributes["Orientation"].Value : null;

                bool useLayout = true;
                if (platform != null && layoutPlatform != null)
                    useLayout = layoutPlatform == platform;

                if (orientation != null && layoutOrientation != null)
                    useLayout = useLayout && orientation == layoutOrientation;

                if (useLayout)
                    actualNode = layoutDescriptionNode;
            }
            // The chosen layout is narrowed to the user region element that the definition root's
            // XPath expression selects.
            return actualNode.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Returns the layout panel's variables that are not standard and not named in
        /// LastGeneratedVariables. The filter is lazy and reads the variable list each time the
        /// result is enumerated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
		{
			var layoutGeneratedVariables = layoutRootNode.LastGeneratedVariables();
			return (layoutRootNode.FormDesignerPart.KBObject as SDPanel).GetPart().Variables
				.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

        #region INodeUIValidator Members

        /// <summary>
        /// A change to DynamicLayout syncs the children against the incoming reference before the
        /// method returns. Every property value is accepted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Validate(string propName, object value)
		{
			if(propName == "DynamicLayout")
				OnDynamicLayoutChanged(value as KBObjectReference);

			return true;
		}
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20896;
        }
	}
}
