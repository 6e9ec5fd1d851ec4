// Prints the value of a NOTE in a data file: dotnet run --project example -- FILE NAME
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

unsafe {
  byte[] data = File.ReadAllBytes(args[0]);
  byte[] name = Encoding.ASCII.GetBytes(args[1]);
  byte* value = null;
  int rc;
  Module.dp_init_vars();
  fixed (byte* pBuffer = data, pName = name) {
    rc = Module.dp_read_NOTE_var(pBuffer, (uint)data.Length, pName, (uint)name.Length, &value);
  }
  if (rc == 0) {
    Console.WriteLine(Marshal.PtrToStringAnsi((nint)value));
    Module.dp_free(value);
  }
  else {
    Console.WriteLine(rc);
  }
  Module.dp_clean_vars();
  return rc;
}
