/*
 * Abstract boolean property that starts false and is settable. Derived types inherit both the
 * false default and CanSetValue returning true unless they override them.
 */
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class VariableIsCollectionPropertyBase : Property<bool>
	{

		public override bool DefaultValue
		{
			get
			{
				return false;
			}
		}

		public override bool CanSetValue
		{
			get
			{
				return true;
			}
		}
	}
}
