using Jalnora.Genexus.Common.Interfaces;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.Packages.Common.UI.HtmlWizard
{
    /// <summary>
    /// Wizard pages are numbered from 1. CurrentPage is that number and Pages[CurrentPage - 1] is
    /// the page shown.
    /// </summary>
    public class Container : PageBase
    {
        private int m_currentPage;
        private List<Page> m_pages;
        private WizardHtml m_wizardHtml;

        public readonly string MenuTitle;

        public override string JsNamespace
        {
            get
            {
                return "dsc";
            }
        }

        public override string Html
        {
            get
            {
                return m_wizardHtml.Html;
            }
        }

        public IFrame ContentFrame
        {
            get
            {
                return Browser.GetFrame("content");
            }
        }

        public int CurrentPage
        {
            get
            {
                return m_currentPage;
            }

            set
            {
                m_currentPage = value;
                // A value below 1 becomes 1, and so does a value above Pages.Count, so it wraps to
                // the first page. With 5 pages, setting 7 gives 1.
                if (m_currentPage < 1)
                    m_currentPage = 1;
                else
                    if (m_currentPage > Pages.Count)
                    m_currentPage = 1;
            }
        }

        public virtual void OnClose()
        {
        }

        public virtual void OnCancel()
        {
        }

        public List<Page> Pages
        {
            get
            {
                if (m_pages == null)
                {
                    m_pages = new List<Page>();
                }
                return m_pages;
            }
            private set
            {
                m_pages = value;
            }
        }

        private void Control_Shown(object sender, EventArgs e)
        {
            // Detaches itself so the wizard HTML is set only on the first Shown event.
            Browser.Control.FindForm().Shown -= Control_Shown;
            // Subscribed before SetHtml so the first load completion is caught.
            Browser.LoadingStateChanged += InitializationHandler;
            Browser.SetHtml(Html);
        }

        private void InitializationHandler(object sender, EventArgs e)
        {
            // Runs only once. It shows the stored CurrentPage after the wizard shell has loaded.
            Browser.LoadingStateChanged -= InitializationHandler;
            ((JavascriptMethods)JavascriptMethodsClass).SetCurrentPage(CurrentPage);
        }

        public void AddPage(Page step)
        {
            // Sets the back-reference that the page uses to reach this wizard.
            step.Container = this;
            Pages.Add(step);
        }

        public void AddPages(IEnumerable<Page> steps)
        {
            foreach (Page s in steps)
                AddPage(s);
        }

        private class JavascriptMethods : PageBase.IJavascriptMethods
        {
            private Container Container;
            private LanviRa.Utils.UI.Controls.WebBrowser Browser
            {
                get
                {
                    return Container.Browser;
                }
            }

            private List<Page> Pages
            {
                get
                {
                    return Container.Pages;
                }
            }

            private int CurrentPage
            {
                get
                {
                    return Container.CurrentPage;
                }

                set
                {
                    Container.CurrentPage = value;
                }
            }

            public PageBase Parent
            {
                set
                {
                    Container = (Container)value;
                }
            }

            SafeFlag ProcessingPageLoaded;
            SafeFlag IsExecuting;


            private Form ContainingForm
            {
                get
                {
                    return Browser.Control.FindForm();
                }
            }

            public void WizardPageClicked(string identifier)
            {
                // An unknown identifier gives index -1, that is page 0, which GotoPageNo ignores.
                GotoPageNo(Pages.FindIndex(x => x.Identifier == identifier) + 1);
            }

            public void MoveNext(int pageNo)
            {
                while (true)
                {
                    // Stops at the last page. If no later page applies, the current page stays.
                    if (pageNo >= Pages.Count)
                        return;

                    pageNo++;

                    if (Pages[pageNo - 1].Applies)
                    {
                        GotoPageNo(pageNo);
                        return;
                    }
                }
            }

            public void MoveBack(int pageNo)
            {
                while (true)
                {
                    // Stops at page 1. If no earlier page applies, the current page stays.
                    if (pageNo <= 1)
                        return;

                    pageNo--;

                    if (Pages[pageNo - 1].Applies)
                    {
                        GotoPageNo(pageNo);
                        return;
                    }
                }
            }


            public void GotoPageNo(int pageNo)
            {
                if (pageNo < 1 || pageNo > Pages.Count)
                    return;

                // Choosing the page already shown does not reload it.
                if (pageNo != CurrentPage)
                    SetCurrentPage(pageNo);
            }


            public void SetCurrentPage(int pageNo)
            {
                // Re-entry is ignored until PageLoaded clears this flag after the new content has
                // finished loading.
                if (IsExecuting.Value)
                    return;

                string html;

                SkipPages(ref pageNo);
                CurrentPage = pageNo;
                IsExecuting.Value = true;
                // Subscribed before any load starts, so the load event raised by the content below
                // is not missed.
                Browser.LoadingStateChanged += PageLoaded;

                if (Pages[CurrentPage - 1].Applies)
                {
                    if (Pages[CurrentPage - 1].SlowLoadingPage)
                    {
                        // The Processing placeholder raises its own load event. PageLoaded
                        // swallows that one event and waits for the real content.
                        ProcessingPageLoaded.Value = true;
                        if (Container.ContentFrame != null)
                            Container.ContentFrame.LoadUrl(PageBase.StaticPages.Processing);
                        // The HTML is built on a pool thread, but .Result blocks this caller until
                        // it is ready.
                        html = Task<string>.Factory.StartNew(ck).Result;
                    }
                    else
                    {
                        html = (string)Pages[CurrentPage - 1].Html;
                    }
                }
                else
                {
                    // A page that does not apply gets the placeholder and then a blank frame, and
                    // it is still activated in PageLoaded.
                    ProcessingPageLoaded.Value = true;
                    if (Container.ContentFrame != null)
                        Container.ContentFrame.LoadUrl(PageBase.StaticPages.Processing);
                    html = null;
                }

                {
                    if (html == null)
                    {
                        if (Container.ContentFrame != null)
                            Container.ContentFrame.LoadUrl("about:blank");
                    }
                    else
                    {
                        Browser.SetHtml(html, Container.ContentFrame);
                    }
                }
                FixNavigationButtons();
            }

            private string ck()
            {
                return (string)Pages[CurrentPage - 1].Html;
            }

            /// <summary>
            /// Asks each page strictly between the current page and pageNo to agree to be skipped
            /// through OnSkipped. If all agree, it returns true and pageNo is unchanged. At the
            /// first page that refuses, pageNo becomes that page and it returns false. With current
            /// 2 and target 5, pages 3 and 4 are asked; if page 4 refuses, pageNo becomes 4.
            /// </summary>
            private bool SkipPages(ref int pageNo)
            {
                int i = CurrentPage + 1;
                while (true)
                {
                    if (i >= pageNo)
                        return true;

                    if (Pages[i - 1].OnSkipped())
                        i++;
                    else
                        break;
                }
                pageNo = i;
                return false;
            }

            private void PageLoaded(object sender, EventArgs e)
            {
                if (ProcessingPageLoaded.Value)
                {
                    ProcessingPageLoaded.Value = false;
                    return;
                }

                // Unsubscribes first, so OnActivate runs once per page change.
                Browser.LoadingStateChanged -= PageLoaded;

                Pages[CurrentPage - 1].OnActivate();

                IsExecuting.Value = false;
            }

            public void NavigationButtonClick(string buttonName)
            {
                switch (buttonName)
                {
                    case "candel":
                        Container.OnCancel();
                        ContainingForm.DialogResult = DialogResult.Cancel;
                        break;
                    case "finish":
                        {
                            // The last page itself is never asked to be skipped. Only the pages
                            // after the current one and before the last are.
                            int pageNo = Pages.Count;
                            if (SkipPages(ref pageNo))
                            {
                                Container.OnClose();
                                ContainingForm.DialogResult = DialogResult.OK;
                                return;
                            }
                            // A page that refused to be skipped is shown instead of closing the
                            // dialog.
                            SetCurrentPage(pageNo);
                            break;
                        }
                    case "next":
                        MoveNext(CurrentPage);
                        return;
                    case "back":
                        MoveBack(CurrentPage);
                        return;
                }
            }

            public void FixNavigationButtons()
            {
                Browser.SetEnabled("back", CurrentPage > 1);
                Browser.SetEnabled("next", CurrentPage < Pages.Count);
                // CurrentPage must already be in range here, or the index fails.
                Browser.SetFieldValue("WizardOptions", JavascriptHelpers.DelimitString(Pages[CurrentPage - 1].Identifier));
            }

            public JavascriptMethods()
            {
                IsExecuting = new SafeFlag(false);
                ProcessingPageLoaded = new SafeFlag(false);
            }
        }
    }
}
