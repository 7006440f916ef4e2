/*
 * Abstract base that carries a KBObject and an InteractionType shared by derived result types.
 */
namespace LanviRa.Utils.PredefinedOptionsWizard
{
    using Artech.Architecture.Common.Objects;

    public abstract class Result
    {
        public KBObject BaseObject { get; set; }
        public InteractionType Interaction { get; set; }
    }
}
