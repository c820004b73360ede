/*
 * Imports a CSV file taken from an SD card into an array of timestamped lines. Read returns an
 * error message on failure and an empty string on success. A missing file surfaces as the
 * open-failure message. Parsing matches the CsvBufIO file reader, except that double quotes are
 * stripped from the timestamp field, so a quoted date still parses. If reading fails, ReadedItems
 * stays the empty array from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace DML2.IO.CsvBufIO
{
    /// <summary>
    /// SDカードCSVファイルの読み込みクラス
    /// データ取り込み用です 
    /// </summary>
    public class SDReader
    {
        private readonly Func<int, Model.CsvValue> valueCreater;

        private readonly string fileName;

        /// <summary>
        /// 戻り値格納配列
        /// </summary>
        public Model.CsvLine[] ReadedItems { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="valueCreater">値生成関数</param>
        /// <param name="fileName">読み込みファイル名</param>
        public SDReader(Func<int, Model.CsvValue> valueCreater, string fileName)
        {
            this.valueCreater = valueCreater;
            this.fileName = fileName;
            this.ReadedItems = new Model.CsvLine[0];
        }

        /// <summary>
        /// ファイルの読み取りを実行する
        /// </summary>
        public string Read()
        {
            StreamReader sr;
            try
            {
                sr = new StreamReader(fileName, new UTF8Encoding(false));
            }
            catch
            {
                // Returned, not thrown, so callers must test for a non-empty result before using
                // ReadedItems.
                return "ファイルオープンに失敗しました";
            }

            string csv;
            try
            {
                csv = sr.ReadToEnd();
            }
            catch
            {
                return "ファイルの読み込みに失敗しました";
            }
            finally
            {
                // Closes the reader even when ReadToEnd threw.
                sr.Close();
            }

            StringReader srl = new StringReader(csv);
            var tempList = new List<Model.CsvLine>();
            do
            {
                string line = srl.ReadLine();
                if (line == null)
                {
                    break;
                }

                Model.CsvLine csvLine = CreateCsvLine(line);
                if (csvLine != null)
                {
                    tempList.Add(csvLine);
                }
            } while (true);

            // Replaced only after the whole file has parsed, so a failed read never leaves a
            // partial array.
            this.ReadedItems = tempList.ToArray();

            return "";
        }

        /// <summary>
        /// 行を構成した、CSVラインを生成する
        /// </summary>
        private Model.CsvLine CreateCsvLine(string line)
        {
            string[] split = line.Split(',');
            // Lines without a comma, including blank lines, are skipped.
            if (split.Length == 1)
            {
                return null;
            }

            DateTime timestamp;
            // A header row, such as the one DataExporter writes, fails the date parse and is
            // dropped.
            if (!DateTime.TryParse(split[0].Replace("\"", ""), out timestamp))
            {
                return null;
            }

            var values = new Model.CsvValue[(split.Length - 1)];
            for (int i = 1; i < split.Length; i++)
            {
                int value;
                // Only the timestamp is unquoted, so a quoted value field fails the integer parse
                // and becomes EmptyValue.
                if (!int.TryParse(split[i], out value))
                {
                    value = Model.CsvValue.EmptyValue;
                }
                values[i - 1] = valueCreater.Invoke(value);
            }

            return new Model.CsvLine(timestamp, values);
        }
    }
}
