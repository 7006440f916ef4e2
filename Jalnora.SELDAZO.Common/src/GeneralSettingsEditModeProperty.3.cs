/*
 * Stores an edit-mode setting as one of the strings "Standard", "TwoPane" or "PopUp", and converts
 * it to EditMode_Enum for code that reads it. The nested resolver gives the property grid its
 * default, its three allowed values and their display names, where "TwoPane" is shown as "Master
 * Detail".
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Helpers.PropertyWindow;
using Artech.Common.Properties;
using Artech.Common.Properties.UITypes;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class GeneralSettingsEditModeProperty : Property<string>
	{
		/// <summary>
		/// A null bag or any unrecognised string yields Standard; for example, a stored "TwoPane"
		/// gives MasterDetail.
		/// </summary>
		public EditMode_Enum GetParsedValue(IPropertyBag bag)
		{
			string strValue = default(string);
			if (bag != null)
			{
				strValue = GetValue(bag);
				return strValue switch
				{
					"Standard" => EditMode_Enum.Standard, 
					"TwoPane" => EditMode_Enum.MasterDetail, 
					"PopUp" => EditMode_Enum.PopUp, 
					_ => EditMode_Enum.Standard, 
				};
			}
			return EditMode_Enum.Standard;
		}

		public class EditModeResolver : IDefaultResolver, IResolver, IValuesResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				PatternInstanceElement settingsNode = (PatternInstanceElement)ExtendTransaction.GetSettingsTransactionNode(ResolverHelper.GetModel(properties));
				value = EditMode_Enum.Standard.ToString();
				if (settingsNode != null)
				{
					// The default comes from the settings node's DefaultEditMode attribute, which
					// must name an EditMode_Enum member or Enum.Parse throws; with no settings
					// node the value stays Standard.
					value = Enum.Parse(typeof(EditMode_Enum), settingsNode.Attributes["DefaultEditMode"].ToString()).ToString();
				}
				return true;
			}

			public string[] GetDependencies()
			{
				return new string[0];
			}

			/// <summary>
			/// Maps a stored value to its display name, the inverse of GetValueFromName; any value
			/// outside the three throws.
			/// </summary>
			public string GetNameFromValue(object value)
			{
				string strValue = (string)value;
				if (!(strValue == "Standard"))
				{
					if (!(strValue == "TwoPane"))
					{
						if (!(strValue == "PopUp"))
						{
							throw new Exception("No description for edit mode " + strValue);
						}
						return "PopUp";
					}
					return "Master Detail";
				}
				return "Standard";
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				if (!(name == "Standard"))
				{
					if (!(name == "Master Detail"))
					{
						if (!(name == "PopUp"))
						{
							throw new Exception("No value for edit mode " + name);
						}
						return "PopUp";
					}
					return "TwoPane";
				}
				return "Standard";
			}

			/// <summary>
			/// Each item pairs a stored value with its display name, matching the two mapping
			/// methods above.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem((object)"Standard", "Standard");
				yield return new ValuesItem((object)"TwoPane", "Master Detail");
				yield return new ValuesItem((object)"PopUp", "PopUp");
			}
		}

		/// <summary>
		/// Creates the shared Instance once, before the type is first used.
		/// </summary>
		static GeneralSettingsEditModeProperty()
		{
			Instance = new GeneralSettingsEditModeProperty();
		}
	}
}
