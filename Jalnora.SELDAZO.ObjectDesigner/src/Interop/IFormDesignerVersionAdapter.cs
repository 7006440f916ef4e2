/*
 * Two version hooks, both returning bool. One gets the raw XmlDocument and model before reading.
 * The other gets the read part, a temporary document and an importing flag.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IFormDesignerVersionAdapter
    {
        bool ConvertBeforeRead(XmlDocument document, Version documentVersion, Version currentVersion, KBModel model);

        bool ConvertAfterRead(FormDesignerPart formDesignerPart, XmlDocument tmpDocument, Version metadataVersion, Version currentVersion, bool importing);
    }
}
