/*
 * Describes a concrete property holding a Suggest_Enum value, with two nested resolvers. One shows
 * the property only when the bag's ControlType is Edit. The other converts the three suggest modes
 * to and from display names. GetNameFromValue, GetValueFromName and GetValues must keep the same
 * three pairs, because each matches the exact strings, including the space in "On Request".
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.ImageResources;
using Artech.Common.Resources;
using Artech.Common.Properties.Property_Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Common.Properties.Serializers;
using GarmeLin;
using GarmeLin.WorkWithDevices;
using Artech.Architecture.Common.Categories;
using Artech.Common;
using C = Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SuggestProperty : Property<Genexus.Common.Properties.ATT.Suggest_Enum>
    {
        /// <summary>
        /// Decides visibility from the ControlType entry of the same bag.
        /// </summary>
        class SuggestPropertyVisibleResolver : IVisibleResolver
        {
            private IControlInfoResolverProxy proxy;

            internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }
            #region IResolver Members

            /// <summary>
            /// Names ControlType, the single property that IsVisible reads, as its only dependency.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[] { "ControlType" };
            }

            /// <summary>
            /// True only for LanviRaControlType_Enum.Edit; any other control type hides the
            /// property.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit;
            }

            #endregion
        }

        /// <summary>
        /// Maps the three Suggest_Enum members to fixed display names and back.
        /// </summary>
        class SuggestPropertyValuesResolver : IValuesResolver
        {
            #region IValuesResolver Members

            public string GetNameFromValue(object value)
            {
                // The as-cast to a nullable enum turns null or a value of any other type into null
                // instead of throwing, and an enum value outside the three cases also ends with
                // null.
                Genexus.Common.Properties.ATT.Suggest_Enum? enVal = value as Genexus.Common.Properties.ATT.Suggest_Enum?;

                if (enVal != null)
                {
                    switch (enVal.Value)
                    {
                        case Genexus.Common.Properties.ATT.Suggest_Enum.No:
                            return "No";
                        case Genexus.Common.Properties.ATT.Suggest_Enum.Incremental:
                            return "Incremental";
                        case Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest:
                            return "On Request";
                    }
                }
                return null;
            }

            /// <summary>
            /// Returns false, so the three modes are offered as one exclusive choice rather than as
            /// combinable values.
            /// </summary>
            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }

            /// <summary>
            /// Matches the display text exactly and case-sensitively; "OnRequest" without the
            /// space, or "no", returns null.
            /// </summary>
            public object GetValueFromName(string name)
            {
                if (name == "No") return Genexus.Common.Properties.ATT.Suggest_Enum.No;
                if (name == "Incremental") return Genexus.Common.Properties.ATT.Suggest_Enum.Incremental;
                if (name == "On Request") return Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest;

                return null;
            }

            /// <summary>
            /// Yields the three modes lazily, in the order No, Incremental, On Request; the bag is
            /// not consulted, so every control gets the same list.
            /// </summary>
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.No, "No");
                yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.Incremental, "Incremental");
                yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest, "On Request");
            }

            #endregion
        }
    }
}
