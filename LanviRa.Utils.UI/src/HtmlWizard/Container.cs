using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using LanviRa.Utils.UI.Controls;
using static LanviRa.Utils.Threading;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace LanviRa.Utils.UI.HtmlWizard
{
    /// <summary>
    /// A wizard shown in a browser: the step list (pages and separators), a content frame per step
    /// (tabs) or one shared content frame (menu or icons), and Back, Next, Finish and Cancel. Steps are
    /// numbered from 1; the wizard starts when the browser's form is first shown.
    /// </summary>
    public class Container : WebPage
    {
        public const string ContentFrameName = "content";

        private readonly List<IItem> m_items = new List<IItem>();
        private readonly HashSet<Page> m_loadedPages = new HashSet<Page>();
        private readonly BaseHtmlContainer m_html;
        private readonly bool m_tabs;
        private int m_currentPage = 1;

        public readonly string MenuTitle;

        /// <summary>
        /// tabs lays the steps out as tabs, each with its own frame; otherwise icons lays them out as
        /// an icon bar, and neither as a menu, both sharing one content frame.
        /// </summary>
        public Container(string menuTitle, WebBrowser browser, bool tabs, bool icons)
            : base(new JavascriptMethods())
        {
            MenuTitle = menuTitle;
            m_tabs = tabs;
            if (tabs)
                m_html = new ContainerTabs(this);
            else if (icons)
                m_html = new ContainerIcons(this);
            else
                m_html = new ContainerHtml(this);
            Browser = browser;
            Form form = Browser.Control.FindForm();
            if (form != null)
                form.Shown += Form_Shown;
        }

        public override string Html => m_html.Html;

        /// <summary>
        /// The pages and separators, in order. AddPage appends pages; separators are added here.
        /// </summary>
        public List<IItem> Items => m_items;

        public List<Page> Pages => m_items.OfType<Page>().ToList();

        /// <summary>
        /// Values outside 1..Pages.Count become 1.
        /// </summary>
        public int CurrentPage
        {
            get { return m_currentPage; }
            set { m_currentPage = value < 1 || value > Pages.Count ? 1 : value; }
        }

        public void AddPage(Page page)
        {
            page.Container = this;
            m_items.Add(page);
        }

        public virtual void OnClose()
        {
        }

        public virtual void OnCancel()
        {
        }

        public bool CurrentPageIsValid()
        {
            return Pages[CurrentPage - 1].IsValid();
        }

        /// <summary>
        /// The frame the page is shown in: its own frame in the tabs layout, else the shared one.
        /// </summary>
        public IFrame ContentPage(Page page)
        {
            string frameName = m_tabs ? page.CustomFrame() : null;
            return Browser.GetFrame(frameName ?? ContentFrameName);
        }

        /// <summary>
        /// Called by a page when its validity changed, to enable or disable moving on.
        /// </summary>
        public void ValidationChanged()
        {
            ((JavascriptMethods)JavascriptMethodsClass).FixNavigationButtons();
        }

        public void SetCurrentPage(int pageNo)
        {
            ((JavascriptMethods)JavascriptMethodsClass).SetCurrentPage(pageNo);
        }

        private void Form_Shown(object sender, EventArgs e)
        {
            ((Form)sender).Shown -= Form_Shown;
            Browser.LoadingStateChanged += InitializationHandler;
            Browser.SetHtml(Html);
        }

        private void InitializationHandler(object sender, EventArgs e)
        {
            Browser.LoadingStateChanged -= InitializationHandler;
            SetCurrentPage(CurrentPage);
        }

        private class JavascriptMethods : IJavascriptMethods
        {
            private Container Container;
            private readonly SafeFlag IsExecuting = new SafeFlag(false);
            private readonly SafeFlag ProcessingPageLoaded = new SafeFlag(false);

            public string JsNamespace => "dsc";

            public WebPage Parent
            {
                get { return Container; }
                set { Container = (Container)value; }
            }

            private WebBrowser Browser => Container.Browser;

            private List<Page> Pages => Container.Pages;

            public void WizardPageClicked(string identifier)
            {
                // An unknown identifier gives page 0, which GotoPageNo ignores.
                GotoPageNo(Pages.FindIndex(x => x.Identifier == identifier) + 1);
            }

            public void NavigationButtonClick(string buttonName)
            {
                switch (buttonName)
                {
                    case "candel":
                        Container.OnCancel();
                        Browser.Control.FindForm().DialogResult = DialogResult.Cancel;
                        break;
                    case "finish":
                        {
                            if (!Container.CurrentPageIsValid() || !Pages[Container.CurrentPage - 1].AllowFinishWizard())
                                return;
                            // The pages between the current one and the last are asked whether they
                            // may be skipped; one that refuses is shown instead of closing.
                            int pageNo = Pages.Count;
                            if (SkipPages(ref pageNo))
                            {
                                Container.OnClose();
                                Browser.Control.FindForm().DialogResult = DialogResult.OK;
                                return;
                            }
                            SetCurrentPage(pageNo);
                            break;
                        }
                    case "next":
                        if (Container.CurrentPageIsValid())
                            Move(Container.CurrentPage, +1);
                        break;
                    case "back":
                        Move(Container.CurrentPage, -1);
                        break;
                }
            }

            /// <summary>
            /// Goes to the nearest page in the direction that applies; stays when there is none.
            /// </summary>
            private void Move(int pageNo, int step)
            {
                for (pageNo += step; pageNo >= 1 && pageNo <= Pages.Count; pageNo += step)
                {
                    if (Pages[pageNo - 1].Applies)
                    {
                        GotoPageNo(pageNo);
                        return;
                    }
                }
            }

            private void GotoPageNo(int pageNo)
            {
                if (pageNo < 1 || pageNo > Pages.Count || pageNo == Container.CurrentPage)
                    return;
                // Moving forward needs a valid current page.
                if (pageNo > Container.CurrentPage && !Container.CurrentPageIsValid())
                    return;
                SetCurrentPage(pageNo);
            }

            /// <summary>
            /// Asks each page strictly between the current page and pageNo whether it may be skipped.
            /// At the first that refuses, pageNo becomes that page and false is returned.
            /// </summary>
            private bool SkipPages(ref int pageNo)
            {
                for (int i = Container.CurrentPage + 1; i < pageNo; i++)
                {
                    if (!Pages[i - 1].OnSkipped())
                    {
                        pageNo = i;
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Shows a page: its html is built and loaded into its frame (in the tabs layout only the
            /// first time, unless the page asks to be reloaded), and OnActivate runs once it has loaded.
            /// Calls made while a page is loading are ignored.
            /// </summary>
            public void SetCurrentPage(int pageNo)
            {
                if (IsExecuting.Value)
                    return;

                SkipPages(ref pageNo);
                Container.CurrentPage = pageNo;
                Page page = Pages[Container.CurrentPage - 1];
                IFrame frame = Container.ContentPage(page);

                if (Container.m_html.GoToContainerNextStepBeforeGetHtml())
                    FixNavigationButtons();

                if (Container.m_html.LoadPageOnlyOnce() && Container.m_loadedPages.Contains(page) && !page.ForceReload())
                {
                    page.OnActivate();
                }
                else
                {
                    IsExecuting.Value = true;
                    Browser.LoadingStateChanged += PageLoaded;
                    string html = null;
                    if (page.Applies)
                    {
                        if (page.SlowLoadingPage && frame != null)
                        {
                            // The processing page's own load is not the page's.
                            ProcessingPageLoaded.Value = true;
                            frame.LoadUrl(StaticPages.Processing);
                        }
                        html = page.Html;
                    }
                    Container.m_loadedPages.Add(page);
                    if (html == null)
                        frame?.LoadUrl("about:blank");
                    else
                        page.SetHtml(html, frame);
                }

                if (!Container.m_html.GoToContainerNextStepBeforeGetHtml())
                    FixNavigationButtons();
            }

            private void PageLoaded(object sender, EventArgs e)
            {
                if (ProcessingPageLoaded.Value)
                {
                    ProcessingPageLoaded.Value = false;
                    return;
                }
                Browser.LoadingStateChanged -= PageLoaded;
                Pages[Container.CurrentPage - 1].OnActivate();
                IsExecuting.Value = false;
            }

            /// <summary>
            /// Back needs a previous page; Next a following page and a valid current page; Finish a
            /// current page that is valid and allows finishing. In the tabs layout the other pages' tabs
            /// follow the current page's validity. The step list then shows the current page.
            /// </summary>
            public void FixNavigationButtons()
            {
                int current = Container.CurrentPage;
                bool valid = Container.CurrentPageIsValid();
                Browser.SetEnabled("back", current > 1);
                Browser.SetEnabled("next", current < Pages.Count && valid);
                Browser.SetEnabled("finish", valid && Pages[current - 1].AllowFinishWizard());
                if (Container.m_tabs)
                {
                    foreach (Page page in Pages.Skip(1))
                        Browser.SetEnabled(page.Identifier, valid);
                }
                Browser.SetFieldValue(ContainerTabs.WizardOptionsCtlId, JavascriptHelpers.DelimitString(Pages[current - 1].Identifier));
            }
        }
    }
}
