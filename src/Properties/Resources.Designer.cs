namespace BraviRo.Properties
{
    /// <summary>
    /// The default profile images of Resources.resx (2048 bytes each).
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("BraviRo.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// The default image of profile 1.
        /// </summary>
        public static byte[] Default
        {
            get { return (byte[])ResourceManager.GetObject("Default"); }
        }

        /// <summary>
        /// The default image of profile 2.
        /// </summary>
        public static byte[] Default2
        {
            get { return (byte[])ResourceManager.GetObject("Default2"); }
        }

        /// <summary>
        /// The default image of profile 3.
        /// </summary>
        public static byte[] Default3
        {
            get { return (byte[])ResourceManager.GetObject("Default3"); }
        }
    }
}
