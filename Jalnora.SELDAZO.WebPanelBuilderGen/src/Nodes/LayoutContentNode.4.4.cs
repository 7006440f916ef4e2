/*
 * Supplies part of a layout-content designer node's behavior: the commands it offers, the node
 * type its dynamic variables come from, and the form variables it adds. Variable generation first
 * adds an SDT-typed variable when the node is based on an SDT. It then copies each auxiliary
 * variable declared by the root node of the referenced dynamic layout's form designer part into
 * the caller's variables part. All results come from iterators, so nothing is looked up until a
 * caller enumerates them.
 */
using System.Collections.Generic;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Definitions;
using Jalnora.Common.Framework.Organizer;
using Jalnora.Common.Interfaces;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Passive, ControlVisibilityType_Enum.NonState, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.NonState, "{InternalName}_SDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{

		#region IGetCommands Members

		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.BaseDesignerNodeCommands
		{
			get
			{
				// Exactly one command is yielded: a node whose parent is a grid gets the
				// open-layout command, and any other parent gets the change-layout command.
				if (this.Parent is BaseGridNode)
					yield return new CommandOpenLayout();
				else
					yield return new CommandChangeLayout();
			}
		}

		#endregion
		#region IDynamicVariablesGenerator Members

		/// <summary>
		/// Only LayoutVariableNode is reported as a node type that generates dynamic variables.
		/// </summary>
		IEnumerable<System.Type> IDynamicVariablesGenerator.VariableTypeNodes
		{
			get
			{
				yield return typeof(LayoutVariableNode);
			}
		}

		#endregion
		#region IVariablesGenerator Members

		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// The SDT variable is emitted only when a base SDT is set; its name "SDTVariable"
			// matches the VariableDef attribute on the class.
			if (BasedOnSDT != null)
			{
				Variable sdtVariable = new Variable(varPart);
				SDT sDT = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sDT, eDBType.GX_SDT));
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(sdtVariable, "SDTVariable");
			}

			// The cast assumes the layout's form designer root is a LayoutDefinitionRootNode; any
			// other root throws InvalidCastException while the caller enumerates.
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootNode;
			using (IEnumerator<Variable> enumerator = layoutRoot.GetAuxiliarVariables().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Variable auxVariablesDefinition = enumerator.Current;
					//there is the need to define a FormVariable
					Variable auxVariable = auxVariablesDefinition.Clone(varPart);	//We need a copy, the same variable object cannot be shared
					// Each clone is paired with the source definition's name.
					yield return new FormVariable(auxVariable, (string)auxVariablesDefinition.Name);
				}
			}
		}

		#endregion
	}
}
