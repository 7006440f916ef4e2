/*
 * Validates a control's split date picker settings and stops at the first problem, adding exactly
 * one error and returning false; true means every check passed. The date expressions are required
 * only for the ComboBox field control type. Start hour, end hour and minute step are always
 * checked, each in three steps: not empty, accepted by NumericHelper.IsPositiveInteger, then
 * parsed and range-checked.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using LanviRa.Utils.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public static class SplitDatepickerValidationHelper
	{
		public static bool ValidateSplitDatepickerControlInfo(IPropertyBag properties, OutputMessages messages, IPosition position)
		{
			// The first three settings are read through their Instance names. The hour and minute
			// ones use PropertyName constants because those classes have no static Instance.
			var controlType = properties.GetPropertyValue<FieldControlType>(FieldControlTypeProperty.Instance.Name);
			var minDateExpression = properties.GetPropertyValue<string>(MinimumDateExpressionProperty.Instance.Name);
			var maxDateExpression = properties.GetPropertyValue<string>(MaximumDateExpressionProperty.Instance.Name);

			if (controlType == FieldControlType.ComboBox)
			{
				// Whitespace-only text counts as empty here, while the hour and minute strings
				// below are tested only for null or empty.
				if (string.IsNullOrWhiteSpace(minDateExpression))
				{
					messages.Add(new OutputError(Messages.MinimumDateExpressionCannotBeEmpty, MessageLevel.Error, position));
					return false;
				}
				if (string.IsNullOrWhiteSpace(maxDateExpression))
				{
					messages.Add(new OutputError(Messages.MaximumDateExpressionCannotBeEmpty, MessageLevel.Error, position));
					return false;
				}
			}

			var startHour = properties.GetPropertyValue<string>(StartHourProperty.PropertyName);
			if (string.IsNullOrEmpty(startHour))
			{
				messages.Add(new OutputError(Messages.StartHourCannotBeEmpty, MessageLevel.Error, position));
				return false;
			}
			if (!NumericHelper.IsPositiveInteger(startHour))
			{
				messages.Add(new OutputError(string.Format(Messages.StartHourIsNotAValidNumber, startHour), MessageLevel.Error, position));
				return false;
			}
			// Parsing runs only after the numeric check. The range check then catches a value such
			// as 24, whose error message carries the original text.
			int numStartHour = int.Parse(startHour);
			if (numStartHour < 0 || numStartHour > 23)
			{
				messages.Add(new OutputError(string.Format(Messages.StartHourIsOutOfRange, startHour), MessageLevel.Error, position));
				return false;
			}

			var endHour = properties.GetPropertyValue<string>(EndHourProperty.PropertyName);
			if (string.IsNullOrEmpty(endHour))
			{
				messages.Add(new OutputError(Messages.EndHourCannotBeEmpty, MessageLevel.Error, position));
				return false;
			}
			if (!NumericHelper.IsPositiveInteger(endHour))
			{
				messages.Add(new OutputError(string.Format(Messages.EndHourIsNotAValidNumber, endHour), MessageLevel.Error, position));
				return false;
			}
			int numEndDay = int.Parse(endHour);
			if (numEndDay < 0 || numEndDay > 23)
			{
				messages.Add(new OutputError(string.Format(Messages.EndHourIsOutOfRange, endHour), MessageLevel.Error, position));
				return false;
			}

			var minuteStep = properties.GetPropertyValue<string>(MinuteStepProperty.PropertyName);
			if (string.IsNullOrEmpty(minuteStep))
			{
				messages.Add(new OutputError(Messages.MinuteStepCannotBeEmpty, MessageLevel.Error, position));
				return false;
			}
			if (!NumericHelper.IsPositiveInteger(minuteStep))
			{
				messages.Add(new OutputError(string.Format(Messages.MinuteStepIsNotAValidNumber, minuteStep), MessageLevel.Error, position));
				return false;
			}
			// The step must be 1 to 59, so "0" or "60" is rejected even though it is numeric.
			int numMinuteStep = int.Parse(minuteStep);
			if (numMinuteStep < 1 || numMinuteStep > 59)
			{
				messages.Add(new OutputError(string.Format(Messages.MinuteIsOutOfRange, minuteStep), MessageLevel.Error, position));
				return false;
			}

			return true;
		}
	}
}
