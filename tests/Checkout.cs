using System.IO;

namespace Tests
{
    public static class Checkout
    {
        /// <summary>The checkout's root folder, found upward from the test's output folder.</summary>
        public static string Root
        {
            get
            {
                string folder = System.AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "LanviLor.Forms2022.csproj"))) folder = Path.GetDirectoryName(folder);
                return folder;
            }
        }
    }
}
