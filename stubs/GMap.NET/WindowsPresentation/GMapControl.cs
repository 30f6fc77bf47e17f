// Stand-in for GMap.NET (GMap.NET.WindowsPresentation): a minimal replacement, not the real library.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GMap.NET.MapProviders;

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// Handler for <see cref="GMapControl.OnMapZoomChanged"/>.
    /// </summary>
    public delegate void MapZoomChanged();

    /// <summary>
    /// A map without tiles that places marker shapes by Mercator projection around its centre.
    /// </summary>
    public class GMapControl : Canvas
    {
        private readonly MercatorProjection projection = GMapProviders.EmptyProvider.Projection;
        private readonly List<GMapMarker> shown = new List<GMapMarker>();
        private PointLatLng position;
        private int zoom;
        private bool dragging;
        private Point dragStart;
        private GPoint dragCentre;

        /// <summary>
        /// This stub has no MapProvider and draws no tiles: the background stays transparent and
        /// only marker shapes appear, whereas GMap.NET's control loads and draws map tiles from its
        /// MapProvider.
        /// </summary>
        public GMapControl()
        {
            ClipToBounds = true;
            Background = Brushes.Transparent;
            Markers = new ObservableCollection<GMapMarker>();
            Markers.CollectionChanged += OnMarkersChanged;
        }

        /// <summary>
        /// Raised when <see cref="Zoom"/> changes.
        /// </summary>
        public event MapZoomChanged OnMapZoomChanged;

        /// <summary>
        /// Markers shown on the map.
        /// </summary>
        public ObservableCollection<GMapMarker> Markers { get; }

        /// <summary>
        /// Whether dragging the background with the left mouse button pans the map.
        /// </summary>
        public bool CanDragMap { get; set; } = true;

        /// <summary>
        /// Geographic position of the map centre.
        /// </summary>
        public PointLatLng Position
        {
            get { return position; }
            set
            {
                position = value;
                PlaceMarkers();
            }
        }

        /// <summary>
        /// Zoom level; the world is 256 * 2^Zoom pixels wide.
        /// </summary>
        public int Zoom
        {
            get { return zoom; }
            // Zoom is an int here, and any value is accepted without a range check, whereas
            // GMap.NET's WPF control has a double Zoom that is kept between MinZoom and MaxZoom.
            set
            {
                if (zoom == value)
                {
                    return;
                }
                zoom = value;
                PlaceMarkers();
                OnMapZoomChanged?.Invoke();
            }
        }

        /// <summary>
        /// The area the control currently shows.
        /// </summary>
        public RectLatLng ViewArea
        {
            get
            {
                PointLatLng topLeft = FromLocalToLatLng(0, 0);
                PointLatLng bottomRight = FromLocalToLatLng((int)ActualWidth, (int)ActualHeight);
                return new RectLatLng(topLeft.Lat, topLeft.Lng,
                    bottomRight.Lng - topLeft.Lng, topLeft.Lat - bottomRight.Lat);
            }
        }

        /// <summary>
        /// Converts control-local pixels to a geographic position at the current zoom.
        /// </summary>
        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            GPoint centre = projection.FromLatLngToPixel(position, zoom);
            long gx = (long)Math.Round(centre.X + x - ActualWidth / 2);
            long gy = (long)Math.Round(centre.Y + y - ActualHeight / 2);
            return projection.FromPixelToLatLng(gx, gy, zoom);
        }

        /// <summary>
        /// Moves the marker's shape to its projected position.
        /// </summary>
        internal void PlaceMarker(GMapMarker marker)
        {
            if (marker.Shape == null)
            {
                return;
            }
            GPoint centre = projection.FromLatLngToPixel(position, zoom);
            GPoint p = projection.FromLatLngToPixel(marker.Position, zoom);
            SetLeft(marker.Shape, p.X - centre.X + ActualWidth / 2 + marker.Offset.X);
            SetTop(marker.Shape, p.Y - centre.Y + ActualHeight / 2 + marker.Offset.Y);
        }

        /// <summary>
        /// Shows the marker's new shape in place of the old one.
        /// </summary>
        internal void ReplaceShape(GMapMarker marker, UIElement old)
        {
            if (old != null)
            {
                Children.Remove(old);
            }
            if (marker.Shape != null)
            {
                Children.Add(marker.Shape);
                PlaceMarker(marker);
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            PlaceMarkers();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (CanDragMap && e.OriginalSource == this && CaptureMouse())
            {
                dragging = true;
                dragStart = e.GetPosition(this);
                dragCentre = projection.FromLatLngToPixel(position, zoom);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging && CanDragMap)
            {
                Vector moved = e.GetPosition(this) - dragStart;
                Position = projection.FromPixelToLatLng(dragCentre.X - (long)Math.Round(moved.X),
                    dragCentre.Y - (long)Math.Round(moved.Y), zoom);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (dragging)
            {
                ReleaseMouseCapture();
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            dragging = false;
        }

        private void PlaceMarkers()
        {
            foreach (GMapMarker marker in shown)
            {
                PlaceMarker(marker);
            }
        }

        private void OnMarkersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (GMapMarker marker in shown.ToArray())
            {
                if (!Markers.Contains(marker))
                {
                    shown.Remove(marker);
                    marker.Map = null;
                    if (marker.Shape != null)
                    {
                        Children.Remove(marker.Shape);
                    }
                }
            }
            foreach (GMapMarker marker in Markers)
            {
                if (marker.Map != this)
                {
                    shown.Add(marker);
                    marker.Map = this;
                    ReplaceShape(marker, null);
                }
            }
        }
    }
}
