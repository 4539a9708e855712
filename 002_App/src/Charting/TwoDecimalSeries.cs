/*
 * Adapts an ExpressionEngine to a value source whose values format as "F2", two decimal places.
 * One EvaluationInput, built from the name in the constructor, is reused: each call overwrites its
 * series, index and etn before passing it to the engine, so each call's input replaces the one
 * before it.
 */
using c;
using Telemetry;
using j;

namespace Charting
{
    internal class TwoDecimalSeries : ValueSourceBase
    {
        public TwoDecimalSeries(int id, string name, string label, ExpressionEngine engine) : base(id, name, label)
        {
            cxg = engine;
            cxh = new EvaluationInput(name);
            bcm = "F2";
        }

        public ExpressionEngine Engine
        {
            get { return cxg; }
        }

        public EvaluationResult EvaluateAt(SeriesBase series, int index)
        {
            cxh.eti = series;
            cxh.etj = index;
            cxh.etn = null;
            return (EvaluationResult)cxg.__n36a9e7f1c95b82ffb99743e0(cxh);
        }

        public override double Evaluate(SeriesPoint point)
        {
            EvaluationResult result = EvaluateAt(point.ejp, point.ejq);
            return result.ete;
        }

        protected override EvaluationOutcome Outcome
        {
            get
            {
                cxh.etn = null;
                EvaluationRequest request = new EvaluationRequest(cxh);
                // Unlike EvaluateAt, this wraps cxh in an EvaluationRequest; the result is kept in
                // bco, and a null result is replaced by EvaluationOutcome.esz.
                bco = (EvaluationOutcome)(cxg.__n36a9e7f1c95b82ffb99743e0(request));
                if (bco == null)
                {
                    bco = EvaluationOutcome.esz;
                }
                return bco;
            }
        }

        public override string Format(SourceRequest request)
        {
            return bcm;
        }
    }
}
