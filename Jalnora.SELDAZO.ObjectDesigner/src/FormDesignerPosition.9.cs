/*
 * Exposes a form designer position's node, property name and position type, and renders it as a
 * context string that appends the node's internal name and the property name to the base position
 * string.
 */
using System;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Architecture.Common.Location;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProperties;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.DefaultDialogs.Editors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Language.Services;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	/// <summary>
	/// Form Designer Position
	/// </summary>
	public partial class FormDesignerPosition : KBObjectPosition
	{
		/// <summary>
		/// Node
		/// </summary>
		public BaseDesignerNode Node { get { return _node; } }

		/// <summary>
		/// Property Name
		/// </summary>
		public string PropertyName { get { return _propertyName; } }

		/// <summary>
		/// Position Type
		/// </summary>
		public PositionType PositionType { get { return _positionType; } }

		/// <summary>
		/// Context position string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string value = (string)base.PositionString;
			// When the node has no internal name, the base class's own string stands in for it.
			string name = string.IsNullOrEmpty(_node.InternalName) ? base.ToString() : _node.InternalName;
			if (!string.IsNullOrWhiteSpace(name))
			{
				value += ", " + name;
			}
			// Each part that isn't blank adds a comma separator, so position "Form1", name "grid1"
			// and property "Width" give "Form1, grid1, Width".
			if (!string.IsNullOrWhiteSpace(PropertyName))
			{
				value += ", " + PropertyName;
			}
			return value;
		}
	}
}
