/*
 * Reads and writes a KB object reference stored in a property bag or an XML node and turns it into
 * a name key for a given model. Stored values use the SELDAZOObjectReference wrapper, whose None
 * marker is turned into null on reading, so callers test for null rather than None.
 */
using System;
using System.Xml;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Contexts;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Constants;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.Wiring.Dependencies;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework.Services;
using Artech.Architecture.Common.Resources;
using LanviRa.ResourceLoader;
using Artech.Common.Properties;
using System.Windows.Forms;

namespace LanviRa.Utils.PropertiesDefinition
{
    public abstract partial class KBObjectReferenceProperty : Property<SELDAZOObjectReference>
    {
        public override SELDAZOObjectReference GetValue(IPropertyBag kbobject)
        {
            SELDAZOObjectReference value = base.GetValue(kbobject);
            // A stored None comes back as null; GetNameKey below relies on this.
            if (value != SELDAZOObjectReference.None)
                return value;
            else
                return null;
            
        }

        /// <summary>
        /// Wraps only the entity key, so value must be non-null.
        /// </summary>
        public void SetValue(IPropertyBag bag, KBObjectReference value)
        {
            base.SetValue(bag, new SELDAZOObjectReference(value.EntityKey));
        }

        /// <summary>
        /// Unlike the bag overload, an unparsable node gives KBObjectReference.None, not null.
        /// </summary>
        public KBObjectReference GetValue(XmlNode node, KBModel model)
        {
            KBObjectNameKey nmkey = GetNameKey(node, model);
            if (nmkey != null)
                return new KBObjectReference(nmkey);
            else
                return KBObjectReference.None;
        }

        public KBObjectNameKey GetNameKey(XmlNode node, KBModel model)
        {
            KBObjectNameKey resultNameKey;
            // The node's text is parsed as a name in the model; parse failure yields null.
            if (KBObjectNameKey.TryParse(GetStringValue(node), model, out resultNameKey))
                return resultNameKey;
            else
                return null;
        }

        public KBObjectNameKey GetNameKey(IPropertyBag kbobject, KBModel model)
        {
            // Resolves to the bag overload above, so an empty property arrives as null.
            KBObjectReference value = GetValue(kbobject);

            if (value != null)
            {
                // Builds the key from the reference's type and its fully qualified name in the
                // model.
                return new KBObjectNameKey(model, value.Type, new QualifiedName(value.GetFullQualifiedName(model)));
            }
            else
                return null;
        }
    }
}
