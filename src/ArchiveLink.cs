using Microsoft.Win32.SafeHandles;
using System;

namespace eQSLMaster
{
    /// <summary>
    /// Represents a file hosted on an archive site.
    /// </summary>
    public class ArchiveLink : ICloneable
    {
        /// <summary>Name of the displayed text on the link.</summary>
        public string Name;

        /// <summary>The URL string.</summary>
        public string Value;

        /// <summary>
        /// Parameterless form leaves both fields null.
        /// </summary>
        public ArchiveLink() { }
        /// <param name="name">The name of the linked upload file.</param>
        /// <param name="value">The URL of the upload file.</param>
        public ArchiveLink(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Produces a copy of this object.
        /// </summary>
        /// <returns>The new object.</returns>
        public virtual object Clone()
        {
            // Strings are immutable, so the copy stays independent of later field changes on the
            // source.
            return new ArchiveLink(this.Name, this.Value);
        }
    }
}
