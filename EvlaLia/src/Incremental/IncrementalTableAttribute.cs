using EvlaLia.Reflection;

namespace EvlaLia.Incremental
{
    /// <summary>
    /// Names the table an IncrementalORM.Object subclass is stored in; IncrementalORM.ClassFactory
    /// is built from the classes that carry it. In a dotted name such as "Trade.Market" the part
    /// before the first '.' is the table and the rest is stored as the row's Discriminator.
    /// </summary>
    public class IncrementalTableAttribute : ClassFactoryAttribute
    {
        public IncrementalTableAttribute(string name) : base(name)
        {
        }
    }
}
