using static Custom.CalriNo.LibraryCStruct;

namespace Custom.CalriNo
{
    /// <summary>
    /// Managed mirror of PrintFontStruct. Every property maps one-to-one to a struct field, so a
    /// new property must be added to both conversions and to ToString.
    /// </summary>
    public class PrintFontSettings
    {
        /* ------------------------------------------------------------------- */ 

        #region list of enum values

        public enum FontSize : byte
        {
            /// <summary>
            /// Numbering starts at 0 and runs in order, so each member's byte value is its
            /// multiplier minus one (X1 = 0, X8 = 7). Inserting a member shifts every later value
            /// sent to the native side.
            /// </summary>
            FONT_SIZE_X1 = 0,		/* size normal */
		    FONT_SIZE_X2,			/* size double */
		    FONT_SIZE_X3,			/* size treble */
		    FONT_SIZE_X4,			/* size quadruple */
		    FONT_SIZE_X5,			/* size quintuple */
		    FONT_SIZE_X6,			/* size sextuple */
		    FONT_SIZE_X7,           /* size septuple */
		    FONT_SIZE_X8,            /* size octuple */
        };

        public enum FontJustification : byte
        {
            FONT_JUSTIFICATION_LEFT = 0,
            FONT_JUSTIFICATION_CENTER,
            FONT_JUSTIFICATION_RIGHT
        };

        public enum FontType : byte
        {
		    /// <summary>
		    /// These byte values go to the native layer unchanged, so renumbering would change
		    /// which font is selected.
		    /// </summary>
		    FONT_TYPE_1 = 0,            /* font 9 x 17 */
		    FONT_TYPE_2 = 1,            /* font 12 x 20 */
		    FONT_TYPE_3 = 2,            /* font 16 x 24 */ /* On RP-305, FONT_TYPE_3 is the second only for ZH-CN, ZH-TW and KR; for other languages, it's unsupported */
		    FONT_TYPE_4 = 3,            /* font 13 x 24, unsupported on RP-305 */
		    FONT_TYPE_5 = 4             /* font 11 x 24, unsupported on RP-305 */
        };

        public enum FontInternationalCharset : byte
        {
            FONT_CS_DEFAULT = 0           /* ANSI character set */
        };

        #endregion

        /* ------------------------------------------------------------------- */

        #region public members

        /*	charWidth  Single/multiplied factor of character width */
        public FontSize CharWidth { get; set; }
        /*	charHeight  Single/multiplied factor of character height */
        public FontSize CharHeight { get; set; }
        /*	justification  justification of one line */
        public FontJustification Justification { get; set; }
        /*	char_font_type  Font type */
        public FontType CharFontType { get; set; }
	    /*	interCharSet  Character set support for text */
	    public FontInternationalCharset InterCharSet { get; set; }
	    /*	bLineSpacing  Line spacing */
	    public byte LineSpacing { get; set; }

	    /*	italic  When this is TRUE,the format of italic is valid */
	    public bool Italic { get; set; }
        /*	emphasized  When this is TRUE,the format of emphasized is valid */
        public bool Emphasized { get; set; }
        /*	underline	When this is TRUE,the format of underline is valid */
        public bool Underline { get; set; }

	    /*	printWidth  Printable width in dot unit */
	    public short PrintWidth { get; set; }
	    /*	leftMarginValue    Distance between left side of page and  the left side of print area in dot unit  */
	    public short LeftMarginValue { get; set; }

        /*codepage   When InterCharSet is from gb18030 to ascii and codepage=0 then automatically identify language and character encoding */
	    public uint Codepage { get; set; }

        #endregion

        /* ------------------------------------------------------------------- */

        #region Constructors

        public PrintFontSettings()
        {
            // Defaults are single width and height, left aligned, first font type, default charset
            // and all styles off.
            CharWidth = FontSize.FONT_SIZE_X1;
            CharHeight = FontSize.FONT_SIZE_X1;
            Justification = FontJustification.FONT_JUSTIFICATION_LEFT;
            CharFontType = FontType.FONT_TYPE_1;
            InterCharSet = FontInternationalCharset.FONT_CS_DEFAULT;
            // This value is passed unchanged into bLineSpacing and is not range checked here.
            LineSpacing = 64;

            Italic = false;
            Emphasized = false;
            Underline = false;


            // Zero width and margin are copied to the struct as they are, with no validation in
            // this class.
            PrintWidth = 0;
            LeftMarginValue = 0;

            Codepage = 0;
        }

        /// <summary>
        /// Copies each native field. The flags arrive as uint and any nonzero value reads as true.
        /// </summary>
        internal PrintFontSettings(PrintFontStruct printFontStruct)
        {
            CharWidth            = printFontStruct.charWidth;
            CharHeight           = printFontStruct.charHeight;
            Justification        = printFontStruct.justification;
            CharFontType         = printFontStruct.charFontType;
            InterCharSet         = printFontStruct.interCharSet;

            LineSpacing          = printFontStruct.bLineSpacing;

            // A native flag of 2 becomes true here and is written back as 1 by ToPrintFontStruct,
            // so a round trip normalises flags to 0 or 1.
            Italic               = GenericFunctions.UInt32ToBool(printFontStruct.italic);
            Emphasized           = GenericFunctions.UInt32ToBool(printFontStruct.emphasized);
            Underline            = GenericFunctions.UInt32ToBool(printFontStruct.underline);

            PrintWidth             = printFontStruct.printWidth;
            LeftMarginValue        = printFontStruct.leftMarginValue;

            Codepage               = printFontStruct.codepage;
        }

        #endregion

        /* ------------------------------------------------------------------- */

        #region Set Font Settings

        internal PrintFontStruct ToPrintFontStruct()
        {
            // Inverse of the struct constructor, with the bools written as exactly 0 or 1.
            var structToset = new PrintFontStruct() 
            {
                charWidth = CharWidth,
                charHeight = CharHeight,
                justification = Justification,
                charFontType = CharFontType,
                interCharSet = InterCharSet,
                bLineSpacing = LineSpacing,

                italic =       GenericFunctions.BoolToUInt32(Italic),
                emphasized =   GenericFunctions.BoolToUInt32(Emphasized),
                underline =    GenericFunctions.BoolToUInt32(Underline),

                printWidth =       PrintWidth,
                leftMarginValue =  LeftMarginValue,
                
                codepage =         Codepage
            };
            return structToset;
        }

        #endregion

        /// <summary>
        /// Joins "&lt;Name&gt;:value" pairs with no separator between them, for example
        /// "&lt;CharWidth&gt;:FONT_SIZE_X1&lt;CharHeight&gt;:FONT_SIZE_X1...". An enum value with
        /// no named member prints as its number.
        /// </summary>
        public override string ToString()
        {
            string Msg;

            Msg = "<CharWidth>:" + CharWidth.ToString();
            Msg = Msg + "<CharHeight>:" + CharHeight.ToString();
            
            Msg = Msg + "<Justification>:" + Justification.ToString();
            Msg = Msg + "<CharFontType>:" + CharFontType.ToString();

            Msg = Msg + "<InterCharSet>:" + InterCharSet.ToString();

            Msg = Msg + "<LineSpacing>:" + LineSpacing.ToString();

            Msg = Msg + "<Italic>:" + Italic.ToString();
            Msg = Msg + "<Emphasized>:" + Emphasized.ToString();
            Msg = Msg + "<Underline>:" + Underline.ToString();

            Msg = Msg + "<PrintWidth>:" + PrintWidth.ToString();
            Msg = Msg + "<LeftMarginValue>:" + LeftMarginValue.ToString();

            Msg = Msg + "<Codepage>:" + Codepage.ToString();

            return Msg;
        }
    }

}
