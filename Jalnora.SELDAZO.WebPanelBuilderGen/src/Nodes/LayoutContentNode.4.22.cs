/*
 * Supplies the variables, context-menu commands, child-deletion rule and a default property value
 * for a designer node that hosts a dynamic layout. GetFormVariables first yields an SDT-typed
 * variable when the node is based on an SDT. It then yields clones of the auxiliary variables
 * declared by the layout definition's root node. CanDeleteChild checks a layout variable's slot
 * name against the slotsInWebForm collection. GetDefaultValue answers only for procedural
 * functions applied to layout variable nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible=false, ManagesChildrenSet=true, CaptionProperties="DynamicLayout")]	
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.GENERIC, ControlVisibilityType_Enum.NEVER, "{InternalName}_InvisibleControlsSection", true)] 
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.NEVER, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode: BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region IVariablesGenerator Members

		IEnumerable<FormVariable> IVariablesGenerator.GetFormVariables(VariablesPart varPart)
		{
			// The SDT variable is produced only when BasedOnSDT is set, and its name "SDTVariable"
			// matches the VariableDef attribute on the class.
			if (BasedOnSDT != null)
			{
				Variable variable = new Variable(varPart); 
				SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(variable, "SDTVariable");
			}			

			// Loads the object referenced by DynamicLayout and reads the root element of its
			// designer part. Because this is an iterator, that work runs only once enumeration
			// reaches here, and the cast throws if the root is another node type.
			LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;			
			
			foreach (Variable variable2 in layoutNode.GetAuxiliarVariables())
			{
				Variable vValue;
				// Each auxiliary variable is cloned against varPart and yielded under the source
				// variable's own name.
				vValue = (Variable)variable2.Clone(varPart);
				yield return new FormVariable(vValue, variable2.Name);
			}			
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Preview is visible in services mode, has no toolbar button group, and passes this node
		/// and its description to the command.
		/// </summary>
		[NodeCommand(ExecutionInSelectedState = NodeExecutionInSelectedState.RelativeState, HasToolbarButtonGroup = false,
			Description = Commands.ContextMenu.PreviewLayoutDescription, ResourceManager = typeof(Commands.ContextMenu))]
		[NodeCommandKey(ContextMenu.WPB.PreviewLayout)]
		[NodeCommandVisibility(NodeCommandVisibilityModeFlags.Services)]
		public NodeCommand PreviewLayoutCommand()
		{
			return new PreviewLayoutCommand(this, Description);
		}

		/// <summary>
		/// Maximize is bound to F10 in normal mode, while Minimize below uses Ctrl+F10 and is
		/// visible only in services mode.
		/// </summary>
		[NodeCommand(ExecutionInSelectedState = NodeExecutionInSelectedState.RelativeState, ShortCut = System.Windows.Forms.Keys.F10,
			Description = Commands.ContextMenu.MaximizeLayoutDescription, Image = Icons.MAXIMIZE_BITMAP_NAME, ResourceManager = typeof(Commands.ContextMenu))]
		[NodeCommandVisibility(NodeCommandVisibilityModeFlags.Normal)]
		public NodeCommand MaximizeLayout()
		{
			return new MaximizeLayoutCommand();
		}

		[NodeCommand(ExecutionInSelectedState = NodeExecutionInSelectedState.RelativeState, ShortCut = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F10,
			Description = Commands.ContextMenu.MinimizeLayoutDescription, Image = Icons.MINIMIZE_BITMAP_NAME, ResourceManager = typeof(Commands.ContextMenu))]
		[NodeCommandVisibility(NodeCommandVisibilityModeFlags.Services)]
		public NodeCommand MinimizeLayout()
		{
			return new MinimizeLayoutCommand();
		}

		#endregion

		#region ICanDeleteChildNode Members

		bool ICanDeleteChildNode.CanDeleteChild(BaseDesignerNode childNode)
		{
			if (childNode is LayoutVariableNode)
			{
				// A layout variable may be deleted when it has no slot name, or when its slot is
				// absent from slotsInWebForm. For example, slot "Header" present in slotsInWebForm
				// blocks deletion.
				return (string.IsNullOrEmpty(((LayoutVariableNode)childNode).LayoutSlotName) || 
					(!string.IsNullOrEmpty(((LayoutVariableNode)childNode).LayoutSlotName) && !slotsInWebForm.Contains(((LayoutVariableNode)childNode).LayoutSlotName))); 
			}

			// Child nodes of any other type can always be deleted.
			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		public object GetDefaultValue(object referenceNode, object entity, string propertyName)
		{
			Function vType = referenceNode as Function;

			// A value is returned only for a procedural function whose entity is a
			// LayoutVariableNode with an attribute: the attribute's name resolved in the model.
			if (vType != null && vType.Type == FunctionType.Procedural)
			{
				LayoutVariableNode variableNode = entity as LayoutVariableNode;

				if (variableNode != null)
				{
					KBObjectReference attribute = variableNode.Attribute;
					if (attribute != null)
					{
						return attribute.GetName(base.FormDesignerPart.Model);
					}
				}
			}

			// Every other case, including a variable node without an attribute, yields null.
			return null;
		}

		#endregion
	}
}
