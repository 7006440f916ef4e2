/*
 * Defines the layout content designer node and the form variables it contributes. Its node
 * attributes declare an internal SDT variable named from the node's internal name and an internal
 * group box for invisible controls. Reading Variables rebuilds the layout children and stores the
 * used attribute keys, and the other partial files depend on that state. The node offers one
 * layout command, accepts only layout variable children and adds no form dependencies. The Dummy
 * property defaults to the first child of the layout definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Design;
using System.Linq;

using LanviRa.Utils;
using LanviRa.Resources;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.UI;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Options.Storage;
using Artech.Common.Properties;
using Artech.Specify.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Checks;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Checks;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DataflowImageProcessorGen;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType.Internal, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType.GroupBox, ControlVisibilityType.Internal, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands,IDynamicMethodsGenerator,IMethodsGenerator, IVariablesGenerator,  IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Exactly one command is yielded: Open Layout when the parent is a grid, Change Layout
		/// otherwise.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (Parent is BaseGridNode)
				yield return new CommandOpenLayout();
			else
				yield return new CommandChangeLayout();

			yield break;
		}

		public IEnumerable<Type> GetAcceptableChildNodeTypes()
		{
			yield return typeof(LayoutVariableNode);
			yield break;
		}


		/// <summary>
		/// Being an iterator, the body runs only when the sequence is enumerated. Each enumeration
		/// rebuilds the children again and appends the used attribute keys to usedAttsKeys again.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.Variables
		{
			get 
			{
				LayoutDefinitionBaseNode layoutDefinition = GetLayoutDefinitionNode();

				// Without a layout definition nothing is yielded, not even the input and output
				// variables.
				if (layoutDefinition == null)
					yield break;
				// gridSource keeps its default of false here, so the static grid row check does
				// not apply.
				if (layoutDefinition is LayoutDefinitionForLayoutContentNode)
					usedAttsKeys.AddRange(generateVariablesClass(layoutDefinition as LayoutDefinitionForLayoutContentNode));
				
				// When the definition has variables of its own, only children whose slot name
				// matches one of them are returned. Otherwise every LayoutVariableNode child is
				// returned. All of these are temporal variables.
				if (layoutDefinition.Items.OfType<LayoutDefinitionVariableNode>().Count() > 0)
				{
					foreach (LayoutVariableNode varDefinition in this.Items.OfType<LayoutVariableNode>().Where(tv => layoutDefinition.Items.OfType<LayoutDefinitionVariableNode>().Any(v => v.InternalName == tv.LayoutSlotName)))
						yield return new FormVariable(varDefinition.Attribute, "{LayoutAttsVars}") { Temporal = true };					
				}
				else
				{
					foreach (LayoutVariableNode varDefinition in this.Items.OfType<LayoutVariableNode>())
						yield return new FormVariable(varDefinition.Attribute, "{LayoutAttsVars}") { Temporal = true};
				}

				// Supplies the internal name that fills the "{InternalName}_SDT" name pattern of
				// the declared SDT variable.
				this.SDTVariable.NameFormatParameters = new object[] { this.InternalName };

				
					// Input variables are returned only when they are referenced, typed by their
					// data type and named by their internal name.
					if ((this as LayoutContentNode).InputVariables.Count > 0 )
					{
						foreach (InputVariableNode variable in (this as LayoutContentNode).InputVariables)
						{
							if (variable.ReferencedType != GenexusReferencedTypes.NotReferenced)
							{								
								yield return new FormVariable(variable.DataType, variable.InternalName);
							}
						}
					}
					// Referenced outputs are also always localized, and their clear setting is
					// derived from their data type.
					if ((this as LayoutContentNode).OutputVariables.Count > 0)
					{
							foreach (OutputVariableNode variable in (this as LayoutContentNode).OutputVariables)
							{
								if (variable.ReferencedType != GenexusReferencedTypes.NotReferenced)
								{
									yield return new FormVariable(variable.DataType, variable.InternalName)
									{
										AlwaysLocalize = true,
										Clear = GetClear(variable.DataType)
									};
								}
							}
	
					}
			}
		}

		/// <summary>
		/// A new empty list is built on every read, so this node adds no dependencies of its own
		/// here.
		/// </summary>
		List<FormDependency> IVariablesGenerator.Dependencies
		{
			get
			{
				return new List<FormDependency>();
			}
		}

		public VariableVisibilityType SDTVariableVisibilityType
		{
			get
			{
				return VariableVisibilityType.Internal;
			}
		}
		
		/// <summary>
		/// Only the Dummy property gets a default here, and only when a layout definition exists.
		/// Every other case returns false with a null value.
		/// </summary>
		bool INodeGetDefaultValue.TryGetStaticPropertyDefaultValue(IPropertyDescriptor property, out object value)
		{
			value = null;
			LayoutDefinitionBaseNode layoutDefinitionNode = this.GetLayoutDefinitionNode();

			if (property.Name == "Dummy" && layoutDefinitionNode != null)
			{
				value = layoutDefinitionNode.FirstChild;
				return true;
			}
			return false;
		}

	}
}
