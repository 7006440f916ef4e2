/*
 * Binds a region of a panel to a separate layout-definition panel named by DynamicLayout. It keeps
 * this node's slot children in step with that layout, and it produces the layout XML, events,
 * variables and method sources for generation. When the layout reference changes, Validate calls
 * OnDynamicLayoutChanged, which reads the layout's UI-element definitions, adds missing children,
 * drops children whose slot is gone and then reorders them. GetGridLayout and GetDetailLayout
 * serialize the layout panel, pick the layout matching the target platform and orientation, and
 * rename controls, variables and events through maps that GetControlsAndVariablesTransformationMap
 * rebuilds on every call. The data source for slot inference comes from a parent grid's properties
 * when there is one, otherwise from this node's BaseTrn, DataProvider or BasedOnSDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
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
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The class-level variable definition uses the id "SDTVariable", the same id GetVariables
	/// yields when BasedOnSDT is set and BasedOnSDTVariableName resolves, so the three must stay in
	/// agreement.
	/// </summary>
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator,
		INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		#region Caption

		/// <summary>
		/// Shows the referenced layout's name when one is set, for example "Content (ProductCard)"
		/// for a layout named ProductCard. It falls back to InternalName only when DynamicLayout is
		/// null.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (this.DynamicLayout != null)
					return "Content (" + this.DynamicLayout.GetName(this.FormDesignerPart.Model) + ")";
				return InternalName;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Most members dereference this reference without a null check: slot updates, layout
		/// generation, events and variables all need it set. Only InternalCaption tolerates a null
		/// value.
		/// </summary>
		[BaseDesignerNodeUIValidator()]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard)]
		[NodePropertyDefinition()]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { base.SetPropertyValue("DynamicLayout", value); }
		}

		/// <summary>
		/// IsVisibleProperty always hides this property. Its value is used only when the resolved
		/// data source is a Transaction or when no source is set.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { base.SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// BaseTrn, DataProvider and BasedOnSDT are shown only outside a LayoutGridNode parent.
		/// GetBaseKBObjectFromParent ignores all three whenever the parent is a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { base.SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { base.SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { base.SetPropertyValue("BasedOnSDT", value); }
		}

		#endregion
		#region IPropertyVisibleResolver Members

		/// <summary>
		/// Property names not listed here are visible by default. The three data-source properties
		/// are hidden under a LayoutGridNode parent, whose own properties supply the source
		/// instead.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
				case "DataProvider":
				case "BasedOnSDT":
					return !(this.Parent is LayoutGridNode);
				case "DefaultSource":
					return false;
				default:
					return true;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Public entry that resynchronizes the children with the layout currently stored in
		/// DynamicLayout.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			this.OnDynamicLayoutChanged(this.DynamicLayout);
		}

		/// <summary>
		/// The reference is taken as a parameter because Validate passes the incoming value, which
		/// may not be stored yet. The order matters: every kind of slot child must exist before
		/// ReorderContentNodes arranges them by the layout's definition order.
		/// </summary>
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			// Requires the referenced object to carry a FormDesignerPart whose root is a
			// LayoutDefinitionRootNode; any other object makes the chained access fail.
			LayoutDefinitionUIElementsNode layoutElements = (layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);
			ReorderContentNodes(layoutElements);
		}

		/// <summary>
		/// Takes every IDynamicLayoutContentNode child out and appends them again in the order of
		/// the layout's element definitions, matching a child's LayoutSlotName to a definition's
		/// InternalName. For example, with definitions A, B, C and children C, A, B, the result is
		/// A, B, C. Children that are not content nodes stay where they are, ahead of the re-added
		/// ones.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toAdd = new List<BaseDesignerNode>();
			// The matches are copied into a list first, because removing them from Children while
			// enumerating the same collection would break the enumeration.
			IEnumerator<BaseDesignerNode> children = Children.Where(n => n is IDynamicLayoutContentNode).GetEnumerator();
			while (children.MoveNext())
			{
				BaseDesignerNode node = children.Current;
				toAdd.Add(node);
			}
			Children.RemoveAll(toAdd);
			children = layoutElements.Children.GetEnumerator();

			while (children.MoveNext())
			{
				BaseDesignerNode node = children.Current;
                this.Children.Add(toAdd.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == node.InternalName));
			}
        }

		/// <summary>
		/// With no data source, the candidate list stays empty and all three significant attributes
		/// stay null. Variable slots are still created, just without anything to infer from.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAtts = new List<AbstractAttribute>();
			AbstractAttribute pkAtt = null;
			AbstractAttribute datt = null;
			AbstractAttribute iatt = null;
			KBObject dataProvider = GetBaseKBObjectFromParent();
			if (dataProvider != null)
			{
				candidateAtts = ObjectStructureHelper.GetStructureInference(dataProvider).GetCandidateAttributes();
				if (candidateAtts != null && candidateAtts.Count > 0)
				{
					// Significant attributes are looked up only when the source yields at least
					// one candidate.
					GetSignificantAttributes(candidateAtts, out pkAtt, out datt, out iatt);
				}
			}
			UpdateVariableContents(candidateAtts, layoutElements, pkAtt, datt, iatt);
			RemoveInvalidVariableNodes(layoutElements);
		}

		/// <summary>
		/// Adds a LayoutActionNode for each action definition that has no child with the same slot
		/// name yet, then removes action children whose slot no longer exists. Existing children
		/// are kept, so their edited properties survive a resync.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionActionNode> actionNodes = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
			IEnumerator<LayoutDefinitionActionNode> actionElementsEn = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().GetEnumerator();
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			while (actionElementsEn.MoveNext())
			{
				var actionDefinition = actionElementsEn.Current;
				// All(...) is true when no LayoutActionNode already owns this slot; the negation
				// skips definitions that are already covered.
				if (!this.Children.All(tv => !(tv is LayoutActionNode) || ((tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName)))
					continue;
				LayoutActionNode actionNode = new LayoutActionNode(this, FormDesignerPart);
				actionNode.LayoutSlotName = actionDefinition.InternalName;
				actionNode.InferPropertiesFromLayout(actionDefinition);
				AddNewChild(actionNode);
			}
			IEnumerator<LayoutActionNode> children = base.GetChildrenByType<LayoutActionNode>().GetEnumerator();
			while (children.MoveNext())
			{
				LayoutActionNode node = children.Current;
				if (!actionNodes.Where(v => v.InternalName == node.LayoutSlotName).IsEmpty())
					continue;
				nodesToRemove.Add(node);
			}
			Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Follows the same add-then-prune pattern as the action slots. A new textblock also takes
		/// the slot name as its candidate internal name.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionTextblockNode> txtNodes = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
			IEnumerator<LayoutDefinitionTextblockNode> txtElementsEn = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().GetEnumerator();
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			while (txtElementsEn.MoveNext())
			{
				var txtDef = txtElementsEn.Current;
				if (!this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName)))
					continue;
				TextBlockNode txtNode = new TextBlockNode(this, FormDesignerPart);
				txtNode.LayoutSlotName = txtDef.InternalName;
				txtNode.CandidateInternalName = txtDef.InternalName;
				AddNewChild(txtNode);
			}
			IEnumerator<TextBlockNode> children = base.GetChildrenByType<TextBlockNode>().GetEnumerator();
			while (children.MoveNext())
			{
				TextBlockNode txt = children.Current;
				if (!txtNodes.Where(v => v.InternalName == txt.LayoutSlotName).IsEmpty())
					continue;
				nodesToRemove.Add(txt);
			}
			Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// For each attributes definition, adds an AttributesNode and fills it with one child per
		/// attribute that ExtractAttributesToInclude selects. The kind of child depends on the
		/// source: an attribute reference, a variable based on the attribute, or an SDT field named
		/// after the attribute.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerator<LayoutDefinitionAttributesNode> attElementsEn = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().GetEnumerator();
			while (attElementsEn.MoveNext())
			{
				LayoutDefinitionAttributesNode attsNode = attElementsEn.Current;
				AttributesNode attributesNode = new AttributesNode(this, FormDesignerPart);
				attributesNode.CandidateInternalName = attsNode.InternalName;
				attributesNode.LayoutSlotName = attsNode.InternalName;
				AddNewChild(attributesNode);
				// The data source is resolved again for each definition; without one, the section
				// node is added empty.
				KBObject dataProvider = GetBaseKBObjectFromParent();
				if (dataProvider != null)
				{
					List<AbstractAttribute> candidateAtts = ObjectStructureHelper.GetStructureInference(dataProvider).GetCandidateAttributes();
					foreach (var att in ExtractAttributesToInclude(candidateAtts, attsNode))
					{
						// Computed per attribute from the same data source, so it is the same for
						// every attribute in the section.
						DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();
						switch (source)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								AttributeNode attNode = new AttributeNode(attributesNode, FormDesignerPart);
								attNode.CandidateInternalName = att.CandidateInternalName;
								attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
								attNode.Visible = att.VisibleDefault;
								attributesNode.AddNewChild(attNode);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								VariableNode varNode = new VariableNode(attributesNode, FormDesignerPart);
								varNode.CandidateInternalName = att.CandidateInternalName;
								varNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
								varNode.Visible = att.VisibleDefault;
								attributesNode.AddNewChild(varNode);
								break;
							case DynamicLayoutVariableSourceEnum.SDT:
								SDTVariableNode sdtNode = new SDTVariableNode(attributesNode, FormDesignerPart);
								sdtNode.CandidateInternalName = att.CandidateInternalName;
								sdtNode.Field = att.Name;
								sdtNode.Visible = att.VisibleDefault;
								attributesNode.AddNewChild(sdtNode);
								break;
						}
					}
				}
			}
			// Pruning runs after all additions, so only sections whose slot has vanished from the
			// layout are removed.
			RemoveInvalidAttributesNodes(layoutElements);
		}

		/// <summary>
		/// Removes the attribute nodes that are not present in the current content layout.
		/// </summary>
		/// <param name="layoutElements"></param>
		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// The OfType query is lazy and is re-evaluated for each child tested below.
			IEnumerable<LayoutDefinitionAttributesNode> attElements = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerator<AttributesNode> children = base.GetChildrenByType<AttributesNode>().GetEnumerator();
			while (children.MoveNext())
			{
				AttributesNode node = children.Current;
				if (!attElements.Where(v => v.InternalName == node.LayoutSlotName).IsEmpty())
					continue;
				nodesToRemove.Add(node);
			}
			Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Adds one ActionsNode per actions-section definition, using the definition's name for
		/// both the candidate internal name and the slot name.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerator<LayoutDefinitionActionsNode> actionsElementsEn = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>().GetEnumerator();
			while (actionsElementsEn.MoveNext())
			{
				var actionsNode = actionsElementsEn.Current;
				ActionsNode newActionsNode = new ActionsNode(this, FormDesignerPart);
				newActionsNode.CandidateInternalName = actionsNode.InternalName;
				newActionsNode.LayoutSlotName = actionsNode.InternalName;
				AddNewChild(newActionsNode);
			}
        }

		/// <summary>
		/// The section's import setting selects the attributes. All returns every candidate; Unused
		/// excludes attributes already referenced by a LayoutVariableNode child; None and unknown
		/// values return nothing. For example, with candidates A, B, C and a variable slot bound to
		/// B, Unused yields A and C. Variable slots are created before attribute sections in
		/// OnDynamicLayoutChanged, so Unused sees them.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> atts;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					atts = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					IBaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
					IEnumerator<LayoutVariableNode> layoutVarEn = GetChildrenByType<LayoutVariableNode>().GetEnumerator();
					while (layoutVarEn.MoveNext())
					{
						var varNode = layoutVarEn.Current;
						if(varNode.Attribute != null)
							usedAttsKeys.Add(varNode.Attribute.EntityKey);
						// A variable counts as using an attribute only when its BasedOn is of
						// attribute type, so a variable based on a domain does not exclude
						// anything.
						if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
							usedAttsKeys.Add(varNode.BasedOn.ObjKey);
					}
					// The used keys are fully collected before this lazy filter runs, so later
					// changes to the children do not change them.
					atts = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
					break;
				case AttributeImportInferenceEnum.None:
				default:
					atts = System.Linq.Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return atts;
		}

		/// <summary>
		/// Gets the kbobject that defines the behavior of the current layout and may contain the variables
		/// referenced by the slotes defined in the layout.
		/// </summary>
		/// <returns></returns>
		public KBObject GetBaseKBObjectFromParent()
		{
			// Under a grid parent, the grid's BaseTrn, DataProvider and GridSDT are tried in that
			// order and this node's own properties are ignored. Returns null when nothing is set.
			KBObject dataProvider = null;
			// first check if the parent is a grid and if so look for the BaseTrn/DataProvider/GridSDT property
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode gridNode = this.Parent as BaseGridNode;
				if (gridNode.BaseTrn != null)
					dataProvider = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				else if (gridNode.DataProvider != null)
					dataProvider = gridNode.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				else if (gridNode.GridSDT != null)
					dataProvider = gridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model);
			}
			//if not a grid, first step is checking the BaseTrn property of this node
			else if (BaseTrn != null)
			{
				dataProvider = BaseTrn.GetKBObject(this.FormDesignerPart.Model);
			}// second step is checking the DataProvider property
			else if (DataProvider != null)
			{
				dataProvider = DataProvider.GetKBObject(this.FormDesignerPart.Model);
			}//last step is checking the BasedOnSDT property
			else if (BasedOnSDT != null)
			{
				dataProvider = BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
			}
			return dataProvider;
		}

		/// <summary>
		/// A missing source maps to Transaction, so DefaultSource applies. Any object that is not a
		/// Transaction, DataProvider, SDT or Procedure raises SDPanelDesignerException with the
		/// object's name.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
			KBObject baseKB = GetBaseKBObjectFromParent();
			switch (baseKB)
			{
				case null:
					return Datasource_Enum.Transaction;
				case Transaction t:
					return Datasource_Enum.Transaction;
				case DataProvider dp:
					return Datasource_Enum.DataProvider;
				case SDT sdt:
					return Datasource_Enum.SDT;
				case Procedure p:
					return Datasource_Enum.Procedure;
				default:
					throw new Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKB.Name));
			}
		}

		/// <summary>
		/// Transaction keeps DefaultSource; DataProvider and Procedure force Variable; SDT forces
		/// SDT. The initial value covers any enum member the switch does not list.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum source = DefaultSource;
			switch (GetSelectedSource())
			{
				case Datasource_Enum.Transaction:
					source = DefaultSource;
					break;
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.Procedure:
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.SDT:
					source = DynamicLayoutVariableSourceEnum.SDT;
					break;
			}
			return source;
		}


		/// <summary>
		/// Get the Primary Key Attribute, the Description Attribute and the Image Attribute in that order if located.
		/// </summary>
		/// <param name="candidateAttributes"></param>
		/// <param name="pkAtt"></param>
		/// <param name="datt"></param>
		/// <param name="iatt"></param>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			// A primary-key attribute is picked only when exactly one candidate is a key, so a
			// composite key leaves pkAtt null. When several candidates qualify as description or
			// image attributes, the last one in the list wins.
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
		/// Removes the variable nodes whose slot is not present in the current content layout.
		/// </summary>
		/// <param name="layoutElements"></param>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Keeps a variable child only if some variable definition's InternalName equals its
			// LayoutSlotName; all others are collected and removed after the loop.
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionVariableNode> varElements = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();
			IEnumerator<LayoutVariableNode> children = base.GetChildrenByType<LayoutVariableNode>().GetEnumerator();
			while (children.MoveNext())
			{
				var node = children.Current;
				if (!varElements.Any(v => v.InternalName == node.LayoutSlotName))
					nodesToRemove.Add(node);
			}
			Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Creates a LayoutVariableNode for each variable definition that no child occupies yet.
		/// Each new node's Source and inferred properties come from the current data source and the
		/// significant attributes found by the caller.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			// The using block disposes the enumerator once the loop ends.
			using (IEnumerator<LayoutDefinitionVariableNode> varElementsEn = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
			{
				while (varElementsEn.MoveNext())
				{
					var varDefinition = varElementsEn.Current;
					if(this.Children.All(tv => !(tv is LayoutVariableNode) || ((tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName)))
					{
						LayoutVariableNode varNode = new LayoutVariableNode(this, FormDesignerPart);
						varNode.LayoutSlotName = varDefinition.InternalName;
						// Resolves the data source again for each new node through
						// GetSelectedSource, which throws on an unsupported source object.
						varNode.Source = GetLayoutVariableSourceFromDataSource();
						varNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
						AddNewChild(varNode);
					}
				}
			}
		}

		/// <summary>
		/// Serializes the layout panel, locates the user region for the platform and orientation
		/// given on layoutRoot, applies the grid rewrites to it and returns that region's XML.
		/// </summary>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject patternLayout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (patternLayout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode);
			XmlNode layoutSourceNode = GetDynamicLayoutFormUserRegionRoot(patternLayout, definitionRoot, layoutRoot);
			ApplyGridTransformations(layoutSourceNode, definitionRoot, layoutRoot, s);
			return layoutSourceNode.OuterXml;
		}

		/// <summary>
		/// Builds the name maps first, from the layout's original names. It then locates the grid
		/// element, throwing when the layout has none, and applies the grid-specific settings.
		/// Auxiliary variables and child slots follow, and global renaming of controls and events
		/// runs last.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			var modifiedNodes = new List<XmlNode>();
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (gridNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
			// Requires a BaseGridNode parent; the grid-specific settings below read its
			// properties.
			BaseGridNode gridDef = this.Parent as BaseGridNode;
			// No height property is written when the grid's scroll height is "100%".
			if (gridDef.ScrollHeight != "100%")
			{
				SDLayoutHelper.SetProperty(node, "height", gridDef.ScrollHeight);
			}
			gridNode.Attributes["controlName"].Value = gridDef.GetControlNameFromId("Grid");
			if (gridDef.ShouldGenerateDefaultAction())
			{
				SDLayoutHelper.SetProperty(gridNode, "defaultAction", gridDef.GetEventNameFromId("DefaultAction"));
			}
			if (gridDef.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(gridNode, "collection", gridDef.GetSDTCollection());
			}
			// The custom properties string can hold variable names both raw and XML-escaped. Each
			// is replaced in both forms, so "&Name" and "&amp;Name" are both renamed.
			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string innerXml = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (var variable in variableNameMap)
				{
					// For example, with key "&Qty" and value "&Card_Qty", both "&Qty" and
					// "&amp;Qty" in the string become their renamed forms.
					innerXml = innerXml.Replace(variable.Key, variable.Value);
					innerXml = innerXml.Replace(variable.Key.Replace("&", "&amp;"), variable.Value.Replace("&", "&amp;"));
				}
				gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = innerXml;
			}
			// Nodes collected here are passed on to the child transformations.
			modifiedNodes.Add(gridNode);
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// Same pipeline as GetGridLayout, using the detail rewrites, which need no grid parent.
		/// </summary>
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject detailLayout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode definitionRoot = (detailLayout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode);
			XmlNode layoutSourceNode = GetDynamicLayoutFormUserRegionRoot(detailLayout, definitionRoot, layoutRoot);
			ApplyDetailTransformations(layoutSourceNode, definitionRoot, layoutRoot, s);
			return layoutSourceNode.OuterXml;
		}

		/// <summary>
		/// Same steps as ApplyGridTransformations without the grid element handling: auxiliary
		/// variables, child slots, then global renaming.
		/// </summary>
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			var modifiedNodes = new List<XmlNode>();
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		/// <summary>
		/// Each "//" query searches the whole owning document from its root, not just the subtree
		/// of the node passed in. Every event's layout name is replaced with this node's event name
		/// for the same method.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (var control in controlNameMap)
			{
				foreach (XmlNode controlNode in node.SelectNodes(string.Format(@"//*[@controlName=""{0}""]", control.Key)))
				{
					SDLayoutHelper.SetProperty(controlNode, "controlName", control.Value);
				}
			}
			foreach (var eventDef in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode eventNode in node.SelectNodes(string.Format(@"//*[@onClickEvent=""{0}""]", eventDef.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(eventNode, "onClickEvent", this.GetEventNameFromId(eventDef.MethodName));
				}
			}
		}

		/// <summary>
		/// Within the region, rewrites data elements bound to each auxiliary variable "&amp;Name"
		/// so they use this node's generated name for that variable, and records each rewritten
		/// element.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable auxVariable in GetAuxiliarVariables(rootNode))
			{
				XmlNodeList nodeList = node.SelectNodes(String.Format(@".//data[@attribute=""&{0}""]", auxVariable.Name));
				foreach (XmlNode nodeEn in nodeList)
				{
					nodeEn.Attributes["attribute"].Value = "&" + GetVariableNameFromId(auxVariable.Name);
					modifiedNodes.Add(nodeEn);
				}
			}
		}

		/// <summary>
		/// Delegates each content slot's own rewrite to the child, which receives the region, the
		/// UI-element definitions and the list of nodes changed so far.
		/// </summary>
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (var layoutContentNode in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(layoutContentNode as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}

		/// <summary>
		/// This path always produces the detail layout; grid layouts come only through
		/// GetGridLayout.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return GetDetailLayout(s, layoutRoot);
		}

		/// <summary>
		/// Maps layout event names to generated ones from two sources. The first is
		/// layout-definition methods the parent also defines, mapped to the parent's event name.
		/// The second is this node's dynamic methods, keyed by the definition's "Event" event name.
		/// Dictionary.Add throws if the two sources produce the same key.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			var methodMapping = new Dictionary<string, string>();
			//Existent methods are included.
			IDictionary<string, MethodDefAttribute> patternMethodsDictionary = this.Parent.GetMethodDefinitionDictionary();
			foreach (var methodDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (patternMethodsDictionary.ContainsKey(methodDef.InternalId))
					methodMapping.Add(layoutRootNode.GetEventNameFromId(methodDef.InternalId), this.Parent.GetEventNameFromId(methodDef.InternalId));
			}
			//Native layout methods are included.
			foreach (var methodDef in GetDynamicMethods())
			{
				// Assumes every dynamic method id has a matching event node in the layout.
				var eventDef = layoutRootNode.GetLayoutDefinitionEventNode(methodDef.InternalId);
				methodMapping.Add(eventDef.GetEventNameFromId("Event"), this.GetEventNameFromId(methodDef.InternalId));
			}
			return methodMapping;
		}

		/// <summary>
		/// Fills the caller's maps in a fixed order: the grid control, then entries contributed by
		/// each content child, then auxiliary variables, then every remaining non-empty control
		/// name in the serialized layout. Children's entries take precedence over the default
		/// prefix because of the ContainsKey check. The auxiliary-variable indexer overwrites any
		/// earlier entry for the same key.
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel patLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
			LayoutDefinitionRootNode patLayoutRoot = (patLayout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode);
			if (this.Parent is BaseGridNode)
			{
				// Uses Add, so the maps passed in must not already hold the layout's grid name.
				controlNameMap.Add(patLayoutRoot.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}
			var uiElements = patLayoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
			IEnumerator<BaseDesignerNode> children = Children.Where(n => n is IDynamicLayoutContentNode).GetEnumerator();
			while (children.MoveNext())
			{
				BaseDesignerNode node = children.Current;
				(node as IDynamicLayoutContentNode).AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap);
			}
			foreach (Variable auxVariable in GetAuxiliarVariables(patLayoutRoot))
			{
				variableNameMap["&" + auxVariable.Name] = "&" + this.GetVariableNameFromId(auxVariable.Name);
			}
			foreach (XmlNode currentNode in LayoutContentNode.GetDynamicLayoutFrom(patLayout).SelectNodes(@"//*[@controlName][@controlName!=""""]"))
			{
				if (!controlNameMap.ContainsKey(currentNode.Attributes["controlName"].Value))
				{
					// The prefix is the grid's internal name under a grid, otherwise this node's
					// internal name. For example, control "Title" becomes "Content1_Title" in node
					// Content1, or "Grid1_Title" under grid Grid1.
					controlNameMap[currentNode.Attributes["controlName"].Value] = (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + currentNode.Attributes["controlName"].Value;
				}
			}
		}

		/// <summary>
		/// Builds a new document with a "detail" root and serializes the panel's pattern element
		/// into it in export format. The argument is expected to be an SDPanel.
		/// </summary>
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			SDPanel detailPattern = layout as SDPanel;
			XmlDocument detailDoc = new XmlDocument();
			XmlElement detailRoot = detailDoc.CreateElement("detail");
			detailPattern.PatternPart.PanelElement.ToXml(detailRoot, Jalnora.Packages.Patterns.Objects.SerializationFormat.Export);
			detailDoc.AppendChild(detailRoot);
			return detailDoc;
		}

		/// <summary>
		/// Starts from the first layout element and scans all of them. Each one that matches
		/// replaces the choice, so the last match wins. For example, with target Platform "Phone"
		/// and no Orientation, layouts (Tablet), (Phone, Portrait) and (Phone, Landscape) yield the
		/// Landscape one. The user region is then selected from the chosen layout.
		/// </summary>
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, LayoutDefinitionRootNode definitionRoot, XmlNode layoutRoot)
		{
			string platForm = layoutRoot.Attributes["Platform"]?.Value;
			string oriField = layoutRoot.Attributes["Orientation"]?.Value;
			XmlDocument layoutDoc = GetDynamicLayoutFrom(layout);
			XmlNode layoutNode = layoutDoc.SelectSingleNode("//layout");
			foreach (XmlNode layoutSourceNodeEn in layoutDoc.SelectNodes("//layout"))
			{
				string plt = layoutSourceNodeEn.Attributes["Platform"]?.Value;
				string ori = layoutSourceNodeEn.Attributes["Orientation"]?.Value;
				bool matches = true;
				// An attribute missing on either side does not constrain the match.
				if (platForm != null && plt != null)
					matches = plt == platForm;
				if (oriField != null && ori != null)
					matches = matches && oriField == ori;
				if (matches)
					layoutNode = layoutSourceNodeEn;
			}
			return layoutNode.SelectSingleNode(definitionRoot.UserRegionXpathSearchExpression);
		}

		/// <summary>
		/// Get what variable to use from parent.
		/// </summary>
		/// <param name="layoutRootNode"></param>
		/// <returns></returns>
		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			// Returns the layout panel's own variables, skipping those its pattern generated last
			// time and the standard ones. The argument must be both a BaseDesignerRootNode and a
			// BaseDesignerNode.
			IEnumerable<string> layoutGeneratedVariables = (layoutRootNode as BaseDesignerRootNode).LastGeneratedVariables();
			return (((layoutRootNode as BaseDesignerNode).FormDesignerPart.KBObject as SDPanel)).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		public bool Validate(string propName, object value)
		{
			// Always accepts the value; a DynamicLayout change resynchronizes the children as a
			// side effect, using the incoming reference.
			if (propName == "DynamicLayout")
			{
				if (value is KBObjectReference layoutRef)
					OnDynamicLayoutChanged(layoutRef);
			}
			return true;
		}

		public override int GetHelpPageId()
		{
            return 20896;
        }

		#endregion
		#region IGetCommands Members

		/// <summary>
		/// Yields exactly one command: opening the layout under a grid parent, otherwise changing
		/// it.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.Parent is BaseGridNode)
				yield return new CommandOpenLayout();
			else
				yield return new CommandChangeLayout();
		}

		/// <summary>
		/// No child types are offered, so children come only from synchronizing with the layout.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return System.Linq.Enumerable.Empty<Type>();
		}

		#endregion

		#region IDynamicMethodsGenerator Members

		/// <summary>
		/// Yields one method definition per event node of the layout. Each event name pattern is
		/// resolved through freshly built control and variable maps.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methodDefinitions = new BaseCollection<MethodDefAttribute>();
			LayoutDefinitionUIElementsNode elementNode = GetLayoutDefinitionUIElements();
			var elements = (LayoutDefinitionRootNode)elementNode.FormDesignerPart.RootElement;
			KBObject obj = elementNode.FormDesignerPart.KBObject;
			XmlDocument doc = new XmlDocument();
			var detailRoot = doc.CreateElement("detail");
			(obj as SDPanel).PatternPart.PanelElement.ToXml(detailRoot, Jalnora.Packages.Patterns.Objects.SerializationFormat.Export);
			doc.AppendChild(detailRoot);

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			foreach (var methodNode in elements.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute methodDef = new MethodDefAttribute(methodNode.MethodName, methodNode.MethodType, methodNode.MethodVisibilityTypeEnum, methodNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
				methodDefinitions.Add(methodDef);

			}
			return methodDefinitions;
		}

		/// <summary>
		/// Looks up the layout's event node by the method's internal id and maps its user-written
		/// source onto this node's names.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string id = method.InternalId;
			var layoutElementsRoot = GetLayoutDefinitionUIElements();
			// The UI-elements node's parent is taken as the layout's root node.
			LayoutDefinitionRootNode rootNode = (layoutElementsRoot.Parent as LayoutDefinitionRootNode);
			LayoutDefinitionEventNode eventNode = (rootNode.GetLayoutDefinitionEventNode(id));

			return GetMappedSource(eventNode.GetUserDefinedEventSource(), layoutElementsRoot);
		}

		/// <summary>
		/// Same mapping as GetMethod, applied to the layout's standard source for the given event
		/// id.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			var layoutElementsRoot = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (layoutElementsRoot.FormDesignerPart.RootElement as LayoutDefinitionRootNode);
			return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutElementsRoot);
		}

		/// <summary>
		/// Returns null for a null source. Otherwise it makes three regex passes, each handing
		/// matches to a ControlMatchEvaluator over one map. The first covers word tokens between
		/// non-word characters, the second "&amp;"-prefixed variable names, and the third quoted
		/// targets of Do calls such as Do 'Refresh', where the captured group keeps the quotes.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			LayoutDefinitionRootNode rootNode;
			if (layoutSource == null)
				return null;
			rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
			Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(rootNode);
			string ret = Regex.Replace(layoutSource, @"\W(\w+)\W", new MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
			ret = Regex.Replace(ret, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
			ret = Regex.Replace(ret, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodNameMap).Evaluator));
			ret = RemoveUnneededSlots(ret);
			return ret;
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

		#endregion
		#region IDynamicVariablesGenerator Members

		/// <summary>
		/// Declares one internal variable per auxiliary layout variable, using the name pattern
		/// "{InternalName}_" followed by the variable's name, such as "{InternalName}_Count".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> variableDefinitions = new List<VariableDefAttribute>();
			var patternNode = this.DynamicLayout.GetKBObject(FormDesignerPart.Model);
			var rootNode = (LayoutDefinitionRootNode)patternNode.Parts.Get<FormDesignerPart>().RootElement;
			foreach (var var in GetAuxiliarVariables(rootNode))
			{
				variableDefinitions.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Internal, String.Format(@"{{InternalName}}_{0}", var.Name), false));

			}
			return variableDefinitions;
		}

		#endregion
		#region IVariablesGenerator Members

		/// <summary>
		/// A lazy iterator that clones each auxiliary layout variable into varPart under its
		/// original name, the same id GetDynamicVariables declares. When BasedOnSDT is set, it also
		/// yields a variable typed by that SDT under the id "SDTVariable".
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var rootNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable auxVariable in GetAuxiliarVariables(rootNode))
			{
				yield return new FormVariable(auxVariable.Clone(varPart), auxVariable.Name);
			}
			if (this.BasedOnSDT != null)
			{
				var varNode = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				Variable v = new Variable(varPart);
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(varNode, Genexus.Common.eDBType.GX_SDT));
				yield return new FormVariable(v, "SDTVariable");
			}
		}

		/// <summary>
		/// Resolves the generated name of the variable declared by the class-level "SDTVariable"
		/// definition.
		/// </summary>
		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}


		#endregion
		#region ICanDeleteNode Members

		/// <summary>
		/// Only variable children without a layout slot may be deleted; slot-bound children are
		/// owned by the layout synchronization.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		#endregion

		/// <summary>
		/// Resolves the layout's UI-element definitions through the same chain as
		/// OnDynamicLayoutChanged, so it needs DynamicLayout set to a layout-definition panel.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
		}
	}
}
