/*
 * Reads, parses and bit-manipulates data held in an in-memory byte buffer, with thin wrappers over
 * the C runtime allocator. The character readers share the static fields file_buffer, file_pointer
 * and file_length. dp_read_NOTE_var installs a new buffer in those fields and rewinds it before
 * scanning, so the readers then work on that buffer. dp_fetch_bits_func decodes a 6-bit text
 * encoding into an accumulator kept in dp_fetch_value and dp_fetch_bits, and
 * dp_read_bool_compressed builds on it to expand literal and back-reference tokens. The other
 * helpers do case-insensitive comparison, hex and decimal parsing, CRC updates and LSB-first bit
 * access on byte arrays.
 */
using System;

internal partial class Module {
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="malloc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe void* malloc(uint size);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="free", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe void free(void* ptr);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="fclose", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe int fclose(_iobuf* stream);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="fread", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe uint fread(void* buffer, uint size, uint count, _iobuf* stream);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="fopen", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe _iobuf* fopen(sbyte* filename, sbyte* mode);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="_stat", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe int _stat(sbyte* path, _stat* buffer);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="_access", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe int _access(sbyte* path, int mode);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="strstr", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe sbyte* strstr(sbyte* str, sbyte* substr);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="strcmp", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe int strcmp(sbyte* left, sbyte* right);
  [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint="fputc", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
  public static extern unsafe int fputc(int ch, _iobuf* stream);
  /// <summary>
  /// Returns whatever malloc returns, so null signals allocation failure; memory from here is
  /// released with dp_free.
  /// </summary>
  public static unsafe void* dp_malloc(uint size) {
    void* ret_value;
    ret_value = malloc(size);
    return ret_value;
  }
  public static unsafe void dp_free(void* ptr) {
    free(ptr);
  }
  public static void dp_init_vars() {
    dp_afs_init_global_var();
    dp_afs_init_nvm_blocks_data();
  }
  public static void dp_clean_vars() {
    dp_clean_global_vars();
  }
  /// <summary>
  /// Returns the byte at file_pointer and advances by one; 255 marks the end of the buffer, and
  /// callers treat it as end of input.
  /// </summary>
  public static unsafe byte dp_get_char() {
    byte ret_value;
    if ((uint)(file_pointer) < file_length) {
      byte c_char;
      c_char = *(file_buffer + file_pointer);
      file_pointer = file_pointer + 1;
      ret_value = c_char;
    }
    else {
      ret_value = 255;
    }
    return ret_value;
  }
  /// <summary>
  /// Returns the current byte and steps backward; after reading position 0 the decremented position
  /// fails the unsigned range check, so the next call returns 255.
  /// </summary>
  public static unsafe byte dp_rget_char() {
    byte ret_value;
    if ((uint)(file_pointer) < file_length) {
      byte c_char;
      c_char = *(file_buffer + file_pointer);
      file_pointer = file_pointer - 1;
      ret_value = c_char;
    }
    else {
      ret_value = 255;
    }
    return ret_value;
  }
  /// <summary>
  /// Reads at an absolute position without moving file_pointer; 255 outside the buffer.
  /// </summary>
  public static unsafe byte dp_get_pos_char(uint pos) {
    byte ret_value;
    if ((uint)(pos) < file_length) {
      byte c_char;
      c_char = *(file_buffer + pos);
      ret_value = c_char;
    }
    else {
      ret_value = 255;
    }
    return ret_value;
  }
  /// <summary>
  /// Returns 8 and leaves file_pointer unchanged when pos is at or past file_length, otherwise
  /// moves and returns 0.
  /// </summary>
  public static int dp_fsetpos(uint pos) {
    int ret_value;
    ret_value = Convert.ToInt32(8);
    if ((uint)(pos) < file_length) {
      file_pointer = pos;
      ret_value = Convert.ToInt32(0);
    }
    return ret_value;
  }
  /// <summary>
  /// Treats bytes 9 through 13 (tab, LF, VT, FF, CR) and space as whitespace, returning 1 or 0.
  /// </summary>
  public static int dp_isspace(byte ch) {
    int flag;
    if (((ushort)(ch) < 9 || (ushort)(ch) > 13) && (int)(ch) != 32) {
      flag = Convert.ToInt32(0);
    }
    else {
      flag = Convert.ToInt32(1);
    }
    return flag;
  }
  public static int dp_ishexchar(byte ch) {
    int flag;
    if (((ushort)(ch) >= 48 && (ushort)(ch) <= 57) || ((ushort)(ch) >= 65 && (ushort)(ch) <= 70) || ((ushort)(ch) >= 97 && (ushort)(ch) <= 102)) {
      flag = Convert.ToInt32(1);
    }
    else {
      flag = Convert.ToInt32(0);
    }
    return flag;
  }
  /// <summary>
  /// Gives the hex digit value or 255 for non-hex input, e.g. 'b' (98) gives 98 + 10 - 97 = 11.
  /// </summary>
  public static byte dp_convtohexvalue(byte ch) {
    byte ret_value;
    ret_value = 0;
    if ((ushort)(ch) >= 48 && (ushort)(ch) <= 57) {
      ret_value = (byte)(ch - 48);
    }
    else if ((ushort)(ch) >= 65 && (ushort)(ch) <= 70) {
      ret_value = (byte)(ch + 10 - 65);
    }
    else if ((ushort)(ch) >= 97 && (ushort)(ch) <= 102) {
      ret_value = (byte)(ch + 10 - 97);
    }
    else {
      ret_value = 255;
    }
    return ret_value;
  }
  /// <summary>
  /// Skips whitespace and returns the first other byte, or 255 when the buffer runs out, which also
  /// ends the loop.
  /// </summary>
  public static byte dp_get_real_char() {
    byte ret_value;
    ret_value = Convert.ToByte(0xff);
    for (;;) {
      ret_value = dp_get_char();
      if (dp_isspace(ret_value) == 0 || (ushort)(ret_value) == 255) {
        break;
      }
    }
    return ret_value;
  }
  /// <summary>
  /// Maps '0'-'9' to 0-9, 'A'-'Z' to 10-35, 'a'-'z' to 36-61, '_' to 62 and '@' to 63, anything
  /// else to 255; e.g. 'c' (99) gives 99 + 36 - 97 = 38.
  /// </summary>
  public static byte dp_6bit_char(byte ch) {
    byte ret_value;
    ret_value = Convert.ToByte(0);
    if ((ushort)(ch) >= 48 && (ushort)(ch) <= 57) {
      ret_value = (byte)(ch - 48);
    }
    else if ((ushort)(ch) >= 65 && (ushort)(ch) <= 90) {
      ret_value = (byte)(ch + 10 - 65);
    }
    else if ((ushort)(ch) >= 97 && (ushort)(ch) <= 122) {
      ret_value = (byte)(ch + 36 - 97);
    }
    else if ((ushort)(ch) == 95) {
      ret_value = Convert.ToByte(62);
    }
    else if ((ushort)(ch) == 64) {
      ret_value = Convert.ToByte(63);
    }
    else {
      ret_value = Convert.ToByte(255);
    }
    return ret_value;
  }
  /// <summary>
  /// Appends 6-bit groups above the bits already held until at least nbits are buffered, returns
  /// the whole accumulator and then drops the low nbits. The result is not masked, so callers mask
  /// it themselves. Bits left over persist in the static accumulator for the next call. Example
  /// from empty with nbits 8: two characters give 12 bits, the call returns them all and 4 bits
  /// remain.
  /// </summary>
  public static uint dp_fetch_bits_func(int nbits) {
    uint ret_value;
    byte ch;
    byte c_value;
    ret_value = 0;
    while ((int)(dp_fetch_bits) < nbits) {
      ch = dp_get_real_char();
      c_value = dp_6bit_char(ch);
      dp_fetch_value = dp_fetch_value | ((uint)(c_value) << (int)(dp_fetch_bits));
      dp_fetch_bits = dp_fetch_bits + 6;
    }
    ret_value = dp_fetch_value;
    dp_fetch_value = dp_fetch_value >> nbits;
    dp_fetch_bits = dp_fetch_bits - nbits;
    return ret_value;
  }
  public static unsafe void dp_read_bool_compressed(byte* @out, uint out_size) {
    uint i;
    uint value;
    uint offset_bits;
    uint max_offset;
    int is_reference;
    int j;
    uint offset_mask;
    int literal_length;
    uint copy_pos;
    int copy_length;
    uint array_length;
    max_offset = Convert.ToUInt32(0x1fff);
    i = 0;
    array_length = 0;
    array_length = dp_fetch_bits_func(8) & 0xff;
    array_length = array_length | ((dp_fetch_bits_func(8) & 0xff) << 8);
    array_length = array_length | ((dp_fetch_bits_func(8) & 0xff) << 16);
    array_length = array_length | ((dp_fetch_bits_func(8) & 0xff) << 24);
    if (array_length > out_size) {
      array_length = out_size;
    }
    // i counts bytes written and is the only progress measure; each token advances it or returns.
    while (i < array_length) {
      is_reference = unchecked((int)dp_fetch_bits_func(1)) & 1;
      if (is_reference == 0) {
        value = dp_fetch_bits_func(24);
        // Only the bytes still needed are taken from the last literal, so the output never passes
        // array_length here.
        if (array_length - i > 3) {
          literal_length = 3;
        }
        else {
          literal_length = Convert.ToInt32(array_length - i);
        }
        for (j = 0; j < literal_length; j++) {
          @out[i] = (byte)(value & 255);
          i++;
          value = value >> 8;
        }
      }
      else {
        offset_bits = 0;
        // 0x1fff caps the distance width at 13 bits, so no reference reaches further back than
        // 8191 bytes.
        if (i > max_offset) {
          value = max_offset;
        }
        else {
          value = i;
        }
        // Counts the bit length of value, e.g. i = 5 (binary 101) gives offset_bits = 3.
        while (value != 0) {
          offset_bits++;
          value = value >> 1;
        }
        // Arithmetic shift of int.MinValue leaves 1s above the low offset_bits bits; inverting
        // keeps only those low bits, e.g. offset_bits 3: 0xFFFFFFF8 inverted is 0x7.
        offset_mask = unchecked((uint)(int.MinValue >> (int)(31 - offset_bits)));
        offset_mask = ~offset_mask;
        copy_pos = offset_mask & dp_fetch_bits_func((int)offset_bits);
        copy_length = unchecked((int)dp_fetch_bits_func(8)) & 0xff;
        if (copy_pos > i) {
          return;
        }
        copy_pos = i - copy_pos;
        // Copies one byte at a time, so an overlapping reference repeats a pattern: distance 1,
        // length 4 writes the last byte four more times. The copy stops when the length runs out
        // or out_size is reached.
        while (copy_length > 0 && i < out_size) {
          @out[i] = @out[copy_pos];
          i++;
          copy_pos++;
          copy_length--;
        }
      }
    }
  }
  public static unsafe void dp_caluclate_designer_version(sbyte* pRetValue, sbyte* designer_version) {
    int len;
    len = 0;
    while (((int)(*(pRetValue + len))) != 0) {
      len++;
    }
    int i;
    int v;
    v = 1;
    for (i = 0; i < 4; i++) {
      v = 1;
      *(designer_version + i) = 0;
      for (;;) {
        len--;
        if (len < 0 || (int)(*(pRetValue + len)) == '.') {
          break;
        }
        if ((int)(*(pRetValue + len)) >= '0' && (int)(*(pRetValue + len)) <= '9') {
          *(designer_version + i) = unchecked((sbyte)(*(designer_version + i) + (*(pRetValue + len) - '0') * v));
          v = v * Convert.ToInt32(10);
        }
      }
    }
  }
  /// <summary>
  /// Accumulates decimal digits from the first byte and stops at the first non-digit, with no sign
  /// or whitespace handling; "12a" gives 12.
  /// </summary>
  public static unsafe int dp_atol(byte* @string) {
    int ret_value;
    int v;
    int i;
    v = 0;
    for (i = 0; @string[i] >= '0' && @string[i] <= '9'; i++) {
      v = v * 10 + (@string[i] - '0');
    }
    ret_value = v;
    return ret_value;
  }
  /// <summary>
  /// Skips leading whitespace, accepts an optional "0x"/"0X" prefix and then an optional '$', and
  /// accumulates hex digits until a non-hex byte. Example "0x1F": the prefix is skipped, '1' gives
  /// 1, then 'F' gives 1*16 + 15 = 31. A lone "0" not followed by x stays as a digit.
  /// </summary>
  public static unsafe uint dp_atoul16(byte* @string) {
    uint ret_value;
    byte* string_data;
    byte chr;
    byte chr_val;
    uint out_val;
    chr_val = 0;
    out_val = 0;
    string_data = @string;
    chr = *string_data;
    string_data = string_data + 1;
    while (dp_isspace(chr) != 0) {
      chr = *string_data;
      string_data = string_data + 1;
    }
    if ((ushort)(chr) == '0') {
      if ((int)(*string_data) == 'x' || (int)(*string_data) == 'X') {
        string_data = string_data + 1;
        chr = *string_data;
        string_data = string_data + 1;
      }
    }
    if ((ushort)(chr) == '$') {
      chr = *string_data;
      string_data = string_data + 1;
    }
    chr_val = dp_convtohexvalue(chr);
    while ((ushort)(chr_val) != 255) {
      out_val = out_val * 16;
      out_val = out_val + chr_val;
      chr = *string_data;
      string_data = string_data + 1;
      chr_val = dp_convtohexvalue(chr);
    }
    ret_value = out_val;
    return ret_value;
  }
  /// <summary>
  /// Copies at most count bytes and stops after copying a zero byte. Unlike C strncpy, it neither
  /// pads nor adds a terminator when count runs out, so callers terminate the string themselves.
  /// </summary>
  public static unsafe void dp_strncpy(byte* left, byte* right, int count) {
    byte rc;
    if (count <= 0) {
      return;
    }
    do {
      left[0] = right[0];
      rc = right[0];
      left = left + 1;
      right = right + 1;
      count--;
    } while (rc != 0 && count != 0);
  }
  /// <summary>
  /// Uppercases ASCII 'a'-'z' only; other bytes pass through.
  /// </summary>
  public static byte dp_to_upper(byte ch) {
    int c;
    c = 0;
    if (ch >= 97 && ch <= 122) {
      c = ch + 65 - 97;
    }
    else {
      c = ch;
    }
    return unchecked(((byte)c));
  }
  /// <summary>
  /// Returns the difference of the uppercased bytes at the first mismatch, or 0 when count bytes
  /// match or both strings end together. The do-while compares at least one byte even when count is
  /// zero or negative.
  /// </summary>
  public static unsafe int dp_strnicmp(byte* left, byte* right, int count) {
    int ret_value;
    int rc;
    byte c1;
    byte c2;
    rc = 0;
    do {
      c1 = dp_to_upper(left[0]);
      c2 = dp_to_upper(right[0]);
      rc = c1 - c2;
      left = left + 1;
      right = right + 1;
      count--;
    } while (rc == 0 && count > 0 && c1 != 0 && c2 != 0);
    ret_value = rc;
    return ret_value;
  }
  public static unsafe int dp_stricmp(byte* left, byte* right) {
    int ret_value;
    int rc;
    byte c1;
    byte c2;
    rc = 0;
    do {
      c1 = dp_to_upper(left[0]);
      c2 = dp_to_upper(right[0]);
      rc = c1 - c2;
      left = left + 1;
      right = right + 1;
    } while (rc == 0 && c1 != 0 && c2 != 0);
    ret_value = rc;
    return ret_value;
  }
  /// <summary>
  /// Walks both strings case-insensitively and returns the offset in left where right was matched.
  /// Example "abcd" and "cd": 'a' and 'b' miss and advance hit_pos to 2, 'c' sets rc to 2, 'd'
  /// matches, and right ends, so the result is 2. It returns 0 if left ends first.
  /// </summary>
  public static unsafe int dp_strstr(byte* left, byte* right) {
    int ret_value;
    byte* right_start;
    int rc;
    int hit_pos;
    rc = 0;
    hit_pos = 0;
    byte c1, c2;
    right_start = right;
    c1 = dp_to_upper(left[0]);
    c2 = dp_to_upper(right[0]);
    while (c2 != 0) {
      if (c1 == 0 && c2 != 0) {
        rc = 0;
        break;
      }
      else if (c1 == c2) {
        if (rc == 0) {
          rc = hit_pos;
        }
        hit_pos = hit_pos + 1;
        left = left + 1;
        right = right + 1;
      }
      else {
        right = right_start;
        if (rc == 0) {
          left = left + 1;
          hit_pos = hit_pos + 1;
        }
        else {
          rc = 0;
        }
      }
      c1 = dp_to_upper(left[0]);
      c2 = dp_to_upper(right[0]);
    }
    ret_value = rc;
    return ret_value;
  }
  /// <summary>
  /// Updates the 16-bit register in place for one byte, feeding data bits LSB first. Each step
  /// shifts right and XORs in 33800 when the low bits of data and register differ. The caller seeds
  /// the register and keeps it across bytes.
  /// </summary>
  public static unsafe void dp_compute_crc(ushort* pCrc_register, byte in_byte) {
    ushort crc_register;
    byte data;
    byte j;
    byte entry_xor;
    data = in_byte;
    crc_register = pCrc_register[0];
    for (j = 0; (ushort)(j) < 8; j++) {
      entry_xor = (byte)((data ^ crc_register) & 1);
      crc_register = (ushort)(crc_register >> 1);
      if (entry_xor != 0) {
        crc_register = (ushort)(crc_register ^ 33800);
      }
      data = (byte)(data >> 1);
    }
    pCrc_register[0] = crc_register;
  }
  /// <summary>
  /// Skips leading whitespace, then accumulates decimal digits until whitespace, ';' or end of
  /// buffer, consuming that terminator. It returns 0 on every path.
  /// </summary>
  public static unsafe int dp_afs_read_DPINT_var(int* pRetVarValue) {
    int ret_value;
    byte c;
    byte flag;
    c = 0;
    flag = Convert.ToByte(0);
    pRetVarValue[0] = 0;
    do {
      c = dp_get_char();
    } while (dp_isspace(c) != 0);
    do {
      // Setting flag and continuing jumps straight to the loop test, which exits with the value
      // built so far.
      if (dp_isspace(c) != 0 || (ushort)(c) == 59 || (ushort)(c) == 255) {
        flag = Convert.ToByte(1);
        continue;
      }
      pRetVarValue[0] = pRetVarValue[0] * Convert.ToInt32(10);
      pRetVarValue[0] = pRetVarValue[0] + ((ushort)(c) - 48);
      c = dp_get_char();
    } while (((ushort)(flag)) == 0);
    ret_value = 0;
    return ret_value;
  }
  /// <summary>
  /// Compares the next StringLength bytes with pString, ignoring LF bytes in the buffer. It returns
  /// 4 at end of buffer, or 1 at the first mismatch, where setting i to StringLength ends the loop,
  /// and 0 if all bytes match.
  /// </summary>
  public static unsafe int dp_check_string(byte* pString, int StringLength) {
    int ret_value;
    int i;
    byte c;
    int ret_val;
    ret_val = 0;
    i = 0;
    c = Convert.ToByte(0);
    for (i = 0; i < StringLength; i++) {
      do {
        c = dp_get_char();
      } while ((ushort)(c) == 0xa);
      if ((ushort)(c) == 0xff) {
        return Convert.ToInt32(4);
      }
      if ((ushort)(c) != pString[i]) {
        ret_val = Convert.ToInt32(1);
        i = StringLength;
      }
    }
    ret_value = ret_val;
    return ret_value;
  }
  /// <summary>
  /// Consumes bytes up to and including the next LF; returns 4 if the buffer ends first.
  /// </summary>
  public static int dp_skip_line() {
    int ret_value;
    byte c_value;
    c_value = 0;
    do {
      c_value = dp_get_char();
      if ((ushort)(c_value) == 0xff) {
        return Convert.ToInt32(4);
      }
    } while ((ushort)(c_value) != 0xa);
    ret_value = 0;
    return ret_value;
  }
  /// <summary>
  /// Scans the buffer from the start for a quoted name matching pVarName case-insensitively, in the
  /// form "Name" "value" with optional whitespace between. On success it stores a malloc'd,
  /// zero-terminated copy of the value in *ppRetVarValue, which the caller frees with dp_free, and
  /// returns 0. It returns 4 on end of buffer or a malformed value, and 1 if allocation fails.
  /// </summary>
  public static unsafe int dp_read_NOTE_var(byte* f_buffer, uint f_length, byte* pVarName, uint ulVarLength, byte** ppRetVarValue) {
    byte c;
    byte squote_string, dquote_string;
    byte* var_value;
    uint start_offset;
    uint file_offset;
    uint save_pos;
    int length;
    int rc;
    ushort line_start;
    squote_string = Convert.ToByte(0);
    dquote_string = Convert.ToByte(0);
    line_start = Convert.ToUInt16(0);
    length = 0;
    start_offset = 0;
    file_offset = 0;
    save_pos = 0;
    rc = 0;
    var_value = null;
    c = Convert.ToByte(0);
    // Resets the shared reader state, so any position another caller had in file_buffer is lost.
    file_pointer = Convert.ToUInt32(0);
    file_buffer = f_buffer;
    file_length = f_length;
    for (;;) {
      c = dp_get_char();
      if ((ushort)(c) == 0xff) {
        return Convert.ToInt32(4);
      }
      // A single quote starts a comment that lasts to the next CR or LF; double quotes inside it
      // do not start a name check.
      if ((ushort)(squote_string) == 0 && (int)(c) == '\'') {
        squote_string = Convert.ToByte(1);
      }
      if ((ushort)(dquote_string) == 0 && (int)(c) == '"') {
        dquote_string = Convert.ToByte(1);
      }
      // After a double quote, the text right after it is compared with the name; line_start stops
      // a recheck until the next double quote clears it.
      if (dquote_string != 0 && squote_string == 0 && line_start == 0) {
        start_offset = file_pointer;
        if (dp_strnicmp(file_buffer + start_offset, pVarName, (int)ulVarLength) == 0) {
          // Jumps past the matched name; if the name ends exactly at the buffer end, dp_fsetpos's
          // error code is returned.
          rc = dp_fsetpos(start_offset + ulVarLength);
          if (rc != 0) {
            return rc;
          }
          c = dp_get_char();
          while (((ushort)(c)) != 0xff && dp_isspace(c) != 0) {
            c = dp_get_char();
          }
          // A missing closing quote means only a prefix matched, so scanning resumes.
          if ((ushort)(c) != '"') {
            continue;
          }
          c = dp_get_char();
          while (((ushort)(c)) != 0xff && dp_isspace(c) != 0) {
            c = dp_get_char();
          }
          if ((ushort)(c) != '"') {
            return Convert.ToInt32(4);
          }
          file_offset = file_pointer;
          c = dp_get_char();
          while (((ushort)(c)) != 0xff && ((ushort)(c)) != '"') {
            c = dp_get_char();
          }
          if ((ushort)(c) != '"') {
            return Convert.ToInt32(4);
          }
          // file_pointer is already past the closing quote, so save_pos is the quote itself.
          // Example: opening value quote at 10, file_offset 11, closing quote at 13 gives length
          // 2.
          save_pos = file_pointer - 1;
          length = Convert.ToInt32(((uint)save_pos - file_offset));
          var_value = (byte*)dp_malloc((uint)(length + 1));
          if (var_value == null) {
            return Convert.ToInt32(1);
          }
          ppRetVarValue[0] = var_value;
          dp_strncpy(var_value, file_buffer + file_offset, length);
          var_value[length] = 0;
          return Convert.ToInt32(0);
        }
        line_start = Convert.ToUInt16(1);
      }
      if (((ushort)(squote_string)) != 0) {
        if (((ushort)(c)) == 13 || ((ushort)(c)) == 10) {
          squote_string = Convert.ToByte(0);
          continue;
        }
      }
      if (((ushort)(dquote_string)) != 0 && ((ushort)(c)) == '"') {
        dquote_string = Convert.ToByte(0);
        line_start = Convert.ToUInt16(0);
      }
    }
  }
  /// <summary>
  /// Bit ulBit lives in byte ulBit &gt;&gt; 3 at position ulBit &amp; 7, LSB first; bit 10 is byte
  /// 1, mask 4.
  /// </summary>
  public static unsafe int dp_afs_getbitvalue(byte* pVar, uint ulBit) {
    int ret_value;
    if ((pVar[(int)(ulBit >> 3)] & (1 << ((int)(ulBit & 7)))) != 0) {
      ret_value = Convert.ToInt32(1);
    }
    else {
      ret_value = Convert.ToInt32(0);
    }
    return ret_value;
  }
  public static unsafe void dp_afs_setbitvalue(byte* pVar, uint ulBit, int iBoolValue) {
    if (iBoolValue != 0) {
      pVar[(int)(ulBit >> 3)] = unchecked(((byte)(pVar[(int)(ulBit >> 3)] | (1 << ((int)(ulBit & 7))))));
    }
    else {
      pVar[(int)(ulBit >> 3)] = unchecked(((byte)(pVar[(int)(ulBit >> 3)] & ~(1 << ((int)(ulBit & 7))))));
    }
  }
  /// <summary>
  /// Maps 0-9 to '0'-'9' and 10-15 to 'A'-'F'; any larger value gives a space.
  /// </summary>
  public static byte dp_convtochar(byte ch) {
    byte ret_value;
    ret_value = 32;
    if (ch >= 0 && ch <= 9) {
      ret_value = (byte)(ch + 48);
    }
    else if (ch > 9 && ch <= 15) {
      ret_value = (byte)(ch + 65 - 10);
    }
    return ret_value;
  }
  /// <summary>
  /// Ranges run from the lower End index up to the higher Begin index, and the call does nothing if
  /// either Begin is below its End. It copies ulDestBegin - ulDestEnd + 1 bits, reading the source
  /// upward from ulSrcEnd. Example: dest 7..4 copies four bits from source bits ulSrcEnd to
  /// ulSrcEnd + 3.
  /// </summary>
  public static unsafe void dp_copy_boolean_array(byte* pDest, uint ulDestBegin, uint ulDestEnd, byte* pSource, uint ulSrcBegin, uint ulSrcEnd) {
    uint src_index;
    uint dest_index;
    int flag;
    if (ulSrcBegin < ulSrcEnd || ulDestBegin < ulDestEnd) {
      return;
    }
    src_index = ulSrcEnd;
    dest_index = ulDestEnd;
    while (dest_index <= ulDestBegin) {
      if ((pSource[(int)(src_index >> 3)] & (1 << ((int)(src_index & 7)))) != 0) {
        flag = Convert.ToInt32(1);
      }
      else {
        flag = Convert.ToInt32(0);
      }
      if (flag != 0) {
        pDest[(int)(dest_index >> 3)] = unchecked(((byte)(pDest[(int)(dest_index >> 3)] | (1 << ((int)(dest_index & 7))))));
      }
      else {
        pDest[(int)(dest_index >> 3)] = unchecked(((byte)(pDest[(int)(dest_index >> 3)] & ~(1 << ((int)(dest_index & 7))))));
      }
      src_index++;
      dest_index++;
    }
  }
  /// <summary>
  /// Collects four bits starting at bit ulEnd, with the first into bit 0. Example: bits 1, 0, 1, 1
  /// give 0b1101 = 13.
  /// </summary>
  public static unsafe int dp_stp_INT4_func(byte* pBuf, uint ulEnd) {
    int ret_value;
    int i;
    i = 0;
    ret_value = 0;
    for (i = 0; i < 4; i++) {
      if ((pBuf[(int)(ulEnd >> 3)] & (1 << ((int)(ulEnd & 7)))) != 0) {
        ret_value = ret_value | (1 << i);
      }
      ulEnd++;
    }
    return ret_value;
  }
  /// <summary>
  /// Reads 16 bits starting at bit ulEnd, little-endian. When unaligned, three bytes are combined
  /// and shifted, e.g. ulEnd 12 reads bytes 1-3 and shifts right by 4. When aligned, only two bytes
  /// are read, so no byte past the 16 bits is touched.
  /// </summary>
  public static unsafe uint dp_stp_INT16_func(byte* pBuf, uint ulEnd) {
    uint value;
    uint byte_index;
    int bit_index;
    byte_index = ulEnd >> 3;
    bit_index = Convert.ToInt32(ulEnd & 7);
    if (bit_index != 0) {
      value = pBuf[byte_index] | ((uint)pBuf[byte_index + 1] << 8) | ((uint)pBuf[byte_index + 2] << 16);
      value = value >> bit_index;
      value = value & 0xffff;
      return value;
    }
    return pBuf[byte_index] | ((uint)pBuf[byte_index + 1] << 8);
  }
  /// <summary>
  /// Stores ulNum little-endian, e.g. 0x12345678 becomes 78 56 34 12; dp_get_dword reverses it.
  /// </summary>
  public static unsafe void dp_make_dword(byte* pBuf, uint ulNum) {
    pBuf[0] = unchecked(((byte)(ulNum)));
    pBuf[1] = unchecked(((byte)(ulNum >> 8)));
    pBuf[2] = unchecked(((byte)(ulNum >> 16)));
    pBuf[3] = unchecked(((byte)(ulNum >> 24)));
  }
  public static unsafe uint dp_get_dword(byte* pBuf) {
    return *pBuf | ((uint)pBuf[1] << 8) | ((uint)pBuf[2] << 16) | ((uint)pBuf[3] << 24);
  }
}
