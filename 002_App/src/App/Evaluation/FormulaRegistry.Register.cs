namespace App.Evaluation {
    internal partial class FormulaRegistry {
        public void Register(string name, ArgumentFunction function, RangeFunction range, string signature) {
            Register(name, function, range, signature, "null", true);
        }
        public void Register(string name, ArgumentFunction function, RangeFunction range, string signature, string description) {
            Register(name, function, range, signature, description, true);
        }
        /// <summary>
        /// The signature is "{return type}{bar offset}_{argument types}[_{cache slots}]", e.g.
        /// "D1_ID_3": a number, offset 1, an int period then a number, three cache slots. "+"
        /// after a type makes the argument list variadic; the slot count defaults to 1. The
        /// positions of the I/J (period) arguments follow the offset in ArgumentIndexes.
        /// </summary>
        public void Register(string name, ArgumentFunction function, RangeFunction range, string signature, string description, bool listed) {
            string[] parts = signature.Split('_');
            int offset = int.Parse(parts[0].Substring(1));
            string types = parts.Length > 1 ? parts[1] : "";
            int slots = (parts.Length > 2 && parts[2].Length > 0) ? int.Parse(parts[2]) : 1;
            System.Collections.Generic.List<int> argumentIndexes = new System.Collections.Generic.List<int>();
            argumentIndexes.Add(offset);
            int arity = types.Length;
            for (int i = 0; i < types.Length; i++) {
                if (types[i] == '+') {
                    arity = -1;
                } else if (types[i] == 'I' || types[i] == 'J') {
                    argumentIndexes.Add(i);
                }
            }
            indexes[name] = nextIndex;
            counts[name] = arity;
            lengths[name] = slots;
            entries.Add(new FunctionEntry(name, arity, function, range, argumentIndexes.ToArray(), listed ? 1 : 0));
            nextIndex++;
        }
    }
}
