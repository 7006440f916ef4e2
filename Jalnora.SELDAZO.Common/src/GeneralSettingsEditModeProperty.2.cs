/*
 * Defines a string property for the edit mode, whose stored values are "Standard", "TwoPane" and
 * "PopUp", and maps them to EditMode_Enum and to display names. The static constructor creates the
 * singleton and attaches EditModeResolver as its values resolver. The resolver lists the choices,
 * converts between stored values and display names, and derives a default from the settings
 * transaction.
 */
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.Common
{
	public class GeneralSettingsEditModeProperty : Property<string>
	{
		static GeneralSettingsEditModeProperty()
		{
			GeneralSettingsEditModeProperty.Instance = new GeneralSettingsEditModeProperty();
			Instance.ValuesResolver = new EditModeResolver();
		}

		public EditMode_Enum GetParsedValue(IPropertyBag bag)
		{
			if (bag != null)
			{
				string value = GetValue(bag);
				// A null bag and any unknown or null stored value both give Standard; only
				// "TwoPane" gives MasterDetail.
				switch (value)
				{
					case "TwoPane":
						return EditMode_Enum.MasterDetail;
					case "PopUp":
						return EditMode_Enum.PopUp;
					case "Standard":
					default:
						return EditMode_Enum.Standard;
				}
			}
			return EditMode_Enum.Standard;
		}

		public class EditModeResolver : IDefaultResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Standard is kept as the default when no settings transaction node is found.
				value = EditMode_Enum.Standard.ToString();

				PatternInstanceElement design = ExtendTransaction.GetSettingsTransactionNode(ResolverHelper.GetModel(properties));
				if (design != null)
				{
					// The DefaultEditMode attribute text must name an EditMode_Enum member, since
					// Enum.Parse throws otherwise.
					value = ((EditMode_Enum)Enum.Parse(typeof(EditMode_Enum), design.Attributes["DefaultEditMode"].ToString())).ToString();
				}
				// Always reports that a default was supplied.
				return true;
			}

			public string[] GetDependencies()
			{
				return new string[] { };
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public string GetNameFromValue(object value)
			{
				// A value that is not a string fails this cast, and an unlisted string throws
				// below.
				string sValue = (string)value;
				switch (sValue)
				{
					case "Standard":
						return "Standard";
					case "TwoPane":
						return "Master Detail";
					case "PopUp":
						return "PopUp";
					default:
						throw new Exception("No description for edit mode " + sValue);
				}
			}

			public object GetValueFromName(string name)
			{
				// Inverse of GetNameFromValue, so "Master Detail" returns "TwoPane".
				switch (name)
				{
					case "Master Detail":
						return "TwoPane";
					case "PopUp":
						return "PopUp";
					case "Standard":
						return "Standard";
					default:
						throw new Exception("No value for edit mode " + name);
				}
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// The items are yielded in this order, each pairing a stored value with its
				// display name.
				yield return new ValuesItem("Standard", "Standard");
				yield return new ValuesItem("TwoPane", "Master Detail");
				yield return new ValuesItem("PopUp", "PopUp");
			}
		}
	}
}
