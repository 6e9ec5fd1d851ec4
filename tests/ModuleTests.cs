/*
 * Unit tests that call Module's routines directly by pointing its static buffer fields at
 * unmanaged text. Load installs that text and rewinds the position, and each test then checks
 * characters, numbers, strings, notes, decoded arrays or bit fields together with the status codes
 * they return. Bit-fetch state persists between calls, so tests that decode bits call dp_init_vars
 * first.
 */
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// Module keeps its reader in static fields, so all its tests stay in this one class and run one at a time.
public unsafe class ModuleTests {
  /// <summary>
  /// Gives a NUL-terminated ANSI copy in unmanaged memory, the byte-pointer form that Module's
  /// string routines take.
  /// </summary>
  static byte* Str(string s) => (byte*)Marshal.StringToHGlobalAnsi(s);

  /// <summary>
  /// The length is the character count, which equals the byte count only for ASCII text; bit-fetch
  /// state is left untouched.
  /// </summary>
  static void Load(string text) {
    Module.file_buffer = Str(text);
    Module.file_length = (uint)text.Length;
    Module.file_pointer = 0;
  }

  /// <summary>
  /// The output array starts zeroed and is pinned only while the decoder fills it.
  /// </summary>
  static string ReadCompressed(string text, uint size) {
    byte[] out_buf = new byte[size];
    Load(text);
    fixed (byte* p = out_buf) {
      Module.dp_read_bool_compressed(p, size);
    }
    return Encoding.ASCII.GetString(out_buf);
  }

  [Fact]
  public void InitVarsStartsEachCompressedArrayAfresh() {
    Module.dp_init_vars();
    Assert.Equal("Hello", ReadCompressed("500000foO3Rl10\n", 5));
    // Resetting here is what lets the second array decode correctly instead of continuing from bit
    // state left by the first.
    Module.dp_init_vars();
    Assert.Equal("abcabcabcabcXY", ReadCompressed("E00008\nCn6x90hi00\n", 14));
    Module.dp_clean_vars();
    Assert.True(Module.file_buffer == null);
    // Once the buffer is cleared, reading yields 255, the same end marker returned past the last
    // byte.
    Assert.Equal(255, Module.dp_get_char());
  }

  [Fact]
  public void AllocatesAndFreesThroughTheCRuntime() {
    // Writing the first and last bytes checks that all 64 bytes are usable before the block goes
    // back through dp_free.
    byte* p = (byte*)Module.dp_malloc(64);
    p[0] = 1;
    p[63] = 2;
    Assert.Equal(3, p[0] + p[63]);
    Module.dp_free(p);
  }

  static int ReadNote(string text, string name, out string value) {
    byte* found = null;
    int rc = Module.dp_read_NOTE_var(Str(text), (uint)text.Length, Str(name), (uint)name.Length, &found);
    value = found == null ? null : Marshal.PtrToStringAnsi((nint)found);
    Module.dp_free(found);
    return rc;
  }

  [Fact]
  public void ReadsNoteValuesSkippingComments() {
    // The first line starts with an apostrophe, so its DESIGN is skipped. Names match without
    // regard to case, so "design" finds the DESIGN on the last line and yields "top".
    string text = "' NOTE \"DESIGN\" \"comment\";\nNOTE \"DATE\" \"2026\";\nNOTE \"DESIGN\" \"top\";\n";
    Assert.Equal(0, ReadNote(text, "design", out string design));
    Assert.Equal("top", design);
    // A name that appears nowhere returns 4 and leaves the output pointer null.
    Assert.Equal(4, ReadNote(text, "TOOL", out string tool));
    Assert.Null(tool);
  }

  [Fact]
  public void ReadsTheBufferForwardBackAndByPosition() {
    // Trace: get 'a' moves to 1; rget returns 'b' at 1 and steps back to 0; get returns 'a' again;
    // get_pos_char(3) reads '\n' without moving. fsetpos(2) lands on the space, get_real_char
    // skips blanks and the newline to 'c', and skip_line leaves the position at NOTE.
    Load("ab \n  cd\nNOTE");
    Assert.Equal('a', (char)Module.dp_get_char());
    Assert.Equal('b', (char)Module.dp_rget_char());
    Assert.Equal('a', (char)Module.dp_get_char());
    Assert.Equal('\n', (char)Module.dp_get_pos_char(3));
    Assert.Equal(0, Module.dp_fsetpos(2));
    Assert.Equal('c', (char)Module.dp_get_real_char());
    Assert.Equal(0, Module.dp_skip_line());
    Assert.Equal(0, Module.dp_check_string(Str("NOTE"), 4));
    Load("ab\nc");
    // The newline is passed over during matching, so "ab\nc" matches "abc"; a real mismatch
    // returns 1.
    Assert.Equal(0, Module.dp_check_string(Str("abc"), 3));
    Load("abc");
    Assert.Equal(1, Module.dp_check_string(Str("abd"), 3));
  }

  [Fact]
  public void ReportsTheEndOfTheBuffer() {
    Load("ab");
    // For a two-byte buffer, position 2 is already out of range: peeking gives 255, seeking gives
    // 8, and skip_line with no newline gives 4.
    Assert.Equal(255, Module.dp_get_pos_char(2));
    Assert.Equal(8, Module.dp_fsetpos(2));
    Assert.Equal(4, Module.dp_skip_line());
    Assert.Equal(255, Module.dp_get_char());
    Assert.Equal(255, Module.dp_get_real_char());
    Load("ab");
    // Running off the end while matching returns 4, which keeps it apart from a mismatch (1).
    Assert.Equal(4, Module.dp_check_string(Str("abc"), 3));
  }

  [Fact]
  public void ClassifiesAndConvertsCharacters() {
    Assert.Equal(1, Module.dp_isspace((byte)'\t'));
    Assert.Equal(0, Module.dp_isspace((byte)'x'));
    Assert.Equal(1, Module.dp_ishexchar((byte)'f'));
    Assert.Equal(0, Module.dp_ishexchar((byte)'g'));
    Assert.Equal(11, Module.dp_convtohexvalue((byte)'b'));
    Assert.Equal(15, Module.dp_convtohexvalue((byte)'F'));
    // Invalid input maps to 255 here and in dp_6bit_char, and dp_convtochar turns 16 into a space.
    Assert.Equal(255, Module.dp_convtohexvalue((byte)'#'));
    Assert.Equal('B', (char)Module.dp_convtochar(11));
    Assert.Equal('3', (char)Module.dp_convtochar(3));
    Assert.Equal(' ', (char)Module.dp_convtochar(16));
    Assert.Equal('Q', (char)Module.dp_to_upper((byte)'q'));
    Assert.Equal('1', (char)Module.dp_to_upper((byte)'1'));
    Assert.Equal(36, Module.dp_6bit_char((byte)'a'));
    Assert.Equal(62, Module.dp_6bit_char((byte)'_'));
    Assert.Equal(63, Module.dp_6bit_char((byte)'@'));
    Assert.Equal(255, Module.dp_6bit_char((byte)'#'));
  }

  [Fact]
  public void FetchesBitsLsbFirstAcrossCharacters() {
    Module.dp_init_vars();
    Load("Z 1");
    // Bits are taken least significant first, and the second nibble spans from 'Z' into '1' across
    // the space; the mask keeps the four bits that were asked for.
    Assert.Equal(3u, Module.dp_fetch_bits_func(4) & 0xf);
    Assert.Equal(6u, Module.dp_fetch_bits_func(4) & 0xf);
    Module.dp_init_vars();
    // The decoder still works when the text lacks a trailing newline.
    Assert.Equal("Hel", ReadCompressed("500000foO3Rl10", 3));
  }

  [Fact]
  public void SplitsADesignerVersionLastFirst() {
    sbyte* version = stackalloc sbyte[4];
    // The dotted fields are stored in reverse order, so the last one ends up at index 0.
    Module.dp_caluclate_designer_version((sbyte*)Str("2.10.0.33"), version);
    Assert.Equal(new sbyte[] { 33, 0, 10, 2 }, new[] { version[0], version[1], version[2], version[3] });
  }

  [Fact]
  public void ParsesNumbers() {
    // Parsing stops at ';'. dp_atoul16 accepts leading space, a 0x or $ prefix, or bare hex in
    // either case.
    Assert.Equal(123, Module.dp_atol(Str("123;")));
    Assert.Equal(31u, Module.dp_atoul16(Str(" 0x1F;")));
    Assert.Equal(255u, Module.dp_atoul16(Str("$ff")));
    Assert.Equal(171u, Module.dp_atoul16(Str("Ab")));
    int value;
    Load("  42;");
    // The DPINT reader skips leading spaces and stops at ';' or whitespace, so "7 8" yields 7.
    Assert.Equal(0, Module.dp_afs_read_DPINT_var(&value));
    Assert.Equal(42, value);
    Load("7 8");
    Module.dp_afs_read_DPINT_var(&value);
    Assert.Equal(7, value);
  }

  [Fact]
  public void CopiesComparesAndFindsStrings() {
    byte* copy = stackalloc byte[8];
    Module.dp_strncpy(copy, Str("abc"), 8);
    Assert.Equal("abc", Marshal.PtrToStringAnsi((nint)copy));
    // At most n bytes are copied and no terminator is added, so "abc" becomes "xyc"; n = 0 copies
    // nothing.
    Module.dp_strncpy(copy, Str("xyz"), 2);
    Assert.Equal("xyc", Marshal.PtrToStringAnsi((nint)copy));
    Module.dp_strncpy(copy, Str("q"), 0);
    Assert.Equal("xyc", Marshal.PtrToStringAnsi((nint)copy));
    Assert.Equal(0, Module.dp_strnicmp(Str("NOTE x"), Str("note y"), 4));
    Assert.True(Module.dp_strnicmp(Str("abc"), Str("abd"), 3) < 0);
    Assert.Equal(0, Module.dp_stricmp(Str("Hello"), Str("HELLO")));
    Assert.True(Module.dp_stricmp(Str("b"), Str("a")) > 0);
    // The result is the case-insensitive match index, and 0 when there is no match or only a
    // partial one at the end.
    Assert.Equal(2, Module.dp_strstr(Str("xxNOTE"), Str("note")));
    Assert.Equal(0, Module.dp_strstr(Str("xxNOTE"), Str("data")));
    Assert.Equal(0, Module.dp_strstr(Str("xxNO"), Str("note")));
  }

  [Fact]
  public void ComputesCrc16() {
    ushort crc = 0;
    foreach (byte b in Encoding.ASCII.GetBytes("123456789")) {
      // The CRC is updated in place one byte at a time, starting from 0.
      Module.dp_compute_crc(&crc, b);
    }
    Assert.Equal(0x2189, crc);
  }

  [Fact]
  public void GetsAndSetsBitFields() {
    byte* buf = stackalloc byte[4] { 0, 0, 0, 0 };
    // Bit 9 is bit 1 of byte 1 (value 2), numbered from the least significant bit of each byte.
    Module.dp_afs_setbitvalue(buf, 9, 1);
    Assert.Equal(2, buf[1]);
    Assert.Equal(1, Module.dp_afs_getbitvalue(buf, 9));
    Module.dp_afs_setbitvalue(buf, 9, 0);
    Assert.Equal(0, Module.dp_afs_getbitvalue(buf, 9));
    byte* src = stackalloc byte[3] { 0xa5, 0x23, 0x01 };
    Assert.Equal(10, Module.dp_stp_INT4_func(src, 4));
    Assert.Equal(0x23a5u, Module.dp_stp_INT16_func(src, 0));
    // Reading 16 bits from bit 4 of a5 23 01 gives 0x0123a5 >> 4 = 0x123a.
    Assert.Equal(0x123au, Module.dp_stp_INT16_func(src, 4));
    Module.dp_copy_boolean_array(buf, 11, 4, src, 7, 0);
    Assert.Equal(new byte[] { 0x50, 0x0a }, new[] { buf[0], buf[1] });
    Module.dp_copy_boolean_array(buf, 4, 4, src, 1, 1);
    Assert.Equal(0x40, buf[0]);
    // Bytes are stored least significant first, and dp_get_dword reads them back the same way.
    Module.dp_make_dword(buf, 0x12345678);
    Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, new[] { buf[0], buf[1], buf[2], buf[3] });
    Assert.Equal(0x12345678u, Module.dp_get_dword(buf));
  }
}
