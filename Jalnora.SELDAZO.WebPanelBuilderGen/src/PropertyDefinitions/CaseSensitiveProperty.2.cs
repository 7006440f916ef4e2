/*
 * Holds a single subclass of the ControlInfo CaseSensitiveProperty; the static constructor creates
 * it before any static member declared here is read.
 */
using Jalnora.Common.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class CaseSensitiveProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CaseSensitiveProperty
	{
        private static readonly CaseSensitiveProperty instance;

        /// <summary>
        /// Shadows the base Instance for callers that use this type's name.
        /// </summary>
        public new static CaseSensitiveProperty Instance { get { return instance; } }
        static CaseSensitiveProperty() { instance = new CaseSensitiveProperty(); }

    } //End CaseSensitive Class

} //End SELDAZO.WebPanelBuilderGen.PropertyDefinitions Namespace
