/*
 * Declares the class IGetArguments.GetArguments returns; as shown it has no members.
 */
namespace Jalnora.SELDAZO.Common
{
	public class CommonArguments
	{
	}
}
