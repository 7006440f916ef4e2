/*
 * Defines the transaction's default edit mode property as a string, shared through Instance.
 * Stored values are EditModeValues constants, while the editor shows EditModeDescriptions texts.
 * The two differ only for master-detail: "TwoPane" is stored and "Master Detail" is shown. One
 * EditModeResolver supplies both the default, read from the pattern settings or else "Standard",
 * and the three-item choice list. GetParsedValue turns the stored string into EditMode_Enum for
 * callers.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public class GeneralSettingsEditModeProperty : Property<string>
	{
		public const string PropertyName = "LanviRa_EditMode";

		public static readonly GeneralSettingsEditModeProperty Instance = new GeneralSettingsEditModeProperty();
		private GeneralSettingsEditModeProperty() : base("LanviRa_EditMode")
		{
			Category = "Transaction\\SELDAZO Tools\\EditMode";
			DisplayName = "Edit Mode";
			Description = "Default edit mode";

			EditModeResolver resolver = new EditModeResolver();
			DefaultResolver = resolver;
			ValuesResolver = resolver;
		}

		/// <summary>
		/// A null bag or any unrecognized stored value yields Standard, so this never throws.
		/// Example: "TwoPane" maps to MasterDetail.
		/// </summary>
		public EditMode_Enum GetParsedValue(IPropertyBag bag)
		{
			if (bag == null)
			{
				return EditMode_Enum.Standard;
			}

			switch (GetValue(bag))
			{
				case EditModeValues.Standard:
					return EditMode_Enum.Standard;
				case EditModeValues.MasterDetail: 
					return EditMode_Enum.MasterDetail;
				case EditModeValues.PopUp:
					return EditMode_Enum.PopUp;
				default:
					return EditMode_Enum.Standard;
			}
		}

		public class EditModeResolver : IDefaultResolver, IResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBModel model = ResolverHelper.GetModel(properties);
				Artech.Packages.Patterns.Objects.PatternInstanceElement currentSettings = ExtendTransaction.GetSettingsTransactionNode(model);

				// Fallback when no pattern settings exist; the text "Standard" matches
				// EditModeValues.Standard.
				value = EditMode_Enum.Standard.ToString();
				if (currentSettings != null)
				{
					// The settings hold the edit mode's display name, such as "Master Detail",
					// which is mapped to its EditModeValues constant; other text throws.
					value = GetValueFromName(((PropertiesObject)currentSettings.Attributes)["DefaultEditMode"].ToString());
				}
				
				return true;
			}

			public string[] GetDependencies()
			{
				return new string[] { };
			}

			/// <summary>
			/// Converts a stored value to its display text and throws for anything outside the
			/// three known values.
			/// </summary>
			public string GetNameFromValue(object value)
			{
				string editMode = (string)value;
				switch (editMode)
				{
					case EditModeValues.Standard:
						return EditModeDescriptions.Standard;
					case EditModeValues.MasterDetail:
						return EditModeDescriptions.MasterDetail;
					case EditModeValues.PopUp:
						return EditModeDescriptions.PopUp;
					default:
						throw new Exception($"No description for edit mode {editMode}");
				}
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Inverse of GetNameFromValue, matching display text exactly; it is also used to turn
			/// the settings text into the default.
			/// </summary>
			public object GetValueFromName(string name)
			{
				switch (name)
				{
					case EditModeDescriptions.Standard:
						return EditModeValues.Standard;
					case EditModeDescriptions.MasterDetail:
						return EditModeValues.MasterDetail;
					case EditModeDescriptions.PopUp:
						return EditModeValues.PopUp;
					default: throw new Exception($"No value for edit mode {name}");
				}
			}

			/// <summary>
			/// Lists all three modes in a fixed order, each pairing its stored value with its
			/// display text.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(EditModeValues.Standard, EditModeDescriptions.Standard);
				yield return new ValuesItem(EditModeValues.MasterDetail, EditModeDescriptions.MasterDetail);
				yield return new ValuesItem(EditModeValues.PopUp, EditModeDescriptions.PopUp);
			}
		}

		public static class EditModeDescriptions
		{
			public const string Standard = "Standard";
			public const string MasterDetail = "Master Detail";
			public const string PopUp = "PopUp";
		}

		/// <summary>
		/// Stored values; changing one changes what existing properties hold and what
		/// GetParsedValue recognizes.
		/// </summary>
		public static class EditModeValues
		{
			public const string Standard = "Standard";
			public const string MasterDetail = "TwoPane";
			public const string PopUp = "PopUp";
		}
	}
}
