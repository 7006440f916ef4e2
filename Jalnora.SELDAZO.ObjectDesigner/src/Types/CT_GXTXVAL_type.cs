/*
 * Subclasses the library CT_GXTXVAL_type to attach the local type converter, which in turn
 * produces instances of this type. Both constructors defer to the base.
 */
using System;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
	[Serializable]
	[CustomPropertyFeel]
	[System.ComponentModel.TypeConverter(typeof(ObjectDesigner.TypeConverters.CT_GXTXVAL_TypeConverter))]
	public class CT_GXTXVAL_type : Artech.Genexus.Common.CustomTypes.CT_GXTXVAL_type
	{
		public CT_GXTXVAL_type() : base() { }
		public CT_GXTXVAL_type(string data) : base(data) { }
	}
}
