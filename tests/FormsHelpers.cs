using System;
using System.Linq;
using System.Windows.Forms;

namespace Tests
{
    static class ModalDialog
    {
        // Runs the edit; once its modal dialog F shows, acts on it once (sets the result or clicks a button).
        public static object Edit<F>(Func<object> edit, Action<F> act) where F : Form
        {
            bool done = false;
            EventHandler idle = (s, e) =>
            {
                F dialog = Application.OpenForms.OfType<F>().FirstOrDefault(f => f.Visible && f.Modal);
                if (dialog != null && !done) { done = true; act(dialog); }
            };
            Application.Idle += idle;
            try { return edit(); }
            finally { Application.Idle -= idle; }
        }
    }

    static class ControlTree
    {
        // The first control of type T in the control or among its descendants.
        public static T Find<T>(Control control) where T : Control =>
            control as T ?? control.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
    }

    static class WizardPages
    {
        // Calls a method of a wizard page's script methods, as the page's script does.
        public static void Js(LanviRa.Utils.UI.Controls.WebPage page, string method, params object[] arguments) => page.JavascriptMethodsClass.GetType().GetMethod(method).Invoke(page.JavascriptMethodsClass, arguments);

        // The wizard an HTML wizard's form holds.
        public static LanviRa.Utils.UI.HtmlWizard.Container ContainerOf(Form dialog) => (LanviRa.Utils.UI.HtmlWizard.Container)dialog.GetType().GetField("wizardContainer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
    }
}
