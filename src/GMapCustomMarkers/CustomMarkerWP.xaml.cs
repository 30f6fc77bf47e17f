/*
 * A draggable map marker control that shows a title and one of three shapes, and lets the user
 * move its map marker with the mouse or a stylus. A press captures the pointer and raises
 * mouseCaptured(true). Each move while captured converts the pointer position on the main map to
 * latitude and longitude, writes it to the marker and raises positionChanged. Release frees the
 * capture and raises newPosition, then mouseCaptured(false). Hovering raises the marker's z-order
 * and leaving lowers it; WPType picks the visible shape and setColor paints the stroke and
 * gradient fill of all three shapes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelveNex.GMapCustomMarkers
{
    /// <summary>
    /// Interaction logic for CustomMarkerWP.xaml
    /// </summary>
    
    public partial class CustomMarkerWP : UserControl
    {
        /// <summary>
        /// Raised on every captured drag move after the marker position has been updated; it is
        /// checked for null before use.
        /// </summary>
        public delegate void positionChangedEventHandler(CustomMarkerWP wp);
        public event positionChangedEventHandler positionChanged;

        /// <summary>
        /// Raised once when a drag ends, with the final position already on the marker; it is
        /// invoked without a null check, so a handler must be attached before any drag is released.
        /// </summary>
        public delegate void newPositionEventHandler(CustomMarkerWP wp);
        public event newPositionEventHandler newPosition;
        
        /// <summary>
        /// Receives true when a press captures the pointer and false when release frees it; like
        /// newPosition it is invoked unchecked, so it needs a subscriber before the first press.
        /// </summary>
        public delegate void mouseCapturedEventHandler(bool isCaptured);
        public event mouseCapturedEventHandler mouseCaptured;

        /// <summary>
        /// The map marker this control represents; drags write its Position and hovering changes
        /// its ZIndex.
        /// </summary>
        private GMap.NET.WindowsPresentation.GMapMarker Marker;
        private MainWindow MainWindow;
        /// <summary>
        /// Shape selector read by setType: 0 ellipse, 1 or 2 rectangle, 3 landing group.
        /// </summary>
        private int _type = 0;

        /// <summary>
        /// Stores the window whose MainMap supplies coordinate conversion, the marker to move and
        /// the shape type.
        /// </summary>
        public CustomMarkerWP(MainWindow window, GMap.NET.WindowsPresentation.GMapMarker marker, string title, int type)
        {
            // Must come before the title and setType calls, which use the named elements text,
            // ellipse, rect and gLanding created by the markup.
            InitializeComponent();
            MainWindow = window;
            Marker = marker;
            _type = type;

            Loaded += CustomMarkerWP_Loaded;
            SizeChanged += CustomMarkerWP_SizeChanged;
            MouseEnter += new MouseEventHandler(MarkerControl_MouseEnter);
            MouseLeave += new MouseEventHandler(MarkerControl_MouseLeave);
            MouseMove += new MouseEventHandler(CustomMarkerWP_MouseMove);
            MouseLeftButtonUp += new MouseButtonEventHandler(CustomMarkerWP_MouseLeftButtonUp);
            MouseLeftButtonDown += new MouseButtonEventHandler(CustomMarkerWP_MouseLeftButtonDown);
            StylusEnter += new StylusEventHandler(CustomMarkerWP_StylusEnter);
            StylusLeave += new StylusEventHandler(CustomMarkerWP_StylusLeave);
            StylusDown += new StylusDownEventHandler(CustomMarkerWP_StylusDown);
            StylusMove += new StylusEventHandler(CustomMarkerWP_StylusMove);
            StylusUp += new StylusEventHandler(CustomMarkerWP_StylusUp);

            text.Text = title;
            setType();
        }
        void CustomMarkerWP_StylusUp(object sender, StylusEventArgs e)
        {
            if (IsStylusCaptured)
            {
                // Releasing stylus capture ends the drag, so later stylus moves no longer update
                // the position.
                Stylus.Capture(null);

                // newPosition fires before mouseCaptured(false), so the final-position handler
                // runs before the capture-ended notification.
                newPosition.Invoke(this);
                mouseCaptured.Invoke(false);
            }
        }

        void CustomMarkerWP_StylusMove(object sender, StylusEventArgs e)
        {
            if (IsStylusCaptured)
            {
                // The position is taken relative to the main map, not this control, so
                // FromLocalToLatLng receives map-local pixels; the int casts truncate, e.g. 120.8
                // becomes 120.
                var p = e.GetPosition(MainWindow.MainMap);
                Marker.Position = MainWindow.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);

                if (positionChanged != null)
                    positionChanged(this);
            }
        }

        void CustomMarkerWP_StylusDown(object sender, StylusDownEventArgs e)
        {
            if (!IsStylusCaptured)
            {
                // Capture sends later stylus moves and the up event to this control even outside
                // its bounds; the surrounding check avoids a second mouseCaptured(true) for an
                // already captured press.
                Stylus.Capture(this);

                mouseCaptured.Invoke(true);
            }
        }

        void CustomMarkerWP_StylusLeave(object sender, StylusEventArgs e)
        {
            // Undoes the +10000 from StylusEnter; enter and leave must stay paired or the marker's
            // z-order drifts.
            Marker.ZIndex -= 10000;
        }

        void CustomMarkerWP_StylusEnter(object sender, StylusEventArgs e)
        {
            // Raises the marker's z-order by 10000 while the stylus is over it.
            Marker.ZIndex += 10000;
        }
        /// <summary>
        /// Shows exactly one of the three shapes for types 0 to 3; any other value leaves every
        /// visibility as it was. Hidden, unlike Collapsed, keeps the layout space of the hidden
        /// shapes.
        /// </summary>
        void setType()
        {
            if (_type == 0)
            {
                gLanding.Visibility = Visibility.Hidden;
                rect.Visibility = Visibility.Hidden;
                ellipse.Visibility = Visibility.Visible;
            }
            if (_type == 1 || _type == 2)
            {
                gLanding.Visibility = Visibility.Hidden;
                ellipse.Visibility = Visibility.Hidden;
                rect.Visibility = Visibility.Visible;
            }
            if (_type == 3)
            {
                gLanding.Visibility = Visibility.Visible;
                ellipse.Visibility = Visibility.Hidden;
                rect.Visibility = Visibility.Hidden;
            }
        }

        void CustomMarkerWP_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        void CustomMarkerWP_Unloaded(object sender, RoutedEventArgs e)
        {
            SizeChanged -= new System.Windows.SizeChangedEventHandler(CustomMarkerWP_SizeChanged);
            MouseEnter -= new MouseEventHandler(MarkerControl_MouseEnter);
            MouseLeave -= new MouseEventHandler(MarkerControl_MouseLeave);
            MouseMove -= new MouseEventHandler(CustomMarkerWP_MouseMove);
            MouseLeftButtonUp -= new MouseButtonEventHandler(CustomMarkerWP_MouseLeftButtonUp);
            MouseLeftButtonDown -= new MouseButtonEventHandler(CustomMarkerWP_MouseLeftButtonDown);
            StylusEnter -= new StylusEventHandler(CustomMarkerWP_StylusEnter);
            StylusLeave -= new StylusEventHandler(CustomMarkerWP_StylusLeave);
            StylusDown -= new StylusDownEventHandler(CustomMarkerWP_StylusDown);
            StylusMove -= new StylusEventHandler(CustomMarkerWP_StylusMove);
            StylusUp -= new StylusEventHandler(CustomMarkerWP_StylusUp);
            Marker.Shape = null;
        }
        public string WPText
        {            
            get { return text.Text; }
            set { text.Text = value; }
        }
        /// <summary>
        /// Setting the type reruns setType, so the visible shape follows the new value at once.
        /// </summary>
        public int WPType 
        { 
            get { return _type; }
            set 
            { 
                _type = value;
                setType();
            }
        }
        /// <summary>
        /// Sets a solid stroke and a two-stop radial gradient fill on ellipse, rect and landing for
        /// one of five names. An unknown name leaves the strokes unchanged but still fills with the
        /// red gradient set before the switch.
        /// </summary>
        public void setColor(string sColor)
        {
            // One brush instance is assigned to all three shapes, so the fills set here are the
            // same object.
            RadialGradientBrush br = new RadialGradientBrush();            
            GradientStop gs1 = new GradientStop(Color.FromArgb(255, 253, 0, 0), 0);
            GradientStop gs2 = new GradientStop(Color.FromArgb(255, 102, 27, 27), 1);

            switch (sColor)
            {
                case "red":
                    ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 58, 0));
                    rect.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 58, 0));
                    landing.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 58, 0));
                    gs1 = new GradientStop(Color.FromArgb(255, 253, 0, 0), 0);
                    gs2 = new GradientStop(Color.FromArgb(255, 102, 27, 27), 1);
                    break;
                case "green":
                    ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
                    rect.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
                    landing.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
                    gs1 = new GradientStop(Color.FromArgb(255, 0, 253, 80), 0);
                    gs2 = new GradientStop(Color.FromArgb(255, 102, 47, 27), 1);
                    break;
                case "yellow":
                    ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0));
                    rect.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0));
                    landing.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0));
                    gs1 = new GradientStop(Color.FromArgb(255, 253, 253, 0), 0);
                    gs2 = new GradientStop(Color.FromArgb(255, 102, 95, 27), 1);
                    break;
                case "blue":
                    ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 255, 255));
                    rect.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 255, 255));
                    landing.Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 255, 255));
                    gs1 = new GradientStop(Color.FromArgb(255, 0, 219, 253), 0);
                    gs2 = new GradientStop(Color.FromArgb(255, 0, 102, 92), 1);
                    break;
                case "pink":
                    ellipse.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 255));
                    rect.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 255));
                    landing.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 255));
                    gs1 = new GradientStop(Color.FromArgb(255, 253, 0, 207), 0);
                    gs2 = new GradientStop(Color.FromArgb(255, 102, 0, 102), 1);
                    break;
            }
            br.GradientStops.Add(gs1);
            br.GradientStops.Add(gs2);
            ellipse.Fill = br;
            rect.Fill = br;
            landing.Fill = br;                
            
        }

        private void CustomMarkerWP_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Moves only while the left button is down and this control holds capture, so a button
        /// held down from elsewhere does nothing; the conversion matches the stylus path.
        /// </summary>
        void CustomMarkerWP_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && IsMouseCaptured)
            {
                var p = e.GetPosition(MainWindow.MainMap);
                Marker.Position = MainWindow.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);

                if (positionChanged != null)
                    positionChanged(this);
            }
        }

        void CustomMarkerWP_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsMouseCaptured)
            {
                // Mouse capture keeps move and button-up events coming to this control even when
                // the pointer leaves its bounds during a drag.
                Mouse.Capture(this);

                mouseCaptured.Invoke(true);
            }
        }
        void CustomMarkerWP_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                // Capture is released before notifying, so later moves stop updating the position;
                // newPosition then fires before mouseCaptured(false).
                Mouse.Capture(null);

                newPosition.Invoke(this);
                mouseCaptured.Invoke(false);
            }
        }
        void MarkerControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Reverses the +10000 added by MouseEnter.
            Marker.ZIndex -= 10000;
        }

        void MarkerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Raises the z-order by 10000 while hovered so the marker draws over markers with a
            // lower z-order.
            Marker.ZIndex += 10000;
        }
    }
}
