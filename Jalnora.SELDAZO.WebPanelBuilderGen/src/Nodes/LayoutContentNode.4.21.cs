/*
 * Supplies the LayoutContent designer node's command list and the variables it contributes to the
 * generated web form. Commands and variables are produced lazily through iterators, so their
 * conditions are checked only when a caller enumerates them. Variable generation reads the node's
 * BasedOnSDT and DynamicLayout references against the form designer part's model.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using System.Linq.Expressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.WebForms;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designers;
using Jalnora.SELDAZO.ObjectDesigner.Expressions;
using System.ComponentModel.Design;
using System.ComponentModel;
using Artech.Core.Common.CommandDomain;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Remote;
using Jalnora.SELDAZO.ObjectDesigner.Common.Commands;
using Artech.Architecture.Common.Events;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef(name: "InvisibleControlsSection", type: ControlType_Enum.Container, visibility: ControlVisibilityType_Enum.Group, internalValue: "{InternalName}_InvisibleControlsSection", setId: true)]
	[VariableDef(name: "SDTVariable", visibility: VariableVisibilityType_Enum.Group, internalValue: "{InternalName}_SDT", setId: true)]

	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region IGetCommands Members
		/// <summary>
		/// Commands are chosen per call from the node's current parent, so moving the node under a
		/// grid changes what is offered.
		/// </summary>
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
		{
			BaseDesignerNode parent = this.Parent;
			// A layout hosted directly in a grid cannot have its layout changed; only opening it
			// remains.
			if (!(parent is BaseGridNode))
				yield return new CommandChangeLayout();

			yield return new CommandOpenLayout();
		}
		#endregion

		#region IDynamicVariablesGenerator Members
		/// <summary>
		/// Only one dynamic variable type is declared, matching the single kind of variable
		/// GenerateVariable yields.
		/// </summary>
		IEnumerable<System.Type> IDynamicVariablesGenerator.GetVariableTypes()
		{
			yield return typeof(LayoutVariableNode);
		}
		IEnumerable<FormVariable> IDynamicVariablesGenerator.GenerateVariable(System.Type t, VariablesPart varPart)
		{
			// With no SDT reference, no SDT variable is emitted and only the layout's auxiliary
			// variables follow.
			if (this.BasedOnSDT != null)
			{
				Variable sdtVariable = new Variable(varPart);
				SDT externalSDT = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(externalSDT, eDBType.GX_SDT));
				// The key "SDTVariable" matches the VariableDef attribute on the class, tying this
				// variable to its declared definition.
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}

			KBPartCollection<KBObject, KBObjectPart> partsEnum =
				this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts;

			// The direct cast throws if the referenced layout's root element is not a
			// LayoutDefinitionRootNode.
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)partsEnum.Get<FormDesignerPart>().RootElement;
			foreach (Variable auxiliarVariable in layout.GetAuxiliarVariables())
			{
				// Each auxiliary variable is cloned with varPart and keyed by its own name,
				// keeping the layout definition's names.
				yield return new FormVariable((Variable)auxiliarVariable.Clone(varPart), auxiliarVariable.Name);
			}
		}
		#endregion
	}
}
