/*
 * One CSV row: a timestamp as column 0 and a value list that reads as empty past its end and grows
 * when written past its end. Rows order by timestamp.
 */
using System;

namespace DML2.Model
{
	// ***********************************************
	// １行分
	public class CsvLine : IComparable<CsvLine>
    {
        public CsvLine(DateTime timestamp, CsvValue[] values)
        {
            this.Timestamp	= timestamp;
            this.Values		= new CsvValues(values);
        }

        // 0列目
        public DateTime Timestamp { get; }

		public CsvValues	Values { get; }

		public int Cols
        {
			get
			{
				return this.Values.Length;
			}
        }

        // デフォルトソート
        public int CompareTo(CsvLine other)
        {
            return this.Timestamp.CompareTo(other.Timestamp);
        }


		public class CsvValues
        {
			public CsvValues(CsvValue[] values)
            {
				// The caller's array is held as is until a write past the end, when Array.Resize
				// replaces it with a new array.
				this.values = values;
            }

			private CsvValue[]  values;

			public int Length
            {
				get	{ return this.values.Length; }
            }

            public CsvValue this[int index]
            {
				get
                {
					// The empty value returned here is not stored, so reads never change Length.
					if (index >= this.values.Length)
					{
						return (new CsvValueEmpty());
					}

					return this.values[index];
                }

				set
                {
					if(index >= this.values.Length)
                    {
						// With Length 3, writing index 5 grows the array to 6 and fills slots 3
						// and 4 with empty values.
						this.ResizeBuf(index + 1);
                    }

					this.values[index] = value;
                }
            }


			private void ResizeBuf(int newSize)
			{
				int	oldSize = this.values.Length;

				Array.Resize<CsvValue>(ref this.values, newSize);

				for (int i = oldSize; i < newSize; ++i)
				{
					this.values[i] = new CsvValueEmpty();
				}
			}
		}
	}
}
