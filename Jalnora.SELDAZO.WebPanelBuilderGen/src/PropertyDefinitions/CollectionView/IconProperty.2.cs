/*
 * Defines a singleton property that references a Picture object. Its nested resolver makes it
 * visible only when the Title value in the property bag is non-empty.
 */
using System;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
	public class IconProperty : Property<KBObjectReference>
	{
		#region Fields

		//Singleton
		static IconProperty()
		{
			// Limits the objects this reference can point to so that only the Picture object class
			// is allowed.
			m_objectTypes = new Guid[] { ObjClass.Picture };
			Instance = new IconProperty();
		}
		#region Classes

		internal class LocalVisibleResolver : IVisibleResolver
		{
			#region Interface Implementation

			public string[] GetDependencies()
			{
				// Title is the only value that IsVisible reads, so it is the only dependency.
				return new string[] { "Title" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				string title = properties.GetPropertyValue<string>("Title");
				return !string.IsNullOrEmpty(title);
			}

			#endregion

		}
		#endregion
		#endregion
	}
}
