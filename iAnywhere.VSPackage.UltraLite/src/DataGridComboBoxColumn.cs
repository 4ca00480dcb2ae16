/*
 * Edits a data grid text column through a drop-down combo box laid over the cell. Edit places the
 * combo box on the column's text box position and width, hides the text box, loads the cell value
 * and starts listening to grid scrolling. Commit then writes the combo text back to the row. The
 * _isEditing flag can be set by Edit or by the combo's DropDown and TextChanged events, and is
 * cleared by Commit. It makes ColumnStartedEditing fire once per edit, and Commit writes only
 * after an edit began. Leaving the combo or committing a selection shrinks it to zero size and
 * stops the scroll listening.
 */
namespace iAnywhere.VSPackage.UltraLite
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    public class DataGridComboBoxColumn : DataGridTextBoxColumn
    {
        private DataGridComboBox _combobox;
        private CurrencyManager _source;
        /// <summary>
        /// True from the first sign of editing until Commit; guards both ColumnStartedEditing and
        /// the write-back.
        /// </summary>
        private bool _isEditing;
        private int _rowNum;

        public DataGridComboBoxColumn()
        {
            _source = null;
            _isEditing = false;

            _combobox = new DataGridComboBox();
            _combobox.DropDownStyle = ComboBoxStyle.DropDown;
            // Opening the list or typing counts as starting an edit, so the grid learns of the
            // change even before Edit runs again.
            _combobox.DropDown +=new EventHandler(ComboStartEditing);
            _combobox.TextChanged += new EventHandler(ComboStartEditing);
            // Both leaving and a committed selection collapse the combo rather than hiding it.
            _combobox.Leave += new EventHandler(LeaveComboBox);
            _combobox.SelectionChangeCommitted += new EventHandler(LeaveComboBox);
        }

        public void AddItems(IList items)
        {
            _combobox.Items.Clear();
            // Each item is cast to string by the foreach, so a non-string entry throws
            // InvalidCastException partway through, after the clear.
            foreach (string s in items)
            {
                _combobox.Items.Add(s);
            }
        }

        public void Clear()
        {
            _combobox.Items.Clear();
        }

        public DataGridComboBox ComboBox
        {
            get
            {
                return _combobox;
            }
        }

        private void ComboStartEditing(object sender, EventArgs e)
        {
            if (! _isEditing)
            {
                _isEditing = true;
                this.ColumnStartedEditing((Control)sender);
            }
        }

        private void LeaveComboBox(object sender, System.EventArgs e)
        {
            // Compress combobox, so that subsequent connection of focus event wouldn't trigger TextBox followup.
            _combobox.Size = new Size(0, 0);
            // Balances the Scroll subscription made in Edit; removing a handler that is not
            // attached does nothing.
            this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(HandleScroll);
        }

        private void HandleScroll(object sender, EventArgs e)
        {
            // Scrolling moves the cells but not this separately parented combo, so it is collapsed
            // to avoid sitting over the wrong row.
            if (_combobox.Visible)
            {
                _combobox.Size = new Size(0, 0);
            }
        }

        protected override void Edit(CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            if (!_isEditing)
            {
                _isEditing = true;
                this.ColumnStartedEditing((Control)TextBox);
            }            
            base.Edit (source, rowNum, bounds, readOnly, instantText, cellIsVisible);
            _rowNum = rowNum;
            _source = source;

            // Sharing the text box's parent makes its Location valid for the combo too; only the
            // width is copied, the combo keeps its own height.
            _combobox.Parent = TextBox.Parent;
            _combobox.Location = TextBox.Location;
            _combobox.Size = new System.Drawing.Size(TextBox.Size.Width, _combobox.Size.Height);
            // The stored value is shown as text; a DBNull cell shows as an empty string.
            _combobox.Text = this.GetColumnValueAtRow(source, rowNum).ToString();
            this.DataGridTableStyle.DataGrid.Scroll += new EventHandler(HandleScroll);

            TextBox.Visible = false;
            _combobox.Visible = true;
            _combobox.BringToFront();
            _combobox.Focus();
        }

        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            if (_isEditing)
            {
                _isEditing = false;
                // The value is always written back as a string, whatever the column's type.
                SetColumnValueAtRow(dataSource, rowNum, _combobox.Text);
            }
            // Reports success even when no edit was pending and nothing was written.
            return true;
        }

        protected override int GetMinimumHeight()
        {
            // Keeps rows at least tall enough for the combo plus two pixels.
            return _combobox.PreferredHeight + 2;
        }

        protected override int GetPreferredHeight(System.Drawing.Graphics g, object val)
        {
            return this.FontHeight + 2;
        }
    }     
}
