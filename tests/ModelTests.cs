/*
 * Runs the model helpers without any network. ADIFModel turns eQSL records into an ADIF file and a
 * detail text. AESCrypto ties a saved password to a callsign. ImageCommentHelper writes a comment
 * chunk into a PNG. Card builds one fixed record whose country field is the only thing the ADIF
 * tests vary, which shows how that field is split into state, gridsquare, county and country. The
 * PNG test reads, writes and rereads in turn, passing each read's offset and length into the next
 * write.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace eQSLMaster.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// The other values reappear in the expected output, e.g. W2XX as CALL, 59 as RST_RCVD and
        /// "New York, NY" as QTH.
        /// </summary>
        private static eQSL Card(string country)
        {
            return new eQSL("1006", "7006", "DisplayeQSL.cfm", "W2XX", "20160303", "221000", "10M", "SSB", "Bob", "New York, NY", country, "59", "icons/icon_1006.png", true);
        }

        [Fact]
        public void AdifExportWritesHeaderAndOneRecordPerCard()
        {
            // The temporary file already exists and is empty, so the five-line count below covers
            // only what Save wrote.
            string path = Path.GetTempFileName();
            ArrayList cards = new ArrayList { Card("USA Kings NY FN30"), Card("Belgium") };

            new ADIFModel(cards).Save(path);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(new[] { "<PROGRAMID:21>eQSL.cc DownloadInBox", "<ADIF_Ver:5>3.1.0", "<EOH>" }, lines.Take(3));
            // Each field is <NAME:n>value, with n the character count: "New York, NY" has 12
            // characters, hence QTH:12. "USA Kings NY FN30" yields STATE NY, GRIDSQUARE FN30,
            // COUNTY Kings and COUNTRY USA, while "Belgium" below stays whole as COUNTRY:7.
            Assert.Equal("<CALL:4>W2XX <BAND:3>10M <MODE:3>SSB <QSO_DATE:8>20160303 <TIME_ON:6>221000 <RST_RCVD:2>59 "
                + "<NAME:3>Bob <QTH:12>New York, NY <STATE:2>NY <GRIDSQUARE:4>FN30 <COUNTY:5>Kings <COUNTRY:3>USA "
                + "<EQSL_QSL_RCVD:1>Y <EOR>", lines[3]);
            Assert.EndsWith("<COUNTRY:7>Belgium <EQSL_QSL_RCVD:1>Y <EOR>", lines[4]);
            Assert.Equal(5, lines.Length);
        }

        [Fact]
        public void DetailTextSplitsTheCountryField()
        {
            // Every label is padded to 12 characters and every line ends in CRLF: "Callsign:" is 9
            // characters plus 3 spaces, and "Gridsquare:" is 11 plus 1.
            Assert.Equal("Callsign:   W2XX\r\nBand:       10M\r\nMode:       SSB\r\nDate:       20160303\r\nUTC:        221000\r\n"
                + "RST:        59\r\nName:       Bob\r\nQTH:        New York, NY\r\n"
                + "State:      NY\r\nGridsquare: FN30\r\nCounty:     Kings\r\nCountry:    USA\r\n",
                new ADIFModel(Card("USA Kings NY FN30")).GetQSLDetail());
            // For "Toronto ON Canada" the two-letter part is labelled Province rather than State,
            // and the last word is still the country.
            Assert.EndsWith("Province:   ON\r\nCountry:    Canada\r\n", new ADIFModel(Card("Toronto ON Canada")).GetQSLDetail());
        }

        [Fact]
        public void SavedPasswordDecryptsOnlyWithItsCallsign()
        {
            // The callsign is the key: the text decrypts under EA4XYZ, and under a callsign
            // differing in one letter Decrypt returns null rather than throwing.
            string saved = AESCrypto.Encrypt("radio73", "EA4XYZ");

            Assert.Equal("radio73", AESCrypto.Decrypt(saved, "EA4XYZ"));
            Assert.Null(AESCrypto.Decrypt(saved, "EA4XYW"));
        }

        [Fact]
        public void CardCommentIsWrittenIntoThePngWithAValidChunk()
        {
            string path = Path.GetTempFileName();
            using (Bitmap bitmap = new Bitmap(120, 80))
            {
                bitmap.Save(path, ImageFormat.Png);
            }
            int offset, length;
            string comment;

            // A freshly saved bitmap carries no comment, so the count is 0. The offset and length
            // it reports are passed on unchanged to WriteComments.
            Assert.Equal(0, ImageCommentHelper.ReadComments(path, out offset, out length, out comment));
            // The last argument equals the count just read: 0 here, and 1 for the replacement
            // below.
            Assert.True(ImageCommentHelper.WriteComments(path, offset, length, "<CALL:5>K1ABC ", 0));
            Assert.Equal(1, ImageCommentHelper.ReadComments(path, out offset, out length, out comment));
            Assert.Equal("<CALL:5>K1ABC ", comment);
            // A second comment replaces the first; its chunk length counts UTF-8 bytes.
            ImageCommentHelper.WriteComments(path, offset, length, "<NAME:4>José <QTH:6>Málaga ", 1);
            Assert.Equal(1, ImageCommentHelper.ReadComments(path, out offset, out length, out comment));
            // NAME:4 counts characters, while the chunk's length field counts bytes, and é and á
            // take two bytes each.
            Assert.Equal("<NAME:4>José <QTH:6>Málaga ", comment);

            // Walked by their length fields, the chunks reach IEND, each with a CRC over its type
            // and data; the CRC-32 check value of "123456789" is CBF43926.
            Assert.Equal(new byte[] { 0xCB, 0xF4, 0x39, 0x26 }, new Crc32().ComputeHash(Encoding.ASCII.GetBytes("123456789")));
            byte[] file = File.ReadAllBytes(path);
            // Skips the 8-byte PNG signature so that position starts on the first chunk.
            int position = 8;
            string type = "";
            while (type != "IEND")
            {
                // The chunk length is a 4-byte big-endian value that covers only the data.
                int size = (file[position] << 24) | (file[position + 1] << 16) | (file[position + 2] << 8) | file[position + 3];
                byte[] typeAndData = file.Skip(position + 4).Take(size + 4).ToArray();
                type = Encoding.ASCII.GetString(typeAndData, 0, 4);
                // The stored CRC follows the 4 length bytes, the 4 type bytes and the data, hence
                // position + 8 + size.
                Assert.Equal(file.Skip(position + 8 + size).Take(4), new Crc32().ComputeHash(typeAndData));
                // Length, type and CRC add 12 bytes to each chunk's data.
                position += size + 12;
            }
            // Ending exactly at the file length shows that no chunk length overshoots and that
            // nothing follows IEND.
            Assert.Equal(file.Length, position);
            using (Bitmap reloaded = new Bitmap(path))
            {
                // System.Drawing still decodes the edited file at its original 80-pixel height.
                Assert.Equal(80, reloaded.Height);
            }
        }
    }
}
