/*
 * Decides whether a value is valid for one property by passing the property name, bag and value to
 * the designer node behind a PropertyManager, when that node implements INodeValidProperty. Only
 * node attributes are accepted here, so a settings object makes the call throw.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	internal class BaseDesignerNodeValidResolver : IValidResolver
	{
		#region Instance Variables

		private readonly string		_propertyname;
		private readonly string[]	_dependencies;

		#endregion

		#region Constructors

		internal BaseDesignerNodeValidResolver(string propertyname, string[] dependencies)
		{
			_propertyname = propertyname;
			_dependencies = dependencies;
		}
		#endregion

		#region IResolver Methods

		public string[] GetDependencies()
		{
			return this._dependencies;
		}
		#endregion

		#region IValidResolver Methods

		public bool IsValid(IPropertyBag propertyBag, object value)
		{
			if (propertyBag is PropertyManager propManager)
			{
				// A PropertyManager holding anything other than BaseDesignerNodeAttributes fails
				// with its own message. A bag that is not a PropertyManager, or a node without
				// INodeValidProperty, falls through to the final throw.
				if (!(propManager.PropertiesObject is BaseDesignerNodeAttributes props))
					throw new SELDAZOObjectDesignerException(Messages.FormDesignerPropertyObjectMustBeBaseDesignerNodeAttributes);

				BaseDesignerNode node = props.Node;

				if (node is Interop.INodeValidProperty)
					return ((Interop.INodeValidProperty)node).IsValid(this._propertyname, propertyBag, value);
			}
			throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerPropertyManagerCannotBeNullForProperty, propertyBag?.GetType().Name, _propertyname));
		}
		#endregion
	}
}
