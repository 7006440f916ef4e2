/*
 * Describes a spot inside a form designer by the designer node, a property name and a position
 * type, all exposed read-only. When the node has an internal name, that name is the position's
 * text; otherwise the base class supplies it.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Engines;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Program;
using Jalnora.SELDAZO.ObjectDesigner.Base.Parts;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM.API;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	public partial class FormDesignerPosition : KBObjectPosition
    {
        /// <summary>
        /// The designer node this position points at; ToString also reads its InternalName.
        /// </summary>
        public BaseDesignerNode Node
        {
            get
            {
                return _node;
            }
        }

        /// <summary>
        /// Name of the property at this position, returned as stored.
        /// </summary>
        public string PropertyName
        {
            get
            {
                return _propertyName;
            }
        }
        public PositionType PositionType
        {
            get
            {
                return _positionType;
            }
        }

        /// <summary>
        /// Shows the node's internal name when it has one, so a node named "Grid1" prints as
        /// "Grid1"; a null or empty name falls back to the base text.
        /// </summary>
        public override String ToString()
        {
            if (!String.IsNullOrEmpty(_node.InternalName))
                return _node.InternalName;
            else
                return base.ToString();
        }
    }
}
