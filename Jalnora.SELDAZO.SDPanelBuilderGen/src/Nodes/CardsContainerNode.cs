using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Container that holds only cards and always keeps at least one card child.
    /// </summary>
    [NodeDefinition("Container", true, "LanviRa.Resources.Icons, Container", typeof(Icons))]
    public class CardsContainerNode : BaseStandaloneContainer, INodeIsVisibleProperty, INodeGetDefaultValue, INodeCanHaveChildrenType, INodeNotifier, ISDLayoutGenerator
    {
        #region Constructors
        public CardsContainerNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
        #endregion

        #region Properties
        #region Region

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        #endregion
        #region NoSkip

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        #endregion
        #endregion

        #region Methods

        #region GetDefaultValue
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
            // No property of its own has a custom default; everything is deferred to the base.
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
            // Only CardsNode children may be added.
            if (typeof(CardsNode).GUID == type)
                return true;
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
            // A container that loads with no cards gets a default "Card" child, and the part is
            // marked modified so that the addition is saved.
            FormDesignerPart formDesignerPart = this.FormDesignerPart;
            List<CardsNode> cards = this.GetChildrenByType<CardsNode>().ToList();
            if (cards.Count == 0)
            {
                CardsNode card = (CardsNode)BaseDesignerNode.Create(typeof(CardsNode).GUID, "Card", this, formDesignerPart)
                    .UseDefaults();
                base.Add(card);
                card.UseDefaults();
                formDesignerPart.SetModified();
            }
        }

        #endregion
        #region BeforeMove
        public override BeforeMoveEnum BeforeMove(BaseDesignerNode source, BaseDesignerNode target, BaseDesignerNode containingParent)
        {
            // Cards moved onto a node are cancelled. Moving onto a node with another parent
            // cancels recursively, and a move with no target proceeds. Moves of any other source
            // are handed on recursively.
            if (source is CardsNode)
            {
                if (target != null)
                {
                    if (target.Parent != this)
                        return BeforeMoveEnum.RecursiveCancel;
                    else
                        return BeforeMoveEnum.Cancel;
                }
                return BeforeMoveEnum.Continue;
            }

            return BeforeMoveEnum.Recursive;
        }
        #endregion

        #region GetNodesFromNodeChildren
        public override List<BaseDesignerNode> GetNodesFromNodeChildren(BaseDesignerNode child)
        {
            List<BaseDesignerNode> result = base.GetNodesFromNodeChildren(child);

            // When a card is the child, the fake form node is added to the result list.
            if (child is CardsNode)
                result.Add(this.FormDesignerPart.GetFakeFormNode());

            return result;
        }
        #endregion
        #region GetLayout

        /// <summary>
        /// Returns the layout for the current action.
        /// </summary>
        /// <param name="s">One of the layout sizes (<b>share</b>, <b>right</b> or <b>bottom</b>).</param>
        /// <param name="layoutRoot">The SD Layout definition <b>XmlDocument</b> root node instance, when available.</param>
        /// <returns>The layout definition fragment as <b>XML</b>.</returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Finds the container element whose controlName is built from this node's id; if it is
            // missing, LayoutDefinitionNodeNotFound is thrown.
            XmlNode containerNode = layoutRoot.SelectSingleNode(string.Format("//container[@controlName=\"{0}\"]", this.GetControlNameFromId("Container")));
            if (containerNode != null)
            {
                // Calls CardsNode's non-public getLayoutFromContainer through reflection, with
                // the first card child as the target instance; renaming or changing the signature of
                // that method breaks this call only at run time.
                string s2 = (string)typeof(CardsNode).GetMethod("getLayoutFromContainer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(this.GetChildrenByType<CardsNode>().First(), new object[] { containerNode });
                return s2;
            }

            throw (Exceptions.LayoutDefinitionNodeNotFound);
        }
        #endregion
        #endregion
    }


}
