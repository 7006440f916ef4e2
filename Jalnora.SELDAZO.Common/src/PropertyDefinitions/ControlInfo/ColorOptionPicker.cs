/*
 * Defines the designer properties for the color option picker control: a data provider reference
 * and its parameters, both shown only when ControlType is ColorOptionPickerLanviRa. The data
 * provider property shares one visibility resolver instance with its default resolver, so a
 * default is only filled in while the property is visible. IsValidPropertyValue is a separate
 * static check. It accepts a data provider only when its OutputSDT resolves to the expected
 * qualified name, and otherwise adds an error to the supplied messages and returns false.
 */
using System;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Location;
using Artech.Genexus.Common.Resolvers;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ColorOptionPickerDataproviderProperty : LanviRa.Utils.Property<KBObjectReference>
    {
        public static readonly string PropertyName = "ColorOptionPickerDataprovider";

        protected ColorOptionPickerDataproviderProperty() : base(
            ColorOptionPickerDataproviderProperty.PropertyName,
            ColorOptionPickerDataproviderProperty.PropertyName)
        {
            // Restricts the objects that can be referenced to the data provider object class.
            ObjectTypes = new Guid[] {Artech.Genexus.Common.ObjClass.DataProvider};
            Category = "item\\Color Option Picker LanviRa";
            VisibleResolver = new ColorOptionPickerPropertiesVisibleResolver();
            // Passes the instance just assigned to VisibleResolver, so the as cast yields that
            // same object and the default follows the same visibility rule as the property.
            DefaultResolver = new ColorOptionPickerDataProviderDefaultResolver(VisibleResolver as ColorOptionPickerPropertiesVisibleResolver);
        }
        
        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
        {
            var isValid = true;
            // A null objRef, or a reference that does not resolve to a DataProvider, leaves
            // dataprovider null and so outputSDT null; null never equals the expected name, so the
            // error is reported and false is returned.
            var dataprovider = objRef?.GetKBObject(model) as DataProvider;
            var outputSDT = dataprovider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataprovider.Model).QualifiedName.ToString();
            // Exact, case-sensitive string comparison on the full qualified name of the output
            // SDT.
            if (outputSDT != "LanviRa.ControlTypes.ColorOptionPicker.ColorOptions")
            {
                messages.Add(new OutputError(LanviRa.Resources.Messages.ColorOptionPickerDataProviderReturnTypeError, MessageLevel.Error, position));
                isValid = false;
            }

            return isValid;
        }
    }

    /// <summary>
    /// Offers the sample data provider as the default reference while the color option picker is
    /// the selected control type.
    /// </summary>
    class ColorOptionPickerDataProviderDefaultResolver : IDefaultResolver
    {
        private readonly ColorOptionPickerPropertiesVisibleResolver resolver;

        public ColorOptionPickerDataProviderDefaultResolver(ColorOptionPickerPropertiesVisibleResolver resolver)
        {
            this.resolver = resolver;
        }

        /// <summary>
        /// Always returns true. The value stays null when the control type is not the color option
        /// picker, or when the model taken from the property bag has no data provider with the
        /// sample qualified name.
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;
            if (resolver.IsVisible(properties))
            {
                KBObject dataprovider =
                    KBObject.Get(
                        ResolverHelper.GetModel(properties), ObjClass.DataProvider, new QualifiedName("LanviRa.ControlTypes.ColorOptionPicker.Sample"));
                if (dataprovider != null)
                {
                    value = new KBObjectReference(dataprovider);
                }
            }
            return true;
        }

        public string[] GetDependencies()
        {
            return new string[0];
        }

    }
    public class ColorOptionPickerDataproviderParametersProperty : LanviRa.Utils.Property<Artech.Genexus.Common.CustomTypes.ObjectParametersType>
    {
        public static readonly string PropertyName = "ColorOptionPickerDataproviderParameters";

        protected ColorOptionPickerDataproviderParametersProperty() : base(ColorOptionPickerDataproviderParametersProperty.PropertyName, ColorOptionPickerDataproviderParametersProperty.PropertyName)
        {
            Category = "item\\Color Option Picker LanviRa";
            // A separate resolver instance with the same ControlType rule as the data provider
            // property; no default resolver is set for the parameters.
            VisibleResolver = new ColorOptionPickerPropertiesVisibleResolver();
        }
    }

    public class ColorOptionPickerPropertiesVisibleResolver : IVisibleResolver
    {
        /// <summary>
        /// Reads ControlType from the bag; the default resolver also reaches this through
        /// IsVisible.
        /// </summary>
        protected LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
        }

        public virtual string[] GetDependencies()
        {
            // ControlType is the only value IsVisible reads, so it is the only dependency.
            return new string[] { "ControlType" };
        }

        public bool IsVisible(IPropertyBag properties)
        {
           return GetControlType(properties) == LanviRaControlType_Enum.ColorOptionPickerLanviRa;
        }
    }
}
