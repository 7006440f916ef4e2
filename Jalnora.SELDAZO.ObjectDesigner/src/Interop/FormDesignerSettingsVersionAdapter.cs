/*
 * Base settings adapter whose explicit interface method forwards to a protected virtual
 * ConvertAfterRead, which returns false unless a subclass overrides it.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public abstract class FormDesignerSettingsVersionAdapter : IFormDesignerSettingsVersionAdapter
    {
        protected virtual bool ConvertAfterRead(BaseDesignerNodeSettings settings, Version metadataVersion, Version plug_in_version)
        {
            return false;
        }

        #region IFormDesignerSettingsVersionAdapter members
        /// <summary>
        /// The explicit implementation keeps the method out of the public surface, so subclasses
        /// change behaviour only by overriding the protected method.
        /// </summary>
        bool IFormDesignerSettingsVersionAdapter.ConvertAfterRead(BaseDesignerNodeSettings settings, Version metadataVersion, Version plug_in_version)
        {
            return ConvertAfterRead(settings, metadataVersion, plug_in_version);
        }
        #endregion
    }
}
