/*
 * Checks text box input and marks the box that fails. Every check returns an empty string on
 * success or a Japanese error message on failure. On failure it paints the box pink, focuses it
 * and selects its text; on success it resets the background. ShowMsgBox presents a message centred
 * on the form through MsgBoxEx. CheckMailAddress applies a fixed sequence of address rules and
 * reports only the first one broken.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DML2.Util
{
    public static class Validater
    {
        public static void ShowMsgBox(Form owner, string msg)
        {
            MsgBoxEx.Show(owner, msg, "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// TextBoxの入力値が整数値であるか、表示範囲内か確認する
        /// </summary>
        /// <param name="txtBox">確認するTextBox</param>
        /// <param name="min">許容下限値</param>
        /// <param name="max">許容上限値</param>
        /// <returns>整数値ではない、または表示範囲外の場合はエラーメッセージ、問題ない場合は空文字列を返す</returns>
        public static string CheckInt(TextBox txtBox, int min, int max)
        {
            int val;
            // Parsing uses int.TryParse under the current culture, so blank text, decimals and
            // values beyond int's range all get the parse message.
            if (int.TryParse(txtBox.Text, out val) == false)
            {
                SetError(txtBox);
                return "入力した文字列が数値として認識できませんでした。";
            }
            // Both bounds are inclusive: with min 1 and max 100, "100" passes and "101" gets the
            // range message.
            if (val < min || max < val)
            {
                SetError(txtBox);
                return "入力した数値が設定範囲を超えています。";
            }
            ClearError(txtBox);
            return "";
        }
        /// <summary>
        /// TextBoxの入力値に全角文字が含まれるか確認する
        /// </summary>
        /// <param name="txtBox">確認するTextBox</param>
        /// <returns>全角文字が含まれる場合はエラーメッセージ、含まれない場合は空文字列を返す</returns>
        public static string CheckWideChar(TextBox txtBox)
        {
            // Shift_JIS encodes single-byte characters in one byte and full-width ones in two, so
            // any full-width character makes the byte count exceed the character count. For
            // example, "ab" gives 2 bytes for 2 characters and passes, while "ａb" gives 3 bytes
            // for 2 characters and fails.
            if (Encoding.GetEncoding("Shift_JIS").GetByteCount(txtBox.Text) != txtBox.Text.Length)
            {
                SetError(txtBox);
                return "全角文字が使われています";
            }
            ClearError(txtBox);
            return "";
        }
        /// <summary>
        /// TextBoxの入力値がメールアドレスの書式に合っているか確認する
        /// </summary>
        /// <param name="txtBox">確認するTextBox</param>
        /// <returns>メールアドレスの書式に合っている場合は空文字列、合っていない場合はエラーメッセージを返す</returns>
        public static string CheckMailAddress(TextBox txtBox)
        {

            string msg = "";
            string text = txtBox.Text;

            // 未入力の場合はなにもしない（TextBoxは未入力の場合もある）
            if (text == "")
            {
                ClearError(txtBox);
                return "";
            }

            // 仕様：＠があること
            if (text.Contains("@") == false)
            {
                msg = "「@」（アットマーク）が使われていません。";
            }
            else if (Regex.IsMatch(text, ".*@.*@.*"))
            {
                msg = "「@」（アットマーク）が二つ以上使われています。";
            }
            else
            {
                // With exactly one "@", Split yields two parts, the local part and the domain.
                string[] pair = text.Split('@');
                string user = pair[0];
                string domain = pair[1];
                if (user == "" || domain == "")
                {
                    msg = "「@」（アットマーク）の前後にテキストがありません。";
                }
                else
                {
                    // 全角チェック
                    msg = CheckWideChar(txtBox);
                    if (msg == "")
                    {
                        // 禁止文字チェック
                        if (text.Contains(" "))
                        {
                            msg = "使用禁止文字「 」スペースが使われています。";
                        }
                        else if (text.Contains(","))
                        {
                            msg = "使用禁止文字「,」カンマが使われています。";
                        }
                        else if (text.Contains(":"))
                        {
                            msg = "使用禁止文字「:」コロンが使われています。";
                        }
                        else if (text.Contains(";"))
                        {
                            msg = "使用禁止文字「;」セミコロンが使われています。";
                        }
                        else if (text.Contains("\""))
                        {
                            msg = "使用禁止文字「\"」ダブルクォーテーションが使われています。";
                        }
                        else if (text.Contains("(") || text.Contains(")"))
                        {
                            msg = "使用禁止文字「( )」カッコが使われています。";
                        }
                        else if (text.Contains("[") || text.Contains("]"))
                        {
                            msg = "使用禁止文字「[ ]」角カッコが使われています。";
                        }
                        else if (text.Contains("<") || text.Contains(">"))
                        {
                            msg = "使用禁止文字「< >」大小記号が使われています。";
                        }                        // ドメイン部チェック
                        else if (domain.Contains(".") == false)
                        {
                            msg = "ドメイン部に「.」ピリオドが使われていません。";
                        }
                        else
                        {
                            // ドメインアイテムチェック
                            string[] items = domain.Split('.');
                            foreach (string item in items)
                            {
                                if (item == "")
                                {
                                    msg = "ドメイン部がピリオドで終わっているか連続したピリオドがあります。";
                                    break;
                                }
                                if (item.StartsWith("-"))
                                {
                                    msg = "ドメインアイテムの先頭に「-」ハイフンが使われています。";
                                    break;
                                }
                                if (item.EndsWith("-"))
                                {
                                    msg = "ドメインアイテムの末尾に「-」ハイフンが使われています。";
                                    break;
                                }
                                if (Regex.IsMatch(item, "[^A-Za-z0-9-]"))
                                {
                                    msg = "ドメイン部に英数字と「-」ハイフン以外の文字が使われています。";
                                    break;
                                }
                            }
                            // 仕様：全てのチェックをクリアしていれば空文字列を返す
                            if (msg == "")
                            {
                                ClearError(txtBox);
                                return "";
                            }
                        }
                    }
                }
            }
            // 仕様：最後までチェックをクリアできない場合はエラーメッセージを返す
            SetError(txtBox);
            // Every failure reaches this point with msg holding the specific rule, prefixed with
            // the general invalid-address message.
            return "メールアドレスが不正です。" + msg;
        }
        private static void SetError(TextBox txt)
        {
            // Focusing the box and selecting all its text lets the user retype the value at once;
            // when several boxes fail in turn, the last one checked keeps the focus.
            txt.BackColor = System.Drawing.Color.Pink;
            txt.Focus();
            txt.SelectAll();
        }
        private static void ClearError(TextBox txt)
        {
            // Restores the standard window background colour of a text box.
            txt.BackColor = System.Drawing.SystemColors.Window;
        }
    }
}
