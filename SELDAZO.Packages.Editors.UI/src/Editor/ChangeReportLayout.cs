/*
 * Shows a dialog whose web page lists layout procedures and reports the user's choice back. Script
 * on the page calls the JavaScriptMethods object, exposed under the "editor" namespace, and each
 * call is marshalled onto the form's UI thread with Invoke. On confirm, CloseDialog parses the id
 * and stores the chosen procedure in SelectedReportTemplate. On cancel, the form just closes. The
 * page's markup comes from ChangeReportLayoutHTML, which is built with the page instance.
 */
using System;
using System.Windows.Forms;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.ImageHandling;
using System.Collections.Generic;
using System.Globalization;
using Artech.Udm.Framework;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ChangeReportLayout : SELDAZOForm
    {
        public const string FormIdentifier = "ChangeRportLayout";

        public readonly ChangeDefaultReportTemplateWebPage Page;

        public KBObjectReference SelectedReportTemplate;

        public ChangeReportLayout() : base(FormIdentifier)
        {
            InitializeComponent();
            // The picture box starts hidden, so its click handler runs only if something else
            // makes it visible.
            DeveloperToolsCtl.Visible = false;
            Text = "Change report layout";
            // Built after InitializeComponent, because the browser is given this form as its host.
            Page = new ChangeDefaultReportTemplateWebPage(this, new LanviRa.Utils.UI.Controls.WebBrowser(this));
        }

        internal void CloseDialog(string value)
        {
            // Examples: "42" gives OK and a reference to procedure 42, while "abc", "" or null
            // give Cancel and leave SelectedReportTemplate as it was.
            DialogResult = int.TryParse(value, out int idValue) ? DialogResult.OK : DialogResult.Cancel;
            if (DialogResult == DialogResult.OK)
                SelectedReportTemplate = new KBObjectReference(new EntityKey(ObjClass.Procedure, idValue));

            Close();
        }

        private void DeveloperToolsCtl_Click(object sender, EventArgs e)
        {
            Page.Browser?.OpenDeveloperTools();
        }
    }

    public class ChangeDefaultReportTemplateWebPage : WebPage
    {
        private readonly ChangeReportLayoutHTML content;

        internal class JavaScriptMethods : IJavascriptMethods
        {
            readonly ChangeReportLayout Form;

            public string JsNamespace => "editor";
            public JavaScriptMethods(ChangeReportLayout form)
            {
                Form = form;
            }

            public WebPage Parent { get; set; }

            public void confirmDialog(string value)
            {
                // Invoke runs CloseDialog on the form's UI thread and waits for it, so the script
                // callback never touches the form from another thread.
                Form.Invoke(new Action(() => { Form.CloseDialog(value); }));
            }

            public void cancelDialog()
            {
                // Closes without touching SelectedReportTemplate, so callers see no new selection.
                Form.Invoke(new Action(() => { Form.Close(); }));
            }
        }

        public ChangeDefaultReportTemplateWebPage(ChangeReportLayout form, LanviRa.Utils.UI.Controls.WebBrowser webBrowser) : base(new JavaScriptMethods(form), webBrowser)
        {
            content = new ChangeReportLayoutHTML(this);
        }

        /// <summary>
        /// Recomputed from the template on every read, so each load reflects the current templates.
        /// </summary>
        public override string Html => content.TransformText();

        /// <summary>
        /// Encoded once when the type is initialized and shared by every page instance.
        /// </summary>
        public static readonly string UserReportLayoutImage = LanviRa.Utils.ImageHandling.ImageUtils.GetImageUrlEncodingForPNG(null, Resources.UserReportLayout);

        /// <summary>
        /// Lazily lists procedures flagged LanviRa_IsLayout. Image is null when no preview image
        /// is set or it does not resolve to an Image. The invariant culture keeps English month
        /// names whatever the UI culture is.
        /// </summary>
        public IEnumerable<(string Name, string Image, string Module, string LastUpdate, string Key)> GetTemplates()
        {
            var model = Context.Model;
            foreach (Procedure reportProcedure in model.GetObjects<Procedure>().GetByPropertyValue("LanviRa_IsLayout", true))
            {
                Image image = ((KBObjectReference)LanviRa.Utils.PropertiesDefinition.LayoutPreviewImageProperty.Instance.GetValue(reportProcedure))?.GetKBObject(model) as Image;
                string imageUrl = image != null ? LanviRa.Utils.ImageHandling.ImageUtils.GetImageItemUrlEncoding(image.GetImage()) : null;
                // Key is the numeric Id as a string, the same form CloseDialog accepts. LastUpdate
                // uses a fixed month-day-year pattern with 24-hour time.
                yield return (reportProcedure.Description, imageUrl, reportProcedure.Module.QualifiedNameString, reportProcedure.LastUpdate.ToString("MMM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture), reportProcedure.Id.ToString());
            }
        }
    }
}
