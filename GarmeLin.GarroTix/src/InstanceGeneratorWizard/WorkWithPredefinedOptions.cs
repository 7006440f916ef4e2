/*
 * Two wizard controllers, one for work-with options and one for entity-manager options, each hand
 * their work to the shared option generator. One call lists the predefined options for the
 * controller's model, another records the user's choice on the pattern result, and ApplyOption
 * applies a chosen option code to a pattern instance. The two classes differ only in which
 * generator methods and which result field they use.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;

using Artech.Packages.Patterns.Common;
using Artech.Common.Properties;
using Artech.Artify.Patterns.Extensions.Util;
using GarmeLin.K2B.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using GarmeLin.K2B.Common.Properties;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public class WorkWithPredefinedOptionsController : PredefinedOptionsController
    { 
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata()
        {
            return K2BESPredefinedOptionGenerator.OptionGenerator.GetWorkWithPredefinedOptionsFromMetadata(m_Model);
        }

        /// <summary>
        /// The result must be a PatternResult, because the as-cast yields null for any other type
        /// and the assignment then throws a NullReferenceException.
        /// </summary>
        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PatternResult).SelectedWorkWithOption = selectedOption;
        }

        /// <summary>
        /// Returns the same fixed HTML heading whatever the model or selection.
        /// </summary>
        public override string GetPreviewHtml()
        {
            
            return "<h1> Hola amigos </h1>";
        }
        /// <summary>
        /// This is not an override, so it can be called only through this concrete type and not
        /// through the base controller.
        /// </summary>
        public void ApplyOption(string optionCode, PatternInstance instance)
        {
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyWorkWithPredefinedOption(optionCode, instance);
        }
    }





    public class EntityManagerPredefinedOptionsController : PredefinedOptionsController
    {
        public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata()
        {
            return K2BESPredefinedOptionGenerator.OptionGenerator.GetEntityManagerPredefinedOptionsFromMetadata(m_Model);
        }

        /// <summary>
        /// The same PatternResult precondition holds here, but the choice is stored in the
        /// entity-manager field.
        /// </summary>
        public override void SetSelectedOption(Result result, string selectedOption)
        {
            (result as PatternResult).SelectedEntityManagerOption = selectedOption;
        }

        public override string GetPreviewHtml()
        {

            return "<h1> Hola amigos </h1>";
        }
        public void ApplyOption(string optionCode, PatternInstance instance)
        {
            K2BESPredefinedOptionGenerator.OptionGenerator.ApplyEntityManagerPredefinedOption(optionCode, instance);
        }
    }




}
