// Stand-in for Microsoft.Expression.Drawing: a minimal replacement, not the real library.

using System;
using System.Windows;
using System.Windows.Shapes;

namespace Microsoft.Expression.Drawing.Core
{
    /// <summary>
    /// Geometry helpers shared by the shapes.
    /// </summary>
    public static class GeometryHelper
    {
        /// <summary>
        /// The rectangle a shape is drawn in: its Width/Height (or rendered size when unset),
        /// inset by half the stroke thickness.
        /// </summary>
        public static Rect GetInnerBounds(Shape shape)
        {
            double width = double.IsNaN(shape.Width) ? shape.ActualWidth : shape.Width;
            double height = double.IsNaN(shape.Height) ? shape.ActualHeight : shape.Height;
            double inset = shape.Stroke == null ? 0 : shape.StrokeThickness / 2;
            return new Rect(inset, inset, Math.Max(width - 2 * inset, 0), Math.Max(height - 2 * inset, 0));
        }

        /// <summary>
        /// The point on the ellipse inscribed in bounds at the given angle
        /// (degrees, 0 = up, clockwise).
        /// </summary>
        public static Point GetEllipsePoint(Rect bounds, double angle)
        {
            double radians = angle * Math.PI / 180.0;
            double x = bounds.Left + bounds.Width / 2 * (1 + Math.Sin(radians));
            double y = bounds.Top + bounds.Height / 2 * (1 - Math.Cos(radians));
            return new Point(x, y);
        }
    }
}
