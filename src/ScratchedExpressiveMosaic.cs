namespace eQSLMaster {
  // A delegate that we can use with the main thread object
  public delegate void DelegateAddThumbNail(XThumbnail thumbnail);

  /// <summary>
  /// A single-method contract; callers invoke Break on the implementer.
  /// </summary>
  public interface ThreadBreaker {
    void Break();
  }
}
