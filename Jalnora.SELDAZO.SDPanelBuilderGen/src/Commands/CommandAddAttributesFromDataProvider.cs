/*
 * Supplies the data-provider variant of the add-attributes command by fixing its menu text, icon
 * and data source, and leaves the dialog and generation flow to AbstractCommandAddAttributes.
 * Because the source is not a transaction, Exec skips the grid-field dialog and passes false for
 * generating grid attributes.
 */
using System;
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
using Object = System.Object;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    internal class CommandAddAttributesFromDataProvider : AbstractCommandAddAttributes
    {
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Add Attributes From DataProvider"; }
        }

        public override Image Image
        {
            // Each read makes a new bitmap from the icon.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LanviRa.Resources.UI.Icons.DataProvider.ToBitmap(); }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Datasource_Enum.DataProvider; }
        }
    }
}
