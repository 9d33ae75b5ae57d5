namespace AMG
{
    /// <summary>
    /// The logical gamers that LogicalGamer maps onto controllers.
    /// </summary>
    public enum LogicalGamerIndex
    {
        One,
        Two,
        Three,
        Four
    }
}
