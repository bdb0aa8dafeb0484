/*
 * Checks that the assembly's embedded resources hold every entry that its Designer classes expose.
 * The string table must also hold a caption equal to each ETypeTextSize name, and the bitmap
 * tables' first entry must load as a 32 × 32 bitmap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Resources.Extensions;
using BrineLia.MiveMex;
using VisualLibrary.Properties;
using Xunit;

namespace VisualLibrary.Tests
{
    /// <summary>
    /// Under Mono a ResourceManager over this assembly can't be made (its WPF ThemeInfo attribute does not
    /// load there), so the embedded .resources are read directly, under the names the Designer classes ask for.
    /// </summary>
    public class ResourceTests
    {
        /// <summary>
        /// The stream name is the Designer type's full name plus ".resources".
        /// </summary>
        static DeserializingResourceReader Open(Type designer) =>
            new DeserializingResourceReader(designer.Assembly.GetManifestResourceStream(designer.FullName + ".resources"));

        /// <summary>
        /// The ResourceManager and Culture properties are left out, so only the resource entries
        /// remain.
        /// </summary>
        static string[] DesignerNames(Type designer) => designer.GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(p => p.PropertyType != typeof(ResourceManager) && p.PropertyType != typeof(CultureInfo)).Select(p => p.Name).ToArray();

        [Fact]
        public void StringsHoldEveryDesignerNameAndTextSizeCaptions()
        {
            using (var reader = Open(typeof(ResourcesOverall)))
            {
                // Non-string entries become null here, so the whitespace check below also fails
                // for them.
                var strings = reader.Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value as string);
                foreach (var name in DesignerNames(typeof(ResourcesOverall)))
                    Assert.False(string.IsNullOrWhiteSpace(strings[name]), name);
                // Each text-size caption must be exactly the enum member's name.
                foreach (ETypeTextSize size in Enum.GetValues(typeof(ETypeTextSize)))
                    Assert.Equal(size.ToString(), strings["ETypeTextSize_" + size]);
            }
        }

        [Theory]
        [InlineData(typeof(VisualLibrary.Properties.Resources))]
        [InlineData(typeof(ResourcesNET))]
        public void BitmapsHoldEveryDesignerName(Type designer)
        {
            using (var reader = Open(designer))
            {
                var keys = new HashSet<string>();
                var entries = reader.GetEnumerator();
                while (entries.MoveNext())
                    keys.Add((string)entries.Key);
                // Every Designer name must appear among the entry keys.
                Assert.Empty(DesignerNames(designer).Where(n => !keys.Contains(n)));

                // Only the first entry is loaded as an image and checked for a 32 × 32 size.
                var first = reader.Cast<DictionaryEntry>().First();
                using (var bitmap = (Bitmap)first.Value)
                    Assert.Equal(new Size(32, 32), bitmap.Size);
            }
        }
    }
}
