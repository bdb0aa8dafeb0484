/*
 * Extends the WinForms DataGridView with owner-drawn cells, row headers, borders and row
 * backgrounds, and keeps row and header heights matched to a selectable text-size step. Each paint
 * handler first fills in colours and fonts from the grid's own cell styles. When a Theme is set,
 * it may override those values, and the result then goes as defaults to DataContext when that
 * object implements ICustomDataGridView, or else to this grid's own pass-through GetCellStyle,
 * GetRowBackBrush and GetBorderLine. Mouse handlers record a pressed column header and a snapshot
 * of it, which cell painting draws following the pointer while the button is held. A bound source
 * implementing IExtBindingList has its list changes bracketed by SuspendLayout and ResumeLayout,
 * and PrePaint, PostPaint and PreScroll let outside code run before or instead of the base paint
 * and scroll.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace BrineLia.MiveMex
{
    /// <summary>
    /// Also implements ICustomDataGridView itself, so it can stand in as the style provider when
    /// DataContext does not implement it; its own implementations return the defaults unchanged.
    /// </summary>
    [ComVisible(false)]
    public class CustomDataGridView : DataGridView, ICustomDataGridView
    {
        /// <summary>
        /// Per-side brushes for cell border lines, used as defaults that a Theme and the style
        /// provider may replace before drawing.
        /// </summary>
        public Thickness<Brush> BorderLinesBrush
        {
            get { return _borderLinesBrush; }
            set { _borderLinesBrush = value; }
        } Thickness<Brush> _borderLinesBrush = new Thickness<Brush>(ColorConverters.ToBrush(Color.LightGray));

        /// <summary>
        /// Per-side border line widths; in data cells a side whose resulting pen width is 0 is not
        /// drawn.
        /// </summary>
        public Thickness<float> BorderLinesWidth
        {
            get { return _borderLinesWidth; }
            set { _borderLinesWidth = value; }
        } Thickness<float> _borderLinesWidth = new Thickness<float>(0f, 0f, 0.5f, 0.5f);

        public object DataContext { get; set; }

        /// <summary>
        /// When false, cell painting ignores DataContext as a style provider and uses this grid's
        /// pass-through styles; the Theme still applies.
        /// </summary>
        public bool IsCellColored { get { return _isCellColored; } set { _isCellColored = value; } } bool _isCellColored = true; 

        /// <summary>
        /// Together with RowHeadersVisible, controls whether RowPostPaint draws 1-based row numbers
        /// in the row header.
        /// </summary>
        public bool IsRowHeaderTextVisible { get { return _isRowHeaderTextVisible; } set { _isRowHeaderTextVisible = value; } } bool _isRowHeaderTextVisible = true;

        /// <summary>
        /// Captures the synchronization context of the constructing thread.
        /// </summary>
        private SynchronizationContext syncContext { get; set; }
        /// <summary>
        /// Raised by OnPaint before base painting; setting Handled on the args skips both the base
        /// paint and PostPaint.
        /// </summary>
        public event PrePaintEventHandler PrePaint;
        public event PostPaintEventHandler PostPaint;
        /// <summary>
        /// Raised by OnScroll before base scrolling; setting Handled cancels the base scroll
        /// handling.
        /// </summary>
        public event PreScrollEventHandler PreScroll;

        /// <summary>
        /// Last pointer position over the grid, used to place the dragged header image
        /// horizontally.
        /// </summary>
        private System.Drawing.Point MouseMovePoint { get; set; }
        private System.Drawing.Point MouseDownPoint { get; set; }
        /// <summary>
        /// Offset of the mouse-down point from the top-left of the hit cell, so the dragged image
        /// keeps the grab point under the pointer.
        /// </summary>
        private System.Drawing.Point MouseMoveDownCellCorrectPoint { get; set; }

        /// <summary>
        /// Set to -1 on mouse up; a value above -1 is one of the conditions for drawing the drag
        /// image.
        /// </summary>
        private int MouseDownColumnIndex { get; set; }
        private int MouseDownRowIndex { get; set; }
        /// <summary>
        /// Snapshot of the pressed column header; owned by this grid and disposed when replaced or
        /// on mouse up.
        /// </summary>
        private Image MouseDownColumnImage { get; set; }

        /// <summary>
        /// Text size step for cells and headers; a change rescales fonts relative to the previous
        /// step and recomputes heights.
        /// </summary>
        public ETypeTextSize TypeTextSize
        {
            get { return _typeTextSize; }
            set
            {
                if (_typeTextSize != value)
                {
                    var old = _typeTextSize;
                    _typeTextSize = value;
                    // The old step is passed so GetFontByTypeTextSize can undo its scaling before
                    // applying the new one.
                    CheckRowHeight(old);
                    Refresh();
                }
            }
        } ETypeTextSize _typeTextSize = ETypeTextSize.Smaller;

        /// <summary>
        /// Optional style provider consulted before the DataContext provider; assigning a different
        /// instance repaints the grid.
        /// </summary>
        public IThemeDataGridView Theme
        {
            get { return _theme; }
            set
            {
                if (_theme != value)
                {
                    _theme = value;
                    Refresh();
                }
            }
        } IThemeDataGridView _theme;

        /// <summary>
        /// Holds a reference to a hosting object; only stored here and cleared on Dispose.
        /// </summary>
        public object ParentWPFControl { get; set; }

        /// <summary>
        /// Virtual mode is switched on and custom paint handlers are attached; Dispose detaches the
        /// same handlers.
        /// </summary>
        public CustomDataGridView()
        {
            syncContext = SynchronizationContext.Current;
            SetStyle(ControlStyles.DoubleBuffer, true);
            VirtualMode = true;
            InitDefault();
            CellPainting += CustomDataGridView_CellPainting;
            RowPostPaint += CustomDataGridView_RowPostPaint;
            RowPrePaint += CustomDataGridView_RowPrePaint;
            Resize += CustomDataGridView_Resize;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the defaults and handlers are set up before
        /// these two references are stored.
        /// </summary>
        public CustomDataGridView(object parentWPFControl, object dataContext)
            : this()
        {
            ParentWPFControl = parentWPFControl;
            DataContext = dataContext;
        }
        #region --//////////// InitControl

        /// <summary>
        /// Set on the first Resize so the column auto-size reset runs only once.
        /// </summary>
        bool isResizeInit;

        /// <summary>
        /// Sets the fixed look: full-row single selection, no scroll bars or borders, white
        /// backgrounds with light gray selection, and fixed header height; then sizes the header
        /// row from its font.
        /// </summary>
        void InitDefault()
        {
            AutoGenerateColumns = true;
            AllowUserToOrderColumns = true;
            AllowUserToResizeColumns = true;
            AllowUserToResizeRows = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            MultiSelect = false;
            BorderStyle = System.Windows.Forms.BorderStyle.None;
            ScrollBars = ScrollBars.None;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            ColumnHeadersDefaultCellStyle.BackColor = Color.White;
            ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            RowHeadersDefaultCellStyle.BackColor = Color.White;
            RowHeadersDefaultCellStyle.SelectionBackColor = Color.LightGray;
            RowHeadersDefaultCellStyle.SelectionForeColor = Color.Black;
            // Row header padding is set on every side to the row header width as it stands at this
            // point.
            RowHeadersDefaultCellStyle.Padding = new System.Windows.Forms.Padding(RowHeadersWidth);
            RowsDefaultCellStyle.BackColor = Color.White;
            RowsDefaultCellStyle.SelectionBackColor = Color.LightGray;
            RowsDefaultCellStyle.SelectionForeColor = Color.Black;
            // Data cells are painted from DefaultCellStyle's selection colours.
            DefaultCellStyle.SelectionBackColor = Color.LightGray;
            DefaultCellStyle.SelectionForeColor = Color.Black;
            ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            BackgroundColor = Color.White;

            // Both auto-size modes are None so CheckAllRowHeight and CheckHeaderRowHeight own the
            // heights.
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.EnableResizing;
            CheckHeaderRowHeight();
        }

        /// <summary>
        /// Hides rather than overrides the base method, so only calls made through this type also
        /// go through SuspendUpdate; calls through a Control reference reach only the base.
        /// </summary>
        public new void SuspendLayout()
        {
            base.SuspendLayout();
            SuspendUpdate.Suspend(this);
        }

        public new void ResumeLayout()
        {
            base.ResumeLayout();
            SuspendUpdate.Resume(this);
        }

        /// <summary>
        /// Renders the whole grid into a temporary bitmap, then copies only rect into a new bitmap
        /// of rect's size; the caller owns and must dispose the result.
        /// </summary>
        private Bitmap GetBitmapByRectangle(Rectangle rect)
        {
            using (var bitmap = new Bitmap(Width, Height))
            {
                // Drawn at the bitmap's origin, not at the grid's location in its parent.
                DrawToBitmap(bitmap, new Rectangle(0, 0, Width, Height));

                // rect is taken in the grid's client coordinates, matching the full-size render,
                // so the crop lines up with the cell.
                var newSizeImage = new Bitmap(rect.Width, rect.Height);
                using (Graphics g = Graphics.FromImage(newSizeImage))
                    g.DrawImage(bitmap, 0, 0, rect, GraphicsUnit.Pixel);
                return newSizeImage;
            }
        }

        /// <summary>
        /// Runs its body on the first Resize only, turning column auto-sizing off once.
        /// </summary>
        void CustomDataGridView_Resize(object sender, EventArgs e)
        {
            if (!isResizeInit)
            {
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                isResizeInit = true;
            }
        }

        /// <summary>
        /// Converts a font from one size step to another: the first switch removes the old step's
        /// factor to recover the base size, the second applies the new factor. Example: a 12pt font
        /// at Larger becomes 12/1.4 ≈ 8.57 base, then Medium gives 8.57*1.2 ≈ 10.29pt. Smaller has
        /// factor 1 and falls to the default branches.
        /// </summary>
        public static Font GetFontByTypeTextSize(ETypeTextSize oldType, ETypeTextSize type, Font defaultFont)
        {
            float fontSize = defaultFont.Size;
            // Smaller matches no case here, so its size is already the base size.
            switch (oldType)
            {
                case ETypeTextSize.Largest:
                    fontSize /= 1.7f;
                    break;

                case ETypeTextSize.Larger:
                    fontSize /= 1.4f;
                    break;

                case ETypeTextSize.Medium:
                    fontSize /= 1.2f;
                    break;

                case ETypeTextSize.Smallest:
                    fontSize *= 1.2f;
                    break;
            }
            switch (type)
            {
                case ETypeTextSize.Largest:
                    return new Font(defaultFont.FontFamily, fontSize * 1.7f, defaultFont.Style, defaultFont.Unit, defaultFont.GdiCharSet, defaultFont.GdiVerticalFont);

                case ETypeTextSize.Larger:
                    return new Font(defaultFont.FontFamily, fontSize * 1.4f, defaultFont.Style, defaultFont.Unit, defaultFont.GdiCharSet, defaultFont.GdiVerticalFont);

                case ETypeTextSize.Medium:
                    return new Font(defaultFont.FontFamily, fontSize * 1.2f, defaultFont.Style, defaultFont.Unit, defaultFont.GdiCharSet, defaultFont.GdiVerticalFont);

                case ETypeTextSize.Smallest:
                    return new Font(defaultFont.FontFamily, fontSize / 1.2f, defaultFont.Style, defaultFont.Unit, defaultFont.GdiCharSet, defaultFont.GdiVerticalFont);

                // Smaller and any other value keep the base size, so Smaller is the reference
                // step.
                default:
                    return new Font(defaultFont.FontFamily, fontSize, defaultFont.Style, defaultFont.Unit, defaultFont.GdiCharSet, defaultFont.GdiVerticalFont);
            }
        }

        /// <summary>
        /// Row template height first, then header height; each reads and rewrites its own default
        /// cell style font.
        /// </summary>
        private void CheckRowHeight(ETypeTextSize? oldType = null)
        {
            CheckAllRowHeight(oldType);
            CheckHeaderRowHeight(oldType);
        }

        /// <summary>
        /// Recomputes the header font and fixes ColumnHeadersHeight to fit it. A null oldType keeps
        /// the current font; otherwise the font is rescaled from oldType to TypeTextSize.
        /// </summary>
        private void CheckHeaderRowHeight(ETypeTextSize? oldType = null)
        {
            // The header style request uses column 0 and row -1 with an empty rectangle, name and
            // value, so providers see it as a column header cell.
            ICustomDataGridView cdgv = DataContext as ICustomDataGridView;
            if (cdgv == null) cdgv = this;
            bool isTemplateApplied = false;
            if (Theme != null) isTemplateApplied = true;
            Brush back = ColorConverters.ToBrush(ColumnHeadersDefaultCellStyle.BackColor);
            Color foreColor = ColumnHeadersDefaultCellStyle.ForeColor;
            // Rescaling uses the current font as input, so each change of step must pass the step
            // that font was sized for.
            Font font = oldType == null ? ColumnHeadersDefaultCellStyle.Font : GetFontByTypeTextSize(oldType.Value, TypeTextSize, ColumnHeadersDefaultCellStyle.Font);
            if (Theme != null)
            {
                // The provider's arguments pass the current values as defaults; these are read
                // before the call, so the same variables can also receive its outputs.
                Theme.GetCellStyle(this, new Rectangle(), "", null, 0, -1, false, out foreColor, out back, out font, foreColor, back, font, TypeTextSize, false);
            }
            // Runs after the Theme so the DataContext provider gets the Theme's output as its
            // defaults; isTemplateApplied tells it a Theme is set.
            cdgv.GetCellStyle(this, new Rectangle(), "", null, 0, -1, false, out foreColor, out back, out font, foreColor, back, font, TypeTextSize, isTemplateApplied);
            ColumnHeadersDefaultCellStyle.Font = font;
            if (ColumnHeadersHeightSizeMode == DataGridViewColumnHeadersHeightSizeMode.DisableResizing)
            {
                var fSize = TextRenderer.MeasureText("Ag", font);
                // With a wrap mode set, each visible column's header text is measured inside its
                // usable width, and the tallest result replaces the single-line height.
                if (ColumnHeadersDefaultCellStyle.WrapMode != System.Windows.Forms.DataGridViewTriState.NotSet && Columns.Count > 0)
                {
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        foreach (DataGridViewColumn column in Columns)
                        {
                            if (column.Visible)
                            {
                                // Usable width subtracts left and right padding plus
                                // ceil(font.Size*0.67). Example: width 100, padding 0 and a 9pt
                                // font give ceil(6.03)=7, so 93.
                                int width = column.Width - (ColumnHeadersDefaultCellStyle.Padding.Left + ColumnHeadersDefaultCellStyle.Padding.Right + (int)Math.Ceiling(font.Size * 0.67f));
                                SizeF cSize = g.MeasureString(column.HeaderText, font, width);
                                int height = (int)Math.Ceiling(cSize.Height);
                                if (fSize.Height < height)
                                {
                                    fSize = new Size((int)cSize.Width, height);
                                }
                            }
                        }
                    }
                }
                // Height is the text height plus 7 pixels plus top and bottom padding; for example
                // a 15-pixel "Ag" with no padding gives 22.
                int headerHeight = fSize.Height + 7 + ColumnHeadersDefaultCellStyle.Padding.Top + ColumnHeadersDefaultCellStyle.Padding.Bottom;
                // Any exception from setting the height is caught and ignored, so the method
                // returns normally.
                try
                {
                    if (ColumnHeadersHeight != headerHeight)
                    {
                        ColumnHeadersHeight = headerHeight;
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Same flow as the header check, but for data rows: the style request uses column -1 and
        /// row 0, and the result sets RowTemplate.Height.
        /// </summary>
        private void CheckAllRowHeight(ETypeTextSize? oldType = null)
        {
            ICustomDataGridView cdgv = DataContext as ICustomDataGridView;
            if (cdgv == null) cdgv = this;
            bool isTemplateApplied = false;
            if (Theme != null) isTemplateApplied = true;
            Brush back = ColorConverters.ToBrush(DefaultCellStyle.BackColor);
            Color foreColor = DefaultCellStyle.ForeColor;
            // A null oldType keeps DefaultCellStyle.Font as is; otherwise it is rescaled from
            // oldType to TypeTextSize.
            Font font = oldType == null ? DefaultCellStyle.Font : GetFontByTypeTextSize(oldType.Value, TypeTextSize, DefaultCellStyle.Font);
            if (Theme != null)
            {
                Theme.GetCellStyle(this, new Rectangle(), "", null, -1, 0, false, out foreColor, out back, out font, foreColor, back, font, TypeTextSize, false);
            }
            cdgv.GetCellStyle(this, new Rectangle(), "", null, -1, 0, false, out foreColor, out back, out font, foreColor, back, font, TypeTextSize, isTemplateApplied);
            DefaultCellStyle.Font = font;
            if (AutoSizeRowsMode == DataGridViewAutoSizeRowsMode.None)
            {
                var fSize = TextRenderer.MeasureText("Ag", font);
                // Row height is the measured "Ag" height plus 7; CellPainting later forces
                // existing rows to this template height.
                int rowHeight = fSize.Height + 7;
                if (RowTemplate.Height != rowHeight)
                {
                    RowTemplate.Height = rowHeight;
                }
            }
        }
        #endregion

        /// <summary>
        /// Moves the PreListChanged and PostListChanged handlers from the previous source to the
        /// new one before the base raises its own change handling.
        /// </summary>
        protected override void OnDataSourceChanged(EventArgs e)
        {
            if (_oldSource != null)
            {
                IExtBindingList oldItems = _oldSource as IExtBindingList;
                if (oldItems != null)
                {
                    oldItems.PreListChanged -= BList_PreListChanged;
                    oldItems.PostListChanged -= BList_PostListChanged;
                }
            }
            // From here on _oldSource holds the source now subscribed, so the next change and
            // Dispose can unsubscribe it.
            _oldSource = DataSource;
            if (_oldSource != null)
            {
                IExtBindingList newItems = _oldSource as IExtBindingList;
                if (newItems != null)
                {
                    newItems.PreListChanged += BList_PreListChanged;
                    newItems.PostListChanged += BList_PostListChanged;
                }
            }
            base.OnDataSourceChanged(e);
        }

        /// <summary>
        /// The data source that list-change handlers are attached to, or null.
        /// </summary>
        object _oldSource = null;

        /// <summary>
        /// Paired with BList_PostListChanged so a list change runs between SuspendLayout and
        /// ResumeLayout.
        /// </summary>
        void BList_PreListChanged(object sender, ListChangedEventArgs e)
        {
            SuspendLayout();
        }

        void BList_PostListChanged(object sender, ListChangedEventArgs e)
        {
            ResumeLayout();
        }

        /// <summary>
        /// Records the press location, cell offset and hit indices before base handling; exceptions
        /// while recording are swallowed and base.OnMouseDown always runs.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                var hit = HitTest(e.X, e.Y);
                MouseDownPoint = new System.Drawing.Point(e.X, e.Y);
                // ColumnX and RowY are the left and top of the hit cell, so this is the press
                // position inside that cell.
                MouseMoveDownCellCorrectPoint = new System.Drawing.Point(e.X - hit.ColumnX, e.Y - hit.RowY);
                MouseDownColumnIndex = hit.ColumnIndex;
                MouseDownRowIndex = hit.RowIndex;
                // Only a left press on a column header with reordering allowed captures the drag
                // image.
                if (hit.Type == DataGridViewHitTestType.ColumnHeader && (e.Button & MouseButtons.Left) == MouseButtons.Left && AllowUserToOrderColumns)
                {
                    Rectangle rect = GetCellDisplayRectangle(MouseDownColumnIndex, MouseDownRowIndex, true);
                    // Any earlier snapshot is disposed before it is replaced.
                    MouseDownColumnImage?.Dispose();
                    MouseDownColumnImage = GetBitmapByRectangle(rect);
                }
            }
            catch (Exception) { }
            finally { base.OnMouseDown(e); }
        }

        /// <summary>
        /// Keeps the last pointer position for the drag image; base handling always runs.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                MouseMovePoint = new System.Drawing.Point(e.X, e.Y);
            }
            catch (Exception) { }
            finally { base.OnMouseMove(e); }
        }

        /// <summary>
        /// Clears the drag state and disposes the snapshot, then runs base mouse-up handling inside
        /// a layout suspend and resume pair.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                MouseDownPoint = System.Drawing.Point.Empty;
                MouseMoveDownCellCorrectPoint = System.Drawing.Point.Empty;
                MouseDownColumnIndex = -1;
                MouseDownColumnImage?.Dispose();
                MouseDownColumnImage = null;
            }
            catch (Exception) { }
            finally
            {
                SuspendLayout();
                base.OnMouseUp(e);
                ResumeLayout();
            }
        }

        /// <summary>
        /// Draws the 1-based row number centred in the row header, using the header styles passed
        /// through the Theme and the style provider, and widens the row header column when the
        /// number does not fit.
        /// </summary>
        private void CustomDataGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (RowHeadersVisible && IsRowHeaderTextVisible)
            {
                DataGridView dataGridView = sender as DataGridView;
                // RowIndex 0 shows as "1".
                string rowNumber = (e.RowIndex + 1).ToString();
                StringFormat centerFormat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                ICustomDataGridView cdgv = DataContext as ICustomDataGridView;
                if (cdgv == null) cdgv = this;
                bool isTemplateApplied = false;
                if (Theme != null) isTemplateApplied = true;
                Color fColor = Color.Black;
                Brush bColor = Brushes.White;
                Font font = null;
                Font boldFont = null;
                if (e.RowIndex == -1)
                {
                    bColor = ColorConverters.ToBrush(ColumnHeadersDefaultCellStyle.BackColor);
                    fColor = ColumnHeadersDefaultCellStyle.ForeColor;
                    font = ColumnHeadersDefaultCellStyle.Font;
                }
                else if (Rows[e.RowIndex].State.HasFlag(DataGridViewElementStates.Selected))
                {
                    bColor = ColorConverters.ToBrush(RowHeadersDefaultCellStyle.SelectionBackColor);
                    fColor = RowHeadersDefaultCellStyle.SelectionForeColor;
                    // Selected rows use a bold copy of the row header font; it is created here and
                    // disposed after drawing.
                    font = boldFont = new Font(RowHeadersDefaultCellStyle.Font.FontFamily, RowHeadersDefaultCellStyle.Font.Size, FontStyle.Bold,
                        RowHeadersDefaultCellStyle.Font.Unit, RowHeadersDefaultCellStyle.Font.GdiCharSet, RowHeadersDefaultCellStyle.Font.GdiVerticalFont);
                }
                else
                {
                    bColor = ColorConverters.ToBrush(RowHeadersDefaultCellStyle.BackColor);
                    fColor = RowHeadersDefaultCellStyle.ForeColor;
                    font = RowHeadersDefaultCellStyle.Font;
                }
                // Row header requests use column -1 and the row's index, with selection taken from
                // the paint state.
                if (Theme != null)
                {
                    Theme.GetCellStyle(this, new Rectangle(), "", null, -1, e.RowIndex, e.State.HasFlag(DataGridViewElementStates.Selected), out fColor, out bColor, out font, fColor, bColor, font, TypeTextSize, false);
                }
                cdgv.GetCellStyle(this, new Rectangle(), "", null, -1, e.RowIndex, e.State.HasFlag(DataGridViewElementStates.Selected), out fColor, out bColor, out font, fColor, bColor, font, TypeTextSize, isTemplateApplied);
                var size = TextRenderer.MeasureText(rowNumber, font);
                // 10 pixels of room are added to the text width; the column only grows here, never
                // shrinks.
                int newWidth = size.Width + 10;
                if (dataGridView.RowHeadersWidth < newWidth)
                    dataGridView.RowHeadersWidth = newWidth;
                Rectangle headerBounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, dataGridView.RowHeadersWidth, e.RowBounds.Height);
                // The header rectangle starts at the row's left edge and spans the row header
                // width.
                e.Graphics.DrawString(rowNumber, font, ColorConverters.ToBrush(fColor), headerBounds, centerFormat);
                centerFormat.Dispose();
                boldFont?.Dispose();
            }
        }

        /// <summary>
        /// Fills the whole row rectangle with the row background before its cells paint; the Theme
        /// and then the style provider may replace the brush.
        /// </summary>
        private void CustomDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            ICustomDataGridView cdgv = DataContext as ICustomDataGridView;
            if (cdgv == null) cdgv = this;
            Brush backBrush = ColorConverters.ToBrush(RowsDefaultCellStyle.BackColor);
            bool isTemplateApplied = false;
            if (Theme != null)
            {
                isTemplateApplied = true;
                backBrush = Theme.GetRowBackBrush(this, e.RowIndex, e.State.HasFlag(DataGridViewElementStates.Selected), backBrush, false);
            }
            e.Graphics.FillRectangle(cdgv.GetRowBackBrush(this, e.RowIndex, e.State.HasFlag(DataGridViewElementStates.Selected), backBrush, isTemplateApplied), e.RowBounds);
        }

        /// <summary>
        /// Wraps the scroll args so PreScroll handlers can mark them Handled and stop base
        /// scrolling.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs e)
        {
            var ee = new ExtScrollEventArgs(e);
            if (PreScroll != null) PreScroll(this, ee);
            if (!ee.Handled) base.OnScroll(e);
        }

        /// <summary>
        /// Owner-draws every cell, header cells included: chooses colours by region and selection,
        /// passes them through the Theme and the provider, fills the background, lets the grid
        /// paint content only, then draws borders and any drag image.
        /// </summary>
        private void CustomDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // A row whose height differs from RowTemplate.Height is resized and left to default
            // painting this time, since Handled stays false in that branch.
            if (AutoSizeRowsMode == DataGridViewAutoSizeRowsMode.None && e.RowIndex > -1 && Rows[e.RowIndex].Height != RowTemplate.Height)
            {
                Rows[e.RowIndex].Height = RowTemplate.Height;
            }
            else
            {
                ICustomDataGridView cdgv = DataContext as ICustomDataGridView;
                // With IsCellColored false the grid's own pass-through provider is used even when
                // DataContext implements the interface.
                if (cdgv == null || !IsCellColored) cdgv = this;
                Brush backBrush = Brushes.White;
                Color foreColor = Color.Black;
                Font font = e.CellStyle.Font;
                // Data cells use DefaultCellStyle colours; column headers (row -1), selected row
                // headers and other row headers each use their own styles below.
                if (e.ColumnIndex > -1 && e.RowIndex > -1)
                {
                    if (e.State.HasFlag(System.Windows.Forms.DataGridViewElementStates.Selected))
                    {
                        backBrush = ColorConverters.ToBrush(DefaultCellStyle.SelectionBackColor);
                        foreColor = DefaultCellStyle.SelectionForeColor;
                    }
                    else
                    {
                        backBrush = ColorConverters.ToBrush(DefaultCellStyle.BackColor);
                        foreColor = DefaultCellStyle.ForeColor;
                    }
                }
                else if (e.RowIndex == -1)
                {
                    if (e.ColumnIndex > -1 && Columns[e.ColumnIndex].State.HasFlag(System.Windows.Forms.DataGridViewElementStates.Selected))
                    {
                        backBrush = ColorConverters.ToBrush(ColumnHeadersDefaultCellStyle.SelectionBackColor);
                        foreColor = ColumnHeadersDefaultCellStyle.SelectionForeColor;
                    }
                    else
                    {
                        backBrush = ColorConverters.ToBrush(ColumnHeadersDefaultCellStyle.BackColor);
                        foreColor = ColumnHeadersDefaultCellStyle.ForeColor;
                    }
                }
                else if (e.RowIndex > -1 && Rows[e.RowIndex].State.HasFlag(System.Windows.Forms.DataGridViewElementStates.Selected))
                {
                    backBrush = ColorConverters.ToBrush(RowsDefaultCellStyle.SelectionBackColor);
                    foreColor = RowsDefaultCellStyle.SelectionForeColor;
                }
                else
                {
                    backBrush = ColorConverters.ToBrush(RowHeadersDefaultCellStyle.BackColor);
                    foreColor = RowHeadersDefaultCellStyle.ForeColor;
                }
                Thickness<Brush> borderLineBrush = BorderLinesBrush;
                Thickness<float> borderLineWidth = BorderLinesWidth;
                bool isTemplateApplied = false;
                // With a Theme, it may replace colours and font and also the border brushes and
                // widths before the provider sees them.
                if (Theme != null)
                {
                    isTemplateApplied = true;
                    Theme.GetCellStyle(this, e.CellBounds, e.ColumnIndex > -1 ? Columns[e.ColumnIndex].Name : "", e.Value, e.ColumnIndex, e.RowIndex, e.State.HasFlag(System.Windows.Forms.DataGridViewElementStates.Selected),
                        out foreColor, out backBrush, out font, foreColor, backBrush, font, TypeTextSize, false);
                    borderLineBrush = Theme.GetBorderLineBrush(this, e.ColumnIndex, e.RowIndex, e.State.HasFlag(System.Windows.Forms.DataGridViewElementStates.Selected), borderLineBrush);
                    borderLineWidth = Theme.GetBorderLineWidth(this, e.ColumnIndex, e.RowIndex, e.State.HasFlag(System.Windows.Forms.DataGridViewElementStates.Selected), borderLineWidth);
                }
                // Column name is empty for row header cells (column -1).
                cdgv.GetCellStyle(this, e.CellBounds, e.ColumnIndex > -1 ? Columns[e.ColumnIndex].Name : "", e.Value, e.ColumnIndex, e.RowIndex, e.State.HasFlag(System.Windows.Forms.DataGridViewElementStates.Selected),
                    out foreColor, out backBrush, out font, foreColor, backBrush, font, TypeTextSize, isTemplateApplied);
                // The same colour is used for normal and selected text, since selection is already
                // shown by the filled background.
                e.CellStyle.ForeColor = e.CellStyle.SelectionForeColor = foreColor;
                e.CellStyle.Font = font;
                // The background is filled here, so the Paint call below leaves out the Background
                // and Border parts.
                e.Graphics.FillRectangle(backBrush, e.CellBounds);
                e.Paint(e.ClipBounds, DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus);

                // The pens come from the provider, and the using block releases them after
                // drawing; selection here is read from the cell itself, and is false for any
                // header cell.
                var borderPens = cdgv.GetBorderLine(this, e.ColumnIndex > -1 ? Columns[e.ColumnIndex].Name : "", e.ColumnIndex, e.RowIndex, e.ColumnIndex > -1 && e.RowIndex > -1 ? this[e.ColumnIndex, e.RowIndex].Selected : false, borderLineBrush, borderLineWidth, isTemplateApplied);
                using (borderPens)
                {
                    Point p1 = new Point(e.CellBounds.Left, e.CellBounds.Top);
                    Point p2 = new Point(e.CellBounds.Right - 1, e.CellBounds.Top);
                    Point p3 = new Point(e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
                    Point p4 = new Point(e.CellBounds.Left, e.CellBounds.Bottom - 1);
                    // Data cells draw each side only when its pen width is above 0; header cells
                    // take the branches below instead.
                    if (e.ColumnIndex > -1 & e.RowIndex > -1)
                    {
                        if (borderPens.Left.Width > 0)
                            e.Graphics.DrawLine(borderPens.Left, p4, p1);
                        if (borderPens.Top.Width > 0)
                            e.Graphics.DrawLine(borderPens.Top, p1, p2);
                        if (borderPens.Right.Width > 0)
                            e.Graphics.DrawLine(borderPens.Right, p2, p3);
                        if (borderPens.Bottom.Width > 0)
                            e.Graphics.DrawLine(borderPens.Bottom, p3, p4);
                    }
                    // Column header cells get a bottom line plus a right edge shaded by a vertical
                    // gradient from the bottom-line colour to the header background. Example: p3.Y
                    // = 23 puts the first colour at y = 34 and the second at y = 0.
                    if (e.RowIndex == -1)
                    {
                        if (e.ColumnIndex > -1)
                            e.Graphics.DrawLine(borderPens.Bottom, p3, p4);
                        using (var bBrush = new LinearGradientBrush(new Point(0, (int)(p3.Y * 1.5)), new Point(0, 0), borderPens.Bottom.Color, ColumnHeadersDefaultCellStyle.BackColor))
                        using (var bPen = new Pen(bBrush))
                            e.Graphics.DrawLine(bPen, p3, p2);
                    }
                    // Row header cells get a right line plus a bottom edge shaded by a horizontal
                    // gradient from x = p3.X*1.5 to x = -1.
                    if (e.ColumnIndex == -1)
                    {
                        if (e.RowIndex > -1)
                            e.Graphics.DrawLine(borderPens.Right, p2, p3);
                        using (var bBrush = new LinearGradientBrush(new Point((int)(p3.X * 1.5), 0), new Point(-1, 0), borderPens.Right.Color, ColumnHeadersDefaultCellStyle.BackColor))
                        using (var bPen = new Pen(bBrush))
                            e.Graphics.DrawLine(bPen, p3, p4);
                    }
                    // While a header is held, the snapshot is drawn at y 0, shifted so the grab
                    // offset stays under the pointer; this runs for each cell painted.
                    if (MouseDownColumnIndex > -1 && MouseDownPoint != System.Drawing.Point.Empty && MouseMovePoint != System.Drawing.Point.Empty && MouseDownColumnImage != null)
                    {
                        e.Graphics.DrawImage(MouseDownColumnImage, new Point(MouseMovePoint.X - MouseMoveDownCellCorrectPoint.X, 0));
                    }
                    // Marks the cell as fully painted so the grid skips its default drawing.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// PrePaint may take over painting completely; PostPaint receives the same wrapped args
        /// after base painting.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var ee = new ExtPaintEventArgs(e);
            if (PrePaint != null) PrePaint(this, ee);
            if (ee.Handled) return;
            base.OnPaint(e);
            if (PostPaint != null) PostPaint(this, ee);
        }

        /// <summary>
        /// Column state changes, such as visibility, can change which headers are measured, so the
        /// header height is recomputed.
        /// </summary>
        protected override void OnColumnStateChanged(DataGridViewColumnStateChangedEventArgs e)
        {
            base.OnColumnStateChanged(e);
            CheckHeaderRowHeight();
        }

        /// <summary>
        /// Header wrapping depends on column width, so the height is recomputed inside the layout
        /// suspend and resume pair.
        /// </summary>
        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            SuspendLayout();
            base.OnColumnWidthChanged(e);
            CheckHeaderRowHeight();
            ResumeLayout();
        }

        protected override void OnColumnHeadersHeightChanged(EventArgs e)
        {
            SuspendLayout();
            base.OnColumnHeadersHeightChanged(e);
            ResumeLayout();
        }

        /// <summary>
        /// Default provider: passes the given defaults straight through as outputs.
        /// </summary>
        public void GetCellStyle(CustomDataGridView sender, Rectangle cellBounds, string columnName, object value, int colIndex, int rowIndex, bool isSelected,
            out System.Drawing.Color foreColor, out Brush backBrush, out Font font,
            System.Drawing.Color defaultForeColor, Brush defaultBackBrush, Font defaultFont, ETypeTextSize typeTextSize, bool isTemplateApplied)
        {
            foreColor = defaultForeColor;
            backBrush = defaultBackBrush;
            font = defaultFont;
        }

        public Brush GetRowBackBrush(CustomDataGridView sender, int rowIndex, bool isSelected, Brush defaultBrush, bool isTemplateApplied)
        {
            return defaultBrush;
        }

        /// <summary>
        /// Default provider: builds one new pen per side from the given brushes and widths; the
        /// caller disposes them.
        /// </summary>
        public Thickness<Pen> GetBorderLine(CustomDataGridView sender, string columnName, int colIndex, int rowIndex, bool isSelected,
            Thickness<Brush> defaultBrush, Thickness<float> defaultWidth, bool isTemplateApplied)
        {
            return new Thickness<Pen>(new Pen(defaultBrush.Top, defaultWidth.Top), new Pen(defaultBrush.Left, defaultWidth.Left), new Pen(defaultBrush.Right, defaultWidth.Right), new Pen(defaultBrush.Bottom, defaultWidth.Bottom));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The references and handlers attached in the constructor and to a bound list are
                // released here.
                if (_oldSource is IExtBindingList items)
                {
                    items.PreListChanged -= BList_PreListChanged;
                    items.PostListChanged -= BList_PostListChanged;
                }
                DataContext = null;
                ParentWPFControl = null;
                CellPainting -= CustomDataGridView_CellPainting;
                RowPostPaint -= CustomDataGridView_RowPostPaint;
                RowPrePaint -= CustomDataGridView_RowPrePaint;
                Resize -= CustomDataGridView_Resize;
            }
            // Base disposal runs for both disposing and finalizer calls.
            base.Dispose(disposing);
        }
    }
}
