/*
 * Three plain data holders describe a virtual machine, a file inside a guest, and a snapshot, with
 * every value kept as text, even counts, sizes and yes/no flags. Each constructor sets every
 * property to an empty string, so a new object never holds null and its fields can be read before
 * anything fills them. Nothing here parses or checks values, so whatever fills the properties
 * decides their format.
 */
using System;

namespace AutoMate.Plugins.VmWare.Runtime.Libraries
{
    public class VirtualMachine
    {
        #region | Public Properties |
        /// <summary>
        /// CPUCount and MemorySize are strings, so arithmetic needs parsing that copes with an
        /// empty value.
        /// </summary>
        public string CPUCount { get; set; }
        /// <summary>
        /// The Is… flags are strings rather than bools, so an empty string reads as "not set".
        /// </summary>
        public string IsPaused { get; set; }
        public string IsRecording { get; set; }
        public string IsReplaying { get; set; }
        public string IsRunning { get; set; }
        public string IsSuspended { get; set; }
        public string MemorySize { get; set; }
        public string PathName { get; set; }
        public string PowerState { get; set; }
        #endregion

        #region | Constructor |

        public VirtualMachine()
        {
            this.CPUCount = string.Empty;
            this.IsPaused = string.Empty;
            this.IsRecording = string.Empty;
            this.IsReplaying = string.Empty;
            this.IsRunning = string.Empty;
            this.IsSuspended = string.Empty;
            this.MemorySize = string.Empty;
            this.PathName = string.Empty;
            this.PowerState = string.Empty;
        }

        #endregion
    }

    public class VMFileInfo
    {
        #region |Public Properties |

        /// <summary>
        /// No unit for FileSize or date format for LastModified is fixed here.
        /// </summary>
        public string FileSize { get; set; }

        public string Flags { get; set; }

        public string GuestPathName { get; set; }

        public string IsDirectory { get; set; }

        public string IsSymLink { get; set; }

        public string LastModified { get; set; } 

        #endregion

        #region | Constructor |

        public VMFileInfo()
        {
            this.FileSize = string.Empty;
            this.Flags = string.Empty;
            this.GuestPathName = string.Empty;
            this.IsDirectory = string.Empty;
            this.IsSymLink = string.Empty;
            this.LastModified = string.Empty;
        }

        #endregion
    }

    public class VMSnapshot
    {
        #region |Public Properties |
        public string Description { get; set; }

        public string DisplayName { get; set; }

        public string IsReplayable { get; set; }

        public string Path { get; set; }

        public string PowerState { get; set; } 

        #endregion

        #region | Constructor |
        public VMSnapshot()
        {
            this.Description = string.Empty;
            this.DisplayName = string.Empty;
            this.IsReplayable = string.Empty;
            this.Path = string.Empty;
            this.PowerState = string.Empty;
        }

        #endregion
    }
}
