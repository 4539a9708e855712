using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;


namespace Modes
{
    public enum Phase : int
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value5 = 5,
        Value6 = 6
    }
}

namespace App.Charts
{
    enum Column : int
    {
        Date = 0,
        Close = 1,
        Open = 2,
        High = 3,
        Low = 4,
        Vwap = 5,
        Volume = 6,
        BuyVolume = 7,
        SellVolume = 8,
        BuyCount = 9,
        SellCount = 10,
        Value11 = 11
    }

    enum Layout : int
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2
    }

    /// <summary>
    /// Member values are the interval lengths in minutes, and Load passes them to
    /// AggregateSeries.Attach as ints.
    /// </summary>
    enum Interval : int
    {
        Minutes1 = 1,
        Minutes3 = 3,
        Minutes5 = 5,
        Minutes10 = 10,
        Minutes30 = 30,
        Minutes360 = 360,
        Minute1 = Minutes1,
        Minute3 = Minutes3,
        Minute5 = Minutes5,
        Minute10 = Minutes10,
        Minute30 = Minutes30,
        HalfDay = Minutes360,
        B1 = Minutes1,
        B3 = Minutes3,
        B5 = Minutes5,
        B10 = Minutes10,
        B30 = Minutes30,
        B360 = Minutes360
    }

    enum Mode : int
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2
    }
}

namespace App.Evaluation
{
    enum Stage : int
    {
        Add = 0,
        Subtract = 1,
        Multiply = 2,
        Divide = 3,
        Equal = 4,
        NotEqual = 5,
        Less = 6,
        LessOrEqual = 7,
        Greater = 8,
        GreaterOrEqual = 9,
        And = 10,
        Or = 11,
        Implies = 12
    }

    enum Flag : int
    {
        Value0 = 0
    }

    /// <summary>
    /// Values start at 4096, so they do not overlap the small values of the other enums here.
    /// </summary>
    enum Opcode : int
    {
        Value4096 = 4096,
        Value4097 = 4097,
        Value4098 = 4098,
        Value4099 = 4099,
        Value4100 = 4100,
        Value4101 = 4101,
        Value4102 = 4102,
        Value4103 = 4103,
        Value4104 = 4104
    }

    /// <summary>
    /// Signature for formula functions that take their argument nodes and return a single Value.
    /// </summary>
    internal delegate Value ArgumentFunction(EvalContext evaluator, FormulaNode[] args);

    /// <summary>
    /// Signature for formula functions that return a Range2, with rangeind holding index
    /// information for the arguments.
    /// </summary>
    internal delegate Range2 RangeFunction(CallEvaluator caller, EvalContext evaluator, FormulaNode[] args, int[] rangeind);

    /// <summary>
    /// Signature for functions that derive one number from a single bar.
    /// </summary>
    internal delegate double NumericFunction(App.Data.BarRecord td);
}

namespace App.Data
{
    public enum Group : int
    {
        Daily = 0,
        Weekly = 1,
        Min5 = 2,
        Monthly = 3,
        Min10 = 4,
        Min30 = 5,
        Min60 = 6,
        Value7 = 7,
        Value8 = 8,
        Value9 = 9
    }

    public enum Token : int
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value20 = 20,
        Value21 = 21,
        Value22 = 22,
        Value23 = 23,
        Value24 = 24,
        Value51 = 51,
        Value52 = 52,
        Value150 = 150,
        Value151 = 151,
        Value200 = 200,
        Value201 = 201,
        Value202 = 202,
        Value351 = 351,
        Value352 = 352,
        Value353 = 353,
        Value354 = 354,
        Value355 = 355,
        Value356 = 356,
        Value357 = 357,
        Value358 = 358,
        Value359 = 359,
        Value360 = 360,
        Value361 = 361,
        Value362 = 362,
        Value363 = 363,
        Value364 = 364,
        Value365 = 365,
        Value366 = 366,
        Value367 = 367,
        Value368 = 368,
        Value369 = 369,
        Value370 = 370,
        Value371 = 371,
        Value372 = 372,
        Value373 = 373,
        Value374 = 374,
        Value375 = 375,
        Value376 = 376,
        Value377 = 377,
        Value378 = 378,
        Value379 = 379,
        Value380 = 380,
        Value381 = 381,
        Value382 = 382,
        Value383 = 383
    }

    /// <summary>
    /// Holds a subset of the Token values: the first one and the last one of several numeric runs.
    /// </summary>
    enum Milestone : int
    {
        Value1 = 1,
        Value52 = 52,
        Value150 = 150,
        Value202 = 202,
        Value351 = 351,
        Value383 = 383
    }
}

namespace App.Charting
{
    enum Switch : int
    {
        On = 0,
        Full = 1
    }

    enum Toggle : int
    {
        Off = 0,
        On = 1
    }
}

namespace App.Filters
{
    enum Severity : int
    {
        SET = 0,
        Price = 1,
        Volume = 2,
        Oscillator = 3
    }

    /// <summary>
    /// Marked as flags, so Value3 is the combination of Value1 and Value2.
    /// </summary>
    [Flags]
    enum Permissions : int
    {
        NONE = 0,
        REAL = 1,
        GRAPH = 2,
        All = 3
    }

    enum Priority : int
    {
        Value0 = 0,
        Dots = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4
    }

    enum Tier : int
    {
        Value0 = 0,
        Unit = 1,
        SignedUnit = 2,
        Symmetric = 3,
        Positive = 4
    }

    internal interface IEvaluator
    {
        void Evaluate(ColumnRegistry registry);
    }
}

namespace Codes
{
    enum ResultCode : int
    {
        Value1001 = 1001,
        Value1002 = 1002,
        Value1003 = 1003,
        Value1004 = 1004,
        Value1005 = 1005,
        Value1006 = 1006,
        Value1007 = 1007,
        Value1008 = 1008,
        Value1009 = 1009,
        Value1010 = 1010,
        Value1011 = 1011,
        Value1012 = 1012,
        Value1013 = 1013,
        Value1014 = 1014,
        Value2001 = 2001,
        Value2002 = 2002,
        Value2003 = 2003,
        Value2004 = 2004,
        Value2005 = 2005,
        Value2006 = 2006,
        Value2007 = 2007,
        Value2008 = 2008,
        Value2009 = 2009,
        Value2010 = 2010,
        Value2011 = 2011
    }
}

namespace App.Import
{
    enum Status : int
    {
        Standard = 0,
        AllWide = 1,
        AllTall = 2,
        Zoom1x1 = 3,
        Zoom1x2 = 4,
        Zoom1xC = 5,
        Zoom2x1 = 6,
        ZoomCx1 = 7,
        Normal = Standard,
        Grid = Standard,
        Single = Zoom1x1,
        SideBySide = Zoom1x2,
        FullRow = Zoom1xC,
        Stacked = Zoom2x1,
        FullColumn = ZoomCx1
    }

    internal delegate void DataReceivedHandler(CellBinding ip, byte[] data);

    enum Channel : int
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2
    }

    enum Region : int
    {
        Text = 0,
        CurrentPrice = 1,
        OpenPrice = 2,
        HighPrice = 3,
        LowPrice = 4,
        Volume = 5,
        VolWap = 6,
        PreviousClose = 7,
        Quote = 8,
        ShareUnit = 9,
        ScaledPrice = 10
    }
}
