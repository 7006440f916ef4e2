using System;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.CustomTypes;

namespace GarmeLin.GarroTix.Editor
{
	public class AttributeReportWidthResolver : IVisibleResolver, IDefaultResolver
	{
		/// <summary>
		/// Makes the property be re-evaluated when UseInReport changes; the same static array is
		/// returned on every GetDependencies call.
		/// </summary>
		private static string[] dependencies = new string[] { "UseInReport" };
		/// <summary>
		/// Returns false with a null value while UseInReport is off; otherwise it returns true with
		/// 100 or the computed size.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			if (properties.GetPropertyValue<bool>("UseInReport"))
			{
				Artech.Genexus.Common.Objects.Attribute attribute = properties.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute");
				// The bag must be a PropertyManager owned by a PatternInstanceElementAttributes,
				// because GetReportLayoutDefinition reads owner.Element directly.
				PatternInstanceElementAttributes owner = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;

				// This fallback width is kept when the layout definition or its RowValuesCtl is
				// missing.
				value = 100;
                Jalnora.SELDAZO.Common.Report.ReportLayoutDefinition layoutDefinition = GetReportLayoutDefinition(owner);
                if (layoutDefinition != null && layoutDefinition.RowValuesCtl != null)
                {
                    ReportAttribute re = new ReportAttribute(layoutDefinition.RowValuesCtl);
					// Enumerated attributes are measured through a VARCHAR variable whose length
					// comes from GetDomainBasedOnVariableMaxLength of their domain, instead of
					// through the attribute's own type.
					if (BaseReportObject.IsEnumerated(attribute))
					{
						Variable v = new Variable(layoutDefinition.VariablesPart);
						v.Type = eDBType.VARCHAR;
						v.Length = BaseReportObject.GetDomainBasedOnVariableMaxLength(attribute.DomainBasedOn);
						v.Name = "Dummy";
						re.AttributeReference = new AttributeVariableReference(v);
					}
					else
					{
						re.AttributeReference = new AttributeVariableReference(attribute);
					}
					// Clears any stored RPT_WIDTH so the size read next follows the reference that
					// was just assigned.
					re.ResetProperty("RPT_WIDTH");
					// For LONGVARCHAR_GX7 attributes the control's Height is returned in place of
					// its Width.
					value = attribute.Type == eDBType.LONGVARCHAR_GX7 ? re.Height : re.Width;
				}
			}
			return value != null;
		}

		/// <summary>
		/// Returns null when the owner's parent has no "Modes" sibling or no report procedure is
		/// set on it. Otherwise it returns that procedure's layout definition with error messages
		/// turned off. VariableReportWidthResolver also uses this method.
		/// </summary>
		internal static Jalnora.SELDAZO.Common.Report.ReportLayoutDefinition GetReportLayoutDefinition(PatternInstanceElementAttributes owner)
		{
			PatternInstanceElement modes = Jalnora.SELDAZO.Common.PatternHelpers.GetSibling(owner.Element.Parent, "Modes");
			if (modes != null)
			{
				Procedure procedure = Jalnora.SELDAZO.Common.ReportingProperties.ReportLayoutProperty.Instance.GetProcedure(modes.Attributes);
				if ( procedure != null )
				{
                    Jalnora.SELDAZO.Common.Report.ReportLayoutDefinition layoutDefinition = Jalnora.SELDAZO.Common.Report.ReportLayoutDefinition.Get(procedure);
					// Disable the fail fast mechanism for parsing errors when getting the metadata when calculating the good hearth/width of the attribute
					layoutDefinition.DisableErrorMessages = true;
					return layoutDefinition;
				}
			}
			return null;
		}


		public string[] GetDependencies()
		{
			return dependencies;
		}

		/// <summary>
		/// Visibility follows the same flag that gates the default value.
		/// </summary>
		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<bool>("UseInReport");
		}
	}

	/// <summary>
	/// Does the same for variables, which are described by a "basedOn" object that can be an
	/// attribute or a domain.
	/// </summary>
	public class VariableReportWidthResolver : IVisibleResolver, IDefaultResolver
	{
		private static string[] dependencies = new string[] { "UseInReport" };
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{

			value = null;
			if (properties.GetPropertyValue<bool>("UseInReport"))
			{
				// Without a basedOn object no default is given, even when UseInReport is on.
				KBObject basedOn = properties.GetPropertyValue<KBObject>("basedOn");
				if (basedOn != null)
				{
					PatternInstanceElementAttributes owner = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;

					value = 100;
                    Jalnora.SELDAZO.Common.Report.ReportLayoutDefinition layoutDefinition = AttributeReportWidthResolver.GetReportLayoutDefinition(owner);
                    if (layoutDefinition != null && layoutDefinition.RowValuesCtl != null)
                    {
                        ReportAttribute re = new ReportAttribute(layoutDefinition.RowValuesCtl);
						if (BaseReportObject.IsEnumerated(basedOn))
						{
							Variable v = new Variable(layoutDefinition.VariablesPart);
							v.Type = eDBType.VARCHAR;
							v.Length = BaseReportObject.GetDomainBasedOnVariableMaxLength(basedOn);
							v.Name = "Dummy";
							re.AttributeReference = new AttributeVariableReference(v);
						}
						else if (basedOn is Domain)
						{
							// A domain-based variable takes the domain's type, so the measured
							// width follows it.
							Variable v = new Variable(layoutDefinition.VariablesPart);
							v.DomainBasedOn = basedOn as Domain;
							v.Name = "Dummy";
							re.AttributeReference = new AttributeVariableReference(v);
						}
						else
						{
							// Any other basedOn is cast with "as", so an object that is not an
							// Attribute yields a null reference here.
							re.AttributeReference = new AttributeVariableReference(basedOn as Artech.Genexus.Common.Objects.Attribute);
						}
						re.ResetProperty("RPT_WIDTH");
						// Unlike the attribute resolver, this always returns Width, whatever the
						// type.
						value = re.Width;
					}
				}
			}
			return value != null;
		}

		public string[] GetDependencies()
		{
			return dependencies;
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<bool>("UseInReport");
		}
	}
}
