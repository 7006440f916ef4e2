/*
 * Supplies the variables and method types this node adds to the generated web panel. Variable
 * generation yields a variable typed by the node's base SDT, when one is set, followed by copies
 * of the auxiliary variables of the layout object named in DynamicLayout; no method types are
 * supplied.
 */
extern alias webpanel;

using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;

using webpanel::Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible=false, CaptionProperties="DynamicLayout", ManagesChildrenSet=true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Button, ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Output, "{InternalName}_SDT", true)]
	partial class LayoutContentNode: BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, 
		IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, 
		INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue,
		IContentPageProperties

	{

		/// <summary>
		/// As an iterator, the body runs only while the caller enumerates the result, so the
		/// knowledge base lookups happen at that point rather than when the method is called.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// The key "SDTVariable" matches the name declared by the class's VariableDef
			// attribute, which links this variable to that definition.
			if (BasedOnSDT != null)
			{
				Variable sdtVariable = new Variable(varPart);
				SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
			// gets variables from dynamic layout defined on the DynamicLayout Property
			LayoutDefinitionRootNode dynamicLayoutRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
			foreach (Variable variable in dynamicLayoutRoot.GetAuxiliarVariables())
			{
				// Each auxiliary variable is cloned against the target varPart and keyed by its
				// own name.
				yield return new FormVariable(variable.Clone(varPart), variable.Name);
			}
		}

		IEnumerable<Type> IMethodsGenerator.GetMethodsNames()
		{
			// Yields an empty sequence rather than null, so callers can enumerate the result
			// directly.
			yield break;
		}
	}
}
