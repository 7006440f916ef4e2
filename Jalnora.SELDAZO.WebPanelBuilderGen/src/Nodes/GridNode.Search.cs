/*
 * Supplies the generation pipeline with the grid's export generator as its only generation
 * component, through a deferred iterator in this part of the partial grid node class.
 */
using System.Collections.Generic;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;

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
            // Only an alias for the current node; the iterator reads the property through it.
            GridNode thisGrid = this;
            // The property is read on each enumeration, not when the method is called, and a null
            // value is yielded as is, with no filtering.
            yield return thisGrid.ExportGenerator;
        }
    }
}
