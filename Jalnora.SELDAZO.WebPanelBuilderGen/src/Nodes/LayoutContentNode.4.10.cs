/*
 * Supplies the variables a layout content node adds to the generated form. If the node is based on
 * an SDT, the first variable is typed by that SDT. After it come copies of the auxiliary variables
 * declared by the root of the referenced dynamic layout. The node also declares layout variable
 * nodes as its only child type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Framework;
using Artech.Common;

using VariableVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum;
using Artech.Genexus.Common.Parts;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.DynamicInvisibleSection, ControlVisibilityType_Enum.None, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Local, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode,INodeGetDefaultValue, IContentPageProperties
	{

		/// <summary>
		/// Explicit interface implementation, so this member is reached only through
		/// IChildNodeTypes.
		/// </summary>
		IEnumerable<Type> IChildNodeTypes.ChildNodeTypes
		{
			get
			{
				yield return typeof(LayoutVariableNode);
			}
		}
		/// <summary>
		/// Iterator method: no model lookup or variable creation happens until the caller
		/// enumerates, and each enumeration builds new variables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				SDT sdt = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				Variable var = new Variable(varPart);
				// The new variable takes its type from the SDT, set as an internal custom type.
				var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.INTERNAL));
				// The key "SDTVariable" matches the VariableDef attribute on the class, which
				// links this variable to that declaration.
				yield return new FormVariable(var, "SDTVariable");
			}
			// The cast requires the dynamic layout's designer root to be a
			// LayoutDefinitionRootNode.
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable auxiliarVariable in layoutRoot.GetAuxiliarVariables())
			{
				// Each auxiliary variable is cloned against varPart instead of being yielded
				// directly, and its original name serves as the key.
				yield return new FormVariable((Variable)auxiliarVariable.Clone(varPart), auxiliarVariable.Name);
			}
		}
	}
}
