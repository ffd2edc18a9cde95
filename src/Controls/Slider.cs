/*
 * Tells user changes from programmatic ones. The preview mouse and key handlers set userInput
 * around the base handling, and thumb drags set dragging. OnValueChanged raises UserValueChanged
 * only for user input outside a drag, while the end of a drag raises it once.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Norremex.Controls
{
    /// <summary>
    /// A slider that raises UserValueChanged when the user moves it with mouse or keyboard, once
    /// a drag has ended, and never when a binding sets its value.
    /// </summary>
    public class Slider : System.Windows.Controls.Slider
    {
        public static readonly RoutedEvent UserValueChangedEvent = EventManager.RegisterRoutedEvent("UserValueChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Slider));

        /// <summary>
        /// True only between a preview mouse-down or key-down and its matching up; a binding update
        /// at other times raises nothing.
        /// </summary>
        private bool userInput;
        private bool dragging;

        public event RoutedEventHandler UserValueChanged
        {
            add { AddHandler(UserValueChangedEvent, value); }
            remove { RemoveHandler(UserValueChangedEvent, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Set before, and cleared after, the base handling, so value changes made during it
            // count as the user's.
            userInput = true;
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            userInput = false;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            userInput = true;
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            userInput = false;
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            dragging = true;
            base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            dragging = false;
            // Raised even if the drag left Value unchanged, e.g. when the thumb is let go where it
            // was grabbed.
            RaiseEvent(new RoutedEventArgs(UserValueChangedEvent, this));
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (userInput && !dragging)
            {
                RaiseEvent(new RoutedEventArgs(UserValueChangedEvent, this));
            }
        }
    }
}
