using System;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI.Controls;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    // The page's template field, its constructor and the methods its page calls.
    public partial class ConditionalThemeClassesWebPage
    {
        ConditionalThemeClassesHTMLContent content = new ConditionalThemeClassesHTMLContent();

        internal class JavaScriptMethods : IJavascriptMethods
        {
            readonly ConditionalThemeClassesHTMLEditor Form;

            public string JsNamespace => "editor";

            public JavaScriptMethods(ConditionalThemeClassesHTMLEditor form)
            {
                Form = form;
            }

            public WebPage Parent { get; set; }

            /// <summary>
            /// The page sends the rows as the JSON the property stores; the converter reads it.
            /// </summary>
            public void confirmDialog(string value)
            {
                var classes = (ConditionalThemeClasses)TypeDescriptor.GetConverter(typeof(ConditionalThemeClasses)).ConvertFrom(value);
                Form.Invoke(new Action(() => { Form.CloseDialog(classes); }));
            }

            public void cancelDialog()
            {
                Form.Invoke(new Action(() => { Form.Close(); }));
            }
        }

        /// <summary>
        /// The HTML is set once the form is shown, when the browser exists.
        /// </summary>
        public ConditionalThemeClassesWebPage(ConditionalThemeClassesHTMLEditor form, LanviRa.Utils.UI.Controls.WebBrowser webBrowser) : base(new JavaScriptMethods(form), webBrowser)
        {
            content.Page = this;
            content.Value = form.Value;
            content.AvailableClasses = form.AvailableClasses;
            Browser.Control.FindForm().Shown += Control_Shown;
        }
    }
}
