/*
 * Builds the main window of a ground station that talks to a copter over a serial link. It loads
 * the layout and binds its named elements to fields by reflection, then creates the tables behind
 * the waypoint, motor and GPS-track grids, applies the settings fields to the controls and
 * attaches every event handler. Incoming frames are queued to the UI thread for processMessage. A
 * one-second timer renews the data requests, flags a lost connection and appends track points. On
 * closing, the map position, scale sliders, settings and the GPS track are saved before the timer
 * and port are stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO.Ports;
using System.Windows.Resources;
using System.Data;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Microsoft.Expression.Drawing.Core;
using System.Windows.Threading;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using PelveNex.ArtificialHorizon;
using PelveNex.GMapCustomMarkers;
using Touchless.Vision;
using Touchless.Vision.Camera;
using Microsoft.Win32;

namespace PelveNex
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        #region "declarations and classes"
        /// <summary>
        /// create a copter map marker
        /// </summary>
        GMapMarker copter;
        /// <summary>
        /// home map marker
        /// </summary>
        GMapMarker home;

        /// <summary>
        /// point for straight distance calculation current position
        /// </summary>
        PointLatLng start;
        /// <summary>
        /// point for straight distance calculation target
        /// </summary>
        PointLatLng end;
        /// <summary>
        /// target home position
        /// </summary>
        PointLatLng pHome;
        /// <summary>
        /// to show route on map wp
        /// </summary>
        GMapRoute mRouteWP;
        /// <summary>
        /// to visualize the active wp
        /// </summary>
        GMapMarker wpActiveMarker;

        /// <summary> 
        /// Signal animations
        /// </summary>        
        private System.Windows.Media.Animation.Storyboard stbSatFixLostAnim;
        
        /// <summary>
        /// Like the storyboard above, this one is built by _blinkAnim in the constructor and fades
        /// one status element in and out; this one drives tbTopEarthMag.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard stbMagneticFieldAnim;
        
        /// <summary>
        /// Drives rectMotorTempWarn, the one blink target of the six that is a rectangle rather
        /// than a top-bar text box.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard stbBLCTRLTempAnim;
        
        /// <summary>
        /// Drives tbTopRC.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard stbRCLevelAnim;
        
        /// <summary>
        /// Drives tbTopVoltage.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard stbVoltageCritAnim;
        
        /// <summary>
        /// Drives tbTopDistanceHP.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard stbDistanceWarnAnim;

        #endregion

        #region "definitions"

        /// <summary>
        /// A scratch row made from dtGPX but never added to its Rows, so it has the columns Nr,
        /// Lat, Lon, Ele and Time in that order. timer_Elapsed copies it into a new logged row each
        /// second while logging is on.
        /// </summary>
        DataRow gpxRow;
        private BitmapSource _camImageSource;
        private System.Windows.Media.Animation.Storyboard stbCamActiveAnim;
        private bool _bCamAnim = false;
        private Point pWPAdd = new Point(0, 0);
        private CameraFrameSource _frameSource;
        private Point pOffset = new Point(0, 0);
        private Point mouse_pos;
        private int iZoom = 0;
        private Point pWPOffset;
        #endregion

        #region "state"
        /// <summary>
        /// Kinds of log entry; LogMsgTypeColor holds one colour per member, in this order.
        /// </summary>
        public enum LogMsgType { Normal, Warning, Error };
        /// <summary>
        /// Indexed by (int)LogMsgType, so the three colours must stay in the enum's order: Warning
        /// is 1 and picks DarkOrange, Error is 2 and picks Red.
        /// </summary>
        private Color[] LogMsgTypeColor = { Colors.Black, Colors.DarkOrange, Colors.Red };

        /// <summary>
        /// Texts of the NC error codes 1 to 43; index 0 is unused.
        /// </summary>
        static readonly string[] NC_Error = { "", "FC not compatible", "Compass module not compatible",
            "No FC communication", "No compass communication", "No GPS communication", "Bad compass value",
            "RC signal lost", "FC SPI receive error", "No NC communication", "FC pitch gyro", "FC roll gyro",
            "FC yaw gyro", "FC pitch accelerometer", "FC roll accelerometer", "FC vertical accelerometer",
            "Pressure sensor", "FC I2C", "Motor controller missing", "Mixer error", "Carefree error",
            "GPS lost", "Magnet error", "Motor restart", "Motor controller limitation",
            "Waypoint out of range", "No SD card", "SD logging aborted", "Flying range exceeded",
            "Maximum altitude", "No GPS fix", "Compass not calibrated", "Motor controller self test",
            "No external compass", "Compass sensor", "Failsafe position", "Redundancy error",
            "Redundancy test", "GPS update rate", "CAN bus error", "RC 5 V supply", "Power supply",
            "Accelerometer not calibrated", "Parachute" };
        /// <summary>
        /// A web search for "NC error n" and its text, for each code.
        /// </summary>
        static readonly string[] NC_Error_Link = NC_Error.Select((s, n) => n == 0 ? "" :
            "https://duckduckgo.com/?q=" + Uri.EscapeDataString("NC error " + n + " " + s)).ToArray();

        /// <summary>
        /// Fifteen columns, made in the constructor. WaypointGrid shows its DefaultView, so adding
        /// or clearing rows updates the grid directly.
        /// </summary>
        DataTable dtWaypoints;
        /// <summary>
        /// Columns M (int), A (double) and T (int), shown in dgvMotors1.
        /// </summary>
        DataTable dtMotors;
        /// <summary>
        /// Columns Nr, Lat, Lon, Ele and Time, with Time kept as text. timer_Elapsed fills it, and
        /// _saveGPXLog empties it after each successful write.
        /// </summary>
        DataTable dtGPX;
        /// <summary>
        /// The waypoint markers on the map. btnGetWPList_Click removes them from MainMap and clears
        /// this list together with wpOffset and dtWaypoints, so the three start each download in
        /// step.
        /// </summary>
        List<GMapMarker> wpList = new List<GMapMarker>();
        /// <summary>
        /// Row of dtWaypoints for each marker in wpList.
        /// </summary>
        List<int> wpOffset = new List<int>();
        /// <summary>
        /// Null until assigned; comboBoxColor_SelectionChanged tests for null before recolouring
        /// it.
        /// </summary>
        CustomMarker cWPBound;
        /// <summary>
        /// Read in MainWindow_Closing to choose between the full-screen and the normal save flag
        /// for the scale sliders.
        /// </summary>
        WinState winState = new WinState();
        Thickness _camImageMargin;
        object lockObj = new object();
        global::MediaPlayer.MediaPlayer mediaPlayer = new global::MediaPlayer.MediaPlayer();
        /// <summary>
        /// The program's folder, without a trailing separator.
        /// </summary>
        string filePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Folder names under Voice\, one per voice language.
        /// </summary>
        string[] _voiceLanguage;
        /// <summary>
        /// Colour names in the order of the colour combo boxes' items.
        /// </summary>
        string[] _colors = { "red", "green", "blue", "yellow", "pink" };

        Point pTouch1, pTouch2;
        double dDistance;
        int iFirstStylusID = -1;
        bool bFirstAccess = true;

        /// <summary>
        /// All start false. _init is set at the start of the constructor and cleared at its very
        /// end.
        /// </summary>
        bool _init, _bCBInit, bReadContinously, _bConnErr, _bErrorLog, _Simulate, _WPisMouseCaptured, _bAirborne;
        bool _bSatFix, _bFirstSatFix, _bGetWP, _bGetWPCount;
        bool _bAnimDistanceActive, _bAnimRCLevelActive, _bAnimSatFixActive, _bAnimVoltageActive, _bAnimMagneticFieldActive, _bAnimBLCTRLTempActive;
        bool _bVoiceDistanceActive, _bVoiceRCLevelActive, _bVoiceSatFixActive, _bVoiceVoltageActive, _bVoiceMagneticFieldActive, _bVoiceBLCTRLTempActive;
        int _iDistanceJitter, _iRCLevelJitter, _iSatsJitter, _iSatsLast, _iVoltageJitter, _iMagneticFieldJitter, _iBLCTRLTempJitter, _iFirstSatFix;
        int _iCtrlAct, _iLifeCounter, crcError, _iWPCount, _iWPIndex, _wpCount, iOSDPage, iOSDMax;
        /// <summary>
        /// Starts at -1. btnGetWPList_Click puts it back to -1, and _iWPIndex back to 0, before
        /// each new download.
        /// </summary>
        int _wpIndex = -1;
        int _iWPTimeout = 100;
        System.Timers.Timer timer;
        /// <summary>
        /// Advances only on ticks made while bReadContinously is true, because the &amp;&amp; skips
        /// the increment otherwise. The renewal check runs whenever the count reaches a multiple of
        /// 3.
        /// </summary>
        int _iTimerTicks;
        double dWPMaxRange;
        byte OSDSTATUSFLAGS1, OSDSTATUSFLAGS2;

        // Settings: these first-start values are what a new ini file gets.
        bool _debugDataAutorefresh = true, _navCtrlDataAutorefresh = true, _blctrlDataAutorefresh = true, _OSDAutorefresh = true;
        /// <summary>
        /// Stored as bytes, 0 to 255. The timing combo boxes show ten times the value as text, so
        /// the default 50 selects the item "500".
        /// </summary>
        byte debugInterval = 50, navctrlInterval = 50, blctrlInterval = 50, OSDInterval = 50;
        /// <summary>
        /// _LipoCells and _iMotors become combo box indexes by subtracting 3, so the default 4
        /// selects index 1 in both boxes.
        /// </summary>
        int _LipoCells = 4, _iMotors = 4, _iUILanguage, _iVoiceIndex;
        bool _bLiPoAutoDetect = true;
        double _dLipoVMax, _dLipoVMin;
        bool _bFollowCopter, _bAutoHome = true, _bGPXLog;
        /// <summary>
        /// Latitude and longitude joined by ';' in invariant culture. The constructor splits and
        /// parses this text, and MainWindow_Closing writes the current map centre back in the same
        /// form.
        /// </summary>
        string _mapPosition = "48.137;11.575";
        double _dThresholdVoltageWarn = 14.8, _dThresholdVoltageCrit = 14.0, _dThresholdDistanceWarn = 250, _dThresholdDistanceMax = 500;
        int _iThresholdRC = 100, _iThresholdMagField = 15, _iThresholdBLCTRLTempWarn = 80;
        bool _bVoiceVoltPlay = true, _bVoiceSatFixPlay = true, _bVoiceMagneticFieldPlay = true, _bVoiceDistancePlay = true, _bVoiceRCLevelPlay = true, _bVoiceBLCTRLTempPlay = true;
        bool _bShowWPRoute, _bAutoWPEdit, _wpAddCopterHeight, _wpAddCopterHeading, _bSaveWinStateFull, _bSaveWinStateNormal;
        string _wpDefPrefix = "P";
        int _wpDefAltitude = 20, _wpDefHeading, _wpDefCBoxHeading, _wpDefSpeed = 30, _wpDefCBoxSpeed, _wpDefClimb = 30, _wpDefCBoxClimb;
        int _wpDefRadius = 10, _wpDefHoldtime = 5, _wpDefAutotrig, _wpDefCamangle, _wpDefCBoxCamangle, _wpDefOut1;
        double scaleNormalAll = 1.0, scaleNormalTopBar = 1.0, scaleNormalMotors = 1.0, scaleNormalOSD = 1.0, scaleNormalLOG = 1.0, scaleNormalHorizon = 1.0;
        double scaleFullAll = 1.0, scaleFullTopBar = 1.0, scaleFullMotors = 1.0, scaleFullOSD = 1.0, scaleFullLOG = 1.0, scaleFullHorizon = 1.0;
        /// <summary>
        /// Twelve channel values, each starting at 127. serChanTitle and serChan_sub also have
        /// twelve entries, and serChan_sub repeats the triple 0, 127, 254 four times.
        /// </summary>
        int[] serChan = { 127, 127, 127, 127, 127, 127, 127, 127, 127, 127, 127, 127 };
        string[] serChanTitle = { "", "", "", "", "", "", "", "", "", "", "", "" };
        int[] serChan_sub = { 0, 127, 254, 0, 127, 254, 0, 127, 254, 0, 127, 254 };
        #endregion

        /// <summary>
        /// Builds the window in a fixed order. The layout and the field lookup come first, because
        /// every later line uses the looked-up controls. Next come the data tables and combo box
        /// items, then the settings pushed into the controls, the map and copter marker, and the
        /// blink storyboards. The event handlers come last, so setting the controls during setup
        /// does not run them.
        /// </summary>
        public MainWindow()
        {
            // The layout has no x:Class, so its named elements are looked up here by field name.
            FrameworkElement root = (FrameworkElement)Application.LoadComponent(new Uri("/PelveNex;component/MainWindow.xaml", UriKind.Relative));
            Content = root;
            // Internal fields count as NonPublic for reflection, so the named-control fields are
            // included along with the private ones.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                // FindName returns null for a name the layout does not contain, and that field is
                // then left null.
                object element = root.FindName(field.Name);
                // The type test skips an element whose name matches a field of another type, so
                // SetValue is never called with a mismatched value.
                if (element != null && field.FieldType.IsInstanceOfType(element))
                    field.SetValue(this, element);
            }
            Title = "PelveNex";
            Closing += MainWindow_Closing;

            // Stays true until the last line of the constructor, after the timer has started.
            _init = true;
            dtWaypoints = new DataTable();
            dtWaypoints.Columns.Add("Nr", typeof(int));
            dtWaypoints.Columns.Add("Type", typeof(int));
            dtWaypoints.Columns.Add("Name", typeof(string));
            dtWaypoints.Columns.Add("Lat", typeof(double));
            dtWaypoints.Columns.Add("Lon", typeof(double));
            dtWaypoints.Columns.Add("Alt", typeof(double));
            // The nine remaining columns are all int. Together with Nr, Type, Name, Lat, Lon and
            // Alt, that makes 15 columns.
            foreach (string column in new[] { "Heading", "Speed", "Climbrate", "Radius", "Holdtime", "AutoTrigger", "CamAngle", "Event", "Out1" })
                dtWaypoints.Columns.Add(column, typeof(int));
            WaypointGrid.ItemsSource = dtWaypoints.DefaultView;
            dtMotors = new DataTable();
            dtMotors.Columns.Add("M", typeof(int));
            dtMotors.Columns.Add("A", typeof(double));
            dtMotors.Columns.Add("T", typeof(int));
            dgvMotors1.ItemsSource = dtMotors.DefaultView;
            dtGPX = new DataTable();
            dtGPX.Columns.Add("Nr", typeof(int));
            dtGPX.Columns.Add("Lat", typeof(double));
            dtGPX.Columns.Add("Lon", typeof(double));
            dtGPX.Columns.Add("Ele", typeof(double));
            dtGPX.Columns.Add("Time", typeof(string));
            // Every cell of a fresh row holds DBNull. timer_Elapsed relies on this to tell that no
            // position has been stored in gpxRow yet.
            gpxRow = dtGPX.NewRow();

            // Each subfolder of Voice beside the program becomes one language entry, named after
            // the folder. GetDirectories throws if Voice does not exist, and then the window is
            // not built.
            _voiceLanguage = Directory.GetDirectories(filePath + "\\Voice").Select(System.IO.Path.GetFileName).ToArray();
            comboBoxVoiceLanguage.ItemsSource = _voiceLanguage;
            // The order of this array sets the default colours below and the set of boxes that
            // share the colour handler.
            ComboBox[] colorBoxes = { comboBoxWPColor, comboBoxPOIColor, comboBoxFSColor, comboBoxCopterColor, comboBoxCopterHeadingColor, comboBoxLandingColor, comboBoxRouteColor, comboBoxWPMaxRangeColor };
            for (int i = 0; i < colorBoxes.Length; i++)
            {
                colorBoxes[i].ItemsSource = _colors;
                // These are the defaults before the ini is read. i % 5 gives the indexes
                // 0,1,2,3,4,0,1,2, so WP is red, POI green, FS blue, copter yellow, heading pink,
                // landing red, route green and max range blue.
                colorBoxes[i].SelectedIndex = i % _colors.Length;
            }

            // The controls are set from the settings fields only after this call, so they show
            // whatever the fields hold once it returns; without an ini they show the first-start
            // values.
            _readIni();

            chkbAutoDbg.IsChecked = _debugDataAutorefresh;
            chkbAutoNav.IsChecked = _navCtrlDataAutorefresh;
            chkbAutoBL.IsChecked = _blctrlDataAutorefresh;
            chkbAutoOSD.IsChecked = _OSDAutorefresh;
            // Each interval is multiplied by 10 and turned into text to match the item strings, so
            // 50 becomes "500".
            cBoxTimingsDebug.SelectedItem = (debugInterval * 10).ToString();
            cBoxTimingsNav.SelectedItem = (navctrlInterval * 10).ToString();
            cBoxTimingsBl.SelectedItem = (blctrlInterval * 10).ToString();
            cBoxTimingsOSD.SelectedItem = (OSDInterval * 10).ToString();
            // Index is cells minus 3, so 3 cells is index 0 and the default 4 is index 1.
            // _LipoMinMax runs only after the cell count has been applied.
            cBoxLiPoCells.SelectedIndex = _LipoCells - 3;
            _LipoMinMax();
            chkbAutoLiPoDetect.IsChecked = _bLiPoAutoDetect;
            // Uses the same offset of 3 as the LiPo cells, so 4 motors select index 1.
            cBoxMotors.SelectedIndex = _iMotors - 3;
            checkBoxFollowCopter.IsChecked = _bFollowCopter;
            checkBoxAutoSetHP.IsChecked = _bAutoHome;
            checkBoxGPXLog.IsChecked = _bGPXLog;
            sliderThresholdVoltageWarn.Value = _dThresholdVoltageWarn;
            sliderThresholdVoltageCrit.Value = _dThresholdVoltageCrit;
            sliderThresholdDistanceWarn.Value = _dThresholdDistanceWarn;
            sliderThresholdBLCtrlTempWarn.Value = _iThresholdBLCTRLTempWarn;
            checkBoxThresholdVoltageVoice.IsChecked = _bVoiceVoltPlay;
            checkBoxSatfixLost.IsChecked = _bVoiceSatFixPlay;
            checkBoxMagneticField.IsChecked = _bVoiceMagneticFieldPlay;
            checkBoxThresholdDistanceVoice.IsChecked = _bVoiceDistancePlay;
            checkBoxRClevel.IsChecked = _bVoiceRCLevelPlay;
            checkBoxBLCtrlTempVoice.IsChecked = _bVoiceBLCTRLTempPlay;
            comboBoxVoiceLanguage.SelectedIndex = _iVoiceIndex;
            checkBoxAutoShowWPEdit.IsChecked = _bAutoWPEdit;
            // These two flags are read from the checkboxes as the layout leaves them, instead of
            // being written into them like the settings above.
            _bSaveWinStateFull = chkBoxSaveFullScreenState.IsChecked == true;
            _bSaveWinStateNormal = chkBoxSaveNormalState.IsChecked == true;
            // Sea green marks active GPX logging. checkBoxGPXLog_Click keeps this background in
            // step afterwards.
            tbSideBarGPXLog.Background = new SolidColorBrush(_bGPXLog ? Colors.LightSeaGreen : Colors.Transparent);

            _initSerialCtrl();

            // The default "48.137;11.575" gives latitude 48.137 and longitude 11.575. Invariant
            // culture keeps '.' as the decimal sign under any system locale.
            string[] mapPosition = _mapPosition.Split(';');
            MainMap.Position = new PointLatLng(double.Parse(mapPosition[0], CultureInfo.InvariantCulture), double.Parse(mapPosition[1], CultureInfo.InvariantCulture));
            // The cast drops the fraction, so a slider value of 15.7 gives zoom 15.
            MainMap.Zoom = (int)sliderMapZoom.Value;

            // The copter marker starts at the map centre just set. Its colours come from the combo
            // box selections as they stand at this point.
            copter = new GMapMarker(MainMap.Position);
            CustomMarkerCopter copterShape = new CustomMarkerCopter(this, copter, "", _colors[comboBoxCopterColor.SelectedIndex]);
            copterShape.setCopterColor(_colors[comboBoxCopterColor.SelectedIndex]);
            copterShape.setHeadingColor(_colors[comboBoxCopterHeadingColor.SelectedIndex]);
            copter.Shape = copterShape;
            // Moves the shape 30 px left and 30 px up from the marker's map point.
            copter.Offset = new Point(-30, -30);
            MainMap.Markers.Add(copter);
            _setMapItemsSize("Copter", SliderCopterZoom.Value);

            // Built here but not started; each fades its element's opacity until it is stopped.
            stbSatFixLostAnim = _blinkAnim(tbTopSats);
            stbMagneticFieldAnim = _blinkAnim(tbTopEarthMag);
            stbBLCTRLTempAnim = _blinkAnim(rectMotorTempWarn);
            stbRCLevelAnim = _blinkAnim(tbTopRC);
            stbVoltageCritAnim = _blinkAnim(tbTopVoltage);
            stbDistanceWarnAnim = _blinkAnim(tbTopDistanceHP);

            // The layout has no x:Class, so every handler is attached here.
            MainMap.OnMapZoomChanged += MainMap_OnMapZoomChanged;
            MainMap.StylusDown += MainMap_StylusDown;
            MainMap.StylusUp += MainMap_StylusUp;
            MainMap.StylusMove += MainMap_StylusMove;
            sliderMapZoom.ValueChanged += sliderMapZoom_ValueChanged;
            SliderCopterZoom.ValueChanged += SliderCopterZoom_ValueChanged;
            SliderWPZoom.ValueChanged += SliderWPZoom_ValueChanged;
            SliderHPZoom.ValueChanged += SliderHomeZoom_ValueChanged;
            checkBoxFollowCopter.Click += checkBoxFollowCopter_Click;
            cBoxTimingsDebug.DropDownClosed += cBoxTimingsDebug_DropDownClosed;
            cBoxTimingsNav.DropDownClosed += cBoxTimingsNav_DropDownClosed;
            cBoxTimingsBl.DropDownClosed += cBoxTimingsBl_DropDownClosed;
            cBoxTimingsOSD.DropDownClosed += cBoxTimingsOSD_DropDownClosed;
            chkbAutoDbg.Click += chkbAutoDbg_Click;
            chkbAutoNav.Click += chkbAutoNav_Click;
            chkbAutoBL.Click += chkbAutoBL_Click;
            chkbAutoOSD.Click += chkbAutoOSD_Click;
            cBoxLiPoCells.DropDownClosed += cBoxLiPoCells_DropDownClosed;
            chkbAutoLiPoDetect.Click += chkbAutoLiPo_Click;
            cBoxMotors.DropDownClosed += cBoxMotors_DropDownClosed;
            // The motor grid's columns exist only once it has generated them from dtMotors, so
            // sizing runs from this event.
            dgvMotors1.AutoGeneratedColumns += (s, e) => _setMotorGridSize();
            btnOSDForward.Click += btnOSDForward_Click;
            btnOSDBackward.Click += btnOSDBackward_Click;
            btnOSDEnter.Click += btnOSDEnter_Click;
            btnOSDLeave.Click += btnOSDLeave_Click;
            cbOSD.DropDownClosed += cbOSD_DropDownClosing;
            imageFullscreen.MouseDown += imageFullscreen_MouseDown;
            buttonUIScaleReset.Click += buttonUIScaleReset_Click;
            UIScaleTopSlider.ValueChanged += UIScaleTopSlider_ValueChanged;
            UIScaleOSDSlider.ValueChanged += UIScaleOSDSlider_ValueChanged;
            SerChan1ScaleSlider.ValueChanged += SerChan1ScaleSlider_ValueChanged;
            SerChan2ScaleSlider.ValueChanged += SerChan2ScaleSlider_ValueChanged;
            SerChan3ScaleSlider.ValueChanged += SerChan3ScaleSlider_ValueChanged;
            textBoxSerial1.TextChanged += textBoxSerial1_TextChanged;
            textBoxSerial2.TextChanged += textBoxSerial2_TextChanged;
            textBoxSerial3.TextChanged += textBoxSerial3_TextChanged;
            textBoxSerial1_val1.TextChanged += textBoxSerial1_val1_TextChanged;
            textBoxSerial1_val2.TextChanged += textBoxSerial1_val2_TextChanged;
            textBoxSerial1_val3.TextChanged += textBoxSerial1_val3_TextChanged;
            textBoxSerial2_val1.TextChanged += textBoxSerial2_val1_TextChanged;
            textBoxSerial2_val2.TextChanged += textBoxSerial2_val2_TextChanged;
            textBoxSerial2_val3.TextChanged += textBoxSerial2_val3_TextChanged;
            textBoxSerial3_val1.TextChanged += textBoxSerial3_val1_TextChanged;
            textBoxSerial3_val2.TextChanged += textBoxSerial3_val2_TextChanged;
            textBoxSerial3_val3.TextChanged += textBoxSerial3_val3_TextChanged;
            btnSer1_0.Click += btnSer1_0_Click;
            btnSer1_127.Click += btnSer1_127_Click;
            btnSer1_254.Click += btnSer1_254_Click;
            btnSer1_val1.Click += btnSer1_val1_Click;
            btnSer1_val2.Click += btnSer1_val2_Click;
            btnSer1_val3.Click += btnSer1_val3_Click;
            btnSer2_0.Click += btnSer2_0_Click;
            btnSer2_127.Click += btnSer2_127_Click;
            btnSer2_254.Click += btnSer2_254_Click;
            btnSer2_val1.Click += btnSer2_val1_Click;
            btnSer2_val2.Click += btnSer2_val2_Click;
            btnSer2_val3.Click += btnSer2_val3_Click;
            btnSer3_0.Click += btnSer3_0_Click;
            btnSer3_127.Click += btnSer3_127_Click;
            btnSer3_254.Click += btnSer3_254_Click;
            btnSer3_val1.Click += btnSer3_val1_Click;
            btnSer3_val2.Click += btnSer3_val2_Click;
            btnSer3_val3.Click += btnSer3_val3_Click;
            btnTopConnect.Click += btnTopConnect_Click;
            buttonSwitchNC.Click += (s, e) => _switchToNC();
            btnGetWPList.Click += btnGetWPList_Click;
            // Sending and clearing the copter's list run on the thread pool, so the UI thread is
            // not held while they work; _getWP is started the same way in btnGetWPList_Click.
            btnSendWPList.Click += (s, e) => Task.Run(() => _sendWPList());
            btnClearCopterList.Click += (s, e) => Task.Run(() => clearCopterWPList());
            // All eight colour boxes share one handler, which recolours every marker at once
            // whichever box changed.
            foreach (ComboBox colorBox in colorBoxes)
                colorBox.SelectionChanged += comboBoxColor_SelectionChanged;
            // IsChecked == true turns the indeterminate null into false, here and in the lambdas
            // below.
            checkBoxAutoSetHP.Click += (s, e) => _bAutoHome = checkBoxAutoSetHP.IsChecked == true;
            checkBoxGPXLog.Click += checkBoxGPXLog_Click;
            // Slider and checkbox changes are copied straight into their settings fields, so from
            // here on the fields follow the controls without a separate save step.
            sliderThresholdVoltageWarn.ValueChanged += (s, e) => _dThresholdVoltageWarn = sliderThresholdVoltageWarn.Value;
            sliderThresholdVoltageCrit.ValueChanged += (s, e) => _dThresholdVoltageCrit = sliderThresholdVoltageCrit.Value;
            sliderThresholdDistanceWarn.ValueChanged += (s, e) => _dThresholdDistanceWarn = sliderThresholdDistanceWarn.Value;
            sliderThresholdBLCtrlTempWarn.ValueChanged += (s, e) => _iThresholdBLCTRLTempWarn = (int)sliderThresholdBLCtrlTempWarn.Value;
            checkBoxThresholdVoltageVoice.Click += (s, e) => _bVoiceVoltPlay = checkBoxThresholdVoltageVoice.IsChecked == true;
            checkBoxSatfixLost.Click += (s, e) => _bVoiceSatFixPlay = checkBoxSatfixLost.IsChecked == true;
            checkBoxMagneticField.Click += (s, e) => _bVoiceMagneticFieldPlay = checkBoxMagneticField.IsChecked == true;
            checkBoxThresholdDistanceVoice.Click += (s, e) => _bVoiceDistancePlay = checkBoxThresholdDistanceVoice.IsChecked == true;
            checkBoxRClevel.Click += (s, e) => _bVoiceRCLevelPlay = checkBoxRClevel.IsChecked == true;
            checkBoxBLCtrlTempVoice.Click += (s, e) => _bVoiceBLCTRLTempPlay = checkBoxBLCtrlTempVoice.IsChecked == true;
            comboBoxVoiceLanguage.SelectionChanged += (s, e) => _iVoiceIndex = comboBoxVoiceLanguage.SelectedIndex;
            chkBoxSaveFullScreenState.Click += (s, e) => _bSaveWinStateFull = chkBoxSaveFullScreenState.IsChecked == true;
            chkBoxSaveNormalState.Click += (s, e) => _bSaveWinStateNormal = chkBoxSaveNormalState.IsChecked == true;
            checkBoxAutoShowWPEdit.Click += (s, e) => _bAutoWPEdit = checkBoxAutoShowWPEdit.IsChecked == true;
            // Frames are handled on the UI thread, in the order they came in.
            serialPortCtrl.frameReceived += (frame) => Dispatcher.BeginInvoke(new Action(() => processMessage(frame)));

            _setScaleSliders(false);

            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, which
            // is why timer_Elapsed does its table work through Dispatcher.Invoke.
            timer = new System.Timers.Timer(1000);
            timer.Elapsed += timer_Elapsed;
            timer.Start();
            _init = false;
        }

        /// <summary>
        /// Saves before shutting down. The map centre goes into _mapPosition ahead of _writeIni, so
        /// the written settings hold it. The scale sliders are saved only for the current window
        /// state, and only when that state's checkbox is on. Any logged track is written before the
        /// timer stops.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            _mapPosition = MainMap.Position.Lat.ToString(CultureInfo.InvariantCulture) + ";" + MainMap.Position.Lng.ToString(CultureInfo.InvariantCulture);
            // For a maximized window this tests _bSaveWinStateFull; otherwise it tests
            // _bSaveWinStateNormal.
            if (winState.isMaximized ? _bSaveWinStateFull : _bSaveWinStateNormal)
                _saveScaleSliders(winState.isMaximized);
            _writeIni();
            _saveGPXLog();
            timer.Stop();
            // Close is called only when the port is open.
            if (serialPortCtrl.Port.IsOpen)
                serialPortCtrl.Close();
        }

        /// <summary>
        /// Toggles the link according to the port's current state. If Open fails, the exception
        /// text is logged and the method returns, so the button keeps its Connect caption and
        /// nothing is requested.
        /// </summary>
        private void btnTopConnect_Click(object sender, RoutedEventArgs e)
        {
            if (!serialPortCtrl.Port.IsOpen)
            {
                try
                {
                    serialPortCtrl.Open();
                }
                catch (Exception ex)
                {
                    Log(LogMsgType.Error, ex.Message);
                    return;
                }
                btnTopConnect.Content = "Disconnect";
                // Continuous reading, the version request and the OSD setup start only after a
                // successful open, in this order.
                _readCont(true);
                _getVersion();
                _initOSDCB();
            }
            else
            {
                // Reading is stopped while the port is still open, and only then is the port
                // closed.
                _readCont(false);
                serialPortCtrl.Close();
                btnTopConnect.Content = "Connect";
            }
        }

        /// <summary>
        /// Empties the map markers, wpList, wpOffset and dtWaypoints on the UI thread before _getWP
        /// starts in the background. The download therefore begins from an empty list, with
        /// _wpIndex at -1 and _iWPIndex at 0.
        /// </summary>
        private void btnGetWPList_Click(object sender, RoutedEventArgs e)
        {
            foreach (GMapMarker m in wpList)
                MainMap.Markers.Remove(m);
            MainMap.Markers.Remove(wpActiveMarker);
            wpList.Clear();
            wpOffset.Clear();
            dtWaypoints.Rows.Clear();
            _wpIndex = -1;
            _iWPIndex = 0;
            Task.Run(() => _getWP());
        }

        /// <summary>
        /// Recolours the markers already on the map; new markers take their colour on creation.
        /// </summary>
        private void comboBoxColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((CustomMarkerCopter)copter.Shape).setCopterColor(_colors[comboBoxCopterColor.SelectedIndex]);
            ((CustomMarkerCopter)copter.Shape).setHeadingColor(_colors[comboBoxCopterHeadingColor.SelectedIndex]);
            // Every marker in wpList must carry a CustomMarkerWP shape, or the cast throws. Its
            // colour comes from _wpColor for its own waypoint type, so markers of different types
            // can end up with different colours.
            foreach (GMapMarker m in wpList)
                ((CustomMarkerWP)m.Shape).setColor(_wpColor(((CustomMarkerWP)m.Shape).WPType));
            if (cWPBound != null)
                cWPBound.setColor(_colors[comboBoxWPMaxRangeColor.SelectedIndex]);
        }

        private void checkBoxGPXLog_Click(object sender, RoutedEventArgs e)
        {
            _bGPXLog = checkBoxGPXLog.IsChecked == true;
            // Turning logging off writes the rows gathered so far at once. Turning it on keeps any
            // rows still held in dtGPX.
            if (!_bGPXLog)
                _saveGPXLog();
            tbSideBarGPXLog.Background = new SolidColorBrush(_bGPXLog ? Colors.LightSeaGreen : Colors.Transparent);
        }

        /// <summary>
        /// Every 3 s the requests are renewed while reading continuously (the copter drops a
        /// subscription after 4 s); no frame since the last renewal means the connection is lost.
        /// While logging, a copy of gpxRow is logged each second once it holds a position.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Only while reading continuously: ticks 3, 6, 9 and so on, one every third second,
            // run the link check.
            if (bReadContinously && ++_iTimerTicks % 3 == 0)
            {
                // A zero life counter at a check marks the link as lost. _bConnErr limits the log
                // message to the first check of a loss, and the first later check with a non-zero
                // counter clears it again.
                if (_iLifeCounter == 0)
                {
                    if (!_bConnErr)
                        Log(LogMsgType.Error, "Connection lost!");
                    _bConnErr = true;
                }
                else
                    _bConnErr = false;
                // The requests are renewed on every check, whether or not frames arrived.
                _readCont(true);
            }
            if (_bGPXLog)
                Dispatcher.Invoke(() =>
                {
                    // Column 1 is Lat. DBNull there means no position has been stored yet, so
                    // nothing is logged.
                    if (gpxRow[1] != DBNull.Value)
                    {
                        DataRow dr = dtGPX.NewRow();
                        // ItemArray hands over the cell values, so later changes to gpxRow leave
                        // rows already logged unchanged.
                        dr.ItemArray = gpxRow.ItemArray;
                        // Numbers rows from 1: with 4 rows already logged, the new one gets 5.
                        dr[0] = dtGPX.Rows.Count + 1;
                        dtGPX.Rows.Add(dr);
                    }
                });
        }

        /// <summary>
        /// Writes the logged rows as a GPX 1.1 track into the GPX folder beside the program.
        /// </summary>
        private void _saveGPXLog()
        {
            // An empty table writes nothing, so turning logging off with no points logged creates
            // no file.
            if (dtGPX.Rows.Count == 0)
                return;
            XNamespace ns = "http://www.topografix.com/GPX/1/1";
            XElement seg = new XElement(ns + "trkseg");
            foreach (DataRow dr in dtGPX.Rows)
                seg.Add(new XElement(ns + "trkpt", new XAttribute("lat", dr[1]), new XAttribute("lon", dr[2]),
                    dr[3] == DBNull.Value ? null : new XElement(ns + "ele", dr[3]),
                    new XElement(ns + "time", DateTime.Parse((string)dr[4], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal))));
            // CreateDirectory does nothing if the GPX folder already exists.
            Directory.CreateDirectory(filePath + "\\GPX");
            new XDocument(new XElement(ns + "gpx", new XAttribute("version", "1.1"), new XAttribute("creator", "PelveNex"), new XElement(ns + "trk", seg)))
                .Save(filePath + "\\GPX\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".gpx");
            // Rows are cleared only after Save returns, so a failed write keeps them in memory.
            dtGPX.Rows.Clear();
        }

        /// <summary>
        /// A storyboard that blinks the element until it is stopped.
        /// </summary>
        private Storyboard _blinkAnim(UIElement target)
        {
            // Opacity runs from 0 to 1 in 400 ms and back, so one blink lasts 800 ms and repeats
            // until the storyboard is stopped.
            DoubleAnimation blink = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(400));
            blink.AutoReverse = true;
            blink.RepeatBehavior = RepeatBehavior.Forever;
            // The target is the element object itself rather than a name, so the storyboard needs
            // no name scope when it is begun.
            Storyboard.SetTarget(blink, target);
            Storyboard.SetTargetProperty(blink, new PropertyPath(UIElement.OpacityProperty));
            Storyboard stb = new Storyboard();
            stb.Children.Add(blink);
            return stb;
        }

        #region "named controls"
        /// <summary>
        /// Every field in this region is filled by the reflection loop in the constructor from the
        /// layout element with the same name and a matching type; without such an element it stays
        /// null.
        /// </summary>
        internal Grid GridGMapControl;
        internal GMapControl MainMap;
        internal Image _camImage;
        internal Grid GridTop;
        internal Rectangle rectTopVoltage;
        internal ProgressBar pbTopVoltage;
        /// <summary>
        /// Blinked by stbVoltageCritAnim.
        /// </summary>
        internal TextBox tbTopVoltage;
        internal TextBox tbTopCapacity;
        internal Image imageFlightTime_Copy;
        internal TextBox tbTopCurrent;
        internal Image imageFlightTime_Copy4;
        internal TextBox tbTopFTime;
        internal Image imageFlightTime;
        /// <summary>
        /// Blinked by stbDistanceWarnAnim.
        /// </summary>
        internal TextBox tbTopDistanceHP;
        internal Image imageHome;
        internal Button btnTopHome;
        internal TextBox tbTopHeight;
        internal Image imageFlightTime_Copy2;
        internal TextBox tbTopSpeed;
        internal Image imageFlightTime_Copy3;
        internal TextBox tbTopEarthMag;
        internal Image imageEarthMag;
        /// <summary>
        /// Blinked by stbSatFixLostAnim.
        /// </summary>
        internal TextBox tbTopSats;
        internal Image imageSat;
        internal TextBox tbTopRC;
        internal Image imageRC;
        internal Image imageWiFi;
        internal Image imageConn;
        /// <summary>
        /// Its caption switches between Connect and Disconnect as btnTopConnect_Click opens and
        /// closes the port.
        /// </summary>
        internal Button btnTopConnect;
        internal Image imageFullscreen;
        internal Grid GridLog;
        internal RichTextBox rtfError;
        internal RichTextBox rtfTerminal;
        internal Grid GridSideBar;
        internal Label labelData;
        internal Label labelSettings;
        internal Label labelLog;
        internal Label labelWaypoints;
        internal Grid GridData;
        internal TabControl tabControl;
        internal TextBlock tbVolt;
        internal TextBlock tbCur;
        internal Label label6_Copy;
        internal TextBox tbCtrl;
        internal Label label6_Copy3;
        internal Label label6_Copy4;
        internal TextBlock tbCapacity;
        internal Label label6_Copy5;
        internal TextBlock tbFTime;
        internal TextBlock tbRCQ;
        internal Label label6_Copy6;
        internal Label label6_Copy7;
        internal TextBlock tbMagF;
        internal Label label6_Copy8;
        internal TextBlock tbSats;
        internal TextBlock tbSpeed;
        internal Label label6_Copy9;
        internal Label label6_Copy10;
        internal TextBlock tbAlt;
        internal Label label6_Copy11;
        internal TextBlock tbHeading;
        internal Label label6_Copy12;
        internal TextBlock tbPitch;
        internal Label label6_Copy13;
        internal TextBlock tbRoll;
        internal Label label6_Copy14;
        internal TextBlock tbHP;
        internal Label label6_Copy15;
        internal TextBlock tbHP1;
        internal Label label6_Copy16;
        internal TextBlock tbWP;
        internal Label label6_Copy17;
        internal TextBlock tbWPCount;
        internal Label label6_Copy19;
        internal TextBlock tbWPIndex;
        internal Label label6_Copy20;
        internal Label label6;
        internal TextBox tbCrc;
        internal Label label6_Copy1;
        internal TextBox tbSPI;
        internal Label label6_Copy2;
        internal TextBox tbI2C;
        internal Label label6_Copy18;
        internal TextBox tbNCErr;
        internal TextBlock tbNCGrSpeed;
        internal Label label6_Copy21;
        internal TextBlock tbHeadingCompass;
        internal Label label6_Copy22;
        internal TextBlock tbLiPoCells;
        internal Label label6_Copy23;
        internal TextBlock tbWPMaxRange;
        internal Label label6_Copy24;
        internal TextBlock tbCamCtrl;
        internal Label label6_Copy30;
        internal Label FlightCtrlGroup1Flag1;
        internal Label FlightCtrlGroup1Flag2;
        internal Label FlightCtrlGroup1Flag3;
        internal Label FlightCtrlGroup1Flag4;
        internal Label FlightCtrlGroup1Flag5;
        internal Label FlightCtrlGroup1Flag6;
        internal Label FlightCtrlGroup2Flag1;
        internal Label FlightCtrlGroup2Flag2;
        internal Label FlightCtrlGroup2Flag3;
        internal Label FlightCtrlGroup2Flag4;
        internal Label FlightCtrlGroup2Flag5;
        internal Label FlightCtrlGroup2Flag7;
        internal Label FlightCtrlGroup2Flag8;
        internal Label NavCtrlGroup1Flag2;
        internal Label NavCtrlGroup1Flag3;
        internal Label NavCtrlGroup1Flag4;
        internal Label NavCtrlGroup1Flag5;
        internal Label NavCtrlGroup1Flag6;
        internal Label NavCtrlGroup1Flag7;
        internal Label NavCtrlGroup1Flag8;
        internal Label FlightCtrlGroup2Flag6;
        internal GroupBox groupBox3;
        internal TextBox textBoxSerial1;
        internal Label labelSerChan1;
        internal Slider SerChan1ScaleSlider;
        internal Button btnSer1_0;
        internal Button btnSer1_127;
        internal Button btnSer1_254;
        internal TextBox textBoxSerial1_val1;
        internal TextBox textBoxSerial1_val2;
        internal TextBox textBoxSerial1_val3;
        internal Button btnSer1_val1;
        internal Button btnSer1_val2;
        internal Button btnSer1_val3;
        internal GroupBox groupBoxSerchan2;
        internal TextBox textBoxSerial2;
        internal Label labelSerChan2;
        internal Slider SerChan2ScaleSlider;
        internal Button btnSer2_0;
        internal Button btnSer2_127;
        internal Button btnSer2_254;
        internal TextBox textBoxSerial2_val1;
        internal TextBox textBoxSerial2_val2;
        internal TextBox textBoxSerial2_val3;
        internal Button btnSer2_val1;
        internal Button btnSer2_val2;
        internal Button btnSer2_val3;
        internal GroupBox groupBoxSerchan3;
        internal TextBox textBoxSerial3;
        internal Label labelSerChan3;
        internal Slider SerChan3ScaleSlider;
        internal Button btnSer3_0;
        internal Button btnSer3_127;
        internal Button btnSer3_254;
        internal TextBox textBoxSerial3_val1;
        internal TextBox textBoxSerial3_val2;
        internal TextBox textBoxSerial3_val3;
        internal Button btnSer3_val1;
        internal Button btnSer3_val2;
        internal Button btnSer3_val3;
        internal TextBlock tbDataLicenseUser;
        internal TextBlock tbDataLicenseMail;
        internal Label label6_Copy25;
        internal Label label6_Copy26;
        internal TextBlock tbDataLicenseFeature;
        internal Label label6_Copy27;
        internal TextBlock tbDataLicenseExpire;
        internal TextBlock tbDataLicenseLicense;
        internal Label label6_Copy28;
        internal Label label6_Copy29;
        internal Grid GridSettings;
        internal TabControl tabControlSettings;
        internal Grid TabGridGeneral;
        /// <summary>
        /// Comes from the layout like the other controls. The constructor subscribes to its
        /// frameReceived event, and btnTopConnect_Click opens and closes its port.
        /// </summary>
        internal SerialPortCtrl serialPortCtrl;
        internal GroupBox groupBox;
        internal Label label;
        internal Label label_Copy;
        internal Label label_Copy1;
        internal Label label_Copy2;
        internal ComboBox cBoxTimingsDebug;
        internal ComboBox cBoxTimingsNav;
        internal ComboBox cBoxTimingsBl;
        internal ComboBox cBoxTimingsOSD;
        internal CheckBox chkbAutoDbg;
        internal CheckBox chkbAutoNav;
        internal CheckBox chkbAutoBL;
        internal CheckBox chkbAutoOSD;
        internal Label label_Copy3;
        internal ComboBox cBoxLiPoCells;
        internal CheckBox chkbAutoLiPoDetect;
        internal Label label_Copy4;
        internal Label label_Copy5;
        internal ComboBox cBoxMotors;
        internal Label label_Copy13;
        internal TextBox tbSettingsCapa;
        internal Button buttonSwitchNC;
        internal ComboBox cbLang;
        internal GroupBox groupBox2;
        internal Slider sliderThresholdVoltageCrit;
        internal Label labelThresholdVoltageCrit;
        internal Label labelThresholdVoltageCrit_Copy;
        internal Slider sliderThresholdVoltageWarn;
        internal Label labelThresholdVoltageWarn;
        internal Label labelThresholdVoltageCrit_Copy2;
        internal GroupBox groupBox2_Copy1;
        internal CheckBox checkBoxSatfixLost;
        internal CheckBox checkBoxMagneticField;
        internal CheckBox checkBoxRClevel;
        internal CheckBox checkBoxThresholdDistanceVoice;
        internal CheckBox checkBoxThresholdVoltageVoice;
        internal CheckBox checkBoxBLCtrlTempVoice;
        /// <summary>
        /// Lists the Voice folder names, and its selected index is kept in _iVoiceIndex.
        /// </summary>
        internal ComboBox comboBoxVoiceLanguage;
        internal GroupBox grpBox;
        internal Slider sliderThresholdDistanceWarn;
        internal Label labelThresholdDistanceWarn;
        internal GroupBox grpBox_Copy;
        internal Slider sliderThresholdBLCtrlTempWarn;
        internal Label labelThresholdBLCtrlTempWarn;
        internal Image image1;
        internal TextBlock textBlock;
        internal ComboBox comboBoxFSColor;
        internal Label label4_Copy3;
        internal ComboBox comboBoxWPColor;
        internal Label label4_Copy1;
        internal ComboBox comboBoxPOIColor;
        internal Label label4_Copy2;
        internal ComboBox comboBoxCopterColor;
        internal Label label4_Copy4;
        internal ComboBox comboBoxRouteColor;
        internal Label label4_Copy10;
        internal ComboBox comboBoxLandingColor;
        internal Label label4_Copy31;
        internal ComboBox comboBoxCopterHeadingColor;
        internal Label label4_Copy33;
        internal ComboBox comboBoxWPMaxRangeColor;
        internal Label label4_Copy39;
        internal Label lblCopterZoomVal;
        internal Slider SliderCopterZoom;
        internal Label lblWPZoomVal;
        internal Slider SliderWPZoom;
        internal Label lblHPZoom;
        internal Slider SliderHPZoom;
        internal Grid TabGridStyle;
        internal Label label_Copy6;
        internal Label labelUIScale;
        internal Slider UIScaleSlider;
        internal Slider UIScaleTopSlider;
        internal Label label_Copy8;
        internal Label labelTopBarScale;
        internal Slider UIScaleMotorsSlider;
        internal Label label_Copy9;
        internal Label labelMotorsScale;
        internal Slider UIScaleOSDSlider;
        internal Label label_Copy10;
        internal Label labelOSDScale;
        internal Slider UIScaleLOGSlider;
        internal Label label_Copy11;
        internal Label labelLOGScale;
        internal Slider UIScaleHorizonSlider;
        internal Label label_Copy12;
        internal Label labelHorizonScale;
        internal Button buttonUIScaleReset;
        internal GroupBox groupBox1;
        internal CheckBox chkBoxTopBarShowVoltage;
        internal CheckBox chkBoxTopBarShowCapacity;
        internal CheckBox chkBoxTopBarShowCurrent;
        internal CheckBox chkBoxTopBarShowFlightTime;
        internal CheckBox chkBoxTopBarShowDistanceHP;
        internal CheckBox chkBoxTopBarShowHeight;
        internal CheckBox chkBoxTopBarShowSpeed;
        internal CheckBox chkBoxTopBarShowMF;
        internal CheckBox chkBoxTopBarShowSatellites;
        internal CheckBox chkBoxTopBarShowRC;
        internal CheckBox chkBoxShowHorizon;
        internal CheckBox chkBoxSaveFullScreenState;
        internal CheckBox chkBoxSaveNormalState;
        internal Grid GridMapData;
        internal CheckBox checkBoxFollowCopter;
        internal CheckBox checkBoxAutoSetHP;
        internal TextBox textBoxGeo;
        internal Button buttonGeoCoding;
        internal Button buttonReloadMap;
        internal TextBox textBoxLat;
        internal TextBox textBoxLng;
        internal Button buttonGeoLoc;
        internal Label label2;
        internal Label label3;
        internal ComboBox comboBoxMapType;
        internal Label label1;
        internal ComboBox comboBoxMode;
        internal Label label5;
        internal Button buttonPrefetch;
        internal Label label1_Copy;
        internal TextBox textBoxLat_currentPos;
        internal TextBox textBoxLng_currentPos;
        internal Label label2_Copy;
        internal Label label3_Copy;
        internal Label label1_Copy1;
        /// <summary>
        /// Its value sets the map zoom once at startup; after that its changes go to
        /// sliderMapZoom_ValueChanged.
        /// </summary>
        internal Slider sliderMapZoom;
        internal Label label2_Copy1;
        internal Label labelZoom;
        internal Button btnSetHP;
        internal Button btnClearHP;
        internal Button btnGotoHP;
        internal CheckBox checkBoxGPXLog;
        internal Button btnLoadGPXLog;
        internal Label label4_Copy8;
        internal Button btnClearRoute;
        internal Label label2_Copy2;
        internal ArtificialHorizon.ArtificialHorizon HorizonView;
        internal Grid GridMotors;
        /// <summary>
        /// Shows dtMotors.DefaultView, and its columns are sized once they have been generated.
        /// </summary>
        internal DataGrid dgvMotors1;
        internal Grid GridOSD;
        internal RichTextBox rtfOSD;
        internal ComboBox cbOSD;
        internal Button btnOSDBackward;
        internal Button btnOSDForward;
        internal Label label_Copy7;
        internal Button btnOSDEnter;
        internal Button btnOSDLeave;
        internal Label lblSimu;
        internal Grid GridWP;
        internal Label label4;
        internal Label lblWPCount;
        internal Label label4_Copy;
        internal Label lblWPIndex;
        internal Button btnGetWPList;
        internal Button btnSendWPList;
        internal Button btnLoadWPLFile;
        internal Label label4_Copy5;
        internal Label label4_Copy6;
        internal Label label4_Copy7;
        internal Button btnClearWPList;
        internal Label label4_Copy11;
        internal Button btnClearCopterList;
        internal Label label4_Copy12;
        internal Button btnSaveWPLFile;
        internal Label label4_Copy13;
        /// <summary>
        /// Shows dtWaypoints.DefaultView, so it empties when btnGetWPList_Click clears the table.
        /// </summary>
        internal DataGrid WaypointGrid;
        internal DataGridTextColumn dataGridTextColumn;
        internal CheckBox checkBoxShowWPRoute;
        internal Label label4_Copy9;
        internal Label lblWPRouteDistance;
        internal Label label4_Copy14;
        internal Label lblWPCountNC;
        internal Label label4_Copy15;
        internal Label lblWPIndexNC;
        internal Rectangle rectSimulate;
        internal Button btnWPSimulateStart;
        internal Label label4_Copy32;
        internal Label label4_Copy35;
        internal Label lblWPRouteDistanceWP;
        internal Label label4_Copy36;
        internal Label lblWPHoldTime;
        internal CheckBox checkBoxShowWPStatus;
        internal CheckBox checkBoxShowWPMaxRange;
        internal CheckBox checkBoxAutoShowWPEdit;
        internal Rectangle rectWPGrid;
        internal Grid GridSideBarR;
        /// <summary>
        /// Blinked by stbBLCTRLTempAnim.
        /// </summary>
        internal Rectangle rectMotorTempWarn;
        internal Label labelMotordata;
        internal Label labelOSD;
        internal TextBox tbSideBarStatusMotors;
        internal TextBox tbSideBarStatusPH;
        internal TextBox tbSideBarStatusCF;
        internal TextBox tbSideBarStatusAC;
        internal TextBox tbSideBarStatusEmergencyLanding;
        /// <summary>
        /// Its background is sea green while GPX logging is on and transparent otherwise.
        /// </summary>
        internal TextBox tbSideBarGPXLog;
        internal Label labelWPEdit;
        internal Label labelCamera;
        internal Label labelCam_pic;
        internal Grid WPStatus;
        internal Label label4_Copy38;
        internal Label label4_Copy37;
        internal Label lblWPStatusIndexNC;
        internal Label lblWPStatusCountNC;
        internal TextBox tbWPStatusDistanceWP;
        internal TextBox tbWPStatusHoldTime;
        internal Image imageFlightTime1;
        internal TextBox tbWPStatusHeight;
        internal Image imageFlightTime_Copy1;
        internal Grid GridWPEdit;
        internal Label lblWPEditAlt;
        internal Slider SliderAlt;
        internal Label label4_Copy41;
        internal Label lblWPEditHeading;
        internal Slider SliderHeading;
        internal Label label4_Copy42;
        internal ComboBox cbWPEditHeading;
        internal Label lblWPEditSpeed;
        internal Slider SliderSpeed;
        internal Label label4_Copy43;
        internal ComboBox cbWPEditSpeed;
        internal Label lblWPEditClimbrate;
        internal Slider SliderClimbrate;
        internal Label label4_Copy44;
        internal ComboBox cbWPEditClimbrate;
        internal Label lblWPEditRadius;
        internal Slider SliderRadius;
        internal Label label4_Copy45;
        internal Label lblWPEditHoldtime;
        internal Slider SliderHoldTime;
        internal Label label4_Copy46;
        internal Label lblWPEditAutoTrigger;
        internal Slider SliderAutoTrigger;
        internal Label label4_Copy47;
        internal Label lblWPEditCamAngle;
        internal Slider SliderCamAngle;
        internal Label label4_Copy48;
        internal ComboBox cbWPEditCamAngle;
        internal Label lblWPEditOut1;
        internal Slider SliderOut1;
        internal Label label4_Copy49;
        internal ComboBox cbWPEditType;
        internal Label label4a;
        internal Label label4b;
        internal TextBox tbWPEditPrefix;
        internal Button btnEditWPSave;
        internal Label label4_Copy27;
        internal Button btnEditWPAdd;
        internal Image image;
        internal Label label4_Copy30;
        internal Button btnEditWPDel;
        internal Label label4_Copy40;
        internal Label lblWPEditIndex;
        internal Button btnWPEditmoveUp;
        internal Button btnWPEditmoveDown;
        internal Button btnSendActiveWP_Copy1;
        internal Label label4_Copy29;
        internal Button btnEditWPSendToCopter;
        internal Label label4_Copy34;
        internal Label label4_Copy16;
        internal TextBox tbWPEditLat;
        internal Label label4_Copy17;
        internal TextBox tbWPEditLon;
        internal Button btnWPEditAddCurrentPos;
        internal Label label4_Copy28;
        internal CheckBox checkBoxWPAddUseCopterHeight;
        internal CheckBox checkBoxWPAddUseCopterHeading;
        internal Button btnSaveDefault;
        internal Label label7;
        internal Grid GridCam;
        internal Rectangle rectCamStart;
        internal Button btnCamStart;
        internal Button btnCamStop;
        internal Button btnCamSettings;
        internal ComboBox comboBoxCameras;
        internal Button btnCamListRefresh;
        internal Button btnCamPicStretchNone;
        internal Button btnCamPicStretchFill;
        internal Button btnCamPicStretchUniform;
        internal Button btnCamPicStretchUFill;
        internal Label lblCamZoomVal;
        internal Slider SliderCamZoom;
        internal Button btnCamResetZoom;
        internal Canvas canvasAddPoint;
        internal Button btnCmAddWP;
        internal Button btnCmAddLanding;
        internal Button btnCmAddFailsave;
        internal Button btnCmAddPOI;
        internal Label labelSwitchToNavi;
        #endregion

    }
}
