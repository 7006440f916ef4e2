/*
 * Defines the "Open Object" editor command, which reads the element's "gxobject" attribute and
 * asks the UI document manager to open it.
 */
using SELDAZO.Patterns.FendaVio.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using System;
using System.Windows.Forms;
using Artech.Common.Properties;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {
        public override void Exec(CommandData cmdData)
        {
            OpenDocumentOptions o;

            var componentName = ((PropertiesObject)(BaseElement.Attributes))["gxobject"];
            // The as cast yields null when the attribute holds anything other than a WebPanel.
            WebPanel wp = componentName as WebPanel;

            // No option is changed after construction, so the open uses the constructor's
            // defaults.
            o = new OpenDocumentOptions();
            UIServices.DocumentManager.OpenDocument(wp, o);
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
