/*
 * Cell limited to -32000..32000 that displays as the base integer text; values outside the range
 * become OverValue. Creater is the factory CsvBufNama passes to CsvBuf.
 */
namespace DML2.Model
{
	public class CsvValueNama : CsvValue
	{
		public CsvValueNama()
        {
        }

		public CsvValueNama(int value)
			: base(value, MinValue, MaxValue)
		{
		}


		// 取扱い上、限界値
		public static int MaxValue
		{
			get
			{
				return (32000);
			}
		}

		// 取扱い上、限界値
		public static int MinValue
		{
			get
			{
				return (-32000);
			}
		}



		// デリゲート
		public static CsvValueNama Creater(int value)
		{
			return (new CsvValueNama(value));
		}
	}
}
