/*
 * Holds the details of one guest process, all kept as text, and starts every detail as an empty
 * string rather than null.
 */
namespace AutoMate.Plugins.VmWare.Runtime.Libraries
{
    public class VMProcess
    {
        #region | Public Properties |

        public string Command { get; set; }

        public string ExitCode { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Owner { get; set; }

        public string StartDateTime { get; set; }

        #endregion

        #region | Constructor |

        /// <summary>
        /// A reader of a process whose details were only partly set gets an empty string for the
        /// rest, never null.
        /// </summary>
        public VMProcess()
        {
            this.Command = string.Empty;
            this.ExitCode = string.Empty;
            this.Id = string.Empty;
            this.Name = string.Empty;
            this.Owner = string.Empty;
            this.StartDateTime = string.Empty;
        }

        #endregion
    }
}
