/*
 * Abstract base for offering a wizard's predefined layout options: subclasses supply the option
 * metadata, style object, design system family, selection storage and preview HTML, and the base
 * class filters the options against the base object. GetWizardPredefinedOptions takes every option
 * from GetAllPredefinedOptionsFromMetadata, keeps those that ShowPredefinedOption accepts, and
 * maps each one to a WizardPredefinedOption. The base object is inspected only when it is a
 * Transaction; any other object, including null, counts as having four fields, an image and a
 * date.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.PredefinedOptionsWizard;

namespace LanviRa.Utils.UI.HtmlWizard.PredefinedOptions
{
	public abstract class PredefinedOptionsController
    {
        protected KBObject m_BaseObject;
        protected KBModel m_Model;

        /// <summary>
        /// Leaves m_BaseObject null, so every field, image and date check falls back to its
        /// non-Transaction default.
        /// </summary>
        public PredefinedOptionsController(KBModel model)
        {
            m_Model = model;
        }

        public PredefinedOptionsController(KBObject BaseObject, KBModel model)
        {
            m_BaseObject = BaseObject;
            m_Model = model;
        }

        /// <summary>
        /// Subclasses override this to report true; the base class never does.
        /// </summary>
        public virtual bool SlowLoadingOptions { get { return false; } }
        /// <summary>
        /// The allowed base object classes depend on the interaction type; any interaction not
        /// listed here yields an empty sequence.
        /// </summary>
        public IEnumerable<Guid> GetSupportedBaseObjects(Result result)
        {
            if (result.Interaction == InteractionType.List)
            {
                yield return ObjClass.Transaction;
                yield return ObjClass.SDT;
                yield return ObjClass.DataProvider;
            }
            else if (result.Interaction == InteractionType.Detail || result.Interaction == InteractionType.Edit)
            {
                yield return ObjClass.Transaction;
                yield return ObjClass.SDT;
            }
            else if (result.Interaction == InteractionType.Wizard)
            {
                yield return ObjClass.SDT;
            }
            else if (result.Interaction == InteractionType.WorkWith || result.Interaction == InteractionType.EntityManager)
            {
                yield return ObjClass.Transaction;
            }
        }
        public IEnumerable<WizardPredefinedOption> GetWizardPredefinedOptions(Result result)
        {
            // The query is lazy, so it runs each time it is enumerated, re-reading the metadata
            // and calling GetDesignSystemFamily again for every option.
            return GetAllPredefinedOptionsFromMetadata(result)
                .Where(option => ShowPredefinedOption(option))
                .Select(selected => ConvertToWizardPredefinedOption(selected));
        }

        public WizardPredefinedOption ConvertToWizardPredefinedOption(GenericPredefinedOptionMetadata genericPredefinedOption)
        {
            return new WizardPredefinedOption(genericPredefinedOption.Name, genericPredefinedOption.Description, genericPredefinedOption.LongDescription, genericPredefinedOption.PreviewImagePath);
        }

        private bool ShowPredefinedOption(GenericPredefinedOptionMetadata predefinedOption)
        {
            // An option with an empty family matches any design system.
            if (!string.IsNullOrEmpty(predefinedOption.DesignSystemFamily) && predefinedOption.DesignSystemFamily != GetDesignSystemFamily())
                return false;

            int numberOfFields = BaseObjectNumberOfFields();
            // The lower bound is strict: with a threshold of 4 and a base object of 4 fields, the
            // option is hidden; it needs 5 or more.
            if (numberOfFields <= predefinedOption.ShowOnlyIfHasMoreThanXFields)
                return false;

            // Zero means no upper bound; with a limit of 6, a transaction of 7 attributes hides
            // the option, while one of 6 shows it.
            if (predefinedOption.ShowOnlyIfHasLessThanXFields != 0 && numberOfFields > predefinedOption.ShowOnlyIfHasLessThanXFields)
                return false;

            if (predefinedOption.ShowOnlyIfHasImage && !BaseObjectHasImage())
                return false;

            if (predefinedOption.ShowOnlyIfHasDate && !BaseObjectHasDate())
                return false;

            return ShowPredefinedOptionBasedOnDefinition(predefinedOption);
        }

        /// <summary>
        /// Subclass hook that is reached only after every built-in check has passed.
        /// </summary>
        protected virtual bool ShowPredefinedOptionBasedOnDefinition(GenericPredefinedOptionMetadata predefinedOption)
        {
            return true;
        }

        private bool BaseObjectHasDate()
        {
            if (m_BaseObject is Transaction)
                return TransactionHasDate(m_BaseObject as Transaction);
            else
                return true;
        }

        private bool TransactionHasDate(Transaction transaction)
        {
            // Only root-level attributes are checked; either DATE or DATETIME counts as a date.
            return transaction.Structure.Root.Attributes.Any(att => att.Attribute.Type == eDBType.DATE || att.Attribute.Type == eDBType.DATETIME);
        }

        private bool BaseObjectHasImage()
        {
            if (m_BaseObject is Transaction)
                return TransactionHasImage(m_BaseObject as Transaction);
            else
                return true;
        }

        private bool TransactionHasImage(Transaction transaction)
        {
            return transaction.Structure.Root.Attributes.Any(att => att.Attribute.Type == eDBType.IMAGE);
        }

        /// <summary>
        /// Non-Transaction objects report 4 fields, so options demanding more than 4 are hidden for
        /// them.
        /// </summary>
        private int BaseObjectNumberOfFields()
        {
            if (m_BaseObject is Transaction)
                return TransactionNumberOfFields(m_BaseObject as Transaction);
            else
                return 4;
        }

        private int TransactionNumberOfFields(Transaction transaction)
        {
            return transaction.Structure.Root.Attributes.Count();
        }
        public abstract string Namespace();

        public abstract StyleObject GetStyleObject();

        public abstract string GetSelectedOption(Result result);

        public abstract IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result);

        public abstract void SetSelectedOption(Result result, string selectedOption);

        public abstract string GetPreviewHtml(Result result, string selectedOption);

        public abstract string GetDesignSystemFamily();
    }
}
