/*
 * Implements MQL-style functions on the partial MqlFunctions class: indicator property setters,
 * fixed-answer terminal status queries, bar lookups and technical indicators. Every function reads
 * its dynamic arguments in call order through the reader returned by Parameters, where
 * Next(default) yields the next argument or the given default. Indicator functions build a cache
 * key from their arguments, get a calculation cache from Wrapper and, when it is empty, fill it in
 * one pass over the chart's bars. That pass runs from the last array index toward index 0, and
 * results are stored under the bar index. Later calls with the same key only read the cached value
 * at the requested shift, with 0.0 when none is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using IO = System.IO;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
	public partial class MqlFunctions
	{
		/// <summary>
		/// Accepts two argument shapes. With two arguments they are a property id and a value. With
		/// any other count they are a property id, a level index and a value, used for per-level
		/// settings. A property that no case handles returns false.
		/// </summary>
		public override bool IndicatorSetInteger(params dynamic[] p)
		{
			var wParams = this.Parameters(p);

			var iPropertyId = ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_DIGITS;
			int iValue = 0;
			if(wParams.Count == 2) {
				iPropertyId = wParams.Next(ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_DIGITS);
				iValue = wParams.Next(0);
				switch(iPropertyId) {
					case ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_DIGITS:
						Indicator.Digits = iValue;
						return true;
					case ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_HEIGHT:
						Indicator.Height = iValue;
						return true;
					case ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_LEVELS:
						// Only grows the level list up to iValue and never removes levels; with 2
						// existing levels and iValue 5, three new default levels are added, while
						// iValue 1 changes nothing.
						for(int i = Indicator.Levels.Count; i < iValue; i++) Indicator.Levels.Add(new MqlIndicatorLevel());
						return true;
				}
			} else {
				iPropertyId = wParams.Next(ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_LEVELCOLOR);

				int iLevelId = wParams.Next(0);
				int iColor = wParams.Next(0);
				switch(iPropertyId) {
					case ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_LEVELCOLOR:
						// GetAtOrDefault yields null for an index outside the list, so setting a
						// level that INDICATOR_LEVELS has not created returns false.
						var wLevel = Indicator.Levels.GetAtOrDefault(iLevelId, null);
						if(wLevel==null) return false;
						wLevel.Color = MqlExtentions.FromMqlColor(iColor);
						return true;
					case ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_LEVELSTYLE:
						wLevel = Indicator.Levels.GetAtOrDefault(iLevelId, null);
						if(wLevel == null) return false;
						// Reads the third argument again, this time as a line style, rather than
						// using the integer already taken by Next.
						wLevel.Style = wParams[2].Get(ENUM_LINE_STYLE.STYLE_SOLID);
						return true;
					case ENUM_CUSTOMIND_PROPERTY_INTEGER.INDICATOR_LEVELWIDTH:
						wLevel = Indicator.Levels.GetAtOrDefault(iLevelId, null);
						if(wLevel == null) return false;
						// In this shape the third argument, read into iColor, holds the width.
						wLevel.Width = iColor;
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Mirrors IndicatorSetInteger: two arguments set the short name, and any other count is
		/// read as property, level index and text.
		/// </summary>
		public override bool IndicatorSetString(params dynamic[] p)
		{
			var wParams = this.Parameters(p);

			if(wParams.Count == 2) {
				var iPropertyId = wParams.Next(ENUM_CUSTOMIND_PROPERTY_STRING.INDICATOR_SHORTNAME);
				string sValue = wParams.Next("");

				switch(iPropertyId) {
					case ENUM_CUSTOMIND_PROPERTY_STRING.INDICATOR_SHORTNAME:
						Indicator.Name = sValue;
						return true;
				}
			} else {
				var iPropertyId = wParams.Next(ENUM_CUSTOMIND_PROPERTY_STRING.INDICATOR_LEVELTEXT);
				int iLevelId = wParams.Next(0);
				string sValue = wParams.Next("");

				switch(iPropertyId) {
					case ENUM_CUSTOMIND_PROPERTY_STRING.INDICATOR_LEVELTEXT:
						var wLevel = Indicator.Levels.GetAtOrDefault(iLevelId, null);
						if(wLevel == null) return false;
						wLevel.Text = sValue;
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the same Name that INDICATOR_SHORTNAME sets; the return value is always 0.
		/// </summary>
		public override int IndicatorShortName(params dynamic[] p)
		{
			var wParams = this.Parameters(p);

			string sName = wParams.Next("");
			this.Indicator.Name = sName;
			return 0;
		}

		/// <summary>
		/// The status queries from here to IsTradeContextBusy ignore their arguments and return
		/// constants, so code built on them always sees a connected demo account that allows
		/// trading.
		/// </summary>
		public override bool IsConnected(params dynamic[] p)
		{
			return true;
		}

		public override bool IsDemo(params dynamic[] p)
		{
			return true;
		}

		public override bool IsDllsAllowed(params dynamic[] p)
		{
			return false;
		}

		public override bool IsOptimization(params dynamic[] p)
		{
			return false;
		}

		public override bool IsStopped(params dynamic[] p)
		{
			return false;
		}

		public override bool IsTesting(params dynamic[] p)
		{
			return false;
		}

		public override bool IsTradeAllowed(params dynamic[] p)
		{
			return true;
		}

		public override bool IsTradeContextBusy(params dynamic[] p)
		{
			return false;
		}

		/// <summary>
		/// Arguments are symbol, timeframe, period, applied price, line mode and shift.
		/// eAppliedPrice is part of the cache key, but the calculation feeds whole bars to
		/// DirectionalIndex.
		/// </summary>
		public override double iADX(params dynamic[] p)
		{
			var wParams = this.Parameters(p);

			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iPeriod = wParams.Next(0);
			var eAppliedPrice = wParams.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
			var eMode = wParams.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
			int iShift = wParams.Next(0);

			// The shift is left out of every cache key, so all shifts for the same settings share
			// one computed series.
			string sCacheKey = $"iADX {sSymbol} {eTimeFrame} {iPeriod} {eAppliedPrice} {eMode}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			// A period of 0 skips calculation, and the empty cache then returns 0.0 for any shift.
			if(wCache.Count == 0 && iPeriod != 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				var wBars = wChart.Bars;
				var wMainArray = new double[wBars.Length];
				var wPlusArray = new double[wBars.Length];
				var wMinusArray = new double[wBars.Length];
				var wDx = new DirectionalIndex(iPeriod);
				var wSmoothed = new MovingAverage(iPeriod, MovingAverage.Methods.Smoothed);
				int iBarsCount = wChart.Bars.Length;

				// Seeds the oldest bar with 0, which also makes Count non-zero so a later call
				// with this key does not rerun the loop.
				wCache[iBarsCount - 1] = 0;

				// Starts at step 1, so the oldest bar only gets the seeded 0; j is the bar index
				// for step i, and the three work arrays are indexed by step rather than by bar.
				for(int i = 1; i < iBarsCount; i++) {
					int j = iBarsCount - i - 1;
					wDx.Add(wBars[j]);

					// Until the directional index has seen enough bars, all three lines are marked
					// double.MinValue and nothing is cached.
					if(i < iPeriod) {
						wPlusArray[i] = double.MinValue;
						wMinusArray[i] = double.MinValue;
						wMainArray[i] = double.MinValue;
						continue;
					}

					double posDi = wDx.PositiveDI;
					double negDi = wDx.NegativeDI;
					// When both directional values are zero, or the average true range is zero, the
					// bar is marked with double.MinValue instead.
					if(posDi != double.MinValue && negDi != double.MinValue && posDi + negDi != 0) {
						wPlusArray[i] = posDi;
						wMinusArray[i] = negDi;
						// Feeds the DX ratio into a smoothed average; with +DI 30 and -DI 10 the
						// input is 20 / 40 = 0.5, and the main line is 100 times the smoothed
						// output.
						wSmoothed.Add(Math.Abs(posDi - negDi) / (posDi + negDi));
						wMainArray[i] = 100.0 * wSmoothed.Output;
					} else {
						wPlusArray[i] = double.MinValue;
						wMinusArray[i] = double.MinValue;
						wMainArray[i] = double.MinValue;
					}
					if(i >= iPeriod) {
						// MODE_SIGNAL caches the +DI line and MODE_MINUSDI the -DI line; any other
						// mode than these and MODE_MAIN stores nothing.
						switch(eMode) {
							case ENUM_INDICATOR_LINES.MODE_MAIN:
								wCache[j] = wMainArray[i];
								break;
							case ENUM_INDICATOR_LINES.MODE_SIGNAL:
								wCache[j] = wPlusArray[i];
								break;
							case ENUM_INDICATOR_LINES.MODE_MINUSDI:
								wCache[j] = wMinusArray[i];
								break;
						}
					}
				}
			}
			return wCache.GetValue(iShift, 0.0);
		}

		public override double iATR(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next<string>("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iPeriod = wParams.Next<int>(0);
			int iShift = wParams.Next<int>(0);
			// Arguments are symbol, timeframe, period and shift; there is no applied price.
			string sCacheKey = $"iATR {sSymbol} {eTimeFrame} {iPeriod}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			if(wCache.Count == 0 && iPeriod != 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				var wBars = wChart.Bars;
				var wMa = new MovingAverage(iPeriod, MovingAverage.Methods.Simple);
				int iBarsCount = wChart.Bars.Length;

				wCache[iBarsCount - 1] = 0;

				// Step 1 begins one bar before the oldest, so wBarPos + 1 always points at an
				// existing earlier bar.
				for(int i = 1; i < iBarsCount; i++) {
					int wBarPos = iBarsCount - i - 1;
					double d1 = wBars[wBarPos].High - wBars[wBarPos].Low;
					double d2 = Math.Abs(wBars[wBarPos + 1].Close - wBars[wBarPos].High);
					double d3 = Math.Abs(wBars[wBarPos + 1].Close - wBars[wBarPos].Low);
					// True range is the largest of the bar's range and its distances from the
					// earlier bar's close. With high 1.2, low 1.0 and earlier close 1.3 it gives
					// max(0.2, 0.1, 0.3) = 0.3.
					double d = Math.Max(Math.Max(d1, d2), d3);
					wMa.Add(d);
					// The simple average is cached only once step i reaches the period.
					if(i >= iPeriod) {
						wCache[wBarPos] = wMa.Output;
					}
				}
			}

			return wCache.GetValue(iShift, 0.0);
		}

		public override double iBands(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next<string>("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iPeriod = wParams.Next<int>(0);
			double fDeviation = wParams.Next<double>(0);
			int iBandsShift = wParams.Next<int>(0);
			var eAppliedPrice = wParams.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
			var eMode = wParams.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
			int iShift = wParams.Next<int>(0);
			// Every argument except the final shift goes into the key, including the deviation and
			// the bands shift.
			string sCacheKey = $"iBands {sSymbol} {eTimeFrame} {iPeriod} {fDeviation} {iBandsShift} {eAppliedPrice} {eMode}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			if(wCache.Count == 0 && iPeriod != 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				var wMa = new MovingAverage(iPeriod, MovingAverage.Methods.Simple);
				var wSd = new StandardDeviation(iPeriod, MovingAverage.Methods.Simple);
				int iBarsCount = wChart.Bars.Length;
				// This loop starts at step 0, so the oldest bar is included, and the i < iPeriod
				// check skips the first iPeriod steps entirely.
				for(int i = 0; i < iBarsCount; i++) {
					int wBarPos = iBarsCount - i - 1;
					double fValue = wChart.Bars[wBarPos].GetValue(eAppliedPrice);
					wMa.Add(fValue);
					wSd.Add(fValue);
					double fMaValue = wMa.Output;
					double fStdDev = wSd.Output;
					if(i < iPeriod) continue;

					double fReturn = 0.0;
					switch(eMode) {
						case ENUM_INDICATOR_LINES.MODE_MAIN:
							fReturn = fMaValue;
							break;
						case ENUM_INDICATOR_LINES.MODE_SIGNAL:
							// MODE_SIGNAL gives the upper band and MODE_MINUSDI the lower one;
							// with average 1.10, deviation 0.01 and fDeviation 2 they are 1.12 and
							// 1.08.
							fReturn = fMaValue + (fStdDev * fDeviation);
							break;
						case ENUM_INDICATOR_LINES.MODE_MINUSDI:
							fReturn = fMaValue - (fStdDev * fDeviation);
							break;
					}

					// Storing at wBarPos minus iBandsShift moves the whole series toward index 0
					// by the bands shift; with shift 2 the value computed for bar 5 is stored at
					// index 3.
					wCache[wBarPos - iBandsShift] = fReturn;
				}
			}

			return wCache.GetValue(iShift, 0.0);
		}

		public override int iBars(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			// A symbol for which HasValue is false returns 0 without asking for a chart.
			if(!sSymbol.HasValue()) return 0;
			var wChart = Wrapper.GetChart(sSymbol, eTimeFrame);
			if(wChart == null) return 0;
			return wChart.Bars.Length;
		}

		/// <summary>
		/// Scans from index 0 and stops at the first bar whose time is at or before the requested
		/// time. Without bExact that index is returned; with bExact it is returned only if the
		/// times are equal, and otherwise the result is -1 with no further search.
		/// </summary>
		public override int iBarShift(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			long iDateTime = wParams.Next(0L);
			bool bExact = wParams.Next(false);
			var wChart = Wrapper.GetChart(sSymbol, eTimeFrame);
			if(wChart == null) return -1;
			var wTime = MqlExtentions.FromMqlDateTime(iDateTime);
			for(int i = 0; i < wChart.Bars.Length; i++) {
				if(wChart.Bars[i].Time <= wTime) {
					if(!bExact) return i;
					if(wChart.Bars[i].Time == wTime) return i;
					return -1;
				}
			}

			return -1;
		}

		public override double iBearsPower(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iPeriod = wParams.Next(0);
			var eAppliedPrice = wParams.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
			var iShift = wParams.Next(0);
			string sCacheKey = $"iBearsPower {sSymbol} {eTimeFrame} {iPeriod} {eAppliedPrice}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			if(wCache.Count == 0 && iPeriod != 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				var wData = wChart.Bars;
				var wMa = new MovingAverage(iPeriod, MovingAverage.Methods.Exponential);
				int iBarsCount = wChart.Bars.Length;

				wCache[iBarsCount - 1] = 0;

				// Bears power is each bar's low minus an exponential average of the applied price,
				// cached once step i reaches the period.
				for(int i = 1; i < iBarsCount; i++) {
					int wBarPos = iBarsCount - i - 1;
					double dbLow = wData[wBarPos].Low;
					wMa.Add(wData[wBarPos].GetValue(eAppliedPrice));
					double dbVal = dbLow - wMa.Output;
					if(i >= iPeriod) {
						wCache[wBarPos] = dbVal;
					}
				}
			}

			return wCache.GetValue(iShift, 0.0);
		}

		public override double iBullsPower(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iPeriod = wParams.Next(0);
			var eAppliedPrice = wParams.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
			var iShift = wParams.Next(0);
			string sCacheKey = $"iBullsPower {sSymbol} {eTimeFrame} {iPeriod} {eAppliedPrice}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			if(wCache.Count == 0 && iPeriod != 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				var wData = wChart.Bars;
				var wMa = new MovingAverage(iPeriod, MovingAverage.Methods.Exponential);
				int iBarsCount = wChart.Bars.Length;

				wCache[iBarsCount - 1] = 0;

				// Same scheme as iBearsPower, but it uses each bar's high in place of its low.
				for(int i = 1; i < iBarsCount; i++) {
					int wBarPos = iBarsCount - i - 1;
					double dbLow = wData[wBarPos].High;

					wMa.Add(wData[wBarPos].GetValue(eAppliedPrice));
					double dbVal = dbLow - wMa.Output;
					if(i >= iPeriod) {
						wCache[wBarPos] = dbVal;
					}
				}
			}

			return wCache.GetValue(iShift, 0.0);
		}

		public override double iCCI(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iPeriod = wParams.Next<int>(0);
			var eAppliedPrice = wParams.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
			int iShift = wParams.Next<int>(0);
			string sCacheKey = $"iCCI {sSymbol} {eTimeFrame} {iPeriod} {eAppliedPrice}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			if(wCache.Count == 0 && iPeriod != 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				var wMa = new MovingAverage(iPeriod, MovingAverage.Methods.Simple);
				var wMd = new MeanDeviation(iPeriod);
				int iBarsCount = wChart.Bars.Length;
				for(int i = 0; i < iBarsCount; i++) {
					int wBarPos = iBarsCount - i - 1;
					double fValue = wChart.Bars[wBarPos].GetValue(eAppliedPrice);
					wMa.Add(fValue);
					wMd.Add(fValue);
					double fMd = wMd.Output;
					// Divides the price's distance from its simple average by 0.015 and then by
					// the mean deviation. Price 105, average 100 and deviation 2 give 5 / 0.015 /
					// 2 ≈ 166.7. A zero deviation yields 0 instead of dividing.
					double fTp = (fValue - wMa.Output) / (0.015);
					double fCci = fMd != 0 ? fTp / fMd : 0;
					if(i >= iPeriod) {
						wCache[wBarPos] = fCci;
					}
				}
			}

			return wCache.GetValue(iShift, 0.0);
		}

		public override double iClose(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iShift = wParams.Next(0);
			var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
			// A shift outside the bar array gives a null bar and a result of 0.
			var wBar = wChart.Bars.GetAtOrDefault(iShift, null);
			if(wBar == null) return 0;
			return wBar.Close;
		}

		/// <summary>
		/// Argument layout is symbol, timeframe, indicator name, any number of indicator inputs,
		/// then buffer index and shift as the last two arguments.
		/// </summary>
		public override double iCustom(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			var sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			var sName = wParams.Next("");

			var wArgs = new List<dynamic>();
			// Inputs are everything between the name and the final two arguments; with six
			// arguments only position 3 is an input.
			for(int i = 3; i < (wParams.Count - 2); i++) wArgs.Add(wParams[i].Get<dynamic>(null));

			var iMode = wParams[wParams.Count - 2].Get(0);
			var iShift = wParams[wParams.Count - 1].Get(0);

			// Inputs are joined into the key as text, with null written as an empty string, so
			// different inputs give separate caches.
			var sCacheKey = $"iCustom {sSymbol} {eTimeFrame} {sName} {wArgs.Select(x => (x ?? "").ToString()).Join(" ")} {iMode}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			if(wCache.Count == 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				int iBars = wChart.Bars.Length;
				// The indicator file is looked up beside Wrapper.FilePath, first under the given
				// name and then with ".cs" appended.
				var sPath = Extentions.CombinePath(new System.IO.FileInfo(Wrapper.FilePath).DirectoryName, sName);
				if(!sPath.FileExists()) sPath += ".cs";
				// Returning here leaves the cache empty, so each later call with the same key
				// tries the file again.
				if(!sPath.FileExists()) return 0.0;

				var wIndicator = this.Wrapper.GetCustomIndicator(sPath, wChart, wArgs);
				if(wIndicator == null) return 0.0;

				wChart.CalculateCustomIndicator(wIndicator);

				var wBuffer = wIndicator.Buffers[iMode];
				// Copies no more values than either the chart's bar count or the buffer's length,
				// storing each buffer entry under the same index.
				iBars = Math.Min(iBars, wBuffer.Array.Count);

				for(int i = 0; i < iBars; i++) wCache[i] = (double)wBuffer.Array[i];
			}
			return wCache.GetValue(iShift, 0.0);
		}

		public override double iForce(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iPeriod = wParams.Next<int>(0);
			var eMaMethod = wParams.Next(ENUM_MA_METHOD.MODE_SMA);
			var eAppliedPrice = wParams.Next(ENUM_APPLIED_PRICE.PRICE_CLOSE);
			int iShift = wParams.Next<int>(0);
			string sCacheKey = $"iForce {sSymbol} {eTimeFrame} {iPeriod} {eMaMethod} {eAppliedPrice}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			if(wCache.Count == 0 && iPeriod != 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				var wMa = new MovingAverage(iPeriod, MqlExtentions.FromMqlMethod(eMaMethod));
				// dbPrevData starts at 0, so the first step's change is the whole average, but
				// that step is never cached because i is below the period unless the period is 0.
				double dbPrevData = 0;
				int iBarsCount = wChart.Bars.Length;
				for(int i = 0; i < iBarsCount; i++) {
					int wBarPos = iBarsCount - i - 1;
					double dbData = wChart.Bars[wBarPos].GetValue(eAppliedPrice);
					wMa.Add(dbData);
					// Force is the bar's volume times the change of the moving average since the
					// previous step.
					double dbVal = (wChart.Bars[wBarPos].Volume) * (wMa.Output - dbPrevData);

					if(i >= iPeriod) {
						wCache[wBarPos] = dbVal;
					}
					// Updated after the value is computed, so the next step compares against this
					// step's average.
					dbPrevData = wMa.Output;
				}
			}

			return wCache.GetValue(iShift, 0.0);
		}

		public override double iFractals(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			var sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			var eMode = wParams.Next(ENUM_INDICATOR_LINES.MODE_MAIN);
			var iShift = wParams.Next(0);

			// Fractals take no period, so the cache is filled whenever it is empty.
			var sCacheKey = $"iFractals {sSymbol} {eTimeFrame} {eMode}";
			var wCache = this.Wrapper.GetCaclulationCache(sCacheKey);

			if(wCache.Count == 0) {
				var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
				var wBars = wChart.Bars;
				int iBars = wChart.Bars.Length;

				wCache[iBars - 1] = 0;

				// Keeps iPos between 2 and iBars - 3, so both neighbours on each side exist.
				for(int iPos = 2; iPos < iBars - 2; iPos++) {
					int i = iBars - iPos - 1;
					switch(eMode) {
						case ENUM_INDICATOR_LINES.MODE_SIGNAL:
							// An upper fractal is a high strictly above the two bars on each side;
							// equal highs do not count.
							if(wBars[iPos].High > wBars[iPos - 2].High &&
							   wBars[iPos].High > wBars[iPos - 1].High &&
							   wBars[iPos].High > wBars[iPos + 1].High &&
							   wBars[iPos].High > wBars[iPos + 2].High) {
								// Only bars that are fractals get cache entries, so any other
								// shift falls back to 0.0. MODE_MAIN matches neither case and
								// stores nothing beyond the seed.
								wCache[iPos] = wBars[iPos].High;
							}
							break;
						case ENUM_INDICATOR_LINES.MODE_MINUSDI:
							if(wBars[iPos].Low < wBars[iPos - 2].Low &&
							   wBars[iPos].Low < wBars[iPos - 1].Low &&
							   wBars[iPos].Low < wBars[iPos + 1].Low &&
							   wBars[iPos].Low < wBars[iPos + 2].Low) {
								wCache[iPos] = wBars[iPos].Low;
							}
							break;
					}
				}
			}

			return wCache.GetValue(iShift, 0.0);
		}

		public override double iHigh(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			int iShift = wParams.Next(0);
			var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
			var wBar = wChart.Bars.GetAtOrDefault(iShift, null);
			if(wBar == null) return 0;
			return wBar.High;
		}

		/// <summary>
		/// Returns the index of the best bar for the chosen series within the window that starts at
		/// iStart and holds iCount bars. iStart 2 with iCount 3 checks indices 2 to 4. A count of 0
		/// runs to the end of the array, and a negative start is treated as 0.
		/// </summary>
		public override int iHighest(params dynamic[] p)
		{
			var wParams = this.Parameters(p);
			string sSymbol = wParams.Next("");
			var eTimeFrame = wParams.Next(ENUM_TIMEFRAMES.PERIOD_CURRENT);
			var eType = wParams.Next(ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_CLOSE);
			int iCount = wParams.Next(0);
			int iStart = Math.Max(0, wParams.Next(0));

			var wChart = this.Wrapper.GetChart(sSymbol, eTimeFrame);
			if(wChart == null) return -1;
			var wBars = wChart.Bars;
			if(wBars.Length == 0) return -1;
			int iEnd = iCount != 0 ? Math.Min(wBars.Length, iStart + iCount) : wBars.Length;

			// The comparer must report strictly greater before iBestIndex moves, so on a tie the
			// lower index is kept.
			int iBestIndex = iStart;
			var wComparer = MqlChartBar.GetComparisonFunction(eType);
			for(int i = iStart + 1; i < iEnd; i++) {
				if(wComparer(wBars[i], wBars[iBestIndex]) > 0) iBestIndex = i;
			}

			return iBestIndex;
		}
	}
}
