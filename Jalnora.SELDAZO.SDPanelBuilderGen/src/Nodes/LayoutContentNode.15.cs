/*
 * Keeps a designer node in step with a separate layout-definition panel and generates that panel's
 * content for the host screen. When the DynamicLayout reference changes, the node adds a child for
 * each variable, action, textblock, attributes and actions slot that lacks one, removes children
 * whose slot has gone, and puts the children back in definition order. During generation it
 * serialises the layout panel to XML, picks the layout variant that fits the host's platform and
 * orientation, and rewrites control, variable and event names through maps built by
 * GetControlsAndVariablesTransformationMap. Event source from the layout is rewritten through the
 * same maps with regular expressions. Inferred fields come from the parent grid's data source when
 * the parent is a BaseGridNode, and otherwise from this node's BaseTrn, DataProvider or
 * BasedOnSDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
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
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares a protected variable with internal id "SDTVariable" and name pattern
	/// "{InternalName}_SDT". BasedOnSDTVariableName resolves its generated name, and GetVariables
	/// yields a definition under the same id when BasedOnSDT is set.
	/// </summary>
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
		IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		#region Properties

		#region InternalCaption
		/// <summary>
		/// For a layout named Detail the caption is "Content (Detail)". With no layout set, the
		/// internal name is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if ((DynamicLayout != null))
				{
					return ("Content (" + DynamicLayout.GetName(this.FormDesignerPart.Model) + ")");
				}
				else
				{
					return (this.InternalName);
				}
			}
		}
		#endregion
		#region DynamicLayout
		[NodePropertyDefinition]
		[BaseDesignerNodeUIValidator]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Interface)]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set
			{
				this.SetPropertyValue("DynamicLayout", value);
			}
		}
		#endregion
		#region DefaultSource
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
			}
			set
			{
				this.SetPropertyValue("DefaultSource", value);
			}
		}
		#endregion
		#region BaseTrn
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			set
			{
				this.SetPropertyValue("BaseTrn", value);
			}
		}
		#endregion
		#region DataProvider
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set
			{
				this.SetPropertyValue("DataProvider", value);
			}
		}
		#endregion
		#region BasedOnSDT
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				this.SetPropertyValue("BasedOnSDT", value);
			}
		}
		#endregion

		#endregion
		#region Methods

		#region IsVisibleProperty
		/// <summary>
		/// The three data-source properties are hidden under a LayoutGridNode parent. DefaultSource
		/// is hidden in every case, and any other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (((propertyName == "DataProvider") || ((propertyName == "BasedOnSDT") || (propertyName == "BaseTrn"))))
			{
				return !(this.Parent is LayoutGridNode);
			}
			else
			{
				if ((propertyName == "DefaultSource"))
				{
					return false;
				}
			}

			return true;
		}
		#endregion
		#region OnDynamicLayoutChanged
		/// <summary>
		/// Resynchronises the slots from the value the property holds now. Validate uses the
		/// private overload instead, because the new value is not stored yet.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			OnDynamicLayoutChanged(this.DynamicLayout);
		}
		#endregion
		#region OnDynamicLayoutChanged
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			// Loads the referenced panel and takes the UI-elements child of its designer root. The
			// direct cast throws InvalidCastException if the root is not a
			// LayoutDefinitionRootNode.
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
			// Each update adds children only for slots that have none, and then drops children
			// whose slot is gone, so repeated calls do not create duplicates.
			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			// As with the variable, action and textblock updates, the attributes and actions
			// sections are added only for slot names not yet present.
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);
			// Runs last so that nodes added by the updates above are also put in definition order.
			ReorderContentNodes(layoutElements);
		}
		#endregion
		#region ReorderContentNodes
		/// <summary>
		/// Only IDynamicLayoutContentNode children are moved. Other children keep their places and
		/// the content nodes are appended after them. Example: slots A, B, C with content children
		/// C, X, A gives A, C, X. A and C follow the slots, B has no node, and X has no slot, so it
		/// goes last.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> buffer;
			IEnumerator<BaseDesignerNode> en;

			buffer = new List<BaseDesignerNode>();
			// The matches are copied into a list before removal, so the enumeration does not run
			// over the collection being changed.
			en = this.Children.Where(n => (n is IDynamicLayoutContentNode)).GetEnumerator();

			while ((en.MoveNext() == true))
			{
				buffer.Add(en.Current);
			}

			this.Children.RemoveAll(buffer);

			en = layoutElements.Children.GetEnumerator();

			while ((en.MoveNext() == true))
			{
				BaseDesignerNode layoutDefinitionNode = en.Current;
				// Children are rebuilt in the order of the layout definition's slots. A definition
				// slot with no matching content node is skipped. Content nodes whose slot name
				// matches no definition are added after the others.
				BaseDesignerNode contentNode = buffer.FirstOrDefault(n => ((n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));

				if ((contentNode != null))
				{
					this.Children.Add(contentNode);
					buffer.Remove(contentNode);
				}
			}

			foreach (BaseDesignerNode remainingNode in buffer)
			{
				this.Children.Add(remainingNode);
			}
		}
		#endregion
		#region UpdateVariableSlotsInLayout
		/// <summary>
		/// With no base object, an empty candidate list and three null attributes are passed on, so
		/// the new variable nodes infer from the slot definition alone.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
			AbstractAttribute pkAtt, datt, iatt;

			pkAtt = null;
			datt = null;
			iatt = null;

			KBObject baseKbObject = GetBaseKBObjectFromParent();

			if ((baseKbObject != null))
			{
				candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKbObject).GetCandidateAttributes();

				// The primary-key, description and image attributes are looked up only when there
				// are candidates, and otherwise stay null.
				if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
				{
					GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
				}
			}

			this.UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
			this.RemoveInvalidVariableNodes(layoutElements);
		}
		#endregion
		#region UpdateActionSlotsInLayout
		/// <summary>
		/// Works in two phases: it adds a LayoutActionNode for each action slot that has none, then
		/// removes action nodes whose slot no longer exists. Existing nodes keep their properties,
		/// and only new nodes infer them from the definition.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> buffer;
			IEnumerable<LayoutDefinitionActionNode> definitions;
			IEnumerator<LayoutDefinitionActionNode> en;
			LayoutActionNode lv;
			IEnumerator<LayoutActionNode> currentNodesEn;

			en = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().GetEnumerator();

			while ((en.MoveNext() == true))
			{
				LayoutDefinitionActionNode actionDefinition = en.Current;

				// All is true when no LayoutActionNode child has this slot name, including when
				// there are no children.
				if ((this.Children.All(tv => ((tv is LayoutActionNode) == false) || (((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))))
				{
					lv = new LayoutActionNode(this, ((FormDesignerPart)this.FormDesignerPart));
					lv.LayoutSlotName = actionDefinition.InternalName;
					lv.InferPropertiesFromLayout(actionDefinition);
					this.AddNewChild(lv);
				}
			}

			// The orphans are gathered first and removed together afterwards, because the child
			// enumerator is still open. The definitions query is lazy and is evaluated again for
			// each child.
			buffer = new List<BaseDesignerNode>();
			definitions = layoutElements.Children.Where(v => (v is LayoutDefinitionActionNode)).Select(v => (v as LayoutDefinitionActionNode));
			currentNodesEn = GetChildrenByType<LayoutActionNode>().GetEnumerator();

			while ((currentNodesEn.MoveNext() == true))
			{
				LayoutActionNode currentNode = currentNodesEn.Current;

				if ((definitions.Where(v => (v.InternalName == currentNode.LayoutSlotName)).Count() == 0))
				{
					buffer.Add(currentNode);
				}
			}

			this.Children.RemoveAll(buffer);
		}
		#endregion
		#region UpdateTextblockSlotsInLayout
		/// <summary>
		/// Same add-then-prune pattern as the action slots. A new textblock also takes the slot
		/// name as its candidate internal name, so slot "Title" gives a node proposed as "Title".
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> buffer;
			IEnumerable<LayoutDefinitionTextblockNode> definitions;
			IEnumerator<LayoutDefinitionTextblockNode> en;
			TextBlockNode txt;
			IEnumerator<TextBlockNode> currentNodesEn;

			en = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().GetEnumerator();

			while ((en.MoveNext() == true))
			{
				LayoutDefinitionTextblockNode txtDef = en.Current;

				if ((this.Children.All(layoutNode => ((layoutNode is TextBlockNode) == false) || (((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName))))
				{
					txt = new TextBlockNode(this, ((FormDesignerPart)this.FormDesignerPart));
					txt.LayoutSlotName = txtDef.InternalName;
					txt.CandidateInternalName = txtDef.InternalName;
					this.AddNewChild(txt);
				}
			}

			buffer = new List<BaseDesignerNode>();
			definitions = layoutElements.Children.Where(v => (v is LayoutDefinitionTextblockNode)).Select(v => (v as LayoutDefinitionTextblockNode));
			currentNodesEn = GetChildrenByType<TextBlockNode>().GetEnumerator();

			while ((currentNodesEn.MoveNext() == true))
			{
				TextBlockNode currentNode = currentNodesEn.Current;

				if ((definitions.Count(v => (v.InternalName == currentNode.LayoutSlotName)) == 0))
				{
					buffer.Add(currentNode);
				}
			}

			this.Children.RemoveAll(buffer);
		}
		#endregion
		#region UpdateAttributesSectionsInLayout
		/// <summary>
		/// Adds an AttributesNode for each attributes-section definition that has none and fills it
		/// with one child per attribute chosen by ExtractAttributesToInclude. Sections that already
		/// exist are not refilled.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerator<LayoutDefinitionAttributesNode> en;
			DynamicLayoutVariableSourceEnum source;
			AttributeNode attNode;
			VariableNode varNode;
			SDTVariableNode sdtNode;

			en = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().GetEnumerator();

			while ((en.MoveNext() == true))
			{
				LayoutDefinitionAttributesNode layoutAtts = en.Current;

				if ((this.Children.Any(n => (n is AttributesNode) && (((AttributesNode)n).LayoutSlotName == layoutAtts.InternalName))))
				{
					continue;
				}

				AttributesNode attsNode = new AttributesNode(this, ((FormDesignerPart)this.FormDesignerPart));
				attsNode.CandidateInternalName = layoutAtts.InternalName;
				attsNode.LayoutSlotName = layoutAtts.InternalName;
				this.AddNewChild(attsNode);
				// Without a base object the new section is added empty.
				KBObject baseKBObject = GetBaseKBObjectFromParent();

				if ((baseKBObject != null))
				{
					List<AbstractAttribute> candidateAtts = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

					// The child type depends on the resolved data source: an SDT source gives
					// SDTVariableNode bound by field name, Attribute gives AttributeNode
					// referencing the attribute, and Variable gives VariableNode based on it.
					foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAtts, layoutAtts))
					{
						source = GetLayoutVariableSourceFromDataSource();

						// A source value outside these three cases adds no child for the
						// attribute.
						switch (source)
						{
							case DynamicLayoutVariableSourceEnum.SDT:
								sdtNode = new SDTVariableNode(attsNode, ((FormDesignerPart)this.FormDesignerPart));
								sdtNode.CandidateInternalName = att.CandidateInternalName;
								sdtNode.Field = att.Name;
								sdtNode.Visible = att.VisibleDefault;
								attsNode.AddNewChild(sdtNode);
								break;

							case DynamicLayoutVariableSourceEnum.Attribute:
								attNode = new AttributeNode(attsNode, ((FormDesignerPart)this.FormDesignerPart));
								attNode.CandidateInternalName = att.CandidateInternalName;
								attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
								attNode.Visible = att.VisibleDefault;
								attsNode.AddNewChild(attNode);
								break;

							case DynamicLayoutVariableSourceEnum.Variable:
								varNode = new VariableNode(attsNode, ((FormDesignerPart)this.FormDesignerPart));
								varNode.CandidateInternalName = att.CandidateInternalName;
								varNode.BasedOn = new Jalnora.SELDAZO.Common.Types.BasedOnReference(att.BasedOn.ObjKey);
								varNode.Visible = att.VisibleDefault;
								attsNode.AddNewChild(varNode);
								break;
						}
					}
				}
			}

			// Runs after the additions, so only sections whose definition has been removed are
			// dropped.
			RemoveInvalidAttributesNodes(layoutElements);
		}
		#endregion
		#region RemoveInvalidAttributesNodes
		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> buffer;
			IEnumerable<LayoutDefinitionAttributesNode> definitions;
			IEnumerator<AttributesNode> currentNodesEn;

			buffer = new List<BaseDesignerNode>();
			definitions = layoutElements.Children.Where(v => (v is LayoutDefinitionAttributesNode)).Select(v => (v as LayoutDefinitionAttributesNode));
			currentNodesEn = GetChildrenByType<AttributesNode>().GetEnumerator();

			while ((currentNodesEn.MoveNext() == true))
			{
				AttributesNode currentNode = currentNodesEn.Current;

				if ((definitions.Count(v => (v.InternalName == currentNode.LayoutSlotName)) == 0))
				{
					buffer.Add(currentNode);
				}
			}

			this.Children.RemoveAll(buffer);
		}
		#endregion
		#region UpdateActionsSectionsInLayout
		/// <summary>
		/// New ActionsNode sections are created empty, and this method adds nothing inside them.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode layoutDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode node;

				if ((this.Children.Any(n => (n is ActionsNode) && (((ActionsNode)n).LayoutSlotName == layoutDefinition.InternalName))))
				{
					continue;
				}

				node = new ActionsNode(this, ((FormDesignerPart)this.FormDesignerPart));
				node.CandidateInternalName = layoutDefinition.InternalName;
				node.LayoutSlotName = layoutDefinition.InternalName;

				this.AddNewChild(node);
			}

			// Keeps the ActionsNode children whose slot name matches no actions definition. ToList
			// materialises them before the removal changes Children.
			List<BaseDesignerNode> buffer = GetChildrenByType<ActionsNode>().Where(a => layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>().All(d => (d.InternalName != a.LayoutSlotName))).Cast<BaseDesignerNode>().ToList();
			this.Children.RemoveAll(buffer);
		}
		#endregion
		#region ExtractAttributesToInclude
		/// <summary>
		/// With All, every candidate is kept. With Unused, a candidate is left out when a
		/// LayoutVariableNode child already uses it through Attribute or an attribute-type BasedOn.
		/// Example: candidates A, B, C with a variable node bound to B gives A and C. Any other
		/// setting gives none.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> _return;
			BaseCollection<Jalnora.Udm.Framework.EntityKey> usedAttsKeys;

			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					_return = candidateAtts;
					break;

				case AttributeImportInferenceEnum.Unused:
					usedAttsKeys = new BaseCollection<Jalnora.Udm.Framework.EntityKey>();

					foreach (LayoutVariableNode lvNode in GetChildrenByType<LayoutVariableNode>())
					{
						if ((lvNode.Attribute != null))
						{
							usedAttsKeys.Add(lvNode.Attribute.EntityKey);
						}

						if ((lvNode.BasedOn != null) && (lvNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute))
						{
							usedAttsKeys.Add(lvNode.BasedOn.ObjKey);
						}
					}

					// The filter is lazy, but usedAttsKeys is complete before the caller
					// enumerates it.
					_return = candidateAtts.Where(att => (usedAttsKeys.Contains(att.BasedOn.ObjKey) == false));
					break;

				default:
					_return = Enumerable.Empty<AbstractAttribute>();
					break;
			}

			return _return;
		}
		#endregion
		#region GetBaseKBObjectFromParent
		/// <summary>
		/// Under a BaseGridNode parent only the grid's BaseTrn, DataProvider and GridSDT are read,
		/// in that order, and this node's own properties are ignored. Otherwise the node's BaseTrn,
		/// DataProvider and BasedOnSDT are tried in that order. It returns null when none is set.
		/// </summary>
		public KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode baseGridNode;

			if ((this.Parent is BaseGridNode))
			{
				baseGridNode = (this.Parent as BaseGridNode);

				if ((baseGridNode.BaseTrn != null))
				{
					return (KBObject)baseGridNode.BaseTrn.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model);
				}
				else if ((baseGridNode.DataProvider != null))
				{
					return (KBObject)baseGridNode.DataProvider.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model);
				}
				else if ((baseGridNode.GridSDT != null))
				{
					return (KBObject)baseGridNode.GridSDT.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model);
				}
			}
			else
			{
				if ((BaseTrn != null))
				{
					return (KBObject)BaseTrn.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model);
				}
				else if ((DataProvider != null))
				{
					return (KBObject)DataProvider.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model);
				}
				else if ((BasedOnSDT != null))
				{
					return (KBObject)BasedOnSDT.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model);
				}
			}

			return null;
		}
		#endregion
		#region GetSelectedSource
		/// <summary>
		/// With no base object the result is Transaction. An object of any type not listed here
		/// throws SDPanelDesignerException, which names the object.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
			KBObject structure = GetBaseKBObjectFromParent();

			if ((structure == null))
			{
				return Datasource_Enum.Transaction;
			}
			else
			{
				if ((structure is Jalnora.Genexus.Common.Objects.DataProvider))
				{
					return Datasource_Enum.DataProvider;
				}
				else if ((structure is SDT))
				{
					return Datasource_Enum.SDT;
				}
				else if ((structure is Transaction))
				{
					return Datasource_Enum.Transaction;
				}
				else if ((structure is Procedure))
				{
					return Datasource_Enum.Procedure;
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion, structure.Name));
				}
			}
		}
		#endregion
		#region RemoveInvalidVariableNodes
		/// <summary>
		/// Same pruning as the action and textblock slots, applied to LayoutVariableNode children.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> buffer;
			IEnumerable<LayoutDefinitionVariableNode> definitions;
			IEnumerator<LayoutVariableNode> currentNodesEn;

			buffer = new List<BaseDesignerNode>();
			definitions = layoutElements.Children.Where(v => (v is LayoutDefinitionVariableNode)).Select(v => (v as LayoutDefinitionVariableNode));
			currentNodesEn = GetChildrenByType<LayoutVariableNode>().GetEnumerator();

			while ((currentNodesEn.MoveNext() == true))
			{
				LayoutVariableNode currentNode = currentNodesEn.Current;

				if ((definitions.Count(v => (v.InternalName == currentNode.LayoutSlotName)) == 0))
				{
					buffer.Add(currentNode);
				}
			}

			this.Children.RemoveAll(buffer);
		}
		#endregion
		#region UpdateVariableContents
		/// <summary>
		/// A new LayoutVariableNode gets its slot name and source first, and then infers its
		/// properties from the significant attributes, the candidates and the slot definition.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			IEnumerator<LayoutDefinitionVariableNode> en = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator();

			while ((en.MoveNext() == true))
			{
				LayoutDefinitionVariableNode varDefinition = en.Current;

				if ((this.Children.All(tv => ((tv is LayoutVariableNode) == false) || (((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))))
				{
					LayoutVariableNode node = new LayoutVariableNode(this, FormDesignerPart);
					node.LayoutSlotName = varDefinition.InternalName;
					node.Source = GetLayoutVariableSourceFromDataSource();
					node.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
					this.AddNewChild(node);
				}
			}
		}
		#endregion
		#region GetLayoutVariableSourceFromDataSource
		/// <summary>
		/// Procedure and DataProvider sources give Variable and SDT gives SDT. Transaction falls
		/// back to DefaultSource. Example: a parent grid with only a DataProvider set gives
		/// Variable. GetSelectedSource may throw for an unsupported object.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum _return = DefaultSource;

			Datasource_Enum datasource;

			datasource = this.GetSelectedSource();

			switch (datasource)
			{
				case Datasource_Enum.Procedure:
				case Datasource_Enum.DataProvider:
					_return = DynamicLayoutVariableSourceEnum.Variable;
					break;

				case Datasource_Enum.SDT:
					_return = DynamicLayoutVariableSourceEnum.SDT;
					break;

				default:
					_return = DefaultSource;
					break;
			}

			return _return;
		}
		#endregion
		#region GetSignificantAttributes
		/// <summary>
		/// A primary key is chosen only when exactly one candidate is a key, so a two-attribute key
		/// leaves pkAtt null. For the description and image attributes, the last match in list
		/// order wins.
		/// </summary>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;

			if ((candidateAttributes.Where(att => (att.IsPrimaryKey == true)).Count() == 1))
			{
				pkAtt = candidateAttributes.Where(att => (att.IsPrimaryKey == true)).First();
			}

			foreach (AbstractAttribute att in candidateAttributes)
			{
				if ((att.IsDescriptionAttribute == true))
				{
					datt = att;
				}

				if ((att.IsImageAttribute == true))
				{
					iatt = att;
				}
			}
		}
		#endregion
		#region GetGridLayout
		/// <summary>
		/// Loads the layout panel, picks the variant for the host layout, transforms its user
		/// region for grid use and returns that region as XML text. GetDynamicLayoutFrom builds a
		/// new document for each call, so the edits do not touch the panel.
		/// </summary>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject dynamicLayoutForm = (KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)dynamicLayoutForm.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode userDefinedContentNode = GetDynamicLayoutFormUserRegionRoot(dynamicLayoutForm, layoutDefinition, layoutRoot);
			ApplyGridTransformations(userDefinedContentNode, layoutDefinition, layoutRoot, s);

			return userDefinedContentNode.OuterXml;
		}
		#endregion
		#region ApplyGridTransformations
		/// <summary>
		/// Adapts the layout for use inside a grid. It renames the grid control, sets height,
		/// default action and collection, and rewrites variable names in custom properties. It then
		/// applies auxiliary-variable and slot transformations and renames the remaining controls
		/// and events. The name maps are built first and applied last.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			// The grid is located with the definition's XPath. If it is missing, the exception
			// names both the layout and the grid control.
			XmlNode gridLayoutNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);

			if (gridLayoutNode == null)
			{
				throw new SDPanelDesignerException(
					string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
			}

			// gridNode is dereferenced straight away, so this method needs a BaseGridNode parent.
			BaseGridNode gridNode = this.Parent as BaseGridNode;

			// The height goes on the user-region root and is set only when the scroll height is
			// not "100%".
			if (gridNode.ScrollHeight != "100%")
			{
				SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);
			}

			// This assumes the grid element carries a controlName attribute.
			gridLayoutNode.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");

			if (gridNode.ShouldGenerateDefaultAction())
			{
				SDLayoutHelper.SetProperty(gridLayoutNode, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
			}

			if (gridNode.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(gridLayoutNode, "collection", gridNode.GetSDTCollection());
			}

			if (gridLayoutNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string customProperties = gridLayoutNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

				foreach (KeyValuePair<string, string> variableName in variableNameMap)
				{
					// The custom properties may hold variable names either raw or XML-escaped, so
					// both forms are replaced. For example, "&Name" and "&amp;Name".
					customProperties = customProperties.Replace(variableName.Key, variableName.Value);
					customProperties = customProperties.Replace(variableName.Key.Replace("&", "&amp;"), variableName.Value.Replace("&", "&amp;"));
				}

				gridLayoutNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
			}

			// The list collects nodes already rewritten and is handed to the later steps.
			modifiedNodes.Add(gridLayoutNode);

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}
		#endregion
		#region GetDetailLayout
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject dynamicLayoutForm = (KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)dynamicLayoutForm.Parts.Get<FormDesignerPart>().RootElement;
			XmlNode userDefinedContentNode = GetDynamicLayoutFormUserRegionRoot(dynamicLayoutForm, layoutDefinition, layoutRoot);
			ApplyDetailTransformations(userDefinedContentNode, layoutDefinition, layoutRoot, s);

			return userDefinedContentNode.OuterXml;
		}
		#endregion
		#region ApplyDetailTransformations
		/// <summary>
		/// Same as the grid path without the grid-specific steps. The maps are built before the
		/// slot transformations and applied after them.
		/// </summary>
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}
		#endregion
		#region AddNamespaceToControlNamesAndEvents
		/// <summary>
		/// Renames every element whose controlName is a key in the map. It then points each layout
		/// event's onClickEvent at this node's event name for the same method.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			///Replace control names
			foreach (var controlName in controlNameMap)
			{
				// An XPath starting with "//" searches the whole owner document, which is the full
				// serialised panel, and not only the subtree under node.
				foreach (XmlNode item in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", controlName.Key)))
				{
					SDLayoutHelper.SetProperty(item, "controlName", controlName.Value);
				}
			}

			//Replace event names
			foreach (LayoutDefinitionEventNode item in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", item.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(eventNode, "onClickEvent", this.GetEventNameFromId(item.MethodName));
				}
			}
		}
		#endregion
		#region ApplyAuxiliarVariableTransformations
		/// <summary>
		/// For each auxiliary variable, data elements under node bound to "&amp;Name" are rebound
		/// to the generated name. Example: variable Count turns "&amp;Count" into "&amp;" plus
		/// GetVariableNameFromId("Count").
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable auxiliarVariable in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode attribute in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", auxiliarVariable.Name)))
				{
					attribute.Attributes["attribute"].Value = "&" + GetVariableNameFromId(auxiliarVariable.Name);
					modifiedNodes.Add(attribute);
				}
			}
		}
		#endregion
		#region ApplyChildrenTransformations
		/// <summary>
		/// Each content child applies its own transformation in child order, which
		/// ReorderContentNodes has set to definition order.
		/// </summary>
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (IDynamicLayoutContentNode slotTransformer in this.Children.Where(n => (n is IDynamicLayoutContentNode)))
			{
				slotTransformer.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}
		#endregion
		#region GetLayout
		/// <summary>
		/// Layout generation always takes the detail path here.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return this.GetDetailLayout(s, layoutRoot);
		}
		#endregion
		#region GetMethodNameTransformationMap
		/// <summary>
		/// Maps layout event names to host event names. Standard methods go first, and only those
		/// the parent also defines, named through the parent. The layout's dynamic methods follow,
		/// named through this node. Dictionary.Add throws if two entries produce the same key.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> methodNameMap = new Dictionary<string, string>();
			IDictionary<string, MethodDefAttribute> methods = this.Parent.GetMethodDefinitionDictionary();

			foreach (MethodDefAttribute internalDefinition in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (methods.ContainsKey(internalDefinition.InternalId))
				{
					methodNameMap.Add(layoutRootNode.GetEventNameFromId(internalDefinition.InternalId), this.Parent.GetEventNameFromId(internalDefinition.InternalId));
				}
			}

			foreach (MethodDefAttribute defAtt in GetDynamicMethods())
			{
				LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(defAtt.InternalId);
				// The event node is used directly, so each dynamic method must have a matching
				// event in the layout definition.
				methodNameMap.Add(eventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(defAtt.InternalId));
			}

			return methodNameMap;
		}
		#endregion
		#region GetControlsAndVariablesTransformationMap
		/// <summary>
		/// Fills the caller's dictionaries in this order: the grid control, the slot content nodes,
		/// the auxiliary variables, and then every other named control in the layout. Example:
		/// under a grid node named Grid1, an unmapped control "Title" becomes "Grid1_Title". With
		/// no grid and this node named Content1, it becomes "Content1_Title".
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel dynamicForm = this.DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode formRootNode = dynamicForm.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			if (this.Parent is BaseGridNode)
			{
				// Add throws if the map already holds this key, so the maps are expected to start
				// empty.
				controlNameMap.Add(formRootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}

			LayoutDefinitionUIElementsNode layoutRootNode = formRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (IDynamicLayoutContentNode item in this.Children.Where(n => (n is IDynamicLayoutContentNode)))
			{
				item.AddControlsToTransformationMap(layoutRootNode, controlNameMap, variableNameMap);
			}

			foreach (Variable variable in GetAuxiliarVariables(formRootNode))
			{
				// The indexer overwrites an entry a content node may have added for the same
				// variable.
				variableNameMap["&" + variable.Name] = "&" + GetVariableNameFromId(variable.Name);
			}

			// Selects elements whose controlName attribute is present and not empty.
			XmlNodeList controlNodes = GetDynamicLayoutFrom(dynamicForm).SelectNodes("//*[@controlName][@controlName!=\"\"]");
			foreach (XmlNode controlNode in controlNodes)
			{
				// Earlier entries win, so controls already mapped by slots or the grid keep those
				// names.
				if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
				{
					controlNameMap.Add(controlNode.Attributes["controlName"].Value,
						((this.Parent as BaseGridNode) != null ? this.Parent.InternalName : this.InternalName) + "_" + controlNode.Attributes["controlName"].Value);
				}
			}
		}
		#endregion

		#region GetCommands
		/// <summary>
		/// The change-layout command is offered only outside grids, and the open-layout command
		/// always. It is a lazy iterator.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			IBaseDesignerNodeCommand newCmd;

			if (!(this.Parent is BaseGridNode))
			{
				newCmd = new CommandChangeLayout();

				yield return newCmd;
			}

			newCmd = new CommandOpenLayout();

			yield return newCmd;
		}
		#endregion
		#region GetSupportChildsTypes
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return Enumerable.Empty<Type>();
		}
		#endregion
		#region GetDynamicMethods
		/// <summary>
		/// Produces one method definition per event of the layout definition. Each name pattern is
		/// resolved through the control and variable maps, so the methods follow the renamed
		/// controls.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> _return = new BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();

			LayoutDefinitionRootNode formRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			KBObject dynamicForm = layoutElements.FormDesignerPart.KBObject;
			XmlDocument document = new XmlDocument();
			XmlElement detail = document.CreateElement("detail");
			(dynamicForm as SDPanel).PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.Transfer);
			document.AppendChild(detail);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			foreach (LayoutDefinitionEventNode layoutEvent in formRootNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute methodDef = new MethodDefAttribute(layoutEvent.MethodName, layoutEvent.MethodType, layoutEvent.MethodVisibilityTypeEnum, layoutEvent.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
				_return.Add(methodDef);
			}

			return _return;
		}
		#endregion
		#region GetMethod
		/// <summary>
		/// Finds the layout event by the method's internal id and rewrites its user-defined source
		/// for this host. A null source gives null.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string sourceId = method.InternalId;
			LayoutDefinitionUIElementsNode layoutRootNode = GetLayoutDefinitionUIElements();

			LayoutDefinitionEventNode eventNode = (layoutRootNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(sourceId);
			return GetMappedSource(eventNode.GetUserDefinedEventSource(), layoutRootNode);
		}
		#endregion
		#region GetStandardMethodSource
		/// <summary>
		/// Same rewriting, applied to the layout's source for a standard event.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutRootNode = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootLayout = (LayoutDefinitionRootNode)layoutRootNode.FormDesignerPart.RootElement;
			return GetMappedSource(rootLayout.GetStandardEventNameSourceFromId(eventId), layoutRootNode);
		}
		#endregion
		#region GetMappedSource
		/// <summary>
		/// Builds the control, variable and event maps and then rewrites the source in three regex
		/// passes. Null input gives null.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject dynamicLayout = null;
			LayoutDefinitionRootNode rootElement = null;
			Dictionary<string, string> controlNameMap, variableNameMap, eventNameMap;

			if (layoutSource == null)
			{
				return null;
			}

			dynamicLayout = layoutElements.FormDesignerPart.KBObject;
			rootElement = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			GetDynamicLayoutFrom(dynamicLayout);
			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			eventNameMap = GetMethodNameTransformationMap(rootElement);

			// Three passes rewrite the layout's event source for the host screen: control names
			// first, then &variables, then Do '...' event calls. The first pattern matches whole
			// words without consuming their surrounding characters.
			string _return = Regex.Replace(layoutSource, @"(?<!\w)(\w+)(?!\w)", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
			// Matches "&" followed by a letter and then letters, digits or underscores. The
			// optional \W lets the match take in one following character, such as a space or
			// parenthesis.
			_return = Regex.Replace(_return, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
			// Matches Do followed by whitespace and a quoted name, for example Do 'Refresh', with
			// the quotes captured.
			_return = Regex.Replace(_return, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new MatchEvaluator(new ControlMatchEvaluator(eventNameMap).Evaluator));
			_return = RemoveUnneededSlots(_return);

			return _return;
		}
		#endregion

		#region RemoveUnneededSlots
		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}
		#endregion
		#region GetMethodParameters
		/// <summary>
		/// No parameters are supplied for the generated methods.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		#endregion
		#region KeepUserParameters
		/// <summary>
		/// Returning false means user-entered parameters are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion
		#region GetDynamicVariables
		/// <summary>
		/// Declares one protected variable per auxiliary layout variable. The doubled braces in the
		/// format give literal braces, so variable Total gets the pattern "{InternalName}_Total".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> _return = new List<VariableDefAttribute>();
			KBObject dynamicLayout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement;

			foreach (Variable var in GetAuxiliarVariables(layoutRootNode))
			{
				_return.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Protected, string.Format("{{InternalName}}_{0}", var.Name), false));
			}

			return _return;
		}
		#endregion
		#region GetVariables
		/// <summary>
		/// Yields the auxiliary variables cloned into varPart and keyed by their own names. When
		/// BasedOnSDT is set, it also yields a variable under the id "SDTVariable" whose custom
		/// type is that SDT.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			foreach (Variable var in GetAuxiliarVariables(layoutRootNode))
			{
				yield return new FormVariable(var.Clone(varPart), var.Name);
			}

			if ((this.BasedOnSDT != null))
			{
				Variable variableClone = new Variable(varPart);
				SDT basedSDT = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				variableClone.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(basedSDT, eDBType.GX_SDT));
				yield return new FormVariable(variableClone, "SDTVariable");
			}
		}
		#endregion
		#region BasedOnSDTVariableName
		/// <summary>
		/// Resolves the generated name of the variable declared by the class's VariableDef
		/// attribute.
		/// </summary>
		internal string BasedOnSDTVariableName()
		{
			return (string)this.GetVariableNameFromId("SDTVariable");
		}
		#endregion
		#region CanDeleteChild
		/// <summary>
		/// Only a LayoutVariableNode with no slot name can be deleted. Slot-bound variable nodes
		/// and children of any other type cannot.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return (child is LayoutVariableNode) && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}
		#endregion
		#region GetLayoutDefinitionUIElements
		/// <summary>
		/// Uses the same load-and-cast chain as OnDynamicLayoutChanged, so it throws the same way
		/// when the layout or its root is missing.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			return ((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
		}
		#endregion
		#region GetDynamicLayoutFrom
		/// <summary>
		/// Wraps the panel element, serialised in Transfer format, in a new "detail" root. Each
		/// call gives an independent document.
		/// </summary>
		private static XmlDocument GetDynamicLayoutFrom(KBObject layout)
		{
			SDPanel panel = layout as SDPanel;
			XmlDocument document = new XmlDocument();
			XmlElement detail = document.CreateElement("detail");
			panel.PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.Transfer);
			document.AppendChild(detail);
			return document;
		}
		#endregion
		#region GetDynamicLayoutFormUserRegionRoot
		/// <summary>
		/// Starts with the first layout and then lets each layout that fits the host replace the
		/// choice, so the last match wins. A missing Platform or Orientation on either side counts
		/// as a match. Example: the host has P1/Portrait, and the layouts are (none), (P1,
		/// Landscape) and (P1, Portrait). The first and third match, so the third is used.
		/// </summary>
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(KBObject layout, LayoutDefinitionRootNode definitionRoot, XmlNode layoutRoot)
		{
			string platform = (layoutRoot.Attributes["Platform"] != null ? layoutRoot.Attributes["Platform"].Value : null);
			string orientation = (layoutRoot.Attributes["Orientation"] != null ? layoutRoot.Attributes["Orientation"].Value : null);

			XmlDocument dynamicLayoutDocument = GetDynamicLayoutFrom(layout);
			XmlNode selectedLayout = dynamicLayoutDocument.SelectSingleNode("//layout");

			foreach (XmlNode layoutNode in dynamicLayoutDocument.SelectNodes("//layout"))
			{
				string layoutPlatform = (layoutNode.Attributes["Platform"] != null ? layoutNode.Attributes["Platform"].Value : null);
				string layoutOrientation = (layoutNode.Attributes["Orientation"] != null ? layoutNode.Attributes["Orientation"].Value : null);
				bool matches = true;

				if ((platform != null) && (layoutPlatform != null))
				{
					matches = matches && (layoutPlatform == platform);
				}

				if ((orientation != null) && (layoutOrientation != null))
				{
					matches = matches && (orientation == layoutOrientation);
				}

				if (matches)
				{
					selectedLayout = layoutNode;
				}
			}

			// The user region is found with the definition's XPath, taken relative to the chosen
			// layout.
			return selectedLayout.SelectSingleNode(definitionRoot.UserRegionXpathSearchExpression);
		}
		#endregion
		#region GetAuxiliarVariables
		/// <summary>
		/// Auxiliary variables are the layout panel's variables that are not standard and not among
		/// those it last generated. The query is lazy.
		/// </summary>
		private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
		{
			List<string> layoutGeneratedVariables = layoutRootNode.LastGeneratedVariables();

			return ((SDPanel)(layoutRootNode.FormDesignerPart).KBObject).GetPart().Variables.Where(var => ((layoutGeneratedVariables.Contains(var.Name) == false) && (var.IsStandard == false)));
		}
		#endregion
		#region Validate
		/// <summary>
		/// Always accepts the value. A non-null DynamicLayout triggers a slot resync as a side
		/// effect.
		/// </summary>
		public bool Validate(string propName, object value)
		{
			if ((propName == "DynamicLayout"))
			{
				// Slots are resynchronised as the property is validated, using the incoming
				// reference because the property does not yet hold the new value. A null value
				// leaves the slots as they are.
				if ((value as KBObjectReference) != null)
				{
					this.OnDynamicLayoutChanged(value as KBObjectReference);
				}
			}

			return true;
		}
		#endregion
		#region GetHelpPageId
		public override int GetHelpPageId()
		{
			return 20896;
		}
		#endregion

		#endregion
	}
}
