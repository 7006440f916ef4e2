/*
 * Defines WebPanelItem as a public subclass of ObjectHeader that declares no members here, so its
 * behavior comes from ObjectHeader.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Design;
using GarmeLin.K2B;
using GarmeLin.RaltaVio.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.ModelMetadata.Definition;
using Artech.Architecture.BL.Framework.ModelMetadata.Definition.Names;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Service;
using K2B.WPF.Document;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils.UI;


namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    /// <summary>
    /// With no declared constructor, C# gives it a public parameterless one that calls
    /// ObjectHeader's parameterless constructor.
    /// </summary>
    public class WebPanelItem : ObjectHeader
    {
	}
}
