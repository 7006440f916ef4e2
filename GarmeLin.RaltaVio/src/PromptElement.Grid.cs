// PromptElement (partial): its members of 001's IGrid, IFilterContext and IReportGenerator.
// The prompt's grid has no exports, imports or grid views and generates no report; its parameters are its in/out
// parameters, its order is chosen in &OrderedBy, and its variables are those of its grid.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using ImportErrorManagementPolicyOptions = Jalnora.SELDAZO.Common.PropertyDefinitions.ImportErrorManagementPolicyOptions;

namespace GarmeLin.RaltaVio
{
	public partial class PromptElement
	{
		IBaseReportHelper IGrid.GetReportHelper(ReportTypes exportAction) => null;

		ImportErrorManagementPolicyOptions IGrid.ImportErrorManagementPolicy => default(ImportErrorManagementPolicyOptions);

		ImportFromCsvInfo IGrid.ImportFromCsvInfo => new ImportFromCsvInfo();

		IEnumerable<string> IGrid.GetParameters() => Parameters?.Parameters.Select(p => "&" + p.Name) ?? Enumerable.Empty<string>();

		IEnumerable<VariableDefinition> IGrid.VariablesForGrid()
		{
			foreach (VariableElement variable in Attributes.Variables.Where(v => v.BasedOn is ITypedObject))
				yield return new VariableDefinition(variable.Name, (ITypedObject)variable.BasedOn);
			if (Orders != null)
				yield return new VariableDefinition("OrderedBy", eDBType.CHARACTER) { Description = string.Empty };
		}

		void IGrid.DefineGridViewVariables(List<VariableDefinition> variableDefinitions) { }

		void IGrid.DefineOrderVariables(List<VariableDefinition> variableDefinitions)
		{
			variableDefinitions.Add(new VariableDefinition("OrderedBy", eDBType.CHARACTER) { Description = string.Empty });
		}

		void IGrid.DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
		{
			foreach (InOutParameterElement parameter in Parameters?.Parameters ?? Enumerable.Empty<InOutParameterElement>())
			{
				if (Artech.Genexus.Common.Objects.Attribute.Get(model, parameter.Name) is ITypedObject type)
					variableDefinitions.Add(new VariableDefinition(parameter.Name, type));
			}
		}

		AttributeReferenceList IFilterContext.GetConditionAttributesDefaultList() => AttributeReferenceList.Empty;

		string IReportGenerator.GetReportArguments(bool onlyVariables) => string.Empty;
	}
}
