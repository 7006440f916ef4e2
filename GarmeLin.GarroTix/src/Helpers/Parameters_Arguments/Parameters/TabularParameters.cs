// The parameters of a tabular (parallel transaction) component that has parameters of its own
// (ParalelTransactionElement creates it; one without uses the entity manager's). As TabularArguments passes the mode
// first, the component's parameters are &Mode and then the element's own.
using System.Collections.Generic;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
	public class TabularParameters : GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters
	{
		public TabularParameters(Artech.Genexus.Common.Objects.Transaction relatedTransaction, IGetParameters elementWithParameters) : base(elementWithParameters)
		{
		}

		public override IBaseCollection<IValue> getParametersList(bool onlyVariables, string prefix)
		{
			IBaseCollection<IValue> parameters = base.getParametersList(onlyVariables, prefix);
			parameters.Insert(0, new ArgumentElement { Value = string.Format("{0}&Mode", prefix) });
			return parameters;
		}

		public override void DefineVariables(IDictionary<string, string> varDefinitions, Artech.Architecture.Common.Objects.KBModel model)
		{
			base.DefineVariables(varDefinitions, model);
			varDefinitions.AddVariable("Mode", Artech.Genexus.Common.Helpers.Variables.BasedOnDomain("Mode", "K2BTrnMode"));
		}
	}
}
