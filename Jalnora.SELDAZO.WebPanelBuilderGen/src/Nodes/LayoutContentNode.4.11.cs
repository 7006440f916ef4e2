/*
 * Keeps a layout-content designer node in step with the layout it points to, and feeds the
 * generator. Setting DynamicLayout calls RefreshDynamicSlots. That method runs SetupContent or
 * SetupTextContent on each layout node, which adds variable and placeholder definitions as
 * children and chooses each node's LayoutVariableName. The generator interfaces then read those
 * children and the control rule parts to emit methods, private variables and layout-definition
 * child nodes, while GetDefaultValue temporarily edits this node's rule and restores it in a
 * finally block. The static GetLayoutControlsAndPublicAttributes builds the referenced web panel
 * layout and maps its public attribute controls by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Customizations;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), CaptionProperties="DynamicLayout", ManagesChildrenSet=true, InternalNameVisible=false)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Public, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Public, "{InternalName}_SDT", true)]
	partial class LayoutContentNode : BaseDesignerNode, ILayoutContent, IGetCommands, IMethodsGenerator, IDynamicMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region IGetCommands Members

		/// <summary>
		/// Offers the change-layout command only when this content does not sit directly under a
		/// grid node, and always offers the open-layout command. A grid parent therefore yields one
		/// command and any other parent yields two.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCustomCommands()
		{
			if (!(this.Parent is BaseGridNode))
			{
				yield return new CommandChangeLayout();
			}
			yield return new CommandOpenLayout();
        }
		#endregion


		#region IContentPageProperties Members

		[K2BPropertyDef("ContentPageLayoutName", "ContentPageLayoutName_Description", "", AllowIntellisense = true)]
		public KBObjectReference ContentPageLayoutName
		{
			get { return this.GetPropertyValue<KBObjectReference>("ContentPageLayoutName"); }
			set { this.SetPropertyValue<KBObjectReference>("ContentPageLayoutName", value); }
		}

        [K2BPropertyDef("LayoutSlotName")]
        public String LayoutSlotName
        {
            get { return this.GetPropertyValue<String>("LayoutSlotName"); }
            set { this.SetPropertyValue<String>("LayoutSlotName", value); }
        }

        /// <summary>
        /// The Evaluations of this value are read by SetupContent to decide which variable and
        /// placeholder definitions to add.
        /// </summary>
        [K2BPropertyDef("DynamicLayout", typeof(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.DynamicLayoutConverter), "DynamicLayout_Description")]
		public Eval DynamicLayout
		{
			get
			{
				return this.GetPropertyValue<Eval>("DynamicLayout");
			}
			set
			{
				// The value is stored before refreshing because RefreshDynamicSlots reaches
				// SetupContent, which reads DynamicLayout back through the getter; refreshing
				// first would work from the old evaluations.
				this.SetPropertyValue<Eval>("DynamicLayout", value);
				RefreshDynamicSlots();
			}
		}

		#endregion

		#region IReferencedObjectPropertyChanged Members

		[K2BPropertyDef("RefreshLayout", typeof(RefreshLayoutConverter), "RefreshLayout_Description", "IReferencedObjectPropertyChanged")]
		public H2Option RefreshLayout
		{
			get
			{
				return this.GetPropertyValue<H2Option>("RefreshLayout");
			}
			set
			{
				this.SetPropertyValue<H2Option>("RefreshLayout", value);
			}
		}

		#endregion
		#region IMethodsGenerator Members

		/// <summary>
		/// Yields nothing when the node has no page properties or RefreshLayout is not Yes.
		/// Otherwise, for every object-reference part in a control's ControlAttribute rule, it
		/// yields a new reference built from the same entity key, relation and relation flag with
		/// the last flag set to false, followed by the EvtD statement, so each referenced control
		/// produces a pair of parts.
		/// </summary>
		IEnumerable<RulePart> IMethodsGenerator.GenerateMethods(ObjectDesignerRulesContext rulesContext, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethod mtd)
		{
			if (this.PageProperties == null)
				yield break;

			if (RefreshLayout == H2Option.Yes)
			{
				// A null Controls collection ends the iterator instead of being enumerated.
				if (this.Controls == null)
					yield break;
				foreach (BaseDesignerNode node in this.Controls)
				{
					foreach (RulePart rulePart in node.Rule.Get<RulePart>(Customizations.Parts.ControlAttribute.Key))
					{
						if (rulePart is RulePartObject)
						{
							KBObjectReference reference = ((RulePartObject)rulePart).ObjRef;
							yield return new RulePartObject(new KBObjectReference(reference.EntityKey, reference.Relation, reference.HasRelation, false), false);
							yield return GeneratedStatement.EvtD;
						}
					}
				}
			}
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Emits one private generator variable for each resolvable attribute, in two passes. The
		/// first pass covers the layout-definition variables whose source is not Variable, each
		/// named after the variable node. The second covers every variable rule part found on the
		/// controls, each named ID plus "_Object"; ID "Customer" gives "Customer_Object", the same
		/// name GetDefaultValue returns for such a part.
		/// </summary>
		IEnumerable<GeneratorMethod> IVariablesGenerator.GenerateVariables(GenerationContext context, Jalnora.SELDAZO.ObjectDesigner.Interop.IPackageGenerator<Jalnora.Architecture.Common.Events.PackageTaskEventArgs> pkg)
		{
			foreach(LayoutDefinitionVariableNode var in this.GetExistingLayoutDefinitionVariables())
			{
				if (var.Source != DynamicLayoutVariableSourceEnum.Variable)
				{
					// A null result from GetVariableAttribute drops the entry, so an unresolvable
					// attribute produces no variable and no error.
					gxAttribute tmp = GetVariableAttribute(var.Attribute);
					if (tmp != null)
					{
						GeneratorMethod method = new GeneratorMethod(context, null, var.InternalName, tmp.ActualTypeName, VariableVisibilityType_Enum.Private, tmp.ActualTypePrefix, tmp.ActualTypeSubtype, this.VariablesLevel, null);
						// The rule callback is registered with the same VariablesLevel that the
						// variable itself was created with.
						method.AddRuleCallback(this.GetVariableRule(tmp, var.InternalName), this.VariablesLevel.GetLevelString());
						yield return method;
					}
				}
			}
			// Every control is scanned, and a variable part resolves its type through its own
			// object reference.
			foreach (BaseDesignerNode node in this.Controls)
			{
				foreach (RulePart rulePart in node.Rule.Get<RulePart>(Customizations.Parts.ControlAttribute.Key))
				{
					if (rulePart is RulePartVariable)
					{
						RulePartVariable var = (RulePartVariable)rulePart;
						gxAttribute tmp = GetVariableAttribute(var.ObjRef);
						if (tmp != null)
						{
							GeneratorMethod method = new GeneratorMethod(context, null, var.ID + "_Object", tmp.ActualTypeName, VariableVisibilityType_Enum.Private, tmp.ActualTypePrefix, tmp.ActualTypeSubtype, this.VariablesLevel, null);
							method.AddRuleCallback(this.GetVariableRule(tmp, var.ID), this.VariablesLevel.GetLevelString());
							yield return method;
						}
					}
				}
			}
		}

		#endregion

		#region IGeneratePublicReference Members

		bool IAbstractWebFormGenerator.GeneratePublicReference
		{
			// True only when page properties exist and carry a non-empty slot name; a null
			// PageProperties gives false rather than an exception.
			get { return PageProperties != null && !String.IsNullOrEmpty(PageProperties.LayoutSlotName); }
		}

		#endregion

		#region ILayoutContent Members

		/// <summary>
		/// Rebuilds slot data for every layout node. Nodes with a non-empty LayoutSlotName start
		/// out excluded as repeated slots. When such slots exist, each non-static layout-definition
		/// variable releases the slots whose internal name equals its own, so they are set up again
		/// below. Attribute-sourced variables also clear the LayoutVariableName of the first slot
		/// that points at them, and that slot is saved.
		/// </summary>
		public void RefreshDynamicSlots()
		{
			// The candidate list is built before the loop so that it can shrink while variables
			// are matched.
			List<BaseDesignerNode> repeatedslots = this.LayoutNodes
														.Where(node => (node is IDynamicLayoutContentNode) && 
															!String.IsNullOrEmpty(((IDynamicLayoutContentNode)node).LayoutSlotName))
														.ToList();

            foreach (LayoutDefinitionVariableNode var in this.GetExistingLayoutDefinitionVariables())
			{
				// Static variables never release a slot or clear a variable name.
				if (var.Source != DynamicLayoutVariableSourceEnum.Static)
				{
					if (repeatedslots.Count > 0)
					{
						if (var.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							foreach (IDynamicLayoutContentNode node in repeatedslots)
							{
                                // Only the first slot using this variable name is reset; the break
                                // leaves any later ones as they are.
                                if (node.LayoutVariableName == var.InternalName)
                                {
                                    node.LayoutVariableName = null;
                                    node.SaveProperties();
                                    break;
                                }
                            }
						}
						// Removing the slot from the exclusion list makes the final loop pass it
						// to SetupContent again.
						repeatedslots.RemoveAll(node => ((BaseDesignerNode)node).InternalName == var.InternalName);
						continue;
					}
				}
			}
			// Text blocks are grouped with other text blocks that have an equal LayoutSlotName,
			// and other content nodes with nodes of an equal LayoutContentName. Each peer list
			// excludes the node itself and holds internal names only.
			foreach (UDMNode node in this.LayoutNodes.Except(repeatedslots))
			{
				if (node is TextBlockNode)
				{
					TextBlockNode textBlock = node as TextBlockNode;
                    SetupTextContent(textBlock, textBlock.LayoutSlotName, this.LayoutNodes.Where(n => n != node && n is TextBlockNode && String.Equals(((TextBlockNode)n).LayoutSlotName, textBlock.LayoutSlotName)).Select(n => n.InternalName).ToList());
                }
                else
                {
                    SetupContent(node as ILayoutContentNode, node.InternalName, this.LayoutNodes.Where(n => n != node && n is ILayoutContentNode && String.Equals(((ILayoutContentNode)n).LayoutContentName, ((ILayoutContentNode)node).LayoutContentName)).Select(n => n.InternalName).ToList());
                }

                // Variable parts are renamed to the node's internal name unless their ID names a
                // layout-definition variable that is not Variable-sourced. The old
                // ControlAttribute part is removed before the renamed part is added, so the
                // renamed part replaces it.
                foreach (RulePart rulePart in node.Rule.Get<RulePart>(Customizations.Parts.ControlAttribute.Key))
                {
                    RulePartVariable var = rulePart as RulePartVariable;
                    if (var != null)
                    {
                        LayoutDefinitionVariableNode first = this.GetExistingLayoutDefinitionVariables().FirstOrDefault(v => v.InternalName == var.ID);
                        // A part whose ID names no layout-definition variable is treated the same
                        // as one that names a Variable-sourced variable.
                        if (first == null || first.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            var.ID = node.InternalName;
                            node.Rule.RemovePart(Customizations.Parts.ControlAttribute.Key);
                            node.Rule.AddPart(var);
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Runs SetupContent first, then adds a link property for each property value that matches
        /// a rule part of the text block. The property names come from the choices of the text
        /// block's layout definition template.
        /// </summary>
        private void SetupTextContent(TextBlockNode textBlock, String slotName, IList<String> otherControls)
        {
            SetupContent(textBlock, slotName, otherControls);

            gxChoices choicesList;
            IEnumerable<String> structureNames;
            IEnumerable<KeyValuePair<String, String>> propertyValues;
            try
            {
                // Any exception along this chain, including one from a null step, is caught,
                // leaving the structure names empty instead of aborting the setup.
                choicesList = textBlock.LayoutDefinition.GetLayoutDefinition(true).GetTemplate().GetChoices();
                structureNames = choicesList.Select(elem => elem.Name);
            }
            catch
            {
                structureNames = Enumerable.Empty<String>();
            }
            // The Value of each returned pair is compared with the string form of a part's entity
            // key, and its Key names the link property.
            GetProperties(structureNames, null, false, out propertyValues);
            foreach (KeyValuePair<String, String> kvp in propertyValues)
            {
                KBObjectReference reference = null;
                // The first attribute or variable part with a matching key wins; parts of any
                // other type are skipped.
                foreach (RulePart part in textBlock.Rule.Parts)
                {
                    RulePartAttribute att = part as RulePartAttribute;
                    if (att != null)
                    {
                        if (att.ObjRef.EntityKey.ToString() == kvp.Value)
                        {
                            reference = att.ObjRef;
                            break;
                        }
                    }
                    else
                    {
                        RulePartVariable var = part as RulePartVariable;
                        if (var != null)
                        {
                            if (var.ObjRef.EntityKey.ToString() == kvp.Value)
                            {
                                reference = var.ObjRef;
                                break;
                            }
                        }
                    }
                }
                if (reference != null)
                {
                    // The property is named "Link" plus the pair's key, so a key of Title gives
                    // LinkTitle. It is added to the text block with the After position.
                    MemberProperty property = new MemberProperty("Link" + kvp.Key);
                    property.Rule.AddPart(new RulePartObject(reference));
                    textBlock.AddChild(property, false, PositionProperty.After);
                }
            }
        }

        /// <summary>
        /// Decides which variable or placeholder definitions this node needs for one content node,
        /// and what LayoutVariableName that content node gets. Two flags steer the decision.
        /// hasOtherCodeGenControls is set when a peer in otherControls holds an attribute object
        /// part, or when a dynamic node's slot name equals this node's content name.
        /// hasOtherDynamicLayoutVariable is set only in the second case, which also ends the scan.
        /// </summary>
        private void SetupContent(ILayoutContentNode node, String slotName, IList<String> otherControls)
        {
            List<String> structurenames = new List<String>();
            bool hasOtherCodeGenControls = false;
            bool hasOtherDynamicLayoutVariable = false;
            foreach (UDMNode otherNode in this.LayoutNodes)
            {
                if (otherNode != node)
                {
                    // Peers count only when they are listed in otherControls. The inner break
                    // stops at the first attribute part but keeps scanning the other nodes.
                    if (otherControls.Contains(otherNode.InternalName))
                    {
                        foreach (RulePart rulePart in otherNode.Rule.Get<RulePart>(Customizations.Parts.ControlAttribute.Key))
                        {
                            RulePartObject controlPart = rulePart as RulePartObject;
                            if (controlPart != null)
                            {
                                if (controlPart.ObjRef.EntityKey == ObjClass.Attribute)
                                {
                                    hasOtherCodeGenControls = true;
                                    break;
                                }
                            }
                        }
                    }
                    IDynamicLayoutContentNode otherContentNode = otherNode as IDynamicLayoutContentNode;
                    if (otherContentNode != null)
                    {
                        // Slot and content names are compared ignoring case, so a slot "Main"
                        // matches the content "main".
                        if (String.Equals(otherContentNode.LayoutSlotName, node.LayoutContentName, StringComparison.OrdinalIgnoreCase))
                        {
                            hasOtherCodeGenControls = true;
                            hasOtherDynamicLayoutVariable = true;
                            break;
                        }
                    }
                }
            }

            // Each non-static evaluation is matched against the existing layout-definition
            // variables. A match with the same attribute or source key is skipped. Otherwise a new
            // variable definition is added when no peer generates code.
            foreach (DynamicLayoutVariableEvaluation var in this.DynamicLayout.Evaluations)
            {
                if (var.Source != DynamicLayoutVariableSourceEnum.Static)
                {
                    LayoutDefinitionVariableNode slotVariable;
                    if (!hasOtherCodeGenControls)
                    {
                        // Without code-generating peers, a match must agree on name and on
                        // attribute or source key. With such peers a name match is enough, and the
                        // source checks below then decide.
                        slotVariable = this.GetExistingLayoutDefinitionVariables().FirstOrDefault( v => v.Source != DynamicLayoutVariableSourceEnum.Static && v.InternalName == var.InternalName && ((var.Source == DynamicLayoutVariableSourceEnum.Attribute && v.Attribute == var.Attribute) || (var.Source == DynamicLayoutVariableSourceEnum.Variable && v.SourceKey == var.SourceKey)));
                    }
                    else
                    {
                        slotVariable = this.GetExistingLayoutDefinitionVariables().FirstOrDefault(v => v.Source != DynamicLayoutVariableSourceEnum.Static && v.InternalName == var.InternalName);
                    }
                    // A found variable that matches neither the attribute nor the source key falls
                    // through. Without peers, a new definition is then added for the evaluation.
                    if (slotVariable != null)
                    {
                        if (var.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            if (slotVariable.Source == DynamicLayoutVariableSourceEnum.Attribute && slotVariable.Attribute == var.Attribute)
                            {
                                // The evaluation's InternalName is cleared. With no slot name the
                                // node takes the existing variable's name. With a slot name,
                                // hasOtherDynamicLayoutVariable is reset so that the final step
                                // keeps the node's name.
                                var.InternalName = null;
                                if (slotName == null)
                                {
                                    node.LayoutVariableName = slotVariable.InternalName;
                                }
                                else
                                {
                                    hasOtherDynamicLayoutVariable = false;
                                }
                                continue;
                            }
                        }
                        else
                        {
                            if (slotVariable.Source == DynamicLayoutVariableSourceEnum.Variable && slotVariable.SourceKey == var.SourceKey)
                            {
                                continue;
                            }
                        }
                    }
                    if (!hasOtherCodeGenControls)
                    {
                        // The definition is named after the evaluation and given the generated
                        // name of this node's name, an underscore and that name; node Content1 and
                        // evaluation CustomerId give Content1_CustomerId.
                        ControlDefinition varDef = new VariableDefinition(var.InternalName, String.Format("{0}_{1}", this.InternalName, var.InternalName), VariableVisibilityType_Enum.Public, false);
                        if (var.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            AttributeNode attribute;
                            // An attribute that cannot be resolved skips the evaluation without
                            // adding a definition.
                            if (var.Attribute.Get(out attribute))
                            {
                                varDef.TypeName = attribute.ActualTypeName;
                                varDef.TypePrefix = attribute.ActualTypePrefix;
                                varDef.TypeSubtype = attribute.ActualTypeSubtype;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            VariableNode variable;
                            // The variable node's own type is used only when the source is not
                            // Variable, the source variable sits at nesting level zero and it
                            // resolves. Otherwise the type comes from an attribute source key, or
                            // from the source variable's own type fields.
                            if (var.Source == DynamicLayoutVariableSourceEnum.Variable || ((Variable)var.SourceNode).NestingLevel != 0 || !((Variable)var.SourceNode).Get(out variable))
                            {
                                if (var.SourceKey == ObjClass.Attribute)
                                {
                                    AttributeNode attribute;
                                    if (((Variable)var.SourceNode).Get(out attribute))
                                    {
                                        varDef.TypeName = attribute.ActualTypeName;
                                        varDef.TypePrefix = attribute.ActualTypePrefix;
                                        varDef.TypeSubtype = attribute.ActualTypeSubtype;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    varDef.TypeName = ((Variable)var.SourceNode).TypeName;
                                    varDef.TypePrefix = ((Variable)var.SourceNode).TypePrefix;
                                    varDef.TypeSubtype = ((Variable)var.SourceNode).TypeSubtype;
                                }
                            }
                            else
                            {
                                varDef.TypeName = variable.TypeName;
                                varDef.TypePrefix = variable.TypePrefix;
                                varDef.TypeSubtype = variable.TypeSubtype;
                            }
                        }
                        this.AddChild(varDef, false);
                    }
                }
                else if (hasOtherCodeGenControls && var.Attribute.EntityKey == node.LayoutContentAttribute.EntityKey)
                {
                    AttributeNode attribute;
                    if (var.Attribute.Get(out attribute))
                    {
                        PlaceHolderControlDefinition controlDef = new PlaceHolderControlDefinition(var.InternalName, String.Format("{0}_{1}", this.InternalName, var.InternalName), ControlVisibilityType_Enum.Public, false)
                        {
                            TypeName = attribute.ActualTypeName,
                            TypePrefix = attribute.ActualTypePrefix,
                            TypeSubtype = attribute.ActualTypeSubtype
                        };
                        this.AddChild(controlDef, false);
                    }
                }
            }

            // With no code-generating peers, a text block whose ControlAttribute part list exists
            // but is empty gets one attribute object part, so that list is no longer empty.
            if (!hasOtherCodeGenControls)
            {
                var txt = node as TextBlockNode;
                if (txt != null)
                {
                    IList<RulePart> parts;
                    // TryGet must succeed and report an empty list; a missing list leaves the text
                    // block unchanged.
                    if (txt.TryGet<RulePart>(Customizations.Parts.ControlAttribute.Key, out parts) && parts.Count == 0)
                    {
                        RulePartObject textPart = new RulePartObject(new KBObjectReference(ObjClass.Attribute, Guid.Empty, false, false));
                        txt.Rule.AddPart(textPart);
                    }
                }
            }

            // Naming applies only to nodes with a content attribute. A dynamic peer using this
            // slot clears the name. Otherwise an existing name is kept, apart from stripping a
            // trailing _Caption, and an empty name is derived below.
            if (node.LayoutContentAttribute != null)
            {
                if (hasOtherDynamicLayoutVariable)
                {
                    node.LayoutVariableName = null;
                }
                else
                {
                    object value;
                    if (String.IsNullOrEmpty(node.LayoutVariableName))
                    {
                        if (node.LayoutSlotName == null)
                        {
                            // Blob attributes take the first free AttachmentN name among the
                            // dynamic nodes, comparing case sensitively. With Attachment1 and
                            // Attachment2 in use, the node gets Attachment3.
                            if (BaseType.Parse(node.LayoutContentAttribute.TypeName).GetType() == BaseType.GenericBlob)
                            {
                                int index = 1;
                                while (this.LayoutNodes.Any(n => n is IDynamicLayoutContentNode && String.Equals(((IDynamicLayoutContentNode)n).LayoutVariableName, "Attachment" + index)))
                                {
                                    ++index;
                                }
                                node.LayoutVariableName = "Attachment" + index;
                            }
                            else if (CheckSDTAttribute(node.LayoutContentAttribute, (Guid key) => structurenames.Contains(ObjClass.GetName(key)), out value))
                            {
                                // An empty value takes the field of the property whose parsed
                                // selector names the SDT class, or the literal SDT when no
                                // property does.
                                if (String.IsNullOrEmpty((String)value))
                                {
									var kvp = propertyValues.FirstOrDefault(v => String.Equals(((DataSelector)gxChoice.Parse(v.Key)).Selector, ObjClass.GetName(ObjClass.SDT)));
                                    if (kvp.Key != null)
                                    {
										node.LayoutVariableName = ((DataSelector)gxChoice.Parse(kvp.Key)).Field;
									}
                                    else
                                    {
                                        node.LayoutVariableName = "SDT";
                                    }
                                }
                                else
                                {
                                    // A non-empty value is looked up among the property values
                                    // ignoring case. A hit yields that selector's field, and a
                                    // miss keeps the value itself.
                                    var kvp = propertyValues.FirstOrDefault(v => String.Equals(v.Value, (String)value, StringComparison.OrdinalIgnoreCase));
                                    if (kvp.Key != null)
                                    {
                                        node.LayoutVariableName = ((DataSelector)gxChoice.Parse(kvp.Key)).Field;
                                    }
                                    else
                                    {
                                        node.LayoutVariableName = (String)value;
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise the attribute's name is used, with a numeric suffix
                                // when another dynamic node already has it, ignoring case. Each
                                // taken name moves to the next: Price, then Price1, then Price2.
                                node.LayoutVariableName = node.LayoutContentAttribute.Name;
                                if (RepeatedValueSlotVariableNameExists(node))
                                {
                                    node.LayoutVariableName += "1";
                                    while (RepeatedValueSlotVariableNameExists(node))
                                    {
                                        int name;
                                        // The current number is the text after the attribute name,
                                        // so Price1 gives 1 and the next try is Price2.
                                        if (int.TryParse(node.LayoutVariableName.Substring(node.LayoutContentAttribute.Name.Length), out name))
                                        {
                                            node.LayoutVariableName = node.LayoutVariableName.Substring(0, node.LayoutContentAttribute.Name.Length) + (name + 1).ToString();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Nodes with a slot name copy LayoutSlotName from the first layout
                            // variable whose attribute equals the attribute of the first
                            // evaluation with this node's content attribute key. First requires
                            // such an evaluation to exist.
                            IEnumerable<LayoutVariableNode> layoutVariables;
                            if (this.TryGet<LayoutVariableNode>(Jalnora.SELDAZO.ObjectDesigner.Properties.VariablesCollection.Key, out layoutVariables))
                            {
                                foreach (LayoutVariableNode lv in layoutVariables)
                                {
                                    if (lv.Source == DynamicLayoutVariableSourceEnum.Attribute && lv.Attribute == this.DynamicLayout.Evaluations.First(var => var.Attribute != null && var.Attribute.EntityKey == node.LayoutContentAttribute.EntityKey).Attribute)
                                    {
                                        node.LayoutVariableName = lv.LayoutSlotName;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (node.LayoutVariableName.EndsWith("_Caption"))
                    {
                        node.LayoutVariableName = node.LayoutVariableName.Substring(0, node.LayoutVariableName.Length - "_Caption".Length);
                    }
                }
            }
        }

        /// <summary>
        /// Checks, ignoring case, whether any other dynamic content node already uses this node's
        /// LayoutVariableName. A null name never counts as repeated.
        /// </summary>
        private bool RepeatedValueSlotVariableNameExists(ILayoutContentNode node)
        {
            foreach (UDMNode other in this.LayoutNodes)
            {
                if (other != node && other is IDynamicLayoutContentNode &&
                    (node.LayoutVariableName != null && String.Equals(((IDynamicLayoutContentNode)other).LayoutVariableName, node.LayoutVariableName, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false with a null value when the attribute has no base, or when its base
        /// structure is imported. Otherwise it returns true with "Item" when the matched structure
        /// item's own SDT is imported, and with the item's last path attribute name when it is not.
        /// If the base SDT or the item cannot be found, the value is the last attribute name on the
        /// attribute's own path.
        /// </summary>
        private bool CheckSDTAttribute(AttributeNode attribute, Predicate<Guid> structureIsImported, out object value)
        {
            if (attribute.BasedOn == null || structureIsImported(attribute.BasedOn.ObjKey))
            {
                value = null;
                return false;
            }
            else
            {
                SdtNode sdt;
                if (attribute.BasedOn.ObjKey.Get(out sdt))
                {
                    StructureItemNode item;
                    if (sdt.TryGet<StructureItemNode>(Jalnora.SELDAZO.ObjectDesigner.Properties.ItemsCollection.Key, att => sdt.PartialPath(out item, true) == attribute, out item))
                    {
                        SdtNode itemSdt;
                        if (item.GetSdt(out itemSdt) && structureIsImported(itemSdt.Key))
                        {
                            value = "Item";
                            return true;
                        }
                        else
                        {
                            value = ((Attribute)item.PartialPath().Last()).Name;
                            return true;
                        }

                    }
                }
            }
            value = ((Attribute)attribute.PartialPath().Last()).Name;
            return true;
        }
		#endregion

        /// <summary>
        /// Returns an empty sequence when the variables collection is absent, so callers such as
        /// RefreshDynamicSlots and GenerateVariables can enumerate it without null checks.
        /// </summary>
        private IEnumerable<LayoutDefinitionVariableNode> GetExistingLayoutDefinitionVariables()
        {
            IEnumerable<LayoutDefinitionVariableNode> variables;
            if (this.TryGet<LayoutDefinitionVariableNode>(Jalnora.SELDAZO.ObjectDesigner.Properties.VariablesCollection.Key, out variables))
            {
                return variables;
            }
            else
            {
                return Enumerable.Empty<LayoutDefinitionVariableNode>();
            }            
        }

        #region IDynamicMethodsGenerator Members

        /// <summary>
        /// Never yields a generator method; its work is a side effect that runs only when the
        /// sequence is enumerated, as GetDefaultValue does. It takes the first method-like child
        /// and either updates and saves the slot name of the existing action definition with the
        /// same internal name, or adds a new action definition carrying that slot name.
        /// </summary>
        IEnumerable<GeneratorMethod> IDynamicMethodsGenerator.GenerateDynamicMethods(GenerationContext ctx)
        {
            // Method, event, BC events, procedure and rule definition children qualify, except
            // event method definitions, and only the first is used.
            BaseDesignerNode actionDefinition = this.GetChildrenSet<BaseDesignerNode>().Where(c => ((c is MethodNode) || (c is EventNode) || (c is BCEventsDefinitionNode) || (c is ProcedureNode) || (c is RuleDefinitionNode)) && !(c is EventMethodDefinition)).FirstOrDefault();
            if (actionDefinition != null)
            {
                foreach(LayoutDefinitionActionNode act in this.GetExistingLayoutDefinitionActions().Where(a => a.InternalName == actionDefinition.InternalName))
                {
                    if (!String.Equals(act.LayoutSlotName, ((DynamicLayoutActionNode)actionDefinition).LayoutSlotName))
                    {
                        act.LayoutSlotName = ((DynamicLayoutActionNode)actionDefinition).LayoutSlotName;
                        act.SaveProperties();
                    }
                    // Only the first matching definition is considered, and yield break stops
                    // before a duplicate can be added.
                    yield break;
                }
                LayoutDefinitionActionNode def = new LayoutDefinitionActionNode();
                def.LayoutSlotName = ((DynamicLayoutActionNode)actionDefinition).LayoutSlotName;
                def.InternalName = actionDefinition.InternalName;
                this.AddChild(def);
            }
        }

        #endregion

        #region IDynamicVariablesGenerator Members

        /// <summary>
        /// Follows the same pattern as the dynamic methods generator, for the first plain variable
        /// child other than dynamic layout variables. It updates and saves the matching
        /// layout-definition variable's slot name, or adds a new one. Nothing is yielded, so this
        /// runs only when the result is enumerated.
        /// </summary>
        IEnumerable<GeneratorMethod> IDynamicVariablesGenerator.GenerateDynamicVariables(GenerationContext context, IPackageGenerator<Jalnora.Architecture.Common.Events.PackageTaskEventArgs> pkg)
        {
            BaseDesignerNode varDefinition = this.GetChildrenSet<BaseDesignerNode>().Where(c => c is VariableNode && !(c is DynamicLayoutVariableNode)).FirstOrDefault();
            if (varDefinition != null)
            {
                foreach (LayoutDefinitionVariableNode var in this.GetExistingLayoutDefinitionVariables().Where(v => v.InternalName == varDefinition.InternalName))
                {
                    if (!String.Equals(var.LayoutSlotName, ((BaseDesignerNode)varDefinition).LayoutSlotName))
                    {
                        var.LayoutSlotName = ((BaseDesignerNode)varDefinition).LayoutSlotName;
                        var.SaveProperties();
                    }
                    yield break;
                }
                LayoutDefinitionVariableNode layoutVariable = new LayoutDefinitionVariableNode();
                layoutVariable.LayoutSlotName = ((BaseDesignerNode)varDefinition).LayoutSlotName;
                layoutVariable.InternalName = varDefinition.InternalName;
                this.AddChild(layoutVariable);
            }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        public bool IsVisible
        {
            get
            {
                // Visible only when the last child is a grid or a header-body-footer node; a node
                // with no children gives null here and so false.
                BaseDesignerNode child = this.GetChildrenSet<BaseDesignerNode>().LastOrDefault();
                return child is BaseGridNode || child is HeaderBodyFooterNode;
            }
        }

        #endregion

        #region ICanDeleteChildNode Members

        /// <summary>
        /// Dynamic content children can be deleted only while their slot name is empty; every other
        /// child can always be deleted.
        /// </summary>
        bool ICanDeleteChildNode.CanDeleteChildNode(BaseDesignerNode child)
        {
            if (child is IDynamicLayoutContentNode)
            {
                return String.IsNullOrEmpty(((IDynamicLayoutContentNode)child).LayoutSlotName);
            }
            else
            {
                return true;
            }
        }

        #endregion

        #region GetLayoutPartDefined static methods

        /// <summary>
        /// Finds the first child that references a web panel, builds its layout and returns public
        /// attribute controls keyed by attribute name, each mapped to the control's rule reference
        /// and control name. The out dictionaries start as null and are created only when there is
        /// data for them. A circular reference records an error on the child and returns early. An
        /// exception is traced and the search moves on to the next child.
        /// </summary>
        public static Dictionary<String, KeyValuePair<KBObjectReference, String>> GetLayoutControlsAndPublicAttributes(BaseDesignerNode node, bool onlyPersistent, out KBObjectReference layoutDefinitionObject, out Dictionary<KBObjectReference, String> nestedLayouts, out Dictionary<KBObjectReference, Guid> loadedEventActions, out Dictionary<KBObjectReference, Guid> bcEvents, out IDictionary<Guid, String> dynamicLayoutAttributesLookup)
        {
            nestedLayouts = null;
            loadedEventActions = null;
            bcEvents = null;
            dynamicLayoutAttributesLookup = null;
            Dictionary<String, KeyValuePair<KBObjectReference, String>> result = new Dictionary<String, KeyValuePair<KBObjectReference,String>>();
            layoutDefinitionObject = null;
            // Children are checked in order; other child types, and references that do not resolve
            // to a web panel, are skipped.
            foreach (BaseDesignerNode child in node.GetChildren())
            {
                if (child is LayoutObjectReferenceNode)
                {
                    LayoutDefinition definition;
                    if (((LayoutObjectReferenceNode)child).LinkedObject.Get(out definition) && definition.TypeDescriptor.FullName == ObjClass.GetName(ObjClass.WebPanel))
                    {
                        layoutDefinitionObject = definition.GetReference();
						try
						{
								// The builder is created for this KB and registered on the
								// definition before its current layout instance is read.
								IWebPanelLayout layoutBuilder = (IWebPanelLayout)KBObject.CreateBuilder(node.KB, typeof(IWebPanelLayout), typeof(IBuildLayoutDefinition), ((LayoutObjectReferenceNode)child).Builder);
								definition.AddBuilderReference(layoutBuilder);
								WebPanelLayout layout = layoutBuilder.CurrentInstance;
								Dictionary<Guid, String> variables = new Dictionary<Guid, string>();
								// When the builder generates in background, each single-attribute
								// data item of a data selector without a relation attribute is
								// mapped from attribute key to selector and attribute name. For
								// example, selector Orders and attribute Total give Orders.Total.
								// Later selectors overwrite earlier keys.
								if (layoutBuilder.GenerateInBackground())
								{
									foreach (KeyValuePair<Guid, WebPanelControl> kvp in layout.GetControls())
									{
										if (kvp.Value is WebPanelDataSelector)
										{
											WebPanelDataSelector selector = (WebPanelDataSelector)kvp.Value;
											if (!selector.RelationAttribute)
											{
												foreach (DataItem di in selector.DataItems)
												{
													if (di.Items.Count == 1)
													{
														DataItemAtt att = di.Items[0] as DataItemAtt;
														if (att != null)
														{
															variables[att.AttributeKey] = String.Format("{0}.{1}", selector.SelectorName, att.AttributeName);
														}
													}
												}
											}
										}
									}
								}
								IEnumerable<RulePart> controls = null;
								// A nested definition marks the child as an error and stops before
								// any control is mapped.
								if (ItemIsNested(definition.KB, definition, out controls))
								{
									child.ShowInErrorList = true;
									child.Errors.Add(Help.GetString("InvalidCircularReference"));
									return result;
								}
								// checkVariables is true when the child's parts include
								// content-variable parts whose object key equals this definition's
								// key. The same call fills controls, which the loop below maps.
								bool checkVariables = (child.Get<KBObjectPartsCollection>(PartProperty.Key).TryGet<RulePart>(Customizations.Parts.ContentVariableAttribute.Key, delegate(RulePart rulepart)
								{
									if (((RulePartObject)rulepart).ObjRef.EntityKey == definition.Key)
									{
										return true;
									}
									else
									{
										return false;
									}
								}, out controls));

								foreach (RulePart rulePart in controls)
								{
									if (rulePart is RulePartObject)
									{
										RulePartObject controlPart = (RulePartObject)rulePart;
										// A control is looked up first as an attribute and then as
										// an image, using the part's entity key. A grid control is
										// swapped for the first invisible column content it holds.
										WebPanelControl control = layout.GetControl(ObjClass.Attribute, controlPart.ObjRef.EntityKey) ?? layout.GetControl(ObjClass.Image, controlPart.ObjRef.EntityKey);
										if (control is WebPanelGridControl)
										{
											WebPanelGridControl grid = control as WebPanelGridControl;
											if (grid != null)
											{
												foreach (WebPanelGridControlColumn gridColumn in grid.Grid.Columns)
												{
													InvisibleControl invisible = gridColumn.Content as InvisibleControl;
													if (invisible != null)
													{
														control = invisible;
														break;
													}
												}
											}
										}
										if (control is InvisibleControl)
										{
											// Only invisible controls whose part has an empty,
											// non-null relation list are mapped.
											if (controlPart.ObjRef.Relation != null && controlPart.ObjRef.Relation.Count == 0)
											{
												// In the content-variable branch, variable controls
												// are bound to a KB variable at nesting level zero.
												// Attribute controls are bound only when public, not
												// private and present in the data selector map, and
												// they take the Selector.Attribute name.
												if (checkVariables)
												{
													if (control.Type == "Variable")
													{
														if (control.Name != null)
														{
															VariableNode v;
															if (node.KB.Get<VariableNode>(KBName.ResolveKey(control.Name, KBObjectDescriptor.GetDescriptor(ObjClass.Variable)), out v) && v.NestingLevel == 0)
															{
																// For a variable that carries this variation custom
																// property value, a member with the same name under
																// the same top parent and a different variation
																// value is preferred. If no such member exists, the
																// variable itself is used.
																if (GXutils.GetCustomProperty(v, Jalnora.SELDAZO.ObjectDesigner.Interop.K2BProJGXReader.VENDOR_NS, Jalnora.SELDAZO.ObjectDesigner.Interop.K2BProJGXReader.VARIATION_TYPE_PROP_NAME) == Jalnora.SELDAZO.ObjectDesigner.Interop.K2BProJGXReader.LOGIC_FOR_ONLY_ONE_TYPE_VARIATION)
																{
																	VariableNode nonlogicvariation = v.GetTopParent<TypedEntityNode>().FindMember(delegate(EntityPartNode part)
																	{
																		VariableNode vv = part as VariableNode;
																		if (vv != null)
																		{
																			if (String.Equals(vv.Name, v.Name, StringComparison.Ordinal))
																			{
																				return (GXutils.GetCustomProperty(vv, Jalnora.SELDAZO.ObjectDesigner.Interop.K2BProJGXReader.VENDOR_NS, Jalnora.SELDAZO.ObjectDesigner.Interop.K2BProJGXReader.VARIATION_TYPE_PROP_NAME) != Jalnora.SELDAZO.ObjectDesigner.Interop.K2BProJGXReader.LOGIC_FOR_ONLY_ONE_TYPE_VARIATION);
																			}
																		}
																		return false;
																	}) as VariableNode;
																	if (nonlogicvariation != null)
																	{
																		control.SetReference(nonlogicvariation.GetReference());
																	}
																	else
																	{
																		control.SetReference(v.GetReference());
																	}
																}
																else
																{
																	control.SetReference(v.GetReference());
																}
															}
															// This break leaves the control loop once a named
															// variable control has been handled, whether or not
															// it resolved.
															break;
														}
														else if (control.AttributesLookup.ContainsKey("VarName"))
														{
															Variable v = (Variable)control.AttributesLookup["VarName"];
															if (v != null && v.NestingLevel == 0)
															{
																control.SetReference(v.GetReference());
																break;
															}
														}
													}
													else if (control.Type == "Attribute")
													{
														if (control.Name != null)
														{
															KBObject att = (KBObject)KBObject.AttributeGetKey(node.KB, control.Name);

															if (att != null && !control.IsPrivate && control.IsPublic)
															{
																String attName;
																if (variables.TryGetValue(att.Key, out attName))
																{
																	control.SetReference(att.GetReference());
																	control.SetName(attName);
																	break;
																}
															}
														}
														else if (control.AttributesLookup.ContainsKey("Att"))
														{
															Attribute att = (Attribute)control.AttributesLookup["Att"];
															
															if (att != null && !control.IsPrivate && control.IsPublic)
															{
																String attName;
																if (variables.TryGetValue(att.Key, out attName))
																{
																	control.SetReference(att.GetReference());
																	control.SetName(attName);
																	break;
																}
															}
														}
													}
												}
												else
												{
													// Outside the content-variable branch, an attribute
													// control that is public or not private is bound,
													// named after its attribute and stored in the result
													// under that name, and the loop then ends.
													if (control.Type == "Attribute")
													{
														if (control.Name != null)
														{
															KBObject att = (KBObject)KBObject.AttributeGetKey(node.KB, control.Name);

															if (att == null)
															{
															}
															else if (control.IsPublic || !control.IsPrivate)
															{
																control.SetReference(att.GetReference());
																control.SetName(att.Name);

																if( result.ContainsKey(att.Name) )
																{
																	child.ShowInErrorList = true;
																	child.Errors.Add(Help.GetString("ControlAlreadyExists"));
																	return result;
																}

																result[att.Name] = new KeyValuePair<KBObjectReference, string>(controlPart.ObjRef, control.Name);

																break;
															}
														}
														else if (control.AttributesLookup.ContainsKey("Att"))
														{
															Attribute att = (Attribute)control.AttributesLookup["Att"];

															if (att == null)
															{
															}
															else if (control.IsPublic || !control.IsPrivate)
															{
																control.SetReference(att.GetReference());
																control.SetName(att.Name);

																if (result.ContainsKey(att.Name))
																{
																	child.ShowInErrorList = true;
																	child.Errors.Add(Help.GetString("ControlAlreadyExists"));
																	return result;
																}

																result[att.Name] = new KeyValuePair<KBObjectReference, string>(controlPart.ObjRef, control.Name);

																break;
															}
														}
													}
												}
											}
										}
									}
								}
								// Builds dynamicLayoutAttributesLookup from the reference node's
								// children that have a non-empty slot name and an attribute object
								// control part. The first slot recorded for a key wins.
								foreach (UDMNode childNode in child.GetChildrenSet<UDMNode>())
								{
									if (childNode is IDynamicLayoutContentNode)
									{
										IDynamicLayoutContentNode contentNode = (IDynamicLayoutContentNode)childNode;
										if (!String.IsNullOrEmpty(contentNode.LayoutSlotName))
										{
											RulePart controlPart;
											if (childNode.TryGet<RulePart>(Customizations.Parts.ControlAttribute.Key, out controlPart))
											{
												RulePartObject objectControlPart = controlPart as RulePartObject;
												if (objectControlPart != null)
												{
													if (objectControlPart.ObjRef.EntityKey != ObjClass.Attribute)
													{
														continue;
													}
												}
												else
												{
													continue;
												}
												if (dynamicLayoutAttributesLookup == null)
												{
													dynamicLayoutAttributesLookup = new Dictionary<Guid, String>();
												}
												if (!dynamicLayoutAttributesLookup.ContainsKey(objectControlPart.ObjRef.EntityKey))
												{
													dynamicLayoutAttributesLookup.Add(objectControlPart.ObjRef.EntityKey, contentNode.LayoutSlotName);
												}
                                                // For control nodes, the attribute's BasedOn chain
                                                // is walked, and each base's data item attributes
                                                // are mapped to the same slot. The exclude list and
                                                // an unresolved base end the walk, so a chain that
                                                // loops back stops instead of repeating.
                                                if (contentNode is ControlNode)
                                                {
                                                    AttributeNode contentNodeAtt;
                                                    if (objectControlPart.ObjRef.Get(out contentNodeAtt))
                                                    {
                                                        IList<Guid> exclude = new List<Guid>();
                                                        exclude.Add(objectControlPart.ObjRef.EntityKey);
                                                        while (contentNodeAtt.BasedOn != null)
                                                        {
                                                            contentNodeAtt = contentNodeAtt.BasedOn.ObjKey.GetBase<AttributeNode>();
                                                            if (contentNodeAtt == null || exclude.Contains(contentNodeAtt.Key))
                                                            {
                                                                break;
                                                            }
                                                            exclude.Add(contentNodeAtt.Key);
                                                            foreach (DataItem dataItem in contentNodeAtt.DataItems)
                                                            {
                                                                foreach (DataItemAtt dataItemAtt in dataItem.Items.OfType<DataItemAtt>())
                                                                {
                                                                    if (!dynamicLayoutAttributesLookup.ContainsKey(dataItemAtt.AttributeKey))
                                                                    {
                                                                        dynamicLayoutAttributesLookup.Add(dataItemAtt.AttributeKey, contentNode.LayoutSlotName);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
											}
										}
									}
								}
								// Nested layouts reported by the builder are copied in, and Add
								// requires that their references are not present already.
								if (layoutBuilder.NestedLayouts.Count > 0)
								{
									if (nestedLayouts == null)
									{
										nestedLayouts = new Dictionary<KBObjectReference, String>();
									}
									foreach (KeyValuePair<KBObjectReference, String> nestedLayout in layoutBuilder.NestedLayouts)
									{
										nestedLayouts.Add(nestedLayout.Key, nestedLayout.Value);
									}
								}
                                // For loaded event actions, a Guid.Empty value removes the entry
                                // and any other value overwrites it. For BC events below, a
                                // non-empty value is added only when the key is absent, so the
                                // first value is kept.
                                if (layoutBuilder.LoadedEventActions.Count > 0)
                                {
                                    if (loadedEventActions == null)
                                    {
                                        loadedEventActions = new Dictionary<KBObjectReference, Guid>();
                                    }
                                    foreach (KeyValuePair<KBObjectReference, Guid> loadedEventAction in layoutBuilder.LoadedEventActions)
                                    {
                                        if (loadedEventAction.Value == Guid.Empty)
                                        {
                                            loadedEventActions.Remove(loadedEventAction.Key);
                                        }
                                        else
                                        {
                                            loadedEventActions[loadedEventAction.Key] = loadedEventAction.Value;
                                        }
                                    }
                                }
                                if (layoutBuilder.BCEvents.Count > 0)
                                {
                                    if (bcEvents == null)
                                    {
                                        bcEvents = new Dictionary<KBObjectReference, Guid>();
                                    }
                                    foreach (KeyValuePair<KBObjectReference, Guid> bcEvent in layoutBuilder.BCEvents)
                                    {
                                        if (bcEvent.Value == Guid.Empty)
                                        {
                                            bcEvents.Remove(bcEvent.Key);
                                        }
										else if( !bcEvents.ContainsKey(bcEvent.Key) )
										{
                                            bcEvents[bcEvent.Key] = bcEvent.Value;
                                        }
                                    }
                                }
                                // Returns after the first web panel reference that builds without
                                // an exception.
                                return result;
						}
						catch (Exception e)
						{
							Trace.WriteLine(e);
						}
                    }
                }
            }
            // Also reached when no child references a web panel or when every attempt threw.
            return result;
        }

        #endregion

        #region IGetDefaultValue Members

        /// <summary>
        /// Finds a default value from this node's control parts, in child order. The first
        /// constant, variable, code constant or other non-object part decides the result directly.
        /// Object parts are taken out of this node's rule while the dynamic methods are evaluated,
        /// and the finally block puts back every part still marked as removed, so the rule is
        /// restored on any exit. With no control parts the result is null.
        /// </summary>
        object INodeGetDefaultValue.GetDefaultValue(bool resolveVariables)
        {
            // A root generator object in the editor role over the current KB gives the rules
            // context its generation context.
            GeneratorObject generatorObject = GeneratorObject.CreateRoot(ObjectDesignerUtils.GetCurrentKB(), GeneratorRole.Editor, null);
            GenerationContext ctx = GenerationContext.Create("Default Value", generatorObject);
            ObjectDesignerRulesContext rulesContext = new ObjectDesignerRulesContext(ctx, new GeneratorVisibility(generatorObject), generatorObject, this, false);
            GxRule rule = this.Rule;
            IList<RulePart> controlparts;
            List<KeyValuePair<RulePart,BaseDesignerNode>> controls = new List<KeyValuePair<RulePart, BaseDesignerNode>>();
            // All of the children's ControlAttribute parts are collected first, each paired with
            // its child, before any part is removed from this node's rule.
            foreach (BaseDesignerNode child in this.GetChildrenSet<BaseDesignerNode>())
            {
                if (child.TryGet<RulePart>(Customizations.Parts.ControlAttribute.Key, out controlparts))
                {
                    foreach (RulePart part in controlparts)
                    {
                        controls.Add(new KeyValuePair<RulePart, BaseDesignerNode>(part, child));
                    }
                }
            }
            // removedParts tracks exactly the parts currently taken out, so the finally block adds
            // back only those.
            List<RulePart> removedParts = new List<RulePart>();
            try
            {
                foreach (KeyValuePair<RulePart, BaseDesignerNode> kvp in controls)
                {
                    if (kvp.Key is RulePartObject)
                    {
                        rule.RemovePart(Customizations.Parts.ControlAttribute.Key, ((RulePartObject)kvp.Key).ObjRef);
                        removedParts.Add(kvp.Key);
                        // Enumerating the dynamic methods also runs their side effect of creating
                        // or updating this node's layout-definition action child.
                        foreach (GeneratorMethod method in ((IDynamicMethodsGenerator)this).GenerateDynamicMethods(ctx))
                        {
                            foreach (MethodRule methodRule in method.Rules)
                            {
                                rulesContext.MethodContainsStatement = false;
                                rulesContext.VariablesAssignedInMethod.Clear();
                                foreach (RulePart rulePart in methodRule.Rule.Parts)
                                {
                                    rulesContext.CalculateMethodRulesAndEvents(bypartmethods, rulePart, false);
                                }
                                // The part is put back before the result is checked. A method that
                                // contains a statement returns its rule, and a single-statement
                                // method removes the part again so that the finally block restores
                                // it.
                                if (removedParts.Remove(kvp.Key))
                                    rule.AddPart(kvp.Key);
                                if (rulesContext.MethodContainsStatement)
                                {
                                    return methodRule.Rule;
                                }
                                else if (methodRule.Statements.Count == 1)
                                {
                                    rule.RemovePart(Customizations.Parts.ControlAttribute.Key, ((RulePartObject)kvp.Key).ObjRef);
                                    removedParts.Add(kvp.Key);
                                }
                            }
                        }
                    }
                    else if (kvp.Key is RulePartGXConstant)
                    {
                        return ((RulePartGXConstant)kvp.Key).GeneratedOperand;
                    }
                    else if (kvp.Key is RulePartVariable)
                    {
                        // Variable parts resolve to ID plus _Object, matching the private variable
                        // names that GenerateVariables creates.
                        return ((RulePartVariable)kvp.Key).ID + "_Object";
                    }
                    else if (kvp.Key is RulePartCodeConstant)
                    {
                        return ((RulePartCodeConstant)kvp.Key).Value;
                    }
                    else
                    {
                        // Any remaining part is treated as a no-op part, and the default value of
                        // its attribute is computed at this node's location.
                        return gxDefaultValue.GetDefaultValue(((RulePartNoOp)kvp.Key).NoOpAttribute.GetReference(), this.LocationNode, true);
                    }
                }
            }
            finally
            {
                foreach (RulePart removedPart in removedParts)
                {
                    rule.AddPart(removedPart);
                }
            }   
            // Reached when there are no control parts, or when every part is an object part for
            // which no method returned a rule.
            return null;
        }

        #endregion
    }
}
