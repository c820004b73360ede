/*
 * Base for one integer cell that reserves three numbers for empty, error and overflow, and turns
 * each into display text.
 */
namespace DML2.Model
{
    // ***********************************************
    // 一つの値
    public abstract class CsvValue
	{
		public CsvValue()
		{
			this.Value	= EmptyValue;
		}


		/// <summary>
		/// The reserved empty and error values are kept as given. Any other value outside min..max
		/// becomes OverValue, so with a range of 0 to 400 the value 401 is stored as 999999 and
		/// shown as OVERF.
		/// </summary>
		public CsvValue(int value, int min, int max)
		{
			this.Value = value;

			// 空白
			if (value == EmptyValue)
			{
				return;
			}

			// エラー
			if (value == ErrorValue)
			{
				return;
			}

			if ((this.Value < min) || (max < this.Value))
			{
				this.Value = OverValue;
				return;
			}
		}


		// CSV上の値
		public int Value { get; }



		// エラーか？
		public bool IsError
		{
			get { return (this.Value == ErrorValue); }
		}

		// オーバーしているか？
		public bool IsOver
		{
			get { return (this.Value == OverValue); }
		}

		// 空白か？
		public bool IsEmpty
		{
			get { return (this.Value == EmptyValue); }
		}

		// 有効な値か？
		public bool IsValue
		{
			// True only for a value that is none of the three reserved markers.
			get { return (!this.IsError && !this.IsOver && !this.IsEmpty); }
		}


		// 表示用の文字
		public virtual string DisplayText
		{
			get
			{
				// エラー
				if (this.IsError)
				{
					return ErrorText;
				}

				// オーバーしている
				if (this.IsOver)
				{
					return OverText;
				}

				// 空白
				if (this.IsEmpty)
				{
					return EmptyText;
				}

				return (Value.ToString());
			}
		}



		// 空白
		public static int EmptyValue		{ get { return 999997; } }
		public static int ErrorValue		{ get { return 999998; } }
		public static int OverValue			{ get { return 999999; } }
		public static string EmptyText		{ get { return ""; } }
		public static string ErrorText		{ get { return "ERR"; } }
		public static string OverText		{ get { return "OVERF"; } }

	}


}
