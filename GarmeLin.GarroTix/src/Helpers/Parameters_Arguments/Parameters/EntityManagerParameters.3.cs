/*
 * Extends the shared parameter set with two fixed variables, Mode and TabCode. The two names are
 * recognised as parameters, declared as variables, and wrapped around the generated argument list,
 * with Mode first and TabCode last. Conditions are built only from the related transaction's
 * parameters whose names do not start with "&".
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
	public class EntityManagerParameters : GarmeLin.K2B.Common.Helpers.Arg_Par.Parameters
	{
		public override bool containParamenter(string paramenter)
		{
			// The match ignores case, so "&MODE" or "&tabCode" is accepted here without consulting
			// the base list.
			if (paramenter.ToLowerInvariant() == "&mode" || paramenter.ToLowerInvariant() == "&tabcode")
			{
				return true;
			}
			return base.containParamenter(paramenter);
		}

		public override void DefineVariables(IDictionary<string, string> varDefinitions, KBModel model)
		{
			base.DefineVariables(varDefinitions, model);
			Helper.AddVariable(varDefinitions, "Mode", Genexus.Common.Helpers.Variables.BasedOnDomain("Mode", "K2BTrnMode"));
			Helper.AddVariable(varDefinitions, "TabCode", Genexus.Common.Helpers.Variables.Basic("TabCode", "Tab Code", (Genexus.Common.eDBType)5));
		}

		public override IBaseCollection<IValue> getParametersList(bool onlyVariables, string prefix)
		{
			IBaseCollection<IValue> parametersList = base.getParametersList(onlyVariables, prefix);
			ArgumentElement argumentElement = new ArgumentElement();
			argumentElement.Value = $"{prefix}&Mode";
			// Mode goes to index 0 and TabCode is appended, so with an empty prefix a base list
			// [&A, &B] becomes [&Mode, &A, &B, &TabCode].
			parametersList.Insert(0, argumentElement);
			argumentElement = new ArgumentElement();
			argumentElement.Value = $"{prefix}&TabCode";
			parametersList.Add(argumentElement);
			return parametersList;
		}

		public override IBaseCollection<CommonParameter> ParametersToCondition()
		{
			BaseCollection<CommonParameter> baseCollection = new BaseCollection<CommonParameter>();
			// With no related transaction the result stays an empty collection.
			if (_relatedTransaction != null)
			{
				foreach (ParameterElement parameters in _parametersElement)
				{
					if (!parameters.Name.StartsWith("&"))
					{
						baseCollection.Add(parameters);
					}
				}
			}
			return baseCollection;
		}
	}
}
