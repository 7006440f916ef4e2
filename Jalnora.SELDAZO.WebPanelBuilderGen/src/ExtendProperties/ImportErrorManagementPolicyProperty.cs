/*
 * Keeps one shared import error management policy property for the web panel builder and binds it
 * to this assembly's ImportFromCsvProperty singleton. Its visibility follows that parent import
 * property through the base class's ChildVisibleResolver.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Genexus.Common;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties
{
	public class ImportErrorManagementPolicyProperty : Jalnora.SELDAZO.Common.ExtendProperties.ImportErrorManagementPolicyProperty
	{
		protected override Jalnora.SELDAZO.Common.ExtendProperties.ImportFromCsvProperty ImportFromCsvProperty
		{
			get
			{
				return ExtendProperties.ImportFromCsvProperty.Instance;
			}
		}

		public static ImportErrorManagementPolicyProperty Instance { get { return s_Instance; } } 
	
		protected ImportErrorManagementPolicyProperty()
			: base()
		{
			// The overridden getter above is read here in the constructor, so the resolver tracks
			// this assembly's import property.
			VisibleResolver = new Jalnora.SELDAZO.Common.ExtendProperties.ImportFromCsvProperty.ChildVisibleResolver(ImportFromCsvProperty);
		}

		static readonly ImportErrorManagementPolicyProperty s_Instance = new ImportErrorManagementPolicyProperty();
	}
}
