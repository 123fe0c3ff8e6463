namespace Jalsato.Service.Noraneco {
    /// <summary>
    /// Values 0 to 4 line up with StageState, so a cast through int maps Disable to Disabled, Clear
    /// to Cleared, and so on.
    /// </summary>
    public enum StoryNodeState {
        Disable = 0,
        Playable,
        New,
        Clear,
        Complete,
        /// <summary>
        /// Not known yet; outside the StageState range.
        /// </summary>
        Unknown = -1,
    }
    public enum StageState {
        Disabled = 0,
        Playable = 1,
        New = 2,
        Cleared = 3,
        Completed = 4
    }
}
