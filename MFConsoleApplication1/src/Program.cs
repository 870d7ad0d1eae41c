/*
 * Loops forever on the main thread, printing a fixed message to debug output every 500
 * milliseconds.
 */
using System.Threading;
using Microsoft.SPOT;

namespace MFConsoleApplication1
{
    public class Program
    {
        public static void Main()
        {
            while(true)
            {
                Debug.Print("klootzakkerij!");
                Thread.Sleep(500);
            }
        }
    }
}
