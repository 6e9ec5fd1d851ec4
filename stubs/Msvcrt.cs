// Stand-in for msvcrt.dll, the Windows C runtime, on other systems: Module's msvcrt.dll imports
// (malloc, free, fopen, fread, fclose, fputc, strstr, strcmp) are handed on to the system C library,
// libc.so.6, which serves them under the same names. On Windows msvcrt.dll is used as it is.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static class Msvcrt {
#pragma warning disable CA2255 // registered as the library loads, before Module calls an import
  [ModuleInitializer]
  internal static void Register() {
    if (!OperatingSystem.IsWindows()) {
      NativeLibrary.SetDllImportResolver(typeof(Module).Assembly, Resolve);
    }
  }
  static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? path) {
    return name == "msvcrt.dll" ? NativeLibrary.Load("libc.so.6") : IntPtr.Zero;
  }
}
