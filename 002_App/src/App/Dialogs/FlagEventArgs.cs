using System;

namespace App.Dialogs
{
    /// <summary>
    /// Event argument types carrying one flag or number. Only ValueEventArgs exposes its value.
    /// </summary>
    public class FlagEventArgs : EventArgs
    {
        bool bDDEStart;

        public FlagEventArgs(bool bStart)
        {
            this.bDDEStart=bStart;
        }
    }
    public class ValueEventArgs : EventArgs
    {
        double mVal;

        public double Value
        {
            get { return mVal; }
        }

        public ValueEventArgs(double p1)
        {
            this.mVal = p1;
        }
    }
    public class RateEventArgs : EventArgs
    {
        double mVal;

        public RateEventArgs(double p1)
        {
            this.mVal = p1;
        }
    }
}
