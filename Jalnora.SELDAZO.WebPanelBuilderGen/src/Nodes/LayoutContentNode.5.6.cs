/*
 * Supplies a layout content designer node's commands, the types of its dynamic variables and its
 * ILayoutContent members. Variable types come from the variables of the node's dynamic layout
 * node, skipping those without a definition. The page name is read from the LayoutSlotName
 * property's default value, and there are never late children.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Extensibility;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Methods;
using Jalnora.SELDAZO.ObjectDesigner.PanelGrid;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Refactor;
using Jalnora.SELDAZO.ObjectDesigner.Schema;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using StructuredDataLink;
using Artech.Architecture.Common;
using Artech.Common.Helpers.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType.AlwaysGenerate, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType.Table, ControlVisibilityType.AlwaysGenerate, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// A lazy iterator that ignores both arguments. The change-layout command is offered only
		/// when the parent is not a BaseGridNode, and the open-layout command is always offered,
		/// last.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands(CommandsType type, Location location)
		{
			if (!(this.Parent is BaseGridNode))
                yield return new CommandChangeLayout();
            yield return new CommandOpenLayout();
		}

		// Data Section Object variables Methods --------------------------------------------------------------

		#region IDynamicVariablesGenerator Members

		IEnumerable<Type> IDynamicVariablesGenerator.GetDynamicTypes()
		{
			// When there is no dynamic layout node, the sequence is simply empty.
			DynamicLayoutNode dynamicLayoutNode = GetDynamicLayoutNode();

			// The index advances only for variables that have a definition. For example, with
			// three variables where the second has none, the yielded indexes are 0 and 1, so they
			// stay contiguous.
			int index = 0;
			if (dynamicLayoutNode != null)
				foreach (LayoutVariableNode lv in dynamicLayoutNode.Variables)
				{
					VariableDefAttribute varDef = lv.VarDefinition;
					if (varDef != null)
						yield return new DynamicVariableType(varDef.Type, varDef.TypeName, index++);
				}
		}

		#endregion

		#region ILayoutContent Members
		/// <summary>
		/// An explicit implementation that forwards to the class's own GetDynamicLayoutNode.
		/// </summary>
		DynamicLayoutNode ILayoutContent.GetDynamicLayoutNode()
		{
			return GetDynamicLayoutNode();
		}

		string ILayoutContent.ContentPageName
		{
			get
			{
				// The direct cast throws if the default value is a non-string object; a null value
				// passes through as null.
				return (string)GetDefaultValue(CommonProperties.LayoutSlotName);
			}
		}

		IEnumerable<BaseDesignerNode> ILayoutContent.LateChildren
		{
			// Each read builds a new empty list, so anything a caller adds to it is discarded.
			get { return new List<BaseDesignerNode>(); }
		}

		#endregion
	}
}
