/*
 * Groups lessons under a name, icon and url; the Lessons list itself cannot be replaced.
 */
using System.Collections.Generic;

namespace EvlaLia.Data.Simulations.Lessons
{
    public class Category
    {
        public string Name, Icon, Url;
        public readonly List<Lesson> Lessons = new List<Lesson>();
    }
}
