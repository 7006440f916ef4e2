/*
 * Declares variables for the non-attribute parameters of a CommonParameters set. Each name has its
 * & removed, and its definition is built from the parameter's based-on type and the model of its
 * instance. Nothing is added when no parameter set was given.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using static GarmeLin.SELDAZO.Common.Helper;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments
{
	internal class WorkWithArguments : Jalnora.SELDAZO.Common.Arguments
	{
		readonly CommonParameters _parameters;
		public WorkWithArguments(CommonParameters parameters):base(parameters)
		{
			_parameters = parameters;
		}

		public override void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			if (_parameters != null)
			{
				foreach (CommonParameter parameter in _parameters.GetParameters())
				{
					if (!parameter.IsAttribute ) //Attributes/domains are contemplated in each implementation.
					{
						string name = parameter.GetName().Replace("&", string.Empty);
						varDefinitions.AddVariable(name,
						            ItemHelper.DefineVariable(name,
						                                      TypeInfo(name, parameter.GetBasedOn() as ITypedObject,
						                                                          (parameter as GarmeLin.SELDAZO.Common.IK2BInstanceElement).Instance.Model)));
					}
				}
			}
		}
	}
}
