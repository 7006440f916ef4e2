/*
 * Lets the library converter parse the value, then copies the result's Data into this project's
 * own CT_GXTXVAL_type, so converted values carry the local type and its converter attribute.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
	
	public class CT_GXTXVAL_TypeConverter : Artech.Genexus.Common.CustomTypes.CT_GXTXVAL_TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{					
			Object baseRes = base.ConvertFrom(context, culture, value);

			// A null result from the base passes through unchanged. Otherwise only Data is carried
			// over to the new local instance.
			if (baseRes != null)
			{
				Artech.Genexus.Common.CustomTypes.CT_GXTXVAL_type old = baseRes as Artech.Genexus.Common.CustomTypes.CT_GXTXVAL_type;
				Types.CT_GXTXVAL_type newCT = new Types.CT_GXTXVAL_type();
				newCT.Data = old.Data;
				return newCT;
			}
			return null;

		}
	}
}
