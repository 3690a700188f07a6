/*
 * Runs trading experts through historical ticks against a simulation, either as a loop over
 * StartDate to EndDate or step by step up to a given tick. Both paths keep a 200-bar MqlBarFrame.
 * For each tick they advance the simulation inside a transaction, move the chart's time, let each
 * expert draw and react, commit, and then raise the update event. Simulation, Ticker and Timeframe
 * must be set before Chart is first read, because the chart copies them once. Setting IsActive to
 * true hands Run to Background.Run.
 */
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Misc;
using EvlaLia.Threads;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Forms;
using System;
using System.Linq;

namespace EvlaLia.Windows.Charts.Experts
{
  public class Backtester : IDisposable
  {
    public Simulation Simulation = null;
    public Ticker Ticker = null;
    public Timeframe Timeframe;
    private Chart _chart = null;
    private volatile bool _isActive = false;

    public DateTime StartDate;
    public DateTime EndDate;
    public MqlBarFrame SimulationFrame = null;

    public Expert[] Experts = new Expert[0];

    public Chart Chart
    {
      get
      {
        // The chart is built on first access only, so later changes to Simulation, Ticker or
        // Timeframe do not reach it.
        if (_chart == null)
        {
          MultiChart multiChart = new MultiChart()
          {
            Simulation = Simulation,
            Ticker = Ticker,
            Timeframe = Timeframe
          };
          _chart = new Chart()
          {
            MultiChart = multiChart,
            Type = new ChartType_Bars_BarOHLC()
          };
        }
        return _chart;
      }
    }

    public bool IsActive
    {
      get
      {
        return _isActive;
      }
      set
      {
        if (value)
        {
          _isActive = true;
          Background.Run(Run, exception => { });
        }
        else
        {
          _isActive = false;
        }
      }
    }

    public int Progress
    {
      get
      {
        // Whole hours elapsed as a percentage: with a 48-hour range and the simulation 12 hours
        // in, this gives 12 * 100 / 48 = 25. A range under one hour makes totalHours zero and the
        // division throws.
        int totalHours = (int)(EndDate - StartDate).TotalHours;
        int currentHours = (int)(Simulation.DateTime - StartDate).TotalHours;
        return currentHours * 100 / totalHours;
      }
    }

    private void Run()
    {
      MemoryManager.OnOutOfMemoryException();

      Simulation.IsBacktesting = true;
      // Seeds the frame with up to 200 bars ending at the current simulation time, so experts see
      // history before the first tick.
      MqlBarFrame frame = new MqlBarFrame(Chart.Timeframe, 200);
      frame.Add(Ticker.GetBarsTo(Chart.Timeframe, Simulation.DateTime).Take(frame.Size).ToArray());

      DateTime lastFlush = DateTime.Now;
      // Ticks are processed in batches of 100, and IsActive is checked once per batch, so clearing
      // it stops the loop only after the current batch.
      foreach (var ticks in Ticker.GetTicks(StartDate, EndDate).Batch(100))
      {
        if (!IsActive)
        {
          break;
        }

        // Each batch runs through the main form's SafeInvoke, so the simulation, chart and experts
        // are changed from that call.
        MainForm.Current.SafeInvoke(form =>
        {
          foreach (var currentTick in ticks)
          {
            frame.Add(currentTick);

            using (var transaction = Simulation.BeginTransaction())
            {
              Simulation.Simulate(currentTick.DateTime);
              Chart.MultiChart.DateTime = currentTick.DateTime;

              foreach (var expert in Experts)
              {
                expert.SimulateDrawing(Chart, frame);
                expert.OnTick();
              }

              transaction.Commit();
            }

            Simulation.RaiseUpdated();

            // Every 30 seconds or more, the ticker is flushed and the memory manager is called
            // again.
            if ((DateTime.Now - lastFlush).TotalSeconds > 30)
            {
              lastFlush = DateTime.Now;
              Ticker.Flush();
              MemoryManager.OnOutOfMemoryException();
            }
          }
        });
      }

      Simulation.IsBacktesting = false;
    }

    public void Simulate(Tick currentTick)
    {
      // Without experts there is nothing to drive, and the simulation frame is left as is.
      if (Experts.Length == 0)
      {
        return;
      }

      // Rebuilds the frame on first use, or when the simulation has moved back before the frame's
      // last tick.
      if (SimulationFrame == null || Simulation.DateTime < SimulationFrame.LastTick.DateTime)
      {
        SimulationFrame = new MqlBarFrame(Chart.Timeframe, 200);
        SimulationFrame.Add(Ticker.GetBarsTo(Chart.Timeframe, currentTick.DateTime).Take(SimulationFrame.Size).ToArray());
        SimulationFrame.Add(Ticker.GetTick(Simulation.DateTime));
      }

      Tick tick = SimulationFrame.LastTick ?? Ticker.GetTick(Simulation.DateTime);

      if (tick == null)
      {
        return;
      }

      // Walks the tick chain from the tick after the last one processed, up to and including
      // currentTick.
      for (tick = tick.NextTick; tick != null && tick.DateTime <= currentTick.DateTime; tick = tick.NextTick)
      {
        SimulationFrame.Add(tick);
        using (var transaction = Simulation.BeginTransaction())
        {
          Simulation.Simulate(tick.DateTime);
          Chart.MultiChart.DateTime = tick.DateTime;
          foreach (var expert in Experts)
          {
            expert.SimulateDrawing(Chart, SimulationFrame);
            expert.OnTick();
          }
          transaction.Commit();
        }
        Simulation.RaiseUpdated();
      }
    }

    public void Dispose()
    {
      IsActive = false;
    }
  }
}
