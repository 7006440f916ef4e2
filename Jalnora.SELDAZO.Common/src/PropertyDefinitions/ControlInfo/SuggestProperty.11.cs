/*
 * Defines the Suggest property of a control. A values resolver maps each suggest mode to the
 * display text shown for it and back again, and a visibility resolver shows the property only when
 * the control type is Edit. The two nested resolvers share no state. The values resolver keeps no
 * fields, and the visibility resolver only holds the proxy it was built with.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Localization;
using Artech.Common.Messages;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Parts.Attributes;
using Jalnora.SELDAZO.Common.TildaTags;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Win.TypeEditor;
using GarmeLin.WorkWithDevices.Model;
using Jayrock.Json;
using LanviRa.ResourcesUtils;
using LanviRa.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SuggestProperty: Property<Genexus.Common.Properties.ATT.Suggest_Enum>
	{
		class SuggestPropertyValuesResolver: IValuesResolver
		{
			/// <summary>
			/// The nullable cast yields null both for a null value and for a boxed value of another
			/// type, so both return null. Any enum value outside the three mapped modes also
			/// returns null.
			/// </summary>
			public string GetNameFromValue(object value)
			{
				Genexus.Common.Properties.ATT.Suggest_Enum? enumValue;
				enumValue = value as Genexus.Common.Properties.ATT.Suggest_Enum?;
				if (enumValue == null)
					return null;
				switch (enumValue.Value)
				{
				case Genexus.Common.Properties.ATT.Suggest_Enum.No:
					return "No";
				case Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest:
					return "On Request";
				case Genexus.Common.Properties.ATT.Suggest_Enum.Incremental:
					return "Incremental";
				}
				return null;
			}

			/// <summary>
			/// False means the property holds one mode at a time, not a combination of modes.
			/// </summary>
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Inverse of GetNameFromValue. Matching is exact and case-sensitive, so "on request"
			/// or "OnRequest" returns null.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == "No")
					return Genexus.Common.Properties.ATT.Suggest_Enum.No;
				else if (name == "Incremental")
					return Genexus.Common.Properties.ATT.Suggest_Enum.Incremental;
				else if (name == "On Request")
					return Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest;
				return null;
			}

			/// <summary>
			/// Lists the modes in the order No, Incremental, On Request, with the same labels that
			/// GetValueFromName accepts.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.No, "No");
				yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.Incremental, "Incremental");
				yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest, "On Request");
			}
		}

        class SuggestPropertyVisibleResolver : IVisibleResolver
        {
            IControlInfoResolverProxy proxy;

            internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            /// <summary>
            /// Names ControlType, the only property IsVisible reads, as what this visibility
            /// depends on.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[] { "ControlType" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit;
            }
        }
    }
}
