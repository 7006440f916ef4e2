using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using System.Windows.Forms;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            // An SDT grid backed by a data provider is filled by that provider, so no refresh code
            // is emitted for it. Other SDT grids first refresh their columns: the runtime column
            // selection's hide/show call (CodeUpdateRunTimeSelection).
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                if (baseGridNode.DataProvider != null)
                {
                    return;
                }
                else
                {
                    CodeUpdateRunTimeSelection(sbRefresh,baseGridNode);
                }
            }

            // When the grid already has a user-defined SDT load, the generated Do call is skipped.
            // This keeps the load from being emitted twice.
            if (HasUserSDTLoad(baseGridNode))
            {
                return;
            }

            // The SDT routines of the grid: its user SDT load call, framed by the "no results" and
            // paging updates (CodeUpdateSDTRoutines).
            CodeUpdateSDTRoutines(sbRefresh, baseGridNode);
            return;
        }
#region IWebGenerator Members
#endregion
    
        // A grid has a user-defined SDT load when it defines a UserSDTLoad method of its own.
        private static bool HasUserSDTLoad(BaseGridNode baseGridNode)
        {
            return baseGridNode.GetMethodDefinitionDictionary().ContainsKey("UserSDTLoad");
        }
}
}
