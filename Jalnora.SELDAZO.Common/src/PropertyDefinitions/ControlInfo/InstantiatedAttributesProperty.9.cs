/*
 * Declares the "InstantiatedAttributes" property, whose value type is ParseAttributesList, as an
 * abstract subclass of the generic property base.
 */
using System.Drawing.Design;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class InstantiatedAttributesProperty : LanviRa.Utils.Property<ParseAttributesList>
	{
		/// <summary>
		/// As in GetReturnSDTName, PropertyName is the key passed to GetPropertyValue when the
		/// value is read from a property bag.
		/// </summary>
		static InstantiatedAttributesProperty()
		{
			PropertyName = "InstantiatedAttributes";
		}
	}
}
