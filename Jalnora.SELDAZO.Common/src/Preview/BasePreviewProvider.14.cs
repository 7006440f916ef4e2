/*
 * Preview providers for pattern instances. BasePreviewProvider adds an overflow menu position
 * assignment to the base preview variable script. PatternPreviewProvider builds an in-memory web
 * panel for the pattern instance element: a GeneratedObject adds variables to it and produces web
 * form part XML. The Source text of that XML becomes the panel's editable form. The templates path
 * and the error message reference both come from the pattern instance.
 */
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using System.IO;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.Preview
{
	public class BasePreviewProvider : LanviRaPreviewProvider
	{
        public BasePreviewProvider(KBModel model)
            : base(model)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string PreviewVariables()
        {
            StringBuilder builder;
            builder = new StringBuilder(base.PreviewVariables());
            // Appended after the base variables; a setting value X yields the line
            // K2BT_OverflowMenuPosition = "X";.
            builder.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));
            return builder.ToString();
        }
	}

    public abstract class PatternPreviewProvider : BasePreviewProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PatternPreviewProvider(KBModel model)
            : base(model)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override KBObject GetObjectForElement()
        {
            WebPanel webPanel;
            string webForm;
            webPanel = new WebPanel(GetPatternInstance().Model);
            GeneratedObject obj = new GeneratedObject(GetPatternInstanceElement());
            // The variables are added to the same panel before its form content is produced from
            // it.
            obj.AddVariablesToObject(webPanel);
            webForm = obj.GetWebFormPartContent(webPanel);
            webPanel.WebForm.EditableContent = GetWebFormSource(webForm);
            return webPanel;
        }

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetWebFormSource(string webForm)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Without a resolver, external DTDs and entities are not fetched while the XML loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(webForm);
            // The XML must have a Part root with a Source child; otherwise SelectSingleNode
            // returns null and reading InnerText throws.
            return xmlDoc.SelectSingleNode("/Part/Source").InnerText;
        }

        // Override to have another templates path.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetTemplatesPath()
        {
            // Pattern definition resides in DefinitionBasePath.
            return Path.Combine(GetPatternInstance().Definition.DefinitionBasePath, "Templates");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            // The pattern instance name is the reference shown when the preview can't load.
            return GetPatternInstance().Name;
        }
        #endregion
    }
}
