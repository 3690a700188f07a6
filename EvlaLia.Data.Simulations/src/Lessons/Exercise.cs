/*
 * Describes one exercise of a lesson, with its ticker and its start and end times.
 */
using System;

namespace EvlaLia.Data.Simulations.Lessons
{
    public class Exercise
    {
        public Lesson Lesson;
        public int ID;
        public string Ticker;
        public DateTime Started, Ended;
        public TimeSpan Duration => Ended - Started;
        /// <summary>
        /// Joins the lesson ID and the exercise ID with a dot, so lesson "A" exercise 3 gives
        /// "A.3"; Lesson must be set first.
        /// </summary>
        public string Key => Lesson.ID + "." + ID.ToString();
    }
}
