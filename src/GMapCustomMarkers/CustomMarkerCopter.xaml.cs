/*
 * A WPF control drawn as a map marker shows a title label and a rotatable shape, and can recolor
 * that shape and a separate heading polygon by color name. The constructor stores the owning
 * window and the marker and hooks the Loaded, Unloaded and SizeChanged handlers. Unloaded removes
 * those handlers and clears the marker's Shape. Dragging runs in three steps: button down captures
 * the mouse, each move while captured converts the pointer's MainMap position to latitude and
 * longitude and sets the marker's Position, and button up releases the capture. Hovering raises
 * the marker's ZIndex and leaving lowers it again.
 */
using GMap.NET.WindowsPresentation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PelveNex.GMapCustomMarkers
{
    /// <summary>
    /// Interaction logic for CustomMarkerCopter.xaml
    /// </summary>
    public partial class CustomMarkerCopter : UserControl
    {
        /// <summary>
        /// The marker that shows this control; dragging moves its Position and hovering shifts its
        /// ZIndex.
        /// </summary>
        GMapMarker Marker;

        /// <summary>
        /// Supplies MainMap, which turns pointer coordinates into map coordinates while dragging.
        /// </summary>
        MainWindow MainWindow;
        public CustomMarkerCopter(MainWindow window, GMapMarker marker, string title, string sColor)
        {
            InitializeComponent();

            this.MainWindow = window;

            Marker = marker;

            this.Unloaded += MarkerControl_Unloaded;
            this.Loaded += CustomMarkerCopter_Loaded;

            this.SizeChanged += CustomMarkerCopter_SizeChanged;
            lbl.Content = title;
        }

        private void CustomMarkerCopter_Loaded(object sender, RoutedEventArgs e)
        {
        }

        void MarkerControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the three handlers added in the constructor, then clears Marker.Shape so the
            // marker no longer points at this control.
            this.Unloaded -= MarkerControl_Unloaded;
            this.Loaded -= CustomMarkerCopter_Loaded;

            this.SizeChanged -= CustomMarkerCopter_SizeChanged;

            Marker.Shape = null;
        }

        /// <summary>
        /// Reads and writes the Angle of the Rotate1 element directly, with no clamping or
        /// normalising of the value.
        /// </summary>
        public double rotate
        {
            get
            {
                return Rotate1.Angle;
            }
            set
            {
                Rotate1.Angle = value;
            }
        }
        public void setText(String s)
        {
            lbl.Content = s;
        }
        public void setCopterColor(String sColor)
        {
            // Each case sets one new brush on all fourteen shapes, so the arcs, polygons and motor
            // hubs always share a color. Names match exactly and are case-sensitive: "blue" gives
            // Cyan, "pink" gives Magenta, and "Blue", null or any other string falls to the
            // default red.
            switch (sColor)
            {
                case "red":
                    StrokeArc1.Stroke =StrokeArc2.Stroke= StrokeArc3.Stroke= StrokeArc4.Stroke= StrokeArc5.Stroke= StrokeArc6.Stroke=StrokeArc7.Stroke= StrokeArc8.Stroke=FillPolygon1.Fill=FillPolygon2.Fill=MotorHub1.Fill=MotorHub2.Fill=MotorHub3.Fill=MotorHub4.Fill= new SolidColorBrush(Colors.Red) ;
                    break;
                case "green":
                    StrokeArc1.Stroke = StrokeArc2.Stroke = StrokeArc3.Stroke = StrokeArc4.Stroke = StrokeArc5.Stroke = StrokeArc6.Stroke = StrokeArc7.Stroke = StrokeArc8.Stroke = FillPolygon1.Fill = FillPolygon2.Fill = MotorHub1.Fill = MotorHub2.Fill = MotorHub3.Fill = MotorHub4.Fill = new SolidColorBrush(Colors.SpringGreen);
                    break;
                case "blue":
                    StrokeArc1.Stroke = StrokeArc2.Stroke = StrokeArc3.Stroke = StrokeArc4.Stroke = StrokeArc5.Stroke = StrokeArc6.Stroke = StrokeArc7.Stroke = StrokeArc8.Stroke = FillPolygon1.Fill = FillPolygon2.Fill = MotorHub1.Fill = MotorHub2.Fill = MotorHub3.Fill = MotorHub4.Fill = new SolidColorBrush(Colors.Cyan);
                    break;
                case "yellow":
                    StrokeArc1.Stroke = StrokeArc2.Stroke = StrokeArc3.Stroke = StrokeArc4.Stroke = StrokeArc5.Stroke = StrokeArc6.Stroke = StrokeArc7.Stroke = StrokeArc8.Stroke =FillPolygon1.Fill = FillPolygon2.Fill = MotorHub1.Fill = MotorHub2.Fill = MotorHub3.Fill = MotorHub4.Fill = new SolidColorBrush(Colors.Yellow);
                    break;
                case "pink":
                    StrokeArc1.Stroke = StrokeArc2.Stroke = StrokeArc3.Stroke = StrokeArc4.Stroke = StrokeArc5.Stroke = StrokeArc6.Stroke = StrokeArc7.Stroke = StrokeArc8.Stroke = FillPolygon1.Fill = FillPolygon2.Fill = MotorHub1.Fill = MotorHub2.Fill = MotorHub3.Fill = MotorHub4.Fill = new SolidColorBrush(Colors.Magenta);
                    break;
                default:
                    StrokeArc1.Stroke = StrokeArc2.Stroke = StrokeArc3.Stroke = StrokeArc4.Stroke = StrokeArc5.Stroke = StrokeArc6.Stroke = StrokeArc7.Stroke = StrokeArc8.Stroke = FillPolygon1.Fill = FillPolygon2.Fill = MotorHub1.Fill = MotorHub2.Fill = MotorHub3.Fill= MotorHub4.Fill = new SolidColorBrush(Colors.Red);
                    break;

            }
        }
        public void setHeadingColor(String sColor)
        {
            // Uses the same name-to-color mapping as setCopterColor, but only for HeadingPolygon,
            // so the heading can differ from the body color.
            switch (sColor)
            {
                case "red":
                    HeadingPolygon.Fill = new SolidColorBrush(Colors.Red);
                    break;
                case "green":
                    HeadingPolygon.Fill = new SolidColorBrush(Colors.SpringGreen);
                    break;
                case "blue":
                    HeadingPolygon.Fill = new SolidColorBrush(Colors.Cyan);
                    break;
                case "yellow":
                    HeadingPolygon.Fill = new SolidColorBrush(Colors.Yellow);
                    break;
                case "pink":
                    HeadingPolygon.Fill = new SolidColorBrush(Colors.Magenta);
                    break;
                default:
                    HeadingPolygon.Fill = new SolidColorBrush(Colors.Red);
                    break;
            }
        }

        void CustomMarkerCopter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void CustomMarkerCopter_MouseMove(object sender, MouseEventArgs e)
        {
            // Both conditions are needed: a press alone does not move the marker unless this
            // control holds capture from its own button-down.
            if (e.LeftButton == MouseButtonState.Pressed && this.IsMouseCaptured)
            {
                // The position is taken relative to MainMap, not this control, and each coordinate
                // is truncated to an int before conversion, so a point at (120.7, 45.2) converts
                // as (120, 45).
                var p = e.GetPosition(this.MainWindow.MainMap);
                Marker.Position = this.MainWindow.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);
            }
        }

        private void CustomMarkerCopter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing keeps MouseMove events coming to this control when a fast drag takes the
            // pointer outside its bounds.
            if (!this.IsMouseCaptured)
            {
                Mouse.Capture(this);
            }
        }

        private void CustomMarkerCopter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                Mouse.Capture(null);
            }
        }

        private void MarkerControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Undoes the +10000 from MouseEnter, so a matching enter and leave restore the
            // original value: a ZIndex of 5 goes to 10005 and back to 5.
            Marker.ZIndex -= 10000;
        }

        private void MarkerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            Marker.ZIndex += 10000;
        }
    }
}
