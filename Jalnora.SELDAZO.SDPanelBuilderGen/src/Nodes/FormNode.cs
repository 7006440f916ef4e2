using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Fixed form node. It takes no children, cannot be moved, and its properties are set through
    /// the layout content instead.
    /// </summary>
    [NodeDefinition("FormNode", false, "LanviRa.Resources.Icons, Form", typeof(Icons), HelpKeyword = "SDPanel_FormNode")]
    public class FormNode : NodeControlBase, INodeIsVisibleProperty, INodeGetDefaultValue, INodeCanHaveChildrenType, INodeNotifier
    {
        #region Constructors

        public FormNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
        #endregion

        #region Methods

        #region GetDefaultValue

        public override bool IsIncluded()
        {
            return true;
        }

        /// <summary>
        /// Gets the default value for the custom resolved property (see <see cref="DefaultResolverAttribute"/>).
        /// This method is the default implementation for <see cref="INodeGetDefaultValue"/> interface.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="properties">Property bag properties</param>
        /// <param name="value">Default value</param>
        /// <returns>
        /// <c>True</c> if value was resolved; otherwise, <c>false</c> for default resolution.
        /// </returns>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                default:
                    value = null;
                    break;
            }
            if (value == null)
                return base.GetDefaultValue(propertyName, properties, out value);
            return true;
        }
        #endregion
        #region IsVisibleProperty

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                default:
                    break;
            }
            return true;
        }
        #endregion
        #region CanAddChildType
        /// <summary>
        /// Gets a value indicating whether this node can have children of the specified type.
        /// This method is the default implementation or <see cref="INodeCanHaveChildrenType"/> interface.
        /// </summary>
        /// <param name="type">The type of the child.</param>
        /// <returns>
        /// 	<c>true</c> if this node can have children of the specified type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanAddChildType(Guid type)
        {
            // No child type is accepted.
            return false;
        }
        #endregion
        #region OnNodeInserted
        /// <summary>
        /// This method is called when the current node is inserted in the node hierarchy.
        /// You should not add the code for the platform specific nodes in this method as they will
        /// be automatically added.
        /// </summary>
        /// <param name="eventArgs">Brings the child node that is inserted in the hierarchy.</param>
        public override void OnNodeInserted(NodeEventArgs eventArgs)
        {
        }

        #endregion
        #region OnLazyChildrenLoaded
        /// <summary>
        /// This method is called whenever the property grid is updated with the 
        /// current object properties (on start, on expand, etc.)
        /// </summary>
        public override void OnLazyChildrenLoaded()
        {
        }
        #endregion
        #region BeforeMove
        public override BeforeMoveEnum BeforeMove(BaseDesignerNode source, BaseDesignerNode target, BaseDesignerNode containingParent)
        {
            // Every move involving this node is cancelled.
            return BeforeMoveEnum.Cancel;
        }
        #endregion

        #region GetBrowserInformationText

        protected override string GetBrowserInformationText()
        {
            // The info panel text is built from message lines joined by HTML line breaks.
            return Messages.SDPanelFormNodeInfo + "<br/>" +
                   Messages.AddChildrenToFormNode + "<br/>" +
                   Messages.FormPropertiesCanNotBeEdited + "<br/>" +
                   Messages.SetPropertyValueInLayoutContent;
        }

        #endregion
        #endregion
    }



}
