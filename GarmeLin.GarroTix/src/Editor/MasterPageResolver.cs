/*
 * Supplies the default master page for a pattern element by finding the layout object the element
 * uses and taking that object's master page reference. The abstract base does the lookup through
 * LayoutObjectCache in the instance's model. Each subclass picks which layout reference property
 * to read, based on the root element's webFormDefaults (compatible or responsive) and one further
 * element setting. A missing reference, layout object or master page yields null and false.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public abstract class MasterPageResolver:IDefaultResolver
	{
		/// <summary>
		/// Returns null when the relevant reference property is unset or when webFormDefaults
		/// matches neither known kind.
		/// </summary>
		protected abstract EntityKey GetLayoutObjectEntityKey(PropertyManager propertyManager);

		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PropertyManager propertyManager = properties as PropertyManager;
			PatternInstanceElement element = (propertyManager.Owner as PatternInstanceElementAttributes).Element;
			EntityKey masterEntity = GetLayoutObjectEntityKey(propertyManager);

			// Starts as null so that every path that finds nothing reports false.
			value = null;
			if (masterEntity != null)
			{
				LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(masterEntity, element.Instance.Model);
				// A key whose layout object is not returned by the cache lookup also ends as null.
				WebPanelReference masterObject = layoutObject != null ? layoutObject.MasterPageReference : null;
				value = masterObject;				
			}

			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[] { "LayoutObjectReference", "ResponsiveLayoutObjectReference" };
		}

		#endregion
	}

	public class WorkWithMasterPageResolver : MasterPageResolver
	{
		protected override EntityKey GetLayoutObjectEntityKey(PropertyManager propertyManager)
		{
			PatternInstanceElement element = (propertyManager.Owner as PatternInstanceElementAttributes).Element;

			// There are four cases. Compatible with EditMode Master Detail reads
			// MasterDetailLayoutObjectReference; Compatible otherwise reads LayoutObjectReference.
			// Responsive with Master Detail reads MasterDetailResponsiveLayoutObjectReference;
			// Responsive otherwise reads ResponsiveLayoutObjectReference. Any other
			// webFormDefaults value falls through to null.
			switch (element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults"))
			{
				// Case labels must be constants, so these ResponsiveWebDesignKind members are
				// compile-time strings compared with the setting.
				case ResponsiveWebDesignKind.Compatible:
					//Old Layout (Compatible)
					if (element.Attributes.GetPropertyValue<string>("EditMode") == "Master Detail")
					{
						KBObjectReference masterDetailReference = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailLayoutObjectReference");
						if (masterDetailReference == null)
							return null;
						return masterDetailReference.EntityKey;
					}
					else
					{
						KBObjectReference singleEditReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
						if (singleEditReference == null)
							return null;
						return singleEditReference.EntityKey;
					}
				case ResponsiveWebDesignKind.Responsive:
					//Responsive Layout
					if (element.Attributes.GetPropertyValue<string>("EditMode") == "Master Detail")
					{
						KBObjectReference masterDetailReference = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailResponsiveLayoutObjectReference");
						if (masterDetailReference == null)
							return null;
						return masterDetailReference.EntityKey;
					}
					else
					{
						KBObjectReference singleEditReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
						if (singleEditReference == null)
							return null;
						return singleEditReference.EntityKey;
					}
			}
			return null;
		}
	}

	public class EntityManagerMasterPageResolver : MasterPageResolver
	{
		protected override EntityKey GetLayoutObjectEntityKey(PropertyManager propertyManager)
		{
			PatternInstanceElement element = (propertyManager.Owner as PatternInstanceElementAttributes).Element;

			// Unlike the work-with variant, edit mode plays no part here; in responsive mode the
			// componentsUIGeneration setting decides instead.
			switch (element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults"))
			{
				case ResponsiveWebDesignKind.Compatible:
					//Old Layout (Compatible)
					KBObjectReference reference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
					if (reference == null)
						return null;
					return reference.EntityKey;
				// With componentsUIGeneration set to DefinedInComponents, the component-defined
				// responsive reference is read instead of ResponsiveLayoutObjectReference.
				case ResponsiveWebDesignKind.Responsive:
					//Responsive Layout
					if (element.Attributes.GetPropertyValue<string>("componentsUIGeneration") == UIGeneration.DefinedInComponents)
					{
						KBObjectReference componentDefinedResponsiveLayoutObjectReference = element.Attributes.GetPropertyValue<KBObjectReference>("ComponentDefinedResponsiveLayoutObjectReference");
						if (componentDefinedResponsiveLayoutObjectReference == null)
							return null;
						return componentDefinedResponsiveLayoutObjectReference.EntityKey;
					}
					else
					{
						// The null-conditional operator yields null when the reference is unset,
						// which matches the explicit checks in the other branches.
						return element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference")?.EntityKey;
					}
			}
			return null;
		}
	}
}
