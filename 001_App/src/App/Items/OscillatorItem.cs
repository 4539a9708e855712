/*
 * Formula that also carries an integer period, which both constructors copy and the serialized
 * form appends.
 */
using System.Text;

namespace App.Items
{
    public class OscillatorItem : Formula
    {
        protected int period;

        public OscillatorItem()
            : base()
        { }

        public OscillatorItem(ClassEditor _from)
            : base(_from)
        {
            // The period comes from the editor's selected mode.
            period = _from.SelectedMode;
        }

        public OscillatorItem(OscillatorItem _from)
            : base(_from)
        {
            period = _from.Period;
        }

        public override string Serialized
        {
            get
            {
                System.Text.StringBuilder strX = new System.Text.StringBuilder();
                // Example: base form "X" and period 5 give "X%5%".
                strX.Append(base.Serialized + "%");
                strX.Append(period.ToString() + "%");
                return strX.ToString();
            }
        }

        public int Period
        {
            get { return period; }
            set { period = value; }
        }
    }
}
