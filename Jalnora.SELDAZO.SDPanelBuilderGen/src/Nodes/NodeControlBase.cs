using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    public partial class NodeControlBase : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue
    {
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
            // Width defaults to 120 and Height to 30. Any other property falls through to the base
            // resolution.
            switch (propertyName)
            {
                case "Width":
                    value = 120;
                    break;
                case "Height":
                    value = 30;
                    break;
                default:
                    value = null;
                    break;
            }
            if (value == null)
                return base.GetDefaultValue(propertyName, properties, out value);
            return true;
        }
        #endregion

        #region GetLayout
        /// <summary>
        /// Edits the matching "child" element in place, without cloning it, so the changes persist
        /// in the layout document passed in. The form node and a null root produce an empty string.
        /// </summary>
        internal string GetLayout(XmlNode layoutRoot)
        {
            if ((layoutRoot != null) && LayoutObjectControlId
                != "FormNode")
            {
                // Assumes the child element exists; if no element matches, layoutChild is null and
                // the next line throws.
                XmlNode layoutChild = layoutRoot.SelectSingleNode(string.Format("//child[@controlName=\"{0}\"]", LayoutObjectControlId));
                XmlAttribute attrib = layoutChild.Attributes["width"];
                if (attrib != null)
                    attrib.Value = Width.ToString();
                attrib = layoutChild.Attributes["height"];
                // For a stacked node the suffix is appended directly to the number; for example, a
                // height of 30 becomes "30stretchAndFill".
                if (attrib != null)
                    attrib.Value = Height.ToString() + (Stacked ? "stretchAndFill" : string.Empty);
                attrib = layoutChild.Attributes["onClickEvent"];
                // An existing click event is kept; only an empty one is replaced by
                // GetLayoutOnClickEvent.
                if (attrib != null)
                    attrib.Value = string.IsNullOrEmpty(attrib.Value) ? this.GetLayoutOnClickEvent() : attrib.Value;
                return layoutChild.OuterXml;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Base implementation returns an empty event, which leaves an empty onClickEvent
        /// unchanged.
        /// </summary>
        internal virtual string GetLayoutOnClickEvent()
        {
            return string.Empty;
        }
        #endregion

        #region IsVisibleProperty
        /// <summary>
        /// Determines whether this property is visible.
        /// This method is the default implementation for the <see cref="INodeIsVisibleProperty"/> interface.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="propertyBag">The bag properties.</param>
        /// <returns>
        /// 	<c>true</c> if this property is visible; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Width is always hidden here, even though it still gets a default of 120.
                case "Width":
                    return false;
                default:
                    break;
            }
            return true;
        }
        #endregion
        #endregion
    }
}
