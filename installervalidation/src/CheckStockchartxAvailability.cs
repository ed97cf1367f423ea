/*
 * Checks during installation that two COM classes can be created, and fails the commit if either
 * is not registered. `checkRegistered` returns 1 or 2 for the first class reported unregistered
 * and 0 otherwise; any other COM error does not stop the check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Runtime.InteropServices;

namespace installer_validation
{
    [RunInstaller(true)]
    public partial class CheckStockchartxAvailability : Installer
    {
        /// <summary>
        /// The HRESULT for "class not registered".
        /// </summary>
        private static readonly uint REGDB_E_CLASSNOTREG = 0x80040154;

        internal static int checkRegistered()
        {
            IntPtr ptr = IntPtr.Zero;

            try
            {
                var aClass = new SStockChartCoClass();

                ptr = Marshal.GetIUnknownForObjectInContext(aClass);
                // The pointer holds a reference of its own; only its existence is checked, so that
                // reference is released at once.
                if (ptr != IntPtr.Zero)
                    Marshal.Release(ptr);
            }
            catch (COMException ex)
            {
                // `ErrorCode` is a signed int, so it is cast to uint to match 0x80040154.
                if ((uint)ex.ErrorCode == REGDB_E_CLASSNOTREG)
                {
                    // Returns before the second class is tried, so a 1 says nothing about the
                    // second class.
                    return 1;
                }
            }

            try
            {
                var tScript = new STradeScript();

                ptr = Marshal.GetIUnknownForObjectInContext(tScript);
                if (ptr != IntPtr.Zero)
                    Marshal.Release(ptr);
            }
            catch (COMException ex)
            {
                if ((uint)ex.ErrorCode == REGDB_E_CLASSNOTREG)
                {
                    return 2;
                }
            }

            return 0;
        }

        public override void Commit(IDictionary stateSaver)
        {
            int i = checkRegistered();
            // For example, the message ends in ": 2" when only the second class is unregistered.
            if (i > 0)
                throw new InstallException("some com objects have  not been registered properly! : "+i);

            base.Commit(stateSaver);
        }

        private static void Main(string[] args)
        {
            // Runs the same check, but the result is discarded.
            checkRegistered();
        }
    }
}
