/*
 * Gives the GarroTix preview base class fixed values for grid objects: a relative templates
 * folder, and "AllObjectVariables" and "BaseGridObjectWebForm" as the variables and web form keys.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    public class GridObjectPreviewProvider : GarroTixPreviewProvider
    {
        public GridObjectPreviewProvider(PatternInstanceElement e) : base(e) { }

        public override string GetTemplatesPath() { return @"Packages\Patterns\GarroTix\Templates"; }

        public override string GetVariablesDKT() { return "AllObjectVariables"; }

        public override string GetWebFormDKT() { return "BaseGridObjectWebForm"; }
    }
}
