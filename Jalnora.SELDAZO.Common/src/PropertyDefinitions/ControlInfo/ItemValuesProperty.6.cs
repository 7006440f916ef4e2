using System.Drawing.Design;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Editors.Descriptors;
using Artech.Architecture.UI.Framework.Editors.Descriptors.ValueTypeEditors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Provides the attribute where the value for each element
	/// of the Combo is defined.
	/// </summary>
	public abstract class ItemValuesProperty : LanviRa.Utils.Property<BasedOnReference>
	{
		/// <summary>
		/// Each subclass shares the "ItemValues" property name set by this static constructor.
		/// </summary>
		static ItemValuesProperty()
		{
			PropertyName = "ItemValues";
		}
	}
}
