/*
 * Answers whether one named property is read-only by handing the question to the object behind a
 * PropertyManager bag. IsReadOnly unwraps PropertiesObject, tries node attributes first and
 * settings attributes second, and calls IsReadonlyProperty on the node or settings object with the
 * stored name and the original bag. The name and dependency list are fixed at construction and
 * never change.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	/// <summary>
	/// Asks the edited node or settings object whether the property is read-only, through
	/// INodeIsReadonlyProperty.
	/// </summary>
	internal class BaseDesignerNodeReadonlyResolver : IReadOnlyResolver
	{
		#region Instance Variables
		/// <summary>
		/// Passed unchanged to the owner, which decides by this name which property is meant.
		/// </summary>
		private readonly string		_propertyname;
		private readonly string[]	_dependencies;
		#endregion

		#region Constructors
		internal BaseDesignerNodeReadonlyResolver(string propertyname, string[] dependencies)
		{
			this._propertyname = propertyname;
			this._dependencies = dependencies;
		}
		#endregion

		#region IResolver Methods
		/// <summary>
		/// Returns the constructor's array itself, so a null passed in comes back as null.
		/// </summary>
		public string[] GetDependencies()
		{
			return _dependencies;
		}
		#endregion

		#region IReadOnlyResolver Members
		/// <summary>
		/// Throws when the bag is not a PropertyManager or the owner cannot answer; there is no
		/// fallback of editable.
		/// </summary>
		public bool IsReadOnly(IPropertyBag properties)
		{
			// A null bag fails this pattern match and reaches the throw, where the type-name
			// argument of the message is then null.
			if (properties is PropertyManager propManager)
			{
				if (propManager.PropertiesObject is BaseDesignerNodeAttributes)
				{
					BaseDesignerNode node = (propManager.PropertiesObject as BaseDesignerNodeAttributes).Node;
					if (node is Interop.INodeIsReadonlyProperty)
						return ((Interop.INodeIsReadonlyProperty)node).IsReadonlyProperty(this._propertyname, properties);
				}
				else if (propManager.PropertiesObject is BaseDesignerNodeSettingsAttributes)
				{
					BaseDesignerNodeSettings node = (propManager.PropertiesObject as BaseDesignerNodeSettingsAttributes).BaseDesignerNodeSettings;
					if (node is Interop.INodeIsReadonlyProperty)
						return ((Interop.INodeIsReadonlyProperty)node).IsReadonlyProperty(this._propertyname, properties);
				}
			}
			throw new SELDAZOObjectDesignerException(string.Format(LanviRa.Resources.Messages.FormDesignerPropertyManagerCannotBeNullForProperty, properties?.GetType().Name, _propertyname));
		}

		#endregion
	}
}
