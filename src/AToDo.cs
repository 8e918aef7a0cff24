namespace com.bratanix
{
    /// <summary>
    /// Kind of a queued request. Each value is the TODO number the same request sends to
    /// restau_x2.php; iAsyncSendData stores it as its todo number.
    /// </summary>
    public enum AToDo
    {
        ExecuteOrder = 1,
        IssueReceipt = 2,
        PayoutOrder = 3,
        SplitOrder = 6
    }
}
