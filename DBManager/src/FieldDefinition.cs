/*
 * Describes one table column (its name, type, length, scale, key, case sensitivity and
 * autoincrement flag), built either from a schema DataRow or from a space-separated text
 * definition. The Create factories return FieldDefinitionFirebird for Firebird and the base class
 * otherwise. Both constructors turn the type text into a FieldType through the virtual
 * TypeName2Type, so an override in a subclass takes effect during construction. ColumnIntegralType
 * renders the type back as text, and the equality members decide whether two definitions match.
 */
using System;
using System.Data;
using System.Linq;

namespace DBManager {
    /// <summary>
    /// Content of a field definition in the configuration file.
    /// </summary>
    public class FieldDefinition : IEquatable<FieldDefinition> {

        public const string PRIMARY_KEY_NAME = "PRIMARY KEY";
        /// <summary>
        /// UNIQUE_KEY_NAME also serves as a case label when text definitions are parsed, so a token
        /// UNIQUE in a definition maps to this key.
        /// </summary>
        public const string UNIQUE_KEY_NAME = "UNIQUE";

        public string Name { get; set; }
        public FieldType Type { get; set; }
        public string TypeName { get; private set; }
        public int Length { get; set; }
        public int Scale { get; set; }
        public bool CaseSensitive { get; set; }
        public bool IsAutoincrement { get; private set; }
        /// <summary>
        /// Only VARCHAR, TINYINT, CHAR and DECIMAL get a size suffix. A VARCHAR with Length 50
        /// gives VARCHAR(50), and a DECIMAL with Length 8 and Scale 3 gives DECIMAL(8,3).
        /// MEDIUMINT, BIGINT and every other type render as the bare enum name.
        /// </summary>
        public string ColumnIntegralType
        {
            get
            {
                string typeText = this.Type.ToString();
                // A Length of 0 or less skips the suffix even for sized types, so a VARCHAR with
                // no length renders as VARCHAR.
                if (this.Length > 0)
                {
                    switch (this.Type)
                    {
                        case FieldType.MEDIUMINT:
                        case FieldType.BIGINT:
                            {
                                break;
                            }
                        case FieldType.VARCHAR:
                        case FieldType.TINYINT:
                        case FieldType.CHAR:
                            {
                                typeText = typeText + "(" + Length.ToString() + ")";
                                break;
                            }
                        case FieldType.DECIMAL:
                            {
                                typeText = typeText + "(" + Length.ToString() + "," + Scale.ToString() + ")";
                                break;
                            }
                    }
                }
                return typeText;
            }
        }
        public string Key { get; set; } = "";

        /// <summary>
        /// Expects the row's table to have FieldName, FieldType and FieldLength columns.
        /// COLUMN_TYPE, ColumnKey, CollationName and Extra are read only when they are present.
        /// </summary>
        public FieldDefinition(System.Data.DataRow definition) {
            this.Name = ((string)definition["FieldName"]).Trim();
            this.TypeName = (string)definition["FieldType"];
            this.Type = this.TypeName2Type(this.TypeName);
            if (definition["FieldLength"] != DBNull.Value) {
                Length = Convert.ToInt32(definition["FieldLength"]);
            }else if (definition.Table.Columns.Contains("COLUMN_TYPE")) {//MySQL исключение
                // Strips the type name and brackets from COLUMN_TYPE: with TypeName decimal,
                // decimal(8,3) leaves 8,3, and varchar(50) with TypeName varchar leaves 50.
                // Replace is case-sensitive, so the type name is removed only when its casing
                // matches.
                string columnType = definition["COLUMN_TYPE"].ToString().Replace(this.TypeName, "").Replace("(", "").Replace(")", ""); ;
                int len;
                // Text that is neither an integer nor comma-separated, such as 11 unsigned, leaves
                // len at 0, because TryParse sets it to 0 on failure.
                if (!int.TryParse(columnType, out len)) {
                    // DECIMAL (5.2, "5=byte + 2=dot + 2=scale")
                    // DECIMAL (8,3, "8=byte + 1=dot + 3=scale")
                    if (columnType.Contains(",")) {
                        // For 8,3 the part before the comma becomes Length 8 and the part after it
                        // becomes Scale 3. If the second part does not parse, Scale stays 0.
                        int.TryParse(columnType.Split(',')[0], out len);
                        int scale;
                        if (int.TryParse(columnType.Split(',')[1], out scale)) {
                            this.Scale = scale;
                        }
                    }
                }
                Length = len;
            } else {
                // Without any len source, the fixed default size for the type is used.
                Length =  GetLengthByType(this.Type);
            }
            // Only PRI and UNI, in any letter case, set a key; any other value leaves Key as the
            // empty string.
            if (definition.Table.Columns.Contains("ColumnKey")) {
                switch(definition["ColumnKey"].ToString().ToUpper())
                {
                    case "PRI":
                        {
                            Key = PRIMARY_KEY_NAME;
                            break;
                        }
                    case "UNI":
                        {
                            Key = UNIQUE_KEY_NAME;
                            break;
                        }
                }
            }
            // A collation name containing _bin marks the column case-sensitive; otherwise
            // CaseSensitive stays false.
            if (definition.Table.Columns.Contains("CollationName") && definition["CollationName"].ToString().Contains("_bin")) {
                CaseSensitive = true;
            }
            if (definition.Table.Columns.Contains("Extra")) {
                string extra = definition["Extra"].ToString().ToUpper();
                IsAutoincrement = extra.Contains("AUTO_INCREMENT");
            }
        }

        /// <summary>
        /// Brackets become separators and dots become commas. Id INT(11) PRIMARY_KEY AUTO_INCREMENT
        /// yields the tokens Id, INT, 11, PRIMARY_KEY and AUTO_INCREMENT, and Price DECIMAL(5.2)
        /// yields Price, DECIMAL and 5,2. The double-space Replace runs only once, so longer runs
        /// of spaces can still leave empty tokens.
        /// </summary>
        public FieldDefinition(string definition) {
            string[] definitionValues = definition.Trim().Replace("  ", " ").Replace("(", " ").Replace(")", "").Replace(".", ",").Split(' '); //MSSQL исключение
            // A single token sets nothing, leaving Name and TypeName null and Type at the enum's
            // default value.
            if (definitionValues.Length > 1) {
                this.Name = definitionValues[0];
                this.TypeName = definitionValues[1];
                this.Type = this.TypeName2Type(this.TypeName);
                if (definitionValues.Length >= 3) {
                    int length;
                    if (!int.TryParse(definitionValues[2].Trim(), out length)) {
                        // DECIMAL (5.2, "5=byte + 2=dot + 2=scale")
                        // DECIMAL (8,3, "8=byte + 1=dot + 3=scale")
                        if (definitionValues[2].Contains(",")) {
                            int.TryParse(definitionValues[2].Split(',')[0].Trim(), out length);
                            if (int.TryParse(definitionValues[2].Split(',')[1].Trim(), out int scale)) {
                                this.Scale =  scale;
                            }
                        }
                    }
                    this.Length = length;
                    // The scan starts at index 2, so modifiers placed right after the type are
                    // found even when no length is given. Numeric tokens match no case.
                    for (int i = 2; i < definitionValues.Length; i++) {
                        switch (definitionValues[i].ToUpper())
                        {
                            // The primary key is written with an underscore because a space would
                            // split it into two tokens.
                            case "PRIMARY_KEY" :
                                {
                                    Key = PRIMARY_KEY_NAME;
                                    break;
                                }
                            case UNIQUE_KEY_NAME:
                                {
                                    Key = UNIQUE_KEY_NAME;
                                    break;
                                }
                            case "BINARY":
                                {
                                    CaseSensitive = true;
                                    break;
                                }
                            case "AUTO_INCREMENT":
                                {
                                    IsAutoincrement = true;
                                    break;
                                }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns a FieldDefinitionFirebird for Firebird rows and the base type for every other
        /// database type.
        /// </summary>
        public static FieldDefinition Create(System.Data.DataRow definition, DatabaseTypes dbType) {
            if (dbType == DatabaseTypes.Firebird) {
                return new FieldDefinitionFirebird(definition);
            }
            return new FieldDefinition(definition);
        }
        public static FieldDefinition Create(string definition, DatabaseTypes dbType) {
            if (dbType == DatabaseTypes.Firebird) {
                return new FieldDefinitionFirebird(definition);
            }
            return new FieldDefinition(definition);
        }
        /// <summary>
        /// Get the default length for the field type
        /// </summary>
        /// <param name="type">Field type</param>
        /// <returns></returns>
        public int GetLengthByType(FieldType type){
            // Gives the fixed size used when a schema row has no length: TINYINT 1, SMALLINT 2,
            // MEDIUMINT 3, INTEGER and TIME 4, BIGINT, BLOB, TIMESTAMP and DATETIME 8, and IMAGE
            // 16. Every other type, VARCHAR included, gets 0.
            switch (type){
                case FieldType.TINYINT:
                    {
                        return 1;
                    }
                case FieldType.SMALLINT:
                    {
                        return 2;
                    }
                case FieldType.MEDIUMINT:
                    {
                        return 3;
                    }

                case FieldType.INTEGER:
                case FieldType.TIME:
                    {
                        return 4;

                    }
                    
                case FieldType.BIGINT:
                   
                case FieldType.BLOB:
                case FieldType.TIMESTAMP:
                case FieldType.DATETIME:
                    {
                        return 8;

                    }
                case FieldType.IMAGE:
                    {
                        return 16;

                    }
                default:
                    {
                        return 0;
                    }
            }
        }
        /// <summary>
        /// First tries a case-insensitive enum parse of the trimmed name, then a small alias table
        /// (for example INT64 becomes BIGINT). A name that matches neither yields
        /// FieldType.UNKNOWN.
        /// </summary>
        protected virtual FieldType TypeName2Type(string typeName, int len = 0) 
        {
            FieldType res = FieldType.UNKNOWN;
            string upperName = typeName.Trim().ToUpper();
            if(Enum.TryParse<FieldType>(upperName, true, out FieldType parsed)){
                res = parsed;
            }else{
                switch (upperName)
                {
                    case "LONG": { res = FieldType.BIGINT; break; }
                    case "INT": { res = FieldType.INTEGER; break; }
                    case "SHORT": { res = FieldType.SMALLINT; break; }
                    case "VARYING": { res = FieldType.VARCHAR; break; }
                    case "INT64": { res = FieldType.BIGINT; break; }
                }
            }
            return res;
        }
        #region IEquatable members
        /// <summary>
        /// Compare the contents of two objects
        /// </summary>
        /// <param name="left">first object</param>
        /// <param name="right">second object</param>
        /// <returns></returns>
        public static bool operator == (FieldDefinition left, FieldDefinition right) {
            // If either side is null, the result is true only when both are null. Otherwise the
            // names are compared case-insensitively together with Type, Length and CaseSensitive.
            // Scale, Key and IsAutoincrement are not compared, so DECIMAL(8,2) and DECIMAL(8,3)
            // with the same name count as equal.
            if (object.Equals(left, null) || object.Equals(right, null)) {
                return object.Equals(left, right);
            } else {
                return (
                    left.Name.ToUpper() == right.Name.ToUpper() &&
                    left.Type == right.Type &&
                    left.Length == right.Length &&
                    left.CaseSensitive == right.CaseSensitive);
            }
        }
        public static bool operator !=(FieldDefinition left, FieldDefinition right) {
            return !(left == right);
        }
        public override int GetHashCode() {
            // Combines the same four values that == compares, with the name upper-cased, so
            // definitions that are equal under == get the same hash.
            return Name.ToUpper().GetHashCode() ^ Type.GetHashCode() ^ Length.GetHashCode() ^ CaseSensitive.GetHashCode();
        }
        public override bool Equals(object obj) {
            // Defers to ==, so it also ignores Scale, Key and IsAutoincrement.
            return obj is FieldDefinition && this == (FieldDefinition)obj;
        }

        public bool Equals(FieldDefinition other) {
            // Compares only the names, case-insensitively. Generic collections and LINQ operators
            // that use the default comparer go through this overload, while == and Equals(object)
            // also compare type, length and case sensitivity.
            return other.Name.ToUpper() == Name.ToUpper();
        }
        #endregion IEquatable members
    }
}
