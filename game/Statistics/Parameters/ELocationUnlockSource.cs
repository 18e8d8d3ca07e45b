namespace Statistics.Parameters {
    /// <summary>
    /// How a location was opened; the price key of a location's BuyObject event.
    /// </summary>
    public enum ELocationUnlockSource {
        Level,
    }
}
