/*
 * Supplies a layout content node's designer commands and the variables it contributes to
 * generation. Commands depend on where the node sits, and the open-layout command is always
 * offered. Variables come in two kinds: a fixed variable definition type, and variables built on
 * demand for a given variables part. The built ones are an optional variable typed by the SDT in
 * BasedOnSDT, followed by copies of the auxiliary variables declared by the layout object named in
 * DynamicLayout.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, typeof(LanviRa.Resources.Icons), "LayoutContent", InternalNameVisible = false, CaptionProperties = new string[]{ "DynamicLayout" }, ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.IsExternal, "{InternalName}_SDT", true)]
    [ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Default, "{InternalName}_InvisibleControlsSection", true)]

    partial class LayoutContentNode : BaseDesignerNode, IGetCommands,
                              IDynamicMethodsGenerator,
                              IMethodsGenerator,
                              IVariablesGenerator,
                              IDynamicVariablesGenerator,
                              INodeIsVisibleProperty,
                              IAbstractWebFormGenerator,
                              ILayoutContent,
                              ICanDeleteChildNode,
                              INodeGetDefaultValue,
                              IContentPageProperties
    {
        // Yielded lazily; the change-layout command is withheld when the parent is a grid node.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(Parent is BaseGridNode))
                yield return new CommandChangeLayout();

            yield return new CommandOpenLayout();
        }

        #region IVariablesGenerator Members

        public IEnumerable<Type> GetVarDefs()
        {
            yield return typeof(LayoutVariableNode);
        }

        #endregion //IVariablesGenerator Members

        #region IDynamicVariablesGenerator Members


        // Enumeration is lazy, so the KB lookups run only as the caller iterates; any SDT variable
        // is produced before the layout's auxiliary variables.
        public IEnumerable<FormVariable> GetEnumerator(VariablesPart varPart)
        {
            LayoutDefinitionRootNode rootNode;

            if (BasedOnSDT != null)
            {
                Variable sdtVariable = new Variable(varPart);
                SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.NULL));
                // The key "SDTVariable" matches the VariableDef attribute on the class, tying this
                // variable to its "{InternalName}_SDT" definition.
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }

            // The cast requires the form designer part's root element of the DynamicLayout object
            // to be a LayoutDefinitionRootNode, and throws InvalidCastException otherwise.
            rootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            // Each variable is cloned into varPart and keyed by its own name.
            foreach (Variable variable in rootNode.GetAuxiliarVariables())
                yield return new FormVariable(variable.Clone(varPart), variable.Name);
        }

        #endregion // IDynamicVariablesGenerator Members
    }
}
