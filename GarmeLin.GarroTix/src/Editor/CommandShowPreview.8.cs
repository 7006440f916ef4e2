/*
 * Adds a "Show Preview" command to the pattern editor that opens a preview window for the selected
 * pattern element. Exec picks a preview provider from the element's type string and passes it to
 * LanviRaPreviewWindow.GetPreviewWindow. Query decides whether the command is visible by checking
 * that same type string against supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Model;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns.Common;
using Artech.Packages.Patterns.Common.Model;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.MenuServices;
using Artech.Architecture.UI.Framework.UIActions;
using Artech.Architecture.UI.Framework.UIDesigns;
using Artech.Udm.Patterns.Model;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Events;
using Artech.Packages.Patterns.Common.Helpers;
using Artech.Packages.Patterns.Common.UI.Services;
using Artech.Common.Framework.Selection;
using Artech.Architecture.UI.Framework.Services.SelectionActions;
using Artech.Packages.Patterns.Designer;
using Artech.Packages.Patterns.Utils;
using Artech.Packages.Model;
using static LanviRa.StringUtil;
using String = LanviRa.StringExtensions.String;

using LanviRa;
using LanviRaZip;
using System.Xml.Serialization;
using System.IO.Compression;
using GarmeLin.GarroTix.Layer;
using SELDAZO.Packages.Editors.UI;


namespace GarmeLin.GarroTix.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        override public string Text { get { return "Show Preview"; } }

        override public void Exec(CommandData cmdData)
        {
            // The switch has no default case, so a type not listed here opens no window.
            switch ((string)BaseElement.Type)
            {
                case "EntityManager":
                    // The cast throws InvalidCastException if BaseElement is not a
                    // PatternInstanceElement.
                    LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
                    break;
                // WorkWith and SubWorkWith fall through to the same case, so both are previewed by
                // GridObjectPreviewProvider.
                case "WorkWith":
                case "SubWorkWith":
                    LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
                    break;
            }
        }

        override public void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // This runs after base.Query, so visibility ends up decided by whether
            // supportedElements contains the element type.
            status.Visible(supportedElements.Contains((string)BaseElement.Type));
        }
    }

}
