// Stand-in for the C++/CLI module start-up of the Microsoft runtime (msvcmrt: <crtdefs>, mstartup, DllMain glue)
// in its plainest form: the state it keeps, the lock object and the exit list that the module's own start-up code uses.
using System;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
    public enum Progress { NotStarted, Started, Finished }

    /** Holds its gcroot<String^> (StringRoot) at 0. */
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
public unsafe struct StringRoot { public void* pTarget; }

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
    internal static CrtImplementationDetails.Progress s_initializationProgress3, s_initializationProgress4, s_initializationProgress2, s_initializationProgress1;
    internal static int s_uninitializeCalled, s_domainReferences, s_exitRegistered, s_lockReferences;
    internal static bool s_initialized, s_managedAppInitialized, s_cexitNeeded, s_moduleFlag, s_userDllInitialized;
    internal static unsafe void* s_lockHandle;
    /** The exit lists, as void*: Mono does not load fields of function pointer type. */
    internal static unsafe void* __onexitbegin_m, __onexitend_m;
    internal static uint __exit_list_size;
    internal static unsafe void* __onexitbegin_app_domain, __onexitend_app_domain;
    internal static uint __exit_list_size_app_domain;
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    /** Registry values that switch the crash reporter on: the setting, and the two values it is compared with. */
    internal static unsafe char* CrashReportMode = (char*)Marshal.StringToHGlobalUni("");
    internal static unsafe char* CrashReportModeFilter = (char*)Marshal.StringToHGlobalUni("filter");
    internal static unsafe char* CrashReportModeReport = (char*)Marshal.StringToHGlobalUni("report");

    /** _atexit_m: adds func to the module's exit list. Debian's Mono 6.8 cannot compile a call to a method with a
     * function pointer in its signature (it aborts in metadata.c), so this runs on a runtime that has them. */
    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        fixed (uint* size = &__exit_list_size)
        fixed (void** end = &__onexitend_m)
        fixed (void** begin = &__onexitbegin_m)
            return _atexit_helper(func, size, (delegate*<void>**)end, (delegate*<void>**)begin);
    }

    /** The module's exit callback (_exit_callback's entry in the exit list). */
    internal static void ModuleExitCallback() { }

    /** __scrt_is_managed_app / __scrt_is_user_dll */
    internal static bool __scrt_is_managed_app() { return false; }

    internal static bool __scrt_is_user_dll() { return false; }

    /** DoDllLanguageSupportValidation */
    internal static void DoDllLanguageSupportValidation() { }

    /** LanguageSupport::_Initialize */
    internal static unsafe void LanguageSupport_InitializeNative(CrtImplementationDetails.LanguageSupport* support) { s_initialized = true; }

    /** _UninitializeAppDomain callbacks finished */
    internal static void UninitializeAppDomainFinished() { s_initialized = false; }

    /** __set_lock_object */
    internal static unsafe void __set_lock_object(object value)
    {
        s_lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    /** __get_lock_object */
    internal static unsafe object __get_lock_object()
    {
        return s_lockHandle == null ? null : GCHandle.FromIntPtr(new IntPtr(s_lockHandle)).Target;
    }

    /** __dealloc_lock */
    internal static unsafe void __dealloc_lock()
    {
        if (s_lockHandle != null)
            GCHandle.FromIntPtr(new IntPtr(s_lockHandle)).Free();
        s_lockHandle = null;
    }

    /** String::Compare */
    internal static int String_Compare(string a, string b, int ignoreCase)
    {
        // Compares ordinally here, where .NET's String.Compare(string, string, bool) compares by
        // the current culture.
        return string.Compare(a, b, ignoreCase != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    internal static void _app_exit_callback() { }

    internal static void _exit_callback() { }

    /// <summary>
    /// Does nothing here; the CRT's _cexit runs the registered exit functions and flushes the
    /// streams without ending the process.
    /// </summary>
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
