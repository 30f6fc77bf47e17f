/*
 * Makes a control that holds the owning window, its GMapMarker and a type value; unlike
 * CustomMarker it attaches no pointer handlers, and WPType only stores the value without changing
 * any visuals.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GMap.NET.WindowsPresentation;

namespace PelveNex.GMapCustomMarkers
{
    public partial class CustomMarkerWPSelected : UserControl
    {
		private GMapMarker Marker;
		private MainWindow MainWindow;
		private int _type;

		public CustomMarkerWPSelected(MainWindow window, GMapMarker marker, String title, int type)
        {
            InitializeComponent();
            MainWindow = window;
			Marker = marker;
			_type = type;
		}

		private void CustomMarkerWPActive_Unloaded(object sender, RoutedEventArgs e)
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
