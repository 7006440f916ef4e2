/*
 * Defines the collection flag for variables of a pattern instance and reacts when it is set or
 * reset. Whenever the flag ends up true, the handler adapts the element. It renames a variable
 * that clashes with a model attribute, makes sure a control info child exists, and switches the
 * control type to one that accepts collections. When the flag ends up false, nothing is changed.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using System;
using System.Linq;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
    
namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class VariableIsCollectionProperty : VariableIsCollectionPropertyBase
    {
        public static VariableIsCollectionProperty Instance { get; } = new VariableIsCollectionProperty();
          
        public VariableIsCollectionProperty()
        {
            // Setting and resetting this property both run the same OnValueChange logic.
            AfterSetValueHandler = new LocalAfterSetValueHandler();
        }
        
        private class LocalAfterSetValueHandler : IAfterSetValueHandler
        {
            // The handler reacts to this property's own value only.
            public string[] GetDependencies()
            {
                return new string[0];
            }

            public void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
            {
                OnValueChange(properties);
            }

            public void OnAfterSetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
            {
                OnValueChange(properties);
            }

            private void OnValueChange(IPropertyBag properties)
            {
                PatternInstanceElement patternElement = ResolversHelper.GetPatternElement(properties);

                // Reads the value after the change through the shared Instance. A reset also lands
                // here, so the steps below run whenever the resulting value is true.
                if (Instance.GetValue(properties))
                {
                    // Renames the variable when an attribute with the same name exists in the
                    // model; for example, Country becomes Country_Collection.
                    if (Attribute.Get(patternElement.Instance.Model, patternElement.Attributes.GetPropertyValue<string>("name")) != null)
                    {
                        patternElement.Attributes.SetPropertyValue("name", patternElement.Attributes.GetPropertyValue<string>("name") + "_Collection");
                    }

                    // Reuses an existing ControlInfo child or creates one, so the control type
                    // step below always has a property bag to read and write.
                    PatternInstanceElement controlInfoPatternElement = patternElement.Children.FirstOrDefault(e => e.Type == "ControlInfo");
                    if (controlInfoPatternElement == null)
                        controlInfoPatternElement = patternElement.Children.AddNewElement("controlInfo");

                    // Maps single-value controls to their multi-value forms: ComboBox becomes
                    // DualListbox and Color becomes ColorMultipleInput.
                    switch (ControlTypeProperty.Instance.GetValue(controlInfoPatternElement.Attributes))
                    {
                        case LanviRaControlType_Enum.ComboBox:
                            ControlTypeProperty.Instance.SetValue(controlInfoPatternElement.Attributes, LanviRaControlType_Enum.DualListbox);
                            break;
                        case LanviRaControlType_Enum.Color:
                            ControlTypeProperty.Instance.SetValue(controlInfoPatternElement.Attributes, LanviRaControlType_Enum.ColorMultipleInput);
                            break;
                        case LanviRaControlType_Enum.Edit:
                            {
                                // An edit without suggest has its control type reset, while a
                                // suggest edit becomes SuggestMultipleInput.
                                if (SuggestProperty.Instance.GetValue(controlInfoPatternElement.Attributes) == Artech.Genexus.Common.Properties.ATT.Suggest_Enum.No)
                                {
                                    ControlTypeProperty.Instance.Reset(controlInfoPatternElement.Attributes);
                                }
                                else
                                {
                                    ControlTypeProperty.Instance.SetValue(controlInfoPatternElement.Attributes, LanviRaControlType_Enum.SuggestMultipleInput);
                                }
                            }
                            break;
                        default:
                            // Any other control type is kept only if the base definition reports
                            // that it supports collection variables; otherwise it is reset.
                            if (!Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(ControlTypeProperty.Instance.GetValue(controlInfoPatternElement.Attributes)))
                                ControlTypeProperty.Instance.Reset(controlInfoPatternElement.Attributes);
                            break;
                    }
                }
            }            
        }
    }
}
