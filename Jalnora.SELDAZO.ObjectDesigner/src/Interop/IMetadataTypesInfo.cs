/*
 * Returns the System.Type objects describing the root node and the settings node.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IMetadataTypesInfo
    {
        Type GetRootNode();

        Type GetSettingsNode();
    }
}
