/*
 * Extends the shared parameter set with two extra parameters, Mode and TabCode. They are
 * recognised by name, declared as variables, and added around the inherited parameters when an
 * argument list is built: Mode first, TabCode last. Parameters whose names lack a leading
 * ampersand are offered as conditions, and only when a related transaction is set.
 */
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Helpers.Arg_Par;
using GarmeLin.K2B.Common.Helpers.Variables;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
	public class EntityManagerParameters : GarmeLin.K2B.Common.Helpers.Arg_Par.Parameters
	{
		public override bool containParamenter(string paramenter)
		{
			// The comparison ignores case, so "&MODE" also matches; any other name falls back to
			// the base check.
			if(paramenter.ToLowerInvariant() == "&mode" || paramenter.ToLowerInvariant() == "&tabcode")
				return true;
			else
				return base.containParamenter(paramenter);
		}

		public override void DefineVariables(IDictionary<string, string> varDefinitions, KBModel model)
		{
			base.DefineVariables(varDefinitions, model);
			Helper.AddVariable(varDefinitions, "Mode", Variables.BasedOnDomain("Mode", "K2BTrnMode"));
			Helper.AddVariable(varDefinitions, "TabCode", Variables.Basic("TabCode", "Tab Code", eDBType.CHARACTER));
		}

		public IBaseCollection<Jalnora.SELDAZO.Common.IValue> getCorrectParameterList(bool onlyVariables, string prefix)
		{
			IBaseCollection<Jalnora.SELDAZO.Common.IValue> parameterList = new BaseCollection<Jalnora.SELDAZO.Common.IValue>();
			foreach (Jalnora.SELDAZO.Common.CommonParameter parameter in this._parametersElement)
			{
				string parameterName = parameter.GetName();

				// When a name differs from its based-on attribute only in letter case, the
				// attribute's spelling is used; for example, "customerid" based on CustomerId
				// becomes CustomerId.
				if (parameter.GetBasedOn() != null && parameter.GetName() != parameter.GetBasedOn().Name && parameter.GetName().ToLower() == parameter.GetBasedOn().Name.ToLower())
				{

					parameterName = parameter.GetBasedOn().Name;
				}				

				Jalnora.SELDAZO.Common.ValueDataType value = new Jalnora.SELDAZO.Common.ValueDataType();
				// With onlyVariables, a missing ampersand is added, so prefix "Ctx." and name "Id"
				// give "Ctx.&Id". Otherwise only names already starting with "&" get the prefix,
				// and other names pass through bare.
				if (onlyVariables)
					value.SetValue(string.Format("{0}{1}{2}", prefix, parameterName.StartsWith("&") ? string.Empty : "&", parameterName));
				else
					if (parameterName.StartsWith("&"))
						value.SetValue(string.Format("{0}{1}", prefix, parameterName));
					else
						value.SetValue(parameterName);
				parameterList.Add(value);
			}

			return parameterList;
		}

		public override IBaseCollection<Jalnora.SELDAZO.Common.IValue> getParametersList(bool onlyVariables, string prefix)
		{
			IBaseCollection<Jalnora.SELDAZO.Common.IValue> result = getCorrectParameterList(onlyVariables, prefix);
			ArgumentElement mode = new ArgumentElement();
			// Both extra entries always get the prefix and ampersand, whatever onlyVariables says.
			mode.Value = string.Format("{0}&Mode", prefix);
			result.Insert(0, mode);
			mode = new ArgumentElement();
			mode.Value = string.Format("{0}&TabCode", prefix);
			result.Add(mode);
			return result;
		}

		public override IBaseCollection<Jalnora.SELDAZO.Common.CommonParameter> ParametersToCondition()
		{
			BaseCollection<Jalnora.SELDAZO.Common.CommonParameter> result = new BaseCollection<Jalnora.SELDAZO.Common.CommonParameter>();
			// Without a related transaction the result stays empty.
			if (this._relatedTransaction != null)
			{
				foreach(ParameterElement parameter in this._parametersElement)
				{
					// Ampersand-prefixed parameters are skipped.
					if (!parameter.Name.StartsWith("&"))
						result.Add(parameter);
				}
			}

			return result;
		}
	}
}
