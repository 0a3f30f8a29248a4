using IXVEVO.JALRAREN.Utils.MgrTran;

using System;
using Xunit;

// TranslationManager is static: its tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.JALRAREN.Utils.MgrTran.Tests
{
    /// <summary>
    /// Tests of TranslationManager; each leaves the active language as it found it.
    /// </summary>
    public class TranslationManagerTests : IDisposable
    {
        private readonly string startLanguage = TranslationManager.ActiveLanguage;

        public void Dispose()
        {
            TranslationManager.ActiveLanguage = startLanguage;
        }

        [Fact]
        public void NativeNameChoosesItsCultureAndAnUnknownOneFallsBackToEnglish()
        {
            TranslationManager.SetActiveLanguageBasedOnNativeName("Deutsch (Deutschland)");
            Assert.Equal("de-DE", TranslationManager.ActiveLanguage);

            TranslationManager.SetActiveLanguageBasedOnNativeName("Klingon");
            Assert.Equal("en-US", TranslationManager.ActiveLanguage);
        }
    }
}
