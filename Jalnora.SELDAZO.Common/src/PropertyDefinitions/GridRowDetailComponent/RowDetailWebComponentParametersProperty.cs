/*
 * A singleton parameter-list setting for the row detail web component, shown only once a component
 * has been chosen in RowDetailWebComponentProperty.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.GridRowDetailComponent
{
	public class RowDetailWebComponentParametersProperty : Property<ObjectParametersType>
	{
		#region PropertyName
		public const string PropertyName = "RowDetailWebComponentParameters";
		#endregion

		#region Constructors
		protected RowDetailWebComponentParametersProperty() : base(PropertyName, PropertyName)
		{
			VisibleResolver = new LocalVisibleResolver();
			Category = @"item\Detail Web Component";
		}
		#endregion

		#region Properties
		public static readonly RowDetailWebComponentParametersProperty Instance = new RowDetailWebComponentParametersProperty();
		#endregion

		#region LocalVisibleResolver
		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				// Depending on that property's name lets visibility update when the component is
				// set or cleared.
				return new[] { RowDetailWebComponentProperty.PropertyName };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Reads the component through its singleton, so a null reference hides the
				// parameters.
				return RowDetailWebComponentProperty.Instance.GetValue(properties) != null;
			}
		}
		#endregion
	}
}
