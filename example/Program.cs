namespace HomeShotExample
{
    /// <summary>
    /// Starts HomeShot as the game would, in the current directory, with one frame per argument.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            new Host().Run(args);
        }
    }
}
