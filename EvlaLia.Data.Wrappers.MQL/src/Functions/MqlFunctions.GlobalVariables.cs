/*
 * Implements MQL-style built-in functions against a shared wrapper: chart property setters and
 * coordinate conversion, number and string conversions, the event timer, a name-keyed store of
 * global variables, and indicator buffers and properties. Most functions build a
 * FunctionParameters reader over the caller's argument array and take arguments in order with
 * Next, each call supplying a default. All state lives on Wrapper: charts, the global-variable
 * dictionary, the timer span, the simulation clock and, for indicators, buffers, levels and
 * limits. Indicator functions need the wrapper to be an MqlWrapperIndicator.
 */
using System;
using System.Linq;
using System.Globalization;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions : MqlFunctionsDeclarations
    {
        /// <summary>
        /// Reads chart id, property, an optional sub-window and the value, in that order. A
        /// sub-window that GetAtOrDefault does not resolve falls back to window 0. The result is
        /// true whatever the property.
        /// </summary>
        public override bool ChartSetInteger(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long chart_id = parameters.Next(0L);
            ENUM_CHART_PROPERTY_INTEGER prop_id = parameters.Next(ENUM_CHART_PROPERTY_INTEGER.CHART_BRING_TO_TOP);
            int sub_window = 0;
            // The sub-window is read only when four arguments are passed; with three, the third
            // argument is the value, so the call targets window 0.
            if (parameters.Count == 4) sub_window = parameters.Next(0);
            long param = parameters.Next(0L);
            MqlChart chart = Wrapper.GetChart(chart_id);
            MqlChartWindow window = chart.Windows.GetAtOrDefault(sub_window) ?? chart.Windows[0];
            window.SetProperty(prop_id, param);
            return true;
        }

        /// <summary>
        /// Same argument order and window fallback as ChartSetInteger. The sub-window is read as
        /// unsigned and cast to int for the lookup.
        /// </summary>
        public override bool ChartSetString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long chart_id = parameters.Next(0L);
            ENUM_CHART_PROPERTY_STRING prop_id = parameters.Next(ENUM_CHART_PROPERTY_STRING.CHART_COMMENT);
            uint sub_window = 0;
            if (parameters.Count == 4) sub_window = parameters.Next(0U);
            string param = parameters.Next("");
            MqlChart chart = Wrapper.GetChart(chart_id);
            MqlChartWindow window = chart.Windows.GetAtOrDefault((int)sub_window) ?? chart.Windows[0];
            window.SetProperty(prop_id, param);
            return true;
        }

        public override string ChartSymbol(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long chart_id = parameters.Next(0L);
            MqlChart chart = Wrapper.GetChart(chart_id);
            return chart.Symbol.Name;
        }

        /// <summary>
        /// Results go back into the caller's array as output arguments: the time in slot 4 as an
        /// MQL datetime and the price in slot 5. The caller must therefore pass at least six
        /// elements.
        /// </summary>
        public override bool ChartXYToTimePrice(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long chart_id = parameters.Next(0L);
            int x = parameters.Next(0);
            int y = parameters.Next(0);
            int window = parameters.Next(0);
            MqlChart chart = Wrapper.GetChart(chart_id);
            MqlChartWindow chart_window = chart.Windows.GetAtOrDefault(window) ?? chart.Windows[0];
            System.DateTime time = chart_window.XToDateTime(x);
            var price = chart_window.YToPrice(y);
            // These slots are written on p directly, not through the reader, so the caller sees
            // the new values in its own array.
            p[4] = MqlExtentions.ToMqlDateTime(time);
            p[5] = price;
            return true;
        }

        /// <summary>
        /// Ignores its arguments and reports the period of the wrapper's current chart in minutes.
        /// </summary>
        public override int Period(params object[] p)
        {
            return Wrapper.Chart.PeriodInMinutes;
        }

        public override string CharToStr(params object[] p)
        {
            return CharToString(p);
        }

        public override string CharToString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            int value = parameters.Next(0);
            // The integer is cast to a single char, so 65 gives "A".
            return new string((char)value, 1);
        }

        public override string DoubleToStr(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            double value = parameters.Next(0.0);
            // When no digit count is passed, 8 places are used.
            int count = parameters.Next(8);
            // Zero or negative digits round to a whole number, so 2.7 gives "3" and -2.7 gives "-3".
            if (count <= 0) return Math.Round(value, MidpointRounding.AwayFromZero).ToString("F0", CultureInfo.InvariantCulture);
            // Trailing zeros are kept, so 1.5 with 2 digits gives "1.50". The decimal separator
            // is always '.'.
            return value.ToString("F" + count, CultureInfo.InvariantCulture);
        }

        public override string DoubleToString(params object[] p)
        {
            return DoubleToStr(p);
        }

        public override string EnumToString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // An enum member gives its name, for example "PERIOD_H1". A plain number, the form
            // scripts use for the built-in constants, gives its digits.
            return parameters.Next<object>(0).ToString();
        }

        /// <summary>
        /// Left-pads the number with the fill character until it reaches the requested length. For
        /// example, 42 with length 5 and '0' gives "00042". Length 0 means no padding, the default
        /// fill is a space, and longer numbers are not cut.
        /// </summary>
        public override string IntegerToString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            var value = parameters.Next(0L).ToString();
            var length = parameters.Next(0);
            var format = parameters.Next(' ');
            while (value.Length < length) value = format + value;
            return value;
        }

        public override double NormalizeDouble(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            double value = parameters.Next(0.0);
            int digits = parameters.Next(0);
            // Zero or negative digits round to a whole number, so 2.7 gives 3.
            if (digits <= 0) return Math.Round(value, MidpointRounding.AwayFromZero);
            return value.ToString("0." + new string('#', digits)).ToDouble();
        }

        public override double StrToDouble(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string value = parameters.Next("");
            return value.ToDouble();
        }

        public override int StrToInteger(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string value = parameters.Next("");
            return value.ToInt32();
        }

        public override long StrToTime(params object[] p)
        {
            return StringToTime(p);
        }

        /// <summary>
        /// One generator per MqlFunctions instance, shared by every call on it.
        /// </summary>
        private System.Random Random = new System.Random();

        public MqlFunctions(MqlWrapper wrapper)
        {
            // Every function reads and writes its state through this wrapper.
            Wrapper = wrapper;
        }

        /// <summary>
        /// Null when the wrapper is not an indicator wrapper. The indicator functions below
        /// dereference it, so they need an indicator wrapper.
        /// </summary>
        protected MqlWrapperIndicator Indicator => Wrapper as MqlWrapperIndicator;

        protected MqlWrapperExpert Expert => Wrapper as MqlWrapperExpert;

        /// <summary>
        /// Each call makes a fresh reader, so a function always starts reading from the first
        /// argument.
        /// </summary>
        internal FunctionParameters Parameters(object[] values)
        {
            return new FunctionParameters(Wrapper, values);
        }

        public override int EventKillTimer(params object[] p)
        {
            // A zero span is how a stopped timer is represented. The return value is always 0.
            Wrapper.EventTimerTimeSpan = TimeSpan.FromSeconds(0);
            return 0;
        }

        public override bool EventSetMillisecondTimer(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            var timer_time = parameters.Next(0);
            // The count is in milliseconds, so 500 sets a half-second timer.
            Wrapper.EventTimerTimeSpan = TimeSpan.FromMilliseconds(timer_time);
            return true;
        }

        public override bool EventSetTimer(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            var timer_time = parameters.Next(0);
            // The count is in whole seconds, so 2 sets a two-second timer.
            Wrapper.EventTimerTimeSpan = TimeSpan.FromSeconds(timer_time);
            return true;
        }

        public override bool GlobalVariableCheck(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // The name goes through DefaultValue("") before the dictionary lookup.
            string name = parameters.Next("").DefaultValue("");
            return Wrapper.GlobalVariables.ContainsKey(name);
        }

        public override bool GlobalVariableDel(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("").DefaultValue("");
            // The result is true only when a variable with this name existed and was removed.
            return Wrapper.GlobalVariables.Remove(name);
        }

        public override double GlobalVariableGet(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("").DefaultValue("");
            MqlGlobalVariable variable = Wrapper.GlobalVariables.GetValue(name);
            // A missing variable reads as 0, the same as one that holds 0, so use
            // GlobalVariableCheck to tell them apart.
            if (variable == null) return 0;
            return variable.Value;
        }

        public override string GlobalVariableName(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            int index = parameters.Next(0);
            // Indexes refer to the names in sorted order, not insertion order, so a given index
            // can point to a different variable after any add or delete. An index out of range
            // gives "".
            MqlGlobalVariable[] variables = Wrapper.GlobalVariables.Values.OrderBy(x => x.Name).ToArray();
            MqlGlobalVariable variable = variables.GetAtOrDefault(index);
            if (variable == null) return "";
            return variable.Name;
        }

        public override int GlobalVariablesDeleteAll(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string prefix_name = parameters.Next("");
            long limit_data = parameters.Next(0L);
            // An empty prefix matches every name. A zero limit_data deletes all matches; otherwise
            // only variables created strictly before limit_data are deleted.
            MqlGlobalVariable[] variables = Wrapper.GlobalVariables.Values.Where(x => x.Name.StartsWith(prefix_name))
                .Where(x => limit_data == 0 || x.Created < MqlExtentions.FromMqlDateTime(limit_data)).ToArray();
            foreach (MqlGlobalVariable variable in variables) Wrapper.GlobalVariables.Remove(variable.Name);
            return variables.Length;
        }

        public override long GlobalVariableSet(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("").DefaultValue("");
            double value = parameters.Next(0.0);
            MqlGlobalVariable variable = Wrapper.GlobalVariables.GetValue(name);
            // A new variable is stamped with the current simulation time. An existing one keeps
            // its first Created time, so the return value is always the original creation time.
            if (variable == null)
            {
                variable = new MqlGlobalVariable { Name = name, Value = value, Created = Wrapper.Simulation.DateTime };
                Wrapper.GlobalVariables[name] = variable;
            }
            else
            {
                variable.Value = value;
            }
            return MqlExtentions.ToMqlDateTime(variable.Created);
        }

        /// <summary>
        /// Compare-and-set: the value is replaced only when the variable exists and its current
        /// value equals check exactly. A missing name returns false and creates nothing.
        /// </summary>
        public override bool GlobalVariableSetOnCondition(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("").DefaultValue("");
            double value = parameters.Next(0.0);
            double @check = parameters.Next(0.0);
            MqlGlobalVariable variable = Wrapper.GlobalVariables.GetValue(name);
            if (variable == null) return false;
            if (variable.Value != check) return false;
            variable.Value = value;
            return true;
        }

        public override int GlobalVariablesFlush(params object[] p)
        {
            // Nothing is persisted, so this returns 0.
            return 0;
        }

        public override int GlobalVariablesTotal(params object[] p)
        {
            // The total includes temporary variables.
            return Wrapper.GlobalVariables.Count;
        }

        /// <summary>
        /// Creates a variable flagged temporary with value 0.0 only when the name is unused. An
        /// existing variable is left as it is and the result is false.
        /// </summary>
        public override bool GlobalVariableTemp(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("").DefaultValue("");
            MqlGlobalVariable variable = Wrapper.GlobalVariables.GetValue(name);
            if (variable != null) return false;
            variable = new MqlGlobalVariable()
            {
                Name = name,
                Value = 0.0,
                Created = Wrapper.Simulation.DateTime,
                IsTemporary = true
            };
            Wrapper.GlobalVariables[name] = variable;
            return true;
        }

        public override long GlobalVariableTime(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("").DefaultValue("");
            MqlGlobalVariable variable = Wrapper.GlobalVariables.GetValue(name);
            // A missing name gives 0 rather than a datetime.
            if (variable == null) return 0;
            return MqlExtentions.ToMqlDateTime(variable.Created);
        }

        public override bool IndicatorBuffers(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Resizes the buffer list to the count, keeping existing buffers. For example, 3
            // buffers and count 5 appends two new ones, while count 1 removes the last two. The
            // default count is 1.
            int count = parameters.Next(1);
            while (Indicator.Buffers.Count > count) Indicator.Buffers.RemoveAt(Indicator.Buffers.Count - 1);
            for (int i = Indicator.Buffers.Count; i < count; i++) Indicator.Buffers.Add(new MqlIndicatorBuffer());
            return true;
        }

        public override int IndicatorCounted(params object[] p)
        {
            // Returns the Counted value of the indicator's chart.
            return Indicator.Chart.Counted;
        }

        public override int IndicatorDigits(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Stores the digit count on the indicator, default 1, and always returns 0.
            int digits = parameters.Next(1);
            Indicator.Digits = digits;
            return 0;
        }

        public override bool IndicatorSetDouble(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            ENUM_CUSTOMIND_PROPERTY_DOUBLE prop_id;
            double prop_value;
            // The two-argument form sets only the minimum or maximum. Any other property returns
            // false without changing anything.
            if (parameters.Count == 2)
            {
                prop_id = parameters.Next(ENUM_CUSTOMIND_PROPERTY_DOUBLE.INDICATOR_MAXIMUM);
                prop_value = parameters.Next(0.0);
                switch (prop_id)
                {
                    case ENUM_CUSTOMIND_PROPERTY_DOUBLE.INDICATOR_MINIMUM:
                        Indicator.Minimum = prop_value;
                        return true;
                    case ENUM_CUSTOMIND_PROPERTY_DOUBLE.INDICATOR_MAXIMUM:
                        Indicator.Maximum = prop_value;
                        return true;
                }

                return false;
            }
            
            // The three-argument form reads a modifier that serves as the level index. For
            // example, (INDICATOR_LEVELVALUE, 1, 30.0) sets the second level to 30. A missing
            // level or any other property returns false.
            prop_id = parameters.Next(ENUM_CUSTOMIND_PROPERTY_DOUBLE.INDICATOR_LEVELVALUE);
            var prop_modifier = parameters.Next(0);
            prop_value = parameters.Next(0.0);
            switch (prop_id)
            {
                case ENUM_CUSTOMIND_PROPERTY_DOUBLE.INDICATOR_LEVELVALUE:
                {
                    var level = Indicator.Levels.GetAtOrDefault(prop_modifier);
                    if (level == null) return false;
                    level.Value = prop_value;
                    return true;
                }
            }

            return false;
        }
    }
}
