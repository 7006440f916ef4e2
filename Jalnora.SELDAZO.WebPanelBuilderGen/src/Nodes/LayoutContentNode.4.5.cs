/*
 * Describes a layout-content designer node: the node types it refers to, the designer commands it
 * offers, and the form variables it contributes. Variables come from two places, both resolved
 * against the same form designer model: an SDT-typed variable when the node is based on an SDT,
 * then the auxiliary variables declared in the root node of the dynamic layout object's form
 * designer part.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.CodeDom;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "DynamicLayout",
		ManagesChildrenSet = true)
	]
	[CustomCreationProcess(typeof(Jalnora.SELDAZO.WebPanelBuilderGen.Commands.LayoutContentNodeCreationProcess))]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode,  Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
	                                              IDynamicMethodsGenerator,
                                                  IMethodsGenerator,
                                                  IVariablesGenerator,
                                                  IDynamicVariablesGenerator,
                        INodeIsVisibleProperty,IAbstractWebFormGenerator,ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
        public IEnumerable<Type> GetReferencedTypes()
        {
        	// Only one referenced type is reported.
        	yield return typeof(LayoutVariableNode);
        }

		#region Commands

		IEnumerable<IBaseDesignerNodeCommand> Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands.GetCommands() 
		{
			// Nodes under a grid get no change-layout command; the open-layout command is offered
			// whatever the parent.
			if (!(this.Parent is BaseGridNode))
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandChangeLayout();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandOpenLayout();
		}
		#endregion

		#region IVariablesGenerator Members
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(string varPart)
		{
			// With no SDT set, no SDT variable is yielded and only the layout's auxiliary
			// variables follow.
			if (this.BasedOnSDT != null)
			{
				Jalnora.Genexus.Common.Variable v = new Jalnora.Genexus.Common.Variable(varPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				// The variable's custom type points at the SDT object, so the generated variable
				// is typed by that SDT.
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				// The key "SDTVariable" matches the name in this class's VariableDef attribute.
				yield return new FormVariable(v, "SDTVariable");
			}

			// The root node is cast directly, so a root of any other type throws
			// InvalidCastException here.
			LayoutDefinitionRootNode formlayoutdef = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootNode;
			foreach (LayoutDefinitionVariableNode varDefinition in formlayoutdef.GetAuxiliarVariables())
			{
				// Each auxiliary variable is built from the same varPart and keyed by its
				// definition's InternalName.
				yield return new FormVariable(varDefinition.GetVariable(varPart), varDefinition.InternalName);
			}
		}
		#endregion
	}
}
