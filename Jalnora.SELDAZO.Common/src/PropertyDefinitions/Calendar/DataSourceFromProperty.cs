using LanviRa.Utils;
using LanviRa.Resources;
using System;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	/// <summary>
	/// Defines the class for GeneXus properties
	/// </summary>
	public abstract class DataSourceFromProperty : Property<DataSourceFromValues>
	{
		/// <summary>
		/// The setting name is shared by every subclass, and sibling properties list it as the
		/// dependency for their visibility.
		/// </summary>
		public const String PropertyName = "DatasourceFrom";
		
		/// <summary>
		/// Prevents a default instance of the <see cref="DataSourceFromProperty"/> class from being created.
		/// </summary>
		protected DataSourceFromProperty() : base(PropertyName)
		{
			 Category = "item\\Datasource";
			 // Defaults to Attributes, so the attribute-based item settings are visible and the
			 // data provider ones hidden until this changes.
			 DefaultValue = DataSourceFromValues.Attributes;
		}
	}
}
