/*
 * Chooses the arguments builder from the element's runtime type. Types are tested in order: entity
 * manager, sub work-with, then work-with, and the first match wins. Any other element throws
 * NotImplementedException.
 */
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments
{
	public static class ArgumentsHelperFactory
	{
		public static Jalnora.SELDAZO.Common.Arguments getArgumentsHelper(IGarroTixInstanceElement element)
		{
			if (element is EntityManagerElement)
			{
				// No component is passed, so this builder later ends its list with &Tab.Code
				// rather than &TabCode.
				return new EntityManagerArguments(element as EntityManagerElement, null);
			}
			if (element is SubWorkWithElement)
			{
				return new SubWorkWithArguments(element as SubWorkWithElement);
			}
			if (element is WorkWithElement)
			{
				return new WorkWithArguments((element as WorkWithElement).Parameters);
			}
			throw new System.NotImplementedException();
		}
	}
}
