/*
 * Makes variables take an SDT, or one of its levels, as their type, and builds variable
 * definitions from SDT items. The by-name and whole-SDT methods both funnel into
 * DefineVariableOnSDTLevel, which sets the variable's type to SDT and then attaches a custom type
 * parsed from a text reference.
 */
using System;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.Common
{
	public static class VariableGenerationHelper
	{
		public static void DefineVariableOnSDTLevel(Variable var, SDT sdt, string level)
		{
			// PE kludge. Si no te lo decide el KB, forzalo


			string attCustomTypeConverterValue;
			TypeDescriptorContext context;
			Artech.Genexus.Common.CustomTypes.AttCustomType attCustomType;

			var.Type = eDBType.SDT;

			// A null level points at the SDT root: SDT Customer gives "Customer, <module>", while
			// level "Item" gives "Customer.Item, <module>".
			if (level == null)
				attCustomTypeConverterValue = string.Format("{0}, {1}", sdt.Name, sdt.Module.QualifiedName.ToString());
			else
				attCustomTypeConverterValue = string.Format("{0}.{1}, {2}", sdt.Name, level, sdt.Module.QualifiedName.ToString());
			context = new TypeDescriptorContext(null, var);
			// The converter parses the text in the context of this variable; the "as" cast yields
			// null if the result is not an AttCustomType.
			attCustomType = new AttCustomTypeConverter().ConvertFrom(context, System.Globalization.CultureInfo.InvariantCulture, attCustomTypeConverterValue) as AttCustomType;

			var.SetPropertyValue("ATTCUSTOMTYPE", attCustomType);
		}

		public static void DefineVariableOnSDTLevelByName(Variable var, KBModel model, string sdFullName, string level)
		{
			SDT sdt = SDT.Get(model, new QualifiedName(sdFullName));
			// A name that resolves to no SDT leaves the variable untouched.
			if (sdt != null)
			{
				VariableGenerationHelper.DefineVariableOnSDTLevel(var, sdt, level);
			}
		}

		public static void DefineVariableOnSDT(Variable var, SDT sdt)
		{
			VariableGenerationHelper.DefineVariableOnSDTLevel(var, sdt, null);
		}

		public static string DefineVariableBasedOnSDTItem(string name, SDTItem sdtItem)
		{
			// An attribute base takes precedence over a domain; with neither, the item's own type
			// and length are used.
			if (sdtItem.AttributeBasedOn != null)
			{
				return Artech.Genexus.Common.Helpers.Variables.BasedOnAttribute(name, sdtItem.AttributeBasedOn);
			}
			else if (sdtItem.DomainBasedOn != null)
			{
				return Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(name, sdtItem.DomainBasedOn);
			}
			else
			{
				return Artech.Genexus.Common.Helpers.Variables.Basic(name, name, sdtItem.Type, sdtItem.Length);
			}
		}
	}
}
