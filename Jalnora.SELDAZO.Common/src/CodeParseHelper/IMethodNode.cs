/*
 * Exposes the KBObject that owns a method node, with enums classifying methods by kind and by
 * visibility.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.CodeParseHelper
{
    public interface IMethodNode
    {
        KBObject KBObject { get; }

    }

    public enum MethodType_Enum
    {
        Event,
        Subroutine
    }

    public enum MethodVisibilityType_Enum
    {
        Internal,
        User,
        Editor,
        Native,
        Mixed
    }
}
