    /// <summary>
    /// Five conflict levels, ordered from lull up to climax.
    /// </summary>
    enum conflictState { lull, low, medium, high, climax };
