// Stand-in for Microsoft.Expression.Drawing: a minimal replacement, not the real library.

using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Drawing.Core;

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// A regular polygon inscribed in the element, first corner at the top; a star when InnerRadius is below 1.
    /// </summary>
    public class RegularPolygon : Shape
    {
        private const FrameworkPropertyMetadataOptions Affects = FrameworkPropertyMetadataOptions.AffectsMeasure
            | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender;

        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(
            nameof(PointCount), typeof(int), typeof(RegularPolygon), new FrameworkPropertyMetadata(5, Affects));

        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register(
            nameof(InnerRadius), typeof(double), typeof(RegularPolygon), new FrameworkPropertyMetadata(1.0, Affects));

        /// <summary>Number of corners.</summary>
        public int PointCount
        {
            get { return (int)GetValue(PointCountProperty); }
            set { SetValue(PointCountProperty, value); }
        }

        /// <summary>Radius of the inner corners relative to the outer ones; 1 gives a plain polygon.</summary>
        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                int count = PointCount;
                if (count < 3)
                {
                    return Geometry.Empty;
                }
                Rect outer = GeometryHelper.GetInnerBounds(this);
                Rect inner = new Rect(
                    outer.Left + outer.Width * (1 - InnerRadius) / 2,
                    outer.Top + outer.Height * (1 - InnerRadius) / 2,
                    outer.Width * InnerRadius,
                    outer.Height * InnerRadius);
                double step = 360.0 / count;
                PathFigure figure = new PathFigure { StartPoint = GeometryHelper.GetEllipsePoint(outer, 0), IsClosed = true };
                for (int i = 0; i < count; i++)
                {
                    if (InnerRadius < 1)
                    {
                        figure.Segments.Add(new LineSegment(GeometryHelper.GetEllipsePoint(inner, (i + 0.5) * step), true));
                    }
                    if (i + 1 < count)
                    {
                        figure.Segments.Add(new LineSegment(GeometryHelper.GetEllipsePoint(outer, (i + 1) * step), true));
                    }
                }
                PathGeometry geometry = new PathGeometry(new[] { figure });
                geometry.Freeze();
                return geometry;
            }
        }
    }
}
