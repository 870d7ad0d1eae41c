namespace MFConsoleApplication1 {
    internal class Resources {

        internal enum StringResources : short {
            String1 = 1228,
        }

        private static System.Resources.ResourceManager manager;

        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if ((manager == null)) {
                    manager = new System.Resources.ResourceManager("MFConsoleApplication1.Resources", typeof(Resources).Assembly);
                }
                return manager;
            }
        }

        internal static string GetString(StringResources id) {
            return ((string)(Microsoft.SPOT.ResourceUtility.GetObject(ResourceManager, id)));
        }
    }
}
