/*
 * Supplies preview data for a grid-object pattern instance: fixed template names for the web form
 * and the variables, plus action groups read from the instance element.
 */
using System;
using System.Collections.Generic;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using GarmeLin.GarroTix.Util;

using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
        public GridObjectPreviewProvider(PatternInstanceElement e) : base(e) { }


        public override string GetWebFormDKT()
        {
            return "BaseGridObjectWebForm";
        }

        public override String GetVariablesDKT() { return "AllObjectVariables"; }

        /// <summary>
        /// The value argument is ignored; the groups are taken from the element held in m_element.
        /// </summary>
        protected override IEnumerable<LanviRa.Utils.Preview.ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            return GarroTixPreviewProvider.ExtractActionGroupMetadata(m_element);
        }
    }
}
