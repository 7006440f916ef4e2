#pragma warning disable 1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Xml;
	using System.Xml.XPath;
	using LanviRa.Resources;
	using Artech.Common.Collections;
	using Artech.Common.Helpers;
	using Artech.Common.Properties;
	using Artech.Udm.Framework;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

	public partial class WebFormNode
	{
#region Instance Methods
#region WebPanel Design
#region Control position
#endregion
#endregion

        /// <summary>
        /// A desktop form with separators yields false, as does a Smartphone form with none.
        /// </summary>
        private bool ShouldGenerateLineSeparatorUserControl()
        {
            // Because && short-circuits, the LineSeparator search runs only when the generator is
            // Smartphone.
            return WebFormGenerator == WebFormGenerators_Enum.Smartphone &&  base.SelectElements("//LineSeparator").Count() > 0;
        }
		#endregion
	}
}

#pragma warning restore 1591
