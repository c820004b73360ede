/*
 * Cell that holds EmptyValue through the base default constructor and always shows EmptyText.
 */
namespace DML2.Model
{
    public class CsvValueEmpty : CsvValue
	{
		public CsvValueEmpty()
		{
		}

		public override string DisplayText
		{
			get
			{
				return CsvValue.EmptyText;
			}
		}
	}
}
