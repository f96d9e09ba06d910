/*
 * Tests how VMwareClient.GetFileFilterList chooses guest files from masks and flags. The
 * constructor connects a Workstation client, opens a guest session on a VM file made by Vmx(), and
 * writes each test file into Dir with its own name as its text. Filter fills in Dir and, by
 * default, a source of every entry in Dir. It then cuts each result down to a bare file name, so
 * the expected arrays hold no folders. The expected arrays are in ordinal order, where "D" comes
 * before any lowercase letter.
 */
using System;
using System.IO;
using System.Linq;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using AutoMate.Plugins.VmWare.Runtime.Libraries.Filter;
using Xunit;

namespace AutoMate.Plugins.VmWare.Tests
{
    /// <summary>VMwareClient.GetFileFilterList on a guest session, over a folder of a.txt, a.log, b.txt, D.TXT and sub/e.txt.</summary>
    public class FileFilterTests : StepTest
    {
        private readonly VMwareClient client = new VMwareClient();

        public FileFilterTests()
        {
            // The client must be connected before the next line opens a guest session through it;
            // a Workstation connection is given no host name or credentials.
            client.ConnectVMWare(HostType.Workstation, null, null, null, 0);
            client.InitGuestOSOperation(Vmx(), 0, 0, 0, "user", "", 0, false, false);
            // Path.GetDirectoryName gives Dir itself for the four top-level names, where
            // CreateDirectory does nothing, and gives Dir/sub for sub/e.txt.
            foreach (string name in new[] { "a.txt", "a.log", "b.txt", "D.TXT", "sub/e.txt" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Dir, name)));
                File.WriteAllText(Path.Combine(Dir, name), name);
            }
        }

        private string[] Filter(FilterConstruct filter)
        {
            filter.Dir = Dir;
            // Only a test that sets its own Source keeps it; every other test lists all of Dir and
            // relies on its masks alone.
            filter.Source = filter.Source ?? Path.Combine(Dir, "*");
            // Results are compared by file name only, so sub/e.txt is expected as plain e.txt.
            return client.GetFileFilterList(filter, 0).Select(Path.GetFileName).ToArray();
        }

        [Fact]
        public void An_include_mask_matches_by_wildcard()
        {
            // Without MatchCase, *.txt also takes D.TXT. The mask leaves out a.log, and e.txt is
            // left out because it sits below the folder.
            Assert.Equal(new[] { "D.TXT", "a.txt", "b.txt" }, Filter(new FilterConstruct { IncludeMask = "*.txt" }));
        }

        [Fact]
        public void Alternatives_match_any_and_the_exclude_mask_takes_out()
        {
            // The include mask a*|b* takes a.log, a.txt and b.txt, and *.log then removes a.log.
            // In the second line the extra exclusion a* also removes a.txt, which leaves b.txt.
            Assert.Equal(new[] { "a.txt", "b.txt" }, Filter(new FilterConstruct { IncludeMask = "a*|b*", ExcludeMask = "*.log" }));
            Assert.Equal(new[] { "b.txt" }, Filter(new FilterConstruct { IncludeMask = "a*|b*", ExcludeMask = "*.log|a*" }));
        }

        [Fact]
        public void A_regular_expression_is_used_as_written()
        {
            // Written as a regular expression, ^a\. is not anchored at its end, so it matches
            // a.log and a.txt by their prefix alone.
            Assert.Equal(new[] { "a.log", "a.txt" }, Filter(new FilterConstruct { IncludeMask = "^a\\.", RegularExpression = true }));
        }

        [Fact]
        public void MatchCase_keeps_letter_case()
        {
            // Matching case-sensitively, *.TXT takes D.TXT but not a.txt or b.txt.
            Assert.Equal(new[] { "D.TXT" }, Filter(new FilterConstruct { IncludeMask = "*.TXT", MatchCase = true }));
        }

        [Fact]
        public void SubFolder_adds_the_files_below()
        {
            // SubFolder adds e.txt from sub, which appears last in ordinal order.
            Assert.Equal(new[] { "D.TXT", "a.txt", "b.txt", "e.txt" }, Filter(new FilterConstruct { IncludeMask = "*.txt", SubFolder = true }));
        }

        [Fact]
        public void IsOlder_and_IsNewer_bound_the_dates()
        {
            // a.txt is dated five years before the bound and b.txt five years after it; D.TXT
            // keeps the time it was written during the run.
            File.SetLastWriteTime(Path.Combine(Dir, "a.txt"), new DateTime(2000, 1, 1));
            File.SetLastWriteTime(Path.Combine(Dir, "b.txt"), new DateTime(2010, 1, 1));
            var bound = new DateTime(2005, 1, 1);
            // Only a.txt is older than the bound; D.TXT, written during the run, is newer.
            Assert.Equal(new[] { "a.txt" }, Filter(new FilterConstruct { IncludeMask = "*.txt", IsOlder = true, OlderDateTime = bound }));
            // With both bounds ten years either side, a.txt and b.txt pass, while D.TXT, written
            // during the run, lies past the upper bound.
            Assert.Equal(new[] { "a.txt", "b.txt" }, Filter(new FilterConstruct { IncludeMask = "*.txt", IsOlder = true, OlderDateTime = bound.AddYears(10), IsNewer = true, NewerDateTime = bound.AddYears(-10) }));
            // Newer than the bound are b.txt and D.TXT, whose write time is the run's own.
            Assert.Equal(new[] { "D.TXT", "b.txt" }, Filter(new FilterConstruct { IncludeMask = "*.txt", IsNewer = true, NewerDateTime = bound }));
        }

        [Fact]
        public void A_source_without_wildcards_is_returned_as_it_is()
        {
            // none.txt does not exist, yet it is returned, because a source with no * or ? is
            // passed back as it is rather than matched against files.
            Assert.Equal(new[] { "none.txt" }, Filter(new FilterConstruct { Source = Path.Combine(Dir, "none.txt") }));
        }
    }
}
