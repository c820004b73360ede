/*
 * Battery cell limited to 0..400, shown with one decimal place.
 */
namespace DML2.Model
{
    // ***********************************************
    // 一つの値
    public class CsvValueBatt : CsvValue
	{
		public CsvValueBatt()
		{
		}
		

		public CsvValueBatt(int value)
			: base(value, MinValue, MaxValue)
        {
        }


		public override string DisplayText
        {
			get
			{
				if (this.IsError)
				{
					return CsvValue.ErrorText;
				}


				if (this.IsOver)
				{
					return CsvValue.OverText;
				}


				if (this.IsEmpty)
				{
					return CsvValue.EmptyText;
				}

				// Shown in tenths: 123 displays as 12.3 and 400 as 40.0.
				return string.Format("{0}.{1}", this.Value / 10, this.Value % 10);
			}
        }



		// 取扱い上、限界値
		public static int	MaxValue
		{
			get
			{
				return (400);
			}
		}


		// 取扱い上、限界値
		public static int MinValue
		{
			get { return (0); }
		}



		// デリゲート
		public static CsvValueBatt Creater(int value)
        {
			// Passed to CsvBuf as its value factory through the CsvBufBatt base constructor.
			return new CsvValueBatt(value);
        }

	}
}
