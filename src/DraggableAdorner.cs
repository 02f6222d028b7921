using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace BraviRo
{
    /// <summary>
    /// Dragging a function button onto another. A press only arms the drag: the drag starts once
    /// the mouse has moved past the system drag distance with the button held, so a click still
    /// checks the button and raises Click, and a double-click still raises MouseDoubleClick. While
    /// dragging, a picture of the dragged button follows the mouse in the adorner layer of the
    /// element given to operatingLayer.
    /// </summary>
    public static class DraggableAdorner
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);

        private static FrameworkElement m_layerElement;
        private static DragImage m_dragImage;

        // The armed press: the button, the window watched for the mouse, and where it was pressed.
        private static RadioButton m_pressed;
        private static Window m_window;
        private static Point m_pressPoint;
        private static Size m_imageSize;

        /// <summary>
        /// The picture of the dragged button, drawn at a position in the adorned element's space.
        /// </summary>
        private class DragImage : Adorner
        {
            private readonly Brush m_brush;
            private readonly Size m_size;
            private Point m_position;

            public DragImage(UIElement adornedElement, Visual source, Size size) : base(adornedElement)
            {
                this.m_brush = new VisualBrush(source) { Stretch = Stretch.Uniform };
                this.m_size = size;
                this.IsHitTestVisible = false;
                this.Opacity = 0.7;
            }

            /// <summary>
            /// Centres the picture on a point of the adorned element.
            /// </summary>
            public void moveTo(Point center)
            {
                this.m_position = new Point(center.X - this.m_size.Width / 2, center.Y - this.m_size.Height / 2);
                this.InvalidateVisual();
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.DrawRectangle(this.m_brush, null, new Rect(this.m_position, this.m_size));
            }
        }

        /// <summary>
        /// Remembers the element whose adorner layer shows the drag picture. The layer itself is
        /// looked up when a drag starts, since the window's layer only exists once it is shown.
        /// </summary>
        public static void operatingLayer(FrameworkElement element)
        {
            m_layerElement = element;
        }

        /// <summary>
        /// Arms a drag of the pressed RadioButton. The drag picture has the button's own size, but
        /// at least width x height and at most maxWidth x maxHeight; the button is scaled into it
        /// keeping its proportions.
        /// </summary>
        public static void Drag_MouseDown(object sender, MouseButtonEventArgs e, Window window, int maxWidth, int maxHeight, int width, int height)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton == null)
            {
                return;
            }
            disarm();
            m_pressed = radioButton;
            m_window = window;
            m_pressPoint = e.GetPosition(window);
            m_imageSize = new Size(Math.Min(Math.Max(radioButton.ActualWidth, width), maxWidth),
                                   Math.Min(Math.Max(radioButton.ActualHeight, height), maxHeight));
            window.PreviewMouseMove += Window_PreviewMouseMove;
            window.PreviewMouseLeftButtonUp += Window_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Moves the drag picture to the mouse and lets the system show its drag cursors.
        /// </summary>
        public static void Drag_GiveFeedbackEvent(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = true;
            if (m_dragImage == null)
            {
                return;
            }
            POINT pt;
            if (GetCursorPos(out pt))
            {
                m_dragImage.moveTo(m_layerElement.PointFromScreen(new Point(pt.X, pt.Y)));
            }
        }

        /// <summary>
        /// Takes the drag picture away when the button is dropped.
        /// </summary>
        public static void Drag_Drop(object sender, DragEventArgs e)
        {
            removeDragImage();
        }

        private static void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The release happened where the window could not see it.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                disarm();
                return;
            }
            Vector moved = e.GetPosition(m_window) - m_pressPoint;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            RadioButton source = m_pressed;
            disarm();
            showDragImage(source);
            try
            {
                DataObject data = new DataObject(typeof(RadioButton), source);
                DragDrop.DoDragDrop(source, data, DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                // The drag may end without a drop (Esc, or outside every target).
                removeDragImage();
            }
        }

        private static void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A press and release without a drag is a click: the press handler took the
            // button's own click handling away, so Click is raised here.
            RadioButton pressed = m_pressed;
            disarm();
            if (pressed != null && pressed.IsMouseOver)
            {
                pressed.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, pressed));
            }
        }

        private static void disarm()
        {
            if (m_window != null)
            {
                m_window.PreviewMouseMove -= Window_PreviewMouseMove;
                m_window.PreviewMouseLeftButtonUp -= Window_PreviewMouseLeftButtonUp;
            }
            m_window = null;
            m_pressed = null;
        }

        private static void showDragImage(RadioButton source)
        {
            removeDragImage();
            AdornerLayer layer = m_layerElement == null ? null : AdornerLayer.GetAdornerLayer(m_layerElement);
            if (layer == null)
            {
                return;
            }
            m_dragImage = new DragImage(m_layerElement, source, m_imageSize);
            m_dragImage.moveTo(source.TranslatePoint(new Point(source.ActualWidth / 2, source.ActualHeight / 2), m_layerElement));
            layer.Add(m_dragImage);
        }

        private static void removeDragImage()
        {
            if (m_dragImage == null)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(m_layerElement);
            if (layer != null)
            {
                layer.Remove(m_dragImage);
            }
            m_dragImage = null;
        }
    }
}
