/*
 * A Windows form that hosts the instance-generator wizard. Each constructor builds the wizard
 * container over a WebBrowser bound to this form, and ApplyOption passes the call on to that
 * container. The developer-tools icon is hidden when the form is opened for a whole instance. When
 * the form is opened for a single element, the icon stays visible, and clicking it opens developer
 * tools on a WebBrowser found in the form's controls.
 */
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.InstanceGeneratorWizard;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using System.Collections.Generic;
using GarmeLin.GarroTix;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.EntityServices.InstanceGeneratorWizard
{
	public partial class InstanceGeneratorWizardForm : System.Windows.Forms.Form, IInstanceGeneratorWizardForm
	{
		InstanceGeneratorWizardContainer wizardContainer;		
		public InstanceGeneratorWizardForm(PatternInstance instance)
		{
			this.InitializeComponent();
			this.wizardContainer = new InstanceGeneratorWizardContainer(new WebBrowser(this), instance);
            DeveloperToolsCtl.Visible = false;
		}

		public InstanceGeneratorWizardForm(PatternInstanceElement patternInstanceElement)
		{
			this.InitializeComponent();
			this.wizardContainer = new InstanceGeneratorWizardContainer(new WebBrowser(this), patternInstanceElement);
		}

		public void ApplyOption()
		{
			this.wizardContainer.ApplyOption();
		}

        WebBrowser m_browser;
        bool m_browserLoaded;
        /// <summary>
        /// The loaded flag is set before the search, so a miss (null) is cached too and the control
        /// tree is walked at most once. The walk is depth-first over a stack. It stops at the first
        /// control whose Tag holds a WebBrowser, which need not be the instance passed to the
        /// container.
        /// </summary>
        WebBrowser Browser
        {
            get
            {
                if (!m_browserLoaded)
                {
                    m_browserLoaded = true;

                    Stack<System.Windows.Forms.Control> controlStack = new Stack<System.Windows.Forms.Control>();
                    controlStack.Push(this.FindForm());
                    while (controlStack.Count > 0)
                    {
                        System.Windows.Forms.Control c = controlStack.Pop();

                        if (c.Tag is WebBrowser)
                        {
                            m_browser = (WebBrowser)c.Tag;
                            break;
                        }

                        foreach (System.Windows.Forms.Control tmpControl in c.Controls)
                            controlStack.Push(tmpControl);
                    }
                }
                return m_browser;
            }
        }

        private void DeveloperToolsCtl_Click(object sender, System.EventArgs e)
        {
            // When no control's Tag holds a WebBrowser, Browser is null and the click does
            // nothing.
            Browser?.OpenDeveloperTools();
        }
    }
}
