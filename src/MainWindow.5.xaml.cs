/*
 * Saves the window's settings to an INI file and restores them, and drives a bank of serial
 * control channels from sliders, text boxes and preset buttons. If the file is missing, _readIni
 * first creates it through _writeIni. It then copies every non-empty key back into fields and
 * controls, and _writeIni saves the same keys from the current state. The channel arrays serChan,
 * serChanTitle and serChan_sub are shared by both methods and the event handlers. Handlers update
 * the arrays, and slider moves also send all twelve channel values through _sendSerialData. While
 * _init is true, the slider and text handlers ignore changes, so filling the UI then neither
 * overwrites the arrays nor sends data.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using System.Linq.Expressions;



namespace PelveNex
{
    /// <summary>
    /// Lógica de interacción para MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
       
        /// <summary>
        /// Loads every setting from PelveNexSettings.ini in filePath into fields and controls. Each
        /// key is read as a string, and an empty result leaves the field or control at its current
        /// value, so missing keys fall back to whatever was set before. Values are converted in
        /// file order. The first one that fails to convert throws, which skips every key after it
        /// and shows an error box, while keys read before it stay applied.
        /// </summary>
        private void _readIni()
        {
            // A missing file is first written from the current in-memory values, so on a first
            // start the file holds those defaults and the reads below return them.
            if (!File.Exists(filePath + "\\PelveNexSettings.ini"))
                _writeIni();
            IniFile ini = new IniFile("PelveNexSettings.ini");
            // This method and _writeIni build the IniFile the same way, with path set to the file
            // inside filePath, which is also the file the existence check above looks for.
            ini.path = filePath + "\\PelveNexSettings.ini";
            try
            {
                string sTmp;
                sTmp = ini.IniReadValue("timings", "AutorefreshDebugData");
                // Convert.ToBoolean accepts "true" or "false" in any letter case. It therefore
                // reads both the lower-case literals written for the timing flags and the
                // "True"/"False" that bool.ToString writes for the other keys; other text such as
                // "1" throws.
                if (sTmp != "")
                    _debugDataAutorefresh = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("timings", "AutorefreshNavCtrlData");
                if (sTmp != "")
                    _navCtrlDataAutorefresh = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("timings", "AutorefreshBLCtrlData");
                if (sTmp != "")
                    _blctrlDataAutorefresh = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("timings", "AutorefreshOSDData");
                if (sTmp != "")
                    _OSDAutorefresh = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("timings", "IntervalDebugData");
                // The interval is parsed as a 16-bit integer and then cast to the byte field, so
                // the file should hold values from 0 to 255.
                if (sTmp != "")
                    debugInterval = (byte)Convert.ToInt16(sTmp);
                sTmp = ini.IniReadValue("timings", "IntervalNavCtrlData");
                if (sTmp != "")
                    navctrlInterval = (byte)Convert.ToInt16(sTmp);
                sTmp = ini.IniReadValue("timings", "IntervalBLCtrlData");
                if (sTmp != "")
                    blctrlInterval = (byte)Convert.ToInt16(sTmp);
                sTmp = ini.IniReadValue("timings", "IntervalOSDData");
                if (sTmp != "")
                    OSDInterval = (byte)Convert.ToInt16(sTmp);

                // TopBar
                sTmp = ini.IniReadValue("topBar", "voltage");
                // A key saved from a check box whose IsChecked was null is an empty string, so
                // that box keeps its current state here.
                if (sTmp != "")
                    chkBoxTopBarShowVoltage.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "capacity");
                if (sTmp != "")
                    chkBoxTopBarShowCapacity.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "current");
                if (sTmp != "")
                    chkBoxTopBarShowCurrent.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "flightTime");
                if (sTmp != "")
                    chkBoxTopBarShowFlightTime.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "distanceHP");
                if (sTmp != "")
                    chkBoxTopBarShowDistanceHP.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "height");
                if (sTmp != "")
                    chkBoxTopBarShowHeight.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "speed");
                if (sTmp != "")
                    chkBoxTopBarShowSpeed.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "magneticField");
                if (sTmp != "")
                    chkBoxTopBarShowMF.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "satellites");
                if (sTmp != "")
                    chkBoxTopBarShowSatellites.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("topBar", "rc");
                if (sTmp != "")
                    chkBoxTopBarShowRC.IsChecked = Convert.ToBoolean(sTmp);

                // Style
                sTmp = ini.IniReadValue("style", "saveFullScreen");
                if (sTmp != "")
                    chkBoxSaveFullScreenState.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("style", "saveNormalState");
                if (sTmp != "")
                    chkBoxSaveNormalState.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("style", "scaleNormalAll");
                if (sTmp != "")
                    scaleNormalAll = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleNormalTopBar");
                if (sTmp != "")
                    scaleNormalTopBar = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleNormalMotors");
                if (sTmp != "")
                    scaleNormalMotors = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleNormalOSD");
                if (sTmp != "")
                    scaleNormalOSD = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleNormalLOG");
                if (sTmp != "")
                    scaleNormalLOG = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleNormalHorizon");
                if (sTmp != "")
                    scaleNormalHorizon = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleFullAll");
                if (sTmp != "")
                    scaleFullAll = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleFullTopBar");
                if (sTmp != "")
                    scaleFullTopBar = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleFullMotors");
                if (sTmp != "")
                    scaleFullMotors = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleFullOSD");
                if (sTmp != "")
                    scaleFullOSD = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleFullLOG");
                if (sTmp != "")
                    scaleFullLOG = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "scaleFullHorizon");
                if (sTmp != "")
                    scaleFullHorizon = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("style", "horizon");
                if (sTmp != "")
                    chkBoxShowHorizon.IsChecked = Convert.ToBoolean(sTmp);

                // Various
                sTmp = ini.IniReadValue("general", "LiPoCells");
                // _LipoCells, _iMotors and _iUILanguage parse as Int16, so a value outside -32768
                // to 32767 throws and ends the read at this key.
                if (sTmp != "")
                    _LipoCells = Convert.ToInt16(sTmp);
                sTmp = ini.IniReadValue("general", "LiPoAutoDetect");
                if (sTmp != "")
                    _bLiPoAutoDetect = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("general", "Motors");
                if (sTmp != "")
                    _iMotors = Convert.ToInt16(sTmp);
                sTmp = ini.IniReadValue("general", "UILanguage");
                if (sTmp != "")
                    _iUILanguage = Convert.ToInt16(sTmp);
                sTmp = ini.IniReadValue("map", "followMe");
                if (sTmp != "")
                    _bFollowCopter = Convert.ToBoolean(sTmp);
                // The map location is kept as the raw string with no parsing here, so any
                // non-empty text is accepted.
                sTmp = ini.IniReadValue("map", "location");
                if (sTmp != "")
                    _mapPosition = sTmp;
                sTmp = ini.IniReadValue("map", "AutoSetHome");
                if (sTmp != "")
                    _bAutoHome = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("map", "GPXLog");
                if (sTmp != "")
                    _bGPXLog = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoltageWarning");
                if (sTmp != "")
                    _dThresholdVoltageWarn = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoltageCritical");
                if (sTmp != "")
                    _dThresholdVoltageCrit = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoiceVoltageEnable");
                if (sTmp != "")
                    _bVoiceVoltPlay = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoiceSatFixEnable");
                if (sTmp != "")
                    _bVoiceSatFixPlay = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoiceMagFieldEnable");
                if (sTmp != "")
                    _bVoiceMagneticFieldPlay = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("threshold", "DistanceWarning");
                if (sTmp != "")
                    _dThresholdDistanceWarn = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoiceDistanceWarnEnable");
                if (sTmp != "")
                    _bVoiceDistancePlay = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoiceRCLevelWarnEnable");
                if (sTmp != "")
                    _bVoiceRCLevelPlay = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("threshold", "MaxDistance");
                if (sTmp != "")
                    _dThresholdDistanceMax = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("threshold", "RCThreshold");
                if (sTmp != "")
                    _iThresholdRC = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("threshold", "MagFieldThreshold");
                if (sTmp != "")
                    _iThresholdMagField = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("threshold", "BLCtrlTemp");
                if (sTmp != "")
                    _iThresholdBLCTRLTempWarn = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoiceBLCtrlTempEnable");
                if (sTmp != "")
                    _bVoiceBLCTRLTempPlay = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("threshold", "VoiceLanguageIndex");
                if (sTmp != "")
                    _iVoiceIndex = Convert.ToInt32(sTmp);
                // Colour choices are stored as list positions and assigned back to SelectedIndex,
                // so each number means whatever item sits at that position in its combo box.
                sTmp = ini.IniReadValue("waypoints", "wpcolor");
                if (sTmp != "")
                    comboBoxWPColor.SelectedIndex = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "poicolor");
                if (sTmp != "")
                    comboBoxPOIColor.SelectedIndex = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "fscolor");
                if (sTmp != "")
                    comboBoxFSColor.SelectedIndex = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "coptercolor");
                if (sTmp != "")
                    comboBoxCopterColor.SelectedIndex = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "copterheadingcolor");
                if (sTmp != "")
                    comboBoxCopterHeadingColor.SelectedIndex = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "landingcolor");
                if (sTmp != "")
                    comboBoxLandingColor.SelectedIndex = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "routecolor");
                if (sTmp != "")
                    comboBoxRouteColor.SelectedIndex = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "showWPRoute");
                if (sTmp != "")
                    _bShowWPRoute = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("waypoints", "autoShowWPEdit");
                if (sTmp != "")
                    _bAutoWPEdit = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("waypoints", "showWPMaxRange");
                if (sTmp != "")
                    checkBoxShowWPMaxRange.IsChecked = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPMaxRangecolor");
                if (sTmp != "")
                    comboBoxWPMaxRangeColor.SelectedIndex = Convert.ToInt32(sTmp);
                // The prefix is a plain string, and an empty value in the file cannot clear it
                // because empty reads are skipped.
                sTmp = ini.IniReadValue("waypoints", "WPDefPrefix");
                if (sTmp != "")
                    _wpDefPrefix = sTmp;
                sTmp = ini.IniReadValue("waypoints", "WPDefAltitude");
                if (sTmp != "")
                    _wpDefAltitude = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefHeading");
                if (sTmp != "")
                    _wpDefHeading = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefCBoxHeading");
                if (sTmp != "")
                    _wpDefCBoxHeading = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefSpeed");
                if (sTmp != "")
                    _wpDefSpeed = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefCBoxSpeed");
                if (sTmp != "")
                    _wpDefCBoxSpeed = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefClimb");
                if (sTmp != "")
                    _wpDefClimb = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefCBoxClimb");
                if (sTmp != "")
                    _wpDefCBoxClimb = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefRadius");
                if (sTmp != "")
                    _wpDefRadius = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefHoldtime");
                if (sTmp != "")
                    _wpDefHoldtime = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefAutotrig");
                if (sTmp != "")
                    _wpDefAutotrig = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefCamangle");
                if (sTmp != "")
                    _wpDefCamangle = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefCBoxCamangle");
                if (sTmp != "")
                    _wpDefCBoxCamangle = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPDefOut1");
                if (sTmp != "")
                    _wpDefOut1 = Convert.ToInt32(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPAddCopterHeight");
                if (sTmp != "")
                    _wpAddCopterHeight = Convert.ToBoolean(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPAddCopterHeading");
                if (sTmp != "")
                    _wpAddCopterHeading = Convert.ToBoolean(sTmp);
                // Sizes and the camera zoom are assigned to slider Value, so a stored number
                // outside a slider's range is coerced to its nearest end rather than rejected.
                sTmp = ini.IniReadValue("waypoints", "CopterSize");
                if (sTmp != "")
                    SliderCopterZoom.Value = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("waypoints", "WPSize");
                if (sTmp != "")
                    SliderWPZoom.Value = Convert.ToDouble(sTmp);
                // Only the Left and Top parts of the margin are restored; Right and Bottom keep
                // their current values.
                sTmp = ini.IniReadValue("cam", "CamImagePosLeft");
                if (sTmp != "")
                    _camImageMargin.Left = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("cam", "CamImagePosTop");
                if (sTmp != "")
                    _camImageMargin.Top = Convert.ToDouble(sTmp);
                sTmp = ini.IniReadValue("cam", "CamImageZoom");
                if (sTmp != "")
                    SliderCamZoom.Value = Convert.ToDouble(sTmp);
                // Twelve serial channels are read, each with a value and a title under keys such
                // as "ch5Val" and "ch5Title".
                for (int i = 0; i < 12; i++)
                {
                    sTmp = ini.IniReadValue("serial", "ch" + i + "Val");
                    // Channel values parse as Int16 and are only shifted when sent, so a stored
                    // 127 later goes out as 0.
                    if (sTmp != "")
                        serChan[i] = Convert.ToInt16(sTmp);
                    sTmp = ini.IniReadValue("serial", "ch" + i + "Title");
                    if (sTmp != "")
                        serChanTitle[i] = sTmp;

                    // Only channels 0 to 3 carry three preset sub-values each. These are stored
                    // flat in serChan_sub at index channel * 3 + preset, so "ch2ValSub1" goes to
                    // index 7.
                    if (i < 4)
                    {
                        for (int ii = 0; ii < 3; ii++)
                        {
                            sTmp = ini.IniReadValue("serial", "ch" + i + "ValSub" + ii);
                            // The Int16 range here matches what the preset text boxes accept
                            // through short.TryParse.
                            if (sTmp != "")
                                serChan_sub[(i * 3) + ii] = Convert.ToInt16(sTmp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached on the first failed conversion. The message shows the exception text but
                // not the key, and the method returns with the settings only partly loaded.
                System.Windows.MessageBox.Show("Error parsing ini-file!" + Environment.NewLine + ex.Message, "Read ini-file", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves the current state to the same file, key for key with _readIni. A key added to one
        /// method needs a matching entry in the other for that setting to round-trip. A failure
        /// such as an unwritable folder is reported in a message box, and the write stops at that
        /// key.
        /// </summary>
        private void _writeIni()
        {
            IniFile ini = new IniFile("PelveNexSettings.ini");
            ini.path = filePath + "\\PelveNexSettings.ini";
            try
            {
                // These four flags are written as lower-case literals rather than through
                // bool.ToString, and _readIni accepts either form.
                ini.IniWriteValue("timings", "AutorefreshDebugData", (_debugDataAutorefresh == true ? "true" : "false"));
                ini.IniWriteValue("timings", "AutorefreshNavCtrlData", (_navCtrlDataAutorefresh == true ? "true" : "false"));
                ini.IniWriteValue("timings", "AutorefreshBLCtrlData", (_blctrlDataAutorefresh == true ? "true" : "false"));
                ini.IniWriteValue("timings", "AutorefreshOSDData", (_OSDAutorefresh == true ? "true" : "false"));
                ini.IniWriteValue("timings", "IntervalDebugData", debugInterval.ToString());
                ini.IniWriteValue("timings", "IntervalNavCtrlData", navctrlInterval.ToString());
                ini.IniWriteValue("timings", "IntervalBLCtrlData", blctrlInterval.ToString());
                ini.IniWriteValue("timings", "IntervalOSDData", OSDInterval.ToString());
                // General and map keys come before the top bar here, unlike in _readIni. The order
                // does not matter because each key is looked up by section and name.
                ini.IniWriteValue("general", "LiPoCells", _LipoCells.ToString());
                ini.IniWriteValue("general", "LiPoAutoDetect", _bLiPoAutoDetect.ToString());
                ini.IniWriteValue("general", "Motors", _iMotors.ToString());
                ini.IniWriteValue("general", "UILanguage", _iUILanguage.ToString());
                ini.IniWriteValue("map", "location", _mapPosition);
                ini.IniWriteValue("map", "followMe", _bFollowCopter.ToString());
                ini.IniWriteValue("map", "AutoSetHome", _bAutoHome.ToString());
                ini.IniWriteValue("map", "GPXLog", _bGPXLog.ToString());
                // TopBar            
                ini.IniWriteValue("topBar", "voltage", chkBoxTopBarShowVoltage.IsChecked.ToString());
                // Each top bar entry writes IsChecked, a nullable bool whose ToString gives
                // "True", "False" or an empty string for null. _readIni skips the empty string and
                // keeps that box's state.
                ini.IniWriteValue("topBar", "capacity", chkBoxTopBarShowCapacity.IsChecked.ToString());
                ini.IniWriteValue("topBar", "current", chkBoxTopBarShowCurrent.IsChecked.ToString());
                ini.IniWriteValue("topBar", "flightTime", chkBoxTopBarShowFlightTime.IsChecked.ToString());
                ini.IniWriteValue("topBar", "distanceHP", chkBoxTopBarShowDistanceHP.IsChecked.ToString());
                ini.IniWriteValue("topBar", "height", chkBoxTopBarShowHeight.IsChecked.ToString());
                ini.IniWriteValue("topBar", "speed", chkBoxTopBarShowSpeed.IsChecked.ToString());
                ini.IniWriteValue("topBar", "magneticField", chkBoxTopBarShowMF.IsChecked.ToString());
                ini.IniWriteValue("topBar", "satellites", chkBoxTopBarShowSatellites.IsChecked.ToString());
                ini.IniWriteValue("topBar", "rc", chkBoxTopBarShowRC.IsChecked.ToString());
                // Style
                ini.IniWriteValue("style", "saveFullScreen", chkBoxSaveFullScreenState.IsChecked.ToString());
                ini.IniWriteValue("style", "saveNormalState", chkBoxSaveNormalState.IsChecked.ToString());
                ini.IniWriteValue("style", "scaleNormalAll", scaleNormalAll.ToString());
                ini.IniWriteValue("style", "scaleNormalTopBar", scaleNormalTopBar.ToString());
                ini.IniWriteValue("style", "scaleNormalMotors", scaleNormalMotors.ToString());
                ini.IniWriteValue("style", "scaleNormalOSD", scaleNormalOSD.ToString());
                ini.IniWriteValue("style", "scaleNormalLOG", scaleNormalLOG.ToString());
                ini.IniWriteValue("style", "scaleNormalHorizon", scaleNormalHorizon.ToString());
                ini.IniWriteValue("style", "scaleFullAll", scaleFullAll.ToString());
                ini.IniWriteValue("style", "scaleFullTopBar", scaleFullTopBar.ToString());
                ini.IniWriteValue("style", "scaleFullMotors", scaleFullMotors.ToString());
                ini.IniWriteValue("style", "scaleFullOSD", scaleFullOSD.ToString());
                ini.IniWriteValue("style", "scaleFullLOG", scaleFullLOG.ToString());
                ini.IniWriteValue("style", "scaleFullHorizon", scaleFullHorizon.ToString());
                ini.IniWriteValue("style", "horizon", chkBoxShowHorizon.IsChecked.ToString());

                // Various
                ini.IniWriteValue("threshold", "VoltageWarning", _dThresholdVoltageWarn.ToString());
                ini.IniWriteValue("threshold", "VoltageCritical", _dThresholdVoltageCrit.ToString());
                ini.IniWriteValue("threshold", "VoiceVoltageEnable", _bVoiceVoltPlay.ToString());
                ini.IniWriteValue("threshold", "VoiceSatFixEnable", _bVoiceSatFixPlay.ToString());
                ini.IniWriteValue("threshold", "VoiceMagFieldEnable", _bVoiceMagneticFieldPlay.ToString());
                ini.IniWriteValue("threshold", "VoiceDistanceWarnEnable", _bVoiceDistancePlay.ToString());
                ini.IniWriteValue("threshold", "VoiceRCLevelWarnEnable", _bVoiceRCLevelPlay.ToString());
                ini.IniWriteValue("threshold", "DistanceWarning", _dThresholdDistanceWarn.ToString());
                ini.IniWriteValue("threshold", "MaxDistance", _dThresholdDistanceMax.ToString());
                ini.IniWriteValue("threshold", "RCThreshold", _iThresholdRC.ToString());
                ini.IniWriteValue("threshold", "MagFieldThreshold", _iThresholdMagField.ToString());
                ini.IniWriteValue("threshold", "BLCtrlTemp", _iThresholdBLCTRLTempWarn.ToString());
                ini.IniWriteValue("threshold", "VoiceBLCtrlTempEnable", _bVoiceBLCTRLTempPlay.ToString());
                ini.IniWriteValue("threshold", "VoiceLanguageIndex", _iVoiceIndex.ToString());
                // Waypoints
                ini.IniWriteValue("waypoints", "wpcolor", comboBoxWPColor.SelectedIndex.ToString());
                ini.IniWriteValue("waypoints", "poicolor", comboBoxPOIColor.SelectedIndex.ToString());
                ini.IniWriteValue("waypoints", "fscolor", comboBoxFSColor.SelectedIndex.ToString());
                ini.IniWriteValue("waypoints", "coptercolor", comboBoxCopterColor.SelectedIndex.ToString());
                ini.IniWriteValue("waypoints", "copterheadingcolor", comboBoxCopterHeadingColor.SelectedIndex.ToString());
                ini.IniWriteValue("waypoints", "landingcolor", comboBoxLandingColor.SelectedIndex.ToString());
                ini.IniWriteValue("waypoints", "routecolor", comboBoxRouteColor.SelectedIndex.ToString());
                ini.IniWriteValue("waypoints", "showWPRoute", _bShowWPRoute.ToString());
                // Unlike the other check boxes, this one writes IsChecked.Value, so the stored
                // text is "True" or "False" and never the empty string.
                ini.IniWriteValue("waypoints", "showWPMaxRange", checkBoxShowWPMaxRange.IsChecked.Value.ToString());
                // The check box mirrors _bAutoWPEdit, which _readIni restores from this key.
                ini.IniWriteValue("waypoints", "autoShowWPEdit", checkBoxAutoShowWPEdit.IsChecked.Value.ToString());
                ini.IniWriteValue("waypoints", "WPMaxRangecolor", comboBoxWPMaxRangeColor.SelectedIndex.ToString());
                // The prefix is written as is, and _readIni takes it back only when it is
                // non-empty.
                ini.IniWriteValue("waypoints", "WPDefPrefix", _wpDefPrefix);
                ini.IniWriteValue("waypoints", "WPDefAltitude", _wpDefAltitude.ToString());
                ini.IniWriteValue("waypoints", "WPDefHeading", _wpDefHeading.ToString());
                ini.IniWriteValue("waypoints", "WPDefCBoxHeading", _wpDefCBoxHeading.ToString());
                ini.IniWriteValue("waypoints", "WPDefSpeed", _wpDefSpeed.ToString());
                ini.IniWriteValue("waypoints", "WPDefCBoxSpeed", _wpDefCBoxSpeed.ToString());
                ini.IniWriteValue("waypoints", "WPDefClimb", _wpDefClimb.ToString());
                ini.IniWriteValue("waypoints", "WPDefCBoxClimb", _wpDefCBoxClimb.ToString());
                ini.IniWriteValue("waypoints", "WPDefRadius", _wpDefRadius.ToString());
                ini.IniWriteValue("waypoints", "WPDefHoldtime", _wpDefHoldtime.ToString());
                ini.IniWriteValue("waypoints", "WPDefAutotrig", _wpDefAutotrig.ToString());
                ini.IniWriteValue("waypoints", "WPDefCamangle", _wpDefCamangle.ToString());
                ini.IniWriteValue("waypoints", "WPDefCBoxCamangle", _wpDefCBoxCamangle.ToString());
                ini.IniWriteValue("waypoints", "WPDefOut1", _wpDefOut1.ToString());
                ini.IniWriteValue("waypoints", "WPAddCopterHeight", _wpAddCopterHeight.ToString());
                ini.IniWriteValue("waypoints", "WPAddCopterHeading", _wpAddCopterHeading.ToString());
                // Slider values are doubles and round-trip through the same culture-dependent
                // formatting as the scale factors.
                ini.IniWriteValue("waypoints", "CopterSize", SliderCopterZoom.Value.ToString());
                ini.IniWriteValue("waypoints", "WPSize", SliderWPZoom.Value.ToString());
                // Cam
                ini.IniWriteValue("cam", "CamImagePosLeft", _camImageMargin.Left.ToString());
                ini.IniWriteValue("cam", "CamImagePosTop", _camImageMargin.Top.ToString());
                ini.IniWriteValue("cam", "CamImageZoom", SliderCamZoom.Value.ToString());
                // SerialCtrl
                for (int i = 0; i < 12; i++)
                {
                    // Writes all twelve channel values and titles under the key names _readIni
                    // expects, so the loop bounds in both methods must stay equal.
                    ini.IniWriteValue("serial", "ch" + i + "Val", serChan[i].ToString());
                    ini.IniWriteValue("serial", "ch" + i + "Title", serChanTitle[i]);

                    if (i < 4)
                    {
                        for (int ii = 0; ii < 3; ii++)
                        {
                            // Uses the same flat layout as _readIni: channel i, preset ii maps to
                            // serChan_sub[i * 3 + ii], which gives indices 0 to 11 for channels 0
                            // to 3.
                            ini.IniWriteValue("serial", "ch" + i + "ValSub" + ii, serChan_sub[(i * 3) + ii].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shown on any write failure; keys written before the failing one remain in the
                // file.
                System.Windows.MessageBox.Show("Error writing ini-file!" + Environment.NewLine + "Please make sure that the programm is in a location where it is allowed to write" + Environment.NewLine + ex.Message, "Write ini-file", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds one frame holding all twelve channel values and sends it, so every change to a
        /// single channel also resends the other eleven at their stored values.
        /// </summary>
        private void _sendSerialData()
        {
            byte[] arChan = new byte[12];
            for (int i = 0; i < 12; i++)
            {
                // Shifts the scale so that 127 is the centre. 127 becomes 0 and 254 becomes 127,
                // while values below 127 become negative: 0 gives -127, which wraps to byte 129.
                arChan[i] = (byte)(serChan[i]-127);
            }


            _sendControllerMessage('y', 1, arChan);
        }
        /// <summary>
        /// Copies the stored values of the first three channels into their sliders, title boxes and
        /// preset boxes. Channels 3 to 11 have no controls here but are still saved, loaded and
        /// sent. If _init is false while this runs, each slider change sends a frame and each text
        /// assignment writes back into the arrays.
        /// </summary>
        private void _initSerialCtrl()
        {
            SerChan1ScaleSlider.Value = serChan[0];
            textBoxSerial1.Text = serChanTitle[0];
            SerChan2ScaleSlider.Value = serChan[1];
            textBoxSerial2.Text = serChanTitle[1];
            SerChan3ScaleSlider.Value = serChan[2];
            textBoxSerial3.Text = serChanTitle[2];
            // Presets 0 to 2 belong to channel 0, 3 to 5 to channel 1 and 6 to 8 to channel 2,
            // following the channel * 3 + preset layout.
            textBoxSerial1_val1.Text = serChan_sub[0].ToString();
            textBoxSerial1_val2.Text = serChan_sub[1].ToString();
            textBoxSerial1_val3.Text = serChan_sub[2].ToString();
            textBoxSerial2_val1.Text = serChan_sub[3].ToString();
            textBoxSerial2_val2.Text = serChan_sub[4].ToString();
            textBoxSerial2_val3.Text = serChan_sub[5].ToString();
            textBoxSerial3_val1.Text = serChan_sub[6].ToString();
            textBoxSerial3_val2.Text = serChan_sub[7].ToString();
            textBoxSerial3_val3.Text = serChan_sub[8].ToString();
        }

        /// <summary>
        /// Runs whenever the slider value changes, whether by drag or by the preset buttons below.
        /// Outside initialisation it stores the value and sends a frame.
        /// </summary>
        private void SerChan1ScaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_init)
            {
                // The double is truncated toward zero, so 126.9 is stored as 126.
                serChan[0] = (int)SerChan1ScaleSlider.Value;
                _sendSerialData();
            }
        }

        /// <summary>
        /// Titles are only stored, never sent, and they reach the file on the next _writeIni.
        /// </summary>
        private void textBoxSerial1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_init)
            {
                serChanTitle[0] = textBoxSerial1.Text;
            }

        }

        /// <summary>
        /// Keeps preset 1 of channel 0, index 0 in serChan_sub, in step with its text box.
        /// </summary>
        private void textBoxSerial1_val1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that is not an integer, or that is outside the Int16 range, such as a lone minus
            // sign while typing, leaves the stored preset as it was.
            if (short.TryParse(textBoxSerial1_val1.Text, out short val) & !_init)
            {
                // Only the stored preset changes here; the slider moves only when the matching
                // button is pressed.
                serChan_sub[0] = val;
            }
        }

        /// <summary>
        /// Same rule as the handler above, for preset 2 of channel 0 at index 1.
        /// </summary>
        private void textBoxSerial1_val2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (short.TryParse(textBoxSerial1_val2.Text, out short val) & !_init)
            {
                serChan_sub[1] = val;
            }
        }

        private void textBoxSerial1_val3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (short.TryParse(textBoxSerial1_val3.Text, out short val) & !_init)
            {
                serChan_sub[2] = val;
            }
        }

        /// <summary>
        /// Reads the text box directly, so it applies the typed text rather than the stored preset,
        /// and invalid text does nothing. Setting the slider raises its ValueChanged handler, which
        /// stores and sends the value. Setting the value it already holds raises no event, so
        /// nothing is sent.
        /// </summary>
        private void btnSer1_val1_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial1_val1.Text, out short val))
            {
                // The slider coerces the number into its Minimum to Maximum range, so a preset
                // outside that range moves it only to the nearest end.
                SerChan1ScaleSlider.Value = val;
            }
        }

        /// <summary>
        /// The fixed positions 0, 127 and 254 are the low end, centre and high end, which
        /// _sendSerialData turns into -127, 0 and 127.
        /// </summary>
        private void btnSer1_0_Click(object sender, RoutedEventArgs e)
        {
            SerChan1ScaleSlider.Value = 0;
        }

        private void btnSer1_127_Click(object sender, RoutedEventArgs e)
        {
            SerChan1ScaleSlider.Value = 127;
        }

        private void btnSer1_254_Click(object sender, RoutedEventArgs e)
        {
            SerChan1ScaleSlider.Value = 254;
        }

        private void btnSer1_val2_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial1_val2.Text, out short val))
            {
                SerChan1ScaleSlider.Value = val;
            }
        }

        private void btnSer1_val3_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial1_val3.Text, out short val))
            {
                SerChan1ScaleSlider.Value = val;
            }
        }

        /// <summary>
        /// Channel 1 counterpart of the first slider handler, writing serChan[1]; the other
        /// channels are sent unchanged alongside it.
        /// </summary>
        private void SerChan2ScaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_init)
            {
                serChan[1] = (int)SerChan2ScaleSlider.Value;
                _sendSerialData();
            }
        }

        /// <summary>
        /// Stores channel 1's title at serChanTitle[1].
        /// </summary>
        private void textBoxSerial2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_init)
            {
                serChanTitle[1] = textBoxSerial2.Text;
            }
        }

        /// <summary>
        /// Channel 1's presets live at serChan_sub indices 3, 4 and 5.
        /// </summary>
        private void textBoxSerial2_val1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (short.TryParse(textBoxSerial2_val1.Text, out short val) & !_init)
            {
                serChan_sub[3] = val;
            }
        }

        private void textBoxSerial2_val2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (short.TryParse(textBoxSerial2_val2.Text, out short val) & !_init)
            {
                serChan_sub[4] = val;
            }
        }

        private void textBoxSerial2_val3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (short.TryParse(textBoxSerial2_val3.Text, out short val) & !_init)
            {
                serChan_sub[5] = val;
            }
        }

        /// <summary>
        /// The preset buttons do not check _init themselves and rely on the slider handler's check.
        /// </summary>
        private void btnSer2_0_Click(object sender, RoutedEventArgs e)
        {
            SerChan2ScaleSlider.Value = 0;
        }

        private void btnSer2_127_Click(object sender, RoutedEventArgs e)
        {
            SerChan2ScaleSlider.Value = 127;
        }

        private void btnSer2_254_Click(object sender, RoutedEventArgs e)
        {
            SerChan2ScaleSlider.Value = 254;
        }

        /// <summary>
        /// Applies the current text of channel 1's first preset box. A value such as 32767 parses
        /// but is then coerced by the slider.
        /// </summary>
        private void btnSer2_val1_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial2_val1.Text, out short val))
            {
                SerChan2ScaleSlider.Value = val;
            }
        }

        private void btnSer2_val2_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial2_val2.Text, out short val))
            {
                SerChan2ScaleSlider.Value = val;
            }
        }

        private void btnSer2_val3_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial2_val3.Text, out short val))
            {
                SerChan2ScaleSlider.Value = val;
            }
        }

        /// <summary>
        /// Channel 2 slider: stores serChan[2] and sends the full twelve-channel frame.
        /// </summary>
        private void SerChan3ScaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_init)
            {
                serChan[2] = (int)SerChan3ScaleSlider.Value;
                _sendSerialData();
            }
        }

        /// <summary>
        /// Stores channel 2's title at serChanTitle[2].
        /// </summary>
        private void textBoxSerial3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_init)
            {
                serChanTitle[2] = textBoxSerial3.Text;
            }
        }

        /// <summary>
        /// Channel 2's presets use serChan_sub indices 6, 7 and 8, as filled by _initSerialCtrl.
        /// </summary>
        private void textBoxSerial3_val1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (short.TryParse(textBoxSerial3_val1.Text, out short val) & !_init)
            {
                serChan_sub[6] = val;
            }
        }

        private void textBoxSerial3_val2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (short.TryParse(textBoxSerial3_val2.Text, out short val) & !_init)
            {
                serChan_sub[7] = val;
            }
        }

        private void textBoxSerial3_val3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (short.TryParse(textBoxSerial3_val3.Text, out short val) & !_init)
            {
                serChan_sub[8] = val;
            }
        }

        /// <summary>
        /// After the shift in _sendSerialData, the 127 button sends 0 for channel 2.
        /// </summary>
        private void btnSer3_0_Click(object sender, RoutedEventArgs e)
        {
            SerChan3ScaleSlider.Value = 0;
        }

        private void btnSer3_127_Click(object sender, RoutedEventArgs e)
        {
            SerChan3ScaleSlider.Value = 127;
        }

        private void btnSer3_254_Click(object sender, RoutedEventArgs e)
        {
            SerChan3ScaleSlider.Value = 254;
        }

        private void btnSer3_val1_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial3_val1.Text, out short val))
            {
                SerChan3ScaleSlider.Value = val;
            }
        }

        private void btnSer3_val2_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial3_val2.Text, out short val))
            {
                SerChan3ScaleSlider.Value = val;
            }
        }

        /// <summary>
        /// Like the other preset buttons, this reads the box text at click time. Text that failed
        /// to parse, and so left serChan_sub unchanged, also leaves the slider where it is.
        /// </summary>
        private void btnSer3_val3_Click(object sender, RoutedEventArgs e)
        {
            if (short.TryParse(textBoxSerial3_val3.Text, out short val))
            {
                SerChan3ScaleSlider.Value = val;
            }
        }
    }
}
