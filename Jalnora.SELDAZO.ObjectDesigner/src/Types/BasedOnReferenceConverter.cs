/*
 * Lets a property grid pick, show and parse a "based on" value that refers to either a domain or
 * an attribute of the current model. GetStandardValues builds the exclusive drop-down list;
 * ConvertTo turns a reference into display text, a "kind:name" KMString or a key string;
 * ConvertFrom reads those forms back. Domains appear as "name, module" unless they are in the root
 * module, and the two static helpers convert between that form and a qualified name. The converter
 * keeps no state and reads the model from the context on each call.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Converters;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
	[CacheTypeConverterResultAttribute]
	public class BasedOnReferenceConverter : TypeConverter
	{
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
			return (sourceType == typeof(string) || sourceType == typeof(KMString) || sourceType == typeof(StringStorage)); 
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return (destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage));
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList list = new ArrayList();
			// The null-key entry comes first and shows as "(none)", so the user can clear the
			// value.
			list.Add(new BasedOnReference(null));
			KBModel model = ConverterHelper.GetModelFromContext(context);

			foreach (Domain dom in DataTypeProvider.GetProvider(model).GetDomainsTypes(model,Artech.Common.Properties.PropertiesObject.GetFrom(context.Instance).GetType()))
			{
				list.Add(new BasedOnReference(dom.Key));
			}

			foreach (Attribute attr in Attribute.GetAll(model))
			{
				Attribute retAttribute = context.Instance as Attribute;
				// Skips the attribute being edited (same id in the same model) so it cannot be
				// based on itself; if the instance is not an attribute, every attribute is listed.
				if (retAttribute == null || retAttribute.Key.Id != attr.Key.Id || retAttribute.Model.Key.Id != attr.Model.Key.Id)
				{
					list.Add(new BasedOnReference(attr.Key));
				}
			}

			return new System.ComponentModel.TypeConverter.StandardValuesCollection(list);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			KBModel model = ConverterHelper.GetModelFromContext(context);

			BasedOnReference basedOnReference = value as BasedOnReference;
			if (basedOnReference == null) 
			{
				// Any value that is not a BasedOnReference, null included, shows as "(none)"
				// whatever the destination type.
				return "(none)"; 
			}

			if (destinationType == typeof(string)) 
			{
				if (culture == CultureInfo.InvariantCulture)
				{
					// The invariant culture gets the raw key text rather than a name, the same
					// form the StringStorage branch writes.
					return basedOnReference.ObjKey != null ? basedOnReference.ObjKey.ToString() : string.Empty;
				}
				if (context.Instance is Attribute || context.Instance is Domain)
				{
					return GetName(model, basedOnReference); 
				}
				// need to qualify dup names
				if (Duplicate(model,basedOnReference))
				{
					return basedOnReference.BasedOn.ToString() + ":" + GetName(model, basedOnReference); 	
				}
				return GetName(model, basedOnReference); 
			}
			if (destinationType == typeof(KMString)) 
			{
				return new KMString(basedOnReference.BasedOn.ToString() + ":" + GetName(model, basedOnReference));
			}
			if (destinationType == typeof(StringStorage)) 
			{
				return new StringStorage(basedOnReference.ObjKey != null ? basedOnReference.ObjKey.ToString() : string.Empty);
			}

			return null;
		}
		
		private bool Duplicate(KBModel model, BasedOnReference basedOnRef)
		{
			string name = GetName(model, basedOnRef);
			// The domain is looked up by the qualified name rebuilt from its display form, while
			// the attribute is looked up by the plain name. Both must exist for a clash.
			object dom = Domain.Get(model, GetQualifiedNameFromDomainFullName(name));
			Attribute attr = Attribute.Get(model, name);
			return (dom != null) && (attr!= null);
		}

		private string GetName(KBModel model, BasedOnReference basedOnRef)
		{
			if ((basedOnRef == null) ||(basedOnRef.ObjKey == null))
				return "(none)";

			// A key whose object no longer exists in the model also shows as "(none)".
			KBObject obj = KBObject.Get(model, basedOnRef.ObjKey);
			if(obj == null)
				return "(none)";
			
			if(obj is Domain)
				return GetDomainFullName(obj as Domain);
			else
				return obj.Name;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value == null)
			{
				return null;
			}
			if (value.ToString().Trim().Length == 0)
			{
				return null;
			}

			KBModel model = ConverterHelper.GetModelFromContext(context);
			if (!(value is string || value is KMString || (value is StringStorage)))
			{
				return null;
			}

			string s = value.ToString(); 
			string[] tokens;
			// Strings and KMStrings are always split on ':'. A StringStorage without ':' is read
			// as "typeGuid-id" and split at the last '-', since the GUID text itself contains
			// hyphens.
			if (!(value is StringStorage) || s.IndexOf(":", StringComparison.InvariantCulture) >= 0)
			{
				tokens = s.Split(':');
			}
			else if (s.IndexOf("-", StringComparison.InvariantCulture) >= 0)
			{
				tokens = new string[2];
				tokens[0] = s.Substring(0, s.LastIndexOf("-", StringComparison.InvariantCulture));
				tokens[1] = s.Substring(s.LastIndexOf("-", StringComparison.InvariantCulture) + 1);

				if (new Guid(tokens[0]) == typeof(Attribute).GUID)
				{
					Attribute attribute = Attribute.Get(model, int.Parse(tokens[1]));
					if (attribute!=null)
					{
						return new BasedOnReference(attribute.Key);
					}
					return null;
				}
				// A GUID matching neither type falls through with two tokens. Its first token is
				// neither "domain" nor "attribute", so the method returns null.
				if (new Guid(tokens[0]) == typeof(Domain).GUID)
				{
					Domain domain = Domain.Get(model, int.Parse(tokens[1]));
					if (domain!=null)
					{
						return new BasedOnReference(domain.Key);
					}
					return null;
				}
			}
			else 
				return null;

			// Text without ':' becomes a domain lookup, so "Amount" turns into {"domain",
			// "Amount"}. With several colons, as in "a:b:c", only "a" is looked up as a domain.
			if (tokens.Length != 2)
			{
				tokens = new string[] { "domain", tokens[0] };
			}

			if (tokens[0].ToLowerInvariant() == "domain")
			{
				QualifiedName qname = GetQualifiedNameFromDomainFullName(tokens[1]);
				Domain domain = Domain.Get(model, qname);							
				if (domain!=null)
				{
					return new BasedOnReference(domain.Key);
				}
				// A domain name that is not found is retried as an attribute name.
				tokens[0] = "attribute";
			}
			if (tokens[0].ToLowerInvariant() == "attribute")
			{
				Attribute attribute = Attribute.Get(model, tokens[1]);
				if (attribute!=null)
				{
					return new BasedOnReference(attribute.Key);
				}
				return null;
			}
			return null;
		}

		public static string GetDomainFullName(IKBObject domain)
		{
			// A domain in the root module, or in no module, shows its bare name.
			if (domain.Module == null || domain.Module.QualifiedName.ToString().ToLower() == "root module")
				return domain.Name;
			else
				return domain.Name + ", " + domain.Module.QualifiedName.ToString();
		}

		public static QualifiedName GetQualifiedNameFromDomainFullName(string domainFullName)
		{
			// Reverses GetDomainFullName: "Amount, Sales" gives "Sales.Amount", and "Amount" or
			// "Amount, Root Module" gives "Amount". With three or more parts, only the first is
			// kept.
			string[] tokens = domainFullName.Split(new string[]{", "}, StringSplitOptions.RemoveEmptyEntries);

			if (tokens.Length != 2)
				return new QualifiedName(tokens[0]);
			else if (tokens[1].ToLowerInvariant() == "root module")
				return new QualifiedName(tokens[0]);
			else
				return new QualifiedName(tokens[1] + "." + tokens[0]);
		}
	}
}
