/*
 * Makes a map marker control that shows a title and an optional ring, and lets mouse or stylus
 * drag its GMapMarker across MainWindow.MainMap. A press captures the pointer and raises
 * mouseCaptured(true). Each move while captured turns the pointer's map-relative pixel position
 * into a latitude/longitude, writes it to Marker.Position and raises positionChanged. Release
 * frees the capture, raises newPosition once, then mouseCaptured(false). Hovering lifts the
 * marker's ZIndex and leaving lowers it by the same amount; the Unloaded handler detaches the
 * constructor's handlers and clears Marker.Shape.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GMap.NET.WindowsPresentation;

namespace PelveNex.GMapCustomMarkers
{
    public partial class CustomMarker : UserControl
    {
		/// <summary>
		/// The map marker this control is drawn for; dragging writes its Position and hovering
		/// changes its ZIndex.
		/// </summary>
		private GMapMarker Marker;
		/// <summary>
		/// Supplies MainMap, which both drag handlers use for pointer coordinates and the
		/// pixel-to-lat/lng conversion.
		/// </summary>
		private MainWindow MainWindow;
		private int _type;

		/// <summary>
		/// Raised on every captured move, after Marker.Position has been updated, so handlers can
		/// read the new position.
		/// </summary>
		public delegate void positionChangedEventHandler(CustomMarker wp);
		public event positionChangedEventHandler positionChanged;

		/// <summary>
		/// Raised once per drag, on release, after the capture is freed.
		/// </summary>
		public delegate void newPositionEventHandler(CustomMarker wp);
		public event newPositionEventHandler newPosition;

		/// <summary>
		/// Raised with true when a press captures the pointer and false when the release frees it.
		/// </summary>
		public delegate void mouseCapturedEventHandler(bool isCaptured);
		public event mouseCapturedEventHandler mouseCaptured;

		public CustomMarker(MainWindow window, GMapMarker marker, String title, int type)
        {
            InitializeComponent();
            MainWindow = window;
			Marker = marker;
			_type = type;

			Loaded += new RoutedEventHandler(CustomMarker_Loaded);
			SizeChanged += new SizeChangedEventHandler(CustomMarker_SizeChanged);
			MouseEnter += new MouseEventHandler(MarkerControl_MouseEnter);
			MouseLeave += new MouseEventHandler(MarkerControl_MouseLeave);
			MouseMove += new MouseEventHandler(CustomMarker_MouseMove);
			MouseLeftButtonUp += new MouseButtonEventHandler(CustomMarkerWP_MouseLeftButtonUp);
			MouseLeftButtonDown += new MouseButtonEventHandler(CustomMarker_MouseLeftButtonDown);
			this.StylusEnter += new StylusEventHandler(CustomMarker_StylusEnter);
			this.StylusLeave += new StylusEventHandler(CustomMarker_StylusLeave);
			this.StylusDown += new StylusDownEventHandler(CustomMarker_StylusDown);
			this.StylusMove += new StylusEventHandler(CustomMarker_StylusMove);
			this.StylusUp += new StylusEventHandler(CustomMarker_StylusUp);

			text.Text = title;
			// Applies the initial type; apart from here, only the Type setter calls setType.
			setType();
        }

		private void CustomMarker_StylusUp(object sender, StylusEventArgs e)
		{
			if (this.IsStylusCaptured)
			{
				Stylus.Capture(null);
				newPosition(this);
				mouseCaptured(false);
			}
		}

		private void CustomMarker_StylusMove(object sender, StylusEventArgs e)
		{
			if (this.IsStylusCaptured)
			{
				Point p = e.GetPosition(this.MainWindow.MainMap);
				// The cast truncates the pixel coordinates, e.g. (120.7, 45.2) becomes (120, 45),
				// before they are converted to latitude/longitude.
				Marker.Position = this.MainWindow.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);
				if (positionChanged != null)
				{
					positionChanged(this);
				}
			}
		}

		private void CustomMarker_StylusDown(object sender, StylusDownEventArgs e)
		{
			if (!this.IsStylusCaptured)
			{
				Stylus.Capture(this);
				mouseCaptured(true);
			}
		}

		private void CustomMarker_StylusLeave(object sender, StylusEventArgs e)
		{
			// Paired with StylusEnter's +10000, so the marker returns to its earlier ZIndex, e.g.
			// 5 becomes 10005 while hovered and 5 again after.
			Marker.ZIndex -= 10000;
		}
		
		private void CustomMarker_StylusEnter(object sender, StylusEventArgs e)
		{
			Marker.ZIndex += 10000;
		}

		private void setType()
		{
			// Only type 4 shows the extra ring; any other type hides it again.
			if (_type == 4)
			{
				ellipse.Visibility = System.Windows.Visibility.Visible;
			}		 
			else
			{
				ellipse.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		private void CustomMarker_Loaded(object sender, RoutedEventArgs e)
		{
			
		}

		private void CustomMarker_Unloaded(object sender, RoutedEventArgs e)
		{
			// Uses the same methods as the constructor, so each -= removes the matching
			// subscription.
			SizeChanged -= new SizeChangedEventHandler(CustomMarker_SizeChanged);
			MouseEnter -= new MouseEventHandler(MarkerControl_MouseEnter);
			MouseLeave -= new MouseEventHandler(MarkerControl_MouseLeave);
			MouseMove -= new MouseEventHandler(CustomMarker_MouseMove);
			MouseLeftButtonUp -= new MouseButtonEventHandler(CustomMarkerWP_MouseLeftButtonUp);
			MouseLeftButtonDown -= new MouseButtonEventHandler(CustomMarker_MouseLeftButtonDown);
			this.StylusEnter -= new StylusEventHandler(CustomMarker_StylusEnter);
			this.StylusLeave -= new StylusEventHandler(CustomMarker_StylusLeave);
			this.StylusDown -= new StylusDownEventHandler(CustomMarker_StylusDown);
			this.StylusMove -= new StylusEventHandler(CustomMarker_StylusMove);
			this.StylusUp -= new StylusEventHandler(CustomMarker_StylusUp);

			// Clears the marker's shape so it no longer displays this control.
			Marker.Shape = null;
		}

		public String Text
		{
			get
			{
				return text.Text;
			}
			set
			{
				text.Text = value;
			}
		}

		public int Type
		{
			get { return _type; }
			set 
			{ 
				_type = value;
				// Reapplies ring visibility so a later type change takes effect at once.
				setType();
			}
		}

		/// <summary>
		/// Colours the ring's stroke by the colour names that CustomMarkerWP knows.
		/// </summary>
		public void setColor(string sColor)
		{
			// Names must match exactly, including case; any other string leaves the current stroke
			// unchanged.
			switch (sColor)
			{
				case "red":
					ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 58, 0));
					break;
				case "green":
					ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
					break;
				case "yellow":
					ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0));
					break;
				case "blue":
					ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 255, 255));
					break;
				case "pink":
					ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 255));
					break;
			}
		}

        private void CustomMarker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
          
        }
          
        private void CustomMarker_MouseMove(object sender, MouseEventArgs e)
        {
            // Both checks are needed: holding the button without capture, such as a drag that
            // began elsewhere, must not move the marker.
            if (e.LeftButton == MouseButtonState.Pressed && IsMouseCaptured)
            {               
                // if it's being dragged
                Point p = e.GetPosition(MainWindow.MainMap);
                Marker.Position = MainWindow.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);
                if (positionChanged != null)
                {
                    positionChanged(this);
                }
            }
        }

        private void CustomMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsMouseCaptured)
            {
                // Capture keeps MouseMove and MouseLeftButtonUp coming to this control even when a
                // fast drag runs the pointer off it.
                Mouse.Capture(this);
                mouseCaptured(true);
            }
        }

		private void CustomMarkerWP_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (IsMouseCaptured)
            {
                // Capture is released before newPosition, so handlers see the drag as finished.
                Mouse.Capture(null);
                newPosition(this);
				mouseCaptured(false);
            }
        }

        private void MarkerControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Marker.ZIndex -= 10000;
            this.Cursor = Cursors.Arrow;
        }

        private void MarkerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Lifts the marker above others while hovered and shows a move cursor; MouseLeave
            // undoes both.
            Marker.ZIndex += 10000;
            this.Cursor = Cursors.ScrollAll;
        }
	}
}
