/*
 * Defines a singleton boolean property with a nested visibility resolver that shows the property
 * only when the Title property holds a non-empty string.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
	public class CollapsibleProperty : Property<bool>
	{
		#region Fields

		//Singleton
		static CollapsibleProperty() { Instance = new CollapsibleProperty(); }

		#region Classes

		internal class LocalVisibleResolver : IVisibleResolver
		{
			#region Interface Implementation

			/// <summary>
			/// Virtual so that the StartCollapsedProperty resolver can extend this dependency list
			/// and the visibility test.
			/// </summary>
			public virtual string[] GetDependencies()
			{
				return new string[] { "Title" };
			}

			public virtual bool IsVisible(IPropertyBag properties)
			{
				string title = properties.GetPropertyValue<string>("Title");
				// A null or empty title hides the property.
				return !string.IsNullOrEmpty(title);
			}

			#endregion
		}
		#endregion
		#endregion
	}
}
