/*
 * Data Provider reference for date range filters, shown only when the filter type is DateRange and
 * the date range type is DynamicRangeSet. The visible resolver carries that test. The default
 * resolver reuses that same instance, so it proposes a fixed provider only while the property is
 * visible. IsValidPropertyValue checks the name of the chosen provider's output SDT.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class DateRangeSetProviderProperty : LanviRa.Utils.Property<KBObjectReference>
	{
		public static readonly string PropertyName = "DateRangeSetProvider";
		/// <summary>
		/// Adds one error and returns false unless the referenced provider's OutputSDT resolves to
		/// an object named exactly K2BT_ImageRegionsDefinition.
		/// </summary>
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			var valid = true;
			var provider = objRef?.GetKBObject(model) as DataProvider;
			var returnType = provider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(provider.Model);
			// A null reference, a non-DataProvider object or a missing OutputSDT all give a null
			// name here, so each of them fails too.
			if (returnType?.Name != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, position));
				valid = false;
			}
			return valid;
		}

		protected DateRangeSetProviderProperty(IFilterAttributeResolverProxy proxy) : base(PropertyName, PropertyName)
		{
			this.ObjectTypes = [ObjClass.DataProvider];
			Category = "item\\Date Range Filter";
			VisibleResolver = new DateRangeSetProviderVisibleResolver(proxy);
			// Passes the visible resolver set just above, so visibility and default follow one
			// rule.
			DefaultResolver = new DateRangeSetProviderDefaultResolver(VisibleResolver as DateRangeSetProviderVisibleResolver, proxy);
			EditorTypeName = "SELDAZO.Packages.Editors.UI.Editor.DateRangeSetProviderEditor";
		}
	}
	internal class DateRangeSetProviderVisibleResolver : IVisibleResolver
	{
		private readonly IFilterAttributeResolverProxy proxy;
		public DateRangeSetProviderVisibleResolver(IFilterAttributeResolverProxy proxy)
		{
			this.proxy = proxy;
		}

		public string[] GetDependencies()
		{
			// Both names come from the proxy and match the two values IsVisible reads.
			return [proxy.DateRangeTypePropertyName, proxy.FilterTypePropertyName];
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return proxy.GetFilterType(properties) == FilterType.DateRange && proxy.GetDateRangeType(properties) == DateRangeType_Enum.DynamicRangeSet;
		}
	}

	internal class DateRangeSetProviderDefaultResolver : IDefaultResolver
	{
		private readonly DateRangeSetProviderVisibleResolver resolver;
		private readonly IFilterAttributeResolverProxy proxy;

		public DateRangeSetProviderDefaultResolver(DateRangeSetProviderVisibleResolver resolver, IFilterAttributeResolverProxy proxy)
		{
			this.resolver = resolver;
			this.proxy = proxy;
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			if (resolver.IsVisible(properties))
			{
				// Looks up a fixed Data Provider by name in the model; when it is absent, the
				// default stays null.
				var provider = KBObject.Get(ResolverHelper.GetModel(properties), ObjClass.DataProvider, new QualifiedName("K2BT_DaysPeriodsBackwardsDatetimeRangeProvider"));
				if(provider != null)
					value = new KBObjectReference(provider);
			}
			// Always claims a default, which is null when the property is hidden or the provider
			// is missing.
			return true;
		}

		public string[] GetDependencies()
		{
			// Uses the same dependencies as the visibility test.
			return resolver.GetDependencies();
		}
	}
}
