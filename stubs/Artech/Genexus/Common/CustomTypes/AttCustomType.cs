// Stand-in for the host IDE SDK: the custom data type of a variable, written "Type[.Level], Module" (an SDT, business component …).
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;

namespace Artech.Genexus.Common.CustomTypes
{
    [System.ComponentModel.TypeConverter(typeof(AttCustomTypeConverter))]
    public class AttCustomType
    {
        public AttCustomType(string typeString)
        {
            TypeString = typeString ?? string.Empty;
            int comma = TypeString.IndexOf(',');
            string name = (comma < 0 ? TypeString : TypeString.Substring(0, comma)).Trim();
            ModuleName = comma < 0 ? string.Empty : TypeString.Substring(comma + 1).Trim();
            int dot = name.IndexOf('.');
            ObjectName = dot < 0 ? name : name.Substring(0, dot);
            Level = dot < 0 ? null : name.Substring(dot + 1);
        }

        public string TypeString { get; }
        public string ObjectName { get; }
        public string Level { get; }
        public string ModuleName { get; }

        /// <summary>The key of the object the type names (null when none or not found).</summary>
        public static EntityKey GetEntityKey(KBModel model, AttCustomType type)
        {
            if (model == null || type == null)
                return null;
            return model.Objects.GetAll().FirstOrDefault(o =>
                string.Equals(o.Name, type.ObjectName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(o.Module?.QualifiedName.ToString() ?? string.Empty, type.ModuleName, StringComparison.OrdinalIgnoreCase))?.Key;
        }

        /// <summary>The type naming an object (written "Name, Module", as GetEntityKey reads it back), of the data type given.</summary>
        public static AttCustomType CreateFromObject(KBObject obj, eDBType type)
        {
            if (obj == null)
                return null;
            string module = obj.Module?.QualifiedName.ToString() ?? string.Empty;
            return new AttCustomType(module.Length == 0 ? obj.Name : obj.Name + ", " + module) { DBType = type, Guid = obj.Key?.ToString() };
        }

        /// <summary>The data type the type was made for by CreateFromObject (an SDT, a business component …).</summary>
        public eDBType DBType { get; private set; }

        /// <summary>The structure the type names, as StructureTypeReference.DeserializeFromString reads it (set by CreateFromObject).</summary>
        public string Guid { get; private set; }

        public override string ToString() => TypeString;
    }
}
