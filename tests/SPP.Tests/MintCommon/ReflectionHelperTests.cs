/*
 * Tests the reflection helper, which is bound to a type and optionally to one instance of exactly
 * that type. Sample provides properties of several types, a marked key property, methods to invoke
 * and an interface, while DerivedSample checks that subclasses are refused. Later tests check how
 * missing instances and unknown names fail, and that cached lookups neither hide nor add entries.
 */
using System;
using System.Linq;
using Mint.Common;
using Xunit;

namespace SPP.Tests.MintCommon
{
    public class ReflectionHelperTests
    {
        [AttributeUsage(AttributeTargets.Property)]
        public class KeyAttribute : Attribute { }

        /// <summary>
        /// IComparable gives ImplementsInterface a positive case, and IDisposable, which Sample
        /// lacks, gives the negative one.
        /// </summary>
        public class Sample : IComparable
        {
            [Key] public int Id { get; set; }
            public string Name { get; set; }
            public decimal Price { get; set; }
            public int Add(int a, int b) { return a + b; }
            public string Shout() { return (Name ?? "").ToUpper(); }
            public override string ToString() { return "Sample " + Id; }
            public int CompareTo(object other) { return 0; }
        }

        public class DerivedSample : Sample { }

        [Fact]
        public void ReadsAndWritesPropertiesOfTheInstance()
        {
            var sample = new Sample { Id = 3 };
            var helper = new ReflectionHelper(typeof(Sample), sample);

            helper.SetPropertyValue("Name", "tea");
            Assert.Equal("tea", sample.Name);
            Assert.Equal(3, helper.GetPropertyValue("Id"));
            Assert.Equal("3", helper.GetPropertyValueAsString("Id"));

            var other = new Sample();
            // Passing a target sets that object and leaves the bound instance untouched, as the
            // next two asserts show.
            helper.SetPropertyValue(other, "Name", "coffee");
            Assert.Equal("coffee", other.Name);
            Assert.Equal("tea", sample.Name);
        }

        [Fact]
        public void EmptyStringValueFallsBackToTheDefault()
        {
            var helper = new ReflectionHelper(typeof(Sample), new Sample { Name = "" });
            // An empty string value is treated like a missing one, and the given default is
            // returned.
            Assert.Equal("unnamed", helper.GetPropertyValueAsString("Name", "unnamed"));
        }

        [Fact]
        public void ListsAndFindsProperties()
        {
            var helper = new ReflectionHelper(typeof(Sample));

            // Reflection does not promise any property order, so the names are sorted before
            // comparing.
            Assert.Equal(new[] { "Id", "Name", "Price" }, helper.GetProperties().Select(p => p.Name).OrderBy(n => n));
            // Name, a string, is left out of the simple properties, while the int and decimal ones
            // are kept.
            Assert.Equal(new[] { "Id", "Price" }, helper.GetSimpleProperties().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("Id", helper.FindPropertyByAttribute(typeof(KeyAttribute)).Name);
            Assert.Null(helper.FindPropertyByAttribute(typeof(ObsoleteAttribute)));
            Assert.True(helper.ContainsProperty("Name"));
            Assert.False(helper.ContainsProperty("Colour"));
            Assert.Equal("Name", helper.GetProperty("Name").Name);
            Assert.True(helper.ContainsMethod("Shout"));
            Assert.False(helper.ContainsMethod("Whisper"));
            Assert.True(helper.ImplementsInterface(typeof(IComparable)));
            Assert.False(helper.ImplementsInterface(typeof(IDisposable)));
        }

        [Fact]
        public void InvokesMethodsChosenByArgumentTypes()
        {
            var helper = new ReflectionHelper(typeof(Sample), new Sample { Id = 9, Name = "tea" });

            // The overload is chosen from the runtime types of the arguments, and passing no
            // arguments picks the parameterless Shout.
            Assert.Equal(5, helper.InvokeMethod("Add", 2, 3));
            Assert.Equal("TEA", helper.InvokeMethod("Shout"));
            Assert.Equal("Sample 9", helper.InvokeToString());
        }

        [Fact]
        public void InstanceMustBeOfExactlyTheReflectedType()
        {
            var helper = new ReflectionHelper(typeof(Sample), new Sample());

            // A subclass instance is refused both at construction and as an explicit target, and a
            // null Instance is refused too.
            Assert.Throws<ArgumentException>(() => new ReflectionHelper(typeof(Sample), new DerivedSample()));
            Assert.Throws<ArgumentNullException>(() => helper.Instance = null);
            Assert.Throws<InvalidOperationException>(() => helper.SetPropertyValue(new DerivedSample(), "Name", "x"));
        }

        [Fact]
        public void RefusesUnknownPropertiesAndValueAccessWithoutInstance()
        {
            var helper = new ReflectionHelper(typeof(Sample), new Sample());
            // An unknown name fails differently on read (ArgumentOutOfRangeException) than on
            // write (ArgumentNullException).
            Assert.Throws<ArgumentOutOfRangeException>(() => helper.GetPropertyValue("Colour"));
            Assert.Throws<ArgumentNullException>(() => helper.SetPropertyValue("Colour", "red"));

            var typeOnly = new ReflectionHelper(typeof(Sample));
            // With no bound instance, reading throws, but writing to an explicit target works and
            // does not bind that target.
            Assert.Throws<ArgumentNullException>(() => typeOnly.GetPropertyValue("Name"));
            var target = new Sample();
            typeOnly.SetPropertyValue(target, "Name", "milk");
            Assert.Equal("milk", target.Name);
            Assert.Null(typeOnly.Instance);

            var sample = new Sample();
            var helper2 = new ReflectionHelper(typeof(Sample), sample);
            // A failed write to an explicit target must leave the same object bound as before.
            Assert.Throws<ArgumentNullException>(() => helper2.SetPropertyValue(new Sample(), "Colour", "red"));
            Assert.Same(sample, helper2.Instance);
        }

        [Fact]
        public void CachesLookupsWithoutHidingOrAddingEntries()
        {
            var helper = new ReflectionHelper(typeof(Sample));
            // The lookup with different casing runs first, so whatever it caches under "name" must
            // not affect the later "Name" lookup.
            helper.ContainsProperty("name");
            Assert.Equal("Name", helper.GetProperty("Name").Name);

            helper.GetProperties();
            Assert.False(helper.ContainsProperty("Colour"));
            // After GetProperties has filled the cache, the failed lookup of Colour must not add
            // an entry, so the counts stay at 3 and 2.
            Assert.Equal(3, helper.GetProperties().Length);
            Assert.Equal(2, helper.GetSimpleProperties().Length);

            var invoker = new ReflectionHelper(typeof(Sample), new Sample());
            invoker.InvokeMethod("Add", 1, 2);
            invoker.InvokeMethod("Add", 3, 4);
            // This reads the private Hashtable _cachedMethodInfo by name, so renaming the field
            // breaks the test. Two calls with the same method and argument types must share one
            // cache entry.
            var methods = (System.Collections.Hashtable)typeof(ReflectionHelper)
                .GetField("_cachedMethodInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(invoker);
            Assert.Single(methods);
        }

        [Fact]
        public void ConvertsThePropertyTypeToAString()
        {
            // Works on any type: string's int Length is 3 for "tea" and comes back as "3".
            Assert.Equal("3", new ReflectionHelper(typeof(string), "tea").GetPropertyValueAsString("Length"));
        }
    }
}
