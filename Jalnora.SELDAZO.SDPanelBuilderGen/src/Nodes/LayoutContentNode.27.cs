/*
 * Binds a referenced layout panel (DynamicLayout) into a host panel: it keeps this node's child
 * slot nodes in step with the layout's definition, and it produces the layout XML, event sources,
 * methods and variables with names moved into this node's namespace. A change of layout reaches
 * Validate, which calls OnDynamicLayoutChanged. That method runs the slot updates for variables,
 * actions, textblocks, attribute sections and action sections, then reorders the children to the
 * layout's order. The base data object comes from a BaseGridNode parent when there is one,
 * otherwise from this node's own base-object properties, and it decides which source kind new data
 * slots use. Generation first builds control, variable and method name maps, then rewrites the
 * layout's XML or event source text through them, reading DynamicLayout along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Text.RegularExpressions;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Conditions;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef declares the internal variable "{InternalName}_SDT". GetVariables fills it
	/// with a variable typed by BasedOnSDT under the id "SDTVariable", and BasedOnSDTVariableName
	/// resolves it by that same id.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode, IGetCommands
	{
		/// <summary>
		/// Shows the bound layout's name, as in "Content (MyLayout)", and falls back to the
		/// internal name while no layout is referenced.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (DynamicLayout != null)
				{
					return "Content (" + DynamicLayout.GetName(this.FormDesignerPart.Model) + ")";
				}
				return this.InternalName;
			}
		}

		/// <summary>
		/// The referenced panel's form designer root is cast to LayoutDefinitionRootNode by
		/// OnDynamicLayoutChanged, GetLayoutDefinitionUIElements and the layout generators, so it
		/// must be a layout definition panel.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Managed)]
		[BaseDesignerNodeUIValidatorAttribute]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { SetPropertyValue("DynamicLayout", value); }
		}

		/// <summary>
		/// Used as the variable source only when the base object is a transaction or there is no
		/// base object (see GetLayoutVariableSourceFromDataSource); IsVisibleProperty always hides
		/// it.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// BaseTrn, DataProvider and BasedOnSDT are read in that order by GetBaseKBObjectFromParent
		/// when the parent is not a BaseGridNode, and the first one that is set wins.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Besides serving as a base object, a set BasedOnSDT makes GetVariables add the
		/// "SDTVariable" variable typed by this SDT.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// The three base-object properties are hidden under a LayoutGridNode parent, DefaultSource
		/// is never shown, and every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if ((propertyName == "BaseTrn") || (propertyName == "DataProvider") || (propertyName == "BasedOnSDT"))
			{
				return !(this.Parent is LayoutGridNode);
			}
			if (propertyName == "DefaultSource")
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A new DynamicLayout value triggers slot synchronisation with the incoming reference
		/// itself rather than the stored property. The method always returns true, so it never
		/// rejects a value.
		/// </summary>
		public bool Validate(string propName, object value)
		{
			if (propName == "DynamicLayout" && value is KBObjectReference)
			{
				OnDynamicLayoutChanged(value as KBObjectReference);
			}

			return true;
		}

		/// <summary>
		/// Re-runs the synchronisation against the layout currently stored in DynamicLayout.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			OnDynamicLayoutChanged(DynamicLayout);
		}

		/// <summary>
		/// The order matters. Variable slots are built first, so that the Unused import mode in
		/// ExtractAttributesToInclude sees their bound attributes. The reorder runs last so that
		/// children added by the earlier steps are placed too. A layout whose root is not a
		/// LayoutDefinitionRootNode fails the cast here.
		/// </summary>
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);
			ReorderContentNodes(layoutElements);
		}

		/// <summary> Reorders the the child nodes of the Content node to match the order of the AutoLayout.
		/// </summary>
		/// <param name="layoutElements">The root node of the AutoLayout.</param>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Pulls every IDynamicLayoutContentNode child out, then adds them back in the order of
			// the layout's elements. Children that are not content nodes stay in place, ahead of
			// the re-added ones.
			List<BaseDesignerNode> nodesToBeRemoved = new List<BaseDesignerNode>();

			using (var contentChild = this.Children.GetEnumerator())
			{
				while (contentChild.MoveNext())
				{
					var cContent = contentChild.Current;
					if (cContent is IDynamicLayoutContentNode)
					{
						nodesToBeRemoved.Add(cContent);
					}
				}

				// The removal happens after the enumeration has finished, because changing
				// Children while enumerating it would invalidate the enumerator.
				this.Children.RemoveAll(nodesToBeRemoved);
			}

			using (var e = layoutElements.Children.GetEnumerator())
			{
				while (e.MoveNext())
				{
					var layoutDefinitionNode = e.Current;
					// Each layout element takes the first removed child whose LayoutSlotName
					// equals the element's InternalName. When two children share a slot name, only
					// the first is re-added.
					this.Children.Add(nodesToBeRemoved.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
				}
			}
		}

		/// <summary> Updates the variables section in the layout. Add new variables if needed wih 
		/// inferred properties.  </summary>
		/// <param name="layoutElements">The root node of the AutoLayout.</param>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Starts as an empty list, so with no base object the update below still runs, with no
			// candidates and with pkAtt, datt and iatt left null.
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();

			AbstractAttribute pkAtt = null;
			AbstractAttribute datt = null;
			AbstractAttribute iatt = null;

			KBObject baseKBObject = GetBaseKBObjectFromParent();

			if (baseKBObject != null)
			{
				candidateAttributes = baseKBObject.GetStructureInference().GetCandidateAttributes();
			}

			// The inference result is checked for null and for emptiness before the significant
			// attributes are picked, so the three out values are set only from a non-empty list.
			if (candidateAttributes != null)
			{
				if (candidateAttributes.Count > 0)
				{
					GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
				}
			}

			UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

			//This remove should be done at the end because variablenodes try to infer data from attributes
			RemoveInvalidVariableNodes(layoutElements);
		}

		/// <summary>
		/// Works in two passes. It first drops LayoutActionNode children whose slot name no longer
		/// matches any action definition in the layout, then creates a node for each definition
		/// that has no child yet. Existing matching nodes keep their settings.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToBeRemoved = new List<BaseDesignerNode>();

			using (var a = this.GetChildrenByType<LayoutActionNode>().GetEnumerator())
			{
				// The query is lazy and is re-evaluated by each Count call below, once per
				// existing action node.
				IEnumerable<LayoutDefinitionActionNode> definedActions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

				while (a.MoveNext())
				{
					var action = a.Current;
					if (definedActions.Count(aa => action.LayoutSlotName == aa.InternalName) != 0)
					{
						continue;
					}

					nodesToBeRemoved.Add(action);
				}

				this.Children.RemoveAll(nodesToBeRemoved);
			}

			using (var actionsEnumerator = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().GetEnumerator())
			{
				while (actionsEnumerator.MoveNext())
				{
					var actionDefinition = actionsEnumerator.Current;
					// All is true when no LayoutActionNode child already carries this definition's
					// name; only then is a new action node created and filled from the definition.
					if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
					{
						LayoutActionNode layoutAction = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
						layoutAction.LayoutSlotName = actionDefinition.InternalName;
						layoutAction.InferPropertiesFromLayout(actionDefinition);
						this.AddNewChild(layoutAction);
					}
				}
			}
		}

		/// <summary>
		/// Follows the same two-pass pattern as the action slots: stale TextBlockNode children are
		/// removed, then one node is added per textblock definition that has none.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToBeRemoved = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> definedTextblocks;

			using (var textBlockNodes = this.GetChildrenByType<TextBlockNode>().GetEnumerator())
			{
				definedTextblocks = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);

				while (textBlockNodes.MoveNext())
				{
					var txt = textBlockNodes.Current;
					if (definedTextblocks.Count(txtDef => txt.LayoutSlotName == txtDef.InternalName) != 0)
					{
						continue;
					}

					nodesToBeRemoved.Add(txt);
				}

				this.Children.RemoveAll(nodesToBeRemoved);
			}

			using (var textNodesEnumerator = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().GetEnumerator())
			{
				while (textNodesEnumerator.MoveNext())
				{
					var txtDef = textNodesEnumerator.Current;
					if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
					{
						TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
						txt.LayoutSlotName = txtDef.InternalName;
						// A new textblock takes its slot name as its candidate internal name. No
						// properties are inferred from the definition.
						txt.CandidateInternalName = txtDef.InternalName;
						this.AddNewChild(txt);
					}
				}
			}
		}

		/// <summary>
		/// For each attributes section in the layout, adds a new AttributesNode named after the
		/// section and fills it with one child per attribute that ExtractAttributesToInclude
		/// selects. Afterwards, sections whose slot no longer exists in the layout are removed.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			using (var attributes = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().GetEnumerator())
			{
				while (attributes.MoveNext())
				{
					var attsTree = attributes.Current;
					AttributesNode attributesNode = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);

					attributesNode.CandidateInternalName = attsTree.InternalName;

					attributesNode.LayoutSlotName = attsTree.InternalName;

					this.AddNewChild(attributesNode);

					// Looked up once per section. When there is no base object, the section node
					// is added with no children.
					var baseKBObject = GetBaseKBObjectFromParent();

					if (baseKBObject != null)
					{
						List<AbstractAttribute> candidateAtts = baseKBObject.GetStructureInference().GetCandidateAttributes();
						using (var atts = ExtractAttributesToInclude(candidateAtts, attsTree).GetEnumerator())
						{
							while (atts.MoveNext())
							{
								var att = atts.Current;

								AttributeNode newAttNode = null;
								VariableNode var = null;
								SDTVariableNode sdt = null;
								// The source kind picks the child type. Attribute makes an
								// AttributeNode that references the attribute's object. Variable
								// makes a VariableNode based on it. SDT makes an SDTVariableNode
								// whose Field is the attribute's name. Any other value creates
								// nothing, and the second switch then does nothing either.
								DynamicLayoutVariableSourceEnum origenDato = GetLayoutVariableSourceFromDataSource();
								switch (origenDato)
								{
									case DynamicLayoutVariableSourceEnum.Attribute:
										newAttNode = new AttributeNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
										break;
									case DynamicLayoutVariableSourceEnum.Variable:
										var = new VariableNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
										break;
									case DynamicLayoutVariableSourceEnum.SDT:
										sdt = new SDTVariableNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
										break;
								}


								// Fills in the node created by the first switch, copying the
								// attribute's candidate name and default visibility, then attaches
								// it under the section node.
								switch (origenDato)
								{
									case DynamicLayoutVariableSourceEnum.Attribute:
										newAttNode.CandidateInternalName = att.CandidateInternalName;
										newAttNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
										newAttNode.Visible = att.VisibleDefault;
										attributesNode.AddNewChild(newAttNode);
										break;
									case DynamicLayoutVariableSourceEnum.Variable:
										var.CandidateInternalName = att.CandidateInternalName;
										var.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
										var.Visible = att.VisibleDefault;
										attributesNode.AddNewChild(var);
										break;
									case DynamicLayoutVariableSourceEnum.SDT:
										sdt.CandidateInternalName = att.CandidateInternalName;
										sdt.Field = att.Name;
										sdt.Visible = att.VisibleDefault;
										attributesNode.AddNewChild(sdt);
										break;
								}
							}
						}
					}
				}
			}

			RemoveInvalidAttributesNodes(layoutElements);
		}

		/// <summary>
		/// Drops AttributesNode children whose LayoutSlotName matches no attributes section in the
		/// layout, and collects them first so that Children is not changed during the enumeration.
		/// </summary>
		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToBeRemoved = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionAttributesNode> definedAttributes;

			using (var attributes = this.GetChildrenByType<AttributesNode>().GetEnumerator())
			{
				definedAttributes = layoutElements.Children.Where(v => v is LayoutDefinitionAttributesNode).Select(v => v as LayoutDefinitionAttributesNode);
				while (attributes.MoveNext())
				{
					var attrInstance = attributes.Current;
					if (definedAttributes.Count(atts => attrInstance.LayoutSlotName == atts.InternalName) != 0)
					{
						continue;
					}

					nodesToBeRemoved.Add(attrInstance);
				}

				this.Children.RemoveAll(nodesToBeRemoved);
			}
		}

		/// <summary>
		/// Adds one ActionsNode per actions section, named after the section. No child actions are
		/// added here.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			using (var actions = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>().GetEnumerator())
			{
				while (actions.MoveNext())
				{
					var actionSection = actions.Current;
					ActionsNode actionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);

					actionsNode.CandidateInternalName = actionSection.InternalName;

					actionsNode.LayoutSlotName = actionSection.InternalName;

					this.AddNewChild(actionsNode);
				}
			}
		}

		/// <summary>Extracts the atts to include.</summary>
		/// <param name="candidateAtts">The candidate atts.</param>
		/// <param name="attsNodes">The atts nodes.</param>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			// The section's AttributeImportInference decides the result. All returns every
			// candidate. Unused leaves out candidates whose object key is already bound by a
			// LayoutVariableNode child, either through Attribute or through an attribute-based
			// BasedOn. None or any other value returns nothing. For example, if a variable slot is
			// bound to attribute X, Unused omits X.
			IEnumerable<AbstractAttribute> attsToBeInclude;

			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					attsToBeInclude = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					var usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode variableControl in this.GetChildrenByType<LayoutVariableNode>())
					{
						if (variableControl.Attribute != null)
						{
							usedAttsKeys.Add(variableControl.Attribute.EntityKey);
						}
						if (variableControl.BasedOn != null && variableControl.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(variableControl.BasedOn.ObjKey);
						}
					}

					// The filter is lazy, but usedAttsKeys is fully built by this point, so later
					// enumeration sees the complete set of keys.
					attsToBeInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					attsToBeInclude = Enumerable.Empty<AbstractAttribute>();
					break;
			}

			return attsToBeInclude;
		}

		/// <summary>Gets the base KB object from parent.</summary>
		public KBObject GetBaseKBObjectFromParent()
		{
			// A BaseGridNode parent takes precedence: its BaseTrn, DataProvider and GridSDT are
			// tried in that order, and this node's own properties are then ignored. The method
			// returns null when nothing on the chosen side is set.
			BaseGridNode gridNode;

			if ((gridNode = (this.Parent as BaseGridNode)) != null)
			{
				if (gridNode.BaseTrn != null)
				{
					return gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (gridNode.DataProvider != null)
				{
					return gridNode.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (gridNode.GridSDT != null)
				{
					return gridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model);
				}
			}
			else
			{
				if (this.BaseTrn != null)
				{
					return BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (this.DataProvider != null)
				{
					return DataProvider.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (this.BasedOnSDT != null)
				{
					return BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
				}
			}

			return null;
		}

		/// <summary>
		/// Having no base object counts as the transaction case. A base object that is not a
		/// transaction, SDT, data provider or procedure raises SDPanelDesignerException with the
		/// object's name, so callers that infer sources can throw for such objects.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
			KBObject baseObject = GetBaseKBObjectFromParent();

			if (baseObject == null || baseObject is Transaction)
			{
				return Datasource_Enum.Trn;
			}

			if (baseObject is SDT)
			{
				return Datasource_Enum.Sdt;
			}

			if (baseObject is DataProvider)
			{
				return Datasource_Enum.Dataprovider;
			}

			//we just need the type
			if (typeof(Procedure).IsAssignableFrom(baseObject.GetType()))
			{
				return Datasource_Enum.Proc;
			}

			throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseObject.Name));
		}

		/// <summary>
		/// Removes LayoutVariableNode children whose slot name matches no variable definition in
		/// the layout. It runs after UpdateVariableContents, as the existing note explains.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToBeRemoved = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionVariableNode> definedVariables;

			using (var variables = this.GetChildrenByType<LayoutVariableNode>().GetEnumerator())
			{
				definedVariables = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
				while (variables.MoveNext())
				{
					var variableNode = variables.Current;
					if (definedVariables.Count(var => variableNode.LayoutSlotName == var.InternalName) != 0)
					{
						continue;
					}

					nodesToBeRemoved.Add(variableNode);
				}

				this.Children.RemoveAll(nodesToBeRemoved);
			}
		}

		/// <summary>Updates the variable contents.</summary>
		/// <param name="candidateAttributes">The candidate attributes.</param>
		/// <param name="pkAtt">The pk att.</param>
		/// <param name="datt">The datt.</param>
		/// <param name="iatt">The iatt.</param>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes,
											LayoutDefinitionUIElementsNode layoutElements,
											AbstractAttribute pkAtt,
											AbstractAttribute datt,
											AbstractAttribute iatt)
		{
			// Adds a LayoutVariableNode for each variable definition that has no child with its
			// slot name. The new node's Source follows the data source, and its properties are
			// inferred from the significant attributes and the candidates. Existing slot nodes are
			// left untouched.
			using (var varNodes = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
			{
				while (varNodes.MoveNext())
				{
					var varDefinition = varNodes.Current;
					if (this.Children.All(layoutNode => !(layoutNode is LayoutVariableNode) || (layoutNode as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
					{
						LayoutVariableNode var = new LayoutVariableNode(this, (FormDesignerPart)this.FormDesignerPart);
						var.LayoutSlotName = varDefinition.InternalName;
						var.Source = this.GetLayoutVariableSourceFromDataSource();
						var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
						this.AddNewChild(var);
					}
				}
			}
		}

		/// <summary>
		/// An SDT base object maps to SDT. A data provider or procedure maps to Variable. A
		/// transaction, or no base object, maps to DefaultSource. An unsupported object throws,
		/// through GetSelectedSource.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum source;

			switch (GetSelectedSource())
			{
				case Datasource_Enum.Sdt:
					source = DynamicLayoutVariableSourceEnum.SDT;
					break;
				case Datasource_Enum.Dataprovider:
				case Datasource_Enum.Proc:
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				default:
				case Datasource_Enum.Trn:
					source = this.DefaultSource;
					break;
			}

			return source;
		}

		/// <summary> Gets the most significative atts from a recommended sample inference. </summary>
		/// <param name="candidateAttributes"> The candidate attributes. </param>
		/// <param name="pkAtt"> pk att. </param>
		/// <param name="datt"> The datt. </param>
		/// <param name="iatt"> The iatt. </param>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			// pkAtt is set only when exactly one candidate is a primary key. With a two-attribute
			// key, for example, it stays null. datt and iatt take the last matching attribute in
			// list order, because the loop keeps overwriting them.
			pkAtt = null;
			datt = null;
			iatt = null;

			if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
			{
				pkAtt = candidateAttributes.Where(att => att.IsPrimaryKey).First();
			}

			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (att.IsDescriptionAttribute)
				{
					datt = att;
				}

				if (att.IsImageAttribute)
				{
					iatt = att;
				}
			}
		}

		/// <summary>
		/// Picks the layout variant that fits layoutRoot, takes its user region, applies the grid
		/// rewrites to it and returns that region's XML text.
		/// </summary>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			XmlNode result = GetDynamicLayoutFormUserRegionRoot(DynamicLayout.GetKBObject(this.FormDesignerPart.Model), definitionRoot, layoutRoot);
			ApplyGridTransformations(result, definitionRoot, layoutRoot, s);
			return result.OuterXml;
		}

		/// <summary>
		/// Builds the name maps, locates the grid element with GridXpathSearchExpression and throws
		/// when it is missing. It then rewrites the grid's own settings from the parent, then
		/// variables and children, and applies the control and event renaming last. The parent is
		/// expected to be a BaseGridNode.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			XmlNode gridCol = node.SelectSingleNode((string)rootNode.GridXpathSearchExpression);
			if (gridCol == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName((this.FormDesignerPart.Model)), rootNode.GetControlNameFromId("Grid")));
			}

			BaseGridNode parentGrid = this.Parent as BaseGridNode;

			// The height is written only when the parent's scroll height differs from "100%".
			if (parentGrid.ScrollHeight != "100%")
			{
				node.SetProperty("height", parentGrid.ScrollHeight);
			}

			gridCol.Attributes["controlName"].Value = parentGrid.GetControlNameFromId("Grid");

			// A default action event is attached only when the parent grid says one should be
			// generated.
			if (parentGrid.ShouldGenerateDefaultAction())
			{
				gridCol.SetProperty("defaultAction", parentGrid.GetEventNameFromId("DefaultAction"));
			}

			// SDT grids additionally get the collection they iterate over.
			if (parentGrid.GridType == GridType_Enum.SDTGrid)
			{
				gridCol.SetProperty("collection", parentGrid.GetSDTCollection());
			}

			// Variable references inside the grid's custom properties string are renamed through
			// variableNameMap.
			if (gridCol.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string ctrCustomProperties = gridCol.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> transform in variableNameMap)
				{
					ctrCustomProperties = ctrCustomProperties.Replace(transform.Key, transform.Value);
					// Each variable is replaced both raw and XML-escaped. For example "&Name" and
					// "&amp;Name" are both renamed, because the custom properties string can hold
					// either form.
					ctrCustomProperties = ctrCustomProperties.Replace(transform.Key.Replace("&", "&amp;"), transform.Value.Replace("&", "&amp;"));
				}

				gridCol.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = ctrCustomProperties;
			}

			// The grid element is recorded as modified before the list is handed to the later
			// transformation steps.
			modifiedNodes.Add(gridCol);

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

			// Runs last, so that the control and event renaming sees the output of every earlier
			// step.
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// Same as GetGridLayout, but applies the detail rewrites, which have no grid element to
		/// locate.
		/// </summary>
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			XmlNode result = GetDynamicLayoutFormUserRegionRoot(DynamicLayout.GetKBObject(this.FormDesignerPart.Model), definitionRoot, layoutRoot);
			ApplyDetailTransformations(result, definitionRoot, layoutRoot, s);
			return result.OuterXml;
		}

		/// <summary>
		/// Follows the same order as the grid path, minus the grid-specific edits: build the maps,
		/// rename auxiliary variables, let the children transform, then rename controls and events.
		/// </summary>
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// The XPath expressions start with "//", so they search the whole owner document of node,
		/// not only the region below it. Every element whose controlName equals a map key takes the
		/// mapped name. Every element whose onClickEvent equals a layout event's name takes this
		/// node's event name for that method.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (var controlName in controlNameMap)
			{
				//will match all elements with the specified controlname
				var matchedNodes = node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", controlName.Key));
				//iterate through all elements and apply the remap to the controlname property
				foreach (XmlNode x in matchedNodes)
				{
					x.SetProperty("controlName", controlName.Value);
				}
			}

			//find all events which will need remapping
			var eventIdColleciton = rootNode.GetLayoutDefinitionEventNodes();
			//find all the events' custom string definition
			foreach (var eventNodeRoot in eventIdColleciton)
			{
				//find all elements with the specified event name (i.e. PrevPage event)
				var matchedNodes = node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNodeRoot.GetLayoutEventName()));
				//iterate through all findings
				foreach (XmlNode x in matchedNodes)
				{
					//get and remap event
					x.SetProperty("onClickEvent", this.GetEventNameFromId(eventNodeRoot.MethodName));
				}
			}
		}

		/// <summary>
		/// The ".//" path limits matching to data elements below node. An element whose attribute
		/// is "&amp;Name" for an auxiliary variable Name becomes "&amp;" followed by this node's
		/// variable name for that id, and it is recorded in modifiedNodes.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (var candidateVariable in GetAuxiliarVariables(rootNode))
			{
				//will match all elements with the specified attribute
				var matchedNodes = node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", candidateVariable.Name));
				//enumerate through all elements and apply the remap to the name property
				foreach (XmlNode x in matchedNodes)
				{
					x.Attributes["attribute"].Value = string.Concat("&", GetVariableNameFromId(candidateVariable.Name));
					modifiedNodes.Add(x);
				}
			}
		}

		/// <summary>
		/// Delegates to each content child in child order, which ReorderContentNodes keeps aligned
		/// with the layout's element order.
		/// </summary>
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (var child in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(child as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}

		/// <summary>
		/// Always produces the detail form of the layout, never the grid form.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return GetDetailLayout(s, layoutRoot);
		}

		/// <summary>
		/// Maps the layout's event names to the parent's event names for events that the parent
		/// also defines under the same InternalId. It also maps each dynamic method's layout
		/// "Event" name to this node's event name. Dictionary.Add throws if the same source name
		/// appears twice.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> methodNameMap = new Dictionary<string, string>();
			var dstEventList = this.Parent.GetMethodDefinitionDictionary();

			foreach (var srcEvent in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (dstEventList.ContainsKey(srcEvent.InternalId))
				{
					methodNameMap.Add(layoutRootNode.GetEventNameFromId(srcEvent.InternalId), this.Parent.GetEventNameFromId(srcEvent.InternalId));
				}
			}

			foreach (var srcDynamic in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode layoutDefinitionEventNode = layoutRootNode.GetLayoutDefinitionEventNode(srcDynamic.InternalId);
				methodNameMap.Add(layoutDefinitionEventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(srcDynamic.InternalId));
			}
			return methodNameMap;
		}

		/// <summary>
		/// Fills the caller's dictionaries. Entries are added in this order: the grid's own name,
		/// each content child's entries, auxiliary variables, then automatic names. The panel must
		/// be an SDPanel, since the as cast is dereferenced directly.
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel panel = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;

			//remapped the top-level control name e.g. Grid
			LayoutDefinitionRootNode rootNode = panel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			//grids need to remap contro html id from dummy to actual name.
			if (this.Parent is BaseGridNode)
			{
				// Add throws if this key is already present in the caller's dictionary, so the
				// maps are expected to start empty.
				controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var child in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(child as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
			}

			foreach (var candidateVariable in GetAuxiliarVariables(rootNode))
			{
				// The indexer overwrites any entry a child added for the same variable, so the
				// auxiliary variable renaming wins.
				variableNameMap[string.Concat("&", candidateVariable.Name)] = string.Concat("&", GetVariableNameFromId(candidateVariable.Name));
			}

			//Auto IDs
			foreach (XmlNode idRemap in GetDynamicLayoutFrom(panel).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(idRemap.Attributes["controlName"].Value))
				{
					// Only control names not mapped earlier get a prefix: the grid parent's
					// internal name, or else this node's. For example, a control "Title" in a node
					// named "Content1" becomes "Content1_Title".
					controlNameMap[idRemap.Attributes["controlName"].Value] = this.Parent is BaseGridNode ? this.Parent.InternalName + "_" + idRemap.Attributes["controlName"].Value : this.InternalName + "_" + idRemap.Attributes["controlName"].Value;
				}
			}

		}

		/// <summary>
		/// Changing the layout is offered only outside a grid. Opening the layout is always
		/// offered.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(this.Parent is BaseGridNode))
			{
				yield return new CommandChangeLayout();
			}
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Declares no child types, so the children here come from the layout synchronisation
		/// methods.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return Enumerable.Empty<Type>();
		}

		/// <summary>
		/// Creates one method definition per event defined in the layout, each with a name pattern
		/// resolved through the current control and variable maps.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
			var layoutRootNode = this.GetLayoutDefinitionUIElements();
			var layoutRoot = layoutRootNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			KBObject layout = layoutRootNode.FormDesignerPart.KBObject;
			XmlDocument doc = new XmlDocument();
			XmlElement layoutXml = doc.CreateElement("detail");
			(layout as SDPanel).PatternPart.PanelElement.ToXml(layoutXml, SerializationFormat.Compiled);
			doc.AppendChild(layoutXml);
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			foreach (var definedEvent in layoutRoot.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute methodAttr = new MethodDefAttribute(definedEvent.MethodName,
																	 definedEvent.MethodType,
																	 definedEvent.MethodVisibilityTypeEnum,
																	 definedEvent.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap),
																	 false);
				methods.Add(methodAttr);
			}

			return methods;
		}

		/// <summary>
		/// Finds the layout's event node by the method's InternalId and returns its user-defined
		/// source with names remapped; a null source yields null.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string eventId = method.InternalId;
			LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
			var layoutDefinitionEventNode = (layoutNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(eventId);
			return GetMappedSource(layoutDefinitionEventNode.GetUserDefinedEventSource(), layoutNode);
		}

		/// <summary>
		/// Same as GetMethod, but for the layout's standard event source with the given id.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			var layoutNode = GetLayoutDefinitionUIElements();
			var layoutDefinitionEventNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
			return GetMappedSource(layoutDefinitionEventNode.GetStandardEventNameSourceFromId(eventId), layoutNode);
		}

		/// <summary>
		/// Rewrites the layout's event source in three regex passes, each handing its matches to an
		/// evaluator built over one map. The first pass handles words delimited by non-word
		/// characters (controls). The second handles "&amp;" followed by a letter and then letters,
		/// digits or underscores (variables). The third handles "Do" followed by whitespace and a
		/// quoted name (methods). A null source returns null before any map is built.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if (layoutSource == null)
			{
				return null;
			}

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> methodNameMap;
			KBObject layout = layoutElements.FormDesignerPart.KBObject;
			LayoutDefinitionRootNode layoutRootNode = layoutElements.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			XmlDocument layoutXml = GetDynamicLayoutFrom(layout);

			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			methodNameMap = GetMethodNameTransformationMap(layoutRootNode);

			string result = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			result = Regex.Replace(result, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
			result = Regex.Replace(result, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
			result = RemoveUnneededSlots(result);

			return result;
		}

		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		/// <summary>
		/// Declares one internal variable per auxiliary layout variable. The doubled braces in the
		/// format string produce literal braces, so a variable "Count" gets the pattern
		/// "{InternalName}_Count".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> variableDefCollection = new List<VariableDefAttribute>();
			foreach (var variable in GetAuxiliarVariables(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode))
			{
				variableDefCollection.Add(new VariableDefAttribute(variable.Name, VariableVisibilityType_Enum.Internal, string.Format("{{InternalName}}_{0}", variable.Name), false));
			}

			return variableDefCollection;
		}

		/// <summary>
		/// A lazy iterator. It clones each auxiliary layout variable into varPart under its own
		/// name, then, if BasedOnSDT is set, yields a variable typed by that SDT under the id
		/// "SDTVariable", matching the class-level VariableDef.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (var variable in GetAuxiliarVariables(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode))
			{
				yield return new FormVariable(variable.Clone(varPart), variable.Name);
			}

			if (this.BasedOnSDT != null)
			{
				Variable vSDT = new Variable(varPart);
				SDT sdtObj = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				vSDT.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdtObj, Jalnora.Genexus.Common.eDBType.GX_SDT));
				yield return new FormVariable(vSDT, "SDTVariable");
			}
		}

		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Only variable nodes without a LayoutSlotName can be deleted; slot-bound children belong
		/// to the layout's definition.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return (child is LayoutVariableNode) && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		/// <summary>
		/// Needs DynamicLayout to be set and its root to be a LayoutDefinitionRootNode; otherwise
		/// the dereference or the cast fails.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Serializes the panel's pattern element in compiled form under a "detail" element of a
		/// new document. The object passed in must be an SDPanel.
		/// </summary>
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			SDPanel p = layout as SDPanel;

			XmlDocument doc = new XmlDocument();
			XmlElement layoutXml = (XmlElement)doc.CreateElement("detail");
			p.PatternPart.PanelElement.ToXml(layoutXml, SerializationFormat.Compiled);
			doc.AppendChild(layoutXml);
			return doc;
		}

		/// <summary>
		/// Chooses the layout variant for the context's Platform and Orientation, where a missing
		/// attribute on either side counts as a match, and the last matching layout wins. If none
		/// match, the first layout is kept. For example, with context Orientation="Landscape", a
		/// layout marked Portrait is skipped but a layout with no Orientation matches. The user
		/// region is then selected from the chosen layout.
		/// </summary>
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
			XmlNode contextNode = (XmlNode)layoutRoot;
			string platform = contextNode.Attributes["Platform"] != null ? contextNode.Attributes["Platform"].Value : null;
			string orientation = contextNode.Attributes["Orientation"] != null ? contextNode.Attributes["Orientation"].Value : null;

			XmlNode result, thisLayout;
			string thisPlatform, thisOrientation;
			bool matchesContext;

			XmlDocument layoutXml = GetDynamicLayoutFrom(layout);
			result = layoutXml.SelectSingleNode("//layout");

			//iterate through the layouts inside layout element
			foreach (XmlNode layoutNode in layoutXml.SelectNodes("//layout"))
			{
				thisLayout = layoutNode;
				thisPlatform = thisLayout.Attributes["Platform"] != null ? thisLayout.Attributes["Platform"].Value : null;
				thisOrientation = thisLayout.Attributes["Orientation"] != null ? thisLayout.Attributes["Orientation"].Value : null;
				matchesContext = true;

				if (platform != null && thisPlatform != null)
				{
					matchesContext = matchesContext && thisPlatform == platform;
				}

				if (orientation != null && thisOrientation != null)
				{
					matchesContext = matchesContext && orientation == thisOrientation;
				}

				if (matchesContext)
				{
					result = thisLayout;
				}
			}

			return result.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
		}

		/// <summary>
		/// Returns the layout panel's variables, excluding standard ones and those named in the
		/// root's last generated variables. The filter is lazy, so each enumeration re-reads the
		/// panel's variables.
		/// </summary>
		private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
		{
			var layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();

			return (layoutRootNode.FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(
					var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		public override int GetHelpPageId()
		{
			return 20896;
		}
	}
}
