/*
 * Defines the boolean Collapsible property, false by default, which is shown only while the Title
 * property holds a non-empty string.
 */
using System;
using Artech.Common.Properties;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
    public class CollapsibleProperty : Property<bool>
    {
		public const string PropertyName = "Collapsible";

		public CollapsibleProperty() : base(PropertyName)
		{
			DefaultValue = false;
			VisibleResolver = new LocalVisibleResolver();
		}
		public static readonly CollapsibleProperty Instance = new CollapsibleProperty();

		internal class LocalVisibleResolver : IVisibleResolver
		{

			/// <summary>
			/// Virtual, so that StartCollapsedProperty's resolver can extend this dependency list
			/// and the visibility test below.
			/// </summary>
			public virtual string[] GetDependencies()
			{
				return new string[] { TitleProperty.PropertyName };
			}

			public virtual bool IsVisible(IPropertyBag properties)
			{
				// A null or empty title hides the property.
				return !String.IsNullOrEmpty(properties.GetPropertyValue<string>(TitleProperty.PropertyName));
			}
		}
	}
}
