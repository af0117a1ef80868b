using System;
using System.ComponentModel;
using System.Windows.Input;
using NordeMex.Utilities;
using FenveRex.Extentions.Utilities;
using FenveRex.UnitUtilities;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{
    public class CalculateOrientationConfig : INotifyPropertyChanged
    {
        private string _angleSymbol;
        private CompassType _compass;
        private bool _includeAngle;
        /// <summary>
        /// Compass is on by default; Compass itself starts as the enum's zero value.
        /// </summary>
        private bool _includeCompass = true;
        private string _previewString;
        private RoundingDigits _roundingType;
        private string _separator;

        //constructor
        public CalculateOrientationConfig()
        {
            // Each setter below raises PropertyChanged, which rebuilds the preview, so the preview
            // is built several times during construction.
            Separator = "=";

            AngleSymbol = "°";

            IncludeAngle = false;
            
            BuildPreviewString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties ---------------------
        public string AngleSymbol
        {
            get { return _angleSymbol; }
            set
            {
                _angleSymbol = value;
                OnPropertyChanged("AngleSymbol");
            }
        }

        public CompassType Compass
        {
            get { return _compass; }
            set
            {
                _compass = value;
                OnPropertyChanged("Compass");
            }
        }

        /// <summary>
        /// Gets or sets whether the angle should be included in the preview string.
        /// </summary>
        public bool IncludeAngle
        {
            get { return _includeAngle; }
            set
            {
                _includeAngle = value;
                OnPropertyChanged("IncludeAngle");
            }
        }

        /// <summary>
        /// Gets or sets whether the compass symbol should be included in the preview string.
        /// </summary>
        public bool IncludeCompass
        {
            get { return _includeCompass; }
            set
            {
                _includeCompass = value;
                OnPropertyChanged("IncludeCompass");
            }
        }

        /// <summary>
        /// Gets or sets the preview string.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string PreviewString
        {
            get { return _previewString; }
            set
            {
                _previewString = value;
                OnPropertyChanged("PreviewString");
            }
        }//string PreviewString

        public RoundingDigits RoundingType
        {
            get { return _roundingType; }
            set
            {
                _roundingType = value;
                OnPropertyChanged("RoundingType");
            }
        }

        public ICommand SaveCommand
        {
            // A new command object is made on every read; Persist swallows all errors, so saving
            // may silently do nothing.
            get { return new RelayCommand(param => Persist(), param => true); }
        }

        public string Separator
        {
            get { return _separator; }
            set
            {
                _separator = value;
                OnPropertyChanged("Separator");
            }
        }
        #endregion

        #region Public & internal functions --
        /// <summary>
        /// Gets the previously stored configuration from file.
        /// </summary>
        public static CalculateOrientationConfig GetConfiguration()
        {
            // Defaults are returned when the file is missing, unreadable or not of this type.
            CalculateOrientationConfig calOrientationConfig = new CalculateOrientationConfig();

            try
            {
                CalculateOrientationConfig calOrientationConfig2 =
                    ApplicationData.DeserializeXml(typeof(CalculateOrientationConfig), "CalculateOrientation.xml")
                    as CalculateOrientationConfig;

                if (calOrientationConfig2 != null)
                    calOrientationConfig = calOrientationConfig2;
            }
            catch
            {
                //Ignore exception and keep default configuration in place.
            }

            return calOrientationConfig;

        }//CalculateOrientationConfig GetConfiguration

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

            // The check stops endless recursion, since BuildPreviewString sets PreviewString,
            // which calls back into here.
            if (propertyName != "PreviewString")
            {
                BuildPreviewString(); // Build preview string as anything else than PreviewString was changed
            }
        }//event OnPropertyChanged

        /// <summary>
        /// Rounds the angle to the base decimal value as specified in the settings.
        /// </summary>
        /// <param name="angle">The angle to be rounded.</param>
        /// <returns>The rounded value.</returns>
        public double RoundAngle(double angle)
        {
            // The enum's numeric value is used as the digit count, e.g. a value of 1 rounds
            // 327.571 to 327.6.
            var roundBase = (int)RoundingType;
            double retAngle = System.Math.Round(angle, roundBase);

            return retAngle;
        }//double RoundAngle


        internal string FormatValue( string orientation, double angle)
        {
            string strRetVal;
            try
            {   //adjust the angle if its negative
                // Maps a signed radian angle onto 0 to 2π measured the other way: -0.5 becomes
                // 0.5, 0.5 becomes about 5.78, and zero stays zero.
                if (angle < 0)
                    angle = -angle;
                else if (!DoubleUtilities.IsDoublesEqual(angle, 0))
                    angle = Math.PI * 2 - angle;


                strRetVal = CalculateValue(orientation, angle);
                return strRetVal;
            }
            catch
            { }
            // Any failure gives an empty label instead of an exception.
            return "";
        }//string FormatValue
        #endregion

        #region Private functions --------------
        /// <summary>
        /// Builds the string that is shown on the preview TextBox of this window.
        /// </summary>
        private void BuildPreviewString()
        {
            try
            {
                // Fixed sample angle for the preview only, e.g. "NNW=327.57°" with 16-point
                // compass, a separator of "=" and two digits.
                double dummyAngle = 327.57;
                var strPrevResult = "";

                if (IncludeCompass)
                {
                    strPrevResult = "NW";

                    // Any compass type other than c16Point previews as the 8-point "NW".
                    if (Compass == CompassType.c16Point)
                        strPrevResult = "NNW";
                }//if (IncludeCompass)

                PreviewString = strPrevResult;

                // With the compass off, the preview starts with the separator, as CalculateValue
                // also does.
                if (IncludeAngle)
                    PreviewString = PreviewString + Separator + RoundAngle(dummyAngle) + AngleSymbol;
            }
            catch
            {
                //if this part desn't work, then its not a big deal
            }
        }//void BuildPreviewString

        private string CalculateValue(string orientation, double angleInRadians)
        {
            string strRetVal = "";

            try
            {
                if (IncludeCompass)
                    strRetVal = orientation;


                if (IncludeAngle)
                {
                    // The angle is in radians here and is converted before rounding, so the symbol
                    // follows a degree value.
                    var angleInDegrees = MyUnit.RadiansToDegrees(angleInRadians);
                    strRetVal += Separator + RoundAngle(angleInDegrees) + AngleSymbol;
                }
            }
            catch
            {

            }
            return strRetVal;
        }//string CalculateValue

        private void Persist()
        {
            try
            {
                ApplicationData.SerializeXml(this, "CalculateOrientation.xml");
            }
            catch
            {
                //if this part desn't work, then its not a big deal
            }
        }//void Persist
        #endregion

    }//CalculateOrientationConfig
}//namespace
