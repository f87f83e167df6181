/*
 * Calls two native entry points of the Calety library in order to initialise its Unity interface
 * and then its delta timer, while Deinitialise does nothing.
 */
using System.Runtime.InteropServices;

public class CoreLibInitialiser {
    [DllImport("Calety", CallingConvention = CallingConvention.Cdecl, EntryPoint = "UnityInterface_Initialise")]
    private static extern void UnityInterface_Initialise([In] NativeEventsManager.UnityCallbackFunc pUnityCallBack);

    [DllImport("Calety", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DeltaTimer_Initialise")]
    private static extern void DeltaTimer_Initialise();

    public static void Initialise() {
        // Passes null instead of a callback delegate, so no managed function is handed to the
        // native side.
        UnityInterface_Initialise(null);
        DeltaTimer_Initialise();
    }

    public static void Deinitialise() {

    }
}
