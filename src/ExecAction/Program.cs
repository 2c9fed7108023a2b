/*
 * Sends the one command-line argument to another window, found by its exact title, as a
 * WM_COPYDATA message. Main checks the argument count, finds the window, packs the string and its
 * UTF-16 byte length into the copy-data struct, then sends it. It exits with 1 on wrong usage, 2
 * if no window is found, and 0 once sent.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ExecAction
{
    static class Program
    {
        internal const int WM_COPYDATA = 0x004A;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        internal static extern IntPtr SendWMCopyMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref SendDataStruct lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Sequential layout keeps the field order of the Win32 copy-data struct, and strData is
        /// marshalled as a pointer to a UTF-16 string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SendDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string strData;
        };

        [STAThread]
        static int Main(string[] sArgs)
        {

            if (sArgs.Length != 1)
            {
                Console.WriteLine("\nUse this utility to cause the locally running instance of the Fiddler\nWeb Debugger to execute the OnExecAction function in CustomRules.js,\npassing in SCRIPTPARAMETER as a string parameter.\n\n\tUsage:\n\t\tExecAction SCRIPTPARAMETER\n\t\tExecAction \"PARAM1 PARAM2\"\n\n(c)2014 Northwind Tools. http://tools.example/\n");
                return 1;
            }

            // A null class name matches windows of any class, so only the title decides the match.
            IntPtr hMainWnd = FindWindow(null, "Fiddler - HTTP Debugging Proxy");
            if (IntPtr.Zero == hMainWnd)
            {
                Console.WriteLine("ERROR: Fiddler window was not found.\n");
                return 2;
            }

            // cbData counts bytes without a terminating null, so "ab" gives 4.
            SendDataStruct dataStruct = new SendDataStruct
            {
                dwData = 61181,
                strData = sArgs[0],
                cbData = Encoding.Unicode.GetBytes(sArgs[0]).Length
            };

            // SendMessage waits for the target window to handle the message, and its result is
            // ignored.
            SendWMCopyMessage(hMainWnd, WM_COPYDATA, IntPtr.Zero, ref dataStruct);
            return 0;
        }
    }
}
