/*
 * Keeps a designer node's children in step with a referenced SD panel that acts as a reusable
 * layout, and turns that panel's XML and event code into output for the host panel. When the
 * DynamicLayout reference changes, Validate calls OnDynamicLayoutChanged. That method reads the
 * layout's UI element definitions, adds or removes variable, action, text block, attributes and
 * actions child nodes slot by slot, and then puts them in the layout's order. At generation time,
 * GetDetailLayout or GetGridLayout serializes the layout panel and picks the layout block for the
 * target platform and orientation. They then rewrite control, variable and event names into this
 * node's namespace, using maps built by GetControlsAndVariablesTransformationMap. Event source
 * code goes through the same maps in GetMappedSource, and nearly every step resolves the layout
 * again through DynamicLayout, so they all expect it to be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Source;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares a public variable whose id is "SDTVariable" and whose generated name is the node's
	/// internal name plus "_SDT". GetVariables yields a variable under this same id when BasedOnSDT
	/// is set, and BasedOnSDTVariableName resolves it. The node definition marks the children set
	/// as managed by the node itself, which matches GetSupportChildsTypes offering no user-addable
	/// child types.
	/// </summary>
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		/// <summary>
		/// The caption shows the referenced layout panel's name, for example "Content (MyLayout)".
		/// It falls back to the plain internal name while no layout is chosen.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (this.DynamicLayout != null)
				{
					return "Content (" + this.DynamicLayout.GetName(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model) + ")";
				}
				return base.InternalName;
			}
		}

		/// <summary>
		/// Holds the referenced SD panel that supplies the layout. The property-bag key
		/// "DynamicLayout" must stay equal to the name Validate checks, or changing the reference
		/// will no longer rebuild the children.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.ReferenceReadWrite)]
		[BaseDesignerNodeUIValidator]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { SetPropertyValue("DynamicLayout", value); }
		}

		/// <summary>
		/// Variable source used when the base object yields no specific source (none set, or a
		/// transaction). IsVisibleProperty always hides it from the property grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		/// <summary>
		/// One of three alternative base objects for inferring attributes.
		/// GetBaseKBObjectFromParent reads BaseTrn first, then DataProvider, then BasedOnSDT, so
		/// when several are set only the first non-null one counts.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Property names are compared as literal strings, so they must match the keys used in the
		/// property getters above. For example, "BaseTrn" is hidden when the parent is a
		/// LayoutGridNode and shown otherwise.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "DefaultSource")
			{
				return false;
			}

			if (propertyName == "BaseTrn" || propertyName == "DataProvider" || propertyName == "BasedOnSDT")
			{
				return !(this.Parent is LayoutGridNode);
			}

			return true;
		}

		/// <summary>
		/// Public entry that rebuilds the children from the current DynamicLayout value.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			this.OnDynamicLayoutChanged(this.DynamicLayout);
		}

		/// <summary>
		/// Rebuilds every slot-bound child from the layout's UI element definitions. The order
		/// matters. Variable slots are filled before the attributes sections, so the "Unused"
		/// import inference in ExtractAttributesToInclude already sees attributes bound to variable
		/// slots and skips them. Reordering runs last so it also covers nodes added by the earlier
		/// steps.
		/// </summary>
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
		{
			// Follows the reference to the layout panel, takes its form designer root as a
			// LayoutDefinitionRootNode, and picks its UI elements child.
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

			//Add variable slots
			this.UpdateVariableSlotsInLayout(layoutElements);

			//Add actions and texts
			this.UpdateActionSlotsInLayout(layoutElements);
			// Text block slots follow the same add-missing, drop-orphaned pattern as action slots.
			this.UpdateTextblockSlotsInLayout(layoutElements);

			//Add attributes
			this.UpdateAttributesSectionsInLayout(layoutElements);

			//Add actions sections
			this.UpdateActionsSectionsInLayout(layoutElements);

			// reorder
			this.ReorderContentNodes(layoutElements);
		}

		/// <summary>
		/// Takes every IDynamicLayoutContentNode child out and re-adds them in the order of the
		/// layout's element definitions, matching each definition's InternalName to a node's
		/// LayoutSlotName. Children that are not content nodes stay in front. For example, with
		/// layout elements [Title, Save] and children [SaveAction, TitleText], the result is
		/// [TitleText, SaveAction].
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToSort = new List<BaseDesignerNode>();
			// The matches are copied into a separate list before removal, so Children is not
			// modified while it is being enumerated.
			foreach (BaseDesignerNode n in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				nodesToSort.Add(n);
			}
			this.Children.RemoveAll(nodesToSort);

			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				this.Children.Add(nodesToSort.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
			}
		}

		/// <summary>
		/// Infers candidate attributes from the base object's structure, then picks the primary
		/// key, description and image attributes among them. It creates a variable node for each
		/// variable slot not yet filled and removes variable nodes whose slot no longer exists in
		/// the layout.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAtts = new List<AbstractAttribute>();
			AbstractAttribute pkAtt = null, datt = null, iatt = null;

			// With no base object, the list stays empty and the three significant attributes stay
			// null, so new variable nodes get no attribute-based inference.
			Jalnora.Architecture.Common.Objects.KBObject kbObj = this.GetBaseKBObjectFromParent();
			if (kbObj != null)
			{
				candidateAtts = ObjectStructureHelper.GetStructureInference(kbObj).GetCandidateAttributes();
			}

			if (candidateAtts != null && candidateAtts.Count > 0)
			{
				GetSignificantAttributes(candidateAtts, out pkAtt, out datt, out iatt);
			}


			UpdateVariableContents(candidateAtts, layoutElements, pkAtt, datt, iatt);

			this.RemoveInvalidVariableNodes(layoutElements);
		}

		/// <summary>
		/// Adds an action node for each action slot in the layout that has no node yet, and removes
		/// action nodes whose slot has vanished. Existing nodes with a matching slot are left
		/// untouched, so their user-edited properties survive a layout refresh.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			// This query is lazy and is re-evaluated by every Count call in the removal loop
			// below.
			IEnumerable<LayoutDefinitionActionNode> layoutElementsActions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// A slot counts as filled only when some LayoutActionNode child already carries
				// its name. Children of any other type are ignored by the All test.
				if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
				{
					LayoutActionNode action = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
					action.LayoutSlotName = actionDefinition.InternalName;
					action.InferPropertiesFromLayout(actionDefinition);

					AddNewChild(action);
				}
			}

			// Removals are collected first and applied after the loop, because Children cannot
			// change during its own enumeration.
			foreach (LayoutActionNode var in this.GetChildrenByType<LayoutActionNode>())
			{
				if (layoutElementsActions.Count(v => v.InternalName == var.LayoutSlotName) == 0)
				{
					nodesToRemove.Add(var);
				}
			}
			this.Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Same synchronization as the action slots, but for text blocks. The new node's candidate
		/// internal name and slot name are both the definition's name.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> layoutElementsTexts = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);

			foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
				{
					TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);

					txt.CandidateInternalName = txtDef.InternalName;
					txt.LayoutSlotName = txtDef.InternalName;

					this.AddNewChild(txt);
				}
			}

			foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
			{
				if (layoutElementsTexts.Count(v => v.InternalName == txt.LayoutSlotName) == 0)
				{
					nodesToRemove.Add(txt);
				}
			}
			this.Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// For each attributes definition in the layout, this adds an AttributesNode and fills it
		/// with one child per attribute chosen by ExtractAttributesToInclude. The child's kind
		/// follows the variable source: an AttributeNode, a VariableNode based on the attribute, or
		/// an SDTVariableNode bound to the field of the same name. Sections whose definition is
		/// gone are removed at the end.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			DynamicLayoutVariableSourceEnum layoutVariableSource;

			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{

				AttributesNode attsInLayout = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);
				attsInLayout.CandidateInternalName = attsNodes.InternalName;
				attsInLayout.LayoutSlotName = attsNodes.InternalName;

				this.AddNewChild(attsInLayout);

				// The base object is looked up again for each section. When it is null, the
				// section is added but stays empty.
				Jalnora.Architecture.Common.Objects.KBObject queryableObj = this.GetBaseKBObjectFromParent();
				if (queryableObj != null)
				{
					List<AbstractAttribute> candidateAtts = ObjectStructureHelper.GetStructureInference(queryableObj).GetCandidateAttributes();
					IEnumerator<AbstractAttribute> attsToInclude = this.ExtractAttributesToInclude(candidateAtts, attsNodes).GetEnumerator();
                    while (attsToInclude.MoveNext())
                    {
                        AbstractAttribute att = attsToInclude.Current;
                        AttributeNode att1 = null;
                        VariableNode var = null;
                        SDTVariableNode sdtVar = null;

                        // The source is worked out per attribute from the current base object. For
                        // example, a DataProvider base gives Attributes, which maps to Variable,
                        // so a VariableNode based on the attribute is created.
                        layoutVariableSource = this.GetLayoutVariableSourceFromDataSource();
                        switch (layoutVariableSource)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                att1 = new AttributeNode(attsInLayout, (FormDesignerPart)this.FormDesignerPart);
                                att1.CandidateInternalName = att.CandidateInternalName;
                                att1.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                att1.Visible = att.VisibleDefault;

                                attsInLayout.AddNewChild(att1);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                var = new VariableNode(attsInLayout, (FormDesignerPart)this.FormDesignerPart);
                                var.CandidateInternalName = att.CandidateInternalName;
                                var.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                var.Visible = att.VisibleDefault;

                                attsInLayout.AddNewChild(var);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                sdtVar = new SDTVariableNode(attsInLayout, (FormDesignerPart)this.FormDesignerPart);
                                sdtVar.CandidateInternalName = att.CandidateInternalName;
                                sdtVar.Field = att.Name;
                                sdtVar.Visible = att.VisibleDefault;

                                attsInLayout.AddNewChild(sdtVar);
                                break;
                        }
                    }
				}
			}
			this.RemoveInvalidAttributesNodes(layoutElements);
		}

		/// <summary>
		/// Drops AttributesNode children whose LayoutSlotName matches no attributes definition in
		/// the layout any more.
		/// </summary>
		private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionAttributesNode> layoutElementsAttributes = layoutElements.Children.Where(v => v is LayoutDefinitionAttributesNode).Select(v => v as LayoutDefinitionAttributesNode);
			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();

			foreach (AttributesNode atts in this.GetChildrenByType<AttributesNode>())
			{
				if (layoutElementsAttributes.Count(v => v.InternalName == atts.LayoutSlotName) == 0)
				{
					nodesToRemove.Add(atts);
				}
			}

			this.Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Adds one ActionsNode per actions definition. Its candidate internal name and slot name
		/// are both the definition's name.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode var in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode act = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
				act.CandidateInternalName = var.InternalName;
				act.LayoutSlotName = var.InternalName;

				this.AddNewChild(act);
			}
		}

		/// <summary>
		/// Chooses which candidate attributes an attributes section imports, based on the
		/// definition's inference setting. All takes every candidate. None, or any unlisted value,
		/// takes nothing. Unused takes candidates whose key no existing LayoutVariableNode
		/// references, whether through its Attribute or through a BasedOn of type Attribute. For
		/// example, with candidates A, B and C and a variable slot bound to B, only A and C are
		/// imported.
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
					{
						ICollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
						foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
						{
							if (var.Attribute != null)
								usedAttsKeys.Add(var.Attribute.EntityKey);

							if (var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.Attribute)
								usedAttsKeys.Add(var.BasedOn.ObjKey);
						}
						// The Where is lazy, but the caller enumerates it at once, while
						// usedAttsKeys is still in scope and unchanged.
						atts = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
						break;
					}
				case AttributeImportInferenceEnum.None:
				default:
					atts = Enumerable.Empty<AbstractAttribute>();
					break;
			}

			return atts;
		}

		/// <summary>
		/// Resolves the object that attribute inference is based on. Under a BaseGridNode parent,
		/// only the grid's BaseTrn, DataProvider and GridSDT are read, in that order, and this
		/// node's own three properties are ignored. Otherwise this node's BaseTrn, DataProvider and
		/// BasedOnSDT are tried in the same order. Returns null when none is set.
		/// </summary>
		public Jalnora.Architecture.Common.Objects.KBObject GetBaseKBObjectFromParent()
		{
            if (this.Parent is BaseGridNode parent)
            {
                if (parent.BaseTrn != null)
                    return (Jalnora.Architecture.Common.Objects.KBObject) parent.BaseTrn.GetKBObject(this.FormDesignerPart.Model);

                if (parent.DataProvider != null)
                    return (Jalnora.Architecture.Common.Objects.KBObject) parent.DataProvider.GetKBObject(this.FormDesignerPart.Model);

                if (parent.GridSDT != null)
                    return (Jalnora.Architecture.Common.Objects.KBObject) parent.GridSDT.GetKBObject(this.FormDesignerPart.Model);

                return null;
            }

            if (this.BaseTrn != null)
                return (Jalnora.Architecture.Common.Objects.KBObject) this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);

            if (this.DataProvider != null)
                return (Jalnora.Architecture.Common.Objects.KBObject) this.DataProvider.GetKBObject(this.FormDesignerPart.Model);

            if (this.BasedOnSDT != null)
                return (Jalnora.Architecture.Common.Objects.KBObject) this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);

            return null;
		}

		/// <summary>
		/// Classifies the base object. No object or a Transaction gives None, DataProvider gives
		/// Attributes, SDT gives SDT, and Procedure gives Variables. Any other object type throws
		/// an SDPanelDesignerException naming the object.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
			Jalnora.Architecture.Common.Objects.KBObject baseObj = this.GetBaseKBObjectFromParent();

			if (baseObj == null || baseObj is Transaction)
            {
                return Datasource_Enum.None;
            }

            if (baseObj is DataProvider)
			    return Datasource_Enum.Attributes;

            if (baseObj is SDT)
            {
                return Datasource_Enum.SDT;
            }

            if (baseObj is Procedure)
                return Datasource_Enum.Variables;

            throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseObj.Name));
        }

        /// <summary>
        /// Removes variable nodes whose LayoutSlotName is not the InternalName of any variable
        /// definition in the layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			IEnumerable<LayoutDefinitionVariableNode> layoutElementsVars = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);

			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
			{
				if (layoutElementsVars.Count(v => v.InternalName == var.LayoutSlotName) == 0)
				{
					nodesToRemove.Add(var);
				}
			}

			this.Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Creates a LayoutVariableNode for each variable slot that has no node yet. It sets the
		/// node's source from the data source before InferPropertiesFromDatasource runs, so
		/// inference can rely on that source.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode var = new LayoutVariableNode(this, base.FormDesignerPart);
					var.LayoutSlotName = varDefinition.InternalName;
					var.Source = this.GetLayoutVariableSourceFromDataSource();

					var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);

					this.AddNewChild(var);
				}
			}
		}

		/// <summary>
		/// Turns the selected data source into the variable source. None, and any value not listed,
		/// fall back to DefaultSource. SDT maps to SDT. Both Attributes and Variables map to
		/// Variable. For example, a Procedure base gives Variables, which maps to Variable.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum source;
			Datasource_Enum selSource = this.GetSelectedSource();

			switch (selSource)
			{
                case Datasource_Enum.None:
				    source = DefaultSource;
				    break;
				case Datasource_Enum.SDT:
					source = DynamicLayoutVariableSourceEnum.SDT;
					break;
				case Datasource_Enum.Attributes:
				case Datasource_Enum.Variables:
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				default:
					source = DefaultSource;
					break;
			}

			return source;
		}

		/// <summary>
		/// Picks the primary key attribute only when exactly one candidate is a primary key. With a
		/// composite key of two attributes, pkAtt stays null. For description and image attributes
		/// the last match in list order wins: if C and then D are both description attributes, datt
		/// ends as D.
		/// </summary>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;

			if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
			{
				pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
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
		/// Builds the XML for the layout when it is used inside a grid. It loads the layout panel,
		/// selects the user region matching the target platform and orientation, applies the
		/// grid-specific rewrites, and returns the region's outer XML.
		/// </summary>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			Jalnora.Architecture.Common.Objects.KBObject model = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutNodeRoot = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>)model.Parts).Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			XmlNode node = GetDynamicLayoutFormUserRegionRoot(model, layoutNodeRoot, layoutRoot);
			ApplyGridTransformations(node, layoutNodeRoot, layoutRoot, s);

			return node.OuterXml;
		}

		/// <summary>
		/// Rewrites a copy of the layout region for use as this grid's content. It locates the grid
		/// header by the root's XPath, throwing when the layout has no grid. It renames the header
		/// to the parent grid's control name, copies the scroll height (unless "100%"), the default
		/// action and, for SDT grids, the collection, and renames variables inside the custom
		/// properties string. Auxiliary variables, child slots and the remaining names are then
		/// rewritten in that order.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap, variableNameMap;
			List<XmlNode> modifiedNodes = new List<XmlNode>();

			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			XmlNode headerNode = (XmlNode)node.SelectSingleNode(rootNode.GridXpathSearchExpression);

			if (headerNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

			// This method expects the parent to be a BaseGridNode. Its grid settings are copied
			// onto the header.
			BaseGridNode node1 = this.Parent as BaseGridNode;

			headerNode.Attributes["controlName"].Value = node1.GetControlNameFromId("Grid");
			if (node1.ScrollHeight != "100%")
				node.SetProperty("height", node1.ScrollHeight);
			if (node1.ShouldGenerateDefaultAction())
				headerNode.SetProperty("defaultAction", node1.GetEventNameFromId("DefaultAction"));

			if (node1.GridType == GridType_Enum.SDTGrid)
				headerNode.SetProperty("collection", node1.GetSDTCollection());

			// Building list of nodes to modify
			modifiedNodes.Add(headerNode);

			if (headerNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string events = headerNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (var variableMapping in variableNameMap)
				{
					// The custom properties string may hold variable names both raw and
					// XML-escaped, so each mapping is applied twice: once as "&name" and once as
					// "&amp;name".
					events = events.Replace(variableMapping.Key, variableMapping.Value);
					events = events.Replace(variableMapping.Key.Replace("&", "&amp;"), variableMapping.Value.Replace("&", "&amp;"));
				}

				headerNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = events;
			}


			// Namespacing runs after the child transformations, so those work on the XML before
			// controlName and onClickEvent attributes are rewritten.
			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}


		/// <summary>
		/// Same pipeline as GetGridLayout, but without the grid header rewrites. GetLayout
		/// delegates here.
		/// </summary>
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			Jalnora.Architecture.Common.Objects.KBObject model = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutNodeRoot = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>)model.Parts).Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			XmlNode node = GetDynamicLayoutFormUserRegionRoot(model, layoutNodeRoot, layoutRoot);
			this.ApplyDetailTransformations(node, layoutNodeRoot, layoutRoot, s);

			return node.OuterXml;
		}

		/// <summary>
		/// Builds the name maps, then applies the auxiliary-variable, child and namespacing
		/// rewrites to the detail region, in the same order as the grid version.
		/// </summary>
		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlNameMap, variableNameMap;
			LayoutDefinitionUIElementsNode layoutNode;
			List<XmlNode> modifiedNodes;

			controlNameMap = new Dictionary<string, string>();
			variableNameMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			modifiedNodes = new List<XmlNode>();

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
		}

		#region Transformations

		/// <summary>
		/// Rewrites each mapped controlName, then each onClickEvent that names a layout event, to
		/// this node's generated event name. The leading // in each XPath makes the search cover
		/// the whole owning document, not only the subtree under node.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			foreach (var kvp in controlNameMap)
			{
				foreach (XmlNode n in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", kvp.Key)))
				{
                    n.SetProperty("controlName", kvp.Value);
				}
			}

			foreach (var layoutEventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", layoutEventNode.GetLayoutEventName())))
				{
                    eventNode.SetProperty("onClickEvent", this.GetEventNameFromId(layoutEventNode.MethodName));
				}
			}
		}

		/// <summary>
		/// Renames references to auxiliary variables in data elements. For example, a data
		/// attribute "&amp;Count" becomes "&amp;" plus the generated name for "Count". Each changed
		/// node is recorded in modifiedNodes.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (Variable var in GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode n in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", var.Name)))
				{
					n.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(var.Name);
					modifiedNodes.Add(n);
				}
			}
		}

		/// <summary>
		/// Delegates each slot's rewrite to its content node, passing the shared modifiedNodes list
		/// so later steps can see what was already touched.
		/// </summary>
		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			foreach (var item in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				(item as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
			}
		}
		#endregion

		/// <summary>
		/// The layout contract always produces the detail form.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return this.GetDetailLayout(s, layoutRoot);
		}

		#region Private methods

		/// <summary>
		/// Serializes the panel's pattern element into a new document whose root element is
		/// "detail". Every caller of this method gets a fresh copy, so its edits never touch the
		/// panel itself.
		/// </summary>
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			var panel = layout as GarmeLin.WorkWithDevices.Objects.SDPanel;
			XmlDocument doc = new XmlDocument();
			var node = doc.CreateElement("detail");
			panel.PatternPart.PanelElement.ToXml(node, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);
			doc.AppendChild(node);
			return doc;
		}

		/// <summary>
		/// Picks a layout element by platform and orientation, then returns its user region found
		/// by the definition's XPath. A layout matches when each attribute is equal on both sides
		/// or missing on either side, and the last match wins. For example, with a target Platform
		/// "A" and layouts with Platform "B", no Platform, and Platform "A", the third is chosen.
		/// When nothing matches, the first layout in the document is used.
		/// </summary>
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, LayoutDefinitionRootNode definitionRoot, XmlNode layoutRoot)
		{
			string normalizedPlatform, normalizeOrientation;

			normalizedPlatform = layoutRoot.Attributes["Platform"] != null ? layoutRoot.Attributes["Platform"].Value : null;
			normalizeOrientation = layoutRoot.Attributes["Orientation"] != null ? layoutRoot.Attributes["Orientation"].Value : null;

			XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
			XmlNode toReturn = layoutDocument.SelectSingleNode("//layout");

			foreach (XmlNode node in layoutDocument.SelectNodes("//layout"))
			{
				string currentPlatform = node.Attributes["Platform"] != null ? node.Attributes["Platform"].Value : null;
				string currentOrientation = node.Attributes["Orientation"] != null ? node.Attributes["Orientation"].Value : null;
				bool found = true;

				if (normalizedPlatform != null && currentPlatform != null)
				{
					found = found && currentPlatform == normalizedPlatform;
				}

				if (normalizeOrientation != null && currentOrientation != null)
				{
					found = found && normalizeOrientation == currentOrientation;
				}

				if (!found)
					continue;

				toReturn = node;
			}

			return toReturn.SelectSingleNode(definitionRoot.UserRegionXpathSearchExpression);
		}

		/// <summary>
		/// Auxiliary variables are the layout panel's own variables, minus the ones its designer
		/// generated last time and minus standard variables. They are the variables this node must
		/// copy and rename.
		/// </summary>
		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			ICollection<string> layoutGeneratedVariables = (layoutRootNode as BaseDesignerRootNode).LastGeneratedVariables();

			return ((layoutRootNode as BaseDesignerNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables
				.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

        #endregion Private methods


        #region Event slots methods

        /// <summary>
        /// Rebuilds the children as soon as a new layout reference is entered. It uses the incoming
        /// value rather than the DynamicLayout property, and always returns true, so the change is
        /// never rejected.
        /// </summary>
        public bool Validate(string propName, object value)
		{
			if (propName == "DynamicLayout" && value is KBObjectReference)
			{
				this.OnDynamicLayoutChanged(value as KBObjectReference);
			}

			return true;
		}

		#endregion Event Slots Methods

		#region Help Methods

		public override int GetHelpPageId()
		{
			return 20896;
		}

		#endregion Help Methods


		#region IDynamicEvents members
		/// <summary>
		/// Maps layout event names to this node's event names. Layout events that the parent node
		/// also defines map to the parent's event name. Each dynamic method maps the layout event
		/// node's "Event" name to this node's name for that method. Keys must be distinct, because
		/// Dictionary.Add throws on a duplicate.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> transformationMap = new Dictionary<string, string>();

			//Existing events in the pattern
			IDictionary<string, MethodDefAttribute> patternEvents = this.Parent.GetMethodDefinitionDictionary();

			//Add transformation for the events that are also in the pattern
			foreach (MethodDefAttribute layoutEvent in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				//Only is the event is also defined in the parent backend event
				if (patternEvents.ContainsKey(layoutEvent.InternalId))
				{
					transformationMap.Add(layoutRootNode.GetEventNameFromId(layoutEvent.InternalId), this.Parent.GetEventNameFromId(layoutEvent.InternalId));
				}
			}

			//User events
			foreach (MethodDefAttribute methodDef in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode node = layoutRootNode.GetLayoutDefinitionEventNode(methodDef.InternalId);
				transformationMap.Add(node.GetEventNameFromId("Event"), this.GetEventNameFromId(methodDef.InternalId));
			}

			return transformationMap;
		}

		#region ControlMatchEvaluator

		/// <summary>
		/// Fills the control and variable rename maps. The grid name comes first when the parent is
		/// a grid. Each content child then adds its own entries, and auxiliary variables map
		/// "&amp;Name" to "&amp;" plus the generated name. Every other non-empty controlName in the
		/// layout XML gets a prefix. For example, "Button1" becomes "Content1_Button1" under a node
		/// named Content1, or the grid's name plus "_Button1" inside a grid. Earlier entries are
		/// never overwritten.
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			SDPanel panelObject = this.DynamicLayout.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model) as SDPanel;
			LayoutDefinitionRootNode dynamicLayoutNode = (panelObject as Jalnora.Architecture.Common.Objects.KBObject).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			//Also deal with the grid control
			if (this.Parent is BaseGridNode)
			{
				//Map the grid controlName
				controlNameMap.Add(dynamicLayoutNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}

			//Controls
			LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = dynamicLayoutNode.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var node in this.Children.Where<BaseDesignerNode>(n => n is IDynamicLayoutContentNode))
			{
				(node as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutDefinitionUIElementsNode, controlNameMap, variableNameMap);
			}

			//Layout generated variables
			foreach (Variable var in GetAuxiliarVariables(dynamicLayoutNode))
			{
				variableNameMap[string.Concat("&", var.Name)] = string.Concat("&", this.GetVariableNameFromId(var.Name));
			}

			//Add all uncontrolled controls
			XmlDocument xmlFile = LayoutContentNode.GetDynamicLayoutFrom(panelObject);

			foreach (XmlNode controlNode in xmlFile.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
				{
					controlNameMap[controlNode.Attributes["controlName"].Value] = this.Parent is BaseGridNode ? this.Parent.InternalName + "_" + controlNode.Attributes["controlName"].Value : this.InternalName + "_" + controlNode.Attributes["controlName"].Value;
				}
			}
		}
		#endregion ControlMatchEvaluator
		#endregion IDynamicEvents members

		#region IGetCommands members
		/// <summary>
		/// Changing the layout is offered only outside a grid. Opening the layout is always
		/// offered.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(this.Parent is BaseGridNode))
			{
				yield return new CommandChangeLayout();
			}
			yield return new CommandOpenLayout();
		}
		#endregion

		/// <summary>
		/// No child types can be added by hand. All children come from layout synchronization.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return Enumerable.Empty<Type>();
		}

		#region Dynamic methods method

		/// <summary>
		/// Builds one method definition per event node of the layout. The generated name pattern
		/// comes from the current control and variable maps, so the result changes whenever the
		/// slots or their names change.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();

			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				methods.Add(new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false));
			}

			return methods;
		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Returns the layout's user-defined source for the event, with names mapped. It is null
		/// when the layout has no source for it.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string eventId = method.InternalId;

			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = layoutElements.Parent as LayoutDefinitionRootNode;

			return GetMappedSource(rootNode.GetLayoutDefinitionEventNode(eventId).GetUserDefinedEventSource(), layoutElements);
		}

		/// <summary>
		/// Same mapping for the standard events the layout defines.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
			
			return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
		}
		
		/// <summary>
		/// Rewrites layout event code into this node's names in three regex passes. First, words
		/// surrounded by non-word characters are checked against the control map. Next, "&amp;"
		/// variable references are checked against the variable map. Last, "Do" calls with a quoted
		/// name are checked against the event map. The maps are rebuilt on every call, which
		/// serializes the layout panel again each time.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if (layoutSource == null)
				return null;
			
			LayoutDefinitionRootNode definitionNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			Dictionary<string, string> controlReplaceDictionary = new Dictionary<string, string>();
			Dictionary<string, string> variableReplaceDictionary = new Dictionary<string, string>();
			Dictionary<string, string> eventNameReplacementDictionary;

			GetControlsAndVariablesTransformationMap(controlReplaceDictionary, variableReplaceDictionary);
			eventNameReplacementDictionary = GetMethodNameTransformationMap(definitionNode);

			string source = Regex.Replace(layoutSource, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlReplaceDictionary).Evaluator);
			source = Regex.Replace(source, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableReplaceDictionary).Evaluator);
			// \x27 and \x22 are the single and double quote, and the greedy .+ runs to the last
			// quote on the same line.
			source = Regex.Replace(source, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(eventNameReplacementDictionary).Evaluator);
			return RemoveUnneededSlots(source);
		}

		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}
		#endregion


		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}


		#region IDynamicVariablesGenerator Members
		/// <summary>
		/// Declares each auxiliary variable of the layout with a name pattern of the internal name
		/// plus the variable name. The doubled braces produce a literal "{InternalName}_Count" for
		/// a variable named Count.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> retVal = new List<VariableDefAttribute>();

			Jalnora.Architecture.Common.Objects.KBObject model = this.DynamicLayout.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model);
			LayoutDefinitionRootNode layoutNodeRoot = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>)model.Parts).Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			foreach (Variable var in GetAuxiliarVariables(layoutNodeRoot))
			{
				retVal.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Public, string.Format("{{InternalName}}_{0}", var.Name), false));
			}

			return retVal;
		}

		/// <summary>
		/// Yields clones of the layout's auxiliary variables, attached to the given variables part
		/// under their original names. When BasedOnSDT is set, it also yields a variable typed on
		/// that SDT under the "SDTVariable" id declared on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (Variable var in GetAuxiliarVariables(((this.DynamicLayout.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model).Parts).Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)))
			{
				yield return new FormVariable(var.Clone(varPart), var.Name);
			}

			if (this.BasedOnSDT != null)
			{
				Variable variable = new Variable(varPart);
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT, eDBType.DATA_SDT));

				yield return new FormVariable(variable, "SDTVariable");
			}
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Resolves the generated name of the SDT variable declared on the class.
		/// </summary>
		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		#endregion
		#region ICanDeleteChildNode Members

		/// <summary>
		/// Only variable nodes with no layout slot can be deleted. Slot-bound nodes and every other
		/// child type are kept, because synchronization owns them.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
		}

		#endregion

		/// <summary>
		/// Shared lookup of the layout panel's UI element definitions through DynamicLayout.
		/// GetDynamicMethods, GetMethod and GetStandardMethodSource all depend on it.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			LayoutDefinitionRootNode layoutNodeRoot = ((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, Jalnora.Architecture.Common.Objects.KBObjectPart>)this.DynamicLayout.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model).Parts).Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			LayoutDefinitionUIElementsNode layoutElements = layoutNodeRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
			return layoutElements;
		}
	}
}
