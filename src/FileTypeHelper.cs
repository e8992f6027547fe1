using System;
using System.Collections.Generic;
using System.IO;

namespace eQSLMaster
{
    /// <summary>
    /// Helps determine the type of a given file.
    /// </summary>
    public class FileTypeHelper
    {
        /// <summary>
        /// Maximum bytes to read to get the full file header.
        /// </summary>
        private static readonly int mMaxHeaderSize = 8;
        /// <summary>
        /// Dictionary of Byte Arrays for the various file header bytes. Each key should correspond
        /// to the enum value of the FileType for consitency.
        /// </summary>
        private static readonly Dictionary<FileType, byte[]> knownFileHeaders = new Dictionary<FileType, byte[]>()
        {
            { FileType.Jpeg, new byte[] { 0xFF, 0xD8 } },
            { FileType.Bmp, new byte[] { 0x42, 0x4D } },
            { FileType.Gif, new byte[] { 0x47, 0x49, 0x46 } },
            { FileType.Png, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A } },
            { FileType.Pdf, new byte[] { 0x25, 0x50, 0x44, 0x46 } }
        };

        /// <summary>
        /// Returns a value indicating the file type of the given file path.
        /// </summary>
        /// <param name="filePath">The full path of the file to check.</param>
        /// <param name="fileType">Outputs the determined file type of the file.</param>
        /// <returns>Determined File Type of the given file.</returns>
        public static bool GetFileType(string filePath, out FileType fileType)
        {
            // Every false return leaves fileType as Unknown, so callers can rely on it without
            // checking the result.
            fileType = FileType.Unknown;

            if (string.IsNullOrWhiteSpace(filePath)) return false;
            else if (!File.Exists(filePath)) return false;

            using (FileStream mFileStream = File.OpenRead(filePath))
            {
                // The buffer must be at least as long as the longest signature (PNG, 8 bytes); a
                // longer signature would index past it in the loop below.
                byte[] mFileHeader = new byte[mMaxHeaderSize];

                try
                {
                    // The header counts only if all eight bytes are read. A file shorter than
                    // eight bytes is never matched, even when its signature is only two bytes.
                    if (mFileStream.Read(mFileHeader, 0, FileTypeHelper.mMaxHeaderSize) == FileTypeHelper.mMaxHeaderSize)
                    {
                        foreach (KeyValuePair<FileType, byte[]> mFileHeaderSet in knownFileHeaders)
                        {
                            // The first byte picks the candidate, and a later mismatch ends the
                            // search with false. Every signature must therefore start with a
                            // distinct byte (currently FF, 42, 47, 89, 25).
                            if (mFileHeaderSet.Value[0].Equals(mFileHeader[0]))
                            {
                                for (int x = 1; x < mFileHeaderSet.Value.Length; x++)
                                {
                                    if (mFileHeader[x] != mFileHeaderSet.Value[x])
                                    {
                                        return false;
                                    }
                                }

                                // Only the signature's own length is compared. For example, GIF
                                // checks bytes 0 to 2 and ignores the other five.
                                fileType = mFileHeaderSet.Key;
                                return true;
                            }
                        }
                    }
                }
                catch (IOException)
                {
                    // Only read errors are turned into false. The file is opened before this try
                    // block.
                    return false;
                }
                finally
                {
                    mFileStream.Flush();
                    mFileStream.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a value indicating the file type from an array of binary file header bytes.
        /// </summary>
        /// <param name="headerBytes">Binary array of file header bytes.</param>
        /// <param name="fileType">Outputs the determined file type of the file.</param>
        /// <returns>Determined File Type of binary file array.</returns>
        public static bool GetFileType(byte[] headerBytes, out FileType fileType)
        {
            fileType = FileType.Unknown;
            // Same eight-byte minimum as the file overload. headerBytes must not be null.
            if (headerBytes.Length < mMaxHeaderSize) return false;

            foreach (KeyValuePair<FileType, byte[]> mFileHeaderSet in knownFileHeaders)
            {
                if (mFileHeaderSet.Value[0].Equals(headerBytes[0]))
                {
                    for (int x = 1; x < mFileHeaderSet.Value.Length; x++)
                    {
                        if (headerBytes[x] != mFileHeaderSet.Value[x])
                        {
                            return false;
                        }
                    }

                    fileType = mFileHeaderSet.Key;
                    return true;
                }
            }

            return false;
        }
    }
}
