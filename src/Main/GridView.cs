/*
 * Shows the lines of a CsvBuf, read-only, through a DataTable cache bound via its DefaultView.
 * Column 0 holds each line's timestamp and the following columns hold the display text of its
 * values. Attach builds the cache, subscribes to the buffer's line and column events, binds the
 * grid and scrolls to the last row. The handlers then keep the cache in step on the grid's thread,
 * and Detach undoes all of this. The type field, set by AttachCsvBufNama or AttachCsvBufBatt,
 * chooses header texts and widths, and row headers are painted with 1-based row numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DML2.Model;

namespace DML2.Main
{
    public class GridView : DataGridView
    {
        DML2.Model.CsvBuf model;
        /// <summary>
        /// The grid is bound to this cache. Its DefaultView is sorted by column 0, so grid row
        /// indexes are positions in timestamp order.
        /// </summary>
        System.Data.DataTable cache;
        /// <summary>
        /// Either "Nama" or "Batt"; it is set before Attach and read by InitDataGridColumn.
        /// </summary>
        string type;
        /// <summary>
        /// The cell remembered while the grid is unfocused, so that re-entering restores the
        /// position without a highlighted cell showing in the meantime.
        /// </summary>
        System.Windows.Forms.DataGridViewCell curcell;

        protected override void OnEnter(EventArgs e)
        {
            // A saved cell whose row or column index is -1 is not restored.
            if( this.curcell != null && this.curcell.RowIndex >= 0 && this.curcell.ColumnIndex >= 0)
            {
                this.CurrentCell = this.curcell;
            }
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            this.curcell = this.CurrentCell;
            this.CurrentCell = null;
            base.OnLeave(e);
        }

        private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only row header cells are custom painted, meaning column index -1 with a real row.
            // The corner cell (row -1) and all data cells use the default painting.
            if (e.ColumnIndex >= 0 || e.RowIndex < 0) return;

            // The default code first paints the background, border and selection, and the number
            // is then drawn on top, inset by 2 pixels.
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

            Rectangle rect = e.CellBounds;
            rect.Inflate(-2, -2);

            Color foreColor = e.CellStyle.ForeColor;

            if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
            {
                foreColor = e.CellStyle.SelectionForeColor; 
            }
            else
            {
                foreColor = e.CellStyle.ForeColor;
            }

            // Shows the 1-based display position, so row index 0 shows 1. Setting Handled stops
            // the default painting from drawing over the number.
            TextRenderer.DrawText(e.Graphics, (e.RowIndex+1).ToString(), e.CellStyle.Font, rect, foreColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            e.Handled = true;

        }

        /// <summary>
        /// Hooks up the row-number painter, so it must run once before the grid is used.
        /// </summary>
        public void Init()
        {
            this.ReadOnly = true;
            this.DoubleBuffered = true;
            this.CellPainting += new DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
        }

        // コントロール利用側としてのアプリから設定を変更するときに使う
        public void AttachCsvBufNama(CsvBuf model)
        {
            // type must be set before Attach, because Attach binds the grid and InitDataGridColumn
            // reads type for the headers. The saved cell belonged to the previous data and is
            // dropped.
            this.type = "Nama";
            this.curcell = null;
            this.Attach(model);
        }

        // コントロール利用側としてのアプリから設定を変更するときに使う
        public void AttachCsvBufBatt(CsvBuf model)
        {
            this.type = "Batt";
            this.curcell = null;
            this.Attach(model);
        }

        private void Attach(CsvBuf model)
        {
            // Releases the previous buffer's handlers and cache first, so only one CsvBuf is
            // attached at a time.
            if (this.model != null) this.Detach();
            this.model = model;

            //  CsvBuf 変化通知ハンドラ 
            model.CsvLineAdded += new EventHandler<CsvBuf.CsvLineAddedEventArgs>(this.CsvBuf_CsvLineAdded);
            model.CsvLineRemoved += new EventHandler<CsvBuf.CsvLineRemovedEventArgs>(this.CsvBuf_CsvLineRemoved);
            model.CsvColsChanged += new EventHandler<CsvBuf.CsvColsChangedEventArgs>(this.CsvBuf_CsvColsChanged);

            //  キャッシュを作成
            this.cache = new System.Data.DataTable();
            this.CreateCacheColumns(model.Cols + 1); // 日時列の分を足して＋1

            foreach (CsvLine line in model.GetEnum())
            {
                DataRow row = this.CreateCacheRow(line);
                this.cache.Rows.Add(row);
            }

            //  1列目はソート可にする
            cache.DefaultView.Sort = cache.Columns[0].ColumnName;

            //  表示を更新
            this.SetDataSource();

            //  スクロールバーを最終行に
            this.ScrollToLast();
        }

        /// <summary>
        /// cols includes the timestamp column: column 0 is DateTime and the remaining cols - 1 are
        /// strings. Empty names make DataTable assign default names, and the sort in Attach uses
        /// column 0's assigned name.
        /// </summary>
        private void CreateCacheColumns(int cols)
        {
            this.cache.Columns.Add("", typeof(DateTime));
            for(int i=1; i<cols; i++)
            {
                this.cache.Columns.Add("", typeof(string));
            }
        }

        /// <summary>
        /// Copies value i-1 of the line into cache column i, so the line must have at least as many
        /// values as there are string columns.
        /// </summary>
        private DataRow CreateCacheRow(CsvLine line)
        {
            DataRow row = this.cache.NewRow();
            int cols = this.cache.Columns.Count;
            row[0] = line.Timestamp;
            for (int i = 1; i < cols; i++)
            {
                row[i] = line.Values[i - 1].DisplayText;
            }
            return row;
        }

        public void Detach()
        {
            // Does nothing if no buffer is attached.
            if (this.model == null) return;

            model.CsvColsChanged -= new EventHandler<CsvBuf.CsvColsChangedEventArgs>(this.CsvBuf_CsvColsChanged);
            model.CsvLineAdded -= new EventHandler<CsvBuf.CsvLineAddedEventArgs>(this.CsvBuf_CsvLineAdded);
            model.CsvLineRemoved -= new EventHandler<CsvBuf.CsvLineRemovedEventArgs>(this.CsvBuf_CsvLineRemoved);
            this.model = null;

            // The grid is unbound before the cache's rows and columns are cleared and the cache is
            // dropped.
            this.DataSource = null;

            this.cache.Rows.Clear();
            this.cache.Columns.Clear();
            this.cache = null;
        }

        public CsvBuf AttachedCsvBuf
        {
            get { return model; }
        }

        ////////////////////////////////

        public void BeginUpdate()
        {
            // Unbinds the grid so cache changes made until EndUpdate are not shown one by one.
            // EndUpdate rebinds, and SetDataSource reapplies the header and column settings.
            this.ClearDataSource();
        }

        public void EndUpdate()
        {
            this.SetDataSource();
        }

        public void ScrollToLast()
        {
            // Moves the view and the current cell to the last row, which holds the latest
            // timestamp because of the sort. Does nothing on an empty grid.
            if (this.Rows.Count > 0)
            {
                this.FirstDisplayedScrollingRowIndex = this.Rows.Count - 1;
                this.CurrentCell = this[0, this.Rows.Count - 1];
            }
        }

        public void HideCellSelection()
        {
            // The same save-and-clear as OnLeave; OnEnter restores the saved cell.
            this.curcell = this.CurrentCell;
            this.CurrentCell = null;
        }

        public int[] SelectedRowIndexes
        {
            get
            {
                // The indexes are positions in the timestamp-sorted view, listed in the order of
                // SelectedRows and not sorted here.
                var selRows = new List<int>();
                foreach (DataGridViewRow row in this.SelectedRows)
                {
                    selRows.Add(row.Index);
                }
                return selRows.ToArray();
            }
        }

        ////////////////////////////////

        private void InitDataGridColumn()
        {
            DataGridViewColumn col = this.Columns[0];
            // The timestamp column is frozen so it stays visible when scrolling sideways.
            // Header-click sorting is turned off for every column, so rows keep the cache's
            // timestamp order.
            col.Frozen = true;
            col.Width = 120;
            col.HeaderText = "日付・時刻";
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            col.DefaultCellStyle.Format = "yyyy/MM/dd HH:mm";
            col.DefaultCellStyle.BackColor = Color.LightGray;
            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            for (int i = 1; i < this.Columns.Count; i++)
            {
                col = this.Columns[i];
                // Raw-data columns are numbered from CH1. Any other type labels every value column
                // as supply voltage (V).
                if (this.type == "Nama")
                {
                    col.HeaderText = "CH" + i;
                    col.Width = 60;
                }
                else
                {
                    col.HeaderText = "電源電圧(V)";
                    col.Width = 100;
                }
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                // Columns 2, 4 and so on get a beige background so neighbouring columns are easier
                // to tell apart.
                if (i % 2 == 0) col.DefaultCellStyle.BackColor = Color.Beige;
            }
        }

        private void SetDataSource()
        {
            // Every bind is followed by the header styling and InitDataGridColumn, which is what
            // EndUpdate relies on.
            this.DataSource = this.cache.DefaultView;

            this.EnableHeadersVisualStyles = false;
            this.RowHeadersWidth = 80;
            this.RowHeadersDefaultCellStyle.BackColor = Color.Silver;
            this.ColumnHeadersDefaultCellStyle.BackColor = Color.Silver;
            this.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            this.InitDataGridColumn();
        }

        private void ClearDataSource()
        {
            this.DataSource = null;
        }

        ////////////////////////////////

        private void CsvBuf_CsvLineAdded(object sender, CsvBuf.CsvLineAddedEventArgs e)
        {
            Action act = () =>
            {
                // New rows are appended to the cache, and the sorted DefaultView places them by
                // timestamp.
                foreach (var line in e.AddedCsvLineArray)
                {
                    var row = this.CreateCacheRow(line);
                    this.cache.Rows.Add(row);
                }
            };

            // Buffer events can arrive on any thread. Invoke runs the update on the grid's thread
            // and waits for it to finish.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    act();
                }));
            }
            else
            {
                act();
            }
        }

        
        private void CsvBuf_CsvLineRemoved(object sender, CsvBuf.CsvLineRemovedEventArgs e)
        {
            Action act = () =>
            {
                // The indexes are positions in the sorted view. The event's own array is sorted
                // ascending in place, then rows are deleted from the highest index down so each
                // deletion leaves the smaller pending indexes valid. Example: [5, 2, 7] becomes
                // [2, 5, 7], and rows 7, 5, then 2 are deleted.
                Array.Sort(e.RemovedIndexArray);
                for (int i = e.RemovedIndexArray.Length - 1; i >= 0; i--)
                {
                    this.cache.DefaultView.Delete(e.RemovedIndexArray[i]);
                }
            };
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    act();
                }));
            }
            else 
            {
                act();
            }
        }

        // CsvBuf.CsvCols プロパティ変化イベント受信
        private void CsvBuf_CsvColsChanged(object sender, CsvBuf.CsvColsChangedEventArgs e)
        {
            // The target width includes the timestamp column, so 10 buffer columns mean 11 cache
            // columns.
            int cols = e.Cols+1;
            Action act = () =>
            {
                // this.cache は、col[0] に行追加の日時を、col[1〜] に CsvBuf の各列を保持する
                // this.cache の列数を変更するハンドリング

                if (this.cache.Columns.Count < cols)
                {
                    // 新列の追加
                    while (this.cache.Columns.Count < cols) this.cache.Columns.Add("", typeof(string));
                    // Reapplies headers, widths and banding so the added columns look like the
                    // others. Existing rows hold no value in the new columns.
                    this.InitDataGridColumn();
                }
                else
                {
                    // 列の削除
                    while (this.cache.Columns.Count > cols) this.cache.Columns.RemoveAt(this.cache.Columns.Count - 1);
                }
            };
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    act();
                }));
            }
            else 
            {
                act();
            }
        }
    }
}
