/*
 * Holds the settings that VMwareClient's guest file filtering reads: include and exclude masks,
 * whether they are regular expressions, case matching, subfolder recursion and optional older and
 * newer date bounds.
 */
using System;

namespace AutoMate.Plugins.VmWare.Runtime.Libraries.Filter
{
    public class FilterConstruct
    {
        public bool SubFolder { get; set; }

        public bool RegularExpression { get; set; }

        public bool IsOlder { get; set; }

        public bool IsNewer { get; set; }

        public string ExcludeMask { get; set; }

        public string IncludeMask { get; set; }

        public string Dir { get; set; }

        public string Source { get; set; }

        public DateTime OlderDateTime { get; set; }

        public DateTime NewerDateTime { get; set; }

        public bool MatchCase { get; set; }
    }
}
