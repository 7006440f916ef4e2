/*
 * Checks the property settings of a calendar control and reports each problem as an error at a
 * given position. CalendarViewValidations covers which of the day, week and month views are
 * enabled and the default view. CalendarValidations covers the responsive-generation requirement
 * and the data source, which comes either from a data provider or from individual item attributes.
 * Both validators add every error they find rather than stopping at the first, and return false if
 * any was added. CalendarNodeProxy is a shared instance that reads the data source choice from a
 * property bag.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Strings;
using Artech.Common.Location;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using System.Resources;
using Jalnora.SELDAZO.Common.Types;
using System.Windows.Forms;
using Artech.Architecture.Common;
using static Artech.Genexus.Common.Properties.ATT;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	/// <summary>
	/// One shared instance is reachable through Instance; the constructor is protected, so any
	/// other instance can only come from a derived class.
	/// </summary>
	public class CalendarNodeProxy
	{
		protected CalendarNodeProxy()
		{ }

		/// <summary>
		/// Reads the "DatasourceFrom" value, the same key CalendarValidations uses to choose
		/// between its data provider and attribute branches.
		/// </summary>
		public DataSourceFromValues GetDataSourceFrom(IPropertyBag properties)
		{
			return properties.GetPropertyValue<DataSourceFromValues>("DatasourceFrom");
		}


		public static readonly CalendarNodeProxy Instance = new CalendarNodeProxy();
	}

	public static class CalendarViewValidations
	{
		public static bool Validate(IPropertyBag properties, IPosition position, OutputMessages messages)
		{
			// A null bag throws before any message is written.
			if (properties == null) throw new ArgumentNullException("properties");

			bool valid = true;
			// Having all three view flags false is an error. The default-view check below still
			// runs, so with a default of Day, Week or Month a second error is also added.
			if (!DayViewEnabledProperty.Instance.GetValue(properties) && !WeekViewEnabledProperty.Instance.GetValue(properties) && !MonthViewEnabledProperty.Instance.GetValue(properties))
			{
				messages.Add(new OutputError(Messages.AtLeastOneCalendarViewMustBeEnabled, MessageLevel.Error, position));
				valid = false;
			}

			// Rejects a default view whose own view is disabled, e.g. default Week with
			// WeekViewEnabled false. && binds tighter than ||, so each line pairs one view with
			// its flag. A default outside these three values never triggers the error.
			if (DefaultContentViewProperty.Instance.GetValue(properties) == ContentViewOptions.Day && !DayViewEnabledProperty.Instance.GetValue(properties) ||
				DefaultContentViewProperty.Instance.GetValue(properties) == ContentViewOptions.Week && !WeekViewEnabledProperty.Instance.GetValue(properties) ||
				DefaultContentViewProperty.Instance.GetValue(properties) == ContentViewOptions.Month && !MonthViewEnabledProperty.Instance.GetValue(properties))
			{
				messages.Add(new OutputError(Messages.DefaultContentViewCannotBeSetToADisabledView, MessageLevel.Error, position));
				valid = false;
			}

			return valid;
		}	
	}

	public static class CalendarValidations
	{
		public static bool Validate(IPropertyBag properties, bool isGeneratingResponsive, IPosition position, OutputMessages output)
		{
			if (properties == null) throw new ArgumentNullException("properties");

			bool valid = true;

			// Outside responsive generation the error is recorded but validation goes on, so data
			// source errors are reported in the same pass.
			if (!isGeneratingResponsive)
			{
				output.Add(new OutputError(Messages.CalendarOnlyAvailableInRWD, MessageLevel.Error, position));
				valid = false;
			}


			// Any DatasourceFrom value other than Dataprovider takes the attribute branch below.
			if (properties.GetPropertyValue<DataSourceFromValues>("DatasourceFrom") == DataSourceFromValues.Dataprovider)
			{
				KBObjectReference dataProvider = properties.GetPropertyValue<KBObjectReference>("DataProvider");
				if (dataProvider == null)
				{
					output.Add(new OutputError(Messages.CalendarDataproviderPropertyCannotBeEmpty, MessageLevel.Error, position));
					valid = false;
				}
				else
				{
					// The model is resolved from the bag so that the reference can be turned into
					// the actual knowledge base object.
					KBModel modelType = Artech.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties);
					// The as cast yields null when the reference is not a data provider, which is
					// reported as an error below.
					DataProvider dataProviderObject = dataProvider.GetKBObject(modelType) as DataProvider;

					// Fails when the object is missing or is not a data provider, when its
					// OutputCollection property is false, or when the returned SDT name for these
					// properties is not exactly "CalendarItem". Each of these cases yields the
					// same single message.
					if (dataProviderObject == null || !dataProviderObject.GetPropertyValue<bool>("OutputCollection") || DataProviderPropertyBase.GetReturnSDTName(properties) != "CalendarItem")
					{
						output.Add(new OutputError(Messages.CalendarDataproviderMustReturnCalendarItemCollection, MessageLevel.Error, position));
						valid = false;
					}
				}
			}
			else
			{
				// Each of the four item references is checked independently, so several missing
				// ones each add their own error.
				if (properties.GetPropertyValue<KBObjectReference>("ItemId") == null)
				{
					output.Add(new OutputError(Messages.CalendarItemIdPropertyCannotBeEmpty, MessageLevel.Error, position));
					valid = false;
				}

				if (properties.GetPropertyValue<KBObjectReference>("ItemDescription") == null)
				{
					output.Add(new OutputError(Messages.CalendarItemDescriptionPropertyCannotBeEmpty, MessageLevel.Error, position));
					valid = false;
				}

				// The date-type check runs only when the reference is present, so a date property
				// gets either the empty error or the type error, never both.
				if (properties.GetPropertyValue<KBObjectReference>("ItemDateFrom") == null)
				{
					output.Add(new OutputError(Messages.CalendarItemDateFromPropertyCannotBeEmpty, MessageLevel.Error, position));
					valid = false;
				}
				else if (!ItemDateFromProperty.IsValidSelectedAttribute(properties))
				{
					output.Add(new OutputError(Messages.CalendarItemDateFromMustBeDateOrDatetime, MessageLevel.Error, position));
					valid = false;
				}

				if (properties.GetPropertyValue<KBObjectReference>("ItemDateTo") == null)
				{
					output.Add(new OutputError(Messages.CalendarItemDateToPropertyCannotBeEmpty, MessageLevel.Error, position));
					valid = false;
				}
				else if (!ItemDateToProperty.IsValidSelectedAttribute(properties))
				{
					output.Add(new OutputError(Messages.CalendarItemDateToMustBeDateOrDatetime, MessageLevel.Error, position));
					valid = false;
				}
			}

			return valid;
		}
	}
}
