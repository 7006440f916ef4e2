/*
 * Supplies default descriptions, captions and object names for work-with, entity manager,
 * parallel, sub work-with and general components. Descriptions come from the parent transaction
 * pluralized by the model, from the "relatedTransaction" property, or from templates and labels in
 * GarroTixSettings; the caption copies the description. Object-name resolvers climb from the
 * current element to the nearest element of Type "Transaction", read its "transaction" property,
 * strip the 9.0 prefix when the compatibility setting is on, and fill the "<MainTrnName>" and
 * "<TrnName>" placeholders of a template. GenerateGridSettingsResolver decides responsiveness by
 * the instance's web form defaults string.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Architecture.Common.Packages;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils.Language;
using LanviRa.Utils;
namespace GarmeLin.GarroTix.Editor 
{ 
	public class WorkWithDescriptionResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var patternInstance = elementAttributes.Element.Instance as PatternInstance;
			
			// The description of the transaction that owns the instance is pluralized through the
			// model's GetPluralDescription.
			value = patternInstance.Model.GetPluralDescription(patternInstance.Parent.Description);
			return value != null;		}
		public string[] @GetDependencies()
		{
			            
			return null;		}
	} 
	public class WorkWithCaptionResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			// Reads the description from the same bag; GetDependencies lists "description" for
			// this reason.
			value = properties.GetPropertyValue<string>("description");
			return value != null;		}
		public string[] @GetDependencies()
		{
			            
			return new[] {"description"};		}
	} 
	public class EntityManagerDescriptionResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var patternInstance = elementAttributes.Element.Instance as PatternInstance;
			GarroTixSettings entityServicesSettings = GarroTixSettings.Get(patternInstance.Model);
			
			// Every "<TrnDescription>" in the template is replaced with the parent transaction's
			// description.
			value = entityServicesSettings.Template.EntityManagerDescription.Replace("<TrnDescription>", patternInstance.Parent.Description);
			return value != null;		}
		public string[] @GetDependencies()
		{
			            
			return null;		}
	} 
	public class ParalelComponentDescriptionResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			// With no related transaction the null-conditional yields null, so the method returns
			// false and offers no default.
			value = properties.GetPropertyValue<Transaction>("relatedTransaction")?.Description;
			return value != null;		}
		public string[] @GetDependencies()
		{
			            
			return new[] {"relatedTransaction"};		}
	} 
	public class SubWorkWithComponentDescriptionResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var patternInstance = elementAttributes.Element.Instance as PatternInstance;
			// A missing related transaction passes an empty string to the pluralizer instead of
			// null.
			value = patternInstance.Model.GetPluralDescription(properties.GetPropertyValue<Transaction>("relatedTransaction")?.Description??string.Empty);
			return value != null;		}
		public string[] @GetDependencies()
		{
			            
			return new[] {"relatedTransaction"};		}
	} 
	public class GeneralComponentDescriptionResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var patternInstance = elementAttributes.Element.Instance as PatternInstance;
			GarroTixSettings entityServicesSettings = GarroTixSettings.Get(patternInstance.Model);
			
			value = entityServicesSettings.Labels.GeneralTab;
			return value != null;		}
		public string[] @GetDependencies()
		{
			            
			return null;		}
	}  
	public class SubWorkWithObjectNameResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			GarroTixSettings entityServicesSettings = GarroTixSettings.Get(properties.GetModel());
			PatternInstanceElement currentE = GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.GetPatternElement(properties);
			
			// A missing "transaction" property gives an empty name; if no element of Type
			// "Transaction" exists, GetTransactionElement returns null and reading Attributes
			// throws.
			string transactionName = GetTransactionElement(currentE).Attributes.GetPropertyValue<Transaction>("transaction")?.Name??string.Empty;
			string relatedTransactionName = currentE.Attributes.GetPropertyValue<Transaction>("relatedTransaction")?.Name??string.Empty;
			
			// Prefix removal applies to both names, and only when
			// Use90TransactionPrefixCompatibility is set.
			if (entityServicesSettings.Objects.Use90TransactionPrefixCompatibility)
			{
				transactionName = GeneXus90ConversionHelper.Remove90TransactionPrefix(transactionName);
				relatedTransactionName = GeneXus90ConversionHelper.Remove90TransactionPrefix(relatedTransactionName);
			}
			
			// "<TrnName>" does not occur inside "<MainTrnName>", so the two replacements do not
			// interfere; for example, "<MainTrnName><TrnName>WW" with Invoice and InvoiceLine
			// gives "InvoiceInvoiceLineWW".
			value = entityServicesSettings.Objects.SubWorkWith.Replace("<MainTrnName>", transactionName).Replace("<TrnName>", relatedTransactionName);
			return true;		
		}
		
		private static PatternInstanceElement GetTransactionElement(PatternInstanceElement init)
		{
			// The walk includes the starting element itself and returns null when no element of
			// Type "Transaction" is found.
			PatternInstanceElement patternElement = init;
			
			while (patternElement != null && patternElement.Type != "Transaction")
			{
				patternElement = patternElement.Parent;
			}
			
			return patternElement;
		}
		public string[] @GetDependencies()
		{
			            
			return null;		}
	} 
	public class GeneralObjectNameResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			GarroTixSettings entityServicesSettings = GarroTixSettings.Get(properties.GetModel());
			PatternInstanceElement currentE = GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.GetPatternElement(properties);
			// Unlike the sibling resolvers there is no fallback to empty here, so a missing
			// transaction is detected as null.
			string transactionName = GetTransactionElement(currentE).Attributes.GetPropertyValue<Transaction>("transaction")?.Name;
			// A missing transaction still reports success, with an empty name as the default.
			if (transactionName == null)
			{
				value = string.Empty;
				return true;
			}
			
			if (entityServicesSettings.Objects.Use90TransactionPrefixCompatibility)
			{
				transactionName = GeneXus90ConversionHelper.Remove90TransactionPrefix(transactionName);
			}
			value = entityServicesSettings.Objects.GeneralComponent.Replace("<TrnName>", transactionName);
			return true;		
		}
		
		private static PatternInstanceElement GetTransactionElement(PatternInstanceElement init)
		{
			PatternInstanceElement patternElement = init;
			
			while (patternElement != null && patternElement.Type != "Transaction")
			{
				patternElement = patternElement.Parent;
			}
			
			return patternElement;
		}
		public string[] @GetDependencies()
		{
			            
			return null;		}
	} 
	public class ParallelTransactionObjectNameResolver : IDefaultResolver, IResolver
	{
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			GarroTixSettings entityServicesSettings = GarroTixSettings.Get(properties.GetModel());
			PatternInstanceElement currentE = GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.GetPatternElement(properties);
			string transactionName = GetTransactionElement(currentE).Attributes.GetPropertyValue<Transaction>("transaction")?.Name??string.Empty;
			string relatedTransactionName = currentE.Attributes.GetPropertyValue<Transaction>("relatedTransaction")?.Name??string.Empty;
			
			if (entityServicesSettings.Objects.Use90TransactionPrefixCompatibility)
			{
				transactionName = GeneXus90ConversionHelper.Remove90TransactionPrefix(transactionName);
				relatedTransactionName = GeneXus90ConversionHelper.Remove90TransactionPrefix(relatedTransactionName);
			}
			
			// Same substitution order as the sub work-with name, applied to the parallel
			// transaction template.
			value = entityServicesSettings.Objects.ParalelTransactionComponent.Replace("<MainTrnName>", transactionName).Replace("<TrnName>", relatedTransactionName);
			return true;		
		}
		
		private PatternInstanceElement GetTransactionElement(PatternInstanceElement init)
		{
			PatternInstanceElement patternElement = init;
			
			while (patternElement != null && patternElement.Type != "Transaction")
			{
				patternElement = patternElement.Parent;
			}
			
			return patternElement;
		}
		public string[] @GetDependencies()
		{
			            
			return null;		}
	} 
	public class GenerateGridSettingsResolver : GarmeLin.SELDAZO.Common.Resolvers.PatternGenerateGridSettingsResolver
	{
		public override bool @IsGeneratingResponsive(IPropertyBag properties )
		{
			// The comparison is exact, so any other web form defaults value, null included, counts
			// as not responsive.
			return ESResolversHelper.GetInstanceWebFormDefaults(properties) == "Responsive Web Design";
		} 	} 
} 
