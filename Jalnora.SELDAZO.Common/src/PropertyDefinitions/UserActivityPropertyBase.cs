/*
 * Base for string properties under SELDAZO Tools that show only while SecurityProperty is true in
 * the same bag, since they share its visibility resolver.
 */
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class UserActivityPropertyBase : Property<string>
	{
		protected UserActivityPropertyBase(string name, string displayName) : base(name, displayName)
		{
			Category = @"item\SELDAZO Tools";
			// Unset values read as empty rather than null.
			ReturnDefault = ReturnDefaultOption.WhenInvisible;
			VisibleResolver = SecurityProperty.VisibleWhenHasSecurity;
		}
	}
}
