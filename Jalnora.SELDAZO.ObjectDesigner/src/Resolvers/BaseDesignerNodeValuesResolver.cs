/*
 * Lists the allowed values of one property by asking the designer node behind a PropertyManager
 * through INodeGetValues. It throws when the bag, its attributes object or the node does not fit.
 * Names and values are the same strings: GetValueFromName returns the name unchanged.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	public class BaseDesignerNodeValuesResolver : IValuesResolver
	{
		#region Instance Variables
		private readonly string	_propertyname;
		#endregion

		#region Constructors
		internal BaseDesignerNodeValuesResolver(string propertyname)
		{
			this._propertyname = propertyname;
		}
		#endregion

		#region IValuesResolver Methods
		public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
		{
			if (properties is PropertyManager propManager && propManager.PropertiesObject is BaseDesignerNodeAttributes)
			{
				BaseDesignerNode node = (propManager.PropertiesObject as BaseDesignerNodeAttributes).Node;
				if (node is Interop.INodeGetValues)
					return ((Interop.INodeGetValues)node).GetValues(_propertyname);
			}
			throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerPropertyManagerCannotBeNullForProperty, properties?.GetType().Name, _propertyname));
		}

		public object GetValueFromName(string name)
		{
			return name;
		}

		public string GetNameFromValue(object value)
		{
			// Only a string comes back as its own name; a boxed number such as 5 yields null
			// rather than "5".
			return value as String;
		}

		public bool GetNonExclusiveValuesSupported() { return false; }
		#endregion
	}
}
