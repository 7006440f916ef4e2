/*
 * Supplies a default Domain for each database type of a knowledge base model, finding it by a
 * fixed name and creating and saving it if it is missing. DefaultNameForDataType picks the name,
 * and DefaultValueForDataType looks the domain up or creates it. The instance properties cache one
 * domain per type group, so each lookup runs once per Domains object. Default sends a type to the
 * matching cached property, using the same grouping as the name mapping.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using LanviRa.Resources;
using LanviRa.Utils;

namespace LanviRa.WebFormToFormDesigner
{
    public class Domains
    {
        private readonly KBModel Model;
        /// <summary>
        /// Each cached domain stays null until its property is first read.
        /// </summary>
        Domain m_Numeric;
        Domain m_Character;
        Domain m_Bitmap;
        Domain m_Date;
        Domain m_DateTime;
        Domain m_Boolean;

        public Domains(KBModel Model)
        {
            this.Model = Model;
        }

        /// <summary>
        /// If no domain has the mapped name, a new one is made with that name, the given type and
        /// length 4, then saved. For example, DATE with no "K2BDate" domain creates "K2BDate" typed
        /// DATE with length 4.
        /// </summary>
        public static Domain DefaultValueForDataType(KBModel Model, eDBType Type)
        {            
            Domain dd = Domain.Get(Model, new QualifiedName(DefaultNameForDataType(Type)));
            if (dd == null)
            {
                dd = new Domain(Model);
                dd.Name = DefaultNameForDataType(Type);
                dd.Type = Type;
                dd.Length = 4;
                dd.Save();
            }
            return dd;
        }

        public static string DefaultNameForDataType(eDBType type)
        {
            // CHARACTER, VARCHAR and LONGVARCHAR share one name, as do BLOB and IMAGE. Any type
            // not listed falls to the default label, which returns the NUMERIC name.
            switch (type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    return "K2BObjectName";
                case eDBType.DATE:
                    return "K2BDate";
                case eDBType.DATETIME:
                    return "K2BDateTime";
                case eDBType.BLOB:
                case eDBType.IMAGE:
                    return "K2BImage";
                case eDBType.BOOLEAN:
                    return "K2BBool";
                default:
                case eDBType.NUMERIC:
                    return "K2BNumber";
            }
        }

        public Domain Numeric
        {
            get
            {
                // The null check makes the first read do the lookup or creation; later reads
                // return the cached domain.
                if (m_Numeric == null)
                    m_Numeric = Domains.DefaultValueForDataType(Model, eDBType.NUMERIC);
                return m_Numeric;
            }
        }
        public Domain Character
        {
            get
            {
                if (m_Character == null)
                    m_Character = Domains.DefaultValueForDataType(Model, eDBType.CHARACTER);
                return m_Character;
            }
        }
        public Domain Bitmap
        {
            get
            {
                if (m_Bitmap == null)
                    m_Bitmap = Domains.DefaultValueForDataType(Model, eDBType.IMAGE);
                return m_Bitmap;
            }
        }
        public Domain Date
        {
            get
            {
                if (m_Date == null)
                    m_Date = Domains.DefaultValueForDataType(Model, eDBType.DATE);
                return m_Date;
            }
        }
        public Domain DateTime
        {
            get
            {
                if (m_DateTime == null)
                    m_DateTime = Domains.DefaultValueForDataType(Model, eDBType.DATETIME);
                return m_DateTime;
            }
        }
        public Domain Boolean
        {
            get
            {
                if (m_Boolean == null)
                    m_Boolean = Domains.DefaultValueForDataType(Model, eDBType.BOOLEAN);
                return m_Boolean;
            }
        }

        /// <summary>
        /// A VARCHAR request returns Character, which resolves "K2BObjectName"; if that domain had
        /// to be created, its type is CHARACTER.
        /// </summary>
        public Domain Default(eDBType type)
        {
            switch (type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    return Character;
                case eDBType.DATE:
                    return Date;
                case eDBType.DATETIME:
                    return DateTime;
                case eDBType.BLOB:
                case eDBType.IMAGE:
                    return Bitmap;
                case eDBType.BOOLEAN:
                    return Boolean;
                default:
                case eDBType.NUMERIC:
                    return Numeric;
            }
        }
    }
}
