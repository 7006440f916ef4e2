/*
 * Resolves the history component's object name, whether it is generated, its description and when
 * its dependent properties show. The name comes from a settings template whose "<TrnName>" is
 * replaced by the transaction referenced on the parent of the nearest "entityManager" ancestor.
 * The generate flag is visible and takes the template's setting only when the instance's parent
 * transaction has audit, and HistoryComponentCondition shows properties only while
 * generateHistoryComponent is true.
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
namespace GarmeLin.GarroTix.Editor 
{ 
	internal class HistoryComponentObjectNameResolver : IDefaultResolver, IResolver
	{
		protected static PatternInstanceElement GetEntityManagerElement(PatternInstanceElement element)
		{
			// The search starts at the parent, so the element itself is never matched; the result
			// is null when no ancestor is named "entityManager".
			PatternInstanceElement patternElement = element.Parent;
			
			while (patternElement != null && patternElement.Name != "entityManager")
			{
				patternElement = patternElement.Parent;
			}
			
			return patternElement;
		}
		
		protected static PatternInstanceElement GetPatternElement(IPropertyBag properties)
		{
			return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
		}
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			// The element must sit under an "entityManager" element; otherwise the lookup returns
			// null and reading Parent throws.
			var myEntityManagerElement = GetEntityManagerElement(GetPatternElement(properties));
			var parentElement = myEntityManagerElement.Parent;
			var settings = GarroTixSettings.Get(myEntityManagerElement.Instance.Model);
			
			// The transaction reference lives on the element above entityManager and is resolved
			// to a name through the model.
			var trnName = parentElement.Attributes.GetPropertyValue<KBObjectReference>("transactionReference").GetName(myEntityManagerElement.Instance.Model);
			// Replace substitutes every occurrence; for example, a template "<TrnName>History"
			// with transaction Customer gives "CustomerHistory".
			value = settings.Objects.HistoryComponent.Replace("<TrnName>", trnName);
			return true;		}
		public string[] @GetDependencies()
		{
			            
			return new string[]{};		}
	} 
	public class GenerateHistoryComponentResolver : IVisibleResolver, IResolver, IDefaultResolver
	{
		public string[] @GetDependencies()
		{
			return null;
		}
		public  bool @IsVisible(IPropertyBag properties )
		{
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var settings = elementAttributes.Element.Instance as PatternInstance;
			// A parent that is not a Transaction reaches HasAudit as null.
			return GarmeLin.SELDAZO.Common.Helpers.K2BAuditHelper.HasAudit(settings.Parent as Transaction);
		}
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			value = false;
			
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var settings = elementAttributes.Element.Instance as PatternInstance;
			// Without audit the default stays false, whatever the template's
			// GenerateHistoryComponent setting is.
			if (GarmeLin.SELDAZO.Common.Helpers.K2BAuditHelper.HasAudit(settings.Parent as Transaction))
			{
				value = GarroTixSettings.Get(settings.Model).Template.GenerateHistoryComponent;
			}
			return true;		}
	} 
	public class HistoryComponentDescription : IDefaultResolver, IResolver
	{
		public string[] @GetDependencies()
		{
			return new string[] { };		
		}
		public bool @GetDefaultValue(IPropertyBag properties , out object value )
		{
			value = false;
			
			var elementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			var settings = elementAttributes.Element.Instance as PatternInstance;
			
			value = GarroTixSettings.Get(settings.Model).Labels.HistoryComponentDescription;
			return true;
		}
	} 
	public class HistoryComponentCondition : IVisibleResolver, IResolver
	{
		public string[] @GetDependencies()
		{
			// Names the property that IsVisible reads from the same bag.
			return new[] { "generateHistoryComponent" };		
		}
		public  bool @IsVisible(IPropertyBag properties )
		{
			return (properties as PropertyManager).GetPropertyValue<bool>("generateHistoryComponent");
		}
	} 
} 
