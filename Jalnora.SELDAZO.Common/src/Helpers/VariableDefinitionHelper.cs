/*
 * Adds variables to GeneXus transactions and converts variable definitions to and from their text
 * form. The transaction methods go through AddVariable, which finds or creates the named variable.
 * Most of them then set its attribute, domain or type only when the current value differs.
 * ConvertVariableDefinitionToDKTString picks one source per definition in a fixed order, and
 * ConvertVariableDefinitionsToKWMDictionary builds a case-insensitive name-to-text map from a
 * sequence of definitions. The SDT methods build a type string made of the name, an optional level
 * and the module, and store it through an AttCustomType converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class VariableDefinitionHelper
	{
		public static void AddVariable(
        IDictionary<string, string> varDefinitionList, string varName, string xpzVariable)
        {
			// Keys are lowercased, so "MyVar" and "myvar" share one entry, and when the key
			// already exists the earlier definition stays in place.
			if (!varDefinitionList.ContainsKey(varName.ToLowerInvariant()))
				varDefinitionList.Add(varName.ToLowerInvariant(), xpzVariable);
        }

        /// <summary>
        /// Adds the variable based on attribute to the transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseAttribute">The base attribute.</param>
		public static void AddBasedOnVariable(Transaction transaction, string name, TransactionAttribute baseAttribute)
        {
            Variable variable = AddVariable(transaction, name);
            // The explicit cast turns the transaction attribute into an Attribute before comparing
            // and assigning, so a variable already based on it is left unchanged.
            if (variable.AttributeBasedOn != (Attribute)baseAttribute)
                variable.AttributeBasedOn = (Attribute)baseAttribute; 
        }

        /// <summary>
        /// Adds the variable based on attribute to the transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseAttribute">The base attribute.</param>
		public static void AddBasedOnVariable(Transaction transaction, string name, Attribute baseAttribute)
        {
            Variable variable = AddVariable(transaction, name);
            if (variable.AttributeBasedOn != baseAttribute)
                variable.AttributeBasedOn = baseAttribute;
        }

        /// <summary>
        /// Adds the variable based on domain to the transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="name">The name.</param>
        /// <param name="d">The domain</param>
		public static void AddBasedOnVariable(Transaction transaction, string name, Domain d)
        {
            Variable variable = AddVariable(transaction, name);
            if (variable.DomainBasedOn != d)
                variable.DomainBasedOn = d;
        }

        /// <summary>
        /// Adds the variable with type to the transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
		public static void AddVariableWithType(Transaction transaction, string name, string type)
        {
            Variable variable = AddVariable(transaction, name);
			// The current type is read as its DataTypeString text, and the new type string is
			// parsed into the variable only when the two texts differ.
			if (variable.GetPropertyValue<String>("DataTypeString") != type)
				DataType.ParseInto(transaction.Model, type, variable);
        }

		/// <summary>
		/// Adds the variable with type (SDT) to the transaction.
		/// </summary>
		/// <param name="transaction"></param>
		/// <param name="name"></param>
		/// <param name="sdt"></param>
		/// <param name="level"></param>
		public static void AddVariableWithSDT(Transaction transaction, string name, SDT sdt, string level)
		{
			Variable variable = AddVariable(transaction, name);
			// Type is set to COLLECTION on every call, before the type string check, even when the
			// SDT type is already correct.
			variable.Type = eDBType.COLLECTION;
			// Example: an SDT named Customer in module Sales with level Item gives "Customer.Item,
			// Sales", and with a null level it gives "Customer, Sales".
			string typeStr = level != null ? string.Format("{0}.{1}, {2}", sdt.Name, level, sdt.Module.QualifiedName.ToString()) :
				string.Format("{0}, {1}", sdt.Name, sdt.Module.QualifiedName.ToString());

			if (variable.GetPropertyValue<String>("DataTypeString") != typeStr)
			{
				// The converter turns the type string into an AttCustomType in the context of this
				// variable, using the invariant culture, and the result is stored as the
				// ATTCUSTOMTYPE property; a result of any other type becomes null through the as
				// cast.
				TypeDescriptorContext context = new TypeDescriptorContext(null, variable);
				AttCustomType prop = new AttCustomTypeConverter().ConvertFrom(context, System.Globalization.CultureInfo.InvariantCulture, typeStr) as AttCustomType;
				variable.SetPropertyValue("ATTCUSTOMTYPE", prop);
			}
		}

		/// <summary>
		/// Adds the variable with type to the transaction.
		/// </summary>
		/// <param name="transaction">The transaction.</param>
		/// <param name="name">The name.</param>
		/// <param name="type">The type.</param>
		public static void AddVariableWithType(Transaction transaction, string name, eDBType type)
        {
            Variable variable = AddVariable(transaction, name);
            if (variable.Type != type)
                variable.Type = type;
        }

        /// <summary>
        /// Adds the variable to the transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="name">The name.</param>
		public static Variable AddVariable(Transaction transaction, string name)
        {
            // A variable found by name is reused; otherwise a new one is created in the
            // transaction's variables part and added to its list. Either way Name is assigned the
            // given spelling, and the variable is returned for the caller to configure.
            Variable variable = transaction.Variables.GetVariable(name);
            if (variable == null)
            {
                variable = new Variable(transaction.Variables);
                variable.Name = name;
                transaction.Variables.Variables.Add(variable);
            }
            else
            {
                variable.Name = name;
            }
            return variable;
        }


		public static void AddVariables(Transaction trn, IEnumerable<VariableDefinition> variableDefinitions)
		{
			VariablesPart varpart = trn.Variables;

			foreach (VariableDefinition varDef in variableDefinitions)
			{
				varDef.AddTo(varpart);
			}
		}

		/// <summary>
		/// Adds the attribute SDT to the variable.
		/// </summary>
		/// <param name="var">The variable.</param>
		/// <param name="sdt">The SDT</param>
		/// <param name="level">The SDT Level</param>
		public static void DefineVariableOnSDTLevel(Variable var, SDT sdt, string level)
		{
			// Unlike AddVariableWithSDT, this method makes no comparison with the current
			// DataTypeString, so the custom type property is rebuilt on every call.
			var.Type = eDBType.COLLECTION;
			string typeStr = level != null ? string.Format("{0}.{1}, {2}", sdt.Name, level, sdt.Module.QualifiedName.ToString()) :
				string.Format("{0}, {1}", sdt.Name, sdt.Module.QualifiedName.ToString());
			
			TypeDescriptorContext context = new TypeDescriptorContext(null, var);
			AttCustomType prop = new AttCustomTypeConverter().ConvertFrom(context, System.Globalization.CultureInfo.InvariantCulture, typeStr) as AttCustomType;
			var.SetPropertyValue("ATTCUSTOMTYPE", prop);
		}

		public static void DefineVariableOnSDTLevelByName(Variable var, KBModel model, string sdFullName, string level)
		{
			// A name that matches no SDT in the model makes the call return without touching the
			// variable.
			SDT sdt = SDT.Get(model, new QualifiedName(sdFullName));

			if (sdt != null)
				DefineVariableOnSDTLevel(var, sdt, level);
		}

		public static void DefineVariableOnSDT(Variable var, SDT sdt)
		{
			// A null level produces the "Name, Module" type string with no level part.
			DefineVariableOnSDTLevel(var, sdt, null);
		}

		public static string DefineVariableBasedOnSDTItem(string name, SDTItem sdtItem)
		{
			// An attribute base takes precedence over a domain base; an item with neither gets a
			// basic definition from its own type and length, with the default description.
			if (sdtItem.AttributeBasedOn != null)
				return Artech.Genexus.Common.Helpers.Variables.BasedOnAttribute(name, sdtItem.AttributeBasedOn);

			if (sdtItem.DomainBasedOn != null)
					return Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(name, sdtItem.DomainBasedOn);

			return Artech.Genexus.Common.Helpers.Variables.Basic(name, LanviRa.Utils.Variables.DefaultDescription, sdtItem.Type, sdtItem.Length);
		}

		public static string ConvertVariableDefinitionToDKTString(VariableDefinition item)
		{
			// Collection and control-type flags are gathered as dynamic parameters and passed to
			// every generated form, but a stored KWMDefinition is returned as is, without them.
			var dktParameters = new Dictionary<string, object>();

			if (item.IsCollection)
				dktParameters["AttCollection"] = true;
			if (item.ControlTypeSet)
				dktParameters["ControlType"] = (int)item.ControlType;

			// Exactly one source is used, checked in this order: domain, attribute, DbType, SDT
			// type, extended datatype, then stored KWM text. For example, a definition with both a
			// domain and an attribute is written as based on the domain.
			if (item.Domain != null)
			{
				return Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(item.NameNoAmp, item.Domain.QualifiedNameString, dktParameters);
			}
			else if (item.Attribute != null)
			{
				return Artech.Genexus.Common.Helpers.Variables.BasedOnAttribute(item.NameNoAmp, item.Attribute.QualifiedNameString, dktParameters);
			}
			else if (item.DbType != null)
			{
				return Artech.Genexus.Common.Helpers.Variables.Basic(item.NameNoAmp, item.NameNoAmp, item.DbType.Value, item.Precision, item.Scale, dynamicParameters: dktParameters);
			}
			else if (item.SdtType != null)
			{
				return Artech.Genexus.Common.Helpers.Variables.Sdt(item.NameNoAmp, item.SdtType, dktParameters);
			}
			else if (item.Datatype != null)
			{
				return Artech.Genexus.Common.Helpers.Variables.Extended(item.NameNoAmp, item.NameNoAmp, item.Datatype, dktParameters);
			}
			else if (item.KWMDefinition != null)
			{
				return item.KWMDefinition;
			}
			else
			{
				// With no source at all, the variable becomes a one-character CHARACTER with zero
				// decimals.
				return Artech.Genexus.Common.Helpers.Variables.Basic(item.NameNoAmp, item.NameNoAmp, eDBType.CHARACTER, 1, 0, dynamicParameters: dktParameters);
			}
		}

		public static string ConvertVariableDefinitionToDKTString(IEnumerable<VariableDefinition> varDefinition)
		{
			var variableDefinition = ConvertVariableDefinitionsToKWMDictionary(varDefinition);
			// Definitions pass through the dictionary first, so a repeated name yields one line,
			// and the lines are joined with the platform newline.
			return string.Join(Environment.NewLine, variableDefinition.Values.ToArray());
		}

		public static Dictionary<string, string> ConvertVariableDefinitionsToKWMDictionary(this IEnumerable<VariableDefinition> varDefinition)
		{
			// The comparer ignores case, so ContainsKey keeps only the first definition of names
			// that differ just in case. Keys are also stored lowercased, so NameNoAmp
			// "TotalAmount" becomes "totalamount".
			var variableDefinition = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			foreach (VariableDefinition varDef in varDefinition)
			{
				if (!variableDefinition.ContainsKey(varDef.NameNoAmp))
					variableDefinition.Add(varDef.NameNoAmp.ToLowerInvariant(), ConvertVariableDefinitionToDKTString(varDef));
			}

			return variableDefinition;
		}

		public static IEnumerable<VariableDefinition> ConvertDefinitionDictionaryToVariableDefinition(this Dictionary<string, string> variableDefinition)
		{
			// The result is lazy: each definition is parsed from its KWM text only when
			// enumerated, and changing the dictionary during enumeration makes the iteration
			// throw.
			foreach (var varName in variableDefinition.Keys)
			{
				yield return VariableDefinition.CreateFromKWMDefinition(varName, variableDefinition[varName]);
			}
		}

		public static IEnumerable<VariableDefinition> DefineContextVariables(KBModel model)
		{
			// This is lazy as well, so an unsupported context variable raises its exception only
			// when enumeration reaches it.
			foreach (IContextVariable contextVar in GlobalSettings.GetContextVariables(model))
			{
				yield return ContextVariableDefinition(contextVar);
			}
		}

		public static VariableDefinition ContextVariableDefinition(IContextVariable contextVar)
		{
			// Attribute, domain and SDT are tested in that order. An SDT-based variable records
			// only the SDT qualified name, and any other type throws ApplicationException naming
			// the variable.
			if (contextVar.Type is Attribute)
			{
				return new VariableDefinition(contextVar.Name, contextVar.Type as Attribute);
			}
			else if (contextVar.Type is Domain)
			{
				return new VariableDefinition(contextVar.Name, contextVar.Type as Domain);
			}
			else if (contextVar.Type is SDT)
			{
				var varDef = new VariableDefinition(contextVar.Name);
				varDef.SdtType = ((SDT)contextVar.Type).QualifiedNameString;
				return varDef;
			}
			else
			{
				throw new ApplicationException(string.Format("Context variable '{0}' must be based on an attribute, domain, or SDT.", contextVar.Name));
			}
		}

		[Obsolete("Migrate to VariableDefinition")]
		public static void DefineVariableOnSDTOrBCLevel(Variable var, KBObject kbobject, string level)
		{
			// This is the same conversion as DefineVariableOnSDTLevel, but for any KB object, with
			// the module taken from QualifiedNameString; the level part is always included here.
			var.Type = eDBType.COLLECTION;
			string typeStr = string.Format("{0}.{1}, {2}", kbobject.Name, level, kbobject.Module.QualifiedNameString);

			TypeDescriptorContext context = new TypeDescriptorContext(null, var);
			AttCustomType prop = new AttCustomTypeConverter().ConvertFrom(context, System.Globalization.CultureInfo.InvariantCulture, typeStr) as AttCustomType;
			var.SetPropertyValue("ATTCUSTOMTYPE", prop);
		}

		[Obsolete("Migrate to VariableDefinition")]
		public static void DefineVariableOnSDTOrBC(Variable var, KBObject kbobject)
		{
			var.Type = eDBType.COLLECTION;
			string typeStr = string.Format("{0}, {1}", kbobject.Name, kbobject.Module.QualifiedNameString);

			TypeDescriptorContext context = new TypeDescriptorContext(null, var);
			AttCustomType prop = new AttCustomTypeConverter().ConvertFrom(context, System.Globalization.CultureInfo.InvariantCulture, typeStr) as AttCustomType;
			var.SetPropertyValue("ATTCUSTOMTYPE", prop);
		}
	}
}
