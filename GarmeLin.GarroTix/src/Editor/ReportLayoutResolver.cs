using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using GarmeLin.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Supplies the report layout reference for both the pattern settings and a pattern instance.
	/// </summary>
	public class ReportLayoutResolver : IDefaultResolver, IVisibleResolver, IValidResolver
	{
		/// <summary>
		/// The static field reads the const, which is a compile-time constant, so declaring it
		/// afterwards still gives the right name.
		/// </summary>
		static QualifiedName ReportLayoutQName = new QualifiedName(ReportLayoutObjectName);
		const string ReportLayoutObjectName = "ReportWWLayout";

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBModel model = ResolverHelper.GetModel(properties);
			KBObject procedure = null;

			KBObject contextObject = ResolverHelper.GetObject(properties);
			if ( contextObject is PatternSettings )
			{
				// Get the default Application Report provider from the DN. 
				procedure = Procedure.Get(model, ReportLayoutQName);
			}
			else if( contextObject is PatternInstance )
			{
				// Try to get it from the DN. 
				procedure = GarroTixSettings.Get(model)?.StandardActions.Report.ReportLayout;
			}
			value = null;


			// When no procedure is found, a name-based reference to a WebPanel with the same name
			// is built, so a default is always returned.
			if (procedure != null)
			{
				value = new KBObjectReference(procedure);
			}
			else
			{
				// If it was not found (e.g. by using an specialized enviroment) use the local reference.
				value = new KBObjectReference( new KBObjectNameKey( model, typeof(WebPanel).GUID, ReportLayoutQName ));
			}
			return true;
		}

		public string[] GetDependencies()
		{
			// Recomputed when the Report property changes, since instance visibility follows it.
			return new string[] { "Report" };
		}

		public bool IsValid(IPropertyBag propertyBag, object value)
		{
			// Any non-reference value, including null, is rejected.
			return (value is KBObjectReference);
		}

		public bool IsVisible(IPropertyBag properties)
		{
			KBObject contextObject = ResolverHelper.GetObject(properties);
			
			//When editing the settings, the reference is to a WebPanel (layout) and will never use the procedure property.
			if (contextObject is PatternSettings)
			{
				return true;
			}
			else if (contextObject is PatternInstance)
			{
				// For an instance, visible only while reporting is enabled.
				return Jalnora.SELDAZO.Common.ReportingProperties.ReportEnabledProperty.Instance.GetValue(properties);
			}
			return false;
		}
	}
}
