/*
 * Supplies the form variables for a layout content node. The class attributes declare an invisible
 * section control and an invisible variable keyed "SDTVariable". GetDynamicVariables yields a
 * variable under that key when the node is based on an SDT. It then yields copies of the auxiliary
 * variables held by the root node of the layout that DynamicLayout refers to, resolving both
 * objects through FormDesignerPart.Model.
 */
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Net;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Net.WebExtensibility;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Usages;
using Jalnora.Architecture.UI.Framework.Filters;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	///   Node of type LayoutContent
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Invisible, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region Variables

		#endregion // Variables

		#region Properties

		#endregion // Properties

		#region Events 

		public LayoutContentNode(IRootNode root, XmlNode source) : base(root, source) { }

		#endregion // Events

		#region INodeIsVisibleProperty Methods

		#endregion // INodeIsVisibleProperty Methods

		#region IDynamicVariablesGenerator Methods
		/// <summary>
		/// This is a lazy iterator, so nothing is resolved until the caller enumerates, and each
		/// new enumeration resolves the SDT and layout objects again.
		/// </summary>
		public IEnumerable<FormVariable> GetDynamicVariables(VariablesPart varPart)
		{
            if (BasedOnSDT != null)
            {
                // The as cast gives null if the resolved object is not an SDT, and that value goes
                // straight to CreateFromObject.
                SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                Variable variable = new Variable(varPart);
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
                // The key "SDTVariable" matches the one in the class's VariableDef attribute.
                yield return new FormVariable(variable, "SDTVariable");
            }
            // DynamicLayout must be set and its form root must be a LayoutDefinitionRootNode,
            // since the direct cast throws otherwise.
            var webLayout = (LayoutDefinitionRootNode) DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach(Variable v in webLayout.GetAuxiliarVariables())
            {
                // Each auxiliary variable is cloned with varPart and keyed by its own name.
                yield return new FormVariable(v.Clone(varPart), v.Name);
            }
        }
		#endregion // IDynamicVariablesGenerator Methods

		#region IDynamicMethodsGenerator Methods
		#endregion // IGeneratorDynamicMethods Methods

		#region IAbstractWebFormGenerator members
		#endregion // IAbstractWebFormGenerator members
	}
}
