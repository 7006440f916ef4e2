/*
 * Exposes a master page item's identifier under the JSON name "id" when the item list is
 * serialized for the page script.
 */
using LanviRa.Utils.UI.Controls;
using LanviRa.KBUtilities;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class MasterPagesPage
    {
        private partial class MasterPageItem
        {
            /// <summary>
            /// The "id" attribute fixes the key used in the serialized element list, whatever the
            /// C# property is called.
            /// </summary>
            [JsonProperty("id")]
            public string Id
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
				get
                {
                    return this.id;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
				set
                {
                    this.id = value;
                }
            }
        }
    }
}
