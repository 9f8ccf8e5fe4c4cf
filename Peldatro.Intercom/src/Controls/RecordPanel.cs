/*
 * A tile that paints one call record: a dark background, a preview image, and a stack of date,
 * time, duration and camera-name labels along the bottom edge. Assigning ParentRecord subscribes
 * the tile to that record's status and thumbnail events, which update the cached bitmap and
 * trigger repaints. Hovering or selecting the tile enlarges the preview, lightens the background
 * and shows a small button. The button's three-state look is driven by the mouse handlers.
 * Clicking it either opens Explorer at the record's file or, for remote records, runs an
 * archive-save job behind a progress box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Recording;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Diagnostics;
using System.IO;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Components;

namespace Peldatro.Intercom.Controls
{
    public partial class RecordPanel : UserControl
    {
        /// <summary>
        /// Fraction of the free height above the labels that the preview image takes, in the normal
        /// and the hovered or selected state.
        /// </summary>
        static double _normalSnapshotPct = 0.75,
                _highlightedSnapshotPct = 0.85;

        /// <summary>
        /// Current preview fraction used by OnPaint; the constructor, IsSelected and the mouse
        /// enter and leave handlers switch it between the two static values.
        /// </summary>
        double _curSnapshotPct = 0;

        static Color _normalBkColor = Color.FromArgb(45, 45, 45),
            _highlightedBkColor = Color.FromArgb(81, 81, 81);

        /// <summary>
        /// Black is only an initial value; the constructor replaces it with the normal background
        /// before the first paint.
        /// </summary>
        Color _curBkColor = Color.Black;

        /// <summary>
        /// Shared by every instance; the first constructed panel creates it and later panels reuse
        /// it.
        /// </summary>
        static SolidBrush infoBrush = null;

        private Font _timeFont = new Font("Segoe UI", 12.8f, FontStyle.Regular);

        /// <summary>
        /// Centers text both ways inside each label rectangle; it is static and created once, like
        /// infoBrush.
        /// </summary>
        static StringFormat infoFmt = null;

        /// <summary>
        /// Preview drawn by OnPaint; when it is null, a no-data caption is drawn instead and the
        /// button is hidden.
        /// </summary>
        Bitmap _snapshotBmp;
        bool _isSelected;
        bool _isHighlighted;
        /// <summary>
        /// Button bounds from the last paint that drew the button; the mouse handlers and OnClick
        /// hit-test against this stored rectangle.
        /// </summary>
        Rectangle _btOpenFolderRect;
        /// <summary>
        /// Button visual state: Normal, Over or Pressed, chosen in the mouse handlers and mapped to
        /// an image by GetBtOpenFolderBitmap.
        /// </summary>
        ButtonState _btOpenFolderState;

        /// <summary>
        /// Raised with CustomAction.SaveInArchive before a remote record is saved; any exception
        /// from a handler is swallowed.
        /// </summary>
        public event CustomActionPerformedHandler
            CustomActionPerformed;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Selection also forces the highlighted state, so the mouse enter and leave
                // handlers return early and leave a selected tile enlarged.
                _isHighlighted = _isSelected = value;
                _curSnapshotPct = _isHighlighted ? _highlightedSnapshotPct : _normalSnapshotPct;
                _curBkColor = _isHighlighted ? _highlightedBkColor : _normalBkColor;
                Invalidate();
            }
        }

        BaseRecord _parentRecord;
        /// <summary>
        /// The stored record is the object returned by Validate, which may differ from the assigned
        /// one. Reassigning the same record still refetches the thumbnail and forces a synchronous
        /// repaint.
        /// </summary>
        public BaseRecord ParentRecord
        {
            get
            {
                return _parentRecord;
            }
            set
            {
                // Null bypasses Validate so that clearing the panel cannot throw here.
                var v = (value == null) ? null : value.Validate();
                if (!object.ReferenceEquals(v, _parentRecord))
                {
                    if (_parentRecord != null)
                    {
                        // Detach from the previous record first so that its events no longer
                        // repaint this panel.
                        _parentRecord.StatusChanged -= ParentRecord_StatusChanged;
                        _parentRecord.ThumbnailUpdated -= ParentRecord_ThumbnailUpdated;
                    }
                    _parentRecord = v;
                    if (_parentRecord != null)
                    {
                        // Removing before adding keeps exactly one subscription per handler, even
                        // if this instance was already attached.
                        _parentRecord.StatusChanged -= ParentRecord_StatusChanged;
                        _parentRecord.StatusChanged += ParentRecord_StatusChanged;
                        _parentRecord.ThumbnailUpdated -= ParentRecord_ThumbnailUpdated;
                        _parentRecord.ThumbnailUpdated += ParentRecord_ThumbnailUpdated;
                    }
                }
                if (_parentRecord != null)
                {
                    // Refetched on every assignment, including a repeat of the current record,
                    // which is how ParentRecord_StatusChanged refreshes the preview.
                    _snapshotBmp = _parentRecord.GetThumbnail();
                }
                else if (_snapshotBmp != null)
                {
                    // Clear the field before disposing, so a paint that runs in between never
                    // draws a disposed bitmap.
                    var x = _snapshotBmp;
                    _snapshotBmp = null;
                    x.Dispose();
                }
                Invalidate();
                // Update paints synchronously, so it is marshalled to the UI thread when the
                // setter runs on a record's worker thread.
                if (InvokeRequired)
                    Invoke(new MethodInvoker(() => Update()));
                else
                    Update();
            }
        }

        public RecordPanel()
        {
            InitializeComponent();
            SetStyle(ControlStyles.ResizeRedraw, true);
            if (infoBrush == null)
                infoBrush = new SolidBrush(SystemColors.ControlLightLight);
            if (infoFmt == null)
                infoFmt = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    };
            _curSnapshotPct = _normalSnapshotPct;
            _curBkColor = _normalBkColor;
        }

        private void ParentRecord_StatusChanged(BaseRecord rec)
        {
            // Only deletion or end of writing matter; self-assignment refreshes the thumbnail and
            // repaints without changing subscriptions.
            if (rec.Status == RecordStatus.Deleted ||
                rec.Status == RecordStatus.WriteFinished)
                ParentRecord = rec;
        }

        private void ParentRecord_ThumbnailUpdated(object sender, EventArgs e)
        {
            // Skips the work when the record's thumbnail is already shown or there is none, so a
            // null thumbnail never replaces an existing preview.
            if (_snapshotBmp == _parentRecord.Thumbnail || _parentRecord.Thumbnail == null)
                return;
            if (InvokeRequired)
                Invoke(new MethodInvoker(() =>
                {
                    // The record may have been cleared before the marshalled delegate runs, so it
                    // is checked again on the UI thread.
                    if (_parentRecord == null) return;
                    _snapshotBmp = _parentRecord.Thumbnail;
                    Invalidate();
                }));
            else
            {
                _snapshotBmp = _parentRecord.Thumbnail;
                Invalidate();
            }
        }

        Point _prevPos = Point.Empty;

        /// <summary>
        /// Layout runs bottom-up: each label is placed directly above the previous one, and the
        /// space left above the date holds the preview. Any exception is published rather than
        /// rethrown, so one bad record cannot break painting of the list.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Without a record the highlight color is ignored, so an empty tile stays dark
                // even when hovered.
                if (_parentRecord != null)
                    e.Graphics.Clear(_curBkColor);
                else
                    e.Graphics.Clear(_normalBkColor);

                string sDate, sTime,
                    sDuration, sCamName;

                // design mode
                if (DesignMode)
                {
                    // Fixed sample text so the layout can be previewed in the designer without a
                    // record.
                    sDate = "дд.мм.гггг";
                    sTime = "чч:мм:сс";
                    sDuration = "длительность";
                    sCamName = "Имя домофона";
                }
                else
                {
                    if (ParentRecord == null)
                        return;

                    sDate = ParentRecord.BeginDate.ToString("dd.MM.yyyy");
                    sTime = ParentRecord.BeginDate.ToString("HH:mm:ss");
                    sCamName = ParentRecord.Source.Settings.Name;

                    // Default duration text while the record is still being written; it is
                    // replaced below once the status reaches WriteFinished or later.
                    sDuration = Messages.Recording;
                }

                // Depends on the RecordStatus enum order: every status at or after WriteFinished
                // counts as finished. A failure here only logs and keeps the default text.
                if (!DesignMode && ParentRecord.Status >= RecordStatus.WriteFinished)
                {
                    try
                    {
                        if (ParentRecord is SnapshotRecord)
                            sDuration = string.Format(Messages.SnapshotNum,
                                (ParentRecord as SnapshotRecord).SnapshotTotalCount);
                        else if (ParentRecord is VideoRecord)
                            sDuration = (ParentRecord as VideoRecord).TotalDuration.ToString(@"hh\:mm\:ss");
                        else if (ParentRecord is RemoteRecord)
                        {
                            if ((ParentRecord as RemoteRecord).IsVideo)
                            {
                                sDuration = (ParentRecord as RemoteRecord).TotalDuration.ToString(@"hh\:mm\:ss");
                            }
                            else
                                sDuration = string.Format(Messages.SnapshotNum, 1);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception(ErrorMessages.RecordPanelPaintError, ex));
                    }
                }

                var lblPoint = (PointF)Point.Empty;
                var measure = e.Graphics.MeasureString(sCamName, this.Font);
                // The camera name sits flush with the bottom edge. Truncating to int keeps every
                // label on whole-pixel rows.
                lblPoint = new PointF(0, (int)(this.Height - measure.Height));

                var rect = new RectangleF(lblPoint, new SizeF(this.Width, measure.Height));
                e.Graphics.DrawString(sCamName, Font, infoBrush, rect, infoFmt);

                // продолжительность
                measure = e.Graphics.MeasureString(sDuration, Font);
                lblPoint = new PointF(lblPoint.X, (int)(lblPoint.Y - measure.Height));
                rect = new RectangleF(lblPoint, new SizeF(this.Width, measure.Height));
                e.Graphics.DrawString(sDuration, Font, infoBrush, rect, infoFmt);

                // время
                measure = e.Graphics.MeasureString(sTime, _timeFont);
                lblPoint = new PointF(lblPoint.X, (int)(lblPoint.Y - measure.Height));
                rect = new RectangleF(lblPoint, new SizeF(this.Width, measure.Height));
                e.Graphics.DrawString(sTime, _timeFont, infoBrush, rect, infoFmt);

                // дата
                measure = e.Graphics.MeasureString(sDate, Font);
                lblPoint = new PointF(lblPoint.X, (int)(lblPoint.Y - measure.Height));
                rect = new RectangleF(lblPoint, new SizeF(this.Width, measure.Height));
                e.Graphics.DrawString(sDate, Font, infoBrush, rect, infoFmt);

                // снимок
                var f_height = lblPoint.Y * _curSnapshotPct;
                Size imgSize;
                // 1.3 is the default aspect used when no bitmap is loaded, so the placeholder box
                // has the same shape as a typical preview.
                double imgK = 1.3;
                if (_snapshotBmp != null)
                    imgK = _snapshotBmp.Width / (double)_snapshotBmp.Height;
                // Images wider than 2:1 keep the full width and shrink in height. For example,
                // with aspect 3 and f_height 75, the size is 97 x 32.
                if (imgK > 2)
                    imgSize = new Size((int)(f_height * 1.3), (int)(f_height * 1.3 / imgK));
                else
                    imgSize = new Size((int)(f_height * 1.3), (int)f_height);
                Point imgPos;
                // Integer division centers the image horizontally; on a 150-pixel-wide tile with a
                // 97-pixel-wide image this gives 26.
                var f_width = (this.Width - imgSize.Width) / 2;
                if (imgK > 2)
                    imgPos = new Point(f_width, (int)((lblPoint.Y - imgSize.Height) / 2f));
                else
                    imgPos = new Point(f_width, f_width);
                if (_parentRecord != null && _snapshotBmp != null
                    && _snapshotBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Undefined)
                {
                    e.Graphics.DrawImage(_snapshotBmp, new Rectangle(imgPos, imgSize));
                }
                else
                {
                    // заглушка, если изображения нет
                    rect = new RectangleF(imgPos, imgSize);
                    e.Graphics.DrawString(Messages.NoData, Font, infoBrush, rect, infoFmt);
                }

                // кнопка
                if (_isHighlighted && _snapshotBmp != null)
                {
                    var btImg = GetBtOpenFolderBitmap();
                    try
                    {
                        // The button is left-aligned with the image and drawn at the top of the
                        // date row. Its rectangle is stored here for hit-testing by the mouse
                        // handlers.
                        _btOpenFolderRect = new Rectangle(imgPos.X, (int)lblPoint.Y, btImg.Width, btImg.Height);
                        e.Graphics.DrawImage(btImg, _btOpenFolderRect);
                    }
                    finally
                    {
                        // The resource bitmap is disposed after each draw, and a fresh one is
                        // requested on the next paint.
                        if (btImg != null)
                            btImg.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.RecordPanelPaintError, ex));
            }
        }

        Bitmap GetBtOpenFolderBitmap()
        {
            // Remote records get the SD-card images and other records the folder images; each set
            // has three states matching ButtonState.
            if (ParentRecord is RemoteRecord)
            {
                switch (_btOpenFolderState)
                {
                    case ButtonState.Over: return Properties.Resources.SDCardOver;
                    case ButtonState.Pressed: return Properties.Resources.SDCardPressed;
                    default: return Properties.Resources.SDCardNormal;
                }
            }
            else
            {
                switch (_btOpenFolderState)
                {
                    case ButtonState.Over: return Properties.Resources.OpenFolderOver;
                    case ButtonState.Pressed: return Properties.Resources.OpenFolderPressed;
                    default: return Properties.Resources.OpenFolderNormal;
                }
            }
        }

        private void RecordPanel_MouseEnter(object sender, EventArgs e)
        {
            // A selected tile is already highlighted, so hover changes are ignored.
            if (IsSelected) return;
            _curSnapshotPct = _highlightedSnapshotPct;
            _curBkColor = _highlightedBkColor;
            _isHighlighted = true;
            // Resets the button look on entry so a stale Pressed or Over image from an earlier
            // visit is not shown.
            _btOpenFolderState = ButtonState.Normal;
            Invalidate();
        }

        private void RecordPanel_MouseLeave(object sender, EventArgs e)
        {
            if (IsSelected) return;
            // The tooltip is hidden only when one is set for this control.
            if (!string.IsNullOrEmpty(toolTip.GetToolTip(this)))
                toolTip.Hide(this);
            _curSnapshotPct = _normalSnapshotPct;
            _curBkColor = _normalBkColor;
            _isHighlighted = false;
            Invalidate();
        }

        private void RecordPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // Pressing is only tracked with the left button and while the button is visible, which
            // requires the highlight.
            if (!_isHighlighted || e.Button != MouseButtons.Left) return;
            // The cursor position is read at handling time and converted to client coordinates
            // instead of using the event location.
            if (_btOpenFolderRect.Contains(PointToClient(Cursor.Position)))
            {
                if (_btOpenFolderState != ButtonState.Pressed)
                {
                    _btOpenFolderState = ButtonState.Pressed;
                    Invalidate(_btOpenFolderRect);
                }
            }
        }

        private void RecordPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_isHighlighted) return;
            if (_btOpenFolderRect.Contains(PointToClient(Cursor.Position)))
            {
                // The click fires only on a transition into Over, normally Pressed to Over after a
                // press inside the button, so a release while already Over does nothing.
                if (_btOpenFolderState != ButtonState.Over)
                {
                    _btOpenFolderState = ButtonState.Over;
                    Invalidate(_btOpenFolderRect);
                    _btOpenFolder_Click();
                }
            }
            else if (_btOpenFolderState != ButtonState.Normal)
            {
                _btOpenFolderState = ButtonState.Normal;
                Invalidate(_btOpenFolderRect);
            }
        }

        private void RecordPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // The button is only drawn while highlighted, so the stored rectangle is ignored
            // otherwise.
            if (!_isHighlighted) return;
            if (_btOpenFolderRect.Contains(PointToClient(Cursor.Position)) && ParentRecord != null)
            {
                // Re-showing only when the position changes avoids restarting the two-second
                // tooltip on repeated move events at the same point.
                if (e.Location != _prevPos)
                    toolTip.Show(ParentRecord is RemoteRecord ? Messages.DownloadToolTip : Messages.OpenFolderToolTip, this,
                        _btOpenFolderRect.Right, _btOpenFolderRect.Top, 2000);
                _prevPos = e.Location;
                // Hovering with no button gives Over; dragging in with the left button held gives
                // Pressed, so a release there still counts as a click in MouseUp.
                if ((e.Button == MouseButtons.None) &&
                    (_btOpenFolderState != ButtonState.Over))
                {
                    _btOpenFolderState = ButtonState.Over;
                    Invalidate(_btOpenFolderRect);
                }
                else if (e.Button == MouseButtons.Left && _btOpenFolderState != ButtonState.Pressed)
                {
                    _btOpenFolderState = ButtonState.Pressed;
                    Invalidate(_btOpenFolderRect);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(toolTip.GetToolTip(this)))
                    toolTip.Hide(this);
                if (_btOpenFolderState != ButtonState.Normal)
                {
                    _btOpenFolderState = ButtonState.Normal;
                    Invalidate(_btOpenFolderRect);
                }
            }
        }

        private void _btOpenFolder_Click()
        {
            // Snapshots open Explorer at their first file, and videos at their first child file
            // when there is one. Remote records are first saved locally through the archive job.
            if (ParentRecord is SnapshotRecord)
            {
                SelectFileInExplorer(ParentRecord.FirstFileFullName);
                return;
            }
            if (ParentRecord is VideoRecord)
            {
                if (ParentRecord.ChildFilePaths != null &&
                    ParentRecord.ChildFilePaths.Count > 0)
                    SelectFileInExplorer(ParentRecord.ChildFilePaths[0]);
            }
            else if (ParentRecord is RemoteRecord)
            {
                if (CustomActionPerformed != null)
                {
                    try
                    {
                        CustomActionPerformed(this, CustomAction.SaveInArchive);
                    }
                    catch { }
                }
                // The progress text starts at 0. The controller gets the box so it can report
                // progress through it.
                var pBox = new ProgressBox(string.Format(Recording.Messages.RecordIsBeingSaved, 0),
                    Messages.Message);
                var saveController = (ParentRecord as RemoteRecord).GetSaveInArchiveController(pBox);
                pBox.IsCancellationSupported = true;
                // Cancelling re-enables the log form and asks the save job to stop, passing 5000
                // to CancelAsync.
                pBox.PogressCancelRequestHandler += (bool isBusy) =>
                {
                    (ParentForm as CallLogForm).EnableControls();
                    saveController.CancelAsync(5000);
                };
                saveController.JobFinished += (ThreadController.Context controllerContext,
                    ThreadController.JobFinishedArgs args) =>
                {
                    (ParentForm as CallLogForm).EnableControls();
                    // An empty message means no problem: the box closes. A timeout or error
                    // message keeps the box open with that text. If no flag is set, the message
                    // stays empty and the box closes.
                    string res_message = "";
                    if (args.TimedOut)
                        res_message = Messages.OperationCancelledByTimeout;
                    else if (args.Error != null)
                    {
                        ExceptionManager.Publish(args.Error);
                        res_message = Messages.OperationCancelledByError;
                    }
                    else if (args.Success)
                        res_message = string.Empty;
                    pBox.StopReportProgress(res_message, "");
                    if (res_message == "")
                        pBox.Close();
                    // On success the job result is taken as the saved file path and selected in
                    // Explorer.
                    if (args.Success)
                        SelectFileInExplorer(args.Result as string);
                };
                // The box is shown before the job starts so progress reports have a visible
                // target. The form's controls are disabled only after the start call.
                pBox.Show(ParentForm);
                saveController.Start();
                (ParentForm as CallLogForm).DisableControls();
            }
        }

        private void SelectFileInExplorer(string path)
        {
            try
            {
                // Runs Explorer with the /select switch, which opens the containing folder with
                // the file highlighted. Paths that are empty or not existing files are skipped
                // silently.
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = "explorer",
                        Arguments = string.Format("/e, /select, \"{0}\"", path)
                    });
            }
            catch (Exception ex)
            {
                // Launch failures are published instead of thrown, since this runs from a mouse
                // handler.
                ExceptionManager.Publish(new Exception(ErrorMessages.OpenFileInExplorerError, ex));
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // A click that lands on the stored button rectangle is consumed by the button logic
            // and not raised as a tile click.
            if (!_btOpenFolderRect.Contains(PointToClient(Cursor.Position)))
                base.OnClick(e);
        }
    }
}
