/*
 * Lists recognised file kinds; Unknown is the zero default.
 */
namespace eQSLMaster {
  public enum FileType {
    Unknown = 0,
    Jpeg = 1,
    Bmp = 2,
    Gif = 3,
    Png = 4,
    Pdf = 5,
  }
}
