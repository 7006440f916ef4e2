/*
 * Describes a field's data type from one of several sources: a type string, a database type with
 * size, a structured type name, a domain or an attribute. SetDatatype applies that type to a typed
 * object. Only Name, Description and Type take part in XML serialization. Type folds the sources
 * into one string, writing domains and attributes with "dom:" and "att:" prefixes and resolving
 * them back against Context.Model when read. SetDatatype compares its string with the object's
 * current type, ignoring case, and parses only when they differ.
 */
using System;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace LanviRa.Utils
{
	public class FieldDefinition
	{
		public enum DataTypes
		{
			Numeric,
			Character,
			VarChar,
			Boolean,
			Messages,
			XMLReader,
			XMLWriter,
			WebSession,
			HttpResponse,
			HttpRequest,
			File,
			ExcelDocument,
			Window,
			Blob,
			BlobFile
		}
		public enum BasedOnValue{Domain,Attribute}
		[XmlIgnore]
		public string Datatype;
		[XmlIgnore]
		public eDBType? DbType;
		[XmlIgnore]
		public int? Precision;
		[XmlIgnore]
		public int? Scale;
		[XmlIgnore]
		public string SdtType;
		[XmlIgnore]
		public Domain Domain;
		[XmlIgnore]
		public Attribute Attribute;
		[XmlIgnore]
		public string KWMDefinition;

		[XmlAttribute]
		public virtual string Name { get; set; }

		[XmlAttribute]
		public virtual string Description { get; set; }

		[XmlAttribute]
		public string Type
		{
			get 
			{ 
				// Sources are tried in the order type string, domain, attribute, structured type.
				// A definition set only through DbType returns null, so its type is not written.
				if (Datatype != null)
					return Datatype;
				else if (Domain != null)
					return "dom:" + Domain.Name; 
				else if (Attribute != null)
					return "att:" + Attribute.Name;
				else if (SdtType != null)
					return SdtType;
                return null;
            }
			set 
			{
				// Prefixes match in any case; any other value, null included, goes into Datatype.
				// The setter leaves the other sources unchanged.
				if (value?.StartsWith("dom:", StringComparison.InvariantCultureIgnoreCase) == true)
				{
					Domain = Domain.Get(Context.Model, new QualifiedName(value.Substring(4)));
				}
				else if (value?.StartsWith("att:", StringComparison.InvariantCultureIgnoreCase) == true)
				{
					Attribute = Artech.Genexus.Common.Objects.Attribute.Get(Context.Model, value.Substring(4));
				}
				else
				{
					Datatype = value;
				}
			}

		}

		public FieldDefinition() : this(string.Empty) { }

		public FieldDefinition( string Name)
		{
			this.Name = Name;
		}

		public FieldDefinition( string Name, string Datatype ) 
		{
			this.Name = Name;
			this.Datatype = Datatype;
		}

		public FieldDefinition(string Name, eDBType type)
		{
			this.Name = Name;
			this.DbType = type;
		}

		public FieldDefinition(string Name, eDBType type, int? precision, int? scale)
		{
			this.Name = Name;
			this.DbType = type;
			this.Precision = precision;
			this.Scale = scale;
		}

		public FieldDefinition(string Name, string dataType, int precision, int scale) : this(Name)
		{
			// "datetime" in any case is kept without a size; otherwise "Numeric", 10 and 2 give
			// "Numeric(10,2)".
			if (dataType.Equals("datetime", StringComparison.InvariantCultureIgnoreCase))
			{
				this.Datatype = dataType;
				return;
			}
			this.Datatype = string.Format("{0}({1},{2})", dataType, precision, scale);
		}

		public FieldDefinition(string name, BasedOnValue basedOn, string qualifiedName) : this(name)
		{
			// With Domain and "Sales.Amount", this gives "Domain:Amount, Sales"; a name with no
			// dot gives "Domain:Amount".
			Datatype = basedOn.ToString() + ":";
			var lastI = qualifiedName.LastIndexOf('.');
			if (lastI >= 0)
			{
				Datatype += qualifiedName.Substring(lastI + 1) + ", " + qualifiedName.Substring(0, lastI);
			}
			else
			{
				Datatype += qualifiedName.Substring(lastI + 1);
			}
		}

		public FieldDefinition(string Name, DataTypes Datatype) : this(Name, Datatype.ToString())
		{
		}
		public FieldDefinition( string Name, DataTypes Datatype, int length) : this( Name, Datatype.ToString() + "(" + Artech.Common.Helpers.Strings.Format.FormatInteger( length) + ")" ) 
		{
			// Numeric also fills DbType and Precision, but SetDatatype uses the Datatype string
			// first because it is set.
			if (Datatype ==DataTypes.Numeric )
			{
				DbType = eDBType.NUMERIC;
				Precision = length;
			}
		}

		/// <summary>
		/// Numeric, 10 and 2 give "Numeric(10.2)". For Numeric only, DbType, Precision and Scale
		/// are filled as well.
		/// </summary>
		public FieldDefinition( string Name, DataTypes Datatype, int precision, int scale ) : this( Name, string.Format( "{0}({1}.{2})", Datatype.ToString(), precision, scale ) ) 
		{
			if (Datatype ==DataTypes.Numeric )
			{
				DbType = eDBType.NUMERIC;
				Precision = precision;
				Scale = scale;
			}
		}

		public FieldDefinition( string name, Attribute att )
		{
			this.Name = name;
			this.Attribute = att;
			
		}

		public FieldDefinition( string name, Domain dom )
		{
			this.Name = name;
			this.Domain = dom;

		}


		public bool SetDatatype(PropertiesObject field)
		{
			// Returns false only for a field that is not typed. Otherwise it returns the result of
			// ParseInto, or true when nothing had to change.
			if (!(field is ITypedObject))
				return false;
			ITypedObject obj = (ITypedObject)field;
			// Sources are tried in the same order as the Type getter. A domain or attribute is
			// skipped when the field cannot take one, and the next source is tried instead.
			if (Datatype != null)
			{
				if (!Datatype.Equals( new DataType( obj ).ToString(), StringComparison.InvariantCultureIgnoreCase ))
				{
					return DataType.ParseInto( obj.Model, Datatype, obj );
				}
			}
			else if (Domain != null && field is IDomainTypedObject)
			{
				IDomainTypedObject domObj = (IDomainTypedObject)field;
				if (domObj.DomainBasedOn != Domain)
				{
					domObj.DomainBasedOn = Domain;
				}
			}
			else if (Attribute != null && field is IAttributeTypedObject)
			{
				IAttributeTypedObject attObj = (IAttributeTypedObject)field;
				if (attObj.AttributeBasedOn != Attribute)
				{
					attObj.AttributeBasedOn = Attribute;
				}
			}
			else if (SdtType != null)
			{
				if (!SdtType.Equals(new DataType(obj).ToString(),StringComparison.InvariantCultureIgnoreCase))
				{
					return DataType.ParseInto(obj.Model, SdtType, obj);
				}
			}
			else
			{
				// Only character, varchar, long varchar and numeric get a size. CHARACTER with
				// Precision 20 gives "CHARACTER(20)"; NUMERIC with 10 and 2 gives "NUMERIC(10.2)";
				// NUMERIC with 8 and no scale gives "NUMERIC(8.0)"; NUMERIC without a precision
				// gives "NUMERIC(4.0)".
				string attrDatatype = DbType.ToString();
				if (DbType == eDBType.CHARACTER || DbType == eDBType.VARCHAR || DbType == eDBType.LONGVARCHAR || DbType == eDBType.NUMERIC)
				{
					if (Precision != null)
					{
						attrDatatype += string.Format("({0}", Precision);
						if (Scale != null && Scale != 0)
						{
							attrDatatype += string.Format(".{0}", Scale);
						}
						else if (DbType == eDBType.NUMERIC)
						{
							attrDatatype += ".0";
						}
						attrDatatype += ")";
					}
					else if (DbType == eDBType.NUMERIC)
					{
						attrDatatype += "(4.0)";
					}
				}
				if (!attrDatatype.Equals(new DataType(obj).ToString(),StringComparison.InvariantCultureIgnoreCase))
				{
					return DataType.ParseInto(obj.Model, attrDatatype, obj);
				}
			}
			return true;

		}
	
		/// <summary>
		/// Builds the same form from an object's own type. VARCHAR with length 40 gives
		/// "VARCHAR(40)", NUMERIC with length 10 and no decimals gives "NUMERIC(10.0)", and NUMERIC
		/// with length 0 gives "NUMERIC(4.0)".
		/// </summary>
		public static string TypeToString(ITypedObject type)
		{
			string attrDatatype = type.Type.ToString();
			if (type.Length != 0)
			{
				attrDatatype += string.Format("({0}", type.Length);
				if (type.Decimals != 0)
				{
					attrDatatype += string.Format(".{0}", type.Decimals);
				}
				else if (type.Type == eDBType.NUMERIC)
				{
					attrDatatype += ".0";
				}
				attrDatatype += ")";
			}
			else if (type.Type == eDBType.NUMERIC)
			{
				attrDatatype += "(4.0)";
			}
			return attrDatatype;
		}
	}
}
