/*
 * Supplies the Filters node's share of web panel generation: the client-side method text taken
 * from its global filters layout, the renaming of its session variable when a description is
 * renamed, and the form variables built from its variable nodes. The class attributes register the
 * private variables, controls and events the node owns. Generation needs Layout to already be a
 * CG_GlobalFilters instance, and CreateVariables needs the panel's work variables part to look up
 * existing definitions.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Artech.Genexus.Common.Objects;

using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The names in braces in these attributes take the node's own or its parent's internal name,
    // so each grid's filters get their own variables, controls and events.
    [NodeDefinition("Filters", false, "Filters", InternalNameVisible = false)]
	[VariableDef("DeletedTag", VariableVisibilityType_Enum.GridPrivate, "DeletedTag_{ParentInternalName}", true)]
	[VariableDef("FilterTagsCollection", VariableVisibilityType_Enum.GridPrivate, "FilterTagsCollection_{ParentInternalName}", true)]
	[VariableDef("LanviRaGenericSearchField", VariableVisibilityType_Enum.GridPrivate, "GenericFilter_{ParentInternalName}", true)]
	[VariableDef("LanviRaGenericSearchField_PreviousValue", VariableVisibilityType_Enum.GridPrivate, "GenericFilter_PreviousValue_{ParentInternalName}", true)]

	[ControlDef("SearchButtonControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Static, "SearchButtonControl_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Static, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Static, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterTagsUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotStatic, "FilterTagsUserControl_{ParentInternalName}", true)]

	[MethodDef("FilterSummaryDeletedTag", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GridPrivate, "FilterTagsUserControl_{ParentInternalName}.TagDeleted", true)]
	[MethodDef("GridSearch", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GridPrivate, "'Search({ParentInternalName})'", true)]
	[MethodDef("UpdateFilterSummary", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GridPrivate, "'UpdateFilterSummary({ParentInternalName})'", true)]
	[MethodDef("CleanFilters", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GridPrivate, "'CleanFilters({ParentInternalName})'", true)]
	[MethodDef("SubGridSearch", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_Search({ParentInternalName})'", true)]

	public partial class FiltersNode :
		BaseDesignerNode,
		IWebFormGenerator,
		IDescriptionsLayout,
		IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells,
		IVariablesDefinitionGenerator,
		IVariablesGenerator,
		IDynamicVariablesGenerator,
		IFiltersComponent,
		IMethodsGenerator
	{
		#region IWebFormGenerator Members
		// Fails with an exception when Layout is not a CG_GlobalFilters, with "&node" in the
		// message replaced by the descriptions node's name. Otherwise it builds the result from
		// ClientMethods plus two optional pieces. The key handler is added only when a reference
		// filter has a single string control, and the select text handler only when there is a
		// single string suggest filter. When both flags are false, the result is just
		// ClientMethods.
		public string GenerateGlobalMethods()
		{
			if (!(Layout is CG_GlobalFilters)) throw new Exception(
				Messages.PELRETECLayoutNotContainGlobalFiltersContainer.Replace(
					"&node",
					Messages.DescriptionsNode));
			CG_GlobalFilters t = (CG_GlobalFilters)Layout;
			return t.ClientMethods + (t.HasReferenceFiltersAssociatedSingleStringControl ? t.GenerateKeyHandlerFilterReference() : "") + (t.HasSingleStringSuggestFilter ? t.GenerateSelectTextHandler() : "");
		}
		#endregion
		#region IDescriptionsLayout Members
		// Converts both names to session variable names with the same helper, so the match is made
		// on generated names rather than raw descriptions. Only the first variable whose name
		// matches (case-insensitive, current culture) is renamed, because the loop breaks after
		// it. If no variable matches, nothing changes.
		void IDescriptionsLayout.Rename(string oldName, string newName)
		{
			string oldSessionVariableName = FilterHelper.GetSessionVariableName(oldName);
			string newSessionVariableName = FilterHelper.GetSessionVariableName(newName);
			IEnumerable<VariableNode> enumerable = GetVariables(false, false);
			foreach (VariableNode variableNode in enumerable)
			{
				if (string.Equals(variableNode.Name, oldSessionVariableName, StringComparison.CurrentCultureIgnoreCase))
				{
					variableNode.Name = newSessionVariableName;
					break;
				}
			}
		}
		#endregion
		#region IVariablesGenerator Members
		// Runs lazily as an iterator, yielding one FormVariable per node variable. When the work
		// variables already hold a variable with the node's FilterName, a clone bound to that part
		// is used. Otherwise the node's own Definition is used. The default description is applied
		// to whichever variable was chosen, the node's Id becomes the form name, and visibility
		// follows the node's IsVisible.
		public IEnumerable<FormVariable> CreateVariables(VariablesPart workVariables)
		{
			foreach (VariableNode v in GetVariables(true))
			{
				Variable variable = workVariables.GetVariable(v.FilterName);
				if (variable != null)
					variable = variable.Clone(workVariables);
				else
					variable = v.Definition;
				string name = v.Id;
				yield return new FormVariable(v, Variables.SetDefaultDescription(variable), name, this, new NodeVisibility(v.IsVisible));
			}
		}
		#endregion
	}
}
