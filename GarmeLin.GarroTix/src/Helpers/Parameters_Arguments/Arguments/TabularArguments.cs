/*
 * Builds the arguments for calling a transaction from a tabular view, recomputing them on every
 * getArgumentsList call with the action name set through TrasactionActionName. When the entity
 * manager does not use parameters to create components, the arguments come from the transaction.
 * That means a mode plus the primary key if it has no parm rule, or the parameters of its only
 * parm rule. Otherwise the list is &Mode plus the manager's parameter names. &Tab.Code ends the
 * list in every case.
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
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments
{
	using Transaction = Artech.Genexus.Common.Objects.Transaction;
	public class TabularArguments : Jalnora.SELDAZO.Common.BaseArguments
	{
		private readonly Transaction _transaction;
		/// <summary>
		/// Null until TrasactionActionName is set. While it is null, the mode is passed as
		/// &amp;Mode instead of a K2BTrnMode member.
		/// </summary>
		private string _trnActionName;
		private readonly EntityManagerElement _entityManagerElement;
		public TabularArguments(Transaction transaction, EntityManagerElement entityManagerElement)
		{
			this._transaction = transaction;
			this._entityManagerElement = entityManagerElement;
		}
		public override IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties)
		{
			IBaseCollection<IValue> baseCollection = new BaseCollection<IValue>();
			if (!_entityManagerElement.UseParametersToCreateComponents)
			{
				int num = this._transaction.Rules.Signatures.Count;
				// Several parm rules leave no single signature to follow, so this throws a pattern
				// exception naming the transaction.
				if (num > 1)
				{
					throw new PatternApplicationException(string.Format(Messages.K2BESTransactionHasMoreThanOneParmRuleExceptionMessage, this._transaction.Name));
				}
				if (num == 0)
				{
					ArgumentElement argumentElement = new ArgumentElement();
					if (_trnActionName == null)
					{
						argumentElement.Value = "&Mode";
					}
					else
					{
						argumentElement.Value = string.Format("{0}.{1}", "K2BTrnMode", _trnActionName);
					}
					baseCollection.Add(argumentElement);
					foreach (TransactionAttribute keyAttribute in this._transaction.Structure.Root.PrimaryKey)
					{
						argumentElement = new ArgumentElement();
						// For Insert each key is wrapped, so key CustomerId becomes
						// nullValue(CustomerId).
						if (_trnActionName != null && _trnActionName == "Insert")
						{
							argumentElement.Value = string.Format("nullValue({0})", keyAttribute.Name);
						}
						else
						{
							argumentElement.Value = keyAttribute.Name;
						}
						baseCollection.Add(argumentElement);
					}
				}
				else
				{
					// Unlike EntityManagerArguments, the Mode variable keeps its position in the
					// signature and is replaced by the mode argument.
					foreach (Parameter parameter in this._transaction.Rules.Signatures[0].Parameters)
					{
						ArgumentElement argumentElement = new ArgumentElement();
						if (parameter.IsAttribute)
						{
							argumentElement.Value = (parameter.Object as Artech.Genexus.Common.Objects.Attribute).Name;
							baseCollection.Add(argumentElement);
						}
						else
						{
							Variable variable = parameter.Object as Variable;
							if (string.Compare(variable.Name, "Mode", true) == 0)
							{
								if (_trnActionName == null)
								{
									argumentElement.Value = "&Mode";
								}
								else
								{
									argumentElement.Value = string.Format("{0}.{1}", "K2BTrnMode", _trnActionName);
								}
								baseCollection.Add(argumentElement);
							}
							else
							{
								// A variable named like its base attribute, ignoring case, is
								// passed by that bare name; any other goes through
								// Variables.VariableName.
								if (variable.AttributeBasedOn != null && string.Compare(variable.AttributeBasedOn.Name, variable.Name, true) == 0)
								{
									argumentElement.Value = variable.Name;
								}
								else
								{
									argumentElement.Value = Variables.VariableName(variable.Name);
								}
								baseCollection.Add(argumentElement);
							}
						}
					}
				}
			}
			else
			{
				// This branch passes &Mode even when an action name has been set.
				ArgumentElement modeArgument = new ArgumentElement();
				modeArgument.Value = "&Mode";
				baseCollection.Add(modeArgument);
				if (_entityManagerElement.Parameters != null)
				{
					foreach (ParameterElement parameter in _entityManagerElement.Parameters.Parameters)
					{
						ArgumentElement argumentElement = new ArgumentElement();
						argumentElement.Value = parameter.Name;
						baseCollection.Add(argumentElement);
					}
				}
			}
			ArgumentElement tabCodeArgument = new ArgumentElement();
			tabCodeArgument.Value = "&Tab.Code";
			baseCollection.Add(tabCodeArgument);
			return baseCollection;
		}
		/// <summary>
		/// Write-only. Set it before getArgumentsList to change the mode argument; for example,
		/// Insert gives K2BTrnMode.Insert and nulls the keys.
		/// </summary>
		public string TrasactionActionName
		{
			set
			{
				_trnActionName = value;
			}
		}
		/// <summary>
		/// Matches a name against the attributes without regard to case by comparing
		/// lower-invariant forms. An empty list gives false.
		/// </summary>
		private bool contain(string itemName, IList<TransactionAttribute> transactionAtts)
		{
			foreach (TransactionAttribute current in transactionAtts)
			{
				if (itemName.ToLowerInvariant() == current.Name.ToLowerInvariant())
				{
					return true;
				}
			}
			return false;
		}
	}
}
