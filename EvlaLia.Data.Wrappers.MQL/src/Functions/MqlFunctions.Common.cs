/*
 * Implements the scripting language's math, output, timing, moving-average and chart-object
 * functions on top of the wrapper's chart model. Each method receives the script's arguments as an
 * object array, wraps them with Parameters and reads them in order with Next, so the order of the
 * Next calls must match the order of the script's arguments. Results are read from or written to
 * shared state on Wrapper (its current chart, other charts by id, the last error code, the start
 * time) and on the Random generator, Indicator and Expert members. The lowercase C-style math
 * names forward to the Math methods. Object functions find a chart by id or use Wrapper.Chart,
 * then find an MqlChartObject by name and read or write its properties; script overloads are told
 * apart by argument count or by the type of the first argument.
 */
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;
using System;
using System.Linq;
using System.Text;


namespace EvlaLia.Data.Wrappers.MQL.Functions
{
   public partial class MqlFunctions : MqlFunctionsDeclarations
   {
      /// <summary>
      /// Reads the base and then the exponent. Math.Pow follows IEEE rules, so a negative base with
      /// a fractional exponent gives NaN, and MathPow(2, 10) gives 1024.
      /// </summary>
      public override double MathPow(params object[] p)
      {
         var parameters = Parameters(p);
         double sourceValue = parameters.Next<double>();
         double power = parameters.Next<double>();
         return Math.Pow(sourceValue , power);
      }

      /// <summary>
      /// Random.Next has an exclusive upper bound, so results run from 0 to 32766. They come from
      /// whichever generator MathSrand last stored in Random.
      /// </summary>
      public override int MathRand(params object[] p)
      {
         return Random.Next(32767);
      }

      public override double MathRound(params object[] p)
      {
         var parameters = Parameters(p);
         double value = parameters.Next<double>();
         // Halves round away from zero, as in the script language: 2.5 gives 3 and -2.5 gives -3.
         return Math.Round(value, MidpointRounding.AwayFromZero);
      }

      /// <summary>
      /// The value goes straight to Math.Sin, which works in radians, so an argument of Math.PI / 2
      /// gives 1.
      /// </summary>
      public override double MathSin(params object[] p)
      {
         var parameters = Parameters(p);
         double seconds = parameters.Next<double>();
         return Math.Sin(seconds);
      }

      public override double MathSqrt(params object[] p)
      {
         // Math.Sqrt returns NaN for a negative argument rather than throwing, and NaN passes
         // through to the script unchanged.
         var parameters = Parameters(p);
         double value = parameters.Next<double>();
         return Math.Sqrt(value);
      }

      public override int MathSrand(params object[] p)
      {
         var parameters = Parameters(p);
         int seed = parameters.Next<int>();
         // Replacing the shared generator makes every later MathRand or rand call repeat the same
         // sequence for the same seed. Two calls to MathSrand(5) each restart that sequence from
         // its beginning.
         Random = new System.Random(seed);
         return 0;
      }

      public override double MathTan(params object[] p)
      {
         var parameters = Parameters(p);
         double value = parameters.Next<double>();
         return Math.Tan(value);
      }

      /// <summary>
      /// Each lowercase alias, from here to tan, passes its argument array unchanged to its Math
      /// counterpart, so both spellings share one implementation and the same argument order.
      /// </summary>
      public override double acos(params object[] p)
      {
         return MathArccos(p);
      }

      public override double asin(params object[] p)
      {
         return MathArcsin(p);
      }

      public override double atan(params object[] p)
      {
         return MathArctan(p);
      }

      public override double ceil(params object[] p)
      {
         return MathCeil(p);
      }

      public override double cos(params object[] p)
      {
         return MathCos(p);
      }

      public override double exp(params object[] p)
      {
         return MathExp(p);
      }

      public override double fabs(params object[] p)
      {
         return MathAbs(p);
      }

      public override double floor(params object[] p)
      {
         return MathFloor(p);
      }

      public override double fmax(params object[] p)
      {
         return MathMax(p);
      }

      public override double fmin(params object[] p)
      {
         return MathMin(p);
      }

      public override double fmod(params object[] p)
      {
         return MathMod(p);
      }

      public override double log(params object[] p)
      {
         return MathLog(p);
      }

      public override double log10(params object[] p)
      {
         return MathLog10(p);
      }

      public override double pow(params object[] p)
      {
         return MathPow(p);
      }

      public override int rand(params object[] p)
      {
         return MathRand(p);
      }

      public override double round(params object[] p)
      {
         return MathRound(p);
      }

      public override double sin(params object[] p)
      {
         return MathSin(p);
      }

      public override double sqrt(params object[] p)
      {
         return MathSqrt(p);
      }

      public override int srand(params object[] p)
      {
         return MathSrand(p);
      }

      public override double tan(params object[] p)
      {
         return MathTan(p);
      }

      public override int Alert(params object[] p)
      {
         // All arguments are joined with no separator, so Alert("Price ", 1.5) builds "Price 1.5".
         // Each value's own ToString supplies its text.
         StringBuilder builder = new StringBuilder();

         foreach (var item in p)
            builder.Append(item);

         // An alert is only recorded when an indicator is attached. It is added to that indicator
         // chart's Alerts list, and the call returns 0 either way.
         if (Indicator != null)
            Indicator.Chart.Alerts.Add(builder.ToString());

         return 0;
      }

      [NotImplementedAttribute]
      public override int CheckPointer(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override int Comment(params object[] p)
      {
         // Builds the same separator-free concatenation as Alert, but the text replaces the
         // chart's Comment instead of being appended to a list.
         StringBuilder builder = new StringBuilder();

         foreach (var item in p)
            builder.Append(item);

         // Both the indicator chart and the expert chart receive the text when both are set. When
         // neither is set the text is discarded and 0 is still returned.
         if (Indicator != null)
            Indicator.Chart.Comment = builder.ToString();

         if (Expert != null)
            Expert.Chart.Comment = builder.ToString();

         return 0;
      }

      [NotImplementedAttribute]
      public override int DebugBreak(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int ExpertRemove(params object[] p)
      {
         return 0;
      }

      public override int GetLastError(params object[] p)
      {
         // The error code lives on the wrapper, so any function that sets Wrapper.LastError is
         // seen here until ResetLastError sets it back to 0.
         return Wrapper.LastError;
      }

      [NotImplementedAttribute]
      public override int GetPointer(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override uint GetTickCount(params object[] p)
      {
         // Counts wall-clock milliseconds since Wrapper.Started. A wrapper started 2.5 seconds
         // earlier gives 2500. Because DateTime.Now is used, a change to the system clock shifts
         // the result.
         return (uint)(DateTime.Now - Wrapper.Started).TotalMilliseconds;
      }

      [NotImplementedAttribute]
      public override int HideTestIndicators(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int MessageBox(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override int PeriodSeconds(params object[] p)
      {
         var parameters = Parameters(p);
         // A missing timeframe argument takes PERIOD_CURRENT, the fallback given to Next, and so
         // resolves to the script chart's own period.
         ENUM_TIMEFRAMES timeframe = parameters.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);

         switch (timeframe)
         {
            case ENUM_TIMEFRAMES.PERIOD_CURRENT:
               // The current chart's period is held in minutes, so a 15-minute chart gives 15 * 60
               // = 900 seconds.
               return Wrapper.Chart.PeriodInMinutes * 60;

            case ENUM_TIMEFRAMES.PERIOD_D1:
               return (int)TimeSpan.FromDays(1).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_H1:
               return (int)TimeSpan.FromHours(1).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_H12:
               return (int)TimeSpan.FromHours(12).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_H2:
               return (int)TimeSpan.FromHours(2).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_H3:
               return (int)TimeSpan.FromHours(3).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_H4:
               return (int)TimeSpan.FromHours(4).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_H6:
               return (int)TimeSpan.FromHours(6).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_H8:
               return (int)TimeSpan.FromHours(8).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M1:
               return (int)TimeSpan.FromMinutes(1).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M10:
               return (int)TimeSpan.FromMinutes(10).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M12:
               return (int)TimeSpan.FromMinutes(12).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M15:
               return (int)TimeSpan.FromMinutes(15).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M2:
               return (int)TimeSpan.FromMinutes(2).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M20:
               return (int)TimeSpan.FromMinutes(20).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M3:
               return (int)TimeSpan.FromMinutes(3).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M30:
               return (int)TimeSpan.FromMinutes(30).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M4:
               return (int)TimeSpan.FromMinutes(4).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M5:
               return (int)TimeSpan.FromMinutes(5).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_M6:
               return (int)TimeSpan.FromMinutes(6).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_MN1:
               // A month is counted as a fixed 30 days, which is 2592000 seconds, whatever the
               // calendar month.
               return (int)TimeSpan.FromDays(30).TotalSeconds;

            case ENUM_TIMEFRAMES.PERIOD_W1:
               return (int)TimeSpan.FromDays(7).TotalSeconds;
         }

         // Any timeframe value that no case matches falls through to 60 seconds, the same as
         // PERIOD_M1.
         return 1 * 60;
      }

      public override bool PlaySound(params object[] p)
      {
         return false;
      }

      public override int Print(params object[] p)
      {
         StringBuilder builder = new StringBuilder();

         foreach (var item in p)
            builder.Append(item);

         // The concatenated text is added to the script chart's expert log, with no separator
         // between arguments.
         Wrapper.Chart.ExpertAdvisorLog.Add(builder.ToString());

         return 0;
      }

      [NotImplementedAttribute]
      public override int PrintFormat(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override bool RefreshRates(params object[] p)
      {
         return true;
      }

      public override int ResetLastError(params object[] p)
      {
         // Clears the code that GetLastError reads from the wrapper; it does not affect any other
         // state.
         Wrapper.LastError = 0;
         return 0;
      }

      [NotImplementedAttribute]
      public override long SeriesInfoInteger(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override int Sleep(params object[] p)
      {
         var parameters = Parameters(p);

         // A missing argument means 0 milliseconds. Thread.Sleep then blocks the calling thread
         // for the requested time, so the script's execution pauses with it.
         int milliseconds = parameters.Next(0);
         System.Threading.Thread.Sleep(milliseconds);

         return 0;
      }

      [NotImplementedAttribute]
      public override double TesterStatistics(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override int UninitializeReason(params object[] p)
      {
         return 0;
      }

      [NotImplementedAttribute]
      public override int WebRequest(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int ZeroMemory(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override string ErrorDescription(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override string SpeechText(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int guiAddMenu(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int guiRemoveAll(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int guiSetMenuTextColor(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int guiSetMenuBgColor(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override bool guiIsMenuClicked(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int guiChangeSymbol(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int guiCleanup(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int RGB(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override bool CompareDoubles(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override double SimpleMA(params object[] p)
      {
         // Averages the period elements ending at position, walking backwards from it. For
         // position 4 and period 3 the elements at indexes 4, 3 and 2 are summed and the total is
         // divided by 3.
         var parameters = this.Parameters(p);
         int position = parameters.Next<int>();
         int period = parameters.Next<int>();

         MqlArrayWrapper array = new MqlArrayWrapper(parameters.Next<object>());
         double resultValue = 0;

         // Returns 0 instead of averaging when period is zero or negative, or when fewer than
         // period elements exist at or before position. With period 3, the first position that can
         // be averaged is 2.
         if (position >= period - 1 && period > 0)
         {
            for (int i = 0; i < period; i++)
               resultValue += (double)array.Data[position - i];

            resultValue /= period;
         }

         return resultValue;
      }

      /// <summary>
      /// Fills resultDestination with a running simple average of source and returns rates_total,
      /// which the caller passes back as prev_calculated so that the next call only extends the
      /// buffer.
      /// </summary>
      public override int SimpleMAOnBuffer(params object[] p)
      {
         var parameters = this.Parameters(p);
         int rates_total = parameters.Next<int>();
         int prev_calculated = parameters.Next<int>();
         int begin = parameters.Next<int>();
         int period = parameters.Next<int>();
         MqlArrayWrapper source = new MqlArrayWrapper(parameters.Next<object>());
         MqlArrayWrapper resultDestination = new MqlArrayWrapper(parameters.Next<object>());

         // Nothing is written and 0 is returned when period is 1 or less, or when fewer than
         // period values lie between begin and rates_total.
         if (period <= 1 || rates_total - begin < period)
            return 0;

         int start;

         // On the first pass the opening average is summed directly from source[begin] through
         // source[begin + period - 1]. For begin 0 and period 3, start becomes 3 and the average
         // of source[0..2] is stored at index 2.
         if (prev_calculated == 0)
         {
            start = period + begin;
            double resultValue = 0;

            for (var i = begin; i < start; i++)
               resultValue += (double)source.Data[i];

            resultValue /= period;

            // The seed value at start - 1 is the one the incremental loop below builds on, so it
            // must be written before that loop runs.
            resultDestination.Data[start - 1] = resultValue;
         }
         else
            start = prev_calculated - 1;

         // Each new value adds the entering element and drops the one leaving the window. For
         // source 1, 2, 3, 4 and period 3, index 2 holds 2, and index 3 becomes 2 + (4 - 1) / 3 =
         // 3. On later calls, start is prev_calculated - 1, so the last bar is computed again.
         for (var i = start; i < rates_total; i++)
            resultDestination.Data[i] = (double)resultDestination.Data[i - 1] + ((double)source.Data[i] - (double)source.Data[i - period]) / period;

         return rates_total;
      }

      [NotImplementedAttribute]
      public override double ExponentialMA(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override double SmoothedMA(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override double LinearWeightedMA(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override double LinearWeightedMAOnBuffer(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override double ExponentialMAOnBuffer(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override double SmoothedMAOnBuffer(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override int MQLInfoInteger(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override string MQLInfoString(params object[] p)
      {
         var parameters = this.Parameters(p);
         // A missing property id falls back to MQL_PROGRAM_NAME. The program name is reported as a
         // fixed string, and the path and every other property give an empty string.
         ENUM_MQL_INFO_STRING property_id = parameters.Next(ENUM_MQL_INFO_STRING.MQL_PROGRAM_NAME);

         switch (property_id)
         {
            case ENUM_MQL_INFO_STRING.MQL_PROGRAM_NAME:
               return "EvlaLia";

            case ENUM_MQL_INFO_STRING.MQL_PROGRAM_PATH:
               return "";
         }

         return "";
      }

      [NotImplementedAttribute]
      public override int MQLSetInteger(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override bool MT5Initialize(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override bool MT5Shutdown(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override object MT5TerminalInfo(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override string MT5Version(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override bool MT5WaitForTerminal(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override object MT5CopyRatesFrom(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override object MT5CopyRatesFromPos(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override object MT5CopyRatesRange(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override object MT5CopyTicksFrom(params object[] p)
      {
         throw new NotImplementedException();
      }

      [NotImplementedAttribute]
      public override object MT5CopyTicksRange(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override bool ObjectCreate(params object[] p)
      {
         var parameters = this.Parameters(p);

         // The two script forms are told apart by the type of the first argument. A string first
         // argument means the short form that begins with the object name; anything else is
         // treated as a chart id followed by nine more values.
         if (!parameters[0].Is<string>())
         {
            // first overload, 10 parameters
            int chart_id = parameters.Next<object>(0).CastValue<int>();
            string object_name = parameters.Next("");
            ENUM_OBJECT type = parameters.Next(ENUM_OBJECT.OBJ_LABEL);
            int subwindow = parameters.Next(0);
            long time1 = parameters.Next(0L);
            double price1 = parameters.Next(0.0);
            long time2 = parameters.Next(0L);
            double price2 = parameters.Next(0.0);
            long time3 = parameters.Next(0L);
            double price3 = parameters.Next(0.0);

            // The chart id is read as a raw object and converted with CastValue to int before the
            // lookup. An unknown chart or a subwindow index with no window makes the call return
            // false without creating anything.
            MqlChart chart = this.Wrapper.GetChart(chart_id);
            if (chart == null)
               return false;

            MqlChartWindow window = chart.Windows.GetAtOrDefault(subwindow);

            if (window == null)
               return false;

            // An object with the same name in the target window is reused instead of duplicated,
            // so calling ObjectCreate again with the same name overwrites its type and all three
            // anchor points.
            MqlChartObject chartObject = window.Objects.Get(object_name);

            if (chartObject == null)
            {
               chartObject = new MqlChartObject { Name = object_name };
               window.Objects.Add(chartObject);
            }

            chartObject.Type = type;
            // Anchor times arrive as the script's numeric datetime values and are converted with
            // FromMqlDateTime before being stored. Prices are stored unchanged.
            chartObject.Time1 = time1.FromMqlDateTime();
            chartObject.Price1 = price1;
            chartObject.Time2 = time2.FromMqlDateTime();
            chartObject.Price2 = price2;
            chartObject.Time3 = time3.FromMqlDateTime();
            chartObject.Price3 = price3;

            return true;
         }

         // second overload, 9 parameters
         string object_name1 = parameters.Next("");
         ENUM_OBJECT type1 = parameters.Next(ENUM_OBJECT.OBJ_LABEL);
         int subwindow1 = parameters.Next(0);
         long time11 = parameters.Next(0L);
         double price11 = parameters.Next(0.0);
         long time21 = parameters.Next(0L);
         double price21 = parameters.Next(0.0);
         long time31 = parameters.Next(0L);
         double price31 = parameters.Next(0.0);

         // The short form always targets the script's own chart.
         MqlChart chart1 = this.Wrapper.Chart;
         // Only the subwindow is chosen here; a subwindow index with no window returns false,
         // exactly as in the chart-id form.
         MqlChartWindow window1 = chart1.Windows.GetAtOrDefault(subwindow1);

         if (window1 == null)
            return false;

         MqlChartObject chartObject1 = window1.Objects.Get(object_name1);

         if (chartObject1 == null)
         {
            chartObject1 = new MqlChartObject { Name = object_name1 };
            window1.Objects.Add(chartObject1);
         }

         chartObject1.Type = type1;
         chartObject1.Time1 = time11.FromMqlDateTime();
         chartObject1.Price1 = price11;
         chartObject1.Time2 = time21.FromMqlDateTime();
         chartObject1.Price2 = price21;
         chartObject1.Time3 = time31.FromMqlDateTime();
         chartObject1.Price3 = price31;

         return true;
      }

      public override bool ObjectDelete(params object[] p)
      {
         var parameters = this.Parameters(p);

         // Exactly two arguments select the chart-id form. Any other count, including one, is read
         // as the name-only form on the script's own chart.
         if (parameters.Count == 2)
         {
            // first overload, 2 parameters
            long chart_id = parameters.Next(0L);
            string object_name = parameters.Next("");

            MqlChart chart = this.Wrapper.GetChart(chart_id);
            if (chart == null)
               return false;

            // The search covers the chart's Objects sequence and removes only the first object
            // with a matching name. Removal goes through DeleteObject on the chart rather than
            // through a window.
            MqlChartObject chartObject = chart.Objects.FirstOrDefault(x => x.Name == object_name);
            if (chartObject == null)
               return false;

            chart.DeleteObject(chartObject);

            return true;
         }

         // second overload, 1 parameter
         string object_name1 = parameters.Next("");
         // The name-only form always targets Wrapper.Chart and returns false when no object there
         // carries the name.
         MqlChart chart1 = this.Wrapper.Chart;
         MqlChartObject chartObject1 = chart1.Objects.FirstOrDefault(x => x.Name == object_name1);

         if (chartObject1 == null)
            return false;

         chart1.DeleteObject(chartObject1);

         return true;
      }

      public override string ObjectDescription(params object[] p)
      {
         var parameters = this.Parameters(p);
         string name = parameters.Next<string>();
         // The object is looked up by name on the script's own chart. A missing object yields null
         // rather than an empty string.
         MqlChartObject chartObject = this.Wrapper.Chart.GetObject(name);

         if (chartObject == null)
            return null;

         return chartObject.Description;
      }

      public override int ObjectFind(params object[] p)
      {
         var parameters = this.Parameters(p);

         // Overloads are chosen by count as in ObjectDelete: two arguments mean chart id and name,
         // and any other count means name only.
         if (parameters.Count == 2)
         {
            // first overload, 2 parameters
            long chart_id = parameters.Next(0L);
            string object_name = parameters.Next("");

            MqlChart chart = this.Wrapper.GetChart(chart_id);
            if (chart == null)
               return -1;

            // The result is the zero-based position of the first object with that name in a list
            // snapshot of the chart's objects, or -1 when the chart or the object is missing.
            var objects = chart.Objects.ToList();
            MqlChartObject chartObject = objects.FirstOrDefault(x => x.Name == object_name);

            if (chartObject == null)
               return -1;

            return objects.IndexOf(chartObject);
         }

         // second overload, 1 parameters
         string object_name1 = parameters.Next("");
         MqlChart chart1 = this.Wrapper.Chart;
         var objects1 = chart1.Objects.ToList();
         MqlChartObject chartObject1 = objects1.FirstOrDefault(x => x.Name == object_name1);

         if (chartObject1 == null)
            return -1;

         return objects1.IndexOf(chartObject1);
      }

      public override double ObjectGet(params object[] p)
      {
         var parameters = this.Parameters(p);

         string name = parameters.Next("");
         ENUM_OBJECT_PROPERTY property_id = parameters.Next(ENUM_OBJECT_PROPERTY.OBJPROP_TIME1);
         // A missing object gives 0. Otherwise the property is read with a default of 0 and
         // converted to double by CastValue, so integer and time properties come back as doubles
         // too.
         MqlChartObject chartObject = this.Wrapper.Chart.GetObject(name);

         if (chartObject == null)
            return 0;

         return chartObject.GetProperty(property_id, 0).CastValue<double>();
      }

      public override double ObjectGetDouble(params object[] p)
      {
         var parameters = this.Parameters(p);
         // Five arguments correspond to the script form that returns its value through a
         // by-reference parameter, and that form throws NotSupportedException here.
         if (parameters.Count == 5)
         {
            throw new NotSupportedException("Ref parameters aren't supported yet");
         }

         long chart_id = parameters.Next<long>();
         string object_name = parameters.Next("");
         ENUM_OBJECT_PROPERTY_DOUBLE property_id = parameters.Next(ENUM_OBJECT_PROPERTY_DOUBLE.OBJPROP_PRICE);
         int modifier = parameters.Next<int>();

         MqlChart chart = this.Wrapper.GetChart(chart_id);
         if (chart == null)
            return 0;

         MqlChartObject chartObject = chart.GetObject(object_name);
         if (chartObject == null)
            return 0;

         // A modifier of 0, which is also what an omitted modifier reads as, uses the plain
         // property lookup. Any other modifier, such as a level number, uses the indexed lookup
         // with the same 0 default.
         if (modifier == 0)
            return (double)chartObject.GetProperty(property_id, 0d);

         return (double)chartObject.GetProperty(property_id, modifier, 0d);
      }

      public override string ObjectGetFiboDescription(params object[] p)
      {
         var parameters = this.Parameters(p);

         string name = parameters.Next("");

         int index = parameters.Next<int>();
         MqlChartObject chartObject = this.Wrapper.Chart.GetObject(name);

         if (chartObject == null)
            return null;

         // The level's property is found by offsetting from OBJPROP_FIRSTLEVEL by index, so index
         // 0 reads OBJPROP_FIRSTLEVEL and index 2 reads the enum member two after it. A property
         // that is not set yields an empty string.
         var property_id = ENUM_OBJECT_PROPERTY.OBJPROP_FIRSTLEVEL + index;
         return (string)chartObject.GetProperty(property_id, "");
      }

      public override long ObjectGetInteger(params object[] p)
      {
         var parameters = this.Parameters(p);
         // Follows the same pattern as ObjectGetDouble: the five-argument by-reference form
         // throws, and a missing chart or object gives 0.
         if (parameters.Count == 5)
         {
            throw new NotSupportedException("Ref parameters aren't supported yet");
         }

         long chart_id = parameters.Next<long>();
         string objectName = parameters.Next("");
         ENUM_OBJECT_PROPERTY_INTEGER propertyId = parameters.Next(ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_COLOR);
         int modifier = parameters.Next<int>();

         MqlChart chart = this.Wrapper.GetChart(chart_id);
         if (chart == null)
            return 0;

         MqlChartObject chartObject = chart.GetObject(objectName);
         if (chartObject == null)
            return 0;

         // The stored value is converted to long with CastValue, so a colour or a time kept in
         // another numeric type still comes back as a long.
         if (modifier == 0)
            return chartObject.GetProperty(propertyId, 0).CastValue<long>();

         return chartObject.GetProperty(propertyId, modifier, 0).CastValue<long>();
      }

      [NotImplementedAttribute]
      public override int ObjectGetShiftByValue(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override string ObjectGetString(params object[] p)
      {
         var parameters = this.Parameters(p);
         // Missing charts or objects give null here, and an unset property also yields null
         // because null is the default passed to GetProperty.
         if (parameters.Count == 5)
         {
            throw new NotSupportedException("ObjectGetString: Ref parameters aren't supported yet");
         }

         long chart_id = parameters.Next<long>();
         string object_name = parameters.Next("");
         ENUM_OBJECT_PROPERTY_STRING property_id = parameters.Next(ENUM_OBJECT_PROPERTY_STRING.OBJPROP_TEXT);
         int modifier = parameters.Next<int>();

         MqlChart chart = this.Wrapper.GetChart(chart_id);
         if (chart == null)
            return null;

         MqlChartObject chartObject = chart.GetObject(object_name);
         if (chartObject == null)
            return null;

         if (modifier == 0)
            return (string)chartObject.GetProperty(property_id, null);

         return (string)chartObject.GetProperty(property_id, modifier, null);
      }

      [NotImplementedAttribute]
      public override long ObjectGetTimeByValue(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override double ObjectGetValueByShift(params object[] p)
      {
         var parameters = this.Parameters(p);
         string object_name = parameters.Next("");
         int shift = parameters.Next<int>();
         MqlChartObject chartObject = this.Wrapper.Chart.GetObject(object_name);

         if (chartObject == null)
            return 0;

         // The shift is used as an index into the chart's Bars collection; a shift with no bar
         // gives 0, as does a missing object.
         MqlChartBar bar = Wrapper.Chart.Bars.GetAtOrDefault(shift);

         if (bar == null)
            return 0;

         // The object's value is computed by the chart for the bar's time, so the result depends
         // on that bar's timestamp and not on its prices.
         return Wrapper.Chart.GetObjectValueAt(chartObject, bar.Time);
      }

      [NotImplementedAttribute]
      public override double ObjectGetValueByTime(params object[] p)
      {
         throw new NotImplementedException();
      }

      public override bool ObjectMove(params object[] p)
      {
         var parameters = this.Parameters(p);
         string object_name = parameters.Next("");
         int point_index = parameters.Next<int>();
         long time = parameters.Next<long>();
         double price = parameters.Next<double>();
         MqlChartObject chartObject = this.Wrapper.Chart.GetObject(object_name);

         if (chartObject == null)
            return false;

         // Time and price properties are reached by offsetting from OBJPROP_TIME1 and
         // OBJPROP_PRICE1 by point_index * 2. Point 0 moves TIME1 and PRICE1, and point 1 moves
         // the members two places after each.
         var time_property = ENUM_OBJECT_PROPERTY.OBJPROP_TIME1 + point_index * 2;
         var price_property = ENUM_OBJECT_PROPERTY.OBJPROP_PRICE1 + point_index * 2;

         // The time is stored as the long value received, without the FromMqlDateTime conversion
         // that ObjectCreate applies.
         chartObject.SetProperty(time_property, time);
         chartObject.SetProperty(price_property, price);

         return true;
      }

      public override string ObjectName(params object[] p)
      {
         var parameters = this.Parameters(p);
         int index = parameters.Next<int>();
         // Only the script's own chart is listed, so the index counts objects on Wrapper.Chart
         // regardless of which window holds them.
         var objects = this.Wrapper.Chart.Objects.ToList();
         // The index is taken over a snapshot of the script chart's objects. An index out of
         // range gives null.
         MqlChartObject chartObject = objects.GetAtOrDefault(index);

         if (chartObject == null)
            return null;

         return chartObject.Name;
      }
   }
}
