/*
 * Describes a GeneXus variable by name and type and writes it into an object's variables part.
 * Constructors derive the type from a data type, attribute, domain, typed object, or an SDT or
 * transaction with an optional level; the last two use KMWVariableDefinitionHelper's serialized
 * names. Add looks a variable up by name, creating it if missing, and ToVariable copies name,
 * collection flag, control type, description and data type onto it. An internal error is reported
 * only when a newly created variable gets an invalid data type.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using static Artech.Genexus.Common.Properties.ATT;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Domain = Artech.Genexus.Common.Objects.Domain;
using SDT = Artech.Genexus.Common.Objects.SDT;
using Variable = Artech.Genexus.Common.Variable;
using System.Xml.Serialization;

namespace LanviRa.Utils
{
    public class VariableDefinition : FieldDefinition
    {
        /// <summary>
        /// True only once the ControlType setter has run; ToVariable then writes the control type,
        /// and otherwise resets the variable's control type to its default.
        /// </summary>
        public bool ControlTypeSet;
        ControlType_Enum controlType = ControlType_Enum.iifCAPTION;

        /// <summary>
        /// Serialized as an XML attribute. It is copied from the typed object in the ITypedObject
        /// constructor and from the source in Clone, and written to the variable by ToVariable.
        /// </summary>
        [XmlAttribute]
        public bool IsCollection;

        public override string Name
        {
            // Prefixes the stored name with an ampersand, so a base name Count reads as &Count;
            // NameNoAmp gives the bare name used for the actual variable.
            get { return '&' + base.Name; }
        }

        public string NameNoAmp { get {  return base.Name; } }


        public ControlType_Enum ControlType
        {
            get
            {
                return controlType;
            } 
            set
            {
                ControlTypeSet = true;
                controlType = value;
            }
        } // Controltype

        public VariableDefinition()
        { } // Default constructor

        public VariableDefinition(string Name) : base(Name)
        {
        } // Constructor

        public VariableDefinition(string Name, string DataType) : base(Name, DataType)
        {
        } // Constructor

        /// <summary>
        /// Creates a variable definition that is based on a KBObject
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="kbObject"></param>
        public VariableDefinition(string Name, KBObject kbObject)
            : this(Name, kbObject, null)
        {
        }

        /// <summary>
        /// Create a variable definition that is based on a KBObject level
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="kbObject">Can be a Transaction or an SDT</param>
        /// <param name="level"></param>
        public VariableDefinition(string Name, KBObject kbObject, string level)
        : base(Name)
        {
            // SdtType gets the serialized name, with the level appended when given. Anything other
            // than an SDT or transaction, including null, throws; for null the message shows an
            // empty object name.
            if (kbObject is SDT)
            {
                SdtType = KMWVariableDefinitionHelper.GetSerializedSDTName(kbObject as SDT, level);
            }
            else if (kbObject is Transaction)
            {
                SdtType = KMWVariableDefinitionHelper.GetSerializedTransactionName(kbObject as Transaction,level);
            }
            else
                throw new ArgumentOutOfRangeException($"Cannot define a variable based on object '{kbObject?.QualifiedNameString}'." );
        }

        /// <summary>
        /// The level's collection item name is used as the level string, so the type becomes the
        /// SDT name, a dot, and the item name.
        /// </summary>
        public VariableDefinition(string name, SDTLevel level)
        : this(name, level.SDT, level.CollectionItemName)
        {
        }

        public static VariableDefinition CreateFromKWMDefinition(string Name, string KWMDefinition)
        {
            return new VariableDefinition(Name){KWMDefinition = KWMDefinition};
        }

        public static VariableDefinition CreateFromKWMDefAndITypedObject(string Name, string KWMDefinition, ITypedObject obj)
        {
            // obj is typed as ITypedObject, so this calls the ITypedObject constructor and then
            // sets KWMDefinition.
            return new VariableDefinition(Name, obj){KWMDefinition = KWMDefinition};
        }

        public VariableDefinition(string name, BasedOnValue basedOn, string basedOnName)
        : base(name, basedOn, basedOnName)
        { } // constructor

        public VariableDefinition(string Name, DataTypes Datatype)
        : base(Name, Datatype.ToString())
        {
        } // Constructor

        public VariableDefinition(string Name, DataTypes Datatype, int length)
        : base(Name, Datatype, length)
        {
        } // Constructor

        public VariableDefinition(string Name, DataTypes Datatype, int precision, int scale)
        : base(Name, Datatype, precision, scale)
        {
        }

        public VariableDefinition(string name, Attribute att) : base(name, att)
        {
        }

        public VariableDefinition(string name, Domain att) : base(name, att)
        {
        }

        public VariableDefinition(Attribute att) : base(att.Name, att)
        {
        }

        public VariableDefinition(string name, eDBType type) : base(name, type)
        {
        }

        public VariableDefinition(string name, eDBType type, int length) : base(name, type, length, default(int?))
        { }

        public VariableDefinition(string name, ITypedObject type) : base(name)
        {
            // The type is resolved in this order: attribute, domain, then a variable's own base
            // attribute or domain. For text, blob and SDT types its DataTypeString is used when
            // present. Otherwise the raw database type is taken, with length as Precision and
            // decimals as Scale.
            if (type is Attribute)
            {
                this.Attribute = type as Attribute;
            }
            else if (type is Domain)
            {
                this.Domain = type as Domain;
            }
            else if (type is Variable)
            {
                var tmpvar = type as Variable;
                if (tmpvar.AttributeBasedOn != null)
                    this.Attribute = tmpvar.AttributeBasedOn;
                else if (tmpvar.DomainBasedOn != null)
                    this.Domain = tmpvar.DomainBasedOn;
                else if ((type.Type == eDBType.CHARACTER || type.Type == eDBType.LONGCHAR || type.Type == eDBType.BLOB || type.Type == eDBType.BLOB_BITMAP || type.Type == eDBType.LONG_VARCHAR || type.Type == eDBType.GX_SDT) && tmpvar.GetPropertyValue<string>("DataTypeString") != null)
                {
                    Datatype = tmpvar.GetPropertyValue<string>("DataTypeString");
                }
                else
                {
                    DbType = type.Type;
                    Precision = type.Length;
                    Scale = type.Decimals;
                }
            }
            else
            {
                DbType = type.Type;
                Precision = type.Length;
                Scale = type.Decimals;
            }
            // The collection flag is taken from the typed object in every branch.
            this.IsCollection = type.IsCollection;
        } // Constructor

        public void AddTo(KBObject kbobject)
        {
            Add(kbobject.Parts.Get<VariablesPart>(), this);
        }

        public void AddTo(VariablesPart variables)
        {
            Add(variables, this);
        }

        public VariableDefinition Clone(string name)
        {
            // Copies type, description, collection and KWM members under a new name. ControlType
            // is not copied, so ToVariable on the clone resets the variable's control type to its
            // default.
            return new VariableDefinition(name){ Description = this.Description, Type = this.Type, Attribute = this.Attribute, Domain = this.Domain, IsCollection = this.IsCollection, KWMDefinition = this.KWMDefinition, Precision = this.Precision, Scale = this.Scale, SdtType = this.SdtType};
        }

        public bool ToVariable(Variable var)
        {
            return ToVariable(this, var);
        }

        public static bool ToVariable(VariableDefinition variableDefinition, Variable var)
        {
            // The name is always written without the ampersand; the checks below assign other
            // properties only when they differ from the variable's current values.
            var.Name = variableDefinition.NameNoAmp;

            if (var.IsCollection != variableDefinition.IsCollection)
                var.IsCollection = variableDefinition.IsCollection;

            // A definition that never set ControlType clears any non-default control type the
            // variable had.
            if (variableDefinition.ControlTypeSet)
            {
                if (var.GetPropertyValue<ControlType_Enum>("ControlType") !=
                    variableDefinition.ControlType)
                    var.SetPropertyValue("ControlType", variableDefinition.ControlType);
            }
            else if (!var.IsPropertyDefault("ControlType"))
            {
                var.ResetProperty("ControlType");
            }
            
            // A null description keeps the variable's existing description.
            if (variableDefinition.Description != null && var.Description != variableDefinition.Description)
                var.Description = variableDefinition.Description;

            // The result of SetDatatype becomes the return value, which Add uses to detect an
            // invalid type.
            return variableDefinition.SetDatatype(var);
        }

        public static void Add(VariablesPart variables, VariableDefinition variableDefinition)
        {
            bool added;
            var variable = GetByName(variables, variableDefinition.NameNoAmp, out added);
            var properlyDefined = ToVariable(variableDefinition, variable);
            // Only a newly created variable is reported; an existing one whose data type fails is
            // left as is without a message.
            if (added && !properlyDefined)
               SELDAZOOutput.InternalError(
                    $"Variable '{variableDefinition.Name}' has an invalid data type '{variableDefinition.Datatype}'.");
        }

        public static Variable GetByName(VariablesPart variables, string name, out bool added)
        {
            // The lookup lowercases both names, so count finds an existing Count. When none
            // matches, a new variable is created with the given name and added to the part, and
            // added is set to true.
            Variable variable = variables.Variables.Find(x => x.Name.ToLower() == name.ToLower());
            if (variable == null)
            {
                variable = new Artech.Genexus.Common.Variable(variables);
                variable.Name = name;
                variables.Add(variable);
                added = true;
            }
            else
                added = false;
            return variable;
        }
    } // class VariableDefinition
} // namespace LanviRa.Utils
