/*
 * Three immutable EventArgs types, each holding one value set in its constructor: a bool read as
 * Start, and a double read as Value or Rate.
 */
using System;

namespace App.Dialogs
{
    /// <summary>
    /// Event argument types carrying one flag or number.
    /// </summary>
    public class FlagEventArgs : EventArgs
    {
        bool bDDEStart;

        public FlagEventArgs(bool bStart)
        {
            this.bDDEStart=bStart;
        }

        public bool Start
        {
            get { return bDDEStart; }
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
    /// <summary>
    /// Same content as ValueEventArgs; only the type and the property name differ.
    /// </summary>
    public class RateEventArgs : EventArgs
    {
        double mVal;

        public RateEventArgs(double p1)
        {
            this.mVal = p1;
        }

        public double Rate
        {
            get { return mVal; }
        }
    }
}
