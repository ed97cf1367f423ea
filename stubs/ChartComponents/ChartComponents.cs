// Stand-in for the interop assembly of two outside COM components, the charting control
// (SStockChartCoClass) and its trade-script engine (STradeScript), which Mono cannot activate.
// Constructing one does what COM activation does with the registry: when
// HKEY_CLASSES_ROOT\CLSID\{its GUID} is absent it throws COMException 0x80040154 (class not
// registered); otherwise the object is created. Mono keeps that registry under MONO_REGISTRY_PATH.
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace installer_validation
{
    public abstract class ComClassStandIn
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        protected ComClassStandIn()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\{" + GetType().GUID + "}"))
            {
                if (key == null)
                    throw new COMException("Class not registered", REGDB_E_CLASSNOTREG);
            }
        }
    }

    [Guid("d6328cd0-562d-45b5-a763-06299f4a3959")]
    public class SStockChartCoClass : ComClassStandIn
    {
    }

    [Guid("ddfeb533-06b5-4156-ae52-96141504cd09")]
    public class STradeScript : ComClassStandIn
    {
    }
}
