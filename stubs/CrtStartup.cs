// Stand-in for the C++/CLI module start-up of the Microsoft runtime (msvcmrt: <crtdefs>, mstartup, DllMain glue)
// in its plainest form: the state it keeps, the lock object and the exit list that the module's own start-up code uses.
using System;
using System.Runtime.InteropServices;

namespace b
{
    public enum Progress { NotStarted, Started, Finished }

    /** Holds its gcroot<String^> (ll) at 0. */
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct LanguageSupport { }

    public class ThisModule { }

    public class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message) { }

        public ModuleLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public Exception NestedException { get; }

        public ModuleLoadExceptionHandlerException(string message, Exception inner, Exception nested) : base(message, inner)
        {
            NestedException = nested;
        }
    }

    public class ModuleUninitializer
    {
        public static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        public void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
        }
    }
}

/** gcroot<String^> of LanguageSupport. */
[StructLayout(LayoutKind.Sequential)]
public unsafe struct ll { public void* pTarget; }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct PostDllMain
{
    public int needsInitialization;
    public void* hModule;
}

[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct PostRawDllMain { }

public enum __scrt_native_startup_state { uninitialized, initializing, initialized }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct _GUID { }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _EXCEPTION_POINTERS
{
    public void* ExceptionRecord;
    public void* ContextRecord;
}

partial class Module1
{
    internal static b.Progress axz, ayc, ayi, ayl;
    internal static int ayb, ayg, ayh, ayz;
    internal static bool ayd, ayf, ayj, ayk, aym;
    internal static unsafe void* ayy;
    /** The exit lists, as void*: Mono does not load fields of function pointer type. */
    internal static unsafe void* ayw, aza;
    internal static uint ayx;
    internal static unsafe void* __onexitbegin_app_domain, __onexitend_app_domain;
    internal static uint __exit_list_size_app_domain;
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    /** Registry values that switch the crash reporter on: the setting, and the two values it is compared with. */
    internal static unsafe char* azk = (char*)Marshal.StringToHGlobalUni("");
    internal static unsafe char* azl = (char*)Marshal.StringToHGlobalUni("filter");
    internal static unsafe char* azm = (char*)Marshal.StringToHGlobalUni("report");

    /** _atexit_m: adds func to the module's exit list. Debian's Mono 6.8 cannot compile a call to a method with a
     * function pointer in its signature (it aborts in metadata.c), so this runs on a runtime that has them. */
    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        fixed (uint* size = &ayx)
        fixed (void** end = &aza)
        fixed (void** begin = &ayw)
            return _atexit_helper(func, size, (delegate*<void>**)end, (delegate*<void>**)begin);
    }

    /** The module's exit callback (_exit_callback's entry in the exit list). */
    internal static void cac() { }

    /** __scrt_is_managed_app / __scrt_is_user_dll */
    internal static bool cdz() { return false; }

    internal static bool cea() { return false; }

    /** DoDllLanguageSupportValidation */
    internal static void ced() { }

    /** LanguageSupport::_Initialize */
    internal static unsafe void cer(b.LanguageSupport* support) { ayd = true; }

    /** _UninitializeAppDomain callbacks finished */
    internal static void ceu() { ayd = false; }

    /** __set_lock_object */
    internal static unsafe void cfh(object value)
    {
        ayy = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    /** __get_lock_object */
    internal static unsafe object cfi()
    {
        return ayy == null ? null : GCHandle.FromIntPtr(new IntPtr(ayy)).Target;
    }

    /** __dealloc_lock */
    internal static unsafe void cfj()
    {
        if (ayy != null)
            GCHandle.FromIntPtr(new IntPtr(ayy)).Free();
        ayy = null;
    }

    /** String::Compare */
    internal static int cfv(string a, string b, int ignoreCase)
    {
        return string.Compare(a, b, ignoreCase != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    internal static void _app_exit_callback() { }

    internal static void _exit_callback() { }

    internal static void _cexit() { }

    internal static unsafe int crExceptionFilter(uint code, _EXCEPTION_POINTERS* pep) { return 1; }

    internal static int AfxIsModuleDll() { return 1; }

    internal static unsafe void* AfxGetInstanceHandleHelper() { return (void*)Marshal.GetHINSTANCE(typeof(Module1).Module); }

    internal static unsafe int InternalDllMain(void* hModule, uint reason, void* reserved) { return 1; }

    internal static unsafe int RawDllMain(nint hModule, uint reason, void* reserved)
    {
        __scrt_native_dllmain_reason = reason;
        return 1;
    }
}

namespace BelsaTra.BaseServicesNet
{
    /** Stand-in for the host's configuration service: integer settings from BaseServices.ini (key=value lines) beside the assembly. */
    public class Config
    {
        public static readonly Config Instance = new Config();

        public int GetInt(string key)
        {
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BaseServices.ini");
            if (System.IO.File.Exists(path))
            {
                foreach (var line in System.IO.File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && line.Substring(0, eq).Trim() == key)
                        return int.Parse(line.Substring(eq + 1).Trim());
                }
            }
            return 0;
        }
    }
}
