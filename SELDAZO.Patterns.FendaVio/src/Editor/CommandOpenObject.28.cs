/*
 * Adds an "Open Object" command to the pattern editor. It reads the object stored under the
 * current pattern element's "gxobject" attribute and opens it as a document through
 * UIServices.DocumentManager. Only Exec and Text are overridden here, so when the command is
 * enabled is left to PatternEditorCommand.
 */
using System;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Services;
using Artech.Architecture.Common.Entities;
using Artech.Packages.Patterns.Specification;
using Jalnora.SELDAZO.Common.Messenger;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.UI.Documents;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects.Collections;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Services.Refactoring;
using Jalnora.SELDAZO.Common.Refactoring.Objects;
using Artech.Common.Framework.Selection;
using Artech.Architecture.UI.Framework.Client;
using Artech.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.Common.Services.Documents;
using Jalnora.SELDAZO.Common.Refactoring;
using System.Runtime.InteropServices;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand
	{
        public override void Exec(CommandData cmdData)
        {
            // The as cast yields null instead of throwing when the attribute holds anything other
            // than a Jalnora.Genexus.Common.Objects.WebPanel.
            Jalnora.Genexus.Common.Objects.WebPanel element = this.BaseElement.Attributes["gxobject"] as Jalnora.Genexus.Common.Objects.WebPanel;
            // A fresh OpenDocumentOptions with its default settings is passed unchanged.
            Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.OpenDocument(element, new OpenDocumentOptions());

        }

        /// <summary>
        /// The label is a fixed English literal, whereas CommandGetNodeHelp reads its label from
        /// Messages.
        /// </summary>
        public override String Text
        {
            get
            {
                return ("Open Object");
            }
        }
    }
}
