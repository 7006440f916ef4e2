/*
 * Defines an editor command, shown as "Open Object", that opens the object stored on the current
 * pattern element.
 */
namespace SELDAZO.Patterns.FendaVio.Editor;

using System;
using System.ComponentModel;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Packages.Patterns.CRUD.ConfigurationEditor;
using Artech.Packages.Patterns.Controls;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.ClientModel;
using Artech.Common.Framework;
using Artech.Packages.Patterns.Engine;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;

/// <summary>
/// Opens the WebPanel referenced by the element.
/// </summary>
class CommandOpenObject : PatternEditorCommand
{
    public override void Exec(CommandData cmdData)
    {
        // The "gxobject" attribute is cast with as, so a value that is not a WebPanel becomes null
        // before it reaches the document manager.
        WebPanel reference = BaseElement.Attributes["gxobject"] as WebPanel;
        // The document is opened with default OpenDocumentOptions.
        UIServices.DocumentManager.OpenDocument(reference, new OpenDocumentOptions());
    }

    public override string Text
    {
        get { return "Open Object"; }
    }
}
