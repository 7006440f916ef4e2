/*
 * Exposes a single flag for generating standard-action security.
 */
namespace Jalnora.SELDAZO.Common
{
    public interface IStandardActionsSecurity
    {
        bool GenerateStandardActionsSecurity { get; }
    }
}
