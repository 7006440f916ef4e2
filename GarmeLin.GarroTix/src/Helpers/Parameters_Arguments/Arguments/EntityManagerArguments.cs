/*
 * Builds the arguments for calling an entity manager. The constructor collects the manager's
 * declared parameter names. When there are none, GetArgumentsList derives the arguments from the
 * related transaction: its primary key if the transaction has no parm rule, or the parameters of
 * its single parm rule. When the list is requested, the override places the base result between a
 * leading mode argument and a trailing tab code argument. Both are chosen from the properties and
 * from whether a component was given.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using System;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments
{
	using Transaction = Artech.Genexus.Common.Objects.Transaction;
	public class EntityManagerArguments : Jalnora.SELDAZO.Common.Arguments
	{
		/// <summary>
		/// Null when created by ArgumentsHelperFactory. It decides whether the trailing argument is
		/// &amp;Tab.Code or &amp;TabCode.
		/// </summary>
		private readonly AbstractComponentElement component;
		public EntityManagerArguments(EntityManagerElement entityManager, AbstractComponentElement component)
		{
			this.component = component;
			BaseCollection<string> baseCollection = new BaseCollection<string>();
			if (entityManager.Parameters != null && entityManager.Parameters.Parameters.Count != 0)
			{
				foreach (ParameterElement current in entityManager.Parameters.Parameters)
				{
					baseCollection.Add(current.Name);
				}
			}
			_arguments = GetArgumentsList(baseCollection, entityManager.RelatedTransaction);
		}
		public static IBaseCollection<IValue> GetArgumentsList(IBaseCollection<string> entityManagerParameters, Transaction relatedTransaction)
		{
			BaseCollection<IValue> result = new BaseCollection<IValue>();
			// Declared entity manager parameters take precedence, and the transaction is consulted
			// only when there are none.
			if (entityManagerParameters.Count == 0)
			{
				int num = relatedTransaction.Rules.Signatures.Count;
				// More than one parm rule leaves no single signature to follow, so this throws a
				// pattern exception naming the transaction.
				if (num > 1)
				{
					throw new PatternApplicationException(string.Format(Messages.K2BESTransactionHasMoreThanOneParmRuleExceptionMessage, relatedTransaction.Name));
				}
				if (num == 0)
				{
					foreach (TransactionAttribute current in relatedTransaction.Structure.Root.PrimaryKey)
					{
						ArgumentElement argumentElement = new ArgumentElement();
						argumentElement.Value = current.Name;
						result.Add(argumentElement);
					}
				}
				else
				{
					// One-based position of the parameter, used only in the message for an
					// undefined variable.
					int parameterIndex = 0;
					foreach (Parameter parameter in relatedTransaction.Rules.Signatures[0].Parameters)
					{
						parameterIndex++;
						ArgumentElement argumentElement = new ArgumentElement();
						if (parameter.IsAttribute)
						{
							argumentElement.Value = (parameter.Object as Artech.Genexus.Common.Objects.Attribute).Name;
							result.Add(argumentElement);
						}
						else
						{
							if (parameter.Object == null)
							{
								throw new ApplicationException(string.Format(Messages.VariableNotDefinedExceptionMessage, relatedTransaction.Name, parameterIndex.ToString()));
							}
							Variable variable = parameter.Object as Variable;
							// The Mode variable is left out here because the override always puts
							// its own mode argument first.
							if (string.Compare(variable.Name, "Mode", true) != 0)
							{
								// A variable named like the attribute it is based on, ignoring
								// case, is passed by that bare name. Any other variable is written
								// through Variables.VariableName.
								if (variable.AttributeBasedOn != null && string.Compare(variable.AttributeBasedOn.Name, variable.Name, true) == 0)
								{
									argumentElement.Value = variable.Name;
								}
								else
								{
									argumentElement.Value = Variables.VariableName(variable.Name);
								}
								result.Add(argumentElement);
							}
						}
					}
				}
			}
			else
			{
				foreach (string parameterName in entityManagerParameters)
				{
					ArgumentElement argumentElement = new ArgumentElement();
					argumentElement.Value = parameterName;
					result.Add(argumentElement);
				}
			}
			return result;
		}
		public static IBaseCollection<IValue> GetArgumentsList(IBaseCollection<IValue> pBaseResult, IDictionary<string, object> properties, AbstractComponentElement component)
		{
			// The base result is first resolved against the properties by the common Arguments
			// helper.
			IBaseCollection<IValue> argumentsList = Jalnora.SELDAZO.Common.Arguments.getArgumentsList(pBaseResult, properties);
			IBaseCollection<IValue> baseCollection = new BaseCollection<IValue>();
			ArgumentElement argumentElement;
			// Example: StandardAction "Update" gives K2BTrnMode.Update; with no StandardAction the
			// mode is &Mode.
			if (properties != null && properties["StandardAction"] != null)
			{
				argumentElement = new ArgumentElement();
				argumentElement.Value = string.Format("K2BTrnMode.{0}", properties["StandardAction"]);
			}
			else
			{
				argumentElement = new ArgumentElement();
				argumentElement.Value = "&Mode";
			}
			baseCollection.Add(argumentElement);
			foreach (IValue current in argumentsList)
			{
				baseCollection.Add(current);
			}
			if (component == null)
			{
				argumentElement = new ArgumentElement();
				argumentElement.Value = "&Tab.Code";
			}
			else
			{
				argumentElement = new ArgumentElement();
				argumentElement.Value = "&TabCode";
			}
			// If the chosen tab code text appears in the EmptyArgument array, it is replaced by an
			// empty string literal.
			if (properties != null && properties["EmptyArgument"] != null && Array.IndexOf((Array)properties["EmptyArgument"], argumentElement.Value) != -1)
			{
				argumentElement.Value = "!\"\"";
			}
			baseCollection.Add(argumentElement);
			return baseCollection;
		}
		/// <summary>
		/// The result order is mode, then the resolved base arguments, then tab code.
		/// </summary>
		public override IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties)
		{
			return EntityManagerArguments.GetArgumentsList(base.getArgumentsList(properties), properties, this.component);
		}
	}
}
