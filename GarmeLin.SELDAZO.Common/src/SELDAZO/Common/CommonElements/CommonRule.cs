/*
 * Base for a rule that yields its own code text.
 */
namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonRule
	{
		public abstract string GetCode();
	}
}
