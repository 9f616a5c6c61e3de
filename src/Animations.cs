/*
 * Two WPF timer animations. ErrorColor starts a DispatcherTimer on ErrorCommanded; each tick moves
 * an offset down a two-stop gradient and raises ChangeBackgroundColor with the interpolated color,
 * then raises BackgroundColorChanged and resets once the offset falls to 0.1 or below. PictureZoom
 * puts a copy of an image in a Popup placed over the image by MouseIn. It widens the popup over
 * ten 10 ms ticks, then shrinks and closes it after the mouse leaves. The opening, closing and
 * directclose flags keep those two animations from overlapping.
 */
using System;
using System.Linq;
using System.Windows;
using Image = System.Windows.Controls.Image;

namespace ZendeRia
{
    /// <summary>
    /// Listeners subscribe to both events; this class only computes the colors and timing.
    /// </summary>
    class ErrorColor
    {

        /// <summary>
        /// Raised once per run, on the tick after the last color step. Both events are invoked
        /// without a null check, so each needs a subscriber before the timer starts.
        /// </summary>
        public event BackgroundColorChangedHandler BackgroundColorChanged;
        public delegate void BackgroundColorChangedHandler();
        public event ChangeBackgroundColorHandler ChangeBackgroundColor;
        public delegate void ChangeBackgroundColorHandler(ChangeBackgroundColorEventArgs e);



        /// <summary>
        /// Holds exactly two stops: offset 1 is the "from" color and offset 0 is the "to" color.
        /// </summary>
        System.Windows.Media.GradientStopCollection grad = new System.Windows.Media.GradientStopCollection();
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        double gradient = 1;     //Current position in the gradient while gradually changing the background color 


        /// <summary>
        /// The full run takes roughly ten intervals, so the interval is derived from the requested
        /// duration.
        /// </summary>
        public ErrorColor(TimeSpan time, System.Windows.Media.Color GradientColorFrom, System.Windows.Media.Color GradientColorTo)
        {

            //set the offset of the gradientstops
            System.Windows.Media.GradientStop g1 = new System.Windows.Media.GradientStop(GradientColorFrom, 1.0);
            System.Windows.Media.GradientStop g2 = new System.Windows.Media.GradientStop(GradientColorTo, 0.0);
            grad.Add(g2);
            grad.Add(g1);

            // For example, 2 s is 20,000,000 ticks, which gives a 200 ms interval. Durations of
            // 100 ms or less use a fixed 100 ms interval instead.
            if (time.Ticks > 1000000)
            {
                timer.Interval = new TimeSpan(time.Ticks / 10); //when 10 timer ticks have been executed the desired time has passed
            }
            else
            {
                timer.Interval = new TimeSpan(0,0,0,0, 100); //when 10 timer ticks have been executed 100 ms has passed
            }
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Starting from 1, each tick lowers the offset, so colors run from near GradientColorFrom
        /// toward GradientColorTo.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (gradient > 0.1)     //When the gradient is below 0.1 the loop exits
            {
                gradient -= 0.1;
                System.Windows.Media.Color col = GetRelativeColor(grad, gradient);
                ChangeBackgroundColorEventArgs args = new ChangeBackgroundColorEventArgs();
                args.color = col;
                ChangeBackgroundColor(args);   //Changes the background color gradually by the specified amount
            }
            else
            {
                BackgroundColorChanged();   //This applies the original background color
                timer.Stop();
                // Resetting here lets a later ErrorCommanded replay the whole fade.
                gradient = 1;   //Reset the gradient
            }
        }

        /// <summary>
        /// Linear interpolation between the stops that bracket offset. It starts from the lowest
        /// and highest stops and narrows them in the loop. With stops at 0 and 1 and offset 0.7,
        /// each channel is To + 0.7 × (From − To).
        /// </summary>
        System.Windows.Media.Color GetRelativeColor(System.Windows.Media.GradientStopCollection gsc, double offset)
        {
            //Get closest upper and lower offset color of the gradient to the given color
            System.Windows.Media.GradientStop lower = gsc.Where(w => w.Offset == gsc.Min(m => m.Offset)).First();
            System.Windows.Media.GradientStop upper = gsc.Where(w => w.Offset == gsc.Max(m => m.Offset)).First();
            foreach (System.Windows.Media.GradientStop g in gsc)
            {
                if (g.Offset < offset)
                {
                    if (g.Offset > lower.Offset)
                        lower = g;
                }
                if (g.Offset > offset)
                {
                    if (g.Offset < upper.Offset)
                        upper = g;
                }
            }
            //interpolate each color channel between the two stops
            System.Windows.Media.Color col = new System.Windows.Media.Color
             {
                 ScA = (float)(((offset - lower.Offset) * (upper.Color.ScA - lower.Color.ScA) / (upper.Offset - lower.Offset)) + lower.Color.ScA),
                 ScR = (float)(((offset - lower.Offset) * (upper.Color.ScR - lower.Color.ScR) / (upper.Offset - lower.Offset)) + lower.Color.ScR),
                 ScG = (float)(((offset - lower.Offset) * (upper.Color.ScG - lower.Color.ScG) / (upper.Offset - lower.Offset)) + lower.Color.ScG),
                 ScB = (float)(((offset - lower.Offset) * (upper.Color.ScB - lower.Color.ScB) / (upper.Offset - lower.Offset)) + lower.Color.ScB),
             };
            return col;
        }

        
        /// <summary>
        /// Restarts the fade. The gradient position is only reset at the end of a run.
        /// </summary>
        public void ErrorCommanded()
        {
            timer.Start();
        }
    }
    /// <summary>
    /// Carries the interpolated color for one fade step.
    /// </summary>
    public class ChangeBackgroundColorEventArgs : EventArgs
    {
        public System.Windows.Media.Color color { get; set; }
    }

    /// <summary>
    /// Grows a popup copy of an image around the image's position and shrinks it again on mouse
    /// leave.
    /// </summary>
    class PictureZoom
    {
        public System.Windows.Controls.Primitives.Popup pop = new System.Windows.Controls.Primitives.Popup();
        System.Windows.Threading.DispatcherTimer opentimer = new System.Windows.Threading.DispatcherTimer();
        System.Windows.Threading.DispatcherTimer closetimer = new System.Windows.Threading.DispatcherTimer();
        private int _WidthFactor = 10;
        public int WidthFactor
        {
            get { return _WidthFactor; }
            set { _WidthFactor = value; }
        }
        Image imageobject;
        /// <summary>
        /// opening blocks an immediate close, closing blocks MouseIn, and directclose queues a
        /// close for when opening finishes.
        /// </summary>
        bool closing, opening,directclose;
        int opencount, closecount;
        double vertical_step;

        /// <summary>
        /// The Width_Factor argument replaces the default of 10 pixels per animation step.
        /// </summary>
        public PictureZoom(Image im,int Width_Factor)
        {
            pop.MouseLeave+=pop_MouseLeave;

            _WidthFactor = Width_Factor;

            //Set popup width and height
            pop.Width = im.Width;
            pop.Height = im.Height;

            // Height-to-width ratio, so height grows in proportion to width. For a 100×50 image it
            // is 0.5.
            vertical_step = pop.Height / pop.Width;

            //Add child to popup
            System.Windows.Controls.Border border = new System.Windows.Controls.Border();
            border.BorderThickness = new System.Windows.Thickness(1);
            System.Windows.Controls.StackPanel st = new System.Windows.Controls.StackPanel();
            border.Child = st;
            System.Windows.Controls.Image im2 = new System.Windows.Controls.Image();
            // The copy shares the original image's Source, not its size, so the popup's own Width
            // and Height drive the zoom.
            im2.Source = im.Source;
            st.Children.Add(im2);
            pop.Child = border;

            opentimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            closetimer.Interval = new TimeSpan(0, 0, 0, 0, 10);

            opentimer.Tick+=opentimer_Tick;
            closetimer.Tick+=closetimer_Tick;

            imageobject = im;
        }

        /// <summary>
        /// Reverses opentimer_Tick over ten steps, then hides the popup and clears the flags so
        /// MouseIn works again.
        /// </summary>
        void closetimer_Tick(object sender, EventArgs e)
        {
            if (closecount < 10)
            {
                try
                {
                    pop.Width -= WidthFactor;
                    pop.Height -= vertical_step * WidthFactor;
                    // Moving the offset by half the size change keeps the popup centered.
                    // WidthFactor / 2 is integer division, so a factor of 15 moves 7.
                    pop.HorizontalOffset += WidthFactor / 2;
                    pop.VerticalOffset += vertical_step / 2 * WidthFactor;
                }
                catch{}
                closecount++;
            }
            else
            {
                pop.IsOpen = false;
                closetimer.Stop();
                closing = false;
                closecount = 0;
            }
        }

        /// <summary>
        /// With a 100×50 image and factor 10, each tick adds 10 to width and 5 to height and moves
        /// the offsets by −5 and −2.5, ending at 200×100 after ten ticks.
        /// </summary>
        void opentimer_Tick(object sender, EventArgs e)
        {
            if (opencount < 10)
            {
                try
                {
                    pop.Width += WidthFactor;
                    pop.Height += vertical_step * WidthFactor;
                    pop.HorizontalOffset -= WidthFactor / 2;
                    pop.VerticalOffset -= vertical_step / 2 * WidthFactor;
                }
                catch{}
                opencount++;
            }
            else
            {
                opentimer.Stop();
                opening = false;
                opencount = 0;
                // A mouse leave that came during the grow animation is handled here by starting
                // the shrink.
                if (directclose)
                {
                    directclose = false;
                    closetimer.Start();
                    closing = true;
                }
            }
        }

        /// <summary>
        /// Leaving while the popup is still growing only sets a flag, so the grow and shrink timers
        /// never run together.
        /// </summary>
        void pop_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (opening)
            {
                directclose = true;
            }
            else
            {
                closetimer.Start();
                closing = true;
            }
        }

        /// <summary>
        /// The main window is both the placement target and the ancestor for the transform, so the
        /// image must sit inside it. The popup's top-left is placed over the image's top-left.
        /// </summary>
        public void MouseIn(MainWindow main)
        {
            if (!closing)
            {
                System.Windows.Media.GeneralTransform gt = imageobject.TransformToAncestor(main);
                System.Windows.Point pt = gt.Transform(new System.Windows.Point(0, 0));
                pop.PlacementTarget = main;
                // Resets to the image's size, since the previous close left the popup shrunk back
                // to about that size.
                pop.Width = imageobject.Width;
                pop.Height = imageobject.Height;
                pop.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
                pop.HorizontalOffset = pt.X;
                pop.VerticalOffset = pt.Y;
                pop.IsOpen = true;
                opentimer.Start();
                opening = true;
            }
        }
    }
}
