/*
 * Supplies the SDT variant of the add-attributes command by setting only its text, icon and data
 * source, while AbstractCommandAddAttributes runs the object picker, limited to SDT objects, and
 * the render dialog. As with the other sources that are not transactions, no grid-field dialog is
 * shown.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Dialogs;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    internal class CommandAddAttributesFromSDT : AbstractCommandAddAttributes
    {
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Add Attributes From SDT"; }
        }

        public override Image Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LanviRa.Resources.UI.Icons.SDT.ToBitmap(); }
        }

        /// <summary>
        /// This value sets both the object class offered in the picker and whether the grid step,
        /// which runs only for transactions, takes place.
        /// </summary>
        protected override Datasource_Enum SelectedDatasource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Datasource_Enum.SDT; }
        }
    }
}
