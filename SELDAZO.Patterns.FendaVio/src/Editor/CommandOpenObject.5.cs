/*
 * A pattern editor command labelled "Open Object" that reads the object stored in the selected
 * element's "gxobject" attribute. It then opens that object through UIServices.DocumentManager
 * with default OpenDocumentOptions.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Dialogs;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns;
using GarmeLin.RaltaVio.Common.Specification;
using GarmeLin.RaltaVio.Editor;
using GarmeLin.RaltaVio;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
	{

		public override void Exec(CommandData cmdData)
		{
			// The as cast turns a stored value of any type other than WebPanel into null, and that
			// value is passed on to OpenDocument unchanged.
			WebPanel wp = BaseElement.Attributes["gxobject"] as WebPanel;

			UIServices.DocumentManager.OpenDocument(wp, new OpenDocumentOptions());

			return;
		}
        public override string Text
        {
            get { return "Open Object"; }
        }
    }
}
