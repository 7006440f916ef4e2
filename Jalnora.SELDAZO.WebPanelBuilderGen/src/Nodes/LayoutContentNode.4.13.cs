/*
 * Supplies a layout content node's dynamic form variables as a lazy sequence. When an SDT is
 * configured, it first yields a collection variable typed on that SDT. It then yields one entry
 * per auxiliary variable declared by the root node of the referenced dynamic layout's designer
 * part.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent",
    typeof(LanviRa.Resources.Icons),
    InternalNameVisible = false, CaptionProperties = "DynamicLayout",
    ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection",
    ControlType_Enum.GXUserControl,
    ControlVisibilityType_Enum.Invisible,
    "{InternalName}_InvisibleControlsSection",
    true)]
    [VariableDef("SDTVariable",
        VariableVisibilityType_Enum.Invisible,
        "{InternalName}_SDT",
        true)]
    internal partial class LayoutContentNode :
        BaseDesignerNode,
        IGetCommands,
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

        #region IDynamicVariablesGenerator Members

        /// <summary>
        /// As an iterator, the SDT and layout lookups run only when the caller enumerates, so the
        /// results reflect the property values at that moment.
        /// </summary>
        public IEnumerable<FormVariable> GetDynamicVars(VariablesPart varPart)
        {
            // vars del basedon para adentro.
            if (BasedOnSDT != null)
            {
                SDT v = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                Variable var = new Variable(varPart);
                // The custom type is built from the SDT with eDBType.COLLECTION, so the variable
                // holds a collection of SDT items rather than a single item.
                var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(v, eDBType.COLLECTION));
                // The "SDTVariable" key matches the VariableDef declared on this class.
                yield return new FormVariable(var, "SDTVariable");
            }

            // obtengo lo proveniente del layout
            LayoutDefinitionRootNode node = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach (Variable layoutVar in node.GetAuxiliarVariables())
            {
                // Clone receives varPart, and the layout variable's own name becomes the form
                // variable key.
                FormVariable f = new FormVariable(layoutVar.Clone(varPart), layoutVar.Name);
                yield return f;
            }
        }

        #endregion
    }
}
