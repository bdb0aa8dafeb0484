/*
 * Tests the wizard base classes through minimal stubs: a wizard whose pages live in a public list
 * and which counts selection-change callbacks, and pages that count their Apply and Revert calls.
 * Make builds one wizard with three such pages. The first test drives selection and checks each
 * page's state flags, its property notifications and the wizard's navigation availability. The
 * second test checks how each dispose mode reaches Apply or Revert and that disposed pages are
 * detached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BrineLia;
using Xunit;

namespace VisualLibrary.Tests
{
    public class WizardTests
    {
        class Wizard : BaseViewModelWizardPages
        {
            public readonly List<IWizardPage> List = new List<IWizardPage>();
            /// <summary>
            /// Counts ChangedSelectedPageImpl calls, so a test can check that one selection raises
            /// it exactly once.
            /// </summary>
            public int Changed;
            public override IEnumerable<IWizardPage> Pages => List;
            protected override void ChangedSelectedPageImpl() => Changed++;
            public override void Revert() { }
            public override void Apply(object tag) { }
            public override void Dispose(EWizardDisposeMode mode) { }
            public override ICommand NextCommand => null;
            public override ICommand PreviousCommand => null;
            public override bool IsDisposed => false;
        }

        class Page : BaseViewModelWizardPage
        {
            public int Applied, Reverted;
            public Page(IWizardPages pages) : base(pages) { IsInit = true; }
            public override string Title => "page";
            public override object SelectedPageMode => null;
            public override bool IsInit { get; protected set; }
            public override bool HasError { get; protected set; }
            public override bool BackPageMode() => true;
            public override void FirstPageMode() { }
            public override bool NextPageMode() => true;
            /// <summary>
            /// Counts calls and always succeeds with no error, so an Apply-mode dispose can be
            /// observed by the count alone.
            /// </summary>
            public override bool Apply(out string error) { Applied++; error = null; return true; }
            public override void Revert() => Reverted++;
            public override void OnSelectedPageChangedImpl() { }
        }

        static (Wizard, Page[]) Make()
        {
            var wizard = new Wizard();
            // Each page receives the wizard while the wizard's List is still empty, and the pages
            // are added afterwards.
            var pages = Enumerable.Range(0, 3).Select(_ => new Page(wizard)).ToArray();
            wizard.List.AddRange(pages);
            return (wizard, pages);
        }

        [Fact]
        public void SelectionMovesStateAndNavigation()
        {
            var (wizard, pages) = Make();
            var notified = new List<string>();
            pages[1].PropertyChanged += (s, e) => notified.Add(e.PropertyName);

            pages[1].SelectPageCommand.Execute(null);
            Assert.Same(pages[1], wizard.SelectedPage);
            // The newly selected page must raise exactly these three notifications, in this order.
            Assert.Equal(new[] { "IsSelected", "IsPassed", "IsPassedOrSelected" }, notified);
            Assert.Equal(1, wizard.Changed);
            Assert.True(pages[0].IsPassed && pages[0].IsPassedOrSelected && !pages[0].IsSelected);
            Assert.True(pages[1].IsSelected && !pages[1].IsPassed && pages[1].IsPassedOrSelected);
            Assert.False(pages[2].IsPassedOrSelected);
            // With the middle page selected, both directions are available.
            Assert.True(wizard.IsAvaibleNext && wizard.IsAvaiblePrevious);

            wizard.SelectedPage = pages[0];
            Assert.True(wizard.IsAvaibleNext);
            Assert.False(wizard.IsAvaiblePrevious);
            // Stepping back to index 0 keeps the highest index reached, 1.
            Assert.Equal(1, wizard.MaxIndexSelectedPage);

            wizard.SelectedPage = pages[2];
            wizard.SelectedPage = pages[1];
            // Reaching index 2 and then stepping back to 1 leaves the maximum at 2.
            Assert.Equal(2, wizard.MaxIndexSelectedPage);
            wizard.SelectedPage = pages[2];
            Assert.False(wizard.IsAvaibleNext);
            Assert.True(pages[2].IsLast && pages[0].IsFirst);
        }

        [Fact]
        public void DisposeAppliesOrRevertsOnceAndDetaches()
        {
            var (wizard, pages) = Make();
            pages[0].Dispose(EWizardDisposeMode.Apply);
            // A repeated Apply dispose must not apply again, so the count below stays at 1.
            pages[0].Dispose(EWizardDisposeMode.Apply);
            pages[1].Dispose(EWizardDisposeMode.Revert);
            // The parameterless Dispose neither applies nor reverts.
            pages[2].Dispose();

            Assert.Equal((1, 0), (pages[0].Applied, pages[0].Reverted));
            Assert.Equal((0, 1), (pages[1].Applied, pages[1].Reverted));
            Assert.Equal((0, 0), (pages[2].Applied, pages[2].Reverted));
            Assert.True(pages.All(p => p.IsDisposed && p.IsWizardDisposed && p.Pages == null));

            var notified = 0;
            pages[0].PropertyChanged += (s, e) => notified++;
            // Once disposed, the page raises no PropertyChanged when it is selected, which shows
            // it no longer follows the wizard.
            wizard.SelectedPage = pages[0];
            Assert.Equal(0, notified);
        }
    }
}
