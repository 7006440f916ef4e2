/*
 * Builds the argument list for a call to a transaction from its single parm rule or, when it has
 * none, from its root primary key attributes. The instance method puts a mode argument first:
 * &Mode, or a K2BTrnMode member once TrasactionActionName is set, which must happen before the
 * call. For Insert it passes the keys as nullValue. The static overloads take the mode from a
 * StandardAction property and skip any Mode parm variable. When properties are given, they pass
 * the list to the shared Arguments helper. AddPrefixToPKArguments rewrites a built list so that
 * key names become prefixed variables.
 */
using System.Collections.Generic;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments
{
	using Transaction = Artech.Genexus.Common.Objects.Transaction;
	public class TransactionArguments : BaseArguments
	{
		readonly Transaction _transaction;
		string _trnActionName;

		public TransactionArguments(Transaction transaction)
		{
			_transaction = transaction;
		}

		public override IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties)
		{
			IBaseCollection<IValue> arguments = new BaseCollection<IValue>();

			// More than one parm rule leaves no single call shape, so this throws
			// PatternApplicationException with the transaction name.
			if (_transaction.Rules.Signatures.Count > 1)
			{
				throw new PatternApplicationException(
					string.Format(Messages.K2BESTransactionHasMoreThanOneParmRuleExceptionMessage,
					              _transaction.Name));
			}
			// With no parm rule, the call is the mode followed by each root key attribute. For
			// example, key CustomerId with action Insert gives K2BTrnMode.Insert,
			// nullValue(CustomerId).
			if (_transaction.Rules.Signatures.Count == 0)
			{
				ArgumentElement arg = new ArgumentElement();
				if (_trnActionName == null)
				{
					arg.Value = "&Mode";
				}
				else
				{
					arg.Value = string.Format("{0}.{1}", "K2BTrnMode", _trnActionName);
				}				
				arguments.Add(arg);

				//Add keys as parameters
				foreach (TransactionAttribute item in _transaction.Structure.Root.PrimaryKey)
				{
					arg = new ArgumentElement();
					// The comparison is case-sensitive. Any other action, or none, passes the
					// plain attribute names.
					if (_trnActionName!=null && _trnActionName == "Insert")
					{
						arg.Value = string.Format("nullValue({0})", item.Name);
					}
					else
					{
						arg.Value = item.Name;
					}
					
					arguments.Add(arg);
				}
			}
			else
			{
				IList<Parameter> parameters = _transaction.Rules.Signatures[0].Parameters;
				foreach (Parameter parameter in parameters)
				{
					ArgumentElement arg = new ArgumentElement();
					if (parameter.IsAttribute)
					{
						arg.Value = (parameter.Object as Attribute).Name;
						arguments.Add(arg);
					}
					else
					{
						Variable var = parameter.Object as Variable;
						// A parm variable named Mode, matched case-insensitively, is replaced by
						// the mode argument at its own position in the list.
						if (string.Compare(var.Name, "Mode", true) == 0)
						{
							if (_trnActionName == null)
							{
								arg.Value = "&Mode";
							}
							else
							{
								arg.Value = string.Format("{0}.{1}", "K2BTrnMode", _trnActionName);
							}
							arguments.Add(arg);
						}
						else
						{
							// A variable based on an attribute of the same name, matched
							// case-insensitively, is passed as that bare name. Any other variable
							// goes through Variables.VariableName.
							if (var.AttributeBasedOn != null &&
							    string.Compare(var.AttributeBasedOn.Name, var.Name, true) == 0)
							{
								arg.Value = var.Name;
							}
							else
							{
								arg.Value = Variables.VariableName(var.Name);
							}
							arguments.Add(arg);
						}
					}
				}

			}
			return arguments;
		}

		public string TrasactionActionName
		{
			set { _trnActionName = value; }
		}

		/// <summary>
		/// Compares lowercased names, so "customerid" matches CustomerId. Returns false for an
		/// empty list.
		/// </summary>
		bool contain(string itemName, IList<TransactionAttribute> transactionAtts)
		{
			foreach (var transactionAttribute in transactionAtts)
			{
				if (itemName.ToLowerInvariant() == transactionAttribute.Name.ToLowerInvariant())
				{
					return true;
				}
			}
			return false;
		}

		internal static IBaseCollection<IValue> GetArgumentsList(Transaction relatedTransaction)
		{
			return GetArgumentsList(relatedTransaction, null);
		}

		/// <summary>
		/// An argument whose text exactly equals a root key name (case-sensitive) becomes "&amp;" +
		/// prefix + name, and any other is copied as is, into a new collection. For example, prefix
		/// Old turns CustomerId into &amp;OldCustomerId.
		/// </summary>
		internal static IBaseCollection<IValue> AddPrefixToPKArguments(string prefix, Transaction relatedTransaction, IBaseCollection<IValue> baseParametersCollection )
		{
			IBaseCollection<TransactionAttribute> pksCollection = relatedTransaction.Structure.Root.PrimaryKey;

			BaseCollection<IValue> ret = new BaseCollection<IValue>();
			foreach (IValue item in baseParametersCollection)
			{
				ArgumentElement arg = new ArgumentElement();
				if (pksCollection.Find(trnAtt => trnAtt.Name == item.GetValue()) != null)
				{
					arg.Value = "&" + prefix + item.GetValue();
				}
				else
				{
					arg.Value = item.GetValue();
				}
				ret.Add(arg);
			}			
			return ret;
		}

		internal static IBaseCollection<IValue> GetArgumentsList(Transaction relatedTransaction, IDictionary<string, object> properties)
		{			
			IBaseCollection<IValue> arguments = new BaseCollection<IValue>();

			//Adds the standard action argument
			ArgumentElement arg = new ArgumentElement();
			// Here the mode is added before the parm-rule checks, so it always comes first, and a
			// Mode parm variable is skipped below instead of being replaced in place.
			if (properties != null && properties["StandardAction"] != null)
			{
				arg.Value = string.Format("K2BTrnMode.{0}",properties["StandardAction"]);
			}
			else 
			{
				arg.Value = "&Mode";
			}
			arguments.Add(arg);

			if (relatedTransaction.Rules.Signatures.Count > 1)
			{
				throw new PatternApplicationException(
					string.Format(Messages.K2BESTransactionHasMoreThanOneParmRuleExceptionMessage,
					              relatedTransaction.Name));
			}
			if (relatedTransaction.Rules.Signatures.Count == 0)
			{

				//Add keys as parameters
				foreach (TransactionAttribute item in relatedTransaction.Structure.Root.PrimaryKey)
				{
					arg = new ArgumentElement();
					arg.Value = item.Name;
					arguments.Add(arg);
				}
			}
			else
			{
				IList<Parameter> parameters = relatedTransaction.Rules.Signatures[0].Parameters;
				foreach (Parameter parameter in parameters)
				{
					if (parameter.IsAttribute)
					{
						arg = new ArgumentElement();
						arg.Value = (parameter.Object as Attribute).Name;
						arguments.Add(arg);
					}
					else
					{
						Variable var = parameter.Object as Variable;
						if (string.Compare(var.Name, "Mode", true) != 0)
						{
							if (var.AttributeBasedOn != null &&
							    string.Compare(var.AttributeBasedOn.Name, var.Name, true) == 0)
							{
								arg = new ArgumentElement();
								arg.Value = var.Name;
							}
							else
							{
								arg = new ArgumentElement();
								arg.Value = Variables.VariableName(var.Name);
							}
							arguments.Add(arg);
						}
					}
				}
            }
			// Without properties the list is returned as built. Otherwise the shared helper
			// produces the final list from it and the properties.
			if (properties == null)
			{
				return arguments;
			}
			return Jalnora.SELDAZO.Common.Arguments.getArgumentsList(arguments, properties);
		}
	}
}
