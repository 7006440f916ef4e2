/*
 * Interaction kinds numbered from 0 in declaration order, so NoneSelected is the enum's default
 * value.
 */
namespace LanviRa.Utils.PredefinedOptionsWizard
{
    public enum InteractionType
    {
        NoneSelected,
        List,
        Detail,
        Edit,
        Wizard,
        WorkWith,
        EntityManager
    }
}
