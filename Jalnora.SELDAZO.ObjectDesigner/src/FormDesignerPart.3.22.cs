/*
 * Adds node lookup by XPath, validation and SD panel access to the designer part. ValidateData
 * combines the base validation, the selector validation and each node's own validation, but the
 * last two run only when a generator manager exists. SDPanel returns the panel object held by an
 * open document when there is one.
 */
using Artech.Architecture.BL.Framework.Objects;
using Artech.Architecture.BL.Framework.Validation;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Variables;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Action;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDFormGeneration;
using Artech.Genexus.Common.ProtocolForward;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Utils;

using Jalnora.SELDAZO.Common.Builders;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, System.Xml.XPath.IXPathNavigable, IOptionalPart, ISource
	{

        public BaseDesignerNode SelectSingleElement(string xpath)
        {
            // Casts the result to BaseDesignerNode, so a result of another type throws.
            return (BaseDesignerNode)SelectSingleElementFrom(this, @xpath);
        }

        public override bool ValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
            bool result = base.ValidateData(output);
			if (this.GeneratorManager != null)
			{
                // The && skips the selectors validator once the result is already false. The node
                // loop below uses &=, which does not short-circuit, so every node's
                // ValidatePartAndChildren still runs and writes to output.
                result = result && this.GetGeneratorManager().GetSelectorsValidator().Validate(this);
                foreach (BaseDesignerNode item in this.GetNodesCollection(true))
                {
                    result &= item.ValidatePartAndChildren(output);
                }
            }
            return result;
        }

		public KBObject SDPanel
		{
			get
			{
				// Returns null for any object that is not an SDPanel.
				if (!(this.KBObject is GarmeLin.WorkWithDevices.Objects.SDPanel))
				{
					return null;
				}
				GarmeLin.WorkWithDevices.Objects.SDPanel sdPanel = this.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
				IGxDocument iGxDocument = null;
				// When the panel is open in a document, the document's object replaces the one on
				// KBObject. If that object is not an SDPanel, the as-cast yields null.
				if (K2BFlavorHelper.GetService<IDocumentManagerService>().IsOpenDocument(sdPanel, out iGxDocument))
				{
					sdPanel = iGxDocument.Object as GarmeLin.WorkWithDevices.Objects.SDPanel;
				}
				return sdPanel;
			}
		}
	}
}
