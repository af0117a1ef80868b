/*
 * Holds one CNC command with its code, its distance from the start or end, its length and its
 * tolerance, as mutable fields exposed through read-write properties.
 */
using System.ComponentModel;

namespace NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses
{
    public class CncCommandInfo : INotifyPropertyChanged
    {
        CncCommand command;
        double commandLength;
        /// <summary>
        /// Starts as an empty string, so an instance made with the parameterless constructor has a
        /// non-null code until one is assigned.
        /// </summary>
        string commandCode = "";
        double dimensionFromStartEnd;
        double commandTolerance;


        public CncCommandInfo()
        {
        }

        /// <summary>
        /// Takes dimensionFromStartEnd before commandLength, the reverse of the field order. Both
        /// are doubles, so swapping those two arguments compiles without complaint.
        /// </summary>
        public CncCommandInfo(CncCommand command, string commandCode, double dimensionFromStartEnd, double commandLength, double commandTolerance)
        {
            this.command = command;
            this.commandCode = commandCode;
            this.dimensionFromStartEnd = dimensionFromStartEnd;
            this.commandLength = commandLength;
            this.commandTolerance = commandTolerance;
        }

        public CncCommand Command { get => command; set => command = value; }
        public string CommandCode { get => commandCode; set => commandCode = value; }
        public double DimensionFromStartEnd { get => dimensionFromStartEnd; set => dimensionFromStartEnd = value; }
        public double CommandTolerance { get => commandTolerance; set => commandTolerance = value; }
        public double CommandLength { get => commandLength; set => commandLength = value; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
