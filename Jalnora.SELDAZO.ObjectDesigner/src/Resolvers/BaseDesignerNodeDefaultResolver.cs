/*
 * Supplies a property's default value by handing the request to the designer node or node settings
 * behind a property bag. GetDefaultValue unwraps a PropertyManager and takes the node from
 * whichever attributes object it holds. It forwards the stored property name when that node
 * implements INodeGetDefaultValue, and throws in every other case. GetDependencies returns the
 * list given at construction.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	internal class BaseDesignerNodeDefaultResolver : IDefaultResolver
	{
		#region Instance Variables
		private readonly string		_propertyname;
		private readonly string[]	_dependencies;
		#endregion

		#region Constructors
		internal BaseDesignerNodeDefaultResolver(string propertyname, string[] dependencies)
		{
			this._propertyname = propertyname;
			this._dependencies = dependencies;
		}
		#endregion

		#region IDefaultResolver Methods
		/// <summary>
		/// The out value is assigned only on the two forwarding paths. A node that lacks
		/// INodeGetDefaultValue makes the call throw rather than return false.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out  object value)
		{

			if (properties is PropertyManager propManager)
			{
				if (propManager.PropertiesObject is BaseDesignerNodeAttributes)
				{
					BaseDesignerNode node = (propManager.PropertiesObject as BaseDesignerNodeAttributes).Node;
					if (node is Interop.INodeGetDefaultValue)
						return ((Interop.INodeGetDefaultValue)node).GetDefaultValue(_propertyname,properties, out value);
				}
				else if (propManager.PropertiesObject is BaseDesignerNodeSettingsAttributes)
				{
					BaseDesignerNodeSettings node = (propManager.PropertiesObject as BaseDesignerNodeSettingsAttributes).BaseDesignerNodeSettings;
					if (node is Interop.INodeGetDefaultValue)
						return ((Interop.INodeGetDefaultValue)node).GetDefaultValue(_propertyname,properties, out value);
				}
			}
			throw new SELDAZOObjectDesignerException(string.Format(LanviRa.Resources.Messages.FormDesignerPropertyManagerCannotBeNullForProperty, properties?.GetType().Name, _propertyname));
		}

		public string[] GetDependencies()
		{
			return _dependencies;
		}
		#endregion
	}
}
