/*
 * Extension methods over GeneXus KB objects and their parts. The variable helpers find a variable
 * by case-insensitive name, create it when it is missing, and then set its type from a data-type
 * string, a domain or an attribute. RemoveUnused gathers variable references from every part of
 * the owning object and drops each declared, non-standard variable that none of them names. The
 * remaining helpers blank the rules and events source and list the transactions subordinate to a
 * given transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Types;

namespace LanviRa.Utils
{
	public static class KBObjectExtensions
	{
		/// <summary>
		/// Yields references lazily, part by part; parts that don't implement
		/// IHasVariableReferences add nothing, and a variable referenced in several parts appears
		/// several times.
		/// </summary>
		public static IEnumerable<VariableReference> GetReferencedVariables(this KBObject kbobject)
		{
			IHasVariableReferences target;
			foreach (KBObjectPart part in kbobject.Parts)
			{
				target = part as IHasVariableReferences;
				if (target != null)
				{
					foreach (VariableReference vrefs in target.GetReferencedVariables())
						yield return vrefs;
				}
			}

		}
		public static Variable Get(this VariablesPart variablesPart, string name)
		{
			// Returns null when nothing matches; with several matches, the first one is returned.
			return variablesPart.Variables.Find(x => x.Name.EqualsIgnoreCase(name));
		}

		/// <summary>
		/// Because Get ignores case, calling this with "Foo" after "foo" returns the existing
		/// variable rather than declaring a second one.
		/// </summary>
		public static Variable GetOrAdd(this VariablesPart variablesPart, string name)
		{
			Variable var = variablesPart.Get(name);
			if (var == null)
			{
				var = new Variable(variablesPart);
				var.Name = name;
				variablesPart.Add(var);
			}
			return var;
		}

		public static void Add(this VariablesPart variablesPart, string name, string dataType)
		{
			// The variable is created before parsing, so an unparsable type string still leaves it
			// declared and only reports an internal error.
			if (!DataType.ParseInto(variablesPart.Model, dataType, variablesPart.GetOrAdd(name)))
				SELDAZOOutput.InternalError($"Variable '{name}' has an invalid data type '{dataType}'.");
		}

		public static void Add(this VariablesPart variablesPart, VariableDefinition usedVariable)
		{
			// A domain wins over an attribute, and an attribute wins over the plain data-type
			// string.
			if (usedVariable.Domain != null)
				variablesPart.Add(usedVariable.NameNoAmp, usedVariable.Domain);
			else if (usedVariable.Attribute != null)
				variablesPart.Add(usedVariable.NameNoAmp, usedVariable.Attribute);
			else
				variablesPart.Add(usedVariable.NameNoAmp, usedVariable.Datatype);
		}

		private static void Add(this VariablesPart variablesPart, string name, Attribute att)
		{
			Variable var = variablesPart.GetOrAdd(name);
			var.AttributeBasedOn = att;
		}

		public static void Add(this VariablesPart variablesPart, string name, Domain dom)
		{
			Variable var = variablesPart.GetOrAdd(name);
			var.DomainBasedOn = dom;
		}

		/// <summary>
		/// The variable takes the attribute's own name, and the returned definition is built from
		/// the attribute.
		/// </summary>
		public static VariableDefinition Add(this VariablesPart variablesPart, Attribute att)
		{
			Variable var = variablesPart.GetOrAdd(att.Name);
			var.AttributeBasedOn = att;
			return new VariableDefinition(att);
		}

		public static void RemoveUnused(this VariablesPart variablesPart)
		{
			// References are collected into a list once, so each lookup below searches that list
			// instead of walking the parts again.
			List<VariableReference> referencedVars = new List<VariableReference>(GetReferencedVariables(variablesPart.KBObject));
			List<Variable> refVarsToRemove = new List<Variable>();
			foreach (Variable var in variablesPart.Variables)
			{
				//Do NOT remove "standard variables" like &ThisForm, which are never declared
				if (!var.IsStandard)
				{
					// Name comparison here ignores case, like Get, so a reference spelled
					// with different casing from the declaration still keeps that variable.
					VariableReference varRef = referencedVars.Find(x => x.Name.EqualsIgnoreCase(var.Name));
					if (varRef == null)
						refVarsToRemove.Add(var);
				}
			}

			// Removal runs as a second pass, so the Variables collection is not changed while the
			// loop above is enumerating it.
			foreach (Variable var in refVarsToRemove)
			{
				variablesPart.Remove(var);
			}
		}


		public static void Clear(this RulesPart me)
		{
			me.Source = string.Empty;
		}

		public static void Clear(this EventsPart me)
		{
			me.Source = string.Empty;
		}

		public static IEnumerable<Transaction> SubordinatedTransactions(this Transaction transaction)
		{
			List<Transaction> subordinates = new List<Transaction>();

			foreach (var rel in Artech.Genexus.Common.Services.GenexusBLServices.TransactionRelations.GetRelations(transaction.Model, transaction.Key))
			{
				Transaction subordinate = null;
				// A relation names a subordinate in one of two ways: this transaction is the From
				// side with cardinality 1 or 1-N, giving the To side, or it is the To side with
				// N-1 or N-N, giving the From side.
				if (rel.FromTransaction == transaction.Key)
					if (rel.RelationKind == RelationCardinality.Cardinality_1 || rel.RelationKind == RelationCardinality.Cardinality_1_N)
						subordinate = KBObject.Get(transaction.Model, rel.ToTransaction) as Transaction;
				if (rel.ToTransaction == transaction.Key)
					if (rel.RelationKind == RelationCardinality.Cardinality_N_1 || rel.RelationKind == RelationCardinality.Cardinality_N_N)
						subordinate = KBObject.Get(transaction.Model, rel.FromTransaction) as Transaction;

				// A key that doesn't resolve to a Transaction leaves null and is skipped, and
				// Contains keeps each subordinate only once.
				if (subordinate != null && !subordinates.Contains(subordinate))
					subordinates.Add(subordinate);
			}

			// The whole list is built before the first item is yielded, so every relation lookup
			// runs on the first MoveNext.
			foreach (Transaction subordinate in subordinates)
				yield return subordinate;
		}
	}
}
