/*
 * Names sound events with string keys and plays them through one global player, which is the most
 * recently constructed subclass instance. Play starts a chain in which each Else tries its sound
 * only while no earlier sound in the chain has played, so the first sound the player reports as
 * played wins and the rest are skipped.
 */
namespace EvlaLia.Misc
{
	public abstract class Sounds
	{
		#region Keys
		public const string OrderCreated = "OrderCreated";
		public const string MarketOrderCreated = "MarketOrderCreated";
		public const string LimitOrderCreated = "LimitOrderCreated";
		public const string OrderFailed = "OrderFailed";
		public const string OrderFilled = "OrderFilled";
		public const string OrderClosed = "OrderClosed";
		public const string OrderClosedWithProfit = "OrderClosedWithProfit";
		public const string OrderClosedWithLoss = "OrderClosedWithLoss";
		public const string OrderClosedByStopLoss = "OrderClosedByStopLoss";
		public const string OrderClosedByTakeProfit = "OrderClosedByTakeProfit";
		public const string ObjectCreated = "ObjectCreated";
		public const string ObjectUpdated = "ObjectUpdated";
		public const string ObjectDeleted = "ObjectDeleted";
		public const string ObjectSelected = "ObjectSelected";
		public const string SimulationStarted = "SimulationStarted";
		public const string SimulationStopped = "SimulationStopped";
		public const string SimulationStepForward = "SimulationStepForward";
		public const string SimulationStepBack = "SimulationStepBack";
		public const string MarginCall = "MarginCall";
		#endregion

		protected Sounds()
		{
			Global = this;
		}

		public static Sounds Global { get; set; }

		protected abstract bool PlaySound(string sound);

		static bool PlayGlobal(string sound)
		{
			// With no player registered nothing plays, so every link of a chain is tried and each
			// fails.
			return Global != null && Global.PlaySound(sound);
		}

		public static Condition Play(string sound)
		{
			return new ElseCondition().Else(sound);
		}

		public static Condition Play(bool condition, string sound)
		{
			return new ElseCondition().Else(condition, sound);
		}

		public abstract class Condition
		{
			public abstract Condition Else(string sound);
			public abstract Condition Else(bool condition, string sound);
		}
		/// <summary>
		/// Continues the chain; a sound is attempted only when its condition holds, and a success
		/// switches to EndCondition.
		/// </summary>
		public class ElseCondition : Condition
		{
			public override Condition Else(string sound)
			{
				if(PlayGlobal(sound)) return new EndCondition();
				return new ElseCondition();
			}
			public override Condition Else(bool condition, string sound)
			{
				if(condition && PlayGlobal(sound)) return new EndCondition();
				return new ElseCondition();
			}
		}
		/// <summary>
		/// Example: Play(profit, OrderClosedWithProfit).Else(OrderClosed) plays only the first
		/// sound if profit is true and the player succeeds; otherwise it tries OrderClosed.
		/// </summary>
		public class EndCondition : Condition
		{
			public override Condition Else(string sound)
			{
				return new EndCondition();
			}
			public override Condition Else(bool condition, string sound)
			{
				return new EndCondition();
			}
		}
	}
}
