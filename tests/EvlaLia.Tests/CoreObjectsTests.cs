/*
 * Checks the program's core objects with xUnit facts: the settings store and its files, editable
 * properties, class factories, collections, reflection wrappers, progress, waiting, filtering and
 * RSA. Each fact builds its own objects and checks what they return, usually after a second
 * instance has reopened the same path, so values must come back from disk and not from memory.
 * xUnit makes a new class instance for each fact and disposes it afterwards, so every fact gets
 * its own temporary folder, which Dispose removes. The progress fact changes static hooks on
 * Progress and puts them back in a finally block, because that state is shared by every test in
 * the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations.Modes;
using EvlaLia.Misc;
using EvlaLia.Reflection;
using EvlaLia.Reflection.Properties;
using EvlaLia.Strings;
using EvlaLia.Threads;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// The core objects the program is built on: the settings store and its files, editable
    /// properties, class factories, collections, reflection wrappers, progress and RSA.
    /// </summary>
    public class CoreObjectsTests : IDisposable
    {
        /// <summary>
        /// A new Guid for each instance keeps facts from seeing each other's files; the "N" format
        /// gives 32 hex digits with no hyphens.
        /// </summary>
        readonly string Folder = Path.Combine(Path.GetTempPath(), "CoreObjectsTests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Facts that never write leave no folder, hence the check; the true argument removes
            // the contents as well, because a folder that isn't empty can't be deleted otherwise.
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }

        #region Settings store and files

        enum Wheel { None, Zoom, Scroll }

        [Fact]
        public void SettingsStore_KeepsValuesAcrossReopen()
        {
            // The time has seconds in it, and Assert.Equal on DateTime compares ticks, so the
            // store must keep the full value.
            var date = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Local);
            var store = new FolderObject(Folder);
            store.Set("LanguageID", 7);
            // 0.1 + 0.2 is not exactly 0.3, so exact equality after reopening shows the double is
            // stored with enough digits to come back bit for bit.
            store.Set("InitialBalance", 0.1 + 0.2);
            store.Set("UseHTTPS", true);
            store.Set("Wheel", Wheel.Scroll);
            store.Set("CheckedForUpdates", date);
            store.Set("Favorites", new[] { "Arrow", "Ruler" });
            // The text holds line breaks, a backslash and an equals sign, all of which matter to a
            // line-based text format; the check after reopening expects them back unchanged.
            store["Swaps"] = "\nEURUSD 0.65 -1.31\nC:\\new=1\n";
            store["ApiLogin"] = "someone";
            // Writing null after a value leaves the key reading as null after reopening, so null
            // clears the value.
            store["ApiLogin"] = null;

            var reopened = new FolderObject(Folder);
            Assert.Equal(7, reopened.Get("LanguageID", 1));
            Assert.Equal(0.1 + 0.2, reopened.Get("InitialBalance", 0d));
            Assert.True(reopened.Get("UseHTTPS", false));
            Assert.Equal(Wheel.Scroll, reopened.Get("Wheel", Wheel.None));
            Assert.Equal(date, reopened.Get("CheckedForUpdates", DateTime.MinValue));
            Assert.Equal(new[] { "Arrow", "Ruler" }, reopened.Get("Favorites", new string[0]));
            Assert.Equal("\nEURUSD 0.65 -1.31\nC:\\new=1\n", reopened["Swaps"]);
            Assert.Null(reopened["ApiLogin"]);
        }

        [Fact]
        public void SettingsStore_MissingOrUnreadableValueGivesDefault()
        {
            var store = new FolderObject(Folder);
            // Text that int can't parse and a name that isn't a member of Wheel are both stored
            // here, and Get returns the caller's default for each instead of throwing.
            store["LanguageID"] = "abc";
            store["Wheel"] = "Removed";

            Assert.Equal(1, store.Get("LanguageID", 1));
            Assert.Equal(Wheel.Zoom, store.Get("Wheel", Wheel.Zoom));
            // A key that was never written also gives the default.
            Assert.Equal("USD", store.Get("Currency", "USD"));
        }

        [Fact]
        public void DictionaryFile_KeepsValuesAcrossReopen()
        {
            var path = Path.Combine(Folder, "ExerciseMarks");
            var marks = new DictionaryFile(path);
            marks["12.3"] = "won";
            marks["12.4"] = "lost";
            // As in the settings store, null clears an entry, and the clear survives the reopen.
            marks["12.4"] = null;

            var reopened = new DictionaryFile(path);
            Assert.Equal("won", reopened["12.3"]);
            Assert.Null(reopened["12.4"]);
        }

        [Fact]
        public void RecentStringList_KeepsNewestFirstWithoutRepeatsUpToMax()
        {
            var path = Path.Combine(Folder, "RecentChartTypes");
            // Trace with a maximum of 3: a, b and c give c, b, a; adding a again moves it to the
            // front, giving a, c, b; adding d puts it first and drops b, the oldest, leaving d, a,
            // c.
            var recent = new RecentStringList(path, 3);
            foreach (var item in new[] { "a", "b", "c", "a", "d" })
                recent.Add(item);

            Assert.Equal(new[] { "d", "a", "c" }, recent);
            Assert.Equal(new[] { "d", "a", "c" }, new RecentStringList(path, 3));
        }

        [Fact]
        public void StringSetFile_HoldsDefaultsUntilChangedThenKeepsChanges()
        {
            var path = Path.Combine(Folder, "HiddenHistoryColumns");
            // Defaults apply while nothing is saved; after Remove and Add the changed set, which
            // still holds Error from the defaults, is what the reopened instance reads, so Comment
            // stays removed even though it is among the defaults.
            var hidden = new StringSetFile(path) { DefaultValues = new[] { "Comment", "Error" } };
            Assert.True(hidden.Contains("Comment"));

            hidden.Remove("Comment");
            hidden.Add("Swap");

            var reopened = new StringSetFile(path) { DefaultValues = new[] { "Comment", "Error" } };
            Assert.False(reopened.Contains("Comment"));
            Assert.True(reopened.Contains("Error"));
            Assert.True(reopened.Contains("Swap"));
        }

        #endregion

        #region Editable properties

        /// <summary>
        /// An int setting whose range is checked when Required, as the program's IntProperty does.
        /// </summary>
        class NumberAttribute : PropertyAttribute
        {
            /// <summary>
            /// int.MinValue means no lower bound unless the attribute usage sets MinValue.
            /// </summary>
            public int MinValue = int.MinValue;

            public NumberAttribute(string name, string description) : base(name, description) { }

            public override string ToValueString(object value) => ((int)value).ToString();

            public override bool TryParse(string value, out object parsed)
            {
                // TryParse sets number to 0 on failure, so parsed is always assigned and callers
                // must look at the returned bool.
                var ok = int.TryParse(value, out var number);
                parsed = number;
                return ok;
            }

            /// <summary>
            /// Only Required values are checked against MinValue; without Required, any int passes.
            /// </summary>
            public override bool IsValid(object value) => !Required || (int)value >= MinValue;

            /// <summary>
            /// These facts never open an editor, so TryEdit is never reached.
            /// </summary>
            public override bool TryEdit(object oldValue, out object newValue) => throw new NotSupportedException();
        }

        class TextAttribute : PropertyAttribute
        {
            public TextAttribute(string name, string description) : base(name, description) { }

            public override bool IsValid(object value) => true;

            public override bool TryEdit(object oldValue, out object newValue) => throw new NotSupportedException();
        }

        class Tool
        {
            /// <summary>
            /// With MinValue 1 and Required set, a width of 0 fails IsValid, which the Deserialize
            /// and Commit facts rely on.
            /// </summary>
            [Number("Width", "Width", MinValue = 1, Required = true)]
            public int Width = 2;

            [Text("Label", "Label")]
            public string LabelText { get; set; } = "a";

            /// <summary>
            /// Extra has no attribute of its own and is reached only through the property that
            /// Dynamic yields.
            /// </summary>
            public int Extra = 3;

            [Properties]
            public IEnumerable<Property> Dynamic
            {
                // Property_Dynamic reads and writes through delegates that take the owning object,
                // so Extra is serialized and parsed like the attributed members, using
                // NumberAttribute's parsing.
                get { yield return new Property_Dynamic(this, "Extra", new NumberAttribute("Extra", "Extra"), typeof(int), o => ((Tool)o).Extra, (o, v) => ((Tool)o).Extra = (int)v); }
            }
        }

        [Fact]
        public void ObjectProperties_SerializeThenDeserialize_RestoresValues()
        {
            // The label holds a line break and an equals sign, so the serialized text must escape
            // them or the round trip would split it.
            var source = new Tool { Width = 5, LabelText = "two\nlines=x", Extra = 9 };
            var target = new Tool();

            ObjectProperties.Deserialize(target, ObjectProperties.Serialize(source));

            Assert.Equal(5, target.Width);
            Assert.Equal("two\nlines=x", target.LabelText);
            Assert.Equal(9, target.Extra);
            // The indexer gives the text form from ToValueString, not the int.
            Assert.Equal("5", new ObjectProperties(target)["Width"]);
        }

        [Fact]
        public void ObjectProperties_Deserialize_KeepsValueWhenTextIsInvalidOrUnparsable()
        {
            var tool = new Tool();

            // Trace: Width=0 parses but fails IsValid, so 2 stays; Extra=x fails TryParse, so 3
            // stays; Unknown matches no property and is skipped; Label=b sets LabelText, which
            // shows lines are matched by the attribute's name and not by the member's name.
            ObjectProperties.Deserialize(tool, "Width=0\nExtra=x\nUnknown=1\nLabel=b");

            Assert.Equal(2, tool.Width);
            Assert.Equal(3, tool.Extra);
            Assert.Equal("b", tool.LabelText);
        }

        [Fact]
        public void ObjectProperties_EditsReachObjectOnlyOnCommit()
        {
            var tool = new Tool();
            var properties = new ObjectProperties(tool);
            var width = properties.First(x => x.Name == "Width");

            // Value takes text; 0 makes the whole set invalid, while 4 makes it valid again, but
            // the tool keeps 2 until Commit writes the values through.
            width.Value = "0";
            Assert.False(properties.IsValid);
            width.Value = "4";
            Assert.True(properties.IsValid);
            Assert.Equal(2, tool.Width);

            properties.Commit();
            Assert.Equal(4, tool.Width);
        }

        #endregion

        #region Class factories

        [Fact]
        public void ClassFactory_CreatesRegisteredClassesByName()
        {
            // The factory resolves "M5" to the class registered as "M" and gives the instance the
            // full name.
            var timeframe = Timeframe.Get("M5");

            Assert.IsType<Timeframe_M>(timeframe);
            Assert.Equal("M5", timeframe.Name);
            Assert.Equal("H", Timeframe.Factory.GetName(typeof(Timeframe_H)));
            Assert.False(Timeframe.Factory.Contains("X"));
            // An unknown name is reported as NotSupportedException by Get but as
            // KeyNotFoundException by CreateInstance, so callers must catch according to the entry
            // point they use.
            Assert.Throws<NotSupportedException>(() => Timeframe.Get("X5"));
            Assert.Throws<KeyNotFoundException>(() => Timeframe.Factory.CreateInstance("X", 0, 1));
        }

        [Fact]
        public void ClassFactory_ListsTypesWithTheirAttributes()
        {
            // Types are sorted by the Order value on each type's SimulationModeAttribute;
            // Assert.Equal then requires exactly these two names in this order.
            var names = SimulationMode.Factory.Types
                .OrderBy(x => SimulationMode.Factory.GetAttribute<SimulationModeAttribute>(x).Order)
                .Select(x => SimulationMode.Factory.GetName(x));

            Assert.Equal(new[] { "Simulation", "Replay" }, names);
        }

        #endregion

        #region Collections

        [Fact]
        public void UniqueSortedList_KeepsOrderIgnoresEqualItemsAndFindsExactOnly()
        {
            var list = new UniqueSortedList<DateTime>();
            // Day 1 is added twice and the second add is ignored, so three items remain in
            // ascending order.
            foreach (var day in new[] { 5, 1, 3, 1 })
                list.Add(new DateTime(2024, 1, day));

            Assert.Equal(new[] { 1, 3, 5 }, list.Select(x => x.Day));
            Assert.Equal(1, list.IndexOf(new DateTime(2024, 1, 3)));
            // IndexOf finds only an exact item: day 4 gives -1, not the position where it would be
            // inserted.
            Assert.Equal(-1, list.IndexOf(new DateTime(2024, 1, 4)));
        }

        [Fact]
        public void UniqueListAndOrderedSet_KeepFirstAddedOrderWithoutRepeats()
        {
            var list = new UniqueList<int>();
            foreach (var i in new[] { 3, 1, 3, 2 })
                list.Add(i);
            // The collection initializer calls Add after the constructor's items are in, so
            // "recent" added again keeps its first place.
            var set = new OrderedSet<string>(new[] { "recent", "b" }) { "a", "recent" };

            Assert.Equal(new[] { 3, 1, 2 }, list);
            Assert.Equal(new[] { "recent", "b", "a" }, set);
        }

        [Fact]
        public void ThreadSafeList_CanChangeWhileEnumeratedAndFromManyThreads()
        {
            var list = new ThreadSafeList<int>();
            // 1000 concurrent adds must all land, and removing while the foreach is running must
            // not throw as it would on List<T>; together these leave 500 odd numbers.
            System.Threading.Tasks.Parallel.For(0, 1000, i => list.Add(i));
            foreach (var i in list)
                if (i % 2 == 0) list.Remove(i);

            Assert.Equal(500, list.Count);
        }

        #endregion

        #region Reflection wrappers

        /// <summary>
        /// The values are not consecutive, so a member's position and its integer value differ.
        /// </summary>
        enum Periods { M1 = 1, H1 = 60, D1 = 1440 }

        class InputAttribute : Attribute { }

        class Script
        {
            [Input] public int Period = 14;
            [Input] public string Symbol { get; set; } = "EURUSD";
            public int Calls;
            public void OnInit() => Calls++;
        }

        [Fact]
        public void ObjectWrapper_ReachesMembersByName()
        {
            var script = new Script();
            var wrapper = new ObjectWrapper(script);

            wrapper["Period"] = 20;
            // InvokeIfExists returns true when it found and called the method, and false when no
            // method matches, as with "init" against OnInit.
            Assert.True(wrapper.InvokeIfExists("OnInit", null));
            Assert.False(wrapper.InvokeIfExists("init", null));
            Assert.Null(wrapper.GetPropertyWrapper("Missing"));

            Assert.Equal(20, script.Period);
            Assert.Equal(1, script.Calls);
            // A field and a property both marked Input are found; the attribute is named without
            // its "Attribute" suffix, and OrderBy is there because the wrappers come back in no
            // fixed order.
            Assert.Equal(new[] { "Period", "Symbol" }, wrapper.GetPropertyWrappersWithAttribute("Input").Select(x => x.Key).OrderBy(x => x));
        }

        [Fact]
        public void EnumReflector_MapsScriptIntegersToMembers()
        {
            var reflector = new EnumReflector(typeof(Periods));

            // GetValue returns the member whose integer value equals the argument, and the given
            // default when none does, as with 2.
            Assert.Equal(Periods.H1, reflector.GetValue(60, Periods.M1));
            Assert.Equal(Periods.M1, reflector.GetValue(2, Periods.M1));
            Assert.Equal(1440, reflector.GetIndex(Periods.D1, -1));
            // Casting 5 gives a value with no member, so GetIndex returns the default.
            Assert.Equal(-1, reflector.GetIndex((Periods)5, -1));
        }

        #endregion

        #region Miscellaneous

        sealed class Indicator : IDisposable
        {
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void Progress_ShowsIndicatorAndReportsPercentChanges()
        {
            var indicators = new Dictionary<Progress, Indicator>();
            // The hook is a static field; the dictionary is locked around both the write and the
            // read, so the later check holds even if the hook runs on another thread.
            Progress.ShowProgressIndicator = p => { lock (indicators) return indicators[p] = new Indicator(); };
            var frequency = Progress.UpdateFrequency;
            // With a frequency of 0 no update is held back by timing; the old value is saved first
            // and restored in finally because it is static.
            Progress.UpdateFrequency = 0;
            try
            {
                var updates = 0;
                var progress = new Progress { Total = 200 };
                using (progress)
                {
                    progress.Updated += (s, e) => updates++;
                    // With a Total of 200, Current 1 is 0.5 percent, which stays at 0; 2 gives 1
                    // and 150 gives 75, so the two updates counted match the two percent changes.
                    progress.Current = 1;
                    progress.Current = 2;
                    progress.Current = 150;
                    Assert.Equal(75, progress.Percents);
                }

                Assert.Equal(2, updates);
                // Disposing the Progress disposed the indicator that the hook returned for it.
                lock (indicators) Assert.True(indicators[progress].Disposed);
            }
            finally
            {
                // Clearing the hook keeps later Progress objects from calling a lambda that
                // captured this fact's dictionary.
                Progress.ShowProgressIndicator = null;
                Progress.UpdateFrequency = frequency;
            }
        }

        [Fact]
        public void MemoryManager_OutOfMemoryEmptiesCaches()
        {
            // The cache is never given to MemoryManager, yet the call below empties it, so
            // creating it is enough for the manager to reach it.
            var cache = new CacheDictionary<string, int> { ["a"] = 1 };

            MemoryManager.OnOutOfMemoryException();

            Assert.Empty(cache);
        }

        [Fact]
        public void WaitUntil_RunsActionOnceConditionHolds()
        {
            var ready = false;
            using (var done = new ManualResetEventSlim())
            {
                // The check that Then hasn't run within 300 ms shows the action waits while the
                // condition is false; once ready is set, it must run within 5 seconds.
                Wait.Until(() => ready).Then(done.Set);
                Assert.False(done.Wait(300));
                ready = true;
                Assert.True(done.Wait(5000));
            }
        }

        [Fact]
        public void StringFilter_PassesTextHoldingEveryWordInAnyCase()
        {
            // The filter splits on spaces and matches without regard to case; every word must
            // appear, so "MACD.mq4" alone fails because it lacks "error", and a filter with no
            // words passes anything.
            var filter = new StringFilter("macd ERROR");

            Assert.True(filter.IsValid("MACD.mq4 Compile error"));
            Assert.False(filter.IsValid("MACD.mq4"));
            Assert.True(new StringFilter(" ").IsValid("anything"));
        }

        [Fact]
        public void Crypto_DecryptsWhatThePublicKeyEncrypted()
        {
            string publicKey, privateKey;
            // ExportCspBlob(false) gives only the public part and true includes the private part;
            // Crypto takes both as Base64 text.
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                publicKey = Convert.ToBase64String(rsa.ExportCspBlob(false));
                privateKey = Convert.ToBase64String(rsa.ExportCspBlob(true));
            }
            var key = Guid.NewGuid().ToString();

            Assert.Equal(key, Crypto.DecryptWithPrivateKey(privateKey, Crypto.EncryptWithPublicKey(publicKey, key)));
        }

        [Fact]
        public void Crypto_EncryptsWithTheProgramsPublicKeyBlob()
        {
            // Settings.PublicKey of the Windows program.
            const string programKey = "BgIAAACkAABSU0ExAAQAAAEAAQAlppaCbUT5q4LESq3jhSg8/N/6tqGl94POmqJHZ5o+iPiIDLgFIonSMeniZkZU1GqGarnEPrR6RnajFOslMOK9FIPYbfBt+XZR1xgbYRHV9KTy+t3KBWx2TgqKQI+BYR/YUeG+b4GQTy73dS9eDojPCV+O4p5eyV+d03eosSWjrQ==";

            // The check expects 128 bytes, the size of RSA output for a 1024-bit modulus.
            Assert.Equal(128, Crypto.EncryptWithPublicKey(programKey, Guid.NewGuid().ToString()).Length);
        }

        #endregion
    }
}
