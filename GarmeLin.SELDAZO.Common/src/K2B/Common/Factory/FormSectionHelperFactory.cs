/*
 * Maps a form section element to the helper that renders it. An attributes section becomes a plain
 * or free-style grid helper depending on its definition type. A web component is returned as its
 * own implementation through an as-cast, and any other element raises a
 * PatternApplicationException.
 */
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Preview;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.Factory
{
	public static class FormSectionHelperFactory
	{
		public static GarmeLin.SELDAZO.Common.Helpers.FormSections.IFormSectionImplementation getFormSectionHelper(IK2BInstanceElement formSectionElement)
		{
			if (formSectionElement is CommonAttributesSection)
			{
				CommonAttributesSection attributesSection = (formSectionElement as CommonAttributesSection);
				// Only the exact value "Attributes" gives the plain section; any other definition
				// type, including null, gets the free-style grid section.
				if (attributesSection.GetDefinitionType() == "Attributes")
					return new Helpers.FormSections.PlainAttributesSection(attributesSection);

				return new Helpers.FormSections.FreeStyleGridSection(attributesSection);
			}
			else if (formSectionElement is CommonWebComponent)
				return (formSectionElement as GarmeLin.SELDAZO.Common.Helpers.FormSections.IFormSectionImplementation);
			else
				throw new PatternApplicationException("Argument Error");
		}

	}

}
