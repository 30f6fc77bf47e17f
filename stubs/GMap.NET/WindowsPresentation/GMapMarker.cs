// Stand-in for GMap.NET (GMap.NET.WindowsPresentation): a minimal replacement, not the real library.

using System.Windows;
using System.Windows.Controls;

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// A WPF element shown on a <see cref="GMapControl"/> at a geographic position.
    /// </summary>
    public class GMapMarker
    {
        private PointLatLng position;
        private UIElement shape;
        private int zIndex;
        private Point offset;

        public GMapMarker(PointLatLng pos)
        {
            position = pos;
        }

        /// <summary>
        /// The map showing this marker, or null.
        /// </summary>
        internal GMapControl Map { get; set; }

        /// <summary>
        /// Geographic position; setting it moves the shape.
        /// </summary>
        public PointLatLng Position
        {
            get { return position; }
            set
            {
                position = value;
                Map?.PlaceMarker(this);
            }
        }

        /// <summary>
        /// The element drawn for this marker; may be null.
        /// </summary>
        public UIElement Shape
        {
            get { return shape; }
            set
            {
                if (shape == value)
                {
                    return;
                }
                UIElement old = shape;
                shape = value;
                if (shape != null)
                {
                    Panel.SetZIndex(shape, zIndex);
                }
                Map?.ReplaceShape(this, old);
            }
        }

        /// <summary>
        /// Stacking order of the shape on the map.
        /// </summary>
        public int ZIndex
        {
            get { return zIndex; }
            set
            {
                zIndex = value;
                if (shape != null)
                {
                    Panel.SetZIndex(shape, value);
                }
            }
        }

        /// <summary>
        /// Pixel offset of the shape's top-left corner from the projected position.
        /// </summary>
        public Point Offset
        {
            get { return offset; }
            set
            {
                offset = value;
                Map?.PlaceMarker(this);
            }
        }
    }
}
