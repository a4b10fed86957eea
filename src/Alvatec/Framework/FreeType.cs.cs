/*
 * Binds native FreeType calls through P/Invoke and mirrors its C records so pointers FreeType
 * returns can be read in place. A caller creates a library handle, opens faces from a path or a
 * memory buffer, sets a size, loads a character into the face's glyph slot and renders it, then
 * frees faces before the library. Int results are FreeType error codes, zero on success, and
 * callers must test them.
 */
using System;
using System.Runtime.InteropServices;

namespace Alvatec.Framework {
	internal static class FreeType {

		#region Constants

		/// <summary>
		/// Library name every import binds to. The runtime loads it at the first call, so a missing
		/// library fails there rather than at startup.
		/// </summary>
		private const string FreeTypeDll = "libfreetype";
		private const CallingConvention CallConvention = CallingConvention.Cdecl;

		#endregion

		#region Static Methods

		// FreeType Library API Calls

		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern int FT_Init_FreeType(
			out IntPtr library
		);

		/// <summary>
		/// Frees the handle from FT_Init_FreeType and every face still open on it, so those faces
		/// must not be used afterwards.
		/// </summary>
		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern int FT_Done_FreeType(
			IntPtr library
		);

		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern void FT_Library_Version(
			IntPtr library,
			out int major,
			out int minor,
			out int patch
		);

		// FreeType Face API Calls

		[DllImport(
			FreeTypeDll,
			CharSet = CharSet.Ansi,
			CallingConvention = CallingConvention.Cdecl,
			BestFitMapping = false,
			ThrowOnUnmappableChar = true
		       )]
		internal static extern unsafe int FT_New_Face(
			IntPtr library,
			string filepathname,
			int face_index,
			out FT_FaceRec* aface
		);

		/// <summary>
		/// FreeType reads the font from file_base in place rather than copying it. The buffer must
		/// stay allocated and unmoved, for example pinned, until FT_Done_Face.
		/// </summary>
		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern unsafe int FT_New_Memory_Face(
			IntPtr library,
			IntPtr file_base,
			long file_size,
			long face_index,
			out FT_FaceRec* aface
		);

		/// <summary>
		/// Frees the face with its glyph slot and sizes. Any FT_FaceRec pointer or slot data read
		/// from it is invalid afterwards.
		/// </summary>
		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern unsafe int FT_Done_Face(
			FT_FaceRec* aface
		);

		/// <summary>
		/// Sizes are 26.6 points and resolutions dpi: 12 pt at 96 dpi is char_height 768 (12×64),
		/// giving 16 px per em (12×96/72). Zero width takes the height, and zero resolution means
		/// 72 dpi.
		/// </summary>
		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern unsafe int FT_Set_Char_Size(
			FT_FaceRec* face,
			long char_width,
			long char_height,
			uint horz_resolution,
			uint vert_resolution
		);

		/// <summary>
		/// Loads into face-&gt;glyph, overwriting the previous glyph, so copy slot data before the
		/// next load. load_flags 0 uses default settings.
		/// </summary>
		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern unsafe int FT_Load_Char(
			FT_FaceRec* face,
			uint char_code,
			int load_flags
		);

		// FreeType Size API Calls

		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern unsafe int FT_New_Size(
			FT_FaceRec* face,
			out FT_SizeRec* size
		);

		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern unsafe int FT_Done_Size(
			FT_SizeRec* size
		);

		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern unsafe int FT_Activate_Size(
			FT_SizeRec* size
		);

		// FreeType Glyph API Calls

		[DllImport(
			FreeTypeDll,
			CallingConvention = CallingConvention.Cdecl
		       )]
		internal static extern int FT_Render_Glyph(
			IntPtr slot,
			FT_Render_Mode render_mode
		);
		#endregion

		#region Structures

		internal struct FT_BBox
		{

		internal long xMin;
		internal long yMin;
		internal long xMax;
		internal long yMax;
		};

		/// <summary>
		/// Mirrors the native bitmap record field for field. pitch is the byte stride between rows
		/// and may be negative for bottom-up data. buffer belongs to FreeType and is overwritten by
		/// the next render into the slot.
		/// </summary>
		internal struct FT_Bitmap {
			internal int rows;
			internal int width;
			internal int pitch;
			internal IntPtr buffer;
			internal short num_grays;
			internal FT_Pixel_Mode pixel_mode;
			internal byte palette_mode;
			internal IntPtr palette;
		}

		internal struct FT_CharMapRec
		{
		    public unsafe FT_FaceRec* face;
		    public FT_Encoding encoding;
		    public ushort platform_id;
		    public ushort encoding_id;
		};

		/// <summary>
		/// Packs four ASCII characters into a uint, the first in the top byte: 'u','n','i','c'
		/// gives 0x756E6963. The aliases below repeat earlier values, so a switch can name only one
		/// of each.
		/// </summary>
		internal enum FT_Encoding : uint {
			FT_ENCODING_NONE =		        0,
		    FT_ENCODING_MS_SYMBOL =         's'<<24 | 'y'<<16 | 'm' << 8 | 'b',
		    FT_ENCODING_UNICODE =           'u'<<24 | 'n'<<16 | 'i' << 8 | 'c',
		    FT_ENCODING_SJIS =              's'<<24 | 'j'<<16 | 'i' << 8 | 's',
		    FT_ENCODING_PRC =               'g'<<24 | 'b'<<16 | ' ' << 8 | ' ',
		    FT_ENCODING_BIG5 =              'b'<<24 | 'i'<<16 | 'g' << 8 | '5',
		    FT_ENCODING_WANSUNG =           'w'<<24 | 'a'<<16 | 'n' << 8 | 's',
		    FT_ENCODING_JOHAB =             'j'<<24 | 'o'<<16 | 'h' << 8 | 'a',
		    FT_ENCODING_GB2312 = FT_ENCODING_PRC,
		    FT_ENCODING_MS_SJIS = FT_ENCODING_SJIS,
		    FT_ENCODING_MS_GB2312 = FT_ENCODING_PRC,
		    FT_ENCODING_MS_BIG5 = FT_ENCODING_BIG5,
		    FT_ENCODING_MS_WANSUNG = FT_ENCODING_WANSUNG,
		    FT_ENCODING_MS_JOHAB = FT_ENCODING_JOHAB,
		    FT_ENCODING_ADOBE_STANDARD =    'A'<<24 | 'D'<<16 | 'O' << 8 | 'B',
		    FT_ENCODING_ADOBE_EXPERT =      'A'<<24 | 'D'<<16 | 'B' << 8 | 'E',
		    FT_ENCODING_ADOBE_CUSTOM =      'A'<<24 | 'D'<<16 | 'B' << 8 | 'C',
		    FT_ENCODING_ADOBE_LATIN_1 =     'l'<<24 | 'a'<<16 | 't' << 8 | '1',
		    FT_ENCODING_OLD_LATIN_2 =   'l'<<24 | 'a'<<16 | 't' << 8 | '2',
		    FT_ENCODING_APPLE_ROMAN =    'a' << 24 | 'r' << 16 | 'm' << 8 | 'n'
		};

		/// <summary>
		/// Every field's order and size, including the private tail, must match the native face
		/// record, because this struct is read in place through the pointer FreeType returns.
		/// </summary>
		internal struct FT_FaceRec {
			internal long num_faces;
			internal long face_index;

			internal long face_flags;
			internal long style_flags;

			internal long num_glyphs;

			internal IntPtr family_name;
			internal IntPtr style_name;

			internal int num_fixed_sizes;
			internal IntPtr available_sizes;

			internal int num_charmaps;
			internal IntPtr charmaps;

			internal FT_Generic generic;

			/* The following member variables (down to `underline_thickness') */
			/* are only relevant to scalable outlines; cf. @FT_Bitmap_Size    */
			/* for bitmap fonts.                                              */
			internal FT_BBox bbox;

			internal ushort units_per_EM;
			internal short ascender;
			internal short descender;
			internal short height;

			internal short max_advance_width;
			internal short max_advance_height;

			internal short underline_position;
			internal short underline_thickness;

			/// <summary>
			/// Slot that FT_Load_Char fills. It belongs to the face and is reused for each glyph.
			/// </summary>
			internal unsafe FT_GlyphSlotRec* glyph;
			internal unsafe FT_SizeRec* size;
			internal IntPtr charmap;

			/// <summary>
			/// These private fields are never read. They keep later offsets and the struct's size
			/// in step with the native record.
			/// </summary>
			private IntPtr driver;
			private IntPtr memory;
			private IntPtr stream;

			private FT_ListRec sizes_list;

			private FT_Generic autohint; /* face-specific auto-hinting    */
							     /* extensions                    */
			private IntPtr extensions;

			/* Unfortunately, we can't just omit this part... */
			private IntPtr @internal; /* private */
		}

		internal struct FT_Generic {
			internal IntPtr data;
			internal IntPtr finalizer;
		}

		internal struct FT_GlyphSlotRec {
			internal IntPtr library;
   			internal unsafe FT_FaceRec* face;
   			internal unsafe FT_GlyphSlotRec* next;
   			internal uint glyph_index;          /* new in 2.10; was reserved previously */
   			internal FT_Generic generic;

			internal FT_Glyph_Metrics metrics;
   			internal long linearHoriAdvance; /* in 26.6 format */
			internal long linearVertAdvance; /* in 26.6 format */
			/// <summary>
			/// Pen advance in 26.6 pixels once scaled: an x of 640 moves the pen 10 px.
			/// </summary>
			internal FT_Vector advance;

   			internal FT_Glyph_Format format;

   			internal FT_Bitmap bitmap;
   			/// <summary>
   			/// Offsets of the rendered bitmap from the pen position. bitmap_top counts upward, so
   			/// with the baseline at y=100 in y-down coordinates and bitmap_top 12, row 0 is drawn
   			/// at y=88.
   			/// </summary>
   			internal int bitmap_left;
   			internal int bitmap_top;

   			internal FT_Outline outline;

   			internal uint num_subglyphs;
			internal IntPtr subglyphs;

			internal IntPtr control_data;
   			internal long control_len;

			internal long lsb_delta;
   			internal long rsb_delta;

            internal IntPtr other;

            private IntPtr @internal;
		}

		/// <summary>
		/// A public enum with a uint base is not CLS-compliant, hence the attribute. Values use the
		/// same four-character packing as FT_Encoding.
		/// </summary>
		[CLSCompliant(false)]
		public enum FT_Glyph_Format : uint {
		    None =      0u,
		    Composite = 'c' << 24 | 'o' << 16 | 'm' << 8 | 'p',
		    Bitmap =   'b' << 24 | 'i' << 16 | 't' << 8 | 's',
		    Outline =   'o' << 24 | 'u' << 16 | 't' << 8 | 'l',
		    Plotter =   'p' << 24 | 'l' << 16 | 'o' << 8 | 't'
		}

		internal struct FT_Glyph_Metrics {
			internal long width;
			internal long height;
			internal long horiBearingX;
			internal long horiBearingY;
			internal long horiAdvance;
			internal long vertBearingX;
			internal long vertBearingY;
			internal long vertAdvance;
		}

		internal struct FT_ListRec
		{
			public IntPtr head;
		  	public IntPtr tail;
		};

		/// <summary>
		/// contours[i] is the index of the last point of contour i, so contours {3, 7} with
		/// n_points 8 describe two contours of four points each.
		/// </summary>
		internal struct FT_Outline {
			internal short n_contours;      /* number of contours in glyph        */
		      	internal short n_points;        /* number of points in the glyph      */

			internal unsafe FT_Vector* points;        /* the outline's points               */
			internal unsafe byte* tags;          /* the points flags                   */
			internal unsafe short* contours; /* the contour end points             */

			internal int flags;       /* outline masks                      */
		}

		[Flags]
		public enum FT_Outline_Flags : int
		{
		        None = 0x0,
		        Owner = 0x1,
		        EvenOddFill = 0x2,
		        ReverseFill = 0x4,
		        IgnoreDropouts = 0x8,
		        SmartDropouts = 0x10,
		        IncludeStubs = 0x20,
		        HighPrecision = 0x100,
		        SinglePass = 0x200
		}

		/// <summary>
		/// Byte-sized to match the one-byte native field in FT_Bitmap, with values 0 to 7 in native
		/// order. Mono packs one bit per pixel and Gray one byte.
		/// </summary>
		internal enum FT_Pixel_Mode : byte {
			None = 0,
			Mono,
			Gray,
			Gray2,
			Gray4,
			Lcd,
			VerticalLcd,
			Bgra
		}

		/// <summary>
		/// NORMAL renders 8-bit gray, MONO 1-bit, and LCD a bitmap three times as wide, one sample
		/// per subpixel. MAX counts the modes and is not a mode.
		/// </summary>
		public enum FT_Render_Mode : int
		{
		    FT_RENDER_MODE_NORMAL = 0,
		    FT_RENDER_MODE_LIGHT,
		    FT_RENDER_MODE_MONO,
		    FT_RENDER_MODE_LCD,
		    FT_RENDER_MODE_LCD_V,
		    FT_RENDER_MODE_MAX
		}

		internal struct FT_SizeRec
		{
			internal IntPtr face;      /* parent face object              */
		  	internal FT_Generic generic;      /* generic pointer for client uses */
		  	internal FT_Size_Metrics metrics;      /* size metrics                    */
		  	internal IntPtr @internal;
		};
		/// <summary>
		/// x_scale and y_scale are 16.16 factors from font units to 26.6 pixels: a 2048-unit em at
		/// 16 px gives 16×64×65536/2048 = 32768.
		/// </summary>
		internal struct FT_Size_Metrics {
			internal ushort x_ppem;      /* horizontal pixels per EM               */
		 	internal ushort y_ppem;      /* vertical pixels per EM                 */

			internal long x_scale;  /* scaling values used to convert font    */
		  	internal long y_scale;  /* units to 26.6 fractional pixels        */

			internal long ascender;     /* ascender in 26.6 frac. pixels          */
		 	internal long descender;    /* descender in 26.6 frac. pixels         */
			internal long height;       /* text height in 26.6 frac. pixels       */
		 	internal long max_advance;  /* max horizontal advance, in 26.6 pixels */
		}

		#endregion

		internal struct FT_Vector {
			internal long x;
			internal long y;
		}
	}
}
