/*
 * Picks the default procedure used to generate filter summaries. When the general setting
 * FilterSummaryRender is None, the default is DefaultSummaryGenerator from those settings.
 * Otherwise it is a reference to the procedure "SELDAZOGetTagCollectionForFilterValues", if the
 * model has it. IsVisible uses the pattern root's "webFormDefaults" to choose which layout
 * reference to check for a filter summary.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.RaltaVio.Helpers;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
	internal class SummaryGeneratorResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			var model = ResolverHelper.GetModel(properties);
			var SeldazoGenSettings = SELDAZOGeneralSettings.Get(model);
			if (SeldazoGenSettings.GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.None)
				value = SeldazoGenSettings.GetPropertyValue<KBObjectReference>("DefaultSummaryGenerator");
            else
            {
                // When this procedure is not in the model, value stays null and false is returned,
                // so no default is reported.
                var getTagCollectionForFilterValues = Procedure.Get(model, new QualifiedName("SELDAZOGetTagCollectionForFilterValues"));
                if(getTagCollectionForFilterValues != null)
                    value = new KBObjectReference(getTagCollectionForFilterValues);
            }

			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[0];
		}

        public bool IsVisible(IPropertyBag properties)
        {
            PatternInstanceElementAttributes owner = ((properties) as PropertyManager).Owner as PatternInstanceElementAttributes;
            // The owner element's parent is the section whose layout properties are read.
            var currentSection = owner.Element.Parent;
            KBObjectReference reference = null;

            // Only these two exact strings select a reference. Any other webFormDefaults value
            // leaves reference null, which hides the property.
            switch (currentSection.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults"))
            {
                case "Previous versions compatible":
                    reference = currentSection.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
                    break;
                case "Responsive Web Design":
                    reference = currentSection.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
                    break;
            }

            // Visible only when a reference with an entity key exists and the layout object
            // fetched from LayoutObjectCache reports HasFilterSummary.
            return (reference != null && reference.EntityKey != null &&
                LayoutObjectCache.GetLayoutObject(reference.EntityKey, currentSection.Instance.Model).HasFilterSummary);
        }
    }
}
