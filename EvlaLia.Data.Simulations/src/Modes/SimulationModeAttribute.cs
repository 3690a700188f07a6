/*
 * Marks a simulation mode class with a factory name and an integer Order, such as "Simulation" 1
 * and "Replay" 2.
 */
using EvlaLia.Reflection;

namespace EvlaLia.Data.Simulations.Modes
{
    public class SimulationModeAttribute : ClassFactoryAttribute
    {
        public readonly int Order;

        public SimulationModeAttribute(string name, int order) : base(name)
        {
            Order = order;
        }
    }
}
