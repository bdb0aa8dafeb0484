/*
 * Exercises small helpers from BrineLia: the gzip file cache, named event locks and monitors,
 * grayscale conversion, DPI snapping, colour-to-brush conversion and SynchronizationContextExt
 * posting. RegistryTests checks the registry watcher and the string save and read helpers in a
 * private temporary registry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BrineLia;
using Microsoft.Win32;
using Xunit;

namespace VisualLibrary.Tests
{
    public class HelperTests
    {
        [Fact]
        public void FileCacheRoundTrips()
        {
            // A random name keeps runs from reading each other's cache files.
            var name = Guid.NewGuid().ToString("N");
            // Non-ASCII text checks that the round trip keeps characters beyond ASCII.
            Assert.True(FileCacheHelper.Write(name + ".gz", "текст"));
            Assert.True(FileCacheHelper.Read(name + ".gz", out string text));
            Assert.Equal("текст", text);
            Assert.True(FileCacheHelper.Settings_Write(name, "settings"));
            Assert.True(FileCacheHelper.Settings_Read(name, out text));
            Assert.Equal("settings", text);
            // A file that does not exist gives false and sets the out value to null.
            Assert.False(FileCacheHelper.Read(name + ".absent", out text));
            Assert.Null(text);
        }

        [Fact]
        public void NamedLockAndMonitor()
        {
            var name = "VL-test " + Guid.NewGuid().ToString("N");
            using (var first = new EventWaitHandleHelper(name))
            using (var second = new EventWaitHandleHelper(name))
            {
                // While the first helper holds the named event, a second helper over the same name
                // is refused with either argument.
                Assert.True(first.GetIsAvaibleEvent(true));
                Assert.False(second.GetIsAvaibleEvent(false));
                Assert.False(second.GetIsAvaibleEvent(true));

                var signalled = new ManualResetEventSlim();
                // With false, the monitor must invoke its callback once the event is released.
                using (new EventMonitor(name, false, n => signalled.Set()))
                {
                    first.ReleaseEvent();
                    Assert.True(signalled.Wait(5000));
                }
                // Once the monitor is disposed, the released event can be taken by the second
                // helper.
                Assert.True(second.GetIsAvaibleEvent(true));

                int calls = 0;
                using (new EventMonitor(name, true, n => Interlocked.Increment(ref calls)))
                {
                    second.ReleaseEvent();
                    Assert.True(SpinWait.SpinUntil(() => calls > 0, 5000));
                    // The pause leaves time for any extra callback to show up, so the count of one
                    // shows that a single release fires once.
                    Thread.Sleep(300);
                    Assert.Equal(1, calls);
                }
            }
        }

        [Fact]
        public void GrayscaleKeepsAlpha()
        {
            using (var bitmap = new Bitmap(2, 1))
            {
                // A half-transparent pixel checks that alpha is carried over while the colour
                // channels are merged.
                bitmap.SetPixel(0, 0, Color.FromArgb(128, 200, 30, 60));
                using (var gray = bitmap.ToGrayscaleManaged())
                {
                    var pixel = gray.GetPixel(0, 0);
                    Assert.Equal(128, pixel.A);
                    Assert.True(pixel.R == pixel.G && pixel.G == pixel.B);
                    // NotSame shows a new bitmap is returned, not the source changed in place.
                    Assert.NotSame(bitmap, gray);
                }
            }
        }

        /// <summary>
        /// 112 maps to 100 and 113 to 125, which puts the boundary between them; 400 gives 350, so
        /// values above the table's top step are capped there.
        /// </summary>
        [Theory]
        [InlineData(50, 100)]
        [InlineData(112, 100)]
        [InlineData(113, 125)]
        [InlineData(138, 150)]
        [InlineData(275, 300)]
        [InlineData(400, 350)]
        public void DpiSnapsToStandardScale(int dpi, int scale)
        {
            Assert.Equal(scale, dpi.GetDPIStandartScale());
        }

        [Fact]
        public void DrawingColorToBrush()
        {
            using (var brush = (SolidBrush)Color.Teal.ToBrush())
                Assert.Equal(Color.Teal.ToArgb(), brush.Color.ToArgb());
        }

        [Fact]
        public void PostRunsOnOwnerThread()
        {
            // The SynchronizationContextExt is built on the UI thread, so that thread becomes its
            // owner.
            var (owner, sync) = UiThread.Run(() => (Thread.CurrentThread.ManagedThreadId, new SynchronizationContextExt()));
            Assert.True(UiThread.Run(() => sync.IsThreadSyncContext));
            Assert.False(sync.IsThreadSyncContext);

            int ran = 0;
            var done = new ManualResetEventSlim();
            // Post is called from the test thread, yet the callback must run on the owner thread
            // recorded above.
            sync.Post(_ => { ran = Thread.CurrentThread.ManagedThreadId; done.Set(); });
            Assert.True(done.Wait(10000));
            Assert.Equal(owner, ran);
        }
    }

    public class RegistryTests
    {
        static RegistryTests()
        {
            // MONO_REGISTRY_PATH points Mono's registry at a fresh temporary folder, so these
            // tests write no real user settings.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "vl-registry-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void WatcherSeesChange()
        {
            var sub = @"Software\VisualLibraryTests\" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(sub))
            {
                key.SetValue("v", "1");
                // Substring(9) removes "Software\" (8 letters and a backslash), since the watcher
                // takes the base key and the rest of the path separately.
                var watcher = new RegistryWatcherParams(@"Software\", sub.Substring(9), "v");
                // The first check reports a change because the value has not been read before; a
                // second check with no write in between reports none.
                Assert.True(watcher.ChekValueChanged());
                Assert.False(watcher.ChekValueChanged());
                key.SetValue("v", "2");
                Assert.True(watcher.ChekValueChanged());
                Assert.Equal("2", watcher.Value);
                // A single set entry means two watchers that differ only in letter case are equal
                // and share a hash.
                Assert.Single(new HashSet<RegistryWatcherParams> { watcher, new RegistryWatcherParams(@"SOFTWARE\", sub.Substring(9).ToUpperInvariant(), "V") });
            }
        }

        [Fact]
        public void RegistryStringSavedAndReadBack()
        {
            var sub = @"Software\VisualLibraryTests\" + Guid.NewGuid().ToString("N");
            string value = "unchanged";
            // A missing key gives false and leaves the ref value as it was.
            Assert.False(RegHelpers.ReadRegistryString(sub, "Main_Top", ref value));
            Assert.Equal("unchanged", value);
            RegHelpers.SaveRegistryString(sub, "Main_Top", "120");
            Assert.True(RegHelpers.ReadRegistryString(sub, "Main_Top", ref value));
            Assert.Equal("120", value);
        }
    }
}
