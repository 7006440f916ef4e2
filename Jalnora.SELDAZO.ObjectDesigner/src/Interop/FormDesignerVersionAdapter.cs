/*
 * Base adapter with two conversion hooks, one given the raw XmlDocument and model, the other the
 * part, a temporary document and an import flag; both return false unless overridden.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Xml;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	public abstract class FormDesignerVersionAdapter : IFormDesignerVersionAdapter
	{
		protected virtual bool ConvertBeforeRead(XmlDocument document, Version metadataVersion, Version plud_in_version, KBModel model)
		{
            return false;
		}
		protected virtual bool ConvertAfterRead(FormDesignerPart formDesignerPart, XmlDocument tmpDocument, Version metadataVersion, Version plud_in_version, bool importing)
		{
            return false;
		}

		#region IFormDesignerVersionAdapter members
		/// <summary>
		/// Arguments are passed by position despite differing names: documentVersion arrives as
		/// metadataVersion and currentVersion as plud_in_version.
		/// </summary>
		bool IFormDesignerVersionAdapter.ConvertBeforeRead(XmlDocument document, Version documentVersion, Version currentVersion, KBModel model)
		{
            return ConvertBeforeRead(document, documentVersion, currentVersion, model);
		}
		bool IFormDesignerVersionAdapter.ConvertAfterRead(FormDesignerPart formDesignerPart, XmlDocument tmpDocument, Version metadataVersion, Version currentVersion, bool importing)
		{
            return ConvertAfterRead(formDesignerPart, tmpDocument, metadataVersion, currentVersion, importing);
		}
		#endregion
	}
}
