/*
 * Sets the FieldType of a Firebird column, built from a DataRow or a string, from TypeName and
 * Length once the base constructor has run.
 */
using System.Data;

namespace DBManager
{
    public class FieldDefinitionFirebird : FieldDefinition
    {
        public FieldDefinitionFirebird(DataRow definition) :
            base(definition)
        {
            Type = TypeName2Type(TypeName, Length);
        }

        public FieldDefinitionFirebird(string definition) : base(definition)
        {
            Type = TypeName2Type(TypeName, Length);
        }

        protected override FieldType TypeName2Type(string typeName, int len = 0)
        {
            // LONG of length 4 becomes INTEGER and any other length becomes BIGINT; the name is
            // trimmed and upper-cased first.
            if (typeName.Trim().ToUpper() == "LONG")
                return len == 4 ? FieldType.INTEGER : FieldType.BIGINT;
            return base.TypeName2Type(typeName, len);
        }
    }
}
