/*
 * Hook given a settings node plus its metadata and plug-in versions, returning a bool.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IFormDesignerSettingsVersionAdapter
    {
        bool ConvertAfterRead(BaseDesignerNodeSettings settings, Version metadataVersion, Version plug_in_version);
    }
}
