/*
 * Lists a lesson's exercises for the current ticker in a virtual list view and uses them to drive
 * the simulation. Picking a lesson from the drop-down, which Program.Api.LoadLessons fills, sets
 * Lesson. That calls UpdateExercises, which keeps only exercises whose ticker matches and whose
 * start and end fall inside the simulation's date range. Selecting a row rewinds the paused
 * simulation to that exercise's start. Practice deletes all orders, restores the initial balance
 * and runs the simulation. OnSimulationUpdated stops it once the selected exercise's end is
 * reached and stores won or lost in Program.Settings.ExerciseMarks under the exercise key. A timer
 * repaints the list so the remaining-time column keeps moving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvlaLia.Data.Simulations.Lessons;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Windows.Common;
using static EvlaLia.Windows.Charts.GDI;
using EvlaLia.Windows.Forms;
using Lesson = EvlaLia.Data.Simulations.Lessons.Lesson;

namespace EvlaLia.Windows.Windows
{
    [Window("Lessons")]
    public partial class Window_Lessons : Window
    {
        private Ticker _ticker;
        /// <summary>
        /// Filtered copy of the lesson's exercises; a list view virtual index is an index into this
        /// array, so it must be rebuilt whenever the list's VirtualListSize changes.
        /// </summary>
        private Exercise[] Exercises = new Exercise[0];
        private Exercise _runningExercise;
        private Lesson _lesson;
        /// <summary>
        /// Set once the simulation passes the selected exercise's end, so stopping and marking
        /// happen only once. Row selection and practice start clear it again.
        /// </summary>
        private bool Finished;

        public Window_Lessons()
        {
            this.InitializeComponent();
            // When Program.IsRunning is false, only the designer layout is built and styling,
            // translation, icons and the wheel handler are skipped.
            if (!Program.IsRunning) return;

            Extentions.SetDPI(this.toolbar);
            this.Text = "Lessons".Translate();
            this.listView.SetStyle();
            this.toolStripContainer.SetStyle();
            this.toolbar.SetStyle();
            this.MouseWheel += OnMouseWheel;

            this.loadingLessonsItem.Image = Program.Icons["Loading"];
            this.loadingButton.Image = Program.Icons["Loading"];
            this.practiceButton.Image = Program.Icons["SimulationMode"];
            this.learnButton.Image = Program.Icons["Learn"];
            this.lessonsButton.Image = Program.Icons["Lesson"];
            this.nextExerciseButton.Image = Program.Icons["Next"];
        }

        public override Ticker Ticker
        {
            get
            {
                return _ticker;
            }
            set
            {
                // A null ticker is ignored, so the previous ticker stays. A different ticker
                // clears the selection, because the selected index points into the old ticker's
                // exercise list. The list is rebuilt even when the same ticker is assigned again.
                if (value != null)
                {
                    if (_ticker != value)
                    {
                        this.listView.SelectedIndices.Clear();
                    }
                    _ticker = value;
                    UpdateExercises();
                }
            }
        }

        public override void OnDataSetsUpdated()
        {
            // Exercise validity depends on the simulation's MinDateTime and MaxDateTime, so the
            // list is filtered again.
            UpdateExercises();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            this.toolbar.Translate();
            this.listView.Translate();
            // The designer sets OwnerDraw, so these handlers must be attached or headers and rows
            // would not be painted.
            this.listView.DrawColumnHeader += OnDrawColumnHeader;
            this.listView.DrawItem += OnDrawItem;

            this.toolStripContainer.ContentPanel.Controls.Add(new EvlaLia.Windows.Controls.OnboardingControl(
                "Lessons",
                "Open a lesson, learn the theory, then practice. You can download more data to get more lessons and thousands of exercises.",
                Program.Settings.Help.HelpLessonsUrl)
            {
                Position = EvlaLia.Windows.Controls.OnboardingControl.Positions.Top
            });
        }

        private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Paints the header in the list's own back and fore colours instead of the system
            // header look.
            e.Graphics.FillRectangle(Main.SolidBrush(this.listView.BackColor), e.Bounds);
            e.Graphics.DrawString(e.Header.Text, e.Font, Main.SolidBrush(this.listView.ForeColor), e.Bounds);

        }

        private void OnDrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // Rows are drawn by the system, using the ForeColor chosen in
            // OnExercises_RetrieveVirtualItem.
            e.DrawDefault = true;
        }

        public override void OnSimulationUpdated()
        {
            // Tests the selected row, not RunningExercise. So a merely selected exercise also
            // stops the simulation at its end, but OnExerciseFinished only records a mark when
            // practice started it.
            if (Exercise != null && !Finished && Simulation.DateTime >= Exercise.Ended)
            {
                Finished = true;
                Simulation.IsRunning = false;
                OnExerciseFinished();
            }
        }

        public override void UpdateUI()
        {
            // Shown only when some unmarked exercise follows the selected row.
            this.nextExerciseButton.Visible = NextUnplayedExercise != null;
        }

        private Exercise RunningExercise
        {
            get
            {
                return _runningExercise;
            }
            set
            {
                _runningExercise = value;
                if (value != null)
                {
                    // Marked breakeven as soon as practice starts. A run that ends with zero total
                    // profit, or is abandoned, keeps this mark. OnExerciseFinished overwrites it
                    // with won or lost.
                    Program.Settings.ExerciseMarks[value.Key] = "breakeven";
                }
            }
        }

        private void OnExerciseFinished()
        {
            // Clearing RunningExercise at the end means a second call records nothing.
            if (RunningExercise == null) return;

            // TotalProfit of exactly zero matches neither branch and leaves the breakeven mark.
            if (Simulation.Account.TotalProfit > 0)
            {
                Program.Settings.ExerciseMarks[RunningExercise.Key] = "won";
            }
            else if (Simulation.Account.TotalProfit < 0)
            {
                Program.Settings.ExerciseMarks[RunningExercise.Key] = "lost";
            }
            RunningExercise = null;
        }

        public override ContextMenuStrip MainMenu
        {
            get
            {
                // Returns null, so this window supplies no menu.
                return null;
            }
        }

        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            Program.SDI.OnMouseWheel(e, ModifierKeys, this.Ticker, null);
        }

        private void OnResize(object sender, EventArgs e)
        {
            // The date column is fixed at 150 px and duration takes the rest. For example, a 684
            // px client width gives 534 px for duration.
            this.dateColumnHeader.Width = 150;
            this.durationColumnHeader.Width = this.listView.ClientSize.Width - this.dateColumnHeader.Width;
            this.lessonsButton.Width = this.toolStripContainer.ContentPanel.ClientSize.Width;
        }

        private Lesson Lesson
        {
            get
            {
                return _lesson;
            }
            set
            {
                // Every assignment rebuilds the list and scrolls to the top. The lesson menu
                // assigns the same lesson twice: once at once, and again after its exercises load.
                _lesson = value;
                if (value != null)
                {
                    this.lessonsButton.Text = value.Name;
                    this.lessonsButton.Image = Program.Icons["Lesson"];
                    this.learnButton.Visible = true;
                }
                else
                {
                    this.lessonsButton.Text = "Open a lesson".Translate();
                    this.lessonsButton.Image = Program.Icons["Lesson"];
                    this.learnButton.Visible = false;
                }
                UpdateExercises();
                this.listView.SetScrollPosition(0);
            }
        }

        private void OnLessonsButton_DropDownOpening(object sender, EventArgs e)
        {
            Program.Api.LoadLessons(categories =>
            {
                // Index 0 is loadingLessonsItem. Everything after it is removed so reopening the
                // drop-down rebuilds the categories without duplicates.
                while (this.lessonsButton.DropDown.Items.Count > 1)
                {
                    this.lessonsButton.DropDown.Items.RemoveAt(1);
                }

                foreach (var category in categories)
                {
                    var item = new ToolStripMenuItem(category.Name, Program.Icons["Folder"]);
                    this.lessonsButton.DropDown.Items.Add(item);

                    foreach (var lesson in category.Lessons)
                    {
                        var subitem = item.DropDown.Items.Add(lesson.Name, Program.Icons["Lesson"]);
                        subitem.Click += (o, args) =>
                        {
                            // Assigned before loading so the button shows the lesson name at once.
                            // With Exercises still null, the list is empty.
                            Lesson = lesson;
                            if (lesson.Exercises == null)
                            {
                                this.loadingButton.Visible = true;
                                // The success and failure callbacks both hide the loading button
                                // and assign Lesson again, so the list is rebuilt from whatever
                                // exercises are now present.
                                Program.Api.LoadLesson(lesson, () =>
                                {
                                    this.loadingButton.Visible = false;
                                    Lesson = lesson;
                                }, _ =>
                                {
                                    this.loadingButton.Visible = false;
                                    Lesson = lesson;
                                });
                            }
                        };
                    }
                }
                // Hidden only after categories arrive. When loading fails, the loading entry stays
                // visible next to the error dialog.
                this.loadingLessonsItem.Visible = false;
            }, error =>
            {
                Win.ErrorDialog(error, "Can't load lessons".Translate());
            });
        }

        private void OnLearn(object sender, EventArgs e)
        {
            if (Lesson != null)
            {
                // Opens the URL of the lesson's category, not of the lesson itself.
                Win.OpenBrowser(Lesson.Category.Url);
            }
        }

        private Exercise Exercise
        {
            get
            {
                // Returns the selected exercise only when a lesson is set, a row is selected, the
                // index is inside Exercises and the exercise's ticker equals the current ticker.
                // Otherwise it returns null.
                if (Lesson == null) return null;
                if (this.listView.SelectedIndices.Count == 0) return null;
                var i = this.listView.SelectedIndices[0];
                if (i >= Exercises.Length) return null;
                if (Ticker == null) return null;
                if (Exercises[i].Ticker != Ticker.Name) return null;
                return Exercises[i];
            }
            set
            {
                // A value not in Exercises, including null, gives -1 and leaves the selection
                // unchanged.
                var i = Array.IndexOf(Exercises, value);
                if (i >= 0)
                {
                    this.listView.SelectedIndices.Clear();
                    this.listView.SelectedIndices.Add(i);
                }
            }
        }

        private void UpdateExercises()
        {
            // Reset first, so no lesson or a lesson without loaded exercises yields an empty list.
            Exercises = new Exercise[0];
            if (Lesson != null && Lesson.Exercises != null)
            {
                Exercises = Lesson.Exercises.Where(IsValidExercise).ToArray();
            }
            this.listView.VirtualListSize = Exercises.Length;
            // Practice is offered only when at least one row exists.
            this.practiceButton.Visible = this.listView.VirtualListSize > 0;
            this.listView.Invalidate();
        }

        private bool IsValidExercise(Exercise exercise)
        {
            if (exercise == null) return false;
            if (Ticker == null) return false;
            if (Simulation == null) return false;
            if (exercise.Ticker != Ticker.Name) return false;
            // Both ends must lie inclusively within [MinDateTime, MaxDateTime]. For example, with
            // data ending 31 Jan 23:59, an exercise from 31 Jan 23:00 to 1 Feb 01:00 is dropped.
            if (exercise.Started < Simulation.MinDateTime) return false;
            if (exercise.Started > Simulation.MaxDateTime) return false;
            if (exercise.Ended < Simulation.MinDateTime) return false;
            if (exercise.Ended > Simulation.MaxDateTime) return false;
            return true;
        }

        private void OnExercises_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Guards against an index past the array by returning a blank row.
            if (e.ItemIndex >= Exercises.Length)
            {
                e.Item = new ListViewItem("");
                return;
            }
            var exercise = Exercises[e.ItemIndex];
            e.Item = new ListViewItem(exercise.Started.ToString("yyyy-MM-dd HH:mm"));

            var duration = exercise.Duration;
            // The selected row shows time left: Ended minus the simulation time while unfinished,
            // otherwise zero.
            if (Exercise == exercise)
            {
                if (!Finished && Simulation.DateTime <= exercise.Ended)
                {
                    duration = exercise.Ended - Simulation.DateTime;
                }
                else
                {
                    duration = new TimeSpan(0);
                }
            }
            // Hours appear only when nonzero. For example, 1 h 5 min 3 s shows as 1:05:03, and 4
            // min 7 s shows as 4:07.
            if (duration.Hours > 0)
            {
                e.Item.SubItems.Add(duration.Hours + ":" + duration.Minutes.ToString("00") + ":" + duration.Seconds.ToString("00"));
            }
            else
            {
                e.Item.SubItems.Add(duration.Minutes + ":" + duration.Seconds.ToString("00"));
            }

            // Rows with any other mark keep the list's foreground colour.
            switch (Program.Settings.ExerciseMarks[exercise.Key])
            {
                case "won":
                    e.Item.ForeColor = Color.Green;
                    break;
                case "lost":
                    e.Item.ForeColor = Color.Red;
                    break;
                case "breakeven":
                    e.Item.ForeColor = Color.DarkGray;
                    break;
            }
        }

        private void OnSelectedExerciseChanged(object sender, EventArgs e)
        {
            // Closes any exercise still running, so its result is recorded before the selection
            // moves on.
            OnExerciseFinished();

            var exercise = Exercise;
            if (exercise == null) return;

            if (Simulation.Quotes == null)
            {
                Win.ErrorDialog("No quotes selected".Translate());
                return;
            }

            if (Simulation.Quotes[exercise.Ticker] == null)
            {
                Win.ErrorDialog("No quotes for {0}".Translate().R(exercise.Ticker));
                return;
            }

            // Rewinds to the exercise start with the simulation paused, then notifies other
            // windows through RaiseSimulationUpdated.
            Extentions.ShowBarChart(Ticker, false, true, true);
            this.Finished = false;
            Simulation.IsRunning = false;
            Simulation.DateTime = exercise.Started;
            MainForm.Current.RaiseSimulationUpdated();
        }

        private void OnExerciseDoubleClick(object sender, MouseEventArgs e)
        {
            OnPractice(this, new EventArgs());
        }

        private void OnPractice(object sender, EventArgs e)
        {
            if (Simulation == null) return;
            // With no valid selection, row 0 is selected. The resulting selection change rewinds
            // the simulation. Exercise is then read again, because the row may still not match the
            // ticker.
            if (Exercise == null)
            {
                if (Exercises.Length == 0) return;
                this.listView.SelectedIndices.Add(0);
            }
            var exercise = Exercise;
            if (exercise == null) return;
            // Marks the exercise breakeven until its result is known.
            RunningExercise = exercise;

            Extentions.ShowBarChart(Ticker, true, true, true);
            this.Finished = false;
            Simulation.DateTime = exercise.Started;
            Simulation.Speed = 1;

            // Deleting every order and restoring InitialBalance happen in one transaction, so each
            // run starts from a fresh account.
            using (var transaction = Simulation.BeginTransaction())
            {
                foreach (var order in Simulation.Account.Orders.All)
                {
                    order.Delete();
                }

                Simulation.Account.Balance = Simulation.Account.InitialBalance;
                transaction.Commit();
            }
            // The account's cached order lists still hold the deleted orders until flushed.
            Simulation.Account.Orders.Flush();

            // Started only after the account reset and flush.
            Simulation.IsRunning = true;

            this.listView.Invalidate();
            MainForm.Current.RaiseSimulationUpdated();
        }

        private void OnRedraw(object sender, EventArgs e)
        {
            // Fired by redrawTimer, so the selected row's remaining time updates while the
            // simulation runs.
            this.listView.Invalidate();
        }

        private Exercise NextUnplayedExercise
        {
            get
            {
                // Scans the rows after the selection and skips any with a mark. For example, with
                // row 2 selected, row 3 marked won and row 4 unmarked, row 4 is returned.
                if (this.listView.VirtualListSize == 0) return null;
                if (this.listView.SelectedIndices.Count == 0) return null;
                for (int i=this.listView.SelectedIndices[0] + 1; i < this.listView.VirtualListSize && i < Exercises.Length; i++)
                {
                    var exercise = Exercises[i];
                    if (Program.Settings.ExerciseMarks[exercise.Key].HasValue()) continue;
                    return exercise;
                }
                return null;
            }
        }

        private void OnNextExercise(object sender, EventArgs e)
        {
            if (NextUnplayedExercise == null) return;
            // Selecting the row runs OnSelectedExerciseChanged, which finishes the old exercise
            // and rewinds. Practice then starts on the new one.
            Exercise = NextUnplayedExercise;
            OnPractice(this, new EventArgs());
        }
    }
}
