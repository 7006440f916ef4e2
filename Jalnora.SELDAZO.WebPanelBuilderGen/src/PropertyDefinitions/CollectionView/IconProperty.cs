/*
 * Defines the Icon property, a knowledge-base object reference limited to image objects, with no
 * default value. It is shown only while Title holds a non-empty string.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
    public class IconProperty : Property<KBObjectReference>
    {
		public new const string PropertyName = "Icon";
		
		public IconProperty() : base(PropertyName)
		{
			DefaultValue = null;
			ObjectTypes = new Guid[] { ObjClass.Image };
			VisibleResolver = new LocalVisibleResolver();
		}

		public static readonly IconProperty Instance = new IconProperty();

		internal class LocalVisibleResolver : IVisibleResolver
		{
			/// <summary>
			/// Title is listed as the dependency because IsVisible reads it.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { TitleProperty.PropertyName };
			}

			/// <summary>
			/// Repeats CollapsibleProperty's test, but in a separate non-virtual class.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				return !String.IsNullOrEmpty(properties.GetPropertyValue<string>(TitleProperty.PropertyName));
			}
		}
	}
}
