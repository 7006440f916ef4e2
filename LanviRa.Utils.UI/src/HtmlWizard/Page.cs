using System;
using CefSharp;
using LanviRa.Utils.UI.Controls;

namespace LanviRa.Utils.UI.HtmlWizard
{
    /// <summary>
    /// A step of a wizard Container. Its field helpers act on the frame the container shows it in.
    /// </summary>
    public abstract class Page : WebPage, IItem
    {
        private readonly string m_identifier = Guid.NewGuid().ToString();
        private Container m_container;

        public Page(IJavascriptMethods javascriptMethodsClass)
            : base(javascriptMethodsClass)
        {
        }

        public abstract string Description { get; }

        public virtual string Identifier => m_identifier;

        public virtual string SelectedIconName => null;

        public virtual string UnselectedIconName => null;

        /// <summary>
        /// A step that does not apply is passed over by Next and Back.
        /// </summary>
        public virtual bool Applies => true;

        /// <summary>
        /// Called once the step's page has loaded.
        /// </summary>
        public virtual void OnActivate()
        {
        }

        /// <summary>
        /// Asked when a jump passes over this step; false stops the jump here.
        /// </summary>
        public virtual bool OnSkipped()
        {
            return true;
        }

        /// <summary>
        /// While the current step is not valid, the wizard cannot move forward or finish.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }

        public virtual bool AllowFinishWizard()
        {
            return IsValid();
        }

        /// <summary>
        /// Name of the step's own frame in a layout that gives each step one; null for none.
        /// </summary>
        public virtual string CustomFrame()
        {
            return null;
        }

        /// <summary>
        /// True to build the step's page again each time it is shown, where it would be kept.
        /// </summary>
        public virtual bool ForceReload()
        {
            return false;
        }

        public virtual string PreviewFrameName => "preview";

        public IFrame PreviewFrame => Browser.GetFrame(PreviewFrameName);

        /// <summary>
        /// Setting the container gives the page the container's browser.
        /// </summary>
        public Container Container
        {
            get { return m_container; }
            set
            {
                m_container = value;
                Browser = m_container.Browser;
            }
        }

        public override IFrame ContentFrame => Container.ContentPage(this);

        public virtual void SetHtml(string html, IFrame frame)
        {
            Browser.SetHtml(html, frame);
        }
    }
}
