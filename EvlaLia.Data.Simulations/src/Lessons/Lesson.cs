/*
 * Holds a lesson's ID and name, its owning category and its exercises.
 */
namespace EvlaLia.Data.Simulations.Lessons
{
    public class Lesson
    {
        public string ID;
        public Category Category;
        public string Name;
        public Exercise[] Exercises;
    }
}
