using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	/// <summary>
	/// Defines the class for GeneXus properties
	/// </summary>
	public abstract class DescriptionProperty : Property<string>
	{
		/// <summary>
		/// The base class only fixes the setting name; subclasses supply the rest.
		/// </summary>
		public const string PropertyName = "Description";
		
		/// <summary>
		/// Prevents a default instance of the <see cref="DescriptionProperty"/> class from being created.
		/// </summary>
		protected DescriptionProperty() : base(PropertyName)
		{
		}
	}
}
