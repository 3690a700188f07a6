/*
 * Renders a Scriban report template against a model that the setters fill: stats and simulation
 * from a Simulation, orders and closed trades from an order list, and progress data. The static
 * methods of ReportFunctions are imported as template functions once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Scriban;
using Scriban.Runtime;

using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Simulations.Reports;
using EvlaLia.Windows.Reports.Progress;

namespace EvlaLia.Windows.Reports
{
    public class ReportTemplate
    {
        private readonly string Code;
        private readonly ScriptObject Model;

        public string SimulationName;

        public ReportTemplate(string code)
        {
            Code = code;
            Model = new ScriptObject();
            Model.Import(typeof(ReportFunctions), ScriptMemberImportFlags.Method, null, null);
        }

        /// <summary>
        /// Set SimulationName first, because it is read at assignment time and later changes to it
        /// don't reach the model.
        /// </summary>
        public Simulation Simulation
        {
            set
            {
                Model["stats"] = new ReportStats(value);
                Model["simulation"] = new ReportSimulation(value, SimulationName);
            }
        }

        public IEnumerable<Order> Orders
        {
            set
            {
                Model["orders"] = value.Select(x => new ReportOrder(x)).ToArray();
                // The "trades" key keeps only opened-and-closed orders; the sequence is enumerated
                // twice, once for each key.
                Model["trades"] = value.Where(x => x.WasOpen && x.IsClosed).Select(x => new ReportOrder(x)).ToArray();
            }
        }

        public TradingProgress Progress
        {
            set
            {
                Model["progress"] = new ReportProgress(value);
            }
        }

        public string Render()
        {
            // The template is parsed again on each call, and "product" is refreshed before the
            // model is pushed as the global scope.
            var template = Template.Parse(Code);
            var context = new TemplateContext();

            Model["product"] = new ReportProduct();
            context.PushGlobal(Model);

            return template.Render(context);
        }
    }
}
