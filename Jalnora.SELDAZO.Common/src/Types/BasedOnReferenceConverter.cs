/*
 * Converts BasedOnReference values, each built here from a domain key, an attribute key or null,
 * to and from plain strings, KMString and StringStorage. Every conversion takes the model from
 * ConverterHelper.GetModelFromContext and looks objects up in it. GetStandardValues builds the
 * pick list. ConvertTo writes either the key text (for invariant-culture strings and
 * StringStorage) or a readable name (for other strings and KMString), and ConvertFrom reads those
 * forms back. GetDomainFullName and GetQualifiedNameFromDomainFullName translate between the
 * 'Name, Module' text shown for a domain and the dotted QualifiedName used to find it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

using Artech.Architecture.Common.Converters;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Udm.Architecture.Common;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.Types
{
    [CacheTypeConverterResult]
    public class BasedOnReferenceConverter : TypeConverter
    {
        /// <summary>
        /// Domains in this module are shown without a module suffix. The comparison ignores case in
        /// both directions, so 'Price, Root Module' parses back to plain Price.
        /// </summary>
        private const string RootModuleName = "Root Module";
        public BasedOnReferenceConverter()
        {
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(KMString) || sourceType == typeof(StringStorage);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage);
        }


        /// <summary>
        /// The list is built in a fixed order: a null reference first, shown as (none), then the
        /// domains the data type provider returns for the instance's properties type, then the
        /// model's attributes. The attribute being edited is excluded by key id and model id, so
        /// one with the same id in another model stays listed.
        /// </summary>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList arrayList = new ArrayList();
            arrayList.Add(new BasedOnReference(null));
            Artech.Architecture.Common.Objects.KBModel modelFromContext = ConverterHelper.GetModelFromContext(context);
            foreach (Domain current in DataTypeProvider.GetProvider(modelFromContext).GetDomainsTypes(modelFromContext, PropertiesObject.GetFrom(context.Instance).GetType()))
            {
                arrayList.Add(new BasedOnReference(current.Key));
            }
            foreach (Artech.Genexus.Common.Objects.Attribute modelAttribute in Artech.Genexus.Common.Objects.Attribute.GetAll(modelFromContext))
            {

                var attribute = context.Instance as Artech.Genexus.Common.Objects.Attribute;

                // Display attribute only if the attribute is different than the current attribute to avoid a cycle
                if (attribute == null
                        || attribute.Key.Id != modelAttribute.Key.Id
                        || attribute.Model.Key.Id != modelAttribute.Model.Key.Id)
                {
                    BasedOnReference item = new BasedOnReference(modelAttribute.Key);
                    arrayList.Add(item);
                }
            }
            return new TypeConverter.StandardValuesCollection(arrayList);
        }

        /// <summary>
        /// The destination type chooses the form: a string follows the culture, KMString gives
        /// BasedOn and the name, and StringStorage gives the key. Any other destination yields
        /// null.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            Artech.Architecture.Common.Objects.KBModel modelFromContext = ConverterHelper.GetModelFromContext(context);
            BasedOnReference basedOnReference = value as BasedOnReference;
            if (basedOnReference == null)
            {
                // A null or non-BasedOnReference value becomes (none) for every destination type,
                // because this check runs before the type checks.
                return "(none)";
            }
            if (destinationType == typeof(string))
            {
                // Invariant culture gets the key text, or an empty string for a null key.
                // ConvertFrom turns that blank text back into null.
                if (CultureInfo.InvariantCulture.Equals(culture))
                {
                    return basedOnReference.ObjKey != null ? basedOnReference.ObjKey.ToString() : string.Empty;
                }
                // Outside attribute and domain editors, a name shared by a domain and an attribute
                // gets ':' plus BasedOn's text appended, so the two list entries can be told
                // apart. ConvertFrom reads this name-first order through its swap step.
                if (context.Instance is Artech.Genexus.Common.Objects.Attribute || context.Instance is Domain || !this.Duplicate(modelFromContext, basedOnReference))
                {
                    return this.GetName(modelFromContext, basedOnReference);
                }
                return this.GetName(modelFromContext, basedOnReference) + ":" + basedOnReference.BasedOn.ToString();
            }
            else
            {
                if (destinationType == typeof(KMString))
                {
                    // BasedOn comes first here. ConvertFrom splits on ':' and compares the first
                    // part with 'domain' or 'attribute', ignoring case.
                    return new KMString(basedOnReference.BasedOn.ToString() + ":" + this.GetName(modelFromContext, basedOnReference));
                }
                if (destinationType == typeof(StringStorage))
                {
                    return new StringStorage(basedOnReference.ObjKey != null ? basedOnReference.ObjKey.ToString() : string.Empty);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns true only when a domain is found by the key's id and an attribute is also found
        /// under the same display name. For a domain outside the root module, that name is 'Name,
        /// Module', and the attribute lookup receives it unchanged.
        /// </summary>
        private bool Duplicate(KBModel model, BasedOnReference basedOnRef)
        {
            string name = this.GetName(model, basedOnRef);
            Domain domain = (basedOnRef.ObjKey != null) ? Domain.Get(model, basedOnRef.ObjKey.Id) : null;
            Artech.Genexus.Common.Objects.Attribute attribute = Artech.Genexus.Common.Objects.Attribute.Get(model, name);
            return domain != null && attribute != null;
        }

        /// <summary>
        /// Both a null reference and a null key give (none). A domain is named by
        /// GetDomainFullName, and any other object by its plain Name.
        /// </summary>
        private string GetName(KBModel model, BasedOnReference basedOnRef)
        {
            if (basedOnRef == null)
            {
                return "(none)";
            }
            if (basedOnRef.ObjKey == null)
            {
                return "(none)";
            }
            KBObject kBObject = KBObject.Get(model, basedOnRef.ObjKey);
            if (kBObject is Domain)
            {
                return GetDomainFullName(kBObject as Domain);
            }
            return kBObject.Name;
        }

        /// <summary>
        /// A colon-free StringStorage is read as a type GUID and a numeric id. Other text is split
        /// on ':' into a kind and a name, in either order. Domains are tried before attributes, and
        /// anything that is not resolved returns null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null || value.ToString().Trim().Length == 0)
            {
                return null;
            }
            Artech.Architecture.Common.Objects.KBModel modelFromContext = ConverterHelper.GetModelFromContext(context);
            if (value is string || value is KMString || value is StringStorage)
            {
                string[] array;
                string text = value.ToString();
                // Colon-free StringStorage text is treated as key text. Without any hyphen there
                // is no id to read, so the result is null.
                if (value is StringStorage && (text.IndexOf(":", StringComparison.InvariantCulture) < 0))
                {
                    if (text.IndexOf("-", StringComparison.InvariantCulture) < 0)
                        return null;
                    array = new string[2];
                    // Example: 'G-42' splits at the last hyphen into G and 42, so any hyphens
                    // inside the GUID stay in the first part. The first part must be GUID text and
                    // the tail an integer; otherwise the Guid constructor or Int32.Parse throws.
                    array[0] = text.Substring(0, text.LastIndexOf("-", StringComparison.InvariantCulture));
                    array[1] = text.Substring(text.LastIndexOf("-", StringComparison.InvariantCulture) + 1);
                    // The GUID picks the kind by matching the Attribute or Domain type GUID, and
                    // an id that is not found returns null. A GUID that matches neither falls
                    // through with both parts, and since neither part is 'domain' or 'attribute',
                    // the method ends with null.
                    if (new Guid(array[0]) == typeof(Artech.Genexus.Common.Objects.Attribute).GUID)
                    {
                        Artech.Genexus.Common.Objects.Attribute attribute = Artech.Genexus.Common.Objects.Attribute.Get(modelFromContext, Int32.Parse(array[1]));
                        if (attribute == null)
                        {
                            return null;
                        }
                        return new BasedOnReference(attribute.Key);
                    }
                    else
                    {
                        if (new Guid(array[0]) == typeof(Domain).GUID)
                        {
                            Domain domain = Domain.Get(modelFromContext, Int32.Parse(array[1]));
                            if (domain == null)
                                return null;
                            return new BasedOnReference(domain.Key);
                        }
                    }
                }
                else
                {
                    array = text.Split(':');
                }
                // Text without exactly one ':' is read as a domain name taken from its first part.
                // For example, 'Price, Sales' becomes ['domain', 'Price, Sales'], and 'a:b:c'
                // keeps only 'a'.
                if (array.Length != 2)
                {
                    array = new string[]
                    {
                        "domain",
                        array[0]
                    };
                }
                // This step accepts the name-first order that ConvertTo writes. For example,
                // 'Price:Attribute' is swapped to ['Attribute', 'Price'].
                if ((array[0].ToLowerInvariant() != "domain") && (array[0].ToLowerInvariant() != "attribute"))
                {
                    if ((array[1].ToLowerInvariant() == "domain") || (array[1].ToLowerInvariant() == "attribute"))
                    {
                        string name = array[0];
                        array[0] = array[1];
                        array[1] = name;
                    }
                }
                if (array[0].ToLowerInvariant() == "domain")
                {
                    Domain domainByName = Domain.Get(modelFromContext, GetQualifiedNameFromDomainFullName(array[1]));
                    if (domainByName != null)
                    {
                        return new BasedOnReference(domainByName.Key);
                    }
                    // A domain that is not found falls through to an attribute lookup with the
                    // same text, so a bare name matching only an attribute still resolves.
                    array[0] = "attribute";
                }
                if (array[0].ToLowerInvariant() == "attribute")
                {
                    Artech.Genexus.Common.Objects.Attribute attributeByName = Artech.Genexus.Common.Objects.Attribute.Get(modelFromContext, array[1]);
                    if (attributeByName == null)
                    {
                        return null;
                    }
                    return new BasedOnReference(attributeByName.Key);
                }
            }
            return null;
        }

        /// <summary>
        /// A domain in no module or in the root module shows just its name; any other shows 'Name,
        /// Module'. For example, domain Price in module Sales gives 'Price, Sales'.
        /// </summary>
        public static string GetDomainFullName(IKBObject domain)
        {
            if (domain.Module == null ||
                Strings.EqualsIgnoreCase(domain.Module.QualifiedNameString, RootModuleName))
                return domain.Name;
            else
                return string.Format("{0}, {1}", domain.Name, domain.Module.QualifiedName);
        }

        /// <summary>
        /// This reverses GetDomainFullName: 'Price, Sales' gives Sales.Price, while 'Price' or
        /// 'Price, Root Module' gives Price. Any split count other than two keeps only the first
        /// part, so 'A, B, C' gives A.
        /// </summary>
        public static QualifiedName GetQualifiedNameFromDomainFullName(string domainFullName)
        {
            string[] parts = domainFullName.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != 2 ||
                 Strings.EqualsIgnoreCase(parts[1], RootModuleName))
                return new QualifiedName(parts[0]);
            else
                return new QualifiedName(parts[1] + "." + parts[0]);
        }
    }
}
