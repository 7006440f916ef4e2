#region USINGS

using Artech.Architecture.Common.Objects;

#endregion

namespace GarmeLin.GarroTix
{

    #region AutoLinkAttribute

    /// <summary>
    /// Holds how one transaction attribute is auto-linked, either as a fixed value or as a link to
    /// a web panel with parameters.
    /// </summary>
    public class AutoLinkTransactionAttribute
    {
        private readonly string _autoLinkValue;
        private readonly KBObjectReference _webPanelToLinkReference;
        private readonly string _objectParameters;
        private readonly string _attributeName;

        /// <summary>
        /// Link that is set with a specific value
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="autoLinkValue"></param>
        public AutoLinkTransactionAttribute(string attributeName, string autoLinkValue)
        {
            _autoLinkValue = autoLinkValue;
            _webPanelToLinkReference = null;
            _objectParameters = string.Empty;
            _attributeName = attributeName;
        }

        /// <summary>
        /// Link that is set to an object and parameter (that will be put on the link)
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="webPanelToLinkReference"></param>
        /// <param name="objectParameters"></param>
        public AutoLinkTransactionAttribute(string attributeName, KBObjectReference webPanelToLinkReference, string objectParameters)
        {
            _webPanelToLinkReference = webPanelToLinkReference;
            _objectParameters = objectParameters;
            // Linking to an object always sets the auto-link value to "False", so both kinds of
            // link never carry a value at the same time.
            _autoLinkValue = "False";
            _attributeName = attributeName;
        }

        public string AutoLinkValue
        {
            get { return _autoLinkValue; }
        }

        public KBObjectReference WebPanelToLink
        {
            get { return _webPanelToLinkReference; }
        }

        public string ObjectParameters
        {
            get { return _objectParameters; }
        }

        public string AttributeName
        {
            get { return _attributeName; }
        }
    }

    #endregion
}
