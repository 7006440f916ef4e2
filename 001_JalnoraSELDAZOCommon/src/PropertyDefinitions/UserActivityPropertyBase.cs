using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class UserActivityPropertyBase : Property<string>
	{
		protected UserActivityPropertyBase(string name, string displayName) : base(name, displayName)
		{
			Category = @"item\SELDAZO Tools";
			// Unset values read as empty rather than null.
			ReturnDefault = ReturnDefaults.Empty;
			VisibleResolver = SecurityProperty.VisibleWhenHasSecurity;
		}
	}
}
