/*
 * Draws a speedometer-style ring of wedge-shaped ticks that appear one after another as elapsed
 * time grows toward a total. Eight double dependency properties hold the geometry and the timing.
 * Any dependency property change invalidates the visual, so OnRender rebuilds every tick from the
 * current values each time. OnRender works out how many ticks fit the angle span and gives each
 * one a start time. It asks CreateTickFigure for a filled quadrilateral for each tick whose start
 * time has passed, then draws them all as one PathGeometry with the Foreground brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ClearMem.Views
{
    /// <summary>
    /// Interaction logic for SpeedometerTicks.xaml
    /// </summary>
    public partial class SpeedometerTicks : UserControl
    {
        public SpeedometerTicks()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These are registered without metadata, so each value is 0.0 until set; with
        /// ElapsedMilliseconds at 0 the control draws nothing.
        /// </summary>
        public static readonly DependencyProperty ElapsedMillisecondsProperty = DependencyProperty.Register("ElapsedMilliseconds", typeof(double), typeof(SpeedometerTicks));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(SpeedometerTicks));
        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register("InnerRadius", typeof(double), typeof(SpeedometerTicks));
        public static readonly DependencyProperty OuterRadiusProperty = DependencyProperty.Register("OuterRadius", typeof(double), typeof(SpeedometerTicks));
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(SpeedometerTicks));
        public static readonly DependencyProperty TickIntervalProperty = DependencyProperty.Register("TickInterval", typeof(double), typeof(SpeedometerTicks));
        public static readonly DependencyProperty TickVelocityProperty = DependencyProperty.Register("TickVelocity", typeof(double), typeof(SpeedometerTicks));
        public static readonly DependencyProperty TotalMillisecondsProperty = DependencyProperty.Register("TotalMilliseconds", typeof(double), typeof(SpeedometerTicks));

        public double ElapsedMilliseconds
        {
            get { return (double)GetValue(ElapsedMillisecondsProperty); }
            set { SetValue(ElapsedMillisecondsProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        public double OuterRadius
        {
            get { return (double)GetValue(OuterRadiusProperty); }
            set { SetValue(OuterRadiusProperty, value); }
        }

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double TickInterval
        {
            get { return (double)GetValue(TickIntervalProperty); }
            set { SetValue(TickIntervalProperty, value); }
        }

        public double TickVelocity
        {
            get { return (double)GetValue(TickVelocityProperty); }
            set { SetValue(TickVelocityProperty, value); }
        }

        public double TotalMilliseconds
        {
            get { return (double)GetValue(TotalMillisecondsProperty); }
            set { SetValue(TotalMillisecondsProperty, value); }
        }

        /// <summary>
        /// The margin below which ElapsedMilliseconds counts as zero in OnRender.
        /// </summary>
        private const double FloatingPointTolerance = .00001;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // No property is registered to affect rendering, so this call is what makes any
            // change, including inherited ones such as Foreground or Width, redraw the ticks.
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            base.OnRender(drawingContext);

            // When no time has elapsed the method returns before building any geometry, so even an
            // elapsed time of 0.000001 leaves the control blank.
            if (Math.Abs(ElapsedMilliseconds) < FloatingPointTolerance)
            {
                return;
            }

            // One tick per interval across the span, for example a span of 270 and an interval of
            // 5 give 54 ticks.
            int ticks = (int)Math.Floor(Math.Abs(EndAngle - StartAngle) / TickInterval);
            // Spaces tick start times so the last tick's window, TickVelocity long, starts before
            // TotalMilliseconds; for example 10000 total, 1000 velocity and 54 ticks give about
            // 167 ms. With zero ticks this divides by zero, but the loop then never runs.
            double interval = (TotalMilliseconds - TickVelocity) / ticks;

            PathFigureCollection figures = new PathFigureCollection();
            PathGeometry path;

            for (int i = 0; i < ticks; i++)
            {
                // Tick i becomes visible once ElapsedMilliseconds reaches i times interval. With
                // about 167 ms, tick 3 appears at roughly 500 ms, and tick 0 appears at any
                // positive elapsed time.
                double startMilliseconds = i * interval;

                // Ticks whose window has not started yet stay hidden; every other tick is drawn
                // whole.
                if (ElapsedMilliseconds < startMilliseconds)
                {
                    continue;
                }

                figures.Add(CreateTickFigure(i, InnerRadius, OuterRadius));
            }

            // Every visible tick becomes a figure of one geometry, so a single draw call paints
            // the whole set.
            path = new PathGeometry(figures);

            drawingContext.DrawGeometry(Foreground, new Pen(Foreground, 1), path);
        }
        private PathFigure CreateTickFigure(int i, double innerRadius, double outerRadius)
        {
            // The leading edge sits at i interval steps from the negated StartAngle, and the
            // trailing edge is half an interval earlier. Each wedge therefore fills half its slot
            // and leaves a gap of the other half. For example, TickInterval 5, StartAngle 135 and
            // i 2 give -125 and -127.5 before conversion.
            double angle = Utilities.ToRadians((TickInterval * i) - StartAngle);
            double nextAngle = Utilities.ToRadians((TickInterval * i) - StartAngle - TickInterval / 2);

            // The centre is RenderTransformOrigin scaled by the explicit Width and Height. For
            // example, an origin of (0.5, 0.5) on a 200 by 200 control gives (100, 100).
            Vector start = new Vector((float)(RenderTransformOrigin.X * Width), (float)(RenderTransformOrigin.Y * Height));
            // The direction (-sin, cos) points straight down at angle zero. As the angle grows it
            // turns through left toward up on screen, where y grows downward.
            Vector end = new Vector((float)-Math.Sin(angle), (float)Math.Cos(angle));
            Vector nextEnd = new Vector((float)-Math.Sin(nextAngle), (float)Math.Cos(nextAngle));

            // p1 and p2 run inner to outer along the leading edge, and p3 and p4 run outer to
            // inner along the trailing edge, so the four points trace the wedge in order.
            Vector p1 = start + (end * (float)innerRadius);
            Vector p2 = start + (end * (float)outerRadius);
            Vector p3 = start + (nextEnd * (float)outerRadius);
            Vector p4 = start + (nextEnd * (float)innerRadius);

            PathFigure figure = new PathFigure();
            figure.StartPoint = new Point(p1.X, p1.Y);
            // These segments are created unstroked, so the pen in OnRender draws no outline and
            // only the fill shows. Segment four returns to p1, so closing the figure adds no
            // further edge.
            LineSegment one = new LineSegment(new Point(p2.X, p2.Y), false);
            LineSegment two = new LineSegment(new Point(p3.X, p3.Y), false);
            LineSegment three = new LineSegment(new Point(p4.X, p4.Y), false);
            LineSegment four = new LineSegment(new Point(p1.X, p1.Y), false);
            figure.Segments.Add(one);
            figure.Segments.Add(two);
            figure.Segments.Add(three);
            figure.Segments.Add(four);
            figure.IsClosed = true;
            figure.IsFilled = true;

            return figure;
        }
    }
}
