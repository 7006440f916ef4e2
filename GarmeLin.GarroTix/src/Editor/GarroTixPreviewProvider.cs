/*
 * Builds the editor preview data for one pattern instance element: its identity (object key and
 * pattern guid), the instance, the style object and an HTML map of grid actions. The constructor
 * stores the element and its instance key, then hooks the instance's InstanceChanged event to the
 * base InstanceChanged so the preview refreshes after edits. Static helpers make a throwaway copy
 * of an instance that holds only its "transaction" subtree and find the matching element in that
 * copy by path. Subclasses supply the remaining preview behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
    public abstract class GarroTixPreviewProvider : PatternPreviewProvider
    {
        // The element previewed, its instance's key, and the constructor the entity manager and grid previews call.
        protected readonly PatternInstanceElement m_element;
        protected readonly EntityKey m_instanceKey;

        public GarroTixPreviewProvider(PatternInstanceElement element)
            : base(element.Instance.Model)
        {
            m_element = element;
            m_instanceKey = element.Instance.Key;
            // This runs after m_element is assigned because GetPatternInstance reads m_element.
            GetPatternInstance().PatternPart.InstanceChanged += PatternPart_InstanceChanged;
        }

        static public PatternInstanceElement CreateAndGetDummyInstanceElement(PatternInstance instance, PatternInstanceElement instanceElement)
        {
            // The lookup reuses the original element's Path, so it can only resolve elements
            // inside the transaction subtree, the one part the dummy copy contains.
            return GetPreviewInstanceElement(CreateDummyPatternInstanceFoPreview(instance), instanceElement);
        }
                
        /// <summary>
        /// Both arguments are typed as object and cast directly, so passing anything other than a
        /// PatternInstance and a PatternInstanceElement throws InvalidCastException.
        /// </summary>
        private static PatternInstanceElement GetPreviewInstanceElement(object instance, object nodeToFind) => (((PatternInstance)instance).PatternPart.SelectSingleElement(((PatternInstanceElement)nodeToFind).Path));
        
        public static PatternInstance CreateDummyPatternInstanceFoPreview(PatternInstance patternInstance)
        {
            // The copy uses the same pattern guid that GetPatternGuid reports and gets a derived
            // name, for example "Customer" becomes "CustomerPreview".
            var patternInstanceDummy = new PatternInstance(patternInstance.Model, K2BPattern.EntityServices.Guid);
            patternInstanceDummy.Name = patternInstance.Name + "Preview";
            patternInstanceDummy.Parent = patternInstance.Parent;
            patternInstanceDummy.KBObjectKey = patternInstance.Parent.Key;

            PatternInstanceElement patternInstanceElementDummy = patternInstanceDummy.PatternPart.RootElement;
            // The clone is created against the dummy root and then added to its Children, so the
            // copy holds this one subtree and nothing else from the source root.
            PatternInstanceElement transactionDummyPatternInstanceElement = patternInstance.PatternPart.RootElement
                .SelectSingleElement("transaction").CreateClone(patternInstanceElementDummy);            
            patternInstanceElementDummy.Children.Add(transactionDummyPatternInstanceElement);
                        
            return patternInstanceDummy;
        }

        private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
        {
            InstanceChanged();
        }

        
        public override EntityKey GetObjectKey()
        {
            return m_instanceKey;
        }

        /// <summary>
        /// The value comes from the shared pattern definition rather than from the instance, so
        /// every subclass reports the same guid.
        /// </summary>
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
            // The theme is chosen in this order: the instance's own Theme, then a general-settings
            // theme property picked by the responsive flag, and otherwise null.
            GarroTixInstance entityServicesInstance = GarroTixInstance.FastLoad(m_element.Instance as PatternInstance);
            KBObject result = entityServicesInstance.Theme;

            if (result != null) return result;

            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(entityServicesInstance.Model);

            string propertyName;

            if (entityServicesInstance.ShouldGenerateResponsive())
                propertyName = ResponsiveWebThemeProperty.Instance.Name;
            else
                propertyName = "Theme";

            // When the responsive flag is set, the property is the responsive web theme; otherwise
            // it is the one named "Theme".
            if (settings.GetPropertyValue<KBObjectReference>(propertyName) != null)
                return settings.GetPropertyValue<KBObjectReference>(propertyName).GetKBObject(entityServicesInstance.Model);

            return null;
        }

        protected override string GetGridActionsMap()
        {
            var transformations = new Dictionary<string, string>();

            SettingsStandardActionsElement standardActions = GarroTixSettings.Get(m_element.Instance.Model).StandardActions;


            // The quotes are backslash-escaped because each snippet is later embedded inside a
            // double-quoted value in the string built at the end.
            transformations["Update"] = "<img class=\\\"Image_Action\\\" title=\\\"" + standardActions.Update.Caption + "\\\" src=\\\"" + GetImageUrl(standardActions.Update.Image) + "\\\">";
            transformations["Delete"] = "<img class=\\\"Image_Action\\\" title=\\\"" + standardActions.Delete.Caption + "\\\" src=\\\"" + GetImageUrl(standardActions.Delete.Image) + "\\\">";

            // Update and Delete go in first, so an in-grid action with the same name replaces
            // them, because the dictionary indexer overwrites existing keys.
            var actions = m_element.SelectElements(".//action").Where(e => e.Attributes.GetPropertyValue<string>("layout") == "InGrid").ToList();

            foreach (PatternInstanceElement e in actions)
            {
                KBObject image = e.Attributes.GetPropertyValue<KBObject>("image");
                if (image == null)
                {
                    // If an action has no image, it is shown as a plain anchor with its name as
                    // the text.
                    transformations[e.Attributes.GetPropertyValue<string>("name")] = "<a>" + e.Attributes.GetPropertyValue<string>("name") + "</a>";
                }
                else
                {
                    transformations[e.Attributes.GetPropertyValue<string>("name")] = "<img class=\\\"Image_Action\\\" title=\\\"" + e.Attributes.GetPropertyValue<string>("caption") + "\\\" src=\\\"" + GetImageUrl(image as Artech.Genexus.Common.Objects.Image) + "\\\">";
                }
            }
            // This produces one entry per key, for example [{name:"Update", value:"<img
            // ...>"},{name:"Export", value:"<a>Export</a>"}].
            return "[" + string.Join(",", transformations.Keys.Select(k => "{name:\"" + k + "\", value:\"" + transformations[k] + "\"}")) + "]";
        }

        /// <summary>
        /// The query is deferred, so each enumeration selects the elements again, while each
        /// group's Items list is built at that moment.
        /// </summary>
        protected static IEnumerable<ActionGroupPreviewMetadata> ExtractActionGroupMetadata(PatternInstanceElement e)
        {
            return
                from el in e.SelectElements(".//actionGroup")
                where el.Attributes.GetPropertyValue<string>("layout") == "InGrid"
                select                 
                new ActionGroupPreviewMetadata
                {
                    Caption = el.Attributes.GetPropertyValue<string>("caption"),
                    Items = (from item in el.Children                                                        
                        select
                            new ActionGroupItemPreviewMetadata
                            {
                                // This yields, for example, "&GroupAction_Export" for an item
                                // named Export, and the caption falls back to that name when the
                                // item's caption is null or empty.
                                VariableName = "&GroupAction_" + item.Attributes.GetPropertyValue<string>("name"),
                                Caption =
                                    (string.IsNullOrEmpty(item.Attributes.GetPropertyValue<string>("caption")))
                                        ? item.Attributes.GetPropertyValue<string>("name")
                                        : item.Attributes.GetPropertyValue<string>("caption"),
                                Image = item.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Image>("image")
                            }).ToList()
                };
        }
    }
}
