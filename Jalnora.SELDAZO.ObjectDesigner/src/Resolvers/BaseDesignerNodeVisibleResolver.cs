/*
 * Decides whether one named property is shown by forwarding to the object behind a PropertyManager
 * bag. IsVisible looks at PropertiesObject: node attributes route to their Node, settings
 * attributes to their BaseDesignerNodeSettings, and either owner gets IsVisibleProperty with the
 * stored name and the original bag. A bag of another kind, another owner, or an owner without the
 * interface all end in one exception whose fixed text names neither the property nor the bag type.
 */
using System;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	/// <summary>
	/// Asks the edited node or settings object whether the property is shown, through
	/// INodeIsVisibleProperty.
	/// </summary>
	internal class BaseDesignerNodeVisibleResolver : IVisibleResolver
	{
		#region Instance Variables
		private readonly string		_propertyname;
		/// <summary>
		/// Stored without copying; GetDependencies hands out this same array.
		/// </summary>
		private readonly string[]	_dependencies;
		#endregion

		#region Constructors
		internal BaseDesignerNodeVisibleResolver(string propertyname, string[] dependencies)
		{
			this._propertyname = propertyname;
			this._dependencies = dependencies;
		}
		#endregion

		#region IResolver Methods
		public string[] GetDependencies()
		{
			return this._dependencies;
		}
		#endregion

		#region IVisibleResolver methods
		public bool IsVisible(IPropertyBag propertyBag)
		{
			// A null bag fails this match and falls through to the final throw.
			if (propertyBag is PropertyManager propManager)
			{
				if (propManager.PropertiesObject is BaseDesignerNodeAttributes)
				{
					BaseDesignerNodeAttributes attributes = propManager.PropertiesObject as BaseDesignerNodeAttributes;

					// The type checks above mean this branch and the one below are never taken.
					if (attributes == null)
					{						
						throw new SELDAZOObjectDesignerException("Properties Object is not BaseDesignerNodeAttributes");
					}

					if (attributes.Node is Interop.INodeIsVisibleProperty)
					{
						return ((Interop.INodeIsVisibleProperty)attributes.Node).IsVisibleProperty(this._propertyname, propertyBag);					
					}
				}
				else if (propManager.PropertiesObject is BaseDesignerNodeSettingsAttributes)
				{
					BaseDesignerNodeSettingsAttributes attributes = propManager.PropertiesObject as BaseDesignerNodeSettingsAttributes;
					if (attributes == default(BaseDesignerNodeSettingsAttributes))
					{
						throw new SELDAZOObjectDesignerException("Properties Object is not BaseDesignerNodeSettingsAttributes");
					}
					// The settings object is read once here and then both type-tested and cast.
					BaseDesignerNodeSettings node = attributes.BaseDesignerNodeSettings;

					if (node is Interop.INodeIsVisibleProperty)
					{
						return ((Interop.INodeIsVisibleProperty)node).IsVisibleProperty(this._propertyname,propertyBag);					
					}
				}
			}

			// Also reached when the owner exists but lacks the interface, despite the message.
			throw new SELDAZOObjectDesignerException( "BaseDesignerNodeVisibleResolver: propManager is null");
		}
		#endregion
	}
}
