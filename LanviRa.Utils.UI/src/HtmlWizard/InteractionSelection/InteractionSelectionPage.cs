/*
 * Lets the user pick an interaction type and a base knowledge-base object on one wizard step,
 * storing both choices in a shared Result object. The HTML is built once from a template, and a
 * nested JavaScript bridge takes calls from the page script: choosing an interaction, opening an
 * object-picker dialog, or clicking a predefined option. Each call updates the Result, rewrites
 * label, button and icon values in the rendered page, and tells the container when page validity
 * changes. The step is valid only when both choices are set and the object's type is one the
 * controller supports for the current Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.UI.Dialogs;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.PredefinedOptionsWizard;

namespace LanviRa.Utils.UI.HtmlWizard.InteractionSelection
{
    public class InteractionSelectionPage : Page
    {
        /// <summary>
        /// Rendered page markup, built on the first read of Html and reused after that.
        /// </summary>
        string m_html;
        string m_stepDescription;
        /// <summary>
        /// Shared with the caller, which passes it in. The page changes only its BaseObject and
        /// Interaction and never replaces the object itself.
        /// </summary>
        Result m_Result;
        private PredefinedOptions.PredefinedOptionsController _controller;
        private IEnumerable<PredefinedOptions.WizardPredefinedOption> m_interactionsToShow;

        public override string Description
        {
            get { return m_stepDescription; }
        }

        public override string CustomFrame()
        {
            return "InteractionSelection";
        }

        public override string Html
        {
            get
            {
                if (m_html == null)
                    m_html = new InteractionSelectionPageHtml(this).TransformText();

                return m_html;
            }
        }

        public InteractionSelectionPage(string description, IEnumerable<PredefinedOptions.WizardPredefinedOption> interactionsToShow, PredefinedOptions.PredefinedOptionsController predefinedOptionsController, Result result)
            : base(new JavascriptMethods())
        {
            m_stepDescription = description;
            m_interactionsToShow = interactionsToShow;
            m_Result = result;
            _controller = predefinedOptionsController;
        }

        public IEnumerable<PredefinedOptions.WizardPredefinedOption> InteractionsToShow()
        {
            return m_interactionsToShow;
        }

        public IEnumerable<Guid> GetSupportedBaseObjects()
        {
            return _controller.GetSupportedBaseObjects(m_Result);
        }


        public void SetSelectedObject(KBObject baseObject)
        {
            m_Result.BaseObject = baseObject;
        }

        public void SetInteraction(InteractionType interationType)
        {
            m_Result.Interaction = interationType;
        }

        /// <summary>
        /// Returns true while either choice is still missing, so it rejects only a complete pair
        /// whose object type is not in the controller's supported list for that Result. IsValid and
        /// SelectInteraction both rely on this.
        /// </summary>
        public bool IsObjectTypeValid()
        {
            if (m_Result.BaseObject != null)
            {
                if (m_Result.Interaction != InteractionType.NoneSelected)
                {
                    return _controller.GetSupportedBaseObjects(m_Result).Any(baseObjectType => m_Result.BaseObject.Type == baseObjectType);
                }
            }

            return true;
        }

        /// <summary>
        /// Checks run in order: missing object, then missing interaction, then type compatibility.
        /// </summary>
        public override bool IsValid()
        {
            if (m_Result.BaseObject == null)
                return false;

            if (m_Result.Interaction == InteractionType.NoneSelected)
                return false;

            return IsObjectTypeValid();
        }

        public override bool AllowFinishWizard()
        {
            // This step can never finish the wizard directly.
            return false;
        }

        public override void OnActivate()
        {
            base.OnActivate();
        }


        #region JavscriptMethods class

        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            private object Page;
            public string JsNamespace { get { return "InteractionSelection_Page"; } }
            /// <summary>
            /// The setter casts to InteractionSelectionPage, so assigning any other WebPage throws
            /// InvalidCastException.
            /// </summary>
            public WebPage Parent { get { return (WebPage)Page; } set { Page = (InteractionSelectionPage)value; } }


            public void SelectBaseObjectFromKB(int interactionName)
            {
                // Validity is captured before the dialog runs so it can be compared afterwards;
                // the container is notified only when validity flips.
                var currentState = ((Page)Page).IsValid();

                // The dialog is queued on the UI environment and runs later, so this call returns
                // to the script at once.
                Artech.Architecture.UI.Framework.Services.UIServices.Environment.BeginInvoke(
                    new Action(() =>
                    {
                        SelectObjectDialog selectBaseObject = new Artech.Core.UI.Dialogs.SelectObjectDialog();
                        SelectObjectOptions selectObjectOptions = new SelectObjectOptions();
                        (((InteractionSelectionPage)Page).GetSupportedBaseObjects().ToList()).ForEach(supportedObtClass =>
                        {
                            // The picker offers only the types the controller supports for the
                            // current Result, so the list depends on the interaction already
                            // chosen.
                            selectObjectOptions.ObjectTypes.Add(Artech.Architecture.Common.Descriptors.KBObjectDescriptor.Get(supportedObtClass));
                        });
                        selectObjectOptions.MultipleSelection = false;
                        selectBaseObject.CreateDialog(selectObjectOptions);


                        if (selectBaseObject.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Canceling the dialog or confirming with no selection leaves the
                            // Result and page unchanged.
                            if (selectBaseObject.SelectedObject != null)
                            {
                                ((InteractionSelectionPage)Page).SetSelectedObject(selectBaseObject.SelectedObject);

                                // The interaction number is used as a suffix for the element ids
                                // of that interaction's block.
                                ChangeBaseObject(interactionName);

                                if (currentState != ((Page)Page).IsValid())
                                {
                                    ((Page)Page).Container.ValidationChanged();
                                }
                            }
                        }
                    }
                    ));
            }


            public void ChangeBaseObject(int interactionName)
            {
                #region change icon
                // For interaction 2 the ids are "SelectedObjectName2" and
                // "SelectBaseObjectButton2". With an object set, they show its qualified name, the
                // "Change Base Object" caption and a type icon; without one, the name is blanked
                // and the caption resets.
                if (((InteractionSelectionPage)Page).m_Result.BaseObject != null)
                {
                    ((LanviRa.Utils.UI.Controls.WebPage)Page).SetText(string.Format("SelectedObjectName{0}", interactionName), ((InteractionSelectionPage)Page).m_Result.BaseObject.QualifiedNameString, ((Page)Page).Container.ContentPage((Page)Page));
                    ((LanviRa.Utils.UI.Controls.WebPage)Page).SetText(string.Format("SelectBaseObjectButton{0}", interactionName), "Change Base Object", ((Page)Page).Container.ContentPage((Page)Page));

                    var icon = GetIconValueForObjectType();

                    ((LanviRa.Utils.UI.Controls.WebPage)Page).SetFieldPropertyValue(string.Format("SelectedObjectName{0}", interactionName), "icon", icon, ((Page)Page).Container.ContentPage((Page)Page));
                }
                else
                {
                    ((LanviRa.Utils.UI.Controls.WebPage)Page).SetText(string.Format("SelectedObjectName{0}", interactionName), "", ((Page)Page).Container.ContentPage((Page)Page));
                    ((LanviRa.Utils.UI.Controls.WebPage)Page).SetText(string.Format("SelectBaseObjectButton{0}", interactionName), "Select Base Object", ((Page)Page).Container.ContentPage((Page)Page));
                }
                #endregion
            }

            /// <summary>
            /// Expects BaseObject to be non-null; ChangeBaseObject calls it only in that case.
            /// Object types other than the three checked give an empty string.
            /// </summary>
            public string GetIconValueForObjectType()
            {
                var baseObject = ((InteractionSelectionPage)Page).m_Result.BaseObject;
                var prefix = "objects/";
                if (baseObject.Type == Artech.Genexus.Common.ObjClass.DataProvider)
                    return prefix + "data-provider";
                else
                    if (baseObject.Type == Artech.Genexus.Common.ObjClass.Transaction)
                    return prefix + "transaction";
                else
                    if (baseObject.Type == Artech.Genexus.Common.ObjClass.SDT)
                    return prefix + "structured-data-type";
                return "";
            }

            public void SelectInteraction(int interactionName)
            {

                var currentState = ((Page)Page).IsValid();

                // Values of zero or below are ignored. Any positive value is cast directly to
                // InteractionType.
                if (interactionName > 0)
                {
                    ((InteractionSelectionPage)Page).SetInteraction((InteractionType)interactionName);

                    // A previously chosen object whose type the new interaction does not support
                    // is cleared. ChangeBaseObject then blanks its name and restores the "Select
                    // Base Object" caption.
                    if (!((InteractionSelectionPage)Page).IsObjectTypeValid())
                        ((InteractionSelectionPage)Page).SetSelectedObject(null);

                    ChangeBaseObject(interactionName);
                }

                // Runs even when the input was ignored; validity is then unchanged, so no
                // notification is sent.
                if (currentState != ((Page)Page).IsValid())
                {
                    ((Page)Page).Container.ValidationChanged();
                }
            }

            public void ClickPredefinedOption(int predefinedOptionNumber)
            {
                // Option numbers are 1-based: with two options, 1 and 2 are accepted, while 0 or 3
                // return without doing anything.
                if (predefinedOptionNumber < 1 || predefinedOptionNumber > ((InteractionSelectionPage)Page).InteractionsToShow().Count())
                    return;

                ChangeSelectedOption(((InteractionSelectionPage)Page).InteractionsToShow().ElementAt(predefinedOptionNumber - 1));
            }

            public void ChangeSelectedOption(PredefinedOptions.WizardPredefinedOption wizardOption)
            {
            }

        }
        #endregion




    }

}
