/*
 * Supplies a pattern preview with what it needs for one pattern instance: the style object, the
 * parent transaction refreshed from the instance, identifying keys and the names of controls to
 * hide. Each call to GetStyleObject or GetObjectForElement reloads the instance from the element's
 * pattern instance. GetObjectForElement also updates the transaction's variables and web form, so
 * calling it changes that transaction. The template path and both DKT getters return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Actions;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Variable;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.Common.ToGx;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Preview;

namespace GarmeLin.ValriRex.Editor
{
    /// <summary>
    /// All element data comes from the m_element field; the object key is m_instanceKey.
    /// </summary>
    public class ValriRexPatternPreviewProvider : PatternPreviewProvider
    {
        /// <summary>
        /// Passes the event on to InstanceChanged, ignoring both the sender and the event
        /// arguments.
        /// </summary>
        private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
        {
            InstanceChanged();
        }

        /// <summary>
        /// Uses the instance's own Theme first and falls back to the general settings only when
        /// that Theme is null.
        /// </summary>
        protected override KBObject GetStyleObject()
        {
            ValriRexInstance instance = ValriRexInstance.Load(m_element.Instance as PatternInstance);
            KBObject obj = instance.Theme;

            if (obj == null)
            {
                K2BGeneralSettings K2BGS = K2BGeneralSettings.GetK2BGeneralSettings(instance.Model);
                // A responsive instance reads the responsive web theme property name; any other
                // instance reads "Theme".
                string propertyName = instance.IsGeneratingResponsive ? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : "Theme";
                // When the settings hold no reference under that name, obj stays null and null is
                // returned.
                if (K2BGS.GetPropertyValue<KBObjectReference>(propertyName) != null)
                {
                    obj = (KBObject)K2BGS.GetPropertyValue<KBObjectReference>(propertyName).GetKBObject(instance.Model);
                }
            }
            return obj;
        }

        protected override KBObject GetObjectForElement()
        {
            ValriRexInstance instance = ValriRexInstance.Load(m_element.Instance as PatternInstance);
            // Updates variables and then the web form on the parent transaction, both using the
            // instance settings and its responsive flag.
            ValriRexTransactionUpdater.UpdateVariables(instance, m_element.Instance.Parent as Transaction, instance.IsGeneratingResponsive);
            ValriRexTransactionUpdater.UpdateWebForm(instance, instance.Settings, m_element.Instance.Parent as Transaction, instance.IsGeneratingResponsive);
            // The same parent object the updaters just changed is returned, so the preview shows
            // the updated transaction.
            return (KBObject)m_element.Instance.Parent;
        }

        public override EntityKey GetObjectKey()
        {
            return m_instanceKey;
        }

        public override Guid GetPatternGuid()
        {
            // Returns a fixed GUID constant, the same for every instance.
            return LanviRa.Utils.Constants.ValriRexGUID;
        }

        public override PatternInstance GetPatternInstance()
        {
            return m_element.Instance as PatternInstance;

        }

        public override string GetTemplatesPath()
        {
            // Returns null instead of a templates path.
            return null;
        }

        public override PatternInstanceElement GetPatternInstanceElement()
        {
            return m_element;
        }

        public override string GetVariablesDKT()
        {
            return null;
        }

        public override string GetWebFormDKT()
        {
            return null;
        }

        /// <summary>
        /// For example, a hidden variable named Total gives "&amp;Total" and
        /// "LanviRaTable_VariableContainerTotal".
        /// </summary>
        protected override List<string> GetInvisibleControlNames()
        {
            // For each attribute, variable or business-component variable whose "visible" property
            // is false, returns two names: the control itself and its LanviRa container.
            // Attributes use their bare name, variables get a leading "&". Union also drops
            // duplicates, so a name listed twice appears once.
            return m_element.SelectElements("//attribute").Where(v => v.Attributes.GetPropertyValue<bool>("visible") == false)
                .SelectMany(v => new string[] { v.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute").Name, "LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute").Name })
                .Union(m_element.SelectElements("//variable").Where(v => v.Attributes.GetPropertyValue<bool>("visible") == false)
                .SelectMany(v => new string[] { "&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_VariableContainer" + v.Attributes.GetPropertyValue<string>("name") }))
                .Union(m_element.SelectElements("//bcVariable").Where(v=> v.Attributes.GetPropertyValue<bool>("visible") == false)
                .SelectMany(v=>new string[]{"&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_BCVarContainer" + v.Attributes.GetPropertyValue<string>("name")})).ToList();
        }
    }
}
