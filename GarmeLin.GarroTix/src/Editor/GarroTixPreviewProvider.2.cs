/*
 * Builds preview data for a pattern instance element. A throwaway pattern instance is made that
 * holds only a clone of the source's transaction element, and the caller's element is then found
 * inside it by path. The instance overrides report the entity services pattern guid and the stored
 * key and element. The style lookup falls back from the instance theme to the general settings.
 * The grid action map and the action group metadata both come from descendant elements whose
 * layout attribute is "InGrid".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Constants;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
    public abstract class GarroTixPreviewProvider : PatternPreviewProvider
    {
        /// <summary>
        /// Gets a dummy instance element ready to be previewed
        /// </summary>        
        public static PatternInstanceElement CreateAndGetDummyInstanceElement(PatternInstance instance, PatternInstanceElement instanceElement)
        {
            // The caller's element path is resolved against the copy, so it must point inside the
            // cloned transaction subtree to be found there.
            PatternInstance patternInstance = CreateDummyPatternInstanceFoPreview(instance);
            PatternInstanceElement previewElement = GetPreviewInstanceElement(patternInstance, instanceElement.Path);
            return previewElement;
        }

        static PatternInstanceElement GetPreviewInstanceElement(object instance, string nodeToFind)
        {
            // The argument must be a PatternInstance; any other object makes the as-cast null, and
            // the member access then throws.
            return (instance as PatternInstance).PatternPart.SelectSingleElement(nodeToFind);
        }

        public static PatternInstance CreateDummyPatternInstanceFoPreview(PatternInstance patternInstance)
        {
            // The copy is always created under the entity services guid, whatever the source's
            // pattern. Its name gets a suffix, so "Customer" becomes "CustomerPreview", and its
            // parent and key are taken from the source's parent.
            PatternInstance instance = new PatternInstance(patternInstance.Model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
            instance.Name = patternInstance.Name + "Preview";
            instance.Parent = patternInstance.Parent;
            instance.KBObjectKey = patternInstance.Parent.Key;

            // Only use TRN for preview purposes
            PatternInstanceElement newEntityServicesElement = instance.PatternPart.RootElement;
            // The clone is created against the new root but is not yet in its tree; the next line
            // attaches it as a child.
            PatternInstanceElement transactionElement = patternInstance.PatternPart.RootElement.SelectSingleElement("transaction").CreateClone(newEntityServicesElement);
            newEntityServicesElement.Children.Add(transactionElement);

            return instance;
        }

        void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
        {
            // Forwards a pattern part change to the base class's InstanceChanged notification.
            this.InstanceChanged();
        }

        public override EntityKey GetObjectKey()
        {
            return m_instanceKey;
        }

        public override Guid GetPatternGuid()
        {
            return Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid;
        }

        public override PatternInstance GetPatternInstance()
        {
            return m_element.Instance as PatternInstance;
        }

        public override PatternInstanceElement GetPatternInstanceElement()
        {
            return m_element;
        }



        protected override KBObject GetStyleObject()
        {
            // The instance's own theme wins; the general settings are read only when it is null.
            GarroTixInstance instance = GarroTixInstance.FastLoad(this.m_element.Instance as PatternInstance);
            KBObject style = instance.Theme;
            if (style == null)
            {
                K2BGeneralSettings k2BGeneralSettings = K2BGeneralSettings.GetK2BGeneralSettings(instance.Model);
                string themePropertyName;
                if (instance.ShouldGenerateResponsive())
                    themePropertyName = ResponsiveWebThemeProperty.Instance.Name;
                else
                    themePropertyName = "Theme";

                // If the settings hold no reference, style stays null, so this method can return
                // null.
                if (k2BGeneralSettings.GetPropertyValue<KBObjectReference>(themePropertyName) != null)
                    style = k2BGeneralSettings.GetPropertyValue<KBObjectReference>(themePropertyName).GetKBObject(instance.Model);
            }
            return style;
        }
    

        protected override string GetGridActionsMap()
        {
            var ret = new
            {
                transformations = new Dictionary<string, string>()
            };

            GarroTixSettings settings = GarroTixSettings.Get(this.m_element.Instance.Model);
            // Quotes are written as \" because each tag is later placed inside a double-quoted
            // value in the returned string.
            ret.transformations["Update"] = "<img class=\\\"Image_Action\\\" title=\\\"" + settings.StandardActions.Update.Caption + "\\\" src=\\\"" + GetImageUrl(settings.StandardActions.Update.Image) + "\\\">"; ;
            ret.transformations["Delete"] = "<img class=\\\"Image_Action\\\" title=\\\"" + settings.StandardActions.Delete.Caption + "\\\" src=\\\"" + GetImageUrl(settings.StandardActions.Delete.Image) + "\\\">"; ;

            // Only descendant actions whose layout is "InGrid" are used. Entries are keyed by
            // name, so an action named "Update" or "Delete" replaces the standard entry, and with
            // duplicate names the last one wins.
            IEnumerator<PatternInstanceElement> actionElementsToAdd = this.m_element.SelectElements(".//action").Where(el => el.Attributes.GetPropertyValue<string>("layout") == "InGrid").GetEnumerator();

            try
            {
                while (actionElementsToAdd.MoveNext())
                {
                    PatternInstanceElement element = actionElementsToAdd.Current;
                    KBObject image;
                    // An action with an image becomes an img tag titled with its caption; an
                    // action without one becomes an anchor showing its name.
                    if ((image = element.Attributes.GetPropertyValue<KBObject>("image")) != null)
                        ret.transformations[element.Attributes.GetPropertyValue<string>("name")] = "<img class=\\\"Image_Action\\\" title=\\\"" + element.Attributes.GetPropertyValue<string>("caption") + "\\\" src=\\\"" + GetImageUrl(image as Jalnora.Genexus.Common.Objects.Image) + "\\\">";
                    else
                        ret.transformations[element.Attributes.GetPropertyValue<string>("name")] = "<a>" + element.Attributes.GetPropertyValue<string>("name") + "</a>";
                }
            }
            finally
            {
                // Disposing in finally gives the same cleanup a foreach loop would.
                actionElementsToAdd.Dispose();
            }

            // Produces text such as [{name:"Update", value:"<img ...>"},{name:"Delete",
            // value:"<img ...>"}], with unquoted keys and one object per dictionary entry.
            return "[" + string.Join(",", ret.transformations.Keys.Select(k => (@"{name:""" + k + @""", value:""" + ret.transformations[k] + @"""}"))) + "]";
        }

        /// <summary>
        /// Extracts action group metadata using part element
        /// </summary>
        /// <param name="e">Pattern instance element</param>
        /// <returns>A collection of action group metadata</returns>
        protected static IEnumerable<ActionGroupPreviewMetadata> ExtractActionGroupMetadata(PatternInstanceElement e)
        {
            // Each "InGrid" action group yields one metadata entry built from its direct children.
            // A child named "Export" gets the variable "&GroupAction_Export", and its caption
            // falls back to the name when the caption is null or empty. The outer sequence is
            // lazy, while each group's items are built into a list.
            return e.SelectElements(".//actionGroup")
                .Where(el => el.Attributes.GetPropertyValue<string>("layout") == "InGrid")
                .Select(el => new ActionGroupPreviewMetadata
                {
                    Caption = el.Attributes.GetPropertyValue<string>("caption"),
                    Items = el.Children
                    .Select(item => new ActionGroupItemPreviewMetadata
                    {
                        VariableName = "&GroupAction_" + item.Attributes.GetPropertyValue<string>("name"),
                        Caption = string.IsNullOrEmpty(item.Attributes.GetPropertyValue<string>("caption"))
                                    ? item.Attributes.GetPropertyValue<string>("name")
                                    : item.Attributes.GetPropertyValue<string>("caption"),
                        Image = item.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.Image>("image")
                    }).ToList()
                });
        }
    }
}
