/*
 * Keeps a variable node consistent when it becomes a collection. After the IsCollection value is
 * set or reset, the handler renames the variable if its name collides with an attribute and makes
 * sure it has a ControlInfoNode child. It then converts the control type to a collection-capable
 * one or resets it. When the variable is not a collection afterwards, nothing changes, so turning
 * the flag off leaves the name and control type as they were.
 */
using System;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class VariableIsCollectionProperty : VariableIsCollectionPropertyBase
    {
        private class LocalAfterSetValueHandler : IAfterSetValueHandler
        {
            // The handler reacts to this property's own value only.
            public string[] GetDependencies()
            {
                return new string[0];
            }

            #region IAfterSetValueHandler Members

            public void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
            {
                OnValueChange(properties);
            }

            public void OnAfterSetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
            {
                OnValueChange(properties);
            }

            /// <summary>
            /// Set and reset share this path, so a reset that leaves the node a collection still
            /// runs the adjustments.
            /// </summary>
            void OnValueChange(IPropertyBag properties)
            {
                VariableNode varNode = ObjectDesignerResolverHelper.GetOwnerNode<VariableNode>(properties);
                if (varNode.IsCollection)
                {
                    //Avoid variable to have the same name of an attribute.
                    if (Artech.Genexus.Common.Objects.Attribute.Get(varNode.Model, varNode.InternalName) != null)
                    {
                        // For example, a variable named CustomerId in a model with a CustomerId
                        // attribute gets the candidate name CustomerId_Collection, which is then
                        // passed to SetNewInternalName.
                        varNode.CandidateInternalName = varNode.InternalName + "_Collection";
                        varNode.FormDesignerPart.SetNewInternalName(varNode);
                    }

                    // The control node is created and attached when missing, so the switch below
                    // always has one to read and update.
                    ControlInfoNode cachedCtl = varNode.GetChildByType<ControlInfoNode>();
                    if (cachedCtl == null)
                    {
                        cachedCtl = new ControlInfoNode(varNode, varNode.FormDesignerPart);
                        varNode.AddNewChild(cachedCtl);
                    }
                    switch (cachedCtl.ControlType)
                    {
                        // Single-value controls map to their multi-value counterparts: Multichoice
                        // becomes CheckBoxGroup and File becomes MultiFile.
                        case LanviRaControlType_Enum.Multichoice:
                            ControlTypeProperty.Instance.SetValue(cachedCtl.Attributes, LanviRaControlType_Enum.CheckBoxGroup);
                            break;
                        case LanviRaControlType_Enum.File:
                            ControlTypeProperty.Instance.SetValue(cachedCtl.Attributes, LanviRaControlType_Enum.MultiFile); 
                            break;
                        case LanviRaControlType_Enum.ComboBox:
                        // A ComboBox with suggest enabled becomes MultipleCombobox; without
                        // suggest, the control type is reset instead.
                        if (cachedCtl.Suggest != Artech.Genexus.Common.Properties.ATT.Suggest_Enum.None)
                        {
                            ControlTypeProperty.Instance.SetValue(cachedCtl.Attributes, LanviRaControlType_Enum.MultipleCombobox);
                        }
                        else
                        {
                            ControlTypeProperty.Instance.Reset(cachedCtl.Attributes);
                        }
                        break;
                        default:
                            // Any other control type is kept if ControlTypeProperty reports that
                            // it supports collection variables, and reset otherwise.
                            if (!Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(cachedCtl.ControlType))
                                ControlTypeProperty.Instance.Reset(cachedCtl.Attributes);
                            break;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Gets the instance of this property for an Variable node
        /// </summary>
        public static VariableIsCollectionProperty Instance { get; } = new VariableIsCollectionProperty();

        public VariableIsCollectionProperty()
        {
            AfterSetValueHandler = new LocalAfterSetValueHandler();
        }
    }
}
