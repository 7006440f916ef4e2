/*
 * Validates a new node key. The value must first pass the inherited control-name check, and then
 * it must not equal, ignoring case, the Id of any other node in the same designer part. The node
 * being edited is skipped, so it can keep its own key.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	class ValidKeyResolver : ControlNameValidResolver
	{
		public override bool IsValid(IPropertyBag propertyBag, object value)
		{
			if (!base.IsValid(propertyBag, value))
				return false;

			PropertyManager manager = propertyBag as PropertyManager;
			if (manager != default(PropertyManager))
			{
				BaseDesignerNodeAttributes attr = manager.PropertiesObject as BaseDesignerNodeAttributes;
				if (attr == default(BaseDesignerNodeAttributes))
					throw new SELDAZOObjectDesignerException("Properties object is not BaseDesignerNodeAttributes");

				BaseDesignerNode node = attr.Node;

				BaseDesignerNodeCollection nodes = node.FormDesignerPart.GetNodesCollection(true);
				string newKey = value as string;
				foreach (BaseDesignerNode n in nodes.Where(x => x != node))
				{
					// For example, the new key "grid1" is rejected when another node has the Id
					// "Grid1".
					if (string.Equals(n.Id, newKey, StringComparison.InvariantCultureIgnoreCase))
						return false;
				}
				return true;
			}

			throw new SELDAZOObjectDesignerException("propertyBag is not a PropertyManager");
		}
	}
}
