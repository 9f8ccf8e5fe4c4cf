/*
 * Common base for the SDP line types: each records which field kind it is and parses the text
 * after its "x=" prefix itself.
 */
namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for BaseField.
	/// </summary>
	public abstract class BaseField
	{
		public BaseField( FieldTypes fieldType )
		{
			this.fieldType = fieldType;
		}
		public override string ToString()
		{
			return "";		  
		}

		FieldTypes fieldType;
		public FieldTypes FieldType
		{
			get
			{
				return this.fieldType;
			}
			set
			{
				this.fieldType = value;
			}
		}
		public abstract bool Parse( string stringToParse );
	}
}
