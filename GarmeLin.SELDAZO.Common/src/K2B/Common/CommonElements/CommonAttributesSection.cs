/*
 * Describes an attribute section through abstract align, definition type, layout and attributes.
 * GetHelper asks FormSectionHelperFactory for its helper and passes this instance as
 * IK2BInstanceElement, which is null if the subclass doesn't implement it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Factory;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers.FormSections;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonAttributesSection :IGetHelper<IFormSectionImplementation>
	{
		public abstract string GetAlign();
		public abstract string GetDefinitionType();
		public abstract string GetLayout();
		public abstract CommonAttributesInFormSection GetAttributes();

		public IFormSectionImplementation GetHelper()
		{
			return FormSectionHelperFactory.getFormSectionHelper(this as IK2BInstanceElement);
		}
	}
}
