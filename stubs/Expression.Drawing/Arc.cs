// Stand-in for Microsoft.Expression.Drawing: a minimal replacement, not the real library.

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Drawing.Core;

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// An arc of the ellipse inscribed in the element; a band of ArcThickness pixels when that is above 0.
    /// </summary>
    public class Arc : Shape
    {
        private const FrameworkPropertyMetadataOptions Affects = FrameworkPropertyMetadataOptions.AffectsMeasure
            | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender;

        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            nameof(StartAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, Affects));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            nameof(EndAngle), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90.0, Affects));

        /// <summary>
        /// The thickness is always in pixels here, since this stub has no ArcThicknessUnit
        /// property, whereas the library's Arc also lets ArcThickness be given as a percent of the
        /// radius.
        /// </summary>
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            nameof(ArcThickness), typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, Affects));

        /// <summary>Start angle in degrees, 0 = up, clockwise.</summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>End angle in degrees, 0 = up, clockwise.</summary>
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        /// <summary>Width of the band in pixels; 0 draws a plain arc line.</summary>
        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Rect outer = GeometryHelper.GetInnerBounds(this);
                double thickness = Math.Max(ArcThickness, 0);
                Rect inner = outer;
                inner.Inflate(-Math.Min(thickness, outer.Width / 2), -Math.Min(thickness, outer.Height / 2));
                double sweep = EndAngle - StartAngle;
                Geometry geometry;
                if (Math.Abs(sweep) >= 360)
                {
                    geometry = thickness > 0
                        ? new GeometryGroup { FillRule = FillRule.EvenOdd, Children = { new EllipseGeometry(outer), new EllipseGeometry(inner) } }
                        : (Geometry)new EllipseGeometry(outer);
                }
                else
                {
                    PathFigure figure = new PathFigure { StartPoint = GeometryHelper.GetEllipsePoint(outer, StartAngle) };
                    figure.Segments.Add(ArcTo(outer, EndAngle, sweep));
                    if (thickness > 0)
                    {
                        figure.Segments.Add(new LineSegment(GeometryHelper.GetEllipsePoint(inner, EndAngle), true));
                        figure.Segments.Add(ArcTo(inner, StartAngle, -sweep));
                        figure.IsClosed = true;
                    }
                    else
                    {
                        figure.IsFilled = false;
                    }
                    geometry = new PathGeometry(new[] { figure });
                }
                geometry.Freeze();
                return geometry;
            }
        }

        private static ArcSegment ArcTo(Rect bounds, double angle, double sweep)
        {
            return new ArcSegment(GeometryHelper.GetEllipsePoint(bounds, angle),
                new Size(bounds.Width / 2, bounds.Height / 2), 0, Math.Abs(sweep) > 180,
                sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true);
        }
    }
}
