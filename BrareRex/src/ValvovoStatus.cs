namespace BrareRex
{
    /// <summary>
    /// Status codes returned by the login calls.
    /// </summary>
    public static class ValvovoStatus
    {
        public const int Success = 1;
    }
}
