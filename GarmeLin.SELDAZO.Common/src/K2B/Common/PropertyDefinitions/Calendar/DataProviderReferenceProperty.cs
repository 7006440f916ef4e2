/*
 * Exposes one shared calendar DataProviderReferenceProperty of this subtype, built once in the
 * static constructor, with its behavior inherited from the same-named base.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions.Calendar
{
	public class DataProviderReferenceProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DataProviderReferenceProperty
	{
		private static readonly DataProviderReferenceProperty instance;

		static DataProviderReferenceProperty()
		{
			instance = new DataProviderReferenceProperty();
		}

		/// <summary>
		/// This hides the base Instance rather than overriding it, so the object returned depends
		/// on which type the caller names.
		/// </summary>
		public new static DataProviderReferenceProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
