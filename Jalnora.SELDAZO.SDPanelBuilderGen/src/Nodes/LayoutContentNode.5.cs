/*
 * Embeds the layout of another SDPanel, referenced by DynamicLayout, into the current panel. The
 * node can sit inside a grid or stand on its own. When the reference changes, the child nodes are
 * brought in line with the slots that the layout defines: missing children are created, orphaned
 * ones are removed, and content children are reordered to match the layout. At generation time the
 * referenced panel is serialized to XML and the layout element best matching the requested
 * platform and orientation is chosen. Control, variable and event names in that XML, and in the
 * layout's event source, are then rewritten into names owned by this node, with children
 * implementing IDynamicLayoutContentNode contributing their own renames. The data source that
 * drives slot inference comes from a grid parent when there is one, otherwise from this node's
 * BaseTrn, DataProvider or BasedOnSDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef declares an SDT-typed variable whose id is "SDTVariable" and whose name
	/// follows "{InternalName}_SDT". GetVariables yields it only when BasedOnSDT is set, and
	/// BasedOnSDTVariableName resolves its final name through the same id.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
		CaptionProperties = "DynamicLayout", InternalNameVisible = false, ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.EditVisibility, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		/// <summary>
		/// Shows the referenced layout's name in parentheses once DynamicLayout is set, and falls
		/// back to InternalName while no layout is referenced.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (this.DynamicLayout != null) return "Content (" + this.DynamicLayout.GetName(this.FormDesignerPart.Model) + ")";
				return this.InternalName;
			}
		}

		/// <summary>
		/// Reference to the SDPanel whose layout is embedded. Validate reacts to a new non-null
		/// value by resynchronizing all slot children against that panel.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeUIValidator]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Explicit)]
		public KBObjectReference DynamicLayout
		{
			get { return this.GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { this.SetPropertyValue("DynamicLayout", value); }
		}

		/// <summary>
		/// IsVisibleProperty always hides this property. Its value matters only when the selected
		/// data source resolves to a transaction, or to no object at all, as
		/// GetLayoutVariableSourceFromDataSource shows.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { this.SetPropertyValue("DefaultSource", value); }
		}
		
		/// <summary>
		/// Hidden when the parent is a LayoutGridNode. GetBaseKBObjectFromParent reads this
		/// property only when the parent is not a BaseGridNode, and checks it before DataProvider
		/// and BasedOnSDT.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Any property name other than the four checked here stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "DefaultSource") return false;
			if (propertyName == "BaseTrn" || propertyName == "DataProvider" || propertyName == "BasedOnSDT")
				return !(this.Parent is LayoutGridNode);
			return true;
		}

		/// <summary>
		/// Public entry that resynchronizes children against the currently stored DynamicLayout.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			this.OnDynamicLayoutChanged(this.DynamicLayout);
		}

		/// <summary>
		/// Order matters: slot children are created and pruned first, then section nodes are added,
		/// and reordering runs last so it also places the children just created. The cast requires
		/// the referenced object's FormDesignerPart root to be a LayoutDefinitionRootNode.
		/// </summary>
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
			this.UpdateVariableSlotsInLayout(layoutElements);
			this.UpdateActionSlotsInLayout(layoutElements);
			this.UpdateTextblockSlotsInLayout(layoutElements);
			this.UpdateAttributesSectionsInLayout(layoutElements);
			this.UpdateActionsSectionsInLayout(layoutElements);
			this.ReorderContentNodes(layoutElements);
		}

		/// <summary>
		/// Pulls every IDynamicLayoutContentNode child out, then appends back, for each child of
		/// the layout definition in its order, the first pulled node whose LayoutSlotName equals
		/// that definition's InternalName. Children that are not content nodes keep their place
		/// ahead of the re-added ones.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> buAux = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode bu in this.Children)
			{
				if (bu is IDynamicLayoutContentNode)
					buAux.Add(bu);
			}
			this.Children.RemoveAll(buAux);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				this.Children.Add(buAux.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
			}
		}

		/// <summary>
		/// With no base object, the empty candidate list and null significant attributes are still
		/// passed on, so new variable slots get created without datasource hints.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			//Update all variable slots in layout
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
			AbstractAttribute pkAtt = null;
			AbstractAttribute datt = null;
			AbstractAttribute iatt = null;

			KBObject baseKbObject = this.GetBaseKBObjectFromParent();

			if (baseKbObject != null)
			{
				// Significant attributes are looked up only when there is at least one candidate.
				candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKbObject).GetCandidateAttributes();
				if (candidateAttributes != null && candidateAttributes.Count > 0)
					GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
			}

			this.UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
			this.RemoveInvalidVariableNodes(layoutElements);
		}

		/// <summary>
		/// First pass adds a TextBlockNode for each textblock definition that has no TextBlockNode
		/// child bound to its slot. Second pass drops TextBlockNodes whose slot name no longer
		/// appears among the definitions. Existing matching nodes are left untouched.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (this.Children.All(layoutNode => (layoutNode as TextBlockNode) == null || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
				{
					TextBlockNode txt = new TextBlockNode(this, this.FormDesignerPart);
					txt.LayoutSlotName = txtDef.InternalName;
					txt.CandidateInternalName = txtDef.InternalName;
					base.AddNewChild(txt);
				}
			}

			IEnumerable<LayoutDefinitionTextblockNode> txtDefs = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
			List<BaseDesignerNode> buAux = new List<BaseDesignerNode>();
			foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
			{
				if (txtDefs.Where(v => v.InternalName == txt.LayoutSlotName).IsEmpty())
					buAux.Add(txt);
			}
			this.Children.RemoveAll(buAux);
		}

		/// <summary>
		/// Each call adds a fresh AttributesNode for every attributes definition, without looking
		/// for one already bound to that slot. The node is then filled with one child per attribute
		/// chosen by ExtractAttributesToInclude.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionAttributesNode att in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode an = new AttributesNode(this, this.FormDesignerPart);
				an.CandidateInternalName = att.InternalName;
				an.LayoutSlotName = att.InternalName;

				base.AddNewChild(an);
				
				// The base object is resolved again for each definition. If there is none, the new
				// AttributesNode stays empty.
				KBObject baseKbObject = this.GetBaseKBObjectFromParent();

				if (baseKbObject != null)
				{
					List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKbObject).GetCandidateAttributes();
					
					foreach (AbstractAttribute attr in this.ExtractAttributesToInclude(candidateAttributes, att))
					{
						DynamicLayoutVariableSourceEnum source;

						// The child type follows the resolved source: Variable gives a
						// VariableNode based on the attribute's key, SDT gives an SDTVariableNode
						// whose Field is the attribute name, and Attribute gives an AttributeNode
						// referencing the attribute. Any other value adds nothing.
						source = this.GetLayoutVariableSourceFromDataSource();
						switch (source)
						{
							case DynamicLayoutVariableSourceEnum.Variable:
								VariableNode variableNode = new VariableNode(an, this.FormDesignerPart);
								variableNode.CandidateInternalName = attr.CandidateInternalName;
								variableNode.BasedOn = new BasedOnReference(attr.BasedOn.ObjKey);
								variableNode.Visible = attr.VisibleDefault;
								an.AddNewChild(variableNode);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								SDTVariableNode sdtVariableNode = new SDTVariableNode(an, this.FormDesignerPart);
								sdtVariableNode.CandidateInternalName = attr.CandidateInternalName;
								sdtVariableNode.Field = attr.Name;
								sdtVariableNode.Visible = attr.VisibleDefault;
								an.AddNewChild(sdtVariableNode);
								break;
							case DynamicLayoutVariableSourceEnum.Attribute:
								AttributeNode attributeNode = new AttributeNode(an, this.FormDesignerPart);
								attributeNode.CandidateInternalName = attr.CandidateInternalName;
								attributeNode.Attribute = new KBObjectReference(attr.BasedOn.ObjKey);
								attributeNode.Visible = attr.VisibleDefault;
								an.AddNewChild(attributeNode);
								break;
						}
					}
				}
			}

			// Runs after the additions, so it only removes AttributesNodes whose slot name matches
			// no attributes definition in the layout.
			this.RemoveInvalidAttributesNodes(layoutElements);
		}

		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> buAux = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionAttributesNode> attsDefinitions = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();
			foreach (AttributesNode at in this.GetChildrenByType<AttributesNode>())
			{
				if (attsDefinitions.Where(v => v.InternalName == at.LayoutSlotName).IsEmpty())
				{
					buAux.Add(at);
				}
			}
			this.Children.RemoveAll(buAux);
		}

		/// <summary>
		/// Adds one ActionsNode per actions definition on every call, with no existence check and
		/// no pruning step.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			using (IEnumerator<LayoutDefinitionActionsNode> actionsSec = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>().GetEnumerator())
			{
				while (actionsSec.MoveNext())
				{
					LayoutDefinitionActionsNode act = actionsSec.Current;
					ActionsNode an = new ActionsNode(this, this.FormDesignerPart);
					an.CandidateInternalName = act.InternalName;
					an.LayoutSlotName = act.InternalName;
					base.AddNewChild(an);
				}
			}
		}

		/// <summary>
		/// Mirrors the textblock sync. A missing LayoutActionNode is created and its properties are
		/// inferred from the action definition before it is added, then action nodes bound to
		/// vanished slots are removed.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (this.Children.All(node => (node as LayoutActionNode) == null || (node as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
				{
					LayoutActionNode layoutActionNode = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
					layoutActionNode.LayoutSlotName = actionDefinition.InternalName;
					layoutActionNode.InferPropertiesFromLayout(actionDefinition);
					this.AddNewChild(layoutActionNode);
				}
			}

			List<BaseDesignerNode> buAux = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> actions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
			foreach (LayoutActionNode actionNode in base.GetChildrenByType<LayoutActionNode>())
			{
				if (actions.Where(v => v.InternalName == actionNode.LayoutSlotName).IsEmpty())
					buAux.Add(actionNode);
			}
			this.Children.RemoveAll(buAux);
		}

		/// <summary>
		/// All returns the candidate list itself. Unused keeps the candidates whose key is
		/// referenced neither by a LayoutVariableNode's Attribute nor by an attribute-based
		/// BasedOn. None and any other value return an empty sequence. For example, with candidates
		/// A, B and C and one variable node based on B, Unused yields A and C.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> attsToInclude;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					attsToInclude = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					foreach (LayoutVariableNode varNode in base.GetChildrenByType<LayoutVariableNode>())
					{
						if (varNode.Attribute != null)
							usedAttsKeys.Add(varNode.Attribute.EntityKey);
						if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(varNode.BasedOn.ObjKey);
					}
					// The filter is lazy, but usedAttsKeys is complete before the caller
					// enumerates it.
					attsToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					attsToInclude = System.Linq.Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return attsToInclude;
		}

		/// <summary>
		/// A grid parent takes precedence and is checked in the order BaseTrn, DataProvider,
		/// GridSDT. If the grid parent sets none of these, the result is null and this node's own
		/// properties are not consulted.
		/// </summary>
		public KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != null)
					return (KBObject)gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				if (gridNode.DataProvider != null)
					return (KBObject)gridNode.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				if (gridNode.GridSDT != null)
					return (KBObject)gridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model);
			}
			// Stops a grid child from ever falling back to its own BaseTrn, DataProvider or
			// BasedOnSDT.
			if (this.Parent is BaseGridNode)
				return null;
			if (this.BaseTrn != null)
				return (KBObject)this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
			if (this.DataProvider != null)
				return (KBObject)this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
			if (this.BasedOnSDT != null)
				return (KBObject)this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
			return null;
		}

		/// <summary>
		/// Maps the base object to a datasource kind. No object counts as Transaction, and a
		/// Procedure maps to BC. Any other object type raises SDPanelDesignerException naming that
		/// object.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
			KBObject baseKbObject;

			baseKbObject = this.GetBaseKBObjectFromParent();

			if (baseKbObject == null)
				return Datasource_Enum.Transaction;
			if (baseKbObject is Transaction)
				return Datasource_Enum.Transaction;
			if (baseKbObject is DataProvider)
				return Datasource_Enum.DataProvider;
			if (baseKbObject is SDT)
				return Datasource_Enum.SDT;
			if (baseKbObject is Jalnora.Genexus.Common.Objects.Procedure)
				return Datasource_Enum.BC;
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKbObject.Name));
		}

		/// <summary>
		/// Removes every LayoutVariableNode whose LayoutSlotName matches no variable definition.
		/// This includes nodes with an empty slot name, which are the ones CanDeleteChild allows
		/// the user to delete.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> buAux = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionVariableNode> layoutVarDefinitions = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();

			foreach (LayoutVariableNode varNode in this.GetChildrenByType<LayoutVariableNode>())
				if (layoutVarDefinitions.Any(v => v.InternalName == varNode.LayoutSlotName) == false)
				{
					buAux.Add(varNode);
				}
			this.Children.RemoveAll(buAux);
		}

		/// <summary>
		/// Creates a LayoutVariableNode only for variable definitions that lack a child bound to
		/// their slot. Source is assigned before InferPropertiesFromDatasource receives the
		/// significant attributes, the candidate list and the definition.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			using (IEnumerator<LayoutDefinitionVariableNode> layoutVardefs = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
			{
				while (layoutVardefs.MoveNext())
				{
					LayoutDefinitionVariableNode varDefinition = layoutVardefs.Current;
					if (this.Children.All(layoutNode => (layoutNode as LayoutVariableNode) == null || (layoutNode as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
					{
						LayoutVariableNode varNode = new LayoutVariableNode(this, base.FormDesignerPart);
						varNode.LayoutSlotName = varDefinition.InternalName;
						// Each call resolves the base object again through GetSelectedSource.
						varNode.Source = GetLayoutVariableSourceFromDataSource();
						varNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
						base.AddNewChild(varNode);
					}
				}
			}
		}

		/// <summary>
		/// Transaction, and therefore also the no-object case, uses DefaultSource. DataProvider and
		/// BC force Variable, and SDT forces SDT. The initial assignment covers any other enum
		/// value.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum sourceEnum = this.DefaultSource;
			Datasource_Enum source = this.GetSelectedSource();
			switch (source)
			{
				case Datasource_Enum.Transaction:
					sourceEnum = this.DefaultSource;
					break;
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.BC:
					sourceEnum = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.SDT:
					sourceEnum = DynamicLayoutVariableSourceEnum.SDT;
					break;
			}
			return sourceEnum;
		}

		/// <summary>
		/// pkAtt is set only when exactly one candidate is a primary key, so a two-attribute key
		/// leaves it null. For description and image attributes, the last flagged candidate in list
		/// order wins.
		/// </summary>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;

			if (candidateAttributes.Count((att) => { return att.IsPrimaryKey; }) == 1)
			{
				pkAtt = candidateAttributes.First((att) => { return att.IsPrimaryKey; });
			}

			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (att.IsDescriptionAttribute)
					datt = att;
				if (att.IsImageAttribute)
					iatt = att;
			}
		}

		/// <summary>
		/// Resolves the referenced panel, takes the layout element matching layoutRoot's platform
		/// and orientation, applies the grid rewrites to its user region, and returns that region's
		/// XML.
		/// </summary>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject layout = (KBObject)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRootNode =
					(LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;

			XmlNode node = (XmlNode)this.GetDynamicLayoutFormUserRegionRoot(layout, definitionRootNode, layoutRoot);
			this.ApplyGridTransformations(node, definitionRootNode, layoutRoot, s);

			return node.OuterXml;
		}

		/// <summary>
		/// Expects the parent to be a BaseGridNode, since gridNode is dereferenced after the `as`
		/// cast. The grid header is located through the layout's GridXpathSearchExpression and gets
		/// its name, default action and collection from the parent grid. Auxiliary variables,
		/// children and namespacing are applied after that.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode definitionNode =
				rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();

			Dictionary<string, string> controlsToModify = new Dictionary<string, string>();
			Dictionary<string, string> variablesToModify = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlsToModify, variablesToModify);

			XmlNode headerNode = (XmlNode)node.SelectSingleNode(rootNode.GridXpathSearchExpression);

			if (headerNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

			BaseGridNode gridNode = this.Parent as BaseGridNode;

			// The height is written only when the grid's ScrollHeight differs from "100%".
			if (gridNode.ScrollHeight != "100%")
			{
				SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);
			}

			headerNode.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");

			if (gridNode.ShouldGenerateDefaultAction())
			{
				SDLayoutHelper.SetProperty(headerNode, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
			}

			// Only SDT grids get a collection property on the header.
			if (gridNode.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(headerNode, "collection", gridNode.GetSDTCollection());
			}

			// Custom properties are rewritten with plain substring replacement, once per entry of
			// the variable map.
			XmlAttribute cpNode = headerNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

			if (cpNode != null)
			{
				string paramValue = cpNode.Value;

				foreach (KeyValuePair<string, string> item in variablesToModify)
				{
					paramValue = paramValue.Replace(item.Key, item.Value);
					// The custom properties value may hold variable names in raw form or
					// XML-escaped form, so both spellings are replaced. For example, &Name becomes
					// &amp;Name.
					paramValue = paramValue.Replace(item.Key.Replace("&", "&amp;"), item.Value.Replace("&", "&amp;"));
				}

				cpNode.Value = paramValue;
			}

			// modifiedNodes collects nodes already rewritten and is handed to the
			// auxiliary-variable and child transformations.
			modifiedNodes.Add(headerNode);

			this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

			//Apply Generic Transformation for children at runtime
			this.ApplyChildrenTransformations(node, rootNode, definitionNode, modifiedNodes, layoutRoot, s);

			// Runs last, renaming every controlName listed in the map and every onClickEvent bound
			// to a layout event.
			this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlsToModify, variablesToModify);
		}

		/// <summary>
		/// Same pipeline as GetGridLayout, but through ApplyDetailTransformations, which has no
		/// grid header handling.
		/// </summary>
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject layout = (KBObject)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRootNode =
					(LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;


			XmlNode node = (XmlNode)this.GetDynamicLayoutFormUserRegionRoot(layout, definitionRootNode, layoutRoot);
			this.ApplyDetailTransformations(node, definitionRootNode, layoutRoot, s);

			return node.OuterXml;
		}

		/// <summary>
		/// Detail form variant: there is no header lookup and no custom-property rewrite, so it
		/// does not depend on a grid parent. The second map filled here is what
		/// AddNamespaceToControlNamesAndEvents receives as its variable map.
		/// </summary>
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlsToModify = new Dictionary<string, string>();
			Dictionary<string, string> eventsToModify = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlsToModify, eventsToModify);
			LayoutDefinitionUIElementsNode definitionNode =
				rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			List<XmlNode> modifiedNodes = new List<XmlNode>();
			//Apply Generic Transformation for auxiliar variables at runtime
			this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			//Apply Generic Transformation for children at runtime
			this.ApplyChildrenTransformations(node, rootNode, definitionNode, modifiedNodes, layoutRoot, s);
			this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlsToModify, eventsToModify);
		}

		/// <summary>
		/// The XPath expressions start with "//", so they search the whole document that owns node,
		/// not just its subtree. A controlName equal to a map key gets the mapped value. An
		/// onClickEvent equal to a layout event name gets this node's event name for that event's
		/// MethodName.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{

			foreach (KeyValuePair<string, string> item in controlNameMap)
			{
				//Replace all the chidren
				foreach (XmlNode childNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", item.Key)))
					SDLayoutHelper.SetProperty(childNode, "controlName", item.Value);
			}

			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				//Replace all the childheren
				foreach (XmlNode childNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
					SDLayoutHelper.SetProperty(childNode, "onClickEvent", this.GetEventNameFromId(eventNode.MethodName));
			}
		}

		/// <summary>
		/// Searches only under node (".//"). Each data element bound to "&amp;Name" of an auxiliary
		/// variable is renamed to "&amp;" plus this node's name for that variable id, and the
		/// element is recorded in modifiedNodes.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable auxVariable in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode childNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", auxVariable.Name)))
				{
					childNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(auxVariable.Name);
					modifiedNodes.Add(childNode);
				}
			}
		}

		/// <summary>
		/// Each IDynamicLayoutContentNode child rewrites its own slot, in child order, with the
		/// shared modifiedNodes list.
		/// </summary>
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, global::Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (BaseDesignerNode layoutElement in this.Children.Where(n => (n is IDynamicLayoutContentNode)))
			{
				(layoutElement as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}

		/// <summary>
		/// ISDLayoutGenerator entry point, which always produces the detail form, whatever the
		/// parent is.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return this.GetDetailLayout(s, layoutRoot);
		}

		/// <summary>
		/// Two sources feed the map. Layout methods whose InternalId the parent also defines map
		/// the layout's event name to the parent's event name. Each dynamic method maps its layout
		/// event node's "Event" name to this node's event name. Dictionary.Add throws if two
		/// entries produce the same key.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> methodDictionary = new Dictionary<string, string>();

			IDictionary<string, MethodDefAttribute> layoutMethodDictionary = layoutRootNode.GetMethodDefinitionDictionary();
			IDictionary<string, MethodDefAttribute> masterMethodDictionary = this.Parent.GetMethodDefinitionDictionary();
			foreach (MethodDefAttribute layoutMethod in layoutMethodDictionary.Values)
			{
				if (masterMethodDictionary.ContainsKey(layoutMethod.InternalId))
				{
					methodDictionary.Add(layoutRootNode.GetEventNameFromId(layoutMethod.InternalId), this.Parent.GetEventNameFromId(layoutMethod.InternalId));
				}
			}

			foreach (MethodDefAttribute method in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(method.InternalId);
				methodDictionary.Add(eventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(method.InternalId));
			}

			return methodDictionary;
		}

		/// <summary>
		/// Fills caller-supplied maps and expects them empty, because the grid entry is added with
		/// Add. Order: the grid name first, then entries from content children, then auxiliary
		/// variables (the indexer overwrites earlier entries), and finally any other non-empty
		/// controlName found in the layout gets a prefix. For example, a layout control Button1
		/// under a node named Content1 outside a grid maps to Content1_Button1. Inside a grid, the
		/// grid's InternalName is the prefix instead.
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel sd = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode rootNode = (sd).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			//Add grid control name
			if (this.Parent is BaseGridNode)
				controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));

			LayoutDefinitionUIElementsNode rootDefinitionUIElementsNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (BaseDesignerNode layoutElement in this.Children.Where(n => (n is IDynamicLayoutContentNode)))
			{
				((layoutElement as IDynamicLayoutContentNode)).AddControlsToTransformationMap(rootDefinitionUIElementsNode, controlNameMap, variableNameMap);
			}

			//Add auxiliar variable names
			foreach (Variable auxVariable in GetAuxiliarVariables(rootNode))
			{
				// For example, an auxiliary variable Count maps "&Count" to "&" plus this node's
				// name for the id Count.
				variableNameMap["&" + auxVariable.Name] = "&" + this.GetVariableNameFromId(auxVariable.Name);
			}

			XmlDocument dynamicLayout = GetDynamicLayoutFrom(sd);
			foreach (XmlNode control in dynamicLayout.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				// Names already supplied by children or by the grid entry are kept and not
				// overwritten by the generic prefix.
				if (!controlNameMap.ContainsKey(control.Attributes["controlName"].Value))
				{
					controlNameMap[control.Attributes["controlName"].Value] = (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + control.Attributes["controlName"].Value;
				}
			}
		}

		/// <summary>
		/// Changing the layout is offered only outside a grid. Opening it is always offered.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(this.Parent is BaseGridNode))
				yield return new CommandChangeLayout();
			yield return new CommandOpenLayout();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return System.Linq.Enumerable.Empty<Type>();
		}

		/// <summary>
		/// Declares one method per layout event node, each named with a pattern that
		/// GetFinalGenerationEventNamePattern builds from the current control and variable maps.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methodDefinitions = new BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode layoutRootNode = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutRootNode.FormDesignerPart.RootElement;
			KBObject kbObject = layoutRootNode.FormDesignerPart.KBObject;
			XmlDocument layoutDoc = new XmlDocument();
			XmlElement elem = layoutDoc.CreateElement("detail");
			((SDPanel)kbObject).PatternPart.PanelElement.ToXml(elem, Jalnora.Packages.Patterns.Objects.SerializationFormat.User);
			layoutDoc.AppendChild(elem);
			Dictionary<string, string> controlsToModify = new Dictionary<string, string>();
			Dictionary<string, string> variablesToModify = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlsToModify, variablesToModify);
			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute method = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(controlsToModify, variablesToModify), false);
				methodDefinitions.Add(method);
			}
			return methodDefinitions;
		}

		/// <summary>
		/// Looks up the layout event with the method's InternalId and returns its user-defined
		/// source, rewritten for this node.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			LayoutDefinitionUIElementsNode definitionNode = this.GetLayoutDefinitionUIElements();

			LayoutDefinitionEventNode eventNode = (definitionNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(method.InternalId);

			string eventSource = eventNode.GetUserDefinedEventSource();

			return this.GetMappedSource(eventSource, definitionNode);
		}

		/// <summary>
		/// Same as GetMethod, but for a standard event source fetched by id from the layout root.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode definitionNode = this.GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)definitionNode.FormDesignerPart.RootElement;
			string eventSource = rootNode.GetStandardEventNameSourceFromId(eventId);

			return this.GetMappedSource(eventSource, definitionNode);
		}

		/// <summary>
		/// A null source is returned as null. Otherwise the control, variable and method maps are
		/// built fresh on every call, and three regex passes hand each match to a
		/// ControlMatchEvaluator over the matching map.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if (layoutSource == null)
				return null;

			string finalSource;

			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			Dictionary<string, string> controlsToModify = new Dictionary<string, string>();
			Dictionary<string, string> variablesToModify = new Dictionary<string, string>();

			this.GetControlsAndVariablesTransformationMap(controlsToModify, variablesToModify);

			Dictionary<string, string> eventsToModify = this.GetMethodNameTransformationMap(rootNode);

			finalSource = layoutSource;

			//Replace control Names
			finalSource = Regex.Replace(finalSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlsToModify).Evaluator);

			//Replace Variable Names
			finalSource = Regex.Replace(finalSource, @"(&" + @"[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variablesToModify).Evaluator);

			// Pass three: calls such as Do 'Refresh'. The captured group includes the quotes, and
			// the greedy .+ runs to the last quote it can reach.
			finalSource = Regex.Replace(finalSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(eventsToModify).Evaluator);
			finalSource = RemoveUnneededSlots(finalSource);

			return finalSource;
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
		/// Declares one variable per auxiliary variable of the layout. The doubled braces survive
		/// string.Format as literal braces, so a variable Count yields the pattern
		/// "{InternalName}_Count".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> variables = new List<VariableDefAttribute>();

			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			foreach (Variable variable in GetAuxiliarVariables(rootNode))
			{
				variables.Add(new VariableDefAttribute(variable.Name, VariableVisibilityType_Enum.EditVisibility, string.Format("{{InternalName}}_{0}", variable.Name), false));
			}
			return variables;
		}

		/// <summary>
		/// A lazy iterator. It yields a clone of each auxiliary variable in varPart under its own
		/// name, and, when BasedOnSDT is set, an SDT-typed variable under the id "SDTVariable"
		/// declared on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (Variable variable in GetAuxiliarVariables(
				(LayoutDefinitionRootNode)
				this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement))
			{
				yield return new FormVariable(variable.Clone(varPart), variable.Name);
			}

			//Generate also the standard SDT variable
			if (this.BasedOnSDT != null)
			{
				SDT sdt = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				Variable sdtVariable = new Variable(varPart);
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.INTERNAL));
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
		}

		/// <summary>
		/// Lists the layout panel's variables, leaving out standard ones and those named in the
		/// layout's LastGeneratedVariables. The argument must be a root node of the layout's
		/// designer, or the casts throw.
		/// </summary>
		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			BaseCollection<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();

			return ((SDPanel)((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Always accepts the value. A non-null layout reference triggers a resync built from that
		/// incoming value rather than from the stored property.
		/// </summary>
		public bool Validate(string propName, object value)
		{
			if (propName == "DynamicLayout" && value as KBObjectReference != null)
				this.OnDynamicLayoutChanged(value as KBObjectReference);
			return true;
		}

		public override int GetHelpPageId()
		{
			return 20896;
		}

		/// <summary>
		/// Only LayoutVariableNodes that are not bound to a layout slot may be deleted.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return (child is LayoutVariableNode && String.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName));
		}

		/// <summary>
		/// Resolves DynamicLayout to its designer root and returns the UI elements child. The root
		/// must be a LayoutDefinitionRootNode.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			return ((LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		#region Helper methods

		/// <summary>
		/// Serializes the panel's PatternPart.PanelElement in user format under a new "detail" root
		/// element. The argument must be an SDPanel.
		/// </summary>
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			SDPanel sdpanelLayout = layout as SDPanel;
			XmlDocument layoutDoc = new XmlDocument();
			XmlElement elem = (XmlElement)layoutDoc.CreateElement("detail");
			sdpanelLayout.PatternPart.PanelElement.ToXml(elem, Jalnora.Packages.Patterns.Objects.SerializationFormat.User);
			layoutDoc.AppendChild(elem);
			return layoutDoc;
		}

		/// <summary>
		/// Starts from the first layout element. A layout whose Platform and Orientation both equal
		/// the target, null included, is taken at once. Otherwise a layout qualifies when each
		/// attribute either matches or is missing on one side, and the last qualifying layout wins.
		/// For example, with target Platform A and Orientation Landscape, a layout with Platform A
		/// and no Orientation qualifies, while one with Platform B and Orientation Landscape does
		/// not. The user region is then selected inside the chosen layout.
		/// </summary>
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
			XmlNode layoutRootNode = (XmlNode)layoutRoot;
			string platform = layoutRootNode.Attributes["Platform"] != null ? layoutRootNode.Attributes["Platform"].Value : null;
			string orientation = layoutRootNode.Attributes["Orientation"] != null ? layoutRootNode.Attributes["Orientation"].Value : null;

			XmlDocument layoutDoc = GetDynamicLayoutFrom(layout);
			XmlNode bestMatch = (XmlNode)layoutDoc.SelectSingleNode("//layout");
			foreach (XmlNode currentNodes in layoutDoc.SelectNodes("//layout"))
			{
				string tmpPlatform = currentNodes.Attributes["Platform"] != null ? currentNodes.Attributes["Platform"].Value : null;
				string tmpOrientation = currentNodes.Attributes["Orientation"] != null ? currentNodes.Attributes["Orientation"].Value : null;

				if (tmpPlatform == platform && tmpOrientation == orientation)
				{
					bestMatch = currentNodes;
					break;
				}

				bool match = true;

				if (platform != null && tmpPlatform != null)
					match = match && tmpPlatform == platform;

				if (orientation != null && tmpOrientation != null)
					match = match && orientation == tmpOrientation;

				if (match)
				{
					bestMatch = currentNodes;
				}
			}

			return (XmlNode)bestMatch.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
		}

		#endregion Helper methods
	}
}
