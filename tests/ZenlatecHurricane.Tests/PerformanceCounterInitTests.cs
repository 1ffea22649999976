using System.Diagnostics;
using Xunit;
using Zenlatec.Hurricane.Lib.Mta.Core;
using Mode = Zenlatec.Hurricane.Lib.Mta.Core.PerformanceCounterInit.PerformanceCounterInitMode;

namespace Zenlatec.Hurricane.Tests
{
    public class PerformanceCounterInitTests
    {
        private const string Category = "HurricaneServerHttpInjection";

        [Fact]
        public void CategoryIsCreatedKeptAndRecreated()
        {
            // Starts with no category, so the first call has to create it.
            if (PerformanceCounterCategory.Exists(Category))
            {
                PerformanceCounterCategory.Delete(Category);
            }
            PerformanceCounterInit.CreateInjectionApiPerformanceCounters();
            Assert.True(PerformanceCounterCategory.CounterExists("Requests / sec", Category));

            PerformanceCounterCategory.Delete(Category);
            // Puts a category of the same name with one unrelated counter in place, to see whether
            // the next calls touch it.
            PerformanceCounterCategory.Create(Category, "older", PerformanceCounterCategoryType.MultiInstance,
                new CounterCreationDataCollection { new CounterCreationData("old counter", "", PerformanceCounterType.NumberOfItems32) });

            // NoOverwrite leaves an existing category alone, even one lacking the expected
            // counters.
            PerformanceCounterInit.CreateInjectionApiPerformanceCounters(Mode.NoOverwrite);
            Assert.True(PerformanceCounterCategory.CounterExists("old counter", Category));

            // Overwrite replaces the category with its own counter set, dropping the old counter.
            PerformanceCounterInit.CreateInjectionApiPerformanceCounters(Mode.Overwrite);
            Assert.False(PerformanceCounterCategory.CounterExists("old counter", Category));
            Assert.True(PerformanceCounterCategory.CounterExists("recipients processed / sec", Category));
        }
    }
}
