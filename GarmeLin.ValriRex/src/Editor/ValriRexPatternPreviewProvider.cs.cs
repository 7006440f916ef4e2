/*
 * Supplies a pattern preview with the objects it draws from: a theme, the transaction that owns
 * the pattern instance, the instance and its element, and a list of control names to hide. Each
 * lookup starts from the element held in m_element. Where settings are needed, a ValriRexInstance
 * is loaded from that element's pattern instance. Building the object for the element rewrites the
 * parent transaction's variables and web form from the instance before handing that transaction
 * back. The template path and DKT text are left null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

namespace GarmeLin.ValriRex.Editor
{
    public class ValriRexPatternPreviewProvider : PatternPreviewProvider
    {
        /// <summary>
        /// Relays an instance change to InstanceChanged and does not use the sender or the event
        /// data.
        /// </summary>
        private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
        {
            InstanceChanged();
        }

        /// <summary>
        /// Resolves the theme in two steps: first the instance's own Theme, then a theme reference
        /// read from the general settings of the instance's model. When neither step yields an
        /// object, null is returned.
        /// </summary>
        protected override Jalnora.Architecture.Common.Objects.KBObject GetStyleObject()
        {
            ValriRexInstance instance = ValriRexInstance.Load(m_element.Instance as PatternInstance);
            KBObject themeObject = instance.Theme;

            if (themeObject == null)
            {
                K2BGeneralSettings k2BGeneralSettings = K2BGeneralSettings.GetK2BGeneralSettings(instance.Model);
                // Responsive generation reads the responsive web theme property. Otherwise the
                // property named "Theme" is read.
                string themePropertyName = instance.IsGeneratingResponsive ? PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : "Theme";
                KBObjectReference themeReference = k2BGeneralSettings.GetPropertyValue<KBObjectReference>(themePropertyName);
                if (themeReference != null)
                    themeObject = themeReference.GetKBObject(instance.Model);
            }

            return themeObject;
        }

        /// <summary>
        /// Changes the parent transaction in place and returns that same parent object. Variables
        /// are updated first and then the web form, each in responsive or non-responsive form
        /// according to the instance flag. If the parent is not a Transaction, the as cast passes
        /// null to both updaters.
        /// </summary>
        protected override Jalnora.Architecture.Common.Objects.KBObject GetObjectForElement()
        {
            {
                ValriRexInstance instance = ValriRexInstance.Load(m_element.Instance as PatternInstance);

                ValriRexTransactionUpdater.UpdateVariables(instance, m_element.Instance.Parent as Transaction, instance.IsGeneratingResponsive);

                ValriRexTransactionUpdater.UpdateWebForm(instance, instance.Settings, m_element.Instance.Parent as Transaction, instance.IsGeneratingResponsive);
            }

            return m_element.Instance.Parent;
        }

        /// <summary>
        /// Returns the stored instance key unchanged.
        /// </summary>
        public override EntityKey GetObjectKey()
        {
            return m_instanceKey;
        }

        public override Guid GetPatternGuid()
        {
            return Constants.ValriRexGUID;
        }

        public override PatternInstance GetPatternInstance()
        {
            return m_element.Instance as PatternInstance;
        }

        /// <summary>
        /// No templates path is supplied, and the two DKT methods below likewise supply no text.
        /// </summary>
        public override string GetTemplatesPath()
        {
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

        protected override List<string> GetInvisibleControlNames()
        {
            // Each hidden field yields two names: the bare control name and its container, so both
            // the control and the table cell wrapping it get hidden. For an attribute named
            // CustomerId that is "CustomerId" and "LanviRaTable_AttributeContainerCustomerId".
            var attributeIds = from attribute in m_element.SelectElements("//attribute")
                               where !attribute.Attributes.GetPropertyValue<bool>("visible")
                               from attributeName in new[] { attribute.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute").Name,
                                                             "LanviRaTable_AttributeContainer" + attribute.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute").Name,}
                               select attributeName;

            // Variable controls carry an "&" prefix, but their container name uses the bare
            // variable name, e.g. "&Total" and "LanviRaTable_VariableContainerTotal".
            var variableIds = from attribute in m_element.SelectElements("//variable")
                              where !attribute.Attributes.GetPropertyValue<bool>("visible")
                              from attributeName in new[] { "&" + attribute.Attributes.GetPropertyValue<string>("name"),
                                                            "LanviRaTable_VariableContainer" + attribute.Attributes.GetPropertyValue<string>("name"),}
                              select attributeName;

            // Business component variables follow the variable scheme: the control name takes an
            // "&" prefix, and the container name is LanviRaTable_BCVarContainer followed by the
            // bare name.
            var bcVariableIds = from attribute in m_element.SelectElements("//bcVariable")
                                where !attribute.Attributes.GetPropertyValue<bool>("visible")
                                from attributeName in new[] { "&" + attribute.Attributes.GetPropertyValue<string>("name"),
                                                              "LanviRaTable_BCVarContainer" + attribute.Attributes.GetPropertyValue<string>("name")}
                                select attributeName;

            // Union drops duplicate names, so a name produced by more than one element kind
            // appears only once in the list.
            return attributeIds.Union(variableIds).Union(bcVariableIds).ToList();
        }
    }
}
