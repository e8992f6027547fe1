using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace eQSLMaster {
    /// <summary>
    /// Helper for reading and writing image comments.
    /// Does currently only support PNG format.
    /// </summary>
    public class ImageCommentHelper {
        /// <summary>
        /// Möglich Image chunks in PNG.
        /// For usage see http://www.w3.org/TR/PNG/
        /// </summary>
        public enum PngChunks {
            /// <summary>
            /// Any other chunk not explicitly listed here
            /// </summary>
            Other,

            /// <summary>
            /// Image data
            /// </summary>
            IDAT,

            /// <summary>
            /// International text
            /// </summary>
            iTXt,

            /// <summary>
            /// Placed at end of Image data
            /// </summary>
            IEND
        }

        /// <summary>
        /// PNG data starts with 8-Byte header (decimal 137, 80, 78, 71,
        /// 13, 10, 26, 10) followed by the IHDR chunk, so the whole
        /// beginning of the PNG with the image width is 33 Bytes.
        /// For more ìnformations see http://www.w3.org/TR/PNG/
        /// </summary>
        private static readonly int PNG_HEADER_DATA = 33;
        /// <summary>
        /// Length of data where data length and chunk type (IDAT, IEND, iTXt) stored.
        /// </summary>
        private static readonly int MAX_BUFFER = 4;

        /// <summary>
        /// Byte signatures of the chunk types that are looked for.
        /// </summary>
        private static readonly Dictionary<PngChunks, byte[]> pngChunks = new Dictionary<PngChunks, byte[]>() {
            {PngChunks.IEND, new byte[] {73, 69, 78, 68}},
            {PngChunks.iTXt, new byte[] {105, 84, 88, 116}}
        };

        /// <summary>
        /// Reads out comments out of a png file.
        /// </summary>
        /// <param name="filePath">Path to PNG file</param>
        /// <param name="blockOffset">Offset to comment block (if any)</param>
        /// <param name="blockLength">Length of comment block</param>
        /// <returns>-1: File could not be read; 0: No comments found; 1: Comment found</returns>
        public static int ReadComments(string filePath, out int blockOffset, out int blockLength, out string comment) {
            // Every failure path returns these defaults: an empty comment and -1 for offset and
            // length.
            comment = "";
            blockOffset = -1;
            blockLength = -1;
            if (string.IsNullOrWhiteSpace(filePath)) {
                return -1;
            }

            if (!File.Exists(filePath)) {
                // File does not exists... sad...
                return -1;
            }

            using (FileStream fs = File.OpenRead(filePath)) {
                try {
                    byte[] buffer = new byte[MAX_BUFFER];

                    // Just skip to end of PNG chunks...
                    int filePosition = PNG_HEADER_DATA;
                    // 33 = 8 signature bytes + 4 length + 4 type + 13 IHDR data + 4 CRC, so the
                    // seek lands on the length field of the chunk after IHDR.
                    fs.Seek(filePosition, SeekOrigin.Begin);

                    // Read first chunk size
                    if (fs.Read(buffer, 0, MAX_BUFFER) == MAX_BUFFER) {
                        filePosition += MAX_BUFFER;
                        // PNG stores chunk lengths big-endian, while BitConverter reads in host
                        // order, so the bytes are reversed on little-endian machines.
                        if (BitConverter.IsLittleEndian) {
                            Array.Reverse(buffer);
                        }

                        int chunkSize = BitConverter.ToInt32(buffer, 0);

                        // Read next chunk title
                        while (fs.Read(buffer, 0, MAX_BUFFER) == MAX_BUFFER) {
                            // From here filePosition points at the first data byte of the current
                            // chunk.
                            filePosition += MAX_BUFFER;
                            // Chunk data must fit into the rest of the file
                            if (chunkSize < 0 || chunkSize > fs.Length - filePosition) {
                                break;
                            }
                            // Check IEND (quit loop, no comment found, but write permission available
                            if (Enumerable.SequenceEqual(buffer, pngChunks[PngChunks.IEND])) {
                                // Going back 8 bytes over the type and length fields gives the
                                // start of the IEND chunk.
                                blockOffset = filePosition - (2 * MAX_BUFFER);
                                // 12 = 4 length + 4 type + 4 CRC bytes around the data. IEND has
                                // no data, so this is normally 12.
                                blockLength = chunkSize + 12;
                                // no comment found
                                return 0;
                            } else if (Enumerable.SequenceEqual(buffer, pngChunks[PngChunks.iTXt])) {
                                // Check for iTXt (maybe we found our comment!)
                                // Read comment data
                                byte[] strBuffer = new byte[chunkSize];
                                // This read moves the stream without updating filePosition. The
                                // seek below repositions from filePosition, so the stream position
                                // does not matter here.
                                if (fs.Read(strBuffer, 0, chunkSize) == chunkSize) {
                                    string strData = Encoding.UTF8.GetString(strBuffer);
                                    // Check if this is our comment
                                    if (strData.IndexOf('\0') != -1
                                        && strData.Substring(0, strData.IndexOf('\0')).Equals("Comment")) {
                                        // iTXt fields are NUL-separated, so the text is taken as
                                        // everything after the last NUL.
                                        comment = strData.Substring(strData.LastIndexOf('\0') + 1);
                                        blockOffset = filePosition - (2 * MAX_BUFFER);
                                        // Same 12 bytes of length, type and CRC as for IEND.
                                        blockLength = chunkSize + 12;
                                        // comment found
                                        return 1;
                                    }
                                }
                            } // else -> Read next chunk anyway...

                            // read next chunk
                            filePosition += chunkSize + 4;
                            // Skipping data plus the 4-byte CRC lands on the next chunk's length
                            // field. That length is read here, and the loop then reads the type.
                            fs.Seek(filePosition, SeekOrigin.Begin);
                            if (fs.Read(buffer, 0, MAX_BUFFER) == MAX_BUFFER) {
                                if (BitConverter.IsLittleEndian) {
                                    Array.Reverse(buffer);
                                }

                                chunkSize = BitConverter.ToInt32(buffer, 0);
                                filePosition += MAX_BUFFER;
                            }
                        } // while Read
                    } // data read
                } catch (IOException) {
                } finally {
                    fs.Flush();
                    fs.Close();
                }
            } // using FileStream

            // Reached on IOException, a short read, a chunk size that does not fit the file, or
            // running out of chunks before IEND.
            return -1;
        }

        /// <summary>
        /// Writes a new notebook comment to the image.
        /// If the notebook comment is already defined, the
        /// blockOffset and blockLength parameters are used
        /// to overwrite the comment or append a comment
        /// (written as iTXt comment{notebook comment})
        /// </summary>
        /// <param name="filePath">Path to PNG</param>
        /// <param name="blockOffset">Offset of comment block if any</param>
        /// <param name="blockLength">Length of comment block</param>
        /// <param name="comment">Comment to write</param>
        /// <param name="mode">0: Comment already defined - overwrite; 1: Comment not defined; 2: no comment defined - push</param>
        public static bool WriteComments(string filePath, int blockOffset, int blockLength, string comment, int mode) {
            if (string.IsNullOrWhiteSpace(filePath)) {
                return false;
            }

            if (!File.Exists(filePath)) {
                // File does not exists... sad...
                return false;
            }

            long fileLength = new FileInfo(filePath).Length;
            // The block must lie entirely within the file.
            if ((fileLength < PNG_HEADER_DATA)
               || (blockOffset + blockLength) > fileLength) {
                // something wrong goes on...
                return false;
            }

            // Calculate remaining file length
            int iRemaining = (int)(fileLength - blockOffset - blockLength);
            if (mode == 0) {
                // when overwriting, the buffer length must be
                // of length blockLehgth, because .Net will not overwrite
                // the length of a FileStream...
                iRemaining = blockLength;
            }

            // Example: a 1000-byte file with a block at 900 of length 12 gives 88 bytes for modes
            // 1 and 2, and 12 bytes for mode 0.
            byte[] remainingFileBuffer = new byte[iRemaining];

            // Open file in write mode
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite)) {
                try {
                    if (mode > 0) {
                        // Mode 0 buffers the block itself and writes it back after the new chunk.
                        // Other modes buffer only the bytes after the block and drop the block.
                        fs.Seek(blockOffset + blockLength, SeekOrigin.Begin);
                    } else {
                        fs.Seek(blockOffset, SeekOrigin.Begin);
                    }
                    fs.Read(remainingFileBuffer, 0, iRemaining);
                    // ITXT chunk structure: 
                    // Keyword: Comment
                    // Compression flag: 00:00 (2 bytes)
                    // Language tag: en (2 bytes)
                    // text with comment
                    string strData = "Comment" + '\0' + '\0' + '\0' + 'e' + 'n' + '\0' + '\0' + comment;

                    // prepare new buffer (chunk size, chunk type (iTXt = 73 84 88 116), string read as UTF-8, crc32 hash
                    byte[] chunkSize = BitConverter.GetBytes(Convert.ToUInt32(Encoding.UTF8.GetByteCount(strData))).Reverse().ToArray();
                    fs.Seek(blockOffset, SeekOrigin.Begin);
                    // Truncating at blockOffset means only the buffered bytes survive after the
                    // new chunk.
                    fs.SetLength(blockOffset);
                    // PNG lengths are big-endian, hence the reversed GetBytes output.
                    fs.Write(chunkSize, 0, chunkSize.Length);
                    fs.Write(pngChunks[PngChunks.iTXt], 0, 4);
                    // Layout: keyword, NUL, compression flag 0, method 0, language "en", NUL,
                    // empty translated keyword, NUL, text. ReadComments takes the text after the
                    // last NUL.
                    byte[] commentData = Encoding.UTF8.GetBytes(strData);
                    fs.Write(commentData, 0, commentData.Length);
                    // The chunk CRC covers the type and data bytes, not the length field.
                    byte[] crcHash = CalculateCrc(pngChunks[PngChunks.iTXt], commentData);
                    fs.Write(crcHash, 0, crcHash.Length);
                    fs.Write(remainingFileBuffer, 0, iRemaining);
                    return true;
                } catch (IOException) {
                } finally {
                    fs.Flush();
                    fs.Close();
                }
            }
            // Only a completed write returns true.
            return false;
        }

        /// <summary>
        /// Calculates the CRC32 hash of a chunk
        /// </summary>
        /// <param name="type">PNG chunk type</param>
        /// <param name="data">PNG chunk data</param>
        /// <returns>CRC32 Hash Code of chunk</returns>
        private static byte[] CalculateCrc(IEnumerable<byte> type, IEnumerable<byte> data) {
            // Type bytes come first, then data, which is the order the PNG CRC is defined over.
            List<byte> fullData = new List<byte>();
            fullData.AddRange(type);
            fullData.AddRange(data);

            Crc32 crcEngine = new Crc32();
            using (MemoryStream sr = new MemoryStream(fullData.ToArray())) {
                return crcEngine.ComputeHash(sr);
            }
        }
    }
}
