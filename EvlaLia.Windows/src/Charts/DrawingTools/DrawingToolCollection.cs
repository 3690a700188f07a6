/*
 * Keeps the in-memory list of chart drawing tools for one ticker of a simulation in step with the
 * DrawingToolDTO records stored in that simulation's data. The list is built lazily from the
 * stored records on first use. Add, Update, Delete and Undelete write the records inside a
 * simulation transaction and commit it. Add, Delete and Undelete then change the in-memory list.
 * Tool settings pass between tool and record by property name through ObjectProperties, both when
 * saving and when loading. Passing manual as true also plays a sound after the change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Charts;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.DrawingTools.UndoRedo;

namespace EvlaLia.Windows.Charts.DrawingTools
{
    /// <summary>
    /// Enumerating gives a snapshot of the tools. Every change goes through the stored records
    /// first, so a collection rebuilt later from storage holds the same tools.
    /// </summary>
    public class DrawingToolCollection : IEnumerable<DrawingTool>
    {
        public readonly Simulation Simulation;
        public readonly string Ticker;
        /// <summary>
        /// Undo/redo stack bound to this collection and created together with it in the
        /// constructor.
        /// </summary>
        public readonly UndoRedoStack UndoRedo;
        /// <summary>
        /// Null until Items is first read; from then on, every member reads and changes this one
        /// list.
        /// </summary>
        private List<DrawingTool> _items;

        public DrawingToolCollection(Simulation simulation, string ticker)
        {
            this.Simulation = simulation;
            this.Ticker = ticker;
            this.UndoRedo = new UndoRedoStack(this);
        }

        private List<DrawingTool> Items
        {
            get
            {
                // On the first read, every stored record whose Ticker matches this collection's
                // ticker is turned back into a tool.
                if (this._items == null)
                {
                    this._items = new List<DrawingTool>();
                    foreach (DrawingToolDTO drawingToolDTO in this.Simulation.Data.List<DrawingToolDTO>().Where((DrawingToolDTO x) => x.Ticker == this.Ticker))
                    {
                        // The factory skips records whose TypeSignature it does not know, so they
                        // stay in storage but never reach the list.
                        if (DrawingTool.Factory.Contains(drawingToolDTO.TypeSignature))
                        {
                            DrawingTool drawingTool = DrawingTool.Factory.CreateInstance(drawingToolDTO.TypeSignature, null);
                            // The record ID is copied to the tool so that later Update, Delete and
                            // Undelete calls can find the record again.
                            drawingTool.ID = drawingToolDTO.ID;
                            // Each property of the tool is set from the record value of the same
                            // name and committed, restoring the saved settings.
                            foreach (EvlaLia.Reflection.Properties.Property property in new ObjectProperties(drawingTool))
                            {
                                property.Value = drawingToolDTO[property.Name];
                                property.Commit();
                            }
                            this._items.Add(drawingTool);
                        }
                    }
                }
                return this._items;
            }
        }

        public int Count => this.Items.Count;

        /// <summary>
        /// Returns null instead of throwing for an index below zero or at or past Count; for
        /// example, index 3 with Count 3 gives null.
        /// </summary>
        public DrawingTool this[int index]
        {
            get
            {
                if (index < 0)
                    return null;
                return index >= this.Count ? null : this.Items[index];
            }
        }

        /// <summary>
        /// Enumerates a copy taken under the list lock, so a caller may loop over the tools while
        /// Add or Delete change the list.
        /// </summary>
        public IEnumerator<DrawingTool> GetEnumerator()
        {
            lock (this.Items)
                return ((IEnumerable<DrawingTool>)this.Items.ToArray()).GetEnumerator();
        }

        public bool Contains(DrawingTool tool)
        {
            return this.Items.Contains(tool);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Stores a new record for the tool, then appends the tool to the list. A null tool, or a
        /// collection without a simulation, does nothing.
        /// </summary>
        public void Add(DrawingTool tool, bool manual = false)
        {
            if (this.Simulation == null || tool == null)
                return;
            // Loaded before the record is created, or the first load would list the new tool twice.
            _ = this.Items;
            // Creating the record and writing all its fields are committed together as one
            // transaction.
            using (Simulation.Transaction transaction = this.Simulation.BeginTransaction())
            {
                DrawingToolDTO drawingToolDTO = this.Simulation.Data.Create<DrawingToolDTO>(null);
                // The record gets the factory name of the tool's type, which the loader in Items
                // uses to rebuild it. It also gets the ticker that filters it back into this
                // collection.
                drawingToolDTO.TypeSignature = DrawingTool.Factory.GetName(tool);
                drawingToolDTO.Ticker = this.Ticker;
                foreach (EvlaLia.Reflection.Properties.Property property in new ObjectProperties(tool))
                    drawingToolDTO[property.Name] = property.Value;
                transaction.Commit();
                // The ID is read only after Commit, and the tool keeps it for later lookups.
                tool.ID = drawingToolDTO.ID;
            }
            // The tool joins the list only once it carries the ID of its stored record.
            lock (this.Items)
                this.Items.Add(tool);
            // With manual false the change is silent; with true the creation sound plays.
            if (!manual)
                return;
            Misc.Sounds.Play("ObjectCreated");
        }

        /// <summary>
        /// Writes the tool's current property values over its stored record. The in-memory list is
        /// not touched, since it already holds this same tool object. A tool without a stored
        /// record is not saved, and no sound plays.
        /// </summary>
        public void Update(DrawingTool tool, bool manual = false)
        {
            if (this.Simulation == null || tool == null)
                return;
            using (Simulation.Transaction transaction = this.Simulation.BeginTransaction())
            {
                DrawingToolDTO drawingToolDto = this.Simulation.Data.Get<DrawingToolDTO>(tool.ID);
                if (drawingToolDto == null)
                    return;
                foreach (EvlaLia.Reflection.Properties.Property property in new ObjectProperties(tool))
                    drawingToolDto[property.Name] = property.Value;
                transaction.Commit();
            }
            if (!manual)
                return;
            Misc.Sounds.Play("ObjectUpdated");
        }

        /// <summary>
        /// Same as the single-tool Update, but all tools are written in one transaction, and at
        /// most one sound plays for the whole batch.
        /// </summary>
        public void Update(DrawingTool[] tools, bool manual = false)
        {
            if (this.Simulation == null || tools.Length == 0)
                return;
            using (Simulation.Transaction transaction = this.Simulation.BeginTransaction())
            {
                foreach (DrawingTool drawingTool in tools)
                {
                    DrawingToolDTO drawingToolDto = this.Simulation.Data.Get<DrawingToolDTO>(drawingTool.ID);
                    if (drawingToolDto == null)
                        return;
                    foreach (EvlaLia.Reflection.Properties.Property property in new ObjectProperties(drawingTool))
                        drawingToolDto[property.Name] = property.Value;
                }
                transaction.Commit();
            }
            if (!manual)
                return;
            Misc.Sounds.Play("ObjectUpdated");
        }

        /// <summary>
        /// Marks the tool's record deleted and then drops the tool from the list, both while
        /// holding the list lock. The tool leaves the list even when no record is found for its ID.
        /// </summary>
        public void Delete(DrawingTool tool, bool manual = false)
        {
            if (this.Simulation == null || tool == null)
                return;
            lock (this.Items)
            {
                using (Simulation.Transaction transaction = this.Simulation.BeginTransaction())
                {
                    DrawingToolDTO drawingToolDto = this.Simulation.Data.Get<DrawingToolDTO>(tool.ID);
                    if (drawingToolDto != null)
                        drawingToolDto.Delete();
                    transaction.Commit();
                }
                // Removal happens after the commit, so the list never lacks a tool whose record is
                // still live because a transaction failed midway.
                this.Items.Remove(tool);
            }
            if (!manual)
                return;
            Misc.Sounds.Play("ObjectDeleted");
        }

        /// <summary>
        /// Reverses Delete: restores the record and puts the same tool object back at the end of
        /// the list, so its position can differ from the one it had before.
        /// </summary>
        public void Undelete(DrawingTool tool, bool manual = false)
        {
            if (this.Simulation == null || tool == null)
                return;
            lock (this.Items)
            {
                using (Simulation.Transaction transaction = this.Simulation.BeginTransaction())
                {
                    DrawingToolDTO drawingToolDto = this.Simulation.Data.Get<DrawingToolDTO>(tool.ID, true);
                    if (drawingToolDto != null)
                        drawingToolDto.Undelete();
                    transaction.Commit();
                }
                this.Items.Add(tool);
            }
            if (!manual)
                return;
            Misc.Sounds.Play("ObjectCreated");
        }

        /// <summary>
        /// Batch Delete: null entries are skipped when changing records, all records change in one
        /// transaction, and one sound plays for the whole batch.
        /// </summary>
        public void Delete(DrawingTool[] tools, bool manual = false)
        {
            if (this.Simulation == null || tools == null || tools.Length == 0)
                return;
            lock (this.Items)
            {
                using (Simulation.Transaction transaction = this.Simulation.BeginTransaction())
                {
                    foreach (DrawingTool tool in tools.Where<DrawingTool>(x => x != null))
                    {
                        DrawingToolDTO drawingToolDto = this.Simulation.Data.Get<DrawingToolDTO>(tool.ID);
                        if (drawingToolDto != null)
                            drawingToolDto.Delete();
                    }
                    transaction.Commit();
                }
                foreach (DrawingTool tool in tools)
                    this.Items.Remove(tool);
            }
            if (!manual)
                return;
            Misc.Sounds.Play("ObjectDeleted");
        }

        /// <summary>
        /// Batch Undelete, the reverse of batch Delete: records are restored in one transaction,
        /// and the tools are appended to the list in array order.
        /// </summary>
        public void Undelete(DrawingTool[] tools, bool manual = false)
        {
            if (this.Simulation == null || tools == null || tools.Length == 0)
                return;
            lock (this.Items)
            {
                using (Simulation.Transaction transaction = this.Simulation.BeginTransaction())
                {
                    foreach (DrawingTool tool in tools.Where<DrawingTool>(x => x != null))
                    {
                        DrawingToolDTO drawingToolDto = this.Simulation.Data.Get<DrawingToolDTO>(tool.ID, true);
                        if (drawingToolDto != null)
                            drawingToolDto.Undelete();
                    }
                    transaction.Commit();
                }
                foreach (DrawingTool tool in tools)
                    this.Items.Add(tool);
            }
            if (!manual)
                return;
            Misc.Sounds.Play("ObjectCreated");
        }
    }
}
