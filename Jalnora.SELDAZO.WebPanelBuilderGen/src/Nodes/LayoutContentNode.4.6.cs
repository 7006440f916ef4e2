/*
 * Makes a layout-content designer node supply its commands, its generated method and variable node
 * types, its form variables and a web form header, and guards the deletion of variables. The
 * variables come from an optional SDT the node is based on, plus the auxiliary variables of the
 * dynamic layout it references. Deletion checks the node's LayoutVariableNode descendants against
 * the slot names of the layout's controls. It rejects a matching variable by throwing a
 * DesignerException rather than by returning false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Services.ObjectList;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.TheExtensions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("InvisibleControlsSection", ControlType_Enum.DomainListElement, ControlVisibilityType_Enum.InvisibleControl, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.InvisibleControl, "{InternalName}_SDT", true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    [NodeDefinitionAttribute("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
        {
            // The change-layout command is offered only when the parent is not a grid node. The
            // open command is offered in both cases.
            if (!(Parent is BaseGridNode))
                yield return new CommandChangeLayout();
            yield return new CommandOpenLayout();
        }

        IEnumerable<Type> IDynamicMethodsGenerator.GetMethods()
        {
            yield return typeof(LayoutVariableNode);
        }

        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            // The SDT variable is produced only when BasedOnSDT is set. Its name "SDTVariable"
            // matches the VariableDef attribute on the class.
            if (this.BasedOnSDT != null)
            {
                var sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

                Variable sdtVariable = new Variable(varPart);
                // Typing the new variable with the SDT as its custom type makes it a variable of
                // that structured type.
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));

                yield return new FormVariable(sdtVariable, "SDTVariable");
            }

            // Resolves the DynamicLayout reference to its KB object and takes the root of that
            // object's FormDesignerPart. The direct cast throws InvalidCastException if the root
            // is not a LayoutDefinitionRootNode.
            var layoutRoot = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach(var variable in layoutRoot.GetAuxiliarVariables())
            {
                // Each auxiliary variable is cloned into varPart and keeps its own name.
                yield return new FormVariable(variable.Clone(varPart), variable.Name);
            }
        }

        IEnumerable<UDMNodeType> IDynamicVariablesGenerator.GetNodeTypes()
        {
            yield return new UDMNodeType(typeof(LayoutVariableNode));
        }

        bool INodeIsVisibleProperty.IsVisible(string propertyName)
        {
            // Hides BASEDONSDT from the property view while every other property stays visible.
            // The comparison is case-sensitive.
            if (propertyName.Equals(LayoutContentNodeProperties.BASEDONSDT))
            {
                return false;
            }
            return true;
        }

        void IAbstractWebFormGenerator.GenerateHeader(AbstractWebFormGeneratorHeaderContext context)
        {
            // Header generation is handed to a new BaseAWFEventsGenerator, called through the
            // interface.
            BaseAWFEventsGenerator header = new BaseAWFEventsGenerator();
            ((IAbstractWebFormGenerator)header).GenerateHeader(context);
        }

        LayoutDefinitionRootNode ILayoutContent.DynamicLayout
        {
            get
            {
                // Yields null when the layout part's root is of another type.
                return this.DynamicLayoutPart.RootElement as LayoutDefinitionRootNode;
            }
        }

        bool ICanDeleteChildNode.CanDelete(KBObject nodeObject)
        {
            // Only variables are checked; any other object may always be deleted.
            if (nodeObject is Variable)
            {
                // Builds the slot names of control nodes that accept LayoutVariableNode children.
                // The query is lazy, so it is re-run on each Contains call in the filter below.
                IEnumerable<string> slotsInWebForm = this.DynamicLayoutPart.RootElement
                    .GetDescendants<BaseDynamicLayoutNode>(node => (node as BaseDynamicLayoutNode).IsControl)
                    .Where(bdln => bdln.AllowedChildren.Contains(typeof(LayoutVariableNode)))
                    .Select(lcn => (lcn as BaseDynamicLayoutNode).LayoutName);

                return FilterVariablesNotInWebForm(nodeObject as Variable);
            }
            return true;

            /// <summary>
            /// Filtra las variables que no están en ningún <see cref="LayoutVariableNode"/> con puntos de inserción en el Web Form
            /// </summary>
            /// <param name="variableObject">Variable a eliminar</param>
            /// <returns>True si no hay un punto de inserción cara a la variable en el Web Form, y False si lo hay</returns>
            bool FilterVariablesNotInWebForm(Variable variableObject)
            {
                // Visits descendants whose slot name is empty or is not among the collected slot
                // names. For example, with slots {"A","B"}, nodes with slot "C" or no slot are
                // visited, while a node with slot "A" is skipped.
                foreach (var node in this.GetDescendants<LayoutVariableNode>(lv =>
                       String.IsNullOrEmpty(lv.LayoutSlotName) || !System.Linq.Enumerable.Contains<string>(slotsInWebForm, lv.LayoutSlotName)))
                {
                    if (GetVariableName(node) == variableObject.Name)
                    {
                        // The error caption is the LayoutVariableNode designer type name with
                        // language keywords replaced. It is formatted together with the variable
                        // name and this node's internal name.
                        NodeDefinitionAttribute att = (NodeDefinitionAttribute)typeof(LayoutVariableNode)
                                                        .GetAttribute(typeof(NodeDefinitionAttribute), false, true);
                        string caption = this.FormDesignerPart.Language.ReplaceKeywords(att.DesignerTypeName);
                        var format = Jalnora.SELDAZO.WebPanelBuilderGen.Messages.WPBCannotDeleteVariable;
                        throw new DesignerException(String.Format(format, variableObject.Name, this.InternalName, caption));
                    }
                }
                return true;
            }

            string GetVariableName(LayoutVariableNode node)
            {
                // A node without a referenced attribute yields a null name.
                object attribute = node.Attribute;
                if (attribute == null)
                    return null;
                else
                {
                    // The name is read from the NAME property of the referenced variable's source.
                    return (string)(attribute as ReferencedVariable).Source.GetProperty(VariableProperties.NAME);
                }
            }
        }

#region Default property

        String INodeGetDefaultValue.GetDefaultValue(KBObject kbObject, IKBService requestedService)
        {
            // Returns an empty default whatever the object or requested service.
            return String.Empty;
        }

#endregion
    }    
}
