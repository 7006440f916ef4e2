/*
 * Contract for an action run on a KBObject, declaring as a Guid the object type it starts from,
 * plus a name and an image.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Drawing;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IGenerateFromKBObjectImplementation
    {
        Guid ObjectFromType { get; }

        string Name { get; }

        Image Image { get; }

        void Execute(KBObject obj);
    }
}
