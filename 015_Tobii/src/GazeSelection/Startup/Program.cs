namespace Tobii.GazeSelection.Startup
{
    using System;

    /// <summary>
    /// The program's start: runs the application through the single-instance context, so a
    /// second start forwards its arguments to the running one.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Names the single-instance mutex and the pipe on which the running copy reads the
        /// arguments of later starts.
        /// </summary>
        internal const string UniqueId = "Tobii.GazeSelection.5C0D3E1A-6A4B-4E0F-9F6B-2D1C8E7A9B31";

        [STAThread]
        public static void Main(string[] args)
        {
            using (var context = new SingleInstanceApplicationContext())
            {
                context.Run(new App(), args, UniqueId);
            }
        }
    }
}
