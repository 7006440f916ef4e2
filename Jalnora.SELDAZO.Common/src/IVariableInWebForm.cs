/*
 * Describes a variable placed on a web form. It gives the variable's source object and KB model,
 * its display traits (description, invite message, class, visibility, read-only), whether it is a
 * collection and which user control shows it, along with its control info and its eDBType.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;

namespace Jalnora.SELDAZO.Common
{
    public interface IVariableInWebForm
    {
        KBObject BasedOn { get; }
        string Description { get; }
        bool IsCollection { get; }
        Artech.Architecture.Common.Objects.KBModel Model { get; }
        string Name { get; }
        bool Readonly { get; }
        bool Visible { get; }
        string InviteMessage { get; }
        string CollectionUserControlName { get; }
        IControlInfoProperties GetControlInfoProperties();

        string Class { get; }
        IControlInfo ControlInfo { get; }
        eDBType GetEDBType();
    }
}
