/*
 * Supplies part of the layout content designer node's behaviour: the commands it offers and the
 * form variables it contributes. Unless the node sits under a grid, a change-layout command comes
 * before the open-layout command. Variables come from two sources: an optional variable typed by
 * the SDT in BasedOnSDT, then copies of the auxiliary variables declared by the layout definition
 * that DynamicLayout refers to.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Visualization;
using Jalnora.Genexus.Common.Visualization.Actions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.GeneratorBase;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, ManagesChildrenSet=true, CaptionProperties="DynamicLayout")]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Hidden, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Hidden, "{InternalName}_SDT", true)]
    internal partial class LayoutContentNode : BaseDesignerNode, 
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
        #region Interfaces implementation

            #region IGetCommands Members

            /// <summary>
            /// An iterator, so commands are created on each enumeration. Under a BaseGridNode
            /// parent only CommandOpenLayout is returned; otherwise CommandChangeLayout comes
            /// first, then CommandOpenLayout.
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

            #region IVariablesGenerator Members

            /// <summary>
            /// An iterator, so the knowledge base lookups below run only when the caller enumerates
            /// the result. The SDT variable, when present, is always yielded before the layout's
            /// auxiliary variables.
            /// </summary>
            public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
            {
                if (this.BasedOnSDT != null)
                {
                    SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

                    Jalnora.Genexus.Common.Variable variable = new Variable(varPart);
                    // Setting ATTCUSTOMTYPE gives the new variable the type of the SDT resolved
                    // above, with the SDT database type.
                    variable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.GX_SDT));

                    // The "SDTVariable" key matches the VariableDef attribute on the class, which
                    // declares it hidden and named {InternalName}_SDT.
                    yield return new FormVariable(variable, "SDTVariable");
                }

                // Unlike BasedOnSDT, DynamicLayout is read without a null check. The root element
                // of the layout's FormDesignerPart is cast directly, so a root of another type
                // throws InvalidCastException.
                LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
                foreach (Variable layoutVariable in layoutRootNode.GetAuxiliarVariables())
                {
                    // Each auxiliary variable is copied into varPart and keyed by its own name,
                    // rather than by a ControlDef or VariableDef key.
                    yield return new FormVariable(new Variable(layoutVariable, varPart), layoutVariable.Name);
                }
            }

            #endregion

        #endregion
    }
}
