using System.Collections.Generic;
using Artech.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Collections.Generic;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Enums;
using Artech.Architecture.Common.Types.Html;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeTranslation;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Widgets;
using WebPanelBuilderGen.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.SiteMap.Navigation;
using Jalnora.SELDAZO.WebPanelBuilderGen.ToBeExternal.LocalizableTexts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class GridNode : BaseGridNode
    {
        /// <summary>
        /// Lazy sequence with a single element: this grid's export generator, handed over as is for
        /// object generation.
        /// </summary>
        public IEnumerable<IObjectGenerator> GenerationComponents()
        {
            GridNode thisGrid = this;
            yield return thisGrid.ExportGenerator;
        }
    }
}
