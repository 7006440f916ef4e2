/*
 * Builds variable definitions for a grid node from the parameters of its data provider, as one
 * part of a partial class. GetDataProviderParameterVariables resolves the data provider object
 * through DataProvider.GetKBObject(Model) and turns each of its non-predefined parameters into a
 * VariableDefinition. GetDataProviderFilterVariables then clones each of those definitions under a
 * name built from a "DP_Filter_" id. Both methods are lazy iterators, so the work only happens
 * when a caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.WindowsForms.Controls;
using Jalnora.SELDAZO.ObjectDesigner.WindowsForms.Controls.Grid;
using Jalnora.SELDAZO.ObjectDesigner.WindowsForms.Controls.Layout.StateEditor;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.WindowsForms.Commands;
using Jalnora.SELDAZO.ObjectDesigner.WindowsForms;
using Jalnora.SELDAZO.ObjectDesigner.UDM.SD;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.WindowsForms;
using Jalnora.SELDAZO.Common.WindowsForms.SD;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Grid;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Udm.Framework;

using LanviRa.GridSummaryConfiguration;
using LanviRa.Utils;
using LanviRa.SDPanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Layout.StateEditor.Actions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// These attributes declare the controls, variables and methods the node generates, each with a
	// name template built around {InternalName}.
	[ControlDef("GridSummary", ControlType_Enum.PatternControl, ControlVisibilityType_Enum.GridSummary, "GridSummary_{InternalName}")]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Subrutine, "ItemSelected_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Subrutine, "{InternalName}_SDT", true)]    
    [MethodDef("Load", MethodType_Enum.Public, MethodVisibilityType_Enum.Subrutine, "{InternalName}.Load", false)]
    [ControlDef("Grid", ControlType_Enum.PatternControl, ControlVisibilityType_Enum.GridSummary, "{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.PatternControl, ControlVisibilityType_Enum.GridSummary, "GridFilter_{InternalName}")]
    [MethodDef("DefaultAction", MethodType_Enum.Public, MethodVisibilityType_Enum.Subrutine, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'")]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Subrutine, "LoadRow_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Subrutine, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Subrutine, "LoadCount_{InternalName}", true)]
    [MethodDef("PrepareDataProvider", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_PrepareDataProvider({InternalName})'", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{

		// Yields one definition per non-predefined parameter. Because this is an iterator, the
		// parameters are read again on every enumeration.
		private IEnumerable<VariableDefinition> GetDataProviderParameterVariables()
            {
				// The `as` cast gives null when GetKBObject returns something other than a Jalnora
				// DataProvider.
				foreach (Jalnora.Genexus.Common.Objects.Parameter param in Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.NotPredefinedParameters((DataProvider.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.DataProvider)))
				{
					VariableDefinition variable;
					string variableName = param.Name;

					// A variable parameter takes its type from its own variable. An attribute
					// parameter takes it from the attribute.
					if (!param.IsAttribute)
					{
						Jalnora.Genexus.Common.Variable att = (Jalnora.Genexus.Common.Variable)param.Object;
						// An attribute base wins over a domain base. The variable's raw type is
						// used only when neither base is set.
						if (att.AttributeBasedOn != null)
						{
							variable = new VariableDefinition(variableName, att.AttributeBasedOn);
						}
						else if (att.DomainBasedOn != null)
						{
							variable = new VariableDefinition(variableName, att.DomainBasedOn);
						}
						else
						{
							variable = new VariableDefinition(variableName) { DbType = att.Type };
						}
					}
					else
					{
						// The `as` cast passes null when the parameter's object is not an
						// Attribute.
						variable = new VariableDefinition (variableName, param.Object as Jalnora.Genexus.Common.Objects.Attribute);
					}

					// The collection flag comes from the parameter's object in all three variable
					// cases and in the attribute case alike.
					variable.IsCollection = param.Object.IsCollection;
					yield return variable;
				}
            }

		// Filter variables mirror the parameter variables one to one and differ only in name.
		private IEnumerable<VariableDefinition> GetDataProviderFilterVariables()
            {
				foreach (VariableDefinition variable in GetDataProviderParameterVariables())
				{
					// For a parameter whose NameNoAmp is "Code", the id "DP_Filter_Code" is mapped
					// through GetVariableNameFromId to get the clone's name.
					yield return variable.Clone(GetVariableNameFromId("DP_Filter_" + variable.NameNoAmp));
				}
            }
	}
}
