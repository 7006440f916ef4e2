/*
 * Describes a layout content node in a web panel designer: the controls, variables and event
 * method names that are generated for it, read from its current child nodes. GetSDTProperties
 * gives an SDT-typed variable when the layout is not fed by a variable and its text child is based
 * on an attribute. DynamicPropertiesDefinitionGenerator gives button controls for action nodes and
 * text block controls for text blocks tied to variable slots. GetMethodNames gives click handler
 * names that line up with the button names. Every generator is an iterator, so the child nodes are
 * read when the caller enumerates, not when the method is called.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutText;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutVariable;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodesTextblockVariables;
using Jalnora.LanviRa.Utils;
using Jalnora.Udm.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.UserControls;
using System.Linq;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes register the node and declare a fixed private control and a fixed SDT
	/// variable, both named from the internal name; the SDT variable here uses the same name and
	/// pattern that GetSDTProperties fills in with a concrete type.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection",
	ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable",
        VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
                                        IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator,
										ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
		#region IVariablesGenerator overrides

		/// <summary>
		/// Explicit interface members, reachable only through the interface; each one forwards to a
		/// private iterator in this class.
		/// </summary>
		IEnumerable<ControlDefAttribute> IDynamicVariablesGenerator.GetDynamicVariablesProperties()
		{
			return DynamicPropertiesDefinitionGenerator();
		}

		IEnumerable<VariableDefAttribute> IDynamicVariablesGenerator.GetDynamicVariablesPropertiesForSDT()
		{
			return GetSDTProperties();
		}

		/// <summary>
		/// Yields no definition or one. It yields one only when LayoutDynamic is false and the
		/// LayoutTextNode child has an Attribute whose entity key is of type Attribute; any other
		/// key type, or no attribute, yields nothing.
		/// </summary>
		private IEnumerable<VariableDefAttribute> GetSDTProperties()
		{
			if (!LayoutDynamic)
			{			
				LayoutTextNode layout = GetChildNode<LayoutTextNode>();
				EntityKey base_obj;
				if (layout.Attribute == null)
					base_obj = null;
				else
					base_obj = layout.Attribute.EntityKey;

				if (base_obj != null && base_obj.Type == ObjClass.Attribute)
				{
					// The reference is built from a new EntityKey with the same type and id, and
					// its Name becomes the SDT type of the variable.
					KBObjectReference refs = new KBObjectReference(new EntityKey(base_obj.Type, base_obj.Id));
					if (refs != null)
					{
						// Same name, visibility and "{InternalName}_SDT" pattern as the
						// class-level VariableDef, completed here as a single, non-collection SDT
						// variable.
						VariableDefAttribute varDefinition = new VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true);
						varDefinition.DataType = DataType_Enum.SDT;
                        varDefinition.IsCollection = false;
                        varDefinition.SDTType = refs.Name;

						yield return varDefinition;
					}
				}
			}
		}

		/// <summary>
		/// True only when a LayoutVariableNode child exists and its Source is Variable; with no
		/// such child the layout counts as not dynamic.
		/// </summary>
		private bool LayoutDynamic
		{
			get
			{
				LayoutVariableNode layoutNode = GetChildNode<LayoutVariableNode>();
                return (layoutNode != null && layoutNode.Source == DynamicLayoutVariableSourceEnum.Variable);
			}
		}

		/// <summary>
		/// Works in two passes over ChildNodes: the first yields button controls for action nodes,
		/// the second yields text block controls for text blocks whose text names a variable of a
		/// variable-sourced slot.
		/// </summary>
		private IEnumerable<ControlDefAttribute> DynamicPropertiesDefinitionGenerator()
		{
            // Shared across every action node in the first pass, so an attribute key yields a
            // button only once, for the first action node and variable slot that reach it.
            List<EntityKey> usedAttsKeys = new List<EntityKey>();
			
			foreach (var s in ChildNodes)
			{
				if (s is DynamicLayoutActionNode)
				{
					var actionDefinition = (s as DynamicLayoutActionNode).LayoutSlotName;
					string actionAttrKey = s.InternalName;
					// An action node whose slot name equals its own internal name is skipped
					// entirely.
					if (actionDefinition != actionAttrKey)
					{
                        // For each variable-sourced LayoutVariableNode with a slot name different
                        // from the action node's name, attribute children of a transparent,
                        // always-shown action node are turned into buttons; the key check means
                        // later slots add nothing for keys already seen.
                        foreach (var var in this.ChildNodes)
                        {
                            if (var is LayoutVariableNode)
                            {
                                if ((var as LayoutVariableNode).Source == DynamicLayoutVariableSourceEnum.Variable)
                                {
                                    var varDefinition = (var as LayoutVariableNode).LayoutSlotName;
                                    if (varDefinition != null)
                                    {
                                        if (varDefinition != s.InternalName)
                                        {
                                            if (((s as DynamicLayoutActionNode).IsTransparent == true) && ((s as DynamicLayoutActionNode).ShowAlways == true))
                                            {
                                                foreach (var att in s.GetChildrenByType<LayoutDefinitionActionNodeAtt>())
                                                {
                                                    var entityKeyAtt = att.BasedOn?.ObjKey;

                                                    if (entityKeyAtt != null)
                                                    {
                                                        if (usedAttsKeys.Contains(entityKeyAtt))
                                                        {
                                                            continue;
                                                        }

                                                        usedAttsKeys.Add(entityKeyAtt);

                                                        // Control name joins the node and attribute names
                                                        // with no separator, while the target and caption
                                                        // use a dot: action "Act1" with attribute "Save"
                                                        // gives control "Act1Save" and caption "Act1.Save".
                                                        // The category records the slot name that produced
                                                        // it.
                                                        var attIdDefinition = new ControlDefAttribute(s.InternalName + att.Name, ControlType_Enum.Button, ControlVisibilityType_Enum.Private, s.InternalName + @"." + att.Name);
                                                        attIdDefinition.Caption = s.InternalName + @"." + att.Name;
                                                        attIdDefinition.Order = att.Name;
                                                        attIdDefinition.ControlClass = "";
                                                        attIdDefinition.Category = "Layout " + varDefinition;
                                                        attIdDefinition.IsComplementary = true;
                                                        yield return attIdDefinition;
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
			}

			// Prepares the second pass: varNames holds the variable name of every variable-sourced
			// slot, and varAttrs maps a variable name to its attribute text.
			List<string> varNames = new List<string>();
            Dictionary<string, string> varAttrs = new Dictionary<string, string>();
            foreach (var var in this.ChildNodes)
            {
                if (var is LayoutVariableNode)
                {
                    if ((var as LayoutVariableNode).Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        var varDef = (var as LayoutVariableNode).Variable;
                        var attrDef = (var as LayoutVariableNode).Attribute;
                        if (varDef != null)
                        {
                            varNames.Add(varDef);
                        }
                        if (attrDef != null && varDef != null && !varAttrs.ContainsKey(varDef))
                        {
                            // The key is the variable name; slots without a variable name are
                            // skipped, and for a repeated variable name the first slot is kept.
                            varAttrs.Add(varDef, attrDef.ToString());
                        }
                    }
                }
            }
            // Second pass over text block children; a block whose slot name equals its internal
            // name is skipped, as in the action pass.
            foreach (var s in ChildNodes)
			{
				if (s is TextBlockNode)
				{
					var layoutNode = s as TextBlockNode;

					var actionDefinition = layoutNode.LayoutSlotName;
					string actionAttrKey = s.InternalName;
					if (actionDefinition != actionAttrKey)
					{
						string ControlCaption = "";
						var txtbloknode = (s as TextBlockNode);

						if (!(string.IsNullOrEmpty(txtbloknode.Txt)))
						{
							// The caption is the variable name that GetVariableNameFromId returns
							// for the block's Txt; it stays empty when Txt is null or empty, and
							// an empty caption produces no control.
							ControlCaption = GetVariableNameFromId(txtbloknode.Txt);
						}

						string src;
                        if (!string.IsNullOrEmpty(ControlCaption) && (varNames != null))
                        {
                            if (varNames.Contains(ControlCaption))
                            {
                                // src receives the Source text of a layout variable slot; the two
                                // branches below handle the "Attribute" and "Variable" values, and
                                // any other value, including the empty default, yields nothing.
                                DynamicPropertiesTextBlockDefinitionGenerator(s.InternalName, out src);
                                if (src == "Attribute")
                                {
                                    string att;
                                    // Requires the block to use a variable and name an attribute;
                                    // the variable's attribute is then looked up by the caption.
                                    if (layoutNode.VariableUse & !string.IsNullOrEmpty(layoutNode.Attribute) & varAttrs!=null)
                                    {
                                        if (varAttrs.TryGetValue(ControlCaption, out att))
                                        {
                                            if(!string.IsNullOrEmpty(att))
                                            {
                                                // Spaces are removed before comparing, so an
                                                // attribute text "Customer Name" matches a block
                                                // Attribute of "CustomerName".
                                                att = att.Replace(" ", string.Empty);
                                            }
                                            // In the Attribute branch a control is yielded only
                                            // when the block's attribute equals the slot's; it is
                                            // a disabled text block bound to the block's HTMLCode.
                                            if (!string.IsNullOrEmpty(att) & (layoutNode.Attribute == att))
                                            {
                                                var txtblkDefinition = new ControlDefAttribute(layoutNode.InternalName + txtbloknode.Txt, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, layoutNode.InternalName + ".HTMLCode", false);
                                                txtblkDefinition.control = layoutNode.InternalName;
                                                txtblkDefinition.Caption = "Layout: " + layoutNode.InternalName + ", " + "Attribute: " + att;
                                                txtblkDefinition.Order = layoutNode.InternalName;
                                                txtblkDefinition.ControlClass = "";
                                                txtblkDefinition.Enabled = false;
                                                txtblkDefinition.Category = layoutNode.InternalName;

                                                yield return txtblkDefinition;
                                            }
                                        }
                                    }
                                }
                                else if (src == "Variable")
                                {
                                    // In the Variable branch a complementary "VariableID" text
                                    // block with class "attribute-name" is always yielded first,
                                    // before any attribute check.
                                    var txtblkAttDefinition = new ControlDefAttribute(s.InternalName + txtbloknode.Txt + "_VariableID", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, s.InternalName + ".VariableID", false);
                                    txtblkAttDefinition.control = s.InternalName + @"." + "VariableID";
                                    txtblkAttDefinition.Caption = @"Variable: " + s.InternalName + @"." + "VariableID";
                                    txtblkAttDefinition.Order = s.InternalName;
                                    txtblkAttDefinition.ControlClass = "attribute-name";
                                    txtblkAttDefinition.IsComplementary = true;
                                    yield return txtblkAttDefinition;
                                    string att;
                                    if (layoutNode.VariableUse & !string.IsNullOrEmpty(layoutNode.Attribute) & varAttrs != null)
                                    {
                                        if (varAttrs.TryGetValue(ControlCaption, out att))
                                        {
                                            if (!string.IsNullOrEmpty(att))
                                            {
                                                att = att.Replace(" ", string.Empty);
                                            }
                                            // The opposite test to the Attribute branch: the
                                            // HTMLCode text block is yielded only when the block's
                                            // attribute differs from the slot's attribute.
                                            if (!string.IsNullOrEmpty(att) & !(layoutNode.Attribute == att))
                                            {
                                                var txtblkDefinition = new ControlDefAttribute(layoutNode.InternalName + txtbloknode.Txt, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, layoutNode.InternalName + ".HTMLCode", false);
                                                txtblkDefinition.control = layoutNode.InternalName;
                                                txtblkDefinition.Caption = "Layout: " + layoutNode.InternalName + ", " + "Attribute: " + att;
                                                txtblkDefinition.Order = layoutNode.InternalName;
                                                txtblkDefinition.ControlClass = "";
                                                txtblkDefinition.Enabled = false;
                                                txtblkDefinition.Category = layoutNode.InternalName;

                                                yield return txtblkDefinition;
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

        /// <summary>
        /// Leaves src empty when no LayoutVariableNode qualifies; otherwise every
        /// LayoutVariableNode whose slot name differs from the given name overwrites it, so the
        /// last such child in ChildNodes decides the value.
        /// </summary>
        private void DynamicPropertiesTextBlockDefinitionGenerator(string layoutNode, out string src)
        {
            src = "";
            foreach (var s in ChildNodes)
            {
                if (s is LayoutVariableNode)
                {
                    var actionDefinition = (s as LayoutVariableNode).LayoutSlotName;
                    if (actionDefinition != layoutNode)
                    {
                        var source = (s as LayoutVariableNode).Source;

                        src = source.ToString();
                    }
                }
            }
        }

		#endregion

        #region IDynamicMethodsGenerator Members

        /// <summary>
        /// For each transparent action node whose slot name differs from its internal name, yields
        /// one name per attribute child: "Act1" with "Save" gives "Act1SaveClick", the button name
        /// "Act1Save" with "Click" added. ShowAlways and the key check of the button pass do not
        /// apply here.
        /// </summary>
        IEnumerable<string> IDynamicMethodsGenerator.GetMethodNames()
        {
            foreach (var s in ChildNodes)
            {
                if (s is DynamicLayoutActionNode)
                {
                    var actionDefinition = (s as DynamicLayoutActionNode).LayoutSlotName;
                    string actionAttrKey = s.InternalName;
                    if (actionDefinition != actionAttrKey)
                    {
                        {
                            if ((s as DynamicLayoutActionNode).IsTransparent == true)
                            {
                                foreach (var att in s.GetChildrenByType<LayoutDefinitionActionNodeAtt>())
                                {
                                    var attIdDefinition = s.InternalName + att.Name + "Click";
                                    yield return attIdDefinition;
                                }
                            }
                        }
                    }
                }
            }
            yield break;
        }

        #endregion

        #region INodeIsVisibleProperty Members

        bool INodeIsVisibleProperty.VisibleProperty
        {
            // Always reports the node as visible.
            get { return true; }
        }

        #endregion

		#region Virtual

        /// <summary>
        /// Gets the gui aspects that this node supports.
        /// </summary>
        public override GuiAspect SupportedGuiAspects
        {
            // Only the custom GUI aspect is supported.
            get { return GuiAspect.CustomGui; }
        }
        /// <summary>
        /// Gets the commands that this node supports.
        /// </summary>
		public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			// The change-layout command is offered only when the parent is not a BaseGridNode; the
			// open-layout command is always offered, and always last.
			if (!(Parent is BaseGridNode))
			{
				yield return new CommandChangeLayout();
			}
			yield return new CommandOpenLayout();
		}

        /// <summary>
        /// Gets the node types required by this node.
        /// </summary>
        public IEnumerable<Type> GetRequeriedTypes()
        {
            // LayoutVariableNode is the only type this node requires as a child.
            yield return typeof(LayoutVariableNode);
        }
		#endregion

    }
}
