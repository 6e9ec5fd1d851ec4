/// <summary>
/// Static state for reading a byte buffer (pointer, length, position) and for fetching bits (value,
/// count); each group has a helper that resets it to zero or null.
/// </summary>
internal struct _iobuf {
}

internal struct _stat {
}

internal partial class Module {
  public static unsafe byte* file_buffer;
  public static uint file_length;
  public static uint file_pointer;
  public static int dp_fetch_bits;
  public static uint dp_fetch_value;
  public static unsafe void dp_afs_init_global_var() {
    file_buffer = null;
    file_length = 0;
    file_pointer = 0;
  }
  public static void dp_afs_init_nvm_blocks_data() {
    dp_fetch_value = 0;
    dp_fetch_bits = 0;
  }
  public static void dp_clean_global_vars() {
    dp_afs_init_global_var();
  }
}
