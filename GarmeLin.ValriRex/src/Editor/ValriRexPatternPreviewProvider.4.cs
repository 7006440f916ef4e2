/*
 * Gives the pattern-preview framework what it needs to preview a ValriRex instance. Before the
 * parent transaction is handed back as the preview object, its variables and web form are
 * rewritten from the instance. The style object comes from the instance theme, or else from a
 * theme in the model's general settings. The remaining overrides return the stored element and
 * key, a constant GUID, or null.
 */
using System;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.ValriRex.Editor
{
    /// <summary>
    /// Preview provider for the ValriRex pattern; the previewed object is the instance's parent
    /// transaction, not the pattern instance itself.
    /// </summary>
    public class ValriRexPatternPreviewProvider : PatternPreviewProvider
    {
        /// <summary>
        /// Ignores sender and event data and calls the base InstanceChanged.
        /// </summary>
        private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
        {
            base.InstanceChanged();
        }

        /// <summary>
        /// Uses the instance's own Theme when it is a KBObject. Otherwise it reads a theme
        /// reference from the general settings: the responsive theme property when generating
        /// responsive, or "Theme" otherwise. It returns null when neither source yields an object.
        /// </summary>
        protected override KBObject GetStyleObject()
        {
            ValriRexInstance instance = ValriRexInstance.Load(this.m_element.Instance as PatternInstance);
            KBObject styleObject = instance.Theme as KBObject;
            if (styleObject == null)
            {
                K2BGeneralSettings generalSettings = K2BGeneralSettings.GetK2BGeneralSettings(instance.Model as KBModel);
                string propName;
                if (instance.IsGeneratingResponsive)
                {
                    propName = ResponsiveWebThemeProperty.Instance.Name;
                }
                else
                {
                    propName = "Theme";
                }

                KBObjectReference webThemeReference = generalSettings.GetPropertyValue<KBObjectReference>(propName);
                if (webThemeReference != null)
                {
                    styleObject = webThemeReference.GetKBObject(instance.Model as KBModel);
                }
            }
            return styleObject;
        }

        protected override KBObject GetObjectForElement()
        {
            ValriRexInstance instance = ValriRexInstance.Load(this.m_element.Instance as PatternInstance);
            // Variables are updated before the web form, and both calls use the same responsive
            // flag as the style lookup.
            ValriRexTransactionUpdater.UpdateVariables(instance, this.m_element.Instance.Parent as Transaction, instance.IsGeneratingResponsive);
            ValriRexTransactionUpdater.UpdateWebForm(instance, instance.Settings, this.m_element.Instance.Parent as Transaction, instance.IsGeneratingResponsive);
            // The returned transaction already carries the changes made by the two updates above.
            return this.m_element.Instance.Parent as KBObject;
        }

        public override EntityKey GetObjectKey()
        {
            return this.m_instanceKey;
        }

        public override Guid GetPatternGuid()
        {
            return Constants.ValriRexGUID;
        }

        public override PatternInstance GetPatternInstance()
        {
            return this.m_element.Instance as PatternInstance;
        }

        /// <summary>
        /// Null here and in the two DKT getters means no templates path or DKT text is supplied.
        /// </summary>
        public override string GetTemplatesPath()
        {
            return null;
        }

        public override PatternInstanceElement GetPatternInstanceElement()
        {
            return this.m_element;
        }

        public override string GetVariablesDKT()
        {
            return null;
        }

        public override string GetWebFormDKT()
        {
            return null;
        }
    }
}
