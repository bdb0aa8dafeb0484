/*
 * Column header that finds the PART_HeaderGripper Thumb in its template and sets its cursor to
 * Cursors.SizeWE. It sets the cursor again when the mouse enters the gripper and when a drag on it
 * completes. The cursor is cached in a static field shared by all instances, and Dispose clears
 * that cache and detaches both gripper handlers.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace VisualLibrary.Controls.GridView
{
    public class GridViewColumnHeaderExt : GridViewColumnHeader, IDisposable
    {
        private const string HeaderGripperTemplateName = "PART_HeaderGripper";
        private System.Windows.Controls.Primitives.Thumb _headerGripper;

        private static Cursor _splitCursorCache;

        /// <summary>
        /// Fills the static cache lazily; after Dispose has cleared it, the next read fetches
        /// Cursors.SizeWE again.
        /// </summary>
        private Cursor SplitCursor
        {
            get
            {
                if (_splitCursorCache == null)
                    _splitCursorCache = Cursors.SizeWE;
                return _splitCursorCache;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no Thumb with this name, no handlers are attached and the cursor
            // is left as the template sets it.
            _headerGripper = GetTemplateChild(HeaderGripperTemplateName) as Thumb;
            if (_headerGripper != null)
            {
                _headerGripper.DragCompleted += OnColumnHeaderGripperDragCompleted;
                _headerGripper.MouseEnter += OnGripperMouseEnterLeave;
                _headerGripper.Cursor = SplitCursor;
            }
        }

        void OnGripperMouseEnterLeave(object sender, MouseEventArgs e)
        {
            _headerGripper.Cursor = SplitCursor;
        }

        void OnColumnHeaderGripperDragCompleted(object sender, DragCompletedEventArgs e)
        {
            _headerGripper.Cursor = SplitCursor;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Уничтожаем статический объект
            _splitCursorCache = null;

            // Отписываемся от события
            if (_headerGripper != null)
            {
                _headerGripper.DragCompleted -= OnColumnHeaderGripperDragCompleted;
                _headerGripper.MouseEnter -= OnGripperMouseEnterLeave;
                _headerGripper = null;
            }

        }

        #endregion
    }
}
