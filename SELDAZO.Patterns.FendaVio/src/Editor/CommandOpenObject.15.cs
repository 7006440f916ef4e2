/*
 * Pattern editor command that opens the web panel held in the selected element's "gxobject"
 * attribute through the UI document manager.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{
  class CommandOpenObject : PatternEditorCommand
  {
    public override void Exec(CommandData cmdData)
    {
      // The "as" cast gives null when the attribute holds something other than a WebPanel.
      WebPanel webPanel = this.BaseElement.Attributes["gxobject"] as WebPanel;
      UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
    }

    public override string Text
    {
      get
      {
        return "Open Object";
      }
    }
  }
}
