/*
 * Returns a CommonArguments, which as shown declares no members.
 */
namespace Jalnora.SELDAZO.Common
{
	public interface IGetArguments
	{
		CommonArguments GetArguments();
	}
}
