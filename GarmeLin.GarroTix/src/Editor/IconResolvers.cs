/*
 * Visibility resolvers that decide whether a property or icon is shown in the pattern editor. Two
 * follow responsive generation through ResolversHelper. The two icon resolvers read the element
 * that owns the property bag and its ancestors: the component distribution of the parent and the
 * componentsUIGeneration of the nearest EntityManager ancestor. ComponentsResolverBase offers
 * static helpers that find that ancestor by name instead of type.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using System;

namespace GarmeLin.GarroTix.Editor
{
	public class VisibleIfResponsiveResolver : IVisibleResolver
	{
        public virtual string[] GetDependencies()
        {
            return null;
        }

        public virtual bool IsVisible(IPropertyBag properties)
        {
            return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties);
        }
    }

        /// <summary>
        /// Resolver occurances of VisibleIf="NotResponsive"
        /// </summary>
        /// <example>
        ///     Over a Property:
        ///         VisibleIf="NotResponsive"
        /// </example>
        public class VisibleIfNotResponsiveResolver : IVisibleResolver
        {
            public virtual string[] GetDependencies()
            {
                return null;
            }

            public virtual bool IsVisible(IPropertyBag properties)
            {
                return !GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties);
            }
        }

    internal class ComponentIconResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[0];
		}

		public bool IsVisible(IPropertyBag properties)
		{
			// The bag must be a PropertyManager owned by element attributes. The icon shows only
			// when the direct parent is a Components element with the Cards distribution and the
			// EntityManager ancestor uses DefinedInComponents.
			var parent = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element);
			return parent.Parent != null && parent.Parent.Type == "Components" && parent.Parent.Attributes.GetPropertyValue<string>("componentDistribution") == "Cards" && GetEntityManagerElement(parent).Attributes.GetPropertyValue<string>("componentsUIGeneration") == "DefinedInComponents";
		}

		protected static PatternInstanceElement GetEntityManagerElement(PatternInstanceElement element)
		{
			// The walk starts at the parent, so the element itself is never returned; it returns
			// null when no ancestor has type "EntityManager".
			PatternInstanceElement returnValue = element.Parent;
			while (returnValue != null && returnValue.Type != "EntityManager")
			{
				returnValue = returnValue.Parent;
			}
			return returnValue;
		}
	}

	internal class ComponentGroupIconResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[0];
		}

		public bool IsVisible(IPropertyBag properties)
		{
			var parent = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element);
			// Group icons show, under DefinedInComponents, for any parent other than Components,
			// or for a Components parent that uses Cards.
			return parent.Parent != null && GetEntityManagerElement(parent).Attributes.GetPropertyValue<string>("componentsUIGeneration") == "DefinedInComponents" && (parent.Parent.Type != "Components" || parent.Parent.Attributes.GetPropertyValue<string>("componentDistribution") == "Cards");
		}

		protected static PatternInstanceElement GetEntityManagerElement(PatternInstanceElement element)
		{
			PatternInstanceElement returnValue = element.Parent;
			while (returnValue != null && returnValue.Type != "EntityManager")
			{
				returnValue = returnValue.Parent;
			}
			return returnValue;
		}
	}

	public abstract class ComponentsResolverBase
	{
		protected ComponentsResolverBase()
		{
		}

		public static PatternInstanceElement GetEntityManagerElement(PatternInstanceElement element)
		{
			PatternInstanceElement returnValue = element.Parent;
			// Unlike the resolvers above, this matches the element Name "entityManager" rather
			// than its Type.
			while (returnValue != null && returnValue.Name != "entityManager")
			{
				returnValue = returnValue.Parent;
			}
			return returnValue;
		}

		public static PatternInstanceElement GetPatternElement(IPropertyBag properties)
		{
			return (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element);
		}
	}
}
