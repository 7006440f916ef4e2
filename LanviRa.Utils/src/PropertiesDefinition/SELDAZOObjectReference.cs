/*
 * Gives the reference type stored by the procedure properties a type converter and a None value of
 * its own type. The converter turns any KBObjectReference, or anything the base converter accepts,
 * into this type, and otherwise falls back to None or null according to the property's settings
 * attribute.
 */
using System;
using System.ComponentModel;
using Artech.Common.Properties;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Globalization;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework.References;
using LanviRa.ResourceLoader;
using Artech.Genexus.Common;

namespace LanviRa.Utils.PropertiesDefinition
{
    [CustomPropertyFeel(Suggest=true,AutoCompleteSource=AutoCompleteSource.CustomSource)]
    [Browsable(false)]
    public partial class SELDAZOObjectReference : KBObjectReference
    {
        /// <summary>
        /// Checked in order: a direct reference, then the base conversion, then the settings
        /// fallback.
        /// </summary>
        private class SELDAZOObjectReferenceConverter : KBObjectReferenceConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Adds plain KBObjectReference as a source so the editor can assign references
                // directly.
                return sourceType == typeof(KBObjectReference) ||
                       base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // Rewraps by entity key so the result is always this type, not the base type.
                KBObjectReference valueReference = value as KBObjectReference;
                if (valueReference != null)
                    return new SELDAZOObjectReference(valueReference.EntityKey);

                KBObjectReference reference = base.ConvertFrom(context, culture, value) as KBObjectReference;

                if (reference != null)
                    return new SELDAZOObjectReference(reference.EntityKey);

                KBObjectReferenceSettingsAttribute settings = context.PropertyDescriptor.Attributes[typeof(KBObjectReferenceSettingsAttribute)] as KBObjectReferenceSettingsAttribute;

                // A missing attribute, or AllowNone off, yields null instead of None.
                if (settings != null && settings.AllowNone)
                    return SELDAZOObjectReference.None;
                else
                    return null;
            }
        }

        /// <summary>
        /// Builds None from the base None's entity key, so it stands for the same empty reference
        /// that GetValue in KBObjectReferenceProperty compares against.
        /// </summary>
        static SELDAZOObjectReference()
        {
            None = new SELDAZOObjectReference(KBObjectReference.None.EntityKey);
        }
    }
}
