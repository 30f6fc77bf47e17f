/*
 * A map marker control that keeps the owning window, its map marker and a type number, with an
 * Unloaded handler that sets the marker's Shape to null. Unlike CustomMarkerWP, changing WPType
 * here only stores the value and changes no visuals.
 */
using System.Windows;
using System.Windows.Controls;


namespace PelveNex.GMapCustomMarkers
{
    /// <summary>
    /// Interaction logic for CustomMarkerWPActive.xaml
    /// </summary>
    
    public partial class CustomMarkerWPActive : UserControl
    {
        private GMap.NET.WindowsPresentation.GMapMarker Marker;
        private MainWindow MainWindow;
        private int _type = 0;

        public CustomMarkerWPActive(MainWindow window, GMap.NET.WindowsPresentation.GMapMarker marker, string title, int type)
        {
            InitializeComponent();
            MainWindow = window;
            Marker = marker;
            _type = type;
        }

        void CustomMarkerWPActive_Unloaded(object sender, RoutedEventArgs e)
        {
            Marker.Shape = null;
        }
        public int WPType 
        { 
            get { return _type; }
            set 
            { 
                _type = value;
            }
        }         
    }
}
