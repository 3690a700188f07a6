/*
 * Base for dockable windows that a class factory over Window and WindowAttribute names; subclasses
 * override empty virtual hooks for simulation, data set, UI and shortcut updates, and the base
 * builds the docking persist string from the factory name and State.
 */
using System;
using WeifenLuo.WinFormsUI.Docking;
using EvlaLia.Reflection;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations;
using System.Windows.Forms;

namespace EvlaLia.Windows.Windows
{
	/// <summary>
	/// Window Base class - Attribute Factory
	/// </summary>

	public class Window : DockContent
	{
		public static readonly ClassFactory<Window> Factory = ClassFactory.Build<Window, WindowAttribute>(null);

		#region Common objects

		public virtual Simulation Simulation { get; set; }

		public virtual Ticker Ticker { get; set; }

		#endregion

		#region UI: Events

		public virtual void OnSimulationUpdated()
		{ }

		public virtual void UpdateUI()
		{ }

		#endregion

		#region UI: Shorcuts and Menus

		public virtual void UpdateShortcuts()
		{ }

		public virtual void OnShortcut(string commandID)
		{ }

		/// <summary>
		/// Gets the context menu related to this controle
		/// </summary>

		public virtual ContextMenuStrip MainMenu
		{
			// The base has no menu, so windows without one need not override this.
			get { return null; }
		}

		#endregion

		#region UI: Type Descriptor

		protected override string GetPersistString()
		{
			// With factory name "Chart" and State "x" this gives "Chart x"; a null State gives
			// "Chart " because concatenation treats null as empty.
			return Factory.GetName(this) + " " + this.State;
		}

		public virtual string State { get; set; }

		#endregion

		#region Events

		public virtual void OnDataSetsUpdated()
		{ }

		#endregion

		public virtual void Initialize()
		{

		}
	}

	/// <summary>
	///  Form attribute base CLASS - Factory
	/// </summary>

	public class WindowAttribute : ClassFactoryAttribute
	{
		/// <summary>
		/// Stays true unless an attribute usage sets it to false.
		/// </summary>
		public bool SingleInstance = true;

		public WindowAttribute(string name)
			: base(name)
		{ }
	}
}
